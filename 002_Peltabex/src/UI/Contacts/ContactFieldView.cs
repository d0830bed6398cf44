/*
 * Shows one contact field as a padded label whose text comes from the renderer that
 * FieldRendererFactory picks for the field. Taps anywhere on the view are reported to the supplied
 * callback along with the view itself and the field.
 */
using Peltabex.Data;
using Xamarin.Forms;

namespace Peltabex.UI.Contacts
{
    class ContactFieldView : ContentView
    {
        public IField Field { get; set; }

        Label _label;

        TapGestureRecognizer _tapRecognizer;

        public ContactFieldView(IField field, FieldSelectedCallback selectionCallback)
        {
            Field = field;
            var renderer = FieldRendererFactory.RendererForField(field);

            BackgroundColor = Colors.BackgroundLightColor;
            Padding = new Thickness(8);
            Content = _label = new Label
            {
                FormattedText = GenerateString(renderer),
                BackgroundColor = Colors.BackgroundLightColor
            };

            _tapRecognizer = new TapGestureRecognizer(); 
            // The recognizer is attached to this view rather than the label, so a tap in the
            // padding counts too; the callback always receives the field passed to the
            // constructor.
            _tapRecognizer.Tapped += (s, e) =>
            {
                selectionCallback.Invoke(this, field);
            };
            GestureRecognizers.Add(_tapRecognizer);
        }

        /// <summary>
        /// Builds at most three spans. A non-empty label is followed by a two-point "\n\n" span,
        /// which breaks the line and leaves only a small gap before the value. An empty label
        /// leaves just the value span, and if both are empty the result has no spans.
        /// </summary>
        static FormattedString GenerateString(IFieldRenderer renderer)
        {
            var formattedString = new FormattedString();

            var label = renderer.DisplayLabel;
            var value = renderer.DisplayValue;

            if (!string.IsNullOrEmpty(label))
            {
                formattedString.Spans.Add(new Span
                {
                    Text = label,
                    ForegroundColor = Colors.Primary,
                    FontSize = 13
                });
                formattedString.Spans.Add(new Span
                {
                    Text = $"\n\n",
                    FontSize = 2
                });
            }

            if (!string.IsNullOrEmpty(value))
            {
                formattedString.Spans.Add(new Span
                {
                    Text = value,
                    ForegroundColor = Colors.TextOnLight,
                    FontSize = 16
                });
            }

            return formattedString;
        }
    }
}
