/*
 * Shows a spinner until the session's available accounts load, then swaps the list in as the page
 * content. Picking an account asks the session to switch to it. AccountSelected is raised only
 * when that switch succeeds; otherwise an error alert is shown.
 */
using System;
using Peltabex.Data;
using Peltabex.Lib;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI.Session
{
    public partial class AccountSelectionPage : PeltabexContentPage
    {
        public delegate void AccountSelectedHandler(Object sender, SelectedItemChangedEventArgs e);
        public event AccountSelectedHandler AccountSelected;

        public AccountSelectionPage()
        {
            InitializeComponent();

            // The XAML-built list is not shown yet. LoadAccounts replaces this spinner with it
            // once the accounts arrive, and after a failed first load the spinner stays.
            Content = new LoadingIndicator { IsRunning = true };
        }

        async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var account = (Peltabex.Data.Account)e.SelectedItem;

            var res = await App.Session.SwitchCurrentAccount(account);

            if(res)
            {
                var handler = AccountSelected;

                handler?.Invoke(this, e);
            }
            else
            {
                await this.DisplayErrorAlert("Please try logging out and logging into that account", "Couldn't switch accounts");
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning to the page fetches the accounts again and
            // rebinds the list.
            await LoadAccounts();
        }

        async System.Threading.Tasks.Task LoadAccounts()
        {
            try
            {
                var available = await App.Session.AvailableAccounts();

                this.List.ItemsSource = available;
                Content = List;
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
                await this.DisplayExceptionAlert(ex, "An error occured");
            }
        }
    }
}
