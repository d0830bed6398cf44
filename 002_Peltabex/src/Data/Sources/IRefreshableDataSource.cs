using System.Threading.Tasks;

namespace Peltabex.Data.Sources
{
	using Task = System.Threading.Tasks.Task;

	/// <summary>
	/// Data source that can be refreshed.
	/// </summary>
	public interface IRefreshableDataSource
	{
		bool CanRefresh { get; }
		Task Refresh ();
	}
}
