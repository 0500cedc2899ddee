/*
 * Triggering is a WPF dependency-object chart node that holds the oscilloscope trigger settings
 * for one X axis and moves that axis so a level crossing of a chosen series sits at a fixed share
 * of the view width. Each property-changed callback copies the new value into an m_ field, and the
 * trigger and drawing code reads those fields rather than the dependency properties. Changes to
 * level, X position or series index run Trig, which calls SeekToTrigger when triggering is active;
 * SeekToTrigger searches a window behind the scroll position and rewrites the axis minimum and
 * maximum around any crossing found. The node also owns major and minor StaticXGrid option nodes
 * and their cached DrawData, and drops those caches when the grid options report changes. Series
 * index resolution needs the owning AxisX, set through the constructor or SetSubNodeOwners, whose
 * owner is the ViewXY that holds the series lists.
 */
using System;
using System.Windows;
using System.ComponentModel;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;

using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Triggered oscilloscope view options.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable]
	[Description("Triggered oscilloscope view options.")]
	public class Triggering : ChartNode
	{
        /// <summary>
        /// Working copy of TriggeringActive; SeekToTrigger returns false at once while it is false.
        /// </summary>
        internal bool m_bTriggeringActive;
        [NonSerialized]
        internal AxisX m_XAxis;
        [NonSerialized]
        internal DrawData m_ddMinorGrid;
        [NonSerialized]
        internal DrawData m_ddMajorGrid;

        /// <summary>
        /// Series currently searched for the trigger crossing; null means no series is assigned.
        /// </summary>
        [NonSerialized]
        internal ILevelTriggable m_triggerSeries = null;
        /// <summary>
        /// Selects which ViewXY series list TriggerLineSeriesIndex indexes into; the default
        /// matches the property's default.
        /// </summary>
        internal TriggeringSeriesType m_enumTriggerSeriesType = TriggeringSeriesType.SampleDataSeries;
        /// <summary>
        /// Last index passed through SetTriggerLineSeriesIndex; -1 means no series.
        /// </summary>
        internal int m_iTriggerLineSeriesIndex = -1;
        /// <summary>
        /// Working copy of Edge, passed straight to SeekTriggerPos.
        /// </summary>
        internal TriggeringEdge m_enumEdge;
        internal double m_dTrigXPos = 30;  //percents of graph width
        /// <summary>
        /// Working copy of TriggerLevel; the default 10 matches the property's default of 10.0.
        /// </summary>
        internal double m_dTrigLevel = 10; //in units of Y axis of triggering line
        [NonSerialized]
        private object m_lockIndexSetting = new object();

        /// <summary>
        /// The triggering position has been changed.
        /// </summary>
        /// <param name="TrigPosFound">Is true if trigging point has been found otherwise false.</param>
        /// <param name="TrigLevel">Trigger line level in units of Y axis of triggering line.</param>
        /// <param name="TriggeredXPosition">The X position where signal crosses through the trigger line level</param>
        /// <param name="triggerSeries">Series which has been got the triggering point.</param>
        /// <param name="chart">Chart interface.</param>
        [Category("Events")]
        [Description("The triggering position has been changed.")]
        public event TrigPositionChangedHandler TriggeringPositionChanged;
        /// <summary>
        /// Delegate for event OnTrigPosChanged.
        /// </summary>
        [Description("Delegate for event OnTrigPosChanged.")]
        public delegate void TrigPositionChangedHandler(bool trigPosFound, double trigLevel, 
            double triggeredXPosition, ILevelTriggable triggerSeries, LightningChart chart);

        /// <summary>
        /// Backing references for the two grid option properties; Construct always fills both with
        /// default nodes.
        /// </summary>
        internal StaticXGrid m_staticXGridMajorOptions;
        /// <summary>
        /// Minor counterpart of the major grid options reference, replaced by a default node
        /// whenever the property is set to null.
        /// </summary>
        internal StaticXGrid m_staticXGridMinorOptions;
        #region public DependencyProperties

        #region TriggerSeriesType

        /// <summary>
        /// TriggerSeriesType DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TriggerSeriesTypeProperty =
            DependencyProperty.Register("TriggerSeriesType",
                                        typeof(TriggeringSeriesType),
                                        typeof(Triggering),
                                        new PropertyMetadata(TriggeringSeriesType.SampleDataSeries,
                                            new PropertyChangedCallback(TriggerSeriesTypeChanged)
                                        ));

		/// <summary>
		/// Triggering series type.
		/// </summary>
        [Description("Triggering series type.")]
		public TriggeringSeriesType TriggerSeriesType
		{
			get
			{
				return (TriggeringSeriesType)GetValue(TriggerSeriesTypeProperty);
			}
			set
			{
				SetValue(TriggerSeriesTypeProperty, value);
			}
		}
        /// <summary>
        /// Switching the series type re-resolves the current series in the list of the new type;
        /// unless the current series is also of that type, the lookup gives -1 and the assignment
        /// clears the series.
        /// </summary>
        internal static void TriggerSeriesTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Triggering inst = (Triggering)d;
            TriggeringSeriesType eNewValue = (TriggeringSeriesType)e.NewValue;
            // The field is the value the rest of the class reads, so an equal value skips the
            // re-resolution work.
            if (inst.m_enumTriggerSeriesType == eNewValue) return;
            inst.m_enumTriggerSeriesType = eNewValue;
            // Assigning the property runs TriggerLineSeriesIndexChanged when the index differs,
            // which validates it and re-runs the trigger search.
            inst.TriggerLineSeriesIndex = inst.GetTriggeringSeriesIndex();
            // Writes the index back with SetCurrentValue after the series may have been cleared,
            // so the property shows -1 when no series remains.
            inst.UpdateTriggeringSeriesIndexDPValue();
        }
        #endregion
        #region TriggerLineSeriesIndex

        /// <summary>
        /// TriggerLineSeriesIndex DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TriggerLineSeriesIndexProperty =
            DependencyProperty.Register("TriggerLineSeriesIndex",
                                        typeof(int),
                                        typeof(Triggering),
                                        new PropertyMetadata(-1,
                                            new PropertyChangedCallback(TriggerLineSeriesIndexChanged)
                                        ));

		/// <summary>
		/// Index of series used for triggering. Give -1 when you don't want to assign it.
		/// </summary>
        [Description("Index of series used for triggering. Give -1 when you don't want to assign it.")]
		public int TriggerLineSeriesIndex
		{
			get
			{
				return (int)GetValue(TriggerLineSeriesIndexProperty);
			}
			set
			{
				SetValue(TriggerLineSeriesIndexProperty, value);
			}
		}
        /// <summary>
        /// Forwards to SetTriggerLineSeriesIndex, which can throw for an index outside the chosen
        /// list; the exception then comes out of the property setter.
        /// </summary>
        internal static void TriggerLineSeriesIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Triggering)d).SetTriggerLineSeriesIndex((int)e.NewValue);
        }
        #endregion
        #region TriggeringActive

        /// <summary>
        /// TriggeringActive DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TriggeringActiveProperty =
            DependencyProperty.Register("TriggeringActive",
                                        typeof(bool),
                                        typeof(Triggering),
                                        new PropertyMetadata(false,
                                            new PropertyChangedCallback(TriggeringActiveChanged)
                                        ));

		/// <summary>
		/// Is triggering active.
		/// </summary>
        [Description("Is triggering active.")]
		public bool TriggeringActive
		{
			get
			{
				return (bool)GetValue(TriggeringActiveProperty);
			}
			set
			{
				SetValue(TriggeringActiveProperty, value);
			}
		}
        /// <summary>
        /// Turning triggering on or off only redraws; no search runs here, so the axis moves on the
        /// next Trig or SeekToTrigger call.
        /// </summary>
        internal static void TriggeringActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Triggering inst = (Triggering)d;
            bool NewValue = (bool)e.NewValue;
            if (inst.m_bTriggeringActive == NewValue) return;
            inst.m_bTriggeringActive = NewValue;
            // Argument 0 is the flag value these callbacks pass to InvalidateChart.
            inst.InvalidateChart(0);
        }
        #endregion
        #region Edge

        /// <summary>
        /// Edge DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty EdgeProperty =
            DependencyProperty.Register("Edge",
                                        typeof(TriggeringEdge),
                                        typeof(Triggering),
                                        new PropertyMetadata(TriggeringEdge.Raising,
                                            new PropertyChangedCallback(EdgeChanged)
                                        ));

		/// <summary>
		/// Triggering edge.
		/// </summary>
        [Description("Triggering edge.")]
		public TriggeringEdge Edge
		{
			get
			{
				return (TriggeringEdge)GetValue(EdgeProperty);
			}
			set
			{
				SetValue(EdgeProperty, value);
			}
		}
        /// <summary>
        /// A new edge direction redraws but does not search again, so the current axis range stays
        /// until the next search.
        /// </summary>
        internal static void EdgeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Triggering inst = (Triggering)d;
            TriggeringEdge NewEnum = (TriggeringEdge)e.NewValue;
            if (inst.m_enumEdge == NewEnum) return;
            inst.m_enumEdge = NewEnum;
            inst.InvalidateChart(0);
        }
        #endregion
        #region TriggeringXPosition

        /// <summary>
        /// TriggeringXPosition DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TriggeringXPositionProperty =
            RegisterDependencyProperty<double, Triggering>("TriggeringXPosition", 30,
                                                new PropertyChangedCallback(TriggeringXPositionChanged),
												new CoerceValueDelegate(CoerceTriggeringXPosition)
                                        );

		/// <summary>
		/// Percents of graph width where the triggered position is drawn.
		/// </summary>
        [Description("Percents of graph width where the triggered position is drawn.")]
		public double TriggeringXPosition
		{
			get
			{
				return (double)GetValue(TriggeringXPositionProperty);
			}
			set
			{
				SetValue(TriggeringXPositionProperty, value);
			}
		}
        /// <summary>
        /// A new X position re-runs the search, so the axis is moved to put the crossing at the new
        /// percentage before the redraw.
        /// </summary>
        internal static void TriggeringXPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Triggering inst = (Triggering)d;
            double NewValue = (double)e.NewValue;
            if (inst.m_dTrigXPos == NewValue) return;
            inst.m_dTrigXPos = NewValue;
            inst.Trig();
            inst.InvalidateChart(0);
        }
        /// <summary>
        /// Clamps the position to 0..100 percent before it is stored; for example -5 becomes 0 and
        /// 150 becomes 100.
        /// </summary>
        internal static object CoerceTriggeringXPosition(DependencyObject d, object value)
        {
            double dTrigXPos = (double)value;
            if (dTrigXPos < 0.0) dTrigXPos = 0.0;
            else if (dTrigXPos > 100) dTrigXPos = 100;
            return dTrigXPos;
        }
        #endregion
        #region TriggerLevel

        /// <summary>
        /// TriggerLevel DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TriggerLevelProperty =
            DependencyProperty.Register("TriggerLevel",
                                        typeof(double),
                                        typeof(Triggering),
                                        new PropertyMetadata(10.0,
                                            new PropertyChangedCallback(TriggerLevelChanged)
                                        ));

		/// <summary>
		/// Trigger level in units of Y axis of triggering line series.
		/// </summary>
        [Description("Trigger level in units of Y axis of triggering line series.")]
		public double TriggerLevel
		{
			get
			{
				return (double)GetValue(TriggerLevelProperty);
			}
			set
			{
				SetValue(TriggerLevelProperty, value);
			}
		}
        /// <summary>
        /// A new level re-runs the search with that level against the same series and edge, then
        /// redraws.
        /// </summary>
        internal static void TriggerLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Triggering inst = (Triggering)d;
            double NewValue = (double)e.NewValue;
            if (inst.m_dTrigLevel == NewValue) return;
            inst.m_dTrigLevel = NewValue;
            inst.Trig();
            inst.InvalidateChart(0);
        }
        #endregion
        #region StaticMajorXGridOptions

        /// <summary>
        /// StaticMajorXGridOptions DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StaticMajorXGridOptionsProperty =
            DependencyProperty.Register("StaticMajorXGridOptions",
                                        typeof(StaticXGrid),
                                        typeof(Triggering),
                                        new PropertyMetadata(null,
                                            new PropertyChangedCallback(StaticMajorXGridOptionsChanged)
                                        ));

		/// <summary>
		/// Major grid options for static X major grid.
		/// </summary>
        [Description("Major grid options for static X major grid.")]
		public StaticXGrid StaticMajorXGridOptions
		{
			get
			{
				return (StaticXGrid)GetValue(StaticMajorXGridOptionsProperty);
			}
			set
			{
				SetValue(StaticMajorXGridOptionsProperty, value);
			}
		}
        /// <summary>
        /// Setting null passes through SetStaticMajorXGridOptions, which builds default options and
        /// writes them back to the property; that nested callback finds the field already equal and
        /// returns early.
        /// </summary>
        internal static void StaticMajorXGridOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Triggering inst = (Triggering)d;
            StaticXGrid NewValue = (StaticXGrid)e.NewValue;
            if (inst.m_staticXGridMajorOptions == NewValue) return;
            inst.SetStaticMajorXGridOptions(NewValue);
            inst.InvalidateChart(0);
        }
        #endregion
        #region StaticMinorXGridOptions

        /// <summary>
        /// StaticMinorXGridOptions DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StaticMinorXGridOptionsProperty =
            DependencyProperty.Register("StaticMinorXGridOptions",
                                        typeof(StaticXGrid),
                                        typeof(Triggering),
                                        new PropertyMetadata(null,
                                            new PropertyChangedCallback(StaticMinorXGridOptionsChanged)
                                        ));

		/// <summary>
		/// Major grid options for static X minor grid.
		/// </summary>
        [Description("Major grid options for static X minor grid.")]
		public StaticXGrid StaticMinorXGridOptions
		{
			get
			{
				return (StaticXGrid)GetValue(StaticMinorXGridOptionsProperty);
			}
			set
			{
				SetValue(StaticMinorXGridOptionsProperty, value);
			}
		}
        /// <summary>
        /// Same flow as the major grid: a null value is replaced by a default node, and a non-null
        /// node is adopted as a child of this one.
        /// </summary>
        internal static void StaticMinorXGridOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Triggering inst = (Triggering)d;
            StaticXGrid NewValue = (StaticXGrid)e.NewValue;
            if (inst.m_staticXGridMinorOptions == NewValue) return;
            inst.SetStaticMinorXGridOptions((StaticXGrid)e.NewValue);
            inst.InvalidateChart(0);
        }
        #endregion

        #endregion

        #region Construct & free
        /// <summary>
        /// Used by Freezable cloning; the axis stays null until SetSubNodeOwners assigns it.
        /// </summary>
        public Triggering()
        {
            Construct();
        }
        /// <summary>
        /// The axis is both the base owner node and the axis that SeekToTrigger moves.
        /// </summary>
        public Triggering(AxisX axisX)
            : base((IChartNode)(axisX))
        {
            m_XAxis = axisX;
            Construct();
        }
        /// <summary>
        /// Both grid nodes must exist before ChildPropertyChanged and SetSubNodeOwners run, since
        /// those compare and walk them.
        /// </summary>
        private void Construct()
        {
            CreateStaticXGridMajorOptions();
            CreateStaticXGridMinorOptions();
        }

        /// <summary>
        /// Owned draw data and grid nodes are disposed only on an explicit dispose, but every
        /// reference is cleared in both paths so nothing keeps the axis or series alive.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_ddMajorGrid != null)
                    m_ddMajorGrid.Dispose();
                if (m_ddMinorGrid != null)
                    m_ddMinorGrid.Dispose();

                if (m_staticXGridMajorOptions != null)
                    m_staticXGridMajorOptions.Dispose();
                if (m_staticXGridMinorOptions != null)
                    m_staticXGridMinorOptions.Dispose();
            }
            m_ddMajorGrid = null;
            m_ddMinorGrid = null;
            m_triggerSeries = null;
            m_XAxis = null;
            m_staticXGridMajorOptions = null;
            m_staticXGridMinorOptions = null;
            m_triggerSeries = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Releases only the cached grid drawing data, keeping the grid options and the trigger
        /// settings.
        /// </summary>
        internal void FreeDrawData()
        {
            if (m_ddMajorGrid != null)
                m_ddMajorGrid.Dispose();
            m_ddMajorGrid = null;
            if (m_ddMinorGrid != null)
                m_ddMinorGrid.Dispose();
            m_ddMinorGrid = null;
        }
        #endregion
        #region Creation GridOptions & related methods
        /// <summary>
        /// Fields are filled first, then the same values are pushed into the dependency properties
        /// with SetCurrentValue so the fields and properties agree; major defaults are 10
        /// divisions, dotted lines at scale 2, hidden, semi-transparent orange.
        /// </summary>
        private void CreateStaticXGridMajorOptions()
        {
            m_staticXGridMajorOptions = new StaticXGrid(this);
            m_staticXGridMajorOptions.m_bBehind = false;
            m_staticXGridMajorOptions.m_uiDivCount = 10;
            m_staticXGridMajorOptions.m_enumPattern = LinePattern.Dot;
            m_staticXGridMajorOptions.m_iPatternScale = 2;
            m_staticXGridMajorOptions.m_bVisible = false;
            // Sets both the engine color and its UI color from one orange value with alpha 160.
            ChartTools.SetColorRD(ref m_staticXGridMajorOptions.m_color,
                ColorRD.FromArgb(160, ColorRD.Orange), ref m_staticXGridMajorOptions.m_colorUI);
            m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.BehindProperty, m_staticXGridMajorOptions.m_bBehind);
            m_staticXGridMajorOptions.SetCurrentValue(StaticXGrid.DivCountProperty, m_staticXGridMajorOptions.m_uiDivCount);
            m_staticXGridMajorOptions.SetCurrentValue(GridOptions.PatternProperty, m_staticXGridMajorOptions.m_enumPattern);
            m_staticXGridMajorOptions.SetCurrentValue(GridOptions.PatternScaleProperty, m_staticXGridMajorOptions.m_iPatternScale);
            m_staticXGridMajorOptions.SetCurrentValue(GridOptions.VisibleProperty, m_staticXGridMajorOptions.m_bVisible);
            m_staticXGridMajorOptions.SetCurrentValue(GridOptions.ColorProperty, m_staticXGridMajorOptions.m_color.ToPlatColor());
            // Publishing through SetCurrentValue fires StaticMajorXGridOptionsChanged, which
            // returns early because the field already holds this node.
            this.SetCurrentValue(StaticMajorXGridOptionsProperty, m_staticXGridMajorOptions);
        }

        /// <summary>
        /// Minor defaults differ from the major ones only in 3 divisions, pattern scale 1 and a
        /// fainter alpha of 50.
        /// </summary>
        private void CreateStaticXGridMinorOptions()
        {
            m_staticXGridMinorOptions = new StaticXGrid(this);
            m_staticXGridMinorOptions.m_bBehind = false;
            m_staticXGridMinorOptions.m_uiDivCount = 3;
            m_staticXGridMinorOptions.m_enumPattern = LinePattern.Dot;
            m_staticXGridMinorOptions.m_iPatternScale = 1;
            m_staticXGridMinorOptions.m_bVisible = false;
            ChartTools.SetColorRD(ref m_staticXGridMinorOptions.m_color,
                ColorRD.FromArgb(50, ColorRD.Orange), ref m_staticXGridMinorOptions.m_colorUI);
            m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.BehindProperty, m_staticXGridMinorOptions.m_bBehind);
            m_staticXGridMinorOptions.SetCurrentValue(StaticXGrid.DivCountProperty, m_staticXGridMinorOptions.m_uiDivCount);
            m_staticXGridMinorOptions.SetCurrentValue(GridOptions.PatternProperty, m_staticXGridMinorOptions.m_enumPattern);
            m_staticXGridMinorOptions.SetCurrentValue(GridOptions.PatternScaleProperty, m_staticXGridMinorOptions.m_iPatternScale);
            m_staticXGridMinorOptions.SetCurrentValue(GridOptions.VisibleProperty, m_staticXGridMinorOptions.m_bVisible);
            m_staticXGridMinorOptions.SetCurrentValue(GridOptions.ColorProperty, m_staticXGridMinorOptions.m_color.ToPlatColor());
            this.SetCurrentValue(StaticMinorXGridOptionsProperty, m_staticXGridMinorOptions);
        }
        #endregion
        #region internal methods
        /// <summary>
        /// Finds the index of the current trigger series in the ViewXY list selected by the series
        /// type; returns -1 when the axis, its owner or the series is missing, when the list is
        /// null, or when the series is not of that type.
        /// </summary>
        internal int GetTriggeringSeriesIndex()
        {
            if (m_XAxis != null && m_XAxis.m_owner != null && m_triggerSeries != null)
            {
                // Point-line series are looked up before the switch; every type not listed in the
                // switch, including SampleDataSeries, falls through to the sample data list.
                if (m_enumTriggerSeriesType == TriggeringSeriesType.PointLineSeries)
                    return ((ViewXY)(m_XAxis.m_owner)).m_listPointLineSeries.IndexOf(m_triggerSeries as PointLineSeries);
                ViewXY view = (ViewXY)(m_XAxis.m_owner as ViewXY);
                switch (m_enumTriggerSeriesType)
                {
                    case TriggeringSeriesType.SampleDataBlockSeries:
                        return view.m_listSampleDataBlockSeries == null ? -1 : view.m_listSampleDataBlockSeries.IndexOf(m_triggerSeries as SampleDataBlockSeries);
                    case TriggeringSeriesType.LiteLineSeries:
                        return view.m_listLiteLineSeries == null ? -1 : view.m_listLiteLineSeries.IndexOf(m_triggerSeries as LiteLineSeries);
                    case TriggeringSeriesType.DigitalLineSeries:
                        return view.m_listDigitalLineSeries == null ? -1 : view.m_listDigitalLineSeries.IndexOf(m_triggerSeries as DigitalLineSeries);
                }
                if (view.m_listSampleDataSeries == null) return -1;
                return view.m_listSampleDataSeries.IndexOf(m_triggerSeries as SampleDataSeries);
            }
            return -1;
        }
        /// <summary>
        /// SetCurrentValue updates the shown index while leaving any binding on the property in
        /// place.
        /// </summary>
        internal void UpdateTriggeringSeriesIndexDPValue()
        {
            this.SetCurrentValue(TriggerLineSeriesIndexProperty, GetTriggeringSeriesIndex());
        }
        #endregion
        /// <summary>
        /// Maps an index to a series in the list chosen by the series type; -1 clears the series,
        /// and an in-range index picks that entry.
        /// </summary>
        private void SetTriggerLineSeriesIndex(int value)
        {
            // Without an axis attached to a view, the index is stored unchecked and no series is
            // resolved.
            if (m_XAxis != null && m_XAxis.m_owner != null)
            {
                ViewXY view = (ViewXY)m_XAxis.m_owner;
                // The previous series is kept so a change notification is sent only when the
                // resolved series object actually differs.
                ILevelTriggable triggerSeries = m_triggerSeries;
                bool bOK = false;
                if (value == -1)
                {
                    m_triggerSeries = null;
                    bOK = true;
                }
                else
                {
                    switch (m_enumTriggerSeriesType)
                    {
                        case TriggeringSeriesType.PointLineSeries:
                            if (value >= 0 && value < view.m_listPointLineSeries.Count)
                            {
                                m_triggerSeries = view.m_listPointLineSeries[value];
                                bOK = true;
                            }
                            break;
                        case TriggeringSeriesType.SampleDataSeries:
                            if (view.m_listSampleDataSeries != null)
                                if (value >= 0 && value < view.m_listSampleDataSeries.Count)
                                {
                                    {
                                        m_triggerSeries = view.m_listSampleDataSeries[value];
                                        bOK = true;
                                    }
                                }
                            break;
                        case TriggeringSeriesType.SampleDataBlockSeries:
                            if (view.m_listSampleDataBlockSeries != null)
                                if (value >= 0 && value < view.m_listSampleDataBlockSeries.Count)
                                {
                                    {
                                        m_triggerSeries = view.m_listSampleDataBlockSeries[value];
                                        bOK = true;
                                    }
                                }
                            break;
                        case TriggeringSeriesType.LiteLineSeries:
                            if (view.m_listLiteLineSeries != null)
                                if (value >= 0 && value < view.m_listLiteLineSeries.Count)
                                {
                                    {
                                        m_triggerSeries = view.m_listLiteLineSeries[value];
                                        bOK = true;
                                    }
                                }
                            break;
                        case TriggeringSeriesType.DigitalLineSeries:
                            if (view.m_listDigitalLineSeries != null)
                                if (value >= 0 && value < view.m_listDigitalLineSeries.Count)
                                {
                                    {
                                        m_triggerSeries = view.m_listDigitalLineSeries[value];
                                        bOK = true;
                                    }
                                }
                            break;
                    }
                }
                // Any index other than -1 that is negative, past the end, or refers to a missing
                // list is rejected; for example index 3 with two sample data series throws.
                if (!bOK)
                    throw new System.Exception("Invalid series index");
                // Notifies through this node's own change handler, which forwards to the axis.
                if (m_triggerSeries != triggerSeries)
                    ChildPropertyChanged(this, this, 0, "");
            }
            // Stored and searched in both paths, so a valid new series is searched at once when
            // triggering is active.
            m_iTriggerLineSeriesIndex = value;
            Trig();
        }
        /// <summary>
        /// A supplied node is re-parented to this node; null falls back to freshly built defaults.
        /// </summary>
        private void SetStaticMajorXGridOptions(StaticXGrid value)
        {
            m_staticXGridMajorOptions = value;
            if (m_staticXGridMajorOptions != null)
                m_staticXGridMajorOptions.SetSubNodeOwners(this);
            else
                CreateStaticXGridMajorOptions();
        }
        private void SetStaticMinorXGridOptions(StaticXGrid value)
        {
            m_staticXGridMinorOptions = value;
            if (m_staticXGridMinorOptions != null)
                m_staticXGridMinorOptions.SetSubNodeOwners(this);
            else
                CreateStaticXGridMinorOptions();
        }
        /// <summary>
        /// Triggers series.
        /// </summary>
        /// <param name="triggeredXPosition">The position of trigged point in X axis units.</param>
        /// <returns>Is true, if trigging point has been found otherwise false.</returns>
        public bool SeekToTrigger(out double triggeredXPosition)
        {
            // The out value stays 0 whenever no crossing is found or triggering cannot run.
            triggeredXPosition = 0.0;
            if (!m_bTriggeringActive) return false;   //passive triggering
            SeriesBaseXY series = m_triggerSeries as SeriesBaseXY;
            if (series == null || series.m_axisY == null) return false;

            // Example for the window below: axis 0..10 gives width 10; with scroll position 100
            // and trigger position 30 the search runs from 100 - 20 + 3 = 83 to 100.
            double xAxisWidth = m_XAxis.m_dMaximum - m_XAxis.m_dMinimum;
            double dLevel = m_dTrigLevel;
            // The window starts two axis widths behind the scroll position, shifted right by the
            // trigger offset, and ends at the scroll position.
            double dStartXPos = m_XAxis.m_dScrollPos - 2 * xAxisWidth + (m_dTrigXPos / 100) * xAxisWidth;
            double dEndXPos = m_XAxis.m_dScrollPos;
            double tempTriggeredXPosition;
            // The series does the search with the level, window and edge; this method only applies
            // the result to the axis.
            if (m_triggerSeries.SeekTriggerPos(out tempTriggeredXPosition, dLevel, dStartXPos, dEndXPos, m_enumEdge))
            {
                triggeredXPosition = tempTriggeredXPosition;
                // Keeps the axis width: with a crossing at 90, width 10 and position 30, the
                // maximum becomes 90 + 7 = 97 and the minimum 90 - 3 = 87.
                double dMax = triggeredXPosition + ((100 - m_dTrigXPos) / 100) * xAxisWidth;
                m_XAxis.m_dMinimum = triggeredXPosition - (m_dTrigXPos / 100) * xAxisWidth;
                // The field holds the new maximum only while the Minimum property is written, then
                // the old value is restored before the event is raised and before the public
                // Maximum setter applies the new maximum.
                double theOldMaxValue = m_XAxis.m_dMaximum;
                m_XAxis.m_dMaximum = dMax;
                m_XAxis.SetCurrentValue(AxisBase.MinimumProperty, m_XAxis.m_dMinimum);
                m_XAxis.m_dMaximum = theOldMaxValue;
                // Handlers see the new minimum already in place while the maximum is still
                // assigned afterwards.
                m_XAxis.m_chart.RaiseEvent(TriggeringPositionChanged, true, m_dTrigLevel, triggeredXPosition, m_triggerSeries, m_XAxis.m_chart);
                m_XAxis.Maximum = dMax;
                return true;
            }
            else
            {
                // Reports a failed search with position 0 so handlers can tell that no crossing
                // was found.
                m_XAxis.m_chart.RaiseEvent(TriggeringPositionChanged, false, m_dTrigLevel, triggeredXPosition, m_triggerSeries, m_XAxis.m_chart);
                return false;
            }
        }
        /// <summary>
        /// Shared by the level, position and series-index changes; the found position is discarded
        /// because SeekToTrigger already moved the axis.
        /// </summary>
        private void Trig()
        {
            if (m_bTriggeringActive)
            {
                double triggeredXPosition;
                SeekToTrigger(out triggeredXPosition);
            }
        }
        /// <summary>
        /// A major grid change discards both cached grids, a minor grid change only the minor
        /// cache, and every change is passed on to the axis, including ones this node raises about
        /// its own series.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if (source == m_staticXGridMajorOptions)
            {
                if (m_ddMajorGrid != null) m_ddMajorGrid.Dispose();
                m_ddMajorGrid = null;
                if (m_ddMinorGrid != null) m_ddMinorGrid.Dispose();
                m_ddMinorGrid = null;
            }
            else
                if (source == m_staticXGridMinorOptions)
                {
                    m_ddMinorGrid = null;
                }
            if (m_XAxis != null) m_XAxis.ChildPropertyChanged(this, source, flags, param);
        }
        /// <summary>
        /// Adopts the owner as the axis only when no axis is set yet and the owner is not this
        /// node, then re-parents both grid nodes; the result ORs the base result, the axis adoption
        /// and both grid results.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool bRet = base.SetSubNodeOwners(ownerNode);
            if (ownerNode != this)
                if (m_XAxis == null)
                {
                    // The owner is cast to AxisX, so this node is expected to be owned by an X
                    // axis.
                    m_XAxis = (AxisX)ownerNode;
                    bRet = true;
                }

            if (m_staticXGridMajorOptions != null)
                bRet |= m_staticXGridMajorOptions.SetSubNodeOwners(this);

            if (m_staticXGridMinorOptions != null)
                bRet |= m_staticXGridMinorOptions.SetSubNodeOwners(this);

            return bRet;
        }

        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Freezable cloning starts from this blank instance, whose constructor builds default grid
        /// options before values are copied in.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Triggering();
        }

        /// <summary>
        /// The series and axis references are not dependency properties, so they are copied here by
        /// reference; the clone shares the same series and axis objects as its source.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            Triggering source = sourceFreezable as Triggering;
            m_triggerSeries = source.m_triggerSeries;
            m_XAxis = source.m_XAxis;
        }
    }
}
