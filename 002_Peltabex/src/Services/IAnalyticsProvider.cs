/*
 * Receives analytics events as a name plus optional string properties, which default to null.
 */
using System.Collections.Generic;

namespace Peltabex.Services
{
	/// <summary>
	/// Analytics provider.
	/// </summary>
	public interface IAnalyticsProvider
	{
		void TrackEvent(string name, IDictionary<string, string> properties = null);
	}
}
