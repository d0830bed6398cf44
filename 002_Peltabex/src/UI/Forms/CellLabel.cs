/*
 * A label preset for cells: size 14 primary-coloured text, centred vertically, with the label
 * expanding to fill spare vertical space.
 */
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public class CellLabel : Label
    {
        public CellLabel()
        {
            FontSize = 14;
            TextColor = Colors.Primary;
            VerticalTextAlignment = TextAlignment.Center;
            VerticalOptions = LayoutOptions.CenterAndExpand;
        }
    }
}
