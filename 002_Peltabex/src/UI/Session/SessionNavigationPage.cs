/*
 * Builds the navigation stack for the signed-out flows through three factories: a plain welcome
 * page, a welcome page with the SMS challenge pushed on top, or a loading page that is followed by
 * a page once an async factory completes.
 */
using System;
using System.Threading.Tasks;
using Peltabex.Api;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Session
{
	public class SessionNavigationPage : PeltabexNavigationPage
	{
		private SessionNavigationPage(Page page) : base(page)
		{
			BarBackgroundColor = Color.FromHex("0F83E0");
		}

		public static SessionNavigationPage FromWelcomePage()
		{
			return new SessionNavigationPage(new WelcomePage());
		}

		public static SessionNavigationPage FromAuthenticationResponse(AuthResponse resp)
		{
			var np = new SessionNavigationPage(new WelcomePage());
			if (resp.Status == AuthResponseStatus.SuccessPendingChallenge)
			{
				var page = new SmsChallengePage((ITwoFactorCredentials)resp.Credentials, resp.PendingChallenge);
				// It is pushed without animation and not awaited, so the welcome page stays
				// underneath.
				np.PushAsync(page, false);
			}
			return np;
		}

		public static SessionNavigationPage FromLoadingPage(Func<Task<Page>> action)
		{

			var np = new SessionNavigationPage(new LoadingPage());
			// The navigation page is returned at once, and the factory runs later on the main
			// thread.
			DeviceExtensions.BeginInvokeOnMainThreadAsync(async () => {
				Page page = null;
				try
				{
					page = await action();
				}
				catch (Exception e)
				{
					Serilog.Log.Logger.TraceException(e);
				}
				// With no page returned, or an error, the flow falls back to the welcome page.
				if (page == null)
					page = new WelcomePage();
				// Hiding the back button keeps the user from returning to the loading page.
				NavigationPage.SetHasBackButton(page, false);
				await np.PushAsync(page, false);
			});
			return np;
		}
	}
}
