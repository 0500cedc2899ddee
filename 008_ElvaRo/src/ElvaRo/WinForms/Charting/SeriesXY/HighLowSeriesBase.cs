/*
 * Keeps the point buffer of a high-low or area series and turns it into screen data.
 * GetDrawGraphArray maps the visible points to pixel positions, and atnta merges them into one
 * column per X pixel, splits the columns into runs at data breaks and stores each run as a
 * coordinate block on one of two cursor pages. Both passes start from
 * SeekVisibleRangeStartPointIndex and carry their place between frames in seek hints and resume
 * indices, which DeletePointsBeforeX rebases and Clear resets. The cursor solvers binary-search
 * those blocks under m_lock_access_to_coords for the screen Y range at a screen X, so they find
 * nothing until atnta has run; SolveYValueAtXValue instead interpolates values straight from the
 * points. The path group lists built by the chart are trimmed while scrolling, hit-tested by
 * IsPositionOver and released by FreeDrawData, and the legend methods draw a small icon from the
 * fill, line and point styles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WPF.BindableCharting;
using SegmentPathGroup = global::gtayy;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// HighLow series.
	/// </summary>
	[Serializable]
	[DescriptionAttribute("HighLow series.")]
	[TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class HighLowSeriesBase : PointLineSeriesBase, ITrackable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader, ISingleLineSeriesSolveResultReturningSeries, ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>, ILegendBoxItem
	{
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal float naues; // m_fDeceedCoordinate
        [NonSerialized] internal float nauer; // m_fExceedCoordinate
        [NonSerialized] internal bool nauex; // m_bUseStencilFill
        [NonSerialized] internal bool nauey; // m_bLimitExceeded
        [NonSerialized] internal bool nauet; // m_bShiftOldData
        // Set by HighLowSeries and AreaSeries whenever their points change (nothing reads it).
        [NonSerialized] internal bool m_bPointsChanged;
        [NonSerialized] internal float naueu; // m_fScrollModeOldShiftX
        [NonSerialized] internal object naueh; // m_vbPageLowLine0
        [NonSerialized] internal object nauei; // m_vbPageHighLine0
        [NonSerialized] internal float nauev; // m_fScrollModeOldShiftXPoint
        /// <summary>
        /// Each of these accessors returns the field's own list, not a copy, so anything added
        /// through them is what FreeDrawData disposes, Clear empties, IsPositionOver hit-tests and
        /// ShiftDrawDataToAxisPosition trims.
        /// </summary>
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> nauee { get { return m_fillSegmentsClipped; } } // m_ddAreaList1: this class's m_fillSegmentsClipped
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naueg { get { return m_fillReverseSegmentsClipped; } } // m_ddAreaList1Reversed: this class's m_fillReverseSegmentsClipped
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> nauec { get { return m_highLineSegmentsClipped; } } // m_ddLineListHigh1: this class's m_highLineSegmentsClipped
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> nauea { get { return m_lowLineSegmentsClipped; } } // m_ddLineListLow1: this class's m_lowLineSegmentsClipped
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> nauem { get { return m_lowPointSegmentsClipped; } } // m_ddPointsListLow1: this class's m_lowPointSegmentsClipped
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> naueo { get { return m_highPointSegmentsClipped; } } // m_ddPointsListHigh1: this class's m_highPointSegmentsClipped
        // Hooks that the subclasses override; the base does nothing.
        internal virtual void UpdateDrawData() { }

        #region --- Fields ---

        /// <summary>
        /// Backs the Antialias property; its setter raises a ChartElementData change.
        /// </summary>
        internal bool m_bAntialias;
        /// <summary>
        /// Main area fill. CreateFill disposes any previous instance before making a yellow
        /// default, and privSetFillEx disposes the old fill when a new one is assigned, so
        /// assigning this field directly skips that disposal. The legend icon takes its colour and
        /// gradient from it.
        /// </summary>
        internal Fill m_fill;
        /// <summary>
        /// Second fill, purple by default. FreeDrawData reads its style and gradient type, together
        /// with m_fill's, to decide m_bAntialiasUsed for a HighLowSeries.
        /// </summary>
        internal Fill m_fillReverse;
        internal bool m_bUseLimits;
        /// <summary>
        /// System.Drawing twins of the ColorRD colour fields below. These three are serialized
        /// while the ColorRD ones are NonSerialized, so after deserialization
        /// RecalculateGenericColors rebuilds the ColorRD values from them; the property setters and
        /// RecalculateFlexibleUIColors keep both sides equal at other times.
        /// </summary>
        private System.Drawing.Color m_colorSimpleHighlightUI;
        private System.Drawing.Color m_colorExceedUI;
        private System.Drawing.Color m_colorDeceedUI;
        internal const int ciPointInitialSize = 0;
        /// <summary>
        /// Vertex buffer handles held as plain objects. FreeDrawData hands them to the chart
        /// renderer's DisposeVertexBuffer only while the chart is valid and has a renderer, and
        /// sets them to null in either case; Dispose also drops the references.
        /// </summary>
        [NonSerialized]
        internal object D2DVertexBuffer_highPoints;
        [NonSerialized]
        internal object D2DVertexBuffer_lowPoints;
        /// <summary>
        /// Fill used for the legend icon. Dispose disposes it, FreeDrawData releases its brushes,
        /// and ReleaseRenderingRegisteredResourcesFromFillAndLineStructures frees its bitmap
        /// texture.
        /// </summary>
        internal Fill m_fillLegendIcon;
        /// <summary>
        /// Cached low-line legend path built by whdex. It is rebuilt only when null or when the
        /// caller allows draw data updates, so a style change reaches the legend only after one of
        /// those; FreeDrawData and ReleaseD2dObjectMembersSpecificToThisClass dispose it.
        /// </summary>
        [NonSerialized]
        internal DrawData D2DPath_lowLineSegm_AlignedForLegend;
        // The high-side counterparts of the legend-icon draw data (m_ddLegendIconLine / m_ddLegendIconPoint), which whdex/whdey and
        // FreeDrawData use under these names.
        [NonSerialized]
        internal DrawData D2DPath_highLineSegm_AlignedForLegend;
        /// <summary>
        /// Cached point-shape draw data for the high end icon of the legend; whdex fills it through
        /// MakeShapeListDrawData and FreeDrawData disposes it and sets it to null.
        /// </summary>
        [NonSerialized]
        internal DrawData D2DBitmap_highend;
        [NonSerialized]
        internal DrawData D2DBitmap_lowend;
        /// <summary>
        /// Together with D2DBitmap_highend_reverse, disposed and then set to null by FreeDrawData;
        /// IsFillOrLineD2DPathInUse does not look at these two.
        /// </summary>
        [NonSerialized]
        internal DrawData D2DBitmap_lowend_reverse;
        [NonSerialized]
        internal DrawData D2DBitmap_highend_reverse;
        /// <summary>
        /// Point styles of the two ends. The legend methods overwrite their width, height and
        /// border width while building the icon and write the saved values back before moving on.
        /// </summary>
        internal PointShapeStyle m_pointStyleHigh;
        internal PointShapeStyle m_pointStyleLow;
        /// <summary>
        /// Visibility flags of the end points: GetOrCreateSegmentGroupIndex adds point groups only
        /// for visible ends, and the legend methods draw only the visible end icons.
        /// </summary>
        internal bool m_bPointsVisibleLow;
        internal bool m_bPointsVisibleHigh;
        /// <summary>
        /// Style of the low line. GetSeriesColor returns its colour when the data cursor last chose
        /// the low side.
        /// </summary>
        internal LineStyle m_lineStyleLow;
        // Read and set by this class; the comments give the descriptive names.
        [NonSerialized] internal int m_iDrawStartIndex; // m_iPointsLastRangeSeekStartPointIndex0
        [NonSerialized] internal int m_iDrawStartIndexSecondary; // m_iPointsLastRangeSeekStartPointIndex1
        /// <summary>
        /// Clear resets both of these to 0 together with the draw start hints.
        /// </summary>
        [NonSerialized] internal int m_iScrollSegmentIndex; // m_iLineLastRangeSeekStartPointIndex0
        [NonSerialized] internal int m_iScrollSegmentIndexSecondary; // m_iLineLastRangeSeekStartPointIndex1
        /// <summary>
        /// FreeDrawData sets this back to -1 each time the draw data is released.
        /// </summary>
        [NonSerialized] internal int m_iDrawnGraphSegmHash = -1; // m_iNextContinuousLinePointIndex
        /// <summary>
        /// Guards the two cursor coordinate pages: atnta appends blocks under it, and
        /// SolveYCoordAtXCoord and privGetValueYatScreenX read the blocks under it.
        /// </summary>
        [NonSerialized] internal object m_lock_access_to_coords = new object(); // m_lockCursorResolverData
        /// <summary>
        /// privSetIndividualPointColoring ORs each real change into this flag, so setting the same
        /// target again never clears it.
        /// </summary>
        [NonSerialized] internal bool mbPalettedMultiColoring; // IndividualPointColoring changed
        [NonSerialized]
        internal float m_fLastCursorX;
        [NonSerialized]
        internal float m_fLastCursorY;
        [NonSerialized]
        internal bool m_bLastCursorValid;
        [NonSerialized]
        internal float m_fLastCursorTop;
        [NonSerialized]
        internal float m_fLastCursorBottom;
        [NonSerialized]
        internal CoordinateEntry m_lastSolvedEntry;
        /// <summary>
        /// FreeDrawData sets this back to false each time the draw data is released.
        /// </summary>
        [NonSerialized]
        internal bool m_bClippedPointTableBuilt;
        /// <summary>
        /// Per-point colouring target. When it is not Off, GetDrawGraphArray copies each drawn
        /// point's ColorInt into colorsOut; the interface property PointColoringTaget exposes it.
        /// </summary>
        [NonSerialized]
        internal PointColoringTarget m_enumIndividualPointColoring;
        /// <summary>
        /// Which line the data cursor chose last. Its default value 0 is NearestSide.Low, so before
        /// any cursor query GetSeriesColor already returns the low line colour when a low style
        /// exists.
        /// </summary>
        [NonSerialized]
        private NearestSide m_nearestSide;
        /// <summary>
        /// Backing delegate of OldDataDropped; the event accessors replace it through
        /// Interlocked.CompareExchange and RaiseOldDataDropped invokes it.
        /// </summary>
        [NonSerialized]
        private OldDataDroppedEventHandler m_oldDataDropped;
        /// <summary>
        /// Defaults for ExceedLimit (100) and DeceedLimit (10); the setters store any value as
        /// given, with no check that the exceed limit lies above the deceed limit.
        /// </summary>
        internal double m_dExceedLimit = 100;
        internal double m_dDeceedLimit = 10;
        /// <summary>
        /// Backs ScrollModePointsKeepLevel; the default is 5 and the setter turns values below 1
        /// into 1.
        /// </summary>
        internal int m_iScrollModePointsKeepLevel = 5;
        [NonSerialized]
        internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(128, ColorRD.White);
        [NonSerialized]
        internal ColorRD m_colorExceed = ColorRD.Red;
        /// <summary>
        /// Reads and writes the ColorRD field directly; unlike the ExceedColor setter it does not
        /// update m_colorExceedUI.
        /// </summary>
        internal ColorRD naudv { get { return m_colorExceed; } set { m_colorExceed = value; } }
        [NonSerialized]
        internal ColorRD m_colorDeceed = ColorRD.Green;
        /// <summary>
        /// Same direct access for the deceed colour, leaving m_colorDeceedUI as it was.
        /// </summary>
        internal ColorRD naudw { get { return m_colorDeceed; } set { m_colorDeceed = value; } }
        [NonSerialized]
        internal List<CoordinateBlock<CoordinateEntry>> m_Drawarr_coordNearestValue = new List<CoordinateBlock<CoordinateEntry>>();
        [NonSerialized]
        internal List<CoordinateBlock<CoordinateEntry>> m_Drawarr2_coordNearestValue = new List<CoordinateBlock<CoordinateEntry>>();
        [NonSerialized]
        internal List<SegmentPathGroup> m_lowLineSegments = new List<SegmentPathGroup>();
        // Two more groups of paths (and their clipped paths) that FreeDrawData, the rebuild and the
        // deserialization handle like the ones above.
        [NonSerialized]
        internal List<SegmentPathGroup> m_auxSegments1 = new List<SegmentPathGroup>();
        [NonSerialized]
        internal List<DrawData> m_auxSegments1Clipped = new List<DrawData>();
        [NonSerialized]
        internal List<SegmentPathGroup> m_auxSegments2 = new List<SegmentPathGroup>();
        [NonSerialized]
        internal List<DrawData> m_auxSegments2Clipped = new List<DrawData>();
        // The chart builds these groups under other names (m_ddLineListLow0/High0, m_ddAreaList0,
        // m_ddAreaList0Reversed, m_ddPointsListLow0/High0).
        internal List<SegmentPathGroup> naudz { get { return m_lowLineSegments; } }
        internal List<SegmentPathGroup> naueb { get { return m_highLineSegments; } }
        internal List<SegmentPathGroup> naued { get { return m_fillSegments; } }
        internal List<SegmentPathGroup> nauef { get { return m_fillReverseSegments; } }
        internal List<SegmentPathGroup> nauel { get { return m_lowPointSegments; } }
        internal List<SegmentPathGroup> nauen { get { return m_highPointSegments; } }
        /// <summary>The chart whose engine draws and hit-tests the paths (m_Chart).</summary>
        internal LightningChart m_ptrRefToOldOrOwnerGraphics { get { return m_Chart; } }
        [NonSerialized]
        internal List<DrawData> m_lowLineSegmentsClipped = new List<DrawData>();
        [NonSerialized]
        internal List<SegmentPathGroup> m_highLineSegments = new List<SegmentPathGroup>();
        [NonSerialized]
        internal List<DrawData> m_highLineSegmentsClipped = new List<DrawData>();
        [NonSerialized]
        internal List<SegmentPathGroup> m_fillSegments = new List<SegmentPathGroup>();
        [NonSerialized]
        internal List<DrawData> m_fillSegmentsClipped = new List<DrawData>();
        [NonSerialized]
        internal List<SegmentPathGroup> m_fillReverseSegments = new List<SegmentPathGroup>();
        [NonSerialized]
        internal List<DrawData> m_fillReverseSegmentsClipped = new List<DrawData>();
        [NonSerialized]
        internal List<SegmentPathGroup> m_lowPointSegments = new List<SegmentPathGroup>();
        [NonSerialized]
        internal List<DrawData> m_lowPointSegmentsClipped = new List<DrawData>();
        [NonSerialized]
        internal List<SegmentPathGroup> m_highPointSegments = new List<SegmentPathGroup>();
        [NonSerialized]
        internal List<DrawData> m_highPointSegmentsClipped = new List<DrawData>();
        /// <summary>
        /// The low line is visible by default; the flag decides whether low line groups are created
        /// and whether the legend draws the low line.
        /// </summary>
        internal bool m_bLineVisibleLow = true;
        [NonSerialized]
        internal bool m_bAntialiasUsed = true;
        /// <summary>
        /// Point buffer. Only the first m_iPointCount entries are data and the rest is spare
        /// capacity. The searches in this class treat those entries as sorted by ascending X, and
        /// GetXMinMax and InvalidateData take the first and last entries as the X range.
        /// </summary>
        internal HighLowSeriesPoint[] m_points = new HighLowSeriesPoint[0];
        /// <summary>Number of used entries in m_points.</summary>
        [NonSerialized]
        internal int m_iPointCount;
        /// <summary>
        /// Exposes the used point count to the base class under its name.
        /// </summary>
        internal override int natwq { get { return m_iPointCount; } set { m_iPointCount = value; } }

        #endregion

        #region -- Public Constructors ---

        public HighLowSeriesBase()
        {
        }

        /// <summary>
        /// The axes are assigned before UpdateAxisIndexes so that call works with the axes this
        /// series was created for.
        /// </summary>
        public HighLowSeriesBase(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            axisYRef = axisY;
            axisXRef = axisX;
            UpdateAxisIndexes(owner);
        }

		#endregion --- End of Public Constructors ---


		#region --- Protected Methods ---

		protected override void Construct()
		{
			// The base builds its parts first, then the two fills are created, and the UI colours
			// are derived last from the ColorRD defaults set by the field initialisers.
			base.Construct();
			CreateFill();
            CreateReversedFill();
			RecalculateFlexibleUIColors();
		}

		#endregion --- End of Protected Methods ---

        #region Private Methods

        /// <summary>
        /// Each of these setters stores the System.Drawing colour and converts it straight to the
        /// ColorRD used for drawing, so through the public properties the two stay equal.
        /// </summary>
        private void privSetDeceedColor(System.Drawing.Color c)
        {
            m_colorDeceedUI = c;
            m_colorDeceed = ChartExtensions.ColorToRD(m_colorDeceedUI);
        }
        private void privSetExceedColor(System.Drawing.Color c)
        {
            m_colorExceedUI = c;
            m_colorExceed = ChartExtensions.ColorToRD(m_colorExceedUI);
        }
        private void privSetSimpleHighlightColor(System.Drawing.Color c)
        {
            m_colorSimpleHighlightUI = c;
            m_colorSimpleHighlight = ChartExtensions.ColorToRD(m_colorSimpleHighlightUI);
        }
        private void privSetIndividualPointColoring(PointColoringTarget c)
        {
            // The |= keeps an earlier change recorded: going from Off to a target and back still
            // leaves the flag true.
            mbPalettedMultiColoring |= (c != m_enumIndividualPointColoring);
            m_enumIndividualPointColoring = c;
        }
        /// <summary>
        /// ColorRD to System.Drawing direction, used at construction; RecalculateGenericColors does
        /// the reverse.
        /// </summary>
        private void RecalculateFlexibleUIColors()
        {
            m_colorDeceedUI = ChartExtensions.ToColor(m_colorDeceed);
            m_colorExceedUI = ChartExtensions.ToColor(m_colorExceed);
            m_colorSimpleHighlightUI = ChartExtensions.ToColor(m_colorSimpleHighlight);
        }

        /// <summary>
        /// System.Drawing to ColorRD direction. Deserialization needs it because only the UI
        /// colours are serialized, while the ColorRD fields are not restored.
        /// </summary>
        private void RecalculateGenericColors()
        {
            m_colorDeceed = ChartExtensions.ColorToRD(m_colorDeceedUI);
            m_colorExceed = ChartExtensions.ColorToRD(m_colorExceedUI);
            m_colorSimpleHighlight = ChartExtensions.ColorToRD(m_colorSimpleHighlightUI);
        }

        #endregion

        #region --- Protected Methods ---
        protected virtual void CreateFill()
		{
			// The previous fill is disposed before it is replaced; the new fill is created for
			// this series and coloured yellow, with AssignColor setting m_color and m_colorUI
			// together.
			if(m_fill != null)
				m_fill.Dispose();
			m_fill = new Fill(this);
			ChartTools.AssignColor(ref m_fill.m_color, ColorRD.Yellow, ref m_fill.m_colorUI);
		}

        protected virtual void CreateReversedFill() 
        {
            // Same pattern for the second fill, coloured purple.
            if(m_fillReverse != null)
				m_fillReverse.Dispose();
			m_fillReverse = new Fill(this);
			ChartTools.AssignColor(ref m_fillReverse.m_color, ColorRD.Purple, ref m_fillReverse.m_colorUI);
        }

		protected override void CreateLineStyle()
		{
			// After the base defaults, the line is made 2 px wide with normal antialiasing and
			// lime colour.
			base.CreateLineStyle();
			m_lineStyle.m_dWidth = 2;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
			ChartTools.AssignColor(ref m_lineStyle.natja, ColorRD.Lime, ref m_lineStyle.m_colorUI);
		}	
		
		protected override void CreateTitle()
		{
			// The title starts empty, without shadow, aligned right and top, and black.
			base.CreateTitle();
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_strTitleText = "";
			m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
			m_title.m_enumVertAlign = AlignmentVertical.Top;

			// The old font resource is disposed before m_fontRef is replaced, so repeated calls do
			// not keep old font objects.
			if(m_title.m_fontRef != null)
				m_title.m_fontRef.Dispose();
            
            m_title.m_font = global::gtaxq.uwaha(global::gtaxp.mytnx);
            m_title.m_fontRef = ChartExtensions.ToFont(m_title.m_font, m_title);
            
			ChartTools.AssignColor(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
		}

		internal override bool GetSeriesName(out string strLegendText)
		{
			// The text is always returned; the bool tells whether the series is shown in the
			// legend box.
			strLegendText = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

        internal override ColorRD GetToneColor()
        {
            // The title colour serves as the series tone colour.
            return m_title.m_color;
        }

		#endregion --- End of Protected Methods ---

        #region --- Internal Methods---

        internal void HighLowXYY_GetXAndY(int nIndex, out double dX, out double dY1, out double dY2)
        {
            // There is no bounds check, so nIndex must be below m_points.Length. For an AreaSeries
            // dY1 is the base value rather than the point's YLow, so an area is handled as a band
            // between its base and the high value.
            dX = m_points[nIndex].X;
            AreaSeries actualType = this as AreaSeries;
            if (actualType != null)
            {
                dY1 = actualType.m_dBaseValue;
            }
            else
            {
                dY1 = m_points[nIndex].YLow;
            }
            dY2 = m_points[nIndex].YHigh;
        }

        internal void SetUpSensibleCoordsForTransition(ref float screenX, LineSeriesCoordinateSolveResult solveResultY, bool useInterpolation, ref float rcbottom, ref float rctop, double segmentMin, double segmentMax)
        {
            // Moves the cursor onto the series. Without interpolation screenX snaps to the nearest
            // column. With interpolation the low (rcbottom) and high (rctop) pixels are linearly
            // interpolated between the two points that enclose screenX. Example: left point at x
            // 100 with low pixel 200, right point at x 110 with low pixel 180, and screenX 104
            // give rcbottom = 200 + 4 / 10 * (-20) = 192.
            int pointCount = m_iPointCount;
            if (useInterpolation)
            {
                float nearestXLeft = solveResultY.NearestX;
                float nearestXRight = solveResultY.NearestX;
                // The cursor is exactly on the column, so its range is taken unchanged.
                if (screenX == solveResultY.NearestX)
                {
                    rcbottom = solveResultY.CoordBottom;
                    rctop = solveResultY.CoordTop;
                    return;
                }
                // True when the cursor lies on the side of the column that holds lower point
                // indices: left of it on a normal axis, right of it on a reversed one. The
                // enclosing pair is then (MinIndex - 1, MinIndex), otherwise (MinIndex, MinIndex +
                // 1).
                bool searchTowardsZeroIndex = (solveResultY.NearestX < screenX && axisXRef.m_bReversed) || (screenX < solveResultY.NearestX && !axisXRef.m_bReversed);
                // The segment rectangle makes ValueToCoordF map the data X values within the same
                // axis segment as the cursor, which matters with scale breaks.
                int segmentIndex = axisXRef.GetAreaIndexOfCoordF(screenX);
                Lcal segmentRect = axisXRef.GetWhichAxisAreaContainThisPoint((int)screenX, 0, segmentIndex, true);

                if (searchTowardsZeroIndex)
                {
                    int leftIndex = solveResultY.MinIndex - 1;
                    // There is no earlier point, so the cursor lies before the first point and
                    // snaps to the nearest column.
                    if (leftIndex < 0)
                    {
                        screenX = solveResultY.NearestX;
                        rcbottom = solveResultY.CoordBottom;
                        rctop = solveResultY.CoordTop;
                        return;
                    }
                    // The check keeps leftIndex + 1 inside the used points.
                    if (leftIndex < pointCount - 1)
                    {
                        double px, pyLow, pyHigh;
                        HighLowXYY_GetXAndY(leftIndex, out px, out pyLow, out pyHigh);
                        nearestXLeft = axisXRef.ValueToCoordF(px, false, segmentRect);
                        float lowLeft = axisYRef.ValueToCoord(pyLow);
                        float highLeft = axisYRef.ValueToCoord(pyHigh);

                        HighLowXYY_GetXAndY(leftIndex + 1, out px, out pyLow, out pyHigh);
                        nearestXRight = axisXRef.ValueToCoordF(px, false, segmentRect);
                        float lowRight = axisYRef.ValueToCoord(pyLow);
                        float highRight = axisYRef.ValueToCoord(pyHigh);

                        float xSpan = nearestXRight - nearestXLeft;
                        // Both points fall on the same pixel column: the left point is used
                        // instead of dividing by zero.
                        if (xSpan == 0)
                        {
                            rcbottom = lowLeft;
                            rctop = highLeft;
                            return;
                        }
                        float ySpan = lowRight - lowLeft;
                        rcbottom = lowLeft + (screenX - nearestXLeft) / xSpan * ySpan;
                        ySpan = highRight - highLeft;
                        rctop = highLeft + (screenX - nearestXLeft) / xSpan * ySpan;
                        return;
                    }
                    // leftIndex is the last point and has no right neighbour, so the cursor snaps
                    // to the nearest column.
                    screenX = solveResultY.NearestX;
                    rcbottom = solveResultY.CoordBottom;
                    rctop = solveResultY.CoordTop;
                    return;
                }

                // Forward pair: MinIndex and the next point; the condition keeps index + 1 inside
                // the used points.
                int index = solveResultY.MinIndex;
                if (index < pointCount - 1)
                {
                    double px, pyLow, pyHigh;
                    HighLowXYY_GetXAndY(index, out px, out pyLow, out pyHigh);
                    nearestXLeft = axisXRef.ValueToCoordF(px, false, segmentRect);
                    float lowLeft = axisYRef.ValueToCoord(pyLow);
                    float highLeft = axisYRef.ValueToCoord(pyHigh);

                    HighLowXYY_GetXAndY(index + 1, out px, out pyLow, out pyHigh);
                    nearestXRight = axisXRef.ValueToCoordF(px, false, segmentRect);
                    float lowRight = axisYRef.ValueToCoord(pyLow);
                    float highRight = axisYRef.ValueToCoord(pyHigh);

                    float xSpan = nearestXRight - nearestXLeft;
                    if (xSpan == 0)
                    {
                        rcbottom = lowLeft;
                        rctop = highLeft;
                        return;
                    }
                    float ySpan = lowRight - lowLeft;
                    rcbottom = lowLeft + (screenX - nearestXLeft) / xSpan * ySpan;
                    ySpan = highRight - highLeft;
                    rctop = highLeft + (screenX - nearestXLeft) / xSpan * ySpan;
                    return;
                }
            }
            else
            {
                screenX = solveResultY.NearestX;
                rcbottom = solveResultY.CoordBottom;
                rctop = solveResultY.CoordTop;
            }
        }
        #endregion

        #region --- IChartNode interface implementation ---

        protected override void Dispose(bool disposing)
        {
            // With disposing true the owned fills, styles and all draw data are released; the
            // references are nulled in both cases, and the base class is disposed last.
            if (disposing)
            {
                if (m_fill != null)
                    m_fill.Dispose();
                if (m_fillReverse != null)
                    m_fillReverse.Dispose();
                if (m_fillLegendIcon != null)
                    m_fillLegendIcon.Dispose();
                if (m_lineStyleLow != null)
                    m_lineStyleLow.Dispose();
                if (m_pointStyleHigh != null)
                    m_pointStyleHigh.Dispose();
                if (m_pointStyleLow != null)
                    m_pointStyleLow.Dispose();
                if (m_fillLegendIcon != null)
                    m_fillLegendIcon.Dispose();
                FreeDrawData(false);
            }

            m_fill = null;
            m_fillReverse = null;
            m_fillLegendIcon = null;
            D2DVertexBuffer_highPoints = null;
            D2DVertexBuffer_lowPoints = null;
            m_lineStyleLow = null;
            m_pointStyleHigh = null;
            m_pointStyleLow = null;
            
            base.Dispose(disposing);
        }

        public override void InvalidateData()
        {
            // Refreshes the X statistics from the first and last used points, which relies on
            // ascending X; an empty series keeps its previous XMin and XMax.
            if (m_iPointCount > 0)
            {
                m_stat.XMin = m_points[0].X;
                m_stat.XMax = m_points[m_iPointCount - 1].X;
            }
            base.InvalidateData();
        }
        #endregion

        #region --- Private Methods ---

        private void privSetFillEx(Fill fill)
        {
            // Assigning the current fill again returns early; otherwise the Dispose below would
            // dispose the fill being set.
            if(this.m_fill == fill)
                return;

            if(m_fill != null)
                m_fill.Dispose();
            m_fill = fill;
            
            // A new fill is reparented to this series; null makes a fresh default fill, but only
            // once the series is open for use.
            if(m_fill != null)
                m_fill.ChangeParentChartNode(this);
            else if (m_bReferenceValidOpenForUse)
                CreateFill();
        }
        #endregion

        #region --- Internal methods ---

        PointColoringTarget IPerPointColoredSeries.PointColoringTaget => this.m_enumIndividualPointColoring;

        /// <summary>
        /// Releases all draw data so the next pass builds it again. Order: every path group and
        /// clipped list is disposed and emptied, the cursor pages are cleared, brushes and cached
        /// legend draw data are released, vertex buffers go back to the renderer, bitmap textures
        /// are freed, and m_bAntialiasUsed is recomputed before the base class runs.
        /// removeHardReferences is only passed on to the base.
        /// </summary>
        internal override void FreeDrawData(bool removeHardReferences = false)
        {
            ExtensionsClass.DisposeAllAndClear(m_fillSegments);
            ExtensionsClass.DisposeAllAndClear(m_fillReverseSegments);
            ExtensionsClass.DisposeAllAndClear(m_fillSegmentsClipped);
            ExtensionsClass.DisposeAllAndClear(m_fillReverseSegmentsClipped);
            ExtensionsClass.DisposeAllAndClear(m_auxSegments1);
            ExtensionsClass.DisposeAllAndClear(m_auxSegments1Clipped);
            ExtensionsClass.DisposeAllAndClear(m_highLineSegments);
            ExtensionsClass.DisposeAllAndClear(m_highLineSegmentsClipped);
            ExtensionsClass.DisposeAllAndClear(m_lowLineSegments);
            ExtensionsClass.DisposeAllAndClear(m_lowLineSegmentsClipped);
            ExtensionsClass.DisposeAllAndClear(m_auxSegments2);
            ExtensionsClass.DisposeAllAndClear(m_auxSegments2Clipped);
            ExtensionsClass.DisposeAllAndClear(m_highPointSegments);
            ExtensionsClass.DisposeAllAndClear(m_highPointSegmentsClipped);
            ExtensionsClass.DisposeAllAndClear(m_lowPointSegments);
            ExtensionsClass.DisposeAllAndClear(m_lowPointSegmentsClipped);

            // The cursor pages describe columns of the draw data being released, so they are
            // emptied too; the null checks cover lists that were never created.
            if (m_Drawarr_coordNearestValue != null)
                m_Drawarr_coordNearestValue.Clear();
            if (m_Drawarr2_coordNearestValue != null)
                m_Drawarr2_coordNearestValue.Clear();

            // Only the brushes are released; the fill objects stay for the next build.
            if (m_fill != null)
            {
                m_fill.DisposeBrushes();
            }
            if (m_fillReverse != null)
            {
                m_fillReverse.DisposeBrushes();
            }
            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.DisposeBrushes();
            }

            DrawData.DisposeAndNull(ref D2DPath_highLineSegm_AlignedForLegend);
            DrawData.DisposeAndNull(ref D2DPath_lowLineSegm_AlignedForLegend);
            DrawData.DisposeAndNull(ref D2DBitmap_highend);
            DrawData.DisposeAndNull(ref D2DBitmap_lowend);
            // Unlike the DisposeAndNull calls above, these three are disposed by value and set to
            // null further below.
            DrawData.Dispose(nauis);
            DrawData.Dispose(D2DBitmap_highend_reverse);
            DrawData.Dispose(D2DBitmap_lowend_reverse);

            // Vertex buffers are returned through the chart renderer, which needs a valid chart
            // with a renderer; when that is not available and a fill brush, buffer or cached path
            // is still held, the static chart call below is made instead.
            if (ChartExtensions.IsValid(this.m_ptrRefToOldOrOwnerGraphics, false) && this.m_ptrRefToOldOrOwnerGraphics.m_rd != null)
            {
                this.m_ptrRefToOldOrOwnerGraphics.m_rd.DisposeVertexBuffer(ref D2DVertexBuffer_highPoints);
                this.m_ptrRefToOldOrOwnerGraphics.m_rd.DisposeVertexBuffer(ref D2DVertexBuffer_lowPoints);
            }
            else if (IsFillOrLineD2DPathInUse())
            {
                LightningChart.ibimw(1, true);
            }
            // Bitmap fill textures are freed in either case.
            ReleaseRenderingRegisteredResourcesFromFillAndLineStructures();

            this.D2DVertexBuffer_highPoints = null;
            this.D2DVertexBuffer_lowPoints = null;
            this.nauis = null;
            this.D2DBitmap_highend_reverse = null;
            this.D2DBitmap_lowend_reverse = null;

            // -1 marks that no drawn graph state is held.
            this.m_iDrawnGraphSegmHash = -1;

            bool antialiasUsed;
            // Decision table for m_bAntialiasUsed, first match wins: palette colouring gives
            // false; any clip area gives true; an AreaSeries whose fill is anything but a solid
            // colour gives true; a HighLowSeries is decided below; anything else gives false.
            if (this.m_bUsePalette)
            {
                antialiasUsed = false;
            }
            else if (this.m_aClipAreas != null && 0 < this.m_aClipAreas.Count)
            {
                antialiasUsed = true;
            }
            else if (this is AreaSeries && m_fill != null
                     && !(m_fill.m_enumStyle == RectFillStyle.ColorOnly && m_fill.m_enumGradientFillType == GradientFill.Solid))
            {
                antialiasUsed = true;
            }
            else if (this is HighLowSeries && m_fill != null)
            {
                // For a HighLowSeries: if the main fill is ColorOnly and either solid or paired
                // with a ColorOnly second fill, the answer is whether the second fill's gradient
                // is not Solid; any other main fill gives true. Example: both fills ColorOnly and
                // Solid give false; a ColorOnly Solid main fill with a non-Solid gradient second
                // fill gives true.
                if (m_fill.m_enumStyle == RectFillStyle.ColorOnly
                    && (m_fill.m_enumGradientFillType == GradientFill.Solid || m_fillReverse.m_enumStyle == RectFillStyle.ColorOnly))
                    antialiasUsed = m_fillReverse.m_enumGradientFillType != GradientFill.Solid;
                else
                    antialiasUsed = true;
            }
            else
            {
                antialiasUsed = false;
            }
            this.m_bAntialiasUsed = antialiasUsed;
            this.m_bClippedPointTableBuilt = false;

            // The base runs last, after this class's draw data is gone.
            base.FreeDrawData(removeHardReferences);
        }

        private bool IsFillOrLineD2DPathInUse()
        {
            // True when any fill still holds a brush or gradient brush, or any vertex buffer or
            // cached legend path or shape is still set; FreeDrawData asks this only when the
            // renderer is not available.
            bool fillOrLinePathInUse = false;
            if (m_fill != null)
            {
                fillOrLinePathInUse = (m_fill.m_brush != null || m_fill.m_brushGradient != null);
            }
            if (m_fillReverse != null)
            {
                fillOrLinePathInUse |= (m_fillReverse.m_brush != null || m_fillReverse.m_brushGradient != null);
            }
            if (m_fillLegendIcon != null)
            {
                fillOrLinePathInUse |= (m_fillLegendIcon.m_brush != null || m_fillLegendIcon.m_brushGradient != null);
            }
            if (D2DVertexBuffer_highPoints != null)
            {
                fillOrLinePathInUse = true;
            }
            if (D2DVertexBuffer_lowPoints != null)
            {
                fillOrLinePathInUse = true;
            }
            if (D2DPath_highLineSegm_AlignedForLegend != null)
            {
                fillOrLinePathInUse = true;
            }
            if (D2DPath_lowLineSegm_AlignedForLegend != null)
            {
                fillOrLinePathInUse = true;
            }
            if (D2DBitmap_highend != null)
            {
                fillOrLinePathInUse = true;
            }
            if (D2DBitmap_lowend != null)
            {
                fillOrLinePathInUse = true;
            }
            if (nauis != null)
            {
                fillOrLinePathInUse = true;
            }
            return fillOrLinePathInUse; 
        }

        internal void ReleaseRenderingRegisteredResourcesFromFillAndLineStructures()
        {
            // A bitmap fill holds its image as a renderer texture index; an index below 0 means
            // none is held, so only held textures are disposed through the chart.
            if (m_fill != null && m_fill.m_bitmapFill != null
                && 0 <= m_fill.m_bitmapFill.m_iImageSurfaceIx)
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_fill.m_bitmapFill.m_iImageSurfaceIx);

            if (m_fillReverse != null && m_fillReverse.m_bitmapFill != null 
                && 0 <= m_fillReverse.m_bitmapFill.m_iImageSurfaceIx)
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_fillReverse.m_bitmapFill.m_iImageSurfaceIx);

            if (m_fillLegendIcon != null && m_fillLegendIcon.m_bitmapFill != null 
                && 0 <= m_fillLegendIcon.m_bitmapFill.m_iImageSurfaceIx)
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_fillLegendIcon.m_bitmapFill.m_iImageSurfaceIx);
        }

        internal override void ReleaseD2dObjectMembersSpecificToThisClass()
        {
            // Base resources first, then this class's low-side legend path and low end shape.
            base.ReleaseD2dObjectMembersSpecificToThisClass();
            DrawData.DisposeAndNull(ref D2DPath_lowLineSegm_AlignedForLegend);
            DrawData.DisposeAndNull(ref D2DBitmap_lowend);
        }

        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            xMin = 0;
            xMax = 0;
            // The count is read once so both ends come from the same count; an empty series
            // returns false with zeros. Relies on ascending X.
            int iPointCount = m_iPointCount;
            if (iPointCount <= 0)
            {
                return false;
            }
            xMin = m_points[0].X;
            xMax = m_points[iPointCount-1].X;
            return true;
        }

        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            // Starts at the index SeekVisibleRangeStartPointIndex returns, usually the point just
            // before xRangeMin, so the segment entering the range counts too. Example: X = 0, 1,
            // 2, 3 and the range 1.5 to 2.5 scan points 1 and 2 and stop at point 3.
            int startOfRangeIdx = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            // -1 means no point reaches xRangeMin; yMin and yMax come back inverted as MaxValue
            // and MinValue.
            if (startOfRangeIdx < 0)
            {
                yMin = double.MaxValue;
                yMax = double.MinValue;
                return false;
            }

            double min = double.MaxValue;
            double max = double.MinValue;

            double spd;
            double sph;
            bool minMaxCalculated = false;
            for (int i = startOfRangeIdx; i < m_iPointCount; ++i)
            {
                if (m_points[i].X > xRangeMax)
                {
                    break;
                }

                // Both ends of each point feed one min and one max; with ignoreZeros an end that
                // is exactly 0 is skipped.
                sph = m_points[i].YHigh;
                if (!ignoreZeros || sph != 0)
                {
                    if (sph > max)
                        max = sph;
                    if (sph < min)
                        min = sph;
                }
                spd = m_points[i].YLow;
                if (!ignoreZeros || spd != 0)
                {
                    if (spd > max)
                        max = spd;
                    if (spd < min)
                        min = spd;
                }
                // Set for every scanned point, so the result can be true while min and max still
                // hold MaxValue and MinValue when every end was a skipped zero.
                minMaxCalculated = true;
            }
            yMin = min;
            yMax = max;
            return minMaxCalculated;
        }

        /// <summary>
        /// Builds the screen coordinates of the high values, and of the low values for a HighLow series, within the visible X range.
        /// </summary>
        internal RenderingDefinitions.PointFloat[] GetDrawGraphArray(double minX, double maxX, int seriesScreenWidth, int padLeft, int padRight, int segmentIndex, double autorangeMinX, int curveSubdivisionCount, out RenderingDefinitions.PointFloat[] lowPoints, double pixelOffsetCorrection, out int[] colorsOut)
        {
            // Outputs start empty, and null (with null lowPoints) comes back when an axis or the
            // chart is not set or the series has no points. lowPoints is filled only for a
            // HighLowSeries, since an area's low side is its base value.
            colorsOut = new int[0];
            lowPoints = null;
            if (axisYRef == null || axisXRef == null || m_ptrRefToOldOrOwnerGraphics == null || m_iPointCount < 1)
                return null;

            float graphTop, graphHeight;
            // Top and height, in pixels, of the Y axis's own stacked segment.
            axisYRef.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

            bool reverseX = axisXRef.m_bReversed;
            bool reverseY = axisYRef.m_bReversed;

            // Default mapping from the series screen width and paddings; a reversed X axis counts
            // from a right edge one pixel further in.
            double leftEdge = padLeft;
            double rightEdge = seriesScreenWidth - padRight;
            if (reverseX)
                rightEdge--;
            double drawWidth = seriesScreenWidth - leftEdge - padRight;

            double minY = axisYRef.m_dMinimum;
            double maxY = axisYRef.m_dMaximum;

            bool yLog = (axisYRef.m_scaleType == ScaleType.Logarithmic);
            bool xLog = (axisXRef.m_scaleType == ScaleType.Logarithmic);

            double transformedMinX = axisXRef.LogClamp(minX);
            double transformedMaxX = axisXRef.LogClamp(maxX);

            double scaleX = 1;
            double scaleY = 1;
            // Pixels per X unit. Example: width 1000, paddings 50 and 50 and range 0 to 10 give
            // (1000 - 1 - 100) / 10 = 89.9. Y works the same way: height 400 and range 0 to 100
            // give 3.99 pixels per unit. A zero range leaves the scale at 1.
            if (maxX - minX != 0)
                scaleX = (seriesScreenWidth - 1 - padLeft - padRight) / (maxX - minX);
            if (maxY - minY != 0)
                scaleY = (graphHeight - 1f) / (maxY - minY);

            // For page 0 with a current segment rectangle, edges, scale and X range come from that
            // segment instead, so each scale-break segment maps its own range.
            if (segmentIndex == 0 && axisXRef.m_currentSegmentRect != null && axisXRef.navbq != null)
            {
                leftEdge = axisXRef.m_currentSegmentRect.m_rectBounds.Left;
                rightEdge = axisXRef.m_currentSegmentRect.m_rectBounds.Right;
                scaleX = axisXRef.navbq.vumtb.wpasf;
                drawWidth = axisXRef.m_currentSegmentRect.m_rectBounds.Width;
                minX = axisXRef.m_currentSegmentRect.oqoio;
                maxX = axisXRef.m_currentSegmentRect.oqoip;
            }

            int startIndex;
            RenderingDefinitions.PointFloat[] highPoints = null;
            // Colours are copied only when per-point colouring is on; otherwise colorsOut holds
            // zeros.
            bool useIndividualColors = m_enumIndividualPointColoring != PointColoringTarget.Off;

            // Points cannot change during the scan; all indices below are found and used inside
            // this lock.
            lock (m_lockPointsChanged)
            {
                double rangeStartX = Math.Max(minX, autorangeMinX);
                // All data lies left of the visible range.
                if (m_points[m_iPointCount - 1].X < rangeStartX)
                    return null;

                // nauii holds the index where the previous pass stopped (set at the end of this
                // method), -1 when none is known. Without it the search starts no earlier than
                // nauif, the X reached last, from the page's seek hint; with it, drawing resumes
                // right after that index.
                if (nauii == -1)
                {
                    rangeStartX = Math.Max(rangeStartX, nauif);
                    int searchStartIndex = m_iDrawStartIndex;
                    if (segmentIndex == 1)
                        searchStartIndex = m_iDrawStartIndexSecondary;
                    startIndex = SeekVisibleRangeStartPointIndex(rangeStartX, searchStartIndex);
                }
                else
                {
                    startIndex = nauii + 1;
                }

                // Rewinds by curveSubdivisionCount points so the curve has earlier points to work
                // with, clamped at 0. Example: start 7 with count 3 gives 4; start 2 gives 0.
                if (startIndex < curveSubdivisionCount)
                    startIndex = 0;
                else
                    startIndex -= curveSubdivisionCount;

                // With a broken scale the start is sought again from minX, beginning one point
                // before the current start.
                if (axisXRef.IsBrokenScale(segmentIndex))
                    startIndex = SeekVisibleRangeStartPointIndex(minX, 0 < startIndex ? startIndex - 1 : 0);

                if (startIndex < 0)
                    return null;

                // Stores the start as this page's seek hint for the next frame.
                if (segmentIndex == 1)
                    m_iDrawStartIndexSecondary = startIndex;
                else
                    m_iDrawStartIndex = startIndex;

                m_stat.PointCount = m_iPointCount;
                if (startIndex <= m_iPointCount - 1)
                    m_stat.VisibleXMin = m_points[startIndex].X;

                bool isHighLowSeries = this is HighLowSeries;
                double baseValue = 0;
                if (!isHighLowSeries)
                    baseValue = ((AreaSeries)this).m_dBaseValue;

                // Room for every remaining point plus one; the arrays are trimmed to the points
                // actually kept at the end.
                int arraySize = m_iPointCount - startIndex + 1;
                highPoints = new RenderingDefinitions.PointFloat[arraySize];
                colorsOut = new int[arraySize];
                if (isHighLowSeries)
                    lowPoints = new RenderingDefinitions.PointFloat[arraySize];

                int count = 0;
                double yMinFound = double.MaxValue;
                double yMaxFound = double.MinValue;
                UpdateStatisticsFromReader(this, ref yMinFound, ref yMaxFound, m_iPointCount - 1);

                int drawnPointCount = 0;
                bool stoppedAtMaxX = false;
                double yLow = 0;
                if (!isHighLowSeries)
                    yLow = baseValue;
                float prevCoordX = 0;
                double yPixelSpan = graphHeight - 1d;
                // With data breaking on, a point whose X or Y equals the break value, or is NaN
                // when NaN breaking is enabled, is left out and leaves a gap.
                bool dataBreakingActive = IsDataBreakingEnabled();
                bool breakOnNaN = dataBreakingActive && m_dataBreaking.m_bNaNValue;

                for (int i = startIndex; i < m_iPointCount; i++)
                {
                    // Counts every visited point, skipped breaks included, so VisiblePointCount
                    // can exceed the returned array length.
                    drawnPointCount++;
                    float coordYHigh = 0;
                    float coordYLow = 0;
                    double x = m_points[i].X;
                    double yHigh = m_points[i].YHigh;

                    if (dataBreakingActive
                        && ((breakOnNaN && ChartTools.IsNaN(yHigh))
                            || (breakOnNaN && ChartTools.IsNaN(x))
                            || yHigh == m_dataBreaking.m_dValue
                            || x == m_dataBreaking.m_dValue))
                        continue;

                    if (isHighLowSeries)
                        yLow = m_points[i].YLow;

                    // Low-side checks. For an AreaSeries yLow is the base value, and the yLow !=
                    // baseValue term keeps a base equal to the break value from removing every
                    // point.
                    if (dataBreakingActive
                        && ((breakOnNaN && isHighLowSeries && ChartTools.IsNaN(yLow))
                            || (breakOnNaN && ChartTools.IsNaN(x))
                            || (yLow == m_dataBreaking.m_dValue && yLow != baseValue)
                            || x == m_dataBreaking.m_dValue))
                        continue;

                    double coordX;
                    // Logarithmic X maps LogClamp of the value across drawWidth - 1 pixels; linear
                    // X uses scaleX from leftEdge, or leftwards from rightEdge on a reversed axis.
                    if (xLog)
                    {
                        if (reverseX)
                            coordX = rightEdge - (axisXRef.LogClamp(m_points[i].X) - transformedMinX) * (drawWidth - 1d) / (transformedMaxX - transformedMinX);
                        else
                            coordX = leftEdge + (axisXRef.LogClamp(m_points[i].X) - transformedMinX) * (drawWidth - 1d) / (transformedMaxX - transformedMinX);
                    }
                    else if (reverseX)
                    {
                        coordX = rightEdge - (m_points[i].X - minX) * scaleX;
                    }
                    else
                    {
                        coordX = leftEdge + (m_points[i].X - minX) * scaleX;
                    }

                    // Pixel Y grows downwards, so on a normal axis values are subtracted from the
                    // bottom pixel graphTop + graphHeight - 1. Example: top 20, height 400, range
                    // 0 to 100 and value 50 give 20 + 399 - 199.5 = 219.5. A reversed axis counts
                    // down from graphTop instead.
                    if (yLog)
                    {
                        double transformedSpan = axisYRef.m_dLogMaximum - axisYRef.m_dLogMinimum;
                        if (reverseY)
                        {
                            coordYHigh = graphTop + (float)((axisYRef.LogClamp(yHigh) - axisYRef.m_dLogMinimum) * yPixelSpan / transformedSpan);
                            coordYLow = graphTop + (float)((axisYRef.LogClamp(yLow) - axisYRef.m_dLogMinimum) * yPixelSpan / transformedSpan);
                        }
                        else
                        {
                            coordYHigh = graphTop + graphHeight - 1f - (float)((axisYRef.LogClamp(yHigh) - axisYRef.m_dLogMinimum) * yPixelSpan / transformedSpan);
                            coordYLow = graphTop + graphHeight - 1f - (float)((axisYRef.LogClamp(yLow) - axisYRef.m_dLogMinimum) * yPixelSpan / transformedSpan);
                        }
                    }
                    else if (reverseY)
                    {
                        coordYLow = graphTop - (float)((yLow - minY) * -scaleY);
                        coordYHigh = graphTop - (float)((yHigh - minY) * -scaleY);
                    }
                    else
                    {
                        coordYLow = graphTop + graphHeight - 1f - (float)((yLow - minY) * scaleY);
                        coordYHigh = graphTop + graphHeight - 1f - (float)((yHigh - minY) * scaleY);
                    }

                    // Round to the nearest whole pixel, away from zero at halves
                    double roundedX = coordX + pixelOffsetCorrection;
                    // The pixel offset correction is added before rounding. Example: 12.5 becomes
                    // 13 and -2.5 becomes -3.
                    if (roundedX < 0)
                        roundedX = Math.Truncate(roundedX - 0.5);
                    else
                        roundedX = Math.Truncate(roundedX + 0.5);
                    float pixelX = (float)roundedX;

                    // Stops once the previous point already reached maxX, so exactly one point
                    // past the maximum is kept and the line reaches the edge. The resume state (X
                    // reached, its pixel, its index) lets the next pass continue from there.
                    if (i > 0 && m_points[i - 1].X >= maxX)
                    {
                        m_stat.VisibleXMax = m_points[i - 1].X;
                        nauif = m_points[i - 1].X;
                        nauiz = prevCoordX;
                        nauii = i - 1;
                        stoppedAtMaxX = true;
                        break;
                    }

                    highPoints[count].X = pixelX;
                    highPoints[count].Y = coordYHigh;
                    // Each point is read as IColorPointInt for its colour.
                    if (useIndividualColors)
                        colorsOut[count] = ((IColorPointInt)m_points[i]).ColorInt;
                    if (isHighLowSeries)
                    {
                        lowPoints[count].X = pixelX;
                        lowPoints[count].Y = coordYLow;
                    }
                    count++;

                    // The visible Y range includes yLow, which for an AreaSeries is the base
                    // value, so the base lies inside it once any point is drawn.
                    if (yHigh < yMinFound)
                        yMinFound = yHigh;
                    if (yHigh > yMaxFound)
                        yMaxFound = yHigh;
                    if (yLow < yMinFound)
                        yMinFound = yLow;
                    if (yLow > yMaxFound)
                        yMaxFound = yLow;

                    prevCoordX = (float)coordX;
                }
                // The scan reached the last point without passing maxX: the resume state points at
                // the last point, so the next pass handles only points appended after it.
                if (m_iPointCount > 0 && !stoppedAtMaxX)
                {
                    nauif = m_points[m_iPointCount - 1].X;
                    nauiz = prevCoordX;
                    nauii = m_iPointCount - 1;
                }
                m_stat.VisibleYMax = yMaxFound;
                m_stat.VisibleYMin = yMinFound;
                m_stat.VisiblePointCount = drawnPointCount;

                // Trims the arrays to the points kept; colorsOut and lowPoints end with the same
                // length as the returned array.
                System.Array.Resize(ref highPoints, count);
                System.Array.Resize(ref colorsOut, count);
                if (lowPoints != null)
                {
                    System.Array.Resize(ref lowPoints, count);
                }
            }

            return highPoints;
        }

        // PointsToColumns / DrawColumnContainer: the chart's high-low area/line pass (LightningChart.HighLowRenderData) calls atnta(...) with 9 arguments and
        // reads its runs as afpuv (rvxpk, rvxpl), with a snapshot of the line state before and a test after. Names:
        // m_iLinePreviousUpdateLastSampleIndex/m_dLinePreviousUpdateLastPointX/m_fLinePreviousUpdateCoordX/m_dLineXAxisMaxPreviousRound =
        // nauci/nauiy/naucq/nauig (the line state the chart reads), m_axisX/m_axisY/m_iActualPointCount/m_lockDataPoints =
        // axisXRef/axisYRef/m_iPointCount/m_lockPointsChanged, the scroll segment and the coordinate mapping as GetDrawGraphArray (this class's
        // point pass) has them, the seek hints m_iDrawStartIndex(Secondary) (read only), and the cursor pages m_aCursorResolverDataPage0/1 =
        // m_Drawarr_coordNearestValue/m_Drawarr2_coordNearestValue (lock m_lock_access_to_coords) with CoordinateEntry Y0..Y3 = fHighMaxY,
        // fHighMinY, fLowMaxY, fLowMinY and Direction = iReverseCount (ApplyCoordinateEntry reads them where SetLineSeriesSolveOK reads those
        // column fields).
        internal struct afpuv
        {
            /// <summary>
            /// The run's columns in point index order, at most one per X pixel.
            /// </summary>
            internal RenderingDefinitions.DrawColumnForArea[] rvxpk;
            /// <summary>
            /// False only for runs met before the first data break of the pass; once a break is
            /// seen every later run is marked true.
            /// </summary>
            internal bool rvxpl;

            internal afpuv(RenderingDefinitions.DrawColumnForArea[] columns, bool startAfterBreak)
            {
                rvxpk = columns;
                rvxpl = startAfterBreak;
            }
        }

        /// <summary>
        /// Groups the visible points into pixel columns for the area and line pass, splits them at
        /// data breaks into runs, and turns each run into a coordinate block for the cursor. It
        /// follows GetDrawGraphArray's start seeking and coordinate mapping but keeps its own
        /// resume state in nauci, nauiy and naucq and adds oldShiftError before rounding. An empty
        /// list comes back when there is nothing to draw.
        /// </summary>
        internal List<afpuv> atnta(double xAxisMin, double xAxisMax, int chartWidth, int graphMarginLeft, int graphMarginRight,
            int sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind, double oldShiftError = 0)
        {
            List<afpuv> containers = new List<afpuv>();
            if (axisYRef == null || axisXRef == null || m_ptrRefToOldOrOwnerGraphics == null || m_iPointCount < 1)
                return containers;
            // Recorded before the segment override below can change xAxisMax.
            nauig = xAxisMax;

            float graphTop, graphHeight;
            axisYRef.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
            bool reverseX = axisXRef.m_bReversed;
            bool reverseY = axisYRef.m_bReversed;
            double leftEdge = graphMarginLeft;
            double rightEdge = chartWidth - graphMarginRight;
            if (reverseX)
                rightEdge--;
            double drawWidth = chartWidth - leftEdge - graphMarginRight;
            double minY = axisYRef.m_dMinimum;
            double maxY = axisYRef.m_dMaximum;
            bool yLog = (axisYRef.m_scaleType == ScaleType.Logarithmic);
            bool xLog = (axisXRef.m_scaleType == ScaleType.Logarithmic);
            double scaleX = 1;
            double scaleY = 1;
            if (xAxisMax - xAxisMin != 0)
                scaleX = (chartWidth - 1 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
            if (maxY - minY != 0)
                scaleY = (graphHeight - 1f) / (maxY - minY);
            if (sweepPageIndex == 0 && axisXRef.m_currentSegmentRect != null && axisXRef.navbq != null)
            {
                leftEdge = axisXRef.m_currentSegmentRect.m_rectBounds.Left;
                rightEdge = axisXRef.m_currentSegmentRect.m_rectBounds.Right;
                scaleX = axisXRef.navbq.vumtb.wpasf;
                drawWidth = axisXRef.m_currentSegmentRect.m_rectBounds.Width;
                xAxisMin = axisXRef.m_currentSegmentRect.oqoio;
                xAxisMax = axisXRef.m_currentSegmentRect.oqoip;
            }
            // Taken after the override, so the logarithmic mapping uses the segment's range.
            double transformedMinX = axisXRef.LogClamp(xAxisMin);
            double transformedMaxX = axisXRef.LogClamp(xAxisMax);
            double yPixelSpan = graphHeight - 1d;

            // The Y mapping of GetDrawGraphArray, for the high and the low alike.
            Func<double, float> valueToCoordY = value =>
            {
                if (yLog)
                {
                    double offset = (axisYRef.LogClamp(value) - axisYRef.m_dLogMinimum) * yPixelSpan / (axisYRef.m_dLogMaximum - axisYRef.m_dLogMinimum);
                    return reverseY ? graphTop + (float)offset : graphTop + graphHeight - 1f - (float)offset;
                }
                return reverseY ? graphTop - (float)((value - minY) * -scaleY) : graphTop + graphHeight - 1f - (float)((value - minY) * scaleY);
            };

            lock (m_lockPointsChanged)
            {
                double startX = Math.Max(xAxisMin, firstValueToDraw);
                if (m_points[m_iPointCount - 1].X < startX)
                    return containers;

                int pointIndex;
                // nauci plays the role nauii has in GetDrawGraphArray: the index where the
                // previous pass stopped, negative when none is known.
                if (nauci < 0)
                {
                    startX = Math.Max(startX, nauiy);
                    pointIndex = SeekVisibleRangeStartPointIndex(startX, sweepPageIndex == 1 ? m_iDrawStartIndexSecondary : m_iDrawStartIndex);
                }
                else
                {
                    pointIndex = nauci + 1;
                }
                // Same rewind as the curve subdivision in GetDrawGraphArray, clamped at 0.
                pointIndex = pointIndex < seekStartPointsRewind ? 0 : pointIndex - seekStartPointsRewind;
                if (axisXRef.IsBrokenScale(sweepPageIndex))
                    pointIndex = SeekVisibleRangeStartPointIndex(xAxisMin, 0 < pointIndex ? pointIndex - 1 : 0);
                if (pointIndex < 0)
                    return containers;

                bool isHighLowSeries = this is HighLowSeries;
                double baseValue = isHighLowSeries ? 0 : ((AreaSeries)this).m_dBaseValue;
                bool dataBreakingActive = IsDataBreakingEnabled();
                bool breakOnNaN = dataBreakingActive && m_dataBreaking.m_bNaNValue;
                List<RenderingDefinitions.DrawColumnForArea> columns = new List<RenderingDefinitions.DrawColumnForArea>();
                bool startAfterBreak = false;
                bool stoppedAtMaxX = false;
                float lastCoordX = 0;

                for (int i = pointIndex; i < m_iPointCount; i++)
                {
                    double x = m_points[i].X;
                    double yHigh = m_points[i].YHigh;
                    double yLow = isHighLowSeries ? m_points[i].YLow : baseValue;

                    // A data break ends the current run; the next run starts after the break.
                    if (dataBreakingActive
                        && ((breakOnNaN && (ChartTools.IsNaN(x) || ChartTools.IsNaN(yHigh) || (isHighLowSeries && ChartTools.IsNaN(yLow))))
                            || x == m_dataBreaking.m_dValue || yHigh == m_dataBreaking.m_dValue || (yLow == m_dataBreaking.m_dValue && yLow != baseValue)))
                    {
                        // The break point itself is dropped; the open run is closed only when it
                        // has columns, so consecutive breaks make no empty runs.
                        if (0 < columns.Count)
                        {
                            containers.Add(new afpuv(columns.ToArray(), startAfterBreak));
                            columns.Clear();
                        }
                        startAfterBreak = true;
                        continue;
                    }

                    // As in GetDrawGraphArray, the first point at or past the axis maximum is still taken.
                    if (i > 0 && m_points[i - 1].X >= xAxisMax)
                    {
                        nauiy = m_points[i - 1].X;
                        naucq = lastCoordX;
                        nauci = i - 1;
                        stoppedAtMaxX = true;
                        break;
                    }

                    double coordX;
                    if (xLog)
                    {
                        double offset = (axisXRef.LogClamp(x) - transformedMinX) * (drawWidth - 1d) / (transformedMaxX - transformedMinX);
                        coordX = reverseX ? rightEdge - offset : leftEdge + offset;
                    }
                    else
                    {
                        coordX = reverseX ? rightEdge - (x - xAxisMin) * scaleX : leftEdge + (x - xAxisMin) * scaleX;
                    }
                    double shifted = coordX + oldShiftError;
                    // Rounds half away from zero: 12.5 gives 13 and -2.5 gives -3.
                    int pixelX = shifted < 0 ? (int)(shifted - 0.5) : (int)(shifted + 0.5);
                    float highY = valueToCoordY(yHigh);
                    float lowY = valueToCoordY(yLow);
                    // +1 when the point is inverted (low value above high), -1 otherwise, summed
                    // per column. Example: three points of which two are inverted give +1;
                    // ApplyCoordinateEntry reads the sign of the sum.
                    int reverse = yLow > yHigh ? 1 : -1;

                    // Points on the same X pixel merge into one column.
                    int last = columns.Count - 1;
                    // Only the last column is compared, so merging depends on points arriving in
                    // pixel order.
                    if (0 <= last && columns[last].iX == pixelX)
                    {
                        // The merged column counts the point, adds its direction, takes its Y
                        // values as the last ones and widens both the high and the low Y extents;
                        // the element is read, changed and written back to the list.
                        RenderingDefinitions.DrawColumnForArea c = columns[last];
                        c.iPointsInColumn++;
                        c.iReverseCount += reverse;
                        c.fLastHighY = highY;
                        c.fLastLowY = lowY;
                        c.fHighMinY = Math.Min(c.fHighMinY, highY);
                        c.fHighMaxY = Math.Max(c.fHighMaxY, highY);
                        c.fLowMinY = Math.Min(c.fLowMinY, lowY);
                        c.fLowMaxY = Math.Max(c.fLowMaxY, lowY);
                        columns[last] = c;
                    }
                    else
                    {
                        // A new column starts with this point's index as iMinIndex and its Y
                        // values as first, last, min and max on both sides.
                        RenderingDefinitions.DrawColumnForArea c = new RenderingDefinitions.DrawColumnForArea();
                        c.iX = pixelX;
                        c.iPointsInColumn = 1;
                        c.iMinIndex = i;
                        c.iReverseCount = reverse;
                        c.fFirstHighY = c.fLastHighY = c.fHighMinY = c.fHighMaxY = highY;
                        c.fFirstLowY = c.fLastLowY = c.fLowMinY = c.fLowMaxY = lowY;
                        columns.Add(c);
                    }
                    lastCoordX = (float)coordX;
                }

                // The scan reached the last point, so the resume state points at it.
                if (!stoppedAtMaxX)
                {
                    nauiy = m_points[m_iPointCount - 1].X;
                    naucq = lastCoordX;
                    nauci = m_iPointCount - 1;
                }
                if (0 < columns.Count)
                    containers.Add(new afpuv(columns.ToArray(), startAfterBreak));
            }

            // Each run is also the cursor's search data of its page.
            lock (m_lock_access_to_coords)
            {
                // Blocks are appended to the page, not replaced, so they build up until
                // FreeDrawData clears or ShiftDrawDataToAxisPosition trims the page.
                List<CoordinateBlock<CoordinateEntry>> page = sweepPageIndex == 1 ? m_Drawarr2_coordNearestValue : m_Drawarr_coordNearestValue;
                foreach (afpuv container in containers)
                {
                    RenderingDefinitions.DrawColumnForArea[] cols = container.rvxpk;
                    CoordinateEntry[] entries = new CoordinateEntry[cols.Length];
                    for (int k = 0; k < cols.Length; k++)
                    {
                        entries[k].X = cols[k].iX;
                        entries[k].Y0 = cols[k].fHighMaxY;
                        entries[k].Y1 = cols[k].fHighMinY;
                        entries[k].Y2 = cols[k].fLowMaxY;
                        entries[k].Y3 = cols[k].fLowMinY;
                        entries[k].Direction = cols[k].iReverseCount;
                        entries[k].MinIndex = cols[k].iMinIndex;
                        entries[k].PointCount = cols[k].iPointsInColumn;
                    }
                    CoordinateBlock<CoordinateEntry> block = new CoordinateBlock<CoordinateEntry>();
                    block.Entries = entries;
                    // Start and end are the min and max of the first and last column, so the range
                    // also holds on a reversed axis where pixels fall as the index rises.
                    block.StartX = Math.Min(cols[0].iX, cols[cols.Length - 1].iX);
                    block.EndX = Math.Max(cols[0].iX, cols[cols.Length - 1].iX);
                    page.Add(block);
                }
            }
            return containers;
        }

        /// <summary>
        /// Gets the leftmost (or rightmost for a reversed axis) coordinate covered by the series draw data.
        /// </summary>
        internal bool GetDrawDataEdgeCoordinate(AxisX axisX, out float edgeCoord)
        {
            // Collects the paths of the first group of each kind plus every clipped entry and asks
            // the renderer for each one's first X; a normal axis wants the smallest, a reversed
            // axis the largest. False when no path gave a coordinate.
            bool seekMinimum = !axisX.m_bReversed;
            float minCoord = float.MaxValue;
            float maxCoord = float.MinValue;
            float coord;
            List<DrawData> paths = new List<DrawData>();

            if (m_fillSegments != null && m_fillSegments.Count > 0 && m_fillSegments[0].Paths != null)
                paths.AddRange(m_fillSegments[0].Paths);
            if (m_fillSegmentsClipped != null)
                paths.AddRange(m_fillSegmentsClipped);
            if (m_fillReverseSegments != null && m_fillReverseSegments.Count > 0 && m_fillReverseSegments[0].Paths != null)
                paths.AddRange(m_fillReverseSegments[0].Paths);
            if (m_fillReverseSegmentsClipped != null)
                paths.AddRange(m_fillReverseSegmentsClipped);
            if (m_lowLineSegments != null && m_lowLineSegments.Count > 0 && m_lowLineSegments[0].Paths != null)
                paths.AddRange(m_lowLineSegments[0].Paths);
            if (m_lowLineSegmentsClipped != null)
                paths.AddRange(m_lowLineSegmentsClipped);
            if (m_highLineSegments != null && m_highLineSegments.Count > 0 && m_highLineSegments[0].Paths != null)
                paths.AddRange(m_highLineSegments[0].Paths);
            if (m_highLineSegmentsClipped != null)
                paths.AddRange(m_highLineSegmentsClipped);
            if (m_highPointSegments != null && m_highPointSegments.Count > 0 && m_highPointSegments[0].Paths != null)
                paths.AddRange(m_highPointSegments[0].Paths);
            if (m_highPointSegmentsClipped != null)
                paths.AddRange(m_highPointSegmentsClipped);
            if (m_lowPointSegments != null && m_lowPointSegments.Count > 0 && m_lowPointSegments[0].Paths != null)
                paths.AddRange(m_lowPointSegments[0].Paths);
            if (m_lowPointSegmentsClipped != null)
                paths.AddRange(m_lowPointSegmentsClipped);
            if (m_auxSegments1 != null && m_auxSegments1.Count > 0 && m_auxSegments1[0].Paths != null)
                paths.AddRange(m_auxSegments1[0].Paths);
            if (m_auxSegments1Clipped != null)
                paths.AddRange(m_auxSegments1Clipped);
            if (m_auxSegments2 != null && m_auxSegments2.Count > 0 && m_auxSegments2[0].Paths != null)
                paths.AddRange(m_auxSegments2[0].Paths);
            if (m_auxSegments2Clipped != null)
                paths.AddRange(m_auxSegments2Clipped);

            for (int i = 0; i < paths.Count; i++)
            {
                DrawData path = paths[i];
                if (m_ptrRefToOldOrOwnerGraphics.m_rd.GetFirstXCoord(path, out coord))
                {
                    if (seekMinimum && coord < minCoord)
                    {
                        minCoord = coord;
                    }
                    else if (!seekMinimum && coord > maxCoord)
                    {
                        maxCoord = coord;
                    }
                }
            }
            if (seekMinimum)
            {
                edgeCoord = minCoord;
                return edgeCoord < float.MaxValue;
            }
            edgeCoord = maxCoord;
            return edgeCoord > float.MinValue;
        }

        #region SeekVisibleRange and SolveYCoordAtXCoord Functions

        /// <summary>
        /// Returns index of the point from which the range [startXValue..Infinite] is visible.
        /// </summary>
        /// <param name="startXValue">Start of the visible range</param>
        /// <param name="currentRangeStartPointIndex">Index to start the search from</param>
        /// <returns>Index of visible item, -1 if there is none</returns>
        protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
        {
            // Example with X = 0, 10, 20, 30: start 15 from hint 0 walks forward to 20 and, since
            // 15 < 20, steps back to index 1 (X 10), so the segment crossing the start is drawn;
            // from hint 3 it walks back to the same index 1. Start exactly 20 gives index 2.
            int seekStartPointerIndex = 0;
            int rangeStartPointerIndex = currentRangeStartPointIndex;

            // Empty series
            if (m_iPointCount == 0)
            {
                return -1;
            }

            double tableLastValue = m_points[m_iPointCount - 1].X;

            if (tableLastValue < startXValue)
            {
                return -1;
            }

            int seekPosition = 0;
            bool bFoundLeftMargin = false;

            // A hint beyond the used points is ignored and the search starts at 0.
            if (rangeStartPointerIndex < m_iPointCount)
            {
                seekPosition = rangeStartPointerIndex;
            }

            // The hint point lies right of the start, so the walk goes back to the last point at
            // or before it.
            if (m_points[seekPosition].X > startXValue)
            {
                for (int i = seekPosition; i >= 0; i--)
                {
                    double dfg = m_points[i].X;
                    if (dfg <= startXValue)
                    {
                        seekStartPointerIndex = i;
                        bFoundLeftMargin = true;
                        break;
                    }
                }
            }
            else
            {
                for (int i = seekPosition; i < m_iPointCount; i++)
                {
                    double dfg = m_points[i].X;
                    if (startXValue <= dfg)
                    {
                        seekStartPointerIndex = i;
                        if (startXValue < dfg)
                        {
                            if (0 < seekStartPointerIndex)
                                seekStartPointerIndex--;
                        }
                        bFoundLeftMargin = true;
                        break;
                    }
                }
            }

            // Only the backward walk can fail, when every point down to index 0 lies right of the
            // start; then index 0 is returned. Example: start -5 with X[0] = 0 gives 0.
            if (!bFoundLeftMargin)
            {
                return 0;
            }
            return seekStartPointerIndex;
        }
        
        /// <summary>
        /// Converts a DIP X to pixels when asked, picks the cursor page from the axis area under x
        /// (page 0 for area 0, page 1 for any other), finds the first block whose X range holds x
        /// and solves within it. No area or no such block gives NoPointsFound.
        /// </summary>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
            int segmentIndex = -1;
            int blockIndex = -1;
            if (useDIP)
                x = DpiHelper.DipToPx(x, true);

            List<CoordinateBlock<CoordinateEntry>> blocks;
            lock (m_lock_access_to_coords)
            {
                segmentIndex = axisXRef.GetAreaIndexOfCoordF(x);
                if (segmentIndex < 0)
                {
                    return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                blocks = segmentIndex == 0 ? m_Drawarr_coordNearestValue : m_Drawarr2_coordNearestValue;

                if (blocks != null && blocks.Count > 0)
                {
                    for (int i = 0; i < blocks.Count; ++i)
                    {
                        CoordinateBlock<CoordinateEntry> block = blocks[i];
                        if (block.StartX <= x && x <= block.EndX)
                        {
                            blockIndex = i;
                            break;
                        }
                    }
                }
            }
            if (blockIndex == -1)
            {
                return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            return privGetValueYatScreenX(x, segmentIndex, blockIndex);
		}

        #endregion

        /// <summary>
        /// Shifts the draw data to follow the X axis position in scrolling.
        /// </summary>
        internal void ShiftDrawDataToAxisPosition(AxisX axisx, double xValue)
        {
            // Removes draw data that scrolled out: each path of every group and clipped list loses
            // its part before the pixel of xValue (after it on a reversed axis), and the cursor
            // blocks are trimmed to match. The chart renderer must be set.
            float graphVert = axisx.ValueToCoord(xValue, true);
            var rd = m_ptrRefToOldOrOwnerGraphics.m_rd;

            if (m_fillSegments != null)
            {
                for (int i = 0; i < m_fillSegments.Count; i++)
                    for (int j = 0; j < m_fillSegments[i].Paths.Count; j++)
                    {
                        DrawData path = m_fillSegments[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_fillSegmentsClipped != null)
            {
                for (int i = 0; i < m_fillSegmentsClipped.Count; i++)
                {
                    DrawData path = m_fillSegmentsClipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }
            if (m_fillReverseSegments != null)
            {
                for (int i = 0; i < m_fillReverseSegments.Count; i++)
                    for (int j = 0; j < m_fillReverseSegments[i].Paths.Count; j++)
                    {
                        DrawData path = m_fillReverseSegments[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_fillReverseSegmentsClipped != null)
            {
                for (int i = 0; i < m_fillReverseSegmentsClipped.Count; i++)
                {
                    DrawData path = m_fillReverseSegmentsClipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }
            if (m_lowLineSegments != null)
            {
                for (int i = 0; i < m_lowLineSegments.Count; i++)
                    for (int j = 0; j < m_lowLineSegments[i].Paths.Count; j++)
                    {
                        DrawData path = m_lowLineSegments[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_lowLineSegmentsClipped != null)
            {
                for (int i = 0; i < m_lowLineSegmentsClipped.Count; i++)
                {
                    DrawData path = m_lowLineSegmentsClipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }
            if (m_highLineSegments != null)
            {
                for (int i = 0; i < m_highLineSegments.Count; i++)
                    for (int j = 0; j < m_highLineSegments[i].Paths.Count; j++)
                    {
                        DrawData path = m_highLineSegments[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_highLineSegmentsClipped != null)
            {
                for (int i = 0; i < m_highLineSegmentsClipped.Count; i++)
                {
                    DrawData path = m_highLineSegmentsClipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }
            if (m_highPointSegments != null)
            {
                for (int i = 0; i < m_highPointSegments.Count; i++)
                    for (int j = 0; j < m_highPointSegments[i].Paths.Count; j++)
                    {
                        DrawData path = m_highPointSegments[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_highPointSegmentsClipped != null)
            {
                for (int i = 0; i < m_highPointSegmentsClipped.Count; i++)
                {
                    DrawData path = m_highPointSegmentsClipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }
            if (m_lowPointSegments != null)
            {
                for (int i = 0; i < m_lowPointSegments.Count; i++)
                    for (int j = 0; j < m_lowPointSegments[i].Paths.Count; j++)
                    {
                        DrawData path = m_lowPointSegments[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_lowPointSegmentsClipped != null)
            {
                for (int i = 0; i < m_lowPointSegmentsClipped.Count; i++)
                {
                    DrawData path = m_lowPointSegmentsClipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }
            if (m_auxSegments1 != null)
            {
                for (int i = 0; i < m_auxSegments1.Count; i++)
                    for (int j = 0; j < m_auxSegments1[i].Paths.Count; j++)
                    {
                        DrawData path = m_auxSegments1[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_auxSegments1Clipped != null)
            {
                for (int i = 0; i < m_auxSegments1Clipped.Count; i++)
                {
                    DrawData path = m_auxSegments1Clipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }
            if (m_auxSegments2 != null)
            {
                for (int i = 0; i < m_auxSegments2.Count; i++)
                    for (int j = 0; j < m_auxSegments2[i].Paths.Count; j++)
                    {
                        DrawData path = m_auxSegments2[i].Paths[j];
                        if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                    }
            }
            if (m_auxSegments2Clipped != null)
            {
                for (int i = 0; i < m_auxSegments2Clipped.Count; i++)
                {
                    DrawData path = m_auxSegments2Clipped[i];
                    if (axisx.m_bReversed) rd.DeleteRenderingDataAfterX(path, graphVert); else rd.DeleteRenderingDataBeforeX(path, graphVert);
                }
            }

            // Page 0 keeps the blocks from the first one that starts at or after the cut pixel:
            // they move to the front and the tail is removed. Example: five blocks with u = 2 move
            // blocks 2 to 4 into positions 0 to 2 and remove the last two. When no block starts
            // after the cut, or the first one does, nothing is removed.
            if (this.m_Drawarr_coordNearestValue != null)
            {
                if (this.m_Drawarr_coordNearestValue != null
                    && 0 < this.m_Drawarr_coordNearestValue.Count)
                {
                    int u = -1;
                    for (int i = 0; i < m_Drawarr_coordNearestValue.Count; ++i)
                    {
                        if (graphVert <= m_Drawarr_coordNearestValue[i].StartX)
                        {
                            u = i;
                            break;
                        }
                    }
                    if (0 < u)
                    {
                        for (int i = u; i < this.m_Drawarr_coordNearestValue.Count; ++i)
                        {
                            this.m_Drawarr_coordNearestValue[i - u] = this.m_Drawarr_coordNearestValue[i];
                        }
                        this.m_Drawarr_coordNearestValue.RemoveRange(
                            this.m_Drawarr_coordNearestValue.Count - u, u);
                    }
                }
                // Page 1 is emptied rather than trimmed.
                if (this.m_Drawarr2_coordNearestValue != null)
                {
                    this.m_Drawarr2_coordNearestValue.Clear();
                }
            }
        }

        /// <summary>
        /// Fills a result for a screen X from the cursor page of segmentIndex (page 1 for 1, page 0
        /// otherwise). With a block index that block is solved directly. Without one, every block
        /// whose range holds screenX is solved and the OK result whose nearest X is closest to
        /// screenX wins; none gives NoPointsFound.
        /// </summary>
        internal LineSeriesCoordinateSolveResult privGetValueYatScreenX(float screenX, int segmentIndex, int blockIndex = -1)
		{
			LineSeriesCoordinateSolveResult result = default(LineSeriesCoordinateSolveResult);
			result.CoordTop = 0;
            result.CoordBottom = 0;
            result.NearestX = 0;

            // An empty series gives NoPointsFound without searching.
            if (m_iPointCount < 1)
            {
                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }
			lock (m_lock_access_to_coords)
			{
				if (0 <= blockIndex)
				{
                    if (segmentIndex == 1)
					{
						CalculateValuesYofLinesWithinSegmentsY((int)screenX, ref result, m_Drawarr2_coordNearestValue[blockIndex].Entries);
					}
					else
					{
                        CalculateValuesYofLinesWithinSegmentsY((int)screenX, ref result, m_Drawarr_coordNearestValue[blockIndex].Entries);
                    }
                    return result;
				}

				List<CoordinateBlock<CoordinateEntry>> list = null;
				if (segmentIndex == 1)
				{
					list = m_Drawarr2_coordNearestValue;
				}
				else
				{
					list = m_Drawarr_coordNearestValue;
				}
				if (list != null && 0 < list.Count)
				{
					// int.MaxValue as a float starting distance, so the first OK result always
					// replaces it.
					float bestDistance = 2147483647;
					LineSeriesCoordinateSolveResult bestResult = result;
					for (int i = 0; i < list.Count; i++)
					{
						CoordinateBlock<CoordinateEntry> block = list[i];
						if (block.StartX <= screenX && screenX <= block.EndX)
						{
							CoordinateEntry[] array = block.Entries;
							if (array != null && 0 != array.Length)
							{
								CalculateValuesYofLinesWithinSegmentsY((int)screenX, ref result, array);
								if (result.SolveStatus == LineSeriesSolveStatus.OK)
								{
									float distance = Math.Abs(result.NearestX - screenX);
									if (distance < bestDistance)
									{
										bestDistance = distance;
										bestResult = result;
									}
								}
							}
						}
					}
					if (bestResult.SolveStatus == LineSeriesSolveStatus.OK)
					{
						return bestResult;
					}
				}
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			}
            return result;
		}

        /// <summary>
        /// Entries run by ascending pixel X on a normal axis and descending on a reversed one. A
        /// query beyond either end takes that end's entry; otherwise a binary search keeps x
        /// between index and finiteIndex until they are adjacent and takes the closer one,
        /// finiteIndex's on a tie. Example: X 10, 14, 20, 25 and x 18: step 1 (14) moves index to
        /// 1, step 2 (20) moves finiteIndex to 2, and 20 is closer than 14, so its entry is
        /// applied.
        /// </summary>
        private void CalculateValuesYofLinesWithinSegmentsY(int cdX, ref LineSeriesCoordinateSolveResult solveResult, CoordinateEntry[] array)
        {
            if (array != null)
			{
                int index = 0;
                int finiteIndex = array.Length - 1;
                bool xAxisReversed = axisXRef.m_bReversed;

                if (xAxisReversed)
                {
                    if (array[index].X <= cdX)
                    {
                        ApplyCoordinateEntry(ref solveResult, array[index]);
                        return;
                    }
                    if (cdX <= array[finiteIndex].X)
                    {
                        ApplyCoordinateEntry(ref solveResult, array[finiteIndex]);
                        return;
                    }
                }
                else
                {
                    if (cdX <= array[index].X)
                    {
                        ApplyCoordinateEntry(ref solveResult, array[index]);
                        return;
                    }
					if (array[finiteIndex].X <= cdX)
					{
                        ApplyCoordinateEntry(ref solveResult, array[finiteIndex]);
                        return;
                    }
                }

                int seekStep = finiteIndex / 2;

                while (true)
                {
                    CoordinateEntry f = array[seekStep];
                    if (cdX < f.X)
                    {
                        if (xAxisReversed)
                            index = seekStep;
                        else
                            finiteIndex = seekStep;
                    }
                    else if (f.X < cdX)
                    {
                        if (xAxisReversed)
                            finiteIndex = seekStep;
						else
							index = seekStep;
                    }
                    else
                    {
                        ApplyCoordinateEntry(ref solveResult, f);
                        return;
                    }
                    if (finiteIndex - index < 2)
                    {
                        if (Math.Abs(array[index].X - cdX) < Math.Abs(array[finiteIndex].X - cdX))
                        {
                            ApplyCoordinateEntry(ref solveResult, array[index]);
                        }
                        else
                        {
                            ApplyCoordinateEntry(ref solveResult, array[finiteIndex]);
                        }
                        return;
                    }
                    seekStep = (finiteIndex + index) / 2;
				}
			}
			// A null array gives NoPointsFound.
			solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
		}

		/// <summary>
		/// Copies an entry into the result and picks the top and bottom pixels. Y0 to Y3 are high
		/// max, high min, low max and low min pixel Y, and Direction is the summed inversion count.
		/// On a normal axis a column with non-negative Direction (at least as many inverted points
		/// as normal ones) spans low min to high max, otherwise high min to low max. On a reversed
		/// axis a HighLowSeries uses the opposite pair, and any other series takes the two high
		/// values.
		/// </summary>
		private void ApplyCoordinateEntry(ref LineSeriesCoordinateSolveResult solveResult, CoordinateEntry entry)
		{
			solveResult.MinIndex = entry.MinIndex;
			solveResult.NearestX = entry.X;
			solveResult.PointCount = entry.PointCount;
			solveResult.SolveStatus = LineSeriesSolveStatus.OK;
			if (this.axisYRef.m_bReversed)
			{
                if (this is HighLowSeries)
                {
                    if(0 <= entry.Direction)
                    {
                        solveResult.CoordTop = entry.Y1;
                        solveResult.CoordBottom = entry.Y2;
                    }
					else
					{
                        solveResult.CoordTop = entry.Y3;
                        solveResult.CoordBottom = entry.Y0;
                    }
                }
				else
				{
                    solveResult.CoordTop = entry.Y0;
                    solveResult.CoordBottom = entry.Y1;
                }
			}
            else
			{
				if (0 <= entry.Direction)
				{
					solveResult.CoordTop = entry.Y3;
					solveResult.CoordBottom = entry.Y0;
				}
				else
				{
					solveResult.CoordTop = entry.Y1;
					solveResult.CoordBottom = entry.Y2;
				}
			}
		}

		/// <summary>
		/// Searches all used points; for an empty series endIdx is -1, which the overload turns
		/// away through its point count check.
		/// </summary>
		public LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			return SolveYValueAtXValue(x, 0, m_iPointCount - 1);
		}

		/// <summary>
		/// Binary search for x over m_points from startIdx to endIdx, which must lie within the
		/// used points. An exact X match returns the Y range of all points sharing that X.
		/// Otherwise, once the window is two adjacent points, YMin and YMax are interpolated from
		/// the low and high values of the enclosing pair; x outside the data gives NoPointsFound
		/// with NearestX NaN.
		/// </summary>
		internal override LineSeriesValueSolveResult SolveYValueAtXValue(double x, int startIdx, int endIdx)
		{
			LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
			// NaN has to be turned away here: every comparison with it is false, so the loop below
			// would never move its bounds.
			if (m_iPointCount < 1 || ChartTools.IsNaN(x))
			{
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
				return result;
			}
			result.SolveStatus = LineSeriesSolveStatus.OK;
			lock (m_lockPointsChanged)
			{
				while (true)
				{
					int nextIndex = (startIdx + endIdx) / 2;
					double num = m_points[nextIndex].X;
					if (num == x)
					{
						result.NearestX = num;
						result.NearestDataPointIndex = nextIndex;
						CollectYRangeAtIndex(nextIndex, ref result);
						return result;
					}
					// The window has shrunk to neighbouring (or equal) indices. The nearer of the
					// two becomes nextIndex, then the pair enclosing x is interpolated. Example: X
					// 0, 10, 20 with YLow 1, 3, 5, YHigh 2, 6, 10 and x 15: both are 5 away so
					// nextIndex stays 1, the pair 10 to 20 gives YMin 4 and YMax 8, and index 2 is
					// reported nearest because the tie goes right.
					if (nextIndex == startIdx)
					{
						if (startIdx + 1 == endIdx)
						{
							double endX = m_points[endIdx].X;
							double pointX = m_points[nextIndex].X;
							// An exact match on endIdx returns that point's own ends only.
							if (endX == x)
							{
								result.NearestX = x;
								result.NearestDataPointIndex = endIdx;
								result.YMin = m_points[endIdx].YLow;
								result.YMax = m_points[endIdx].YHigh;
								return result;
							}
							if (Math.Abs(endX - x) < Math.Abs(pointX - x))
							{
								nextIndex = endIdx;
							}
						}
						int lastIndex = m_iPointCount - 1;
						if (m_points[nextIndex].X < x)
						{
							if (nextIndex < lastIndex)
							{
								double leftX = m_points[nextIndex].X;
								double leftYLow = m_points[nextIndex].YLow;
								double leftYHigh = m_points[nextIndex].YHigh;
								double rightX = m_points[nextIndex + 1].X;
								double rightYLow = m_points[nextIndex + 1].YLow;
								double rightYHigh = m_points[nextIndex + 1].YHigh;
								result = CalculateMaxAndMin(x, result, leftX, rightX, leftYLow, rightYLow, leftYHigh, rightYHigh);
								if (Math.Abs(leftX - x) < Math.Abs(rightX - x))
									result.NearestDataPointIndex = nextIndex;
								else
									result.NearestDataPointIndex = nextIndex + 1;
								return result;
							}
							result.NearestX = double.NaN;
							result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
							return result;
						}
						if (0 < nextIndex)
						{
							double leftX = m_points[nextIndex - 1].X;
							double leftYLow = m_points[nextIndex - 1].YLow;
							double leftYHigh = m_points[nextIndex - 1].YHigh;
							double rightX = m_points[nextIndex].X;
							double rightYLow = m_points[nextIndex].YLow;
							double rightYHigh = m_points[nextIndex].YHigh;
							result = CalculateMaxAndMin(x, result, leftX, rightX, leftYLow, rightYLow, leftYHigh, rightYHigh);
							if (Math.Abs(leftX - x) < Math.Abs(rightX - x))
								result.NearestDataPointIndex = nextIndex - 1;
							else
								result.NearestDataPointIndex = nextIndex;
							return result;
						}
						result.NearestX = double.NaN;
						result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
						return result;
					}
					if (num < x)
					{
						startIdx = nextIndex;
					}
					else if (x < num)
					{
						endIdx = nextIndex;
					}
				}
			}
		}

        /// <summary>
        /// Linear interpolation of both ends at x, and NearestX becomes x itself. When both points
        /// share an X, each pair's midpoint is used instead of dividing by zero. Example: lows 3
        /// and 5 at X 10 and 20 give 4 at x 15.
        /// </summary>
        private LineSeriesValueSolveResult CalculateMaxAndMin(double x, LineSeriesValueSolveResult result, double leftX, double rightX, double leftYLow, double rightYLow, double leftYHigh, double rightYHigh)
		{
			double num6 = rightX - leftX;
			double num7 = rightYLow - leftYLow;
			double num8 = rightYHigh - leftYHigh;
			result.NearestX = x;
			if (num6 != 0.0)
			{
				result.YMin = leftYLow + (x - leftX) / num6 * num7;
				result.YMax = leftYHigh + (x - leftX) / num6 * num8;
			}
			else
			{
				result.YMin = leftYLow + num7 / 2.0;
				result.YMax = leftYHigh + num8 / 2.0;
			}
			return result;
		}

        /// <summary>
        /// Collects the Y range of all points that share the X value of the given point.
        /// </summary>
        private void CollectYRangeAtIndex(int pointIndex, ref LineSeriesValueSolveResult result)
        {
            double pointX = m_points[pointIndex].X;
			result.YMax = double.MinValue;
			result.YMin = double.MaxValue;
            // Walks back and then forward from pointIndex while X stays equal; sorted X keeps
            // equal values adjacent, so all of them are covered. YMax takes the largest high and
            // YMin the smallest low.
            for (int j = pointIndex; 0 <= j && m_points[j].X == pointX; --j)
			{
				if (result.YMax < m_points[j].YHigh)
				{
                    result.YMax = m_points[j].YHigh;
				}
				if (m_points[j].YLow < result.YMin)
				{
                    result.YMin = m_points[j].YLow;
				}
			}
            for (int j = pointIndex + 1; j < m_iPointCount && m_points[j].X == pointX; ++j)
			{
				if (result.YMax < m_points[j].YHigh)
				{
                    result.YMax = m_points[j].YHigh;
				}
				if (m_points[j].YLow < result.YMin)
				{
                    result.YMin = m_points[j].YLow;
				}
			}
		}

        /// <summary>
        /// Runs after deserialization. NonSerialized fields are not restored, so every draw data
        /// list and cursor page is created anew, antialiasing is assumed, and the ColorRD colours
        /// are rebuilt from the serialized UI colours.
        /// </summary>
        [OnDeserialized]
		private void SerializationRoutine(StreamingContext context)
		{
			m_fillSegments = new List<SegmentPathGroup>();
			m_fillSegmentsClipped = new List<DrawData>();
			m_fillReverseSegments = new List<SegmentPathGroup>();
			m_fillReverseSegmentsClipped = new List<DrawData>();
			m_auxSegments1 = new List<SegmentPathGroup>();
			m_auxSegments1Clipped = new List<DrawData>();
			m_highLineSegments = new List<SegmentPathGroup>();
			m_highLineSegmentsClipped = new List<DrawData>();
			m_lowLineSegments = new List<SegmentPathGroup>();
			m_lowLineSegmentsClipped = new List<DrawData>();
			m_auxSegments2 = new List<SegmentPathGroup>();
			m_auxSegments2Clipped = new List<DrawData>();
			m_highPointSegments = new List<SegmentPathGroup>();
			m_highPointSegmentsClipped = new List<DrawData>();
			m_lowPointSegments = new List<SegmentPathGroup>();
			m_lowPointSegmentsClipped = new List<DrawData>();
			m_Drawarr_coordNearestValue = new List<CoordinateBlock<CoordinateEntry>>();
			m_Drawarr2_coordNearestValue = new List<CoordinateBlock<CoordinateEntry>>();
			m_bAntialiasUsed = true;
			RecalculateGenericColors();
		}

		/// <summary>
		/// A disposed series refuses to be reparented. Otherwise the base moves first, then the
		/// point styles, title, both fills and every non-null event marker are reparented to this
		/// series; the result is true if any of those calls returned true.
		/// </summary>
		internal override bool ChangeParentChartNode(IChartNodeInt parentObject)
		{
			if (m_bDisposeCompleted)
			{
				return false;
			}
			bool flag = base.ChangeParentChartNode(parentObject);
			if (m_pointStyleHigh != null)
			{
				flag |= m_pointStyleHigh.ChangeParentChartNode(this);
			}
			if (m_pointStyleLow != null)
			{
				flag |= m_pointStyleLow.ChangeParentChartNode(this);
			}
			if (m_title != null)
			{
                flag |= m_title.ChangeParentChartNode(this);
			}
			if (m_fill != null)
			{
				flag |= m_fill.ChangeParentChartNode(this);
			}
            if (m_fillReverse != null)
            {
                flag |= m_fillReverse.ChangeParentChartNode(this);
            }
			
			if (m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker c in m_listSeriesEventMarkers)
				{
					if (c != null)
					{
						flag |= c.ChangeParentChartNode(this);
					}
				}
			}
            return flag;
		}

        /// <summary>
        /// Hit test in screen pixels. The quick rejections come first: X outside the axis segments,
        /// Y outside the stack segment when limited to it, no renderer, or outside the view
        /// margins. Then fills, lines and end points are tested in that order, and the first hit
        /// returns true; filled shapes use a 1 pixel tolerance.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
            if (useDIP)
                UserInteractiveObject.DipToPixels(ref x, ref y);
            if (!SeriesBaseXY.IsXCoordinateInScreenForScaleBreaks(x, y, axisXRef))
            {
                return false;
            }
			if (m_bLimitYToStackSegment && axisYRef != null)
            {
                float segmentTop;
                float segmentHeight;
                axisYRef.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                if (y < segmentTop || segmentTop + segmentHeight < y)
                    return false;
            }
			
			if (m_ptrRefToOldOrOwnerGraphics == null || m_ptrRefToOldOrOwnerGraphics.m_rd == null)
			{
				return false;
			}

            ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY view = m_Parent as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
            if (view != null && ChartExtensions.IsValid(m_ptrRefToOldOrOwnerGraphics, false))
            {
                // Rejects positions outside the area left inside the view's four margins.
                if (y < view.m_iMarginTop || m_ptrRefToOldOrOwnerGraphics.lmtcs - view.m_iMarginBottom < y
                    || x < view.m_iMarginLeft || m_ptrRefToOldOrOwnerGraphics.lmtct - view.m_iMarginRight < x)
                    return false;
            }

            // The hit test calls need an out index; its value is not used here.
            int outHitIndex = 0;

            #region Fills

            for (int i = 0; i < m_fillSegments.Count; ++i)
            {
                for (int j = 0; j < m_fillSegments[i].Paths.Count; j++)
                {
                    if (m_fillSegments[i].IsPathNear(x, y, m_ptrRefToOldOrOwnerGraphics.m_rd, 1.0f, out outHitIndex))
                    {
                        return true;
                    }
                }
            }
            for (int i = 0; i < m_fillReverseSegments.Count; ++i)
            {
                for (int j = 0; j < m_fillReverseSegments[i].Paths.Count; j++)
                {
                    if (m_fillReverseSegments[i].IsPathNear(x, y, m_ptrRefToOldOrOwnerGraphics.m_rd, 1.0f, out outHitIndex))
                    {
                        return true;
                    }
                }
            }
            // Clipped fill entries are single draw data, tested as triangles through the renderer
            // rather than through a group.
            for (int i = 0; i < m_fillSegmentsClipped.Count; ++i)
            {
                if (m_ptrRefToOldOrOwnerGraphics.m_rd.IsMouseOverTriangleDrawData(m_fillSegmentsClipped[i], x, y, 1.0f, out outHitIndex))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_fillReverseSegmentsClipped.Count; ++i)
            {
                if (m_ptrRefToOldOrOwnerGraphics.m_rd.IsMouseOverTriangleDrawData(m_fillReverseSegmentsClipped[i], x, y, 1.0f, out outHitIndex))
                {
                    return true;
                }
            }
            #endregion

            #region Lines

            // Line groups use their own near-point test; clipped lines are tested through the
            // renderer.
            for (int i = 0; i < m_highLineSegments.Count; i++)
            {
                if (m_highLineSegments[i].IsPointNear(x, y, m_ptrRefToOldOrOwnerGraphics.m_rd))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_highLineSegmentsClipped.Count; i++)
            {
                if (m_ptrRefToOldOrOwnerGraphics.m_rd.IsMouseOverDrawData(m_highLineSegmentsClipped[i], x, y))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_lowLineSegments.Count; i++)
            {
                if (m_lowLineSegments[i].IsPointNear(x, y, m_ptrRefToOldOrOwnerGraphics.m_rd))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_lowLineSegmentsClipped.Count; i++)
            {
                if (m_ptrRefToOldOrOwnerGraphics.m_rd.IsMouseOverDrawData(m_lowLineSegmentsClipped[i], x, y))
                {
                    return true;
                }
            }
            #endregion

            #region End points

            for (int i = 0; i < m_lowPointSegments.Count; i++)
            {
                if (m_lowPointSegments[i].IsPathNear(x, y, m_ptrRefToOldOrOwnerGraphics.m_rd, 1.0f, out outHitIndex))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_highPointSegments.Count; i++)
            {
                if (m_highPointSegments[i].IsPathNear(x, y, m_ptrRefToOldOrOwnerGraphics.m_rd, 1.0f, out outHitIndex))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_lowPointSegmentsClipped.Count; i++)
            {
                if (m_ptrRefToOldOrOwnerGraphics.m_rd.IsMouseOverTriangleDrawData(m_lowPointSegmentsClipped[i], x, y, 1.0f, out outHitIndex))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_highPointSegmentsClipped.Count; i++)
            {
                if (m_ptrRefToOldOrOwnerGraphics.m_rd.IsMouseOverTriangleDrawData(m_highPointSegmentsClipped[i], x, y, 1.0f, out outHitIndex))
                {
                    return true;
                }
            }
            #endregion

            return false;
		}

        /// <summary>
        /// The event arguments are built only when a handler is attached; the series is both the
        /// sender and the Series in the arguments.
        /// </summary>
        internal void RaiseOldDataDropped(double existingMinX, double droppedBeforeX)
        {
            if (this.m_oldDataDropped != null)
            {
                OldDataDroppedHighLowSeriesBaseEventArgs args = new OldDataDroppedHighLowSeriesBaseEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingMinX;
                args.Series = this;
                this.m_oldDataDropped(this, args);
            }
        }

        // InvalidatePointDrawData: after the point array shrank (DeletePointsBeforeX), the point-shape draw data built on the old point indices is
        // released, so the next pass builds it again.
        internal void InvalidatePointDrawData()
        {
            ExtensionsClass.DisposeAllAndClear(m_highPointSegments);
            ExtensionsClass.DisposeAllAndClear(m_highPointSegmentsClipped);
            ExtensionsClass.DisposeAllAndClear(m_lowPointSegments);
            ExtensionsClass.DisposeAllAndClear(m_lowPointSegmentsClipped);
        }

        /// <summary>
        /// Removes every point with X at or below xValue under the points lock, moves the rest into
        /// a new array with spare room, updates the statistics and rebases the resume indices.
        /// Nothing happens for an empty series or when xValue is at or below the first X.
        /// </summary>
        public void DeletePointsBeforeX(double xValue)
        {
            lock (m_lockPointsChanged)
            {
                if (m_iPointCount < 1 || m_points == null || xValue <= m_points[0].X)
                    return;
                int low = 0;
                int high = m_iPointCount - 1;
                // Binary search for the last index whose X is at or below xValue; rounding the
                // middle up makes each step progress when low moves to i. Example: X 0, 10, 20, 30
                // and xValue 15 end at low 1, so points 20 and 30 are kept.
                while (low != high)
                {
                    int i = (int)Math.Ceiling((low + (double)high) / 2);
                    if (xValue < m_points[i].X)
                    {
                        high = i - 1;
                    }
                    else
                    {
                        low = i;
                    }
                }
                int firstIndex = low + 1;
                // New capacity is 1.5 times the kept count in integer arithmetic: 2 kept give 3, 1
                // kept gives 1, and none kept gives an empty array.
                int newArrSize = (6 * (m_iPointCount - firstIndex)) / 4; 

                HighLowSeriesPoint[] points = null;
                // On OutOfMemoryException a garbage collection and one retry follow; if that fails
                // too, the chart gets a recoverable error message and the data stays as it was.
                try
                {
                    points = new HighLowSeriesPoint[newArrSize];
                }
                catch (OutOfMemoryException)
                {
                    System.GC.Collect();
                    try
                    {
                        points = new HighLowSeriesPoint[newArrSize];
                    }
                    catch (OutOfMemoryException ex)
                    {
                        if (ChartExtensions.IsValid(m_ptrRefToOldOrOwnerGraphics, false))
                        {
                            m_ptrRefToOldOrOwnerGraphics.ReportChartMessage(MessageSeverity.RecoverableError,
                                MessageType.MemoryAllocationError, this, gtbbp.ljpln(10326), ex.StackTrace,
                                false, ex);
                        }
                        return;
                    }
                }
                // The kept points move to the start of the new array.
                Array.Copy(m_points, firstIndex, points, 0, m_iPointCount - firstIndex);
                m_points = points;
                m_iPointCount -= firstIndex;

                // Finally update statistics
                m_stat.PointCount = m_iPointCount;
                if (m_iPointCount > 0)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointCount - 1].X;
                }
                // Point shape draw data was built on the old indices and is released.
                InvalidatePointDrawData();

                // Both resume indices move down by the number removed; -1 means the position was
                // deleted and the next pass seeks afresh.
                nauci -= firstIndex;
                if (nauci < -1)
                    nauci = -1;

                nauii -= firstIndex;
                if (nauii < -1)
                    nauii = -1;
            }
        }

        #region Dynamic operations list management

        /// <summary>
        /// Returns the index of the path group for the X axis's current segment, creating groups
        /// when needed; -1 without an X axis. In scroll mode each kind holds a single group at
        /// index 0. Otherwise the first list with a group for the segment gives the index, and if
        /// none has one a group is appended to both fill lists and to each visible line and point
        /// list. The one index is used for every kind because groups are appended to the lists
        /// together.
        /// </summary>
        internal int GetOrCreateSegmentGroupIndex()
        {
            if (axisXRef == null)
            {
                return -1;
            }

            if (axisXRef.m_enumScrollMode != XAxisScrollMode.None)
            {
                if (m_fillSegments.Count < 1)
                    m_fillSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_fillReverseSegments.Count < 1)
                    m_fillReverseSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bLineVisible && m_highLineSegments.Count < 1)
                    m_highLineSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bLineVisibleLow && m_lowLineSegments.Count < 1)
                    m_lowLineSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bPointsVisibleHigh && m_highPointSegments.Count < 1)
                    m_highPointSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bPointsVisibleLow && m_lowPointSegments.Count < 1)
                    m_lowPointSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                return 0;
            }
            int foundIndex = -1;
            if (0 < m_fillSegments.Count)
            {
                for (int i = 0; i < m_fillSegments.Count; ++i)
                {
                    if (m_fillSegments[i].IsForSegment(axisXRef.m_currentSegmentRect))
                    {
                        foundIndex = i;
                        break;
                    }
                }
            }
            if (foundIndex < 0)
            {
                for (int i = 0; i < m_fillReverseSegments.Count; ++i)
                {
                    if (m_fillReverseSegments[i].IsForSegment(axisXRef.m_currentSegmentRect))
                    {
                        foundIndex = i;
                        break;
                    }
                }
            }
            if (foundIndex < 0 && m_bLineVisible)
            {
                for (int i = 0; i < m_highLineSegments.Count; ++i)
                {
                    if (m_highLineSegments[i].IsForSegment(axisXRef.m_currentSegmentRect))
                    {
                        foundIndex = i;
                        break;
                    }
                }
            }
            if (foundIndex < 0 && m_bLineVisibleLow)
            {
                for (int i = 0; i < m_lowLineSegments.Count; ++i)
                {
                    if (m_lowLineSegments[i].IsForSegment(axisXRef.m_currentSegmentRect))
                    {
                        foundIndex = i;
                        break;
                    }
                }
            }
            if (foundIndex < 0 && m_bPointsVisibleHigh)
            {
                for (int i = 0; i < m_highPointSegments.Count; ++i)
                {
                    if (m_highPointSegments[i].IsForSegment(axisXRef.m_currentSegmentRect))
                    {
                        foundIndex = i;
                        break;
                    }
                }
            }
            if (foundIndex < 0 && m_bPointsVisibleLow)
            {
                for (int i = 0; i < m_lowPointSegments.Count; ++i)
                {
                    if (m_lowPointSegments[i].IsForSegment(axisXRef.m_currentSegmentRect))
                    {
                        foundIndex = i;
                        break;
                    }
                }
            }

            if (foundIndex < 0)
            {
                m_fillSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                m_fillReverseSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bLineVisible)
                    m_highLineSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bLineVisibleLow)
                    m_lowLineSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bPointsVisibleHigh)
                    m_highPointSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                if (m_bPointsVisibleLow)
                    m_lowPointSegments.Add(new SegmentPathGroup(axisXRef.m_currentSegmentRect));
                return m_fillSegments.Count - 1;
            }
            return foundIndex;
        }

	    #endregion 

        #region IDataReader interface implementation
        double IDataReader.ycjiy(int index)
        {
            // The index is checked against the array length; out-of-range indices give NaN.
            if (m_points != null && 0 <= index && index < m_points.Length)
            {
                return m_points[index].X;
            }
            return double.NaN;
        }
        /// <summary>
        /// The reader's Y is the high value.
        /// </summary>
        double IDataReader.ycjiz(int index)
        {
            if (m_points != null && 0 <= index && index < m_points.Length)
            {
                return m_points[index].YHigh;
            }
            return double.NaN;
        }
        #endregion

        /// <summary>
        /// Finds the coordinate entry nearest to the given screen X coordinate.
        /// </summary>
        /// <param name="screenX">Query coordinate</param>
        /// <param name="blocks">Coordinate blocks to search</param>
        /// <param name="blockIndex">Index of the block that holds the entry, -1 if none</param>
        /// <returns>Index of the entry within the block, -1 if there was nothing to search</returns>
        private int FindCoordinateEntryIndex(float screenX, List<CoordinateBlock<CoordinateEntry>> blocks, out int blockIndex)
        {
            // Picks the last block whose first entry is at or left of screenX (on a reversed axis,
            // the last block whose last entry lies right of it), then in that block the last entry
            // at or left of screenX (on a reversed axis, right of it), rounding middles up so each
            // step narrows the range. Example: entries 10, 14, 20, 25 and screenX 18 give index 1
            // (X 14); a screenX before all entries gives 0.
            blockIndex = -1;
            if (blocks == null)
                return -1;

            int high = blocks.Count - 1;
            int low = 0;
            if (axisXRef.m_bReversed)
            {
                while (low != high)
                {
                    int mid = (int)Math.Ceiling((low + (double)high) / 2.0);
                    CoordinateEntry[] entries = blocks[mid].Entries;
                    if (screenX < entries[entries.Length - 1].X)
                        low = mid;
                    else
                        high = mid - 1;
                }
            }
            else
            {
                while (low != high)
                {
                    int mid = (int)Math.Ceiling((low + (double)high) / 2.0);
                    if (screenX < blocks[mid].Entries[0].X)
                        high = mid - 1;
                    else
                        low = mid;
                }
            }
            blockIndex = low;

            CoordinateEntry[] searchList = blocks[low].Entries;
            int first = 0;
            int last = searchList.Length - 1;

            if (axisXRef.m_bReversed)
            {
                while (first != last)
                {
                    int mid = (int)Math.Ceiling((first + (double)last) / 2.0);
                    if (screenX < searchList[mid].X)
                        first = mid;
                    else
                        last = mid - 1;
                }
            }
            else
            {
                while (first != last)
                {
                    int mid = (int)Math.Ceiling((first + (double)last) / 2.0);
                    if (screenX < searchList[mid].X)
                        last = mid - 1;
                    else
                        first = mid;
                }
            }
            return first;
        }

        internal override ColorRD GetSeriesColor()
        {
            // The low line's colour only when the cursor last chose the low side and a low style
            // exists; otherwise the main line colour.
            if (m_nearestSide != NearestSide.Low || this.m_lineStyleLow == null)
            {
                return m_lineStyle.natja;
            }
            return m_lineStyleLow.natja;
        }

        // IsClipAreaOverlapping under the caller's name: true when the position's X or Y value lies in one of the
        // series' clip areas.
        private bool IsCursorSuppressedAt(PointFloat point, out ClipArea clipArea)
        {
            // Converts the pixel position to axis values; X-direction clip areas test the X value
            // and Y-direction ones the Y value, both ends inclusive. The first matching area is
            // returned; with none, a NaN area with direction None comes back.
            double valueX;
            axisXRef.CoordToValuePx((int)point.X, out valueX, false);
            double valueY;
            axisYRef.CoordToValue(point.Y, out valueY);
            if (m_aClipAreas != null)
            {
                for (int i = 0; i < m_aClipAreas.Count; i++)
                {
                    ClipArea area = m_aClipAreas[i];
                    if ((area.m_ClipDirection == ClipDirection.X && area.m_Begin <= valueX && valueX <= area.m_End) || (area.m_ClipDirection == ClipDirection.Y && area.m_Begin <= valueY && valueY <= area.m_End))
                    {
                        clipArea = area;
                        return true;
                    }
                }
            }
            clipArea = new ClipArea(double.NaN, double.NaN, 0, ClipDirection.None);
            return false;
        }

        /// <summary>
        /// Data cursor query. Solves the nearest column under position.X, returns NaN when the
        /// cursor lies before the first point or beyond the last (by axis direction), moves onto
        /// the series, chooses the low or high line by vertical distance, and reports either the
        /// snapped point's values or the values under the moved position. A position inside a clip
        /// area also gives NaN.
        /// </summary>
        PointDouble2D ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>.ycqvk(ElvaRo.WinForms.Charting.PointFloat position,
            ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, 
            out ElvaRo.WinForms.Charting.PointFloat graphicsPosition, out float displayY)
        {
            displayY = float.MaxValue;
            graphicsPosition = new PointFloat(float.NaN, float.NaN);
            PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
            LineSeriesCoordinateSolveResult yCoordAtScreenX = this.SolveYCoordAtXCoord(position.X, false);

            int segmentIndex = axisXRef.GetAreaIndexOfCoordF(position.X);
            Lcal segmentRect = axisXRef.GetWhichAxisAreaContainThisPoint((int)position.X, 0, segmentIndex, true);
            if (yCoordAtScreenX.SolveStatus == LineSeriesSolveStatus.OK && segmentRect != null)
            {
                float xPosition = position.X;
                // Set even when one of the checks below then returns NaN.
                m_iCursorPointIndex = yCoordAtScreenX.MinIndex;
                if (axisXRef.m_bReversed)
                {
                    // MinIndex + PointCount - 1 is the last point in the column; when that is the
                    // series' last point and the cursor lies beyond it, there is no data to
                    // interpolate.
                    if (xPosition < yCoordAtScreenX.NearestX && yCoordAtScreenX.MinIndex + yCoordAtScreenX.PointCount - 1 == m_iPointCount - 1)
                        return result;
                    if (yCoordAtScreenX.NearestX < xPosition && yCoordAtScreenX.MinIndex == 0)
                        return result;
                }
                else
                {
                    if (xPosition < yCoordAtScreenX.NearestX && yCoordAtScreenX.MinIndex == 0)
                        return result;
                    if (yCoordAtScreenX.NearestX < xPosition && yCoordAtScreenX.MinIndex + yCoordAtScreenX.PointCount - 1 == m_iPointCount - 1)
                        return result;
                }

                float ycoordLow = 0;
                float ycoordHigh = 0;
                // Interpolation is used unless the cursor snaps to data points; ycoordLow receives
                // the low pixel and ycoordHigh the high pixel.
                SetUpSensibleCoordsForTransition(ref xPosition, yCoordAtScreenX, !cursor.m_bSnapToNearestDataPoint,
                    ref ycoordLow, ref ycoordHigh, segmentRect.oqoio, segmentRect.oqoip);

                graphicsPosition.X = xPosition;
                double xValue;
                double yValue;
                // Ties go to the high side.
                if (Math.Abs(position.Y - ycoordLow) < Math.Abs(position.Y - ycoordHigh))
                {
                    graphicsPosition.Y = ycoordLow;
                    m_nearestSide = NearestSide.Low;
                    if (cursor.m_bSnapToNearestDataPoint)
                    {
                        // Snapping takes the values of the column's first point, not interpolated
                        // ones.
                        xValue = m_points[yCoordAtScreenX.MinIndex].X;
                        yValue = m_points[yCoordAtScreenX.MinIndex].YLow;
                    }
                    else
                    {
                        // Without snapping, the moved pixel position is converted back to axis
                        // values.
                        axisXRef.CoordToValuePx((int)graphicsPosition.X, out xValue, false);
                        axisYRef.CoordToValue(graphicsPosition.Y, out yValue);
                    }
                }
                else
                {
                    graphicsPosition.Y = ycoordHigh;
                    m_nearestSide = NearestSide.High;
                    if (cursor.m_bSnapToNearestDataPoint)
                    {
                        xValue = m_points[yCoordAtScreenX.MinIndex].X;
                        yValue = m_points[yCoordAtScreenX.MinIndex].YHigh;
                    }
                    else
                    {
                        axisXRef.CoordToValuePx((int)graphicsPosition.X, out xValue, false);
                        axisYRef.CoordToValue(graphicsPosition.Y, out yValue);
                    }
                }

                ClipArea clipArea;
                if (IsCursorSuppressedAt(graphicsPosition, out clipArea))
                    return result;

                result.m_X = xValue;
                result.m_Y = yValue;
            }
            return result;
        }

        /// <summary>
        /// Generates the triangle vertices of the legend box fill icon.
        /// </summary>
        private RenderingDefinitions.PointFloat[] GenerateMarkerTriangle(int left, int top, int width, int height)
        {
            // Icon grid: k, l and m are left, centre and right; n is the top edge, and o, q, t and
            // r lie a quarter, half, three quarters and all of height below it. Example: left 0,
            // top 8, width 20 and height 16 give k 0, l 10, m 20 and n 0, o 4, q 8, t 12, r 16.
            // Four triangles, 12 vertices.
            int k = left;
            int l = left + width / 2;
            int m = left + width;
            int n = top - height / 2;
            int o = n + height / 4;
            int q = n + height / 2;
            int r = n + height;
            int t = r - height / 4;

            RenderingDefinitions.PointFloat[] ret = new RenderingDefinitions.PointFloat[0];

            // For a HighLowSeries the upper edge (k,o), (l,n), (m,q) and the lower edge (k,r),
            // (l,t), (m,t) match the legend's high and low lines, so the fill sits between them;
            // an area fills down to the bottom edge r.
            if (this is HighLowSeries)
            {
                ret = new RenderingDefinitions.PointFloat[]
                {
                    new RenderingDefinitions.PointFloat(k,o),
                    new RenderingDefinitions.PointFloat(k,r),
                    new RenderingDefinitions.PointFloat(l,t),
                    new RenderingDefinitions.PointFloat(k,o),
                    new RenderingDefinitions.PointFloat(l,t),
                    new RenderingDefinitions.PointFloat(l,n),
                    new RenderingDefinitions.PointFloat(l,t),
                    new RenderingDefinitions.PointFloat(m,q),
                    new RenderingDefinitions.PointFloat(l,n),
                    new RenderingDefinitions.PointFloat(l,t),
                    new RenderingDefinitions.PointFloat(m,t),
                    new RenderingDefinitions.PointFloat(m,q) 
                };
            }
            else
            {
                ret = new RenderingDefinitions.PointFloat[]
                {
                    new RenderingDefinitions.PointFloat(k,o),
                    new RenderingDefinitions.PointFloat(k,r),
                    new RenderingDefinitions.PointFloat(l,r),
                    new RenderingDefinitions.PointFloat(k,o),
                    new RenderingDefinitions.PointFloat(l,r),
                    new RenderingDefinitions.PointFloat(l,n) ,
                    new RenderingDefinitions.PointFloat(l,r),
                    new RenderingDefinitions.PointFloat(m,r),
                    new RenderingDefinitions.PointFloat(l,n),
                    new RenderingDefinitions.PointFloat(l,n),
                    new RenderingDefinitions.PointFloat(m,r),
                    new RenderingDefinitions.PointFloat(m,q) 
                };
            }
            return ret;
        }

        /// <summary>
        /// Draws the legend icon through the rendering engine: a gradient fill shape, the low and
        /// high lines and the two end point shapes, inside a clip rectangle that is restored at the
        /// end. Lines and point shapes are cached in fields and rebuilt only when null or when
        /// bAllowUpdateDrawData is true, while the fill is built and disposed on every call. Only a
        /// series in a ViewXY draws anything.
        /// </summary>
        void ILegendBoxItem.whdex(int left, int top, int width,
			int height, bool bAllowUpdateDrawData, IRenderingEngine rd, LegendBoxBase ownerLegendBox)
		{
			if (!(m_Parent is ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY))
			{
				return;
			}
			
			int x1 = left;
			int x2 = left + width / 2;
			int x3 = left + width;

			int yTop = top - height / 2;
			int yUpper = yTop + height / 4;
			int yMid = yTop + height / 2;
			int yBottom = yTop + height;
			int yLower = yBottom - height / 4;
			
			// The rectangle is 2 pixels larger than the icon in width and height; it is passed by
			// ref to the visibility check and then used as the clip rectangle.
			RectangleRD legendRect = new RectangleRD(left, yTop, width + 2, height + 2);

			if (LightningChart.IsSeriesLegendVisible(ownerLegendBox, ref legendRect, false))
			{
				RectangleRD clipRectOriginal = rd.GetClipRect();
				rd.SetClipRect(legendRect);

				RenderingDefinitions.PointFloat[] drawPoints = GenerateMarkerTriangle(left, top, width, height);

                int pointCount = drawPoints.Length;
                ColorRD[] colors = new ColorRD[pointCount];
				for (int i = 0; i < pointCount; ++i)
				{
					// Gradient weight by height: 0 at the bottom, 100 at the top. Example: height
					// 16 with the bottom at 16, a vertex at Y 4 gets 100 * 12 / 16 = 75.
					double weight = 100f * ((yBottom - drawPoints[i].Y) / height);
					colors[i] = m_fill.m_color.CalculateGradient(m_fill.m_colorGradient, weight);
				}
				
				// Antialiasing is forced on for the icon and set back afterwards.
				bool oldAntialias = rd.AntiAliasActive();
				rd.EnableAntiAlias(true);

				DrawData fillPath = null;
				rd.MakeTriangleDrawData(ref fillPath, drawPoints, colors, false); 
				rd.DrawWithDrawData(fillPath);
				DrawData.Dispose(fillPath);

				if (m_bLineVisibleLow && this is HighLowSeries)
				{
					if (D2DPath_lowLineSegm_AlignedForLegend == null || bAllowUpdateDrawData)
					{
						// The cached path is built with mitred joins and at most 2 px width; both
						// style values are saved and written back, so the series' own line keeps
						// its settings.
						ElvaRo.RenderingDefinitions.LineJointMitering shapeBackup = m_lineStyleLow.natjn;
						m_lineStyleLow.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;

						float widthBackup = (float)m_lineStyleLow.m_dWidth;
						if (widthBackup > 2)
							m_lineStyleLow.m_dWidth = 2;

						DrawData.Dispose(D2DPath_lowLineSegm_AlignedForLegend);
						D2DPath_lowLineSegm_AlignedForLegend = rd.MakeLineDrawData(new RenderingDefinitions.PointFloat[]
						{
							new RenderingDefinitions.PointFloat(x1, yBottom),
							new RenderingDefinitions.PointFloat(x2, yLower),
							new RenderingDefinitions.PointFloat(x3, yLower) },
							false, 
							(float)m_lineStyleLow.m_dWidth,
							ChartExtensions.ToLineDash(m_lineStyleLow.m_enumPattern),
							m_lineStyleLow.m_iPatternScale,
							(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleLow.m_enumAntiAliasing,
							m_lineStyleLow.natja.ToArgb(),
							m_lineStyleLow.natjn,
							true,
							false,
							true);

						m_lineStyleLow.natjn = shapeBackup;
						m_lineStyleLow.m_dWidth = widthBackup;
					}
					rd.DrawWithDrawData(D2DPath_lowLineSegm_AlignedForLegend);
				}

				if (m_bLineVisible)
				{
					if (D2DPath_highLineSegm_AlignedForLegend == null || bAllowUpdateDrawData)
					{
						ElvaRo.RenderingDefinitions.LineJointMitering shapeBackup = m_lineStyle.natjn;
						float widthBackup = (float)m_lineStyle.m_dWidth;
						if (2 < widthBackup)
							m_lineStyle.m_dWidth = 2;
						m_lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;

						DrawData.Dispose(D2DPath_highLineSegm_AlignedForLegend);
						D2DPath_highLineSegm_AlignedForLegend = rd.MakeLineDrawData(new RenderingDefinitions.PointFloat[]
						{
							new RenderingDefinitions.PointFloat(x1, yUpper),
							new RenderingDefinitions.PointFloat(x2, yTop),
							new RenderingDefinitions.PointFloat(x3, yMid)
						}, false,
						(float)m_lineStyle.m_dWidth,
						ChartExtensions.ToLineDash(m_lineStyle.m_enumPattern),
						m_lineStyle.m_iPatternScale,
						(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing,
						m_lineStyle.natja.ToArgb(),
						m_lineStyle.natjn,
						true,
						false,
						true);

						m_lineStyle.natjn = shapeBackup;
						m_lineStyle.m_dWidth = widthBackup;
					}
					rd.DrawWithDrawData(D2DPath_highLineSegm_AlignedForLegend);
				}

				// Point icons get half of this on their longer side, keeping the style's aspect
				// ratio. Example: width 20 gives 10, so a 4 by 8 style becomes 2.5 by 5; a
				// positive border width is set to 2 for the build.
				float pointAreaSize = width / 2f;

				if (m_bPointsVisibleLow)
				{
					// A bitmap point needs a live texture; it is created when the index is
					// negative or the renderer reports it disposed.
					if (this.m_pointStyleLow.m_enumShape == Shape.Bitmap)
					{
						if ((m_pointStyleLow.m_iTextureResourceImage < 0) || rd.IsTextureDisposed(m_pointStyleLow.m_iTextureResourceImage))
							m_pointStyleLow.m_iTextureResourceImage = rd.CreateTexture(m_pointStyleLow.m_bitmapImageRd, m_pointStyleLow.m_iBitmapAlphaLevel);
					}

					if (D2DBitmap_lowend == null || bAllowUpdateDrawData)
					{
						float widthBackup = (float)m_pointStyleLow.m_dWidth;
						float heightBackup = (float)m_pointStyleLow.m_dHeight;
						float borderWidthBackup = (float)m_pointStyle.m_dBorderWidth;

						float aspectRatio = widthBackup / heightBackup;
						if (aspectRatio < 1.0f)
						{
							m_pointStyleLow.m_dWidth = 0.5f * pointAreaSize * aspectRatio;
							m_pointStyleLow.m_dHeight = 0.5f * pointAreaSize;
						}
						else
						{
							m_pointStyleLow.m_dWidth = 0.5f * pointAreaSize;
							m_pointStyleLow.m_dHeight = 0.5f * pointAreaSize / aspectRatio;
						}

						if (0.0f < borderWidthBackup)
						{
							m_pointStyle.m_dBorderWidth = 2;
						}

						int pointX = left;
						int pointY = top;

						// Flag shapes move by a quarter of the icon height rotated through the
						// style's angle; the low flag moves a further 4 pixels up.
						if (this.m_pointStyleLow.m_enumShape == Shape.Flag || this.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
						{
							float angle = (float)MathRoutines.DegreesAsRadians(this.m_pointStyleLow.m_dAngle);
							SharpDX.Vector2 offset = new SharpDX.Vector2(0.0f, height);
							SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
							offset.X = rotated.X / 4;
							offset.Y = rotated.Y / 4;

							pointX -= (int)offset.X;
							pointY += (int)offset.Y - 4;
						}

						if (this.m_pointStyleLow.m_enumShape == Shape.Bitmap
							&& m_pointStyleLow.m_iTextureResourceImage < 0)
						{
							m_pointStyleLow.m_iTextureResourceImage = rd.CreateTexture(m_pointStyleLow.m_bitmapImageRd, m_pointStyleLow.m_iBitmapAlphaLevel);
						}
						
						// The low point sits half a height below top; the high point below sits
						// half a height above it.
						rd.MakeShapeListDrawData(ref D2DBitmap_lowend, new RenderingDefinitions.PointFloat[] {
							new RenderingDefinitions.PointFloat(pointX + width / 2, pointY + height / 2) },
							ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_pointStyleLow),
							true,
							false,
							null,
							PointColoringTarget.Off
						);
						
						// Restore values
						m_pointStyleLow.m_dWidth = widthBackup;
						m_pointStyleLow.m_dHeight = heightBackup;
						m_pointStyle.m_dBorderWidth = borderWidthBackup;
					}

					rd.DrawWithDrawData(D2DBitmap_lowend);
				}

				if (m_bPointsVisibleHigh)
				{
					if (m_pointStyleHigh.m_enumShape == Shape.Bitmap)
					{
						if ((m_pointStyleHigh.m_iTextureResourceImage < 0) || rd.IsTextureDisposed(m_pointStyleHigh.m_iTextureResourceImage))
							m_pointStyleHigh.m_iTextureResourceImage = rd.CreateTexture(m_pointStyleHigh.m_bitmapImageRd, this.m_pointStyleHigh.m_iBitmapAlphaLevel);
					}

					if (D2DBitmap_highend == null || bAllowUpdateDrawData)
					{
						// Same steps for the high end, with the high style's own border width and
						// no extra 4 pixel shift for flags.
						float widthBackup = (float)m_pointStyleHigh.m_dWidth;
						float heightBackup = (float)m_pointStyleHigh.m_dHeight;
						float borderWidthBackup = (float)m_pointStyleHigh.m_dBorderWidth;

						float aspectRatio = widthBackup / heightBackup;
						if (aspectRatio < 1.0f)
						{
							m_pointStyleHigh.m_dWidth = 0.5f * pointAreaSize * aspectRatio;
							m_pointStyleHigh.m_dHeight = 0.5f * pointAreaSize;
						}
						else
						{
							m_pointStyleHigh.m_dWidth = 0.5f * pointAreaSize;
							m_pointStyleHigh.m_dHeight = 0.5f * pointAreaSize / aspectRatio;
						}

						if (0.0f < borderWidthBackup)
						{
							m_pointStyleHigh.m_dBorderWidth = 2;
						}

						int pointX = left;
						int pointY = top;

						if (this.m_pointStyleHigh.m_enumShape == Shape.Flag || this.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
						{
							float angle = (float)MathRoutines.DegreesAsRadians(this.m_pointStyleHigh.m_dAngle);
							SharpDX.Vector2 offset = new SharpDX.Vector2(0.0f, height);
							SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
							offset.X = rotated.X / 4;
							offset.Y = rotated.Y / 4;

							pointX -= (int)offset.X;
							pointY += (int)offset.Y;
						}
					
						if (this.m_pointStyleHigh.m_enumShape == Shape.Bitmap
							&& m_pointStyleHigh.m_iTextureResourceImage < 0)
						{
							m_pointStyleHigh.m_iTextureResourceImage = rd.CreateTexture(m_pointStyleHigh.m_bitmapImageRd, this.m_pointStyleHigh.m_iBitmapAlphaLevel);
						}

						rd.MakeShapeListDrawData(ref D2DBitmap_highend, new RenderingDefinitions.PointFloat[] {
							new RenderingDefinitions.PointFloat(pointX + width / 2, pointY - height / 2) },
							ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_pointStyleHigh),
							true, 
							false,
							null, 
							PointColoringTarget.Off
						);
						
						// Restore values
						m_pointStyleHigh.m_dWidth = widthBackup;
						m_pointStyleHigh.m_dHeight = heightBackup;
						m_pointStyleHigh.m_dBorderWidth = borderWidthBackup;
					}

					rd.DrawWithDrawData(D2DBitmap_highend);
				}

				rd.EnableAntiAlias(oldAntialias);
				rd.SetClipRect(clipRectOriginal);
			}
		}

		/// <summary>
		/// Legend icon for export through the exporter: the same layout and shapes as whdex, but
		/// the fill uses the plain fill colour without gradient, nothing is cached, and each item
		/// is handed to dyckj. The rectangle from dyckz is saved first and given back to dycla at
		/// the end.
		/// </summary>
		void ILegendBoxItem.whdey(int left, int top,
			int width, int height, gtawf exporter,
			LegendBoxBase ownerLegendBox)
		{
            var chartView = m_Parent as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
            if (chartView == null) return;

			int x1 = left;
			int x2 = x1 + width / 2;
			int x3 = x1 + width;

			int yTop = top - height / 2;
			int yUpper = yTop + height / 4;
			int yMid = yTop + height / 2;
			int yBottom = yTop + height;
			int yLower = yBottom - height / 4;

			RectangleRD legendRect = new RectangleRD(x1, yTop, width + 2, height + 2);

			if (LightningChart.IsSeriesLegendVisible(ownerLegendBox, ref legendRect, true))
			{
                RectangleRD oldLp = exporter.dyckz();
                exporter.dycla(new RectangleRD((int)legendRect.X, (int)legendRect.Y, (int)legendRect.Width, (int)legendRect.Height));

				RenderingDefinitions.PointFloat[] points = GenerateMarkerTriangle(left, top, width, height);

				// Only the fill's base colour is used here.
				exporter.dyckj(exporter.dyclm(points, m_fill.m_color, false), true);

				if (this.m_bLineVisibleLow && this is HighLowSeries)
				{
					// Style values are changed only while the item is built and are written back
					// before it is passed on.
					ElvaRo.RenderingDefinitions.LineJointMitering shapeBackup = m_lineStyleLow.natjn;
					m_lineStyleLow.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;

					float widthBackup = (float)m_lineStyleLow.m_dWidth;
					if (2 < widthBackup)
						m_lineStyleLow.m_dWidth = 2;

					ElvaRo.RenderingEngines.Gdi.DrawDataGdi item = exporter.dyckq(new RenderingDefinitions.PointFloat[]{
							new RenderingDefinitions.PointFloat(x1, yBottom),
							new RenderingDefinitions.PointFloat(x2, yLower),
							new RenderingDefinitions.PointFloat(x3, yLower) },
							false,
							m_lineStyleLow, false, null);
					m_lineStyleLow.natjn = shapeBackup;
					m_lineStyleLow.m_dWidth = widthBackup;

					exporter.dyckj(item, true);
				}

				if (this.m_bLineVisible)
				{
					ElvaRo.RenderingDefinitions.LineJointMitering shapeBackup = this.m_lineStyle.natjn;
					float widthBackup = (float)m_lineStyle.m_dWidth;
					if (widthBackup > 2)
						m_lineStyle.m_dWidth = 2;

					m_lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
					ElvaRo.RenderingEngines.Gdi.DrawDataGdi item = exporter.dyckq(new RenderingDefinitions.PointFloat[]{
							new RenderingDefinitions.PointFloat(x1, yUpper),
							new RenderingDefinitions.PointFloat(x2, yTop),
							new RenderingDefinitions.PointFloat(x3, yMid) },
							false,
							m_lineStyle, false, null);
					m_lineStyle.natjn = shapeBackup;
					m_lineStyle.m_dWidth = widthBackup;

					exporter.dyckj(item, true);
				}

				float pointAreaSize = width / 2f;

				// Point items are built with the shrunk sizes, and the saved sizes are written
				// back before the item is passed on.
				if (this.m_bPointsVisibleLow)
				{
					double widthBackup = m_pointStyleLow.m_dWidth;
					double heightBackup = m_pointStyleLow.m_dHeight;
					double borderWidthBackup = m_pointStyle.m_dBorderWidth;

					float aspectRatio = (float)(widthBackup / heightBackup);
					if (aspectRatio < 1.0)
					{
						m_pointStyleLow.m_dWidth = 0.5 * pointAreaSize * aspectRatio;
						m_pointStyleLow.m_dHeight = 0.5 * pointAreaSize;
					}
					else
					{
						m_pointStyleLow.m_dWidth = 0.5 * pointAreaSize;
						m_pointStyleLow.m_dHeight = 0.5 * pointAreaSize / aspectRatio;
					}

					if (0.0 < borderWidthBackup)
					{
						m_pointStyle.m_dBorderWidth = 2;
					}
					int pointX = left;
					int pointY = top;

					if (this.m_pointStyleLow.m_enumShape == Shape.Flag 
						|| this.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
					{
						float angle = (float)MathRoutines.DegreesAsRadians(this.m_pointStyleLow.m_dAngle);
						SharpDX.Vector2 offset = new SharpDX.Vector2(0.0f, height);
						SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
						offset.X = rotated.X / 4;
						offset.Y = rotated.Y / 4;

						pointX -= (int)offset.X;
						pointY += (int)offset.Y - 4;
					}

					ElvaRo.RenderingEngines.Gdi.DrawDataGdi item = exporter.dyclv(new RenderingDefinitions.PointFloat[] { new RenderingDefinitions.PointFloat(pointX + width / 2, pointY + height / 2) },
							this.m_pointStyleLow,
                            null);

					m_pointStyleLow.m_dWidth = widthBackup;
					m_pointStyleLow.m_dHeight = heightBackup;
					m_pointStyle.m_dBorderWidth = borderWidthBackup;

					exporter.dyckj(item, true);
				}

				if (this.m_bPointsVisibleHigh)
				{
					double widthBackup = m_pointStyleHigh.m_dWidth;
					double heightBackup = m_pointStyleHigh.m_dHeight;
					double borderWidthBackup = m_pointStyleHigh.m_dBorderWidth;

					float aspectRatio = (float)(widthBackup / heightBackup);
					if (aspectRatio < 1.0)
					{
						m_pointStyleHigh.m_dWidth = 0.5 * pointAreaSize * aspectRatio;
						m_pointStyleHigh.m_dHeight = 0.5 * pointAreaSize;
					}
					else
					{
						m_pointStyleHigh.m_dWidth = 0.5 * pointAreaSize;
						m_pointStyleHigh.m_dHeight = 0.5 * pointAreaSize / aspectRatio;
					}

					if (0.0 < borderWidthBackup)
					{
						m_pointStyleHigh.m_dBorderWidth = 2;
					}

					int pointX = left;
					int pointY = top;

					if (this.m_pointStyleHigh.m_enumShape == Shape.Flag 
						|| this.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
					{
						float angle = (float)MathRoutines.DegreesAsRadians(this.m_pointStyleHigh.m_dAngle);
						SharpDX.Vector2 offset = new SharpDX.Vector2(0.0f, height);
						SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
						offset.X = rotated.X / 4;
						offset.Y = rotated.Y / 4;

						pointX -= (int)offset.X;
						pointY += (int)offset.Y;
					}
					ElvaRo.RenderingEngines.Gdi.DrawDataGdi item = exporter.dyclv(new RenderingDefinitions.PointFloat[] { new RenderingDefinitions.PointFloat(pointX + width / 2, pointY - height / 2) },
					 this.m_pointStyleHigh,
					 null);

					m_pointStyleHigh.m_dWidth = widthBackup;
					m_pointStyleHigh.m_dHeight = heightBackup;
					m_pointStyleHigh.m_dBorderWidth = borderWidthBackup;

					exporter.dyckj(item, true);
				}
				exporter.dycla(oldLp);
			}
		}

		#endregion

		#region --- Script Events ---		

		/// <summary>
		/// Occurs when old data points have been dropped.
		/// </summary>
		[Description("Occurs when old data points have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped
		{
			// Lock-free add: combine with the delegate just read, swap the result in only if the
			// field still holds that delegate, and retry with the newer value otherwise, so
			// concurrent subscriptions are not lost.
			add
			{
				OldDataDroppedEventHandler current = m_oldDataDropped;
                OldDataDroppedEventHandler original;
				do
				{
					original = current;
					OldDataDroppedEventHandler combined = (OldDataDroppedEventHandler)Delegate.Combine(original, value);
					current = Interlocked.CompareExchange(ref m_oldDataDropped, combined, original);
				}
				while (current != original);
			}
			// The same retry loop for removal.
			remove
			{
				OldDataDroppedEventHandler current = m_oldDataDropped;
                OldDataDroppedEventHandler original;
				do
				{
					original = current;
					OldDataDroppedEventHandler removed = (OldDataDroppedEventHandler)Delegate.Remove(original, value);
					current = Interlocked.CompareExchange(ref m_oldDataDropped, removed, original);
				}
				while (current != original);
			}
		}
        #endregion 
		
        #region --- Serialized properties ---

		/// <summary>
		/// Anti-alias area draw.
		/// </summary>
		[Description("Anti-alias area draw.")]
		public bool Antialias
		{
			get { return m_bAntialias; }
			set
			{
				m_bAntialias = value;
				ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

		/// <summary>
		/// Stabilize scrolling mode by rounding shifting to nearest integer pixel position.
		/// </summary>
		[Description("Stabilize scrolling mode by rounding shifting to nearest integer pixel position.")]
		public bool ScrollingStabilizing
		{
			// A change event is raised only when the value really changes.
			get { return m_bScrollModeShiftPixelRounding; }
			set 
			{
                bool wasEnabled = m_bScrollModeShiftPixelRounding;
                m_bScrollModeShiftPixelRounding = value;
                if (wasEnabled != m_bScrollModeShiftPixelRounding)
				    ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

		/// <summary>
		/// Normal fill.
		/// </summary>
		[Description("Normal fill.")]
		public Fill Fill
		{
			// privSetFillEx disposes the old fill, and null makes a default one.
			get { return m_fill; }
			set
			{
				privSetFillEx(value);
				ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

		/// <summary>
		/// Exceed fill.
		/// </summary>
		[Description("Exceed fill.")]
		public System.Drawing.Color ExceedColor
		{
			// The getters return the System.Drawing copies; the setters update both copies through
			// the privSet methods.
			get { return m_colorExceedUI; }
			set
			{
				privSetExceedColor(value);
				ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

		/// <summary>
		/// Deceed fill.
		/// </summary>
		[Description("Deceed fill.")]
		public System.Drawing.Color DeceedColor
		{
			get { return m_colorDeceedUI; }
			set
			{
				privSetDeceedColor(value);
				ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

        /// <summary>
        /// Simple highlight color when user interactive device is over.
        /// </summary>
        [DescriptionAttribute("Simple highlight color when user interactive device is over.")]
        public System.Drawing.Color SimpleHighlightColor
        {
            get { return m_colorSimpleHighlightUI; }
            set
            {
                privSetSimpleHighlightColor(value);
                // Highlight colour changes raise the graphics-level change rather than a data
                // change.
                ExecPropertyChanged(this, this, PropLevels.ChartGraphicsUi, "");
            }
        }

		/// <summary>
		/// Use limits.
		/// </summary>
		[Description("Use limits.")]
		public bool UseLimits
		{
			get { return m_bUseLimits; }
			set
			{
				m_bUseLimits = value;
				ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

		/// <summary>
		/// Exceed limit.
		/// </summary>
		[Description("Exceed limit.")]
		public double ExceedLimit
		{
			get { return m_dExceedLimit; }
			set
			{
				m_dExceedLimit = value;
				ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

		/// <summary>
		/// Deceed limit (value "of below").
		/// </summary>
		[Description("Deceed limit (value \"of below\").")]
		public double DeceedLimit
		{
			get { return m_dDeceedLimit; }
			set
			{
				m_dDeceedLimit = value;
				ExecPropertyChanged(this, this, PropLevels.ChartElementData, "");
			}
		}

        /// <summary>
        /// Tells how often the draw data is cleared when using X-axis scroll mode.
        /// </summary>
        [Description("Tells how often the draw data is cleared when using X-axis scroll mode.")]
        public int ScrollModePointsKeepLevel
        {
            // No change event is raised; values below 1 become 1.
            get { return m_iScrollModePointsKeepLevel; }
            set
            {
                if (value > 100) value = 10;
                if (value < 1) value = 1;
                m_iScrollModePointsKeepLevel = value;
            }
        }

        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        public bool CursorTrackEnabled
		{
            // Raises a change with level None.
            get { return m_bEnableCursorTracking; }
            set
            {
                m_bEnableCursorTracking = value;
                ExecPropertyChanged(this, this, PropLevels.None, "");
            }
        }

        /// <summary>
        /// Goes through privSetIndividualPointColoring so a real change is recorded in
        /// mbPalettedMultiColoring.
        /// </summary>
        public PointColoringTarget IndividualPointColoring
        {
            get { return m_enumIndividualPointColoring; }
            set
            {
                privSetIndividualPointColoring(value);
                this.ExecPropertyChanged(this, this, PropLevels.None, null);
            }
        }

        [Description("Draws a connecting area over ExcludeRange gap, if this flag is set.")]
        public bool ContinuousOverScaleBreak
        {
            // Only a real change raises the change event.
            get { return m_bContinuousOverScaleBreak; }
            set {
                if (m_bContinuousOverScaleBreak != value)
                {
                    m_bContinuousOverScaleBreak = value;
                    ExecPropertyChanged(this, this, PropLevels.None, null); 
                }
            }
        }

        #endregion

        #region --- Public methods ---

        /// <summary>
        /// Empties the series buffer.
        /// </summary>
        public override void Clear()
		{
			// Empties the series: the base is cleared first, then under the points lock the buffer
			// becomes an empty array and the statistics are marked invalid. Both pages are flagged
			// as changed, the seek hints and GetDrawGraphArray's resume index are reset, and every
			// path list is emptied before the change event.
			base.Clear();

			lock (m_lockPointsChanged)
			{
				m_points = new HighLowSeriesPoint[0];
				m_iPointCount = 0;
				m_stat.PointCount = m_iPointCount;
				m_stat.StatDataValid = false;
			}
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			
            m_iScrollSegmentIndex = 0;
            m_iScrollSegmentIndexSecondary = 0;
            m_iDrawStartIndex = 0;
            m_iDrawStartIndexSecondary = 0;
            nauii = -1;
            
            m_fillSegments.Clear();
			m_fillSegmentsClipped.Clear();
			m_fillReverseSegments.Clear();
			m_fillReverseSegmentsClipped.Clear();
			m_lowLineSegments.Clear();
			m_lowLineSegmentsClipped.Clear();
			m_highLineSegments.Clear();
			m_highLineSegmentsClipped.Clear();
			m_lowPointSegments.Clear();
			m_lowPointSegmentsClipped.Clear();
			m_highPointSegments.Clear();
			m_highPointSegmentsClipped.Clear();

            this.ExecPropertyChanged(this, this, PropLevels.None, "");
		}
        #endregion 

        #region --- Nested types ---

        /// <summary>
        /// Pairs an entry array with a reversed flag, which the constructor sets to false unless
        /// told otherwise.
        /// </summary>
        internal struct CoordinateEntryBlock
        {
            public CoordinateEntry[] Entries;
            public bool IsReversed;

            public CoordinateEntryBlock(CoordinateEntry[] entries, bool isReversed = false)
            {
                Entries = entries;
                IsReversed = isReversed;
            }
        }

        /// <summary>
        /// Delegate for event OldDataDroppedHandler.
        /// </summary>
        [Description("Delegate for event OldDataDroppedHandler.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedHighLowSeriesBaseEventArgs e);

        /// <summary>
        /// Low is 0, so a newly created series starts on the low side.
        /// </summary>
        private enum NearestSide : int
        {
            Low = 0,
            High = 1,
        }

        #endregion
    }
}
