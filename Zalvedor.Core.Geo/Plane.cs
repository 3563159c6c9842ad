/*
 * Runs planar geometry over any point type: subclasses supply only XY and ConstructPoint, and
 * every operation converts points to (x, y) doubles, computes, then builds a new point from the
 * result. It covers vector arithmetic and distances, polygon tests (winding number, signed area,
 * centroid), polyline length, interpolation and midpoint, and intersection and offset of infinite
 * lines. The class holds no state. Most methods walk their sequence once with a single enumerator,
 * while Midpoint walks it twice, once for the length and once to interpolate, so that input must
 * yield the same points each time.
 */
using System;
using System.Collections.Generic;
namespace Zalvedor.Core.Geo
{


    public abstract class Plane<TPoint>
    {

        protected abstract (double x, double y) XY(in TPoint pt);

        protected abstract TPoint ConstructPoint(double x, double y);

        /// <summary>
        /// Lets the static tuple helpers feed their (x, y) results straight back into point
        /// construction.
        /// </summary>
        protected TPoint ConstructPoint(in(double x, double y) pt) => ConstructPoint(pt.x, pt.y);

        protected virtual TPoint Add(in TPoint a, in TPoint b)
        {
            return ConstructPoint(Add(XY(a), XY(b)));
        }

        protected static(double x, double y) Add(in(double x, double y) axy, in(double x, double y) bxy)
        {
            return (axy.x + bxy.x, axy.y + bxy.y);
        }

        protected virtual TPoint Subtract(in TPoint a, in TPoint b)
        {
            return ConstructPoint(Subtract(XY(a), XY(b)));
        }

        protected static(double x, double y) Subtract(in(double x, double y) axy, in(double x, double y) bxy)
        {
            return (axy.x - bxy.x, axy.y - bxy.y);
        }

        protected virtual TPoint Scale(in TPoint a, double s)
        {
            return ConstructPoint(Scale(XY(a), s));
        }

        protected static(double x, double y) Scale(in(double x, double y) axy, double s)
        {
            return (axy.x * s, axy.y * s);
        }

        public double Length(in TPoint pt)
        {
            return Math.Sqrt(LengthSquared(pt));
        }

        public double LengthSquared(in TPoint pt)
        {
            return LengthSquared(XY(pt));
        }

        public double Distance(in TPoint ptA, in TPoint ptB)
        {
            // The argument order does not matter, because squaring makes the result symmetric.
            return Math.Sqrt(DistanceSquared(ptB, ptA));
        }

        public double DistanceSquared(in TPoint ptA, in TPoint ptB)
        {
            // The difference is built as a TPoint through ConstructPoint before it is measured, so
            // any conversion the point type applies on construction, such as the float rounding of
            // pixel points, also affects the distance.
            return LengthSquared(Subtract(ptB, ptA));
        }


        protected static double LengthSquared(in(double x, double y) pt) => pt.x * pt.x + pt.y * pt.y;

        protected static double Length(in(double x, double y) pt) => Math.Sqrt(LengthSquared(pt));

        protected IEnumerable<(double x, double y)> PointIterator(IEnumerable<TPoint> pts)
        {
            foreach (var k in pts)
                yield return XY(k);
        }

        /// <summary>
        /// Yields consecutive pairs without closing the ring, so n points give n-1 segments:
        /// p0,p1,p2 gives (p0,p1),(p1,p2), and zero or one point gives nothing.
        /// </summary>
        protected IEnumerable<((double x, double y) a, (double x, double y) b)> SegmentIterator(IEnumerable<TPoint> pts)
        {
            using (var e = pts.GetEnumerator())
            {
                if (!e.MoveNext())
                    yield break;
                var (a, b) = XY(e.Current);
                while (e.MoveNext())
                {
                    var last = (a, b);
                    (a, b) = XY(e.Current);
                    yield return (last, (a, b));
                }
            }
        }

