// OrientationModes: joined from 016_ElvaRo/src/WPF/BindableCharting/OrientationModes.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/OrientationModes.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// OrientationModes: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/OrientationModes.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// OrientationModes: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using DrawingColor = System.Drawing.Color;
using ElvaRo.WPF.Charting.Annotations;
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

namespace ElvaRo.WPF.Charting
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
