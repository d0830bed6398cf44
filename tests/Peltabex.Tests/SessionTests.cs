// The session jobs through the phone: sign in with its mistakes, two-factor, account and password help with
// the guest pass link, restore, switch account, sign out. Seed: Seeds/Session.json.
using System.Text.RegularExpressions;
using Xunit;

namespace Peltabex.Tests
{
    /// <summary>
    /// Shares the "app" collection so these run one at a time with the other tests that stop and
    /// restart the server.
    /// </summary>
    [Collection("app")]
    public class SessionTests(ServerFixture server)
    {
        [Fact]
        public void SignInWithItsMistakes()
        {
            using var phone = new Phone(server);
            phone.WaitFor("[Learn more]");
            phone.Tap("[Sign In]");
            // Next stays disabled until an account name is typed.
            Assert.Contains("[Next] (disabled)", phone.WaitFor("[Help finding your account]"));
            phone.Type("your-account.example", "nosuch");
            phone.Tap("[Next]");
            // An unknown account first brings an alert naming it.
            Assert.Contains("Couldn't find the account \"nosuch\"", phone.WaitFor("Alert: Account not found"));
            phone.Tap("[OK]");
            // Trying the same name again brings a prompt offering help, and No returns to the form
            // with the name still typed.
            phone.Tap("[Next]");
            phone.WaitFor("Account not found. Need help?");
            phone.Tap("[No]");
            // The entry is now labelled by its text, so it is found as "Entry: nosuch".
            phone.Type("Entry: nosuch", "sess");
            phone.Tap("[Next]");
            // Sign In stays disabled until both email and password are typed, checked once after
            // each.
            Assert.Contains("[Sign In] (disabled)", phone.WaitFor("Password:"));
            phone.Type("Email:", "sid@sess.example");
            Assert.Contains("[Sign In] (disabled)", phone.Screen);
            phone.Type("Password:", "wrong");
            phone.Tap("[Sign In]");
            // A wrong password offers help the same way, and No returns to the form.
            phone.WaitFor("Incorrect login. Need help?");
            phone.Tap("[No]");
            phone.Type("Password:", "secret");
            phone.Tap("[Sign In]");
            phone.WaitFor("Olga One");
        }

        [Fact]
        public async System.Threading.Tasks.Task TwoFactorServerErrorWrongCodeThenNewCode()
        {
            using var phone = new Phone(server);
            // Counts console lines before sign-in, so the SMS wait finds this test's code and not
            // an earlier one.
            var since = server.Lines.Length;
            phone.EnterAccount("sess");
            phone.Type("Email:", "tia@sess.example");
            phone.Type("Password:", "secret");
            phone.Tap("[Sign In]");
            phone.WaitFor("phone number ending with 77");
            // The server prints each code it sends, and the number must be the user's phone ending
            // in 77.
            var sms = new Regex(@"^SMS code (\d{4}) to \+15550177");
            var code = int.Parse(server.WaitForConsole(sms, since: since).Groups[1].Value);
            await using (var held = await server.HoldRequestsAsync())   // the code's check fails on the server: said, and the code can be typed again
            {
                held.Release();
                phone.Type("Code:", code.ToString("D4"));
                phone.WaitFor("Alert: An error occured");
                phone.Tap("[OK]");
                // After the error the typed code is still there, so it can be sent again.
                Assert.Contains($"#1 Code: {code:D4}\n", phone.WaitFor("[Send a new code]"));
            }
            // Counts again so the code waited for below is the newly sent one.
            since = server.Lines.Length;
            // Adding one and wrapping to four digits makes the code surely wrong: 9999 becomes
            // 0000.
            phone.Type("Code:", ((code + 1) % 10000).ToString("D4"));
            phone.WaitFor("Alert: Wrong Code");
            phone.Tap("[Try Again]");
            // A wrong code clears the field.
            Assert.Contains("Code: ____", phone.WaitFor("[Send a new code]"));
            phone.Tap("[Send a new code]");
            phone.WaitFor("New code sent");
            var fresh = server.WaitForConsole(sms, since: since).Groups[1].Value;
            phone.Tap("[OK]");
            phone.Type("Code:", fresh);
            // The More tab appears only once sign-in is complete.
            phone.WaitFor("Tab: tab_more");
        }

