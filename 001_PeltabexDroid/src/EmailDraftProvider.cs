/*
 * Writes the supplied log text gzip-compressed to a timestamp-named file in the external cache
 * directory, then starts EmailActivity with that path, the recipients, subject and body as extras.
 * The returned task is already completed with true once the activity is launched, not when mail is
 * sent. Init must run first.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Peltabex.Lib;

namespace Peltabex.Droid
{
	public class EmailDraftProvider : IEmailDraftProvider
	{
		static MainActivity _mainActivity;
		public static void Init(MainActivity mainActivity)
		{
			_mainActivity = mainActivity;
		}

		public Task<bool> DraftMessage(EmailDraftArgs args)
		{
			var tcs = new TaskCompletionSource<bool>();
			var context = Android.App.Application.Context;

			var cachePath = context.ExternalCacheDir.Path;
			var logFile = $"{cachePath}/{DateTime.Now.ToFileTime()}-log.gz";

			// Build the file we're going to send.
			var file = File.Open(logFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
			var inBytes = System.Text.Encoding.UTF8.GetBytes(args.Logs);
			using (MemoryStream ms = new MemoryStream(inBytes))
			using (MemoryStream outFile = new MemoryStream())
			using (var gzip = new GZipStream(file, CompressionMode.Compress))
			{
				// Disposing the gzip stream also closes the file stream, so the compressed data is
				// fully written before the path is handed on.
				ms.CopyTo(gzip);
			}

			var intent = new Intent(context, typeof(EmailActivity));
			var opts = new Bundle();
			opts.PutString("logfile", logFile);
			opts.PutStringArray("recipients", args.Recipients);
			opts.PutString("subject", args.Subject);
			opts.PutString("body", args.Body);
			intent.PutExtras(opts);

			_mainActivity.StartActivity(intent);

			tcs.SetResult(true);
			return tcs.Task;
		}
	}
}
