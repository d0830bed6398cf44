/*
 * Code-behind that only loads this view's XAML-defined content.
 */
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public partial class LoadingButton : ContentView
    {
        public LoadingButton()
        {
            InitializeComponent();
        }
    }
}
