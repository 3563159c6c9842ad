/*
 * Three-dimensional vector with named X, Y, Z components and a length.
 */
namespace Zalvedor.Core.Geo
{
    public interface IVector3D<out T> : IVector<T> where T : struct
    {
        T X { get; }
        T Y { get; }
        T Z { get; }
        T Length { get; }
    }
}
