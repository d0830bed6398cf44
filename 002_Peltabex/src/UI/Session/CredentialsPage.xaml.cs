/*
 * Sign-in page that binds a CredentialsViewModel and submits when the user finishes typing or a
 * password manager fills both fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Peltabex.Api;
using System;

namespace Peltabex.UI.Session
{
	public partial class CredentialsPage : PeltabexContentPage
	{
		CredentialsViewModel ViewModel => BindingContext as CredentialsViewModel;

		public CredentialsPage(SignInCredentials creds)
		{
			InitializeComponent();
			BindingContext = new CredentialsViewModel(creds);
			EmailField.PasswordManagerHandler = async (login, password) => 
			{
				ViewModel.Email = login;
				ViewModel.Password = password;
				// Both are guarded by CanSubmit so an incomplete fill does not start a sign-in.
				if (ViewModel.SubmitCommand.CanExecute(null))
					ViewModel.SubmitCommand.Execute(null);
				if (ViewModel.CanSubmit)
					await ViewModel.Submit();
			};
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Focuses the first empty field, email before password; with both filled, no field is
			// focused.
			if (String.IsNullOrWhiteSpace(ViewModel.Email))
				EmailField.Focus();
			else if (String.IsNullOrWhiteSpace(ViewModel.Password))
				PasswordField.Focus();
		}

		async void Handle_Completed (object sender, System.EventArgs e)
		{
			// Keyboard completion submits only once the credentials make CanSubmit true.
			if (!ViewModel.CanSubmit)
				return;
			await ViewModel.Submit();
		}

	}
}
