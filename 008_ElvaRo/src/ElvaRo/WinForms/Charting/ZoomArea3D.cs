// ZoomArea3D: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
