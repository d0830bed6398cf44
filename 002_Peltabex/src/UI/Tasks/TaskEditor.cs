/*
 * Modal form for creating or editing a task. The constructor shows a spinner, and the first load
 * builds a table of cells from the current Task and focuses the name field. Each save step
 * rebuilds a fresh Task from the cells' values. IsDirty compares that rebuilt Task with the stored
 * one, AllowSave validates it, and PerformSave sends it to the task store only when it differs,
 * then replaces Task with the returned value. Saved tasks also get a Delete row whose look depends
 * on the platform, and most nested cells open a chooser page when focused.
 */
using System;
using Peltabex.Data;
using Peltabex.Lib;
using Peltabex.UI;
using Peltabex.UI.Forms;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
    public class TaskEditor : ModalContentPage
    {
        /// <summary>
        /// These cells stay null until BuildForm runs on the first appearance. _subjectCell stays
        /// null for good when the task has no subject.
        /// </summary>
        FormEditorCell _nameCell;
        SubjectCell _subjectCell;
        DueDateCell _dueCell;
        AssignedToCell _assginedToCell;
        CategoryCell _categoryCell;
        SwitchCell _privateCell;

        public static TaskEditor BuildNewTaskEditor(Task task)
        {
            return new TaskEditor(task);
        }

        public Task Task { get; private set; }

        public TaskEditor(Task task) : base()
        {
            SaveButton = true;
            DismissOnSave = true;

            Task = task;

            if (Task.IsNew)
            {
                Title = "New Task";
            }
            else
            {
                Title = "Edit Task";
            }

            // Placeholder content until LoadDataAsync builds the form on the first appearance;
            // later appearances do not rebuild it.
            Content = LoadingIndicator.CenteredInView();
        }

        protected async override System.Threading.Tasks.Task LoadDataAsync(bool isFirstAppearance)
        {
            if (isFirstAppearance)
            {
                BuildForm();
                // Yields briefly after the table becomes the page content, then puts focus in the
                // name editor.
                await System.Threading.Tasks.Task.Delay(10);
                _nameCell.Focus();
            }
        }

        /// <summary>
        /// Needs BuildForm to have run, because it reads every cell except the subject cell, which
        /// is null-checked. It starts from the stored task's builder and overwrites each edited
        /// field. A switch value of true maps to Private and false to Everyone.
        /// </summary>
        Task BuildTask()
        {
            var builder = Task.ToBuilder();
            builder.Name = _nameCell.Text.TrimAndReduce();
            builder.Subject = _subjectCell?.Value;
            builder.Due = _dueCell.Value;
            builder.Assignee = _assginedToCell.Value;
            builder.Category = _categoryCell.Value;
            builder.Visibility = _privateCell.Value ? Visibility.Private : Visibility.Everyone;

            return new Task(builder);
        }

        /// <summary>
        /// Equality comes from Task's own Equals against a freshly built copy. For example, opening
        /// an existing task and saving without edits gives false here, so PerformSave skips the
        /// store call.
        /// </summary>
        public override bool IsDirty {
            get {
                return !object.Equals(Task, BuildTask());
            }
        }

        /// <summary>
        /// Validates the same rebuilt task that would be saved. On failure the user is alerted and
        /// false is returned.
        /// </summary>
        protected async override System.Threading.Tasks.Task<bool> AllowSave()
        {
            if (!App.Data.Tasks.ValidateTask(BuildTask()))
            {
                await DisplayAlert("Data invalid", "Your data is invalid, please correct it and save again", "Ok");
                return false;
            }

            return true;
        }

        protected async override System.Threading.Tasks.Task<bool> PerformSave()
        {
            try
            {
                // Unchanged tasks are not sent, yet the method still returns true, so an edit-free
                // save counts as done.
                if (IsDirty)
                {
                    // Holding the store's result lets later IsDirty checks compare against the
                    // saved version rather than the one the editor opened with.
                    Task = await App.Data.Tasks.SaveTask(BuildTask());
                }

                return true;
            }
            catch (Api.ApiException ex)
            {
                Logger.TraceException(ex);
                await this.DisplayExceptionAlert(ex, "Error saving task");
                return false;
            }
        }

        void BuildForm() {
            var table = new PeltabexTableView
            {
                Intent = TableIntent.Form,
                Root = new TableRoot(),
                HasUnevenRows = true,
            };

            var generalSection = new TableSection();

            _nameCell = new FormEditorCell() {
                Text = Task.Name
            };
            _nameCell.FieldView.HeightRequest = 100;
            _nameCell.FieldView.Effects.Add(new HideKeyboardToolbarEffect());
            generalSection.Add(_nameCell);

            // A subject row exists only for tasks that already have a subject. Its remove
            // accessory takes the row out of the section and clears its value.
            if (Task.HasSubject) {
                _subjectCell = new SubjectCell() {
                    Value = Task.Subject
                };

                _subjectCell.AccessoryCommand = new Command(() => {
                    generalSection.Remove(_subjectCell);
                    // The field still references this removed cell, so clearing its value is what
                    // makes BuildTask send no subject.
                    _subjectCell.Value = null;
                });

                generalSection.Add(_subjectCell);
            }

            table.Root.Add(generalSection);

            var miscSection = new TableSection();

            _dueCell = new DueDateCell() {
                LabelText = "Complete By",
                Value = Task.IsNew ? App.Settings.LastUsedTaskDueDate :  Task.Due,
            };

            _dueCell.FieldView.HorizontalTextAlignment = TextAlignment.End;
            miscSection.Add(_dueCell);

            _assginedToCell = new AssignedToCell() {
                LabelText = "Assigned to",
                Value = Task.Assignee
            };
            _assginedToCell.FieldView.HorizontalTextAlignment = TextAlignment.End;
            miscSection.Add(_assginedToCell);

            _categoryCell = new CategoryCell() {
                LabelText = "Category",
                Value = Task.Category,
            };
            miscSection.Add(_categoryCell);

            _privateCell = new SwitchCell() {
                LabelText = "Private",
                Value = Task.IsPrivate,
            };
            miscSection.Add(_privateCell);

            table.Root.Add(miscSection);

            // Delete is offered only for tasks that are not new. Android gets a centred accent
            // Button inside a view cell; other platforms get a ButtonCell. Either way it sits in
            // its own section and calls DeleteHandler.
            if (!Task.IsNew)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    var deleteButton = new Button 
                    {
                        Text = "Delete",
                        BackgroundColor = Colors.Accent,
                        TextColor = Colors.TextOnDark,
                        HorizontalOptions = LayoutOptions.Center,
                        WidthRequest = 128,
                        Margin = new Thickness(0, 16, 0, 32),
                    };

                    deleteButton.Clicked += async (sender, e) => await DeleteHandler();

                    var cell = new PeltabexViewCell()
                    {
                        View = deleteButton,
                        ShowSelectionStyle = false,
                    };

                    table.Root.Add(new TableSection() { cell });
                }
                else
                {
                    var deleteButton = new ButtonCell
                    {
                        Text = "Delete",
                        TextColor = Colors.Accent,
                        BackgroundColor = Colors.BackgroundLightColor,
                    };

                    deleteButton.Tapped += async (sender, e) => await DeleteHandler();

                    table.Root.Add(new TableSection() {
                        deleteButton
                    });
                }
            }

            Content = table;
        }

        /// <summary>
        /// The flag is reused across both steps. The editor is dismissed only if the user answered
        /// Yes and DeleteTask then returned true; a No, or a false from the store, leaves it open.
        /// </summary>
        protected async System.Threading.Tasks.Task DeleteHandler()
        {
            var confirmation = await DisplayAlert("Confirmation", "Are you sure you want to delete this task?", "Yes", "No");

            if (confirmation)
            {
                confirmation = await App.Data.Tasks.DeleteTask(Task);
            }

            if (confirmation)
            {
                await DismissAsync();
            }
        }

        /// <summary>
        /// Read-only row showing the subject's description or "None". Its accessory is a remove
        /// button, whose command BuildForm supplies.
        /// </summary>
        class SubjectCell : FormReadOnlyTextCell
        {
            ISubject _value;

            public override FormCellAccessoryStyle AccessoryStyle
            {
                get
                {
                    return FormCellAccessoryStyle.RemoveButton;
                }
            }

            public ISubject Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    // Text changes only when the value does. Because the field starts null,
                    // assigning null to a fresh cell leaves Text unset instead of "None".
                    if (!object.Equals(_value, value))
                    {
                        _value = value;
                        Text = _value?.SubjectDescription ?? "None";
                    }
                }
            }
        }


        class DueDateCell : FormReadOnlyTextCell
        {
            TaskDueDate _value;
            public TaskDueDate Value {
                get
                {
                    return _value;
                }
                set
                {
                    if (!object.Equals(_value, value))
                    {
                        _value = value;
                        // Text comes straight from the value's ToPreciseFriendlyString, without
                        // the "None" fallback the other cells use.
                        Text = _value.ToPreciseFriendlyString();
                    }
                }
            }

            /// <summary>
            /// Pushes a due-date selector onto the parent page's navigation and waits for it to
            /// finish. Nothing happens if the cell has no parent page. On confirmation the pick is
            /// first stored as the last-used date, then shown. On cancel the value is kept.
            /// </summary>
            async public override void Focus()
            {
                var navigation = this.FindParentPage()?.Navigation;

                if (navigation != null)
                {
                    var dueDateSelector = new TaskDueDateSelector(Value);
                    await navigation.PushAsync(dueDateSelector);

                    var result = await dueDateSelector.WaitForCompletion();

                    if (result)
                    {
                        App.Settings.LastUsedTaskDueDate = dueDateSelector.SelectedDueDate;
                        Value = dueDateSelector.SelectedDueDate;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as DueDateCell: Focus pushes a user chooser and takes its selection only
        /// when the chooser completes with true.
        /// </summary>
        class AssignedToCell : FormReadOnlyTextCell
        {
            User _value;
            public User Value {
                get
                {
                    return _value;
                }
                set
                {
                    if (!object.Equals(_value, value))
                    {
                        _value = value;
                        Text = _value?.FriendlyName ?? "None";
                    }
                }
            }

            async public override void Focus()
            {
                var navigation = this.FindParentPage()?.Navigation;

                if (navigation != null)
                {
                    var userChooser = new UserChooserPage();
                    await navigation.PushAsync(userChooser);

                    var result = await userChooser.WaitForCompletion();

                    if (result)
                    {
                        Value = userChooser.SelectedUser;
                    }
                }
            }
        }

        /// <summary>
        /// Holds no backing field; the category lives in the CategoryLabel field view itself, and
        /// Focus replaces it from a category chooser on confirmation.
        /// </summary>
        class CategoryCell : FormViewCell<CategoryLabel>
        {
            public TaskCategory Value {
                get {
                    return FieldView.Category;
                }
                set {
                    FieldView.Category = value;
                }
            }

            protected override View BuildFieldView()
            {
                var fieldView = base.BuildFieldView();

                // Aligns the category label to the trailing end of the row.
                fieldView.HorizontalOptions = LayoutOptions.End;

                return fieldView;
            }

            async public override void Focus()
            {
                var navigation = this.FindParentPage()?.Navigation;

                if (navigation != null)
                {
                    var categoryChooser = new TaskCategoryChooserPage();
                    await navigation.PushAsync(categoryChooser);

                    var result = await categoryChooser.WaitForCompletion();

                    if (result)
                    {
                        Value = categoryChooser.SelectedCategory;
                    }
                }
            }
        }

        /// <summary>
        /// This nested type takes precedence over Xamarin.Forms.SwitchCell inside TaskEditor, so
        /// _privateCell is this form cell. Its value is the Switch's toggled state.
        /// </summary>
        class SwitchCell : FormViewCell<Switch>
        {
            public bool Value {
                get
                {
                    return FieldView.IsToggled;
                }
                set
                {
                    FieldView.IsToggled = value;
                }
            }

            protected override View BuildFieldView()
            {
                var fieldView = base.BuildFieldView();

                fieldView.HorizontalOptions = LayoutOptions.End;

                return fieldView;
            }

            /// <summary>
            /// Focus flips the switch instead of moving keyboard focus, so focusing the row toggles
            /// privacy.
            /// </summary>
            public override void Focus()
            {
                FieldView.IsToggled = !FieldView.IsToggled;
            }
        }
    }
}
