using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions {


    /// <summary>
    /// General alignment.
    /// </summary>
    [Description("General alignment.")]
    internal enum Alignment {
        /// <summary>
        /// Towards negative side from the position.
        /// </summary>
        [Description("Towards negative side from the position.")]
        Near = 1,
        /// <summary>
        /// Center in relation to the position.
        /// </summary>
        [Description("Center in relation to the position.")]
        Center = 2,
        /// <summary>
        /// Towards positive coordinates from the position.
        /// </summary>
        [Description("Towards positive coordinates from the position.")]
        Far = 3
    }

    /// <summary>
    /// Bar shape options of Bar3D groups.
    /// </summary>
    enum BarShape3D {
        /// <summary>
        /// Simple.
        /// </summary>
        [Description("Box.")]
        Simple = 0,
        /// <summary>
        /// Cylinder
        /// </summary>
        [Description("Cylinder.")]
        Cylinder = 1,
        /// <summary>
        /// RoundedCylinder
        /// </summary>
        [Description("Rounded cylinder.")]
        RoundedCylinder = 2,
        /// <summary>
        /// Cone
        /// </summary>
        [Description("Cone.")]
        Cone = 3,
        /// <summary>
        /// Reversed cone.
        /// </summary>
        [Description("Cone reversed.")]
        ReversedCone = 4,
        /// <summary>
        /// Pyramid.
        /// </summary>
        [Description("Pyramid.")]
        Pyramid = 5,
        /// <summary>
        /// Reversed pyramid.
        /// </summary>
        [Description("Pyramid reversed.")]
        ReversedPyramid = 6,
        /// <summary>
        /// Ellipsoid.
        /// </summary>
        [Description("Ellipsoid.")]
        Ellipsoid = 7,
        /// <summary>
        /// Beveled.
        /// </summary>
        [Description("Beveled.")]
        Beveled = 8
    }

    /// <summary>
    /// Implicit values: BGRA = 0, RGBA = 1.
    /// </summary>
    internal enum BitmapColorOrder {
        BGRA,
        RGBA
    }

    internal enum BitmapDataType {
        Byte,
        Float32
    }

    /// <summary>
    /// Arrow style.
    /// </summary>
    [Description("Arrow style")]
    internal enum ArrowStyle {
        /// <summary>
        /// No arrow symbol.
        /// </summary>
        [Description("No arrow")]
        None = 0,
        /// <summary>
        /// Square symbol.
        /// </summary>
        [Description("Square")]
        Square = 1,
        /// <summary>
        /// Arrow symbol.
        /// </summary>
        [Description("Arrow")]
        Arrow = 2,
        /// <summary>
        /// Round symbol.
        /// </summary>
        [Description("Circle")]
        Circle = 3,
        /// <summary>
        /// Caliper symbol.
        /// </summary>
        [Description("Caliper")]
        Caliper = 4
    }

}
