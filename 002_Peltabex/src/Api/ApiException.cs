/*
 * Exception that carries an ApiExceptionReason; FriendlyTitle and FriendlyMessage turn that reason
 * into user-facing text through the extension methods, so callers can show an error without
 * parsing the message.
 */
using System;
namespace Peltabex.Api
{
	public class ApiException : Exception
	{
		public ApiExceptionReason Reason { get; private set; }
		public string FriendlyTitle => Reason.FriendlyTitle("Unknown Error");
		public string FriendlyMessage => Reason.FriendlyDescription();

		internal ApiException(ApiExceptionReason reason, string message) : base(message)
		{
			Reason = reason;
		}

		internal ApiException(ApiExceptionReason reason, string message, Exception ex) : base(message, ex)
		{
			Reason = reason;
		}
	}
}
