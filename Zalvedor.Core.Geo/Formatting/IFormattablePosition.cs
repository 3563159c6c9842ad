/*
 * Read-only latitude and longitude pair that a position can expose for formatting.
 */
namespace Zalvedor.Core.Geo.Formatting
{
    public interface IFormattablePosition
    {
        double Latitude { get; }
        double Longitude { get; }
    }
}
