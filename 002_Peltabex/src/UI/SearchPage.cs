/*
 * Contact search page bound to a new SearchPageModel. When the page appears and the model says to
 * go straight to search, the search bar gets focus. It also gets focus each time the contact
 * search's loading state changes and the search is left with no term and no results.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public partial class SearchPage : PeltabexContentPage
	{
		public static FileImageSource ToolbarIcon { get; private set; } =
			new FileImageSource() { File = "toolbar_search" };

		public ISearchPageModel PageModel => (ISearchPageModel)BindingContext;

		public SearchPage ()
		{
			InitializeComponent ();
			var model = new SearchPageModel();
            model.ContactSearchDataSource.LoadingChanged += (sender, e) =>
            {
                if (model.ContactSearchDataSource.IsIdleAndEmpty)
                {
                    SearchBar.Focus();
                }
            };
			BindingContext = model;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (PageModel.DirectToSearch)
			{
				SearchBar.Focus();
			}
		}
	}
}
