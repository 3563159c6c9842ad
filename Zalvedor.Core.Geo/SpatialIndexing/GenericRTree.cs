/*
 * Keeps an R-tree of keyed spatial entries: leaves hold entries, internal nodes hold child nodes,
 * and every node caches the envelope of its children and a link to its parent. FinishInsert adds
 * an item to a node. When the node overflows, it either reinserts or splits it in R* fashion and
 * passes the new sibling upward, and a split at the top grows a new root. Delete finds an entry by
 * key and overlapping envelope. It then removes underfull nodes on the path, puts their contents
 * back, and collapses single-child roots. BulkLoad packs a sorted array into a whole tree and
 * works only on an empty tree, while Search walks the tree with a pooled stack instead of
 * recursion.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Zalvedor.Core.Geo.SpatialIndexing
{
    /// <summary>
    /// A more generic R-Tree implementation.
    /// </summary>
    /// <remarks>
    /// 
    /// R tree, see Guttman.
    /// 
    /// </remarks>
    public partial class GenericRTree<TKey, TEntry> where TEntry : ISpatialData<TKey>
    {
        /// <summary>
        /// Compares keys when FindLeaf looks for the stored copy of an entry to delete; set once in
        /// the constructor.
        /// </summary>
        private IEqualityComparer<TKey> _comparer;
        /// <summary>
        /// Overflow limit: a node holding more children than this is reinserted or split by
        /// FinishInsert.
        /// </summary>
        private int _maxEntries;
        /// <summary>
        /// Underflow limit used by CondenseTree, as the smallest group size in Split, and as the
        /// lower bound CheckIntegrity enforces on every non-root node.
        /// </summary>
        private int _minEntries;

        // For debugging
        internal string ToSvg()
        {
            return ToSvg(Root);
        }
        // For debugging
        internal static string ToSvg(Node subtree)
        {
            var svg = new StringBuilder();
            svg.AppendLine(
@"<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE svg PUBLIC ""-//W3C//DTD SVG 1.1//EN""
  ""http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd"">
<?xml-stylesheet type=""text/css"" href=""rt.css"" ?>");
            // The viewBox is the subtree's own envelope, so the drawing is framed to exactly its
            // bounds; the flip-y group class is left to the stylesheet named in the header.
            svg.AppendLine($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='{subtree.Envelope.X1} {subtree.Envelope.Y1} {subtree.Envelope.Width} {subtree.Envelope.Height}'>");
            svg.AppendLine("<g class='flip-y'>");
            ToSvg(subtree, 0, svg);
            svg.AppendLine("</g></svg>");
            return svg.ToString();
        }

        /// <summary>
        /// Children are written before the node itself, so each node's outline comes after, and is
        /// drawn over, everything inside it. Leaf entries get class en tagged one level below their
        /// leaf, leaves get le, and internal nodes get in, with levels counted from the subtree
        /// top.
        /// </summary>
        private static void ToSvg(Node subtree, int level, StringBuilder sb)
        {
            string cls = null;
            if (subtree is Node<TEntry> leaf)
            {
                cls = $"en l-{level + 1}";
                foreach (var c in leaf.Children)
                {
                    WriteSvgRect(cls, c.Envelope, sb);
                }

                cls = $"le l-{level}";
            }
            else if (subtree is Node<Node> intern)
            {
                foreach (var c in intern.Children)
                {
                    ToSvg(c, level+1, sb);
                }

                cls = $"in l-{level}";
            }

            WriteSvgRect(cls, subtree.Envelope, sb);
        }

        private static void WriteSvgRect(string className, Envelope envelope, StringBuilder sb)
        {
            // A zero-sized envelope, such as a point entry, would give an invisible rect, so it is
            // drawn as a circle of radius 1 instead.
            if (envelope.Width == 0 && envelope.Height == 0)
            {
                sb.AppendLine($"<circle class='{className}' cx='{envelope.X1}' cy='{envelope.Y1}' r='1' />");
            }
            else
            {
                sb.AppendLine($"<rect class='{className}' x='{envelope.X1}' y='{envelope.Y1}' width='{envelope.Width}' height='{envelope.Height}' />");
            }
        }
        
        // For debugging
        internal void CheckIntegrity()
        {
            CheckIntegrity(this.Root, RootHeight);
        }

        /// <summary>
        /// height counts down from RootHeight, so every internal node must be met with height at
        /// least 1 and every leaf with height 0, which proves all leaves sit at the same depth.
        /// Each child's parent pointer must also point back to the node that lists it.
        /// </summary>
        private void CheckIntegrity(Node node, int height)
        {
            switch (node)
            {
                case Node<Node> intern:
                    {
                        if (height < 1)
                        {
                            throw new InvalidOperationException($"Internal node at leaf level {height}");
                        }

                        foreach (var c in intern.Children)
                        {
                            if (c.Parent != intern)
                            {
                                throw new InvalidOperationException("Invalid parent pointer");
                            }
                            CheckIntegrity(c, height - 1);
                        }

                        CheckIntegrity(intern);
                        break;
                    }
                case Node<TEntry> leaf:
                    {
                        if (height >= 1)
                        {
                            throw new InvalidOperationException($"Leaf node at internal level {height}");
                        }
                        CheckIntegrity(leaf);
                        break;
                    }
            }
        }

        /// <summary>
        /// The root is exempt from the child-count range because it may hold fewer than
        /// _minEntries. The stored envelope must equal one recomputed from the children, which
        /// catches any path where an envelope update was skipped.
        /// </summary>
        private void CheckIntegrity<T>(Node<T> node) where T : ISpatialData
        {
            if (node != Root)
            {
                if (node.ChildCount < _minEntries || node.ChildCount > _maxEntries)
                {
                    throw new InvalidOperationException($"Node has n={node.ChildCount} entries, should be {_minEntries} <= n <= {_maxEntries}");
                }
            }

            var computed = node.Children.GetMinimumBoundingRect();
            var actual = node.Envelope;
            if (!actual.Equals(computed))
            {
                throw new InvalidOperationException("Invalid bounding box");
            }
        }


        // State

        private Node Root { get; set; }
        /// <summary>
        /// Number of internal levels above the leaves, so 0 means Root is itself a leaf; entries
        /// are inserted at this level and Search sizes its stack from it.
        /// </summary>
        public int RootHeight { get; private set; }
        /// <summary>
        /// Insert and Delete adjust this by one, and PackLeaf adds each leaf's size during bulk
        /// loading.
        /// </summary>
        public int Count { get; private set; }


        // Search
        public IEnumerable<TEntry> Search(Envelope env) {
            return this.Search(Root, env);
        }

        /// <summary>
        /// Popping an internal frame pushes its continuation for the next sibling and then the
        /// child if it intersects env. That leaves at most one waiting frame per internal level
        /// plus the current node, so 2 * RootHeight + 1 cells are enough. Results are produced
        /// lazily, and the pooled array goes back to the pool when the enumeration ends or its
        /// enumerator is disposed.
        /// </summary>
        private IEnumerable<TEntry> Search(Node node, Envelope env)
        {
            // Iterative implementation
            int size = 2 * RootHeight + 1;
            using (var nodes = new ValueStack<(Node Node, int NextChild)>(size))
            {
                nodes.Push((node, 0));
                while (nodes.Count > 0)
                {
                    (node, var nextChild) = nodes.Pop();
                    switch (node)
                    {
                        case Node<TEntry> leaf:
                            foreach (TEntry entry in leaf.Children)
                            {
                                if (env.Intersects(entry.Envelope))
                                {
                                    yield return entry;
                                }
                            }
                            break;
                        case Node<Node> intern:
                            // The continuation goes in before the child so the child pops first,
                            // keeping the walk depth-first; at the last child index no
                            // continuation is pushed.
                            if (intern.ChildCount > nextChild + 1)
                            {
                                nodes.Push((node, nextChild + 1));
                            }

                            var child = intern.Children[nextChild];
                            if (env.Intersects(child.Envelope))
                            {
                                nodes.Push((child, 0));
                            }
                            break;
                    }
                }
            }
        }

        // Insert Logic


        /// <summary>
        /// Actually add it to the tree.
        /// </summary>
        /// <param name="entry">the data</param>
        public void Insert(in TEntry entry)
        {
            // Count is raised here, not in the level-based overload, so CondenseTree's
            // reinsertions through that overload leave Count unchanged.
            Insert(entry, RootHeight);
            Count++;
        }

        /// <summary>
        /// Sorts and packs the caller's array in place, changing its order. PackLeaf adds to Count
        /// for every slice it stores, so comparing Count with the input length afterwards confirms
        /// the slices covered the whole array.
        /// </summary>
        public void BulkLoad(TEntry[] entries)
        {
            if (Count > 0)
            {
                throw new InvalidOperationException("Cannot bulk-load when there is an existing tree");
            }

            int n = entries.Length;
            if (n == 0)
            {
                return;
            }
            if (n <= _maxEntries)
            {
                // Just one leaf node
                RootHeight = 0;
                Root = PackLeaf(null, entries, 0, n);
                if (Count != entries.Length)
                {
                    throw new InvalidOperationException("Postcondition failed");
                }
                return;
            }
            // h is significant: gives the "depth" of the whole thing
            // The basic idea is to recursively subdivide, so we start by dividing the entry set by maxEntries
            // That gives us e.g. n=1000, e=20 -> 50. Each of the subdivisions will have 20 entries, or perhaps fewer if it's the last one
            int h = (int)Math.Ceiling(Math.Log(n, _maxEntries));
            // With n = 1000 and _maxEntries = 20: h = ceil(log20 1000) = ceil(2.31) = 3, childSize
            // = 20^2 = 400 entries per child of the root, fullness = ceil(1000 / 400) = 3 root
            // children, and nSlices1 = floor(sqrt 3) = 1.
            int childSize = (int)Math.Pow(_maxEntries, h - 1);
            int fullness = (int)Math.Ceiling((double)n / childSize);
            int nSlices1 = (int)Math.Floor(Math.Sqrt(fullness));
            // This presort by center X gives Pack its first order; Pack then re-sorts each strip
            // by X or Y depending on the level.
            Array.Sort(entries, Comparers<TEntry>.MidXComparer);
            // h-1 because Pack is called with the child height, and we subdivide once before calling
            RootHeight = h - 1;
            // In the 1000-entry example, the run becomes three children of 334, 334 and 332
            // entries. Each of them is re-sorted by center Y and cut into 20 leaves of up to 17
            // entries.
            Root = Pack(null, entries, 0, n, h, nSlices1, fullness);
            if (Count != entries.Length)
            {
                throw new InvalidOperationException("Postcondition failed");
            }
        }

        private static void ThrowBecauseMustBePositive(string arg)
        {
            throw new ArgumentException("Must be positive", arg);
        }

        /// <summary>
        /// Builds the subtree for entries[sliceStart, sliceStart + sliceCount), returning a node
        /// whose leaves lie h - 1 levels below it. maxChildren caps how many children this node
        /// gets, and nSlices sets how many strips the run is first cut into. Recursive calls pass
        /// nSlices 1 and maxChildren _maxEntries.
        /// </summary>
        private Node Pack(
            Node<Node>? parent, 
            TEntry[] entries, 
            int sliceStart, int sliceCount,
            int h,
            int nSlices,
            int maxChildren)
        {
            // We should terminate before
            if (sliceCount <= 0) ThrowBecauseMustBePositive(nameof(sliceCount));
            if (nSlices <= 0) ThrowBecauseMustBePositive(nameof(nSlices));
            if (maxChildren <= 0) ThrowBecauseMustBePositive(nameof(maxChildren));

            // This method is only called when there is an internal node
            // i.e. head is not a leaf
            if (sliceCount <= maxChildren)
            {
                // One of the children of head is internal
                if  (h > 1)
                {
                    // A run that fits in one node still needs the full height below it, so while h
                    // > 1 it is wrapped in a single-child internal node and packed one level
                    // lower; this keeps every leaf at the same depth.
                    Node<Node> node = new Node<Node>(parent, new List<Node>(this._maxEntries + 1));
                    var childItem = Pack(node, entries, sliceStart, sliceCount, h - 1, nSlices, maxChildren);
                    node.AddChild(childItem);
                    return node;
                }
                else
                {
                    return PackLeaf(parent, entries, sliceStart, sliceCount);
                }
            }
            // Entries per child, ceil(sliceCount / maxChildren); for example 334 entries over 20
            // children gives 17.
            int childSliceSize = (sliceCount + maxChildren - 1) / maxChildren;
            // With nSlices 1 the whole run is one strip; otherwise each strip holds nSlices
            // children's worth. For example, 2000 entries with nSlices 2 and maxChildren 5 give
            // childSliceSize 400 and strips of 800, 800 and 400, which yield 2, 2 and 1 children.
            int childSlices = nSlices == 1 ? sliceCount : nSlices * childSliceSize;

            var tree = new Node<Node>(parent, new List<Node>(this._maxEntries + 1));

            foreach ( (int start, int count) in new Partitioner(sliceStart, sliceStart + sliceCount, childSlices))
            {
                // The axis follows the parity of RootHeight - h + 1, even for center X and odd for
                // center Y, so consecutive levels alternate. BulkLoad has already set RootHeight
                // to its final value, so in the 1000-entry example the top cut (h = 3, RootHeight
                // = 2) sorts by X and the next by Y.
                var comparer = ((RootHeight - h + 1) & 1) == 0 ? Comparers<TEntry>.MidXComparer : Comparers<TEntry>.MidYComparer;
                Array.Sort(entries, start, count, comparer);

                foreach ((int subStart, int subCount) in new Partitioner(start, start + count, childSliceSize))
                {
                    // Below the top, children are packed with nSlices 1, so each deeper node cuts
                    // its run into one strip of up to _maxEntries children.
                    var childItem = Pack(tree, entries, subStart, subCount, h-1, 1, this._maxEntries);
                    tree.AddChild(childItem);
                }
            }
            return tree;
        }

        /// <summary>
        /// Grows the envelope while copying, so the constructor that takes a ready envelope can be
        /// used without a second pass over the children.
        /// </summary>
        private Node PackLeaf(Node<Node>? parent, TEntry[] entries, int sliceStart, int sliceCount)
        {
            var children = new List<TEntry>(this._maxEntries + 1);
            var env = Envelope.EmptyBounds;
            for (int i = sliceStart; i < sliceStart + sliceCount; ++i)
            {
                env = entries[i].Envelope.Extend(env);
                children.Add(entries[i]);
            }
            Count += sliceCount;

            return new Node<TEntry>(parent, children, env);
        }

        /// <summary>
        /// level gives the depth of the node that receives entry. Entries come in at RootHeight,
        /// and CondenseTree hands orphaned child nodes back at their old depth; reinsertion is
        /// always allowed on this path.
        /// </summary>
        internal void Insert<T>(in T entry, int level) where T : ISpatialData
        {
            InsertOne(entry, level, true);
        }

        /// <summary>
        /// Adds entry to the given node, which may be a leaf or an internal node, then repairs the
        /// tree upward. On overflow, a split's new sibling is added to the parent by a recursive
        /// call, so splits can cascade up to SplitRoot. Without overflow, the envelopes from this
        /// node to the root are recomputed.
        /// </summary>
        private void FinishInsert<T>(Node<T> leaf, in T entry, bool reinsertAllowed) where T : ISpatialData
        {
            leaf.AddChild(entry);
            // A node moved under an internal node needs its parent pointer updated, or later
            // upward walks such as RecalculateEnvelopesInPath and CondenseTree would follow its
            // old parent.
            if (entry is Node child && leaf is Node<Node> internNode)
            {
                child.SetParent(internNode);
            }

            if (leaf.Children.Count > _maxEntries)
            {
                var newNode = OverflowTreatment(leaf, reinsertAllowed);
                if (newNode != null)
                {
                    if (leaf.Parent != null)
                    {
                        FinishInsert(leaf.Parent, newNode, reinsertAllowed);
                    }
                    else
                    {
                        SplitRoot(newNode);
                    }
                }
            }
            else
            {
                RecalculateEnvelopesInPath(leaf);
            }
        }

        /// <summary>
        /// Reached only when the root itself split; the fresh root's constructor computes an
        /// envelope covering both halves, and the tree gains one level.
        /// </summary>
        private void SplitRoot(Node splitNode)
        {
            var oldRoot = Root;
            var newRoot = new Node<Node>(null, new List<Node>(this._maxEntries+1) { oldRoot, splitNode });
            oldRoot.SetParent(newRoot);
            splitNode.SetParent(newRoot);
            Root = newRoot;
            ++RootHeight;
        }

        /// <summary>
        /// Reinsertion is tried only for a non-root node and only when the caller allows it, and
        /// then null tells FinishInsert there is no sibling to place. Otherwise the node is split,
        /// and the new sibling is returned with its parent pointer already set but not yet listed
        /// in that parent, so the caller must add it.
        /// </summary>
        private Node? OverflowTreatment<T>(Node<T> node, bool reinsertAllowed) where T : ISpatialData
        {
            // Can try re-insert, which sometimes, but not always, avoids a split
            // This is not in the original Guttmann paper, so look it up in the R* one.
            if (node != Root && reinsertAllowed)
            {
                ReInsert(node);
                // No way to know that we didn't split anything
                return null;
            }

            if (node is Node<Node> intern)
            {
                var newInternNode = new Node<Node>(node.Parent, new List<Node>(this._maxEntries+1));
                Split(intern, newInternNode);
                return newInternNode;
            }
            else if (node is Node<TEntry> leaf)
            {
                var newLeafNode = new Node<TEntry>(node.Parent, new List<TEntry>(this._maxEntries + 1));
                Split(leaf, newLeafNode);
                return newLeafNode;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Recomputes each envelope from its children rather than extending it, following parent
        /// pointers up to the root, so envelopes can shrink as well as grow.
        /// </summary>
        private void RecalculateEnvelopesInPath<T>(Node<T> target) where T : ISpatialData
        {
            Node? curr = target;
            while (curr != null)
            {
                curr.RecalcBounds();
                curr = curr.Parent;
            }
        }

        /// <summary>
        /// Splits an overflowing node in R* style: choose an axis by margin, then the split
        /// position on it with the least overlap, and move every child from that position onward
        /// into newNode.
        /// </summary>
        private void Split<T>(Node<T> existing, Node<T> newNode) where T : ISpatialData
        {
            int min_K = _minEntries;
            // This simplifies to _maxEntries - _minEntries + 1, the largest first group that still
            // leaves _minEntries for the second out of _maxEntries + 1 children. With 20 and 7, k
            // runs from 7 to 14 and the second group shrinks from 14 to 7.
            int max_K = min_K + (_maxEntries - (2 * _minEntries) + 2) - 1;
            // ChooseToSplitOnX leaves the list in Y order, so it is re-sorted only when X wins;
            // when Y wins, ChooseSplitIndex already sees the right order.
            if (ChooseToSplitOnX(existing.Children, min_K, max_K))
            {
                existing.Children.Sort(Comparers<T>.X);
            }
            int kMin = ChooseSplitIndex(existing.Children, min_K, max_K);

            for (int i = kMin; i < existing.Children.Count; ++i)
            {
                newNode.AddChild(existing.Children[i]);
            }

            // The moved tail is dropped and the old node's envelope recomputed since it shrank;
            // newNode's envelope was already grown child by child through AddChild.
            existing.Children.RemoveRange(kMin, existing.Children.Count - kMin);

            existing.RecalcBounds();

            // Moved child nodes still point at the old node, so their parent pointers are
            // redirected.
            if (newNode is Node<Node> intern)
            {
                foreach (var x in intern.Children)
                {
                    x.SetParent(intern);
                }
            }
        }

        /// <summary>
        /// Boxes over the first k children and over the rest, in the list's current order; k = 7 of
        /// 21 children covers indices 0 to 6 and 7 to 20.
        /// </summary>
        private (Envelope Bb1, Envelope Bb2) GetGroupBoundingBoxes<T>(List<T> children, int k) where T : ISpatialData
        {
            var bb1 = Envelope.EmptyBounds;
            var bb2 = Envelope.EmptyBounds;
            int i = 0;
            for (; i < k; i++)
            {
                bb1 = children[i].Envelope.Extend(bb1);
            }
            for (; i < children.Count; ++i)
            {
                bb2 = children[i].Envelope.Extend(bb2);
            }
            return (bb1, bb2);
        }

        /// <summary>
        /// For each axis the children are sorted by low then high edge, and every allowed k gives
        /// the margin sum of the two group boxes. X is kept unless some Y split has a strictly
        /// smaller sum than the best X split, so ties favour X.
        /// </summary>
        private bool ChooseToSplitOnX<T>(List<T> children, int min_K, int max_K) where T : ISpatialData
        {
            double minMargin = double.PositiveInfinity;
            children.Sort(Comparers<T>.X);
            for (int k = min_K; k <= max_K; ++k)
            {
                var (bb1, bb2) = GetGroupBoundingBoxes(children, k);
                var margin = bb1.Margin + bb2.Margin;
                if (margin < minMargin)
                {
                    minMargin = margin;
                }
            }

            children.Sort(Comparers<T>.Y);
            for (int k = min_K; k <= max_K; ++k)
            {
                var (bb1, bb2) = GetGroupBoundingBoxes(children, k);
                if (bb1.Margin + bb2.Margin < minMargin)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks the k with the least overlap between the two group boxes, breaking ties by the
        /// least total area. On a full tie the earliest k stays, because both tests are strict.
        /// </summary>
        private int ChooseSplitIndex<T>(List<T> children, int min_K, int max_K) where T : ISpatialData
        {
            double minOverlap = double.PositiveInfinity;
            double minArea = double.PositiveInfinity;
            int k1 = min_K;

            for (int k = min_K; k <= max_K; ++k)
            {
                var (bb1, bb2) = GetGroupBoundingBoxes(children, k);
                // Check overlap and area
                var overlap = bb1.IntersectionArea(bb2);
                var area = bb1.Area + bb2.Area;

                if (overlap < minOverlap || overlap == minOverlap && area < minArea)
                {
                    minOverlap = overlap;
                    minArea = area;
                    k1 = k;
                }
            }

            return k1;
        }


        // Delete logic
        public void Delete(in TEntry entry)
        {
            (Node<TEntry>? tree, int childIndex) = FindLeaf(Root, entry);
            // FindLeaf descends only into children whose envelope intersects the entry's, so the
            // entry passed in must carry an envelope that overlaps its stored one. Matching is by
            // key through _comparer among overlapping envelopes, and the first match is removed.
            if (tree == null)
            {
                // An entry that can't be found raises an exception, leaving the tree and Count
                // unchanged.
                throw new InvalidOperationException();
            }

            // Only the one matched child is removed; other stored items with the same key stay.
            tree.Children.RemoveAt(childIndex);
            CondenseTree(tree);

            // CondenseTree can leave an internal root with a single child. Each such root is
            // dropped and its child promoted with RootHeight lowered, until the root has several
            // children or is a leaf.
            while (Root.ChildCount == 1 && Root is Node<Node> intern)
            {
                Node child = intern.Children[0];
                child.SetParent(null);
                Root = child;
                RootHeight--;
            }
            Count--;
        }

        /// <summary>
        /// Walks from the leaf that lost an entry up to the root. A node on the path with fewer
        /// than _minEntries children is unlinked from its parent and, if not empty, kept for
        /// reinsertion with its parent's depth; any other node gets its envelope recomputed.
        /// Reinsertion starts only after the root's envelope is fixed.
        /// </summary>
        private void CondenseTree(Node<TEntry> leaf)
        {
            Node tree = leaf;
            // Level counts parent hops, so this is the leaf's depth with the root at 0, and it
            // drops by one per step up.
            int level = leaf.Level;
            var reinsertions = new List<(Node Node, int Level)>();
            while (tree.Parent != null)
            {
                var parent = tree.Parent;
                if (tree.ChildCount < _minEntries)
                {
                    if (!parent.Children.Remove(tree))
                    {
                        throw new InvalidOperationException("Parent doesn't contain child");
                    }

                    if (tree.ChildCount > 0)
                    {
                        // Can still be entries or other nodes, insert at right level
                        reinsertions.Add((tree, level - 1));
                    }
                }
                else
                {
                    tree.RecalcBounds();
                }

                tree = parent;
                --level;
            }
            // Ending at a parentless node that isn't Root means the path ran through a detached
            // subtree.
            if (tree != Root)
            {
                throw new InvalidOperationException("Unrooted tree");
            }
            tree.RecalcBounds();
            foreach (var reinsert in reinsertions)
            {
                if (reinsert.Node is Node<TEntry> leafItem)
                {
                    foreach (var entry in leafItem.Children)
                    {
                        // These entries are still counted, so they go back in at the current leaf
                        // level through the overload that doesn't touch Count.
                        Insert(entry, RootHeight);
                    }
                }
                else if (reinsert.Node is Node<Node> internItem)
                {
                    // The children of an eliminated internal node go back under nodes of its depth.
                    foreach (var child in internItem.Children)
                    {
                        // reinsert.Level holds the parent's depth, so adding 1 gives the
                        // eliminated node's own depth: a node at depth 2 stored 1, and its
                        // children are inserted at level 2.
                        Insert(child, reinsert.Level + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Sibling envelopes can overlap, so a subtree that finds nothing returns null and the
        /// search goes on with the next intersecting sibling; (null, 0) means no match anywhere
        /// below node.
        /// </summary>
        private (Node<TEntry>?, int) FindLeaf(Node node, in TEntry entry)
        {
            switch (node)
            {
                case Node<Node> intern:
                    foreach (var child in intern.Children)
                    {
                        if (child.Envelope.Intersects(entry.Envelope)) {
                            var (tree, childIndex) = FindLeaf(child, entry);
                            if (tree != null)
                            {
                                return (tree, childIndex);
                            }
                        }
                    }
                    break;

                case Node<TEntry> leaf:
                    int i = 0;
                    foreach (var item in leaf.Children) 
                    {
                        if (_comparer.Equals(item.Key, entry.Key) && item.Envelope.Intersects(entry.Envelope))
                        {
                            return (leaf, i);
                        }
                        i++;
                    }
                    break;
            }
            return (null, 0);
        }


        /// <summary>
        /// Replaces the whole tree with one empty leaf; the constructor relies on this to create
        /// the first root.
        /// </summary>
        public void Clear()
        {
            Root = new Node<TEntry>(null, new List<TEntry>(this._maxEntries + 1));
            RootHeight = 0;
            Count = 0;
        }

        /// <summary>
        /// Descends height levels from src, choosing one child per level with ChooseSubtree_RStar,
        /// and returns the node reached, stopping early at a leaf; from Root with RootHeight it
        /// reaches leaf level.
        /// </summary>
        private Node ChooseSubtree(Node src, int height, in Envelope e)
        {
            while (height > 0)
            {
                switch (src)
                {
                    case Node<Node> intern:
                        src = this.ChooseSubtree_RStar(intern.Children, e);
                        break;
                    case Node<TEntry> leaf:
                        // Leaf node
                        return leaf;
                }
                height--;
            }
            return src;
        }

        /// <summary>
        /// nodes must be non-empty, since nodes[0] decides which rule applies, and every child at
        /// one level is the same kind in a balanced tree.
        /// </summary>
        private Node ChooseSubtree_RStar(List<Node> nodes, in Envelope e)
        {
            // Guttman had some complicated selection, but the point is basically that we
            // want to minimize overlaps when inserting into the bottom level, but we can do
            // a simpler selection when the minimum enlargement of this node needed.
            return nodes[0] is Node<TEntry>
                ? FindLeastOverlap(nodes, e)
                : FindLeastEnlargement(nodes, e);
        }

        /// <summary>
        /// This is also extremely costly. Must be a better way to approach it.
        /// </summary>
        /// <param name="nodes">all the nodes</param>
        /// <param name="index">this is the one being considered for insertion</param>
        /// <param name="other">this is the one being inserted - assume that the node is being despatched to this one.</param>
        private double CalcOverlapEnlargement(List<Node> nodes, int index, in Envelope other)
        {
            // Both the extended and the original envelope are compared with every sibling, so one
            // call is linear in the sibling count and FindLeastOverlap, calling it once per node,
            // is quadratic.
            double overlapEnlargement = 0;

            Envelope original = nodes[index].Envelope;
            Envelope newEnvelope = original.Extend(other);
            for (int j = 0; j < nodes.Count; j++)
            {
                if (j != index)
                {
                    overlapEnlargement +=
                        nodes[j].Envelope.IntersectionArea(newEnvelope)
                      - nodes[j].Envelope.IntersectionArea(original);
                }
            }

            return overlapEnlargement;
        }

        /// <summary>
        /// Ties on overlap growth are broken by area growth, and because that test uses &lt;=, a
        /// later node with equal overlap and equal growth replaces an earlier one; overlaps 0 and 0
        /// with growths 3 and 3 pick the second.
        /// </summary>
        private Node FindLeastOverlap(List<Node> nodes, in Envelope e)
        {
            double leastEnlargement = double.PositiveInfinity;
            double leastOverlap = double.PositiveInfinity;
            int index = -1;
            for (int i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                var original = node.Envelope.Area;
                var extended = node.Envelope.Extend(e).Area;
                var difference = extended - original;

                var enlargement = CalcOverlapEnlargement(nodes, i, e);
                if (enlargement < leastOverlap || (enlargement == leastOverlap && difference <= leastEnlargement))
                {
                    index = i;
                    leastOverlap = enlargement;
                    leastEnlargement = difference;
                }
            }
            return nodes[index];
        }

        /// <summary>
        /// Ties on area growth go to the smaller current area, and on a full tie the first node
        /// stays since both tests are strict; growths 4, 2, 2 with areas 10, 9, 5 pick the third.
        /// </summary>
        private Node FindLeastEnlargement(List<Node> nodes, in Envelope e)
        {
            double currentMin = double.PositiveInfinity;
            double leastArea = double.PositiveInfinity;
            int index = -1;
            int i = 0;
            foreach (var node in nodes)
            {
                var original = node.Envelope.Area;
                var extended = node.Envelope.Extend(e).Area;
                var difference = extended - original;
                if (difference < currentMin || (difference == currentMin && original < leastArea))
                {
                    index = i;
                    currentMin = difference;
                    leastArea = original;
                }
                i++;
            }
            return nodes[index];
        }

        // Boilerplate constructors

        public static int DefaultMaxEntries = 20;

        /// <summary>
        /// Static fields on a generic class, so each closed tree type has its own copy. This one is
        /// computed once at type initialization from DefaultMaxEntries' starting value: 20 * 35 /
        /// 100 = 7 by integer division. Changing DefaultMaxEntries later doesn't update it, and the
        /// constructors compute their own minimum from maxEntries.
        /// </summary>
        public static int DefaultMinEntries = DefaultMaxEntries * 35 / 100;

        public GenericRTree() : this(DefaultMaxEntries)
        {
        }

        public GenericRTree(IEqualityComparer<TKey> comparer) : this(DefaultMaxEntries, comparer) { }

        public GenericRTree(int maxEntries) : this(maxEntries, EqualityComparer<TKey>.Default)
        {
        }

        /// <summary>
        /// The minimum is 35% of maxEntries rounded down by integer division: 20 gives 7, 10 gives
        /// 3, 4 gives 1.
        /// </summary>
        public GenericRTree(int maxEntries, IEqualityComparer<TKey> comparer) : this(maxEntries * 35/100, maxEntries, comparer)
        {
        }

        /// <summary>
        /// A minimum of at most half the maximum keeps 2 * _minEntries &lt;= _maxEntries. The
        /// _maxEntries + 1 children of an overflowing node then always allow two groups of at least
        /// _minEntries, and max_K in Split is never below min_K.
        /// </summary>
        public GenericRTree(int minEntries, int maxEntries, IEqualityComparer<TKey> comparer)
        {
            _maxEntries = maxEntries;
            _minEntries = minEntries;

            if (_minEntries > _maxEntries / 2)
            {
                throw new ArgumentException("Minimum entries must be <= maximum entries / 2");
            }
            this._comparer = comparer;
            Clear();
        }

        /// <summary>
        /// Common base so an internal node can list children in one List&lt;Node&gt;; carries the
        /// cached envelope, which starts as EmptyBounds, and a parent link that is null for the
        /// root.
        /// </summary>
        internal abstract class Node : ISpatialData
        {
            protected Node(Node<Node>? parent)
            {
                Parent = parent;
            }

            protected Node()
            {
            }

            public Envelope Envelope { get; protected set; } = Envelope.EmptyBounds;

            public Node<Node>? Parent { get; private set; } = null;

            internal void SetParent(Node<Node>? intern)
            {
                Parent = intern;
            }

            /// <summary>
            /// Grows the envelope to also cover other and never shrinks it.
            /// </summary>
            public void Expand(in Envelope other)
            {
                Envelope = Envelope.Extend(other);
            }

            public abstract int ChildCount { get; }

            public abstract void RecalcBounds();
        }

        /// <summary>
        /// T is TEntry for a leaf and Node for an internal node, and the tree's type tests check
        /// for exactly these two closed types.
        /// </summary>
        internal class Node<T> : Node where T : ISpatialData
        {
            /// <summary>
            /// Takes the given envelope without checking it against the children; PackLeaf passes
            /// the one it built while copying.
            /// </summary>
            public Node(Node<Node>? parent, List<T> children, Envelope envelope) : base(parent)
            {
                Children = children;
                Envelope = envelope;
            }

            public Node(Node<Node>? parent, List<T> children) : base(parent)
            {
                Children = children;
                RecalcBounds();
            }

            public List<T> Children { get; private set; }

            /// <summary>
            /// Extends the envelope incrementally and leaves the child's parent pointer alone;
            /// callers set it for node children.
            /// </summary>
            internal void AddChild(in T child)
            {
                Children.Add(child);
                Envelope = Envelope.Extend(child.Envelope);
            }

            public override int ChildCount => Children.Count;

            public override void RecalcBounds()
            {
                Envelope = Children?.GetMinimumBoundingRect() ?? Envelope.EmptyBounds;
            }

            /// <summary>
            /// Depth found by following parent pointers, one step per level, with the root at 0.
            /// </summary>
            public int Level
            {
                get
                {
                    Node? node = this;
                    int level = 0;
                    while (node.Parent != null)
                    {
                        level++;
                        node = node.Parent;
                    }
                    return level;
                }
            }

            public static bool IsLeaf => typeof(T) == typeof(TEntry);

            public override string ToString()
            {
                return $"{(IsLeaf ? "Leaf" : "Directory")}, {ChildCount} children, {Envelope}";
            }
        }

        /// <summary>
        /// Fixed-capacity stack over an array rented from the shared ArrayPool; Dispose must run to
        /// return the array, which Search ensures with using.
        /// </summary>
        private struct ValueStack<T> : IDisposable
        {
            private static readonly ArrayPool<T> POOL = ArrayPool<T>.Shared;
            private int _sp;         // next free stack cell
            private int _size;
            private T[] _stack;         // goes e.g. _stack[_sp++] = term and term = _stack[--_sp];

            public ValueStack(int size)
            {
                _sp = 0;
                _size = size;
                // Rent can return a longer array, so the requested size, not the array length, is
                // the capacity Push enforces.
                _stack = POOL.Rent(size);
            }

            public int Count => _sp;

            public void Push(T thing)
            {
                if (_sp == _size)
                {
                    throw new InvalidOperationException("Full stack");
                }
                this._stack[_sp++] = thing;
            }

            /// <summary>
            /// Doesn't guard against an empty stack, so callers test Count first. The cell is
            /// cleared so the pooled array keeps no reference to popped items after it is returned.
            /// </summary>
            public T Pop()
            {
                var i = --_sp;
                var thing = _stack[i];
                _stack[i] = default;
                return thing;
            }

            public void Dispose()
            {
                if (_stack != null)
                {
                    POOL.Return(_stack);
                    _stack = null;
                }
            }
        }

        /// <summary>
        /// Enumerates consecutive (start, count) chunks of at most step items over [start, end);
        /// (0, 10, 4) yields (0, 4), (4, 4), (8, 2). GetEnumerator returns a copy of the struct, so
        /// foreach uses it directly.
        /// </summary>
        private struct Partitioner : IEnumerator<(int, int)>
        {
            int _start;
            int _end;
            int _size;
            int _count;

            public Partitioner(int start, int end, int step)
            {
                this._start = start;
                this._end = end;
                this._size = step;
                this._count = 0;
            }

            public Partitioner GetEnumerator() => this;

            public (int, int) Current => (_start, _count);

            object? IEnumerator.Current => Current;

            public void Dispose()
            {
            }

            /// <summary>
            /// A _count of 0 marks the first call, when _start is still the range start; later
            /// calls move past the previous chunk, and the last chunk is cut to what remains.
            /// </summary>
            public bool MoveNext()
            {
                if (_count == 0)
                {
                    // First
                    if (_start >= _end)
                    {
                        return false;
                    }
                }
                else
                {
                    _start += _count;
                    if (_start >= _end)
                    {
                        _count = 0;
                        return false;
                    }
                }

                _count = Math.Min(_size, _end - _start);
                return true;
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }
        }

        // So, it would be quite nice if these things could actuall be defined inside
        // method templates for a generic method.
        private static class Comparers<T> where T : ISpatialData
        {
            /// <summary>
            /// X and Y order by low edge then high edge and serve Split's List.Sort, while
            /// MidXComparer and MidYComparer order by center and serve BulkLoad and Pack; each T
            /// gets its own instances, built once.
            /// </summary>
            public static (double, double) Xs(in T item) => (item.Envelope.X1, item.Envelope.X2);
            public static (double, double) Ys(in T item) => (item.Envelope.Y1, item.Envelope.Y2);

            static int CompareLowThenHigh((double, double) a, (double, double) b)
            {
                var c = a.Item1.CompareTo(b.Item1);
                if (c == 0)
                {
                    return a.Item2.CompareTo(b.Item2);
                }
                return c;
            }

            public static Comparer<T> MidXComparer { get; } = Comparer<T>.Create((a, b)=>
                ((a.Envelope.X1 + a.Envelope.X2) / 2).CompareTo((b.Envelope.X1 + b.Envelope.X2) / 2));

            public static Comparer<T> MidYComparer { get; } = Comparer<T>.Create((a, b)=>
                ((a.Envelope.Y1 + a.Envelope.Y2) / 2).CompareTo((b.Envelope.Y1 + b.Envelope.Y2) / 2));

            public static Comparison<T> X { get; } = (a, b) => CompareLowThenHigh(Xs(a), Xs(b));

            public static Comparison<T> Y { get; } = (a, b) => CompareLowThenHigh(Ys(a), Ys(b));
        }
    }
}
