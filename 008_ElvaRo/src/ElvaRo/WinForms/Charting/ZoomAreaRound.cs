using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    public enum ZoomAreaRound
    {
        /// <summary>
        /// Implicit numbering: Data 0, LabelsArea 1, DefaultSettings 2.
        /// </summary>
        [Description("Zoom to show all data")]
        Data,
        [Description("Zooming based on LabelsArea, showing the graph and the labels.")]
        LabelsArea,
        [Description("Zooming based on the default zoom and centering settings")]
        DefaultSettings
    }
}
