/*
 * Attaches the platform effect registered as Peltabex.HideKeyboardToolbar.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class HideKeyboardToolbarEffect : RoutingEffect
    {
        public HideKeyboardToolbarEffect() : base("Peltabex.HideKeyboardToolbar")
        {
        }
    }
}
