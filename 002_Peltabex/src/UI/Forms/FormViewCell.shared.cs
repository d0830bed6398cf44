/*
 * Base for form rows laid out as a grid that holds an optional label, the field view and an
 * optional accessory. The label, field and accessory are each built lazily through overridable
 * Build methods. The grid is assembled once, the first time the cell gets a parent. Subclasses
 * pick the layout through LabelStyle and AccessoryStyle, report their state through IsEmpty, and
 * override Focus so that tapping the row focuses the field before the usual tap handling.
 */
using System;
using System.Windows.Input;
using Peltabex.Lib;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    public abstract class FormViewCell : PeltabexViewCell
    {
        public virtual FormCellAccessoryStyle AccessoryStyle => FormCellAccessoryStyle.None;
        public virtual FormCellLabelStyle LabelStyle { get; } = FormCellLabelStyle.Horizontal;

        public const double DefaultHorizontalHeight = 40;
        public const double DefaultVerticalHeight = 52;
        public const double AutosizingHeight = -1;

        public FormViewCell() : base()
        {
            // LabelStyle is virtual and is read here, before subclass constructors run. Overrides
            // must therefore not depend on subclass fields.
            if (LabelStyle == FormCellLabelStyle.Vertical) {
                Height = AutosizingHeight;
            } else {
                // Fixed row height chosen per device through DeviceUtil.OnDevice; a subclass
                // constructor can replace it, as FormEditorCell does.
                Height = DeviceUtil.OnDevice(42, 52);
            }
		}

        private Label _fieldLabel;
        /// <summary>
        /// When LabelStyle is None the label is never built, so LabelText reads null and any value
        /// written to it is dropped.
        /// </summary>
        public string LabelText { get { return FieldLabel?.Text; } set { if (FieldLabel != null) FieldLabel.Text = value; } }
        public Label FieldLabel {
            get {
                if (LabelStyle != FormCellLabelStyle.None && _fieldLabel == null) {
                    _fieldLabel = BuildLabelView();
                }
                return _fieldLabel;
            }
        }

        private View _fieldView;
        public View FieldView {
            get {
                // BuildFieldView runs on first access only, so the same field instance is reused
                // from then on.
                if (_fieldView == null) {
                    _fieldView = BuildFieldView();
                }
                return _fieldView;
            }
        }

        private View _accessoryView;
        public View AccessoryView {
            get {
                // BuildAccessoryView runs only once, so a later change to AccessoryCommand does
                // not reach the accessory once it has been built.
                if (AccessoryStyle != FormCellAccessoryStyle.None && _accessoryView == null) {
                    _accessoryView = BuildAccessoryView();
                }
                return _accessoryView;
            }
        }

        public virtual bool IsEmpty { get { return false; } }

        public ICommand AccessoryCommand { get; set; }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // The grid is built only the first time a parent is set. Later re-parenting keeps the
            // existing view, so later style changes are not applied.
            if (View == null) {
                BuildView();
            }
        }

        protected void BuildView()
        {
            var grid = new Grid {
                Padding = DeviceUtil.OnDevice(new Thickness(15, 8, 8, 8), new Thickness(8, 4)),
                RowSpacing = 8,
                ColumnSpacing = 8,
            };

            // Horizontal layout uses one star row, with the label in an auto-width column 0 and
            // the field filling column 1.
            if (LabelStyle == FormCellLabelStyle.Horizontal) {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                FieldLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                grid.Children.Add(FieldLabel, 0, 0);
                grid.Children.Add(FieldView, 1, 0);
            } else if (LabelStyle == FormCellLabelStyle.Vertical) {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(FieldLabel, 0, 0);
                grid.Children.Add(FieldView, 0, 1);
            } else {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(FieldView, 0, 0);
            }

            // The accessory goes in an extra auto column on the right. For example, a vertical
            // layout gets columns star and auto, and the accessory sits at column 1, row 0,
            // spanning 2 rows.
            if (AccessoryView != null) {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Setting the row span before adding the accessory makes it span every row the
                // chosen layout created.
                Grid.SetRowSpan(AccessoryView, grid.RowDefinitions.Count);
                grid.Children.Add(AccessoryView, grid.ColumnDefinitions.Count - 1, 0);
            }

            View = grid;
        }

        protected virtual Label BuildLabelView() =>
            new CellLabel();

        protected abstract View BuildFieldView();

        protected virtual View BuildAccessoryView()
        {
            switch (AccessoryStyle) {
                case FormCellAccessoryStyle.RemoveButton:
                    // Uses AccessoryCommand if it is set when the accessory is built. Otherwise
                    // the command calls OnAccessoryInvoked, which does nothing unless a subclass
                    // overrides it.
                    return new DeleteButtonAccessory { Command = AccessoryCommand ?? new Command(OnAccessoryInvoked) };
                default:
                    return null;
            }
        }

        protected override void OnTapped()
        {
            // Focus runs first, then the base tap handling. The base Focus does nothing, so only
            // subclasses that override it react here.
            Focus();
            base.OnTapped();
        }

        public virtual void Focus() {}

        protected virtual void OnAccessoryInvoked(object arg) {}
    }
}
