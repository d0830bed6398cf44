/*
 * Tracks the user's sign-in session with a three-state Stateless machine and publishes hub
 * messages as the session loads, unloads, fails or is destroyed. Public calls build an AuthRequest
 * and go through CreateSessionInternal, which fires the opening trigger, posts credentials to the
 * sessions API, and then fires success, failure or error. Entering Authenticated stores the token,
 * account id and subdomain in the lockbox. RestoreSession later reads them back, or first uses
 * guest pass credentials parked by HandleGuestPassUri. Sign-out clears that stored state and
 * revokes the token on the server in the background, while account switching re-authenticates with
 * the current token and a new subdomain and falls back to the stored session when refused.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using Peltabex.Lib;
using Peltabex.Api;
using Peltabex.Data;
using Serilog;
using Stateless;
using TinyMessenger;
using Newtonsoft.Json;
using SessionState = Peltabex.Services.SessionService.SessionState;

namespace Peltabex.Services
{
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Published when Authenticated is left by a switch or a sign-out. It carries the outgoing
    /// token and account, which are still set at that point.
    /// </summary>
    public class SessionUnloadedMessage : TinyMessageBase
    {
        public string Token { get; }
        public Account Account { get; }
        public SessionUnloadReason Reason { get; }

        public SessionUnloadedMessage(object sender, string token, Account account, SessionUnloadReason reason) : base(sender)
        {
            Token = token;
            Account = account;
            Reason = reason;
        }
    }

    /// <summary>
    /// Published once a session has been stored, together with the request source that led to it.
    /// </summary>
    public class SessionLoadedMessage : TinyMessageBase
    {
        public string Token { get; private set; }
        public Account Account { get; private set; }
        public AuthRequestSource Source { get; private set; }

        public SessionLoadedMessage(object sender, string token, Account account, AuthRequestSource source)
                : base(sender)
        {
            Token = token;
            Account = account;
            Source = source;
        }
    }

    /// <summary>
    /// Published after sign-out, carrying values captured before the session fields were nulled.
    /// SettingsService uses the account to drop per-account data.
    /// </summary>
    public class SessionDestroyedMessage : TinyMessageBase
    {
        public Account Account { get; private set; }
        public User User { get; private set; }

        public SessionDestroyedMessage(object sender, Account account, User user)
                : base(sender)
        {
            Account = account;
            User = user;
        }
    }

    /// <summary>
    /// Published when the server refuses the credentials. Exceptions do not publish it; they fire
    /// AuthenticationError instead.
    /// </summary>
    public class AuthenticationFailureMessage : TinyMessageBase
    {
        public AuthRequestSource Source { get; }

        public AuthenticationFailureMessage(object sender, AuthRequestSource source) : base(sender)
        {
            Source = source;
        }
    }

    public class SessionService
    {
        /// <summary>
        /// This subclass only fixes the initial state to Unauthenticated.
        /// </summary>
        private class SessionStateMachine : StateMachine<SessionState, SessionTrigger>
        {
            public SessionStateMachine()
                : base(SessionState.Unauthenticated)
            {}
        }

        public enum SessionState
        {
            Unauthenticated,
            Authenticating,
            Authenticated
        }

        public enum SessionTrigger
        {
            Authenticate,
            AuthenticationFailure,
            AuthenticationError,
            AuthenticationSuccess,
            DestroySession,
            SwitchAccount
        }

        /// <summary>
        /// The global API client, used for every sessions and accounts request in this class.
        /// </summary>
        private Client _globalClient;
        private readonly ITinyMessengerHub MessageHub;
        private readonly ILogger Logger;
        private readonly ILockbox Lockbox;
        private readonly AppEnvironmentBase Env;

        /// <summary>
        /// These parameterised triggers carry the request and response into the entry handlers
        /// registered on them, so those handlers receive the arguments.
        /// </summary>
        private SessionStateMachine.TriggerWithParameters<AuthRequest, AuthResponse> authenticationSuccessTrigger;
        private SessionStateMachine.TriggerWithParameters<AuthRequest> authenticationFailureTrigger;

        private SessionStateMachine StateMachine { get; set; } = new SessionStateMachine();

        /// <summary>
        /// The three keys are written together on load and deleted together in ClearSession.
        /// Reading credentials back needs only the token and the subdomain.
        /// </summary>
        const string LockboxKeyToken = "Token";
        const string LockboxKeyAccountId = "AccountId";
        const string LockboxKeyAccountSubdomain = "AccountSubdomain";

        public Account CurrentAccount { get; private set; }
        public User CurrentUser => CurrentAccount?.User;
        public string Token { get; private set; }

        public SessionService(ITinyMessengerHub messageHub, ApiService apiService, ILockbox lockbox, AppEnvironmentBase env, ILogger logger)
        {
            MessageHub = messageHub;
            Logger = logger;
            Lockbox = lockbox;
            Env = env;

            _globalClient = apiService.GlobalClient;

            authenticationSuccessTrigger = StateMachine.SetTriggerParameters<AuthRequest, AuthResponse>(SessionTrigger.AuthenticationSuccess);
            authenticationFailureTrigger = StateMachine.SetTriggerParameters<AuthRequest>(SessionTrigger.AuthenticationFailure);

            // In Stateless, firing a trigger the current state does not permit throws. For
            // example, CreateSession while Authenticated fails at the first FireAsync, before any
            // network call. DestroySession is ignored here, so signing out twice does nothing and
            // the destroy handler runs only on leaving Authenticated.
            StateMachine.Configure(SessionState.Unauthenticated)
                .Permit(SessionTrigger.Authenticate, SessionState.Authenticating)
                .OnEntryFrom(SessionTrigger.DestroySession, OnEnterUnauthenticatedFromDestroySession)
                .OnEntryFrom(authenticationFailureTrigger, OnEnterUnauthenticatedFromFailure)
                .Ignore(SessionTrigger.DestroySession);

            // Every exit from Authenticating, whatever the outcome, clears PendingCredentials, so
            // a parked guest pass gets exactly one attempt.
            StateMachine.Configure(SessionState.Authenticating)
                .OnExit(OnExitAuthenticating)
                .Permit(SessionTrigger.AuthenticationFailure, SessionState.Unauthenticated)
                .Permit(SessionTrigger.AuthenticationError, SessionState.Unauthenticated)
                .Permit(SessionTrigger.AuthenticationSuccess, SessionState.Authenticated);

            // SwitchAccount goes back to Authenticating without passing through Unauthenticated.
            // The lockbox is therefore not cleared, and stays as it was if the switch fails.
            // AuthenticationError is permitted here too, as the entry handler can throw after the
            // machine has entered Authenticated.
            StateMachine.Configure(SessionState.Authenticated)
                .OnEntryFromAsync(authenticationSuccessTrigger, OnEnterAuthenticatedFromSuccess)
                .OnExit(OnExitAuthenticated)
                .Permit(SessionTrigger.DestroySession, SessionState.Unauthenticated)
                .Permit(SessionTrigger.SwitchAccount, SessionState.Authenticating)
                .Permit(SessionTrigger.AuthenticationError, SessionState.Unauthenticated);

            // Logs every transition, including those made through AuthenticationError, which has
            // no handler of its own.
            StateMachine.OnTransitioned((msg) =>
            {
                Logger.Information("State transition {@Transition}", msg);
            });
        }

        private void OnEnterUnauthenticatedFromDestroySession()
        {
            Logger.Trace();

            // Account, user and token are captured before ClearSession nulls them, so the destroyed
            // message still carries them and the revoke names the session being ended.
            var a = CurrentAccount;
            var u = CurrentUser;
            var t = Token;

            // ClearSession runs before the publish, so subscribers already see the service signed
            // out.
            ClearSession();
            MessageHub.Publish(new SessionDestroyedMessage(this, a, u));
            // The revoke starts on the thread pool and is not awaited, so DestroySession completes
            // without waiting for the server. TryRevokeServerSession swallows its own errors.
            Task.Run(() => TryRevokeServerSession(t));
        }

        private void OnExitAuthenticating()
        {
            PendingCredentials = null;
        }

        private void OnExitAuthenticated(SessionStateMachine.Transition transition)
        {
            Logger.Trace();

            // Only switch and sign-out announce an unload; leaving through AuthenticationError
            // publishes nothing. Token and CurrentAccount still hold the outgoing session here
            // because exit runs before any entry handler.
            switch (transition.Trigger)
            {
                case SessionTrigger.SwitchAccount:
                    MessageHub.Publish(new SessionUnloadedMessage(this, Token, CurrentAccount, SessionUnloadReason.SwitchAccount));
                    break;

                case SessionTrigger.DestroySession:
                    MessageHub.Publish(new SessionUnloadedMessage(this, Token, CurrentAccount, SessionUnloadReason.SignOut));
                    break;
            }
        }

        private Task OnEnterAuthenticatedFromSuccess(AuthRequest request, AuthResponse resp)
        {
            var session = resp.Session;
            Logger.Information("Load session {$Session}", new { session.TruncatedToken, session.Account });

            // Validation comes before any field or lockbox write, so a rejected session leaves the
            // stored one untouched. The exception travels back through FireAsync to
            // CreateSessionInternal's catch, which moves the machine on to Unauthenticated and
            // rethrows.
            if(!SessionService.IsValidSession(session)){
                throw new ArgumentException("Attempted to load an invalid session", nameof(session));
            }

            // The fields are set before the lockbox writes and the message, so
            // SessionLoadedMessage subscribers can also read Token and CurrentAccount from the
            // service.
            Token = session.Token;
            CurrentAccount = session.Account;

            Lockbox.Set(LockboxKeyToken, Token);
            Lockbox.Set(LockboxKeyAccountId, CurrentAccount.ID);
            Lockbox.Set(LockboxKeyAccountSubdomain, CurrentAccount.Subdomain);

            // Indicates to any other view controllers or whatnot that the user's auth session is finished loading.
            MessageHub.Publish(new SessionLoadedMessage(this, Token, CurrentAccount, request.Source));
            // The work is synchronous, but OnEntryFromAsync takes a Task-returning handler, so a
            // completed task is returned.
            return Task.CompletedTask;
        }

        private void OnEnterUnauthenticatedFromFailure(AuthRequest request)
        {
            // A refused account switch keeps the stored session, for RestoreSession to return to.
            if (request.Source != AuthRequestSource.SwitchAccount)
                ClearSession();
            MessageHub.Publish(new AuthenticationFailureMessage(this, request.Source));
        }

        private ISessionCredentials LockboxCredentials
        {
            get 
            {
                // Both the token and the subdomain must be present. If either is missing or empty
                // there are no stored credentials, and RestoreSession reports failure.
                var lockboxToken = Lockbox.Get(LockboxKeyToken);
                if (string.IsNullOrEmpty(lockboxToken)) return null;

                var lockboxSubdomain = Lockbox.Get(LockboxKeyAccountSubdomain);
                if (string.IsNullOrEmpty(lockboxSubdomain)) return null;

                return new AuthTokenCredentials { AuthToken = lockboxToken, AccountSubdomain = lockboxSubdomain };
            }
        }

        public bool IsAuthenticated => StateMachine.IsInState(SessionState.Authenticated);
        public bool IsUnauthenticated => StateMachine.IsInState(SessionState.Unauthenticated);
        public SessionState CurrentState => StateMachine.State;

        public Task<AuthResponse> CreateSession(ISessionCredentials creds) => 
            CreateSessionInternal(new AuthRequest(creds, AuthRequestSource.SignIn), SessionTrigger.Authenticate);
        public Task<AuthResponse> CreateSessionForSignUp(GuestPassCredentials creds) =>
            CreateSessionInternal(new AuthRequest(creds, AuthRequestSource.SignUpGuestPass), SessionTrigger.Authenticate);

        public Task<AuthResponse> RestoreSession()
        {
            Logger.Trace();

            // When already signed in, the shared success response is returned without contacting
            // the server.
            if (IsAuthenticated) return Task.FromResult(AuthResponse.SuccessResponse);

            ISessionCredentials creds = null;

            // A parked guest pass takes priority over a stored token. An unauthenticated app
            // holding both a lockbox token and a guest pass from HandleGuestPassUri therefore
            // signs in with the guest pass.
            creds = PendingCredentials;
            if (creds != null) return CreateSessionInternal(new AuthRequest(creds, AuthRequestSource.RestoreFromGuestPass));

            creds = LockboxCredentials;
            if (creds != null) return CreateSessionInternal(new AuthRequest(creds, AuthRequestSource.RestoreFromToken));

            // With nothing to restore, a failure response is returned and the state does not
            // change.
            return Task.FromResult(AuthResponse.FailureResponse);
        }

        public async Task DestroySession()
        {
            Logger.Trace();
            await StateMachine.FireAsync(SessionTrigger.DestroySession);
        }

        private async Task<AuthResponse> CreateSessionInternal(AuthRequest request, SessionTrigger trigger = SessionTrigger.Authenticate)
        {
            Logger.Information("CreateSessionInternal {$Request}", request);

            // The opening trigger sits outside the try block. If the current state does not permit
            // it, the exception reaches the caller without AuthenticationError being fired.
            await StateMachine.FireAsync(trigger);
            try
            {
                AuthResponse response = await AuthenticateCredentials(request.Credentials);
                // A refused login is a normal result and is returned after the failure trigger
                // fires. Only exceptions, including one thrown by the Authenticated entry handler,
                // reach the catch.
                if (response.Status == AuthResponseStatus.Success)
                {
                    await StateMachine.FireAsync(authenticationSuccessTrigger, request, response);
                }else{
                    await StateMachine.FireAsync(authenticationFailureTrigger, request);
                }
                return response;
            }catch (Exception e)
            {
                Logger.TraceException(e);
                // AuthenticationError has no entry handler, so the lockbox and session fields keep
                // their values as the state moves to Unauthenticated. The original exception is
                // then rethrown.
                await StateMachine.FireAsync(SessionTrigger.AuthenticationError);
                throw;
            }
        }

        private async Task<AuthResponse> AuthenticateCredentials(ISessionCredentials creds)
        {
            Logger.Information("AuthenticateWithCredentialsInternal {$Credentials}", creds);
            // Invalid credentials are answered locally with a response that has no session, and no
            // request is sent.
            if (!creds.IsValid) return AuthResponse.Build(creds, null);

            try
            {
                var uri = _globalClient.BuildUri("sessions/authenticate");
                var session = await _globalClient.PostEntityAsync<Session>(uri, creds);
                // The response keeps a copy of the credentials, while the other branches pass the
                // original object.
                return AuthResponse.Build(creds.Copy(), session);
            }
            catch (ApiException e) when (e.Reason == ApiExceptionReason.Unauthorized) {
                return AuthResponse.Build(creds, null);
            }
            catch (ApiException e) when (e.Reason == ApiExceptionReason.Forbidden) {
                return AuthResponse.Build(creds, null);
            }
        }

        private void ClearSession()
        {
            Logger.Trace();
            // Clears every stored key and field, plus any parked guest pass, so a later
            // RestoreSession finds nothing and fails.
            Lockbox.Delete(LockboxKeyToken);
            Lockbox.Delete(LockboxKeyAccountId);
            Lockbox.Delete(LockboxKeyAccountSubdomain);
            Token = null;
            CurrentAccount = null;
            PendingCredentials = null;
        }

        private async Task TryRevokeServerSession(string token)
        {
            Logger.Trace();

            try
            {
                // Only the token is sent, serialized to JSON, and the subdomain property is left
                // unset.
                var creds = new AuthTokenCredentials { AuthToken = token };
                var uri = _globalClient.BuildUri("sessions/revoke");
                await _globalClient.PostAsync(uri, JsonConvert.SerializeObject(creds));
                Logger.Information("Revoke successful");
            }
            catch (Exception e)
            {
                Logger.TraceException(e);
            }
        }

        public static bool IsValidSession(Session session)
        {
            // A session with a Challenge set is never treated as loadable, whatever its token.
            if (session.Challenge != null) return false;
            if (string.IsNullOrWhiteSpace(session.Token)) return false;
            if (session.Account == null) return false;
            return true;
        }

        public async Task<bool> SwitchCurrentAccount(Account account)
        {
            // CurrentAccount is read without a null check, so this must be called while signed in.
            // The SwitchAccount trigger is likewise permitted only from Authenticated.
            var fromAccountId = CurrentAccount.Subdomain;
            var toAccountId = account.Subdomain;

            Logger.Information("Switch account From {From} to {To}", fromAccountId, toAccountId);

            // The current token is reused with the target account's subdomain. The lockbox keeps
            // the old account until the switch succeeds.
            var request = new AuthRequest(
                new AuthTokenCredentials{
                    AuthToken = Token,
                    AccountSubdomain = account.Subdomain
                },
                AuthRequestSource.SwitchAccount
            );

            try
            {
                var response = await CreateSessionInternal(request, SessionTrigger.SwitchAccount);
                if (response.Success) return true;
            }
            catch (Exception e)
            {
                Logger.TraceException(e);
            }

            // After a refusal or an error the machine is Unauthenticated, but the lockbox still
            // holds the previous session. A failure from a switch skips ClearSession, and the
            // error path clears nothing, so this signs back into the previous account.
            await RestoreSession();

            return false;
        }

        public Task<AuthResponse> RequestNewChallengeCode(ITwoFactorCredentials credentials)
        {
            // The challenge fields are emptied and the credentials resubmitted through
            // CreateSession, so this needs the Unauthenticated state like any other sign-in.
            credentials.ChallengeId = "";
            credentials.ChallengeSecret = "";
            return CreateSession(credentials);
        }

        public async Task<AccountList> AvailableAccounts()
        {
            // The token goes in the query string and is read from App.Session, not from this
            // instance's Token.
            var uri = _globalClient.BuildUri("sessions/accounts", new QueryParams { { "auth_token", App.Session.Token } });
            var accountList = await _globalClient.GetEntityAsync<AccountList>(uri);
            return accountList;
        }

        public async Task<bool> RequestGuestPass(string accountSubdomain, string emailAddress)
        {
            Logger.Information("Request guest pass for {Email} {Subdomain}", emailAddress, accountSubdomain);

            var uri = _globalClient.BuildUri("sessions/guest_pass");
            var body = new System.Collections.Generic.Dictionary<string,string> {
                {"email", emailAddress},
                {"account_subdomain", accountSubdomain}
            };

            try
            {
                // True means only that the post did not throw. Any exception is logged, tracked as
                // a help event and reported as false.
                await _globalClient.PostAsync(uri, body);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceException(e);
            }

            App.Analytics.Track(AnalyticsEvent.RequestCredentialsHelp);
            return false;
        }

        public async Task<bool> RequestAccountList(string emailAddress)
        {
            Logger.Information("Request account list for {Email}", emailAddress);

            var uri = _globalClient.BuildUri("sessions/account_list");
            var body = new System.Collections.Generic.Dictionary<string,string> {
                {"email", emailAddress}
            };

            try
            {
                // Follows the same pattern as RequestGuestPass, tracking its own analytics event
                // on failure.
                await _globalClient.PostAsync(uri, body);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceException(e);
            }

            App.Analytics.Track(AnalyticsEvent.RequestAccountHelp);
            return false;
        }

        public Task<Account> FindAccountBySubdomain(string accountSubdomain)
        {
            // The subdomain is interpolated directly into the path, and API errors propagate to
            // the caller.
            var uri = _globalClient.BuildUri($"accounts/{accountSubdomain}");
            return _globalClient.GetEntityAsync<Account>(uri);
        }

        /// <summary>
        /// Set only by HandleGuestPassUri and consumed by the next RestoreSession. It is cleared on
        /// leaving Authenticating and by ClearSession.
        /// </summary>
        ISessionCredentials PendingCredentials { get; set; }

        public void HandleGuestPassUri(Uri uri)
        {
            Logger.Information($"Attempting to load guest pass {uri}");

            // Guest passes are accepted only while Unauthenticated. During an attempt or a live
            // session the URI is dropped.
            if (!IsUnauthenticated)
            {
                Logger.Warning($"Cannot load guest pass for session state {CurrentState}, skip");
                return;
            }

            var creds = GuestPassCredentials.ParseGuestPassUri(uri);
            if (creds == null)
            {
                Logger.Warning("Guest pass could not be parsed, skip");
                return;
            }

            Logger.Information("Guest pass be considered during the next restore");
            // Nothing authenticates here; the credentials wait for the next RestoreSession call.
            PendingCredentials = creds;
        }
    }
}
