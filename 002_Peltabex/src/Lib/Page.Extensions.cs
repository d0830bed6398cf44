using System.Linq;
using Xamarin.Forms;

namespace Peltabex.Lib
{
    /// <summary>
    /// Methods to make interogating pages in the Navigation State clearer
    /// </summary>
    public static class PageExtensions
  {
    public static bool IsTopOfNavigationStack(this Page page)
    {
      // An empty stack returns false rather than letting Last() throw.
      if (page.Navigation.NavigationStack.Count == 0) return false;
      var topOfStack = page.Navigation.NavigationStack.Last();
      // This is reference equality, so only this exact page instance counts as the top.
      return topOfStack == page;
    }

    public static bool IsTopOfModalStack(this Page page)
    {
      // The modal stack is separate from the navigation stack, so a page can top one and not the
      // other.
      if (page.Navigation.ModalStack.Count == 0) return false;
      var topOfstack = page.Navigation.ModalStack.Last();
      return page == topOfstack;
    }
  }

  /// <summary>
  /// Xamarin.Forms.AbsoluteLayout view list items are based on Xamarin.Forms.Rectangle.  This
  /// extension class simplies chaining layout calculations on a rectangle
  /// </summary>
  public static class RectangleExtensions
  {
    /// <summary>
    /// sets X in place and returns rect
    /// </summary>
    public static Rectangle WithX(this Rectangle rect, double x)
    {
      // Rectangle is a struct, so this changes a copy; the caller sees the change only through the
      // returned value.
      rect.X = x;
      return rect;
    }
    /// <summary>
    /// sets Y in place and returns rect
    /// </summary>
    public static Rectangle WithY(this Rectangle rect, double y)
    {
      rect.Y = y;
      return rect;
    }
    /// <summary>
    /// sets X and Y in place and returns rect
    /// </summary>
    public static Rectangle WithLocation(this Rectangle rect, double x, double y)
    {
      rect.X = x;
      rect.Y = y;
      return rect;
    }
    /// <summary>
    /// sets Location in place and returns rect
    /// </summary>
    public static Rectangle WithLocation(this Rectangle rect, Point point)
    {
      // This moves the rectangle and keeps its Size.
      rect.Location = point;
      return rect;
    }
    /// <summary>
    /// sets Height in place and returns rect
    /// </summary>
    public static Rectangle WithHeight(this Rectangle rect, double height)
    {
      rect.Height = height;
      return rect;
    }
    /// <summary>
    /// Sets Width in place and returns rect
    /// </summary>
    public static Rectangle WithWidth(this Rectangle rect, double width)
    {
      rect.Width = width;
      return rect;
    }
    /// <summary>
    /// Sets Size in place and returns rect
    /// </summary>
    public static Rectangle WithSize(this Rectangle rect, Size size)
    {
      // This resizes the rectangle and keeps its Location.
      rect.Size = size;
      return rect;
    }
  }
}
