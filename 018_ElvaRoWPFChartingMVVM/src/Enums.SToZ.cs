/*
 * Declares the chart option enums whose names run alphabetically from S to Z, covering marker
 * shapes, surface and waterfall fill and wireframe styles, axis placement and title alignment,
 * scrolling, triggering, export formats and pointing-device input. Each type is only a set of
 * named integer constants. Most types and many members carry a DescriptionAttribute, whose text
 * reflection-based tools such as property grids can read. Members with explicit values keep their
 * numbers if the declaration order changes; members without them count up from zero in declaration
 * order. A default-initialized field of any of these types holds 0, which names a member in most
 * of them but not all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
    #region Summary
    /// <summary>
    /// Point shape.
    /// </summary>
    [Description("Point shape.")]
    public enum SeriesMarkerPointShape : int
    {
        /// <summary>
        /// The first fifteen members, 0 to 14, match Shape by name and by value, so a cast through
        /// int maps one type onto the other for that range.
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
        Bitmap = 14,
        /// <summary>
        /// HollowYAxis (15) and HollowYAxisActive (16) exist only in this enum; casting either one
        /// to Shape yields a number that names no Shape member.
        /// </summary>
        [Description("Hollow Y-axis shape with Cursor.")]
        HollowYAxis = 15,
        [Description("Hollow active Y-axis shape with Cursor.")]
        HollowYAxisActive = 16
    }
    /// <summary>
    /// Shade mode.
    /// </summary>
    [Description("Shade mode.")]
    public enum ShadeMode : int
    {
        /// <summary>
        /// Flat is implicitly 0 and Gouraud 1, so a default-initialized ShadeMode is Flat.
        /// </summary>
        Flat,
        Gouraud
    }
    /// <summary>
    ///  Point shape.
    /// </summary>
    [Description("Point shape.")]
    public enum Shape : int
    {
        /// <summary>
        /// Shape stops at Bitmap (14). Renumbering a member here or in SeriesMarkerPointShape
        /// breaks the one-to-one int mapping between the two.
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
    /// Shape type. Used with 3D PointLineSeries.
    /// </summary>
    [Description("Shape type. Used with 3D PointLineSeries.")]
    public enum ShapeType : int
    {
        /// <summary>
        /// Shape2D is implicitly 0 and is the default value; Shape3D is 1.
        /// </summary>
        Shape2D,
        Shape3D
    }
    /// <summary>
    /// On is implicitly 0 and Off is 1, so a default value means On. Swapping the two declarations
    /// would flip the meaning of any stored number.
    /// </summary>
    public enum StockSeriesPacking : int
    {
        On,
        Off
    }
    /// <summary>
    /// Stock style.
    /// </summary>
    [Description("Stock style.")]
    public enum StockStyle : int
    {
        /// <summary>
        /// CandleStick is 0 and so is the default style.
        /// </summary>
        [Description("CandleStick.")]
        CandleStick = 0,
        [Description("OptimizedCandleStick.")]
        OptimizedCandleStick = 1,
        [Description("Bars.")]
        Bars = 2
    }
    /// <summary>
    /// Surface series fill style.
    /// </summary>
    [Description("Surface series fill style.")]
    public enum SurfaceFillStyle : int
    {
        /// <summary>
        /// None is 0, so a zero-initialized fill style means no fill. According to the
        /// descriptions, PalettedByY picks palette colors by height and PalettedByValue picks them
        /// by the Value field.
        /// </summary>
        [Description("No fill.")]
        None = 0,
        [Description("Coloring is made from surface data point array colors.")]
        FromSurfacePoints = 1,
        [Description("Single color tone applied over base color.")]
        Toned = 2,
        [Description("Paletted by Y (height), various colors set by the palette, applied over base color.")]
        PalettedByY = 3,
        [Description("Paletted by Value field, various colors set by the palette.")]
        PalettedByValue = 4,
        [Description("Fill with bitmap.")]
        Bitmap = 5
    }
    /// <summary>
    /// 3D surface legend box title position.
    /// </summary>
    [Description("3D surface legend box title position.")]
    public enum SurfaceLegendBoxTitlePosition : int
    {
        [Description("Left.")]
        Left = 0,
        [Description("Top.")]
        Top = 1
    }
    /// <summary>
    /// 3D Surface series performance optimization.
    /// </summary>
    [Description("3D Surface series performance optimization.")]
    public enum SurfaceOptimization : int
    {
        /// <summary>
        /// DynamicData is 0, so it is what an unset optimization holds.
        /// </summary>
        [Description("Optimize surface to give better performance with data changing frequently")]
        DynamicData = 0,
        [Description("Optimize surface to give better performance with data that is not changed frequently")]
        StaticData = 1
    }
    /// <summary>
    /// BeforePointLineSeries is implicitly 0 and AfterPointLineSeries is 1.
    /// </summary>
    public enum SurfaceRenderingOrder
    {
        BeforePointLineSeries,
        AfterPointLineSeries
    }
    /// <summary>
    /// Surface series wireframe type.
    /// </summary>
    [Description("Surface series wireframe type.")]
    public enum SurfaceWireframeType : int
    {
        /// <summary>
        /// This enum is numbered independently of SurfaceWireframeType3D. Here 2 is
        /// WireframePalettedByValue and 4 is Dots, while in the 3D enum 2 is WireframePalettedByY
        /// and Dots is 5. Casting between the two through int changes a value's meaning.
        /// </summary>
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 2,
        [Description("Source data point colored.")]
        WireframeSourcePointColored = 3,
        [Description("Dots.")]
        Dots = 4,
        [Description("Dots, paletted.")]
        DotsPaletted = 5,
        [Description("Dots, source ,data point colored.")]
        DotsSourcePointColored = 6
    }
    /// <summary>
    /// Surface series 3D wireframe type.
    /// </summary>
    [Description("Surface series 3D wireframe type.")]
    public enum SurfaceWireframeType3D : int
    {
        /// <summary>
        /// The extra Y-palette members push later values up. For example, DotsSourcePointColored is
        /// 7 here but 6 in SurfaceWireframeType, so members correspond only by name.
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
    /// 3D annotation target crosshair style.
    /// </summary>
    [Description("3D annotation target crosshair style.")]
    public enum TargetCrossHair : int
    {
        /// <summary>
        /// Auto is 0, so an unset crosshair setting shows and hides automatically, as its
        /// description says.
        /// </summary>
        [Description("Show/hide automatically.")]
        Auto = 0,
        [Description("Show always.")]
        On = 1,
        [Description("Don't show.")]
        Off = 2
    }
    /// <summary>
    /// Target image format.
    /// </summary>
    [Description("Target image format.")]
    public enum TargetImageFormat : int
    {
        /// <summary>
        /// According to the descriptions, raster formats take values 0 to 4 and vector formats 5 to
        /// 7. Any value of 5 or more therefore names a vector format.
        /// </summary>
        [Description("Windows bitmap, raster format.")]
        Bmp = 0,
        [Description("Portable network graphics, raster format.")]
        Png = 1,
        [Description("JPG, JPEG, raster format.")]
        Jpg = 2,
        [Description("Tagged image format file, raster format.")]
        Tif = 3,
        [Description("Graphic interchange format, raster format.")]
        Gif = 4,
        [Description("Enhanced metafile, vector format.")]
        Emf = 5,
        [Description("Scalable vector grapics, vector format.")]
        Svg = 6,
        [Description("Windows metafile, vector format.")]
        Wmf = 7
    }
    /// <summary>
    /// Text shadow style.
    /// </summary>
    [Description("Text shadow style.")]
    public enum TextShadowStyle : int
    {
        /// <summary>
        /// Off is 0, so a default-initialized style draws no shadow.
        /// </summary>
        [Description("No shadow.")]
        Off = 0,
        [Description("Drop shadow with offset control.")]
        DropShadow = 1,
        [Description("High-contrast shading all around the text.")]
        HighContrast = 2
    }
    /// <summary>
    /// Members start at 1, so default(TextureWrapMode), which is 0, matches no named member, and
    /// Enum.IsDefined returns false for it.
    /// </summary>
    public enum TextureWrapMode : int
    {
        Wrap = 1,
        Mirror = 2,
        Clamp = 3,
        Border = 4,
        MirrorOnce = 5
    }
    /// <summary>
    /// Render mode for transpararent objects.
    /// </summary>
    [Description("Render mode for transpararent objects.")]
    public enum TransparencyRenderMode : int
    {
        /// <summary>
        /// Unordered is 0 and is the default. Its description notes that OrderingTriangles sorts
        /// face triangles by depth and becomes slow when an item has many faces.
        /// </summary>
        [Description("Render transparent object faces in the order they are created.")]
        Unordered = 0,
        [Description("Use shader for transparency.")]
        ShaderApproximation = 1,
        [Description("Order object face triangles in proper z-order. This would be slow on items with large count of faces.")]
        OrderingTriangles = 2
    }
    /// <summary>
    /// Triggering edge direction.
    /// </summary>
    [Description("Triggering edge direction.")]
    public enum TriggeringEdge : int
    {
        /// <summary>
        /// Raising is 0 and is the default. A value of this type is what
        /// ILevelTriggable.SeekTriggerPos takes as its edge argument, choosing between rising and
        /// falling crossings of the trigger level.
        /// </summary>
        [Description("Raising edge.")]
        Raising = 0,
        [Description("Falling edge.")]
        Falling = 1
    }
    /// <summary>
    /// Triggering series type.
    /// </summary>
    [Description("Triggering series type.")]
    public enum TriggeringSeriesType : int
    {
        /// <summary>
        /// Names which of five series kinds supplies the values for level triggering.
        /// PointLineSeries is 0 and is the default.
        /// </summary>
        [Description("A PointLineSeries is used for triggering.")]
        PointLineSeries = 0,
        [Description("A SampleDataSeries is used for triggering.")]
        SampleDataSeries = 1,
        [Description("A SampleDataBlockSeries is used for triggering.")]
        SampleDataBlockSeries = 2,
        [Description("A LiteLineSeries is used for triggering.")]
        LiteLineSeries = 3,
        [Description("A DigitalLineSeries is used for triggering.")]
        DigitalLineSeries = 4
    }
    /// <summary>
    /// Friendly scale calculation conditions.
    /// </summary>
    [Description("Friendly scale calculation conditions.")]
    public enum UserFriendlyScaleCalcCondition : int
    {
        /// <summary>
        /// NearestBigger is 0 and is the default. The three described members choose the nearest
        /// bigger, the nearest, or the nearest smaller friendly scale value.
        /// </summary>
        [Description("Find nearest bigger.")]
        NearestBigger = 0,
        [Description("Find nearest.")]
        Nearest = 1,
        [Description("Find nearest smaller.")]
        NearestSmaller = 2,
        /// <summary>
        /// Enlarge (3) and Shrink (4) have no DescriptionAttribute, so tools that read that
        /// attribute find no text for them.
        /// </summary>
        Enlarge = 3,
        Shrink = 4
    }
    /// <summary>
    /// Each named button owns a single bit, so buttons combine with bitwise OR. For example,
    /// Primary | Secondary is 0x3, and (value &amp; Tertiary) != 0 tests for the third button. None
    /// is 0, the empty set. Because of Flags, ToString prints a combination as comma-separated
    /// names.
    /// </summary>
    [Flags]
    public enum UserInteractiveDeviceButton
    {
        None = 0,
        Primary = 0x1,
        Secondary = 0x2,
        Tertiary = 0x4,
        Other1 = 0x8,
        Other2 = 0x10,
        Barrel = 0x20,
        /// <summary>
        /// NotRecognized (0x40) is a bit of its own, so it can appear in a combined value alongside
        /// real button bits.
        /// </summary>
        NotRecognized = 0x40,
        // The names the chart's button loops use (LanneRen.InputAndLifetime): the middle and first extended mouse buttons.
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Middle = Tertiary,
        /// <summary>
        /// ExtendedButton1 shares 0x8 with Other1, as Middle shares 0x4 with Tertiary. Parsing
        /// either name gives the same value, and Enum.ToString may return either name for it. The
        /// two attributes hide these aliases from property grids and IntelliSense.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        ExtendedButton1 = Other1
    }
    /// <summary>
    /// UserInteractiveObject action related to device button.
    /// </summary>
    [Description("UserInteractiveObject action related to device button.")]
    public enum UserInteractiveDeviceButtonAction
    {
        /// <summary>
        /// None is 0, so an unassigned button does nothing by default. Pan is 1 here and in both 3D
        /// enums below, but value 2 is Zoom here and Rotate in the 3D enums.
        /// </summary>
        [Description("No action.")]
        None = 0,
        [Description("Pan.")]
        Pan = 1,
        [Description("Zoom.")]
        Zoom = 2
    }
    /// <summary>
    /// UserInteractiveObject action related to device button, for 3D view.
    /// </summary>
    [Description("UserInteractiveObject action related to device button, for 3D view.")]
    public enum UserInteractiveDeviceButtonAction3D
    {
        [Description("No action.")]
        None = 0,
        [Description("Pan.")]
        Pan = 1,
        [Description("Rotate.")]
        Rotate = 2,
        /// <summary>
        /// According to the descriptions, PanPrimaryXZ, PanPrimaryXY and PanPrimaryYZ (3 to 5) pan
        /// two primary axis ranges at once. ZoomXY to ZoomYZ (6 to 8) zoom by a plane, and ZoomX to
        /// ZoomZ (9 to 11) zoom along a single axis.
        /// </summary>
        [Description("Pans the PrimaryX and PrimaryZ axis ranges.")]
        PanPrimaryXZ = 3,
        [Description("Pans the PrimaryX and PrimaryY axis ranges.")]
        PanPrimaryXY = 4,
        [Description("Pans the PrimaryY and PrimaryZ axis ranges.")]
        PanPrimaryYZ = 5,
        [Description("Zoom by XY plane.")]
        ZoomXY = 6,
        [Description("Zoom by XZ plane.")]
        ZoomXZ = 7,
        [Description("Zoom by YZ plane.")]
        ZoomYZ = 8,
        [Description("Zoom by X-axis.")]
        ZoomX = 9,
        [Description("Zoom on Y-axis.")]
        ZoomY = 10,
        [Description("Zoom on Z-axis.")]
        ZoomZ = 11
    }
    /// <summary>
    /// UserInteractiveObject action related to device button, for 3D Pie.
    /// </summary>
    [Description("UserInteractiveObject action related to device button, for 3D Pie.")]
    public enum UserInteractiveDeviceButtonAction3DPie
    {
        /// <summary>
        /// None, Pan and Rotate have the same values 0, 1 and 2 as in
        /// UserInteractiveDeviceButtonAction3D, so an int cast between the two enums keeps these
        /// three. 3D values above 2 have no member here.
        /// </summary>
        [Description("No action.")]
        None = 0,
        [Description("Pan.")]
        Pan = 1,
        [Description("Rotate.")]
        Rotate = 2,
    }
    public enum UserInteractiveDeviceButtonState
    {
        /// <summary>
        /// Pressed is implicitly 0 and is the default; Released is 1.
        /// </summary>
        Pressed,
        Released
    }
    /// <summary>
    /// User interactive device event types.
    /// </summary>
    [Description("User interactive device event types.")]
    public enum UserInteractiveDeviceEventType : int
    {        
        /// <summary>
        /// ButtonDown (0), Moved (1) and ButtonUp (2) describe single device events. ButtonClicked
        /// (3) and ButtonDoubleClicked (4) describe completed press-and-release sequences, and
        /// WheelScrolled is 5.
        /// </summary>
        [Description("Button has been pressed down.")]
        ButtonDown = 0,        
        [Description("Device has been moved.")]
        Moved = 1,        
        [Description("Button has been released.")]
        ButtonUp = 2,        
        [Description("Button has been pressed down and released.")]
        ButtonClicked = 3,        
        [Description("Button has been clicked twice.")]
        ButtonDoubleClicked = 4,        
        [Description("Wheel was scrolled.")]
        WheelScrolled = 5
    }
    /// <summary>
    /// Vertical direction.
    /// </summary>
    [Description("Vertical direction.")]
    public enum VerticalDirection
    {
        /// <summary>
        /// Center (1) lies numerically between Up (0) and Down (2), so the values are ordered from
        /// up to down. Up is the default.
        /// </summary>
        [Description("Up.")]
        Up = 0,
        [Description("Center (no direction).")]
        Center = 1,
        [Description("Down.")]
        Down = 2
    }
    /// <summary>
    /// Vertical scroll bar alignment.
    /// </summary>
    [Description("Vertical scroll bar alignment.")]
    public enum VerticalScrollBarAlignment
    {
        /// <summary>
        /// None is 0, so a default-initialized alignment leaves the scroll bar unaligned to the
        /// graph area.
        /// </summary>
        [Description("No alignment.")]
        None = 0,
        [Description("Scrollbar is vertically aligned to the right of the graph area.")]
        RightToGraph = 1,
        [Description("Scrollbar is vertically aligned to the center of the graph area.")]
        GraphCenter = 2,
        [Description("Scrollbar is vertically aligned to the left of the the graph area.")]
        LeftToGraph = 3
    }
    /// <summary>
    /// Aspect ratio.
    /// </summary>
    [Description("Aspect ratio.")]
    public enum ViewAspectRatio
    {
        /// <summary>
        /// Off is implicitly 0 and is the default; Manual is 1 and AutoLatitude is 2.
        /// </summary>
        Off,
        Manual,
        AutoLatitude
    }
    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [Description("Grid bands in between major grid lines.")]
    public enum WallGridStripXY
    {
        /// <summary>
        /// Both is 3, which equals the bitwise OR of X (1) and Y (2), even though the type has no
        /// Flags attribute. None is 0 and is the default.
        /// </summary>
        [Description("None.")]
        None = 0,
        [Description("X.")]
        X = 1,
        [Description("Y.")]
        Y = 2,
        [Description("Both.")]
        Both = 3
    }
    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [Description("Grid bands in between major grid lines.")]
    public enum WallGridStripXZ
    {
        /// <summary>
        /// This enum uses the same pattern with Z in place of Y: X is 1, Z is 2 and Both is 3.
        /// </summary>
        [Description("None.")]
        None = 0,
        [Description("X.")]
        X = 1,
        [Description("Z.")]
        Z = 2,
        [Description("Both.")]
        Both = 3
    }
    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [Description("Grid bands in between major grid lines.")]
    public enum WallGridStripYZ
    {
        [Description("None.")]
        None = 0,
        /// <summary>
        /// Here Y is 1 and Z is 2, whereas in WallGridStripXY Y is 2. The same axis letter does not
        /// carry the same number across these strip enums.
        /// </summary>
        [Description("Y.")]
        Y = 1,
        [Description("Z.")]
        Z = 2,
        [Description("Both.")]
        Both = 3
    }
    /// <summary>
    /// Wall type.
    /// </summary>
    [Description("Wall type.")]
    public enum WallType
    {
        /// <summary>
        /// Six walls are numbered 0 to 5 in declaration order, with Left at 0 as the default.
        /// </summary>
        [Description("Left wall.")]
        Left = 0,
        [Description("Right wall.")]
        Right = 1,
        [Description("Back wall.")]
        Back = 2,
        [Description("Front wall.")]
        Front = 3,
        [Description("Top wall.")]
        Top = 4,
        [Description("Bottom wall.")]
        Bottom = 5
    }
    /// <summary>
    /// Waterfall series contour line type.
    /// </summary>
    [Description("Waterfall series contour line type.")]
    public enum WaterfallContourLineType : int
    {
        /// <summary>
        /// None is 0, so a default-initialized waterfall draws no contour line. According to the
        /// descriptions, FastPalettedZones differs from FastColorZones only in taking zone colors
        /// from the palette.
        /// </summary>
        [Description("No contour line.")]
        None = 0,
        [Description("Performance optimized thin zone at palette step edge.")]
        FastColorZones = 1,
        [Description("Performance optimized thin zone at palette step edge, various colors set by the palette.")]
        FastPalettedZones = 2
    }
    /// <summary>
    /// Waterfall series wireframe type.
    /// </summary>
    [Description("Waterfall series wireframe type.")]
    public enum WaterfallWireframeType : int
    {
        /// <summary>
        /// The order differs from both surface wireframe enums: WireframeSourcePointColored is 2
        /// here but 3 in both of them. This enum has no dot modes.
        /// </summary>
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
    /// Wheel zooming.
    /// </summary>
    [Description("Wheel zooming.")]
    public enum WheelZooming
    {
        /// <summary>
        /// HorizontalAndVertical is 3, the OR of Horizontal (1) and Vertical (2), even though the
        /// type has no Flags attribute. Off is 0, so wheel zoom is disabled by default.
        /// </summary>
        [Description("Wheel zoom is disabled")]
        Off = 0,
        [Description("Horizontal zoom only.")]
        Horizontal = 1,
        [Description("Vertical zoom only.")]
        Vertical = 2,
        [Description("Zoom in horizontal and vertical direction.")]
        HorizontalAndVertical = 3
    }
    /// <summary>
    /// X-axis auto placement locations related to chart draw area.
    /// </summary>
    [Description("X-axis auto placement locations related to chart draw area.")]
    public enum XAxisAutoPlacement
    {
        /// <summary>
        /// Implicit values run from Off (0) to Explicit (5). XAxisExplicitAutoPlacementSide,
        /// declared next, has Top at 0 and Bottom at 1.
        /// </summary>
        Off,
        AllBottom,
        AllTop,
        BottomThenTop,
        TopThenBottom,
        Explicit
    }
    /// <summary>
    /// X-axis explicit automatic location.
    /// </summary>
    [Description("X-axis explicit automatic location.")]
    public enum XAxisExplicitAutoPlacementSide
    {
        Top,
        Bottom
    }
    /// <summary>
    /// Scrolling types.
    /// </summary>
    [Description("Scrolling types.")]
    public enum XAxisScrollMode
    {
        /// <summary>
        /// None is 0, so a default-initialized mode leaves the axis unscrolled. According to its
        /// description, Triggering (4) sets the X range from a detected level-trigger position, the
        /// kind of X position that ILevelTriggable.SeekTriggerPos reports through trigPosX.
        /// </summary>
        [Description("X-axis is not automatically scrolled.")]
        None = 0,
        [Description("X-axis will be scrolled when scroll position approaches end of the graph.")]
        Scrolling = 1,
        [Description("Steps the view with Step when scroll position reaches end of the graph.")]
        Stepping = 2,
        [Description("Previous trace will be left in the background and new trace will be swept over it.")]
        Sweeping = 3,
        [Description("The X axis minimum and maximum are set by detected level trigging position.")]
        Triggering = 4
    }
    /// <summary>
    /// Horizontal alignment of X-axis title.
    /// </summary>
    [Description("Horizontal alignment of X-axis title.")]
    public enum XAxisTitleAlignmentHorizontal
    {
        /// <summary>
        /// Values start at 1, so 0 is not a member. According to its description, ToValue (4)
        /// centers the title on an axis value.
        /// </summary>
        [Description("Align left.")]
        Left = 1,
        [Description("Align center.")]
        Center = 2,
        [Description("Align right.")]
        Right = 3,
        [Description("Center to axis value.")]
        ToValue = 4
    }
    /// <summary>
    /// Vertical alignment of X-axis title.
    /// </summary>
    [Description("Vertical alignment of X-axis title.")]
    public enum XAxisTitleAlignmentVertical
    {
        /// <summary>
        /// Members are declared top-down but numbered Top 3, Center 2 and Bottom 1, so a larger
        /// value means a higher position. A value of 0 matches no member.
        /// </summary>
        [Description("Align top.")]
        Top = 3,
        [Description("Align center.")]
        Center = 2,
        [Description("Align bottom.")]
        Bottom = 1
    }
    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [Description("Grid bands in between major grid lines.")]
    public enum XYAxisGridStrips
    {
        /// <summary>
        /// This enum has the same numbering as WallGridStripXY: None 0, X 1, Y 2, and Both 3, which
        /// equals X | Y.
        /// </summary>
        [Description("None.")]
        None = 0,
        [Description("X.")]
        X = 1,
        [Description("Y.")]
        Y = 2,
        [Description("Both.")]
        Both = 3
    }
    /// <summary>
    /// Y-axis arrangement mode, when there's several Y-axes defined.
    /// </summary>
    [Description("Y-axis arrangement mode, when there's several Y-axes defined.")]
    public enum YAxesLayout
    {
        /// <summary>
        /// Values start at 1, so a zero-initialized layout is none of Stacked, Layered or
        /// Segmented.
        /// </summary>
        [Description("Stack Y-axes.")]
        Stacked = 1,
        [Description("Layered Y-axes.")]
        Layered = 2,
        [Description("Segmented Y-axes.")]
        Segmented = 3
    }
    /// <summary>
    /// Y-axis auto placement locations related to chart draw area.
    /// </summary>
    [Description("Y-axis auto placement locations related to chart draw area.")]
    public enum YAxisAutoPlacement
    {
        /// <summary>
        /// Mirrors XAxisAutoPlacement member for member, with Left and Right in place of Bottom and
        /// Top. For example, AllLeft and AllBottom are both 1, and Explicit is 5 in both enums.
        /// </summary>
        Off,
        AllLeft,
        AllRight,
        LeftThenRight,
        RightThenLeft,
        Explicit
    }
    /// <summary>
    /// Y-axis explicit automatic location.
    /// </summary>
    [Description("Y-axis explicit automatic location.")]
    public enum YAxisExplicitAutoPlacementSide
    {
        /// <summary>
        /// Left is implicitly 0 and Right is 1, in the same order as YAxisPosition.
        /// </summary>
        Left,
        Right
    }
    /// <summary>
    /// Y-axis position.
    /// </summary>
    [Description("Y-axis position.")]
    public enum YAxisPosition
    {
        /// <summary>
        /// Left is 0, so a default-initialized position places the axis on the left.
        /// </summary>
        [Description("Left.")]
        Left = 0,
        [Description("Right.")]
        Right = 1
    }
    /// <summary>
    /// Horizontal alignment of Y-axis title.
    /// </summary>
    [Description("Horizontal alignment of Y-axis title.")]
    public enum YAxisTitleAlignmentHorizontal
    {
        /// <summary>
        /// Uses the same 1 to 3 numbering as the first three members of
        /// XAxisTitleAlignmentHorizontal but has no ToValue, so 0 and 4 match no member.
        /// </summary>
        [Description("Align left.")]
        Left = 1,
        [Description("Align center.")]
        Center = 2,
        [Description("Align right.")]
        Right = 3
    }
    /// <summary>
    /// Vertical alignment of Y-axis title.
    /// </summary>
    [Description("Vertical alignment of Y-axis title.")]
    public enum YAxisTitleAlignmentVertical
    {
        /// <summary>
        /// Top 3, Center 2 and Bottom 1 repeat the XAxisTitleAlignmentVertical numbering. ToValue
        /// is 4, so the rule that a larger value means higher holds only from 1 to 3.
        /// </summary>
        [Description("Align top.")]
        Top = 3,
        [Description("Align center.")]
        Center = 2,
        [Description("Align bottom.")]
        Bottom = 1,
        [Description("Center to axis value.")]
        ToValue = 4
    }
    /// <summary>
    /// DataAndLabelsArea is the only member and gets value 0, so every default-initialized
    /// ZoomArea3D holds it.
    /// </summary>
    public enum ZoomArea3D
    {
        [Description("Zoom to fit all data and LabelsArea (the graph) to area limited by margins and ZoomPadding.")]
        DataAndLabelsArea
    }
    /// <summary>
    /// Data is implicitly 0 and is the default, LabelsArea is 1 and DefaultSettings is 2.
    /// </summary>
    public enum ZoomAreaRound
    {
        [Description("Zoom to show all data")]
        Data,
        [Description("Zooming based on LabelsArea, showing the graph and the labels.")]
        LabelsArea,
        [Description("Zooming based on the default zoom and centering settings")]
        DefaultSettings
    }
    #endregion
}
