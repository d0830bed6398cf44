/*
 * Attaches load-more paging to a PeltabexListView whose ItemsSource implements
 * IInfiniteScrollDataSource. On attach and on every ItemsSource change, it removes any earlier
 * ItemAppearing handler and, if the new source qualifies, adds one that asks the source for more
 * items when its last item appears. Detaching unhooks both the property listener and the handler.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using Peltabex.Data.Sources;
using System.ComponentModel;

namespace Peltabex.UI
{
    public class InfiniteScrollListViewBehavior : Behavior<PeltabexListView>
    {
        /// <summary>
        /// The handler now on ItemAppearing, kept so it can be removed later; null when none is
        /// attached.
        /// </summary>
        private EventHandler<ItemVisibilityEventArgs> _infiniteScrollObserver;

        protected override void OnAttachedTo(PeltabexListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PropertyChanged += Bindable_PropertyChanged;
            SetupInfiniteScroll(bindable);
        }

        private void Bindable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PeltabexListView.ItemsSourceProperty.PropertyName)
            {
                SetupInfiniteScroll(sender as PeltabexListView);
            }
        }

        protected override void OnDetachingFrom(PeltabexListView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.PropertyChanged -= Bindable_PropertyChanged;
            TeardownInfiniteScroll(bindable);
        }

        private void SetupInfiniteScroll(PeltabexListView bindable)
        {
            if (bindable == null)
            {
                return;
            }

            // Removing first keeps at most one handler attached, so replacing ItemsSource leaves
            // no handler loading from the previous source.
            TeardownInfiniteScroll(bindable);

            IEnumerable items = bindable.ItemsSource;
            var ds = items as IInfiniteScrollDataSource;
            if (ds != null)
            {
                // Captures this source. Loading starts only when the source reports more data and
                // the appearing item is its last one, and a failure is shown in an alert instead
                // of escaping the async handler.
                _infiniteScrollObserver = async (object sender, ItemVisibilityEventArgs e) =>
                {
                    if (ds.HasMore && ds.IsLastItem(e.Item))
                    {
                        try
                        {
                            await ds.LoadMore();
                        }
                        catch (Exception ex)
                        {
                            await App.DisplayExceptionAlert(ex, "Error loading more items");
                        }
                    }
                };
                bindable.ItemAppearing += _infiniteScrollObserver;
            }
        }

        private void TeardownInfiniteScroll(PeltabexListView bindable)
        {
            if (bindable == null)
            {
                return;
            }

            if (_infiniteScrollObserver != null)
            {
                bindable.ItemAppearing -= _infiniteScrollObserver;
                _infiniteScrollObserver = null;
            }
        }
    }
}
