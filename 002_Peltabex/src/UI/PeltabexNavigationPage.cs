/*
 * Navigation page whose bar shows white text on the app's primary colour; both constructors apply
 * this style.
 */
#nullable enable annotations
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class PeltabexNavigationPage : NavigationPage
	{
		public PeltabexNavigationPage()
		{
			ConfigureStyle();
		}

		public PeltabexNavigationPage(Page page) : base(page)
		{
			ConfigureStyle();
		}

		private void ConfigureStyle()
		{
			BarTextColor = Color.White;
			BarBackgroundColor = Colors.Primary;
		}
	}
}
