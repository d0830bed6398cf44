/*
 * Grouped task list with element recycling. ConfigureListView sets the task cell and header
 * templates, grouping, pull-to-refresh, no separators, uneven rows and a blank-state message. It
 * is static, so any PeltabexListView can take the same setup.
 */
using Peltabex.Data;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
    public class TaskListView : PeltabexListView
    {
        public TaskListView () : base (ListViewCachingStrategy.RecycleElement)
        {
            ConfigureListView(this);
        }

        public static void ConfigureListView(PeltabexListView listView)
        {
            listView.ItemTemplate = TaskCell.Template;
            listView.GroupHeaderTemplate = TaskGroupHeader.Template;
            listView.IsGroupingEnabled = true;
            listView.IsPullToRefreshEnabled = true;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.HasUnevenRows = true;
            listView.BlankStateMessage = "No Tasks at the moment!";
        }
    }
}
