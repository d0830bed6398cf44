/*
 * Navigation page carrying a Cancel toolbar item that pops the top modal page; the item is created
 * here but not added to any toolbar.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class CancellableNavigation : NavigationPage
	{
		public ToolbarItem CancelToolbarItem { get; private set; }

		public CancellableNavigation(Page root) : base(root)
		{
			CancelToolbarItem = new ToolbarItem { Text = "Cancel" };
			CancelToolbarItem.Clicked += (sender, e) => Navigation.PopModalAsync();
		}
	}
}
