/*
 * Routes the app's navigation requests: opening URIs, pushing a content page for a domain object
 * onto the root page's current navigation stack, and offering an action sheet of editors for new
 * objects. Web URIs are handed off by message to an in-app browser, and other schemes go to the
 * device. NavigateToAsync filters by exact type, then by key, and wiggles the visible page instead
 * of pushing when that object is already on screen. RequestNewObject builds its menu from the
 * current content. Each chosen entry creates a data object, presents its editor modally and awaits
 * the editor's completion.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Serilog;
using TinyMessenger;
using Xamarin.Forms;
using Peltabex.Api;
using Peltabex.Data;
using Peltabex.Lib;
using Peltabex.UI;
using Peltabex.UI.Tasks;
using Peltabex.UI.ContactEditor;

namespace Peltabex.Services
{
    using Task = System.Threading.Tasks.Task;

    public class NavigationService
    {
        /// <summary>
        /// Read from App.Current on each access, so it reflects whatever root page the app has at
        /// call time and may be null.
        /// </summary>
        private IRootPage RootPage => App.Current.RootPage;
        private readonly ITinyMessengerHub MessageHub;
        private readonly ILogger Logger;
        /// <summary>
        /// Optional. When it is absent, GlobalNewButtonEnabled reads false and ignores writes.
        /// </summary>
        private readonly INewButtonController NewButtonController;

        public NavigationService(
            ITinyMessengerHub messageHub,
            ILogger logger,
            INewButtonController newButtonManager = null)
        {
            MessageHub = messageHub;
            Logger = logger;
            NewButtonController = newButtonManager;
        }

        /// <summary>
        /// Matched by exact runtime type in CanNavigateTo, so a subclass of one of these types is
        /// not navigable. Data.Task is written qualified because Task is aliased to the threading
        /// type above.
        /// </summary>
        Type[] NavigateableTypes = new Type[] {
            typeof(Contact),
            typeof(Email),
            typeof(Note),
            typeof(Data.Task),
            typeof(Tag)
        };

        public bool CanNavigateTo(object thing)
        {
            if (thing == null) return false;
            return NavigateableTypes.Contains(thing.GetType());
        }

        public void NavigateToUri(Uri uri)
        {
            Logger.Information("NavigateToUriAsync {Uri}", uri);
            switch (uri.Scheme)
            {
                case "http":
                case "https":
                    var msg = new RequestInAppBrowserMessage(this, uri);
                    // Nothing is opened here. The browser appears only if some subscriber handles
                    // RequestInAppBrowserMessage on the app-wide hub.
                    App.MessageHub.Publish(msg);
                    break;
                default:
                    // Otherwise we'll hand over to the device and inspect the scheme
                    Device.OpenUri(uri);
                    break;
            }
        }

        /// <summary>
        /// The Uri constructor throws UriFormatException when the string is not a valid absolute
        /// URI.
        /// </summary>
        public void NavigateToUri(string uri) => NavigateToUri(new Uri(uri));

        // Open a content page for the specific thing. This is much harder than it should be because Xamarin
        // requires you to create Page objects, switch on their type after creation, and then fuss with contextual data.
        public Task NavigateToAsync(object thing)
        {
            Logger.Information("NavigateToAsync {Thing}", thing);

            // Each early exit returns a completed task, so callers can always await and the call
            // simply does nothing.
            if (!CanNavigateTo(thing)) return Task.CompletedTask;

            if (!(thing is IKeyable keyable)) return Task.CompletedTask;

            var root = RootPage;
            if (root == null) return Task.CompletedTask;

            // Comparing keys rather than references lets a different instance of the same record
            // count as already shown.
            if (keyable.Key.Equals(root.CurrentContent?.Key))
            {
                // Navigating to object we're already viewing, wiggle it instead dummy
                (root.CurrentContentPage as ContentPage)?.Content?.Wiggle();
                return Task.CompletedTask;
            }

            // The factory may return null for a type it has no page for, which also ends the call
            // quietly.
            var page = ContentPageFactory.PageForContent(thing);
            if (page == null) return Task.CompletedTask;

            return root.CurrentNavigation.PushAsync(page);
        }

        public async Task RequestNewObject()
        {
            // The context is whatever the root page is showing, so both the menu and the created
            // object depend on the current screen.
            var context = RootPage.CurrentContent;
            await RequestNewObject(context);
        }

        public async Task RequestNewObject(object context)
        {
            var actions = new System.Collections.Generic.Dictionary<string,NewObjectAction>();

            actions["New Person"] = ShowNewPersonEditorAsync;
            actions["New Company"] = ShowNewCompanyEditorAsync;
            actions["New Task"] = ShowNewTaskEditorAsync;

            // BuildNote throws for anything but a Contact, so the note option is offered only when
            // a contact is in context.
            if (context is Contact)
            {
                actions["New Note"] = ShowNewNoteEditorAsync;
            }

            // DisplayActionSheet returns the tapped button's text. Tapping Cancel returns
            // "Cancel", which has no entry in actions, and other dismissals are caught by the
            // empty check below.
            var selection = await RootPage.Page.DisplayActionSheet(null, "Cancel", null, actions.Keys.ToArray());
            if (string.IsNullOrEmpty(selection)) return;

            if (actions.TryGetValue(selection, out NewObjectAction action))
            {
                await action(context);
            }
        }

        public Task ShowFeedbackModal()
        {
            // Falls back to the main page's navigation when there is no root page or it has no
            // current navigation.
            var vc = RootPage?.CurrentNavigation ?? App.Current.MainPage.Navigation;
            return vc.PresentModalPageAsync(new FeedbackPage());
        }

        private async Task ShowNewTaskEditorAsync(object context)
        {
            Logger.Debug("Create task with context {Context}", context);
            Data.Task task;

            // A context that is an ISubject becomes the new task's subject. Any other context,
            // including null, gives a task created without one.
            if (context is ISubject subject){
                task = App.Data.Tasks.NewTask(subject);
            }else{
                task = App.Data.Tasks.NewTask();
            }

            var editor = TaskEditor.BuildNewTaskEditor(task);
            await RootPage.CurrentNavigation.PresentModalPageAsync(editor);
            // Awaiting completion keeps the returned task pending until the editor finishes, so
            // RequestNewObject does not return while the modal is open.
            await editor.WaitForCompletion();
        }

        private async Task ShowNewNoteEditorAsync(object context)
        {
            Logger.Debug("Create note with context {Context}", context);

            var note = BuildNote(context);
            if (note == null)
            {
                await App.DisplayErrorAlert("There was a problem creating your note");
                return;
            }

            var editor = new NoteEditorPage(note);
            await RootPage.CurrentNavigation.PresentModalPageAsync(editor);
            await editor.WaitForCompletion();
        }

        /// <summary>
        /// The context is passed through ContactWithContext, so a company on screen is handed to
        /// NewPerson.
        /// </summary>
        private async Task ShowNewPersonEditorAsync(object context) => await EditNewContact(
            ContactWithContext(context)
        );

        private async Task ShowNewCompanyEditorAsync(object context)
        {
            // Companies ignore the context and are always created without it.
            var contact = App.Data.Contacts.NewCompany();
            await EditNewContact(contact);
        }

        private async Task EditNewContact(Contact contact)
        {
            var editor = new ContactEditorPage(contact);

            await RootPage.CurrentNavigation.PresentModalPageAsync(editor);
            // Only a completion that returns true opens the contact. Navigation goes to the object
            // the editor holds, editor.Contact, not to the argument, and it runs through the
            // app-wide navigation instance.
            if (await editor.WaitForCompletion())
            {
                await App.Navigation.NavigateToAsync(editor.Contact);
            }
        }

        private Contact ContactWithContext(object context)
        {
            // Only a company-type contact is passed on. A person contact, any other object or null
            // yields a plain NewPerson().
            if (context is Contact contact && contact.Type == ContactType.ContactTypeCompany)
            {
                return App.Data.Contacts.NewPerson(contact);
            }
            return App.Data.Contacts.NewPerson();
        }

        public bool GlobalNewButtonEnabled
        {
            get => NewButtonController?.Visible ?? false;
            set
            {
                if (NewButtonController == null) return;
                NewButtonController.Visible = value;
            }
        }

        private Note BuildNote(object context)
        {
            if (context is Contact c)
            {
                return App.Data.Recordings.NewNote(c);
            }else{
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// The signature shared by every action-sheet entry: each entry receives the current
        /// context, which some of them ignore.
        /// </summary>
        private delegate Task NewObjectAction(object context);
    }
}
