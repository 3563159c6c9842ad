/*
 * Writes a position as degrees, minutes and seconds with hemisphere letters, with zero second
 * decimals by default. ExtractFractionalSeconds splits each coordinate, and the signed inputs
 * choose the cardinal letters.
 */
namespace Zalvedor.Core.Geo.Formatting
{
    public sealed class SecondPositionFormatter : PositionFormatter
    {
        public SecondPositionFormatter() : this(0)
        {
        }

        public SecondPositionFormatter(int precision, PositionFormatInfo formatInfo = null, bool addLeadingZeroes = false) : base(formatInfo, precision, addLeadingZeroes)
        {
        }

        protected override void FormatInternal(double lat, double lon, ref PositionBuilder pb)
        {
            ExtractFractionalSeconds(lat, out var latDegs, out var latMins, out var latSecs);
            ExtractFractionalSeconds(lon, out var lonDegs, out var lonMins, out var lonSecs);

            pb.TwoDigits(latDegs);
            pb.Append(FormatInfo.DegreeSuffix);
            pb.TwoDigits(latMins);
            pb.Append(FormatInfo.MinuteSuffix);
            pb.TwoDigits(latSecs);
            pb.Append(FormatInfo.SecondSuffix);
            pb.LatCardinal(lat);
            pb.Append(FormatInfo.LatLonSeparator);
            pb.ThreeDigits(lonDegs);
            pb.Append(FormatInfo.DegreeSuffix);
            pb.TwoDigits(lonMins);
            pb.Append(FormatInfo.MinuteSuffix);
            pb.TwoDigits(lonSecs);
            pb.Append(FormatInfo.SecondSuffix);
            pb.LonCardinal(lon);
        }

        /// <summary>
        /// All parts come from one AbsRound value in total seconds. For example 12.5125° gives
        /// 45045 seconds. Then m = 750 total minutes, d = 12, s = 45045 - 45000 = 45 and m = 750 %
        /// 60 = 30, giving 12° 30' 45".
        /// </summary>
        private void ExtractFractionalSeconds(double degs, out int d, out int m, out double s)
        {
            s = AbsRound(degs * 60 * 60, Precision);
            m = (int) s / 60;
            d = m / 60;
            // The seconds are taken from the total minutes before m is reduced modulo 60. Swapping
            // these two steps would subtract too little.
            s = s - m * 60;
            m = m % 60;
        }
    }
}
