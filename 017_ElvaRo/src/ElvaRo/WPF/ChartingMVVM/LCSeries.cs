namespace ElvaRo.WPF.ChartingMVVM
{
    using System;

    /// <summary>
    /// Line series value solver status.
    /// </summary>
    [System.ComponentModel.Description("Line series value solver status.")]
    public enum LineSeriesSolveStatus
    {
        /// <summary>
        /// Matching point found.
        /// </summary>
        [System.ComponentModel.Description("Point found.")]
        OK = 0,
        /// <summary>
        /// No points found.
        /// </summary>
        [System.ComponentModel.Description("Matching point not found. Empty series?")]
        NoPointsFound = 1
    }

    ///<summary>
    /// Series event marker type.
    ///</summary>
    [System.ComponentModel.Description("Event marker symbol.")]
    public enum EventMarkerSymbol
    {
        /// <summary>
        /// Flag symbol.
        /// </summary>
        [System.ComponentModel.Description("Flag symbol.")]
        Flag = 0,

        /// <summary>
        /// Flag with a lightning on it.
        /// </summary>
        [System.ComponentModel.Description("Flag with a lightning on it.")]
        FlagLightning = 1,

        /// <summary>
        /// Rectangle.
        /// </summary>
        [System.ComponentModel.Description("Rectangle.")]
        Rectangle = 2,

        /// <summary>
        /// Circle (or oval).
        /// </summary>
        [System.ComponentModel.Description("Circle (or oval).")]
        Circle = 3,

        /// <summary>
        /// Triangle.
        /// </summary>
        [System.ComponentModel.Description("Triangle.")]
        Triangle = 4,
    }

    /// <summary>
    /// Gradient fill options.
    /// </summary>
    [System.ComponentModel.Description("Gradient fill type.")]
    public enum GradientFill
    {
        /// <summary>
        /// Solid fill, no gradient.
        /// </summary>
        [System.ComponentModel.Description("Solid fill, no gradient.")]
        Solid = 0,
        /// <summary>
        /// Linear gradient.
        /// </summary>
        [System.ComponentModel.Description("Linear gradient.")]
        Linear = 1,
        /// <summary>
        /// Gradient is radial, gradient is shaded towards circle borders.
        /// </summary>
        [System.ComponentModel.Description("Gradient is shaded towards circle edges.")]
        Radial = 2,
        /// <summary>
        /// Gradient is stretched radial, gradient is shaded towards area borders, like ellipse.
        /// </summary>
        [System.ComponentModel.Description("Gradient is shaded towards area edges like ellipse.")]
        RadialStretched = 3,
        /// <summary>
        /// Gradient is cylindrical, gradient is shaded from color1 to color2 and back to color1.
        /// </summary>
        [System.ComponentModel.Description("Gradient is shaded from color1 to color2 and back to color1..")]
        Cylindrical = 4
    }

    /// <summary>
    /// Gradient fill.
    /// </summary>
    [System.ComponentModel.Description("Gradient fill type.")]
    public enum GradientFillPoint
    {
        /// <summary>
        /// Solid fill, no gradient.
        /// </summary>
        [System.ComponentModel.Description("Solid fill, no gradient.")]
        Solid = 0,
        /// <summary>
        /// Linear gradient.
        /// </summary>
        [System.ComponentModel.Description("Linear gradient.")]
        Linear = 1,
        /// <summary>
        /// Gradient shaped towards edges.
        /// </summary>
        [System.ComponentModel.Description("Gradient is shaded towards area edges like ellipse.")]
        Edge = 2
    }

    /// <summary>
    /// Intensity series data explored from cursor over data.
    /// </summary>
    [Flags]
    public enum IntensitySeriesCursorData
    {
        /// <summary>
        /// No data.
        /// </summary>
        None = 0,
        /// <summary>
        /// X -coordinate
        /// </summary>
        X = 0x1,
        /// <summary>
        /// Y -coordinate
        /// </summary>
        Y = 0x2,
        /// <summary>
        /// Value
        /// </summary>
        Value = 0x4,
        /// <summary>
        /// Color
        /// </summary>
        Color = 0x8,
        /// <summary>
        /// Recommended data.
        /// </summary>
        Default = Value | X | Y | Color
    }

    /// <summary>
    /// Fill style of intensity series.
    /// </summary>
    [System.ComponentModel.Description("Intensity series fill style.")]
    public enum IntensityFillStyle
    {
        /// <summary>
        /// No styling, plain single color.
        /// </summary>
        [System.ComponentModel.Description("No fill.")]
        None = 0,
        /// <summary>
        /// Styling from surface data points.
        /// </summary>
        [System.ComponentModel.Description("Coloring is made from surface data point array colors.")]
        FromSurfacePoints = 1,
        /// <summary>
        /// Toned style, uses plain single color as base color from which final color is calculated. Intensity adjust the
        /// brightness of tone.
        /// </summary>
        [System.ComponentModel.Description("Single color tone applied over base color.")]
        Toned = 2,
        /// <summary>
        /// Paletted style, uses given palette to find the base color.
        /// </summary>
        [System.ComponentModel.Description("Paletted, various colors set by the palette, applied over base color.")]
        Paletted = 3
    }

    /// <summary>
    /// Order of values data in jagged array of intensity grid series.
    /// </summary>
    [System.ComponentModel.Description("IntensityGridSeries values data order in jagged array.")]
    public enum IntensityGridValuesDataOrder
    {
        /// <summary>
        /// First dimension is columns, second rows.
        /// </summary>
        [System.ComponentModel.Description("First dimension is columns, second rows.")]
        ColumnsRows = 0,
        /// <summary>
        /// First dimension is rows, second columns.
        /// </summary>
        [System.ComponentModel.Description("First dimension is rows, second columns.")]
        RowsColumns = 1
    }

    /// <summary>
    /// Surface object (volume not included) lighted edges.
    /// </summary>
    [System.ComponentModel.Description("Side which is being lit correctly.")]
    public enum LightedSide
    {
        /// <summary>
        /// Lighting enabled for front side.
        /// </summary>
        [System.ComponentModel.Description("Front side is lit.")]
        Front = 0,
        /// <summary>
        /// Lighting enabled for back side.
        /// </summary>
        [System.ComponentModel.Description("Back side is lit.")]
        Back = 1
    }

    /// <summary>
    /// Surface object lighted sides.
    /// </summary>
    [System.ComponentModel.Description("Surface side which is being lit correctly.")]
    public enum LightedSurfaceSide
    {
        /// <summary>
        /// Lighting enabled for top surface.
        /// </summary>
        [System.ComponentModel.Description("Top surface is lit.")]
        Top = 0,
        /// <summary>
        /// Lighting enabled for bottom surface.
        /// </summary>
        [System.ComponentModel.Description("Bottom surface is lit.")]
        Bottom = 1
    }

    /// <summary>
    /// Optimization purpose for 3D lines.
    /// </summary>
    [System.ComponentModel.Description("Line rendering optimization for 3D lines.")]
    public enum LineOptimization
    {
        /// <summary>
        /// Flat line rendering with thin one pixel wide line.
        /// </summary>
        [System.ComponentModel.Description("Line rendering with one pixel wide line.")]
        Hairline = 0,
        /// <summary>
        /// Flat mesh with width and height defined in world units.
        /// </summary>
        [System.ComponentModel.Description("Line rendering as flat with specified width (by world coordinates).")]
        Normal = 1,
        /// <summary>
        /// Normal mesh with width and height defined in world units with shading.
        /// </summary>
        [System.ComponentModel.Description("Line as shaded with specified width.")]
        NormalWithShading = 2
    }

    /// <summary>
    /// Line anti-aliasing type.
    /// </summary>
    [System.ComponentModel.Description("Line anti-aliasing type.")]
    public enum LineAntiAliasingType
    {
        /// <summary>
        /// Members of this enum have no explicit values, so QLAA is 0 and ALAA is 1; inserting a
        /// member before them would renumber them.
        /// </summary>
        QLAA,
        ALAA
    }
}
