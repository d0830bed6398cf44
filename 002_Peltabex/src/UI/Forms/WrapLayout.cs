/*
 * Measuring and arranging share one Flow pass. OnMeasure runs it with no placement callback to get
 * the needed size. LayoutChildren runs it again, placing each child at its computed spot shifted
 * by the layout's origin.
 */
using System;
using Xamarin.Forms;

namespace Peltabex.UI.Forms
{
    /// <summary>
    /// Lays its children out left to right, starting a new row when the next one does not fit.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        const double Spacing = 6;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Flow(widthConstraint, null));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Flow(width, (child, bounds) => LayoutChildIntoBoundingRegion(child, bounds.Offset(x, y)));
        }

        Size Flow(double width, Action<View, Rectangle> place)
        {
            double rowX = 0, rowY = 0, rowHeight = 0, totalWidth = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;

                var size = child.Measure(width, double.PositiveInfinity).Request;
                // A row breaks only when it already holds a child, so an over-wide child still
                // gets its own row. Example, width 100 with children 60x20 and 50x30: the first
                // goes at (0,0) and rowX becomes 66. Since 66+50>100, the second goes at (0,26),
                // and the result is 60x56.
                if (rowX > 0 && rowX + size.Width > width)
                {
                    rowX = 0;
                    rowY += rowHeight + Spacing;
                    rowHeight = 0;
                }

                place?.Invoke(child, new Rectangle(rowX, rowY, size.Width, size.Height));
                totalWidth = Math.Max(totalWidth, rowX + size.Width);
                rowX += size.Width + Spacing;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            return new Size(totalWidth, rowY + rowHeight);
        }
    }
}
