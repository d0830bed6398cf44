using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	/// <summary>
	/// An email
	/// </summary>
	public class Email : Recording<EmailBuilder>, IEquatable<Email>
	{
		/// <summary>
		/// Email subject line
		/// </summary>
		public string SubjectLine { get; private set; }

		/// <summary>
		/// Email recipient
		/// </summary>
		public IActor Recipient { get; private set; }

		/// <summary>
		/// Sender
		/// </summary>
		public IActor Sender { get; private set; }

		/// <summary>
		/// Returns the type of recording
		/// </summary>
		public override RecordingType Type { get { return RecordingType.Email; } }

		/// <summary>
		/// Returns the type as a user-friendly string
		/// </summary>
		public override string FriendlyTypeName { get { return "Email"; } }

		/// <summary>
		/// Determine if this email's contact is either the sender or recipient
		/// </summary>
		public bool ContactIsParticipant
		{
			// Compares by value through object.Equals, so the contact counts as a participant only
			// when it equals the sender or recipient actor, not by reference.
			get
			{
				return object.Equals(this.Recipient, this.Contact)
					|| object.Equals(this.Sender, this.Contact);
			}
		}

		public Email(JObject data)
		{
			// The base Recording(JObject) constructor is not chained here; the parameterless base
			// constructor runs and then this override loads every level through the virtual chain.
			this.LoadFromData(data);
		}

		protected override void LoadToData(JObject data)
		{
			base.LoadToData(data);
			data["object"] = "email";
			data["subject_line"] = this.SubjectLine;
			// Actors are written in reference form (id only, when present) so the email payload
			// does not nest full user or contact records.
			data["recipient"] = this.Recipient?.ToJsonData(false);
			data["sender"] = this.Sender?.ToJsonData(false);
		}

		protected override void LoadFromData(JObject data)
		{
			base.LoadFromData(data);
			this.SubjectLine = data.Value<string>("subject_line");

			JToken temp;
			// Missing keys leave the actor null; an unrecognised "object" type also yields null
			// from the factory.
			if (data.TryGetValue("recipient", out temp))
			{
				this.Recipient = Factory.ActorFromData(temp.Value<JObject>());
			}
			if (data.TryGetValue("sender", out temp))
			{
				this.Sender = Factory.ActorFromData(temp.Value<JObject>());
			}
		}

		public Email(EmailBuilder builder)
		{
			this.LoadFromBuilder(builder);
		}

		protected override void LoadFromBuilder(EmailBuilder builder)
		{
			base.LoadFromBuilder(builder);
			this.SubjectLine = builder.SubjectLine;
			this.Recipient = builder.Recipient;
			this.Sender = builder.Sender;
		}

		protected override void LoadToBuilder(EmailBuilder builder)
		{
			base.LoadToBuilder(builder);
			builder.SubjectLine = this.SubjectLine;
			builder.Recipient = this.Recipient;
			builder.Sender = this.Sender;
		}

		protected override void DebugAnnotations(List<String> annotations)
		{
			base.DebugAnnotations(annotations);
			annotations.Add("SubjectLine=" + this.SubjectLine);
			annotations.Add("Sender=" + this.Sender);
			annotations.Add("Recipient=" + this.Recipient);
		}

		#region Subject

		/// <summary>
		/// Returns a general key describing the recording type and ID
		/// </summary>
		/// <value>The key.</value>
		public override string Key { get { return "Email:" + this.ID; } }

		/// <summary>
		/// Returns the list of subjects linked to the recording (contact and recipient)
		/// </summary>
		/// <value>The subjects.</value>
		public override List<ISubject> Subjects
		{
			// Order is contact, sender, recipient, collection; the same actor can appear twice if
			// the contact is also the sender or recipient.
			get
			{
				var subjs = new List<ISubject>();
				if (this.Contact != null)
				{
					subjs.Add(this.Contact);
				}
				if (this.Sender != null)
				{
					subjs.Add(this.Sender);
				}
				if (this.Recipient != null)
				{
					subjs.Add(this.Recipient);
				}
				if (this.Collection != null)
				{
					subjs.Add(this.Collection);
				}

				return subjs;
			}
		}

		/// <summary>
		/// Returns true if the email is about someone that isn't the sender or recipient
		/// </summary>
		public bool IsThirdPartySubject
		{
			// Subject prefers the contact over the collection, so an email linked to both is
			// judged by its contact only.
			get { return this.Subject != null && !this.Subject.Equals(this.Sender) && !this.Subject.Equals(this.Recipient); }
		}

		/// <summary>
		/// Generates a description of the recording subject for display in the UI.
		/// </summary>
		/// <returns>The subject description in the format: "about [subject]".</returns>
		public string ViewSubjectDescription()
		{
			if (this.IsThirdPartySubject)
			{
				return "about " + this.Subject.SubjectDescription;
			}
			else
			{
				// Returns an empty string rather than null so callers can concatenate it directly.
				return "";
			}
		}

		#endregion

		#region Equality

		public bool Equals(Email other)
		{
			if (other == null) return false;

			return base.Equals(other)
				&& string.Equals(this.SubjectLine, other.SubjectLine)
				&& object.Equals(this.Sender, other.Sender)
				&& object.Equals(this.Recipient, other.Recipient);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			Email other = obj as Email;
			if (other == null) return false;
			return this.Equals(other);
		}

		public override int GetHashCode()
		{
			// Each term is multiplied by 31 so equal fields in different positions do not cancel;
			// null actors hash as User.Empty to stay consistent with Equals treating two nulls as
			// equal.
			return base.GetHashCode() * 31
				+ (this.SubjectLine ?? string.Empty).GetHashCode() * 31
				+ (this.Recipient ?? User.Empty).GetHashCode() * 31
				+ (this.Sender ?? User.Empty).GetHashCode();
		}

		#endregion
	}
}
