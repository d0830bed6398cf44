/*
 * Builds a horizontal tab strip on an AbsoluteLayout. Each TabItem child is a borderless button,
 * and clicking one sets SelectedTab. The SelectedTab property accepts only null or a current
 * child. Its change callback deselects the old tab, selects the new one, raises SelectedTabChanged
 * and slides a highlight bar under the new tab. Adding or removing a tab, or changing a tab's
 * visibility, only sets a flag. The next layout pass then splits the width evenly among the
 * visible tabs and moves the selection if the selected tab is no longer visible.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Peltabex.Lib;
using Peltabex.UI.Forms;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class TabItem : Button
	{
		public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create("SelectedCommand", typeof(ICommand), typeof(TabItem), default(ICommand));
		public static readonly BindableProperty DeselectedCommandProperty = BindableProperty.Create("DeselectedCommand", typeof(ICommand), typeof(TabItem), default(ICommand));


		public TabItem()
		{
			TextColor = Xamarin.Forms.Color.Black;
			BackgroundColor = Xamarin.Forms.Color.Transparent;
            Effects.Add(new BorderlessButtonEffect());
			// All flags make this item's layout bounds proportional, which LayoutTabs relies on
			// when it assigns a fractional x and width.
			AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);
        }


		public ICommand SelectedCommand
		{
			get
			{
				return GetValue(SelectedCommandProperty) as ICommand;
			}
			set
			{
				SetValue(SelectedCommandProperty, value);
			}
		}

		public ICommand DeselectedCommand
		{
			get
			{
				return GetValue(DeselectedCommandProperty) as ICommand;
			}
			set
			{
				SetValue(DeselectedCommandProperty, value);
			}
		}

		/// <summary>
		/// Invoked after the matching bindable command runs, in OnSelected and OnDeselected.
		/// </summary>
		public EventHandler Selected;
		public EventHandler Deselected;
		internal void OnSelected()
		{
			// Order: the colour changes first, then SelectedCommand runs, then Selected handlers
			// are invoked.
			TextColor = Colors.Primary;
			SelectedCommand?.Execute(null);
			Selected?.Invoke(this, EventArgs.Empty);

		}

		internal void OnDeselected()
		{
			TextColor = Xamarin.Forms.Color.Black;
			DeselectedCommand?.Execute(null);
			Deselected?.Invoke(this, EventArgs.Empty);
		}
	}

	public class SelectedTabItemChangedEventArgs : EventArgs
	{
		public TabItem FromTabItem
		{
			get;
		}

		public TabItem ToTabItem
		{
			get;
		}

		public SelectedTabItemChangedEventArgs(TabItem from, TabItem to)
		{
			FromTabItem = from;
			ToTabItem = to;
		}
	}

	public class TabBar : AbsoluteLayout
	{
		BoxView _bottomBorder;
		BoxView _selectedHighlight;
		bool _resizeTabs;

		public event EventHandler<SelectedTabItemChangedEventArgs> SelectedTabChanged;

		/// <summary>
		/// The validate callback runs before the value is stored. A tab that is not a child of this
		/// bar fails validation, so SetValue rejects it and OnSelectedTabChanged never sees it.
		/// </summary>
		public static BindableProperty SelectedTabProperty = BindableProperty.Create("SelectedTab", typeof(TabItem), typeof(TabBar), default(object), BindingMode.OneWay,
			(b, v) => ((TabBar)b).CanSelectTab(v as TabItem), (b, o, n) => ((TabBar)b).OnSelectedTabChanged(o as TabItem, n as TabItem));


		public TabBar()
		{
			HeightRequest = 40;

			_bottomBorder = new Line();
			// Proportional x 0 and y 1 put the border at the bottom left. Proportional width 1
			// spans the bar, and the height is a fixed 1 unit.
			Children.Add(_bottomBorder, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

			_selectedHighlight = new BoxView() { Color = Colors.Primary };
			// Starts with zero bounds; LayoutTabs later gives it one tab's width and a height of 2
			// at the bottom.
			Children.Add(_selectedHighlight, Rectangle.Zero, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
		}


		public TabItem SelectedTab
		{
			get
			{
				return GetValue(SelectedTabProperty) as TabItem;
			}
			set
			{
				SetValue(SelectedTabProperty, value);
			}
		}

		void OnSelectedTabChanged(TabItem fromTab, TabItem toTab)
		{
			fromTab?.OnDeselected();
			toTab?.OnSelected();

			SelectedTabChanged?.Invoke(this, new SelectedTabItemChangedEventArgs(fromTab, toTab));

			if (toTab == null)
			{
				_selectedHighlight.IsVisible = false;
			}
			else
			{
				_selectedHighlight.IsVisible = true;
				// The highlight is laid out at x 0, so translating it by the tab's X puts it under
				// that tab's left edge. The slide takes 250 ms.
				_selectedHighlight.TranslateTo(toTab.X, 0, 250, Easing.CubicInOut);
			}
		}

		bool CanSelectTab(TabItem tab)
		{
			// Null is allowed so the selection can be cleared.
			return tab == null || Children.Contains(tab);
		}

		protected override void OnChildAdded(Element child)
		{
			if (child is TabItem tabItem)
			{
				tabItem.Clicked += TabItem_Clicked;
				tabItem.PropertyChanged += TabItem_PropertyChanged;

				// The resize waits for the next LayoutChildren call instead of happening here.
				_resizeTabs = true;
			}

			base.OnChildAdded(child);
		}

		protected override void OnChildRemoved(Element child)
		{
			if (child is TabItem tabItem)
			{
				tabItem.Clicked -= TabItem_Clicked;
				tabItem.PropertyChanged -= TabItem_PropertyChanged;

				_resizeTabs = true;
			}

			base.OnChildRemoved(child);
		}

		void TabItem_Clicked(object sender, EventArgs e)
		{
			SelectedTab = sender as TabItem;
		}

		void TabItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only visibility changes alter how many tabs share the width.
			if (e.PropertyName == IsVisibleProperty.PropertyName)
				_resizeTabs = true;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			LayoutTabs();

			base.LayoutChildren(x, y, width, height);
		}

		void LayoutTabs()
		{
			// Tab bounds are recalculated only after the tab set or a tab's visibility has
			// changed.
			if (!_resizeTabs)
				return;

			_resizeTabs = false;

			var visibleTabs = new List<TabItem>(Children.OfType<TabItem>().Where(tabItem => tabItem.IsVisible));

			// For example, 4 visible tabs give 0.25 each; with no visible tabs the proportion is
			// 0.
			var proportion = visibleTabs.Count > 0 ? 1d / visibleTabs.Count : 0;

			var rect = new Rectangle(0, 0, proportion, 1);

			for (var i = 0; i < visibleTabs.Count; i ++)
			{
				TabItem tabItem = visibleTabs[i];

				// A proportional x places the left edge at x times (bar width minus item width),
				// so reaching i tab-widths needs i·p/(1−p). With p 0.25 and i 2: 0.5/0.75 ≈ 0.667,
				// and 0.667 × 0.75 of the width is 0.5, two tabs in. A single tab has p 1, which
				// would divide by zero, so it takes 0.
				var x = proportion > 0.99 ? 0 : i * proportion / (1 - proportion);

				AbsoluteLayout.SetLayoutBounds(tabItem, rect.WithX(x));

			}

			// Puts the highlight at x 0 on the bottom edge, one tab wide and 2 units tall.
			// OnSelectedTabChanged then moves it sideways with TranslateTo.
			AbsoluteLayout.SetLayoutBounds(_selectedHighlight, new Rectangle(0, 1, proportion, 2));

			// A hidden or removed selection moves to the first visible tab, or to null when none
			// is visible. The property's validation and change callback run during this layout
			// pass.
			if (!visibleTabs.Contains(SelectedTab))
				SelectedTab = visibleTabs.FirstOrDefault();
		}
	}
}
