// The task jobs through the phone, on Seeds/Tasks.json: list and paging, complete, details, create, edit, delete.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Peltabex.Tests
{
    /// <summary>
    /// Tests in the "app" collection share one ServerFixture, and xUnit runs them one at a time.
    /// Data a test changes on the server, such as a completed or deleted task, stays there for
    /// later tests unless something restarts the server, which reloads the seed.
    /// </summary>
    [Collection("app")]
    public class TasksTests(ServerFixture server)
    {
        /// <summary>
        /// The doubled backslash makes each constant the literal text of a backslash, u and four
        /// hex digits, not one character, and the screens are searched for that text.
        /// </summary>
        const string Unchecked = "\\uF096", Checked = "\\uF046";

        /// <summary>
        /// Signs in and opens the Tasks tab, then waits for either the Overdue header or the empty
        /// message, so it serves both the seeded and the empty account; the caller owns the
        /// returned phone and must dispose it.
        /// </summary>
        Phone OpenTasks(string sub = "task", string email = "tia@task.example")
        {
            var phone = new Phone(server);
            phone.SignIn(sub, email, "secret");
            phone.Tap("Tab: tab_tasks");
            phone.WaitFor(new Regex("-- Overdue --|No Tasks at the moment!"));
            return phone;
        }

        // The group header above the row that shows `row`.
        static string GroupOf(string screen, string row)
        {
            var lines = screen.Split('\n');
            // FindIndex takes the first line containing the text, so the row text must not also
            // appear in an earlier line.
            var at = Array.FindIndex(lines, l => l.Contains(row));
            Assert.True(at >= 0, $"no row '{row}' in\n{screen}");
            // The nearest header above the row wins, and the optional " |..." part is dropped, so
            // "-- Later | Show 2 More --" gives "Later"; with no header above the row, Last
            // throws.
            return lines.Take(at).Select(l => Regex.Match(l, "-- (.+?)(?: \\|.*)? --")).Last(m => m.Success).Groups[1].Value;
        }

        // The checkbox of the row that shows `row` (numbered right after the row).
        static void TapCheckbox(Phone phone, string row) => phone.Send("tap " + (phone.Number(row) + 1));

        // The due date selector's date-time row, answered in the date dialog and then the time dialog.
        static void Pick(Phone phone, DateTime when)
        {
            // The date-time row is the numbered line just before "No due date"; Number fails if no
            // numbered line of the last screen holds that text.
            phone.Send("tap " + (phone.Number("No due date") - 1));
            phone.WaitFor("Date dialog");
            // The quoted 'pick ' is literal and HH is 24-hour, so 2:45 PM is sent as 14:45;
            // InvariantCulture keeps the digits and separators the same on any machine.
            phone.Send(when.ToString("'pick 'yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            phone.WaitFor("Time dialog");
            phone.Send(when.ToString("'pick 'yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
        }

        [Fact]
        public void ListGroupsTasksShowMorePagesAndRefreshReloads()
        {
            using var phone = OpenTasks();
            var list = phone.Screen;
            Assert.Equal("Overdue", GroupOf(list, "Chase the invoice re: Quill Ltd | Email"));
            Assert.Equal("Today", GroupOf(list, "Call Pia back re: Pia Prospect | Call"));
            Assert.Equal("Tomorrow", GroupOf(list, "Book the van | Visit"));
            while (!phone.Screen.Contains("Later | Show 2 More")) phone.Send("scroll");
            // Taking the server's line count before the action makes AwaitRequest look only at
            // lines printed after it, not at an earlier identical request.
            var since = server.Lines.Length;
            phone.Tap("Show 2 More");
            phone.WaitFor("Title: Later Tasks");
            // This is a prefix match because the query goes on with a created_at value the test
            // does not know.
            server.AwaitRequest("GET task.localhost /mobile_api/tasks?frame=later&created_at=", since);
            phone.WaitFor("of 12, scroll for more");
            phone.Send("scroll");
            Assert.Contains("Later 01", phone.WaitFor("Later 01"));
            phone.Send("back");
            since = server.Lines.Length;
            phone.Send("refresh");
            // The prefix also accepts a request with a query string, but only lines after the
            // fresh since count are searched.
            server.AwaitRequest("GET task.localhost /mobile_api/tasks", since);
        }

        [Fact]
        public void EmptyAccountSaysNoTasks()
        {
            using var phone = OpenTasks("taskempty", "eve@taskempty.example");
            Assert.Contains("No Tasks at the moment!", phone.Screen);
        }

        [Fact]
        public async System.Threading.Tasks.Task CheckboxCompletesAndAFailureIsReverted()
        {
            using var phone = OpenTasks();
            var since = server.Lines.Length;
            TapCheckbox(phone, "Book the van");
            server.AwaitRequest("PUT task.localhost /mobile_api/tasks/task-t4/complete", since);
            Assert.Contains($"> {Checked} | Book the van", phone.WaitFor($"> {Checked} | Book the van"));
            since = server.Lines.Length;
            TapCheckbox(phone, "Book the van");
            server.AwaitRequest("PUT task.localhost /mobile_api/tasks/task-t4/incomplete", since);
            phone.WaitFor($"> {Unchecked} | Book the van");

            // The task is gone from the server: the details page and then the list row each show the error and revert.
            phone.Tap("Lost in transit");
            phone.WaitFor("Visible to");
            // The details page was loaded before this delete, so tapping its checkbox next sends a
            // request for a task the server no longer has.
            await DeleteOnServer("task-t7");
            // Number takes the first numbered line holding the unchecked text, which here is the
            // details page's checkbox.
            phone.Tap(Unchecked);
            phone.WaitFor("*** Alert: Not Found ***");
            phone.Tap("[OK]");
            Assert.Contains($"#2 {Unchecked}", phone.WaitFor("Visible to"));
            phone.Send("back");
            TapCheckbox(phone, "Lost in transit");
            phone.WaitFor("*** Alert: Not Found ***");
            phone.Tap("[OK]");
            Assert.Contains($"> {Unchecked} | Lost in transit", phone.WaitFor("Lost in transit"));

            // On a contact's Tasks tab the row shows each saved state too.
            phone.Tap("Chase the invoice");
            // Tapping the row opened its details page, and the contact link there leads to the
            // contact's page.
            phone.Tap("Link: Quill Ltd");
            phone.WaitFor("Title: Quill Ltd");
            phone.Tap("[Tasks]");
            phone.WaitFor($"> {Unchecked} | Chase the invoice");
            TapCheckbox(phone, "Chase the invoice");
            phone.WaitFor($"> {Checked} | Chase the invoice");
            TapCheckbox(phone, "Chase the invoice");
            phone.WaitFor($"> {Unchecked} | Chase the invoice");
        }

        [Fact]
        public void DetailsShowTheTaskAndLinkToTheContact()
        {
            using var phone = OpenTasks();
            phone.Tap("Call Pia back");
            var details = phone.WaitFor("Visible to");
            foreach (var text in new[] { "Call Pia back", "Re: Pia Prospect", "Complete by | Today", "Assigned to | Tom Todo", "Category\nCall", "Visible to | Everyone" })
                Assert.Contains(text, details);
            phone.Tap("Link: Pia Prospect");
            phone.WaitFor("Title: Pia Prospect");
        }

        [Fact]
        public void CompletingOnDetailsThenEditingKeepsTheCompletion()
        {
            using var phone = OpenTasks();
            phone.Tap("Write the report");
            phone.WaitFor("Visible to");
            var since = server.Lines.Length;
            phone.Tap(Unchecked);
            server.AwaitRequest("PUT task.localhost /mobile_api/tasks/task-t5/complete", since);
            phone.Tap("Toolbar: Edit");
            phone.WaitFor("Title: Edit Task");
            phone.Type("Editor:", "Write the final report");
            phone.Tap("Toolbar: Save");
            Assert.Contains($"#2 {Checked}", phone.WaitFor(new Regex(@"\\uF0\d6\nWrite the final report")));
        }

        [Fact]
        public void NewTaskAboutTheShownContactLandsInItsGroup()
        {
            using var phone = OpenTasks();
            phone.Tap("Chase the invoice");
            phone.Tap("Link: Quill Ltd");
            phone.WaitFor("Title: Quill Ltd");
            phone.Tap("Link: New");
            phone.Tap("[New Task]");
            // Starting from the contact's page preselects that contact, shown as "> Quill Ltd" on
            // the new-task form.
            Assert.Contains("> Quill Ltd", phone.WaitFor("Title: New Task"));
            phone.Type("Editor:", "Quote for Quill");
            phone.Tap("Complete By");
            // This is tomorrow at 14:45, which the form shows as "Tomorrow 2:45 PM".
            Pick(phone, DateTime.Today.AddDays(1).AddHours(14).AddMinutes(45));
            phone.WaitFor("Complete By | Tomorrow 2:45 PM");
            phone.Tap("Assigned to");
            phone.WaitFor("Tom Todo");
            phone.Tap("Tom Todo");
            phone.Tap("Category");
            phone.WaitFor("Visit");
            phone.Tap("Visit");
            phone.WaitFor("Category | Visit");
            var since = server.Lines.Length;
            phone.Tap("Toolbar: Save");
            server.AwaitRequest("POST task.localhost /mobile_api/tasks", since);
            // Saving returns to the contact's page, and the two backs go through the task's
            // details to the list.
            phone.WaitFor("Title: Quill Ltd");
            phone.Send("back");
            phone.Send("back");
            Assert.Equal("Tomorrow", GroupOf(phone.WaitFor("Quote for Quill re: Quill Ltd | Visit"), "Quote for Quill"));
        }

        [Fact]
        public void EditKeepsAPreciseDateAndAsksBeforeDiscarding()
        {
            using var phone = OpenTasks();
            phone.Tap("Plan the fair");
            phone.WaitFor("Visible to");
            phone.Tap("Toolbar: Edit");
            phone.WaitFor("Title: Edit Task");
            phone.Type("Editor:", "Plan the spring fair");
            phone.Send("back");
            phone.WaitFor("discard your unsaved changes");
            phone.Tap("[No]");
            Assert.Contains("Editor: Plan the spring fair", phone.WaitFor("Title: Edit Task"));
            var due = DateTime.Today.AddDays(2).AddHours(9).AddMinutes(15);
            phone.Tap("Complete By");
            Pick(phone, due);
            phone.WaitFor("Title: Edit Task");
            var since = server.Lines.Length;
            phone.Tap("Toolbar: Save");
            server.AwaitRequest("PUT task.localhost /mobile_api/tasks/task-t6", since);
            // h:mm tt with InvariantCulture gives a 12-hour time with AM or PM, so 9:15 is
            // expected as "9:15 AM".
            phone.WaitFor("Complete by | " + due.ToString("ddd, MMM d, yyyy h:mm tt", CultureInfo.InvariantCulture));
            phone.Send("back");
            phone.WaitFor("| Plan the spring fair");
        }

        [Fact]
        public void DeleteRemovesTheTaskAndANamelessTaskIsRefused()
        {
            using var phone = OpenTasks();
            phone.Tap("Link: New");
            phone.Tap("[New Task]");
            phone.WaitFor("Title: New Task");
            phone.Tap("Toolbar: Save");
            // This alert's button reads [Ok], not [OK], and Number matches text case-sensitively.
            phone.WaitFor("*** Alert: Data invalid ***");
            phone.Tap("[Ok]");
            phone.Type("Editor:", "Short-lived");
            phone.Tap("Toolbar: Save");
            phone.WaitFor("| Short-lived");
            phone.Tap("Short-lived");
            phone.Tap("Toolbar: Edit");
            phone.Tap("[Delete]");
            phone.WaitFor("delete this task?");
            var since = server.Lines.Length;
            phone.Tap("[Yes]");
            // The new task's id comes from the server, so the pattern accepts any path segment
            // (\S+) after tasks/.
            server.WaitForConsole(new Regex(@"^HTTP DELETE task\.localhost /mobile_api/tasks/\S+ 200$"), since: since);
            // Without Multiline, ^ anchors at the start of an entry, and the negative lookahead
            // rejects any Tasks screen that still holds "Short-lived" anywhere after its title.
            phone.WaitFor(new Regex(@"^Title: Tasks(?![\s\S]*Short-lived)"));
        }

        // Deletes a task as Tia straight through the API, behind the app's back.
        static async System.Threading.Tasks.Task DeleteOnServer(string id)
        {
            using var http = new HttpClient();
            // Signs in at the API host with Tia's seeded account, and the token from the JSON
            // answer authorises the delete.
            var body = new StringContent("{\"account_subdomain\":\"task\",\"email\":\"tia@task.example\",\"password\":\"secret\"}", Encoding.UTF8, "application/json");
            var session = await http.PostAsync("http://api.localhost/mobile_api/sessions/authenticate", body);
            var token = JsonDocument.Parse(await session.Content.ReadAsStringAsync()).RootElement.GetProperty("token").GetString();
            var delete = new HttpRequestMessage(HttpMethod.Delete, "http://task.localhost/mobile_api/tasks/" + id);
            // EnsureSuccessStatusCode throws on a non-2xx answer, so a failed delete fails the
            // test here rather than at a later wait.
            delete.Headers.Add("HRHQ-AUTH-TOKEN", token);
            (await http.SendAsync(delete)).EnsureSuccessStatusCode();
        }
    }
}
