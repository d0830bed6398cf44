/*
 * Routes to the Peltabex.MaxLinesEffect platform effect, carrying a MaxLines count.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class MaxLinesEffect : RoutingEffect
    {
		public int MaxLines {get;set;}

        public MaxLinesEffect() : base("Peltabex.MaxLinesEffect")
        {
        }
    }
}
