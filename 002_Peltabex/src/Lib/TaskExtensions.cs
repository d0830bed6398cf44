using System.Threading.Tasks;

namespace Peltabex.Lib
{
  public static class TaskExtensions
  {
    /// <summary>
    /// This was added for PCL compatability.
    /// Task.CompletedTask is not available in netstandard 1.0, we need to stop using PCL shared
    /// code when possible and move to standard (so devs can interop with Xamarin.Forms)
    /// </summary>
    [System.Obsolete("This was added for PCL compatability, remove when our shared core is on netstandard")]
    public static readonly Task CompletedTask = Task.FromResult(false);
    }
}
