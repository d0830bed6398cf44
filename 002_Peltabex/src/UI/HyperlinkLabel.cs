/*
 * Defines a text view whose content comes from either an HTML string or a StructuredText value,
 * never both, with fonts, colors, line limits and link-selection hooks held as bindable
 * properties. Setting either text source to a non-null value clears the other and requests a new
 * measure. Three fonts (base, bold and link) are built together from the family, size and
 * attribute properties, and stay cached until one of those changes. Link selection is reported
 * through OnLinkedObjectSelected and OnLinkedUriSelected, which each run the bound command first
 * and then raise the matching event.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Peltabex.UI
{
    public class HyperlinkLabel : View
    {
        /// <summary>
        /// Cached fonts built together in UpdateFontCache; read them only through Font, BoldFont
        /// and LinkFont so the stale flag is honoured.
        /// </summary>
        private Font _defaultFont;
        private Font _boldFont;
        private Font _linkFont;
        /// <summary>
        /// Starts true so the first read of any font property builds the cache;
        /// OnFontPropertyChanged sets it again whenever the family, size or either attribute
        /// property changes.
        /// </summary>
        private bool _fontCacheStale = true;

        #region bindable properties and CLR property wrappers
        /// <summary>
        /// Setting a non-null value clears HtmlText through OnStructuredTextPropertyChanged.
        /// </summary>
        public StructuredText StructuredText
        {
            get
            {
                return (StructuredText)GetValue(StructuredTextProperty);
            }
            set
            {
                SetValue(StructuredTextProperty, value);
            }
        }

        /// <summary>
        /// Setting a non-null value clears StructuredText through OnHtmlTextPropertyChanged.
        /// </summary>
        public string HtmlText
        {
            get
            {
                return GetValue(HtmlTextProperty) as string;
            }
            set
            {
                SetValue(HtmlTextProperty, value);
            }
        }

        public string FontFamily
        {
            get
            {
                return (string)GetValue(FontFamilyProperty);
            }
            set
            {
                SetValue(FontFamilyProperty, value);
            }
        }

        /// <summary>
        /// The converter lets markup give a named size as well as a number.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        /// <summary>
        /// Attributes of the base font only; the bold and link fonts are built with their own
        /// attributes in place of these.
        /// </summary>
        public FontAttributes FontAttributes
        {
            get
            {
                return (FontAttributes)GetValue(FontAttributesProperty);
            }
            set
            {
                SetValue(FontAttributesProperty, value);
            }
        }

        /// <summary>
        /// Attributes given to the link font; the registration defaults them to bold.
        /// </summary>
        public FontAttributes LinkFontAttributes
        {
            get
            {
                return (FontAttributes)GetValue(LinkFontAttributesProperty);
            }
            set
            {
                SetValue(LinkFontAttributesProperty, value);
            }
        }

        /// <summary>
        /// The color properties have no change callback, so changing one neither invalidates
        /// measure nor marks the font cache stale.
        /// </summary>
        public Color TextColor
        {
            get
            {               
                return (Color)GetValue (TextColorProperty);
            }
            set
            {
                SetValue (TextColorProperty, value);
            }
        }

        public Color LinkTextColor
        {
            get
            {               
                return (Color)GetValue (LinkTextColorProperty);
            }
            set
            {
                SetValue (LinkTextColorProperty, value);
            }
        }

        public Color ActiveLinkTextColor
        {
            get
            {               
                return (Color)GetValue (ActiveLinkTextColorProperty);
            }
            set
            {
                SetValue (ActiveLinkTextColorProperty, value);
            }
        }

        public Color MutedTextColor
        {
            get
            {               
                return (Color)GetValue (MutedTextColorProperty);
            }
            set
            {
                SetValue (MutedTextColorProperty, value);
            }
        }

        /// <summary>
        /// Line limit, 0 by default; changing it or LineBreakMode asks the layout to measure again.
        /// </summary>
        public int Lines
        {
            get
            {
                return (int)GetValue (LinesProperty);
            }
            set
            {
                SetValue (LinesProperty, value);
            }
        }

        public LineBreakMode LineBreakMode
        {
            get
            {
                return (LineBreakMode)GetValue (LineBreakModeProperty);
            }
            set
            {
                SetValue (LineBreakModeProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false and has no change callback here.
        /// </summary>
        public bool AutoLink
        {
            get
            {
                return (bool)GetValue (AutoLinkProperty);
            }
            set
            {
                SetValue (AutoLinkProperty, value);
            }
        }

        /// <summary>
        /// Executed before the LinkedUriSelected event is raised; may be left null.
        /// </summary>
        public ICommand LinkedUriSelectedCommand
        {
            get
            {
                return (ICommand)GetValue (LinkedUriSelectedCommandProperty);
            }
            set
            {
                SetValue (LinkedUriSelectedCommandProperty, value);
            }
        }

        public ICommand LinkedObjectSelectedCommand
        {
            get
            {
                return (ICommand)GetValue (LinkedObjectSelectedCommandProperty);
            }
            set
            {
                SetValue (LinkedObjectSelectedCommandProperty, value);
            }
        }

        /// <summary>
        /// Rebuilds all three cached fonts from the current property values. A null or empty family
        /// selects the system font at FontSize; otherwise the named family is used. The bold and
        /// link fonts take the base font's family and size with Bold or LinkFontAttributes in place
        /// of the base attributes. Example: empty family, size 14 and FontAttributes Italic give a
        /// 14-point italic system base font, a 14-point bold font and, with the default
        /// LinkFontAttributes, a 14-point bold link font.
        /// </summary>
        void UpdateFontCache ()
        {
            if (string.IsNullOrEmpty (FontFamily)) {
                _defaultFont = Font.SystemFontOfSize (
                    FontSize).WithAttributes (FontAttributes);
            } else {
                _defaultFont = Font.OfSize (
                    FontFamily, FontSize).WithAttributes (FontAttributes);
            }
            _boldFont = _defaultFont.WithAttributes (FontAttributes.Bold);
            _linkFont = _defaultFont.WithAttributes (LinkFontAttributes);
            // Cleared only after all three fonts are assigned, so a later read never sees a
            // half-built cache.
            _fontCacheStale = false;
        }

        /// <summary>
        /// Each getter rebuilds the cache first if a font property changed since the last build, so
        /// all three fonts always come from the same property values.
        /// </summary>
        public Font Font {
            get {
                if (_fontCacheStale) {
                    UpdateFontCache ();
                }
                return _defaultFont;
            }
        }

        public Font BoldFont {
            get {
                if (_fontCacheStale) {
                    UpdateFontCache ();
                }
                return _boldFont;
            }
        }

        public Font LinkFont {
            get {
                if (_fontCacheStale) {
                    UpdateFontCache ();
                }
                return _linkFont;
            }
        }

        /// <summary>
        /// Font properties share OnFontPropertyChanged, while Lines and LineBreakMode share
        /// OnInvalidateMeasurePropertyChanged. The colors, AutoLink and the commands have no
        /// callback.
        /// </summary>
        public static readonly BindableProperty StructuredTextProperty =
            BindableProperty.Create ("StructuredText", typeof(StructuredText), typeof(HyperlinkLabel), propertyChanged: OnStructuredTextPropertyChanged);
        
        public static readonly BindableProperty HtmlTextProperty =
            BindableProperty.Create ("HtmlText", typeof(string), typeof(HyperlinkLabel), propertyChanged: OnHtmlTextPropertyChanged);

        /// <summary>
        /// The default family comes from Font.Default; if that is null or empty, UpdateFontCache
        /// falls back to the system font.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create ("FontFamily", typeof(string), typeof(HyperlinkLabel), defaultValueCreator: bindable => Font.Default.FontFamily, propertyChanged: OnFontPropertyChanged);

        /// <summary>
        /// The default value creator supplies the platform's default named size for this element.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create ("FontSize", typeof(double), typeof(HyperlinkLabel), -1.0, defaultValueCreator: bindable => Device.GetNamedSize (NamedSize.Default, (Element)bindable), propertyChanged: OnFontPropertyChanged);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create ("FontAttributes", typeof(FontAttributes), typeof(HyperlinkLabel), FontAttributes.None, propertyChanged: OnFontPropertyChanged);

        public static readonly BindableProperty LinkFontAttributesProperty =
            BindableProperty.Create ("LinkFontAttributes", typeof(FontAttributes), typeof(HyperlinkLabel), FontAttributes.Bold, propertyChanged: OnFontPropertyChanged);
        
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create ("TextColor", typeof(Color), typeof(HyperlinkLabel), Colors.TextOnLight);

        public static readonly BindableProperty LinkTextColorProperty =
            BindableProperty.Create ("LinkTextColor", typeof(Color), typeof(HyperlinkLabel), Colors.TextLink);

        public static readonly BindableProperty ActiveLinkTextColorProperty =
            BindableProperty.Create ("ActiveLinkTextColor", typeof(Color), typeof(HyperlinkLabel), Colors.Accent);

        public static readonly BindableProperty MutedTextColorProperty =
            BindableProperty.Create ("MutedTextColor", typeof(Color), typeof(HyperlinkLabel), Colors.TextSecondaryOnLight);

        public static readonly BindableProperty LinesProperty =
            BindableProperty.Create ("Lines", typeof(int), typeof(HyperlinkLabel), 0, propertyChanged: OnInvalidateMeasurePropertyChanged);

        public static readonly BindableProperty LineBreakModeProperty =
            BindableProperty.Create ("LineBreakMode", typeof(LineBreakMode), typeof(HyperlinkLabel), LineBreakMode.WordWrap, propertyChanged: OnInvalidateMeasurePropertyChanged);

        public static readonly BindableProperty AutoLinkProperty =
            BindableProperty.Create ("AutoLink", typeof(bool), typeof(HyperlinkLabel), false);

        public static readonly BindableProperty LinkedUriSelectedCommandProperty =
            BindableProperty.Create ("LinkedUriSelectedCommand", typeof(ICommand), typeof(HyperlinkLabel));

        public static readonly BindableProperty LinkedObjectSelectedCommandProperty =
            BindableProperty.Create ("LinkedObjectSelectedCommand", typeof(ICommand), typeof(HyperlinkLabel));

        /// <summary>
        /// A new value clears the other text source; the clearing re-enters the other handler with
        /// null, which clears nothing, so the new text stays. This keeps the two sources exclusive.
        /// </summary>
        static void OnHtmlTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
                bindable.ClearValue(HyperlinkLabel.StructuredTextProperty);
            ((HyperlinkLabel)bindable).InvalidateMeasure();
        }

        /// <summary>
        /// Mirror of OnHtmlTextPropertyChanged: a non-null StructuredText clears HtmlText, and
        /// setting null leaves HtmlText as it is.
        /// </summary>
        static void OnStructuredTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
                bindable.ClearValue(HyperlinkLabel.HtmlTextProperty);
            ((HyperlinkLabel)bindable).InvalidateMeasure();
        }

        /// <summary>
        /// Shared by Lines and LineBreakMode, which change only the measured size; the fonts stay
        /// cached.
        /// </summary>
        static void OnInvalidateMeasurePropertyChanged (BindableObject bindable, object oldValue, object newValue)
        {
            ((HyperlinkLabel)bindable).InvalidateMeasure ();
        }

        /// <summary>
        /// Marks the font cache stale; the fonts are rebuilt the next time one is read, and the
        /// layout is asked to measure again, as the text's size changes with its font.
        /// </summary>
        static void OnFontPropertyChanged (BindableObject bindable, object oldValue, object newValue)
        {
            ((HyperlinkLabel)bindable)._fontCacheStale = true;
            ((HyperlinkLabel)bindable).InvalidateMeasure ();
        }
        #endregion

        #region events
        public event EventHandler<LinkedObjectSelectedEventArgs> LinkedObjectSelected;
        public event EventHandler<LinkedUriSelectedEventArgs> LinkedUriSelected;

        /// <summary>
        /// Runs LinkedObjectSelectedCommand with the object, then raises LinkedObjectSelected with
        /// the same object; either one is skipped when unset. It is hidden from editor browsing but
        /// stays public.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnLinkedObjectSelected(object obj)
        {
            if(LinkedObjectSelectedCommand != null)
            {
                LinkedObjectSelectedCommand.Execute(obj);
            }
            if(LinkedObjectSelected != null)
            {
                LinkedObjectSelected(this, new LinkedObjectSelectedEventArgs(obj));
            }
        }

        /// <summary>
        /// Same order as OnLinkedObjectSelected: the command runs first, then the event is raised,
        /// each only if set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnLinkedUriSelected(Uri uri)
        {
            if(LinkedUriSelectedCommand != null)
            {
                LinkedUriSelectedCommand.Execute(uri);
            }
            if(LinkedUriSelected != null)
            {
                LinkedUriSelected(this, new LinkedUriSelectedEventArgs(uri));
            }
        }
        #endregion
    }
}
