// Stand-in for android.text: spanned and spannable text (SpannableString, SpannableStringBuilder) that keep
// their spans, Html (FromHtml gives text with its links as URLSpans; ToHtml writes it back), TextPaint,
// TextUtils.TruncateAt, input types and span flags.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Text.Style;

namespace Android.Text
{
    public enum SpanTypes { ExclusiveExclusive = 33 }

    public enum InputTypes { ClassText = 1, TextVariationPostalAddress = 112 }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans(int queryStart, int queryEnd, Java.Lang.Class kind);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public abstract class SpannedText : Java.Lang.Object, ISpannable
    {
        protected readonly StringBuilder Text = new StringBuilder();
        readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        protected SpannedText(Java.Lang.ICharSequence source)
        {
            Text.Append(source?.ToString());
            if (source is SpannedText s) spans.AddRange(s.spans);
        }

        public int Length() => Text.Length;
        public override string ToString() => Text.ToString();

        // As on Android: a span is found when it touches the range, but not only at its edge.
        public Java.Lang.Object[] GetSpans(int queryStart, int queryEnd, Java.Lang.Class kind) => spans
            .Where(s => kind.Type.IsInstanceOfType(s.What) && s.Start <= queryEnd && s.End >= queryStart
                && (s.Start == s.End || queryStart == queryEnd || (s.Start != queryEnd && s.End != queryStart)))
            .Select(s => s.What).ToArray();

        public int GetSpanStart(Java.Lang.Object tag) => spans.FindIndex(s => s.What == tag) is int i && i >= 0 ? spans[i].Start : -1;
        public int GetSpanEnd(Java.Lang.Object tag) => spans.FindIndex(s => s.What == tag) is int i && i >= 0 ? spans[i].End : -1;
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => spans.FirstOrDefault(s => s.What == tag).Flags;

