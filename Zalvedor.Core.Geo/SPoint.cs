using System;
using System.ComponentModel;

using Zalvedor.Core.Geo.Formatting;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// A position as geodetic latitude and longitude in degrees.
    /// </summary>
    [TypeConverter(typeof(SPointConverter))]
    public readonly struct SPoint : IFormattablePosition
    {
        private SPoint(double latDegs, double lonDegs)
        {
            GeodeticLatDegs = latDegs;
            LonDegs = lonDegs;
        }

        public static SPoint FromDegs(double latDegs, double lonDegs) => new SPoint(latDegs, lonDegs);

        public double GeodeticLatDegs { get; }
        public double LonDegs { get; }

        public double Latitude => GeodeticLatDegs;
        public double Longitude => LonDegs;

        /// <summary>
        /// Reads a position as GeoPoint.TryParse does, and throws FormatException where it can't.
        /// </summary>
        public static SPoint Parse(string text)
        {
            if (!GeoPoint.TryParse(text, out var point, new CharacterSubstitutionTable(CharacterSubstitutionTable.CharacterTableType.AcceptsAnything)))
                throw new FormatException($"'{text}' is not a position");
            return FromDegs(point.Latitude, point.Longitude);
        }
    }
}
