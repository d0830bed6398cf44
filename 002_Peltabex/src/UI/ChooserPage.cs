/*
 * Modal page that lets the user pick one value of type T from ValueOptions, optionally with a
 * leading None row. Rows are rebuilt from ValueOptions and SelectedOption on each appearance, so
 * both must be set before the page is shown. Picking a row stores its value in SelectedOption and
 * completes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class ChooserPage<T> : ModalContentPage
	{
		private class Option
		{
			public T Value { get; set; }
			public string DisplayText { get; set; }
			public bool IsSelected { get; set; }

			public override string ToString ()
			{
				return DisplayText;
			}
		}

		private class OptionCell : PeltabexViewCell
		{
			private Label _label;

			public OptionCell ()
			{
				View = _label = new Label {
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness (15, 0)
				};
			}

			/// <summary>
			/// Checkmark and text come from the bound Option; a context that is not an Option
			/// leaves the cell as it was.
			/// </summary>
			protected override void OnBindingContextChanged ()
			{
				base.OnBindingContextChanged ();

				var option = BindingContext as Option;
				if (option != null) {
					_label.Text = option.DisplayText;
					if (option.IsSelected) {
						Accessory = CellAccessory.Checkmark;
					} else {
						Accessory = CellAccessory.None;
					}
				}
			}
		}

		public T SelectedOption { get; set; }
		public IEnumerable<T> ValueOptions { get; set; }
		public bool NoneOption { get; set; }
		public T NoneValue { get; set; }

		protected PeltabexListView ListView { get; private set; }

		public ChooserPage ()
		{
			ListView = new PeltabexListView {
				ItemTemplate = new DataTemplate (typeof(OptionCell))
			};
			ListView.ItemSelected += OnItemSelected;
			Content = ListView;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			var options = new List<Option> ();
			// object.Equals also compares nulls and defaults, so with NoneValue and SelectedOption
			// both left at their defaults the None row starts checked.
			if (NoneOption) {
				options.Insert (0, new Option {
					Value = NoneValue,
					DisplayText = "None",
					IsSelected = object.Equals (NoneValue, SelectedOption)
				});
			}
			// Rows show each value's ToString(); e.g. values A and B with SelectedOption B and
			// NoneOption on give None, A, B, with only B checked.
			options.AddRange (ValueOptions.Select (optionValue => new Option {
				Value = optionValue,
				DisplayText = optionValue.ToString (),
				IsSelected = object.Equals (optionValue, SelectedOption)
			}));

			ListView.ItemsSource = options;
		}

		protected void SelectOption(T option)
		{
			SelectedOption = option;
			SetComplete (true);
		}

		protected virtual void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var option = e.SelectedItem as Option;
			if (option != null) {
				SelectOption (option.Value);
			}
		}
	}
}
