using Serilog;
using System;
using System.Runtime.CompilerServices;

namespace Peltabex.Lib
{
    /// <summary>
    /// be careful using sensitive data e.g. access tokens in debug messages
    /// we don't have a cross platform settings framework at the moment e.g.
    ///  .NET standard (aka Shared) projects are unable to declare a referece to
    /// preference libraries so we don't have  a "safe" logging level.
    /// </summary>
    public static class LogExtensions
    {
        public static void Banner(this ILogger logger, string eventName)
        {
            // DateTime.Now is wrapped so the zzz specifier prints the local UTC offset next to the
            // event name.
            logger.Information("**** {Event:l} {Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} *************************", eventName, new DateTimeOffset(DateTime.Now));
        }
        public static void Trace(this ILogger logger, [CallerMemberName] string methodName = "")
        {
            // methodName is filled in by the compiler with the caller's name; pass nothing for it.
            logger.Debug("Invoked {MethodName:l}", methodName);
        }
        /// <summary>
        /// Logs execution at method and a description at the DEBUG level
        /// </summary>
        public static void Trace(this ILogger logger, string message, [CallerMemberName] string methodName = "")
        {
            // The :l format writes the method name as a literal, so Serilog does not quote it in
            // the output.
            logger.Debug("Invoked {MethodName:l} {TraceMessage}", methodName, message);
        }

        /// <summary>
        /// Logs  execution trace including calling file information at the DEBUG level
        /// </summary>
        public static void TraceExtended(
            this ILogger logger,
           [CallerMemberName] string methodName = "",
           [CallerFilePath] string filePath = "",
           [CallerLineNumber] int lineNumber = 0)
        {
          // CallerFilePath gives the full build-machine path of the calling file, so the log line
          // can be long.
          logger.Debug("Invoked {MethodName:l} from {File:l}#{Line:l}", methodName, filePath, lineNumber);
        }


        /// <summary>
        /// Logs unexpected exception at the Error level
        /// </summary>
        public static void TraceException(
          this ILogger logger,
          Exception ex,
          string description = "", // description of the attempt
          [CallerMemberName] string methodName = "",
          [CallerFilePath] string filePath = "",
          [CallerLineNumber] int lineNumber = 0)
        {
            // Only an explicit null drops the Description slot; the default empty string still
            // takes the Description template.
            if (description != null)
            {
                logger.Error(ex, "Exception at {MethodName:l} {Description} {File:l}#{Line}", methodName, description, filePath, lineNumber);
            }
            else
            {
                logger.Error(ex, "Exception at {MethodName:l} {File:l}#{Line}", methodName, filePath, lineNumber);
            }
        }

        /// <summary>
        /// Logs at the logger.Fatal level
        /// </summary>
        public static void TraceFatalException(
          this ILogger logger,
          Exception ex,
          string description = "", // description of the attempt
          [CallerMemberName] string methodName = "",
          [CallerFilePath] string filePath = "",
          [CallerLineNumber] int lineNumber = 0)
        {
            if (description != null)
            {
                // Same template as TraceException, except it logs at Fatal and prefixes "Fatal".
                logger.Fatal(ex, "Fatal Exception at {MethodName:l} {Description} {File:l}#{Line}", methodName, description, filePath, lineNumber);
            }
            else
            {
                logger.Fatal(ex, "Fatal Exception at {MethodName:l} {File:l}#{Line}", methodName, filePath, lineNumber);
            }
        }


    }
}
