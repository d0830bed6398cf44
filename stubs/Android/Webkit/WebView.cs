// Stand-in for android.webkit.WebView and WebViewClient: keeps what it loads (HTML or URL), reports each load
// as started and finished to its client on the main loop, and shows the screen the loaded page as text.
using System;
using System.Collections.Generic;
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

        public void LoadUrl(string url) => Load(url, "");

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
                ContentHeight = ScreenText.Split('\n').Length * 16;
                if (ContentHeight != old) PerformSizeChanged(MeasuredWidth, ContentHeight, MeasuredWidth, old);
                client?.OnPageFinished(this, url);
            });
        }

        public virtual string ScreenText =>
            page.Length > 0 ? Android.Text.Html.FromHtml(page).ToString().Trim() : Url ?? "";

        public virtual IReadOnlyList<KeyValuePair<string, Action>> ScreenLinks => Array.Empty<KeyValuePair<string, Action>>();
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }
}
