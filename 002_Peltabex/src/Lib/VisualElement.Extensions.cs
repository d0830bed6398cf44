using Xamarin.Forms;

namespace Peltabex.Lib
{
  // http://stackoverflow.com/questions/38933423/visualelement-focus-throw-exception-only-in-some-device-xamarin-forms-ios-andr
  public static class VisualElementExtensions
  {
    /// <summary>
    /// fixes a bug where calling Focus() directly causes exceptions on some devices
    /// @see http://stackoverflow.com/questions/38933423/visualelement-focus-throw-exception-only-in-some-device-xamarin-forms-ios-andr
    /// </summary>
    public static void FocusOnMainThread(this VisualElement editor)
    { Device.BeginInvokeOnMainThread(() => editor.Focus()); }

    /// <summary>
    /// fixes a bug where calling Unfocus() directly causes exceptions on some devices
    /// @see http://stackoverflow.com/questions/38933423/visualelement-focus-throw-exception-only-in-some-device-xamarin-forms-ios-andr
    /// </summary>
    public static void UnfocusOnMainThread(this VisualElement editor)
    { Device.BeginInvokeOnMainThread(() => editor.Unfocus()); }

  }
}
