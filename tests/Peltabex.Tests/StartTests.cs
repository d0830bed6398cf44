// The start job through the phone: loading page, then welcome; offline page and Retry. Sign-out and its revoke: SessionTests.
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Peltabex.Tests
{
    [Collection("app")]
    public class StartTests(ServerFixture server)
    {
        [Fact]
        public void StartsOnLoadingPageThenWelcome()
        {
            using var phone = new Phone(server);
            var welcome = phone.WaitFor("[Learn more]");
            Assert.Contains("#1 [Sign In]", welcome);
            // A screen before the welcome page, if any printed, is the loading page (its spinner only).
            var first = Regex.Matches(phone.Output, @"--- screen ---\n(.*?)--- end ---", RegexOptions.Singleline)[0].Groups[1].Value;
            Assert.True(first == welcome || first.Contains("(loading)"), first);
        }

        [Fact]
        public async Task OfflinePageThenRetryLeadsToWelcome()
        {
            await server.StopAsync();
            try
            {
                using var phone = new Phone(server);
                phone.WaitFor("(loading)");
                var offline = phone.WaitFor("Network Error", TimeSpan.FromSeconds(60));
                Assert.Contains("Retry", offline);
                await server.StartAsync();
                phone.Tap("Retry");
                phone.WaitFor("[Learn more]", TimeSpan.FromSeconds(40));
            }
            finally { await server.StartAsync(); }
        }
    }
}
