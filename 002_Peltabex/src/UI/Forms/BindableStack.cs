/*
 * Rebuilds this wrapping layout's children from its binding context. On every context change all
 * existing children are dropped. If the context is a non-generic IList, each element is turned
 * into a view by the item template and bound to that element.
 */
using System.Collections;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    [ContentProperty("BindableStack")]
    public class BindableStack : WrapLayout
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            "ItemTemplate", typeof(DataTemplate), typeof(BindableStack), default(DataTemplate), BindingMode.OneWay);

        public DataTemplate ItemTemplate
        {
            get { return GetValue(ItemTemplateProperty) as DataTemplate; }
            set { SetValue(ItemTemplateProperty, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Clearing first means a context that is not a list leaves the stack empty rather than
            // showing stale items.
            Children.Clear();

            var list = BindingContext as IList;
            if (list == null)
            {
                return;
            }

            foreach (var item in list)
            {
                var child = ItemTemplate.CreateContent() as View;
                if (child != null)
                {
                    child.BindingContext = item;
                    Children.Add(child);
                }
            }
            this.InvalidateMeasure();
        }
    }
}
