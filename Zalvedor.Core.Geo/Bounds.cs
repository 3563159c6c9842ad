/*
 * Represents an axis-aligned box as a min corner and a max corner for a generic point type. The
 * geometry itself is handed to a shared IBoundsOperations<T>, which unpacks points into double x
 * and y and builds them back. Clamp, Expand and Transform return new boxes, while the Clip methods
 * change the caller's points in place. BoundsExtensions turns that interface's out-parameter calls
 * into tuple and value returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalvedor.Core.Geo
{
  [StructLayout(LayoutKind.Auto)]
  public readonly struct Bounds<T> where T : struct
  {
    /// <summary>
    /// Set by casting a BoundsOperations to the interface for T, so it is non-null only when T is a
    /// point type that class implements; every member below depends on it.
    /// </summary>
    private static IBoundsOperations<T> _ops = new BoundsOperations() as IBoundsOperations<T>;
    private readonly T _pMin, _pMax;

    public Bounds(T min, T max)
    {
      _pMin = min;
      _pMax = max;
    }

    public T Min => _pMin;
    public T Max => _pMax;

    /// <summary>
    /// Corners are widened to double before subtracting, so Width and Height are doubles even for
    /// float point types.
    /// </summary>
    public double Width => Deconstruct(Max).x - Deconstruct(Min).x;
    public double Height => Deconstruct(Max).y - Deconstruct(Min).y;

    private static (double x, double y) Deconstruct(in T pt)
    {
      double x, y;
      _ops.DeconstructPoint(pt, out x, out y);
      return (x, y);
    }

    /// <summary>
    /// Min and max are taken per axis over all points, so the corners need not be points from the
    /// span; empty input gives whatever CreateFromPoints sets for that case.
    /// </summary>
    public Bounds(ReadOnlySpan<T> points)
    {
      _ops.CreateFromPoints(out _pMin, out _pMax, points);
    }

    /// <summary>
    /// Takes the overlap of the two boxes; if they do not overlap, the result has Min greater than
    /// Max on that axis. Example: x 0..10 clamped to 5..20 gives 5..10.
    /// </summary>
    public Bounds<T> Clamp(Bounds<T> toBounds)
    {
      double minx, miny;
      _ops.DeconstructPoint(_pMin, out minx, out miny);
      double maxx, maxy;
      _ops.DeconstructPoint(_pMax, out maxx, out maxy);
      double minxOther, minyOther;
      _ops.DeconstructPoint(toBounds._pMin, out minxOther, out minyOther);
      double maxxOther, maxyOther;
      _ops.DeconstructPoint(toBounds._pMax, out maxxOther, out maxyOther);
      double newMinX = Math.Max(minx, minxOther);
      double newMinY = Math.Max(miny, minyOther);
      double newMaxX = Math.Min(maxx, maxxOther);
      double newMaxY = Math.Min(maxy, maxyOther);
      return new Bounds<T>(_ops.CreatePoint(newMinX, newMinY), _ops.CreatePoint(newMaxX, newMaxY));
    }

    public Bounds<T> Expand(T diff)
    {
      return _ops.Expand(_pMin, _pMax, diff);
    }

    /// <summary>
    /// All four corners are mapped and the result is the box around them, so it stays correct when
    /// the mapping flips axes: mapping (x, y) to (x, -y) on y 0..5 gives y -5..0. The corners sit
    /// in a four-slot stackalloc buffer, which is why T2 must be unmanaged.
    /// </summary>
    public unsafe Bounds<T2> Transform<T2>(Func<T, T2> transformation)
      where T2 : unmanaged
    {
      T otherCorner1, otherCorner2;
      _ops.OppositeCorners(_pMin, _pMax, out otherCorner1, out otherCorner2);
      T2* pOut = stackalloc T2[4];
      pOut[0] = transformation(Min);
      pOut[1] = transformation(Max);
      pOut[2] = transformation(otherCorner1);
      pOut[3] = transformation(otherCorner2);
      Span<T2> asSpan = new Span<T2>(pOut, 4);
      return new Bounds<T2>(asSpan);
    }

    public void Clip(T[] pts) => _ops.Clip(_pMin, _pMax, pts);
    public void Clip(ref T other) => _ops.Clip(_pMin, _pMax, ref other);
    public bool Within(in T other) => _ops.Within(_pMin, _pMax, other);
    public bool Intersects(in Bounds<T> other) => _ops.Intersects(_pMin, _pMax, other._pMin, other._pMax);

    public T Centre => _ops.Centre(_pMin, _pMax);

    public override string ToString() => string.Format("{0} - {1}", Min, Max);
  }

  public static class BoundsExtensions
  {
    public static (double x, double y) DeconstructPoint<T>(this IBoundsOperations<T> ops, in T pt) where T : struct
    {
      double x, y;
      ops.DeconstructPoint(pt, out x, out y);
      return (x, y);
    }

    public static T CreatePoint<T>(this IBoundsOperations<T> ops, double x, double y) where T : struct
    {
      T pt;
      ops.CreatePoint(x, y, out pt);
      return pt;
    }
  }
}
