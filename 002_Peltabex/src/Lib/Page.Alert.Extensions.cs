using System;
using System.Threading.Tasks;
using Peltabex.Api;
using Xamarin.Forms;

namespace Peltabex.Lib
{
  public static class PageAlertExtensions
  {
    /// <summary>
    /// An ApiException shows its reason's friendly title and text; any other exception shows the
    /// given title and its message.
    /// </summary>
    public static Task DisplayExceptionAlert(this Page page, Exception ex, string title = "An error occured")
    {
      if (ex is ApiException apiException)
        return page.DisplayAlert(apiException.Reason.FriendlyTitle(title), apiException.FriendlyMessage, "OK");
      return page.DisplayAlert(title, ex.Message, "OK");
    }

    public static Task DisplayErrorAlert(this Page page, string message, string title)
      => page.DisplayAlert(title, message, "OK");
  }
}
