/*
 * Replaces the TableView renderer on Android so that, in Settings and Form tables, rows flagged by
 * the base class whose cell has no text are hidden along with their child views. It supplies its
 * own model renderer, which calls the base class's non-public GetCellForPosition through
 * reflection to learn about each row.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Views;
using Android.Widget;
using Peltabex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TableView), typeof(SettingsTableViewRenderer))]

namespace Peltabex.Droid.Renderers
{
	internal class SettingsTableViewRenderer : TableViewRenderer
	{
	    protected override TableViewModelRenderer GetModelRenderer(Android.Widget.ListView listView, TableView view)
	    {
	        return new SettingsTableViewModelRenderer(Context, listView, view);
	    }

	    private class SettingsTableViewModelRenderer : TableViewModelRenderer
		{
			/// <summary>
			/// Looked up once by name and by signature: an int followed by two by-ref bools.
			/// </summary>
			private static readonly MethodInfo CellForPosition =
				typeof (TableViewModelRenderer).GetMethod("GetCellForPosition",
				                                          BindingFlags.NonPublic | BindingFlags.Instance, null,
				                                          CallingConventions.Any, new[] {typeof (int), typeof (bool).MakeByRefType(), typeof (bool).MakeByRefType()}, null);

			private readonly TableView _tableView;
			private readonly Android.Widget.ListView _listView;

		    public SettingsTableViewModelRenderer(Context context, Android.Widget.ListView listView, TableView view)
		        : base(context, listView, view)
		    {
		        _tableView = view;
		        _listView = listView;
		    }

		    public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
			{
				var header = base.GetView(position, convertView, parent);

				if (_tableView.Intent == TableIntent.Settings || _tableView.Intent == TableIntent.Form)
				{
					// Invoke writes the out values back into args, so after the call args[1] holds
					// the first flag.
					var args = new object[]{position, false, false};
					var cell = CellForPosition.Invoke(this, args) as Cell;
					// True when that flag is set and the cell is not a TextCell or has null or
					// empty text. Such rows become Gone and all others Visible, so a reused view
					// is shown again.
					bool headerHasText = (bool)args[1] && string.IsNullOrEmpty((cell as TextCell)?.Text);

					ViewStates visibility = headerHasText ? ViewStates.Gone : ViewStates.Visible;

					header.Visibility = visibility;
					if (header is ViewGroup)
					{
						var childViews = Enumerable.Range(0, ((ViewGroup)header).ChildCount).Select(((ViewGroup)header).GetChildAt);
						foreach (Android.Views.View v in childViews)
						{
							v.Visibility = visibility;
						}
					}
				}

				// Every row, whatever the table's intent, sets the list's divider height to 1.
				_listView.DividerHeight = 1;
				return header;
			}
		}
	}
}
