/*
 * Builds a centred profile header: a 60 by 60 avatar from the user's avatar URL above a bold label
 * with the display name and, on the next line, the email address.
 */
using System;
using Peltabex.Data;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class UserHeader : ContentView
	{
		AvatarImageView _image;
		Label _titleLabel;

		public UserHeader(User user)
		{
			// The URL converts implicitly to an ImageSource.
			ImageSource imageSource = user.AvatarUrl;

			_image = new AvatarImageView {
				HeightRequest = 60,
				WidthRequest = 60,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Source = imageSource,
			};

			_titleLabel = new Label {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 22,
				FontAttributes = FontAttributes.Bold,
				FormattedText = HeaderFormattedString(user),
				HeightRequest = Device.OnPlatform(100, -1, -1),
			};

			var stack = new StackLayout {
				Padding = new Thickness(0, 12),
				Spacing = 0,
			};

			stack.Children.Add(_image);
			stack.Children.Add(_titleLabel);

			Content = stack;
		}

		static FormattedString HeaderFormattedString(User user)
		{
			var str = new FormattedString();
			// These spans set their own sizes, 20 and 16, which replace the label's 22 for their
			// text.
			str.Spans.Add(new Span { Text = user.DisplayName, FontSize = 20, FontAttributes = FontAttributes.Bold });
			str.Spans.Add(new Span { Text = "\n" });
			str.Spans.Add(new Span { Text = user.EmailAddress, FontSize = 16 });

			return str;
		}
	}
}
