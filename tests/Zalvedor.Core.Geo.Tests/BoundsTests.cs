/*
 * Exercises Bounds<T> for projected and pixel points: construction from a point set, size, centre,
 * containment, overlap, clamping, expansion, clipping, transformation and the empty case.
 */
using System;
using Xunit;
using Zalvedor.Core.Geo.GeoPix;

namespace Zalvedor.Core.Geo.Tests
{
    public class BoundsTests
    {
        private static ProjectedPointD P(double x, double y) => new ProjectedPointD(x, y);

        [Fact]
        public void ProjectedBoundsFromPoints()
        {
            // Min and Max take each axis separately: x values 1, 3, 2 give 1 to 3 and y values 5,
            // 2, 4 give 2 to 5, so Min (1,2) is none of the input points.
            var bounds = new Bounds<ProjectedPointD>(new[] { P(1, 5), P(3, 2), P(2, 4) });
            Assert.Equal(P(1, 2), bounds.Min);
            Assert.Equal(P(3, 5), bounds.Max);
            Assert.Equal(2, bounds.Width);
            Assert.Equal(3, bounds.Height);
            Assert.Equal(P(2, 3.5), bounds.Centre);
            Assert.True(bounds.Within(P(2, 3)));
            // Edges count as inside: Min itself is within the bounds.
            Assert.True(bounds.Within(P(1, 2)));
            Assert.False(bounds.Within(P(0, 3)));
            // Boxes that share only the corner (3,5) still intersect; a box starting at y 6, above
            // Max y 5, does not.
            Assert.True(bounds.Intersects(new Bounds<ProjectedPointD>(P(3, 5), P(9, 9))));
            Assert.True(bounds.Intersects(new Bounds<ProjectedPointD>(P(0, 0), P(9, 9))));
            Assert.False(bounds.Intersects(new Bounds<ProjectedPointD>(P(0, 6), P(9, 9))));

            // Clamp keeps the overlap: x becomes 2 to 3 inside the wider 2 to 10, and y stays 2 to
            // 5.
            var clamped = bounds.Clamp(new Bounds<ProjectedPointD>(P(2, 0), P(10, 10)));
            Assert.Equal((P(2, 2), P(3, 5)), (clamped.Min, clamped.Max));
            // Expand moves Min down and Max up by the size: (1-1, 2-1) and (3+1, 5+1).
            var expanded = bounds.Expand(P(1, 1));
            Assert.Equal((P(0, 1), P(4, 6)), (expanded.Min, expanded.Max));

            // Clip moves each coordinate into range on its own: x goes from 10 to 3 and y from -∞
            // to 2.
            var pt = P(10, double.NegativeInfinity);
            bounds.Clip(ref pt);
            Assert.Equal(P(3, 2), pt);
            var pts = new[] { P(0, 3), P(2, 9), P(double.NaN, 3) };
            bounds.Clip(pts);
            Assert.Equal(P(1, 3), pts[0]);
            Assert.Equal(P(2, 5), pts[1]);
            // A NaN coordinate stays NaN after clipping.
            Assert.True(double.IsNaN(pts[2].x));

            // Every corner goes through the transformation: x - y is lowest at (1,5) and highest at (3,2).
            var transformed = bounds.Transform(p => P(p.x - p.y, 0));
            Assert.Equal((P(-4, 0), P(1, 0)), (transformed.Min, transformed.Max));

            // An empty span leaves the projected corners at Invalid.
            var empty = new Bounds<ProjectedPointD>(ReadOnlySpan<ProjectedPointD>.Empty);
            Assert.Equal(ProjectedPointD.Invalid, empty.Min);
        }

        [Fact]
        public void PixelBoundsFromPoints()
        {
            var bounds = new Bounds<PixelPointF>(new[] { new PixelPointF(4, 1), new PixelPointF(0, 3) });
            Assert.Equal(new PixelPointF(0, 1), bounds.Min);
            Assert.Equal(new PixelPointF(4, 3), bounds.Max);
            Assert.Equal(4, bounds.Width);
            Assert.Equal(new PixelPointF(2, 2), bounds.Centre);
            Assert.True(bounds.Within(new PixelPointF(4, 3)));
            Assert.False(bounds.Intersects(new Bounds<PixelPointF>(new PixelPointF(5, 0), new PixelPointF(6, 9))));
            var clamped = bounds.Clamp(new Bounds<PixelPointF>(new PixelPointF(1, 0), new PixelPointF(9, 2)));
            Assert.Equal((new PixelPointF(1, 1), new PixelPointF(4, 2)), (clamped.Min, clamped.Max));
            var expanded = bounds.Expand(new PixelPointF(1, 2));
            Assert.Equal((new PixelPointF(-1, -1), new PixelPointF(5, 5)), (expanded.Min, expanded.Max));
            var pt = new PixelPointF(float.PositiveInfinity, -7);
            bounds.Clip(ref pt);
            Assert.Equal(new PixelPointF(4, 1), pt);
            // Transform may change the point type; here pixel corners map to projected points with
            // x doubled.
            var toProjected = bounds.Transform(p => P(p._x * 2, p._y));
            Assert.Equal((P(0, 1), P(8, 3)), (toProjected.Min, toProjected.Max));
            // Empty pixel bounds end at the default point, not at a NaN point as projected ones
            // do.
            Assert.Equal(default(PixelPointF), new Bounds<PixelPointF>(ReadOnlySpan<PixelPointF>.Empty).Max);
        }
    }
}
