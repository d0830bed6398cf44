// The app as the user launches it: `dotnet AndroidHost.dll --data DIR` (stubs/AndroidHost), driven by the screen's
// commands (README.md) on its stdin, its printed screens read from its stdout.
// Each screen ("--- screen ---" ... "--- end ---") and each other line (Toast:, Error:, Browser opens ...) is one entry.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Peltabex.Tests
{
    public sealed class Phone : IDisposable
    {
        public static readonly string HostDll = Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll");
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        readonly Process process;
        readonly ServerFixture server;
        readonly List<string> entries = new List<string>();
        readonly StringBuilder output = new StringBuilder(), screen = new StringBuilder();
        int sentAt;   // entries before the last command
        string lastCommand = "(launch)";

        /// <summary>The app's private folder; pass it again to launch the same phone after Quit (restart tests).</summary>
        public readonly string DataDir;

        /// <summary>Launches the app; <paramref name="server"/> (optional) adds its last lines to failure messages.</summary>
        public Phone(ServerFixture server = null, string dataDir = null)
        {
            this.server = server;
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("peltabex-phone-").FullName;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { HostDll, "--data", DataDir }) start.ArgumentList.Add(arg);
            process = Process.Start(start);
            process.StandardInput.AutoFlush = true;
            process.OutputDataReceived += (_, e) => Read(e.Data, false);
            process.ErrorDataReceived += (_, e) => Read(e.Data, true);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        void Read(string line, bool error)
        {
            if (line == null) return;
            lock (entries)
            {
                output.AppendLine(line);
                if (error) return;
                if (line == "--- screen ---") screen.Clear().Append(' ');
                else if (screen.Length == 0) entries.Add(line);
                else if (line != "--- end ---") screen.AppendLine(line);
                else { entries.Add(screen.ToString(1, screen.Length - 1)); screen.Clear(); }
                Monitor.PulseAll(entries);
            }
        }

        /// <summary>Everything the app printed so far (stderr too).</summary>
        public string Output { get { lock (entries) return output.ToString(); } }

        /// <summary>The last screen printed.</summary>
        public string Screen { get { lock (entries) return entries.LastOrDefault(e => e.EndsWith("\n")) ?? ""; } }

        /// <summary>Types one command line and waits (up to 10 s) for what it prints; fails if that is an "Error: ...".</summary>
        public void Send(string command)
        {
            lock (entries)
            {
                (sentAt, lastCommand) = (entries.Count, command);
                process.StandardInput.WriteLine(command);
                var end = DateTime.UtcNow.AddSeconds(10);
                while (entries.Count == sentAt && !process.HasExited && DateTime.UtcNow < end) Monitor.Wait(entries, 100);
                if (entries.Skip(sentAt).FirstOrDefault(e => e.StartsWith("Error: ")) is string error) throw Failure($"'{command}': {error}");
            }
        }

        public string WaitFor(string text, TimeSpan? timeout = null) => WaitFor(new Regex(Regex.Escape(text)), timeout);

        /// <summary>The latest screen (or other line) printed since the last command that matches; fails after the timeout.</summary>
        public string WaitFor(Regex pattern, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? Timeout);
            lock (entries)
                while (true)
                {
                    var found = entries.Skip(sentAt).LastOrDefault(pattern.IsMatch);
                    if (found != null) return found;
                    if (DateTime.UtcNow >= end) throw Failure($"Nothing printed since '{lastCommand}' matches {pattern}");
                    Monitor.Wait(entries, 100);
                }
        }

        /// <summary>The number of the first numbered line of the last screen that contains <paramref name="text"/>.</summary>
        public int Number(string text)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => Regex.IsMatch(l, @"^\s*#\d+ ") && l.Contains(text));
            return line != null ? int.Parse(Regex.Match(line, @"#(\d+)").Groups[1].Value) : throw Failure($"No numbered line with '{text}'");
        }

        public void Tap(string text) => Send("tap " + Number(text));

        /// <summary>Types into the entry whose line holds <paramref name="label"/> (its placeholder or text).</summary>
        public void Type(string label, string text) => Send($"type {Number(label)} {text}");

        /// <summary>Closes the app (`quit`) and waits for it to end.</summary>
        public void Quit()
        {
            if (!process.HasExited) process.StandardInput.WriteLine("quit");
            if (!process.WaitForExit(15000)) process.Kill(true);
            process.WaitForExit();
        }

        public void Dispose()
        {
            try { if (!process.HasExited) Quit(); }
            catch (Exception) { if (!process.HasExited) process.Kill(true); }
            process.Dispose();
        }

        Exception Failure(string what) => new Exception($"{what}.\nLast screen:\n{Screen}\nApp output (last 60 lines):\n" +
            string.Join("\n", Output.Split('\n').TakeLast(60)) + (server != null ? "\nServer (last 15 lines):\n" + server.Tail(15) : ""));
    }
}
