/*
 * Collects matching nodes of a subtree in pre-order, starting at root; with rootsOnly a match
 * stops descent, so only topmost matches are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SensorView
{
	static class TreeHelper {

		public static void CollectSubtreeNodes<TNode>(
			TNode root,
			Predicate<TNode> predicate,
			ICollection<TNode> collection,
			bool rootsOnly)
			where TNode : ITreeNode
		{
			if(predicate(root)) {
				collection.Add(root);
				if(rootsOnly) return;
			}
			root.Children.CollectSubtreeNodes(predicate, collection, rootsOnly);
		}
	}
}
