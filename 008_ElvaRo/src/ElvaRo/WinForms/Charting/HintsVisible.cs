namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// HintsVisible property.
    /// </summary>
    public enum HintsVisible
    {
        /// <summary>
        /// Hints are never visible.
        /// </summary>
        Never,
        /// <summary>
        /// Hints are visible at design-time.
        /// </summary>
        DesignTime,
        /// <summary>
        /// Hints are visible always.
        /// </summary>
        Always,
        False = Never
    }
}
