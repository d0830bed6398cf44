using System;
using Android.Content;
using Android.Webkit;

namespace Peltabex.Droid.Renderers
{
    /// <summary>
    /// WebView that raises SizeChanged when its size changes while ObserveSizeChanges is set; the
    /// renderer then reads ContentHeight to size the element.
    /// </summary>
    public class DynamicSizeWebView : WebView
    {
        public DynamicSizeWebView(Context context) : base(context)
        {
        }

        public event EventHandler SizeChanged;

        public bool ObserveSizeChanges { get; set; }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (ObserveSizeChanges)
                SizeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
