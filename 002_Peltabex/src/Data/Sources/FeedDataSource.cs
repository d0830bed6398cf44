/*
 * Paged, newest-first feed of recordings for one contact, loaded through RecordingStore. A forward
 * load fetches items newer than the first item and inserts them at the top; a reverse load fetches
 * items older than the last item and appends them; an empty source loads in both directions with
 * no timestamp bound. Forward loads record a time so LoadForwardIfStale can skip requests within
 * CacheDuration, and the IsLoading flag drops any load requested while another is running. The
 * infinite-scroll and refresh interfaces map to reverse and forward loads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Peltabex.Data.Stores;

namespace Peltabex.Data.Sources
{
	using Task = System.Threading.Tasks.Task;

	public class FeedDataSourceParams
	{
		public string ContactID { get; set; }
	}

	public class FeedDataSource
		: DataSource<IRecording>, IInfiniteScrollDataSource, IRefreshableDataSource
	{
		private string _contactId;

		public int PageSize
		{
			get => _pageSize;
			set
			{
				if (_pageSize != value)
				{
					_pageSize = value;

					OnPropertyChanged(nameof(PageSize));
				}
			}
		}

		public string ContactId
		{
			get => _contactId;

			set
			{
				if (!string.Equals(_contactId, value))
				{
					_contactId = value;

					OnPropertyChanged(nameof(ContactId));
				}
			}
		}

		public TimeSpan CacheDuration { get; set; } = TimeSpan.FromSeconds(60);

		private bool _hasMoreForward;
		public bool HasMoreForward
		{
			get => _hasMoreForward;

			private set
			{
				if (_hasMoreForward != value)
				{
					_hasMoreForward = value;

					OnPropertyChanged(nameof(HasMoreForward));
				}
			}
		}

		private bool _hasMoreReverse;
		public bool HasMoreReverse
		{
			get => _hasMoreReverse;

			private set
			{
				if (_hasMoreReverse != value)
				{
					_hasMoreReverse = value;

					OnPropertyChanged(nameof(HasMoreReverse));
				}
			}
		}

		private DateTime _lastLoadForwardTime;

		private async Task LoadInternal(FeedLoadDirection direction)
		{
			// A call made while a load is running returns a completed task without fetching
			// anything, so a second page cannot be queued.
			if (IsLoading)
			{
				return;
			}

			IsLoading = true;

			var args = new GetRecordingListArgs
			{
				Limit = PageSize,
				ContactID = ContactId
			};

			// Both sets no timestamp bound, which leaves the store to choose what the first page
			// contains.
			if (direction == FeedLoadDirection.Forward)
			{
				args.AfterTimestamp = MaxTimestamp;
			}
			else if (direction == FeedLoadDirection.Reverse)
			{
				args.BeforeTimestamp = MinTimestamp;
			}

			try
			{
				var result = await RecordingStore.GetRecordingList(args);

				// An empty page leaves the HasMore flags untouched; the finally block still clears
				// IsLoading.
				if (result.Count == 0)
				{
					return;
				}

				if (direction == FeedLoadDirection.Forward)
				{
					Items.BatchInsert(0, result);
					HasMoreForward = result.HasMore;
				}
				else
				{
					// Both lands here as well, so the first load appends its items and sets
					// HasMoreReverse, while HasMoreForward stays false.
					Items.BatchAdd(result);
					HasMoreReverse = result.HasMore;
				}
			}
			finally
			{
				IsLoading = false;

				// Recorded even when the fetch throws, so IsLastItem tracks the tail after every
				// load attempt.
				_lastItem = Items.LastOrDefault();

				if (direction != FeedLoadDirection.Reverse)
				{
					// we can do forward and both so we want to be sure to cache for these datasources
					// only reverse load does not reset the last forward load properties
					_lastLoadForwardTime = DateTime.Now;
				}
			}
		}

		public Task LoadForward()
		{
			return Count == 0
				? LoadInternal(FeedLoadDirection.Both)
				: LoadInternal(FeedLoadDirection.Forward);
		}

		public Task LoadForwardIfStale()
		{
			// Example: with the default 60 seconds, a forward load at 12:00:00 makes calls until
			// 12:01:00 return at once; ExpireCache sets the time to MinValue so the next call
			// loads.
			return _lastLoadForwardTime + CacheDuration > DateTime.Now
				? Task.CompletedTask
				: LoadForward();
		}

		public Task LoadReverse()
		{
			// This also does nothing before the first load, since HasMoreReverse stays false until
			// a Both or Reverse page reports more.
			return !HasMoreReverse
				? Task.CompletedTask
				: LoadInternal(FeedLoadDirection.Reverse);
		}

		private object _lastItem = null;

		public bool IsLastItem(IRecording item)
		{
			return item == _lastItem;
		}

		public void ExpireCache()
		{
			_lastLoadForwardTime = DateTime.MinValue;
		}

		bool IInfiniteScrollDataSource.HasMore => HasMoreReverse;

		Task IInfiniteScrollDataSource.LoadMore()
		{
			return LoadReverse();
		}

		bool IInfiniteScrollDataSource.IsLastItem(object item)
		{
			return IsLastItem(item as IRecording);
		}

		private DateTime MinTimestamp
		{
			get
			{
				// The last item is the oldest; an empty list yields MaxValue as the reverse bound.
				if (Items.Count > 0)
				{
					return Items[Items.Count - 1].Timestamp;
				}

				return DateTime.MaxValue;
			}
		}

		private DateTime MaxTimestamp
		{
			get
			{
				if (Items.Count > 0)
				{
					return Items[0].Timestamp;
				}

				return DateTime.MinValue;
			}
		}

		bool IRefreshableDataSource.CanRefresh => true;

		Task IRefreshableDataSource.Refresh()
		{
			return LoadForward();
		}

		private int _pageSize = 25;
	}
}
