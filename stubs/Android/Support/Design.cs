// Stand-in for the support Design library's FloatingActionButton: shown on the screen as a "New" link while
// visible; the link raises its Click event.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Support.Design.Widget
{
    public class FloatingActionButton : Android.Widget.ImageView, AndroidStandIn.IScreenContent
    {
        public FloatingActionButton(Context context) : base(context) { }

        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;

        public string ScreenText => "";
        public IReadOnlyList<KeyValuePair<string, Action>> ScreenLinks =>
            Visibility == ViewStates.Visible
                ? new[] { new KeyValuePair<string, Action>("New", PerformClick) }
                : Array.Empty<KeyValuePair<string, Action>>();
    }
}
