/*
 * Shows the contacts that carry one tag, with a search box. TagPageModel exposes the
 * tagged-contacts source while the search term is blank. Once a term is entered it switches to a
 * contact search limited to that tag, and it raises Source only when the switch actually happens.
 * TagPage reuses SearchPage's layout but replaces its binding context with this model. It asks the
 * model to announce Source whenever the context changes and loads more tagged contacts each time
 * the page appears.
 */
using System;
using Peltabex.Data;
using Peltabex.Data.Sources;
using Serilog;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class TagPageModel : ViewModel, ISearchPageModel
    {
		ContactSearchDataSource _contactSearchDataSource;
		TaggedContactsDataSource _taggedContactsDataSource;
		string _searchTerm;

	    public DataSource<Contact> Source
	    {
		    get
		    {
				if (string.IsNullOrWhiteSpace(SearchTerm))
					return _taggedContactsDataSource;
			    return _contactSearchDataSource;
		    }
	    }

        public string SearchTerm
        {
	        get => _searchTerm;
	        set
	        {
		        // Null counts as empty; the trimmed term is compared against the trimmed stored one.
		        var term = value ?? "";
		        if (!string.Equals(term.Trim(), _searchTerm?.Trim()))
		        {
			        var preSource = Source;
			        _searchTerm = term;
			        OnPropertyChanged(nameof(SearchTerm));

			        // Source is worked out again from the new term. For example, going from "" to
			        // "ann" switches from the tagged source to the search source, so Source is
			        // raised; going from "ann" to "anna" keeps the search source, so it is not.
			        if (!Source.Equals(preSource))
				        OnPropertyChanged(nameof(Source));
		        }
	        }
        }

        public bool DirectToSearch => Source.Equals(_contactSearchDataSource) && _contactSearchDataSource.IsIdleAndEmpty;

        public TagPageModel(Tag tag)
        {
	        _contactSearchDataSource = new ContactSearchDataSource();
	        _contactSearchDataSource.BaseQuery.Tags = new TagList { tag };

	        _taggedContactsDataSource = new TaggedContactsDataSource(tag);

	        // Every term change queues a search, including clearing the term; QueueSearch then
	        // resets the search source.
	        this.PropertyChanged += async (sender, e) =>
	        {
		        if (e.PropertyName == nameof(SearchTerm))
					await _contactSearchDataSource.QueueSearch(SearchTerm);
	        };
        }

	    public void Switched()
	    {
		    OnPropertyChanged(nameof(Source));
	    }

        public System.Threading.Tasks.Task Load()
        {
	        return ((IInfiniteScrollDataSource)_taggedContactsDataSource).LoadMore();
        }
    }

	public class TagPage : SearchPage
	{
		TagPageModel TagPageModel => (TagPageModel)BindingContext;

		public TagPage(Tag tag)
		{
			this.Title = tag.Name;

			BindingContext = new TagPageModel(tag);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// This also runs when SearchPage's constructor sets its own SearchPageModel, whose
			// Switched does nothing. Once the TagPageModel is set, Switched raises Source so the
			// list binds to the right source.
			PageModel.Switched();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Each appearance calls LoadMore on the tagged source again.
			await TagPageModel.Load();
		}
	}
}
