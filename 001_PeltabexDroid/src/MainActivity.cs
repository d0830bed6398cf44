using System;

using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Views.InputMethods;

using Plugin.CurrentActivity;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using FFImageLoading.Forms.Platform;

using Autofac;

using Peltabex.Lib;
using Serilog;
using Peltabex.Services;
using Peltabex.UI;
using Peltabex.Droid.Views;
using Serilog.Events;
using Plugin.Share;
using Plugin.Share.Abstractions;

[assembly: UsesFeature("android.hardware.camera", Required = false)]
[assembly: UsesFeature("android.hardware.camera.autofocus", Required = false)]
[assembly: UsesPermission(Android.Manifest.Permission.ReadContacts)]
[assembly: UsesPermission(Android.Manifest.Permission.WriteContacts)]
[assembly: UsesPermission(Android.Manifest.Permission.GetAccounts)]
[assembly: UsesPermission(Android.Manifest.Permission.PostNotifications)]
[assembly: ResolutionGroupName("Peltabex")]

namespace Peltabex.Droid
{
    /// <summary>
    /// Because screen size and orientation changes are listed, Android hands them to this activity
    /// instead of recreating it, so OnCreate and its registrations do not run again on rotation.
    /// </summary>
    [Activity(MainLauncher = true,
              ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionView },
                AutoVerify = true,
                Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
                DataScheme = "peltabex",
                DataPathPrefix = "/",
                DataHost = "gp"
                )]

    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity, INewButtonController
    {
        // The button is created hidden in OnCreate, and NewButtonVisible reads it, so that
        // property must not be used before OnCreate has run.
        private FloatingNewButton newButton;
        private ILogger Logger;
        // The handler is kept in a field so that OnDestroy can detach the same delegate instance
        // that OnCreate attached.
        private UnhandledExceptionEventHandler unhandledExceptionHandler;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Logging is set up with the app-local data folder before the logger is taken, so the
            // trace calls in this class go to the configured sinks.
            Logging.Init(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData));
            Logger = Log.ForContext<MainActivity>();

            var builder = new ContainerBuilder();

            Logging.RegisterLogging(builder);
            builder.RegisterType<Lockbox>().As<Peltabex.Services.ILockbox>();
            // ExternallyOwned instances are not disposed by the container when it is disposed.
            builder.RegisterInstance(new ConnectivityImplementation()).As<IConnectivity>().ExternallyOwned();
            builder.RegisterInstance(new AppEnvironment(this)).As<AppEnvironmentBase>().ExternallyOwned();
            // SingleInstance together with AutoActivate makes Autofac create one
            // MobileCenterService as soon as the container is built, even if nothing resolves it.
            builder.RegisterType<MobileCenterService>().SingleInstance().AutoActivate();
            builder.RegisterType<MobileCenterService.AnalyticsProvider>().AsImplementedInterfaces();
            // Registering the activity itself lets shared code resolve INewButtonController and
            // toggle the button through the explicit interface property below.
            builder.RegisterInstance(this).As<INewButtonController>().ExternallyOwned();

            // Every registration must come before this line, because the builder is handed to App
            // here.
            var app = new global::Peltabex.App(builder);

            Logger.Trace();

            // The handler logs the fatal exception and then closes and flushes Serilog, so
            // buffered log events are written before the process ends. OnDestroy removes it.
            unhandledExceptionHandler = (sender, e) =>
            {
                Logger.TraceFatalException(e.ExceptionObject as Exception, "AppDomain.CurrentDomain.UnhandledException");
                Serilog.Log.CloseAndFlush();
            };
            System.AppDomain.CurrentDomain.UnhandledException += unhandledExceptionHandler;

            CachedImageRenderer.Init(false);

            ContactActionsProvider.Init(this);
            EmailDraftProvider.Init(this);

            UserDialogs.Init(this);
            base.OnCreate(savedInstanceState);

            // The current-activity plugin is pointed at this activity before LoadApplication, so
            // plugins used during startup can find an activity; OnStart and OnResume repeat this
            // whenever the activity comes back.
            CrossCurrentActivity.Current.Activity = this;

            LoadApplication(app);

            // In resize mode the window shrinks when the soft keyboard opens, so focused content
            // stays visible above the keyboard.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);


            // The button is added after LoadApplication, so AddContentView places it on top of the
            // Forms content, and it stays Gone until it is shown.
            newButton = new FloatingNewButton(this)
            {
                Visibility = ViewStates.Gone
            };
            AddContentView(newButton, newButton.LayoutParameters);

            newButton.Click += NewButton_Click;

            // These subscriptions let shared Forms code act on the native window without referring
            // to any Android types.
            App.MessageHub.Subscribe<DismissSoftKeyboardMessage>(obj =>
            {
                HideKeyboard();
            });

            App.MessageHub.Subscribe<RequestInAppBrowserMessage>(obj =>
            {
               CrossShare.Current.OpenBrowser(obj.Uri.ToString());
            });
        }

        protected override void OnResume()
        {
            Logger.Trace();
            CrossCurrentActivity.Current.Activity = this;
            base.OnResume();
        }

        protected override void OnStart()
        {
            Logger.Trace();
            CrossCurrentActivity.Current.Activity = this;
            base.OnStart();
        }

        protected override void OnPause()
        {
            Logger.Trace();
            base.OnPause();
        }

        protected override void OnStop()
        {
            Logger.Trace();
            base.OnStop();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            Logger.Trace();
            base.OnSaveInstanceState(outState);
        }

        protected override void OnDestroy()
        {
            Logger.Trace();
            // Detaching the handler here stops a destroyed activity's handler from staying
            // attached to the process-wide event.
            System.AppDomain.CurrentDomain.UnhandledException -= unhandledExceptionHandler;
            base.OnDestroy();
        }

        protected override void Dispose(bool disposing)
        {
            Logger.Trace();
            base.Dispose(disposing);

            // The log is flushed after base.Dispose, and any failure goes to the console, because
            // the logger itself may be the thing that failed.
            try {
                Serilog.Log.CloseAndFlush();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error closing log: {0}", e);
            }
        }

        async void NewButton_Click(object sender, EventArgs e)
        {
            await App.Navigation.RequestNewObject();
        }


        public bool NewButtonVisible {
            get => newButton.Visibility == ViewStates.Visible;
            set
            {
                // If the value is unchanged, the setter returns early, so no log entry is written
                // and Show or Hide is not called again.
                if (value == NewButtonVisible) return;

                Logger.Debug("Set new button visibility {Visible}", value);

                if (value)
                {
                    newButton.Show();
                }
                else
                {
                    newButton.Hide();
                }
            }
        }
        // The interface property forwards to NewButtonVisible, so calls through the controller get
        // the same early-return check.
        bool INewButtonController.Visible { get => NewButtonVisible;
            set => NewButtonVisible = value; 
        }

        private void HideKeyboard()
        {
            Logger.Trace();
            // Without a focused view there is no window token to pass, so nothing is hidden.
            if (Window?.CurrentFocus == null)
                return;

            var inputMethodManager = GetSystemService(InputMethodService) as InputMethodManager;
            // The focused view's window token tells the input method manager which window's
            // keyboard to close.
            inputMethodManager.HideSoftInputFromWindow(Window.CurrentFocus.WindowToken, HideSoftInputFlags.None);
        }
    }
}
