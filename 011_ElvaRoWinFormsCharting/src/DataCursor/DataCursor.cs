/*
 * Tracks the chart data value nearest the mouse and draws it as a cross-hair, a tracking-point
 * symbol, labels and a rotatable result table. EvaluateResultTable first decides whether the
 * pointer, and the point EvaluateResultPoint derives from it, both fall inside the plot area, and
 * records that in m_hasResult. DrawTrackingPoint caches the symbol in a display list, and
 * DrawResultTable measures the table and stores its bounds. DrawAll then replays these parts, so
 * it must run after those calls in each frame. The node owns its styles, font and result table:
 * the setters and Dispose release any instance they replace.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    /// <summary>
    /// DataCursor class for LanneRen®.
    /// </summary>
    /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="ClassDescription"]/*' />
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursor : ChartNode
    {
        #region fields

        #region serializable
        /// <summary>
        /// Serializable user settings. These are plain fields without change notification; the
        /// public properties further down wrap them.
        /// </summary>
        internal bool m_bSnapToNearestDataPoint;
        internal bool m_bShowLabels;
        internal bool m_bShowTrackingPoint;
        internal bool m_bShowHaircross;
        internal bool m_bShowResultTable;

        /// <summary>
        /// The color indicator is the strip drawn above each category of the result table. The tag
        /// flag and m_strTag feed the table's optional tag field.
        /// </summary>
        internal bool m_bShowColorIndicator;
        internal bool m_bShowTag;
        internal string m_strTag;

        /// <summary>
        /// Owned style objects. They are disposed when replaced through the private setters and
        /// again in Dispose.
        /// </summary>
        internal PointShapeStyle m_trackingPointStyle;
        internal Border m_labelBorderStyle;
        internal Fill m_labelFill;
        internal Font m_labelFont;

        /// <summary>
        /// Init never sets this flag, so it keeps its default of false. IsActive therefore reports
        /// false until Visible is set to true.
        /// </summary>
        internal bool m_bVisible;
        internal bool m_bRealtimeTracking;
        /// <summary>
        /// Holds the categories, tag/value rows, border, padding and rotation that DrawAll lays
        /// out.
        /// </summary>
        internal ResultTable m_results;
        #endregion
        #region non-serializable
        /// <summary>
        /// Rendering caches are excluded from serialization and are rebuilt after load: m_fontRD in
        /// OnDeserialized, and the display lists on the next draw.
        /// </summary>
        [NonSerialized]
        internal FontRD m_fontRD;
        [NonSerialized]
        internal DisplayListLevel m_TrackingPointLabel;
        [NonSerialized]
        internal DisplayListLevel m_trackingPointValueIndicatorDL = null;
        [NonSerialized]
        private ElvaRo.RenderingDefinitions.RectangleRD m_resultTableBounds;
        /// <summary>
        /// Set by EvaluateResultTable. DrawAll draws nothing while it is false.
        /// </summary>
        [NonSerialized]
        internal bool m_hasResult;
        #endregion

        /// <summary>
        /// A 4x4 buffer of rotated corner candidates. It is allocated on first use and overwritten
        /// on every call to GetRotatingCornerCandidate, so no new arrays are created per frame.
        /// </summary>
        private ElvaRo.RenderingDefinitions.PointFloat[][] m_aRotatingCornerCandidates;

        #endregion fields

        #region Construction

        /// <summary>
        /// Default[constructor].
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="DataCursorDefaultCS"]/*' />
        public DataCursor()
            : this(null)
        {
        }

        internal bool m_bTrackSeries = true;
        internal double m_dPixelToleranceForTracking = 20;
        /// <summary>
        /// [Constructor].
        /// </summary>
        /// <param name="owner">The parent component that owns this object.</param>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="DataCursorCS"]/*' />
        public DataCursor(IChartNode owner)
            : base(owner)
        {
            // Init fills in every default style and flag, so both constructors produce a fully
            // usable node.
            Init();
        }

        /// <summary>
        /// Builds the default look: a rectangular tracking point, a label border of width 2, a
        /// label font and fill, and all display flags on except the tag. Each UI color gets its
        /// rendering copy (…RD) derived right away, because drawing code reads the RD fields, not
        /// the UI ones.
        /// </summary>
        private void Init()
        {
            m_trackingPointStyle = new PointShapeStyle(
                this,
                Shape.Rectangle,
                DefaultColors.DataCursorFill1,
                DefaultColors.DataCursorFill2,
                DefaultColors.DataCursorFill3,
                DefaultColors.DataCursorBorder,
                10,
                10,
                1d,
                45,
                1,
                GradientFillPoint.Solid,
                Direction.None,
                null);
            // The border keeps two color forms. The rendering form m_color1RD must be derived from
            // m_color1UI whenever the UI color changes, as the next two lines do.
            m_labelBorderStyle = new Border(this);
            m_labelBorderStyle.m_color1UI = DefaultColors.DataCursorBorder;
            m_labelBorderStyle.m_color1RD = m_labelBorderStyle.m_color1UI.GetRenderingData();
            m_labelBorderStyle.m_dWidth = 2;
            // The rendering font is created first, and the System.Drawing Font is then derived
            // from it, so the two describe the same font.
            m_fontRD = FontRDFactory.Create(DefaultFontType.Label);

            m_labelFont = m_fontRD.ToFont(this);

            m_labelFill = new Fill(this);
            m_labelFill.m_colorUI = DefaultColors.DataCursorLabelFill1;
            m_labelFill.m_colorRD = m_labelFill.m_colorUI.GetRenderingData();
            m_bShowHaircross = true;
            m_bShowLabels = true;
            m_bShowResultTable = true;
            m_bShowTrackingPoint = true;

            m_bShowColorIndicator = true;
            m_bShowTag = false;
            m_strTag = "Tag";

            // The result table is created with this node as owner, so ResolveReferences and
            // Dispose can cascade to it.
            m_results = new ResultTable(this);
            Init2();
        }

        /// <summary>
        /// Resolves this node's references, then those of the result table. The changed flags are
        /// OR-ed together, so a change in either one is reported.
        /// </summary>
        internal override bool ResolveReferences(IChartNodeInt owner)
        {
            // resolve self
            bool bChanged = base.ResolveReferences(owner);
            // resolve sub-items
            if (m_results != null)
            {
                bChanged |= m_results.ResolveReferences(this);
            }
            return bChanged;
        }

        #endregion construction

        #region initialisations
        private void Init2()
        {
        }
        #endregion initialisations

        #region override serialisation

        internal virtual void PrepareReset(bool anim)
        {
        }


        #endregion override serialisation

        #region override rendering

        /// <summary>
        /// Base color source for the result table. DrawAll uses it to fill each category's color
        /// indicator strip. Derived types can return a color that depends on the caller.
        /// </summary>
        internal virtual ElvaRo.RenderingDefinitions.ColorRD GetResultTableBackgroundColor(ChartNode caller)
        {
            return ElvaRo.RenderingDefinitions.ColorRD.White;
        }

        /// <summary>
        /// DrawAll uses this color for category and row text only when the table's
        /// m_bUseSeriesTitleColor is set. Otherwise it uses the table's m_fontColor.
        /// </summary>
        internal virtual ElvaRo.RenderingDefinitions.ColorRD GetResultTableTextColor(ChartNode caller)
        {
            return ElvaRo.RenderingDefinitions.ColorRD.Black;
        }

        internal virtual void DrawLabels(ElvaRo.RenderingEngine.IRenderingEngine eng)
        {
        }
        /// <summary>
        /// At DataLevel.Full, the two cached display lists are disposed and cleared so they are
        /// rebuilt on the next draw. The result table receives the same level whatever that level
        /// is.
        /// </summary>
        internal virtual void FreeDrawData(DataLevel level)
        {
            if (level == DataLevel.Full)
            {
                if (m_TrackingPointLabel != null)
                {
                    m_TrackingPointLabel.Dispose();
                }
                if (m_trackingPointValueIndicatorDL != null)
                {
                    m_trackingPointValueIndicatorDL.Dispose();
                }
                m_TrackingPointLabel = null;
                m_trackingPointValueIndicatorDL = null;
            }
            if (m_results != null)
            {
                m_results.FreeDrawData(level);
            }
        }
        /// <summary>
        /// Swaps in a new tracking-point style and disposes the old one, unless the same instance
        /// is passed again. After the call this node owns the style passed in.
        /// </summary>
        internal void SetPointStyle(PointShapeStyle style)
        {
            if (m_trackingPointStyle != null && m_trackingPointStyle != style)
            {
                m_trackingPointStyle.Dispose();
            }
            m_trackingPointStyle = style;
        }

        /// <summary>
        /// Same ownership rule as SetPointStyle: a different old border is disposed, and passing
        /// the current instance keeps it.
        /// </summary>
        private void SetLabelBorderStyle(Border border)
        {
            if (m_labelBorderStyle != null && m_labelBorderStyle != border)
            {
                m_labelBorderStyle.Dispose();
            }
            m_labelBorderStyle = border;
        }

        /// <summary>
        /// Replaces the label fill and disposes the previous fill only if it is a different object.
        /// </summary>
        private void SetLabelFill(Fill fill)
        {
            if (m_labelFill != null && m_labelFill != fill)
            {
                m_labelFill.Dispose();
            }
            m_labelFill = fill;
        }

        /// <summary>
        /// Replaces the label font, disposing a different previous font. m_fontRD is rebuilt from
        /// the new font, or set to null when the font is null, so the two never disagree.
        /// </summary>
        private void SetLabelFont(Font font)
        {
            if (m_labelFont != null && m_labelFont != font)
            {
                m_labelFont.Dispose();
            }
            m_labelFont = font;
            if (m_labelFont != null)
            {
                m_fontRD = m_labelFont.ToFontRD();
            }
            else
            {
                m_fontRD = null;
            }
        }

        /// <summary>
        /// Replaces the result table and disposes the old one if it differs. A null value is
        /// accepted, but DrawAll and DrawResultTable use m_results without a null check.
        /// </summary>
        private void SetResultBackground(ResultTable background)
        {
            if (m_results != null && m_results != background)
            {
                m_results.Dispose();
            }
            m_results = background;
        }

        /// <summary>
        /// Clears all current fields and sets the given set of fields
        /// </summary>
        internal void SetFields(ChartNode owner, string strXTitle, string strYTitle, System.Collections.Generic.List<string> fields)
        {
            // Delegates to the result table. Per the summary above, the table's existing fields
            // are replaced by the given list.
            m_results.SetFields(owner, strXTitle, strYTitle, fields);
        }

        internal bool IsActive()
        {
            // Active means visible and at least one visual part enabled. For example, Visible true
            // with all six show flags false gives false.
            return (m_bShowLabels || m_bShowHaircross || m_bShowResultTable || m_bShowTrackingPoint
                || m_bShowColorIndicator || m_bShowTag)
                && m_bVisible;
        }

        internal virtual void DrawQueryTrackingPoint(ElvaRo.RenderingEngine.IRenderingEngine eng, ElvaRo.RenderingDefinitions.PointFloat pos)
        {
        }

        /// <summary>
        /// Keeps the tracking-point display list consistent with the current style, then passes
        /// that list by ref to DrawPictogram at pos. DrawTrackingPoints later replays the same
        /// field. Whenever the list could be out of date, it is disposed first.
        /// </summary>
        internal virtual void DrawTrackingPoint(ElvaRo.RenderingEngine.IRenderingEngine eng, ElvaRo.RenderingDefinitions.PointFloat pos)
        {
            // With the tracking point switched off, the cached list is dropped, so a later
            // DrawTrackingPoints gets a null list instead of an old symbol.
            if (m_bShowTrackingPoint == false)
            {
                if (m_trackingPointValueIndicatorDL != null)
                {
                    m_trackingPointValueIndicatorDL.Dispose();
                    m_trackingPointValueIndicatorDL = null;
                }
                return;
            }
            // Bitmap used as symbol -> call GetBmpHandle
            if ((m_trackingPointStyle.BitmapImage == null && m_trackingPointStyle.m_enumShape == Shape.Bitmap))
            {
                if (m_trackingPointValueIndicatorDL != null)
                {
                    m_trackingPointValueIndicatorDL.Dispose();
                    m_trackingPointValueIndicatorDL = null;
                }
                return;
            }

            if (m_trackingPointStyle.m_enumShape == Shape.Bitmap)
            {
                // A negative index means no handle has been generated yet. An engine that reports
                // the handle invalid also needs a new one. In both cases the list built with the
                // old handle is discarded before a handle is generated from the bitmap and its
                // alpha level.
                if (m_trackingPointStyle.m_bmpHandleIndex < 0 || eng.IsBitmapHandleInvalid(m_trackingPointStyle.m_bmpHandleIndex))
                {
                    if (m_trackingPointValueIndicatorDL != null)
                    {
                        m_trackingPointValueIndicatorDL.Dispose();
                        m_trackingPointValueIndicatorDL = null;
                    }
                    m_trackingPointStyle.m_bmpHandleIndex = eng.GenerateCustomSize(m_trackingPointStyle.m_bmpImage, m_trackingPointStyle.m_iBitmapAlphaLevel);
                }
            }
            // Bitmaphandle not needed -> release if used previously
            else if (m_trackingPointStyle.m_bmpHandleIndex >= 0)
            {
                m_trackingPointStyle.ReleaseBmpHandle();
                if (m_trackingPointValueIndicatorDL != null)
                {
                    m_trackingPointValueIndicatorDL.Dispose();
                    m_trackingPointValueIndicatorDL = null;
                }
            }

            // The style is converted to its rendering form on each call, so style edits show up on
            // the next draw.
            XYStyleRD style = m_trackingPointStyle.GetPointStyleXYPictor();
            eng.DrawPictogram(ref m_trackingPointValueIndicatorDL, new ElvaRo.RenderingDefinitions.PointFloat[] { pos }, style, false, false, null, PointColoringTarget.Off);
        }

        /// <summary>
        /// Only measures here; DrawAll does the drawing. References are resolved before measuring
        /// so the table sees current data. The stored bounds end at pos.Y: for pos (200,150) and a
        /// measured size of 80x40, the bounds are X 200, Y 110, W 80, H 40.
        /// </summary>
        internal virtual void DrawResultTable(ElvaRo.RenderingEngine.IRenderingEngine eng, ElvaRo.RenderingDefinitions.PointFloat pos)
        {
            if (m_bShowResultTable == false)
            {
                return;
            }
            // measure bounding rectangle required by the result table to be drawn
            m_results.ResolveReferences(this);
            m_results.MeasureRendering(eng);
            ElvaRo.RenderingDefinitions.SizeFloat size = m_results.m_size;
            m_resultTableBounds = new ElvaRo.RenderingDefinitions.RectangleRD(pos.X, pos.Y - size.Height, size.Width, size.Height);
        }

        /// <summary>
        /// Virtual hook that maps the pointer position dr to the result point, optionally snapped
        /// to the nearest data point. EvaluateResultTable treats a NaN X in the returned point as
        /// "no result".
        /// </summary>
        internal virtual ElvaRo.RenderingDefinitions.PointFloat EvaluateResultPoint(ElvaRo.RenderingEngine.IRenderingEngine eng, ElvaRo.RenderingDefinitions.PointFloat dr, bool snapToNearestData)
        {
            return new ElvaRo.RenderingDefinitions.PointFloat();
        }

        /// <summary>
        /// Decides whether there is a result for the pointer position dr and stores that in
        /// m_hasResult. The table is cleared first, so a miss leaves it empty rather than showing
        /// old values.
        /// </summary>
        internal virtual void EvaluateResultTable(ElvaRo.RenderingEngine.IRenderingEngine eng, ElvaRo.RenderingDefinitions.PointFloat dr)
        {
            // The plot area runs from the left and top margins and spans the graph width and
            // height. For example, margins 40/20 with a 300x200 graph give the area X 40, Y 20, W
            // 300, H 200.
            ElvaRo.RenderingDefinitions.RectangleRD visArea = new ElvaRo.RenderingDefinitions.RectangleRD(
                (float)m_chartView.m_marginLeft,
                (float)m_chartView.m_marginTop,
                m_chartView.GraphWidth,
                m_chartView.GraphHeight);
            m_results.ClearFields();

            // A pointer outside the plot area never produces a result, and EvaluateResultPoint is
            // not called.
            if (!visArea.Contains(dr))
            {
                m_hasResult = false;
                return;
            }
            // calculate result at given location
            ElvaRo.RenderingDefinitions.PointFloat snappedPos = EvaluateResultPoint(eng, dr, m_bSnapToNearestDataPoint);
            // A snapped point can land outside the plot area even when the pointer is inside. That
            // case also counts as no result.
            m_hasResult = !float.IsNaN(snappedPos.X);
            if (m_hasResult == false || !visArea.Contains(snappedPos))
            {
                m_hasResult = false;
                return;
            }
        }
        /// <summary>
        /// Tries four placements of the result table around the corners of cornerBounds. Each one
        /// is rotated by rotate (radians) and must fit fully inside the plot area shrunk by about 1
        /// to 2 pixels. The first placement whose four rotated corners all fit decides the pivot
        /// and the offset that are returned. rotationCenter is always the top-left of cornerBounds.
        /// </summary>
        private ElvaRo.RenderingDefinitions.PointFloat GetRotatingCornerCandidate(double rotate, ref ElvaRo.RenderingDefinitions.RectangleRD cornerBounds, out ElvaRo.RenderingDefinitions.PointFloat rotationPositionAdjustPivot, out ElvaRo.RenderingDefinitions.PointFloat rotationCenter)
        {
            // W and H are the exclusive right and bottom limits: the control size minus the right
            // or bottom margin minus 2. For example, width 500 with right margin 30 gives W 468.
            float W = (float)(m_chartView.m_width - m_chartView.m_marginRight - 2);
            float H = (float)(m_chartView.m_height - m_chartView.m_marginBottom - 2);
            // 4x4 candidates in clockwize order
            if (m_aRotatingCornerCandidates == null)
            {
                m_aRotatingCornerCandidates = new ElvaRo.RenderingDefinitions.PointFloat[4][];
                m_aRotatingCornerCandidates[0] = new ElvaRo.RenderingDefinitions.PointFloat[4];
                m_aRotatingCornerCandidates[1] = new ElvaRo.RenderingDefinitions.PointFloat[4];
                m_aRotatingCornerCandidates[2] = new ElvaRo.RenderingDefinitions.PointFloat[4];
                m_aRotatingCornerCandidates[3] = new ElvaRo.RenderingDefinitions.PointFloat[4];
            }
            // Group 0 rotates the four corners of the unshifted box about its top-left.
            m_aRotatingCornerCandidates[0][0] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopLeft(), cornerBounds.Location, rotate);
            m_aRotatingCornerCandidates[0][1] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopLeft(), cornerBounds.GetTopRight(), rotate);
            m_aRotatingCornerCandidates[0][2] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopLeft(), cornerBounds.GetBottomRight(), rotate);
            m_aRotatingCornerCandidates[0][3] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopLeft(), cornerBounds.GetTopLeft(), rotate);

            // Group 1 shifts the corners by (+width, +height) and rotates them about Location.
            m_aRotatingCornerCandidates[1][0] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.Location, cornerBounds.Location + new ElvaRo.RenderingDefinitions.PointFloat(cornerBounds.Width, cornerBounds.Height), rotate);
            m_aRotatingCornerCandidates[1][1] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.Location, cornerBounds.GetTopRight() + new ElvaRo.RenderingDefinitions.PointFloat(cornerBounds.Width, cornerBounds.Height), rotate);
            m_aRotatingCornerCandidates[1][2] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.Location, cornerBounds.GetBottomRight() + new ElvaRo.RenderingDefinitions.PointFloat(cornerBounds.Width, cornerBounds.Height), rotate);
            m_aRotatingCornerCandidates[1][3] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.Location, cornerBounds.GetTopLeft() + new ElvaRo.RenderingDefinitions.PointFloat(cornerBounds.Width, cornerBounds.Height), rotate);

            // Group 2 shifts the corners by (-width, +height) and rotates them about the
            // top-right.
            m_aRotatingCornerCandidates[2][0] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopRight(), cornerBounds.Location + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, cornerBounds.Height), rotate);
            m_aRotatingCornerCandidates[2][1] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopRight(), cornerBounds.GetTopRight() + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, cornerBounds.Height), rotate);
            m_aRotatingCornerCandidates[2][2] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopRight(), cornerBounds.GetBottomRight() + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, cornerBounds.Height), rotate);
            m_aRotatingCornerCandidates[2][3] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetTopRight(), cornerBounds.GetTopLeft() + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, cornerBounds.Height), rotate);

            // Group 3 shifts the corners by (-width, 0) and rotates them about the bottom-right.
            m_aRotatingCornerCandidates[3][0] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetBottomRight(), cornerBounds.Location + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, 0), rotate);
            m_aRotatingCornerCandidates[3][1] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetBottomRight(), cornerBounds.GetTopRight() + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, 0), rotate);
            m_aRotatingCornerCandidates[3][2] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetBottomRight(), cornerBounds.GetBottomRight() + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, 0), rotate);
            m_aRotatingCornerCandidates[3][3] = ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(cornerBounds.GetBottomRight(), cornerBounds.GetTopLeft() + new ElvaRo.RenderingDefinitions.PointFloat(-cornerBounds.Width, 0), rotate);

            // choose suitable

            float offsetStrength = 4;
            // Groups are tested in order 0 to 3. The inner loop stops at the first corner outside
            // the limits, so nWithin reaches 4 only when every corner of the group is inside.
            for (Int32 candIdx = 0; candIdx < m_aRotatingCornerCandidates.Length; candIdx++)
            {
                ElvaRo.RenderingDefinitions.PointFloat[] candidate = m_aRotatingCornerCandidates[candIdx];
                int nWithin = 0;
                for (int i = 0; i < candidate.Length; i++)
                {
                    if (m_chartView.m_marginLeft + 1 < candidate[i].X
                        && candidate[i].X < W
                        && m_chartView.m_marginTop + 1 < candidate[i].Y
                        && candidate[i].Y < H)
                    {
                        ++nWithin;
                        continue;
                    }
                    break;
                }
                // Each group maps to a pivot fraction and a 4-pixel label offset pointing away
                // from the corner. For example, group 2 gives pivot (1,0) and offset (-4,+4).
                if (nWithin == 4)
                {
                    ElvaRo.RenderingDefinitions.PointFloat labelPoint;
                    switch (candIdx)
                    {
                        case (0):
                            rotationPositionAdjustPivot = new ElvaRo.RenderingDefinitions.PointFloat(0f, 1f);
                            labelPoint = new ElvaRo.RenderingDefinitions.PointFloat(offsetStrength, -offsetStrength);
                            break;
                        case (1):
                            rotationPositionAdjustPivot = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
                            labelPoint = new ElvaRo.RenderingDefinitions.PointFloat(offsetStrength, offsetStrength);
                            break;
                        case (2):
                            rotationPositionAdjustPivot = new ElvaRo.RenderingDefinitions.PointFloat(1f, 0f);
                            labelPoint = new ElvaRo.RenderingDefinitions.PointFloat(-offsetStrength, offsetStrength);
                            break;
                        case (3):
                        default:
                            rotationPositionAdjustPivot = new ElvaRo.RenderingDefinitions.PointFloat(1f, 1f);
                            labelPoint = new ElvaRo.RenderingDefinitions.PointFloat(-offsetStrength, -offsetStrength);
                            break;
                    }
                    rotationCenter = cornerBounds.GetTopLeft();
                    return labelPoint;
                }
            }
            // none is completely within -> use default
            rotationPositionAdjustPivot = new ElvaRo.RenderingDefinitions.PointFloat(1f, 1f);
            rotationCenter = cornerBounds.GetTopLeft();
            return new ElvaRo.RenderingDefinitions.PointFloat(offsetStrength, -offsetStrength);
        }

        internal virtual void DrawHaircross(ElvaRo.RenderingEngine.IRenderingEngine rasterizer)
        {
        }
        /// <summary>
        /// Replays the cached list built by DrawTrackingPoint. It draws nothing new if that call
        /// has not run.
        /// </summary>
        internal virtual void DrawTrackingPoints(ElvaRo.RenderingEngine.IRenderingEngine renderer)
        {
            renderer.DrawDisplayList(m_trackingPointValueIndicatorDL);
        }
        /// <summary>
        /// Draws the enabled parts only when EvaluateResultTable found a result. It relies on
        /// DrawTrackingPoint and DrawResultTable having run earlier in the frame. The table is laid
        /// out in unrotated coordinates first. Each anchor point is then rotated about
        /// rotationCenter by the table angle and shifted by the label offset from
        /// GetRotatingCornerCandidate.
        /// </summary>
        internal virtual void DrawAll(ElvaRo.RenderingEngine.IRenderingEngine eng)
        {
            if (m_hasResult == false)
            {
                return;
            }

            if (m_bShowHaircross)
            {
                DrawHaircross(eng);
            }
            if (m_bShowTrackingPoint)
            {
                DrawTrackingPoints(eng);
            }
            if (m_bShowLabels)
            {
                DrawLabels(eng);
            }
            // An empty result table is skipped even when it is enabled.
            if (m_bShowResultTable && m_results.m_elements.Count > 0)
            {
                // The border width doubles as the corner size, and half of it is used as the
                // separator line width.
                float cornerSize = (float)m_results.m_border.m_dWidth;
                ElvaRo.RenderingDefinitions.RectangleRD b = m_resultTableBounds;
                switch (m_results.m_border.m_style)
                {
                    // An outer border moves the box right and up by the border width. With width
                    // 2, bounds at (100,50) become (102,48). The other border types keep the
                    // bounds unchanged.
                    case BorderType.Outer:
                        b.X += cornerSize;
                        b.Y -= cornerSize;
                        break;
                    case BorderType.None:
                        break;
                    case BorderType.Inner:
                        break;
                }
                double rotate = m_results.m_dRotateAngle;
                // The angle stays in degrees for the drawing calls and is converted to radians for
                // the point rotations.
                double rotateRad = MathRoutines.DegreesAsRadians(rotate);


                ElvaRo.RenderingDefinitions.PointFloat labelPoint, pivot, rotationCenter, temp;
                labelPoint = GetRotatingCornerCandidate(rotateRad, ref b, out pivot, out rotationCenter);

                // The background rectangle is moved half a width left and half a height down, then
                // shifted by the label offset. It is drawn through the GDI-specific routine when
                // the engine is the GDI renderer, and through the general one otherwise.
                ElvaRo.RenderingDefinitions.RectangleRD outsideBounds = b;
                outsideBounds.X -= outsideBounds.Width / 2;
                outsideBounds.Y += outsideBounds.Height / 2;
                outsideBounds.Location += labelPoint;
                //// outer background
                if (eng is ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI)
                {
                    m_chartView.DrawRoundRectGdi(outsideBounds, pivot,
                        m_results.m_backGround, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty,
                        rotate,
                        m_results.m_border.m_style, cornerSize, m_results.m_border.m_color1RD, m_results.m_border.m_color2RD);
                }
                else
                {
                    m_chartView.DrawRoundRect(outsideBounds, pivot,
                        m_results.m_backGround, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty,
                        rotate,
                        m_results.m_border.m_style, cornerSize, m_results.m_border.m_color1RD, m_results.m_border.m_color2RD, false);
                }
                // inner canvas (align with outer) 
                ElvaRo.RenderingDefinitions.PointFloat pos = b.Location;
                // Converts the pivot fraction into the top-left of the content area. For bounds at
                // (100,50) sized 80x40, pivot (1,1) gives (20,50) and pivot (0,0) gives (100,90),
                // before the padding is added.
                pos.X -= pivot.X * b.Width;
                pos.Y += (1 - pivot.Y) * b.Height;

                pos.X += m_results.m_padding.Left;
                pos.Y += m_results.m_padding.Top;

                ElvaRo.RenderingDefinitions.PointFloat origPos, absPos;
                origPos = pos;
                absPos = pos;

                ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref origPos, rotateRad);

                ElvaRo.RenderingDefinitions.PointFloat labelPointCenteringP = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                // content
                float yStart = pos.X;
                for (Int32 entry = 0; entry < m_results.m_elements.Count; ++entry)
                {
                    ResultTable.ResultTableCategory cat = m_results.m_elements[entry];

                    // Each category's header starts from its measured bounds, placed at the
                    // current row and stretched to the content width. It gets 8 extra pixels of
                    // height.
                    ElvaRo.RenderingDefinitions.RectangleRD headerBounds = cat.m_bounds;
                    headerBounds.X = yStart;
                    headerBounds.Y = pos.Y;
                    headerBounds.Width = (float)(b.Width - m_results.m_padding.Left - m_results.m_padding.Right);
                    headerBounds.Height += 8;

                    // color indicator: rectangles positioned on top of result table
                    ElvaRo.RenderingDefinitions.SizeFloat colorIndSize = new ElvaRo.RenderingDefinitions.SizeFloat(b.Width, headerBounds.Height / 4);

                    ElvaRo.RenderingDefinitions.ColorRD textbgColor = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
                    // The strip is filled with the background-color hook for the category's
                    // series. The text color comes from the series hook or from the table font
                    // color, depending on m_bUseSeriesTitleColor.
                    ElvaRo.RenderingDefinitions.ColorRD textColor = GetResultTableBackgroundColor(cat.m_series);
                    if (m_results.m_bUseSeriesTitleColor)
                    {
                        textbgColor = GetResultTableTextColor(cat.m_series);
                    }
                    else
                    {
                        textbgColor = m_results.m_fontColor;
                    }

                    absPos = headerBounds.Location + new ElvaRo.RenderingDefinitions.PointFloat(headerBounds.Size.Width / 2, headerBounds.Size.Height / 2);
                    // temp is the top edge of the header, moved up by the top padding, so the
                    // strip sits in the padding band above the category text.
                    temp = new ElvaRo.RenderingDefinitions.PointFloat(absPos.X, absPos.Y - m_results.m_padding.Top - headerBounds.Size.Height / 2);

                    ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref absPos, rotateRad);
                    absPos += labelPoint;
                    if (m_bShowColorIndicator)
                    {
                        ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref temp, rotateRad);
                        temp += labelPoint;

                        // The strip is drawn centered on temp (the 0.5,0.5 anchor) with the same
                        // angle as the table, so it rotates with it.
                        eng.DrawRect(labelPointCenteringP, temp, colorIndSize, textColor, textColor,
                            DirectionHV.Horizontal, rotate, FillStyle.Solid, 0, textColor, textColor);
                    }

                    // text header
                    pos.X = yStart;
                    pos.Y += 2;
                    absPos = pos + new ElvaRo.RenderingDefinitions.PointFloat(headerBounds.Size.Width / 2, headerBounds.Size.Height / 2);
                    ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref absPos, rotateRad);
                    absPos += labelPoint;
                    // Text is centered on the rotated center of its bounds, with clipping turned
                    // off. Centering on a rotated center keeps the text in place at any angle.
                    TextRD headerInstance = new TextRD(this, null, cat.m_title, absPos, m_results.m_resultCategoryStyle, textbgColor, AlignmentRD.Center,
                                                                                        AlignmentRD.Center,
                                                                                        rotate, ref headerBounds);
                    headerInstance.m_clipBounds = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    eng.DrawText(headerInstance);

                    float textStartY = headerBounds.Bottom;
                    pos.Y += headerBounds.Height - 2;
                    // tags
                    if (m_results.HideTag(entry) == false)
                    {
                        pos.Y += 2;
                        float xStart = yStart;

                        // Every row of the category uses the same offset to its value column. This
                        // keeps the values aligned and lets one vertical separator serve all rows.
                        float offsetValueRect = cat.m_maxTagValueOffset;
                        foreach (ResultTable.ResultTagValuePair row in cat.m_values)
                        {
                            // tag text
                            xStart = pos.X;
                            // The tag text starts 4 pixels in from the row start. Its bounds come
                            // from word-wrapping it with the tag style, and it is centered on the
                            // rotated middle of those bounds.
                            pos.X = xStart + 4;
                            ElvaRo.RenderingDefinitions.RectangleRD bounds = eng.WordWrapToGetBounds(row.m_tag, m_results.m_resultTagStyle);
                            absPos = pos + new ElvaRo.RenderingDefinitions.PointFloat(bounds.Width / 2, bounds.Height / 2);
                            ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref absPos, rotateRad);
                            absPos += labelPoint;
                            // draw the tag
                            headerInstance = new TextRD(this, null, row.m_tag, absPos, m_results.m_resultTagStyle, textbgColor, AlignmentRD.Center,
                                                                                        AlignmentRD.Center,
                                                                                        rotate, ref bounds);
                            eng.DrawText(headerInstance);

                            // draw the values
                            // advance to column
                            pos.X += offsetValueRect;
                            for (Int32 valueIdx = 0; valueIdx < row.m_values.Count; ++valueIdx)
                            {
                                bounds = eng.WordWrapToGetBounds(row.m_values[valueIdx], m_results.m_resultTagStyle);
                                pos.X += ResultTable.ValueOffset + 4;
                                absPos = pos + new ElvaRo.RenderingDefinitions.PointFloat(bounds.Width / 2, bounds.Height / 2);
                                ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref absPos, rotateRad);
                                absPos += labelPoint;

                                headerInstance = new TextRD(this, null, row.m_values[valueIdx], absPos, m_results.m_resultTagStyle, textbgColor, AlignmentRD.Center,
                                                                                            AlignmentRD.Center,
                                                                                            rotate, ref bounds);
                                eng.DrawText(headerInstance);
                            }
                            // Rows advance by their measured height, so rows of different heights
                            // stack without overlap.
                            pos.Y += row.m_height;
                            pos.X = xStart;
                        }
                        // The vertical separator sits at the value column, x = row start + tag
                        // offset + ValueOffset. It runs from the header bottom to below the last
                        // row.
                        float separatorX = yStart;
                        separatorX += offsetValueRect + ResultTable.ValueOffset;
                        ElvaRo.RenderingDefinitions.PointFloat p1, p2;
                        p1 = new ElvaRo.RenderingDefinitions.PointFloat(separatorX, textStartY);
                        p2 = new ElvaRo.RenderingDefinitions.PointFloat(separatorX, pos.Y);
                        ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref p1, rotateRad);
                        ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref p2, rotateRad);
                        p1 += labelPoint;
                        p2 += labelPoint;
                        eng.DrawLines(new ElvaRo.RenderingDefinitions.PointFloat[] { p1, p2 }, (float)(cornerSize / 2d),
                            PenType.Solid, 1, LineJoin.Round, m_results.m_border.m_color1RD.Color, DashStyle.Solid);

                        // leave some empty space at the bottom
                        pos.Y += 2;
                        // A horizontal bar across the category is drawn between categories only.
                        // There is none after the last category.
                        if (m_results.m_elements.Count > 1 && entry < m_results.m_elements.Count - 1)
                        {
                            // draw separator bar across the whole category
                            p1 = new ElvaRo.RenderingDefinitions.PointFloat(headerBounds.X, pos.Y);
                            p2 = new ElvaRo.RenderingDefinitions.PointFloat(headerBounds.Right, pos.Y);
                            ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref p1, rotateRad);
                            ElvaRo.WinForms.Charting.Axes.AxisRoundBase.Rotate(rotationCenter, ref p2, rotateRad);
                            p1 += labelPoint;
                            p2 += labelPoint;
                            eng.DrawLines(new ElvaRo.RenderingDefinitions.PointFloat[] { p1, p2 }, (float)(cornerSize / 2d),
                                PenType.Solid, 1, LineJoin.Round, m_results.m_border.m_color1RD.Color, DashStyle.Solid);
                        }

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// When disposing, it releases the tracking-point bitmap handle before disposing the style,
        /// then disposes every owned object and cached list. The fields are set to null in either
        /// case, so later draw calls see no stale objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_trackingPointStyle != null)
                {
                    m_trackingPointStyle.ReleaseBmpHandle();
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
                if (m_TrackingPointLabel != null)
                {
                    m_TrackingPointLabel.Dispose();
                }
                if (m_trackingPointValueIndicatorDL != null)
                {
                    m_trackingPointValueIndicatorDL.Dispose();
                }
            }

            m_trackingPointStyle = null;
            m_labelBorderStyle = null;
            m_labelFill = null;
            m_labelFont = null;
            m_results = null;
            m_TrackingPointLabel = null;
            m_trackingPointValueIndicatorDL = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// m_fontRD is not serialized, so after loading it is rebuilt from the deserialized label
        /// font, or left null when there is no font.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            m_fontRD = m_labelFont != null ? m_labelFont.ToFontRD() : null;
        }

        /// <summary>
        /// Returns an empty string instead of a type or settings description.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #region properties

        /// <summary>
        /// Automatically snaps to the nearest point in any direction.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="SnapToNeirestDataPoint"]/*' />
        [Description("Automatically snaps to the nearest point in any direction.")]
        public bool SnapToNearestDataPoint
        {
            get
            {
                return m_bSnapToNearestDataPoint;
            }
            // Changes only the field. Unlike the display properties below, it raises no
            // property-changed notification, and the value is read at the next
            // EvaluateResultTable.
            set
            {
                m_bSnapToNearestDataPoint = value;
            }
        }
        /// <summary>
        /// Increases performance in real-time applications by updating the cursor less frequently.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="RealTimeTracking"]/*' />
        [Description("Increases performance in real-time applications by updating the cursor less frequently.")]
        public bool RealTimeTracking
        {
            get
            {
                return m_bRealtimeTracking;
            }
            // Changes only the field and raises no property-changed notification.
            set
            {
                m_bRealtimeTracking = value;
            }
        }
        /// <summary>
        /// Shows or hides the axis labels.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="ShowLabels"]/*' />
        [Description("Shows or hides the axis labels.")]
        public bool ShowLabels
        {
            get
            {
                return m_bShowLabels;
            }
            // Each display setter stores the value and then notifies through
            // PropagatePropertyChanged, so the change is propagated from this node.
            set
            {
                m_bShowLabels = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Shows or hides the color indicator above the result table.
        /// </summary>
        [Description("Shows or hides the color indicator above the result table.")]
        public bool ShowColorIndicator
        {
            get
            {
                return m_bShowColorIndicator;
            }
            set
            {
                m_bShowColorIndicator = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Shows or hides Tag indicator in the result table.
        /// </summary>
        [Description("Shows or hides Tag indicator in the result table.")]
        public bool ShowTag
        {
            get
            {
                return m_bShowTag;
            }
            set
            {
                m_bShowTag = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Tag field name in the result table if ShowTag is enabled.
        /// </summary>
        [Description("Tag field name in the result table if ShowTag is enabled.")]
        public string strTag
        {
            get
            {
                return m_strTag;
            }
            set
            {
                // Stores the tag field name as given, including null, and notifies.
                m_strTag = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Shows or hides the tracking point.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="ShowTrackingPoint"]/*' />
        [Description("Shows or hides the tracking point.")]
        public bool ShowTrackingPoint
        {
            get
            {
                return m_bShowTrackingPoint;
            }
            set
            {
                m_bShowTrackingPoint = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Shows or hides the haircross lines.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="ShowHaircross"]/*' />
        [Description("Shows or hides the haircross lines.")]
        public bool ShowHaircrossLines
        {
            get
            {
                return m_bShowHaircross;
            }
            set
            {
                m_bShowHaircross = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Shows or hides the result table.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="ShowResult"]/*' />
        [Description("Shows or hides the result table.")]
        public bool ShowResultTable
        {
            get
            {
                return m_bShowResultTable;
            }
            set
            {
                m_bShowResultTable = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Label font.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="LabelFont"]/*' />
        [Description("Label font.")]
        public Font LabelFont
        {
            get
            {
                return m_labelFont;
            }
            set
            {
                // Goes through SetLabelFont, so the previous font is disposed and the rendering
                // font is rebuilt before the change is propagated.
                SetLabelFont(value);
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Customization options for the result table.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="Results"]/*' />
        [Description("Customization options for the result table.")]
        public ResultTable Results
        {
            get
            {
                return m_results;
            }
            set
            {
                // Goes through SetResultBackground, so a replaced table is disposed. The caller's
                // table then belongs to this node.
                SetResultBackground(value);
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// DataCursor Visible state.
        /// </summary>
        /// <include file='Includes/DataCursor.xml' path='documentation/DataCursor/DataCursor[@name="Visible"]/*' />
        [Description("DataCursor Visible state.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                // Visible is one of the conditions IsActive checks, and it is false by default.
                m_bVisible = value;
                PropagatePropertyChanged(this, this, 0u, "");
            }
        }

        #endregion properties
    }
}
