/*
 * Multi-line text row with no label that wraps an EnhancedEditor and sizes its height to its
 * content. It counts as empty when its reduced text is null or empty.
 */
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public class FormEditorCell : FormViewCell<EnhancedEditor>
    {
        public override FormCellLabelStyle LabelStyle { get { return FormCellLabelStyle.None; } }

        public string Text {
            // The value is read through TrimAndReduce, so it may differ from what was set, and
            // IsEmpty is based on this reduced value.
            get { return FieldView.Text.TrimAndReduce(); }
            set { FieldView.Text = value; }
        }

        public Keyboard Keyboard {
            get { return FieldView.Keyboard; }
            set { FieldView.Keyboard = value; }
        }

        public override bool IsEmpty { get { return string.IsNullOrEmpty(Text); } }

        public FormEditorCell() : base()
        {
            ShowSelectionStyle = false;
            // The base constructor has already set a fixed device height, because LabelStyle is
            // None here. This line replaces it with the autosizing value.
            Height = AutosizingHeight;
        }

        protected override View BuildFieldView() =>
            new EnhancedEditor {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Effects = { new WithoutEntryBorderEffect() }
            };

        public override void Focus()
        {
            FieldView.Focus();
        }
    }
}
