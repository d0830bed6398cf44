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
                // Sets only the variation bits, without TextClassText, so the keyboard type is
                // left to the device.
                textView.InputType = InputTypes.TextVariationPostalAddress;
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