        /// <summary>
        /// Returns the cross product of p0-&gt;p1 and p0-&gt;p2: positive when p2 is left of the
        /// directed line, negative when right, and zero when collinear. For (0,0),(1,0),(0,1) it
        /// gives 1*1-0*0=1. Magnitudes up to 5e-323 are flushed to zero.
        /// </summary>
        double IsLeft(in TPoint p0, in TPoint p1, in TPoint p2)
        {
            var (x0, y0) = XY(p0);
            var (x1, y1) = XY(p1);
            var (x2, y2) = XY(p2);
            var v = (x1 - x0) * (y2 - y0) - (x2 - x0) * (y1 - y0);
            if ((v > 5e-323) || (v < -5e-323))
                return v;
            else
                return 0;
        }

        /// <summary>
        /// Counts signed crossings of the horizontal line through the point. An upward edge with
        /// the point on its left adds one, and a downward edge with the point on its right
        /// subtracts one. The ring is closed implicitly by an edge from the last vertex back to the
        /// first. A single vertex returns 0.
        /// </summary>
        private int WindingNumber(in TPoint point, IEnumerable<TPoint> vertices)
        {
            using (var e = vertices.GetEnumerator())
            {
                if (!e.MoveNext())
                    return 0;
                // Only y is needed for the crossing test, and x enters through IsLeft.
                var (_, py) = XY(point);
                var wn = 0;
                var bV = e.Current;
                var aXY = XY(e.Current);
                var aV = bV;
                var bXY = aXY;
                var firstV = aV;
                var firstXY = bXY;
                for (; ; )
                {
                    var hasNext = e.MoveNext();
                    if (hasNext)
                    {
                        aV = bV;
                        bV = e.Current;
                    }
                    else
                    {
                        // When the last vertex repeats the first, the ring is already closed, so
                        // no duplicate closing edge is processed.
                        if ((bXY.x == firstXY.x) && (bXY.y == firstXY.y))
                            return wn;
                        aV = bV;
                        bV = firstV;
                    }
                    (aXY, bXY) = (bXY, XY(bV));
                    var (ay, by) = (aXY.y, bXY.y);
                    // Half-open rule: an edge is upward if it starts at or below py and ends
                    // strictly above it, so a vertex lying exactly at py is counted once. For the
                    // square (0,0),(2,0),(2,2),(0,2) and point (1,1), only edge (2,0)->(2,2)
                    // counts: IsLeft=2>0, so wn=1.
                    if (ay <= py)
                    {
                        if (by > py && IsLeft(aV, bV, point) > 0)
                        {
                            ++wn;
                        }
                    }
                    else
                    {
                        if (by <= py && IsLeft(aV, bV, point) < 0)
                        {
                            --wn;
                        }
                    }
                    if (!hasNext)
                        break;
                }
                return wn;
            }
        }

        public bool PointInPolygon(in TPoint point, IEnumerable<TPoint> vertices)
        {
            // Any nonzero winding counts as inside, so regions of a self-overlapping ring that are
            // covered twice are inside too.
            return WindingNumber(point, vertices) != 0;
        }

        double EdgeSum(in TPoint ptA, in TPoint ptB)
        {
            var (xA, yA) = XY(ptA);
            var (xB, yB) = XY(ptB);
            // Trapezoid term of the shoelace sum, worth twice the signed area once summed over the
            // ring.
            return (xB - xA) * (yB + yA);
        }

        /// <summary>
        /// Clockwise should be positive
        /// </summary>
        public double SignedArea(IEnumerable<TPoint> pts)
        {
            // The total is twice the area: the counterclockwise unit square
            // (0,0),(1,0),(1,1),(0,1) sums to -2. A single point adds EdgeSum(p,p)=0.
            var sum = 0d;
            using (var e = pts.GetEnumerator())
            {
                if (e.MoveNext())
                {
                    TPoint last, first;
                    last = first = e.Current;
                    while (e.MoveNext())
                    {
                        var prev = last;
                        last = e.Current;
                        sum += EdgeSum(prev, last);
                    }
                    // Closing edge back to the first vertex, which adds zero when the ring already
                    // repeats its first point.
                    sum += EdgeSum(last, first);
                }
            }
            return sum;
        }

