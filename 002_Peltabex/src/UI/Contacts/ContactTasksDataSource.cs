/*
 * Loads a contact's task groups into the inherited Items collection and caches them for
 * CacheDuration. Messages for created, deleted, changed or completed tasks with the same contact
 * key expire the cache, so the next LoadIfStale fetches again. Refresh always fetches.
 */
using System;
using System.Threading.Tasks;
using Peltabex.Data;
using Peltabex.Data.Sources;
using Peltabex.Data.Stores;
using Task = System.Threading.Tasks.Task;

namespace Peltabex.UI.Contacts
{
    public class ContactTasksDataSource : DataSource<TaskGroup>, IRefreshableDataSource
    {
        public Contact Contact { get; private set; }

		DateTime _loadTime;

        public TimeSpan CacheDuration { get; set; } = TimeSpan.FromSeconds(60);

        public ContactTasksDataSource(Contact contact)
        {
            Contact = contact;
			App.MessageHub.Subscribe<TaskCreatedMessage>((obj) => OnTaskChangeMessage(obj.Content));
			App.MessageHub.Subscribe<TaskDeletedMessage>((obj) => OnTaskChangeMessage(obj.Content));
			App.MessageHub.Subscribe<TaskChangedMessage>((obj) => OnTaskChangeMessage(obj.Content));
			App.MessageHub.Subscribe<TaskCompletionChangedMessage>((obj) => OnTaskChangeMessage(obj.Content));
        }

		void OnTaskChangeMessage(Data.Task task) 
		{
			// Tasks belonging to other contacts are ignored.
			if (task.Contact?.Key == Contact.Key)
			{
				ExpireCache();
			}
		}

		public async Task Load()
		{
			IsLoading = true;
			try
			{
				var taskGroups = await App.Data.Tasks.GetTasksForContact(Contact);
				Items.BatchReset(taskGroups);
				// Set only after a successful fetch, so a failed load leaves the cache stale and
				// the next LoadIfStale retries.
				_loadTime = DateTime.Now;
			}
			finally
			{
				IsLoading = false;
			}
		}

		public Task LoadIfStale()
		{
			// The comparison is strictly greater. If the data loaded at time t, a call at t+45s
			// returns at once, while a call at exactly t+60s reloads. Before any load, _loadTime
			// is DateTime.MinValue, so the first call always loads.
			if (_loadTime.Add(CacheDuration) > DateTime.Now)
			{
				return Task.CompletedTask;
			}
			return Load();
		}

		public void ExpireCache()
		{
			// MinValue plus the duration lies far in the past, which forces the next LoadIfStale
			// to load.
			_loadTime = DateTime.MinValue;
		}

		#region IRefreshableDataSource 

		bool IRefreshableDataSource.CanRefresh => true;

		Task IRefreshableDataSource.Refresh()
		{
			return Load();
		}

		#endregion
	}
}
