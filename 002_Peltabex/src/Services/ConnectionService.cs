/*
 * Tracks whether the API can be reached, using a Stateless state machine whose connecting states
 * each start a HEAD request to the global client's status endpoint on a background task. The
 * result of that check sets Status, which publishes a ConnectionChangedMessage when it changes,
 * and then fires ConnectSucceeded or ConnectFailed to move the machine on. Callers await
 * TryConnect, and all pending results are completed when the next check finishes. Device
 * connectivity events and a one-second reconnection timer, which runs only between resume and
 * suspend, feed further triggers. Every trigger is fired under a lock on the state machine.
 */
using Peltabex.Api;
using Peltabex.Lib;
using Plugin.Connectivity.Abstractions;
using Serilog;
using Stateless;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TinyMessenger;

namespace Peltabex.Services
{
    /// <summary>
    /// Carries the connectivity flag together with the status that produced it, so subscribers can
    /// tell a network error from maintenance or an unsupported app version.
    /// </summary>
    public class ConnectionChangedMessage : TinyMessageBase
    {
        public bool IsConnected { get; }

        public ConnectionStatus ConnectionStatus { get; }

        public ConnectionChangedMessage(bool isConnected, ConnectionStatus status, object sender)
        : base(sender)
        {
            IsConnected = isConnected;
            ConnectionStatus = status;
        }
    }

    public class ConnectionService
    {
        /// <summary>
        /// Upper bound on one status check: a request still running after 5 seconds is cancelled
        /// and counted as a network error.
        /// </summary>
        private static readonly TimeSpan _timeout = TimeSpan.FromSeconds(5.0);
        /// <summary>
        /// Minimum gap between attempts driven by the reconnection timer, measured from
        /// LastConnectionAttempt.
        /// </summary>
        private static readonly TimeSpan ReconnectionInterval = TimeSpan.FromSeconds(3.0);

        enum State
        {
            Connecting,
            Disconnected,
            Reconnecting,
            Connected,
            VerifyConnection
        }

        enum Trigger
        {
            Connect,
            ConnectSucceeded,
            ConnectFailed,
            ConnectivityChanged,
        }

        /// <summary>
        /// The machine starts in Connecting, so Activate in the constructor runs the first check.
        /// </summary>
        class ConnectionServiceStateMachine : StateMachine<State, Trigger>
        {
            public ConnectionServiceStateMachine() : base(State.Connecting) { }
        }
        ConnectionServiceStateMachine _stateMachine = new ConnectionServiceStateMachine();

        DateTime _startTime;
        DateTime _lastReconnectionAttempt;

        /// <summary>
        /// Holds completion sources from TryConnect callers waiting for the result of the next
        /// check; the finally block in Connect drains it.
        /// </summary>
        ConcurrentQueue<TaskCompletionSource<bool>> _pendingCheckQueue = new ConcurrentQueue<TaskCompletionSource<bool>>();

        readonly ILogger Logger;
        readonly ITinyMessengerHub MessageHub;
        readonly IConnectivity Connectivity;

        readonly Client GlobalClient;

