/*
 * Sets up Serilog: Init stores the log directory and installs a global logger that writes to daily
 * rolling files, and RegisterLogging adds a log reader and Serilog to Autofac. Init must run
 * first, because both the file path and the reader's directory come from LogDirectory.
 */
using System;
using System.IO;
using Autofac;
using AutofacSerilogIntegration;
using Peltabex.Services;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace Peltabex
{
    public static class Logging
    {
        private const string FileOutputTemplate =
            "[{Timestamp:HH:mm:ss} {Level:u3} {SourceContext}] {Message}{NewLine}{Exception}";

        private const string ConsoleOutputTemplate = "[{Level:u3} {SourceContext}] {Message}{NewLine}{Exception}";

        private const LogEventLevel Level = LogEventLevel.Debug;
        /// <summary>
        /// 1 MiB per file (1024 × 1024 bytes).
        /// </summary>
        private const long FileSizeLimit = 1048576;

        public static string LogDirectory { get; private set; }

        public static void Init(string logDirectory)
        {
            LogDirectory = logDirectory;
            Log.Logger = BuildLogger();
        }

        public static ILogger BuildLogger()
        {
            // File writes go through an async, buffered sink flushed every second, and at most two
            // files are kept.
            return new Serilog.LoggerConfiguration()
                .MinimumLevel.Is(Level)
                .WriteTo.Async(conf => conf.RollingFile(Path.Combine(LogDirectory, "log-{Date}.txt"), outputTemplate: FileOutputTemplate, fileSizeLimitBytes: FileSizeLimit, retainedFileCountLimit: 2, buffered: true, flushToDiskInterval: TimeSpan.FromSeconds(1)))
                .CreateLogger();
        }
        
        /// <summary>
        /// LogDirectory becomes the reader's logDirectory parameter, so it is null if Init has not
        /// run yet.
        /// </summary>
        public static void RegisterLogging(this Autofac.ContainerBuilder builder)
        {
            //
            // Log Reading
            //
            builder.RegisterType<LogReader>()
                .As<ILogReader>()
                .SingleInstance()
                .WithParameter("logDirectory", LogDirectory);
            
            //
            // Serilog to Autofac
            //
            builder.RegisterLogger();
        }
    }
}
