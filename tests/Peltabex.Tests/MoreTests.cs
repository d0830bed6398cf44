// The More tab's jobs through the phone: the More tab, developer mode and tools, feedback to the relay (also from the sign-in
// and offline screens), the floating New button and web links. The offline page's Retry is StartTests'.
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Peltabex.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, which matters because a test here
    /// stops and restarts the shared server.
    /// </summary>
    [Collection("app")]
    public class MoreTests(ServerFixture server)
    {
        /// <summary>
        /// Used where a screen follows an app restart or waits out a failed network call.
        /// </summary>
        static readonly TimeSpan Long = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Shared by every feedback path: the form must open with Save disabled, and a null email
        /// leaves the email field as it was filled in.
        /// </summary>
        static void WriteFeedback(Phone phone, string email, string message)
        {
            Assert.Contains("Toolbar: Save (disabled)", phone.WaitFor("How can we help?"));
            // The email entry is the line numbered one past the "> Email" row, so that number is
            // sent with the type command.
            if (email != null) phone.Send($"type {phone.Number("> Email") + 1} {email}");
            phone.Type("How can we help?", message);
            phone.Tap("Toolbar: Save");
        }

        [Fact]
        public void MoreTabThenSevenVersionTapsGiveDeveloperToolsAfterRestart()
        {
            // Kept so the later phones start on the same data directory and find the saved sign-in
            // and developer flag.
            string dataDir;
            using (var phone = new Phone(server))
            {
                dataDir = phone.DataDir;
                Assert.Contains("Link: New", phone.SignIn("more", "nia@more.example", "secret"));
                phone.Tap("Tab: tab_more");
                var more = phone.WaitFor("Sign Out");
                foreach (var row in new[] { "Nia Noavatar", "nia@more.example", "> Tags", "> Current Account | More Inc",
                    "> Switch Accounts", "> Help & Feedback", "> Version | 2.1 (45)" }) Assert.Contains(row, more);
                // The floating New link is not shown on the More tab.
                Assert.DoesNotContain("Link: New", more);
                Assert.DoesNotContain("Developer Tools", more);
                // Six taps on Version must pass with no alert; only the seventh turns developer
                // mode on.
                for (var i = 1; i < 7; i++) { phone.Tap("> Version"); Assert.DoesNotContain("Alert", phone.Screen); }
                phone.Tap("> Version");
                Assert.Contains("Restart to take effect", phone.WaitFor("Developer Mode Engaged"));
                // Dismissing the alert still leaves the tools hidden, because they appear only
                // after a restart.
                phone.Tap("[🖖]");
                Assert.DoesNotContain("Developer Tools", phone.Screen);
                phone.Quit();
            }
            // Same data directory, so the session and developer flag saved before quitting come
            // back.
            using (var phone = new Phone(server, dataDir))
            {
                phone.WaitFor("Tab: tab_more", Long);
                phone.Tap("Tab: tab_more");
                phone.WaitFor("> Developer Tools");
                phone.Tap("> Developer Tools");
                phone.WaitFor("> View Logs");
                phone.Tap("> View Logs");
                var logs = phone.WaitFor("**** Boot");
                Assert.Contains("Toolbar: Refresh", logs);
                Assert.Matches(@"#\d+ <- 200 OK", logs);   // logged text shows as written, "<" and all
                System.Threading.Thread.Sleep(1500);   // the log file is flushed each second
                phone.Tap("Toolbar: Refresh");
                // This line is written when the log page first appears, so finding it after
                // Refresh shows the page reread the flushed file.
                phone.WaitFor("LogViewerPage] Invoked OnAppearing");
                phone.Send("back");
                // Turning developer mode off also waits for a restart, which the third phone
                // checks.
                phone.Tap("> Disable Developer Mode");
                Assert.Contains("Restart app to take effect", phone.WaitFor("Developer Mode Disengaged"));
                phone.Quit();
            }
            using (var phone = new Phone(server, dataDir))
            {
                phone.WaitFor("Tab: tab_more", Long);
                phone.Tap("Tab: tab_more");
                Assert.DoesNotContain("Developer Tools", phone.WaitFor("Sign Out"));
            }
        }

        [Fact]
        public void FeedbackIsFilledInAndReachesTheRelayWithTheLogs()
        {
            using var phone = new Phone(server);
            phone.SignIn("more", "mo@more.example", "secret");
            phone.Tap("Tab: tab_more");
            phone.WaitFor("Mo Reyes");
            phone.Tap("> Help & Feedback");
            var form = phone.WaitFor("How can we help?");
            foreach (var value in new[] { "Entry: Mo Reyes", "Entry: mo@more.example", "Entry: more.accounts.example" }) Assert.Contains(value, form);
            // Counts console lines before sending, so the wait below skips FEEDBACK lines from
            // earlier tests.
            var since = server.Lines.Length;
            // A null email keeps the address the form filled in from the signed-in user.
            WriteFeedback(phone, null, "Where are my tags?");
            phone.WaitFor("Loading: Sending Feedback...");
            // The server prints each feedback it receives as one FEEDBACK line of JSON, and group
            // 1 captures that JSON.
            var sent = server.WaitForConsole(new Regex("^FEEDBACK (.*)$"), since: since).Groups[1].Value;
            Assert.Contains("\"Name\":\"Mo Reyes\",\"Email\":\"mo@more.example\",\"AccountUrl\":\"more.accounts.example\"", sent);
            Assert.Contains("\"Body\":\"Where are my tags?\",\"Category\":\"Mobile Feedback\",\"Attachment\":\"logs.txt\"", sent);
            // A zero-byte attachment would mean the log file went out empty, so the name alone is
            // not enough.
            Assert.DoesNotContain("\"AttachmentBytes\":0", sent);
            // After sending, the app returns to the More tab.
            Assert.Contains("Tab: tab_more *", phone.WaitFor("> Help & Feedback"));
        }

        [Fact]
        public void FeedbackFromTheSignInScreenGoesWithoutAName()
        {
            using var phone = new Phone(server);
            // EnterAccount stops at the password screen, so no user is signed in and name and
            // account URL go out empty.
            phone.EnterAccount("more");
            phone.Tap("Toolbar: Help");
            var since = server.Lines.Length;
            WriteFeedback(phone, "lost@more.example", "Cannot sign in");
            var sent = server.WaitForConsole(new Regex("^FEEDBACK (.*)$"), since: since).Groups[1].Value;
            Assert.Contains("\"Name\":\"\",\"Email\":\"lost@more.example\",\"AccountUrl\":\"\"", sent);
            // After sending, the app returns to the password screen it came from.
            phone.WaitFor("Password:");
        }

        [Fact]
        public async System.Threading.Tasks.Task OfflineHelpFeedbackFailsWhileTheRelayIsDown()
        {
            // With the server stopped the app cannot reach it at start and shows the Network Error
            // page, whose Help button opens the same form.
            await server.StopAsync();
            // The finally block restarts the server even if a step fails, so later tests in the
            // collection find it running.
            try
            {
                using var phone = new Phone(server);
                Assert.Contains("[Help]", phone.WaitFor("Network Error", Long));
                phone.Tap("[Help]");
                WriteFeedback(phone, "off@more.example", "No network");
                // Sending fails too, since the feedback goes through the stopped server.
                phone.WaitFor("Sending Feedback failed, please try again", Long);
                phone.Tap("[OK]");
                // The typed message survives the failure, so the user can send it again.
                Assert.Contains("How can we help?: No network", phone.WaitFor("Toolbar: Save"));
            }
            finally { await server.StartAsync(); }
        }

        [Fact]
        public void NewButtonOffersWhatFitsAndCancelDoesNothing()   // on a contact it offers New Note: ActivityTests
        {
            using var phone = new Phone(server);
            phone.SignIn("more", "nia@more.example", "secret");
            phone.Tap("Link: New");
            var sheet = phone.WaitFor("Action sheet");
            foreach (var choice in new[] { "[New Person]", "[New Company]", "[New Task]", "[Cancel]" }) Assert.Contains(choice, sheet);
            // Signed in with no contact open, so New Note is not offered.
            Assert.DoesNotContain("New Note", sheet);
            phone.Tap("[Cancel]");
            // Cancel leaves the Recent Activity page as it was.
            Assert.Contains("Title: Recent Activity", phone.WaitFor("Link: New"));
        }

        [Fact]
        public void WebLinksOpenInTheBrowser()
        {
            using var phone = new Phone(server);
            // The welcome screen's link opens the browser before any sign-in.
            phone.WaitFor("[Learn more]");
            phone.Tap("[Learn more]");
            phone.WaitFor("Browser opens https://product.example/");
            phone.SignIn("more", "nia@more.example", "secret");
            phone.Tap("Tab: tab_contacts");
            phone.WaitFor("Ola Contact");
            phone.Tap("Ola Contact");
            // The contact's web address shows as a tappable link on its page.
            phone.WaitFor("https://ola.example/shop");
            phone.Tap("https://ola.example/shop");
            phone.WaitFor("Browser opens https://ola.example/shop");
        }
    }
}
