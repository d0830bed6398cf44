using System.Threading.Tasks;

namespace Peltabex.Data.Sources
{
	using Task = System.Threading.Tasks.Task;

	/// <summary>
	/// Data source that can load further items on demand.
	/// </summary>
	public interface IInfiniteScrollDataSource
	{
		bool HasMore { get; }
		/// <summary>
		/// Lets a list ask whether a shown item is the last one, which is the point to call
		/// LoadMore.
		/// </summary>
		bool IsLastItem (object item);
		Task LoadMore ();
	}
}
