/*
 * A small 24 by 24 image button that shows a delete icon, aligned to the end and vertically
 * centred, with a transparent background and a borderless effect.
 */
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public class DeleteButtonAccessory : Button
    {
        public DeleteButtonAccessory()
        {
            Image = "contact_editor_delete_field.png";
            WidthRequest = 24;
            HeightRequest = 24;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.End;
            BackgroundColor = Color.Transparent;
            Effects.Add(new BorderlessButtonEffect());
        }
    }
}
