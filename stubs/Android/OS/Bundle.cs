// Stand-in for android.os: Bundle (a string-keyed map: manifest meta-data, extras, saved state), Build (the
// device's identity), IBinder and IParcelable.
using System.Collections.Generic;

namespace Android.OS
{
    public interface IBinder { }
    public interface IParcelable { }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void PutString(string key, string value) => Values[key] = value;
        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
        public void PutStringArray(string key, string[] value) => Values[key] = value;
        public string[] GetStringArray(string key) => Values.TryGetValue(key, out var v) ? v as string[] : null;
    }

    public static class Build
    {
        public static string Serial => "unknown";
        public static string Manufacturer => "Peltabex";
        public static string Model => "Stand-in";

        public static class VERSION
        {
            public static string Release => "13";
        }
    }
}
