/*
 * ListView with a dark background that raises Reload, Refresh and ScrollToTop as events for
 * whatever subscribes to them, and switches its footer between a loading spinner and a blank-state
 * label. Turning HasLoadingFooter on puts an activity indicator in Footer; turning it off removes
 * the indicator and binds Footer to ItemsSource through SetPresentOrEmptyConverter. The label then
 * shows only while the source is null or empty. BlankStateMessage must be set before that binding
 * is made for any label to appear.
 */
#nullable enable annotations
using System;
using Xamarin.Forms;

namespace Peltabex.UI
{
	[ContentProperty(nameof(PeltabexListView))]
	public class PeltabexListView : ListView
	{
		[System.ComponentModel.EditorBrowsableAttribute(
			System.ComponentModel.EditorBrowsableState.Advanced)]
		public EventHandler? RequestReload;

		[System.ComponentModel.EditorBrowsableAttribute(
			System.ComponentModel.EditorBrowsableState.Advanced)]
		public EventHandler? RequestRefresh;

		[System.ComponentModel.EditorBrowsableAttribute(
			System.ComponentModel.EditorBrowsableState.Advanced)]
		public EventHandler? RequestScrollToTop;

		private ActivityIndicator? _loadingIndicator;
		private Label? _blankStateLabel;

		public PeltabexListView()
			: this(ListViewCachingStrategy.RecycleElement)
		{
		}

		public PeltabexListView(ListViewCachingStrategy cachingStrategy)
			: base(cachingStrategy)
		{
			BackgroundColor = Colors.BackgroundDarkColor;
		}

		/// <summary>
		/// Each of these methods does nothing when no handler is attached.
		/// </summary>
		public void Reload() => RequestReload?.Invoke(this, EventArgs.Empty);
		public void Refresh() => RequestRefresh?.Invoke(this, EventArgs.Empty);
		public void ScrollToTop() => RequestScrollToTop?.Invoke(this, EventArgs.Empty);

		public static readonly BindableProperty HasLoadingFooterProperty = BindableProperty.Create(
			nameof(HasLoadingFooter),
			typeof(bool),
			typeof(PeltabexListView),
			false,
			BindingMode.OneWay,
			propertyChanged: OnHasLoadingFooterChanged);

		public bool HasLoadingFooter
		{
			get => (bool)GetValue(HasLoadingFooterProperty);
			set => SetValue(HasLoadingFooterProperty, value);
		}

		private static void OnHasLoadingFooterChanged(
			BindableObject bindable,
			object oldValue,
			object newValue)
		{
			// Boxed bools compare by value here, so assigning the current value again changes
			// nothing.
			if(Equals(oldValue, newValue))
				return;

			var listView = (PeltabexListView)bindable;

			if((bool)newValue)
				listView.SetupLoadingFooter();
			else
			{
				listView.DestroyLoadingFooter();
				listView.BindBlankState();
			}
		}

		private void SetupLoadingFooter()
		{
			if(_loadingIndicator == null)
			{
				_loadingIndicator = new ActivityIndicator
				{
					IsRunning = true,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.Start,
					HeightRequest = 64
				};
			}

			Footer = _loadingIndicator;
		}

		private void DestroyLoadingFooter()
		{
			// The footer is cleared only while it still holds the spinner, so a footer set
			// elsewhere stays. Dropping the field makes the next SetupLoadingFooter build a fresh
			// indicator.
			if(Footer == _loadingIndicator)
			{
				Footer = null;
				_loadingIndicator = null;
			}
		}

		public string? BlankStateMessage
		{
			// This property is write-only, and each set builds a new label. The label takes effect
			// only on the next BindBlankState call, because an existing binding keeps the label
			// its converter was given.
			set => _blankStateLabel = new Label
			{
				Text = value,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.End,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				HeightRequest = 128,
			};
		}

		private void BindBlankState()
		{
			if(_blankStateLabel == null)
				return;

			// The binding uses this list view as its source with ItemsSource as the path. A
			// non-empty source converts to null, which clears the footer.
			SetBinding(
				FooterProperty,
				new Binding(
					nameof(ItemsSource),
					converter: new SetPresentOrEmptyConverter(
						null,
						_blankStateLabel),
					source: this));
		}
	}
}
