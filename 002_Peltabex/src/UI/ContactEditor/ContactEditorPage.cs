using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Peltabex.Data;
using Peltabex.Lib;
using Peltabex.UI.Forms;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace Peltabex.UI.ContactEditor
{
    /// <summary>
    /// Modal editor for a person or a company. The form is built on first appearance from the
    /// contact's fields and the account's custom fields; after a save Contact is the stored copy.
    /// </summary>
    public class ContactEditorPage : ModalContentPage
    {
        readonly List<IContactFieldCell> _cells = new List<IContactFieldCell>();
        Contact _original;
        JObject _loadedData;

        public Contact Contact { get; private set; }

        public ContactEditorPage(Contact contact)
        {
            SaveButton = true;
            DismissOnSave = true;
            SaveButtonEnabled = false;

            Contact = contact;
            Title = (contact.IsNew ? "New " : "Edit ") + (contact.Type == ContactType.ContactTypeCompany ? "Company" : "Person");

            Content = LoadingIndicator.CenteredInView();
        }

        protected override async Task LoadDataAsync(bool isFirstAppearance)
        {
            if (!isFirstAppearance)
                return;

            // A contact from a list has no fields yet, so the full record is loaded first.
            if (!Contact.Expanded)
                Contact = await App.Data.Contacts.GetContact(Contact.ID);

            BuildForm(await App.Data.Contacts.GetCustomFields());
        }

        /// <summary>
        /// The original with its fields replaced by the cells' fields; empty fields are dropped.
        /// </summary>
        Contact BuildContact()
        {
            var builder = _original.ToBuilder();
            builder.FieldSet = new FieldSet(_cells.Select(cell => cell.ToField()).ToList());
            if (_original.IsNew)
                builder.DisplayName = builder.FieldSet.HasPersonNameField
                    ? builder.FieldSet.PersonNameField.Value.ToString()
                    : builder.FieldSet.CompanyNameField?.Value;
            return new Contact(builder);
        }

        /// <summary>
        /// Compared with what the form gave when it was built, since FieldSet has no equality of
        /// its own.
        /// </summary>
        public override bool IsDirty => _loadedData != null && !JToken.DeepEquals(_loadedData, BuildContact().ToJsonData());

        protected override async Task<bool> AllowSave()
        {
            var errors = BuildContact().FieldSet.ValidationErrors;
            if (errors.Count == 0)
                return true;

            await DisplayAlert("Data invalid", string.Join("\n", errors), "Ok");
            return false;
        }

        protected override async Task<bool> PerformSave()
        {
            try
            {
                if (IsDirty)
                    Contact = await App.Data.Contacts.SaveContact(BuildContact());

                return true;
            }
            catch (Api.ApiException ex)
            {
                Logger.TraceException(ex);
                await this.DisplayExceptionAlert(ex, "Error saving contact");
                return false;
            }
        }

        void BuildForm(CustomFieldConfigList customFields)
        {
            _original = Contact;
            var fields = Contact.FieldSet;
            var root = new TableRoot();

            var nameSection = new TableSection();
            if (Contact.Type == ContactType.ContactTypeCompany)
            {
                Add(nameSection, new CompanyNameEditorCell(fields.CompanyNameField));
            }
            else
            {
                Add(nameSection, new PersonNameEditorCell(fields.PersonNameField));
                Add(nameSection, new TitleEditorCell(fields.TitleField));
                Add(nameSection, new CompanyEditorCell(fields.CompanyField));
            }
            root.Add(nameSection);

            root.Add(ListSection(fields.PhoneNumberFields, field => new PhoneNumberEditorCell(field), "Add Phone"));
            root.Add(ListSection(fields.EmailFields, field => new EmailEditorCell(field), "Add Email"));
            root.Add(ListSection(fields.UrlFields, field => new UrlEditorCell(field), "Add Website"));
            root.Add(ListSection(fields.AddressFields, field => new AddressEditorCell(field), "Add Address"));

            var socialSection = new TableSection();
            Add(socialSection, new TwitterFieldEditorCell(fields.TwitterField));
            Add(socialSection, new LinkedInFieldEditorCell(fields.LinkedInField));
            root.Add(socialSection);
            root.Add(ListSection(fields.ImppFields, field => new ImppFieldEditorCell(field), "Add IM"));

            if (customFields.Count > 0)
            {
                var customSection = new TableSection();
                foreach (var config in customFields)
                {
                    var field = fields.CustomFieldForName(config.Name);
                    if (config.Constraint is ListConstraint)
                        Add(customSection, new CustomFieldConstrainedListCell(config, field));
                    else
                        Add(customSection, new CustomFieldEditorCell(config, field));
                }
                root.Add(customSection);
            }

            var backgroundSection = new TableSection();
            Add(backgroundSection, new BackgroundFieldEditorCell(fields.BackgroundField));
            root.Add(backgroundSection);

            Content = new PeltabexTableView
            {
                Intent = TableIntent.Form,
                HasUnevenRows = true,
                Root = root,
            };

            _loadedData = BuildContact().ToJsonData();
            SaveButtonEnabled = true;
        }

        void Add(TableSection section, FormViewCell cell, int index = -1)
        {
            _cells.Add((IContactFieldCell)cell);
            if (index < 0)
                section.Add(cell);
            else
                section.Insert(index, cell);
        }

        /// <summary>
        /// One removable row per field and an add row at the end that inserts an empty row above
        /// itself. The remove command must be set before the cell is added, as the cell reads it
        /// once when it gets its parent.
        /// </summary>
        TableSection ListSection<TField>(List<TField> fields, Func<TField, FormViewCell> buildCell, string addText) where TField : class, IField
        {
            var section = new TableSection();
            void AddRemovable(FormViewCell cell, int index = -1)
            {
                cell.AccessoryCommand = new Command(() =>
                {
                    section.Remove(cell);
                    _cells.Remove((IContactFieldCell)cell);
                });
                Add(section, cell, index);
            }

            foreach (var field in fields)
                AddRemovable(buildCell(field));

            var addCell = new ButtonCell { Text = addText, TextColor = Colors.Primary };
            addCell.Tapped += (sender, e) =>
            {
                var cell = buildCell(null);
                AddRemovable(cell, section.IndexOf(addCell));
                cell.Focus();
            };
            section.Add(addCell);
            return section;
        }
    }
}
