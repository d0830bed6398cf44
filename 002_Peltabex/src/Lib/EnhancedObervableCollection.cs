/*
 * Extends ObservableCollection so a batch insert or a full replacement edits the underlying Items
 * list directly, then raises one Count, one indexer and one collection-changed notification
 * instead of one set per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Peltabex.Lib
{
  /// <summary>
  /// An ObservableCollection whose batch operations raise a single change notification each.
  /// </summary>
  public class EnhancedObervableCollection<T> : ObservableCollection<T>
  {
    public void BatchAdd(IEnumerable<T> items) => BatchInsert(Count, items);

    public void BatchInsert(int index, IEnumerable<T> items)
    {
      CheckReentrancy();
      // Copying the input first lets the Add event carry exactly the inserted items. An empty
      // batch returns before any notification.
      var list = items.ToList();
      if (list.Count == 0) return;
      for (var i = 0; i < list.Count; i++)
        Items.Insert(index + i, list[i]);
      RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list, index));
    }

    /// <summary>
    /// Replaces the whole content.
    /// </summary>
    public void BatchReset(IEnumerable<T> items)
    {
      CheckReentrancy();
      var list = items.ToList();
      Items.Clear();
      foreach (var item in list)
        Items.Add(item);
      // Reset is raised even when the new content is empty, because the old items were cleared.
      RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private void RaiseChanged(NotifyCollectionChangedEventArgs e)
    {
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
      OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
      OnCollectionChanged(e);
    }
  }
}
