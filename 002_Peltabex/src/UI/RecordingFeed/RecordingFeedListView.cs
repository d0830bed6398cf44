using Peltabex.UI.Recordings;
using Xamarin.Forms;

namespace Peltabex.UI.RecordingFeed
{
	public class RecordingFeedListView : PeltabexListView
	{
		/// <summary>
		/// RecycleElement reuses cells, which is why RecordingCell rebinds in
		/// OnBindingContextChanged.
		/// </summary>
		public RecordingFeedListView() : base(ListViewCachingStrategy.RecycleElement)
		{
			ConfigureListView(this);
		}

		/// <summary>
		/// Static so other PeltabexListView instances can share the feed setup; uneven rows are
		/// required because previews vary in height.
		/// </summary>
		public static void ConfigureListView(PeltabexListView listView)
		{
			listView.SeparatorVisibility = SeparatorVisibility.None;
			listView.IsPullToRefreshEnabled = true;
			listView.ItemTemplate = new FeedTemplateSelector();
			listView.HasUnevenRows = true;
			listView.IsGroupingEnabled = false;
			listView.GroupHeaderTemplate = null;
			listView.BlankStateMessage = "No Activity yet!";
		}
	}
}
