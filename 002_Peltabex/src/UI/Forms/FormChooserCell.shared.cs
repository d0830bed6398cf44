/*
 * Shows a read-only form row whose value is picked on a separate page. Tapping the row pushes a
 * ChooserPage seeded with Options, the current Value, the row label as title and the none-option
 * settings, then waits for that page to finish. On a confirmed choice the cell takes the page's
 * SelectedOption and pops the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public class FormChooserCell<T> : FormReadOnlyTextCell
    {
        public T Value
        {
            get { return _value; }
            set {
                _value = value;
                // A null value gives null Text, which the base cell shows as its placeholder.
                Text = _value?.ToString();
            }
        }

        public bool NoneOption { get; set; }
        public T NoneValue { get; set; }
        public IEnumerable<T> Options { get; set; }

        private T _value;

        public FormChooserCell(): base()
        {
            ShowSelectionStyle = false;
            Accessory = CellAccessory.DisclosureIndicator;
            FieldView.HorizontalTextAlignment = TextAlignment.End;
        }

        /// <summary>
        /// This replaces the base tap handling, so FormViewCell's Focus call and base OnTapped step
        /// do not run for this cell.
        /// </summary>
        protected override void OnTapped()
        {
            PresentChooser();
        }

        protected virtual async Task PresentChooser()
        {
            var chooserPage = new ChooserPage<T> {
                ValueOptions = Options,
                SelectedOption = Value,
                Title = LabelText,
                NoneOption = NoneOption,
                NoneValue = NoneValue,
            };

            var parentPage = this.FindParentPage();
            await parentPage.Navigation.PushAsync(chooserPage);

            var selected = await chooserPage.WaitForCompletion();
            // When nothing was confirmed, this method neither changes Value nor pops the page.
            if (!selected) return;

            Value = chooserPage.SelectedOption;
            await parentPage.Navigation.PopAsync();
        }
    }
}
