/*
 * Shows an Android date picker dialog seeded from InitialDateTime and reports the outcome through
 * the task returned by WaitForSelect. The task completes with true and DateSelected set when a
 * date is chosen, or false when the dialog is cancelled. InitialDateTime must be set before the
 * dialog is created, and its hour and minute carry into DateSelected.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms;
using DatePicker = Android.Widget.DatePicker;

namespace Peltabex.Droid.Renderers
{
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// A TaskCompletionSource completes only once; a second SetResult throws.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        private DateTime _initialDateTime;
        private INavigation _navigation;
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        public DateTime DateSelected { get; private set; }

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
            // Android months run 0 to 11, so March (Month 3) is passed as 2.
            var datePickerDialog = new DatePickerDialog(Activity, this, _initialDateTime.Year, _initialDateTime.Month - 1, _initialDateTime.Day);
            return datePickerDialog;
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            _tcs.SetResult(false);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Adds one back to Android's zero-based month and resets seconds to 0.
            var time = new DateTime(year, monthOfYear + 1, dayOfMonth, _initialDateTime.Hour, _initialDateTime.Minute, 0);
            DateSelected = time;
            _tcs.SetResult(true);
        }
    }
}
