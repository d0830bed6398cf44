/*
 * Provides a content page with a jump bar whose search mode is driven by a platform renderer. The
 * renderer attaches through SetRenderer, and its entering, entered, exiting and exited events are
 * forwarded as this page's events. The entered and exited steps also track IsSearchModeActive,
 * toggle the back-swipe gesture and reset the results page. The results page is created lazily and
 * dropped when the page disappears outside search mode. On Android, the constructor also adds a
 * toolbar button that opens a SearchPage.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class JumpBarPage : PeltabexContentPage, IJumpBarPage
    {
        private string _viewModePlaceholderText;
        private IJumpBarPageRenderer _renderer;
        private JumpBarResultsPage _resultsPage;
        private BackButtonStyle _originalBackButtonStyle;

        public static readonly BindableProperty JumpBarVisibleProperty =
            BindableProperty.Create(nameof(JumpBarVisible), typeof(bool), typeof(JumpBarPage), true, BindingMode.OneWay);

        public bool JumpBarVisible
        {
            get { return (bool)GetValue(JumpBarVisibleProperty); }
            set { SetValue(JumpBarVisibleProperty, value); }
        }

        /// <summary>
        /// Entering and exiting pass the renderer's CancelEventArgs through unchanged, so a handler
        /// setting Cancel writes to the renderer's own args.
        /// </summary>
        public event EventHandler<CancelEventArgs> EnteringSearchMode;
        public event EventHandler EnteredSearchMode;
        public event EventHandler<CancelEventArgs> ExitingSearchMode;
        public event EventHandler ExitedSearchMode;

        public bool IsSearchModeActive { get; private set; }

        /// <summary>
        /// Falls back in order: the explicit text, then Title, then SearchModePlaceholderText.
        /// Example: with no explicit text and Title "Contacts", this returns "Contacts"; with Title
        /// also empty, it returns the search placeholder.
        /// </summary>
        public string ViewModePlaceholderText
        {
            get
            {
                if (!string.IsNullOrEmpty(_viewModePlaceholderText))
                    return _viewModePlaceholderText;
                if (!string.IsNullOrEmpty(Title))
                    return Title;
                return SearchModePlaceholderText;
            }
            protected set
            {
                _viewModePlaceholderText = value;
            }
        }

        public string SearchModePlaceholderText { get; protected set; } = "Search for a person or company";

        private ToolbarItem _searchToolbarItem;

        public JumpBarPage()
        {
            this.BackButtonStyle = BackButtonStyle.Chevron;
            
                if (Device.RuntimePlatform == Device.Android)
                    SetupSearchButton();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Outside search mode, the results page is dropped so the next ResultsView read builds
            // a fresh one; during search it is kept.
            if(!IsSearchModeActive && _resultsPage != null)
            {
                _resultsPage = null;
            }
        }

        /// <summary>
        /// Built on first read with this page as its parent, and reused until OnDisappearing drops
        /// it.
        /// </summary>
        public JumpBarResultsPage ResultsView
        {
            get
            {
                if (_resultsPage == null)
                {
                    _resultsPage = new JumpBarResultsPage(this);
                    _resultsPage.Parent = this;
                }
                return _resultsPage;
            }
        }

        /// <summary>
        /// Subscribes to the renderer's four search-mode events; ClearRenderer removes the same
        /// four handlers and forgets the renderer.
        /// </summary>
        void IJumpBarPage.SetRenderer(IJumpBarPageRenderer renderer)
        {
            _renderer = renderer;

            _renderer.EnteringSearchMode += OnEnteringSearchMode;
            _renderer.EnteredSearchMode += OnEnteredSearchMode;
            _renderer.ExitingSearchMode += OnExitingSearchMode;
            _renderer.ExitedSearchMode += OnExitedSearchMode;
        }

        void IJumpBarPage.ClearRenderer()
        {
            if (_renderer == null) return;

            _renderer.EnteringSearchMode -= OnEnteringSearchMode;
            _renderer.EnteredSearchMode -= OnEnteredSearchMode;
            _renderer.ExitingSearchMode -= OnExitingSearchMode;
            _renderer.ExitedSearchMode -= OnExitedSearchMode;

            _renderer = null;
        }

        /// <summary>
        /// Requires a renderer set by SetRenderer; with none, _renderer is null and this call
        /// throws.
        /// </summary>
        public Task EnterSearchMode(string query = null)
        {
            return _renderer.RequestEnterSearchMode(query);
        }

        private void OnEnteringSearchMode(object sender, CancelEventArgs e)
        {
            EnteringSearchMode?.Invoke(this, e);
        }

        private void OnEnteredSearchMode(object sender, EventArgs e)
        {
            // Back-swipe navigation stays off while search is active and is turned on again on
            // exit.
            IsSearchModeActive = true;
            this.PopGestureEnabled = false;
            EnteredSearchMode?.Invoke(this, e);
        }

        private void OnExitingSearchMode(object sender, CancelEventArgs e)
        {
            ExitingSearchMode?.Invoke(this, e);
        }

        private void OnExitedSearchMode(object sender, EventArgs e)
        {
            IsSearchModeActive = false;
            // Resets the results page only if one exists, without creating it.
            _resultsPage?.Reset();
            this.PopGestureEnabled = true;
            ExitedSearchMode?.Invoke(this, e);
        }

        protected void SetupSearchButton()
        {
            _searchToolbarItem = new ToolbarItem
            {
                Icon = SearchPage.ToolbarIcon,
            };

            _searchToolbarItem.Clicked += async (sender, e) =>
            {
                await this.Navigation.PushAsync(new SearchPage());
            };

            this.ToolbarItems.Add(_searchToolbarItem);
        }
    }
}
