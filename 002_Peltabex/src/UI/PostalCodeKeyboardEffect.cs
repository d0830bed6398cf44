/*
 * Attaches the platform effect registered as Peltabex.PostalCodeKeyboardEffect.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class PostalCodeKeyboardEffect : RoutingEffect
    {
        public PostalCodeKeyboardEffect() : base("Peltabex.PostalCodeKeyboardEffect")
        {
        }
    }
}
