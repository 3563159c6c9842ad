/*
 * Immutable axis-aligned rectangle with the minimum corner at (X1,Y1) and the maximum corner at
 * (X2,Y2), giving a spatial index union, overlap, containment, intersection-area and
 * centre-distance operations. Three sentinels exist: Invalid uses NaN, InfiniteBounds covers
 * everything, and EmptyBounds is inverted so that extending it yields the other envelope.
 */
using System;


namespace Zalvedor.Core.Geo.SpatialIndexing
{
    public readonly struct Envelope
    {
        /// <summary>
        /// Only X1 is checked, which is enough for the Invalid sentinel.
        /// </summary>
        public bool IsInvalid => double.IsNaN(X1);
        public static Envelope Invalid { get; } = new Envelope(double.NaN, double.NaN, double.NaN, double.NaN);

        public static Envelope InfiniteBounds { get; } = new Envelope(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);

        /// <summary>
        /// Min and max against these inverted infinities return the other envelope's values, so
        /// EmptyBounds acts as the identity for Extend.
        /// </summary>
        public static Envelope EmptyBounds { get; } = new Envelope(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);

        public Envelope(CylRect bounds) : this(bounds.WestDegrees, bounds.SouthGeodeticDegrees, bounds.EastDegrees, bounds.NorthGeodeticDegrees)
        {
            // A range that wraps across the antimeridian cannot be held as a single X1..X2 span.
            if (bounds.EastICU < bounds.WestICU)//do not create
                throw new ArgumentException("Antimeridian crossing");
        }

        public Envelope(double x1, double y1, double x2, double y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        public double X1 { get; }
        public double Y1 { get; }
        public double X2 { get; }
        public double Y2 { get; }

        internal double Area => (X2 - X1) * (Y2 - Y1);

        internal double Margin => X2 - X1 + (Y2 - Y1);

        public double Width => X2 - X1;

        public double Height => Y2 - Y1;


        internal Envelope Extend(in Envelope by)
        {
            // Invalid also acts as an identity here. Extending a valid envelope by Invalid gives
            // NaN bounds, because Math.Min and Math.Max return NaN.
            if (IsInvalid)
                return by;
            var x1 = Math.Min(X1, by.X1);
            var y1 = Math.Min(Y1, by.Y1);
            var x2 = Math.Max(X2, by.X2);
            var y2 = Math.Max(Y2, by.Y2);
            return new Envelope(x1, y1, x2, y2);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1} - {2},{3}", X1, Y1, X2, Y2);
        }

        internal bool Intersects(in Envelope b)
        {
            // The bounds are closed, so envelopes that only touch at an edge or corner intersect.
            return (b.X1 <= X2) && (b.Y1 <= Y2) && (b.X2 >= X1) && (b.Y2 >= Y1);
        }

        internal bool Contains(in Envelope b)
        {
            return (X1 <= b.X1) && (Y1 <= b.Y1) && (b.X2 <= X2) && (b.Y2 <= Y2);
        }


        internal bool Equals(in Envelope b)
        {
            return (X1 == b.X1) && (Y1 == b.Y1) && (b.X2 == X2) && (b.Y2 == Y2);
        }

        public Envelope Intersection(in Envelope other)
        {
            // Disjoint inputs give an inverted envelope with negative width or height.
            return new Envelope(
                Math.Max(X1, other.X1),
                Math.Max(Y1, other.Y1),
                Math.Min(X2, other.X2),
                Math.Min(Y2, other.Y2)
            );
        }

        internal double IntersectionArea(in Envelope other)
        {
            // The guard stops disjoint boxes from producing an area from inverted bounds, and
            // touching boxes get zero area.
            if (X1 > other.X2 || X2 < other.X1 || Y1 > other.Y2 || Y2 < other.Y1)
                return 0;

            return Intersection(other).Area;
        }

        public double DistanceTo(in Envelope other)//squared distance between their midpoints
        {
            // Example: (0,0,2,2) against (4,0,6,2) has midpoints (1,1) and (5,1), giving 16.
            var amidX = (X1 + X2) / 2;
            var amidY = (Y1 + Y2) / 2;
            var bmidX = (other.X1 + other.X2) / 2;
            var bmidY = (other.Y1 + other.Y2) / 2;
            var dx = bmidX - amidX;
            var dy = bmidY - amidY;
            return dx * dx + dy * dy;
        }

    }
}
