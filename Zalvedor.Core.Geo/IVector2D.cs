/*
 * Two-dimensional vector adding named X and Y components to the array.
 */
namespace Zalvedor.Core.Geo
{
    public interface IVector2D<out T> : IVector<T> where T : struct
    {
        T X { get; }
        T Y { get; }
    }
}
