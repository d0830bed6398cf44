/*
 * List row for a task, with a checkbox, the task text with an optional subject line, and a
 * category tag in a three-column grid. Ticking the box saves the new completion state through the
 * task store. The row is then rebound to the returned task, which redraws it through
 * OnBindingContextChanged and LoadTask.
 */
using Xamarin.Forms;
using Peltabex;
using Peltabex.Data;
using System;

namespace Peltabex.UI.Tasks
{
	public class TaskCell : ViewCell
	{
		TaskCheckbox _checkbox;
		Label _label;
		CategoryLabel _category;

		/// <summary>
		/// Shared template, so lists can create TaskCell rows without defining their own.
		/// </summary>
		public static readonly DataTemplate Template = new DataTemplate(typeof(TaskCell));

		public Task Task
		{
			get { return BindingContext as Task; }
		}

		public TaskCell()
		{
			var layout = new Grid {
				BackgroundColor = Colors.BackgroundLightColor,
				Padding = new Thickness(8, 4, 4, 4),
				HorizontalOptions = LayoutOptions.Fill,
				ColumnSpacing = 0
			};

			_checkbox = new TaskCheckbox {
				AutomationId = "Checkbox",
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, 1, 0, 0)
			};
			_checkbox.Toggled += async (sender, e) => {
				try {
					var task = await App.Data.Tasks.MarkTaskComplete(Task, e.Value);
					// Setting BindingContext runs OnBindingContextChanged, which redraws the row
					// from the saved task.
					BindingContext = task; 
				}
				catch (Exception ex) {
					// Reloads the unchanged task, resetting the checkbox to the stored Completed
					// value after a failed save.
					LoadTask(Task);
					await App.DisplayExceptionAlert(ex, "Error saving task");
				}
			};

			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			// The columns are a fixed 34 units for the checkbox, all remaining width for the text,
			// and whatever width the category tag needs.
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 34 });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			layout.Children.Add(_checkbox, 0, 0);

			_label = new Label {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation
			};

			layout.Children.Add(_label, 1, 0);


			_category = new CategoryLabel {
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(4, 8)
			};

			layout.Children.Add(_category, 2, 0);


			View = layout;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var task = Task;
			if (task == null) return;
			LoadTask(task);
		}

		protected void LoadTask(Task task)
		{
			// Assigning Checked only redraws the glyph and raises no Toggled event, so reloading a
			// task does not save it again.
			_checkbox.Checked = task.Completed;
			_label.FormattedText = TaskDescription(task);

			if (task.Completed) {
				_label.TextColor = Colors.TextSecondaryOnLight;
			}
			else {
				_label.TextColor = Colors.TextOnLight;
			}


			if (task.HasCategory) {
				_category.Category = task.Category;
				_category.IsVisible = true;
			}
			else {
				_category.IsVisible = false;
			}
		}

		private static FormattedString TaskDescription(Task task)
		{
			var result = new FormattedString();
			result.Spans.Add(new Span {
				Text = task.Display,
				FontSize = 14
			});

			// For example, Display "Call back" with subject "Quarterly budget" gives "Call back"
			// at 14 points and a second line, "re: Quarterly budget", at 12 points in the
			// secondary colour.
			if (task.DisplaySubjectSeparately) {
				result.Spans.Add(new Span {
					Text = Environment.NewLine + "re: " + task.Subject.SubjectDescription,
					ForegroundColor = Colors.TextSecondaryOnLight,
					FontSize = 12
				});
			}

			return result;
		}

	}
}
