/*
 * Provides the shared base for round-chart series: it owns the line, point, title and palette
 * styles, a legend-box entry, the render-buffer handles and the visibility and interaction flags.
 * Derived constructors call Construct to build default styles and the legend entry. Each property
 * setter stores its value and then calls InvalidateData with a flag mask. The InvalidateData
 * override adds bits that depend on which child object caused the change and then forwards the
 * call up the chart tree. FreeDrawData releases the render buffers and sets m_fRedrawRequested,
 * and IsPositionOver hit-tests the mouse against those same buffers. Subclasses supply the
 * geometry calculation and the X-range query.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Ancillaries;
using ElvaRo.WinForms.Charting.Palette;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Views.ViewRound;

namespace ElvaRo.WinForms.Charting.SeriesRound
{
	/// <summary>
	/// PolarSeries base class.
	/// </summary>
	[Serializable]
	[Description("PolarSeries base class.")]

    public abstract class SeriesBaseRound : DraggableObject, IDDContainer, ILegendBoxObjectContainer
	{
        #region Fields

        /// <summary>
        /// Stored inverted: ClipInsideGraph returns its negation, so the default false means the
        /// series is clipped to the chart circle.
        /// </summary>
        bool m_bDrawOutside = false;

        /// <summary>
        /// These render handles are excluded from serialization, so a deserialized series starts
        /// without them. FreeDrawData and FreeDrawTitleData release them, and IsPositionOver tests
        /// against them.
        /// </summary>
        [NonSerialized]
        internal RenderDataIds m_areaIDs;
        [NonSerialized]
        internal RenderDataIds m_polylineMainIDs;
        [NonSerialized]
        internal RenderDataIds m_pointsIDs;
        [NonSerialized]
        internal RenderDataIds m_imageIDText;
        [NonSerialized]
        internal RenderDataIds m_imageIDTextShadow;
        [NonSerialized]
        internal RenderDataIds m_areaBackgroundIDLast;
        /// <summary>
        /// Not serialized, so OnDeserialized builds a new one. It can be null before Construct runs
        /// and after Dispose.
        /// </summary>
        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;
        /// <summary>
        /// DataInvalidate clears this flag to mark the computed geometry as stale.
        /// </summary>
        [NonSerialized]
        internal bool m_fIsPolarChartCalculated;
        /// <summary>
        /// Only the owner constructor sets this field. OwnerView reads m_parent instead.
        /// </summary>
        [NonSerialized]
        protected ViewRoundBase m_View;

        protected const int ciPointInitialSize = 0;

        internal LineStyle m_lineStyle;
        internal bool m_bPointsVisible;
        internal PointShapeStyle m_pointStyle;
        /// <summary>
        /// Counts the valid entries in a subclass's point array, which can be shorter than the
        /// array's capacity.
        /// </summary>
        [NonSerialized]
        internal int m_iPointCount;
        internal int m_iAssignPolarAxisIndex;
        internal RoundSeriesTitle m_title;
        internal ValueRangePalette m_palette;
        internal PolarColorStyle m_ColorStyle;
        internal string m_strUnitsText;

        bool m_bAllowMarkerSnapping = true;
        bool m_bIncludeInAutoFit = true;
        internal bool m_bShowInLegendBox = true;

        [NonSerialized]
        internal bool m_fRedrawRequested = true;
        internal bool m_bLineVisible = true;
        internal string m_strLegendBoxValuesFormat = "^n";

        /// <summary>
        /// The Smith subclass sets this to the mean screen coordinate of the points, and only when
        /// the title is visible.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pointValueAverage;
        
        /// <summary>
        /// The lock object is not serialized, so OnDeserialized must recreate it; locking on the
        /// null it would otherwise hold throws ArgumentNullException.
        /// </summary>
        [NonSerialized]
        protected object m_lockDataPoints = new object();
        #endregion Fields

        #region Events

        /// <summary>
        /// Returns the series' legend object, which can be null before Construct or after Dispose.
        /// A null series throws NullReferenceException.
        /// </summary>
        public static implicit operator LegendBoxObject(SeriesBaseRound s)
        {
            return s.m_legendBoxObject;
        }
        LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
        {
            return m_legendBoxObject;
        }

        #endregion Events

        #region Constructor
        /// <summary>
        /// Leaves m_View null and relies on the field initializers for the default flags.
        /// </summary>
        protected SeriesBaseRound()
        {
        }

        /// <summary>
        /// Reassigns the same defaults that the field initializers set and records the owner as
        /// m_View.
        /// </summary>
        protected SeriesBaseRound(ViewRoundBase owner)
            : base(owner)
        {
            m_bAllowMarkerSnapping = true;
            m_bIncludeInAutoFit = true;
            m_bShowInLegendBox = true;
            m_fRedrawRequested = true;
            m_bLineVisible = true;
            m_strLegendBoxValuesFormat = "^n";
            m_lockDataPoints = new object();
            m_View = owner;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the owned styles and the legend entry only when disposing is true, but clears
        /// all five references in either case. After this the getters return null, and the Smith
        /// OnRangeChanged returns early on null styles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_pointStyle != null)
                {
                    m_pointStyle.Dispose();
                }

                if (m_legendBoxObject != null)
                {
                    m_legendBoxObject.Dispose();
                }

                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }

                if (m_title != null)
                {
                    m_title.Dispose();
                }

                if (m_palette != null)
                {
                    m_palette.Dispose();
                }
            }

            m_legendBoxObject = null;
            m_lineStyle = null;

            m_title = null;
            m_pointStyle = null;
            m_palette = null;
            
            base.Dispose(disposing);
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Serialization skips constructors and field initializers, so the non-serialized lock and
        /// legend entry are rebuilt here, and a redraw is requested because no render buffers exist
        /// yet.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_lockDataPoints = new object();

            m_legendBoxObject = new LegendBoxObject(this);
            m_fRedrawRequested = true;
        }

        /// <summary>
        /// The Smith subclass always returns false with NaN bounds.
        /// </summary>
        public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);

        /// <summary>
        /// Builds the default line, point, title and palette objects, then builds the legend entry
        /// last. Derived constructors call this; the base constructors do not.
        /// </summary>
        protected virtual void Construct()
        {
            CreateLineStyle();
            CreatePointStyle();
            CreatePalette();
            CreateTitle();

            m_legendBoxObject = new LegendBoxObject(this);
        }

        /// <summary>
        /// The default line is 2 units wide with normal antialiasing.
        /// </summary>
        void CreateLineStyle()
        {
            m_lineStyle = new LineStyle(this);
            m_lineStyle.m_dWidth = 2;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
        }

        /// <summary>
        /// The default marker is a 10 by 10 circle using red and black colors with no linear
        /// gradient.
        /// </summary>
        void CreatePointStyle()
        {
            m_pointStyle = new PointShapeStyle(this);
            ChartTools.SetColorFromRD(ref m_pointStyle.m_colorGradient1, ColorRD.Red, ref m_pointStyle.m_color1UI);
            ChartTools.SetColorFromRD(ref m_pointStyle.m_colorGradient2, ColorRD.Black, ref m_pointStyle.m_color2UI);
            m_pointStyle.m_enumLinearGradientDirection = Direction.None;
            m_pointStyle.m_enumShape = Shape.Circle;
            m_pointStyle.m_dHeight = 10;
            m_pointStyle.m_dWidth = 10;
        }

        void CreatePalette()
        {
            m_palette = new ValueRangePalette();
        }

        /// <summary>
        /// The default title is hidden and carries placeholder text in red. It has a drop shadow of
        /// black at alpha 200, offset by 1,1.
        /// </summary>
        void CreateTitle()
        {
            m_title = new RoundSeriesTitle(this, StackOrder.ObjectInsideAxis);
            m_title.m_bVisible = false;
            m_title.m_strTitleText = "SERIES TITLE";

            m_title.m_dAngle = 0.0;
            ChartTools.SetColorFromUI(ref m_title.m_colorUI, Color.Red, ref m_title.m_colorRD);

            ChartTools.SetColorFromRD(ref m_title.m_shadow.m_colorRD, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
        }
        #endregion

        #region Property fast access

        /// <summary>
        /// A null value is replaced by a fresh default style. A non-null value is re-parented to
        /// this series, so its later changes reach this series' InvalidateData.
        /// </summary>
        void Property_Set_LineStyle(LineStyle newValue)
        {
            m_lineStyle = newValue;
            if (m_lineStyle != null)
            {
                m_lineStyle.MarkDependencyAndUpdateParentHeadership(this);
            }
            else
            {
                CreateLineStyle();
            }
        }

        void Property_Set_ColorStyle(PolarColorStyle newValue)
        {
            m_ColorStyle = newValue;
        }

        /// <summary>
        /// Unlike the other style setters, null is stored as null and no default palette is
        /// created, and the palette is not re-parented.
        /// </summary>
        void Property_Set_Palette(ValueRangePalette newValue)
        {
            m_palette = newValue;
            if (m_palette != null)
            {
                m_palette = newValue;
            }
        }


        void Property_Set_PointStyle(PointShapeStyle newValue)
        {
            m_pointStyle = newValue;
            if (m_pointStyle != null)
            {
                m_pointStyle.MarkDependencyAndUpdateParentHeadership(this);
            }
            else
            {
                CreatePointStyle();
            }
        }

        void Property_Set_TitleStyle(RoundSeriesTitle newValue)
        {
            m_title = newValue;
            if (m_title != null)
            {
                m_title.MarkDependencyAndUpdateParentHeadership(this);
            }
            else
            {
                CreateTitle();
            }
        }

        /// <summary>
        /// Returns whether the value changed, so AllowMarkerSnapping invalidates only on a real
        /// change.
        /// </summary>
        bool Property_Set_AllowMarkerSnapping(bool newValue)
        {
            if (newValue == m_bAllowMarkerSnapping)
            {
                return false;
            }

            m_bAllowMarkerSnapping = newValue;
            return true;
        }

        #endregion

        #region Methods

        #region Invalidation
        /// <summary>
        /// Clears the calculated flag first and then issues the 32u notification that the inline
        /// comment marks as a repaint.
        /// </summary>
        public virtual void InvalidateData()
        {
            DataInvalidate();
            InvalidateData(this, this, 32u, "");   //repaint
        }
        #endregion Invalidation


        /// <summary>
        /// Only marks the geometry as stale and sends no notification.
        /// </summary>
        internal void DataInvalidate()
        {
            m_fIsPolarChartCalculated = false;
        }

        /// <summary>
        /// Generates precalculated draw data for this polar series
        /// </summary>
        /// <param name="yOffset">Series title image total height offset</param>
        internal abstract void PolarCalculateIfNeeded(double yOffset);


        #region UserInteraction
        /// <summary>
        /// The &amp;&amp; binds tighter than ||, so the last guard reads ClipInsideGraph &amp;&amp;
        /// dataObjectHit. In any guarded case the state is reset to Idle and ownership is declined.
        /// </summary>
        internal override bool TakeOwnership(UserInteractiveDeviceEventArgs eiaiObject, UserInteractiveDeviceEventType eidetObject, PointInt pMouse, bool dblClk, bool dataObjectHit, bool bIsOutsideGraph)
        {
            if (!m_bUserInteraction || m_chart == null || m_chart.m_rd == null || ClipInsideGraph && dataObjectHit)
            {
                m_interactionState = InteractionState.Idle;
                return false;
            }

            base.TakeOwnership(eiaiObject, eidetObject, pMouse, dblClk, dataObjectHit, bIsOutsideGraph);

            //Set flag when returning from drag
            if (m_interactionState == InteractionState.Drag && !m_bDragTitle)
            {
                if (eidetObject == UserInteractiveDeviceEventType.ButtonClicked || eidetObject == UserInteractiveDeviceEventType.ButtonDoubleClicked || eidetObject == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = InteractionState.Idle;
                    m_bReturnedFromDrag = true;
                    return true;
                }
            }
            // The flag accumulates with |=, so it stays set across events once a drag has been
            // seen.
            m_bReturnedFromDrag |= m_interactionState == InteractionState.Drag;

            // Claims the event when the interaction state changed during this call, or while a
            // drag continues.
            return m_interactionState != m_interactionStateOld || m_interactionState == InteractionState.Drag;
        }
        #endregion

        #region IDDContainer

        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }
        #endregion

        /// <summary>
        /// Requests a redraw, frees the area, line and point buffers, and then frees the title
        /// buffers.
        /// </summary>
        internal virtual void FreeDrawData(bool bLight = false)
        {
            m_fRedrawRequested = true;

            RenderDataIds.FreeBuffer(ref m_areaIDs);
            RenderDataIds.FreeBuffer(ref m_polylineMainIDs);
            RenderDataIds.FreeBuffer(ref m_pointsIDs);
            
            FreeDrawTitleData();
        }

        /// <summary>
        /// Each title buffer is freed and then nulled. The legend rectangles are reset to Empty.
        /// </summary>
        internal virtual void FreeDrawTitleData()
        {
            ChartHelpers.FreeBuffer(m_imageIDText);
            ChartHelpers.FreeBuffer(m_imageIDTextShadow);
            ChartHelpers.FreeBuffer(m_areaBackgroundIDLast);

            m_imageIDText = null;
            m_imageIDTextShadow = null;
            m_areaBackgroundIDLast = null;

            if (m_legendBoxObject != null)
            {
                m_legendBoxObject.m_boxRect = RectangleRD.Empty;
                m_legendBoxObject.m_boxRectWithMargins = RectangleRD.Empty;
            }
        }


        #region Hit testing

        /// <summary>
        /// Tests in a fixed order: inner-circle clipping, then points (if visible), then the line
        /// (if visible), then the area buffer (only for area polar series). The first hit wins.
        /// </summary>
        public override bool IsPositionOver(Int32 x, Int32 y, bool useDIP=false)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }
            if (useDIP)
            {
                // DIP coordinates are converted to render pixels before any test runs.
                UserInteractiveObject.CalculateFromDipToPixel(ref x, ref y); //"DIP" px to internal render px
            }
            //When the area around the origin in a polar chart is cut off, check if the mouse coordinate is within the visible area
            if (this is SeriesBasePolar && (this as SeriesBasePolar).CenterClipping == CenterClipping.InnerCircle)
            {
                // On a non-reversed axis with minimum amplitude 10, a position that maps to
                // amplitude 4 lies in the cut-off centre and returns false. On a reversed axis the
                // test uses the maximum amplitude instead.
                if (m_polarAxis.m_bAmplitudeReversed == false && m_polarAxis.CoordToValue(new PointFloat(x, y), true).Amplitude < m_polarAxis.m_dMinAmplitude ||
                    m_polarAxis.m_bAmplitudeReversed && m_polarAxis.CoordToValue(new PointFloat(x, y), true).Amplitude > m_polarAxis.m_dMaxAmplitude)
                {
                    return false;
                }
            }

            if (m_bPointsVisible)
            {
                if (m_chart.m_rd.TestIntersection(m_pointsIDs, x, y))
                {
                    return true;
                }
            }

            if (m_bLineVisible)
            {
                if (m_chart.m_rd.TestIntersection(m_polylineMainIDs, x, y))
                {
                    return true;
                }
            }

            if (this is SeriesPolar.AreaSeriesPolar)
            {
                if (m_chart.m_rd.TestIntersection(m_areaIDs, x, y))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
        #region Property change invalidation

        /// <summary>
        /// The extra bits apply only while the series has a parent. For example, a LineStyle cause
        /// with flags 0 becomes 96 (32 | 64), and a RoundAxisTitle cause ORs in 2. The call is
        /// always forwarded with this series as the sender.
        /// </summary>
        internal override void InvalidateData(object sender, object cause
            , uint iFlags, string strMsg)
        {
            if (m_parent != null)
            {
                if (cause is PointShapeStyle)
                {
                    iFlags |= 32u | 64u;
                }
                else if (cause is LineStyle)
                {
                    iFlags |= 32u | 64u;
                }
                else if (cause is PolarColorStyle)
                {
                    iFlags |= 32u | 64u;
                }
                else if (cause is ValueRangePalette)
                {
                    iFlags |= 32u | 64u;
                }
                else if (cause is RoundAxisTitle)
                {
                    iFlags |= 2u;
                }
            }
            base.InvalidateData(this, cause, iFlags, strMsg);
        }

        #endregion

        /// <summary>
        /// Re-parents the line, point and title styles to this series. The results are ORed
        /// together, so any change sets m_fRedrawRequested.
        /// </summary>
        internal override bool MarkDependencyAndUpdateParentHeadership(IChartNodeInt newParent)
        {
            bool bRes = base.MarkDependencyAndUpdateParentHeadership(newParent);

            if (m_lineStyle != null)
            {
                bRes |= m_lineStyle.MarkDependencyAndUpdateParentHeadership(this);
            }
            if (m_pointStyle != null)
            {
                bRes |= m_pointStyle.MarkDependencyAndUpdateParentHeadership(this);
            }
            if (m_title != null)
            {
                bRes |= m_title.MarkDependencyAndUpdateParentHeadership(this);
            }

            m_fRedrawRequested |= bRes;
            return bRes;
        }

        #endregion

        #region Util stuff


        /// <summary>
        /// Converts commas to dots and parses with the invariant culture, so "3,5" yields 3.5. Any
        /// failure returns NaN, including "1,000.5" (which becomes "1.000.5") and a null value,
        /// whose Replace throws inside the try.
        /// </summary>
        protected double ParseDouble(string value)
        {
            double dblVal = double.NaN;
            try
            {
                value = value.Replace(',', '.');
                dblVal = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            { }

            return dblVal;
        }
        #endregion

        #region Properties

        #region Marker snapping
        /// <summary>
        /// Returns true and requests a redraw only when the value changes.
        /// </summary>
        bool Property_Set_DrawOutside(bool newValue)
        {
            if (m_bDrawOutside != newValue)
            {
                m_bDrawOutside = newValue;
                m_fRedrawRequested = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Invalidates with 32u only on change. The public setter discards the return value.
        /// </summary>
        bool Property_Set_IncludeInAutoFit(bool newValue)
        {
            if (m_bIncludeInAutoFit != newValue)
            {
                m_bIncludeInAutoFit = newValue;
                InvalidateData(this, this, 32u, "");
                return true;
            }

            return false;
        }
        #endregion

        #region Common



        /// <summary>
        /// The setter invalidates with 48u (32u plus 16u) even when the value is unchanged.
        /// </summary>
        [Description("Is line visible or not.")]
        [DefaultValue(true)]
        public bool LineVisible
        {
            get { return m_bLineVisible; }
            set
            {
                m_bLineVisible = value;
                InvalidateData(this, this, 48u, "");
            }
        }



        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get { return m_lineStyle; }
            // Assigning null installs a new default line style rather than storing null.
            set
            {
                Property_Set_LineStyle(value);
                InvalidateData(this, this, 48u, "");
            }
        }


        /// <summary>
        /// Are points visible or not.
        /// </summary>
        [Description("Are points visible or not.")]
        [DefaultValue(false)]
        public bool PointsVisible
        {
            get { return m_bPointsVisible; }
            set
            {
                m_bPointsVisible = value;
                InvalidateData(this, this, 48u, "");
            }
        }

        /// <summary>
        /// Point style.
        /// </summary>
        [Description("Point style.")]
        public PointShapeStyle PointStyle
        {
            get { return m_pointStyle; }
            set
            {
                // Assigning null installs a new default point style.
                Property_Set_PointStyle(value);
                InvalidateData(this, this, 48u, "");
            }
        }

        /// <summary>
        /// Palette for color by Value.
        /// </summary>
        [Description("Palette for color by Value.")]
        public ValueRangePalette ValueRangePalette
        {
            get { return m_palette; }
            // Stores the value directly, with the same effect as Property_Set_Palette: null stays
            // null.
            set
            {
                m_palette = value;
                InvalidateData(this, this, 48u, "");
            }
        }

        /// <summary>
        /// Turn on coloring by Value.
        /// </summary>
        [Description("Turn on coloring by Value.")]
        public PolarColorStyle ColorStyle
        {
            get { return m_ColorStyle; }
            set
            {
                m_ColorStyle = value;
                InvalidateData(this, this, 48u, "");
            }

        }

        /// <summary>
        /// Point count stored in the Points array.
        /// </summary>
        [Description("Point count stored in the Points array.")]
        public int PointCount
        {
            // Read-only here; subclasses change it through their point-editing methods.
            get { return m_iPointCount; }
        }

        /// <summary>
        /// Series title.
        /// </summary>
        [Description("Series title.")]
        public RoundSeriesTitle Title
        {
            get { return m_title; }
            set
            {
                // Null creates a default title. Title changes are sent with flag value 0.
                Property_Set_TitleStyle(value);
                InvalidateData(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewRoundBase OwnerView
        {
            // Returns null when the parent is not a ViewRoundBase.
            get { return m_parent as ViewRoundBase; }
        }

        /// <summary>
        /// Is the series visible.
        /// </summary>
        [Description("Is the series visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                InvalidateData(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Defines if the series is drawn outside the main chart circle.
        /// </summary>
        [Description("Defines if the series is drawn outside the main chart circle.")]
        [DefaultValue(true)]
        public bool ClipInsideGraph
        {
            get { return !m_bDrawOutside; }
            set
            {
                // Invalidates only when the inverted flag actually changes.
                if (Property_Set_DrawOutside(!value))
                {
                    InvalidateData(this, this, 32u, "");
                }
            }
        }
        /// <summary>
        /// Defines if the series affects ZoomToFit operations.
        /// </summary>
        [Description("Defines if the series affects ZoomToFit operations.")]
        [DefaultValue(true)]
        public bool IncludeInAutoFit
        {
            get { return m_bIncludeInAutoFit; }
            set
            {
                Property_Set_IncludeInAutoFit(value);
            }
        }
        #endregion


        #region Visuals

        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        [DefaultValue(true)]
        public bool ShowInLegendBox
        {
            get { return m_bShowInLegendBox; }
            set
            {
                m_bShowInLegendBox = value;
                // Always notifies with 16u, even when the value is unchanged.
                InvalidateData(this, this, 16u, "");
            }
        }


        /// <summary>
        /// Defines if the series can be snapped to by markers. 
        /// </summary>
        [Description("Defines if the series can be snapped to by markers. ")]
        [DefaultValue(true)]
        public bool AllowMarkerSnapping
        {
            get { return m_bAllowMarkerSnapping; }
            set
            {
                // Invalidates with 16u only when the value actually changes.
                if (Property_Set_AllowMarkerSnapping(value))
                {
                    InvalidateData(this, this, 16u, "");
                }
            }
        }

        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            set
            {
                m_bEnableCursorTracking = value;
                // The Smith cursor lookup returns NaN while this is false.
                InvalidateData(this, this, 0u, "");
            }
        }

        #endregion


        #endregion Properties
    }
}
