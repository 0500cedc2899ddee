using DrawingColor = System.Drawing.Color;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using Microsoft.Win32;
using PointF = System.Windows.Point;
using RectangleF = System.Windows.Rect;
using SizeF = System.Windows.Size;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Rotation order modes. The values 0 and 1 are set explicitly, so their numbers stay fixed if
    /// members are reordered. XYZ_Mixed, being 0, is what default(OrientationModes) gives.
    /// </summary>
    public enum OrientationModes
    {
        /// <summary>
        /// The only permitted value according to the standard. 
        /// Interpreneted as: first pitch around X, then yaw  around Y and then roll around Z.
        /// </summary>

        XYZ_Mixed = 0,
        /// <summary>
        /// Optional value, unavailable for CompPlot4D:
        /// first yaw around Z, then pitch around X and roll around Y.
        /// </summary>
        ZXY_Extrinsic = 1
    }
}
