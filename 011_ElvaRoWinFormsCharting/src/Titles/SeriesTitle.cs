/*
 * Base title for XY series: starts hidden, red, at zero angle, left and vertically centred, with
 * auto placement and margin limiting on, a (0,0) offset and a semi-transparent drop shadow.
 * Locking the auto position and dragging both turn screen coordinates into data values through the
 * owning series' X and Y axes, falling back to the chart's first X or Y axis only in design mode.
 * Locking stores the result in seriesTitleDataPoint, while a drag stores it in m_dragDataPoint and
 * marks the drag position locked. Setters notify through Change, AutoPlacement with 1u and the
 * others with 0u.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting.Titles
{
    /// <summary>
    /// Series title class. It's a base class for most of series titles.
    /// </summary>
    [Description("Series title class. It's a base class for most of series titles.")]
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class SeriesTitle : BorderedFilledTitle
    {
        #region Constructors
        /// <summary>
        /// Both public constructors pass the generic series-title resource to the internal
        /// constructor.
        /// </summary>
        public SeriesTitle() : this(null, ResourcesRD.SerieseGenericTitle) { }
        public SeriesTitle(IChartNode owner) : this(owner, ResourcesRD.SerieseGenericTitle) { }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the rendering colour from the UI-side colour once fields are restored;
            // unlike the polygon title, the font is not rebuilt here.
            m_colorRD = ChartUtils.ToColorRD(m_colorUI);
        }

        internal SeriesTitle(IChartNode owner, ResourcesRD res) : base(owner, res)
        {
            SeriesTitleInit();
        }
        private void SeriesTitleInit()
        {
            m_bVisible = false;
            m_strTitleText = LcUtils.LocalizeStr(33381);
            m_dAngle = 0d;
            ChartTools.SetColor(ref m_colorRD, ColorRD.Red, ref m_colorUI);
            // These repeat the field initialisers, so the alignment is Left and Center whichever
            // order the initialisation runs in.
            m_enumHorizAlign = AlignmentHorizontal.Left;
            m_enumVertAlign = AlignmentVertical.Center;

            DefaultOffset();
        }
        #endregion

        #region Default variables members
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Left;
        /// <summary>
        /// Unlike the polygon title, margin limiting and auto placement default to true here.
        /// </summary>
        internal bool m_bLimitInsideGraphMargins = true;
        internal bool m_bAutoPlacement = true;

        internal PointIntXY m_offset;

        internal bool m_bLockAutoPosition;

        /// <summary>
        /// Not serialized, so a deserialized title starts with this field at its default value.
        /// </summary>
        [NonSerialized]
        internal TitleAutoPlacementState autoPlacementState;
        #endregion

        #region Property methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_offset != null)
                m_offset.Dispose();
            m_offset = null;

            base.Dispose(disposing);
        }

        private void DefaultOffset()
        {
            if (m_offset != null) m_offset.Dispose();
            m_offset = new PointIntXY(this, 0, 0);
        }

        protected override void CreateShadow()
        {
            base.CreateShadow();
            // Alpha 200 of 255 gives a partly transparent black shadow, offset by 1 in both X and
            // Y.
            ChartTools.SetColor(ref m_shadow.m_colorRD, ColorRD.FromArgb(200, ColorRD.Black), ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1; m_shadow.m_offset.m_iY = 1;
        }

        private void InternalSetOffset(PointIntXY v)
        {
            // A replaced point is disposed only when it is a different instance; null is swapped
            // for a fresh (0,0) point.
            if (m_offset != null && m_offset != v) m_offset.Dispose();
            m_offset = v;
            if (m_offset != null)
                m_offset.OnLinked(this);
            else
                DefaultOffset();
        }

        /// <summary>
        /// Locking acts only when m_rectTextPlacement is not empty; otherwise just the flag
        /// changes. For X=100, Width=50, Y=20, Height=10 the position becomes (126, 25), also
        /// stored as the mouse start point.
        /// </summary>
        private void InternalSetLockAutoPosition(bool v)
        {
            m_bLockAutoPosition = v;

            if (m_bLockAutoPosition)
            {
                if (m_rectTextPlacement != RectangleRD.Empty)
                {
                    m_iOffsetX = 0; m_iOffsetY = 0;
                    m_iDragOffsetX = 0; m_iDragOffsetY = 0;
                    // The X centre has 1 added to it, unlike the Y centre.
                    m_iPosX = (int)(m_rectTextPlacement.X + 1 + m_rectTextPlacement.Width / 2);
                    m_iPosY = (int)(m_rectTextPlacement.Y + m_rectTextPlacement.Height / 2);
                    // The Y position is recomputed with Math.Round, which replaces the truncated
                    // value from the line above.
                    double ytmp = m_rectTextPlacement.Height / 2;
                    double tmp_res = m_rectTextPlacement.Y + ytmp;
                    m_iPosY = (int)System.Math.Round(tmp_res);
                    m_iMouseStartX = m_iPosX;
                    m_iMouseStartY = m_iPosY;

                    // coordinates
                    double xvalue, yvalue;
                    // Data values are computed only for an XY series owner; for other owners
                    // seriesTitleDataPoint keeps its previous value.
                    if (m_ownerNode is SeriesBaseXY)
                    {
                        SeriesBaseXY seriesXY = m_ownerNode as SeriesBaseXY;

                        // Both values stay 0 when no axis can be found, for example outside design
                        // mode with no series axis.
                        xvalue = yvalue = 0;
                        // The series' own axis is used first; the chart's first X axis is used
                        // only in design mode and when the view has at least one X axis.
                        if (seriesXY.m_axisX != null)
                            seriesXY.m_axisX.CoordToValue(m_iPosX, out xvalue, false, false);
                        else if (ChartUtils.IsDesignMode(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null && m_chart.m_viewXY.m_listXAxes.Count > 0)
                            m_chart.m_viewXY.m_listXAxes[0].CoordToValue(m_iPosX, out xvalue, false, false);

                        if (seriesXY.m_axisY != null)
                            seriesXY.m_axisY.CoordToValue(m_iPosY, out yvalue, false);
                        else if (ChartUtils.IsDesignMode(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null && m_chart.m_viewXY.m_listYAxes.Count > 0)
                            m_chart.m_viewXY.m_listYAxes[0].CoordToValue(m_iPosY, out yvalue, false);

                        seriesTitleDataPoint = new DataPointXY(xvalue, yvalue);
                    }
                }
            }
            else
            {
                // Unlocking clears the drag lock and sets the title data point to NaN in both
                // coordinates.
                m_bDragPositionLocked = false;
                seriesTitleDataPoint = new DataPointXY(double.NaN, double.NaN);
            }
        }

        // this gets called in SetItemDragPosition when user is dragging a series
        // title and posXY is the current mouse coordinates

        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // The base positioning runs first, then the drag is marked locked whatever
            // FinalPosition is.
            base.SetItemDragPosition(x, y, FinalPosition);
            m_bDragPositionLocked = true;

            if (m_ownerNode is SeriesBaseXY)
            {
                SeriesBaseXY seriesXY = m_ownerNode as SeriesBaseXY;

                // Values stay 0 when neither the series axis nor the design-mode fallback axis is
                // available.
                double xvalue = 0d, yvalue = 0d;
                if (seriesXY.m_axisX != null) seriesXY.m_axisX.CoordToValue(x, out xvalue, false, false);
                else if (ChartUtils.IsDesignMode(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null && m_chart.m_viewXY.m_listXAxes.Count > 0)
                    m_chart.m_viewXY.m_listXAxes[0].CoordToValue(x, out xvalue, false, false);

                if (seriesXY.m_axisY != null) seriesXY.m_axisY.CoordToValue(y, out yvalue, false);
                else if (ChartUtils.IsDesignMode(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null && m_chart.m_viewXY.m_listYAxes.Count > 0) 
                    m_chart.m_viewXY.m_listYAxes[0].CoordToValue(y, out yvalue, false);

                // The mouse position turned into data values is kept as the drag data point.
                m_dragDataPoint = new PointDouble2D(xvalue, yvalue);
            }
            else throw new Exception(LcUtils.LocalizeStr(33431) + m_ownerNode.ToString());
        }

        internal override bool OnLinked(IChartNodeInt owner)
        {
            bool b = base.OnLinked(owner);
            // The result is true if either the base or the offset linking returned true.
            if (m_offset != null) b |= m_offset.OnLinked(this);

            return b;
        }
        #endregion

        #region OverrideMethods
        public override string ToString() { return ""; }

        #endregion
        #region property methods
        /// <summary>
        /// Vertical alignment within Y axis.
        /// </summary>
        [Description("Vertical alignment within Y axis.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get { return m_enumVertAlign; }
            set { m_enumVertAlign = value; Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// Horizontal alignment within X axis.
        /// </summary>
        [Description("Horizontal alignment within X axis.")]
        [DefaultValue(AlignmentHorizontal.Left)]
        public AlignmentHorizontal HorizontalAlign
        {
            get { return m_enumHorizAlign; }
            set { m_enumHorizAlign = value; Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// Title offset of its aligned position.
        /// </summary>
        [Description("Title offset of its aligned position.")]
        public PointIntXY Offset
        {
            get { return m_offset; }
            set { InternalSetOffset(value); Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// If set, limits text inside graph margins area.
        /// </summary>
        [Description("If set, limits text inside graph margins area.")]
        [DefaultValue(true)]
        public bool LimitInsideGraphMargins
        {
            get { return m_bLimitInsideGraphMargins; }
            set { m_bLimitInsideGraphMargins = value; Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// Place title automatically on chart near the series data.
        /// </summary>
        [Description("Place title automatically on chart near the series data.")]
        [DefaultValue(true)]
        public bool AutoPlacement
        {
            get { return m_bAutoPlacement; }
            // AutoPlacement passes 1u to Change where the other setters pass 0u.
            set { m_bAutoPlacement = value; Change(this, this, 1u, ""); }
        }

        /// <summary>
        /// Lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title.
        /// </summary>
        [Description("Lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title.")]
        [DefaultValue(false)]
        public bool LockAutoPosition
        {
            get { return m_bLockAutoPosition; }
            // The lock logic runs before the notification, so listeners see the updated position
            // and data point.
            set { InternalSetLockAutoPosition(value); Change(this, this, 0u, "");  }
        }
        #endregion
    }
}
