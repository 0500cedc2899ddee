using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM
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
