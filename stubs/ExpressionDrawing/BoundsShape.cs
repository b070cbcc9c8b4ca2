// Stand-in for Microsoft.Expression.Drawing (the Expression Blend drawing library): the common
// part of its shapes. Such a shape takes its size from layout (Width/Height or the space its
// parent gives it), not from its geometry, and builds its geometry within those bounds; Stretch
// then maps the geometry's own bounds onto the element as for any Shape (default Fill).

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ExpressionDrawing
{
    public abstract class BoundsShape : Shape
    {
        static BoundsShape()
        {
            StretchProperty.OverrideMetadata(typeof(BoundsShape), new FrameworkPropertyMetadata(Stretch.Fill));
        }

        /// <summary>
        /// The size the shape was last arranged to; the geometry is built within it.
        /// </summary>
        protected Size Bounds { get; private set; }

        protected override Geometry DefiningGeometry
        {
            get
            {
                if (Bounds.Width <= 0 || Bounds.Height <= 0)
                {
                    return Geometry.Empty;
                }
                return CreateGeometry(new Rect(Bounds));
            }
        }

        /// <summary>
        /// Builds the shape's geometry within the given rectangle.
        /// </summary>
        protected abstract Geometry CreateGeometry(Rect bounds);

        /// <summary>
        /// The point at the given angle (degrees, 0 at the top, clockwise) on the ellipse.
        /// </summary>
        protected static Point PointAt(Point center, double radiusX, double radiusY, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radiusX * Math.Sin(radians), center.Y - radiusY * Math.Cos(radians));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Bounds = finalSize;
            return base.ArrangeOverride(finalSize);
        }
    }
}
