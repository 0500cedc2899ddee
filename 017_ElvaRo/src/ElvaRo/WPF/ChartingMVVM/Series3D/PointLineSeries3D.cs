/*
 * Holds a 3D chart series of points that can be joined by a line, keeping its data in one of three
 * point formats, and turns that data into renderer draw data, hit-test results and data-cursor
 * values. Dependency-property change handlers, AddPoints and Clear update the active array and its
 * logical count, then release cached geometry through FreeDrawData so that PrepareForRender
 * rebuilds it from freshly projected coordinates. Building draw data, appending and clearing all
 * lock on objRendererLock. Hit testing reuses the projected coordinates from the last render when
 * they exist, and 2D point hits and cursor snapping use a camera-sorted screen-space list that is
 * refreshed lazily after m_bRequireDrawing is raised. Points can also be read from and written to
 * separator-delimited text files.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using System.ComponentModel;
using System.Windows;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using SharpDX;
using System.Threading.Tasks;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// 3D Point series. Allows drawing a line with points, or just line, or just points.
    /// </summary>
    [Serializable()]
    [Description("3D Point line series. Allows drawing a line with points, or just line, or just points.")]
    public class PointLineSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
    {
        internal bool m_bShouldRecreate2DPoints = true;
        protected const int ciPointInitialSize = 0;
        /// <summary>
        /// Serializes access to the point arrays and their counts: AddPoints, Clear and the
        /// projection step in PrepareForRender all lock on it. It is not serialized, so
        /// OnDeserialized assigns a new object, because locking on a null reference would throw
        /// ArgumentNullException.
        /// </summary>
        [NonSerialized]
        private object objRendererLock = new object();

        #region Serialized
        
        /// <summary>
        /// Render switches copied from LineVisible and PointsVisible by their change handlers.
        /// PrepareForRender returns before building anything when both are false, and the data
        /// cursor ignores the series in that case.
        /// </summary>
        internal bool m_bLineVisible = true;
        internal bool m_bPointsVisible = true;
        /// <summary>
        /// Child objects owned by this series. The setters dispose an instance when it is replaced,
        /// and SetSubNodeOwners builds a default for any of them that is null.
        /// </summary>
        internal PointStyle3D m_pointStyle;
        internal LineStyle3D m_lineStyle;
        internal SeriesTitle3D m_title;
        internal PointsRenderOptimization3D m_pointOptimization;
        internal DataBreakingOptions m_dataBreaking;
        /// <summary>
        /// Copied from ClosedLine. Hit testing uses it to leave out the repeated closing point when
        /// it builds per-point bounding boxes.
        /// </summary>
        internal bool m_bClosedLine = false;

        /// <summary>
        /// There is one backing array per PointsType3D value, and only the one selected by
        /// m_pointsType is read when drawing, hit testing or saving. AddPoints grows an array
        /// beyond its data, so the matching count field, not Length, gives the number of valid
        /// entries.
        /// </summary>
        internal SeriesPoint3D[] m_points = new SeriesPoint3D[0];
        internal SeriesPointCompact3D[] m_pointsCompact = new SeriesPointCompact3D[0];
        internal SeriesPointCompactColored3D[] m_pointsCompactColored = new SeriesPointCompactColored3D[0];
        /// <summary>
        /// Count for the active point type. _SetPointsType, the array property handlers and
        /// AddPoints copy it from the matching per-type count, and GetPointCount, GetPoint,
        /// SaveToCSV and the screen-space list loop up to it.
        /// </summary>
        [NonSerialized]
        internal int nPointCount;
        /// <summary>
        /// Number of valid entries in m_points. The two compact counts that follow do the same for
        /// m_pointsCompact and m_pointsCompactColored, and Clear resets all four counts to zero.
        /// </summary>
        [NonSerialized]
        internal int nPointCountInside;
        [NonSerialized]
        internal int nPointCountCompact;
        [NonSerialized]
        internal int nPointCountCompactColored;

        [NonSerialized]
        internal DrawData m_pscbGraphics;
        [NonSerialized]
        internal DrawData m_pcbPointInstance;
        /// <summary>
        /// Per-point boxes in projected coordinates, built by _UpdateBoundingBoxes and tested
        /// against the pick ray for 3D point shapes. A null value makes the hit test rebuild them.
        /// </summary>
        [NonSerialized]
        private SharpDX.BoundingBox[] m_boundingBoxesInstances;
        /// <summary>
        /// Scratch colors shared by PrepareColorsIfNeeded and the line-building step of
        /// PrepareForRender. The line pass overwrites whatever the point pass left here, and
        /// FreeDrawData sets the field to null.
        /// </summary>
        [NonSerialized]
        private ColorRD[] m_colorsArr;
        /// <summary>
        /// Set by PrepareForRender when any individual point color has an alpha byte below 255.
        /// </summary>
        [NonSerialized]
        internal bool m_bHasTransparentPoints;
        /// <summary>
        /// Raised whenever data, the point type or a 2D point style changes. _SplitRequireDrawing
        /// turns it into the two stale flags below, so the screen list and the cursor's screen
        /// points are each refreshed the next time they are used.
        /// </summary>
        [NonSerialized]
        internal bool m_bRequireDrawing = true;
        [NonSerialized]
        private bool m_bScreenListStale;
        [NonSerialized]
        private bool m_bCursorPointsStale;
        /// <summary>
        /// Screen-space copy of the projected points, used by line tracking in the data cursor. It
        /// is rebuilt only when m_bCursorPointsStale is set.
        /// </summary>
        [NonSerialized]
        private PointWithIndex[] m_screenPoints;
        /// <summary>
        /// Hover position kept between cursor queries, with -1 meaning none. The snapping path
        /// stores a source point index here, while the tracking path stores a position in
        /// m_screenPoints.
        /// </summary>
        [NonSerialized]
        private int m_nLastMouseHoveringIndex;
        /// <summary>
        /// Set when the last cursor result lay on a segment between two points.
        /// GetDataCursorLabelColor then returns the line color.
        /// </summary>
        [NonSerialized]
        private bool m_bCursorBetweenPoints;
        [NonSerialized]
        internal DrawData m_instanceBuffer;

        /// <summary>
        /// Flags copied from their dependency properties by the change handlers, so render and
        /// hit-test code reads these fields instead of calling GetValue.
        /// </summary>
        internal bool m_bIndividualPointColors;
        internal bool m_bIndividualPointSizes;
        internal bool m_bMultiColorLine;
        internal PointsType3D m_pointsType;
        /// <summary>
        /// Passed as the last argument of MakePointDrawData3D when shape-based point data is built.
        /// </summary>
        internal bool m_bUseGSForPixelRendering;

        /// <summary>
        /// PrepareForRender releases this as an index buffer; FreeDrawData and Dispose release it
        /// as an IDisposable.
        /// </summary>
        [NonSerialized]
        internal object m_lineDrawData;

        /// <summary>
        /// Line geometry from MakeLineDrawData3D. The line hit test in IsPositionOver runs only
        /// while this is non-null.
        /// </summary>
        [NonSerialized]
        internal DrawData m_lineRenderData;

        [NonSerialized]
        internal DrawData m_pointDrawData;

        /// <summary>
        /// Sphere model that PrepareForRender creates when the line uses a non-Normal optimization
        /// with a solid pattern. It is sized by the line width and colored with the line color.
        /// </summary>
        [NonSerialized]
        internal object m_pointModelData;
        [NonSerialized]
        internal SharpDX.Matrix[] m_pointWMatrices = null;
        /// <summary>
        /// Set to null at the start of each PrepareForRender, then filled with one translation
        /// matrix per projected point for the sphere model.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix[] m_lineWMatrices = null;
        [NonSerialized]
        internal object[] m_instanceModels;
        /// <summary>
        /// Projected points, each carrying the index of the source point it came from. Consecutive
        /// indexes mean adjacent data; a jump means points in between were left out, and the
        /// data-breaking line builder and the cursor tracking treat that jump as a gap.
        /// </summary>
        [NonSerialized]
        internal PointFloat3DWithIndex[] m_pointsInPixels;

        #endregion

        /// <summary>
        /// Used by CreateInstanceCore. The series starts with no owning view and binds all three
        /// axes to Primary.
        /// </summary>
        public PointLineSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            _Construct();
        }

        public PointLineSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            _Construct();
        }

        /// <summary>
        /// Builds the four child objects with defaults, then stores each one in its dependency
        /// property. The property getters then return the same instances the fields hold, and the
        /// handlers' equality checks ignore a later assignment of the same object.
        /// </summary>
        private void _Construct()
        {
            _ConstructPointStyle();
            _ConstructLineStyle();
            _ConstructTitle();
            _ConstructDataBreaking();

            this.SetCurrentValue(PointStyleProperty, m_pointStyle);
            this.SetCurrentValue(LineStyleProperty, m_lineStyle);
            this.SetCurrentValue(TitleProperty, m_title);
            this.SetCurrentValue(DataBreakingProperty, m_dataBreaking);
        }

        private void _ConstructPointStyle()
        {
            m_pointStyle = new PointStyle3D(this);
            this.SetCurrentValue(PointStyleProperty, m_pointStyle);
        }

        private void _ConstructLineStyle()
        {
            // Any existing style is disposed before a new default style replaces it.
            if (m_lineStyle != null) m_lineStyle.Dispose();
            m_lineStyle = new LineStyle3D(this);
            // The default line color is yellow. The helper sets both the rendering color and its
            // WPF counterpart so the two stay in step.
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyle.m_color, ColorRD.Yellow, ref m_lineStyle.m_colorUI);
            this.SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        private void _ConstructTitle()
        {
            m_title = new SeriesTitle3D(this);
            // Default title: hidden and unrotated, with red text and a yellow drop shadow offset
            // one unit right and one unit down.
            m_title.m_bVisible = false;
            m_title.m_dAngle = 0;
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ColorRD.Red, ref m_title.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_shadow.m_color, ColorRD.Yellow, ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            // A new GUID string gives each default series its own title text, which
            // GetDescriptionText returns.
            m_title.m_strTitleText = Guid.NewGuid().ToString();
            // The fields above were written directly, outside the dependency-property system, so
            // each value is now pushed into its property to keep GetValue consistent with the
            // fields.
            m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_shadow.m_color));
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            this.SetCurrentValue(TitleProperty, m_title);
        }

        private void _ConstructDataBreaking()
        {
            if (m_dataBreaking != null) m_dataBreaking.Dispose();
            m_dataBreaking = new DataBreakingOptions(this);
            this.SetCurrentValue(DataBreakingProperty, m_dataBreaking);
        }

        /// <summary>
        /// Fills m_colorsArr with one color per projected point, looked up through each point's
        /// source Index. Only Points and CompactPointsColor carry colors. PrepareForRender calls
        /// this only when individual colors apply, which rules out CompactPoints; for that type the
        /// array would keep default entries.
        /// </summary>
        private void PrepareColorsIfNeeded()
        {
            m_colorsArr = new ColorRD[m_pointsInPixels.Length];
            if (m_pointsType == PointsType3D.Points)
            {
                for (int i = 0; i < m_pointsInPixels.Length; i++)
                {
                    int index = m_pointsInPixels[i].Index;
                    m_colorsArr[i] = ColorRD.FromArgb(m_points[index].Color.A, m_points[index].Color.R, m_points[index].Color.G, m_points[index].Color.B);
                }
                return;
            }
            if (m_pointsType == PointsType3D.CompactPointsColor)
            {
                for (int i = 0; i < m_pointsInPixels.Length; i++)
                {
                    m_colorsArr[i] = ColorRD.FromArgb(m_pointsCompactColored[m_pointsInPixels[i].Index].Color);
                }
            }
        }

        #region Serializable Properties

        /// <summary>
        /// The property handlers follow one pattern. Each casts the target and returns when the new
        /// value already equals the field, so setting the same value again costs nothing. It then
        /// stores the value, frees cached draw data and calls ChildPropertyChanged with the series
        /// as sender, which frees draw data again and passes the change to the base class.
        /// </summary>
        internal static void OnPointStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {            
            PointLineSeries3D typedThing = (PointLineSeries3D)d;
            PointStyle3D newValue = (PointStyle3D)e.NewValue;
            if (typedThing.m_pointStyle == newValue)
                return;

            // _SetPointStyle disposes the old style, takes ownership of the new one and builds a
            // default style when null is assigned.
            typedThing._SetPointStyle(newValue);

            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnLineVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries3D typedThing = (PointLineSeries3D)d;
            bool newValue = (bool)e.NewValue;
            if (typedThing.m_bLineVisible == newValue)
                return;

            typedThing.m_bLineVisible = newValue;

            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnPointsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries3D typedThing = (PointLineSeries3D)d;
            bool newValue = (bool)e.NewValue;
            if (typedThing.m_bPointsVisible == newValue)
                return;

            typedThing.m_bPointsVisible = newValue;

            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnLineStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            LineStyle3D newValue = (LineStyle3D)e.NewValue;
            if (typedThing.m_lineStyle == newValue)
                return;

            typedThing._SetLineStyle(newValue);

            typedThing.FreeDrawData();
            // A line style change also changes the legend icon, so the icon's cached draw data is
            // released too.
            typedThing.FreeLegendBoxIconData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            SeriesTitle3D newValue = (SeriesTitle3D)e.NewValue;
            if (typedThing.m_title == newValue)
                return;

            typedThing._SetTitle(newValue);
            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnPointOptimizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            PointsRenderOptimization3D newValue = (PointsRenderOptimization3D)e.NewValue;
            if (typedThing.m_pointOptimization == newValue)
                return;

            // This handler has no explicit FreeDrawData call. The ChildPropertyChanged call below
            // frees draw data because the sender is this series.
            typedThing.m_pointOptimization = newValue;

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        /// <summary>
        /// The Points, PointsCompact and PointsCompactColored handlers work the same way. Each
        /// replaces its array, sets that type's count to the full array Length, and updates
        /// nPointCount only when that type is the active one.
        /// </summary>
        private static void OnPointsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            SeriesPoint3D[] newValue = (SeriesPoint3D[])e.NewValue;

            if (typedThing.m_points == newValue)
                return;

            typedThing.m_points = newValue;
            typedThing.nPointCountInside = (newValue != null) ? newValue.Length : 0;
            // If Points is assigned while CompactPoints is active, the array and its count are
            // stored but PointCount keeps reporting the compact count until PointsType is switched
            // back.
            if (typedThing.m_pointsType == PointsType3D.Points)
                typedThing.nPointCount = (newValue != null) ? typedThing.nPointCountInside : 0;
            // Forces the screen-space lists to be rebuilt on the next hit test or cursor query.
            typedThing.m_bRequireDrawing = true;

            // PointCount has no public setter, so SetCurrentValue is the only way its value
            // changes.
            typedThing.SetCurrentValue(PointCountProperty, typedThing.nPointCount);

            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        private static void OnPointsCompactPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = d as PointLineSeries3D;
            SeriesPointCompact3D[] newValue = e.NewValue as SeriesPointCompact3D[];

            if (typedThing.m_pointsCompact == newValue)
                return;

            typedThing.m_pointsCompact = newValue;
            typedThing.nPointCountCompact = (newValue != null) ? newValue.Length : 0;
            if (typedThing.m_pointsType == PointsType3D.CompactPoints)
                typedThing.nPointCount = (newValue != null) ? typedThing.nPointCountCompact : 0;
            typedThing.m_bRequireDrawing = true;

            typedThing.SetCurrentValue(PointCountProperty, typedThing.nPointCount);

            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        private static void OnPointsCompactColoredPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = d as PointLineSeries3D;
            SeriesPointCompactColored3D[] newValue = e.NewValue as SeriesPointCompactColored3D[];

            if (typedThing.m_pointsCompactColored == newValue)
                return;

            typedThing.m_pointsCompactColored = newValue;
            typedThing.nPointCountCompactColored = (newValue != null) ? newValue.Length : 0;
            if (typedThing.m_pointsType == PointsType3D.CompactPointsColor)
                typedThing.nPointCount = (newValue != null) ? typedThing.nPointCountCompactColored : 0;
            typedThing.m_bRequireDrawing = true;

            typedThing.SetCurrentValue(PointCountProperty, typedThing.nPointCount);

            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        /// <summary>
        /// Unlike the other handlers, this one has no early return on equal values. _SetPointsType
        /// always reselects the count and raises m_bRequireDrawing.
        /// </summary>
        private static void OnPointsTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = d as PointLineSeries3D;
            PointsType3D newValue = (PointsType3D)e.NewValue;

            typedThing._SetPointsType(newValue);
            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");

            // CompactPoints stores no color, so this combination is reported as an informational
            // chart message instead of being rejected.
            if (newValue == PointsType3D.CompactPoints && typedThing.IndividualPointColors && typedThing.m_chart != null)
                typedThing.m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, typedThing, "Individual point colors is not supported for CompactPoint type points.");
        }

        /// <summary>
        /// PointCount is written only internally through SetCurrentValue, so its handler has
        /// nothing to update.
        /// </summary>
        internal static void OnPointCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Read-only dependency property -> no appropriate code
        }

        internal static void OnIndividualPointColorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            var newValue = (bool)e.NewValue;
            if (typedThing.m_bIndividualPointColors == newValue)
                return;
            typedThing.m_bIndividualPointColors = newValue;
            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");

            // Sent when per-point colors are turned on while the active type is CompactPoints,
            // which has no color field.
            if (newValue && typedThing.m_pointsType == PointsType3D.CompactPoints && typedThing.m_chart != null)
                typedThing.m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, typedThing, "Individual point sizes is not supported for CompactPoint type points.");
        }

        internal static void OnIndividualPointSizesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            var newValue = (bool)e.NewValue;
            if (typedThing.m_bIndividualPointSizes == newValue)
                return;
            typedThing.m_bIndividualPointSizes = newValue;

            typedThing.FreeDrawData();
            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnMultiColorLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            var newValue = (bool)e.NewValue;
            if (typedThing.m_bMultiColorLine == newValue)
                return;
            typedThing.m_bMultiColorLine = newValue;
            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnDataBreakingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            DataBreakingOptions newValue = (DataBreakingOptions)e.NewValue;
            if (typedThing.m_dataBreaking == newValue)
                return;

            typedThing._SetDataBreaking(newValue);
            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        internal static void OnClosedLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            var newValue = (bool)e.NewValue;
            if (typedThing.m_bClosedLine == newValue)
                return;
            typedThing.m_bClosedLine = newValue;

            typedThing.FreeDrawData();

            typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
        }

        /// <summary>
        /// SetTransparencyRenderMode reports whether the mode changed, and the change is passed on
        /// only in that case.
        /// </summary>
        internal static void OnTransparencyRenderModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var typedThing = (PointLineSeries3D)d;
            if (typedThing.SetTransparencyRenderMode((TransparencyRenderMode)e.NewValue))
            {
                typedThing.ChildPropertyChanged(typedThing, typedThing, 0, "");
            }
        }

        #endregion
        #region Serialized public properties

        #region Point style

        /// <summary>
        /// Registered with a null default. The constructor replaces it with a PointStyle3D owned by
        /// the series through _Construct.
        /// </summary>
        public static readonly DependencyProperty PointStyleProperty =
            DependencyProperty.Register("PointStyle",
            typeof(PointStyle3D), typeof(PointLineSeries3D), 
            new PropertyMetadata(null, OnPointStylePropertyChanged));

        /// <summary>
        /// Gets or sets point style settings. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point style settings. This is a dependency property.")]
        public PointStyle3D PointStyle
        {
            get { return (PointStyle3D)this.GetValue(PointStyleProperty); }
            set { this.SetValue(PointStyleProperty, value); }
        }

        #endregion

        #region Line

        public static readonly DependencyProperty LineVisibleProperty =
            DependencyProperty.Register("LineVisible",
            typeof(bool), typeof(PointLineSeries3D), 
            new PropertyMetadata(true, OnLineVisiblePropertyChanged));

        /// <summary>
        /// Gets or sets if line is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if line is visible. This is a dependency property.")]
        public bool LineVisible
        {
            get { return (bool)this.GetValue(LineVisibleProperty); }
            set { this.SetValue(LineVisibleProperty, value); }
        }

        public static readonly DependencyProperty PointsVisibleProperty =
            DependencyProperty.Register("PointsVisible",
            typeof(bool), typeof(PointLineSeries3D), 
            new PropertyMetadata(true, OnPointsVisiblePropertyChanged));

        /// <summary>
        /// Gets or sets if points are visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if points are visible. This is a dependency property.")]
        public bool PointsVisible
        {
            get { return (bool)this.GetValue(PointsVisibleProperty); }
            set { this.SetValue(PointsVisibleProperty, value); }
        }

        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register("LineStyle",
            typeof(LineStyle3D), typeof(PointLineSeries3D),
            new PropertyMetadata(null, OnLineStylePropertyChanged));

        /// <summary>
        /// Gets or sets line style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style. This is a dependency property.")]
        public LineStyle3D LineStyle
        {
            get { return this.GetValue(LineStyleProperty) as LineStyle3D; }
            set { this.SetValue(LineStyleProperty, value); }
        }

        #endregion

        #region Title

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title",
            typeof(SeriesTitle3D), typeof(PointLineSeries3D), 
            new PropertyMetadata(null, OnTitlePropertyChanged));

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public SeriesTitle3D Title
        {
            get { return (SeriesTitle3D)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        #endregion

        #region Optimization

        /// <summary>
        /// Defaults to None. PrepareForRender compares this value with Pixels to choose between
        /// pixel point data and shape-based point data.
        /// </summary>
        public static readonly DependencyProperty PointsOptimizationProperty =
            DependencyProperty.Register("PointsOptimization",
            typeof(PointsRenderOptimization3D), typeof(PointLineSeries3D),
            new PropertyMetadata(PointsRenderOptimization3D.None, OnPointOptimizationChanged));

        /// <summary>
        /// Gets or sets point rendering optimization. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point rendering optimization. This is a dependency property.")]
        public PointsRenderOptimization3D PointsOptimization
        {
            get { return (PointsRenderOptimization3D)this.GetValue(PointsOptimizationProperty); }
            set { this.SetValue(PointsOptimizationProperty, value); }
        }

        #endregion

        #region Points

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points",
            typeof(SeriesPoint3D[]), typeof(PointLineSeries3D),
            new PropertyMetadata(null, OnPointsPropertyChanged));

        /// <summary>
        /// Gets or sets points array. This is a dependency property.
        /// </summary>
        [Description("Gets or sets points array. This is a dependency property.")]
        public SeriesPoint3D[] Points
        {
            get { return (SeriesPoint3D[])this.GetValue(PointsProperty); }
            set { this.SetValue(PointsProperty, value); }
        }

        public static readonly DependencyProperty PointsCompactProperty =
            DependencyProperty.Register("PointsCompact",
            typeof(SeriesPointCompact3D[]), typeof(PointLineSeries3D),
            new PropertyMetadata(null, OnPointsCompactPropertyChanged));

        /// <summary>
        /// Gets or sets compact points array. This is a dependency property.
        /// </summary>
        [Description("Gets or sets compact points array. This is a dependency property.")]
        public SeriesPointCompact3D[] PointsCompact
        {
            get { return this.GetValue(PointsCompactProperty) as SeriesPointCompact3D[]; }
            set { this.SetValue(PointsCompactProperty, value); }
        }

        public static readonly DependencyProperty PointsCompactColoredProperty =
            DependencyProperty.Register("PointsCompactColored",
            typeof(SeriesPointCompactColored3D[]), typeof(PointLineSeries3D),
            new PropertyMetadata(null, OnPointsCompactColoredPropertyChanged));

        /// <summary>
        /// Colored compact points array.
        /// </summary>
        [Description("Colored compact points array.")]
        public SeriesPointCompactColored3D[] PointsCompactColored
        {
            get { return this.GetValue(PointsCompactColoredProperty) as SeriesPointCompactColored3D[]; }
            set { this.SetValue(PointsCompactColoredProperty, value); }
        }

        /// <summary>
        /// Read-only from outside: the wrapper has only a getter, and the series updates the value
        /// through SetCurrentValue whenever a point array or the active count changes.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty =
            DependencyProperty.Register("PointCount",
            typeof(int), typeof(PointLineSeries3D),
            new PropertyMetadata(0, OnPointCountPropertyChanged));

        /// <summary>
        /// Get point count stored in the Points array. This is a dependency property.
        /// </summary>
        [Description("Get point count stored in the Points array. This is a dependency property.")]
        public int PointCount
        {
            get { return (int)this.GetValue(PointCountProperty); }
        }

        /// <summary>
        /// Defaults to Points, which makes m_points the active array.
        /// </summary>
        public static readonly DependencyProperty PointsTypeProperty =
            DependencyProperty.Register("PointsType",
            typeof(PointsType3D), typeof(PointLineSeries3D),
            new PropertyMetadata(PointsType3D.Points, OnPointsTypePropertyChanged));

        /// <summary>
        /// Gets or sets series point type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series point type. This is a dependency property.")]
        public PointsType3D PointsType
        {
            get { return (PointsType3D)this.GetValue(PointsTypeProperty); }
            set { this.SetValue(PointsTypeProperty, value); }
        }

        public static readonly DependencyProperty IndividualPointColorsProperty =
            DependencyProperty.Register("IndividualPointColors",
            typeof(bool), typeof(PointLineSeries3D),
            new PropertyMetadata(false, OnIndividualPointColorsPropertyChanged));

        /// <summary>
        /// Gets or sets if each point can have different color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if each point can have different color. This is a dependency property.")]
        public bool IndividualPointColors
        {
            get { return (bool)this.GetValue(IndividualPointColorsProperty); }
            set { this.SetValue(IndividualPointColorsProperty, value); }
        }

        public static readonly DependencyProperty IndividualPointSizesProperty =
            DependencyProperty.Register("IndividualPointSizes",
            typeof(bool), typeof(PointLineSeries3D), 
            new PropertyMetadata(false, OnIndividualPointSizesPropertyChanged));

        /// <summary>
        /// Gets or sets if each point can have different size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if each point can have different size. This is a dependency property.")]
        public bool IndividualPointSizes
        {
            get { return (bool)this.GetValue(IndividualPointSizesProperty); }
            set { this.SetValue(IndividualPointSizesProperty, value); }
        }

        public static readonly DependencyProperty MultiColorLineProperty =
            DependencyProperty.Register("MultiColorLine",
            typeof(bool), typeof(PointLineSeries3D), 
            new PropertyMetadata(false, OnMultiColorLinePropertyChanged));

        /// <summary>
        /// Gets or sets if draw lines with color gradients between points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if draw lines with color gradients between points. This is a dependency property.")]
        public bool MultiColorLine
        {
            get { return (bool)this.GetValue(MultiColorLineProperty); }
            set { this.SetValue(MultiColorLineProperty, value); }
        }

        public static readonly DependencyProperty DataBreakingProperty =
            DependencyProperty.Register("DataBreaking",
            typeof(DataBreakingOptions), typeof(PointLineSeries3D), 
            new PropertyMetadata(null, OnDataBreakingPropertyChanged));

        /// <summary>
        /// Data breaking options.
        /// </summary>
        [Description("Data breaking options.")]
        public DataBreakingOptions DataBreaking
        {
            get { return (DataBreakingOptions)this.GetValue(DataBreakingProperty); }
            set { this.SetValue(DataBreakingProperty, value); }
        }

        /// <summary>
        /// Registered through the shared ChartNode helper with Unordered as the default.
        /// PrepareForRender turns OrderingTriangles into m_bRequireOrderingOfTriangles.
        /// </summary>
        public static readonly DependencyProperty TransparencyRenderModeProperty = ChartNode.RegisterDependencyProperty<TransparencyRenderMode, PointLineSeries3D>(nameof(TransparencyRenderMode), TransparencyRenderMode.Unordered, OnTransparencyRenderModeChanged, null, null);

        /// <summary>
        /// Transparency render mode. This is a dependency property.
        /// </summary>
        [Description("Transparency render mode. This is a dependency property.")]
        public TransparencyRenderMode TransparencyRenderMode
        {
            get { return (TransparencyRenderMode)this.GetValue(TransparencyRenderModeProperty); }
            set { this.SetValue(TransparencyRenderModeProperty, value); }
        }

        public static readonly DependencyProperty ClosedLineProperty =
            DependencyProperty.Register("ClosedLine",
            typeof(bool), typeof(PointLineSeries3D), 
            new PropertyMetadata(false, OnClosedLinePropertyChanged));

        /// <summary>
        /// Connects end and start point by drawing line between them. This is a dependency property.
        /// </summary>
        [Description("Connects end and start point by drawing line between them. This is a dependency property.")]
        public bool ClosedLine
        {
            get { return (bool)this.GetValue(ClosedLineProperty); }
            set { this.SetValue(ClosedLineProperty, value); }
        }
        #endregion

        #endregion
        #region Non-serialized public properties

        /// <summary>
        /// Source point index set by the most recent hit test that found this series. It starts at
        /// -1.
        /// </summary>
        public int LastHitTestIndex
        {
            get { return m_nLastHitTestIndex; }
        }

        #endregion
        #region Fast data logging

        /// <summary>
        /// Add new point
        /// </summary>
        /// <param name="points"></param>
        /// <returns>Point count after adding points</returns>
        public int AddPoints(SeriesPoint3D[] points, bool invalidateChart)
        {
            // A null array adds nothing and returns the current count of the active type.
            if (points == null)
            {
                return nPointCount;
            }

            // Points data is refused with a warning while another type is active. The returned
            // value is the count of m_points, not the count of the active array.
            if (m_pointsType != PointsType3D.Points)
            {
                if (null != m_chart)
                {
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Point array supplied but series point type is not 'Points'");
                }

                return nPointCountInside;
            }

            lock (objRendererLock)
            {
                // Marks draw data and the cached min/max as stale so the next render and the next
                // range calculation include the appended points.
                m_bIsDrawDataDirty = true;
                m_bMinMaxCalculated = false;
                var bArrayIncreased = false;

                // Array needs more indexes
                if (nPointCountInside + points.Length > m_points.Length)
                {
                    // Increase points array's size with about 50%
                    int capacity = 6 * (nPointCountInside + points.Length) / 4;

                    // Growth allocates 6/4 of the needed length. With 100 points stored and 20
                    // new, 120 are needed and the capacity becomes 180, so the next 60 points fit
                    // without reallocating.
                    SeriesPoint3D[] newArray = null;
                    try
                    {
                        newArray = new SeriesPoint3D[capacity];
                    }
                    catch (OutOfMemoryException)
                    {
                        // Force GC to clear memory
                        GC.Collect();

                        // On OutOfMemoryException a full garbage collection runs and the
                        // allocation is tried once more. A second failure is reported as a
                        // recoverable error, and the method returns with the existing data
                        // untouched.
                        try
                        {
                            newArray = new SeriesPoint3D[capacity];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (null != m_chart)
                                m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "OutOfMemoryException occurred", ex.StackTrace, false, ex);

                            return nPointCountInside;
                        }
                    }

                    // Copy old data
                    Array.Copy(m_points, newArray, nPointCountInside);

                    // Set new array for points
                    m_points = newArray;
                    // Remembered so the property can be pointed at the new array after the counts
                    // are updated.
                    bArrayIncreased = true;
                }

                // Copy new data
                Array.Copy(points, 0, m_points, nPointCountInside, points.Length);
                // The new points go after the valid entries, and the active count is then made to
                // match.
                nPointCountInside += points.Length;
                nPointCount = nPointCountInside;

                if (bArrayIncreased)
                {
                    // The property is set to the grown array so that Points returns it. The change
                    // handler returns at its identity check because m_points already refers to the
                    // new array, and the count is saved and restored around the call so the
                    // logical count, not the capacity, remains.
                    int iOldPCnt = nPointCount;
                    this.SetCurrentValue(PointsProperty, m_points);
                    nPointCount = iOldPCnt;
                }

                this.SetCurrentValue(PointCountProperty, nPointCount);
            }

            // Notify renderer
            if (invalidateChart)
                this.ChildPropertyChanged(this, this, 0, "");

            // Returns the number of valid points after the append.
            return nPointCountInside;
        }

        /// <summary>
        /// Add new point
        /// </summary>
        /// <param name="points"></param>
        /// <returns>Point count after adding points</returns>
        public int AddPoints(SeriesPointCompact3D[] points, bool invalidateChart)
        {
            // Refused with a warning unless CompactPoints is active, in which case the compact
            // count is returned unchanged.
            if (m_pointsType != PointsType3D.CompactPoints)
            {
                if (null != m_chart)
                {
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Point array supplied but series point type is not 'Compact points'");
                }

                return nPointCountCompact;
            }

            lock (objRendererLock)
            {
                m_bIsDrawDataDirty = true;
                m_bMinMaxCalculated = false;
                var bArrayIncreased = false;

                // Array needs more indexes
                if (nPointCountCompact + points.Length > m_pointsCompact.Length)
                {
                    // Increase points array's size with about 50%
                    int capacity = 6 * (nPointCountCompact + points.Length) / 4;

                    // Same 6/4 growth as the Points overload: 40 points stored plus 10 new needs
                    // 50 and allocates 75.
                    SeriesPointCompact3D[] newArray = null;
                    try
                    {
                        newArray = new SeriesPointCompact3D[capacity];
                    }
                    catch (OutOfMemoryException)
                    {
                        // Force GC to clear memory
                        GC.Collect();
                        // Waits for the finalizers queued by the collection to finish before the
                        // retry.
                        GC.WaitForPendingFinalizers();

                        try
                        {
                            newArray = new SeriesPointCompact3D[capacity];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (null != m_chart)
                                m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "OutOfMemoryException occurred", ex.StackTrace, false, ex);

                            return nPointCountCompact;
                        }
                    }

                    // Copy old data
                    Array.Copy(m_pointsCompact, newArray, nPointCountCompact);

                    // Set new array for points
                    m_pointsCompact = newArray;
                    bArrayIncreased = true;
                }

                // Copy new data
                Array.Copy(points, 0, m_pointsCompact, nPointCountCompact, points.Length);
                nPointCountCompact += points.Length;
                nPointCount = nPointCountCompact;

                if (bArrayIncreased)
                {
                    // Same save-and-restore around the property update as in the Points overload.
                    int iOldPCnt = nPointCount;
                    this.SetCurrentValue(PointsCompactProperty, m_pointsCompact);
                    nPointCount = iOldPCnt;
                }
                this.SetCurrentValue(PointCountProperty, nPointCount);
            }

            // Notify renderer
            if (invalidateChart)
                this.ChildPropertyChanged(this, this, 0, "");

            return nPointCountCompact;
        }

        /// <summary>
        /// Add new point
        /// </summary>
        /// <param name="points"></param>
        /// <returns>Point count after adding points</returns>
        public int AddPoints(SeriesPointCompactColored3D[] points, bool invalidateChart)
        {
            // Refused with a warning unless CompactPointsColor is active.
            if (m_pointsType != PointsType3D.CompactPointsColor)
            {
                if (null != m_chart)
                {
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Point array supplied but series point type is not 'CompactPointsColor'");
                }

                return nPointCountCompactColored;
            }

            lock (objRendererLock)
            {
                m_bIsDrawDataDirty = true;
                m_bMinMaxCalculated = false;
                var bArrayIncreased = false;

                // Array needs more indexes
                if (nPointCountCompactColored + points.Length > m_pointsCompactColored.Length)
                {
                    // Increase points array's size
                    int capacity = 6 * (nPointCountCompactColored + points.Length) / 5;

                    // This overload grows by 6/5 instead: 100 points stored plus 20 new needs 120
                    // and allocates 144.
                    SeriesPointCompactColored3D[] newArray = null;
                    try
                    {
                        newArray = new SeriesPointCompactColored3D[capacity];
                    }
                    catch (OutOfMemoryException)
                    {
                        // Force GC to clear memory
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        try
                        {
                            newArray = new SeriesPointCompactColored3D[capacity];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (null != m_chart)
                                m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "OutOfMemoryException occurred (dll member: AddPoints)", ex.StackTrace, false, ex);

                            return nPointCountCompactColored;
                        }
                    }

                    // Copy old data
                    Array.Copy(m_pointsCompactColored, newArray, nPointCountCompactColored);

                    // Set new array for points
                    m_pointsCompactColored = newArray;
                    bArrayIncreased = true;
                }

                // Copy new data
                Array.Copy(points, 0, m_pointsCompactColored, nPointCountCompactColored, points.Length);
                nPointCountCompactColored += points.Length;
                nPointCount = nPointCountCompactColored;

                if (bArrayIncreased)
                {
                    int iOldPCnt = nPointCount;
                    this.SetCurrentValue(PointsCompactColoredProperty, m_pointsCompactColored);
                    nPointCount = iOldPCnt;
                }
                this.SetCurrentValue(PointCountProperty, nPointCount);
            }

            // Notify renderer
            if (invalidateChart)
                this.ChildPropertyChanged(this, this, 0, "");

            return nPointCountCompactColored;
        }

        #endregion

        /// <summary>
        /// Switches the active array by copying its count into nPointCount. The array contents are
        /// left untouched, so switching back later brings the earlier data back.
        /// </summary>
        private void _SetPointsType(PointsType3D value)
        {
            m_pointsType = value;
            m_bRequireDrawing = true;
            if (value == PointsType3D.Points)
            {
                nPointCount = nPointCountInside;
                return;
            }
            if (value == PointsType3D.CompactPoints)
            {
                nPointCount = nPointCountCompact;
                return;
            }
            if (value == PointsType3D.CompactPointsColor)
            {
                nPointCount = nPointCountCompactColored;
            }
        }

        #region Clear

        /// <summary>
        /// Replaces all three arrays with empty ones and zeroes every count under the renderer
        /// lock, then pushes the empty arrays and the zero count into the properties. The array
        /// handlers return at their identity checks because the fields already hold the new arrays,
        /// so the final ChildPropertyChanged call is what frees the draw data.
        /// </summary>
        public override void Clear()
        {
            lock (objRendererLock)
            {
                m_bIsDrawDataDirty = true;
                m_points = new SeriesPoint3D[0];
                m_pointsCompact = new SeriesPointCompact3D[0];
                m_pointsCompactColored = new SeriesPointCompactColored3D[0];
                nPointCount = 0;
                nPointCountInside = 0;
                nPointCountCompact =0;
                nPointCountCompactColored = 0;
                // Setting this to -1 marks that no point is hovered, so label color and cursor
                // tracking do not reuse a position from the cleared data.
                m_nLastMouseHoveringIndex = -1;
                m_bRequireDrawing = true;

                this.SetCurrentValue(PointsProperty, m_points);
                this.SetCurrentValue(PointsCompactProperty, m_pointsCompact);
                this.SetCurrentValue(PointsCompactColoredProperty, m_pointsCompactColored);
                this.SetCurrentValue(PointCountProperty, nPointCount);
            }

            // Notify renderer
            this.ChildPropertyChanged(this, this, 0, "");
        }

        #endregion
        #region RENDERER methods and members

        /// <summary>
        /// Set by the internal IsPositionOver to record whether its last hit was on the line or on
        /// a point. The public overload turns them into its out flags.
        /// </summary>
        [NonSerialized]
        internal bool m_bUserInteractiveLine = false;
        [NonSerialized]
        internal bool m_bUserInteractivePoint = false;

        /// <summary>
        /// Data breaking counts as off when no options object exists.
        /// </summary>
        internal bool DataBreakingEnabled()
        {
            return (m_dataBreaking != null) ? m_dataBreaking.m_bEnabled : false;
        }

        /// <summary>
        /// Returns the point at indexToBreaking, first skipping forward past break points when data
        /// breaking is on. The index is passed by reference so the caller's loop carries on after
        /// the skipped points.
        /// </summary>
        internal PointDouble3D GetPointInternal(ref int indexToBreaking)
        {

            PointDouble3D p;

            p = GetPoint(indexToBreaking);

            if (DataBreakingEnabled())
            {
                // In NaN mode a point is skipped when any coordinate is NaN; otherwise it is
                // skipped when any coordinate equals the break value, so with a break value of -1
                // the point (2, -1, 3) is skipped. Past the last point GetPoint returns an all-NaN
                // point, and the count test ends the loop.
                while (indexToBreaking < GetPointCount() && ((m_dataBreaking.m_bValueIsNaN && (Double.IsNaN(p.X) || Double.IsNaN(p.Y) || Double.IsNaN(p.Z))) || (!m_dataBreaking.m_bValueIsNaN && (p.X == m_dataBreaking.m_dValue || p.Y == m_dataBreaking.m_dValue || p.Z == m_dataBreaking.m_dValue))))
                {
                    p = GetPoint(++indexToBreaking);
                }
            }

            return p;
        }

        /// <summary>
        /// Rebuilds point and line draw data from the current data. It drops the previous line,
        /// point and matrix caches, projects the active points through the owning view under the
        /// renderer lock, then builds point geometry and line geometry. Nothing is built when
        /// neither part is visible or when the projection returns no points, and the caches stay
        /// empty in that case.
        /// </summary>
        internal void PrepareForRender()
        {
            // Without a chart or its renderer there is nothing to build with, and existing draw
            // data is left as it is.
            if (m_chart == null || m_chart.m_rd == null) return;

            // Axes are resolved only when needed, because the projection needs all three.
            if (this.m_axisX == null || this.m_axisY == null || this.m_axisZ == null)
            {
                UpdateAxis();
            }

            // Old geometry is released before any early return below, so a hidden series keeps no
            // stale draw data.
            m_chart.m_rd.DisposeIndexBuffer(ref m_lineDrawData);
            DrawData.DisposeAndNull(ref m_lineRenderData);
            DrawData.DisposeAndNull(ref m_pointDrawData);
            m_pointWMatrices = null;
            m_lineWMatrices = null;
            m_boundingBoxesInstances = null;

            // Taken from the transparency mode on every rebuild.
            m_bRequireOrderingOfTriangles = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;

            if ((!this.m_bLineVisible) && (!this.m_bPointsVisible)) return;

            // Cleared before the build. FreeDrawData and AddPoints set it again when data or
            // styles change.
            m_bIsDrawDataDirty = false;

            ElvaRo.RenderingEngine.IRenderingEngine transformer = m_chart.m_rd;

            var view3d = m_owner as View3D;

            bool clipDrawingEnabled = DataBreakingEnabled();

            lock (objRendererLock)
            {
                // The projection returns only the points the view keeps, each tagged with its
                // source Index. Later code reaches source colors and sizes through that Index.
                m_pointsInPixels = view3d.PointAxesValuesObjectToCoordW(this);

                if (m_pointsInPixels == null || m_pointsInPixels.Length < 1)
                {
                    return;
                }

                // Every array sized below is based on this projected count, not on nPointCount.
                int iPointCountTemp = m_pointsInPixels.Length;
            #region Points

            if (this.m_bPointsVisible && m_pointStyle != null)
            {
                // Per-point sizes come only from SeriesPoint3D. Per-point colors come from any
                // type except CompactPoints, which stores no color.
                var plotIndividualPointSizes = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;
                var plotIndividualPointColors = m_bIndividualPointColors && m_pointsType != PointsType3D.CompactPoints;

                var maxCount = iPointCountTemp;

                // When the last projected point coincides with the first, as with a closed line,
                // it is not drawn a second time: 4 projected points whose first and last match
                // give maxCount 3. Fewer than two points are left as they are.
                if (2 > maxCount)
                {
                }
                else if (m_pointsInPixels[0].X == m_pointsInPixels[iPointCountTemp - 1].X &&
                    m_pointsInPixels[0].Y == m_pointsInPixels[iPointCountTemp - 1].Y &&
                    m_pointsInPixels[0].Z == m_pointsInPixels[iPointCountTemp - 1].Z)
                {
                    --maxCount;
                }
                // Pixels optimization passes the projected points straight to the renderer,
                // colored either per point or with the material's diffuse color.
                if (m_pointOptimization == PointsRenderOptimization3D.Pixels)
                {
                    if (plotIndividualPointColors)
                    {
                        PrepareColorsIfNeeded();
                        m_pointDrawData = m_chart.m_rd.MakePointDrawData3D(m_pointsInPixels, m_colorsArr, maxCount);
                    }
                    else
                    {
                        m_pointDrawData = m_chart.m_rd.MakePointDrawData3D(m_pointsInPixels, 
                            m_material.m_material.m_diffuseColor, maxCount);
                    }
                }
                else
                {
                    // Shape path: positions, optional ARGB colors and optional scale factors are
                    // gathered into parallel arrays of maxCount entries.
                    Vector3[] pointsXYZ = new Vector3[maxCount];
                    int[] pointColors = (plotIndividualPointColors) ? new int[maxCount] : null;
                    Vector2[] pointsXY = null;
                    Vector3[] pointsXYZScales = null;

                    // 2D shapes take a two-component scale and 3D shapes a three-component one,
                    // and only one of the two arrays is allocated.
                    if (plotIndividualPointSizes)
                    {
                        if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
                        {
                            pointsXY = new Vector2[maxCount];
                        }
                        else
                        {
                            pointsXYZScales = new Vector3[maxCount];
                        }
                    }
                    // Reset before the loop, then set if any point color is not fully opaque.
                    m_bHasTransparentPoints = false;

                    for (int i = 0; i < maxCount; ++i)
                    {
                        // Indexes are checked against the bounds of the source array, so an entry
                        // whose Index is out of range keeps color 0.
                        if (plotIndividualPointColors)
                        {
                            if (m_pointsType == PointsType3D.Points  && m_points != null  && m_pointsInPixels[i].Index < m_points.Length)            
                                pointColors[i] = m_points[m_pointsInPixels[i].Index].Color.ToArgb();
                            else if (m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null && m_pointsInPixels[i].Index < m_pointsCompactColored.Length) 
                                pointColors[i] = m_pointsCompactColored[m_pointsInPixels[i].Index].Color;
                        }

                        // A SizeFactor of 1.5 gives a uniform scale of 1.5 on all three axes for
                        // 3D shapes and on both axes for 2D shapes.
                        if (plotIndividualPointSizes && (m_points != null) && (m_pointsInPixels[i].Index < m_points.Length))
                        {
                            if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                            {
                                pointsXYZScales[i] = new Vector3(m_points[m_pointsInPixels[i].Index].SizeFactor, 
                                    m_points[m_pointsInPixels[i].Index].SizeFactor, 
                                    m_points[m_pointsInPixels[i].Index].SizeFactor);
                            }
                            else
                            {
                                pointsXY[i] = new Vector2(m_points[m_pointsInPixels[i].Index].SizeFactor, 
                                    m_points[m_pointsInPixels[i].Index].SizeFactor);
                                }
                        }

                        pointsXYZ[i].X = m_pointsInPixels[i].X;
                        pointsXYZ[i].Y = m_pointsInPixels[i].Y;
                        pointsXYZ[i].Z = m_pointsInPixels[i].Z;

                        if (pointColors != null)
                        {
                            // The ARGB int is widened to long before masking, and a negative int
                            // keeps its top byte through sign extension. 0xFF112233 masks to
                            // 0xFF000000 and counts as opaque, while 0x80112233 masks to
                            // 0x80000000 and marks the series as having transparent points.
                            m_bHasTransparentPoints |= (pointColors[i] & 0xFF000000L) != 0xFF000000L;
                        }
                    }


                    // Shape parameters come from the point style. 3D shapes then take their color
                    // from the material, and bitmap 2D shapes get a texture.
                    var pp = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_pointStyle);
                    // Check shape2d bitmap resource
                    if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                    {
                        pp.color1 = m_material.m_material.m_diffuseColor.ToArgb();
                    }
                    else if (m_pointStyle.m_shape2D != null)
                    {
                        if (m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                        {
                            // The texture id is stored on the shape so that FreeDrawData can
                            // dispose the texture when draw data is released.
                            pp.textureID = m_chart.m_rd.CreateTexture(m_pointStyle.m_shape2D.m_renderingBitmap, m_pointStyle.m_shape2D.m_iBitmapAlphaLevel);
                            m_pointStyle.m_shape2D.m_iBitmapResourceIndex = pp.textureID;
                        }
                    }

                    // Builds the shape point draw data into m_pointDrawData. An array left null
                    // means no per-point color or no per-point size.
                    m_chart.m_rd.MakePointDrawData3D(ref m_pointDrawData, pointsXYZ, pointColors, pointsXY, pointsXYZScales, pp, m_bUseGSForPixelRendering);
                }

                // Bounding boxes are used only for hit testing 3D shapes, so they are built here
                // only when user interaction is on.
                if (m_bUserInteraction && m_pointStyle.m_shapeType == ShapeType.Shape3D)
                {
                    _UpdateBoundingBoxes(maxCount);
                }
            }
            #endregion
            #region Line

            // A line needs at least two projected points.
            if (m_bLineVisible && iPointCountTemp > 1)
            {
                // Width and optimization are saved here because the DirectX 9 path below changes
                // the width while the line data is built.
                float fLineWidthSave = (float)m_lineStyle.m_dWidth;
                LineOptimization eLineOptimizationSave = m_lineStyle.m_enumLineOptimization;

                bool bChangeToPixels = false;

                    // Standard line is rendered too thin with image based chart rendering (iterable)
                if (m_chart.m_rd.GetDirectX() == 9 && m_chart.m_bClipDrawingOnAxesRange == true && m_lineStyle.m_enumLineOptimization == LineOptimization.Normal)
                {
                    bChangeToPixels = true;
                    // The width is negated while the line data is built and restored from the
                    // saved value at the end of this block.
                    m_lineStyle.m_dWidth = -m_lineStyle.m_dWidth;
                }

                // A non-Normal optimization with a solid pattern also builds a sphere model and
                // one translation per projected point, placing a sphere at each point.
                if ((m_lineStyle.m_enumLineOptimization != LineOptimization.Normal)
                    && (m_lineStyle.m_enumPattern == LinePattern.Solid))
                {
                    DrawData.DisposeAndNull(ref m_pointModelData);
                    // Sphere tessellation grows with the width at 20 segments per unit, with a
                    // minimum of 3. A width of 0.1 gives 2, which is raised to 3, and a width of
                    // 0.5 gives 10.
                    int edgeCount = (int)(20f * fLineWidthSave);
                    if (edgeCount < 3) edgeCount = 3;
                    m_pointModelData = transformer.CreateSphere(fLineWidthSave, edgeCount, edgeCount);

                    transformer.ChangeVerticeColors3D(this.m_pointModelData, m_lineStyle.m_color);
                    if (m_lineWMatrices == null || m_lineWMatrices.Length < iPointCountTemp)
                    {
                        m_lineWMatrices = new SharpDX.Matrix[iPointCountTemp];
                    }
                    for (int i = 0; i < iPointCountTemp; i++)
                    {
                        m_lineWMatrices[i] = SharpDX.Matrix.Translation(m_pointsInPixels[i].X, m_pointsInPixels[i].Y, m_pointsInPixels[i].Z);
                    }
                }

                
                Vector3[] R3Points = null;

                // With data breaking the line is sent as separate two-vertex segments so that gaps
                // can be skipped; without it the line is sent as one vertex list.
                if (clipDrawingEnabled)
                {
                    // Room for at most two vertices per point; the arrays are trimmed after the
                    // loop.
                    R3Points = new Vector3[iPointCountTemp * 2];
                    int P3Count = 0;
                    m_colorsArr = new ColorRD[iPointCountTemp * 2];
                    var defaultColor = m_material.DiffuseColor.ToColorRD();
                    for (int i = 0; i < iPointCountTemp - 1; i++)
                    {
                        // A segment is emitted only between consecutive source indexes, or from
                        // the last source point back to index 0 as a closing segment. Projected
                        // indexes 0, 1, 2, 5, 6 give the segments 0-1, 1-2 and 5-6, which is six
                        // vertices, so the 10-entry arrays are trimmed to 6.
                        if (((m_pointsInPixels[i].Index == (m_pointsInPixels[i + 1].Index - 1)) ||
                            ((m_pointsInPixels[i].Index == nPointCount - 1) && (m_pointsInPixels[i + 1].Index == 0))))
                        {
                            R3Points[P3Count].X = m_pointsInPixels[i].X;
                            R3Points[P3Count].Y = m_pointsInPixels[i].Y;
                            R3Points[P3Count].Z = m_pointsInPixels[i].Z;
                            if (m_pointsType == PointsType3D.Points)
                            {
                                // Segments use only SeriesPoint3D colors; the other types take the
                                // material's diffuse color.
                                m_colorsArr[P3Count] = m_points[m_pointsInPixels[i].Index].Color.ToColorRD();
                            }
                            else
                            {
                                m_colorsArr[P3Count] = defaultColor;
                            }
                            P3Count++;

                            R3Points[P3Count].X = m_pointsInPixels[i + 1].X;
                            R3Points[P3Count].Y = m_pointsInPixels[i + 1].Y;
                            R3Points[P3Count].Z = m_pointsInPixels[i + 1].Z;
                            if (m_pointsType == PointsType3D.Points)
                            {
                                m_colorsArr[P3Count] = m_points[m_pointsInPixels[i + 1].Index].Color.ToColorRD();
                            }
                            else
                            {
                                m_colorsArr[P3Count] = defaultColor;
                            }
                            P3Count++;
                        }
                    }
                    if (R3Points.Length != P3Count)
                    {
                        Array.Resize(ref R3Points, P3Count);
                        Array.Resize(ref m_colorsArr, P3Count);
                    }
                }
                else
                {
                    R3Points = new Vector3[iPointCountTemp];
                    m_colorsArr = new ColorRD[iPointCountTemp];
                    // Without breaking, CompactPointsColor also contributes its own colors, while
                    // CompactPoints falls back to the material color.
                    var defaultColor = m_material.m_material.m_diffuseColor;
                    for (int i = 0; i < iPointCountTemp; i++)
                    {
                        R3Points[i].X = m_pointsInPixels[i].X;
                        R3Points[i].Y = m_pointsInPixels[i].Y;
                        R3Points[i].Z = m_pointsInPixels[i].Z;
                        if (m_pointsType == PointsType3D.Points)
                        {
                            m_colorsArr[i] = m_points[m_pointsInPixels[i].Index].Color.ToColorRD();
                        }
                        else if (m_pointsType == PointsType3D.CompactPointsColor)
                        {
                            m_colorsArr[i] = ColorRD.FromArgb(m_pointsCompactColored[m_pointsInPixels[i].Index].Color);
                        }
                        else
                        {
                            m_colorsArr[i] = defaultColor;
                        }
                    }
                }

                // Multi-color lines pass the per-vertex color array. Otherwise the single line
                // style color is used and m_colorsArr serves only as scratch.
                if (m_bMultiColorLine)
                {
                    m_lineRenderData = m_chart.m_rd.MakeLineDrawData3D(R3Points, clipDrawingEnabled, (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyle.m_enumLineOptimization, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_colorsArr, m_lineStyle.m_enumJointMitering);
                }
                else
                {
                    m_lineRenderData = m_chart.m_rd.MakeLineDrawData3D(R3Points, clipDrawingEnabled, (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyle.m_enumLineOptimization, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color, m_lineStyle.m_enumJointMitering);
                }

                // Restores what the DirectX 9 path changed.
                if (bChangeToPixels)
                {
                    m_lineStyle.m_dWidth = fLineWidthSave;
                    m_lineStyle.m_enumLineOptimization = eLineOptimizationSave;
                }
            }
            #endregion
            }
        }

        /// <summary>
        /// Builds one axis-aligned box per projected point from the point style size. Each box is
        /// scaled by the point's SizeFactor when per-point sizes apply and moved to the projected
        /// position. Null inputs leave no boxes, and the 3D point hit test then finds nothing.
        /// </summary>
        private void _UpdateBoundingBoxes(int indexCount)
        {
            if (m_pointsInPixels == null || m_pointStyle == null || m_pointStyle.m_size == null)
            {
                m_boundingBoxesInstances = null;
                return;
            }

            m_boundingBoxesInstances = new SharpDX.BoundingBox[indexCount];
            SharpDX.Vector3 minVector, maxVector;

            float fScale = 1.0f;

            for (int i = 0; i < indexCount; i++)
            {
                // Box at unit scale centered on the origin, extending half the style size in each
                // direction.
                minVector.X = (float)(-m_pointStyle.m_size.m_dWidth / 2.0);
                minVector.Y = (float)(-m_pointStyle.m_size.m_dHeight / 2.0);
                minVector.Z = (float)(-m_pointStyle.m_size.m_dDepth / 2.0);
                maxVector.X = (float)(m_pointStyle.m_size.m_dWidth / 2.0);
                maxVector.Y = (float)(m_pointStyle.m_size.m_dHeight / 2.0);
                maxVector.Z = (float)(m_pointStyle.m_size.m_dDepth / 2.0);

                SharpDX.Vector3 translation = new SharpDX.Vector3(m_pointsInPixels[i].X, m_pointsInPixels[i].Y, m_pointsInPixels[i].Z);

                if (m_bIndividualPointSizes && m_pointsType == PointsType3D.Points && m_points != null && i < m_points.Length)
                {
                    fScale = m_points[i].SizeFactor;
                }
                // Scaling before translation keeps the box centered on the point: a width of 2 and
                // a factor of 1.5 give X from 1.5 left of the point to 1.5 right of it.
                SharpDX.Matrix world = SharpDX.Matrix.Scaling(fScale) *  SharpDX.Matrix.Translation(translation);
                m_boundingBoxesInstances[i].Maximum = Vector3.TransformCoordinate(maxVector, world);
                m_boundingBoxesInstances[i].Minimum = Vector3.TransformCoordinate(minVector, world);
            }
        }

        #endregion
        #region Renderer free drawdata method
        /// <summary>
        /// Releases the legend icon and instance draw data after the base class releases its own.
        /// </summary>
        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();
            DrawData.DisposeAndNull(ref m_ddLegendIcon);
            DrawData.DisposeAndNull(ref m_pcbPointInstance);
            DrawData.DisposeAndNull(ref m_pscbGraphics);
        }

        /// <summary>
        /// Releases every cached renderer object, including the point style's bitmap texture when
        /// one was created, and marks the series dirty so that the next render rebuilds everything
        /// through PrepareForRender. The property handlers and ChildPropertyChanged call it.
        /// </summary>
        internal override void FreeDrawData()
        {
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_lineDrawData as IDisposable);
            m_lineDrawData = null;
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_pointModelData as IDisposable);
            m_pointModelData = null;
            DrawData.DisposeAndNull(ref m_lineRenderData);
            DrawData.DisposeAndNull(ref m_pointDrawData);
            DrawData.DisposeAndNull(ref m_instanceBuffer);
            // A non-negative resource index means PrepareForRender created a texture for a bitmap
            // shape.
            if (m_pointStyle != null && m_pointStyle.m_shape2D != null && m_pointStyle.m_shape2D.m_iBitmapResourceIndex >= 0)
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_pointStyle.m_shape2D.m_iBitmapResourceIndex);

            // The cached min/max is invalidated as well, so axis ranges are recomputed.
            m_bIsDrawDataDirty = true;
            m_bMinMaxCalculated = false;

            m_colorsArr = null;
            FreeLegendBoxIconData();
            m_bRequireDrawing = true;
            _FreeInstanceModelData();
        }
        #endregion

        #region Free resources (from LC, before plotting disposal)
        /// <summary>
        /// When the owner disposes this series, the series is removed from the view's list of
        /// point-line series.
        /// </summary>
        internal override void muegk(ChartNode thisObj)
        {
            if (m_bIsDisposedByOwner && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_view3D.m_listPointLineSeries3D != null)
            {
                m_owner.Chart.m_view3D.m_listPointLineSeries3D.Remove((PointLineSeries3D)thisObj);
            }
        }
        #endregion

        #region Dispose method

        /// <summary>
        /// Child objects are disposed only on the disposing path. The references are cleared in
        /// both cases before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_lineDrawData != null)
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_lineDrawData as IDisposable);
                    m_lineDrawData = null;
                }

                if (m_lineStyle != null) m_lineStyle.Dispose();
                if (m_pointStyle != null) m_pointStyle.Dispose();
                if (m_title != null) m_title.Dispose();
                // The 2D shape is disposed and detached separately, after the point style.
                if (m_pointStyle!= null) { if (m_pointStyle.m_shape2D != null) { m_pointStyle.m_shape2D.Dispose(); m_pointStyle.m_shape2D = null; } }
                if (m_dataBreaking != null) m_dataBreaking.Dispose();

                _FreeInstanceModelData();
            }

            m_lineStyle = null;
            m_pointStyle = null;
            m_title = null;
            m_lineDrawData = null;
            m_dataBreaking = null;
            base.Dispose(disposing);
        }
        #endregion

        #region User interactivity


        /// <summary>
        /// Basic HitTest implementation. Primarily intended for internal use, but can be called from outside too.
        /// </summary>
        /// <param name="x"/>
        /// <param name="y"/>
        /// <param name="index"/>
        /// <param name="overLine"/>
        /// <param name="overPoint"/>
        /// <param name="useDIP"/>
        /// <returns/>
        public bool IsPositionOver(int x, int y, out int index, out bool overLine, out bool overPoint, bool useDIP = false)
        {
            // Public hit test: it builds a pick ray from the pixel position, runs the internal
            // test with interaction forced on, and reports the source index and whether the hit
            // was on the line or on a point. A line hit takes precedence over a point hit.
            index = -1;
            overLine = false;
            overPoint = false;

            if (m_chart == null || m_chart.m_view3D == null)
                return false;

            // DIP input is converted to device pixels so that it matches the pick ray and the
            // screen projections.
            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }


            Ray ray = m_chart.m_view3D.CreatePickRay(new Vector2(x, y));

            float hitDistance;
            // Interaction is switched on only for this call and restored afterwards, so the
            // internal test runs even when the series is not interactive.
            var prevInteraction = m_bUserInteraction;
            m_bUserInteraction = true;
            bool hitTest = IsPositionOver(x, y, ray, out hitDistance);

            m_bUserInteraction = prevInteraction;
            if (hitTest)
            {
                index = m_nLastHitTestIndex;
                if (m_bUserInteractiveLine)
                {
                    overLine = true;
                    return hitTest;
                }
                if (m_bUserInteractivePoint)
                {
                    overPoint = true;
                }
            }

            return hitTest;
        }

        internal override bool IsPositionOver(int x, int y, Ray ray, out float hitDistance, bool useForward = false)
        {
            // A series with interaction off is never hit.
            if (m_bUserInteraction == false)
            {
                hitDistance = float.MaxValue;
                return false;
            }

            if (this.m_axisX == null || this.m_axisY == null || this.m_axisZ == null)
            {
                UpdateAxis();
            }

            hitDistance = float.MaxValue;
            float closestDistance;
            closestDistance = float.MaxValue;

            // Both flags are cleared so that a miss leaves neither one set.
            m_bUserInteractivePoint = false;
            m_bUserInteractiveLine = false;


            // try to get index from line's points
            List<m_HitTestInfo> hitInfoList = new List<m_HitTestInfo>();
            // The line is tested only when line draw data exists, that is, after a render with a
            // visible line of at least two points.
            if (m_lineRenderData != null)
            {
                var clipDrawingEnabled = this.DataBreakingEnabled();

                PointFloat3DWithIndex[] pointsInPixels = null;
                // Uses the coordinates from the last render, or projects the points again when
                // none are cached.
                if (m_pointsInPixels != null)
                {
                    pointsInPixels = m_pointsInPixels;
                }
                else
                {
                    pointsInPixels = m_chart.m_view3D.PointAxesValuesObjectToCoordW(this);
                }

                if (pointsInPixels != null)
                {

                    Vector3 pt1 = new Vector3(), pt2 = new Vector3();
                    float min_dist = float.MaxValue;

                    for (int i = 0; i < pointsInPixels.Length - 1; i++)
                    {
                        pt1 = new Vector3(pointsInPixels[i].X, pointsInPixels[i].Y, pointsInPixels[i].Z);
                        pt2 = new Vector3(pointsInPixels[i + 1].X, pointsInPixels[i + 1].Y, pointsInPixels[i + 1].Z);

                        float distance = float.NaN;
                        Vector3 closest = new Vector3();
                        // Each segment is tested in screen space. A hit closer to the ray origin
                        // than every earlier hit is recorded, so the list grows in order of
                        // decreasing distance.
                        if (_IsPositionOverLine(pt1, pt2, ray.Position, x, y, out distance, out closest, useForward))
                            if (distance < min_dist)
                            {
                                min_dist = distance;
                                var info = new m_HitTestInfo();
                                info.index = pointsInPixels[i].Index;
                                info.distance = distance;
                                info.closest = closest;
                                info.rayPos = ray.Position;
                                hitInfoList.Add(info);
                                closestDistance = distance;
                            }
                    }
                }
            }

            if (hitInfoList.Count > 0)
            {
                // Sorted by squared distance from the ray origin to the closest point, so entry 0
                // is the nearest line hit. Its index is the source index of the segment's first
                // point.
                hitInfoList.Sort(new Comparison<m_HitTestInfo>(_SortHitTestList));
                hitDistance = hitInfoList[0].distance;
                m_nLastHitTestIndex = hitInfoList[0].index;
                m_bUserInteractiveLine = true;
                return true;
            }
            else
            {
                // No line hit, so points are tested next. closestDistance is reset because only
                // point hits count from here on.
                closestDistance = float.MaxValue;
                if (m_bPointsVisible)
                {
                    Vector3 intersection;
                    // 3D shapes are tested as boxes against the ray, and 2D shapes as rectangles
                    // in screen space.
                    if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                    {
                        if (m_boundingBoxesInstances == null)
                        {
                            PointFloat3DWithIndex[] pointsInPixels = null;
                            if (m_pointsInPixels != null)
                            {
                                pointsInPixels = m_pointsInPixels;
                            }
                            else if (m_chart != null && m_chart.m_view3D != null)
                            {
                                pointsInPixels = m_chart.m_view3D.PointAxesValuesObjectToCoordW(this);
                            }
                            if (pointsInPixels != null)
                            {
                                int indexCount = pointsInPixels.Length;

                                // Skip duplicate last points for loop
                                int skipIndex = m_bClosedLine && nPointCount >= 3 ? 1 : 0;

                                // For a closed line with at least three points, the projected
                                // array is treated as ending with a repeat of the first point, so
                                // one fewer box is built: 5 projected entries give 4 boxes.
                                _UpdateBoundingBoxes(indexCount - skipIndex);
                            }
                        }

                        if (m_boundingBoxesInstances != null)
                        {
                            // Every box is tested, and the nearest intersection wins.
                            for (int i = m_boundingBoxesInstances.Length, j = 0; j < i; j++)
                            {
                                if (ray.Intersects(ref m_boundingBoxesInstances[j], out intersection))
                                {
                                    float num = Vector3.Distance(ray.Position, intersection);
                                    if (num < closestDistance)
                                    {
                                        closestDistance = num;
                                        // The box position is mapped back to a source index
                                        // through the projected points when possible.
                                        m_nLastHitTestIndex = (m_pointsInPixels != null && j < m_pointsInPixels.Length) ? m_pointsInPixels[j].Index : j;
                                        m_bUserInteractivePoint = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // 2D point hits use screen coordinates sorted nearest to the camera first,
                        // so the first rectangle that contains the cursor is taken and the loop
                        // stops.
                        _UpdateScreenSpacePointsIfNecessary();

                        float totalPointWidth = (float)m_pointStyle.m_shape2D.m_dWidth;
                        float totalPointHeight = (float)m_pointStyle.m_shape2D.m_dHeight;
                        var plotIndividualPointSizes = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;

                        for (int j = 0; j < m_pointsInScreenCoord2D_3D.Count; j++)
                        {
                            if (plotIndividualPointSizes)
                            {
                                totalPointWidth = (float)m_pointStyle.m_shape2D.m_dWidth * m_points[m_pointsInScreenCoord2D_3D[j].mPointIndex].SizeFactor;
                                totalPointHeight = (float)m_pointStyle.m_shape2D.m_dHeight * m_points[m_pointsInScreenCoord2D_3D[j].mPointIndex].SizeFactor;
                            }

                            // The rectangle is centered on the point: width 10 and height 6 at
                            // (100, 50) accept x from 95 to 105 and y from 47 to 53. With a
                            // SizeFactor of 2 the rectangle becomes 20 by 12.
                            float num5 = m_pointsInScreenCoord2D_3D[j].ScreenCoordinates.X - totalPointWidth / 2.0F;
                            float num6 = m_pointsInScreenCoord2D_3D[j].ScreenCoordinates.Y - totalPointHeight / 2.0F;
                            if (num5 <= x && x <= num5 + totalPointWidth && num6 <= y && y <= num6 + totalPointHeight)
                            {
                                // The hit distance is measured in world coordinates, from the ray
                                // origin to the point's converted position.
                                PointDouble3D point = m_chart.m_view3D.ConvertSeriesValueTo3DWorldCoord(this, m_pointsInScreenCoord2D_3D[j].point3DCoord.X, m_pointsInScreenCoord2D_3D[j].point3DCoord.Y, m_pointsInScreenCoord2D_3D[j].point3DCoord.Z);
                                closestDistance = Vector3.Distance(ray.Position, new Vector3((float)point.X, (float)point.Y, (float)point.Z));
                                m_nLastHitTestIndex = m_pointsInScreenCoord2D_3D[j].mPointIndex;
                                m_bUserInteractivePoint = true;
                                break;
                            }
                        }
                    }
                }

                // A point hit reports its distance; otherwise execution falls through to return
                // false.
                if (closestDistance < float.MaxValue)
                {
                    hitDistance = closestDistance;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds m_pointsInScreenCoord2D_3D only when it is stale. The list is refilled and
        /// sorted by camera distance, then each entry inside the axis ranges gets its screen
        /// position.
        /// </summary>
        private void _UpdateScreenSpacePointsIfNecessary()
        {
            _SplitRequireDrawing();
            if (m_bScreenListStale)
            {
                m_bScreenListStale = false;
                SortPointsByCameraDistance(m_chart.m_view3D);
                PointInt[] screenCoordinates = m_chart.m_view3D.ConvertSeriesPointsToScreenCoords(this, m_pointsInScreenCoord2D_3D);
                if (screenCoordinates != null)
                {
                    // Each iteration reads and writes only its own list slot. While clipping is
                    // on, points outside the axis ranges keep their initial -int.MaxValue
                    // coordinates, which lie far from any cursor: they never fall inside a hit
                    // rectangle and are farthest for snapping.
                    Parallel.For(0, screenCoordinates.Length, i =>
                    {
                        m_PointIndex3D2DCoord_mpitc item = m_pointsInScreenCoord2D_3D[i];
                        double x = item.point3DCoord.X;
                        double y = item.point3DCoord.Y;
                        double z = item.point3DCoord.Z;
                        bool inside = true;
                        View3D view = m_chart.m_view3D;
                        if (view.m_bClipDrawingOnAxesRange)
                        {
                            if (x < view.m_XAxisPrimary3D.m_dMinimum || view.m_XAxisPrimary3D.m_dMaximum < x
                                || y < view.m_YAxisPrimary3D.m_dMinimum || view.m_YAxisPrimary3D.m_dMaximum < y
                                || z < view.m_ZAxisPrimary3D.m_dMinimum || view.m_ZAxisPrimary3D.m_dMaximum < z)
                            {
                                inside = false;
                            }
                        }
                        if (inside)
                        {
                            item.ScreenCoordinates.X = screenCoordinates[i].X;
                            item.ScreenCoordinates.Y = screenCoordinates[i].Y;
                            m_pointsInScreenCoord2D_3D[i] = item;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Consumes m_bRequireDrawing once and marks both screen caches stale, so hit testing and
        /// the data cursor each refresh their own cache the next time they need it.
        /// </summary>
        private void _SplitRequireDrawing()
        {
            if (m_bRequireDrawing)
            {
                m_bRequireDrawing = false;
                m_bScreenListStale = true;
                m_bCursorPointsStale = true;
            }
        }

        /// <summary>
        /// Tests one world-space segment in screen space. Both ends are projected, and the cursor's
        /// distance to the projected line is compared with half the width tolerance. On a hit, the
        /// same line parameter t is applied to the 3D ends to get a world point, and its distance
        /// from point3, the ray origin, is returned.
        /// </summary>
        private bool _IsPositionOverLine(Vector3 point1, Vector3 point2, Vector3 point3, float x, float y, out float distance, out Vector3 closestPoint, bool useForward = false)
        {
            distance = float.NaN;
            closestPoint = new Vector3();
            Vector2 projectedP1 = m_chart.m_view3D.Convert3DWorldCoordToScreenCoordVector(point1, useForward);
            Vector2 projectedP2 = m_chart.m_view3D.Convert3DWorldCoordToScreenCoordVector(point2, useForward);

            PointFloat projP1 = new PointFloat(projectedP1.X, projectedP1.Y);
            PointFloat projP2 = new PointFloat(projectedP2.X, projectedP2.Y);
            PointFloat mousePos = new PointFloat(x, y);

            PointFloat intersectionPoint;
            float t;

            var dist = MathRoutines.PointDistanceFromLine(projP1, projP2, mousePos, out intersectionPoint, out t);

            // Tolerance: Normal lines use 1 pixel, so the cursor must be within 0.5 pixels. Other
            // optimizations use ten times the style width, so a width of 0.5 accepts the cursor
            // within 2.5 pixels.
            float lineWidth = (float)this.m_lineStyle.m_dWidth;
            if (m_lineStyle.m_enumLineOptimization == LineOptimization.Normal)
            {
                lineWidth = 1;
            }
            else if (m_chart != null && m_chart.m_rd != null)
            {
                lineWidth = lineWidth * 10;
            }
            
            PointFloat intersectionPoint2;
            // A NaN distance fails the test, and SolvePointBetweenPoints must also succeed for t.
            bool check1 = !float.IsNaN(dist) && dist <= lineWidth / 2 && ChartTools.SolvePointBetweenPoints(projP1, projP2, t, out intersectionPoint2);

            if (check1)
            {
                // The screen-space t is applied to the 3D endpoints to get the world point under
                // the cursor; with t = 0.25 the point lies a quarter of the way from point1 to
                // point2.
                PointFloatXYZ p1 = new PointFloatXYZ(null, point1.X, point1.Y, point1.Z);
                PointFloatXYZ p2 = new PointFloatXYZ(null, point2.X, point2.Y, point2.Z);

                var closestProjected = ChartTools.SolvePointBetweenPoints(p1, p2, t);
                closestPoint = new Vector3((float)closestProjected.X, (float)closestProjected.Y, (float)closestProjected.Z);

                distance = Vector3.Distance(closestPoint, point3);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Orders hit records by ascending squared distance between the closest point and the ray
        /// origin.
        /// </summary>
        private int _SortHitTestList(m_HitTestInfo p1, m_HitTestInfo p2)
        {
            var p1Mid_Ray_Dist = Vector3.DistanceSquared(p1.closest, p1.rayPos);
            var p2Mid_Ray_Dist = Vector3.DistanceSquared(p2.closest, p2.rayPos);
            if (p1Mid_Ray_Dist < p2Mid_Ray_Dist)
                return -1;
            else if (p1Mid_Ray_Dist == p2Mid_Ray_Dist)
                return 0;
            return 1;
        }

        /// <summary>
        /// Appends each point's world position to the list, skipping data-break points through
        /// GetPointInternal, which advances the shared loop index.
        /// </summary>
        internal void GetPointsArr<T>(ref T rPointsList) where T : IList<Vector3>
        {
            for (int i = 0; i < GetPointCount(); i++)
            {
                PointDouble3D p = GetPointInternal(ref i);
                // A point is dropped only when all three of its coordinates equal Double.MinValue.
                if (p.X != Double.MinValue || p.Y != Double.MinValue || p.Z != Double.MinValue)
                {
                    rPointsList.Add(new SharpDX.Vector3(m_axisX.ValueTo3DWorldCoord(p.X), m_axisY.ValueTo3DWorldCoord(p.Y), m_axisZ.ValueTo3DWorldCoord(p.Z)));
                }
            }
        }

        internal override int GetPointCount()
        {
            return nPointCount;
        }

        /// <summary>
        /// Reads one point from the active array. An index at or past nPointCount, or a null active
        /// array, gives all-NaN coordinates.
        /// </summary>
        internal override PointDouble3D GetPoint(int indexToBreaking)
        {
            PointDouble3D p = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            if (((m_pointsType == PointsType3D.Points) && (m_points != null)) || ((m_pointsType == PointsType3D.CompactPoints) && (m_pointsCompact != null)) || ((m_pointsType == PointsType3D.CompactPointsColor) && (m_pointsCompactColored != null)))
            {
                if (indexToBreaking < this.nPointCount)
                {
                    if (m_pointsType == PointsType3D.Points)
                    {
                        p.X = m_points[indexToBreaking].X;
                        p.Y = m_points[indexToBreaking].Y;
                        p.Z = m_points[indexToBreaking].Z;
                    }
                    else if (m_pointsType == PointsType3D.CompactPoints)
                    {
                        p.X = m_pointsCompact[indexToBreaking].X;
                        p.Y = m_pointsCompact[indexToBreaking].Y;
                        p.Z = m_pointsCompact[indexToBreaking].Z;
                    }
                    else if (m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        p.X = m_pointsCompactColored[indexToBreaking].X;
                        p.Y = m_pointsCompactColored[indexToBreaking].Y;
                        p.Z = m_pointsCompactColored[indexToBreaking].Z;
                    }
                }
            }

            return p;
        }

        #endregion

        #region Area methods
        /// <summary>
        /// Fills m_pointsInScreenCoord2D_3D with each valid point of the active type, tagged with
        /// its source index, and sorts the list nearest first using the camera's relative view
        /// position.
        /// </summary>
        internal void SortPointsByCameraDistance(View3D view)
        {
            m_CameraPos2D_3D = view.m_camera.relativeViewPos;

            // The list is reused: it is cleared and its capacity is set to the point count instead
            // of allocating a new list on each refresh.
            if (m_pointsInScreenCoord2D_3D == null)
                m_pointsInScreenCoord2D_3D = new List<m_PointIndex3D2DCoord_mpitc>(nPointCount);
            else
            {
                m_pointsInScreenCoord2D_3D.Clear();
                m_pointsInScreenCoord2D_3D.Capacity = nPointCount;
            }

            if (m_pointsType == PointsType3D.Points)
            {
                for (int i = 0; i < nPointCount; i++)
                {
                    m_PointIndex3D2DCoord_mpitc newItem = new m_PointIndex3D2DCoord_mpitc(m_points[i], i);
                    m_pointsInScreenCoord2D_3D.Add(newItem);
                }
            }
            else if (m_pointsType == PointsType3D.CompactPoints)
            {
                for (int i = 0; i < nPointCount; i++)
                {
                    m_PointIndex3D2DCoord_mpitc newItem = new m_PointIndex3D2DCoord_mpitc(m_pointsCompact[i], i);
                    m_pointsInScreenCoord2D_3D.Add(newItem);
                }
            }
            else if ((m_pointsType == PointsType3D.CompactPointsColor) && (m_pointsCompactColored != null))
            {
                for (int i = 0; i < nPointCount; i++)
                {
                    m_PointIndex3D2DCoord_mpitc newItem = new m_PointIndex3D2DCoord_mpitc(m_pointsCompactColored[i], i);
                    m_pointsInScreenCoord2D_3D.Add(newItem);
                }
            }

            // After sorting, list positions no longer match source indexes, and mPointIndex keeps
            // the link to the source point.
            m_pointsInScreenCoord2D_3D.Sort(new Comparison<m_PointIndex3D2DCoord_mpitc>(_SortPointsList));
        }

        /// <summary>
        /// Compares squared distances to the stored camera position. Entries with identical
        /// coordinates compare equal.
        /// </summary>
        private int _SortPointsList(m_PointIndex3D2DCoord_mpitc p1, m_PointIndex3D2DCoord_mpitc p2)
        {
            if (p1 == p2)
                return 0;

            Vector3 p1InternalPointPos = new Vector3((float)p1.point3DCoord.X, (float)p1.point3DCoord.Y, (float)p1.point3DCoord.Z);
            Vector3 p2InternalPointPos = new Vector3((float)p2.point3DCoord.X, (float)p2.point3DCoord.Y, (float)p2.point3DCoord.Z);
            float p1LensPos_Distance = SharpDX.Vector3.DistanceSquared(p1InternalPointPos, m_CameraPos2D_3D);
            float p2LensPos_Distance = SharpDX.Vector3.DistanceSquared(p2InternalPointPos, m_CameraPos2D_3D);
            if (p1LensPos_Distance < p2LensPos_Distance)
                return -1;
            else if (p1LensPos_Distance == p2LensPos_Distance)
                return 0;
            return 1;
        }

        #endregion

        #region Data cursor

        /// <summary>
        /// Finds the series value under the mouse for the data cursor. In snapping mode, or when
        /// the line is hidden, it returns the nearest data point in screen space. Otherwise it
        /// tracks along line segments and returns either an exact data point near a segment end or
        /// an interpolated value on a segment, setting distance to 0 when the result is within the
        /// tracking tolerance.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.findNearestSourcePoint(PointFloat mousePos, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
        {
            nearestCoord = PointFloat.NaN;
            distance = float.MaxValue;

            // An empty, hidden or non-tracking series returns NaN and leaves distance at
            // float.MaxValue.
            if (nPointCount < 1 || !m_bVisible || (!m_bLineVisible && !m_bPointsVisible) || !m_bEnableCursorTracking)
            {
                return PointDouble3D.NaN;
            }

            var view3d = m_owner as View3D;
            PointDouble3D result = PointDouble3D.NaN;
            // The cursor's stale flag is read after m_bRequireDrawing is consumed, so a data
            // change since the last query forces new screen points.
            _SplitRequireDrawing();
            bool requireDrawing = m_bCursorPointsStale;

            // Snap path: picks the entry of the screen list nearest to the mouse by straight-line
            // distance. Points that were not projected lie far away and lose to any projected
            // point.
            if (cursor.m_bSnapToNearestDataPoint || !m_bLineVisible)
            {
                _UpdateScreenSpacePointsIfNecessary();
                int nearestIndex = -1;
                for (int i = 0; i < m_pointsInScreenCoord2D_3D.Count; i++)
                {
                    PointFloat screenPoint = new PointFloat(m_pointsInScreenCoord2D_3D[i].ScreenCoordinates.X, m_pointsInScreenCoord2D_3D[i].ScreenCoordinates.Y);
                    float dist = MathRoutines.DistanceOfPoints(mousePos, screenPoint);
                    if (dist < distance)
                    {
                        distance = dist;
                        nearestCoord = screenPoint;
                        nearestIndex = m_pointsInScreenCoord2D_3D[i].mPointIndex;
                    }
                }
                if (nearestIndex >= 0)
                {
                    m_nLastMouseHoveringIndex = nearestIndex;
                    result = GetPoint(m_nLastMouseHoveringIndex);
                }
                m_bCursorBetweenPoints = false;
                return result;
            }

            // Tracking screen points are recomputed only when stale. The hover position is reset
            // because an old position would not match the new array.
            if (requireDrawing)
            {
                m_screenPoints = view3d.Convert3DWorldCoordsToScreenCoords(view3d.PointAxesValuesObjectToCoordW(this));
                m_nLastMouseHoveringIndex = -1;
                m_bCursorPointsStale = false;
            }

            bool onLine = false;
            if (m_screenPoints != null && m_screenPoints.Length != 0)
            {
                TrackingState state = new TrackingState();
                // The tolerance is squared once so it can be compared with squared segment
                // distances; 5 pixels becomes 25.
                state.ToleranceSquared = (float)(cursor.m_dPixelToleranceForTracking * cursor.m_dPixelToleranceForTracking);
                state.Distance = float.MaxValue;
                state.NearestIndex = -1;
                PointWithIndex current, next;

                // With a remembered position and tracking on, the segment after that position is
                // tried first, then the segment before it, so a cursor moving along the line stays
                // on the same part without a full scan. Segments are formed only between
                // consecutive source indexes, so gaps from data breaking are never bridged.
                if (m_nLastMouseHoveringIndex >= 0 && cursor.m_bTrackSeries)
                {
                    current = m_screenPoints[m_nLastMouseHoveringIndex];
                    state.SegmentStart = new PointFloat(current.X, current.Y);
                    if (m_nLastMouseHoveringIndex + 1 < m_screenPoints.Length)
                    {
                        next = m_screenPoints[m_nLastMouseHoveringIndex + 1];
                        if (current.Index + 1 == next.Index)
                        {
                            state.SegmentEnd = new PointFloat(next.X, next.Y);
                            _CheckTrackedSegment(mousePos, current.Index, ref nearestCoord, ref distance, ref onLine, ref state);
                            if (distance == 0f && !onLine)
                            {
                                m_nLastMouseHoveringIndex++;
                                return GetPoint(next.Index);
                            }
                        }
                    }
                    // A distance of 0 from the first check means it already matched; otherwise the
                    // segment that ends at the remembered position is tried.
                    if (distance > 0f)
                    {
                        int previous = m_nLastMouseHoveringIndex - 1;
                        if (previous >= 0)
                        {
                            state.SegmentEnd = state.SegmentStart;
                            current = m_screenPoints[previous];
                            if (current.Index + 1 == m_screenPoints[m_nLastMouseHoveringIndex].Index)
                            {
                                state.SegmentStart = new PointFloat(current.X, current.Y);
                                _CheckTrackedSegment(mousePos, current.Index, ref nearestCoord, ref distance, ref onLine, ref state);
                                if (distance == 0f)
                                {
                                    m_nLastMouseHoveringIndex = previous;
                                    if (!onLine)
                                    {
                                        return GetPoint(current.Index);
                                    }
                                }
                            }
                        }
                    }
                }

                // A full scan over all screen segments runs when the quick checks found nothing.
                if (distance > 0f)
                {
                    current = m_screenPoints[0];
                    int previousIndex = current.Index;
                    state.SegmentStart = new PointFloat(current.X, current.Y);
                    onLine = false;
                    for (int i = 1; i < m_screenPoints.Length; i++)
                    {
                        next = m_screenPoints[i];
                        state.SegmentEnd = new PointFloat(next.X, next.Y);
                        float t;
                        state.Distance = MathRoutines.PointDistanceFromLineSquared(state.SegmentStart, state.SegmentEnd, mousePos, out state.Intersection, out t);
                        // When the source indexes jump, or the helper returns NaN, the pair is
                        // treated as two separate points, and each end is compared by
                        // straight-line distance instead of by segment.
                        if (previousIndex + 1 != next.Index)
                        {
                            state.Distance = float.NaN;
                        }
                        if (float.IsNaN(state.Distance))
                        {
                            state.Distance = MathRoutines.DistanceOfPoints(mousePos, state.SegmentStart);
                            if (state.Distance < distance)
                            {
                                distance = state.Distance;
                                nearestCoord = state.SegmentStart;
                                state.NearestIndex = m_screenPoints[i - 1].Index;
                                m_nLastMouseHoveringIndex = i - 1;
                                onLine = false;
                            }
                            state.Distance = MathRoutines.DistanceOfPoints(mousePos, state.SegmentEnd);
                            if (state.Distance < distance)
                            {
                                distance = state.Distance;
                                nearestCoord = state.SegmentEnd;
                                state.NearestIndex = next.Index;
                                m_nLastMouseHoveringIndex = i;
                                onLine = false;
                            }
                        }
                        else if (state.Distance < distance)
                        {
                            // For a nearer segment, its projection and first point are remembered.
                            // When tracking is on, the squared distance is within tolerance and
                            // the screen position m_nLastMouseHoveringIndex equals that source
                            // index, the scan stops at once with distance 0.
                            nearestCoord = state.Intersection;
                            onLine = true;
                            state.NearestIndex = m_screenPoints[i - 1].Index;
                            m_nLastMouseHoveringIndex = i - 1;
                            if (m_nLastMouseHoveringIndex == state.NearestIndex && cursor.m_bTrackSeries && state.Distance <= state.ToleranceSquared)
                            {
                                distance = 0f;
                                break;
                            }
                            distance = state.Distance;
                        }
                        state.SegmentStart = state.SegmentEnd;
                        previousIndex = next.Index;
                    }
                }

                // A point result is returned as it is. Its distance is forced to 0 when
                // state.Distance is within the squared tolerance and tracking is on.
                if (distance < float.MaxValue && state.NearestIndex >= 0)
                {
                    PointDouble3D nearestPoint = GetPoint(state.NearestIndex);
                    m_bCursorBetweenPoints = onLine;
                    if (!onLine)
                    {
                        if (state.Distance <= state.ToleranceSquared && cursor.m_bTrackSeries)
                        {
                            distance = 0f;
                        }
                        return nearestPoint;
                    }

                    // On a segment the value is interpolated: the two source points are converted
                    // to world coordinates, the point on that segment closest to the pick ray is
                    // found, and that point is converted back into series values.
                    state.NearestIndex++;
                    PointDouble3D nextPoint = GetPoint(state.NearestIndex);
                    SeriesPoint3D[] segment = new SeriesPoint3D[] { new SeriesPoint3D(nearestPoint.X, nearestPoint.Y, nearestPoint.Z), new SeriesPoint3D(nextPoint.X, nextPoint.Y, nextPoint.Z) };
                    CoordXYZ[] worldCoords = view3d.ConvertSeriesPointsTo3DWorldCoords(this, segment);
                    ElvaRo.RenderingDefinitions.PointFloat3D worldPoint;
                    MathRoutines.RDLinePointShortestDistanceFromRay(m_chart.m_view3D.CreatePickRay(new Vector2(mousePos.X, mousePos.Y)), ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(worldCoords[0]), ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(worldCoords[1]), out worldPoint);
                    result = view3d.Convert3DWorldCoordToSeriesValue(this, worldPoint.X, worldPoint.Y, worldPoint.Z);
                }
            }

            return result;
        }

        /// <summary>
        /// Tests one tracked segment. Within tolerance it records the projection and the source
        /// index, sets distance to 0 and marks the result as lying on the line.
        /// </summary>
        private static void _CheckTrackedSegment(PointFloat mousePos, int index, ref PointFloat nearestCoord, ref float distance, ref bool onLine, ref TrackingState state)
        {
            float t;
            state.Distance = MathRoutines.PointDistanceFromLineSquared(state.SegmentStart, state.SegmentEnd, mousePos, out state.Intersection, out t);
            if (state.Distance < state.ToleranceSquared)
            {
                nearestCoord = state.Intersection;
                state.NearestIndex = index;
                distance = 0f;
                onLine = true;
            }
        }

        /// <summary>
        /// Working values for one cursor query: the current segment's ends, the mouse's projection
        /// onto it, its squared distance, the squared tolerance and the best source index so far.
        /// </summary>
        private struct TrackingState
        {
            public float Distance;
            public PointFloat SegmentStart;
            public PointFloat SegmentEnd;
            public PointFloat Intersection;
            public float ToleranceSquared;
            public int NearestIndex;
        }

        #endregion

        #region Load data from file
        /// <summary>
        /// Reads points for the active type from a delimited file and, only if reading succeeded,
        /// assigns the whole array through the matching property, whose change handler updates the
        /// counts and frees draw data. Existing data is replaced, not appended to.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            bool bRetVal = true;
            if (!ChartTools.FileExists(file))
            {
                bRetVal = false;
                return bRetVal;
            }
            System.Collections.Generic.List<SeriesPoint3D> points = null;
            System.Collections.Generic.List<SeriesPointCompact3D> pointsCompact = null;
            System.Collections.Generic.List<SeriesPointCompactColored3D> pointsCompactColored = null;
            char charApplied, charLoc;
            // Gets the field separator and the decimal character for the chosen separator option.
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out charApplied, out charLoc);

            try
            {
                ChartTools.CsvLineReader parserLine = null;

                if (m_pointsType == PointsType3D.Points)
                {
                    points = new System.Collections.Generic.List<SeriesPoint3D>();
                    parserLine = delegate(string line)
                    {
                        string[] arrCoords = line.Split(charApplied);
                        int iCoords = arrCoords.Length;
                        // Points rows hold X, Y and Z, optionally followed by a color and a size
                        // factor. Rows with fewer than three or more than five fields are
                        // rejected.
                        if ((iCoords < 3) || (iCoords > 5))
                        {
                            return false;
                        }
                        SeriesPoint3D pnt = new SeriesPoint3D(0, 0, 0);
                        pnt.X = this.ParseDouble(arrCoords[0], charLoc);
                        pnt.Y = this.ParseDouble(arrCoords[1], charLoc);

                        pnt.Z = this.ParseDouble(arrCoords[2], charLoc);
                        if (iCoords > 3)
                        {
                            // The color is a plain ARGB integer parsed with int.Parse, which
                            // throws on non-numeric text instead of rejecting the row.
                            int iColor = int.Parse(arrCoords[3]);
                            pnt.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(iColor));
                        }
                        if (iCoords > 4)
                        {
                            pnt.SizeFactor = this.ParseFloat(arrCoords[4], charLoc);
                        }

                        points.Add(pnt);

                        return true;
                    };
                }
                else if (m_pointsType == PointsType3D.CompactPoints)
                {
                    pointsCompact = new System.Collections.Generic.List<SeriesPointCompact3D>();
                    // Compact rows read the first three fields as floats, and any extra fields are
                    // ignored.
                    parserLine = delegate(string line)
                    {
                        string[] arrCoords = line.Split(charApplied);

                        var pnt = new SeriesPointCompact3D();
                        pnt.X = this.ParseFloat(arrCoords[0], charLoc);
                        pnt.Y = this.ParseFloat(arrCoords[1], charLoc);
                        pnt.Z = this.ParseFloat(arrCoords[2], charLoc);
                        pointsCompact.Add(pnt);

                        return true;
                    };
                }
                else if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    pointsCompactColored = new System.Collections.Generic.List<SeriesPointCompactColored3D>();
                    parserLine = delegate(string line)
                    {
                        string[] arrCoords = line.Split(charApplied);
                        var pnt = new SeriesPointCompactColored3D();
                        pnt.X = this.ParseFloat(arrCoords[0], charLoc);
                        pnt.Y = this.ParseFloat(arrCoords[1], charLoc);
                        pnt.Z = this.ParseFloat(arrCoords[2], charLoc);
                        int iColor;
                        // Colored rows need an integer in the fourth field. A parse failure
                        // rejects the row instead of throwing.
                        if (!int.TryParse(arrCoords[3], out iColor))
                        {
                            bRetVal = false;
                            return false; // for next line processing
                        }
                        pnt.Color = iColor;
                        pointsCompactColored.Add(pnt);

                        return true;
                    };
                }
                else
                    throw new NotSupportedException();

                // The reader calls the parser once per line, and the first item of its result
                // decides whether the load succeeded.
                var pars = ChartTools.ReadCsvFile(file, separator, parserLine);
                bRetVal = pars.Item1;
            }
            catch (System.Exception e)
            {
                bRetVal = false;
                // Any exception aborts the load and is reported as an informational message, and
                // the current data is kept.
                m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.LoadingFromFileFailed, this, "Loading aborted: " + e.ToString(), e.StackTrace, false, e);
            }

            if (bRetVal)
            {
                if (m_pointsType == PointsType3D.CompactPoints)
                {
                    this.PointsCompact = pointsCompact.ToArray();
                }
                else if (m_pointsType == PointsType3D.Points)
                {
                    this.Points = points.ToArray();
                }
                else if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    this.PointsCompactColored = pointsCompactColored.ToArray();
                }
                else
                    throw new NotSupportedException();
            }

            return bRetVal;
        }


        /// <summary>
        /// TSV or CSV format
        /// </summary>
        /// <param name="file"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // Writes the active points as a header row plus one row per valid point, using the
            // separator and decimal character chosen by the option. Returns false when the active
            // array is null or when anything throws.
            bool bRetVal = false;
            try
            {
                // Any existing file is deleted first, so the output never mixes old and new
                // content.
                ChartTools.TryDelete(file);
                using (StreamWriter writer = File.CreateText(file))
                {
                    char charApplied, charLoc;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out charApplied, out charLoc);

                    string line;

                    if (m_pointsType == PointsType3D.Points)
                    {
                        if (m_points != null)
                        {
                            writer.WriteLine("X" + charApplied + "Y" + charApplied + "Z" + charApplied + "Color" + charApplied + "SizeFactor");
                            for (int i = 0; i < nPointCount; i++)
                            {
                                SeriesPoint3D p = m_points[i];
                                // The color is written through ColorToValueLine, and SizeFactor is
                                // written with the invariant culture.
                                line = String.Format("{0}" + charApplied + "{1}" + charApplied +  "{2}" + charApplied + "{3}" + charApplied + "{4}", ChartTools.DoubleValueToLineCSV(p.X, charLoc), ChartTools.DoubleValueToLineCSV(p.Y, charLoc), ChartTools.DoubleValueToLineCSV(p.Z, charLoc), ChartTools.ColorToValueLine(p.Color), p.SizeFactor.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                writer.WriteLine(line);
                            }
                            bRetVal = true;
                        }
                    }
                    else if (m_pointsType == PointsType3D.CompactPoints)
                    {
                        if (m_pointsCompact != null)
                        {
                            writer.WriteLine("X" + charApplied + "Y" + charApplied + "Z" + charApplied);
                            for (int i = 0; i < nPointCount; i++)
                            {
                                var p = m_pointsCompact[i];
                                line = String.Format("{0}" + charApplied + "{1}" + charApplied + "{2}", ChartTools.DoubleValueToLineCSV(p.X, charLoc), ChartTools.DoubleValueToLineCSV(p.Y, charLoc), ChartTools.DoubleValueToLineCSV(p.Z, charLoc));
                                writer.WriteLine(line);
                            }
                            bRetVal = true;
                        }
                    }
                    else if (m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        if (m_pointsCompactColored != null)
                        {
                            writer.WriteLine("X" + charApplied + "Y" + charApplied + "Z" + charApplied + "Color");
                            for (int i = 0; i < nPointCount; i++)
                            {
                                var p = m_pointsCompactColored[i];
                                line = String.Format("{0}" + charApplied + "{1}" + charApplied + "{2}" + charApplied + "{3}", ChartTools.DoubleValueToLineCSV(p.X, charLoc), ChartTools.DoubleValueToLineCSV(p.Y, charLoc), ChartTools.DoubleValueToLineCSV(p.Z, charLoc), p.Color.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                writer.WriteLine(line);
                            }
                            bRetVal = true;
                        }
                    }
                    else
                        throw new NotSupportedException();

                    writer.Flush();
                }
            }
            catch
            {
                // Exceptions are swallowed and show up only as the false result.
                bRetVal = false;
            }

            return bRetVal;
        }

        #endregion

        #region Update, Render, Hit test

        /// <summary>
        /// Routes child changes. A change to the point style, data breaking or material frees draw
        /// data and the legend icon, and so does a line style change. A change raised by the series
        /// itself frees draw data. The change is then passed to the base class with this series as
        /// source.
        /// </summary>
        internal override void ChildPropertyChanged(object source, object sender, uint code, string cstring)
        {
            if (m_pointStyle != null)
            {
                // A change to a 2D point style also raises m_bRequireDrawing so that the
                // screen-space lists are rebuilt.
                m_bRequireDrawing |= (source == this.m_pointStyle && m_pointStyle.m_shapeType == ShapeType.Shape2D);
            }

            if (source == m_pointStyle || sender == m_dataBreaking || sender == m_material)
            {
                FreeDrawData();
                FreeLegendBoxIconData();
            }

            if (sender == m_lineStyle)
            {
                FreeDrawData();
                FreeLegendBoxIconData();
            }
            if (sender == this)
            {
                FreeDrawData();
            }

            base.ChildPropertyChanged(this, sender, code, cstring);
        }

        /// <summary>
        /// Registers the child objects to this series.
        /// </summary>
        /// <returns>True if any child object was changed.</returns>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            // Re-parents each child to this series, building a default for any child that is null.
            // The result is true if any existing child reported a change; children built here do
            // not affect the result.
            bool bRetVal = base.SetSubNodeOwners(parent);
            if (m_pointStyle == null) _ConstructPointStyle(); else bRetVal |= m_pointStyle.SetSubNodeOwners(this);
            if (m_title == null) _ConstructTitle(); else bRetVal |= m_title.SetSubNodeOwners(this);
            if (m_lineStyle == null) _ConstructLineStyle(); else bRetVal |= m_lineStyle.SetSubNodeOwners(this);
            if (m_material != null) bRetVal |= m_material.SetSubNodeOwners(this);
            if (m_dataBreaking == null) _ConstructDataBreaking(); else bRetVal |= m_dataBreaking.SetSubNodeOwners(this);

            return bRetVal;
        }
        #endregion

        #region ToString

        public override string ToString()
        {
            return "";
        }

        #endregion

        /// <summary>
        /// Freezable cloning creates the new instance through the parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointLineSeries3D();
        }

        #region HitTest lists
        #region Internal Point & Line lists

        /// <summary>
        /// One line hit: the source index of the segment's first point, its distance from the ray
        /// origin, the world point on the segment, and the ray origin used for sorting.
        /// </summary>
        struct m_HitTestInfo
        {
            public int index;
            public float distance;
            [NonSerialized]
            public Vector3 closest;
            [NonSerialized]
            public Vector3 rayPos;
        }

        #region SORTING INTERNAL POINTS & LINES
        /// <summary>
        /// Entry of the camera-sorted screen list: a point's series value, its screen position once
        /// projected, and its source index.
        /// </summary>
        internal struct m_PointIndex3D2DCoord_mpitc
        {

            public PointDouble3D point3DCoord;
            public PointInt ScreenCoordinates;
            public int mPointIndex;

            public m_PointIndex3D2DCoord_mpitc(SeriesPoint3D passPoint, int pointIndex)
            {
                point3DCoord = new PointDouble3D(passPoint.X, passPoint.Y, passPoint.Z);
                // -int.MaxValue marks a point whose screen position has not been set.
                ScreenCoordinates = new PointInt(-int.MaxValue, -int.MaxValue);
                mPointIndex = pointIndex;
            }

            /// <summary>
            /// Equality compares only the three coordinates and ignores the index and the screen
            /// position.
            /// </summary>
            public static bool operator ==(m_PointIndex3D2DCoord_mpitc p1, m_PointIndex3D2DCoord_mpitc p2)
            {
                return p1.point3DCoord.X == p2.point3DCoord.X &&
                    p1.point3DCoord.Y == p2.point3DCoord.Y &&
                    p1.point3DCoord.Z == p2.point3DCoord.Z;
            }

            public static bool operator !=(m_PointIndex3D2DCoord_mpitc p1, m_PointIndex3D2DCoord_mpitc p2)
            {
                return p1.point3DCoord.X != p2.point3DCoord.X ||
                    p1.point3DCoord.Y != p2.point3DCoord.Y ||
                    p1.point3DCoord.Z != p2.point3DCoord.Z;
            }

            public m_PointIndex3D2DCoord_mpitc(SeriesPointCompact3D passPoint, int pointIndex)
            {
                point3DCoord = new PointDouble3D(passPoint.X, passPoint.Y, passPoint.Z);
                ScreenCoordinates = new PointInt(-int.MaxValue, -int.MaxValue);
                mPointIndex = pointIndex;
            }

            public m_PointIndex3D2DCoord_mpitc(SeriesPointCompactColored3D passPoint, int pointIndex)
            {
                point3DCoord = new PointDouble3D(passPoint.X, passPoint.Y, passPoint.Z);
                ScreenCoordinates = new PointInt(-int.MaxValue, -int.MaxValue);
                mPointIndex = pointIndex;
            }
        }

        #endregion
        #endregion
        #endregion
        #region Instance fields

        /// <summary>
        /// Camera position captured by SortPointsByCameraDistance for use by the sort comparison.
        /// </summary>
        [NonSerialized]
        private SharpDX.Vector3 m_CameraPos2D_3D;
        /// <summary>
        /// Screen list used by 2D point hit testing and by cursor snapping. It is recreated empty
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        internal List<m_PointIndex3D2DCoord_mpitc> m_pointsInScreenCoord2D_3D = new List<m_PointIndex3D2DCoord_mpitc>(0);

        #endregion

        #region Model data for instanced rendering

        /// <summary>
        /// Disposes each instance model and clears its slot, keeping the array itself.
        /// </summary>
        private void _FreeInstanceModelData()
        {
            if (m_instanceModels != null)
            {
                for (int i = m_instanceModels.Length, j = 0; j < i; j++)
                {
                    if (m_instanceModels[j] != null)
                    {
                        ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_instanceModels[j] as IDisposable);
                        m_instanceModels[j] = null;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets called from the original dependency property change handler. 
        /// </summary>
        private void _SetPointStyle(PointStyle3D value)
        {
            // Replacing the style disposes the old one, and assigning null builds a default
            // instead, so m_pointStyle is never null after this call.
            if (m_pointStyle != value && m_pointStyle != null)
                m_pointStyle.Dispose();

            m_pointStyle = value;

            if (m_pointStyle != null)
                m_pointStyle.SetSubNodeOwners(this);
            else
                _ConstructPointStyle();

            // A 2D point style also forces the screen-space lists to be rebuilt.
            if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
            {
                m_bRequireDrawing = true;
            }
        }

        /// <summary>
        /// Gets called from the original dependency property change handler
        /// </summary>
        private void _SetLineStyle(LineStyle3D value)
        {
            // Same replace, dispose and default-on-null rule as for the point style.
            if (m_lineStyle != value && m_lineStyle != null)
                m_lineStyle.Dispose();

            m_lineStyle = value;

            if (m_lineStyle != null)
                m_lineStyle.SetSubNodeOwners(this);
            else
                _ConstructLineStyle();
        }

        /// <summary>
        /// Same replace, dispose and default-on-null rule, applied to the title.
        /// </summary>
        private void _SetTitle(SeriesTitle3D value)
        {
            if (m_title != value && m_title != null)
                m_title.Dispose();
            m_title = value;
            if (m_title != null)
                m_title.SetSubNodeOwners(this);
            else
                _ConstructTitle();
        }

        /// <summary>
        /// Same replace, dispose and default-on-null rule, applied to the data-breaking options.
        /// </summary>
        private void _SetDataBreaking(DataBreakingOptions value)
        {
            if (m_dataBreaking != null && m_dataBreaking != value)
                m_dataBreaking.Dispose();
            m_dataBreaking = value;
            if (m_dataBreaking != null)
                m_dataBreaking.SetSubNodeOwners(this);
            else
                _ConstructDataBreaking();
        }

        #region OnDeserialized

        //Rebuild on deserialization
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Non-serialized fields are not restored, and field initializers do not run during
            // formatter deserialization, so the lock object, the last hit index and the screen
            // list are recreated here.
            objRendererLock = new object();
            m_nLastHitTestIndex = -1;
            m_pointsInScreenCoord2D_3D = new List<m_PointIndex3D2DCoord_mpitc>(0);
        }
        #endregion

        internal override ColorRD GetTitleTextColor()
        {
            // Reads the title color directly from the title object.
            return m_title.m_color;
        }

        internal override string GetDescriptionText()
        {
            // A series without a title describes itself with an empty string.
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Cursor label color: the line color when the cursor sits between points or points are
        /// hidden; otherwise the hovered point's own color when per-point colors are on; otherwise
        /// the material color for 3D shapes or the 2D shape's color.
        /// </summary>
        internal override ColorRD GetDataCursorLabelColor()
        {
            if (m_bCursorBetweenPoints || !m_bPointsVisible)
            {
                return m_lineStyle.m_color;
            }

            // Only Points and CompactPointsColor carry per-point colors; any other type goes on to
            // the shape color.
            switch (m_pointsType)
            {
                case PointsType3D.Points:
                    if (m_bIndividualPointColors && m_points != null && m_nLastMouseHoveringIndex >= 0)
                    {
                        return m_points[m_nLastMouseHoveringIndex].Color.ToColorRD();
                    }
                    break;
                case PointsType3D.CompactPointsColor:
                    if (m_bIndividualPointColors && m_pointsCompactColored != null && m_nLastMouseHoveringIndex >= 0)
                    {
                        return new ColorRD(m_pointsCompactColored[m_nLastMouseHoveringIndex].Color);
                    }
                    break;
            }

            // Non-2D shapes are colored by the material, so its WPF diffuse color is returned.
            if (m_pointStyle.m_shapeType != ShapeType.Shape2D)
            {
                return m_material.m_diffuseColorUI.ToColorRD();
            }
            return m_pointStyle.m_shape2D.m_color1RD;
        }

        #region Non-Serialized members

        // HitTest member
        [NonSerialized]
        private int m_nLastHitTestIndex = -1;

        #endregion
    }
}
