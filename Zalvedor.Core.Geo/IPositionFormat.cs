using System;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// A format provider that returns a string describing a position.
    /// </summary>
    public interface IPositionFormat
    {
        /// <summary>
        /// Returns a string describing a position.
        /// </summary>
        /// <param name="latDegs">Latitude in degrees.</param>
        /// <param name="lonDegs">Longitude in degrees.</param>
        /// <param name="formatProvider">The format provider, or null.</param>
        /// <returns>A string describing a position.</returns>
        string Format(double latDegs, double lonDegs, IFormatProvider formatProvider);
    }
}
