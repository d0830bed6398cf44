/*
 * TinyMessenger message with no payload beyond its sender.
 */
using TinyMessenger;

namespace Peltabex.UI
{
	public class RequestScrollToTopMessage : TinyMessageBase
	{
		public RequestScrollToTopMessage(object sender) : base(sender)
		{
			
		}
	}
}
