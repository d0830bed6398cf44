// Stand-in for android.app.Activity and Application: the lifecycle, driven by the stand-in host through the
// Perform* calls; the content views added over the Forms content; finishing.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Application : ContextWrapper
    {
        internal static readonly Application Instance = new Application();
        public static Context Context => Instance;
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public Application Application => Application.Instance;
        public Window Window { get; } = new Window();
        public FragmentManager FragmentManager => new FragmentManager(this);
        internal List<View> ContentViews = new List<View>();

        /// <summary>
        /// Only sets IsFinishing here. On Android, finish() also takes the activity through
        /// onPause, onStop and onDestroy, and none of those run from this call.
        /// </summary>
        public void Finish() => IsFinishing = true;

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params ?? view.LayoutParameters;
            ContentViews.Add(view);
            AndroidStandIn.Screen.Invalidate();
        }

        /// <summary>
        /// The requestCode is ignored and no result is ever delivered. On Android, the started
        /// activity's result comes back through onActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate(Bundle b) => OnCreate(b);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformBackPressed() => OnBackPressed();
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }
}
