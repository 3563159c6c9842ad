/*
 * Double-precision 2D point with vector addition and subtraction, distances, and a NaN-based
 * Invalid marker. Equality treats an all-NaN point as equal to another all-NaN point, so Invalid
 * compares equal to itself.
 */
using System;
using System.Globalization;

namespace Zalvedor.Core.Geo.GeoPix
{
    /// <summary>
    ///     Represents a point in 2D space using double precision
    /// </summary>
    public struct ProjectedPointD : IEquatable<ProjectedPointD>
    {
        public double x;

        public double y;

        /// <summary>
        ///     X value of the point
        /// </summary>
        public double X => x;

        /// <summary>
        ///     Y value of the point
        /// </summary>
        public double Y => y;

        public ProjectedPointD(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public void Deconstruct(out double x, out double y)
        {
            x = this.x;
            y = this.y;
        }

        public static ProjectedPointD operator -(ProjectedPointD lhs, ProjectedPointD rhs)
        {
            return new ProjectedPointD(lhs.x - rhs.x, lhs.y - rhs.y);
        }

        public static ProjectedPointD operator +(ProjectedPointD lhs, ProjectedPointD rhs)
        {
            return new ProjectedPointD(lhs.x + rhs.x, lhs.y + rhs.y);
        }

        public bool Equals(ProjectedPointD other)
        {
            // NaN never equals NaN, so the second clause makes points whose four coordinates are
            // all NaN equal. A point with only one NaN coordinate gets no such exception.
            return (x == other.x && y == other.y) || (double.IsNaN(x) && double.IsNaN(other.x) && double.IsNaN(y) && double.IsNaN(other.y));
        }

        public override bool Equals(object obj)
        {
            if (obj is ProjectedPointD point)
                return point.Equals(this);
            return false;
        }

        public override int GetHashCode()
        {
            // x's hash is scaled by 17 before the XOR, so swapping x and y usually changes the
            // result.
            return x.GetHashCode() * 17 ^ y.GetHashCode();
        }

        public static bool operator ==(ProjectedPointD a, ProjectedPointD b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ProjectedPointD a, ProjectedPointD b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Skips the square root, so it is the cheaper choice when only ordering distances matters.
        /// For example (0,0) to (3,4) gives 25.
        /// </summary>
        public double SquaredDistanceTo(in ProjectedPointD other)
        {
            var dx = other.x - this.x;
            var dy = other.y - this.y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Same example gives sqrt(25) = 5.
        /// </summary>
        public double DistanceTo(in ProjectedPointD other)
        {
            return Math.Sqrt(SquaredDistanceTo(in other));
        }

        public override string ToString()
        {
            // The invariant culture keeps the decimal point fixed, for example "[1.5,-2]".
            return "[" + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture) + "]";
        }

        public ProjectedPointD Abs()
        {
            return new ProjectedPointD(Math.Abs(x), Math.Abs(y));
        }

        /// <summary>
        /// Both coordinates are NaN, which the Equals rule above treats as equal to any other
        /// all-NaN point.
        /// </summary>
        public static ProjectedPointD Invalid = new ProjectedPointD(double.NaN, double.NaN);
    }
}
