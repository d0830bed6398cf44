/*
 * TinyMessenger messages that announce the API becoming reachable or unreachable; the offline
 * message also carries the ApiExceptionReason behind the change.
 */
using TinyMessenger;

namespace Peltabex.Api
{
	public class ApiOnlineMessage : TinyMessageBase
	{
		public ApiOnlineMessage(object sender) : base(sender) { }
	}

	public class ApiOfflineMessage : TinyMessageBase
	{
		public ApiExceptionReason OfflineReason { get; private set; }

		public ApiOfflineMessage(object sender, ApiExceptionReason reason) : base(sender)
		{
			OfflineReason = reason;
		}
	}
}
