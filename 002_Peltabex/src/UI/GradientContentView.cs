/*
 * A ContentView that stores three bindable gradient settings: orientation, start color and end
 * color. They default to a vertical white-to-black gradient, and the class itself draws nothing.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class GradientContentView : ContentView
	{
        /// <summary>
        /// All three bind one way: a bound source updates the view, but values set on the view are
        /// not pushed back.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(GradientOrientation), typeof(GradientContentView), GradientOrientation.Vertical, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientContentView), Color.White, defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientContentView), Color.Black, defaultBindingMode: BindingMode.OneWay);

        public GradientOrientation Orientation
        {
            set { SetValue(OrientationProperty, value); }
            get { return (GradientOrientation)GetValue(OrientationProperty); }
        }

        public Color StartColor {
            set { SetValue(StartColorProperty, value); }
            get { return (Color)GetValue(StartColorProperty); }
        }

        public Color EndColor {
            set { SetValue(EndColorProperty, value); }
            get { return (Color)GetValue(EndColorProperty); }
        }
    }
}
