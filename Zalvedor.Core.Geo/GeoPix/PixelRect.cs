namespace Zalvedor.Core.Geo.GeoPix
{
    /// <summary>
    ///     Pixel based rectangle (x, y, width, height)
    /// </summary>
    public struct PixelRect
    {
        /// <summary>
        ///     Left edge in pixels
        /// </summary>
        public int _x;

        /// <summary>
        ///     Top edge in pixels
        /// </summary>
        public int _y;

        /// <summary>
        ///     Width of the rectangle in pixels
        /// </summary>
        public int _width;

        /// <summary>
        ///     Height of the rectangle in pixels
        /// </summary>
        public int _height;

        /// <summary>
        ///     Creates and instance of <see cref="PixelRect" />
        /// </summary>
        public PixelRect(int x, int y, int width, int height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }
    }
}
