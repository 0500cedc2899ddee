/*
 * Holds the per-instance state of a WinForms chart control that is split across partial class
 * files, and gives each field its starting value. Most of the fields are set to sentinel values
 * such as -1, NaN, MinValue or true, or to empty lists, so that a chart starts in a known state
 * before anything has been laid out or drawn. Seven theme presets are built as instance fields
 * with object initializers, so every chart gets its own copies of the preset objects and their
 * palettes. A static accessor returns a shared value. The constructor raises a flag only while its
 * initialization call runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.ChartTypes;
using ElvaRo.WinForms.Charting.PieChart;
using ElvaRo.WinForms.Charting.Shapes;
using ElvaRo.WinForms.Charting.SmartColoring;
using ElvaRo.WinForms.Charting.ViewXY.Animations;


using SharpDX.Direct3D9;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.WinForms.IO;
using System.Linq;
using ElvaRo.WinForms.Charting.TableVisualization;
using ElvaRo.WinForms.Maps;
using ElvaRo.WinForms.Charting.UI.Text;
using ElvaRo.WinForms.Charting.ViewXY;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Colorings;
using ElvaRo.WinForms.IO.ViewXY.Surface3D;
using ElvaRo.WinForms.Charting.UI.Buttons;
using ElvaRo.WinForms.Charting.View3D;
using ElvaRo.WinForms.Charting.ViewXY.Legend;
using ElvaRo.WinForms.Charting.UI.Scrollbars;
using ElvaRo.WinForms.Charting.Scrolling;
using ElvaRo.OGL.Misc;
using SharpDX.Windows;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace ElvaRo.WinForms.Charting {
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt {

#pragma warning disable 1591
        #region --- Properties ---

        /// <summary>
        /// Starts true, together with m_brokenModeChanged, so both flags are raised on a newly
        /// constructed chart before any other code has touched them.
        /// </summary>
        [NonSerialized]
        bool m_brokenMode = true;
        /// <summary>
        /// Also starts true, so the changed flag agrees with the initial mode value instead of
        /// reporting no change.
        /// </summary>
        [NonSerialized]
        bool m_brokenModeChanged = true;

        #region --- Semitransparent blink/auto-calibrate indication rectangles ---

        /// <summary>
        /// The only colour in this group that is produced through a helper call on a default
        /// colour, rather than built directly with ColorRD.FromArgb.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBlinkGradientStart = tcwxo.hqdsx(DefaultColors.BlinkGradientStart);

        /// <summary>
        /// Alpha 128 out of 255 gives white at about half opacity. The next four fields start with
        /// the same value but are separate fields, so each one can be changed on its own.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBlinkGradientEnd = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// Same half-opaque white as the blink gradient end. It has its own field so the blink
        /// rectangle colour can differ from the gradient colour.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRectangleBlink = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// Half-opaque white, kept apart from the blink colour so hover and blink can be styled
        /// separately.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRectangleHover = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// Half-opaque white backing for axis labels. It is initialized independently of the
        /// indication rectangle colours around it.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBackgroundAxisLabels = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// Half-opaque white for the auto-calibrate rectangle, matching the blink colours by
        /// default only.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorCalibrateRectangle = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// Starts at 1 rather than 0. Code that reads this counter sees 1 on a new chart.
        /// </summary>
        [NonSerialized]
        internal int m_blinkCounter = 1;

        /// <summary>
        /// Starts at 1, like m_blinkCounter, but it is kept as a separate counter so calibrate and
        /// blink indications can advance independently.
        /// </summary>
        [NonSerialized]
        internal int m_calibrateCounter = 1;
        #endregion -- Semitransparent blink/auto-calibrate indication rectangles --


        /// <summary>
        /// Initialized to -1, a value no control width can take. Any comparison against a real
        /// width of 0 or more finds them unequal the first time.
        /// </summary>
        [NonSerialized]
        int m_previousWidth = -1;
        /// <summary>
        /// Initialized to -1 for the same reason as m_previousWidth, so a real height of 0 or more
        /// never matches the starting value.
        /// </summary>
        [NonSerialized]
        int m_previousHeight = -1;
        /// <summary>
        /// double.MinValue is far below any practical coordinate, so a first comparison with a real
        /// X value does not match.
        /// </summary>
        [NonSerialized]
        internal double m_previousX = double.MinValue;
        /// <summary>
        /// Same sentinel as m_previousX, applied to the Y coordinate.
        /// </summary>
        [NonSerialized]
        internal double m_previousY = double.MinValue;

       

        /// <summary>
        /// Stores the background colour packed into a 32-bit ARGB integer by ToArgb(), with alpha
        /// in the high byte. Unlike most neighbouring fields, it carries no [NonSerialized] mark.
        /// </summary>
        int m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();

        /// <summary>
        /// Starts at 1.
        /// </summary>
        [NonSerialized]
        int m_renderInterval = 1;

        #region --- Delayed rendering --------------------------------------------------


        /// <summary>
        /// A first-in, first-out queue, so items are taken out in the order they were added. It
        /// starts empty.
        /// </summary>
        [NonSerialized]
        Queue<tcwze> m_delayedRenderQueue = new Queue<tcwze>();

        /// <summary>
        /// IntPtr.Zero means no native handle is stored yet.
        /// </summary>
        [NonSerialized]
        IntPtr m_renderHandle = IntPtr.Zero;
        /// <summary>
        /// Created with the parameterless constructor, so its sequence is seeded by the runtime and
        /// is not reproducible from run to run.
        /// </summary>
        [NonSerialized]
        System.Random m_random = new System.Random();

        /// <summary>
        /// Starts as an empty string, paired with m_lastMessageId.
        /// </summary>
        [NonSerialized]
        string m_lastMessage = "";
        /// <summary>
        /// -1 is outside the usual range of non-negative identifiers, so it cannot match a real
        /// message id of 0 or more.
        /// </summary>
        [NonSerialized]
        int m_lastMessageId = -1;

        #endregion -- Delayed rendering ------------------------------------------------

        // Synchronization object for GUI stuff.
        [NonSerialized]
        object m_guiSyncObject = new Object();

        /// <summary>
        /// Starts as an empty string, separate from m_lastMessage and m_lastExceptionText.
        /// </summary>
        [NonSerialized]
        string m_errorMessage = "";
        [NonSerialized]
        string m_initErrorMessage = "Amznfm5hcmN0aW9uLmNvbThZb3UgY2FuIG5vdCB1c2UgdGhlIGNoYXJ0IGJlY2F1c2UgdGhlIGNoYXJ0IHdhcyBub3QgaW5pdGlhbGl6ZWQgY29ycmVjdGx5LiBDaGNrIG9iamVjdCBpbml0aWFsaXphdGlvbiBjb2RlIGJhc2VkIG9uIG1hbnVhbC4=";

        /// <summary>
        /// volatile makes every read fetch the latest written value, so threads checking the
        /// condition code without taking m_conditionLock still see updates. Reads and writes that
        /// need to be combined should go through the lock. It starts at OK.
        /// </summary>
        [NonSerialized]
        internal volatile ChartConditionCode m_conditionCode = ChartConditionCode.OK;
        /// <summary>
        /// A dedicated lock object that is used only for locking, so outside code holding a
        /// reference to the chart cannot take this lock by accident.
        /// </summary>
        [NonSerialized]
        internal object m_conditionLock = new object();
        /// <summary>
        /// Starts true, so a new chart begins in the needs-refresh state.
        /// </summary>
        [NonSerialized]
        internal bool m_needsRefresh = true;


        /// <summary>
        /// Built from the integer 0 by the ColorRD constructor.
        /// </summary>
        [NonSerialized]
        ColorRD m_colorTransparent = new ColorRD(0);

        #region --- Image from Graphics Path rendering scaling variables ---
        /// <summary>
        /// Scale factor (1, 1) is the identity, so images are not resized until it is changed.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_imageScaleFactor = new PointFloat(1.0f, 1.0f);
        /// <summary>
        /// 1.0 is the identity scale on X, matching the X component of m_imageScaleFactor.
        /// </summary>
        [NonSerialized]
        internal float m_imageScaleX = 1.0f;
        /// <summary>
        /// 1.0 is the identity scale on Y, matching the Y component of m_imageScaleFactor.
        /// </summary>
        [NonSerialized]
        internal float m_imageScaleY = 1.0f;
        /// <summary>
        /// Size 0 × 0 differs from any non-empty output size. This field carries no [NonSerialized]
        /// mark.
        /// </summary>
        SizeInt m_lastOutputStreamSize = new SizeInt(0, 0);
        #endregion -- Image from Graphics Path rendering scaling variables ---

        /// <summary>
        /// True until something clears it, so the first paint of a new chart can be told apart from
        /// later ones.
        /// </summary>
        [NonSerialized]
        bool m_firstPaint = true;

        /// <summary>
        /// Both coordinates are NaN, and NaN compares unequal to every value including itself. An
        /// equality test against any real mouse position therefore fails until a real point is
        /// stored.
        /// </summary>
        [NonSerialized]
        PointFloat m_lastMousePoint = new PointFloat(float.NaN, float.NaN);

        /// <summary>
        /// Starts true, so layout is treated as changed on a new chart.
        /// </summary>
        [NonSerialized]
        bool m_layoutChanged = true;
        /// <summary>
        /// -1 is not a valid index into any collection, so it reads as no renderer device chosen.
        /// It goes together with m_rendererDeviceType being None.
        /// </summary>
        [NonSerialized]
        internal int m_rendererDeviceIndex = -1;
        /// <summary>
        /// None matches the -1 index above, so index and type both start in the no-device state.
        /// </summary>
        [NonSerialized]
        internal RendererDeviceType m_rendererDeviceType = RendererDeviceType.None;

        /// <summary>
        /// NaN never equals any level, so a comparison with a real clear level always reports a
        /// difference until one is stored.
        /// </summary>
        [NonSerialized]
        float m_fastClearLevel = float.NaN;

        [NonSerialized]
        tcwxq m_renderState = tcwxq.uyajc;

        /// <summary>
        /// All four surface edges start at -1.0, so the rectangle they form, (-1, -1) to (-1, -1),
        /// has zero size.
        /// </summary>
        [NonSerialized]
        internal float m_surfaceLeft = -1.0f;
        /// <summary>
        /// Top edge sentinel, matching m_surfaceLeft.
        /// </summary>
        [NonSerialized]
        internal float m_surfaceTop = -1.0f;
        /// <summary>
        /// Right edge sentinel. It equals the left edge, so the starting width is zero.
        /// </summary>
        [NonSerialized]
        internal float m_surfaceRight = -1.0f;
        /// <summary>
        /// Bottom edge sentinel. It equals the top edge, so the starting height is zero.
        /// </summary>
        [NonSerialized]
        internal float m_surfaceBottom = -1.0f;
        /// <summary>
        /// Starts at -1, so it differs from any revision number of 0 or more.
        /// </summary>
        [NonSerialized]
        internal int m_surfaceRevision = -1;
        /// <summary>
        /// An array of exactly two points, created once per chart. Valid indexes are 0 and 1, and
        /// any other index throws.
        /// </summary>
        [NonSerialized]
        PointFloat[] m_tempPointsA = new PointFloat[2] { new PointFloat(), new PointFloat() };
        /// <summary>
        /// Second two-point array, independent of m_tempPointsA. Code can fill both without one
        /// overwriting the other.
        /// </summary>
        [NonSerialized]
        PointFloat[] m_tempPointsB = new PointFloat[2] { new PointFloat(), new PointFloat() };
        /// <summary>
        /// Third two-point array, also allocated once and separate from the other two.
        /// </summary>
        [NonSerialized]
        PointFloat[] m_tempPointsC = new PointFloat[2] { new PointFloat(), new PointFloat() };

        /// <summary>
        /// Computed once per instance when the chart is constructed, about 1.41421356, so code can
        /// read it instead of calling Math.Sqrt each time.
        /// </summary>
        [NonSerialized]
        double m_sqrt2 = Math.Sqrt(2.0);
        /// <summary>
        /// True on a new chart, marking that no update has happened yet.
        /// </summary>
        [NonSerialized]
        bool m_firstUpdate = true;

        /// <summary>
        /// A Stopwatch created with its constructor is not running and has zero elapsed time. Start
        /// or Restart must be called before its readings mean anything.
        /// </summary>
        [NonSerialized]
        Stopwatch m_renderStopwatch = new Stopwatch();
        /// <summary>
        /// Starts true, so rendering is enabled on a new chart.
        /// </summary>
        [NonSerialized]
        internal bool m_enableRendering = true;

        /// <summary>
        /// Starts true, so a new chart begins in the recovered state.
        /// </summary>
        [NonSerialized]
        [Description("Used to check the status if chart has recovered from the error caused by delay during rendering.")]
        bool m_recoveredFromDelay = true;

        /// <summary>
        /// Starts as an empty string, separate from m_errorMessage.
        /// </summary>
        [NonSerialized]
        string m_lastExceptionText = "";

        /// <summary>
        /// SharpDX.Matrix is a value type, so this field holds its own identity matrix. Changing it
        /// does not change Matrix.Identity.
        /// </summary>
        SharpDX.Matrix m_mtxIdentity = SharpDX.Matrix.Identity;
        /// <summary>
        /// Also starts as identity, like m_oldProjection, and carries no [NonSerialized] mark.
        /// </summary>
        SharpDX.Matrix m_oldView = SharpDX.Matrix.Identity;
        /// <summary>
        /// Starts as identity, matching m_oldView.
        /// </summary>
        SharpDX.Matrix m_oldProjection = SharpDX.Matrix.Identity;

        /// <summary>
        /// -1.0 cannot be a valid font scale, so the first comparison with a real scale does not
        /// match.
        /// </summary>
        [NonSerialized]
        float m_cachedFontScale = -1.0f;
        /// <summary>
        /// Starts at -1.0, the same value as m_cachedMax, so the cached range starts with zero
        /// width.
        /// </summary>
        [NonSerialized]
        double m_cachedMin = -1.0;
        /// <summary>
        /// -1.0, equal to m_cachedMin.
        /// </summary>
        [NonSerialized]
        double m_cachedMax = -1.0;
        /// <summary>
        /// Starts true while the label lists below start empty, so a new chart begins with its
        /// label state marked dirty.
        /// </summary>
        [NonSerialized]
        internal bool m_labelsDirty = true;
        /// <summary>
        /// Starts empty. It is one of several label lists declared together here.
        /// </summary>
        [NonSerialized]
        List<tcwui> m_labelItems = new List<tcwui>();
        /// <summary>
        /// Starts empty. It holds RectangleRD entries for labels.
        /// </summary>
        [NonSerialized]
        List<RectangleRD> m_labelRects = new List<RectangleRD>();
        /// <summary>
        /// Starts empty. It holds double values for labels.
        /// </summary>
        [NonSerialized]
        List<double> m_labelValues = new List<double>();
        /// <summary>
        /// Starts empty. It holds TextShadow settings for labels.
        /// </summary>
        [NonSerialized]
        List<TextShadow> m_labelShadows = new List<TextShadow>();
        /// <summary>
        /// Starts empty. It holds integer indexes.
        /// </summary>
        [NonSerialized]
        List<int> m_labelIndices = new List<int>();
        /// <summary>
        /// Starts empty.
        /// </summary>
        [NonSerialized]
        List<tcwpc> m_labelGroups = new List<tcwpc>();
        /// <summary>
        /// The type is written with its full namespace, ElvaRo.WinForms.Charting.Maps, even though
        /// that namespace is already imported. The list starts empty.
        /// </summary>
        [NonSerialized]
        List<ElvaRo.WinForms.Charting.Maps.MapItemTitle> m_mapItemTitles = new List<ElvaRo.WinForms.Charting.Maps.MapItemTitle>();
        /// <summary>
        /// Internal and starts empty, like the two rectangle lists after it.
        /// </summary>
        [NonSerialized]
        internal List<AnnotationXY> m_annotations = new List<AnnotationXY>();
        /// <summary>
        /// Starts empty. Internal, so other classes in the assembly can reach it.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_annotationRects = new List<RectangleRD>();
        /// <summary>
        /// Starts empty. It is declared next to m_annotationRects but is a separate list.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_annotationTargetRects = new List<RectangleRD>();
        /// <summary>
        /// Starts empty. It is the front-side counterpart of m_annotationsBack.
        /// </summary>
        [NonSerialized]
        List<AnnotationXY> m_annotationsFront = new List<AnnotationXY>();
        /// <summary>
        /// Starts empty, with the same element type as m_labelItems.
        /// </summary>
        [NonSerialized]
        List<tcwui> m_annotationFrontLabels = new List<tcwui>();
        /// <summary>
        /// Starts empty. It is the back-side counterpart of m_annotationsFront.
        /// </summary>
        [NonSerialized]
        List<AnnotationXY> m_annotationsBack = new List<AnnotationXY>();
        /// <summary>
        /// Starts empty. It is the back-side counterpart of m_annotationFrontLabels.
        /// </summary>
        [NonSerialized]
        List<tcwui> m_annotationBackLabels = new List<tcwui>();
        /// <summary>
        /// One AnnotationXY is created per chart when the chart is constructed, so the field is
        /// never null at first.
        /// </summary>
        [NonSerialized]
        internal AnnotationXY m_measureAnnotation = new AnnotationXY();
        /// <summary>
        /// Starts empty. The X-axis lists below all start empty while m_xAxesDirty starts true.
        /// </summary>
        [NonSerialized]
        List<AxisX> m_xAxes = new List<AxisX>();
        /// <summary>
        /// Starts empty. It holds float positions.
        /// </summary>
        [NonSerialized]
        List<float> m_xAxisPositions = new List<float>();
        /// <summary>
        /// Starts empty. It holds horizontal Alignment values for X-axis titles.
        /// </summary>
        [NonSerialized]
        List<Alignment> m_xAxisTitleAlignments = new List<Alignment>();
        /// <summary>
        /// Starts empty. It holds vertical title alignment values.
        /// </summary>
        [NonSerialized]
        List<XAxisTitleAlignmentVertical> m_xAxisTitleVerticalAlignments = new List<XAxisTitleAlignmentVertical>();
        /// <summary>
        /// Starts empty. It is separate from m_xAxisTitleVerticalAlignments but has the same
        /// element type.
        /// </summary>
        [NonSerialized]
        List<XAxisTitleAlignmentVertical> m_xAxisTitleVerticalAlignmentsSecondary = new List<XAxisTitleAlignmentVertical>();
        /// <summary>
        /// Starts empty. It holds AlignmentVertical values for X-axis labels.
        /// </summary>
        [NonSerialized]
        List<AlignmentVertical> m_xAxisLabelVerticalAlignments = new List<AlignmentVertical>();
        /// <summary>
        /// Starts empty. It holds Alignment values for X-axis labels.
        /// </summary>
        [NonSerialized]
        List<Alignment> m_xAxisLabelAlignments = new List<Alignment>();
        /// <summary>
        /// Starts empty. It holds Alignment values for X-axis units.
        /// </summary>
        [NonSerialized]
        List<Alignment> m_xAxisUnitsAlignments = new List<Alignment>();
        /// <summary>
        /// True on a new chart, marking the X-axis state as dirty.
        /// </summary>
        [NonSerialized]
        bool m_xAxesDirty = true;
        /// <summary>
        /// Starts empty. It is the Y-axis counterpart of m_xAxes.
        /// </summary>
        [NonSerialized]
        List<AxisY> m_yAxes = new List<AxisY>();
        /// <summary>
        /// Starts empty. It is the Y-axis counterpart of m_xAxisPositions.
        /// </summary>
        [NonSerialized]
        List<float> m_yAxisPositions = new List<float>();
        /// <summary>
        /// Starts true, like m_xAxesDirty, but Y-axis state is tracked separately from X.
        /// </summary>
        [NonSerialized]
        bool m_yAxesDirty = true;
        /// <summary>
        /// Starts empty. It holds strings.
        /// </summary>
        [NonSerialized]
        List<string> m_axisLabelTexts = new List<string>();

        #endregion --- Properties ---

        #region --- Mouse gestures ---
        /// <summary>
        /// (-1000, -1000) is far outside a control's client area, so it cannot match a real mouse
        /// location inside the control.
        /// </summary>
        System.Drawing.Point m_pointGestureLastLocation = new System.Drawing.Point(-1000, -1000);
        /// <summary>
        /// Uses the same sentinel as m_pointGestureLastLocation, so start and last location begin
        /// equal.
        /// </summary>
        System.Drawing.Point m_pointGestureStartLocation = new System.Drawing.Point(-1000, -1000);
        /// <summary>
        /// Starts at (0, 0), not at the sentinel used by the two System.Drawing.Point fields above.
        /// </summary>
        PointInt m_pointIntGestureStartLocation = new PointInt(0, 0);
        /// <summary>
        /// Zero in both directions, so there is no pan velocity at first.
        /// </summary>
        System.Drawing.Size m_panVelocity = new System.Drawing.Size(0, 0);
        #endregion -- Mouse gestures ---



        #region --- Scrollbar slider size --- 
        /// <summary>
        /// Internal and starts empty. It is kept separate from the vertical scroll bar list.
        /// </summary>
        internal List<HorizontalScrollBar> m_listHorizontalScrollBars = new List<HorizontalScrollBar>();
        /// <summary>
        /// Internal and starts empty, the vertical counterpart of m_listHorizontalScrollBars.
        /// </summary>
        internal List<VerticalScrollBar> m_listVerticalScrollBars = new List<VerticalScrollBar>();
        
        #endregion -- Scrollbar slider size --- 

        #region --- Dynamic chart themes ---
        /// <summary>
        /// Each theme below is an instance field built with an object initializer. Every chart gets
        /// its own ThemeBasics, palette and step list, so changing one chart's theme does not touch
        /// another chart. Properties an initializer leaves unset keep whatever ThemeBasics gives
        /// them by default. Here the custom palette runs from MinValue 0 through six steps with
        /// MaxValue 1, 20, 35, 50, 80 and 100, and customPaletteSteps holds three HSVA colours.
        /// </summary>
        internal LanneRen.ThemeBasics RedMagmaTheme = new LanneRen.ThemeBasics
        {
            MasterHueDeg = 000,

            // Colors - chart background
            SliceHueStep = 111,
            ForceLabelsWhite = false,
            DynamicBackgroundImage = DynamicBackgroundImage.Magma,
            BackgroundColor = ChartTools.ConvertFromString("22486E"),
            BackgroundGradientColor = ChartTools.ConvertFromString("22486E"),
            GraphBackgroundColor = ChartTools.ConvertFromString("98ABC5"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("8a05a5"),
            AxisTitleColor = ChartTools.ConvertFromString("5d52d5"),
            ChartTitleColor = ChartTools.ConvertFromString("5d52d5"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Diffuse = ChartTools.ConvertFromString("1614cc"),
                Emissive = ChartTools.ConvertFromString("16147E"),
                Specular = ChartTools.ConvertFromString("a614cc"),
                GridStrip1 = ChartTools.ConvertFromString("521425"),
                GridStrip2 = ChartTools.ConvertFromString("52142e"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ElvaRo.WinForms.Charting.Colorings.ValueRangePalette
            {
                MinValue = 0,
                Steps = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.Colorings.PaletteStep>
                {
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("1614cc"), MaxValue = 1 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("8614cc"), MaxValue = 20},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("74148a"), MaxValue = 35},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("910099"), MaxValue = 50 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("c4149e"), MaxValue = 80   },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("cc1447"), MaxValue = 100 },
                },
            },
            customPaletteSteps =new System.Drawing.Color[]
            {
                ChartTools.ColorHSVA(60, 0.8, 0.9,1),
                ChartTools.ColorHSVA(1, 0, 1,1),
                ChartTools.ColorHSVA(30, 1, 1,1)
            }
        };

        /// <summary>
        /// Sets a Fit background layout and an AlphaLevel of 140. The six palette steps are built
        /// with ColorHSVA rather than from strings. The first two steps pass 0.5 as the fourth
        /// argument and the rest pass 1. The MaxValue steps go 1, 20, 40, 60, 80, 100.
        /// </summary>
        internal LanneRen.ThemeBasics TurquoiseHexagon = new LanneRen.ThemeBasics
        {
            MasterHueDeg = 180,

            // Colors - chart
            SliceHueStep = 54,
            AlphaLevel = 140,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.TurquoiseHexagon,
            GridColor = ChartTools.ConvertFromString("005b7f"),
            ZoomRectcolor = ChartTools.ConvertFromString("005b7f"),
            ColorToGradient =  ChartTools.ConvertFromString("005b7f"),
            GradientStrength = 60,
            BackgroundColor = ChartTools.ConvertFromString("005b9f"),
            BackgroundGradientColor = ChartTools.ConvertFromString("005b8f"),
            GraphBackgroundColor = ChartTools.ConvertFromString("005b8e"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("008abf"),
            LegendFillColor = ChartTools.ConvertFromString("005b7f"),
            LegendFillGradientColor = ChartTools.ConvertFromString("008abf"),
            AxisTitleColor = ChartTools.ConvertFromString("008abf"),
            AxisLabelColor = ChartTools.ConvertFromString("008abf"),
            AxisColor = ChartTools.ConvertFromString("005b7f"),
            ChartTitleColor = ChartTools.ConvertFromString("008abf"),
            LegendTextColor = ChartTools.ConvertFromString("5d52d5"),
            AnnotationTextColor = ChartTools.ConvertFromString("00edff"),
            AnnotationBorderColor = ChartTools.ConvertFromString("005b7f"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Diffuse = ChartTools.ConvertFromString("0075b9"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ElvaRo.WinForms.Charting.Colorings.ValueRangePalette
            {
                MinValue = 0,
                Steps = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.Colorings.PaletteStep>
                {
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ MaxValue = 1, Color=ChartTools.ColorHSVA(165, 0.3, 0.5,0.5) },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ColorHSVA(186, 0.4, 0.65,0.5),MaxValue = 20},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ColorHSVA(201, 0.5, 0.75,1.0),MaxValue = 40},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ColorHSVA(223, 0.65, 0.85,1.0),MaxValue = 60 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ColorHSVA(249, 0.75, 0.95,1),MaxValue = 80   },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ColorHSVA(278, 1, 1,1),MaxValue = 100 },
                },
            },
            customPaletteSteps =new System.Drawing.Color[]
            {
                ChartTools.ColorHSVA(180,1,1,1),
                ChartTools.ColorHSVA(240,0.7,1,1),
                ChartTools.ColorHSVA(300,0.9,1,1)
            }
        };

        /// <summary>
        /// Sets both ColorStrength and AlphaLevel, and fills in six of the 3D wall colours plus
        /// SpecularPower 4.0. Its palette has nine steps up to MaxValue 100. It sets no
        /// customPaletteSteps, so that property keeps its ThemeBasics default.
        /// </summary>
        internal LanneRen.ThemeBasics Auroras = new LanneRen.ThemeBasics
        {
            MasterHueDeg = 140,

            // Colors - chart
            SliceHueStep = 52,
            ColorStrength = 0.8,
            AlphaLevel = 150,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.Auroras,
            BorderColor = ChartTools.ConvertFromString("009abf"),
            BackgroundColor = ChartTools.ConvertFromString("008abf"),
            BackgroundGradientColor = ChartTools.ConvertFromString("0075b9"),
            GraphBackgroundColor = ChartTools.ConvertFromString("004587"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("5d0079"),
            AxisTitleColor = ChartTools.ConvertFromString("6d008a"),
            AxisLabelColor = ChartTools.ConvertFromString("6d008a"),
            AxisColor= ChartTools.ConvertFromString("6d008a"),
            ChartTitleColor= ChartTools.ConvertFromString("6d007a"),
            AnnotationTextColor= ChartTools.ConvertFromString("6d00ca"),
            AnnotationBorderColor= ChartTools.ConvertFromString("6d00aa"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                GridStrip1 = ChartTools.ConvertFromString("6d00ae"),
                GridStrip2 = ChartTools.ConvertFromString("6d00be"),
                Ambient = ChartTools.ConvertFromString("6d00ea"),
                Diffuse = ChartTools.ConvertFromString("6d00ca"),
                Specular = ChartTools.ConvertFromString("6d00cc"),
                Emissive = ChartTools.ConvertFromString("6d00e4"),
                SpecularPower = 4.0,
            },
            // Colors - user-defined palette.
            CustomPalette = new ElvaRo.WinForms.Charting.Colorings.ValueRangePalette
            {
                MinValue = 0,
                Steps = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.Colorings.PaletteStep>
                {
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00da"), MaxValue = 1 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00d0"), MaxValue = 10},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00ee"), MaxValue = 25},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00e4"), MaxValue = 40 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00d2"), MaxValue = 55   },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00cc"), MaxValue = 70   },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00ca"), MaxValue = 80 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00c4"), MaxValue = 90 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00fa"), MaxValue = 100 },
                },
            }
        };

        /// <summary>
        /// Turns on MultiColorAxis and sets no View3DWallsColoring and no customPaletteSteps, so
        /// both keep their ThemeBasics defaults. The palette has ten steps, with MaxValue 1 and
        /// then every 10 from 20 to 100.
        /// </summary>
        internal LanneRen.ThemeBasics BrushedMetal = new LanneRen.ThemeBasics
        {
            MasterHueDeg = 000,

            // Colors - chart
            SliceHueStep = 67,
            ColorStrength = 0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.BrushedMetal,
            GradientStrength = 60,
            AlphaLevel = 160,
            MultiColorAxis = true,
            BackgroundColor = ChartTools.ConvertFromString("6d00e0"),
            BackgroundGradientColor = ChartTools.ConvertFromString("6d00de"),
            GraphBackgroundColor = ChartTools.ConvertFromString("6d00d4"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("6d00c2"),
            AnnotationTextColor = ChartTools.ConvertFromString("6d00b8"),
            AnnotationBorderColor = ChartTools.ConvertFromString("6d00b6"),
            ChartTitleColor = ChartTools.ConvertFromString("5d52d5"),
            ZoomRectcolor = ChartTools.ConvertFromString("00b1ee"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("5d52d5"),
            // Colors - user-defined palette.
            CustomPalette = new ElvaRo.WinForms.Charting.Colorings.ValueRangePalette
            {
                MinValue = 0,
                Steps = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.Colorings.PaletteStep>
                {
                  new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00b6"), MaxValue = 1 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00b0"), MaxValue = 20},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00be"), MaxValue = 30},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00b4"),MaxValue = 40 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00a2"),MaxValue = 50   },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00ca"),MaxValue = 60   },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00c8"),MaxValue = 70 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00c4"),MaxValue = 80 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00aa"),MaxValue = 90 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("6d00a6"),MaxValue = 100 },
                },
            }
        };

        /// <summary>
        /// Has the same ColorStrength, GradientStrength, AlphaLevel and MultiColorAxis values as
        /// BrushedMetal but a different hue and background image. Its seven palette steps have
        /// MaxValue 1, 10, 30, 50, 70, 90 and 110, so the last step ends at 110 rather than 100.
        /// </summary>
        internal LanneRen.ThemeBasics Paper = new LanneRen.ThemeBasics
        {
            MasterHueDeg = 45,

            // Colors - chart
            SliceHueStep = 67,
            ColorStrength = 0.75,
            DynamicBackgroundImage = DynamicBackgroundImage.Paper,
            GradientStrength = 60,
            AlphaLevel = 160,
            MultiColorAxis = true,
            BackgroundColor = ChartTools.ConvertFromString("9d009e"),
            BackgroundGradientColor = ChartTools.ConvertFromString("9d008e"),
            GraphBackgroundColor = ChartTools.ConvertFromString("008abf"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("9d00ac"),
            AnnotationTextColor = ChartTools.ConvertFromString("6d00b8"),
            AnnotationBorderColor = ChartTools.ConvertFromString("6d00b6"),
            ChartTitleColor = ChartTools.ConvertFromString("9d00a6"),
            ZoomRectcolor = ChartTools.ConvertFromString("00b1ee"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                GridStrip1 = ChartTools.ConvertFromString("9d00a4"),
                GridStrip2 = ChartTools.ConvertFromString("9d0094"),
                Diffuse = ChartTools.ConvertFromString("5d52d5"),
                SpecularPower = 1,
            },
            // Colors - user-defined palette.
            CustomPalette = new ElvaRo.WinForms.Charting.Colorings.ValueRangePalette
            {
                MinValue = 0,
                Steps = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.Colorings.PaletteStep>
                {
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color = ChartTools.ConvertFromString("9d0092"), MaxValue = 1 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("9d0090"),MaxValue = 10},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("9d00a6"),MaxValue = 30},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("9d009c"),MaxValue = 50 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("9d008a"), MaxValue = 70},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("9d0084"),MaxValue = 90 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("9d007e"), MaxValue = 110},
                },
            }
        };

        /// <summary>
        /// The only preset here with a negative MasterHueDeg (-10) and the one that turns on
        /// MultiColorSeries. It sets ForceLabelsWhite to true, while RedMagmaTheme and
        /// WorldCyberSpace set it to false. The third customPaletteSteps entry passes 0.0 as the
        /// second ColorHSVA argument.
        /// </summary>
        internal LanneRen.ThemeBasics RedCarbon = new LanneRen.ThemeBasics
        {
            MasterHueDeg = -10,

            // Colors - chart
            SliceHueStep = 82,
            ColorStrength = 0.90,
            MultiColorAxis = true,
            MultiColorSeries = true,
            AlphaLevel = 160,
            ForceLabelsWhite = true,
            DynamicBackgroundLayout = BitmapFillLayout.Stretch,
            DynamicBackgroundImage = DynamicBackgroundImage.RedCarbon,
            BackgroundColor = ChartTools.ConvertFromString("9d0074"),
            BackgroundGradientColor = ChartTools.ConvertFromString("9d0064"),
            GraphBackgroundColor = ChartTools.ConvertFromString("6d0066"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("5d0079"),
            GridColor = ChartTools.ConvertFromString("6d00e6"),
            ZoomRectcolor = ChartTools.ConvertFromString("00d1ee"),
            ColorToGradient = ChartTools.ConvertFromString("00d1ee"),
            GradientStrength = 25,
            BorderColor = ChartTools.ConvertFromString("6d0052"),
            ChartTitleColor = ChartTools.ConvertFromString("d00052"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Specular = ChartTools.ConvertFromString("6d00ec"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ElvaRo.WinForms.Charting.Colorings.ValueRangePalette
            {
                MinValue = 0,
                Steps = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.Colorings.PaletteStep>
                {
                  new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("b0003a"), MaxValue = 1 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("b00040"), MaxValue = 20},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("b0003e"), MaxValue = 40},
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("b00034"),MaxValue = 60 },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("b00022"),MaxValue = 80   },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep(){ Color=ChartTools.ConvertFromString("b00048"),MaxValue = 100 },
                },
            },
            customPaletteSteps = new System.Drawing.Color[]
            {
                ChartTools.ColorHSVA(-5,0.8,1,1),
                ChartTools.ColorHSVA(90,0.0,1,1),
                ChartTools.ColorHSVA(60,1,1,1)
            }
        };

        /// <summary>
        /// Sets ColorStrength and ColorSaturation both to 1. The palette steps are written in
        /// expanded initializer form, but the values follow the same scheme as the other presets:
        /// MinValue 0, then MaxValue 1, 20, 40, 60, 80, 100.
        /// </summary>
        internal LanneRen.ThemeBasics WorldCyberSpace = new LanneRen.ThemeBasics
        {
            MasterHueDeg = 280,

            // Colors - chart
            SliceHueStep = 62,
            ColorStrength = 1,
            ColorSaturation = 1,
            ForceLabelsWhite = false,
            ChartTitleColor = ChartTools.ConvertFromString("5d00cc"),
            AlphaLevel = 150,
            DynamicBackgroundLayout = BitmapFillLayout.Fit,
            DynamicBackgroundImage = DynamicBackgroundImage.WorldCyberSpace,
            BackgroundColor = ChartTools.ConvertFromString("5d00dc"),
            BackgroundGradientColor = ChartTools.ConvertFromString("22486E"),
            GraphBackgroundColor = ChartTools.ConvertFromString("5d00ee"),
            GraphBackgroundGradientColor = ChartTools.ConvertFromString("5d0079"),
            DataCursorResultTableTextColor = ChartTools.ConvertFromString("5d52d5"),
            View3DWallsColoring = new Wall3DColors
            {
                Diffuse = ChartTools.ConvertFromString("0075b9"),
                Emissive = ChartTools.ConvertFromString("5d00cc"),
            },
            // Colors - user-defined palette.
            CustomPalette = new ElvaRo.WinForms.Charting.Colorings.ValueRangePalette
            {
                MinValue = 0,
                Steps = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.Colorings.PaletteStep>
                {
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep
                    {
                     // The first step covers values from the palette's MinValue 0 up to MaxValue
                     // 1. Each later step picks up from the previous step's MaxValue.
                     Color = ChartTools.ConvertFromString("5d00ca"),
                     MaxValue = 1
                    },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("5d00cc"),
                     MaxValue = 20
                    },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("5d00da"),
                     MaxValue = 40
                    },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("5d00d0"),
                     MaxValue = 60
                    },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("5d00ce"),
                     MaxValue = 80
                    },
                    new ElvaRo.WinForms.Charting.Colorings.PaletteStep
                    {
                     Color = ChartTools.ConvertFromString("5d00c4"),
                     MaxValue = 100
                    },
                },
            },
            customPaletteSteps=new System.Drawing.Color[]
            {
                ChartTools.ColorHSVA(300,0.8,1,1),
                ChartTools.ColorHSVA(180,1,1,1),
                ChartTools.ColorHSVA(240,0.9,1,1)
            }
        };
        #endregion --- Dynamic chart themes ---
#pragma warning restore 1591


        /// <summary>
        /// Static, so it needs no chart instance, and every caller gets the same value no matter
        /// which chart is asking.
        /// </summary>
        public static int GetTotalChartCount()
        {
            // Returns the field's current value as it is, with no locking, so a read made while
            // another thread changes the field may be stale.
            return oapge;
        }

        #region --- Chart constructor ---
        /// <summary>
         /// Initializes a new LanneRen.
        /// </summary>
        public LanneRen(RenderingSettings renderingSettings)
        {
            // The flag is raised just before the initialization call, so code reached from inside
            // that call can tell construction is still in progress.
            this.oapew = true;
            // Passes the rendering settings on unchanged. All of the setup done by the constructor
            // happens inside this call.
            this.qbtqj(renderingSettings);
            // Lowered only after the call returns. There is no try/finally, so if the call throws,
            // the exception leaves the constructor with the flag still raised.
            this.oapew = false;
        }


        #endregion --- Chart constructor ---



    }
}
