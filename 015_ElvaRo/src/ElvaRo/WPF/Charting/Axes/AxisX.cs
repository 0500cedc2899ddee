/*
 * Implements the horizontal X axis of an XY view. It converts axis values to pixel columns and
 * back on linear and logarithmic scales. LayoutSegments splits the plot width into segments
 * separated by scale-break gaps, or into two sweep pages, and stores them in m_segments. The
 * coordinate conversions, panning and touch zoom then read those segment lists and
 * PageSettings0.XFactor, so layout must have run before they give segment-aware results. The same
 * code picks label spacing and formats, measures the axis height (cached in m_fCachedAxisSize),
 * fits the range to series data, and lets the ScrollPosition setter move the range for streaming
 * data and drop old series data through Dropold.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace ElvaRo.WPF.Charting.Axes
{
    /// <summary>
    /// X axis class.
    /// </summary>
    [Serializable()]
    [Description("X axis class.")]
    public class AxisX : AxisXYBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal int rjwdr;

        // Fields that this class reads and writes and that none of its files declared.
        internal global::System.Windows.Input.Cursor m_cursorNibScaleDrag;
        /// <summary>
        /// Written by PanLinear on every pan step and read by ClampMinimumToBreak and
        /// ClampMaximumToBreak. Those clamps therefore use whatever scale the most recent pan step
        /// left here.
        /// </summary>
        internal double m_dValuePerPixel;
        /// <summary>
        /// Shared integer written by several passes. EstimateDivSpacing uses it first as a digit
        /// count and then as a label width in pixels. CalculateAutoDivSpacing and MeasureAxisSize
        /// leave the latest label width in it, and LayoutSegments sets it to -1 before each new
        /// tick computation.
        /// </summary>
        internal int rbqar;
        /// <summary>
        /// Set to the labels time format by InitFormatStrings during construction.
        /// </summary>
        internal string rbqay;
        /// <summary>
        /// Working number format. It starts as m_strLabelsNumberFormat, is copied into
        /// PageSettings0.TickTextFormat on each unbroken layout and read back after tick
        /// generation. MeasureMaxWidthLabelSizeInPixel and the non-numeric label path pass it to
        /// the formatters.
        /// </summary>
        internal string rbqby;
        /// <summary>
        /// Time-format twin of rbqby. It is seeded from m_strLabelsTimeFormat, copied into
        /// PageSettings0.TimeFormat on each unbroken layout and read back after tick generation.
        /// </summary>
        internal string rbqbz;
        /// <summary>
        /// Number format chosen by the last MeasureAxisSize label pass, either computed by
        /// CalculateAutolabelsFormat or the user's string. FreeDrawData sets it to null.
        /// </summary>
        internal string rbqls;
        /// <summary>
        /// Time format chosen by the last MeasureAxisSize label pass. FreeDrawData sets it to null
        /// together with rbqls.
        /// </summary>
        internal string rbqlt;

        /// <summary>
        /// The four single draw-data objects and the four draw-data lists below are render
        /// resources held by this axis. FreeDrawData disposes each of them, and being
        /// non-serialized they are not written by serialization.
        /// </summary>
        [NonSerialized()]
        internal global::ElvaRo.RenderingEngine.DrawData m_drawData1;
        [NonSerialized()]
        internal global::ElvaRo.RenderingEngine.DrawData m_drawData2;
        [NonSerialized()]
        internal global::ElvaRo.RenderingEngine.DrawData m_drawData3;
        [NonSerialized()]
        internal global::ElvaRo.RenderingEngine.DrawData m_drawData4;
        [NonSerialized()]
        internal global::BarGroup m_barGroupLeft;
        [NonSerialized()]
        internal global::BarGroup m_barGroupRight;
        /// <summary>
        /// Pixel span of the first sweep page. GetRangeIndexAt and CoordToValue test x against it
        /// before the secondary rectangle, so a column inside both resolves to page 0.
        /// </summary>
        [NonSerialized()]
        internal RectangleRD m_rectPrimaryRange;
        /// <summary>
        /// Pixel span of the second sweep page. It only counts while not empty, and values there
        /// equal the first page's values shifted up by one full range.
        /// </summary>
        [NonSerialized()]
        internal RectangleRD m_rectSecondaryRange;
        /// <summary>
        /// Set to true only when Scrolling mode moved the range in the ScrollPosition setter. The
        /// None, Stepping, Sweeping and Triggering branches reset it to false.
        /// </summary>
        [NonSerialized()]
        internal bool m_bScrolled;
        // Minimum label height that the chart's forced-fit X margin pass (LightningChart.XAxisLayout) keeps for the axis: the X counterpart of
        // AxisY.m_fLabelWidthMinimum. Nothing sets it, so it stays 0 and the measured heights are used.
        [NonSerialized()]
        internal float rbqjf;
        /// <summary>
        /// Page settings captured at the end of an unbroken layout, holding the formats, MinStep
        /// and XFactor of that pass.
        /// </summary>
        [NonSerialized()]
        internal AxisPageSettings m_lastFormatInfo;
        /// <summary>
        /// The page-0 segment of an unbroken layout. IsValueInPrimarySegment compares values
        /// against it. Only the unbroken branch of LayoutSegments assigns it.
        /// </summary>
        [NonSerialized()]
        internal AxisRange m_primarySegment;
        /// <summary>
        /// Pan offset in axis units at the moment the drag entered the gap at the range minimum.
        /// Later steps add the in-gap movement, scaled by the break's range per gap pixel.
        /// </summary>
        [NonSerialized()]
        internal double m_dPanOffsetMinBreak;
        /// <summary>
        /// Pan offset at the moment the drag entered the gap at the range maximum, used like
        /// m_dPanOffsetMinBreak for that end.
        /// </summary>
        [NonSerialized()]
        internal double m_dPanOffsetMaxBreak;
        /// <summary>
        /// Height of the title as last measured by MeasureAxisSize, or 0 when the title is missing
        /// or hidden.
        /// </summary>
        [NonSerialized()]
        internal float m_fTitleHeight;
        /// <summary>
        /// Height of the units text as last measured by MeasureAxisSize, or 0 when it is missing or
        /// hidden. The taller of title and units reserves axis space.
        /// </summary>
        [NonSerialized()]
        internal float m_fUnitsHeight;
        [NonSerialized()]
        internal float m_fLabelsOffset;
        /// <summary>
        /// Sorted, merged copy of the user breaks, produced by MergeScaleBreaks with rendering
        /// indices assigned. Layout, conversion and panning index it with
        /// AxisRange.ScaleBreakIndex, so it must stay in step with the current segments.
        /// </summary>
        [NonSerialized()]
        internal ScaleBreakList m_listScaleBreaks;
        [NonSerialized()]
        internal int m_iScaleBreakIndex;
        [NonSerialized()]
        internal float m_fScaleBreakOffset;

        /// <summary>
        /// Triggering settings. Construct and SetTriggering keep this non-null, and the Triggering
        /// scroll mode asks it to seek a trigger on each ScrollPosition update.
        /// </summary>
        internal Triggering m_triggering;
        /// <summary>
        /// Current scroll mode. The ScrollMode setter refuses anything but None on a logarithmic
        /// scale or with enabled scale breaks. LayoutSegments and the ScrollPosition setter branch
        /// on it.
        /// </summary>
        internal XAxisScrollMode m_enumScrollMode;

        /// <summary>
        /// Last value given to ScrollPosition. Sweep layout compares it with the range end to
        /// decide whether a second page is shown.
        /// </summary>
        internal Double m_dScrollPos;
        /// <summary>
        /// Scrolling margin as a percent of the visible range, clamped to 0..90 by ScrollingGap.
        /// The ScrollPosition setter shifts the range once the position comes inside this margin at
        /// either end.
        /// </summary>
        internal Double m_dScrollingGapPercents;

        /// <summary>
        /// Main title. CreateTitle recreates it and SetTitle replaces it, each disposing the
        /// previous instance.
        /// </summary>
        internal ElvaRo.WPF.Charting.Titles.AxisXTitle m_title;
        /// <summary>
        /// Second title object holding the units text. CreateUnits makes it hidden, and
        /// MeasureAxisSize measures it alongside the title.
        /// </summary>
        internal ElvaRo.WPF.Charting.Titles.AxisXTitle m_units;

        /// <summary>
        /// Major tick values computed by MeasureAxisSize. An unbroken LayoutSegments reuses them
        /// instead of recomputing, and FreeDrawData clears them.
        /// </summary>
        double[] m_aMajorGrid;

        /// <summary>
        /// The lists are field-initialized for normal construction and recreated in OnDeserialized,
        /// because deserialization neither runs field initializers nor restores non-serialized
        /// fields.
        /// </summary>
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingEngine.DrawData> m_listDrawData1 = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingEngine.DrawData> m_listDrawData2 = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingEngine.DrawData> m_listDrawData3 = new List<global::ElvaRo.RenderingEngine.DrawData>();
        [NonSerialized()]
        internal List<global::ElvaRo.RenderingEngine.DrawData> m_listDrawData4 = new List<global::ElvaRo.RenderingEngine.DrawData>();

        /// <summary>
        /// -1 while no layout exists or the range is empty or inverted. LayoutSegments sets 0 once
        /// it starts building segments for a positive range.
        /// </summary>
        [NonSerialized()]
        internal int m_iLayoutState = -1;
        [NonSerialized()]
        internal int m_iHoverRange = -1;
        /// <summary>
        /// Output of LayoutSegments: the page-0 and page-1 segment lists plus PageSettings0 with
        /// formats, MinStep and XFactor (pixels per axis unit). Conversions, panning and touch zoom
        /// read it.
        /// </summary>
        [NonSerialized()]
        internal XAxisDrawingSettings m_segments = new XAxisDrawingSettings();
        /// <summary>
        /// Draw rectangles of the laid-out segments in layout order, rebuilt by each LayoutSegments
        /// call. The sweep layout appends the second page's rectangle after the first.
        /// </summary>
        [NonSerialized()]
        internal List<RectangleRD> m_listSegmentRects = new List<RectangleRD>();
        [NonSerialized()]
        internal XAxisDrawingSettings m_segmentsBackup = new XAxisDrawingSettings();
        /// <summary>
        /// Widths of the labels last measured by MeasureAxisSize or MeasureLabelWidths. An empty
        /// list makes MeasureAxisSize measure the labels again.
        /// </summary>
        [NonSerialized()]
        internal List<float> m_listLabelWidths = new List<float>();
        /// <summary>
        /// -1 marks the cached axis size as stale. MeasureAxisSize returns a non-negative value
        /// unchanged while labels are hidden or a positive label size is known.
        /// </summary>
        [NonSerialized()]
        internal float m_fCachedAxisSize = -1f;

        /// <summary>
        /// Amount that Stepping mode adds to, or subtracts from, both range limits when the scroll
        /// position leaves the range.
        /// </summary>
        internal Double m_dSteppingInterval = 1;
        /// <summary>
        /// Sweeping gap as a percent of the range, clamped to 0..50 by SweepingGap. LayoutSegments
        /// opens the second sweep page once the scroll position enters this last part of the range.
        /// </summary>
        internal Double m_dSweepingGapPercents = 5;
        /// <summary>
        /// Vertical placement of the axis as a percent of graph height. The Position setter stores
        /// any value without clamping.
        /// </summary>
        internal Double m_dPositionInPercents = 100;
        internal AlignmentVertical m_enumAlignment = AlignmentVertical.Bottom;

        /// <summary>
        /// Labels default to the Far side, matching the Far alignment that CreateMajorTickStyle and
        /// CreateMinorTickStyle give the ticks.
        /// </summary>
        internal Alignment m_enumLabelsPos = Alignment.Far;
        /// <summary>
        /// Segment index used for clipping the grid. Both the property setter and
        /// SetGridSegmentIndex raise any value below -1 to -1.
        /// </summary>
        internal int m_iGridSegmentIndex = -1;

        /// <summary>
        /// Side used for this axis when automatic placement is Explicit. It defaults to Bottom.
        /// </summary>
        internal XAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide = XAxisExplicitAutoPlacementSide.Bottom;

        /// <summary>
        /// Graph width and label width accepted by the last CalculateAutoDivSpacing call. When both
        /// new values are within 5 px of these, the old pair is reused, so small resizes keep the
        /// same division count.
        /// </summary>
        private int m_iLastGraphWidth = -1;
        private float m_fLastLabelMaxWidth = -1f;

        /// <summary>
        /// User-supplied scale breaks exposed by ScaleBreaks. Layout never reads them directly; it
        /// reads the merged list in m_listScaleBreaks.
        /// </summary>
        internal ScaleBreakList m_listScaleBreaksFromUser = new ScaleBreakList();
        #region Construct

        /// <summary>
        /// Construct builds the child objects and defaults. InitFormatStrings then copies the
        /// current label formats into the working strings and PageSettings0, so the two calls must
        /// stay in this order.
        /// </summary>
        public AxisX(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY owner) : base(owner)
        {
            Construct();

            InitFormatStrings();
        }

        /// <summary>
        /// Same two setup steps as the owner constructor, leaving the axis without a parent view.
        /// </summary>
        public AxisX()
            : base()
        {
            Construct();

            InitFormatStrings();
        }

        /// <summary>
        /// When the owner disposed this axis, the given node is removed from the chart's X-axis
        /// list. Each link in the parent, chart and list chain is null-checked, so a detached axis
        /// is simply skipped.
        /// </summary>
        internal override void rbriy(ChartNode n)
        {
            if (m_bIsDisposedByOwner == true)
            {
                if (m_Parent != null)
                {
                    if (m_Parent.Chart != null)
                    {
                        if (m_Parent.Chart.m_viewXY.m_listXAxes != null)
                        {
                            m_Parent.Chart.m_viewXY.m_listXAxes.Remove((AxisX)n);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores null or empty label formats in PageSettings0 as empty strings, so later format
        /// calls never read null there. rbqbz, rbqby and rbqay receive the raw values, null
        /// included.
        /// </summary>
        void InitFormatStrings()
        {
            rbqbz = m_strLabelsTimeFormat;
            rbqby = m_strLabelsNumberFormat;
            rbqay = m_strLabelsTimeFormat;
            if (!String.IsNullOrEmpty(m_strLabelsNumberFormat))
            {
                m_segments.PageSettings0.TickTextFormat = m_strLabelsNumberFormat;
            }
            else
            {
                m_segments.PageSettings0.TickTextFormat = "";
            }
            if (!String.IsNullOrEmpty(m_strLabelsTimeFormat))
            {
                m_segments.PageSettings0.TimeFormat = m_strLabelsTimeFormat;
            }
            else
            {
                m_segments.PageSettings0.TimeFormat = "";
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// On the disposing path, releases draw data, the title, triggering, units and every merged
        /// scale break. On both paths the child references are cleared before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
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
                    m_listScaleBreaks.DisposeAllAndClear<ScaleBreak>();
                }
            }
            m_title = null;
            m_triggering = null;
            m_units = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes any existing title before creating a new one bound to this axis, so repeated
        /// calls do not leave a live orphan.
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
        /// Units text starts hidden, reads "Units", is horizontal, has no shadow, is anchored
        /// bottom-right and sits 25 px from the axis. The visible title measured by MeasureAxisSize
        /// is unaffected until it is shown.
        /// </summary>
        protected virtual void CreateUnits()
        {
            m_units = new AxisXTitle(this, FontUsage.Default);
            m_units.m_strTitleText = "Units";
            m_units.m_dAngle = 0.0;
            m_units.m_bVisible = false;
            ChartTools.SetColorAndUpdateColorRD(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_color);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
            m_units.m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Right;
            m_units.m_iDistanceFromAxis = 25;
        }
        #endregion
        #region CreateScaleNib
        /// <summary>
        /// Narrows the base scale nib to 8 by 3. MeasureAxisSize uses the nib height as a lower
        /// bound for the axis line thickness.
        /// </summary>
        protected override void CreateScaleNib()
        {
            base.CreateScaleNib();

            m_scaleNib.m_size.m_dHeight = 3;
            m_scaleNib.m_size.m_dWidth = 8;

        }

        #endregion
        #region Triggering
        /// <summary>
        /// Creates a fresh triggering object bound to this axis. Construct and SetTriggering(null)
        /// are the callers, and SetTriggering(null) calls it so the field never stays null.
        /// </summary>
        void CreateTriggering()
        {
            m_triggering = new Triggering(this);

        }
        #endregion
        #region CreateTickStyles
        /// <summary>
        /// Major ticks point to the Far side. MeasureAxisSize counts their full length, and would
        /// count only half if the alignment were Center.
        /// </summary>
        protected override void CreateMajorTickStyle()
        {
            base.CreateMajorTickStyle();
            m_majorTickStyle.m_enumAlignment = Alignment.Far;

        }

        /// <summary>
        /// Minor ticks also point Far. MeasureAxisSize counts them at full length only when an axis
        /// layout is supplied.
        /// </summary>
        protected override void CreateMinorTickStyle()
        {
            base.CreateMinorTickStyle();

            m_minorTickStyle.m_enumAlignment = Alignment.Far;

        }
        #endregion
        #region OnDeserialized
        /// <summary>
        /// Deserialization leaves non-serialized fields null or zero and skips field initializers.
        /// This rebuilds the lists and settings objects and restores the -1 "not measured or laid
        /// out" markers, so the next measure and layout start clean.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_listDrawData1 = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_listDrawData2 = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_listDrawData3 = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_listDrawData4 = new List<global::ElvaRo.RenderingEngine.DrawData>();
            m_listLabelWidths = new List<float>();
            m_segments = new XAxisDrawingSettings();
            m_listSegmentRects = new List<RectangleRD>();
            m_rectPrimaryRange = default(RectangleRD);
            m_rectSecondaryRange = default(RectangleRD);
            m_iLayoutState = -1;
            m_iHoverRange = -1;
            m_fCachedAxisSize = -1f;
            m_segmentsBackup = new XAxisDrawingSettings();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Disposes the old triggering object unless it is the same instance, then reparents the
        /// new one. Passing null makes a new default object.
        /// </summary>
        void SetTriggering(Triggering t)
        {
            if (m_triggering != null && m_triggering != t)
            {
                m_triggering.Dispose();
            }

            m_triggering = t;
            if (m_triggering != null)
            {
                m_triggering.SetNewParent(this);
            }
            else
            {
                CreateTriggering();
            }
        }

        /// <summary>
        /// Replaces the title, disposing the old one only when it is a different instance. Null is
        /// accepted and leaves the axis without a title.
        /// </summary>
        void SetTitle(ElvaRo.WPF.Charting.Titles.AxisXTitle t)
        {
            if (m_title != null && m_title != t)
            {
                m_title.Dispose();
            }

            m_title = t;
            if (m_title != null)
            {
                m_title.SetNewParent(this);
            }

        }

        /// <summary>
        /// Same replacement rule as SetTitle, applied to the units title.
        /// </summary>
        void SetUnits(ElvaRo.WPF.Charting.Titles.AxisXTitle t)
        {
            if (m_units != null && m_units != t)
            {
                m_units.Dispose();
            }

            m_units = t;
            if (m_units != null)
            {
                m_units.SetNewParent(this);
            }
        }

        /// <summary>
        /// Clamps values below -1 to -1 and stores everything else as given.
        /// </summary>
        void SetGridSegmentIndex(int value)
        {
            if (value < -1)
            {
                m_iGridSegmentIndex = -1;
                return;
            }
            m_iGridSegmentIndex = value;
        }
        #endregion
        #region AutoDivSpacing
        /// <summary>
        /// Fills PageSettings0.MinStep, from the label-width based auto spacing or from the
        /// fixed-count tick spacing. It then produces tick positions from that step and records the
        /// auto label format chosen for them.
        /// </summary>
        internal double[] GetAutoDivPositions(int graphWidth, out string format, double minimum, double maximum)
        {
            AxisPageSettings formatInfo = m_segments.PageSettings0;
            if (m_bAutoDivSpacing)
            {
                formatInfo.MinStep = CalculateAutoDivSpacing(graphWidth, minimum, maximum);
            }
            else
            {
                int divCount;
                formatInfo.MinStep = CalculateTickSpace(minimum, maximum, graphWidth, out divCount);
            }
            double[] positions = CalculateTicksFromMinStep(formatInfo.MinStep, minimum, maximum, out format);
            formatInfo.AutoLabelsFormat = format;
            return positions;
        }

        /// <summary>
        /// Estimates division spacing from digit counts instead of real labels. Example: minimum 0
        /// gives 1 digit plus 1 for being below 1, so 2; maximum 1000 gives 4. The wider string of
        /// 4+3 zeros, if it measures 56 px, makes rbqar 64. With a 25 percent spacing and an 800 px
        /// graph this gives 10 divisions, so spacing 100.
        /// </summary>
        double EstimateDivSpacing(int graphWidth, double minimum, double maximum)
        {
            // Integer part of log10 |minimum|, using 1 when minimum is 0, so its absolute value
            // plus one is the digit count. Negative logs from fractions are flipped to positive,
            // so 0.001 counts 4 digits before the extra one for values below 1.
            rbqar = (int)Math.Log10(Math.Abs(minimum != 0.0 ? minimum : 1.0));
            if (rbqar < 0)
            {
                rbqar = -rbqar;
            }
            rbqar++;
            if (minimum < 1.0)
            {
                rbqar++;
            }
            int maxDigits = (int)Math.Log10(Math.Abs(maximum != 0.0 ? maximum : 1.0));
            if (maxDigits < 0)
            {
                maxDigits = -maxDigits;
            }
            maxDigits++;
            if (maximum < 0.0)
            {
                maxDigits++;
            }
            int digits = Math.Max(rbqar, maxDigits);
            // Three extra zeros plus an 8 px margin pad the estimate for separators and decimals.
            rbqar = (int)AxisBase.CalculateSizeOfString(new string('0', digits + 3), m_labelsFont, m_dLabelsAngle, m_Chart.rbjbe).Width + 8;
            // Each label takes its width plus m_dAutoDivSpacePercent of it. A result of 0 or 1
            // divisions means the whole range is used as one step.
            int divCount = (int)(graphWidth / (rbqar * (100.0 + m_dAutoDivSpacePercent) / 100.0));
            double spacing;
            if (divCount <= 1)
            {
                spacing = maximum - minimum;
            }
            else
            {
                spacing = (maximum - minimum) / divCount;
            }
            // Spacing is forced positive and never below m_cdDIT, so a zero or inverted range
            // still yields a usable step.
            spacing = Math.Max(Math.Abs(spacing), m_cdDIT);
            // Digit count of the spacing itself. Small steps such as 0.0001 (log -4, so 5 digits,
            // plus 1 for being below 1) can need longer labels than the limits, which triggers a
            // second estimate with that wider string.
            int spacingDigits = (int)(Math.Abs(Math.Log10(spacing)) + 1.0);
            if (digits < spacingDigits)
            {
                if (spacing < 1.0)
                {
                    spacingDigits++;
                }
                rbqar = (int)AxisBase.CalculateSizeOfString(new string('0', spacingDigits + 3), m_labelsFont, m_dLabelsAngle, m_Chart.rbjbe).Width + 8;
                divCount = (int)(graphWidth / (rbqar * (100.0 + m_dAutoDivSpacePercent) / 100.0));
                if (divCount <= 1)
                {
                    spacing = maximum - minimum;
                }
                else
                {
                    spacing = (maximum - minimum) / divCount;
                }
                spacing = Math.Max(Math.Abs(spacing), m_cdDIT);
            }
            return spacing;
        }

        /// <summary>
        /// Picks the division spacing from real formatted labels. It first estimates the label
        /// width from the formatted limits and rounds a raw step. For numeric labels it refines the
        /// local format until three neighbouring labels differ, then re-measures the limit labels
        /// and recomputes the step. The format is local, so its refinements only shape the label
        /// widths measured here; callers receive only the spacing.
        /// </summary>
        double CalculateAutoDivSpacing(int graphWidth, double minimum, double maximum)
        {
            double range = maximum - minimum;
            // Time labels use a format chosen from the visible span, and other labels use the axis
            // default.
            string format = IsLabelTimeFormat() ? AxisBase.GetTimeFormatByVisibleRange(range) : GetDefaultLabelFormat();
            bool simpleFormat;
            string minLabel = FormatAxisValue(minimum, format, format, out simpleFormat);
            string maxLabel = FormatAxisValue(maximum, format, format, out simpleFormat);
            int minLength = minLabel.Length;
            int maxLength = maxLabel.Length;
            // Labels longer than 20 characters are replaced by 20 zeros, capping the width
            // estimate for very long formatted values.
            if (20 < minLength || 20 < maxLength)
            {
                minLength = (maxLength = 20);
                minLabel = (maxLabel = new string('0', minLength));
            }
            float labelWidth = AxisBase.CalculateSizeOfString((minLength < maxLength) ? maxLabel : minLabel, m_labelsFont, m_dLabelsAngle, m_Chart.rbjbe).Width;
            // Each label reserves its width plus m_dAutoDivSpacePercent of it. At most one
            // division fits when labels are wider than half the graph.
            int divCount = (int)(graphWidth / (labelWidth * (100.0 + m_dAutoDivSpacePercent) / 100.0));
            double maxSpacing = 1e+12;
            double spacing;
            if (divCount <= 1)
            {
                spacing = maximum - minimum;
            }
            else
            {
                // The raw step is passed with its rounded decimal magnitude to rbqdh to get the
                // rounded spacing.
                double rawSpacing = (maximum - minimum) / divCount;
                int magnitude = (int)Math.Round(Math.Log10(rawSpacing));
                spacing = rbqdh(rawSpacing, magnitude);
                // Offset of the minimum from the spacing grid. C# % keeps the sign, so minimum 103
                // with spacing 10 gives offset 3 and first label value 100, while -103 gives -3
                // and -100.
                double offset = minimum % spacing;
                if (!IsLabelTimeFormat())
                {
                    double value1 = minimum - offset;
                    double value2 = value1 + spacing;
                    double value3 = value2 + spacing;
                    // A spacing below 1 has a negative log10, so the format is refined once before
                    // comparing labels.
                    if (Math.Log10(spacing) < 0.0)
                    {
                        format = rbqdt(format, range);
                    }
                    string label1 = FormatAxisValue(value1, format, format, out simpleFormat);
                    string label2 = FormatAxisValue(value2, format, format, out simpleFormat);
                    string label3 = FormatAxisValue(value3, format, format, out simpleFormat);
                    // While two neighbouring labels print the same text, the format is refined and
                    // the three values move up by one step. This stops after 13 attempts.
                    int attempts = 13;
                    while ((label1 == label2 || label2 == label3) && 0 < attempts--)
                    {
                        format = rbqdt(format, range);
                        value1 = value2;
                        value2 = value1 + spacing;
                        value3 = value2 + spacing;
                        label1 = FormatAxisValue(value1, format, format, out simpleFormat);
                        label2 = FormatAxisValue(value2, format, format, out simpleFormat);
                        label3 = FormatAxisValue(value3, format, format, out simpleFormat);
                    }
                    // When refinement ran out, or the raw step exceeds 1e12,
                    // CalculateAutolabelsFormat chooses the format instead. Its rounded step goes
                    // into a local that is then dropped.
                    if (attempts <= 0 || maxSpacing < rawSpacing)
                    {
                        double roundedSpacing = rawSpacing;
                        CalculateAutolabelsFormat(rawSpacing, ref format, ref roundedSpacing, double.NaN);
                    }
                }
                // The limit labels are re-formatted with the final format, moved inward by the
                // grid offset, and used for the second width measurement.
                minLabel = FormatAxisValue(minimum + offset, format, format, out simpleFormat);
                maxLabel = FormatAxisValue(maximum - offset, format, format, out simpleFormat);
            }
            minLength = minLabel.Length;
            maxLength = maxLabel.Length;
            // Both limit labels are measured with the spacing percent included, and the wider one
            // decides.
            labelWidth = (float)(AxisBase.CalculateSizeOfString(minLabel, m_labelsFont, m_dLabelsAngle, m_Chart.rbjbe).Width * (100.0 + m_dAutoDivSpacePercent) / 100.0);
            float maxLabelWidth = (float)(AxisBase.CalculateSizeOfString(maxLabel, m_labelsFont, m_dLabelsAngle, m_Chart.rbjbe).Width * (100.0 + m_dAutoDivSpacePercent) / 100.0);
            labelWidth = Math.Max(labelWidth, maxLabelWidth);
            float widthChange = Math.Abs(m_iLastGraphWidth - graphWidth);
            float labelWidthChange = Math.Abs(m_fLastLabelMaxWidth - labelWidth);
            // Example of the hysteresis: if the last pair was 800 px and 60 px and now it is 803
            // px and 62 px, the old 800 and 60 are used, so the division count stays at
            // RoundToInt(13.33).
            if (widthChange <= 5f && labelWidthChange <= 5f)
            {
                graphWidth = m_iLastGraphWidth;
                labelWidth = m_fLastLabelMaxWidth;
            }
            else
            {
                m_iLastGraphWidth = graphWidth;
                m_fLastLabelMaxWidth = labelWidth;
            }
            // The divisions are rounded here, whereas the first estimate truncated.
            divCount = MathRoutines.RoundToInt(graphWidth / labelWidth);
            if (divCount <= 1)
            {
                spacing = maximum - minimum;
            }
            else
            {
                spacing = (maximum - minimum) / divCount;
                int magnitude = (int)Math.Round(Math.Log10(spacing));
                spacing = rbqdh(spacing, magnitude);
                // A whole-number step up to 1e12 on a numeric axis goes back to the default
                // format, unless rbqcx() reports otherwise.
                if (1.0 <= spacing && spacing <= maxSpacing && !IsLabelTimeFormat() && !rbqcx())
                {
                    format = GetDefaultLabelFormat();
                }
            }
            // Leaves the final label width, spacing percent included, in rbqar for other passes.
            rbqar = (int)labelWidth;
            // A fractional step gets one more format refinement unless the format already holds
            // the token from rbqwg.
            if (Math.Log10(spacing) < 0.0 && !format.Contains(global::tawgm.rbqwg(77392)))
            {
                format = rbqdt(format, range);
            }
            return spacing;
        }
        #endregion
        #region FreeDrawData
        /// <summary>
        /// Releases every draw-data object and list, including those of the title, triggering and
        /// units, and clears derived state. Resetting m_fCachedAxisSize to -1 and the chosen
        /// formats to null forces the next MeasureAxisSize to measure again.
        /// </summary>
        internal override void FreeDrawData()
        {
            base.FreeDrawData();

            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_listDrawData2);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_listDrawData4);
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawData2);
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawData4);
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawData1);
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawData3);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_listDrawData1);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_listDrawData3);

            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            if (m_triggering != null)
            {
                m_triggering.rbivg();
            }

            if (m_units != null)
            {
                m_units.FreeDrawData();
            }

            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_drawData2);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_drawData4);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_drawData1);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_drawData3);

            // Dropping the cached major ticks makes an unbroken LayoutSegments compute them afresh
            // instead of reusing old values.
            m_aMajorGrid = null;

            m_drawData2 = null;
            m_drawData4 = null;
            m_drawData1 = null;
            m_drawData3 = null;

            m_fCachedAxisSize = -1f;
            rbqlt = null;
            rbqls = null;

        }
        #endregion

        #region MeasureMaxLabel
        /// <summary>
        /// Returns the pixel width and height a label for the value would take at the current label
        /// angle, rounded up. Time, date-time and number axes use the axis formatter; other value
        /// types use the map-coordinate formatter.
        /// </summary>
        internal (int, int) MeasureMaxWidthLabelSizeInPixel(double value)
        {
            string formatLabel;
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime || m_valueType == AxisValueType.Number)
            {
                formatLabel = FormatAxisValue(value, rbqbz, rbqby, out bool simpleFormat);
            }
            else
            {
                formatLabel = AxisBase.FormatValueToMapCoordinate(value, rbqby, AxisDimension.X, m_cdDIT, m_valueType);
            }

            // Without a chart or renderer nothing can be measured, so a fixed 20 by 20 estimate is
            // returned.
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
                RectangleRD rr = m_Chart.rbjbe.Invoke(formatLabel, m_labelsFont);
                // Projects the measured rectangle, rotated by the label angle, onto the X and Y
                // unit vectors to get its horizontal and vertical extent.
                float w = Tools3D.CalculateRectProjectionOnVector(rr, m_dLabelsAngle, new SharpDX.Vector2(1f, 0f));
                float h = Tools3D.CalculateRectProjectionOnVector(rr, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
                return ((int)Math.Ceiling((double)w), (int)Math.Ceiling((double)h));
            }
            // An empty formatted label takes no space.
            return (0, 0);
        }
        #endregion
        #region GetRangeIndexAt

        /// <summary>
        /// Maps a pixel column to a sweep page index: 0 for the primary page, 1 for the secondary
        /// page, -1 otherwise. Columns outside the plot margins, or with no chart or view, return
        /// -1 before the page rectangles are tested.
        /// </summary>
        internal int GetRangeIndexAt(int xCoord)
        {
            if (m_Chart == null || m_Chart.m_viewXY == null)
            {
                return -1;
            }
            if (xCoord < m_Chart.m_viewXY.m_iMarginLeft || xCoord > m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight)
            {
                return -1;
            }
            // The primary page is tested first, so when the two page rectangles coincide the
            // result is 0.
            if (xCoord >= m_rectPrimaryRange.X && xCoord <= m_rectPrimaryRange.Right)
            {
                return 0;
            }
            if (xCoord >= m_rectSecondaryRange.X && xCoord <= m_rectSecondaryRange.Right && m_rectSecondaryRange.IsEmpty == false)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Float overload with no margin or chart check; only the page rectangles decide.
        /// </summary>
        internal int GetRangeIndexAt(float xCoord)
        {

            if (xCoord >= m_rectPrimaryRange.X && xCoord <= m_rectPrimaryRange.Right)
            {
                return 0;
            }
            if (xCoord >= m_rectSecondaryRange.X && xCoord <= m_rectSecondaryRange.Right && m_rectSecondaryRange.IsEmpty == false)
            {
                return 1;
            }
            return -1;
        }
        #endregion
        #region CoordToValue

        /// <summary>
        /// Converts a screen coordinate to the corresponding axis value, in the axis units, DIP
        /// </summary>
        /// <param name="xCoord">coordinate</param>
        /// <param name="xValue">value output</param>
        public bool CoordToValue(int xCoord, out double xValue, bool rangeValidation = false, bool UseDIP = true)
        {
            // Output defaults to 0 on failure paths that do not set a limit or NaN.
            xValue = 0;
            if (m_Chart == null || m_Chart.m_viewXY == null)
            {
                return false;
            }
            // The coordinate arrives in DIP and is scaled by m_Chart.rbjaj and truncated to an int
            // before any pixel math.
            if (UseDIP)
            {
                xCoord = (int)(xCoord * m_Chart.rbjaj);
            }
            int left = m_Chart.m_viewXY.m_iMarginLeft;
            int right = m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight;
            // With validation, a column left of the plot yields the left-end limit (maximum when
            // reversed, minimum otherwise) and a column at or past the right edge yields the other
            // limit. Both still return false.
            if (rangeValidation)
            {
                if (xCoord < left)
                {
                    if (m_bReversed)
                    {
                        xValue = m_dMaximum;
                    }
                    else
                    {
                        xValue = m_dMinimum;
                    }
                    return false;
                }
                if (xCoord >= right)
                {
                    if (m_bReversed)
                    {
                        xValue = m_dMinimum;
                    }
                    else
                    {
                        xValue = m_dMaximum;
                    }

                    return false;
                }
            }
            double maximum = m_dMaximum;
            double minimum = m_dMinimum;
            // Linear pixel span of the whole plot, one less than its width so that the left and
            // right edge pixels map exactly to minimum and maximum.
            double width = (double)(right - 1 - left);
            int rangeIndex = 0;
            if (xCoord >= m_rectPrimaryRange.X && xCoord <= m_rectPrimaryRange.Right)
            {
                rangeIndex = 0;
            }
            else if (xCoord >= m_rectSecondaryRange.X && xCoord <= m_rectSecondaryRange.Right && !m_rectSecondaryRange.IsEmpty)
            {
                // On the secondary sweep page both limits are shifted up by one range. Example:
                // range 0..100 becomes 100..200 there.
                double range = m_dMaximum - m_dMinimum;
                maximum = m_dMaximum + range;
                minimum = m_dMinimum + range;
                rangeIndex = 1;
            }
            else if (rangeValidation)
            {
                return false;
            }

            AxisRange segment = null;
            // When scale breaks apply, the segment under the column supplies its own limits and
            // rectangle. A true result with a null segment means the column is inside a break gap,
            // which yields NaN and false.
            if (FindSegmentAtCoord(xCoord, rangeIndex, out segment))
            {
                if (segment != null)
                {
                    minimum = segment.Minimum;
                    maximum = segment.Maximum;
                    width = (double)(segment.DrawRectangle.Width - 1f);
                    left = (int)segment.DrawRectangle.Left;
                    right = (int)segment.DrawRectangle.Right + 1;
                }
                else
                {
                    xValue = double.NaN;
                    return false;
                }
            }

            // Linear example: plot edges 50 and 950 give width 899. With range 0..899 that is 1
            // unit per pixel, so column 150 maps to 100, or to 799 when reversed. A zero width
            // gives 0 units per pixel, so every column maps to the start limit.
            if (m_scaleType == ScaleType.Linear)
            {
                double valuePerPixel = 0.0;
                if (width != 0.0)
                {
                    valuePerPixel = (maximum - minimum) / width;
                }
                if (m_bReversed)
                {
                    xValue = maximum - (double)(xCoord - left) * valuePerPixel;
                }
                else
                {
                    xValue = minimum + (double)(xCoord - left) * valuePerPixel;
                }
            }
            else
            {
                // Logarithmic mapping interpolates between LogClamp(minimum) and LogClamp(maximum)
                // across the pixel span and raises m_dLogBase to the result.
                double logMin = LogClamp(minimum);
                double logMax = LogClamp(maximum);
                double logWidth = (double)(right - 1 - left);
                if (m_bReversed)
                {
                    double value = logMax - (xCoord - (double)left) * (logMax - logMin) / logWidth;
                    xValue = Math.Pow(m_dLogBase, value);
                }
                else
                {
                    double value2 = logMin + (xCoord - (double)left) * (logMax - logMin) / logWidth;
                    xValue = Math.Pow(m_dLogBase, value2);
                }
            }

            // With validation, results inside a found segment are clamped to that segment's
            // limits, because break segments are narrower than the whole axis.
            if (segment != null && rangeValidation)
            {
                if (xValue < minimum)
                {
                    xValue = minimum;
                }
                else if (maximum < xValue)
                {
                    xValue = maximum;
                }
            }
            return true;
        }


        /// <summary>
        /// Finds the segment of the given sweep page under a column. Columns beyond the first or
        /// last segment snap to that end segment, a ±0.5 px tolerance catches edge pixels, and a
        /// null result with true means the column sits in a break gap. The return value is true
        /// whenever a segment is found or enabled breaks overlap that page's range, and false when
        /// no break applies.
        /// </summary>
        internal bool FindSegmentAtCoord(int xCoord, int baseScaleIndex, out AxisRange r)
        {

            bool hasDefinedScaleBreaks_ = false;
            r = null;

            if (m_listScaleBreaks != null)
            {
                if (m_listScaleBreaks.Count > 0)
                {
                    hasDefinedScaleBreaks_ = HasScaleBreaksInRange(baseScaleIndex);

                    List<AxisRange> scaleBreaks_ = null;
                    if (baseScaleIndex == 0)
                    {
                        scaleBreaks_ = m_segments.ListVisibleRangePage0;
                    }
                    else
                    {
                        scaleBreaks_ = m_segments.ListVisibleRangePage1;
                    }

                    if (scaleBreaks_ != null)
                    {
                        if (0 < scaleBreaks_.Count)
                        {
                            // In reversed layout the list runs right to left, so the last segment
                            // is leftmost and the first is rightmost. The edge checks are mirrored
                            // accordingly.
                            if (m_bReversed)
                            {
                                if (xCoord < scaleBreaks_[scaleBreaks_.Count - 1].DrawRectangle.X)
                                {
                                    r = scaleBreaks_[scaleBreaks_.Count - 1];
                                    return true;
                                }

                                if (scaleBreaks_[0].DrawRectangle.Right < xCoord)
                                {
                                    r = scaleBreaks_[0];
                                    return true;
                                }
                            }
                            else
                            {
                                if (xCoord < scaleBreaks_[0].DrawRectangle.X)
                                {
                                    r = scaleBreaks_[0];
                                    return true;
                                }

                                if (scaleBreaks_[scaleBreaks_.Count - 1].DrawRectangle.Right < xCoord)
                                {
                                    r = scaleBreaks_[scaleBreaks_.Count - 1];
                                    return true;
                                }
                            }

                            for (int i = 0; i < scaleBreaks_.Count; ++i)
                            {
                                AxisRange r_ = scaleBreaks_[i];
                                // Edges are widened by half a pixel and truncated, so a column on
                                // a fractional boundary still matches a segment.
                                if ((int)(r_.DrawRectangle.Left - 0.5f) <= xCoord && xCoord <= (int)(r_.DrawRectangle.Right + 0.5f))
                                {
                                    r = r_;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // No segment matched: true when breaks are defined for this range (the column is in a
            // gap), false when the plain full-axis mapping should be used.
            return hasDefinedScaleBreaks_;
        }

        /// <summary>
        /// Reports whether any enabled break overlaps page 0's range, or page 1's range one full
        /// span higher. The test includes touching ends: with range 0..100, a break 100..120
        /// counts.
        /// </summary>
        internal bool HasScaleBreaksInRange(int range)
        {
            if (m_listScaleBreaks != null)
            {
                if (m_listScaleBreaks.Count > 0)
                {
                    double minimum = m_dMinimum;
                    double maximum = m_dMaximum;
                    // Page 1 covers the range shifted up by one span: 0..100 becomes 100..200.
                    if (range == 1)
                    {
                        double span = m_dMaximum - m_dMinimum;
                        minimum += span;
                        maximum = minimum + span;
                    }
                    foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                    {
                        if (scaleBreak.m_bEnabled)
                        {
                            if (!(maximum < scaleBreak.m_dBegin) && !(scaleBreak.m_dEnd < minimum))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as one break in the merged list is enabled, regardless of the visible
        /// range. ScrollMode and StartTouchZoom use it.
        /// </summary>
        internal bool HasEnabledScaleBreaks()
        {
            if (m_listScaleBreaks != null && m_listScaleBreaks.Count > 0)
            {
                foreach (ScaleBreak item in m_listScaleBreaks)
                {
                    if (item.m_bEnabled)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion CoordToValue
        #region CoordsToValues
        /// <summary>
        /// Converts a monotonic numerical array screen coordinate to the corresponding axis value, in the axis units, DIP
        /// </summary>
        /// <param name="xCoords">data array coordinates</param>
        /// <param name="xValues">The values of the array</param>
        public bool CoordsToValues(int[] xCoords, out double[] xValues, bool UseDIP = true)
        {
            // Returns false with a null output when the chart, view or input array is missing.
            xValues = null;
            if (m_Chart == null || m_Chart.m_viewXY == null || xCoords == null)
            {
                return false;
            }

            // DIP scaling writes the scaled values back into xCoords, rounding half away from
            // zero, so the caller's array holds pixel columns afterwards. The loop runs in
            // parallel, which is fine because each index is touched once.
            if (m_Chart.rbjaj != 1f && UseDIP)
            {
                int coordCount = xCoords.Length;
                float dipScale = m_Chart.rbjaj;
                Parallel.For(0, coordCount, global::ElvaRo.LCMultiThreading.Options, (i) =>
                {
                    float scaled = dipScale * xCoords[i];
                    if (scaled < 0f)
                    {
                        xCoords[i] = (int)(scaled - 0.5f);
                    }
                    else
                    {
                        xCoords[i] = (int)(scaled + 0.5f);
                    }
                });
            }

            int count = xCoords.Length;
            xValues = new double[count];
            double maximum = m_dMaximum;
            double minimum = m_dMinimum;
            // Break handling uses page 0 only; scaleIndex stays 0 for every coordinate.
            bool hasDefinedScaleBreaks_ = HasScaleBreaksInRange(0);
            int scaleIndex = 0;
            int left = m_Chart.m_viewXY.m_iMarginLeft;
            if (m_scaleType == ScaleType.Linear)
            {
                double valuePerPixel = 0.0;
                double width = (double)(m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight);
                if (width != 0.0)
                {
                    valuePerPixel = (maximum - minimum) / width;
                }
                double fullValuePerPixel = valuePerPixel;
                // With breaks, each coordinate is mapped inside its own segment and clamped to
                // that segment's limits. Coordinates in a gap become NaN.
                if (hasDefinedScaleBreaks_)
                {
                    for (int i = 0; i < count; i++)
                    {
                        AxisRange u = null;
                        if (FindSegmentAtCoord(xCoords[i], scaleIndex, out u))
                        {
                            if (u != null)
                            {
                                minimum = u.Minimum;
                                maximum = u.Maximum;
                                width = (double)u.DrawRectangle.Width;
                                left = (int)u.DrawRectangle.Left;
                                if (width != 0.0)
                                {
                                    valuePerPixel = (maximum - minimum) / width;
                                }
                                if (m_bReversed)
                                {
                                    xValues[i] = maximum - (double)(xCoords[i] - left) * valuePerPixel;
                                }
                                else
                                {
                                    xValues[i] = minimum + (double)(xCoords[i] - left) * valuePerPixel;
                                }
                                if (xValues[i] < minimum)
                                {
                                    xValues[i] = minimum;
                                }
                                else if (maximum < xValues[i])
                                {
                                    xValues[i] = maximum;
                                }
                            }
                            else
                            {
                                // Column lies in a break gap, so there is no value to report.
                                xValues[i] = double.NaN;
                            }
                        }
                        else if (m_bReversed)
                        {
                            xValues[i] = m_dMaximum - (double)(xCoords[i] - m_Chart.m_viewXY.m_iMarginLeft) * fullValuePerPixel;
                        }
                        else
                        {
                            xValues[i] = m_dMinimum + (double)(xCoords[i] - m_Chart.m_viewXY.m_iMarginLeft) * fullValuePerPixel;
                        }
                    }
                }
                else if (m_bReversed)
                {
                    for (int j = 0; j < count; j++)
                    {
                        xValues[j] = maximum - (double)(xCoords[j] - left) * valuePerPixel;
                    }
                }
                else
                {
                    for (int k = 0; k < count; k++)
                    {
                        xValues[k] = minimum + (double)(xCoords[k] - left) * valuePerPixel;
                    }
                }
            }
            else
            {
                // Logarithmic mapping: linear interpolation in log space between the limits,
                // followed by m_dLogBase raised to the result.
                double logMin = LogClamp(minimum);
                double logMax = LogClamp(maximum);
                if (hasDefinedScaleBreaks_)
                {
                    for (int l = 0; l < count; l++)
                    {
                        AxisRange u2 = null;
                        double logWidth = (double)(m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight);
                        if (FindSegmentAtCoord(xCoords[l], scaleIndex, out u2))
                        {
                            if (u2 != null)
                            {
                                minimum = u2.Minimum;
                                maximum = u2.Maximum;
                                logMin = LogClamp(minimum);
                                logMax = LogClamp(maximum);
                                left = (int)u2.DrawRectangle.Left;
                                logWidth = (double)(u2.DrawRectangle.Width - 1f);
                                if (m_bReversed)
                                {
                                    double value = logMax - (xCoords[l] - (double)left) * (logMax - logMin) / logWidth;
                                    xValues[l] = Math.Pow(m_dLogBase, value);
                                }
                                else
                                {
                                    double value2 = logMin + (xCoords[l] - (double)left) * (logMax - logMin) / logWidth;
                                    xValues[l] = Math.Pow(m_dLogBase, value2);
                                }
                                if (xValues[l] < minimum)
                                {
                                    xValues[l] = minimum;
                                }
                                else if (maximum < xValues[l])
                                {
                                    xValues[l] = maximum;
                                }
                            }
                            else
                            {
                                xValues[l] = double.NaN;
                            }
                        }
                        else if (m_bReversed)
                        {
                            double value3 = logMax - (xCoords[l] - (double)left) * (logMax - logMin) / logWidth;
                            xValues[l] = Math.Pow(m_dLogBase, value3);
                        }
                        else
                        {
                            double value4 = logMin + (xCoords[l] - (double)left) * (logMax - logMin) / logWidth;
                            xValues[l] = Math.Pow(m_dLogBase, value4);
                        }
                    }
                }
                else
                {
                    double logWidth2 = (double)(m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight);
                    if (m_bReversed)
                    {
                        for (int m = 0; m < count; m++)
                        {
                            double value5 = logMax - (xCoords[m] - (double)m_Chart.m_viewXY.m_iMarginLeft) * (logMax - logMin) / logWidth2;
                            xValues[m] = Math.Pow(m_dLogBase, value5);
                        }
                    }
                    else
                    {
                        for (int n = 0; n < count; n++)
                        {
                            double value6 = logMin + (xCoords[n] - (double)m_Chart.m_viewXY.m_iMarginLeft) * (logMax - logMin) / logWidth2;
                            xValues[n] = Math.Pow(m_dLogBase, value6);
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        #region ValueToCoord
        /// <summary>
        /// Converts an axis value to the corresponding screen coordinate
        /// </summary>
        /// <param name="xValue">value</param>
        public float ValueToCoord(double xValue, bool UseDIP = true)
        {
            // Narrows ValueToCoordD, so the DIP conversion applies when UseDIP is true.
            return (float)ValueToCoordD(xValue, UseDIP);
        }

        /// <summary>
        /// Rounds the pixel position to the nearest column with +0.5 and truncation. A reversed
        /// axis subtracts one more pixel, so 99.6 becomes 100, or 99 when reversed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal int ValueToCoordInt(double value, bool getUnclampedCoord = false, AxisRange fwdSearchInfo = null)
        {
            if (!m_bReversed)
            {
                return (int)(ValueToCoordPx(value, getUnclampedCoord, fwdSearchInfo) + 0.5);
            }
            return (int)(ValueToCoordPx(value, getUnclampedCoord, fwdSearchInfo) + 0.5) - 1;
        }

        /// <summary>
        /// Converts a value to a fractional pixel column. With breaks, fwdSearchInfo gives the
        /// segment directly; otherwise the page-0 segments are scanned. Values inside a break
        /// either extrapolate into the gap when getUnclampedCoord is true or give NaN. Without
        /// breaks, or for values outside every segment and break, the whole plot is mapped linearly
        /// or logarithmically.
        /// </summary>
        internal float ValueToCoordPx(double value, bool getUnclampedCoord = false, AxisRange fwdSearchInfo = null)
        {
            if (m_Chart == null || m_Chart.m_viewXY == null)
            {
                return 0;
            }
            double pixelsPerValue = 0;
            // Linear pixel span of the plot: the right edge rbixd minus one, less both margins.
            double width = m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight;
            bool is_break_scale = HasScaleBreaksInRange(0);
            if (is_break_scale)
            {
                if (fwdSearchInfo != null)
                {
                    // Inside a known segment the shared XFactor is the scale, since every segment
                    // uses the same pixels per unit.
                    pixelsPerValue = m_segments.PageSettings0.XFactor;
                    width = fwdSearchInfo.DrawRectangle.Width;
                    return (float)ValueToCoordInSegment(fwdSearchInfo.Minimum, fwdSearchInfo.LogMinimum, fwdSearchInfo.LogMaximum, value, pixelsPerValue, width, fwdSearchInfo.DrawRectangle.Left, fwdSearchInfo.DrawRectangle.Right);
                }
                else
                {
                    foreach (AxisRange scaleBreak in m_segments.ListVisibleRangePage0)
                    {
                        if (scaleBreak.Minimum <= value && value <= scaleBreak.Maximum)
                        {
                            pixelsPerValue = m_segments.PageSettings0.XFactor;
                            width = scaleBreak.DrawRectangle.Width;
                            return (float)ValueToCoordInSegment(scaleBreak.Minimum, scaleBreak.LogMinimum, scaleBreak.LogMaximum, value, pixelsPerValue, width, scaleBreak.DrawRectangle.Left, scaleBreak.DrawRectangle.Right);
                        }
                    }

                    // Value was not in a visible segment, so the merged breaks are searched for
                    // one that holds it.
                    ScaleBreak scaleBreak2 = null;
                    if (m_listScaleBreaks != null)
                    {
                        if (m_listScaleBreaks.Count > 0)
                        {
                            foreach (ScaleBreak scaleBreak3 in m_listScaleBreaks)
                            {
                                if (scaleBreak3.m_dBegin <= value && value <= scaleBreak3.m_dEnd)
                                {
                                    scaleBreak2 = scaleBreak3;
                                    break;
                                }
                            }
                        }
                    }
                    if (scaleBreak2 != null)
                    {
                        // Unclamped mode places the value inside the drawn gap. It finds the
                        // segment whose break index matches this break and offsets from the edge
                        // of the segment before it, scaled by the break's gap pixels per value
                        // unit.
                        if (getUnclampedCoord)
                        {
                            int previousIndex = -1;
                            int index;
                            for (index = 0; index < m_segments.ListVisibleRangePage0.Count; index++)
                            {
                                AxisRange segment = m_segments.ListVisibleRangePage0[index];
                                if (0 <= segment.ScaleBreakIndex && segment.ScaleBreakIndex == scaleBreak2.m_iGapRenderingIndex)
                                {
                                    previousIndex = index - 1;
                                    break;
                                }
                            }
                            if (0 <= previousIndex)
                            {
                                AxisRange previousSegment = m_segments.ListVisibleRangePage0[previousIndex];
                                ScaleBreak scaleBreak4 = m_listScaleBreaks[previousSegment.ScaleBreakIndex];
                                float offset = (float)((value - previousSegment.Minimum) * scaleBreak4.m_dGap / (scaleBreak4.m_dEnd - scaleBreak4.m_dBegin));
                                if (m_bReversed)
                                {
                                    return (float)(previousSegment.DrawRectangle.Left - offset);
                                }
                                return (float)(previousSegment.DrawRectangle.Right + offset);
                            }
                            // When no segment precedes the break, the value is extrapolated
                            // outward from the first segment's edge, so values left of the visible
                            // start still get a coordinate.
                            AxisRange firstSegment = m_segments.ListVisibleRangePage0[0];
                            if (m_bReversed)
                            {
                                float offset1 = (float)((firstSegment.Maximum - value) * scaleBreak2.m_dGap / (scaleBreak2.m_dEnd - scaleBreak2.m_dBegin));
                                return (float)(firstSegment.DrawRectangle.Right + offset1);
                            }
                            float offset2 = (float)((firstSegment.Minimum - value) * scaleBreak2.m_dGap / (scaleBreak2.m_dEnd - scaleBreak2.m_dBegin));
                            return (float)(firstSegment.DrawRectangle.Left - offset2);
                        }
                        // A value hidden inside a break has no clamped coordinate.
                        return float.NaN;
                    }
                }
            }

            if (m_scaleType == ScaleType.Linear)
            {
                if (fwdSearchInfo != null)
                {
                    pixelsPerValue = m_segments.PageSettings0.XFactor;
                    width = fwdSearchInfo.DrawRectangle.Width;
                    return (float)ValueToCoordInSegment(fwdSearchInfo.Minimum, fwdSearchInfo.LogMinimum, fwdSearchInfo.LogMaximum, value, pixelsPerValue, width, fwdSearchInfo.DrawRectangle.Left, fwdSearchInfo.DrawRectangle.Right);
                }
                // A zero range leaves the scale at 0, so every value maps to the left edge, or one
                // pixel inside the right edge when reversed.
                double range = m_dMaximum - m_dMinimum;
                if (range != 0)
                {
                    pixelsPerValue = width / range;
                }
            }
            // Full-axis mapping between the left margin and the right edge rbixd minus the right
            // margin.
            return (float)ValueToCoordInSegment(m_dMinimum, m_dLogMinimum, m_dLogMaximum, value, pixelsPerValue, width, m_Chart.m_viewXY.m_iMarginLeft, m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight);
        }

        /// <summary>
        /// Maps a value into one segment. Logarithmic scales use the value's share of the log span
        /// times the width. Linear scales use (value − segment minimum) times pixels per unit.
        /// Example: left 50, minimum 0, 8.99 px per unit, value 50 gives 499.5. Reversed axes
        /// measure from the right and subtract one more pixel.
        /// </summary>
        internal double ValueToCoordInSegment(double segmentMinimum, double logMinimum, double logMaximum, double value, double pixelsPerValue, double width, double left, double right)
        {
            if (m_scaleType == ScaleType.Logarithmic)
            {
                // logMinimum and logMaximum come from the caller, so logMaximum equal to
                // logMinimum makes this divide by zero.
                double offset = (LogClamp(value) - logMinimum) * width / (logMaximum - logMinimum);
                if (m_bReversed)
                {
                    return right - offset - 1.0;
                }
                return left + offset;
            }
            else
            {
                double offset2 = value * pixelsPerValue - segmentMinimum * pixelsPerValue;
                if (m_bReversed)
                {
                    return right - offset2 - 1.0;
                }
                return left + offset2;
            }
        }

        /// <summary>
        /// Converts array of axis values to axis coordinates
        /// </summary>
        public float[] ValuesToCoords(double[] xValues, bool UseDIP = true)
        {
            // Uses the current axis limits and returns DIP coordinates unless UseDIP is false.
            return ValuesToCoordsXY(xValues, m_dMinimum, m_dMaximum, UseDIP);
        }

        /// <summary>
        /// Converts an axis value to the corresponding screen coordinate
        /// </summary>
        /// <param name="xValue">value</param>
        public double ValueToCoordD(double xValue, bool UseDIP = true)
        {
            // Always uses the full-range search (no fwdSearchInfo, clamped). Only the DIP
            // conversion is optional.
            double coord = ValueToCoordPx(xValue, false, null);
            if (!UseDIP)
            {
                return coord;
            }
            return ElvaRo.WPF.Charting.Extensions.Extensions.PxToDip(coord, true);
        }

        /// <summary>
        /// Full-plot mapping for explicit limits, ignoring scale breaks and segments. An empty
        /// linear range gives offset 0 for every value.
        /// </summary>
        internal float ValueToCoordPx(double value, double minimum, double maximum)
        {
            if (m_scaleType == ScaleType.Linear)
            {
                double pixelsPerValue = 0.0;
                double range = maximum - minimum;
                if (range != 0.0)
                {
                    pixelsPerValue = (m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / range;
                }
                float offset = (float)((value - minimum) * pixelsPerValue);
                if (m_bReversed)
                {
                    return m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - offset - 1f;
                }
                return m_Chart.m_viewXY.m_iMarginLeft + offset;
            }
            else
            {
                double logMin = LogClamp(minimum);
                double logMax = LogClamp(maximum);
                float offset2 = (float)((LogClamp(value) - logMin) * (float)(m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / (logMax - logMin));
                if (m_bReversed)
                {
                    return m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - offset2 - 1f;
                }
                return m_Chart.m_viewXY.m_iMarginLeft + offset2;
            }
        }

        /// <summary>
        /// Pixel-based form of CoordToValue: the coordinate is used as a pixel with no DIP scaling.
        /// </summary>
        internal bool CoordToValuePx(int coord, out double value, bool rangeValidation = false)
        {
            return CoordToValue(coord, out value, rangeValidation, false);
        }

        // CoordToValueWithBreaks and GetSweepPageIndexFromCoordinate: Band and AnnotationXY call them on scale-break and
        // sweeping axes.
        internal double CoordToValueWithBreaks(int xCoord)
        {
            double xValue;
            // The success flag is discarded. The result is 0 when the chart or view is missing and
            // NaN when the column falls in a break gap.
            CoordToValuePx(xCoord, out xValue);
            return xValue;
        }

        internal int GetSweepPageIndexFromCoordinate(double coord)
        {
            // Page 0 is tested first, so a column covered by both pages (the sweep layout gives
            // page 1 the same rectangle) returns 0. -1 means no segment of either page covers it.
            if (m_segments.ListVisibleRangePage0.Exists(r => r.DrawRectangle.Left <= coord && coord <= r.DrawRectangle.Right))
                return 0;
            if (m_segments.ListVisibleRangePage1.Exists(r => r.DrawRectangle.Left <= coord && coord <= r.DrawRectangle.Right))
                return 1;
            return -1;
        }

        /// <summary>
        /// Pixel-based array form that maps against the given limits.
        /// </summary>
        internal float[] ValuesToCoordsPx(double[] values, double minimum, double maximum)
        {
            return ValuesToCoordsXY(values, minimum, maximum, false);
        }

        /// <summary>
        /// Converts many values at once. Without breaks, minimum and maximum set the linear or log
        /// mapping. With breaks the limits are ignored: each value is placed in its page-0 segment
        /// using XFactor. useDIP divides each result by m_Chart.rbjaj. A null chart or array gives
        /// null.
        /// </summary>
        internal float[] ValuesToCoordsXY(double[] values, double minimum, double maximum, bool useDIP)
        {
            if (m_Chart == null || values == null)
            {
                return null;
            }
            int count = values.Length;
            float[] array = new float[count];
            // The break check looks at the axis's own range, not at the minimum and maximum
            // arguments.
            bool is_break_scale = HasScaleBreaksInRange(0);
            if (m_scaleType == ScaleType.Linear)
            {
                if (is_break_scale)
                {
                    double pixelToValueScalar = m_segments.PageSettings0.XFactor;
                    for (int i = 0; i < count; i++)
                    {
                        double value = values[i];
                        // Each segment that does not contain the value writes NaN before the next
                        // is tried; a match overwrites it and stops. A value outside every segment
                        // therefore ends as NaN.
                        foreach (AxisRange scaleBreak in m_segments.ListVisibleRangePage0)
                        {
                            if (scaleBreak.Minimum <= value && value <= scaleBreak.Maximum)
                            {
                                double segmentWidth = scaleBreak.DrawRectangle.Width;
                                array[i] = (float)ValueToCoordInSegment(scaleBreak.Minimum, scaleBreak.LogMinimum, scaleBreak.LogMaximum, value, pixelToValueScalar, segmentWidth, scaleBreak.DrawRectangle.Left, scaleBreak.DrawRectangle.Right);
                                if (!useDIP)
                                {
                                    break;
                                }
                                array[i] /= m_Chart.rbjaj;
                                break;
                            }
                            array[i] = float.NaN;
                        }
                    }
                }
                else
                {
                    // Example: plot width 899 px and range 0..100 give 8.99 px per unit, so value
                    // 50 sits 449.5 px from the left margin.
                    double pixelsPerValue = 0.0;
                    double range = maximum - minimum;
                    if (range != 0.0)
                    {
                        pixelsPerValue = (m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / range;
                    }
                    for (int j = 0; j < count; j++)
                    {
                        float offset = (float)((values[j] - minimum) * pixelsPerValue);
                        if (m_bReversed)
                        {
                            array[j] = m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - offset - 1f;
                        }
                        else
                        {
                            array[j] = m_Chart.m_viewXY.m_iMarginLeft + offset;
                        }
                        if (useDIP)
                        {
                            array[j] /= m_Chart.rbjaj;
                        }
                    }
                }
            }
            else if (is_break_scale)
            {
                double pixelToValueScalar2 = m_segments.PageSettings0.XFactor;
                for (int k = 0; k < count; k++)
                {
                    double value2 = values[k];
                    foreach (AxisRange scaleBreak3 in m_segments.ListVisibleRangePage0)
                    {
                        if (scaleBreak3.Minimum <= value2 && value2 <= scaleBreak3.Maximum)
                        {
                            double segmentWidth2 = scaleBreak3.DrawRectangle.Width;
                            array[k] = (float)ValueToCoordInSegment(scaleBreak3.Minimum, scaleBreak3.LogMinimum, scaleBreak3.LogMaximum, value2, pixelToValueScalar2, segmentWidth2, scaleBreak3.DrawRectangle.Left, scaleBreak3.DrawRectangle.Right);
                            if (!useDIP)
                            {
                                break;
                            }
                            array[k] /= m_Chart.rbjaj;
                            break;
                        }
                        array[k] = float.NaN;
                    }
                }
            }
            else
            {
                // Log mapping scales each value's share of the log span by the plot width.
                double logMin = LogClamp(minimum);
                double logMax = LogClamp(maximum);
                for (int l = 0; l < count; l++)
                {
                    float offset2 = (float)((LogClamp(values[l]) - logMin) * (float)(m_Chart.rbixd - 1 - m_Chart.m_viewXY.m_iMarginLeft - m_Chart.m_viewXY.m_iMarginRight) / (logMax - logMin));
                    if (m_bReversed)
                    {
                        array[l] = m_Chart.rbixd - m_Chart.m_viewXY.m_iMarginRight - offset2 - 1f;
                    }
                    else
                    {
                        array[l] = m_Chart.m_viewXY.m_iMarginLeft + offset2;
                    }
                    if (useDIP)
                    {
                        array[l] /= m_Chart.rbjaj;
                    }
                }
            }
            return array;
        }
        #endregion ValueToCoord
        #region Fit
        /// <summary>
        /// Fits the axis range to the series on the axis.
        /// </summary>
        /// <param name="scaleChanged">Output argument: true if the scale limits were changed; false otherwise.</param>
        /// <param name="thorough">If true, the ranges are recalculated from the series data instead of cached statistics.</param>
        public void Fit(out bool scaleChanged, bool thorough)
        {
            // Fit gathers each visible, auto-fit series' X extent in parallel and combines it with
            // bar-specific extents. Equal limits are widened by half the previous range, and the
            // result goes to SetRange. scaleChanged is set when either limit moved by m_cdDIT or
            // more. With no series contributing, the range is left alone.
            scaleChanged = false;
            double previousMaximum = m_dMaximum;
            double previousMinimum = m_dMinimum;
            // ranges has one slot per series and each parallel iteration writes only its own slot.
            // Shared bar totals are guarded by lockObject.
            IList<SeriesBaseXY> seriesList = m_Chart.m_viewXY.GetSeriesOfAxisX(this);
            int seriesCount = seriesList.Count;
            SeriesRange[] ranges = new SeriesRange[seriesCount];
            double barMinimum = double.MaxValue;
            double barMaximum = double.MinValue;
            bool hasBars = false;
            ConcurrentBag<BarSeries> barSeriesBag = new ConcurrentBag<BarSeries>();
            object lockObject = new object();
            Parallel.For(0, seriesCount, global::ElvaRo.LCMultiThreading.Options, (i) =>
            {
                SeriesBaseXY seriesBaseXY = seriesList[i];
                if (seriesBaseXY.m_bVisible && seriesBaseXY.m_bIncludeInAutoFit)
                {
                    if (seriesBaseXY is PointLineSeriesBase)
                    {
                        PointLineSeriesBase pointLineSeries = seriesBaseXY as PointLineSeriesBase;
                        // Exact scanning runs when thorough is set or cached statistics are
                        // invalid; otherwise cached XMin and XMax are used.
                        if (thorough || !pointLineSeries.m_stat.StatDataValid)
                        {
                            double xMin, xMax;
                            if (pointLineSeries.GetXMinMax(out xMin, out xMax))
                            {
                                ranges[i].Max = xMax;
                                ranges[i].Min = xMin;
                                ranges[i].IsValid = true;
                                return;
                            }
                        }
                        else
                        {
                            ranges[i].Max = pointLineSeries.m_stat.XMax;
                            ranges[i].Min = pointLineSeries.m_stat.XMin;
                            ranges[i].IsValid = true;
                            return;
                        }
                    }
                    else if (seriesBaseXY is BlockSeriesBase)
                    {
                        BlockSeriesBase blockSeries = seriesBaseXY as BlockSeriesBase;
                        if (thorough || !blockSeries.m_stat.StatDataValid)
                        {
                            double xMin, xMax;
                            if (blockSeries.GetXMinMax(out xMin, out xMax))
                            {
                                ranges[i].Max = xMax;
                                ranges[i].Min = xMin;
                                ranges[i].IsValid = true;
                                return;
                            }
                        }
                        else
                        {
                            ranges[i].Max = blockSeries.m_stat.XMax;
                            ranges[i].Min = blockSeries.m_stat.XMin;
                            ranges[i].IsValid = true;
                            return;
                        }
                    }
                    else if (seriesBaseXY is BarSeries)
                    {
                        // Bars contribute through barMinimum and barMaximum. With vertical bars X
                        // is the bar location, and ranges[i] keeps only the last location.
                        BarSeries barSeries = seriesBaseXY as BarSeries;
                        int valueCount = barSeries.m_aValues.Length;
                        if (m_Chart.m_viewXY.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                        {
                            for (int j = 0; j < valueCount; j++)
                            {
                                ranges[i].Max = barSeries.m_dBaseLevel + barSeries.m_aValues[j].Location;
                                ranges[i].Min = barSeries.m_dBaseLevel + barSeries.m_aValues[j].Location;
                                ranges[i].IsValid = true;
                                lock (lockObject)
                                {
                                    hasBars = true;
                                    if (ranges[i].Max > barMaximum)
                                    {
                                        barMaximum = ranges[i].Max;
                                    }
                                    if (ranges[i].Min < barMinimum)
                                    {
                                        barMinimum = ranges[i].Min;
                                    }
                                }
                            }
                            return;
                        }
                        // Horizontal bars put their values along X. The series is queued for the
                        // stacking pass after the loop, and barMinimum starts from 0 here.
                        barMinimum = 0.0;
                        for (int k = 0; k < valueCount; k++)
                        {
                            ranges[i].Max = barSeries.m_dBaseLevel + barSeries.m_aValues[k].Value;
                            ranges[i].Min = barSeries.m_dBaseLevel + barSeries.m_aValues[k].Value;
                            ranges[i].IsValid = true;
                            lock (lockObject)
                            {
                                hasBars = true;
                            }
                        }
                        barSeriesBag.Add(barSeries);
                        return;
                    }
                    else if (seriesBaseXY is StockSeries)
                    {
                        StockSeries stockSeries = seriesBaseXY as StockSeries;
                        if (thorough || !stockSeries.m_stat.StatDataValid)
                        {
                            double xMin, xMax;
                            if (stockSeries.GetXMinMax(out xMin, out xMax))
                            {
                                ranges[i].Max = xMax;
                                ranges[i].Min = xMin;
                                ranges[i].IsValid = true;
                                return;
                            }
                        }
                        else
                        {
                            ranges[i].Max = stockSeries.m_stat.XMax;
                            ranges[i].Min = stockSeries.m_stat.XMin;
                            ranges[i].IsValid = true;
                            return;
                        }
                    }
                    else if (seriesBaseXY is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeries = seriesBaseXY as HighLowSeriesBase;
                        if (thorough || !highLowSeries.m_stat.StatDataValid)
                        {
                            double xMin, xMax;
                            if (highLowSeries.GetXMinMax(out xMin, out xMax))
                            {
                                ranges[i].Max = xMax;
                                ranges[i].Min = xMin;
                                ranges[i].IsValid = true;
                                return;
                            }
                        }
                        else
                        {
                            ranges[i].Max = highLowSeries.m_stat.XMax;
                            ranges[i].Min = highLowSeries.m_stat.XMin;
                            ranges[i].IsValid = true;
                            return;
                        }
                    }
                    else if (seriesBaseXY is IntensityGridSeries)
                    {
                        // Intensity grids always report their stored X limits, with no statistics
                        // check.
                        IntensityGridSeries gridSeries = (IntensityGridSeries)seriesBaseXY;
                        ranges[i].Max = gridSeries.m_dXMax;
                        ranges[i].Min = gridSeries.m_dXMin;
                        ranges[i].IsValid = true;
                        return;
                    }
                    else if (seriesBaseXY is IntensityMeshSeries)
                    {
                        double xMin, xMax;
                        if ((seriesBaseXY as IntensityMeshSeries).GetMinimumsAndMaximums(out xMin, out xMax, out double _, out double _, out double _, out double _))
                        {
                            ranges[i].Max = xMax;
                            ranges[i].Min = xMin;
                            ranges[i].IsValid = true;
                            return;
                        }
                    }
                    else if (seriesBaseXY is PolygonSeries)
                    {
                        PolygonSeries polygonSeries = seriesBaseXY as PolygonSeries;
                        if (thorough || !polygonSeries.m_stat.StatDataValid)
                        {
                            double xMin, xMax;
                            if (polygonSeries.GetMinMaxValues(out xMin, out xMax, out double _, out double _))
                            {
                                ranges[i].Max = xMax;
                                ranges[i].Min = xMin;
                                ranges[i].IsValid = true;
                                return;
                            }
                        }
                        else
                        {
                            ranges[i].Max = polygonSeries.m_stat.XMax;
                            ranges[i].Min = polygonSeries.m_stat.XMin;
                            ranges[i].IsValid = true;
                            return;
                        }
                    }
                    else if (seriesBaseXY is LineCollection)
                    {
                        // Line collections build their statistics on demand and then always report
                        // them.
                        LineCollection lineCollection = seriesBaseXY as LineCollection;
                        if (!lineCollection.m_stat.StatDataValid)
                        {
                            lineCollection.InitializeStat();
                        }
                        ranges[i].Max = lineCollection.m_stat.XMax;
                        ranges[i].Min = lineCollection.m_stat.XMin;
                        ranges[i].IsValid = true;
                        return;
                    }
                    else if (seriesBaseXY is ElvaRo.WPF.Charting.SeriesXY.ImageLayer)
                    {
                        // The image layer's extent is taken without checking the call's result.
                        double xMin, xMax;
                        (seriesBaseXY as ElvaRo.WPF.Charting.SeriesXY.ImageLayer).GetMinMaxValues(out xMin, out xMax, out double _, out double _);
                        ranges[i].Max = xMax;
                        ranges[i].Min = xMin;
                        ranges[i].IsValid = true;
                    }
                }
            });
            // Bars widen the range beyond their data so that whole bar groups stay visible.
            if (hasBars)
            {
                ElvaRo.WPF.Charting.Views.ViewXY.BarViewOptions barViewOptions = m_Chart.m_viewXY.m_barViewOptions;
                // For grouped vertical bars, the widest first and last bar groups across Y axes
                // with visible bars give pixel extents. Unstacked groups add spacing between their
                // bars. A detached temporary axis spanning the bar limits converts those pixels
                // into value margins.
                if (m_Chart.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation && barViewOptions.m_orientation == BarsOrientation.Vertical)
                {
                    int leftExtent = 0;
                    int rightExtent = 0;
                    if (m_Chart.m_viewXY.m_listYAxes != null)
                    {
                        foreach (AxisY axisY in m_Chart.m_viewXY.m_listYAxes)
                        {
                            bool hasVisibleBars = false;
                            foreach (SeriesBaseXY seriesBaseXY2 in m_Chart.m_viewXY.GetSeriesOfAxisY(axisY))
                            {
                                if (seriesBaseXY2 is BarSeries && seriesBaseXY2.m_bVisible)
                                {
                                    hasVisibleBars = true;
                                    break;
                                }
                            }
                            if (hasVisibleBars)
                            {
                                if (axisY.m_barGroupDataFirst != null)
                                {
                                    int groupWidth = 0;
                                    if (barViewOptions.m_enumStacking == BarsStacking.None)
                                    {
                                        groupWidth = axisY.m_barGroupDataFirst.TotalThickness + (axisY.m_barGroupDataFirst.Values.Count - 1) * barViewOptions.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        groupWidth = axisY.m_barGroupDataFirst.TotalThickness;
                                    }
                                    if (groupWidth > leftExtent)
                                    {
                                        leftExtent = groupWidth;
                                    }
                                }
                                if (axisY.m_barGroupDataLast != null)
                                {
                                    int groupWidth2 = 0;
                                    if (barViewOptions.m_enumStacking == BarsStacking.None)
                                    {
                                        groupWidth2 = axisY.m_barGroupDataLast.TotalThickness + (axisY.m_barGroupDataLast.Values.Count - 1) * barViewOptions.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        groupWidth2 = axisY.m_barGroupDataLast.TotalThickness;
                                    }
                                    if (groupWidth2 > rightExtent)
                                    {
                                        rightExtent = groupWidth2;
                                    }
                                }
                                AxisX temporaryXAxis_ = new AxisX(null);
                                temporaryXAxis_.m_dMinimum = barMinimum;
                                temporaryXAxis_.m_dMaximum = barMaximum;
                                barMinimum -= m_Chart.m_viewXY.PixelRangeToValueRange(temporaryXAxis_, leftExtent, 0, -1, -1.0);
                                barMaximum += m_Chart.m_viewXY.PixelRangeToValueRange(temporaryXAxis_, rightExtent, 0, -1, -1.0);
                                temporaryXAxis_.Dispose();
                            }
                        }
                    }
                }
                else if (barViewOptions.m_orientation == BarsOrientation.Horizontal)
                {
                    // Horizontal bars recompute the X limits from scratch from the queued series.
                    barMinimum = double.MaxValue;
                    // Stacked bars sum positive and negative deviations from the base level per
                    // index. Example: base 0 with values [3, -2] and [4, 1] gives positive sums
                    // [7, 1] and negative sums [0, -2], so the X range is -2..7.
                    if (barViewOptions.m_enumStacking == BarsStacking.Stack)
                    {
                        int maxValueCount = 0;
                        foreach (BarSeries barseries in barSeriesBag)
                        {
                            int valueCount = barseries.m_aValues.Length;
                            if (valueCount > maxValueCount)
                            {
                                maxValueCount = valueCount;
                            }
                        }
                        double[] positiveSums = new double[maxValueCount];
                        double[] negativeSums = new double[maxValueCount];
                        foreach (BarSeries barseries2 in barSeriesBag)
                        {
                            int valueCount2 = barseries2.m_aValues.Length;
                            for (int l = 0; l < valueCount2; l++)
                            {
                                double delta = barseries2.m_aValues[l].Value - barseries2.m_dBaseLevel;
                                if (0.0 <= delta)
                                {
                                    positiveSums[l] += delta;
                                }
                                else
                                {
                                    negativeSums[l] += delta;
                                }
                            }
                        }
                        barMaximum = double.MinValue;
                        for (int j = 0; j < maxValueCount; j++)
                        {
                            if (positiveSums[j] > barMaximum)
                            {
                                barMaximum = positiveSums[j];
                            }
                            if (negativeSums[j] < barMinimum)
                            {
                                barMinimum = negativeSums[j];
                            }
                        }
                    }
                    else if (barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
                    {
                        // Stretched stacks span up to the configured stack sum. barMinimum stays
                        // at double.MaxValue, so it never lowers the combined minimum.
                        barMaximum = barViewOptions.m_dStackSum;
                    }
                    else
                    {
                        // Unstacked horizontal bars span from the lowest of values and base levels
                        // to the highest value, starting the maximum at 0.
                        barMaximum = 0.0;
                        int maxValueCount2 = 0;
                        foreach (BarSeries barseries3 in barSeriesBag)
                        {
                            int valueCount3 = barseries3.m_aValues.Length;
                            if (valueCount3 > maxValueCount2)
                            {
                                maxValueCount2 = valueCount3;
                            }
                        }
                        foreach (BarSeries barseries4 in barSeriesBag)
                        {
                            int valueCount4 = barseries4.m_aValues.Length;
                            for (int m = 0; m < valueCount4; m++)
                            {
                                double barValue = barseries4.m_dBaseLevel + barseries4.m_aValues[m].Value;
                                if (barValue > barMaximum)
                                {
                                    barMaximum = barValue;
                                }
                                if (barValue < barMinimum)
                                {
                                    barMinimum = barValue;
                                }
                                if (barseries4.m_dBaseLevel < barMinimum)
                                {
                                    barMinimum = barseries4.m_dBaseLevel;
                                }
                            }
                        }
                    }
                }
            }

            // Combines every valid series range, then merges the bar limits into it.
            double minimum = double.MaxValue;
            double maximum = double.MinValue;
            bool hasRange = false;
            for (int n = 0; n < seriesCount; n++)
            {
                if (ranges[n].IsValid)
                {
                    if (ranges[n].Max > maximum)
                    {
                        maximum = ranges[n].Max;
                    }
                    if (ranges[n].Min < minimum)
                    {
                        minimum = ranges[n].Min;
                    }
                    hasRange = true;
                }
            }
            if (hasBars)
            {
                if (barMaximum > maximum)
                {
                    maximum = barMaximum;
                }
                if (barMinimum < minimum)
                {
                    minimum = barMinimum;
                }
            }

            if (hasBars || hasRange)
            {
                // A single X value would give a zero range, so the previous range is split around
                // it. Example: all data at 5 with previous range 0..10 gives 0..10 again.
                if (minimum == maximum)
                {
                    double previousRange = Math.Abs(previousMaximum - previousMinimum);
                    minimum -= previousRange / 2.0;
                    maximum += previousRange / 2.0;
                }
                // Any sentinel still in place keeps the current axis limit for that side.
                if (double.MaxValue == minimum)
                {
                    minimum = m_dMinimum;
                }
                if (double.MinValue == maximum)
                {
                    maximum = m_dMaximum;
                }
                SetRange(minimum, maximum);
            }
            // scaleChanged is set when either limit moved by at least m_cdDIT from its value
            // before the fit.
            if (!(previousMaximum - m_cdDIT < m_dMaximum) || !(m_dMaximum < previousMaximum + m_cdDIT) || !(previousMinimum - m_cdDIT < m_dMinimum) || !(m_dMinimum < previousMinimum + m_cdDIT))
            {
                scaleChanged = true;
            }
        }
        #endregion

        #region DropOld
        /// <summary>
        /// Drops data older than the current minimum from every series on this axis, removes old
        /// chart event markers for this axis, and trims grouped bar series. The chart or view
        /// settings decide whether each kind is removed.
        /// </summary>
        internal void Dropold()
        {
            if (m_Chart == null)
            {
                return;
            }
            IList<SeriesBaseXY> seriesList = m_Chart.m_viewXY.GetSeriesOfAxisX(this);
            double minimum = m_dMinimum;
            DropOldSeriesData(seriesList, minimum);
            if (m_Chart.m_viewXY.m_bDropOldEventMarkers)
            {
                // Iterating backwards keeps the remaining indices valid while markers are removed
                // and disposed.
                for (int i = ((m_Chart.m_viewXY.m_listChartEventMarkers != null) ? m_Chart.m_viewXY.m_listChartEventMarkers.Count : 0) - 1; i >= 0; i--)
                {
                    ChartEventMarker chartEventMarker = m_Chart.m_viewXY.m_listChartEventMarkers[i];
                    if (ReferenceEquals(chartEventMarker.m_axisX, this) && chartEventMarker.m_dXValue < minimum)
                    {
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.RemoveAndDispose<ChartEventMarker>(m_Chart.m_viewXY.m_listChartEventMarkers, i);
                    }
                }
            }
            if (m_Chart.m_viewXY.m_listBarSeries != null)
            {
                foreach (BarSeries barSeries in m_Chart.m_viewXY.m_listBarSeries)
                {
                    if (m_Chart.m_viewXY.m_bDropOldSeriesData && m_Chart.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
                    {
                        bool drop = true;
                        // In Scrolling mode bars are trimmed only once their first location is
                        // more than a third of the range before the minimum. Example: range 30..60
                        // waits until the first bar is below 20.
                        if (m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            drop = false;
                            if (barSeries.m_aValues.Length != 0 && barSeries.m_aValues[0].Location < m_dMinimum - (m_dMaximum - m_dMinimum) / 3.0)
                            {
                                drop = true;
                            }
                        }
                        if (drop)
                        {
                            double firstLocation = 0.0;
                            if (barSeries.m_aValues.Length != 0)
                            {
                                firstLocation = barSeries.m_aValues[0].Location;
                            }
                            // Everything before the minimum is deleted, and the change is reported
                            // with the first location it had before deletion.
                            barSeries.DeleteValuesBeforeX(minimum);
                            barSeries.DataPointCollectionChanged(firstLocation, minimum);
                        }
                    }
                }
            }
        }

        void DropOldSeriesData(IList<SeriesBaseXY> seriesList, double xLimit)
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
            // Screen limit for trimming geometry: half a plot width left of the control, or 1.5
            // widths to the right when reversed.
            float limitCoord = -(float)m_Chart.rbixd / 2f;
            if (m_bReversed)
            {
                limitCoord = 1.5f * m_Chart.rbixd;
            }
            // Series are processed in parallel, so DropOldDataOfSeries must only touch the series
            // it is given.
            Parallel.For(0, count,
                global::ElvaRo.LCMultiThreading.Options,
                (k) => DropOldDataOfSeries(seriesList[k], xLimit, limitCoord)
            );
        }

        /// <summary>
        /// Applies the scroll-mode drop rule to one series. Scrolling drops data once the oldest
        /// point is older than a keep level behind the minimum, or only clips drawn geometry when
        /// data dropping is off. Triggering drops data older than three ranges. None, Stepping and
        /// Sweeping always drop before xLimit. Deletion also needs the view's drop-old-data
        /// setting, and markers follow their own setting.
        /// </summary>
        void DropOldDataOfSeries(SeriesBaseXY series, double xLimit, float limitCoord)
        {
            bool dropOldData = false;
            bool trimGeometry = false;
            if (m_enumScrollMode == XAxisScrollMode.Scrolling)
            {
                dropOldData = false;
                trimGeometry = false;
                if (m_Chart.m_viewXY.m_bDropOldSeriesData)
                {
                    if (series is PointLineSeries)
                    {
                        PointLineSeries pointLineSeries = series as PointLineSeries;
                        if (pointLineSeries.m_iPointCount > 0)
                        {
                            if (pointLineSeries.m_pointsType == PointsType.Points)
                            {
                                // Keep threshold: minimum minus range × keep level / 10. Example:
                                // range 100..200 with keep level 5 drops once the first point is
                                // before 50. After that, everything before xLimit goes, not just
                                // what lies before the threshold.
                                if (pointLineSeries.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
                                {
                                    dropOldData = true;
                                    trimGeometry = true;
                                }
                            }
                            else if (pointLineSeries.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
                            {
                                dropOldData = true;
                                trimGeometry = true;
                            }
                        }
                    }
                    else if (series is SampleDataSeries)
                    {
                        SampleDataSeries sampleDataSeries = series as SampleDataSeries;
                        if (sampleDataSeries.m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * (sampleDataSeries.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            dropOldData = true;
                            trimGeometry = true;
                        }
                    }
                    else if (series is BlockSeriesBase)
                    {
                        BlockSeriesBase blockSeriesBase = series as BlockSeriesBase;
                        PointDouble2D pointDouble2D;
                        if (blockSeriesBase.GetPointAtIndex(0, out pointDouble2D) && m_Chart.m_viewXY.m_bDropOldSeriesData && pointDouble2D.X < m_dMinimum - (m_dMaximum - m_dMinimum) * (blockSeriesBase.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            dropOldData = true;
                            trimGeometry = true;
                        }
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeriesBase = series as HighLowSeriesBase;
                        if (highLowSeriesBase.m_iPointCount > 0 && highLowSeriesBase.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (highLowSeriesBase.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            dropOldData = true;
                            trimGeometry = true;
                        }
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries stockSeries = series as StockSeries;
                        if (0 < stockSeries.m_iDataCount && DateTimeToAxisValue(stockSeries.m_aDataPoints[0].Date) < m_dMinimum - (m_dMaximum - m_dMinimum) * stockSeries.m_iScrollModePointsKeepLevel / 10.0)
                        {
                            dropOldData = true;
                            trimGeometry = true;
                        }
                    }
                }
                // With data dropping off, only rendering is trimmed: a series whose first point
                // lies beyond the screen limit has its drawn geometry clipped at xLimit, and its
                // data is kept.
                if (!trimGeometry && !m_Chart.m_viewXY.m_bDropOldSeriesData)
                {
                    float value = 0f;
                    bool hasFirstCoord = false;
                    if (series is PointLineSeries)
                    {
                        hasFirstCoord = (series as PointLineSeries).GetCursorSnapYPos(this, out value);
                    }
                    else if (series is SampleDataSeries)
                    {
                        hasFirstCoord = (series as SampleDataSeries).rbnlk(this, out value);
                    }
                    else if (series is BlockSeriesBase)
                    {
                        hasFirstCoord = false;
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        hasFirstCoord = (series as HighLowSeriesBase).rbnlk(this, out value);
                    }
                    if (hasFirstCoord)
                    {
                        if (m_bReversed && value > limitCoord)
                        {
                            trimGeometry = true;
                        }
                        else if (!m_bReversed && value < limitCoord)
                        {
                            trimGeometry = true;
                        }
                    }
                }
                // Clipping removes drawn geometry before xLimit without deleting points. Block
                // series are not clipped.
                if (trimGeometry)
                {
                    if (series is PointLineSeries)
                    {
                        (series as PointLineSeries).ClipGeometriesAtX(this, xLimit);
                    }
                    else if (series is SampleDataSeries)
                    {
                        (series as SampleDataSeries).rbnfi(this, xLimit);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        (series as HighLowSeriesBase).rbnfi(this, xLimit);
                    }
                }
            }
            else if (m_enumScrollMode == XAxisScrollMode.Triggering)
            {
                // Triggering keeps three full ranges of history. Example: range 100..200 drops
                // data before -200, and xLimit moves to that threshold.
                dropOldData = false;
                if (series is PointLineSeries)
                {
                    PointLineSeries pointLineSeries2 = series as PointLineSeries;
                    if (pointLineSeries2.m_iPointCount > 0)
                    {
                        if (pointLineSeries2.m_pointsType == PointsType.Points)
                        {
                            if (pointLineSeries2.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                            {
                                dropOldData = true;
                            }
                        }
                        else if (pointLineSeries2.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                        {
                            dropOldData = true;
                        }
                    }
                }
                else if (series is SampleDataSeries)
                {
                    if ((series as SampleDataSeries).m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        dropOldData = true;
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    if ((series as BlockSeriesBase).rbrkw() < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        dropOldData = true;
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    HighLowSeriesBase highLowSeriesBase2 = series as HighLowSeriesBase;
                    if (highLowSeriesBase2.m_iPointCount > 0 && highLowSeriesBase2.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
                    {
                        dropOldData = true;
                    }
                }
                if (dropOldData)
                {
                    xLimit = m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0;
                }
            }
            else
            {
                // Modes other than Scrolling and Triggering drop everything before xLimit.
                dropOldData = true;
            }
            if (dropOldData)
            {
                // Each branch records the first X before deletion and passes it with xLimit to the
                // series' drop notification.
                if (m_Chart.m_viewXY.m_bDropOldSeriesData)
                {
                    if (series is PointLineSeries)
                    {
                        PointLineSeries pointLineSeries3 = (PointLineSeries)series;
                        double firstX = 0.0;
                        if (pointLineSeries3.m_points.Length != 0)
                        {
                            firstX = pointLineSeries3.m_points[0].X;
                        }
                        pointLineSeries3.DeletePointsBeforeX(xLimit);
                        pointLineSeries3.RaiseOldDataDropped(firstX, xLimit);
                    }
                    else if (series is SampleDataSeries)
                    {
                        SampleDataSeries sampleDataSeries2 = series as SampleDataSeries;
                        double dFirstSampleTimeStamp = sampleDataSeries2.m_dFirstSampleTimeStamp;
                        sampleDataSeries2.DeleteSamplesBeforeX(xLimit, false);
                        sampleDataSeries2.rbncn(dFirstSampleTimeStamp, xLimit);
                    }
                    else if (series is SampleDataBlockSeries)
                    {
                        SampleDataBlockSeries sampleDataBlockSeries = series as SampleDataBlockSeries;
                        double dFirstSampleTimeStamp2 = sampleDataBlockSeries.m_dFirstSampleTimeStamp;
                        sampleDataBlockSeries.DeleteSamplesBeforeX(xLimit, false);
                        sampleDataBlockSeries.RaiseOldDataDroppedEvent(dFirstSampleTimeStamp2, xLimit);
                    }
                    else if (series is LiteLineSeries)
                    {
                        LiteLineSeries liteLineSeries = series as LiteLineSeries;
                        double firstX2 = liteLineSeries.GetSeriesXFromIndex(0);
                        liteLineSeries.DeletePointsBeforeX(xLimit, false);
                        liteLineSeries.RaiseOldDataDroppedEvent(firstX2, xLimit);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeriesBase3 = series as HighLowSeriesBase;
                        double firstX3 = 0.0;
                        if (highLowSeriesBase3.m_points.Length != 0)
                        {
                            firstX3 = highLowSeriesBase3.m_points[0].X;
                        }
                        highLowSeriesBase3.DeletePointsBeforeX(xLimit);
                        highLowSeriesBase3.rbncn(firstX3, xLimit);
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries stockSeries2 = series as StockSeries;
                        double firstX4 = 0.0;
                        if (stockSeries2.m_aDataPoints != null)
                        {
                            if (stockSeries2.m_aDataPoints.Length != 0)
                            {
                                firstX4 = this.DateTimeToAxisValue(stockSeries2.m_aDataPoints[0].Date);
                            }
                        }
                        stockSeries2.DeletePointsBeforeX(xLimit, this, true);
                        stockSeries2.rbncn(firstX4, xLimit);
                    }
                }
                // Series types with no marker list leave list null and skip the loop; the others
                // lose markers before xLimit, removed from the end and disposed.
                if (m_Chart.m_viewXY.m_bDropOldEventMarkers)
                {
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

                    for (int index = ((list != null) ? list.Count : 0) - 1; index >= 0; index--)
                    {
                        if (list[index].m_dXValue < xLimit)
                        {
                            SeriesEventMarker tempSeriesEventMarker = list[index];
                            list.RemoveAt(index);
                            ((IDisposable)tempSeriesEventMarker).Dispose();
                        }
                    }
                }
            }
        }
        #endregion

        #region MeasureAxisSize
        internal float MeasureAxisSize(ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout axisLayout, int axisIndex, double minimum, double maximum, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, int graphWidth)
        {
            // The cache is used only when labels are hidden or a positive label size is already
            // known. A visible label set with size 0 is always re-measured.
            if (0f <= m_fCachedAxisSize)
            {
                if (!m_bLabelsVisible || m_bLabelsVisible && 0f < m_fValueLabelMaxSize)
                {
                    return m_fCachedAxisSize;
                }
            }
            // The label font reference is reattached to this axis when it has no parent.
            if (m_labelsFontRef.m_Parent == null)
            {
                m_labelsFontRef.SetNewParent(this);
            }
            global::ElvaRo.RenderingDefinitions.SharedFont labelsFont = m_labelsFont;
            float labelsHeight = 0f;
            if (m_bLabelsVisible)
            {
                // Labels are re-measured when no label size or no widths are stored. This
                // recomputes the label format, the major tick values, each label's width and the
                // largest label size across the axis.
                if (m_fValueLabelMaxSize <= 0f || m_listLabelWidths.Count < 1)
                {
                    m_aMajorGrid = null;
                    // Auto formatting picks the step (auto spacing or fixed tick spacing), lets
                    // CalculateAutolabelsFormat choose a format for it, and stores that format as
                    // the time or number format along with MinStep.
                    if (m_bAutoFormatLabels)
                    {
                        double divSpacing = 1.0;
                        if (m_bAutoDivSpacing)
                        {
                            divSpacing = CalculateAutoDivSpacing(graphWidth, minimum, maximum);
                        }
                        else
                        {
                            int divCount;
                            divSpacing = CalculateTickSpace(minimum, maximum, graphWidth, out divCount);
                        }
                        double roundedSpacing = divSpacing;
                        string format = global::tawgm.rbqwg(77127);
                        CalculateAutolabelsFormat(divSpacing, ref format, ref roundedSpacing, double.NaN);
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        {
                            m_segments.PageSettings0.TimeFormat = format;
                            rbqlt = format;
                        }
                        else
                        {
                            m_segments.PageSettings0.TickTextFormat = format;
                            rbqls = format;
                        }
                        m_segments.PageSettings0.MinStep = divSpacing;
                    }
                    else
                    {
                        m_segments.PageSettings0.TimeFormat = m_strLabelsTimeFormat;
                        m_segments.PageSettings0.TickTextFormat = m_strLabelsNumberFormat;
                        rbqlt = m_strLabelsTimeFormat;
                        rbqls = m_strLabelsNumberFormat;
                    }
                    // Tick values computed here are kept in m_aMajorGrid for LayoutSegments to
                    // reuse.
                    m_aMajorGrid = GetMajorDivValues(minimum, maximum, graphWidth, false);
                    if (m_aMajorGrid != null)
                    {
                        int count = m_aMajorGrid.Length;
                        m_listLabelWidths.Clear();
                        bool simpleFormat;
                        for (int i = 0; i < count; i++)
                        {
                            double value = m_aMajorGrid[i];
                            string label = FormatAxisValue(value, m_segments.PageSettings0.TimeFormat, m_segments.PageSettings0.TickTextFormat, out simpleFormat);
                            if (!string.IsNullOrEmpty(label))
                            {
                                m_listLabelWidths.Add(MeasureLabel(label));
                            }
                        }
                        // End-point labels add one measured width at each end of the list.
                        if (m_bEndPointLabelsVisible)
                        {
                            string endLabel = FormatAxisValue(minimum, m_segments.PageSettings0.TimeFormat, GetAxisEndPointLabelFormat(minimum), out simpleFormat);
                            if (!string.IsNullOrEmpty(endLabel))
                            {
                                m_listLabelWidths.Insert(0, MeasureLabel(endLabel));
                            }
                            endLabel = FormatAxisValue(maximum, m_segments.PageSettings0.TimeFormat, GetAxisEndPointLabelFormat(minimum), out simpleFormat);
                            if (!string.IsNullOrEmpty(endLabel))
                            {
                                m_listLabelWidths.Add(MeasureLabel(endLabel));
                            }
                        }
                        // rbqar receives rblfm applied to the collected widths, truncated to int.
                        rbqar = (int)MathRoutines.rblfm<float>(m_listLabelWidths);
                    }
                    else
                    {
                        // No tick values means no labels to reserve space for.
                        m_fValueLabelMaxSize = 0f;
                    }
                }
                labelsHeight = m_fValueLabelMaxSize;
            }
            // Title and units sizes are measured once and kept in rbnbf; a negative width marks
            // them as not yet measured.
            if (m_title != null && m_title.m_bVisible)
            {
                if (m_title.rbnbf.Width < 0f)
                {
                    m_title.rbnbf = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, measureText).ToRenderingType();
                }
                m_fTitleHeight = m_title.rbnbf.Height;
            }
            else
            {
                m_fTitleHeight = 0f;
            }
            if (m_units != null && m_units.m_bVisible)
            {
                if (m_units.rbnbf.Width < 0f)
                {
                    m_units.rbnbf = AxisBase.CalculateSizeOfString(m_units.m_strTitleText, m_units.m_font, m_units.m_dAngle, measureText).ToRenderingType();
                }
                m_fUnitsHeight = m_units.rbnbf.Height;
            }
            else
            {
                m_fUnitsHeight = 0f;
            }
            // Centered ticks reach only half their length outward, so only half counts toward the
            // axis size.
            int majorTickLength = 0;
            if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
            {
                if (m_majorTickStyle.Alignment == Alignment.Center)
                {
                    majorTickLength = m_majorTickStyle.m_iLineLength / 2;
                }
                else
                {
                    majorTickLength = m_majorTickStyle.m_iLineLength;
                }
            }
            // Custom ticks can extend the tick space to their longest tick.
            if (m_bCustomTicksEnabled)
            {
                majorTickLength = Math.Max(majorTickLength, GetCustomAxisMaxTickLength());
            }
            int minorTickLength = 0;
            if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible)
            {
                if (m_minorTickStyle.Alignment == Alignment.Center)
                {
                    minorTickLength = m_minorTickStyle.m_iLineLength / 2;
                }
                else if (axisLayout != null)
                {
                    minorTickLength = m_minorTickStyle.m_iLineLength;
                }
            }
            // Space below the axis line is the major tick plus the label gap plus the label
            // height, and at least the minor tick plus 2 px. Example: tick 6, gap 4 and labels 14
            // give 24.
            double size = majorTickLength + m_dLabelTickGap;
            if (0f < labelsHeight)
            {
                size += labelsHeight;
            }
            if (size < minorTickLength + 2)
            {
                size = minorTickLength + 2;
            }
            // Autoplacement Off adds the full title height. Otherwise the title's alignment and
            // the axis's side and stacking order decide how much of the title overlaps space
            // already reserved.
            if (axisLayout != null && !axisLayout.m_bXAxisTitleAutoplacement)
            {
                float titleSize = Math.Max(m_fTitleHeight, m_fUnitsHeight);
                if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.Off)
                {
                    size += titleSize;
                }
                else
                {
                    XAxisAutoPlacement placement = axisLayout.m_XAxisAutoPlacement;
                    // The axis is on top for AllTop, for even indices with TopThenBottom, or for
                    // odd indices with BottomThenTop.
                    bool isTop = placement == XAxisAutoPlacement.AllTop
                        || (placement == XAxisAutoPlacement.TopThenBottom && axisIndex % 2 == 0)
                        || (placement == XAxisAutoPlacement.BottomThenTop && axisIndex % 2 == 1);
                    if (isTop)
                    {
                        // The outermost top axis is index 0 for AllTop, AllBottom or
                        // TopThenBottom, and index 1 for BottomThenTop.
                        bool isOutermost = (placement == XAxisAutoPlacement.AllTop || placement == XAxisAutoPlacement.AllBottom) && axisIndex == 0 || (placement == XAxisAutoPlacement.TopThenBottom && axisIndex == 0 || placement == XAxisAutoPlacement.BottomThenTop && axisIndex == 1);
                        // On top, a Top-aligned title needs its distance plus height, a
                        // Center-aligned one needs half its height when outermost and full height
                        // otherwise, and a Bottom-aligned one needs space only when not outermost.
                        if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.rbnbf.Height));
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
                        {
                            if (isOutermost)
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.rbnbf.Height / 2f);
                            }
                            else
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.rbnbf.Height);
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom && !isOutermost)
                        {
                            size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.rbnbf.Height));
                        }
                    }
                    else
                    {
                        // Bottom axes mirror the top rules: index 0 is outermost for
                        // BottomThenTop, index 1 for TopThenBottom.
                        bool isOutermost2 = (placement == XAxisAutoPlacement.AllTop || placement == XAxisAutoPlacement.AllBottom) && axisIndex == 0 || (placement == XAxisAutoPlacement.BottomThenTop && axisIndex == 0 || placement == XAxisAutoPlacement.TopThenBottom && axisIndex == 1);
                        if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            if (!isOutermost2)
                            {
                                size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.rbnbf.Height));
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
                        {
                            if (isOutermost2)
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.rbnbf.Height / 2f);
                            }
                            else
                            {
                                size = Math.Max(size, majorTickLength + m_dLabelTickGap + m_title.rbnbf.Height);
                            }
                        }
                        else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            size = Math.Max(size, (double)(m_title.m_iDistanceFromAxis + m_title.rbnbf.Height));
                        }
                    }
                }
            }
            else
            {
                // Without an axis layout, or with title autoplacement on, the taller of title and
                // units is added. Example: 24 + 16 for the title gives 40.
                size += Math.Max(m_fTitleHeight, m_fUnitsHeight);
            }
            double thickness = (float)m_dAxisThickness;
            thickness = Math.Max(thickness, m_scaleNib.m_size.m_dHeight);
            thickness += size;
            m_fCachedAxisSize = (float)thickness;
            return m_fCachedAxisSize;

            // Returns the label's extent along the axis and raises m_fValueLabelMaxSize to its
            // extent across it. A null measureText gives an empty rectangle, so that label adds
            // nothing.
            float MeasureLabel(string text)
            {
                RectangleRD bounds;
                // Labels at 0 or 180 degrees add their height to m_fValueLabelMaxSize and their width to the
                // list. At 90 or 270 degrees the two are swapped.
                if (m_dLabelsAngle == 0.0 || m_dLabelsAngle == 180.0 || m_dLabelsAngle == -180.0)
                {
                    bounds = RectangleRD.Empty;
                    if (measureText != null)
                    {
                        bounds = measureText.Invoke(text, labelsFont);
                    }
                    if (m_fValueLabelMaxSize < bounds.Height)
                    {
                        m_fValueLabelMaxSize = bounds.Height;
                    }
                    return bounds.Width;
                }
                RectangleRD rotatedBounds;
                if (m_dLabelsAngle == 90.0 || m_dLabelsAngle == 270.0 || m_dLabelsAngle == -90.0)
                {
                    rotatedBounds = RectangleRD.Empty;
                    if (measureText != null)
                    {
                        rotatedBounds = measureText.Invoke(text, labelsFont);
                    }
                    if (m_fValueLabelMaxSize < rotatedBounds.Width)
                    {
                        m_fValueLabelMaxSize = rotatedBounds.Width;
                    }
                    return rotatedBounds.Height;
                }
                // Other angles use the rotated size from CalculateSizeOfString: its height is the
                // perpendicular extent and its width the extent along the axis.
                SizeFloat labelSize = AxisBase.CalculateSizeOfString(text, labelsFont, m_dLabelsAngle, measureText);
                m_fValueLabelMaxSize = Math.Max(m_fValueLabelMaxSize, labelSize.Height);
                return labelSize.Width;
            }
        }
        #endregion

        #region Division values
        internal double[] GetMajorDivValues(double minimum, double maximum, int graphWidth, bool secondPass = false)
        {
            // Picks tick values in priority order: auto spacing for linear axes without custom
            // ticks, custom tick values inside the range, log ticks, then fixed linear ticks.
            // Custom ticks with none in range give null.
            bool isLogarithmic = m_scaleType == ScaleType.Logarithmic;
            double[] values = null;
            AxisPageSettings formatInfo = m_segments.PageSettings0;
            // The auto path also writes its label format into PageSettings0.AutoLabelsFormat
            // through the out argument.
            if (m_bAutoDivSpacing && !isLogarithmic && !m_bCustomTicksEnabled)
            {
                values = GetAutoDivPositions(graphWidth, out formatInfo.AutoLabelsFormat, minimum, maximum);
            }
            else if (m_bCustomTicksEnabled && 0 < m_listSortedCustomAxisTicks.Count)
            {
                CustomAxisTickCollection ticks = m_listSortedCustomTicks;
                int tickCount = ticks.Count;
                double[] tickValues = new double[tickCount];
                double tickValue;
                int valueCount = 0;
                for (int i = 0; i < tickCount; i++)
                {
                    tickValue = ticks[i].m_dValue;
                    if (minimum <= tickValue && tickValue <= maximum)
                    {
                        tickValues[valueCount++] = tickValue;
                    }
                }
                // The buffer is trimmed to the values in range; when none are in range, values
                // stays null.
                if (0 < valueCount)
                {
                    if (valueCount != tickCount)
                    {
                        Array.Resize<double>(ref tickValues, valueCount);
                    }
                    values = tickValues;
                }
            }
            else if (isLogarithmic)
            {
                values = CalculateMajorTicksLog();
            }
            else
            {
                values = CalculateMajorTicks(minimum, maximum, graphWidth);
            }
            return values;
        }
        #endregion

        #region TouchZoom
        /// <summary>
        /// Records the values under both fingers and which finger is nearer the range start
        /// (m_bReverseTouchMinMax). UpdateTouchZoom keeps those values pinned under the fingers.
        /// </summary>
        internal void StartTouchZoom(PointFloat point1, PointFloat point2)
        {
            if (m_bZoomingEnabled)
            {
                TouchZoomStart();
                // Scale breaks need gap-aware conversion: the start coordinate is taken unclamped
                // and both fingers are converted across breaks, so a finger inside a gap still
                // gets a value.
                if (HasEnabledScaleBreaks())
                {
                    float startCoord = ValueToCoordPx(m_dStoredMin, true, null);
                    // The second finger anchors the zoom when it is nearer the range start than
                    // the first finger.
                    m_bReverseTouchMinMax = Math.Abs(startCoord - point2.X) < Math.Abs(startCoord - point1.X);
                    m_dTouchV1 = CoordToValueAcrossBreaks((int)point1.X);
                    m_dTouchV2 = CoordToValueAcrossBreaks((int)point2.X);
                    return;
                }
                float startCoord2 = ValueToCoordPx(m_dStoredMin, false, null);
                m_bReverseTouchMinMax = Math.Abs(startCoord2 - point2.X) < Math.Abs(startCoord2 - point1.X);
                CoordToValuePx((int)point1.X, out m_dTouchV1, false);
                CoordToValuePx((int)point2.X, out m_dTouchV2, false);
            }
        }

        /// <summary>
        /// Recomputes the pending zoom range in m_dBeforeZoomMin and m_dBeforeZoomMax from the
        /// finger spread. It does not apply the range to the axis. The span scales by start
        /// distance over current distance, and the minimum is solved so that the anchored finger's
        /// value stays under that finger.
        /// </summary>
        internal void UpdateTouchZoom(PointFloat startPoint1, PointFloat startPoint2, PointFloat currentPoint1, PointFloat currentPoint2)
        {
            if (m_bZoomingEnabled)
            {
                ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view = m_Parent as ElvaRo.WPF.Charting.Views.ViewXY.ViewXY;
                double startRange;
                if (m_scaleType == ScaleType.Linear)
                {
                    startRange = m_dStoredMax - m_dStoredMin;
                }
                else
                {
                    startRange = Math.Log(m_dStoredMax, m_dLogBase) - Math.Log(m_dStoredMin, m_dLogBase);
                }
                // Distances are floored at 1 px, so touching fingers cannot divide by zero.
                double startDistance = Math.Abs(startPoint1.X - startPoint2.X);
                double currentDistance = Math.Abs(currentPoint1.X - currentPoint2.X);
                if (startDistance < 1.0)
                {
                    startDistance = 1.0;
                }
                if (currentDistance < 1.0)
                {
                    currentDistance = 1.0;
                }
                // Example: stored range 0..100 with fingers 200 px apart that move to 400 px apart
                // gives a new span of 50.
                double newRange = startRange * (startDistance / currentDistance);
                // Usable width excludes both margins and one pixel on each side, matching the
                // edges used below.
                double graphWidth = m_Chart.rbixd - view.m_iMarginRight - view.m_iMarginLeft - 2.0;
                if (m_scaleType == ScaleType.Linear)
                {
                    double pixelsPerValue = graphWidth / newRange;
                    if (m_bReversed)
                    {
                        double rightEdge = m_Chart.rbixd - view.m_iMarginRight - 1.0;
                        if (m_bReverseTouchMinMax)
                        {
                            m_dBeforeZoomMin = (currentPoint2.X - rightEdge + pixelsPerValue * m_dTouchV2) / pixelsPerValue;
                        }
                        else
                        {
                            m_dBeforeZoomMin = (currentPoint1.X - rightEdge + pixelsPerValue * m_dTouchV1) / pixelsPerValue;
                        }
                    }
                    else
                    {
                        // Forward axis: minimum = anchored value − (finger x − left edge) / pixels
                        // per unit. Example: left edge 51, 16 px per unit, value 40 at x 371 gives
                        // minimum 20 and maximum 70.
                        double leftEdge = view.m_iMarginLeft + 1.0;
                        if (m_bReverseTouchMinMax)
                        {
                            m_dBeforeZoomMin = (leftEdge + pixelsPerValue * m_dTouchV2 - currentPoint2.X) / pixelsPerValue;
                        }
                        else
                        {
                            m_dBeforeZoomMin = (leftEdge + pixelsPerValue * m_dTouchV1 - currentPoint1.X) / pixelsPerValue;
                        }
                    }
                    m_dBeforeZoomMax = m_dBeforeZoomMin + newRange;
                }
                else
                {
                    // Logarithmic zoom anchors the finger in log space and converts both limits
                    // back with m_dLogBase.
                    double logMinimum;
                    if (m_bReversed)
                    {
                        double rightEdge2 = m_Chart.rbixd - view.m_iMarginRight - 1.0;
                        if (m_bReverseTouchMinMax)
                        {
                            logMinimum = newRange * ((currentPoint2.X - rightEdge2 + graphWidth * Math.Log(m_dTouchV2, m_dLogBase) / newRange) / graphWidth);
                        }
                        else
                        {
                            logMinimum = newRange * ((currentPoint1.X - rightEdge2 + graphWidth * Math.Log(m_dTouchV1, m_dLogBase) / newRange) / graphWidth);
                        }
                    }
                    else
                    {
                        double leftEdge2 = view.m_iMarginLeft + 1.0;
                        if (m_bReverseTouchMinMax)
                        {
                            logMinimum = newRange * ((currentPoint2.X - leftEdge2 - graphWidth * Math.Log(m_dTouchV2, m_dLogBase) / newRange) / -graphWidth);
                        }
                        else
                        {
                            logMinimum = newRange * ((currentPoint1.X - leftEdge2 - graphWidth * Math.Log(m_dTouchV1, m_dLogBase) / newRange) / -graphWidth);
                        }
                    }
                    m_dBeforeZoomMin = Math.Pow(m_dLogBase, logMinimum);
                    m_dBeforeZoomMax = Math.Pow(m_dLogBase, logMinimum + newRange);
                }
                // An inverted or empty result is pushed apart by cdMinRange. If precision still
                // leaves them equal, FixMinMaxValues separates them.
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
        #endregion

        #region ToString
        public override string ToString()
        {
            return "AxisX";
        }
        #endregion
        #region SetOwner
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // Reparents the title, units, triggering and each merged break to this axis. The
            // result is true when the base or any child reported a change.
            bool changed = base.SetNewParent(owner);
            if (m_title != null)
            {
                changed |= m_title.SetNewParent(this);
            }
            if (m_units != null)
            {
                changed |= m_units.SetNewParent(this);
            }

            if (m_triggering != null)
            {
                changed |= m_triggering.SetNewParent(this);
            }
            if (m_listScaleBreaks != null)
            {
                if (m_listScaleBreaks.Count > 0)
                {
                    foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                    {
                        if (scaleBreak != null)
                        {
                            changed |= scaleBreak.SetNewParent(this);
                        }
                    }
                }
            }

            return changed;
        }
        #endregion SetOwner

        #region Custom ticks
        /// <summary>
        /// Builds custom tick (forTicks) or grid values inside minimum..maximum, trimming the
        /// output arrays to the values kept. When custom ticks are disabled it returns null and
        /// leaves the ref arrays unchanged.
        /// </summary>
        internal double[] GetCustomTickValues(double minimum, double maximum, ref bool[] visible, ref double[] lengths, ref int[] colors, bool unusedFlag, bool forTicks, ref double maxLength)
        {
            double[] array = null;
            if (m_bCustomTicksEnabled)
            {
                colors = null;
                double tickValue;
                int valueCount = 0;
                int colorIndex = 0;
                if (forTicks)
                {
                    CustomAxisTickCollection ticks = m_listSortedCustomTicks;
                    int tickCount = ticks.Count;
                    double[] tickValues = new double[tickCount];
                    visible = new bool[tickCount];
                    lengths = new double[tickCount];
                    // Tick colors come in pairs, one per line end, so the color array is twice the
                    // tick count.
                    colors = new int[tickCount * 2];
                    for (int i = 0; i < tickCount; i++)
                    {
                        visible[i] = ticks[i].m_bVisible;
                        if (visible[i])
                        {
                            if (ticks[i].m_style == CustomTickStyle.TickAndGrid || ticks[i].m_style == CustomTickStyle.Tick)
                            {
                                lengths[valueCount] = ticks[i].m_iLength;
                                // maxLength grows for each visible tick-style entry whether or not
                                // its value lies in range.
                                maxLength = Math.Max(lengths[valueCount], maxLength);
                                tickValue = ticks[i].m_dValue;
                                if (minimum <= tickValue && tickValue <= maximum)
                                {
                                    tickValues[valueCount++] = tickValue;
                                    colors[colorIndex] = ticks[i].m_color.ToArgb();
                                    colors[colorIndex + 1] = colors[colorIndex];
                                    colorIndex += 2;
                                }
                            }
                        }
                    }
                    // Arrays are shrunk to the kept count: lengths and values to n entries, colors
                    // to 2n.
                    if (valueCount != tickCount)
                    {
                        Array.Resize<double>(ref tickValues, valueCount);
                        Array.Resize<double>(ref lengths, valueCount);
                        Array.Resize<int>(ref colors, valueCount * 2);
                    }
                    array = tickValues;
                }
                else
                {
                    // Grid mode keeps visible Grid and TickAndGrid entries, with one color per
                    // grid line.
                    CustomAxisTickCollection gridTicks = m_listSortedCustomGrids;
                    int gridCount = gridTicks.Count;
                    lengths = new double[gridCount];
                    double[] gridValues = new double[gridCount];
                    visible = new bool[gridCount];
                    colors = new int[gridCount];
                    for (int j = 0; j < gridCount; j++)
                    {
                        visible[j] = gridTicks[j].m_bVisible;
                        if (visible[j])
                        {
                            if (gridTicks[j].m_style == CustomTickStyle.TickAndGrid || gridTicks[j].m_style == CustomTickStyle.Grid)
                            {
                                colors[valueCount] = gridTicks[j].m_color.ToArgb();
                                tickValue = gridTicks[j].m_dValue;
                                if (minimum <= tickValue && tickValue <= maximum)
                                {
                                    gridValues[valueCount++] = tickValue;
                                }
                            }
                        }
                    }
                    if (valueCount != gridCount)
                    {
                        Array.Resize<double>(ref gridValues, valueCount);
                        Array.Resize<int>(ref colors, valueCount);
                    }
                    array = gridValues;
                }
            }
            return array;
        }
        #endregion Custom ticks

        #region Segment layout
        /// <summary>
        /// Rebuilds m_segments and m_listSegmentRects for the current range. Without breaks, or in
        /// any scroll mode, there is one segment, plus a second sweep page when needed. With
        /// breaks, merged segments are placed with fixed pixel gaps between them, and ticks and
        /// axis size are recomputed per segment.
        /// </summary>
        internal void LayoutSegments(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view, int width, int height, int marginLeft, int marginTop, int marginRight, int marginBottom)
        {
            if (m_segments == null)
            {
                m_segments = new XAxisDrawingSettings();
            }
            else
            {
                m_segments.Clear();
            }
            m_listSegmentRects.Clear();
            // Layout stays marked invalid (-1) if the range is zero or inverted, leaving no
            // segments.
            m_iLayoutState = -1;
            double range = m_dMaximum - m_dMinimum;
            if (range <= 0.0)
            {
                return;
            }
            int rangeCount = 1;
            m_iLayoutState = 0;
            int graphWidth = width - marginLeft - marginRight;
            int graphHeight = height - marginTop - marginBottom;
            List<ScaleBreak> scaleBreaks;
            double valueRange, totalGap;
            // Scroll modes and absent breaks share the single-segment path; breaks and scroll
            // modes cannot both be active.
            if (m_listScaleBreaks == null || m_listScaleBreaks.Count < 1 || m_enumScrollMode != XAxisScrollMode.None)
            {
                // Sweeping shows a second page once the scroll position passes the range end minus
                // the sweep gap. Example: range 0..100 with a 5 percent gap adds page 1 when the
                // position exceeds 95.
                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    double sweepGap = m_dSweepingGapPercents * range / 100.0;
                    if (m_dScrollPos > m_dMaximum - sweepGap)
                    {
                        rangeCount = 2;
                    }
                }
                m_segments.ListVisibleRangePage0.Clear();
                AxisRange segment = new AxisRange();
                segment.Minimum = m_dMinimum;
                segment.Maximum = m_dMaximum;
                segment.DrawRectangle = new RectangleRD(marginLeft, marginTop, graphWidth, graphHeight);
                segment.LogMinimum = LogClamp(segment.Minimum);
                segment.LogMaximum = LogClamp(segment.Maximum);
                m_segments.ListVisibleRangePage0.Add(segment);
                m_listSegmentRects.Add(segment.DrawRectangle);
                // The working formats seed PageSettings0, and the auto label format follows the
                // time or number kind.
                m_segments.PageSettings0.TickTextFormat = rbqby;
                m_segments.PageSettings0.TimeFormat = rbqbz;
                if (m_bAutoFormatLabels)
                {
                    if (IsLabelTimeFormat())
                    {
                        m_segments.PageSettings0.AutoLabelsFormat = rbqbz;
                    }
                    else
                    {
                        m_segments.PageSettings0.AutoLabelsFormat = rbqby;
                    }
                }
                // Ticks from the last MeasureAxisSize are reused. Otherwise they are computed for
                // the segment width, which can also update PageSettings0's formats.
                if (m_aMajorGrid != null)
                {
                    segment.MajorTicks = m_aMajorGrid;
                }
                else
                {
                    segment.MajorTicks = GetMajorDivValues(m_dMinimum, m_dMaximum, (int)segment.DrawRectangle.Width, false);
                }
                // The formats that tick generation left in PageSettings0 become the working
                // formats.
                rbqby = m_segments.PageSettings0.TickTextFormat;
                rbqbz = m_segments.PageSettings0.TimeFormat;
                // Pixels per unit across the plot. Example: width 1000 and margins 50 and 50 over
                // range 100 give 8.99.
                m_segments.PageSettings0.XFactor = (width - 1 - marginLeft - marginRight) / range;
                // The second sweep page shares the first page's rectangle and shows values one
                // range higher.
                if (rangeCount == 2)
                {
                    AxisRange secondSegment = new AxisRange();
                    secondSegment.Minimum = m_dMinimum + range;
                    secondSegment.Maximum = m_dMaximum + range;
                    secondSegment.DrawRectangle = segment.DrawRectangle;
                    secondSegment.LogMinimum = LogClamp(secondSegment.Minimum);
                    secondSegment.LogMaximum = LogClamp(secondSegment.Maximum);
                    secondSegment.IsLastItem = true;
                    m_segments.ListVisibleRangePage1.Add(secondSegment);
                    m_listSegmentRects.Add(secondSegment.DrawRectangle);
                    secondSegment.MajorTicks = GetMajorDivValues(secondSegment.Minimum, secondSegment.Maximum, (int)secondSegment.DrawRectangle.Width, false);
                }
                else
                {
                    segment.IsLastItem = true;
                }
                m_lastFormatInfo = m_segments.PageSettings0;
                m_primarySegment = segment;
                return;
            }
            // Merged breaks are reparented before segments are built from them.
            if (m_listScaleBreaks != null && m_listScaleBreaks.Count > 0)
            {
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    if (scaleBreak != null)
                    {
                        scaleBreak.SetNewParent(this);
                    }
                }
            }
            scaleBreaks = null;
            valueRange = range;
            totalGap = 0.0;
            m_segments.ListVisibleRangePage0 = CreateSegments(m_dMinimum, m_dMaximum, out scaleBreaks, out valueRange, out totalGap);
            // No segments means nothing to lay out; the merged break copies are disposed first.
            if (m_segments.ListVisibleRangePage0 == null || m_segments.ListVisibleRangePage0.Count < 1)
            {
                if (scaleBreaks != null)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<ScaleBreak>(scaleBreaks);
                }
                return;
            }
            // The scale excludes the gap pixels: width minus one, minus total gap width, minus
            // margins, over the visible value total.
            if (valueRange != 0.0)
            {
                m_segments.PageSettings0.XFactor = (width - 1 - totalGap - marginLeft - marginRight) / valueRange;
            }
            else
            {
                // Zero visible values fall back to the plain range scale and stop here.
                valueRange = m_dMaximum - m_dMinimum;
                if (valueRange != 0.0)
                {
                    m_segments.PageSettings0.XFactor = (width - 1 - marginLeft - marginRight) / valueRange;
                }
                if (scaleBreaks != null)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<ScaleBreak>(scaleBreaks);
                }
                return;
            }
            if (scaleBreaks != null && m_segments.ListVisibleRangePage0 != null)
            {
                float leftGap = 0f;
                float rightGap = 0f;
                // Gap pixels include partly visible gaps at either end. The scale is recomputed
                // from them and overrides the estimate above.
                float gapsWidth = CalculateScaleBreakGaps(m_dMinimum, m_dMaximum, scaleBreaks, out leftGap, out rightGap);
                m_segments.PageSettings0.MinStep = double.MinValue;
                m_segments.PageSettings0.XFactor = 0.0;
                if (valueRange != 0.0)
                {
                    m_segments.PageSettings0.XFactor = (width - 1 - gapsWidth - marginLeft - marginRight) / valueRange;
                }
                // Segments start after the left edge gap and end before the right edge gap. They
                // take the full control height from a top of 0.
                float left = leftGap + marginLeft;
                float right = width - rightGap - marginRight;
                float segmentHeight = height;
                float segmentTop = 0f;
                double segmentStart = m_dMinimum;
                double logStart = m_dLogMinimum = LogClamp(m_dMinimum);
                double logEnd = m_dLogMaximum = LogClamp(m_dMaximum);
                int firstIndex = 0;
                // A range starting inside a break gets its first segment first.
                // LayoutRemainingSegments then continues from firstIndex.
                LayoutFirstSegment(width, ref left, ref right, segmentHeight, segmentTop, ref segmentStart, ref logStart, logEnd, ref firstIndex, m_segments.PageSettings0.XFactor, m_segments.ListVisibleRangePage0);
                width = (int)(right - left);
                LayoutRemainingSegments(ref width, ref left, ref right, segmentHeight, segmentTop, ref segmentStart, logStart, logEnd, firstIndex, m_segments.PageSettings0.XFactor, m_segments.ListVisibleRangePage0);
                AxisRange widestSegment = null;
                if (!m_bCustomTicksEnabled)
                {
                    m_segments.PageSettings0.MinStep = double.MinValue;
                    foreach (AxisRange candidate in m_segments.ListVisibleRangePage0)
                    {
                        // The widest segment wins, the later one on a tie. Its ticks and measured
                        // axis size are computed first.
                        if (widestSegment == null || widestSegment.DrawRectangle.Width <= candidate.DrawRectangle.Width)
                        {
                            widestSegment = candidate;
                        }
                    }
                    rbqar = -1;
                    widestSegment.MajorTicks = GetMajorDivValues(widestSegment.Minimum, widestSegment.Maximum, (int)widestSegment.DrawRectangle.Width, false);
                    m_fCachedAxisSize = -1f;
                    m_fValueLabelMaxSize = -1f;
                    // Forcing the cache stale makes MeasureAxisSize measure for this segment's
                    // limits and width.
                    MeasureAxisSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), widestSegment.Minimum, widestSegment.Maximum, m_Chart.rbjbe, (int)widestSegment.DrawRectangle.Width);
                }
                // Every other segment is measured and gets its own ticks. With custom ticks they
                // get none, since custom ticks are not split per segment.
                foreach (AxisRange segment2 in m_segments.ListVisibleRangePage0)
                {
                    m_listSegmentRects.Add(segment2.DrawRectangle);
                    if (segment2 != widestSegment)
                    {
                        m_fCachedAxisSize = -1f;
                        m_fValueLabelMaxSize = -1f;
                        MeasureAxisSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), segment2.Minimum, segment2.Maximum, m_Chart.rbjbe, (int)segment2.DrawRectangle.Width);
                        if (!m_bCustomTicksEnabled)
                        {
                            rbqar = -1;
                            segment2.MajorTicks = GetMajorDivValues(segment2.Minimum, segment2.Maximum, (int)segment2.DrawRectangle.Width, false);
                        }
                        else
                        {
                            segment2.MajorTicks = null;
                        }
                    }
                }
            }
            else
            {
                // Breaks exist but none fall in the range, so one segment covers the plot with
                // freshly computed ticks and a measured axis size.
                m_segments.ListVisibleRangePage0.Clear();
                AxisRange singleSegment = new AxisRange();
                singleSegment.Minimum = m_dMinimum;
                singleSegment.Maximum = m_dMaximum;
                singleSegment.LogMinimum = LogClamp(singleSegment.Minimum);
                singleSegment.LogMaximum = LogClamp(singleSegment.Maximum);
                singleSegment.DrawRectangle = new RectangleRD(marginLeft, marginTop, graphWidth, graphHeight);
                m_listSegmentRects.Add(singleSegment.DrawRectangle);
                rbqar = -1;
                double[] divValues = GetMajorDivValues(m_dMinimum, m_dMaximum, graphWidth, false);
                if (divValues != null && divValues.Length != 0)
                {
                    singleSegment.MajorTicks = divValues;
                }
                else
                {
                    singleSegment.MajorTicks = null;
                }
                m_fCachedAxisSize = -1f;
                m_fValueLabelMaxSize = -1f;
                // rbqby and rbqbz are saved around MeasureAxisSize and restored afterwards.
                string numberFormat = rbqby;
                string timeFormat = rbqbz;
                MeasureAxisSize(m_Chart.m_viewXY.m_axisLayout, m_Chart.m_viewXY.m_listXAxes.IndexOf(this), m_dMinimum, m_dMaximum, m_Chart.rbjbe, (int)singleSegment.DrawRectangle.Width);
                rbqby = numberFormat;
                rbqbz = timeFormat;
                m_segments.ListVisibleRangePage0.Add(singleSegment);
            }
            // The merged list is a working copy and its breaks are disposed after layout.
            if (scaleBreaks != null)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<ScaleBreak>(scaleBreaks);
            }
        }

        /// <summary>
        /// Places segments from firstIndex onward. Widths are the value span from segmentStart
        /// times pixels per unit, rounded. A forward axis places each at left and then moves left
        /// past the rectangle and its gap. A reversed axis places each ending at right and moves
        /// right leftwards.
        /// </summary>
        void LayoutRemainingSegments(ref int width, ref float left, ref float right, float height, float top, ref double segmentStart, double logStart, double logEnd, int firstIndex, double pixelsPerValue, List<AxisRange> segments)
        {
            for (int i = firstIndex; i < segments.Count; i++)
            {
                RectangleRD rect = default(RectangleRD);
                rect.Y = top;
                rect.Height = height;
                // Example: 2 px per unit, segmentStart 0 and segment maximum 40 give width 80. At
                // left 50 and gap 20, the next segment starts at 150.
                rect.Width = (float)Math.Floor((segments[i].Maximum - segmentStart) * pixelsPerValue + 0.5);
                if (m_bReversed)
                {
                    rect.X = right - rect.Width;
                    right = rect.X;
                }
                else
                {
                    rect.X = left;
                    // The last forward segment stretches to the right edge to absorb rounding.
                    if (i == segments.Count - 1)
                    {
                        rect.Width = right - rect.X;
                    }
                }
                segments[i].DrawRectangle = rect;
                // A segment with a negative break index is the tail after the last break, so
                // placement stops.
                if (0 > segments[i].ScaleBreakIndex)
                {
                    break;
                }
                if (m_bReversed)
                {
                    right = right - (float)m_listScaleBreaks[segments[i].ScaleBreakIndex].m_dGap;
                }
                else
                {
                    left = left + ((float)m_listScaleBreaks[segments[i].ScaleBreakIndex].m_dGap + rect.Width);
                }
                // The next segment's value span is measured from the end of the break just passed.
                segmentStart = m_listScaleBreaks[segments[i].ScaleBreakIndex].m_dEnd;
                width = (int)(right - left);
            }
        }

        /// <summary>
        /// Handles a range whose minimum lies inside a break, where the first segment starts after
        /// the minimum. That segment is placed with an unrounded width, the edge moves past it and
        /// its gap, and firstIndex 1 tells LayoutRemainingSegments to skip it.
        /// </summary>
        void LayoutFirstSegment(int width, ref float left, ref float right, float height, float top, ref double segmentStart, ref double logStart, double logEnd, ref int firstIndex, double pixelsPerValue, List<AxisRange> segments)
        {
            if (segmentStart < segments[0].Minimum)
            {
                // The break containing the first segment's minimum is tried first, then the one
                // containing the range start. Without either, nothing is placed.
                ScaleBreak scaleBreak = FindScaleBreakAt(segments[0].Minimum);
                if (scaleBreak == null)
                {
                    scaleBreak = FindScaleBreakAt(segmentStart);
                }
                if (scaleBreak == null)
                {
                    return;
                }
                firstIndex = 1;
                RectangleRD rect = default(RectangleRD);
                rect.Y = top;
                rect.Height = height;
                rect.Width = (float)((segments[0].Maximum - segments[0].Minimum) * pixelsPerValue);
                if (m_bReversed)
                {
                    rect.X = right - rect.Width;
                    right = rect.X;
                }
                else
                {
                    rect.X = left;
                    left = rect.Right;
                }
                segments[0].DrawRectangle = rect;
                if (0 <= segments[0].ScaleBreakIndex)
                {
                    if (m_bReversed)
                    {
                        right = right - (float)m_listScaleBreaks[segments[0].ScaleBreakIndex].m_dGap;
                    }
                    else
                    {
                        left = left + (float)m_listScaleBreaks[segments[0].ScaleBreakIndex].m_dGap;
                    }
                    segmentStart = m_listScaleBreaks[segments[0].ScaleBreakIndex].m_dEnd;
                    logStart = LogClamp(segmentStart);
                    return;
                }
                // A first segment with no following break is the only one, so segmentStart jumps
                // to the maximum.
                segmentStart = m_dMaximum;
            }
        }

        /// <summary>
        /// Sums pixel gaps for the given breaks. Breaks that fit wholly inside the range add their
        /// full gap. Breaks cut by the minimum or maximum add only the visible part as edge gaps,
        /// and the largest edge gap per side wins. Reversed axes swap the sides.
        /// </summary>
        float CalculateScaleBreakGaps(double minimum, double maximum, List<ScaleBreak> scaleBreaks, out float leftGap, out float rightGap)
        {
            float gapsWidth = 0f;
            leftGap = 0f;
            rightGap = 0f;
            for (int i = 0; i < scaleBreaks.Count; i++)
            {
                bool clippedAtMinimum = false;
                bool clippedAtMaximum = false;
                float minimumGap = scaleBreaks[i].__GetBeginGap(minimum, out clippedAtMinimum);
                float maximumGap = scaleBreaks[i].__GetEndGap(maximum, out clippedAtMaximum);
                if (m_bReversed)
                {
                    if (rightGap < minimumGap)
                    {
                        rightGap = minimumGap;
                    }
                    if (leftGap < maximumGap)
                    {
                        leftGap = maximumGap;
                    }
                }
                else
                {
                    if (leftGap < minimumGap)
                    {
                        leftGap = minimumGap;
                    }
                    if (rightGap < maximumGap)
                    {
                        rightGap = maximumGap;
                    }
                }
                // A break clipped at either end is counted only in the edge gaps, so it is never
                // counted twice.
                if (scaleBreaks[i].__Fit(minimum, maximum) && !clippedAtMinimum && !clippedAtMaximum)
                {
                    gapsWidth += (float)scaleBreaks[i].m_dGap;
                }
            }
            return gapsWidth + leftGap + rightGap;
        }

        /// <summary>
        /// Splits minimum..maximum at the merged breaks into visible segments. It returns the total
        /// visible value span and the gap pixels. Example: range 0..100 with breaks 20..30 and
        /// 60..70, each 10 px, gives segments 0..20, 30..60 and 70..100, value span 80 and 20 px of
        /// gaps.
        /// </summary>
        List<AxisRange> CreateSegments(double minimum, double maximum, out List<ScaleBreak> scaleBreaks, out double valueRange, out double gapsWidth)
        {
            double breaksMinimum, breaksMaximum;
            scaleBreaks = MergeScaleBreaks(minimum, maximum, out breaksMinimum, out breaksMaximum, false);
            valueRange = 0.0;
            gapsWidth = 0.0;
            List<AxisRange> segments = new List<AxisRange>();
            // When the merged limits enclose the whole range, one segment covers it.
            if (breaksMinimum <= minimum && maximum <= breaksMaximum)
            {
                valueRange = maximum - minimum;
                AxisRange wholeSegment = new AxisRange();
                wholeSegment.Minimum = minimum;
                wholeSegment.Maximum = maximum;
                wholeSegment.LogMinimum = LogClamp(wholeSegment.Minimum);
                wholeSegment.LogMaximum = LogClamp(wholeSegment.Maximum);
                wholeSegment.IsLastItem = true;
                segments.Add(wholeSegment);
                return segments;
            }
            if (scaleBreaks != null)
            {
                double segmentStart = minimum;
                ScaleBreak scaleBreak = scaleBreaks[0];
                double breakBegin = scaleBreak.m_dBegin;
                AxisRange segment = new AxisRange();
                // The leading segment runs up to the first break and carries that break's index.
                // If the break extends past the maximum, only the visible share of its gap counts.
                if (segmentStart < breakBegin)
                {
                    segment.ScaleBreakIndex = scaleBreak.m_iGapRenderingIndex;
                    segment.Minimum = segmentStart;
                    segment.Maximum = breakBegin;
                    segment.LogMinimum = LogClamp(segment.Minimum);
                    segment.LogMaximum = LogClamp(segment.Maximum);
                    valueRange = valueRange + (breakBegin - segmentStart);
                    if (scaleBreak.m_dEnd < maximum)
                    {
                        gapsWidth = gapsWidth + scaleBreak.m_dGap;
                    }
                    else
                    {
                        gapsWidth = gapsWidth + (maximum - scaleBreak.m_dBegin) / scaleBreak.m_dRange * scaleBreak.m_dGap;
                    }
                    segments.Add(segment);
                }
                else
                {
                    // A range starting inside or after the first break's start adds only the share
                    // of that gap past the minimum.
                    gapsWidth = gapsWidth + (scaleBreak.m_dEnd - minimum) / scaleBreak.m_dRange * scaleBreak.m_dGap;
                }
                segmentStart = scaleBreak.m_dEnd;
                // Each middle segment runs from the previous break's end to this break's start. A
                // break crossing the maximum adds its visible share of gap and ends the walk.
                for (int i = 1; i < scaleBreaks.Count; i++)
                {
                    scaleBreak = scaleBreaks[i];
                    breakBegin = scaleBreak.m_dBegin;
                    double breakEnd = scaleBreak.m_dEnd;
                    segment = new AxisRange();
                    segment.ScaleBreakIndex = scaleBreak.m_iGapRenderingIndex;
                    segment.Minimum = segmentStart;
                    segment.LogMinimum = LogClamp(segment.Minimum);
                    if (breakEnd <= maximum)
                    {
                        segment.Maximum = breakBegin;
                        segment.LogMaximum = LogClamp(segment.Maximum);
                        valueRange = valueRange + (breakBegin - segmentStart);
                        gapsWidth = gapsWidth + m_listScaleBreaks[scaleBreak.m_iGapRenderingIndex].m_dGap;
                    }
                    else
                    {
                        segment.Maximum = breakBegin;
                        segment.LogMaximum = LogClamp(segment.Maximum);
                        valueRange = valueRange + (breakBegin - segmentStart);
                        gapsWidth = gapsWidth + (maximum - breakBegin) / (breakEnd - breakBegin) * scaleBreak.m_dGap;
                        segments.Add(segment);
                        segmentStart = scaleBreak.m_dEnd;
                        break;
                    }
                    segments.Add(segment);
                    segmentStart = scaleBreak.m_dEnd;
                }
                // A tail segment covers whatever remains after the last break; it does not set a
                // break index.
                if (segmentStart < maximum)
                {
                    segment = new AxisRange();
                    segment.Minimum = segmentStart;
                    segment.Maximum = maximum;
                    segment.LogMinimum = LogClamp(segment.Minimum);
                    segment.LogMaximum = LogClamp(segment.Maximum);
                    valueRange = valueRange + (maximum - segmentStart);
                    segments.Add(segment);
                }
            }
            else
            {
                // No merged breaks in range: one segment and the full span.
                valueRange = maximum - minimum;
                AxisRange fullSegment = new AxisRange();
                fullSegment.Minimum = minimum;
                fullSegment.Maximum = maximum;
                fullSegment.LogMinimum = LogClamp(fullSegment.Minimum);
                fullSegment.LogMaximum = LogClamp(fullSegment.Maximum);
                segments.Add(fullSegment);
            }
            if (segments != null && 0 < segments.Count)
            {
                segments[segments.Count - 1].IsLastItem = true;
            }
            return segments;
        }

        /// <summary>
        /// Builds a sorted list of copies of the enabled user breaks that are valid (begin before
        /// end, positive gap) and overlap minimum..maximum. Overlapping neighbours are merged,
        /// keeping the larger gap. With assignIndices, the list positions are written back to the
        /// matching user breaks; otherwise the user breaks' indices are copied in. Returns null
        /// when nothing qualifies.
        /// </summary>
        internal ScaleBreakList MergeScaleBreaks(double minimum, double maximum, out double breaksMinimum, out double breaksMaximum, bool assignIndices = false)
        {
            breaksMinimum = double.MaxValue;
            breaksMaximum = double.MinValue;
            if (m_listScaleBreaksFromUser != null && 0 < m_listScaleBreaksFromUser.Count)
            {
                ScaleBreakList merged = new ScaleBreakList();
                for (int i = 0; i < m_listScaleBreaksFromUser.Count; i++)
                {
                    ScaleBreak scaleBreak = m_listScaleBreaksFromUser[i];
                    if (scaleBreak != null)
                    {
                        scaleBreak.SetNewParent(this);
                    }
                    // Overlap with the range is strict: a break ending exactly at the minimum or
                    // starting exactly at the maximum is skipped.
                    if (scaleBreak.m_bEnabled && scaleBreak.m_dBegin < scaleBreak.m_dEnd && 0.0 < scaleBreak.m_dGap && !(scaleBreak.m_dEnd <= minimum) && !(maximum <= scaleBreak.m_dBegin))
                    {
                        if (double.MinValue != minimum && double.MaxValue != maximum && breaksMinimum <= minimum && maximum <= breaksMaximum)
                        {
                            if (scaleBreak.m_dBegin < breaksMinimum)
                            {
                                breaksMinimum = scaleBreak.m_dBegin;
                            }
                            if (breaksMaximum < scaleBreak.m_dEnd)
                            {
                                breaksMaximum = scaleBreak.m_dEnd;
                            }
                        }
                        // Copies are merged, so the user's breaks keep their own limits.
                        merged.Add(scaleBreak.__GetCopy());
                    }
                }
                if (0 < merged.Count)
                {
                    merged.Sort();
                    for (int j = 0; j < merged.Count; j++)
                    {
                        // Example: 10..20 with gap 5 and 15..30 with gap 8 become one break 10..30
                        // with gap 8.
                        if (j < merged.Count - 1 && merged[j].Overlap(merged[j + 1]))
                        {
                            if (merged[j].m_dGap < merged[j + 1].m_dGap)
                            {
                                merged[j + 1].m_dBegin = Math.Min(merged[j].m_dBegin, merged[j + 1].m_dBegin);
                                merged[j + 1].m_dEnd = Math.Max(merged[j].m_dEnd, merged[j + 1].m_dEnd);
                                merged.RemoveAt(j);
                            }
                            else
                            {
                                merged[j].m_dBegin = Math.Min(merged[j].m_dBegin, merged[j + 1].m_dBegin);
                                merged[j].m_dEnd = Math.Max(merged[j].m_dEnd, merged[j + 1].m_dEnd);
                                merged.RemoveAt(j + 1);
                            }
                            // Stepping back lets the merged break be compared with its new
                            // neighbour on the next pass.
                            if (0 < j)
                            {
                                j--;
                            }
                        }
                        if (assignIndices)
                        {
                            merged[j].m_iGapRenderingIndex = j;
                            foreach (ScaleBreak userBreak in m_listScaleBreaksFromUser)
                            {
                                if (userBreak.__IsSame(merged[j]))
                                {
                                    userBreak.m_iGapRenderingIndex = merged[j].m_iGapRenderingIndex;
                                }
                            }
                        }
                        else
                        {
                            foreach (ScaleBreak userBreak2 in m_listScaleBreaksFromUser)
                            {
                                if (userBreak2.__IsSame(merged[j]))
                                {
                                    merged[j].m_iGapRenderingIndex = userBreak2.m_iGapRenderingIndex;
                                }
                            }
                        }
                    }
                    return merged;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the total gap pixels visible on screen: full gaps of breaks wholly inside the
        /// range plus the partial gaps at both ends. The ref arguments are set to the break and gap
        /// at each end only when such a gap is positive; otherwise they keep the caller's values.
        /// </summary>
        internal float GetVisibleBreakGaps(ref ScaleBreak minimumBreak, ref ScaleBreak maximumBreak, ref float minimumGap, ref float maximumGap)
        {
            if (m_listScaleBreaks == null || m_listScaleBreaks.Count == 0)
            {
                return 0f;
            }
            float gapsWidth = 0f;
            for (int i = 0; i < m_listScaleBreaks.Count; i++)
            {
                ScaleBreak scaleBreak = m_listScaleBreaks[i];
                if (!(scaleBreak.m_dGap <= 0.0) && !(scaleBreak.m_dEnd <= scaleBreak.m_dBegin) && scaleBreak.m_bEnabled)
                {
                    bool clipped = false;
                    float gap = scaleBreak.__GetBeginGap(m_dMinimum, out clipped);
                    if (0f < gap)
                    {
                        minimumBreak = scaleBreak;
                        minimumGap = gap;
                    }
                    gap = scaleBreak.__GetEndGap(m_dMaximum, out clipped);
                    if (0f < gap)
                    {
                        maximumBreak = scaleBreak;
                        maximumGap = gap;
                    }
                    // Only breaks wholly inside the range add their full gap.
                    if (m_dMinimum <= scaleBreak.m_dBegin && scaleBreak.m_dEnd <= m_dMaximum)
                    {
                        gapsWidth += (float)scaleBreak.m_dGap;
                    }
                }
            }
            return gapsWidth + minimumGap + maximumGap;
        }

        /// <summary>
        /// Finds the segment of a sweep page containing a point. With horizontalOnly only x is
        /// tested, with inclusive edges. Null when none matches.
        /// </summary>
        internal AxisRange FindSegment(int x, int y, int rangeIndex = 0, bool horizontalOnly = false)
        {
            if (m_segments != null)
            {
                List<AxisRange> segments = rangeIndex == 0 ? m_segments.ListVisibleRangePage0 : m_segments.ListVisibleRangePage1;
                if (segments != null)
                {
                    foreach (AxisRange segment in segments)
                    {
                        if (horizontalOnly)
                        {
                            if (!(segment.DrawRectangle.X <= x) || !(x <= segment.DrawRectangle.Right))
                            {
                                continue;
                            }
                            return segment;
                        }
                        if (segment.DrawRectangle.Contains(x, y))
                        {
                            return segment;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first merged break whose inclusive limits contain the value, or null.
        /// </summary>
        internal ScaleBreak FindScaleBreakAt(double value)
        {
            if (m_listScaleBreaks != null && m_listScaleBreaks.Count > 0)
            {
                foreach (ScaleBreak scaleBreak in m_listScaleBreaks)
                {
                    if (scaleBreak.m_dBegin <= value && value <= scaleBreak.m_dEnd)
                    {
                        return scaleBreak;
                    }
                }
            }
            return null;
        }
        #endregion Segment layout

        #region Panning
        internal override void StartPanning(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view, int x, int y)
        {
            // Gap-panning flags are cleared so a new drag starts outside any gap.
            base.StartPanning(view, x, y);
            m_segments.PanningOverMinGap = false;
            m_segments.PanningOverMaxGap = false;
        }

        /// <summary>
        /// Adds scale-break behaviour to linear panning. Without breaks, the range moves by pixel
        /// delta times value per pixel. While a range end sits inside a break gap, that end moves
        /// through the break's range at its own rate, and the pan start is rebased once the end
        /// leaves the break. The first step inside a gap only records its state.
        /// </summary>
        internal override void PanLinear(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view, int deltaX, ref int panStartX, int currentX, int currentY, ref double newMinimum, ref double newMaximum, double range)
        {
            base.PanLinear(view, deltaX, ref panStartX, currentX, currentY, ref newMinimum, ref newMaximum, range);
            int delta = deltaX;
            double offset = 0.0;
            ScaleBreak minimumBreak = null;
            ScaleBreak maximumBreak = null;
            float gapsWidth = 0f;
            if (m_listScaleBreaks != null && m_listScaleBreaks.Count > 0)
            {
                float minimumGap = 0f;
                float maximumGap = 0f;
                // Visible edge gaps are measured before the pan and give the break at each end, if
                // any.
                gapsWidth = GetVisibleBreakGaps(ref minimumBreak, ref maximumBreak, ref minimumGap, ref maximumGap);
                List<ScaleBreak> scaleBreaks;
                double valueRange, totalGap;
                // Segments are rebuilt only for their value span, and the copies are disposed at
                // once.
                CreateSegments(m_dMinimum, m_dMaximum, out scaleBreaks, out valueRange, out totalGap);
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<ScaleBreak>(scaleBreaks);
                // m_dValuePerPixel is the value change for one pixel of plot width, with the gaps excluded.
                m_dValuePerPixel = view.PixelRangeToValueRange(this, 100, 100, (int)(m_Chart.RenderAreaWidth - gapsWidth), valueRange) / 100.0;
                offset = m_dValuePerPixel * delta;
                bool minimumHandled = false;
                if (minimumBreak != null)
                {
                    // First step with the minimum in a gap: the range shifts by the plain offset,
                    // and the mouse position and offset are stored so later steps can measure
                    // movement inside the gap.
                    if (!m_segments.PanningOverMinGap)
                    {
                        m_segments.PanningOverMinGap = true;
                        newMinimum = m_dPanStartMin + offset;
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        m_segments.MouseXOnMinForPanStart = currentX;
                        m_dPanOffsetMinBreak = offset;
                        if (maximumBreak != null)
                        {
                            m_segments.PanningOverMaxGap = true;
                            m_segments.MouseXOnMaxForPanStart = currentX;
                            m_dPanOffsetMaxBreak = offset;
                        }
                        return;
                    }
                    // Pixels moved since entering the gap. The sign flips for reversed axes.
                    float movedInBreak = m_segments.MouseXOnMinForPanStart - currentX;
                    if (m_bReversed)
                    {
                        movedInBreak = -movedInBreak;
                    }
                    // Inside the gap, pixels map to break values at m_dRange / m_dGap per pixel.
                    // Example: a 10-unit break drawn 20 px wide moves 0.5 per pixel.
                    double breakOffset = m_dPanOffsetMinBreak + minimumBreak.m_dRange / minimumBreak.m_dGap * movedInBreak;
                    newMinimum = m_dPanStartMin + breakOffset;
                    newMinimum = ClampMinimumToBreak(newMinimum, minimumBreak, minimumGap);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                    }
                    minimumHandled = true;
                    // With only the minimum in a gap, the maximum follows the plain offset. Once
                    // the minimum leaves the break, the pan start is rebased to the current state.
                    if (maximumBreak == null)
                    {
                        newMaximum = m_dPanStartMax + offset;
                        if (minimumBreak.m_dEnd < newMinimum || newMaximum < minimumBreak.m_dBegin)
                        {
                            m_dPanStartMin = newMinimum;
                            m_dPanStartMax = newMaximum;
                            m_dPanOffsetMinBreak = offset;
                            view.m_pointPanStart.X = panStartX = currentX;
                            m_segments.PanningOverMinGap = false;
                        }
                        return;
                    }
                }
                else if (m_segments.PanningOverMinGap)
                {
                    // The minimum has just left every gap, so the pan restarts from the current
                    // range and position.
                    newMinimum = m_dMinimum;
                    newMaximum = m_dMaximum;
                    m_dPanStartMin = newMinimum;
                    m_dPanStartMax = newMaximum;
                    m_dPanOffsetMinBreak = offset;
                    view.m_pointPanStart.X = panStartX = currentX;
                    m_segments.PanningOverMinGap = false;
                    if (maximumBreak == null)
                    {
                        return;
                    }
                }
                if (maximumBreak != null)
                {
                    // The maximum end follows the same enter, move and leave steps as the minimum
                    // end.
                    if (!m_segments.PanningOverMaxGap)
                    {
                        m_segments.PanningOverMaxGap = true;
                        if (!minimumHandled)
                        {
                            newMinimum = m_dPanStartMin + offset;
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                        }
                        m_segments.MouseXOnMaxForPanStart = currentX;
                        m_dPanOffsetMaxBreak = offset;
                        return;
                    }
                    float movedInBreak2 = m_segments.MouseXOnMaxForPanStart - currentX;
                    if (m_bReversed)
                    {
                        movedInBreak2 = -movedInBreak2;
                    }
                    double breakOffset2 = m_dPanOffsetMaxBreak + maximumBreak.m_dRange / maximumBreak.m_dGap * movedInBreak2;
                    newMaximum = m_dPanStartMax + breakOffset2;
                    newMaximum = ClampMaximumToBreak(newMaximum, maximumBreak, maximumGap);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                    }
                    // With only the maximum in a gap, the minimum follows the plain offset.
                    if (minimumBreak == null)
                    {
                        if (!minimumHandled)
                        {
                            newMinimum = m_dPanStartMin + offset;
                        }
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        if (maximumBreak.m_dEnd < newMaximum || newMaximum < maximumBreak.m_dBegin)
                        {
                            m_dPanStartMin = newMinimum;
                            m_dPanStartMax = newMaximum;
                            m_dPanOffsetMaxBreak = offset;
                            view.m_pointPanStart.X = panStartX = currentX;
                            m_segments.PanningOverMaxGap = false;
                        }
                        return;
                    }
                }
                else if (m_segments.PanningOverMaxGap)
                {
                    m_dPanStartMin = m_dMinimum;
                    m_dPanStartMax = m_dMaximum;
                    panStartX = currentX;
                    view.m_pointPanStart.X = currentX;
                    m_segments.PanningOverMaxGap = false;
                    if (minimumBreak == null)
                    {
                        return;
                    }
                }
            }
            else
            {
                // Without breaks, value per pixel comes from the plot width between rbjex and
                // rbjez.
                m_dValuePerPixel = view.PixelRangeToValueRange(this, 100, 100, m_Chart.rbixd - 1 - m_Chart.rbjex - m_Chart.rbjez, -1.0) / 100.0;
                offset = m_dValuePerPixel * delta;
            }
            // Plain pan: shift by the offset, snap the minimum if enabled, and keep the given
            // range width.
            if (minimumBreak == null && maximumBreak == null)
            {
                m_segments.PanningOverMinGap = false;
                m_segments.PanningOverMaxGap = false;
                newMinimum = m_dPanStartMin + offset;
                if (m_bMouseDragSnapToDiv)
                {
                    newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                }
                newMaximum = newMinimum + range;
            }
        }

        /// <summary>
        /// Keeps a pan minimum that has left the break within a fraction of one pixel's value
        /// beyond the break edge. The fraction is the hidden share of the gap: with a 20 px gap and
        /// 5 px visible, 0.75 of a pixel's value. Reversed axes mirror the direction. Values inside
        /// the break pass through.
        /// </summary>
        internal double ClampMinimumToBreak(double value, ScaleBreak scaleBreak, float visibleGap)
        {
            if (m_bReversed)
            {
                if (scaleBreak.m_dEnd < value)
                {
                    value = scaleBreak.m_dEnd - (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
                }
                else if (value < scaleBreak.m_dBegin)
                {
                    value = scaleBreak.m_dBegin + (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
                }
            }
            else if (scaleBreak.m_dEnd < value)
            {
                value = scaleBreak.m_dEnd + (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
            }
            else if (value < scaleBreak.m_dBegin)
            {
                value = scaleBreak.m_dBegin - (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
            }
            return value;
        }

        /// <summary>
        /// Same clamp as ClampMinimumToBreak, applied to the range maximum.
        /// </summary>
        internal double ClampMaximumToBreak(double value, ScaleBreak scaleBreak, float visibleGap)
        {
            if (m_bReversed)
            {
                if (scaleBreak.m_dEnd < value)
                {
                    value = scaleBreak.m_dEnd - (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
                }
                else if (value < scaleBreak.m_dBegin)
                {
                    value = scaleBreak.m_dBegin + (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
                }
            }
            else if (scaleBreak.m_dEnd < value)
            {
                value = scaleBreak.m_dEnd + (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
            }
            else if (value < scaleBreak.m_dBegin)
            {
                value = scaleBreak.m_dBegin - (scaleBreak.m_dGap - visibleGap) / scaleBreak.m_dGap * m_dValuePerPixel;
            }
            return value;
        }
        #endregion Panning

        #region Coordinates across scale breaks
        /// <summary>
        /// Converts a pixel column to a value, counting gap pixels as spans inside breaks, so
        /// columns in gaps or outside the plot still get values.
        /// </summary>
        internal double CoordToValueAcrossBreaks(int coord)
        {
            if (m_bReversed)
            {
                return CoordToValueAcrossBreaksReversed(coord);
            }
            return CoordToValueAcrossBreaksForward(coord);
        }

        internal double CoordToValueAcrossBreaksForward(int coord)
        {
            // Plot edges come from rbixo and rbixp, one pixel inside each.
            int graphLeft = m_Chart.rbixo + 1;
            int graphRight = m_Chart.rbixd - m_Chart.rbixp - 1;
            int breakIndex = -1;
            // Inside the plot: a column on a segment maps linearly from its left edge. A column in
            // the gap after a segment, or before the first segment, maps into that break.
            if (graphLeft <= coord && coord <= graphRight)
            {
                AxisRange previousSegment = null;
                for (int i = 0; i < m_segments.ListVisibleRangePage0.Count; i++)
                {
                    AxisRange segment = m_segments.ListVisibleRangePage0[i];
                    // A column before a segment lies in the gap of the break before it.
                    if (coord < segment.DrawRectangle.X)
                    {
                        breakIndex = segment.ScaleBreakIndex - 1;
                        break;
                    }
                    if (segment.DrawRectangle.X <= coord && coord <= segment.DrawRectangle.Right)
                    {
                        return segment.Minimum + (coord - segment.DrawRectangle.X) / m_segments.PageSettings0.XFactor;
                    }
                    if (segment.DrawRectangle.Right < coord)
                    {
                        if (i == m_segments.ListVisibleRangePage0.Count - 1 || i < m_segments.ListVisibleRangePage0.Count - 1 && coord < m_segments.ListVisibleRangePage0[i + 1].DrawRectangle.X)
                        {
                            breakIndex = segment.ScaleBreakIndex;
                            previousSegment = segment;
                            break;
                        }
                    }
                }
                if (breakIndex < 0)
                {
                    return double.NaN;
                }
                ScaleBreak hitBreak = m_listScaleBreaks[breakIndex];
                // Inside a gap the value runs from the break start at m_dRange / m_dGap per pixel.
                // Example: a segment ending at x 300 followed by break 20..30 drawn 10 px wide
                // puts column 305 at 25.
                if (previousSegment != null)
                {
                    return hitBreak.m_dBegin + (coord - previousSegment.DrawRectangle.Right) * hitBreak.m_dRange / hitBreak.m_dGap;
                }
                // A column before the first segment is mapped back from that segment's left edge
                // into the preceding break.
                return m_segments.ListVisibleRangePage0[0].Minimum - (m_segments.ListVisibleRangePage0[0].DrawRectangle.X - coord) * hitBreak.m_dRange / hitBreak.m_dGap;
            }
            // Outside the plot, the walk steps outward through value spans (XFactor pixels per
            // unit) and gaps alternately until the column is reached.
            double pixelsPerValue = m_segments.PageSettings0.XFactor;
            AxisRange edgeSegment = null;
            if (coord < graphLeft)
            {
                edgeSegment = m_segments.ListVisibleRangePage0[0];
                breakIndex = edgeSegment.ScaleBreakIndex - 1;
                // With no earlier break, the nearest break ending at or before the first segment's
                // minimum is looked up. Without one, plain linear extrapolation is used.
                if (breakIndex < 0)
                {
                    for (int j = m_listScaleBreaks.Count - 1; 0 <= j; j--)
                    {
                        if (m_listScaleBreaks[j].m_dEnd <= edgeSegment.Minimum)
                        {
                            breakIndex = j;
                            break;
                        }
                    }
                    if (breakIndex < 0)
                    {
                        return edgeSegment.Minimum - (edgeSegment.DrawRectangle.X - coord) / pixelsPerValue;
                    }
                }
                ScaleBreak scaleBreak = m_listScaleBreaks[breakIndex];
                double position = edgeSegment.DrawRectangle.X;
                position -= (edgeSegment.Minimum - scaleBreak.m_dEnd) * pixelsPerValue;
                if (position <= coord)
                {
                    return scaleBreak.m_dEnd + (coord - position) / pixelsPerValue;
                }
                // Walking leftwards alternates: a gap (values inside the break), then the value
                // span to the previous break's end.
                while (coord < position && 0 < breakIndex)
                {
                    position -= scaleBreak.m_dGap;
                    if (position <= coord)
                    {
                        return scaleBreak.m_dBegin + (coord - position) * scaleBreak.m_dRange / scaleBreak.m_dGap;
                    }
                    breakIndex--;
                    position -= (scaleBreak.m_dBegin - m_listScaleBreaks[breakIndex].m_dEnd) * pixelsPerValue;
                    if (position <= coord)
                    {
                        return m_listScaleBreaks[breakIndex].m_dEnd + (coord - position) / pixelsPerValue;
                    }
                    scaleBreak = m_listScaleBreaks[breakIndex];
                }
                position -= scaleBreak.m_dGap;
                if (position <= coord)
                {
                    return scaleBreak.m_dBegin + (coord - position) * scaleBreak.m_dRange / scaleBreak.m_dGap;
                }
                return scaleBreak.m_dBegin - (position - coord) / pixelsPerValue;
            }
            // Right of the plot, the walk starts from the last segment and steps into breaks ahead
            // of it.
            edgeSegment = m_segments.ListVisibleRangePage0[m_segments.ListVisibleRangePage0.Count - 1];
            breakIndex = edgeSegment.ScaleBreakIndex;
            if (breakIndex < 0)
            {
                for (int k = 0; k < m_listScaleBreaks.Count; k++)
                {
                    ScaleBreak candidate = m_listScaleBreaks[k];
                    if (edgeSegment.Maximum <= candidate.m_dBegin)
                    {
                        breakIndex = k;
                        break;
                    }
                }
            }
            if (breakIndex < 0)
            {
                return edgeSegment.Maximum + (coord - edgeSegment.DrawRectangle.Right) / pixelsPerValue;
            }
            ScaleBreak nextBreak = m_listScaleBreaks[breakIndex];
            double nextPosition = edgeSegment.DrawRectangle.Right;
            nextPosition += (nextBreak.m_dBegin - edgeSegment.Maximum) * pixelsPerValue;
            if (coord < nextPosition)
            {
                return edgeSegment.Maximum + (coord - edgeSegment.DrawRectangle.Right) / pixelsPerValue;
            }
            // Walking rightwards alternates: a gap (values inside the break), then the value span
            // to the next break's start.
            while (nextPosition < coord && breakIndex < m_listScaleBreaks.Count - 1)
            {
                if (coord <= nextPosition + nextBreak.m_dGap)
                {
                    return nextBreak.m_dBegin + (coord - nextPosition) * nextBreak.m_dRange / nextBreak.m_dGap;
                }
                nextPosition += nextBreak.m_dGap;
                breakIndex++;
                nextPosition += (m_listScaleBreaks[breakIndex].m_dBegin - nextBreak.m_dEnd) * pixelsPerValue;
                if (coord < nextPosition)
                {
                    return m_listScaleBreaks[breakIndex].m_dBegin - (nextPosition - coord) / pixelsPerValue;
                }
                nextBreak = m_listScaleBreaks[breakIndex];
            }
            if (coord < nextPosition + nextBreak.m_dGap)
            {
                return nextBreak.m_dBegin + (coord - nextPosition) * nextBreak.m_dRange / nextBreak.m_dGap;
            }
            nextPosition += nextBreak.m_dGap;
            return nextBreak.m_dEnd + (coord - nextPosition) / pixelsPerValue;
        }

        /// <summary>
        /// Mirror of the forward walk for a reversed axis, where values grow leftwards: distances
        /// are measured from right edges and breaks are stepped through in the opposite direction.
        /// </summary>
        internal double CoordToValueAcrossBreaksReversed(int coord)
        {
            int graphLeft = m_Chart.rbixo + 1;
            int graphRight = m_Chart.rbixd - m_Chart.rbixp - 1;
            double pixelsPerValue = m_segments.PageSettings0.XFactor;
            int breakIndex = -1;
            if (graphLeft <= coord && coord <= graphRight)
            {
                ScaleBreak hitBreak = null;
                for (int i = 0; i < m_segments.ListVisibleRangePage0.Count; i++)
                {
                    AxisRange segment = m_segments.ListVisibleRangePage0[i];
                    // On a segment, the value grows leftwards from its right edge at minimum.
                    if (segment.DrawRectangle.X <= coord && coord <= segment.DrawRectangle.Right)
                    {
                        return segment.Minimum + (segment.DrawRectangle.Right - coord) / pixelsPerValue;
                    }
                    // A column right of a segment lies in the gap of the break below that segment.
                    // The value counts down from the break end.
                    if (segment.DrawRectangle.Right < coord)
                    {
                        breakIndex = segment.ScaleBreakIndex - 1;
                        if (breakIndex < 0)
                        {
                            for (int j = m_listScaleBreaks.Count - 1; 0 <= j; j--)
                            {
                                if (m_listScaleBreaks[j].m_dEnd <= segment.Minimum)
                                {
                                    breakIndex = j;
                                    break;
                                }
                            }
                        }
                        hitBreak = m_listScaleBreaks[breakIndex];
                        return hitBreak.m_dEnd - (coord - segment.DrawRectangle.Right) * hitBreak.m_dRange / hitBreak.m_dGap;
                    }
                }
                // Left of every segment the column is beyond the last segment. It maps into that
                // segment's break, or linearly when there is none.
                AxisRange lastSegment = m_segments.ListVisibleRangePage0[m_segments.ListVisibleRangePage0.Count - 1];
                breakIndex = lastSegment.ScaleBreakIndex;
                if (breakIndex < 0)
                {
                    return lastSegment.Maximum + (coord - lastSegment.DrawRectangle.X) / m_segments.PageSettings0.XFactor;
                }
                hitBreak = m_listScaleBreaks[breakIndex];
                return hitBreak.m_dBegin + (lastSegment.DrawRectangle.Left - coord) * hitBreak.m_dRange / hitBreak.m_dGap;
            }
            AxisRange edgeSegment = null;
            // Left of the plot, the walk moves through higher values: past the last segment,
            // through its break, and on through later breaks.
            if (coord < graphLeft)
            {
                edgeSegment = m_segments.ListVisibleRangePage0[m_segments.ListVisibleRangePage0.Count - 1];
                breakIndex = edgeSegment.ScaleBreakIndex;
                ScaleBreak scaleBreak = null;
                double position = edgeSegment.DrawRectangle.X;
                if (breakIndex < 0)
                {
                    for (int k = 0; k < m_listScaleBreaks.Count; k++)
                    {
                        if (edgeSegment.Maximum <= m_listScaleBreaks[k].m_dBegin)
                        {
                            breakIndex = k;
                            break;
                        }
                    }
                }
                if (breakIndex < 0)
                {
                    return edgeSegment.Maximum + (edgeSegment.DrawRectangle.X - coord) / pixelsPerValue;
                }
                scaleBreak = m_listScaleBreaks[breakIndex];
                position -= (scaleBreak.m_dBegin - edgeSegment.Maximum) * pixelsPerValue;
                if (position <= coord)
                {
                    return edgeSegment.Maximum + (edgeSegment.DrawRectangle.X - coord) / pixelsPerValue;
                }
                while (coord < position && breakIndex < m_listScaleBreaks.Count - 1)
                {
                    position -= scaleBreak.m_dGap;
                    if (position <= coord)
                    {
                        return scaleBreak.m_dEnd - (coord - position) * scaleBreak.m_dRange / scaleBreak.m_dGap;
                    }
                    breakIndex++;
                    position -= (m_listScaleBreaks[breakIndex].m_dBegin - scaleBreak.m_dEnd) * pixelsPerValue;
                    scaleBreak = m_listScaleBreaks[breakIndex];
                    if (position <= coord)
                    {
                        return scaleBreak.m_dBegin - (coord - position) / pixelsPerValue;
                    }
                }
                position -= scaleBreak.m_dGap;
                if (position <= coord)
                {
                    return scaleBreak.m_dEnd - (coord - position) * scaleBreak.m_dRange / scaleBreak.m_dGap;
                }
                return scaleBreak.m_dEnd + (position - coord) / pixelsPerValue;
            }
            // Right of the plot, the walk moves through lower values, starting from the first
            // segment's preceding break.
            edgeSegment = m_segments.ListVisibleRangePage0[0];
            breakIndex = -1;
            if (0 <= edgeSegment.ScaleBreakIndex)
            {
                breakIndex = edgeSegment.ScaleBreakIndex - 1;
            }
            if (breakIndex < 0)
            {
                for (int l = m_listScaleBreaks.Count - 1; 0 <= l; l--)
                {
                    if (m_listScaleBreaks[l].m_dEnd <= edgeSegment.Minimum)
                    {
                        breakIndex = l;
                        break;
                    }
                }
            }
            if (breakIndex < 0)
            {
                return edgeSegment.Minimum - (coord - edgeSegment.DrawRectangle.Right) / pixelsPerValue;
            }
            ScaleBreak previousBreak = m_listScaleBreaks[breakIndex];
            double previousPosition = edgeSegment.DrawRectangle.Right;
            previousPosition += (edgeSegment.Minimum - previousBreak.m_dEnd) * pixelsPerValue;
            if (coord < previousPosition)
            {
                return edgeSegment.Minimum - (coord - edgeSegment.DrawRectangle.Right) / pixelsPerValue;
            }
            while (previousPosition < coord && 0 < breakIndex)
            {
                previousPosition += previousBreak.m_dGap;
                if (coord <= previousPosition)
                {
                    return previousBreak.m_dBegin + (previousPosition - coord) * previousBreak.m_dRange / previousBreak.m_dGap;
                }
                breakIndex--;
                previousPosition += (previousBreak.m_dBegin - m_listScaleBreaks[breakIndex].m_dEnd) * pixelsPerValue;
                previousBreak = m_listScaleBreaks[breakIndex];
                if (coord < previousPosition)
                {
                    return previousBreak.m_dEnd + (previousPosition - coord) / pixelsPerValue;
                }
            }
            previousPosition += previousBreak.m_dGap;
            if (coord < previousPosition)
            {
                return previousBreak.m_dBegin + (previousPosition - coord) * previousBreak.m_dRange / previousBreak.m_dGap;
            }
            return previousBreak.m_dBegin - (coord - previousPosition) / pixelsPerValue;
        }

        /// <summary>
        /// With breaks in the range, a value lying in any segment other than the primary one is
        /// rejected. requirePrimary also demands that the value lie inside the primary segment.
        /// </summary>
        internal static bool IsValueInPrimarySegment(AxisX axis, int rangeIndex, double value, bool requirePrimary = false)
        {
            if (axis.HasScaleBreaksInRange(rangeIndex))
            {
                foreach (AxisRange segment in axis.m_segments.ListVisibleRangePage0)
                {
                    if (segment != axis.m_primarySegment && segment.Minimum <= value && value <= segment.Maximum)
                    {
                        return false;
                    }
                }
            }
            if (requirePrimary)
            {
                return axis.m_primarySegment.Minimum <= value && value <= axis.m_primarySegment.Maximum;
            }
            return true;
        }
        #endregion

        #region Label widths
        internal void MeasureLabelWidths(double[] values, AxisPageSettings formatInfo)
        {
            // The widths list is cleared first, so hidden labels or empty input leave it empty.
            m_listLabelWidths.Clear();
            if (m_bLabelsVisible && values != null && values.Length != 0)
            {
                // With custom ticks, only values equal to a tick's AxisValue are measured, using
                // the tick text. Unmatched values add nothing, so the list can be shorter than
                // values.
                if (m_bCustomTicksEnabled && 0 < m_listSortedCustomAxisTicks.Count)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        for (int j = 0; j < m_listSortedCustomTicks.Count; j++)
                        {
                            if (m_listSortedCustomTicks[j].AxisValue == values[i])
                            {
                                m_listLabelWidths.Add(m_Chart.rbjbe.Invoke(m_listSortedCustomTicks[j].m_strText, m_labelsFont).Width);
                                break;
                            }
                        }
                    }
                    return;
                }
                // Otherwise each value is formatted with the given page formats and measured with
                // the chart's rbjbe.
                for (int k = 0; k < values.Length; k++)
                {
                    bool simpleFormat;
                    string label = FormatAxisValue(values[k], formatInfo.TimeFormat, formatInfo.TickTextFormat, out simpleFormat);
                    m_listLabelWidths.Add(m_Chart.rbjbe.Invoke(label, m_labelsFont).Width);
                }
            }
        }

        internal void UpdateLabelFormat(string format)
        {
        }
        #endregion

        #region AxisX_Title
        /// <summary>
        /// Axis title.
        /// </summary>
        [Description("Axis title.")]
        public ElvaRo.WPF.Charting.Titles.AxisXTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                // SetTitle disposes a replaced title; the change notification passes no flags.
                SetTitle(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
        #region AxisX_Units
        /// <summary>
        /// Axis units.
        /// </summary>
        [Description("Axis units.")]
        public ElvaRo.WPF.Charting.Titles.AxisXTitle Units
        {
            get
            {
                return m_units;
            }
            set
            {
                // SetUnits disposes a replaced units title before the notification.
                SetUnits(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
        #region AxisX_Triggering
        /// <summary>
        /// Triggering options. Used when ScrollMode is 'Triggered'.
        /// </summary>
        [Description("Triggering options. Used when ScrollMode is 'Triggered'.")]
        public Triggering Triggering
        {
            get
            {
                return m_triggering;
            }
            set
            {
                // Null is replaced by a new default triggering object, so the getter never returns
                // null after a set.
                SetTriggering(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
        #region AxisX_ScrollMode
        /// <summary>
        /// Scroll mode.
        /// </summary>
        [Description("Scroll mode.")]
        public XAxisScrollMode ScrollMode
        {
            get
            {
                return m_enumScrollMode;
            }
            set
            {
                // The notification flags are fixed values, with one extra bit when the previous
                // mode was Sweeping.
                uint flags = 128;
                flags |= 0x20000;

                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    flags |= 4;
                }
                // Logarithmic scales and enabled breaks accept only None. The check runs before
                // the mode is stored, so a rejected value leaves the old mode in place.
                if (value != XAxisScrollMode.None && m_scaleType == ScaleType.Logarithmic)
                {
                    throw new ChartException(this, MessageType.InvalidPropertySetting, "Can not use X axis scroll modes other than None when the scale type is logarithmic!", true);
                }
                if (HasEnabledScaleBreaks() && value != XAxisScrollMode.None)
                {
                    throw new ChartException(this, MessageType.InvalidPropertySetting, "Can not use X axis scroll modes other than None with scale breaks!", true);
                }

                m_enumScrollMode = value;
                // Reapplying the current scroll position lets the new mode adjust the range at
                // once.
                ScrollPosition = m_dScrollPos;
                OnPropertyChanged(this, this, flags, "");
            }
        }
        #endregion
        #region AxisX_AllowScaling
        /// <summary>
        /// Allows the user to adjust the axis minimum and maximum.
        /// </summary>
        [Description("Axis min and max values adjust by user.")]
        public bool AllowScaling
        {
            get
            {
                return m_bAllowMouseScaling;
            }
            set
            {
                // Sweeping forces scaling off, and the property change is not raised.
                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    m_bAllowMouseScaling = false;
                    return;
                }

                m_bAllowMouseScaling = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
        #region ScrollPosition
        /// <summary>
        /// Current real-time scrolling position, in X axis values
        /// </summary>
        [Description("Current real-time scrolling position, in X axis values")]
        public double ScrollPosition
        {
            get
            {
                return m_dScrollPos;
            }
            set
            {
                // Stores the new position and moves the range according to the scroll mode. Moves
                // raise range-changed and property-changed notifications, and forward moves also
                // drop old data.
                double previousPosition = m_dScrollPos;
                m_dScrollPos = value;
                switch (m_enumScrollMode)
                {
                    case XAxisScrollMode.None:
                        {
                            m_bScrolled = false;
                            break;
                        }
                    case XAxisScrollMode.Scrolling:
                        {
                            uint flags = 131072;
                            // Scrolling keeps the position a gap away from the edges. Example:
                            // range 0..100 with a 10 percent gap and position 95 (past 90) moves
                            // to 5..105.
                            double range = m_dMaximum - m_dMinimum;
                            double gap = m_dScrollingGapPercents * (m_dMaximum - m_dMinimum) / 100.0;
                            if (m_dScrollPos > m_dMaximum - gap)
                            {
                                m_dMaximum = m_dScrollPos + gap;
                                m_dMinimum = m_dMaximum - range;
                                Dropold();
                                bool hasChanged = false;
                                RaiseRangeChangedEvent(ref hasChanged);
                                if (hasChanged)
                                {
                                    flags |= 32768;
                                }
                                // A position that jumped past the old range gets a full-redraw
                                // flag; otherwise a lighter flag is added.
                                if (previousPosition < m_dMinimum || m_dScrollPos > m_dMaximum)
                                {
                                    flags |= 128;
                                }
                                else
                                {
                                    flags |= 262144u;
                                }
                                m_bScrolled = true;
                                OnPropertyChanged(this, this, flags, "");
                            }
                            else if (m_dScrollPos < m_dMinimum + gap)
                            {
                                // Backward scrolling: position 8 (below 10) moves the range to
                                // -2..98. Old data is not dropped in this direction.
                                m_dMinimum = m_dScrollPos - gap;
                                m_dMaximum = m_dMinimum + range;
                                bool hasChanged = false;
                                RaiseRangeChangedEvent(ref hasChanged);
                                if (hasChanged)
                                {
                                    flags |= 32768;
                                }
                                if (previousPosition < m_dMinimum || m_dScrollPos > m_dMaximum)
                                {
                                    flags |= 128;
                                }
                                else
                                {
                                    flags |= 262144u;
                                }
                                m_bScrolled = true;
                                OnPropertyChanged(this, this, flags, "");
                            }
                            break;
                        }
                    case XAxisScrollMode.Stepping:
                        {
                            m_bScrolled = false;
                            uint flags = 131072;
                            double range = m_dMaximum - m_dMinimum;
                            // Stepping jumps by the interval. Example: range 0..100 with interval
                            // 10 and position 104 becomes 10..110. Position 150, more than one
                            // interval past, becomes 50..150.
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
                                Dropold();
                                bool hasChanged = false;
                                RaiseRangeChangedEvent(ref hasChanged);
                                if (hasChanged)
                                {
                                    flags |= 32768;
                                }
                                flags |= 128u;
                                OnPropertyChanged(this, this, flags, "");
                            }
                            else if (m_dScrollPos < m_dMinimum)
                            {
                                // Backward stepping moves one interval down, however far back the
                                // position is.
                                m_dMinimum -= m_dSteppingInterval;
                                m_dMaximum = m_dMinimum + range;
                                bool hasChanged = false;
                                RaiseRangeChangedEvent(ref hasChanged);
                                if (hasChanged)
                                {
                                    flags |= 32768;
                                }
                                flags |= 128u;
                                OnPropertyChanged(this, this, flags, "");
                            }
                            break;
                        }
                    case XAxisScrollMode.Sweeping:
                        {
                            m_bScrolled = false;
                            uint flags = 131072;
                            double range = m_dMaximum - m_dMinimum;
                            // Sweeping advances only after the position passes two ranges beyond
                            // the minimum, then shifts by whole ranges. Example: range 0..100 at
                            // position 250 gives (250 − 100) / 100 = 1 sweep, so 100..200.
                            if (m_dScrollPos > m_dMinimum + range * 2.0)
                            {
                                int sweeps = (int)((m_dScrollPos - m_dMaximum) / range);
                                m_dMaximum += range * sweeps;
                                m_dMinimum += range * sweeps;
                                Dropold();
                                bool hasChanged = false;
                                RaiseRangeChangedEvent(ref hasChanged);
                                if (hasChanged)
                                {
                                    flags |= 32768;
                                }
                                flags |= 128u;
                                OnPropertyChanged(this, this, flags, "");
                            }
                            break;
                        }
                    case XAxisScrollMode.Triggering:
                        {
                            m_bScrolled = false;
                            uint flags = 131072u;
                            double triggerPosition;
                            // When a trigger is found the triggering object decides the range, and
                            // only old data is dropped here.
                            bool triggered = m_triggering.SeekToTrigger(out triggerPosition);
                            if (triggered)
                            {
                                Dropold();
                                break;
                            }
                            // Without a trigger the range ends at the position and keeps its
                            // width.
                            double range = m_dMaximum - m_dMinimum;
                            m_dMaximum = m_dScrollPos;
                            m_dMinimum = m_dMaximum - range;
                            Dropold();
                            flags |= 128u;
                            bool hasChanged = false;
                            RaiseRangeChangedEvent(ref hasChanged);
                            if (hasChanged)
                            {
                                flags |= 32768;
                            }
                            OnPropertyChanged(this, this, flags, "");
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }
        #endregion
        #region AxisX_ScrollingGap
        /// <summary>
        /// Scrolling gap, percents of graph width.
        /// </summary>
        [Description("Scrolling gap, percents of graph width.")]
        public double ScrollingGap
        {
            get
            {
                return m_dScrollingGapPercents;
            }
            set
            {
                // The value is clamped to 0..90 percent. Growing the gap can put the position
                // inside it, in which case the range moves at once.
                double dScrollingGap = m_dScrollingGapPercents;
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

                if (m_dScrollingGapPercents > dScrollingGap)
                {
                    double range = m_dMaximum - m_dMinimum;
                    // Example: range 0..100, gap grown to 20 percent and position 90 (past 80):
                    // the maximum becomes 110 and SetMinimum sets 10. This path returns without
                    // raising the notification here.
                    if (m_dScrollPos > m_dMinimum + range * (100.0 - m_dScrollingGapPercents) / 100.0)
                    {
                        m_dMaximum = m_dScrollPos + range * m_dScrollingGapPercents / 100.0;
                        SetMinimum(m_dMaximum - range);
                        return;
                    }
                }
                OnPropertyChanged(this, this, 131200u, "");
            }
        }
        #endregion
        #region AxisX_SteppingInterval
        /// <summary>
        /// Stepping interval.
        /// </summary>
        [Description("Stepping interval.")]
        public double SteppingInterval
        {
            get
            {
                return m_dSteppingInterval;
            }
            set
            {
                // Stored without validation. Stepping mode adds it to or subtracts it from both
                // limits.
                m_dSteppingInterval = value;
                OnPropertyChanged(this, this, 131200u, "");
            }
        }
        #endregion
        #region AxisX_SweepingGap
        /// <summary>
        /// Sweeping gap, percents of graph width.
        /// </summary>
        [Description("Sweeping gap, percents of graph width.")]
        public double SweepingGap
        {
            get
            {
                return m_dSweepingGapPercents;
            }
            set
            {
                // Clamped to 0..50. Setting it raises no change notification.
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
        #endregion
        #region AxisX_Position
        /// <summary>
        /// X-Axis placement as percents of the graph height.
        /// </summary>
        [Description("X-Axis placement as percents of the graph height.")]
        public double Position
        {
            get
            {
                return m_dPositionInPercents;
            }
            set
            {
                // Any value is stored, including ones outside 0..100.
                m_dPositionInPercents = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
        #region AxisX_VerticalAlign
        /// <summary>
        /// Axis alignment from its calculated position.
        /// </summary>
        [Description("Axis alignment from its calculated position.")]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return m_enumAlignment;
            }
            set
            {
                m_enumAlignment = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion
        #region AxisX_LabelsPosition
        /// <summary>
        /// Labels position.
        /// </summary>
        [Description("Labels position.")]
        public Alignment LabelsPosition
        {
            get
            {
                return m_enumLabelsPos;
            }
            set
            {
                // Label position changes raise flag 2, unlike most other setters here, which raise
                // 0.
                m_enumLabelsPos = value;
                OnPropertyChanged(this, this, 2u, "");
            }
        }

        #endregion


        protected override void Construct()
        {
            // The base defaults are set first, then the X-specific color, number value type,
            // horizontal resize cursor, child objects and empty break lists.
            base.Construct();

            ChartTools.SetColorAndUpdateColorRD(ref m_axisColorUI, DefaultColors.XAxis, ref m_axisColor);

            m_valueType = AxisValueType.Number;
            m_cursorNibScaleDrag = MouseCursors.SizeWE;
            m_bKeepDivCount = false;
            // Runs before any mode is assigned, so it only matters if the mode field already holds
            // Sweeping.
            if (m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                m_bAllowMouseScaling = false;
            }

            // Triggering, title and units are created here, so the getters return objects right
            // after construction.
            CreateTriggering();
            CreateTitle();
            CreateUnits();
            m_listScaleBreaks = new ScaleBreakList();
            m_listScaleBreaksFromUser = new ScaleBreakList();
        }

        #region GridSegmentIndex
        /// <summary>
        /// GridSegmentIndex, Clip grid inside segment of the index.
        /// </summary>
        [Description("GridSegmentIndex, Clip grid inside segment of the index.")]
        public int GridSegmentIndex
        {
            get
            {
                return m_iGridSegmentIndex;
            }
            set
            {
                // Values below -1 become -1. Larger values are stored without checking the segment
                // count.
                if (value < -1)
                {
                    m_iGridSegmentIndex = -1;
                }
                else
                {
                    m_iGridSegmentIndex = value;
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion

        #region ScaleBreaks
        /// <summary>
        /// ScaleBreaks list. Used to not display defined axis value ranges.
        /// </summary>
        [Description("ScaleBreaks list. Used to not display defined axis value ranges.")]
        public ScaleBreakList ScaleBreaks
        {
            get
            {
                return m_listScaleBreaksFromUser;
            }
            set
            {
                // An empty list is ignored and the current breaks remain.
                if (value.Count == 0)
                {
                    return;
                }

                // Clear the previous and set the new ones; the list assigned back to itself keeps
                // its breaks.
                if (m_listScaleBreaksFromUser != null && m_listScaleBreaksFromUser != value)
                {
                    foreach (ScaleBreak item in m_listScaleBreaksFromUser)
                    {
                        item.Dispose();
                    }
                    m_listScaleBreaksFromUser.Clear();
                }

                // Breaks need scroll mode None and a linear scale; otherwise an exception is
                // thrown.
                if (m_enumScrollMode != XAxisScrollMode.None)
                {
                    throw new Exception("Defining an axis scale break and axis X scroll mode are mutually exclusive.");
                }
                if (m_scaleType != ScaleType.Linear)
                {
                    throw new Exception("Scale breaks are only possible on linear scale.");
                }

                // The list is adopted as is and each break is reparented. Merging over the whole
                // double range assigns the rendering indices that layout and conversions use.
                m_listScaleBreaksFromUser = value;
                if (m_listScaleBreaksFromUser != null)
                {
                    foreach (ScaleBreak item in m_listScaleBreaksFromUser)
                    {
                        if (item != null)
                        {
                            item.SetNewParent(this);
                        }
                    }
                }
                double limit;
                m_listScaleBreaks = MergeScaleBreaks(double.MinValue, double.MaxValue, out limit, out limit, true);
                OnPropertyChanged(this, this, 128u, "");
            }
        }
        #endregion

        #region ExplicitAutoPlacementSide
        /// <summary>
        /// Axis automatic location, when XAxisAutoPlacement is Explicit.
        /// </summary>
        [Description("Axis automatic location, when XAxisAutoPlacement is Explicit.")]
        public XAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
        {
            get
            {
                return m_eExplicitAutoPlacementSide;
            }
            set
            {
                // A notification is raised only when the side actually changes.
                if (value != m_eExplicitAutoPlacementSide)
                {
                    m_eExplicitAutoPlacementSide = value;
                    OnPropertyChanged(this, this, 1024u, "");
                }
            }
        }
        #endregion

        // GetGridLineColors: the X-axis counterpart of AxisY.CalculateGridColors.
        /// <summary>
        /// Gives each grid line one color per pattern segment end, so dashed patterns get many
        /// segments. Example: a 100 px height with dash scale 1 gives 20 segments, so 40 entries
        /// per line.
        /// </summary>
        internal int[] GetGridLineColors(PointFloat[] points, int[] lineColors, bool[] visible, Views.ViewXY.ViewXY view, int height, int width, GridOptions gridOptions)
        {
            int[] result = null;
            // Returns null for no points or a non-positive size.
            if (points == null || width <= 0 || height <= 0)
            {
                return null;
            }
            int pointCount = points.Length;
            int index = 0;
            float top = 0f;
            float bottom = 0f;
            // Segments are counted over the plot height between the top and bottom margins.
            top = view.m_iMarginTop;
            bottom = height - view.m_iMarginBottom;
            int segmentsPerPattern = 1;
            int patternLength = 5;
            int patternCount = 1;
            // Pattern lengths in pixels before scaling: Dash 5, Dot 4, DashDot 5 with two segments
            // per pattern, SmallDot 2. Solid lines get one segment.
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
                // Example: DashDot at scale 1 over 100 px gives 20 patterns of 2 segments, so 80
                // color entries per line.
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
            // Each grid line uses two points, so lines are half the point count, and each segment
            // takes two color entries.
            int lineCount = pointCount / 2;
            if (lineCount != 0 && lineCount * segmentCount * 2 > 0)
            {
                result = new int[lineCount * segmentCount * 2];
                int color = 0;
                // Lines beyond the color array's length keep 0 entries.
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

        /// <summary>
        /// X limits of one series in Fit. IsValid stays false when the series contributed nothing,
        /// so its slot is skipped when ranges are combined.
        /// </summary>
        internal struct SeriesRange
        {
            internal double Min;
            internal double Max;
            internal bool IsValid;
        }
    }
}
