/*
 * HTTP message handler that routes GET, DELETE and HEAD requests through SendAsyncWithRetry and
 * passes every other method to the inner handler once.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace Peltabex.Api
{
	/// <summary>
	/// A wrapper to enable retry behavior in an HTTP client.
	/// </summary>
	public partial class RetryHandler : DelegatingHandler
	{
		private const int MaxAttempts = 3;

		private readonly static HttpMethod[] RetryableMethods = {
			HttpMethod.Get,
			HttpMethod.Delete,
			HttpMethod.Head
		};

		public RetryHandler (HttpMessageHandler innerHandler) : base(innerHandler)
		{
		}

		protected async override Task<HttpResponseMessage> SendAsync (HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// A POST or PUT, for example, is not in RetryableMethods, so it skips the retry path.
			if (RetryableMethods.Contains (request.Method)) {
				return await SendAsyncWithRetry(request, cancellationToken);
			}

			// ConfigureAwait(false) lets the continuation run without returning to the caller's
			// synchronization context.
			return await base.SendAsync (request, cancellationToken).ConfigureAwait (false);
		}
	}
}
