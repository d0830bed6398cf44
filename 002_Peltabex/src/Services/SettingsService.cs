/*
 * Persists small user preferences in the Plugin.Settings store: the last task due date used, a
 * developer mode flag, and a short per-account list of recent searches kept as JSON. It subscribes
 * to SessionDestroyedMessage on construction. On sign-out it drops the signed-out account's
 * searches and the saved due date.
 */
using System;
using System.Collections.Generic;

using Peltabex.Api;
using Peltabex.Data;
using Peltabex.Lib;
using Peltabex.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using TinyMessenger;
using Xamarin.Forms;

namespace Peltabex.Services
{
    public class SettingsService
    {
        /// <summary>
        /// Read through CrossSettings.Current on each use, not cached.
        /// </summary>
        private Plugin.Settings.Abstractions.ISettings AppSettings => CrossSettings.Current;

        private readonly ITinyMessengerHub MessageHub;

        private const string BaseKey = "peltabex.settings";
        private readonly string LastUsedTaskDueDateKey = $"{BaseKey}.last-used-task-due-date";

        private const string RecentSearchesKeyPrefix = "RecentSearches:"; // postfix: account_id

        public SettingsService(ITinyMessengerHub messageHub)
        {
            MessageHub = messageHub;
            MessageHub.Subscribe<SessionDestroyedMessage>(OnSessionDestroyed);
        }

        public TaskDueDate LastUsedTaskDueDate {
            get
            {
                // The value is stored as JSON. With no stored value the getter falls back to the
                // Today time frame.
                var taskDueDateJson = AppSettings.GetValueOrDefault(LastUsedTaskDueDateKey, string.Empty);
                if(!string.IsNullOrEmpty(taskDueDateJson))
                {
                    return new TaskDueDate(JObject.Parse(taskDueDateJson));
                }

                return new TaskDueDate(TaskDueDateTimeFrame.Today);
            }
            set
            {
                // Only values with a time frame are written. Setting any other value leaves the
                // previously stored one in place.
                if(value.HasTimeFrame)
                {
                    AppSettings.AddOrUpdateValue(LastUsedTaskDueDateKey, Serializer.Serialize(value));
                }
            }
        }

        public IList<string> RecentSearches(string accountID) =>
            GetList<string>(RecentSearchesKeyPrefix + accountID);

        public void AddSearchToRecentList(string accountID, string search)
        {
            if (string.IsNullOrWhiteSpace(search)) return;

            var list = RecentSearches(accountID);
            // Removing first and then inserting at 0 moves a repeated search to the top instead of
            // duplicating it.
            list.Remove(search);

            list.Insert(0, search);
            // Trims the list to five entries, indices 0 to 4. For example, five stored searches
            // plus a new one gives six, and the loop removes only index 5.
            for (var i = list.Count - 1; i > 4; --i)
            {
                list.RemoveAt(i);
            }

            SetList(RecentSearchesKeyPrefix + accountID, list);
        }

        public void DeleteRecentSearches(string accountID) =>
            AppSettings.Remove(RecentSearchesKeyPrefix + accountID);

        public bool DeveloperMode
        {
            // The key is the bare property name, outside the BaseKey prefix.
            get => AppSettings.GetValueOrDefault(nameof(DeveloperMode), false);
            set => AppSettings.AddOrUpdateValue(nameof(DeveloperMode), value);
        }

        private IList<T> GetList<T>(string key)
        {
            var json = AppSettings.GetValueOrDefault(key, null);
            // A missing key and JSON that fails to deserialize both yield a new empty list, which
            // callers may modify.
            if (json == null) return new List<T>();
            try
            {
                return JsonConvert.DeserializeObject<List<T>>(json);
            }
            catch { }
            return new List<T>();
        }

        private bool SetList<T>(string key, IList<T> val)
        {
            if (val.IsNullOrEmpty()) AppSettings.Remove(key);
            var json = JsonConvert.SerializeObject(val);
            // Returns the store's success flag.
            return AppSettings.AddOrUpdateValue(key, json);
        }

        private void OnSessionDestroyed(SessionDestroyedMessage msg)
        {
            if (msg.Account != null)
            {
                // The account in the message may be null, in which case only the due date is
                // cleared.
                DeleteRecentSearches(msg.Account.ID);
            }

            AppSettings.Remove(LastUsedTaskDueDateKey);
        }
    }
}
