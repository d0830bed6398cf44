/*
 * View cell that raises change notifications for its accessory and throttles size-update requests,
 * plus a converter that picks one of two views by whether a value is null or an empty enumerable.
 * BetterForceUpdateSize raises BetterForceUpdateSizeRequested after about 16 ms, and only when the
 * parent list or table has uneven rows. Calls made during that wait are dropped.
 */
#nullable enable annotations
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static System.Diagnostics.Debug;

namespace Peltabex.UI
{
	public class PeltabexViewCell : ViewCell
	{
		private CellAccessory _accessory;
		
		public CellAccessory Accessory
		{
			get => _accessory;
			set
			{
				if(_accessory != value)
				{
					OnPropertyChanging();
					_accessory = value;
					OnPropertyChanged(nameof(Accessory));
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(
			System.ComponentModel.EditorBrowsableState.Advanced)]
		public event EventHandler? BetterForceUpdateSizeRequested;
		
		private bool _nextCallToBetterForceUpdateSizeQueued;

		protected void BetterForceUpdateSize(bool includeOldForceUpdateSize = false)
		{
			if(includeOldForceUpdateSize)
				ForceUpdateSize();

			if(_nextCallToBetterForceUpdateSizeQueued)
				return;

			// A parent that is neither a ListView nor a TableView counts as false, so no event is
			// queued.
			if(((Parent as ListView)?.HasUnevenRows ?? false)
				|| ((Parent as TableView)?.HasUnevenRows ?? false))
			{
				_nextCallToBetterForceUpdateSizeQueued = true;
				OnBetterForceUpdateSizeRequested();
			}
		}

		private async void OnBetterForceUpdateSizeRequested()
		{
			await Task.Delay(TimeSpan.FromMilliseconds(16));
			BetterForceUpdateSizeRequested?.Invoke(this, EventArgs.Empty);
			// The flag is reset only after the handlers run, so a handler that calls
			// BetterForceUpdateSize again is ignored.
			_nextCallToBetterForceUpdateSizeQueued = false;
		}

		public bool ShowSelectionStyle { get; set; } = true;
	}

	public class SetPresentOrEmptyConverter : IValueConverter
	{
		private View? _presentView;
		private View? _emptyView;

		public SetPresentOrEmptyConverter(View? presentView, View? emptyView)
		{
			_presentView = presentView;
			_emptyView = emptyView;
		}

		public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture)
		{
			if(value == null)
				return _emptyView!;
			// A value that is not enumerable throws InvalidCastException here. An empty list
			// returns the empty view, and a list with one item returns the present view.
			if(!((System.Collections.IEnumerable)value).Cast<object>().Any())
				return _emptyView!;
			return _presentView!;
		}

		public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture)
		{
			// Conversion back returns the value unchanged.
			return value;
		}
	}
}
