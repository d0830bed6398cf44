using System;

namespace Peltabex.Lib
{
  /// <summary>
  /// A wrapper class for handling exceptions and results from async routines
  /// </summary>
  public class TaskResult<TResult>
  {
    /// <summary>
    /// If an async routine throws this is set but not result check HasException
    /// </summary>
    public Exception Exception { get; private set; }
    /// <summary>
    /// If the async routine is successfully executed this is set but not the exception
    /// </summary>
    public TResult Result { get; private set; }
    /// <summary>
    /// the async routine has had an exception condition and Exception is set
    /// </summary>
    public bool HasException => Exception != null;
    /// <summary>
    /// The single-argument constructors set only one side, so HasException tells which one applies.
    /// </summary>
    public TaskResult(TResult result) => Result = result;
    public TaskResult(Exception ex) => Exception = ex;
    /// <summary>
    /// Both may be set here, for example a partial result together with the failure it hit.
    /// </summary>
    public TaskResult(TResult result, Exception ex)
    {
      Result = result;
      Exception = ex;
    }
  }
}
