/*
 * Floating action button with the ic_new icon, laid out for a FrameLayout parent at the
 * bottom-right corner.
 */
using Android.Content;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

namespace Peltabex.Droid.Views
{
    public class FloatingNewButton : FloatingActionButton
    {
        public FloatingNewButton(Context context)
            : base(context)
        {
            // LayoutParams margins are raw pixels, so 46 is not scaled for screen density.
            this.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Gravity = GravityFlags.Bottom | GravityFlags.Right,
                RightMargin = 46,
                BottomMargin = 46,
            };
            SetImageResource(Resource.Drawable.ic_new);
        }
    }
}
