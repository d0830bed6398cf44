/*
 * Keeps a list view's loading footer in step with its items source. On attach and on each
 * ItemsSource change, it drops the handler on the previous source and subscribes to the new one's
 * loading changes when it is an IDataSource. _ds and _dataSourceLoadingHandler hold that single
 * subscription so it can be removed later. Loading changes and IsRefreshing changes both re-run
 * RefreshLoadingIndicator.
 */
using System;
using Peltabex.Data.Sources;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class LoadingIndicatorListViewBehavior : Behavior<PeltabexListView>
	{
		IDataSource _ds;
		System.EventHandler _dataSourceLoadingHandler;

		protected override void OnAttachedTo(PeltabexListView bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.PropertyChanged += Bindable_PropertyChanged;
			SetupDataSourceObservers(bindable);
		}

		protected override void OnDetachingFrom(PeltabexListView bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.PropertyChanged -= Bindable_PropertyChanged;
			RemoveDataSourceObservers(bindable);
			bindable.IsRefreshing = false;
		}

		void Bindable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName) {
				SetupDataSourceObservers(sender as PeltabexListView);
			}
			else if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName) {
				RefreshLoadingIndicator(sender as PeltabexListView);
			}
		}

		void SetupDataSourceObservers(PeltabexListView bindable)
		{
			RemoveDataSourceObservers(bindable);

			if (bindable.ItemsSource is IDataSource ds) {
				_ds = ds;
				_dataSourceLoadingHandler = (sender, e) => RefreshLoadingIndicator(bindable);
				ds.LoadingChanged += _dataSourceLoadingHandler;
			}

			RefreshLoadingIndicator(bindable);
		}

		void RemoveDataSourceObservers(PeltabexListView bindable)
		{
			if (bindable == null)
				return;

			if (_dataSourceLoadingHandler != null && _ds != null)
				_ds.LoadingChanged -= _dataSourceLoadingHandler;
			_dataSourceLoadingHandler = null;
			_ds = null;
		}

		/// <summary>
		/// Checked in order: a pull refresh hides the footer, and a missing source shows it. An
		/// infinite-scroll source shows it whenever loading, and any other data source only when
		/// loading with zero items, so Count 3 while loading gives no footer. A source that is not
		/// an IDataSource leaves the footer unchanged.
		/// </summary>
		void RefreshLoadingIndicator(PeltabexListView listView)
		{
			if (listView.IsRefreshing) {
				listView.HasLoadingFooter = false;
			}
			else if (listView.ItemsSource == null) {
				listView.HasLoadingFooter = true;
			}
			else if (_ds is IInfiniteScrollDataSource) {
				listView.HasLoadingFooter = _ds.IsLoading;
			}
			else if (_ds != null) {
				listView.HasLoadingFooter = _ds.Count == 0 && _ds.IsLoading;
			}
		}
	}
}
