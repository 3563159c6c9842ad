/*
 * These tests cover SpatialIndex and GeographicSpatialIndex over CylRect boxes, where a west edge
 * greater than the east edge marks a box that wraps across the antimeridian. They check that bulk
 * AddRange and one-at-a-time Add find the same items, that a wrapping box is returned once from
 * queries on either side of 180 degrees, that it can be removed again, that empty boxes are
 * skipped, and that Clear leaves an index that can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Zalvedor.Core.Geo.Tests
{
    public class SpatialIndexTests
    {
        private sealed record Item(int Id, CylRect BoundingBox) : ISpatialObject;

        /// <summary>
        /// West 170 and east -170 make this box wrap across 180, covering 170 to 180 and -180 to
        /// -170.
        /// </summary>
        private static readonly Item Fiji = new Item(-1, new CylRect(170, -10, -170, 10));

        /// <summary>
        /// Boxes all over the globe; every third crosses the antimeridian.
        /// </summary>
        private static List<Item> MakeItems(int count)
        {
            var random = new Random(7);
            var items = new List<Item>();
            for (int i = 0; i < count; i++)
            {
                // West runs from -180 to 169 and south from -90 to 79, so a span of up to 9 more
                // stays within the globe.
                double west = random.Next(-180, 170), south = random.Next(-90, 80);
                // For every third item, east is drawn from -180 to -171, which usually puts it
                // below west, so the box wraps.
                double east = i % 3 == 0 ? random.Next(-180, -170) : west + random.Next(0, 10);
                items.Add(new Item(i, new CylRect(west, south, east, south + random.Next(0, 10))));
            }
            return items;
        }

        /// <summary>
        /// The queries are one on each side of 180, one that itself wraps from 178 to -178, the
        /// whole globe, and one at 0 to 40 that is far from Fiji.
        /// </summary>
        private static readonly CylRect[] Queries =
        {
            new CylRect(175, -5, 179, 5),
            new CylRect(-179, -5, -175, 5),
            new CylRect(178, -5, -178, 5),
            new CylRect(-180, -90, 180, 90),
            new CylRect(0, 0, 40, 40),
        };

        private static int[] Ids(IEnumerable<Item> items) => items.Select(i => i.Id).OrderBy(i => i).ToArray();

        [Fact]
        public void AddRangeAndAddFindTheSameItems()
        {
            var items = MakeItems(300);
            items.Add(Fiji);
            var bulk = new SpatialIndex<Item>(default);
            bulk.AddRange(items);
            var single = new SpatialIndex<Item>(default);
            foreach (var item in items)
                single.Add(item);
            foreach (var query in Queries)
                Assert.Equal(Ids(bulk.PossiblyIntersecting(query)), Ids(single.PossiblyIntersecting(query)));
            // The count equals the item count, so the whole-globe query returns each wrapping item
            // once, not once per side.
            Assert.Equal(items.Count, bulk.PossiblyIntersecting(Queries[3]).Count());
        }

        [Fact]
        public void ABoxCrossingTheAntimeridianIsFoundOnEitherSideOnceAndRemovedFromBoth()
        {
            var items = MakeItems(300);
            var index = new SpatialIndex<Item>(default);
            foreach (var item in items)
                index.Add(item);
            index.Add(Fiji);
            foreach (var query in Queries.Take(4))
                Assert.Single(index.PossiblyIntersecting(query), Fiji);
            Assert.DoesNotContain(Fiji, index.PossiblyIntersecting(Queries[4]));

            index.Remove(Fiji);
            foreach (var query in Queries.Take(4))
                Assert.DoesNotContain(Fiji, index.PossiblyIntersecting(query));
            // Each half is found again by its own side, even where the other half lies nearer.
            foreach (var crossing in items.Where(i => i.Id % 3 == 0))
                index.Remove(crossing);
            // Keys 0, 3, ..., 297 are 100 of the 300 items, so 200 remain, which is items.Count *
            // 2 / 3.
            Assert.Equal(items.Count * 2 / 3, index.PossiblyIntersecting(Queries[3]).Count());
        }

        [Fact]
        public void AnEmptyBoxIsSkippedByAdd()
        {
            var index = new SpatialIndex<Item>(default);
            // South 10 above north 0 makes the box empty, as the next line asserts.
            var empty = new Item(1, new CylRect(0, 10, 10, 0));
            Assert.True(empty.BoundingBox.IsEmpty);
            index.Add(empty);
            Assert.Empty(index.PossiblyIntersecting(new CylRect(-180, -90, 180, 90)));
        }

        [Fact]
        public void GeographicSpatialIndexSearchesAndClears()
        {
            // This index reads each item's box through the selector instead of through
            // ISpatialObject.
            var index = new GeographicSpatialIndex<Item>(i => i.BoundingBox, 8);
            index.AddRange(MakeItems(100));
            index.Add(Fiji);
            Assert.Contains(Fiji, index.Search(new CylRect(178, -5, -178, 5)));
            index.Clear();
            Assert.Empty(index.Search(new CylRect(-180, -90, 180, 90)));
            // After Clear the index accepts new items, and the one added item is the only match.
            index.Add(Fiji);
            Assert.Single(index.Search(new CylRect(-180, -90, 180, 90)));
        }
    }
}
