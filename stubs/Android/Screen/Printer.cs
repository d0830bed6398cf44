// Stand-in for the phone's display: prints what the shown pages hold as text, one element a line.
// A screen is printed after each command and whenever what it shows changes, between "--- screen ---" and
// "--- end ---":
//   Title: TEXT                   navigation bar title
//   #n Tab: LABEL [*]             tab (title, else icon name); * = the current tab
//   #n Toolbar: LABEL             toolbar item (text, else icon name)
//   TEXT                          label, or what a head renderer's native view holds (one line per text line)
//   #n [TEXT]                     button; "[TEXT] (disabled)" without a number when disabled
//   #n NAME: TEXT                 entry, editor or search bar; NAME is its placeholder (else Entry/Editor/Search),
//                                 TEXT "____" when empty, "*" per char for a password, newlines as "\n"
//   #n Switch: on|off             switch; a switch cell is "#n TEXT: on|off", an entry cell "#n LABEL: TEXT"
//   #n > TEXT | DETAIL            list row or table cell (a view cell: the texts of its labels, joined by " | ")
//   #n TEXT                       a view with a tap gesture (its texts)
//   #n Link: TEXT                 link of a native view (a TextView's link span, the floating New button)
//   -- TEXT --                    list group header or table section title ("#n -- TEXT --" with a tap gesture)
//   (rows A-B of N, scroll for more)   a list shows 10 rows at a time
//   (loading) / (refreshing)      running activity indicator / list being refreshed
//   *** Alert: TITLE *** / *** Action sheet: TITLE *** / *** Loading: TITLE *** / *** Date dialog: yyyy-MM-dd ***
//   / *** Time dialog: HH:mm ***  open dialogs, each followed by its text and its buttons "#n [TEXT]"
// Actions inside a row or tappable view are indented by two spaces. While a dialog is open only its buttons are
// numbered. Invisible elements are left out; icon-font glyphs print as \uXXXX. Outside screens: "Error: ...",
// "Toast: ...", "Browser opens URL", "Phone opens ...", "(the app has closed)".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XView = Xamarin.Forms.View;

namespace AndroidStandIn
{
    internal sealed class Dialog
    {
        public string Header, Body;
        public List<KeyValuePair<string, Action>> Buttons = new List<KeyValuePair<string, Action>>();
        public Action Cancel;
        public Action<DateTime> Pick;
        public DateTime Initial;
    }

    // Something the user can act on: tap it, type into it or press its return key.
    internal sealed class Target
    {
        public string Label, Shown;
        public Action Tap, Done;
        public Action<string> Type;
    }

    public static partial class Screen
    {
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();

        internal static Dialog Open(Dialog d) { lock (Dialogs) Dialogs.Add(d); Invalidate(); return d; }
        internal static void Close(Dialog d) { lock (Dialogs) Dialogs.Remove(d); Invalidate(); }
    }

    internal sealed class Printer
    {
        sealed class ListState { public object Source; public int Offset; public HashSet<object> Shown = new HashSet<object>(); public Dictionary<object, Cell> Cells = new Dictionary<object, Cell>(); }

        static readonly ConditionalWeakTable<ListView, ListState> lists = new ConditionalWeakTable<ListView, ListState>();
        static readonly ConditionalWeakTable<XView, object> renderers = new ConditionalWeakTable<XView, object>();

        public readonly List<string> Lines = new List<string>();
        public readonly List<Target> Targets = new List<Target>();
        public readonly List<Action> AfterPrint = new List<Action>();   // ItemAppearing for rows that came into view
        public readonly List<ListView> Lists = new List<ListView>();
        bool live = true, quiet;
        string indent = "";

        public static Page Top(Application app) => app?.MainPage == null ? null : app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;

        public static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            for (var p = page; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
                chain.Add(p);
            return chain;
        }

