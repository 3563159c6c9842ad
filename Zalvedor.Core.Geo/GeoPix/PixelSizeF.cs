using System.Globalization;

namespace Zalvedor.Core.Geo.GeoPix
{
    /// <summary>
    ///     Floating point pixel based measurement type (width, height)
    /// </summary>
    public struct PixelSizeF
    {
        /// <summary>
        ///     Width of thing in pixels
        /// </summary>
        public float _width;

        /// <summary>
        ///     Height of thing in pixels
        /// </summary>
        public float _height;

        /// <summary>
        ///     Creates and instance of <see cref="PixelSizeF" />
        /// </summary>
        /// <param name="width">Width of the object being measured</param>
        /// <param name="height">Height of the object being measured</param>
        public PixelSizeF(float width, float height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        ///     Creates and instance of <see cref="PixelSizeF" />
        /// </summary>
        /// <param name="pt1">First bounding point of measurement</param>
        /// <param name="pt2">Second bounding point of measurement</param>
        public PixelSizeF(PixelPointF pt1, PixelPointF pt2)
        {
            // Same order rule as PixelSize: pt1 minus pt2, so the result can be negative.
            _width = pt1._x - pt2._x;
            _height = pt1._y - pt2._y;
        }

        /// <summary>
        ///     Width of something in pixels
        /// </summary>
        public float Width => _width;

        /// <summary>
        ///     Height of something in pixels
        /// </summary>
        public float Height => _height;

        /// <summary>
        ///     Converts the <see cref="PixelSizeF" /> to its string representation
        /// </summary>
        /// <returns>String representation of the <see cref="PixelSizeF" /></returns>
        public override string ToString()
        {
            // Uses invariant culture and exactly two decimals, so the text never depends on
            // locale. For example, 1.5 by 2 gives "1.50*2.00". Only the text is rounded; the
            // fields keep full precision.
            return _width.ToString("F2", CultureInfo.InvariantCulture) + "*" + _height.ToString("F2", CultureInfo.InvariantCulture);
        }
    }
}
