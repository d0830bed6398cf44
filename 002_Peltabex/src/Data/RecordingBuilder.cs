using System;

namespace Peltabex.Data
{
	/// <summary>
	/// Builder class for recordings
	/// </summary>
	public class RecordingBuilder : BaseBuilder
	{
		public User Author { get; set; }

		public string Body { get; set; }

		public DateTime Timestamp { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		/// <summary>
		/// Gets or sets the total number of comments for the recording on the server.
		/// </summary>
		/// <value>The total number of comments the recording on the server.</value>
		public int TotalCommentCount { get; set; }

		/// <summary>
		/// Starts as an empty list so a builder created directly never has null Comments.
		/// </summary>
		public CommentList Comments { get; set; } = new CommentList();

		public Contact Contact { get; set; }

		public Collection Collection { get; set; }

		public RecordingBuilder() : base()
		{
		}
	}
}
