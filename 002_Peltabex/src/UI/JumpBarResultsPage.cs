/*
 * Shows results under a jump bar. While the contact search is idle and empty, the list holds
 * recently viewed items grouped by name, with a tags footer. Once a search is loading or has
 * results, it switches to a flat list of search results. The contact source's loading events and
 * each page appearance run UpdateDataSource, which binds one of the two sources. Each Show method
 * returns early when its source is already bound, so repeated calls only refresh the loading
 * footer. Choosing a string row passes its text back to the owning jump bar page, which enters
 * search mode with it.
 */
using System;
using Peltabex.Data;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class JumpBarResultsPage : ContentPage
	{
		ContactSearchDataSource _source;
		RecentlyViewedDataSource _recentDataSource;

		PeltabexListView _listView;
		TagsCalloutFooter _tagsCalloutFooter;

		/// <summary>
		/// A weak reference lets the owning page be collected while this page still exists; once it
		/// has been, selecting a search row does nothing.
		/// </summary>
		System.WeakReference<IJumpBarPage> _jumpBarPage;

		public JumpBarResultsPage(IJumpBarPage jumpBarPage)
		{
			_jumpBarPage = new System.WeakReference<IJumpBarPage>(jumpBarPage);

			_source = new ContactSearchDataSource();
			_source.LoadingChanged += (sender, e) => UpdateDataSource();

			_recentDataSource = new RecentlyViewedDataSource();

			_listView = new PeltabexListView {
				ItemTemplate = new TemplateSelector(),
				BlankStateMessage = "No results found",
			};

			_listView.Behaviors.Add(new ContentNavigationListViewBehavior());
			_listView.ItemSelected += (sender, e) => {
				// Only string items, which TemplateSelector draws as RecentSearchCell rows, start
				// search mode.
				if (e.SelectedItem is string search)
				{
					if (_jumpBarPage.TryGetTarget(out var page))
						page.EnterSearchMode(search);
				}
			};

			Content = _listView;
		}

		public async System.Threading.Tasks.Task BeginSearch(string query)
		{
			try {
				// The term returned by the search queue is saved to the current account's recent
				// searches only when it is neither null nor empty.
				var searchTerm = await _source.QueueSearch(query);
				if (!String.IsNullOrEmpty(searchTerm))
					App.Settings.AddSearchToRecentList(App.Session.CurrentAccount.ID, searchTerm);
			}
			catch (Exception ex) {
				// A failure in queuing or saving shows as an alert instead of reaching the caller.
				await this.DisplayExceptionAlert(ex, "An error occured");
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			UpdateDataSource();
		}

		public void Reset()
		{
			_source.Reset();
			UpdateDataSource();
		}

		void UpdateDataSource()
		{
			if (_source.IsIdleAndEmpty) {
				ShowPlaceholderDataSource();
			}
			else {
				ShowSearchDataSource();
			}
		}

		void ShowSearchDataSource()
		{
			// The footer must follow loading even when this source is already bound, so it is set
			// before the early return.
			_listView.HasLoadingFooter = _source.IsLoading;
			if (_listView.ItemsSource == _source)
				return;

			// nuke ItemsSource while making changes
			_listView.ItemsSource = null;

			_listView.SeparatorVisibility = SeparatorVisibility.None;
			_listView.IsGroupingEnabled = false;
			_listView.RowHeight = 56;

			// re-bind ItemsSource
			_listView.ItemsSource = _source;
		}

		void ShowPlaceholderDataSource()
		{
			if (_listView.ItemsSource == _recentDataSource)
				return;

			// nuke ItemsSource while making changes
			_listView.ItemsSource = null;

			// Recent items are reloaded only when switching to this source, not on every update.
			_recentDataSource.Load();

			_listView.SeparatorVisibility = SeparatorVisibility.Default;
			_listView.IsGroupingEnabled = true;
			_listView.GroupDisplayBinding = new Binding("Name");

			// re-bind ItemsSource
			_listView.ItemsSource = _recentDataSource;
			_listView.RowHeight = -1;
			_listView.HasLoadingFooter = false; // must be called after ItemsSource is set

			if (_tagsCalloutFooter == null)
				_tagsCalloutFooter = new TagsCalloutFooter();

			_listView.Footer = _tagsCalloutFooter; // can be safely recalled multiple times
		}

		class RecentSearchCell : TextCell
		{
			public static readonly DataTemplate Template = new DataTemplate(typeof(RecentSearchCell));

			protected override void OnBindingContextChanged()
			{
				base.OnBindingContextChanged();
				Text = this.BindingContext?.ToString();
			}
		}

		class TemplateSelector : DataTemplateSelector
		{
			protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
			{
				if (item is Contact)
					return ContactCell.Template;
				else
					return RecentSearchCell.Template;
			}
		}

		class TagsCalloutFooter : ContentView
		{
			public TagsCalloutFooter()
			{
				BackgroundColor = BackgroundColor = Colors.BackgroundDarkColor;
				var tagsButton = new Button {
					Text = "View account tags",
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 60,
					Margin = new Thickness(0, 0, 0, 30),
				};
				tagsButton.Clicked += async (sender, e) => {
					await this.Navigation.PushAsync(new AccountTagsPage());
				};
				Content = tagsButton;
			}
		}
	}

}
