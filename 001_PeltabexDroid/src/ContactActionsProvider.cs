/*
 * Registers the actions offered for phone, email, address, URL and social profile fields of a
 * contact. Each handler logs, builds an Android Intent and passes it to StartActivity, which
 * launches it on the main thread and shows an error alert if launching throws. Init must store the
 * activity before any action runs, since PackageManager and StartActivity both dereference it. The
 * assembly attribute makes the class available through the Xamarin.Forms DependencyService.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Peltabex.Droid.Extensions;
using Peltabex.Lib;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using Peltabex.Data;
using Task = System.Threading.Tasks.Task;

[assembly: Xamarin.Forms.Dependency(typeof(Peltabex.Droid.ContactActionsProvider))]

namespace Peltabex.Droid
{
	public class ContactActionsProvider : Peltabex.Lib.ContactActionProvider
	{
		private ILogger Logger => Log.ForContext<ContactActionsProvider>();

		static Activity mainActivity;

		static Android.Content.PM.PackageManager PackageManager  { get => mainActivity.ApplicationContext.PackageManager; }

		public static void Init(Activity mainActivity)
		{
			ContactActionsProvider.mainActivity = mainActivity;
		}

		protected override void RegisterActions()
		{
			// Only the phone call registration passes an availability check, which requires the
			// device to report the telephony feature.
			RegisterAction<PhoneNumberField>("Phone Call", PerformPhoneCallAsync, CanPerformPhoneCall);
			RegisterAction<PhoneNumberField>("Message", PerformMessageAsync);
			RegisterAction<EmailField>("Email", PerformComposeEmailAsync);
			RegisterAction<AddressField>("Open in Maps", PerformOpenMapsToAddressAsync);
			RegisterAction<UrlField>("Open in Browser", PerformOpenUrlAsync);
			RegisterAction<TwitterField>("View Twitter Profile", PerformOpenTwitterProfileAsync);
			RegisterAction<LinkedInField>("View LinkedIn Profile", PerformOpenLinedInProfileAsync);
    	}

		private bool CanPerformPhoneCall(PhoneNumberField field)
		{
			return PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureTelephony);
		}

		private async Task PerformPhoneCallAsync(PhoneNumberField field)
		{
			Logger.Information("PerformPhoneCallAsync {Field}", field);
			var phoneNumberUri = Android.Net.Uri.Parse($"tel:{field.Value}");
			// ActionDial opens the dialer with the number filled in instead of placing the call,
			// so no call permission is needed.
			var activity = new Intent(Intent.ActionDial, phoneNumberUri);
			await StartActivity(activity);
		}

		private async Task PerformMessageAsync(PhoneNumberField field)
		{
			Logger.Information("PerformMessageAsync {Field}", field);
			var phoneNumberUri = Android.Net.Uri.Parse($"sms:{field.Value}");
			// ActionSendto with an sms: URI targets messaging apps only.
			var activity = new Intent(Intent.ActionSendto, phoneNumberUri);
			await StartActivity(activity);
		}

		private async Task PerformComposeEmailAsync(EmailField field)
		{
			Logger.Information("PerformComposeEmailAsync {Field}", field);
			var emailAddressUri = Android.Net.Uri.Parse($"mailto:{field.Value}");
			var activity = new Intent(Intent.ActionSendto, emailAddressUri);
			activity.PutExtra(Intent.ExtraEmail, new string[] { field.Value });
			// The blind copy adds the current user's address from the session, so the sent mail
			// also reaches that address.
			activity.PutExtra(Intent.ExtraBcc, new string[] { App.Session.CurrentUser.DropboxAddress });
			await StartActivity(activity);
		}

		private async Task PerformOpenMapsToAddressAsync(AddressField field)
		{
			Logger.Information("PerformOpenMapsToAddressAsync {Field}", field);
			var sb = new System.Text.StringBuilder();

			// Street is appended unconditionally, and each later part adds a comma only if text
			// precedes it. Example: an empty street, locality "Springfield" and region "IL" give
			// "Springfield,IL" with no leading comma.
			sb.Append(field.Value.Street);

			if (field.Value.HasLocality)
			{
				if (sb.Length > 0)
				{
					sb.Append(",");
				}
				sb.Append(field.Value.Locality);
			}

			if (field.Value.HasRegion)
			{
				if (sb.Length > 0)
				{
					sb.Append(",");
				}
				sb.Append(field.Value.Region);
			}

			if (field.Value.HasPostalCode)
			{
				if (sb.Length > 0)
				{
					sb.Append(",");
				}
				sb.Append(field.Value.PostalCode);
			}

			if (field.Value.HasCountry)
			{
				if (sb.Length > 0)
				{
					sb.Append(",");
				}
				sb.Append(field.Value.Country);
			}

			// geo:0,0 with a query makes the maps app search the text instead of using
			// coordinates. The text is encoded, so a "#" or "&" in it stays part of the query.
			var mapsUri = new System.Uri(string.Format("geo:0,0?q={0}", System.Uri.EscapeDataString(sb.ToString())));

			var activity = new Intent(Intent.ActionView, mapsUri.ToAndroidUri());
			await StartActivity(activity);
		}

		private Task PerformOpenUrlAsync(UrlField field)
		{
			Logger.Information("PerformOpenUrlAsync {Field}", field);
			// URLs go through the app's own navigation instead of an intent, so no activity is
			// started and a completed task is returned at once.
			App.Navigation.NavigateToUri(field.Value);
 			return Task.CompletedTask;
		}

		private async Task PerformOpenTwitterProfileAsync(TwitterField field)
		{
			Logger.Information("PerformOpenTwitterProfileAsync {Field}", field);

			Intent twitterIntent = null;

			try
			{
				// GetPackageInfo throws when the package is not installed, which sends control to
				// the catch and the web profile URL; only the app path sets NewTask.
				PackageManager.GetPackageInfo("com.twitter.android", 0);
				twitterIntent = new Intent(Intent.ActionView, ParseUri($"twitter://user?screen_name={field.Value}"));
				twitterIntent.AddFlags(ActivityFlags.NewTask);
			}
			catch (Exception)
			{
				Logger.Debug("Failed to find Twitter app, falling back to web");
				twitterIntent = new Intent(Intent.ActionView, ParseUri($"https://twitter.com/{field.Value}"));
			}
			await StartActivity(twitterIntent);
		}

 		private async Task PerformOpenLinedInProfileAsync(LinkedInField field)
		{
			Logger.Information("PerformOpenLinedInProfileAsync {Field}", field);
			// Always opens a web profile URL, handled by whichever app claims it.
			var profileUri = LinkedInHelpers.WebProfileUrl(field.Value);
			var linkedInIntent = new Intent(Intent.ActionView, profileUri.ToAndroidUri());
			await StartActivity(linkedInIntent);
		}

		private async Task StartActivity(Intent intent)
		{
			Logger.Debug("StartActivity {Activity}", intent);
			// Exceptions from launching, such as no app handling the intent, are logged and shown
			// as an alert instead of reaching the action's caller.
			await DeviceExtensions.BeginInvokeOnMainThreadAsync(async () =>
			{
				try
				{
					mainActivity.StartActivity(intent);
				}
				catch (Exception ex)
				{
					Logger.TraceException(ex);
					await Peltabex.App.DisplayErrorAlert("Could not Start Activity.");
				}
			});
		}

		private Android.Net.Uri ParseUri(string uri){
			return Android.Net.Uri.Parse(uri);
		}
	}
}
