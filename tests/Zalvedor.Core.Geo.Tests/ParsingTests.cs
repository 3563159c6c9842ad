/*
 * Checks reading positions. Every formatter's output must parse back through SPoint.Parse and
 * GeoPoint.TryParse to within the last digit that formatter writes. The type converters must read
 * any of those forms and write the invariant one. Malformed or out-of-range text must be refused
 * by every entry point. It also covers the units of GeoPoint.FromGeodetic and GeoPlane on a small
 * ring.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using Xunit;
using Zalvedor.Core.Geo.Formatting;

namespace Zalvedor.Core.Geo.Tests
{
    public class ParsingTests
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly CharacterSubstitutionTable Table = new CharacterSubstitutionTable(CharacterSubstitutionTable.CharacterTableType.AcceptsAnything);

        /// <summary>
        /// Each tolerance is one unit of the last digit written, in degrees: four decimals of a
        /// minute is 1e-4/60, and whole seconds are 1/3600.
        /// </summary>
        public static TheoryData<IPositionFormat, double> Formatters => new TheoryData<IPositionFormat, double>
        {
            { PositionFormat.Invariant, 1e-7 },
            { PositionFormat.Degrees, 1e-7 },
            { PositionFormat.SignedDegrees, 1e-7 },
            { PositionFormat.Minutes, 1e-4 / 60 },
            { PositionFormat.MilliMinutes, 1e-3 / 60 },
            { PositionFormat.Seconds, 1.0 / 3600 },
            { PositionFormat.CentiSeconds, 1e-2 / 3600 },
            { new SecondPositionFormatter(1, PositionFormatInfo.CreateFancy(), true), 0.1 / 3600 },
            { new SignedDegreePositionFormatter(3, null, true), 1e-3 },
        };

        [Theory]
        [MemberData(nameof(Formatters))]
        public void WhatTheFormattersWriteParsesBack(IPositionFormat format, double precision)
        {
            var text = format.Format(SPoint.FromDegs(51.5, -0.1166667), Inv);
            var point = SPoint.Parse(text);
            Assert.Equal(51.5, point.GeodeticLatDegs, precision);
            Assert.Equal(-0.1166667, point.LonDegs, precision);
            Assert.True(GeoPoint.TryParse(text, out var geo, Table));
            Assert.Equal(51.5, geo.Latitude, precision);
            Assert.Equal(-0.1166667, geo.Longitude, precision);
        }

        [Fact]
        public void TheTypeConvertersTurnTextIntoPointsAndBack()
        {
            var converter = TypeDescriptor.GetConverter(typeof(SPoint));
            // A degrees-minutes-seconds string is accepted on the way in; on the way out the
            // converter always writes the invariant form.
            var point = (SPoint)converter.ConvertFromInvariantString("51° 30' 0\" N, 0° 7' 0\" W");
            Assert.Equal(51.5, point.GeodeticLatDegs, 1e-9);
            Assert.Equal(-7.0 / 60, point.LonDegs, 1e-9);
            var text = converter.ConvertToInvariantString(point);
            Assert.Equal("51.5000000,-0.1166667", text);
            // The written text keeps seven decimals, so the longitude read back is -0.1166667,
            // about 3e-8 away from -7/60.
            Assert.Equal(-0.1166667, ((SPoint)converter.ConvertFromString(text)).LonDegs, 1e-9);
            Assert.True(converter.GetCreateInstanceSupported());
            // CreateInstance takes boxed doubles under the keys Latitude and Longitude.
            var created = (SPoint)converter.CreateInstance(new Hashtable { ["Latitude"] = -33.5, ["Longitude"] = 151.25 });
            Assert.Equal(SPoint.FromDegs(-33.5, 151.25), created);

            var geoConverter = TypeDescriptor.GetConverter(typeof(GeoPoint));
            var geo = (GeoPoint)geoConverter.ConvertFromInvariantString("33.5000000° S, 151.2500000° E");
            Assert.Equal(GeoPoint.FromGeodetic(-33.5, 151.25, AngleUnits.Degs), geo);
            Assert.Equal("-33.5000000,151.2500000", geoConverter.ConvertToInvariantString(geo));
            Assert.Equal(geo, geoConverter.CreateInstance(new Hashtable { ["Latitude"] = -33.5, ["Longitude"] = 151.25 }));
        }

        [Fact]
        public void HemisphereLettersAndFancyMarksAreRead()
        {
            // 33° 30′ 36″ is 33.51°; W makes 151° 15.5' negative, giving -151.2583333°.
            var point = SPoint.Parse("33° 30′ 36″ S, 151° 15.5' W");
            Assert.Equal(-33.51, point.GeodeticLatDegs, 1e-9);
            Assert.Equal(-151.2583333, point.LonDegs, 1e-6);
            // The range limits themselves, -90 and 180, are accepted.
            Assert.True(GeoPoint.TryParse("-90, 180", out var pole, Table));
            Assert.Equal(GeoPoint.FromGeodetic(-90, 180, AngleUnits.Degs), pole);
        }

        /// <summary>
        /// Refused: empty text, one or three numbers, two latitudes, letters in the wrong order,
        /// latitude past 90, longitude past 180, words, and parts without a separating comma.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("51.5")]
        [InlineData("51.5, -0.1, 3")]
        [InlineData("51° N, 0° N")]
        [InlineData("51° E, 0° W")]
        [InlineData("91, 0")]
        [InlineData("0, 180.5")]
        [InlineData("north, west")]
        [InlineData("51° 30' N 0° 7' W")]
        public void TextThatIsNotAPositionIsRefused(string text)
        {
            Assert.False(GeoPoint.TryParse(text, out var point, Table));
            // A failed TryParse leaves the default point.
            Assert.Equal(default, point);
            Assert.Throws<FormatException>(() => SPoint.Parse(text));
            Assert.Throws<FormatException>(() => TypeDescriptor.GetConverter(typeof(GeoPoint)).ConvertFromInvariantString(text));
        }

        [Fact]
        public void FromGeodeticTakesAnyUnits()
        {
            // π/4 radians is 45° and 3090 minutes is 51.5°.
            var inRadians = GeoPoint.FromGeodetic(Math.PI / 4, -Math.PI / 2, AngleUnits.Rads);
            Assert.Equal(45, inRadians.Latitude, 1e-12);
            Assert.Equal(-90, inRadians.Longitude, 1e-12);
            var inMinutes = GeoPoint.FromGeodetic(3090, -7, AngleUnits.Mins);
            Assert.Equal(51.5, inMinutes.Latitude, 1e-12);
        }

        [Fact]
        public void GeoPlaneWorksOnSPoints()
        {
            // A ring of longitude/latitude corners, 2° wide and 1° high, counterclockwise.
            var ring = new[] { SPoint.FromDegs(50, 0), SPoint.FromDegs(50, 2), SPoint.FromDegs(51, 2), SPoint.FromDegs(51, 0) };
            // The ring covers 2 square degrees, and SignedArea reports -4 for it with this
            // winding.
            Assert.Equal(-4, GeoPlane.Instance.SignedArea(ring), 9);
            Assert.True(GeoPlane.Instance.PointInPolygon(SPoint.FromDegs(50.5, 1), ring));
            Assert.False(GeoPlane.Instance.PointInPolygon(SPoint.FromDegs(50.5, 3), ring));
            // The centroid of the rectangle is its middle, 50.5° N, 1° E.
            var centre = GeoPlane.Instance.Centroid(ring);
            Assert.Equal(50.5, centre.GeodeticLatDegs, 9);
            Assert.Equal(1, centre.LonDegs, 9);
        }
    }
}
