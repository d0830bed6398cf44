// The contact jobs through the phone, on Seeds/Contacts.json: recent contacts, search, details, field
// actions, create, edit, tags.
using System.Text.RegularExpressions;
using Xunit;

namespace Peltabex.Tests
{
    [Collection("app")]
    public class ContactsTests(ServerFixture server)
    {
        /// <summary>
        /// Unlike the activity tests, this waits for no screen; each caller waits for what it
        /// needs.
        /// </summary>
        Phone SignedIn(string sub = "cont", string email = "cora@cont.example")
        {
            var phone = new Phone(server);
            phone.SignIn(sub, email, "secret");
            return phone;
        }

        /// <summary>A screen with this title that shows this text.</summary>
        static Regex On(string title, string text) => new Regex($@"^Title: {Regex.Escape(title)}\n[\s\S]*{Regex.Escape(text)}");

        /// <summary>Types into the entry of the editor row <paramref name="row"/>.</summary>
        static void Fill(Phone phone, string row, string text) => phone.Send($"type {phone.Number("> " + row) + 1} {text}");

        /// <summary>
        /// Waits for Ann's background text, which means her details have loaded.
        /// </summary>
        static void OpenAnn(Phone phone)
        {
            phone.Tap("Tab: tab_contacts");
            phone.WaitFor("> Globex Corp");
            phone.Tap("> Ann Lee");
            phone.WaitFor(On("Ann Lee", "Met at the trade fair."));
        }

        [Fact]
        public void RecentContactsShowNameAndSummary()
        {
            using var phone = SignedIn();
            phone.Tap("Tab: tab_contacts");
            // Waits for the last row, Cy Park, so the checks below see the whole list.
            var list = phone.WaitFor(On("Recent Contacts", "> Cy Park"));
            Assert.Contains("> Ann Lee CEO at Globex Corp", list);
            Assert.DoesNotContain("row failed", list);
        }

        [Fact]
        public void EmptyAccountSaysNoContactsYet()
        {
            using var phone = SignedIn("contempty", "ed@contempty.example");
            phone.Tap("Tab: tab_contacts");
            phone.WaitFor(On("Recent Contacts", "No Contacts yet!"));
        }

        [Fact]
        public void SearchListsTheLatestTermsMatches()
        {
            using var phone = SignedIn();
            phone.Tap("Toolbar: toolbar_search");
            phone.WaitFor("Search for a person or company");
            // Console lines counted before typing, so the request check only looks at lines logged
            // after this point.
            var since = server.Lines.Length;
            phone.Type("Search for a person", "glo");
            phone.Type("Search for a person", "bo");
            // With "glo" typed and then "bo", only the last term's results may show, so Ann Lee, a
            // "glo" match, must be gone.
            Assert.DoesNotContain("Ann Lee", phone.WaitFor(On("Search", "> Bo Li")));
            server.WaitForRequest("GET cont.localhost /mobile_api/contacts?q=bo", since);
            phone.Type("Search for a person", "");
            // Clearing the term empties the results back to the blank search screen.
            Assert.DoesNotContain("> Bo Li", phone.WaitFor("company: ____"));
            phone.Type("Search for a person", "li");
            phone.WaitFor("> Bo Li");
            phone.Tap("> Bo Li");
            phone.WaitFor(On("Bo Li", "Company  Globex Corp"));
        }

        [Fact]
        public void DetailsShowEveryFieldTabsAndPeople()
        {
            using var phone = SignedIn();
            OpenAnn(phone);
            var details = phone.Screen;
            // One row for each kind of field; labels and values are separated by two spaces.
            foreach (var row in new[] { "CEO at Globex Corp", " vip", " customer", "Company  Globex Corp", "Mobile  ", "555-0199",
                "Work  ann@globex.example", "Work  https://globex.example/ann", "Work  1 Main St #4 Springfield IL, 62701 US",
                "Twitter  @annlee", "LinkedIn  /in/annlee", "skype (Work)  annlee", "Birthday  May 1", "Tier  big" })
                Assert.Contains(row, details);
            phone.Tap("[Activity]");
            phone.WaitFor("Ann liked the demo.");
            phone.Tap("[Tasks]");
            phone.WaitFor("Call Ann back");
            phone.Tap("[Details]");
            phone.WaitFor("Met at the trade fair.");
            var since = server.Lines.Length;
            phone.Send("refresh");
            // A refresh must fetch cont-c1 again from the server.
            server.WaitForRequest("GET cont.localhost /mobile_api/contacts/cont-c1", since);
            phone.Send("back");
            phone.Tap("> Globex Corp");
            // The company page offers a link listing its people, with their count.
            phone.WaitFor(On("Globex Corp", "Show all 2 People"));
            phone.Tap("Show all 2 People");
            Assert.Contains("> Ann Lee", phone.WaitFor("> Bo Li"));
        }

