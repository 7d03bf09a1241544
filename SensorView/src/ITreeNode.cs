namespace SensorView
{
    /// <summary>
    ///     Represents a node within a tree.
    /// </summary>
    public interface ITreeNode
    {
        /// <summary>
        ///     The parent of the node.
        /// </summary>
        ITreeNode Parent { get; set; }

        /// <summary>
        ///     The node's child members.
        /// </summary>
        NodeCollection Children { get; set; }
    }
}
