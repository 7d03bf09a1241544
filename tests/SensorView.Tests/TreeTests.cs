/*
 * Tests the generic tree node: adding a child sets its parent, traversal order, ancestor and
 * sibling queries, subtree selection, transformation into a new tree, and detaching a node.
 */
using System.Collections.Generic;
using System.Linq;
using SensorView;
using Xunit;

public class TreeTests
{
    [Fact]
    public void BuildsWalksAndTransformsATree()
    {
        var root = new Node<string>("root");
        var a = new Node<string>("a");
        var a1 = new Node<string>("a1");
        var b = new Node<string>("b");
        root.Children.Add(a);
        root.Children.Add(b);
        a.Children.Add(a1);

        Assert.Same(a, a1.Parent);
        // Enumerating a node is depth-first pre-order: a parent comes before its children and a1
        // comes before b.
        Assert.Equal(new[] { "root", "a", "a1", "b" }, root.Cast<Node<string>>().Select(n => n.Value));
        Assert.Equal(4, root.CountSubtreeNodes());
        // Ancestors run from the nearest parent upward to the root.
        Assert.Equal(new[] { "a", "root" }, a1.EnumerateAncestors<Node<string>>().Select(n => n.Value));
        Assert.Equal(new[] { "b" }, a.GetSiblings<Node<string>>().Select(n => n.Value));
        // Only "a" is returned, although "a1" also matches, so the search does not descend into a
        // matched subtree.
        Assert.Equal(new[] { "a" }, root.Children.CollectSubtreeRoots<Node<string>>(n => n.Value.StartsWith("a")).Select(n => n.Value));

        // Returning null for "b" drops that node from the copy, leaving three nodes.
        var upper = root.Transform<Node<string>, Node<string>>(n => n.Value == "b" ? null : new Node<string>(n.Value.ToUpper()));
        Assert.Equal(new[] { "ROOT", "A", "A1" }, upper.Cast<Node<string>>().Select(n => n.Value));

        Assert.True(a1.Die());
        Assert.True(a.IsLeaf);
        Assert.Null(a1.Parent);
        // Die on a1 detaches it and empties a's children; the root has no parent, so Die returns
        // false.
        Assert.False(root.Die());
    }
}
