/*
 * Mutable holder of task fields read by Task's builder constructor, with the same defaults as
 * Task: a Future due date and private visibility. Its Subject property reads and writes whichever
 * of the three links is in use.
 */
using System;

namespace Peltabex.Data
{
    public class TaskBuilder : BaseBuilder
    {
        // Properties
        public string Name { get; set; }
        public Contact Contact { get; set; }
        public Collection Collection { get; set; }
        public IRecording Recording { get; set; }
        public User Author { get; set; }
        public User Assignee { get; set; }
        public TaskDueDate Due { get; set; } = TaskDueDate.Default;
        public TaskCategory Category { get; set; }
        public bool Completed { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? CompletedAt { get; set; }
        public Visibility Visibility { get; set; } = Visibility.Private;
        public ISubject Subject
        {
            get
            {
                if (Recording != null)
                {
                    return Recording;
                }
                if (Contact != null)
                {
                    return Contact;
                }
                if (Collection != null)
                {
                    return Collection;
                }
                return null;
            }
            // Sets only the matching link and leaves the other two as they are, so assigning a
            // Contact while a Recording is set still reads back the recording. Null clears all
            // three; any other type throws ArgumentException.
            set
            {
                // IRecording is tested first, so an object that is both a recording and a Contact
                // or Collection is stored as a recording.
                if (value is IRecording)
                {
                    Recording = (IRecording)value;
                    return;
                }
                if (value is Contact)
                {
                    Contact = (Contact)value;
                    return;
                }
                if (value is Collection)
                {
                    Collection = (Collection)value;
                    return;
                }
                if (value == null)
                {
                    Recording = null;
                    Contact = null;
                    Collection = null;
                    return;
                }
                throw new ArgumentException("Not a valid Subject");
            }
        }
    }
}
