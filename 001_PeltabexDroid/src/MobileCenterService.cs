/*
 * Configures Mobile Center crash reporting in the constructor and then starts the service with
 * Analytics and Crashes, so the callbacks are in place before Start runs. The nested
 * AnalyticsProvider forwards app events to Analytics.
 */
using System.Collections.Generic;
using Microsoft.Azure.Mobile;
using Microsoft.Azure.Mobile.Crashes;
using Microsoft.Azure.Mobile.Analytics;
using Peltabex.Services;
using Peltabex.UI.Forms;
using System.Threading.Tasks;
using Serilog;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.Droid
{
    public class MobileCenterService
	{
		public MobileCenterService (ILogReader logReader)
		{
			// Each crash report gets one text attachment, log.txt, holding the log text; the async
			// read runs on the thread pool and is blocked on, because this callback returns its
			// attachments synchronously.
			Crashes.GetErrorAttachments = (ErrorReport report) => new[]
			{
				ErrorAttachmentLog.AttachmentWithText (Task.Run(async () => await logReader.GetLogs()).Result, "log.txt")
			};

			// Every report is processed and sent without asking the user first.
			Crashes.ShouldProcessErrorReport = report => true;

			Crashes.ShouldAwaitUserConfirmation = () => false;

			MobileCenter.Start ("MOBILE_CENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
		}

		public class AnalyticsProvider : IAnalyticsProvider
		{
			public void TrackEvent(string name, IDictionary<string, string> properties = null)
			{
				Analytics.TrackEvent(name, properties);
			}
		}
    }
}
