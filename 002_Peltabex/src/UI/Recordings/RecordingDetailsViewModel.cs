/*
 * Drives the detail view of one recording, an email or a note, through a Stateless state machine.
 * The path runs Uninitialized → Load → View, and View branches into Comment and SavingComment. The
 * UI commands only fire triggers. The machine's entry actions do the work: loading the full
 * recording from RecordingStore, then rendering, or posting the draft comment. The view supplies
 * EnterViewState, EnterCommentState, ExitCommentState and PerformRendering, and the machine awaits
 * these on entering or leaving states. After every transition, CurrentState and the can-execute of
 * the load and new comment commands are refreshed, so bound buttons follow the machine.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Stateless;
using System.Windows.Input;
using Peltabex.Lib;
using Peltabex.UI.RecordingFeed;
using Peltabex.Data.Stores;
using Peltabex.Api;
using Peltabex.Data;
using Splat;
using Xamarin.Forms;

namespace Peltabex.UI.Recordings
{
    public class RecordingDetailsViewModel : ViewModel<IRecording>
    {
        public enum States
        {
            Uninitialized,
            Load,
            View,
            Comment,
            SavingComment
        }

        public enum Triggers
        {
            Load,
            LoadComplete,
            NewComment,
            CancelComment,
            CreatePendingComment,
            SaveComment,
            SaveCommentFailed,
            SaveCommentCompleted
        }

        /// <summary>
        /// The machine starts in Uninitialized, where only Load is permitted, so LoadData must run
        /// before any comment trigger can be fired.
        /// </summary>
        private StateMachine<States, Triggers> _stateMachine = new StateMachine<States, Triggers>(States.Uninitialized);
        private string _draftCommentText;

        public ICommand LoadDataCommand { get; private set; }
        public ICommand NewCommentCommand { get; private set; }
        public ICommand SaveCommentCommand { get; private set; }
        public ICommand CancelCommentCommand { get; private set; }
        public ICommand NavigateCommand { get; private set; }

        public Func<Task> EnterViewState { get; set; }
        public Func<Task> EnterCommentState { get; set; }
        public Func<Task> ExitCommentState { get; set; }
        public Func<Task> PerformRendering { get; set; }

        public event EventHandler<PendingCommentCreatedEventArgs> PendingCommentCreated;

        public bool IsExpanded { get; private set; }
        public States CurrentState { get { return _stateMachine.State; } }

        public EnhancedObervableCollection<CommentDetailsViewModel> Comments { get; private set; } = new EnhancedObervableCollection<CommentDetailsViewModel>();
        /// <summary>
        /// A whitespace-only draft such as "  " counts as a draft but not as valid, so it is kept
        /// but cannot be saved.
        /// </summary>
        public bool HasDraftComment => !String.IsNullOrEmpty(_draftCommentText);
        public bool IsDraftCommentValid => !String.IsNullOrWhiteSpace(_draftCommentText);

        /// <summary>
        /// These ask the machine whether the trigger is permitted now. In Comment, for example,
        /// only CancelComment and SaveComment are permitted, so AllowNewComment is false.
        /// </summary>
        public bool AllowNewComment => _stateMachine.CanFire(Triggers.NewComment);
        public bool AllowLoad => _stateMachine.CanFire(Triggers.Load);

        /// <summary>
        /// The email sender's avatar comes first. For notes, or when the sender or its avatar is
        /// missing, the model author's avatar is used instead.
        /// </summary>
        public string AuthorAvatarUrl => ((this.Model as Email)?.Sender?.AvatarUrl ?? this.Model.Author?.AvatarUrl);

        public bool HasComments => Comments.Count > 0;

        public string DraftCommentText
        {
            get
            {
                return _draftCommentText;
            }
            set
            {
                // Only a real change notifies, so assigning the same text does not re-query the
                // save command.
                if (!String.Equals(_draftCommentText, value))
                {
                    _draftCommentText = value;

                    // The derived draft flags are notified with the text, and SaveCommentCommand
                    // re-reads IsDraftCommentValid for its can-execute.
                    OnPropertyChanged(nameof(DraftCommentText), nameof(HasDraftComment), nameof(IsDraftCommentValid));
                    ((Command)SaveCommentCommand).ChangeCanExecute();
                }
            }
        }

        public StructuredText FriendlyDescription
        {
            get
            {
                // Only emails and notes get a description; any other model yields null.
                switch (Model)
                {
                    case Email email:
                        return RecordingMessageBuilder.GenerateEmailMessage(email);

                    case Note note:
                        return RecordingMessageBuilder.GenerateNoteMessage(note);

                    default:
                        return null;
                }
            }
        }

        public string RecordingBodySource
        {
            get
            {
                // Nothing is rendered until the recording is expanded, which OnLoadData sets after
                // fetching the full record. A null or empty body also yields null.
                if (!IsExpanded || String.IsNullOrEmpty(Model.Body))
                    return null;
                var rendererTemplate = new RecordingBodyTemplate() { Model = new RecordingBodyModel(Model) };
                return rendererTemplate.GenerateString();
            }
        }

        /// <summary>
        /// Configures every transition first, then creates the commands, whose can-execute reads
        /// AllowLoad, AllowNewComment and IsDraftCommentValid.
        /// </summary>
        public RecordingDetailsViewModel(IRecording recording, bool isExpanded = false) : base(recording)
        {
            IsExpanded = isExpanded;

            _stateMachine.Configure(States.Uninitialized)
                .Permit(Triggers.Load, States.Load);

            _stateMachine.Configure(States.Load)
                .OnEntryAsync(OnLoadData)
                .Permit(Triggers.LoadComplete, States.View);

            // PerformRendering runs only when View is reached through LoadComplete, while
            // EnterViewState runs on every entry. From View, Load can be fired again to reload the
            // recording.
            _stateMachine.Configure(States.View)
                .OnEntryFromAsync(Triggers.LoadComplete, () => PerformRendering?.Invoke())
                .OnEntryAsync(async () =>
                {
                    await EnterViewState?.Invoke();
                })
                .Permit(Triggers.NewComment, States.Comment)
                .Permit(Triggers.Load, States.Load);

            // Comment States. While a comment saves, the new comment and load triggers it would
            // inherit from View are ignored, so the save's own trigger ends the state.
            _stateMachine.Configure(States.SavingComment)
                .SubstateOf(States.View)
                .OnEntryAsync(OnSaveComment)
                .Ignore(Triggers.NewComment)
                .Ignore(Triggers.Load)
                .Permit(Triggers.SaveCommentCompleted, States.View)
                .Permit(Triggers.SaveCommentFailed, States.Comment);

            // Leaving Comment, whether to cancel or to save, awaits ExitCommentState. A failed
            // save comes back here and awaits EnterCommentState again.
            _stateMachine.Configure(States.Comment)
                .OnEntryAsync(async () =>
                {
                    await EnterCommentState?.Invoke();
                })
                .OnExitAsync(async () =>
                {
                    await ExitCommentState?.Invoke();
                })
                .Permit(Triggers.CancelComment, States.View)
                .Permit(Triggers.SaveComment, States.SavingComment);

            _stateMachine.OnTransitioned(obj =>
            {
                OnPropertyChanged(nameof(CurrentState));

                ((Command)NewCommentCommand).ChangeCanExecute();
                ((Command)LoadDataCommand).ChangeCanExecute();
            });

            // Any add, remove or batch reset of Comments, including the pending comment during a
            // save, re-notifies HasComments.
            Comments.CollectionChanged += (sender, e) =>
            {
                OnPropertyChanged(nameof(Comments), nameof(HasComments));
            };

            LoadDataCommand = new Command(async () => await LoadData(), () => AllowLoad);
            NewCommentCommand = new Command(async () => await NewComment(), () => AllowNewComment);
            CancelCommentCommand = new Command(async () => await CancelComment());
            SaveCommentCommand = new Command(async () => await SaveComment(), () => IsDraftCommentValid);
            // NavigateCommand accepts every URI, because CanSelectUri returns true, and passes the
            // URI to app navigation.
            NavigateCommand = new Command<Uri>(async (uri) => await OnUriSelected(uri), (uri) => CanSelectUri(uri));
        }

        public async Task LoadData()
        {
            await _stateMachine.FireAsync(Triggers.Load);
        }

        public async Task NewComment()
        {
            await _stateMachine.FireAsync(Triggers.NewComment);
        }

        public async Task CancelComment()
        {
            await _stateMachine.FireAsync(Triggers.CancelComment);
        }

        /// <summary>
        /// The same validity check as the command's can-execute, so a direct call with a blank
        /// draft fires nothing.
        /// </summary>
        public async Task SaveComment()
        {
            if (!IsDraftCommentValid)
                return;

            await _stateMachine.FireAsync(Triggers.SaveComment);
        }

        /// <summary>
        /// Entry action of Load. It fetches the full email or note by ID and fires LoadComplete to
        /// move to View. If the model is neither type, or nothing comes back, the machine stays in
        /// Load, where only LoadComplete is permitted.
        /// </summary>
        private async Task OnLoadData()
        {
            IRecording fullRecording = null;

            switch (Model)
            {
                case Email email:
                    fullRecording = await RecordingStore.GetEmail(email.ID);
                    break;

                case Note note:
                    fullRecording = await RecordingStore.GetNote(note.ID);
                    break;
            }

            if (fullRecording != null)
            {
                // This is set before LoadModel so that Comments gets filled and
                // RecordingBodySource produces content.
                IsExpanded = true;
                LoadModel(fullRecording);
                await _stateMachine.FireAsync(Triggers.LoadComplete);
            }
        }

        /// <summary>
        /// Entry action of SavingComment. It shows the comment optimistically, posts the draft, and
        /// on success fires SaveCommentCompleted to return to View.
        /// </summary>
        private async Task OnSaveComment()
        {

            // The pending comment is already in Comments with IsSaving true before the request, so
            // PendingCommentCreated listeners can show it at once.
            var pendingComment = CreatePendingComment();
            PendingCommentCreated?.Invoke(this, new PendingCommentCreatedEventArgs(pendingComment));

            try
            {
                // Save the comment
                await App.Current.Resolve<RecordingStore>().CommentOnRecording(Model.ID, DraftCommentText);

                pendingComment.IsSaving = false;
                // Clearing the draft through the setter also disables SaveCommentCommand.
                DraftCommentText = null;

                await _stateMachine.FireAsync(Triggers.SaveCommentCompleted);
            }
            catch (ApiException ex)
            {
                // Only ApiException is handled here. The pending comment is withdrawn and the
                // error is shown. SaveCommentFailed then returns to Comment with the draft text
                // still set for another try.
                Logger.TraceException(ex);

                Comments.Remove(pendingComment);
                await App.DisplayExceptionAlert(ex, "Error saving comment");

                // Not entirely sure why, but if we don't pause the state
                // resolution for a little bit, the editor doesn't come back
                // clean.
                await Task.Delay(50);

                await _stateMachine.FireAsync(Triggers.SaveCommentFailed);
            }
        }

        private CommentDetailsViewModel CreatePendingComment()
        {
            // The comment is built from the current draft text and marked as saving until the
            // store call finishes.
            var comment = new CommentDetailsViewModel(App.Data.Recordings.NewComment(DraftCommentText))
            {
                IsSaving = true
            };
            Comments.Add(comment);
            return comment;
        }

        private bool CanSelectUri(Uri uri)
        {
            return true;
        }

        private async Task OnUriSelected(Uri uri)
        {
            App.Navigation.NavigateToUri(uri);
        }

        /// <summary>
        /// Comments is replaced in one batch only when expanded, so a collapsed view keeps its
        /// current list. Either way, the derived properties are re-notified because the model
        /// changed.
        /// </summary>
        protected override void LoadModel(IRecording model)
        {
            base.LoadModel(model);

            if (IsExpanded)
            {
                var comments = new List<CommentDetailsViewModel>(model.Comments.Count);
                foreach (var comment in model.Comments)
                {
                    comments.Add(new CommentDetailsViewModel(comment));
                }
                Comments.BatchReset(comments);
            }

            OnPropertyChanged(nameof(RecordingBodySource),
                nameof(AuthorAvatarUrl),
                nameof(HasComments),
                nameof(FriendlyDescription),
                nameof(Comments));
        }
    }
}
