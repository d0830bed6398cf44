/*
 * Makes an Entry ask for a new layout size after each text change.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	class AutoSizingEntry : Entry
	{
		public AutoSizingEntry()
		{
			TextChanged += (object sender, TextChangedEventArgs e) => {
				this.InvalidateMeasure();
			};
		}
	}
}
