using System;
using Serilog;

namespace Peltabex.Lib
{
  public static class ExceptionExtensions
  {
    /// <summary>
    /// Logs the exception with a description of what was being attempted, at the Warning level.
    /// </summary>
    public static void WriteToLog(this Exception ex, string description)
    {
      Log.Warning(ex, "Exception during {Description}", description);
    }
  }
}
