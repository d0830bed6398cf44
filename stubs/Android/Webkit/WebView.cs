// Stand-in for android.webkit.WebView and WebViewClient: keeps what it loads (HTML or URL), reports each load
// as started and finished to its client on the main loop, and shows the screen the loaded page as text and its links.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Webkit
{
    public interface IValueCallback { }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : ViewGroup, AndroidStandIn.IScreenContent
    {
        public WebView(Context context) : base(context) { }

        WebViewClient client;
        string page = "";

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public int ContentHeight { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
            => Load(baseUrl, data ?? "");

        /// <summary>
        /// Nothing is fetched here and the page is left empty, unlike Android, which loads the
        /// content at the URL.
        /// </summary>
        public void LoadUrl(string url) => Load(url, "");

        /// <summary>
        /// This stub has an empty body: the script never runs and resultCallback is never called,
        /// unlike Android.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { }

        void Load(string url, string html)
        {
            Url = url;
            page = html;
            AndroidStandIn.Screen.Invalidate();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                client?.OnPageStarted(this, url, null);
                var old = ContentHeight;
                // This stub sets the height to 16 for each line of text, not the height of the
                // laid-out content that Android reports.
                ContentHeight = ScreenText.Split('\n').Length * 16;
                if (ContentHeight != old) PerformSizeChanged(MeasuredWidth, ContentHeight, MeasuredWidth, old);
                client?.OnPageFinished(this, url);
            });
        }

        public virtual string ScreenText =>
            page.Length > 0 ? Android.Text.Html.FromHtml(page).ToString().Trim() : Url ?? "";

        // Each link of the page; a tap asks the client first, as a phone's WebView does, and loads the URL unless it took it.
        public virtual IReadOnlyList<KeyValuePair<string, Action>> ScreenLinks
        {
            get
            {
                var text = Android.Text.Html.FromHtml(page);
                var s = text.ToString();
                return text.GetSpans(0, s.Length, Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan))).Cast<Android.Text.Style.URLSpan>()
                    .Select(l => new KeyValuePair<string, Action>(s.Substring(text.GetSpanStart(l), text.GetSpanEnd(l) - text.GetSpanStart(l)), () =>
                    {
                        if (client == null || !client.ShouldOverrideUrlLoading(this, new Request(Android.Net.Uri.Parse(l.URL)))) LoadUrl(l.URL);
                    })).ToList();
            }
        }

        sealed class Request : IWebResourceRequest { public Request(Android.Net.Uri url) { Url = url; } public Android.Net.Uri Url { get; } }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }
}
