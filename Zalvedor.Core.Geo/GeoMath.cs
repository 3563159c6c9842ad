using System;
using System.Linq;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// Parametric with B mapping, Geodetic straight up, Geocentric with G<para/>
    /// Parametric, Geodetic, Geocentric are all latitudes.<para/>
    /// Parametric is on the surface of a sphere that is inscribed to the ellipsoid on its equator<para/>
    /// Geodetic is the surface of a sphere circumscribed around the ellipsoid, both poles to equator<para/>
    /// Geocentric is a circle on a cross-section through the poles through the center of the ellipsoid
    /// </summary>
    public static class GeoMath
    {
        // Radius at equator,[m]
        public const double s_EllipsoidMajor = 6378137.0;
        // Radius at poles, [m]
        public const double s_EllipsoidMinor = 6356752.3142;
        // Ratio of polar to equatorial radius
        public const double s_EllipsoidOblate = 0.99664718932816906;

        // WGS 84 standard
        public const double s_WGS84_Major = 6378137;
        /// <summary>
        /// Same values as the ellipsoid radii above; both sets must change together.
        /// </summary>
        public const double s_WGS84_Minor = 6356752.3142;
        // intermediate values in projection;
        public const double s_dEllipsoidExcSqr = 0.006694380004260835; // eccenticity squared;
        /// <summary>
        /// Meridian-arc series coefficients in powers of eccentricity squared; A0 is just below 1
        /// and the rest shrink quickly.
        /// </summary>
        public const double s_dMAR_A0 = 0.9983242984492565;
        public const double s_dMAR_A2 = 0.0025146070658313307;
        public const double s_dMAR_A4 = 0.0000026390466054977716;
        public const double s_dMAR_A6 = 0.0000000034180461082234063;

        /// <summary>
        /// Get latitude Geodetic from Latitude Parametric
        /// </summary>
        /// <param name="latParametricDeg"></param>
        /// <returns>Latitude Geodetic in degrees</returns>
        public static double LatitudeGeodeticDegFromLatitudeParametricDeg(double latParametricDeg) { return MathX.Deg(Math.Atan(Math.Tan(MathX.Rad(latParametricDeg)) / s_EllipsoidOblate)); }
        /// <summary>
        /// Get latitude Geodetic from Latitude Geocentric
        /// </summary>
        /// <param name="latGeocentricDeg"></param>
        /// <returns>Latitude Geodetic in degrees</returns>
        public static double LatitudeGeodeticDegFromLatitudeGeocentricDeg(double latGeocentricDeg) { return MathX.Deg(Math.Atan(Math.Tan(MathX.Rad(latGeocentricDeg)) / (s_EllipsoidOblate * s_EllipsoidOblate))); }
        /// <summary>
        /// Get latitude Parametric from Latitude Geodetic
        /// </summary>
        /// <param name="latGeodeticDeg"></param>
        /// <returns>Latitude Parametric in degrees</returns>
        public static double LatitudeParametricDegFromLatitudeGeodeticDeg(double latGeodeticDeg) { return MathX.Deg(Math.Atan(Math.Tan(MathX.Rad(latGeodeticDeg)) * s_EllipsoidOblate)); }
        /// <summary>
        /// Get latitude Geodetic from Latitude Meridional
        /// </summary>
        /// <param name="latMeridional"></param>
        /// <returns>Latitude Geodetic in degrees</returns>
        public static double LatitudeGeodeticDegFromLatitudeMeridionalDeg(double latMeridional)
        {
            // Work on the absolute value and restore the sign at the end, since the mapping is
            // odd-symmetric.
            bool bIsNegative = latMeridional < 0.0;
            double dPhi = MathX.Rad(bIsNegative ? -latMeridional : latMeridional);
            // Gudermannian of the input: the exact answer on a sphere, used as the first guess.
            double dLatM = (Math.Atan(Math.Exp(dPhi)) - Math.PI / 4.0) * 2.0;

            // Now an iterative method...
            double dLimit;
            double dLatMAbs = Math.Abs(dLatM);
            // Tolerance loosens toward the pole because the isometric latitude grows without bound
            // there and the residual cannot be resolved as finely; the thresholds are radians
            // (0.34906 is about 20 degrees).
            if (dLatMAbs < 0.34906)
            {
                dLimit = 1e-15;
            }
            else if (dLatMAbs < 1.5533)
            {
                dLimit = 1e-13;
            }
            else if (dLatMAbs < 1.5706218)
            {
                dLimit = 1e-11;
            }
            else
            {
                dLimit = 1e-9;
            }
            // Newton iteration on f(lat) = isometric latitude of lat minus dPhi, starting from the
            // spherical inverse; capped at 10 passes, so the last estimate is returned even if the
            // tolerance was not met.
            for (int iIterate = 0; iIterate < 10; iIterate++)
            {
                double dSinPhi = Math.Sin(dLatM);
                double dNum = s_dEllipsoidExcSqr * dSinPhi * dSinPhi;
                // Isometric latitude of the current guess, with the eccentricity term expanded as
                // e² sin φ (1 + e² sin² φ/3 + e⁴ sin⁴ φ/5).
                double dTemp = Math.Log(Math.Tan(Math.PI / 4.0 + dLatM / 2.0)) - s_dEllipsoidExcSqr * dSinPhi * (1.0 + dNum * (1.0 / 3.0 + dNum / 5.0));
                double dResult = dPhi - dTemp;
                if (Math.Abs(dResult) < dLimit)
                {
                    break;
                }
                // The derivative (dTemp)
                double dDerivative = Math.Cos(dLatM) * (1.0 - s_dEllipsoidExcSqr * dSinPhi * dSinPhi) / Math.Pow(GeoPoint.EllipsoidOblatenessWGS84, 2.0);
                // Residual times cos(lat)(1 - e² sin²lat)/(1 - e²), the reciprocal of the
                // isometric-latitude slope, gives the Newton step in radians.
                double dStep = dResult * dDerivative;
                dLatM = dLatM + dStep;
            }
            return MathX.Deg(bIsNegative ? -dLatM : dLatM);
        }
        /// <summary>
        ///  Get latitude Meridional from Latitude Geodetic
        /// </summary>
        /// <param name="latGeodeticDeg"></param>
        /// <returns>Latitude Meridional in degrees</returns>
        public static double LatitudeMeridionalDegFromLatitudeGeodeticDeg(double latGeodeticDeg)
        {
            bool bIsNegative = latGeodeticDeg < 0.0;
            double dPhi = MathX.Rad(latGeodeticDeg < 0.0 ? -latGeodeticDeg : latGeodeticDeg);
            double dSinPhi = Math.Sin(dPhi);
            double dNum = s_dEllipsoidExcSqr * dSinPhi * dSinPhi;
            // Same series as the inverse; at the pole tan(π/2) makes the log very large, so inputs
            // of ±90 do not give a finite result.
            double dResult = Math.Log(Math.Tan(Math.PI / 4.0 + dPhi / 2.0)) - s_dEllipsoidExcSqr * dSinPhi * (1.0 + dNum * (1.0 / 3.0 + dNum / 5.0));
            return MathX.Deg(bIsNegative ? -dResult : dResult);
        }
        /// <summary>
        /// Get latitude Parametric from Latitude Geocentric
        /// </summary>
        /// <param name="latGeocentricDeg"></param>
        /// <returns>Latitude Parametric in degrees</returns>
        public static double LatitudeParametricDegFromLatitudeGeocentricDeg(double latGeocentricDeg) { return MathX.Deg(Math.Atan(Math.Tan(MathX.Rad(latGeocentricDeg)) / s_EllipsoidOblate)); }
        /// <summary>
        /// Get latitude Geocentric from Latitude Geodetic
        /// </summary>
        /// <param name="latGeodeticDeg"></param>
        /// <returns>Latitude Geocentric in degrees</returns>
        public static double LatitudeGeocentricDegFromLatitudeGeodeticDeg(double latGeodeticDeg) { return MathX.Deg(Math.Atan(Math.Tan(MathX.Rad(latGeodeticDeg)) * s_EllipsoidOblate * s_EllipsoidOblate)); }
        /// <summary>
        /// Get latitude Geocentric from Latitude Parametric
        /// </summary>
        /// <param name="latParametricDeg"></param>
        /// <returns>Latitude Geocentric in degrees</returns>
        public static double LatitudeGeocentricDegFromLatitudeParametricDeg(double latParametricDeg) { return MathX.Deg(Math.Atan(Math.Tan(MathX.Rad(latParametricDeg)) * s_EllipsoidOblate)); }
    }
}
