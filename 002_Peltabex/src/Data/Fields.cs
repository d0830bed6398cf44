/*
 * Models the typed values on a contact and their JSON form. Field<T> keeps a label and a value.
 * Its LoadFromData reads the optional "label" key and then asks the subclass to parse the value,
 * while each subclass's LoadToData writes its own "type" tag with the keys it needs. String fields
 * share parsing and emptiness through StringField, while the address, company and person-name
 * fields parse structured values.
 */
using Newtonsoft.Json.Linq;

using Peltabex.Lib;

namespace Peltabex.Data
{
    #region Interfaces
    public interface IField
    {
        bool IsEmpty { get; }
        void LoadToData(JObject data);
        /// <summary>
        /// Null means the field has no error; otherwise the text describes the problem.
        /// </summary>
        string ValidationError { get; }
    }
    #endregion

    public abstract class Field<T> : IField
    {
        public string Label { get; set; }
        /// <summary>
        /// Set directly by callers or by LoadFromData; no validation runs on assignment.
        /// </summary>
        public T Value { get; set; }

        #region IField Implementation
        public abstract bool IsEmpty { get; }
        public abstract void LoadToData(JObject data);

        protected abstract T LoadValueFromData(JObject data);

        /// <summary>
        /// Subclass constructors call this, so the label is read before the subclass parses Value;
        /// overrides call the base first and then read their extra keys.
        /// </summary>
        protected virtual void LoadFromData(JObject data)
        {
            JToken token;
            if (data.TryGetValue("label", out token))
            {
                Label = token.Value<string>();
            }

            // Value is always assigned, even when the data holds no value, so a reload replaces
            // any earlier value.
            Value = LoadValueFromData(data);
        }

        public virtual string ValidationError
        {
            get
            {
                return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Base for fields whose value is one string read from the "value" key; a missing key gives
    /// null.
    /// </summary>
    public abstract class StringField : Field<string>
    {
        #region IField Implementation
        protected override string LoadValueFromData(JObject data)
        {
            JToken token;
            if (data.TryGetValue("value", out token))
            {
                return token.Value<string>();
            }

            return null;
        }

        /// <summary>
        /// Whitespace-only text such as "  " counts as empty.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return string.IsNullOrWhiteSpace(Value);
            }
        }
        #endregion
    }

    #region Field Implementations
    public class PhoneNumberField : StringField
    {
        /// <summary>
        /// Fixed label choices for phone numbers; nothing in the field checks Label against this
        /// list.
        /// </summary>
        public static readonly string[] Labels = { "Work", "Home", "Mobile", "Fax", "Pager", "Skype", "Other" };

        public PhoneNumberField()
        {
        }

        public PhoneNumberField(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Writes type, value and label, even when they are null.
        /// </summary>
        public override void LoadToData(JObject data)
        {
            data["type"] = "phone";
            data["value"] = Value;
            data["label"] = Label;
        }
    }

    public class EmailField : StringField
    {
        public static readonly string[] Labels = { "Work", "Home", "Other" };

        public EmailField()
        {
        }

        public EmailField(JObject data)
        {
            LoadFromData(data);
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "email";
            data["value"] = Value;
            data["label"] = Label;
        }

        public override string ValidationError
        {
            get
            {
                // Blank values pass without calling the validator; a rejected value is quoted in
                // the message.
                if (!IsEmpty && !StringHelpers.IsValidEmailAddress(Value))
                {
                    return "'" + Value + "' is not a valid email address";
                }
                return null;
            }
        }
    }

    public class UrlField : StringField
    {
        public static readonly string[] Labels = { "Work", "Personal", "Other" };

        public UrlField()
        {
        }

        public UrlField(JObject data)
        {
            LoadFromData(data);
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "url";
            data["value"] = Value;
            data["label"] = Label;
        }

        public override string ValidationError
        {
            get
            {
                // Follows the email rule: a blank value passes, and anything
                // StringHelpers.IsValidUri rejects produces a message.
                if (!IsEmpty && !StringHelpers.IsValidUri(Value))
                {
                    return "'" + Value + "' is not a valid url";
                }
                return null;
            }
        }
    }

    public class AddressField : Field<Address>
    {
        public static readonly string[] Labels = { "Work", "Home", "Other" };

        public AddressField(JObject data)
        {
            LoadFromData(data);
        }

        public AddressField()
        {
        }

        protected override Address LoadValueFromData(JObject data)
        {
            // Missing keys become empty strings rather than null, though a key present with a JSON
            // null still reads as null.
            string street = "";
            string locality = "";
            string region = "";
            string postalCode = "";
            string country = "";
            JToken token;
            if (data.TryGetValue("street", out token))
            {
                street = token.Value<string>();
            }
            if (data.TryGetValue("locality", out token))
            {
                locality = token.Value<string>();
            }
            if (data.TryGetValue("region", out token))
            {
                region = token.Value<string>();
            }
            if (data.TryGetValue("postal_code", out token))
            {
                postalCode = token.Value<string>();
            }
            if (data.TryGetValue("country", out token))
            {
                country = token.Value<string>();
            }
            return new Address(street, locality, region, postalCode, country);
        }

