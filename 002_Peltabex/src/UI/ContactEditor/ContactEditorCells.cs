/*
 * Form cells that edit a contact's fields. Each implements IContactFieldCell, so the editor can
 * read back a newly built field through ToField. Simple text fields are entry cells that copy the
 * field's value in and return EntryText. The phone, email, URL, address, background and IM cells
 * show a remove button, and most of them use a picker as their label. The company, address and
 * background cells show read-only text. On Focus they push a separate page onto the parent page's
 * navigation, await its completion, and keep the result only when it completes with true; a
 * per-cell flag blocks a second push while one is open. ToField builds a new field from what the
 * cell currently holds, so edits never write into the field passed to the constructor.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using FFImageLoading.Forms;
using Peltabex.Data;
using Peltabex.Lib;
using Peltabex.UI.Contacts;
using Peltabex.UI.Forms;
using Plugin.Share;
using Xamarin.Forms;
using Colors = Peltabex.UI.Colors;

namespace Peltabex.UI.ContactEditor
{
    internal class PersonNameEditorCell : FormEntryCell, IContactFieldCell
    {
        public PersonNameEditorCell(PersonNameField field = null)
        {
            LabelText = "Name";
            // The name is shown through its ToString, and ToField parses the text back with
            // PersonName.Parse, so a round trip keeps a name only as far as those two agree.
            EntryText = field != null ? field.Value.ToString() : null;
        }

        public IField ToField()
        {
            return new PersonNameField { Value = PersonName.Parse(EntryText) };
        }
    }

    internal class CompanyNameEditorCell : FormEntryCell, IContactFieldCell
    {
        public CompanyNameEditorCell(CompanyNameField field = null)
        {
            LabelText = "Name";
            EntryText = field?.Value;
        }

        public IField ToField()
        {
            return new CompanyNameField { Value = EntryText };
        }
    }

    internal class TitleEditorCell : FormEntryCell, IContactFieldCell
    {
        public TitleEditorCell(TitleField field = null)
        {
            LabelText = "Title";
            EntryText = field?.Value;
        }

        public IField ToField()
        {
            return new TitleField { Value = EntryText };
        }
    }

    internal class CompanyEditorCell : FormReadOnlyTextCell, IContactFieldCell
    {
        public CompanyEditorCell(CompanyField field)
        {
            Accessory = CellAccessory.DisclosureIndicator;
            FieldView.HorizontalTextAlignment = TextAlignment.End;

            LabelText = "Company";
            // A missing field or company leaves _value null, and the row shows "None".
            _value = field?.Value;
            SetEditorText();
        }
		
        private void SetEditorText()
        {
            // A null company shows "None", matching the chooser's "None" row, which returns null.
            Text = _value?.DisplayName ?? "None";
        }

        public IField ToField()
        {
            return new CompanyField { Value = _value };
        }

        /// <summary>
        /// Focus opens the company chooser instead of taking keyboard focus. The task is not
        /// awaited, so Focus returns while the chooser is still open.
        /// </summary>
        public override void Focus()
        {
            PresentCompanyChooser();
        }

        private Contact _value;
        private bool _editingCompany;

        private async Task PresentCompanyChooser()
        {
            // Stops a repeated focus from pushing a second chooser while one is open.
            if (_editingCompany) return;

            try
            {
                _editingCompany = true;

                // When no parent page with navigation is found, nothing opens, and the flag is
                // still cleared in finally.
                var navPage = this.FindParentPage()?.Navigation;

                if (navPage != null)
                {
                    var companyPage = new CompanyChooserPage();

                    await navPage.PushAsync(companyPage);

                    // Only a completion with true replaces the value. Choosing "None" there stores
                    // null, while a cancelled chooser keeps the previous company.
                    if (await companyPage.WaitForCompletion())
                    {
                        _value = companyPage.Result;
                        SetEditorText();
                    }
                }
            }
            finally
            {
                // Cleared in finally so a failed push or wait does not stop later focuses from
                // opening the chooser.
                _editingCompany = false;
            }
        }
    }

    internal class PhoneNumberEditorCell : FormEntryCell, IContactFieldCell
    {
        public override FormCellAccessoryStyle AccessoryStyle
        {
            get
            {
                return FormCellAccessoryStyle.RemoveButton;
            }
        }

        public PhoneNumberEditorCell(PhoneNumberField field = null)
        {
            LabelText = field?.Label;
            // The stored number is formatted for display on load, and ToField converts the shown
            // text back with FormatForStorage, so the cell shows one form and stores another.
            FieldView.Text = App.Globalization.FormatPhoneNumber(field?.Value);
            FieldView.Placeholder = App.Globalization.GetExamplePhoneNumber();
            FieldView.Keyboard = Keyboard.Telephone;
        }

        protected override Label BuildLabelView()
        {
            // The label is a picker over the allowed phone labels, and LabelText reads back the
            // chosen one.
            return new PickerCellLabel(PhoneNumberField.Labels) { Title = "Choose a label for this phone number" };
        }

        public IField ToField()
        {
            return new PhoneNumberField
            {
                Label = LabelText,
                Value = App.Globalization.FormatForStorage(FieldView.Text),
            };
        }
    }

    internal class EmailEditorCell : FormEntryCell, IContactFieldCell
    {
        public override FormCellAccessoryStyle AccessoryStyle
        {
            get
            {
                return FormCellAccessoryStyle.RemoveButton;
            }
        }

        public EmailEditorCell(EmailField field = null)
        {
            LabelText = field?.Label;
            // The address is stored exactly as typed; ToField does no conversion.
            FieldView.Text = field?.Value;
            FieldView.Placeholder = "someone@example.com";
            FieldView.Keyboard = Keyboard.Email;
        }

        protected override Label BuildLabelView()
        {
            return new PickerCellLabel(EmailField.Labels) { Title = "Choose a label for this email address" };
        }

        public IField ToField()
        {
            return new EmailField
            {
                Label = LabelText,
                Value = FieldView.Text,
            };
        }
    }

    internal class UrlEditorCell : FormEntryCell, IContactFieldCell
    {
        public override FormCellAccessoryStyle AccessoryStyle
        {
            get
            {
                return FormCellAccessoryStyle.RemoveButton;
            }
        }

        public UrlEditorCell(UrlField field = null)
        {
            LabelText = field?.Label;
            EntryText = field?.Value;
            // Fixed label width so the URL entry gets the rest of the row.
            FieldLabel.WidthRequest = 80;
            FieldView.Placeholder = "example.com";
            FieldView.Keyboard = Keyboard.Url;
        }

        protected override Label BuildLabelView()
        {
            return new PickerCellLabel(UrlField.Labels) { Title = "Choose a label for this website" };
        }

        public IField ToField()
        {
            return new UrlField
            {
                Label = LabelText,
                Value = StringHelpers.TryToForceUri(EntryText),
            };
        }
    }

    internal class AddressEditorCell : FormReadOnlyTextCell, IContactFieldCell
    {
        private Address _value;
        private bool _editingAddress;

        public override FormCellAccessoryStyle AccessoryStyle
        {
            get
            {
                return FormCellAccessoryStyle.RemoveButton;
            }
        }

        /// <summary>
        /// With no field passed, the row starts on an empty address.
        /// </summary>
        public AddressEditorCell(AddressField field = null)
        {
            PlaceholderText = "Street Address\nCity, State 12345";

            // A missing field becomes an empty address, because Load reads field.Label and
            // field.Value and needs a non-null field.
            Load(field ?? new AddressField { Value = Address.Empty });

            FieldLabel.WidthRequest = 60;

            // Height -1 leaves the row at default sizing, so a multi-line address can set its own
            // height.
            Height = -1;
        }

        protected override Label BuildLabelView()
        {
            return new PickerCellLabel(AddressField.Labels) { Title = "Choose a label for this address" };
        }

        public override void Focus()
        {
            PresentEditor();
        }

        private async Task PresentEditor()
        {
            if (_editingAddress) return;

            try
            {
                _editingAddress = true;

                var navPage = this.FindParentPage()?.Navigation;

                if (navPage != null)
                {
                    // The editor opens on the current address, not the one passed to the
                    // constructor.
                    var addressEditorPage = new AddressEditorPage(_value) { DismissOnSave = true };

                    await navPage.PushAsync(addressEditorPage);

                    if (await addressEditorPage.WaitForCompletion())
                    {
                        // The edited address is stored, then reloaded through ToField. This keeps
                        // the current label and rebuilds the shown text with AddressFieldRenderer.
                        // The cast cannot yield null because ToField returns an AddressField.
                        _value = addressEditorPage.Address;

                        Load(ToField() as AddressField);

                        // The line count of the address can change, so the row is resized to fit
                        // the new text.
                        BetterForceUpdateSize();
                    }
                }
            }
            finally
            {
                _editingAddress = false;
            }
        }

        public IField ToField()
        {
            return new AddressField
            {
                Label = LabelText,
                Value = _value,
            };
        }

        /// <summary>
        /// Sets the label, the stored value and the display text together from one field; field
        /// must not be null.
        /// </summary>
        protected void Load(AddressField field)
        {
            LabelText = field.Label;
            _value = field.Value;
            var addressRenderer = new AddressFieldRenderer(field);
            Text = addressRenderer.DisplayValue;
        }
    }

    internal class LinkedInFieldEditorCell : FormEntryCell, IContactFieldCell
    {
        public LinkedInFieldEditorCell(LinkedInField field = null)
        {
            LabelText = "LinkedIn";
            EntryText = field?.Value;
        }

        public IField ToField()
        {
            return new LinkedInField { Value = EntryText };
        }
    }

    internal class TwitterFieldEditorCell : FormEntryCell, IContactFieldCell
    {
        public TwitterFieldEditorCell(TwitterField field = null)
        {
            LabelText = "Twitter";
            EntryText = field?.Value;
        }

        public IField ToField()
        {
            return new TwitterField { Value = EntryText };
        }
    }

    /// <summary>
    /// The label comes from the prototype, and ToField writes the prototype's Name and Label, so
    /// only the value comes from user input.
    /// </summary>
    internal class CustomFieldEditorCell : FormEntryCell, IContactFieldCell
    {
        public CustomFieldConfig Prototype { get; set; }

        public override FormCellLabelStyle LabelStyle
        {
            get
            {
                return FormCellLabelStyle.Vertical;
            }
        }

        public CustomFieldEditorCell(CustomFieldConfig prototype, CustomField field = null)
        {
            Prototype = prototype;

            LabelText = Prototype.Label;
            EntryText = field?.Value;
        }

        public IField ToField()
        {
            return new CustomField
            {
                Name = Prototype.Name,
                Label = Prototype.Label,
                Value = EntryText,
            };
        }
    }

    /// <summary>
    /// A chooser over the values of a custom field's list constraint. Constraint is null for any
    /// other constraint type, and the constructor reads Constraint.Values, so the prototype must
    /// carry a ListConstraint.
    /// </summary>
    internal class CustomFieldConstrainedListCell : FormChooserCell<ListConstraintValue>, IContactFieldCell
    {
        public CustomFieldConfig Prototype { get; set; }

        public override FormCellLabelStyle LabelStyle
        {
            get
            {
                return FormCellLabelStyle.Vertical;
            }
        }

        private ListConstraint Constraint
        {
            get { return Prototype.Constraint as ListConstraint; }
        }

        public CustomFieldConstrainedListCell(CustomFieldConfig prototype, CustomField field = null)
        {
            FieldView.HorizontalTextAlignment = TextAlignment.Start;
            FieldView.LineBreakMode = LineBreakMode.TailTruncation;

            // The chooser offers a none choice whose value is ListConstraintValue.Empty.
            NoneOption = true;
            NoneValue = ListConstraintValue.Empty;

            Prototype = prototype;
            LabelText = Prototype.Label;
            Options = Constraint.Values;

            // The stored value is shown with its label from the list (a value the list lacks is used
            // as both members); an absent field starts on the Empty value, which is also the "none" choice.
            if (field != null)
                Value = Constraint.Values.Exists(v => v.Value == field.Value)
                    ? Constraint.Values.Find(v => v.Value == field.Value) : new ListConstraintValue(field.Value, field.Value);
            else
                Value = ListConstraintValue.Empty;
        }

        /// <summary>
        /// Writes the chosen entry's Value. For example, a stored "X" that is missing from the list
        /// loads as ListConstraintValue("X", "X") and is written back as "X" unchanged.
        /// </summary>
        public IField ToField()
        {
            return new CustomField
            {
                Name = Prototype.Name,
                Label = Prototype.Label,
                Value = Value.Value,
            };
        }
    }

    internal class BackgroundFieldEditorCell : FormReadOnlyTextCell, IContactFieldCell
    {
        public override FormCellLabelStyle LabelStyle
        {
            get
            {
                return FormCellLabelStyle.None;
            }
        }

        public override FormCellAccessoryStyle AccessoryStyle
        {
            get
            {
                return FormCellAccessoryStyle.RemoveButton;
            }
        }

        public BackgroundFieldEditorCell(BackgroundField field = null)
        {
            PlaceholderText = "It was the best of times, it was the worst of times.";
            Height = -1;

            Text = field?.Value;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // When Text changes, the remove button is hidden for empty text and the row is resized
            // before base raises the change.
            if (propertyName == nameof(Text))
            {
                AccessoryView.IsVisible = !IsEmpty;
                BetterForceUpdateSize(false);
            }

            base.OnPropertyChanged(propertyName);
        }

        public IField ToField()
        {
            return new BackgroundField
            {
                Value = Text,
            };
        }

        public override void Focus()
        {
            PresentEditorPage();
        }

        private bool _editingBackground;

        /// <summary>
        /// Like the company and address cells, a guard flag stops a repeated focus from pushing a
        /// second editor page.
        /// </summary>
        private async Task PresentEditorPage()
        {
            if (_editingBackground) return;

            try
            {
                _editingBackground = true;

                var navPage = this.FindParentPage()?.Navigation;

                if (navPage != null)
                {
                    // The editor starts from the cell's current text.
                    var editorPage = new EditorPage { Text = Text, Title = "Edit Background" };

                    await navPage.PushAsync(editorPage);

                    if (await editorPage.WaitForCompletion())
                    {
                        Text = editorPage.Text;

                        BetterForceUpdateSize();
                    }

                    // This cell pops the editor itself after completion, whether the text was
                    // saved or not.
                    await navPage.PopAsync();
                }
            }
            finally
            {
                _editingBackground = false;
            }
        }

        /// <summary>
        /// The base handler is not called, so the remove button only sets Text to null. That change
        /// runs OnPropertyChanged, which hides the button and resizes the row.
        /// </summary>
        protected override void OnAccessoryInvoked(object arg)
        {
            Text = null;
        }
    }

    /// <summary>
    /// An IM field with three parts: a picker label for the label, an entry for the username, and a
    /// second picker below it for the network.
    /// </summary>
    internal class ImppFieldEditorCell : FormViewCell<StackLayout>, IContactFieldCell
    {
        private PickerCellLabel _picker;
        private Entry _entry;

        public override FormCellAccessoryStyle AccessoryStyle
        {
            get
            {
                return FormCellAccessoryStyle.RemoveButton;
            }
        }

        public ImppFieldEditorCell(IMPPField field = null)
        {
            Height = -1;

            _picker = new PickerCellLabel(IMPPField.Networks)
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 120,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Title = "Choose a network for this IM user",
            };

            _entry = new Entry
            {
                Placeholder = "michaelscott",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 4, 0, 0),
                Effects =
                {
                     new WithoutEntryBorderEffect(),
                },
            };

            // With no field, the label, network and username all start empty.
            LabelText = field?.Label;
            _picker.Text = field?.Network;
            _entry.Text = field?.Value;
        }

        protected override Label BuildLabelView()
        {
            return new PickerCellLabel(IMPPField.Labels) { Title = "Choose a label for this IM user" };
        }

        protected override View BuildFieldView()
        {
            var stack = new StackLayout
            {
                Padding = new Thickness(8),
                Children =
                {
                    _entry,
                    new BoxView { Color = Colors.LineDark, HeightRequest = 0.5 },
                    _picker,
                }
            };

            return stack;
        }

        /// <summary>
        /// The username is returned after TrimAndReduce; the network is the picker's current text.
        /// </summary>
        public IField ToField()
        {
            return new IMPPField
            {
                Value = _entry.Text.TrimAndReduce(),
                Network = _picker.Text,
                Label = LabelText,
            };
        }

        public override void Focus()
        {
            // Focus goes to the username entry, not to either picker.
            _entry.Focus();
        }
    }
}
