// The app's server (stubs/ApiServer) run in-process once for the "app" collection, seeded with every Seeds/*.json
// merged (their "users" and "accounts" arrays joined; other keys from the first file that has them). Its console
// lines are kept: tests read SMS codes, guest pass links and requests from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Peltabex.ApiServer;
using Xunit;

namespace Peltabex.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture> { }

    public sealed class ServerFixture : IAsyncLifetime
    {
        readonly List<string> lines = new List<string>();
        IAsyncDisposable server;
        public readonly string SeedPath = Path.Combine(Path.GetTempPath(), "peltabex-seed-" + Guid.NewGuid().ToString("N") + ".json");

        public ServerFixture()
        {
            var seed = new JsonObject { ["users"] = new JsonArray(), ["accounts"] = new JsonArray() };
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Seeds"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
                foreach (var (key, value) in JsonNode.Parse(File.ReadAllText(file), null, options).AsObject().ToList())
                    if (seed[key] is JsonArray all && key is "users" or "accounts")
                        foreach (var item in value.AsArray().ToList()) all.Add(item.DeepClone());
                    else if (!seed.ContainsKey(key)) seed[key] = value.DeepClone();
            File.WriteAllText(SeedPath, seed.ToJsonString());
        }

        /// <summary>The server's console lines so far.</summary>
        public string[] Lines { get { lock (lines) return lines.ToArray(); } }

        /// <summary>Starts the server (unless running) with fresh data from the seed (waits up to 2 min while port 80 is taken).</summary>
        public async Task StartAsync()
        {
            for (var tries = 0; server == null; tries++)
                try { server = await ApiServerHost.StartAsync(SeedPath, new Console(this)); }
                catch (Exception e) when (tries < 120 && e.ToString().Contains("in use")) { await Task.Delay(1000); }
        }

        public async Task StopAsync()
        {
            if (server != null) await server.DisposeAsync();
            server = null;
        }

        /// <summary>The latest console line from line number <paramref name="since"/> on that matches, waiting for it.</summary>
        public Match WaitForConsole(Regex pattern, TimeSpan? timeout = null, int since = 0)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(20));
            lock (lines)
                while (true)
                {
                    var match = lines.Skip(since).Select(l => pattern.Match(l)).LastOrDefault(m => m.Success);
                    if (match != null) return match;
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) throw new TimeoutException($"No server line matches {pattern}; last lines:\n{Tail(30)}");
                    Monitor.Wait(lines, left);
                }
        }

        /// <summary>Waits for the line "HTTP {request} 200" (with <paramref name="prefix"/>: any path/query continuing it).</summary>
        public Match WaitForRequest(string request, int since = 0, bool prefix = false) =>
            WaitForConsole(new Regex("^HTTP " + Regex.Escape(request) + (prefix ? @"\S*" : "") + " 200$"), since: since);

        /// <summary>WaitForRequest with <paramref name="request"/> as a prefix, then a moment for the app to take the answer in.</summary>
        public void AwaitRequest(string request, int since)
        {
            WaitForRequest(request, since, prefix: true);
            Thread.Sleep(500);
        }

        public string Tail(int count) { lock (lines) return string.Join("\n", lines.Skip(Math.Max(0, lines.Count - count))); }

        /// <summary>Stops the server and takes its requests instead (see <see cref="HeldRequests"/>).</summary>
        public async Task<HeldRequests> HoldRequestsAsync()
        {
            await StopAsync();
            return new HeldRequests(this);
        }

        /// <summary>Port 80 while the server is stopped: each request is held until Release, then answered 500.
        /// Disposing starts the server again (with fresh data).</summary>
        public sealed class HeldRequests : IAsyncDisposable
        {
            readonly ServerFixture server;
            readonly TcpListener listener = new TcpListener(IPAddress.IPv6Any, 80);
            readonly TaskCompletionSource held = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            readonly List<string> requests = new List<string>();

            internal HeldRequests(ServerFixture server)
            {
                this.server = server;
                listener.Server.DualMode = true;
                listener.Start();
                _ = Task.Run(async () =>
                {
                    try { while (true) _ = Answer(await listener.AcceptTcpClientAsync()); }
                    catch (Exception) { }   // the listener stopped
                });
            }

            /// <summary>The request lines taken so far ("POST /mobile_api/recordings HTTP/1.1").</summary>
            public string[] Requests { get { lock (requests) return requests.ToArray(); } }

            /// <summary>Waits (up to 20 s) until <paramref name="count"/> requests were taken.</summary>
            public void WaitForRequests(int count)
            {
                var end = DateTime.UtcNow.AddSeconds(20);
                lock (requests)
                    while (requests.Count < count)
                        if (DateTime.UtcNow >= end || !Monitor.Wait(requests, end - DateTime.UtcNow)) throw new TimeoutException($"{requests.Count} of {count} requests taken");
            }

            public void Release() => held.TrySetResult();

            async Task Answer(TcpClient client)
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    var buffer = new byte[4096];
                    while (!head.ToString().Contains("\r\n\r\n"))
                    {
                        var read = await stream.ReadAsync(buffer);
                        if (read == 0) return;
                        head.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    }
                    lock (requests) { requests.Add(head.ToString().Split("\r\n")[0]); Monitor.PulseAll(requests); }
                    await held.Task;
                    while (client.Available > 0) await stream.ReadAsync(new byte[client.Available]);   // the body, so closing sends no reset
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                }
            }

            public async ValueTask DisposeAsync()
            {
                Release();
                listener.Stop();
                await server.StartAsync();
            }
        }

        Task IAsyncLifetime.InitializeAsync() => StartAsync();
        async Task IAsyncLifetime.DisposeAsync() { await StopAsync(); File.Delete(SeedPath); }

        // The console the server writes to: each line goes to Lines.
        sealed class Console(ServerFixture fixture) : TextWriter
        {
            readonly StringBuilder partial = new StringBuilder();
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char value)
            {
                lock (fixture.lines)
                {
                    if (value == '\n') { fixture.lines.Add(partial.ToString().TrimEnd('\r')); partial.Clear(); Monitor.PulseAll(fixture.lines); }
                    else partial.Append(value);
                }
            }
        }
    }
}
