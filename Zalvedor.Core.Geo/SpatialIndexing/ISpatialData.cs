namespace Zalvedor.Core.Geo.SpatialIndexing
{
    /// <summary>
    /// Anything held in an R-tree: an entry or a node, each with its envelope.
    /// </summary>
    public interface ISpatialData
    {
        Envelope Envelope { get; }
    }
}
