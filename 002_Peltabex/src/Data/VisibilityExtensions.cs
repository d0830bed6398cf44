/*
 * Maps visibility between API strings, enum values and display labels.
 */
namespace Peltabex.Data
{
  public static class VisibilityExtensions
  {
    /// <summary>
    /// Not an extension; any other string, null included, gives Unknown.
    /// </summary>
    public static Visibility FromString(string value)
    {
      switch (value)
      {
        case "private": return Visibility.Private;
        case "everyone": return Visibility.Everyone;
        default: return Visibility.Unknown;
      }
    }

    /// <summary>
    /// Values other than Private and Everyone give null.
    /// </summary>
    public static string ToApiString(this Visibility v)
    {
      switch (v)
      {
        case Visibility.Private: return "private";
        case Visibility.Everyone: return "everyone";
        default: return null;
      }
    }

    public static string ToFriendlyString(this Visibility v)
    {
      switch (v)
      {
        case Visibility.Private: return "Just You";
        case Visibility.Everyone: return "Everyone";
      }
      // Any other value falls back to its enum name, e.g. "Unknown".
      return v.ToString();
    }
  }
}
