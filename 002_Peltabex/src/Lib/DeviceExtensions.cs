using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Peltabex.Lib
{
  /// <summary>
  /// Awaitable forms of Device.BeginInvokeOnMainThread: the task completes when the action has run
  /// on the main thread (and, for Func&lt;Task&gt;, when its task has completed).
  /// </summary>
  public static class DeviceExtensions
  {
    public static Task BeginInvokeOnMainThreadAsync(Action action)
      => Device.InvokeOnMainThreadAsync(action);

    public static Task BeginInvokeOnMainThreadAsync(Func<Task> action)
      => Device.InvokeOnMainThreadAsync(action);
  }
}
