/*
 * Classifies why an API call failed, from network faults to server refusals.
 */
namespace Peltabex.Api
{
	public enum ApiExceptionReason
	{
		NetworkError,
		Timeout,
		NoConnection,
		Maintenance,
		ServerError,
		Forbidden,
		Unauthorized,
		NotFound,
		UnsupportedAppVersion,
		ValidationFailure,
		UnknownError
	}
}
