/*
 * Builds a feed page whose list reads from a FeedDataSource, with navigation, infinite-scroll,
 * loading-indicator and refresh behaviors attached to the list view. This page loads data only
 * through LoadDataAsync, which pulls the first batch forward on the page's first appearance.
 */
using System;
using System.Threading.Tasks;
using Peltabex.Data.Sources;
using Peltabex.UI.RecordingFeed;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class ActivityFeedPage : JumpBarPage
	{
		private RecordingFeedListView _listView;
		private FeedDataSource _ds;

		public ActivityFeedPage ()
		{
			Icon = "tab_activity";
			AutomationId = "ActivityFeedPage";
			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android) {
				Title = "Recent Activity";
			}

			_ds = new FeedDataSource ();
			_listView = new RecordingFeedListView () {
				ItemsSource = _ds,
			};
			_listView.Behaviors.Add(new ContentNavigationListViewBehavior ());
			_listView.Behaviors.Add(new InfiniteScrollListViewBehavior ());
			_listView.Behaviors.Add(new LoadingIndicatorListViewBehavior ());
			_listView.Behaviors.Add(new RefreshableListViewBehavior ());

			Content = _listView;
		}

		protected async override Task LoadDataAsync (bool isFirstAppearance)
		{
			// Later appearances load nothing here; the list keeps what the data source already
			// holds.
			if (isFirstAppearance) {
				await _ds.LoadForward ();
			}
		}
	}
}
