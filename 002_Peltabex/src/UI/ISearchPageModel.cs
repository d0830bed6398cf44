/*
 * View model for contact search, with a search term, a results source and a Switched hook.
 */
namespace Peltabex.UI
{
	public interface ISearchPageModel: IViewModel
	{
		string SearchTerm { get; set; }

		Data.Sources.DataSource<Data.Contact> Source { get; }

		bool DirectToSearch { get; }

		void Switched ();
	}
}
