/*
 * Converts X-axis values to horizontal pixels and back for an XY chart, lays out the axis's
 * measured areas, and sizes the band that the axis, its ticks, labels and titles take.
 * CalculateAreas rebuilds m_measureInfo: one area over the plot, a second page one range further
 * while sweeping, or areas split by merged scale breaks, with pixels per value in wpasf. The
 * conversions, GetClientSize and the pan steps read that state, so their break-aware answers
 * follow the last layout. ScrollPosition moves the range according to the scroll mode and calls
 * DropOldData, and Fit sets the range from the series' X extents.
 */
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.Threading.Tasks;
using Shape_TextBufferProxy = ElvaRo.RenderingEngine.DrawData;
using SizeCalculationDelegate = ElvaRo.WinForms.Charting.LightningChart.dgjsu;
using TextBoxLook = ElvaRo.RenderingDefinitions.SharedFont;

namespace ElvaRo.WinForms.Charting.Axes
{
    /// <summary>
    /// X axis class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("X axis class.")]
    public class AxisX : AxisXYBase
    {
        /// <summary>
        /// Axis value per pixel, from the view's length conversion; the touch pan and the scale break
        /// gap steps set it and read it.
        /// </summary>
        [NonSerialized]
        internal double nvkuv;

        #region >--- Real time scrolling 1 ---

        /// <summary>
        /// Single draw-data objects that FreeDrawData disposes through SafeDispose and then sets to
        /// null, so no disposed object stays referenced. Like the other NonSerialized fields here,
        /// they hold default values after deserialization.
        /// </summary>
        [NonSerialized]
        internal Shape_TextBufferProxy m_textBuffer1;
        [NonSerialized]
        internal Shape_TextBufferProxy m_textBuffer2;

        #endregion

        #region >--- Real time scrolling 2 ---

        /// <summary>
        /// Two more single draw-data objects, released the same way as m_textBuffer1 and
        /// m_textBuffer2. FreeDrawData handles all four before nulling them.
        /// </summary>
        [NonSerialized]
        internal Shape_TextBufferProxy m_textBuffer3;
        [NonSerialized]
        internal Shape_TextBufferProxy m_textBuffer4;
        [NonSerialized]
        internal global::BarGroup m_barLayout1;
        [NonSerialized]
        internal global::BarGroup m_barLayout2;

        #endregion

        #region >--- Real time scrolling 3 ---

        /// <summary>
        /// Pixel rectangles of the main page and the sweeping second page. GetAreaIndexOfCoord,
        /// GetAreaIndexOfCoordF and CoordToValue test the main one first, and the split one counts
        /// only when it is not empty. OnDeserialized resets both to empty rectangles.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_mainAreaRect;
        [NonSerialized]
        internal RectangleRD m_splitAreaRect;
        /// <summary>
        /// The Scrolling branch of ScrollPosition sets it true whenever it moves the range and
        /// leaves it alone while the position stays inside the gap. The None, Stepping, Sweeping
        /// and Triggering branches set it false.
        /// </summary>
        [NonSerialized]
        internal bool m_bScrolled;

        /// <summary>
        /// CalculateAreas points it at page 0's format group vumtb at the end of its plain layout.
        /// The broken-scale layout leaves it unchanged.
        /// </summary>
        [NonSerialized]
        internal TextMeasureInfo.MeasGroupFormatInfo m_activeFormatInfo;
        /// <summary>
        /// The page-0 area of the last plain layout. CalculateAreas sets it only on that path, and
        /// it is null before the first such layout.
        /// </summary>
        [NonSerialized]
        internal Lcal m_mainArea;
        // The nib-drag cursor Construct sets (AxisRoundBase holds its own; read by nothing here).
        [NonSerialized]
        internal System.Windows.Forms.Cursor m_cursorNibScaleDrag;
        /// <summary>
        /// Axis-value offsets that svngh records when a pan first enters the break at the range's
        /// begin or end. Later steps add the movement made inside the break to them.
        /// </summary>
        [NonSerialized]
        internal double m_panOffsetBegin;
        [NonSerialized]
        internal double m_panOffsetEnd;
        /// <summary>
        /// Heights that GetClientSize stores for the title and the units. Each is 0 when its object
        /// is null or hidden.
        /// </summary>
        [NonSerialized]
        internal float m_titleSize;
        [NonSerialized]
        internal float m_unitsSize;
        [NonSerialized]
        internal float m_extraOffset;
        /// <summary>
        /// The working break list: merged copies from GetExtraScaleBreaks that the break-aware
        /// conversions, IsBrokenScale and the layout read. The areas' oqois values are positions in
        /// this list. Dispose releases it, and the ScaleBreaks setter replaces it.
        /// </summary>
        [NonSerialized]
        internal List<ScaleBreak> m_listScaleBreaks;
        /// <summary>
        /// Another name for m_listScaleBreaks. Assigning through it skips the checks and the
        /// merging that the ScaleBreaks setter performs.
        /// </summary>
        internal List<ScaleBreak> navcc { get { return m_listScaleBreaks; } set { m_listScaleBreaks = value; } }
        [NonSerialized]
        internal int m_layerIndex;
        // The chart sets the area being drawn under the name navbn and reads the measure info as navbq.
        internal int navbn { get { return m_layerIndex; } set { m_layerIndex = value; } }
        /// <summary>
        /// Returns the field itself, so readers see whatever the last CalculateAreas stored in it.
        /// </summary>
        internal TextMeasureInfo navbq { get { return m_measureInfo; } }
        // LightningChart.XAxisDrawing derives a missing label format from nauyq with CalculateAutolabelsFormat: the main layer's division spacing (vumtb.wpase,
        // which GetDivLabelValues sets and hands to CalculateTicksFromMinStep, the same call it makes; = PageSettings0.MinStep).
        internal double nauyq { get { return m_measureInfo.vumtb.wpase; } }
        // The area being drawn (navbn of the measured areas; the main area when navbn is out of
        // range), which the series read as m_currentSegmentRect and m_currentSegment.
        internal Lcal m_currentSegmentRect
        {
            // m_mainArea is assigned only by the plain layout of CalculateAreas. Before the first
            // such layout, or right after deserialization, this getter can therefore return null.
            get { return (0 <= navbn && m_measureInfo != null && navbn < m_measureInfo.vumsz.Count) ? m_measureInfo.vumsz[navbn] : m_mainArea; }
        }
        /// <summary>
        /// Two more names for the same lookup. Each read calls the getter above again, so all three
        /// follow navbn as it changes.
        /// </summary>
        internal Lcal m_currentSegment { get { return m_currentSegmentRect; } }
        internal Lcal m_activeSegment { get { return m_currentSegmentRect; } }
        // Set and read by the chart under these names: m_rectClipSweepPage0, m_rectClipSweepPage1
        // (the clip rectangles of the two sweeping pages) and m_activeAxisRange (the area of the
        // axis in use).
        [NonSerialized]
        internal RectangleRD navbl;
        [NonSerialized]
        internal RectangleRD navbm;
        [NonSerialized]
        internal Lcal navbu;
        /// <summary>The line series key their hit-test groups by the area in use under this name.</summary>
        internal Lcal m_scaleStateKey { get { return navbu; } }
        #endregion
        #region >--- Serializable variables ---

        /// <summary>
        /// Construct creates it through CreateTriggering, and the Triggering setter replaces it. In
        /// Triggering scroll mode ScrollPosition calls its SeekToTrigger, and Dispose and
        /// FreeDrawData release it.
        /// </summary>
        internal Triggering m_triggering;

        /// <summary>
        /// Selects the branch that ScrollPosition, DropOldPointsOfSeries and CalculateAreas take.
        /// The ScrollMode setter refuses any mode but None on a logarithmic scale or while an
        /// enabled scale break exists. The ScaleBreaks setter refuses breaks while the mode is not
        /// None.
        /// </summary>
        internal XAxisScrollMode m_enumScrollMode;

        /// <summary>
        /// ScrollPosition stores it before moving the range. CalculateAreas compares it with the
        /// sweeping gap to decide on a second page, and ScrollingGap compares it with a widened
        /// gap.
        /// </summary>
        internal double m_dScrollPos = 0.0;

        /// <summary>
        /// ScrollingGap keeps it within 0 to 90. In Scrolling mode this share of the range stays
        /// ahead of the scroll position: 10 percent of range 0..100 keeps 10 units free.
        /// </summary>
        internal double m_dScrollingGapPercents = 0.0;
        #endregion

        #region >--- Serializable variables (NEW!) ---

        /// <summary>
        /// How far Stepping mode moves the range when the position passes an end. It defaults to 1,
        /// and the setter stores any value without a check.
        /// </summary>
        internal double m_dSteppingInterval = 1.0;

        /// <summary>
        /// SweepingGap keeps it within 0 to 50. At 5 percent of range 0..100, CalculateAreas adds
        /// the second page once the scroll position passes 95.
        /// </summary>
        internal double m_dSweepingGapPercents = 5.0;

        /// <summary>
        /// Stored as given, with no range check, and defaults to 100.
        /// </summary>
        internal double m_dPositionInPercents = 100.0;

        internal AlignmentVertical m_enumAlignment = AlignmentVertical.Bottom;

        internal Alignment m_enumLabelsPos = Alignment.Far;

        /// <summary>
        /// Defaults to -1. The GridSegmentIndex setter and SetGridSegmentIndex store any value
        /// below -1 as -1.
        /// </summary>
        internal int m_iGridSegmentIndex = -1;

        internal XAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide = XAxisExplicitAutoPlacementSide.Bottom;

        /// <summary>
        /// The breaks exactly as assigned, unsorted and unmerged. GetExtraScaleBreaks copies the
        /// usable ones into m_listScaleBreaks and, when asked, writes the working-list positions
        /// back into their m_iIndex.
        /// </summary>
        internal List<ScaleBreak> m_listScaleBreaksFromUser = new List<ScaleBreak>();
        #endregion

        /// <summary>
        /// Created by CreateTitle and replaced by the Title setter. GetClientSize stores the
        /// measured height plus a font-size allowance in the title's m_fCachedSize and reuses it
        /// while that value is not negative.
        /// </summary>
        internal AxisXTitle m_title;

        /// <summary>
        /// Built by CreateUnits as a hidden second title. GetClientSize measures it only once it is
        /// made visible.
        /// </summary>
        internal AxisXTitle m_units;

        #region >--- Real time scrolling ---
        // NOTE: These are not serialized

        [NonSerialized]
        internal List<Shape_TextBufferProxy> m_listTextBuffers1 = new List<Shape_TextBufferProxy>();
        [NonSerialized]
        internal List<Shape_TextBufferProxy> m_listTextBuffers2 = new List<Shape_TextBufferProxy>();
        [NonSerialized]
        internal List<Shape_TextBufferProxy> m_listTextBuffers3 = new List<Shape_TextBufferProxy>();
        [NonSerialized]
        internal List<Shape_TextBufferProxy> m_listTextBuffers4 = new List<Shape_TextBufferProxy>();
        /// <summary>
        /// Both stay at -1 until CalculateAreas finds a positive range and sets m_mainLayerIndex to
        /// 0. OnDeserialized puts both back to -1.
        /// </summary>
        [NonSerialized]
        internal int m_mainLayerIndex = -1;
        [NonSerialized]
        internal int m_splitLayerIndex = -1;
        // The chart reads the four tick draw-data lists (m_ddMinorTicksList0, m_ddMajorTicksList0, m_ddMinorTicksList1,
        // m_ddMajorTicksList1) under these names, in declaration order; then the page-1 visible range index
        // (m_iVisibleRangeIndex1; navbn = m_layerIndex is page 0), the grid fill start value (m_dGridFillStartValue) and the grid
        // colour (m_colorGrid).
        internal List<Shape_TextBufferProxy> navbb { get { return m_listTextBuffers1; } }
        internal List<Shape_TextBufferProxy> navbc { get { return m_listTextBuffers2; } }
        internal List<Shape_TextBufferProxy> navbd { get { return m_listTextBuffers3; } }
        internal List<Shape_TextBufferProxy> navbe { get { return m_listTextBuffers4; } }
        [NonSerialized]
        internal int navbo;
        // The forced-fit minimum label height LanneRen.AxisPlacement reads (set by no surface, so it stays 0) and the user scale-break
        // count at the last test that ViewXY.ParentAndMargins keeps (m_iLastScaleBreakCount).
        [NonSerialized]
        internal float navce;
        internal int m_iScaleBreaksCount;
        // navcf: the occupied tick-label rectangles of the overlap test (LightningChart.XAxisDrawing adds/reads them, LanneRen.MainRender clears them per frame).
        [NonSerialized] internal List<RectangleRD> navcf = new List<RectangleRD>();
        [NonSerialized]
        internal double navcs;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD navcu;

        /// <summary>
        /// Results of the last CalculateAreas. vumsz lists the page-0 areas in value order, and
        /// vumta lists the sweeping second page. vumtb and vumtc hold each page's number format
        /// (wpasc), time format (wpasd), division spacing (wpase) and pixels per value (wpasf). The
        /// break-aware conversions read it directly.
        /// </summary>
        [NonSerialized]
        internal TextMeasureInfo m_measureInfo = new TextMeasureInfo();
        /// <summary>
        /// One rectangle per laid-out area, cleared at the start of each CalculateAreas. In sweep
        /// mode the main rectangle is added a second time for the second page, which shares it.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_listAreaRects = new List<RectangleRD>();

        #endregion

        #region >--- Dynamicity ---

        [NonSerialized]
        internal TextMeasureInfo m_measureInfoDynamic = new TextMeasureInfo();
        #endregion

        #region >--- GetClientSize ---

        /// <summary>
        /// Per-label widths from the last measurement. GetClientSize adds one per tick value, with
        /// the end-point labels inserted first and appended last when shown. A recalculate pass,
        /// CalculateAreas and xqroh clear it.
        /// </summary>
        [NonSerialized]
        internal List<float> m_listLabelWidths = new List<float>();
        /// <summary>
        /// The cached result of GetClientSize, where any negative value means not measured.
        /// FreeDrawData, CalculateAreas and OnDeserialized set it to -1.
        /// </summary>
        [NonSerialized]
        internal float m_clientSize = -1f;
        #endregion

        /// <summary>
        /// Construct must run before CommonInit, because CommonInit picks the tick format by
        /// m_valueType, which Construct sets to Number. Fit also creates a short-lived instance
        /// with a null owner, only for a length conversion, and disposes it at once.
        /// </summary>
        public AxisX(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY owner) : base(owner)
        {
            Construct();
            CommonInit();
        }

        /// <summary>
        /// X axis class.
        /// </summary>
        public AxisX()
        {
            Construct();
            CommonInit();
        }

        /// <summary>
        /// Seeds the tick text format from the time label format on time and date axes, and from
        /// the number format on other axes. It then copies the label formats into both page format
        /// groups. A null or empty label format is replaced by a fixed format string on both pages.
        /// </summary>
        private void CommonInit()
        {
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            {
                m_strTickTextFormat = m_strLabelsTimeFormat;
            }
            else
            {
                m_strTickTextFormat = m_strLabelsNumberFormat;
            }
            m_strTimeFormat = m_strLabelsTimeFormat;
            if (!string.IsNullOrEmpty(m_strLabelsNumberFormat))
            {
                m_measureInfo.vumtb.wpasc = m_strLabelsNumberFormat;
                m_measureInfo.vumtc.wpasc = m_strLabelsNumberFormat;
            }
            else
            {
                m_measureInfo.vumtb.wpasc = gtbbp.ljpln(50942);
                m_measureInfo.vumtc.wpasc = gtbbp.ljpln(50942);
            }
            if (!string.IsNullOrEmpty(m_strLabelsTimeFormat))
            {
                m_measureInfo.vumtb.wpasd = m_strLabelsTimeFormat;
                m_measureInfo.vumtc.wpasd = m_strLabelsTimeFormat;
            }
            else
            {
                m_measureInfo.vumtb.wpasd = gtbbp.ljpln(50930);
                m_measureInfo.vumtc.wpasd = gtbbp.ljpln(50930);
            }
        }


        /// <exclude/>
        protected override void Dispose(bool disposing)
        {
            // The child objects are disposed only when disposing is true, while their references
            // are cleared in either case.
            if (disposing)
            {
                // FreeDrawData runs first because it still calls into m_title, m_triggering and
                // m_units, which are disposed just after.
                FreeDrawData();
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_triggering != null)
                {
                    m_triggering.Dispose();
                }
                if (m_units != null)
                {
                    m_units.Dispose();
                }
                if (m_listScaleBreaks != null)
                {
                    // Disposes the working break copies and empties the list.
                    ExtensionsClass.DisposeAllAndClear(m_listScaleBreaks);
                }
            }
            m_title = null;
            m_triggering = null;
            m_units = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes any existing title first, so calling this again replaces the title without
        /// leaving the old one undisposed.
        /// </summary>
        protected virtual void CreateTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new AxisXTitle(this);
        }

        /// <summary>
        /// Builds the units label as a second AxisXTitle with its own text, no rotation, no shadow,
        /// bottom and right alignment, and 25 as its distance from the axis. It starts hidden, so
        /// GetClientSize adds nothing for it until it is shown.
        /// </summary>
        protected virtual void CreateUnits()
        {
            m_units = new AxisXTitle(this, global::gtaxp.mytnh);
            m_units.m_strTitleText = gtbbp.ljpln(50923);
            m_units.m_dAngle = 0.0;
            m_units.m_bVisible = false;
            ChartTools.AssignColorUI(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_color);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
            m_units.m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Right;            
            m_units.m_iDistanceFromAxis = 25;            
        }

        /// <summary>
        /// The nib is 8 wide and 3 high. GetClientSize starts the band from the larger of the axis
        /// thickness and this height, so a 2-pixel axis line counts as 3.
        /// </summary>
        protected override void CreateScaleNib()
        {
            base.CreateScaleNib();
            m_scaleNib.m_size.m_dHeight = 3;
            m_scaleNib.m_size.m_dWidth = 8;
        }

        /// <summary>
        /// Makes a new Triggering owned by this axis. Construct calls it, and SetTriggering uses it
        /// when null is assigned, so m_triggering is not left null.
        /// </summary>
        private void CreateTriggering()
        {
            m_triggering = new Triggering(this);
        }

        /// <summary>
        /// Far alignment makes GetClientSize count the full tick length. Center counts half, and
        /// any other alignment counts nothing.
        /// </summary>
        protected override void CreateMajorTickStyle()
        {
            base.CreateMajorTickStyle();
            m_majorTickStyle.m_enumAlignment = Alignment.Far;
        }

        /// <summary>
        /// Same rule as the major ticks: Far alignment puts the whole minor tick length into the
        /// band depth.
        /// </summary>
        protected override void CreateMinorTickStyle()
        {
            base.CreateMinorTickStyle();
            m_minorTickStyle.m_enumAlignment = Alignment.Far;
        }        

