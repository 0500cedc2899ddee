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
    /// Wheel action on polar circumference.
    /// </summary>
    [Description("Wheel action on polar circumference.")]
    public enum PolarAxisRotateAction
    {
        /// <summary>
        /// No action.
        /// </summary>
        None,

        /// <summary>
        /// Rotate circumference.
        /// </summary>
        Rotate,

        /// <summary>
        /// Rotate entire polar chart.
        /// </summary>
        RotateAll
    }
}
