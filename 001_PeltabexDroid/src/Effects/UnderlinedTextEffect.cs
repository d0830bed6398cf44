/*
 * Effect registered as "UnderlinedText" that toggles the underline paint flag on a label's native
 * TextView. The flag is set on attach, cleared on detach, and set again whenever the label's Text
 * or FormattedText changes, because new text can arrive after the effect is attached. All three
 * paths go through SetUnderline.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Peltabex.Droid.Effects.UnderlinedTextEffect), "UnderlinedText")]

namespace Peltabex.Droid.Effects
{
    public class UnderlinedTextEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            SetUnderline(true);
        }

        protected override void OnDetached()
        {
            SetUnderline(false);
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            if (args.PropertyName == Label.TextProperty.PropertyName ||
                args.PropertyName == Label.FormattedTextProperty.PropertyName)
            {
                // this is needed when the parent get text with delay
                SetUnderline(true);
            }
        }

        /// <summary>
        /// The |= and &amp;= ~ forms change only the UnderlineText bit and keep every other paint
        /// flag. If the control is not a TextView, the cast throws; the exception is caught and
        /// only produces a console line.
        /// </summary>
        void SetUnderline(bool underlined)
        {
            try
            {
                var label = (Android.Widget.TextView)Control;

                if (underlined)
                { 
                        // set
                        label.PaintFlags |= Android.Graphics.PaintFlags.UnderlineText;
                }
                else
                { 
                        // remove
                        label.PaintFlags &= ~Android.Graphics.PaintFlags.UnderlineText;

                }


            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot underline Label. Error: {0}", ex.Message);
            }
        }
    }
}
