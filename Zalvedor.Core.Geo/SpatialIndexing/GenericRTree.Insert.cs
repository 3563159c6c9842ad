using System;

namespace Zalvedor.Core.Geo.SpatialIndexing
{
    public partial class GenericRTree<TKey, TEntry>
    {
        /// <summary>
        /// level counts down from the root: RootHeight puts an entry into a leaf, and a smaller
        /// level puts a node under a node of that depth.
        /// </summary>
        private void InsertOne<T>(in T entry, int level, bool reinsertAllowed) where T : ISpatialData
        {
            var target = (Node<T>)ChooseSubtree(Root, level, entry.Envelope);
            FinishInsert(target, entry, reinsertAllowed);
        }

        /// <summary>
        /// Forced reinsertion of the R*-tree (Beckmann, Kriegel, Schneider, Seeger 1990): the 30% of
        /// the children whose centres lie farthest from the node's centre are taken out and inserted
        /// again, closest first, at the node's own level; a second overflow then splits.
        /// </summary>
        private void ReInsert<T>(Node<T> node) where T : ISpatialData
        {
            var envelope = node.Envelope;
            var children = node.Children;
            children.Sort((a, b) => a.Envelope.DistanceTo(envelope).CompareTo(b.Envelope.DistanceTo(envelope)));
            int count = Math.Max(1, children.Count * 3 / 10);
            int keep = children.Count - count;
            var removed = children.GetRange(keep, count);
            children.RemoveRange(keep, count);
            RecalculateEnvelopesInPath(node);
            foreach (var child in removed)
            {
                // Reckoned for each child: a root split moves every node one level down.
                InsertOne(child, node.Level, false);
            }
        }
    }
}