        public void Print(Application app, IEnumerable<Android.Views.View> nativeViews)
        {
            Dialog[] dialogs;
            lock (Screen.Dialogs) dialogs = Screen.Dialogs.ToArray();
            live = dialogs.Length == 0;
            var chain = Chain(Top(app));
            var nav = chain.OfType<NavigationPage>().LastOrDefault();
            var bar = nav?.CurrentPage != null && NavigationPage.GetHasNavigationBar(nav.CurrentPage);
            if (bar && !string.IsNullOrEmpty(nav.CurrentPage.Title))
                Add("Title: " + nav.CurrentPage.Title);
            foreach (var tabs in chain.OfType<TabbedPage>())
                foreach (var child in tabs.Children)
                {
                    var c = child;
                    var label = NonEmpty(c.Title, FileOf(c.IconImageSource), c.AutomationId, "tab");
                    Act("Tab: " + label + (c == tabs.CurrentPage ? " *" : ""), label, () => tabs.CurrentPage = c);
                }
            if (bar)
                foreach (var page in chain.Skip(chain.IndexOf(nav)))
                    foreach (var item in page.ToolbarItems)
                    {
                        var it = item;
                        var label = NonEmpty(it.Text, FileOf(it.IconImageSource), "item");
                        if (it.IsEnabled) Act("Toolbar: " + label, label, () => ((IMenuItemController)it).Activate());
                        else Add("Toolbar: " + label + " (disabled)");
                    }
            if (chain.LastOrDefault() is ContentPage content)
                Visit(content.Content);
            foreach (var view in nativeViews)
                if (view.Visibility == ViewStates.Visible)
                    Native(view);
            for (int i = 0; i < dialogs.Length; i++)
            {
                var d = dialogs[i];
                live = i == dialogs.Length - 1;
                Add("*** " + d.Header + " ***");
                if (!string.IsNullOrEmpty(d.Body)) Text(d.Body);
                foreach (var b in d.Buttons)
                {
                    var button = b;
                    Act("[" + button.Key + "]", button.Key, () => { Screen.Close(d); button.Value?.Invoke(); });
                }
            }
        }

        // Icon-font glyphs (Unicode private use area, e.g. FontAwesome's) print as \uXXXX.
        void Add(string line) => Lines.Add(indent + string.Concat(line.Select(c => c >= '\uE000' && c <= '\uF8FF' ? "\\u" + ((int)c).ToString("X4") : c.ToString())));

        void Text(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            foreach (var line in text.Replace("\r", "").Split('\n'))
                if (line.Trim().Length > 0) Add(line.TrimEnd());
        }

        Target Act(string shown, string label, Action tap)
        {
            if (!live) { Add(shown); return new Target(); }
            var target = new Target { Label = label ?? "", Shown = shown, Tap = tap };
            Targets.Add(target);
            Add("#" + Targets.Count + " " + shown);
            return target;
        }

        static string NonEmpty(params string[] values) => values.FirstOrDefault(v => !string.IsNullOrEmpty(v));

        static string FileOf(ImageSource source) => (source as FileImageSource)?.File;

        static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        static IEnumerable<Element> Children(Element e) => ((IElementController)e).LogicalChildren;

        void Visit(Element e)
        {
            if (e == null || e is VisualElement ve && !ve.IsVisible) return;
            var natives = Natives(e);
            var tap = (e as XView)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null && live)
            {
                var texts = Collect(e);
                Act(texts.Count > 0 ? string.Join(" | ", texts) : "(" + e.GetType().Name + ")", string.Join(" | ", texts), () => tap.SendTapped((XView)e));
                Inside(() => { foreach (var n in natives) Native(n); VisitOwn(e); });
                return;
            }
            foreach (var n in natives) Native(n);
            VisitOwn(e);
        }

        // Runs the visit as the inside of a row or tappable view: texts are already shown, actions are indented.
        void Inside(Action visit)
        {
            var (q, i) = (quiet, indent);
            quiet = true; indent += "  ";
            visit();
            (quiet, indent) = (q, i);
        }

        void VisitOwn(Element e)
        {
            switch (e)
            {
                case Label l:
                    if (!quiet) Text(LabelText(l));
                    break;
                case Button b:
                    if (b.IsEnabled) Act("[" + b.Text + "]", b.Text, () => ((IButtonController)b).SendClicked());
                    else Add("[" + b.Text + "] (disabled)");
                    break;
                case Entry en:
                    Input(en, NonEmpty(en.Placeholder, "Entry"), en.Text, en.IsPassword, () => ((IEntryController)en).SendCompleted());
                    break;
                case Editor ed:
                    Input(ed, NonEmpty(ed.Placeholder, Natives(ed).OfType<Android.Widget.TextView>().FirstOrDefault()?.Hint, "Editor"), ed.Text, false, () => ((IEditorController)ed).SendCompleted());
                    break;
                case SearchBar sb:
                    Input(sb, NonEmpty(sb.Placeholder, "Search"), sb.Text, false, () => ((ISearchBarController)sb).OnSearchButtonPressed());
                    break;
                case Switch sw:
                    Act("Switch: " + (sw.IsToggled ? "on" : "off"), "Switch", () => sw.IsToggled = !sw.IsToggled);
                    break;
                case ActivityIndicator ai:
                    if (ai.IsRunning) Add("(loading)");
                    break;
                case ListView lv:
                    List(lv);
                    break;
                case TableView tv:
                    Table(tv);
                    break;
                case WebView wv:
                    Add("(web page) " + ((wv.Source as UrlWebViewSource)?.Url ?? (wv.Source as HtmlWebViewSource)?.Html));
                    break;
                default:
                    foreach (var child in Children(e).ToList()) Visit(child);
                    break;
            }
        }

