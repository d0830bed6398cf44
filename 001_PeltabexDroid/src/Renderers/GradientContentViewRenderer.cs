/*
 * Paints a GradientContentView's background as a two-color linear gradient. When an element is
 * attached, a new GradientDrawable is built from StartColor, EndColor and Orientation and set as
 * the view's background. Later property changes update that same drawable and redraw it, and
 * changes that arrive before any drawable exists are ignored.
 */
using System.ComponentModel;
using Android.Graphics.Drawables;
using Android.Views;
using Peltabex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Peltabex.UI.GradientContentView), typeof(Peltabex.Droid.Renderers.GradientContentViewRenderer))]

namespace Peltabex.Droid.Renderers
{
    class GradientContentViewRenderer : ViewRenderer<GradientContentView, Android.Views.View>
    {
        private GradientDrawable _gradientDrawable;
        private GradientContentView GradientContentView => Element;
        protected override void OnElementChanged(ElementChangedEventArgs<GradientContentView> e)
        {
            base.OnElementChanged(e);

            // With no element there are no colors to read, so no drawable is made.
            if (GradientContentView is null) {
                return;
            }

            SetupDrawable();
        }

        private void SetupDrawable()
        {
            // Each attach builds a fresh drawable, replacing any drawable from a previous element.
            _gradientDrawable = new GradientDrawable();

            UpdateGradientColors();
            UpdateGradientOrientation();

            Background = _gradientDrawable;

            Invalidate();
        }

        private void UpdateGradientColors()
        {
            if (_gradientDrawable is null) {
                return;
            }

            // The start color is listed first, so it sits at the top or left end of the gradient.
            _gradientDrawable.SetColors(new int[] { GradientContentView.StartColor.ToAndroid(), GradientContentView.EndColor.ToAndroid() });
        }

        private void UpdateGradientOrientation()
        {
            // A vertical gradient runs from top to bottom, a horizontal one from left to right.
            _gradientDrawable.SetOrientation(GradientContentView.Orientation == GradientOrientation.Horizontal
                ? GradientDrawable.Orientation.LeftRight : GradientDrawable.Orientation.TopBottom);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (_gradientDrawable is null || GradientContentView is null) {
                return;
            }

            if (e.PropertyName == GradientContentView.StartColorProperty.PropertyName ||
                e.PropertyName == GradientContentView.EndColorProperty.PropertyName) {
                UpdateGradientColors();
                Invalidate();
            }

            // The redraw for an orientation change comes from the size check below, which also
            // matches OrientationProperty.
            if (e.PropertyName == GradientContentView.OrientationProperty.PropertyName) {
                UpdateGradientOrientation();
            }

            // A width or height change also triggers a redraw of the background.
            if (e.PropertyName == Xamarin.Forms.VisualElement.WidthProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.VisualElement.HeightProperty.PropertyName ||
                e.PropertyName == GradientContentView.OrientationProperty.PropertyName) {
                Invalidate();
            }
        }
    }
}
