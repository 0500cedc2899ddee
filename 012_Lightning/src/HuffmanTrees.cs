namespace Lightning
{
    /// <summary>
    /// A node in the Huffman tree.
    /// </summary>
    internal sealed class HuffmanNode
    {
        /// <summary>
        /// An inner node keeps Symbol 0; read Symbol only when IsLeaf is true.
        /// </summary>
        internal bool IsLeaf = false;
        internal ushort Symbol = 0;
        /// <summary>
        /// A null branch means no code continues with that bit.
        /// </summary>
        internal HuffmanNode ZeroBranch = null;
        internal HuffmanNode OneBranch = null;
    }

    /// <summary>
    /// Code table for the two Huffman trees.
    /// </summary>
    internal sealed class HuffmanTrees
    {
        /// <summary>
        /// Tree for literal/length codes.
        /// </summary>
        internal HuffmanNode LiteralTree;
        /// <summary>
        /// Tree for distance codes.
        /// </summary>
        internal HuffmanNode DistanceTree;
    };
}
