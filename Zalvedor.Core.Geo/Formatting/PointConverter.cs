/*
 * Adapts SPoint and GeoPoint to the generic PointConverter, each giving a factory from latitude
 * and longitude and a non-throwing parse.
 */
namespace Zalvedor.Core.Geo.Formatting
{
    internal sealed class SPointConverter : PointConverter<SPoint>
    {
        protected override SPoint Create(double lat, double lon)
        {
            return SPoint.FromDegs(lat, lon);
        }

        /// <summary>
        /// SPoint.Parse reports failure by throwing, so any exception becomes a false result with a
        /// default point.
        /// </summary>
        protected override bool TryParse(string text, out SPoint t)
        {
            try
            {
                t = SPoint.Parse(text);
                return true;
            }
            catch
            {
                t = default;
                return false;
            }
        }
    }

    internal sealed class GeoPointConverter : PointConverter<GeoPoint>
    {
        protected override GeoPoint Create(double lat, double lon)
        {
            return GeoPoint.FromGeodetic(lat, lon, AngleUnits.Degs);
        }

        protected override bool TryParse(string text, out GeoPoint t)
        {
            // The substitution table is built with the AcceptsAnything type for every parse.
            return GeoPoint.TryParse(text, out t, new CharacterSubstitutionTable(CharacterSubstitutionTable.CharacterTableType.AcceptsAnything));
        }
    }
}
