/*
 * Builds a short debug label for a web view source that names its kind and shows its HTML or URL.
 */
using Xamarin.Forms;

namespace Peltabex.Lib
{
  public static class WebViewSourceExtensions
  {
    public static string DebugDescription(this WebViewSource wvs)
    {
      if (wvs is HtmlWebViewSource html)
        return "HtmlWebViewSource(" + html.Html.TrimAndReduce().Truncate(100, "") + ")";
      if (wvs is UrlWebViewSource url)
        return "UrlWebViewSource(" + url.Url + ")";
      // Other source types get null.
      return null;
    }

  }
}
