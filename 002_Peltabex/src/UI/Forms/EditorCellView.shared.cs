using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    /// <summary>
    /// Editor cell.
    /// </summary>
    public class EditorCellView : ViewCell
    {
        /// <summary>
        /// Gets the editor.
        /// </summary>
        /// <value>The editor.</value>
        public Editor Editor { get; private set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get { return Editor.Text; } set { Editor.Text = value; } }

        /// <summary>
        /// Editor is created here and never replaced, so Text can forward to it without a null
        /// check.
        /// </summary>
        public EditorCellView()
        {
            Editor = new Editor { VerticalOptions = LayoutOptions.FillAndExpand };
            // The editor alone is the cell's view; there is no label.
            View = Editor;
        }
    }
}
