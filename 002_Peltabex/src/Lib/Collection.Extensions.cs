using System.Collections.Generic;
using System.Linq;

namespace Peltabex.Lib
{
  public static class CollectionExtensions
  {
    /// <summary>
    /// True for null or a sequence with no elements.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
  }
}
