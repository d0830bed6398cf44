/*
 * Renders HyperlinkLabel as a native TextView whose text is built from either StructuredText or
 * HTML, with tappable links reported back to the element. StructuredText spans become bold, muted
 * or clickable ranges; HTML is parsed, optionally auto-linked, and its URL links are routed to
 * OnUriSelected. OnElementChanged sets up the view and runs every update, ending with the text.
 * OnElementPropertyChanged reruns only the updates a changed property affects, and since the spans
 * hold colours and font choices, most of those branches rebuild the text too.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Widget;
using Peltabex.UI;
using Peltabex.UI.Forms;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Peltabex.UI.HyperlinkLabel), typeof(Peltabex.Droid.Renderers.HyperlinkLabelRenderer))]

namespace Peltabex.Droid.Renderers
{
    public class HyperlinkLabelRenderer : ViewRenderer<HyperlinkLabel, TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<HyperlinkLabel> e)
        {
            if (e.NewElement != null)
            {
                // The TextView is created once and reused on later element changes. LinksClickable
                // and LinkMovementMethod let taps reach the ClickableSpans.
                if (this.Control == null)
                {
                    SetNativeControl(new TextView(Context)
                    {
                        LinksClickable = true,
                        MovementMethod = LinkMovementMethod.Instance,
                    });
                }

                // The text is loaded after fonts, lines and colours are set; UpdateAutoLink also
                // reloads it.
                UpdateFont();
                UpdateLines();
                UpdateLineBreakMode();
                UpdateAutoLink();
                UpdateTextColors();
                UpdateText();
            }

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only properties not listed in this chain go to the base renderer.
            if (e.PropertyName == HyperlinkLabel.StructuredTextProperty.PropertyName)
            {
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.HtmlTextProperty.PropertyName)
            {
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.TextColorProperty.PropertyName)
            {
                UpdateTextColors();
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.LinkTextColorProperty.PropertyName)
            {
                UpdateTextColors();
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.MutedTextColorProperty.PropertyName)
            {
                // The muted colour and the link font attributes exist only inside the spans, so a
                // text rebuild is the only way to apply them.
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.FontSizeProperty.PropertyName)
            {
                UpdateFont();
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.FontFamilyProperty.PropertyName)
            {
                UpdateFont();
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.FontAttributesProperty.PropertyName)
            {
                UpdateFont();
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.LinkFontAttributesProperty.PropertyName)
            {
                UpdateText();
            }
            else if (e.PropertyName == HyperlinkLabel.LinesProperty.PropertyName)
            {
                UpdateLines();
            }
            else if (e.PropertyName == HyperlinkLabel.LineBreakModeProperty.PropertyName)
            {
                UpdateLineBreakMode();
            }
            else if (e.PropertyName == HyperlinkLabel.AutoLinkProperty.PropertyName)
            {
                UpdateAutoLink();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// StructuredText takes precedence over HtmlText; with neither, or with an empty HTML
        /// string, the view is cleared.
        /// </summary>
        private void UpdateText()
        {
            var structuredText = Element.StructuredText;
            if (structuredText != null)
            {
                LoadStructuredText(structuredText);
            }
            else
            {
                var html = Element.HtmlText;
                if (!string.IsNullOrEmpty(html))
                {
                    LoadHtmlText(html);
                }
                else
                {
                    Control.Text = string.Empty;
                }
            }
        }

        private void LoadHtmlText(string html)
        {
            var markup = Lib.HtmlTools.ParseHtml(html);
            // Auto-linking runs after the HTML is parsed, so plain URLs in the text become links
            // too; all of them, and the HTML's own links, are sent to OnUriSelected.
            if (Element.AutoLink)
            {
                Lib.HtmlTools.AutoLink(markup);
            }
            Lib.HtmlTools.RegisterLinkCallbacks(markup, OnUriSelected);
            Control.SetText(markup, TextView.BufferType.Spannable);
        }

        private void LoadStructuredText(StructuredText structuredText)
        {
            var markup = new SpannableStringBuilder();
            foreach (var span in structuredText.Spans)
            {
                var isBold = span.IsBold;
                // start and end are taken before Append, so each span covers exactly its own text;
                // for example, spans "Hi " and "Bob" give the second one the range 3 to 6.
                var start = markup.Length();
                var end = start + span.Text.Length;

                markup.Append(span.Text);

                // A link becomes clickable only when App.Navigation can navigate to its object;
                // otherwise it shows as plain, bold or muted text.
                if (span.IsLink && App.Navigation.CanNavigateTo(span.LinkedObject))
                {
                    // Bold for this render only; the shared span object is left as it is.
                    if (Element.LinkFontAttributes.HasFlag(FontAttributes.Bold))
                        isBold = true;
                    // ExclusiveExclusive keeps each span from growing over text added at its
                    // edges.
                    markup.SetSpan(Lib.ClickableObjectHandler<object>.Build(span.LinkedObject, OnObjectSelected), start, end, SpanTypes.ExclusiveExclusive);
                }
                // Bold and muted exclude each other: a bold span never gets the muted colour.
                if (isBold)
                {
                    markup.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), start, end, SpanTypes.ExclusiveExclusive);
                }
                else if (span.IsMuted)
                {
                    markup.SetSpan(new ForegroundColorSpan(Element.MutedTextColor.ToAndroid()), start, end, SpanTypes.ExclusiveExclusive);
                }
            }
            // Auto-linking runs after the structured spans exist; only the new URL spans are
            // rerouted, and the object links keep their handlers.
            if (Element.AutoLink)
            {
                Lib.HtmlTools.AutoLink(markup);
                Lib.HtmlTools.RegisterLinkCallbacks(markup, OnUriSelected);
            }
            Control.SetText(markup, TextView.BufferType.Spannable);
        }

        private void UpdateFont()
        {
            Control.SetTypeface(Element.Font.ToTypeface(), Android.Graphics.TypefaceStyle.Normal);
        }

        private void UpdateTextColors()
        {
            // The plain text colour; the link colours are set next as a state list.
            Control.SetTextColor(Element.TextColor.ToAndroid());
            // Android picks the first matching state, so StatePressed comes first and a pressed link
            // shows the active colour.
            int[][] states = new int[][]
                {
                    new int[]{Android.Resource.Attribute.StatePressed},
                    new int[]{Android.Resource.Attribute.StateEnabled}
                };
            int[] colors = new int[]
                {
                    Element.ActiveLinkTextColor.ToAndroid(),
                    Element.LinkTextColor.ToAndroid()
                };
            Control.SetLinkTextColor(new Android.Content.Res.ColorStateList(states, colors));
        }

        private void UpdateLines()
        {
            // Zero or less means no limit, given as 99999 lines; 1 turns on single-line mode; a
            // value above 1 sets that many lines and turns single-line mode off.
            if (Element.Lines <= 0)
            {
                Control.SetMaxLines(99999);
                Control.SetSingleLine(false);
            }
            else if (Element.Lines == 1)
            {
                Control.SetMaxLines(1);
                Control.SetSingleLine(true);
            }
            else if (Element.Lines > 1)
            {
                Control.SetMaxLines(Element.Lines);
                Control.SetSingleLine(false);
            }
        }

        private void UpdateAutoLink()
        {
            // AutoLink only matters when the spans are built, so changing it rebuilds the text.
            UpdateText();
        }

        private void UpdateLineBreakMode()
        {
            // The three wrap modes clear any ellipsis, and the truncation modes map to a start,
            // end or middle ellipsis; a value not listed leaves Ellipsize unchanged.
            switch (Element.LineBreakMode)
            {
                case LineBreakMode.NoWrap:
                    Control.Ellipsize = null;
                    break;
                case LineBreakMode.WordWrap:
                    Control.Ellipsize = null;
                    break;
                case LineBreakMode.CharacterWrap:
                    Control.Ellipsize = null;
                    break;
                case LineBreakMode.HeadTruncation:
                    Control.Ellipsize = Android.Text.TextUtils.TruncateAt.Start;
                    break;
                case LineBreakMode.TailTruncation:
                    Control.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                    break;
                case LineBreakMode.MiddleTruncation:
                    Control.Ellipsize = Android.Text.TextUtils.TruncateAt.Middle;
                    break;
            }
        }

        /// <summary>
        /// Taps on StructuredText links pass the linked object to the element.
        /// </summary>
        void OnObjectSelected(object obj)
        {
            Element.OnLinkedObjectSelected(obj);
        }

        /// <summary>
        /// Taps on HTML links and auto-detected links pass the parsed absolute Uri to the element.
        /// </summary>
        void OnUriSelected(Uri uri)
        {
            Element.OnLinkedUriSelected(uri);
        }
    }
}
