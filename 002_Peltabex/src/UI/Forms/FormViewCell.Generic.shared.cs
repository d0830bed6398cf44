/*
 * Typed base for form cells whose field is a TFieldView. By default the field is created with that
 * type's parameterless constructor.
 */
using System;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public abstract class FormViewCell<TFieldView> : FormViewCell where TFieldView : View
    {
        /// <summary>
        /// Returns null if an overriding BuildFieldView produced a view of another type.
        /// </summary>
        public new TFieldView FieldView => base.FieldView as TFieldView;

        protected override View BuildFieldView() => Activator.CreateInstance<TFieldView>();

        protected FormViewCell() : base()
        {
        }
    }
}
