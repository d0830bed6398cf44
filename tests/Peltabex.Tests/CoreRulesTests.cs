// Rules of the shared core: the list envelope, status codes, session responses, retries.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Peltabex.Api;
using Peltabex.Data;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace Peltabex.Tests
{
    /// <summary>
    /// Unit tests that run the API's message handlers and data classes directly, with FakeHandler
    /// at the bottom of each handler chain, so no server is involved.
    /// </summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// Stands in for the network at the bottom of a handler chain: each send counts itself,
        /// then returns what the answer function builds or lets that function's exception escape to
        /// the handlers above.
        /// </summary>
        private class FakeHandler : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;
            /// <summary>
            /// Public and writable so a test can read the count after a run and set it back to zero
            /// between runs, as the retry test does.
            /// </summary>
            public int Calls;
            public FakeHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) { _answer = answer; }
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                // Interlocked keeps the count right even if sends overlap on several threads.
                Interlocked.Increment(ref Calls);
                return Task.FromResult(_answer(request));
            }
        }

        [Fact]
        public void ListEnvelopeKeepsHasMoreWhenAbsent()
        {
            // The first payload sets HasMore to true, and the second has no "has_more" key at all,
            // so the assert pins that a missing key keeps the earlier value rather than turning it
            // false.
            var list = new ContactList(JObject.Parse(@"{""has_more"":true,""objects"":[]}"));
            list.LoadData(JObject.Parse(@"{""objects"":[]}"));
            Assert.True(list.HasMore);
        }

        /// <summary>
        /// Each row pairs a status code with the reason the ApiException must carry; 302 has no row
        /// of its own and must come out as UnknownError.
        /// </summary>
        [Theory]
        [InlineData(401, ApiExceptionReason.Unauthorized)]
        [InlineData(404, ApiExceptionReason.NotFound)]
        [InlineData(412, ApiExceptionReason.UnsupportedAppVersion)]
        [InlineData(422, ApiExceptionReason.ValidationFailure)]
        [InlineData(502, ApiExceptionReason.NetworkError)]
        [InlineData(503, ApiExceptionReason.Maintenance)]
        [InlineData(302, ApiExceptionReason.UnknownError)]
        public async Task StatusCodeMapsToReason(int status, ApiExceptionReason reason)
        {
            // Only ExceptionHandler sits over the fake here, so it alone must turn the non-success
            // response into a thrown ApiException.
            var invoker = new HttpMessageInvoker(new ExceptionHandler(new FakeHandler(_ => new HttpResponseMessage((HttpStatusCode)status))));
            var ex = await Assert.ThrowsAsync<ApiException>(() => invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://api.localhost/"), default));
            Assert.Equal(reason, ex.Reason);
        }

        [Fact]
        public async Task RetriesIdempotentRequestsOnNetworkErrorOnly()
        {
            // Every send throws the way a refused connection would, before any response exists.
            var failing = new FakeHandler(_ => throw new HttpRequestException("connection refused"));
            // ExceptionHandler sits under RetryHandler, and the test expects the raw
            // HttpRequestException to come out as an ApiException with reason NetworkError.
            var invoker = new HttpMessageInvoker(new RetryHandler(new ExceptionHandler(failing)));

            var ex = await Assert.ThrowsAsync<ApiException>(() => invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://api.localhost/"), default));
            Assert.Equal(ApiExceptionReason.NetworkError, ex.Reason);
            // A GET is idempotent, so the network error is tried three times in all before the
            // exception comes out.
            Assert.Equal(3, failing.Calls);

            // Resets the count so the POST is measured on its own.
            failing.Calls = 0;
            await Assert.ThrowsAsync<ApiException>(() => invoker.SendAsync(new HttpRequestMessage(HttpMethod.Post, "http://api.localhost/"), default));
            // A POST is not idempotent, so it gets only one attempt even on a network error.
            Assert.Equal(1, failing.Calls);

            // A 404 is a real answer from the server and not a network error, so even a GET must
            // not be sent again.
            var notFound = new FakeHandler(_ => new HttpResponseMessage(HttpStatusCode.NotFound));
            invoker = new HttpMessageInvoker(new RetryHandler(new ExceptionHandler(notFound)));
            await Assert.ThrowsAsync<ApiException>(() => invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://api.localhost/"), default));
            Assert.Equal(1, notFound.Calls);
        }

        /// <summary>
        /// JSON fragment spliced into each session body below, giving a single account whose
        /// subdomain the success case reads back.
        /// </summary>
        private const string Accounts = @"""accounts"":{""objects"":[{""id"":""a1"",""subdomain"":""acme""}]}";

        [Fact]
        public void SessionResponseIsJudgedSuccessPendingOrFailure()
        {
            // Empty credentials, a non-blank token and no challenge must count as a plain success,
            // with the account from the list attached to the session.
            var success = AuthResponse.Build(new SignInCredentials(), new Session(JObject.Parse(@"{""token"":""T1""," + Accounts + "}")));
            Assert.Equal(AuthResponseStatus.Success, success.Status);
            Assert.Equal("acme", success.Session.Account.Subdomain);

            var creds = new SignInCredentials { AccountSubdomain = "acme", Email = "a@b.c", Password = "pw" };
            // The same token plus a "challenge" object means the password was accepted but a code
            // is still owed, and Build writes the challenge id back into the credentials it was
            // given.
            var pending = AuthResponse.Build(creds, new Session(JObject.Parse(
                @"{""token"":""T1""," + Accounts + @",""challenge"":{""id"":""CH9"",""phone_number_suffix"":""42""}}")));
            Assert.Equal(AuthResponseStatus.SuccessPendingChallenge, pending.Status);
            Assert.Equal("CH9", creds.ChallengeId);

            var copy = (SignInCredentials)creds.Copy();   // the copy a response carries keeps its keys to itself
            copy.ChallengeSecret = "1234";
            Assert.Null(creds.ChallengeSecret);

            // A token made only of whitespace counts as no token, so the response fails even
            // though accounts came back.
            var noToken = AuthResponse.Build(creds, new Session(JObject.Parse(@"{""token"":"" ""," + Accounts + "}")));
            Assert.Equal(AuthResponseStatus.Failure, noToken.Status);
            // Build with no session at all must fail as well.
            Assert.Equal(AuthResponseStatus.Failure, AuthResponse.Build(creds).Status);
        }
    }
}
