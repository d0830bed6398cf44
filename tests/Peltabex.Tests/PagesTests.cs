// Every XAML page and view of the shared app, built with the view model its code gives it, in this process on the
// Android stand-in (the app launched here, so App.Current, its services and the main loop exist): construction must
// not throw, each x:Name must be found and no binding may fail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Peltabex.Data;
using Peltabex.UI;
using Peltabex.UI.Contacts;
using Peltabex.UI.Recordings;
using Peltabex.UI.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace Peltabex.Tests
{
    [Collection("app")]
    public class PagesTests
    {
        static TagList Tags() => new TagList(JObject.Parse(@"{""objects"":[{""name"":""vip""},{""name"":""customer""}]}"));

        static readonly Dictionary<Type, Func<Element>> Build = new Dictionary<Type, Func<Element>>
        {
            [typeof(AccountTagsPage)] = () => new AccountTagsPage(Tags()),
            [typeof(DeveloperToolsPage)] = () => new DeveloperToolsPage(),
            [typeof(FeedbackPage)] = () => new FeedbackPage(),
            [typeof(LogViewerPage)] = () => new LogViewerPage(),
            [typeof(OfflineErrorPage)] = () => new OfflineErrorPage(),
            [typeof(SearchPage)] = () => new SearchPage(),
            [typeof(ContactDetailsPage)] = () => new ContactDetailsPage(new Contact(JObject.Parse(@"{""id"":""c1"",""type"":""person"",""display_name"":""Ann Lee""}"))),
            [typeof(ContactTagsView)] = () => new ContactTagsView { BindingContext = new ContactTagsViewModel(Tags()) },
            [typeof(UI.Forms.LoadingButton)] = () => new UI.Forms.LoadingButton(),
            [typeof(CommentDetailsCell)] = () => new CommentDetailsCell { BindingContext = new CommentDetailsViewModel(new Comment(JObject.Parse(
                @"{""id"":""m1"",""body"":""Hi"",""timestamp"":1700000000,""author"":{""id"":""u1"",""friendly_name"":""Ann Lee""}}"))) },
            [typeof(AccountSelectionPage)] = () => new AccountSelectionPage(),
            [typeof(AccountSubdomainPage)] = () => new AccountSubdomainPage(new Api.SignInCredentials()),
            [typeof(CredentialsPage)] = () => new CredentialsPage(new Api.SignInCredentials()),
            [typeof(HelpPage)] = () => new HelpPage(),
            [typeof(SmsChallengePage)] = () => new SmsChallengePage(new Api.SignInCredentials(), new TwoFactorChallenge { ID = "ch1", PhoneNumberSuffix = "42" }),
            [typeof(WelcomePage)] = () => new WelcomePage(),
        };

        // A failure counts for the XAML element it was built for; inside another XAML view (ContactTagsView in
        // ContactDetailsPage, before its owner gives it its model) it is that view's, checked with its model on its own.
        static bool Own(Element target)
        {
            Element owner = null;
            for (var e = target; e != null; e = e.Parent)
            {
                owner ??= Build.ContainsKey(e.GetType()) ? e : null;
                if (e.Parent == null) return owner == null || owner == e;
            }
            return true;
        }

        [Fact]
        public async Task EachXamlPageBuildsWithItsViewModel()
        {
            var xamls = typeof(App).Assembly.GetCustomAttributes<XamlResourceIdAttribute>().ToList();
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "002_Peltabex"))) root = root.Parent;
            Assert.Equal(Directory.GetFiles(Path.Combine(root.FullName, "002_Peltabex/src"), "*.xaml", SearchOption.AllDirectories).Length, xamls.Count);
            Assert.Equal(Build.Keys.OrderBy(t => t.FullName), xamls.Select(x => x.Type).OrderBy(t => t.FullName));

            var data = Directory.CreateTempSubdirectory("peltabex-pages-").FullName;
            (AndroidStandIn.Host.DataDirectory, AndroidStandIn.Screen.Output) = (data, TextWriter.Null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            AndroidStandIn.Phone.Launch(typeof(Droid.MainActivity));
            var failures = new List<string>();
            EventHandler<BindingBaseErrorEventArgs> failed = (_, e) =>
            {
                if (e is not BindingErrorEventArgs b || Own(b.Target as Element))
                    lock (failures) failures.Add(string.Format(e.Message, e.MessageArgs));
            };
            BindingDiagnostics.BindingFailed += failed;
            try
            {
                foreach (var xaml in xamls)
                    try
                    {
                        var element = await Device.InvokeOnMainThreadAsync(Build[xaml.Type]);
                        using var text = new StreamReader(typeof(App).Assembly.GetManifestResourceStream(xaml.ResourceId));
                        foreach (Match name in Regex.Matches(text.ReadToEnd(), @"x:Name=""(\w+)"""))
                            if (element.FindByName<object>(name.Groups[1].Value) == null) failures.Add($"{xaml.Path}: no element {name.Groups[1].Value}");
                    }
                    catch (Exception e) { lock (failures) failures.Add($"{xaml.Path}: {e}"); }
                await Task.Delay(500);   // bindings applied on the main loop
            }
            finally
            {
                BindingDiagnostics.BindingFailed -= failed;
                AndroidStandIn.Phone.Command("quit");
            }
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
