/*
 * Read-only label row that shows a placeholder span in the placeholder color when its text is null
 * or empty. Because Text is a plain property, its setter raises the Text and IsEmpty change
 * notifications by hand.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public class FormReadOnlyTextCell : FormViewCell<Label>
    {
        /// <summary>
        /// Defaults to one space. This is the span text that is shown whenever Text is set to null
        /// or empty.
        /// </summary>
        public string PlaceholderText { get; set; } = " ";

        public string Text {
            get { return FieldView.Text; }
            set {
                // The placeholder is set through FormattedText, which keeps its own color, rather
                // than through Text.
                if (string.IsNullOrEmpty(value)) {
                    FieldView.FormattedText = new FormattedString {
                        Spans = {
                            new Span { Text = PlaceholderText, ForegroundColor = Colors.TextPlaceholderOnLight }
                        }
                    };
                } else {
                    FieldView.Text = value;
                }
                // Both notifications are raised on every set, including when the value is empty.
                OnPropertyChanged("Text");
                OnPropertyChanged("IsEmpty");
            }
        }

        public override bool IsEmpty { get { return string.IsNullOrEmpty(Text); } }

        protected override Xamarin.Forms.View BuildFieldView() =>
            new Label {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };
    }
}