        [Fact]
        public void FieldsOpenWhatThePhoneWouldStart()
        {
            using var phone = SignedIn();
            OpenAnn(phone);
            phone.Tap("555-0100");
            phone.Tap("[Phone Call]");
            // A phone row offers call or message; a call opens DIAL with a tel: URI ending in the
            // number.
            phone.WaitFor(new Regex("^Phone opens android.intent.action.DIAL tel:.*555-0100$"));
            // Waits until Ann's details are back, with the "#6 vip" row, before the next tap.
            phone.WaitFor(On("Ann Lee", "#6 vip"));
            phone.Tap("555-0100");
            phone.Tap("[Message]");
            phone.WaitFor(new Regex("^Phone opens android.intent.action.SENDTO sms:.*555-0100$"));
            // Each pair is the text to tap and what the phone reports opening. The email gets a
            // BCC drop address. The address is encoded into a geo query, so "1 Main St
            // #4,Springfield,IL,62701,US" becomes "%234" and "%2C" for the hash and commas, while
            // spaces stay.
            foreach (var (field, opens) in new[] {
                ("ann@globex.example", "SENDTO mailto:ann@globex.example (EMAIL: ann@globex.example; BCC: dropbox-cora@cont.example)"),
                ("1 Main St", "VIEW geo:0,0?q=1 Main St %234%2CSpringfield%2CIL%2C62701%2CUS"),
                ("globex.example/ann", "Browser opens https://globex.example/ann"),
                ("@annlee", "VIEW https://twitter.com/annlee"), ("/in/annlee", "VIEW https://www.linkedin.com/in/annlee") })
            {
                phone.WaitFor(On("Ann Lee", "#6 vip"));
                phone.Tap(field);
                phone.WaitFor(opens);
            }
        }

        [Fact]
        public void CreatePersonWithCompanyAndFields()
        {
            using var phone = SignedIn();
            phone.Tap("Link: New");
            phone.Tap("[New Person]");
            phone.WaitFor(On("New Person", "Add Phone"));
            // An empty form fails on the missing name before anything is sent.
            phone.Tap("Toolbar: Save");
            phone.WaitFor("Name cannot be blank");
            phone.Tap("[Ok]");
            Fill(phone, "Name", "Dee Vine");
            Fill(phone, "Title", "CFO");
            phone.Tap("> Company");
            phone.WaitFor("Search for a company");
            phone.Type("Search for a company", "glo");
            // A company search lists matches, plus a row that creates a new company from the term.
            Assert.Contains("> New Company: glo", phone.WaitFor("> Globex Corp"));
            phone.Tap("> Globex Corp");
            phone.WaitFor("Company | Globex Corp");
            phone.Tap("Add Phone");
            phone.Type("555-0123", "(217) 555-0300");
            // Number finds the screen row of the number entry; the row before it is the label,
            // which opens the label choices.
            phone.Send($"tap {phone.Number("555-0123") - 1}");
            phone.Tap("[Mobile]");
            phone.Tap("Add Email");
            phone.Type("someone@example.com", "dee@");
            phone.Tap("Toolbar: Save");
            // A bad email is caught when saving, and the form stays open.
            phone.WaitFor("'dee@' is not a valid email address");
            phone.Tap("[Ok]");
            phone.Type("someone@example.com", "dee@globex.example");
            var since = server.Lines.Length;
            phone.Tap("Toolbar: Save");
            var details = phone.WaitFor(On("Dee Vine", "CFO at Globex Corp"));
            Assert.Contains("Mobile  (217) 555-0300", details);
            Assert.Contains("Work  dee@globex.example", details);
            // Creating a contact is a POST to the collection.
            server.WaitForRequest("POST cont.localhost /mobile_api/contacts", since);
        }

