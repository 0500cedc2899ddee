using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// HRESULT codes as unsigned values, so a caught exception's result code can be compared
    /// without sign conversion.
    /// </summary>
    internal enum SDXExceptionValues : uint
    {
        /// <summary>
        /// The standard Windows E_OUTOFMEMORY result code, matched when device or resource creation
        /// runs out of memory.
        /// </summary>
        OutOfMemory = (0x8007000Eu),
    }
    /// <summary>
    /// Buffer pool counters, hidden from IntelliSense; Total is expected to be at least Free plus
    /// InUse when counted together.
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
    /// Outcome of ending a frame; OK is zero so any nonzero value means the frame was not presented
    /// normally.
    /// </summary>
    internal enum EnumEndDrawingFrameResult
    {
        OK = 0,
        DeviceLost,
        NoDevice,
        DeviceNotReset,
        WindowOccluded,
        PresentModeChanged,
        InvalidWindowHandle,
        /// <summary>
        /// Catch-all for failures not covered by the specific values above; keep it last when
        /// adding new cases.
        /// </summary>
        OtherError,
    }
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
        [Description("Fit image to fill area and keep original image aspect ratio.")]
        Fit,
    }
    /// <summary>
    /// Explicitly int-backed so values can be cast directly; order matters if they are stored or
    /// indexed by number.
    /// </summary>
    internal enum BitmapSaveFormat : int
    {
        Bmp,
        Gif,
        Jpg,
        Png,
        Tif,
        Wmf
    }
    /// <summary>
    /// Numbered from one to match the Direct3D blend operation values, so casts to the native enum
    /// stay correct.
    /// </summary>
    internal enum BlendOperation
    {
        Add = 1,
        Subtract = 2,
        ReverseSubtract = 3,
        Minimum = 4,
        Maximum = 5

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
        Outer
    }
    /// <summary>
    /// The contour line type for Surface series, 3D
    /// </summary>
    [Description("The contour line type for Surface series, 3D")]
    internal enum ContourLineType3D
    {
        /// <summary>
        /// No contour line.
        /// </summary>
        [Description("No contour line.")]
        None = 0,
        /// <summary>
        /// Performance optimized thin vertical zones based on Y-field (height). All lines use same color..
        /// </summary>
        [Description("Performance optimized thin vertical zones based on Y-field (height). All lines use same color..")]
        FastColorZones = 1,
        /// <summary>
        /// Performance optimized thin zone at palette step edge based on Y-field (height), various colors set by the palette.
        /// </summary>
        [Description("Performance optimized thin zone at palette step edge based on Y-field (height), various colors set by the palette.")]
        FastPalettedZones = 2,
        /// <summary>
        /// The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.
        /// </summary>
        [Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.")]
        ColorLineByY = 3,
        /// <summary>
        /// The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.
        /// </summary>
        [Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByY = 4,
        /// <summary>
        /// The contour lines is calculated based on Value-field (in the 3D Surface series data point). Single color.
        /// </summary>
        [Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Single color.")]
        ColorLineByValue = 5,
        /// <summary>
        /// The contour lines is calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.
        /// </summary>
        [Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByValue = 6,
    }

    /// <summary>
    /// The contour line type for Intensity/Color map series, 2D
    /// </summary>
    [Description("The contour line type for Intensity/Color map series, 2D")]
    internal enum ContourLineTypeXY
    {
        /// <summary>
        /// No contour line.
        /// </summary>
        [Description("No contour line.")]
        None = 0,
        /// <summary>
        /// Performance optimized thin zone at palette step edge.
        /// </summary>
        [Description("Performance optimized thin zone at palette step edge.")]
        FastColorZones = 1,
        /// <summary>
        /// Performance optimized thin zone at palette step edge, various colors set by the palette.
        /// </summary>
        [Description("Performance optimized thin zone at palette step edge, various colors set by the palette.")]
        FastPalettedZones = 2,
        /// <summary>
        /// The contour lines are made with actual lines. Single color.
        /// </summary>
        [Description("The contour lines are made with actual lines. Single color.")]
        ColorLine = 3,
        /// <summary>
        /// The contour lines are made with actual lines. Various colors set by the palette.
        /// </summary>
        [Description("The contour lines are made with actual lines. Various colors set by the palette.")]
        PalettedLine = 4,
    }
    /// <summary>
    /// Starts at one to match the Direct3D cull mode numbering; zero is not a valid member.
    /// </summary>
    internal enum Cull
    {
        None = 1,
        Clockwise = 2,
        Counterclockwise = 3
    }
    /// <summary>
    /// Selects which of tick and grid get custom styling; Both is zero and so is the default.
    /// </summary>
    internal enum CustomTickAndGridRendering
    {
        /// <summary>
        /// Style Ticks and Grid.
        /// </summary>
        [Description("Style Ticks and Grid.")]
        Both = 0,
        /// <summary>
        /// Style Tick.
        /// </summary>
        [Description("Style Tick.")]
        Tick,
        /// <summary>
        /// Style Grid.
        /// </summary>
        [Description("Style Grid.")]
        Grid,
    }
    /// <summary>
    /// Rendering device type.
    /// </summary>
    [Description("Rendering device type.")]
    internal enum RendererDeviceType
    {
        /// <summary>
        /// Hardware and software variants for the Direct3D 9 and Direct3D 11 engines; the suffix
        /// names the API generation.
        /// </summary>
        HardwareOnlyD9,
        SoftwareOnlyD9,
        HardwareOnlyD11,
        SoftwareOnlyD11,
    }
    /// <summary>
    /// Zero is Hardware, so a default-initialized settings struct requests a hardware device.
    /// </summary>
    internal enum DeviceType
    {
        Hardware = 0,
        Software = 1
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
        [Description("None.")]
        None = 0,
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
    }

    /// <summary>
    /// Pack = 1 keeps the layout as two tightly packed floats, eight bytes, so arrays can be copied
    /// to GPU or native buffers unchanged.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DrawColumnData
    {
        /// <summary>
        /// Vertical extent of one column; fMinY is expected not to exceed fMaxY.
        /// </summary>
        public float fMinY;
        public float fMaxY;
    };
    /// <summary>
    /// Packed with no padding; field order defines the binary layout, so reorder or insert fields
    /// only together with every consumer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DrawColumnForArea
    {
        public float fX; // X coordinate
        public int iPointsInColumn; // Count of points in column
        public float fHighMaxY;
        public float fHighMinY;
        public float fLowMaxY;
        public float fLowMinY;
        /// <summary>
        /// First and last Y of points running in the reverse direction within the column.
        /// </summary>
        public float fFirstLowY; // Reversed points in column
        public float fLastLowY;
        public float fFirstHighY;
        public float fLastHighY;
        public int iReverseCount; // Count of columns in opposite direction in previous point.
        /// <summary>
        /// Incremented each time the column's triangle list has to be emitted.
        /// </summary>
        public int iMinIndex; // Count every time when we need to draw triangle list from column
    };
    /// <summary>
    /// Primitive kind for 3D draw data; the numbering differs from the Direct3D 9 DrawDataType, so
    /// do not cast between them.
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
    }
    /// <summary>
    /// Start settings passed to the rendering engine when the device is created.
    /// </summary>
    internal struct EngineInitSettings
    {
        /// <summary>
        /// Multisampling factor; one or zero typically means no anti-aliasing.
        /// </summary>
        public UInt32 antiAliasFactor;
        public bool waitForVSync;
        public bool forceDeviceCreateOnResize;
        /// <summary>
        /// NonSerialized only affects fields when the type is serializable; here it marks values
        /// not meant to be persisted.
        /// </summary>
        [NonSerialized()]
        public ElvaRo.RenderingDefinitions.DeviceType deviceType;
        public bool designMode;
        public bool wpfControl;
        [NonSerialized()]
        public ElvaRo.RenderingDefinitions.SizeFloat sizeDPIFactor;
        public bool DpiAware;
        [NonSerialized()]
        public FontsRenderingQuality fontQuality;
        [NonSerialized()]
        public ElvaRo.WPF.Charting.GPUPreference gpuPreference;
        public bool D2DEnabled;
        public bool HeadlessMode;
        /// <summary>
        /// Requested surface size, used when the engine has no window to measure, such as in
        /// headless mode.
        /// </summary>
        public double Width;
        public double Height;
        /// <summary>
        /// Native window the device attaches to; IntPtr.Zero means there is no parent window.
        /// </summary>
        public IntPtr ParentHandle;
    }
    internal enum FontsRenderingQuality
    {
        Low,
        Mid,
        High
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
        Solid = 0,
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
        /// Gradient is shaded from color1 to color2 and back to color1..
        /// </summary>
        [Description("Gradient is shaded from color1 to color2 and back to color1..")]
        Cylindrical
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
        Solid = 0,       
        /// <summary>
        /// Linear gradient.
        /// </summary>
        [Description("Linear gradient.")]
        Linear,
        /// <summary>
        /// Gradient is shaded towards area edges like ellipse.
        /// </summary>
        [Description("Gradient is shaded towards area edges like ellipse.")]
        Edge
    }

    /// <summary>
    /// Access to raw bitmap pixels; GetStride is bytes per row and can exceed width times bytes per
    /// pixel because of row padding.
    /// </summary>
    internal interface IBitmapData
    {
        SizeFloat GetSize();
        int GetStride(); 
        BitmapColorOrder GetBitmapOrder();
        /// <summary>
        /// When preMultiplied is true, color channels are returned multiplied by alpha.
        /// </summary>
        byte[] GetData(bool preMultiplied = false);
        ColorRD[] GetPalette();
        bool Save(System.IO.Stream stream, BitmapSaveFormat format);
        bool Save(string fileName);
    }

    /// <summary>
    /// Debug overlay drawing for the renderer; colors are packed ARGB integers.
    /// </summary>
    internal interface IDebugRE
    {
        void DrawDebugMark(PointFloat point, int color);
        void DrawDebugLine(PointFloat from, PointFloat to, int color);
        /// <summary>
        /// LTC and RBC are the left-top and right-bottom corners of the rectangle.
        /// </summary>
        void DrawDebugRectangle(PointFloat LTC, PointFloat RBC, int color);
        void DrawDebugEllipse(PointFloat center, float width, float height, float angle, int color);

        Boolean UseD3DImage { get; set; }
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
		Paletted,
    };
    /// <summary>
    /// Intensity series performance optimization.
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
		/// Optimize series to give better performance with data changing frequently (intensity values only)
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
    /// Light type
    /// </summary>
    [Description("Light type")]
    internal enum LightType
    {
        /// <summary>
        /// Directional with parallel light beams
        /// </summary>
        [Description("Directional with parallel light beams")]
        Directional,
        /// <summary>
        /// Point of light, like sun
        /// </summary>
        [Description("Point of light, like sun")]
        PointOfLight
    };

    /// <summary>
	/// Line anti-aliasing.
	/// </summary>
	[Description("Line anti-aliasing.")]
	internal enum LineAntialias
    {
		/// <summary>
		/// No anti-aliasing.
		/// </summary>
		[Description("No anti-aliasing.")]
		None,
		/// <summary>
		/// Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.
		/// </summary>
		[Description("Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.")]
		Normal
    };
    /// <summary>
    /// Topology of line draw data; Undefined is zero so uninitialized data is recognizable.
    /// </summary>
    internal enum LineDrawDataType
    {
        Undefined,
        Points,
        LineList,
        LineStrip,
        TriangleList,
        TriangleStrip,
        LineListWithAdjacency,
        LineStripWithAdjacency,
    }
    /// <summary>
    /// Polyline joints drawing style.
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
        Mitered
    }
    /// <summary>
    /// Line rendering optimization for 3D lines.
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
		/// Line rendering as flat with specified width (by world coordinates).
		/// </summary>
		[Description("Line rendering as flat with specified width (by world coordinates).")]
		Normal,

		/// <summary>
		/// Line as shaded with specified width.
		/// </summary>
		[Description("Line as shaded with specified width.")]
		NormalWithShading
    }
    /// <summary>
    /// Line patterns.
    /// </summary>
    [Description("Line patterns.")]
    internal enum LinePattern
    {
        /// <summary>
        /// Solid line.
        /// </summary>
        [Description("Solid line.")]
        Solid = -1,

        /// <summary>
        /// Dot line.
        /// </summary>
        [Description("Dot line.")]
        Dot = 0xF0F0F0F,
        /// <summary>
        /// Pattern masks are 32-bit bit masks where set bits are drawn, so one repeat spans 32
        /// steps; Solid is -1, all bits set.
        /// </summary>
        DotDense = 0x11111111,
        /// <summary>
        /// Dash line.
        /// </summary>
        [Description("Dash line.")]
        Dash = 0xFFFF,

        /// <summary>
        /// Dash-dot line.
        /// </summary>
        [Description("Dash-dot line.")]
        DashDot = 0x3FFC030,
        /// <summary>
        /// Bit patterns are stored as int, so masks with the high bit set would need unchecked
        /// casts; this one stays below it.
        /// </summary>
        DashDotDense = 0x33C678CF,

        /// <summary>
        /// Small dot line.
        /// </summary>
        [Description("Small dot line.")]
        SmallDot = 0x55555555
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
    /// Hidden from IntelliSense; Down tells which direction the measurement applies to and Method
    /// names the measured call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct MappingMeasxtraData
    {
        public long Size;
        public Boolean Down;
        public string Method;
    }

    /// <summary>
    /// Names an axis-aligned plane in 3D space by the two axes it spans.
    /// </summary>
    internal enum Plane3D
    {
        XY,
        XZ,
        YZ
    }
    /// <summary>
    /// Zero is Box, so unset point shapes default to boxes.
    /// </summary>
    internal enum PointShape3D
    {
        /// <summary>
        /// Box.
        /// </summary>
        [Description("Box.")]
        Box = 0,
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
    /// <summary>
    /// Low and High flag which bound of a range a rectangle covers; LowHigh covers both.
    /// </summary>
    internal enum RectType
    {
        Undefined = 0,
        Low,
        High,
        LowHigh
    }
    /// <summary>
    /// Point shape.
    /// </summary>
    [Description("Point shape.")]
    internal enum Shape
    {
        /// <summary>
        /// Hollow Basic Active.
        /// </summary>
        [Description("Hollow Basic Active.")]
        HollowBasicActive = 0,
        /// <summary>
        /// Hollow Basic.
        /// </summary>
        [Description("Hollow Basic.")]
        HollowBasic,
        /// <summary>
        /// Hollow Harmonic.
        /// </summary>
        [Description("Hollow Harmonic.")]
        HollowHarmonic,
        /// <summary>
        /// Hollow Active Sideband.
        /// </summary>
        [Description("Hollow Active Sideband.")]
        HollowActiveSideband,
        /// <summary>
        /// Hollow Sideband.
        /// </summary>
        [Description("Hollow Sideband.")]
        HollowSideband,
        /// <summary>
        /// Hollow tailed Active.
        /// </summary>
        [Description("Hollow tailed Active.")]
        HollowTailedActive,
        /// <summary>
        /// Hollow Tailed.
        /// </summary>
        [Description("Hollow Tailed.")]
        HollowTailed,
        /// <summary>
        /// Rectangle.
        /// </summary>
        [Description("Rectangle.")]
        Rectangle,
        /// <summary>
        /// Triangle.
        /// </summary>
        [Description("Triangle.")]
        Triangle,
        /// <summary>
        /// Circle.
        /// </summary>
        [Description("Circle.")]
        Circle,
        /// <summary>
        /// Flag.
        /// </summary>
        [Description("Flag.")]
        Flag,
        /// <summary>
        /// Flag with lightning bolt.
        /// </summary>
        [Description("Flag with lightning bolt.")]
        FlagLightning,
        /// <summary>
        /// Cross.
        /// </summary>
        [Description("Cross.")]
        Cross,
        /// <summary>
        /// Aiming cross.
        /// </summary>
        [Description("Aiming cross.")]
        CrossAim,
        /// <summary>
        /// Bitmap graphics.
        /// </summary>
        [Description("Bitmap graphics.")]
        Bitmap,
        /// <summary>
        /// Hexagon.
        /// </summary>
        [Description("Hexagon.")]
        Hexagon,
    }
    /// <summary>
    /// Starts at one to match the Direct3D shade mode numbering.
    /// </summary>
    internal enum ShadeMode
    {
        Flat = 1,
        Gouraud,
        Phong
    }
    /// <summary>
    /// Explicit values keep the 2D and 3D distinction stable when stored as numbers.
    /// </summary>
    internal enum ShapeType
    {
        Shape2D = 0,
        Shape3D = 1,
    }
    /// <summary>
    /// Font slant shared by the 2D and 3D text paths; Normal is zero and the default.
    /// </summary>
    internal enum SharedFontStyle
    {
        Normal,
        Oblique,
        Italic
    }
    /// <summary>
    /// Surface series wireframe type
    /// </summary>
    [Description("Surface series wireframe type")]
    internal enum SurfaceWireframeType
    {
        /// <summary>
        /// No wireframe.
        /// </summary>
        [Description("No wireframe.")]
        None = 0,

        /// <summary>
        /// Wireframe mesh, solid color.
        /// </summary>
        [Description("Wireframe mesh, solid color.")]
        Wireframe,

        /// <summary>
        /// Wireframe mesh, paletted color by Value.
        /// </summary>
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue,
               
        /// <summary>
        /// Source data point colored.
        /// </summary>
        [Description("Source data point colored.")]
        WireframeSourcePointColored,

        /// <summary>
        /// Dots.
        /// </summary>
        [Description("Dots.")]
        Dots,

        /// <summary>
        /// Dots, paletted.
        /// </summary>
        [Description("Dots, paletted.")]
        DotsPaletted,

        /// <summary>
        /// Dots, source data point colored.
        /// </summary>
        [Description("Dots, source data point colored.")]
        DotsSourcePointColored

    };
    /// <summary>
    /// Surface series wireframe type
    /// </summary>
    [Description("Surface series wireframe type")]
    internal enum SurfaceWireframeType3D
    {
        /// <summary>
        /// No wireframe.
        /// </summary>
        [Description("No wireframe.")]
        None = 0,

        /// <summary>
        /// Wireframe mesh, solid color.
        /// </summary>
        [Description("Wireframe mesh, solid color.")]
        Wireframe,

        /// <summary>
        /// Wireframe mesh, paletted color.
        /// </summary>
        [Description("Wireframe mesh, paletted color.")]
        WireframePaletted,
 
        /// <summary>
        /// Source data point colored.
        /// </summary>
        [Description("Source data point colored.")]
        WireframeSourcePointColored,

        /// <summary>
        /// Dots.
        /// </summary>
        [Description("Dots.")]
        Dots,

        /// <summary>
        /// Dots, paletted.
        /// </summary>
        [Description("Dots, paletted.")]
        DotsPaletted,

        /// <summary>
        /// Dots, source data point colored.
        /// </summary>
        [Description("Dots, source data point colored.")]
        DotsSourcePointColored
    };
    /// <summary>
    /// Numbered from one to match the Direct3D texture address modes, so values cast directly to
    /// the native enum.
    /// </summary>
    internal enum TextureAddress
    {
        Wrap = 1,
        Mirror = 2,
        Clamp = 3,
        Border = 4,
        MirrorOnce = 5
    }
    /// <summary>
    /// Waterfall series wireframe type
    /// </summary>
    [Description("Waterfall series wireframe type")]
    internal enum WaterfallWireframeType
    {
        /// <summary>
        /// No wireframe.
        /// </summary>
        [Description("No wireframe.")]
        None = 0,

        /// <summary>
        /// Wireframe mesh, solid color.
        /// </summary>
        [Description("Wireframe mesh, solid color.")]
        Wireframe,

        /// <summary>
        /// Wireframe, source data point colored.
        /// </summary>
        [Description("Wireframe, source data point colored.")]
        WireframeSourcePointColored,

        /// <summary>
        /// Wireframe mesh, paletted color.
        /// </summary>
        [Description("Wireframe mesh, paletted color.")]
        WireframePaletted,
    };

    /// <summary>
	/// Intensity point structure for rendering data constuction purposes
	/// </summary>
	[Description("Intensity point structure for rendering data constuction purposes")]
	internal struct IntensityRenderingPoint
    {
        /// <summary>
        /// Position, scalar value and packed color of one intensity node, used while building
        /// vertex data.
        /// </summary>
        public float X;
        public float Y;
        public float Value;
        public int Color;
    }

    /// <summary>
    /// Explicit values match the Direct3D 9 depth buffer mode numbering.
    /// </summary>
    internal enum ZBufferType
    {
        DontUseZBuffer = 0,
        UseZBuffer = 1,
        UseWBuffer = 2
    }
    /// <summary>
    /// Zoom direction of the rubber-band box; None disables it.
    /// </summary>
    internal enum ZoomBoxStyle
    {
        None = 0,
        In,
        Out
    }
}
