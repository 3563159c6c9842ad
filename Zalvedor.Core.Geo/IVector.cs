/*
 * Vector whose components, all of one value type, come as an array.
 */
namespace Zalvedor.Core.Geo
{
    public interface IVector<out T> where T : struct
    {
        T[] Components { get; }
    }
}
