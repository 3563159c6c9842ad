using System;

namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// A latitude/longitude box, kept as whole ICU (1e-7 degree), so whole degrees read back exact.
    /// Longitudes are kept as given: a box whose east edge lies west of its west edge crosses the
    /// antimeridian.
    /// </summary>
    public readonly struct CylRect
    {
        private const double IcuPerDegree = 10_000_000.0;

        private readonly int _southICU, _northICU;

        public CylRect(double westDegrees, double southGeodeticDegrees, double eastDegrees, double northGeodeticDegrees)
        {
            WestICU = ToICU(westDegrees);
            _southICU = ToICU(southGeodeticDegrees);
            EastICU = ToICU(eastDegrees);
            _northICU = ToICU(northGeodeticDegrees);
        }

        private static int ToICU(double degrees) => (int)Math.Round(degrees * IcuPerDegree);

        public int WestICU { get; }
        public int EastICU { get; }

        public double WestDegrees => WestICU / IcuPerDegree;
        public double EastDegrees => EastICU / IcuPerDegree;
        public double SouthGeodeticDegrees => _southICU / IcuPerDegree;
        public double NorthGeodeticDegrees => _northICU / IcuPerDegree;

        /// <summary>
        /// A box whose south edge lies north of its north edge holds no point.
        /// </summary>
        public bool IsEmpty => _southICU > _northICU;
    }
}
