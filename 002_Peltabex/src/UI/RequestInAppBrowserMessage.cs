/*
 * TinyMessenger message that carries its sender and a settable Uri for subscribers to act on.
 */
using System;
using TinyMessenger;

namespace Peltabex.UI
{
	public class RequestInAppBrowserMessage : TinyMessageBase
	{
		public Uri Uri{
			get;
			set;
		}

		public RequestInAppBrowserMessage(object sender, Uri uri) : base(sender)
		{
			Uri = uri;
		}
	}
}
