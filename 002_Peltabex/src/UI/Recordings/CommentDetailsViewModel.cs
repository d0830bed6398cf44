/*
 * Wraps a Comment for display, deriving author and timestamp text from the model, plus an IsSaving
 * flag.
 */
using Peltabex.Data;
using Peltabex.Lib;

namespace Peltabex.UI.Recordings
{
    /// <summary>
    /// One comment as CommentDetailsCell shows it; IsSaving marks a comment still being posted.
    /// </summary>
    public class CommentDetailsViewModel : ViewModel<Comment>
    {
        bool _isSaving;

        public CommentDetailsViewModel(Comment comment) : base(comment)
        {
        }

        public bool IsSaving
        {
            get { return _isSaving; }
            set
            {
                // Only a real change raises PropertyChanged.
                if (_isSaving != value)
                {
                    _isSaving = value;
                    OnPropertyChanged(nameof(IsSaving));
                }
            }
        }

        /// <summary>
        /// A comment without an author gives a null name and avatar rather than throwing.
        /// </summary>
        public string AuthorName => Model.Author?.FriendlyName;

        public string AuthorAvatarUrl => Model.Author?.AvatarUrl;

        public string FriendlyTimestamp => Model.Timestamp.ToFriendlyString();
    }
}
