/*
 * Returns the detail page for a data object, chosen by its runtime type: contacts, recordings,
 * tasks and tags each get their own page.
 */
using Peltabex.Data;
using Peltabex.UI.Contacts;
using Peltabex.UI.Recordings;
using Peltabex.UI.Tasks;
using Xamarin.Forms;

namespace Peltabex.UI
{
    public static class ContentPageFactory
    {
        public static Page PageForContent(object content)
        {
            switch (content)
            {
                case Contact contact:
                    return new ContactDetailsPage(contact);

                case IRecording recording:
                    return new RecordingDetailsPage(recording);

                case Data.Task task:
                    return new TaskDetailsPage(task);

                case Tag tag:
                    return new TagPage(tag);
            }

            // Null content, or content of any other type, matches no case, so the caller gets null
            // and must handle having no page.
            return null;
        }
    }
}
