/*
 * Shows one task as a scrollable grouped layout: a header with a completion checkbox and a
 * description whose subject part can link elsewhere, followed by rows for due date, optional
 * assignee, category and visibility. The page keeps the current task in its Task property, and
 * RenderTask rebuilds the whole content from it after a completed edit. Toggling the checkbox
 * saves completion through the task store and replaces Task with the returned value, reverting the
 * box if the save throws. A subscription to task-deleted messages removes details pages for the
 * same task ID from the current navigation.
 */
using System;
using System.Threading.Tasks;
using Peltabex.Lib;
using Peltabex.Data.Stores;
using Xamarin.Forms;
using Peltabex.Data;

namespace Peltabex.UI.Tasks
{
	public class TaskDetailsPage : PeltabexContentPage, IContentPage
	{
		/// <summary>
		/// Header row with a 48-wide checkbox column and a star-width label column; it re-raises
		/// the checkbox's Toggled so the page can react without reaching into the checkbox.
		/// </summary>
		private class TaskHeaderView: ContentView
		{
			private TaskCheckbox _checkbox;
			private HyperlinkLabel _label;

			public event EventHandler<ToggledEventArgs> Toggled;

			public TaskHeaderView (Data.Task task)
			{
				this.BackgroundColor = Colors.BackgroundLightColor;
				_checkbox = new TaskCheckbox {
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.Fill,
					Margin = new Thickness(8, 2, 0, 0),
					Checked = task.Completed,
					Size = 26.0
				};
				// The checkbox is passed on as sender, and nothing is raised while no handler is
				// attached.
				_checkbox.Toggled += (sender, e) => {
					if (Toggled != null)
						Toggled(sender, e);
				};

				_label = new HyperlinkLabel {
					BackgroundColor = Colors.BackgroundLightColor,
					MinimumHeightRequest = 44,
					FontSize = 18.0,
					StructuredText = GenerateTaskDescription(task),
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness (0, 6.0),
					LineBreakMode = LineBreakMode.WordWrap,
					Lines = 4
				};
				// The selected span is ignored and navigation always goes to the task's subject,
				// which is fine because only the subject span can carry a LinkedObject.
				_label.LinkedObjectSelected += async (object sender, Peltabex.UI.LinkedObjectSelectedEventArgs e) => {
					await App.Navigation.NavigateToAsync (task.Subject);
				};

				var layout = new Grid ();
				layout.BackgroundColor = Colors.BackgroundLightColor;
				layout.Padding = new Thickness (8.0);
				layout.HorizontalOptions = LayoutOptions.Fill;

				layout.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				layout.ColumnDefinitions.Add (new ColumnDefinition { Width = 48.0 });
				layout.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

				layout.Children.Add (_checkbox, 0, 0);
				layout.Children.Add (_label, 1, 0);

				base.Content = layout;
			}

			/// <summary>
			/// Builds the description text then "\n\nRe: " and the bold subject; e.g. a description
			/// and a subject give three spans, a subject alone gives "Re: " plus the subject, and
			/// neither gives empty text. The subject becomes a link only when navigation reports it
			/// can open it.
			/// </summary>
			private StructuredText GenerateTaskDescription(Peltabex.Data.Task task)
			{
				StructuredText text = new StructuredText ();
				string linkerSpace = "Re: ";
				if (task.HasDescription) {
					StructuredTextSpan textSpan = new StructuredTextSpan { Text = task.Display };
					text.Spans.Add (textSpan);
					linkerSpace = linkerSpace.Insert (0, "\n\n");
				}
				if (task.HasSubject) {
					text.Spans.Add (new StructuredTextSpan { Text = linkerSpace });

					StructuredTextSpan linkSpan = new StructuredTextSpan { IsBold = true, Text = task.Subject.SubjectDescription };
					if (App.Navigation.CanNavigateTo (task.Subject)) {
						linkSpan.LinkedObject = task.Subject;
					}
					text.Spans.Add (linkSpan);
				}

				return text;
			}

			/// <summary>
			/// The page writes this to put the box back after a failed save.
			/// </summary>
			public bool Checked {
				get {
					return _checkbox.Checked;
				}
				set {
					_checkbox.Checked = value;
				}
			}
		}

