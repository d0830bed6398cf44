/*
 * Row of two labels, one at the start and one pushed to the far end, with a single tap recognizer
 * covering the whole row.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI
{
	internal class TwoColumnLabelView : ContentView
	{
		Label _leftLabel, _rightLabel;
		TapGestureRecognizer _tapRecognizer;

		public string LeftText
		{
			get { return _leftLabel.Text; }
			set { _leftLabel.Text = value; }
		}

		public string RightText
		{
			get { return _rightLabel.Text; }
			set { _rightLabel.Text = value; }
		}

		public Color TextColor {
			set {
				_rightLabel.TextColor = value;
				_leftLabel.TextColor = value;
			}
		}

		/// <summary>
		/// Handlers are attached straight to the row's recognizer, so a tap anywhere on the row
		/// raises them.
		/// </summary>
		public event EventHandler Tapped
		{
			add { _tapRecognizer.Tapped += value; }
			remove { _tapRecognizer.Tapped -= value; }
		}

		public TwoColumnLabelView()
		{
			_leftLabel = new Label {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				MinimumHeightRequest = 44
			};

			_rightLabel = new Label {
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Center,
				MinimumHeightRequest = 44
			};

			_tapRecognizer = new TapGestureRecognizer();

			var layout = new StackLayout {
				BackgroundColor = Colors.BackgroundLightColor,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(14, 6, 6, 6),
				MinimumHeightRequest = 44,
				Children = {
					_leftLabel,
					_rightLabel
				},
				GestureRecognizers = { _tapRecognizer }
			};

			Content = layout;
		}
	}
}
