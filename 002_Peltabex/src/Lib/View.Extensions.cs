using Xamarin.Forms;

namespace Peltabex.Lib
{
  public static class ViewExtensions
  {
    /// <summary>
    /// Finds the nearest parent Page of the element, or null if there is none
    /// </summary>
    public static Page FindParentPage(this Element view)
    {
      // The element itself is never checked; only its ancestors are, so a Page asks for its own
      // parent page.
      for (Element parent = view.Parent; parent != null; parent = parent.Parent)
      {
        if (parent is Page)
          return (Page)parent;
      }
      return null;

    }

  }
}
