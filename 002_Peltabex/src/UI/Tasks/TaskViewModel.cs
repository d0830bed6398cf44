/*
 * View model with only an empty constructor and no state or members.
 */
namespace Peltabex.UI.Tasks
{
    public class TaskViewModel
    {
        public TaskViewModel()
        {
        }
    }
}
