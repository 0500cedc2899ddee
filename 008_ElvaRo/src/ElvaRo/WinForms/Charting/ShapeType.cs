// ShapeType: the WinForms chart's public members take this type; the core's one is internal.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Shape type. Used with 3D PointLineSeries.
    /// </summary>
    [Description("Shape type. Used with 3D PointLineSeries.")]
    public enum ShapeType : int
    {
        /// <summary>
        /// Implicit numbering: Shape2D is 0, Shape3D is 1.
        /// </summary>
        Shape2D,
        Shape3D
    }
}
