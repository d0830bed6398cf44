/*
 * Two event-argument types that carry a navigation's Uri and type. The cancellable one derives
 * from CancelEventArgs, so a handler can set Cancel, which HandleNavigation returns to the
 * renderer.
 */
using System;
using System.ComponentModel;

namespace Peltabex.UI
{
	public class NavigationEventArgs : EventArgs
	{
		public NavigationEventArgs(Uri uri, NavigationType navigationType)
		{
			Uri = uri;
			NavigationType = navigationType;
		}

		public Uri Uri { get; }

		public NavigationType NavigationType { get; }
	}

	public class CancellableNavigationEventArgs : CancelEventArgs
	{
		public CancellableNavigationEventArgs(Uri uri, NavigationType navigationType)
		{
			Uri = uri;
			NavigationType = navigationType;
		}

		public Uri Uri { get; }

		public NavigationType NavigationType { get; }
	}
}
