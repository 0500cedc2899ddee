namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// How to count smith grid lines.
    /// </summary>

    public enum GridTypeSmith
    {
        /// <summary>
        /// Find best grid distance with given line count.
        /// </summary>
        Distance,
        /// <summary>
        /// Set gird line counts.
        /// </summary>
        DivCount
    }
}
