using System.ComponentModel;
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Combined DrawData handling operations.
    /// </summary>
    [Description("Interface for combined DrawData handling operations.")]
    interface IDDContainer
    {
        /// <summary>
        /// Free DrawData.
        /// </summary>
        void FreeDrawData();
    }
}
