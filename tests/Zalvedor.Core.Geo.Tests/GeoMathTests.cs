/*
 * Checks the latitude conversions of GeoMath through round trips and known values. It also checks
 * the MathX helpers for range normalisation, nullable inputs, clamping, rounding and angle units.
 */
using System;
using Xunit;

namespace Zalvedor.Core.Geo.Tests
{
    public class GeoMathTests
    {
        [Fact]
        public void LatitudesConvertBothWays()
        {
            // At 45°: tan β = b/a, tan ψ = (b/a)², each below 45° by about (1 - b/a)/2 and (1 - b²/a²)/2 radians.
            Assert.Equal(44.90379, GeoMath.LatitudeParametricDegFromLatitudeGeodeticDeg(45), 4);
            Assert.Equal(44.80758, GeoMath.LatitudeGeocentricDegFromLatitudeGeodeticDeg(45), 4);
            // Round trips must agree to ten decimal places, the known values above to four.
            Assert.Equal(45, GeoMath.LatitudeGeodeticDegFromLatitudeParametricDeg(GeoMath.LatitudeParametricDegFromLatitudeGeodeticDeg(45)), 10);
            Assert.Equal(45, GeoMath.LatitudeGeodeticDegFromLatitudeGeocentricDeg(GeoMath.LatitudeGeocentricDegFromLatitudeGeodeticDeg(45)), 10);
            // Parametric lies halfway between: geodetic to parametric to geocentric equals geodetic to geocentric.
            var parametric = GeoMath.LatitudeParametricDegFromLatitudeGeodeticDeg(30);
            Assert.Equal(GeoMath.LatitudeGeocentricDegFromLatitudeGeodeticDeg(30), GeoMath.LatitudeGeocentricDegFromLatitudeParametricDeg(parametric), 10);
            Assert.Equal(parametric, GeoMath.LatitudeParametricDegFromLatitudeGeocentricDeg(GeoMath.LatitudeGeocentricDegFromLatitudeGeodeticDeg(30)), 10);
        }

        /// <summary>
        /// Meridional latitude grows quickly toward the pole, with 89° giving over 271°, and the
        /// inverse must still return the input to eight decimal places.
        /// </summary>
        [Theory]
        [InlineData(45, 50.22747)]
        [InlineData(-60, -75.12340)]
        [InlineData(10, 9.98455)]
        [InlineData(89, 271.27491)]
        public void MeridionalLatitudeInvertsThroughTheNewtonStep(double geodetic, double meridional)
        {
            var m = GeoMath.LatitudeMeridionalDegFromLatitudeGeodeticDeg(geodetic);
            Assert.Equal(meridional, m, 4);
            Assert.Equal(geodetic, GeoMath.LatitudeGeodeticDegFromLatitudeMeridionalDeg(m), 8);
        }

        [Fact]
        public void MathXNormalisesIntoItsRanges()
        {
            // Results lie around zero rather than in 0 to 2π: 3π/2 comes back as -π/2.
            Assert.Equal(-Math.PI / 2, MathX.Modulo2Pi(3 * Math.PI / 2), 12);
            Assert.Equal(Math.PI / 2, MathX.Modulo2Pi(Math.PI / 2), 12);
            Assert.Equal(0.75, MathX.NormaliseZeroTo1(-0.25));
            // A value just below zero comes back as exactly 0, not as a number just under 1.
            Assert.Equal(0.0, MathX.NormaliseZeroTo1(-1e-17));
            Assert.Equal(0.5, MathX.NormaliseZeroTo1(2.5));
            Assert.Equal(270, MathX.NormaliseZeroTo360(-90));
            Assert.Equal(5, MathX.NormaliseZeroTo360(725));
            // -1 wraps to 6 when N is 7.
            Assert.Equal(6, MathX.NormaliseZeroToN(-1, 7));
            // A null input gives NaN here and for Deg, but Sqr returns null.
            Assert.True(double.IsNaN(MathX.NormaliseZeroTo360((double?)null)));
        }

        [Fact]
        public void MathXHelpers()
        {
            Assert.Equal(9, MathX.Sqr(-3));
            Assert.Null(MathX.Sqr((double?)null));
            Assert.Equal(180, MathX.Deg(Math.PI), 12);
            Assert.Equal(Math.PI, MathX.Rad(180.0), 12);
            Assert.True(double.IsNaN(MathX.Deg((double?)null)));
            Assert.Equal(3, 5.Limit(0, 3));
            Assert.Equal(0.0, (-1.0).Limit(0, 3));
            Assert.True(double.IsNaN(double.NaN.Limit(0, 3)));
            // Limit also takes strings; "m" sorts after "f" and is cut down to it.
            Assert.Equal("f", "m".Limit("a", "f"));
            Assert.Equal(1, MathX.MinMany(3, 1, 2));
            Assert.Equal(3f, MathX.MaxMany(3f, 1f, 2f));
            // An empty array gives NaN rather than throwing.
            Assert.True(double.IsNaN(MathX.MaxMany(new double[0])));
            // Halves round away from zero, 2.5 to 3 and -2.5 to -3, unlike the to-even default of
            // Math.Round.
            Assert.Equal(3, MathX.RoundToNearest(2.5));
            Assert.Equal(-3, MathX.RoundToNearest(-2.5));
            Assert.Equal(2, MathX.RoundToNearest(2.4));
        }

        /// <summary>
        /// Each value is a right angle in its unit: 90 × 60 minutes, 90 × 3600 seconds, π/2
        /// radians, and 1600 mils, a quarter of 6400.
        /// </summary>
        [Theory]
        [InlineData(90, AngleUnits.Degs)]
        [InlineData(5400, AngleUnits.Mins)]
        [InlineData(324000, AngleUnits.Secs)]
        [InlineData(Math.PI / 2, AngleUnits.Rads)]
        [InlineData(1600, AngleUnits.Mils)]
        public void ToAngleReadsEveryUnitAsDegrees(double value, AngleUnits units)
        {
            Assert.Equal(90, value.ToAngle(units).Degs, 12);
        }
    }
}