        /// <summary>
        /// After deserialization the non-serialized fields hold default values. This recreates the
        /// lists and measure infos and puts back the -1 markers that mean no layout and no cached
        /// size. CalculateAreas and GetClientSize rely on those lists existing.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_listTextBuffers1 = new List<Shape_TextBufferProxy>();
            m_listTextBuffers2 = new List<Shape_TextBufferProxy>();
            m_listTextBuffers3 = new List<Shape_TextBufferProxy>();
            m_listTextBuffers4 = new List<Shape_TextBufferProxy>();
            m_listLabelWidths = new List<float>();
            m_measureInfo = new TextMeasureInfo();
            m_listAreaRects = new List<RectangleRD>();
            m_mainAreaRect = new RectangleRD();
            m_splitAreaRect = new RectangleRD();
            m_mainLayerIndex = -1;
            m_splitLayerIndex = -1;
            m_clientSize = -1f;
            m_measureInfoDynamic = new TextMeasureInfo();

        }

        /// <summary>
        /// Disposes the previous object only when a different one is assigned, so setting the same
        /// instance again keeps it usable. The new object is re-parented to this axis, and null is
        /// replaced by a fresh default Triggering.
        /// </summary>
        private void SetTriggering(Triggering triggering)
        {
            if (m_triggering != null && m_triggering != triggering)
            {
                m_triggering.Dispose();
            }
            m_triggering = triggering;
            if (m_triggering != null) m_triggering.ChangeParentChartNode(this);
            else CreateTriggering();
        }

        /// <summary>
        /// Same replacement rule, but null is kept. With no title, GetClientSize counts a title
        /// height of 0.
        /// </summary>
        private void SetTitle(AxisXTitle title)
        {
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            if (m_title != null) m_title.ChangeParentChartNode(this);
        }

        /// <summary>
        /// Same rule as SetTitle, here for the units label. A null units label adds no height.
        /// </summary>
        private void SetUnits(AxisXTitle units)
        {
            if (m_units != null && m_units != units)
            {
                m_units.Dispose();
            }
            m_units = units;
            if (m_units != null) m_units.ChangeParentChartNode(this);
        }

        /// <summary>
        /// Clamps at -1: -5 is stored as -1, while -1, 0 and any larger index are kept.
        /// </summary>
        private void SetGridSegmentIndex(int segmentIndex)
        {
            if (segmentIndex < -1)
            {
                m_iGridSegmentIndex = -1;
            }
            else
            {
                m_iGridSegmentIndex = segmentIndex;
            }
        }

        /// <summary>
        /// Picks page 0's format group for groupIndex 0 and page 1's for any other value, then
        /// stores the division spacing in its wpase. It returns the tick values from
        /// CalculateTicksFromMinStep, which also hands back the label format through label. With
        /// automatic spacing, GetDivSpacingInAxisValue derives the step from the label size;
        /// otherwise CalculateTickSpace supplies it.
        /// </summary>
        internal double[] GetDivLabelValues(int lengthPx, int groupIndex, out string label, double valueMin, double valueMax)
        {
            TextMeasureInfo.MeasGroupFormatInfo measGroupFormatInfo = null;
            if (groupIndex == 0)
            {
                measGroupFormatInfo = m_measureInfo.vumtb;
            }
            else
            {
                measGroupFormatInfo = m_measureInfo.vumtc;
            }
            int divCount = 1;
            if (m_bAutoDivSpacing)
            {
                measGroupFormatInfo.wpase = GetDivSpacingInAxisValue(lengthPx, out divCount, valueMin, valueMax);
            }
            else
            {
                measGroupFormatInfo.wpase = CalculateTickSpace(valueMin, valueMax, lengthPx, out divCount);
            }
            return CalculateTicksFromMinStep(measGroupFormatInfo.wpase, valueMin, valueMax, out label);
        }

        /// <summary>
        /// Fits as many labels as the length allows, each taking the label dimension plus
        /// m_dAutoDivSpacePercent of it, and splits the range evenly among them. Example: 600
        /// pixels, a label dimension of 20 and 50 percent give 600 / 30 = 20 divisions, so range
        /// 0..100 gets a spacing of 5.
        /// </summary>
        internal double GetDivSpacingInAxisValue(int lengthPx, out int divCount, double valueMin, double valueMax)
        {
            int count = (int)(lengthPx / (m_iLabelsDimensionsOnAxis * (100.0 + m_dAutoDivSpacePercent) / 100.0));
            double spacing;
            // With one label or fewer, the whole range is one division.
            if (count <= 1)
            {
                spacing = valueMax - valueMin;
            }
            else
            {
                spacing = (valueMax - valueMin) / count;
            }
            // Taking the absolute value means a range given high to low still yields a positive
            // step. The floor of m_cdDIT keeps a zero range from producing a zero step.
            spacing = Math.Max(Math.Abs(spacing), m_cdDIT);
            divCount = count;
            // One more division is counted when the maximum falls on a step: 100 % 5 is 0, so 20
            // divisions become 21.
            if (valueMax % spacing < m_cdDIT)
            {
                divCount = divCount + 1;
            }
            return spacing;
        }

        /// <summary>
        /// Releases all draw data built for this axis and for its title, units and triggering
        /// grids. It then resets m_clientSize to -1, so the next GetClientSize measures again.
        /// </summary>
        internal override void FreeDrawData()
        {
            base.FreeDrawData();
            Shape_TextBufferProxy.Dispose(m_listTextBuffers2);
            Shape_TextBufferProxy.Dispose(m_listTextBuffers4);
            ChartExtensions.SafeDispose(m_textBuffer2);
            ChartExtensions.SafeDispose(m_textBuffer4);
            ChartExtensions.SafeDispose(m_textBuffer1);
            ChartExtensions.SafeDispose(m_textBuffer3);
            Shape_TextBufferProxy.Dispose(m_listTextBuffers1);
            Shape_TextBufferProxy.Dispose(m_listTextBuffers3);
            if (m_title != null)
            {
                m_title.FreeDrawData();
            }
            if (m_triggering != null)
            {
                m_triggering.DisposeFilledGrids();
            }
            if (m_units != null)
            {
                m_units.FreeDrawData();
            }
            // Cleared after disposal so that no disposed object stays referenced.
            m_textBuffer2 = null;
            m_textBuffer4 = null;
            m_textBuffer1 = null;
            m_textBuffer3 = null;
            m_clientSize = -1f;
        }

        /// <summary>
        /// Measures a sample label for the axis maximum and returns its extent along the axis at
        /// the label angle, rounded up. GetDivLabelValuesByDivSpacing stores the result in
        /// m_iLabelsDimensionsOnAxis, the size that GetDivSpacingInAxisValue divides the length by.
        /// Without a chart or renderer it returns 20.
        /// </summary>
        internal int CalculateLabelFontHeightPlusMargins(bool useDip)
        {
            string text;
            // Time and date axes turn the maximum into a DateTime counting that many seconds from
            // DateTime's start and use a format chosen for the visible span. Number axes use a
            // fixed number format, and other types go through FormatAxisValue.
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            {
                string format = AxisBase.GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);
                if (m_dMaximum >= 0.0)
                {
                    DateTime dateTime = DateTime.MaxValue;
                    // Any conversion failure is swallowed and leaves DateTime.MaxValue, so a
                    // sample is still measured.
                    try
                    {
                        if (m_dMaximum <= DateTime.MaxValue.Second)
                        {
                            TimeSpan timeSpan = TimeSpan.FromSeconds(m_dMaximum);
                            dateTime = new DateTime(timeSpan.Ticks);
                        }
                    }
                    catch
                    {
                    }
                    text = dateTime.ToString(format);
                }
                else
                {
                    DateTime dateTime = DateTime.MaxValue;
                    try
                    {
                        if (-m_dMaximum <= DateTime.MaxValue.Second)
                        {
                            dateTime = new DateTime(TimeSpan.FromSeconds(-m_dMaximum).Ticks);
                        }
                    }
                    catch
                    {
                    }
                    // A negative maximum is formatted from its absolute value, with a fixed prefix
                    // in front.
                    text = gtbbp.ljpln(50885) + dateTime.ToString(format);
                }
            }
            else if (m_valueType == AxisValueType.Number)
            {
                text = m_dMaximum.ToString(gtbbp.ljpln(50956));
            }
            else
            {
                text = FormatAxisValue(m_dMaximum, "", gtbbp.ljpln(50945), true);
            }
            if (m_Chart == null)
            {
                return 20;
            }
            if (m_Chart.m_rd == null)
            {
                return 20;
            }
            SharpDX.Vector2 direction = new SharpDX.Vector2(1f, 0f);
            RectangleRD bounds = RectangleRD.Empty;
            if (useDip)
            {
                bounds = m_Chart.lmtgt.Invoke(text, m_labelsFont);
            }
            else
            {
                bounds = m_Chart.lmtgt.Invoke(text, m_labelsFont);
            }
            // Projects the measured box on the horizontal direction at the label angle. At angle 0
            // the result is the box width rounded up, so 40.2 gives 41.
            return (int)Math.Ceiling((double)Tools3D.MaxProjectedExtent(bounds, m_dLabelsAngle, direction));
        }

        // MeasureMaxWidthLabelSizeInPixel (LanneRen.AxisPlacement calls it): the page-0 time/number formats are m_measureInfo.vumtb.wpasd/wpasc,
        // m_Chart.lmtgt is the label measurer, Tools3D.MaxProjectedExtent projects the rectangle on the vector.
        /// <summary>
        /// Returns the pixel size of one formatted label after rotation, rounded up. If no chart or
        /// renderer is attached yet, it returns a placeholder of 20 by 20, and it returns 0 by 0
        /// for an empty label.
        /// </summary>
        internal (int, int) MeasureMaxWidthLabelSizeInPixel(double value)
        {
            // Time, date and number axes use FormatAxisValue with page 0's formats. Other value
            // types go through FormatValueToMapCoordinate.
            string formatLabel;
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime || m_valueType == AxisValueType.Number)
            {
                formatLabel = FormatAxisValue(value, m_measureInfo.vumtb.wpasd, m_measureInfo.vumtb.wpasc, true);
            }
            else
            {
                formatLabel = AxisBase.FormatValueToMapCoordinate(value, m_measureInfo.vumtb.wpasc, AxisDimension.X, m_cdDIT, m_valueType);
            }

            if (m_Chart == null)
            {
                return (20, 20);
            }
            if (m_Chart.m_rd == null)
            {
                return (20, 20);
            }

            if (!String.IsNullOrEmpty(formatLabel))
            {
                RectangleRD rr = m_Chart.lmtgt.Invoke(formatLabel, m_labelsFont);
                // Width and height are the rotated box's extents along x and y, each rounded up: a
                // 30.2 by 11.6 box at angle 0 gives (31, 12).
                float w = Tools3D.MaxProjectedExtent(rr, m_dLabelsAngle, new SharpDX.Vector2(1f, 0f));
                float h = Tools3D.MaxProjectedExtent(rr, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
                return ((int)Math.Ceiling((double)w), (int)Math.Ceiling((double)h));
            }
            return (0, 0);
        }

        /// <summary>
        /// Returns 0 for the main page and 1 for the sweeping second page. It returns -1 when there
        /// is no chart, when the coordinate lies left of the left margin or right of lmtct minus
        /// the right margin, or when it is in neither rectangle. The main page is tested first, so
        /// a pixel on a shared edge gives 0.
        /// </summary>
        internal int GetAreaIndexOfCoord(int coord)
        {
            if (m_Chart == null || m_Chart.m_viewXY == null)
            {
                return -1;
            }
            if (coord < m_Chart.m_viewXY.m_iMarginLeft || coord > m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight)
            {
                return -1;
            }
            if (coord >= m_mainAreaRect.X && coord <= m_mainAreaRect.Right)
            {
                return 0;
            }
            // An empty split rectangle means there is no second page, so its bounds are ignored
            // even if they contain the pixel.
            if (coord >= m_splitAreaRect.X && coord <= m_splitAreaRect.Right && !m_splitAreaRect.IsEmpty)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Same as GetAreaIndexOfCoord without the margin check, for float coordinates already
        /// known to be inside the graph.
        /// </summary>
        // The chart and series call these methods by other names.
        internal float xqrne(double xValue, bool byScale = false, Lcal scaleBreakAxisValueLcal = null) { return ValueToCoordF(xValue, byScale, scaleBreakAxisValueLcal); }
        /// <summary>
        /// Converts against an explicit range and ignores scale breaks.
        /// </summary>
        internal float xqrng(double xValue, double minVal, double maxVal) { return ValueToCoordNoXRL(xValue, minVal, maxVal); }
        /// <summary>
        /// Pixel input: forwards with UseDIP false, so no DPI scaling is applied.
        /// </summary>
        internal bool xqrnh(int xCoord, out double xValue, bool rangeValidation) { return CoordToValuePx(xCoord, out xValue, rangeValidation); }
        internal int xqrmz(float coord) { return GetAreaIndexOfCoordF(coord); }
        // Pixel (not DIP) conversions under the names AxisBase and other callers use
        // (ValueToCoordNonDPI, CoordToValueNonDPI).
        internal float ValueToCoordNonDPI(double xValue) { return ValueToCoord(xValue, false); }
        /// <summary>
        /// Same conversion as ValueToCoordNonDPI, under a second name.
        /// </summary>
        internal float anapc(double xValue) { return ValueToCoord(xValue, false); }
        internal bool anfjc(int xCoord, out double xValue, bool rangeValidation) { return CoordToValuePx(xCoord, out xValue, rangeValidation); }
        /// <summary>
        /// Returns the measured area that holds the point, searching page 1 for a nonzero
        /// axisValueType, or null.
        /// </summary>
        internal Lcal xqrnz(int screenX, int screenY, int axisValueType = 0, bool scaleBreakOnly = false) { return GetWhichAxisAreaContainThisPoint(screenX, screenY, axisValueType, scaleBreakOnly); }

        internal int GetAreaIndexOfCoordF(float coord)
        {
            if (coord >= m_mainAreaRect.X && coord <= m_mainAreaRect.Right)
            {
                return 0;
            }
            if (coord >= m_splitAreaRect.X && coord <= m_splitAreaRect.Right && !m_splitAreaRect.IsEmpty)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Turns an X coordinate into an axis value. With UseDIP the coordinate is first scaled by
        /// m_fDPIXCoeff. The page decides the base range. When scale breaks apply, the matched
        /// area's range and rectangle replace the whole plot's before linear or logarithmic
        /// interpolation. It returns false without a chart, for coordinates that rangeValidation
        /// rejects, and for a coordinate on a broken range that no area covers, which also yields
        /// NaN.
        /// </summary>
        public bool CoordToValue(int xCoord, out double xValue, bool rangeValidation, bool UseDIP = true)
        {
            xValue = 0D;
            if (m_Chart == null || m_Chart.m_viewXY == null)
            {
                return false;
            }
            if (UseDIP)
            {
                // Converts DIPs to pixels and truncates: at factor 1.5, DIP coordinate 101 becomes
                // pixel 151.
                xCoord = (int)(xCoord * m_Chart.m_fDPIXCoeff);
            }
            int areaLeft = m_Chart.m_viewXY.m_iMarginLeft;
            int areaRight = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight;
            // Outside the plot the nearest end is reported with false: left gives the minimum and
            // right the maximum, swapped on a reversed axis. The right test uses >=, so the pixel
            // at lmtct minus the right margin already counts as outside.
            if (rangeValidation)
            {
                if (xCoord < areaLeft)
                {
                    if (m_bReversed)
                        xValue = m_dMaximum;
                    else
                        xValue = m_dMinimum;
                    return false;
                }
                if (xCoord >= areaRight)
                {
                    if (m_bReversed)
                        xValue = m_dMinimum;
                    else
                        xValue = m_dMaximum;
                    return false;
                }
            }

            double xMax = m_dMaximum;
            double xMin = m_dMinimum;
            // Plot span in pixels: lmtct 800 and margins 50 and 30 give areaRight 770 and a width
            // of 719.
            double width = areaRight - 1 - areaLeft;
            int indexMask = 0;
            if (xCoord >= m_mainAreaRect.X && xCoord <= m_mainAreaRect.Right)
            {
                indexMask = 0;
            }
            else if (xCoord >= m_splitAreaRect.X && xCoord <= m_splitAreaRect.Right && !m_splitAreaRect.IsEmpty)
            {
                // The second page continues the first one range higher. For range 0..10 it covers
                // 10..20, so the same pixel offset maps to a value 10 larger.
                double xInterval = m_dMaximum - m_dMinimum;
                xMax = m_dMaximum + xInterval;
                xMin = m_dMinimum + xInterval;
                indexMask = 1;
            }
            else if(rangeValidation)
            {
                // Reached only with rangeValidation. Without it, a coordinate in neither page
                // keeps page 0's range and is extrapolated.
                return false;
            }

            Lcal scaleBreakAxisValueLcal = null;
            // With breaks, the matched area's values and rectangle replace the plot's. A broken
            // range with no matching area returns NaN and false.
            if (ConvertScreenToAxisValue(xCoord, indexMask, out scaleBreakAxisValueLcal))
            {
                if (scaleBreakAxisValueLcal != null)
                {
                    xMin = scaleBreakAxisValueLcal.oqoio;
                    xMax = scaleBreakAxisValueLcal.oqoip;
                    width = scaleBreakAxisValueLcal.oqoit.Width - 1;
                    areaLeft = (int)scaleBreakAxisValueLcal.oqoit.Left;
                    areaRight = (int)scaleBreakAxisValueLcal.oqoit.Right + 1;
                }
                else
                {
                    xValue = Double.NaN;
                    return false;
                }
            }

            // Linear example: range 0..719 over 719 pixels is 1 unit per pixel, so pixel 150 with
            // areaLeft 50 gives 100, or 619 when reversed.
            if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                double valuePerPixel = 0.0;
                // A zero width leaves the step at 0, so every pixel maps to the start value (the
                // maximum when reversed) instead of dividing by zero.
                if (width != 0.0)
                {
                    valuePerPixel = (xMax - xMin) / width;
                }
                if (m_bReversed)
                {
                    xValue = xMax - (xCoord - areaLeft) * valuePerPixel;
                }
                else
                {
                    xValue = xMin + (xCoord - areaLeft) * valuePerPixel;
                }
            }
            else
            {
                // Interpolates between nnmeo of the two ends and raises m_dLogBase to the result.
                // If those values are 0 and 3 over 300 pixels, a pixel 100 in gives exponent 1,
                // which is 10 for base 10.
                double logMin = nnmeo(xMin);
                double logMax = nnmeo(xMax);
                double logWidth = areaRight - 1 - areaLeft;
                if (m_bReversed)
                {
                    double exponent = logMax - (xCoord - (double)areaLeft) * (logMax - logMin) / logWidth;
                    xValue = Math.Pow(m_dLogBase, exponent);
                }
                else
                {
                    double exponent = logMin + (xCoord - (double)areaLeft) * (logMax - logMin) / logWidth;
                    xValue = Math.Pow(m_dLogBase, exponent);
                }
            }
            // Area results are clamped to the area's range under rangeValidation.
            // ConvertScreenToAxisValue also hands out the end areas for pixels beyond them, and
            // those pixels would otherwise interpolate past the area.
            if ((scaleBreakAxisValueLcal != null) && rangeValidation)
            {
                if (xValue < xMin)
                {
                    xValue = xMin;
                }
                else if (xMax < xValue)
                {
                    xValue = xMax;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the measured area for a pixel on page 0 (vumsz) or page 1 (vumta), returning any
        /// matching area with true. With no match the area is null and the result is
        /// IsBrokenScale's: true when an enabled break overlaps the page, false otherwise or when
        /// there are no breaks.
        /// </summary>
        internal bool ConvertScreenToAxisValue(int screenCoord, int indexMask, out Lcal scaleBreakAxisValueLcal)
        {
            bool brokenScale = false;
            scaleBreakAxisValueLcal = null;
            if ((m_listScaleBreaks != null) && (0 < m_listScaleBreaks.Count))
            {
                brokenScale = IsBrokenScale(indexMask);
                List<Lcal> lcalDs = null;
                if (indexMask == 0)
                {
                    lcalDs = m_measureInfo.vumsz;
                }
                else
                {
                    lcalDs = m_measureInfo.vumta;
                }
                if ((lcalDs != null) && (0 < lcalDs.Count))
                {
                    // Pixels before the first area or after the last snap to that end area.
                    // Reversed layouts place the areas right to left, so the last area is then the
                    // leftmost and the two ends swap.
                    if (m_bReversed)
                    {
                        if (screenCoord < lcalDs[lcalDs.Count - 1].oqoit.X)
                        {
                            scaleBreakAxisValueLcal = lcalDs[lcalDs.Count - 1];
                            return true;
                        }
                        if (lcalDs[0].oqoit.Right < screenCoord)
                        {
                            scaleBreakAxisValueLcal = lcalDs[0];
                            return true;
                        }
                    }
                    else
                    {
                        if (screenCoord < lcalDs[0].oqoit.X)
                        {
                            scaleBreakAxisValueLcal = lcalDs[0];
                            return true;
                        }
                        if (lcalDs[lcalDs.Count - 1].oqoit.Right < screenCoord)
                        {
                            scaleBreakAxisValueLcal = lcalDs[lcalDs.Count - 1];
                            return true;
                        }
                    }
                    foreach (Lcal lcal2 in lcalDs)
                        if (((int)(lcal2.oqoit.Left - 0.5f) <= screenCoord) && (screenCoord <= ((int)(lcal2.oqoit.Right + 0.5f))))
                        {
                            scaleBreakAxisValueLcal = lcal2;
                            return true;
                        }
                }
            }
            return brokenScale;
        }

        /// <summary>
        /// True when any enabled working break overlaps the page's value range, where page 1 uses
        /// the range moved one width up. Touching counts as overlap: break 10..20 on range 20..30
        /// returns true, on 21..30 false.
        /// </summary>
        internal bool IsBrokenScale(int indexMask)
        {
            if ((m_listScaleBreaks != null) && (0 < m_listScaleBreaks.Count))
            {
                double rangeMin = m_dMinimum;
                double rangeMax = m_dMaximum;
                if (indexMask == 1)
                {
                    double range = m_dMaximum - m_dMinimum;
                    rangeMin += range;
                    rangeMax = rangeMin + range;
                }
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                    if (scaleBreak.m_bEnabled && (!(rangeMax < scaleBreak.m_dBegin) && !(scaleBreak.m_dEnd < rangeMin)))
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>AxisX reports whether an enabled scale break exists.</summary>
        /// <returns>True if an enabled scale break exists, false otherwise</returns>
        internal bool HasScales()
        {
            // Unlike IsBrokenScale it ignores the range, so an enabled break far outside the
            // visible values still counts. ScrollMode uses it to refuse scroll modes.
            if (m_listScaleBreaks != null)
            {
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    if (scaleBreak.m_bEnabled)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Batch version of CoordToValue for page 0, without range validation. Once the chart and
        /// the input exist it returns true, and a coordinate that no area covers on a broken range
        /// becomes NaN. DPI scaling happens only when the factor is not 1, and it rounds half away
        /// from zero where CoordToValue truncates.
        /// </summary>
        public bool CoordsToValues(int[] xCoords, out double[] xValues, bool UseDIP = true)
        {
            xValues = null;
            if (m_Chart == null || m_Chart.m_viewXY == null || xCoords == null)
            {
                return false;
            }

            if (m_Chart.m_fDPIXCoeff != 1.0f && UseDIP)
            {
                // Works on a clone so the caller's array is not changed. At factor 1.25, 3 becomes
                // 4 (3.75 + 0.5, truncated) and -3 becomes -4.
                xCoords = (int[])xCoords.Clone();
                int pCount = xCoords.Length;
                var DIP = m_Chart.m_fDPIXCoeff;

                // Each iteration writes only its own element, so no locking is needed.
                Parallel.For(0, pCount, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, i =>
                {
                    // calculate pixel by value
                    float px = DIP * xCoords[i];
                    if (px < 0)
                        xCoords[i] = (int)(px - 0.5F);
                    else
                        xCoords[i] = (int)(px + 0.5F);

                });
            }

            int valuesCount = xCoords.Length;
            xValues = new double[valuesCount]; 

            double xMax = m_dMaximum;
            double xMin = m_dMinimum;
            bool brokenAxis = IsBrokenScale(0);
            int indexMask = 0;
            int originX = m_Chart.m_viewXY.m_iMarginLeft;

            if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                double valuePerPixel = 0.0;
                // Uses the same plot span as CoordToValue (lmtct minus 1 and both margins), so
                // both agree on a pixel when there are no breaks.
                double xInterval = (m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight);
                if (xInterval != 0.0)
                {
                    valuePerPixel = (xMax - xMin) / xInterval;
                }

                // Keeps the whole-plot step, because valuePerPixel is overwritten by each area hit
                // in the loop below.
                double constantValueMultiplier = valuePerPixel;

                if (brokenAxis)
                {
                    for (int index = 0; index < valuesCount; index++)
                    {
                        Lcal lcalScaleBreakBegin = null;
                        if (ConvertScreenToAxisValue(xCoords[index], indexMask, out lcalScaleBreakBegin))
                        {
                            if (lcalScaleBreakBegin != null)
                            {
                                xMin = lcalScaleBreakBegin.oqoio;
                                xMax = lcalScaleBreakBegin.oqoip;
                                xInterval = lcalScaleBreakBegin.oqoit.Width;
                                originX = (int)lcalScaleBreakBegin.oqoit.Left;
                                if (xInterval != 0.0)
                                {
                                    valuePerPixel = (xMax - xMin) / xInterval;
                                }
                                if (m_bReversed)
                                {
                                    xValues[index] = xMax - (xCoords[index] - originX) * valuePerPixel;
                                }
                                else
                                {
                                    xValues[index] = xMin + (xCoords[index] - originX) * valuePerPixel;
                                }
                                // Clamped to the area's range, since the end areas also receive
                                // pixels beyond them.
                                if (xValues[index] < xMin)
                                {
                                    xValues[index] = xMin;
                                }
                                else if (xMax < xValues[index])
                                {
                                    xValues[index] = xMax;
                                }
                            }
                            else
                            {
                                xValues[index] = Double.NaN;
                            }
                        }
                        else
                        {
                            if (m_bReversed)
                            {
                                xValues[index] = m_dMaximum - (xCoords[index] - m_Chart.m_viewXY.m_iMarginLeft) * constantValueMultiplier;
                            }
                            else
                            {
                                xValues[index] = m_dMinimum + (xCoords[index] - m_Chart.m_viewXY.m_iMarginLeft) * constantValueMultiplier;
                            }
                        }
                    }
                }
                else
                {
                    // without broken scales
                    if (m_bReversed)
                    {
                        for (int index = 0; index < valuesCount; index++)
                            xValues[index] = xMax - (xCoords[index] - originX) * valuePerPixel;
                    }
                    else
                    {
                        for (int index = 0; index < valuesCount; index++)
                            xValues[index] = xMin + (xCoords[index] - originX) * valuePerPixel;
                    }
                }
            }

            else // NON-LINEAR
            {
                double logMin = nnmeo(xMin);
                double logMax = nnmeo(xMax);
                // Broken logarithmic scale: each hit area supplies its own ends and rectangle, and
                // the exponent is interpolated across that rectangle's width minus one.
                if (brokenAxis)
                {
                    for (int index = 0; index < valuesCount; index++)
                    {
                        Lcal lcalScaleBreakBeginNL = null;
                        double xInterval = m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight;
                        if (ConvertScreenToAxisValue(xCoords[index], indexMask, out lcalScaleBreakBeginNL))
                        {
                            if (lcalScaleBreakBeginNL != null)
                            {
                                xMin = lcalScaleBreakBeginNL.oqoio;
                                xMax = lcalScaleBreakBeginNL.oqoip;
                                logMin = nnmeo(xMin);
                                logMax = nnmeo(xMax);
                                originX = (int)lcalScaleBreakBeginNL.oqoit.Left;
                                xInterval = lcalScaleBreakBeginNL.oqoit.Width - 1;
                                if (m_bReversed)
                                {
                                    double exponent = logMax - (xCoords[index] - (double)originX) * (logMax - logMin) / xInterval;
                                    xValues[index] = Math.Pow(m_dLogBase, exponent);
                                }
                                else
                                {
                                    double exponent = logMin + (xCoords[index] - (double)originX) * (logMax - logMin) / xInterval;
                                    xValues[index] = Math.Pow(m_dLogBase, exponent);
                                }
                                if (xValues[index] < xMin)
                                {
                                    xValues[index] = xMin;
                                }
                                else if (xMax < xValues[index])
                                {
                                    xValues[index] = xMax;
                                }
                            }
                            else
                            {
                                xValues[index] = Double.NaN;
                            }
                        }
                        else
                        {
                            if (m_bReversed)
                            {
                                double exponent = logMax - (xCoords[index] - (double)originX) * (logMax - logMin) / xInterval;
                                xValues[index] = Math.Pow(m_dLogBase, exponent);
                            }
                            else
                            {
                                double exponent = logMin + (xCoords[index] - (double)originX) * (logMax - logMin) / xInterval;
                                xValues[index] = Math.Pow(m_dLogBase, exponent);
                            }
                        }
                    }
                }
                else
                {
                    // without broken scales
                    double xInterval = m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight;
                    if (m_bReversed)
                    {
                        for (int index = 0; index < valuesCount; index++)
                        {
                            double exponent = logMax - (xCoords[index] - (double)m_Chart.m_viewXY.m_iMarginLeft) * (logMax - logMin) / xInterval;
                            xValues[index] = Math.Pow(m_dLogBase, exponent);
                        }
                    }
                    else
                    {
                        for (int index = 0; index < valuesCount; index++)
                        {
                            double exponent = logMin + (xCoords[index] - (double)m_Chart.m_viewXY.m_iMarginLeft) * (logMax - logMin) / xInterval;
                            xValues[index] = Math.Pow(m_dLogBase, exponent);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Float form of ValueToCoordD. The pixel is computed without areas or byScale and
        /// converted to DIPs when UseDIP is set.
        /// </summary>
        public float ValueToCoord(double xValue, bool UseDIP = true)
        {
            return (float)ValueToCoordD(xValue, UseDIP);
        }

        /// <exclude/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        internal int ValueToCoordInt(double xValue, bool byScale = false, Lcal scaleBreakAxisValueLcal = null)
        {
            // Rounds to the nearest whole pixel by adding 0.5 and truncating, then moves one pixel
            // left on a reversed axis: 120.4 gives 120, or 119 when reversed.
            if (!m_bReversed)
                return (int)(ValueToCoordF(xValue, byScale, scaleBreakAxisValueLcal) + 0.5);
            else
                return (int)(ValueToCoordF(xValue, byScale, scaleBreakAxisValueLcal) + 0.5) - 1;
        }
        /// <exclude/>
        internal float ValueToCoordF(double xValue, bool byScale = false, Lcal scaleBreakAxisValueLcal = null)
        {
            // Converts a value to an unrounded pixel. On a broken range it uses the given area, or
            // else the first page-0 area holding the value, with that area's rectangle and the
            // shared wpasf. A value inside a break gives NaN unless byScale asks for its place
            // within the gap. A value in no area and no break falls through to the whole-plot
            // conversion. Without a chart it returns 0.
            if (m_Chart == null || m_Chart.m_viewXY == null)
            {
                return 0f;
            }

            double pixelsPerValue = 0.0;
            // Plot span: lmtct 800 with margins 50 and 30 gives 719 pixels.
            double interval = m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight;
            if (IsBrokenScale(0))
            {
                if (scaleBreakAxisValueLcal != null)
                {
                    pixelsPerValue = m_measureInfo.vumtb.wpasf;
                    interval = scaleBreakAxisValueLcal.oqoit.Width;

                    return (float)ValueToCoordConversion(scaleBreakAxisValueLcal.oqoio, scaleBreakAxisValueLcal.oqoiq, scaleBreakAxisValueLcal.oqoir, xValue, pixelsPerValue, interval, scaleBreakAxisValueLcal.oqoit.Left, scaleBreakAxisValueLcal.oqoit.Right);
                }
                // Areas are searched in list order and the first whose closed value range holds
                // the value wins, so a value on the border of two areas goes to the earlier one.
                foreach (Lcal lcal in m_measureInfo.vumsz)
                {
                    if (lcal.oqoio <= xValue && xValue <= lcal.oqoip)
                    {
                        pixelsPerValue = m_measureInfo.vumtb.wpasf;
                        interval = lcal.oqoit.Width;
                        return (float)ValueToCoordConversion(lcal.oqoio, lcal.oqoiq, lcal.oqoir, xValue, pixelsPerValue, interval, lcal.oqoit.Left, lcal.oqoit.Right);
                    }
                }

                // Takes the first break whose closed span holds the value. Ends are included, but
                // a value equal to an area edge was already caught by the area loop above.
                ScaleBreak scaleBreak = null;
                if (m_listScaleBreaks != null)
                {
                    foreach (ScaleBreak scaleBreakTemp in m_listScaleBreaks)
                    {
                        if (scaleBreakTemp.m_dBegin <= xValue && xValue <= scaleBreakTemp.m_dEnd)
                        {
                            scaleBreak = scaleBreakTemp;
                            break;
                        }
                    }
                }
                if (scaleBreak != null)
                {
                    if (byScale)
                    {
                        int idx = -1;
                        for (int i = 0; i < m_measureInfo.vumsz.Count; i++)
                        {
                            Lcal area = m_measureInfo.vumsz[i];
                            // Looks for the area whose oqois names this break and steps back to
                            // the one before it. The offset past that area's edge is the value's
                            // distance from the area's oqoio, times the gap of the area's own
                            // break, over that break's length. An area starting at 0, a break
                            // 10..20 with gap 20 and value 5 give 10 pixels past its right edge.
                            if ((0 <= area.oqois) && (area.oqois == scaleBreak.m_iIndex))
                            {
                                idx = i - 1;
                                break;
                            }
                        }
                        if (0 <= idx)
                        {
                            Lcal previousArea = m_measureInfo.vumsz[idx];
                            ScaleBreak scaleBreak2 = m_listScaleBreaks[previousArea.oqois];
                            float offset = (float)(((xValue - previousArea.oqoio) * scaleBreak2.m_dGap) / (scaleBreak2.m_dEnd - scaleBreak2.m_dBegin));
                            if (m_bReversed)
                            {
                                return (float)(previousArea.oqoit.Left - offset);
                            }
                            return (float)(previousArea.oqoit.Right + offset);
                        }
                        // With no earlier area, the first area is the anchor. The value is placed
                        // left of its left edge (right of its right edge when reversed) at this
                        // break's gap per length.
                        Lcal firstArea = m_measureInfo.vumsz[0];
                        if (m_bReversed)
                        {
                            float offsetReversed = (float)(((firstArea.oqoip - xValue) * scaleBreak.m_dGap) / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
                            return (float)(firstArea.oqoit.Right + offsetReversed);
                        }
                        float offsetBefore = (float)(((firstArea.oqoio - xValue) * scaleBreak.m_dGap) / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
                        return (float)(firstArea.oqoit.Left - offsetBefore);
                    }
                    // Without byScale, a value inside a break has no pixel position, so NaN is
                    // returned.
                    return Single.NaN;
                }
            }
            if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                // A supplied area takes precedence even when no break overlaps the range; its own
                // rectangle and the stored wpasf convert the value.
                if (scaleBreakAxisValueLcal != null)
                {
                    pixelsPerValue = m_measureInfo.vumtb.wpasf;
                    interval = scaleBreakAxisValueLcal.oqoit.Width;
                    return (float)ValueToCoordConversion(scaleBreakAxisValueLcal.oqoio, scaleBreakAxisValueLcal.oqoiq, scaleBreakAxisValueLcal.oqoir, xValue, pixelsPerValue, interval, scaleBreakAxisValueLcal.oqoit.Left, scaleBreakAxisValueLcal.oqoit.Right);
                }
                double range = m_dMaximum - m_dMinimum;
                // A zero range leaves the step at 0. That puts every value on the left margin, or
                // one pixel left of lmtct minus the right margin when reversed.
                if (0.0 != range)
                {
                    pixelsPerValue = interval / range;
                }
            }

            // The logarithmic branch of ValueToCoordConversion ignores pixelsPerValue and uses
            // m_dLogMinimum and m_dLogMaximum over the same span.
            return (float)ValueToCoordConversion(m_dMinimum, m_dLogMinimum, m_dLogMaximum, xValue, pixelsPerValue, interval, m_Chart.m_viewXY.m_iMarginLeft, m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight);
        }

        /// <summary>
        /// Linear case: originX plus the value's distance from minValue times pixelsPerValue, so
        /// origin 50, minimum 0, 2 pixels per value and value 30 give 110. Reversed results are
        /// measured back from intervalMax, one pixel in: with 770 that is 770 - 60 - 1 = 709. The
        /// logarithmic form spreads nnmeo(xValue) minus logMin over interval, in proportion to
        /// logMax minus logMin.
        /// </summary>
        internal double ValueToCoordConversion(double minValue, double logMin, double logMax, double xValue, double pixelsPerValue, double interval, double originX, double intervalMax)
        {
            double returnVal;
            if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Logarithmic)
            {
                returnVal = (nnmeo(xValue) - logMin) * interval / (logMax - logMin);
                if (m_bReversed)
                {
                    return intervalMax - returnVal - 1.0;
                }
                return originX + returnVal;
            }
            else  // Linear
            {
                returnVal = (xValue - minValue) * pixelsPerValue;
                if (m_bReversed)
                {
                    return intervalMax - returnVal - 1.0;
                }
                return originX + returnVal;
            }
        }

        /// <summary>
        /// Uses the axis range. On a broken range the values are placed through the areas instead,
        /// and the range plays no part.
        /// </summary>
        public float[] ValuesToCoords(double[] xValues, bool UseDIP = true)
        {
            return GetXCoordinatesOfValues(xValues, m_dMinimum, m_dMaximum, UseDIP);
        }

        /// <summary>
        /// Computes the pixel without an area or byScale and converts it with DpiHelper.PxToDip
        /// when UseDIP is set.
        /// </summary>
        public double ValueToCoordD(double xValue, bool UseDIP = true)
        {
            double val = ValueToCoordF(xValue, false, null);
            if (UseDIP)
                return ElvaRo.WPF.BindableCharting.DpiHelper.PxToDip(val, true);
            else
                return val;
        }

        /// <summary>
        /// Whole-plot conversion against any given range that ignores scale breaks. It reads
        /// m_Chart without a null check, so it needs an attached chart.
        /// </summary>
        internal float ValueToCoordNoXRL(double xValue, double minVal, double maxVal)
        {
            if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                double pixelsPerValue = 0.0;
                double range = maxVal - minVal;
                if (range != 0.0)
                {
                    // Example: range 0..100 over 719 pixels gives 7.19 pixels per value, so value
                    // 50 sits at the left margin plus 359.5.
                    pixelsPerValue = (m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / range;
                }
                float offset = (float)((xValue - minVal) * pixelsPerValue);
                if (m_bReversed)
                {
                    return m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - offset - 1f;
                }
                return m_Chart.m_viewXY.m_iMarginLeft + offset;
            }
            else
            {
                double logMin = nnmeo(minVal);
                double logMax = nnmeo(maxVal);
                // If nnmeo gives 0 and 2 for the ends and 1 for the value over 719 pixels, the
                // value sits 359.5 pixels in.
                float offset = (float)((nnmeo(xValue) - logMin) * (float)(m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / (logMax - logMin));
                if (m_bReversed)
                {
                    return m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - offset - 1f;
                }
                return m_Chart.m_viewXY.m_iMarginLeft + offset;
            }
        }

        internal bool CoordToValuePx(int xCoord, out double xValue, bool rangeValidation)
        {
            return CoordToValue(xCoord, out xValue, rangeValidation, false);
        }

        /// <exclude/>
        internal float[] ValuesToCoordsPx(double[] xValues, double minVal, double maxVal)
        {
            // Pixel form of ValuesToCoords, against a range the caller supplies.
            return GetXCoordinatesOfValues(xValues, minVal, maxVal, false);
        }

        /// <summary>
        /// Returns null without a chart or input. On a broken range each value is converted through
        /// the first page-0 area that holds it, using the stored wpasf, and minVal and maxVal count
        /// only when there are no breaks. UseDIP divides every pixel by m_fDPIXCoeff.
        /// </summary>
        internal float[] GetXCoordinatesOfValues(double[] xValues, double minVal, double maxVal, bool UseDIP)
        {
            if (m_Chart == null || xValues == null)
            {
                return null;
            }
            int length = xValues.Length;
            float[] coords = new float[length];
            bool brokenAxis = IsBrokenScale(0);
            if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
            {
                if (brokenAxis)
                {
                    double pixelsPerValue = m_measureInfo.vumtb.wpasf;
                    for (int i = 0; i < length; i++)
                    {
                        double value = xValues[i];
                        foreach (Lcal lcal2 in m_measureInfo.vumsz)
                        {
                            if (lcal2.oqoio <= value && value <= lcal2.oqoip)
                            {
                                double interval = lcal2.oqoit.Width;
                                coords[i] = (float)ValueToCoordConversion(lcal2.oqoio, lcal2.oqoiq, lcal2.oqoir, value, pixelsPerValue, interval, lcal2.oqoit.Left, lcal2.oqoit.Right);
                                if (!UseDIP)
                                {
                                    break;
                                }
                                else
                                {
                                    coords[i] /= m_Chart.m_fDPIXCoeff;
                                    break;
                                }
                            }
                            // Reached for each area that misses, so the pixel ends as NaN unless a
                            // later area matches and breaks out. An empty area list leaves 0.
                            coords[i] = float.NaN;
                        }
                    }
                }
                else
                {
                    double pixelsPerValue = 0.0;
                    double range = maxVal - minVal;
                    if (range != 0.0)
                    {
                        pixelsPerValue = (m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / range;
                    }
                    for (int j = 0; j < length; j++)
                    {
                        // Computed in float: left margin 50, range 0..719 over 719 pixels and
                        // value 100 give 150, which is 100 DIPs at factor 1.5.
                        float value = (float)((xValues[j] - minVal) * pixelsPerValue);
                        if (m_bReversed)
                        {
                            coords[j] = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - value - 1f;
                        }
                        else
                        {
                            coords[j] = m_Chart.m_viewXY.m_iMarginLeft + value;
                        }
                        if (UseDIP)
                        {
                            coords[j] /= m_Chart.m_fDPIXCoeff;
                        }
                    }
                }
            }
            else
            {
                if (brokenAxis)
                {
                    double pixelsPerValue = m_measureInfo.vumtb.wpasf;
                    for (int k = 0; k < length; k++)
                    {
                        double value = xValues[k];
                        foreach (Lcal lcal2 in m_measureInfo.vumsz)
                        {
                            if (lcal2.oqoio <= value && value <= lcal2.oqoip)
                            {
                                double interval = lcal2.oqoit.Width;
                                coords[k] = (float)ValueToCoordConversion(lcal2.oqoio, lcal2.oqoiq, lcal2.oqoir, value, pixelsPerValue, interval, lcal2.oqoit.Left, lcal2.oqoit.Right);
                                if (!UseDIP)
                                {
                                    break;
                                }
                                else
                                {
                                    coords[k] /= m_Chart.m_fDPIXCoeff;
                                    break;
                                }
                            }
                            // Same miss rule as the linear branch: NaN unless a later area holds
                            // the value.
                            coords[k] = float.NaN;
                        }
                    }
                }
                else
                {
                    double logMin = nnmeo(minVal);
                    double logMax = nnmeo(maxVal);
                    for (int l = 0; l < length; l++)
                    {
                        // Logarithmic without breaks: the offset comes from nnmeo of the ends
                        // across the whole plot width and is mirrored from the right edge when
                        // reversed.
                        float offset = (float)((nnmeo(xValues[l]) - logMin) * (float)(m_Chart.lmtct - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / (logMax - logMin));
                        if (m_bReversed)
                        {
                            coords[l] = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - offset - 1f;
                        }
                        else
                        {
                            coords[l] = m_Chart.m_viewXY.m_iMarginLeft + offset;
                        }
                        if (UseDIP)
                        {
                            coords[l] /= m_Chart.m_fDPIXCoeff;
                        }
                    }
                }
            }
            return coords;
        }

        /// <summary>
        /// Sets the range to the union of the X extents of visible series that take part in auto
        /// fit, together with the bar extents. Each series fills its own slot in a parallel loop,
        /// reading cached statistics unless thorough is set or the cache is stale. A single-value
        /// result keeps the old width centred on it. scaleChanged tells whether either end moved by
        /// m_cdDIT or more. It reads m_Chart.m_viewXY without a null check.
        /// </summary>
        public void Fit(out bool scaleChanged, bool thorough)
        {
            scaleChanged = false;
            double oldMaximum = m_dMaximum;
            double oldMinimum = m_dMinimum;
            IList<SeriesBaseXY> seriesOfAxisX = m_Chart.m_viewXY.GetSeriesOfAxisX(this);
            int seriesCount = seriesOfAxisX.Count;
            // One slot per series, so parallel iterations write disjoint elements. A slot left
            // with Valid false is skipped when merging.
            Extrema[] extrema = new Extrema[seriesCount];
            double barMin = double.MaxValue;
            double barMax = double.MinValue;
            bool hasBars = false;
            ConcurrentBag<BarSeries> barSeriesList = new ConcurrentBag<BarSeries>();

            // Guards hasBars, barMin and barMax, which the bar series iterations share.
            object barSeriesLock = new object();

            Parallel.For(0, seriesCount, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, i =>
            {
                SeriesBaseXY series = seriesOfAxisX[i];
                if (series.m_bVisible && series.m_bIncludeInAutoFit)
                {
                    if (series is PointLineSeriesBase)
                    {
                        PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;
                        // thorough forces a full scan with GetXMinMax; otherwise valid cached
                        // statistics are used. A failed scan leaves the slot invalid.
                        if (thorough || !pointLineSeries.m_stat.StatDataValid)
                        {
                            double xMin;
                            double xMax;
                            if (pointLineSeries.GetXMinMax(out xMin, out xMax))
                            {
                                extrema[i].Max = xMax;
                                extrema[i].Min = xMin;
                                extrema[i].Valid = true;
                            }
                            return;
                        }
                        extrema[i].Max = pointLineSeries.m_stat.XMax;
                        extrema[i].Min = pointLineSeries.m_stat.XMin;
                        extrema[i].Valid = true;
                    }
                    else if (series is BlockSeriesBase)
                    {
                        BlockSeriesBase blockSeries = series as BlockSeriesBase;
                        if (thorough || !blockSeries.nauck.StatDataValid)
                        {
                            double xMin;
                            double xMax;
                            if (blockSeries.GetXMinMax(out xMin, out xMax))
                            {
                                extrema[i].Max = xMax;
                                extrema[i].Min = xMin;
                                extrema[i].Valid = true;
                            }
                        }
                        else
                        {
                            extrema[i].Max = blockSeries.nauck.XMax;
                            extrema[i].Min = blockSeries.nauck.XMin;
                            extrema[i].Valid = true;
                        }
                    }
                    else if (series is BarSeries)
                    {
                        BarSeries barSeries = series as BarSeries;
                        int valueCount = barSeries.m_aValues.Length;
                        // Vertical bars: each location plus the base level widens barMin and
                        // barMax under the lock. Three bars at 1, 2 and 5 with base 0 leave them
                        // at 1 and 5.
                        if (m_Chart.m_viewXY.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                        {
                            for (int k = 0; k < valueCount; k++)
                            {
                                extrema[i].Max = barSeries.m_dBaseLevel + barSeries.m_aValues[k].Location;
                                extrema[i].Min = barSeries.m_dBaseLevel + barSeries.m_aValues[k].Location;
                                extrema[i].Valid = true;

                                lock (barSeriesLock)
                                {
                                    hasBars = true;
                                    if (extrema[i].Max > barMax)
                                    {
                                        barMax = extrema[i].Max;
                                    }
                                    if (extrema[i].Min < barMin)
                                    {
                                        barMin = extrema[i].Min;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Horizontal bars put their values on this axis. The series is
                            // collected for the stacking pass after the loop, which recomputes
                            // barMin and barMax.
                            barMin = 0.0;
                            for (int l = 0; l < valueCount; l++)
                            {
                                extrema[i].Max = barSeries.m_dBaseLevel + barSeries.m_aValues[l].Value;
                                extrema[i].Min = barSeries.m_dBaseLevel + barSeries.m_aValues[l].Value;
                                extrema[i].Valid = true;

                                lock (barSeriesLock)
                                {
                                    hasBars = true;
                                }
                            }
                            // A ConcurrentBag because iterations add to it at once. Its order is
                            // not fixed, and the later sums do not depend on order.
                            barSeriesList.Add(barSeries);
                        }
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries stockSeries = series as StockSeries;
                        if (thorough || !stockSeries.m_stat.StatDataValid)
                        {
                            double xMin;
                            double xMax;
                            if (stockSeries.GetXMinMax(out xMin, out xMax))
                            {
                                extrema[i].Max = xMax;
                                extrema[i].Min = xMin;
                                extrema[i].Valid = true;
                            }
                        }
                        else
                        {
                            extrema[i].Max = stockSeries.m_stat.XMax;
                            extrema[i].Min = stockSeries.m_stat.XMin;
                            extrema[i].Valid = true;
                        }
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeriesBase = series as HighLowSeriesBase;
                        if (thorough || !highLowSeriesBase.m_stat.StatDataValid)
                        {
                            double xMin;
                            double xMax;
                            if (highLowSeriesBase.GetXMinMax(out xMin, out xMax))
                            {
                                extrema[i].Max = xMax;
                                extrema[i].Min = xMin;
                                extrema[i].Valid = true;
                            }
                        }
                        else
                        {
                            extrema[i].Max = highLowSeriesBase.m_stat.XMax;
                            extrema[i].Min = highLowSeriesBase.m_stat.XMin;
                            extrema[i].Valid = true;
                        }
                    }
                    else if (series is IntensityGridSeries)
                    {
                        // Intensity grids use their stored X bounds directly, with no scan.
                        IntensityGridSeries intensityGridSeries = (IntensityGridSeries)series;
                        extrema[i].Max = intensityGridSeries.m_dXMax;
                        extrema[i].Min = intensityGridSeries.m_dXMin;
                        extrema[i].Valid = true;
                    }
                    else if (series is IntensityMeshSeries)
                    {
                        // Only the first two of the six outputs, the X bounds, are used.
                        if ((series as IntensityMeshSeries).GetMinimumsAndMaximums(out var xmin, out var xmax, out var _, out var _, out var _, out var _))
                        {
                            extrema[i].Max = xmax;
                            extrema[i].Min = xmin;
                            extrema[i].Valid = true;
                        }
                    }
                    else if (series is PolygonSeries)
                    {
                        PolygonSeries polygonSeries = series as PolygonSeries;
                        if (thorough || !polygonSeries.nauck.StatDataValid)
                        {
                            if (polygonSeries.GetMinMaxValues(out var xmin, out var xmax, out var _, out var _))
                            {
                                extrema[i].Max = xmax;
                                extrema[i].Min = xmin;
                                extrema[i].Valid = true;
                            }
                            return;
                        }
                        extrema[i].Max = polygonSeries.nauck.XMax;
                        extrema[i].Min = polygonSeries.nauck.XMin;
                        extrema[i].Valid = true;
                    }
                    else if (series is LineCollection)
                    {
                        LineCollection lineCollection = series as LineCollection;
                        // A line collection refreshes stale statistics with muagi and always reads
                        // the cache, whatever thorough says.
                        if (!lineCollection.m_stat.StatDataValid)
                        {
                            lineCollection.muagi();
                        }
                        extrema[i].Max = lineCollection.m_stat.XMax;
                        extrema[i].Min = lineCollection.m_stat.XMin;
                        extrema[i].Valid = true;
                    }
                }
            });

            if (hasBars)
            {
                BarViewOptions barOptions = m_Chart.m_viewXY.m_barViewOptions;
                // Vertical bars grouped by location: every Y axis with a visible bar series
                // contributes the pixel extents of its bar groups, navbj on the left and navbk on
                // the right. The largest extents so far are turned into axis lengths that widen
                // barMin and barMax.
                if (m_Chart.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation && barOptions.m_orientation == BarsOrientation.Vertical)
                {
                    int leftExtent = 0;
                    int rightExtent = 0;
                    if (m_Chart.m_viewXY.m_listYAxes != null)
                    {
                        IList<AxisY> yAxes = m_Chart.m_viewXY.m_listYAxes;
                        foreach (AxisY axis in yAxes ?? Enumerable.Empty<AxisY>())
                        {
                            bool hasBarsetsInYaxis = false;
                            foreach (SeriesBaseXY serie in m_Chart.m_viewXY.GetSeriesOfAxisY(axis))
                            {
                                if (serie is BarSeries && serie.m_bVisible)
                                {
                                    hasBarsetsInYaxis = true;
                                    break;
                                }
                            }

                            if (hasBarsetsInYaxis)
                            {
                                if (axis.navbj != null)
                                {
                                    int temp = 0;
                                    if (barOptions.m_enumStacking == BarsStacking.None)
                                    {
                                        // Unstacked bars count LastIndex plus one bar spacing
                                        // between each pair of values: LastIndex 30, 4 values and
                                        // spacing 5 give 45. Stacked bars use LastIndex alone.
                                        temp = axis.navbj.LastIndex + (axis.navbj.Values.Count - 1) * barOptions.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        temp = axis.navbj.LastIndex;
                                    }
                                    if (temp > leftExtent)
                                    {
                                        leftExtent = temp;
                                    }
                                }
                                if (axis.navbk != null)
                                {
                                    int temp = 0;
                                    if (barOptions.m_enumStacking == BarsStacking.None)
                                    {
                                        temp = axis.navbk.LastIndex + (axis.navbk.Values.Count - 1) * barOptions.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        temp = axis.navbk.LastIndex;
                                    }
                                    if (temp > rightExtent)
                                    {
                                        rightExtent = temp;
                                    }
                                }
                                // A throwaway axis over the bar range lets
                                // ValueCoordTransformationByLength turn the pixel extents into
                                // value lengths for that range. It is disposed right after use.
                                AxisX axisX = new AxisX(null);
                                axisX.m_dMinimum = barMin;
                                axisX.m_dMaximum = barMax;
                                barMin -= m_Chart.m_viewXY.ValueCoordTransformationByLength(axisX, leftExtent, 0, -1, -1.0);
                                barMax += m_Chart.m_viewXY.ValueCoordTransformationByLength(axisX, rightExtent, 0, -1, -1.0);
                                axisX.Dispose();
                            }
                        }
                    }
                }
                else if (barOptions.m_orientation == BarsOrientation.Horizontal)
                {
                    // Horizontal bars recompute both ends from the collected series, using stacked
                    // sums per index, the fixed stack sum, or the plain extremes including base
                    // levels.
                    barMin = double.MaxValue;
                    if (barOptions.m_enumStacking == BarsStacking.Stack)
                    {
                        int maxValueCount = 0;
                        int valueCount = 0;
                        foreach (BarSeries barSeries in barSeriesList)
                        {
                            valueCount = barSeries.m_aValues.Length;
                            if (valueCount > maxValueCount)
                            {
                                maxValueCount = valueCount;
                            }
                        }
                        // Positive and negative parts are summed separately per index, so stacks
                        // in either direction are measured. At base 0, values 3, -2 and 4 at one
                        // index give 7 and -2.
                        double[] positiveSums = new double[maxValueCount];
                        double[] negativeSums = new double[maxValueCount];

                        foreach (BarSeries barSeries in barSeriesList)
                        {
                            int seriesValueCount = barSeries.m_aValues.Length;
                            for (int index = 0; index < seriesValueCount; index++)
                            {
                                double value = barSeries.m_aValues[index].Value - barSeries.m_dBaseLevel;
                                if (0.0 <= value)
                                {
                                    positiveSums[index] += value;
                                }
                                else
                                {
                                    negativeSums[index] += value;
                                }
                            }
                        }

                        barMax = double.MinValue;
                        for (int index = 0; index < maxValueCount; index++)
                        {
                            if (positiveSums[index] > barMax)
                            {
                                barMax = positiveSums[index];
                            }
                            if (negativeSums[index] < barMin)
                            {
                                barMin = negativeSums[index];
                            }
                        }
                    }
                    else if (barOptions.m_enumStacking == BarsStacking.StackStretchToSum)
                    {
                        // Stretched stacks always total m_dStackSum, so that is the maximum.
                        // barMin stays at double.MaxValue and so never lowers the minimum.
                        barMax = barOptions.m_dStackSum;
                    }
                    else
                    {
                        barMax = 0.0;
                        foreach (BarSeries barSeries in barSeriesList)
                        {
                            int seriesValueCount = barSeries.m_aValues.Length;
                            for (int index = 0; index < seriesValueCount; index++)
                            {
                                double value = barSeries.m_dBaseLevel + barSeries.m_aValues[index].Value;
                                if (value > barMax)
                                {
                                    barMax = value;
                                }
                                if (value < barMin)
                                {
                                    barMin = value;
                                }
                                // The base level also bounds the minimum: base 0 with values 5 and
                                // 8 gives 0..8.
                                if (barSeries.m_dBaseLevel < barMin)
                                {
                                    barMin = barSeries.m_dBaseLevel;
                                }
                            }
                        }
                    }
                }
            }

            double newMin = double.MaxValue;
            double newMax = double.MinValue;
            bool hasExtrema = false;

            for (int j = 0; j < seriesCount; j++)
            {
                if (extrema[j].Valid)
                {
                    if (extrema[j].Max > newMax)
                    {
                        newMax = extrema[j].Max;
                    }
                    if (extrema[j].Min < newMin)
                    {
                        newMin = extrema[j].Min;
                    }
                    hasExtrema = true;
                }
            }
            if (hasBars)
            {
                if (barMax > newMax)
                {
                    newMax = barMax;
                }
                if (barMin < newMin)
                {
                    newMin = barMin;
                }
            }
            if (hasBars || hasExtrema)
            {
                // When all data sits at one value, the old width is kept around it: old range
                // 0..10 with everything at 42 gives 37..47.
                if (newMin == newMax)
                {
                    double range = Math.Abs(oldMaximum - oldMinimum);
                    newMin -= range / 2.0;
                    newMax += range / 2.0;
                }
                // A sentinel still in place means one side got no data, so that end keeps the
                // axis's current value.
                if (double.MaxValue == newMin)
                {
                    newMin = m_dMinimum;
                }
                if (double.MinValue == newMax)
                {
                    newMax = m_dMaximum;
                }
                // SetRange applies both ends together. With no valid series and no bars, the range
                // is left as it was.
                SetRange(newMin, newMax);
            }

            // Compared with the values the axis holds after SetRange: a move of m_cdDIT or more at
            // either end sets scaleChanged.
            if (!(oldMaximum - m_cdDIT < m_dMaximum && m_dMaximum < oldMaximum + m_cdDIT && oldMinimum - m_cdDIT < m_dMinimum && m_dMinimum < oldMinimum + m_cdDIT))
            {
                scaleChanged = true;
            }
        }

        /// <summary>
        /// Removes data behind the range minimum: series data through DropOldSeriesData, and chart
        /// event markers bound to this axis when m_bDropOldEventMarkers is set. It also removes bar
        /// values before the minimum when series data dropping is on and bars are grouped by
        /// location. Scrolling mode keeps bars until their first location is a third of the range
        /// behind. Returns early without a chart.
        /// </summary>
        internal void DropOldData()
        {
            if (m_Chart == null)
            {
                return;
            }
            IList<SeriesBaseXY> seriesOfAxisX = m_Chart.m_viewXY.GetSeriesOfAxisX(this);
            double minValue = m_dMinimum;
            DropOldSeriesData(seriesOfAxisX, minValue);

            if (m_Chart.m_viewXY.m_bDropOldEventMarkers)
            {
                // Walks backwards so that RemoveAt does not shift the indices still to visit. Each
                // removed marker is disposed first.
                for (int index = ((m_Chart.m_viewXY.m_listChartEventMarkers != null) ? m_Chart.m_viewXY.m_listChartEventMarkers.Count : 0) - 1; index >= 0; index--)
                {
                    ChartEventMarker chartEventMarker = m_Chart.m_viewXY.m_listChartEventMarkers[index];
                    if (chartEventMarker.m_axisX == this && chartEventMarker.m_dXValue < minValue)
                    {
                        m_Chart.m_viewXY.m_listChartEventMarkers[index].Dispose();
                        m_Chart.m_viewXY.m_listChartEventMarkers.RemoveAt(index);
                    }
                }
            }
            if (m_Chart.m_viewXY.m_listBarSeries != null)
            {
                IList<BarSeries> listBarSeries = m_Chart.m_viewXY.m_listBarSeries;
                foreach (BarSeries barSeries in listBarSeries ?? Enumerable.Empty<BarSeries>())
                {
                    if (m_Chart.m_viewXY.m_bDropOldSeriesData && m_Chart.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
                    {
                        bool drop = true;
                        if (m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            drop = false;
                            // Example: range 100..200 drops bars once the first bar location is
                            // below 100 - 33.3 = 66.7.
                            if (barSeries.m_aValues.Length != 0 && barSeries.m_aValues[0].Location < m_dMinimum - (m_dMaximum - m_dMinimum) / 3.0)
                            {
                                drop = true;
                            }
                        }
                        if (drop)
                        {
                            // The first location is read before deleting, so the event reports the
                            // old start and the cut value.
                            double firstLocation = 0.0;
                            if (barSeries.m_aValues.Length != 0)
                            {
                                firstLocation = barSeries.m_aValues[0].Location;
                            }
                            barSeries.DeleteValuesBeforeX(minValue);
                            barSeries.RaiseOldDataDropped(firstLocation, minValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles each series in a parallel loop. limitCoord is -lmtct / 2, or 1.5 times lmtct on
        /// a reversed axis. With lmtct 800, draw data is shifted once its first pixel passes -400
        /// or 1200.
        /// </summary>
        private void DropOldSeriesData(IList<SeriesBaseXY> seriesList, double minValue)
        {
            if (seriesList == null)
            {
                return;
            }
            int count = seriesList.Count;
            if (count <= 0)
            {
                return;
            }
            float limitCoord = -(float)m_Chart.lmtct / 2f;
            if (m_bReversed)
            {
                limitCoord = 1.5f * m_Chart.lmtct;
            }

            Parallel.For(0, count, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, i =>
            {
                DropOldPointsOfSeries(seriesList[i], minValue, limitCoord);
            });
        }

        /// <summary>
        /// Decides per series whether to drop data and whether to shift draw data, then acts.
        /// Scrolling drops when the first point lies more than keep-level tenths of the range
        /// behind the minimum; with dropping off, it shifts draw data whose first pixel passed
        /// limitCoord. Triggering drops only data more than three ranges back and cuts at that
        /// line. Other modes mark data for dropping, which happens only when the view's drop
        /// options are on.
        /// </summary>
        private void DropOldPointsOfSeries(SeriesBaseXY series, double minValue, float limitCoord)
        {
            bool dropData = false;
            bool shiftData = false;

            if (m_enumScrollMode == XAxisScrollMode.Scrolling)
            {
                dropData = false;
                shiftData = false;
                if (m_Chart.m_viewXY.m_bDropOldSeriesData)
                {
                    if (series is PointLineSeries)
                    {
                        PointLineSeries pointLineSeries = series as PointLineSeries;
                        if (pointLineSeries.natwq > 0)
                        {
                            // Plain points and points with errors live in different arrays, so the
                            // first X is read from the array that the points type selects.
                            if (pointLineSeries.m_pointsType == PointsType.Points)
                            {
                                // Keep level is in tenths of the range: level 5 on range 100..200
                                // drops once the first X is below 100 - 50 = 50.
                                if (pointLineSeries.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
                                {
                                    dropData = true;
                                    shiftData = true;
                                }
                            }
                            else if (pointLineSeries.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
                            {
                                dropData = true;
                                shiftData = true;
                            }
                        }
                    }
                    else if (series is SampleDataSeries)
                    {
                        SampleDataSeries sampleDataSeries = series as SampleDataSeries;
                        // Sample data is tested by its first sample time stamp.
                        if (sampleDataSeries.m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * (sampleDataSeries.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            dropData = true;
                            shiftData = true;
                        }
                    }
                    else if (series is BlockSeriesBase)
                    {
                        BlockSeriesBase blockSeriesBase = series as BlockSeriesBase;
                        PointDouble2D firstPoint;
                        if (blockSeriesBase.uwnvk(0, out firstPoint) && m_Chart.m_viewXY.m_bDropOldSeriesData && firstPoint.X < m_dMinimum - (m_dMaximum - m_dMinimum) * (blockSeriesBase.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            dropData = true;
                            shiftData = true;
                        }
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeriesBase = series as HighLowSeriesBase;
                        if (highLowSeriesBase.natwq > 0 && highLowSeriesBase.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (highLowSeriesBase.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            dropData = true;
                            shiftData = true;
                        }
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries stockSeries = series as StockSeries;
                        if (0 < stockSeries.naukq && stockSeries.nvkef[0] < m_dMinimum - (m_dMaximum - m_dMinimum) * stockSeries.m_iScrollModePointsKeepLevel / 10.0)
                        {
                            dropData = true;
                            shiftData = true;
                        }
                    }
                }
                // With dropping off, data is kept and only the draw data that scrolled past
                // limitCoord is moved. Block series report no coordinate and are never shifted.
                if (!shiftData && !m_Chart.m_viewXY.m_bDropOldSeriesData)
                {
                    float firstCoord = 0f;
                    bool hasFirstCoord = false;
                    if (series is PointLineSeries)
                    {
                        hasFirstCoord = (series as PointLineSeries).GetCursorSnapYPos(this, out firstCoord);
                    }
                    else if (series is SampleDataSeries)
                    {
                        hasFirstCoord = (series as SampleDataSeries).GetCursorSnapYPos(this, out firstCoord);
                    }
                    else if (series is BlockSeriesBase)
                    {
                        hasFirstCoord = false;
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        hasFirstCoord = (series as HighLowSeriesBase).GetDrawDataEdgeCoordinate(this, out firstCoord);
                    }
                    if (hasFirstCoord)
                    {
                        // On a reversed axis the test looks right of the limit, otherwise left of
                        // it.
                        if (m_bReversed && firstCoord > limitCoord)
                        {
                            shiftData = true;
                        }
                        else if (!m_bReversed && firstCoord < limitCoord)
                        {
                            shiftData = true;
                        }
                    }
                }
                // Point line and sample data series clip their geometry at minValue, and high-low
                // series shift their draw data. Other types are left unchanged.
                if (shiftData)
                {
                    if (series is PointLineSeries)
                    {
                        (series as PointLineSeries).ClipGeometriesAtX(this, minValue);
                    }
                    else if (series is SampleDataSeries)
                    {
                        (series as SampleDataSeries).ClipGeometriesAtX(this, minValue);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        (series as HighLowSeriesBase).ShiftDrawDataToAxisPosition(this, minValue);
                    }
                }
            }
            else if (m_enumScrollMode == XAxisScrollMode.Triggering)
            {
                dropData = false;
                if (series is PointLineSeries)
                {
                    PointLineSeries pointLineSeries2 = series as PointLineSeries;
                    if (pointLineSeries2.natwq > 0)
                    {
                        if (pointLineSeries2.m_pointsType == PointsType.Points)
                        {
                            // Triggering keeps three ranges of history: range 100..200 drops once
                            // the first X is below 100 - 300 = -200.
                            if (pointLineSeries2.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                            {
                                dropData = true;
                            }
                        }
                        else if (pointLineSeries2.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                        {
                            dropData = true;
                        }
                    }
                }
                else if (series is SampleDataSeries)
                {
                    if ((series as SampleDataSeries).m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        dropData = true;
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    if ((series as BlockSeriesBase).uwnvw(0) < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        dropData = true;
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    HighLowSeriesBase highLowSeriesBase2 = series as HighLowSeriesBase;
                    if (highLowSeriesBase2.natwq > 0 && highLowSeriesBase2.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        dropData = true;
                    }
                }
                if (dropData)
                {
                    // The cut moves to the three-range line, so the three ranges before the
                    // minimum survive. The marker removal below uses the same value.
                    minValue = m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0;
                }
            }
            else
            {
                // Modes other than Scrolling and Triggering always mark for dropping. The drop
                // options below decide what is actually removed.
                dropData = true;
            }
            if (dropData)
            {
                // Each branch reads the first X before deleting, so the dropped-data event carries
                // the old start and the cut value.
                if (m_Chart.m_viewXY.m_bDropOldSeriesData)
                {
                    if (series is PointLineSeries)
                    {
                        PointLineSeries pointLineSeries3 = series as PointLineSeries;
                        double firstX = 0.0;
                        if (pointLineSeries3.m_points.Length != 0)
                        {
                            firstX = pointLineSeries3.m_points[0].X;
                        }
                        pointLineSeries3.DeletePointsBeforeX(minValue);
                        pointLineSeries3.RaiseOldDataDropped(firstX, minValue);
                    }
                    else if (series is SampleDataSeries)
                    {
                        SampleDataSeries sampleDataSeries2 = series as SampleDataSeries;
                        double firstX = sampleDataSeries2.m_dFirstSampleTimeStamp;
                        sampleDataSeries2.DeleteSamplesBeforeX(minValue, false);
                        sampleDataSeries2.RaiseOldDataDroppedEvent(firstX, minValue);
                    }
                    else if (series is SampleDataBlockSeries)
                    {
                        SampleDataBlockSeries sampleDataBlockSeries = series as SampleDataBlockSeries;
                        double firstX = sampleDataBlockSeries.m_dFirstSampleTimeStamp;
                        sampleDataBlockSeries.DeleteSamplesBeforeX(minValue, false);
                        sampleDataBlockSeries.RaiseOldDataDroppedEvent(firstX, minValue);
                    }
                    else if (series is LiteLineSeries)
                    {
                        LiteLineSeries liteLineSeries = series as LiteLineSeries;
                        double firstX = liteLineSeries.uwnvw(0);
                        liteLineSeries.DeletePointsBeforeX(minValue, false);
                        liteLineSeries.uwnvi(firstX, minValue);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeriesBase3 = series as HighLowSeriesBase;
                        double firstX = 0.0;
                        if (highLowSeriesBase3.m_points.Length != 0)
                        {
                            firstX = highLowSeriesBase3.m_points[0].X;
                        }
                        highLowSeriesBase3.DeletePointsBeforeX(minValue);
                        highLowSeriesBase3.RaiseOldDataDropped(firstX, minValue);
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries stockSeries2 = series as StockSeries;
                        double firstX = 0.0;
                        if (stockSeries2.m_aDataPoints != null && stockSeries2.m_aDataPoints.Length != 0)
                        {
                            // Stock points carry dates, so the first date is turned into an axis
                            // value for the event.
                            firstX = DateTimeToAxisValue(stockSeries2.m_aDataPoints[0].Date);
                        }
                        stockSeries2.DeletePointsBeforeX(minValue, this, true);
                        stockSeries2.RaiseOldDataDropped(firstX, minValue);
                    }
                }
                if (m_Chart.m_viewXY.m_bDropOldEventMarkers)
                {
                    // Only series types with their own marker list lose markers. Band, constant
                    // line, intensity grid and mesh, line collection and polygon series get none.
                    IList<SeriesEventMarker> list = null;
                    if (series is Band)
                    {
                        list = null;
                    }
                    else if (series is ConstantLine)
                    {
                        list = null;
                    }
                    else if (series is IntensityGridSeries)
                    {
                        list = null;
                    }
                    else if (series is IntensityMeshSeries)
                    {
                        list = null;
                    }
                    else if (series is LineCollection)
                    {
                        list = null;
                    }
                    else if (series is PolygonSeries)
                    {
                        list = null;
                    }
                    else if (series is SampleDataBlockSeries)
                    {
                        list = (series as SampleDataBlockSeries).m_listSeriesEventMarkers;
                    }
                    else if (series is StockSeries)
                    {
                        list = (series as StockSeries).m_listSeriesEventMarkers;
                    }
                    else if (series is PointLineSeriesBase)
                    {
                        list = (series as PointLineSeriesBase).m_listSeriesEventMarkers;
                    }
                    // Walks backwards so that removals keep the remaining indices valid. Each
                    // marker is taken out of the list before it is disposed.
                    for (int index = ((list != null) ? list.Count : 0) - 1; index >= 0; index--)
                    {
                        if (list[index].m_dXValue < minValue)
                        {
                            SeriesEventMarker seriesEventMarker = list[index];
                            list.RemoveAt(index);
                            ((IDisposable)seriesEventMarker).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the depth in pixels of the axis band: the larger of axis thickness and nib
        /// height, the longer visible tick, the label gap and label depth, and the title or units.
        /// The result is cached in m_clientSize and returned while not negative, so callers reset
        /// it to -1 to measure again. Label depth comes from m_fCachedExtent, which
        /// CalculateClientWidth raises while each label's width goes into m_listLabelWidths.
        /// </summary>
        internal float GetClientSize(ElvaRo.WinForms.Charting.Views.ViewXY.AxisLayout axisLayout, int axisIndex, double minValue, double maxValue, SizeCalculationDelegate sizeCalculation, int lengthPx, bool recalculate = false)
        {
            if (0f <= m_clientSize)
            {
                return m_clientSize;
            }
            TextBoxLook labelFont = m_labelsFont;
            float labelsSize = 0f;
            if (m_bLabelsVisible)
            {
                // Labels are measured again when no depth is cached, when no widths are stored, or
                // when recalculate is set. Only recalculate clears the old widths, so other passes
                // append to them.
                if ((m_fCachedExtent <= 0f || m_listLabelWidths.Count < 1) || recalculate)
                {
                    if (recalculate)
                    {
                        m_listLabelWidths.Clear();
                    }
                    double[] divLabelValues = GetDivLabelValuesByDivSpacing(minValue, maxValue, 0, lengthPx);
                    if (divLabelValues != null)
                    {
                        int labelCount = divLabelValues.Length;
                        for (int i = 0; i < labelCount; i++)
                        {
                            double val = divLabelValues[i];
                            // Text from DoFormatLabelValue wins; an empty result falls back to
                            // page 0's formats.
                            string text = DoFormatLabelValue(val);
                            if (text == null || text.Length == 0)
                            {
                                text = FormatAxisValue(val, m_measureInfo.vumtb.wpasd, m_measureInfo.vumtb.wpasc, true);
                            }
                            m_listLabelWidths.Add(CalculateClientWidth(text, labelFont, sizeCalculation));
                        }
                        // End-point labels measure the minimum and maximum with their own
                        // end-point formats and go at the two ends of the width list.
                        if (m_bEndPointLabelsVisible)
                        {
                            string text = DoFormatLabelValue(minValue);
                            if (string.IsNullOrEmpty(text))
                            {
                                string format = GetAxisEndPointLabelFormat(minValue);
                                text = FormatAxisValue(minValue, m_measureInfo.vumtb.wpasd, format, true);
                            }
                            m_listLabelWidths.Insert(0, CalculateClientWidth(text, labelFont, sizeCalculation));
                            text = DoFormatLabelValue(maxValue);
                            if (string.IsNullOrEmpty(text))
                            {
                                string format2 = GetAxisEndPointLabelFormat(maxValue);
                                text = FormatAxisValue(maxValue, m_measureInfo.vumtb.wpasd, format2, true);
                            }
                            m_listLabelWidths.Add(CalculateClientWidth(text, labelFont, sizeCalculation));
                        }
                    }
                    else
                    {
                        // With no tick values the depth becomes 0, so labels add nothing. A later
                        // measurement, once m_clientSize is reset, tries again because the cached
                        // depth is not positive.
                        m_fCachedExtent = 0f;
                    }
                }
                labelsSize = m_fCachedExtent;
                if (m_bCustomTicksEnabled)
                {
                    // Custom ticks add their longest tick length on top of the label depth.
                    labelsSize += GetCustomAxisMaxTickLength();
                }
            }
            if (m_title != null && m_title.m_bVisible)
            {
                // The title is measured once and kept in m_fCachedSize until something resets it
                // below 0.
                if (m_title.m_fCachedSize < 0f)
                {
                    m_title.m_fCachedSize = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, sizeCalculation).Height;
                    // Extra room of five times the base-10 logarithm of the font size: size 10
                    // adds 5, and size 100 adds 10.
                    m_title.m_fLayoutValue = (float)Math.Log(m_title.m_font.Size, 10.0) * 5f;
                    m_title.m_fCachedSize += m_title.m_fLayoutValue;
                }
                m_titleSize = m_title.m_fCachedSize;
            }
            else
            {
                m_titleSize = 0f;
            }
            if (m_units != null && m_units.m_bVisible)
            {
                if (m_units.m_fCachedSize < 0f)
                {
                    m_units.m_fCachedSize = AxisBase.CalculateSizeOfString(m_units.m_strTitleText, m_units.m_font, m_units.m_dAngle, sizeCalculation).Height;
                }
                m_unitsSize = m_units.m_fCachedSize;
            }
            else
            {
                m_unitsSize = 0f;
            }
            int majorTickLength = 0;
            if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
            {
                // Far ticks stick out fully and Center ones by half, so a 9-pixel tick counts 4.
                // Other alignments add nothing.
                if (m_majorTickStyle.Alignment == Alignment.Far)
                {
                    majorTickLength = m_majorTickStyle.m_iLineLength;
                }
                else if (m_majorTickStyle.Alignment == Alignment.Center)
                {
                    majorTickLength = m_majorTickStyle.m_iLineLength / 2;
                }
                else
                {
                    majorTickLength = 0;
                }
            }
            int minorTickLength = 0;
            if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible)
            {
                if (m_minorTickStyle.Alignment == Alignment.Far)
                {
                    minorTickLength = m_minorTickStyle.m_iLineLength;
                }
                else if (m_minorTickStyle.Alignment == Alignment.Center)
                {
                    minorTickLength = m_minorTickStyle.m_iLineLength / 2;
                }
                else
                {
                    minorTickLength = 0;
                }
            }
            // Example: tick 6, label gap 3 and label depth 14 give 6 + 3 + 14 = 23 before any
            // title.
            double size = Math.Max(majorTickLength, minorTickLength);
            if (0f < labelsSize)
            {
                size += m_dLabelTickGap + labelsSize;
            }
            // With title auto-placement off, the title may need more room than the stacked sum.
            // That depends on the axis side, the title's vertical alignment and whether the axis
            // is the outermost one, and size becomes the larger of the two.
            if (axisLayout != null && !axisLayout.m_bXAxisTitleAutoplacement)
            {
                float titleOrUnitsSize = Math.Max(m_titleSize, m_unitsSize);
                // AllBottom simply adds the taller of the title and the units.
                if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom)
                {
                    size += titleOrUnitsSize;
                }
                else
                {
                    bool topSide;
                    // Side of the axis: AllTop puts it on top, TopThenBottom puts even indices on
                    // top, and BottomThenTop puts odd ones on top. Anything else is the bottom.
                    if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop)
                    {
                        topSide = true;
                    }
                    else if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex % 2 == 0)
                    {
                        topSide = true;
                    }
                    else if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop)
                    {
                        topSide = axisIndex % 2 == 1;
                    }
                    else
                    {
                        topSide = false;
                    }
                    if (topSide)
                    {
                        // Outermost on the top side means index 0 for AllTop, AllBottom and
                        // TopThenBottom, and index 1 for BottomThenTop.
                        bool outermost = (((axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0) || (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 0 || axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 1));
                        if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            size = Math.Max(size, m_title.m_iDistanceFromAxis + m_title.m_fCachedSize);
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
                        {
                            if (outermost)
                            {
                                // A centred title on the outermost axis needs only half its size
                                // past the ticks and gap, while inner axes need all of it. Tick 6,
                                // gap 3 and title 20 give 19 or 29.
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.m_fCachedSize / 2f);
                            }
                            else
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.m_fCachedSize);
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom && !outermost)
                        {
                            // Reached only for an inner axis with a bottom-aligned title on the
                            // top side.
                            size = Math.Max(size, m_title.m_iDistanceFromAxis + m_title.m_fCachedSize);
                        }
                    }
                    else
                    {
                        // Outermost on the bottom side means index 0 for AllTop, AllBottom and
                        // BottomThenTop, and index 1 for TopThenBottom.
                        bool outermost = (((axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0) || (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 0 || axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 1));
                        if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            // Mirrors the top side: a top-aligned title on the bottom side counts
                            // only on an inner axis.
                            if (!outermost)
                            {
                                size = Math.Max(size, m_title.m_iDistanceFromAxis + m_title.m_fCachedSize);
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
                        {
                            if (outermost)
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.m_fCachedSize / 2f);
                            }
                            else
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.m_fCachedSize);
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            // A bottom-aligned title on the bottom side always counts its distance
                            // and size.
                            size = Math.Max(size, m_title.m_iDistanceFromAxis + m_title.m_fCachedSize);
                        }
                    }
                }
            }
            else
            {
                // With auto-placement, the taller of the title and the units is simply added.
                size += Math.Max(m_titleSize, m_unitsSize);
            }
            double axisSize = (float)m_dAxisThickness;
            // Base of the band: thickness 2 and nib height 3 give 3, and the sum above is added to
            // it.
            axisSize = Math.Max(axisSize, m_scaleNib.m_size.m_dHeight);
            axisSize += size;
            m_clientSize = (float)axisSize;
            return m_clientSize;
        }

        /// <summary>
        /// Returns the horizontal width of a text box rotated by angleWanted degrees, rounded up.
        /// With no delegate the box is empty and the result is 0. The angle is wrapped to 0..360
        /// and folded into 0..90, swapping width and height in the second and fourth quarters; then
        /// the width is w cos a + h sin a.
        /// </summary>
        internal static float CalculateClientWidth(string string_, TextBoxLook textBoxLook, double angleWanted, SizeCalculationDelegate delegate_)
        {
            RectangleRD rectangleRD = RectangleRD.Empty;
            if (delegate_ != null)
            {
                rectangleRD = delegate_(string_, textBoxLook);
            }
            float height = rectangleRD.Height;
            float width = rectangleRD.Width;
            // Wrapping turns -30 into 330, which folds to 60 with the sides swapped.
            double angle = angleWanted % 360.0;
            if (angle < 0.0)
            {
                angle += 360.0;
            }
            if (!(angle <= 90.0))
            {
                if (angle <= 180.0)
                {
                    float swap = height;
                    height = width;
                    width = swap;
                    angle -= 90.0;
                }
                else if (angle <= 270.0)
                {
                    angle -= 180.0;
                }
                else
                {
                    float swap = height;
                    height = width;
                    width = swap;
                    angle -= 270.0;
                }
            }
            angle = MathRoutines.DegreesAsRadians(angle);
            double sin = Math.Sin(angle);
            double cos = Math.Cos(angle);
            // Example: a 40 by 10 box at 30 degrees gives ceil(34.64 + 5) = 40. At 120 degrees it
            // folds to 30 with the sides swapped, giving ceil(8.66 + 20) = 29.
            return (float)Math.Ceiling(width * cos + height * sin);
        }

        /// <summary>
        /// Returns the tick values for a range on page 0 or 1 and, along the way, sets
        /// m_iLabelsDimensionsOnAxis and that page's formats. Automatic spacing on a linear axis
        /// without custom ticks goes through GetDivLabelValues. Otherwise the values are the
        /// in-range custom ticks, the logarithmic major ticks or CalculateMajorTicks. It reads
        /// m_Chart without a null check.
        /// </summary>
        internal double[] GetDivLabelValuesByDivSpacing(double minValue, double maxValue, int groupIndex, int lengthPx)
        {
            bool isLogarithmic = m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Logarithmic;
            double[] result = null;
            // Measured first, because the spacing in GetDivLabelValues divides the length by this
            // label size.
            m_iLabelsDimensionsOnAxis = CalculateLabelFontHeightPlusMargins(m_Chart.lmtik);
            TextMeasureInfo.MeasGroupFormatInfo measGroupFormatInfo = null;
            if (groupIndex == 0)
            {
                measGroupFormatInfo = m_measureInfo.vumtb;
            }
            else
            {
                measGroupFormatInfo = m_measureInfo.vumtc;
            }
            // Formats start from the user's formats on every call, so an automatic format from an
            // earlier pass does not linger.
            measGroupFormatInfo.wpasc = m_strLabelsNumberFormat;
            measGroupFormatInfo.wpasd = m_strLabelsTimeFormat;
            if (m_bAutoDivSpacing && !isLogarithmic && !m_bCustomTicksEnabled)
            {
                result = GetDivLabelValues(lengthPx, groupIndex, out measGroupFormatInfo.wpasb, minValue, maxValue);
                // With automatic formatting, the format found with the ticks replaces the time
                // format on time and date axes and the number format on other axes.
                if (m_bAutoFormatLabels)
                {
                    if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                    {
                        measGroupFormatInfo.wpasd = measGroupFormatInfo.wpasb;
                    }
                    else
                    {
                        measGroupFormatInfo.wpasc = measGroupFormatInfo.wpasb;
                    }
                }
                else
                {
                    measGroupFormatInfo.wpasc = m_strLabelsNumberFormat;
                    measGroupFormatInfo.wpasd = m_strLabelsTimeFormat;
                }
            }
            else
            {
                // Custom ticks: the values inside the closed range are kept in list order, and
                // none inside leaves the result null.
                if (m_bCustomTicksEnabled && 0 < m_listSortedCustomAxisTicks.Count)
                {
                    List<CustomAxisTick> listCustomTicks = m_listSortedCustomTicks;
                    int customTicksCount = listCustomTicks.Count;
                    double[] valArray = new double[customTicksCount];
                    int valueCount = 0;

                    for (int i = 0; i < customTicksCount; i++)
                    {
                        double value = listCustomTicks[i].m_dValue;
                        if (minValue <= value && value <= maxValue)
                        {
                            valArray[valueCount++] = value;
                        }
                    }
                    if (0 < valueCount)
                    {
                        // Trimmed only when some ticks fell outside: 5 ticks with 3 inside give a
                        // 3-element array.
                        if (valueCount != customTicksCount)
                        {
                            Array.Resize(ref valArray, valueCount);
                        }
                        result = valArray;
                    }
                }
                else if (isLogarithmic)
                {
                    result = CalculateMajorTicksLog();
                }
                else
                {
                    result = CalculateMajorTicks(minValue, maxValue, lengthPx);
                }
                if (m_bAutoFormatLabels)
                {
                    if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Logarithmic)
                    {
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        {
                            // Logarithmic axes get their format from
                            // CalculateAutolabelsFormatForLogAxis, independent of the tick values.
                            measGroupFormatInfo.wpasd = CalculateAutolabelsFormatForLogAxis();
                        }
                        else
                        {
                            measGroupFormatInfo.wpasc = CalculateAutolabelsFormatForLogAxis();
                        }
                    }
                    else
                    {
                        // The format comes from the average step, with at least 2 ticks assumed.
                        // Range 0..10 with 6 ticks gives a step of 2, while no ticks give a step
                        // of 10.
                        int divCount = 2;
                        if (result != null)
                        {
                            divCount = result.Length;
                        }
                        if (divCount < 2)
                        {
                            divCount = 2;
                        }
                        double axisMin = 0.0;
                        CalculateAutolabelsFormat((maxValue - minValue) / (divCount - 1), ref measGroupFormatInfo.wpasb, ref axisMin, double.NaN);
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        {
                            measGroupFormatInfo.wpasd = measGroupFormatInfo.wpasb;
                        }
                        else
                        {
                            measGroupFormatInfo.wpasc = measGroupFormatInfo.wpasb;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Prepares a touch zoom. It stores in m_dTouchV1 and m_dTouchV2 the axis values under the
        /// start and current points, and in navcy whether the current point is nearer the pixel of
        /// m_dStoredMin. AdjustValuesByZoomingRectangle reads all three, so this runs first.
        /// Nothing happens while zooming is disabled.
        /// </summary>
        internal void SetPanningDataValues(PointFloat panStartPoint, PointFloat panCurrentPoint)
        {
            if (m_bZoomingEnabled)
            {
                TouchZoomStart();
                // With breaks, the values come from CoordToBeginAxisValue, which also maps pixels
                // in gaps and outside the plot. The stored minimum is placed with byScale, so it
                // has a pixel even inside a break.
                if (HasScales())
                {
                    float coord = ValueToCoordF(m_dStoredMin, true, null);
                    navcy = Math.Abs(coord - panCurrentPoint.X) < Math.Abs(coord - panStartPoint.X);
                    m_dTouchV1 = CoordToBeginAxisValue((int)panStartPoint.X);
                    m_dTouchV2 = CoordToBeginAxisValue((int)panCurrentPoint.X);
                    return;
                }
                float coord2 = ValueToCoordF(m_dStoredMin, false, null);
                navcy = Math.Abs(coord2 - panCurrentPoint.X) < Math.Abs(coord2 - panStartPoint.X);
                // Without breaks, a plain pixel conversion without range validation is used, so
                // points beyond the plot extrapolate.
                CoordToValuePx((int)panStartPoint.X, out m_dTouchV1, false);
                CoordToValuePx((int)panCurrentPoint.X, out m_dTouchV2, false);
            }
        }

        /* Adjust the axis according to zooming rectangle */
        internal void AdjustValuesByZoomingRectangle(PointFloat panStartPoint, PointFloat panCurrentPoint, PointFloat zoomRectStartPoint, PointFloat zoomRectEndpoint)
        {
            // Sets m_dBeforeZoomMin and m_dBeforeZoomMax for a touch zoom. The stored range is
            // scaled by the pan length over the zoom rectangle length, and the new minimum is
            // chosen so that the touch value picked by navcy stays under its point. Logarithmic
            // axes do the same on exponents. Nothing happens while zooming is disabled.
            if (m_bZoomingEnabled)
            {
                ViewXY viewXY = (m_Parent as ViewXY);
                double range;
                if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
                {
                    range = m_dStoredMax - m_dStoredMin;
                }
                else
                {
                    range = Math.Log(m_dStoredMax, m_dLogBase) - Math.Log(m_dStoredMin, m_dLogBase);
                }
                double panLength = Math.Abs(panStartPoint.X - panCurrentPoint.X);
                double zoomLength = Math.Abs(zoomRectStartPoint.X - zoomRectEndpoint.X);
                // Lengths under one pixel count as one, so a tap neither divides by zero nor
                // collapses the range.
                if (panLength < 1.0)
                {
                    panLength = 1.0;
                }
                if (zoomLength < 1.0)
                {
                    zoomLength = 1.0;
                }
                // Stored range 100, a 50-pixel pan and a 200-pixel rectangle give a new range of
                // 25.
                double newRange = range * (panLength / zoomLength);
                double widthPx = m_Chart.lmtct - viewXY.m_iMarginRight - viewXY.m_iMarginLeft - 2.0;
                if (m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Linear)
                {
                    double pixelsPerValue = widthPx / newRange;
                    if (m_bReversed)
                    {
                        // Reversed axes measure from the last plot pixel instead of the first.
                        double rightEdge = m_Chart.lmtct - viewXY.m_iMarginRight - 1.0;
                        if (navcy)
                        {
                            m_dBeforeZoomMin = (panCurrentPoint.X - rightEdge + pixelsPerValue * m_dTouchV2) / pixelsPerValue;
                        }
                        else
                        {
                            m_dBeforeZoomMin = (panStartPoint.X - rightEdge + pixelsPerValue * m_dTouchV1) / pixelsPerValue;
                        }
                    }
                    else
                    {
                        // Solving for the minimum puts the touch value at the touch pixel: left
                        // edge 51, 4 pixels per value and value 30 at pixel 91 give 30 - 40 / 4 =
                        // 20.
                        double leftEdge = viewXY.m_iMarginLeft + 1.0;
                        if (navcy)
                        {
                            m_dBeforeZoomMin = (leftEdge + pixelsPerValue * m_dTouchV2 - panCurrentPoint.X) / pixelsPerValue;
                        }
                        else
                        {
                            m_dBeforeZoomMin = (leftEdge + pixelsPerValue * m_dTouchV1 - panStartPoint.X) / pixelsPerValue;
                        }
                    }
                    m_dBeforeZoomMax = m_dBeforeZoomMin + newRange;
                }
                else
                {
                    double logMin;
                    if (m_bReversed)
                    {
                        double rightEdge = m_Chart.lmtct - viewXY.m_iMarginRight - 1.0;
                        if (navcy)
                        {
                            // Same anchoring on exponents, with m_dLogBase as the logarithm base.
                            // newRange is an exponent span here.
                            logMin = newRange * (panCurrentPoint.X - rightEdge + widthPx * Math.Log(m_dTouchV2, m_dLogBase) / newRange) / widthPx;
                        }
                        else
                        {
                            logMin = newRange * (panStartPoint.X - rightEdge + widthPx * Math.Log(m_dTouchV1, m_dLogBase) / newRange) / widthPx;
                        }
                    }
                    else
                    {
                        double leftEdge = viewXY.m_iMarginLeft + 1.0;
                        if (navcy)
                        {
                            logMin = newRange * (panCurrentPoint.X - leftEdge - widthPx * Math.Log(m_dTouchV2, m_dLogBase) / newRange) / (0.0 - widthPx);
                        }
                        else
                        {
                            logMin = newRange * (panStartPoint.X - leftEdge - widthPx * Math.Log(m_dTouchV1, m_dLogBase) / newRange) / (0.0 - widthPx);
                        }
                    }
                    m_dBeforeZoomMin = Math.Pow(m_dLogBase, logMin);
                    m_dBeforeZoomMax = Math.Pow(m_dLogBase, logMin + newRange);
                }
                // An inverted or empty result gets the minimum width cdMinRange. If adding it
                // leaves the two values equal, FixMinMaxValues separates them.
                if (m_dBeforeZoomMax <= m_dBeforeZoomMin)
                {
                    m_dBeforeZoomMax = m_dBeforeZoomMin + cdMinRange;
                }
                if (m_dBeforeZoomMax == m_dBeforeZoomMin)
                {
                    AxisBase.FixMinMaxValues(ref m_dBeforeZoomMin, ref m_dBeforeZoomMax, true);
                }
            }
        }

        /// <exclude/>
        public override string ToString()
        {
            return gtbbp.ljpln(51008);
        }

        /// <summary>
        /// Re-parents the title, units, triggering and working scale breaks after the base call.
        /// The result is true if any of these calls returned true.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool result = base.ChangeParentChartNode(owner);
            if (m_title != null)
            {
                result |= m_title.ChangeParentChartNode(this);
            }
            if (m_units != null)
            {
                result |= m_units.ChangeParentChartNode(this);
            }
            if (m_triggering != null)
            {
                result |= m_triggering.ChangeParentChartNode(this);
            }
            if (m_listScaleBreaks != null)
            {
                IList<ScaleBreak> scaleBreaks = m_listScaleBreaks;
                foreach (ScaleBreak scaleBreak in scaleBreaks ?? Enumerable.Empty<ScaleBreak>())
                {
                    if (scaleBreak != null)
                    {
                        result |= scaleBreak.ChangeParentChartNode(this);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects in-range custom values for ticks (ticks true) or for grid lines (ticks false),
        /// with their lengths and colours. With custom ticks disabled it returns null and leaves
        /// the outputs alone. visible keeps one flag per source entry and is not trimmed, while
        /// values, lengths and colours hold only the kept entries.
        /// </summary>
        internal double[] GetCustomTicksPositions(double minValue, double maxValue, ref bool[] visible, ref double[] lengths, ref int[] colors, bool useDip, bool ticks, ref double maxLength)
        {
            double[] result = null;
            if (m_bCustomTicksEnabled)
            {
                colors = null;
                double value;
                int valueCount = 0;
                int colorIndex = 0;
                if (ticks)
                {
                    List<CustomAxisTick> tickList = m_listSortedCustomTicks;
                    int count = tickList.Count;
                    double[] values = new double[count];
                    visible = new bool[count];
                    lengths = new double[count];
                    // Two colour entries per tick, both the same ARGB value.
                    colors = new int[count * 2];
                    for (int i = 0; i < count; i++)
                    {
                        visible[i] = tickList[i].m_bVisible;
                        if (visible[i])
                        {
                            if (tickList[i].m_style == CustomTickStyle.TickAndGrid || tickList[i].m_style == CustomTickStyle.Tick)
                            {
                                // The length and maxLength are taken before the range test. So
                                // maxLength also covers visible tick entries outside the range,
                                // and an out-of-range entry's length slot is overwritten by the
                                // next kept one.
                                lengths[valueCount] = tickList[i].m_iLength;
                                maxLength = Math.Max(lengths[valueCount], maxLength);
                                value = tickList[i].m_dValue;
                                if (minValue <= value && value <= maxValue)
                                {
                                    values[valueCount++] = value;
                                    colors[colorIndex] = tickList[i].natja.ToArgb();
                                    colors[colorIndex + 1] = colors[colorIndex];
                                    colorIndex += 2;
                                }
                            }
                        }
                    }
                    if (valueCount != count)
                    {
                        Array.Resize(ref values, valueCount);
                        Array.Resize(ref lengths, valueCount);
                        Array.Resize(ref colors, valueCount * 2);
                    }
                    result = values;
                }
                else
                {
                    List<CustomAxisTick> gridList = m_listSortedCustomGrids;
                    int count2 = gridList.Count;
                    lengths = new double[count2];
                    double[] values2 = new double[count2];
                    visible = new bool[count2];
                    colors = new int[count2];
                    for (int j = 0; j < count2; j++)
                    {
                        visible[j] = gridList[j].m_bVisible;
                        if (visible[j])
                        {
                            if (gridList[j].m_style == CustomTickStyle.TickAndGrid || gridList[j].m_style == CustomTickStyle.Grid)
                            {
                                colors[valueCount] = gridList[j].natja.ToArgb();
                                value = gridList[j].m_dValue;
                                if (minValue <= value && value <= maxValue)
                                {
                                    values2[valueCount++] = value;
                                }
                            }
                        }
                    }
                    if (valueCount != count2)
                    {
                        Array.Resize(ref values2, valueCount);
                        Array.Resize(ref colors, valueCount);
                    }
                    result = values2;
                }
            }
            return result;
        }

        internal int[] GetGridLineColors(ElvaRo.RenderingDefinitions.PointFloat[] points, int[] lineColors, bool[] visible, ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY view, int height, int width, GridOptions gridOptions)
        {
            int[] result = null;
            if (points == null || width <= 0 || height <= 0)
            {
                return null;
            }
            int pointCount = points.Length;
            int index = 0;
            float top = 0f;
            float bottom = 0f;
            top = view.m_iMarginTop;
            bottom = height - view.m_iMarginBottom;
            int segmentsPerPattern = 1;
            int patternLength = 5;
            int patternCount = 1;
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                segmentsPerPattern = 1;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                segmentsPerPattern = 1;
                patternLength = 4;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                segmentsPerPattern = 2;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                segmentsPerPattern = 1;
                patternLength = 2;
                patternLength *= gridOptions.m_iPatternScale;
                patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
            }
            else
            {
                segmentsPerPattern = 1;
                patternCount = 1;
            }
            int segmentCount = patternCount * segmentsPerPattern;
            int lineCount = pointCount / 2;
            if (lineCount != 0 && lineCount * segmentCount * 2 > 0)
            {
                result = new int[lineCount * segmentCount * 2];
                int color = 0;
                for (int line = 0; line < lineCount && line < lineColors.Length; line++)
                {
                    color = lineColors[line];
                    for (int j = 0; j < segmentCount * 2; j++)
                    {
                        result[index] = color;
                        index++;
                    }
                }
            }
            return result;
        }

        internal void CalculateAreas(int width, int height, int marginLeft, int marginTop, int marginRight, int marginBottom)
        {
            if (m_measureInfo == null)
            {
                m_measureInfo = new TextMeasureInfo();
            }
            m_measureInfo.lhcuz();
            m_listAreaRects.Clear();
            m_listLabelWidths.Clear();
            m_mainLayerIndex = -1;
            double range = m_dMaximum - m_dMinimum;
            if (range <= 0.0)
            {
                return;
            }
            int layerCount = 1;
            m_mainLayerIndex = 0;
            if (m_listScaleBreaks == null || m_listScaleBreaks.Count < 1 || m_enumScrollMode != XAxisScrollMode.None)
            {
                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    double sweepingGap = m_dSweepingGapPercents * range / 100.0;
                    if (m_dScrollPos > m_dMaximum - sweepingGap)
                    {
                        layerCount = 2;
                    }
                }
                m_measureInfo.vumsz.Clear();
                Lcal area = new Lcal();
                area.oqoio = m_dMinimum;
                area.oqoip = m_dMaximum;
                area.oqoit = new RectangleRD(marginLeft, marginTop, width - marginLeft - marginRight, height - marginTop - marginBottom);
                area.oqoiq = nnmeo(area.oqoio);
                area.oqoir = nnmeo(area.oqoip);
                m_measureInfo.vumsz.Add(area);
                m_listAreaRects.Add(area.oqoit);
                m_measureInfo.vumtb.wpasc = m_strLabelsNumberFormat;
                m_measureInfo.vumtb.wpasd = m_strLabelsTimeFormat;
                area.oqoiv = GetDivLabelValuesByDivSpacing(m_dMinimum, m_dMaximum, 0, (int)area.oqoit.Width);
                GetClientSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), area.oqoio, area.oqoip, m_Chart.lmtgt, (int)area.oqoit.Width, true);
                m_measureInfo.vumtb.wpasf = (width - 1 - marginLeft - marginRight) / range;
                if (layerCount == 2)
                {
                    Lcal splitArea = new Lcal();
                    splitArea.oqoio = m_dMinimum + range;
                    splitArea.oqoip = m_dMaximum + range;
                    splitArea.oqoit = area.oqoit;
                    splitArea.oqoiq = nnmeo(splitArea.oqoio);
                    splitArea.oqoir = nnmeo(splitArea.oqoip);
                    splitArea.esqop = true;
                    m_measureInfo.vumta.Add(splitArea);
                    m_listAreaRects.Add(area.oqoit);
                    splitArea.oqoiv = GetDivLabelValuesByDivSpacing(splitArea.oqoio, splitArea.oqoip, 1, (int)splitArea.oqoit.Width);
                    m_clientSize = -1f;
                    m_fCachedExtent = -1f;
                    GetClientSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), area.oqoio, area.oqoip, m_Chart.lmtgt, (int)area.oqoit.Width, false);
                    m_measureInfo.vumtc.wpasc = m_measureInfo.vumtb.wpasc;
                    m_measureInfo.vumtc.wpasd = m_measureInfo.vumtb.wpasd;
                    m_measureInfo.vumtc.wpasf = m_measureInfo.vumtb.wpasf;
                }
                else
                {
                    area.esqop = true;
                }
                m_activeFormatInfo = m_measureInfo.vumtb;
                m_mainArea = area;
                return;
            }
            if (m_listScaleBreaks != null)
            {
                IList<ScaleBreak> scaleBreaks = m_listScaleBreaks;
                foreach (ScaleBreak scaleBreak in scaleBreaks ?? Enumerable.Empty<ScaleBreak>())
                {
                    if (scaleBreak != null)
                    {
                        scaleBreak.ChangeParentChartNode(this);
                    }
                }
            }
            List<ScaleBreak> extraScaleBreaks = null;
            double visibleRange = range;
            double gapsTotal = 0.0;
            m_measureInfo.vumsz = GetAreasForYLabelsAndXTicksForBrokenAxis(m_dMinimum, m_dMaximum, out extraScaleBreaks, out visibleRange, out gapsTotal);
            if (m_measureInfo.vumsz == null || m_measureInfo.vumsz.Count < 1)
            {
                if (extraScaleBreaks != null)
                {
                    ExtensionsClass.DisposeAllAndClear(extraScaleBreaks);
                }
                return;
            }
            if (visibleRange != 0.0)
            {
                m_measureInfo.vumtb.wpasf = (width - 1 - gapsTotal - marginLeft - marginRight) / visibleRange;
            }
            else
            {
                visibleRange = m_dMaximum - m_dMinimum;
                if (visibleRange != 0.0)
                {
                    m_measureInfo.vumtb.wpasf = (width - 1 - marginLeft - marginRight) / visibleRange;
                }
                if (extraScaleBreaks != null)
                {
                    ExtensionsClass.DisposeAllAndClear(extraScaleBreaks);
                }
                return;
            }
            if (extraScaleBreaks != null && m_measureInfo.vumsz != null)
            {
                float beginGap = 0.0f;
                float endGap = 0.0f;
                float gaps = CalculateScaleBreakGaps(m_dMinimum, m_dMaximum, extraScaleBreaks, out beginGap, out endGap);
                m_measureInfo.vumtb.wpase = double.MinValue;
                m_measureInfo.vumtb.wpasf = 0.0;
                if (visibleRange != 0.0)
                {
                    m_measureInfo.vumtb.wpasf = (width - 1 - gaps - marginLeft - marginRight) / visibleRange;
                }
                float leftStart = beginGap + marginLeft;
                float rightEnd = width - endGap - marginRight;
                float areaHeight = height;
                float areaTop = 0f;
                double currentValue = m_dMinimum;
                double currentLog = m_dLogMinimum = nnmeo(m_dMinimum);
                double maxLog = m_dLogMaximum = nnmeo(m_dMaximum);
                int searchIndex = 0;
                CalculateAreasForScaleBreaks1(width, ref leftStart, ref rightEnd, areaHeight, areaTop, ref currentValue, ref currentLog, maxLog, ref searchIndex, m_measureInfo.vumtb.wpasf, m_measureInfo.vumsz);
                width = (int)(rightEnd - leftStart);
                CalculateAreasForScaleBreaks2(ref width, ref leftStart, ref rightEnd, areaHeight, areaTop, ref currentValue, currentLog, maxLog, searchIndex, m_measureInfo.vumtb.wpasf, m_measureInfo.vumsz);
                TextMeasureInfo.MeasGroupFormatInfo measGroupFormatInfo = null;
                measGroupFormatInfo = m_measureInfo.vumtb;
                Lcal widestArea = null;
                if (!m_bCustomTicksEnabled)
                {
                    measGroupFormatInfo.wpase = double.MinValue;
                    foreach (Lcal candidate in m_measureInfo.vumsz)
                    {
                        if (widestArea == null || widestArea.oqoit.Width <= candidate.oqoit.Width)
                        {
                            widestArea = candidate;
                        }
                    }
                    widestArea.oqoiv = GetDivLabelValuesByDivSpacing(widestArea.oqoio, widestArea.oqoip, 0, (int)widestArea.oqoit.Width);
                    m_clientSize = -1f;
                    m_fCachedExtent = -1f;
                    GetClientSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), widestArea.oqoio, widestArea.oqoip, m_Chart.lmtgt, (int)widestArea.oqoit.Width, true);
                }
                foreach (Lcal otherArea in m_measureInfo.vumsz)
                {
                    m_listAreaRects.Add(otherArea.oqoit);
                    if (otherArea != widestArea)
                    {
                        m_clientSize = -1f;
                        m_fCachedExtent = -1f;
                        GetClientSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), otherArea.oqoio, otherArea.oqoip, m_Chart.lmtgt, (int)otherArea.oqoit.Width, false);
                        if (!m_bCustomTicksEnabled)
                        {
                            otherArea.oqoiv = GetDivLabelValuesByDivSpacing(otherArea.oqoio, otherArea.oqoip, 0, (int)otherArea.oqoit.Width);
                        }
                        else
                        {
                            otherArea.oqoiv = null;
                        }
                    }
                }
            }
            else
            {
                m_measureInfo.vumsz.Clear();
                Lcal singleArea = new Lcal();
                singleArea.oqoio = m_dMinimum;
                singleArea.oqoip = m_dMaximum;
                singleArea.oqoiq = nnmeo(singleArea.oqoio);
                singleArea.oqoir = nnmeo(singleArea.oqoip);
                singleArea.oqoit = new RectangleRD(marginLeft + 1, marginTop + 1, width - marginRight - marginLeft, height - marginTop - marginBottom);
                m_listAreaRects.Add(singleArea.oqoit);
                double[] divPositions = GetDivLabelValuesByDivSpacing(m_dMinimum, m_dMaximum, 0, width - marginLeft - marginRight);
                if (divPositions != null && divPositions.Length != 0)
                {
                    singleArea.oqoiv = divPositions;
                }
                else
                {
                    singleArea.oqoiv = null;
                }
                m_clientSize = -1f;
                m_fCachedExtent = -1f;
                GetClientSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), m_dMinimum, m_dMaximum, m_Chart.lmtgt, (int)singleArea.oqoit.Width, true);
                m_measureInfo.vumsz.Add(singleArea);
            }
            if (extraScaleBreaks != null)
            {
                ExtensionsClass.DisposeAllAndClear(extraScaleBreaks);
            }
        }

        private void CalculateAreasForScaleBreaks2(ref int lengthPx, ref float left, ref float right, float areaHeight, float areaTop, ref double currentValue, double currentLog, double maxLog, int startIndex, double pixelsPerValue, List<Lcal> areas)
        {
            for (int i = startIndex; i < areas.Count; i++)
            {
                RectangleRD areaRect;
                areaRect = default(RectangleRD);
                areaRect.Y = areaTop;
                areaRect.Height = areaHeight;
                areaRect.Width = (float)Math.Floor((areas[i].oqoip - currentValue) * pixelsPerValue + 0.5);
                if (m_bReversed)
                {
                    areaRect.X = right - areaRect.Width;
                    right = areaRect.X;
                }
                else
                {
                    areaRect.X = left;
                    if (i == areas.Count - 1)
                    {
                        areaRect.Width = right - areaRect.X;
                    }
                }
                areas[i].oqoit = areaRect;
                if (0 > areas[i].oqois)
                {
                    break;
                }
                if (m_bReversed)
                {
                    right -= (float)m_listScaleBreaks[areas[i].oqois].m_dGap;
                }
                else
                {
                    left += (float)m_listScaleBreaks[areas[i].oqois].m_dGap + areaRect.Width;
                }
                currentValue = m_listScaleBreaks[areas[i].oqois].m_dEnd;
                lengthPx = (int)(right - left);
            }
        }

        private void CalculateAreasForScaleBreaks1(int lengthPx, ref float left, ref float right, float areaHeight, float areaTop, ref double currentValue, ref double currentLog, double maxLog, ref int startIndex, double pixelsPerValue, List<Lcal> areas)
        {
            if (currentValue < areas[0].oqoio)
            {
                startIndex = 1;
                RectangleRD areaRect;
                areaRect = default(RectangleRD);
                areaRect.Y = areaTop;
                areaRect.Height = areaHeight;
                areaRect.Width = (float)((areas[0].oqoip - areas[0].oqoio) * pixelsPerValue);
                if (m_bReversed)
                {
                    areaRect.X = right - areaRect.Width;
                    right = areaRect.X;
                }
                else
                {
                    areaRect.X = left;
                    left = areaRect.Right;
                }
                areas[0].oqoit = areaRect;
                if (0 <= areas[0].oqois)
                {
                    if (m_bReversed)
                    {
                        right -= (float)m_listScaleBreaks[areas[0].oqois].m_dGap;
                    }
                    else
                    {
                        left += (float)m_listScaleBreaks[areas[0].oqois].m_dGap;
                    }
                    currentValue = m_listScaleBreaks[areas[0].oqois].m_dEnd;
                    currentLog = nnmeo(currentValue);
                    return;
                }
                currentValue = m_dMaximum;
            }
        }

        private float CalculateScaleBreakGaps(double axisMin, double axisMax, List<ScaleBreak> extraScaleBreaks, out float scaleBreakBeginGap, out float scaleBreakEndGap)
        {
            float gaps = 0f;
            scaleBreakBeginGap = 0f;
            scaleBreakEndGap = 0f;
            for (int i = 0; i < extraScaleBreaks.Count; i++)
            {
                bool insideAtBegin = false;
                bool insideAtEnd = false;
                float gap = extraScaleBreaks[i].GetRemainingGap(axisMin, out insideAtBegin);
                float gap2 = extraScaleBreaks[i].GetPassedGap(axisMax, out insideAtEnd);
                if (m_bReversed)
                {
                    if (scaleBreakEndGap < gap)
                    {
                        scaleBreakEndGap = gap;
                    }
                    if (scaleBreakBeginGap < gap2)
                    {
                        scaleBreakBeginGap = gap2;
                    }
                }
                else
                {
                    if (scaleBreakBeginGap < gap)
                    {
                        scaleBreakBeginGap = gap;
                    }
                    if (scaleBreakEndGap < gap2)
                    {
                        scaleBreakEndGap = gap2;
                    }
                }
                if (extraScaleBreaks[i].IsWithin(axisMin, axisMax) && !insideAtBegin && !insideAtEnd)
                {
                    gaps += (float)extraScaleBreaks[i].m_dGap;
                }
            }
            return gaps + scaleBreakBeginGap + scaleBreakEndGap;
        }

        private List<Lcal> GetAreasForYLabelsAndXTicksForBrokenAxis(double axisMinX, double axisMaxX, out List<ScaleBreak> extraScaleBreaks, out double lineOfSight, out double divisionGap)
        {
            double begin;
            double end;

            extraScaleBreaks = GetExtraScaleBreaks(axisMinX, axisMaxX, out begin, out end, false);
            lineOfSight = 0.0;
            divisionGap = 0.0;
            List<Lcal> list = new List<Lcal>();
            if (begin <= axisMinX && axisMaxX <= end)
            {
                lineOfSight = axisMaxX - axisMinX;
                Lcal item = new Lcal();
                item.oqoio = axisMinX;
                item.oqoip = axisMaxX;
                item.oqoiq = nnmeo(item.oqoio);
                item.oqoir = nnmeo(item.oqoip);
                item.esqop = true;
                list.Add(item);
                return list;
            }

            if (extraScaleBreaks != null)
            {
                double value = axisMinX;
                ScaleBreak scaleBreak = extraScaleBreaks[0];
                double dBegin = scaleBreak.m_dBegin;
                Lcal item2 = new Lcal();
                if (value < dBegin)
                {
                    item2.oqois = scaleBreak.m_iIndex;
                    item2.oqoio = value;
                    item2.oqoip = dBegin;
                    item2.oqoiq = nnmeo(item2.oqoio);
                    item2.oqoir = nnmeo(item2.oqoip);
                    lineOfSight = lineOfSight + (dBegin - value);
                    if (scaleBreak.m_dEnd < axisMaxX)
                    {
                        divisionGap = divisionGap + scaleBreak.m_dGap;
                    }
                    else
                    {
                        divisionGap = divisionGap + (axisMaxX - scaleBreak.m_dBegin) / scaleBreak.m_dRangeLength * scaleBreak.m_dGap;
                    }
                    list.Add(item2);
                }
                else
                {
                    divisionGap = divisionGap + (scaleBreak.m_dEnd - axisMinX) / scaleBreak.m_dRangeLength * scaleBreak.m_dGap;
                }
                value = scaleBreak.m_dEnd;
                for (int i = 1; i < extraScaleBreaks.Count; i++)
                {
                    scaleBreak = extraScaleBreaks[i];
                    dBegin = scaleBreak.m_dBegin;
                    double dEnd = scaleBreak.m_dEnd;
                    item2 = new Lcal();
                    item2.oqois = scaleBreak.m_iIndex;
                    item2.oqoio = value;
                    item2.oqoiq = nnmeo(item2.oqoio);
                    if (dEnd <= axisMaxX)
                    {
                        item2.oqoip = dBegin;
                        item2.oqoir = nnmeo(item2.oqoip);
                        lineOfSight = lineOfSight + (dBegin - value);
                        divisionGap = divisionGap + m_listScaleBreaks[scaleBreak.m_iIndex].m_dGap;
                    }
                    else
                    {
                        item2.oqoip = dBegin;
                        item2.oqoir = nnmeo(item2.oqoip);
                        lineOfSight = lineOfSight + (dBegin - value);
                        divisionGap = divisionGap + (axisMaxX - dBegin) / (dEnd - dBegin) * scaleBreak.m_dGap;
                        list.Add(item2);
                        value = scaleBreak.m_dEnd;
                        break;
                    }
                    list.Add(item2);
                    value = scaleBreak.m_dEnd;
                }
                if (value < axisMaxX)
                {
                    item2 = new Lcal();
                    item2.oqoio = value;
                    item2.oqoip = axisMaxX;
                    item2.oqoiq = nnmeo(item2.oqoio);
                    item2.oqoir = nnmeo(item2.oqoip);
                    lineOfSight = lineOfSight + (axisMaxX - value);
                    list.Add(item2);
                }
            }
            else
            {
                lineOfSight = axisMaxX - axisMinX;
                Lcal item3 = new Lcal();
                item3.oqoio = axisMinX;
                item3.oqoip = axisMaxX;
                item3.oqoiq = nnmeo(item3.oqoio);
                item3.oqoir = nnmeo(item3.oqoip);
                list.Add(item3);
            }
            if (list != null && 0 < list.Count)
            {
                list[list.Count - 1].esqop = true;
            }
            return list;
        }


        internal List<ScaleBreak> GetExtraScaleBreaks(double axisMin, double axisMax, out double coveredBegin, out double coveredEnd, bool assignIndices = false)
        {
            coveredBegin = Double.MaxValue;
            coveredEnd = Double.MinValue;
            if (m_listScaleBreaksFromUser != null && 0 < m_listScaleBreaksFromUser.Count)
            {
                List<ScaleBreak> list = new List<ScaleBreak>();
                for (int index = 0; index < m_listScaleBreaksFromUser.Count; index++)
                {
                    ScaleBreak scaleBreak = m_listScaleBreaksFromUser[index];
                    if (scaleBreak != null)
                    {
                        scaleBreak.ChangeParentChartNode(this);
                    }
                    if (scaleBreak.m_bEnabled && scaleBreak.m_dBegin < scaleBreak.m_dEnd && 0.0 < scaleBreak.m_dGap && !(scaleBreak.m_dEnd <= axisMin) && !(axisMax <= scaleBreak.m_dBegin))
                    {
                        if (double.MinValue != axisMin && double.MaxValue != axisMax && coveredBegin <= axisMin && axisMax <= coveredEnd)
                        {
                            if (scaleBreak.m_dBegin < coveredBegin)
                            {
                                coveredBegin = scaleBreak.m_dBegin;
                            }
                            if (coveredEnd < scaleBreak.m_dEnd)
                            {
                                coveredEnd = scaleBreak.m_dEnd;
                            }
                        }
                        list.Add(scaleBreak.CreateCopy());
                    }
                }
                if (0 < list.Count)
                {
                    list.Sort();
                    for (int index = 0; index < list.Count; index++)
                    {
                        if (index < list.Count - 1 && list[index].Overlap(list[index + 1]))
                        {
                            if (list[index].m_dGap < list[index + 1].m_dGap)
                            {
                                list[index + 1].m_dBegin = Math.Min(list[index].m_dBegin, list[index + 1].m_dBegin);
                                list[index + 1].m_dEnd = Math.Max(list[index].m_dEnd, list[index + 1].m_dEnd);
                                list.RemoveAt(index);
                            }
                            else
                            {
                                list[index].m_dBegin = Math.Min(list[index].m_dBegin, list[index + 1].m_dBegin);
                                list[index].m_dEnd = Math.Max(list[index].m_dEnd, list[index + 1].m_dEnd);
                                list.RemoveAt(index + 1);
                            }
                            if (0 < index)
                            {
                                index--;
                            }
                        }
                        if (assignIndices)
                        {
                            list[index].m_iIndex = index;
                            foreach (ScaleBreak scaleBreak2 in m_listScaleBreaksFromUser)
                            {
                                if (scaleBreak2.IsSameRange(list[index]))
                                {
                                    scaleBreak2.m_iIndex = list[index].m_iIndex;
                                }
                            }
                        }
                        else
                        {
                            foreach (ScaleBreak scaleBreak2 in m_listScaleBreaksFromUser)
                            {
                                if (scaleBreak2.IsSameRange(list[index]))
                                {
                                    list[index].m_iIndex = scaleBreak2.m_iIndex;
                                }
                            }
                        }
                    }
                    return list;
                }
            }
            return null;
        }
        internal float CalculateExtraScaleBreaks(ref ScaleBreak scaleBreakMin, ref ScaleBreak scaleBreakMax, ref float scaleBreakBeginGap, ref float scaleBreakEndGap)
        {
            if (m_listScaleBreaks == null)
            {
                return 0f;
            }
            float gaps = 0f;
            for (int i = 0; i < m_listScaleBreaks.Count; i++)
            {
                ScaleBreak scaleBreak = m_listScaleBreaks[i];
                if (!(scaleBreak.m_dGap <= 0.0) && !(scaleBreak.m_dEnd <= scaleBreak.m_dBegin) && scaleBreak.m_bEnabled)
                {
                    bool valueInsideOfBreak = false;
                    float result = scaleBreak.GetRemainingGap(m_dMinimum, out valueInsideOfBreak);
                    if (0f < result)
                    {
                        scaleBreakMin = scaleBreak;
                        scaleBreakBeginGap = result;
                    }
                    result = scaleBreak.GetPassedGap(m_dMaximum, out valueInsideOfBreak);
                    if (0f < result)
                    {
                        scaleBreakMax = scaleBreak;
                        scaleBreakEndGap = result;
                    }
                    if (m_dMinimum <= scaleBreak.m_dBegin && scaleBreak.m_dEnd <= m_dMaximum)
                    {
                        gaps += (float)scaleBreak.m_dGap;
                    }
                }
            }
            return gaps + scaleBreakBeginGap + scaleBreakEndGap;
        }

        internal Lcal GetWhichAxisAreaContainThisPoint(int screenX, int screenY, int axisValueType = 0, bool scaleBreakOnly = false)
        {
            if (m_measureInfo != null)
            {
                List<Lcal> list = ((axisValueType != 0) ? m_measureInfo.vumta : m_measureInfo.vumsz);
                if (list != null)
                {
                    foreach (Lcal lcal in list)
                    {
                        if (scaleBreakOnly)
                        {
                            if (!(lcal.oqoit.X <= screenX) || !(screenX <= lcal.oqoit.Right))
                            {
                                continue;
                            }
                            return lcal;
                        }
                        if (lcal.oqoit.Contains(screenX, screenY))
                        {
                            return lcal;
                        }
                    }
                }
            }
            return null;
        }

        internal ScaleBreak GetScaleBreakByAxisValue(double value)
        {
            if (m_listScaleBreaks != null)
            {
                IList<ScaleBreak> list = m_listScaleBreaks;
                foreach (ScaleBreak scaleBreak in list ?? Enumerable.Empty<ScaleBreak>())
                    if (scaleBreak.m_dBegin <= value && value <= scaleBreak.m_dEnd)
                    {
                        return scaleBreak;
                    }
            }
            return null;
        }

        internal override void svngg(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY view, int x, int y)
        {
            base.svngg(view, x, y);
            m_measureInfo.vumtd = false;
            m_measureInfo.vumte = false;
        }

        internal override void svngh(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY view, int moveDelta, ref int panStartCoord, int currentCoord, int lengthPx, ref double newMinimum, ref double newMaximum, double range)
        {
            base.svngh(view, moveDelta, ref panStartCoord, currentCoord, lengthPx, ref newMinimum, ref newMaximum, range);
            int delta = moveDelta;
            double deltaValue = 0.0;
            ScaleBreak beginBreak = null;
            ScaleBreak endBreak = null;
            float gaps = 0f;
            if (m_listScaleBreaks != null && 0 < m_listScaleBreaks.Count)
            {
                float beginGap = 0f;
                float endGap = 0f;
                gaps = CalculateExtraScaleBreaks(ref beginBreak, ref endBreak, ref beginGap, ref endGap);
                List<ScaleBreak> extraScaleBreaks;
                double visibleRange;
                double gapsTotal;
                GetAreasForYLabelsAndXTicksForBrokenAxis(m_dMinimum, m_dMaximum, out extraScaleBreaks, out visibleRange, out gapsTotal);
                ExtensionsClass.DisposeAllAndClear(extraScaleBreaks);
                nvkuv = view.ValueCoordTransformationByLength(this, 100, 100, (int)(m_Chart.ibitf() - gaps), visibleRange) / 100.0;
                deltaValue = nvkuv * delta;
                bool beginAdjusted = false;
                if (beginBreak != null)
                {
                    if (!m_measureInfo.vumtd)
                    {
                        m_measureInfo.vumtd = true;
                        newMinimum = m_dPanStartMin + deltaValue;
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        m_measureInfo.vumtf = currentCoord;
                        m_panOffsetBegin = deltaValue;
                        if (endBreak != null)
                        {
                            m_measureInfo.vumte = true;
                            m_measureInfo.vumtg = currentCoord;
                            m_panOffsetEnd = deltaValue;
                        }
                        return;
                    }
                    float dragPx = m_measureInfo.vumtf - currentCoord;
                    if (m_bReversed)
                    {
                        dragPx = -dragPx;
                    }
                    double offset = m_panOffsetBegin + beginBreak.m_dRangeLength / beginBreak.m_dGap * dragPx;
                    newMinimum = m_dPanStartMin + offset;
                    newMinimum = AdjustScaleBreakMovementByMouse(newMinimum, beginBreak, beginGap);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                    }
                    beginAdjusted = true;
                    if (endBreak == null)
                    {
                        newMaximum = m_dPanStartMax + deltaValue;
                        if (beginBreak.m_dEnd < newMinimum || newMaximum < beginBreak.m_dBegin)
                        {
                            m_dPanStartMin = newMinimum;
                            m_dPanStartMax = newMaximum;
                            m_panOffsetBegin = deltaValue;
                            view.m_pointPanStart.X = panStartCoord = currentCoord;
                            m_measureInfo.vumtd = false;
                        }
                        return;
                    }
                }
                else if (m_measureInfo.vumtd)
                {
                    newMinimum = m_dMinimum;
                    newMaximum = m_dMaximum;
                    m_dPanStartMin = newMinimum;
                    m_dPanStartMax = newMaximum;
                    m_panOffsetBegin = deltaValue;
                    view.m_pointPanStart.X = panStartCoord = currentCoord;
                    m_measureInfo.vumtd = false;
                    if (endBreak == null)
                    {
                        return;
                    }
                }
                if (endBreak != null)
                {
                    if (!m_measureInfo.vumte)
                    {
                        m_measureInfo.vumte = true;
                        if (!beginAdjusted)
                        {
                            newMinimum = m_dPanStartMin + deltaValue;
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                        }
                        m_measureInfo.vumtg = currentCoord;
                        m_panOffsetEnd = deltaValue;
                        return;
                    }
                    float dragPxEnd = m_measureInfo.vumtg - currentCoord;
                    if (m_bReversed)
                    {
                        dragPxEnd = -dragPxEnd;
                    }
                    double offsetEnd = m_panOffsetEnd + endBreak.m_dRangeLength / endBreak.m_dGap * dragPxEnd;
                    newMaximum = m_dPanStartMax + offsetEnd;
                    newMaximum = AdjustScaleBreakMovementByMouse2(newMaximum, endBreak, endGap);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                    }
                    if (beginBreak == null)
                    {
                        if (!beginAdjusted)
                        {
                            newMinimum = m_dPanStartMin + deltaValue;
                        }
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        if (endBreak.m_dEnd < newMaximum || newMaximum < endBreak.m_dBegin)
                        {
                            m_dPanStartMin = newMinimum;
                            m_dPanStartMax = newMaximum;
                            m_panOffsetEnd = deltaValue;
                            view.m_pointPanStart.X = panStartCoord = currentCoord;
                            m_measureInfo.vumte = false;
                        }
                        return;
                    }
                }
                else if (m_measureInfo.vumte)
                {
                    m_dPanStartMin = m_dMinimum;
                    m_dPanStartMax = m_dMaximum;
                    panStartCoord = currentCoord;
                    view.m_pointPanStart.X = currentCoord;
                    m_measureInfo.vumte = false;
                    if (beginBreak == null)
                    {
                        return;
                    }
                }
            }
            else
            {
                nvkuv = view.ValueCoordTransformationByLength(this, 100, 100, m_Chart.lmtct - 1 - m_Chart.lmtkp - m_Chart.lmtkr, -1.0) / 100.0;
                deltaValue = nvkuv * delta;
            }
            if (beginBreak == null && endBreak == null)
            {
                m_measureInfo.vumtd = false;
                m_measureInfo.vumte = false;
                newMinimum = m_dPanStartMin + deltaValue;
                if (m_bMouseDragSnapToDiv)
                {
                    newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                }
                newMaximum = newMinimum + range;
            }
        }
        /// <exclude/>
        internal double AdjustScaleBreakMovementByMouse(double value, ScaleBreak scaleBreak, float gap)
        {
            if (m_bReversed)
            {
                if (scaleBreak.m_dEnd < value)
                {
                    value = scaleBreak.m_dEnd - (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
                }
                else if (value < scaleBreak.m_dBegin)
                {
                    value = scaleBreak.m_dBegin + (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
                }
            }
            else if (scaleBreak.m_dEnd < value)
            {
                value = scaleBreak.m_dEnd + (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
            }
            else if (value < scaleBreak.m_dBegin)
            {
                value = scaleBreak.m_dBegin - (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
            }
            return value;
        }
        /// <exclude/>
        internal double AdjustScaleBreakMovementByMouse2(double value, ScaleBreak scaleBreak, float gap)
        {
            if (m_bReversed)
            {
                if (scaleBreak.m_dEnd < value)
                {
                    value = scaleBreak.m_dEnd - (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
                }
                else if (value < scaleBreak.m_dBegin)
                {
                    value = scaleBreak.m_dBegin + (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
                }
            }
            else if (scaleBreak.m_dEnd < value)
            {
                value = scaleBreak.m_dEnd + (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
            }
            else if (value < scaleBreak.m_dBegin)
            {
                value = scaleBreak.m_dBegin - (scaleBreak.m_dGap - (double)gap) / scaleBreak.m_dGap * nvkuv;
            }
            return value;
        }
        /// <exclude/>
        internal double CoordToBeginAxisValue(int coord)
        {
            if (m_bReversed)
            {
                return CoordToEndAxisValue(coord);
            }
            return CoordToBeginAxisValue2(coord);
        }

        internal double CoordToBeginAxisValue2(int coord)
        {
            int areaStart = m_Chart.lmtde + 1;
            int areaEnd = m_Chart.lmtct - m_Chart.lmtkr - 1;
            int idx = -1;     
            if (areaStart <= coord && coord <= areaEnd)
            {
                Lcal precedingArea = null;
                for (int i = 0; i < m_measureInfo.vumsz.Count; i++)
                {
                    Lcal area = m_measureInfo.vumsz[i];
                    if (coord < area.oqoit.X)
                    {
                        idx = area.oqois - 1;
                        break;
                    }
                    if (area.oqoit.X <= coord && coord <= area.oqoit.Right)
                    {
                        return area.oqoio + (coord - area.oqoit.X) / m_measureInfo.vumtb.wpasf;
                    }
                    if (area.oqoit.Right < coord && (i == m_measureInfo.vumsz.Count - 1 || (i < m_measureInfo.vumsz.Count - 1 && coord < m_measureInfo.vumsz[i + 1].oqoit.X)))
                    {
                        idx = area.oqois;
                        precedingArea = area;
                        break;
                    }
                }
                if (idx < 0)
                {
                    return Double.NaN;
                }
                ScaleBreak scaleBreak = m_listScaleBreaks[idx];
                if (precedingArea != null)
                {
                    return scaleBreak.m_dBegin + (coord - precedingArea.oqoit.Right) * scaleBreak.m_dRangeLength / scaleBreak.m_dGap;
                }
                return m_measureInfo.vumsz[0].oqoio - (m_measureInfo.vumsz[0].oqoit.X - coord) * scaleBreak.m_dRangeLength / scaleBreak.m_dGap;
            }
            double pixelsPerValue = m_measureInfo.vumtb.wpasf;
            Lcal edgeArea = null;
            if (coord < areaStart)
            {
                edgeArea = m_measureInfo.vumsz[0];
                idx = edgeArea.oqois - 1;
                if (idx < 0)
                {
                    for (int i = m_listScaleBreaks.Count - 1; 0 <= i; i--)
                    {
                        if (m_listScaleBreaks[i].m_dEnd <= edgeArea.oqoio)
                        {
                            idx = i;
                            break;
                        }
                    }
                    if (idx < 0)
                    {
                        return edgeArea.oqoio - (edgeArea.oqoit.X - coord) / pixelsPerValue;
                    }
                }
                ScaleBreak scaleBreak = m_listScaleBreaks[idx];
                double position = edgeArea.oqoit.X;
                position -= (edgeArea.oqoio - scaleBreak.m_dEnd) * pixelsPerValue;
                if (position <= coord)
                {
                    return scaleBreak.m_dEnd + (coord - position) / pixelsPerValue;
                }
                while (coord < position && 0 < idx)
                {
                    position -= scaleBreak.m_dGap;
                    if (position <= coord)
                    {
                        return scaleBreak.m_dBegin + (coord - position) * scaleBreak.m_dRangeLength / scaleBreak.m_dGap;
                    }
                    idx--;
                    position -= (scaleBreak.m_dBegin - m_listScaleBreaks[idx].m_dEnd) * pixelsPerValue;
                    if (position <= coord)
                    {
                        return m_listScaleBreaks[idx].m_dEnd + (coord - position) / pixelsPerValue;
                    }
                    scaleBreak = m_listScaleBreaks[idx];
                }
                position -= scaleBreak.m_dGap;
                if (position <= coord)
                {
                    return scaleBreak.m_dBegin + (coord - position) * scaleBreak.m_dRangeLength / scaleBreak.m_dGap;
                }
                return scaleBreak.m_dBegin - (position - coord) / pixelsPerValue;
            }
            edgeArea = m_measureInfo.vumsz[m_measureInfo.vumsz.Count - 1];
            idx = edgeArea.oqois;
            if (idx < 0)
            {
                for (int i = 0; i < m_listScaleBreaks.Count; i++)
                {
                    ScaleBreak candidate = m_listScaleBreaks[i];
                    if (edgeArea.oqoip <= candidate.m_dBegin)
                    {
                        idx = i;
                        break;
                    }
                }
            }
            if (idx < 0)
            {
                return edgeArea.oqoip + (coord - edgeArea.oqoit.Right) / pixelsPerValue;
            }
            ScaleBreak nextBreak = m_listScaleBreaks[idx];
            double nextPosition = edgeArea.oqoit.Right;
            nextPosition += (nextBreak.m_dBegin - edgeArea.oqoip) * pixelsPerValue;
            if (coord < nextPosition)
            {
                return edgeArea.oqoip + (coord - edgeArea.oqoit.Right) / pixelsPerValue;
            }
            while (nextPosition < coord && idx < m_listScaleBreaks.Count - 1)
            {
                if (coord <= nextPosition + nextBreak.m_dGap)
                {
                    return nextBreak.m_dBegin + (coord - nextPosition) * nextBreak.m_dRangeLength / nextBreak.m_dGap;
                }
                nextPosition += nextBreak.m_dGap;
                idx++;
                nextPosition += (m_listScaleBreaks[idx].m_dBegin - nextBreak.m_dEnd) * pixelsPerValue;
                if (coord < nextPosition)
                {
                    return m_listScaleBreaks[idx].m_dBegin - (nextPosition - coord) / pixelsPerValue;
                }
                nextBreak = m_listScaleBreaks[idx];
            }
            if (coord < nextPosition + nextBreak.m_dGap)
            {
                return nextBreak.m_dBegin + (coord - nextPosition) * nextBreak.m_dRangeLength / nextBreak.m_dGap;
            }
            nextPosition += nextBreak.m_dGap;
            return nextBreak.m_dEnd + (coord - nextPosition) / pixelsPerValue;
        }

        internal double CoordToEndAxisValue(int coord)
        {
            int areaStart = m_Chart.lmtde + 1;
            int areaEnd = m_Chart.lmtct - m_Chart.lmtkr - 1;
            double pixelsPerValue = m_measureInfo.vumtb.wpasf;
            int idx = -1;
            if (areaStart <= coord && coord <= areaEnd)
            {
                ScaleBreak scaleBreak;
                for (int i = 0; i < m_measureInfo.vumsz.Count; i++)
                {
                    Lcal area = m_measureInfo.vumsz[i];
                    if (area.oqoit.X <= coord && coord <= area.oqoit.Right)
                    {
                        return area.oqoio + (area.oqoit.Right - coord) / pixelsPerValue;
                    }
                    if (area.oqoit.Right < coord)
                    {
                        idx = area.oqois - 1;
                        if (idx < 0)
                        {
                            for (int j = m_listScaleBreaks.Count - 1; 0 <= j; j--)
                            {
                                if (m_listScaleBreaks[j].m_dEnd <= area.oqoio)
                                {
                                    idx = j;
                                    break;
                                }
                            }
                        }
                        scaleBreak = m_listScaleBreaks[idx];
                        return scaleBreak.m_dEnd - (coord - area.oqoit.Right) * scaleBreak.m_dRangeLength / scaleBreak.m_dGap;
                    }
                }
                Lcal lastArea = m_measureInfo.vumsz[m_measureInfo.vumsz.Count - 1];
                idx = lastArea.oqois;
                if (idx < 0)
                {
                    return lastArea.oqoip + (coord - lastArea.oqoit.X) / m_measureInfo.vumtb.wpasf;
                }
                scaleBreak = m_listScaleBreaks[idx];
                return scaleBreak.m_dBegin + (lastArea.oqoit.Left - coord) * scaleBreak.m_dRangeLength / scaleBreak.m_dGap;
            }
            Lcal edgeArea = null;
            if (coord < areaStart)
            {
                edgeArea = m_measureInfo.vumsz[m_measureInfo.vumsz.Count - 1];
                idx = edgeArea.oqois;
                ScaleBreak scaleBreak2 = null;
                double position = edgeArea.oqoit.X;
                if (idx < 0)
                {
                    for (int i = 0; i < m_listScaleBreaks.Count; i++)
                    {
                        if (edgeArea.oqoip <= m_listScaleBreaks[i].m_dBegin)
                        {
                            idx = i;
                            break;
                        }
                    }
                }
                if (idx < 0)
                {
                    return edgeArea.oqoip + (edgeArea.oqoit.X - coord) / pixelsPerValue;
                }
                scaleBreak2 = m_listScaleBreaks[idx];
                position -= (scaleBreak2.m_dBegin - edgeArea.oqoip) * pixelsPerValue;
                if (position <= coord)
                {
                    return edgeArea.oqoip + (edgeArea.oqoit.X - coord) / pixelsPerValue;
                }
                while (coord < position && idx < m_listScaleBreaks.Count - 1)
                {
                    position -= scaleBreak2.m_dGap;
                    if (position <= coord)
                    {
                        return scaleBreak2.m_dEnd - (coord - position) * scaleBreak2.m_dRangeLength / scaleBreak2.m_dGap;
                    }
                    idx++;
                    position -= (m_listScaleBreaks[idx].m_dBegin - scaleBreak2.m_dEnd) * pixelsPerValue;
                    scaleBreak2 = m_listScaleBreaks[idx];
                    if (position <= coord)
                    {
                        return scaleBreak2.m_dBegin - (coord - position) / pixelsPerValue;
                    }
                }
                position -= scaleBreak2.m_dGap;
                if (position <= coord)
                {
                    return scaleBreak2.m_dEnd - (coord - position) * scaleBreak2.m_dRangeLength / scaleBreak2.m_dGap;
                }
                return scaleBreak2.m_dEnd + (position - coord) / pixelsPerValue;
            }
            edgeArea = m_measureInfo.vumsz[0];
            idx = -1;
            if (0 <= edgeArea.oqois)
            {
                idx = edgeArea.oqois - 1;
            }
            if (idx < 0)
            {
                for (int i = m_listScaleBreaks.Count - 1; 0 <= i; i--)
                {
                    if (m_listScaleBreaks[i].m_dEnd <= edgeArea.oqoio)
                    {
                        idx = i;
                        break;
                    }
                }
            }
            if (idx < 0)
            {
                return edgeArea.oqoio - (coord - edgeArea.oqoit.Right) / pixelsPerValue;
            }
            ScaleBreak scaleBreak3 = m_listScaleBreaks[idx];
            double nextPosition = edgeArea.oqoit.Right;
            nextPosition += (edgeArea.oqoio - scaleBreak3.m_dEnd) * pixelsPerValue;
            if (coord < nextPosition)
            {
                return edgeArea.oqoio - (coord - edgeArea.oqoit.Right) / pixelsPerValue;
            }
            while (nextPosition < coord && 0 < idx)
            {
                nextPosition += scaleBreak3.m_dGap;
                if (coord <= nextPosition)
                {
                    return scaleBreak3.m_dBegin + (nextPosition - coord) * scaleBreak3.m_dRangeLength / scaleBreak3.m_dGap;
                }
                idx--;
                nextPosition += (scaleBreak3.m_dBegin - m_listScaleBreaks[idx].m_dEnd) * pixelsPerValue;
                scaleBreak3 = m_listScaleBreaks[idx];
                if (coord < nextPosition)
                {
                    return scaleBreak3.m_dEnd + (nextPosition - coord) / pixelsPerValue;
                }
            }
            nextPosition += scaleBreak3.m_dGap;
            if (coord < nextPosition)
            {
                return scaleBreak3.m_dBegin + (nextPosition - coord) * scaleBreak3.m_dRangeLength / scaleBreak3.m_dGap;
            }
            return scaleBreak3.m_dBegin - (coord - nextPosition) / pixelsPerValue;
        }

        internal static bool IsValueInMainArea(AxisX axis, int indexMask, double value, bool checkMainArea = false)
        {
            if (axis.IsBrokenScale(indexMask))
            {
                foreach (Lcal lcal in axis.m_measureInfo.vumsz)
                    if (lcal != axis.m_mainArea && lcal.oqoio <= value && value <= lcal.oqoip)
                    {
                        return false;
                    }
            }
            if (checkMainArea)
            {
                return axis.m_mainArea.oqoio <= value && value <= axis.m_mainArea.oqoip;
            }
            return true;
        }

        // UpdateLabelFormat (empty); the chart calls it (LightningChart.XAxisDrawing, LanneRen.MainRender).
        internal void UpdateLabelFormat(string format)
        {
        }

        #region >--- MyRegion Properties ---

        [Description("Triggering options. Used when ScrollMode is 'Triggered'.")]
        public Triggering Triggering
        {
            get
            {
                return m_triggering;
            }
            set
            {
                SetTriggering(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        [Description("Scroll mode.")]
        [DefaultValue(XAxisScrollMode.None)]
        public XAxisScrollMode ScrollMode
        {
            get
            {
                return m_enumScrollMode;
            }
            set
            {
                uint flags = 128u;
                flags |= 131072u;

                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    flags |= 4u;
                }

                if (value != XAxisScrollMode.None && m_scaleType == ElvaRo.WinForms.Charting.ScaleType.Logarithmic)
                {
                    throw new Exception(gtbbp.ljpln(51113));
                }
                if (HasScales() && value != XAxisScrollMode.None)
                {
                    throw new Exception(gtbbp.ljpln(51176));
                }
                m_enumScrollMode = value;
                ScrollPosition = m_dScrollPos;
                ExecPropertyChanged(this, this, flags, "");
            }
        }

        [Description("Axis min and max values adjust by user.")]
        [DefaultValue(true)]
        public bool AllowScaling
        {
            get
            {
                return m_bAllowMouseScaling;
            }
            set
            {
                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    m_bAllowMouseScaling = false;
                    if (value)
                    {
                        throw new Exception(gtbbp.ljpln(51260));
                    }
                }
                else
                {
                    m_bAllowMouseScaling = value;
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        [Description("Current real-time scrolling position, in X axis values")]
        [DefaultValue(typeof(double), "0")]
        public double ScrollPosition
        {
            get
            {
                return m_dScrollPos;
            }
            set
            {
                double dScrollPosOld = m_dScrollPos;
                m_dScrollPos = value;
                switch (m_enumScrollMode)
                {
                    default:
                        return;
                    case XAxisScrollMode.None:
                        m_bScrolled = false;
                        return;
                    case XAxisScrollMode.Scrolling:
                        {
                            uint flags = 131072u;
                            double range = m_dMaximum - m_dMinimum;
                            double scrollingGap = m_dScrollingGapPercents * (m_dMaximum - m_dMinimum) / 100.0;
                            if (m_dScrollPos > m_dMaximum - scrollingGap)
                            {
                                m_dMaximum = m_dScrollPos + scrollingGap;
                                m_dMinimum = m_dMaximum - range;
                                DropOldData();
                                bool revivedFlag = false;
                                RaiseRangeChangedEvent(ref revivedFlag);
                                if (revivedFlag)
                                {
                                    flags |= 32768u;
                                }
                                if (dScrollPosOld < m_dMinimum || m_dScrollPos > m_dMaximum)
                                {
                                    flags |= 128u;
                                }
                                else
                                {
                                    flags |= 262144u;
                                }
                                m_bScrolled = true;
                                ExecPropertyChanged(this, this, flags, "");
                            }
                            else if (m_dScrollPos < m_dMinimum + scrollingGap)
                            {
                                m_dMinimum = m_dScrollPos - scrollingGap;
                                m_dMaximum = m_dMinimum + range;
                                bool revivedFlag = false;
                                RaiseRangeChangedEvent(ref revivedFlag);
                                if (revivedFlag)
                                {
                                    flags |= 32768u;
                                }
                                if (dScrollPosOld < m_dMinimum || m_dScrollPos > m_dMaximum)
                                {
                                    flags |= 128u;
                                }
                                else
                                {
                                    flags |= 262144u;
                                }
                                m_bScrolled = true;
                                ExecPropertyChanged(this, this, flags, "");
                            }
                            return;
                        }
                    case XAxisScrollMode.Stepping:
                        {
                            m_bScrolled = false;
                            uint flags = 131072u;
                            double range = m_dMaximum - m_dMinimum;
                            if (m_dScrollPos > m_dMaximum)
                            {
                                if (m_dScrollPos > m_dMaximum + m_dSteppingInterval)
                                {
                                    m_dMaximum = m_dScrollPos;
                                }
                                else
                                {
                                    m_dMaximum += m_dSteppingInterval;
                                }
                                m_dMinimum = m_dMaximum - range;
                                DropOldData();
                                bool revivedFlag = false;
                                RaiseRangeChangedEvent(ref revivedFlag);
                                if (revivedFlag)
                                {
                                    flags |= 32768u;
                                }
                                flags |= 128u;
                                ExecPropertyChanged(this, this, flags, "");
                            }
                            else if (m_dScrollPos < m_dMinimum)
                            {
                                m_dMinimum -= m_dSteppingInterval;
                                m_dMaximum = m_dMinimum + range;
                                bool revivedFlag = false;
                                RaiseRangeChangedEvent(ref revivedFlag);
                                if (revivedFlag)
                                {
                                    flags |= 32768u;
                                }
                                flags |= 128u;
                                ExecPropertyChanged(this, this, flags, "");
                            }
                            return;
                        }
                    case XAxisScrollMode.Sweeping:
                        {
                            m_bScrolled = false;
                            uint flags = 131072u;
                            double range = m_dMaximum - m_dMinimum;
                            if (m_dScrollPos > m_dMinimum + range * 2.0)
                            {
                                int steps = (int)((m_dScrollPos - m_dMaximum) / range);
                                m_dMaximum += range * steps;
                                m_dMinimum += range * steps;
                                DropOldData();
                                bool revivedFlag = false;
                                RaiseRangeChangedEvent(ref revivedFlag);
                                if (revivedFlag)
                                {
                                    flags |= 32768u;
                                }
                                flags |= 128u;
                                ExecPropertyChanged(this, this, flags, "");
                            }
                            return;
                        }
                    case XAxisScrollMode.Triggering:
                        {
                            m_bScrolled = false;
                            uint flags = 131072u;
                            double width;
                            if (m_triggering.SeekToTrigger(out width) == true)
                            {
                                DropOldData();
                            }
                            else
                            {
                                double range = m_dMaximum - m_dMinimum;
                                m_dMaximum = m_dScrollPos;
                                m_dMinimum = m_dMaximum - range;
                                DropOldData();
                                flags |= 128u;
                                bool revivedFlag = false;
                                RaiseRangeChangedEvent(ref revivedFlag);
                                if (revivedFlag)
                                {
                                    flags |= 32768u;
                                }
                                ExecPropertyChanged(this, this, flags, "");
                            }
                            break;
                        }
                }
            }
        }

        [Description("Scrolling gap, percents of graph width.")]
        [DefaultValue(typeof(double), "0")]
        public double ScrollingGap
        {
            get
            {
                return m_dScrollingGapPercents;
            }
            set
            {
                double oldGap = m_dScrollingGapPercents;
                if (value < 0.0)
                {
                    m_dScrollingGapPercents = 0.0;
                }
                else if (value > 90.0)
                {
                    m_dScrollingGapPercents = 90.0;
                }
                else
                {
                    m_dScrollingGapPercents = value;
                }

                if (m_dScrollingGapPercents > oldGap)
                {
                    double range = m_dMaximum - m_dMinimum;
                    if (m_dScrollPos > m_dMinimum + range * (100.0 - m_dScrollingGapPercents) / 100.0)
                    {
                        m_dMaximum = m_dScrollPos + range * m_dScrollingGapPercents / 100.0;
                        SetMinimum(m_dMaximum - range);
                        return;
                    }
                }
                ExecPropertyChanged(this, this, 131200u, "");
            }
        }

        [Description("Stepping interval.")]
        [DefaultValue(typeof(double), "1")]
        public double SteppingInterval
        {
            get
            {
                return m_dSteppingInterval;
            }
            set
            {
                m_dSteppingInterval = value;
                ExecPropertyChanged(this, this, 131200u, "");
            }
        }

        [Description("Sweeping gap, percents of graph width.")]
        [DefaultValue(typeof(double), "5")]
        public double SweepingGap
        {
            get
            {
                return m_dSweepingGapPercents;
            }
            set
            {
                if (value < 0.0)
                {
                    m_dSweepingGapPercents = 0.0;
                    return;
                }
                if (value > 50.0)
                {
                    m_dSweepingGapPercents = 50.0;
                    return;
                }
                m_dSweepingGapPercents = value;
            }
        }

        [Description("X-Axis placement as percents of the graph height.")]
        [DefaultValue(typeof(double), "100")]
        public double Position
        {
            get
            {
                return m_dPositionInPercents;
            }
            set
            {
                m_dPositionInPercents = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        [Description("Axis alignment from its calculated position.")]
        [DefaultValue(AlignmentVertical.Bottom)]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return m_enumAlignment;
            }
            set
            {
                m_enumAlignment = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        [Description("Labels position.")]
        [DefaultValue(Alignment.Far)]
        public Alignment LabelsPosition
        {
            get
            {
                return m_enumLabelsPos;
            }
            set
            {
                m_enumLabelsPos = value;
                ExecPropertyChanged(this, this, 2u, "");
            }
        }

        [Description("Axis title.")]
        public AxisXTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                SetTitle(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        [Description("Axis units.")]
        public AxisXTitle Units
        {
            get
            {
                return m_units;
            }
            set
            {
                SetUnits(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        protected override void Construct()
        {
            base.Construct();

            ChartTools.AssignColorUI(ref m_axisColorUI, DefaultColors.XAxis, ref m_axisColor);
            m_valueType = AxisValueType.Number;
            /* set mouse cursor shape to be cursor for the east-west direction */
            m_cursorNibScaleDrag = MouseCursors.SizeWE;
            m_bKeepDivCount = false;

            if (m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                m_bAllowMouseScaling = false;
            }

            CreateTriggering();
            CreateTitle();
            CreateUnits();

            m_listScaleBreaks = new List<ScaleBreak>();
            m_listScaleBreaksFromUser = new List<ScaleBreak>();
        }

        [Description("GridSegmentIndex, Clip grid inside segment of the index.")]
        [DefaultValue(-1)]
        public int GridSegmentIndex
        {
            get
            {
                return m_iGridSegmentIndex;
            }
            set
            {
                if (value < -1)
                {
                    m_iGridSegmentIndex = -1;
                }
                else
                {
                    m_iGridSegmentIndex = value;
                }
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        [Description("ScaleBreaks list. Used to not display defined axis value ranges.")]
        public List<ScaleBreak> ScaleBreaks
        {
            get
            {
                return m_listScaleBreaksFromUser;
            }
            set
            {
                double coveredBegin = double.MaxValue;
                double coveredEnd = double.MinValue;
                // The old user breaks are disposed before the mode and scale checks, so an
                // assignment that throws still leaves the axis with an empty break list. The list
                // assigned back to itself keeps its breaks.
                if (m_listScaleBreaksFromUser != null && m_listScaleBreaksFromUser != value)
                {
                    foreach (ScaleBreak scaleBreak in m_listScaleBreaksFromUser)
                    {
                        scaleBreak.Dispose();
                    }
                    m_listScaleBreaksFromUser.Clear();
                }
                if (m_enumScrollMode != XAxisScrollMode.None)
                {
                    throw new Exception(gtbbp.ljpln(51323));
                }
                if (m_scaleType != ElvaRo.WinForms.Charting.ScaleType.Linear)
                {
                    throw new Exception(gtbbp.ljpln(51276));
                }
                m_listScaleBreaksFromUser = value;
                if (m_listScaleBreaksFromUser != null)
                {
                    IList<ScaleBreak> list = m_listScaleBreaksFromUser;
                    foreach (ScaleBreak scaleBreak2 in list ?? Enumerable.Empty<ScaleBreak>())
                    {
                        scaleBreak2?.ChangeParentChartNode(this);
                    }
                }
                m_listScaleBreaks = GetExtraScaleBreaks(double.MinValue, double.MaxValue, out coveredBegin, out coveredEnd, true);
                ExecPropertyChanged(this, this, 128u, "");
            }
        }

        [Description("Axis automatic location, when XAxisAutoPlacement is Explicit.")]
        [DefaultValue(XAxisExplicitAutoPlacementSide.Bottom)]
        public XAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
        {
            get
            {
                return m_eExplicitAutoPlacementSide;
            }
            set
            {
                if (value != m_eExplicitAutoPlacementSide)
                {
                    m_eExplicitAutoPlacementSide = value;
                    ExecPropertyChanged(this, this, 1024u, "");
                }
            }
        }
        #endregion

        // LightningChart.XAxisDrawing calls xqroh(tickValues, tickCache) when the per-tick label width list (m_listLabelWidths; navca, whose largest
        // entry LanneRen.AxisPlacement takes) has no longer one entry per drawn tick. It takes GetClientSize's own steps: one measured label width per
        // tick value, formatted with the tick cache's formats.
        internal void xqroh(double[] tickValues, TextMeasureInfo.MeasGroupFormatInfo tickCache)
        {
            m_listLabelWidths.Clear();
            if (tickValues == null || m_Chart == null)
            {
                return;
            }
            foreach (double val in tickValues)
            {
                string text = DoFormatLabelValue(val);
                if (string.IsNullOrEmpty(text))
                {
                    text = FormatAxisValue(val, tickCache.wpasd, tickCache.wpasc, true);
                }
                m_listLabelWidths.Add(CalculateClientWidth(text, m_labelsFont, m_Chart.lmtgt));
            }
        }

        private float CalculateClientWidth(string text, TextBoxLook labelFont, SizeCalculationDelegate sizeCalculation)
        {
            if (m_dLabelsAngle == 0.0 || m_dLabelsAngle == 180.0 || m_dLabelsAngle == -180.0)
            {
                RectangleRD rectangleRD = RectangleRD.Empty;
                if (sizeCalculation != null)
                {
                    rectangleRD = sizeCalculation(text, labelFont);
                }
                if (m_fCachedExtent < rectangleRD.Height)
                {
                    m_fCachedExtent = rectangleRD.Height;
                }
                return rectangleRD.Width;
            }
            if (m_dLabelsAngle == 90.0 || m_dLabelsAngle == 270.0 || m_dLabelsAngle == -90.0)
            {
                RectangleRD rectangleRD = RectangleRD.Empty;
                if (sizeCalculation != null)
                {
                    rectangleRD = sizeCalculation(text, labelFont);
                }
                if (m_fCachedExtent < rectangleRD.Width)
                {
                    m_fCachedExtent = rectangleRD.Width;
                }
                return rectangleRD.Height;
            }
            m_fCachedExtent = Math.Max(m_fCachedExtent, AxisBase.CalculateSizeOfString(text, labelFont, m_dLabelsAngle, sizeCalculation).Height);
            return AxisX.CalculateClientWidth(text, labelFont, m_dLabelsAngle, sizeCalculation);
        }


        /// <exclude/>
        internal struct Extrema
        {
            /// <exclude/>
            internal double Min;

            /// <exclude/>
            internal double Max;

            /// <exclude/>
            internal bool Valid;
        };


    }
}
