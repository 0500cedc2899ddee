using System.ComponentModel;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WPF.BindableCharting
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
