using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

using Zalvedor.Core.Geo.Formatting;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// A position as geodetic latitude and longitude in degrees.
    /// </summary>
    [TypeConverter(typeof(GeoPointConverter))]
    public readonly struct GeoPoint : IFormattablePosition
    {
        /// <summary>
        /// WGS 84 ratio of polar to equatorial radius.
        /// </summary>
        public const double EllipsoidOblatenessWGS84 = GeoMath.s_EllipsoidOblate;

        /// <summary>
        /// A signed decimal, or degrees with optional minutes and seconds and their marks followed
        /// by a hemisphere letter, e.g. 51° 30' 0" N.
        /// </summary>
        private static readonly Regex s_Coordinate = new Regex(
            @"^(?:(?<signed>[-+]?[0-9]+(?:\.[0-9]+)?)|(?<deg>[0-9]+(?:\.[0-9]+)?)°\s*(?:(?<min>[0-9]+(?:\.[0-9]+)?)'\s*(?:(?<sec>[0-9]+(?:\.[0-9]+)?)""\s*)?)?(?<hemi>[NSEW]))$",
            RegexOptions.CultureInvariant);

        private GeoPoint(double latDegs, double lonDegs)
        {
            Latitude = latDegs;
            Longitude = lonDegs;
        }

        /// <summary>
        /// Geodetic latitude in degrees.
        /// </summary>
        public double Latitude { get; }

        /// <summary>
        /// Longitude in degrees.
        /// </summary>
        public double Longitude { get; }

        public static GeoPoint FromGeodetic(double lat, double lon, AngleUnits units)
        {
            return new GeoPoint(lat.ToAngle(units).Degs, lon.ToAngle(units).Degs);
        }

        /// <summary>
        /// Reads "latitude, longitude" in the invariant culture, as the position formatters write
        /// it. Text that is not a position gives false and a default point.
        /// </summary>
        public static bool TryParse(string text, out GeoPoint point, CharacterSubstitutionTable table)
        {
            point = default;
            if (text == null)
                return false;
            var parts = table.Substitute(text).Split(',');
            if (parts.Length != 2
                || !TryParseCoordinate(parts[0].Trim(), 'N', 'S', 90, out var lat)
                || !TryParseCoordinate(parts[1].Trim(), 'E', 'W', 180, out var lon))
                return false;
            point = new GeoPoint(lat, lon);
            return true;
        }

        private static bool TryParseCoordinate(string text, char positive, char negative, double limit, out double degs)
        {
            degs = 0;
            var match = s_Coordinate.Match(text);
            if (!match.Success)
                return false;
            if (match.Groups["signed"].Success)
            {
                degs = Number(match.Groups["signed"]);
            }
            else
            {
                var hemisphere = match.Groups["hemi"].Value[0];
                if (hemisphere != positive && hemisphere != negative)
                    return false;
                degs = Number(match.Groups["deg"]) + Number(match.Groups["min"]) / 60 + Number(match.Groups["sec"]) / 3600;
                if (hemisphere == negative)
                    degs = -degs;
            }
            return Math.Abs(degs) <= limit;
        }

        private static double Number(Group group) => group.Success ? double.Parse(group.Value, CultureInfo.InvariantCulture) : 0;
    }
}
