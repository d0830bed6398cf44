/*
 * A modal page for picking a company contact. The user can choose an existing company, choose
 * none, or create a new company named after the search text; the choice goes into Result and the
 * page saves. Typing into the search bar either resets the search source (blank text) or queues a
 * search. Each change in the source's loading state calls RebuildOptions. The list is bound to a
 * grouped collection: an untitled group of action rows ("None", plus "New Company: …" while there
 * is search text) and an "Existing Companies" group filled from the results. Selecting a row reads
 * its Company property, and for action rows that runs a delegate, so a new company is created only
 * at selection time.
 */
using System;
using System.Collections.Generic;
using Peltabex.Data;
using Peltabex.Data.Stores;
using Peltabex.Lib;
using Plugin.Share;
using Xamarin.Forms;
using Colors = Peltabex.UI.Colors;

namespace Peltabex.UI.ContactEditor
{
    public class CompanyChooserPage : ModalContentPage
    {
        private PeltabexListView _listView;
        private SearchBar _searchBar;
        private ContactSearchDataSource _source;
        private ActionOption _noCompanyOption;
        private ActionOption _newCompanyOption;

        public Contact Result { get; private set; }

        public CompanyChooserPage()
        {
            Title = "Select a Company";
            DismissOnSave = true;

            // The "None" delegate returns null, so selecting it leaves Result null, meaning no
            // company.
            _noCompanyOption = new ActionOption(() => null) { Text = "None" };
            // This option's Text is kept up to date by the search bar handler. It is placed in the
            // action group only while the search text is non-blank (see RebuildOptions).
            _newCompanyOption = new ActionOption(CreateNewCompany);

            // At first only the action group with "None" is shown. The existing-company group is
            // added once non-blank text is typed.
            _staticActionList.Add(_noCompanyOption);
            _optionGroupList.Add(_staticActionList);

            _source = new ContactSearchDataSource
            {
                BaseQuery = new ContactStore.ContactSearchQuery { Type = ContactStore.ContactSearchQuery.TypeFilter.Companies },
            };

            // Runs whenever the source starts or stops loading. The handler reads _listView and
            // _searchBar, which are assigned further down this constructor, so it relies on the
            // event not firing before the constructor finishes.
            _source.LoadingChanged += (sender, e) =>
            {
                _listView.HasLoadingFooter = _source.IsLoading;

                // When a search finishes with no results, focus goes back to the search bar so the
                // user can keep typing.
                if (_source.IsIdleAndEmpty)
                    _searchBar.Focus();

                RebuildOptions();
            };

            _searchBar = new SearchBar
            {
                Placeholder = "Search for a company...",
                Margin = new Thickness(0, 0, 0, DeviceUtil.OnDevice(iOS: -6, Android: 0)),
            };

            _searchBar.TextChanged += async (sender, e) =>
            {
                // The label is updated on every keystroke, even for blank text, so it is already
                // current when the row is next shown.
                _newCompanyOption.Text = "New Company: " + e.NewTextValue;

                // Blank or whitespace-only text resets the source instead of searching. Options
                // are rebuilt at once, which removes the new-company row and the results group.
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    _source.Reset();
                    RebuildOptions();
                }
                else
                {
                    // Non-blank text is queued with the source. The list changes later, when
                    // LoadingChanged fires and RebuildOptions reads the results.
                    await this._source.QueueSearch(e.NewTextValue);
                }
            };

            _listView = new PeltabexListView
            {
                ItemTemplate = new CellSelector(),
                ItemsSource = _optionGroupList,
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                GroupHeaderTemplate = new DataTemplate(typeof(GroupHeaderCell)),
                SeparatorVisibility = SeparatorVisibility.None,
            };

            // Every selection ends the choice. Result takes the selected option's Company, and for
            // an ActionOption that reading runs its delegate, so "New Company" calls NewCompany
            // here. Save is then awaited.
            _listView.ItemSelected += async (sender, e) =>
            {
                Result = ((IOption)e.SelectedItem).Company;
                await Save();
            };

            Content = new StackLayout
            {
                Children =
                {
                    _searchBar,
                    _listView,
                },
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The search bar gets focus each time the page appears, so typing can start at once.
            _searchBar.Focus();
        }

        /// <summary>
        /// A list group with a header title. GroupHeaderCell shrinks the header of a group whose
        /// Title is empty, which hides the header of the action group.
        /// </summary>
        private class OptionGroup : EnhancedObervableCollection<IOption>
        {
            public string Title { get; set; }

            public OptionGroup(string title)
                : this(title, null)
            {
            }

            public OptionGroup(IEnumerable<IOption> options)
                : this("", options)
            {
            }

            public OptionGroup(string title, IEnumerable<IOption> options)
            {
                Title = title;

                if (options != null)
                    Load(options);
            }

            /// <summary>
            /// With clear set, the contents are replaced in one batch; otherwise the options are
            /// appended after the existing ones.
            /// </summary>
            public void Load(IEnumerable<IOption> options, bool clear = false)
            {
                if (clear)
                    BatchReset(options);
                else
                    BatchAdd(options);
            }
        }

