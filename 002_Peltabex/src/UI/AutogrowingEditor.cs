/*
 * Makes an Editor re-measure on each text change so it can grow with its text.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class AutogrowingEditor : Editor
	{
		public AutogrowingEditor ()
		{
			TextChanged += (object sender, TextChangedEventArgs e) => {
				this.InvalidateMeasure();
			};
		}
	}
}
