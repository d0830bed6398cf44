using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    /// <summary>
    /// An editor page.
    /// </summary>
    public class EditorPage : ModalContentPage
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get { return Editor.Text.TrimAndReduce(); } set { Editor.Text = value; } }

        /// <summary>
        /// Created on first access, so the constructor and the Text setter both get the same editor
        /// with its effects attached.
        /// </summary>
        EnhancedEditor _editor;
        public EnhancedEditor Editor {
            get {
                if (_editor == null) {
                    _editor = new EnhancedEditor {
                        Effects = { new EditorWithoutUnderlineEffect(), new HideKeyboardToolbarEffect() },
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                }

                return _editor;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Peltabex.UI.Forms.EditorPage"/> class.
        /// </summary>
        public EditorPage()
        {
            SaveButton = true;
            Content = Editor;
        }

        /// <summary>
        /// Focus is requested after the base runs, so the editor has input focus whenever the page
        /// is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Editor.Focus();
        }
    }
}
