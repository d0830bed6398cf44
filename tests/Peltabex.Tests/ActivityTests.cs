// The activity jobs through the app's screens: the feed, a recording, a comment, a new note (seed Seeds/Activity.json).
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Peltabex.Tests
{
    [Collection("app")]
    public class ActivityTests(ServerFixture server)
    {
        /// <summary>
        /// Waits for the first feed row, so every test starts on a loaded feed.
        /// </summary>
        Phone SignedIn(string subdomain = "feed", string email = "ann@feed.example")
        {
            var phone = new Phone(server);
            phone.SignIn(subdomain, email, "secret");
            phone.WaitFor("Ann Feed emailed Bob Buyer about Carla Client");
            return phone;
        }

        [Fact]
        public void FeedShowsNewestFirstPagesOlderAndRefreshes()
        {
            using var phone = SignedIn();
            var screen = phone.Screen;
            // Header, preview, last comment.
            Assert.Contains("> Ann Feed emailed Bob Buyer about Carla Client ", screen);
            Assert.Contains("| Spring offer Offer & prices: https://offer.example/spring | Ann Feed • ", screen);
            Assert.Contains("Price list sent", screen);
            Assert.Contains("Ann Feed left a note about Bob Buyer", screen);
            // Newest first: the Spring offer recording is listed above the call note.
            Assert.True(screen.IndexOf("Spring offer") < screen.IndexOf("Called Bob about the renewal."));
            // Ten rows are on screen out of the 25 that the first request loaded, which matches
            // limit=25.
            Assert.Contains("(rows 1-10 of 25, scroll for more)", screen);
            // Two scrolls reach the end of the loaded rows and fetch the next, older page.
            phone.Send("scroll");
            phone.Send("scroll");
            // 28 seeded (29 once the note test ran): the second page holds the rest, oldest last.
            phone.WaitFor(new Regex(@"> Ben Feed left a note about Bob Buyer [^|]+ \| Oldest note \| Ann Feed • [^\n]+First!\n.*\n\(rows 21-2\d of 2\d\)\n"));
            // Older pages are requested with before_timestamp, and a refresh with after_timestamp.
            server.WaitForConsole(new Regex(@"GET feed\.localhost /mobile_api/recordings\?limit=25&before_timestamp=\d+ 200"));
            phone.Send("refresh");
            server.WaitForConsole(new Regex(@"GET feed\.localhost /mobile_api/recordings\?limit=25&after_timestamp=\d+ 200"));
            // After the refresh the view is back at the first rows.
            phone.WaitFor("(rows 1-10 of");
        }

        [Fact]
        public void EmptyAccountSaysNoActivityYet()
        {
            using var phone = new Phone(server);
            phone.SignIn("feedempty", "eve@feedempty.example", "secret");
            phone.WaitFor("No Activity yet!");
        }

        [Fact]
        public void RecordingShowsBodyCommentsAndFollowsLinks()
        {
            using var phone = SignedIn();
            phone.Tap("Spring offer");
            var screen = phone.WaitFor("Link: https://offer.example/spring");
            Assert.Contains("Title: Email", screen);
            Assert.Contains("Spring offer\nOffer & prices:\nhttps://offer.example/spring", screen);
            // Comments are listed newest first: Ben's reply appears above Ann's.
            Assert.Matches(@"> Ben Feed \| [^|]+ \| Looks good[\s\S]*> Ann Feed \| [^|]+ \| Price list sent", screen);
            phone.Tap("Link: https://offer.example/spring");
            phone.WaitFor("Browser opens https://offer.example/spring");
            phone.Tap("Link: Carla Client");
            phone.WaitFor("Title: Carla Client");
            // Tapping the contact link must open the details without a crash showing in the
            // output.
            Assert.DoesNotContain("Unhandled exception", phone.Output);
        }

        [Fact]
        public async Task CommentSavesAndAServerErrorKeepsTheDraft()
        {
            using var phone = SignedIn();
            phone.Tap("Called Bob about the renewal.");
            phone.WaitFor("Follow up Friday");
            phone.Tap("[Add Comment]");
            // Save stays disabled while the comment is empty.
            Assert.Contains("[Save] (disabled)", phone.WaitFor("Write a comment: ____"));
            phone.Type("Write a comment", "Great call");
            phone.Tap("[Save]");
            phone.WaitFor(new Regex(@"> Ann Feed \| [^|]+ \| Great call\n[\s\S]*\[Add Comment\]"));
            server.WaitForRequest("POST feed.localhost /mobile_api/recordings/feed-r2/comments");

            // The server now holds the next request, then answers 500; Add Comment meanwhile leaves the save alone.
            await using (var held = await server.HoldRequestsAsync())
            {
                phone.Tap("[Add Comment]");
                phone.WaitFor("Write a comment: ____");
                phone.Type("Write a comment", "Second try");
                phone.Tap("[Save]");
                // The comment appears at once, marked Saving..., while the server still holds the
                // request.
                phone.WaitFor(new Regex(@"> Ann Feed \| [^|]+ \| Saving\.\.\. \| Second try"));
                // Tapping Add Comment during the save must neither clear the draft nor send it
                // again.
                phone.Tap("[Add Comment]");
                held.Release();
                // After the 500 answer, the pending comment leaves the list and the error alert
                // shows.
                Assert.DoesNotContain("| Second try", phone.WaitFor("*** Alert: Error saving comment ***"));
                phone.Tap("OK");
                // Closing the alert puts the unsent text back into the comment box.
                phone.WaitFor("Write a comment: Second try");
            }
            Assert.DoesNotContain("Unhandled exception", phone.Output);
        }

        [Fact]
        public async Task NewNoteOnAContactShowsInItsActivity()
        {
            using var phone = SignedIn();
            phone.Tap("Link: Bob Buyer");
            phone.WaitFor("Title: Bob Buyer");
            phone.Tap("Link: New");
            phone.Tap("[New Note]");
            phone.WaitFor(new Regex(@"^Title: New Note\n[\s\S]*Regarding Bob Buyer"));
            // Saving an empty note fails validation first.
            phone.Tap("Toolbar: Save");
            phone.WaitFor("*** Alert: Data invalid ***");
            phone.Tap("Ok");
            phone.Type("Editor", "Met Bob at the fair");
            // Going back with text asks before discarding; No stays in the editor, so the next
            // Save still has the text.
            phone.Send("back");
            phone.WaitFor("Are you sure you want to discard your unsaved changes?");
            phone.Tap("No");
            phone.Tap("Toolbar: Save");
            phone.WaitFor(new Regex(@"Title: Bob Buyer[\s\S]*> Ann Feed left a note about Bob Buyer [^|]+ \| Met Bob at the fair"));
            server.WaitForRequest("POST feed.localhost /mobile_api/recordings");
            phone.Send("back");
            phone.WaitFor("Title: Recent Activity");
            phone.Send("refresh");
            // After a refresh, the new note shows on the feed as row #6.
            phone.WaitFor(new Regex(@"#6 > Ann Feed left a note about Bob Buyer [^|]+ \| Met Bob at the fair"));

            // A second Save while the first is running saves nothing more (the server holds the first, then answers 500).
            phone.Tap("Link: Bob Buyer");
            phone.WaitFor("Title: Bob Buyer");
            phone.Tap("Link: New");
            phone.Tap("[New Note]");
            phone.WaitFor("Title: New Note");
            phone.Type("Editor", "Bob called back");
            // await using releases the hold when the test ends.
            await using var held = await server.HoldRequestsAsync();
            phone.Tap("Toolbar: Save");
            phone.Tap("Toolbar: Save");
            held.WaitForRequests(1);
            // The pause gives a second save time to reach the server, so Single proves that none
            // was sent.
            System.Threading.Thread.Sleep(1000);
            Assert.Single(held.Requests);
            held.Release();
            phone.WaitFor("*** Alert: Error saving note ***");
        }
    }
}
