/*
 * Navigation page that hosts the tabbed RootPage and serves as the app's IRootPage, exposing the
 * current page, its content and its navigation. It sets the main activity's NewButtonVisible while
 * it is on screen and clears it when it disappears.
 */
using Peltabex.Lib;
using Peltabex.UI;
using Serilog;
using Xamarin.Forms;

namespace Peltabex.Droid
{
    public class RootNavigationPage : NavigationPage, IRootPage
    {

        public RootPage RootPage { get; private set; }
        private MainActivity MainActivity { get; set; }
        private ToolbarItem _searchToolbarItem;

        public RootNavigationPage(MainActivity mainActivity, RootPage rootPage)
            : base(rootPage)
        {
            this.RootPage = rootPage;
            this.MainActivity = mainActivity;
        }

        public void BeforeInAppBrowser()
        {
        }

        protected override void OnAppearing()
        {
            Log.Logger.Trace("OnAppearing");
            base.OnAppearing();
            this.MainActivity.NewButtonVisible = true;
        }

        protected override void OnDisappearing()
        {
            Log.Logger.Trace("OnDisappearing");
            base.OnDisappearing();
            this.MainActivity.NewButtonVisible = false;
        }

        // IRootPage
        public IContentPage CurrentContentPage => this.CurrentPage as IContentPage;
        /// <summary>
        /// Null when the current page is not an IContentPage.
        /// </summary>
        public Peltabex.Data.IKeyable CurrentContent => this.CurrentContentPage?.CurrentContent;
        public Page Page => this;
        public INavigation CurrentNavigation => this.Navigation;
    }
}
