using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    public enum ZoomArea3D
    {
        /// <summary>
        /// Only one member, so every value of this type is DataAndLabelsArea (0).
        /// </summary>
        [Description("Zoom to fit all data and LabelsArea (the graph) to area limited by margins and ZoomPadding.")]
        DataAndLabelsArea
    }
}
