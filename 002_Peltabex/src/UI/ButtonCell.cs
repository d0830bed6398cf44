/*
 * List cell showing one centered label whose text and colors are set through the cell's own
 * properties.
 */
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class ButtonCell: ViewCell
	{
		private Label _label;

		public string Text {
			get { 
				return _label.Text;
			}
			set { 
				_label.Text = value;
			}
		}

		public Color TextColor {
			get { 
				return _label.TextColor;
			}
			set { 
				_label.TextColor = value;
			}
		}

		/// <summary>
		/// Colors the label, which fills the cell's view, rather than the cell itself.
		/// </summary>
		public Color BackgroundColor {
			get {
				return _label.BackgroundColor;
			}
			set {
				_label.BackgroundColor = value;
			}
		}

		public ButtonCell()
		{
			Height = 44;
			View = _label = new Label {
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
			};
		}
	}
}
