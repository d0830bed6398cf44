using System;

namespace Peltabex.UI.Recordings
{
    /// <summary>
    /// Carries the comment that was just listed while it is being saved.
    /// </summary>
    public class PendingCommentCreatedEventArgs : EventArgs
    {
        public CommentDetailsViewModel Comment { get; private set; }

        public PendingCommentCreatedEventArgs(CommentDetailsViewModel comment)
        {
            Comment = comment;
        }
    }
}
