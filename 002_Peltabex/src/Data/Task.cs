/*
 * Represents a task that can be attached to a recording, contact or collection, with author,
 * assignee, due date, category, completion state and visibility. It is built from a TaskBuilder or
 * from JSON. LoadFromBuilder and LoadToBuilder copy the same set of fields in both directions,
 * while LoadFromData sets only the fields whose keys are present and LoadToData writes them back,
 * using null id keys for missing links. Subject picks one of the three links in a fixed order and
 * feeds Display and the subject flags. Equality and hashing cover every stored field after the
 * Entity base fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Peltabex.Lib;

namespace Peltabex.Data
{
    /// <summary>
    /// Peltabex task.
    /// </summary>
    public class Task : Entity<TaskBuilder>, IEquatable<Task>, ISubjectReference, IKeyable
    {
        // Properties
        public string Name { get; private set; }
        public Contact Contact { get; private set; }
        public Collection Collection { get; private set; }
        public IRecording Recording { get; private set; }
        public User Author { get; private set; }
        public User Assignee { get; private set; }
        /// <summary>
        /// Defaults to the Future time frame, so a task loaded from JSON without a due key still
        /// has a due date.
        /// </summary>
        public TaskDueDate Due { get; private set; } = TaskDueDate.Default;
        public bool Completed { get; private set; }
        /// <summary>
        /// Nullable because the JSON may omit them; LoadFromData sets them only from created_at and
        /// completed_at.
        /// </summary>
        public DateTime? CreatedAt { get; private set; }
        public DateTime? CompletedAt { get; private set; }
        /// <summary>
        /// Tasks are private unless a visibility is loaded or set.
        /// </summary>
        public Visibility Visibility { get; private set; } = Visibility.Private;

        // Computed
        public string Display
        {
            // Uses the name when it is non-empty, otherwise the subject's description; with
            // neither a name nor a subject the result is null.
            get
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    return Name;
                }
                else
                {
                    return Subject?.SubjectDescription;
                }
            }
        }

        // Computed: Category
        TaskCategory _taskCategory;
        public TaskCategory Category
        {
            get
            {
                return _taskCategory;
            }
            // TaskCategory.None, and any other category without an ID, is stored as null, so
            // HasCategory is false and LoadToData leaves out the category key.
            private set
            {
                // Don't allow "NONE" 
                if ((value != null) && value.IsNone)
                {
                    _taskCategory = null;
                    return;
                }
                _taskCategory = value;
            }
        }

        public bool HasContact { get { return Contact != null; } }
        public bool HasCollection { get { return Collection != null; } }
        public bool HasRecording { get { return Recording != null; } }
        public bool HasAssignee { get { return Assignee != null; } }
        public bool HasCategory { get { return Category != null; } }
        public bool HasSubject { get { return Subject != null; } }
        public bool IsPrivate { get { return Visibility == Visibility.Private; } }
        public bool HasDescription { get { return !string.IsNullOrEmpty(Name); } }
        /// <summary>
        /// True only when there is both a subject and a name, the case where Display shows the name
        /// and the subject needs a place of its own.
        /// </summary>
        public bool DisplaySubjectSeparately { get { return Subject != null && HasDescription; } }

        // Ctor
        public Task(TaskBuilder builder)
        {
            LoadFromBuilder(builder);
        }

        /// <summary>
        /// Copies every stored field from the builder; Category goes through the setter, so a None
        /// category becomes null.
        /// </summary>
        protected override void LoadFromBuilder(TaskBuilder builder)
        {
            base.LoadFromBuilder(builder);
            Name = builder.Name;
            Contact = builder.Contact;
            Collection = builder.Collection;
            Recording = builder.Recording;
            Author = builder.Author;
            Assignee = builder.Assignee;
            Due = builder.Due;
            Category = builder.Category;
            Completed = builder.Completed;
            Visibility = builder.Visibility;
            CreatedAt = builder.CreatedAt;
            CompletedAt = builder.CompletedAt;
        }

        /// <summary>
        /// Writes back into the builder every field that LoadFromBuilder reads, so a task passed
        /// through both keeps its values.
        /// </summary>
        protected override void LoadToBuilder(TaskBuilder builder)
        {
            base.LoadToBuilder(builder);
            builder.Name = Name;
            builder.Contact = Contact;
            builder.Collection = Collection;
            builder.Recording = Recording;
            builder.Author = Author;
            builder.Assignee = Assignee;
            builder.Due = Due;
            builder.Category = Category;
            builder.Completed = Completed;
            builder.Visibility = Visibility;
            builder.CreatedAt = CreatedAt;
            builder.CompletedAt = CompletedAt;
        }

        // Factory
        public bool IsNew { get { return string.IsNullOrEmpty(ID); } }

        /// <summary>
        /// Task has no parameterless constructor; it is made only from a builder or from JSON.
        /// </summary>
        public Task(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Only keys that are present overwrite a property, so absent keys keep defaults such as
        /// the Future due date and private visibility.
        /// </summary>
        protected override void LoadFromData(JObject data)
        {
            base.LoadFromData(data);

            JToken obj;
            if (data.TryGetValue("name", out obj))
            {
                Name = obj.Value<string>();
            }

            if (data.TryGetValue("contact", out obj))
            {
                Contact = new Contact(obj.Value<JObject>());
            }

            if (data.TryGetValue("collection", out obj))
            {
                var collectionData = obj.Value<JObject>();
                Collection = new Collection(collectionData);
            }

            if (data.TryGetValue("recording", out obj))
            {
                // The recording goes through Factory.RecordingFromData, the same path
                // RecordingList uses, because the property holds the IRecording interface.
                Recording = Factory.RecordingFromData(obj.Value<JObject>());
            }

            if (data.TryGetValue("author", out obj))
            {
                Author = new User(obj.Value<JObject>());
            }

            if (data.TryGetValue("assignee", out obj))
            {
                Assignee = new User(obj.Value<JObject>());
            }

            if (data.TryGetValue("due", out obj))
            {
                Due = new TaskDueDate(obj.Value<JObject>());
            }

            // Completion is inferred from the presence of completed_at: any value there, read as a
            // Unix timestamp, sets Completed to true.
            if (data.TryGetValue("completed_at", out obj))
            {
                CompletedAt = DateTimeHelpers.FromUnixTimestamp(obj.Value<int>());
                Completed = true;
            }

            if (data.TryGetValue("created_at", out obj))
            {
                CreatedAt = DateTimeHelpers.FromUnixTimestamp(obj.Value<int>());
            }

            if (data.TryGetValue("visibility", out obj))
            {
                // The visibility string is mapped through VisibilityExtensions.FromString;
                // LoadToData uses the matching ToApiString.
                Visibility = VisibilityExtensions.FromString(obj.Value<string>());
            }

            if (data.TryGetValue("category", out obj))
            {
                // Goes through the Category setter, so a category without an ID becomes null.
                Category = new TaskCategory(obj.Value<JObject>());
            }
        }

        /// <summary>
        /// Missing contact, collection or recording links are sent as explicit null contact_id,
        /// collection_id and recording_id keys, while a missing author, assignee, timestamp or
        /// category is left out. The contact is serialized with ToJsonData(false), where the other
        /// nested entities pass true.
        /// </summary>
        protected override void LoadToData(JObject data)
        {
            base.LoadToData(data);
            data["object"] = "task";
            data["name"] = Name;
            if (Contact != null)
            { 
                data["contact"] = Contact.ToJsonData(false);
            }
            else
            {
                data["contact_id"] = null;
            }
            if (Collection != null)
            {
                data["collection"] = Collection.ToJsonData(true);
            }
            else
            {
                data["collection_id"] = null;
            }
            if (Recording != null)
            {
                data["recording"] = Recording.ToJsonData(true);
            }
            else
            {
                data["recording_id"] = null;
            }
            if (Author != null)
            {
                data["author"] = Author.ToJsonData(true);
            }
            if (Assignee != null)
            {
                data["assignee"] = Assignee.ToJsonData(true);
            }
            // Due is a struct, so it is always written; a due date with neither part set becomes
            // an empty object.
            data["due"] = Due.ToJsonData(true);
            data["completed"] = Completed;
            if (CompletedAt != null)
            {
                data["completed_at"] = DateTimeHelpers.ToUnixTimestamp(CompletedAt.Value);
            }
            if (CreatedAt != null)
            {
                data["created_at"] = DateTimeHelpers.ToUnixTimestamp(CreatedAt.Value);
            }
            data["visibility"] = Visibility.ToApiString();
            if (Category != null)
            {
                data["category"] = Category.ToJsonData(true);
            }
        }

        /// <summary>
        /// A null reference gives an empty value after the equals sign, and the nullable timestamps
        /// print as empty text when unset.
        /// </summary>
        protected override void DebugAnnotations(List<string> annotations)
        {
            base.DebugAnnotations(annotations);
            annotations.Add("Name=" + Name);
            annotations.Add("Contact=" + (Contact != null ? Contact.ToString() : null));
            annotations.Add("Collection=" + (Collection != null ? Collection.ToString() : null));
            annotations.Add("Recording=" + (Recording != null ? Recording.ToString() : null));
            annotations.Add("Author=" + (Author != null ? Author.ToString() : null));
            annotations.Add("Assignee=" + (Assignee != null ? Assignee.ToString() : null));
            annotations.Add("Due=" + Due.ToString());
            annotations.Add("Category=" + (Category != null ? Category.ToString() : null));
            annotations.Add("Completed=" + Completed.ToString());
            annotations.Add("Visibility=" + Visibility.ToString());
            annotations.Add("CreatedAt=" + CreatedAt.ToString());
            annotations.Add("CompletedAt=" + CompletedAt.ToString());
        }

        // IKeyable
        public string Key { get { return "Task:" + ID; } }

        // ISubjectReference
        public ISubject Subject
        {
            // Picks the first link that is set, in the order recording, contact, collection: a
            // task with both a contact and a recording reports the recording.
            get
            {
                if (Recording != null)
                {
                    return Recording;
                }
                else if (Contact != null)
                {
                    return Contact;
                }
                else if (Collection != null)
                {
                    return Collection;
                }
                else
                {
                    return null;
                }
            }
        }

        // IEquatable
        public bool Equals(Task other)
        {
            // Compares each stored field; nested entities use their own Equals through
            // object.Equals, which also counts two nulls as equal.
            if (other == null)
            {
                return false;
            }

            return 
                base.Equals(other) &&
                string.Equals(Name, other.Name) &&
                object.Equals(Contact, other.Contact) &&
                object.Equals(Collection, other.Collection) &&
                object.Equals(Recording, other.Recording) &&
                object.Equals(Author, other.Author) &&
                object.Equals(Assignee, other.Assignee) &&
                object.Equals(Due, other.Due) &&
                object.Equals(Completed, other.Completed) &&
                object.Equals(CompletedAt, other.CompletedAt) &&
                object.Equals(CreatedAt, other.CreatedAt) &&
                object.Equals(Visibility, other.Visibility) &&
                object.Equals(Category, other.Category);
        }

        /// <summary>
        /// Rejects null and objects that are not a Task before the typed comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var objTask = obj as Task;
            if (objTask == null)
            {
                return false;
            }

            return Equals(objTask);
        }

        /// <summary>
        /// Null references are replaced with Empty placeholders or zero, and unset timestamps with
        /// the default DateTime, so no null is dereferenced; unchecked lets the sum wrap on
        /// overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return
                    (base.GetHashCode() * 31) +
                    (Name ?? string.Empty).GetHashCode() * 31 +
                    (Contact ?? Contact.Empty).GetHashCode() * 31 +
                    (Collection ?? Collection.Empty).GetHashCode() * 31 +
                    (Recording?.GetHashCode() ?? 0) * 31 +
                    (Author ?? User.Empty).GetHashCode() * 31 +
                    (Assignee ?? User.Empty).GetHashCode() * 31 +
                    Due.GetHashCode() * 31 +
                    (Category?.GetHashCode() ?? 0) * 31 +
                    Completed.GetHashCode() * 31 +
                    Visibility.GetHashCode() * 31 +
                    CreatedAt.GetValueOrDefault().GetHashCode() * 31 +
                    CompletedAt.GetValueOrDefault().GetHashCode();
            }
        }
    }
}
