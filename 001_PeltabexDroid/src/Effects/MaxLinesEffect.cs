/*
 * Effect registered as "MaxLinesEffect" that reads MaxLines from the first
 * Peltabex.UI.MaxLinesEffect in the element's effect list and applies it to the native TextView
 * once, on attach. Later changes to that value are not picked up.
 */
using Android.Widget;
using Peltabex.Lib;
using Peltabex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Peltabex.Droid.Effects.MaxLinesEffect), "MaxLinesEffect")]

namespace Peltabex.Droid.Effects
{
    public class MaxLinesEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var effect = Element.Effects.FirstOfType<Peltabex.UI.MaxLinesEffect>();
            if (effect == null)
                return;

            var textView = Control as TextView;
            if (textView != null)
            {
                // Zero or a negative value means no limit, given to Android as 99999 lines.
                if (effect.MaxLines <= 0)
                {
                    textView.SetMaxLines(99999);
                    return;
                }
                if (effect.MaxLines == 1)
                {
                    textView.SetSingleLine(true);
                    textView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                    return;
                }
                // For example, MaxLines 3 allows three lines and ends any overflowing text with an
                // ellipsis.
                if (effect.MaxLines > 1)
                {
                    textView.SetMaxLines(effect.MaxLines);
                    textView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                    return;
                }
            }
        }

        protected override void OnDetached() { }
    }
}
