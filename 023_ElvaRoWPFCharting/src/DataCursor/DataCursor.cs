/*
 * Holds the display options of a chart cursor that follows the mouse and draws haircross lines, a
 * tracking point, labels and a result table for the data nearest the pointer. Each display-option
 * setter stores its value and then calls rjxjx(this, this, 0, ""). On each pointer move, the
 * two-argument rjxmi sets rjvpg, rjxnz rebuilds the tracking-point draw data in rjvpe, and rjxoa
 * measures the result table into m_resultTableBounds. rjtte then draws the enabled parts only
 * while rjvpg is true. Several virtual members have empty or fixed-colour bodies that a derived
 * cursor overrides. Style objects and draw data are released through the Set helpers, FreeDrawData
 * and Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.DataCursor
{
    /// <summary>
    /// DataCursor shows information about the closest data value to the mouse cursor.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursor : ChartNode
    {
        #region NODE MEMBERS

        /// <summary>
        /// Automatically snaps to the nearest point in any direction.
        /// </summary>
        [Description("Automatically snaps to the nearest point in any direction.")]
        public bool SnapToNearestDataPoint
        {
            get { return m_bSnapToNearestDataPoint; }
            set { m_bSnapToNearestDataPoint = value; }
        }
        /// <summary>
        /// Backing field for SnapToNearestDataPoint; the two-argument rjxmi passes it as the
        /// snapToNearest argument on every tracking call.
        /// </summary>
        internal bool m_bSnapToNearestDataPoint;

        /// <summary>
        /// Increases performance in real-time applications by updating the cursor less frequently.
        /// </summary>
        [Description("Increases performance in real-time applications by updating the cursor less frequently.")]
        public bool RealTimeTracking
        {
            // Unlike the display flags below, this setter only stores the value and does not call
            // rjxjx.
            get { return m_bRealtimeTracking; }
            set { m_bRealtimeTracking = value; }
        }

        /// <summary>
        /// Shows or hides the axis labels.
        /// </summary>
        [Description("Shows or hides the axis labels.")]
        public bool ShowLabels
        {
            get { return m_bShowLabels; }
            set
            {
                m_bShowLabels = value;
                // Every visual setter in this class follows this pattern: it stores the new value
                // first, so that the value is already in place when rjxjx(this, this, 0, "") runs.
                rjxjx(this, this, 0, "");
            }
        }

        /// <summary>
        /// Shows or hides the color indicator above the result table.
        /// </summary>
        [Description("Shows or hides the color indicator above the result table.")]
        public bool ShowColorIndicator
        {
            get { return m_bShowColorIndicator; }
            set
            {
                m_bShowColorIndicator = value;
                rjxjx(this, this, 0, "");
            }
        }

        /// <summary>
        /// Shows or hides Tag indicator in the result table.
        /// </summary>
        [Description("Shows or hides Tag indicator in the result table.")]
        public bool ShowTag
        {
            get { return m_bShowTag; }
            set { m_bShowTag = value; rjxjx(this, this, 0, ""); }
        }

        /// <summary>
        /// Tag field name in the result table if ShowTag is enabled.
        /// </summary>
        [Description("Tag field name in the result table if ShowTag is enabled.")]
        public String strTag
        {
            get { return m_strTag; }
            // Initialize sets this text to "Tag: ", and it is only used when ShowTag is enabled.
            set { m_strTag = value; rjxjx(this, this, 0, ""); }
        }

        /// <summary>
        /// Shows or hides the tracking point.
        /// </summary>
        [Description("Shows or hides the tracking point.")]
        public bool ShowTrackingPoint
        {
            get { return m_bShowTrackingPoint; }
            set
            {
                m_bShowTrackingPoint = value;
                rjxjx(this, this, 0, "");
            }
        }

        /// <summary>
        /// Shows or hides the haircross lines.
        /// </summary>
        [Description("Shows or hides the haircross lines.")]
        public bool ShowHaircrossLines
        {
            get { return m_bShowHaircross; }
            set
            {
                m_bShowHaircross = value;
                rjxjx(this, this, 0, "");
            }
        }

        /// <summary>
        /// Shows or hides the result table.
        /// </summary>
        [Description("Shows or hides the result table.")]
        public bool ShowResultTable
        {
            get { return m_bShowResultTable; }
            set
            {
                m_bShowResultTable = value;
                rjxjx(this, this, 0, "");
            }
        }

        /// <summary>
        /// Label font.
        /// </summary>
        [Description("Label font.")]
        public WpfFont LabelFont
        {
            get { return m_labelFont; }
            set
            {
                // SetLabelFont disposes the previous font unless the same instance is assigned
                // again, and it rebuilds rjvpc from the new font, or clears rjvpc when the new
                // font is null.
                SetLabelFont(value);
                rjxjx(this, this, 0, "");
            }
        }

        /// <summary>
        /// Customization options for the result table.
        /// </summary>
        [Description("Customization options for the result table.")]
        public ResultTable Results
        {
            get { return m_results; }
            set
            {
                // The previous table is disposed unless it is the same instance, so the node takes
                // ownership of the assigned table.
                SetResults(value);
                rjxjx(this, this, 0, "");
            }
        }

        /// <summary>
        /// DataCursor Visible state.
        /// </summary>
        [Description("DataCursor Visible state.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                // rjvpn also requires this flag, so every other Show flag has no effect while
                // Visible is false. Initialize does not set it.
                m_bVisible = value;
                rjxjx(this, this, 0, "");
            }
        }

        internal bool m_bShowLabels;
        internal bool m_bShowTrackingPoint;
        internal bool m_bShowHaircross;
        internal bool m_bShowResultTable;
        internal bool m_bShowColorIndicator;
        internal bool m_bShowTag;
        internal string m_strTag;
        /// <summary>
        /// The style objects below are owned by this node: the Set helpers dispose a replaced
        /// instance, and Dispose releases whatever is still held.
        /// </summary>
        internal PointShapeStyle m_trackingPointStyle;
        internal Border m_labelBorderStyle;
        internal Fill m_labelFill;
        internal WpfFont m_labelFont;
        internal bool m_bVisible;
        /// <summary>
        /// Initialize does not set this flag; only the RealTimeTracking property writes it.
        /// </summary>
        internal bool m_bRealtimeTracking;
        internal ResultTable m_results;
        
        /// <summary>
        /// rjvpc is excluded from serialization and is rebuilt from m_labelFont in SetLabelFont and
        /// after deserialization.
        /// </summary>
        [NonSerialized] internal xtovt rjvpc;
        [NonSerialized] internal xtozs rjvpd;
        /// <summary>
        /// Draw data for the tracking point; rjxnz builds it by ref through engine.rjoeo, and rjxoc
        /// hands it to engine.rjodw.
        /// </summary>
        [NonSerialized] internal xtozs rjvpe;
        /// <summary>
        /// Written by rjxoa with the table's bottom-left corner at the tracking point, and read by
        /// rjtte when it lays out the table.
        /// </summary>
        [NonSerialized] private RectangleRD m_resultTableBounds;
        /// <summary>
        /// Set by the two-argument rjxmi when the pointer and its resolved plot point both lie
        /// inside the area; rjtte draws nothing while it is false.
        /// </summary>
        [NonSerialized] internal bool rjvpg;

        #endregion

        /// <summary>
        /// Default constructor of DataCursor node.
        /// </summary>
        public DataCursor() : this(null)
        { }

        /// <summary>
        /// True if the tracking is in the series area, false if it is anywhere  within the chart area.
        /// </summary>
        internal bool m_bTrackSeries = true;

        /// <summary>
        /// Look up the closest data in this range. The unit of distance is pixel for 2D 
        /// </summary>
        internal double m_dPixelToleranceForTracking = 20;

        /// <summary>
        /// Constructor of DataCursor node.
        /// </summary>
        /// <param name="owner">Owner of this node.</param>
        public DataCursor(IChartNode owner)
            : base(owner)
        {
            // The public parameterless constructor also reaches this through this(null), so both
            // ways of building the node get the same defaults.
            Initialize();
        }

        private void Initialize()
        {
            // The default tracking point is a rectangle shape whose colours come from
            // DefaultColors.
            m_trackingPointStyle = new PointShapeStyle(this, Shape.Rectangle, DefaultColors.rjqua, DefaultColors.rjqub, DefaultColors.rjquc, DefaultColors.rjqtw, 10, 10, 1, 45, 1, GradientFillPoint.Solid, Direction.None, null);

            m_labelBorderStyle = new Border(this);
            m_labelBorderStyle.m_color1UI = DefaultColors.rjqtw;
            // The UI colour is set first and then converted with ToColorRD, so the two colour
            // fields describe the same colour.
            m_labelBorderStyle.m_color1 = m_labelBorderStyle.m_color1UI.ToColorRD();
            m_labelBorderStyle.m_dWidth = 2;

            // rjvpc must exist before the label font, because the font is produced from it by
            // rjlsz.
            rjvpc = xtpas.rjotf(xtpar.rjqza);
            m_labelFont = rjvpc.rjlsz(this);

            m_labelFill = new Fill(this);
            m_labelFill.m_colorUI = DefaultColors.rjqud;
            m_labelFill.m_color = m_labelFill.m_colorUI.ToColorRD();

            // Haircross, labels, result table, tracking point and colour indicator start enabled,
            // while the tag row starts disabled.
            m_bShowHaircross = true;
            m_bShowLabels = true;
            m_bShowResultTable = true;
            m_bShowTrackingPoint = true;
            m_bShowColorIndicator = true;
            m_bShowTag = false;
            m_strTag = "Tag: ";

            // The result table receives this node as its owner and is created before
            // CompleteInitialization runs.
            m_results = new ResultTable(this);

            CompleteInitialization();
        }

        internal override bool rjxjy(IChartNodeInt owner)
        {
            // The base result is ORed with the result table's own rjxjy result, so the method
            // returns true if either one reports true; the table is passed this node as its owner.
            bool flag = base.rjxjy(owner);
            if (m_results != null)
            {
                flag |= m_results.rjxjy(this);
            }
            return flag;
        }

        private void CompleteInitialization()
        {
        }

        /// <summary>
        /// The base hooks rjxnu and rjxnx do nothing; a derived cursor supplies the behaviour.
        /// </summary>
        internal virtual void rjxnu(bool enabled)
        {
        }

        internal virtual ColorRD rjxnv(ChartNode val)
        {
            // Base colour for the indicator bar above each result row. rjtte asks for it per row
            // with that row's series node.
            return ColorRD.White;
        }

        internal virtual ColorRD rjxnw(ChartNode val)
        {
            // Base text colour for a row when the result table is set to use series title colours;
            // otherwise rjtte uses the table's rjvss colour.
            return ColorRD.Black;
        }

        internal virtual void rjxnx(IRenderingEngine engine)
        {
        }

        internal virtual void FreeDrawData(DisposalType type)
        {
            // Only a StyleChangeAllowed disposal drops both cached draw-data objects through rjokp
            // and nulls them, so that they are built again from the current styles; any disposal
            // type is still forwarded to the result table.
            if (type == DisposalType.StyleChangeAllowed)
            {
                rjvpd.rjokp();
                rjvpe.rjokp();
                rjvpd = null;
                rjvpe = null;
            }
            if (m_results != null)
            {
                m_results.rjqzw(type);
            }
        }

        internal void rjvph(PointShapeStyle style)
        {
            // The old style is disposed only when a different instance replaces it, so assigning
            // the current style again keeps it usable.
            if (m_trackingPointStyle != null && m_trackingPointStyle != style)
            {
                m_trackingPointStyle.Dispose();
            }
            m_trackingPointStyle = style;
        }

        private void SetLabelBorderStyle(Border border)
        {
            if (m_labelBorderStyle != null && m_labelBorderStyle != border)
            {
                m_labelBorderStyle.Dispose();
            }
            m_labelBorderStyle = border;
        }

        private void SetLabelFill(Fill fill)
        {
            if (m_labelFill != null && m_labelFill != fill)
            {
                m_labelFill.Dispose();
            }
            m_labelFill = fill;
        }

        private void SetLabelFont(WpfFont font)
        {
            if (m_labelFont != null && m_labelFont != font)
            {
                m_labelFont.Dispose();
            }
            m_labelFont = font;
            if (m_labelFont != null)
            {
                rjvpc = m_labelFont.rjoml();
            }
            else
            {
                rjvpc = null;
            }
        }

        private void SetResults(ResultTable results)
        {
            if (m_results != null && m_results != results)
            {
                m_results.Dispose();
            }
            m_results = results;
        }

        internal void rjvpm(ChartNode series, string title, string subtitle, List<string> values)
        {
            // Forwards one series row (its title, a subtitle and the value strings) to the result
            // table, which must not be null here.
            m_results.rjvsz(series, title, subtitle, values);
        }

        internal bool rjvpn()
        {
            // Example: with Visible true but every Show flag false the result is false, and with
            // ShowTag alone true and Visible true it is true.
            return (m_bShowLabels || m_bShowHaircross || m_bShowResultTable || m_bShowTrackingPoint || m_bShowColorIndicator || m_bShowTag) && m_bVisible;
        }

        internal virtual void rjxny(IRenderingEngine engine, PointFloat sourcePoint)
        {
        }

        internal virtual void rjxnz(IRenderingEngine engine, PointFloat sourcePoint)
        {
            // When the tracking point is hidden, or the shape is Bitmap but no image is set, the
            // cached draw data is released and nothing is rebuilt.
            if (!m_bShowTrackingPoint || (m_trackingPointStyle.BitmapImage == null && m_trackingPointStyle.m_enumShape == Shape.Bitmap))
            {
                rjvpe.rjokp();
                rjvpe = null;
                return;
            }
            // Construct tracking point
            if (m_trackingPointStyle.m_enumShape == Shape.Bitmap)
            {
                // A bitmap shape is registered with the engine through rjlkc, and the handle is
                // kept in rjlth, when rjlth is negative or engine.rjmrm reports true for it. The
                // old draw data is dropped at the same time.
                if (m_trackingPointStyle.rjlth < 0 || engine.rjmrm(m_trackingPointStyle.rjlth))
                {
                    rjvpe.rjokp();
                    rjvpe = null;
                    m_trackingPointStyle.rjlth = engine.rjlkc(m_trackingPointStyle.rjqpj, m_trackingPointStyle.m_iBitmapAlphaLevel);
                }
            }
            else
            {
                // A non-bitmap shape that still holds a positive rjlth from an earlier bitmap
                // setting calls rjotb on the style and drops the draw data before it is rebuilt.
                if (m_trackingPointStyle.rjlth > 0)
                {
                    m_trackingPointStyle.rjotb();
                    rjvpe.rjokp();
                    rjvpe = null;
                }
            }
            var trackingStyle = m_trackingPointStyle.rjoln();
            // The draw data is built or updated in place through the ref argument, with a single
            // point at sourcePoint.
            engine.rjoeo(ref rjvpe, new PointFloat[] { sourcePoint }, trackingStyle, false, false, null, PointColoringTarget.Off);
        }

        internal virtual void rjxoa(IRenderingEngine engine, PointFloat point)
        {
            // When the table is hidden, m_resultTableBounds keeps its last value, but rjtte also
            // checks the flag and does not use it.
            if (!m_bShowResultTable)
            {
                return;
            }
            // The table is re-owned and then measured; rjoqa, read next, holds the size that rjvtb
            // produced.
            m_results.rjxjy(this);
            m_results.rjvtb(engine);
            SizeFloat tableSize = m_results.rjoqa;
            // The table sits above and to the right of the point. Example: point (100, 200) with a
            // table size of 80×50 gives a rectangle at (100, 150) that is 80 wide and 50 high.
            m_resultTableBounds = new RectangleRD(point.X, point.Y - tableSize.Height, tableSize.Width, tableSize.Height);
        }

        internal virtual PointFloat rjxmi(IRenderingEngine engine, PointFloat point, bool snapToNearest)
        {
            return default(PointFloat);
        }

        internal virtual void rjxmi(IRenderingEngine engine, PointFloat point)
        {
            // Without rjleg no area can be built, so rjvpg keeps its previous value.
            if (rjleg == null)
            {
                return;
            }
            RectangleRD area = new RectangleRD((float)rjleg.rjpjk, (float)rjleg.rjpjl, rjleg.rjqic, rjleg.rjqid);
            // rjvta runs on the result table before the containment test, so it also runs when the
            // pointer is outside the area.
            m_results.rjvta();
            if (!area.rjnoh(point))
            {
                rjvpg = false;
                return;
            }
            // The three-argument overload resolves the plot coordinate. Its base version returns
            // default(PointFloat), which is (0, 0), so a derived cursor is expected to override
            // it.
            PointFloat plotCoor = rjxmi(engine, point, m_bSnapToNearestDataPoint);
            // A NaN X from the overload means no data point was found, so tracking is switched
            // off.
            rjvpg = !float.IsNaN(plotCoor.X);
            if (rjvpg && !area.rjnoh(plotCoor))
            {
                rjvpg = false;
                return;
            }
        }

        /// <summary>
        /// Four placements with four rotated corners each; the array is allocated once and
        /// overwritten on every layout call.
        /// </summary>
        PointFloat[][] m_aRotatingCornerCandidates;

        // Returns the offset point from starting point
        private PointFloat GetTableCornerOffset(double angle, ref RectangleRD bounds, out PointFloat alignment, out PointFloat rotationCenter)
        {
            // Chart boundary
            float boundX = rjleg.rjpce - rjleg.rjpjm - 2;
            // The right and bottom limits lie 2 pixels inside the values taken from rjleg, while
            // the left and top limits lie 1 pixel inside rjpjk and rjpjl.
            float boundY = rjleg.rjpcd - rjleg.rjpjn - 2;

            // Might be bit inaccurate, but this is sufficient
            if (m_aRotatingCornerCandidates == null)
            {
                // Jagged 4×4 storage: one row per candidate placement and one column per corner.
                m_aRotatingCornerCandidates = new PointFloat[4][];
                m_aRotatingCornerCandidates[0] = new PointFloat[4];
                m_aRotatingCornerCandidates[1] = new PointFloat[4];
                m_aRotatingCornerCandidates[2] = new PointFloat[4];
                m_aRotatingCornerCandidates[3] = new PointFloat[4];

            }
            // Placement 0 rotates the four corner points of bounds about bounds.rjojl().
            // Placements 1 to 3 first shift the corners by (W, H), (−W, H) or (−W, 0), then rotate
            // them about Location, rjojj() or rjojk() respectively, all by the same angle.
            m_aRotatingCornerCandidates[0][0] = AxisRoundBase.rjvzz(bounds.rjojl(), bounds.Location, angle);
            m_aRotatingCornerCandidates[0][1] = AxisRoundBase.rjvzz(bounds.rjojl(), bounds.rjojj(), angle);
            m_aRotatingCornerCandidates[0][2] = AxisRoundBase.rjvzz(bounds.rjojl(), bounds.rjojk(), angle);
            m_aRotatingCornerCandidates[0][3] = AxisRoundBase.rjvzz(bounds.rjojl(), bounds.rjojl(), angle);
            m_aRotatingCornerCandidates[1][0] = AxisRoundBase.rjvzz(bounds.Location, bounds.Location + new PointFloat(bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[1][1] = AxisRoundBase.rjvzz(bounds.Location, bounds.rjojj() + new PointFloat(bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[1][2] = AxisRoundBase.rjvzz(bounds.Location, bounds.rjojk() + new PointFloat(bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[1][3] = AxisRoundBase.rjvzz(bounds.Location, bounds.rjojl() + new PointFloat(bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[2][0] = AxisRoundBase.rjvzz(bounds.rjojj(), bounds.Location + new PointFloat(-bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[2][1] = AxisRoundBase.rjvzz(bounds.rjojj(), bounds.rjojj() + new PointFloat(-bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[2][2] = AxisRoundBase.rjvzz(bounds.rjojj(), bounds.rjojk() + new PointFloat(-bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[2][3] = AxisRoundBase.rjvzz(bounds.rjojj(), bounds.rjojl() + new PointFloat(-bounds.Width, bounds.Height), angle);
            m_aRotatingCornerCandidates[3][0] = AxisRoundBase.rjvzz(bounds.rjojk(), bounds.Location + new PointFloat(-bounds.Width, 0), angle);
            m_aRotatingCornerCandidates[3][1] = AxisRoundBase.rjvzz(bounds.rjojk(), bounds.rjojj() + new PointFloat(-bounds.Width, 0), angle);
            m_aRotatingCornerCandidates[3][2] = AxisRoundBase.rjvzz(bounds.rjojk(), bounds.rjojk() + new PointFloat(-bounds.Width, 0), angle);
            m_aRotatingCornerCandidates[3][3] = AxisRoundBase.rjvzz(bounds.rjojk(), bounds.rjojl() + new PointFloat(-bounds.Width, 0), angle);

            // Each placement chosen below pushes the table 4 pixels away from the anchor, with a
            // sign that matches its side.
            float mergin = 4;
            for (int i = 0; i < m_aRotatingCornerCandidates.Length; ++i)
            {
                var candidates = m_aRotatingCornerCandidates[i];
                int fit = 0;
                for (int j = 0; j < candidates.Length; ++j)
                {
                    // fit counts corners strictly inside the limits and stops at the first one
                    // outside, so fit reaches 4 only if all four corners fit.
                    if (rjleg.rjpjk + 1 < candidates[j].X && candidates[j].X < boundX && rjleg.rjpjl + 1 < candidates[j].Y && candidates[j].Y < boundY) ++fit;
                    else break;
                }
                // The first placement that fits wins, in the order 0, 1, 2, 3. Each case pairs an
                // alignment (a 0/1 fraction of width and height) with a margin offset; for
                // example, placement 2 gives alignment (1, 0) and offset (−4, 4).
                if (fit == 4)
                {
                    PointFloat offset;
                    switch (i)
                    {
                        case 0: default: alignment = new PointFloat(0, 1); offset = new PointFloat(mergin, -mergin); break;
                        case 1: alignment = new PointFloat(0, 0); offset = new PointFloat(mergin, mergin); break;
                        case 2: alignment = new PointFloat(1, 0); offset = new PointFloat(-mergin, mergin); break;
                        case 3: alignment = new PointFloat(1, 1); offset = new PointFloat(-mergin, -mergin); break;
                    }
                    // The rotation centre returned is the same point of bounds for every
                    // placement.
                    rotationCenter = bounds.rjojl();
                    return offset;
                }

            }

            // Default is to accept the last one
            alignment = new PointFloat(1, 1);
            // When no placement fits entirely, the caller gets alignment (1, 1) with offset (4,
            // −4).
            rotationCenter = bounds.rjojl();
            return new PointFloat(mergin, -mergin);
        }

        internal virtual void rjxob(IRenderingEngine engine)
        {
        }

        internal virtual void rjxoc(IRenderingEngine engine)
        {
            // Draws the tracking-point data that rjxnz prepared in rjvpe.
            engine.rjodw(rjvpe);
        }

        internal virtual void rjtte(IRenderingEngine engine)
        {
            // rjvpg comes from the last two-argument rjxmi call; when it is false, no cursor part
            // is drawn.
            if (!rjvpg)
            {
                return;
            }
            // Parts are drawn in a fixed order: haircross, tracking point, labels, then the result
            // table on top.
            if (m_bShowHaircross)
            {
                rjxob(engine);
            }
            if (m_bShowTrackingPoint)
            {
                rjxoc(engine);
            }
            if (m_bShowLabels)
            {
                rjxnx(engine);
            }
            // The table is drawn only if it holds at least one row; rjvsv is its row list.
            if (m_bShowResultTable && 0 < m_results.rjvsv.Count)
            {
                // For an Outer border, the box moves right and up by the border width. Example: a
                // width of 2 and a box at (100, 150) give a box at (102, 148).
                float borderWidth = (float)m_results.m_border.m_dWidth;
                RectangleRD boundBox = this.m_resultTableBounds;
                switch (m_results.m_border.m_style)
                {
                    case BorderType.Outer:
                        boundBox.X += borderWidth;
                        boundBox.Y -= borderWidth;
                        break;
                    default:
                        break;
                }
                double rotateAngle = m_results.m_dRotateAngle;
                // The angle is kept in degrees for the engine's rotated shapes and text, and in
                // radians for the point rotations done by AxisRoundBase.rjvzz.
                double angleRad = MathRoutines.DegreesAsRadians(rotateAngle);

                // Picks the placement that keeps the rotated table inside the chart, and returns
                // its margin offset, alignment and rotation centre.
                PointFloat corner = GetTableCornerOffset(angleRad, ref boundBox, out var alignment, out var rotationCenter);
                RectangleRD rotationBound = boundBox;
                rotationBound.X -= rotationBound.Width / 2;
                // Example: a box at (102, 148), 80×50, with a corner offset of (4, −4) gives a
                // rotation rectangle located at (102 − 40 + 4, 148 + 25 − 4) = (66, 169).
                rotationBound.Y += rotationBound.Height / 2; // mind that this is rotation point
                rotationBound.Location += corner;

                // Border
                if (engine is xtoyl)
                {
                    // Background and border are drawn through rjleg as one rotated rectangle. An
                    // xtoyl engine uses rjqfu, while any other engine uses rjpzw with an extra
                    // false argument.
                    rjleg.rjqfu(rotationBound, alignment, m_results.m_backGround, false, RectangleRD.Empty, rotateAngle, m_results.m_border.m_style, (float)borderWidth, m_results.m_border.m_color1, m_results.m_border.m_color2);
                }
                else
                {
                    rjleg.rjpzw(rotationBound, alignment, m_results.m_backGround, false, RectangleRD.Empty, rotateAngle, m_results.m_border.m_style, (float)borderWidth, m_results.m_border.m_color1, m_results.m_border.m_color2, false);
                }

                // Text drawing
                PointFloat textPnt = boundBox.Location;
                // The text origin moves left by alignment.X widths and down by (1 − alignment.Y)
                // heights, then in by the padding. Example: alignment (1, 0) with a box 80×50
                // moves it 80 left and 50 down.
                textPnt.X -= (alignment.X * boundBox.Width);
                textPnt.Y += ((1 - alignment.Y) * boundBox.Height);
                textPnt.X += (float)m_results.m_padding.Left;
                textPnt.Y += (float)m_results.m_padding.Top;
                PointFloat temPnt = textPnt;
                PointFloat temPnt2 = textPnt;
                AxisRoundBase.rjvzz(rotationCenter, ref temPnt, angleRad);
                PointFloat writeAlign = new PointFloat(0.5f, 0.5f);

                // The left text column is remembered so that each row and group can return to it
                // after values have been stepped to the right.
                float x = textPnt.X;
                for (int i = 0; i < m_results.rjvsv.Count; i++)
                {
                    ResultTable.oqobq item = m_results.rjvsv[i];
                    // The row rectangle keeps the measured size from rjvth, spans the table width
                    // minus the left and right padding, and gets 8 extra pixels of height.
                    RectangleRD itemRect = item.rjvth;
                    itemRect.X = x;
                    itemRect.Y = textPnt.Y;
                    itemRect.Width = (float)(boundBox.Width - m_results.m_padding.Left - m_results.m_padding.Right);
                    itemRect.Height += 8;
                    // The indicator bar is as wide as the whole table and a quarter of the padded
                    // row height; for example, a row 16 high becomes 24 and gets a bar 6 high.
                    SizeFloat indicatorSize = new SizeFloat(boundBox.Width, itemRect.Height / 4);

                    ColorRD textColor = ColorRD.Transparent;
                    if (m_results.m_bUseSeriesTitleColor)
                    {
                        // With series title colours, each row asks the virtual rjxnw for its
                        // series colour; otherwise every row uses the table-wide rjvss colour.
                        textColor = rjxnw(item.rjont);
                    }
                    else
                    {
                        textColor = m_results.rjvss;
                    }


                    // Title
                    temPnt = itemRect.Location + new PointFloat(itemRect.Size.Width / 2, itemRect.Size.Height / 2);
                    // The indicator centre sits above the row's centre by half the row height plus
                    // the top padding. Like every drawn point here, it is rotated about
                    // rotationCenter by angleRad and then shifted by corner, so that it follows
                    // the rotated border.
                    temPnt2 = new PointFloat(temPnt.X, temPnt.Y - (float)m_results.m_padding.Top - itemRect.Size.Height / 2);
                    AxisRoundBase.rjvzz(rotationCenter, ref temPnt, angleRad);
                    temPnt += corner;

                    if (m_bShowColorIndicator)
                    {
                        ColorRD indicatorColor = rjxnv(item.rjont);

                        AxisRoundBase.rjvzz(rotationCenter, ref temPnt2, angleRad);
                        temPnt2 += corner;
                        // The bar is drawn as a solid rectangle centred on its point, because
                        // writeAlign is (0.5, 0.5), and it takes the same rotation as the table.
                        engine.rjxcj(writeAlign, temPnt2, indicatorSize, indicatorColor, indicatorColor, ellipsoid.Rectangle, rotateAngle, FillingMode.Solid, 0, indicatorColor, indicatorColor);
                    }
                    textPnt.X = x;
                    // Resets the row back to the left column and moves it down 2 pixels before the
                    // title text.
                    textPnt.Y += 2;


                    // Data
                    temPnt = textPnt + new PointFloat(itemRect.Size.Width / 2, itemRect.Size.Height / 2);
                    // The row title is placed at the centre of its rectangle, then rotated and
                    // offset like the border.
                    AxisRoundBase.rjvzz(rotationCenter, ref temPnt, angleRad);
                    temPnt += corner;
                    xtovi titleText = new xtovi(this, null, item.rjnyb, temPnt, m_results.rjvst, textColor, TextAlignHor.Left, TextAlignHor.Left, rotateAngle, ref itemRect);
                    // rjnow is cleared after construction, before the text is handed to the
                    // engine.
                    titleText.rjnow = RectangleRD.Empty;
                    engine.rjoeq(titleText);

                    // The bottom of the title rectangle becomes the top end of this row's vertical
                    // separator.
                    float vertiCh = itemRect.Bottom;

                    // Subtracting 2 here cancels the earlier +2, so the row advances by exactly
                    // the padded title height.
                    textPnt.Y += itemRect.Height - 2;
                    // When rjvtc reports true for this row, only its title is drawn, with no
                    // groups, separator or divider.
                    if (!m_results.rjvtc(i))
                    {
                        textPnt.Y += 2;
                        float halfOfValueOffset = x ;

                        // rjvti is the horizontal space kept for the subtitle column before the
                        // value columns start.
                        float temOffSetX = item.rjvti ;
                        foreach (var group in item.rjvtg)
                        {
                            // Example for one group: with a start X of 10, rjvti of 30 and a
                            // ValueOffset of V, the subtitle is drawn at 14, the first value at 48
                            // + V and the second at 52 + 2V.
                            halfOfValueOffset = textPnt.X ;
                            textPnt.X = halfOfValueOffset + 4;

                            // subtitle
                            RectangleRD lefSizeUpToText = engine.rjoeu(group.rjvtd, m_results.rjvsu);
                            temPnt = (textPnt + new PointFloat(lefSizeUpToText.Width / 2, lefSizeUpToText.Height / 2));
                            AxisRoundBase.rjvzz(rotationCenter, ref temPnt, angleRad);
                            temPnt += corner;
                            xtovi sutitle = new xtovi(this, null, group.rjvtd, temPnt, m_results.rjvsu, textColor, TextAlignHor.Left, TextAlignHor.Left, rotateAngle, ref lefSizeUpToText);
                            engine.rjoeq(sutitle);
                            textPnt.X += temOffSetX;

                            for (int j = 0; j < group.Values.Count; ++j)
                            {
                                lefSizeUpToText = engine.rjoeu(group.Values[j], m_results.rjvsu);
                                textPnt.X += (ResultTable.ValueOffset + 4);
                                temPnt = (textPnt + new PointFloat(lefSizeUpToText.Width / 2, lefSizeUpToText.Height / 2));
                                AxisRoundBase.rjvzz(rotationCenter, ref temPnt, angleRad);
                                temPnt += corner;
                                sutitle = new xtovi(this, null, group.Values[j], temPnt, m_results.rjvsu, textColor, TextAlignHor.Left, TextAlignHor.Left, rotateAngle, ref lefSizeUpToText);
                                engine.rjoeq(sutitle);
                            }
                            // After its values, each group moves down by its own height, rjvte,
                            // and X returns to the group's starting column.
                            textPnt.Y += group.rjvte;
                            textPnt.X = halfOfValueOffset;

                        }

                        // Vertical line
                        halfOfValueOffset += temOffSetX + ResultTable.ValueOffset;
                        // The separator stands at the last group's start X plus rjvti plus
                        // ValueOffset (40 + V in the example above). It runs from the title bottom
                        // down to the current Y, at half the border width. If the row has no
                        // groups, the start X stays at the left column.
                        PointFloat lineStart = new PointFloat(halfOfValueOffset, vertiCh);
                        PointFloat lineEnd = new PointFloat(halfOfValueOffset, textPnt.Y);
                        AxisRoundBase.rjvzz(rotationCenter, ref lineStart, angleRad);
                        AxisRoundBase.rjvzz(rotationCenter, ref lineEnd, angleRad);
                        lineStart += corner;
                        lineEnd += corner;
                        engine.rjxck(new PointFloat[] { lineStart, lineEnd }, (float)(borderWidth / 2.0), LineStyle.Solid, 1, ArrowEnds.None, m_results.m_border.m_color1.Color, MarkerConnectionStyle.NoLine);
                        textPnt.Y += 2;
                        // A horizontal divider is drawn only between rows; for example, three rows
                        // get dividers after rows 0 and 1 but not after the last one.
                        if (1 < m_results.rjvsv.Count && i < (m_results.rjvsv.Count - 1))
                        {
                            // Horizontal line
                            lineStart = new PointFloat(itemRect.X, textPnt.Y);
                            lineEnd = new PointFloat(itemRect.Right, textPnt.Y);
                            AxisRoundBase.rjvzz(rotationCenter, ref lineStart, angleRad);
                            AxisRoundBase.rjvzz(rotationCenter, ref lineEnd, angleRad);
                            lineStart += corner;
                            lineEnd += corner;
                            engine.rjxck(new PointFloat[] { lineStart, lineEnd }, (float)(borderWidth / 2.0), LineStyle.Solid, 1, ArrowEnds.None, m_results.m_border.m_color1.Color, MarkerConnectionStyle.NoLine);
                        }



                    }
                }
            }

        }

        /// <summary>
        /// Releases all the memory reserved by this <see cref="DataCursor"/> instance.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed members are disposed only when disposing is true; the references below are
            // cleared in either case before the base node is disposed.
            if (disposing)
            {
                if (m_trackingPointStyle != null)
                {
                    // rjotb runs on the tracking-point style before Dispose, as in rjxnz when a
                    // non-bitmap shape still holds a positive rjlth.
                    m_trackingPointStyle.rjotb();
                    m_trackingPointStyle.Dispose();
                }
                if (m_labelBorderStyle != null)
                {
                    m_labelBorderStyle.Dispose();
                }
                if (m_labelFill != null)
                {
                    m_labelFill.Dispose();
                }
                if (m_labelFont != null)
                {
                    m_labelFont.Dispose();
                }
                if (m_results != null)
                {
                    m_results.Dispose();
                }
                if (rjvpd != null)
                {
                    rjvpd.Dispose();
                }
                if (rjvpe != null)
                {
                    rjvpe.Dispose();
                }
            }
            m_trackingPointStyle = null;
            m_labelBorderStyle = null;
            m_labelFill = null;
            m_labelFont = null;
            m_results = null;
            rjvpd = null;
            rjvpe = null;
            base.Dispose(disposing);
        }

        #region DESERIALIZATION

        /// <summary>
        /// Runs after deserialization. Because rjvpc is not serialized, it is rebuilt from the
        /// restored font.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializedRestore(StreamingContext context)
        {

            rjvpc = m_labelFont.rjoml();
            // Tracking starts off, so nothing is drawn until the next two-argument rjxmi call
            // finds the pointer inside the area.
            rjvpg = false;
        }

        #endregion

        /// <summary>
        /// Overridden. Returns a string that represents the current object.
        /// </summary>
        ///
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return "";
        }

    }
}
