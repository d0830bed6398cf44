using System;
using System.Threading;
using System.Threading.Tasks;

namespace Peltabex.UI
{
	/// <summary>
	/// Runs only the latest call once a quiet period has passed; each earlier call still pending
	/// ends in an OperationCanceledException.
	/// </summary>
	public class Debouncer<TIn, TOut>
	{
		const int QuietPeriod = 500;

		readonly Func<TIn, CancellationToken, Task<TOut>> _func;
		CancellationTokenSource _pending;

		public bool IsActive => _pending != null;

		public Debouncer(Func<TIn, CancellationToken, Task<TOut>> func)
		{
			_func = func;
		}

		public async Task<TOut> Invoke(TIn input)
		{
			_pending?.Cancel();
			var cts = _pending = new CancellationTokenSource();
			try
			{
				await Task.Delay(QuietPeriod, cts.Token);
				var result = await _func(input, cts.Token);
				// A call superseded while it ran gives up its result too.
				cts.Token.ThrowIfCancellationRequested();
				return result;
			}
			finally
			{
				if (_pending == cts)
					_pending = null;
			}
		}

		public void Reset()
		{
			_pending?.Cancel();
			_pending = null;
		}
	}
}
