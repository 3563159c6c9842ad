using System;
using System.Globalization;

namespace Zalvedor.Core.Geo.Formatting
{
    /// <summary>
    /// The base of the position formatters: each writes latitude and longitude through a
    /// PositionBuilder.
    /// </summary>
    public abstract class PositionFormatter : IPositionFormat
    {
        private readonly PositionFormatInfo _formatInfo;
        private readonly bool _addLeadingZeroes;

        protected PositionFormatter(PositionFormatInfo formatInfo, int precision, bool addLeadingZeroes)
        {
            _formatInfo = formatInfo;
            Precision = precision;
            _addLeadingZeroes = addLeadingZeroes;
        }

        /// <summary>
        /// A formatter built without info follows PositionFormatInfo.Default.
        /// </summary>
        public PositionFormatInfo FormatInfo => _formatInfo ?? PositionFormatInfo.Default;

        /// <summary>
        /// Decimal places of the last part written.
        /// </summary>
        public int Precision { get; }

        protected static double AbsRound(double value, int precision) => Math.Round(Math.Abs(value), precision);

        protected abstract void FormatInternal(double lat, double lon, ref PositionBuilder pb);

        public string Format(double lat, double lon, IFormatProvider formatProvider)
        {
            var pb = new PositionBuilder(FormatInfo, Precision, _addLeadingZeroes, formatProvider ?? CultureInfo.CurrentCulture);
            FormatInternal(lat, lon, ref pb);
            return pb.ToString();
        }
    }
}
