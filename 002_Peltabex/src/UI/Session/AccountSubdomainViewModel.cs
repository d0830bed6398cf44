/*
 * Looks up an account by the subdomain the user types and, when it is found, opens the credentials
 * page for sign-in. Submit runs the session lookup behind a loading dialog, and a NotFound
 * ApiException goes to HandleFailedAttempt, which counts misses and offers help from the second
 * one on. Help leads through RequestAccountList to a HelpPage whose submit calls RequestHelp with
 * the address typed there. Submitting and SubmitFailed let the view react around each attempt.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;
using Peltabex.Services;
using Peltabex.Api;
namespace Peltabex.UI.Session
{
	public class AccountSubdomainViewModel : CredentialsViewModel<IAccountSubdomainCredentials>
	{
		public EventHandler Submitting;
		public EventHandler SubmitFailed;

		public AccountSubdomainViewModel(IAccountSubdomainCredentials creds) : base(creds)
		{
			RequestAccountListCommand = new Command(async () => await RequestAccountList());
		}

		public string AccountSubdomain
		{
			get { return Model.AccountSubdomain; }
			set { Model.AccountSubdomain = value; 
				OnPropertyChanged("AccountSubdomain", "Placeholder", "CanSubmit");
			}
		}

		public string Placeholder { 
			get {
				// A blank or whitespace subdomain shows the sample hint; once any non-blank text
				// is typed, the placeholder becomes null.
				return CanSubmit ? null : "your-account.example"; 
			}
		}

		public ICommand RequestAccountListCommand { get; private set; }

		/// <summary>
		/// Nothing here resets it, so it counts NotFound results over the life of this view model.
		/// </summary>
		int failedAttempts = 0;
		public override bool CanSubmit
		{
			get
			{
				return !String.IsNullOrWhiteSpace(AccountSubdomain);
			}
		}


		public async override Task Submit()
		{

			// Only NotFound is handled here; other ApiException reasons and all other exceptions
			// propagate out of Submit.
			try
			{
				Submitting?.Invoke(this, EventArgs.Empty);
				using (UserDialogs.Instance.Loading())
					await App.Session.FindAccountBySubdomain(AccountSubdomain);
				var nextPage = new CredentialsPage(Model.CloneTo<SignInCredentials>());
				await App.Current.MainPage.Navigation.PushAsync(nextPage);

			}
			catch (ApiException ex) when (ex.Reason == ApiExceptionReason.NotFound)
			{
				await HandleFailedAttempt();
			}

		}

		async Task HandleFailedAttempt()
		{
			failedAttempts++;
			// Example: on the first miss failedAttempts is 1, so the plain alert shows and
			// SubmitFailed is raised; from the second miss on, the user is asked whether they want
			// help.
			if (failedAttempts < 2)
			{
				await App.Current.MainPage
				          .DisplayAlert(
							"Account not found",
					  		$"Couldn't find the account \"{AccountSubdomain}\". Check your Peltabex web address and try again.",
							"OK");
				SubmitFailed?.Invoke(this, EventArgs.Empty);
				return;
			}
			var showHelp = await App.Current.MainPage
							 .DisplayAlert("Account not found. Need help?", null, "Yes", "No");
			if (showHelp)
				await RequestAccountList();
			else
				SubmitFailed?.Invoke(this, EventArgs.Empty);
		}

		Task RequestAccountList()
		{
			Logger.Debug("Request account list clicked");
			var nextPage = new HelpPage(null, RequestHelp, "Account Help");
			return App.Current.MainPage.Navigation.PushAsync(nextPage);
		}

		async Task RequestHelp(string emailAddress)
		{
			var requestSent = await App.Session.RequestAccountList(emailAddress);
			if (requestSent)
				await App.Current.MainPage.DisplayAlert("Check your email", 
					                                    $"We sent an email to {emailAddress} with instructions.", "OK");
		}
	}
}
