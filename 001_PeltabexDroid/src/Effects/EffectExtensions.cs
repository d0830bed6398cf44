using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Peltabex.Droid.Effects
{
    public static class EffectExtensions
    {
        /// <summary>
        /// The first effect of type T in the list, or null when there is none.
        /// </summary>
        public static T FirstOfType<T>(this IEnumerable<Effect> effects) where T : class
        {
            return effects.OfType<T>().FirstOrDefault();
        }
    }
}
