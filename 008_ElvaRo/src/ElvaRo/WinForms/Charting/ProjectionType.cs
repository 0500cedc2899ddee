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
    /// Projection kinds. Orthographic is the first member, value 0, so an unset ProjectionType
    /// means orthographic projection.
    /// </summary>
    public enum ProjectionType
    {
        /// <summary>
        /// Default projection method.
        /// This method matches the projection used by the Open GL.
        /// </summary>
        Orthographic,


        /// <summary>
        /// OrthographicLegacy sits between the other two members. Because of that, Perspective has
        /// the implicit value 2, and moving or removing this member would change Perspective's
        /// stored number.
        /// </summary>
        [Description("Orthographic ")]
        OrthographicLegacy,

        /// <summary>
        /// Perspective projection method.
        /// This method has a perspective view towards the scene.
        /// </summary>
        Perspective
    }
}
