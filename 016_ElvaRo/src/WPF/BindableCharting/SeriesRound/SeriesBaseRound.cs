using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.SeriesRound;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.RenderingEngine;
using MessageType = ElvaRo.WPF.BindableCharting.MessageType;

namespace ElvaRo.WPF.BindableCharting.SeriesRound
{
    /// <summary>
    /// Abstract base class for round chart series.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseRound : RoundItemBase, IDisposable, IDDContainer, ILegendBoxObjectContainer
    {

        /// <summary>
        /// Check given X-range if there is Y-values for it.
        /// </summary>
        public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);


        #region Native Code


        #region Definitions
        /// <summary>
        /// Point arrays start empty and grow on the first add.
        /// </summary>
        protected const int ciPointInitialSize = 0;
        private bool m_bAllowMarkerSnapping = true;

        #endregion

        #region Fields

        ///<summary>For drawing</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddAreaData;
        ///<summary>For drawing</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLineData;
        ///<summary>For drawing</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddpointData;
        ///<summary>For drawing</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconLine;
        /// <summary>Set when the series' screen points have been calculated from the axis (SeriesBasePolar; LightningChart.PolarDrawing reads it).</summary>
        [NonSerialized]
        internal bool m_bPointsPrecalculated;
        ///<summary>For drawing</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconPoint;
        ///<summary>For drawing</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconArea;
        /// <summary>
        /// Not serialized; these are state for drawing and cursor tracking only.
        /// </summary>
        [NonSerialized]
        internal bool rboav;
        /// <summary>
        /// -1 means no point found yet; cursor code checks for it before indexing.
        /// </summary>
        [NonSerialized]
        internal int rboaw = -1;

        [NonSerialized]
        protected ViewRoundBase m_View;

        ///<summary>Series line graph line connecting the points.</summary>
        internal LineStyle m_lineStyle;
        ///<summary>Series line graph line connecting the points.</summary>
        internal bool m_bLineVisible = true;
        ///<summary>Controls whether the points are visible.</summary>
        internal bool m_bPointsVisible;
        ///<summary>Style of the points in the line.</summary>
        internal PointShapeStyle m_pointStyle;
        ///<summary>Points can be locked from changes</summary>
        [NonSerialized]
        protected object m_lockDataPoints = new object();
        /// <summary>
        /// Number of valid entries in the points array, which may be smaller than its length.
        /// </summary>
        [NonSerialized]
        internal int m_iActualPointCount;
        internal PolarColorStyle m_ColorStyle;

        #endregion

        #region Construction, Destruction, Construct
        /// <summary>Default constructor for the class.</summary>	
        protected SeriesBaseRound()
        {
        }

        /// <exclude />
        protected SeriesBaseRound(ViewRoundBase owner)
            : base(owner)
        {
			
            // Stored so the draw code can use the view before the parent node is attached.
            this.m_View = owner;
        }

        ///<summary>Performs disposal.</summary>
        ///<param name="disposing">True to disposing else false.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned styles, title and palette are disposed only on explicit disposal, but the
            // references are cleared in both cases.
            if (disposing)
            {
                if (m_pointStyle != null) m_pointStyle.Dispose();
                if (m_lineStyle != null) m_lineStyle.Dispose();
                if (m_title != null) m_title.Dispose();
                if (m_palette != null) m_palette.Dispose();
            }

            this.m_lineStyle = null;
            this.m_title = null;
            this.m_pointStyle = null;
            this.m_palette = null;

