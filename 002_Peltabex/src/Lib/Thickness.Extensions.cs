using Xamarin.Forms;

namespace Peltabex.Lib
{
  public static class ThicknessExtensions
  {

    public static Thickness Clone(this Thickness val)
    {
      // Thickness is a struct, so plain assignment already copies it; this is the same value.
      return new Thickness(val.Left, val.Top, val.Right, val.Bottom);
    }

    /// <summary>
    /// Returns a new Thickness adjusted by the given amounts
    /// </summary>
    public static Thickness Adjust(this Thickness val, double left, double top, double right, double bottom)
    {
      // Amounts are added, so negative values shrink the sides.
      return new Thickness(val.Left + left, val.Top + top, val.Right + right, val.Bottom + bottom);
    }
  }
}
