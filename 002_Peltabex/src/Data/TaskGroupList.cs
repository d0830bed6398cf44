/*
 * Holds task groups, loaded from JSON or empty, and can swap an updated task into every group
 * holding it.
 */
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
  public class TaskGroupList : EntityList<TaskGroup>
  {
    public TaskGroupList(JObject data)
    {
      LoadData(data);
    }
    
    public TaskGroupList() {}

    public void SetTask(Task task)
    {
      for (int i = 0; i < Count; i++)
      {
        TaskGroup taskGroup = this[i];
        if (taskGroup.SetTask(task)) this[i] = taskGroup;
      }
    }
  }
}