        /// <summary>
        /// Returns the polygon's centroid
        /// </summary>
        public TPoint Centroid<TEnumerable>(TEnumerable points) where TEnumerable : IEnumerable<TPoint>
        {
            // a accumulates twice the signed area, and b and c accumulate the x and y moment sums.
            var a = 0d;
            var b = 0d;
            var c = 0d;
            var first = true;
            var v0X = 0d;
            var v0Y = 0d;
            var v1X = 0d;
            var v1Y = 0d;
            var prevX = 0d;
            var prevY = 0d;
            using (var i = points.GetEnumerator())
                while (i.MoveNext())
                {
                    (v1X, v1Y) = XY(i.Current);
                    if (first)
                    {
                        (v0X, v0Y) = (v1X, v1Y);
                        first = false;
                    }
                    // Coordinates are shifted so that the first vertex is the origin, which keeps
                    // the products small. Because the shifted first vertex is (0,0), the closing
                    // edge's cross term is zero and needs no extra step.
                    var shiftedX = v1X - v0X;
                    var shiftedY = v1Y - v0Y;
                    var cross = prevX * shiftedY - shiftedX * prevY;
                    a += cross;
                    b += (prevX + shiftedX) * cross;
                    c += (prevY + shiftedY) * cross;
                    (prevX, prevY) = (shiftedX, shiftedY);
                }
            // Collinear, two-point, single-point or empty input falls back to the midpoint of the
            // first and last vertex, and empty input gives (0,0).
            if (Math.Abs(a) < 1e-14)//math.Epsilon gives a bad result!
            {
                return ConstructPoint((v0X + v1X) / 2.0, (v0Y + v1Y) / 2.0);
            }
            // The centroid is sum/(6*area), and a is twice the area, so the divisor is 3a. For the
            // triangle (0,0),(3,0),(0,3): a=9, b=c=27, and the result is (1,1).
            var sixA = 3 * a;
            return ConstructPoint(b / sixA + v0X, c / sixA + v0Y);
        }

        /// <summary>
        /// Returns the length of the polyline
        /// </summary>
        public double PolylineLength<TEnumerable>(TEnumerable points) where TEnumerable : IEnumerable<TPoint>
        {
            using (var e = points.GetEnumerator())
            {
                if (!e.MoveNext())
                    return 0;
                // The length is measured in XY units, so for geographic points it is a sum of
                // degree differences, not a distance on the ground.
                var l = 0d;
                var (px, py) = XY(e.Current);
                while (e.MoveNext())
                {
                    var (x, y) = XY(e.Current);
                    l += Length(Subtract((x, y), (px, py)));
                    (px, py) = (x, y);
                }
                return l;
            }
        }

        /// <summary>
        /// Interpolates the point on a polyline at given distance from the beginning
        /// </summary>
        public TPoint Interpolate<TEnumerable>(TEnumerable points, double distance) where TEnumerable : IEnumerable<TPoint>
        {
            using var en = points.GetEnumerator();

            // An empty sequence gives the default point.
            if (!en.MoveNext())
                return default(TPoint);

            var pt1 = XY(en.Current);

            while (en.MoveNext())
            {
                var pt2 = XY(en.Current);
                var a = Subtract(pt2, pt1);
                var l = Length(a);
                // The point lies on this segment. A distance of zero or less returns the start of
                // the first segment, and a negative distance extrapolates backwards. A zero-length
                // segment gives its start.
                if (l >= distance)
                {
                    var fac = l == 0 ? 0 : distance / l;
                    return ConstructPoint(pt1.x + fac * a.x, pt1.y + fac * a.y);
                }

                distance -= l;
                pt1 = pt2;
            }
            // A distance beyond the total length returns the last vertex. For (0,0),(3,0),(3,4) at
            // distance 5, the first segment leaves 2, and fac=0.5 on the second gives (3,2).
            return ConstructPoint(pt1);
        }

        /// <summary>
        /// Returns an arclength midpoint of a polyline
        /// </summary>
        public TPoint Midpoint<TEnumerable>(TEnumerable points) where TEnumerable : IEnumerable<TPoint>
        {
            // Lists get shortcuts: one point is returned as it is, and two points go to Centroid,
            // whose zero area makes it return their midpoint.
            if (points is IReadOnlyList<TPoint> rl)
            {
                if (rl.Count == 1) return rl[0];
                if (rl.Count == 2) return Centroid(points);
            }
            return Interpolate(points, PolylineLength(points) / 2d);
        }

