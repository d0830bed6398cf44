/*
 * Wraps the tasks API and keeps two in-memory caches, the grouped task list and the task
 * categories, each with a loaded flag and its own async lock. Reads fill a cache on first use or
 * reload; updates and completion changes swap the server's copy into the cached groups by ID, and
 * each change is published on the hub. A session unload clears both caches through the
 * subscription made in the constructor. A bare Task here is the task entity, while Task<T> is the
 * library's async task.
 */
using Peltabex.Api;
using Peltabex.Lib;
using Peltabex.Services;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using TinyMessenger;

namespace Peltabex.Data.Stores
{
  public class TaskCreatedMessage : GenericTinyMessage<Task>
  {
    public TaskCreatedMessage(TaskStore sender, Task task) : base(sender, task)
    {
    }
  }

  public class TaskChangedMessage : GenericTinyMessage<Task>
  {
    public TaskChangedMessage(TaskStore sender, Task task) : base(sender, task)
    {
    }
  }

  public class TaskDeletedMessage : GenericTinyMessage<Task>
  {
    public TaskDeletedMessage(TaskStore sender, Task task) : base(sender, task)
    {
    }
  }

  public class TaskCompletionChangedMessage : GenericTinyMessage<Task>
  {
    public TaskCompletionChangedMessage(TaskStore sender, Task task) : base(sender, task)
    {
    }
  }

  public class TaskStore : AbstractStore
  {
    /// <summary>
    /// Set only after the category list has been filled; ResetCache clears it together with the
    /// list.
    /// </summary>
    private bool _categoryCacheLoaded;
    /// <summary>
    /// One instance for the store's life: it is filled and cleared in place, so callers holding it
    /// see those changes.
    /// </summary>
    private TaskCategoryList _categoryCache = new TaskCategoryList();
    /// <summary>
    /// Holds only non-empty groups; its loaded flag lets FetchAsync skip the request.
    /// </summary>
    private TaskGroupList _cachedGroupedTasks;

    private bool _cachedGroupedTasksLoaded;
    private AsyncLock _taskCacheLock = new AsyncLock();
    private AsyncLock _categoryCacheLock = new AsyncLock();
    private readonly ITinyMessengerHub MessageHub;
    private readonly SessionService SessionService;
    private readonly SettingsService SettingsService;
    
    public TaskStore(ITinyMessengerHub messageHub, SessionService sessionService, SettingsService settingsService)
    {
      MessageHub = messageHub;
      SessionService = sessionService;
      SettingsService = settingsService;
      MessageHub.Subscribe<SessionUnloadedMessage>(OnSessionUnloaded);
      _cachedGroupedTasks = new TaskGroupList();
    }

