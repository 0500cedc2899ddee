using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// General alignment.
    /// </summary>
    [Description("General alignment.")]
    internal enum Alignment
    {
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
        Far = 3,
    }

    /// <summary>
    /// Add style to arrow shapes
    /// </summary>
    [Description("Arrow style")]
    internal enum ArrowStyle
    {
        /// <summary>
        /// No arrow shapes are added
        /// </summary>
        [Description("No arrow")]
        None = 0,

        /// <summary>
        /// Add square to end of the shape
        /// </summary>
        [Description("Square")]
        Square = 1,

        /// <summary>
        /// Add arrow to end of the shape
        /// </summary>
        [Description("Arrow")]
        Arrow = 2,

        /// <summary>
        /// Add simple circle to end of the shape
        /// </summary>
        [Description("Circle")]
        Circle = 3,

        /// <summary>
        /// Add caliper shapes (arrows) to end of the shape
        /// </summary>
        [Description("Caliper")]
        Caliper = 4,
    }



    /// <summary>
    /// Describes 3d bar's shape.
    /// </summary>
    internal enum BarShape3D
    {
        /// <summary>
        /// Box.
        /// </summary>
        [Description("Box.")]
        Simple,

        /// <summary>
        /// Cylinder.
        /// </summary>
        [Description("Cylinder.")]
        Cylinder,
        
        /// <summary>
        /// Rounded cylinder.
        /// </summary>
        [Description("Rounded cylinder.")]
        RoundedCylinder,
        
        /// <summary>
        /// Cone.
        /// </summary>
        [Description("Cone.")]
        Cone,

        /// <summary>
        /// Cone reversed.
        /// </summary>
        [Description("Cone reversed.")]
        ReversedCone,
        /// <summary>
        /// Pyramid.
        /// </summary>
        [Description("Pyramid.")]
        Pyramid,
        /// <summary>
        /// Pyramid reversed.
        /// </summary>
        [Description("Pyramid reversed.")]
        ReversedPyramid,
        
        /// <summary>
        /// Ellipsoid.
        /// </summary>
        [Description("Ellipsoid.")]
        Ellipsoid,
     
        /// <summary>
        /// Beveled.
        /// </summary>
        [Description("Beveled.")]
        Beveled,



    }



    /// <summary>
    /// Describes the byte order within each pixel. The pair must match the data returned by
    /// GetData.
    /// </summary>
    internal enum BitmapColorOrder
    {
        /// <summary>
        /// Little endian format.
        /// </summary>
        BGRA,

        /// <summary>
        /// Big endian format.
        /// </summary>
        RGBA,
    }

    /// <summary>
    /// The element type of bitmap data: 8-bit bytes or 32-bit floats.
    /// </summary>
    internal enum BitmapDataType { Byte, Float32 }

    /// <summary>
    /// Bitmap fill layout.
    /// </summary>
    [Description("Bitmap fill layout.")]
    internal enum BitmapFillLayout
    {
        /// <summary>
        /// Center the image.
        /// </summary>
        [Description("Center the image.")]
        Center,
        /// <summary>
        /// Stretch to fit width and height.
        /// </summary>
        [Description("Stretch to fit width and height.")]
        Stretch,
        /// <summary>
        /// Tile images.
        /// </summary>
        [Description("Tile images.")]
        Tile,


        /// <summary>
        /// Fit image to fill area and keep original image aspect ratio.
        /// </summary>
        ///
        [Description("Fit image to fill area and keep original image aspect ratio.")]
        Fit,
    }

    /// <summary>
    /// Wmf is a metafile format, so it is not a raster encoding like the others.
    /// </summary>
    internal enum BitmapSaveFormat
    {
        Bmp,
        Gif,
        Jpg,
        Png,
        Tif,
        Wmf
    }

    /// <summary>
    /// Values start at 1, matching the Direct3D 11 blend operation numbering, so a direct cast to
    /// the native enum keeps its meaning. Do not renumber.
    /// </summary>
    internal enum BlendOperation
    {
        /// <summary>
        /// Add the destination data to the source data without performing a scale.
        /// </summary>
        Add = 1,

        /// <summary>
        /// Subtract the destination data from the source data without performing a scale.
        /// </summary>
        Subtract = 2,

        /// <summary>
        /// Subtract the source data from the destination data without performing a scale.
        /// </summary>
        ReverseSubtract = 3,

        /// <summary>
        /// Find the minimum of the destination color and source color.
        /// </summary>
        Minimum = 4,

        /// <summary>
        /// Find the maximum of the destination and source colors.
        /// </summary>
        Maximum = 5,
    }

    /// <summary>
    /// Blending factor.
    /// </summary>
    internal enum BlendOption
    {
        /// <summary>
        /// The blend factor is (0, 0, 0, 0). No pre-blend operation.
        /// </summary>
        Zero = 1,

        /// <summary>
        /// The blend factor is (1, 1, 1, 1). No pre-blend operation.
        /// </summary>
        One = 2,

        /// <summary>
        /// The blend factor is source color (Rs, Gs, Bs, As). No pre-blend operation.
        /// </summary>
        SourceColor = 3,

        /// <summary>
        /// The blend factor is (1 - Rs, 1 - Gs, 1 - Bs, 1 - As), that is 1 - (source pixel color i.e. 
        /// RsGsBsAs). No pre-blend operation.
        /// </summary>
        InverseSourceColor = 4,

        /// <summary>
        /// The blend factor is (As, As, As, As), that is the alpha data from a source pixel. No 
        /// pre-blend operation.
        /// </summary>
        SourceAlpha = 5,

        /// <summary>
        /// The blend factor is (1 - A<sub>s</sub>, 1 - A<sub>s</sub>, 1 - A<sub>s</sub>, 1 - A<sub>s</sub>),
        /// that is, 1 minus the alpha data from a source pixel (inverted alpha). No pre-blend operation.
        /// </summary>
        InverseSourceAlpha = 6,

        /// <summary>
        /// The blend factor is (A<sub>d</sub>, A<sub>d</sub>, A<sub>d</sub>, A<sub>d</sub>), that is the 
        /// alpha data from a destination pixel. No pre-blend operation.
        /// </summary>
        DestinationAlpha = 7,

        /// <summary>
        /// The blend factor is (1 - A<sub>d</sub>, 1 - A<sub>d</sub>, 1 - A<sub>d</sub>, 1 - A<sub>d</sub>),
        /// that is 1 minus the alpha data from a destination pixel. No pre-blend operation.
        /// </summary>
        InverseDestinationAlpha = 8,

        /// <summary>
        /// The blend factor is (Rd, Gd, Bd, Ad), that is color data from a destination pixel. No pre-blend 
        /// operation. 
        /// </summary>
        DestinationColor = 9,

        /// <summary>
        /// The blend factor is (1 - Rd, 1 - Gd, 1 - Bd, 1 - Ad), that is color data from a destination pixel. 
        /// No pre-blend operation.
        /// </summary>
        InverseDestinationColor = 10,

        /// <summary>
        /// The blend factor is (f, f, f, 1); where f = min(A<sub>s</sub>, 1 - A<sub>d</sub>). No pre-blend
        /// operation.
        /// </summary>
        SourceAlphaSaturate = 11,

        /// <summary>
        /// The blend factor is the blend factor set with OMSetBlendState. No pre-blend operation.
        /// </summary>
        BlendFactor = 14,

        /// <summary>
        /// The blend factor is the blend factor set with OMSetBlendState. The blend factor is inverted, 
        /// 1 - blend factor. No pre-blend operation.
        /// </summary>
        InverseBlendFactor = 15,

        /// <summary>
        /// Indicates the second source/destination contribution. No pre-blend operation.
        /// </summary>
        SecondarySourceColor = 16,

        /// <summary>
        /// Indicates the second source/destination contribution. No pre-blend operation.
        /// </summary>
        InverseSecondarySourceColor = 17,

        /// <summary>
        /// Indicates the second source/destination contribution. No pre-blend operation.
        /// </summary>
        SecondarySourceAlpha = 18,

        /// <summary>
        /// Indicates the second source/destination contribution. No pre-blend operation.
        /// </summary>
        InverseSecondarySourceAlpha = 19
    } 

    /// <summary>
    /// Border type.
    /// </summary>
    [Description("Border type.")]
    internal enum BorderType 
    {
        /// <summary>
        /// No border
        /// </summary>
        [Description("No border")]
        None,

        /// <summary>
        /// Border is inside the object
        /// </summary>
        [Description("Border is inside the object")]
        Inner,
        
        /// <summary>
        /// Border is outside the object
        /// </summary>
        [Description("Border is outside the object")]
        Outer,
    }

    /// <summary>
    /// Counters of buffer usage, hidden from editor IntelliSense.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct BufferCountStats
    {
        public long Free;
        public long InUse;
        public long Total;
        public long Old;
    }



    /// <summary>
    /// Contour lien type for Surface series.
    /// Presents series type 5. Color by Y-value and 6. Color by Value.
    /// </summary>
    [Description("The contour line type for Surface series, 3D")]
    internal enum ContourLineType3D
    {
        /// <summary>
        /// No contour line.
        /// </summary>
        [Description("No contour line.")]
        None,


        /// <summary>
        /// Performance optimized thin vertical zones based on Y-field (height). All lines use same color..
        /// </summary>
        [Description("Performance optimized thin vertical zones based on Y-field (height). All lines use same color..")]
        FastColorZones,

        /// <summary>
        /// Performance optimized thin zone at palette step edge based on Y-field (height), various colors set by the palette.
        /// </summary>
        [Description("Performance optimized thin zone at palette step edge based on Y-field (height), various colors set by the palette.")]
        FastPalettedZones,



        /// <summary>
        /// The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.
        /// </summary>
        [Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.")]
        ColorLineByY,

        /// <summary>
        /// The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.
        /// </summary>
        [Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByY,


        /// <summary>
        /// The contour lines is calculated based on Value-field (in the 3D Surface series data point). Single color.
        /// </summary>
        [Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Single color.")]
        ColorLineByValue,

        /// <summary>
        /// The contour lines is calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.
        /// </summary>
        [Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByValue,
    }

    /// <summary>
    /// The contour lien type for Intensity/Color map series.
    /// </summary>
    [Description("The contour line type for Intensity/Color map series, 2D")]
    internal enum ContourLineTypeXY
    {
        /// <summary>
        /// No contour line.
        /// </summary>
        [Description("No contour line.")]
        None,

        /// <summary>
        /// Performance optimized thin zone at palette step edge.
        /// </summary>
        [Description("Performance optimized thin zone at palette step edge.")]
        FastColorZones,

        /// <summary>
        /// Performance optimized thin zone at palette step edge, various colors set by the palette.
        /// </summary>
        [Description("Performance optimized thin zone at palette step edge, various colors set by the palette.")]
        FastPalettedZones,

        /// <summary>
        /// The contour lines are made with actual lines. Single color.
        /// </summary>
        [Description("The contour lines are made with actual lines. Single color.")]
        ColorLine,

        /// <summary>
        /// The contour lines are made with actual lines. Various colors set by the palette.
        /// </summary>
        [Description("The contour lines are made with actual lines. Various colors set by the palette.")]
        PalettedLine,


    }

    /// <summary>
    /// Defines how to render a series
    /// </summary>
    internal enum Cull
    {
        /// <summary>
        /// Always draw all triangles.
        /// </summary>
        None = CullMode.None,

        /// <summary>
        /// Do not draw triangles that are visible as clockwise trianges.
        /// </summary>
        Clockwise = CullMode.Front,

        /// <summary>
        /// Do not draw triangles that are visible as counterclockwise triangles.
        /// </summary>
        Counterclockwise = CullMode.Back,
    }

    /// <summary>
    /// Custom styling target for ticks and grid lines.
    /// </summary>
    internal enum CustomTickAndGridRendering
    {
        /// <summary>
        /// Style ticks and grid.
        /// </summary>
        [Description("Style Ticks and Grid.")]
        Both,

        /// <summary>
        /// Style tick.
        /// </summary>
        [Description("Style Tick.")]
        Tick,

        /// <summary>
        /// Style grid.
        /// </summary>
        [Description("Style Grid.")]
        Grid,
    }

    /// <summary>
    /// Feature level of a Direct3D device.
    /// </summary>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/ff476111(v=vs.85).aspx
    [Description("DX Feature level")]
    internal enum DXFeatureLevel
    {
        /// <summary>
        /// The feature level is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Your Graphics Card is under Directx 9.1 features. Best render with OpenGL (no bitmaps and shape items).
        /// </summary>
        DX_9_1 = 37120,

        /// <summary>
        /// Direct3D feature level 9.2 is supported.
        /// </summary>
        DX_9_2 = 37376,

        /// <summary>
        /// Direct3D feature level 9.3 is supported.
        /// </summary>
        DX_9_3 = 37632,

        /// <summary>
        /// Direct3D feature level 10.0 is supported.
        /// </summary>
        DX_10_0 = 40960,

        /// <summary>
        /// Direct3D feature level 10.1 is supported.
        /// </summary>
        DX_10_1 = 41216,

        /// <summary>
        /// Direct3D feature level 11.0 is supported.
        /// </summary>
        DX_11_0 = 45056,
    }

    /// <summary>
    /// Direct3D device type.
    /// </summary>
    internal enum DeviceType
    {
        /// <summary>
        /// The hardware rasterizer is used.
        /// </summary>
        Hardware,

        /// <summary>
        /// The reference rasterizer is used.
        /// </summary>
        Software,

        // Names the engines use.
        D3D11Hardware,
        D3D11WARP
    }

    /// <summary>
    /// Directions.
    /// </summary>
    [Description("Directions.")]
    internal enum Direction
    {
        /// <summary>
        /// None.
        /// </summary>
        /// 
        [Description("None.")]
        None,
        /// <summary>
        /// Right.
        /// </summary>
        [Description("Right.")]
        Right,
        /// <summary>
        /// Up.
        /// </summary>
        [Description("Up.")]
        Up,
        /// <summary>
        /// Left.
        /// </summary>
        [Description("Left.")]
        Left,
        /// <summary>
        /// Down.
        /// </summary>
        [Description("Down.")]
        Down,
        /// <summary>
        /// Vertical (right).
        /// </summary>
        [Description("Vertical (right).")]
        Vertical,
        /// <summary>
        /// Horizontal (down).
        /// </summary>
        [Description("Horizontal (down).")]
        Horizontal,

        // Names the engines use.
        Undefined = None,
        Center
    }

    /// <summary>
    /// Minimum and maximum Y of a drawn column.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DrawColumnData
    {
        /// <summary>
        /// Packed with Pack = 1, so the struct is exactly 8 bytes with no padding.
        /// </summary>
        public float fMinY;
        public float fMaxY;
    }

    /// <summary>
    /// Selects the primitive topology and vertex layout used to build and draw 3D data.
    /// </summary>
    internal enum DrawDataType3D
    {
        TriangleStripPrimitives,
        TriangleListPrimitives,
        TriangleListPrimitivesValue,
        TexturedTriangleListPrimitives,
        LineListPrimitives,
        LineStripPrimitives,
        LineValue,
        LinesDxLine,
        LineStripDxLine,
        Dots,
        DotsValue,
        Mesh,

        // Names the engines use.
        LinePatternVertexPrimitivesVariableWidth,
        LinePatternVertexPrimitivesVariableWidthColor
    }

    /// <summary>
    /// Each effect has its own bit, so a set of loaded effects is combined with OR. No member is 0;
    /// an empty set is simply 0.
    /// </summary>
    [Flags]
    internal enum EffectFlags
    {
        BasicEffect = 1 << 0,
        BasicEffectPhong = 1 << 1,
        IntensityEffect2D = 1 << 2,
        BlurEffect = 1 << 3,
        MultiColorLineEffect = 1 << 4,
        PersistentIntensityEffect = 1 << 5,
        VolumeEffect = 1 << 6,

        // Names the engines use.
        None = 0,
        NONE = 0
    }

    /// <summary>
    /// OK = 0 is success, and every other value names why a frame could not be presented.
    /// DeviceLost and DeviceNotReset mean the device must be recreated before drawing again.
    /// </summary>
    internal enum EnumEndDrawingFrameResult
    {
        OK,
        /// <summary>
        /// Device removed
        /// Device was physically removed or the driver was upgraded.
        /// </summary>
        DeviceLost,
        /// <summary>
        /// Device not created
        /// </summary>
        NoDevice,
        /// <summary>
        /// Device not reset. The display driver ran into a problem with the video hardware and could not recover.
        /// </summary>
        DeviceNotReset,
        /// <summary>
        /// The desktop display is now locked (for example, when a user presses Ctrl-Alt-Delete).
        /// </summary>
        WindowOccluded,
        /// <summary>
        /// <see cref="PresentFlags.RestrictToOutput"/>  presentation mode change occured.
        /// </summary>
        PresentModeChanged,
        /// <summary>
        /// An invalid window handle was passed.
        /// </summary>
        InvalidWindowHandle,
        /// <summary>
        /// Some other error occured.
        /// </summary>
        OtherError
    }

    /// <summary>
    /// High uses 4 times the default texture size, so memory grows about 16-fold compared with Low;
    /// Mid uses double height.
    /// </summary>
    internal enum FontsRenderingQuality
    {
        /// <summary>
        /// Lower quality default font rendering, doesnt check global setting for High quality text rendering
        /// </summary>
        Low,

        /// <summary>
        /// Midle quality text (double heigth texture) .Checks global setting for low/high quality rendering.
        /// </summary>
        Mid,

        /// <summary>
        /// For report printing etc texts, extra high resolution is used (4x default size texture)
        /// </summary>
        High,
    }

    /// <summary>
    /// Gradient fill type.
    /// </summary>
    [Description("Gradient fill type.")]
    internal enum GradientFill
    {
        /// <summary>
        /// Solid fill, no gradient.
        /// </summary>
        [Description("Solid fill, no gradient.")]
        Solid,

        /// <summary>
        /// Linear gradient.
        /// </summary>
        [Description("Linear gradient.")]
        Linear,

        /// <summary>
        /// Gradient is shaded towards circle edges.
        /// </summary>
        [Description("Gradient is shaded towards circle edges.")]
        Radial,

        /// <summary>
        /// Gradient is shaded towards area edges like ellipse.
        /// </summary>
        [Description("Gradient is shaded towards area edges like ellipse.")]
        RadialStretched,

        /// <summary>
        /// Gradient is shaded from color1 to color2 and back to color1.
        /// </summary>
        [Description("Gradient is shaded from color1 to color2 and back to color1..")]
        Cylindrical,

        // Names the engines use.
        Not = Solid
    }

    /// <summary>
    /// Gradient fill type.
    /// </summary>
    [Description("Gradient fill type.")]
    internal enum GradientFillPoint
    {
        /// <summary>
        /// Solid fill, no gradient.
        /// </summary>
        [Description("Solid fill, no gradient.")]
        Solid,

        /// <summary>
        /// Linear gradient.
        /// </summary>
        [Description("Linear gradient.")]
        Linear,

        /// <summary>
        /// Gradient is shaded towards area edges like ellipse.
        /// </summary>
        [Description("Gradient is shaded towards area edges like ellipse.")]
        Edge,

        // Names the engines use for the same fills.
        None = Solid,
        Center = Edge,
        MiddleToEdge = Edge,

        // Names the engines use.
        Point = 3,
        Wall = 4
    }

    /// <summary>
    /// Intensity series fill style
    /// </summary>
    [Description("Intensity series fill style")]
    internal enum IntensityFillStyle
    {
        /// <summary>
        /// No fill.
        /// </summary>
        [Description("No fill.")]
        None,

        /// <summary>
        /// Coloring is made from surface data point array colors.
        /// </summary>
        [Description("Coloring is made from surface data point array colors.")]
        FromSurfacePoints,

        /// <summary>
        /// Single color tone applied over base color.
        /// </summary>
        [Description("Single color tone applied over base color.")]
        Toned,

        /// <summary>
        /// Paletted, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted, various colors set by the palette, applied over base color.")]
        Paletted

    }

    /// <summary>
    /// Intensity point structure for rendering data constuction purposes
    /// </summary>
    [Description("Intensity point structure for rendering data constuction purposes")]
    internal struct IntensityRenderingPoint
    {
        /// <summary>
        /// X-position of the point.
        /// </summary>
        public float X;
        /// <summary>
        /// Y-position of the point.
        /// </summary>
        public float Y;
        /// <summary>
        /// The field for storing the intensity value.
        /// </summary>
        public float Value;
        /// <summary>
        /// The color of the point.
        /// </summary>
        public int Color;
    }

    /// <summary>
    /// Describes the optimization of the Intensity series.
    /// </summary>
    [Description("Intensity series performance optimization.")]
    internal enum IntensitySeriesOptimization
    {
        /// <summary>
        /// Optimize series to give better performance with data changing frequently (node positions, colors and intensity values)
        /// </summary>
        [Description("Optimize series to give better performance with data changing frequently (node positions, colors and intensity values)")]
        DynamicData,

        /// <summary>
        /// Optimize series to give better performance with data changing frequently  (intensity values only)
        /// </summary>
        [Description("Optimize series to give better performance with data changing frequently (intensity values only)")]
        DynamicValuesData,

        /// <summary>
        /// Optimize series to give better performance with data that is not changed frequently
        /// </summary>
        [Description("Optimize series to give better performance with data that is not changed frequently")]
        StaticData
    }

    /// <summary>
    /// The explicit values 0 and 1 keep serialized settings stable if members are reordered.
    /// </summary>
    [Description("Light type")]
    internal enum LightType
    {
        /// <summary>
        /// Directional light used by default. 
        /// Emit light beams from a still position in the infinity. 
        /// Work horse for sunlight, ray of sunshine... etc
        /// </summary>
        [Description("Directional with parallel light beams")]
        Directional = 0,
        /// <summary>
        /// Point light is light that has a position in space and radiates light in all directions.
        /// Radiate light in all directions from a single position
        /// Work horse for light bulb, sun...
        /// </summary>
        [Description("Point of light, like sun")]
        PointOfLight = 1

    }

    /// <summary>
    /// Anti Aliasing for 3D Line series.
    /// </summary>
    [Description("Line anti-aliasing.")]
    internal enum LineAntialias
    {
        /// <summary>
        /// No anti-aliasing
        /// </summary>
        [Description("No anti-aliasing.")]
        None,

        /// <summary>
        /// Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.
        /// </summary>
        [Description("Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.")]
        Normal,
    }

    /// <summary>
    /// Undefined = 0 marks data that has no primitive topology set yet. The adjacency members
    /// supply neighbouring vertices, which a geometry shader can use for joints.
    /// </summary>
    internal enum LineDrawDataType
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined,
        /// <summary>
        /// Point list
        /// </summary>
        Points, 
        /// <summary>
        /// Line list
        /// </summary>
        LineList, 
        /// <summary>
        /// Line strip
        /// </summary>
        LineStrip,
        /// <summary>
        /// Triangle list
        /// </summary>
        TriangleList, 
        /// <summary>
        /// Triangle strip
        /// </summary>
        TriangleStrip,
        /// <summary>
        /// Line list with adjacency
        /// </summary>
        LineListWithAdjacency, 
        /// <summary>
        /// Line strip with adjacency
        /// </summary>
        LineStripWithAdjacency,
        /// <summary>
        /// Hairline list and strip, drawn at least 2 wide
        /// </summary>
        HairLineList,
        HairLineStrip,
    }

    /// <summary>
    /// Polyline joint drawing style.
    /// </summary>
    [Description("Polyline joints drawing style.")]
    internal enum LineJointMitering
    {
        /// <summary>
        /// Polyline joints are connected with circles
        /// </summary>
        [Description("Polyline joints are connected with circles")]
        Rounded,
        /// <summary>
        /// Polyline joints are connected with simple triangles
        /// </summary>
        [Description("Polyline joints are connected with simple triangles")]
        Mitered,
    }

    /// <summary>
    /// Line rendering optimization.
    /// </summary>
    [Description("Line rendering optimization for 3D lines.")]
    internal enum LineOptimization
    {
        /// <summary>
        /// Line rendering with one pixel wide line.
        /// </summary>
        [Description("Line rendering with one pixel wide line.")]
        Hairline,

        /// <summary>
        /// Line rendering as flat with specified width (by world coordinates)
        /// </summary>
        [Description("Line rendering as flat with specified width (by world coordinates).")]
        Normal,

        /// <summary>
        /// Line as shaded with specified width
        /// </summary>
        [Description("Line as shaded with specified width.")]
        NormalWithShading,

        // Names the engines use.
        None = Normal,
        PerformanceWithDxLine = 3
    }

    /// <summary>
    /// Line style draw data info.
    /// </summary>
    [Description("Line style draw data info.")]
    internal struct LineStyleDrawDataInfo
    {
        /// <summary>
        /// Primitive count for line.
        /// </summary>
        [Description("Primitive count for line.")]
        public int PrimitiveCountForLine;

        /// <summary>
        /// Primitive count for joint.
        /// </summary>
        [Description("Primitive count for joint.")]
        public int PrimitiveCountForJoint;
    }

    /// <summary>
    /// Records the size, direction flag and method name of a mapping operation; hidden from the
    /// editor.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct MappingMeasxtraData
    {
        public long Size;
        public bool Down;
        public string Method;
    }

    /// <summary>
    /// Working planes.
    /// </summary>
    internal enum Plane3D
    {
        /// <summary>
        /// Adding to XY plane.
        /// </summary>
        XY = 0,

        /// <summary>
        /// Adding to XZ plane.
        /// </summary>
        XZ = 1,

        /// <summary>
        /// Adding to YZ plane.
        /// </summary>
        YZ = 2,
    }

    /// <summary>
    /// Describes 3d bar's shape.
    /// </summary>
    internal enum PointShape3D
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
        Ellipsoid,
    }

    /// <summary>
    /// Undefined = 0 means no intensity gradient. The other members name the end points of the
    /// gradient.
    /// </summary>
    internal enum RectType
    {
        /// <summary>
        /// No intensity
        /// </summary>
        Undefined,
        /// <summary>
        /// Grades from low intensity to white
        /// </summary>
        Low,
        /// <summary>
        /// Grades from high intensity to white
        /// </summary>
        High,
        /// <summary>
        /// Grades from high intensity to low intensity
        /// </summary>
        LowHigh,
    }



}
