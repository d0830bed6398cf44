/*
 * Boots the app by registering services and stores in an Autofac container, then decides which
 * page is shown through a Stateless state machine. Lifecycle callbacks and messenger messages
 * drive the machine, and each message is moved to the main thread before it becomes a trigger.
 * Start moves Inactive to Active, whose entry tries to connect and fires Connected or
 * Disconnected. Online then restores the session and ends in Authenticated or Unauthenticated.
 * Incoming app-link URIs are captured into a queue that is processed as the machine enters Online
 * and Authenticated. AppEnvironmentBase supplies per-platform values and builds the root page.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Peltabex.Api;
using Peltabex.Data.Stores;
using Peltabex.Lib;
using Peltabex.Services;
using Peltabex.UI;
using Peltabex.UI.Session;
using Serilog;
using Stateless;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Task = System.Threading.Tasks.Task;
using Autofac;
using TinyMessenger;

namespace Peltabex
{

    public class App : Application
    {

        /// <summary>
        /// States nest: Offline and Online are substates of Active, and RestoringSession,
        /// SwitchingSession, Unauthenticated and Authenticated are substates of Online, so the
        /// Disconnected, Connected and Suspend permits on Active also apply inside each of them.
        /// </summary>
        private enum AppState
        {
            Inactive,
            Launching,
            Active,
            Suspended,
            Offline,
            Online,
            RestoringSession,
            SwitchingSession,
            Unauthenticated,
            Authenticated
        }

        public const string InternalUriScheme = "hrhq";

        public IContainer Container { get; }
        public static App Current => (App)Application.Current;

        /// <summary>
        /// Starts in Inactive, from which only Start is permitted.
        /// </summary>
        private class AppStateMachine : StateMachine<AppState, AppTrigger> { public AppStateMachine() : base(AppState.Inactive) { } }

        /// <summary>
        /// Every trigger is fired with FireAsync because several states have async entry actions,
        /// which Stateless will not run from the synchronous Fire.
        /// </summary>
        private AppStateMachine StateMachine { get; } = new AppStateMachine();
        
        /// <summary>
        /// RestoreSessionPending carries an AuthResponse through _restoreSessionPendingTrigger; the
        /// other triggers take no arguments.
        /// </summary>
        private enum AppTrigger
        {
            Start,
            Resume,
            Suspend,
            Disconnected,
            Connected,
            RestoreSession,
            RestoreSessionFailed,
            RestoreSessionPending,
            RestoreSessionSucceeded,
            SwitchSession,
            SessionLoaded,
            SignOut
        }

        [SuppressMessage("csharpsquid", "S3245")]
        private readonly Serilog.ILogger Logger = Serilog.Log.ForContext<App>();

        /// <summary>
        /// Parameterised form of RestoreSessionPending, which lets the AuthResponse from a restore
        /// reach the Unauthenticated entry action.
        /// </summary>
        private StateMachine<AppState, AppTrigger>.TriggerWithParameters<AuthResponse>
            _restoreSessionPendingTrigger;

        /// <summary>
        /// These static accessors resolve from the container on every call, so they yield default
        /// (null) until the constructor has built Container.
        /// </summary>
        [Obsolete("Use Container for dependencty resolution")]
        public static GlobalizationService Globalization => Current.Resolve<GlobalizationService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static TimeService Time => Current.Resolve<TimeService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static ApiService ApiManager => Current.Resolve<ApiService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static ConnectionService ConnectionService => Current.Resolve<ConnectionService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static ITinyMessengerHub MessageHub => Current.Resolve<ITinyMessengerHub>();
        
        [Obsolete("Use Container for dependencty resolution")]
        public static SessionService Session => Current.Resolve<SessionService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static NavigationService Navigation => Current.Resolve<NavigationService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static AppEnvironmentBase Env => Current.Resolve<AppEnvironmentBase>();

        [Obsolete("Use Container for dependencty resolution")]
        public static DataService Data => Current.Resolve<DataService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static SettingsService Settings => Current.Resolve<SettingsService>();

        [Obsolete("Use Container for dependencty resolution")]
        public static AnalyticsService Analytics => Current.Resolve<AnalyticsService>();
        
        /// <summary>
        /// Returns default(T) instead of throwing while Container is unset, which is the case in
        /// the constructor until Build runs.
        /// </summary>
        public T Resolve<T>()
        {
            return Container == null ? default(T) : Container.Resolve<T>();
        }

        /// <summary>
        /// Built lazily by Env.BuildRootPage on entering Authenticated and set back to null on
        /// entering SwitchingSession or Unauthenticated, so a new sign-in or session switch gets a
        /// fresh root page.
        /// </summary>
        public IRootPage RootPage { get; private set; }
        
        public App(ContainerBuilder containerBuilder)
        {
            Logger.Banner("Boot");
            // Runs before the container exists, so MessageHub is still null here; this is why the
            // MainPage change handlers use a null-conditional call.
            ShowLoadingPage();
            // Configured before any lifecycle callback can fire a trigger; entry actions only need
            // the container once they actually run.
            InitializeStateMachine();

            //
            // Core
            //
            containerBuilder.RegisterType<TinyMessengerHub>().AsSelf().As<ITinyMessengerHub>().SingleInstance();
            
            //
            // Services
            //
            
            containerBuilder.RegisterType<AnalyticsService>().AsSelf().SingleInstance().AutoActivate();
            // AutoActivate makes Autofac create each of these single instances when Build runs
            // instead of on first resolve.
            containerBuilder.RegisterType<SettingsService>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<GlobalizationService>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<TimeService>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<ApiService>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<SessionService>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<NavigationService>().AsSelf().SingleInstance().AutoActivate();
            // Not auto-activated, so DataService is created on first resolve.
            containerBuilder.RegisterType<DataService>().AsSelf().SingleInstance();
            
            
            //
            // Stores
            //
            containerBuilder.RegisterType<TaskStore>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<RecordingStore>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<ContactStore>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<TagStore>().AsSelf().SingleInstance().AutoActivate();
            containerBuilder.RegisterType<UserStore>().AsSelf().SingleInstance().AutoActivate();

            //
            // Monitors
            //
            containerBuilder.RegisterType<ConnectionService>().AsSelf().SingleInstance().AutoActivate();
            
            //
            // Build
            //
            Container = containerBuilder.Build();
            
            //
            // Uri queue
            //
            _uriQueue.RegisterHandler(LaunchActionPhase.Connected, GuestPassCredentials.IsGuestPassUri, Session.HandleGuestPassUri);

            //
            // Core subscriptions
            //
            MessageHub.Subscribe<SessionLoadedMessage>(_ => Device.BeginInvokeOnMainThread(
                (() => {
                    // SessionLoaded moves Unauthenticated or SwitchingSession to Authenticated and
                    // is ignored in RestoringSession and Authenticated, where leaving is driven by
                    // other triggers.
                    StateMachine.FireAsync(AppTrigger.SessionLoaded);
                }))
            );

            MessageHub.Subscribe<SessionUnloadedMessage>(message => Device.BeginInvokeOnMainThread(
                (() => {
                    // Unload reasons other than SignOut and SwitchAccount fire nothing.
                    switch (message.Reason)
                    {
                        case SessionUnloadReason.SignOut:
                            // Permitted only from Authenticated, which it leaves for
                            // Unauthenticated and the welcome page.
                            StateMachine.FireAsync(AppTrigger.SignOut);
                            break;
                        case SessionUnloadReason.SwitchAccount:
                            StateMachine.FireAsync(AppTrigger.SwitchSession);
                            break;
                    }
                }))
            );

            MessageHub.Subscribe<ConnectionChangedMessage>(msg => Device.BeginInvokeOnMainThread(
                (() => {
                    // While Online, a repeated Connected is ignored so session restore does not
                    // restart; Disconnected from any Active substate goes to Offline, and
                    // Connected from Offline re-enters Online and restores the session again.
                    if (msg.IsConnected)
                    {
                        StateMachine.FireAsync(AppTrigger.Connected);
                    }
                    else
                    {
                        StateMachine.FireAsync(AppTrigger.Disconnected);
                    }
                }))
            );
        }

        #region Sign Out

        /// <summary>
        /// The page change does not happen here but through the SignOut trigger, fired when a
        /// SessionUnloadedMessage with reason SignOut arrives.
        /// </summary>
        public Task SignOut()
        {
            return Session.DestroySession();
        }

        #endregion

        #region Alerts

        /// <summary>
        /// Shows the alert on whatever page is MainPage at the moment, titled "An error occured"
        /// when no title is passed.
        /// </summary>
        public static async Task DisplayExceptionAlert(Exception ex)
        {
            await Current.MainPage.DisplayExceptionAlert(ex, "An error occured");
        }

        public static async Task DisplayExceptionAlert(Exception ex, string title)
        {
            await Current.MainPage.DisplayExceptionAlert(ex, title);
        }

        public static async Task DisplayErrorAlert(string message)
        {
            await Current.MainPage.DisplayErrorAlert(message, "An error occured");
        }

        public static async Task DisplayErrorAlert(string message, string title)
        {
            await Current.MainPage.DisplayErrorAlert(message, title);
        }

        #endregion

        #region Uri application

        /// <summary>
        /// A field initializer, so the queue exists before the constructor body registers the
        /// guest-pass handler on it.
        /// </summary>
        private UriQueue _uriQueue = new UriQueue();

        /// <summary>
        /// Public route into the protected override, so code outside this class can push a URI
        /// through the same capture path.
        /// </summary>
        public void OnAppLinkRequestReceivedWorkaround(Uri uri)
        {
            OnAppLinkRequestReceived(uri);
        }
        
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);

            // Capture decides whether the queue keeps the URI; a rejected URI is only logged.
            if (_uriQueue.Capture(uri))
            {
                Logger.Information("Uri {Uri} captured", uri);
            }
            else
            {
                Logger.Information("Uri {Uri} not captured, discarding", uri);
            }
        }
        
        #endregion

        #region Application Lifecycle
        
        /// <summary>
        /// Lifecycle callbacks fire without awaiting; Start is valid only from Inactive, Suspend
        /// from Active or any substate, and Resume only from Suspended.
        /// </summary>
        protected override void OnStart()
        {
            Logger.Banner(nameof(OnStart));
            StateMachine.FireAsync(AppTrigger.Start);
        }

        protected override void OnSleep()
        {
            Logger.Banner(nameof(OnSleep));
            StateMachine.FireAsync(AppTrigger.Suspend);
        }

        protected override void OnResume()
        {
            Logger.Banner(nameof(OnResume));
            StateMachine.FireAsync(AppTrigger.Resume);
        }
        
        #endregion
        
        #region State Machine

        private void InitializeStateMachine()
        {
            // Must run before the Configure calls below that refer to
            // _restoreSessionPendingTrigger.
            _restoreSessionPendingTrigger = StateMachine.SetTriggerParameters<AuthResponse>(AppTrigger.RestoreSessionPending);

            // Inactive: Not running (Not Started or Terminated)
            StateMachine.Configure(AppState.Inactive)
                .Permit(AppTrigger.Start, AppState.Active);
            
            // On entry from Start or Resume the matching message is published first, then
            // OnEnterActive runs and chooses Online or Offline.
            StateMachine.Configure(AppState.Active)
                // Start
                .OnEntryFrom(AppTrigger.Start, OnEnterActiveFromStart)
                // Resume
                .OnEntryFrom(AppTrigger.Resume, OnEnterActiveFromResume)
                .OnEntryAsync(OnEnterActive, "EnterActive")
                .Permit(AppTrigger.Disconnected, AppState.Offline)
                .Permit(AppTrigger.Connected, AppState.Online)
                .Permit(AppTrigger.Suspend, AppState.Suspended);
                        
            // Has no permits of its own; it leaves through the Connected, Disconnected or Suspend
            // permits inherited from Active.
            StateMachine.Configure(AppState.Offline)
                .SubstateOf(AppState.Active)
                .OnEntryAsync(OnEnterOffline);
           
            // Entering Online processes Connected-phase URIs and at once fires RestoreSession, so
            // Online only passes through into RestoringSession.
            StateMachine.Configure(AppState.Online)
                .SubstateOf(AppState.Active)
                .Ignore(AppTrigger.Connected)
                .OnEntryAsync(OnEnterOnline)
                .Permit(AppTrigger.RestoreSession, AppState.RestoringSession);

            // A failed and a pending restore both lead to Unauthenticated; the entry action tied
            // to each trigger there decides which page appears.
            StateMachine.Configure(AppState.RestoringSession)
                .SubstateOf(AppState.Online)
                .OnEntryAsync(OnEnterRestoringSession)
                .Permit(AppTrigger.RestoreSessionFailed, AppState.Unauthenticated)
                .Permit(AppTrigger.RestoreSessionPending, AppState.Unauthenticated)
                .Permit(AppTrigger.RestoreSessionSucceeded, AppState.Authenticated)
                .Ignore(AppTrigger.SessionLoaded);
            
            // Entry shows the loading page and clears RootPage, so the SessionLoaded that follows
            // builds a new root page in Authenticated.
            StateMachine.Configure(AppState.SwitchingSession)
                .SubstateOf(AppState.Online)
                .OnEntryAsync(OnEnterSwitchingSession)
                .OnEntry(ResetRootPage)
                .Permit(AppTrigger.SessionLoaded, AppState.Authenticated);

            // Every entry clears RootPage, then the trigger picks the page: RestoreSessionPending
            // shows the flow for the AuthResponse, while RestoreSessionFailed and SignOut show the
            // welcome page.
            StateMachine.Configure(AppState.Unauthenticated)
                .SubstateOf(AppState.Online)
                .OnEntry(ResetRootPage)
                .OnEntryFromAsync(_restoreSessionPendingTrigger, OnEnterUnauthenticatedFromRestoreSessionPending)
                .OnEntryFromAsync(AppTrigger.RestoreSessionFailed, OnEnterUnauthenticatedFromRestureSessionFailure)
                .OnEntryFromAsync(AppTrigger.SignOut, OnSignOut)
                .Permit(AppTrigger.SessionLoaded, AppState.Authenticated);
            
            // Can leave through SwitchSession and SignOut, plus Disconnected and Suspend inherited
            // from Active.
            StateMachine.Configure(AppState.Authenticated)
                .SubstateOf(AppState.Online)
                .OnEntryAsync(OnEnterAuthenticated)
                .Permit(AppTrigger.SwitchSession, AppState.SwitchingSession)
                .Permit(AppTrigger.SignOut, AppState.Unauthenticated)
                .Ignore(AppTrigger.SessionLoaded);

            // Not a substate of Active, so Resume re-enters Active and runs the connection check
            // again.
            StateMachine.Configure(AppState.Suspended)
                .OnEntry(OnEnterSuspended)
                .Permit(AppTrigger.Resume, AppState.Active);

            StateMachine.OnTransitioned(obj =>
            {
                Logger.Information("State Transition {@Transition}", obj);
            });
        }

        #region Activation Notifications

        private void OnEnterActiveFromStart()
        {
            MessageHub.Publish(new AppStartMessage(this));
        }

        private void OnEnterActiveFromResume()
        {
            MessageHub.Publish(new AppResumeMessage(this));
        }

        private async Task OnEnterActive()
        {
            Logger.Trace("OnEnterActive");
            MessageHub.Publish(new AppActivatedMessage(this));
            
            // The trigger is fired from inside Active's entry action, so the machine moves
            // straight on into Online or Offline.
            if (await ConnectionService.TryConnect())
            {
                await StateMachine.FireAsync(AppTrigger.Connected);
            }
            else
            {
                await StateMachine.FireAsync(AppTrigger.Disconnected);
            }
        }

        private void OnEnterSuspended()
        {
            MessageHub.Publish(new AppSuspendedMessage(this));
        }

        #endregion

        #region Online

        private Task OnEnterOnline()
        {
            // The guest-pass handler registered in the constructor runs in this phase, before
            // session restore starts.
            _uriQueue.ProcessPhase(LaunchActionPhase.Connected);
            return StateMachine.FireAsync(AppTrigger.RestoreSession);
        }

        private async Task OnEnterRestoringSession()
        {
            var response = await Session.RestoreSession();
            // A status other than these three fires nothing and leaves the machine in
            // RestoringSession.
            switch (response.Status)
            {
                case AuthResponseStatus.Success:
                    await StateMachine.FireAsync(AppTrigger.RestoreSessionSucceeded);
                    break;
                case AuthResponseStatus.SuccessPendingChallenge:
                    await StateMachine.FireAsync(_restoreSessionPendingTrigger, response);
                    break;
                case AuthResponseStatus.Failure:
                    await StateMachine.FireAsync(AppTrigger.RestoreSessionFailed);
                    break;
            }
        }

        private Task OnEnterUnauthenticatedFromRestureSessionFailure()
        {
            Logger.Trace(nameof(OnEnterUnauthenticatedFromRestureSessionFailure));
            
            // Keeps an existing session flow instead of replacing it with a new welcome page.
            if (MainPage is SessionNavigationPage)
            {
                return Task.CompletedTask;
            }

            // Page changes are moved to the main thread, and the returned task lets the state
            // machine await the change.
            return DeviceExtensions.BeginInvokeOnMainThreadAsync(() => {
                MainPage = SessionNavigationPage.FromWelcomePage();
            });
        }

        private Task OnEnterUnauthenticatedFromRestoreSessionPending(AuthResponse response)
        {
            Logger.Trace(nameof(OnEnterUnauthenticatedFromRestoreSessionPending));
            
            return DeviceExtensions.BeginInvokeOnMainThreadAsync(() => {
                MainPage = SessionNavigationPage.FromAuthenticationResponse(response);
            });
        }

        private Task OnEnterSwitchingSession()
        {
            Logger.Trace(nameof(OnEnterSwitchingSession));

            return DeviceExtensions.BeginInvokeOnMainThreadAsync(() => {
                ShowLoadingPage();
                ResetRootPage();
            });
        }

        private Task OnEnterAuthenticated()
        {
            Logger.Trace(nameof(OnEnterAuthenticated));

            return DeviceExtensions.BeginInvokeOnMainThreadAsync(() => {
                // Reuses a kept root page: after Offline, then Online, then a successful restore,
                // RootPage was never reset, so the same page returns; a new one is built only
                // after ResetRootPage.
                if (RootPage == null)
                {
                    RootPage = Env.BuildRootPage();
                }
                
                MainPage = (Page)RootPage;

                // Authenticated-phase URIs are processed only after the root page is in place.
                _uriQueue.ProcessPhase(LaunchActionPhase.Authenticated);
            });
        }
            
        #endregion

        #region Offline

        private Task OnEnterOffline()
        {
            Logger.Trace(nameof(OnEnterOffline));

            return DeviceExtensions.BeginInvokeOnMainThreadAsync(() => {
                MainPage = new PeltabexNavigationPage(new OfflineErrorPage());
            });
        }

        #endregion

        #region SignOut
                                                        
        private Task OnSignOut()
        {
            Logger.Trace(nameof(OnSignOut));
    
            return DeviceExtensions.BeginInvokeOnMainThreadAsync(() => {
                MainPage = SessionNavigationPage.FromWelcomePage();
            });
        }
        
        #endregion

        #region Private

        private Task ShowLoadingPageAsync()
        {
            Logger.Trace(nameof(ShowLoadingPageAsync));
            
            return DeviceExtensions.BeginInvokeOnMainThreadAsync(() => {
                ShowLoadingPage();
            });
        }

        private void ShowLoadingPage()
        {
            Logger.Trace(nameof(ShowLoadingPage));

            // Does nothing when a loading page is already the navigation root, so repeated calls
            // keep the same page.
            if (MainPage is NavigationPage np && np.RootPage is LoadingPage)
            {
                return;
            }
            
            MainPage = new PeltabexNavigationPage(new LoadingPage());
        }

        private void ResetRootPage()
        {
            Logger.Trace(nameof(ResetRootPage));
            RootPage = null;
        }

        /// <summary>
        /// Same lazy build as in OnEnterAuthenticated, but it runs on the calling thread.
        /// </summary>
        private void ShowRootPage()
        {
            Logger.Trace(nameof(ShowRootPage));
            
            if (RootPage == null)
            {
                RootPage = Env.BuildRootPage();
            }
                
            MainPage = (Page)RootPage;
        }

        private void ShowSessionPage()
        {
            Logger.Trace(nameof(ShowSessionPage));

            MainPage = SessionNavigationPage.FromWelcomePage();
        }

        #endregion
        #endregion

        #region MainPage

        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);
            // Publishes a soft-keyboard dismiss before MainPage is replaced; MessageHub is null
            // during the constructor, hence the null-conditional call.
            if (propertyName == nameof(MainPage))
            {
                MessageHub?.Publish(new DismissSoftKeyboardMessage(this));
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(MainPage))
            {
                // Announces the new MainPage once the change has taken effect.
                MessageHub?.Publish(new MainPageChangedMessage(this, MainPage));
            }
        }

        #endregion
        
        #region StatusBar

        /// <summary>
        /// Only publishes the request; whoever subscribes to the message applies the style.
        /// </summary>
        public void RequestStatusBarStyle(StatusBarStyle style, bool animated = true)
        {
            Logger.Trace(nameof(RequestStatusBarStyle));
            MessageHub.Publish(new RequestStatusBarStyleChangeMessage(this, style, animated));
        }

        #endregion
    }

    /// <summary>
    /// Per-platform values and factories that shared code reads through the container-resolved Env.
    /// </summary>
    public abstract class AppEnvironmentBase
    {
        public abstract string CountryCode { get; }
        public abstract string LanguageCode { get; }
        public abstract string DebugSessionToken { get; }

        public abstract string BaseUrl { get; }

        public abstract string ClientId { get; }
        public abstract string Platform { get; }
        public abstract string OsVersion { get; }
        public abstract string Device { get; }

        public abstract string BuildVersion { get; }
        public abstract string MarketingVersion { get; }
        /// <summary>
        /// For example, MarketingVersion "2.1" and BuildVersion "57" give "2.1 (57)".
        /// </summary>
        public string FullVersion => MarketingVersion + " (" + BuildVersion + ")";

        public abstract string ApiHost { get; }
        public abstract string ApiGlobalSubdomain { get; }
        public abstract string ApiUriScheme { get; }
        
        public abstract string DataDirectory { get; }
        
        public abstract string AppDataDirectory { get; }
        
        public abstract Uri AppStoreUri { get; }
        public abstract string AppStoreName { get; }

        public abstract IRootPage BuildRootPage();
        
        public abstract System.IO.Stream CountriesJSON();
    }
}
