/*
 * Typed list of task categories, loaded from a JSON object through the EntityList base.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
    public class TaskCategoryList : EntityList<TaskCategory>
    {
        public TaskCategoryList() : base() { }

        public TaskCategoryList(JObject data) : base()
        {
            LoadData(data);
        }
    }
}
