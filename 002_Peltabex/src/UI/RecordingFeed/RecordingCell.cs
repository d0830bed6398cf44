/*
 * Displays one feed recording. The constructor builds an avatar, a linked header and a body
 * preview limited to four lines, placed in a grid framed by spacer and line BoxViews.
 * OnBindingContextChanged then fills these views from the bound IRecording through
 * RecordingMessageBuilder. The last recording shown is kept, so rebinding an equal one does
 * nothing.
 */
using System;
using Peltabex.Data;
using Peltabex.UI.Recordings;
using Xamarin.Forms;

namespace Peltabex.UI.RecordingFeed
{
    public class RecordingCell : ViewCell
    {
		/// <summary>
		/// Shared template so list views can create this cell type for each item.
		/// </summary>
		public static readonly DataTemplate Template = new DataTemplate(typeof(RecordingCell));

		private AvatarImageView _avatar;
		private HyperlinkLabel _headerLabel;
		private Label _bodyPreview;

		private IRecording _recording;

        public RecordingCell()
        {
	        var layout = new Grid
	        {
				BackgroundColor = Colors.BackgroundLightColor,
				Padding = 8,
			};

			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto});
			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto});

	        // The first two columns add up to 24 + 12 = 36, the avatar's width request, and the
	        // avatar spans both; the star column gives the header the remaining width.
	        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 24 });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 12 });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

	        _avatar = new AvatarImageView
	        {
		        HeightRequest = 36,
		        WidthRequest = 36,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(6, 0, 0, 0),
	        };
	        layout.Children.Add(_avatar, 0, 0);
			Grid.SetColumnSpan(_avatar, 2);

			_headerLabel = new RecordingHeaderLabel();
			// Only spans that the builder gave a LinkedObject can raise this event, so
			// e.LinkedObject is always something App.Navigation reported it can navigate to.
			_headerLabel.LinkedObjectSelected += async (sender, e) =>
			{
				await App.Navigation.NavigateToAsync(e.LinkedObject);
			};
			layout.Children.Add(_headerLabel, 2, 0);

			_bodyPreview = new Label
			{
				BackgroundColor = Colors.BackgroundLightColor,
				Margin = new Thickness(8, 4),
				TextColor = Colors.TextOnLight,
				FontSize = 14,
			};
			_bodyPreview.Effects.Add(new MaxLinesEffect { MaxLines = 4 });
			layout.Children.Add(_bodyPreview, 0, 1);
			// The preview fills row 1 across all three columns, so it runs beneath the avatar
			// instead of being indented like the header.
			Grid.SetColumnSpan(_bodyPreview, 3);

			View = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Children =
				{
					// Top border
					new BoxView
					{
						HeightRequest = 6,
					},

					new BoxView
					{
						BackgroundColor = Colors.Line,
						HeightRequest = 1,
					},

					layout,

					new BoxView
					{
						BackgroundColor = Colors.Line,
						HeightRequest = 1,
					},

					// Bottom border
					new BoxView
					{
						HeightRequest = 6,
					},
				}
			};
        }

		protected override void OnBindingContextChanged()
		{
			var newRecording = BindingContext as IRecording;
			// A context that is not an IRecording, including null, leaves the previous content on
			// screen.
			if (newRecording == null)
			{
				return;
			}

			if (newRecording.Equals(_recording))
			{
				// already rendered the right recording, avoid re-render (e.g. triggered by DataTemplateSelector)
				return;
			}
			_recording = newRecording;

			_avatar.Source = AvatarUrlForRecording(newRecording);
			_headerLabel.StructuredText = RecordingMessageBuilder.GenerateRecordingMessage(newRecording);
			_bodyPreview.FormattedText = RecordingMessageBuilder.GenerateRecordingBodyPreview(newRecording);

			base.OnBindingContextChanged();
		}

		/// <summary>
		/// An email with a sender shows the sender's avatar; otherwise the author's avatar is used,
		/// and a missing author gives a null source.
		/// </summary>
		private string AvatarUrlForRecording(IRecording recording)
		{
			var email = recording as Email;
			if (email?.Sender != null)
			{
				return email.Sender.AvatarUrl;
			}
			return recording.Author?.AvatarUrl;
		}
	}
}
