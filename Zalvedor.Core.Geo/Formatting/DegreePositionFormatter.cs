/*
 * Writes a position as unsigned decimal degrees, each followed by the degree suffix and a
 * hemisphere letter, with six decimals by default.
 */
using System;

namespace Zalvedor.Core.Geo.Formatting
{
    public sealed class DegreePositionFormatter : PositionFormatter
    {
        public DegreePositionFormatter() : this(6)
        {
        }

        public DegreePositionFormatter(int precision, PositionFormatInfo formatInfo = null, bool addLeadingZeroes = false) : base(formatInfo, precision, addLeadingZeroes)
        {
        }

        protected override void FormatInternal(double lat, double lon, ref PositionBuilder pb)
        {
            // Absolute values go into the digits, and LatCardinal and LonCardinal take the signed
            // inputs, so the sign shows only as the hemisphere letter.
            pb.TwoDigits(Math.Abs(lat));
            pb.Append(FormatInfo.DegreeSuffix);
            pb.LatCardinal(lat);
            pb.Append(FormatInfo.LatLonSeparator);
            pb.ThreeDigits(Math.Abs(lon));
            pb.Append(FormatInfo.DegreeSuffix);
            pb.LonCardinal(lon);
        }
    }
}
