/*
 * Single-line text row that exposes its Entry's text as EntryText, a bindable property that binds
 * two-way by default. Changes flow both ways. Typing in the Entry copies its Text into EntryText,
 * and setting EntryText, for example from a binding, writes the value back into the Entry.
 */
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
	public class FormEntryCell : FormViewCell<Entry>
	{
        /// <summary>
        /// The default value is null and the default binding mode is TwoWay. A binding with no
        /// explicit mode therefore writes edits back to its source.
        /// </summary>
        public static readonly BindableProperty EntryTextProperty = BindableProperty.Create("EntryText", typeof(string), typeof(FormEntryCell), null, BindingMode.TwoWay);

        public string EntryText
        {
            get { return (string)GetValue(EntryTextProperty); }
            set { SetValue(EntryTextProperty, value); }
        }

        public Keyboard Keyboard {
            get { return FieldView.Keyboard; }
            set { FieldView.Keyboard = value; }
        }

		public string Placeholder { get { return FieldView.Placeholder; } set { FieldView.Placeholder = value; } }

        public override bool IsEmpty { get { return string.IsNullOrEmpty(EntryText); } }

		public FormEntryCell() : base()
		{
			ShowSelectionStyle = false;

			// Force updates to the Text property to also update the
			// EntryText property, because the former isn't bindable
			// yet the latter is, and we want to enable multiple inputs
			// using the same basic cell.
			FieldView.PropertyChanged += (sender, e) => {
				// Only text changes are copied. Other Entry property changes, such as Placeholder,
				// are ignored.
				if (e.PropertyName == Entry.TextProperty.PropertyName)
				{
					SetValue(EntryTextProperty, FieldView.Text);
				}
			};
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Xamarin.Forms raises no change when Entry.Text is set to the value it already holds.
			// This ends the round trip from Entry to EntryText and back to Entry after one pass.
			if (propertyName == EntryTextProperty.PropertyName)
			{
				FieldView.Text = EntryText;
			}
		}

        protected override View BuildFieldView() =>
            new Entry {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PlaceholderColor = Colors.TextPlaceholderOnLight,
                Effects = { new WithoutEntryBorderEffect() }
            };
	}
}
