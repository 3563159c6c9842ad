/*
 * Pins the exact text each position formatter writes: the shared instances, the carry when
 * rounding reaches 60, hemisphere letters against signs, zero padding, prime marks,
 * culture-dependent decimal separators, and the format-string letters with and without precision.
 * It also lists the strings that must be refused.
 */
using System;
using System.Globalization;
using Xunit;
using Zalvedor.Core.Geo.Formatting;

namespace Zalvedor.Core.Geo.Tests
{
    public class FormattingTests
    {
        /// <summary>
        /// This struct declares no formatting members, so its ToString(format, provider) calls
        /// resolve to extension methods over IFormattablePosition.
        /// </summary>
        internal readonly struct Position : IFormattablePosition
        {
            public Position(double latitude, double longitude)
            {
                Latitude = latitude;
                Longitude = longitude;
            }

            public double Latitude { get; }
            public double Longitude { get; }
        }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// -0.1166667° is 7.000002' west, which every precision used here rounds to 7 minutes.
        /// </summary>
        private static readonly Position London = new Position(51.5, -0.1166667);

        [Fact]
        public void TheSharedFormattersWriteAPosition()
        {
            Assert.Equal("51° 30' 0\" N, 0° 7' 0\" W", PositionFormat.Seconds.Format(London, Inv));
            // Default writes the same text as Seconds.
            Assert.Equal("51° 30' 0\" N, 0° 7' 0\" W", London.ToString(PositionFormat.Default, Inv));
            Assert.Equal("51° 30' 0.00\" N, 0° 7' 0.00\" W", PositionFormat.CentiSeconds.Format(London, Inv));
            Assert.Equal("51.5000000° N, 0.1166667° W", PositionFormat.Degrees.Format(London, Inv));
            Assert.Equal("51.5000000, -0.1166667", PositionFormat.SignedDegrees.Format(London, Inv));
            // Invariant differs from SignedDegrees only in leaving out the space after the comma.
            Assert.Equal("51.5000000,-0.1166667", PositionFormat.Invariant.Format(London, Inv));
            Assert.Equal("51° 30.0000' N, 0° 7.0000' W", PositionFormat.Minutes.Format(London, Inv));
            Assert.Equal("51° 30.000' N, 0° 7.000' W", London.ToString(PositionFormat.MilliMinutes, Inv));
            Assert.Equal("51° 30.0000' N, 0° 7.0000' W", London.ToString("M", Inv));
        }

        [Fact]
        public void RoundingCarriesIntoTheNextUnit()
        {
            // 10.99999° is 659.9994' and rounds to 660', so 11° 0'.
            Assert.Equal("11° 0' N, 0° 0' E", new MinutePositionFormatter(0).Format(10.99999, 0, Inv));
            // 1.0166666° is 3659.99976" and rounds to 3660", so 1° 1' 0"; 10.9999999° carries to 11°.
            Assert.Equal("1° 1' 0\" N, 11° 0' 0\" E", PositionFormat.Seconds.Format(1.0166666, 10.9999999, Inv));
        }

        [Fact]
        public void SouthAndWestTakeTheirLettersOrTheSign()
        {
            // Negative latitude becomes S and positive longitude becomes E; SignedDegrees keeps
            // the minus sign instead.
            Assert.Equal("33° 30' 0\" S, 151° 15' 0\" E", PositionFormat.Seconds.Format(-33.5, 151.25, Inv));
            Assert.Equal("33.5000000° S, 151.2500000° E", PositionFormat.Degrees.Format(-33.5, 151.25, Inv));
            Assert.Equal("-33.5000000, 151.2500000", PositionFormat.SignedDegrees.Format(-33.5, 151.25, Inv));
        }

        [Fact]
        public void LeadingZeroesPadTheWholeParts()
        {
            // Padding gives latitude degrees two whole digits, longitude degrees three, and
            // minutes and seconds two, matching TwoDigits and ThreeDigits.
            Assert.Equal("51° 30' 00\" N, 000° 07' 00\" W", new SecondPositionFormatter(0, null, true).Format(London, Inv));
            Assert.Equal("05.50° N, 007.50° E", new DegreePositionFormatter(2, null, true).Format(5.5, 7.5, Inv));
            Assert.Equal("5.50° N, 7.50° E", new DegreePositionFormatter(2).Format(5.5, 7.5, Inv));
            // 0.0583333° is 3.5', written "03.5" with one decimal.
            Assert.Equal("05° 03.5' N, 000° 00.0' E", new MinutePositionFormatter(1, null, true).Format(5.0583333, 0, Inv));
        }

        [Fact]
        public void FancyInfoWritesPrimeMarks()
        {
            var fancy = PositionFormatInfo.CreateFancy();
            // Fancy info swaps the apostrophe and the quote for the prime and double prime; the
            // degree sign stays the same.
            Assert.Equal("51° 30′ 0″ N, 0° 7′ 0″ W", new SecondPositionFormatter(0, fancy).Format(London, Inv));
            Assert.Equal("51° 30.0′ N, 0° 7.0′ W", new MinutePositionFormatter(1, fancy).Format(London, Inv));
        }

        [Fact]
        public void NumbersFollowTheCulture()
        {
            var german = CultureInfo.GetCultureInfo("de-DE");
            Assert.Equal("51,5000000° N, 0,1166667° W", PositionFormat.Degrees.Format(London, german));
            // Invariant ignores the provider and keeps the point as the decimal separator.
            Assert.Equal("51.5000000,-0.1166667", PositionFormat.Invariant.Format(London, german));

            // CurrentCulture belongs to the test thread and is restored in finally even when an
            // assertion fails, so later tests see the old culture.
            var saved = CultureInfo.CurrentCulture;
            try
            {
                // No provider means the caller's culture.
                CultureInfo.CurrentCulture = german;
                Assert.Equal("51° 30,0000' N, 0° 7,0000' W", PositionFormat.Minutes.Format(London));
                // F1 is signed degrees with one decimal, so -0.1166667 gives -0,1.
                Assert.Equal("51,5, -0,1", London.ToString("F1"));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        /// <summary>
        /// A bare letter takes the formatter's own default precision, not the shared instances'
        /// settings: six decimals for D, five for F, four for M and none for S.
        /// </summary>
        [Theory]
        [InlineData(null, "51° 30' 0\" N, 0° 7' 0\" W")]
        [InlineData("", "51° 30' 0\" N, 0° 7' 0\" W")]
        [InlineData("G", "51° 30' 0\" N, 0° 7' 0\" W")]
        [InlineData("I", "51.5000000,-0.1166667")]
        [InlineData("D", "51.500000° N, 0.116667° W")]
        [InlineData("D2", "51.50° N, 0.12° W")]
        [InlineData("F", "51.50000, -0.11667")]
        [InlineData("F1", "51.5, -0.1")]
        [InlineData("M", "51° 30.0000' N, 0° 7.0000' W")]
        [InlineData("M1", "51° 30.0' N, 0° 7.0' W")]
        [InlineData("S", "51° 30' 0\" N, 0° 7' 0\" W")]
        [InlineData("S2", "51° 30' 0.00\" N, 0° 7' 0.00\" W")]
        public void FormatStringsPickTheFormatter(string format, string expected)
        {
            Assert.Equal(expected, London.ToString(format, Inv));
        }

        [Theory]
        [InlineData("X")]
        [InlineData("I2")]
        [InlineData("Dx")]
        [InlineData("D-1")]
        public void UnknownFormatStringsThrow(string format)
        {
            Assert.Throws<FormatException>(() => London.ToString(format, Inv));
        }
    }
}
