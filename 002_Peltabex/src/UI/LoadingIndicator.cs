/*
 * An activity indicator that spins from creation. Two helpers place a new one at the centre:
 * either wrapped in a centred stack, or with proportional position 0.5, 0.5 and automatic size
 * inside an AbsoluteLayout.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class LoadingIndicator : ActivityIndicator
	{
		public LoadingIndicator()
			: base()
		{
			this.IsRunning = true;
		}

		public static View CenteredInView()
		{
			var stack = new StackLayout {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			stack.Children.Add(new LoadingIndicator());
			return stack;
		}

		public static LoadingIndicator CenteredInAbsoluteLayout()
		{
			var indicator = new LoadingIndicator();
			AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.PositionProportional);
			return indicator;
		}
	}
}
