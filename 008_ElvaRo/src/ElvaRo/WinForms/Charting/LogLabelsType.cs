using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Logarithmic axis labels type.
    /// </summary>
    [Description("Logarithmic axis labels type.")]
    public enum LogLabelsType
    {
        /// <summary>
        /// No special formatting.
        /// </summary>
        [Description("No special formatting.")]
        Regular,
        /// <summary>
        /// When LogBase is 10, shows the labels like 1.0E-3, 1.0E-2 1.0E-1, 1.0E0, 1.0E1, 1.0E2 etc. 
        /// </summary>
        [Description("When LogBase is 10, shows the labels like 1.0E-3, 1.0E-2 1.0E-1, 1.0E0, 1.0E1, 1.0E2 etc. ")]
        Log10Exponential,
        /// <summary>
        /// When LogBase is Math.E (neper), shows the labels like 1e, 2e, 3e...
        /// </summary>
        [Description("When LogBase is Math.E (neper), shows the labels like 1e, 2e, 3e...")]
        LogE_MultiplesOfNeper
    }
}
