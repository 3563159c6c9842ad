/*
 * Converts an angle in any of the five handled units to degrees once, at construction, so Degs is
 * the only stored value. Any other AngleUnits value throws.
 */
using System;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// An angle given in any of the AngleUnits, read back in degrees.
    /// </summary>
    public readonly struct Angle
    {
        public Angle(double value, AngleUnits units)
        {
            switch (units)
            {
                case AngleUnits.Degs: Degs = value; break;
                case AngleUnits.Mins: Degs = value / 60; break;
                case AngleUnits.Secs: Degs = value / 3600; break;
                case AngleUnits.Rads: Degs = MathX.Deg(value); break;
                // 6400 mils make a full turn, so 1600 mils give 1600 * 0.05625 = 90 degrees.
                case AngleUnits.Mils: Degs = value * (360.0 / 6400); break;
                default: throw new ArgumentOutOfRangeException(nameof(units));
            }
        }

        public double Degs { get; }
    }
}
