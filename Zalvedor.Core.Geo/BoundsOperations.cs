/*
 * Supplies the geometry behind Bounds<T> for two point types: ProjectedPointD with double fields x
 * and y, and PixelPointF with float fields _x and _y. Each operation is written once per type with
 * the same logic. The explicit interface members at the end only forward to those public
 * overloads, so Bounds<T> can reach them through IBoundsOperations<T>. Boxes are passed as
 * separate min and max corners. Within, Clip, Centre and Intersects give meaningful results only
 * when min is not greater than max on each axis, which CreateFromPoints ensures for non-empty
 * input.
 */
using Zalvedor.Core.Geo.GeoPix;
using System;

namespace Zalvedor.Core.Geo
{
  public class BoundsOperations : IBoundsOperations<ProjectedPointD>, IBoundsOperations<PixelPointF>
  {
    public void Clip(in ProjectedPointD min, in ProjectedPointD max, ref ProjectedPointD pt)
    {
      Clip(min.x, max.x, min.y, max.y, ref pt);
    }

    /// <summary>
    /// Clamps each array element in place rather than returning new points.
    /// </summary>
    public void Clip(in ProjectedPointD min, in ProjectedPointD max, ProjectedPointD[] pts)
    {
      for (int i = 0; i < pts.Length; i++)
      {
        Clip(min.x, max.x, min.y, max.y, ref pts[i]);
      }
    }

    /// <summary>
    /// Clamps each coordinate to its own range: with x range 0..10, x = -3 becomes 0, x = 12
    /// becomes 10, and values already inside are unchanged.
    /// </summary>
    private void Clip(double xmin, double xmax, double ymin, double ymax, ref ProjectedPointD pt)
    {
      pt.x = pt.x < xmin ? xmin : (pt.x > xmax ? xmax : pt.x);
      pt.y = pt.y < ymin ? ymin : (pt.y > ymax ? ymax : pt.y);
      if (double.IsInfinity(pt.x))
        pt.x = double.IsPositiveInfinity(pt.x) ? xmax : xmin;
      if (double.IsInfinity(pt.y))
        pt.y = double.IsPositiveInfinity(pt.y) ? ymax : ymin;
    }

    /// <summary>
    /// Edges count as inside, so a point lying exactly on the boundary returns true.
    /// </summary>
    public bool Within(in ProjectedPointD min, in ProjectedPointD max, in ProjectedPointD pt)
    {
      return pt.x >= min.x && pt.x <= max.x && pt.y >= min.y && pt.y <= max.y;
    }

    /// <summary>
    /// Updates a running extreme through a ref, which lets CreateFromPoints adjust a single field
    /// of a corner point directly.
    /// </summary>
    private void Minimise(ref double current, double newValue)
    {
      current = Math.Min(current, newValue);
    }

    private void Maximise(ref double current, double newValue)
    {
      current = Math.Max(current, newValue);
    }

    /// <summary>
    /// Both corners start at the first point and widen per axis, so they can mix coordinates from
    /// different points: (1,5) and (3,2) give min (1,2) and max (3,5). An empty span sets both
    /// corners to ProjectedPointD.Invalid.
    /// </summary>
    public void CreateFromPoints(out ProjectedPointD pMin, out ProjectedPointD pMax,
      ReadOnlySpan<ProjectedPointD> pts)
    {
      if (pts.Length == 0)
      {
        pMax = pMin = ProjectedPointD.Invalid;
        return;
      }

      pMax = pMin = pts[0];
      for (int i = 1; i < pts.Length; i++)
      {
        ProjectedPointD p = pts[i];
        Minimise(ref pMin.x, p.x);
        Minimise(ref pMin.y, p.y);
        Maximise(ref pMax.x, p.x);
        Maximise(ref pMax.y, p.y);
      }
    }

    /// <summary>
    /// Adds half the extent to the minimum: for x 2..6 this gives 2 + 2 = 4.
    /// </summary>
    public ProjectedPointD Centre(in ProjectedPointD pMin, in ProjectedPointD pMax)
    {
      return new ProjectedPointD(pMin.x + (pMax.x - pMin.x) / 2, pMin.y + (pMax.y - pMin.y) / 2);
    }

    public void Clip(in PixelPointF min, in PixelPointF max, ref PixelPointF pt)
    {
      Clip(min._x, max._x, min._y, max._y, ref pt);
    }

    public void Clip(in PixelPointF min, in PixelPointF max, PixelPointF[] pts)
    {
      for (int i = 0; i < pts.Length; i++)
      {
        Clip(min._x, max._x, min._y, max._y, ref pts[i]);
      }
    }

    private void Clip(float xmin, float xmax, float ymin, float ymax, ref PixelPointF pt)
    {
      pt._x = pt._x < xmin ? xmin : (pt._x > xmax ? xmax : pt._x);
      pt._y = pt._y < ymin ? ymin : (pt._y > ymax ? ymax : pt._y);
      if (double.IsInfinity(pt._x))
        pt._x = float.IsPositiveInfinity(pt._x) ? xmax : xmin;
      if (double.IsInfinity(pt._y))
        pt._y = float.IsPositiveInfinity(pt._y) ? ymax : ymin;
    }

