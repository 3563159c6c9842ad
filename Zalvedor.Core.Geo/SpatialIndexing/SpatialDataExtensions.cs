using System.Collections.Generic;

namespace Zalvedor.Core.Geo.SpatialIndexing
{
    internal static class SpatialDataExtensions
    {
        /// <summary>
        /// The smallest envelope holding every item; an empty list gives Envelope.EmptyBounds.
        /// </summary>
        public static Envelope GetMinimumBoundingRect<T>(this List<T> items) where T : ISpatialData
        {
            var env = Envelope.EmptyBounds;
            foreach (var item in items)
            {
                env = item.Envelope.Extend(env);
            }
            return env;
        }
    }
}
