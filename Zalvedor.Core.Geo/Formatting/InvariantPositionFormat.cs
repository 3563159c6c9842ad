/*
 * Formats a position as comma-joined latitude and longitude with seven fixed decimals, ignoring
 * the given provider.
 */
using System;

namespace Zalvedor.Core.Geo.Formatting
{
    internal sealed class InvariantPositionFormat : IPositionFormat
    {
        public string Format(double lat, double lon, IFormatProvider formatProvider)
        {
            return FormattableString.Invariant($"{lat:F7},{lon:F7}");
        }
    }
}
