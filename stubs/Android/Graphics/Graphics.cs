// Stand-in for android.graphics and android.graphics.drawables: colours, typefaces, paint flags and drawables,
// kept as values and never drawn.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b, int a) { argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF); }
        public static implicit operator int(Color color) => color.argb;
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    [Flags]
    public enum PaintFlags { UnderlineText = 8 }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the asset manager and path and returns an empty Typeface; Android loads the font
        /// file.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface();
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface();
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            public static readonly Mode SrcAtop = new Mode();
        }
    }

    public class Bitmap : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable Mutate() => this;
        /// <summary>
        /// Empty: Android tints the drawable with this colour.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public enum Orientation { TopBottom, LeftRight }

        public int[] Colors { get; private set; }
        public Orientation GradientOrientation { get; private set; }
        public void SetColors(int[] colors) => Colors = colors;
        public void SetOrientation(Orientation orientation) => GradientOrientation = orientation;
    }
}