    public bool ValidateTask(Task task)
    {
      // either a subject or a name is required
      if (task.Subject == null && string.IsNullOrWhiteSpace(task.Name))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The first matching type wins, checked as contact, then collection, then recording; any other
    /// subject leaves all three unset. The due date always comes from the last one used, kept in
    /// settings.
    /// </summary>
    public Task NewTask(ISubject subject = null)
    {
      var builder = new TaskBuilder {Author = SessionService.CurrentUser};
      if (subject != null)
      {
        if (subject is Contact)
        {
          builder.Contact = subject as Contact;
        }
        else if (subject is Collection)
        {
          builder.Collection = subject as Collection;
        }
        else if (subject is IRecording)
        {
          builder.Recording = subject as IRecording;
        }
      }
      builder.Due = SettingsService.LastUsedTaskDueDate;
      return new Task(builder);
    }

    private async Task<TaskGroupList> FetchAsync(bool reload = false)
    {
      if (_cachedGroupedTasksLoaded && !reload)
      {
        return _cachedGroupedTasks;
      }

      TaskGroupList groupedTasks = new TaskGroupList();
     
      using (await _taskCacheLock.LockAsync())
      {
        var q = new QueryParams();
        var taskGroupList = await Client.GetEntityAsync<TaskGroupList>(Client.BuildUri("tasks", q));
        
        foreach (TaskGroup taskGroup in taskGroupList)
        {
          // Empty groups from the server are dropped, so every cached group has at least one task.
          if (taskGroup.Any())
          {
            groupedTasks.Add(taskGroup);
          }
        }
      }

      // On reload both caches are cleared, categories included, before the new groups replace the
      // old list; earlier holders of the old list see it emptied.
      if (reload) ResetCache();

      _cachedGroupedTasks = groupedTasks;
      _cachedGroupedTasksLoaded = true;

      return _cachedGroupedTasks;
    }

    /// <summary>
    /// Fetches the next page of one group from the cursor it carries; with reload the cursor is
    /// omitted and only the first page comes back.
    /// </summary>
    public async Task<TaskGroup> GetTasksForGroup(TaskGroup taskGroup, bool reload = false)
    {
      using (await _taskCacheLock.LockAsync())
      {
        var q = new QueryParams();
        taskGroup.AttachQueryParams(q, reload);
        var loaded = await Client.GetEntityAsync<TaskGroupList>(Client.BuildUri("tasks", q));

        // this is the first in the list so we're expecting only one
        TaskGroup newTaskGroup = loaded[0];
        // Example: a group holding 10 tasks whose next page brings 10 returns a group of 20, the
        // held ones first.
        if (!reload) newTaskGroup.InsertRange(0, taskGroup);
        return newTaskGroup;
      }
    }

    public async Task<TaskGroupList> GetTasksForContact(Contact contact)
    {
      TaskGroupList groupedTasks = new TaskGroupList();
      var q = new QueryParams {{"contact_id", contact.ID}};
      // Not cached: each call asks the server and keeps only non-empty groups.
      foreach (TaskGroup taskGroup in await Client.GetEntityAsync<TaskGroupList>(Client.BuildUri("tasks", q)))
      {
        if (taskGroup.Any())
        {
          groupedTasks.Add(taskGroup);
        }
      }

      return groupedTasks;
    }

    public async Task<TaskGroupList> GetTaskGroupList(bool reload = false)
    {
      return await FetchAsync(reload);
    }

    public async Task<TaskCategoryList> GetCategoryList()
    {
      // The lock makes a call that overlaps a load wait for it, so the categories are added once.
      using (await _categoryCacheLock.LockAsync())
      {
        if (!_categoryCacheLoaded)
        {
          var uri = Client.BuildUri("tasks/categories");
          foreach (TaskCategory c in await Client.GetEntityAsync<TaskCategoryList>(uri))
          {
            _categoryCache.Add(c);
          }
          _categoryCacheLoaded = true;
        }
      }
      
      return _categoryCache;
    }

    public void ResetCache()
    {
      _categoryCache.Clear();
      _categoryCacheLoaded = false;
      _cachedGroupedTasks.Clear();
      _cachedGroupedTasksLoaded = false;
    }

    public async Task<Task> MarkTaskComplete(Task task, bool complete)
    {
      // The PUT carries no body; the server's reply becomes the task that replaces the cached copy
      // and is published.
      string action = complete ? "tasks/" + task.ID + "/complete" : "tasks/" + task.ID + "/incomplete";
      task = await Client.PutEntityAsync<Task>(Client.BuildUri(action));

      _cachedGroupedTasks.SetTask(task);
      MessageHub.Publish(new TaskCompletionChangedMessage(this, task));
      return task;
    }

    public async Task<Task> SaveTask(Task task)
    {
      if (string.IsNullOrEmpty(task.ID))
      {
        // create
        task = await Client.PostEntityAsync<Task>(Client.BuildUri("tasks"), task);
        MessageHub.Publish(new TaskCreatedMessage(this, task));
      }
      else
      {
        // update
        task = await Client.PutEntityAsync<Task>(Client.BuildUri("tasks/" + task.ID), task);

        _cachedGroupedTasks.SetTask(task);
        
        MessageHub.Publish(new TaskChangedMessage(this, task));
      }
      return task;
    }

    public async Task<bool> DeleteTask(Task task)
    {
      // A task with no ID never reached the server: nothing is deleted or published and the result
      // is false.
      if (string.IsNullOrEmpty(task.ID))
      {
        return false;
      }
      try
      {
        await Client.DeleteAsync(Client.BuildUri("tasks/" + task.ID));
      }
      catch (ApiException ex) when (ex.Reason == ApiExceptionReason.NotFound)
      {
        // NotFound means the call was a no-op, which is ok
        // This is most likely due to a race condition - i.e. the task was already deleted elsewhere
      }
      // Published whether the delete succeeded or found the task already gone.
      MessageHub.Publish(new TaskDeletedMessage(this, task));
      return true;
    }

    private void OnSessionUnloaded(SessionUnloadedMessage msg)
    {
      ResetCache();
    }
  }
}
