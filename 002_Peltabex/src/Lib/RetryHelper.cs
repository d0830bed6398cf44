using System;
using System.Threading.Tasks;
using static Peltabex.Lib.ExceptionExtensions;

namespace Peltabex.Lib
{
  /// <summary>
  /// A convenience class for simplified retryhandling
  /// </summary>
  public static class RetryHelper
  {
    /// <summary>
    /// Attempts to execute a code lambda for a number of attempts due an excaption
    /// until either success (no exceptions) OR a final exception
    /// Example: RetryHelper.Retry(3, () => ThrowingFunction());
    /// </summary>
    public static void Retry(int attempts, Action fn)
    {
      // With attempts of zero or less the loop never runs, so fn is not called and nothing is
      // thrown.
      while (attempts > 0)
        try
        {
          fn();
          return;
        }
        catch (Exception ex)
        {
          ex.WriteToLog($"attempt #{attempts}");
          // The log counts down, so with 3 attempts the failures show as #3, #2 and #1 before the
          // last exception is rethrown.
          if (--attempts <= 0)
            throw;
        }
    }


    /// <summary>
    /// Attempts to execute a code lambda for a number of attempts due an excaption
    /// until either success (no exceptions) OR a final exception e.g,
    /// await RetryHelper.RetryAsync(3, () => ThrowingFunctionAsync());
    /// </summary>
    public static async Task RetryAsync(int attempts, Func<Task> fn)
    {
      while (attempts > 0)
        try
        {
          // The task is awaited inside the try, so asynchronous faults are retried as well as
          // synchronous throws.
          await fn();
          return;
        }
        catch (Exception ex)
        {
          ex.WriteToLog($"attempt #{attempts}");
          if (--attempts <= 0)
            throw;
        }
    }
  }
}
