/*
 * Shows a modal list of users to assign to, with the signed-in user first and each user from
 * UserStore.GetOtherUserList after it. Each row wraps a User in a UserCellView, which UserCell
 * renders as an avatar beside a label bound to the wrapper's Description. Choosing a row stores
 * that user in SelectedUser and then awaits Save, with DismissOnSave set on the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Xamarin.Forms;
using Peltabex.Data;
using Peltabex.Data.Sources;
using Peltabex.Data.Stores;

namespace Peltabex.UI
{
	public class UserChooserPage : ModalContentPage
	{
		ListView listView;
		/// <summary>
		/// Observable, so rows added in LoadDataAsync appear in the already bound list without
		/// resetting ItemsSource.
		/// </summary>
		readonly ObservableCollection<UserCellView> Items;

		public User SelectedUser { get; private set; }

		public UserChooserPage()
		{
			Title = "Assign to";

			DismissOnSave = true;

			Items = new ObservableCollection<UserCellView>();

			listView = new PeltabexListView {
				RowHeight = 56,
				SeparatorVisibility = SeparatorVisibility.None,
				ItemsSource = Items
			};

			listView.ItemTemplate = new DataTemplate(typeof(UserCell));

			listView.ItemSelected += async (sender, e) => {
				// SelectedUser is assigned before Save is awaited, so it already holds the choice
				// while Save runs.
				SelectedUser = (e.SelectedItem as UserCellView).User;
				await Save();
			};

			Content = listView;
		}

		protected async override Task LoadDataAsync(bool isFirstAppearance)
		{
			// Later appearances keep the rows already loaded instead of adding them a second time.
			if (isFirstAppearance) {
				var users = await UserStore.GetOtherUserList();
				Items.Add(new UserCellView(App.Session.CurrentUser));
				foreach (var user in users) {
					Items.Add(new UserCellView(user));
				}
			}
		}

	}

	public class UserCellView
	{
		public User User { get; private set; }

		public UserCellView (User user)
		{
			User = user;
		}


		/// <summary>
		/// Builds a new FormattedString with one span, the display name, on every read; UserCell
		/// binds its label to this through the "Description" path.
		/// </summary>
		public FormattedString Description
		{
			get {
				var result = new FormattedString();
				result.Spans.Add(new Span { Text = User.DisplayName });
				return result;
			}
		}
	}

	public class UserCell : ViewCell
	{
		readonly AvatarImageView imageView;
		readonly Label labelView;

		public UserCell()
		{
			imageView = new AvatarImageView {
				HeightRequest = 40,
				WidthRequest = 40,
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(8)
			};

			labelView = new Label {
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				Margin = new Thickness(0, 0, 8, 0)
			};

			labelView.SetBinding(Label.FormattedTextProperty, "Description");

			var layout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children = {
					imageView,
					labelView
				},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			View = layout;
		}

		/// <summary>
		/// The avatar is set here instead of by binding, from the user's AvatarUrl string.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var userView = BindingContext as UserCellView;
			// Ends early when the context is not a UserCellView, leaving the previous avatar in
			// place.
			if (userView == null) return;

			imageView.Source = userView.User.AvatarUrl;
		}
	}
}
