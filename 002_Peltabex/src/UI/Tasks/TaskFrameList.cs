/*
 * Paged list of one task group's tasks, first bound to the group passed in. When the last task
 * scrolls into view and the group reports more, the store is asked for the group again and the
 * list is rebound. A task-deleted message clears the list and reloads the group from scratch.
 * Every load clears the refresh state and footer afterwards, and failures are logged and alerted.
 */
using System;
using Peltabex.Data;
using Peltabex.Data.Stores;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
    public class TaskFrameList : PeltabexContentPage
    {
        PeltabexListView _list;
        TaskGroup _taskGroup;

        public TaskFrameList(TaskGroup taskGroup)
        {
            _taskGroup = taskGroup;
            Icon = "tab_tasks";
            Title = taskGroup.Name + " Tasks";

            _list = new PeltabexListView {
                ItemTemplate = TaskCell.Template,
                BackgroundColor = Colors.BackgroundDarkColor,
                HasLoadingFooter = true,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                ItemsSource = taskGroup,
            };

            _list.Behaviors.Add(new ContentNavigationListViewBehavior());

            _list.ItemAppearing += async (sender, e) =>
            {
                // Fires only when the appearing item is the group's last task and more remain.
                // Earlier items, or a fully loaded group, cause no fetch.
                if (e.Item is Task task && _taskGroup.IsLastTask(task) && _taskGroup.HasMore)
                {
                    _list.HasLoadingFooter = true;
                    await LoadData();
                }
            };

            App.MessageHub.Subscribe<TaskDeletedMessage>(async (obj) => {
                // Clearing the source first hides stale rows, including the deleted task, until
                // the forced reload finishes.
                _list.ItemsSource = null;
                _list.HasLoadingFooter = true;
                await LoadData(reload: true);
            });

            Content = _list;
        }

        async System.Threading.Tasks.Task LoadData(bool reload = false)
        {
            try
            {
                // The returned group replaces the field, so later IsLastTask and HasMore checks
                // use the newly loaded state.
                _taskGroup = await App.Data.Tasks.GetTasksForGroup(_taskGroup, reload);
                _list.ItemsSource = _taskGroup;
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
                await this.DisplayExceptionAlert(ex, "Error loading tasks");
            }
            finally
            {
                _list.IsRefreshing = false;
                _list.HasLoadingFooter = false;
            }
        }
    }
}
