/*
 * Tappable checkbox drawn as one of two FontAwesome glyphs. A tap flips Checked and then raises
 * Toggled with the new value, while setting Checked from code only redraws the glyph.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI.Tasks
{
	public class TaskCheckbox : ContentView
	{
		private bool _checked;
		private Label _label;

		public event EventHandler<ToggledEventArgs> Toggled;

		public bool Checked
		{
			get { return _checked; }
			set { _checked = value; Refresh(); }
		}

		public double Size {
			get { return _label.FontSize; }
			set { _label.FontSize = value; }
		}

		public TaskCheckbox()
		{
			Padding = new Thickness(8);
			// No glyph shows until Checked is first assigned, because only Refresh sets the text.
			_label = new Label {
				FontFamily = "FontAwesome",
				TextColor = Colors.TextSecondaryOnLight,
				FontSize = 20,
				WidthRequest = 20
			};
			_label.Effects.Add(Effect.Resolve("Peltabex.FontAwesome"));
			Content = _label;


			var tapRecognizer = new TapGestureRecognizer();
			tapRecognizer.Tapped += (sender, e) => Toggle();
			GestureRecognizers.Add(tapRecognizer);
		}


		private void Refresh()
		{
			if (Checked) {
				_label.Text = "\uF046";
			}
			else {
				_label.Text = "\uF096";
			}
		}

		private void Toggle()
		{
			// Checked changes first, so handlers see the new state both in the event args and on
			// the control.
			Checked = !Checked;
			if (Toggled != null) {
				Toggled(this, new ToggledEventArgs(Checked));
			}
		}
	}
}
