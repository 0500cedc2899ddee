// Joined from 018_ElvaRoWPFChartingMVVM/src/HintsVisible.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting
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
        Always
    }
}
