/*
 * Pins the arithmetic, equality, conversions and text of the pixel and projected point types,
 * including how sizes are taken from two points and how NaN coordinates compare.
 */
using Xunit;
using Zalvedor.Core.Geo.GeoPix;

namespace Zalvedor.Core.Geo.Tests
{
    public class PixelTypesTests
    {
        [Fact]
        public void PixelPointArithmeticEqualityAndText()
        {
            var a = new PixelPoint(3, 4);
            var b = new PixelPoint(1, 7);
            Assert.Equal(new PixelPoint(4, 11), a + b);
            Assert.Equal(new PixelPoint(2, -3), a - b);
            Assert.True(a == new PixelPoint(3, 4));
            Assert.True(a != b);
            // Equals with an object of another type is false, even one whose text matches.
            Assert.False(a.Equals((object)"3,4"));
            // CentreOfView is the point (-1,-1).
            Assert.Equal(PixelPoint.CentreOfView, new PixelPoint(-1, -1));
            Assert.Equal(new PixelPoint(9, 19), a.Offset(new PixelSize(6, 15)));
            // Integer points print as "x,y" with no spaces; float points use parentheses,
            // projected points use brackets, and sizes print as "w*h".
            Assert.Equal("3,4", a.ToString());
            // Halves round to even.
            Assert.Equal(new PixelPoint(2, 4), new PixelPoint(new PixelPointF(2.5f, 3.5f)));
        }

        [Fact]
        public void PixelPointFDistancesAndText()
        {
            var origin = new PixelPointF(0, 0);
            var p = new PixelPointF(3, 4);
            Assert.Equal(5, origin.DistanceTo(p));
            Assert.Equal(25, origin.SquaredDistanceTo(p));
            // Distinct does not follow the distance of 5: tolerance 3.5 gives true but 4 gives
            // false.
            Assert.True(origin.Distinct(p, 3.5));
            Assert.False(origin.Distinct(p, 4));
            Assert.Equal(p, (PixelPointF)new PixelPoint(3, 4));
            Assert.Equal(new PixelPointF(4.5f, 6), p.Offset(new PixelSizeF(1.5f, 2)));
            Assert.Equal(new PixelPointF(2, 3), p - new PixelPointF(1, 1));
            Assert.Equal("(1.5,-2)", new PixelPointF(1.5f, -2).ToString());
            var nan = new PixelPointF(float.NaN, 0);
            // A NaN point is not equal to itself, just as a float NaN is not.
            Assert.False(nan == nan);
        }

        [Fact]
        public void PixelSizesFromPointsScaleAndBecomeRects()
        {
            // A size from two points is the first minus the second, (10-4, 20-5); with the points
            // swapped, both parts turn negative.
            Assert.Equal(new PixelSize(6, 15), new PixelSize(new PixelPoint(10, 20), new PixelPoint(4, 5)));
            Assert.Equal("-6*-15", new PixelSize(new PixelPoint(4, 5), new PixelPoint(10, 20)).ToString());
            Assert.Equal(new PixelSize(12, 30), new PixelSize(6, 15) * 2);
            Assert.True(new PixelSize(7) == new PixelSize(7, 7));
            // A size converts implicitly to a rectangle at the origin.
            PixelRect rect = new PixelSize(6, 15);
            Assert.Equal((0, 0, 6, 15), (rect._x, rect._y, rect._width, rect._height));
            // (1-2.5, 3-1) gives (-1.5, 2), printed with two decimals.
            Assert.Equal("-1.50*2.00", new PixelSizeF(new PixelPointF(1, 3), new PixelPointF(2.5f, 1)).ToString());
        }

        [Fact]
        public void ProjectedPointArithmeticEqualityAndText()
        {
            var a = new ProjectedPointD(1.5, -2);
            Assert.Equal(new ProjectedPointD(2.5, 0), a + new ProjectedPointD(1, 2));
            Assert.Equal(new ProjectedPointD(0.5, -4), a - new ProjectedPointD(1, 2));
            Assert.Equal(new ProjectedPointD(1.5, 2), a.Abs());
            Assert.Equal(25, new ProjectedPointD(0, 0).SquaredDistanceTo(new ProjectedPointD(3, 4)));
            Assert.Equal(5, new ProjectedPointD(0, 0).DistanceTo(new ProjectedPointD(3, 4)));
            Assert.Equal("[1.5,-2]", a.ToString());
            var (x, y) = a;
            Assert.Equal((1.5, -2.0), (x, y));
            // Invalid compares equal to an all-NaN point, yet a point with one NaN coordinate is
            // not equal to itself.
            Assert.True(ProjectedPointD.Invalid == new ProjectedPointD(double.NaN, double.NaN));
            var halfNaN = new ProjectedPointD(double.NaN, 1);
            Assert.False(halfNaN == halfNaN);
        }
    }
}