        [Fact]
        public void EditAddressBackgroundAndListFieldAskingBeforeDiscard()
        {
            using var phone = SignedIn();
            phone.Tap("Tab: tab_contacts");
            phone.WaitFor("> Initech");
            phone.Tap("> Initech");
            phone.WaitFor(On("Initech", "[Details]"));
            phone.Tap("Toolbar: Edit");
            phone.WaitFor(On("Edit Company", "Add Address"));
            phone.Tap("Add Address");
            // Adding an address opens a page of its own, with Save returning to the company
            // editor.
            phone.WaitFor(On("New Address", "Country"));
            Fill(phone, "Street", "1 Ring St");
            Fill(phone, "City", "Vienna");
            phone.Tap("> Country");
            phone.WaitFor(On("Country", "> Austria"));
            phone.Tap("> Austria");
            phone.WaitFor("Country | Austria");
            phone.Tap("Toolbar: Save");
            // The address summary shows the country as a code: Austria becomes AT.
            phone.WaitFor(On("Edit Company", "1 Ring St Vienna AT"));
            // Tapping the current background text opens its editor.
            phone.Tap("best of times");
            phone.WaitFor(On("Edit Background", "Editor:"));
            phone.Type("Editor:", "Founded 1999.");
            phone.Tap("Toolbar: Save");
            phone.WaitFor(On("Edit Company", "Founded 1999."));
            phone.Tap("> Tier");
            phone.WaitFor(On("Tier", "> Big customer"));
            phone.Tap("> Big customer");
            phone.WaitFor(On("Edit Company", "Tier | Big customer"));
            phone.Send("back");
            phone.WaitFor("discard your unsaved changes");
            // No keeps the editor and all its unsaved changes.
            phone.Tap("[No]");
            Assert.StartsWith("Title: Edit Company", phone.Screen);
            var since = server.Lines.Length;
            phone.Tap("Toolbar: Save");
            var details = phone.WaitFor(On("Initech", "Founded 1999."));
            Assert.Contains("1 Ring St Vienna AT", details);
            Assert.Contains("Tier  big", details);
            Assert.Contains("Work  555-0177", details);   // a local number is kept as it was
            // Editing an existing company is a PUT to its id.
            server.WaitForRequest("PUT cont.localhost /mobile_api/contacts/cont-c5", since);
            phone.Tap("Toolbar: Edit");
            // Reopening the editor shows the saved tier as the chosen one.
            phone.WaitFor(On("Edit Company", "Tier | Big customer"));
        }

        [Fact]
        public void TagsListTheirContactsPagedAndSearchable()
        {
            using var phone = SignedIn();
            phone.Tap("Tab: tab_more");
            phone.Tap("> Tags");
            // Tags are grouped under letter headers.
            Assert.Contains("-- L --", phone.WaitFor("> vip"));
            phone.Tap("> lead");
            phone.WaitFor(On("lead", "> Lead 10"));
            // Back on Tags, which reloads its list, the first tap opens the tag.
            var since = server.Lines.Length;
            phone.Send("back");
            // Waits for the tags request to be logged, so the tap lands on the reloaded list.
            server.AwaitRequest("GET cont.localhost /mobile_api/tags", since);
            phone.Tap("> lead");
            phone.WaitFor(On("lead", "> Lead 10"));
            since = server.Lines.Length;
            phone.Send("scroll");
            phone.Send("scroll");
            // Lead 27 appears only after two scrolls have loaded the tag's second page.
            phone.WaitFor(On("lead", "> Lead 27"));
            server.WaitForConsole(new Regex(@"^HTTP GET cont.localhost /mobile_api/tags/contacts\?tag=lead&limit=25&before_timestamp=\d+ 200$"), since: since);
            phone.Type("Search for a person", "26");
            Assert.DoesNotContain("Lead 25", phone.WaitFor(On("lead", "> Lead 26")));
            // A search inside a tag sends both the term and the tag.
            server.WaitForRequest("GET cont.localhost /mobile_api/contacts?q=26&tags=lead", since);
            phone.Tap("> Lead 26");
            phone.WaitFor(new Regex(@"^Title: Lead 26\n[\s\S]*#\d+ lead\n"));
            // Tapping the tag on a contact opens that tag's list from its start, Lead 01.
            phone.Tap("lead");
            phone.WaitFor(On("lead", "> Lead 01"));
        }
    }
}
