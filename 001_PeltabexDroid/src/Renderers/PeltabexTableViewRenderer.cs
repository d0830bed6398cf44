/*
 * Renders a PeltabexTableView through a custom model renderer that applies two flags to the native
 * ListView. DisableFooterLine sets the divider height to zero, turns off footer dividers and hides
 * the last child view of the final row. DisableSelectionStyle swaps the row selector for a
 * transparent drawable. The flags are read when the model renderer is built, and the last-row step
 * runs each time that row's view is fetched.
 */
using System.Reflection;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Peltabex.UI.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using ListView = Android.Widget.ListView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Peltabex.UI.Forms.PeltabexTableView), typeof(Peltabex.Droid.Renderers.PeltabexTableViewRenderer))]

namespace Peltabex.Droid.Renderers
{
    class PeltabexTableViewRenderer : TableViewRenderer
    {
        protected override TableViewModelRenderer GetModelRenderer(ListView listView, TableView view)
        {
            return new PeltabexTableViewModelRenderer(Context, listView, view);
        }

        class PeltabexTableViewModelRenderer : TableViewModelRenderer
        {
            static readonly MethodInfo CellForPosition = typeof(TableViewModelRenderer).GetMethod("GetCellForPosition", BindingFlags.NonPublic | BindingFlags.Instance,
                null, CallingConventions.Any, new[] { typeof(int), typeof(bool).MakeByRefType(), typeof(bool).MakeByRefType() }, null);
            readonly PeltabexTableView _tableView;
            readonly ListView _listView;

            /// <summary>
            /// Expects a PeltabexTableView; the flag checks below read _tableView without a null
            /// test.
            /// </summary>
            public PeltabexTableViewModelRenderer(Context context, ListView listView, TableView view) : base(context, listView, view)
            {
                _tableView = view as PeltabexTableView;
                _listView = listView;
                if (_tableView.DisableFooterLine) {
                    // A zero divider height removes the lines drawn between rows.
                    _listView.DividerHeight = 0;
                }

                if (_tableView.DisableSelectionStyle) {
                    // A transparent selector keeps rows from showing a highlight when pressed.
                    _listView.Selector = new ColorDrawable(Color.Transparent.ToAndroid());
                }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = base.GetView(position, convertView, parent);

                // Only the final position is changed; in a list of 5 rows that is position 4.
                if (_tableView != null && _tableView.DisableFooterLine && position == _listView.Count - 1) {
                    Android.Views.ViewGroup viewGroup = view as Android.Views.ViewGroup;
                    if (viewGroup != null) {
                        // The row's last child is hidden with Invisible rather than Gone, so it
                        // still keeps its space in the layout.
                        Android.Views.View chevron = viewGroup.GetChildAt(viewGroup.ChildCount - 1);
                        if (chevron != null) {
                            chevron.Visibility = ViewStates.Invisible;
                        }
                    }

                    _listView.SetFooterDividersEnabled(false);
                }

                return view;
            }
        }
    }
}
