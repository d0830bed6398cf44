/*
 * Renders an EnhancedWebView with a DynamicSizeWebView, loading either HTML or a URL from the
 * element's Source and reporting page events back through the element as an
 * IEnhancedWebViewController. On attach it creates the native view once, unregisters from the old
 * controller and registers with the new one, then applies autosizing and loads the source.
 * CurrentSource holds the source being loaded: the page client uses it to tag navigation start and
 * finish and clears it when a page finishes, and while it is set, URL loads proceed without asking
 * the controller. Native size changes reach the controller as width and content height.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.Text;
using Android.Text.Util;
using Android.Webkit;
using Android.Widget;
using Peltabex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Uri = System.Uri;
using WebView = Android.Webkit.WebView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Peltabex.UI.EnhancedWebView), typeof(Peltabex.Droid.Renderers.EnhancedWebViewRenderer))]

namespace Peltabex.Droid.Renderers
{
    public class EnhancedWebViewRenderer : ViewRenderer<EnhancedWebView, DynamicSizeWebView>, IEnhancedWebViewRenderer
    {
        public IEnhancedWebViewController Controller => Element;
        public EnhancedWebViewSource CurrentSource { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<EnhancedWebView> e)
        {
            base.OnElementChanged(e);
            
            var oldController = e.OldElement as IEnhancedWebViewController;
            if (oldController != null) {
                oldController.ClearRenderer();
            }

            var newController = e.NewElement as IEnhancedWebViewController;
            if (newController != null) {
                if (Control == null) {
                    // The native view, its client and its size handler are created only once; a
                    // later element reuses them.
                    var webView = new DynamicSizeWebView(Xamarin.Forms.Forms.Context);
                    webView.SetWebViewClient(new Client(this));
                    // Eval depends on JavaScript being enabled here.
                    webView.Settings.JavaScriptEnabled = true;
                    webView.SizeChanged += WebView_SizeChanged;
                    SetNativeControl(webView);
                }

                newController.SetRenderer(this);
                ConfigureAutoSize();
                LoadSource();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == EnhancedWebView.SourceProperty.PropertyName) {
                LoadSource();
            }
            else if (e.PropertyName == EnhancedWebView.AutosizeHeightProperty.PropertyName) {
                ConfigureAutoSize();
            }
            else {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void LoadSource()
        {
            // Skips loading when the source with the same Id is still loading; because
            // OnPageFinished clears CurrentSource, a source with an unchanged Id can load again
            // later.
            if (CurrentSource?.Id == Element?.Source?.Id) {
                return;
            }

            var htmlSource = Element.Source as HtmlSource;
            if (htmlSource != null) {
                var html = htmlSource.Html;
                // With AutoLinkEnabled, web addresses, e-mail addresses and phone numbers in the
                // body become links before loading.
                if (Element.AutoLinkEnabled) {
                    html = LinkifyHtml(htmlSource.Html);
                }

                // The base URI is what relative links and resources in the HTML resolve against.
                Control.LoadDataWithBaseURL(htmlSource.BaseUri.ToString(), html, "text/html", "UTF-8", null);
            }
            else {
                var uriSource = Element.Source as UriSource;
                if (uriSource != null) {
                    Control.LoadUrl(uriSource.Uri.ToString());
                }
                else {
                    // Any other source type is ignored, and CurrentSource keeps its previous
                    // value.
                    return;
                }
            }

            CurrentSource = Element.Source;
        }

        private void WebView_SizeChanged(object sender, EventArgs e)
        {
            // Pairs the measured width with the page's content height, so the element can size
            // itself to the content.
            Controller.ContentSizeChange(new Size(Control.MeasuredWidth, Control.ContentHeight));
        }

        private void ConfigureAutoSize()
        {
            Control.ObserveSizeChanges = Element.AutosizeHeight;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (Control != null) {
                // Unhooks the size handler when a native control is still referenced.
                Control.SizeChanged -= WebView_SizeChanged;
            }
        }

        public void Eval(string javascript)
        {
            // Does nothing when no native control exists; the script's result is discarded.
            Control?.EvaluateJavascript(javascript, null);
        }

        string LinkifyHtml(string html)
        {
            // The body starts after the body tag's ">" and ends at "</body>". For
            // "<html><body>Hi</body></html>", start is 12, end is 14 and the body is "Hi". Without a
            // body tag or its closing tag, the whole HTML is the body.
            var open = html.IndexOf("<body", StringComparison.InvariantCultureIgnoreCase);
            var start = open < 0 ? 0 : html.IndexOf('>', open) + 1;
            var end = html.IndexOf("</body>", start, StringComparison.InvariantCultureIgnoreCase);
            if (start == 0 || end < 0) {
                start = 0;
                end = html.Length;
            }

            var body = html.Substring(start, end - start);
            // The body is parsed into spans, linked, and turned back into HTML; only the body is
            // rewritten, and the text before and after it is kept as is.
            var spannable = new SpannableString(Html.FromHtml(body));
            Linkify.AddLinks(spannable, MatchOptions.All);
            return html.Substring(0, start) + Html.ToHtml(spannable) + html.Substring(end, html.Length - end);
        }

        class Client : WebViewClient
        {
            /// <summary>
            /// A weak reference lets the renderer be collected while the native web view still
            /// holds this client; events after that are ignored.
            /// </summary>
            readonly WeakReference<EnhancedWebViewRenderer> _renderer;
            public Client(EnhancedWebViewRenderer renderer) => _renderer = new WeakReference<EnhancedWebViewRenderer>(renderer);

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                if (_renderer.TryGetTarget(out var renderer)) {
                    renderer.Controller.OnNavigationStarted(renderer.CurrentSource);
                }
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                if (_renderer.TryGetTarget(out var renderer)) {
                    renderer.Controller.OnNavigationFinished(renderer.CurrentSource);
                    // Clearing here routes later link clicks to the controller and lets the same
                    // source load again.
                    renderer.CurrentSource = null;
                }
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                if (_renderer.TryGetTarget(out var renderer)) {
                    if (renderer.CurrentSource != null) {
                        //Load the source from initial load of control
                        return false;
                    }

                    // Returns the controller's decision: true stops the web view from loading the
                    // URL itself.
                    return renderer.Controller.HandleNavigation(new Uri(request.Url.ToString()), NavigationType.LinkActivated);
                }

                return false;
            }
        }
    }
}
