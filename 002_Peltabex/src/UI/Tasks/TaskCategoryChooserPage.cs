/*
 * Modal list for picking a task category, loaded once on first appearance from the task store with
 * TaskCategory.None placed first. Picking a row sets SelectedCategory and awaits Save, and picking
 * None stores null. If loading fails, the base handler runs and then the page dismisses itself.
 */
using Peltabex.Data;
using Autofac;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
	public class TaskCategoryChooserPage : ModalContentPage
	{
		ListView categoryListView;
		public TaskCategory SelectedCategory { get; private set; }

		public TaskCategoryChooserPage()
		{
			DismissOnSave = true;

			categoryListView = new ListView();
			categoryListView.ItemTemplate = new DataTemplate(typeof(CategoryCell));
			categoryListView.ItemSelected += async (sender, e) => {
 				var category = (TaskCategory)e.SelectedItem;

				// None is only a row in the list, so choosing it leaves SelectedCategory null.
				SelectedCategory = category == TaskCategory.None ? null : category;

				await Save();
			};

			Content = categoryListView;
		}




		protected override Task LoadDataAsync(bool isFirstAppearance)
		{
			if (isFirstAppearance) {
				return LoadData();
			}
			// Later appearances keep the list that is already loaded.
			return Task.CompletedTask;
		}

		protected override async Task LoadDataExceptionAsync(Exception ex)
		{
			await base.LoadDataExceptionAsync(ex);
			// Closes the page after the base handling, so the user is not left on an empty list.
			await DismissAsync();
		}

		private async Task LoadData()
		{
			var categories = new List<TaskCategory> { TaskCategory.None };
			var list = await App.Data.Tasks.GetCategoryList();
			categories.AddRange(list);
			categoryListView.ItemsSource = categories;
		}

		class CategoryCell : ViewCell
		{
			Label _colorLabel;
			Label _categoryNameLabel;

			public CategoryCell()
			{
				// The two spaces give the label some width, so its background colour shows as a
				// colour swatch.
				_colorLabel = new Label { Text = "  ", VerticalOptions = LayoutOptions.Center };
				_categoryNameLabel = new Label { VerticalOptions = LayoutOptions.Center };

				var stack = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(14, 0, 6, 0),
					HeightRequest = 44,
					Children = {
						_colorLabel,
						_categoryNameLabel
					}
				};

				View = stack;
			}

			protected override void OnBindingContextChanged()
			{
				var category = BindingContext as TaskCategory;
				if (category == null) return;

				_colorLabel.BackgroundColor = Color.FromHex(category.HexColor);
				_categoryNameLabel.Text = category.Name;

				base.OnBindingContextChanged();
			}
		}



	}
}