        /// <summary>
        /// Unlike Android, no range check is made here: a start or end outside the text, or an end
        /// before the start, is stored as given instead of throwing IndexOutOfBoundsException. A
        /// span that is set again moves to the end of the list.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            RemoveSpan(what);
            spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => s.What == what);
    }

    public class SpannableString : SpannedText
    {
        public SpannableString(Java.Lang.ICharSequence source) : base(source) { }
    }

    public class SpannableStringBuilder : SpannedText
    {
        public SpannableStringBuilder() : base(null) { }
        public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text) { }

        /// <summary>
        /// Only the characters are added: spans keep their indexes and never grow, whatever their
        /// flags. On Android, a span ending at the end with an inclusive end grows over appended
        /// text.
        /// </summary>
        public SpannableStringBuilder Append(string text)
        {
            Text.Append(text);
            return this;
        }
    }

    public class TextPaint : Java.Lang.Object
    {
        public bool UnderlineText { get; set; }
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            public static readonly TruncateAt Start = new TruncateAt();
            public static readonly TruncateAt Middle = new TruncateAt();
            public static readonly TruncateAt End = new TruncateAt();
        }
    }

    public static class Html
    {
        static readonly Regex Token = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>|<!--.*?-->|<![^>]*>|([^<]+)", RegexOptions.Singleline);
        static readonly Regex Href = new Regex(@"href\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase);

        // The text of the HTML, whitespace collapsed, <br> and blocks as line breaks, head/style/script left out,
        // and each <a href> a URLSpan.
        public static ISpanned FromHtml(string source)
        {
            // This is less than Android's FromHtml, which also turns b, i and similar tags into
            // StyleSpans and ends a paragraph with a blank line. Here only links become spans, and
            // a block tag gives at most one line break.
            var result = new SpannableStringBuilder();
            var links = new Stack<(int Start, string Href)>();
            var hidden = 0;
            foreach (Match m in Token.Matches(source ?? ""))
            {
                var tag = m.Groups[2].Value.ToLowerInvariant();
                var closing = m.Groups[1].Value == "/";
                if (m.Groups[4].Success)
                {
                    var text = Regex.Replace(m.Value, @"[ \t\r\n\f]+", " ");
                    if (text.StartsWith(" ") && (result.Length() == 0 || result.ToString().EndsWith(" ") || result.ToString().EndsWith("\n")))
                        text = text.Substring(1);
                    if (hidden == 0) result.Append(WebUtility.HtmlDecode(text));
                }
                else if (tag == "head" || tag == "style" || tag == "script" || tag == "title")
                    hidden += closing ? -1 : 1;
                else if (tag == "br")
                    result.Append("\n");
                else if (tag == "p" || tag == "div" || tag == "li" || tag == "tr" || (tag.Length == 2 && tag[0] == 'h' && char.IsDigit(tag[1])))
                {
                    if (result.Length() > 0 && !result.ToString().EndsWith("\n")) result.Append("\n");
                }
                else if (tag == "a" && !closing)
                    links.Push((result.Length(), Href.Match(m.Groups[3].Value) is Match h && h.Success ? WebUtility.HtmlDecode(h.Groups[1].Value) : null));
                else if (tag == "a" && links.Count > 0)
                {
                    var link = links.Pop();
                    if (link.Href != null) result.SetSpan(new URLSpan(link.Href), link.Start, result.Length(), SpanTypes.ExclusiveExclusive);
                }
            }
            return result;
        }

        public static string ToHtml(ISpanned text)
        {
            var s = text.ToString();
            // Only URLSpans are written back. Other spans, such as StyleSpan or
            // ForegroundColorSpan, are left out, where Android would write tags for them.
            var links = text.GetSpans(0, s.Length, Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>()
                .OrderBy(text.GetSpanStart).ToList();
            var html = new StringBuilder("<p dir=\"ltr\">");
            int pos = 0;
            foreach (var link in links)
            {
                int start = text.GetSpanStart(link), end = text.GetSpanEnd(link);
                if (start < pos) continue;
                html.Append(Escape(s.Substring(pos, start - pos)));
                html.Append("<a href=\"").Append(link.URL).Append("\">").Append(Escape(s.Substring(start, end - start))).Append("</a>");
                pos = end;
            }
            html.Append(Escape(s.Substring(pos)));
            return html.Append("</p>\n").ToString();
        }

        static string Escape(string s) => WebUtility.HtmlEncode(s).Replace("\n", "<br>\n");
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(Android.Views.View widget);
        /// <summary>
        /// Android also sets the link colour here; this stub only underlines.
        /// </summary>
        public virtual void UpdateDrawState(TextPaint ds) => ds.UnderlineText = true;
    }

    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }
        /// <summary>
        /// Here the URL is printed to the terminal. On Android, the click starts a view activity
        /// for the URL.
        /// </summary>
        public override void OnClick(Android.Views.View widget) => AndroidStandIn.Screen.Print("Browser opens " + URL);
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style) { Style = style; }
        public Android.Graphics.TypefaceStyle Style { get; }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Android.Graphics.Color color) { ForegroundColor = color; }
        public int ForegroundColor { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Util
{
    [System.Flags]
    public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, MapAddresses = 8, All = 15 }

    public static class Linkify
    {
        static readonly Regex WebUrl = new Regex(@"\b(?:https?://|www\.)[^\s<>""]*[^\s<>"".,;:!?)\]'}]", RegexOptions.IgnoreCase);
        static readonly Regex Email = new Regex(@"\b[\w.+-]+@[\w-]+(?:\.[\w-]+)+\b");

        // As on Android, the URLSpans already in the text are replaced by the links found.
        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            foreach (var old in text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(typeof(URLSpan)))) text.RemoveSpan(old);
            var s = text.ToString();
            var found = false;
            // Only web and email links are found. The PhoneNumbers and MapAddresses flags are
            // ignored, unlike on Android.
            if (mask.HasFlag(MatchOptions.WebUrls))
                foreach (Match m in WebUrl.Matches(s))
                {
                    var url = m.Value.Contains("://") ? m.Value : "http://" + m.Value;
                    text.SetSpan(new URLSpan(url), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                    found = true;
                }
            if (mask.HasFlag(MatchOptions.EmailAddresses))
                foreach (Match m in Email.Matches(s))
                {
                    text.SetSpan(new URLSpan("mailto:" + m.Value), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                    found = true;
                }
            return found;
        }
    }
}

namespace Android.Support.V4.Text.Util
{
    public static class LinkifyCompat
    {
        public static bool AddLinks(Android.Text.ISpannable text, int mask) => Android.Text.Util.Linkify.AddLinks(text, (Android.Text.Util.MatchOptions)mask);
    }
}
