/*
 * Reads recordings (paged lists, emails, notes) and creates notes and comments as the session's
 * current user. The fetches are static; creating calls post first and then publish messages
 * carrying the server's copy on the injected hub. The static Client getter reads the app's current
 * user client on each access, as AbstractStore does, though this class does not derive from it.
 */
using Peltabex.Api;
using Peltabex.Data;
using Peltabex.Lib;
using Peltabex.Services;
using System;
using System.Threading.Tasks;
using TinyMessenger;

namespace Peltabex.Data.Stores
{
  public class FeedForContactChangeMessage : GenericTinyMessage<Contact>
  {
    public FeedForContactChangeMessage(RecordingStore sender, Contact contact) : base(sender, contact)
    {
    }
  }

  public class CommentCreatedMessage : TinyMessageBase
  {
    public Comment Comment { get; }

    public CommentCreatedMessage(object sender, Comment comment) : base(sender)
    {
      Comment = comment;
    }
  }

  public class NoteCreatedMessage : TinyMessageBase
  {
    public Note Note { get; }

    public NoteCreatedMessage(object sender, Note note) : base(sender)
    {
      Note = note;
    }
  }

  public class GetRecordingListArgs
  {
    public string ContactID { get; set; }
    public DateTime? AfterTimestamp { get; set; }
    public DateTime? BeforeTimestamp { get; set; }
    public int Limit { get; set; }
  }

  public class RecordingStore
  {
    private readonly ITinyMessengerHub MessageHub;
    private readonly SessionService SessionService;

    private static Client Client
    {
      get { return App.ApiManager.UserClient; }
    }

    public RecordingStore(
      ITinyMessengerHub messageHub,
      SessionService sessionService)
    {
      MessageHub = messageHub;
      SessionService = sessionService;
    }

    /// <summary>
    /// Contact ID and limit are always added and the timestamps only when set; each timestamp goes
    /// out as a Unix timestamp string.
    /// </summary>
    public static async Task<RecordingList> GetRecordingList(GetRecordingListArgs args)
    {
      var q = new QueryParams
      {
        {"contact_id", args.ContactID},
        {"limit", args.Limit.ToString()}
      };

      if (args.BeforeTimestamp.HasValue)
      {
        q.Add("before_timestamp", args.BeforeTimestamp.Value.ToUnixTimestamp().ToString());
      }

      if (args.AfterTimestamp.HasValue)
      {
        q.Add("after_timestamp", args.AfterTimestamp.Value.ToUnixTimestamp().ToString());
      }

      // Runs after every optional key is in, so its filtering sees the whole set.
      q.RejectEmptyValues();

      var uri = Client.BuildUri("recordings", q);
      return await Client.GetEntityAsync<RecordingList>(uri);
    }

    /// <summary>
    /// Emails and notes share the recordings endpoint with the same html and expanded flags; only
    /// the type parsed from the reply differs.
    /// </summary>
    public static async Task<Email> GetEmail(string id)
    {
      var q = new QueryParams
      {
        {"html", "1"},
        {"expanded", "1"}
      };
      var uri = Client.BuildUri("recordings/" + id, q);
      return await Client.GetEntityAsync<Email>(uri);
    }

    public static async Task<Note> GetNote(string id)
    {
      var q = new QueryParams
      {
        {"html", "1"},
        {"expanded", "1"}
      };
      var uri = Client.BuildUri("recordings/" + id, q);
      return await Client.GetEntityAsync<Note>(uri);
    }

    public bool ValidateNote(Note note)
    {
      // A note is valid only with an author, a contact, and a body that is not blank.
      return note.Author != null && !string.IsNullOrWhiteSpace(note.Body) && note.Contact != null;
    }

    public Note NewNote(Contact contact)
    {
      var builder = NewNoteBuilder();
      builder.Contact = contact;
      return new Note(builder);
    }

    /// <summary>
    /// Always POSTs to recordings, so every call creates a note; both messages carry the server's
    /// copy, and the feed message names the contact on that copy.
    /// </summary>
    public async Task<Note> SaveNote(Note note)
    {
      var resultNote = await Client.PostEntityAsync<Note>(Client.BuildUri("recordings"), note);
      MessageHub.Publish(new NoteCreatedMessage(this, resultNote));
      MessageHub.Publish(new FeedForContactChangeMessage(this, resultNote.Contact));
      return resultNote;
    }

    private NoteBuilder NewNoteBuilder()
    {
      return new NoteBuilder() {Author = SessionService.CurrentUser};
    }

    /// <summary>
    /// Builds a local comment: the body is passed through TrimAndReduce and stamped with local
    /// time.
    /// </summary>
    public Comment NewComment(string body)
    {
      return new Comment(new CommentBuilder
      {
        Author = SessionService.CurrentUser,
        Body = body.TrimAndReduce(),
        Timestamp = DateTime.Now,
      });
    }

    /// <summary>
    /// Unlike NewComment, the body is sent as given and no timestamp is set before posting to the
    /// recording's comments.
    /// </summary>
    public async Task<Comment> CommentOnRecording(string id, string commentBody)
    {
      var comment = new Comment(new CommentBuilder()
      {
        Author = SessionService.CurrentUser,
        Body = commentBody
      });
      comment = await Client.PostEntityAsync<Comment>(Client.BuildUri("recordings/" + id + "/comments"), comment);
      MessageHub.Publish(new CommentCreatedMessage(this, comment));
      return comment;
    }
  }
}
