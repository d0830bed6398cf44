/*
 * Copies each TextCell's AutomationId into the native Android view's ContentDescription, so UI
 * tests and accessibility tools can find Forms text cells by that id.
 */
using Android.Content;
using Android.Views;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TextCell), typeof(Peltabex.Droid.Renderers.AutomationTextCellRenderer))]

namespace Peltabex.Droid.Renderers
{
    public class AutomationTextCellRenderer : Xamarin.Forms.Platform.Android.TextCellRenderer
    {
        protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context)
        {
            View view = base.GetCellCore(item, convertView, parent, context);

            view.ContentDescription = Cell.AutomationId;
            return view;
        }
    }
}
