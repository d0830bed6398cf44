/*
 * Holds a comment's author, timestamp and HTML body, copied to and from a JSON object or a
 * CommentBuilder through the entity load overrides. In JSON the timestamp is an integer converted
 * by DateTimeHelpers, and the author is a nested user object.
 */
using Peltabex.Lib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Peltabex.Data
{
	/// <summary>
	/// Comments can be made on deals, persons, companies, cases, or emails
	/// </summary>
	public class Comment : Entity<CommentBuilder>,
			IEquatable<Comment>
	{

		/// <summary>
		/// the comment author/user
		/// </summary>
		public User Author { get; private set; }

		/// <summary>
		/// time and date the comment was made
		/// </summary>
		public DateTime Timestamp { get; private set; }

		/// <summary>
		/// an HTML text body containing the note
		/// </summary>
		public string Body { get; private set; }

    public bool IsSubmitting { get; private set; }


		#region Populating from JSON object
		public Comment(JObject data) { LoadFromData(data); }
    protected override void LoadFromData(JObject data)
    {
      base.LoadFromData(data);

      Body = data.Value<string>("body");
      // Author is replaced only when the key exists; a present author token is read as a JObject
      // for the User constructor.
      if (data.TryGetValue("author", out var value))
        Author = new User(value.Value<JObject>());
      // When the key is absent, Timestamp keeps its prior value, which is the DateTime default on
      // a new instance. The stored value is read as a 32-bit int.
      if (data.TryGetValue("timestamp", out value))
        Timestamp = DateTimeHelpers.FromUnixTimestamp(value.Value<int>());
    }

		protected override void LoadToData(JObject data)
		{
			base.LoadToData(data);

			data["object"] = "comment";
			data["body"] = Body;
			// A comment without an author writes JSON null.
			data["author"] = Author?.ToJsonData(true);
			// Written even when unset, so a default DateTime also goes through ToUnixTimestamp.
			data["timestamp"] = Timestamp.ToUnixTimestamp();
		}
		#endregion

		#region Populating from [builder] object
		public Comment(CommentBuilder builder) { LoadFromBuilder(builder); }
		/// <summary>
		/// IsSubmitting is not copied from the builder, which has no such property.
		/// </summary>
		protected override void LoadFromBuilder(CommentBuilder builder)
		{
			base.LoadFromBuilder(builder);

			Body = builder.Body;
			Author = builder.Author;
			Timestamp = builder.Timestamp;
		}

		protected override void LoadToBuilder(CommentBuilder builder)
		{
			base.LoadToBuilder(builder);

			builder.Body = Body;
			builder.Author = Author;
			builder.Timestamp = Timestamp;
		}
		#endregion

    protected override void DebugAnnotations(List<string> annotations)
    {
      base.DebugAnnotations(annotations);
      annotations.Add($"{nameof(Body)}={Body}");
      annotations.Add($"{nameof(Timestamp)}={Timestamp.ToString()}");
      annotations.Add($"{nameof(Author)}={Author?.ToString()}");
    }

    public bool Equals(Comment other)
    {
      if (other == null) return false;
      // Timestamp and IsSubmitting take part in both equality and the hash.
      return base.Equals(other)
        && Equals(Author, other.Author)
        && DateTime.Equals(Timestamp, other.Timestamp)
        && string.Equals(Body, other.Body)
        && Equals(IsSubmitting, other.IsSubmitting);
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      var other = obj as Comment;
      if (other == null) return false;
      return Equals(other);
    }
    /// <summary>
    /// Each term is multiplied by 31 and the results are summed; a null Author hashes as
    /// User.Empty.
    /// </summary>
    public override int GetHashCode()
      => base.GetHashCode()
        * 31
        + (Author ?? Data.User.Empty).GetHashCode()
        * 31
        + Timestamp.GetHashCode()
        * 31
        + (Body ?? string.Empty).GetHashCode()
        * 31
        + IsSubmitting.GetHashCode();
  }
}
