using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Reason/source for highlighting event. 
    /// </summary>
    [Description("Reason/source for highlighting event. ")]
    public enum HighlightStateSource
    {
        /// <summary>
        /// Highlight was changed because user is/isn't hovering the series.
        /// </summary>
        Hover,
        /// <summary>
        /// Highlight was changed because user is/isn't hovering the item in LegendBox.
        /// </summary>
        LegendBox,
        /// <summary>
        /// Highlight was changed because user has manually changed this setting.
        /// </summary>
        UserSet
    }
}
