using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Double click zoom/pan operation.
    /// </summary>
    [Description("Double click zoom/pan operation.")]
    public enum DoubleClickAction3D
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [Description("Disabled.")]
        Off = 0,

        /// <summary>
        /// Zoom to fit all data and LabelsArea (the graph) to area limited by margins and ZoomPadding.
        /// </summary>
        [Description("Zoom to fit all data and LabelsArea (the graph) to area limited by margins and ZoomPadding.")]
        ZoomToDataAndLabelsArea = 1,
    }
}
