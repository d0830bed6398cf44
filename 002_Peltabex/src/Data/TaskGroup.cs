/*
 * A list of tasks for one due-date time frame, built from one group of a tasks response. Besides
 * the tasks it keeps the server's total and has-more flag, used for the show-more label, and a
 * three-part cursor that AttachQueryParams sends so the next request continues after the tasks
 * already held.
 */
using System.Linq;
using Peltabex.Api;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Peltabex.Data
{
  public class TaskGroup : List<Task>, IEntity
  {
    #region Properties
    
    // This is used to keep track of fetching more for this group
    private string _dueAtCursor;
    private string _createdAtCursor;
    private string _idCursor;
    /// <summary>
    /// The server's count for the whole group, not just the tasks loaded.
    /// </summary>
    private int _total;
    public TaskList Tasks { get; private set; }
    public TaskDueDateTimeFrame? TimeFrame { get; private set; }
    public string Name
    {
      get { return TimeFrame?.ToFriendlyString(); }
    }
    private string ApiFrameString
    {
      get { return TimeFrame?.ToApiString(); }
    }
    public bool HasMore { get; private set; }
    public string MoreDescription
    {
      // Empty when there is no more; otherwise the unloaded count, e.g. a total of 25 with 10 held
      // gives "Show 15 More".
      get { return !HasMore ? "" : string.Format("Show {0} More", (_total-Count)); }
    }

    #endregion

    #region Construction and Loading
    
    public TaskGroup(JObject data)
    {
      if (data.TryGetValue("frame", out var val)) TimeFrame = TakDueDateTimeFrameExtensions.FromApiString(val.Value<string>());
      if (data.TryGetValue("has_more", out val)) HasMore = val.Value<bool>();
      if (data.TryGetValue("total", out val)) _total = val.Value<int>();
      // Each cursor part is optional; a missing one stays null and is left out of later queries.
      if (data.TryGetValue("cursor", out val))
      {
        JObject cursor = data.Value<JObject>("cursor");
        if (cursor.TryGetValue("due_at", out val)) _dueAtCursor = val.Value<string>();
        if (cursor.TryGetValue("created_at", out val)) _createdAtCursor = val.Value<string>();
        if (cursor.TryGetValue("id", out val)) _idCursor = val.Value<string>();
      }
      if (data.TryGetValue("tasks", out val))
      {
        var taskList = new TaskList(val.Value<JObject>());
        foreach (Task task in taskList) Add(task);
      }
    }
    
    #endregion

    #region Actions

    /// <summary>
    /// Compares with == against the last element; Last throws on an empty group.
    /// </summary>
    public bool IsLastTask(Task task)
    {
      return this.Last() == task;
    }

    /// <summary>
    /// Replaces the first task with the same ID and reports whether one was found.
    /// </summary>
    public bool SetTask(Task task)
    {
      int index = FindIndex(obj => obj.ID == task.ID);
      if (index >= 0)
      {
        this[index] = task;
        return true;
      }
      return false;
    }

    #endregion

    #region Serialisation

    public void AttachQueryParams(QueryParams queryParams, bool reload = false)
    {
      queryParams["frame"] = ApiFrameString;

      // A reload sends only the frame, so the server starts again from the first page.
      if (reload) return;
      
      if (!string.IsNullOrEmpty(_createdAtCursor))
      {
        queryParams["created_at"] = _createdAtCursor;
      }
      
      if (!string.IsNullOrEmpty(_dueAtCursor))
      {
        queryParams["due_at"] = _dueAtCursor;
      }
      
      if (!string.IsNullOrEmpty(_idCursor))
      {
        queryParams["id"] = _idCursor;
      }
    }

    public string ToJsonString()
    {
      return ToJsonData().ToString();
    }

    public JObject ToJsonData(bool expanded = true)
    {
      return new JObject
      {
        ["frame"] = Name,
        ["has_more"] = HasMore,
        ["tasks"] = BuildTasks().ToJsonData(true),
      };
    }

    private TaskList BuildTasks()
    {
      TaskList list = new TaskList(HasMore);
      foreach (var task in this) list.Add(task);
      return list;
    }

    #endregion
  }
}
