namespace Zalvedor.Core.Geo
{
    /// <summary>
    /// An object that SpatialIndex&lt;T&gt; can index by its latitude/longitude box.
    /// </summary>
    public interface ISpatialObject
    {
        CylRect BoundingBox { get; }
    }
}
