/*
 * Shows tags grouped under their first letter in the List view, either from a TagList passed to
 * the constructor or fetched from App.Data when the page appears. The parameterless constructor
 * shows a loading indicator first, and whichever path fills the list then swaps Content from the
 * indicator to the list.
 */
using System;
using Peltabex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Peltabex.Lib;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Peltabex.UI
{	
	public partial class AccountTagsPage : PeltabexContentPage
	{
		private bool _tagsPresetLocally = false;

		/// <summary>
		/// Chaining to this() runs InitializeComponent first, so List exists before its ItemsSource
		/// is set; the flag stops OnAppearing from fetching.
		/// </summary>
		public AccountTagsPage (TagList tags) : this()
		{
			_tagsPresetLocally = true;
			List.ItemsSource = InitialGroup<Tag>.SortIntoInitialGroups (tags, (Tag tag) => tag.Name);
			Content = List;
		}

		public AccountTagsPage ()
		{
			InitializeComponent ();

			List.Behaviors.Add (new ContentNavigationListViewBehavior ());

			Content = LoadingIndicator.CenteredInView ();
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing ();

			if (!_tagsPresetLocally) {
				await LoadTags ();
			}
		}

		private async Task LoadTags() {
			try {
				var tags = await App.Data.Tags.GetTagList ();
				List.ItemsSource = InitialGroup<Tag>.SortIntoInitialGroups (tags, (Tag tag) => tag.Name);
				Content = List;
			} catch (Exception err) {
				Logger.TraceException (err);
				await this.DisplayExceptionAlert (err, "An error occured");
			}
		}
	}
}
