/*
 * Android IDateTimePopup registered with the DependencyService. Pick shows a date picker fragment,
 * then a time picker fragment that starts at the chosen date, and awaits each one in turn. It
 * returns true and stores the result in DateTime only when both are confirmed; cancelling either
 * returns false and leaves DateTime at the value passed in.
 */
using Android.App;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Peltabex.Droid.Renderers.DateTimePopup))]

namespace Peltabex.Droid.Renderers
{
    public class DateTimePopup : Peltabex.UI.IDateTimePopup
    {
        private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

        public DateTime DateTime { get; private set; }
        private Page _page;

        private INavigation Navigation => _page.Navigation;
        /// <summary>
        /// The fragments are shown on the FragmentManager of the activity held by Forms.Context.
        /// </summary>
        private Activity Activity => Xamarin.Forms.Forms.Context as Activity;

        public async Task<bool> Pick(Page page, DateTime datetime)
        {
            this.DateTime = datetime;
            this._page = page;
            var frag = new DatePickerFragment()
            {
                Navigation = this.Navigation,
                InitialDateTime = DateTime,
            };
            frag.Show(Activity.FragmentManager, DatePickerFragment.TAG);
            var result = await frag.WaitForSelect();
            if (result)
            {
                var timeFrag = new TimePickerFragment()
                {
                    Navigation = this.Navigation,
                    InitialDateTime = frag.DateSelected,
                };
                timeFrag.Show(Activity.FragmentManager, TimePickerFragment.TAG);
                var timeResult = await timeFrag.WaitForSelect();
                if (timeResult)
                {
                    // The picked value is marked as local time.
                    this.DateTime = DateTime.SpecifyKind(timeFrag.DateTimeSelected, DateTimeKind.Local);
                    return true;
                }
            }
            return false;
        }
    }
}
