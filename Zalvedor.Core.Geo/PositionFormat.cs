/*
 * Extension methods that format any IFormattablePosition through an IPositionFormat or a format
 * string, plus shared formatter instances. Format passes the latitude and longitude to the
 * formatter and falls back to the current culture when no provider is given.
 */
using System;
using System.Globalization;

using Zalvedor.Core.Geo.Formatting;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// Extension class to provide string conversion methods
    /// </summary>
    public static class PositionFormat
    {
        public static string Format<TLatLon>(this IPositionFormat format, TLatLon latlon, IFormatProvider formatProvider = null) where TLatLon:IFormattablePosition
        {
            return format.Format(latlon.Latitude, latlon.Longitude, formatProvider ?? CultureInfo.CurrentCulture);
        }

        public static string ToString<TLatLon>(this TLatLon latlon, string format, IFormatProvider formatProvider = null) where TLatLon : IFormattablePosition
        {
            // PositionFormatString.ToStringHelper parses the format string and builds the output;
            // the provider is passed on as given, null included.
            return PositionFormatString.ToStringHelper(latlon, format, formatProvider);
        }

        public static string ToString<TLatLon>(this TLatLon latlon, IPositionFormat format, IFormatProvider formatProvider = null) where TLatLon: IFormattablePosition
        {
            return format.Format(latlon, formatProvider);
        }

        public static IPositionFormat Invariant { get; } = new InvariantPositionFormat();

        /// <summary>
        /// Each property is created once, and the same instance is returned on every read.
        /// </summary>
        public static DegreePositionFormatter Degrees { get; } = new DegreePositionFormatter(7);
        public static SignedDegreePositionFormatter SignedDegrees { get; } = new SignedDegreePositionFormatter(7);
        public static MinutePositionFormatter Minutes { get; } = new MinutePositionFormatter();
        public static MinutePositionFormatter MilliMinutes { get; } = new MinutePositionFormatter(3);
        public static SecondPositionFormatter Seconds { get; } = new SecondPositionFormatter();
        public static SecondPositionFormatter CentiSeconds { get; } = new SecondPositionFormatter(2);

        /// <summary>
        /// Settable and shared by all callers; its starting value is a separate instance from
        /// Seconds, built the same way.
        /// </summary>
        public static IPositionFormat Default { get; set; } = new SecondPositionFormatter();
    }
}