        /// <summary>
        /// All five parts are written even when empty, along with the label.
        /// </summary>
        public override void LoadToData(JObject data)
        {
            data["type"] = "address";
            data["label"] = Label;
            data["street"] = Value.Street;
            data["locality"] = Value.Locality;
            data["region"] = Value.Region;
            data["postal_code"] = Value.PostalCode;
            data["country"] = Value.Country;
        }

        /// <summary>
        /// Delegates to Address.IsEmpty, so Value must be set before this is read.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return Value.IsEmpty;
            }
        }
    }

    public class CustomField : StringField
    {
        public string Name { get; set; }

        public CustomField()
        {
        }

        public CustomField(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Adds an optional "name" key alongside the shared label and value.
        /// </summary>
        protected override void LoadFromData(JObject data)
        {
            base.LoadFromData(data);
            JToken token;
            if (data.TryGetValue("name", out token))
            {
                Name = token.Value<string>();
            }
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "custom";
            data["name"] = Name;
            data["value"] = Value;
            data["label"] = Label;
        }
    }

    public class TwitterField : StringField
    {
        public TwitterField()
        {
        }

        public TwitterField(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// The Twitter, background, title and company-name fields write no label, so a label read
        /// on load is not saved back.
        /// </summary>
        public override void LoadToData(JObject data)
        {
            data["type"] = "twitter";
            data["value"] = Value;
        }
    }

    public class LinkedInField : StringField
    {
        public LinkedInField()
        {
        }

        public LinkedInField(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Cached username; a null result is not cached, so extraction repeats on each read until
        /// it yields a value, and once cached it no longer follows changes to Value.
        /// </summary>
        private string _username;
        public string Username
        {
            get
            {
                if (_username == null)
                {
                    _username = LinkedInHelpers.ExtractUsername(Value);
                }
                return _username;
            }
        }

        public bool HasUsername
        {
            get
            {
                // True when the username parsed from Value is neither null nor empty.
                return !string.IsNullOrEmpty(Username);
            }
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "linkedin";
            // A recognised username is sent instead of the raw value, never both.
            if (HasUsername)
                data["username"] = Username;
            else
                data["value"] = Value;
        }
    }

    public class IMPPField : StringField
    {
        public static readonly string[] Labels = { "Work", "Personal", "Other" };
        /// <summary>
        /// Fixed network names; Network itself is free text and is not checked against them.
        /// </summary>
        public static readonly string[] Networks =
        {
            "AIM",
            "MSN",
            "ICQ",
            "Jabber",
            "Yahoo",
            "Skype",
            "QQ",
            "Sametime",
            "Gadu-Gadu",
            "Google Talk",
            "Other"
        };
        public string Network { get; set; }

        public IMPPField()
        {
        }

        public IMPPField(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Reads the optional "network" key after the shared label and value.
        /// </summary>
        protected override void LoadFromData(JObject data)
        {
            base.LoadFromData(data);
            JToken token;
            if (data.TryGetValue("network", out token))
            {
                Network = token.Value<string>();
            }
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "impp";
            data["label"] = Label;
            data["value"] = Value;
            // Network is written even when null.
            data["network"] = Network;
        }
    }

    public class BackgroundField : StringField
    {
        public BackgroundField()
        {
        }

        public BackgroundField(JObject data)
        {
            LoadFromData(data);
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "background";
            data["value"] = Value;
        }
    }

    public class TitleField : StringField
    {
        public TitleField()
        {
        }

        public TitleField(JObject data)
        {
            LoadFromData(data);
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "title";
            data["value"] = Value;
        }
    }

    public class CompanyField : Field<Contact>
    {
        public CompanyField()
        {
        }

        public CompanyField(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// The company is parsed from this same field object as a whole Contact, so keys such as
        /// "display_name" are expected beside "type".
        /// </summary>
        protected override Contact LoadValueFromData(JObject data)
        {
            return new Contact(data);
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "company";
            // A company without an ID is sent by name and flagged "is_new"; an existing one is
            // sent by ID alone.
            if (string.IsNullOrWhiteSpace(Value.ID))
            {
                data["is_new"] = true;
                data["name"] = Value.DisplayName;
            }
            else
            {
                data["id"] = Value.ID;
            }
        }

        public override bool IsEmpty
        {
            get
            {
                // Only a missing company counts as empty; a company with a blank name does not.
                return Value == null;
            }
        }
    }

    public class PersonNameField : Field<PersonName>
    {
        public PersonNameField()
        {
        }

        public PersonNameField(JObject data)
        {
            LoadFromData(data);
        }

        /// <summary>
        /// Only the first and last names are written, with no label key.
        /// </summary>
        public override void LoadToData(JObject data)
        {
            data["type"] = "person_name";
            data["first"] = Value.FirstName;
            data["last"] = Value.LastName;
        }

        protected override PersonName LoadValueFromData(JObject data)
        {
            // Missing first or last names are passed to PersonName as null.
            var first = data.Value<string> ("first");
            var last = data.Value<string> ("last");
            return new PersonName(first, last);
        }

        public override bool IsEmpty
        {
            get
            {
                return Value.IsEmpty;
            }
        }

    }

    public class CompanyNameField : StringField
    {
        public CompanyNameField()
        {
        }

        public CompanyNameField(JObject data)
        {
            LoadFromData(data);
        }

        public override void LoadToData(JObject data)
        {
            data["type"] = "company_name";
            data["value"] = Value;
        }
    }
    #endregion
}
