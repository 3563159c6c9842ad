/*
 * These tests check the geometry helpers on the shared ProjectedPlane and on a PixelPlane:
 * distances, polyline lengths, point-in-polygon, signed area, centroids, interpolation along a
 * polyline, line intersection and parallel offsets. Every shape uses small whole-number
 * coordinates, so each expected value can be worked out by hand.
 */
using System.Collections.Generic;
using Xunit;
using Zalvedor.Core.Geo.GeoPix;

namespace Zalvedor.Core.Geo.Tests
{
    public class PlaneTests
    {
        /// <summary>
        /// The tests share the singleton and only read from it, so the order in which they run does
        /// not matter.
        /// </summary>
        private static readonly ProjectedPlane Plane = ProjectedPlane.Instance;
        private static ProjectedPointD P(double x, double y) => new ProjectedPointD(x, y);

        /// <summary>
        /// A 4 by 4 square, listed counterclockwise when y grows upward; later tests reuse it for
        /// containment, area and centroid.
        /// </summary>
        private static readonly ProjectedPointD[] Square = { P(0, 0), P(4, 0), P(4, 4), P(0, 4) };

        [Fact]
        public void DistancesAndLengths()
        {
            // A 3-4-5 right triangle gives an exact whole-number distance, so exact equality works
            // on doubles.
            Assert.Equal(5, Plane.Distance(P(0, 0), P(3, 4)));
            Assert.Equal(5, Plane.Length(P(3, 4)));
            // The segments measure 5 (the 3-4-5 step) and 6 (straight up from y 4 to 10), for a
            // total of 11.
            Assert.Equal(11, Plane.PolylineLength(new[] { P(0, 0), P(3, 4), P(3, 10) }));
            Assert.Equal(0, Plane.PolylineLength(new ProjectedPointD[0]));
            // The line through (0,0) and (4,0) is the x axis, so the distance from (0,3) is its y
            // value, 3.
            Assert.Equal(3, Plane.DistanceFromPointToLine(P(0, 3), (P(0, 0), P(4, 0))));
        }

        [Fact]
        public void PointInPolygonOpenClosedAndConcave()
        {
            Assert.True(Plane.PointInPolygon(P(2, 2), Square));
            Assert.False(Plane.PointInPolygon(P(5, 2), Square));
            // The same square with its first vertex repeated at the end must give the same answer
            // as the open ring.
            Assert.True(Plane.PointInPolygon(P(2, 2), new[] { P(0, 0), P(4, 0), P(4, 4), P(0, 4), P(0, 0) }));
            // The reversed vertex order shows that containment does not depend on winding
            // direction.
            Assert.True(Plane.PointInPolygon(P(2, 2), new[] { P(0, 4), P(4, 4), P(4, 0), P(0, 0) }));
            // A U shape: the notch between its arms is outside.
            var u = new[] { P(0, 0), P(6, 0), P(6, 6), P(4, 6), P(4, 2), P(2, 2), P(2, 6), P(0, 6) };
            // (3,4) lies in the notch between x 2 and 4, above the bottom bar that ends at y 2.
            Assert.False(Plane.PointInPolygon(P(3, 4), u));
            Assert.True(Plane.PointInPolygon(P(1, 4), u));
            Assert.False(Plane.PointInPolygon(P(1, 1), new ProjectedPointD[0]));
        }

        [Fact]
        public void SignedAreaIsPositiveForClockwiseRings()
        {
            // The shoelace sum for Square is 0 + 16 + 16 + 0 = 32, which is twice the area of 16;
            // this order gives the negative sign, and the value is not halved.
            Assert.Equal(-32, Plane.SignedArea(Square));
            Assert.Equal(32, Plane.SignedArea(new[] { P(0, 4), P(4, 4), P(4, 0), P(0, 0) }));
        }

        [Fact]
        public void CentroidsAndMidpoints()
        {
            Assert.Equal(P(2, 2), Plane.Centroid(Square));
            // For a triangle the vertex average and the area centroid agree: (0+6+0)/3 = 2 and
            // (0+0+3)/3 = 1.
            Assert.Equal(P(2, 1), Plane.Centroid(new[] { P(0, 0), P(6, 0), P(0, 3) }));
            Assert.Equal(P(1, 2), Plane.Centroid(new[] { P(0, 0), P(2, 4) }));
            var line = new List<ProjectedPointD> { P(0, 0), P(3, 4), P(3, 10) };
            // The first segment uses up 5 of the 7, and the remaining 2 runs up the vertical
            // segment from (3,4) to (3,6).
            Assert.Equal(P(3, 6), Plane.Interpolate(line, 7));
            // A distance past the total length of 11 stops at the last point instead of
            // extrapolating.
            Assert.Equal(P(3, 10), Plane.Interpolate(line, 50));
            // Half of 11 is 5.5, which lies 0.5 along the second segment, so the result is
            // (3,4.5).
            Assert.Equal(P(3, 4.5), Plane.Midpoint(line));
            Assert.Equal(P(1.5, 2), Plane.Midpoint(new List<ProjectedPointD> { P(0, 0), P(3, 4) }));
            // Coincident points have a zero-length segment and no NaN.
            Assert.Equal(P(1, 1), Plane.Midpoint(new List<ProjectedPointD> { P(1, 1), P(1, 1), P(1, 1) }));
        }

        [Fact]
        public void IntersectionsOfLines()
        {
            // The two diagonals of the 4 by 4 square cross at its centre.
            Assert.True(Plane.Intersect((P(0, 0), P(4, 4)), (P(0, 4), P(4, 0)), out var crossing));
            Assert.Equal(P(2, 2), crossing);
            // The lines are infinite, so segments that stop short still meet.
            Assert.Equal(P(2, 2), Plane.StrictIntersect((P(0, 0), P(1, 1)), (P(0, 4), P(1, 3))));
            // Two horizontal lines never meet: Intersect reports false, and StrictIntersect
            // returns the default point.
            Assert.False(Plane.Intersect((P(0, 0), P(4, 0)), (P(0, 1), P(4, 1)), out _));
            Assert.Equal(default, Plane.StrictIntersect((P(0, 0), P(4, 0)), (P(0, 1), P(4, 1))));
        }

        [Fact]
        public void ParallelLineLiesOnTheLeft()
        {
            // The unit normal is (-dy, dx), left of the direction of travel, so the line lands at
            // (0,2)-(1,2); the comment's (0,-2) is not what the code does.
            Assert.Equal((P(0, 2), P(1, 2)), Plane.CreateParallelLine(2, (P(0, 0), P(1, 0))));
        }

        [Fact]
        public void PixelPlaneWorksOnFloatPoints()
        {
            var plane = new PixelPlane();
            var square = new[] { new PixelPointF(0, 0), new PixelPointF(2, 0), new PixelPointF(2, 2), new PixelPointF(0, 2) };
            Assert.Equal(new PixelPointF(1, 1), plane.Centroid(square));
            Assert.True(plane.PointInPolygon(new PixelPointF(1, 1), square));
            Assert.Equal(5, plane.Distance(new PixelPointF(0, 0), new PixelPointF(3, 4)));
            // Walking 3 along the 2 by 2 square ends the first edge at (2,0) after 2, then goes 1
            // up the second edge.
            Assert.Equal(new PixelPointF(2, 1), plane.Interpolate(square, 3));
        }
    }
}
