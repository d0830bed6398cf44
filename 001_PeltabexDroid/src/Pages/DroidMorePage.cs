/*
 * Android version of the More tab: a ListView whose rows come from MorePage's cell factories, with
 * the current user's header above the rows and a sign-out button as the footer. Each item in the
 * list is itself a DataTemplate, and the PassthroughDataTemplateSelector is set as the
 * ItemTemplate.
 */
using Peltabex.UI;
using Peltabex.UI.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Peltabex.Droid.Pages
{
    public class DroidMorePage : MorePage
    {
        public DroidMorePage()
        {
            // The lambdas wrap the base-class cell factories so each one can back a DataTemplate;
            // they run whenever the list creates that cell.
            Func<object> TagsCell = () => base.TagsCell();
            Func<object> CurrentAccountCell = () => base.CurrentAccountCell();
            Func<object> AccountSwitchCell = () => base.AccountSwitchCell();
            Func<object> FeedbackCell = () => base.FeedbackCell();
            Func<object> VersionCell = () => base.VersionCell();
            Func<object> DeveloperToolsCell = () => base.DeveloperToolsCell();

            var dataTemplates = new List<DataTemplate>()
                {
                    new DataTemplate(TagsCell),
                    new DataTemplate(CurrentAccountCell),
                    new DataTemplate(AccountSwitchCell),
                    new DataTemplate(FeedbackCell),
                    new DataTemplate(VersionCell),
                };

            // Checked once, at construction; changing DeveloperMode later does not add or remove
            // the row on this page.
            if (App.Settings.DeveloperMode)
                dataTemplates.Add(new DataTemplate(DeveloperToolsCell));

            var table = new ListView
            {
                ItemTemplate = new PassthroughDataTemplateSelector(),
                Header = new UserHeader(App.Session.CurrentUser),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Clearing the selection raises ItemSelected again with null, and the null check ends
            // that second call, so rows respond to taps without staying highlighted.
            table.ItemSelected += (sender, e) =>
            {
                if (table.SelectedItem != null)
                {
                    table.SelectedItem = null;
                }
            };
            // The button's command runs the base page's OnSignOut asynchronously.
            table.Footer = new Button
            {
                Text = "Sign Out",
                HorizontalOptions = LayoutOptions.Center,
                Command = new Command(async () => await OnSignOut()),
                WidthRequest = 172,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 16, 0, 32),
                BackgroundColor = Colors.Accent,
                TextColor = Colors.TextOnDark,
            };

            table.ItemsSource = dataTemplates;
            base.Content = table;
        }
    }
}
