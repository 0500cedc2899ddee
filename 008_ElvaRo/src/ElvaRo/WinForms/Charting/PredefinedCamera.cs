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
    /// Predefined cameras for 3D view.
    /// </summary>
    [Description("Predefined cameras for 3D view.")]
    public enum PredefinedCamera
    {
        /// <summary>
        /// Default perspective camera, located in front of the model, and having some sideways offset.
        /// </summary>
        [Description("Default perspective camera, located in front of the model, and having some sideways offset.")]
        Default = 0,

        /// <summary>
        /// Orthographic camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        TopOrthographicXZ = 1,

        /// <summary>
        /// Orthographic camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        TopOrthographicZX = 2,

        /// <summary>
        /// Orthographic camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        UnderOrthographicXZ = 3,

        /// <summary>
        /// Orthographic camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        UnderOrthographicZX = 4,

        /// <summary>
        /// Orthographic camera, located in negative Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        FrontOrthographic = 5,

        /// <summary>
        /// Orthographic camera, located in positive Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        BackOrthographic = 6,

        /// <summary>
        /// Orthographic camera, located in negative X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        LeftOrthographic = 7,

        /// <summary>
        /// Orthographic camera, located in positive X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Orthographic camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        RightOrthographic = 8,

        /// <summary>
        /// Perspective camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        TopPerspectiveXZ = 9,

        /// <summary>
        /// Perspective camera, located in positive Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        TopPerspectiveZX = 10,

        /// <summary>
        /// Perspective camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        UnderPerspectiveXZ = 11,

        /// <summary>
        /// Perspective camera, located in negative Y space and targeting down in the 
        /// center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        UnderPerspectiveZX = 12,

        /// <summary>
        /// Perspective camera, located in negative Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        FrontPerspective = 13,

        /// <summary>
        /// Perspective camera, located in positive Z space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        BackPerspective = 14,

        /// <summary>
        /// Perspective camera, located in negative X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        LeftPerspective = 15,

        /// <summary>
        /// Perspective camera, located in positive X space and targeting towards the 
        /// center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [Description("Perspective camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        RightPerspective = 16,

        /// <summary>
        /// Perspective camera for 3D pie.
        /// </summary>
        [Description("Perspective camera for 3D pie.")]
        PiePerspective = 17,

        /// <summary>
        /// Orthographic top camera.
        /// </summary>
        [Description("Orthographic top camera.")]
        PieTop = TopOrthographicXZ
    }
}
