/*
 * Reads logs asynchronously as text, optionally through a formatter, or as a stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Peltabex.Services
{
	/// <summary>
	/// Log reader.
	/// </summary>
	public interface ILogReader
	{
		Task<string> GetLogs ();
		Task<string> GetLogs (Func<string, string> formatter);
		Task<Stream> ReadLogsAsync ();
	}
}
