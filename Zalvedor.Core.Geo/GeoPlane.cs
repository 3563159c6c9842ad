/*
 * Three concrete planes plug different point types into the generic plane geometry by saying how
 * to build a point from an (x, y) pair and how to read one back. Geographic points map longitude
 * to x and geodetic latitude to y, and pixel points round to float.
 */
using Zalvedor.Core.Geo.GeoPix;

namespace Zalvedor.Core.Geo
{
    public sealed class ProjectedPlane : Plane<ProjectedPointD>
    {

        public static readonly ProjectedPlane Instance = new ProjectedPlane();

        protected override ProjectedPointD ConstructPoint(double x, double y) => new ProjectedPointD(x, y);

        protected override (double x, double y) XY(in ProjectedPointD pt) => (pt.x, pt.y);

    }

    public sealed class GeoPlane : Plane<SPoint>
    {

        public static readonly GeoPlane Instance = new GeoPlane();

        protected override SPoint ConstructPoint(double x, double y)
        {
            // FromDegs receives y before x, which mirrors XY below: longitude is read as x and
            // geodetic latitude as y, so a point survives the round trip.
            return SPoint.FromDegs(y, x);
        }

        protected override (double x, double y) XY(in SPoint pt)
        {
            return (pt.LonDegs, pt.GeodeticLatDegs);
        }

    }

    public sealed class PixelPlane : Plane<PixelPointF>
    {


        protected override PixelPointF ConstructPoint(double x, double y)
        {
            // Narrowing to float means any result a Plane method builds here loses double
            // precision.
            return new PixelPointF((float)x, (float)y);
        }

        protected override (double x, double y) XY(in PixelPointF pt)
        {
            return (pt._x, pt._y);
        }

    }
}