        /// <summary>
        /// Intersection of two lines ab and de
        /// </summary>
        public bool Intersect((TPoint, TPoint) segment1, (TPoint, TPoint) segment2, out TPoint intersection)
        {
            // The results are for the infinite lines, so the intersection may lie outside both
            // segments.
            var axy = XY(segment1.Item1);
            var bxy = XY(segment1.Item2);
            var dxy = XY(segment2.Item1);
            var exy = XY(segment2.Item2);
            //calculate the lines in the form of a1*x + b1*y = c1
            var a1 = (bxy.y - axy.y);
            var b1 = (axy.x - bxy.x);
            var c1 = a1 * axy.x + b1 * axy.y;
            var a2 = (exy.y - dxy.y);
            var b2 = (dxy.x - exy.x);
            var c2 = a2 * dxy.x + b2 * dxy.y;
            // det is zero when the lines are parallel or either segment has zero length. Cramer's
            // rule then gives the point: (0,0)-(2,2) with (0,2)-(2,0) yields det=-8 and the point
            // (1,1).
            var det = a1 * b2 - a2 * b1;
            if (det == 0d)
            {
                intersection = default(TPoint);
                return false;
            }

            intersection = ConstructPoint((b2 * c1 - b1 * c2) / det, (a1 * c2 - a2 * c1) / det);
            return true;
        }

        /// <summary>
        /// Returns the intersection point of the lines through two segments, or the default value if they are parallel
        /// </summary>
        public TPoint StrictIntersect((TPoint, TPoint) segment1, (TPoint, TPoint) segment2)
        {
            var (aX, aY) = XY(segment1.Item1);
            var (bX, bY) = XY(segment1.Item2);
            var (cX, cY) = XY(segment2.Item1);
            var (dX, dY) = XY(segment2.Item2);
            //calculate the lines in the form of a1*x + b1*y = c1
            var a1 = (bY - aY);
            var b1 = (aX - bX);
            var c1 = a1 * aX + b1 * aY;
            var a2 = (dY - cY);
            var b2 = (cX - dX);
            var c2 = a2 * cX + b2 * cY;
            // Uses the same formulas as Intersect, with the default point in place of the false
            // return.
            var det = a1 * b2 - a2 * b1;
            if (det == 0d)
                return default(TPoint);
            return ConstructPoint((b2 * c1 - b1 * c2) / det, (a1 * c2 - a2 * c1) / det);
        }

        /// <summary>
        /// Returns the distance between a point on a 2d plane and a line
        /// </summary>
        public double DistanceFromPointToLine(in TPoint point, in (TPoint, TPoint) line)
        {
            var (pX, pY) = XY(point);
            var (aX, aY) = XY(line.Item1);
            var (bX, bY) = XY(line.Item2);
            // The absolute cross product is twice the triangle area, and dividing by the base
            // length gives the height. For (0,1) against (0,0)-(2,0): 2/2=1. The line is infinite,
            // and coincident line points make the length 0.
            var twiceArea = Math.Abs((bY - aY) * pX - (bX - aX) * pY + bX * aY - bY * aX);
            var length = Math.Sqrt(Math.Pow(bY - aY, 2) + Math.Pow(bX - aX, 2));
            return twiceArea / length;
        }

        /// <summary>
        /// Create a new parallel line to a reference line at a given perpendicular distance
        /// </summary>
        public(TPoint pt1, TPoint pt2) CreateParallelLine(double distanceToLine, in (TPoint, TPoint) line)
        {
            //first calculate the line parameters
            var (aX, aY) = XY(line.Item1);
            var (bX, bY) = XY(line.Item2);
            var length = Math.Sqrt(Math.Pow(aY - bY, 2) + Math.Pow(bX - aX, 2));
            // Unit normal (-dy, dx)/len, on the left of the line. For the line (0,0)->(1,0) with
            // distance 2 the result is (0,2)->(1,2).
            var nX = (aY - bY) / length;
            var nY = (bX - aX) / length;
            // A negative distance moves the line to the right of its direction. Coincident input
            // points make the length zero, and the normal becomes NaN.
            return (ConstructPoint(aX + distanceToLine * nX, aY + distanceToLine * nY),
                ConstructPoint(bX + distanceToLine * nX, bY + distanceToLine * nY));
        }

    }
}
