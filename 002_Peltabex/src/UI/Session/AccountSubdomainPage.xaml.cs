/*
 * Page for entering an account subdomain. A view model built from the supplied credentials does
 * the submitting. The page only moves keyboard focus around it: the entry loses focus while
 * submitting, and after a failed submit the help button wiggles and the entry is focused again.
 */
using System;
using Peltabex.Api;
using Peltabex.Data;
using Peltabex.Lib;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI.Session
{
    public partial class AccountSubdomainPage : PeltabexContentPage
    {
        AccountSubdomainViewModel ViewModel {
            get {
                return BindingContext as AccountSubdomainViewModel;
            }
        }

        public AccountSubdomainPage(IAccountSubdomainCredentials creds)
        {
            InitializeComponent();

            var viewModel = new AccountSubdomainViewModel(creds);
            BindingContext = viewModel;

            viewModel.Submitting += (sender, e) => {
                SubdomainEntry.Unfocus();
            };

            viewModel.SubmitFailed += async (sender, e) => {
                HelpButton.Wiggle();
                await System.Threading.Tasks.Task.Delay(10);
                SubdomainEntry.Focus();
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SubdomainEntry.Focus();
        }

        async void Handle_Completed(object sender, EventArgs e)
        {
            // Completed fires from the entry whether or not the input is submittable, so this
            // guard keeps Submit from running on input the view model rejects.
            if (!ViewModel.CanSubmit)
                return;

            await ViewModel.Submit();
        }
    }
}
