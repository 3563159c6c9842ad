/*
 * Writes a position as whole degrees and decimal minutes with hemisphere letters, four minute
 * decimals by default. Each coordinate is split by ExtractFractionalMinutes, and the signed inputs
 * pick the cardinal letters.
 */
namespace Zalvedor.Core.Geo.Formatting
{
    public sealed class MinutePositionFormatter : PositionFormatter
    {
        public MinutePositionFormatter() : this(4)
        {
        }

        public MinutePositionFormatter(int precision, PositionFormatInfo formatInfo = null, bool addLeadingZeroes = false) : base(formatInfo, precision, addLeadingZeroes)
        {
        }

        protected override void FormatInternal(double lat, double lon, ref PositionBuilder pb)
        {
            ExtractFractionalMinutes(lat, out var latDegs, out var latMins);
            ExtractFractionalMinutes(lon, out var lonDegs, out var lonMins);

            pb.TwoDigits(latDegs);
            pb.Append(FormatInfo.DegreeSuffix);
            pb.TwoDigits(latMins);
            pb.Append(FormatInfo.MinuteSuffix);
            pb.LatCardinal(lat);
            pb.Append(FormatInfo.LatLonSeparator);
            pb.ThreeDigits(lonDegs);
            pb.Append(FormatInfo.DegreeSuffix);
            pb.TwoDigits(lonMins);
            pb.Append(FormatInfo.MinuteSuffix);
            pb.LonCardinal(lon);
        }

        /// <summary>
        /// The degrees are first turned into total minutes through AbsRound, then split. For
        /// example 12.5° gives 750 minutes, d = 750 / 60 = 12 by integer division, and m = 750 -
        /// 720 = 30.
        /// </summary>
        private void ExtractFractionalMinutes(double degs, out int d, out double m)
        {
            m = AbsRound(degs * 60, Precision);
            // The cast applies to m before the division, so this is integer division of the
            // truncated minutes.
            d = (int) m / 60;
            m = m - d * 60;
        }
    }
}
