/*
 * Shows one contact on a page with a single list view and three tabs: details, activity and tasks.
 * The view model runs a small state machine whose tab states call page callbacks on entry, and
 * each callback repoints the shared list view. Tab commands and hub messages fire triggers into
 * the machine, while edits and refreshed data come back through LoadModel and property change
 * notices. The page must set the callbacks before the first ViewDetails call, or entering a tab
 * invokes nothing, since each callback is invoked with a null check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows.Input;
using Stateless;
using Xamarin.Forms;
using Peltabex.Services;
using Peltabex.Lib;
using Peltabex.Data.Sources;
using Peltabex.Data.Stores;
using Peltabex.Data;
using Peltabex.UI.ContactEditor;
using Peltabex.UI.RecordingFeed;

namespace Peltabex.UI.Contacts
{
    public partial class ContactDetailsPage : JumpBarPage, IContentPage
    {
        /// <summary>
        /// Built once and reused as the list footer each time the details tab is shown, so its
        /// bindings outlive tab switches.
        /// </summary>
        private ContactDetailsView _detailsView;

        private ContactDetailsPageViewModel ViewModel => BindingContext as ContactDetailsPageViewModel;

        public IKeyable CurrentContent => ViewModel.Model;

        public ContactDetailsPage(Contact contact)
        {
            InitializeComponent();

            // The callbacks are set in the initializer so that they exist before LoadDataAsync
            // fires the first trigger.
            var viewModel = new ContactDetailsPageViewModel(contact)
            {
                OnViewDetails = OnViewDetails,
                OnViewActivity = OnViewActivity,
                OnViewTasks = OnViewTasks,
            };
            // Raised only after a pull-to-refresh on the details tab; it stops the refresh spinner
            // and reattaches the details footer.
            viewModel.LoadingComplete += (sender, e) =>
            {
                ListView.IsRefreshing = false;
                OnViewDetails();
            };
            BindingContext = viewModel;
            // Shares the page's binding context, so header and field bindings follow the same view
            // model and its LoadModel updates.
            _detailsView = new ContactDetailsView()
            {
                BindingContext = BindingContext,
                FieldSelectedCommand = viewModel.FieldSelectedCommand,
            };
        }


        #region Content

        /// <summary>
        /// The first appearance leaves State.None for Details, which loads the contact and tracks
        /// the view. Later appearances only reload the active tab's source if it is stale.
        /// </summary>
        protected override async Task LoadDataAsync(bool isFirstAppearance)
        {
            if (isFirstAppearance)
            {
                await ViewModel.ViewDetails();
                App.Analytics.Track(AnalyticsEvent.ContactView, new Dictionary<string, string>
                {
                    { "Type", ViewModel.Model.Type.ToString() }
                });
            }
            else
            {
                await ViewModel.RefreshCurrentDataSourceIfStale();
            }
        }

        /// <summary>
        /// Details have no rows: the list is emptied and the whole details view lives in the
        /// footer.
        /// </summary>
        private void OnViewDetails()
        {
            ListView.ItemsSource = null;
            ListView.HasLoadingFooter = false;
            ListView.Footer = _detailsView;
        }

        /// <summary>
        /// Footer and items are cleared before ConfigureListView so the list is not reconfigured
        /// while it still holds another tab's content; the feed source is then attached with a
        /// loading footer for paging.
        /// </summary>
        private void OnViewActivity()
        {
            ListView.HasLoadingFooter = false;
            ListView.Footer = null;
            ListView.ItemsSource = null;

            RecordingFeedListView.ConfigureListView(ListView);
            ListView.HasLoadingFooter = true;
            ListView.ItemsSource = ViewModel.ActivityDataSource;
        }

        /// <summary>
        /// Mirrors the activity tab but configures the list for task rows.
        /// </summary>
        private void OnViewTasks()
        {
            ListView.Footer = null;
            // Cleared before the list is reconfigured for task rows, as on the activity tab.
            ListView.ItemsSource = null;

            UI.Tasks.TaskListView.ConfigureListView(ListView);
            ListView.HasLoadingFooter = true;
            ListView.ItemsSource = ViewModel.TaskDataSource;
        }

        #endregion
    }

    /// <summary>
    /// Holds the contact and the lazily made data sources for the activity and tasks tabs, and maps
    /// tab requests onto state transitions.
    /// </summary>
    public class ContactDetailsPageViewModel : ViewModel<Contact>
    {
        #region State Machine

        enum State
        {
            None,
            Details,
            Activity,
            Tasks
        }

        enum Trigger
        {
            ViewDetails,
            ViewActivity,
            ViewTasks
        }

        /// <summary>
        /// Starts in None, which only permits ViewDetails; each tab state ignores its own trigger,
        /// so tapping the current tab again runs no entry actions.
        /// </summary>
        StateMachine<State, Trigger> _stateMachine;

        #endregion

        public string PageTitle => Model.DisplayName;
        public string AvatarUrl => Model.AvatarUrl;

        /// <summary>
        /// Rebuilt on every read: a bold 22pt name, plus a 19pt summary on a new line only when
        /// HasSummary is true.
        /// </summary>
        public FormattedString HeaderText
        {
            get
            {
                var headerText = new FormattedString();
                headerText.Spans.Add(new Span
                {
                    Text = Model.DisplayName,
                    FontSize = 22,
                    FontAttributes = FontAttributes.Bold,
                });
                if (Model.HasSummary)
                {
                    headerText.Spans.Add(new Span
                    {
                        Text = Environment.NewLine + Model.Summary,
                        FontSize = 19,
                    });
                }
                return headerText;
            }
        }

        FeedDataSource _activityDS;
        ContactTasksDataSource _taskDS;

        public Action OnViewDetails { get; set; }
        public Action OnViewActivity { get; set; }
        public Action OnViewTasks { get; set; }

        public event EventHandler LoadingComplete;

        public ICommand RefreshCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand FieldSelectedCommand { get; private set; }
        public ICommand ViewDetailsCommand { get; }
        public ICommand ViewActivityCommand { get; }
        public ICommand ViewTasksCommand { get; }
        public ContactActionProvider ActionProvider { get; private set; }

        public ContactDetailsPageViewModel(Contact contact) : base(contact)
        {
            _stateMachine = new StateMachine<State, Trigger>(State.None);

            _stateMachine.Configure(State.None)
                .Permit(Trigger.ViewDetails, State.Details);

            // Entering Details swaps the list to the footer view at once and then fetches the full
            // contact; under FireAsync both entry actions run.
            _stateMachine.Configure(State.Details)
                .OnEntry(() =>
                {
                    OnViewDetails?.Invoke();
                })
                .OnEntryAsync(async () =>
                {
                    await LoadDetails();
                })
                .Permit(Trigger.ViewActivity, State.Activity)
                .Permit(Trigger.ViewTasks, State.Tasks)
                .Ignore(Trigger.ViewDetails);

            _stateMachine.Configure(State.Activity)
                .OnEntry(() =>
                {
                    OnViewActivity?.Invoke();
                })
                .Permit(Trigger.ViewDetails, State.Details)
                .Permit(Trigger.ViewTasks, State.Tasks)
                .Ignore(Trigger.ViewActivity);

            _stateMachine.Configure(State.Tasks)
                .OnEntry(() =>
                {
                    OnViewTasks?.Invoke();
                })
                .Permit(Trigger.ViewDetails, State.Details)
                .Permit(Trigger.ViewActivity, State.Activity)
                .Ignore(Trigger.ViewTasks);

            _stateMachine.OnTransitioned(transition => { });

            RefreshCommand = new Command(async () => { await Refresh(); });
            EditCommand = new Command(async () => { await EditContact(); });
            FieldSelectedCommand = new Command(async (field) => { await OnFieldSelected(field as IField); });
            ViewDetailsCommand = new Command(async () => { await ViewDetails(); });
            ViewActivityCommand = new Command(async () => { await ViewActivity(); });
            ViewTasksCommand = new Command(async () => { await ViewTasks(); });

            // Shared from DependencyService, so Init runs once per view model that is created.
            ActionProvider = DependencyService.Get<ContactActionProvider>();
            ActionProvider.Init();

            // Only changes to this contact's ID replace the model; messages about other contacts
            // are dropped.
            App.MessageHub.Subscribe<ContactChangedMessage>(obj =>
            {
                if (obj.Content.ID == Model.ID)
                {
                    LoadModel(obj.Content);
                }
            });

            // On the activity tab new items are paged in straight away. Otherwise the cached feed,
            // if one was created, is expired and the activity trigger is fired.
            App.MessageHub.Subscribe<FeedForContactChangeMessage>(async (obj) =>
            {
                if (_stateMachine.IsInState(State.Activity))
                {
                    await _activityDS.LoadForward();
                }
                else
                {
                    //just mark the loaded data source as stale and it will refresh when activity tab selected
                    _activityDS?.ExpireCache();
                    await ViewActivity();
                }
            });

            // A null Contact on the new task gives a null ID, which never matches, so tasks not
            // tied to a contact leave the tab unchanged.
            App.MessageHub.Subscribe<TaskCreatedMessage>(async (obj) =>
            {
                if (obj.Content.Contact?.ID == Model.ID)
                {
                    await ViewTasks();
                }
            });
        }

        /// <summary>
        /// Pull-to-refresh does work only on the details tab, where it forces a reload that skips
        /// the Expanded shortcut.
        /// </summary>
        private async Task Refresh()
        {
            if (_stateMachine.IsInState(State.Details))
            {
                await LoadDetails(true);
                LoadingComplete?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On the activity or tasks tab this reloads that tab's source if it is stale. On details
        /// or None it completes at once.
        /// </summary>
        public Task RefreshCurrentDataSourceIfStale()
        {
            switch (_stateMachine.State)
            {
                case State.Activity:
                    return _activityDS?.LoadForwardIfStale();
                case State.Tasks:
                    return _taskDS?.LoadIfStale();
            }
            return Task.CompletedTask;
        }

        #region Tab Control

        /// <summary>
        /// These calls return the FireAsync task, so callers can await the entry actions, including
        /// the details load.
        /// </summary>
        public Task ViewDetails() => _stateMachine.FireAsync(Trigger.ViewDetails);

        public Task ViewActivity() => _stateMachine.FireAsync(Trigger.ViewActivity);

        public Task ViewTasks() => _stateMachine.FireAsync(Trigger.ViewTasks);

        #endregion

        #region Content

        /// <summary>
        /// Created on first read with this contact's ID. Every read also starts a staleness check
        /// without awaiting it, so the list may be bound before new data arrives.
        /// </summary>
        public FeedDataSource ActivityDataSource
        {
            get
            {
                if (_activityDS == null)
                {
                    _activityDS = new FeedDataSource()
                    {
                        ContactId = Model.ID
                    };
                }
                _activityDS.LoadForwardIfStale();
                return _activityDS;
            }
        }

        /// <summary>
        /// Lazily built for the current model, with the same non-awaited staleness load on each
        /// read.
        /// </summary>
        public ContactTasksDataSource TaskDataSource
        {
            get
            {
                if (_taskDS == null)
                {
                    _taskDS = new ContactTasksDataSource(Model);
                }
                _taskDS.LoadIfStale();
                return _taskDS;
            }
        }

        private async Task LoadDetails(bool reload = false)
        {
            // An already expanded contact is not fetched again unless reload is true, as it is
            // from Refresh.
            if (Model.Expanded && !reload)
            {
                return;
            }
            var updatedContact = await App.Data.Contacts.GetContact(Model.ID);
            LoadModel(updatedContact);
        }

        private async Task EditContact()
        {
            var editor = new ContactEditorPage(Model);
            await App.Current.MainPage.Navigation.PresentModalPageAsync(editor);
            await editor.WaitForCompletion();
        }

        #endregion

        /// <summary>
        /// Raises change notices for the values derived from Model, so the title, avatar and header
        /// rebind after each load.
        /// </summary>
        protected override void LoadModel(Contact model)
        {
            base.LoadModel(model);
            OnPropertyChanged("AvatarUrl", "HeaderText", "PageTitle");
        }

        /// <summary>
        /// With zero actions it does nothing. A single action that needs no confirmation runs at
        /// once. Anything else opens an action sheet listing the action names.
        /// </summary>
        private async Task OnFieldSelected(IField field)
        {
            var actions = ActionProvider.ActionsForField(field);
            if (actions.Count == 0)
            {
                return;
            }
            if (actions.Count == 1 && !actions[0].RequireConfirmation)
            {
                await actions[0].PerformAsync(field);
                return;
            }
            var options = new List<string>(actions.Count);
            foreach (var action in actions)
            {
                options.Add(action.Name);
            }
            // Cancel or dismissal yields a result that is not in the list, so no action runs.
            var result = await App.Current.MainPage.DisplayActionSheet(null, "Cancel", null, options.ToArray());
            if (options.Contains(result))
            {
                // The chosen name is mapped back by its index; if two actions share a name,
                // IndexOf picks the first of them.
                await actions[options.IndexOf(result)].PerformAsync(field);
            }
        }
    }
}
