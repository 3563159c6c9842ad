using Zalvedor.Core.Geo.GeoPix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalvedor.Core.Geo
{
  public static class DouglasPeucker
  {
    public delegate double DistanceMetric<in TPoint>(TPoint q, TPoint p0, TPoint p1);

    public static class DistanceMetrics
    {
      /// <summary>
      /// Perpendicular distance from q to the infinite line through p1 and p2, as twice the
      /// triangle area over the base. When p1 equals p2 this returns the distance to that point.
      /// </summary>
      public static double PixelPoint(PixelPointF q, PixelPointF p1, PixelPointF p2)
      {
        double len = p2.DistanceTo(p1);
        if (len == 0)
          return q.DistanceTo(p1);
        var area = Math.Abs(q._x * (p2._y - p1._y) - q._y * (p2._x - p1._x) + p2._x * p1._y - p2._y * p1._x);
        return area / len;
      }

      /// <summary>
      /// Squared perpendicular distance from q to the infinite line through p1 and p2, as the
      /// squared area over the squared length. When p1 equals p2 this returns the squared distance
      /// to that point.
      /// </summary>
      public static double SquaredEuclideanDistance((double x, double y) q, (double x, double y) p1,
        (double x, double y) p2)
      {
        double dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        var len2 = dx * dx + dy * dy;
        if (len2 == 0)
        {
          dx = q.x - p1.x;
          dy = q.y - p1.y;
          return dx * dx + dy * dy;
        }
        else
          return MathX.Sqr(q.x * (p2.y - p1.y) - q.y * (p2.x - p1.x) + p2.x * p1.y - p2.y * p1.x) / len2;
      }

      /// <summary>
      /// Squared distance from p to the segment p1-p2 in any number of dimensions. The nearest
      /// point is clamped to the segment's ends.
      /// </summary>
      public static double SquaredEuclideanDistance<T>(T p, T p1, T p2)
        where T : IVector<double>
      {
        var p0 = p.Components;
        var n = p0.Length;
        var p1Arr = p1.Components.ToArray();
        var p2Arr = p2.Components;

        // Next we subtract V from W
        var t = p2Arr.Zip(p1Arr, (a, b) => a - b).ToArray();

        // If W has any non-zero component...
        if (t.Any(Nonzero))
        {
          // first compute (p0 - V)⋅W
          var dotWM = p0.Zip(p1Arr, (a, b) => a - b).Zip(t, (a, b) => a * b).Sum();
          // ...then divide to get the percentage along the line segment that the projected point of P onto W will be.
          var dotWW = t.Sum(d => d * d);
          // 0 at p1 and 1 at p2. Example: p1 (0,0), p2 (4,0), p (1,3) gives 4/16 = 0.25, nearest
          // point (1,0), result 9.
          var percentage = dotWM / dotWW;

          // If that percentage is greater than one, the closest point on the segment to M was W, so use that
          if (percentage > 1)
            p1Arr = p2Arr;
          // If it's less than zero, it's on the other side of V, so we'd want a distance of 0; but since this will be subtracted from p0, just keep p1 as it is
          else if (percentage > 0)
            for (int i = 0; i < n; i++)
              p1Arr[i] += t[i] * percentage;
        }

        // Last: Subtract each component of Q = V + W from p, then square it and return it.
        for (int i = 0; i < n; i++) t[i] = p0[i] - p1Arr[i];
        return t.Sum(d => d * d);
      }
    }

    private static bool Nonzero(double d) => !(d == 0);

    /// <summary>
    /// Non-recursive split: the stack holds the pending segments as pairs of indices. The first and
    /// last points are always kept, and points are output in their original order.
    /// </summary>
    public static void Simplify<TPoint>(IEnumerable<TPoint> original, DistanceMetric<TPoint> distanceMetric,
      double tolerance, Action<TPoint> output, Action<TPoint> junk = null)
    {
      var points = original.ToList();
      var n = points.Count;
      if (n == 0)
        return;
      var marked = new BitArray(n);

      var i = 0;
      var last = n - 1;

      var stack = new Stack<int>();

      marked[i] = true;
      marked[last] = true;

      // One point gives last 0, so only that point is output.
      while (last > 0)
      {
        var maxDist = 0.0;
        var maxDistFeatureIndex = 0;

        for (var featureIndex = i + 1; featureIndex < last; ++featureIndex)
        {
          var featurePoint = points[featureIndex];
          var dist = distanceMetric(featurePoint, points[i], points[last]);

          if (dist > maxDist)
          {
            maxDistFeatureIndex = featureIndex;
            maxDist = dist;
          }
        }

        // The comparison is strict, so a point exactly at the tolerance is dropped. The tolerance
        // must be in the metric's own units; the squared metrics need a squared tolerance.
        if (maxDist > tolerance)
        {
          marked[maxDistFeatureIndex] = true;

          stack.Push(i);
          stack.Push(maxDistFeatureIndex);

          i = maxDistFeatureIndex;
        }
        else
        {
          if (stack.Count == 0)
            break;

          // Popped in reverse push order: the split point becomes the new end, and the saved start
          // becomes the new start.
          last = stack.Pop();
          i = stack.Pop();
        }
      }

      for (var index = 0; index < n; index++)
      {
        // Marked points go to output and the rest to junk, which is skipped when null.
        var action = marked[index] ? output : junk;
        action?.Invoke(points[index]);
      }
    }

    public static void Simplify<TPoint>(IEnumerable<TPoint> original, double toleranceSquared, Action<TPoint> output,
      Action<TPoint> junk = null) where TPoint : IVector<double>
    {
      Simplify(original, DistanceMetrics.SquaredEuclideanDistance, toleranceSquared, output, junk);
    }

    public static IList<TPoint> Simplify<TPoint>(IEnumerable<TPoint> original, DistanceMetric<TPoint> distanceMetric,
      double tolerance)
    {
      var list = new List<TPoint>();
      Simplify(original, distanceMetric, tolerance, list.Add);
      return list;
    }

    public static IList<TPoint> Simplify<TPoint>(IEnumerable<TPoint> original, double toleranceSquared)
      where TPoint : IVector<double>
    {
      var list = new List<TPoint>();
      Simplify(original, toleranceSquared, list.Add);
      return list;
    }

    public static IList<T> Simplify<T, TPoint>(IEnumerable<T> original, Func<T, TPoint> coordinateSelector,
      double toleranceSquared)
      where TPoint : IVector<double>
    {
      var list = new List<T>();
      Simplify(original, coordinateSelector, toleranceSquared, list.Add);
      return list;
    }

    public static void Simplify<T, TPoint>(IEnumerable<T> original, Func<T, TPoint> coordinateSelector,
      double toleranceSquared,
      Action<T> output, Action<T> junk = null) where TPoint : IVector<double>
    {
      Simplify(
        original.Select(t => new CoordinateProxy<T, TPoint>(t, coordinateSelector(t))),
        toleranceSquared,
        Forward<T, TPoint>(output), Forward<T, TPoint>(junk));
    }

    private static Action<CoordinateProxy<T, TPoint>> Forward<T, TPoint>(Action<T> dest) where TPoint : IVector<double>
    {
      if (dest == null) return null;
      return cp => dest(cp._t);
    }

    /// <summary>
    /// Wraps each item with its coordinates so the vector overload can simplify any item type and
    /// pass the original item back.
    /// </summary>
    private struct CoordinateProxy<T, TPoint> : IVector<double> where TPoint : IVector<double>
    {
      public T _t;
      private TPoint _c;

      public CoordinateProxy(T thing, TPoint coords)
      {
        _t = thing;
        _c = coords;
      }

      public double[] Components => _c.Components;
    }
  }
}
