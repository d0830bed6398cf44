/*
 * Helpers that turn HTML into an editable span buffer, add links for plain-text URLs, and replace
 * each URL link span with a ClickableObjectHandler that reports the parsed System.Uri to a
 * callback. ClickableObjectHandler is a ClickableSpan that carries an object and an action, and it
 * passes that object to the action on a tap. HyperlinkLabelRenderer calls these helpers in the
 * order parse, auto-link, register, so that links found by auto-linking are rerouted as well.
 */
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Text.Util;
using Android.Views;
using System;
using Xamarin.Forms.Platform.Android;

namespace Peltabex.Droid.Lib
{
    public static class HtmlTools
    {
        public static ISpannable ParseHtml(string html)
        {
            ISpanned parsed = Android.Text.Html.FromHtml(html);
            // Html.FromHtml returns a read-only Spanned; copying it into a SpannableStringBuilder
            // lets the later steps add and remove spans.
            return new SpannableStringBuilder(parsed);
        }

        public static void AutoLink(ISpannable buffer, MatchOptions mask = MatchOptions.All)
        {
            // LinkifyCompat adds a URLSpan over each piece of text that matches one of the kinds
            // in the mask.
            Android.Support.V4.Text.Util.LinkifyCompat.AddLinks(buffer, (int)mask);
        }

        public static void RegisterLinkCallbacks(ISpannable buffer, Action<Uri> linkHandler = null)
        {
            var spans = buffer.GetSpans(0, buffer.Length() - 1, Java.Lang.Class.FromType(typeof(URLSpan)));
            foreach (var spanObj in spans)
            {
                if (!(spanObj is IClickableObjectHandler))
                {
                    // A relative or malformed URL gives no System.Uri, so its span is left as it is.
                    var span = spanObj as URLSpan;
                    if (span != null && Uri.TryCreate(span.URL, UriKind.Absolute, out var uri))
                    {
                        var start = buffer.GetSpanStart(spanObj);
                        var end = buffer.GetSpanEnd(spanObj);
                        var flags = buffer.GetSpanFlags(spanObj);
                        // The old span is removed and the handler is set over the same start, end
                        // and flags, so the link keeps its range and behaviour while clicks go to
                        // the handler.
                        buffer.RemoveSpan(spanObj);
                        var handler = ClickableObjectHandler<Uri>.Build(uri, linkHandler);
                        buffer.SetSpan(handler, start, end, flags);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Non-generic form with T fixed to object.
    /// </summary>
    public class ClickableObjectHandler : ClickableObjectHandler<object>
    {

    }

    public class ClickableObjectHandler<T> : ClickableSpan, IClickableObjectHandler
    {
        public T Object { get; set; }

        public Action<T> ClickHandler { get; set; }

        public bool Underline { get; set; }

        public Android.Graphics.Color LinkColor { get; set; } = Peltabex.UI.Colors.TextLink.ToAndroid();

        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            // The base call applies the link colour and underline; this line then replaces the
            // underline with the Underline property, which is false unless set, so spans from
            // Build draw without an underline.
            ds.UnderlineText = this.Underline;
        }

        public override void OnClick(View widget)
        {
            // A span built without a handler does nothing on click.
            ClickHandler?.Invoke(Object);
        }

        /// <summary>
        /// Only Object and ClickHandler are set; Underline stays false and LinkColor keeps its
        /// default.
        /// </summary>
        public static ClickableObjectHandler<T> Build(T obj, Action<T> handler)
        {
            return new ClickableObjectHandler<T>
            { Object = obj, ClickHandler = handler };
        }
    }
}
