/*
 * Supplies data for the contact tag strip. The view model wraps each tag for binding, exposes the
 * first six for display and flags when more exist, and the view's show-more handler opens the full
 * tag list. For example, nine tags give six ProfileTags and ShowMore true, while four tags give
 * all four and false.
 */
using System.Collections.Generic;
using Peltabex.Data;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Contacts
{
    public class ContactTagsViewModel
    {
        const int MaxTagsOnDetailView = 6;

        public List<ContactTagViewModel> Tags { get; private set; }

        public List<ContactTagViewModel> ProfileTags => Tags?.GetRange(0, System.Math.Min(MaxTagsOnDetailView, Tags.Count));

        public TagList TagList { get; private set; }

        public bool ShowMore => Tags?.Count > MaxTagsOnDetailView;

        public ContactTagsViewModel(TagList tags)
        {
            var contactTags = new List<ContactTagViewModel>();
            // The tag list must not be null, since it is enumerated directly.
            foreach (var tag in tags) 
            {
                contactTags.Add(new ContactTagViewModel() { Tag = tag });
            }
            TagList = tags;
            Tags = contactTags;
        }
    }

    public class ContactTagViewModel
    {
        public string Name => Tag?.Name;
        public string TruncatedName => Name?.Truncate(48);

        public Peltabex.Data.Tag Tag { get; set; }

        public Command TapCommand => StaticTapCommand;

        /// <summary>
        /// Navigates to whatever command parameter the binding supplies, by awaiting
        /// App.Navigation.NavigateToAsync.
        /// </summary>
        public readonly Command StaticTapCommand = new Command(async (object tag) => await App.Navigation.NavigateToAsync(tag));
    }

    public partial class ContactTagsView : ContentView
    {
        ContactTagsViewModel ViewModel => (ContactTagsViewModel)BindingContext;

        public ContactTagsView()
        {
            InitializeComponent();
        }

        async void Handle_ShowMore(object sender, System.EventArgs e)
        {
            // Passes the full TagList, not the shortened list shown in the strip.
            await Navigation.PushAsync(new AccountTagsPage(ViewModel.TagList));
        }
    }
}
