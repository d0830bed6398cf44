/*
 * Effect registered as "FontAwesome" that gives any TextView-based control, such as a label,
 * button or entry, the FontAwesome typeface; other controls are left untouched.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Peltabex.Droid.Effects.FontAwesomeEffect), "FontAwesome")]

namespace Peltabex.Droid.Effects
{
    public class FontAwesomeEffect : PlatformEffect
    {
        /// <summary>
        /// Loaded once from the app's assets when the class is first used, then shared by every
        /// attached instance.
        /// </summary>
        static readonly Typeface typeFace = Typeface.CreateFromAsset(Forms.Context.Assets, "FontAwesome.ttf");

        protected override void OnAttached()
        {
            var textView = Control as TextView;
            if (textView != null)
            {
                textView.Typeface = typeFace;
            }
        }


        protected override void OnDetached()
        {
        }
    }
}
