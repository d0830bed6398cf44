/*
 * Entry page of the signed-out flow: sign-in pushes the subdomain step with fresh credentials, and
 * learn-more opens an external link, with each tap recorded through App.Analytics first.
 */
using Peltabex.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Peltabex.Services;

namespace Peltabex.UI.Session
{
	public partial class WelcomePage : PeltabexContentPage
	{
		public WelcomePage()
		{
			InitializeComponent();
		}

		async void Handle_SignInClicked (object sender, System.EventArgs e)
		{
			App.Analytics.Track(AnalyticsEvent.WelcomeSignIn);
			await Navigation.PushAsync(new AccountSubdomainPage(new SignInCredentials()), true);
		}

		void Handle_LearnMoreClicked (object sender, System.EventArgs e)
		{
			App.Analytics.Track(AnalyticsEvent.WelcomeLearnMore);
			App.Navigation.NavigateToUri("https://product.example");
		}
	}
}
