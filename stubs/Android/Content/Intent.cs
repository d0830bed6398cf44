// Stand-in for android.content.Intent and android.net.Uri: what the app asks the phone to open
// (action, data, type, extras), kept so the stand-in can print it.
using System;
using System.Collections;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 0x1, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraBcc = "android.intent.extra.BCC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// Stores the type itself as Component; Android's Intent wraps the class in a ComponentName
        /// built from the context's package.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }
        internal Type Component { get; }

        Bundle Bundle => Extras ?? (Extras = new Bundle());
        public Intent PutExtra(string name, string value) { Bundle.Values[name] = value; return this; }
        public Intent PutExtra(string name, string[] value) { Bundle.Values[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { Bundle.Values[name] = value; return this; }
        public Intent PutExtras(Bundle extras) { foreach (var e in extras.Values) Bundle.Values[e.Key] = e.Value; return this; }
        /// <summary>
        /// Only sets Type; Android's setType also clears any Data set before, which this stub
        /// keeps.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        // "android.intent.action.SENDTO mailto:a@b.example (EMAIL: a@b.example; BCC: drop@c.example)"
        internal string Describe()
        {
            var what = string.Join(" ", new[] { Action ?? Component?.Name, DataString, Type }.Where(s => !string.IsNullOrEmpty(s)));
            if (Extras == null || Extras.Values.Count == 0) return what;
            return what + " (" + string.Join("; ", Extras.Values.Select(e => e.Key.Substring(e.Key.LastIndexOf('.') + 1) + ": "
                + (e.Value is IEnumerable list && !(e.Value is string) ? string.Join(", ", list.Cast<object>()) : e.Value))) + ")";
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        readonly string value;
        Uri(string value) { this.value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);
        public override string ToString() => value;
    }
}
