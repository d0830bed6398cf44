// Stand-in for the phone itself: the app's private folder, the screen the user reads and the hands that
// answer its dialogs. The Android SDK and plug-in stand-ins call these; AndroidHost starts them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AndroidStandIn
{
    public static class Host
    {
        // The app's private folder (OpenFileInput/OpenFileOutput, settings, logs); given at launch.
        public static string DataDirectory = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "peltabex");

        // Where the head's Properties/AndroidManifest.xml, Resources/ and Assets/ were copied (the "APK").
        public static string AppDirectory = AppContext.BaseDirectory;
    }

    // A native view the screen can read: what it holds as text, and the parts the user can tap.
    public interface IScreenContent
    {
        string ScreenText { get; }
        IReadOnlyList<KeyValuePair<string, Action>> ScreenLinks { get; }
    }

    public static partial class Screen
    {
        // One line to the terminal (thread-safe), e.g. what the phone would open.
        public static void Print(string line) { lock (typeof(Screen)) { Console.Out.WriteLine(line); Console.Out.Flush(); } }

        // The Acr.UserDialogs loading dialog: shown on the screen until disposed.
        public static IDisposable ShowLoading(string title)
        {
            var dialog = Open(new Dialog { Header = string.IsNullOrEmpty(title) || title == "Loading" ? "Loading" : "Loading: " + title });
            return new Closer(() => Close(dialog));
        }

        // The Acr.UserDialogs alert: shown until the user taps its button.
        public static Task AlertAsync(string message, string title = null, string okText = "OK")
        {
            var done = new TaskCompletionSource<bool>();
            var dialog = new Dialog { Header = "Alert" + (title != null ? ": " + title : ""), Body = message, Cancel = () => done.TrySetResult(true) };
            dialog.Buttons.Add(new KeyValuePair<string, Action>(okText ?? "OK", () => done.TrySetResult(true)));
            Open(dialog);
            return done.Task;
        }

        // The HUD's short message (image and text), shown once.
        public static void ShowToast(string message) => Print("Toast: " + message);

        // A date ("date") or time ("time") dialog, answered by the user's `pick yyyy-MM-dd HH:mm`.
        public static void ShowPicker(string kind, DateTime initial, Action<DateTime> picked, Action cancelled)
        {
            var dialog = new Dialog
            {
                Header = kind == "time" ? "Time dialog: " + initial.ToString("HH:mm") : "Date dialog: " + initial.ToString("yyyy-MM-dd"),
                Body = "(answer with: pick yyyy-MM-dd HH:mm)", Cancel = cancelled, Pick = picked, Initial = initial,
            };
            dialog.Buttons.Add(new KeyValuePair<string, Action>("OK", () => picked(initial)));
            dialog.Buttons.Add(new KeyValuePair<string, Action>("Cancel", cancelled));
            Open(dialog);
        }

        // Something native changed (text, visibility): print the screen again when things settle.
        public static void Invalidate() => Phone.Loop?.Enqueue(() => { });

        sealed class Closer : IDisposable
        {
            Action close;
            public Closer(Action close) { this.close = close; }
            public void Dispose() { close?.Invoke(); close = null; }
        }
    }
}
