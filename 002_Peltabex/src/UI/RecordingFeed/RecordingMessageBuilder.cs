/*
 * Turns recordings into rich text for the feed. Header lines are StructuredText in which entity
 * names are bold spans, linked through LinkSpan when App.Navigation can open them. Only Email and
 * Note get a header, and each header ends with a newline and a muted friendly date. Body previews
 * and comment lines are built as FormattedString.
 */
using Peltabex.Data;
using System;
using System.Diagnostics.CodeAnalysis;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.RecordingFeed
{
	public static class RecordingMessageBuilder
	{
		public static StructuredText GenerateRecordingMessage(IRecording recording)
		{
			var email = recording as Email;
			if (email != null)
			{
				return GenerateEmailMessage(email);
			}
			
			var note = recording as Note;
			if (note != null)
			{
				return GenerateNoteMessage(note);
			}
			
			// Recordings that are neither Email nor Note get a null header.
			return null;
		}
		
		public static StructuredText GenerateNoteMessage(Note note)
		{
			var message = new StructuredText();
			
			message.Spans.Add(LinkSpan(note.Author.DisplayName, note.Author));
			message.Spans.Add(TextSpan(" left a note about "));
			// Produces "<author> left a note about <subject>", with the muted date on a second
			// line.
			message.Spans.Add(LinkSpan(note.Subject.SubjectDescription, note.Subject));
			message.Spans.Add(TextSpan("\n"));
			message.Spans.Add(MutedSpan(note.CreateDate.ToFriendlyString()));
			
			return message;
		}
		
		public static StructuredText GenerateEmailMessage(Email email)
		{
			var message = new StructuredText();
			
			// Sender
			if (email.Sender != null)
			{
				message.Spans.Add(LinkSpan(email.Sender.DisplayName, email.Sender));
			}
			else
			{
				// A missing sender or recipient still gives a bold placeholder, so the sentence
				// keeps its shape.
				message.Spans.Add(BoldSpan("(Deleted User)"));
			}
			
			// To <recipient>
			message.Spans.Add(TextSpan(" emailed "));
			if (email.Recipient != null)
			{
				message.Spans.Add(LinkSpan(email.Recipient.DisplayName, email.Recipient));
			}
			else
			{
				message.Spans.Add(BoldSpan("(Deleted Recipient)"));
			}
			
			// About <contact> when contact is not a participant.
			if (!email.ContactIsParticipant)
			{
				// The clause is added only when ContactIsParticipant is false, for example
				// "<sender> emailed <recipient> about <contact>", and only then is Contact read.
				message.Spans.Add(TextSpan(" about "));
				message.Spans.Add(LinkSpan(email.Contact.DisplayName, email.Contact));
			}
			
			// Date
			message.Spans.Add(TextSpan("\n"));
			message.Spans.Add(MutedSpan(email.CreateDate.ToFriendlyString()));
			
			return message;
		}
		
		public static FormattedString GenerateCommentMessage(Comment comment)
		{
			var message = new FormattedString();
			
			// Author
			message.Spans.Add(new Span { Text = comment.Author.FriendlyName, FontAttributes = FontAttributes.Bold, FontSize = 14 });
			
			// Date
			message.Spans.Add(new Span { Text = " • " + comment.Timestamp.ToFriendlyString(), ForegroundColor = Colors.TextSecondaryOnLight });
			
			// Preview of RecordingBody
			message.Spans.Add(new Span { Text = "\n" + comment.Body, FontSize = 14});
			
			return message;
		}
		
		public static FormattedString GenerateRecordingBodyPreview(IRecording recording)
		{
			// Emails get a bold subject line above the body. Every other recording returns its
			// Body unchanged as the preview.
			var email = recording as Email;
			if (email != null)
			{
				var emailHeader = new FormattedString();
				
				// Subject
				emailHeader.Spans.Add(new Span { Text = email.SubjectLine, FontSize = 14, FontAttributes = FontAttributes.Bold });
				
				// Preview of Body
				emailHeader.Spans.Add(new Span { Text = "\n" + recording.Body, FontSize = 14 });
				
				return emailHeader;
			}
			
			return recording.Body;
		}
		
		private static StructuredTextSpan TextSpan(string text)
		{
			return new StructuredTextSpan { Text = text };
		}
		
		private static StructuredTextSpan MutedSpan(string text)
		{
			return new StructuredTextSpan { Text = text, IsMuted = true };
		}
		
		private static StructuredTextSpan BoldSpan(string text)
		{
			return new StructuredTextSpan { Text = text, IsBold = true };
		}
		
		private static StructuredTextSpan LinkSpan(string text, object tryLinkedObject)
		{
			var structuredTextSpan = new StructuredTextSpan
			{
				Text = text,
				IsBold = true,
			};
			
			// Without a navigable target the span is still bold but has no LinkedObject, so
			// tapping it cannot trigger navigation.
			if (App.Navigation.CanNavigateTo(tryLinkedObject))
			{
				structuredTextSpan.LinkedObject = tryLinkedObject;
			}
			
			return structuredTextSpan;
		}
	}
}
