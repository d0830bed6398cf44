/*
 * Shows the web sign-up form with a loading indicator over it. When the form navigates to a
 * peltabex-scheme link carrying guest pass credentials, it cancels that navigation and creates a
 * session from them.
 */
using Peltabex.Api;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Session
{
	public class SignUpPage : PeltabexContentPage
	{
		View _loadingIndicator;
		WebView _webView;
		public SignUpPage()
		{
			Title = "Create a new account";
			BackgroundColor = Color.AliceBlue;
			var contentLayout = new AbsoluteLayout()
			{
				BackgroundColor = Color.AliceBlue,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			_webView = new WebView()
			{
				Source = $"https://signup.example/signup/mobile?client_id={App.Env.ClientId}" 
			};
			_webView.Navigating += async (sender, e) => 
			{
				if (e.NavigationEvent == WebNavigationEvent.NewPage)
				{
					var uri = new System.Uri(e.Url);
					// Ordinary web links, and peltabex links that fail to parse, load as usual.
					if (uri.Scheme != "peltabex") return;
					var signupCreds = GuestPassCredentials.ParseGuestPassUri(uri);
					if (signupCreds == null)
						return;
					Logger.Debug("New account created, create session");
					// Cancel is set before the await, because the handler returns to the WebView
					// at its first await.
					e.Cancel = true;
					await App.Session.CreateSessionForSignUp(signupCreds);
				}
			};
			_webView.Navigated += (sender, e) => 
			{
				// A failed load leaves the indicator showing.
				if (e.Result == WebNavigationResult.Success)
					_loadingIndicator.IsVisible = false;
			};

			contentLayout.Children.Add(_webView);
			AbsoluteLayout.SetLayoutFlags(_webView, AbsoluteLayoutFlags.SizeProportional);
			AbsoluteLayout.SetLayoutBounds(_webView, new Rectangle(0, 0, 1, 1));

			_loadingIndicator = LoadingIndicator.CenteredInView();
			// It is added after the web view, so it is drawn over it; both fill the layout through
			// the proportional bounds 0,0,1,1.
			contentLayout.Children.Add(_loadingIndicator);
			AbsoluteLayout.SetLayoutFlags(_loadingIndicator, AbsoluteLayoutFlags.SizeProportional);
			AbsoluteLayout.SetLayoutBounds(_loadingIndicator, new Rectangle(0, 0, 1, 1));

			Content = contentLayout;

		}

	}
}
