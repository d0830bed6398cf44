/*
 * Styles the hyperlink label for recording headers: light background, font size 14, word wrap over
 * three lines, and a minimum height of 36.
 */
using Xamarin.Forms;

namespace Peltabex.UI.Recordings
{
    public class RecordingHeaderLabel : HyperlinkLabel
    {
        public RecordingHeaderLabel() : base()
        {
            BackgroundColor = Colors.BackgroundLightColor;
            MinimumHeightRequest = 36;
            FontSize = 14;
            Lines = 3;
            LineBreakMode = LineBreakMode.WordWrap;
        }
    }
}
