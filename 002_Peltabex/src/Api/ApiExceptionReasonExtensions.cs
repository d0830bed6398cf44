/*
 * Maps each ApiExceptionReason to a user-facing description and a short title, and picks out the
 * connectivity reasons. ApiException uses the first two for its friendly text, and both switches
 * group the cases the same way so each title matches its description.
 */
namespace Peltabex.Api
{
	public static class ApiExceptionReasonExtensions
	{
		public static string FriendlyDescription(this ApiExceptionReason reason)
		{
			switch(reason)
			{
				case ApiExceptionReason.NoConnection: return "It looks like you're offline. Check your internet connection and try again.";
				case ApiExceptionReason.NetworkError:
				case ApiExceptionReason.Timeout: return "We're having trouble communicating with Peltabex. Check your internet connection and try again.";
				case ApiExceptionReason.Maintenance: return "Peltabex is undergoing routine maintenance. Please try again soon.";
				case ApiExceptionReason.UnsupportedAppVersion: return "The app version you're using is outdated, please upgrade and try again.";
				case ApiExceptionReason.ValidationFailure: return "The data you've submitted is invalid. Please try again.";
				// Forbidden and Unauthorized fall through to the not-found text, so a 401 or 403
				// is shown to the user the same way as a 404.
				case ApiExceptionReason.Forbidden:
				case ApiExceptionReason.Unauthorized:
				case ApiExceptionReason.NotFound: return "The data you've requested could not be found";
				// Any reason not listed, for example ServerError or UnknownError, gets this
				// generic text.
				default: return "Oops. Something isn't working. We've been alerted and will fix this asap.";
			}
		}

		public static string FriendlyTitle(this ApiExceptionReason reason, string errorTitle = "Unknown Error")
		{
			switch (reason)
			{
				case ApiExceptionReason.NoConnection: return "Offline";
				case ApiExceptionReason.NetworkError:
				case ApiExceptionReason.Timeout: return "Unreachable";
				case ApiExceptionReason.Maintenance: return "Routine Maintenance";
				case ApiExceptionReason.UnsupportedAppVersion: return "Upgrade Required";
				case ApiExceptionReason.ValidationFailure: return "Invalid";
				case ApiExceptionReason.Forbidden:
				case ApiExceptionReason.Unauthorized:
				case ApiExceptionReason.NotFound: return "Not Found";
				// Unlisted reasons return the caller's fallback, which defaults to "Unknown
				// Error".
				default: return errorTitle;
			}
		}

		/// <summary>
		/// True only for NoConnection, NetworkError and Timeout; every other reason, including
		/// Maintenance and ServerError, returns false.
		/// </summary>
		public static bool IsNetworkError(this ApiExceptionReason reason)
		{
			switch(reason) {
				case ApiExceptionReason.NoConnection:
				case ApiExceptionReason.NetworkError:
				case ApiExceptionReason.Timeout:
					return true;
				default: return false;
			}
		}
	}
}
