using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.SeriesRound
{
    /// <summary>
    /// PolarSeries base class.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseRound : RoundItemBase, IDisposable, IDDContainer, ILegendBoxObjectContainer
    {

        #region public members

        /// <summary>
        /// Constructor.
        /// </summary>
        protected SeriesBaseRound()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected SeriesBaseRound(ViewRoundBase owner) : base(owner)
        {
            // The owner is kept as m_View. Smith series later overwrite it when they are
            // re-parented.
            m_View = owner;
        }

        /// <summary>
        /// Finds minimum and maximum values from axis X range.
        /// </summary>
        /// <param name="yMin">Mimimum value.</param>
        /// <param name="yMax">Maximum value.</param>
        /// <param name="xRangeMin">Minimum of x value range.</param>
        /// <param name="xRangeMax">Maximum of x value range.</param>
        /// <returns>True if x range measured out from stored points.</returns>
        public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);

        /// <summary>
        /// Dispose series.
        /// </summary>
        /// <param name="disposing">True if disposing is called.</param>
        protected override void Dispose(bool disposing)
        {
            // Child styles are disposed only on an explicit Dispose. The references are still
            // cleared in both cases, so nothing here reaches them after disposal.
            if (disposing)
            {
                if (m_pointStyle != null)
                {
                    m_pointStyle.Dispose();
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

            m_lineStyle = null;
            m_title = null;
            m_pointStyle = null;
            m_palette = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// On deserializztion.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The lock object and the legend entry are not serialized, so they are rebuilt here.
            // The draw data must also be rebuilt.
            m_lockDataPoints = new object();
            m_OwnLegendBox = new LegendBoxObject(this);
            m_bNeedsRDUpdate = true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected virtual void Construct()
        {
            SetDefaultValues_LineStyle();
            SetDefaultValues_PointStyle();
            SetDefaultValues_ColorSchema();
            SetDefaultValues_Title();
            // The legend entry is created last, after the title it may read.
            m_OwnLegendBox = new LegendBoxObject(this);
        }

        /// <summary>
        /// Constructs m_lineStyle property
        /// </summary>
        private void SetDefaultValues_LineStyle()
        {
            m_lineStyle = new LineStyle(this);
            m_lineStyle.m_dWidth = 2;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
        }

        /// <summary>
        /// Constructs m_pointStyle property.
        /// </summary>
        private void SetDefaultValues_PointStyle()
        {
            m_pointStyle = new PointShapeStyle(this);
            ChartTools.SetColor(ref m_pointStyle.m_color1, ColorRD.Red, ref m_pointStyle.m_color1UI);
            ChartTools.SetColor(ref m_pointStyle.m_color2, ColorRD.Black, ref m_pointStyle.m_color2UI);
            m_pointStyle.m_enumLinearGradientDirection = Direction.None;
            m_pointStyle.m_enumShape = Shape.Circle;
            m_pointStyle.m_dHeight = 10;
            m_pointStyle.m_dWidth = 10;

        }
        /// <summary>
        /// Constructs new colorpalette.
        /// </summary>
        private void SetDefaultValues_ColorSchema()
        {
            m_palette = new ValueRangePalette();
        }

        /// <summary>
        /// Constructs m_title property.
        /// </summary>
        private void SetDefaultValues_Title()
        {
            m_title = new RoundSeriesTitle(this, TitleBaseLocation.Series);
            m_title.m_bVisible = false;
            m_title.m_strTitleText = "Series";
            m_title.m_dAngle = 0;
            ChartTools.SetColor(ref m_title.m_colorUI, System.Windows.Media.Colors.Red, ref m_title.m_color);
            ChartTools.SetColor(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
        }

        /// <summary>
        /// Sets series line style.
        /// </summary>
        /// <param name="newLineStyle">New line style.</param>
        private void SetLineStyle(LineStyle newLineStyle)
        {
            m_lineStyle = newLineStyle;
            if (m_lineStyle != null)
            {
                m_lineStyle.UpdateReferencesAndReturnTrueIfRedrawNecessary(this);
            }
            else
            {
                // Assigning null never leaves the series without a style. A fresh default style is
                // created instead.
                SetDefaultValues_LineStyle();
            }
        }


        /// <summary>
        /// Sets color style.
        /// </summary>
        /// <param name="newColorStyle">New color style.</param>
        private void SetColorStyle(PolarColorStyle newColorStyle)
        {
            m_ColorStyle = newColorStyle;
        }
        /// <summary>
        /// Set value range color style.
        /// </summary>
        /// <param name="newPalette">New color scheme.</param>
        private void SetValueRangePalette(ValueRangePalette newPalette)
        {
            m_palette = newPalette;
            if (m_palette != null)
            {
                // A null palette is stored as given, unlike the other setters, which fall back to
                // defaults.
                m_palette = newPalette;
            }
        }
        /// <summary>
        /// Constructs new point shape style settings.
        /// </summary>
        /// <param name="newPointShapeStyle">Point settings.</param>
        private void SetPointShapeStyle(PointShapeStyle newPointShapeStyle)
        {
            m_pointStyle = newPointShapeStyle;
            if (m_pointStyle != null)
            {
                m_pointStyle.UpdateReferencesAndReturnTrueIfRedrawNecessary(this);
            }
            else
            {
                SetDefaultValues_PointStyle();
            }
        }

        /// <summary>
        /// Sets new title.
        /// </summary>
        /// <param name="newTitle">New title.</param>
        private void SetTitle(RoundSeriesTitle newTitle)
        {
            m_title = newTitle;
            if (m_title != null)
            {
                m_title.UpdateReferencesAndReturnTrueIfRedrawNecessary(this);
            }
            else
            {
                SetDefaultValues_Title();
            }
        }

      


        /// <summary>
        /// Defines if series can be snapped to by markers.
        /// </summary>
        /// <param name="value">Can be snapped to?</param>
        /// <returns>True on change.</returns>
        private bool SetAllowMarkerSnapping(bool value)
        {
            // Returns true only on a real change, so the caller invalidates only then.
            if (m_bAllowMarkerSnapping == value)
                return false;

            m_bAllowMarkerSnapping = value;
            return true;
        }

        /// <summary>
        /// Invalidate data.
        /// </summary>
        public virtual void InvalidateData()
        {
            PrecalculatePointCoordinates();
            Invalidate(this, this, (uint)InvalidateType.IT_DATA);
        }

        /// <summary>
        /// Precalculates point coordinates. 
        /// </summary>
        internal void PrecalculatePointCoordinates()
        {
            // Only polar series have positions precalculated here. For other series the call does
            // nothing.
            if (this is SeriesPolar.SeriesBasePolar)
            {
                SeriesPolar.SeriesBasePolar sb = this as SeriesPolar.SeriesBasePolar;

                // The cache only grows, so a shorter point array keeps stale entries past
                // m_iPointCount.
                if (sb.m_PreCalculatedPF.Length < sb.m_aPoints.Length)
                {
                    sb.m_PreCalculatedPF = new PointFloat[sb.m_aPoints.Length];
                }
                for (int i = 0; i < m_iPointCount; i++)
                {
                    sb.m_PreCalculatedPF[i] = (m_axisPolar.ValueToCoord(sb.m_aPoints[i], true)).ToPointF();
                }

                m_bNeedsRDUpdate = true;
                // The old draw buffers are freed because the cached positions no longer match
                // them.
                this.FreeDrawData();
                Invalidate(this, this, 0);
            }
        }

        /// <summary>
        /// Screen event occured. 
        /// </summary>
        /// <param name="iDevice">UI device.</param>
        /// <param name="eEvent">Event type.</param>
        /// <param name="oDXLoc">Location in DIP coordinates.</param>
        /// <param name="bFromOutside">True if event is from parent chart to children.</param>
        /// <param name="bClippedByGraphArea">True if event occurs out of the graph.</param>
        /// <param name="bHighlightIfNear">True - control is highlighted if mouse is near, false - mouse must be over to highlight control.</param>
        /// <returns>True if interaction state changed.</returns>
        internal override bool OnScreenEvent(UserInteractiveDeviceEventArgs iDevice, UserInteractiveDeviceEventType eEvent, DeviceLocation oDXLoc, bool bFromOutside, bool bClippedByGraphArea, bool bHighlightIfNear)
        {
            // With interaction off, no renderer, or a click outside a clipped graph, the state
            // resets to Idle and reports no change.
            if (!UserInteractionEnabled || m_chart == null || m_chart.m_rd == null || ClipInsideGraph && bClippedByGraphArea)
            {
                m_eState = UserInteractiveObject.InteractionState.Idle;
                return false;
            }

            base.OnScreenEvent(iDevice, eEvent, oDXLoc, bFromOutside, bClippedByGraphArea, bHighlightIfNear);

            if (m_eState == UserInteractiveObject.InteractionState.Drag && !m_bDisableItemMove)
            {
                // Releasing the button ends a drag. The item is then marked as moved and a redraw
                // is requested.
                if (eEvent == UserInteractiveDeviceEventType.ButtonClicked ||
                    eEvent == UserInteractiveDeviceEventType.ButtonDoubleClicked ||
                    eEvent == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_eState = UserInteractiveObject.InteractionState.Idle;
                    m_bMoved = true;
                    return true;
                }
            }

            // Any event seen during a drag marks the series as moved.
            m_bMoved |= m_eState == UserInteractiveObject.InteractionState.Drag;
            // Every drag event asks for a redraw, even when the state stayed the same.
            if (m_eState != m_eOldState || m_eState == UserInteractiveObject.InteractionState.Drag)
                return true;

            return false;
        }

        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }
        /// <summary>
        /// Invalidates draw data.
        /// </summary>
        /// <param name="bForceChartDisposalInAddNewMethods">True if chart will be disposed when adding new points to the series.</param>
        internal override void FreeDrawData(bool bForceChartDisposalInAddNewMethods = false)
        {
            m_bNeedsRDUpdate = true;
            RD_1E_POINT_ARRAY.SafeDispose(ref m_RD_fill_data_local);
            RD_1E_POINT_ARRAY.SafeDispose(ref m_RD_stroke_data_local_line);
            RD_1E_POINT_ARRAY.SafeDispose(ref m_RD_points_data_local);
            // Both the local buffers and the id buffers are freed. The legend rectangles are reset
            // so they are measured again.
            FreeDrawDataIDs();
        }
        /// <summary>
        /// Sets m_RD_xxx datas to null
        /// </summary>
        internal override void FreeDrawDataIDs()
        {
            if (m_RD_area_fill_data_id != null) m_RD_area_fill_data_id.FreeResources();
            if (m_RD_points_dataID != null) m_RD_points_dataID.FreeResources();
            if (m_RD_stroke_data_id != null) m_RD_stroke_data_id.FreeResources();
            // The references are nulled after FreeResources, so a second call skips them.
            m_RD_area_fill_data_id = null;
            m_RD_points_dataID = null;
            m_RD_stroke_data_id = null;
            if (m_OwnLegendBox != null)
            {
                m_OwnLegendBox.m_rdRect = RectangleRD.Empty;
                m_OwnLegendBox.m_rdRectPF = RectangleRD.Empty;
            }
        }
        /// <summary>
        /// Determines position over the line.
        /// </summary>
        /// <param name="x">X-position</param>
        /// <param name="y">Y-position</param>
        /// <param name="useDIP">Whether to interprete coordinate in device independent coordinate system.</param>
        /// <returns>True if the position is over the series.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {

            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }
            // DIP coordinates are converted to pixels because the renderer hit-tests in pixels.
            if (useDIP)
                UserInteractiveObject.DxCoords2Pixels(ref x, ref y);
            // With inner-circle clipping, positions inside the cut-out amplitude never hit. With a
            // reversed axis, that means positions beyond the maximum amplitude.
            if ((this is SeriesBasePolar) && (this as SeriesBasePolar).CenterClipping == CenterClipping.InnerCircle)
            {
                if (m_axisPolar.m_bAmplitudeReversed == false &&
                        m_axisPolar.CoordToValue(new PointFloat(x, y), true).Amplitude < m_axisPolar.m_dMinAmplitude ||
                        m_axisPolar.m_bAmplitudeReversed == true &&
                    m_axisPolar.CoordToValue(new PointFloat(x, y), true).Amplitude > m_axisPolar.m_dMaxAmplitude)
                {
                    return false;
                }
            }
            if (m_bPointsVisible)
            {
                // The hit test uses the buffers from the last draw, so it reflects what is shown,
                // not the current data.
                if (m_chart.m_rd.IsXY_OverDataRegion(m_RD_points_data_local, x, y))
                {
                    return true;
                }
            }
            if (m_bLineVisible)
            {
                if (m_chart.m_rd.IsXY_OverDataRegion(m_RD_stroke_data_local_line, x, y))
                {
                    return true;
                }
            }

            // Only area series test their fill region.
            if (this is AreaSeriesPolar)
            {
                if (m_chart.m_rd.IsXY_OverDataRegion(m_RD_fill_data_local, x, y))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Invalidate.
        /// </summary>
        /// <param name="caller">Caller object.</param>
        /// <param name="sender">Who has called caller object.</param>
        /// <param name="uiType">Type of invalidity.</param>
        /// <param name="sStack">Stack trace.</param>
        internal override void Invalidate(object caller, object sender, uint uiType, string sStack = "")
        {
            if (m_chartNode != null)
            {
                // Style and palette changes force both a data rebuild and reloading of the render
                // resources.
                if (sender is PointShapeStyle)
                {
                    uiType |= (uint)InvalidateType.IT_DATA;
                    uiType |= (uint)InvalidateType.IT_RESOURCE;
                }
                else if (sender is LineStyle)
                {
                    uiType |= (uint)InvalidateType.IT_DATA;
                    uiType |= (uint)InvalidateType.IT_RESOURCE;
                }
                else if (sender is PolarColorStyle)
                {
                    uiType |= (uint)InvalidateType.IT_DATA;
                    uiType |= (uint)InvalidateType.IT_RESOURCE;
                }
                else if (sender is ValueRangePalette)
                {
                    uiType |= (uint)InvalidateType.IT_DATA;
                    uiType |= (uint)InvalidateType.IT_RESOURCE;
                }
                else if (sender is RoundAxisTitle)
                {
                    // An axis title change only needs the dimensions measured again.
                    uiType |= (uint)InvalidateType.IT_RD_DIMENSIONS;
                }
            }
            base.Invalidate(this, sender, uiType, sStack);
        }

        internal override bool UpdateReferencesAndReturnTrueIfRedrawNecessary(IChartNodeInt newMaster)
        {
            bool bRet = base.UpdateReferencesAndReturnTrueIfRedrawNecessary(newMaster);
            if (m_lineStyle != null)
            {
                bRet |= m_lineStyle.UpdateReferencesAndReturnTrueIfRedrawNecessary(this);
            }
            if (m_pointStyle != null)
            {
                bRet |= m_pointStyle.UpdateReferencesAndReturnTrueIfRedrawNecessary(this);
            }
            if (m_title != null)
            {
                bRet |= m_title.UpdateReferencesAndReturnTrueIfRedrawNecessary(this);
            }
            // Any reference change marks the draw data for rebuild.
            m_bNeedsRDUpdate |= bRet;
            return bRet;
        }
        #endregion


        #region protected and internal members

        /// <summary>
        /// Parses string using invariant NumberFormatInfo
        /// </summary>
        /// <param name="value">Value to parse</param>
        /// <returns>Parsing result</returns>
        protected double ParseDouble(string value)
        {
            double d = Double.NaN;
            try
            {
                // Commas are turned into dots, so "1,5" and "1.5" both parse as 1.5. A value that
                // already has group commas then fails to parse.
                value = value.Replace(',', '.');
                d = Double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }
            return d;
        }


        /// <summary>
        /// Defines if series range included in configurational zooming or not.
        /// </summary>
        /// <param name="value">True - series is included config zooming else disabled.</param>
        /// <returns>True on modify.</returns>
        private bool SetIncludeInAutoFit(bool value)
        {
            if (m_bIncludeInAutoFit != value)
            {
                m_bIncludeInAutoFit = value;
                Invalidate(this, this, (uint)InvalidateType.IT_DATA);
                return true;
            }
            return false;
        }
       
    
        #endregion

        #region public properties.

        /// <summary>
        /// Line visibility.
        /// </summary>
        [Description("Is line visible or not.")]
        public bool LineVisible
        {
            get
            {
                return m_bLineVisible;
            }
            set
            {
                m_bLineVisible = value;
                // The two flags are added, not OR-ed, which gives the same value only while they
                // are distinct bits.
                Invalidate(this, this, (uint)(InvalidateType.IT_DATA + InvalidateType.IT_CONSTRUCT));
            }
        }
        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
                SetLineStyle(value);
                Invalidate(this, this, (uint)(InvalidateType.IT_DATA + InvalidateType.IT_CONSTRUCT));
            }
        }
        /// <summary>
        /// Point visibility.
        /// </summary>
        [Description("Are points visible or not.")]
        public bool PointsVisible
        {
            get
            {
                return m_bPointsVisible;
            }
            set
            {
                m_bPointsVisible = value;
                Invalidate(this, this, (uint)(InvalidateType.IT_DATA + InvalidateType.IT_CONSTRUCT));
            }
        }
        /// <summary>
        /// Point style.
        /// </summary>
        [Description("Point style.")]
        public PointShapeStyle PointStyle
        {
            get
            {
                return m_pointStyle;
            }
            set
            {
                SetPointShapeStyle(value);
                Invalidate(this, this, (uint)(InvalidateType.IT_DATA + InvalidateType.IT_CONSTRUCT));
            }
        }
        /// <summary>
        /// Value range palette settings.
        /// </summary>
        [Description("Palette for color by Value.")]
        public ValueRangePalette ValueRangePalette
        {
            get
            {
                return m_palette;
            }
            set
            {
                // Unlike SetValueRangePalette, this stores the value straight away, including
                // null.
                m_palette = value;
                Invalidate(this, this, (uint)(InvalidateType.IT_DATA + InvalidateType.IT_CONSTRUCT));
            }
        }
        /// <summary>
        /// Color style settings.
        /// </summary>
        [Description("Turn on coloring by Value.")]
        public PolarColorStyle ColorStyle
        {
            get
            {
                return m_ColorStyle;
            }
            set
            {
                m_ColorStyle = value;
                Invalidate(this, this, (uint)(InvalidateType.IT_DATA + InvalidateType.IT_CONSTRUCT));
            }
        }

        /// <summary>
        /// Point count.
        /// </summary>
        [Description("Point count stored in the Points array.")]
        public int PointCount
        {
            get
            {
                return m_iPointCount;
            }
        }
        /// <summary>
        /// Title settings.
        /// </summary>
        [Description("Series title.")]
        public RoundSeriesTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                SetTitle(value);
                Invalidate(this, this, 0);
            }
        }
        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewRoundBase OwnerView
        {
            get
            {
                return m_chartNode as ViewRoundBase;
            }
        }
        /// <summary>
        /// Series visibility.
        /// </summary>
        [Description("Is the series visible.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;

                Invalidate(this, this, 0);
            }
        }

        /// <summary>
        /// Enables / Disables a series cropped by graph area.
        /// </summary>
        [Description("Defines if the series is drawn outside the main chart circle.")]
        public bool ClipInsideGraph
        {
            get
            {
                return !m_bDrawOutside;
            }
            set
            {
                // Invalidates only when the value actually changed.
                if (SetDrawOutside(!value))
                    Invalidate(this, this, (uint)InvalidateType.IT_DATA);
            }
        }

        /// <summary>
        /// Is point in auto zooming/fitting or not.
        /// </summary>
        [Description("Defines if the series affects ZoomToFit operations.")]
        public bool IncludeInAutoFit
        {
            get
            {
                return m_bIncludeInAutoFit;
            }
            set
            {
                SetIncludeInAutoFit(value);
            }
        }

        /// <summary>
        /// Defines if series enlisted in the legend box of the chart or not.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        public bool ShowInLegendBox
        {
            get
            {
                return m_bShowInLegendBox;
            }
            set
            {
                m_bShowInLegendBox = value;
                Invalidate(this, this, (uint)InvalidateType.IT_CONSTRUCT);
            }
        }

        /// <summary>
        /// Defines if series can be snapped to by markers.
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
                    Invalidate(this, this, (uint)InvalidateType.IT_CONSTRUCT);
            }
        }

        /// <summary>
        /// Enables and disables cursor tracking for the series.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            set
            {
                m_bEnableCursorTracking = value;
                Invalidate(this, this, 0);
            }
        }
        #endregion

        #region internal members

        /// <summary>
        /// RD data containing area fill data.
        /// </summary>
        [NonSerialized]
        internal RD_1E_POINT_ARRAY m_RD_fill_data_local;
        /// <summary>
        /// RD data containing main line point data.
        /// </summary>
        [NonSerialized]
        internal RD_1E_POINT_ARRAY m_RD_stroke_data_local_line;
        /// <summary>
        /// RD data containing point data.
        /// </summary>
        [NonSerialized]
        internal RD_1E_POINT_ARRAY m_RD_points_data_local;
        /// <summary>
        /// Area fill data ID.
        /// </summary>
        [NonSerialized]
        internal RD_1E_POINT_ARRAY m_RD_area_fill_data_id;
        /// <summary>
        /// Point data ID.
        /// </summary>
        [NonSerialized]
        internal RD_1E_POINT_ARRAY m_RD_points_dataID;
        /// <summary>
        /// Stroke data ID.
        /// </summary>
        [NonSerialized]
        internal RD_1E_POINT_ARRAY m_RD_stroke_data_id;

      

        /// <summary>
        /// Static palette coloring.
        /// </summary>
        [NonSerialized]
        internal bool m_bStaticPaletteColoring = false;
        /// <summary>
        /// Owner view.
        /// </summary>
        [NonSerialized]
        protected ViewRoundBase m_View;
        /// <summary>
        /// Point initial size.
        /// </summary>
        protected const int ciPointInitialSize = 0;

      
        /// <summary>
        /// Line style.
        /// </summary>
        internal LineStyle m_lineStyle;
        /// <summary>
        /// Points visible.
        /// </summary>
        internal bool m_bPointsVisible = false;
        /// <summary>
        /// Point shape style.
        /// </summary>
        internal PointShapeStyle m_pointStyle;
        /// <summary>
        /// Point count.
        /// </summary>
        [NonSerialized]
        internal int m_iPointCount = 0;
        /// <summary>
        /// Color style.
        /// </summary>
        internal PolarColorStyle m_ColorStyle;
        /// <summary>
        /// Can markers snap to the series or not.
        /// </summary>
        private bool m_bAllowMarkerSnapping = true;
        /// <summary>
        /// Line visibility.
        /// </summary>
        internal bool m_bLineVisible = true;
        /// <summary>
        /// Locking.
        /// </summary>
        [NonSerialized]
        protected object m_lockDataPoints = new object();



        #endregion
    }
}