		/// <summary>
		/// Blocks a second editor while one is open; it is cleared in finally so a failed edit does
		/// not lock the button.
		/// </summary>
		private bool _editingTask = false;

		public Data.Task Task { get; private set; }

		public TaskDetailsPage (Data.Task task)
		{
			Task = task;
			RenderTask ();

			var editButton = new ToolbarItem {
				Text = "Edit"
			};
			editButton.Clicked += async (sender, e) => {
				if(_editingTask) {
					return;
				}

				try {
					_editingTask = true;
					var taskEditor = TaskEditor.BuildNewTaskEditor (Task);
					await Navigation.PresentModalPageAsync (taskEditor);

					// Only a completed edit replaces Task and re-renders; a cancelled one leaves
					// the page as it was.
					if (await taskEditor.WaitForCompletion ()) {
						Task = taskEditor.Task;
						RenderTask ();
					}
				} finally {
					_editingTask = false;
				}
			};
				
			// Dismiss the page instantly if this task is deleted
			App.MessageHub.Subscribe<TaskDeletedMessage> ((msg) => {
				if (msg.Content.ID == Task.ID) {
					App.Current.RootPage.CurrentNavigation.RemoveAllMatches<TaskDetailsPage>((page) => {
						return page.Task.ID == Task.ID;
					});
				}
			});
			this.ToolbarItems.Add (editButton);
		}

		/// <summary>
		/// Replaces all page content; each call creates a new header with its own Toggled handler
		/// bound to that header.
		/// </summary>
		private void RenderTask()
		{
			GroupedLayout layout = new GroupedLayout ();
			Group grp = new Peltabex.UI.Group ();

			// Desc and task name
			TaskHeaderView header = new TaskHeaderView (Task);
			header.Toggled += async (sender, e) => {
				try {
					// The store's returned task replaces Task so a later edit starts from the
					// saved state; the page itself is not re-rendered here.
					Task = await App.Data.Tasks.MarkTaskComplete (Task, e.Value);
				} catch(Exception ex) {
					Logger.TraceException (ex);
					await this.DisplayExceptionAlert (ex, "Error saving task");
					// Restores the box to its state before the tap, since the save did not happen.
					header.Checked = !e.Value;
				}     
			};
			grp.Children.Add (header);

			// The labels section
			layout.AddGroup (grp);
			grp = new Group ();
			grp.Children.Add (
				new TwoColumnLabelView {
					LeftText = "Complete by",
					RightText = Task.Due.ToPreciseFriendlyString (),
					HeightRequest = 44
				}
			);

			// The assignee row appears only for assigned tasks.
			if (Task.HasAssignee) {
				grp.Children.Add (
					new TwoColumnLabelView {
						LeftText = "Assigned to",
						RightText = Task.Assignee.FriendlyName,
						HeightRequest = 44
					}
				);
			}

			CategoryLabel catLabel = new CategoryLabel {
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			catLabel.Category = Task.Category;

			// Category needs two views, workaround
			var catLayout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin =new Thickness(14, 0, 6, 0),
				HeightRequest = 44,
				Children = {
					new Label {Text = "Category", VerticalOptions = LayoutOptions.Center},
					catLabel
				}
			};

			grp.Children.Add (catLayout);

			grp.Children.Add (
				new TwoColumnLabelView {
				LeftText = "Visible to",
				RightText = Task.Visibility.ToFriendlyString(),
				HeightRequest = 44
				}
			);

			layout.AddGroup (grp);

			this.Content = new ScrollView {
				Content = layout
			};
		}

		protected override System.Threading.Tasks.Task LoadDataAsync (bool isFirstAppearance)
		{
			// Analytics are tracked on the first appearance only, while the base load still runs
			// on every appearance.
			if (isFirstAppearance) {
				App.Analytics.Track (Services.AnalyticsEvent.TaskView);
			}

			return base.LoadDataAsync (isFirstAppearance);
		}

		/// <summary>
		/// Exposes the displayed task, which changes after edits and completion toggles.
		/// </summary>
		public IKeyable CurrentContent {
			get {
				return Task;
			}
		}
	}
}
