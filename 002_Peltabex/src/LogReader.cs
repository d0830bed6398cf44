using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Peltabex.Services;

namespace Peltabex
{
    class LogReader : ILogReader
    {
        public string LogDirectory { get; }

        /// <summary>
        /// Only files named like log-*.txt in the directory are read, in the order the file system
        /// returns them.
        /// </summary>
        public string[] LogFiles => Directory.GetFiles(LogDirectory, "log-*.txt");

        public LogReader(string logDirectory)
        {
            LogDirectory = logDirectory;
        }

        public Task<string> GetLogs()
        {
            return GetLogs(s => s);
        }

        /// <summary>
        /// The formatter runs once per line, and every line ends with the platform newline.
        /// </summary>
        public async Task<string> GetLogs(Func<string, string> formatter)
        {
            var sb = new StringBuilder();

            using (var reader = new StreamReader(await ReadLogsAsync()))
            {
                while (!reader.EndOfStream)
                {
                    sb.AppendLine(formatter(reader.ReadLine()));
                }
            }

            return sb.ToString();
        }

        public async Task<Stream> ReadLogsAsync()
        {
            // Create a memory stream to add all the logs consolidated
            var ms = new MemoryStream();

            foreach (var logFile in LogFiles)
            {
                // Open the log file with the right permissions while still allowing it to be written to
                using (var fs = File.Open(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Copy the opened file to the stream.
                    await fs.CopyToAsync(ms).ConfigureAwait(false);
                }
            }

            // Rewinds the stream so the caller reads from the start rather than from the end of
            // the copied data.
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }
    }
}