        void Input(InputView view, string name, string text, bool password, Action done)
        {
            var shown = string.IsNullOrEmpty(text) ? "____" : password ? new string('*', text.Length) : text.Replace("\r", "").Replace("\n", "\\n");
            if (!view.IsEnabled) { Add(name + ": " + shown + " (disabled)"); return; }
            var target = Act(name + ": " + shown, name, null);
            target.Type = t => view.Text = t;
            target.Done = done;
        }

        // Texts shown on one line for a row or tappable view: its labels and native views' texts.
        List<string> Collect(Element e)
        {
            var texts = new List<string>();
            void Walk(Element x)
            {
                if (x == null || x is VisualElement v && !v.IsVisible || x is Button || x is InputView) return;
                foreach (var n in Natives(x)) if (!string.IsNullOrWhiteSpace(n.ScreenText)) texts.Add(n.ScreenText.Trim().Replace("\n", " "));
                if (x is Label l) { if (!string.IsNullOrWhiteSpace(LabelText(l))) texts.Add(LabelText(l).Trim().Replace("\n", " ")); }
                else if (!(x is ListView || x is TableView))
                    foreach (var c in Children(x).ToList()) Walk(c);
            }
            Walk(e);
            return texts;
        }

        void Native(object view)
        {
            if (view is IScreenContent content)
            {
                if (!quiet && !(content is Android.Widget.EditText)) Text(content.ScreenText);
                foreach (var link in content.ScreenLinks ?? Array.Empty<KeyValuePair<string, Action>>())
                {
                    var l = link;
                    Act("Link: " + l.Key, l.Key, l.Value);
                }
            }
        }

        // The head's renderer for this element's type, created once with its element set; its native views that the screen can read.
        static List<IScreenContent> Natives(Element e)
        {
            var found = new List<IScreenContent>();
            if (!(e is XView view)) return found;
            var renderer = renderers.GetValue(view, CreateRenderer) as Xamarin.Forms.Platform.Android.IVisualElementRenderer;
            void Walk(Android.Views.View v)
            {
                if (v == null || v.Visibility == ViewStates.Gone) return;
                if (v is IScreenContent sc) found.Add(sc);
                if (v is ViewGroup g) foreach (var c in g.Children.ToList()) Walk(c);
            }
            if (renderer != null) Walk(renderer.View);
            return found;
        }

