/*
 * Extension helpers over INavigation for presenting modal pages, finding a page among the modal
 * stacks, popping only when a stack has pages and removing matching pages from the navigation
 * stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI
{
	public static class NavigationExtensions
	{
		public static Task PresentModalPageAsync (this INavigation navigation, ModalContentPage page)
		{
			return navigation.PushModalAsync (new ModalNavigationPage (page));
		}

		public static bool IsPageInModalStack (this INavigation navigation, Page page)
		{
			if (navigation.ModalStack.Contains(page)) {
				return true;
			}

			// Modal pages that are navigation containers are searched through their own navigation
			// stacks, so a page pushed inside a modal navigation page is also found.
			foreach (Page modalPage in navigation.ModalStack) {
				if (modalPage is INavigationPageController) {
					if (modalPage.Navigation.NavigationStack.Contains (page)) {
						return true;
					}
				}
			}

			return false;
		}

		public static async Task PopAsyncSafely (this INavigation navigation)
		{
			if (navigation.NavigationStack.Any()) {
				await navigation.PopAsync ();
			}
		}

		public static async Task PopModalAsyncSafely (this INavigation navigation)
		{
			if (navigation.ModalStack.Any()) {
				await navigation.PopModalAsync ();
			}
		}

		public delegate bool NavigationPageMatch(Page page);
		public delegate bool NavigationPageMatch<T>(T page) where T:Page;

		public static void RemoveAllMatches(this INavigation navigation, NavigationPageMatch matcher)
		{
			// The stack is copied with ToList before any RemovePage call, so removal does not
			// alter the sequence being searched; a NavigationPage is tested by its CurrentPage,
			// but the wrapper itself is what gets removed.
			var toRemove = navigation.NavigationStack.ToList().FindAll(page => {
				if (page is NavigationPage) {
					page = (page as NavigationPage).CurrentPage;
				}
				return matcher(page);
			});

			foreach (var page in toRemove) {
				navigation.RemovePage(page);
			}
		}

		public static void RemoveAllMatches<T>(this INavigation navigation, NavigationPageMatch<T> matcher) where T: Page
		{
			navigation.RemoveAllMatches((NavigationPageMatch)((Page page) => page is T && matcher(page as T)));
		}
	}
}
