/*
 * Logs the device's current time zone name, UTC offset and daylight-saving flag when created and
 * again on every SignificantTimeChangeMessage. It keeps no state.
 */
using System;
using TinyMessenger;
using Serilog;
using Peltabex.Lib;

namespace Peltabex.Services
{
    public class TimeService
    {
        ILogger Logger { get; } = Log.ForContext<TimeService>();

        public TimeService(ITinyMessengerHub messageBus)
        {
            ConfigureForDeviceTime();

            // Monitor for system clock changes
            messageBus.Subscribe<SignificantTimeChangeMessage>(obj =>
            {
                Logger.Information("Significant time change");
                ConfigureForDeviceTime();
            });
        }

        private void ConfigureForDeviceTime()
        {
            var tz = TimeZoneInfo.Local;
            var now = DateTime.Now;
            // Daylight saving is checked for the current instant, so the daylight name is logged
            // only while it is in effect.
            var isOffset = tz.IsDaylightSavingTime(now);
            var name = isOffset ? tz.DaylightName : tz.StandardName;

            Logger.Information("Current Timezone: {Name} {Offset} IsDST:{IsDST}", name, tz.GetUtcOffset(now), isOffset);
        }
    }
}
