/*
 * Root page giving its Forms page plus the current content and navigation.
 */
using Peltabex.Data;
using Peltabex.UI;
using Xamarin.Forms;

namespace Peltabex
{
	public interface IRootPage
	{
		IContentPage CurrentContentPage { get; }
		IKeyable CurrentContent { get; }
		INavigation CurrentNavigation { get; }
		Page Page { get; }
	}
}