        private Contact CreateNewCompany()
        {
            // Only reached when the new-company row is selected. The company's name is the current
            // search text after TrimAndReduce.
            return App.Data.Contacts.NewCompany(_searchBar.Text.TrimAndReduce());
        }

        /// <summary>
        /// Brings the shown groups in line with the search text and the source's results. The
        /// Contains checks let it run any number of times without adding a row or group twice. On
        /// blank text the existing-company group is removed but not cleared, so its old items stay
        /// in memory until the next non-blank rebuild replaces them.
        /// </summary>
        private void RebuildOptions()
        {
            if (string.IsNullOrWhiteSpace(_searchBar.Text))
            {
                if (_staticActionList.Contains(_newCompanyOption))
                    _staticActionList.Remove(_newCompanyOption);

                if (_optionGroupList.Contains(_existingCompanyList))
                    _optionGroupList.Remove(_existingCompanyList);

            }
            else
            {
                if (!_staticActionList.Contains(_newCompanyOption))
                    _staticActionList.Add(_newCompanyOption);

                if (!_optionGroupList.Contains(_existingCompanyList))
                    _optionGroupList.Add(_existingCompanyList);

                if (_source.Count > 0)
                {
                    // For example, 3 results become 3 ExistingCompanyOption rows, set in a single
                    // BatchReset rather than 3 separate adds.
                    var newOptions = new List<IOption>(_source.Count);

                    foreach (var c in _source)
                        newOptions.Add(new ExistingCompanyOption(c));

                    _existingCompanyList.BatchReset(newOptions);
                }
                else
                {
                    _existingCompanyList.Clear();
                }
            }
        }

        /// <summary>
        /// Every row exposes a Company; the selection handler stores it in Result.
        /// </summary>
        public interface IOption
        {
            Contact Company { get; }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these groups already exist when
        /// the constructor adds to them.
        /// </summary>
        private OptionGroup _staticActionList = new OptionGroup("");
        private OptionGroup _existingCompanyList = new OptionGroup("Existing Companies");

        private EnhancedObervableCollection<OptionGroup> _optionGroupList = new EnhancedObervableCollection<OptionGroup>();

        private class ExistingCompanyOption : IOption
        {
            public Contact Company { get; set; }

            public ExistingCompanyOption(Contact company)
            {
                Company = company;
            }
        }

        /// <summary>
        /// Derives from BindableObject so ActionCell's binding to "Text" picks up the label changes
        /// the search handler makes.
        /// </summary>
        private class ActionOption : BindableObject, IOption
        {
            public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(ActionOption));

            public string Text
            {
                get { return (string)GetValue(TextProperty); }
                set { SetValue(TextProperty, value); }
            }

            private Func<Contact> _action;

            public ActionOption(Func<Contact> action)
            {
                _action = action;
            }

            public Contact Company
            {
                // The value is not cached: each read runs the delegate again, and for the
                // new-company option each read calls NewCompany.
                get { return _action(); }
            }
        }

        private class ExistingCompanyCell : ContactCell
        {
            /// <summary>
            /// The row loads the bound option's company; any other binding context is ignored.
            /// </summary>
            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                var option = BindingContext as ExistingCompanyOption;

                if (option != null)
                    LoadContact(option.Company);
            }
        }

        private class ActionCell : ViewCell
        {
            private Xamarin.Forms.Label _label;

            public ActionCell()
            {
                _label = new Label { TextColor = Colors.Accent, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(12, 0), HeightRequest = 44, VerticalTextAlignment = TextAlignment.Center };
                _label.SetBinding(Label.TextProperty, "Text");
                View = _label;
            }
        }

        private class CellSelector : DataTemplateSelector
        {
            private DataTemplate _contactTemplate = new DataTemplate(typeof(ExistingCompanyCell));
            private DataTemplate _actionTemplate = new DataTemplate(typeof(ActionCell));

            /// <summary>
            /// Existing companies get a contact cell and action options get a plain accent label.
            /// Any other item gets null.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                if (item is ExistingCompanyOption)
                    return _contactTemplate;

                else if (item is ActionOption)
                    return _actionTemplate;

                return null;
            }
        }

        private class GroupHeaderCell : ViewCell
        {
            private Xamarin.Forms.Label _label;

            public GroupHeaderCell()
            {
                View = new StackLayout
                {
                    Padding = new Thickness(12, 8),
                    BackgroundColor = Colors.BackgroundDarkColor,
                    Spacing = 0,
                    Children =
                    {
                        (_label = new Xamarin.Forms.Label { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, TextColor = Colors.TextSecondaryOnLight }),
                    }
                };
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                var option = BindingContext as OptionGroup;

                if (option != null)
                {
                    // A group with an empty title gets a 1-unit header, so the action group
                    // appears without a header. A titled group shows its title, and Height -1
                    // leaves the row at default sizing.
                    if (string.IsNullOrEmpty(option.Title))
                    {
                        Height = 1;
                    }
                    else
                    {
                        _label.Text = option.Title;
                        Height = -1;
                    }
                }
            }
        }
    }
}
