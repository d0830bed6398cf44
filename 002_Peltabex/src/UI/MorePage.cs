/*
 * Builds the cells and actions of the More tab. Each factory method returns one styled cell whose
 * tap pushes a page, opens a modal or changes a setting. While the tab is visible the global new
 * button is off, and it is restored on disappearing. Sign-out first asks through an action sheet
 * and destroys the session only when the Sign Out choice comes back.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Peltabex.Data;
using Peltabex.UI.Forms;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class MorePage : PeltabexContentPage
	{
		/// <summary>
		/// Never reset, so it keeps growing for as long as this page lives.
		/// </summary>
		int _versionCellTapCount = 0;

		public MorePage()
		{
			Title = "More";
			Icon = "tab_more";
			AutomationId = "MorePage";

			BackgroundColor = Colors.BackgroundDarkColor;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			App.Navigation.GlobalNewButtonEnabled = false;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			App.Navigation.GlobalNewButtonEnabled = true;
		}

		protected Cell TagsCell()
		{
			var cell = new TwoColumnCell<Label> {
				Accessory = CellAccessory.DisclosureIndicator,
				BackgroundColor = Colors.BackgroundLightColor,
				Left = { VerticalTextAlignment = TextAlignment.Center, TextColor = Colors.TextOnLight, Text = "Tags" },
			};

			cell.Tapped += async (s, e) => {
				await Navigation.PushAsync(new AccountTagsPage());
			};

			return cell;
		}

		protected Cell CurrentAccountCell()
		{
			// The right label shows the current account's name as plain text taken from
			// GenerateAccountDetail through ToString.
			return new TwoColumnCell<Label> {
				ShowSelectionStyle = false,
				Left = new Label { TextColor = Colors.TextOnLight, Text = "Current Account" },
				Right = new Label { TextColor = Colors.TextSecondaryOnLight, FontSize = 12, Text = this.GenerateAccountDetail(App.Session.CurrentAccount).ToString() },
				BackgroundColor = Colors.BackgroundLightColor,
			};
		}

		protected Cell AccountSwitchCell()
		{
			var cell = new TwoColumnCell<Label> {
				BackgroundColor = Colors.BackgroundLightColor,
				Accessory = CellAccessory.DisclosureIndicator,
				Left = { Text = "Switch Accounts", TextColor = Colors.TextOnLight}
			};
			cell.Tapped += async (object sender, System.EventArgs e) => {
				var accountPage = new Session.AccountSelectionPage();
				// Once an account is chosen, the selection page is popped back to this one.
				accountPage.AccountSelected += (accountSender, accountEvent) => {
					Navigation.PopAsync();
				};
				await Navigation.PushAsync(accountPage);
			};
			return cell;
		}

		protected Cell FeedbackCell()
		{
			var cell = new TwoColumnCell<Label> {
				Accessory = CellAccessory.DisclosureIndicator,
				Left = { Text = "Help & Feedback", TextColor = Colors.TextOnLight },
				BackgroundColor = Colors.BackgroundLightColor,
			};
			cell.Tapped += async (sender, e) => {
				await App.Navigation.ShowFeedbackModal();
			};
			return cell;
		}

		protected Cell VersionCell()
		{
			var version = App.Env.FullVersion;
			var cell = new TwoColumnCell<Label> {
				BackgroundColor = Colors.BackgroundLightColor,
				Left = { TextColor = Colors.TextOnLight, Text = "Version" },
				Right = { TextColor = Colors.TextSecondaryOnLight, Text = version, FontSize = 12},
			};
			cell.Tapped += (sender, e) => {
				_versionCellTapCount += 1;
				// Taps one to six do nothing; the seventh and each later tap set DeveloperMode and
				// show the alert saying a restart is needed.
				if (_versionCellTapCount >= 7) {
					App.Settings.DeveloperMode = true;
					this.DisplayAlert("Developer Mode Engaged", "Restart to take effect", "🖖");
				}
			};
			return cell;
		}

		protected Cell DeveloperToolsCell()
		{
			var cell = new TwoColumnCell<Label> {
				Accessory = CellAccessory.DisclosureIndicator,
				Left = { Text = "Developer Tools", TextColor = Colors.TextOnLight },
				BackgroundColor = Colors.BackgroundLightColor,
			};
			cell.Tapped += async (sender, e) => {
				await Navigation.PushAsync(new DeveloperToolsPage());
			};
			return cell;
		}

		FormattedString GenerateAccountDetail(Account account)
		{
			var str = new FormattedString();
			str.Spans.Add(new Span { Text = account.Name, ForegroundColor = Color.Gray });
			return str;
		}

		protected async Task OnSignOut()
		{
			var actionSheetTitle = "Are you sure you want to sign out?";
			var destroyButton = "Cancel";
			var signOutText = "Sign Out";

			// "Cancel" goes in the sheet's cancel slot and "Sign Out" in its destructive slot;
			// only a returned "Sign Out" signs out, so dismissing does nothing.
			var selection = await this.DisplayActionSheet(actionSheetTitle, destroyButton, signOutText);

			if (signOutText.Equals(selection)) {
				Logger.Information("User requested sign out");
				await App.Session.DestroySession();
			}
		}
	}
}
