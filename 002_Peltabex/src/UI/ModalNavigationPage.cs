/*
 * Wraps one modal page, and on Android puts a placeholder beneath it. PopOrDismissAsync discounts
 * that placeholder, so a stack of placeholder plus one page counts as 1 and closes the modal
 * instead of popping.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class ModalNavigationPage : PeltabexNavigationPage
	{
		public ModalNavigationPage(ModalContentPage page)
		{
			if (Device.RuntimePlatform == Device.Android)
				PushAsync(new PlaceholderPage(), false);

			PushAsync(page, false);
		}

		public Task PopOrDismissAsync(bool animated = true)
		{
			var stackSize = this.Navigation.NavigationStack.Count;
			if (RootPage is PlaceholderPage)
				stackSize--;

			if (stackSize > 1)
				return Navigation.PopAsync(animated);
			else
				return Navigation.PopModalAsync(animated);
		}
	}
}
