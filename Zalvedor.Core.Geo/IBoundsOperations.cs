/*
 * Gathers the per-point work a bounding box needs: containment, clipping, centre, overlap, corner
 * completion, expansion and construction from points. Points come in as in parameters, which are
 * read-only references.
 */
using System;

namespace Zalvedor.Core.Geo
{
  /// <summary>
  /// The point operations that Bounds&lt;T&gt; needs; BoundsOperations serves both point types.
  /// </summary>
  public interface IBoundsOperations<T> where T : struct
  {
    bool Within(in T min, in T max, in T pt);
    void Clip(in T min, in T max, ref T pt);
    void Clip(in T min, in T max, T[] pts);
    void DeconstructPoint(in T pt, out double x, out double y);
    T Centre(in T pMin, in T pMax);
    bool Intersects(in T pMin1, in T pMax1, in T pMin2, in T pMax2);
    void OppositeCorners(in T p0, in T p1, out T p2, out T p3);
    Bounds<T> Expand(in T pMin, in T pMax, in T size);
    void CreateFromPoints(out T pMin, out T pMax, ReadOnlySpan<T> pts);
    void CreatePoint(double xMin, double yMin, out T pp);
  }
}
