/*
 * Effect registered as "PostalCodeKeyboardEffect" that changes a TextView-based control's input
 * type on attach so the soft keyboard suited to postal addresses is shown; other controls, and
 * detaching, change nothing.
 */
using Android.Text;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Peltabex.Droid.Effects.PostalCodeKeyboardEffect), "PostalCodeKeyboardEffect")]

namespace Peltabex.Droid.Effects
{
    public class PostalCodeKeyboardEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var textView = Control as TextView;
            if (textView != null)
            {
                // The text class with the postal address variation gives the postal address
                // keyboard.
                textView.InputType = InputTypes.ClassText | InputTypes.TextVariationPostalAddress;
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
