/*
 * Shows an EnhancedEditor's PlaceholderText as the hint of the native Android edit control,
 * setting it when the element is attached and again whenever that property changes.
 */
using System.ComponentModel;
using Peltabex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditorRenderer = Xamarin.Forms.Platform.Android.EditorRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Peltabex.UI.EnhancedEditor), typeof(Peltabex.Droid.Renderers.EnhancedEditorRenderer))]

namespace Peltabex.Droid.Renderers
{
    public class EnhancedEditorRenderer : EditorRenderer
    {
        private EnhancedEditor EnhancedEditorElement => Element as EnhancedEditor;

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // The hint is set only when the base call has produced a native control.
            if (Control != null) {
                Control.Hint = EnhancedEditorElement.PlaceholderText;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Placeholder changes are handled here alone and not passed to the base renderer;
            // every other property goes to the base.
            if (e.PropertyName == EnhancedEditor.PlaceholderTextProperty.PropertyName) {
                Control.Hint = EnhancedEditorElement.PlaceholderText;
            }
            else {
                base.OnElementPropertyChanged(sender, e);
            }
        }
    }
}
