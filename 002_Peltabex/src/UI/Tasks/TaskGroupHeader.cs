/*
 * Header row for a task group in the grouped list. It shows the group name and its
 * more-description above a line, and collapses completely for empty groups. Tapping it pushes a
 * TaskFrameList for the group, but only when the group reports more tasks. Labels, visibility and
 * height are all set again from the binding context each time it changes.
 */
using Peltabex.Data;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
    class TaskGroupHeader : ViewCell
    {
        /// <summary>
        /// Shared template that TaskListView.ConfigureListView assigns as the list's group header
        /// template.
        /// </summary>
        public static readonly DataTemplate Template = new DataTemplate(typeof(TaskGroupHeader));

        Label _groupLabel;
        Label _showMoreLabel;
        StackLayout _labels;
        StackLayout _layout;

        public TaskGroupHeader ()
        {
            _groupLabel = new Label
            {
                TextColor = Colors.TextSecondaryOnDark,
                BackgroundColor = Colors.BackgroundDarkColor,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(8, 4),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
            };

            // EndAndExpand pushes the description to the right edge of the horizontal label row,
            // away from the group name.
            _showMoreLabel = new Label {
                TextColor = Colors.TextSecondaryOnDark,
                BackgroundColor = Colors.BackgroundDarkColor,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(8, 4),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
            };

            _labels = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    _groupLabel, _showMoreLabel
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            _layout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = {
                    _labels,
                    new Line(),
                },
            };
            
            // The command reads BindingContext at tap time, so a header later bound to another
            // group opens that group. Taps on groups without more tasks do nothing.
            var tapper = new TapGestureRecognizer {
                Command = new Command(obj =>
                {
                    var group = BindingContext as TaskGroup;

                    if (group != null && group.HasMore)
                    {
                        this.FindParentPage().Navigation.PushAsync(new TaskFrameList(group));
                    }
                })
            };

            _layout.GestureRecognizers.Add(tapper);
            View = _layout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var group = BindingContext as TaskGroup;

            // Any context that is not a TaskGroup, such as null, returns early and leaves the
            // header as it was last set.
            if (group == null)
                return;

            // Empty groups are both hidden and given zero height so they leave no gap in the list.
            if (group.Count == 0)
            {
                _layout.IsVisible = false;
                _layout.HeightRequest = 0;
            }
            else
            {
                _layout.IsVisible = true;
                // Sets the height back to 56 (44 + 12), because a group shown earlier in this cell
                // may have collapsed it to 0.
                _layout.HeightRequest = 44 + 12;
                _groupLabel.Text = group.Name;
                _showMoreLabel.Text = group.MoreDescription;
            }
        }
    }
}
