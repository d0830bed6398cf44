// Stand-in for android.view: View and ViewGroup (native views that keep what they are given and draw nothing),
// Window, gravity, and android.view.inputmethod's InputMethodManager.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Right = 5, Bottom = 80 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }

        ViewStates visibility;
        public virtual ViewStates Visibility
        {
            get => visibility;
            set { visibility = value; AndroidStandIn.Screen.Invalidate(); }
        }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public Android.Animation.StateListAnimator StateListAnimator { get; set; }
        public string ContentDescription { get; set; }
        public int MeasuredWidth { get; protected set; }
        /// <summary>
        /// Always null here, even for a view on the screen. On Android, an attached view gives its
        /// window's token.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;

        public event EventHandler Click;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        public void Invalidate() => AndroidStandIn.Screen.Invalidate();

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnConfigurationChanged(Configuration newConfig) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        internal void PerformLayout() => OnLayout(true, 0, 0, 0, 0);
        internal void PerformSizeChanged(int w, int h, int oldw, int oldh) => OnSizeChanged(w, h, oldw, oldh);

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public int Top { get; set; }
            public int Bottom { get; set; }
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }

        internal readonly List<View> Children = new List<View>();
        public virtual void AddView(View child) => Children.Add(child);
        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// Always null in this stub, whatever view holds focus.
        /// </summary>
        public View CurrentFocus => null;
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is hidden, and the result is always false.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object { }
}
