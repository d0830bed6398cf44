// Stand-in for Plugin.Settings (Xam.Plugins.Settings): the app's key/value settings, kept in a JSON file in
// the app's private folder (AndroidStandIn.Host.DataDirectory) so they survive a restart. The fileName
// argument (a separate preferences file) is not used by the project and is ignored.
using System.IO;
using Newtonsoft.Json.Linq;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        void Remove(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    internal class SettingsImplementation : ISettings
    {
        private JObject _values;

        private static string FilePath => Path.Combine(AndroidStandIn.Host.DataDirectory, "settings.json");

        // Read at first use, so the folder given at launch is the one used.
        private JObject Values => _values ?? (_values = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject());

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            lock (this) return Values.TryGetValue(key, out var value) ? value.Value<string>() : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            lock (this) return Values.TryGetValue(key, out var value) ? value.Value<bool>() : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value);

        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value);

        public void Remove(string key, string fileName = null)
        {
            lock (this)
                if (Values.Remove(key)) Save();
        }

        private bool Set(string key, JToken value)
        {
            lock (this)
            {
                Values[key] = value;
                Save();
            }
            return true;
        }

        private void Save()
        {
            Directory.CreateDirectory(AndroidStandIn.Host.DataDirectory);
            File.WriteAllText(FilePath, _values.ToString());
        }
    }
}
