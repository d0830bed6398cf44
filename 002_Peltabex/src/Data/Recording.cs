using System;
using System.Collections.Generic;
using Peltabex.Lib;
using Newtonsoft.Json.Linq;

namespace Peltabex.Data
{
	/// <summary>
	/// Base class for Peltabex recordings
	/// </summary>
	public abstract class Recording<T> : Entity<T>, IEquatable<Recording<T>>, IRecording, IKeyable, IEntity, ISubject, ISubjectReference, ISubjectReferences
		where T : RecordingBuilder, new()
	{

		/// <summary>
		/// Returns the type of recording
		/// </summary>
		public abstract RecordingType Type { get; }

		/// <summary>
		/// Returns the type as a user-friendly string
		/// </summary>
		public abstract string FriendlyTypeName { get; }

		/// <summary>
		/// Gets or sets the author.
		/// </summary>
		/// <value>The author.</value>
		public User Author { get; private set; }

		/// <summary>
		/// Gets or sets the body.
		/// </summary>
		/// <value>The body.</value>
		public string Body { get; private set; }

		/// <summary>
		/// Gets or sets the timestamp.
		/// </summary>
		/// <value>The timestamp.</value>
		public DateTime Timestamp { get; private set; }

		/// <summary>
		/// Gets or sets the create date.
		/// </summary>
		/// <value>The create date.</value>
		public DateTime CreateDate { get; private set; }

		/// <summary>
		/// Gets or sets the modify date.
		/// </summary>
		/// <value>The modify date.</value>
		public DateTime ModifyDate { get; private set; }

		/// <summary>
		/// Gets or sets the number of comments for this recording on the server.
		/// </summary>
		/// <value>The number of comments for this recording on the server.</value>
		public int TotalCommentCount { get; private set; }

		/// <summary>
		/// Gets or sets the collection of <see cref="Comment"/> associated with the <see cref="Recording"/>.
		/// <para>This collection may not contain all comments for this recording, and should only be used
		/// while an edit transaction is not in progress (e.g., when this recording is not represented by a builder).
		/// For example, when a user is drafting a comment, we want this object to represent the original version
		/// (before the draft) of the recording so we can correctly track which comments are <b>"new"</b>, and thus
		/// which to include in the <c>update_recording</c> request.</para>
		/// </summary>
		public CommentList Comments { get; private set; } = new CommentList();

		/// <summary>
		/// Gets the number of comments for this recording that are in the <see cref="Comments"/> 
		/// collection. This number may be different than the <see cref="TotalCommentCount"/> if 
		/// not all comments for this recording are in the collection.
		/// </summary>
		/// <value>The number of comments for this recording in the <see cref="Comments"/> collection.</value>
		public int CommentCount {
			get
			{
				// Counts only locally held comments; TotalCommentCount is the server total and may
				// be larger.
				return this.Comments?.Count ?? 0;
			}
		}

		/// <summary>
		/// Gets or sets whether this recording contains comments.
		/// </summary>
		/// <value>True if the recording has comments, false otherwise.</value>
		public bool HasComments
		{
			// Based on the server total, not the loaded list, so it can be true while Comments is
			// empty.
			get { return this.TotalCommentCount > 0; }
		}

		protected Recording() : base()
		{
		}

		public Recording(JObject data)
		{
			this.LoadFromData(data);
		}

		protected override void LoadFromData(JObject data)
		{
			// Base runs first so ID and Expanded are set even when the rest is skipped on null
			// data.
			base.LoadFromData(data);

			if (data == null)
			{
				return; // noop
			}

			JToken temp;
			if (data.TryGetValue("body", out temp))
			{
				this.Body = temp.Value<string>();
			}

			if (data.TryGetValue("author", out temp))
			{
				this.Author = new User(temp.Value<JObject>());
			}

			if (data.TryGetValue("timestamp", out temp))
			{
				// Timestamps are read as 32-bit ints of Unix time; a value outside the int range
				// fails to convert.
				this.Timestamp = temp.Value<int>().FromUnixTimestamp();
			}

			if (data.TryGetValue("created", out temp))
			{
				this.CreateDate = temp.Value<int>().FromUnixTimestamp();
			}

			if (data.TryGetValue("modified", out temp))
			{
				this.ModifyDate = temp.Value<int>().FromUnixTimestamp();
			}

			if (data.TryGetValue("comments", out temp))
			{
				// Cleared before loading so reloading replaces rather than appends; absent
				// "comments" keeps the existing list.
				this.Comments.Clear();
				this.Comments.LoadObjects(temp.Value<JArray>());
			}

			if (data.TryGetValue("comment_count", out temp))
			{
				this.TotalCommentCount = temp.Value<int>();
			}

			if (data.TryGetValue("contact", out temp))
			{
				// The contact is built directly as a Contact, unlike email actors which go through
				// the factory by type.
				this.Contact = new Contact(temp.Value<JObject>());
			}

			if (data.TryGetValue("collection", out temp))
			{
				this.Collection = new Collection(temp.Value<JObject>());
			}
		}

		protected override void LoadToData(JObject data)
		{
			base.LoadToData(data);
			data["body"] = this.Body;
			if (this.Author != null)
			{
				// Author is written in expanded form while the contact below is written as an
				// id-only reference.
				data["author"] = this.Author?.ToJsonData();
			}
			// Default DateTime values are still written, so unset dates are serialized rather than
			// omitted.
			data["timestamp"] = this.Timestamp.ToUnixTimestamp();
			data["created"] = this.CreateDate.ToUnixTimestamp();
			data["modified"] = this.ModifyDate.ToUnixTimestamp();

			// The server's total is written, whatever part of the list is loaded.
			data["comment_count"] = this.TotalCommentCount;
			if (this.Comments?.Count > 0)
			{
				data["comments"] = this.Comments?.ToJsonArray();
			}

			if (this.Contact != null)
			{
				data["contact"] = this.Contact?.ToJsonData(false);
			}

			if (this.Collection != null)
			{
				data["collection"] = this.Collection?.ToJsonData();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Peltabex.Data.Recording`1"/> class from a recording builder.
		/// </summary>
		/// <param name="builder">Builder.</param>
		public Recording(T builder)
		{
			this.LoadFromBuilder(builder);
		}

		protected override void LoadFromBuilder(T builder)
		{
			base.LoadFromBuilder(builder);
			if (builder == null)
			{
				return; // noop
			}

			this.Body = builder.Body;
			this.Author = builder.Author;
			this.Timestamp = builder.Timestamp;
			this.CreateDate = builder.CreateDate;
			this.ModifyDate = builder.ModifyDate;
			// The builder's CommentList instance is shared, not copied, so later edits through
			// either object show up in both.
			this.Comments = builder.Comments;
			this.TotalCommentCount = builder.TotalCommentCount;
			this.Contact = builder.Contact;
			this.Collection = builder.Collection;
		}

		protected override void LoadToBuilder(T builder)
		{
			base.LoadToBuilder(builder);
			builder.Body = this.Body;
			builder.Author = this.Author;
			builder.Timestamp = this.Timestamp;
			builder.CreateDate = this.CreateDate;
			builder.ModifyDate = this.ModifyDate;
			// The builder gets its own CommentList, so a draft comment added to it leaves this
			// recording's Comments as they were.
			builder.Comments = new CommentList();
			foreach (var comment in this.Comments ?? CommentList.Empty)
			{
				builder.Comments.Add(comment);
			}
			builder.TotalCommentCount = this.TotalCommentCount;
			builder.Contact = this.Contact;
			builder.Collection = this.Collection;
		}

		#region Debug Description

		protected override void DebugAnnotations(List<String> annotations)
		{
			base.DebugAnnotations(annotations);
			annotations.Add("Author=" + this.Author);
			annotations.Add("Body=" + this.Body);
			annotations.Add("Timestamp=" + this.Timestamp.Ticks);
			annotations.Add("CreateDate=" + this.CreateDate.Ticks);
			annotations.Add("ModifyDate=" + this.ModifyDate.Ticks);
			annotations.Add("CommentCount=" + this.CommentCount);
			annotations.Add("Comments=" + this.Comments);
			annotations.Add("Type=" + this.Type);
			annotations.Add("Contact=" + this.Contact);
			annotations.Add("Collection=" + this.Collection);
		}

		#endregion

		#region Subject

		/// <summary>
		/// Generates a description of the recording subject for display in the UI.
		/// </summary>
		/// <returns>The subject description in the format: "[Note type] about [subject]".</returns>
		public string SubjectDescription
		{
			get
			{
				var sub = this.Subject;
				if (sub != null)
				{
					return string.Format("{0} about {1}", FriendlyTypeName, sub.SubjectDescription);
				}
				else
				{
					return FriendlyTypeName;
				}
			}
		}

		#endregion

		#region Equality

		public bool Equals(Recording<T> other)
		{
			if (other == null) return false;

			// Compares both CommentCount and TotalCommentCount, as GetHashCode includes both; the
			// list comparison is by content and order.
			return base.Equals(other)
				&& object.Equals(this.Author, other.Author)
				&& string.Equals(this.Body, other.Body)
				&& object.Equals(this.Type, other.Type)
				&& DateTime.Equals(this.Timestamp, other.Timestamp)
				&& DateTime.Equals(this.CreateDate, other.CreateDate)
				&& DateTime.Equals(this.ModifyDate, other.ModifyDate)
				&& object.Equals(this.CommentCount, other.CommentCount)
				&& object.Equals(this.TotalCommentCount, other.TotalCommentCount)
				&& object.Equals(this.Comments, other.Comments)
				&& object.Equals(this.Contact, other.Contact)
				&& object.Equals(this.Collection, other.Collection);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			var other = obj as Recording<T>;
			if (other == null) return false;
			return this.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode() * 31
				+ (this.Author ?? User.Empty).GetHashCode() * 31
				+ (this.Body ?? string.Empty).GetHashCode() * 31
				+ this.Timestamp.GetHashCode() * 31
				+ this.CreateDate.GetHashCode() * 31
				+ this.ModifyDate.GetHashCode() * 31
				+ this.TotalCommentCount.GetHashCode() * 31
				+ (this.Comments ?? Data.CommentList.Empty).GetHashCode() * 31
				+ (this.Contact ?? Data.Contact.Empty).GetHashCode() * 31
				+ (this.Collection ?? Data.Collection.Empty).GetHashCode() * 31
				+ this.CommentCount.GetHashCode() * 31
				+ this.HasComments.GetHashCode() * 31
				+ this.Type.GetHashCode();
		}

		#endregion
		#region Regarding Subjects
		/// <summary>
		/// Gets or sets the regarding subjects of the recording, if any
		/// </summary>
		public Contact Contact { get; private set; }

		public Collection Collection { get; private set; }
		/// <summary>
		/// Returns the single subject of the recording. Only some recordings
		/// have single subjects, these are recordings that inherit from <see cref="ISubject" />.
		/// </summary>
		public ISubject Subject
		{
			get
			{
				// The contact takes precedence; the collection is only the subject when no contact
				// is set.
				if (this.Contact != null)
				{
					return this.Contact;
				}
				if (this.Collection != null)
				{
					return this.Collection;
				}
				return null;
			}

		}

		#endregion
		#region ISubject
		/// <summary>
		/// Returns a general key describing the recording type and ID
		/// </summary>
		/// <value>The key.</value>
		public abstract String Key { get; }

		/// <summary>
		/// Returns the list of subjects linked to the recording
		/// </summary>
		/// <value>The subjects.</value>
		public abstract List<ISubject> Subjects { get; }
		#endregion
	}
}
