using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Surface series 3D wireframe type.
    /// </summary>
    [Description("Surface series 3D wireframe type.")]
    public enum SurfaceWireframeType3D : int
    {
        /// <summary>
        /// Only None, Wireframe and WireframeSourcePointColored (0, 1, 3) share numbers with
        /// SurfaceWireframeType.
        /// </summary>
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe mesh, paletted color by Y.")]
        WireframePalettedByY = 2,
        [Description("Source data point colored.")]
        WireframeSourcePointColored = 3,
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 4,
        [Description("Dots.")]
        Dots = 5,
        [Description("Dots, paletted by Y.")]
        DotsPalettedByY = 6,
        [Description("Dots, source ,data point colored.")]
        DotsSourcePointColored = 7,
        [Description("Dots, paletted by Value.")]
        DotsPalettedByValue = 8
    }

    /// <summary>
    /// Waterfall series wireframe type.
    /// </summary>
    [Description("Waterfall series wireframe type.")]
    public enum WaterfallWireframeType : int
    {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe, source data point colored.")]
        WireframeSourcePointColored = 2,
        [Description("Wireframe mesh, paletted color by Y.")]
        WireframePalettedByY = 3,
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 4
    }

    /// <summary>
    /// Shape type. Used with 3D PointLineSeries.
    /// </summary>
    [Description("Shape type. Used with 3D PointLineSeries.")]
    public enum ShapeType : int
    {
        /// <summary>
        /// Implicit numbering: Shape2D is 0, Shape3D is 1.
        /// </summary>
        Shape2D,
        Shape3D
    }

    /// <summary>
    ///  Point shape.
    /// </summary>
    [Description("Point shape.")]
    public enum Shape : int
    {
        /// <summary>
        /// Mirrors SeriesMarkerPointShape 0 to 14 value for value; a new member here must take the
        /// same number there.
        /// </summary>
        [Description("Hollow Basic Active.")]
        HollowBasicActive = 0,
        [Description("Hollow Basic.")]
        HollowBasic = 1,
        [Description("Hollow Harmonic.")]
        HollowHarmonic = 2,
        [Description("Hollow Active Sideband.")]
        HollowActiveSideband = 3,
        [Description("Hollow Sideband.")]
        HollowSideband = 4,
        [Description("Hollow Tailed Active.")]
        HollowTailedActive = 5,
        [Description("Hollow Tailed.")]
        HollowTailed = 6,
        [Description("Rectangle.")]
        Rectangle = 7,
        [Description("Triangle.")]
        Triangle = 8,
        [Description("Circle.")]
        Circle = 9,
        [Description("Flag.")]
        Flag = 10,
        [Description("Flag with lightning bolt.")]
        FlagLightning = 11,
        [Description("Cross.")]
        Cross = 12,
        [Description("Aiming cross.")]
        CrossAim = 13,
        [Description("Bitmap graphics.")]
        Bitmap = 14
    }

    /// <summary>
    /// Shade mode.
    /// </summary>
    [Description("Shade mode.")]
    public enum ShadeMode : int
    {
        /// <summary>
        /// No explicit numbers, so Flat is 0 and Gouraud is 1; reordering changes any stored or
        /// cast values.
        /// </summary>
        Flat,
        Gouraud
    }
}
