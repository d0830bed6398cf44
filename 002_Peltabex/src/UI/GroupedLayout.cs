/*
 * A vertical stack that lays out groups of views as sections. Each group opens and closes with a
 * separator line and has a top margin before it. Its rows sit on a light background over the dark
 * stack.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class GroupedLayout : StackLayout
	{
		public GroupedLayout()
		{
			Orientation = StackOrientation.Vertical;
            BackgroundColor = Colors.BackgroundDarkColor;
			Padding = 0;
			Spacing = 0;
		}

		public void AddGroup(Group group) {
			AddGroupSeparator(group.TopMargin);
			// first is false only for the first row, so inner separators go between rows: three
			// rows get two.
			bool first = false;
			foreach(var x in group.Children) {
				if(group.HasInnerSeparators && first)
				{
					AddInnerSeparator(group.SeparatorInset);
				}
				// Each row is wrapped with a 44-unit minimum height.
				Children.Add(new ContentView { Content = x, MinimumHeightRequest = 44, BackgroundColor = Colors.BackgroundLightColor });
				first = true;
			}
			AddGroupSeparator();
		}

		void AddGroupSeparator(double topMargin = 0) {
			var line = new Line();

			// A margin of zero or less adds none; the closing separator uses the default of 0.
			if (topMargin > 0) {
				line.Margin = new Thickness(0, topMargin, 0, 0);
			}

			Children.Add(line);
		}

		void AddInnerSeparator(double inset = 0) {
			Children.Add(new ContentView { BackgroundColor = Colors.BackgroundLightColor, Content = new Line { Margin = new Thickness(inset, 0, 0, 0)} });
		}
	}

	public class Group {
		public IList<View> Children { get; } = new List<View>();
		public bool HasInnerSeparators { get; set; } = true;
		public double SeparatorInset { get; set; } = 14;
		public double TopMargin { get; set; } = 30;
	}
}
