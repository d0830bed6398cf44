/*
 * Modal page for choosing a task due date: a fixed timeframe (today, tomorrow, this week, next
 * week), a precise date and time, or no due date. Every choice goes through DateSelected, which
 * stores SelectedDueDate and calls Save; callers read SelectedDueDate, which starts as the date
 * passed in, so leaving without a choice keeps it. On Android the three sections become separate,
 * explicitly sized TableViews stacked with spacing, and the date comes from a platform popup;
 * elsewhere one TableView holds all sections and a DateTimePicker page is pushed.
 */
using System;
using Peltabex.Data;
using Xamarin.Forms;
using Peltabex.Lib;

namespace Peltabex.UI.Tasks
{
	class TaskDueDateSelector:ModalContentPage
	{
		private TaskDueDate _initialTaskDueDate;

		private TextCell DateTimePickerCell;
		public TaskDueDate SelectedDueDate { get; private set;}

		/// <summary>
		/// Seeds both the date cell's text and the picker: the initial precise date in local time,
		/// otherwise the current time.
		/// </summary>
		private DateTime DefaultDateTime
		{
			get{
				if(_initialTaskDueDate.HasPreciseDate) {
					return _initialTaskDueDate.PreciseDate.Value.ToLocalTime();
				} else {
					return DateTime.Now.ToLocalTime();
				}
			}
		}

		public TaskDueDateSelector(TaskDueDate currentDueDate)
		{
			this._initialTaskDueDate = this.SelectedDueDate = currentDueDate;
			DismissOnSave = true;
			SaveButton = true;
			BackButtonStyle = BackButtonStyle.Cancel;

			var list1 = new TableSection();
			var list2 = new TableSection();
			var list3 = new TableSection();

			var today = new TextCell{ Text = "Today", AutomationId = "TodayOptionCell", TextColor = Colors.TextOnLight };
			today.Command = new Command(async () => await this.DateSelected(new TaskDueDate(TaskDueDateTimeFrame.Today)));
			list1.Add(today);

			var tomorrow = new TextCell{ Text = "Tomorrow", AutomationId = "TomorrowOptionCell", TextColor = Colors.TextOnLight };
			tomorrow.Command = new Command(async () => await this.DateSelected(new TaskDueDate(TaskDueDateTimeFrame.Tomorrow)));
			list1.Add(tomorrow);

			var thisWeek = new TextCell{ Text = "This Week", AutomationId = "ThisWeekOptionCell", TextColor = Colors.TextOnLight };
			thisWeek.Command = new Command(async () => await this.DateSelected(new TaskDueDate(TaskDueDateTimeFrame.ThisWeek)));
			list1.Add(thisWeek);

			var nextWeek  = new TextCell{ Text = "Next Week", AutomationId = "NextWeekOptionCell", TextColor = Colors.TextOnLight };
			nextWeek.Command = new Command(async () => await this.DateSelected(new TaskDueDate(TaskDueDateTimeFrame.NextWeek)));
			list1.Add(nextWeek);

			DateTimePickerCell = new TextCell{ Text = DefaultDateTime.ToPreciseFriendlyString(), AutomationId = "DateTimeOptionCell", TextColor = Colors.TextOnLight };
			DateTimePickerCell.Command = new Command(async () => await this.SelectDateTime());
			list2.Add(this.DateTimePickerCell);

			var none = new TextCell{ Text = "No due date", AutomationId = "NoneOptionCell", TextColor = Colors.TextOnLight };
			// A default-constructed TaskDueDate stands for no due date.
			none.Command = new Command(async () => await this.DateSelected(new TaskDueDate()));
			list3.Add(none);
            // Android gets one TableView per section, each with a computed height, so the stack's
            // 32-unit spacing separates the groups.
            if (Device.RuntimePlatform == Device.Android)
            {
                var layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 32,
                    Children = {
					    this.generateTableView(list1),
					    this.generateTableView(list2),
					    this.generateTableView(list3)
				    }
                };
                this.Content = layout;
            }
            else
            {
                var tableView = new TableView
                {
                    RowHeight = 64,
                    Intent = TableIntent.Form,
                    Root = new TableRoot {
                            list1, list2, list3
                        }
                };
                this.Content = tableView;
            }
		}

		private async System.Threading.Tasks.Task SelectDateTime()
		{
            if (Device.RuntimePlatform == Device.Android)
            {
                IDateTimePopup popup = DependencyService.Get<IDateTimePopup>();
                // Only an explicit true counts as a pick; anything else leaves the page and the
                // selection unchanged.
                var selected = await popup.Pick(this, DefaultDateTime);
                if (selected == true)
                {
                    var dateTime = popup.DateTime;
                    // The popup value is shown in local time but stored in UTC, like the other
                    // branch.
                    DateTimePickerCell.Text = dateTime.ToLocalTime().ToPreciseFriendlyString();
                    await this.DateSelected(new TaskDueDate(dateTime.ToUniversalTime()));
                }
            }
            else
            {
                var dateTimePicker = new DateTimePicker(DefaultDateTime);
                await this.Navigation.PushAsync(dateTimePicker);
                var selected = await dateTimePicker.WaitForCompletion();

                if (selected)
                {
                    var dateTime = dateTimePicker.DateTime;
                    // Here the picker's value is displayed as it is and only converted to UTC for
                    // storage.
                    DateTimePickerCell.Text = dateTime.ToPreciseFriendlyString();
                    await this.DateSelected(new TaskDueDate(dateTime.ToUniversalTime()));
                }
            }
		}

		/// <summary>
		/// Single exit for every option, so each choice saves immediately instead of waiting for
		/// the Save button.
		/// </summary>
		private System.Threading.Tasks.Task DateSelected(TaskDueDate dueDate)
		{
			SelectedDueDate = dueDate;
			return this.Save();
		}

		private TableView generateTableView(TableSection section)
		{
			var tableView = new TableView
			{
				RowHeight = 64,
				Intent = TableIntent.Form,
				Root = new TableRoot { section }
			};

            
			// Height is 64 per row plus one per row; e.g. the four-cell first section gives 4 × 64
			// + 4 = 260, and a one-cell section gives 65.
			tableView.HeightRequest = (section.Count * 64) + section.Count;
			return tableView;
		}
	}
}
