// Stand-in for Xamarin.Forms.Platform.Android's renderer bases, effect base and extensions that the head derives
// from or calls. A renderer is a ViewGroup: SetElement(element) runs OnElementChanged, follows the element's
// property changes, and the native control set by SetNativeControl is its child view.
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(global::Android.App.Application.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null) oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
            PerformLayout();
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) Children.Remove(Control);
            Control = control;
            AddView(control);
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, global::Android.Widget.EditText>
    {
        /// <summary>
        /// Only element-to-control updates are wired here. The Xamarin.Forms EditorRenderer also
        /// copies text the user types back into Editor.Text and applies colours, fonts and keyboard
        /// settings.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(new global::Android.Widget.EditText(Context));
            Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Editor.TextProperty.PropertyName) Control.Text = Element.Text;
            else if (e.PropertyName == InputView.PlaceholderProperty.PropertyName) Control.Hint = Element.Placeholder;
        }
    }

    public class TableViewRenderer : ViewRenderer<TableView, AListView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(new AListView(Context));
            Control.Adapter = GetModelRenderer(Control, e.NewElement);
        }

        protected virtual TableViewModelRenderer GetModelRenderer(AListView listView, TableView view)
            => new TableViewModelRenderer(Context, listView, view);
    }

    // One row per section header (a TextCell with the section's title) and per cell, each made by the cell's
    // registered CellRenderer.
    public class TableViewModelRenderer : global::Android.Widget.BaseAdapter
    {
        readonly Context _context;
        readonly TableView _view;

        /// <summary>
        /// The listView argument is ignored here. The Xamarin.Forms adapter registers itself on it
        /// for item clicks and long clicks, and nothing handles row taps in this stub.
        /// </summary>
        public TableViewModelRenderer(Context context, AListView listView, TableView view)
        {
            _context = context;
            _view = view;
        }

        public override int Count => _view.Root.Sum(section => section.Count + 1);

        public override AView GetView(int position, AView convertView, ViewGroup parent)
        {
            var cell = GetCellForPosition(position, out _, out _);
            var renderer = Registrar.Registered.GetHandlerForObject<CellRenderer>(cell) ?? new CellRenderer();
            return renderer.GetCell(cell, convertView, parent, _context);
        }

        Cell GetCellForPosition(int position, out bool isHeader, out bool nextIsHeader)
        {
            isHeader = false;
            nextIsHeader = false;
            var sections = _view.Root;
            for (var i = 0; i < sections.Count; i++)
            {
                var size = sections[i].Count + 1;
                if (position == 0)
                {
                    isHeader = true;
                    nextIsHeader = size == 1 && i < sections.Count - 1;
                    return new TextCell { Text = sections[i].Title, Parent = _view };
                }
                if (position < size)
                {
                    nextIsHeader = position == size - 1;
                    return sections[i][position - 1];
                }
                position -= size;
            }
            return null;
        }
    }

    public class CellRenderer : IRegisterable
    {
        protected Cell Cell { get; private set; }

        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            Cell = item;
            return GetCellCore(item, convertView, parent, context);
        }

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context) => new ViewGroup(context);
    }

    /// <summary>
    /// Adds nothing here, so text cells and section headers come out as the empty ViewGroup from
    /// CellRenderer. The Xamarin.Forms TextCellRenderer builds a view that shows the cell's Text
    /// and Detail.
    /// </summary>
    public class TextCellRenderer : CellRenderer { }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView> { }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
            => new AColor((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
    }

    public static class FontExtensions
    {
        public static global::Android.Graphics.Typeface ToTypeface(this Font self)
            => global::Android.Graphics.Typeface.Create(self.FontFamily, (global::Android.Graphics.TypefaceStyle)(int)self.FontAttributes);
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>, AView.IOnClickListener
    {
        global::Android.Support.V7.Widget.Toolbar _toolbar;

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            // The toolbar here gets no title, icon or toolbar items, and the pushed pages are
            // never added as children. The Xamarin.Forms renderer keeps both in step with the
            // current page.
            if (e.NewElement == null || _toolbar != null) return;
            _toolbar = new global::Android.Support.V7.Widget.Toolbar(Context);
            _toolbar.SetNavigationOnClickListener(this);
            AddView(_toolbar);
        }

        public void OnClick(AView v) => Element?.PopAsync();
    }
}
