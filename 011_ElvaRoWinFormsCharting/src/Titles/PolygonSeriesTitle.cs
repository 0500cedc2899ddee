/*
 * Title for a polygon series that starts hidden, red, at zero angle, aligned to the centre of
 * gravity both ways, with a (0,0) offset and a semi-transparent drop shadow. It keeps rendering
 * and UI-side copies of its colour and font; after deserialization the rendering copies are
 * rebuilt from the UI-side ones. Setting Offset or linking the title passes this title on to the
 * offset point through OnLinked. Turning LockAutoPosition on recentres the title on its placement
 * rectangle and clears all offsets; turning it off unlocks dragging and resets the drag data
 * point. Setters notify through Change, AutoPlacement with 1u and the others with 0u.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesPolygon;

namespace ElvaRo.WinForms.Charting.Titles
{
    /// <summary>
    /// Polygon series title class.
    /// </summary>
    [Description("Polygon series title class.")]
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class PolygonSeriesTitle : BorderedFilledTitle
    {
        #region Constructors
        public PolygonSeriesTitle() : this(null) { }
        public PolygonSeriesTitle(IChartNode owner) : base(owner, ResourcesRD.PolygonSeriesTitle) { PolygonSeriesTitleInit(); }

        /// <summary>
        /// Runs after the formatter has restored the fields: m_colorRD is derived from m_colorUI
        /// and m_fontDIP from m_fontRef, so each pair matches again after loading.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_colorRD = ChartUtils.ToColorRD(m_colorUI);
            m_fontDIP = ChartUtils.ToFontDIP(m_fontRef);
        }

     

        private void PolygonSeriesTitleInit()
        {
            m_bVisible = false;
            // The default text comes from the localisation lookup by its numeric key.
            m_strTitleText = LcUtils.LocalizeStr(33239);
            m_dAngle = 0d;
            // Both colour fields are passed by ref, so the rendering colour and its UI counterpart
            // are set in one call.
            ChartTools.SetColor(ref m_colorRD, ColorRD.Red, ref m_colorUI);

            DefaultOffset();
        }
        #endregion
        #region Default variables members

        internal PolygonTitleAlignmentVertical m_enumVertAlign = PolygonTitleAlignmentVertical.CenterOfGravity;
        internal PolygonTitleAlignmentHorizontal m_enumHorizAlign = PolygonTitleAlignmentHorizontal.CenterOfGravity;
        internal PointIntXY m_offset;
        /// <summary>
        /// These three flags take the bool default of false, matching their DefaultValue
        /// attributes.
        /// </summary>
        internal bool m_bLimitInsideGraphMargins;
        internal bool m_bAutoPlacement;
        internal bool m_bLockAutoPosition;

        /// <summary>
        /// Not serialized, so a deserialized title starts with this field at its default value.
        /// </summary>
        [NonSerialized]
        internal TitleAutoPlacementState autoPlacementState;

        #endregion
        #region Property methods
        // don't serialize these because these aren't feasible for serialization as properties and
        // besides their default values don't belong in this class anyway
        [NonSerialized]
        internal PolygonSeriesRef polySeriesRef;

        protected override void Dispose(bool disposing)
        {
            // Only the disposing path disposes the offset; the reference is cleared in both paths
            // before base cleanup.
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
        protected override void CreateFont()
        {
            if (m_fontRef != null) m_fontRef.Dispose();
            // The DIP font comes from the polygon-title resource defaults, and the font reference
            // is then built as an independent instance bound to this node; the old reference is
            // disposed first.
            m_fontDIP = DIPRD.CreateFontFromDefaultsF(ResourcesRD.PolygonSeriesTitle);
            m_fontRef = ChartUtils.CreateIndependentInstance(m_fontDIP, this);
        }
        protected override void CreateShadow()
        {
            base.CreateShadow();
            // Alpha 200 of 255 makes the black shadow partly transparent; the drop shadow is then
            // offset by 1 in both X and Y.
            ChartTools.SetColor(ref m_shadow.m_colorRD, ColorRD.FromArgb(200, ColorRD.Black), ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1; m_shadow.m_offset.m_iY = 1;
        }
        private void InternalSetOffset(PointIntXY v)
        {
            // A replaced point is disposed only when it is a different instance; a non-null point
            // is linked to this title and null is swapped for a fresh (0,0) point.
            if (m_offset != null && m_offset != v) m_offset.Dispose();
            m_offset = v;
            if (m_offset != null)
                m_offset.OnLinked(this);
            else
                DefaultOffset();
        }
        internal override bool OnLinked(IChartNodeInt owner)
        {
            // Any exception from the base or the offset linking is swallowed and reported as
            // false, so a failure here does not reach the caller.
            try
            {
                bool b = base.OnLinked(owner);
                if (m_offset != null) b |= m_offset.OnLinked(this);
                return b;
            }
            catch { return false; }
        }

        /// <summary>
        /// Locking centres the title on m_rectPlacement: for X=100, Width=50, Y=20, Height=10 the
        /// position becomes (125, 25), which is also stored as the mouse start point and passed on
        /// to SetItemDragPosition.
        /// </summary>
        private void InternalSetLockAutoPosition(bool v)
        {
            m_bLockAutoPosition = v;

            if (m_bLockAutoPosition)
            {
                // User and drag offsets are zeroed so the centred position is used without any
                // shift.
                m_iOffsetX = 0; m_iOffsetY = 0;
                m_iDragOffsetX = 0; m_iDragOffsetY = 0;

                m_iPosX = (int) (m_rectPlacement.X + m_rectPlacement.Width/2);
                m_iPosY = (int) (m_rectPlacement.Y + m_rectPlacement.Height/2);

                m_iMouseStartX = m_iPosX;
                m_iMouseStartY = m_iPosY;

                SetItemDragPosition((int)(m_rectPlacement.X + m_rectPlacement.Width/2), (int)(m_rectPlacement.Y + m_rectPlacement.Height / 2), false);
            }
            else
            {
                // Unlocking clears the drag lock and sets the drag data point to NaN in both
                // coordinates.
                m_bDragPositionLocked = false;
                m_dragDataPoint = new PointDouble2D(double.NaN, double.NaN);
            }
        }

        #endregion

        #region Propery
        /// <summary>
        /// Vertical alignment within Y axis.
        /// </summary>
        [Description("Vertical alignment within Y axis.")]
        [DefaultValue(PolygonTitleAlignmentVertical.CenterOfGravity)]
        public PolygonTitleAlignmentVertical VerticalAlign
        {
            get { return m_enumVertAlign; }
            // Each setter stores the value first and then calls Change, so listeners read the new
            // value.
            set { m_enumVertAlign = value; Change(this, this, 0u, ""); }
        }
        /// <summary>
        /// Horizontal alignment within X axis.
        /// </summary>
        [Description("Horizontal alignment within X axis.")]
        [DefaultValue(PolygonTitleAlignmentHorizontal.CenterOfGravity)]
        public PolygonTitleAlignmentHorizontal HorizontalAlign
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
        [DefaultValue(false)]
        public bool LimitInsideGraphMargins
        {
            get { return m_bLimitInsideGraphMargins; }
            set { m_bLimitInsideGraphMargins = value; Change(this, this, 0u, ""); }
        }

        /// <summary>
        /// Place title automatically on chart near the series data.
        /// </summary>
        [Description("Place title automatically on chart near the series data.")]
        [DefaultValue(false)]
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
            // The lock logic runs before the notification, so listeners see the recentred position
            // and cleared offsets.
            set { InternalSetLockAutoPosition(value); Change(this, this, 0u, ""); }
        }
        #endregion
    }
}
