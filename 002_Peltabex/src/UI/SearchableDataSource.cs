/*
 * Base class for data sources whose items come from a text search. QueueSearch trims the term,
 * clears the items, and then does one of two things. An empty or null term resets the source and
 * returns null. Any other term goes to a debouncer that calls the subclass's FetchResults, and the
 * results replace the items. A request cancelled with OperationCanceledException returns null and
 * leaves the items empty.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Peltabex.Data.Sources;
using Serilog;
using System.Threading;
using Peltabex.Lib;

namespace Peltabex.UI
{
	public abstract class SearchableDataSource<T> : DataSource<T>
	{
		private Debouncer<string, IEnumerable<T>> _debouncer;

		public string SearchTerm { get; private set; }

		public int Delay { get; set; } = 500;

		public bool IsIdleAndEmpty => !IsLoading && IsEmpty && string.IsNullOrWhiteSpace(SearchTerm);

		public SearchableDataSource()
		{
			// create debouncer that will allow searches to pile up,
			// then simply return the result of the last request
			_debouncer = new Debouncer<string, IEnumerable<T>>(FetchResults);
		}

		public async Task<string> QueueSearch(string term)
		{
			// Set before any await so IsIdleAndEmpty reads false at once, even while the items are
			// cleared.
			IsLoading = true;
			term = term?.Trim();

			SearchTerm = term;
			Items.Clear();

			if (string.IsNullOrEmpty(term))
			{
				Reset();

				return null;
			}

			try
			{
				var orgs = await _debouncer.Invoke(term);

				Items.BatchReset(orgs);
			}
			catch (OperationCanceledException)
			{
				return null;
			}
			finally
			{
				// Runs on success, cancellation and failure alike, so the loading flag is always
				// recalculated.
				ResetLoadingValue();
			}

			return term;
		}

		protected abstract Task<IEnumerable<T>> FetchResults(string term, CancellationToken cancellationToken);

		public override void Reset()
		{
			_debouncer.Reset();
			SearchTerm = null;
			Items.Clear();
			ResetLoadingValue();
		}

		private void ResetLoadingValue()
		{
			// Loading follows the debouncer's IsActive rather than simply turning off, so a search
			// that finishes does not clear the flag while the debouncer still reports work.
			IsLoading = _debouncer.IsActive;
		}
	}
}
