/*
 * Android effect registered as "EditorWithoutUnderline": on attach it sets the EditText's
 * background drawable, which draws the underline, to null, and detaching does not restore it.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Peltabex.Droid.Effects.EditorWithoutUnderline), "EditorWithoutUnderline")]

namespace Peltabex.Droid.Effects
{
    public class EditorWithoutUnderline: PlatformEffect
    {
		public EditText EditText
		{
			get { return Control as EditText; }
		}

		protected override void OnAttached()
		{
            EditText.Background = null;
		}

		protected override void OnDetached()
		{
		}
	}
}
