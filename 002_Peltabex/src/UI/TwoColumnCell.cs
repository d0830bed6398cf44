using Xamarin.Forms;

namespace Peltabex.UI
{
	/// <summary>
	/// A row with one view on the left and one on the right, as the More page uses. Both views
	/// exist from the start, so callers may set them or just fill them in.
	/// </summary>
	public class TwoColumnCell<T> : PeltabexViewCell where T : View, new()
	{
		readonly Grid _layout;
		T _left, _right;

		public T Left
		{
			get { return _left; }
			set { Place(ref _left, value, 0); }
		}

		public T Right
		{
			get { return _right; }
			set { Place(ref _right, value, 1); }
		}

		public Color BackgroundColor
		{
			get { return _layout.BackgroundColor; }
			set { _layout.BackgroundColor = value; }
		}

		public TwoColumnCell()
		{
			_layout = new Grid {
				Padding = new Thickness(14, 6, 6, 6),
				MinimumHeightRequest = 44,
				ColumnDefinitions = {
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto },
				},
			};
			Left = new T();
			Right = new T();
			View = _layout;
		}

		void Place(ref T current, T value, int column)
		{
			if (current != null)
				_layout.Children.Remove(current);
			current = value;
			if (value != null) {
				value.VerticalOptions = LayoutOptions.Center;
				_layout.Children.Add(value, column, 0);
			}
		}
	}
}
