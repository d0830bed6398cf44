/*
 * Defines the recent-contacts tab page, with its label placed by platform. It also defines two
 * data sources. One loads the current account's recent search strings from settings. The other
 * exposes that list as a single grouped entry, or empties itself when the list is empty.
 */
using System.Collections;
using Peltabex.Data;
using Peltabex.Data.Sources;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class RecentContactListPage : ContactsListPage
	{
		

		public RecentContactListPage() : base(null)
		{
			Icon = "tab_contacts";
			AutomationId = "RecentContactsPage";
			// On Android the label becomes the page title; on every other platform it becomes the
			// header text instead.
			if (Device.RuntimePlatform == "Android")
				Title = "Recent Contacts";
			else
				HeaderText = "Recently Viewed Contacts";
		}
	}

    public class RecentlyViewedDataSource : DataSource<IEnumerable>
    {
        RecentSearchesDataSource _recentSearches = new RecentSearchesDataSource();

        public void Load()
        {
            _recentSearches.Load();

            if (!_recentSearches.IsEmpty)
            {
                // The items become one group: the recent-searches source itself.
                Items.BatchReset(new IEnumerable[] { _recentSearches });
            }
            else
            {
                Items.Clear();
            }
        }
    }

    public class RecentSearchesDataSource : DataSource<string>
    {
        public RecentSearchesDataSource()
        {
            Name = "Recent Searches";
        }

        public void Load()
        {
            Items.BatchReset(App.Settings.RecentSearches(App.Session.CurrentAccount.ID));
        }
    }
}
