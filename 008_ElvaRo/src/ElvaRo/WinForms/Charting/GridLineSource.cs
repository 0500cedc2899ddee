using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Grid line source items.
    /// </summary>
    [Flags]
    public enum GridLineSource
    {
        /// <summary>
        /// Rendering both custom and normal items.
        /// </summary>
        [Description("Rendering both custom and normal items.")]
        Both = 3,

        /// <summary>
        /// Custom items are rendered.
        /// </summary>
        [Description("Custom items are rendered.")]
        Custom = 1,

        /// <summary>
        /// Normal items are rendered.
        /// </summary>
        [Description("Normal items are rendered.")]
        Normal = 2
    }
}
