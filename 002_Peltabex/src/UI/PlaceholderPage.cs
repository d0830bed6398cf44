/*
 * An empty page with no content or behaviour of its own.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class PlaceholderPage : Page
    {
        public PlaceholderPage()
        {
        
        }
    }
}