        ConnectionStatus _status;
        /// <summary>
        /// Setting the same value again publishes nothing. Only a real change sends a
        /// ConnectionChangedMessage, and that message reads IsConnected after the new value is
        /// stored.
        /// </summary>
        public ConnectionStatus Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    MessageHub.Publish(new ConnectionChangedMessage(IsConnected, Status, this));
                }
            }
        }

        /// <summary>
        /// Derived from Status, not from the machine's state, so during VerifyConnection it still
        /// reports the last known result.
        /// </summary>
        public bool IsConnected => Status == ConnectionStatus.Connected;

        public DateTime LastConnectionAttempt { get; private set; }

        public ConnectionService(
            ILogger logger,
            ApiService apiService,
            IConnectivity connectivity,
            AppEnvironmentBase env,
            ITinyMessengerHub messageHub)
        {
            _startTime = DateTime.Now;

            Logger = logger;
            Connectivity = connectivity;
            MessageHub = messageHub;

            GlobalClient = apiService.GlobalClient;

            // In Connecting, Connect and connectivity triggers are ignored because a check is
            // already running; its outcome decides between Connected and Disconnected.
            _stateMachine.Configure(State.Connecting)
                .OnActivate(OnConnecting)
                .Permit(Trigger.ConnectFailed, State.Disconnected)
                .Permit(Trigger.ConnectSucceeded, State.Connected)
                .Ignore(Trigger.Connect)
                .Ignore(Trigger.ConnectivityChanged);

            // Reconnecting is a substate of Disconnected. From Disconnected, a Connect or
            // connectivity trigger starts a new check, and ConnectFailed while already
            // disconnected just re-enters the state.
            _stateMachine.Configure(State.Disconnected)
                .Permit(Trigger.Connect, State.Reconnecting)
                .Permit(Trigger.ConnectivityChanged, State.Reconnecting)
                .PermitReentry(Trigger.ConnectFailed);

            _stateMachine.Configure(State.Reconnecting)
                .SubstateOf(State.Disconnected)
                .OnEntry(OnConnecting)
                .Permit(Trigger.ConnectFailed, State.Disconnected)
                .Permit(Trigger.ConnectSucceeded, State.Connected)
                .Ignore(Trigger.Connect)
                .Ignore(Trigger.ConnectivityChanged);

            // Connect is ignored while connected, so timer ticks do nothing here, but a device
            // connectivity change starts a verification check.
            _stateMachine.Configure(State.Connected)
                .OnEntry(OnEnterConnected)
                .Permit(Trigger.ConnectivityChanged, State.VerifyConnection)
                .Ignore(Trigger.Connect);

            // As a substate of Connected, VerifyConnection also ignores Connect; a failed
            // verification drops to Disconnected.
            _stateMachine.Configure(State.VerifyConnection)
                .SubstateOf(State.Connected)
                .OnEntry(OnConnecting)
                .Permit(Trigger.ConnectFailed, State.Disconnected)
                .Permit(Trigger.ConnectSucceeded, State.Connected)
                .Ignore(Trigger.ConnectivityChanged);

            _stateMachine.OnTransitioned(obj =>
            {
                Logger.Information("State transition {@Transition}", obj);
            });

            // Events within 5 seconds of construction are dropped. For example, a change 3s after
            // startup is ignored, and one at 6s fires ConnectivityChanged.
            Connectivity.ConnectivityChanged += (object sender, ConnectivityChangedEventArgs e) =>
            {
                if(_startTime.AddSeconds(5) > DateTime.Now)
                {
                    Logger.Debug("ConnectivityChanged, discarding (<5s from boot)");
                    return;
                }

                Logger.Information("ConnectivityChanged");
                Transition(Trigger.ConnectivityChanged);
            };

            Connectivity.ConnectivityTypeChanged += (object sender, ConnectivityTypeChangedEventArgs e) =>
            {
                if(_startTime.AddSeconds(5) > DateTime.Now)
                {
                    Logger.Debug("ConnectivityTypeChanged, discarding (<5s from boot)");
                    return;
                }

                Logger.Information("ConnectivityTypeChanged");
                Transition(Trigger.ConnectivityChanged);
            };

            MessageHub.Subscribe<AppSuspendedMessage>(obj =>
            {
                StopReconnectionTimer();
            });

            MessageHub.Subscribe<AppResumeMessage>(obj =>
            {
                StartReconnectionTimer();
            });

            // Activation runs Connecting's activate action and starts the first check. It takes
            // the same lock as Transition, so it cannot interleave with a trigger.
            lock (_stateMachine)
            {
                _stateMachine.Activate();
            }
        }

        /// <summary>
        /// Returns true at once when Status is Connected. Otherwise the caller's source is queued
        /// before Connect fires, so the next check to finish completes it, including a check
        /// already in progress when the trigger is ignored.
        /// </summary>
        public Task<bool> TryConnect()
        {
            if(IsConnected)
            {
                return Task.FromResult(true);
            }

            var source = new TaskCompletionSource<bool>();
            _pendingCheckQueue.Enqueue(source);
            Transition(Trigger.Connect);
            return source.Task;
        }

        /// <summary>
        /// The check runs on the thread pool, so the network call happens outside the state-machine
        /// lock and outside the transition that started it.
        /// </summary>
        void OnConnecting()
        {
            Task.Run(Connect);
        }

        void OnEnterConnected()
        {
            Logger.Trace("OnEnterConnected");
            MessageHub.Publish(new ApiOnlineMessage(this));
        }

        /// <summary>
        /// Each outcome is written to Status before its trigger fires. Network errors and timeouts
        /// both give NetworkError, maintenance and an unsupported version get their own statuses,
        /// and any other exception gives UnknownError.
        /// </summary>
        private async Task Connect()
        {
            Logger.Information("Connecting... DeviceConnected:{Connected} Connections:{ConnectionTypes}", Connectivity.IsConnected, Connectivity.ConnectionTypes);
            LastConnectionAttempt = DateTime.Now;

            try
            {
                var cts = new CancellationTokenSource(_timeout);
                await GlobalClient.HeadAsync(GlobalClient.BuildUri("status"), cts.Token).ConfigureAwait(false);

                Transition(Trigger.ConnectSucceeded, ConnectionStatus.Connected);
                return;
            }
            catch (ApiException ex) when (ex.Reason.IsNetworkError())
            {
                Transition(Trigger.ConnectFailed, ConnectionStatus.NetworkError);
                return;
            }
            catch (ApiException ex) when (ex.Reason == ApiExceptionReason.Maintenance)
            {
                Transition(Trigger.ConnectFailed, ConnectionStatus.ApiMaintenance);
                return;
            }
            catch (ApiException ex) when (ex.Reason == ApiExceptionReason.UnsupportedAppVersion)
            {
                Transition(Trigger.ConnectFailed, ConnectionStatus.ApiDeprecated);
                return;
            }
            catch (OperationCanceledException)
            {
                Logger.Warning("Test connection timed out");
                Transition(Trigger.ConnectFailed, ConnectionStatus.NetworkError);
                return;
            }
            catch (Exception exception)
            {
                Logger.TraceException(exception);
                Transition(Trigger.ConnectFailed, ConnectionStatus.UnknownError);
                return;
            }
            finally
            {
                // Runs after the transition in every branch, so waiting callers get the
                // IsConnected value from after the check; every queued source is completed with
                // that same value.
                var connected = IsConnected;

                TaskCompletionSource<bool> source;
                while (_pendingCheckQueue.TryDequeue(out source))
                {
                    source.TrySetResult(connected);
                }
            }
        }

        /// <summary>
        /// Calling it while the timer already exists only resets the counter, so a repeated resume
        /// does not start a second timer.
        /// </summary>
        void StartReconnectionTimer()
        {
            if (_reconnectionTimer != null)
            {
                Logger.Debug("Resetting reconnection timer");
                _reconnectionCount = 0;
                return;
            }

            Logger.Debug("Starting reconnection timer");
            _reconnectionTimer = new Timer(Reconnect, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        void StopReconnectionTimer()
        {
            if (_reconnectionTimer == null)
            {
                return;
            }

            Logger.Debug("Stopping reconnection timer");
            _reconnectionTimer.Dispose();
            _reconnectionTimer = null;
            _reconnectionCount = 0;
        }

        Timer _reconnectionTimer;
        int _reconnectionCount;
        /// <summary>
        /// Timer callback, run every second after a one-second delay. With the last attempt at
        /// 10.0s, a tick at 12s is skipped because 13s is still later, and a tick at 13.5s fires
        /// Connect, which only has an effect in Disconnected.
        /// </summary>
        private void Reconnect(object sender)
        {
            if (LastConnectionAttempt.Add(ReconnectionInterval) > DateTime.Now)
                return;

            Transition(Trigger.Connect);
        }

        void Transition(Trigger trigger)
        {
            lock (_stateMachine)
            {
                _stateMachine.Fire(trigger);
            }
        }

        /// <summary>
        /// Status is set first, so its ConnectionChangedMessage is published before the state
        /// machine moves and before pending TryConnect results are set.
        /// </summary>
        void Transition(Trigger trigger, ConnectionStatus status)
        {
            Status = status;
            Transition(trigger);
        }
    }
}
