/*
 * Tasks tab: a grouped list of task groups from the task store. The first appearance loads without
 * forcing a reload. Later appearances reload only when the last result was empty. Pull-to-refresh
 * and each task created, deleted or changed message force a reload. Every load, whether it
 * succeeds or fails, ends by stopping the refresh spinner and hiding the footer.
 */
using Peltabex.Data;
using Peltabex.Data.Stores;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
    public class TasksPage : PeltabexContentPage
    {
        PeltabexListView _listView;
        /// <summary>
        /// Becomes true after the first load even if it failed, because LoadData catches its own
        /// errors. The list then stays the empty initial one, so the next appearance retries.
        /// </summary>
        bool _isLoaded = false;
        TaskGroupList _taskGrouplist = new Data.TaskGroupList();

        public TasksPage() : base()
        {
            Title = "Tasks";
            Icon = "tab_tasks";
            AutomationId = "TasksPage";
            _listView = new TaskListView
            {
                AutomationId = "TasksList",
                HasLoadingFooter = true,
                SeparatorVisibility = SeparatorVisibility.None
            };

            _listView.Behaviors.Add(new ContentNavigationListViewBehavior());
            _listView.Refreshing += async (sender, e) => await LoadData(reload: true);

            App.MessageHub.Subscribe<TaskCreatedMessage>(async (obj) => {
                await LoadData(reload: true);
            });

            App.MessageHub.Subscribe<TaskDeletedMessage>(async (obj) => {
                await LoadData(reload: true);
            });

            App.MessageHub.Subscribe<TaskChangedMessage>(async (obj) => {
                await LoadData(reload: true);
            });

            Content = _listView;
        }

        async System.Threading.Tasks.Task LoadData(bool reload = false)
        {
            try
            {
                // The chained assignment updates both the field and the list source, so
                // OnAppearing's count check sees the latest result.
                _listView.ItemsSource = _taskGrouplist = await App.Data.Tasks.GetTaskGroupList(reload);
            }
            catch (System.Exception ex)
            {
                Logger.TraceException(ex);
                await this.DisplayExceptionAlert(ex, "Error loading tasks");
            }
            finally
            {
                _listView.IsRefreshing = false;
                _listView.HasLoadingFooter = false;
            }
        }

        async protected override void OnAppearing()
        {
            base.OnAppearing();

            // Example: on first appearance _isLoaded is false, so the load runs without forcing a
            // reload. Later, with zero groups loaded, the footer shows and a forced reload runs.
            // Later, with groups present, nothing loads.
            var reload = _isLoaded && _taskGrouplist.Count == 0;

            if (reload)
            {
                _listView.HasLoadingFooter = true;
            }

            if (!_isLoaded || reload)
            {
                await LoadData(reload: reload);
                _isLoaded = true;
            }
        }
    }
}
