/*
 * Android effect registered as "BorderlessButton": on attach it clears the native button's
 * StateListAnimator, which drops the state-driven animation such as the raised shadow on press,
 * and detaching leaves the button as it is.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Peltabex.Droid.Effects.BorderlessButtonEffect), "BorderlessButton")]

namespace Peltabex.Droid.Effects
{
    public class BorderlessButtonEffect : PlatformEffect
    {
        public Android.Widget.Button Button
        {
            get { return Control as Android.Widget.Button; }
        }

        protected override void OnAttached()
        {
            Button.StateListAnimator = null;
        }


        protected override void OnDetached()
        {
        }
    }
}
