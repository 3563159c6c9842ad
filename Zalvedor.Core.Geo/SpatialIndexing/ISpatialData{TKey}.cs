namespace Zalvedor.Core.Geo.SpatialIndexing
{
    /// <summary>
    /// An R-tree entry, found again by its key when it is deleted.
    /// </summary>
    public interface ISpatialData<out TKey> : ISpatialData
    {
        TKey Key { get; }
    }
}
