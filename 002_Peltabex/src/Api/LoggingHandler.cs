using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Peltabex.Api
{
	public class LoggingHandler : DelegatingHandler
	{
		public const string RequestIdPropertyName = "RequestId";
		/// <summary>
		/// Ids start at 0 and are shared by every LoggingHandler in the process.
		/// </summary>
		private static int globalRequestId;
		private readonly ILogger Logger;

		private static int GetNextRequestId()
		{
			// The increment is atomic, so requests running at the same time get distinct ids.
			return System.Threading.Interlocked.Increment(ref globalRequestId) - 1;
		}

		public LoggingHandler(string name, HttpMessageHandler innerHandler) : base(innerHandler)
		{
			// Setting the flag to false logs the name as a plain string rather than a destructured
			// object.
			Logger = Log.ForContext("SourceContext", name, false);
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var start = DateTime.Now;
			var requestId = GetNextRequestId();

			//log the request
			request.Properties[RequestIdPropertyName] = requestId;
			Logger.Debug("#{RequestId} -> {RequestMethod:l} {RequestUri}", requestId, request.Method, request.RequestUri);

			try
			{
				//perform the request and await the response
				var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

				//log the response
				Logger.Debug("#{RequestId} <- {StatusCode} {StatusMessage} {Duration}s", requestId, (int)response.StatusCode, response.StatusCode, DateTime.Now.Subtract(start).TotalSeconds);

				//return the response
				return response;
			}
			catch (OperationCanceledException)
			{
				//log the cancellation
				Logger.Debug("#{RequestId} <- canceled", requestId);
				throw; //so the caller also knows it was cancelled
			}
			catch (Exception ex)
			{
				//log something like an I/O exception.
				Logger.Error("#{RequestId} <- Failed {ErrorMessage} {Duration}s", requestId, ex.Message, DateTime.Now.Subtract(start).TotalSeconds);
				throw; //so the caller also knows it failed
			}
		}
	}
}
