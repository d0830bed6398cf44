/*
 * A page showing only a centred spinner on the dark background.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class LoadingPage : ContentPage
	{
		public LoadingPage()
		{
			BackgroundColor = Colors.BackgroundDarkColor;
			Content = LoadingIndicator.CenteredInView();
		}
	}
}
