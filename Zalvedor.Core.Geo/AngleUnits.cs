namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// Describes the units that an angle is measured in.
    /// </summary>
    public enum AngleUnits
    {
        /// <summary>
        /// Angle is measured in degrees.
        /// </summary>
        Degs,
        /// <summary>
        /// Angle is measured in minutes.
        /// </summary>
        Mins,
        /// <summary>
        /// Angle is measured in seconds.
        /// </summary>
        Secs,
        /// <summary>
        /// Angle is measured in radians.
        /// </summary>
        Rads,
        /// <summary>
        /// Angle is measured in mils.
        /// </summary>
        Mils,
    }
}
