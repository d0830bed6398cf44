/*
 * A page that asks for an email address and hands it to an action supplied by the caller. HelpPage
 * builds its HelpPageViewModel from the constructor arguments; keyboard completion or the submit
 * command calls Submit, which pops this page and then awaits SubmitAction with the address.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Peltabex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Peltabex.UI.Session
{
	public partial class HelpPage : PeltabexContentPage
	{

		public HelpPageViewModel ViewModel => BindingContext as HelpPageViewModel;

		public HelpPage(string emailAddress = null, Func<string, Task> action = null, string pageTitle = null) : base()
		{
			
			InitializeComponent();
			BindingContext = new HelpPageViewModel()
			{
				EmailAddress = emailAddress,
				SubmitAction = action,
				PageTitle = pageTitle
			};

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			EmailField.Focus();
		}

		async void Handle_Completed (object sender, System.EventArgs e)
		{
			await ViewModel.Submit();
		}


	}

	public class HelpPageViewModel : ViewModel
	{

		string _emailAddress;
		bool _isSubmitting;
		/// <summary>
		/// HelpPage's constructor always sets PageTitle, so there a null title replaces this
		/// default.
		/// </summary>
		string _pageTitle = "Account Help";

		public HelpPageViewModel()
		{
			SubmitCommand = new Command(async () => await Submit(), () => CanSubmit);
		}
		public ICommand SubmitCommand { get; private set; }

		public Func<string, Task> SubmitAction { get; set; }

		public string EmailAddress
		{
			get => _emailAddress; 
			set
			{
				_emailAddress = value;
				OnPropertyChanged(nameof(EmailAddress));
				// CanSubmit is computed from EmailAddress, so its change is raised alongside.
				OnPropertyChanged(nameof(CanSubmit));
			}
		}

		public string PageTitle
		{
			get => _pageTitle;
			set
			{
				_pageTitle = value;
				OnPropertyChanged(nameof(PageTitle));
			}
		}

		public bool CanSubmit => !string.IsNullOrWhiteSpace(EmailAddress);

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(EmailAddress))
				(SubmitCommand as Command)?.ChangeCanExecute();

		}

		public async Task Submit()
		{
			if (!CanSubmit || _isSubmitting)
				return;
			_isSubmitting = true;
			try
			{
				// The page is popped before the action runs, so any alert the action shows appears
				// over the previous page.
				await App.Current.MainPage.Navigation.PopAsync();
				if (SubmitAction != null)
					await SubmitAction(EmailAddress);
			}
			catch (Exception ex)
			{
				// Failures from popping or from the action are both shown, and the flag is still
				// cleared afterwards.
				await App.DisplayExceptionAlert(ex);
			}
			_isSubmitting = false;
		}
	}
}
