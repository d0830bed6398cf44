/*
 * Effect registered as "SignInField" that tints an EditText's background drawable, and so its
 * underline, with the dark-theme text colour lightened by 0.5 luminosity.
 */
using Peltabex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Peltabex.Droid.Effects.SignInFiedEffect), "SignInField")]

namespace Peltabex.Droid.Effects
{
    public class SignInFiedEffect : PlatformEffect
    {
        public Android.Widget.EditText EditText
        {
            get { return Control as Android.Widget.EditText; }
        }

        protected override void OnAttached()
        {
            var color = Colors.TextOnDark.AddLuminosity(0.5).ToAndroid();
            // Mutate gives this view its own drawable state, so the tint does not spread to other
            // fields sharing the drawable; SrcAtop paints the colour only where the drawable is
            // opaque.
            EditText.Background.Mutate().SetColorFilter(color, Android.Graphics.PorterDuff.Mode.SrcAtop);
        }


        protected override void OnDetached()
        {
        }
    }
}
