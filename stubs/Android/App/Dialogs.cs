// Stand-in for android.app's dialogs: Dialog, DialogFragment (shows the dialog it creates) and the date and
// time pickers, which ask the user through AndroidStandIn.Screen.ShowPicker (answered by `pick`).
using System;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal Action Cancelled;
        /// <summary>
        /// Does nothing here. Android's Dialog.show() puts the dialog on screen.
        /// </summary>
        public virtual void Show() { }
        public void Cancel() => Cancelled?.Invoke();
    }

    public class AlertDialog : Dialog { }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Activity;
        internal FragmentManager(Activity activity) { Activity = activity; }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog();
        public virtual void OnCancel(IDialogInterface dialog) { }

        /// <summary>
        /// Creates and shows the dialog at once, passes a null bundle and ignores the tag. Android
        /// commits a fragment transaction and shows the dialog later.
        /// </summary>
        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            var dialog = OnCreateDialog(null);
            dialog.Cancelled = () => OnCancel(dialog);
            dialog.Show();
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener listener;
        readonly DateTime initial;

        // monthOfYear counts from 0, as on Android.
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth)
        {
            this.listener = listener;
            initial = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        /// <summary>
        /// The listener gets null for the view. Android passes the DatePicker that was used.
        /// </summary>
        public override void Show() =>
            AndroidStandIn.Screen.ShowPicker("date", initial, picked => listener?.OnDateSet(null, picked.Year, picked.Month - 1, picked.Day), Cancel);

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly IOnTimeSetListener listener;
        readonly DateTime initial;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
        {
            this.listener = listener;
            initial = DateTime.Today.AddHours(hourOfDay).AddMinutes(minute);
        }

        public override void Show() =>
            AndroidStandIn.Screen.ShowPicker("time", initial, picked => listener?.OnTimeSet(null, picked.Hour, picked.Minute), Cancel);

        public interface IOnTimeSetListener
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }
}
