/*
 * Page with a jump bar that can enter search mode, optionally with a query, and that holds its
 * renderer and placeholder texts.
 */
using System.Threading.Tasks;

namespace Peltabex.UI
{
	public interface IJumpBarPage
	{
		void SetRenderer (IJumpBarPageRenderer renderer);
		void ClearRenderer ();

		string SearchModePlaceholderText { get; }
		string ViewModePlaceholderText { get; }

		JumpBarResultsPage ResultsView { get; }
		bool JumpBarVisible { get; }

		Task EnterSearchMode (string query = null);
	}
}
