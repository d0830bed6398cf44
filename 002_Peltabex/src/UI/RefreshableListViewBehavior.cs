/*
 * Adds pull-to-refresh to a PeltabexListView. Attaching turns the gesture on and subscribes to
 * Refreshing, and detaching unsubscribes. When the list's items source implements
 * IRefreshableDataSource, a pull refreshes that source and then redraws the list. Any exception is
 * shown in an alert. An items source that is not refreshable gets no response at all.
 */
using Peltabex.Data.Sources;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class RefreshableListViewBehavior : Behavior<PeltabexListView>
	{
		protected override void OnAttachedTo(PeltabexListView bindable)
		{
			base.OnAttachedTo(bindable);

			bindable.IsPullToRefreshEnabled = true;
			bindable.Refreshing += Bindable_Refreshing;
		}

		protected override void OnDetachingFrom(PeltabexListView bindable)
		{
			base.OnDetachingFrom(bindable);

			bindable.Refreshing -= Bindable_Refreshing;
		}

		/// <summary>
		/// Sources that are not refreshable are ignored; one that reports CanRefresh false stops
		/// the spinner that the pull started.
		/// </summary>
		private async void Bindable_Refreshing(object sender, System.EventArgs e)
		{
			var listView = (PeltabexListView)sender;
			var dataSource = listView.ItemsSource as IRefreshableDataSource;
			if (dataSource != null)
			{
				if (!dataSource.CanRefresh)
				{
					listView.IsRefreshing = false;
					return;
				}

				listView.IsRefreshing = true;
				try
				{
					await dataSource.Refresh();
					listView.Refresh();
				}
				catch (System.Exception ex)
				{
					await App.DisplayExceptionAlert(ex, "Error refreshing");
				}
				finally
				{
					// Runs after both success and failure, so the spinner does not stay on after
					// an error.
					listView.IsRefreshing = false;
				}
			}
		}
	}
}
