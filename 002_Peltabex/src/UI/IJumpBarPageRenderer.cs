/*
 * Renderer side of the jump bar, raising events around search-mode transitions.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Peltabex.UI
{
	/// <summary>
	/// Jump bar page renderer.
	/// </summary>
	public interface IJumpBarPageRenderer
	{
		/// <summary>
		/// The entering and exiting events carry CancelEventArgs, so handlers can set Cancel.
		/// </summary>
		event EventHandler<CancelEventArgs> EnteringSearchMode;
		event EventHandler EnteredSearchMode;
		event EventHandler<CancelEventArgs> ExitingSearchMode;
		event EventHandler ExitedSearchMode;

		Task RequestEnterSearchMode (string query = null);
	}
}
