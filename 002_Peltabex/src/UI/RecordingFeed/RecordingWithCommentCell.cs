/*
 * A feed cell that shows a recording with a header, a preview of its body and, when there is one,
 * its latest comment. The constructor builds a fixed view tree once: a vertical stack whose third
 * child is a three-column grid holding every changing view, framed above and below by spacers and
 * rule lines. When the binding context becomes a different recording, the views are refilled from
 * it through RecordingMessageBuilder, and the comment row is shown or hidden as a group. Tapping a
 * link in the header navigates to the linked object.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI.RecordingFeed
{
    public class RecordingWithCommentCell : ViewCell
    {
        readonly AvatarImageView _avatar;
        readonly HyperlinkLabel _headerLabel;
        readonly Label _bodyPreview;

        readonly BoxView _commentSeparator;
        readonly AvatarImageView _commentAvatar;
        readonly Label _commentBody;

        // This is kind of a hackey way to do it, but piggy-backing off of the
        // binding context on the exact instance of a recording that we're viewing in the view.
        // If we accept an IRecording object as our binding context, then we'll get situations
        // where the IIdentifiers are equal but they're different serialiation endpoints,
        // and will be e.g. missing data available from other endpoints (when it would be available
        // if we weren't recreating the object off of the result set).
        Data.IRecording _recording;

        /// <summary>
        /// A shared template, so a list can create one cell of this type per row.
        /// </summary>
        public static readonly DataTemplate Template = new DataTemplate(typeof(RecordingWithCommentCell));

        public RecordingWithCommentCell()
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = {
                    new BoxView { HeightRequest = 6 },
                    new BoxView { HeightRequest = 1, BackgroundColor = Colors.Line },
                    new Grid { 
                        BackgroundColor = Colors.BackgroundLightColor,
                        Padding = 8,

                        RowDefinitions = {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = 2 },
                            new RowDefinition { Height = GridLength.Auto }
                        },

                        ColumnDefinitions = {
                            new ColumnDefinition { Width = new GridLength(24) },
                            new ColumnDefinition { Width = new GridLength(12) },
                            new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) }
                        },
                    },
                    new BoxView { HeightRequest = 1, BackgroundColor = Colors.Line },
                    new BoxView { HeightRequest = 6 },
                }
            };

            // The grid is fetched back by index, so any change to the stack's children above must
            // keep the grid at index 2.
            var grid = (Grid)stack.Children[2];

            _avatar = new AvatarImageView
            {
                HeightRequest = 36,
                WidthRequest = 36,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(6, 0, 0, 0)
            };

            // The avatar sits in row 0 and spans the 24-unit and 12-unit columns, so its 36-unit
            // width fits exactly in 24 + 12 = 36.
            grid.Children.Add(_avatar, 0, 0);
            Grid.SetColumnSpan(_avatar, 2);

            _headerLabel = new Recordings.RecordingHeaderLabel();
            _headerLabel.LinkedObjectSelected += async (sender, e) =>
            {
                await App.Navigation.NavigateToAsync(e.LinkedObject);
            };
            grid.Children.Add(_headerLabel, 2, 0);

            _bodyPreview = new Label
            {
                BackgroundColor = Colors.BackgroundLightColor,
                Margin = new Thickness(8, 4),
                TextColor = Colors.TextOnLight,
                FontSize = 14,
                Effects = {
                    new MaxLinesEffect {MaxLines = 4},
                }
            };

            // The preview spans all three columns in row 1, below the avatar and header.
            grid.Children.Add(_bodyPreview, 0, 1);
            Grid.SetColumnSpan(_bodyPreview, 3);

            _commentSeparator = new BoxView
            {
                BackgroundColor = Colors.Line,
                HeightRequest = 2,
                Margin = new Thickness(16, 0),
            };
            grid.Children.Add(_commentSeparator, 0, 2);
            Grid.SetColumnSpan(_commentSeparator, 3);

            _commentAvatar = new AvatarImageView
            {
                HeightRequest = 24,
                WidthRequest = 24,
                VerticalOptions = LayoutOptions.Start,
            };

            grid.Children.Add(_commentAvatar, 0, 3);

            _commentBody = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = 14,
                TextColor = Colors.TextOnLight,
            };

            // The comment text spans columns 1 and 2, the 12-unit gap plus the star column, beside
            // the 24-unit comment avatar.
            grid.Children.Add(_commentBody, 1, 3);
            Grid.SetColumnSpan(_commentBody, 2);

            View = stack;
        }

        protected override void OnBindingContextChanged()
        {
            var recording = BindingContext as Data.IRecording;
            if (recording == null)
            {
                return;
            }

            // Rebinding the same recording returns early and leaves the views untouched. Both
            // early returns also skip the base call at the end of the method.
            if (recording.Equals(_recording))
            {
                return;
            }

            // Stored so that the next binding-context change can be compared against it.
            _recording = recording;

            _avatar.Source = AvatarUrlForRecording(recording);
            _headerLabel.StructuredText = RecordingMessageBuilder.GenerateRecordingMessage(recording);
            _bodyPreview.FormattedText = RecordingMessageBuilder.GenerateRecordingBodyPreview(recording);

            // Only the last comment is shown. When Comments is null or Last yields null, the
            // separator, comment avatar and comment text are all hidden together.
            var comment = recording.Comments?.Last;
            if (comment != null)
            {
                _commentSeparator.IsVisible = true;
                _commentAvatar.IsVisible = true;
                _commentBody.IsVisible = true;

                _commentAvatar.Source = comment.Author.AvatarUrl;
                _commentBody.FormattedText = RecordingMessageBuilder.GenerateCommentMessage(comment);
            }
            else
            {
                _commentSeparator.IsVisible = false;
                _commentAvatar.IsVisible = false;
                _commentBody.IsVisible = false;
            }

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// An email with a sender uses the sender's avatar. Any other recording, including an email
        /// without a sender, falls back to the author's avatar, which is null when there is no
        /// author.
        /// </summary>
        string AvatarUrlForRecording(Data.IRecording recording)
        {
            var email = recording as Data.Email;
            if (email != null && email.Sender != null)
            {
                return email.Sender.AvatarUrl;
            }
            return recording.Author?.AvatarUrl;
        }
    }
}
