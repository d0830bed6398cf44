/*
 * Attaches the platform effect registered as Peltabex.UnderlinedText.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class UnderlinedTextEffect : RoutingEffect
    {
        public UnderlinedTextEffect() : base("Peltabex.UnderlinedText")
        {
        }
    }
}
