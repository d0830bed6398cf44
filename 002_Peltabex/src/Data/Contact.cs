/*
 * Represents a person or company record that can be built three ways: from a ContactBuilder, from
 * a JSON object returned by the API, or as the shared blank Empty instance. LoadFromBuilder and
 * LoadToBuilder copy the same scalar fields in both directions. LoadFromData and LoadToData
 * translate between the properties and snake_case JSON keys, mapping the type enum to the strings
 * "person" and "company". Equality and hashing cover the base entity plus the type, the three text
 * fields, the field set and the tags.
 */
using System;
using Newtonsoft.Json.Linq;

using Peltabex.Lib;

namespace Peltabex.Data
{
    public sealed class Contact : Entity<ContactBuilder>, IActor
    {
        #region Static
        /// <summary>
        /// Built with the private constructor, so every property keeps its default: null strings
        /// and collections, and the default ContactType and DateTime values.
        /// </summary>
        public readonly static Contact Empty = new Contact();
        private static readonly FieldSet EmptyFieldSet = new FieldSet();
        private static readonly TagList EmptyTagList = new TagList();
        #endregion

        #region Properties
        public ContactType Type { get; private set; }
        public string DisplayName { get; private set; }
        public string Summary { get; private set; }
        public string AvatarUrl { get; private set; }
        public FieldSet FieldSet { get; private set; }
        public ContactEdgeList Edges { get; private set; }

        /// <summary>
        /// A contact counts as new while it has no ID; LoadToData uses the same test to mark it for
        /// creation.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return string.IsNullOrEmpty(ID);
            }
        }

        public bool HasSummary
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Summary);
            }
        }
        #endregion

        #region IActor Implementation
        public TagList Tags { get; private set; }
        public DateTime Created { get; private set; }
        public DateTime Updated { get; private set; }
        #endregion

        private Contact()
        {
        }

        public Contact(ContactBuilder builder)
        {
            LoadFromBuilder(builder);
        }

        #region Conversion
        /// <summary>
        /// Edges is not copied here or in LoadToBuilder; it is filled only by LoadFromData.
        /// </summary>
        protected override void LoadFromBuilder(ContactBuilder builder)
        {
            base.LoadFromBuilder(builder);

            Type = builder.Type;
            DisplayName = builder.DisplayName;
            Summary = builder.Summary;
            AvatarUrl = builder.AvatarUrl;
            FieldSet = builder.FieldSet;
            Tags = builder.Tags;
            Created = builder.Created;
            Updated = builder.Updated;
        }
        protected override void LoadToBuilder(ContactBuilder builder)
        {
            base.LoadToBuilder(builder);

            builder.Type = Type;
            builder.DisplayName = DisplayName;
            builder.Summary = Summary;
            builder.AvatarUrl = AvatarUrl;
            builder.FieldSet = FieldSet;
            builder.Tags = Tags;
            builder.Created = Created;
            builder.Updated = Updated;
        }

        public Contact(JObject data)
        {
            LoadFromData(data);
        }

        #region API
        protected override void LoadFromData(JObject data)
        {
            base.LoadFromData(data);

            // The base loader runs first; after it, a null object leaves every contact-specific
            // property unset.
            if (data == null)
                return;

            DisplayName = data.Value<string>("display_name");
            Summary = data.Value<string>("summary");
            AvatarUrl = data.Value<string>("avatar_url");
            Created = DateTimeHelpers.FromUnixTimestamp(data.Value<int>("created"));
            Updated = DateTimeHelpers.FromUnixTimestamp(data.Value<int>("updated"));

            // Any type string other than "person" or "company", including a missing one, leaves
            // Type at its current value.
            var userType = data.Value<string>("type");
            switch (userType)
            {
                case "person":
                    Type = ContactType.ContactTypePerson;
                    break;
                case "company":
                    Type = ContactType.ContactTypeCompany;
                    break;
            }

            JToken token;
            // Each collection key is optional; an absent key leaves the property as it was, and a
            // present value must be a JSON array or the cast throws.
            if (data.TryGetValue("fields", out token))
            {
                FieldSet = new FieldSet((JArray)token);
            }

            if (data.TryGetValue("edges", out token))
            {
                Edges = new ContactEdgeList((JArray)token);
            }

            if (data.TryGetValue("tags", out token))
            {
                var tagList = new TagList();
                tagList.LoadFromData((JArray)token);
                Tags = tagList;
            }
        }

        protected override void LoadToData(JObject data)
        {
            base.LoadToData(data);

            data["object"] = "contact";
            data["display_name"] = DisplayName;
            // An unsaved contact also sends its display name under "name" and an "is_new" flag,
            // matching the IsNew test.
            if (string.IsNullOrEmpty(ID))
            {
                data["name"] = DisplayName;
                data["is_new"] = true;
            }
            data["summary"] = Summary;
            data["avatar_url"] = AvatarUrl;
            // A Type outside the two known values writes no "type" key.
            switch (Type)
            {
                case ContactType.ContactTypePerson:
                    data["type"] = "person";
                    break;
                case ContactType.ContactTypeCompany:
                    data["type"] = "company";
                    break;
            }
            // Null collections are omitted instead of being written as empty arrays.
            if (FieldSet != null)
            {
                var fields = new JArray();
                FieldSet.LoadToData(fields);
                data["fields"] = fields;
            }
            if (Tags != null)
            {
                var tags = new JArray();
                Tags.LoadToData(tags);
                data["tags"] = tags;
            }
        }
        #endregion
        #endregion

        #region ISubject Implementation
        public string SubjectDescription
        {
            get
            {
                return DisplayName;
            }
        }
        #endregion

        #region IKeyable Implementation
        public string Key
        {
            get
            {
                // For example, ID "42" gives "contact:42"; a contact with a null ID gives just
                // "contact:".
                return "contact:" + ID;
            }
        }
        #endregion

        #region Equality
        /// <summary>
        /// Edges, Created and Updated take no part in equality.
        /// </summary>
        public bool Equals(Contact other)
        {
            if (other == null)
                return false;
            
            return base.Equals(other) &&
                object.Equals(Type, other.Type) &&
                string.Equals(DisplayName, other.DisplayName) &&
                string.Equals(Summary, other.Summary) &&
                string.Equals(AvatarUrl, other.AvatarUrl) &&
                object.Equals(FieldSet, other.FieldSet) &&
                object.Equals(Tags, other.Tags);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var other = obj as Contact;
            if (other == null)
                return false;

            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Each field folds in as hash * 31 + fieldHash, wrapping on overflow under default
            // unchecked arithmetic; null values hash as an empty string or as the empty field set
            // or tag list.
            var hash = base.GetHashCode();

            hash = hash * 31 + Type.GetHashCode();
            hash = hash * 31 + (DisplayName ?? string.Empty).GetHashCode();
            hash = hash * 31 + (Summary ?? string.Empty).GetHashCode();
            hash = hash * 31 + (AvatarUrl ?? string.Empty).GetHashCode();
            hash = hash * 31 + (FieldSet ?? EmptyFieldSet).GetHashCode();
            hash = hash * 31 + (Tags ?? EmptyTagList).GetHashCode();

            return hash;
        }
        #endregion
    }
}
