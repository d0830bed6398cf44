/*
 * Effect that, after every layout of its TextView, limits the visible lines to as many whole lines
 * as fit in the laid-out height and ends the cut text with an ellipsis. The handler is attached
 * only when a control exists, and it is removed again on detach.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Peltabex.Droid.Effects
{
    public class WrappedTailTruncation : PlatformEffect
    {
		public TextView Label
		{
			get { return Control as TextView; }
		}

		protected override void OnAttached()
		{
			if (Control != null)
			{
				Control.LayoutChange += Label_LayoutChange;
			}
		}

		protected override void OnDetached()
		{
			Control.LayoutChange -= Label_LayoutChange;
		}

		private void Label_LayoutChange(object sender, Android.Views.View.LayoutChangeEventArgs e)
		{
			var label = (TextView)sender;
			label.Ellipsize = TextUtils.TruncateAt.End;

			// Integer division: a height of 100 px with a 24 px line height gives 4 lines.
			label.SetMaxLines((e.Bottom - e.Top) / label.LineHeight);
		}
	}
}
