// Stand-in for android.widget.TextView, EditText and Button: keep their text, spans, hint and styling, and
// show the screen their text and link spans (a span's click runs what a tap on it would run).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View, AndroidStandIn.IScreenContent
    {
        public TextView(Context context) : base(context) { }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        Java.Lang.ICharSequence textFormatted;
        Java.Lang.ICharSequence TextFormatted
        {
            get => textFormatted;
            set { textFormatted = value; AndroidStandIn.Screen.Invalidate(); }
        }

        public string Text
        {
            get => textFormatted?.ToString() ?? "";
            set => TextFormatted = new SpannableStringBuilder().Append(value ?? "");
        }

        /// <summary>
        /// The type is ignored, so the text is kept as given, unlike Android, which turns it into a
        /// Spannable or Editable copy for those types.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;

        string hint;
        public string Hint
        {
            get => hint;
            set { hint = value; AndroidStandIn.Screen.Invalidate(); }
        }

        public bool LinksClickable { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Typeface Typeface { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public InputTypes InputType { get; set; }
        public PaintFlags PaintFlags { get; set; }
        /// <summary>
        /// This stub always returns 0, unlike Android, which gives the line height in pixels from
        /// the font metrics.
        /// </summary>
        public int LineHeight => 0;
        public int MaxLines { get; private set; }
        public Color TextColor { get; private set; }
        public ColorStateList LinkTextColors { get; private set; }

        public void SetTypeface(Typeface typeface, TypefaceStyle style) => Typeface = typeface;
        public void SetTextColor(Color color) => TextColor = color;
        public void SetLinkTextColor(ColorStateList colors) => LinkTextColors = colors;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        /// <summary>
        /// False does nothing in this stub, unlike Android, which clears the one-line limit and
        /// lets MaxLines grow again.
        /// </summary>
        public void SetSingleLine(bool singleLine) { if (singleLine) MaxLines = 1; }

        public virtual string ScreenText => Text.Length == 0 && !string.IsNullOrEmpty(Hint) ? Hint : Text;

        public virtual IReadOnlyList<KeyValuePair<string, Action>> ScreenLinks
        {
            get
            {
                if (!(textFormatted is ISpanned spanned)) return Array.Empty<KeyValuePair<string, Action>>();
                var text = spanned.ToString();
                return spanned.GetSpans(0, text.Length, Java.Lang.Class.FromType(typeof(ClickableSpan))).Cast<ClickableSpan>()
                    .OrderBy(spanned.GetSpanStart)
                    .Select(span => new KeyValuePair<string, Action>(
                        text.Substring(spanned.GetSpanStart(span), spanned.GetSpanEnd(span) - spanned.GetSpanStart(span)),
                        () => span.OnClick(this)))
                    .ToList();
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Background = new Android.Graphics.Drawables.Drawable(); }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public int ImageResource { get; private set; }
        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    // Lays out a row view for each of its adapter's items when the adapter is set.
    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }

        BaseAdapter adapter;
        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Children.Clear();
                // Every row is built at once, and convertView is always null, unlike Android,
                // which creates only the rows on screen and reuses old rows.
                for (int i = 0; i < (adapter?.Count ?? 0); i++) Children.Add(adapter.GetView(i, null, this));
                AndroidStandIn.Screen.Invalidate();
            }
        }

        public int Count => adapter?.Count ?? 0;
        public int DividerHeight { get; set; }
        public Android.Graphics.Drawables.Drawable Selector { get; set; }
        public void SetFooterDividersEnabled(bool footerDividersEnabled) { }
    }
}
