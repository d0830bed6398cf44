// Stand-in for the phone as a whole: launches the activity on the main loop, gives the shown pages their
// Appearing/Disappearing as the Android renderers do, prints the screen whenever it changes and runs the user's
// commands: tap N|TEXT, type N TEXT, done N, scroll, refresh, back, open URI, pick yyyy-MM-dd HH:mm, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Xamarin.Forms;

namespace AndroidStandIn
{
    public static class Phone
    {
        internal static MainLoop Loop;
        internal static Application App;
        static Android.App.Activity activity;
        static Timer periodic;
        static List<Target> targets = new List<Target>();
        static List<ListView> lists = new List<ListView>();
        static List<Page> appeared = new List<Page>();
        static string lastScreen;
        static bool force, renderPending, quitting;
        static long renderedAt = -1;
        static readonly SemaphoreSlim printed = new SemaphoreSlim(0);

        // Creates the activity (intent MAIN) on a new main loop, runs it to resumed and waits for the first screen.
        static void Launch(Type activityType)
        {
            Loop = new MainLoop { Idle = OnIdle };
            Loop.Invoke(() =>
            {
                force = true;
                activity = (Android.App.Activity)Activator.CreateInstance(activityType);
                activity.Intent = new Intent("android.intent.action.MAIN");
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            periodic = new Timer(_ => Loop.Enqueue(RenderCheck, false), null, 250, 250);
            printed.Wait(TimeSpan.FromSeconds(10));
        }

        // Runs one command line on the main loop and waits for the screen it leads to; false once the app has closed.
        static bool Command(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return true;
            var space = line.IndexOf(' ');
            var (verb, rest) = space < 0 ? (line, "") : (line.Substring(0, space), line.Substring(space + 1).Trim());
            while (printed.Wait(0)) { }
            Loop.Invoke(() =>
            {
                force = true;
                try { Execute(verb.ToLowerInvariant(), rest); }
                catch (Exception e) { MainLoop.Report(e); }
            });
            if (quitting || activity.IsFinishing)
            {
                Quit();
                return false;
            }
            printed.Wait(TimeSpan.FromSeconds(10));
            return true;
        }

        // Launches the activity and hands it the input's lines until `quit` or the end of the input. Returns the exit code.
        public static int Run(Type activityType, TextReader input)
        {
            Launch(activityType);
            string line;
            while ((line = input.ReadLine()) != null)
                if (!Command(line)) return 0;
            Quit();
            return 0;
        }

        static void Quit()
        {
            quitting = true;
            periodic?.Dispose();
            Loop.Invoke(() =>
            {
                activity.PerformPause();
                activity.PerformStop();
                activity.PerformDestroy();
                activity.Dispose();
            });
            Loop.Stop();
            Screen.Print("(the app has closed)");
        }

        static void Error(string message)
        {
            Screen.Print("Error: " + message);
            force = false;
            printed.Release();
        }

        static void Execute(string verb, string rest)
        {
            Dialog dialog;
            lock (Screen.Dialogs) dialog = Screen.Dialogs.LastOrDefault();
            switch (verb)
            {
                case "tap":
                    var target = rest.Length > 0 ? Find(rest) : null;
                    if (rest.Length == 0) Error("usage: tap N|TEXT");
                    if (target?.Tap != null) target.Tap();
                    else if (target != null) Error("#" + rest + " cannot be tapped");
                    break;
                case "type":
                case "done":
                    var parts = rest.Split(new[] { ' ' }, 2);
                    var input = int.TryParse(parts[0], out _) ? Find(parts[0]) : null;
                    if (input == null && !int.TryParse(parts[0], out _)) Error("usage: " + verb + " N" + (verb == "type" ? " TEXT" : ""));
                    else if (input == null) break;
                    else if (verb == "type" && input.Type != null) input.Type(parts.Length > 1 ? parts[1].Replace("\\n", "\n") : "");
                    else if (verb == "done" && input.Done != null) input.Done();
                    else Error("#" + parts[0] + " is not a text field");
                    break;
                case "scroll":
                    if (!Printer.Scroll(lists)) Error("nothing to scroll");
                    break;
                case "refresh":
                    var list = lists.FirstOrDefault(l => l.IsPullToRefreshEnabled && l.RefreshAllowed && l.IsEnabled && !l.IsRefreshing);
                    if (list == null) Error("nothing to refresh");
                    else
                    {
                        Printer.ScrollToTop(list);
                        ((IListViewController)list).SendRefreshing();
                    }
                    break;
                case "back":
                    if (dialog != null)
                    {
                        Screen.Close(dialog);
                        dialog.Cancel?.Invoke();
                    }
                    else activity.PerformBackPressed();
                    break;
                case "open":
                    if (!Uri.TryCreate(rest, UriKind.Absolute, out _)) Error("usage: open URI");
                    else
                    {
                        // As on Android, a link opened from another app pauses the activity around onNewIntent.
                        activity.PerformPause();
                        activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(rest)));
                        activity.PerformResume();
                    }
                    break;
                case "pick":
                    var formats = new[] { "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "HH:mm" };
                    if (dialog?.Pick == null) Error("no date or time dialog is open");
                    else if (!DateTime.TryParseExact(rest, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var picked)) Error("usage: pick yyyy-MM-dd HH:mm");
                    else
                    {
                        if (rest.Length == 5) picked = dialog.Initial.Date + picked.TimeOfDay;
                        Screen.Close(dialog);
                        dialog.Pick(picked);
                    }
                    break;
                case "quit":
                    quitting = true;
                    break;
                default:
                    Error("unknown command '" + verb + "' (tap, type, done, scroll, refresh, back, open, pick, quit)");
                    break;
            }
        }

        // A numbered element of the last printed screen, or the first whose text is TEXT (else contains it).
        static Target Find(string what)
        {
            Target found;
            if (int.TryParse(what, out var n))
                found = n >= 1 && n <= targets.Count ? targets[n - 1] : null;
            else
                found = targets.FirstOrDefault(t => string.Equals(t.Label.Trim(), what, StringComparison.OrdinalIgnoreCase))
                    ?? targets.FirstOrDefault(t => string.Equals(t.Shown, what, StringComparison.OrdinalIgnoreCase))
                    ?? targets.FirstOrDefault(t => t.Label.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0);
            if (found == null) Error("no element " + (n > 0 ? "#" + what : "'" + what + "'") + " on the screen");
            return found;
        }

        static void OnIdle()
        {
            if (Loop.Ticks == renderedAt || renderPending) return;
            renderPending = true;
            Loop.After(TimeSpan.FromMilliseconds(30), RenderCheck, false);
        }

        // Sends Disappearing to pages no longer shown and Appearing to the shown chain (top modal or MainPage, down
        // through navigation and tabbed pages' current pages), then prints the screen if it changed.
        internal static void RenderCheck()
        {
            renderPending = false;
            if (App == null || activity == null || quitting) return;
            renderedAt = Loop.Ticks;
            var chain = Printer.Chain(Printer.Top(App));
            foreach (var page in Enumerable.Reverse(appeared).Where(p => !chain.Contains(p)).ToList())
                try { ((IPageController)page).SendDisappearing(); }
                catch (Exception e) { MainLoop.Report(e); }
            appeared = chain;
            foreach (var page in chain)
                try { page.IsPlatformEnabled = true; ((IPageController)page).SendAppearing(); }
                catch (Exception e) { MainLoop.Report(e); }

            var printer = new Printer();
            printer.Print(App, activity.ContentViews.ToList());
            var text = string.Join("\n", printer.Lines);
            (targets, lists) = (printer.Targets, printer.Lists);
            if (force || text != lastScreen)
            {
                lastScreen = text;
                Screen.Print("--- screen ---\n" + text + (text.Length > 0 ? "\n" : "") + "--- end ---");
                if (force)
                {
                    force = false;
                    printed.Release();
                }
            }
            foreach (var appearing in printer.AfterPrint)
                appearing();
            if (printer.AfterPrint.Count > 0) renderedAt = -1;
        }
    }
}
