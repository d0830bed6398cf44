/*
 * Edits one postal address in a modal form and exposes the result through Address once saved. The
 * constructor keeps the incoming address as the baseline and builds five cells from it. IsDirty
 * and PerformSave both read the current cell contents back through BuildAddressFromInput, so the
 * cells must exist before either is used. Saving replaces Address but leaves the baseline
 * untouched, so callers read Address after the page closes. The country chooser stores two-letter
 * codes from the globalization service and offers a leading "None" entry that maps to a null
 * country.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Peltabex.Data;
using Peltabex.UI.Forms;
using Peltabex.Services;
using Xamarin.Forms;

namespace Peltabex.UI.ContactEditor
{
    public class AddressEditorPage : ModalContentPage
    {
        public AddressEditorPage(Address address)
        {
            // Both start as the same instance; only PerformSave later moves Address away from the
            // baseline.
            _originalAddress = Address = address;

            Title = address.IsEmpty ? "New Address" : "Edit Address";

            SaveButton = true;

            // LoadUI reads Address to prefill the cells, so it has to run after the assignment
            // above.
            LoadUI();
        }

        FormEntryCell _streetField;
        FormEntryCell _cityField;
        FormEntryCell _stateField;
        FormEntryCell _postalField;
        FormChooserCell<CountryOption> _countryCell;
        ButtonCell _currentLocationButton;

        Address _originalAddress;
        public Address Address { get; private set; }

        public override bool IsDirty
        {
            get
            {
                // Builds a fresh address from the cells on every read and compares it with the
                // baseline through Equals, so nothing is tracked between reads.
                return !_originalAddress.Equals(BuildAddressFromInput());
            }
        }

        Address BuildAddressFromInput() {
            // A chooser with no selected value yields null here, and the null-conditional then
            // passes a null country.
            CountryOption country = _countryCell.Value;
            return new Address(
                _streetField.EntryText,
                _cityField.EntryText,
                _stateField.EntryText,
                _postalField.EntryText,
                country?.Value
            );
        }

        protected override Task<bool> PerformSave()
        {
            Address = BuildAddressFromInput();
            // Nothing is written anywhere, so the save completes at once with true.
            return Task.FromResult(true);
        }

        void LoadUI()
        {
            var section = new TableSection();

            _streetField = new FormEntryCell() { LabelText = "Street", EntryText = Address.Street, Keyboard = Keyboard.Text };
            section.Add(_streetField);

            _cityField = new FormEntryCell() { LabelText = "City", EntryText = Address.Locality, Keyboard = Keyboard.Text };
            section.Add(_cityField);

            _stateField = new FormEntryCell() { LabelText = "State", EntryText = Address.Region, Keyboard = Keyboard.Text };
            section.Add(_stateField);

            _postalField = new FormEntryCell() { LabelText = "Postal Code", EntryText = Address.PostalCode };
            _postalField.FieldView.Effects.Add(new PostalCodeKeyboardEffect());
            section.Add(_postalField);

            _countryCell = new FormChooserCell<CountryOption>()
            {
                LabelText = "Country",
                Value = CurrentCountryOption(),
                PlaceholderText = "None",
                Options = CountryOptions()
            };
            section.Add(_countryCell);

            Content = new PeltabexTableView
            {
                Intent = TableIntent.Settings,
                HasUnevenRows = true,
                Root = new TableRoot { section }
            };
        }

        /// <summary>
        /// Resolved from the app container on each access rather than cached.
        /// </summary>
        private Services.GlobalizationService Globalization => App.Current.Resolve<Services.GlobalizationService>();

        class CountryOption
        {
            public string DisplayName { get; set; }
            public string Value { get; set; }
            public override string ToString() { return DisplayName ?? Value; }
        }

        /// <summary>
        /// When the service recognizes the stored country, the option carries its name and
        /// two-letter code. Otherwise the raw stored value is kept with no display name, and
        /// ToString falls back to showing that value.
        /// </summary>
        CountryOption CurrentCountryOption()
        {
            var country = Globalization.CountryFor(Address.Country);
            if (country != null)
            {
                return new CountryOption{ DisplayName=country.Name, Value=country.Alpha2 };
            }
            else {
                return new CountryOption{ Value=Address.Country };
            }
        }

        IEnumerable<CountryOption> CountryOptions()
        {
            var options = new List<CountryOption>();
            // Choosing this entry clears the country, because its null Value becomes the address's
            // country.
            options.Add(new CountryOption{ DisplayName="None", Value=null });

            // The current region's two-letter ISO code is handed to Countries, which builds the
            // list from it.
            var regionOfResidence = RegionInfo.CurrentRegion.TwoLetterISORegionName;

            foreach (var country in Globalization.Countries(regionOfResidence))
            {
                options.Add(new CountryOption{ DisplayName=country.Name, Value=country.Alpha2 });
            }

            return options;
        }
    }
}
