/*
 * Signs in with email and password and routes on the result: a failure offers password help, and a
 * pending challenge opens the SMS page. ShowForgotPasswordPage opens a HelpPage prefilled with
 * Email, whose submit calls RequestGuestPass for the model's subdomain.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Peltabex.Api;
using Peltabex.Lib;
using Peltabex.Services;
using Xamarin.Forms;
using System;
using System.Windows.Input;

namespace Peltabex.UI.Session
{
	public class CredentialsViewModel : CredentialsViewModel<SignInCredentials>
	{
		public string Email
		{
			get => Model.Email;
			set
			{
				// Raising Email also re-evaluates SubmitCommand through the base override.
				Model.Email = value; OnPropertyChanged(nameof(Email));
			}
		}

		public string Password
		{
			get => Model.Password;
			set
			{
				Model.Password = value;
				OnPropertyChanged(nameof(Password));
			}
		}
		public ICommand PasswordHelpCommand { get; private set; }


		public CredentialsViewModel(SignInCredentials credentials) : base(credentials)
		{
			PasswordHelpCommand = new Command(async () => await ShowForgotPasswordPage());
		}

		bool _isSubmiting = false;
		public override async Task Submit()
		{
			// A call made while another is still awaiting returns at once; the flag is set before
			// the first await, so two calls from one handler start only one request.
			if (_isSubmiting)
				return;
			_isSubmiting = true;
			AuthResponse response = null;
			try
			{
				using (UserDialogs.Instance.Loading())
					response = await App.Session.CreateSession(Model);
			}
			catch (Exception ex)
			{
				// A thrown request is shown as an alert, and clearing the flag lets the user
				// submit again.
				await App.Current.MainPage.DisplayExceptionAlert(ex);
				_isSubmiting = false;
				return;
			}

			// Statuses other than Failure and SuccessPendingChallenge take no action here.
			if (response.Status == AuthResponseStatus.Failure)
			{
				var showHelp = await App.Current.MainPage
								 .DisplayAlert("Incorrect login. Need help?", null, "Yes", "No");
				if (showHelp)
					await ShowForgotPasswordPage();
			}
			else if (response.Status == AuthResponseStatus.SuccessPendingChallenge)
			{
				var nextPage = new SmsChallengePage((ITwoFactorCredentials)response.Credentials, response.PendingChallenge);
				await App.Current.MainPage.Navigation.PushAsync(nextPage);
			}
			_isSubmiting = false;
		}


		async Task ShowForgotPasswordPage()
		{
			var page = new HelpPage(Email, RequestGuestPass, "Password Help");
			await App.Current.MainPage.Navigation.PushAsync(page);
		}

		async Task RequestGuestPass(string emailAddress)
		{
			var requestSent = await App.Session.RequestGuestPass(Model.AccountSubdomain,
															 emailAddress);
			if (requestSent)
				await App.Current.MainPage.DisplayAlert("Check your email",
														 $"We sent an email to {emailAddress} with instructions.", "OK");
		}
	}
}
