namespace ElvaRo.WPF.BindableCharting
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
        DivCount,
        /// <summary> The name AxisSmith tests beside DivCount (AxisSmithBase defaults to and tests Distance there). </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        Normal = Distance
    }
}
