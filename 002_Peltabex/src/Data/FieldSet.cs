/*
 * Holds an immutable list of typed contact fields, built from a JSON array or an in-memory list,
 * writes them back to JSON, and answers queries by exact runtime type. Each typed accessor and Has
 * check is a linear scan over Fields, recomputed on every call. ValidationErrors combines a
 * required-name check with each field's own message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	public class FieldSet
	{
		/// <summary>
		/// Set once in a constructor and never replaced or mutated afterwards, so every lookup sees
		/// the same contents.
		/// </summary>
		private readonly ImmutableList<IField> Fields;

		public FieldSet(JArray data)
		{
			// Attribute data contains an array of JSON objects which represent Field data
			var fields = new List<IField>();
			foreach (var fieldData in data.Values<JObject>())
			{
				// Entries the factory cannot build come back null and are dropped, so the set may
				// hold fewer fields than the array.
				var field = FieldFactory.Build(fieldData);
				if (field != null)
				{
					fields.Add(field);
				}
			}
			this.Fields = fields.ToImmutableList();
		}

		public FieldSet(List<IField> fields)
		{
			// Unlike the JSON constructor, this one filters out fields reporting IsEmpty; the
			// caller's list itself is left unchanged.
			this.Fields = fields.Where(field => !field.IsEmpty).ToImmutableList();
		}

		public FieldSet()
		{
			Fields = new List<IField>().ToImmutableList();
		}

		public void LoadToData(JArray array)
		{
			foreach (var field in this.Fields)
			{
				// Appends one new JObject per field in list order, leaving whatever the caller's
				// array already held in place.
				var data = new JObject();
				field.LoadToData(data);
				array.Add(data);
			}
		}

		/// <summary>
		/// Converts the current field set into a list 
		/// </summary>
		public List<IField> ToList()
		{
			return this.Fields.ToList();
		}

		#region Field Enumeration

		/// <summary>
		/// Returns the first occurrence of a field of the specified field type,
		/// or null if one is not found.
		/// </summary>
		public T FieldOfType<T>() where T : IField
		{
			foreach (var field in Fields)
			{
				// Exact type match: an instance of a subclass of T is not returned when asking for
				// T.
				if (field.GetType() == typeof(T))
				{
					return (T)field;
				}
			}
			// For a reference-type T this is null, which HasFieldOfType relies on.
			return default(T);
		}

		/// <summary>
		/// Indicates whether the current field set contains a field of 
		/// the specified type
		/// </summary>
		public bool HasFieldOfType<T>() where T : IField
		{
			return FieldOfType<T>() != null;
		}

		/// <summary>
		/// Returns all fields of the specified field type
		/// </summary>
		public List<T> FieldsOfType<T>() where T : IField
		{
			var result = new List<T>();
			foreach (var field in Fields)
			{
				if (field.GetType() == typeof(T))
				{
					result.Add((T)field);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns all fields of any of the specified field types
		/// </summary>
		public List<IField> FieldsOfTypes(params Type[] fieldTypes)
		{
			var result = new List<IField>();
			// Results are grouped by the order of fieldTypes, not by field order: for types
			// (Email, Phone) over fields [Phone1, Email1, Phone2] the result is [Email1, Phone1,
			// Phone2].
			foreach (var type in fieldTypes)
			{
				foreach (var field in Fields)
				{
					if (field.GetType() == type)
					{
						result.Add(field);
					}
				}
			}
			return result;
		}

		#endregion

		#region Enumeration Specific Field Types

		/// <summary>
		/// Order follows the type list: phones, then emails, URLs, addresses.
		/// </summary>
		public List<IField> ContactMethodFields { get { return FieldsOfTypes(typeof(PhoneNumberField), typeof(EmailField), typeof(UrlField), typeof(AddressField)); } }
		public Boolean HasContactMethodFields { get { return HasFieldOfType<PhoneNumberField>() || HasFieldOfType<EmailField>() || HasFieldOfType<UrlField>() || HasFieldOfType<AddressField>(); } }

		public List<IField> SocialProfileFields { get { return FieldsOfTypes(typeof(TwitterField), typeof(LinkedInField), typeof(IMPPField)); } }
		public Boolean HasSocialProfileFields { get { return HasFieldOfType<TwitterField>() || HasFieldOfType<LinkedInField>() || HasFieldOfType<IMPPField>(); } }
		public List<PhoneNumberField> PhoneNumberFields { get { return FieldsOfType<PhoneNumberField>(); } }
		public List<EmailField> EmailFields { get { return FieldsOfType<EmailField>(); } }
		public List<UrlField> UrlFields { get { return FieldsOfType<UrlField>(); } }
		public List<AddressField> AddressFields { get { return FieldsOfType<AddressField>(); } }
		public List<IMPPField> ImppFields { get { return FieldsOfType<IMPPField>(); } }

		public List<CustomField> CustomFields { get { return FieldsOfType<CustomField>(); } }
		public Boolean HasCustomFields { get { return HasFieldOfType<CustomField>(); } }
		public CustomField CustomFieldForName(string name)
		{
			foreach (var field in CustomFields)
			{
				// Case-sensitive match; the first custom field with that name is returned, or null
				// when none matches.
				if (field.Name.Equals(name)) return field;
			}
			return null;
		}

		public BackgroundField BackgroundField { get { return FieldOfType<BackgroundField>(); } }
		public Boolean HasBackgroundField { get { return HasFieldOfType<BackgroundField>(); } }

		public TitleField TitleField { get { return FieldOfType<TitleField>(); } }
		public Boolean HasTitleField { get { return HasFieldOfType<TitleField>(); } }

		public CompanyField CompanyField { get { return FieldOfType<CompanyField>(); } }
		public Boolean HasCompanyField { get { return HasFieldOfType<CompanyField>(); } }

		public PersonNameField PersonNameField { get { return FieldOfType<PersonNameField>(); } }
		public Boolean HasPersonNameField { get { return HasFieldOfType<PersonNameField>(); } }

		public CompanyNameField CompanyNameField { get { return FieldOfType<CompanyNameField>(); } }
		public Boolean HasCompanyNameField { get { return HasFieldOfType<CompanyNameField>(); } }

		public LinkedInField LinkedInField { get { return FieldOfType<LinkedInField>(); } }
		public TwitterField TwitterField { get { return FieldOfType<TwitterField>(); } }

		#endregion

		#region Validation

		/// <summary>
		/// Validates the fields, returning a list of validation errors,
		/// or an empty list if the fields are valid.
		/// </summary>
		public IList<String> ValidationErrors
		{
			get
			{
				var errors = new List<String>();
				// The name check runs first, so a set with neither name field starts its list with
				// this message, even when it holds no fields at all.
				if (!HasPersonNameField && !HasCompanyNameField)
				{
					errors.Add("Name cannot be blank");
				}
				foreach (var field in Fields)
				{
					// A null ValidationError means the field passed; each non-null message is
					// collected in field order.
					var errorMessage = field.ValidationError;
					if (errorMessage != null)
					{
						errors.Add(errorMessage);
					}
				}
				return errors;
			}
		}

		#endregion

	}
}
