/*
 * Lets a page take over back navigation, with an asynchronous check before navigating.
 */
using System.Threading.Tasks;

namespace Peltabex.UI
{
	public interface IBackButtonOverride
	{
		bool OverrideBackButtonBehavior { get; set; }

		void PerformNavigateBack ();
        Task<bool> BeforeNavigateBackAsync ();
	}
}
