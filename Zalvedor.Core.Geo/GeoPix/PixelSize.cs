using System;

namespace Zalvedor.Core.Geo.GeoPix
{
    /// <summary>
    ///     Pixel based measurement type (width, height)
    /// </summary>
    public struct PixelSize : IEquatable<PixelSize>
    {
        /// <summary>
        ///     Width of thing in pixels
        /// </summary>
        public int _width;

        /// <summary>
        ///     Height of thing in pixels
        /// </summary>
        public int _height;

        /// <summary>
        ///     Creates and instance of <see cref="PixelSize" />
        /// </summary>
        /// <param name="widthAndHeight">
        ///     Width and height of the object being measured, use when width and height are the
        ///     same
        /// </param>
        public PixelSize(int widthAndHeight) : this(widthAndHeight, widthAndHeight)
        {
        }

        /// <summary>
        ///     Creates and instance of <see cref="PixelSize" />
        /// </summary>
        /// <param name="width">Width of the object being measured</param>
        /// <param name="height">Height of the object being measured</param>
        public PixelSize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        ///     Creates and instance of <see cref="PixelSize" />
        /// </summary>
        /// <param name="pt1">First bounding point of measurement</param>
        /// <param name="pt2">Second bounding point of measurement</param>
        public PixelSize(PixelPoint pt1, PixelPoint pt2)
        {
            // Width and height are pt1 minus pt2, so the order matters and either can be negative.
            // For example, (10,20) and (4,5) give 6*15, and swapping them gives -6*-15.
            _width = pt1._x - pt2._x;
            _height = pt1._y - pt2._y;
        }

        /// <summary>
        ///     Width of something in pixels
        /// </summary>
        public int Width => _width;

        /// <summary>
        ///     Height of something in pixels
        /// </summary>
        public int Height => _height;

        /// <summary>
        ///     Converts the <see cref="PixelSize" /> to its string representation
        /// </summary>
        /// <returns>String representation of the <see cref="PixelSize" /></returns>
        public override string ToString()
        {
            // Written as width*height with no spaces, e.g. "6*15".
            return $"{Width}*{Height}";
        }

        public override bool Equals(object obj)
        {
            return obj is PixelSize size && Equals(size);
        }

        public bool Equals(PixelSize other)
        {
            return _width == other._width &&
                   _height == other._height;
        }

        public override int GetHashCode()
        {
            // Both fields go into the hash with a fixed seed and multiplier, so equal sizes always
            // hash equally. The arithmetic wraps silently in the default unchecked context.
            var hashCode = -607065473;
            hashCode = hashCode * -1521134295 + _width.GetHashCode();
            hashCode = hashCode * -1521134295 + _height.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(PixelSize size1, PixelSize size2)
        {
            return size1.Equals(size2);
        }

        public static bool operator !=(PixelSize size1, PixelSize size2)
        {
            return !(size1 == size2);
        }

        /// <summary>
        /// Both sides are scaled by the same factor. A negative scale flips both signs, and
        /// overflow wraps unless the build checks arithmetic.
        /// </summary>
        public static PixelSize operator *(PixelSize size, int scale)
        {
            return new PixelSize(size._width * scale, size._height * scale);
        }

        /// <summary>
        /// This is implicit, so a PixelSize can be passed wherever a PixelRect is expected. It
        /// fills the first two PixelRect arguments with zero.
        /// </summary>
        public static implicit operator PixelRect(PixelSize sz)
        {
            return new PixelRect(0, 0, sz._width, sz._height);
        }
    }
}
