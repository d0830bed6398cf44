using System;

namespace Peltabex.Lib
{
  /// <summary>
  /// Unix timestamps (seconds since 1970-01-01 UTC) as the API sends them, and dates as the user
  /// reads them.
  /// </summary>
  public static class DateTimeHelpers
  {
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The instant as a UTC DateTime.
    /// </summary>
    public static DateTime FromUnixTimestamp(this int seconds)
      => Epoch.AddSeconds(seconds);

    /// <summary>
    /// Seconds since the epoch; a local or unspecified date counts as local time. Dates beyond the
    /// int range (e.g. DateTime.MinValue/MaxValue) give int.MinValue/int.MaxValue, so what is sent
    /// can always be read back as an int.
    /// </summary>
    public static int ToUnixTimestamp(this DateTime dateTime)
    {
      var seconds = Math.Floor((dateTime.ToUniversalTime() - Epoch).TotalSeconds);
      return seconds > int.MaxValue ? int.MaxValue : seconds < int.MinValue ? int.MinValue : (int)seconds;
    }

    /// <summary>
    /// Short form: the time today, "Yesterday", the day this year, or the full date.
    /// </summary>
    public static string ToFriendlyString(this DateTime dateTime)
    {
      var local = AsLocal(dateTime);
      var days = (DateTime.Now.Date - local.Date).TotalDays;
      if (days == 0) return local.ToString("h:mm tt");
      if (days == 1) return "Yesterday";
      return local.Year == DateTime.Now.Year ? local.ToString("MMM d") : local.ToString("MMM d, yyyy");
    }

    /// <summary>
    /// Day and time: "Today 3:05 PM", "Tomorrow 9:00 AM", "Yesterday …", else "Tue, Mar 5, 2024 3:05 PM".
    /// </summary>
    public static string ToPreciseFriendlyString(this DateTime dateTime)
    {
      var local = AsLocal(dateTime);
      var time = local.ToString("h:mm tt");
      switch ((local.Date - DateTime.Now.Date).TotalDays)
      {
        case 0: return "Today " + time;
        case 1: return "Tomorrow " + time;
        case -1: return "Yesterday " + time;
        default: return local.ToString("ddd, MMM d, yyyy ") + time;
      }
    }

    private static DateTime AsLocal(DateTime dateTime)
      => dateTime.Kind == DateTimeKind.Utc ? dateTime.ToLocalTime() : dateTime;
  }
}
