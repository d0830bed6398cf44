/*
 * A developer tools page: one tap opens the log viewer. Another turns developer mode off in the
 * app settings, tells the user a restart is needed, and pops this page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI
{
	public partial class DeveloperToolsPage : PeltabexContentPage
	{
		public DeveloperToolsPage()
		{
			InitializeComponent();
		}

        private async void ViewLogs_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LogViewerPage());
        }


        private void DisableDeveloperMode_Tapped(object sender, EventArgs e)
        {
            App.Settings.DeveloperMode = false;
            DisplayAlert("Developer Mode Disengaged", "Restart app to take effect", "k");
            Navigation.PopAsync();
        }
	}
}
