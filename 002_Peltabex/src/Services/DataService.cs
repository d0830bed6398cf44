/*
 * Collects four data stores supplied to the constructor and exposes each one as a property, so
 * callers can reach them through a single object.
 */
using Peltabex.Data.Stores;

namespace Peltabex.Services
{
    /// <summary>
    /// [2016-11-08] This is being phased out in-favor of using IoC, remove when possible
    /// </summary>
    [System.Obsolete("This is a simple proxy to ease the transition to IoC, don't use for new code.")]
    public class DataService
    {
        public TaskStore Tasks { get; private set; }
        public ContactStore Contacts { get; private set; }
        public RecordingStore Recordings { get; private set; }
        public TagStore Tags { get; private set; }

        /// <summary>
        /// Each store is kept exactly as passed; the setters are private, so the references never
        /// change after construction.
        /// </summary>
        public DataService(TaskStore taskStore, ContactStore contactStore, RecordingStore recordingStore, TagStore tagStore)
        {
            Tasks = taskStore;
            Contacts = contactStore;
            Recordings = recordingStore;
            Tags = tagStore;
        }
    }
}
