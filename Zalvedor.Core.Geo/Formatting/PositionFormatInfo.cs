namespace Zalvedor.Core.Geo.Formatting
{
    /// <summary>
    /// The strings used by position formatters.
    /// </summary>
    public class PositionFormatInfo
    {
        /// <summary>
        /// Each suffix ends in a space, which separates the parts. A custom suffix must bring its
        /// own spacing.
        /// </summary>
        public string DegreeSuffix { get; set; } = "\u00b0 ";

        public string MinuteSuffix { get; set; } = "' ";

        public string SecondSuffix { get; set; } = "\" ";

        /// <summary>
        /// Separator between latitude and longitude.
        /// </summary>
        public string LatLonSeparator { get; set; } = ", ";

        /// <summary>
        /// Abbreviated north, defaults to "N".
        /// </summary>
        public string North { get; set; } = "N";

        /// <summary>
        /// Abbreviated south, defaults to "S".
        /// </summary>
        public string South { get; set; } = "S";

        /// <summary>
        /// Abbreviated east, defaults to "E".
        /// </summary>
        public string East { get; set; } = "E";

        /// <summary>
        /// Abbreviated west, defaults to "W".
        /// </summary>
        public string West { get; set; } = "W";

        /// <summary>
        /// Private, so instances come only from CreateDefault or CreateFancy.
        /// </summary>
        private PositionFormatInfo()
        {
        }

        public static PositionFormatInfo CreateDefault()
        {
            return new PositionFormatInfo();
        }

        /// <summary>
        /// Swaps the ASCII minute and second marks for the prime and double prime characters. The
        /// degree suffix, separator and letters stay at their defaults.
        /// </summary>
        public static PositionFormatInfo CreateFancy()
        {
            return new PositionFormatInfo()
            {
                MinuteSuffix = "\u2032 ",
                SecondSuffix = "\u2033 "
            };
        }

        /// <summary>
        /// One shared, settable and mutable instance. Changing its properties affects every holder
        /// of this same object.
        /// </summary>
        public static PositionFormatInfo Default { get; set; } = CreateDefault();
    }
}
