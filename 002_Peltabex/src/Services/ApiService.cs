/*
 * Builds and holds the HTTP API clients. A global client is created once in the constructor, and a
 * per-user client is created when a session loads and set to null when it unloads. Both clients
 * get the same base headers from BuildClient. Only the user client also carries the session's auth
 * token, and UserClient stays null until the first session loads.
 */
using Peltabex.Api;
using Peltabex.Lib;
using Serilog;
using System.Net.Http.Headers;
using TinyMessenger;

namespace Peltabex.Services
{
    public class ApiService
    {
        public string ClientID { get; private set; }
        public Peltabex.Api.Client GlobalClient { get; private set; }
        public Peltabex.Api.Client UserClient { get; private set; }

        private readonly ILogger Logger;
        private readonly ITinyMessengerHub MessageHub;
        private readonly AppEnvironmentBase Env;

        public ApiService(
            ILogger logger,
            AppEnvironmentBase env,
            ITinyMessengerHub messageHub)
        {
            Logger = logger;
            Env = env;
            MessageHub = messageHub;

            ClientID = Env.ClientId;

            InitializeGlobalClient();

            Logger.Information("UserAgent: ClientId:{ClientId} UserAgent:{UserAgent}", ClientID, UserAgent.Generate(Env));

            MessageHub.Subscribe<SessionLoadedMessage>(obj =>
            {
                InitializeUserClient(obj.Account.Subdomain, obj.Token);
            });

            MessageHub.Subscribe<SessionUnloadedMessage>(obj =>
            {
                ResetUserClient();
            });
        }

        private System.Uri BaseAddress(string subdomain)
        {
            var builder = new System.UriBuilder()
            {
                Scheme = Env.ApiUriScheme,
                Host = $"{subdomain}.{Env.ApiHost}",
                Path = "mobile_api"
            };
            return builder.Uri;
        }

        /// <summary>
        /// Every client gets the client id header, the generated User-Agent and a JSON Accept
        /// header; the name is passed to Client as given.
        /// </summary>
        Client BuildClient(string name, System.Uri uri)
        {
            var client = new Client(name, uri);
            client.HttpClient.DefaultRequestHeaders.Add("HRHQ-CLIENT-ID", Env.ClientId);
            client.HttpClient.DefaultRequestHeaders.Add("User-Agent", UserAgent.Generate(Env));
            client.HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }

        private void InitializeGlobalClient()
        {
            Logger.Trace("InitializeGlobalClient");
            GlobalClient = BuildClient("Api.Global", BaseAddress(Env.ApiGlobalSubdomain));
        }

        /// <summary>
        /// A fresh client replaces any previous UserClient, so loading a second session swaps in
        /// the new subdomain and token rather than adding headers to the old client.
        /// </summary>
        private void InitializeUserClient(string subdomain, string authToken)
        {
            Logger.Trace("InitializeUserClient");
            var client = BuildClient($"Api.{subdomain}", BaseAddress(subdomain));
            client.HttpClient.DefaultRequestHeaders.Add("HRHQ-AUTH-TOKEN", authToken);
            UserClient = client;
        }

        private void ResetUserClient()
        {
            Logger.Trace("ResetUserClient");
            UserClient = null;
        }
    }
}
