/*
 * Checks DouglasPeucker.Simplify on a hand-traced line: which points survive a tolerance, and that
 * the selector overload returns the caller's items and reports the dropped ones. It also checks
 * that the pixel metric gives plain distances while the Euclidean metrics give squared ones, and
 * how empty, single-point and on-the-tolerance inputs behave.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zalvedor.Core.Geo.GeoPix;

namespace Zalvedor.Core.Geo.Tests
{
    public class DouglasPeuckerTests
    {
        /// <summary>
        /// A point type that hands out its own array, as a plain user type would.
        /// </summary>
        private sealed class Vec : IVector<double>
        {
            /// <summary>
            /// Vec keeps reference equality, so the assertions on it check that Simplify returns
            /// the very same objects.
            /// </summary>
            public Vec(double x, double y) => Components = new[] { x, y };
            public double[] Components { get; }
        }

        private static readonly double[,] Line = { { 0, 0 }, { 1, 0.1 }, { 2, -0.1 }, { 3, 5 }, { 4, 6 }, { 5, 7 } };

        /// <summary>
        /// A fresh list on each call, so tests cannot affect one another through shared Vec
        /// objects.
        /// </summary>
        private static List<Vec> MakeLine() => Enumerable.Range(0, Line.GetLength(0)).Select(i => new Vec(Line[i, 0], Line[i, 1])).ToList();

        [Fact]
        public void SimplifyKeepsThePointsThatShapeTheLine()
        {
            // From (0,0)-(5,7) the farthest is (2,-0.1), 14.5²/74 = 2.84; then (3,5) at 8.2²/59.41 =
            // 1.13 from (2,-0.1)-(5,7); (1,0.1) is 0.3²/4.01 = 0.02 from (0,0)-(2,-0.1) and goes.
            var line = MakeLine();
            var simplified = DouglasPeucker.Simplify(line, 0.25);
            Assert.Equal(new[] { line[0], line[2], line[3], line[5] }, simplified);
            // The caller's points are left as they were.
            Assert.Equal(Line.Cast<double>(), line.SelectMany(v => v.Components));
        }

        [Fact]
        public void SelectorOverloadReturnsTheItems()
        {
            var items = MakeLine().Select((v, i) => (Name: "p" + i, Vec: v)).ToList();
            var simplified = DouglasPeucker.Simplify(items, it => it.Vec, 0.25);
            Assert.Equal(new[] { "p0", "p2", "p3", "p5" }, simplified.Select(it => it.Name));
            var junk = new List<string>();
            // The last callback receives each dropped item in line order: p1, close to the first
            // chord, and p4, which lies on the straight run from (3,5) to (5,7).
            DouglasPeucker.Simplify(items, it => it.Vec, 0.25, _ => { }, it => junk.Add(it.Name));
            Assert.Equal(new[] { "p1", "p4" }, junk);
        }

        [Fact]
        public void PixelPointMetricSimplifiesPixelLines()
        {
            // The pixel metric returns a plain distance, 3, where the squared Euclidean metric
            // gives 9 for the same points.
            Assert.Equal(3, DouglasPeucker.DistanceMetrics.PixelPoint(new PixelPointF(0, 3), new PixelPointF(0, 0), new PixelPointF(4, 0)));
            var pixels = new[] { new PixelPointF(0, 0), new PixelPointF(2, 1), new PixelPointF(4, 1), new PixelPointF(6, 3), new PixelPointF(8, 0) };
            // Traced: (6,3) is 3 from the chord (0,0)-(8,0) and stays. Against the chord
            // (0,0)-(6,3), the point (2,1) lies on the line and (4,1) is 6/√45 ≈ 0.89 away, so
            // both are under 1.5.
            Assert.Equal(new[] { pixels[0], pixels[3], pixels[4] }, DouglasPeucker.Simplify(pixels, DouglasPeucker.DistanceMetrics.PixelPoint, 1.5));
            // A closed ring measures from its shared end point, so its corners stay.
            Assert.Equal(5, DouglasPeucker.DistanceMetrics.PixelPoint(new PixelPointF(3, 4), new PixelPointF(0, 0), new PixelPointF(0, 0)));
            var ring = new[] { new PixelPointF(0, 0), new PixelPointF(4, 0), new PixelPointF(4, 4), new PixelPointF(0, 4), new PixelPointF(0, 0) };
            // The farthest point, (4,4), is √32 from (0,0); each remaining corner is then √8 ≈
            // 2.83 from its chord, above 1, so no point is dropped.
            Assert.Equal(ring, DouglasPeucker.Simplify(ring, DouglasPeucker.DistanceMetrics.PixelPoint, 1));
        }

        [Fact]
        public void SquaredMetricsGiveSquaredDistances()
        {
            Assert.Equal(9, DouglasPeucker.DistanceMetrics.SquaredEuclideanDistance((0, 3), (0, 0), (4, 0)));
            // A zero-length segment measures to its single point: 3² + 4² = 25.
            Assert.Equal(25, DouglasPeucker.DistanceMetrics.SquaredEuclideanDistance((4, 5), (1, 1), (1, 1)));
            // The vector metric measures to the segment, clamped at its ends.
            var a = new Vec(0, 0);
            var b = new Vec(4, 0);
            Assert.Equal(9, DouglasPeucker.DistanceMetrics.SquaredEuclideanDistance(new Vec(1, 3), a, b));
            // Beyond b the distance is to b itself: 1² + 3² = 10; the same holds before a.
            Assert.Equal(10, DouglasPeucker.DistanceMetrics.SquaredEuclideanDistance(new Vec(5, 3), a, b));
            Assert.Equal(10, DouglasPeucker.DistanceMetrics.SquaredEuclideanDistance(new Vec(-1, 3), a, b));
            Assert.Equal(25, DouglasPeucker.DistanceMetrics.SquaredEuclideanDistance(new Vec(3, 4), a, a));
            // The metric reads Components without changing them.
            Assert.Equal(new[] { 0.0, 0.0 }, a.Components);
        }

        [Fact]
        public void ShortLinesAndTheToleranceEdge()
        {
            Assert.Empty(DouglasPeucker.Simplify(new List<Vec>(), 1));
            var single = new Vec(1, 1);
            Assert.Equal(new[] { single }, DouglasPeucker.Simplify(new[] { single }, 1));
            // A point exactly at the tolerance is dropped.
            var line = new[] { new Vec(0, 0), new Vec(1, 1), new Vec(2, 0) };
            // (1,1) is exactly 1 from the chord (0,0)-(2,0), so tolerance 1 drops it and 0.99
            // keeps it.
            Assert.Equal(2, DouglasPeucker.Simplify(line, 1).Count);
            Assert.Equal(3, DouglasPeucker.Simplify(line, 0.99).Count);
        }
    }
}
