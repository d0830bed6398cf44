/*
 * Lists contacts from a replaceable loader, by default the full contact list from App.Data. The
 * list loads on first appearance, on pull-to-refresh and whenever a contact-created or
 * contact-changed message arrives. Every path goes through LoadContacts, which replaces
 * ItemsSource, reports failures in an alert and always clears the refresh and footer indicators.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Xamarin.Forms;
using Peltabex.Data.Sources;
using Peltabex.Data.Stores;
using Peltabex.Data;
using Peltabex.Lib;

namespace Peltabex.UI
{
	public class ContactsListPage : JumpBarPage
	{
		public delegate Task<ContactList> ContactDataSourceLoader ();

		private ContactDataSourceLoader _dataSourceLoader;
		public ContactDataSourceLoader DataSourceLoader {
			private get {
				// With no loader set, a new default loader is built on each read.
				return _dataSourceLoader ?? new ContactDataSourceLoader (async () => await App.Data.Contacts.GetContactList (null));
			}
			set {
				_dataSourceLoader = value;
			}
		}

		private PeltabexListView _listView;

		private bool _isLoaded = false;

		private string _headerText = null;
		public string HeaderText {
			get {
				return _headerText;
			}
			set {
				// Equal values return early, so the header view is rebuilt only when the text
				// changes.
				if (_headerText == value) {
					return;
				}
				_headerText = value;
				ConfigureHeader (_headerText);
			}
		}

		public ContactsListPage (Contact company = null)
		{
			_listView = new PeltabexListView () {
				ItemTemplate = new DataTemplate (typeof(ContactCell)),
				BlankStateMessage = "No Contacts yet!",
				RowHeight = ContactCell.RowHeight,
				SeparatorVisibility = SeparatorVisibility.None,
				IsPullToRefreshEnabled = true,
				HasLoadingFooter = true,
			};
			_listView.Behaviors.Add (new ContentNavigationListViewBehavior ());
			_listView.Refreshing += async (object sender, EventArgs e) => await LoadContacts ();
			App.MessageHub.Subscribe<ContactCreatedMessage> (async obj => await LoadContacts ());
			App.MessageHub.Subscribe<ContactChangedMessage> (async obj => await LoadContacts ());

			Content = _listView;
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing ();

			// LoadContacts catches its own errors, so the flag is set even after a failed load;
			// later loads then come only from refresh or contact messages.
			if (!_isLoaded) {
				await LoadContacts ();
				_isLoaded = true;
			}
		}

		private async Task LoadContacts() {
			try {
				_listView.ItemsSource = await DataSourceLoader();
			}
			catch (Exception err) {
				Logger.TraceException (err);
				await this.DisplayExceptionAlert (err, "Error loading contacts");
			}
			finally {
				_listView.IsRefreshing = false;
				_listView.HasLoadingFooter = false;
			}
		}

		private void ConfigureHeader(string text)
		{
			// Null or empty text removes the header, since default(StackLayout) is null.
			if (string.IsNullOrEmpty (text)) {
				_listView.Header = default(StackLayout);
				return;
			}
			var layoutView = new StackLayout {BackgroundColor = Colors.BackgroundLightColor};
			layoutView.Children.Add (new Label { 
				Text = text,
				TextColor = Colors.TextSecondaryOnLight,
				Margin = new Thickness (6,8,0,0),
				FontSize = 13,
			});
			layoutView.Children.Add (new BoxView {
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Color = Colors.LineLight,
			});
			_listView.Header = layoutView;
		}
	}
}
