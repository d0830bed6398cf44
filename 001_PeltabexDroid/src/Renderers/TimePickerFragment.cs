/*
 * Shows an Android time picker seeded from InitialDateTime's hour and minute. The task from
 * WaitForSelect completes with true and DateTimeSelected set when a time is chosen, or with false
 * when the dialog is cancelled. InitialDateTime must be set before the dialog is built.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms;
using TimePicker = Android.Widget.TimePicker;

namespace Peltabex.Droid.Renderers
{
    public class TimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        /// <summary>
        /// A TaskCompletionSource completes only once; a second SetResult throws.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        private DateTime _initialDateTime;
        private INavigation _navigation;
        public static readonly string TAG = "X:" + typeof(TimePickerFragment).Name.ToUpper();

        public DateTime DateTimeSelected { get; private set; }

        public DateTime InitialDateTime
        {
            set { _initialDateTime = value; }
        }

        public INavigation Navigation
        {
            set { _navigation = value; }
        }

        public Task<bool> WaitForSelect()
        {
            return _tcs.Task;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The final false selects the 12-hour clock with AM/PM.
            var timePickerDialog = new TimePickerDialog(Activity, this, _initialDateTime.Hour, _initialDateTime.Minute, false);
            return timePickerDialog;
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            _tcs.SetResult(false);
        }

        public void OnTimeSet(TimePicker view, int hour, int minute)
        {
            // Keeps the initial date and replaces only hour and minute, with seconds set to 0;
            // picking 14:05 yields that day at 14:05:00.
            DateTime time = new DateTime(_initialDateTime.Year, _initialDateTime.Month, _initialDateTime.Day, hour, minute, 0);
            DateTimeSelected = time;
            _tcs.SetResult(true);
        }
    }
}
