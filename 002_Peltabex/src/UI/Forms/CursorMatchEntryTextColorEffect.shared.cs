/*
 * Lets shared views attach the platform effect registered as Peltabex.CursorMatchEntryTextColor.
 */
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public class CursorMatchEntryTextColorEffect : RoutingEffect
    {
        public CursorMatchEntryTextColorEffect() : base("Peltabex.CursorMatchEntryTextColor") { }
    }
}
