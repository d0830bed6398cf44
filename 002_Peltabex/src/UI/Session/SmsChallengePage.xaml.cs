/*
 * Page for the SMS code step: it binds an SmsChallengeViewModel and focuses the code entry on
 * appearing and whenever the view model resets entry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Peltabex.Data;
using Peltabex.Api;

namespace Peltabex.UI.Session
{
	public partial class SmsChallengePage : PeltabexContentPage
	{
		SmsChallengeViewModel ViewModel => BindingContext as SmsChallengeViewModel;

		public SmsChallengePage(ITwoFactorCredentials credentials, TwoFactorChallenge challenge)
		{
			InitializeComponent();
			BindingContext = new SmsChallengeViewModel(credentials, challenge)
			{
				OnEntryReset = () =>  ChallengeSecret.Focus()
			};
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			ChallengeSecret.Focus();
		}
	}
}
