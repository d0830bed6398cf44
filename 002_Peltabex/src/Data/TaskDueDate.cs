/*
 * Represents a task due date as a relative time frame, a precise date, or both, and maps the time
 * frames to and from their API strings and display text. JSON is read into the struct's private
 * fields and written back by ToJsonData; the friendly strings prefer the precise date. Because it
 * is a struct, default(TaskDueDate) has neither part set and formats as None, unlike Default.
 */
using System;
using Newtonsoft.Json.Linq;
using Peltabex.Lib;

namespace Peltabex.Data
{
    /// This struct is overloaded with additional functionality to wrap
    /// representations of due dates.
    public struct TaskDueDate : IEquatable<TaskDueDate>, IEntity
    {
        // Default
        public static TaskDueDate Default = new TaskDueDate(TaskDueDateTimeFrame.Future);

        // Properties
        TaskDueDateTimeFrame? _timeFrame;
        public TaskDueDateTimeFrame? TimeFrame { get { return _timeFrame; } }

        DateTime? _preciseDate;
        public DateTime? PreciseDate { get { return _preciseDate; } }

        // Computed properties
        public bool HasTimeFrame { get { return TimeFrame != null; } }
        public bool HasPreciseDate { get { return _preciseDate != null; } }

        // Ctor
        public TaskDueDate(DateTime preciseDate)
            : this()
        {
            // Leaves the time frame null; the chained this() call assigns every field before the
            // struct constructor returns.
            _preciseDate = preciseDate;
        }

        public TaskDueDate(TaskDueDateTimeFrame timeFrame)
            : this()
        {
            _timeFrame = timeFrame;
        }

        // Data Wrapper
        public TaskDueDate(JObject data)
            : this()
        {
            JToken obj;
            if (data.TryGetValue("time_frame", out obj))
            {
                // An unknown time_frame string yields null from FromApiString, leaving no time
                // frame.
                _timeFrame = TakDueDateTimeFrameExtensions.FromApiString(obj.Value<string>());
            }
            // The at timestamp is read only when precise is true; when precise is false or
            // missing, any at value is ignored.
            if (data.TryGetValue("precise", out obj) && obj.Value<bool>())
            {
                if (data.TryGetValue("at", out obj))
                {
                    _preciseDate = DateTimeHelpers.FromUnixTimestamp(obj.Value<int>());
                }
            }
        }

        /// <summary>
        /// Writes at when a precise date is set and time_frame when a time frame is set, giving an
        /// empty object when neither is.
        /// </summary>
        public JObject ToJsonData(bool expanded = true)
        {
            var data = new JObject();

            if (HasPreciseDate)
            {
                data["at"] = DateTimeHelpers.ToUnixTimestamp(PreciseDate.Value);
            }
            if (HasTimeFrame)
            {
                data["time_frame"] = TimeFrame.Value.ToApiString();
            }

            return data;
        }

        public string ToJsonString()
        {
            return ToJsonData().ToString();
        }

        /// <summary>
        /// Converts the precise date to local time before formatting, then falls back to the time
        /// frame text, then to the word None.
        /// </summary>
        public string ToFriendlyString()
        {
            if (PreciseDate != null)
            {
                return PreciseDate.Value.ToLocalTime().ToFriendlyString();
            }
            if (TimeFrame != null)
            {
                return TimeFrame.Value.ToFriendlyString();
            }
            return "None";
        }

        /// <summary>
        /// Same fallback order as ToFriendlyString, but the precise date uses the more detailed
        /// formatter; time frames format the same way in both.
        /// </summary>
        public string ToPreciseFriendlyString()
        {
            if (PreciseDate != null)
            {
                return PreciseDate.Value.ToLocalTime().ToPreciseFriendlyString();
            }
            if (TimeFrame != null)
            {
                return TimeFrame.Value.ToFriendlyString();
            }
            return "None";
        }

        // IEquatable
        public bool Equals(TaskDueDate other)
        {
            // Two due dates are equal only when both the time frame and the precise date match,
            // with null matching null.
            return
                TimeFrame == other.TimeFrame &&
                _preciseDate.Equals(other._preciseDate);
        }

        public override bool Equals(object obj)
        {
            return obj is TaskDueDate && Equals((TaskDueDate)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from 899 and adds each part's hash, zero for a missing part, with the
                // time frame weighted by 31.
                return
                    899 +
                    (TimeFrame?.GetHashCode() ?? 0) * 31 +
                    (PreciseDate?.GetHashCode() ?? 0);
            }
        }
    }

    /// <summary>
    /// Translates time frames to and from their API strings; the string later maps to Future, and
    /// any value outside the six cases gives null.
    /// </summary>
    internal static class TakDueDateTimeFrameExtensions
    {
        public static TaskDueDateTimeFrame? FromApiString(string value)
        {
            switch (value)
            {
                case "overdue": return TaskDueDateTimeFrame.Overdue;
                case "today": return TaskDueDateTimeFrame.Today;
                case "tomorrow": return TaskDueDateTimeFrame.Tomorrow;
                case "this_week": return TaskDueDateTimeFrame.ThisWeek;
                case "next_week": return TaskDueDateTimeFrame.NextWeek;
                case "later": return TaskDueDateTimeFrame.Future;
            }
            return null;
        }

        public static string ToApiString(this TaskDueDateTimeFrame tf)
        {
            switch (tf)
            {
                case TaskDueDateTimeFrame.Overdue: return "overdue";
                case TaskDueDateTimeFrame.Today: return "today";
                case TaskDueDateTimeFrame.Tomorrow: return "tomorrow";
                case TaskDueDateTimeFrame.ThisWeek: return "this_week";
                case TaskDueDateTimeFrame.NextWeek: return "next_week";
                case TaskDueDateTimeFrame.Future: return "later";
            }
            return null;
        }

        /// <summary>
        /// Display text for each time frame; for example, Future shows as Later.
        /// </summary>
        public static string ToFriendlyString(this TaskDueDateTimeFrame tf)
        {
            switch (tf)
            {
                case TaskDueDateTimeFrame.Overdue: return "Overdue";
                case TaskDueDateTimeFrame.Today: return "Today";
                case TaskDueDateTimeFrame.Tomorrow: return "Tomorrow";
                case TaskDueDateTimeFrame.ThisWeek: return "This Week";
                case TaskDueDateTimeFrame.NextWeek: return "Next Week";
                case TaskDueDateTimeFrame.Future: return "Later";
            }
            return null;
        }
    }
}
