/*
 * Draws a horizontal rule: a box one unit high in the light line colour.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class Line : BoxView
	{
		public Line()
		{
			this.Color = Colors.LineLight;
			this.HeightRequest = 1;
		}
	}
}
