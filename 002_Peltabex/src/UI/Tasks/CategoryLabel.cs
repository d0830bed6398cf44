/*
 * Shows a task category as a small tinted tag, or "None" when no category is set; assigning
 * Category redraws it at once.
 */
using Peltabex.Data;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
	public class CategoryLabel : ContentView
	{
		TaskCategory _category;
		Label nameLabel;
		ContentView _colorContainer;

		public TaskCategory Category
		{
			get { return _category; }
			set { _category = value; Refresh(); }
		}

		public CategoryLabel()
		{
			BackgroundColor = Colors.LineDark;
			// The half-unit padding lets the outer background show as a thin border around the
			// inner container.
			Padding = new Thickness(0.5);
			VerticalOptions = LayoutOptions.Center;

			_colorContainer = new ContentView {
				Padding = new Thickness(6, 4)
			};
			nameLabel = new Label {
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 12
			};

			_colorContainer.Content = nameLabel;
			Content = _colorContainer;
		}



		private void Refresh()
		{
			if (Category != null) {
				nameLabel.Text = Category.Name;

				var color = Color.FromHex(Category.HexColor);
				_colorContainer.BackgroundColor = color;
				BackgroundColor = color;
				// The text is the category colour lightened by 0.9 luminosity, so it stays
				// readable on a fill of the same colour.
				nameLabel.TextColor = color.AddLuminosity(0.9);
			}
			else {
				nameLabel.Text = "None";
				_colorContainer.BackgroundColor = Color.White;
				BackgroundColor = Colors.LineDark;
				nameLabel.TextColor = Colors.TextOnLight;
			}
		}
	}
}
