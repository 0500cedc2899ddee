using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows;
using System;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	public class PointLineSeries : ProgressiveSingleLineSeriesBase, ITrackable, ILevelTriggable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader
	{
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudm = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsX0 (LightningChart.LineSeriesDrawData reads .Count)
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudn = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsX1 (LightningChart.LineSeriesDrawData reads .Count)
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudo = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsY0 (LightningChart.LineSeriesDrawData reads .Count)
        [NonSerialized] internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naudp = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>(); // m_ddErrorBarsY1 (LanneRen.PersistentLayers reads it beside naudo, as on FreeformPointLineSeries)
        [NonSerialized] internal int nauhr; // m_iEBLastRangeSeekStartPointIndex0 (AddErrorBarsDrawDataGDI; LanneRen.MarkersAndHighLowGdi saves/zeroes/restores it)
        [NonSerialized] internal double nauhs; // m_dEBPreviousUpdateLastPointX
        [NonSerialized] internal int nauht; // m_iEBPreviousUpdateLastSampleIndex (the same statements)
        [NonSerialized] internal double nauhu; // m_dEBXAxisMaxPreviousRound
        #region Variables

        /// <summary>
        /// Initial size of m_point -array in number of points in the array
        /// </summary>
        protected const int ciPointInitialSize = 0;

        internal Regression m_regressionFitting = Regression.None;
        internal int m_iRegressionPolyOrder = 3;
        internal int m_iScrollModePointsKeepLevel = 5;
        // Fields the class reads.
        internal int m_iPointsArrayUsedSizeError;
        internal int m_iPointsArrayUsedSizePoints;
        internal bool m_bDataRegisterSkipNextDrawdataUpdate;
        internal bool m_bHasPointsChangedSinceLastRegress;
        // The line and points progress (m_iLinePreviousUpdateLastSampleIndex, m_iPointsPreviousUpdateLastSampleIndex,
        // m_dPointsPreviousUpdateLastPointX, m_fPointsPreviousUpdateCoordX), which the chart's passes reset under the names
        // nauci, nauii, nauif, nauiz; these names stand for them.
        internal double m_dLastProcessedX { get { return nauif; } set { nauif = value; } }
        internal float m_fLastProcessedXCoord { get { return nauiz; } set { nauiz = value; } }
        internal int m_iDrawDataStartIndex { get { return nauci; } set { nauci = value; } }
        internal int m_iLastProcessedPointIndex { get { return nauii; } set { nauii = value; } }
        internal int m_iLastRealIndexVisibleRangeStart;
        internal int m_iLastRealIndexVisibleRangeStart_XMinIndex;
        internal int m_iPendingFirstPointColor;
        internal int m_iPendingStartIndex;
        // The base class keeps the used size as m_iPointCount (and natwq); this copy names it so.
        internal int m_iPointsArrayUsedSize { get { return m_iPointCount; } set { m_iPointCount = value; } }
        internal int m_iRegressionOldestPoint;
        internal int m_iVisibleRangeStartIndex;
        internal int m_iVisibleRangeStartIndexSecond;
        internal ElvaRo.RenderingDefinitions.PointFloat m_pendingFirstPoint; // engine point: GetRenderData's points go to the engine
        /// <summary>Lock under which the points array and its used count are swapped.</summary>
        [NonSerialized]
        internal object m_lockAxisTransformValues = new object();
        [NonSerialized]
        private double[] m_aFactors;
        [NonSerialized]
        private CurveFitting m_oCurveFitting;
        [NonSerialized]
        private bool m_bRegressionDataMustBeCalculated = true;
        internal PointsType m_pointsType = PointsType.Points;
        internal ElvaRo.WinForms.Charting.Views.ViewXY.ErrorBarSettings m_errorBarSettings = null;
        /// <summary>
        /// Array for points
        /// </summary>
        internal SeriesPoint[] m_points = new SeriesPoint[0];
        internal SeriesErrorPoint[] m_pointsWithErrors = new SeriesErrorPoint[0];
        [NonSerialized]
        internal int m_iShowFromPointIndex = -1;
        [NonSerialized]
        internal int m_iShowFromPointIndex_XMinIndex = 0;
        [NonSerialized]
        internal int m_iShowFromPointIndex_XMinIndexSecond = 0;
        [NonSerialized]
        internal double m_dDrawFromMinValue = 0;
        [NonSerialized]
        internal double m_dDrawFromXMinSecondIndex = double.MinValue;
        [NonSerialized]
        internal List<RenderPrimitive> m_aXMarkerPenGeometries = new List<RenderPrimitive>();
        [NonSerialized]
        internal List<RenderPrimitive> m_aXMarkerFillGeometries = new List<RenderPrimitive>();
        [NonSerialized]
        internal List<RenderPrimitive> m_aXMarkerPenGeometriesSecondIndex = new List<RenderPrimitive>();
        [NonSerialized]
        internal List<RenderPrimitive> m_aXMarkerFillGeometriesSecondIndex = new List<RenderPrimitive>();
        /// <summary>
        /// Sets the coloring source for per point virtual colorizable series. The default is
        /// <see cref="PointColoringTarget">PointColoringTarget.Off</see>.
        /// </summary>
        internal PointColoringTarget m_eColoringSource;
        #endregion // Variables

        #region Events
        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedHandler(object sender, OldDataDroppedPointLineSeriesEventArgs e);
        /// <summary>
        /// Occurs when old data points have been dropped.
        /// </summary>
        [NonSerialized]
        OldDataDroppedHandler m_eventOldDataDropped;
        /// <summary>
        /// Occurs when old data points have been dropped.
        /// </summary>
        [Description("Occurs when old data points have been dropped.")]
        public event OldDataDroppedHandler OldDataDropped
        {
            add { m_eventOldDataDropped += value; }
            remove { m_eventOldDataDropped -= value; }
        }

        internal void RaiseOldDataDropped(double existingDataPointMinX, double droppedBeforeX)
        {
            if (m_eventOldDataDropped != null)
            {
                OldDataDroppedPointLineSeriesEventArgs args = new OldDataDroppedPointLineSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingDataPointMinX;
                args.Series = this;
                m_eventOldDataDropped(this, args);
            }
        }
        #endregion // Events

        #region Properties

        #region DependencyProperty callbacks.
        internal static void RegressionFittingPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            Regression eVal = (Regression)e.NewValue;
            if (li.m_regressionFitting != eVal)
            {
                li.m_regressionFitting = eVal;
                li.m_bRegressionDataMustBeCalculated = true;
                li.InvalidateChart(64u);
            }
        }
        public static readonly DependencyProperty RegressionFittingProperty
               = DependencyProperty.Register("RegressionFitting",
                                              typeof(Regression),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
            Regression.None, RegressionFittingPropertyChanged));
        internal static void RegressionPolyOrderPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            int iVal = (int)e.NewValue;
            if (li.m_iRegressionPolyOrder == iVal)
            {
                return;
            }
            li.m_iRegressionPolyOrder = iVal;
            li.m_bRegressionDataMustBeCalculated = true;
            li.InvalidateChart(64u);
        }
        internal static object RegressionPolyOrderCoerceValue(DependencyObject obj, object value)
        {
            int iOrder = (int)value;
            // Orders below -1 are coerced to -1. That value makes the polynomial order follow the
            // point count.
            if (iOrder < -1)
            {
                iOrder = -1;
            }
            return iOrder;
        }
        public static readonly DependencyProperty RegressionPolyOrderProperty
               = DependencyProperty.Register("RegressionPolyOrder",
                                              typeof(int),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
                                                   3, RegressionPolyOrderPropertyChanged, RegressionPolyOrderCoerceValue));
        internal static void PointsTypePropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = obj as PointLineSeries;
            PointsType ePtType = (PointsType)e.NewValue;
            li.SetPointsType(ePtType);
            li.InvalidateChart(64u);
        }
        public static readonly DependencyProperty PointsTypeProperty
               = DependencyProperty.Register("PointsType",
                                              typeof(PointsType),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
                                                   PointsType.Points, PointsTypePropertyChanged));
        internal static void PointsWithErrorsPropertyChanged(DependencyObject obj,
               DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            SeriesErrorPoint[] aPoints = (SeriesErrorPoint[])e.NewValue;
            // The new array is ignored only when it is the same non-null array instance. Null
            // always goes through, so the series is reset to an empty state.
            if (li.m_pointsWithErrors == aPoints
                && aPoints != null)
            {
                return;
            }
            // The array and its used count are swapped under the transform lock, so a draw pass
            // never sees one without the other.
            lock (li.m_lockAxisTransformValues)
            {
                li.m_pointsWithErrors = aPoints;
                if (li.m_pointsWithErrors != null) li.m_iPointsArrayUsedSize = li.m_pointsWithErrors.Length;
                else li.m_iPointsArrayUsedSize = 0;
                li.m_iLastRealIndexVisibleRangeStart = 0;
                li.m_iLastRealIndexVisibleRangeStart_XMinIndex = 0;
                li.m_bPointsCreatedByDesignerRandomizer = false;
                li.m_stat.PointCount = li.m_iPointsArrayUsedSize;
                li.m_bRegressionDataMustBeCalculated = true;
                if (li.m_iPointsArrayUsedSize > 0)
                {
                    // The X bounds are read from the first and last points, so they are correct
                    // only while the points stay sorted by X.
                    li.m_stat.XMin = li.m_pointsWithErrors[0].X;
                    li.m_stat.XMax = li.m_pointsWithErrors[li.m_iPointsArrayUsedSize - 1].X;
                }
                li.OnPointsChanged();
            }
            li.InvalidateChart(64u);
        }
        public static readonly DependencyProperty PointsWithErrorsProperty
               = DependencyProperty.Register("PointsWithErrors",
                                              typeof(SeriesErrorPoint[]),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
            null, PointsWithErrorsPropertyChanged));
        internal static void PointsPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            SeriesPoint[] aPoints = (SeriesPoint[])e.NewValue;
            if (li.m_points == aPoints
                && aPoints != null)
            {
                return;
            }
            lock (li.m_lockAxisTransformValues)
            {
                li.m_points = aPoints;
                if (li.m_points != null) li.m_iPointsArrayUsedSize = li.m_points.Length;
                else li.m_iPointsArrayUsedSize = 0;
                // The plain-points count is stored separately so that switching PointsType can
                // restore the matching count.
                li.m_iPointsArrayUsedSizePoints = li.m_iPointsArrayUsedSize;
                li.m_iLastRealIndexVisibleRangeStart = 0;
                li.m_iLastRealIndexVisibleRangeStart_XMinIndex = 0;
                li.m_bPointsCreatedByDesignerRandomizer = false;
                li.m_stat.PointCount = li.m_iPointsArrayUsedSize;
                li.m_bRegressionDataMustBeCalculated = true;
                if (li.m_iPointsArrayUsedSize > 0)
                {
                    li.m_stat.XMin = li.m_points[0].X;
                    li.m_stat.XMax = li.m_points[li.m_iPointsArrayUsedSize - 1].X;
                }
                li.OnPointsChanged();
            }
            li.InvalidateChart(64u);
        }
        internal override void SetPointsOverridedChanges()
        {
            base.SetPointsOverridedChanges();
            // Pushes the field arrays back into the dependency properties without overriding any
            // local value or binding.
            this.SetCurrentValue(PointsProperty, m_points);
            this.SetCurrentValue(PointsWithErrorsProperty, m_pointsWithErrors);
        }
        public static readonly DependencyProperty PointsProperty
               = DependencyProperty.Register("Points",
                                              typeof(SeriesPoint[]),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
            null, PointsPropertyChanged));
        internal static void ScrollingStabilizingPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            bool bVal = (bool)e.NewValue;
            if (li.m_bScrollModeShiftPixelRounding == bVal)
            {
                return;
            }
            li.m_bScrollModeShiftPixelRounding = bVal;
            li.InvalidateChart(64u);
        }
        public static readonly DependencyProperty ScrollingStabilizingProperty
               = DependencyProperty.Register("ScrollingStabilizing",
                                              typeof(bool),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
            false, ScrollingStabilizingPropertyChanged));
        internal static void ErrorBarsPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            ElvaRo.WinForms.Charting.Views.ViewXY.ErrorBarSettings eErrBarSetts 
                = (ElvaRo.WinForms.Charting.Views.ViewXY.ErrorBarSettings)e.NewValue;
            if (li.m_errorBarSettings == eErrBarSetts
                && eErrBarSetts != null)
            {
                return;
            }
            // The replaced settings object is disposed, because this series owns its error-bar
            // settings.
            if (li.m_errorBarSettings != null) li.m_errorBarSettings.Dispose();
            li.m_errorBarSettings = eErrBarSetts;
            li.InvalidateChart(64u);
        }
        public static readonly DependencyProperty ErrorBarsProperty
               = DependencyProperty.Register("ErrorBars",
                                              typeof(Views.ViewXY.ErrorBarSettings),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
            null, ErrorBarsPropertyChanged));
        internal static void ScrollModePointsKeepLevelPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            int iVal = (int)e.NewValue;
            li.m_iScrollModePointsKeepLevel = iVal;
        }
        internal static object ScrollModePointsKeepLevelCoerceValue(DependencyObject obj, object value)
        {
            int iLevel = (int)value;
            // The keep level is coerced into the range 1 to 100. For example, 0 becomes 1 and 250
            // becomes 100.
            if (iLevel > 100)
            {
                iLevel = 100;
            }
            else if (iLevel < 1)
            {
                iLevel = 1;
            }
            return iLevel;
        }
        public static readonly DependencyProperty ScrollModePointsKeepLevelProperty
               = DependencyProperty.Register("ScrollModePointsKeepLevel",
                                              typeof(int),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
                                                   5, ScrollModePointsKeepLevelPropertyChanged, ScrollModePointsKeepLevelCoerceValue));
        public static readonly DependencyProperty CursorTrackEnabledProperty
               = DependencyProperty.Register("CursorTrackEnabled",
                                             typeof(bool),
                                             typeof(PointLineSeries),
                                             new PropertyMetadata(true, UserInteractiveObject.CursorTrackEnabledChanged));
        internal static void IndividualPointColoringPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            PointColoringTarget eColoring = (PointColoringTarget)e.NewValue;
            if (li.m_eColoringSource == eColoring)
            {
                return;
            }
            li.m_eColoringSource = eColoring;
            li.InvalidateChart(0u);
        }
        public static readonly DependencyProperty IndividualPointColoringProperty
               = DependencyProperty.Register("IndividualPointColoring",
                                              typeof(PointColoringTarget),
                                              typeof(PointLineSeries),
                                              new PropertyMetadata(
            PointColoringTarget.Off, IndividualPointColoringPropertyChanged));
        /// <summary>
        /// Sets the coloring source for per point virtual colorizable series. The default is
        /// <see cref="PointColoringTarget">PointColoringTarget.Off</see>.
        /// </summary>
        public PointColoringTarget IndividualPointColoring
        {
            get
            {
                return m_eColoringSource;
            }
            set
            {
                SetValue(IndividualPointColoringProperty, value);
            }
        }
        internal static void ContinuousOverScaleBreakPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries li = (PointLineSeries)obj;
            bool bContinuousOverScaleBreak = (bool)e.NewValue;
            if (li.m_bContinuousOverScaleBreak == bContinuousOverScaleBreak)
            {
                return;
            }
            li.m_bContinuousOverScaleBreak = bContinuousOverScaleBreak;
            li.InvalidateChart(0u);
        }
        public static readonly DependencyProperty ContinuousOverScaleBreakProperty
            = DependencyProperty.Register("ContinuousOverScaleBreak",
                                            typeof(bool),
                                            typeof(PointLineSeries),
                                            new PropertyMetadata(
                                                false, ContinuousOverScaleBreakPropertyChanged));
        /// <summary>
        /// Draws a connecting line over ExcludeRange gap, if this flag is set.
        /// </summary>
        [Description("Draws a connecting line over ExcludeRange gap, if this flag is set. This is a dependency property.")]
        public bool ContinuousOverScaleBreak
        {
            get
            {
                return (bool)GetValue(ContinuousOverScaleBreakProperty);
            }
            set { SetValue(ContinuousOverScaleBreakProperty, value); }
        }
        #endregion // DependencyProperty callbacks.

        public ICommand SaveToCsv { get { return m_saveToCsv; } }
        DelegateCommand m_saveToCsv = null;
        private void MakeCommands()
        {
            m_saveToCsv = new DelegateCommand(DoSaveToCsv);
        }
        private void DoSaveToCsv(object obj)
        {
            this.SaveToCSV(obj as string, SeparatorCSV.Auto);
        }

        /// <summary>
        /// Sets regression fitting to data points.
        /// </summary>
        [Description("Gets or sets regression fitting to data points. This is a dependency property.")]
        public Regression RegressionFitting
        {
            get
            {
                return (Regression)GetValue(RegressionFittingProperty);
            }
            set { SetValue(RegressionFittingProperty, value); }
        }
        /// <summary>
        /// Sets polynomial regression order.
        /// </summary>
        [Description("Gets or sets polynomial regression order. This is a dependency property.")]
        public int RegressionPolyOrder
        {
            get
            {
                return (int)GetValue(RegressionPolyOrderProperty);
            }
            set { SetValue(RegressionPolyOrderProperty, value); }
        }
        /// <summary>
        /// Sets points type.
        /// </summary>
        [Description("Gets or sets points type. This is a dependency property.")]
        public PointsType PointsType
        {
            get
            {
                return (PointsType)GetValue(PointsTypeProperty);
            }
            set { SetValue(PointsTypeProperty, value); }
        }
        /// <summary>
        /// Series points with error tolerance indicators.
        /// </summary>
        [Description("Gets or sets series points with error tolerance indicators. This is a dependency property.")]
        public SeriesErrorPoint[] PointsWithErrors
        {
            get
            {
                SeriesErrorPoint[] aPoints = GetValue(PointsWithErrorsProperty) as SeriesErrorPoint[];
                return aPoints;
            }
            set { SetValue(PointsWithErrorsProperty, value); }
        }
        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public SeriesPoint[] Points
        {
            get
            {
                SeriesPoint[] aPoints = GetValue(PointsProperty) as SeriesPoint[];
                return aPoints;
            }
            set { SetValue(PointsProperty, value); }
        }
        /// <summary>
        /// Stabilize scrolling mode by rounding shifting to nearest integer pixel position.
        /// </summary>
        [Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
        public bool ScrollingStabilizing
        {
            get
            {
                return (bool)GetValue(ScrollingStabilizingProperty);
            }
            set { SetValue(ScrollingStabilizingProperty, value); }
        }
        /// <summary>
        /// Error bars.
        /// </summary>
        [Description("Gets or sets error bars. This is a dependency property.")]
        public Views.ViewXY.ErrorBarSettings ErrorBars
        {
            get
            {
                return (Views.ViewXY.ErrorBarSettings)GetValue(ErrorBarsProperty);
            }
            set { SetValue(ErrorBarsProperty, value); }
        }
        /// <summary>
        /// Sets how often the draw data is cleared when using X axis scroll mode.
        /// </summary>
        [Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
        [DefaultValue(typeof(int), "5")]
        public int ScrollModePointsKeepLevel
        {
            get
            {
                return (int)GetValue(ScrollModePointsKeepLevelProperty);
            }
            set { SetValue(ScrollModePointsKeepLevelProperty, value); }
        }

        /// <summary>
        /// Sets if cursor tracking is enabled.
        /// </summary>
        [Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get
            {
                return (bool)GetValue(CursorTrackEnabledProperty);
            }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }


        #endregion // Properties

        #region Data management
        public PointLineSeries()
            : base()
        {
            Construct();
        }
        public PointLineSeries(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
            : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            ChangeParentChartNode(owner);
            Construct();
        }
        internal override void ImplDispose(ChartNode prop)
        {
            if (m_bDisposeCompleted
                && m_Parent.Chart != null
                && m_Parent.Chart.m_viewXY.m_listPointLineSeries != null)
            {
                m_Parent.Chart.m_viewXY.m_listPointLineSeries.Remove((PointLineSeries)prop);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_errorBarSettings != null)
                {
                    m_errorBarSettings.Dispose();
                }
            }
            // Cleared even when finalizing, so no reference to the settings object remains.
            m_errorBarSettings = null;
            base.Dispose(disposing);
        }
        protected override void Construct()
        {
            base.Construct();
            // Settings
            m_points = new SeriesPoint[0];
            m_pointsWithErrors = new SeriesErrorPoint[0];
            CreateErrorBars();
        }
        void CreateErrorBars()
        {
            if (m_errorBarSettings != null) m_errorBarSettings.Dispose();
            m_errorBarSettings = new Views.ViewXY.ErrorBarSettings(this);
            this.SetCurrentValue(PointLineSeries.ErrorBarsProperty, m_errorBarSettings);
        }
        /// <summary>
        /// Each points type keeps its own used count. Switching types restores that count and
        /// resets the statistics, because the other array becomes the active data.
        /// </summary>
        void SetPointsType(PointsType pt)
        {
            m_bRegressionDataMustBeCalculated = true;
            m_pointsType = pt;
            if (pt == PointsType.ErrorPoints)
            {
                m_iPointsArrayUsedSize = m_iPointsArrayUsedSizeError;
            }
            else if (pt == PointsType.Points)
            {
                m_iPointsArrayUsedSize = m_iPointsArrayUsedSizePoints;
            }
            m_stat.Reset();
        }
        /// <summary>
        /// Set points from headerless input array
        /// </summary>
        /// <param name="aPoints">Array of points.</param>
        void SetPoints(SeriesPoint[] aPoints)
        {
            int iPtCount = (aPoints != null ? aPoints.Length : 0);
            lock (m_lockAxisTransformValues)
            {
                this.m_points = aPoints;
                m_bPointsCreatedByDesignerRandomizer = false;
                m_bRegressionDataMustBeCalculated = true;
                m_iLastRealIndexVisibleRangeStart = 0;
                m_iLastRealIndexVisibleRangeStart_XMinIndex = 0;
                m_iPointsArrayUsedSize = iPtCount;
                m_iPointsArrayUsedSizePoints = m_iPointsArrayUsedSize;
                m_stat.Reset();
                if (iPtCount > 0)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointsArrayUsedSize - 1].X;
                }
            }
        }
        void SetErrorBars(ElvaRo.WinForms.Charting.Views.ViewXY.ErrorBarSettings pErrorBars)
        {
            if (m_errorBarSettings != null) m_errorBarSettings.Dispose();
            m_errorBarSettings = pErrorBars;
            if (m_errorBarSettings != null)
            {
                m_errorBarSettings.ChangeParentChartNode(this);
            }
            else
            {
                // Passing null creates fresh default error-bar settings, so the series never holds
                // null settings.
                CreateErrorBars();
            }
        }
        /// <summary>
        /// Get the color that user has defined for this particular point
        /// if PointColoringTarget has been defined to not be Off.
        /// </summary>
        PointColoringTarget IPerPointColoredSeries.PointColoringTaget
        {
            get
            {
                return m_eColoringSource;
            }
        }
        internal void CommitChangesToPoints()
        {
            SetValue(PointsProperty, m_points);
        }
        internal void CommitChangesToErrorPoints()
        {
            SetValue(PointsWithErrorsProperty, m_pointsWithErrors);
        }
        /// <summary>
        /// Add points to data set.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="invalidateChart">Invalidate chart.</param>
        public int AddPoints(SeriesPoint[] points, bool invalidateChart)
        {
            if (m_pointsType != PointsType.Points)
            {
                if (ChartExtensions.IsValid(m_Chart, false))
                {
                    m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this,
                        "Try assigning the type PointsType.Points before adding data points.",
                        "", false, null);
                }
                return m_iPointsArrayUsedSize;
            }
            if (points == null || points.Length == 0)
            {
                return m_iPointsArrayUsedSize;
            }
            // Realloc array
            lock (m_lockAxisTransformValues)
            {
                if (m_points == null || m_iPointsArrayUsedSize + points.Length > m_points.Length)
                {
                    // The array grows to 1.5 times the needed size, so that later appends fit
                    // without reallocating. For example, 100 used points plus 20 new ones gives 6
                    // * 120 / 4 = 180 slots. The multiply comes before the divide so that integer
                    // division keeps the result exact for sizes divisible by 4.
                    int iNewSize = 6 * (m_iPointsArrayUsedSize + points.Length) / 4;
                    SeriesPoint[] aNew = null;
                    // The first allocation failure triggers a full collection and one retry. If
                    // the retry also fails, a recoverable error is reported and the series stays
                    // as it was. The used count returned is then unchanged.
                    try
                    {
                        aNew = new SeriesPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        // A full collection can free enough memory for the large allocation to
                        // succeed on the second try.
                        GC.Collect();
                        try
                        {
                            aNew = new SeriesPoint[iNewSize];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ChartExtensions.IsValid(m_Chart, false))
                            {
                                m_Chart.ReportChartMessage(
                                    MessageSeverity.RecoverableError,
                                    MessageType.MemoryAllocationError, this, "",
                                    ex.StackTrace, false, ex);
                            }
                            return m_iPointsArrayUsedSize;
                        }
                    }
                    // Only the used prefix is copied. The slack beyond m_iPointsArrayUsedSize
                    // holds no data.
                    if (m_points != null) Array.Copy(m_points, aNew, m_iPointsArrayUsedSize);
                    m_points = aNew;
                }
                // The new points go directly after the used prefix. Their order is kept, and the X
                // order is not checked.
                Array.Copy(points, 0, this.m_points, this.m_iPointsArrayUsedSize, points.Length);
                this.m_iPointsArrayUsedSize += points.Length;
                m_stat.PointCount = m_iPointsArrayUsedSize;
                if (m_iPointsArrayUsedSize > 0)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointsArrayUsedSize - 1].X;
                }
            }
            bool bVisibilityWorkaround = false;
            if (ChartExtensions.IsValid(m_Chart, false)
                && m_axisX != null)
            {
                bVisibilityWorkaround = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping
                    && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
            }
            // The first draw-data slot is not flagged as changed while a sweeping X axis has its
            // scroll position past its maximum. In that state the new points would otherwise be
            // drawn into the sweep before the wrap. The second slot is always flagged.
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bVisibilityWorkaround;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            m_bHasPointsChangedSinceLastRegress = true;
            m_bRegressionDataMustBeCalculated = true;
            if (ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_enumStatAutoCalcLevel == StatisticsAutoCalculationLevel.Off)
            {
                // This applies only when statistics auto calculation is off. An append that does
                // not invalidate the chart skips the next draw-data update, so many silent appends
                // can be batched before one redraw.
                m_bDataRegisterSkipNextDrawdataUpdate = !invalidateChart;
            }
            OnPointsChanged();
            CommitChangesToPoints();
            if (invalidateChart)
            {
                ExecPropertyChanged(this, this, 0, "");
            }
            return m_iPointsArrayUsedSize;
        }
        /// <summary>
        /// Add points to data set.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="invalidateChart">Invalidate chart.</param>
        public int AddPoints(SeriesErrorPoint[] points, bool invalidateChart)
        {
            if (m_pointsType != PointsType.ErrorPoints)
            {
                if (ChartExtensions.IsValid(m_Chart, false))
                {
                    m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this,
                        "Try assigning the type PointsType.ErrorPoints before adding data points.",
                        "", false, null);
                }
                return m_iPointsArrayUsedSize;
            }
            if (points == null || points.Length == 0)
            {
                return m_iPointsArrayUsedSize;
            }
            // Realloc array
            lock (m_lockAxisTransformValues)
            {
                if (m_pointsWithErrors == null || m_iPointsArrayUsedSize + points.Length > m_pointsWithErrors.Length)
                {
                    // The array grows to 1.5 times the needed size, just as for plain points. For
                    // example, 10 used points plus 2 new ones gives 6 * 12 / 4 = 18 slots.
                    int iNewSize = 6 * (m_iPointsArrayUsedSize + points.Length) / 4;
                    SeriesErrorPoint[] aNew = null;
                    try
                    {
                        aNew = new SeriesErrorPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        try
                        {
                            aNew = new SeriesErrorPoint[iNewSize];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ChartExtensions.IsValid(m_Chart, false))
                            {
                                m_Chart.ReportChartMessage(
                                    MessageSeverity.RecoverableError,
                                    MessageType.MemoryAllocationError, this, "",
                                    ex.StackTrace, false, ex);
                            }
                            return m_iPointsArrayUsedSize;
                        }
                    }
                    if (m_pointsWithErrors != null) Array.Copy(m_pointsWithErrors, aNew, m_iPointsArrayUsedSize);
                    else m_iPointsArrayUsedSize = 0;
                    m_pointsWithErrors = aNew;
                }
                Array.Copy(points, 0, this.m_pointsWithErrors, this.m_iPointsArrayUsedSize, points.Length);
                this.m_iPointsArrayUsedSize += points.Length;
                m_stat.PointCount = m_iPointsArrayUsedSize;
                if (m_iPointsArrayUsedSize > 0)
                {
                    m_stat.XMin = m_pointsWithErrors[0].X;
                    m_stat.XMax = m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X;
                }
            }
            bool bVisibilityWorkaround = false;
            if (ChartExtensions.IsValid(m_Chart, false)
                && m_axisX != null)
            {
                bVisibilityWorkaround = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping
                    && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bVisibilityWorkaround;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            m_bHasPointsChangedSinceLastRegress = true;
            m_bRegressionDataMustBeCalculated = true;
            if (ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_enumStatAutoCalcLevel == StatisticsAutoCalculationLevel.Off)
            {
                m_bDataRegisterSkipNextDrawdataUpdate = !invalidateChart;
            }
            OnPointsChanged();
            CommitChangesToErrorPoints();
            if (invalidateChart)
            {
                ExecPropertyChanged(this, this, 0, "");
            }
            return m_iPointsArrayUsedSize;
        }
        /// <summary>
        /// Add points to data set.
        /// </summary>
        /// <param name="xValues">X values.</param>
        /// <param name="yValues">Y values.</param>
        /// <param name="invalidateChart">Invalidate chart.</param>
        public int AddPoints(double[] xValues, double[] yValues, bool invalidateChart)
        {
            if (m_pointsType != PointsType.Points)
            {
                if (ChartExtensions.IsValid(m_Chart, false))
                {
                    m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this,
                        "To use this method, try changing PointsType to PointsType.Points.",
                        "", false, null);
                }
                return m_iPointsArrayUsedSize;
            }
            if (xValues == null || xValues.Length == 0
                || yValues == null || yValues.Length == 0)
            {
                return m_iPointsArrayUsedSize;
            }
            int iXLen = xValues.Length;
            int iYLen = yValues.Length;
            // Only the shorter of the two arrays is paired. Extra values in the longer one are
            // ignored.
            int iLen = iXLen;
            if (iYLen < iXLen) iLen = iYLen;
            SeriesPoint[] aPoints = null;
            try
            {
                aPoints = new SeriesPoint[iLen];
            }
            catch (OutOfMemoryException)
            {
                System.GC.Collect();
                try
                {
                    aPoints = new SeriesPoint[iLen];
                }
                catch (OutOfMemoryException ex)
                {
                    if (ChartExtensions.IsValid(m_Chart, false))
                    {
                        m_Chart.ReportChartMessage(
                            MessageSeverity.RecoverableError,
                            MessageType.MemoryAllocationError, this, "",
                            ex.StackTrace, false, ex);
                    }
                    return m_iPointsArrayUsedSize;
                }
            }
            for (int i = 0; i < iLen; i++)
            {
                aPoints[i].X = xValues[i];
                aPoints[i].Y = yValues[i];
            }
            return AddPoints(aPoints, invalidateChart);
        }
        /// <summary>
        /// Gets X axis values of the data points.
        /// </summary>
        /// <returns>Array containing X axis values.</returns>
        public double[] GetXValues()
        {
            lock (m_lockAxisTransformValues)
            {
                double[] values = new double[m_iPointsArrayUsedSize];
                if (m_pointsType == PointsType.Points)
                {
                    for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                    {
                        values[i] = m_points[i].X;
                    }
                }
                else
                {
                    for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                    {
                        values[i] = m_pointsWithErrors[i].X;
                    }
                }
                return values;
            }
        }
        /// <summary>
        /// Gets Y axis values of the data points.
        /// </summary>
        /// <returns>Array containing Y axis values.</returns>
        public double[] GetYValues()
        {
            lock (m_lockAxisTransformValues)
            {
                double[] values = new double[m_iPointsArrayUsedSize];
                if (m_pointsType == PointsType.Points)
                {
                    for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                    {
                        values[i] = m_points[i].Y;
                    }
                }
                else
                {
                    for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                    {
                        values[i] = m_pointsWithErrors[i].Y;
                    }
                }
                return values;
            }
        }
        /// <summary>
        /// Sets a value on X axis to certain point.
        /// </summary>
        /// <param name="index">Index of point.</param>
        /// <param name="xValue">Value ot set.</param>
        public void SetXValue(int index, double xValue)
        {
            // Indices outside 0 to the used count minus 1 are ignored without an error.
            if (index < m_iPointsArrayUsedSize && index >= 0)
            {
                lock (m_lockAxisTransformValues)
                {
                    if (m_pointsType == PointsType.Points)
                        m_points[index].X = xValue;
                    else
                        m_pointsWithErrors[index].X = xValue;
                }
            }
        }

        public bool CheckDataPointsAreInAscendingOrder()
        {
            if (m_iPointsArrayUsedSize <= 1) return true;
            lock (m_lockAxisTransformValues)
            {
                if (m_pointsType == PointsType.Points)
                {
                    for (int i = 1; i < m_iPointsArrayUsedSize; i++)
                    {
                        if (m_points[i].X < m_points[i - 1].X)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    for (int i = 1; i < m_iPointsArrayUsedSize; i++)
                    {
                        if (m_pointsWithErrors[i].X < m_pointsWithErrors[i - 1].X)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Sets a value on Y axis to certain point.
        /// </summary>
        /// <param name="index">Index of point</param>
        /// <param name="yValue">Value to set.</param>
        public void SetYValue(int index, double yValue)
        {
            if (index < m_iPointsArrayUsedSize && index >= 0)
            {
                lock (m_lockAxisTransformValues)
                {
                    if (m_pointsType == PointsType.Points)
                        m_points[index].Y = yValue;
                    else
                        m_pointsWithErrors[index].Y = yValue;
                }
            }
        }
        /// <summary>
        /// Drops data points that are before given X-value.
        /// Notice also that this method can be only used with
        /// X axis values in linear scale.
        /// </summary>
        /// <param name="xValue">X-value to determine data point to be dropped.</param>
        public void DeletePointsBeforeX(double xValue)
        {
            lock (m_lockAxisTransformValues)
            {
                int iDropLen = 0;
                if (m_pointsType == PointsType.Points)
                {
                    iDropLen = GetDropLength(xValue);
                    // The kept points get 1.5 times their count as capacity, so appends that
                    // follow do not reallocate right away. For example, 200 points with 50 dropped
                    // gives 6 * 150 / 4 = 225 slots. If every point is dropped, the new array has
                    // length 0.
                    int iNewArraySize = 6 * (m_iPointsArrayUsedSize - iDropLen) / 4;
                    SeriesPoint[] aPoints = null;
                    try
                    {
                        aPoints = new SeriesPoint[iNewArraySize];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        try
                        {
                            aPoints = new SeriesPoint[iNewArraySize];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ChartExtensions.IsValid(m_Chart, false))
                            {
                                m_Chart.ReportChartMessage(
                                    MessageSeverity.RecoverableError,
                                    MessageType.MemoryAllocationError, this, "",
                                    ex.StackTrace, false, ex);
                            }
                            return;
                        }
                    }
                    Array.Copy(this.m_points, iDropLen, aPoints, 0, this.m_iPointsArrayUsedSize - iDropLen);
                    m_points = aPoints;
                    m_iPointsArrayUsedSize -= iDropLen;
                    m_stat.PointCount = m_iPointsArrayUsedSize;
                    // The drop length is passed as a negative offset, so the cached draw data is
                    // shifted to match the new array positions.
                    OffsetDataPointIndices(-iDropLen);
                    if (m_iPointsArrayUsedSize > 0)
                    {
                        m_stat.XMin = m_points[0].X;
                        m_stat.XMax = m_points[m_iPointsArrayUsedSize - 1].X;
                    }
                    m_iPointsArrayUsedSizePoints = m_iPointsArrayUsedSize;
                }
                else
                {
                    iDropLen = GetDropLength(xValue);
                    int iNewArraySize = 6 * (m_iPointsArrayUsedSize - iDropLen) / 4;
                    SeriesErrorPoint[] aPoints = null;
                    try
                    {
                        aPoints = new SeriesErrorPoint[iNewArraySize];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        try
                        {
                            aPoints = new SeriesErrorPoint[iNewArraySize];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ChartExtensions.IsValid(m_Chart, false))
                            {
                                m_Chart.ReportChartMessage(
                                   MessageSeverity.RecoverableError,
                                   MessageType.MemoryAllocationError, this, "",
                                   ex.StackTrace, false, ex);
                            }
                            return;
                        }
                    }
                    Array.Copy(this.m_pointsWithErrors, iDropLen, aPoints, 0, this.m_iPointsArrayUsedSize - iDropLen);
                    m_pointsWithErrors = aPoints;
                    m_iPointsArrayUsedSize -= iDropLen;
                    m_stat.PointCount = m_iPointsArrayUsedSize;
                    OffsetDataPointIndices(-iDropLen);
                    if (m_iPointsArrayUsedSize > 0)
                    {
                        m_stat.XMin = m_pointsWithErrors[0].X;
                        m_stat.XMax = m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X;
                    }
                    m_iPointsArrayUsedSizeError = m_iPointsArrayUsedSize;
                }
                // The draw-state indices refer to positions in the old array, so they shift left
                // by the dropped count. Each index is clamped to its own sentinel so that it never
                // points before the new start. The draw-data start uses -2 and the other two use
                // -1.
                m_iDrawDataStartIndex -= iDropLen;
                if (m_iDrawDataStartIndex < -1)
                {
                    m_iDrawDataStartIndex = -2;
                }
                m_iLastProcessedPointIndex -= iDropLen;
                if (m_iLastProcessedPointIndex < -1)
                {
                    m_iLastProcessedPointIndex = -1;
                }
                m_iShowFromPointIndex -= iDropLen;
                if (m_iShowFromPointIndex < -1)
                {
                    m_iShowFromPointIndex = -1;
                }
                OnPointsChanged();
                CommitChangesToErrorPoints();
            }
        }
        /// <summary>
        /// Counts the leading points with X &lt; xValue. The count stops at the first point that is
        /// not below xValue, including a NaN X, so any later points below xValue are not counted.
        /// </summary>
        int GetDropLength(double xValue)
        {
            int iLen = 0;
            if (m_pointsType == PointsType.Points)
            {
                for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                {
                    if (!(m_points[i].X < xValue))
                    {
                        break;
                    }
                    iLen++;
                }
            }
            else
            {
                for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                {
                    if (!(m_pointsWithErrors[i].X < xValue))
                    {
                        break;
                    }
                    iLen++;
                }
            }
            return iLen;
        }
        private void ClipGeometries(List<RenderPrimitive> geometries, bool bReversed, float fCoord)
        {
            if (geometries == null)
            {
                return;
            }
            for (int i = 0; i < geometries.Count; i++)
            {
                if (bReversed)
                {
                    m_Chart.m_rd.DeleteRenderingDataAfterX(geometries[i], fCoord);
                }
                else
                {
                    m_Chart.m_rd.DeleteRenderingDataBeforeX(geometries[i], fCoord);
                }
            }
        }
        public override void InvalidateData()
        {
            if (m_iPointsArrayUsedSize > 0)
            {
                if (m_pointsType == PointsType.Points)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointsArrayUsedSize - 1].X;
                }
                else
                {
                    m_stat.XMin = m_pointsWithErrors[0].X;
                    m_stat.XMax = m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X;
                }
            }
            base.InvalidateData();
        }
        public override void Clear()
        {
            lock (m_lockAxisTransformValues)
            {
                if (m_pointsType == PointsType.Points)
                {
                    this.SetCurrentValue(PointsProperty, new SeriesPoint[0]);
                }
                else
                {
                    this.SetCurrentValue(PointsWithErrorsProperty, new SeriesErrorPoint[0]);
                }
                // The used count is reset after the property is set, because the property callback
                // also sets it from the new empty array.
                m_iPointsArrayUsedSize = 0;
                m_stat.Reset();
                m_stat.PointCount = m_iPointsArrayUsedSize;
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            m_iLastRealIndexVisibleRangeStart = 0;
            m_iLastRealIndexVisibleRangeStart_XMinIndex = 0;
            m_iVisibleRangeStartIndex = 0;
            m_iVisibleRangeStartIndexSecond = 0;
            m_iShowFromPointIndex_XMinIndex = 0;
            m_iShowFromPointIndex_XMinIndexSecond = 0;
            base.Clear();
            CleanUpGeometryLists();
            ExecPropertyChanged(this, this, 0, "");
        }
        /// <summary>
        /// Finds the first point index at or after startXValue. The search walks outward from the
        /// previous range start instead of from zero, because successive views usually move only a
        /// little. Returns -1 when the series is empty or when every X is below startXValue.
        /// Returns 0 when no matching point is found. The points must be in ascending X order.
        /// </summary>
        protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
        {
            int iFoundIndex = 0;
            if (m_iPointsArrayUsedSize == 0)
            {
                return -1;
            }
            bool bFound = false;
            int iSeekStart = 0;
            if (currentRangeStartPointIndex < m_iPointsArrayUsedSize)
            {
                iSeekStart = currentRangeStartPointIndex;
            }
            if (m_pointsType == PointsType.Points)
            {
                // If the last point is still below the target, the view is past all data.
                if (m_points[m_iPointsArrayUsedSize - 1].X < startXValue)
                {
                    return -1;
                }
                // The hint lies past the target, so the search walks backward to the last point
                // with X <= startXValue.
                if (m_points[iSeekStart].X > startXValue)
                {
                    for (int i = iSeekStart; i >= 0; i--)
                    {
                        if (m_points[i].X <= startXValue)
                        {
                            iFoundIndex = i;
                            // In plain-points mode, the backward search never returns an index
                            // below the caller's current range start. This keeps the visible range
                            // start from moving backward.
                            if (iFoundIndex < currentRangeStartPointIndex)
                            {
                                iFoundIndex = currentRangeStartPointIndex;
                            }
                            bFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    // The hint lies at or before the target, so the search walks forward to the
                    // first point with X >= startXValue.
                    for (int i = iSeekStart; i < m_iPointsArrayUsedSize; i++)
                    {
                        if (m_points[i].X >= startXValue)
                        {
                            iFoundIndex = i;
                            bFound = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X < startXValue)
                {
                    return -1;
                }
                if (m_pointsWithErrors[iSeekStart].X > startXValue)
                {
                    for (int i = iSeekStart; i >= 0; i--)
                    {
                        if (m_pointsWithErrors[i].X <= startXValue)
                        {
                            iFoundIndex = i;
                            bFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = iSeekStart; i < m_iPointsArrayUsedSize; i++)
                    {
                        if (m_pointsWithErrors[i].X >= startXValue)
                        {
                            iFoundIndex = i;
                            bFound = true;
                            break;
                        }
                    }
                }
            }
            if (!bFound)
            {
                return 0;
            }
            return iFoundIndex;
        }
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            xMin = 0;
            xMax = 0;
            if (m_iPointsArrayUsedSize <= 0)
            {
                return false;
            }
            if (m_pointsType == PointsType.Points)
            {
                xMin = m_points[0].X;
                xMax = m_points[m_iPointsArrayUsedSize - 1].X;
            }
            else
            {
                xMin = m_pointsWithErrors[0].X;
                xMax = m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X;
            }
            return true;
        }
        /// <summary>
        /// Scans pairs of adjacent points for a crossing of trigLevel. Only points whose X lies in
        /// [seekStartX, seekEndX] are considered. Returns the X of the first point that completes
        /// the crossing, not an interpolated crossing position.
        /// </summary>
        public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            trigPosX = 0;
            lock (m_lockAxisTransformValues)
            {
                for (int i = 1; i < m_iPointsArrayUsedSize; i++)
                {
                    double dX, dY, dPrevY;
                    if (m_pointsType == PointsType.Points)
                    {
                        dX = m_points[i].X;
                        dY = m_points[i].Y;
                        dPrevY = m_points[i - 1].Y;
                    }
                    else
                    {
                        dX = m_pointsWithErrors[i].X;
                        dY = m_pointsWithErrors[i].Y;
                        dPrevY = m_pointsWithErrors[i - 1].Y;
                    }
                    if (dX < seekStartX)
                    {
                        continue;
                    }
                    if (dX > seekEndX)
                    {
                        break;
                    }
                    if (edge == TriggeringEdge.Raising)
                    {
                        // A rising edge needs the previous point strictly below the level and the
                        // current point at or above it. A value that sits exactly on the level
                        // therefore triggers only once.
                        if (dPrevY < trigLevel && dY >= trigLevel)
                        {
                            trigPosX = dX;
                            return true;
                        }
                    }
                    else if (dPrevY > trigLevel && dY <= trigLevel)
                    {
                        trigPosX = dX;
                        return true;
                    }
                }
            }
            return false;
        }
        internal override void FreeDrawData(bool preserveCache = false)
        {
            base.FreeDrawData(preserveCache);
            m_iShowFromPointIndex_XMinIndex = 0;
            m_iShowFromPointIndex_XMinIndexSecond = 0;
            m_iVisibleRangeStartIndex = 0;
            m_iVisibleRangeStartIndexSecond = 0;
            m_iShowFromPointIndex = -1;
            m_dDrawFromMinValue = 0;
            m_dDrawFromXMinSecondIndex = double.MinValue;
            CleanUpGeometryLists();
            m_bRegressionDataMustBeCalculated = true;
            m_iRegressionOldestPoint = -1;
            m_iPendingStartIndex = -1;
        }
        private void CleanUpGeometryLists()
        {
            m_aXMarkerPenGeometries.DisposeAllAndClear();
            m_aXMarkerFillGeometries.DisposeAllAndClear();
            m_aXMarkerPenGeometriesSecondIndex.DisposeAllAndClear();
            m_aXMarkerFillGeometriesSecondIndex.DisposeAllAndClear();
        }

        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            // The search always starts from zero, so a stale range hint cannot cut the range. A
            // missing start leaves nothing to scan.
            int iStartIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            if (iStartIndex < 0)
            {
                iStartIndex = m_iPointsArrayUsedSize;
            }
            //
            double yMax0 = double.MinValue;
            double yMin0 = double.MaxValue;
            if (m_pointsType == PointsType.Points)
            {
                for (int i = iStartIndex; i < m_iPointsArrayUsedSize; i++)
                {
                    if (m_points[i].X > xRangeMax)
                    {
                        break;
                    }
                    double dPtV = m_points[i].Y;
                    if (ignoreZeros && dPtV == 0)
                    {
                        continue;
                    }
                    if (dPtV > yMax0)
                    {
                        yMax0 = dPtV;
                    }
                    if (dPtV < yMin0)
                    {
                        yMin0 = dPtV;
                    }
                }
            }
            else
            {
                for (int i = iStartIndex; i < m_iPointsArrayUsedSize; i++)
                {
                    if (m_pointsWithErrors[i].X > xRangeMax)
                    {
                        break;
                    }
                    double dPtV = m_pointsWithErrors[i].Y;
                    if (ignoreZeros && dPtV == 0)
                    {
                        continue;
                    }
                    if (dPtV > yMax0)
                    {
                        yMax0 = dPtV;
                    }
                    if (dPtV < yMin0)
                    {
                        yMin0 = dPtV;
                    }
                }
            }
            yMin = yMin0;
            yMax = yMax0;
            return true;
        }
        public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            int iStartIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            if (iStartIndex < 0)
            {
                iStartIndex = 0;
            }
            //
            double yMax0 = double.MinValue;
            double yMin0 = double.MaxValue;
            if (m_pointsType == PointsType.Points)
            {
                for (int i = iStartIndex; i < m_iPointsArrayUsedSize; i++)
                {
                    if (m_points[i].X > xRangeMax)
                    {
                        break;
                    }
                    double dPtV = m_points[i].Y;
                    if (dPtV == dIgnoreValue)
                    {
                        continue;
                    }
                    if (dPtV > yMax0)
                    {
                        yMax0 = dPtV;
                    }
                    if (dPtV < yMin0)
                    {
                        yMin0 = dPtV;
                    }
                }
            }
            else
            {
                for (int i = iStartIndex; i < m_iPointsArrayUsedSize; i++)
                {
                    if (m_pointsWithErrors[i].X > xRangeMax)
                    {
                        break;
                    }
                    double dPtV = m_pointsWithErrors[i].Y;
                    if (dPtV == dIgnoreValue)
                    {
                        continue;
                    }
                    if (dPtV > yMax0)
                    {
                        yMax0 = dPtV;
                    }
                    if (dPtV < yMin0)
                    {
                        yMin0 = dPtV;
                    }
                }
            }
            yMin = yMin0;
            yMax= yMax0;
            return true;
        }

        public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue,
            out double nearestPointYValue, out int nearestIndex)
        {
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;
            if (m_axisX == null || m_axisY == null)
            {
                return false;
            }
            if (m_Chart == null)
            {
                return false;
            }
            double dX;
            // Both pixel coordinates must convert to axis values. Otherwise no point is chosen.
            bool bRetX = m_axisX.CoordToValue(xCoordinate, out dX, false, true);
            double dY;
            bool bRetY = m_axisY.CoordToValue(yCoordinate, out dY, true);
            if (!bRetX || !bRetY)
            {
                return false;
            }
            return SolveNearestDataPointByValue(dX, dY, out nearestPointXValue, out nearestPointYValue, out nearestIndex);
        }

        public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue,
            out double nearestPointYValue, out int nearestIndex)
        {
            return FindNearestPointByValue(xValue, yValue, out nearestPointXValue, out nearestPointYValue,
                out nearestIndex, m_pointsType, m_points, m_pointsWithErrors);
        }

        /// <summary>
        /// Binary search over X, which assumes the points are sorted ascending. An exact match
        /// returns the Y range of all points that share that X. Otherwise the result is linearly
        /// interpolated between the two neighbours that bracket x.
        /// </summary>
        public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            LineSeriesValueSolveResult fuv = new LineSeriesValueSolveResult();
            if (m_iPointsArrayUsedSize < 1 || double.IsNaN(x))
            {
                fuv.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return fuv;
            }
            fuv.SolveStatus = LineSeriesSolveStatus.OK;
            //
            int iLower = 0;
            int iUpper = m_iPointsArrayUsedSize - 1;
            double xVal = 0;
            int iCurrentIndex;
            lock (m_lockAxisTransformValues)
            {
                while (true)
                {
                    // The midpoint index of the current search bracket. When iLower and iUpper are
                    // adjacent, this equals iLower, and the bracket can shrink no further.
                    iCurrentIndex = (iLower + iUpper) / 2;
                    if (m_pointsType == PointsType.ErrorPoints)
                    {
                        xVal = m_pointsWithErrors[iCurrentIndex].X;
                    }
                    else
                    {
                        xVal = m_points[iCurrentIndex].X;
                    }
                    if (xVal == x)
                    {
                        fuv.NearestX = xVal;
                        fuv.NearestDataPointIndex = iCurrentIndex;
                        AddOneOrMoreYCoordsUntilXValueChanges(iCurrentIndex, ref fuv);
                        return fuv;
                    }
                    else if (iCurrentIndex == iLower)
                    {
                        double dLowerX = 0;
                        double dLowerY = 0;
                        double dHigherX = 0;
                        double dHigherY = 0;
                        // With two candidates left, the code checks the upper point for an exact
                        // hit, then moves to whichever neighbour is closer to x.
                        if (iLower + 1 == iUpper)
                        {
                            double xValHigher = 0;
                            double xValLower = 0;
                            if (m_pointsType == PointsType.ErrorPoints)
                            {
                                xValHigher = m_pointsWithErrors[iUpper].X;
                                xValLower = m_pointsWithErrors[iCurrentIndex].X;
                            }
                            else
                            {
                                xValHigher = m_points[iUpper].X;
                                xValLower = m_points[iCurrentIndex].X;
                            }
                            if (xValHigher == x)
                            {
                                fuv.NearestX = x;
                                fuv.NearestDataPointIndex = iUpper;
                                if (m_pointsType == PointsType.ErrorPoints)
                                {
                                    fuv.YMin = fuv.YMax = m_pointsWithErrors[iUpper].Y;
                                }
                                else
                                {
                                    fuv.YMin = fuv.YMax = m_points[iUpper].Y;
                                }
                                return fuv;
                            }
                            else
                            {
                                if (Math.Abs(xValHigher - x) < Math.Abs(xValLower - x))
                                {
                                    iCurrentIndex = iUpper;
                                }
                            }
                        }
                        // Past the first or last point there is nothing to interpolate with. The
                        // error-points branch returns that end point. The plain-points branch
                        // reports NoPointsFound with a NaN X.
                        int iMax = m_iPointsArrayUsedSize - 1;
                        if (m_pointsType == PointsType.ErrorPoints)
                        {
                            if (m_pointsWithErrors[iCurrentIndex].X < x)
                            {
                                dLowerX = m_pointsWithErrors[iCurrentIndex].X;
                                dLowerY = m_pointsWithErrors[iCurrentIndex].Y;
                                if (iCurrentIndex < iMax)
                                {
                                    dHigherX = m_pointsWithErrors[iCurrentIndex + 1].X;
                                    dHigherY = m_pointsWithErrors[iCurrentIndex + 1].Y;
                                    fuv = InterpolateValue(x, fuv, dLowerX, dLowerY, dHigherX, dHigherY);
                                    // The interpolated Y stays in the result, and the nearest
                                    // index names whichever bracketing point is closer in X. On a
                                    // tie, the upper point is chosen.
                                    if (Math.Abs(dLowerX - x) < Math.Abs(dHigherX - x))
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex;
                                    }
                                    else
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex + 1;
                                    }
                                    return fuv;
                                }
                                else
                                {
                                    fuv.NearestX = m_pointsWithErrors[iMax].X;
                                    fuv.YMin = fuv.YMax = m_pointsWithErrors[iMax].Y;
                                    fuv.NearestDataPointIndex = iMax;
                                    return fuv;
                                }
                            }
                            else
                            {
                                if (0 < iCurrentIndex)
                                {
                                    dLowerX = m_pointsWithErrors[iCurrentIndex - 1].X;
                                    dLowerY = m_pointsWithErrors[iCurrentIndex - 1].Y;
                                    dHigherX = m_pointsWithErrors[iCurrentIndex].X;
                                    dHigherY = m_pointsWithErrors[iCurrentIndex].Y;
                                    fuv = InterpolateValue(x, fuv, dLowerX, dLowerY, dHigherX, dHigherY);
                                    if (Math.Abs(dLowerX - x) < Math.Abs(dHigherX - x))
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex - 1;
                                    }
                                    else
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex;
                                    }
                                    return fuv;
                                }
                                else
                                {
                                    fuv.NearestX = m_pointsWithErrors[0].X;
                                    fuv.YMin = fuv.YMax = m_pointsWithErrors[0].Y;
                                    fuv.NearestDataPointIndex = 0;
                                    return fuv;
                                }
                            }
                        }
                        else
                        {
                            double dCurrX = m_points[iCurrentIndex].X;
                            double dCurrY = m_points[iCurrentIndex].Y;
                            if (dCurrX < x)
                            {
                                dLowerX = dCurrX;
                                dLowerY = dCurrY;
                                if (iCurrentIndex < iMax)
                                {
                                    dHigherX = m_points[iCurrentIndex + 1].X;
                                    dHigherY = m_points[iCurrentIndex + 1].Y;
                                    fuv = InterpolateValue(x, fuv, dLowerX, dLowerY, dHigherX, dHigherY);
                                    if (Math.Abs(dLowerX - x) < Math.Abs(dHigherX - x))
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex;
                                    }
                                    else
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex + 1;
                                    }
                                    return fuv;
                                }
                                else
                                {
                                    fuv.NearestX = double.NaN;
                                    fuv.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                                    return fuv;
                                }
                            }
                            else
                            {
                                if (iCurrentIndex > 0)
                                {
                                    dLowerX = m_points[iCurrentIndex - 1].X;
                                    dLowerY = m_points[iCurrentIndex - 1].Y;
                                    dHigherX = m_points[iCurrentIndex].X;
                                    dHigherY = m_points[iCurrentIndex].Y;
                                    fuv = InterpolateValue(x, fuv, dLowerX, dLowerY, dHigherX, dHigherY);
                                    if (Math.Abs(dLowerX - x) < Math.Abs(dHigherX - x))
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex - 1;
                                    }
                                    else
                                    {
                                        fuv.NearestDataPointIndex = iCurrentIndex;
                                    }
                                    return fuv;
                                }
                                else
                                {
                                    fuv.NearestX = double.NaN;
                                    fuv.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                                    return fuv;
                                }
                            }
                        }
                    }
                    else
                    {
                        // When xVal equals x, the match is handled above. Only the strict
                        // comparisons move the bounds here, so a NaN X in the data would leave
                        // both bounds unchanged.
                        if (xVal < x)
                        {
                            iLower = iCurrentIndex;
                        }
                        else if (x < xVal)
                        {
                            iUpper = iCurrentIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear interpolation along the segment from (dLowerX, dLowerY) to (dHigherX, dHigherY).
        /// For example, the points (0,10) and (4,30) at x = 1 give 10 + 1/4 * 20 = 15. When the two
        /// X values are equal, the midpoint Y is used instead, to avoid dividing by zero.
        /// </summary>
        private static LineSeriesValueSolveResult InterpolateValue(double x, LineSeriesValueSolveResult fuv,
            double dLowerX, double dLowerY, double dHigherX, double dHigherY)
        {
            double xdiff = dHigherX - dLowerX;
            double ydiff = dHigherY - dLowerY;
            fuv.NearestX = x;
            if (xdiff != 0)
            {
                fuv.YMin = fuv.YMax = dLowerY + ((x - dLowerX) / xdiff) * ydiff;
            }
            else
            {
                fuv.YMin = fuv.YMax = dLowerY + ydiff / 2;
            }
            return fuv;
        }
        /// <summary>
        /// Collects the Y range over every point with the same X as iIndex. The search goes
        /// backward and then forward, because the binary search may land in the middle of a run of
        /// duplicate X values. For example, the points (5,1), (5,7) and (5,3) give YMin = 1 and
        /// YMax = 7.
        /// </summary>
        private void AddOneOrMoreYCoordsUntilXValueChanges(int iIndex, ref LineSeriesValueSolveResult fuv)
        {
            if (m_pointsType == PointsType.ErrorPoints)
            {
                double dXVal = m_pointsWithErrors[iIndex].X;
                fuv.YMax = double.MinValue;
                fuv.YMin = double.MaxValue;
                int i;
                for (i = iIndex; 0 <= i && m_pointsWithErrors[i].X == dXVal; i--)
                {
                    if (fuv.YMax < m_pointsWithErrors[i].Y)
                    {
                        fuv.YMax = m_pointsWithErrors[i].Y;
                    }
                    if (m_pointsWithErrors[i].Y < fuv.YMin)
                    {
                        fuv.YMin = m_pointsWithErrors[i].Y;
                    }
                }
                for (i = iIndex + 1; i < m_iPointsArrayUsedSize && m_pointsWithErrors[i].X == dXVal; i++)
                {
                    if (fuv.YMax < m_pointsWithErrors[i].Y)
                    {
                        fuv.YMax = m_pointsWithErrors[i].Y;
                    }
                    if (m_pointsWithErrors[i].Y < fuv.YMin)
                    {
                        fuv.YMin = m_pointsWithErrors[i].Y;
                    }
                }
            }
            else
            {
                double dXVal = m_points[iIndex].X;
                fuv.YMax = double.MinValue;
                fuv.YMin = double.MaxValue;
                for (int i = iIndex; 0 <= i && m_points[i].X == dXVal; i--)
                {
                    if (fuv.YMax < m_points[i].Y)
                    {
                        fuv.YMax = m_points[i].Y;
                    }
                    if (m_points[i].Y < fuv.YMin)
                    {
                        fuv.YMin = m_points[i].Y;
                    }
                }
                for (int i = iIndex + 1; i < m_iPointsArrayUsedSize && m_points[i].X == dXVal; i++)
                {
                    if (fuv.YMax < m_points[i].Y)
                    {
                        fuv.YMax = m_points[i].Y;
                    }
                    if (m_points[i].Y < fuv.YMin)
                    {
                        fuv.YMin = m_points[i].Y;
                    }
                }
            }
        }
        #endregion

        #region Serialization
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The draw state is not serialized, so it is restored to its "nothing drawn yet"
            // values, and regression is recomputed on the next draw.
            m_iShowFromPointIndex = -1;
            m_dDrawFromXMinSecondIndex = double.MinValue;
            m_aXMarkerPenGeometries = new List<RenderPrimitive>();
            m_aXMarkerFillGeometries = new List<RenderPrimitive>();
            m_aXMarkerPenGeometriesSecondIndex = new List<RenderPrimitive>();
            m_aXMarkerFillGeometriesSecondIndex = new List<RenderPrimitive>();
            m_bRegressionDataMustBeCalculated = true;
        }
        #endregion

        #region Data retrieval
        /// <summary>
        /// Loads data points from a comma-separated-values (.csv) file. 
        /// </summary>
        /// <param name="file">File to be loaded.</param>
        /// <param name="separator">Used separator</param>
        /// <returns>True if the loading was succesful</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (!System.IO.File.Exists(file))
            {
                return false;
            }
            char cSep1;
            char cSep2;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cSep1, out cSep2);
            List<SeriesPoint> aPtList = new List<SeriesPoint>();
            List<SeriesErrorPoint> aPtList2 = new List<SeriesErrorPoint>();
            ChartTools.CsvLineReader updateValuesWithRow = null;
            if (m_pointsType == PointsType.Points)
            {
                updateValuesWithRow = (s) =>
                {
                    string[] a = s.Split(new char[] { cSep1 });
                    // A row must have exactly two fields in points mode and three or six in
                    // error-points mode. Any other row is rejected.
                    if (a.Length != 2)
                    {
                        return false;
                    }
                    SeriesPoint pt = new SeriesPoint();
                    pt.X = SafeParse(a[0]);
                    pt.Y = SafeParse(a[1]);
                    aPtList.Add(pt);
                    return true;
                };
            }
            else if (m_pointsType == PointsType.ErrorPoints)
            {
                updateValuesWithRow = (s) =>
                {
                    string[] a = s.Split(new char[] { cSep1 });
                    if (a.Length != 3 && a.Length != 6)
                    {
                        return false;
                    }
                    SeriesErrorPoint pt = new SeriesErrorPoint();
                    pt.X = SafeParse(a[0]);
                    pt.Y = SafeParse(a[1]);
                    if (a.Length == 6)
                    {
                        pt.ErrorXMinus = SafeParse(a[2]);
                        pt.ErrorXPlus = SafeParse(a[3]);
                        pt.ErrorYMinus = SafeParse(a[4]);
                        pt.ErrorYPlus = SafeParse(a[5]);
                    }
                    aPtList2.Add(pt);
                    return true;
                };
            }
            if (ChartTools.ReadCsvFile(file, separator, updateValuesWithRow).Item1)
            {
                if (m_pointsType == PointsType.Points)
                {
                    // The loaded points replace the series through the property setter, which
                    // resets the counts and statistics.
                    Points = aPtList.ToArray();
                }
                else if (m_pointsType == PointsType.ErrorPoints)
                {
                    PointsWithErrors = aPtList2.ToArray();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Save comma-separated-value (.csv) file.
        /// </summary>
        /// <param name="file">File to save to.</param>
        /// <param name="separator">Used separator.</param>
        /// <returns>True if save was succesful.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool bRet = false;
            ChartTools.DeleteFile(file);
            // File.CreateText overwrites an existing file. Only the used prefix of the active
            // array is written, after a header row.
            using (StreamWriter fu_cWriter = File.CreateText(file))
            {
                if (m_pointsType == PointsType.Points)
                {
                    char cSep1;
                    char cSep2;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cSep1, out cSep2);
                    if (m_points != null)
                    {
                        fu_cWriter.WriteLine("X" + cSep1.ToString() + "Y");
                        for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                        {
                            string str = string.Format("{0}" + cSep1.ToString() + "{1}",
                                ChartTools.DoubleValueToLineCSV(m_points[i].X, cSep2),
                                ChartTools.DoubleValueToLineCSV(m_points[i].Y, cSep2)
                                );
                            fu_cWriter.WriteLine(str);
                        }
                    }
                }
                else if (m_pointsWithErrors != null && m_pointsType == PointsType.ErrorPoints)
                {
                    SeriesErrorPoint fu_pterr;
                    char cSep1;
                    char cSep2;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cSep1, out cSep2);
                    fu_cWriter.WriteLine("X" + cSep1.ToString()
                        + "Y" + cSep1.ToString()
                        + "X error minus" + cSep1.ToString()
                        + "X error plus" + cSep1.ToString()
                        + "Y error minus" + cSep1.ToString()
                        + "Y error plus");
                    for (int i = 0; i < m_iPointsArrayUsedSize; i++)
                    {
                        fu_pterr = m_pointsWithErrors[i];
                        string str = string.Format("{0}" + cSep1.ToString() 
                            + "{1}" + cSep1.ToString() 
                            + "{2}" + cSep1.ToString() + "{3}" + cSep1.ToString() + "{4}" + cSep1.ToString() + "{5}",
                            ChartTools.DoubleValueToLineCSV(fu_pterr.X, cSep2),
                            ChartTools.DoubleValueToLineCSV(fu_pterr.Y, cSep2),
                            ChartTools.DoubleValueToLineCSV(fu_pterr.ErrorXMinus, cSep2),
                            ChartTools.DoubleValueToLineCSV(fu_pterr.ErrorXPlus, cSep2),
                            ChartTools.DoubleValueToLineCSV(fu_pterr.ErrorYMinus, cSep2),
                            ChartTools.DoubleValueToLineCSV(fu_pterr.ErrorYPlus, cSep2)
                            );
                        fu_cWriter.WriteLine(str);
                    }
                }
                bRet = true;
            }
            return bRet;
        }

        double IDataReader.ycjiy(int index)
        {
            if (m_pointsType == PointsType.Points)
            {
                // The index here is checked against the array length, not the used count. An index
                // in the slack returns the default point values, not NaN.
                if (m_points == null || index < 0 || index >= m_points.Length)
                {
                    return double.NaN;
                }
                return m_points[index].X;
            }
            if (m_pointsWithErrors == null || index < 0 || index >= m_pointsWithErrors.Length)
            {
                return double.NaN;
            }
            return m_pointsWithErrors[index].X;
        }
        double IDataReader.ycjiz(int index)
        {
            if (m_pointsType == PointsType.Points)
            {
                if (m_points == null || index < 0 || index >= m_points.Length)
                {
                    return double.NaN;
                }
                return m_points[index].Y;
            }
            if (m_pointsWithErrors == null || index < 0 || index >= m_pointsWithErrors.Length)
            {
                return double.NaN;
            }
            return m_pointsWithErrors[index].Y;
        }
        internal override PointDouble2D GetPoint(int index)
        {
            bool bBreakingEnabled = m_dataBreaking != null && m_dataBreaking.m_bEnabled;
            // With data breaking on, a point that is a break value is returned as NaN, NaN. A NaN
            // in either coordinate counts as a break in break-in-values mode. Otherwise a match
            // with the break value counts as a break.
            if (m_pointsType == PointsType.Points && m_points != null && 0 <= index && index < m_iPointsArrayUsedSize)
            {
                if (bBreakingEnabled)
                {
                    if (m_dataBreaking.m_bNaNValue)
                    {
                        if (double.IsNaN(m_points[index].X) || double.IsNaN(m_points[index].Y))
                        {
                            return new PointDouble2D(double.NaN, double.NaN);
                        }
                    }
                    else if (m_points[index].X == m_dataBreaking.m_dValue || m_points[index].Y == m_dataBreaking.m_dValue)
                    {
                        return new PointDouble2D(double.NaN, double.NaN);
                    }
                }
                return new PointDouble2D(m_points[index].X, m_points[index].Y);
            }
            if (m_pointsType == PointsType.ErrorPoints && m_pointsWithErrors != null && 0 <= index && index < m_iPointsArrayUsedSize)
            {
                if (bBreakingEnabled)
                {
                    if (m_dataBreaking.m_bNaNValue)
                    {
                        if (double.IsNaN(m_pointsWithErrors[index].X) || double.IsNaN(m_pointsWithErrors[index].Y))
                        {
                            return new PointDouble2D(double.NaN, double.NaN);
                        }
                    }
                    else if (m_pointsWithErrors[index].X == m_dataBreaking.m_dValue || m_pointsWithErrors[index].Y == m_dataBreaking.m_dValue)
                    {
                        return new PointDouble2D(double.NaN, double.NaN);
                    }
                }
                return new PointDouble2D(m_pointsWithErrors[index].X, m_pointsWithErrors[index].Y);
            }
            return base.GetPoint(index);
        }
        #endregion

        #region Regression
        // OnPointsChanged: called when points are set, added or dropped: changed points make the regression coefficients be calculated again
        // when next read.
        internal void OnPointsChanged()
        {
            m_bRegressionDataMustBeCalculated = true;
        }
        internal void CreateRegressionCoefficients()
        {
            double[] dTPoints;
            double[] dTVoltage;
            int iLen;
            if (m_pointsType == PointsType.Points)
            {
                SeriesPoint[] aPts = m_points;
                iLen = m_iPointsArrayUsedSize;
                dTPoints = new double[iLen];
                dTVoltage = new double[iLen];
                for (int i = 0; i < iLen; i++)
                {
                    dTPoints[i] = aPts[i].X;
                    dTVoltage[i] = aPts[i].Y;
                }
            }
            else
            {
                iLen = m_iPointsArrayUsedSize;
                dTPoints = new double[iLen];
                dTVoltage = new double[iLen];
                for (int i = 0; i < iLen; i++)
                {
                    dTPoints[i] = m_pointsWithErrors[i].X;
                    dTVoltage[i] = m_pointsWithErrors[i].Y;
                }
            }
            if (m_regressionFitting == Regression.LineFit)
            {
                m_oCurveFitting = new CurveFitting(dTPoints, dTVoltage, 1);
                m_aFactors = m_oCurveFitting.m_aFactors;
            }
            else if (m_regressionFitting == Regression.PolynomialFit)
            {
                // An order of -1 (the coerced lower bound) means the order equals the number of
                // points minus one. That is the highest order the points can fully determine.
                int iOrder = m_iRegressionPolyOrder;
                //
                if (m_iRegressionPolyOrder == -1)
                {
                    iOrder = iLen - 1;
                }
                m_oCurveFitting = new CurveFitting(dTPoints, dTVoltage, iOrder);
                m_aFactors = m_oCurveFitting.m_aFactors;
            }
            // Cleared only after the factors are rebuilt. Every change to points, fitting or order
            // sets it again.
            m_bRegressionDataMustBeCalculated = false;
        }
        /// <summary>
        /// Returns null when fitting is off. Otherwise it returns the last computed factors, which
        /// may be null if no fit has run yet.
        /// </summary>
        public double[] GetRegressionFactors()
        {
            if (m_regressionFitting == Regression.None)
            {
                return null;
            }
            return m_aFactors;
        }
        #endregion

        #region Render
        private static void UpdateXMarkerCoords(ref double dX, out float fX, ref double dY, ref double dPrevX, ref double dPrevY,
            out int iIndex, out bool bUpdated)
        {
            // Each marker is nudged back toward the previous point by 1% of the step between them.
            // For example, going from X = 10 to X = 20 gives X = 20 - 0.1 = 19.9.
            double dHAlignmentfix = 0.01;
            double dXCordsubtractFromLast = (dX - dPrevX) * dHAlignmentfix;
            double dYCordsubtractFromLast = (dY - dPrevY) * dHAlignmentfix;
            dPrevX = dX;
            dPrevY = dY;
            dX -= dXCordsubtractFromLast;
            dY -= dYCordsubtractFromLast;
            fX = (float)dX;
            iIndex = -1;
            bUpdated = true;
        }

        /// <summary>
        /// Groups consecutive points that fall in the same pixel column into one status entry. The
        /// entry tracks the min and max pixel Y and the last pixel Y. Returns false once the status
        /// capacity is exhausted.
        /// </summary>
        private static unsafe bool UpdatePixelColumnStatus(int iFirstIndex, int iCapacity, float fPixelX, double dPixelY,
            double dValue, ref double dMin, ref double dMax, int iIndex, ref int iStatusIndex,
            ref PixelColumn* pStatus, PixelColumn* pStatuses)
        {
            // The first point always opens a new status entry. After that, a new entry opens only
            // when the pixel X changes, so each entry covers a single column.
            if (iIndex == iFirstIndex)
            {
                if (iStatusIndex >= iCapacity)
                {
                    return false;
                }
                pStatus = &pStatuses[iStatusIndex];
                pStatus->X = fPixelX;
                pStatus->YFirst = (float)dPixelY;
                pStatus->FirstDataIndex = iIndex;
            }
            else if (fPixelX != pStatus->X)
            {
                iStatusIndex++;
                if (iStatusIndex >= iCapacity)
                {
                    return false;
                }
                pStatus = &pStatuses[iStatusIndex];
                pStatus->X = fPixelX;
                pStatus->YFirst = (float)dPixelY;
                pStatus->FirstDataIndex = iIndex;
            }
            pStatus->PointCount++;
            pStatus->YLast = (float)dPixelY;
            if (dPixelY < pStatus->YTop)
            {
                pStatus->YTop = (float)dPixelY;
            }
            if (dPixelY > pStatus->YBottom)
            {
                pStatus->YBottom = (float)dPixelY;
            }
            if (dValue < dMin)
            {
                dMin = dValue;
            }
            if (dValue > dMax)
            {
                dMax = dValue;
            }
            return true;
        }

        /// <summary>
        /// The line's coordinates (the chart's uqrxm). Only the freeform series overrides this; the line runs
        /// through the points, so it is GetRenderData's conversion on the line's progress (nauci, nauiy, naucq) in place
        /// of the points' (nauii, nauif, nauiz), as one segment.
        /// </summary>
        internal override List<ElvaRo.RenderingDefinitions.PointFloat[]> CreateContinuousSeriesRenderData(double beginView, double endView, int totalWidth, int marginLeft,
            int marginRight, int callId, double drawFromX, int pointsBefore, double xOffset, out int[] pointIndices, bool storeIndices,
            out List<int[]> lineIndices, out List<int[]> pointsIndices, bool fillIndices = true)
        {
            pointIndices = new int[0];
            lineIndices = null;
            pointsIndices = null;
            int pointsIndex = nauii;
            double pointsX = nauif;
            float pointsCoord = nauiz;
            nauii = nauci;
            nauif = nauiy;
            nauiz = naucq;
            int[] pointColors;
            ElvaRo.RenderingDefinitions.PointFloat[] line = GetRenderData(beginView, endView, totalWidth, marginLeft, marginRight, callId, drawFromX, pointsBefore, xOffset, out pointColors);
            nauci = nauii;
            nauiy = nauif;
            naucq = nauiz;
            nauii = pointsIndex;
            nauif = pointsX;
            nauiz = pointsCoord;
            return line == null ? null : new List<ElvaRo.RenderingDefinitions.PointFloat[]> { line };
        }

        /// <summary>
        /// Converts the visible points to pixel coordinates. The scan resumes from the last
        /// processed index when one exists, and stops at the first point past the view end, which
        /// it records so the next call can continue from there. callId 1 uses the second index set.
        /// Only callId 0 uses scale-break segments.
        /// </summary>
        internal override ElvaRo.RenderingDefinitions.PointFloat[] GetRenderData(double beginView, double endView, int totalWidth, int marginLeft,
            int marginRight, int callId, double drawFromX, int pointsBefore, double xOffset, out int[] pointColors)
        {
            pointColors = new int[0];
            if (m_axisY == null || m_axisX == null || m_Chart == null)
            {
                return null;
            }
            if (m_iPointsArrayUsedSize < 1)
            {
                return null;
            }
            float fPoY, fPoHe;
            m_axisY.GetGraphSegmentTopAndHeight(out fPoY, out fPoHe);
            double dXConversion = 1.0;
            double dYConversion = 1.0;
            bool bAxisXReversed = m_axisX.m_bReversed;
            bool bAxisYReversed = m_axisY.m_bReversed;
            double dChartXPos_Min = marginLeft;
            double dChartXPos_Max = totalWidth - marginRight;
            if (bAxisXReversed)
            {
                // On a reversed X axis, the right edge moves in one pixel so that the first value
                // maps onto the last drawable pixel.
                dChartXPos_Max--;
            }
            double dChartWidth = totalWidth - dChartXPos_Min - marginRight;
            double dYMin = m_axisY.m_dMinimum;
            double dYMax = m_axisY.m_dMaximum;
            bool bXLogScale = m_axisX.m_scaleType == ScaleType.Logarithmic;
            bool bYLogScale = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bScaleBreaksActive = false;
            double dXMinLog = m_axisX.GetLogValue(beginView);
            double dXMaxLog = m_axisX.GetLogValue(endView);
            // The pixel span of the Y segment, minus one, so the axis maximum maps onto the top
            // pixel row.
            double dYPixelRange = fPoHe - 1.0;
            if (endView - beginView != 0)
            {
                // Pixels per X unit, across the drawable width minus one. For example, a width of
                // 801 with no margins over the range 0..100 gives 800 / 100 = 8 pixels per unit.
                dXConversion = (totalWidth - 1 - marginLeft - marginRight) / (endView - beginView);
            }
            if (dYMax - dYMin != 0)
            {
                dYConversion = dYPixelRange / (dYMax - dYMin);
            }
            if (callId == 0 && m_axisX.m_activeSegment != null && m_axisX.navbq != null)
            {
                bScaleBreaksActive = true;
                dChartXPos_Min = m_axisX.m_activeSegment.oqoit.Left;
                dChartXPos_Max = m_axisX.m_activeSegment.oqoit.Right;
                dXConversion = m_axisX.navbq.vumtb.wpasf;
                dChartWidth = m_axisX.m_activeSegment.oqoit.Width;
                beginView = m_axisX.m_activeSegment.oqoio;
                endView = m_axisX.m_activeSegment.oqoip;
            }
            int iStartIndex = -1;
            RenderingDefinitions.PointFloat[] aPtFu = null;
            bool bColored = m_eColoringSource != PointColoringTarget.Off;
            lock (m_lockAxisTransformValues)
            {
                double dLastX;
                if (m_pointsType == PointsType.Points)
                {
                    dLastX = m_points[m_iPointsArrayUsedSize - 1].X;
                }
                else
                {
                    dLastX = m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X;
                }
                double dSeekFrom = beginView;
                if (drawFromX > dSeekFrom)
                {
                    dSeekFrom = drawFromX;
                }
                if (dLastX < dSeekFrom)
                {
                    return null;
                }
                // -1 means no progress is stored, so the start is found by searching from the last
                // processed X and the saved range start. Otherwise drawing continues right after
                // the last processed point.
                if (m_iLastProcessedPointIndex == -1)
                {
                    if (m_dLastProcessedX > dSeekFrom)
                    {
                        dSeekFrom = m_dLastProcessedX;
                    }
                    int iSeekStart = m_iVisibleRangeStartIndex;
                    if (callId == 1)
                    {
                        iSeekStart = m_iVisibleRangeStartIndexSecond;
                    }
                    iStartIndex = SeekVisibleRangeStartPointIndex(dSeekFrom, iSeekStart);
                }
                else
                {
                    iStartIndex = m_iLastProcessedPointIndex + 1;
                }
                // When the axis asks for a reseek, the stored progress is discarded and the search
                // starts again from the view begin. It starts one point earlier so that a point
                // landing exactly on the boundary is kept.
                if (m_axisX.IsBrokenScale(callId))
                {
                    iStartIndex = SeekVisibleRangeStartPointIndex(beginView, 0 < iStartIndex ? iStartIndex - 1 : 0);
                }
                if (!bScaleBreaksActive || !m_bContinuousOverScaleBreak)
                {
                    // A number of points before the start (pointsBefore) are included so that the
                    // line enters the view from its left edge. The start index is clamped so that
                    // it never goes below 0.
                    iStartIndex -= Math.Min(iStartIndex, pointsBefore);
                }
                if (iStartIndex < 0)
                {
                    return null;
                }
                if (callId == 1)
                {
                    m_iVisibleRangeStartIndexSecond = iStartIndex;
                }
                else
                {
                    m_iVisibleRangeStartIndex = iStartIndex;
                }
                m_stat.PointCount = m_iPointsArrayUsedSize;
                if (iStartIndex <= m_iPointsArrayUsedSize - 1)
                {
                    if (m_pointsType == PointsType.Points)
                    {
                        m_stat.VisibleXMin = m_points[iStartIndex].X;
                    }
                    else
                    {
                        m_stat.VisibleXMin = m_pointsWithErrors[iStartIndex].X;
                    }
                }
                // The buffer holds one slot per point from the start index to the end, plus one
                // spare slot. When the continuous line over scale breaks is on, it also holds two
                // slots per break for the bridging points. For example, 100 used points from index
                // 40 with 2 breaks gives 100 - 40 + 1 + 4 = 65 slots. The buffer is trimmed to the
                // real count after the loop.
                int iArrayLen = m_iPointsArrayUsedSize - iStartIndex + 1;
                if (bScaleBreaksActive && m_bContinuousOverScaleBreak && m_axisX.m_listScaleBreaks != null && 0 < m_axisX.m_listScaleBreaks.Count)
                {
                    iArrayLen += m_axisX.m_listScaleBreaks.Count * 2;
                }
                aPtFu = new RenderingDefinitions.PointFloat[iArrayLen];
                pointColors = new int[iArrayLen];
                List<PixelColumn> aStatuses = new List<PixelColumn>();
                int iCount = 0;
                double dVisibleYMin = double.MaxValue;
                double dVisibleYMax = double.MinValue;
                // The visible Y range is seeded through this helper before any points are scanned.
                UpdateStatisticsFromReader(this, ref dVisibleYMin, ref dVisibleYMax, m_iPointsArrayUsedSize - 1);
                double dY = 0;
                double dX = 0;
                int iVisibleCount = 0;
                bool bStoppedAtViewEnd = false;
                float fOffset = (float)xOffset;
                double dPrevX = 0;
                float fLastXCoord = 0;
                // A bridging point saved by the previous segment's pass is emitted first, and this
                // pass continues from the index that was saved with it.
                if (0 <= m_iPendingStartIndex)
                {
                    iStartIndex = m_iPendingStartIndex;
                    m_iPendingStartIndex = -1;
                    aPtFu[0] = m_pendingFirstPoint;
                    pointColors[0] = m_iPendingFirstPointColor;
                    iCount = 1;
                }
                bool bDataBreakEnabled = IsDataBreakingEnabled();
                double dBreakValue = m_dataBreaking.m_dValue;
                for (int i = iStartIndex; i < m_iPointsArrayUsedSize; i++)
                {
                    int iColor = 0;
                    if (m_pointsType == PointsType.Points)
                    {
                        dY = m_points[i].Y;
                        dX = m_points[i].X;
                        // With per-point coloring on, each point's packed color is read through
                        // IColorPointInt. With it off, every color stays 0.
                        if (bColored) iColor = ((IColorPointInt)m_points[i]).ColorInt;
                        if (i > 0)
                        {
                            dPrevX = m_points[i - 1].X;
                        }
                    }
                    else
                    {
                        dY = m_pointsWithErrors[i].Y;
                        dX = m_pointsWithErrors[i].X;
                        if (bColored) iColor = ((IColorPointInt)m_pointsWithErrors[i]).ColorInt;
                        if (i > 0)
                        {
                            dPrevX = m_pointsWithErrors[i - 1].X;
                        }
                    }
                    // Break points are skipped. They are not counted as visible and produce no
                    // pixel, which leaves a gap in the line.
                    if (bDataBreakEnabled)
                    {
                        if (m_dataBreaking.m_bNaNValue)
                        {
                            if (ChartTools.IsNaN(dX) || ChartTools.IsNaN(dY))
                            {
                                continue;
                            }
                        }
                        else if (dX == dBreakValue || dY == dBreakValue)
                        {
                            continue;
                        }
                    }
                    iVisibleCount++;
                    if (i > 0)
                    {
                        bool bSegmentChanged = false;
                        // Once a point passes the current segment's end, the first point of the
                        // next scale-break segment is projected with that segment's geometry. The
                        // saved view values are restored afterwards, and the projected point is
                        // kept as pending for the next pass.
                        if (m_bContinuousOverScaleBreak && endView < dX)
                        {
                            int iNextSegment = m_axisX.navbn + 1;
                            if (m_axisX.navbq != null && iNextSegment < m_axisX.navbq.vumsz.Count)
                            {
                                Lcal nextSegment = m_axisX.navbq.vumsz[iNextSegment];
                                double dSavedBeginView = beginView;
                                double dSavedX = dX;
                                beginView = nextSegment.oqoio;
                                int iNextIndex = SeekVisibleRangeStartPointIndex(beginView, i);
                                if (i <= iNextIndex)
                                {
                                    double dSavedEndView = endView;
                                    double dSavedXPosMin = dChartXPos_Min;
                                    double dSavedXPosMax = dChartXPos_Max;
                                    double dSavedWidth = dChartWidth;
                                    endView = nextSegment.oqoip;
                                    dChartXPos_Min = nextSegment.oqoit.Left;
                                    dChartXPos_Max = nextSegment.oqoit.Right;
                                    dChartWidth = nextSegment.oqoit.Width;
                                    if (m_pointsType == PointsType.Points)
                                    {
                                        dX = m_points[iNextIndex].X;
                                        dY = m_points[iNextIndex].Y;
                                    }
                                    else
                                    {
                                        dX = m_pointsWithErrors[iNextIndex].X;
                                        dY = m_pointsWithErrors[iNextIndex].Y;
                                    }
                                    int iX = (int)Math.Floor(m_axisX.ValueToCoordConversion(beginView, beginView, endView, dX,
                                        dXConversion, dChartWidth, dChartXPos_Min, dChartXPos_Max));
                                    float fY = m_axisY.ValueToCoord(dY);
                                    aPtFu[iCount].X = iX;
                                    aPtFu[iCount].Y = fY;
                                    iCount++;
                                    if (endView == dX)
                                    {
                                        // When the point sits exactly on the segment end, the slot
                                        // after the written point is kept as pending.
                                        m_pendingFirstPoint = aPtFu[iCount];
                                        m_iPendingFirstPointColor = pointColors[iCount - 1];
                                    }
                                    else
                                    {
                                        m_pendingFirstPoint = aPtFu[iCount - 1];
                                        m_iPendingFirstPointColor = pointColors[iCount - 1];
                                    }
                                    if (dY < dVisibleYMin)
                                    {
                                        dVisibleYMin = dY;
                                    }
                                    if (dY > dVisibleYMax)
                                    {
                                        dVisibleYMax = dY;
                                    }
                                    m_iPendingStartIndex = iNextIndex;
                                    endView = dSavedEndView;
                                    dChartXPos_Min = dSavedXPosMin;
                                    dChartXPos_Max = dSavedXPosMax;
                                    dChartWidth = dSavedWidth;
                                }
                                beginView = dSavedBeginView;
                                dX = dSavedX;
                                m_stat.VisibleXMax = dX;
                                bSegmentChanged = true;
                            }
                        }
                        // The scan stops after the first point beyond the view end, so the line
                        // reaches the edge. That point's index and X are stored so the next call
                        // can resume from it.
                        if (dPrevX >= endView || bSegmentChanged)
                        {
                            m_stat.VisibleXMax = dPrevX;
                            if (m_pointsType == PointsType.Points)
                            {
                                m_dLastProcessedX = m_points[i - 1].X;
                            }
                            else
                            {
                                m_dLastProcessedX = m_pointsWithErrors[i - 1].X;
                            }
                            m_fLastProcessedXCoord = fLastXCoord;
                            m_iLastProcessedPointIndex = i - 1;
                            bStoppedAtViewEnd = true;
                            break;
                        }
                    }
                    float fXCoord;
                    if (bXLogScale)
                    {
                        if (bAxisXReversed)
                        {
                            fXCoord = (float)(dChartXPos_Max - (m_axisX.GetLogValue(dX) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog));
                        }
                        else
                        {
                            fXCoord = (float)(dChartXPos_Min + (m_axisX.GetLogValue(dX) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog));
                        }
                    }
                    else if (bAxisXReversed)
                    {
                        fXCoord = (float)(dChartXPos_Max - (dX - beginView) * dXConversion);
                    }
                    else
                    {
                        fXCoord = (float)(dChartXPos_Min + (dX - beginView) * dXConversion);
                    }
                    if (bYLogScale)
                    {
                        if (bAxisYReversed)
                        {
                            aPtFu[iCount].Y = (int)(fPoY + (float)((m_axisY.GetLogValue(dY) - m_axisY.m_dLogMinimum) * dYPixelRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)));
                        }
                        else
                        {
                            aPtFu[iCount].Y = (int)(fPoY + fPoHe - 1f -
                                (float)((m_axisY.GetLogValue(dY) - m_axisY.m_dLogMinimum) * dYPixelRange / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)));
                        }
                    }
                    else if (bAxisYReversed)
                    {
                        aPtFu[iCount].Y = (int)(fPoY - (float)((dY - dYMin) * -dYConversion));
                    }
                    else
                    {
                        aPtFu[iCount].Y = (int)(fPoY + fPoHe - 1f - (float)((dY - dYMin) * dYConversion));
                    }
                    float fPixelX = fXCoord + fOffset;
                    // Rounds half away from zero. Casting a negative value to int truncates toward
                    // zero, so -2.6 - 0.5 = -3.1 becomes -3, and 2.6 + 0.5 = 3.1 becomes 3.
                    if (fPixelX < 0f)
                    {
                        fPixelX = (int)(fPixelX - 0.5);
                    }
                    else
                    {
                        fPixelX = (int)(fPixelX + 0.5);
                    }
                    aPtFu[iCount].X = fPixelX;
                    pointColors[iCount] = iColor;
                    // With the line hidden, per-column pixel statuses are collected so the cursor
                    // can resolve data by pixel column without line geometry.
                    if (!m_bLineVisible)
                    {
                        int iLastStatus = aStatuses.Count - 1;
                        if (iLastStatus < 0 || aPtFu[iCount].X != aStatuses[iLastStatus].X)
                        {
                            PixelColumn newStatus = new PixelColumn()
                            {
                                YFirst = aPtFu[iCount].Y,
                                YLast = aPtFu[iCount].Y,
                                YTop = aPtFu[iCount].Y,
                                YBottom = aPtFu[iCount].Y,
                                X = aPtFu[iCount].X,
                                PointCount = 1,
                                FirstDataIndex = i,
                            };
                            aStatuses.Add(newStatus);
                        }
                        else
                        {
                            // PixelColumn is copied out of the list, changed, and written
                            // back. A change made only to the copy would otherwise be lost.
                            PixelColumn lastStatus = aStatuses[iLastStatus];
                            lastStatus.YLast = aPtFu[iCount].Y;
                            if (aPtFu[iCount].Y < lastStatus.YTop)
                            {
                                lastStatus.YTop = aPtFu[iCount].Y;
                            }
                            if (lastStatus.YBottom < aPtFu[iCount].Y)
                            {
                                lastStatus.YBottom = aPtFu[iCount].Y;
                            }
                            lastStatus.PointCount++;
                            aStatuses[iLastStatus] = lastStatus;
                        }
                    }
                    iCount++;
                    if (dY < dVisibleYMin)
                    {
                        dVisibleYMin = dY;
                    }
                    if (dY > dVisibleYMax)
                    {
                        dVisibleYMax = dY;
                    }
                    fLastXCoord = fXCoord;
                }
                // When the loop ran to the end, the next call resumes after the last point.
                if (m_iPointsArrayUsedSize > 0 && !bStoppedAtViewEnd)
                {
                    m_dLastProcessedX = dLastX;
                    m_iLastProcessedPointIndex = m_iPointsArrayUsedSize - 1;
                    m_fLastProcessedXCoord = fLastXCoord;
                }
                m_stat.VisibleYMax = dVisibleYMax;
                m_stat.VisibleYMin = dVisibleYMin;
                m_stat.VisiblePointCount = iVisibleCount;
                System.Array.Resize(ref pointColors, iCount);
                System.Array.Resize(ref aPtFu, iCount);
                if (!m_bLineVisible)
                {
                    PixelColumn[] aStatusArray = aStatuses.ToArray();
                    // The status set is shared with the cursor resolver, so it is added under that
                    // resolver's lock.
                    lock (m_lockCursorResolverData)
                    {
                        ColumnGroup<PixelColumn> statusSet = new ColumnGroup<PixelColumn>();
                        statusSet.Items = aStatusArray;
                        statusSet.Left = (float)dChartXPos_Min;
                        statusSet.Right = (float)dChartXPos_Max;
                        if (callId == 1)
                        {
                            m_listSweepColumnGroups.Add(statusSet);
                        }
                        else
                        {
                            m_listColumnGroups.Add(statusSet);
                        }
                    }
                }
            }
            return aPtFu;
        }

        /// <summary>
        /// Produces error-bar draw data. The positions are in pixels, and the error sizes are pixel
        /// lengths measured from the point. Resumption uses a separate set of indices from
        /// GetDrawData: m_iShowFromPointIndex and m_dDrawFromMinValue.
        /// </summary>
        internal virtual SeriesErrorPoint[] GetErrorDrawData(double beginView, double endView, int totalWidth, int marginLeft,
            int marginRight, int callId, double drawFromX, int pointsBefore)
        {
            if (m_axisY == null || m_axisX == null || m_Chart == null)
            {
                return null;
            }
            if (m_iPointsArrayUsedSize < 1)
            {
                return null;
            }
            float fPoY, fPoHe;
            m_axisY.GetGraphSegmentTopAndHeight(out fPoY, out fPoHe);
            double dXConversion = 1.0;
            double dYConversion = 1.0;
            bool bAxisXReversed = m_axisX.m_bReversed;
            bool bAxisYReversed = m_axisY.m_bReversed;
            double dChartXPos_Max = totalWidth - marginRight;
            double dChartXPos_Min = marginLeft;
            double dChartWidth = totalWidth - dChartXPos_Min - marginRight;
            double dYMin = m_axisY.m_dMinimum;
            double dYMax = m_axisY.m_dMaximum;
            bool bYLogScale = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bXLogScale = m_axisX.m_scaleType == ScaleType.Logarithmic;
            double dXMinLog = m_axisX.GetLogValue(beginView);
            double dXMaxLog = m_axisX.GetLogValue(endView);
            if (endView - beginView != 0)
            {
                dXConversion = (totalWidth - 1 - marginLeft - marginRight) / (endView - beginView);
            }
            if (dYMax - dYMin != 0)
            {
                dYConversion = (fPoHe - 1f) / (dYMax - dYMin);
            }
            if (callId == 0 && m_axisX.m_activeSegment != null && m_axisX.navbq != null)
            {
                dChartXPos_Min = m_axisX.m_activeSegment.oqoit.Left;
                dChartXPos_Max = m_axisX.m_activeSegment.oqoit.Right;
                dXConversion = m_axisX.navbq.vumtb.wpasf;
                dChartWidth = m_axisX.m_activeSegment.oqoit.Width;
                beginView = m_axisX.m_activeSegment.oqoio;
                endView = m_axisX.m_activeSegment.oqoip;
            }
            int iStartIndex = -1;
            SeriesErrorPoint[] aResult = null;
            double dYPixelRange = fPoHe - 1.0;
            lock (m_lockAxisTransformValues)
            {
                double dSeekFrom = beginView;
                if (drawFromX > dSeekFrom)
                {
                    dSeekFrom = drawFromX;
                }
                if (m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X < dSeekFrom)
                {
                    return null;
                }
                if (m_iShowFromPointIndex == -1)
                {
                    if (m_dDrawFromMinValue > dSeekFrom)
                    {
                        dSeekFrom = m_dDrawFromMinValue;
                    }
                    int iSeekStart = m_iShowFromPointIndex_XMinIndex;
                    if (callId == 1)
                    {
                        iSeekStart = m_iShowFromPointIndex_XMinIndexSecond;
                    }
                    iStartIndex = SeekVisibleRangeStartPointIndex(dSeekFrom, iSeekStart);
                }
                else
                {
                    iStartIndex = m_iShowFromPointIndex + 1;
                }
                // Error bars always include a number of points before the start (pointsBefore),
                // because scale breaks do not bridge them.
                iStartIndex -= Math.Min(iStartIndex, pointsBefore);
                if (iStartIndex < 0)
                {
                    return null;
                }
                if (callId == 1)
                {
                    m_iShowFromPointIndex_XMinIndexSecond = iStartIndex;
                }
                else
                {
                    m_iShowFromPointIndex_XMinIndex = iStartIndex;
                }
                m_stat.PointCount = m_iPointsArrayUsedSize;
                if (iStartIndex <= m_iPointsArrayUsedSize - 1)
                {
                    m_stat.VisibleXMin = m_pointsWithErrors[iStartIndex].X;
                }
                aResult = new SeriesErrorPoint[m_iPointsArrayUsedSize - iStartIndex + 1];
                double dVisibleYMin = double.MaxValue;
                double dVisibleYMax = double.MinValue;
                UpdateStatisticsFromReader(this, ref dVisibleYMin, ref dVisibleYMax, m_iPointsArrayUsedSize - 1);
                float fXCoord = 0f;
                int iCount = 0;
                int iVisibleCount = 0;
                bool bStoppedAtViewEnd = false;
                for (int i = iStartIndex; i < m_iPointsArrayUsedSize; i++)
                {
                    iVisibleCount++;
                    SeriesErrorPoint pt = m_pointsWithErrors[i];
                    double dY = pt.Y;
                    // Unlike GetDrawData, this stops once the previous point lies strictly beyond
                    // the view end. A point exactly at the view end is still drawn.
                    if (i > 0 && m_pointsWithErrors[i - 1].X > endView)
                    {
                        m_stat.VisibleXMax = m_pointsWithErrors[i - 1].X;
                        m_dDrawFromMinValue = m_pointsWithErrors[i - 1].X;
                        m_iShowFromPointIndex = i - 1;
                        bStoppedAtViewEnd = true;
                        break;
                    }
                    if (bXLogScale)
                    {
                        if (bAxisXReversed)
                        {
                            fXCoord = (float)(dChartXPos_Max - (m_axisX.GetLogValue(pt.X) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog));
                            // On a log axis an error span does not scale linearly, so each bar end
                            // is projected on its own and the distance from the point is taken.
                            // This is why X - ErrorXMinus must stay positive.
                            aResult[iCount].ErrorXMinus = fXCoord - (float)(dChartXPos_Max - (m_axisX.GetLogValue(pt.X - pt.ErrorXMinus) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog));
                            aResult[iCount].ErrorXPlus = (float)(dChartXPos_Max - (m_axisX.GetLogValue(pt.X + pt.ErrorXPlus) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog)) - fXCoord;
                        }
                        else
                        {
                            fXCoord = (float)(dChartXPos_Min + (m_axisX.GetLogValue(pt.X) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog));
                            aResult[iCount].ErrorXMinus = fXCoord - (float)(dChartXPos_Min + (m_axisX.GetLogValue(pt.X - pt.ErrorXMinus) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog));
                            aResult[iCount].ErrorXPlus = (float)(dChartXPos_Min + (m_axisX.GetLogValue(pt.X + pt.ErrorXPlus) - dXMinLog) * (dChartWidth - 1.0) / (dXMaxLog - dXMinLog)) - fXCoord;
                        }
                    }
                    else if (bAxisXReversed)
                    {
                        fXCoord = (float)(dChartXPos_Max - (pt.X - beginView) * dXConversion);
                        // On a linear axis the error length is simply scaled. On a reversed axis
                        // the sign is negated, because pixel X decreases as the value grows.
                        aResult[iCount].ErrorXMinus = (float)(pt.ErrorXMinus * -dXConversion);
                        aResult[iCount].ErrorXPlus = (float)(pt.ErrorXPlus * -dXConversion);
                    }
                    else
                    {
                        fXCoord = (float)(dChartXPos_Min + (pt.X - beginView) * dXConversion);
                        aResult[iCount].ErrorXMinus = (float)(pt.ErrorXMinus * dXConversion);
                        aResult[iCount].ErrorXPlus = (float)(pt.ErrorXPlus * dXConversion);
                    }
                    if (bYLogScale)
                    {
                        double dLogRange = m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum;
                        if (bAxisYReversed)
                        {
                            aResult[iCount].Y = fPoY + (float)((m_axisY.GetLogValue(dY) - m_axisY.m_dLogMinimum) * dYPixelRange / dLogRange);
                            aResult[iCount].ErrorYMinus = fPoY + (float)((m_axisY.GetLogValue(dY - pt.ErrorYMinus) - m_axisY.m_dLogMinimum) * dYPixelRange / dLogRange) - aResult[iCount].Y;
                            aResult[iCount].ErrorYPlus = aResult[iCount].Y - (fPoY + (float)((m_axisY.GetLogValue(dY + pt.ErrorYPlus) - m_axisY.m_dLogMinimum) * dYPixelRange / dLogRange));
                        }
                        else
                        {
                            aResult[iCount].Y = fPoY + fPoHe - 1f - (float)((m_axisY.GetLogValue(dY) - m_axisY.m_dLogMinimum) * dYPixelRange / dLogRange);
                            aResult[iCount].ErrorYMinus = fPoY + fPoHe - 1f - (float)((m_axisY.GetLogValue(dY - pt.ErrorYMinus) - m_axisY.m_dLogMinimum) * dYPixelRange / dLogRange) - aResult[iCount].Y;
                            aResult[iCount].ErrorYPlus = aResult[iCount].Y - (fPoY + fPoHe - 1f - (float)((m_axisY.GetLogValue(dY + pt.ErrorYPlus) - m_axisY.m_dLogMinimum) * dYPixelRange / dLogRange));
                        }
                    }
                    else if (bAxisYReversed)
                    {
                        aResult[iCount].Y = fPoY - (float)((dY - dYMin) * -dYConversion);
                        aResult[iCount].ErrorYMinus = pt.ErrorYMinus * -dYConversion;
                        aResult[iCount].ErrorYPlus = pt.ErrorYPlus * -dYConversion;
                    }
                    else
                    {
                        aResult[iCount].Y = fPoY + fPoHe - 1f - (float)((dY - dYMin) * dYConversion);
                        aResult[iCount].ErrorYMinus = pt.ErrorYMinus * dYConversion;
                        aResult[iCount].ErrorYPlus = pt.ErrorYPlus * dYConversion;
                    }
                    aResult[iCount].X = fXCoord;
                    iCount++;
                    if (dY < dVisibleYMin)
                    {
                        dVisibleYMin = dY;
                    }
                    if (dY > dVisibleYMax)
                    {
                        dVisibleYMax = dY;
                    }
                }
                if (m_iPointsArrayUsedSize > 0 && !bStoppedAtViewEnd)
                {
                    m_dDrawFromMinValue = m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X;
                    m_iShowFromPointIndex = m_iPointsArrayUsedSize - 1;
                }
                m_stat.VisibleYMax = dVisibleYMax;
                m_stat.VisibleYMin = dVisibleYMin;
                m_stat.VisiblePointCount = iVisibleCount;
                System.Array.Resize(ref aResult, iCount);
            }
            return aResult;
        }

        internal override PointDouble2D SolveNearestDataPoint(int clientX, int clientY, out PointFloat coordinates)
        {
            double dX;
            double dY;
            int iIndex;
            if (SolveNearestDataPointByCoord(clientX, clientY, out dX, out dY, out iIndex))
            {
                coordinates.X = m_axisX.ValueToCoordF(dX, false, null);
                coordinates.Y = m_axisY.ValueToCoord(dY);
                return new PointDouble2D(dX, dY);
            }
            return base.SolveNearestDataPoint(clientX, clientY, out coordinates);
        }
        #endregion

    }
}
