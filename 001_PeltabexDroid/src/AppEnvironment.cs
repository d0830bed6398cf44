/*
 * Supplies the Android values behind the shared app environment: API host settings from the
 * package's manifest meta-data, device and OS details from Build, version numbers from
 * PackageInfo, folder paths, locale codes and the root page. Most members reach the system through
 * the MainActivity given to the constructor.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Peltabex.Droid.Extensions;
using Peltabex.Lib;
using Peltabex.Services;
using Xamarin.Forms;
using Environment = System.Environment;

namespace Peltabex.Droid
{
	public class AppEnvironment : AppEnvironmentBase
	{
		MainActivity MainActivity { get; set; }

		Android.App.Application Application => MainActivity?.Application;

		Android.Content.Intent Intent => MainActivity?.Intent;

		/// <summary>
		/// Expression-bodied, so each version or meta-data read asks the package manager again and
		/// nothing is cached; the MetaData flag is what makes AppInfo.MetaData filled for the API
		/// keys below.
		/// </summary>
		PackageInfo PackageInfo => MainActivity.Application.ApplicationContext.PackageManager.GetPackageInfo(Application.PackageName, PackageInfoFlags.MetaData);

		ApplicationInfo AppInfo => PackageInfo.ApplicationInfo;

		public AppEnvironment(MainActivity activity)
		{
			MainActivity = activity;
		}

		#region IAppEnvironment Members

		/// <summary>
		/// Each API value comes from a named manifest meta-data entry; Bundle.GetString returns
		/// null when that key is absent.
		/// </summary>
		public override string ApiGlobalSubdomain => AppInfo.MetaData.GetString("PeltabexApiSubdomain");

		public override string ApiHost => AppInfo.MetaData.GetString("PeltabexHost");

		public override string ApiUriScheme => AppInfo.MetaData.GetString("PeltabexApiScheme");

		public override string BaseUrl => "file:///android_asset/";

		public override string ClientId => Build.Serial;

		public override string DebugSessionToken => "";

		public override string Platform => Xamarin.Forms.Device.OS.ToString();

		public override string OsVersion => Build.VERSION.Release;

		public override string Device => Build.Manufacturer + " " + Build.Model;

		public override string BuildVersion => PackageInfo.VersionCode.ToString();

		public override string MarketingVersion => PackageInfo.VersionName;

		public override string DataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

		public override Uri AppStoreUri => new Uri("https://garverio.com/apps/android");

		public override string AppStoreName => "Play Store";

		public override string AppDataDirectory => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

		public override string CountryCode => Java.Util.Locale.Default.Country;

		public override string LanguageCode => Java.Util.Locale.Default.Language;
		#endregion

		public override IRootPage BuildRootPage()
		{
			return new RootNavigationPage(MainActivity, new RootPage());
		}

		public override Stream CountriesJSON()
		{
			// Opens the asset through Forms.Context rather than MainActivity; the caller owns the
			// returned stream and must dispose it.
			return Forms.Context.Assets.Open("countries.json");
		}
	}
}
