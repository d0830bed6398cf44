/*
 * Code-behind that loads the XAML layout and binds it to a new OfflineErrorPageViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI
{
	public partial class OfflineErrorPage : ContentPage
	{
		public OfflineErrorPage ()
		{
			InitializeComponent ();
			BindingContext = new OfflineErrorPageViewModel();
		}
	}
}