    public bool Within(in PixelPointF min, in PixelPointF max, in PixelPointF pt)
    {
      return pt._x >= min._x && pt._x <= max._x && pt._y >= min._y && pt._y <= max._y;
    }

    private void Minimise(ref float current, float newValue)
    {
      current = Math.Min(current, newValue);
    }

    private void Maximise(ref float current, float newValue)
    {
      current = Math.Max(current, newValue);
    }

    /// <summary>
    /// Works like the projected overload, except that an empty span gives two default-constructed
    /// points rather than an invalid marker.
    /// </summary>
    public void CreateFromPoints(out PixelPointF pMin, out PixelPointF pMax, ReadOnlySpan<PixelPointF> pts)
    {
      if (pts.Length == 0)
      {
        pMax = pMin = new PixelPointF();
        return;
      }

      pMax = pMin = pts[0];
      for (int i = 1; i < pts.Length; i++)
      {
        PixelPointF p = pts[i];
        Minimise(ref pMin._x, p._x);
        Minimise(ref pMin._y, p._y);
        Maximise(ref pMax._x, p._x);
        Maximise(ref pMax._y, p._y);
      }
    }

    /// <summary>
    /// Averages the corners instead of adding half the extent; in float, (2 + 6) / 2 gives 4.
    /// </summary>
    public PixelPointF Centre(in PixelPointF pMin, in PixelPointF pMax)
    {
      return new PixelPointF((pMin._x + pMax._x) / 2, (pMin._y + pMax._y) / 2);
    }

    /// <summary>
    /// Tests whether two closed ranges overlap by checking three cases: one's min lies inside
    /// other, one's max lies inside other, or one covers other. Other lying inside one is caught by
    /// the third check, and other covering one is caught by the first. Touching ends count as
    /// overlap, so 0..5 and 5..9 meet at 5 and return true. For 0..10 against 5..20, the second
    /// check succeeds because 10 lies in 5..20.
    /// </summary>
    private static bool Intersects<T>((T min, T max) one, (T min, T max) other) where T : struct, IComparable<T>
    {
      if (one.min.CompareTo(other.min) >= 0 && one.min.CompareTo(other.max) <= 0) return true;
      if (one.max.CompareTo(other.min) >= 0 && one.max.CompareTo(other.max) <= 0) return true;
      if (one.min.CompareTo(other.min) <= 0 && one.max.CompareTo(other.max) >= 0) return true;
      return false;
    }

    /// <summary>
    /// Boxes intersect only when their ranges overlap on both axes; overlap on x alone is not
    /// enough.
    /// </summary>
    public bool Intersects(in ProjectedPointD pMin1, in ProjectedPointD pMax1, in ProjectedPointD pMin2,
      in ProjectedPointD pMax2)
    {
      return Intersects((pMin1.x, pMax1.x), (pMin2.x, pMax2.x)) && Intersects((pMin1.y, pMax1.y), (pMin2.y, pMax2.y));
    }

    public bool Intersects(in PixelPointF pMin1, in PixelPointF pMax1, in PixelPointF pMin2, in PixelPointF pMax2)
    {
      return Intersects((pMin1._x, pMax1._x), (pMin2._x, pMax2._x)) &&
             Intersects((pMin1._y, pMax1._y), (pMin2._y, pMax2._y));
    }

    /// <summary>
    /// Builds the two remaining corners by swapping y between the given ones: min (0,0) and max
    /// (4,3) give (0,3) and (4,0).
    /// </summary>
    private void OppositeCorners<TPt>(in (TPt x, TPt y) p0, in (TPt x, TPt y) p1, out (TPt x, TPt y) p2,
      out (TPt x, TPt y) p3)
      where TPt : struct
    {
      p2 = (p0.x, p1.y);
      p3 = (p1.x, p0.y);
    }

    public void OppositeCorners(in ProjectedPointD p0, in ProjectedPointD p1, out ProjectedPointD p2,
      out ProjectedPointD p3)
    {
      OppositeCorners<double>((p0.x, p0.y), (p1.x, p1.y), out var s, out var s1);
      p2 = new ProjectedPointD(s.x, s.y);
      p3 = new ProjectedPointD(s1.x, s1.y);
    }

    public void OppositeCorners(in PixelPointF p0, in PixelPointF p1, out PixelPointF p2, out PixelPointF p3)
    {
      OppositeCorners<float>((p0._x, p0._y), (p1._x, p1._y), out var s, out var s1);
      p2 = new PixelPointF(s.x, s.y);
      p3 = new PixelPointF(s1.x, s1.y);
    }

    /// <summary>
    /// Subtracts size from the minimum and adds it to the maximum, so each axis grows by twice
    /// size: min (0,0), max (10,10) and size (1,2) give (-1,-2) to (11,12). It relies on the point
    /// type's - and + operators.
    /// </summary>
    public Bounds<ProjectedPointD> Expand(in ProjectedPointD pMin, in ProjectedPointD pMax, in ProjectedPointD size)
    {
      return new Bounds<ProjectedPointD>(pMin - size, pMax + size);
    }

