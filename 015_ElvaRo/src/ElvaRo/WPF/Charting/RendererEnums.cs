using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Rendering device type.
    /// </summary>
    [Description("Rendering device type.")]
    public enum RendererDeviceType
    {
        /// <summary>
        /// Auto is the first member, value 0, so an unset RendererDeviceType means automatic
        /// selection.
        /// </summary>
        Auto,
        AutoPreferD9,
        AutoPreferD11,
        HardwareOnlyD9,
        SoftwareOnlyD9,
        HardwareOnlyD11,
        SoftwareOnlyD11,
        /// <summary>
        /// None is the last member, value 7. Adding members before it would change its number.
        /// </summary>
        None
    }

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