        [Fact]
        public void AccountHelpAndGuestPassLink()
        {
            using var phone = new Phone(server);
            // Counts lines first so both the mail and the guest pass below come from this test.
            var since = server.Lines.Length;
            phone.WaitFor("[Learn more]");
            phone.Tap("[Sign In]");
            phone.WaitFor("[Help finding your account]");
            phone.Tap("[Help finding your account]");
            phone.Type("Email:", "sid@sess.example");
            phone.Tap("[Send]");
            phone.WaitFor("Check your email");
            // The account help mail lists every account that email belongs to.
            server.WaitForConsole(new Regex(@"^MAIL to sid@sess\.example: accounts sess \(Session One\), sess2"), since: since);
            phone.Tap("[OK]");
            phone.Type("your-account.example", "sess");
            phone.Tap("[Next]");
            phone.WaitFor("[Forgot password?]");
            phone.Tap("[Forgot password?]");
            phone.Type("Email:", "sid@sess.example");
            phone.Tap("[Send]");
            phone.WaitFor("Check your email");
            // Forgot password sends a guest pass link, captured up to the first whitespace.
            var link = server.WaitForConsole(new Regex(@"^GUEST PASS for sid@sess\.example \(sess\): (\S+)"), since: since).Groups[1].Value;
            phone.Tap("[OK]");
            // Opening that link on the phone signs in with no password typed.
            phone.Send("open " + link);
            phone.WaitFor("Olga One");
        }

        [Fact]
        public async System.Threading.Tasks.Task RestoresUntilTheServerForgetsTheToken()
        {
            string dir;
            using (var phone = new Phone(server))
            {
                phone.SignIn("sess", "sid@sess.example", "secret");
                // Kept so the later phones restore from the same saved session.
                dir = phone.DataDir;
                phone.Quit();
            }
            using (var phone = new Phone(server, dir))
            {
                phone.WaitFor("Olga One");
                // Output is everything the phone printed, so the welcome screen never showed, not
                // even briefly.
                Assert.DoesNotContain("[Learn more]", phone.Output);
                phone.Quit();
            }
            await server.StopAsync();   // a fresh server knows no tokens
            await server.StartAsync();
            // The saved token is no longer known, so the app falls back to the welcome screen.
            using (var phone = new Phone(server, dir))
                phone.WaitFor("[Learn more]");
        }

        [Fact]
        public void SwitchesToTheOtherAccount()
        {
            using var phone = new Phone(server);
            phone.SignIn("sess", "sid@sess.example", "secret");
            phone.Tap("Tab: tab_more");
            phone.Tap("Switch Accounts");
            // The seeded user also belongs to a second account, listed with name and subdomain.
            phone.WaitFor("Session Two | sess2");
            phone.Tap("Session Two");
            phone.WaitFor("Walt Two");
            phone.Tap("Tab: tab_more");
            Assert.Contains("Current Account | Session Two", phone.WaitFor("[Sign Out]"));
        }

        [Fact]
        public void SignOutRevokesTheSessionAndStaysAfterRestart()
        {
            string dir;
            using (var phone = new Phone(server))
            {
                phone.SignIn("sess", "sid@sess.example", "secret");
                // Counted after sign-in, so the revoke request found below comes from signing out.
                var revoked = server.Lines.Length;
                phone.Tap("Tab: tab_more");
                phone.Tap("[Sign Out]");
                // The first Sign Out only opens an action sheet that asks again.
                phone.WaitFor("Action sheet");
                phone.Tap("[Sign Out]");
                phone.WaitFor("[Learn more]");
                // Signing out must send the revoke request to the server.
                server.WaitForRequest("POST api.localhost /mobile_api/sessions/revoke", revoked);
                dir = phone.DataDir;
                phone.Quit();
            }
            var since = server.Lines.Length;
            using (var again = new Phone(server, dir))
                again.WaitFor("[Learn more]");
            // After a restart the signed-out phone must make no call to sessions/authenticate.
            Assert.DoesNotContain(server.Lines[since..], l => l.Contains("sessions/authenticate"));
        }
    }
}
