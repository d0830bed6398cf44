/*
 * Renders a contact's details as a vertical stack of tappable field rows, rebuilt from the bound
 * ContactDetailsPageViewModel. Binding a new context, or the view model raising a change for
 * Model, calls LoadContact. LoadContact clears the stack and appends sections in a fixed order:
 * tags, company (people only), related people, contact methods, social profiles, custom fields and
 * background. A collapsed contact shows nothing but a hidden tag view. Taps on any field row are
 * forwarded to FieldSelectedCommand with the field as parameter.
 */
using Peltabex.Data;
using Xamarin.Forms;

namespace Peltabex.UI.Contacts
{
    class ContactDetailsView : ContentView
    {
        ContactDetailsPageViewModel ViewModel => BindingContext as ContactDetailsPageViewModel;
        
        public System.Windows.Input.ICommand FieldSelectedCommand { get; set; }

        StackLayout _layout;

        ContactTagsView _tagView;

        /// <summary>
        /// Hash code of the last model rendered, zero until the first load. It is compared with the
        /// current model's hash to skip rebuilding an unchanged contact.
        /// </summary>
        int _loadedModelHashCode;

        public ContactDetailsView()
        {
            BackgroundColor = Colors.BackgroundDarkColor;
            // Created once and reused across loads; LoadContact re-adds it after clearing the
            // stack and only changes its visibility and binding context.
            _tagView = new ContactTagsView
            {
                IsVisible = false,
                Margin = new Thickness(4, 20, 4, 12)
            };
            
            _layout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };
            Content = _layout;
        }

        public void LoadContact()
        {
            // Nothing to load without a view model and its contact.
            if (ViewModel?.Model == null)
                return;

            // A model with the same hash as the last one loaded is treated as already shown, so
            // the existing rows stay as they are.
            if (_loadedModelHashCode == ViewModel.Model.GetHashCode())
            {
                return; // No need to reload
            }

            // Recorded before the expanded check, so a collapsed contact is also remembered and is
            // not rebuilt until its hash changes.
            _loadedModelHashCode = ViewModel.Model.GetHashCode();

            var contact = ViewModel.Model;
            var provider = ViewModel.ActionProvider;

            _layout.Children.Clear();

            // Tags
            _layout.Children.Add(_tagView);

            // A collapsed contact leaves the stack holding only the hidden tag view.
            if (!contact.Expanded)
            {
                _tagView.IsVisible = false;
                return;
            }

            _tagView.BindingContext = new ContactTagsViewModel(contact.Tags);
            _tagView.IsVisible = true;

            // Field Set
            if (contact.Type == ContactType.ContactTypePerson)
            {
                if (contact.FieldSet.HasCompanyField)
                {
                    var companyField = new ContactFieldView(contact.FieldSet.CompanyField, FieldSelected);
                    // Every section follows the same pattern: a plain separator above each row and
                    // one closing separator with a 30-unit bottom margin. For two contact methods,
                    // the stack gets separator, row, separator, row, then the bottom-margin
                    // separator.
                    _layout.Children.Add(new FieldSeparator(false));
                    _layout.Children.Add(companyField);
                    _layout.Children.Add(new FieldSeparator(true));
                }
            }
            else
            {
                // Nothing to show here
            }
            
            // People
            if (contact.Edges.HasPeople)
            {
                _layout.Children.Add(new FieldSeparator(false));
                var peopleInCompanyLabel = new Label()
                {
                    TextColor = Colors.Accent,
                    Text = contact.Edges.People.Message,
                    HeightRequest = 36,
                    VerticalTextAlignment = TextAlignment.Center
                };
                var peopleTapRecognizer = new TapGestureRecognizer();
                peopleInCompanyLabel.GestureRecognizers.Add(peopleTapRecognizer);
                // The handler captures this contact, and the fetch through GetContactList is
                // deferred into the DataSourceLoader delegate handed to the pushed page.
                peopleTapRecognizer.Tapped += (object sender, System.EventArgs e) => {
                    var peopleList = new ContactsListPage(null)
                    {
                        DataSourceLoader = async () => await App.Data.Contacts.GetContactList(contact)
                    };
                    Navigation.PushAsync(peopleList);
                };
                // Wrapping the label gives it the same 8-unit padding and light background as the
                // field rows.
                _layout.Children.Add(new ContentView
                {
                    Padding = new Thickness(8),
                    Content = peopleInCompanyLabel,
                    BackgroundColor = Colors.BackgroundLightColor
                });
                _layout.Children.Add(new FieldSeparator(true));
            }

            // Contact Methods
            if (contact.FieldSet.HasContactMethodFields)
            {
                foreach (var contactMethod in contact.FieldSet.ContactMethodFields)
                {
                    var fieldLabel = new ContactFieldView(contactMethod, FieldSelected);
                    _layout.Children.Add(new FieldSeparator(false));
                    _layout.Children.Add(fieldLabel);
                }
                _layout.Children.Add(new FieldSeparator(true));
            }

            // Social Profiles
            if (contact.FieldSet.HasSocialProfileFields)
            {
                foreach (var contactMethod in contact.FieldSet.SocialProfileFields)
                {
                    var fieldLabel = new ContactFieldView(contactMethod, FieldSelected);
                    _layout.Children.Add(new FieldSeparator(false));
                    _layout.Children.Add(fieldLabel);
                }
                _layout.Children.Add(new FieldSeparator(true));
            }

            // Custom
            if (contact.FieldSet.HasCustomFields)
            {
                foreach (var customField in contact.FieldSet.CustomFields)
                {
                    var fieldLabel = new ContactFieldView(customField, FieldSelected);
                    _layout.Children.Add(new FieldSeparator(false));
                    _layout.Children.Add(fieldLabel);
                }
                _layout.Children.Add(new FieldSeparator(true));
            }

            // Background
            if (contact.FieldSet.HasBackgroundField)
            {
                var backgroundLabel = new ContactFieldView(contact.FieldSet.BackgroundField, FieldSelected);
                _layout.Children.Add(new FieldSeparator(false));
                _layout.Children.Add(backgroundLabel);
                _layout.Children.Add(new FieldSeparator(true));
            }
        }

        void FieldSelected(object sender, IField field)
        {
            // Does nothing when no command has been assigned.
            FieldSelectedCommand?.Execute(field);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel != null)
            {
                // Reloads whenever this view model reports that Model changed; changes to other
                // properties are ignored.
                ViewModel.PropertyChanged += (sender, e) => {
                    if (e.PropertyName == nameof(ContactDetailsPageViewModel.Model))
                    {
                        LoadContact();
                    }
                };
            }
            // Runs for every binding-context change, including one to null, where LoadContact
            // returns without touching the stack.
            LoadContact();
        }

        /// <summary>
        /// A blank view with a fixed height of 30 units.
        /// </summary>
        class FieldSpace : View
        {
            public FieldSpace()
            {
                HeightRequest = 30;
            }
        }

        /// <summary>
        /// One-unit line in the theme's line color. Passing true adds a 30-unit bottom margin,
        /// which closes a section.
        /// </summary>
        class FieldSeparator : BoxView
        {
            public FieldSeparator(bool bottomMargin)
            {
                BackgroundColor = Colors.Line;
                HeightRequest = 1;
                if (bottomMargin)
                {
                    Margin = new Thickness(0, 0, 0, 30);
                }
            }
        }
    }
}
