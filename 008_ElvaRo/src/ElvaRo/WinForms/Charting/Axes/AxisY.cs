/*
 * Implements the Y axis of an XY view: it maps values to vertical pixel positions and back on
 * linear and logarithmic scales, picks label formats and major label values, measures the space
 * the axis needs beside the graph, and fits its range to the series bound to it. The conversion
 * methods get the axis's vertical band from GetGraphSegmentTopAndHeight, which reads the view's
 * segment list or stack information and caches the result until FreeDrawData clears the flag.
 * Label work runs from CalculateAxisGap through CalculateSelectedFormat, CalculateStep,
 * CalculateMajorLabels and CalculateMajorAxisLabels. These methods share nauya, nauxv,
 * m_fValueLabelMaxSize, strSelectedAutoFormat, navcq and navcr, and a negative size or a null
 * format marks that state as stale. The Fit overloads call FittingXaxis between m_Chart.ibigs()
 * and m_Chart.ibigt(true); it takes its range from GetSeriesMinMaxInternal, which scans the bound
 * series in parallel and then merges in the bar series.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using ElvaRo.WinForms.Charting.Extensions;

namespace ElvaRo.WinForms.Charting.Axes
{
    /// <summary>
    /// Y-axis class.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Y-axis class.")]
    public class AxisY : AxisXYBase
    {
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal bool navdt; // m_bCachedTopAndHeight
        [NonSerialized] internal float navdy; // the forced-fit minimum label width LanneRen.AxisPlacement reads (m_fLabelWidthMinimum; set by no surface, stays 0)
        // The label time and number formats in use (Construct_ starts them from the label formats).
        [NonSerialized] internal string nauzd;
        [NonSerialized] internal string nauzc;
        // The format that the chart picks for this axis's labels (LanneRen.AxisPlacement).
        [NonSerialized] internal string navdw;
        // The bar groups of the chart's last bar layout on this axis.
        [NonSerialized] internal List<BarGroup> navde;
        // The Y grid-strip anchor value and strip colour of the chart's Y-axis pass (m_dGridFillStartValue, m_colorGrid; the X counterparts are
        // AxisX navcs/navcu). No property sets the colour.
        [NonSerialized] internal double m_dGridFillStartValue;
        [NonSerialized] internal ColorRD m_colorGrid;
        #region Public properties

        /// <summary>
        /// Allow automatic Y fitting.
        /// </summary>
        [Description("Allow automatic Y fitting.")]
        public bool AllowAutoYFit
        {
            // Unlike most setters in this class, this one raises no ExecPropertyChanged, so
            // changing it leaves the selected label formats in place and does not notify the
            // chart.
            get { return m_bAllowAutoYFit; }
            set { m_bAllowAutoYFit = value; }
        }

        /// <summary>
        /// Y Axis placement as percents of the graph width.
        /// </summary>
        [Description("Y Axis placement as percents of the graph width.")]

        public double Position
        {
            get
            {
                return m_dPositionInPercents;
            }
            set
            {
                // PositionSet also writes the value into originalPlacement, so a later
                // RestoreOriginalParameters brings back this user-set position rather than an
                // older one. The change notification then clears the autoformat state through the
                // ExecPropertyChanged override below.
                PositionSet(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Position offset shifts the axis by pixel count set.
        /// </summary>
        [Description("Position offset shifts the axis by pixel count set.")]
        public int PositionOffset
        {
            get { return m_iPositionOffset; }
            set
            {
                // The offset is stored as given, in pixels; nothing here limits its range or sign.
                m_iPositionOffset = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Axis alignment from its calculated position.
        /// </summary>
        [Obsolete("Will be removed in the future. Use YAxisAutoPlacement at ViewXY.AxisLayout and potentially ExplicitAutoPlacementSide")]
        [Description("Axis alignment from its calculated position.")]
        public AlignmentHorizontal Alignment
        {
            get
            {
                // The reported alignment is derived on every read from the view's automatic
                // placement rules. Left is tested first, and Center is returned when neither side
                // matches, for example when the axis has no parent ViewXY or that view has no axis
                // layout.
                if (IsAlignmentTheAutomaticPlacementSide(AlignmentHorizontal.Left))
                    return AlignmentHorizontal.Left;
                else
                if (IsAlignmentTheAutomaticPlacementSide(AlignmentHorizontal.Right))
                    return AlignmentHorizontal.Right;
                else
                    return AlignmentHorizontal.Center;
            }
            set
            {
            }
        }

        /// <summary>
        /// Miniature scale symbol.
        /// </summary>
        [Description("Miniature scale symbol.")]
        public MiniScale MiniScale
        {
            get { return m_miniScale; }
            set
            {
                // MiniScaleSet disposes the previous mini scale only when a different instance is
                // assigned, so assigning the current object again does not dispose it.
                MiniScaleSet(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Palette is retrieved from this series for Y value range.
        /// </summary>
        [Description("Palette is retrieved from this series for Y value range.")]
        public PointLineSeriesBase PaletteSeries
        {
            get
            {
                return PaletteSeries_;
            }
            set
            {
                // The backing field is marked NonSerialized, so this series reference is lost when
                // the axis is serialized and must be assigned again afterwards.
                PaletteSeries_ = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Use palette from referenced series for Y-axis coloring.
        /// </summary>
        [Description("Use palette from referenced series for Y-axis coloring.")]
        public bool UsePalette
        {
            get { return m_bUsePalette; }
            set
            {
                m_bUsePalette = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Axis title.
        /// </summary>
        [Description("Axis title.")]
        public AxisYTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                // TitleSet disposes the old title unless the same instance is assigned again, and
                // it re-parents the new title to this axis.
                TitleSet(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Axis units.
        /// </summary>
        [Description("Axis units.")]
        public AxisYTitle Units
        {
            get { return m_units; }
            set
            {
                UnitsSet(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Axis segment index. Used only with YAxesLayout Segmented.
        /// </summary>
        [Description("Axis segment index. Used only with YAxesLayout Segmented.")]
        public int SegmentIndex
        {
            get
            {
                return m_iSegmentIndex;
            }
            set
            {
                // SegmentIndexSet also resolves the matching YAxisSegment right away, so
                // _currentViewXYSegment follows the new index when the view and its segment list
                // exist.
                SegmentIndexSet(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Axis automatic location, when YAxisAutoPlacement is Explicit.
        /// </summary>
        [Description("Axis automatic location, when YAxisAutoPlacement is Explicit.")]
        public YAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
        {
            get { return m_eExplicitAutoPlacementSide; }
            set
            {
                // The notification fires only on a real change, and it passes property id 1024u
                // where the other setters in this class pass 0.
                if (value != m_eExplicitAutoPlacementSide)
                {
                    m_eExplicitAutoPlacementSide = value;
                    ExecPropertyChanged(this, this, 1024u, "");
                }
            }
        }

        #endregion // Public properties.

        /// <summary>
        /// base.Construct runs first, and then Construct_ copies the current label format fields
        /// into nauzd and nauzc and creates the mini scale, title and units.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            Construct_();
        }

        /// <summary>
        /// With no owner, _viewXY stays null, so the coordinate conversions return 0 or false until
        /// ChangeParentChartNode attaches the axis to a view.
        /// </summary>
        public AxisY()
        {
            Construct();
        }

        /// <summary>
        /// The owner is stored, but the axis is not added to the owner's Y-axis list. The
        /// constructor below does that when asked.
        /// </summary>
        public AxisY(Views.ViewXY.ViewXY owner)
            : base(owner)
        {
            _viewXY = owner;
            Construct();
        }

        /// <summary>
        /// When attachToView is true, owner must not be null, because _viewXY.m_listYAxes is read
        /// directly. The axis is appended last, which affects the left/right alternation in
        /// IsAlignmentTheAutomaticPlacementSide.
        /// </summary>
        public AxisY(Views.ViewXY.ViewXY owner, bool attachToView)
            : base(owner)
        {
            _viewXY = owner;
            Construct();
            if (attachToView)
                _viewXY.m_listYAxes.Add(this);
        }

        /// <summary>
        /// The node leaves the parent's Y-axis list only after disposal has completed. The parent
        /// is read from m_Parent here, not from _viewXY, which Dispose sets to null.
        /// </summary>
        internal override void ywnjt(ChartNode node)
        {
            Views.ViewXY.ViewXY viewXY = m_Parent as Views.ViewXY.ViewXY;
            if (m_bDisposeCompleted && viewXY != null && viewXY.m_listYAxes != null)
                viewXY.m_listYAxes.Remove((AxisY)node);
        }

        /// <summary>
        /// Child objects are disposed only when disposing is true, but the references are cleared
        /// on both paths. This lets the finalizer path release the object graph without touching
        /// other managed objects.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                FreeDrawData();
                if (this.m_miniScale != null) this.m_miniScale.Dispose();
                if (this.m_title != null) this.m_title.Dispose();
                if (this.m_units != null) this.m_units.Dispose();
            }
            this.PaletteSeries_ = null;
            this.m_title = null;
            this.m_units = null;
            this._viewXY = null;
            this.m_miniScale = null;

            this.lastGapTextRendererHash = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Any existing title is disposed before a new one replaces it, so calling this again does
        /// not leave the old child alive.
        /// </summary>
        protected virtual void CreateTitle()
        {
            if (this.m_title != null)
                this.m_title.Dispose();
            this.m_title = new AxisYTitle(this, global::gtaxp.mytng);
        }

        /// <summary>
        /// The units title starts hidden, horizontal, without shadow and aligned left and top. Its
        /// text and type key come from the string tables referenced here.
        /// </summary>
        protected virtual void CreateUnits()
        {
            if (this.m_units != null)
                this.m_units.Dispose();
            this.m_units = new AxisYTitle(this, global::gtaxp.mytnh);
            this.m_units.m_bVisible = false;
            this.m_units.m_dAngle = 0;
            ChartTools.AssignColorUI(ref this.m_units.m_colorUI, DefaultColors.AxisUnits, ref this.m_units.m_color);
            this.m_units.m_shadow.m_style = TextShadowStyle.Off;
            this.m_units.m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
            this.m_units.m_enumVertAlign = YAxisTitleAlignmentVertical.Top;
            this.m_units.m_strTitleText = global::gtbbp.ljpln(35902);
        }

        /// <summary>
        /// After the base creates the nib, it is resized to 3 pixels wide and 8 pixels high.
        /// GetGapForAdjusting uses this width as the nib's share of the axis gap.
        /// </summary>
        protected override void CreateScaleNib()
        {
            base.CreateScaleNib();
            this.m_scaleNib.m_size.m_dHeight = 8;
            this.m_scaleNib.m_size.m_dWidth = 3;
        }

        /// <summary>
        /// The mini scale is created hidden. A previous instance is disposed first.
        /// </summary>
        private void CreateMiniScale()
        {
            if (this.m_miniScale != null)
                this.m_miniScale.Dispose();
            this.m_miniScale = new MiniScale(this);
            this.m_miniScale.m_bVisible = false;
        }

        // -------------------------------------------
        //  Serialization methods.
        // -------------------------------------------

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // These NonSerialized caches come back as default values after deserialization, so
            // they are reset to the same sentinels that field initializers and FreeDrawData use.
            // The label angle sentinel of double.MaxValue makes the first CalculateAxisGap miss
            // its cache and measure again.
            customMajorYWidth = -1f;
            m_bOriginalPlacementRestored = true;
            lastMaxMajorYHeight = -1;
            lastGapGridStrPosition = -1f;
            lastGapGridFont = -1;
            lastGapTextStyle = SharedFontStyle.Normal;
            lastGapAxisValueType = AxisValueType.DateTime;
            lastGapMajorAxisAngle = double.MaxValue;

            // The units colour is rebuilt from its stored value, because it is not restored
            // directly, when a units object was deserialized along with the axis.
            if (m_units != null)
                m_units.m_colorUI = ChartExtensions.ToColor(m_units.m_color);
        }

        // -------------------------------------------
        //  Internal methods.
        // -------------------------------------------

        internal override Boolean ChangeParentChartNode(IChartNodeInt owner)
        {
            // The base re-parents the axis, then _viewXY is refreshed from the new owner (null
            // when it is not a ViewXY), and the title, units and mini scale are re-parented to
            // this axis. The result is true if any of those calls returned true.
            Boolean result = base.ChangeParentChartNode(owner);
            this._viewXY = owner as Views.ViewXY.ViewXY;

            if (this.m_title != null)
                result |= this.m_title.ChangeParentChartNode(this);

            if (this.m_units != null)
                result |= this.m_units.ChangeParentChartNode(this);

            if (this.m_miniScale != null)
                result |= this.m_miniScale.ChangeParentChartNode(this);

            return result;
        }

        internal override void ExecPropertyChanged(Object owner, Object changedNode, UInt32 propertyID, String info)
        {
            // The selected formats are cleared before the base handles the change, so any redraw
            // it triggers finds no format and chooses a new one for the changed settings.
            FreeAutoformatData();
            base.ExecPropertyChanged(owner, changedNode, propertyID, info);
        }

        private void MiniScaleSet(MiniScale value)
        {
            // Disposing only a different instance keeps a reassigned, identical mini scale usable.
            if (this.m_miniScale != null && this.m_miniScale != value)
                this.m_miniScale.Dispose();
            this.m_miniScale = value;

            if (this.m_miniScale != null)
                this.m_miniScale.ChangeParentChartNode(this);
        }

        private void TitleSet(AxisYTitle value)
        {
            // The same rule as MiniScaleSet: the old title is disposed only when a different
            // object replaces it.
            if (this.m_title != null && this.m_title != value)
                this.m_title.Dispose();

            this.m_title = value;
            if (this.m_title != null)
                this.m_title.ChangeParentChartNode(this);
        }

        private void UnitsSet(AxisYTitle value)
        {
            // The units follow the same replace-and-re-parent rule as the title.
            if (this.m_units != null && this.m_units != value)
                this.m_units.Dispose();

            this.m_units = value;
            if (this.m_units != null)
                this.m_units.ChangeParentChartNode(this);
        }

        private void SegmentIndexSet(int value)
        {
            // The index is stored even when no view is attached. In that case
            // _currentViewXYSegment keeps its previous value, while an index outside the segment
            // list sets it to null.
            m_iSegmentIndex = value;
            if (_viewXY != null && _viewXY.m_axisLayout != null && _viewXY.m_axisLayout.m_listYAxisSegments != null)
            {
                if (m_iSegmentIndex >= 0 && m_iSegmentIndex < _viewXY.m_axisLayout.m_listYAxisSegments.Count)
                    _currentViewXYSegment = _viewXY.m_axisLayout.m_listYAxisSegments[m_iSegmentIndex];
                else
                    _currentViewXYSegment = null;
            }
        }


        /// <summary>
        /// Returns true if given alignment is the side this Y-axis is currently placed by m_YAxisAutoPlacement.
        /// </summary>
        internal bool IsAlignmentTheAutomaticPlacementSide(AlignmentHorizontal align)
        {
            // Without a parent ViewXY or an axis layout, no side matches, so the Alignment
            // property reports Center.
            Views.ViewXY.ViewXY view = m_Parent as Views.ViewXY.ViewXY;
            if (view == null || view.m_axisLayout == null)
                return false;

            switch (view.m_axisLayout.m_YAxisAutoPlacement)
            {
                case YAxisAutoPlacement.AllLeft:
                    return align == AlignmentHorizontal.Left;
                case YAxisAutoPlacement.AllRight:
                    return align == AlignmentHorizontal.Right;
                case YAxisAutoPlacement.LeftThenRight:
                case YAxisAutoPlacement.RightThenLeft:
                    {
                        // The loop counts the visible axes listed before this one. In the
                        // Segmented layout it counts only those with the same segment index. The
                        // parity of that count chooses the side.
                        int visibleAxesUnderConsideration = 0;
                        bool thisAxisFound = false;
                        bool aSegmented = view.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented;
                        if (view.m_listYAxes != null)
                        {
                            foreach (AxisY axis in view.m_listYAxes)
                            {
                                if (axis == this)
                                {
                                    thisAxisFound = true;
                                    break;
                                }
                                if (axis == null || !axis.m_bVisible)
                                    continue;

                                if (!aSegmented || axis.m_iSegmentIndex == this.m_iSegmentIndex)
                                    visibleAxesUnderConsideration++;
                            }
                        }

                        // An axis missing from the view's list matches no side, even under the
                        // alternating modes.
                        if (!thisAxisFound)
                            return false;

                        // Example with LeftThenRight and axes A (visible), B (hidden) and C in
                        // that order. A counts 0 axes before it, an even count, so it goes left. C
                        // counts 1 axis, because B is skipped, so it goes right. RightThenLeft
                        // swaps these sides.
                        bool this_is_even_axis = visibleAxesUnderConsideration % 2 == 0;
                        bool pick_left_for_even = view.m_axisLayout.m_YAxisAutoPlacement == YAxisAutoPlacement.LeftThenRight;
                        bool pick_left = pick_left_for_even ? this_is_even_axis : !this_is_even_axis;
                        if (align == (pick_left ? AlignmentHorizontal.Left : AlignmentHorizontal.Right))
                            return true;
                    }
                    // When the alternating case does not match the requested side, control falls
                    // through to the final false.
                    break;
                case YAxisAutoPlacement.Explicit:
                    return align == (m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Left ? AlignmentHorizontal.Left : AlignmentHorizontal.Right);
                // With automatic placement off, the axis is treated as a left-side axis.
                case YAxisAutoPlacement.Off:
                    return align == AlignmentHorizontal.Left;
            }

            return false;
        }

        internal Boolean CalculateAxisLabelsFlag()
        {
            // Labels count as calculated only when major label values exist. When auto-formatted
            // labels are visible, the label width must also have been measured (not the -1
            // sentinel), and the format for the current value kind must be non-empty.
            Boolean calcLabels = this.nauya != null;

            if (m_bAutoFormatLabels && this.m_bLabelsVisible)
            {
                calcLabels &= this.m_fValueLabelMaxSize >= 0;

                calcLabels &= IsLabelTimeFormat() ? !String.IsNullOrEmpty(this.nauzd) : !String.IsNullOrEmpty(this.nauzc);
            }
            return calcLabels;
        }

        /// <summary> This method calculates the string to use when autoformatting labels. </summary>
        internal void CalculateSelectedFormat(float areaHeight)
        {
            // The method does nothing when there is no chart, or when a format is already selected
            // and label values exist. CalculateAxisGap sets strSelectedAutoFormat to null first to
            // force a new choice.
            if (m_Chart == null || !string.IsNullOrEmpty(this.strSelectedAutoFormat) && this.nauya != null)
                return;

            if (this.m_bAutoFormatLabels == true)
            {
                // calculate needed step
                double step = 0;

                //major div count:
                int steps;
                // CalculateStep can itself update strSelectedAutoFormat, navcq or navcr and the
                // cached label height nauxv, so formatString below picks up its choice.
                double majorStep = CalculateStep(areaHeight, out steps, this.m_Chart.lmtgt);

                string formatString = this.strSelectedAutoFormat;

                // Example: with a whole-number format, 1.2 and 1.4 both render as "1". The step is
                // halved and a finer format is chosen, and this repeats at most twice because of
                // the iterations counter. With fewer than two labels, the format comes straight
                // from the step.
                if (this.nauya != null && this.nauya.Length > 1)
                {
                    //Check the formatStrings are optimal for the values,
                    //so that two adjacent labels don't get the same text.
                    String v1 = FormatAxisValue(this.nauya[0], formatString, formatString, true);
                    String v2 = FormatAxisValue(this.nauya[1], formatString, formatString, true);
                    int iterations = 2;
                    while (v1 == v2 && iterations-- > 0)
                    {
                        majorStep /= 2;
                        CalculateAutolabelsFormat(majorStep, ref formatString, ref step, double.NaN);
                        v1 = FormatAxisValue(this.nauya[0], formatString, formatString, true);
                        v2 = FormatAxisValue(this.nauya[1], formatString, formatString, true);
                    }
                }
                else
                {
                    CalculateAutolabelsFormat(majorStep, ref formatString, ref step, double.NaN);
                }
                // navcq takes the chosen format in both cases, but navcr is set only for time
                // formats, and then from nauzd rather than from the chosen format.
                this.strSelectedAutoFormat = formatString;

                this.navcq = formatString;
                if (this.IsLabelTimeFormat())
                    this.navcr = this.nauzd;
            }
            else
            {
                // With auto formatting off, the user formats are used directly, and the selected
                // format follows the time or number format depending on IsLabelTimeFormat.
                this.navcq = m_strLabelsNumberFormat;
                // Both the number and time user formats are copied so that CalculateAxisGap can
                // read them from navcq and navcr whatever the auto-format state.
                this.navcr = m_strLabelsTimeFormat;
                if (this.IsLabelTimeFormat())
                    this.strSelectedAutoFormat = this.nauzd;
                else
                    this.strSelectedAutoFormat = m_strLabelsNumberFormat;
            }
        }

        /// <summary>
        /// Gets the format for major axis labels.
        /// </summary>
        /// <param name="height">The height of the graph in pixels.</param>
        /// <param name="selectedFormat">The axis label format.</param>
        /// <returns>A double array containing the major axis steps/values.</returns>
        internal double[] GetAxisFormatAndLabels(float height, out string selectedFormat, global::ElvaRo.WinForms.Charting.LightningChart.dgjsu measureString)
        {
            //Step:
            Int32 steps = 1;
            // The step count from CalculateStep is discarded here. Only the nominal step is passed
            // on, and CalculateTicksFromMinStep turns it into tick values and a format for the
            // current minimum and maximum.
            double step = CalculateStep(height, out steps, measureString);

            // determine the text format
            return CalculateTicksFromMinStep(step, m_dMinimum, m_dMaximum, out selectedFormat);
        }

        /// <summary>
        /// The cached label extents are returned while the label font (family, height, size,
        /// style), the value type and the label angle match the values last measured, and a label
        /// width has been measured. returnSubGap only decides whether a missing lmtlq stops the
        /// measurement.
        /// </summary>
        internal (int, int) CalculateAxisGap(bool returnSubGap)
        {
            if (lastGapTextRendererHash == nauzl.Family &&
                lastGapGridFont == (int)nauzl.Height &&
                lastGapGridStrPosition == nauzl.Size &&
                lastGapTextStyle == nauzl.Style &&
                lastGapAxisValueType == m_valueType &&
                lastGapMajorAxisAngle == m_dLabelsAngle &&
                m_fValueLabelMaxSize > 0)
            {
                return (lastMaxXWidth, lastMaxMajorYHeight);
            }

            // A missing label width also invalidates the cached label height, so CalculateStep
            // measures again.
            if (m_fValueLabelMaxSize <= 0)
                nauxv = -1;

            // Without a chart, a renderer, or (for a full gap) lmtlq, a fixed 20 by 20 is
            // returned. The cache keys are left untouched, so the next call measures again.
            if (m_Chart == null)
                return (20, 20);

            if (m_Chart.m_rd == null)
                return (20, 20);

            if (!returnSubGap && m_Chart.lmtlq == null)
                return (20, 20);

            float height, topY;
            // Label values and formats are computed for this axis's own band height, which in
            // segmented and stacked layouts is a share of the graph.
            GetGraphSegmentTopAndHeight(out topY, out height);

            //Initialize based on currently selected formats.
            string strNumberFormat = this.navcq;
            string strTimeFormat = this.navcr;
            string strAutoFormat = this.strSelectedAutoFormat;

            // strSelectedAutoFormat is nulled first, because CalculateSelectedFormat returns early
            // when a format is already set and labels exist.
            if (string.IsNullOrEmpty(strAutoFormat) || this.m_fValueLabelMaxSize < 0)
            {
                //Calculate needed text format:
                this.strSelectedAutoFormat = null;
                CalculateSelectedFormat(height);

                strAutoFormat = this.strSelectedAutoFormat;
                if (this.m_bAutoFormatLabels)
                {
                    strNumberFormat = this.navcq;
                    strTimeFormat = this.navcr;
                }
                else
                {
                    strNumberFormat = m_strLabelsNumberFormat;
                    strTimeFormat = m_strLabelsTimeFormat;
                }

                // CalculateMajorLabels refills nauya and updates m_fValueLabelMaxSize through the
                // ref argument, so the cache test above passes on the next call.
                this.nauya = CalculateMajorLabels(ref m_fValueLabelMaxSize, height, this.m_Chart.lmtgt);
                this.natsc = true;
            }

            if (nauya != null && nauya.Length > 0)
            {
                // The extents are reset only when labels exist. With an empty label array, the
                // previous values are returned and stored under the new cache keys.
                lastMaxXWidth = 0;
                lastMaxMajorYHeight = 0;
                for (int i = 0; i < nauya.Length; ++i)
                {
                    double value = nauya[i];

                    String labelText = "";
                    // Number axes use DoFormatLabelValue, and time and date axes use TimeString.
                    // Any other value kind uses FormatAxisValue with the auto or user number
                    // format, depending on m_bAutoFormatLabels.
                    if (m_valueType == AxisValueType.Number)
                    {
                        bool needsFallback;
                        labelText = DoFormatLabelValue(value, strTimeFormat, strNumberFormat, out needsFallback);
                    }
                    else if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                    {
                        labelText = TimeString(value, strTimeFormat);
                    }
                    else
                    {
                        if (m_bAutoFormatLabels)
                            labelText = this.FormatAxisValue(value, strTimeFormat, strAutoFormat, true);
                        else
                            labelText = this.FormatAxisValue(value, strTimeFormat, strNumberFormat, true);
                    }

                    if (!string.IsNullOrEmpty(labelText))
                    {
                        //Exception is the 'minus' sign
                        labelText = labelText.Replace(global::gtbbp.ljpln(35876), global::gtbbp.ljpln(35947));

                        // The text is measured with the label font nauzl after the substitution.
                        // The width and height are therefore those of the text that is drawn, not
                        // of the raw formatted value.
                        RectangleRD textBounds = m_Chart.lmtgt.Invoke(labelText, nauzl);

                        // The rotated text box is projected on the vertical and horizontal axes,
                        // and each extent is rounded up. For example, a projected height of 12.2
                        // px counts as 13, and the widest and tallest labels are kept.
                        float t = global::Tools3D.MaxProjectedExtent(textBounds, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
                        lastMaxMajorYHeight = (int)Math.Max(lastMaxMajorYHeight, Math.Ceiling(t));
                        t = global::Tools3D.MaxProjectedExtent(textBounds, m_dLabelsAngle, new SharpDX.Vector2(1f, 0f));
                        lastMaxXWidth = (int)Math.Max(lastMaxXWidth, Math.Ceiling(t));
                    }
                }
            }

            // The cache keys are stored after measuring, so a later call with the same font, value
            // type and angle reuses these extents.
            lastGapTextRendererHash = nauzl.Family;
            lastGapTextStyle = nauzl.Style;
            lastGapGridStrPosition = nauzl.Size;
            lastGapGridFont = (int)nauzl.Height;
            lastGapAxisValueType = m_valueType;
            lastGapMajorAxisAngle = m_dLabelsAngle;
            return (lastMaxXWidth, lastMaxMajorYHeight);
        }

        /// <summary> This method calculates and returns the step for major ticks and gridlines. </summary>
        internal double CalculateStep(float height, out Int32 steps, global::ElvaRo.WinForms.Charting.LightningChart.dgjsu measureString)
        {
            // The starting format is the current time or number format (nauzd or nauzc), chosen by
            // IsLabelTimeFormat.
            string formatString = IsLabelTimeFormat() ? this.nauzd : this.nauzc;
            int stepCount;
            double step;

            // nauxv is the cached label height in pixels. A value of 0 or below means it must be
            // measured from the formatted minimum and maximum.
            if (nauxv <= 0)
            {
                RectangleRD maxBounds, minBounds;
                float labelHeight;
                if (this.m_bAutoFormatLabels)
                {
                    int divCount = m_iGridDivCount;
                    if (m_bAutoDivSpacing)
                    {
                        if (!string.IsNullOrEmpty(strSelectedAutoFormat))
                            formatString = strSelectedAutoFormat;
                        // With automatic spacing, the division count is how many label heights fit
                        // in the band, minus one, and at least 1. For example, a 300 px band and
                        // 15 px labels give 20, then 19.
                        divCount = (int)(height / measureString.Invoke(m_dMaximum.ToString(formatString, CultureInfo.InvariantCulture), nauzl).Height);
                        if (--divCount < 1)
                            divCount = 1;
                    }
                    string newFormat = "";
                    double newStep = 0;
                    // A format is picked for one division of the range, and it is stored as navcr
                    // or navcq according to the value kind.
                    CalculateAutolabelsFormat((m_dMaximum - m_dMinimum) / divCount, ref newFormat, ref newStep, double.NaN);
                    formatString = newFormat;
                    if (IsLabelTimeFormat())
                        this.navcr = newFormat;
                    else
                        this.navcq = newFormat;
                    strSelectedAutoFormat = formatString;
                }
                // The minimum and maximum are formatted with the invariant culture and measured.
                // The taller of the two, projected through the label angle, sets the label height.
                // For example, 14.3 px becomes nauxv 15.
                maxBounds = measureString.Invoke(m_dMaximum.ToString(formatString, CultureInfo.InvariantCulture), nauzl);
                minBounds = measureString.Invoke(m_dMinimum.ToString(formatString, CultureInfo.InvariantCulture), nauzl);
                if (minBounds.Height < maxBounds.Height)
                    labelHeight = global::Tools3D.MaxProjectedExtent(maxBounds, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
                else
                    labelHeight = global::Tools3D.MaxProjectedExtent(minBounds, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
                nauxv = (int)Math.Ceiling(labelHeight);
            }

            //Number of division lines on the axis.
            if (this.m_bAutoDivSpacing == true)
                stepCount = (int)(height / (nauxv * (100d + m_dAutoDivSpacePercent) / 100d)) - 1;
            else
                stepCount = (int)((double)height / m_iGridDivCount) - 1;

            // A second pass chooses the format for the step count just found, measures the labels
            // again with that format, counts the steps again, and chooses the format once more.
            // The count never falls below the number of labels already in nauya.
            if (stepCount > 0 && this.m_bAutoFormatLabels)
            {
                double newStep = 0;
                CalculateAutolabelsFormat((m_dMaximum - m_dMinimum) / stepCount, ref formatString, ref newStep, double.NaN);
                strSelectedAutoFormat = formatString;

                RectangleRD maxBounds = measureString.Invoke(m_dMaximum.ToString(formatString, CultureInfo.InvariantCulture), nauzl);
                RectangleRD minBounds = measureString.Invoke(m_dMinimum.ToString(formatString, CultureInfo.InvariantCulture), nauzl);
                float labelHeight;
                if (minBounds.Height < maxBounds.Height)
                    labelHeight = global::Tools3D.MaxProjectedExtent(maxBounds, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
                else
                    labelHeight = global::Tools3D.MaxProjectedExtent(minBounds, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
                nauxv = (int)Math.Ceiling(labelHeight);

                int newStepCount;
                if (this.m_bAutoDivSpacing)
                    newStepCount = (int)(height / (nauxv * (100d + m_dAutoDivSpacePercent) / 100d)) - 1;
                else
                    newStepCount = (int)((double)height / nauxv) - 1;

                if (nauya != null)
                    stepCount = Math.Max(newStepCount, nauya.Length);
                else
                    stepCount = newStepCount;

                CalculateAutolabelsFormat((m_dMaximum - m_dMinimum) / stepCount, ref formatString, ref newStep, double.NaN);
                strSelectedAutoFormat = formatString;
            }

            //Determine the nominal step for the axis based on amount of steps needed.
            if (stepCount <= 1)
                step = (m_dMaximum - m_dMinimum);
            else
                step = (m_dMaximum - m_dMinimum) / stepCount;

            // Taking the absolute value keeps the step positive for an inverted range, and m_cdDIT
            // is the smallest step allowed.
            step = Math.Max(Math.Abs(step), m_cdDIT);
            steps = stepCount;
            // When the maximum falls on a step boundary (within m_cdDIT), one more step is counted
            // for the end value. For example, a maximum of 100 with a step of 5 leaves remainder
            // 0, so steps goes up by one.
            if (m_dMaximum % step <= m_cdDIT)
                steps++;

            return step;
        }

        /// <summary>
        /// Converts pixel coordinate to value in unit of the axis.
        /// </summary>
        public Boolean CoordToValue(Single coordY, out Double value, Boolean useDIP = true)
        {
            // With useDIP the coordinate is first converted from device-independent units to
            // pixels, because the internal overload works in pixels.
            return CoordToValue(useDIP ? coordY.DipToPx(false) : coordY, out value);
        }

        /// <summary>
        /// Converts pixel coordinate to value in unit of the axis.
        /// </summary>
        internal bool CoordToValue(Single coordY, out Double value)
        {
            // Without a view or a chart, the value is 0 and the result is false.
            if (_viewXY != null && m_Chart != null)
            {
                float graphSegmentTop;
                float graphSegmentHeight;
                GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

                value = GetCoordinatesToValueConversionResult_(coordY, graphSegmentTop, graphSegmentHeight);

                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }


        /// <summary>
        /// Converts pixel coordinates to values.
        /// </summary>
        public Boolean CoordsToValues(Single[] coordsY, out Double[] values, Boolean useDIP = true)
        {
            // The DIP scaling is applied inside GetCoordinatesToValueConversionResults_ and needs
            // m_Chart when useDIP is true. The method returns true even when the band could not be
            // found and is zero.
            GetGraphSegmentTopAndHeight(out float graphSegmentTop, out float graphSegmentHeight);
            values = GetCoordinatesToValueConversionResults_(coordsY, graphSegmentTop, graphSegmentHeight, useDIP);
            return true;
        }

        /// <summary>
        /// Converts pixel coordinate to value in unit of the axis.
        /// </summary>
        internal Double GetCoordinatesToValueConversionResult(float coordY, float graphSegmentTop, Single graphSegmentHeight)
        {
            // This passes straight through to the underscore method, which holds the conversion
            // math.
            return GetCoordinatesToValueConversionResult_(coordY, graphSegmentTop, graphSegmentHeight);
        }


        /// <summary>
        /// Converts value (unit) to coordinate (pixel).
        /// </summary>
        internal float GetValueToCoordinatesConversionResult(double valueY, Single graphSegmentTop, Single graphSegmentHeight)
        {
            // Linear example: band top 10, height 201, range 0 to 100 gives ratio 200/100 = 2. The
            // value 25 maps to 10 + 201 − 1 − 50 = 160, and to 10 + 50 = 60 when reversed. A zero
            // range leaves the ratio at 0, so every value maps to the band's bottom, or its top
            // when reversed.
            double ratio = 0;

            if (m_scaleType == ScaleType.Linear)
            {
                //linear scale
                if ((m_dMaximum - m_dMinimum) != 0)
                    ratio = (graphSegmentHeight - 1f) / (m_dMaximum - m_dMinimum);

                if (m_bReversed)
                    return graphSegmentTop - (float)((valueY - m_dMinimum) * -ratio);

                return graphSegmentTop + graphSegmentHeight - 1f - (float)((valueY - m_dMinimum) * ratio);
            }

            //logarithmic scale, calculated in linear space
            if (m_bReversed)
                return graphSegmentTop + (float)((nnmeo(valueY) - m_dLogMinimum) * (graphSegmentHeight - 1f) / (m_dLogMaximum - m_dLogMinimum));

            return graphSegmentTop + graphSegmentHeight - 1f - (float)((nnmeo(valueY) - m_dLogMinimum) * (graphSegmentHeight - 1f) / (m_dLogMaximum - m_dLogMinimum));
        }

        /// <summary> This method calculates coordinate positions needed. </summary>
        internal float[] CreateCoordinates(double[] axisValues, Single graphSegmentTop, Single graphSegmentHeight, bool useDIP = false)
        {
            // A null input gives null. With useDIP each pixel coordinate is divided by
            // DpiHelper.DpiXFactor. The formulas match GetValueToCoordinatesConversionResult, with
            // the scale branch chosen once outside the loops.
            if (axisValues == null)
                return null;

            //Resulting coordinates
            int axisValuesCount = axisValues.Length;
            float[] coords = new float[axisValuesCount];

            double ratio = 0;
            float dpifactor = useDIP ? DpiHelper.DpiXFactor : 1f;

            if (m_scaleType == ScaleType.Linear)
            {
                if ((m_dMaximum - m_dMinimum) != 0)
                    ratio = (graphSegmentHeight - 1f) / (m_dMaximum - m_dMinimum);

                if (m_bReversed)
                {
                    for (int i = 0; i < axisValuesCount; ++i)
                        coords[i] = (graphSegmentTop - (float)((axisValues[i] - m_dMinimum) * -ratio)) / dpifactor;
                }
                else
                {
                    for (int i = 0; i < axisValuesCount; ++i)
                        coords[i] = (graphSegmentTop + graphSegmentHeight - 1f - (float)((axisValues[i] - m_dMinimum) * ratio)) / dpifactor;
                }
            }
            else if (m_bReversed)
            {
                for (int i = 0; i < axisValuesCount; ++i)
                    coords[i] = (graphSegmentTop + (float)((nnmeo(axisValues[i]) - m_dLogMinimum) * (graphSegmentHeight - 1f) / (m_dLogMaximum - m_dLogMinimum))) / dpifactor;
            }
            else
            {
                for (int i = 0; i < axisValuesCount; ++i)
                    coords[i] = (graphSegmentTop + graphSegmentHeight - 1f - (float)((nnmeo(axisValues[i]) - m_dLogMinimum) * (graphSegmentHeight - 1f) / (m_dLogMaximum - m_dLogMinimum))) / dpifactor;
            }

            return coords;
        }

        /// <summary>
        /// Gets the (floor) axis graph segment's m_top Y-coordinate and m_height in pixels.
        /// </summary>
        /// <param name="segmentTop"></param>
        /// <param name="segmentHeight"></param>
        public bool GetGraphSegmentTopAndHeight(out Single segmentTop, out Single segmentHeight)
        {
            // Both outputs are zero whenever the method returns false, so callers get a
            // zero-height band rather than stale values.
            segmentTop = 0;
            segmentHeight = 0;
            var axisLayout = _viewXY != null ? _viewXY.m_axisLayout : null;
            if (_viewXY == null || axisLayout == null)
                return false;

            int segmentCount = axisLayout.m_listYAxisSegments.Count;

            // While the cache flag is set, segmented layouts still read the segment's current top
            // and height from the layout each time. Other layouts return the cached pair.
            if (m_bCachedGraphSegmentTopHeight && GraphSegmentHeightCached != 0)
            {
                if (axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    if (axisLayout != null)
                    {
                        int targetAxis = m_iSegmentIndex;
                        // An out-of-range segment index falls back to the last segment.
                        if (targetAxis < 0 || segmentCount <= targetAxis)
                            targetAxis = segmentCount - 1;
                        segmentTop = axisLayout.m_listYAxisSegments[targetAxis].natmz;
                        segmentHeight = axisLayout.m_listYAxisSegments[targetAxis].natsb;
                        return true;
                    }
                }
                else
                {
                    segmentTop = GraphSegmentTopCached;
                    segmentHeight = GraphSegmentHeightCached;
                    return true;
                }
            }

            // The cache flag is set only when the axis's own index was valid. A fallback to the
            // last segment is therefore recomputed on every call and follows segments as they are
            // added.
            if (axisLayout.m_YAxesLayout == YAxesLayout.Segmented && 0 < segmentCount)
            {
                int targetAxis = m_iSegmentIndex;
                if (targetAxis < 0 || segmentCount <= targetAxis)
                    targetAxis = segmentCount - 1;

                segmentTop = GraphSegmentTopCached = axisLayout.m_listYAxisSegments[targetAxis].natmz;
                segmentHeight = GraphSegmentHeightCached = axisLayout.m_listYAxisSegments[targetAxis].natsb;
                m_bCachedGraphSegmentTopHeight = targetAxis == m_iSegmentIndex;

                return true;
            }

            // Non-segmented layouts need the view's stack information; without it the band is
            // unknown.
            var stackInfo = _viewXY.natqy;
            if (stackInfo == null)
                return false;

            // In the Stacked layout the axis's position in the view's list selects its stack slot,
            // and an axis not in the list gets −1 and returns false. Other layouts use slot 0.
            int axisIndex = 0;
            if (axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
                axisIndex = _viewXY.m_listYAxes != null ? _viewXY.m_listYAxes.IndexOf(this) : -1;

            if (axisIndex >= 0)
            {
                segmentTop = stackInfo.FirstSegmentTop;
                segmentHeight = stackInfo.GraphHeight;
                // With more than one stack segment, the slot's top and bottom give the band.
                // Otherwise, or when the slot number is too high, the whole graph area is used.
                if (stackInfo.SegmentCount > 1 && axisIndex < stackInfo.SegmentCount)
                {
                    segmentTop = stackInfo.SegmentTops[axisIndex];
                    segmentHeight = stackInfo.SegmentBottoms[axisIndex] - segmentTop;
                }

                GraphSegmentTopCached = segmentTop;
                GraphSegmentHeightCached = segmentHeight;
                m_bCachedGraphSegmentTopHeight = true;
                return true;
            }
            return false;
        }

        ///<summary>
        /// Fits the axis to the currently visible data with margin specified in percents.<para></para>
        /// Examines the Stat information of all visible SeriesXY objects, and avoids arbitrary infinite / Double.MaxValue / Double.MinValue values (in a general manner).
        /// </summary>
        public void Fit(Double marginPercents, out Boolean scaleChanged, bool thorough, bool ignoreLogZeros)
        {
            // scaleChanged is cleared first because FittingXaxis sets it only when the range
            // moved. The chart calls are made only when ChartExtensions.IsValid accepts the chart.
            scaleChanged = false;

            if (ChartExtensions.IsValid(m_Chart, false))
                m_Chart.ibigs();

            FittingXaxis(false, marginPercents, 0, out scaleChanged,
                thorough, ignoreLogZeros, false, 0, 0);

            if (ChartExtensions.IsValid(m_Chart, false))
                m_Chart.ibigt(true);
        }

        ///<summary>
        /// Fits the axis to the currently visible data with margin specified in percents.<para></para>
        /// Examines the Stat information of all visible SeriesXY objects, and avoids arbitrary infinite / Double.MaxValue / Double.MinValue values (in a general manner).
        /// </summary>
        public void Fit(Double marginPercents, out Boolean scaleChanged, bool thorough, bool ignoreLogZeros, Double limitMinimum, Double limitMaximum)
        {
            scaleChanged = false;

            if (ChartExtensions.IsValid(m_Chart, false))
                m_Chart.ibigs();

            FittingXaxis(false, marginPercents, 0, out scaleChanged,
                thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

            if (ChartExtensions.IsValid(m_Chart, false))
                m_Chart.ibigt(true);
        }

        ///<summary>
        /// Fits the axis to the currently visible data with margin specified in pixels.<para></para>
        /// Examines the Stat information of all visible SeriesXY objects, and avoids arbitrary infinite / Double.MaxValue / Double.MinValue values (in a general manner).
        /// </summary>
        public void Fit(Int32 marginPixels, out Boolean scaleChanged, bool thorough, bool ignoreLogZeros)
        {
            // The pixel-margin overloads return before fitting when there is no chart, since the
            // margin is applied through the view's zoom.
            scaleChanged = false;

            if (m_Chart == null)
                return;

            m_Chart.ibigs();

            FittingXaxis(true, 0, marginPixels, out scaleChanged,
                thorough, ignoreLogZeros, false, 0, 0);

            m_Chart.ibigt(true);
        }

        ///<summary>
        /// Fits the axis to the currently visible data with margin specified in pixels.<para></para>
        /// Examines the Stat information of all visible SeriesXY objects, and avoids arbitrary infinite / Double.MaxValue / Double.MinValue values (in a general manner).
        /// </summary>
        public void Fit(Int32 marginPixels, out Boolean scaleChanged, bool thorough, bool ignoreLogZeros, Double limitMinimum, Double limitMaximum)
        {
            scaleChanged = false;

            if (this.m_Chart == null)
                return;

            m_Chart.ibigs();

            FittingXaxis(true, 0, marginPixels, out scaleChanged,
                thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

            m_Chart.ibigt(true);
        }

        /// <summary> Returns min and max values of series bound to this axis </summary>
        public Boolean GetSeriesMinMax(out Double minimum, out Double maximum)
        {
            // fittingOnly is false here, so hidden series and series excluded from auto-fit also
            // count toward the reported range.
            return GetSeriesMinMaxInternal(out minimum, out maximum, true, false, false, 0, 0, false);
        }

        ///<summary>
        /// Returns min & max of the series bound to this axis.
        /// Option to bypass values of 0 on logarithmic scale.
        /// Returns false if no bound series.
        /// Returns false if all series empty or not visible.
        /// </summary>
        internal Boolean GetSeriesMinMaxInternal(out Double minimum, out Double maximum, Boolean thorough,
            bool ignoreLogZeros, bool limitEnabled, Double yLimitMin, Double yLimitMax, Boolean fittingOnly)
        {
            minimum = 0;
            maximum = 0;
            Boolean ignoreZeros = false;

            // Skipping zeros on a log axis needs the data itself, so thorough is forced on and
            // cached statistics are not used. The non-short-circuit & evaluates both operands.
            if (m_scaleType == ScaleType.Logarithmic & ignoreLogZeros)
            {
                ignoreZeros = true;
                thorough = true;
            }

            if (_viewXY == null)
                return false;

            IList<SeriesBaseXY> listBoundSeries = this._viewXY.GetSeriesOfAxisY(this);
            int seriesCount = listBoundSeries.Count;

            // Each worker writes only its own element, so the parallel scan needs no locking.
            // Elements left unset keep found == false and are ignored when merging.
            GetSeriesMinMaxInternalHelper2[] arrStat = new GetSeriesMinMaxInternalHelper2[seriesCount];

            bool barsResult = false;
            // Parallel.For returns only after every series has been processed, so arrStat is
            // complete before the bar code and the merge below read it.
            Parallel.For(0, seriesCount, global::ElvaRo.SM.DefaultParallelOptions, ParallelMethod);

            #region Bars information:
            // The sentinels make any real bar value replace them. If they survive, the final
            // sentinel check returns false.
            double barsMax = Double.MinValue;
            double barsMin = Double.MaxValue;

            if (this._viewXY.m_listBarSeries != null && this._viewXY.m_listBarSeries.Count > 0)
            {
                //Get bar series min & max based on their placement on the axis.
                if (this._viewXY.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                {
                    //Vertical can only be seen by Y-axis:
                    if (this.GetBarsMinMaxOfThisYAxis(out barsMin, out barsMax, ignoreZeros) == true)
                        barsResult = true;
                }
                else
                {
                    // For horizontal bars the range comes from bar locations across all visible
                    // bar series of the view, then widened by the pixel extents of bar groups.
                    // barsResult is set before any bar is seen.
                    barsResult = true;

                    //Because X-min & X-Max appear from all bars of all x-axes, we need to find the minimum & maximum of them all:
                    if (this.m_Chart.m_viewXY.m_listBarSeries != null)
                    {
                        foreach (BarSeries barSeries in this.m_Chart.m_viewXY.m_listBarSeries)
                        {
                            if (barSeries.m_bVisible == true)
                            {
                                foreach (BarSeriesValue value in barSeries.m_aValues)
                                {
                                    if (value.Location < barsMin)
                                        barsMin = value.Location;

                                    if (barsMax < value.Location)
                                        barsMax = value.Location;
                                }
                            }
                        }
                    }

                    int minPixels = 0;
                    int maxPixels = 0;

                    BarViewOptions temp2 = this.m_Chart.m_viewXY.m_barViewOptions;

                    if (this.m_Chart.m_viewXY.m_listXAxes != null)
                    {
                        foreach (AxisX axis in this.m_Chart.m_viewXY.m_listXAxes)
                        {
                            bool visibleBarsFound = false;
                            foreach (SeriesBaseXY series in this.m_Chart.m_viewXY.GetSeriesOfAxisX(axis))
                            {
                                if (series is BarSeries && series.m_bVisible == true)
                                {
                                    visibleBarsFound = true;
                                    break;
                                }
                            }
                            if (visibleBarsFound == true)
                            {
                                if (axis.navbj != null)
                                {
                                    int axisMin = 0;
                                    if (temp2.m_enumStacking == BarsStacking.None)
                                    {
                                        //Bars side by side, include the spacing between them
                                        axisMin = axis.navbj.LastIndex + (axis.navbj.Values.Count - 1) * temp2.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        axisMin = axis.navbj.LastIndex;
                                    }

                                    if (axisMin > minPixels)
                                        minPixels = axisMin;
                                }

                                if (axis.navbk != null)
                                {
                                    int axisMax = 0;
                                    if (temp2.m_enumStacking == BarsStacking.None)
                                    {
                                        axisMax = axis.navbk.LastIndex + (axis.navbk.Values.Count - 1) * temp2.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        axisMax = axis.navbk.LastIndex;
                                    }

                                    if (axisMax > maxPixels)
                                        maxPixels = axisMax;
                                }

                                //convert the pixel spread to values with a temporary axis
                                AxisY otherYaxis = new AxisY(null);
                                otherYaxis.ChangeParentChartNode(_viewXY);
                                otherYaxis.m_dMinimum = barsMin;
                                otherYaxis.m_dMaximum = barsMax;
                                barsMin -= m_Chart.m_viewXY.ValueCoordTransformationByLength(otherYaxis, 0, minPixels, -1, -1d);
                                barsMax += m_Chart.m_viewXY.ValueCoordTransformationByLength(otherYaxis, 0, maxPixels, -1, -1d);

                                otherYaxis.Dispose();
                            }
                        }
                    }
                }
            }
            #endregion

            Double seriesMin = Double.MaxValue;
            Double seriesMax = Double.MinValue;

            bool anySeriesMinMax = false;

            // The merge uses only series whose worker set found, taking the widest minimum and
            // maximum among them.
            for (Int32 i = 0; i < seriesCount; ++i)
            {
                if (arrStat[i].found)
                {
                    if (arrStat[i].maximum > seriesMax)
                        seriesMax = arrStat[i].maximum;

                    if (arrStat[i].minimum < seriesMin)
                        seriesMin = arrStat[i].minimum;

                    anySeriesMinMax = true;
                }
            }

            if (barsResult)
            {
                if (barsMax > seriesMax)
                    seriesMax = barsMax;

                if (barsMin < seriesMin)
                    seriesMin = barsMin;
            }

            if (barsResult | anySeriesMinMax)
            {
                // A flat range is opened up so that the axis keeps a usable span. On a linear
                // scale 5 to 5 becomes 4 to 6. On a log scale with base 10 it becomes 0.5 to 50,
                // and values below m_cdDIT use m_cdDIT divided and multiplied by the base.
                if (seriesMin == seriesMax)
                {
                    if (this.m_scaleType == ScaleType.Linear)
                    {
                        //Make the range separated
                        seriesMin -= 1;
                        seriesMax += 1;
                    }
                    else
                    {
                        //If plot is all ~one value, make the range proportional
                        if (seriesMin < m_cdDIT)
                        {
                            seriesMin = (m_cdDIT / m_dLogBase);
                            seriesMax = (m_cdDIT * m_dLogBase);
                        }
                        else
                        {
                            seriesMin /= m_dLogBase;
                            seriesMax *= m_dLogBase;
                        }
                    }
                }

                // Both sentinels still in place means nothing contributed, which can happen when
                // only the horizontal-bar path set barsResult.
                if (seriesMax == Double.MinValue && seriesMin == Double.MaxValue)
                    return false;

                minimum = seriesMin;
                maximum = seriesMax;
                return true;
            }
            else
            {
                return false; // Information was empty.
            }

            ///<summary> This method is called when computing min & max of all series bound to this axis. </summary> 
            void ParallelMethod(Int32 index)
            {
                // When fitting, hidden series and series excluded from auto-fit are skipped,
                // leaving their slot unset.
                SeriesBaseXY series = listBoundSeries[index];
                if (fittingOnly && !series.m_bVisible)
                    return;

                if (fittingOnly && !series.m_bIncludeInAutoFit)
                    return;

                // A series without natkp or natkq is skipped. natkp is the object whose X range
                // and scroll mode are read below.
                if (series.natkp == null || series.natkq == null)
                    return;

                if (series is HighLowSeriesBase)
                {
                    HighLowSeriesBase hlSeries = series as HighLowSeriesBase;
                    // The data is scanned again when the scan is thorough or the drawn statistics
                    // are stale. Otherwise the visible minimum and maximum recorded while drawing
                    // are used.
                    if (thorough == true || hlSeries.m_stat.StatDataValid == false)
                    {
                        Double yMin;
                        Double yMax;
                        Double xMax = hlSeries.natkp.m_dMaximum;
                        //Include sweeping channel width in the calculated range
                        if (hlSeries.natkp.m_enumScrollMode == XAxisScrollMode.Sweeping)
                            xMax += hlSeries.natkp.m_dMaximum - hlSeries.natkp.m_dMinimum;
                        if (hlSeries.GetMinMaxFromXRange(out yMin, out yMax, hlSeries.natkp.m_dMinimum, xMax, ignoreZeros) == true)
                        {
                            arrStat[index].maximum = yMax;
                            arrStat[index].minimum = yMin;
                            arrStat[index].found = true;
                        }
                        // For area series the minimum becomes the base value, so an area drawn
                        // above a base of 0 fits down to 0. This value only counts when found was
                        // set above.
                        if (hlSeries is AreaSeries)
                            arrStat[index].minimum = (hlSeries as AreaSeries).m_dBaseValue;
                    }
                    else if (hlSeries.m_stat.StatDataValid == true)
                    {
                        //Use drawn statistics
                        arrStat[index].maximum = hlSeries.m_stat.VisibleYMax;
                        arrStat[index].minimum = hlSeries.m_stat.VisibleYMin;
                        arrStat[index].found = true;
                    }
                }
                else if (series is PointLineSeriesBase)
                {
                    PointLineSeriesBase plSeries = series as PointLineSeriesBase;
                    if (thorough == true || plSeries.m_stat.StatDataValid == false)
                    {
                        Double yMin;
                        Double yMax;
                        Double xMax = plSeries.natkp.m_dMaximum;
                        //Include sweeping channel width in the calculated range
                        if (plSeries.natkp.m_enumScrollMode == XAxisScrollMode.Sweeping)
                            xMax += plSeries.natkp.m_dMaximum - plSeries.natkp.m_dMinimum;
                        // With data breaking enabled, points equal to the break value are left out
                        // of the range.
                        if (plSeries.m_dataBreaking.m_bEnabled)
                        {
                            if (plSeries.GetMinMaxFromXRangeIgnoreValue(out yMin, out yMax, plSeries.natkp.m_dMinimum, xMax, plSeries.m_dataBreaking.m_dValue))
                            {
                                arrStat[index].maximum = yMax;
                                arrStat[index].minimum = yMin;
                                arrStat[index].found = true;
                            }
                        }
                        else
                        {
                            if (plSeries.GetMinMaxFromXRange(out yMin, out yMax, plSeries.natkp.m_dMinimum, xMax, ignoreZeros))
                            {
                                arrStat[index].maximum = yMax;
                                arrStat[index].minimum = yMin;
                                arrStat[index].found = true;
                            }
                        }
                    }
                    else if (plSeries.m_stat.StatDataValid == true)
                    {
                        //Use drawn statistics
                        arrStat[index].maximum = plSeries.m_stat.VisibleYMax;
                        arrStat[index].minimum = plSeries.m_stat.VisibleYMin;
                        arrStat[index].found = true;
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    BlockSeriesBase blockSeries = series as BlockSeriesBase;

                    //from m_min & m_max
                    Double xMin = blockSeries.natkp.m_dMinimum;
                    Double xMax = blockSeries.natkp.m_dMaximum;

                    // An empty, inverted, NaN or infinite X range gives no range for the block
                    // series, and its statistics are marked invalid so they are recomputed later.
                    bool isValidXRange = !(double.IsNaN(xMin) || double.IsNaN(xMax) || double.IsInfinity(xMin) || double.IsInfinity(xMax)) && xMax > xMin;
                    if (!isValidXRange)
                    {
                        blockSeries.nauck.StatDataValid = false; //always calculate valid m-m again after axis value range changes
                        return;
                    }

                    if (thorough || !blockSeries.nauck.StatDataValid)
                    {
                        //Include sweeping channel width in the calculated range
                        if (blockSeries.natkp.m_enumScrollMode == XAxisScrollMode.Sweeping)
                            xMax += blockSeries.natkp.m_dMaximum - blockSeries.natkp.m_dMinimum;

                        Double yMin;
                        Double yMax;
                        if (blockSeries.GetMinMaxFromXRange(out yMin, out yMax, xMin, xMax, ignoreZeros))
                        {
                            // The series offset shifts both ends, and the ends are swapped if
                            // inverted. A flat result is widened by 1e-6 × max(1, |y|). For
                            // example, 500 becomes 499.9995 to 500.0005, and 0 becomes ±1e-6.
                            yMin += blockSeries.m_dOffset;
                            yMax += blockSeries.m_dOffset;

                            if (yMax < yMin)
                            {
                                Double temp = yMin;
                                yMin = yMax;
                                yMax = temp;
                            }
                            if (yMax == yMin)
                            {
                                // Give a small delta to avoid an empty range
                                Double delta = Math.Max(1, Math.Abs(yMin)) * 1e-6;
                                yMin -= delta;
                                yMax += delta;
                            }

                            arrStat[index].maximum = yMax;
                            arrStat[index].minimum = yMin;
                            arrStat[index].found = true;
                            // The result is written back into the series' own statistics. Each
                            // series is handled by one worker, so these writes do not overlap.
                            blockSeries.nauck.VisibleYMax = yMax;
                            blockSeries.nauck.VisibleYMin = yMin;
                            blockSeries.nauck.VisibleXMin = xMin;
                            blockSeries.nauck.VisibleXMax = xMax;
                            blockSeries.nauck.StatDataValid = true;
                            return;
                        }
                        else
                        {
                            blockSeries.nauck.StatDataValid = false;
                            return;
                        }
                    }
                }
                else if (series is IntensityGridSeries)
                {
                    IntensityGridSeries grid = (IntensityGridSeries)series;
                    // Intensity grids report their Y limits directly. With ignoreZeros, a limit
                    // equal to 0 is not copied, but the slot is still marked found.
                    if (ignoreZeros == false || grid.m_dYMax != 0)
                        arrStat[index].maximum = grid.m_dYMax;
                    if (ignoreZeros == false || grid.m_dYMin != 0)
                        arrStat[index].minimum = grid.m_dYMin;

                    arrStat[index].found = true;
                }
                else if (series is IntensityMeshSeries)
                {
                    var mesh = (IntensityMeshSeries)series;
                    Double xMin, xMax, yMin, yMax, valuesMin, valuesMax;
                    // Only the mesh's X and Y limits are used here. The value range it also
                    // returns does not affect the axis.
                    if (mesh.GetMinimumsAndMaximums(out xMin, out xMax, out yMin, out yMax, out valuesMin, out valuesMax) == true)
                    {
                        //Ignore values min & max and focus on data scaling limits
                        if (ignoreZeros == false || yMin != 0)
                            arrStat[index].minimum = yMin;
                        if (ignoreZeros == false || yMax != 0)
                            arrStat[index].maximum = yMax;

                        arrStat[index].found = true;
                    }
                }
                else if (series is StockSeries)
                {
                    var stock = (StockSeries)series;
                    if (thorough == true || stock.m_stat.StatDataValid == false)
                    {
                        Double yMin;
                        Double yMax;
                        Double xMax = stock.natkp.m_dMaximum;
                        // Stock series use the X axis range without the sweeping extension applied
                        // to the other series.
                        if (stock.GetMinMaxFromXRange(out yMin, out yMax, stock.natkp.m_dMinimum, xMax, ignoreZeros) == true)
                        {
                            arrStat[index].maximum = yMax;
                            arrStat[index].minimum = yMin;
                            arrStat[index].found = true;
                        }
                    }
                    else if (stock.m_stat.StatDataValid == true)
                    {
                        //Use drawn statistics
                        arrStat[index].maximum = stock.m_stat.VisibleYMax;
                        arrStat[index].minimum = stock.m_stat.VisibleYMin;
                        arrStat[index].found = true;
                    }
                }
                else if (series is PolygonSeries)
                {
                    PolygonSeries ps = series as PolygonSeries;

                    if (thorough == true || ps.nauck.StatDataValid == false)
                    {
                        Double yMin;
                        Double yMax;
                        // oswrr is given the X axis range and, when it reports success, supplies
                        // the polygon series' Y extent.
                        if (ps.oswrr(out yMin, out yMax, series.natkp.m_dMinimum, series.natkp.m_dMaximum, ignoreZeros) == true)
                        {
                            arrStat[index].maximum = yMax;
                            arrStat[index].minimum = yMin;
                            arrStat[index].found = true;
                        }
                    }
                    else if (ps.nauck.StatDataValid == true)
                    {
                        //Use drawn statistics
                        arrStat[index].maximum = ps.nauck.VisibleYMax;
                        arrStat[index].minimum = ps.nauck.VisibleYMin;
                        arrStat[index].found = true;
                    }

                }
                else if (series is LineCollection)
                {
                    LineCollection lineCollection = series as LineCollection;

                    if (thorough == true || lineCollection.m_stat.StatDataValid == false)
                    {
                        Double yMin;
                        Double yMax;
                        if (lineCollection.GetMinMaxFromXRange(out yMin, out yMax, series.natkp.m_dMinimum, series.natkp.m_dMaximum, ignoreZeros) == true)
                        {
                            arrStat[index].maximum = yMax;
                            arrStat[index].minimum = yMin;
                            arrStat[index].found = true;
                        }
                    }
                    else if (lineCollection.m_stat.StatDataValid == true)
                    {
                        //Use drawn statistics
                        arrStat[index].maximum = lineCollection.m_stat.VisibleYMax;
                        arrStat[index].minimum = lineCollection.m_stat.VisibleYMin;
                        arrStat[index].found = true;
                    }
                }
                else if (series is ConstantLine)
                {
                    // A constant line adds a single value to the range. When zeros are skipped, a
                    // line at 0 adds nothing.
                    double lineValue = (series as ConstantLine).m_dValue;
                    if (ignoreZeros == false || lineValue != 0)
                    {
                        arrStat[index].maximum = lineValue;
                        arrStat[index].minimum = lineValue;
                        arrStat[index].found = true;
                    }
                }
                else if (series is ImageLayer)
                {
                    ImageLayer image = series as ImageLayer;

                    Double xMin;
                    Double xMax;
                    Double yMin;
                    Double yMax;

                    // An image layer always marks its slot found, using whatever Y limits
                    // GetMinMaxValues returns.
                    image.GetMinMaxValues(out xMin, out xMax, out yMin, out yMax);

                    arrStat[index].maximum = yMax;
                    arrStat[index].minimum = yMin;
                    arrStat[index].found = true;
                }
            }
        }

        /// <summary>
        /// Despite its name, this method fits this Y axis. It sets the range from the bound series,
        /// adds the margin in percent or in pixels, clamps to the optional limits, and reports
        /// whether either end moved by more than m_cdDIT.
        /// </summary>
        internal void FittingXaxis(bool isAxisMarginPixels, Double marginPercents, Int32 marginPixels, out Boolean scaleChanged,
            bool thorough, bool ignoreZeroLogs, bool limitEnabled, Double yLimitMin, Double yLimitMax)
        {
            // Save current m_dMinimum & m_dMaximum:
            scaleChanged = false;
            Double prevMax = m_dMaximum;
            Double prevMin = m_dMinimum;

            // Get minimum & maximum of all series bound to this axis.
            Double yRangeMin = 0;
            Double yRangeMax = 0;

            if (GetSeriesMinMaxInternal(out yRangeMin, out yRangeMax, thorough,
                ignoreZeroLogs, limitEnabled, yLimitMin, yLimitMax, true))
            {
                if (isAxisMarginPixels)
                {
                    Double m = yRangeMax;
                    Double mm = yRangeMin;

                    if (limitEnabled)
                    {
                        if (m > yLimitMax)
                            m = yLimitMax;
                        if (mm < yLimitMin)
                            mm = yLimitMin;
                    }

                    if (Double.MaxValue == mm)
                        mm = m_dMinimum;

                    if (double.MinValue == m)
                        m = m_dMaximum;

                    // In pixel mode the exact data range is set first, and the margin is added
                    // afterwards by zooming about the band's centre.
                    SetRange(mm, m);

                    float topY, height;
                    GetGraphSegmentTopAndHeight(out topY, out height);

                    if (marginPixels != 0 && 2f * marginPixels < height)
                    {
                        // The zoom anchor is the horizontal centre of the view's natrb rectangle,
                        // at the vertical middle of this axis's band.
                        PointInt target = new PointInt((this._viewXY.natrb.Left + this._viewXY.natrb.Left + this._viewXY.natrb.Width) / 2f, MathRoutines.RoundToInt(topY + height / 2f));
                        // For example, a 400 px band with a 20 px margin gives a factor of (400 −
                        // 40)/400 = 0.9. The zoom is skipped when the two margins would not fit
                        // inside the band.
                        double newMax = (height - 2f * marginPixels) / height;
                        _viewXY.Zoom(target, newMax, false, true, true, false);
                        _viewXY.StopUserInteraction();
                    }
                }
                else
                {
                    // Example: a data range of 0 to 200 with a 10 percent margin gives 20 on each
                    // side, so the axis becomes −20 to 220 before the limits clamp it.
                    Double amount = marginPercents * (yRangeMax - yRangeMin) / 100;
                    Double m = yRangeMax + amount;
                    Double mm = yRangeMin - amount;

                    if (limitEnabled)
                    {
                        if (m > yLimitMax)
                            m = yLimitMax;
                        if (mm < yLimitMin)
                            mm = yLimitMin;
                    }

                    if (double.MaxValue == mm)
                        mm = m_dMinimum;

                    if (double.MaxValue == m)
                        m = m_dMaximum;

                    SetRange(mm, m);
                }

                // Compare updated range to previous, and return if scaling was different.
                if (m_cdDIT < Math.Abs(prevMax - m_dMaximum) || m_cdDIT < Math.Abs(prevMin - m_dMinimum))
                    scaleChanged = true;
            }
        }

        ///<summary>
        /// Gets the minimum & maximum values of all bar series bound to this Y-axis.<para></para>
        /// Bar series min & max are adjusted so that the bars are fully visible in the given Y-axis.
        /// </summary>
        public Boolean GetBarsMinMaxOfThisYAxis(out Double totalMin, out Double totalMax, Boolean ignoreZeros)
        {

            // The sentinels are returned unchanged when there is no view or no visible bar series
            // is bound to this axis, and then the result is false.
            totalMax = Double.MinValue;
            totalMin = Double.MaxValue;

            if (_viewXY == null)
                return false;

            IList<SeriesBaseXY> valuesBoundToAxis = this._viewXY.GetSeriesOfAxisY(this);
            Boolean barsFound = false;

            int barsLongest = 0;
            foreach (var bSeries in valuesBoundToAxis)
            {
                if (bSeries is BarSeries && bSeries.m_bVisible == true)
                {
                    barsFound = true;
                    int value = (bSeries as BarSeries).m_aValues.Length;
                    if (value > barsLongest)
                        barsLongest = value;
                }
            }

            if (!barsFound)
                return false;

            // With grouping by location, only bars inside the bar series' X axis range are counted
            // in the side-by-side case, and precomputed bar clusters are used in the stacked case.
            bool byLocation = this._viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation;

            // When stacks are stretched to a fixed sum, the range is always 0 to that sum,
            // whatever the values.
            if (this._viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
            {
                totalMin = 0;
                totalMax = this._viewXY.m_barViewOptions.m_dStackSum;
            }
            else if (this._viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
            {
                foreach (var bSeries in valuesBoundToAxis)
                {
                    if (bSeries is BarSeries && bSeries.m_bVisible == true)
                    {
                        BarSeries barSeries = bSeries as BarSeries;
                        int length = barSeries.m_aValues.Length;
                        for (int i = 0; i < length; i++)
                        {
                            if (!ignoreZeros || barSeries.m_aValues[i].Value != 0)
                            {
                                // Each bar spans from the series base level to base + value, and
                                // both ends feed the range. Locations exactly on the X axis
                                // minimum or maximum are excluded.
                                if (!byLocation || barSeries.m_aValues[i].Location > barSeries.natkp.m_dMinimum && barSeries.m_aValues[i].Location < barSeries.natkp.m_dMaximum)
                                {
                                    if (barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value > totalMax)
                                        totalMax = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value;
                                    if (barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value < totalMin)
                                        totalMin = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value;
                                    if (barSeries.m_dBaseLevel < totalMin)
                                        totalMin = barSeries.m_dBaseLevel;
                                }
                            }
                        }
                    }
                }
            }
            else if (this._viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
            {
                Double[] valuesPos = null;
                Double[] valuesNeg = null;
                int count = 0;
                // Clusters add their positive and negative values separately. For example, 3, −2
                // and 5 give a top of 8 and a bottom of −2. A stack with no negatives gives 0, so
                // the range always reaches 0.
                if (barClusters != null & byLocation)
                {
                    count = barClusters.Count;

                    valuesPos = new Double[count];
                    valuesNeg = new Double[count];


                    //For each bar cluster:
                    for (Int32 i = 0; i < count; ++i)
                    {
                        global::BarGroup cluster = barClusters[i];
                        int numberOfSeries = cluster.Values.Count;
                        Double dmaxValue = 0;
                        Double dminValue = 0;
                        for (Int32 j = 0; j < numberOfSeries; j++)
                        {
                            double tmpValue = cluster.Values[j].Value;
                            if (0 <= tmpValue)
                                dmaxValue += tmpValue;
                            else
                                dminValue += tmpValue;
                        }
                        valuesPos[i] = dmaxValue;
                        valuesNeg[i] = dminValue;
                    }
                }
                else
                {
                    // Without clusters, values at the same array index are stacked across series,
                    // each measured from its series' base level. Shorter series contribute nothing
                    // at later indices.
                    List<Double> tempPos = new List<Double>();
                    List<Double> tempNeg = new List<Double>();

                    foreach (var bSeries2 in valuesBoundToAxis)
                    {
                        if (bSeries2 is BarSeries && bSeries2.m_bVisible == true)
                        {
                            BarSeries barSeries = bSeries2 as BarSeries;

                            int length = barSeries.m_aValues.Length;

                            while (tempPos.Count < length)
                            {
                                tempPos.Add(0);
                                tempNeg.Add(0);
                            }

                            for (int i = 0; i < length; i++)
                            {
                                Double bValue = barSeries.m_aValues[i].Value - barSeries.m_dBaseLevel;
                                if (0 < bValue)
                                    tempPos[i] += bValue;
                                else
                                    tempNeg[i] += bValue;
                            }
                        }
                    }
                    count = tempPos.Count;
                    valuesPos = tempPos.ToArray();
                    valuesNeg = tempNeg.ToArray();
                }

                for (Int32 i = 0; i < count; ++i)
                {
                    if (valuesPos[i] > totalMax)
                        totalMax = valuesPos[i];

                    if (valuesNeg[i] < totalMin)
                        totalMin = valuesNeg[i];
                }
            }

            return barsFound;
        }

        /// <summary>
        /// This method frees draw data and triggers a new calculation at next draw.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Every draw-time cache goes back to its "not measured" state, so the next draw
            // recomputes the formats, label sizes, band position and renderers. The title and
            // units free their own draw data as well.
            FreeAutoformatData();
            m_bCachedGraphSegmentTopHeight = false;
            customMajorYWidth = -1;
            lastGapGridStrPosition = 0;
            m_titleSize = -1;
            m_unitsSize = -1;
            m_fValueLabelMaxSize = -1;
            nauxv = -1;
            lastMaxMajorYHeight = -1;
            lastGapGridFont = -1;

            base.FreeDrawData();
            // reset rendering pipeline specific things
            ChartExtensions.SafeDispose(this.m_renderData);
            ChartExtensions.SafeDispose(this.gridTextRenderer);
            ChartExtensions.SafeDispose(this.gridTextRendererFontHash);
            ChartExtensions.SafeDispose(lastGapTextRendererInstance);

            customTickSymbol = null;

            if (this.m_title != null)
                this.m_title.FreeDrawData();
            if (this.m_units != null)
                this.m_units.FreeDrawData();

            this.m_renderData = null;
            this.gridTextRenderer = null;
            this.gridTextRendererFontHash = null;
            lastGapTextRendererInstance = null;
        }

        ///<summary> This method returns coordinate position of a given axis value. </summary>
        public float ValueToCoord(Double value, Boolean useDIP = true)
        {
            // ValueToCoordPx works in pixels, and the result is converted to device-independent
            // units unless useDIP is false.
            float coordinate = ValueToCoordPx(value);
            if (useDIP)
                return coordinate.PxToDip(true);
            else
                return coordinate;
        }

        ///<summary> This method returns the rounded pixel coordinate of a given axis value. </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal float ValueToCoordRounded(double value)
        {
            // Rounding is done as floor(x + 0.5), so 12.5 becomes 13 and −0.5 becomes 0.
            return (float)Math.Floor(ValueToCoordPx(value) + 0.5);
        }

        /// <summary>
        /// Pixel (not DIP) conversions under the names that AxisBase and other callers use
        /// (ValueToCoordNonDPI and CoordToValueNonDPI).
        /// </summary>
        internal float ValueToCoordNonDPI(double value) { return ValueToCoordPx(value); }
        /// <summary>
        /// These aliases add no behaviour of their own; each forwards to the pixel conversion for
        /// values or for coordinates.
        /// </summary>
        internal float anapc(double value) { return ValueToCoordPx(value); }
        internal bool anfjc(float coord, out double value) { return CoordToValue(coord, out value); }
        internal bool faoyy(float coord, out double value) { return CoordToValue(coord, out value); }

        /// <summary>The chart reads the pixel coordinate of a value as faozf.</summary>
        internal float faozf(double value) { return ValueToCoordPx(value); }

        ///<summary> This method returns coordinate position of a given axis value. </summary>
        internal float ValueToCoordPx(double value)
        {
            // Without a view or its natqy information the result is 0, the top edge of the
            // control, rather than an error.
            if (_viewXY == null || _viewXY.natqy == null)
                return 0;

            float graphSegmentTop;
            float graphSegmentHeight;
            GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

            return GetValueToCoordinatesConversionResult(value, graphSegmentTop, graphSegmentHeight);
        }

        /// <summary> This method calculates coordinate positions needed. </summary>
        public float[] ValuesToCoords(double[] values, bool useDIP = true)
        {
            // Returns null without a view or a chart. Otherwise each value is mapped through
            // CreateCoordinates with this axis's current band.
            if (_viewXY == null || m_Chart == null)
                return null;

            float graphSegmentTop;
            float graphSegmentHeight;
            GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

            float[] coords = CreateCoordinates(values, graphSegmentTop, graphSegmentHeight, useDIP);

            return coords;
        }

        /// <summary>
        /// Converts pixel coordinate to value in unit of the axis.
        /// </summary>
        internal Double GetCoordinatesToValueConversionResult_(Single coordY, Single graphSegmentTop, Single graphSegmentHeight)
        {
            // This inverts GetValueToCoordinatesConversionResult. With top 10, height 201 and
            // range 0 to 100, the ratio is 0.5, so y = 160 gives 0 + (210 − 160) × 0.5 = 25. When
            // reversed, y = 60 gives 100 − 150 × 0.5 = 25. A band of height 1 leaves the ratio at
            // 0.
            if (m_scaleType == ScaleType.Linear)
            {
                double ratio = 0;
                if (graphSegmentHeight - 1f != 0f)
                    ratio = (m_dMaximum - m_dMinimum) / (graphSegmentHeight - 1f);

                if (!m_bReversed)
                    return m_dMinimum + (graphSegmentTop + graphSegmentHeight - 1f - coordY) * ratio;

                return m_dMaximum + (graphSegmentTop + graphSegmentHeight - 1f - coordY) * -ratio;
            }

            double linearMin = m_dLogMinimum;
            double linearMax = m_dLogMaximum;
            double linearValue;
            // For example, with base 10, exponents 0 to 2, top 0, height 101 and y = 50, the
            // exponent is 0 + 2 × (100 − 50)/100 = 1, which gives 10. The division by height − 1
            // has no guard here, unlike the linear branch.
            if (!m_bReversed)
                linearValue = linearMin + (linearMax - linearMin) * (graphSegmentTop + graphSegmentHeight - 1f - coordY) / (graphSegmentHeight - 1f);
            else
                linearValue = (coordY - graphSegmentTop) * (linearMax - linearMin) / (graphSegmentHeight - 1d) + linearMin;

            // The logarithmic result is interpolated in exponent space between m_dLogMinimum and m_dLogMaximum,
            // then raised to the log base.
            return Math.Pow(m_dLogBase, linearValue);
        }

        /// <summary>
        /// Converts pixel coordinates to values in unit of the axis.
        /// </summary>
        internal Double[] GetCoordinatesToValueConversionResults_(Single[] coordsY, Single graphSegmentTop, Single graphSegmentHeight, bool useDIP = false)
        {
            if (coordsY == null)
                return null;

            int count = coordsY.Length;
            double[] values = new double[count];
            // Input coordinates are multiplied by the chart's Y DPI coefficient when useDIP is
            // set, so m_Chart must not be null in that case.
            float dipFactor = useDIP ? m_Chart.m_fDPIYCoeff : 1f;

            if (m_scaleType == ScaleType.Linear)
            {
                double ratio = 0;
                if (graphSegmentHeight - 1f != 0f)
                    ratio = (m_dMaximum - m_dMinimum) / (graphSegmentHeight - 1f);

                if (!m_bReversed)
                {
                    for (int i = 0; i < count; i++)
                        values[i] = m_dMinimum + (graphSegmentTop + graphSegmentHeight - 1f - coordsY[i] * dipFactor) * ratio;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                        values[i] = m_dMaximum + (graphSegmentTop + graphSegmentHeight - 1f - coordsY[i] * dipFactor) * -ratio;
                }
            }
            else
            {
                double linearMin = m_dLogMinimum;
                double linearMax = m_dLogMaximum;
                double linearValue;
                if (!m_bReversed)
                {
                    for (int i = 0; i < count; i++)
                    {
                        linearValue = linearMin + (linearMax - linearMin) * (graphSegmentTop + graphSegmentHeight - 1f - coordsY[i] * dipFactor) / (graphSegmentHeight - 1f);
                        values[i] = Math.Pow(m_dLogBase, linearValue);
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        linearValue = (coordsY[i] * dipFactor - graphSegmentTop) * (linearMax - linearMin) / (graphSegmentHeight - 1d) + linearMin;
                        values[i] = Math.Pow(m_dLogBase, linearValue);
                    }
                }
            }

            return values;
        }

        // -------------------------------------------
        //  Private methods.
        // -------------------------------------------

        /// <summary>
        /// Calculates the space needed by the axis with its ticks, labels, title and units.
        /// </summary>
        /// <param name="positionInPercents">Relative position of the axis line inside the space.</param>
        /// <returns>The gap needed</returns>
        internal Single GetGapForAdjusting(AxisLayout layout, global::ElvaRo.WinForms.Charting.LightningChart.dgjsu measureString, out double positionInPercents)
        {
            // The gap is split into side 1 and side 2 of the axis line. The major ticks, minor
            // ticks, labels, title, units, axis thickness and scale nib each add to one or both
            // sides, according to their alignment.
            Charting.Alignment titleAlignment;
            Charting.Alignment ticksAlignment = Charting.Alignment.Far;
            Charting.Alignment minorTicksAlignment = Charting.Alignment.Far;

            float segmentTop, segmentHeight;
            GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            // A band with no height needs no gap, and the axis line is placed in the middle.
            if (segmentHeight <= 0)
            {
                positionInPercents = 0.5;
                return 0;
            }

            #region Data gathering

            float strGap = 0;
            this.labelsIncludedInGap = false;
            if (m_bLabelsVisible)
            {
                if (nauya == null)
                {
                    nauya = CalculateMajorLabels(ref m_fValueLabelMaxSize, segmentHeight, m_Chart.lmtgt);
                    natsc = true;
                }

                // With automatic spacing the label width always counts. Otherwise it counts only
                // if at least one label value lies inside the axis range.
                if (m_bAutoDivSpacing == true)
                {
                    labelsIncludedInGap = true;
                }
                else
                {
                    for (Int32 i = 0; i < nauya.Length; i++)
                    {
                        if (this.nauya[i] >= this.m_dMinimum &&
                            this.nauya[i] <= this.m_dMaximum)
                        {
                            labelsIncludedInGap = true;
                            break;
                        }
                    }
                }

                if (labelsIncludedInGap)
                    strGap = m_fValueLabelMaxSize;
            }

            //Axis tick and tick size
            float tickHalfSize = 0;
            bool isMajorTickVisible = false;
            if (m_majorTickStyle != null)
            {
                ticksAlignment = m_majorTickStyle.m_enumAlignment;
                tickHalfSize = m_majorTickStyle.m_iLineLength;
                isMajorTickVisible = m_majorTickStyle.m_bVisible;
            }
            // With custom ticks enabled, the tick length comes from the longest custom tick
            // instead of the major tick style.
            if (m_bCustomTicksEnabled == true)
                tickHalfSize = GetCustomAxisMaxTickLength();

            float minorTickHalfSize = 0;
            bool isMinorTickVisible = false;
            if (m_minorTickStyle != null)
            {
                minorTicksAlignment = m_minorTickStyle.m_enumAlignment;
                minorTickHalfSize = m_minorTickStyle.m_iLineLength;
                isMinorTickVisible = m_minorTickStyle.m_bVisible;
            }

            //Scale nib:
            float scaleNibHalf = 0;
            if (this.m_scaleNib != null)
                scaleNibHalf = (float)m_scaleNib.m_size.m_dWidth;

            #endregion //Data gathering, done

            //Calculate title gaps
            Double titleMargin = 0;
            FillTitleAndUnitInfo(m_title, ref m_titleSize, ref titleMargin);
            titleAlignment = (m_title != null) ? ChartExtensions.TitleToAlignment(m_title.m_enumHorizAlign) : Charting.Alignment.Center;

            Double unitMargin = 0;
            FillTitleAndUnitInfo(m_units, ref m_unitsSize, ref unitMargin);
            // Visible units get 4 px more than their measured size.
            if (m_unitsSize > 0)
                m_unitsSize += 4;

            Charting.Alignment unitAlignment = (m_units != null) ? ChartExtensions.TitleToAlignment(m_units.m_enumHorizAlign) : Charting.Alignment.Center;

            bool adjustTitle = false;
            if (layout != null)
                adjustTitle = layout.m_bYAxisTitleAutoplacement;

            // ToFactor turns each alignment into the share given to side 1, with the rest going to
            // side 2. A factor of exactly 0.5 takes the centred branches for the title and units
            // below.
            double titleLayoutPriority = ChartExtensions.ToFactor(titleAlignment);
            double unitLayoutPriority = ChartExtensions.ToFactor(unitAlignment);
            double ticksLayoutPriority = ChartExtensions.ToFactor(ticksAlignment);
            double minorTicksLayoutPriority = ChartExtensions.ToFactor(minorTicksAlignment);

            // The axis thickness lies fully on side 1 for a left-placed axis, fully on side 2 for
            // a right-placed one, and is split in half otherwise. The scale nib is split the same
            // way.
            double titleAxisMarginPerc = 0.5;

            if (IsAlignmentTheAutomaticPlacementSide(AlignmentHorizontal.Left))
            {
                titleAxisMarginPerc = 1;
            }
            else if (IsAlignmentTheAutomaticPlacementSide(AlignmentHorizontal.Right))
            {
                titleAxisMarginPerc = 0;
            }

            double titleMarg1 = m_dAxisThickness * titleAxisMarginPerc;
            double titleMarg2 = m_dAxisThickness * (1 - titleAxisMarginPerc);

            double titleMajorTickMargin = isMajorTickVisible ? 1 : 0;
            double titleMinorTickMargin = isMinorTickVisible ? 1 : 0;
            double valueLabelVisibleGap = m_bLabelsVisible ? 1 : 0;
            double titleTitleVisibleGap = (m_title != null && m_title.m_bVisible == true) ? 1 : 0;

            // A hidden tick contributes 0 because its visibility multiplier is 0. Each side keeps
            // the larger of the major and minor tick shares.
            double majorTickGap = Math.Max(tickHalfSize * titleMajorTickMargin * ticksLayoutPriority,
                minorTickHalfSize * titleMinorTickMargin * minorTicksLayoutPriority);

            double minorTickGap = Math.Max(tickHalfSize * titleMajorTickMargin * (1 - ticksLayoutPriority),
                minorTickHalfSize * titleMinorTickMargin * (1 - minorTicksLayoutPriority));

            //Calculate label gaps - only if labels are visible:
            majorTickGap += (this.m_dLabelTickGap + strGap) * valueLabelVisibleGap * ticksLayoutPriority;
            minorTickGap += (this.m_dLabelTickGap + strGap) * valueLabelVisibleGap * (1 - ticksLayoutPriority);

            // With title autoplacement, a non-centred title and units sit past the ticks and
            // labels on their side. This happens only when the title is visible. A centred title
            // gets the label gap plus the label width instead.
            if (adjustTitle)
            {
                //Calculate repositioning for title and unit
                if (titleAlignment != Charting.Alignment.Center)
                    titleMargin = unitMargin = titleTitleVisibleGap * ((titleLayoutPriority) * majorTickGap + (1 - titleLayoutPriority) * minorTickGap);
                else
                    titleMargin = unitMargin = m_dLabelTickGap + strGap;
            }

            double unitMarginCalc = 0;
            double unitMarginOpp = 0;
            if (unitLayoutPriority != 0.5)
            {
                unitMarginCalc = titleMarg1 + (m_unitsSize + unitMargin) * unitLayoutPriority;
                unitMarginOpp = titleMarg2 + (m_unitsSize + unitMargin) * (1 - unitLayoutPriority);
            }
            else
            {
                unitMarginCalc = unitMarginOpp = m_unitsSize * unitLayoutPriority;
            }

            double titleMarginCalc = 0;
            double titleMarginOpp = 0;

            if (titleLayoutPriority != 0.5)
            {
                titleMarginCalc = titleMarg1 + (m_titleSize + titleMargin) * titleLayoutPriority;
                titleMarginOpp = titleMarg2 + (m_titleSize + titleMargin) * (1 - titleLayoutPriority);
            }
            else
            {
                titleMarginCalc = titleMarginOpp = m_titleSize * titleLayoutPriority;
            }

            double scaleNibMarg1 = scaleNibHalf * titleAxisMarginPerc;
            double scaleNibMarg2 = scaleNibHalf * (1 - titleAxisMarginPerc);

            //...Now ALL required margins on both sides
            double margin1 = Math.Max(Math.Max(Math.Max(Math.Max(titleMarg1, majorTickGap), unitMarginCalc),
                titleMarginCalc), scaleNibMarg1);
            double margin2 = Math.Max(Math.Max(Math.Max(Math.Max(titleMarg2, minorTickGap), unitMarginOpp),
                titleMarginOpp), scaleNibMarg2);

            double allMargins = margin1 + margin2;
            //relation of the margins
            positionInPercents = margin1 / allMargins;

            return (float)allMargins;

            // The title width is measured once and kept in natzw, where a negative width means
            // unmeasured. A hidden or missing title contributes no size and leaves the margin
            // unchanged.
            void FillTitleAndUnitInfo(AxisTitle titleText, ref Single titleHeight, ref Double margin)
            {
                titleHeight = 0;
                if (titleText != null && titleText.m_bVisible == true)
                {
                    if (titleText.natzw.Width < 0)
                        titleText.natzw = AxisBase.CalculateSizeOfString(titleText.m_strTitleText, titleText.m_font, titleText.m_dAngle, measureString);
                    titleHeight = titleText.natzw.Width;
                    margin = titleText.m_iDistanceFromAxis;
                }
            }
        }

        /// <summary> This method calculates the major label values and the widest label. </summary>
        private double[] CalculateMajorLabels(ref float maxLabelWidth, float height, global::ElvaRo.WinForms.Charting.LightningChart.dgjsu measureString)
        {
            SharedFont textInfo = nauzl;
            string numberFormat = m_strLabelsNumberFormat;
            string timeFormat = m_strLabelsTimeFormat;
            string autoFormat = strSelectedAutoFormat;

            // A negative incoming width also marks the cached label height as stale.
            if (maxLabelWidth < 0)
                nauxv = -1;

            // Clearing nauya defeats the cache test in CalculateMajorAxisLabels, so the values are
            // always recomputed here.
            nauya = null;
            natsc = true;

            double[] values = CalculateMajorAxisLabels(height, ref numberFormat, ref timeFormat, ref autoFormat, measureString);
            if (values != null && values.Length != 0)
            {
                bool anyLabel = false;
                for (int i = 0; i < values.Length; i++)
                {
                    double value = values[i];
                    // Only labels within the axis range are measured. The width starts from the
                    // incoming value, so a larger earlier width is kept.
                    if (m_dMinimum <= value && value <= m_dMaximum)
                    {
                        bool needsFallback;
                        string labelText = DoFormatLabelValue(value, timeFormat, numberFormat, out needsFallback);
                        RenderingDefinitions.SizeFloat size = AxisBase.CalculateSizeOfString(labelText, textInfo, m_dLabelsAngle, measureString);
                        maxLabelWidth = Math.Max(maxLabelWidth, size.Width);
                        anyLabel = true;
                    }
                }

                // Endpoint labels use their own formats for the exact minimum and maximum. FormatAxisValue
                // is used when the normal formatting asks for a fallback.
                if (m_bEndPointLabelsVisible)
                {
                    // Endpoint labels for the exact minimum and maximum are measured with their
                    // own formats. FormatAxisValue is used when DoFormatLabelValue reports it
                    // needs a fallback.
                    bool needsFallback;
                    string endFormat = GetAxisEndPointLabelFormat(m_dMinimum);
                    string labelText = DoFormatLabelValue(m_dMinimum, timeFormat, endFormat, out needsFallback);
                    if (needsFallback)
                        labelText = FormatAxisValue(m_dMinimum, timeFormat, endFormat);
                    maxLabelWidth = Math.Max(maxLabelWidth, AxisBase.CalculateSizeOfString(labelText, textInfo, m_dLabelsAngle, measureString).Width);

                    endFormat = GetAxisEndPointLabelFormat(m_dMaximum);
                    labelText = DoFormatLabelValue(m_dMaximum, timeFormat, endFormat, out needsFallback);
                    if (needsFallback)
                        labelText = FormatAxisValue(m_dMaximum, timeFormat, endFormat);
                    maxLabelWidth = Math.Max(maxLabelWidth, AxisBase.CalculateSizeOfString(labelText, textInfo, m_dLabelsAngle, measureString).Width);
                    anyLabel = true;
                }

                // With no label in range and no endpoint labels, the width is 0, so
                // GetGapForAdjusting reserves no label space.
                if (!anyLabel)
                    maxLabelWidth = 0;
            }
            else
            {
                maxLabelWidth = 0;
            }
            return values;
        }

        /// <summary> This method calculates the major axis label values and their formats. </summary>
        internal double[] CalculateMajorAxisLabels(float height, ref string numberFormat, ref string timeFormat, ref string autoFormat, global::ElvaRo.WinForms.Charting.LightningChart.dgjsu measureString)
        {
            // Values, formats and a measured width that are all present are reused as they stand.
            if (nauya != null && strSelectedAutoFormat != null && m_fValueLabelMaxSize > 0)
            {
                numberFormat = navcq;
                timeFormat = navcr;
                autoFormat = strSelectedAutoFormat;
                return nauya;
            }

            double[] values = null;
            bool logarithmic = m_scaleType == ScaleType.Logarithmic;

            // Automatic spacing drives the ticks only on linear axes without custom ticks. The
            // auto format then replaces the time or number format, according to the value type.
            if (m_bAutoDivSpacing && !logarithmic && !m_bCustomTicksEnabled)
            {
                values = GetAxisFormatAndLabels(height, out autoFormat, measureString);
                if (m_bAutoFormatLabels)
                {
                    if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        timeFormat = autoFormat;
                    else
                        numberFormat = autoFormat;
                }
            }
            else if (m_bCustomTicksEnabled)
            {
                // Custom ticks outside the range are dropped and the array is trimmed. For
                // example, five ticks with two in range give two values.
                List<CustomAxisTick> customTicks = nauye;
                int count = customTicks.Count;
                double[] tickValues = new double[count];
                int found = 0;
                for (int i = 0; i < count; i++)
                {
                    double value = customTicks[i].m_dValue;
                    if (m_dMinimum <= value && value <= m_dMaximum)
                        tickValues[found++] = value;
                }
                if (found != count)
                    Array.Resize(ref tickValues, found);
                values = tickValues;
            }
            else if (m_majorGrid != null && m_majorTickStyle != null)
            {
                if (logarithmic)
                {
                    values = CalculateMajorTicksLog();
                    if (m_bAutoFormatLabels)
                    {
                        autoFormat = CalculateAutolabelsFormatForLogAxis();
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                            timeFormat = autoFormat;
                        else
                            numberFormat = autoFormat;
                    }
                }
                else
                {
                    values = CalculateMajorTicks(m_dMinimum, m_dMaximum, height);
                    if (m_bAutoFormatLabels)
                    {
                        // The format is chosen for the gap between neighbouring labels, with at
                        // least two labels assumed. For example, 0 to 100 with 11 labels gives a
                        // step of 10.
                        int labelCount = 2;
                        if (values != null)
                            labelCount = values.Length;
                        if (labelCount < 2)
                            labelCount = 2;
                        double step = 0;
                        CalculateAutolabelsFormat((m_dMaximum - m_dMinimum) / (labelCount - 1), ref autoFormat, ref step, double.NaN);
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                            timeFormat = autoFormat;
                        else
                            numberFormat = autoFormat;
                    }
                }
            }

            // The results are stored even when no branch applied, in which case values is null and
            // the formats pass through unchanged.
            nauya = values;
            natsc = true;
            navcq = numberFormat;
            navcr = timeFormat;
            strSelectedAutoFormat = autoFormat;
            return values;
        }

        /// <summary> Stores the starting state of a two-point zoom. </summary>
        internal void BeginTouchZoom(PointFloat point1, PointFloat point2)
        {
            // Nothing is recorded when zooming is disabled, and UpdateTouchZoom then does nothing
            // as well.
            if (m_bZoomingEnabled)
            {
                TouchZoomStart();
                float minimumCoord = ValueToCoordPx(m_dStoredMin);
                // Records which finger started nearer the pixel of m_dStoredMin. UpdateTouchZoom later
                // anchors the zoom on that finger.
                navcy = Math.Abs(minimumCoord - point2.Y) < Math.Abs(minimumCoord - point1.Y);
                // The axis values under both touch points are kept so that UpdateTouchZoom can
                // hold one of them under its finger.
                CoordToValue(point1.Y, out m_dTouchV1);
                CoordToValue(point2.Y, out m_dTouchV2);
            }
        }

        /// <summary> Calculates the new range of a two-point zoom. </summary>
        internal void UpdateTouchZoom(RenderingDefinitions.PointFloat startPoint1, RenderingDefinitions.PointFloat startPoint2, RenderingDefinitions.PointFloat point1, RenderingDefinitions.PointFloat point2)
        {
            if (m_bZoomingEnabled)
            {
                // On logarithmic axes the stored range is measured in exponents of m_dLogBase.
                double range;
                if (m_scaleType == ScaleType.Linear)
                    range = m_dStoredMax - m_dStoredMin;
                else
                    range = Math.Log(m_dStoredMax, m_dLogBase) - Math.Log(m_dStoredMin, m_dLogBase);

                double startDistance = Math.Abs(startPoint1.Y - startPoint2.Y);
                double distance = Math.Abs(point1.Y - point2.Y);
                if (startDistance < 1)
                    startDistance = 1;
                if (distance < 1)
                    distance = 1;

                // The range scales inversely with finger spread. For example, fingers moving from
                // 100 px to 200 px apart halve the range. Distances below 1 px are treated as 1 to
                // avoid dividing by zero.
                double newRange = range * (startDistance / distance);
                // A navch rectangle of zero height falls back to this axis's band for the length
                // and edges.
                double length = navch.Height;
                float segmentTop = 0;
                if (length == 0)
                {
                    float segmentHeight = 0;
                    GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    length = segmentHeight;
                }

                if (m_scaleType == ScaleType.Linear)
                {
                    // The minimum is solved so that the anchor finger's value stays at its pixel.
                    // For example, a bottom of 400, length 400, new range 50 (ratio 8), value 30
                    // and finger at 240 give 30 + (240 − 400)/8 = 10, so the range becomes 10 to
                    // 60.
                    double ratio = length / newRange;
                    if (m_bReversed)
                    {
                        double top = navch.Top;
                        if (top == 0)
                            top = segmentTop;
                        if (navcy)
                            m_dBeforeZoomMin = (top + ratio * m_dTouchV2 - point2.Y) / ratio;
                        else
                            m_dBeforeZoomMin = (top + ratio * m_dTouchV1 - point1.Y) / ratio;
                    }
                    else
                    {
                        double bottom = navch.Bottom;
                        if (bottom == 0)
                            bottom = segmentTop + length;
                        if (navcy)
                            m_dBeforeZoomMin = (point2.Y - bottom + ratio * m_dTouchV2) / ratio;
                        else
                            m_dBeforeZoomMin = (point1.Y - bottom + ratio * m_dTouchV1) / ratio;
                    }
                    m_dBeforeZoomMax = m_dBeforeZoomMin + newRange;
                }
                else
                {
                    double logMinimum;
                    if (m_bReversed)
                    {
                        double top = navch.Top;
                        if (top == 0)
                            top = segmentTop;
                        if (navcy)
                            logMinimum = newRange * ((point2.Y - top - length * Math.Log(m_dTouchV2, m_dLogBase) / newRange) / -length);
                        else
                            logMinimum = newRange * ((point1.Y - top - length * Math.Log(m_dTouchV1, m_dLogBase) / newRange) / -length);
                    }
                    else
                    {
                        double bottom = navch.Bottom;
                        if (bottom == 0)
                            bottom = segmentTop + length;
                        if (navcy)
                            logMinimum = newRange * ((point2.Y - bottom + length * Math.Log(m_dTouchV2, m_dLogBase) / newRange) / length);
                        else
                            logMinimum = newRange * ((point1.Y - bottom + length * Math.Log(m_dTouchV1, m_dLogBase) / newRange) / length);
                    }
                    // Both ends are converted back from exponent space. The maximum is the solved
                    // minimum plus the new range, as in the linear case.
                    m_dBeforeZoomMin = Math.Pow(m_dLogBase, logMinimum);
                    m_dBeforeZoomMax = Math.Pow(m_dLogBase, logMinimum + newRange);
                }

                // A collapsed or inverted result is widened by cdMinRange. If the sum still rounds
                // to the minimum (large magnitudes), FixMinMaxValues gets a final chance to separate them.
                if (m_dBeforeZoomMax <= m_dBeforeZoomMin)
                    m_dBeforeZoomMax = m_dBeforeZoomMin + cdMinRange;

                if (m_dBeforeZoomMax == m_dBeforeZoomMin)
                    AxisBase.FixMinMaxValues(ref m_dBeforeZoomMin, ref m_dBeforeZoomMax, true);
            }
        }

        /// <summary>
        /// The selected, number and time formats are all cleared, so the next
        /// CalculateSelectedFormat or CalculateAxisGap chooses them again.
        /// </summary>
        internal void FreeAutoformatData()
        {
            strSelectedAutoFormat = null;
            navcq = null;
            navcr = null;
        }

        public override string ToString()
        {
            // The display name comes from the string table.
            return global::gtbbp.ljpln(37215);
        }

        /// <summary> Collects the values, visibilities, lengths and colors of the custom ticks in the axis range. </summary>
        internal double[] GetCustomTickValues(ref bool[] visibilities, ref double[] lengths, ref int[] colors, bool isMajor, bool forTicks, ref double maxLength)
        {
            // For ticks, only visible Tick or TickAndGrid ticks inside the range are kept, each
            // with two copies of its colour. maxLength also counts the lengths of such ticks
            // outside the range. For the grid, every tick in range is kept, but only visible grid
            // styles get a colour, and others stay 0. visibilities stays indexed by the original
            // tick order.
            double[] values = null;
            if (m_bCustomTicksEnabled)
            {
                int colorIndex = 0;
                if (forTicks)
                {
                    IList<CustomAxisTick> customTicks = nauyg;
                    int count = customTicks.Count;
                    double[] tickValues = new double[count];
                    lengths = new double[count];
                    int found = 0;
                    visibilities = new bool[count];
                    colors = new int[count * 2];
                    for (int i = 0; i < count; i++)
                    {
                        visibilities[i] = customTicks[i].m_bVisible;
                        if (visibilities[i] && (customTicks[i].m_style == CustomTickStyle.TickAndGrid || customTicks[i].m_style == CustomTickStyle.Tick))
                        {
                            lengths[found] = customTicks[i].m_iLength;
                            maxLength = Math.Max(lengths[found], maxLength);
                            double value = customTicks[i].m_dValue;
                            if (m_dMinimum <= value && value <= m_dMaximum)
                            {
                                tickValues[found++] = value;
                                colors[colorIndex] = customTicks[i].natja.ToArgb();
                                colors[colorIndex + 1] = colors[colorIndex];
                                colorIndex += 2;
                            }
                        }
                    }
                    if (found != count)
                    {
                        Array.Resize(ref tickValues, found);
                        Array.Resize(ref lengths, found);
                        Array.Resize(ref colors, found * 2);
                    }
                    values = tickValues;
                }
                else
                {
                    List<CustomAxisTick> customTicks = nauyf;
                    int count = customTicks.Count;
                    double[] gridValues = new double[count];
                    lengths = new double[count];
                    int found = 0;
                    visibilities = new bool[count];
                    colors = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        visibilities[i] = customTicks[i].m_bVisible;
                        double value = customTicks[i].m_dValue;
                        if (m_dMinimum <= value && value <= m_dMaximum)
                        {
                            if (visibilities[i] && (customTicks[i].m_style == CustomTickStyle.TickAndGrid || customTicks[i].m_style == CustomTickStyle.Grid))
                                colors[found] = customTicks[i].natja.ToArgb();
                            gridValues[found++] = customTicks[i].m_dValue;
                        }
                    }
                    if (found != count)
                    {
                        Array.Resize(ref gridValues, found);
                        Array.Resize(ref colors, found);
                    }
                    values = gridValues;
                }
            }
            return values;
        }

        // The per-line colours of custom-tick major grid lines that the chart's Y-axis pass reads (umqep); named as
        // AxisX.GetGridLineColors.
        internal int[] GetGridLineColors(ElvaRo.RenderingDefinitions.PointFloat[] tickPoints, int[] aCustomTickColor, bool[] aVisible, Views.ViewXY.ViewXY viewXY, int iClientSizeH, int iClientSizeW, GridOptions gridOptions)
        {
            // Colours are produced only when there are two points per line and one colour per
            // line. Each line's colour is repeated loop × Puls × 2 times, so a solid pattern gives
            // 2 entries per line.
            int[] gridPixelsColorInts = null;
            if (null != tickPoints && null != aCustomTickColor && 0 < iClientSizeW && 0 < iClientSizeH && tickPoints.Length / 2 == aCustomTickColor.Length)
            {
                int n = tickPoints.Length;
                int ncolor = 0;

                float Cleft = 0;
                float Cright = 0;
                Cleft = viewXY.m_iMarginLeft;
                Cright = iClientSizeW - viewXY.m_iMarginRight;
                int Puls = 1;
                int Nplus = 5;
                int loop = 1;
                if (gridOptions.m_enumPattern == LinePattern.Dash)
                {
                    Puls = 1;
                    Nplus *= gridOptions.m_iPatternScale;
                    // loop is the number of pattern repeats across the width between the view's
                    // left and right margins, rounded up. For example, a 500 px width with Nplus
                    // 10 gives 50.
                    loop = (int)Math.Ceiling((Cright - Cleft) / Nplus);
                }
                else if (gridOptions.m_enumPattern == LinePattern.Dot)
                {
                    Puls = 1;
                    Nplus = 4;
                    Nplus *= gridOptions.m_iPatternScale;
                    loop = (int)Math.Ceiling((Cright - Cleft) / Nplus);
                }
                else if (gridOptions.m_enumPattern == LinePattern.DashDot)
                {
                    Puls = 2;
                    Nplus *= gridOptions.m_iPatternScale;
                    loop = (int)Math.Ceiling((Cright - Cleft) / Nplus);
                }
                else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
                {
                    Puls = 1;
                    Nplus = 2;
                    Nplus *= gridOptions.m_iPatternScale;
                    loop = (int)Math.Ceiling((Cright - Cleft) / Nplus);
                }
                else
                {
                    loop = 1;
                    Puls = 1;
                }

                int iNumColors = loop * Puls;
                int RealPointCount = n / 2;
                if (0 < RealPointCount && 0 < (RealPointCount * iNumColors * 2))
                {
                    gridPixelsColorInts = new int[RealPointCount * iNumColors * 2];
                    int CLR = 0;
                    for (int i = 0; i < RealPointCount; i++)
                    {
                        CLR = aCustomTickColor[i];
                        for (int j = 0; j < iNumColors * 2; j++)
                        {
                            gridPixelsColorInts[ncolor++] = CLR;
                        }
                    }
                }
            }
            return gridPixelsColorInts;
        }

        private void PositionSet(double value)
        {
            // originalPlacement is updated too, so restoring the placement does not undo a
            // position set through the property.
            this.m_dPositionInPercents = value;
            this.originalPlacement.dotls = value;
        }

        internal global::gtbbn GetCurrentPlacementAsState()
        {
            // m_majorTickStyle and m_minorTickStyle are read without a null check, so both must
            // exist when this is called.
            return new global::gtbbn()
            {
                dotln = m_title == null ? YAxisTitleAlignmentHorizontal.Center : m_title.m_enumHorizAlign,
                dotlo = m_units == null ? YAxisTitleAlignmentHorizontal.Center : m_units.m_enumHorizAlign,
                dotlp = m_enumAlignment,
                dotlq = m_majorTickStyle.m_enumAlignment,
                dotlr = m_minorTickStyle.m_enumAlignment,
                dotls = m_dPositionInPercents
            };
        }

        internal void BackupPlacementParameters()
        {
            // Only the first backup after a restore is kept. Later calls before
            // RestoreOriginalParameters leave that snapshot alone, so temporary automatic
            // placements are never saved as the original.
            if (m_bOriginalPlacementRestored)
                originalPlacement = GetCurrentPlacementAsState();
            m_bOriginalPlacementRestored = false;
        }

        internal void RestoreOriginalParameters()
        {
            // Re-arming the flag lets the next BackupPlacementParameters take a fresh snapshot.
            FromObjectToParameters(originalPlacement);
            m_bOriginalPlacementRestored = true;
        }

        private void FromObjectToParameters(global::gtbbn value)
        {
            // Missing title, units or tick styles are skipped, while the position and alignment
            // are always applied.
            if (this.m_title != null)
                this.m_title.m_enumHorizAlign = value.dotln;
            if (this.m_units != null)
                this.m_units.m_enumHorizAlign = value.dotlo;
            if (this.m_majorTickStyle != null)
                this.m_majorTickStyle.m_enumAlignment = value.dotlq;
            if (this.m_minorTickStyle != null)
                this.m_minorTickStyle.m_enumAlignment = value.dotlr;
            this.m_dPositionInPercents = value.dotls;
            this.m_enumAlignment = value.dotlp;
        }

        private void Construct_()
        {
            ChartTools.AssignColorUI(ref this.m_axisColorUI, DefaultColors.YAxis, ref this.m_axisColor);
            this.m_valueType = AxisValueType.Number;
            // The working time and number formats start as copies of the user label formats.
            this.nauzd = this.m_strLabelsTimeFormat;
            this.nauzc = this.m_strLabelsNumberFormat;
            CreateMiniScale();
            CreateTitle();
            CreateUnits();
        }

        #region Internal variables

        /// <summary>
        /// The axis position as a percentage of graph width, shared with originalPlacement through
        /// PositionSet.
        /// </summary>
        internal double m_dPositionInPercents;
        internal int m_iPositionOffset;
        internal MiniScale m_miniScale;
        [NonSerialized()]
        internal PointLineSeriesBase PaletteSeries_;
        internal AxisYTitle m_title;
        internal AxisYTitle m_units;
        /// <summary>
        /// The segment that GetGraphSegmentTopAndHeight reads in the Segmented layout. A negative
        /// or too-large value falls back to the last segment.
        /// </summary>
        internal int m_iSegmentIndex;
        internal YAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide;

        #endregion // Internal variables
        #region Protected variables
        internal Boolean m_bAllowAutoYFit = true;
        internal AlignmentHorizontal m_enumAlignment = AlignmentHorizontal.Left;
        internal Boolean m_bUsePalette = true;
        [NonSerialized()]
        internal Single customMajorYWidth = -1f;
        [NonSerialized()]
        internal bool labelsIncludedInGap = true;
        #endregion // Protected and internal variables



        #region Private variables
        [NonSerialized()]
        private bool m_bOriginalPlacementRestored = true;
        /// <summary>
        /// The CalculateAxisGap cache: the measured label extents plus the font, value type and
        /// angle they were measured for. The −1 and MaxValue starting values never match real
        /// settings, so the first call always measures.
        /// </summary>
        [NonSerialized()]
        private int lastMaxMajorYHeight = -1;
        [NonSerialized()]
        private int lastMaxXWidth = -1;
        [NonSerialized()]
        private string lastGapTextRendererHash;
        [NonSerialized()]
        private float lastGapGridStrPosition = -1f;
        [NonSerialized()]
        private int lastGapGridFont = -1;
        [NonSerialized()]
        private SharedFontStyle lastGapTextStyle;
        [NonSerialized()]
        private AxisValueType lastGapAxisValueType = AxisValueType.DateTime;
        [NonSerialized()]
        private Double lastGapMajorAxisAngle = Double.MaxValue;
        #endregion // Private variables

        /// <summary>
        /// The owning view, refreshed by ChangeParentChartNode. Every coordinate conversion returns
        /// a zero or false result while it is null.
        /// </summary>
        [NonSerialized()]
        internal Views.ViewXY.ViewXY _viewXY;
        [NonSerialized()]
        internal YAxisSegment _currentViewXYSegment;

        #region Render pipeline variables.
        [NonSerialized()]
        internal DrawData lastGapTextRendererInstance;
        [NonSerialized()]
        internal DrawData gridTextRenderer;
        [NonSerialized()]
        internal DrawData gridTextRendererFontHash;
        [NonSerialized()]
        internal DrawData m_renderData;
        #endregion

        [NonSerialized()]
        internal global::BarGroup barLayoutLow;
        [NonSerialized()]
        internal global::BarGroup barLayoutHigh;
        /// <summary>
        /// Used by GetBarsMinMaxOfThisYAxis when stacked bars are grouped by location, where each
        /// cluster's values are summed separately for positive and negative parts.
        /// </summary>
        [NonSerialized()]
        internal List<global::BarGroup> barClusters;
        [NonSerialized()]
        internal global::gtbbn originalPlacement;
        [NonSerialized()]
        internal float m_titleSize;
        [NonSerialized()]
        internal float m_unitsSize;
        [NonSerialized()]
        internal float reservedSpace;
        /// <summary>
        /// Together these hold the last band found by GetGraphSegmentTopAndHeight. The flag is
        /// cleared by FreeDrawData, and a cached height of 0 is never trusted.
        /// </summary>
        [NonSerialized()]
        internal bool m_bCachedGraphSegmentTopHeight;
        [NonSerialized()]
        internal float GraphSegmentHeightCached;
        [NonSerialized()]
        internal float GraphSegmentTopCached;
        /// <summary>
        /// The label format chosen by automatic formatting. Null means it must be chosen again, and
        /// several methods test for that.
        /// </summary>
        [NonSerialized()]
        internal string strSelectedAutoFormat;
        [NonSerialized()]
        internal ElvaRo.RenderingDefinitions.PointFloat[] customTickSymbol;
        [NonSerialized()]
        internal float labelsOffset;

        #region GetMinMaxInternalHelpers

        /// <summary>
        /// One slot per bound series for the parallel scan in GetSeriesMinMaxInternal. found tells
        /// whether minimum and maximum hold real values.
        /// </summary>
        internal struct GetSeriesMinMaxInternalHelper2
        {
            internal double minimum;
            internal double maximum;
            internal Boolean found;
        }
        #endregion // GetMinMaxInternalHelpers
    }
}
