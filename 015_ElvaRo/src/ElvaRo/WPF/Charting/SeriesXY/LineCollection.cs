/*
 * Holds an array of independent two-point line segments for an XY chart view and turns them into
 * stroke and polyline render data, hit tests, data cursor results, statistics and CSV files.
 * Drawing goes through PointStrokeData, which filters the segments, maps them to pixel points,
 * computes one angle per segment with PolyLineAngle and strokes them. For layer 0 the stroke
 * buffer contexts are kept per X-axis cache item, and for the other layer in one shared context;
 * PointStrokeInvalidate builds polyline data for a layer instead. The invalidated flags, the cache
 * list and the buffer contexts are shared with FreeDataLineStroke and FreeDrawData, which release
 * what the draw paths created. Assigning Lines, loading a CSV file, InvalidateData and each
 * PointStrokeData call recompute the statistics through InitializeStat, and the draw, hit-test,
 * cursor and export paths check Lines for null because Clear sets it to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media; // Color
using System.Drawing; //Bitmap
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    #region LineCollection

    /// <summary>
	/// Line collection. Just a bunch of lines, going from point A to B. This is not a polyline. 
	/// </summary>
    [Serializable]
    [DescriptionAttribute("Line collection. Just a bunch of lines, going from point A to B. This is not a polyline. ")]
    public class LineCollection : SeriesBaseXY, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Supplies the legend text and legend color. CreateTitle replaces it, and SetNewParent
        /// recreates it when it is null.
        /// </summary>
        internal SeriesTitle m_title;
        /// <summary>
        /// Width, pattern, pattern scale, antialiasing and color used by every stroke and polyline
        /// call in this class. The series disposes it when it is replaced or in Dispose, so an
        /// instance should not be shared with another series.
        /// </summary>
        internal LineStyle m_lineStyle;
        /// <summary>
        /// Filled by InitializeStat from both end points of every segment. StatDataValid is false
        /// after Construct, and stays false while Lines is null.
        /// </summary>
        internal LineSeriesStat m_stat;
        internal bool m_bBehind = false;
        /// <summary>
        /// Starts as an empty array, not null. Clear sets it to null, and Lines can assign null or
        /// any array.
        /// </summary>
        internal SegmentLine[] m_aLineSegments = new SegmentLine[0];

        /// <summary>
        /// Lock taken only by the Lines setter, around the array swap and the statistics rebuild.
        /// It is recreated in OnDeserialized because it is not serialized.
        /// </summary>
        [NonSerialized]
        private object m_thisLock = new object();
        [NonSerialized]
        private static readonly int c_iInitialArraysLength = 8;
        /// <summary>
        /// One item per X-axis match value. PointStrokeData adds an item the first time it strokes
        /// for an axis value not yet in the list, and each item collects the layer-0 stroke buffer
        /// contexts used for hit testing.
        /// </summary>
        [NonSerialized]
        internal List<LineCollectionPointCacheItem> m_listPointsCacheHighlightOff = new List<LineCollectionPointCacheItem>();
        /// <summary>
        /// Set to true by FreeDataLineStroke for layer 0 and set to false once PointStrokeData has
        /// stroked layer 0.
        /// </summary>
        [NonSerialized]
        internal bool m_bStrokeDataInvalidated = true;
        /// <summary>
        /// The same flag for every layer other than 0. It is cleared only by PointStrokeData and
        /// set by FreeDataLineStroke.
        /// </summary>
        [NonSerialized]
        internal bool m_bHighlightStrokeDataInvalidated = true;
        /// <summary>
        /// The layer-0 stroke context reused by the first cache item, index 0. FreeDataLineStroke
        /// without bDisposeAll keeps it alive so the next PointStrokeData can refill it instead of
        /// allocating.
        /// </summary>
        [NonSerialized]
        internal BufferContext m_bufContextStrokeHighlightOff;
        /// <summary>
        /// The stroke context for every non-zero layer. IsPositionOver also tests it, so a hit on
        /// the highlighted stroke counts.
        /// </summary>
        [NonSerialized]
        internal BufferContext m_bufContextStrokeHighlightOn;
        /// <summary>
        /// Built by PointStrokeInvalidate for layer 0, and disposed by it or by Dispose.
        /// </summary>
        [NonSerialized]
        internal RenderedPolyLine m_polyLineHighlightOff;
        [NonSerialized]
        internal RenderedPolyLine m_polyLineHighlightOn;
        /// <summary>
        /// The point buffer contexts are released here only by Dispose and ColorsDispose.
        /// </summary>
        [NonSerialized]
        internal BufferContext m_bufContextPointHighlightOff;
        [NonSerialized]
        internal BufferContext m_bufContextPointHighlightOn;

        // Cache for PointStrokeData
        private int m_iCachePointCount = c_iInitialArraysLength;
        /// <summary>
        /// Reused buffers of length m_iCachePointCount for PointStrokeData. The count itself has no
        /// NonSerialized attribute, so OnDeserialized can rebuild both arrays at their saved
        /// length.
        /// </summary>
        [NonSerialized]
        private PointDouble2D[] m_aPointsDoubleCache = new PointDouble2D[c_iInitialArraysLength];
        [NonSerialized]
        private RenderingDefinitions.PointFloat[] m_aPointsFloat = new RenderingDefinitions.PointFloat[c_iInitialArraysLength];

		/// <summary>
		/// Creates a series with no owner or axes. Construct still sets the default black 2-pixel
		/// line style and a new title.
		/// </summary>
		public LineCollection()
		{
			Construct();
		}

        /// <summary>
        /// The axes are stored before AreAxesVisiblyChanged runs so that it sees them, and
        /// Construct runs last.
        /// </summary>
        public LineCollection(ViewXY owner, AxisX axisX, AxisY axisY) : base (owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;

            AreAxesVisiblyChanged(owner);

            Construct();
        }

        #region Serialization
        /// <summary>
        /// Runs after the serialized fields are restored, so m_iCachePointCount already holds its
        /// saved value when the arrays are sized.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Fields marked NonSerialized come back null after deserialization. The cache list, the
            // point cache arrays and the lock object are therefore recreated here before any draw
            // or setter uses them.
            m_listPointsCacheHighlightOff = new List<LineCollectionPointCacheItem>();
            m_thisLock = new object();
            m_aPointsDoubleCache = new PointDouble2D[m_iCachePointCount];
            m_aPointsFloat = new RenderingDefinitions.PointFloat[m_iCachePointCount];
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Managed parts are disposed only when disposing is true. The fields are set to null in
        /// both cases, so after this call every draw path sees no title, style or caches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
                BufferContext.DisposeBufferContext(ref m_bufContextPointHighlightOff);
                BufferContext.DisposeBufferContext(ref m_bufContextPointHighlightOn);
                m_listPointsCacheHighlightOff.DisposeAllAndClear();

                // The off-layer stroke context is disposed through SafeDispose. The field is still
                // nulled below along with the others.
                m_bufContextStrokeHighlightOff.SafeDispose();
                BufferContext.DisposeBufferContext(ref m_bufContextStrokeHighlightOn);
                if (m_polyLineHighlightOff != null)
                {
                    m_polyLineHighlightOff.Dispose();
                }
                if (m_polyLineHighlightOn != null)
                {
                    m_polyLineHighlightOn.Dispose();
                }
            }
            m_title = null;
            m_lineStyle = null;
            m_bufContextPointHighlightOff = null;
            m_bufContextPointHighlightOn = null;
            m_listPointsCacheHighlightOff = null;
            m_bufContextStrokeHighlightOff = null;
            m_bufContextStrokeHighlightOn = null;
            m_polyLineHighlightOff = null;
            m_polyLineHighlightOn = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Once this series is disposed, it removes itself from the owning view's line collection
        /// list. The cast assumes the node passed in is a LineCollection.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if (IsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewXY.m_listLineCollections != null)
            {
                m_Parent.Chart.m_viewXY.m_listLineCollections.Remove((LineCollection)node);
            }
        }
        #endregion

        #region Construct
        /// <summary>
        /// SetDefaults runs before CreateTitle, so the style exists when the title is built.
        /// Statistics start invalid until Lines is set or InitializeStat runs.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            SetDefaults();
            CreateTitle();
            m_stat.StatDataValid = false;
        }

        #endregion

        #region CreateTitle
        /// <summary>
        /// Any earlier title is disposed before a new one replaces it. The shadow takes the title's
        /// settings, and the title is kept inside the graph margins.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();
            if (m_title != null)
            {
                m_title.Dispose();
            }

            m_title = new SeriesTitle(this);
            m_title.m_shadow.PropagateSettings(m_title);

            m_title.m_bLimitInsideGraphMargins = true;
        }
        #endregion

        #region SetDefaults
        /// <summary>
        /// Replaces any current style with black, width 2 and normal antialiasing. SetLineStyle and
        /// SetNewParent call it when the style is null.
        /// </summary>
        private void SetDefaults()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = new LineStyle(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyle.m_color, ColorRD.Black, ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = 2;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
        }
        #endregion

        #region Methods implementation : ILegend
        /// <summary>
        /// Returns the title text through the out parameter. The return value is the flag that says
        /// whether the series is shown in the legend box.
        /// </summary>
        internal override bool GetXAxisUnitScaleExtension(out string strLegendText)
        {
            strLegendText = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// The legend box color comes from the title, while GetTitleColor returns the line style
        /// color; the two can differ.
        /// </summary>
        internal override ColorRD GetLegendBoxColor()
        {
            return m_title.m_color;
        }

        internal override ElvaRo.WPF.Charting.Titles.SeriesTitle GetLegendBoxText()
        {
            return m_title;
        }
        #endregion

        #region Y range
        /// <summary>
        /// Gets the Y range that the line segments cover within the given X range.
        /// </summary>
        internal bool GetYRangeWithinX(out double dYMin, out double dYMax, double dXMin, double dXMax, bool bOption)
        {
            // The seeds are inverted so the first value in range sets both ends. If no segment
            // reaches the X range they come back unchanged, with dYMin greater than dYMax, and the
            // method still returns true; a null Lines array throws in the foreach.
            dYMin = Double.MaxValue;
            dYMax = Double.MinValue;

            foreach (SegmentLine segment in m_aLineSegments)
            {
                // 0 = left of range, 1 = inside range, 3 = right of range
                int iPosition = 0;
                // Each end point adds 0 when left of the range, 1 when inside and 3 when right.
                // The sum names the case: 2 both inside, 1 inside plus left, 4 inside plus right,
                // 3 left plus right, while 0 and 6 lie wholly outside and are skipped.
                if (segment.AX >= dXMin)
                {
                    iPosition += (segment.AX > dXMax) ? 3 : 1;
                }
                if (segment.BX >= dXMin)
                {
                    iPosition += (segment.BX > dXMax) ? 3 : 1;
                }

                // For example, with the range [2, 5], a segment from (3, 7) to (4, 1) sums to 1 +
                // 1 = 2, so only its own Y values 7 and 1 are used.
                if (iPosition == 2)
                {
                    // Both end points inside the range
                    UpdateRange(segment.AY, ref dYMin, ref dYMax);
                    UpdateRange(segment.BY, ref dYMin, ref dYMax);
                }
                else if (iPosition == 1)
                {
                    // One end point inside, the other left of the range
                    double dSlope = (segment.AY - segment.BY) / (segment.AX - segment.BX);
                    // Both end points are in different zones here, so AX and BX differ and the
                    // slope division cannot be by zero.
                    double dOffset = segment.AY - dSlope * segment.AX;
                    double dYAtMin = dXMin * dSlope + dOffset;
                    // The other end point is left of the range, so the end point with the larger X
                    // is the inside one.
                    double dYInside = segment.AX > segment.BX ? segment.AY : segment.BY;
                    UpdateRange(dYAtMin, ref dYMin, ref dYMax);
                    UpdateRange(dYInside, ref dYMin, ref dYMax);
                }
                else if (iPosition == 4)
                {
                    // One end point inside, the other right of the range
                    double dSlope = (segment.AY - segment.BY) / (segment.AX - segment.BX);
                    double dOffset = segment.AY - dSlope * segment.AX;
                    double dYAtMax = dXMax * dSlope + dOffset;
                    // Mirror of the case above: the other end point is right of the range, so the
                    // smaller X is inside, and the line is evaluated at dXMax instead.
                    double dYInside = segment.AX < segment.BX ? segment.AY : segment.BY;
                    UpdateRange(dYAtMax, ref dYMin, ref dYMax);
                    UpdateRange(dYInside, ref dYMin, ref dYMax);
                }
                else if (iPosition == 3)
                {
                    // Segment crosses the whole range
                    double dSlope = (segment.AY - segment.BY) / (segment.AX - segment.BX);
                    // For example, the segment (0, 0) to (10, 10) with range [2, 5] sums to 0 + 3
                    // = 3. The slope is 1 and the offset 0, so Y at 2 and Y at 5 add 2 and 5 to
                    // the range.
                    double dOffset = segment.AY - dSlope * segment.AX;
                    double dYAtMin = dXMin * dSlope + dOffset;
                    double dYAtMax = dXMax * dSlope + dOffset;
                    UpdateRange(dYAtMin, ref dYMin, ref dYMax);
                    UpdateRange(dYAtMax, ref dYMin, ref dYMax);
                }
            }
            return true;
        }

        /// <summary>
        /// The two checks are independent, so with the inverted seeds the first value sets both
        /// dMin and dMax.
        /// </summary>
        private static void UpdateRange(double dValue, ref double dMin, ref double dMax)
        {
            if (dValue < dMin)
            {
                dMin = dValue;
            }
            if (dValue > dMax)
            {
                dMax = dValue;
            }
        }
        #endregion

        #region Title
        /// <summary>
        /// Delegates to the base overload, which works on the m_title field by reference.
        /// </summary>
        private void SetTitle(SeriesTitle title)
        {
            SetTitle(ref m_title, title);
        }
        #endregion

        #region LineStyle
        /// <summary>
        /// The old style is disposed only when it is a different instance, so assigning the current
        /// style again keeps it alive. Null restores the defaults, and a new style is given this
        /// series as parent through PropagateSettings.
        /// </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            if (m_lineStyle != null && m_lineStyle != lineStyle)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = lineStyle;
            if (m_lineStyle != null)
            {
                m_lineStyle.PropagateSettings(this);
            }
            else
            {
                SetDefaults();
            }
        }
        #endregion

        #region Methods that we implement
        /// <summary>
        /// Checks if mouse position is over the line.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // A series without a chart never reports a hit. The base check must also pass before
            // the line data is tested.
            if (m_Chart == null)
            {
                return false;
            }

            if (!base.IsPositionOver(x, y, useDIP))
            {
                return false;
            }

            // The cache items and the highlight context hold device pixel coordinates, so DIP
            // input is converted first.
            if (useDIP)
            {
                UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
            }

            //Check standard
            foreach (var cache in m_listPointsCacheHighlightOff)
            {
                // Each X-axis cache item is tested for the layer-0 strokes; the first hit ends the
                // search.
                if (cache.IsPointOverPolyLine(x, y, m_Chart.m_rd))
                {
                    return true;
                }
            }
            //Check highlight
            if (m_Chart.m_rd.IsPointOverStroke(m_bufContextStrokeHighlightOn, x, y))
            {
                return true;
            }
            return false;
        }

        internal void PointStrokeData(double dMinX, double dMaxX, int iLayer)
        {
            // Nothing is drawn without a chart, a renderer and both axes. The invalidated flags
            // and the statistics then stay as they are.
            if (m_Chart == null || m_Chart.m_rd == null || m_axisX == null || m_axisY == null)
            {
                return;
            }

            if (m_aLineSegments == null)
            {
                return;
            }
            
            // Two pixel points per segment. The reuse rule: a count equal to the cached length
            // reuses the arrays; a smaller count recreates the cache at that exact size; a larger
            // one allocates fresh arrays for this call only. For example, 3 segments give 6
            // points, and 6 is less than 8, so the cache becomes 6 long; 10 segments give 20
            // points, which use temporary arrays.
            int iSegmentsCount = m_aLineSegments.Length;
            int iTotalPointCount = iSegmentsCount * 2;
            PointDouble2D[] aPointsDouble = null;
            RenderingDefinitions.PointFloat[] aPointsFloat = null;

            if (iTotalPointCount == m_iCachePointCount)
            {
                aPointsDouble = m_aPointsDoubleCache;
                aPointsFloat = m_aPointsFloat;
            }
            else if (iTotalPointCount < c_iInitialArraysLength)
            {
                m_aPointsDoubleCache = new PointDouble2D[iTotalPointCount];
                m_aPointsFloat = new RenderingDefinitions.PointFloat[iTotalPointCount];
                m_iCachePointCount = iTotalPointCount;

                aPointsDouble = m_aPointsDoubleCache;
                aPointsFloat = m_aPointsFloat;
            }
            else
            {
                aPointsDouble = new PointDouble2D[iTotalPointCount];
                aPointsFloat = new RenderingDefinitions.PointFloat[iTotalPointCount];
            }

            int i = 0;
            for (int j = 0; j < iSegmentsCount; j++)
            {
                // Without m_bLimitYToStackSegment every segment is kept. With it, a segment is
                // dropped when both ends are left of dMinX, both right of dMaxX, both below the Y
                // minimum, both above the Y maximum, or when it has zero length.
                if (!m_bLimitYToStackSegment
                    || (!(m_aLineSegments[j].AX < dMinX) || !(m_aLineSegments[j].BX <= dMinX))
                    && (!(dMaxX < m_aLineSegments[j].AX) || !(dMaxX < m_aLineSegments[j].BX))
                    && (!(m_aLineSegments[j].AY < m_axisY.m_dMinimum) || !(m_aLineSegments[j].BY < m_axisY.m_dMinimum))
                    && (!(m_axisY.m_dMaximum < m_aLineSegments[j].AY) || !(m_axisY.m_dMaximum < m_aLineSegments[j].BY))
                    && (m_aLineSegments[j].AX != m_aLineSegments[j].BX || m_aLineSegments[j].AY != m_aLineSegments[j].BY))
                {
                    // Each point's Tag keeps its segment index j, so PolyLineAngle can look back
                    // at the source segment after filtering.
                    aPointsDouble[i].X = m_aLineSegments[j].AX;
                    aPointsDouble[i].Y = m_aLineSegments[j].AY;
                    aPointsDouble[i++].Tag = j;
                    aPointsDouble[i].X = m_aLineSegments[j].BX;
                    aPointsDouble[i].Y = m_aLineSegments[j].BY;
                    aPointsDouble[i++].Tag = j;
                }
            }

            // no line segments are drawn if all points are huge NaN
            if (i == 0)
            {
                return;
            }

            // After filtering, the double array is trimmed to the points actually written. The
            // float array keeps its length.
            if (i != iTotalPointCount)
            {
                Array.Resize(ref aPointsDouble, i);
            }

            // The view receives the layer, the double points, the Y graph top and height, the X
            // range and both axes, and fills aPointsFloat by reference.
            ViewXY viewxyu = (ViewXY)m_Parent;
            float fPixelYGraphTop = 0;
            float fPixelYGraphHeight = 0;
            m_axisY.GetGraphSegmentTopAndHeight(out fPixelYGraphTop, out fPixelYGraphHeight);
            viewxyu.rjsih(iLayer, aPointsDouble, fPixelYGraphTop, fPixelYGraphHeight, dMinX, dMaxX, m_axisX, m_axisY, ref aPointsFloat);

            // Looks for the cache item whose axis value equals the X axis's current
            // CoordToValue_hasToBeAccurate, and adds a new item when none matches. The new item's
            // index is always Count - 1.
            int iSegmentsCache = -1;
            if (0 < m_listPointsCacheHighlightOff.Count)
            {
                for (int iSegmentsStats = 0; iSegmentsStats < m_listPointsCacheHighlightOff.Count; iSegmentsStats++)
                {
                    if (m_listPointsCacheHighlightOff[iSegmentsStats].DoesMatchAxis(m_axisX.CoordToValue_hasToBeAccurate))
                    {
                        iSegmentsCache = iSegmentsStats;
                        break;
                    }
                }
            }

            if (iSegmentsCache < 0)
            {
                m_listPointsCacheHighlightOff.Add(new LineCollectionPointCacheItem(m_axisX.CoordToValue_hasToBeAccurate));
                iSegmentsCache = m_listPointsCacheHighlightOff.Count - 1;
            }

            // One angle per point pair, computed from the pixel points, with the data segment used
            // when the pair collapses to one pixel.
            float[] aAngle = PolyLineAngle(aPointsFloat, aPointsDouble);

            // While the series is highlighted, 2 pixels are added to the stroke width in both the
            // Blink and the other branch. The color stays the line style color in the PointStroke
            // calls.
            if (IsHighlighted())
            {
                ColorRD colorHighlight = DefaultColors.SimpleHighlightGradient.ToColorRD();
                float fWidth = 0;
                if (m_mouseHighlight == Highlight.Blink)
                {
                    colorHighlight = m_Chart.BackgroundColor;
                    fWidth = 2;
                }
                else
                {
                    colorHighlight = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    fWidth = 2;
                }

                // A context that was disposed elsewhere is set to null first, so PointStroke gets
                // null rather than a disposed context.
                if (iLayer == 0)
                {
                    if (m_bufContextStrokeHighlightOff != null && m_bufContextStrokeHighlightOff.IsDisposed)
                    {
                        m_bufContextStrokeHighlightOff = null;
                    }

                    // Only the first cache item reuses the shared off-layer context. Every later
                    // item gets null and so a new context, which the item then owns.
                    BufferContext tempBufferContext = iSegmentsCache == 0 ? m_bufContextStrokeHighlightOff : null;

                    m_Chart.m_rd.PointStroke(
                        ref tempBufferContext,
                        aPointsFloat,
                        aAngle,
                        (float)(m_lineStyle.m_dWidth + fWidth),
                        (DEStrokePattern)m_lineStyle.m_enumPattern,
                        m_lineStyle.m_iPatternScale,
                        (DEAntialias)m_lineStyle.m_enumAntiAliasing,
                        m_lineStyle.m_color.ToColor());

                    // The context is recorded in its cache item, where IsPositionOver tests it and
                    // FreeDataLineStroke disposes it.
                    m_listPointsCacheHighlightOff[iSegmentsCache].AddPointStrokeBufferContext(tempBufferContext);

                    if (iSegmentsCache == 0)
                    {
                        m_bufContextStrokeHighlightOff = tempBufferContext;
                    }
                }
                else
                {
                    // Non-zero layers reuse one context with no cache item, so they take part in
                    // hit testing only through the IsPositionOver check on
                    // m_bufContextStrokeHighlightOn.
                    if (m_bufContextStrokeHighlightOn != null && m_bufContextStrokeHighlightOn.IsDisposed)
                    {
                        m_bufContextStrokeHighlightOn = null;
                    }

                    m_Chart.m_rd.PointStroke(
                        ref m_bufContextStrokeHighlightOn,
                        aPointsFloat,
                        aAngle,
                        (float)(m_lineStyle.m_dWidth + fWidth),
                        (DEStrokePattern)m_lineStyle.m_enumPattern,
                        m_lineStyle.m_iPatternScale,
                        (DEAntialias)m_lineStyle.m_enumAntiAliasing,
                        m_lineStyle.m_color.ToColor());
                }
            }
            else
            {
                // The plain branch repeats the highlighted one with the unchanged line width.
                if (iLayer == 0)
                {
                    if (m_bufContextStrokeHighlightOff != null && m_bufContextStrokeHighlightOff.IsDisposed)
                    {
                        m_bufContextStrokeHighlightOff = null;
                    }

                    BufferContext tempBufferContext = iSegmentsCache == 0 ? m_bufContextStrokeHighlightOff : null;

                    m_Chart.m_rd.PointStroke(
                        ref tempBufferContext,
                        aPointsFloat,
                        aAngle,
                        (float)m_lineStyle.m_dWidth,
                        (DEStrokePattern)m_lineStyle.m_enumPattern,
                        m_lineStyle.m_iPatternScale,
                        (DEAntialias)m_lineStyle.m_enumAntiAliasing,
                        m_lineStyle.m_color.ToColor());

                    m_listPointsCacheHighlightOff[iSegmentsCache].AddPointStrokeBufferContext(tempBufferContext);

                    if (iSegmentsCache == 0)
                    {
                        m_bufContextStrokeHighlightOff = tempBufferContext;
                    }
                }
                else
                {
                    if (m_bufContextStrokeHighlightOn != null && m_bufContextStrokeHighlightOn.IsDisposed)
                    {
                        m_bufContextStrokeHighlightOn = null;
                    }

                    m_Chart.m_rd.PointStroke(
                        ref m_bufContextStrokeHighlightOn,
                        aPointsFloat,
                        aAngle,
                        (float)m_lineStyle.m_dWidth,
                        (DEStrokePattern)m_lineStyle.m_enumPattern,
                        m_lineStyle.m_iPatternScale,
                        (DEAntialias)m_lineStyle.m_enumAntiAliasing,
                        m_lineStyle.m_color.ToColor());
                }
            }

            // Only the flag of the layer just stroked is cleared. The early returns above leave
            // both flags set.
            if (iLayer == 0)
            {
                m_bStrokeDataInvalidated = false;
            }
            else
            {
                m_bHighlightStrokeDataInvalidated = false;
            }

            // The statistics are rebuilt from the whole segment array after each stroke, not from
            // the filtered points.
            InitializeStat();
        }

        /// <summary>
        /// Gets the segments of the LineCollection that are along a given data X-axis coordinate point.
        /// </summary>
        /// <param name="x">X-coordinate of the point, in device independent pixels (DIPs).</param>
        /// <param name="y">Y-coordinate of the point, in device independent pixels (DIPs).</param>
        /// <param name="useDIP">true if given coordinates are DIP's, false if they are device pixels.</param>
        /// <returns>List of indexes</returns>
        public IntList GetSegmentsAtPoint(double x, double y, bool useDIP = true)
        {
            // Returns null, not an empty list, when an axis is missing or the parent is not a
            // ViewXY.
            if (m_axisX == null || m_axisY == null)
            {
                return null;
            }

            ViewXY viewDone = m_Parent as ViewXY;
            if (viewDone == null)
            {
                return null;
            }

            double dXValue = Double.NaN;
            m_axisX.CoordToValue((int)x, out dXValue, false, useDIP);
            double dYValue = Double.NaN;
            m_axisY.CoordToValue((float)y, out dYValue, useDIP);

            int segmentCount = m_aLineSegments != null ? m_aLineSegments.Length : 0;

            float pixelYGraphTop = 0;
            float pixelYGraphHeight = 0;
            m_axisY.GetGraphSegmentTopAndHeight(out pixelYGraphTop, out pixelYGraphHeight);

            Func<List<int>> createInit = () => new List<int>();
            // The hit point is converted to device pixels with the DPI factors, because the
            // segment ends are projected into device pixels.
            PointFloat detectPixel = new PointFloat((float)x, (float)y);

            if (useDIP)
            {
                detectPixel.X *= DpiHelper.DpiXFactor;
                detectPixel.Y *= DpiHelper.DpiYFactor;
            }

            // Half the line width plus one pixel. For example, a width of 2 gives a detection
            // distance of 2 pixels on either side of the segment.
            var detectionDistance = (float)(m_lineStyle.m_dWidth / 2) + 1;

            var returnedSegments = new IntList();
            // Up to 99,999 segments are scanned in order, so the indexes come back ascending. From
            // 100,000 on the scan runs in parallel.
            if (segmentCount < (int)(100000))
            {

                for (int i = 0; i < segmentCount; ++i)
                {
                    double axiX = m_aLineSegments[i].AX;
                    double axiY = m_aLineSegments[i].AY;
                    double bxiX = m_aLineSegments[i].BX;
                    double bxiY = m_aLineSegments[i].BY;

                    RenderingDefinitions.PointFloat pixelA = viewDone.rjsie(axiX, axiY, pixelYGraphTop, pixelYGraphHeight, m_axisX, m_axisY).ToRenderingType();
                    RenderingDefinitions.PointFloat pixelB = viewDone.rjsie(bxiX, bxiY, pixelYGraphTop, pixelYGraphHeight, m_axisX, m_axisY).ToRenderingType();

                    // The four checks reject a segment whose pixel box, grown by the detection
                    // distance on each side, does not contain the hit point. Only the rest pay for
                    // the distance calculation.
                    if (detectPixel.X < pixelA.X - detectionDistance && detectPixel.X < pixelB.X - detectionDistance)
                    {
                        continue;
                    }
                    if (pixelA.X + detectionDistance < detectPixel.X && pixelB.X + detectionDistance < detectPixel.X)
                    {
                        continue;
                    }
                    if (detectPixel.Y < pixelA.Y - detectionDistance && detectPixel.Y < pixelB.Y - detectionDistance)
                    {
                        continue;
                    }
                    if (pixelA.Y + detectionDistance < detectPixel.Y && pixelB.Y + detectionDistance < detectPixel.Y)
                    {
                        continue;
                    }

                    PointFloat pointA;
                    pointA.X = pixelA.X;
                    pointA.Y = pixelA.Y;

                    PointFloat pointB;
                    pointB.X = pixelB.X;
                    pointB.Y = pixelB.Y;
                    // The segment index is added when the distance from the hit point to the line
                    // through the two projected ends is within the detection distance.
                    if (MathRoutines.PointDistanceFromLine(pointA, pointB, detectPixel) <= detectionDistance)
                    {
                        returnedSegments.Add(i);
                    }
                }
            }
            else
            {
                // Each worker fills its own list, created by createInit, and the lists are merged
                // at the end. The order of indexes in the result then depends on the scheduling.
                Parallel.For(
                    0,
                    segmentCount,
                    ParallelSettings.Options,
                    createInit,

                    (i, loopState, currentList) =>
                    {
                        double axiX = m_aLineSegments[i].AX;
                        double axiY = m_aLineSegments[i].AY;
                        double bxiX = m_aLineSegments[i].BX;
                        double bxiY = m_aLineSegments[i].BY;

                        RenderingDefinitions.PointFloat pixelA = viewDone.rjsie(axiX, axiY, pixelYGraphTop, pixelYGraphHeight, m_axisX, m_axisY).ToRenderingType();
                        RenderingDefinitions.PointFloat pixelB = viewDone.rjsie(bxiX, bxiY, pixelYGraphTop, pixelYGraphHeight, m_axisX, m_axisY).ToRenderingType();

                        if (detectPixel.X < pixelA.X - detectionDistance && detectPixel.X < pixelB.X - detectionDistance)
                        {
                            return currentList;
                        }
                        if (pixelA.X + detectionDistance < detectPixel.X && pixelB.X + detectionDistance < detectPixel.X)
                        {
                            return currentList;
                        }
                        if (detectPixel.Y < pixelA.Y - detectionDistance && detectPixel.Y < pixelB.Y - detectionDistance)
                        {
                            return currentList;
                        }
                        if (pixelA.Y + detectionDistance < detectPixel.Y && pixelB.Y + detectionDistance < detectPixel.Y)
                        {
                            return currentList;
                        }

                        PointFloat pointA;
                        pointA.X = pixelA.X;
                        pointA.Y = pixelA.Y;

                        PointFloat pointB;
                        pointB.X = pixelB.X;
                        pointB.Y = pixelB.Y;
                        if (MathRoutines.PointDistanceFromLine(pointA, pointB, detectPixel) <= detectionDistance)
                        {
                            currentList.Add(i);
                        }
                        return currentList;
                    },
                    (partialList) =>
                    {
                        //sync
                        lock (returnedSegments)
                        {
                            // The lock guards returnedSegments, because the finally delegates of
                            // different workers can run at the same time.
                            returnedSegments.AddRange(partialList);
                        }
                    });
            }

            return returnedSegments;
        }

        /// <summary>
        /// Returns angles in radians, one per pair of stroke points. Each pair i is at indexes 2i
        /// and 2i+1, and the double array supplies the Tag with the source segment index.
        /// </summary>
        private float[] PolyLineAngle(RenderingDefinitions.PointFloat[] aPointStrokeFloat, PointDouble2D[] aPointFloat)
        {
            int iSegments = aPointStrokeFloat.Length / 2;
            float[] aAngle = new float[iSegments];
            for (int i = 0; i < iSegments; i++)
            {
                // When both ends land on the same pixel, the pixel delta has no direction. The
                // angle then comes from the data: a vertical segment gives pi/2, a horizontal one
                // gives 0, and any other uses atan2 of the data deltas.
                if (aPointStrokeFloat[i * 2 + 1].Y == aPointStrokeFloat[i * 2].Y && aPointStrokeFloat[i * 2 + 1].X == aPointStrokeFloat[i * 2].X)
                {
                    int iLineSegment = (int)aPointFloat[i * 2].Tag;
                    if (m_aLineSegments[iLineSegment].AX == m_aLineSegments[iLineSegment].BX)
                    {
                        aAngle[i] = (float)Math.PI / 2; //90
                    }
                    else if (m_aLineSegments[iLineSegment].AY == m_aLineSegments[iLineSegment].BY)
                    {
                        aAngle[i] = 0;
                    }
                    else
                    {
                        aAngle[i] = ChartTools.fxAtan2((float)(m_aLineSegments[iLineSegment].BY - m_aLineSegments[iLineSegment].AY),
                                                    (float)(m_aLineSegments[iLineSegment].BX - m_aLineSegments[iLineSegment].AX));
                    }
                }
                else
                {
                    // Normal case: atan2 of the pixel deltas, taken from the second point minus
                    // the first.
                    aAngle[i] = ChartTools.fxAtan2(aPointStrokeFloat[i * 2 + 1].Y - aPointStrokeFloat[i * 2].Y, aPointStrokeFloat[i * 2 + 1].X - aPointStrokeFloat[i * 2].X);
                }
            }
            return aAngle;
        }

        /// <summary>
        /// The statistics are rebuilt before the base invalidation runs.
        /// </summary>
        public override void InvalidateData()
        {
            InitializeStat();
            base.InvalidateData();
        }

        /// <summary>
        /// Unlike PointStrokeData, this path disposes all stroke data of the layer and builds a
        /// polyline for every segment, with no Y or X filtering and no cache items.
        /// </summary>
        internal void PointStrokeInvalidate(double dMinX, double dMaxX, int iLayer)
        {
            FreeDataLineStroke(iLayer, true);
            if (iLayer == 0 && m_polyLineHighlightOff != null)
            {
                m_polyLineHighlightOff.Dispose();
                m_polyLineHighlightOff = null;
            }
            else if (iLayer != 0 && m_polyLineHighlightOn != null)
            {
                m_polyLineHighlightOn.Dispose();
                m_polyLineHighlightOn = null;
            }

            if (m_Chart == null || m_Chart.m_rd == null)
            {
                return;
            }

            if (m_aLineSegments == null)
            {
                return;
            }

            int iSegments = m_aLineSegments.Length;
            // Pairs are written A then B for each segment, so consecutive points 2j and 2j+1 form
            // segment j.
            PointDouble2D[] aPointDouble = new PointDouble2D[iSegments * 2];
            int i = 0;
            for (int j = 0; j < iSegments; j++)
            {
                aPointDouble[i].X = m_aLineSegments[j].AX;
                aPointDouble[i++].Y = m_aLineSegments[j].AY;
                aPointDouble[i].X = m_aLineSegments[j].BX;
                aPointDouble[i++].Y = m_aLineSegments[j].BY;
            }

            ViewXY viewxy = (ViewXY)m_Parent;
            float fPixelYGraphTop = 0;
            float fPixelYGraphHeight = 0;
            m_axisY.GetGraphSegmentTopAndHeight(out fPixelYGraphTop, out fPixelYGraphHeight);

            RenderingDefinitions.PointFloat[] aPointsFloat = new RenderingDefinitions.PointFloat[aPointDouble.Length];
            viewxy.rjsih(iLayer, aPointDouble, fPixelYGraphTop, fPixelYGraphHeight, dMinX, dMaxX, m_axisX, m_axisY, ref aPointsFloat);

            // Blink and Simple widen the highlight line by 2 pixels. Any other highlight mode
            // keeps fWidth at 0 and blends the line color with itself.
            if (IsHighlighted())
            {
                ColorRD colorOuterHighlight = DefaultColors.SimpleHighlightGradient.ToColorRD();
                float fWidth = 0;
                if (m_mouseHighlight == Highlight.Blink)
                {
                    colorOuterHighlight = m_Chart.BackgroundColor;
                    fWidth = 2;
                }
                else if (m_mouseHighlight == Highlight.Simple)
                {
                    colorOuterHighlight = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    fWidth = 2;
                }
                else
                {
                    colorOuterHighlight = m_lineStyle.m_color;
                }

                // The temporary style has no parent and is disposed after RenderPolyLine has used
                // it. The series style is passed directly in the plain branch.
                LineStyle lineStyleHighlight = new LineStyle(null);
                lineStyleHighlight.m_dWidth = (m_lineStyle.m_dWidth + fWidth);
                lineStyleHighlight.m_enumPattern = m_lineStyle.m_enumPattern;
                lineStyleHighlight.m_iPatternScale = m_lineStyle.m_iPatternScale;
                lineStyleHighlight.m_patternSettings = m_lineStyle.m_patternSettings;
                lineStyleHighlight.m_color = m_lineStyle.m_color.Blend(colorOuterHighlight, 50);
                lineStyleHighlight.m_enumAntiAliasing = m_lineStyle.m_enumAntiAliasing;

                if (iLayer == 0)
                {
                    m_polyLineHighlightOff = m_Chart.m_polyLineRenderer.RenderPolyLine(aPointsFloat, true, lineStyleHighlight, true);
                }
                else
                {
                    m_polyLineHighlightOn = m_Chart.m_polyLineRenderer.RenderPolyLine(aPointsFloat, true, lineStyleHighlight, true);
                }
                lineStyleHighlight.Dispose();
            }
            else
            {
                if (iLayer == 0)
                {
                    m_polyLineHighlightOff = m_Chart.m_polyLineRenderer.RenderPolyLine(aPointsFloat, true, m_lineStyle, true);
                }
                else
                {
                    m_polyLineHighlightOn = m_Chart.m_polyLineRenderer.RenderPolyLine(aPointsFloat, true, m_lineStyle, true);
                }
            }
        }

        /// <summary>
        /// After Clear, Lines returns null. The draw and hit-test paths check for null.
        /// </summary>
        public override void Clear()
        {
            // Draw data is released with bDisposeAll before the array is dropped, and a property
            // change is then raised so the chart redraws.
            FreeDrawData(true);
            m_aLineSegments = null;

            OnPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// The base and title draw data are freed for either layer.
        /// </summary>
        internal void FreeDataLineStroke(int iLayer, bool bDisposeAll = false)
        {
            base.FreeDrawData(false);
            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            if (iLayer == 0)
            {
                if (bDisposeAll)
                {
                    // With bDisposeAll, layer 0 disposes every cache item and the shared off-layer
                    // context.
                    m_listPointsCacheHighlightOff.DisposeAllAndClear();
                    BufferContext.DisposeBufferContext(ref m_bufContextStrokeHighlightOff);
                }
                else
                {
                    // Without bDisposeAll, each cache item's contexts are disposed except the
                    // shared off-layer context, which survives for the next PointStrokeData.
                    foreach (var pointCacheLight in m_listPointsCacheHighlightOff)
                    {
                        foreach (var bufContextItem in pointCacheLight.m_listPointStrokeBufferContext)
                        {
                            BufferContext context = bufContextItem as BufferContext;
                            if (context != null && context != m_bufContextStrokeHighlightOff)
                            {
                                context.Dispose();
                            }
                        }
                    }
                    m_listPointsCacheHighlightOff.Clear();
                }
                m_bStrokeDataInvalidated = true;
            }
            else
            {
                // Other layers keep their context unless bDisposeAll is set. Either way the layer
                // is marked invalidated, so the next draw refills it.
                if (bDisposeAll)
                {
                    BufferContext.DisposeBufferContext(ref m_bufContextStrokeHighlightOn);
                }
                m_bHighlightStrokeDataInvalidated = true;
            }
        }

        /// <summary>
        /// Both layers are freed, and the title rectangles are reset so the layout is measured
        /// again.
        /// </summary>
        /// <summary>
        /// Legend box icon line, built and drawn by the chart (016 m_ddLegendBoxIcon).
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData rbnga;

        /// <summary>
        /// The base data is freed first, and then the legend box icon draw data, which is set to
        /// null.
        /// </summary>
        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnga);
        }

        /// <summary>
        /// Passes bDisposeAll through to both layer 0 and layer 1.
        /// </summary>
        internal override void FreeDrawData(bool bDisposeAll = false)
        {
            FreeDataLineStroke(0, bDisposeAll);
            FreeDataLineStroke(1, bDisposeAll);

            if (m_title != null)
            {
                m_title.m_rectTitle = RectangleRD.Empty;
                m_title.m_rectLimitedBounds = RectangleRD.Empty;
            }
        }

        /// <summary>
        /// Releases the point buffer contexts of both layers, and then the base color resources.
        /// </summary>
        internal override void ColorsDispose()
        {
            BufferContext.DisposeBufferContext(ref m_bufContextPointHighlightOff);
            BufferContext.DisposeBufferContext(ref m_bufContextPointHighlightOn);
            base.ColorsDispose();
        }

        /// <summary>
        /// Returns an empty string, not a series description.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Counts and flags are reset first, so with null segments the statistics end with zero
        /// counts and StatDataValid false. For example, the segments (0, 1)-(4, -2) and (2, 5)-(3,
        /// 0) give PointCount 4, X from 0 to 4 and Y from -2 to 5.
        /// </summary>
        internal void InitializeStat()
        {
            m_stat.PointCount = 0;
            m_stat.StatDataValid = false;
            m_stat.VisiblePointCount = 0;

            if (m_aLineSegments != null)
            {
                // An empty array still sets StatDataValid to true, with the minima left at
                // Double.MaxValue and the maxima at Double.MinValue.
                int iLineCount = m_aLineSegments.Length;
                m_stat.PointCount = iLineCount * 2;

                //Min Max of XY axis
                double dAXMin = Double.MaxValue;
                double dAXMax = Double.MinValue;
                double dAYMin = Double.MaxValue;
                double dAYMax = Double.MinValue;

                for (int i = 0; i < iLineCount; i++)
                {
                    if (m_aLineSegments[i].AX < dAXMin)
                    {
                        dAXMin = m_aLineSegments[i].AX;
                    }
                    if (m_aLineSegments[i].AX > dAXMax)
                    {
                        dAXMax = m_aLineSegments[i].AX;
                    }
                    if (m_aLineSegments[i].BX < dAXMin)
                    {
                        dAXMin = m_aLineSegments[i].BX;
                    }
                    if (m_aLineSegments[i].BX > dAXMax)
                    {
                        dAXMax = m_aLineSegments[i].BX;
                    }
                    if (m_aLineSegments[i].AY < dAYMin)
                    {
                        dAYMin = m_aLineSegments[i].AY;
                    }
                    if (m_aLineSegments[i].AY > dAYMax)
                    {
                        dAYMax = m_aLineSegments[i].AY;
                    }
                    if (m_aLineSegments[i].BY < dAYMin)
                    {
                        dAYMin = m_aLineSegments[i].BY;
                    }
                    if (m_aLineSegments[i].BY > dAYMax)
                    {
                        dAYMax = m_aLineSegments[i].BY;
                    }
                }

                m_stat.VisibleXMin = dAXMin;
                m_stat.VisibleXMax = dAXMax;
                m_stat.VisibleYMin = dAYMin;
                m_stat.VisibleYMax = dAYMax;

                m_stat.XMin = dAXMin;
                m_stat.XMax = dAXMax;

                // VisiblePointCount holds the segment count, while PointCount is twice that.
                m_stat.VisiblePointCount = iLineCount;

                m_stat.StatDataValid = true;
            }
        }

        /// <summary>
        /// The changed flags of the base, style and title are OR-ed together. A missing style or
        /// title is recreated with defaults, and that path adds nothing to the result.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt parent)
        {
            bool bChanged = base.SetNewParent(parent);

            if (m_lineStyle != null)
            {
                bChanged |= m_lineStyle.PropagateSettings(this);
            }
            else
            {
                SetDefaults();
            }

            if (m_title != null)
            {
                bChanged |= m_title.PropagateSettings(this);
            }
            else
            {
                CreateTitle();
            }

            return bChanged;
        }
        #endregion

        #region Methods : Import/Export
        /// <summary>
        /// Loads LineCollection from CSV file, that was saved with SaveToCSV method.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // Returns false when the file does not exist.
            if (ChartTools.FileExists(file) == false)
            {
                return false;
            }

            List<SegmentLine> list = new List<SegmentLine>();
            char cSeparator;
            char cSeparatorReal;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cSeparator, out cSeparatorReal);

            // Each row goes through ParseLineFromCSV into a local list. Item1 of the result
            // decides whether the list replaces the segments; on false the current segments stay.
            if (ChartTools.ReadCsvFile(file, separator, line => ParseLineFromCSV(line, cSeparator, list)).Item1)
            {
                // Assigning through Lines rebuilds the statistics under the lock and raises the
                // property change.
                Lines = list.ToArray();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves LineCollection to CSV file in .CSV format.
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // The target is deleted first, and File.CreateText then creates or overwrites it.
            bool bReturn = false;

            ChartTools.TryDelete(file);

            using (StreamWriter sw = File.CreateText(file))
            {
                // With null segments, the file is left empty and the method still returns true.
                if (m_aLineSegments != null)
                {
                    SegmentLine lineseg;

                    char cSeparator;
                    char cSeparatorReal;
                    // The header and every row end with a trailing separator, which
                    // ParseLineFromCSV removes with TrimEnd.
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cSeparator, out cSeparatorReal);

                    //write header
                    sw.WriteLine("AX" + cSeparator + "AY" + cSeparator + "BX" + cSeparator + "BY" + cSeparator);

                    //write coords to file
                    int iCount = m_aLineSegments.Length;
                    for (int i = 0; i < iCount; i++)
                    {
                        // For example, with ';' as the separator, a segment from (1, 2) to (3, 4)
                        // is written as the values 1, 2, 3 and 4 in order, each followed by ';'.
                        // The second separator value is passed to the value formatter.
                        lineseg = m_aLineSegments[i];
                        //                                  AX                          AY                          BX                              BY
                        string strWrite = ChartTools.DoubleValueToLineCSV(lineseg.AX, cSeparatorReal) + cSeparator +
                                          ChartTools.DoubleValueToLineCSV(lineseg.AY, cSeparatorReal) + cSeparator +
                                          ChartTools.DoubleValueToLineCSV(lineseg.BX, cSeparatorReal) + cSeparator +
                                          ChartTools.DoubleValueToLineCSV(lineseg.BY, cSeparatorReal) + cSeparator;

                        sw.WriteLine(strWrite);
                    }
                }
                bReturn = true;
            }

            return bReturn;
        }

        /// <summary>
        /// A row is accepted only when, after trailing separators are removed, it splits into
        /// exactly four fields, in the order AX, AY, BX, BY.
        /// </summary>
        bool ParseLineFromCSV(string strLine, char cSeparator, List<SegmentLine> list)
        {   
            // For example, "1;2;3;4;" trims to "1;2;3;4" and splits into four fields. "1;2;3"
            // gives three fields and is rejected with nothing added.
            string[] split = strLine.TrimEnd(cSeparator).Split(cSeparator);
            if (split.Length != 4)
            {
                return false;
            }
            SegmentLine line = new SegmentLine();
            line.AX = ConvertStringToDouble(split[0]);
            line.AY = ConvertStringToDouble(split[1]);
            line.BX = ConvertStringToDouble(split[2]);
            line.BY = ConvertStringToDouble(split[3]);

            list.Add(line);
            return true;
        }
        #endregion

        #region IDataCursor<PointDouble2D> Members

        /// <summary>
        /// Finds the data point or segment position nearest to the cursor. On no result it returns
        /// NaN for both the data point and the snapped pixel position, with distance left at
        /// float.MaxValue.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.rbrkj(PointFloat position, DataCursor.DataCursor cursor, out PointFloat snappedPosition, out float distance)
        {
            distance = float.MaxValue;

            int iPointCount = m_aLineSegments != null ? m_aLineSegments.Length : 0;
            // A hidden series or an empty or null segment array produces no tracking result.
            if (!m_bVisible || iPointCount < 1)
            {
                snappedPosition = new ElvaRo.WPF.Charting.PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(Double.NaN, Double.NaN);
            }

            // The X axis cache item for the cursor position limits the search. Without one the NaN
            // result is returned.
            int iXAxisMatch = m_axisX.CoordToPixel_match_cache(position.X);
            XAxisCacheItem xAxisCache = m_axisX.CoordToPixel_hasToBeAccurate((int)position.X, (int)position.Y, iXAxisMatch, false);
            if (xAxisCache == null)
            {
                snappedPosition = new ElvaRo.WPF.Charting.PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(Double.NaN, Double.NaN);
            }
            var poolBounds = new RectangleRD(xAxisCache.Rectangle.Left, (float)m_Chart.m_iYGraphSegmentTopLocation, xAxisCache.Rectangle.Width, (float)(m_Chart.m_iSeriesGraphHeight - m_Chart.m_iYGraphSegmentTopLocation - m_Chart.m_iYGraphSegmentBottomOffset));

            //init tracking results
            float fTrackingSnappedDistanceMin = float.MaxValue;
            RenderingDefinitions.PointFloat pointTrackedAndSnapped = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            PointDouble2D pointTrackedReturned = new PointDouble2D(Double.NaN, Double.NaN);

            for (int j = 0; j < iPointCount; j++)
            {
                SegmentLine lseg = m_aLineSegments[j];
                double dX = lseg.AX;
                double dY = lseg.AY;
                double dX2 = lseg.BX;
                double dY2 = lseg.BY;

                // A segment is skipped only when both its end points lie on the same side outside
                // the cache item's current X range.
                if (dX < xAxisCache.X_Current_Min && dX2 < xAxisCache.X_Current_Min)
                {
                    continue;
                }
                if (xAxisCache.X_Current_Max < dX && xAxisCache.X_Current_Max < dX2)
                {
                    continue;
                }

                // When snapping to data points, each end point is tried on its own and the segment
                // between them is ignored.
                if (cursor.m_bSnapToNearestDataPoint)
                {
                    // X takes +0.5 before truncation, and one pixel less on a reversed axis. For
                    // example, 10.3 becomes 10, or 9 when reversed. Y is rounded with Floor of the
                    // value plus 0.5.
                    float fPixelX = (m_axisX.m_bReversed) ? m_axisX.ValueToCoordPx(dX, false, xAxisCache) + 0.5f - 1 : m_axisX.ValueToCoordPx(dX, false, xAxisCache) + 0.5f;
                    if (float.IsNaN(fPixelX) == false)
                    {
                        RenderingDefinitions.PointFloat posPixelsSnappedToNearestDataPoints_pixels;
                        posPixelsSnappedToNearestDataPoints_pixels.X = (int)fPixelX;
                        posPixelsSnappedToNearestDataPoints_pixels.Y = (float)Math.Floor(m_axisY.CoordToPixelWithinSegment(dY) + 0.5);

                        float fDistancePixels = MathRoutines.DistanceOfPoints(position.ToRenderingType(), posPixelsSnappedToNearestDataPoints_pixels);
                        // The comparison uses <=, so on equal distances the later end point or
                        // segment wins.
                        if (fDistancePixels <= fTrackingSnappedDistanceMin)
                        {
                            fTrackingSnappedDistanceMin = fDistancePixels;
                            pointTrackedReturned.X = dX;
                            pointTrackedReturned.Y = dY;
                            pointTrackedAndSnapped = posPixelsSnappedToNearestDataPoints_pixels;
                        }
                    }


                    fPixelX = (m_axisX.m_bReversed) ? m_axisX.ValueToCoordPx(dX2, false, xAxisCache) + 0.5f - 1 : m_axisX.ValueToCoordPx(dX2, false, xAxisCache) + 0.5f;
                    if (float.IsNaN(fPixelX) == false)
                    {
                        RenderingDefinitions.PointFloat posPixelsSnappedToNearestDataPoints_pixels;
                        posPixelsSnappedToNearestDataPoints_pixels.X = (int)fPixelX;
                        posPixelsSnappedToNearestDataPoints_pixels.Y = (float)Math.Floor(m_axisY.CoordToPixelWithinSegment(dY2) + 0.5);

                        float fDistancePixels = MathRoutines.DistanceOfPoints(position.ToRenderingType(), posPixelsSnappedToNearestDataPoints_pixels);
                        if (fDistancePixels <= fTrackingSnappedDistanceMin)
                        {
                            fTrackingSnappedDistanceMin = fDistancePixels;
                            pointTrackedReturned.X = dX2;
                            pointTrackedReturned.Y = dY2;
                            pointTrackedAndSnapped = posPixelsSnappedToNearestDataPoints_pixels;
                        }
                    }
                }
                else
                {
                    bool foundtmp;
                    // Without snapping, the base NearestSegment compares the cursor with the
                    // segment itself and updates the same minimum distance and results by
                    // reference.
                    NearestSegment(position, ref fTrackingSnappedDistanceMin, ref pointTrackedAndSnapped, ref pointTrackedReturned, dX, dY, dX2, dY2, xAxisCache, m_bLimitYToStackSegment, out foundtmp, false);
                }
            }
            snappedPosition = pointTrackedAndSnapped.ToChartType();
            return pointTrackedReturned;
        }
        #endregion

        #region Accessors - Legend related
        /// <summary>
        /// Returns an empty string while no title exists.
        /// </summary>
        internal override string GetTitleTextParameters()
        {
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// The title color used here is the line style color, not the title's own color.
        /// </summary>
        internal override ColorRD GetTitleColor()
        {
            return m_lineStyle.m_color;
        }
        #endregion

        #region public Accessors
        /// <summary>
		/// Series title.
		/// </summary>
		[DescriptionAttribute("Series title.")]
        public SeriesTitle Title
		{
			get
			{
				return m_title;
			}
			// SetTitle replaces the title through the base overload. The property change with flag
			// 0 then follows.
			set
			{
				SetTitle(value);

                //We can be sure that 0 axes are changed and all data is valid, but this change might change chart layout.
                OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Line style.
		/// </summary>
		[DescriptionAttribute("Line style.")]
        public LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			// A new style disposes the old one, and null restores the defaults. The setter then
			// raises the property change with flag 32u.
			set
			{
				SetLineStyle(value);
                //We can be sure that 0 axes are changed and all data is valid
                OnPropertyChanged(this, this, 32u, "");
			}
		}

        /// <summary>
        /// Statistics of the series.
        /// </summary>
        [DescriptionAttribute("Statistics of the series.")]
        public LineSeriesStat Statistics
        {
            // Returns the statistics field. The values are current only after InitializeStat has
            // run since the segments last changed.
            get
            {
                return m_stat;
            }
        }

        /// <summary>
		/// LineCollection will be drawn behind bars.
		/// </summary>
		[DescriptionAttribute("LineCollection will be drawn behind bars.")]
        public bool Behind
		{
			get
			{
				return m_bBehind;	
			}
			// The flag is only stored and announced here. Drawing it behind bars is up to the view
			// that reads it.
			set
			{
				m_bBehind = value;

                //We can be sure that 0 axes are changed and all data is valid, but this change might change chart layout.
                OnPropertyChanged(this, this, 0, "");
			}
		}
		#endregion

        #region Properties
        /// <summary>
        /// Line segments
        /// </summary>
        [DescriptionAttribute("Line segments")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SegmentLine[] Lines
        {
            get
            {
                return m_aLineSegments;
            }
            set
            {
                // The array is stored as given, without copying, so later edits to its elements
                // are not seen until InvalidateData or another assignment rebuilds the statistics.
                lock (m_thisLock)
                {
                    m_aLineSegments = value;
                    InitializeStat();
                }

                //We can be sure that 0 axes are changed and all data is valid.
                OnPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [DescriptionAttribute("Cursor tracking enabled.")]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            // Stores the flag and raises the property change with flag 0. The data cursor tracking
            // code above does not read it.
            set
            {
                m_bEnableCursorTracking = value;

                //We can be sure that 0 axes are changed and all data is valid, but this change might change chart layout.
                OnPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }
    #endregion
}
