using System.Globalization;
using Xamarin.Forms;

namespace Peltabex.Api
{
	/// <summary>
	/// User agent.
	/// </summary>
	public class UserAgent
	{
		/// <summary>
		/// Generate the specified user agent for a given environment.
		/// </summary>
		public static string Generate (AppEnvironmentBase env)
		{
			// Example: PeltabexMobile/2.1 (iOS; Phone; 10.3; iPhone9,1; en-US) Build/345.
			return string.Format ("{0}/{1} ({2}; {3}; {4}; {5}; {6}) Build/{7}",
				"PeltabexMobile",
				env.MarketingVersion,
				env.Platform,
				Device.Idiom,
				env.OsVersion,
				env.Device,
				CultureInfo.CurrentCulture.Name,
				env.BuildVersion);
		}
	}
}
