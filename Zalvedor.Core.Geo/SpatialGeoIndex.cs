/*
 * Indexes objects by geographic bounding box in an R-tree, storing a box that crosses the
 * antimeridian as two envelopes. SpatialIndex<T> reads each object's BoundingBox and hands the
 * work to GeographicSpatialIndex<T>. That class turns a CylRect into one or two Envelope entries
 * in a GenericRTree. Add, AddRange, Remove and Search all use the same conversion. Each half of a
 * split object is stored as a separate entry flagged as straddling, and Remove must rebuild and
 * delete both halves. Search splits a crossing query box the same way and drops repeated objects
 * whenever straddling entries may be present.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using Zalvedor.Core.Geo.SpatialIndexing;

namespace Zalvedor.Core.Geo
{
    public class SpatialIndex<T> where T: ISpatialObject, IEquatable<T>
    {

        /// <summary>
        /// This is the bounder, so every Add and Remove reads the object's current BoundingBox. If
        /// that box changes while the object is indexed, Remove builds entries that differ in count
        /// or flags from the ones stored.
        /// </summary>
        private static CylRect GetBoundingBox(T spatialObject)
        {
            return spatialObject.BoundingBox;
        }

        /// <summary>
        /// The CylRect passed to the constructor is ignored. Nodes hold at most 20 entries.
        /// </summary>
        private GeographicSpatialIndex<T> _gsi = new GeographicSpatialIndex<T>(GetBoundingBox, 20);


        public SpatialIndex(CylRect rect)
        {
        }

        public void AddRange(IEnumerable<T> ts)
        {
            _gsi.AddRange(ts);
        }

        public void Add(T t)
        {
            // Objects with empty bounds are skipped here, but AddRange does not filter them.
            if (t.BoundingBox.IsEmpty)
            {
                return;
            }
            _gsi.Add(t);
        }

        public void Remove(T t)
        {
            _gsi.Remove(t);
        }

        /// <summary>
        /// Forwards to the inner search, which also splits a query rect that crosses the
        /// antimeridian and returns each matching object once.
        /// </summary>
        public IEnumerable<T> PossiblyIntersecting(in CylRect rect)
        {
            return _gsi.Search(rect);
        }
    }

    public class GeographicSpatialIndex<T>
    {
        /// <summary>
        /// Pairs an object with one of its envelopes. Equality ignores the envelope, so an entry is
        /// matched by its object and its half flag alone.
        /// </summary>
        private struct SpatialIndexEntry : ISpatialData<T>, IEquatable<SpatialIndexEntry>
        {
            private readonly Envelope _env;
            public readonly T t;
            /// <summary>
            /// Marks an entry that is one half of a split box. It is part of equality, so Delete
            /// can match each half.
            /// </summary>
            public readonly bool straddle;
            #region ISpatialData
            public SpatialIndexEntry(T item, Envelope envelope, bool straddles = false)
            {
                t = item;
                _env = envelope;
                straddle = straddles;
            }
            public T Key => t;

            public Envelope Envelope => _env;
            #endregion

            public override bool Equals(object? obj)
            {
                if (obj is SpatialIndexEntry sie)
                    return Equals(sie);
                return false;
            }

            public bool Equals(SpatialIndexEntry other)
            {
                return EqualityComparer<T>.Default.Equals(t, other.t) && straddle == other.straddle;
            }

            public override int GetHashCode()
            {
                // Only t and straddle are hashed, which keeps the hash consistent with Equals.
                var hashCode = -1054007853;
                hashCode = hashCode * -1521134295 + EqualityComparer<T>.Default.GetHashCode(t);
                hashCode = hashCode * -1521134295 + straddle.GetHashCode();
                return hashCode;
            }

            public static bool operator ==(SpatialIndexEntry left, SpatialIndexEntry right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(SpatialIndexEntry left, SpatialIndexEntry right)
            {
                return !(left == right);
            }
        }

        private Func<T, CylRect> _bounder;

        private GenericRTree<T, SpatialIndexEntry> _rt;

        /// <summary>
        /// Counts objects currently stored as two halves. While it is zero, an unsplit search skips
        /// deduplication.
        /// </summary>
        private int _duplicates;

        public GeographicSpatialIndex(Func<T, CylRect> bounder, int entriesPerNode = 20)
        {
            _bounder = bounder;
            _rt = new GenericRTree<T, SpatialIndexEntry>(entriesPerNode);
        }

        private int BoundsToEnvelopes(in CylRect bounds, out Envelope env1, out Envelope env2)
        {
            // East lying west of West means the box crosses the antimeridian. It is split into
            // [-180, East] and [West, 180].
            if (bounds.EastICU < bounds.WestICU)
            //Antimeridian-crossing
            {
                // When flagged as crossing, a box from West 170 to East -170 degrees gives [-180,
                // -170] here and [170, 180] below, both spanning the box's south to north.
                env1 = new Envelope(-180, bounds.SouthGeodeticDegrees, bounds.EastDegrees, bounds.NorthGeodeticDegrees);
                env2 = new Envelope(bounds.WestDegrees, bounds.SouthGeodeticDegrees, 180, bounds.NorthGeodeticDegrees);
                return 2;
            }
            else
            {
                env1 = new Envelope(bounds.WestDegrees, bounds.SouthGeodeticDegrees, bounds.EastDegrees, bounds.NorthGeodeticDegrees);
                env2 = default(Envelope);
                return 1;
            }
        }

        public void AddRange(IEnumerable<T> ts)
        {

            // Bulk loading applies only to an empty tree. Otherwise entries are inserted one by
            // one.
            if (_rt.Count == 0)//bulk load
                _rt.BulkLoad(ts.SelectMany(t => MakeEntries(t)).ToArray());
            else
                foreach (var t in ts)
                    Add(t);
        }

        /// <summary>
        /// Lazily builds the same entries Add would, so the bulk load and the one-by-one path store
        /// identical data.
        /// </summary>
        private IEnumerable<SpatialIndexEntry> MakeEntries(T thing)
        {
            var bounds = _bounder(thing);
            var count = BoundsToEnvelopes(bounds, out var env1, out var env2);
            var sie = new SpatialIndexEntry(thing, env1, count == 2);
            if (count == 1)
                yield return sie;
            else if (count == 2)
            {
                yield return sie;
                // This counter only increases during enumeration, so it relies on the sequence
                // being enumerated exactly once, as ToArray does.
                _duplicates++;
                yield return new SpatialIndexEntry(thing, env2, true);
            }

        }

        public void Add(T item)
        {
            var bounds = _bounder(item);
            var count = BoundsToEnvelopes(bounds, out var env1, out var env2);
            // With two envelopes, both halves carry the straddle flag, so Dedupe recognises
            // whichever half the tree returns first.
            var entry = new SpatialIndexEntry(item, env1, count == 2);
            _rt.Insert(entry);
            if (count == 2)
            {
                _rt.Insert(new SpatialIndexEntry(item, env2, true));
                ++_duplicates;
            }
        }

        public void Remove(T item)
        {
            var bounds = _bounder(item);
            var count = BoundsToEnvelopes(bounds, out var env1, out var env2);
            // Rebuilds the same entries Add made. The bounds must match those used at insertion,
            // or the count and flags differ and the stored halves are not matched.
            var entry = new SpatialIndexEntry(item, env1, count == 2);
            _rt.Delete(entry);
            if (count == 2)
            {
                entry = new SpatialIndexEntry(item, env2, true);
                _rt.Delete(entry);
                --_duplicates;
            }
        }

        public void Clear()
        {
            _rt.Clear();
        }

        public IEnumerable<T> Search(in CylRect bounds)
        {
            var count = BoundsToEnvelopes(bounds, out var env1, out var env2);
            var result = _rt.Search(env1);
            // A split query can hit both halves of one straddling object, so it always
            // deduplicates. An unsplit query can also span both halves, for example [-180, 180],
            // so it deduplicates whenever straddling objects are stored.
            if (count == 2)
                result = result.Concat(_rt.Search(env2));
            else if (_duplicates == 0)
                return result.Select(e => e.t);
            return Dedupe(result);
        }

        private IEnumerable<T> Dedupe(IEnumerable<SpatialIndexEntry> result)
        {
            // Only straddling entries can repeat, so only they are tracked. The set is created
            // lazily.
            HashSet<T>? collisions = null;
            foreach (var r in result)
            {
                if (r.straddle)//dateline straddle
                {
                    if (collisions == null)
                        collisions = new HashSet<T>();
                    // HashSet.Add returns false for an object already seen, so only the first half
                    // returned is yielded. Result order is otherwise kept, and non-straddling
                    // objects, which have a single entry, pass through unchecked.
                    if (collisions.Add(r.t))
                        yield return r.t;
                }
                else
                    yield return r.t;
            }
        }


    }
}
