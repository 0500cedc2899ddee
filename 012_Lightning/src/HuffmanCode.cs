namespace Lightning
{
    /// <summary>
    /// An entry of a deflate code table: the code and its length in bits.
    /// </summary>
    internal struct HuffmanCode
    {
        /// <summary>
        /// The code, most significant bit first.
        /// </summary>
        internal int Value;
        /// <summary>
        /// Length of the code in bits; 0 for a symbol without code.
        /// </summary>
        internal int Length;
    }
}
