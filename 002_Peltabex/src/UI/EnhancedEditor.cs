/*
 * An Editor with a one-way bindable PlaceholderText string that defaults to null; this class
 * stores the value but draws nothing with it.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public class EnhancedEditor : Editor
	{
		public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(String), typeof(EnhancedEditor), null, defaultBindingMode: BindingMode.OneWay);

        public String PlaceholderText {
            set { SetValue(PlaceholderTextProperty, value); }
            get { return (String)GetValue(PlaceholderTextProperty); }
        }

        public EnhancedEditor()
		{
		}
	}
}
