/*
 * Builds the recording details screen in code and wires it to a RecordingDetailsViewModel. The
 * list header holds the author row and an auto-sized web view for the body. A bottom bar switches
 * between an Add Comment button and an editor with Cancel and Save. The page hands the model
 * callbacks for entering and leaving its view and comment states and for rendering the body, so
 * the model decides what shows while the page owns the controls. Data loads on first appearance
 * only when the model allows it.
 */
using System;
using Peltabex.Data;
using Peltabex.Lib;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace Peltabex.UI.Recordings
{
    /// <summary>
    /// An email or note in full: who wrote it about whom, its body, its comments and a bar to add
    /// one. RecordingDetailsViewModel's states decide which part of the bar shows.
    /// </summary>
    public class RecordingDetailsPage : PeltabexContentPage, IContentPage
    {
        readonly RecordingDetailsViewModel _model;
        readonly EnhancedWebView _bodyView;
        readonly PeltabexListView _commentList;
        readonly Button _newCommentButton;
        readonly Editor _commentEditor;
        readonly StackLayout _commentEditorBar;

        /// <summary>
        /// The recording this page shows, read from the view model's model.
        /// </summary>
        public IKeyable CurrentContent => _model.Model;

        public RecordingDetailsPage(IRecording recording)
        {
            Title = recording.FriendlyTypeName;
            // The view model is set as binding context before any SetBinding below, so every
            // binding resolves against it.
            BindingContext = _model = new RecordingDetailsViewModel(recording);

            var avatar = new AvatarImageView
            {
                HeightRequest = 36,
                WidthRequest = 36,
            };
            avatar.SetBinding(AvatarImageView.SourceProperty, nameof(RecordingDetailsViewModel.AuthorAvatarUrl));

            var headerLabel = new RecordingHeaderLabel();
            headerLabel.SetBinding(HyperlinkLabel.StructuredTextProperty, nameof(RecordingDetailsViewModel.FriendlyDescription));
            // Tapping a linked object in the header navigates to it.
            headerLabel.LinkedObjectSelected += async (sender, e) =>
            {
                await App.Navigation.NavigateToAsync(e.LinkedObject);
            };

            var header = new Grid
            {
                BackgroundColor = Colors.BackgroundLightColor,
                Padding = 8,
                ColumnSpacing = 12,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(36) },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            header.Children.Add(avatar, 0, 0);
            header.Children.Add(headerLabel, 1, 0);

            _bodyView = new EnhancedWebView
            {
                AutosizeHeight = true,
                BackgroundColor = Colors.BackgroundLightColor,
            };
            _bodyView.SetBinding(EnhancedWebView.NavigateCommandProperty, nameof(RecordingDetailsViewModel.NavigateCommand));

            // The header and body sit in the list header so they scroll together with the
            // comments.
            _commentList = new PeltabexListView(ListViewCachingStrategy.RetainElement)
            {
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = new DataTemplate(typeof(CommentDetailsCell)),
                Header = new StackLayout
                {
                    Spacing = 1,
                    Children = { header, _bodyView },
                },
            };
            _commentList.SetBinding(ListView.ItemsSourceProperty, nameof(RecordingDetailsViewModel.Comments));

            _newCommentButton = new Button { Text = "Add Comment" };
            _newCommentButton.SetBinding(Button.CommandProperty, nameof(RecordingDetailsViewModel.NewCommentCommand));

            _commentEditor = new Editor
            {
                Placeholder = "Write a comment",
                HeightRequest = 88,
            };
            // Editor.Text binds two-way by default, so typed text reaches DraftCommentText for the
            // save command.
            _commentEditor.SetBinding(Editor.TextProperty, nameof(RecordingDetailsViewModel.DraftCommentText));

            var cancelButton = new Button { Text = "Cancel", HorizontalOptions = LayoutOptions.StartAndExpand };
            cancelButton.SetBinding(Button.CommandProperty, nameof(RecordingDetailsViewModel.CancelCommentCommand));
            var saveButton = new Button { Text = "Save", HorizontalOptions = LayoutOptions.End };
            saveButton.SetBinding(Button.CommandProperty, nameof(RecordingDetailsViewModel.SaveCommentCommand));

            // Hidden at first; only the state callbacks below toggle this bar and the Add Comment
            // button.
            _commentEditorBar = new StackLayout
            {
                IsVisible = false,
                Children = {
                    _commentEditor,
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children = { cancelButton, saveButton },
                    },
                },
            };

            var layout = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                },
            };
            layout.Children.Add(_commentList, 0, 0);
            layout.Children.Add(new StackLayout
            {
                BackgroundColor = Colors.BackgroundLightColor,
                Padding = 8,
                Children = { _newCommentButton, _commentEditorBar },
            }, 0, 1);
            Content = layout;

            // View state shows the Add Comment button and hides the editor bar.
            _model.EnterViewState = () =>
            {
                _commentEditorBar.IsVisible = false;
                _newCommentButton.IsVisible = true;
                return Task.CompletedTask;
            };
            // Comment state swaps the button for the editor bar and focuses the editor so typing
            // can start at once.
            _model.EnterCommentState = () =>
            {
                _newCommentButton.IsVisible = false;
                _commentEditorBar.IsVisible = true;
                _commentEditor.FocusOnMainThread();
                return Task.CompletedTask;
            };
            _model.ExitCommentState = () =>
            {
                // Leaving comment state unfocuses the editor before hiding the bar, and leaves
                // showing the button to whichever state is entered next.
                _commentEditor.Unfocus();
                _commentEditorBar.IsVisible = false;
                return Task.CompletedTask;
            };
            // The renderer loads the body once Source is set; waiting for the load here would hold
            // up the state machine. Stateless may run this off the main thread, where the renderer
            // would load while the screen creates it, so Source is set on the main thread.
            _model.PerformRendering = () => DeviceExtensions.BeginInvokeOnMainThreadAsync(() =>
            {
                // With no body source the web view is left as it was.
                var html = _model.RecordingBodySource;
                if (html != null)
                    _bodyView.Source = new HtmlSource(html, new Uri(App.Env.BaseUrl), "recording.html");
            });
            // As soon as a pending comment is listed, it is scrolled into view at the bottom with
            // animation.
            _model.PendingCommentCreated += (sender, e) =>
            {
                _commentList.ScrollTo(e.Comment, ScrollToPosition.End, true);
            };
        }

        protected override Task LoadDataAsync(bool isFirstAppearance)
        {
            // A failed load is shown by PeltabexContentPage as an alert.
            if (isFirstAppearance && _model.AllowLoad)
                return _model.LoadData();

            // Later appearances, or a model that disallows loading, fall back to the base class
            // behaviour.
            return base.LoadDataAsync(isFirstAppearance);
        }
    }
}
