/*
 * TinyMessenger message that carries a StatusBarStyle and whether the change should animate.
 * Animation is on when the argument is omitted.
 */
using TinyMessenger;

namespace Peltabex.UI
{
	public class RequestStatusBarStyleChangeMessage : TinyMessageBase
	{
		public StatusBarStyle Style { get; private set; }

		public bool Animated { get; private set; }

		public RequestStatusBarStyleChangeMessage(object sender, StatusBarStyle style, bool animated = true) : base(sender)
		{
			Style = style;
			Animated = animated;
		}
	}
}
