// PointShape3D: the WinForms chart's public members take this type; the core's one is internal.
using Microsoft.Win32;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// 3D point shapes. Box is the first member, value 0, so it is the shape of any unset field.
    /// Members have implicit values, so inserting one shifts every later value.
    /// </summary>
    public enum PointShape3D
    {
        /// <summary>
        /// Box.
        /// </summary>
        [Description("Box.")]
        Box,

        /// <summary>
        /// Sphere.
        /// </summary>
        [Description("Sphere.")]
        Sphere,

        /// <summary>
        /// Cylinder.
        /// </summary>
        [Description("Cylinder.")]
        Cylinder,

        /// <summary>
        /// Cone.
        /// </summary>
        [Description("Cone.")]
        Cone,

        /// <summary>
        /// Torus.
        /// </summary>
        [Description("Torus.")]
        Torus,

        /// <summary>
        /// Ellipsoid.
        /// </summary>
        [Description("Ellipsoid.")]
        Ellipsoid
    }
}
