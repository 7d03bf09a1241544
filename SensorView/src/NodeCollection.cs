/*
 * Holds a node's ordered children and keeps each child's Parent in step with membership: Add
 * points the child at the owning node, while Remove and RemoveAll clear it. Counting, indexing and
 * lookups go to the inner list. Subtree walks and collection recurse through each child's own
 * Children, and the owning node itself is never visited.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SensorView
{
	public class NodeCollection : IEnumerable<ITreeNode>
	{
		public NodeCollection(ITreeNode parent)
		{
			this.Parent = parent;
			this.Nodes = new List<ITreeNode>();
		}
		private ITreeNode Parent { get; set; }
		private List<ITreeNode> Nodes { get; set; }

		public int Count { get { return this.Nodes.Count; } }
		public ITreeNode this[int i]
		{
			get { return this.Nodes[i]; }
		}
		public void	Sort()
		{
			Nodes.Sort();
		}
		public void	Add(ITreeNode child)
		{
			Nodes.Add(child);
			child.Parent = Parent;
		}
		public bool	Remove(ITreeNode child)
		{
			// Parent is cleared even when the child is not in this list, in which case the result
			// is false.
			child.Parent = null;
			return Nodes.Remove(child);
		}
		public void RemoveAll<TNode>(Predicate<TNode> predicate)
			where TNode : ITreeNode
		{
			// Parents are cleared in a first pass before the removal pass, so the predicate runs
			// twice per node and must give the same answer both times.
			CollectionHelper.ForEach<ITreeNode>(Nodes, n =>
				{
					if(predicate((TNode)n)) {
						n.Parent = default(TNode);
					}
				});
			CollectionHelper.RemoveAll<ITreeNode>(Nodes,
				n => predicate((TNode)n));
		}
		public ITreeNode Find<TNode>(Predicate<TNode> predicate)
			where TNode : ITreeNode
		{
			return
				Nodes.Find(n => predicate((TNode)n));
		}
		public bool Exists<TNode>(Predicate<TNode> predicate)
			where TNode : ITreeNode
		{
			return
				Nodes.Exists(n => predicate((TNode)n));
		}
		public void ForEachSubtreeNode<TNode>(Action<TNode> action)
			where TNode : ITreeNode
		{
			// Each child is handled before its own descendants, then the next child follows.
			foreach(TNode n in this) {
				action(n);
				n.Children.ForEachSubtreeNode(action);
			}
		}
		public List<TNode> CollectSubtreeRoots<TNode>(Predicate<TNode> predicate)
			where TNode : ITreeNode
		{
			var list = new List<TNode>();
			CollectSubtreeNodes(predicate, list, /*rootsOnly*/true);
			return list;
		}
		public void CollectSubtreeNodes<TNode>(
			Predicate<TNode> predicate,
			ICollection<TNode> collection,
			bool rootsOnly)
			where TNode : ITreeNode
		{
			// Each child is a separate starting point; with rootsOnly a matching child's
			// descendants are skipped while its siblings are still searched.
			foreach(TNode n in this) {
				TreeHelper.CollectSubtreeNodes(n, predicate, collection, rootsOnly);
			}
		}

		public int IndexOf(ITreeNode n)
		{
			return Nodes.IndexOf(n);
		}

		public ITreeNode[] ToArray()
		{
			return Nodes.ToArray();
		}
		public List<TNew> ConvertAll<TNew>(Converter<ITreeNode, TNew> converter)
		{
			return CollectionHelper.ConvertAll(this, converter);
		}

		public IEnumerator<ITreeNode> GetEnumerator() { return Nodes.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
	}
}
