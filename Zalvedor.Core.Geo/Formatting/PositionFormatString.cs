/*
 * Maps a format string to a position formatter and formats through it. The whole string must take
 * one of these shapes: a name of a shared format, or one of the letters D, F, M or S followed by
 * nothing or by unsigned decimal digits that give the precision. Anything else throws
 * FormatException.
 */
using System;
using System.Globalization;

namespace Zalvedor.Core.Geo.Formatting
{
    /// <summary>
    /// Format strings for positions: null, "" or "G" (Default), "I" (Invariant), and "D", "F", "M"
    /// and "S" (degrees, signed degrees, minutes, seconds), each with an optional precision, e.g.
    /// "M3".
    /// </summary>
    public static class PositionFormatString
    {
        public static string ToStringHelper<TLatLon>(TLatLon latlon, string format, IFormatProvider formatProvider) where TLatLon : IFormattablePosition
        {
            return Parse(format).Format(latlon, formatProvider);
        }

        private static IPositionFormat Parse(string format)
        {
            if (string.IsNullOrEmpty(format) || format == "G")
                return PositionFormat.Default;
            // Only these exact strings reach the shared formats, so "I2" falls through and the
            // switch rejects it.
            if (format == "I")
                return PositionFormat.Invariant;
            int? precision = null;
            if (format.Length > 1)
            {
                // NumberStyles.None allows digits only, so "D-1", "D+2" and "D 2" throw here, as
                // does "Dx".
                if (!int.TryParse(format.AsSpan(1), NumberStyles.None, CultureInfo.InvariantCulture, out var digits))
                    throw new FormatException($"Unknown position format string '{format}'");
                precision = digits;
            }
            switch (format[0])
            {
                // Without a precision each formatter uses its own default, which can differ from
                // the shared PositionFormat instances: "D" writes six decimals where
                // PositionFormat.Degrees writes seven.
                case 'D': return precision.HasValue ? new DegreePositionFormatter(precision.Value) : new DegreePositionFormatter();
                case 'F': return precision.HasValue ? new SignedDegreePositionFormatter(precision.Value) : new SignedDegreePositionFormatter();
                case 'M': return precision.HasValue ? new MinutePositionFormatter(precision.Value) : new MinutePositionFormatter();
                case 'S': return precision.HasValue ? new SecondPositionFormatter(precision.Value) : new SecondPositionFormatter();
                default: throw new FormatException($"Unknown position format string '{format}'");
            }
        }
    }
}
