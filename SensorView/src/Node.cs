/*
 * Gives tree nodes parent links, lazily created child collections and navigation: up through
 * ancestors, down by pre-order enumeration, plus subtree counting, collection and conversion into
 * a new tree. Child collections set each added child's Parent, and the upward walks follow that
 * link. Every node reached through Parent or Children is cast to TreeNodeBase, so the whole tree
 * must consist of such nodes. Node<TValue> only adds a settable payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SensorView
{
	public abstract class TreeNodeBase : ITreeNode, IEnumerable<ITreeNode>
	{
		protected TreeNodeBase() {}
		private NodeCollection _children;

		public ITreeNode	Parent		{get; set;}
		public NodeCollection Children
		{
			get
			{
				// Created on first access, so IsLeaf and enumeration never see null; a collection
				// built here sets Parent to this node on Add.
				return _children ?? (_children = new NodeCollection(this));
			}
			set
			{
				this._children = value;
			}
		}

		public bool IsRoot { get { return Parent == null; } }
		public bool IsLeaf { get { return Children.Count < 1; } }

		public IEnumerable<TNode> EnumerateAncestors<TNode>()
			where TNode : ITreeNode
		{
			// Walks from the parent up to the root; a root yields nothing.
			for(var p = Parent;
				!ReferenceEquals(p,null);
				p = ((TreeNodeBase)p).Parent)
			{
				yield return (TNode)p;
			}
		}
		public TNode FindAncestor<TNode>(Predicate<TNode> match)
			where TNode : ITreeNode
		{
			foreach(var n in this.EnumerateAncestors<TNode>()) {
				if(match(n)) return n;
			}
			// With no matching ancestor the result is default, which is null for reference node
			// types.
			return default(TNode);
		}

		public bool Die()
		{
			// A root returns false; otherwise the parent's collection clears Parent and removes
			// this node.
			return Parent != null && ((TreeNodeBase)Parent).Children.Remove(this);
		}

		/// <summary>
		/// Pre-order, depth-first: for A with children B (which has child D) and C, the order is A,
		/// B, D, C.
		/// </summary>
		private IEnumerable<ITreeNode> Enumerate()
		{
			yield return this;
			foreach(var child in this.Children) {
				foreach(var c in ((TreeNodeBase)child).Enumerate()) {
					yield return c;
				}
			}
		}
		public IEnumerator<ITreeNode> GetEnumerator()
		{
			return Enumerate().GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public void ForEachSubtreeNode<TNode>(Action<TNode> action)
			where TNode : ITreeNode
		{
			foreach(TNode n in this) {
				action(n);
			}
		}
		public List<TNode> CollectSubtreeRoots<TNode>(Predicate<TNode> predicate)
			where TNode : ITreeNode
		{
			var list = new List<TNode>();
			TreeHelper.CollectSubtreeNodes((TNode)(object)this, predicate, list, /*rootsOnly*/true);
			return list;
		}

		public int CountSubtreeNodes()
		{
			// Starts at 1 for this node, so a leaf counts 1 and a node with two leaf children
			// counts 3.
			int count = 1;
			foreach(var child in Children) {
				count += ((TreeNodeBase)child).CountSubtreeNodes();
			}
			return count;
		}

		public List<TNode> GetSiblings<TNode>()
			where TNode : ITreeNode
		{
			var res = new List<TNode>();
			if(IsRoot) return res;
			foreach(TNode n in Parent.Children) {
				res.Add(n);
			}
			// Only the copied list loses this node; the parent's collection is left as it was.
			res.Remove((TNode)(object)this);
			return res;
		}
		public TNode2 Transform<TNode1, TNode2>(Converter<TNode1, TNode2> converter)
			where TNode1 : class, ITreeNode
			where TNode2 : class, ITreeNode
		{
			// A null from the converter drops this node and its whole subtree; other children are
			// converted in order and added under the new node.
			var newNode = converter((TNode1)(object)this);
			if(newNode != null) {
				foreach(var child in Children) {
					var newChild = ((TreeNodeBase)child).Transform(converter);
					if(newChild != null) {
						newNode.Children.Add(newChild);
					}
				}
			}
			return newNode;
		}
	}

	public class Node<TValue> : TreeNodeBase
	{
		public Node(TValue value)
		{
			this.Value = value;
		}
		public TValue Value { get; set; }
	}
}
