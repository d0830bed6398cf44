// Stand-in for Acr.UserDialogs (not served by any registry): the loading dialog, alert and HUD image the app
// shows, passed to the phone stand-in's screen (AndroidStandIn.Screen). Only the members the project calls.
using System;
using System.Threading.Tasks;
using Splat;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        // Shown on the screen until disposed.
        IDisposable Loading(string title = null);
        Task AlertAsync(string message);
        void ShowImage(IBitmap image, string message, int timeoutMillis);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImplementation();

        public static void Init(Android.App.Activity activity) { }

        private class UserDialogsImplementation : IUserDialogs
        {
            public IDisposable Loading(string title = null) => AndroidStandIn.Screen.ShowLoading(title ?? "Loading");

            public Task AlertAsync(string message) => AndroidStandIn.Screen.AlertAsync(message);

            public void ShowImage(IBitmap image, string message, int timeoutMillis) => AndroidStandIn.Screen.ShowToast(message);
        }
    }
}
