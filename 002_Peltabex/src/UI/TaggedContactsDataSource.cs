/*
 * Supplies contacts with a given tag, one page at a time, to an infinite-scroll list. Each
 * LoadMore asks the contact store for up to PageSize contacts updated before the last loaded one
 * and appends them to Items. It then records the new last item, so the list can tell when to ask
 * for the next page.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Linq;
using Peltabex.Data;
using Peltabex.Data.Sources;
using Peltabex.Data.Stores;

namespace Peltabex.UI
{
	public class TaggedContactsDataSource : DataSource<Contact>, IInfiniteScrollDataSource
	{
		public int PageSize {
			get { return _pageSize; }
			set { if (_pageSize != value) { _pageSize = value; OnPropertyChanged(nameof(PageSize)); } }
		}
		private int _pageSize = 25;

		public Tag Tag { get; private set; }

		public TaggedContactsDataSource(Tag tag)
		{
			Tag = tag;
		}


		private async Task LoadInternal()
		{
			// Ignores a call that arrives while a page is still loading, so overlapping calls do
			// not request the same page twice.
			if (IsLoading)
				return;
			
			IsLoading = true;
			var query = new ContactStore.ContactsByTagQuery {
				Limit = PageSize,
				Tag = Tag,
				UpdatedBeforeTimestamp = MinTimestamp
			};

			try {
				var contacts = await App.Data.Contacts.ContactsByTag(query);
				// An empty page ends the list; the finally block still clears IsLoading.
				if (contacts.Count == 0) {
					HasMore = false;
					return;
				}
				
				Items.BatchAdd(contacts);
				HasMore = contacts.HasMore;
			} 
			finally {
				IsLoading = false;
				// Recorded after every attempt, including empty or failed ones, so IsLastItem
				// compares against the row that is actually last.
				_lastItem = Items.LastOrDefault();
			}

		}

		private object _lastItem;
		public bool IsLastItem(Contact item) => item == _lastItem;
		public bool HasMore { get; private set; }

		Task IInfiniteScrollDataSource.LoadMore()
			=> LoadInternal();

		bool IInfiniteScrollDataSource.IsLastItem(object item)
			=> IsLastItem(item as Contact);

		private DateTime MinTimestamp {
			get {
				// With an empty list the bound is DateTime.MaxValue, so the first page has no
				// upper limit; if the last loaded contact was updated at 10:00, the next page asks
				// for contacts updated before 10:00.
				if (Items.Count > 0)
					return Items[Items.Count - 1].Updated;
				return DateTime.MaxValue;
			}
		}
		private DateTime MaxTimestamp {
			get {
				if (Items.Count > 0)
					return Items[0].Updated;
				return DateTime.MinValue;
			}
		}
	}
}
