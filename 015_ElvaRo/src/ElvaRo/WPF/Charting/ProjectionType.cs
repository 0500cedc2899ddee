// ProjectionType: joined from 016_ElvaRo/src/WPF/BindableCharting/ProjectionType.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/ProjectionType.cs (this flavour holds no copy), adapted to ElvaRo.WPF.Charting.
// ProjectionType: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/ProjectionType.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// ProjectionType: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
