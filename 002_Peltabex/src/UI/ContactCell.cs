/*
 * List cell for a Contact: a round avatar beside a formatted description of the contact's name
 * and, when present, summary. When the binding context becomes a Contact, LoadContact sets the
 * avatar source and rebuilds the description; Template lets lists reuse a single DataTemplate.
 */
using Peltabex.Data;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class ContactCell : ViewCell
	{
		/// <summary>
		/// Matches the avatar: 40 high plus an 8 margin above and below gives 40 + 16 = 56.
		/// </summary>
		public const int RowHeight = 56;

		protected readonly AvatarImageView _avatar;
		protected readonly Label _description;

		public Contact Contact {
			get {
				var contact = BindingContext as Contact;
				return contact;
			}
		}

		public static readonly DataTemplate Template = new DataTemplate(typeof(ContactCell));

		public ContactCell ()
		{
			Height = RowHeight;
			// AspectFill replaces the AspectFit default set by AvatarImageView.
			_avatar = new AvatarImageView {
				HeightRequest = 40,
				WidthRequest = 40,
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness (8),
			};
			_description = new Label {
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				Margin = new Thickness (0, 0, 8, 0),
			};
			View = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children = {
					_avatar,
					_description
				},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
		}

		protected override void OnBindingContextChanged ()
		{
			var contact = BindingContext as Contact;
			// A context that is not a Contact returns early and leaves the avatar and text
			// unchanged.
			if (contact == null) {
				return;
			}
			LoadContact (contact);

			base.OnBindingContextChanged ();
		}

		protected void LoadContact(Contact contact)
		{
			_avatar.Source = contact.AvatarUrl;
			_description.FormattedText = DescriptionForContact(contact);
		}

		private static FormattedString DescriptionForContact(Contact contact)
		{
			var description = new FormattedString ();

			description.Spans.Add (new Span { Text = contact.DisplayName, FontSize = 17 });

			// A contact without a summary gives a name-only, single-line description.
			if (contact.HasSummary) {
				// The leading newline puts the smaller, secondary-colored summary on its own line
				// under the 17-point name.
				description.Spans.Add (new Span {
					Text = "\n" + contact.Summary,
					ForegroundColor = Colors.TextSecondaryOnLight,
					FontSize = 14,
				});
			}

			return description;
		}
	}
}
