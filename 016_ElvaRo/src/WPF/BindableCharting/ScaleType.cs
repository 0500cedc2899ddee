using DrawingColor = System.Drawing.Color;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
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

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Axis scale type.
    /// </summary>
    [Description("Axis scale type.")]
    public enum ScaleType
    {
        /// <summary>
        /// Linear scale.
        /// </summary>
        [Description("Linear scale.")]
        Linear,

        /// <summary>
        /// Logarithmic scale.
        /// </summary>
        [Description("Logarithmic scale.")]
        Logarithmic
    }
}
