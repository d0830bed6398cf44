/*
 * Navigation page exposing its current page as an IContentPage, plus that page's current content;
 * each is null when the current page is not an IContentPage.
 */
using Peltabex.Data;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class ContentNavigationPage : PeltabexNavigationPage, IIContentNavigationPage
	{
		public ContentNavigationPage(Page rootPage) : base(rootPage)
		{

		}

		public IContentPage CurrentContentPage {
			get {
				return CurrentPage as IContentPage;
			}
		}

		public IKeyable CurrentContent {
			get {
				return CurrentContentPage?.CurrentContent;
			}
		}
	}
}
