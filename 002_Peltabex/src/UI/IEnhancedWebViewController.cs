using System;
using System.Linq;

using Peltabex;
using Peltabex.Services;
using Peltabex.Lib;
using Peltabex.UI;
using Xamarin.Forms;

namespace Peltabex.UI
{
	/// <summary>
	/// For internal consumption by <see cref="EnhancedWebView"/> and the associate
	/// renderer. This class is separated from the view to allow overriding the
	/// behavior of the view.
	/// </summary>
	public interface IEnhancedWebViewController
	{
		void ClearRenderer();
		void SetRenderer (IEnhancedWebViewRenderer renderer);

		void ContentSizeChange (Size size);

		/// <summary>
		/// The return value tells the renderer whether to let the navigation go ahead.
		/// </summary>
		bool HandleNavigation (Uri uri, NavigationType type);
		void OnNavigationStarted (EnhancedWebViewSource source);
		void OnNavigationFinished (EnhancedWebViewSource source);
		void OnNavigationFailed (EnhancedWebViewSource source, Exception ex);
		void OnNavigationCancelled (EnhancedWebViewSource source);
	}
}
