/*
 * List behavior that opens the selected item through App.Navigation and then clears the selection.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class ContentNavigationListViewBehavior : Behavior<ListView>
	{
		protected override void OnAttachedTo (ListView bindable)
		{
			base.OnAttachedTo (bindable);

			bindable.ItemSelected += Bindable_ItemSelected;
		}

		protected override void OnDetachingFrom (ListView bindable)
		{
			base.OnDetachingFrom (bindable);

			bindable.ItemSelected -= Bindable_ItemSelected;
		}

		private async void Bindable_ItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null) {
				return;
			}
			// Clearing after navigation lets the same row be tapped again; it raises ItemSelected
			// with null, which the check above ignores.
			await App.Navigation.NavigateToAsync (e.SelectedItem);
			var listView = (ListView)sender;
			listView.SelectedItem = null;
		}
	}
}
