// HintsVisible: joined from 018_ElvaRoWPFChartingMVVM/src/HintsVisible.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.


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
