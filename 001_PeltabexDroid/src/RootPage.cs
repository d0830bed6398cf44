/*
 * Tabbed root page with four tabs: activity feed, recent contacts, tasks and the Android More
 * page. Each child's title is saved and then blanked when the child is added. On every tab change,
 * the saved title of the selected tab becomes this page's Title.
 */
using Peltabex.UI;
using Peltabex.UI.Tasks;
using Peltabex.Droid.Pages;
using Peltabex.Lib;
using Serilog;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Peltabex.Droid
{
    public class RootPage : Xamarin.Forms.TabbedPage
    {
        readonly ILogger Logger = Log.ForContext<RootPage>();
        /// <summary>
        /// Capacity 4 matches the four tabs added in the constructor.
        /// </summary>
        private Dictionary<Page, string> originalTitles = new Dictionary<Page, string>(4);

        public RootPage()
        {
            AddPage(new ActivityFeedPage());
            AddPage(new RecentContactListPage());
            AddPage(new Peltabex.UI.Tasks.TasksPage());
            AddPage(new DroidMorePage());
        }

        private void AddPage(Page page)
        {
            // Only pages added here get a saved title; OnCurrentPageChanged would throw for any
            // other child.
            originalTitles[page] = page.Title;
            page.Title = "";
            this.Children.Add(page);
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            Logger.Debug("Current page changed to {Page}", this.CurrentPage);
            this.Title = originalTitles[CurrentPage];
        }

        protected override void OnAppearing()
        {
            Logger.Trace("OnAppearing");
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Logger.Trace("OnDisappearing");
            base.OnDisappearing();
        }
    }
}
