/*
 * Lets shared views attach the platform effect registered as Peltabex.EditorWithoutUnderline.
 */
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public class EditorWithoutUnderlineEffect : RoutingEffect
    {
        public EditorWithoutUnderlineEffect() : base("Peltabex.EditorWithoutUnderline") { }
    }
}
