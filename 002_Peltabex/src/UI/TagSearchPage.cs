/*
 * An empty content page with no content or behaviour of its own.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class TagSearchPage : ContentPage
    {
        public TagSearchPage()
        {
        }
    }
}
