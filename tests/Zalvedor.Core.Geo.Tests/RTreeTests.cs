/*
 * These tests compare GenericRTree searches with a brute-force scan of the same boxes, filtered by
 * Envelope.Intersects. Trees are built by repeated Insert or by BulkLoad, then thinned by Delete
 * or emptied, with CheckIntegrity run after the larger changes. Fixed random seeds make every run
 * use the same boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zalvedor.Core.Geo.SpatialIndexing;

namespace Zalvedor.Core.Geo.Tests
{
    public class RTreeTests
    {
        /// <summary>
        /// A minimal ISpatialData entry; in MakeBoxes its Key equals its index, which lets
        /// assertions compare keys instead of boxes.
        /// </summary>
        private readonly struct Box : ISpatialData<int>
        {
            public Box(int key, Envelope envelope)
            {
                Key = key;
                Envelope = envelope;
            }

            public int Key { get; }
            public Envelope Envelope { get; }
        }

        /// <summary>
        /// Origins run from 0 to 999 and extents from 0 to 29, so some boxes have zero width or
        /// height.
        /// </summary>
        private static Box[] MakeBoxes(int count, int seed)
        {
            var random = new Random(seed);
            return Enumerable.Range(0, count).Select(i =>
            {
                double x = random.Next(0, 1000), y = random.Next(0, 1000);
                return new Box(i, new Envelope(x, y, x + random.Next(0, 30), y + random.Next(0, 30)));
            }).ToArray();
        }

        /// <summary>
        /// The queries cover a corner, a middle band, a box partly past the data, a single point
        /// with zero area, and a box that holds everything.
        /// </summary>
        private static readonly Envelope[] Queries =
        {
            new Envelope(0, 0, 100, 100),
            new Envelope(400, 300, 700, 900),
            new Envelope(950, 950, 2000, 2000),
            new Envelope(500, 500, 500, 500),
            new Envelope(-100, -100, 2000, 2000),
        };

        /// <summary>
        /// Both sides are sorted by key, so the tree may return its matches in any order.
        /// </summary>
        private static void AssertSearchesMatch(GenericRTree<int, Box> tree, IEnumerable<Box> held)
        {
            foreach (var query in Queries)
            {
                var expected = held.Where(b => query.Intersects(b.Envelope)).Select(b => b.Key).OrderBy(k => k);
                Assert.Equal(expected, tree.Search(query).Select(b => b.Key).OrderBy(k => k));
            }
        }

        [Fact]
        public void InsertSearchDeleteAndClear()
        {
            var boxes = MakeBoxes(400, 1);
            // The argument is the per-node capacity; six keeps nodes small, so 400 inserts force
            // many splits.
            var tree = new GenericRTree<int, Box>(6);
            foreach (var box in boxes)
                tree.Insert(box);
            tree.CheckIntegrity();
            Assert.Equal(400, tree.Count);
            // At six entries a node, 400 entries cannot fit in a shallow tree, so splits must have
            // raised the root at least three levels.
            Assert.True(tree.RootHeight >= 3);
            AssertSearchesMatch(tree, boxes);

            // The even keys are half of 0 to 399, which leaves 200 entries.
            var deleted = boxes.Where(b => b.Key % 2 == 0).ToList();
            foreach (var box in deleted)
                tree.Delete(box);
            tree.CheckIntegrity();
            Assert.Equal(200, tree.Count);
            AssertSearchesMatch(tree, boxes.Except(deleted));
            // Deleting an entry that is no longer held throws rather than being ignored.
            Assert.Throws<InvalidOperationException>(() => tree.Delete(deleted[0]));

            tree.Clear();
            Assert.Equal(0, tree.Count);
            Assert.Empty(tree.Search(new Envelope(-100, -100, 2000, 2000)));
        }

        [Fact]
        public void BulkLoadFindsWhatInsertFinds()
        {
            var boxes = MakeBoxes(400, 2);
            var bulk = new GenericRTree<int, Box>(6);
            bulk.BulkLoad(boxes.ToArray());
            Assert.Equal(400, bulk.Count);
            AssertSearchesMatch(bulk, boxes);
            // BulkLoad accepts only an empty tree; a second load into the filled tree throws.
            Assert.Throws<InvalidOperationException>(() => bulk.BulkLoad(boxes));

            // Insert still works after a bulk load, and this box falls inside Queries[0], from 0
            // to 100.
            bulk.Insert(new Box(1000, new Envelope(50, 50, 60, 60)));
            Assert.Contains(1000, bulk.Search(Queries[0]).Select(b => b.Key));
        }

        [Fact]
        public void DeletingEveryEntryOfASmallNodedTreeLeavesAnEmptyTree()
        {
            // Four entries a node allow one-child internal nodes; the root collapses past all of them.
            var boxes = MakeBoxes(60, 3);
            var tree = new GenericRTree<int, Box>(4);
            foreach (var box in boxes)
                tree.Insert(box);
            foreach (var box in boxes)
                tree.Delete(box);
            Assert.Equal(0, tree.Count);
            // Once every entry is gone, the height falls back to 0, the same as a new tree.
            Assert.Equal(0, tree.RootHeight);
            Assert.Empty(tree.Search(Queries[4]));
        }
    }
}
