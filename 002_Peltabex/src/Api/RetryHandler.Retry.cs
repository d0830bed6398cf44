using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Peltabex.Api
{
	public partial class RetryHandler
	{
		/// <summary>
		/// Sends the request up to MaxAttempts times while it fails with a network error (see
		/// ApiExceptionReasonExtensions.IsNetworkError), waiting a little longer before each retry.
		/// Other failures and cancellation are passed on at once.
		/// </summary>
		private async Task<HttpResponseMessage> SendAsyncWithRetry (HttpRequestMessage request, CancellationToken cancellationToken)
		{
			for (var attempt = 1; ; attempt++) {
				try {
					return await base.SendAsync (request, cancellationToken).ConfigureAwait (false);
				} catch (ApiException ex) when (ex.Reason.IsNetworkError () && attempt < MaxAttempts) {
					await Task.Delay (TimeSpan.FromMilliseconds (200 * attempt), cancellationToken).ConfigureAwait (false);
				}
			}
		}
	}
}
