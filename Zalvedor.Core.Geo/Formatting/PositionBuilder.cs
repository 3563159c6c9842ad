/*
 * Builds one position's text piece by piece: a formatter appends literal marks, hemisphere letters
 * and numbers, and ToString returns the result. Numbers are written with the provider's culture,
 * optional zero padding to two or three whole digits, and the configured number of decimals.
 */
using System;
using System.Text;

namespace Zalvedor.Core.Geo.Formatting
{
    /// <summary>
    /// Collects the text of one position for a formatter.
    /// </summary>
    public struct PositionBuilder
    {
        /// <summary>
        /// This field is a reference, so copies of this struct append to the same text; a default
        /// instance has none and cannot append.
        /// </summary>
        private readonly StringBuilder _sb;
        private readonly PositionFormatInfo _formatInfo;
        private readonly IFormatProvider _formatProvider;
        private readonly int _precision;
        private readonly bool _addLeadingZeroes;

        internal PositionBuilder(PositionFormatInfo formatInfo, int precision, bool addLeadingZeroes, IFormatProvider formatProvider)
        {
            _sb = new StringBuilder();
            _formatInfo = formatInfo;
            _precision = precision;
            _addLeadingZeroes = addLeadingZeroes;
            _formatProvider = formatProvider;
        }

        public void Append(string text) => _sb.Append(text);

        /// <summary>
        /// Zero and negative zero both count as north, just as they count as east for longitude.
        /// </summary>
        public void LatCardinal(double lat) => _sb.Append(lat >= 0 ? _formatInfo.North : _formatInfo.South);

        public void LonCardinal(double lon) => _sb.Append(lon >= 0 ? _formatInfo.East : _formatInfo.West);

        public void TwoDigits(int value) => Whole(value, 2);

        public void TwoDigits(double value) => Decimal(value, 2);

        public void ThreeDigits(int value) => Whole(value, 3);

        public void ThreeDigits(double value) => Decimal(value, 3);

        /// <summary>
        /// With leading zeroes the whole part is padded to that many digits, e.g. "007".
        /// </summary>
        private string WholeFormat(int digits) => new string('0', _addLeadingZeroes ? digits : 1);

        private void Whole(int value, int digits) => _sb.Append(value.ToString(WholeFormat(digits), _formatProvider));

        private void Decimal(double value, int digits)
        {
            // With precision 0 the value is rounded to a whole number. Example: precision 2 with
            // two digits and padding on gives "00.00", so 5.5 becomes "05.50"; without padding,
            // "0.00" gives "5.50".
            var format = _precision > 0 ? WholeFormat(digits) + "." + new string('0', _precision) : WholeFormat(digits);
            _sb.Append(value.ToString(format, _formatProvider));
        }

        public override string ToString() => _sb.ToString();
    }
}
