/*
 * A task list from a JSON object, or from an optional array with an explicit has-more flag.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
  public class TaskList : EntityList<Task>
  {
    public TaskList(JObject data)
    {
      LoadData(data);
    }

    public TaskList(bool hasMore, JArray data = null)
    {
      HasMore = hasMore;
      if (data != null) LoadObjects(data);
    }
  }
}
