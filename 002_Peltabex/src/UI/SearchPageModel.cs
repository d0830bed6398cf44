/*
 * Holds the search term for a contact search. The model listens to its own PropertyChanged event
 * and passes every SearchTerm change to the ContactSearchDataSource's QueueSearch. DirectToSearch
 * is true while that source is idle with no term and no results.
 */
using Peltabex.Data;
using Peltabex.Data.Sources;
using Peltabex.Lib;

namespace Peltabex.UI
{
	public class SearchPageModel : ViewModel, ISearchPageModel
	{
		string _searchTerm;

		public ContactSearchDataSource ContactSearchDataSource { get; private set; }

		public DataSource<Contact> Source => ContactSearchDataSource;

		public string SearchTerm
		{
			get => _searchTerm;
			set
			{
				// The incoming value is compared after TrimAndReduce, but the raw value is what
				// gets stored and raised.
				if (!string.Equals(value.TrimAndReduce(), _searchTerm))
				{
					_searchTerm = value;
					OnPropertyChanged(nameof(SearchTerm));
				}
			}
		}

		public bool DirectToSearch => ContactSearchDataSource.IsIdleAndEmpty;

		public SearchPageModel()
		{
			ContactSearchDataSource = new ContactSearchDataSource();

			PropertyChanged += async (sender, e) =>
			{
				if (e.PropertyName == nameof(SearchTerm))
					await ContactSearchDataSource.QueueSearch(SearchTerm);
			};
		}

		public void Switched()
		{
		}
	}
}