        static object CreateRenderer(XView view)
        {
            var type = Registrar.Registered.GetHandlerType(view.GetType());
            if (type == null || !typeof(Xamarin.Forms.Platform.Android.IVisualElementRenderer).IsAssignableFrom(type)) return null;
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Android.Content.Context) });
                var renderer = (Xamarin.Forms.Platform.Android.IVisualElementRenderer)(ctor != null ? ctor.Invoke(new object[] { Forms.Context }) : Activator.CreateInstance(type, true));
                renderer.SetElement(view);
                return renderer;
            }
            catch (Exception ex)
            {
                MainLoop.Report(ex);
                return null;
            }
        }

        void Row(Cell cell, Action tap)
        {
            var target = (Target)null;
            switch (cell)
            {
                case SwitchCell sc:
                    target = Act(sc.Text + ": " + (sc.On ? "on" : "off"), sc.Text, () => sc.On = !sc.On);
                    break;
                case EntryCell ec:
                    target = Act(NonEmpty(ec.Label, ec.Placeholder, "Entry") + ": " + (string.IsNullOrEmpty(ec.Text) ? "____" : ec.Text), ec.Label, null);
                    target.Type = t => ec.Text = t;
                    target.Done = () => ((IEntryCellController)ec).SendCompleted();
                    break;
                case TextCell tc:
                    var text = string.Join(" | ", new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                    target = Act(("> " + text).Trim(), text, tap);
                    break;
                case ViewCell vc:
                    if (vc.View == null || !vc.View.IsVisible) return;
                    var texts = string.Join(" | ", Collect(vc.View));
                    target = Act(("> " + texts).Trim(), texts, tap);
                    Inside(() => Visit(vc.View));
                    break;
            }
            if (target != null && !cell.IsEnabled) target.Tap = target.Done = null;
        }

        void List(ListView lv)
        {
            var controller = (IListViewController)lv;
            Visit(controller.HeaderElement);
            if (lv.IsRefreshing) Add("(refreshing)");
            Lists.Add(lv);
            var state = lists.GetValue(lv, Hook);
            if (!ReferenceEquals(state.Source, lv.ItemsSource))
                (state.Source, state.Offset, state.Cells) = (lv.ItemsSource, 0, new Dictionary<object, Cell>());
            var rows = Rows(lv);
            if (state.Offset >= rows.Count) state.Offset = Math.Max(0, (rows.Count - 1) / 10 * 10);
            var shown = new HashSet<object>();
            var lastGroup = -1;
            foreach (var (g, i, list) in rows.Skip(state.Offset).Take(10))
            {
                if (lv.IsGroupingEnabled && g != lastGroup)
                {
                    lastGroup = g;
                    var header = list.HeaderContent;
                    var title = header is TextCell htc ? htc.Text : header is ViewCell hvc ? string.Join(" | ", Collect(hvc.View)) : null;
                    var headerTap = (header as ViewCell)?.View?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (!string.IsNullOrEmpty(title) && headerTap != null) Act("-- " + title + " --", title, () => headerTap.SendTapped(((ViewCell)header).View));
                    else if (!string.IsNullOrEmpty(title)) Add("-- " + title + " --");
                }
                var item = list.ListProxy[i];
                var key = item ?? i;
                if (!state.Cells.TryGetValue(key, out var cell))
                    try { state.Cells[key] = cell = list[i]; }
                    catch (Exception e) { MainLoop.Report(e); Add("> (row failed: " + e.GetType().Name + ")"); continue; }
                // As the platform's adapter does when a row comes into view: the cell is bound to the row's item.
                if (item != null && !state.Shown.Contains(key) && !ReferenceEquals(cell.BindingContext, item)) cell.BindingContext = item;
                var (group, index) = (g, i);
                Row(cell, () =>
                {
                    if (lv.IsGroupingEnabled) controller.NotifyRowTapped(group, index, cell);
                    else controller.NotifyRowTapped(index, cell);
                });
                shown.Add(key);
                if (!state.Shown.Contains(key)) AfterPrint.Add(() => controller.SendCellAppearing(cell));
            }
            state.Shown = shown;
            if (rows.Count > 10)
                Add($"(rows {state.Offset + 1}-{Math.Min(rows.Count, state.Offset + 10)} of {rows.Count}" + (state.Offset + 10 < rows.Count ? ", scroll for more)" : ")"));
            Visit(controller.FooterElement);
        }

        static List<(int group, int index, ITemplatedItemsList<Cell> list)> Rows(ListView lv)
        {
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            var rows = new List<(int, int, ITemplatedItemsList<Cell>)>();
            for (int g = 0; g < (lv.IsGroupingEnabled ? items.Count : 1); g++)
            {
                var list = lv.IsGroupingEnabled ? items.GetGroup(g) : items;
                for (int i = 0; i < list.Count; i++) rows.Add((g, i, list));
            }
            return rows;
        }

        // A list seen for the first time: ListView.ScrollTo (sent once the platform is enabled) shows the item's rows.
        static ListState Hook(ListView lv)
        {
            var state = new ListState();
            lv.ScrollToRequested += (sender, e) =>
            {
                var index = Rows(lv).FindIndex(r => Equals(r.list.ListProxy[r.index], ((ITemplatedItemsListScrollToRequestedEventArgs)e).Item));
                if (index >= 0) state.Offset = index / 10 * 10;
                Screen.Invalidate();
            };
            lv.IsPlatformEnabled = true;
            return state;
        }

        // Pull to refresh is done at a list's top: the `refresh` command shows the list from its first row.
        public static void ScrollToTop(ListView lv) => lists.GetValue(lv, Hook).Offset = 0;

        // The `scroll` command: the next 10 rows of each list on the screen that has more.
        public static bool Scroll(IEnumerable<ListView> shown)
        {
            var moved = false;
            foreach (var lv in shown)
            {
                var state = lists.GetValue(lv, Hook);
                if (state.Offset + 10 < Rows(lv).Count) { state.Offset += 10; moved = true; }
            }
            return moved;
        }

        void Table(TableView tv)
        {
            var model = ((ITableViewController)tv).Model;
            for (int s = 0; s < model.GetSectionCount(); s++)
            {
                var title = model.GetSectionTitle(s);
                if (!string.IsNullOrEmpty(title)) Add("-- " + title + " --");
                for (int r = 0; r < model.GetRowCount(s); r++)
                {
                    var (section, row) = (s, r);
                    Row(model.GetCell(s, r), () => model.RowSelected(section, row));
                }
            }
        }
    }
}