    public Bounds<PixelPointF> Expand(in PixelPointF pMin, in PixelPointF pMax, in PixelPointF size)
    {
      return new Bounds<PixelPointF>(pMin - size, pMax + size);
    }

    /// <summary>
    /// Points are widened to double so Bounds&lt;T&gt; can do its arithmetic the same way for both
    /// point types.
    /// </summary>
    public void DeconstructPoint(in ProjectedPointD pt, out double x, out double y)
    {
      x = pt.x;
      y = pt.y;
    }

    public void DeconstructPoint(in PixelPointF pt, out double x, out double y)
    {
      x = pt._x;
      y = pt._y;
    }

    public void CreatePoint(double xMin, double yMin, out ProjectedPointD pp)
    {
      pp = new ProjectedPointD(xMin, yMin);
    }

    /// <summary>
    /// Narrows to float, so values finer than float precision are rounded.
    /// </summary>
    public void CreatePoint(double xMin, double yMin, out PixelPointF pp)
    {
      pp = new PixelPointF((float)xMin, (float)yMin);
    }

    /// <summary>
    /// The explicit interface members from here on only forward to the public overloads above, so
    /// behaviour changes belong in those overloads.
    /// </summary>
    bool IBoundsOperations<ProjectedPointD>.Within(in ProjectedPointD min, in ProjectedPointD max, in ProjectedPointD pt)
    {
      return Within(in min, in max, in pt);
    }

    void IBoundsOperations<ProjectedPointD>.Clip(in ProjectedPointD min, in ProjectedPointD max, ref ProjectedPointD pt)
    {
      Clip(in min, in max, ref pt);
    }

    void IBoundsOperations<ProjectedPointD>.Clip(in ProjectedPointD min, in ProjectedPointD max, ProjectedPointD[] pts)
    {
      Clip(in min, in max, pts);
    }

    void IBoundsOperations<ProjectedPointD>.DeconstructPoint(in ProjectedPointD pt, out double x, out double y)
    {
      DeconstructPoint(in pt, out x, out y);
    }

    ProjectedPointD IBoundsOperations<ProjectedPointD>.Centre(in ProjectedPointD pMin, in ProjectedPointD pMax)
    {
      return Centre(in pMin, in pMax);
    }

    bool IBoundsOperations<ProjectedPointD>.Intersects(in ProjectedPointD pMin1, in ProjectedPointD pMax1, in ProjectedPointD pMin2, in ProjectedPointD pMax2)
    {
      return Intersects(in pMin1, in pMax1, in pMin2, in pMax2);
    }

    void IBoundsOperations<ProjectedPointD>.OppositeCorners(in ProjectedPointD p0, in ProjectedPointD p1, out ProjectedPointD p2, out ProjectedPointD p3)
    {
      OppositeCorners(in p0, in p1, out p2, out p3);
    }

    Bounds<ProjectedPointD> IBoundsOperations<ProjectedPointD>.Expand(in ProjectedPointD pMin, in ProjectedPointD pMax, in ProjectedPointD size)
    {
      return Expand(in pMin, in pMax, in size);
    }

    bool IBoundsOperations<PixelPointF>.Within(in PixelPointF min, in PixelPointF max, in PixelPointF pt)
    {
      return Within(in min, in max, in pt);
    }

    void IBoundsOperations<PixelPointF>.Clip(in PixelPointF min, in PixelPointF max, ref PixelPointF pt)
    {
      Clip(in min, in max, ref pt);
    }

    void IBoundsOperations<PixelPointF>.Clip(in PixelPointF min, in PixelPointF max, PixelPointF[] pts)
    {
      Clip(in min, in max, pts);
    }

    void IBoundsOperations<PixelPointF>.DeconstructPoint(in PixelPointF pt, out double x, out double y)
    {
      DeconstructPoint(in pt, out x, out y);
    }

    PixelPointF IBoundsOperations<PixelPointF>.Centre(in PixelPointF pMin, in PixelPointF pMax)
    {
      return Centre(in pMin, in pMax);
    }

    bool IBoundsOperations<PixelPointF>.Intersects(in PixelPointF pMin1, in PixelPointF pMax1, in PixelPointF pMin2, in PixelPointF pMax2)
    {
      return Intersects(in pMin1, in pMax1, in pMin2, in pMax2);
    }

    void IBoundsOperations<PixelPointF>.OppositeCorners(in PixelPointF p0, in PixelPointF p1, out PixelPointF p2, out PixelPointF p3)
    {
      OppositeCorners(in p0, in p1, out p2, out p3);
    }

    Bounds<PixelPointF> IBoundsOperations<PixelPointF>.Expand(in PixelPointF pMin, in PixelPointF pMax, in PixelPointF size)
    {
      return Expand(in pMin, in pMax, in size);
    }
  }
}
