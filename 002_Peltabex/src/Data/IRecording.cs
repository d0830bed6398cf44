/*
 * A recorded item such as an email or a note, with its author, body, timestamps, comments, linked
 * contact and collection, and a type with a friendly name.
 */
using System;

namespace Peltabex.Data
{
	public interface IRecording : IKeyable, IEntity, ISubject, ISubjectReference, ISubjectReferences
	{
		string ID { get; }
		User Author { get; }
		string Body { get; }
		DateTime Timestamp { get; }
		DateTime CreateDate { get; }
		DateTime ModifyDate { get; }

		int TotalCommentCount { get; }
		CommentList Comments { get; }
		Contact Contact { get; }

		Collection Collection { get; }

		int CommentCount { get; }
		bool HasComments { get; }

		RecordingType Type { get; }
		string FriendlyTypeName { get; }
	}
}
