/*
 * Float pixel position with exact-value equality, arithmetic, distance measures and a tolerance
 * test for whether two points differ. A PixelPoint widens to it implicitly, and PixelPoint's
 * constructor rounds it back.
 */
using System;
using System.Globalization;

namespace Zalvedor.Core.Geo.GeoPix
{
    /// <summary>
    /// PixelPointF struct
    /// </summary>
    public struct PixelPointF : IEquatable<PixelPointF>
    {
        public float _x;
        public float _y;

        public PixelPointF(float x, float y)
        {
            _x=x;
            _y=y;
        }

        public PixelPointF(PixelPoint pt)
        {
            _x = pt._x;
            _y = pt._y;
        }

        public bool Distinct(PixelPointF pt, double tolerance)
        {
            // True when either the width or the height of the PixelSizeF built from the two points
            // is larger than tolerance in absolute value; a value exactly equal to tolerance does
            // not count as distinct.
            PixelSizeF size = new PixelSizeF(this, pt);
            // return true/false if pt is distinct from 'this' point within tolerance value
            return (Math.Abs(size._width) > tolerance || Math.Abs(size._height) > tolerance);
        }

        public PixelPointF Offset(in PixelSizeF size)
        {
            return new PixelPointF(_x + size._width, _y + size._height);
        }

        /// <summary>
        /// Output is wrapped in parentheses, e.g. (1.5,2), unlike PixelPoint's bare 3,4.
        /// </summary>
        public override string ToString()
        {
            // must use invariant format/culture, because decimal point is used in decimal data
            return string.Format(CultureInfo.InvariantCulture, "({0},{1})", _x, _y);
        }

        public override bool Equals(object obj)
        {
            return (obj is PixelPointF) && (this==(PixelPointF)obj);
        }

        public override int GetHashCode()
        {
            // Swapping the coordinates gives the same hash, and any point with equal x and y
            // hashes to 0.
            return _x.GetHashCode() ^ _y.GetHashCode();
        }

        public bool Equals(PixelPointF other)
        {
            return this==other;
        }

        public double SquaredDistanceTo(in PixelPointF other)
        {
            float dx = other._x - _x;
            float dy = other._y - _y;
            // The differences are squared in float and widened to double on return; from (0,0) to
            // (3,4) this gives 25, and DistanceTo gives 5.
            return dx*dx + dy*dy;
        }

        public double DistanceTo(in PixelPointF other)
        {
            return Math.Sqrt(SquaredDistanceTo(other));
        }

        /// <summary>
        /// Exact float comparison with no tolerance; a NaN coordinate makes a point unequal even to
        /// itself.
        /// </summary>
        public static bool operator ==(PixelPointF x, PixelPointF y) => x._x == y._x && x._y == y._y;

        public static bool operator !=(PixelPointF x, PixelPointF y) => !(x==y);

        public static PixelPointF operator -(PixelPointF x) => new PixelPointF(-x._x, -x._y);

        public static PixelPointF operator +(PixelPointF a, PixelPointF b) => new PixelPointF(a._x+b._x, a._y+b._y);

        public static PixelPointF operator -(PixelPointF a, PixelPointF b) => a + -b;

        // Implicit cast operator
        public static implicit operator PixelPointF(PixelPoint pixelPoint)
        {
            return new PixelPointF(pixelPoint._x, pixelPoint._y);
        }
    }

}