            // Call base class to release the internal data
            base.Dispose(disposing);
        }

        /// <summary>Deserialize callback.</summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // The lock object and legend entry are not serialized and must be recreated, and
            // drawing is marked out of date.
            this.m_lockDataPoints = new object();
            m_lbMouseObject = new LegendBoxObject(this);
            this.m_bIsDrawDataDirty = true;
        }

        /// <exclude />
        protected virtual void Construct()
        {
            // Styles are created before the legend object, which is built from this series.
            CreateDefaultLineStyle();
            CreateDefaultPointStyle();
            CreateDefaultPalette();
            CreateDefaultTitle();
            m_lbMouseObject = new LegendBoxObject(this);
        }


        /// <summary>
        /// Default lines are 2 wide with normal anti-aliasing.
        /// </summary>
        private void CreateDefaultLineStyle()
        {
            m_lineStyle = new LineStyle(this);
            m_lineStyle.m_dWidth = 2d;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
        }

        /// <summary>
        /// Default markers are 10 by 10 red and black circles with no gradient.
        /// </summary>
        private void CreateDefaultPointStyle()
        {
            m_pointStyle = new PointShapeStyle(this);
            ChartTools.SetColorRD(ref m_pointStyle.m_color1, ElvaRo.RenderingDefinitions.ColorRD.Red, ref m_pointStyle.m_color1UI);
            ChartTools.SetColorRD(ref m_pointStyle.m_color2, ElvaRo.RenderingDefinitions.ColorRD.Black, ref m_pointStyle.m_color2UI);
            m_pointStyle.m_enumLinearGradientDirection = Direction.None;
            m_pointStyle.m_enumShape = Shape.Circle;
            m_pointStyle.m_dHeight = 10;
            m_pointStyle.m_dWidth = 10;
        }

        private void CreateDefaultPalette()
        {
            m_palette = new ValueRangePalette();
        }

        private void CreateDefaultTitle()
        {
            m_title = new RoundSeriesTitle(this, FontUsage.SeriesBaseRoundTitle);
            m_title.m_bVisible = false;
            m_title.m_strTitleText = StringTable.Get(65411);
            m_title.m_dAngle = 0;
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, System.Windows.Media.Colors.Red, ref m_title.m_color);
            ChartTools.SetColorRD(ref m_title.m_shadow.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, ElvaRo.RenderingDefinitions.ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
        }
        #endregion

        #region Internal and private functions

        /// <summary>
        /// Assigning null puts back a new default style instead of leaving the series without one.
        /// </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            m_lineStyle = lineStyle;
            if (m_lineStyle != null)
                m_lineStyle.SetSubNodeOwners(this);
            else
                CreateDefaultLineStyle();
        }

        private void SetColorStyle(PolarColorStyle colorStyle)
        {
            m_ColorStyle = colorStyle;
        }

        private void SetPalette(ValueRangePalette palette)
        {
            m_palette = palette;
            if (m_palette != null)
                m_palette = palette;
        }

        private void SetPointStyle(PointShapeStyle pointStyle)
        {
            m_pointStyle = pointStyle;
            if (m_pointStyle != null)
                m_pointStyle.SetSubNodeOwners(this);
            else
                CreateDefaultPointStyle();
        }

        private void SetTitle(RoundSeriesTitle title)
        {
            m_title = title;
            if (m_title != null)
                m_title.SetSubNodeOwners(this);
            else
                CreateDefaultTitle();
        }

        /// <summary>
        /// Only does something for polar series: it recomputes cached screen coordinates, grows the
        /// cache when needed, and marks the series for redraw.
        /// </summary>
        internal void UpdatePrecalculatedPoints()
        {
            if (this is SeriesBasePolar)
            {
                SeriesBasePolar series = this as SeriesBasePolar;

                // The cache grows only when it is too short and is never shrunk.
                if (series.m_PreCalculatedPF.Length < series.m_aPoints.Length)
                    series.m_PreCalculatedPF = new ElvaRo.RenderingDefinitions.PointFloat[series.m_aPoints.Length];

                int i = 0;
                while (i < m_iActualPointCount)
                {
                    if (series.m_axisPolar != null)
                        series.m_PreCalculatedPF[i] = (series.m_axisPolar.ValueToCoord(series.m_aPoints[i], true)).ToRenderingType();
                    i++;
                }
                this.m_bIsDrawDataDirty = true;
                FreeDrawData(false);
                InvalidateChart(0u);
            }
        }
        #endregion

        #endregion

        #region UserInteraction


        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, 
            UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus target, bool isActive, 
            bool isOutsideGraph, bool isFinal)
        {
            // With no interaction, no renderer, or a clipped series under a pointer outside the
            // graph, the state goes back to Idle.
            if (!m_bUserInteraction || m_chart == null || m_chart.m_rd == null || this.ClipInsideGraph && isOutsideGraph == true)
            {
                m_interactionState = InteractionState.Idle;
                return false;
            }

            base.InteractiveDeviceStateChanged(eventArgs, eventType, target, isActive, isOutsideGraph, isFinal);

            // Once the mouse button is released, a drag ends and this returns true so the chart
            // updates.
            if (m_interactionState == InteractionState.Drag && !m_bMouseOver)
            {
                //stop dragging after mouse up
                if (eventType == UserInteractiveDeviceEventType.ButtonClicked ||
                    eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked ||
                    eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.Idle;
                    m_bRefreshDraw = true;
                    return true;
                }
            }

            // Remembers that a drag took place during this interaction.
            m_bRefreshDraw |= m_interactionState == InteractionState.Drag;

            // True when the state changed from before or a drag is still running.
            return !(m_interactionState == m_enumPrevState) | m_interactionState == InteractionState.Drag;
        }

        void IDDContainer.FreeDrawData()
        {
            FreeDrawData(false);

        }

        internal override void FreeDrawData(bool releaseAll = false)
        {

            // Sets m_bIsDrawDataDirty so the next draw builds everything again.
            m_bIsDrawDataDirty = true;
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddAreaData);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLineData);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddpointData);
            FreeLegendBoxIconData();
        }

        internal override void FreeLegendBoxIconData()
        {

            // The fields are null until the legend icons are made and after a free, so they are
            // disposed only when set.
            if (m_ddLegendIconLine != null) m_ddLegendIconLine.Dispose();
            if (m_ddLegendIconPoint != null) m_ddLegendIconPoint.Dispose();
            if (m_ddLegendIconArea != null) m_ddLegendIconArea.Dispose();
            m_ddLegendIconLine = null;
            m_ddLegendIconPoint = null;
            m_ddLegendIconArea = null;
            if (m_lbMouseObject != null)
            {
                m_lbMouseObject.m_rectLegendBoxTitleText = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                m_lbMouseObject.m_rectLegendCheckBox = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }
        }

        /// <summary>
        /// Check for mouse position over some of objects of bar chart.
        /// </summary>
        /// <param name="x">X-coordinate.</param>
        /// <param name="y">Y-coordinate.</param>
        /// <param name="useDIP">Specify if points are already translated in DIP.</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chart == null || m_chart.m_rd == null) return false;
            // Converts device-independent coordinates to device pixels before hit testing.
            if (useDIP) UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);

            // For polar series clipped at the inner circle, positions inside the cut-out radius
            // never hit.
            if (this is SeriesBasePolar)
                if ((this as SeriesBasePolar).CenterClipping == CenterClipping.InnerCircle)
                    if (!((SeriesBasePolar)this).m_axisPolar.m_bAmplitudeReversed && ((SeriesBasePolar)this).m_axisPolar.CoordToValue(new PointFloat(x, y), true).Amplitude < ((SeriesBasePolar)this).m_axisPolar.m_dMinAmplitude ||
                        ((SeriesBasePolar)this).m_axisPolar.m_bAmplitudeReversed && ((SeriesBasePolar)this).m_axisPolar.CoordToValue(new PointFloat(x, y), true).Amplitude > ((SeriesBasePolar)this).m_axisPolar.m_dMaxAmplitude)
                        return false;

            // Markers are tested first, then lines, then area fill.
            if (m_bPointsVisible && m_chart.m_rd.IsMouseOverDrawData(m_ddpointData, x, y)) return true;
            if (m_bLineVisible && m_chart.m_rd.IsMouseOverDrawData(m_ddLineData, x, y)) return true;

            if (this is AreaSeriesPolar)
                if (m_chart.m_rd.IsMouseOverDrawData(m_ddAreaData, x, y)) return true;

            return false;
        }


        #region Used Opcodes
        /// <summary>
        /// Style, palette and color changes set flags 32 and 64; an axis title change sets only
        /// flag 2.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object source, uint flags, string propertyName)
        {

            if (m_owner != null)
            {
                if (source is PointShapeStyle)
                {
                    flags |= 32u;
                    flags |= 64;
                }
                else if (source is LineStyle)
                {
                    flags |= 32u;
                    flags |= 64u;
                }
                else if (source is PolarColorStyle)
                {
                    flags |= 32u;
                    flags |= 64u;
                }
                else if (source is ValueRangePalette)
                {
                    flags |= 32u;
                    flags |= 64u;
                }
                else if (source is RoundAxisTitle)
                {
                    flags |= 2u;
                }
            }

            base.ChildPropertyChanged(this, source, flags, propertyName);
        }
        #endregion


        /// <summary>
        /// Reparents the owned styles and title too, and marks the drawing out of date when any of
        /// them changed.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            IChartNodeInt previousParent = m_owner;
            bool changed = base.SetSubNodeOwners(parent);

            if (m_lineStyle != null)
                changed |= m_lineStyle.SetSubNodeOwners(this);

            if (m_pointStyle != null)
                changed |= m_pointStyle.SetSubNodeOwners(this);

            if (m_title != null)
                changed |= m_title.SetSubNodeOwners(this);

            m_bIsDrawDataDirty |= changed;
            return changed;
        }

        #endregion

        #region Public Interface

        #region InvalidateData

        /// <summary>
        /// Recalculates the series data coordinates and invalidates the series.
        /// </summary>
        public virtual void InvalidateData()
        {
            // Cached coordinates are refreshed before the rebuild request so the next draw uses
            // them.
            UpdatePrecalculatedPoints();
            InvalidateChart(32u);
        }
        #endregion

        #region Utils

        /// <summary>Internal functions for serialization and deserialization.</summary>
        protected double ParseDouble(string value)
        {
            double result = double.NaN;
            try
            {
                // Commas are read as decimal points; text that fails to parse yields NaN, with no
                // exception.
                value = value.Replace(',', '.');
                result = double.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return result;
        }
        #endregion

        #region Setter and Getter Tasks

        #region LineVisible

        /// <summary>
        /// Is line visible or not.
        /// </summary>
        [Description("Is line visible or not.")]
        public bool LineVisible
        {
            set
            {
                this.m_bLineVisible = value;
                InvalidateChart(48u);
            }
            get { return this.m_bLineVisible; }
        }
        #endregion

        #region LineStyle
        /// <summary>
        /// Line drawing style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            set
            {
                this.SetLineStyle(value);
                InvalidateChart(48u);
            }
            get { return this.m_lineStyle; }
        }
        #endregion

        #region PointsVisible
        /// <summary>
        /// Are points visible or not.
        /// </summary>
        [Description("Are points visible or not.")]
        public bool PointsVisible
        {
            set
            {
                this.m_bPointsVisible = value;
                InvalidateChart(48u);
            }
            get { return this.m_bPointsVisible; }
        }
        #endregion

        #region PointStyle

        ///<summary>Point style.</summary>
        [Description("Point style.")]
        public PointShapeStyle PointStyle
        {
            set
            {
                this.SetPointStyle(value);
                InvalidateChart(48u);
            }
            get { return this.m_pointStyle; }
        }
        #endregion

        #region PointCount

        /// <summary>
        ///  Point count stored in the Points array.
        /// </summary>
        [Description("Point count stored in the Points array.")]
        public int PointCount
        {
            get { return this.m_iActualPointCount; }
        }
        #endregion

        #region Title
        /// <summary>
        /// Series Title.
        /// </summary>
        [Description("Series title.")]
        public RoundSeriesTitle Title
        {
            set
            {
                this.SetTitle(value);
                InvalidateChart(0u);
            }
            get { return m_title; }
        }
        #endregion

        #region OwnerView

        /// <summary>
        /// Returns owner view.
        /// </summary>
        [Browsable(false), Description("Owner view.")]
        public ElvaRo.WPF.BindableCharting.Views.ViewRound.ViewRoundBase OwnerView
        {
            get { return this.m_owner as ViewRoundBase; }
        }
        #endregion

        #region Visible
        /// <summary>
        /// Is the series visible.
        /// </summary>
        [Description("Is the series visible.")]
        public bool Visible
        {
            set
            {
                this.m_bVisible = value;
                InvalidateChart(0u);
            }
            get { return this.m_bVisible; }
        }
        #endregion

        #region ClipInsideGraph
        /// <summary>
        /// Defines if the series is drawn outside the chart.
        /// </summary>
        [Description("Defines if the series is drawn outside the main chart circle.")]
        public bool ClipInsideGraph
        {
            set
            {
                // OnPropertyChanged is called only when SetDrawOutside reports a change; the stored flag means draw
                // outside, the opposite of the property.
                if (this.SetDrawOutside(!value))
                    InvalidateChart(32u);
            }
            get
            {
                return !this.m_bDrawOutside;
            }
        }
        #endregion

        #region IncludeInAutoFit
        /// <summary>
        /// Defines if the series affect ZoomToFit operations.
        /// </summary>
        [Description("Defines if the series affects ZoomToFit operations.")]
        public bool IncludeInAutoFit
        {
            set
            {
                SetIncludeInAutoFit(value);
            }
            get
            {
                return this.m_bIncludeInAutoFit;
            }
        }

        private bool SetIncludeInAutoFit(bool include)
        {
            // Flag 32 is sent only when the value changes.
            if (this.m_bIncludeInAutoFit != include)
            {
                this.m_bIncludeInAutoFit = include;
                InvalidateChart(32u);
                return true;
            }
            return false;
        }
        #endregion

        #region ShowInLegendBox
        /// <summary>
        /// Enlist the series title text in Legend box of the chart.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        public bool ShowInLegendBox
        {
            set
            {
                this.m_bShowInLegendBox = value;
                // Flag 16 is used for changes that touch the legend or markers, not the plotted
                // data.
                InvalidateChart(16u);
            }
            get
            {
                return this.m_bShowInLegendBox;
            }
        }
        #endregion


        #region AllowMarkerSnapping
        /// <summary>
        /// By default, series can be snapped to by markers. This property
        /// allows you to disable this for any series.
        /// </summary>
        [Description("Defines if the series can be snapped to by markers. ")]
        public bool AllowMarkerSnapping
        {
            get
            {
                return m_bAllowMarkerSnapping;
            }
            set
            {
                if (SetAllowMarkerSnapping(value))
                    InvalidateChart(16u);
            }
        }

        private bool SetAllowMarkerSnapping(bool allow)
        {
            if (this.m_bAllowMarkerSnapping == allow) return false;
            this.m_bAllowMarkerSnapping = allow;
            return true;
        }
        #endregion


        #region CursorTrackEnabled
        /// <summary>
        /// Cursor tracking enabled?
        /// </summary>
        [Description("Cursor tracking enabled.")]
        public bool CursorTrackEnabled
        {
            set
            {
                m_bEnableCursorTracking = value;
                InvalidateChart(0u);
            }
            get { return m_bEnableCursorTracking; }
        }

        #endregion

        #region ValueRangePalette

        /// <summary>
        /// ValueRangePalette.
        /// </summary>
        [Description("Palette for color by Value.")]
        public ValueRangePalette ValueRangePalette
        {
            set
            {
                this.m_palette = value;
                InvalidateChart(48u);
            }
            get
            {
                return m_palette;
            }
        }
        #endregion

        #region ColorStyle

        /// <summary>
        /// Color style.
        /// </summary>
        [Description("Turn on coloring by Value.")]
        public PolarColorStyle ColorStyle
        {
            set
            {
                this.m_ColorStyle = value;
                InvalidateChart(48u);
            }
            get
            {
                return m_ColorStyle;
            }
        }


        #endregion
        #endregion

        #endregion

    }

}
