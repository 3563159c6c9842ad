/*
 * Holds an integer pixel position with value equality, arithmetic and offsetting, and converts
 * from PixelPointF by rounding. Addition, subtraction and negation work component by component,
 * and subtraction is built as addition of the negated point.
 */
using System;

namespace Zalvedor.Core.Geo.GeoPix
{
    /// <summary>
    /// Stores a pixel position, rather than a real world integer coord
    /// </summary>
    public struct PixelPoint : IEquatable<PixelPoint>
    {
        public int _x;
        public int _y;

        public PixelPoint(int x, int y)
        {
            _x=x;
            _y=y;
        }

        /// <summary>
        /// Returns a new (-1,-1) point on each read, and it compares equal to any other point at
        /// -1,-1.
        /// </summary>
        public static PixelPoint CentreOfView => new PixelPoint(-1, -1);

        /// <summary>
        /// Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4, and it throws
        /// OverflowException for values outside the int range.
        /// </summary>
        public PixelPoint(PixelPointF ptF)
        {
            // Rounding round to nearest int
            _x = System.Convert.ToInt32(ptF._x);
            _y = System.Convert.ToInt32(ptF._y);
        }

        public PixelPoint Offset(in PixelSize size)
        {
            return new PixelPoint(_x + size._width, _y + size._height);
        }

        public override string ToString()
        {
            return string.Format("{0},{1}", _x, _y);
        }

        public override bool Equals(object obj)
        {
            return (obj is PixelPoint) && (this==(PixelPoint)obj);
        }

        public override int GetHashCode()
        {
            // An int's hash is the value itself, so (1,2) gives 297 ^ 2 = 299.
            return _x.GetHashCode()*297 ^ _y.GetHashCode();
        }

        public bool Equals(PixelPoint other)
        {
            return this==other;
        }

        public static bool operator ==(PixelPoint x, PixelPoint y)
        {
            return x._x == y._x && x._y == y._y;
        }

        public static bool operator !=(PixelPoint x, PixelPoint y) => !(x == y);

        public static PixelPoint operator +(PixelPoint a, PixelPoint b) => new PixelPoint(a._x+b._x, a._y +b._y);

        public static PixelPoint operator -(PixelPoint a, PixelPoint b) => a + -b;
        public static PixelPoint operator -(PixelPoint x) => new PixelPoint(-x._x, -x._y);

    }
}
