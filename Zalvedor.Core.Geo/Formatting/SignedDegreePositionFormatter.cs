/*
 * Writes a position as signed decimal degrees joined by the separator, five decimals by default.
 */
namespace Zalvedor.Core.Geo.Formatting
{
    public sealed class SignedDegreePositionFormatter : PositionFormatter
    {
        public SignedDegreePositionFormatter() : this(5)
        {
        }

        public SignedDegreePositionFormatter(int precision, PositionFormatInfo formatInfo = null, bool addLeadingZeroes = false) : base(formatInfo, precision, addLeadingZeroes)
        {
        }

        protected override void FormatInternal(double lat, double lon, ref PositionBuilder pb)
        {
            // The signed values are passed straight through, with no suffix or cardinal letter, so
            // the minus sign alone marks south or west.
            pb.TwoDigits(lat);
            pb.Append(FormatInfo.LatLonSeparator);
            pb.ThreeDigits(lon);
        }
    }
}
