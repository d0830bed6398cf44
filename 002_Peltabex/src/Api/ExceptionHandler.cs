/*
 * Innermost handler of the client pipeline; it turns transport exceptions and non-2xx statuses
 * into ApiException with a reason, so the layers above deal with a single exception type.
 * Transport exceptions are rethrown with the original attached as the inner exception, statuses
 * are mapped by their number, and only 2xx responses pass through unchanged.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Peltabex.Api
{
	public class ExceptionHandler : DelegatingHandler
	{
		public ExceptionHandler(HttpMessageHandler innerHandler) : base(innerHandler) { }

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			HttpResponseMessage response;

			try
			{
				// The WebException filters are tried in order: connect, send and receive failures,
				// name resolution and secure channel failures count as NetworkError, and any other
				// WebException falls through to the unfiltered catch as ServerError.
				response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			}
			catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure)
			{
				throw new ApiException(ApiExceptionReason.NetworkError, ex.Message, ex);
			}
			catch (WebException ex) when (ex.Status == WebExceptionStatus.SendFailure)
			{
				throw new ApiException(ApiExceptionReason.NetworkError, ex.Message, ex);
			}
			catch (WebException ex) when (ex.Status == WebExceptionStatus.ReceiveFailure)
			{
				throw new ApiException(ApiExceptionReason.NetworkError, ex.Message, ex);
			}
			catch (WebException ex) when (ex.Message.Contains("NameResolutionFailure"))
			{
				throw new ApiException(ApiExceptionReason.NetworkError, ex.Message, ex);
			}
			catch (WebException ex) when (ex.ToString().Contains("SecureChannelFailure"))
			{
				throw new ApiException(ApiExceptionReason.NetworkError, ex.Message, ex);
			}
			catch (WebException ex)
			{
				throw new ApiException(ApiExceptionReason.ServerError, ex.Message, ex);
			}
			catch (HttpRequestException ex)
			{
				// HttpRequestException and IOException are also treated as network errors.
				throw new ApiException(ApiExceptionReason.NetworkError, ex.Message, ex);
			}
			catch (IOException ex)
			{
				throw new ApiException(ApiExceptionReason.NetworkError, ex.Message, ex);
			}

			if (response.IsSuccessStatusCode)
			{
				return response;
			}

			// The status is cast to int so each case is a plain number; the exception message is
			// the enum's ToString, for example 404 gives "NotFound".
			switch ((int)response.StatusCode)
			{
				case 403:
					throw new ApiException(ApiExceptionReason.Forbidden, response.StatusCode.ToString());
				case 401:
					throw new ApiException(ApiExceptionReason.Unauthorized, response.StatusCode.ToString());
				case 503:
					throw new ApiException(ApiExceptionReason.Maintenance, response.StatusCode.ToString());
				case 412:
					throw new ApiException(ApiExceptionReason.UnsupportedAppVersion, response.StatusCode.ToString());
				case 404:
					throw new ApiException(ApiExceptionReason.NotFound, response.StatusCode.ToString());
				// Proxy, timeout and gateway failures count as NetworkError, so IsNetworkError
				// reports them as connectivity problems.
				case 407: //HttpStatusCode.ProxyAuthenticationRequired
				case 408: //HttpStatusCode.RequestTimeout
				case 502: //HttpStatusCode.BadGateway
				case 504: //HttpStatusCode.GatewayTimeout:
					throw new ApiException(ApiExceptionReason.NetworkError, response.StatusCode.ToString());
				case 422:
					throw new ApiException(ApiExceptionReason.ValidationFailure, response.StatusCode.ToString());
				case 500:
					throw new ApiException(ApiExceptionReason.ServerError, response.StatusCode.ToString());
				// Everything else becomes UnknownError, including 3xx (redirects are disabled) and
				// codes such as 429.
				default:
					throw new ApiException(ApiExceptionReason.UnknownError, response.StatusCode.ToString());
			}
		}
	}
}
