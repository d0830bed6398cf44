// Stand-in for the Android support libraries' appcompat parts: support-v4 FragmentActivity and FileProvider (a
// content URI for a file: content://AUTHORITY/FILE NAME), appcompat-v7 AppCompatActivity and its Toolbar (keeps its
// navigation-button listener).
using Android.Content;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity { }
}

namespace Android.Support.V4.Content
{
    public class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(System.IO.Path.GetFileName(file.Path)));
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity { }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        internal View.IOnClickListener NavigationOnClickListener { get; private set; }
        public void SetNavigationOnClickListener(View.IOnClickListener listener) => NavigationOnClickListener = listener;
    }
}
