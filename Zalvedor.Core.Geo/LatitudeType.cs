namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// The ways latitude can be measured. All three agree at the equator and the poles and differ
    /// between them.
    /// </summary>
    public enum LatitudeType
    {
        /// <summary>
        /// Measures the position as the angle between the normal or perpendicular through the point,
        /// and the equatorial plane.
        /// </summary>
        Geodetic,

        /// <summary>
        /// The true spherical angle between the equatorial plane and a line to the point from the center
        /// of the reference ellipsoid.
        /// </summary>
        Geocentric,

        /// <summary>
        /// Parametric or reduced latitude is defined by maintaining the angle in the equatorial plane as the longitude but measuring the latitude
        /// as if the ellipsoid were a sphere, by only scaling the z-coordinate when calculating latitude.
        /// </summary>
        Parametric
    }
}
