// Stand-in for Microsoft.Azure.Mobile (Mobile Center SDK: analytics and crash reports): nothing is sent
// anywhere; what the app gives it is written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace Microsoft.Azure.Mobile
{
    public static class MobileCenter
    {
        /// <summary>
        /// appSecret is ignored here; the real SDK uses it to identify the app.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Log.ForContext(typeof(MobileCenter)).Information("MobileCenter started with {Services}", services.Select(s => s.Name).ToArray());
        }
    }
}

namespace Microsoft.Azure.Mobile.Crashes
{
    public class ErrorReport { }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
            => new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);
    public delegate bool ShouldProcessErrorReportCallback(ErrorReport report);
    public delegate bool ShouldAwaitUserConfirmationCallback();

    /// <summary>
    /// The callbacks are only stored; unlike the real Crashes service, nothing here ever calls
    /// them.
    /// </summary>
    public static class Crashes
    {
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }
        public static ShouldProcessErrorReportCallback ShouldProcessErrorReport { get; set; }
        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }
    }
}

namespace Microsoft.Azure.Mobile.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Log.ForContext(typeof(Analytics)).Information("Analytics event {Name} {@Properties}", name, properties);
        }
    }
}
