using System;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    /// <summary>
    /// Simple selector that assumes that the passed item is a DataTemplate and passes it through.
    /// If it isn't, it raises an exception (ArgumentException).
    /// </summary>
    public class PassthroughDataTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var force = item as DataTemplate;

            if (force != null)
            {
                return force;
            }

            // Any item that is not itself a DataTemplate ends up here, including null.
            throw new ArgumentException("Couldn't find a template for item");
        }
    }
}
