/*
 * Implements a vertical chart axis that maps between data values and pixel rows, sizes itself
 * around its labels, ticks, title and units, and fits its range to the data of the series bound to
 * it. GetGraphSegmentTopAndHeight resolves and caches the pixel band the axis spans, and the
 * value/coordinate converters, label sizing and zoom-selection code all read that band.
 * GetDivisions caches tick values and label formats; property setters and FreeDrawData invalidate
 * that cache through ClearCachedDivisions, so layout changes must pass through them before the
 * next measurement. The Fit overloads go through FitScale to CalculateSeriesMinMax, which scans
 * the axis's series in parallel and merges bar extents before SetRange is applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting.Axes
{
    /// <summary>
    /// Describes a Y-axis.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Y-axis class."), Serializable]
    public class AxisY : AxisXYBase
    {
        /// <summary>
        /// Consulted by auto-fit code outside this class; unlike most setters here, changing it
        /// raises no property notification and leaves the cached divisions untouched.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow automatic Y fitting.")]
        public bool AllowAutoYFit
        {
            get
            {
                return m_bAllowAutoYFit;
            }
            set
            {
                m_bAllowAutoYFit = value;
            }
        }
        /// <summary>
        /// Internal so chart internals can read the flag directly without the property; defaults to
        /// allowing automatic fitting.
        /// </summary>
        internal bool m_bAllowAutoYFit = true;


        #region Properties (public)
        /// <summary>
        /// The setter stores the value unchecked and then notifies with code 0; the
        /// YPropertyChanged override clears cached divisions and label formats before forwarding,
        /// so the next layout re-measures labels.
        /// </summary>
        [Description("Y Axis placement as percents of the graph width.")]
        [DefaultValue(typeof(double), "0")]
        public double Position
        {
            get
            {
                return m_dPositionInPercents;
            }
            set
            {
                m_dPositionInPercents = value;
                YPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary> Axis position offset [Pixels] </summary>
        [Description("Position offset shifts the axis by pixel count set.")]
        [DefaultValue(0)]
        public int PositionOffset
        {
            // Pixel shift applied on top of the percentage position; the setter notifies like
            // Position, so any offset change also invalidates cached divisions.
            get
            {
                return m_iPositionOffset;
            }
            set
            {
                m_iPositionOffset = value;
                YPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary> Axis alignment from default position </summary>
        [DefaultValue(AlignmentHorizontal.Left)]
        [Description("Axis alignment from its calculated position.")]
        public AlignmentHorizontal Alignment
        {
            // Alignment also feeds AdjustWidthAndCalculateSegmentWidthFactor through
            // ConvertToAlignmentWeight, where it decides how much of the axis line thickness
            // counts toward the left and right extents.
            get
            {
                return m_enumAlignment;
            }
            set
            {
                m_enumAlignment = value;
                YPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary>
        /// The setter hands ownership to the axis: _disposeMiniScale disposes the previous instance
        /// only when a different object is assigned, then subscribes the new one before the change
        /// is announced.
        /// </summary>
        [Description("Miniature scale symbol.")]
        public MiniScale MiniScale
        {
            get
            {
                return m_miniScale;
            }
            set
            {
                _disposeMiniScale(value);
                YPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary>
        /// The backing field is NonSerialized, so after deserialization this is null until assigned
        /// again; assigning null is accepted and only notifies.
        /// </summary>
        [Description("Palette is retrieved from " + "this series for Y value range.")]
        public PointLineSeriesBase PaletteSeries
        {
            get
            {
                return m_paletteSeries;
            }
            set
            {
                m_paletteSeries = value;
                YPropertyChanged(this, this, 0, "");
            }
        }
        #endregion Properties (public)




        #region Properties (public) For Palette


        /// <summary>
        /// Paired with PaletteSeries; the flag alone defaults to true, but coloring needs a series
        /// to take the palette from.
        /// </summary>
        [Description("Use palette from referenced series for Y-axis coloring.")]
        public bool UsePalette
        {
            get
            {
                return m_bUsePalette;
            }
            set
            {
                m_bUsePalette = value;
                YPropertyChanged(this, this, 0, "");
            }
        }
        #endregion


        #region Properties (public) For Titles


        /// <summary>
        /// Assigning a new title disposes the old one unless it is the same instance, so callers
        /// must not keep using a replaced title; null is allowed and clears the title.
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
                _disposeTitle(value);
                YPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Units use the same AxisYTitle type as the title but are built by CreateUnits with their
        /// own defaults; replacement follows the same dispose-then-subscribe rule as Title.
        /// </summary>
        [Description("Axis units.")]
        public AxisYTitle Units
        {
            get
            {
                return m_units;
            }
            set
            {
                _disposeUnits(value);
                YPropertyChanged(this, this, 0, "");
            }
        }
        #endregion


        #region Properties (public) For YAxesLayout.Segmented


        /// <summary>
        /// The Y axis segment by index, when the YAxesLayout is "Segmented".
        /// </summary>
        [Description("Axis segment index. Used only with YAxesLayout Segmented.")]
        [DefaultValue(0)]
        public int SegmentIndex
        {
            get
            {
                return m_iSegmentIndex;
            }
            set
            {
                // _setSegmentIndex stores the index and resolves the segment object first, so
                // subscribers notified afterwards see the updated m_segment.
                _setSegmentIndex(value);
                YPropertyChanged(this, this, 0, "");
            }
        }
        #endregion

        #region Properties (public) For YAxisAutoPlacement.Explicit



        [DefaultValue(YAxisExplicitAutoPlacementSide.Left)]
        [Description("Axis automatic location, when YAxisAutoPlacement is Explicit.")]
        public YAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
        {
            get
            {
                return m_eExplicitAutoPlacementSide;
            }
            set
            {
                // Unlike the other setters, this one notifies only when the value actually
                // changes, and it sends code 1024 instead of 0.
                if(value != m_eExplicitAutoPlacementSide)
                {
                    m_eExplicitAutoPlacementSide = value;
                    YPropertyChanged(this, this, 1024, "");
                }
            }
        }
        #endregion

        #region Members

        /// <summary>
        /// Percentage of graph width used for placement; 0 is the default and also what Cache_Title
        /// snapshots and _restoreTitle puts back.
        /// </summary>
        internal double m_dPositionInPercents = 0;

        // Position offset shifts the axis by pixel count set.
        internal int m_iPositionOffset;
        /// <summary>
        /// Left is both the field default and the DefaultValue attribute on Alignment, keeping
        /// designer serialization consistent with a fresh axis.
        /// </summary>
        internal AlignmentHorizontal m_enumAlignment = AlignmentHorizontal.Left;
        /// <summary>
        /// Owned by the axis: created hidden in _createMiniScale, replaced via _disposeMiniScale,
        /// disposed in Dispose.
        /// </summary>
        internal MiniScale m_miniScale;
        /// <summary>
        /// Series references are excluded from serialization, so a deserialized axis has no palette
        /// series.
        /// </summary>
        [NonSerialized]
        internal PointLineSeriesBase m_paletteSeries;
        internal bool m_bUsePalette = true;
        /// <summary>
        /// Title and units are owned children; both are subscribed to this axis in YSubscribe and
        /// disposed together in Dispose.
        /// </summary>
        internal AxisYTitle m_title;
        internal AxisYTitle m_units;
        /// <summary>
        /// Raw index; it may be out of range, and GetGraphSegmentTopAndHeight then falls back to
        /// the last segment.
        /// </summary>
        internal int m_iSegmentIndex;
        /// <summary>
        /// Default enum value applies until the ExplicitAutoPlacementSide setter changes it.
        /// </summary>
        internal YAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide;


        #endregion Members

        #region Members for Render
        /// <summary>
        /// All render members below are NonSerialized: they describe the last layout and are
        /// rebuilt after loading; -1 marks the width as not yet measured.
        /// </summary>
        [NonSerialized]
        internal float m_fPreviousLabelWidth = -1;
        /// <summary>
        /// Set by the owner constructors and by YSubscribe; cleared in Dispose, after which
        /// conversions that need the view return their fallbacks.
        /// </summary>
        [NonSerialized]
        internal Views.ViewXY.ViewXY m_viewXY;
        /// <summary>
        /// Resolved segment for SegmentIndex; null when the index is outside the view's segment
        /// list.
        /// </summary>
        [NonSerialized]
        internal YAxisSegment m_segment;
        /// <summary>
        /// Cached bitmaps for the axis parts; FreeDrawData releases and nulls all four, so drawing
        /// code must tolerate null.
        /// </summary>
        [NonSerialized]
        internal AxisBitmap m_bitmapAxis;
        [NonSerialized]
        internal AxisBitmap m_bitmapAxisLabels;
        [NonSerialized]
        internal AxisBitmap m_bitmapAxisTitle;
        [NonSerialized]
        internal AxisBitmap m_bitmapAxisUnits;
        /// <summary>
        /// Bar clusters at the axis ends; the X-axis counterparts are read in CalculateSeriesMinMax
        /// to widen the range for horizontal bars.
        /// </summary>
        [NonSerialized]
        internal BarStackCluster m_barClusterAtMinimum;
        [NonSerialized]
        internal BarStackCluster m_barClusterAtMaximum;
        /// <summary>
        /// When present together with ByLocation grouping, GetBarsMinMaxOfThisYAxis sums stacked
        /// bars per cluster from this list instead of per value index.
        /// </summary>
        [NonSerialized]
        internal List<BarStackCluster> m_listBarStackClusters;
        /// <summary>
        /// Widths of the title and units, reset and recomputed on every
        /// AdjustWidthAndCalculateSegmentWidthFactor call.
        /// </summary>
        [NonSerialized]
        internal float m_fYTitleWidth;
        [NonSerialized]
        internal float m_fYUnitsWidth;
        [NonSerialized]
        internal float m_fGraphSaveBuffer;
        /// <summary>
        /// Together with a nonzero m_fGraphSegmentHeight this makes GetGraphSegmentTopAndHeight
        /// return the cached top and height; FreeDrawData clears it.
        /// </summary>
        [NonSerialized]
        internal bool m_bIsInSegment = false;
        [NonSerialized]
        internal float m_fGraphSegmentHeight;
        [NonSerialized]
        internal float m_fGraphSegmentTop;
        /// <summary>
        /// Cached result of GetDivisions; it counts as valid only while m_strLabelFormat is also
        /// non-null.
        /// </summary>
        [NonSerialized]
        internal double[] m_aCachedDivisions;
        /// <summary>
        /// The three cached format strings are what ClearCachedDivisions nulls; nulling
        /// m_strLabelFormat alone is enough to force GetDivisions to recompute.
        /// </summary>
        [NonSerialized]
        internal string m_strLabelFormat;
        [NonSerialized]
        internal string m_strLabelNumberFormat;
        [NonSerialized]
        internal string m_strLabelTimeFormat;
        /// <summary>
        /// Layout points for drawing the units text.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_aPointsUnits;
        #endregion

        // autoscale variables  
        [NonSerialized]
        private UI_Title m_originalTitle;
        /// <summary>
        /// True until Cache_Title takes a snapshot; Recover_Title sets it back so the next
        /// Cache_Title captures a fresh one.
        /// </summary>
        [NonSerialized]
        private bool m_bTitleNotCached = true;
        /// <summary>
        /// GetLabelsSize cache: the last computed width plus the font family, style, size,
        /// direction, value type and angle it was computed for.
        /// </summary>
        [NonSerialized]
        private int m_iLabelWidth = -1;
        [NonSerialized]
        private string m_sLabelStyle;
        [NonSerialized]
        private FontStyleFlags m_eLabelStyle;
        /// <summary>
        /// -1 cannot match a real font size, so the first GetLabelsSize call always recomputes.
        /// </summary>
        [NonSerialized]
        private float m_fLabelSize = -1;
        [NonSerialized]
        private int m_iLabelAngle = -1;
        /// <summary>
        /// DateTime is the starting key while InitializeAxisY sets the value type to Number, so the
        /// first comparison fails and forces measurement.
        /// </summary>
        [NonSerialized]
        private AxisValueType m_enumAxisValueType = AxisValueType.DateTime;
        /// <summary>
        /// Double.MaxValue never matches a real label angle, invalidating the cache key until the
        /// first measurement.
        /// </summary>
        [NonSerialized]
        private double m_dLabelAngle = Double.MaxValue;

        #region Constructor

        /// <summary>
        /// The constructor
        /// </summary>
        public AxisY()
        {
            // Creates a detached axis with no view; conversions that need the view return their
            // fallback values until YSubscribe links one.
            Construct();
        }

        /// <summary>
        /// The owner is passed to the base and kept in m_viewXY before Construct, so the title,
        /// units and mini scale are created with a view already linked.
        /// </summary>
        public AxisY(Views.ViewXY.ViewXY owner)
            : base(owner)
        {
            m_viewXY = owner;
            Construct();
        }

        public AxisY(Views.ViewXY.ViewXY owner, bool attachToView)
            : base(owner)
        {
            m_viewXY = owner;
            Construct();
            // Only with attachToView does the axis add itself to the view's Y-axis list; otherwise
            // the caller is responsible for inserting it.
            if (attachToView)
            {
                m_viewXY.m_listYAxes.Add(this);
            }
        }
        #endregion Constructor

        /// <summary>
        /// With disposing true the draw resources and the owned mini scale, title and units are
        /// disposed; the references are cleared in both modes before the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData();

                if (m_miniScale != null)
                {
                    m_miniScale.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_units != null)
                {
                    m_units.Dispose();
                }
            }

            // Clearing these after the child disposals keeps later calls from reaching disposed
            // objects through this axis.
            m_paletteSeries = null;
            m_title = null;
            m_units = null;
            m_viewXY = null;
            m_miniScale = null;
            m_sLabelStyle = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Any existing title is disposed before replacement, so calling this again does not leak
        /// the previous instance.
        /// </summary>
        protected virtual void CreateTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new AxisYTitle(this, TitleOwner.AxisY);
        }

        /// <summary>
        /// Units start hidden, horizontal, without shadow, aligned left and top, with placeholder
        /// text "(units)".
        /// </summary>
        protected virtual void CreateUnits()
        {
            if (m_units != null)
            {
                m_units.Dispose();
            }
            m_units = new AxisYTitle(this, TitleOwner.AxisUnits);
            m_units.m_bVisible = false;
            m_units.m_dAngle = 0;
            // The default units colour is written to both the runtime colour and the serialized
            // element colour, which OnDeserialized later uses to rebuild the runtime one.
            ChartTools.ConvertColorRGBAToColorUI(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_uiElementColor);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
            m_units.m_enumVertAlign = YAxisTitleAlignmentVertical.Top;
            m_units.m_strTitleText = "(units)";
        }


        /// <summary>
        /// After the base creates the nib, its size is overridden to 8 high by 3 wide for a
        /// vertical axis; nibSpaceMax in the width calculation reads this width.
        /// </summary>
        protected override void CreateScaleNib()
        {
            base.CreateScaleNib();
            m_scaleNib.m_size.m_dHeight = 8d;
            m_scaleNib.m_size.m_dWidth = 3d;
        }


        /// <summary>
        /// Replaces any existing mini scale and leaves the new one invisible, so the default axis
        /// shows no miniature scale.
        /// </summary>
        private void _createMiniScale()
        {
            if (m_miniScale != null)
            {
                m_miniScale.Dispose();
            }
            m_miniScale = new MiniScale(this);
            m_miniScale.m_bVisible = false; // hidden by default.
        }

        /// <summary>
        /// Runs after deserialization, when NonSerialized fields hold default values; the caches
        /// are set to their "unknown" sentinels so the first layout recomputes label widths.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Zero would look like a measured width, so -1 and the other sentinels are put back to
            // force remeasurement.
            m_fPreviousLabelWidth = -1;
            m_bTitleNotCached = true;
            m_iLabelWidth = -1;
            m_fLabelSize = -1;
            m_iLabelAngle = -1;
            m_eLabelStyle = FontStyleFlags.Regular;
            m_enumAxisValueType = AxisValueType.DateTime;
            m_dLabelAngle = Double.MaxValue;
            // The runtime colour is rebuilt from the serialized element colour, when a units
            // object was deserialized along with the axis.
            if (m_units != null)
            {
                m_units.m_colorUI = m_units.m_uiElementColor.ToColorUI();
            }
        }

        /// <summary> Link-up of controller and axis </summary>
        internal override bool YSubscribe(IChartNodeInt oSubscribedObject)
        {
            // The base subscription runs first; the children are then subscribed to this axis and
            // the results are OR-combined, so true from any of them yields true.
            bool bSubscribe = base.YSubscribe(oSubscribedObject);
            // The as-cast leaves m_viewXY null when the subscriber is not a ViewXY, which disables
            // the segment lookups and value conversions.
            m_viewXY = oSubscribedObject as Views.ViewXY.ViewXY;

            if (m_title != null)
            {
                bSubscribe |= m_title.YSubscribe(this);
            }
            if (m_units != null)
            {
                bSubscribe |= m_units.YSubscribe(this);
            }
            if (m_miniScale != null)
            {
                bSubscribe |= m_miniScale.YSubscribe(this);
            }

            return bSubscribe;
        }

        /// <summary> Property changed notifier. </summary>
        internal override void YPropertyChanged(object oSubscribedObject, object oUpdatedObject, UInt32 uiCode, string strDescription)
        {
            // Divisions and label formats depend on nearly every axis property, so they are
            // dropped before the base forwards the notification.
            ClearCachedDivisions();
            base.YPropertyChanged(oSubscribedObject, oUpdatedObject, uiCode, strDescription);
        }

        /// <summary>
        /// Disposes the current mini scale only when a different object replaces it, so assigning
        /// the same instance keeps it alive; the new one is subscribed to this axis.
        /// </summary>
        private void _disposeMiniScale(MiniScale newMiniScale)
        {
            if (m_miniScale != null && m_miniScale != newMiniScale)
            {
                m_miniScale.Dispose();
            }

            m_miniScale = newMiniScale;
            if (m_miniScale != null)
            {
                m_miniScale.YSubscribe(this);
            }
        }

        /// <summary>
        /// Same ownership rule as _disposeMiniScale, applied to the title.
        /// </summary>
        private void _disposeTitle(AxisYTitle newTitle)
        {
            if (m_title != null && m_title != newTitle)
            {
                m_title.Dispose();
            }

            m_title = newTitle;
            if (m_title != null)
            {
                m_title.YSubscribe(this);
            }
        }

        /// <summary>
        /// Same ownership rule as _disposeMiniScale, applied to the units text.
        /// </summary>
        private void _disposeUnits(AxisYTitle newUnits)
        {
            if (m_units != null && m_units != newUnits)
            {
                m_units.Dispose();
            }

            m_units = newUnits;
            if (m_units != null)
            {
                m_units.YSubscribe(this);
            }
        }

        /// <summary>
        /// The index is stored even when invalid, because the segment list may grow later; only
        /// m_segment depends on it being in range.
        /// </summary>
        private void _setSegmentIndex(int value)
        {
            m_iSegmentIndex = value;

            // Without a view or layout m_segment keeps its previous value; only the stored index
            // changes.
            if (m_viewXY != null && m_viewXY.m_axisLayout != null &&
                m_viewXY.m_axisLayout.m_listYAxisSegments != null)
            {
                // Example: with 3 segments, index 2 resolves to the third segment, while 3 or -1
                // sets m_segment to null.
                if(0 <= m_iSegmentIndex && m_iSegmentIndex < m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
                {
                    m_segment = m_viewXY.m_axisLayout.m_listYAxisSegments[m_iSegmentIndex];
                }
                else
                {
                    m_segment = null;
                }
            }
        }

        /// <summary>
        /// Computes the automatic division interval for the pixel height and then lets TickScale
        /// produce tick values between the axis minimum and maximum along with a label format.
        /// </summary>
        internal double[] GetAutoDivisions(float graphHeightPixels,
                                           out string fmt,
                                           LanneRen.TextMeasureHandler measureHandlerTemporal)
        {
            // The minor-tick count returned by GetAutoDivInterval is ignored here.
            int iMinorTicksPerMainTick = 1;// not used here.
            double divInterval = GetAutoDivInterval(graphHeightPixels, out iMinorTicksPerMainTick, measureHandlerTemporal);
            return TickScale(divInterval, m_dMinimum, m_dMaximum, out fmt);
        }

        /// <summary>
        /// Returns the pixel width needed by the widest of the first and last division labels after
        /// rotation, reusing the cached width while the font, value type and angle are unchanged.
        /// </summary>
        internal int GetLabelsSize(bool ignoreGraphWidth)
        {
            // The cached width is reused only while every stored key matches and the measured
            // label width from CalculateLabelSize is still positive; FreeDrawData resets that
            // width to -1.
            if (
                m_sLabelStyle == m_libFontStyle.FontFamilyName &&
                m_iLabelAngle == m_libFontStyle.Direction &&
                m_fLabelSize == m_libFontStyle.Size &&
                m_eLabelStyle == m_libFontStyle.Style &&
                m_enumAxisValueType == m_valueType &&
                m_dLabelAngle == m_dLabelsAngle &&
                0.0f < m_fLabelWidth
                )
            {
                // no need to recalculate width here.
                return m_iLabelWidth;
            }

            // With no chart view, no m_rd, or, unless ignoreGraphWidth, no graph fill, a fixed 20
            // is returned and the cache key is not updated, so the next call tries again.
            if (m_attachedChartView is null)
            {
                return 20;
            }
            if (m_attachedChartView.m_rd == null)
            {
                return 20;
            }
            if (!ignoreGraphWidth && m_attachedChartView.m_graphViewFill == null)
            {
                return 20;
            }

            string max = "";
            string min = "";

            float fSegmentTop, fSegmentHeight;
            // Division computation needs the segment height, which decides how many auto divisions
            // fit.
            GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
            string fmtTemp = DefaultSettings.NumFormat;
            string dateTimeFormat = m_strLabelsTimeFormat;
            string numberFormat = m_strLabelsNumberFormat;

            // A negative width means not yet measured; CalculateLabelSize fills it using the chart
            // view's MeasureString.
            if (m_fLabelWidth < 0)
            {
                CalculateLabelSize(ref m_fLabelWidth, fSegmentHeight, m_attachedChartView.MeasureString);
            }

            // Calculate divs. Store the number format if autoformat is enabled.
            double[] affTemp = GetDivisions(fSegmentHeight, ref numberFormat, ref dateTimeFormat, ref fmtTemp, m_attachedChartView.MeasureString);
            // Only the first and last divisions are formatted, on the assumption that the extreme
            // values produce the widest labels.
            if (affTemp != null && affTemp.Length > 0)
            {
                // affTemp[0] feeds min and the last element feeds max; both strings are compared
                // by length later, so the naming does not affect the result.
                double dMax = affTemp[0];
                double dMin = affTemp[affTemp.Length - 1];

                // In the Number branch and in the final else branch, both sides of the auto-format
                // test make the same FormatAxisValue call.
                if (m_valueType == AxisValueType.Number)
                {
                    if (m_bAutoFormatLabels == true)
                    {
                        max = FormatAxisValue(dMin, dateTimeFormat, numberFormat, true);
                        min = FormatAxisValue(dMax, dateTimeFormat, numberFormat, true);
                    }
                    else
                    {
                        max = FormatAxisValue(dMin, dateTimeFormat, numberFormat, true);
                        min = FormatAxisValue(dMax, dateTimeFormat, numberFormat, true);
                    }
                }
                else if (
                    m_valueType == AxisValueType.Time ||
                    m_valueType == AxisValueType.DateTime
                    )
                {
                    // Time values are seconds; they are turned into a DateTime counted from year 1
                    // and formatted with the time format, and negatives are formatted by magnitude
                    // with a leading minus, e.g. -90 gives "-" plus the text for 00:01:30.
                    if (dMin >= 0)
                    {
                        DateTime d = DateTime.MaxValue;
                        try
                        {
                            // TimeSpan.FromSeconds or the DateTime constructor throws for
                            // out-of-range values; the empty catch leaves DateTime.MaxValue, which
                            // is then formatted instead.
                            TimeSpan ts = TimeSpan.FromSeconds(dMin);
                            d = new DateTime(ts.Ticks);
                        }
                        catch (Exception)
                        {
                        }
                        max = d.ToString(dateTimeFormat);
                    }
                    else
                    {
                        DateTime d = DateTime.MaxValue;
                        try
                        {
                            TimeSpan ts = TimeSpan.FromSeconds(-dMin);
                            d = new DateTime(ts.Ticks);
                        }
                        catch (Exception)
                        {
                        }
                        max = "-" + d.ToString(dateTimeFormat);
                    }
                    if (dMax >= 0)
                    {
                        DateTime d = DateTime.MaxValue;
                        try
                        {
                            TimeSpan ts = TimeSpan.FromSeconds(dMax);
                            d = new DateTime(ts.Ticks);
                        }
                        catch (Exception)
                        {
                        }
                        min = d.ToString(dateTimeFormat);
                    }
                    else
                    {
                        DateTime d = DateTime.MaxValue;
                        try
                        {
                            TimeSpan ts = TimeSpan.FromSeconds(-dMax);
                            d = new DateTime(ts.Ticks);
                        }
                        catch (Exception)
                        {
                        }
                        min = "-" + d.ToString(dateTimeFormat);
                    }
                }
                else
                {
                    if (m_bAutoFormatLabels == true)
                    {
                        max = FormatAxisValue(dMin, dateTimeFormat, numberFormat, true);
                        min = FormatAxisValue(dMax, dateTimeFormat, numberFormat, true);
                    }
                    else
                    {
                        max = FormatAxisValue(dMin, dateTimeFormat, numberFormat, true);
                        min = FormatAxisValue(dMax, dateTimeFormat, numberFormat, true);
                    }
                }
            }


            // An empty max means there were no divisions, and the width becomes 0.
            if (!string.IsNullOrEmpty(max))
            {
                SharpDX.Vector2 rotationCenterPoint = new SharpDX.Vector2(0, 1);
                string temp = max;// As we need the longer string later

                // The longer string by character count is measured; with proportional fonts it is
                // treated as the wider one.
                if (min.Length > temp.Length)
                {
                    temp = min;
                }

                // Rotation around (0,1) turns the measured box into the horizontal extent the
                // rotated text occupies; Math.Ceiling then rounds it up to whole pixels.
                float fMax_RotatedLength = TextRotation.GetRotatedWidth(m_attachedChartView.MeasureString(temp, m_libFontStyle), m_dLabelsAngle, rotationCenterPoint);

                m_iLabelWidth = (int)Math.Ceiling(fMax_RotatedLength);
            }
            else
            {
                m_iLabelWidth = 0;
            }

            // The key is stored after the width so the next call with the same font and angle hits
            // the cache.
            m_sLabelStyle = m_libFontStyle.FontFamilyName;
            m_eLabelStyle = m_libFontStyle.Style;
            m_fLabelSize = m_libFontStyle.Size;
            m_iLabelAngle = (int)m_libFontStyle.Direction;
            m_enumAxisValueType = m_valueType;
            m_dLabelAngle = m_dLabelsAngle;

            return m_iLabelWidth;
        }

        /// <summary>
        /// Derives a tick interval from how many label-sized slots fit into the segment height,
        /// caching the label size in m_iAutoDivLabelSize so measurement happens once.
        /// </summary>
        internal double GetAutoDivInterval(float fSegmentHeight, out int iDivCount, LanneRen.TextMeasureHandler measureHandler)
        {
            int iCount;
            double dInterval;
            // The label size is measured only while the cached value is zero or negative; the
            // GetAutoFormat result is not used afterwards.
            if (m_iAutoDivLabelSize <= 0)
            {
                string format = "";
                double dDummy = 0;
                GetAutoFormat((m_dMaximum - m_dMinimum) / m_iGridDivCount, ref format, ref dDummy, double.NaN);
                RectangleRD maxSize = measureHandler(m_dMaximum.ToString(m_strLabelsNumberFormat), m_libFontStyle);
                RectangleRD minSize = measureHandler(m_dMinimum.ToString(m_strLabelsNumberFormat), m_libFontStyle);
                float fSize = 0;
                // The taller of the maximum and minimum labels is chosen, ties going to the
                // minimum, and its rotated width becomes the slot size.
                if (minSize.Height < maxSize.Height)
                {
                    fSize = TextRotation.GetRotatedWidth(maxSize, m_dLabelsAngle, new SharpDX.Vector2(0, 1));
                }
                else
                {
                    fSize = TextRotation.GetRotatedWidth(minSize, m_dLabelsAngle, new SharpDX.Vector2(0, 1));
                }
                m_iAutoDivLabelSize = (int)Math.Ceiling(fSize);
            }

            // Each slot is the label size plus a percentage gap: height 400, size 16 and 25%
            // spacing give 400 / 20 = 20 divisions.
            iCount = (int)(fSegmentHeight / (m_iAutoDivLabelSize * (100d + m_dAutoDivSpacePercent) / 100d));
            // With one division or fewer the whole range is a single interval, which avoids a zero
            // divisor.
            if (iCount <= 1)
            {
                dInterval = m_dMaximum - m_dMinimum;
            }
            else
            {
                dInterval = (m_dMaximum - m_dMinimum) / iCount;
            }
            // The interval is made positive and never smaller than m_cdDIT, so a reversed or zero
            // range still yields a usable step.
            dInterval = Math.Max(Math.Abs(dInterval), m_cdDIT);

            iDivCount = iCount;
            // One extra division is counted when the maximum falls on an interval boundary: range
            // 0..100 with interval 5 gives 100 % 5 = 0, so 20 becomes 21.
            if (m_dMaximum % dInterval <= m_cdDIT)
            {
                iDivCount = iDivCount + 1;
            }
            return dInterval;
        }

        /// <summary>
        /// Public entry point: the coordinate is converted from device-independent units to pixels
        /// first unless useDIP is false.
        /// </summary>
        public bool CoordToValue(float coordY, out double value, bool useDIP = true)
        {
            return CoordToValueChart(useDIP ? Extensions.Extensions.DipToPx(coordY, false) : coordY, out value);
        }

        /// <summary>
        /// Returns false with value 0 when either the view or the chart view is missing; otherwise
        /// it inverts the mapping over the current segment.
        /// </summary>
        internal bool CoordToValueChart(float coordY, out double value)
        {
            if (m_viewXY != null && m_attachedChartView is not null)
            {
                float fSegmentTop, fSegmentHeight;
                GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

                value = ValueToCoordChart_Inverse(coordY, fSegmentTop, fSegmentHeight);

                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// Returns true unconditionally; the segment is resolved once and applied to every
        /// coordinate in the batch.
        /// </summary>
        public bool CoordsToValues(float[] coordsY, out double[] values, bool useDIP = true)
        {
            float fSegmentTop, fSegmentHeight;
            GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

            values = CoordsToValuesChart(coordsY, fSegmentTop, fSegmentHeight, useDIP);
            return true;
        }

        /// <summary>
        /// Variant for callers that already hold the segment top and height, so the segment lookup
        /// is not repeated per point.
        /// </summary>
        internal double CoordToValueChart(float dpiChartCoordY, float dpiSegmentTop, float dpiSegmentHeight)
        {
            return ValueToCoordChart_Inverse(dpiChartCoordY, dpiSegmentTop, dpiSegmentHeight);
        }

        /// <summary>
        /// from value to pixel
        /// </summary>
        /// <param name="chartRelatedValue">Value in axis units</param>
        /// <returns>pixel value</returns>
        internal float ValueToCoordChart(double chartRelatedValue, float dpiSegmentTop, float dpiSegmentHeight)
        {
            // Maps a value to a pixel row within the given band, bottom-up unless reversed: top
            // 10, height 101, range 0..50 gives 2 px per unit, so 0 maps to 110 and 50 to 10.
            double dRng = 0;
            if (m_scaleType == ScaleType.Linear)
            {
                // A zero-width range leaves the scale at 0, so every value maps to the
                // range-minimum end of the band.
                if (m_dMaximum - m_dMinimum != 0)
                {
                    dRng = (dpiSegmentHeight - 1) / (m_dMaximum - m_dMinimum);
                }

                // Reversed linear axes measure from the segment top, placing the minimum at the
                // top row.
                if (m_bReversed)
                {
                    return dpiSegmentTop - (float)((chartRelatedValue - m_dMinimum) * (-dRng));
                }
                else
                {
                    return dpiSegmentTop + dpiSegmentHeight - 1 - (float)((chartRelatedValue - m_dMinimum) * dRng);
                }
            }

            // For logarithmic scales the position comes from GetLogValue placed between
            // m_dSubscaleBegin and m_dSubscaleEnd, which the inverse treats as exponents of
            // m_dLogBase.
            if (m_bReversed)
            {
                return dpiSegmentTop + (float)((GetLogValue(chartRelatedValue) - m_dSubscaleBegin) * (dpiSegmentHeight - 1) / (m_dSubscaleEnd - m_dSubscaleBegin));
            }
            else
            {
                return dpiSegmentTop + dpiSegmentHeight - 1 - (float)((GetLogValue(chartRelatedValue) - m_dSubscaleBegin) * (dpiSegmentHeight - 1) / (m_dSubscaleEnd - m_dSubscaleBegin));
            }
        }

        /// <summary>
        /// Batch form of ValueToCoordChart; a null input returns null, and with isDip each result
        /// is divided by DpiHelper.DpiXFactor to give device-independent units.
        /// </summary>
        internal float[] ValuesToCoordsChart(double[] values, float fSegmentTop, float fSegmentHeight, bool isDip = false)
        {
            if (values == null)
            {
                return null;
            }

            int i_count = values.Length;
            float[] retVal = new float[i_count];
            double dRng = 0;
            // The scale and the linear factor are computed once outside the loops so each branch
            // does only arithmetic per element.
            float scale = isDip ? DpiHelper.DpiXFactor : 1f;

            if (m_scaleType == ScaleType.Linear)
            {
                if (m_dMaximum - m_dMinimum != 0)
                {
                    dRng = (fSegmentHeight - 1) / (m_dMaximum - m_dMinimum);
                }

                if (m_bReversed)
                {
                    for (int i = 0; i < i_count; i++)
                    {
                        retVal[i] = (fSegmentTop - (float)((values[i] - m_dMinimum) * (-dRng))) / scale;
                    }
                }
                else
                {
                    for (int i = 0; i < i_count; i++)
                    {
                        retVal[i] = (fSegmentTop + fSegmentHeight - 1 - (float)((values[i] - m_dMinimum) * dRng)) / scale;
                    }
                }
            }
            else if (m_bReversed)
            {
                for (int i = 0; i < i_count; i++)
                {
                    retVal[i] = (fSegmentTop + (float)((GetLogValue(values[i]) - m_dSubscaleBegin) * (fSegmentHeight - 1) / (m_dSubscaleEnd - m_dSubscaleBegin))) / scale;
                }
            }
            else
            {
                for (int i = 0; i < i_count; i++)
                {
                    retVal[i] = (fSegmentTop + fSegmentHeight - 1 - (float)((GetLogValue(values[i]) - m_dSubscaleBegin) * (fSegmentHeight - 1) / (m_dSubscaleEnd - m_dSubscaleBegin))) / scale;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Resolves the pixel band for this axis: a cached band, the assigned segment in Segmented
        /// layout, the axis's own stack slot in Stacked layout, or the whole graph.
        /// </summary>
        public bool GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight)
        {
            // Cached values are reused only when flagged valid and the height is nonzero, so a
            // zero-height result is always recomputed.
            if (m_bIsInSegment && 0 != m_fGraphSegmentHeight)
            {
                segmentTop = m_fGraphSegmentTop;
                segmentHeight = m_fGraphSegmentHeight;
                return true;
            }
            segmentTop = 0;
            segmentHeight = 0;

            if (m_viewXY != null)
            {
                // Reads the segment count only when a layout exists; a Segmented layout with no
                // segments falls through to the graph segment info.
                int iNumberOfYAxes = m_viewXY.m_axisLayout != null ? m_viewXY.m_axisLayout.m_listYAxisSegments.Count : 0;

                if (
                    m_viewXY.m_axisLayout != null &&
                    m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented &&
                    0 < iNumberOfYAxes)
                {
                    int iSegmentIndex = m_iSegmentIndex;
                    // An out-of-range index falls back to the last segment, e.g. index 5 with 3
                    // segments uses segment 2.
                    if (iSegmentIndex < 0 || iNumberOfYAxes <= iSegmentIndex)
                    {
                        iSegmentIndex = iNumberOfYAxes - 1;
                    }

                    segmentTop = m_fGraphSegmentTop = m_viewXY.m_axisLayout.m_listYAxisSegments[iSegmentIndex].m_top;
                    segmentHeight = m_fGraphSegmentHeight = m_viewXY.m_axisLayout.m_listYAxisSegments[iSegmentIndex].m_height;
                    // The cache is marked valid only when the own index was used, so a fallback
                    // result is computed again on the next call.
                    m_bIsInSegment = (iSegmentIndex == m_iSegmentIndex);

                    return true;
                }

                // Without graph segment info there is no band; the outputs stay 0 and false is
                // returned.
                GraphSegmentInfo aGraphInfo = m_viewXY.m_graphSegmentInfo;
                if (aGraphInfo == null) { return false; }

                int iAxisScaleIndex = 0;
                if(m_viewXY.m_axisLayout != null &&
                    m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
                {
                    // In Stacked layout the axis's position in the view's Y-axis list picks its
                    // band; an axis not in the list gets -1 and the method returns false.
                    iAxisScaleIndex = 
                        (m_viewXY.m_listYAxes != null) ?
                        m_viewXY.m_listYAxes.IndexOf(this) :
                        -1;

                }
                
                if (0 <= iAxisScaleIndex)
                {
                    segmentTop = aGraphInfo.FirstSegmentTop;
                    segmentHeight = aGraphInfo.GraphHeight;

                    // With one segment, or an index beyond the segment count, the whole graph
                    // height is used from FirstSegmentTop.
                    if (1 < aGraphInfo.SegmentCount &&
                        iAxisScaleIndex < aGraphInfo.SegmentCount
                        )
                    {
                        segmentTop = aGraphInfo.SegmentTops[iAxisScaleIndex];
                        // The height is the distance between the segment's bottom and top entries.
                        segmentHeight = aGraphInfo.SegmentBottoms[iAxisScaleIndex] - segmentTop;
                    }

                    m_fGraphSegmentTop = segmentTop;
                    m_fGraphSegmentHeight = segmentHeight;
                    m_bIsInSegment = true;

                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Automatically fits the axis scale to full fit all series data with given percentage
        /// margins.
        /// </summary>
        public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
        {
            // BeginUpdate and EndUpdate are called only when the view reports ready, so the pair
            // stays balanced; scaleChanged reports whether either bound moved by more than
            // m_cdDIT.
            scaleChanged = false;
            if (m_attachedChartView.IsReady(false))
            {
                m_attachedChartView.BeginUpdate();
            }

            bool limited = false;
            double maximum = 0;
            double minimum = 0;
            FitScale(false,
                marginPercents,
                0,
                out scaleChanged,
                thorough,
                ignoreLogZeros,
                limited,
                minimum,
                maximum);

            if (m_attachedChartView.IsReady(false))
            {
                m_attachedChartView.EndUpdate(true);
            }
        }

        /// <summary>
        /// Automatically fits the axis scale to full fit all series data with given percentage
        /// margins.
        /// </summary>
        public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros, double limitMinimum, double limitMaximum)
        {
            // Same as the overload above, but the fitted range, margins included, is clamped to
            // limitMinimum and limitMaximum.
            scaleChanged = false;
            if (m_attachedChartView.IsReady(false))
            {
                m_attachedChartView.BeginUpdate();
            }

            bool limited = true;
            double maximum = limitMaximum;
            double minimum = limitMinimum;
            FitScale(
                false,
                marginPercents,
                0,
                out scaleChanged,
                thorough,
                ignoreLogZeros,
                limited,
                minimum,
                maximum);

            if (m_attachedChartView.IsReady(false))
            {
                m_attachedChartView.EndUpdate(true);
            }
        }

        /// <summary>
        /// Automatically fits the axis scale to full fit all series data with given pixel margins.
        /// </summary>
        /// <param name="marginPixels">The margins in pixels</param>
        /// <param name="scaleChanged">Is scale changed</param>
        public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
        {
            // Pixel-margin fit: returns with scaleChanged false when no chart view is attached;
            // otherwise updates are batched between BeginUpdate and EndUpdate.
            scaleChanged = false;
            if (m_attachedChartView is null) { return; }
            m_attachedChartView.BeginUpdate();
            bool limited = false;
            double maximum = 0;
            double minimum = 0;

            FitScale(
                true,
                0,
                marginPixels,
                out scaleChanged,
                thorough,
                ignoreLogZeros,
                limited,
                minimum,
                maximum);

            m_attachedChartView.EndUpdate(true);
        }

        /// <summary>
        /// Automatically fits the axis scale to full fit all series data with given pixel margins.
        /// </summary>
        /// <param name="marginPixels">The margins in pixels per Y axis.</param>
        /// <param name="scaleChanged">Is scale changed</param>
        /// <param name="limitMinimum">Minimum value of the axis [axis units]</param>
        /// <param name="limitMaximum">Maximum value of the axis [axis units]</param>
        public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros, double limitMinimum, double limitMaximum)
        {
            // Pixel-margin fit with limits; the clamp applies to the data range before the pixel
            // margins are applied by zooming.
            scaleChanged = false;
            if (m_attachedChartView is null) { return; }
            m_attachedChartView.BeginUpdate();
            bool limited = true;
            double maximum = limitMaximum;
            double minimum = limitMinimum;

            FitScale(
                true,
                0,
                marginPixels,
                out scaleChanged,
                thorough,
                ignoreLogZeros,
                limited,
                minimum,
                maximum);

            m_attachedChartView.EndUpdate(true);
        }

        /// <summary>
        /// Gets the minimum and maximum values of the series attached to the axis.
        /// </summary>
        /// <param name="minimum">Minimum value</param>
        /// <param name="maximum">Maximum value</param>
        /// <returns>Boolean stating if minimum and maximum values were found.</returns>
        public bool GetSeriesMinMax(out double minimum, out double maximum)
        {
            // Public query that always rescans data over the X range and, passing false for
            // thorough, includes invisible series and those excluded from auto fit.
            return CalculateSeriesMinMax(out minimum, out maximum, true, false, false, 0, 0, false);
        }

        /// <summary>
        /// Collects Y extents from every series bound to this axis plus bar extents, returning
        /// false when nothing contributed; the limit parameters are not read here.
        /// </summary>
        internal bool CalculateSeriesMinMax(out double minimum, out double maximum, bool regularFit, bool ignoreLogZeros,
            bool limited, double limitMin, double limitMax, bool thorough)
        {
            minimum = 0;
            maximum = 0;

            bool ignoreZeros = false;
            // Logarithmic axes that ignore zeros always rescan, because cached statistics may
            // include the zero values.
            if (m_scaleType == ScaleType.Logarithmic & ignoreLogZeros)
            {
                ignoreZeros = true;
                regularFit = true;
            }

            // Without a view there are no series to query and the outputs stay 0.
            if (m_viewXY == null) { return false; }

            IList<SeriesBaseXY> series = m_viewXY.GetSeriesOfAxisY(this);
            int iSeries = series.Count;
            // One slot per series; each slot starts with HasValues false, so series that are
            // skipped do not take part in the merge.
            MinMax[] serMinMaxes = new MinMax[iSeries];
            bool bBars = false;

            // Each parallel iteration writes only its own slot, so no locking is needed; the merge
            // runs afterwards on one thread.
            System.Threading.Tasks.Parallel.For(0, iSeries, ParallelSettings.Options,
                (iIndex) =>
                {
                    SeriesBaseXY s = series[iIndex];

                    // With thorough, hidden series and those marked out of auto fit are skipped;
                    // series missing either axis are always skipped.
                    if (thorough && !s.m_bVisible)
                        return;

                    if (thorough && !s.m_bIncludeInAutoFit)
                        return;

                    if (s.m_axisX == null || s.m_axisY == null)
                        return;

                    // The first matching type test wins, so a series type that also derives from a
                    // later tested type is handled here.
                    if (s is HighLowSeriesBase)
                    {
                        HighLowSeriesBase si = (HighLowSeriesBase)s;

                        // A fresh scan over the X axis range is used when regularFit is set or the
                        // cached statistics are invalid; otherwise the cached visible Y range is
                        // used.
                        if (regularFit || !si.m_stat.StatDataValid)
                        {
                            double min;
                            double max;
                            double fitRangeMax = si.m_axisX.m_dMaximum;

                            if (si.GetMinMaxFromXRange(out min, out max, si.m_axisX.m_dMinimum,
                                fitRangeMax, ignoreZeros))
                            {
                                serMinMaxes[iIndex].Max = max;
                                serMinMaxes[iIndex].Min = min;
                                serMinMaxes[iIndex].HasValues = true;
                            }

                            // For area series the lower bound becomes the base value, so the fill
                            // down to the baseline stays in view.
                            if (s is AreaSeries)
                            {
                                serMinMaxes[iIndex].Min = (s as AreaSeries).m_dBaseValue;
                            }
                        }
                        else
                        {
                            if (si.m_stat.StatDataValid)
                            {
                                serMinMaxes[iIndex].Max = si.m_stat.VisibleYMax;
                                serMinMaxes[iIndex].Min = si.m_stat.VisibleYMin;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                    }
                    else if (s is PointLineSeriesBase)
                    {
                        PointLineSeriesBase si = (PointLineSeriesBase)s;

                        if (regularFit || !si.m_stat.StatDataValid)
                        {
                            double min;
                            double max;
                            double fitRangeMax = si.m_axisX.m_dMaximum;
                            // In sweeping mode the fit range is extended by one extra X span, e.g.
                            // X 0..10 is scanned over 0..20, so the sweeping extra segment is
                            // included.
                            if (si.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                            {
                                // add the sweeping extra segment
                                fitRangeMax = fitRangeMax + (si.m_axisX.m_dMaximum - si.m_axisX.m_dMinimum);
                            }

                            // With data breaking enabled, the break marker value is excluded from
                            // the scan instead of zeros.
                            if (si.DataBreaking.Enabled)
                            {
                                if (si.GetMinMaxFromXRangeIgnoreValue(out min, out max, si.m_axisX.m_dMinimum,
                                        fitRangeMax, si.DataBreaking.m_dValue))
                                {
                                    serMinMaxes[iIndex].Max = max;
                                    serMinMaxes[iIndex].Min = min;
                                    serMinMaxes[iIndex].HasValues = true;
                                }
                            }
                            else if (si.GetMinMaxFromXRange(out min, out max, si.m_axisX.m_dMinimum,
                                fitRangeMax, ignoreZeros))
                            {
                                serMinMaxes[iIndex].Max = max;
                                serMinMaxes[iIndex].Min = min;
                                serMinMaxes[iIndex].HasValues = true;
                            }

                        }
                        else
                        {
                            if (si.m_stat.StatDataValid)
                            {
                                serMinMaxes[iIndex].Max = si.m_stat.VisibleYMax;
                                serMinMaxes[iIndex].Min = si.m_stat.VisibleYMin;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                    }
                    else if (s is BlockSeriesBase)
                    {
                        BlockSeriesBase si = (BlockSeriesBase)s;

                        double fitRangeMax = si.m_axisX.m_dMaximum;
                        if (si.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                        {
                            // add the sweeping extra segment
                            fitRangeMax = fitRangeMax + (si.m_axisX.m_dMaximum - si.m_axisX.m_dMinimum);
                        }

                        // Block series also rescan when the cached X window differs from the
                        // current one, since their cache records which window it covers.
                        if (regularFit || !si.m_diDataRange.StatDataValid
                        || si.m_diDataRange.VisibleXMin != si.m_axisX.m_dMinimum
                        || si.m_diDataRange.VisibleXMax != fitRangeMax)
                        {
                            double min;
                            double max;
                            if (si.GetMinMaxFromXRange(out min, out max, si.m_axisX.m_dMinimum,
                                fitRangeMax, ignoreZeros))
                            {
                                // The series offset shifts the scanned values, so the reported
                                // range matches where the blocks are drawn.
                                min += si.m_dOffset;
                                max += si.m_dOffset;

                                serMinMaxes[iIndex].Max = max;
                                serMinMaxes[iIndex].Min = min;
                                serMinMaxes[iIndex].HasValues = true;

                                // The offset result is written back to the series cache with its X
                                // window, so a later non-regular fit over the same window reuses
                                // it.
                                si.m_diDataRange.VisibleYMax = max;
                                si.m_diDataRange.VisibleYMin = min;
                                si.m_diDataRange.VisibleXMin = si.m_axisX.m_dMinimum;
                                si.m_diDataRange.VisibleXMax = fitRangeMax;
                                si.m_diDataRange.StatDataValid = true;
                            }
                        }
                        else
                        {
                            if (si.m_diDataRange.StatDataValid)
                            {
                                serMinMaxes[iIndex].Max = si.m_diDataRange.VisibleYMax;
                                serMinMaxes[iIndex].Min = si.m_diDataRange.VisibleYMin;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                    }
                    else if (s is IntensityGridSeries)
                    {
                        IntensityGridSeries si = (IntensityGridSeries)s;
                        // Intensity grids report their Y extent directly; with ignoreZeros a zero
                        // bound is not written, leaving the slot's default of 0.
                        if (!ignoreZeros || si.m_dYMax != 0)
                        {
                            serMinMaxes[iIndex].Max = si.m_dYMax;
                        }

                        if (!ignoreZeros || si.m_dYMin != 0)
                        {
                            serMinMaxes[iIndex].Min = si.m_dYMin;
                        }

                        serMinMaxes[iIndex].HasValues = true;
                    }
                    else if (s is IntensityMeshSeries)
                    {

                        double minX, maxX;
                        double minY, maxY;
                        double minZ, maxZ;

                        // Mesh extents come from the mesh's own min/max query; only the Y pair is
                        // used, and a failed query leaves the slot unused.
                        if (((IntensityMeshSeries)s).GetMinimumsAndMaximums(out minX, out maxX,
                            out minY, out maxY, out minZ, out maxZ))
                        {
                            if (!ignoreZeros || minY != 0)
                            {
                                serMinMaxes[iIndex].Min = minY;
                            }

                            if (!ignoreZeros || maxY != 0)
                            {
                                serMinMaxes[iIndex].Max = maxY;
                            }
                            serMinMaxes[iIndex].HasValues = true;
                        }
                    }
                    else if (s is StockSeries)
                    {
                        StockSeries si = (StockSeries)s;

                        if (regularFit || !si.m_stat.StatDataValid)
                        {
                            double min;
                            double max;
                            double fitRangeMax = si.m_axisX.m_dMaximum;

                            if (si.GetMinMaxFromXRange(out min, out max, si.m_axisX.m_dMinimum,
                                fitRangeMax, ignoreZeros))
                            {
                                serMinMaxes[iIndex].Max = max;
                                serMinMaxes[iIndex].Min = min;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                        else
                        {
                            if (si.m_stat.StatDataValid)
                            {
                                serMinMaxes[iIndex].Max = si.m_stat.VisibleYMax;
                                serMinMaxes[iIndex].Min = si.m_stat.VisibleYMin;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                    }
                    else if (s is PolygonSeries)
                    {
                        PolygonSeries si = (PolygonSeries)s;
                        // Polygon and line collection series query the Y range inside the current
                        // X range, falling back to cached statistics when fresh scanning is not
                        // required.
                        if (regularFit || !si.m_diDataRange.StatDataValid)
                        {
                            double min;
                            double max;
                            bool res = si.GetYRangeInXRange(out min, out max, s.m_axisX.m_dMinimum, s.m_axisX.m_dMaximum, ignoreZeros);
                            if (res)
                            {
                                serMinMaxes[iIndex].Max = max;
                                serMinMaxes[iIndex].Min = min;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                        else
                        {
                            if (si.m_diDataRange.StatDataValid)
                            {
                                serMinMaxes[iIndex].Max = si.m_diDataRange.VisibleYMax;
                                serMinMaxes[iIndex].Min = si.m_diDataRange.VisibleYMin;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                    }
                    else if (s is LineCollection)
                    {
                        LineCollection si = (LineCollection)s;
                        if (regularFit || !si.m_stat.StatDataValid)
                        {
                            double min;
                            double max;
                            bool res = si.GetYRangeInXRange(out min, out max, s.m_axisX.m_dMinimum, s.m_axisX.m_dMaximum, ignoreZeros);
                            if (res)
                            {
                                serMinMaxes[iIndex].Max = max;
                                serMinMaxes[iIndex].Min = min;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                        else
                        {
                            if (si.m_stat.StatDataValid)
                            {
                                serMinMaxes[iIndex].Max = si.m_stat.VisibleYMax;
                                serMinMaxes[iIndex].Min = si.m_stat.VisibleYMin;
                                serMinMaxes[iIndex].HasValues = true;
                            }
                        }
                    }
                    else if (s is ConstantLine)
                    {
                        // A constant line contributes its single value as both bounds, so alone it
                        // makes minimum equal maximum and triggers the widening below.
                        double val = ((ConstantLine)s).m_dValue;
                        if (!ignoreZeros || val != 0)
                        {
                            serMinMaxes[iIndex].Max = val;
                            serMinMaxes[iIndex].Min = val;
                            serMinMaxes[iIndex].HasValues = true;
                        }
                    }
                }
            );

            // Sentinels that any real bar value replaces; if none do, the final check returns
            // false.
            double dBarMaximum = double.MinValue;
            double dBarMinimum = double.MaxValue;

            if (m_viewXY.m_listBarSeries != null && m_viewXY.m_listBarSeries.Count > 0)
            {
                // Vertical bars stand along this axis, so their value extents come from
                // GetBarsMinMaxOfThisYAxis.
                if (m_viewXY.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                {
                    if (GetBarsMinMaxOfThisYAxis(out dBarMinimum, out dBarMaximum, ignoreZeros))
                    {
                        bBars = true;
                    }
                }
                else
                {
                    // For horizontal bars, bar locations from all visible bar series in the view
                    // become the range, and bBars is set even if none are visible.
                    bBars = true;

                    if (m_attachedChartView.m_viewXY.m_listBarSeries != null)
                    {
                        foreach (BarSeries bar in m_attachedChartView.m_viewXY.m_listBarSeries)
                        {
                            if (bar.m_bVisible)
                            {
                                foreach (BarSeriesValue barValue in bar.m_aValues)
                                {
                                    if (barValue.Location < dBarMinimum)
                                    {
                                        dBarMinimum = barValue.Location;
                                    }
                                    if (dBarMaximum < barValue.Location)
                                    {
                                        dBarMaximum = barValue.Location;
                                    }
                                }
                            }
                        }
                    }

                    // The widest clusters at each X-axis end are measured so the range can be
                    // widened by their pixel width.
                    int iMinSideWidth = 0;
                    int iMaxSideWidth = 0;
                    BarViewOptions barOptions = m_attachedChartView.m_viewXY.m_barViewOptions;

                    if (m_attachedChartView.m_viewXY.m_listXAxes != null)
                    {
                        foreach (AxisX axisX in m_attachedChartView.m_viewXY.m_listXAxes)
                        {
                            bool bHasBars = false;
                            foreach (SeriesBaseXY s in m_attachedChartView.m_viewXY.GetSeriesOfAxisX(axisX))
                            {
                                if (s is BarSeries && s.m_bVisible)
                                {
                                    bHasBars = true;
                                    break;
                                }
                            }

                            if (bHasBars)
                            {
                                if (axisX.m_barClusterAtMinimum != null)
                                {
                                    int iWidth = 0;
                                    // In Overlap stacking each extra value in a cluster adds one
                                    // bar spacing to the cluster width, e.g. width 20, 3 values,
                                    // spacing 4 gives 28.
                                    if (barOptions.m_enumStacking == BarsStacking.Overlap)
                                    {
                                        iWidth = axisX.m_barClusterAtMinimum.m_iWidth + (axisX.m_barClusterAtMinimum.m_listValues.Count - 1) * barOptions.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        iWidth = axisX.m_barClusterAtMinimum.m_iWidth;
                                    }
                                    if (iWidth > iMinSideWidth)
                                    {
                                        iMinSideWidth = iWidth;
                                    }
                                }
                                if (axisX.m_barClusterAtMaximum != null)
                                {
                                    int iWidth = 0;
                                    if (barOptions.m_enumStacking == BarsStacking.Overlap)
                                    {
                                        iWidth = axisX.m_barClusterAtMaximum.m_iWidth + (axisX.m_barClusterAtMaximum.m_listValues.Count - 1) * barOptions.m_iBarSpacing;
                                    }
                                    else
                                    {
                                        iWidth = axisX.m_barClusterAtMaximum.m_iWidth;
                                    }
                                    if (iWidth > iMaxSideWidth)
                                    {
                                        iMaxSideWidth = iWidth;
                                    }
                                }

                                // A throwaway axis spanning the bar locations is linked to the
                                // view so PixelsToValueRange can turn pixel widths into value
                                // spans; it is disposed right after.
                                AxisY tempAxis = new AxisY(null);
                                tempAxis.YSubscribe(m_viewXY);
                                tempAxis.m_dMinimum = dBarMinimum;
                                tempAxis.m_dMaximum = dBarMaximum;
                                // This runs once per X axis with visible bars, so the widening
                                // accumulates across such axes.
                                dBarMinimum -= m_attachedChartView.m_viewXY.PixelsToValueRange(tempAxis, 0, iMinSideWidth, -1, -1d);
                                dBarMaximum += m_attachedChartView.m_viewXY.PixelsToValueRange(tempAxis, 0, iMaxSideWidth, -1, -1d);
                                tempAxis.Dispose();
                            }
                        }
                    }
                }
            }

            // Series extents are merged sequentially after the parallel loop, keeping the largest
            // maximum and smallest minimum.
            double dAutoMinimum = double.MaxValue;
            double dAutoMaximum = double.MinValue;
            bool bSeries = false;

            for (int iIndex = 0; iIndex < iSeries; iIndex++)
            {
                if (serMinMaxes[iIndex].HasValues)
                {
                    if (serMinMaxes[iIndex].Max > dAutoMaximum)
                    {
                        dAutoMaximum = serMinMaxes[iIndex].Max;
                    }
                    if (serMinMaxes[iIndex].Min < dAutoMinimum)
                    {
                        dAutoMinimum = serMinMaxes[iIndex].Min;
                    }
                    bSeries = true;
                }
            }

            // Bar extents can only widen the merged series range, never shrink it.
            if (bBars)
            {
                if (dBarMaximum > dAutoMaximum)
                {
                    dAutoMaximum = dBarMaximum;
                }
                if (dBarMinimum < dAutoMinimum)
                {
                    dAutoMinimum = dBarMinimum;
                }
            }

            if (bBars | bSeries)
            {
                // A zero-height range is widened: linear 5 becomes 4..6; logarithmic base 10 turns
                // 100 into 10..1000.
                if (dAutoMinimum == dAutoMaximum)
                {
                    if (m_scaleType == ScaleType.Linear)
                    {
                        dAutoMinimum--;
                        dAutoMaximum++;
                    }
                    else if (dAutoMinimum < m_cdDIT) //avoid zero
                    {
                        // Values below m_cdDIT would take a logarithm near zero, so the range is
                        // built around m_cdDIT instead.
                        dAutoMinimum = m_cdDIT / m_dLogBase;
                        dAutoMaximum = m_cdDIT * m_dLogBase;
                    }
                    else
                    {
                        dAutoMinimum = dAutoMinimum / m_dLogBase;
                        dAutoMaximum = dAutoMaximum * m_dLogBase;
                    }
                }
                // Both sentinels still in place means nothing contributed, so false is returned
                // and the outputs stay 0.
                if (dAutoMaximum == double.MinValue && dAutoMinimum == double.MaxValue)
                {
                    return false;
                }

                minimum = dAutoMinimum;
                maximum = dAutoMaximum;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the fitted range either with percentage margins or, for pixel margins, by
        /// setting the bare data range and then zooming out around the segment centre.
        /// </summary>
        internal void FitScale(bool useMarginPixels, double marginPercents, int marginPixels, out bool scaleChanged, bool thorough,
            bool ignoreLogZeros, bool limited, double limitMin, double limitMax)
        {
            scaleChanged = false;
            double maximum = m_dMaximum;
            double minimum = m_dMinimum;
            double dAutoMaximum = 0;
            double dAutoMinimum = 0;
            // The caller's thorough flag is passed as regularFit, forcing fresh scans; the final
            // argument is true, so hidden and excluded series are always skipped in a fit.
            if (CalculateSeriesMinMax(out dAutoMinimum, out dAutoMaximum, thorough, ignoreLogZeros, limited,
                limitMin, limitMax, true))
            {
                if (useMarginPixels == true)
                {
                    // The pixel path first sets the exact data range, clamped to the limits when
                    // limited.
                    double localMaximum = dAutoMaximum;
                    double localMinimum = dAutoMinimum;
                    if (limited)
                    {
                        if (localMaximum > limitMax)
                            localMaximum = limitMax;
                        if (localMinimum < limitMin)
                            localMinimum = limitMin;
                    }

                    // A bound still at its sentinel keeps the current axis value.
                    if (Double.MaxValue == localMinimum)
                        localMinimum = m_dMinimum;

                    if (Double.MinValue == localMaximum)
                        localMaximum = m_dMaximum;

                    SetRange(localMinimum, localMaximum);

                    float fSegmentTop, fSegmentHeight;
                    GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
                    // Margins are applied only when both fit inside the segment: height 400 and
                    // margin 20 leave 360 px, so the scale factor is 0.9.
                    if (marginPixels != 0 && 2f * marginPixels < fSegmentHeight)
                    {
                        // The zoom centre is the horizontal middle of the graph area and the
                        // vertical middle of this axis's segment, rounded to whole pixels.
                        PointInt coordPoint = new PointInt((m_viewXY.m_rectGraphArea.Left + m_viewXY.m_rectGraphArea.Left + m_viewXY.m_rectGraphArea.Width) / 2f, (float)MathRoutines.RoundToInt(fSegmentTop + fSegmentHeight / 2f));
                        double factor = (double)((fSegmentHeight - 2f * marginPixels) / fSegmentHeight);

                        // MoveAndScaleYRecursive shrinks the data into the inner pixel span, then
                        // only data is invalidated for redrawing.
                        m_viewXY.MoveAndScaleYRecursive(coordPoint, factor, false, true, true, false);
                        m_viewXY.InvalidateDataOnly();
                    }
                }
                else
                {
                    // Expand the min-max with margins
                    double delta = marginPercents * (double)(dAutoMaximum - dAutoMinimum) / 100.0;
                    // Example: data 0..200 with 10% margins gives delta 20, so the range becomes
                    // -20..220.
                    double max = dAutoMaximum + delta;
                    double min = dAutoMinimum - delta;

                    // Limits clamp after the margins are added, so a limit can remove the margin
                    // on that side.
                    if (limited)
                    {
                        if (max > limitMax)
                            max = limitMax;
                        if (min < limitMin)
                            min = limitMin;
                    }

                    // A minimum equal to double.MaxValue is replaced with the current axis
                    // minimum.
                    if (Double.MaxValue == min)
                    {
                        min = m_dMinimum;
                    }

                    if (Double.MaxValue == max)
                    {
                        max = m_dMaximum;
                    }

                    SetRange(min, max);
                }

                // The change flag compares against the range captured before fitting, ignoring
                // moves within m_cdDIT.
                if (m_cdDIT < Math.Abs(maximum - m_dMaximum) ||
                    m_cdDIT < Math.Abs(minimum - m_dMinimum))
                {
                    scaleChanged = true;
                }
            }
        }

        /// <summary>
        /// Calculates maximum and minimum for bar series, even if stacked.
        /// </summary>
        /// <param name="totalMin">the minimum value</param>
        /// <param name="totalMax">the maximum value</param>
        /// <returns></returns>
        public bool GetBarsMinMaxOfThisYAxis(out double totalMin, out double totalMax, bool ignoreZeros)
        {
            // Returns false with the sentinels in place when there is no view or no visible bar
            // series on this axis.
            totalMax = double.MinValue;
            totalMin = double.MaxValue;

            if (m_viewXY == null)
            {
                return false;
            }

            // Find all bar series
            IList<SeriesBaseXY> seriesList = m_viewXY.GetSeriesOfAxisY(this);

            // The bar count pass only detects whether any visible bar series exists; the maximum
            // count it also finds is not used later.
            bool b_Count2 = false;
            int iMaxBarCount2 = 0, iCountBar2 = 0;

            foreach (SeriesBaseXY series in seriesList)
            {
                if (series is BarSeries && series.m_bVisible)
                {
                    b_Count2 = true;
                    iCountBar2 = ((BarSeries)series).m_aValues.Length;
                    if (iCountBar2 > iMaxBarCount2)
                    {
                        iMaxBarCount2 = iCountBar2;
                    }
                }
            }
            if (b_Count2 != true)// Means that there is no visible Bar series
            {
                return false;
            }

            // ByLocation grouping changes the Overlap filter and selects the per-cluster summing
            // path for stacking.
            bool byLocation = (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation);

            // StackStretchToSum bars always span from 0 to the configured stack sum, whatever
            // their values.
            if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
            {
                totalMin = 0;
                totalMax = m_viewXY.m_barViewOptions.m_dStackSum;

            }
            else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Overlap)
            {
                // Find min and max, between all series
                foreach (SeriesBaseXY series in seriesList)
                {
                    if (series is BarSeries && series.m_bVisible)
                    {
                        BarSeries s = series as BarSeries;
                        int iCountBar = s.m_aValues.Length;
                        for (int j = 0; j < iCountBar; ++j)
                        {
                            if (ignoreZeros && s.m_aValues[j].Value == 0)
                                continue;

                            // With ByLocation grouping, bars at or beyond either X-axis limit are
                            // skipped; only strictly interior locations count.
                            if (byLocation && (s.m_aValues[j].Location <= s.m_axisX.m_dMinimum || s.m_axisX.m_dMaximum <= s.m_aValues[j].Location))
                                continue;

                            {
                                if (s.m_dBaseLevel + s.m_aValues[j].Value > totalMax)
                                {
                                    totalMax = s.m_dBaseLevel + s.m_aValues[j].Value;
                                }

                                if (s.m_dBaseLevel + s.m_aValues[j].Value < totalMin)
                                {
                                    totalMin = s.m_dBaseLevel + s.m_aValues[j].Value;
                                }

                                // The base level is also a lower bound, because overlapping bars
                                // are drawn from the base to the value.
                                if (s.m_dBaseLevel < totalMin)
                                {
                                    totalMin = s.m_dBaseLevel;
                                }
                            }
                        }
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
            {
                double[] positiveSums = null;
                double[] negativeSums = null;
                int gcount = 0;
                // Cluster sums use each value as stored, without subtracting a base level,
                // splitting positive and negative parts per cluster.
                if (m_listBarStackClusters != null & byLocation == true)
                {
                    gcount = m_listBarStackClusters.Count;
                    positiveSums = new double[gcount];
                    negativeSums = new double[gcount];
                    for (int cindex = 0; cindex < gcount; cindex++)
                    {
                        BarStackCluster cluster = m_listBarStackClusters[cindex];
                        int gn = cluster.m_listValues.Count;
                        double positiveSum = 0;
                        double negativeSum = 0;
                        for (int j = 0; j < gn; ++j)
                        {
                            // Zero counts as positive here and adds nothing to either sum.
                            double val = cluster.m_listValues[j].Value;
                            if (0 <= val)
                                positiveSum += val;
                            else
                                negativeSum += val;
                        }

                        positiveSums[cindex] = positiveSum;
                        negativeSums[cindex] = negativeSum;
                    }
                }
                else
                {
                    // Without clusters, sums are taken per value index across all visible bar
                    // series, growing the lists to the longest series.
                    List<double> Location_positiveSum = new List<double>();
                    List<double> Location_negativeSum = new List<double>();

                    // Find min and max, between all series
                    foreach (SeriesBaseXY series in seriesList)
                    {
                        if (series is BarSeries && series.m_bVisible)
                        {
                            BarSeries s = series as BarSeries;
                            int iCountBar = s.m_aValues.Length;
                            while (Location_positiveSum.Count < iCountBar)
                            {
                                Location_positiveSum.Add(0);
                                Location_negativeSum.Add(0);
                            }
                            for (int j = 0; j < iCountBar; j++)
                            {
                                // Each value is taken relative to its series base level: series A
                                // [3,-2] and B [4,1] at base 0 give positive sums [7,1] and
                                // negative [0,-2], so the range is -2..7.
                                double val = s.m_aValues[j].Value - s.m_dBaseLevel;

                                if (0 < val)
                                {
                                    Location_positiveSum[j] += val;
                                }
                                else
                                {
                                    Location_negativeSum[j] += val;
                                }
                            }
                        }
                    }

                    gcount = Location_positiveSum.Count;
                    positiveSums = Location_positiveSum.ToArray();
                    negativeSums = Location_negativeSum.ToArray();
                }

                // The overall range is the largest positive stack and the most negative stack.
                for (int j = 0; j < gcount; ++j)
                {
                    if (positiveSums[j] > totalMax)
                    {
                        totalMax = positiveSums[j];
                    }
                    if (negativeSums[j] < totalMin)
                    {
                        totalMin = negativeSums[j];
                    }
                }
            }

            // b_Count2 is always true when control reaches here, since the method returned earlier
            // if no visible bar series existed.
            return b_Count2;
        }

        /// <summary>
        /// Drops every cached layout result so the next render recomputes divisions, segment band,
        /// label width and bitmaps.
        /// </summary>
        internal override void FreeDrawData()
        {
            ClearCachedDivisions();

            // cached values no longer valid
            m_bIsInSegment = false;
            m_fLabelWidth = -1;

            // The base releases its own resources first; this axis's four bitmaps are then
            // released and nulled, followed by the title and units.
            base.FreeDrawData();
            m_bitmapAxisUnits.SafeRelease();
            m_bitmapAxisLabels.SafeRelease();
            m_bitmapAxisTitle.SafeRelease();
            m_bitmapAxis.SafeRelease();

            if (m_title != null)
            {
                m_title.FreeDrawData();

            }
            if (m_units != null)
            {
                m_units.FreeDrawData();
            }

            m_bitmapAxisUnits = null;
            m_bitmapAxisLabels = null;
            m_bitmapAxisTitle = null;
            m_bitmapAxis = null;
        }

        /// <summary>
        /// Public conversion returning device-independent units unless useDIP is false; with no
        /// view or segment info the value is 0.
        /// </summary>
        public float ValueToCoord(double value, bool useDIP = true)
        {
            float paltform = ValueToCoordChart(value);

            if (!useDIP)
            {
                return paltform;
            }

            return Extensions.Extensions.PxToDip(paltform, true);
        }

        /// <summary>
        /// from value to pixel, rounded to the nearest pixel
        /// </summary>
        /// <param name="chartRelatedValue">Value in axis units</param>
        /// <returns>rounded pixel value</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        internal float ValueToCoordChartRounded(double chartRelatedValue)
        {
            // Floor of x + 0.5 rounds halves upward: 12.5 gives 13 and -12.5 gives -12.
            return (float)Math.Floor(ValueToCoordChart(chartRelatedValue) + 0.5);
        }

        /// <summary>
        /// from value to pixel
        /// </summary>
        /// <param name="chartRelatedValue">Value in axis units</param>
        /// <returns>pixel value</returns>
        internal float ValueToCoordChart(double chartRelatedValue)
        {
            // Returns 0 when the view or its segment info is missing, so callers cannot tell an
            // unplaced axis from row 0.
            if (m_viewXY == null || m_viewXY.m_graphSegmentInfo == null)
            {
                return 0;
            }

            float dpiSegmentTop, dpiSegmentHeight;
            // The band is resolved on each call, which usually hits the cache in
            // GetGraphSegmentTopAndHeight.
            GetGraphSegmentTopAndHeight(out dpiSegmentTop, out dpiSegmentHeight);

            return ValueToCoordChart(chartRelatedValue, dpiSegmentTop, dpiSegmentHeight);
        }

        /// <summary>
        /// Null when the axis is not linked to a view and chart; otherwise all values are converted
        /// over one resolved segment.
        /// </summary>
        public float[] ValuesToCoords(double[] values, bool useDIP = true)
        {
            if (m_viewXY == null || m_attachedChartView is null)
            {
                return null;
            }

            float fSegmentTop, fSegmentHeight;
            GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
            return ValuesToCoordsChart(values, fSegmentTop, fSegmentHeight, useDIP);
        }

        /// <summary>
        /// From pixel to value
        /// </summary>
        /// 
        /// <param name="coordY">Y-coordinate</param>
        /// <param name="segmentTop">GraphSegmentTop-parameter</param>
        /// <param name="segmentHeight">GraphSegmentHeight-parameter</param>
        /// <returns>value</returns>
        internal double ValueToCoordChart_Inverse(float coordY, float segmentTop, float segmentHeight)
        {
            // Exact inverse of ValueToCoordChart: with top 10, height 101 and range 0..50, row 110
            // gives 0 and row 10 gives 50.
            double dRng;

            if (m_scaleType == ScaleType.Linear)
            {
                dRng = 0;

                // A one-pixel band leaves the factor at 0, so every coordinate returns the
                // minimum, or the maximum when reversed.
                if (segmentHeight - 1 != 0)
                {
                    dRng = (m_dMaximum - m_dMinimum) / (segmentHeight - 1);
                }

                if (!m_bReversed)
                {
                    return m_dMinimum + (segmentTop + segmentHeight - 1 - coordY) * dRng;
                }
                // Reversed axes count from the maximum downward, matching the forward mapping that
                // puts the minimum at the top row.
                return m_dMaximum + (segmentTop + segmentHeight - 1 - coordY) * (-dRng);
            }

            // For logarithmic scales the row is first interpolated between the subscale exponents,
            // then m_dLogBase is raised to that exponent.
            double dSegTop = m_dSubscaleBegin;
            double dSegBot = m_dSubscaleEnd;
            double retVal = 1;

            if (!m_bReversed)
            {
                retVal = dSegTop + (dSegBot - dSegTop) * (segmentTop + segmentHeight - 1 - coordY) / (segmentHeight - 1);
            }
            else
            {
                retVal = (coordY - segmentTop) * (dSegBot - dSegTop) / (segmentHeight - 1d) + dSegTop;
            }

            return Math.Pow(m_dLogBase, retVal);
        }

        /// <summary>
        /// Batch inverse; a null input returns null, and with isDip coordinates are multiplied by
        /// the chart's ControlScaleY to get pixels.
        /// </summary>
        internal double[] CoordsToValuesChart(float[] coords, float segmentTop, float segmentHeight, bool isDip = false)
        {
            if (coords == null)
            {
                return null;
            }

            int i_count = coords.Length;
            double[] retVal = new double[i_count];
            // Reads m_attachedChartView only when isDip is set; the linear and logarithmic
            // branches then mirror ValueToCoordChart_Inverse per element.
            float scale = isDip ? m_attachedChartView.ControlScaleY : 1f;

            if (m_scaleType == ScaleType.Linear)
            {
                double dRng = 0;
                if (segmentHeight - 1 != 0)
                {
                    dRng = (m_dMaximum - m_dMinimum) / (segmentHeight - 1);
                }

                if (!m_bReversed)
                {
                    for (int i = 0; i < i_count; i++)
                    {
                        retVal[i] = m_dMinimum + (segmentTop + segmentHeight - 1 - coords[i] * scale) * dRng;
                    }
                }
                else
                {
                    for (int i = 0; i < i_count; i++)
                    {
                        retVal[i] = m_dMaximum + (segmentTop + segmentHeight - 1 - coords[i] * scale) * (-dRng);
                    }
                }
            }
            else
            {
                double dSegTop = m_dSubscaleBegin;
                double dSegBot = m_dSubscaleEnd;
                double dLogValue = 1;

                if (!m_bReversed)
                {
                    for (int i = 0; i < i_count; i++)
                    {
                        dLogValue = dSegTop + (dSegBot - dSegTop) * (segmentTop + segmentHeight - 1 - coords[i] * scale) / (segmentHeight - 1);
                        retVal[i] = Math.Pow(m_dLogBase, dLogValue);
                    }
                }
                else
                {
                    for (int i = 0; i < i_count; i++)
                    {
                        dLogValue = (coords[i] * scale - segmentTop) * (dSegBot - dSegTop) / (segmentHeight - 1d) + dSegTop;
                        retVal[i] = Math.Pow(m_dLogBase, dLogValue);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Computes how far the axis extends on each side of its line and returns the total width,
        /// with dFraction set to the left side's share of it.
        /// </summary>
        internal float AdjustWidthAndCalculateSegmentWidthFactor(AxisLayout layout, LanneRen.TextMeasureHandler measureHandler, out double dFraction)
        {

            // 0.5 is both the fallback split and the alignment weight treated as centred in the
            // unit and title branches below.
            const double fBaseFraction = 0.5;

            Alignment horizAlign = Charting.Alignment.Center;
            Alignment horizAlignnew = Charting.Alignment.Center;
            Alignment titleAlign = Charting.Alignment.Center;
            Alignment unitsAlign = Charting.Alignment.Center;

            double dTitleDistance, dUnitsDistance;
            dTitleDistance = dUnitsDistance = 0;

            float fYAxisHeight;
            GetGraphSegmentTopAndHeight(out _, out fYAxisHeight);

            // Without a positive segment height there is nothing to lay out: width 0 and an even
            // split.
            if (fYAxisHeight <= 0)
            {
                dFraction = fBaseFraction;
                return 0;
            }

            int i_div_out = 0;
            // Called for its side effect of caching m_iAutoDivLabelSize; the returned interval and
            // count are discarded.
            GetAutoDivInterval(fYAxisHeight, out i_div_out, measureHandler);

            float fLabelsWidth = 0;//max size
            // Hidden labels take no width; visible ones reuse the measured width unless it was
            // reset to zero or below.
            if (m_bLabelsVisible)
            {
                if (m_fLabelWidth <= 0)
                {
                    CalculateLabelSize(ref m_fLabelWidth, fYAxisHeight, measureHandler);
                }

                fLabelsWidth = m_fLabelWidth;
            }

            // Calc max tick len
            float labelLeftlenMax = 0;
            float mainTickLengthMax = 0;
            if (m_majorTickStyle != null)
            {
                horizAlign = m_majorTickStyle.m_enumAlignment;
                if (m_majorTickStyle.m_bVisible)
                {
                    mainTickLengthMax = (float)m_majorTickStyle.m_iLineLength;
                }
            }

            // With custom ticks enabled and visible labels, the custom tick length replaces the
            // major tick length and minor ticks are ignored.
            if (0 < fLabelsWidth && m_bCustomTicksEnabled)
            {
                mainTickLengthMax = GetVisibleCustomTickLength();
                labelLeftlenMax = 0;
            }
            else if (m_minorTickStyle != null)
            {
                horizAlignnew = m_minorTickStyle.m_enumAlignment;
                if (m_minorTickStyle.m_bVisible)
                {
                    labelLeftlenMax = (float)m_minorTickStyle.m_iLineLength;
                }
            }

            float nibSpaceMax = 0;
            if (m_scaleNib != null)
            {
                nibSpaceMax = (float)m_scaleNib.m_size.m_dWidth;
            }

            // Calculate axis title and units size

            m_fYTitleWidth = 0;
            if (m_title != null && m_title.m_bVisible)
            {
                // A negative cached width means not measured; the measured width is kept on the
                // title and reused until something resets it.
                if (m_title.m_fTextWidth < 0)
                {
                    m_title.m_fTextWidth =
                        AxisBase.MeasureString(m_title.m_strTitleText, m_title.m_libFontStyle, m_title.m_dAngle, measureHandler).Width;
                }
                dTitleDistance = m_title.m_iDistanceFromAxis;
                m_fYTitleWidth = m_title.m_fTextWidth;

                titleAlign = m_title.m_enumHorizAlign.ToAlignment();
            }

            m_fYUnitsWidth = 0;
            if (m_units != null && m_units.m_bVisible)
            {
                if (m_units.m_fTextWidth < 0)
                {
                    // The units width carries an extra 9 pixels of padding on top of the measured
                    // text.
                    m_units.m_fTextWidth =
                        AxisBase.MeasureString(m_units.m_strTitleText, m_units.m_libFontStyle, m_units.m_dAngle, measureHandler).Width + 9;
                }

                dUnitsDistance = m_units.m_iDistanceFromAxis;
                m_fYUnitsWidth = m_units.m_fTextWidth;

                unitsAlign = m_units.m_enumHorizAlign.ToAlignment();
            }
            // Calculate axis width

            bool bAutoplace = false;
            if (layout != null)
            {
                bAutoplace = layout.m_bYAxisTitleAutoplacement;
            }

            // Each alignment becomes a weight that splits a width between the left and right sides
            // of the axis.
            double dFraction_right = titleAlign.GetAlignmentValue();
            double dFraction_left = unitsAlign.GetAlignmentValue();
            double dTickAlignmentWeightForLeft = horizAlign.GetAlignmentValue();
            double dTickAlignmentWeightForRight = horizAlignnew.GetAlignmentValue();
            double dFraction_base = m_enumAlignment.ConvertToAlignmentWeight();
            // The axis line thickness is split by the axis alignment weight, e.g. thickness 2 with
            // weight 1 puts all of it on the left.
            double dAxisFractionLeft = m_dAxisThickness * dFraction_base;
            double dAxisFractionRight = m_dAxisThickness * (1d - dFraction_base);

            double fMainAndMinorTickLen = Math.Max(mainTickLengthMax, labelLeftlenMax);
            double dLabelAndTickWidthLeft, dLabelAndTickWidthRight;
            // For non-centred ticks the tick, gap and label widths are split by the tick alignment
            // weights; centred ticks put the full width on both sides.
            if (horizAlign != Charting.Alignment.Center)
            {
                dLabelAndTickWidthLeft = Math.Max(((double)mainTickLengthMax) * dTickAlignmentWeightForLeft, ((double)labelLeftlenMax) * dTickAlignmentWeightForRight) + (m_dLabelTickGap + (double)fLabelsWidth) * dTickAlignmentWeightForLeft;
                dLabelAndTickWidthRight = Math.Max(((double)mainTickLengthMax) * (1d - dTickAlignmentWeightForLeft), ((double)labelLeftlenMax) * (1 - dTickAlignmentWeightForRight)) + (m_dLabelTickGap + (double)fLabelsWidth) * (1d - dTickAlignmentWeightForLeft);
                if (bAutoplace != false)
                {
                    // With title autoplacement the title and units distance becomes a mix of the
                    // left and right label widths, weighted by the title alignment.
                    dTitleDistance = dUnitsDistance = dFraction_right * dLabelAndTickWidthLeft + (1d - dFraction_right) * dLabelAndTickWidthRight;
                }
            }
            else
            {
                // Centred ticks reserve the larger of tick length and label width plus the gap on
                // each side, and autoplacement puts the title at distance 0.
                dLabelAndTickWidthLeft = dLabelAndTickWidthRight = Math.Max(fMainAndMinorTickLen, (double)fLabelsWidth) + m_dLabelTickGap;
                if (bAutoplace != false)
                {
                    dTitleDistance = dUnitsDistance = 0;
                }
            }

            double fUnitDistFractionLeft, fUnitDistFractionRight;
            // Non-centred units add their width and distance to the axis thickness on the weighted
            // sides; centred units only split their own width.
            if (dFraction_left != fBaseFraction)
            {
                fUnitDistFractionLeft = dAxisFractionLeft + ((double)m_fYUnitsWidth + dUnitsDistance) * dFraction_left;
                fUnitDistFractionRight = dAxisFractionRight + ((double)m_fYUnitsWidth + dUnitsDistance) * (1d - dFraction_left);
            }
            else
            {
                fUnitDistFractionLeft = fUnitDistFractionRight = (double)m_fYUnitsWidth * dFraction_left;
            }

            double dTitleFractionLeft, dTitleFractionRight;
            if (dFraction_right != fBaseFraction)
            {
                dTitleFractionLeft = dAxisFractionLeft + ((double)m_fYTitleWidth + dTitleDistance) * dFraction_right;
                dTitleFractionRight = dAxisFractionRight + ((double)m_fYTitleWidth + dTitleDistance) * (1d - dFraction_right);
            }
            else
            {
                dTitleFractionLeft = dTitleFractionRight = (double)m_fYTitleWidth * dFraction_right;
            }
            double fNibFractionLeft = nibSpaceMax * dFraction_base;
            double fNibFractionRight = nibSpaceMax * (1 - dFraction_base);
            // Each side takes the largest demand among axis thickness, labels and ticks, units,
            // title and nib, since these overlap instead of stacking.
            double dFractionLeft = Math.Max(Math.Max(Math.Max(Math.Max(dAxisFractionLeft, dLabelAndTickWidthLeft), fUnitDistFractionLeft), dTitleFractionLeft), fNibFractionLeft);
            double dFractionRight = Math.Max(Math.Max(Math.Max(Math.Max(dAxisFractionRight, dLabelAndTickWidthRight), fUnitDistFractionRight), dTitleFractionRight), fNibFractionRight);
            double seghalfwidth = dFractionLeft + dFractionRight;

            // Example: left 40 and right 10 give a total width of 50 and a left fraction of 0.8.
            double result = dFractionLeft / seghalfwidth;


            dFraction = result;
            return (float)(seghalfwidth);
        }

        /// <summary>
        /// Widens fLabelWidth to the widest measured division label, also counting the end-point
        /// labels when shown; the caller's incoming value is the starting maximum.
        /// </summary>
        private void CalculateLabelSize(ref float fLabelWidth, float fSegmentHeight, LanneRen.TextMeasureHandler measureHandler)
        {
            FontStyle maxLabellibFontStyle = m_libFontStyle;
            string numberFormat = m_strLabelsNumberFormat;
            string dateTimeFormat = m_strLabelsTimeFormat;
            string fmt = DefaultSettings.NumFormat;

            // Calculate divs. Store the number format if autoformat is enabled.
            double[] aff = GetDivisions(fSegmentHeight, ref numberFormat, ref dateTimeFormat, ref fmt, measureHandler);

            // Without divisions the width is set to 0 rather than left at its sentinel.
            if (aff != null && aff.Length > 0)
            {
                List<string> labels = new List<string>();
                int iMaxLabelHeight = 0;
                for (int iCount = aff.Length, i = 0; i < iCount; i++)
                {
                    double value = aff[i];
                    // A custom formatted label takes precedence; the number or time format is used
                    // only when it returns nothing.
                    string label = GetFormattedLabel(value);
                    if (label == null || label.Length == 0)
                    {
                        label = FormatAxisValue(value, dateTimeFormat, numberFormat, true);
                    }
                    labels.Add(label);

                    SizeFloat labelSize = AxisBase.MeasureString(label, maxLabellibFontStyle, m_dLabelsAngle, measureHandler);
                    // Width and height are measured after rotation, and the tallest height decides
                    // later whether end labels collide with ticks.
                    fLabelWidth = Math.Max(fLabelWidth, labelSize.Width);
                    iMaxLabelHeight = Math.Max(iMaxLabelHeight, (int)labelSize.Height);
                }

                // End-point labels for the minimum and maximum are measured only when they are not
                // within one label height of the first or last tick and end labels are not
                // preferred over nearby ticks.
                if (m_bEndPointLabelsVisible)
                {
                    string endLabel = string.Empty;
                    bool bNearTick = false;
                    if (labels.Count > 0)
                    {
                        float firstTickCoord = ValueToCoordChart(aff[0]);
                        // Rows grow downward, so the minimum's row minus the label height is
                        // compared with the first tick's row.
                        bNearTick = ValueToCoordChart(m_dMinimum) - iMaxLabelHeight <= firstTickCoord;
                    }
                    if (!bNearTick && !m_bPreferEndPointLabelsOverNearbyMajorTick)
                    {
                        endLabel = GetFormattedLabel(m_dMinimum);
                        if (string.IsNullOrEmpty(endLabel))
                        {
                            string minFormat = GetNumberFormatForValue(m_dMinimum);
                            endLabel = FormatAxisValue(m_dMinimum, dateTimeFormat, minFormat, true);
                        }
                        fLabelWidth = Math.Max(fLabelWidth, AxisBase.MeasureString(endLabel, maxLabellibFontStyle, m_dLabelsAngle, measureHandler).Width);
                    }

                    bNearTick = false;
                    if (labels.Count > 0)
                    {
                        // The maximum end label is checked the same way against the last
                        // division's row.
                        float lastTickCoord = ValueToCoordChart(aff[aff.Length - 1]);
                        bNearTick = ValueToCoordChart(m_dMaximum) + iMaxLabelHeight >= lastTickCoord;
                    }
                    if (!bNearTick && !m_bPreferEndPointLabelsOverNearbyMajorTick)
                    {
                        endLabel = GetFormattedLabel(m_dMaximum);
                        if (string.IsNullOrEmpty(endLabel))
                        {
                            string maxFormat = GetNumberFormatForValue(m_dMaximum);
                            endLabel = FormatAxisValue(m_dMaximum, dateTimeFormat, maxFormat, true);
                        }
                        fLabelWidth = Math.Max(fLabelWidth, AxisBase.MeasureString(endLabel, maxLabellibFontStyle, m_dLabelsAngle, measureHandler).Width);
                    }
                }
            }
            else
            {
                // Zero, not -1, is stored, so GetLabelsSize treats an empty axis as measured.
                fLabelWidth = 0;
            }
        }

        /// <summary>
        /// Returns the tick values for the axis and, via the ref parameters, the label formats;
        /// results are cached until ClearCachedDivisions nulls the format strings.
        /// </summary>
        internal double[] GetDivisions(float fSegmentHeight, ref string numberFormat, ref string timeFormat, ref string autoFormat, LanneRen.TextMeasureHandler measureHandler)
        {
            // On a cache hit the stored formats overwrite the caller's values, so the ref outputs
            // match the returned divisions.
            if (m_aCachedDivisions != null && m_strLabelFormat != null)
            {
                numberFormat = m_strLabelNumberFormat;
                timeFormat = m_strLabelTimeFormat;
                autoFormat = m_strLabelFormat;
                return m_aCachedDivisions;
            }

            double[] divisions = null;
            bool bLogarithmic = m_scaleType == ScaleType.Logarithmic;

            // Automatic spacing is used only for linear axes without custom ticks; logarithmic
            // axes and custom ticks take their own branches.
            if (m_bAutoDivSpacing && !bLogarithmic && !m_bCustomTicksEnabled)
            {
                divisions = GetAutoDivisions(fSegmentHeight, out autoFormat, measureHandler);
                if (m_bAutoFormatLabels)
                {
                    if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                    {
                        timeFormat = autoFormat;
                    }
                    else
                    {
                        numberFormat = autoFormat;
                    }
                }
            }
            else if (m_bCustomTicksEnabled)
            {
                // Custom tick values outside the current range are dropped, keeping list order;
                // the array is trimmed to the kept count.
                List<CustomAxisTick> list = m_aCustomLabelList;
                int count = list.Count;
                double[] vals = new double[count];
                double value;
                int i = 0;
                for (int n = 0; n < count; n++)
                {
                    value = list[n].m_dValue;
                    // Bounds are inclusive, so a custom tick exactly at the minimum or maximum is
                    // kept.
                    if (m_dMinimum <= value && value <= m_dMaximum)
                    {
                        vals[i++] = value;
                    }
                }
                if (i != count)
                {
                    Array.Resize(ref vals, i);
                }
                divisions = vals;
            }
            else if (m_majorGrid != null && m_majorTickStyle != null)
            {
                if (bLogarithmic)
                {
                    // Logarithmic axes with auto formatting get a dedicated format, routed to the
                    // time or number format by value type.
                    divisions = GetLogarithmicDivisions();
                    if (m_bAutoFormatLabels)
                    {
                        autoFormat = GetLogarithmicLabelFormat();
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        {
                            timeFormat = autoFormat;
                        }
                        else
                        {
                            numberFormat = autoFormat;
                        }
                    }
                }
                else
                {
                    divisions = GetLinearDivisions(m_dMinimum, m_dMaximum, fSegmentHeight);
                    if (m_bAutoFormatLabels)
                    {
                        // The format step is the range divided by one less than the division
                        // count, at least 2: range 0..100 with 11 divisions gives 10.
                        int iDivCount = 2;
                        if (divisions != null)
                        {
                            iDivCount = divisions.Length;
                        }
                        if (iDivCount < 2)
                        {
                            iDivCount = 2;
                        }
                        double dDummy = 0;
                        GetAutoFormat((m_dMaximum - m_dMinimum) / (iDivCount - 1), ref autoFormat, ref dDummy, double.NaN);
                        if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
                        {
                            timeFormat = autoFormat;
                        }
                        else
                        {
                            numberFormat = autoFormat;
                        }
                    }
                }
            }

            // Null divisions, when no grid or tick style exists, are cached as well, together with
            // the formats.
            m_aCachedDivisions = divisions;
            m_strLabelNumberFormat = numberFormat;
            m_strLabelTimeFormat = timeFormat;
            m_strLabelFormat = autoFormat;
            return divisions;
        }

        /// <summary>
        /// Starts a zoom drag: records which end lies nearer the zoom-start minimum and converts
        /// both rows to values for the second overload.
        /// </summary>
        internal void SetSelectionRangeFromGraphY(PointFloat coordY, PointFloat coordEndY)
        {
            if (m_bZoomingEnabled)
            {
                InitializeZooming();

                // The row of the zoom-start minimum is the baseline for telling which drag end is
                // the anchor.
                float baseY = ValueToCoordChart(m_dZoomStartMinimum);

                // Flipped means the end point is closer to the baseline than the start, so the end
                // value becomes the anchor.
                m_bZoomValueRangeSetFlipped = Math.Abs(baseY - coordEndY.Y) < Math.Abs(baseY - coordY.Y);

                CoordToValueChart(coordY.Y, out m_dZoomValueRangeSetStart_Zoom);
                CoordToValueChart(coordEndY.Y, out m_dZoomValueRangeSetEnd_Zoom);
            }
        }

        /// <summary>
        /// Updates the zoom range while dragging: the span scales with the ratio of screen drag to
        /// graph drag, and the anchor value stays under its graph coordinate.
        /// </summary>
        internal void SetSelectionRangeFromGraphY(PointFloat coordStart,
                                                  PointFloat coordEnd,
                                                  PointFloat graphStartCoord,
                                                  PointFloat graphEndCoord
                                                 )
        {
            if (m_bZoomingEnabled)
            {
                // Spans are taken in exponents for logarithmic axes so the scaling below is
                // uniform in log space.
                double dRangedStart;
                if (this.m_scaleType == ScaleType.Linear)
                {
                    dRangedStart = m_dZoomStartMaximum - m_dZoomStartMinimum;
                }
                else
                {
                    dRangedStart = Math.Log(m_dZoomStartMaximum, this.m_dLogBase) - Math.Log(m_dZoomStartMinimum, this.m_dLogBase);
                }

                // Both drag distances are floored at 1 pixel to avoid dividing by zero or
                // producing an empty span.
                double difScrY = Math.Abs(coordStart.Y - coordEnd.Y);
                double difGraphY = Math.Abs(graphStartCoord.Y - graphEndCoord.Y);
                if (difScrY < 1)
                {
                    difScrY = 1;
                }
                if (difGraphY < 1)
                {
                    difGraphY = 1;
                }

                // Example: span 100, screen drag 50 px and graph drag 200 px give a new span of
                // 25.
                double newDifY = dRangedStart * (difScrY / difGraphY);
                // The stored segment rectangle is used when set; a zero height falls back to the
                // resolved segment band.
                double difYInAxis = m_graphSegmentRect.Height;
                float graphSegmentTop = 0;

                if (difYInAxis == 0)
                {
                    float graphSegmentHeight = 0;
                    GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
                    difYInAxis = graphSegmentHeight;
                }

                if (this.m_scaleType == ScaleType.Linear)
                {
                    // Pixels per value unit for the new span; the minimum is then solved so the
                    // anchor value lands at the anchor graph row.
                    double realDifY = difYInAxis / newDifY;
                    if (m_bReversed)
                    {
                        double graphSegmentGraphOutTop = m_graphSegmentRect.Top;

                        if (graphSegmentGraphOutTop == 0)
                        {
                            graphSegmentGraphOutTop = graphSegmentTop;
                        }

                        if (m_bZoomValueRangeSetFlipped)
                        {
                            // Reversed axes measure from the segment top, using the stored
                            // rectangle's top or the resolved top when it is 0.
                            m_dZoomNewMinimum = (graphSegmentGraphOutTop + (realDifY * m_dZoomValueRangeSetEnd_Zoom) - graphEndCoord.Y) / realDifY;
                        }
                        else
                        {
                            m_dZoomNewMinimum = (graphSegmentGraphOutTop + (realDifY * m_dZoomValueRangeSetStart_Zoom) - graphStartCoord.Y) / realDifY;
                        }
                    }
                    else
                    {
                        double graphSegmentGraphOutBottom = m_graphSegmentRect.Bottom;

                        if (graphSegmentGraphOutBottom == 0)
                        {
                            graphSegmentGraphOutBottom = graphSegmentTop + difYInAxis;
                        }

                        if (m_bZoomValueRangeSetFlipped)
                        {
                            m_dZoomNewMinimum = (graphEndCoord.Y - graphSegmentGraphOutBottom + (realDifY * m_dZoomValueRangeSetEnd_Zoom)) / realDifY;
                        }
                        else
                        {
                            m_dZoomNewMinimum = (graphStartCoord.Y - graphSegmentGraphOutBottom + (realDifY * m_dZoomValueRangeSetStart_Zoom)) / realDifY;
                        }
                    }
                    // The maximum always follows from the new minimum plus the scaled span.
                    m_dZoomNewMaximum = m_dZoomNewMinimum + newDifY;
                }
                else
                {
                    // Logarithmic zooming solves for the minimum exponent the same way, then
                    // raises m_dLogBase to get both bounds.
                    double relDifY;
                    if (m_bReversed)
                    {
                        double graphSegmentGraphOutTop = m_graphSegmentRect.Top;

                        if (graphSegmentGraphOutTop == 0)
                        {
                            graphSegmentGraphOutTop = graphSegmentTop;
                        }

                        if (m_bZoomValueRangeSetFlipped)
                        {
                            relDifY = newDifY * (graphEndCoord.Y - graphSegmentGraphOutTop - (difYInAxis * Math.Log(m_dZoomValueRangeSetEnd_Zoom, this.m_dLogBase)) / newDifY) / (-difYInAxis);
                        }
                        else
                        {
                            relDifY = newDifY * (graphStartCoord.Y - graphSegmentGraphOutTop - (difYInAxis * Math.Log(m_dZoomValueRangeSetStart_Zoom, this.m_dLogBase)) / newDifY) / (-difYInAxis);
                        }
                    }
                    else
                    {
                        double graphSegmentGraphOutBottom = m_graphSegmentRect.Bottom;

                        if (graphSegmentGraphOutBottom == 0)
                        {
                            graphSegmentGraphOutBottom = graphSegmentTop + difYInAxis;
                        }
                        if (m_bZoomValueRangeSetFlipped)
                        {
                            relDifY = newDifY * (graphEndCoord.Y - graphSegmentGraphOutBottom + difYInAxis * Math.Log(m_dZoomValueRangeSetEnd_Zoom, this.m_dLogBase) / newDifY) / (difYInAxis);
                        }
                        else
                        {
                            relDifY = newDifY * (graphStartCoord.Y - graphSegmentGraphOutBottom + difYInAxis * Math.Log(m_dZoomValueRangeSetStart_Zoom, this.m_dLogBase) / newDifY) / (difYInAxis);
                        }
                    }

                    this.m_dZoomNewMinimum = Math.Pow(this.m_dLogBase, relDifY);
                    this.m_dZoomNewMaximum = Math.Pow(this.m_dLogBase, relDifY + newDifY);
                }
                // A collapsed or inverted range is widened by cdMinRange.
                if (this.m_dZoomNewMaximum <= m_dZoomNewMinimum)
                {
                    m_dZoomNewMaximum = m_dZoomNewMinimum + cdMinRange;
                }
                // If adding cdMinRange was absorbed by rounding at large magnitudes, AdjustRange
                // forces a valid range.
                if (m_dZoomNewMaximum == this.m_dZoomNewMinimum)
                {
                    AxisBase.AdjustRange(ref this.m_dZoomNewMinimum, ref m_dZoomNewMaximum, true);
                }
            }
        }


        /// <summary>
        /// Nulling the formats is enough to invalidate, because GetDivisions reuses its cache only
        /// while m_strLabelFormat is non-null.
        /// </summary>
        internal void ClearCachedDivisions()
        {
            m_strLabelFormat = null;
            m_strLabelNumberFormat = null;
            m_strLabelTimeFormat = null;
        }

        /// <summary>
        /// Returns a fixed label for every Y axis.
        /// </summary>
        public override string ToString()
        {
            return "YAxis";
        }

        /// <summary>
        /// Builds the value list for custom ticks (majorTick true) or custom grid lines, filling
        /// visibility, lengths and colour arrays through the ref parameters.
        /// </summary>
        internal double[] GetAddedTickValues(ref bool[] visibility,
                                             ref double[] tickLen,
                                             ref int[] indexes,
                                             bool customTicks,
                                             bool majorTick,
                                             ref double maxlength)
        {
            double[] ticks = null;
            // Without custom ticks null is returned and the ref arrays are left as they were.
            if (m_bCustomTicksEnabled)
            {
                int c = 0;

                if (majorTick)
                {
                    var list = m_aCustomTickList;
                    int count = list.Count;
                    double[] vals = new double[count];
                    tickLen = new double[count];
                    int i = 0;
                    visibility = new bool[count];
                    // Colours are stored in pairs, one per line end, so the colour array holds two
                    // entries per kept tick.
                    indexes = new int[count*2];
                    for (int n = 0; n < count; n++)
                    {
                        visibility[n] = list[n].m_bVisible;
                        if (visibility[n] == true)
                        {
                            if (list[n].m_style == CustomTickStyle.Both || list[n].m_style == CustomTickStyle.Tick)
                            {
                                // The length is written at the next free slot and counted toward
                                // maxlength even when the tick's value is out of range; only
                                // in-range ticks advance the slot.
                                tickLen[i] = (double)list[n].m_iLength;
                                maxlength = Math.Max(tickLen[i], maxlength);
                                double value = list[n].m_dValue;
                                // Inclusive range check; only ticks inside the range get a value
                                // and colour pair.
                                if (m_dMinimum <= value && value <= m_dMaximum)
                                {
                                    vals[i++] = value;
                                    // Each kept tick repeats its RGBA colour for both vertices of
                                    // its line.
                                    indexes[c] = list[n].m_uiElementColor.GetDirectXColorRGBA();
                                    indexes[c + 1] = indexes[c];
                                    c += 2;
                                }
                            }
                        }
                    }
                    // The value, length and colour arrays are trimmed to the kept count, while
                    // visibility keeps one entry per list item.
                    if (i != count)
                    {
                        Array.Resize(ref vals, i);
                        Array.Resize(ref tickLen, i);
                        Array.Resize(ref indexes, i * 2);
                    }
                    ticks = vals;
                }
                else
                {
                    // Grid lines keep every in-range value, visible or not; only visible lines
                    // styled Both or Grid get a colour, others keep 0.
                    var list = m_aCustomGridList;
                    int count = list.Count;
                    double[] vals = new double[count];
                    tickLen = new double[count];
                    int i = 0;
                    visibility = new bool[count];
                    indexes = new int[count];
                    for (int n = 0; n < count; n++)
                    {
                        visibility[n] = list[n].m_bVisible;
                        double value = list[n].m_dValue;
                        if (m_dMinimum <= value && value <= m_dMaximum)
                        {
                            if (visibility[n] == true)
                            {
                                if (list[n].m_style == CustomTickStyle.Both || list[n].m_style == CustomTickStyle.Grid)
                                {
                                    indexes[i] = list[n].m_uiElementColor.GetDirectXColorRGBA();
                                }
                            }
                            // The value slot advances for each in-range entry, keeping values and
                            // colours aligned.
                            vals[i++] = list[n].m_dValue;
                        }
                    }
                    if (i != count)
                    {
                        Array.Resize(ref vals, i);
                        Array.Resize(ref indexes, i);
                    }
                    ticks = vals;
                }
                
            }
            // Null when custom ticks are off; otherwise the trimmed values in list order.
            return ticks;
        }

        /// <summary>
        /// Returns the grid line colors repeated for each pattern piece of the grid lines.
        /// </summary>
        internal int[] GetGridData(PointFloat[] linePoints, int[] lineColors, bool[] visibility, Views.ViewXY.ViewXY view, int prevSegmentOut, int nextSegmentIn, GridOptions gridOptions)
        {
            int[] newColors = null;
            // Inputs must hold two points per line and one colour per line, with positive segment
            // bounds; anything else returns null.
            if (linePoints == null || lineColors == null || nextSegmentIn <= 0 || prevSegmentOut <= 0 || linePoints.Length / 2 != lineColors.Length)
            {
                return null;
            }

            // Each grid line is later drawn as many pattern pieces, so its colour is repeated once
            // per vertex of every piece.
            int i_stop = linePoints.Length;
            int newColorIndex = 0;
            float xLeft = 0, xRight = 0;
            // The horizontal span runs from the view's left margin to nextSegmentIn minus the
            // right margin.
            xLeft = view.m_iMarginLeft;
            xRight = nextSegmentIn - view.m_iMarginRight;
            int numberToAdd = 1;
            int xPerTickDIP = 5;// 'step'
            int tickNumber = 1;
            // Dash pieces are 5 times the pattern scale wide: a 100-pixel span at scale 2 gives 10
            // pieces; Dot uses 4, SmallDot 2, and DashDot 5 with two pieces per step.
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                numberToAdd = 1;
                xPerTickDIP = xPerTickDIP * gridOptions.m_iPatternScale;
                tickNumber = (int)Math.Ceiling((xRight - xLeft) / xPerTickDIP);
            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                numberToAdd = 1;
                xPerTickDIP = 4;// 'step'
                xPerTickDIP = xPerTickDIP * gridOptions.m_iPatternScale;
                tickNumber = (int)Math.Ceiling((xRight - xLeft) / xPerTickDIP);
            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                numberToAdd = 2;
                xPerTickDIP = xPerTickDIP * gridOptions.m_iPatternScale;
                tickNumber = (int)Math.Ceiling((xRight - xLeft) / xPerTickDIP);
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                numberToAdd = 1;
                xPerTickDIP = 2;
                xPerTickDIP = xPerTickDIP * gridOptions.m_iPatternScale;
                tickNumber = (int)Math.Ceiling((xRight - xLeft) / xPerTickDIP);
            }
            else
            {
                numberToAdd = 1;
                tickNumber = 1;
            }

            // Solid lines use a single piece, so each line gets two colour entries.
            int numberToAddAtATime = tickNumber * numberToAdd;
            int count = i_stop / 2;// Value

            // Every line's colour fills a block of pieces times two entries: 10 pieces give 20
            // entries per line.
            if (count != 0 && (count * numberToAddAtATime * 2 > 0))
            {
                newColors = new int[count * numberToAddAtATime * 2];
                for (int i = 0; i < count; i++)
                {
                    int color = lineColors[i];
                    for (int j = 0; j < numberToAddAtATime * 2; j++)
                    {
                        newColors[newColorIndex++] = color;
                    }
                }
            }
            return newColors;
        }

        /// <summary>
        /// Snapshots the alignment settings that the title and units autoplacement may change, so
        /// they can be put back later.
        /// </summary>
        private UI_Title _createTitle()
        {
            return new UI_Title()
            {
                m_enumHorizAlign = (m_title != null) ? m_title.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Left,
                m_enumUnitsHorizAlign = (m_units != null) ? m_units.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Left,
                m_enumYAxisAlignment = m_enumAlignment,
                m_enumMajorTickStyleAlignment = m_majorTickStyle.m_enumAlignment,
                m_enumMinorTickStyleAlignment = m_minorTickStyle.m_enumAlignment,
                m_dPositionInPercents = m_dPositionInPercents,
            };
        }
        /// <summary>
        /// Only the first call after construction or a recovery takes a snapshot; repeated calls
        /// keep it.
        /// </summary>
        internal void Cache_Title()
        {
            if (m_bTitleNotCached)
            {
                m_originalTitle = _createTitle();
            }
            m_bTitleNotCached = false;
        }

        /// <summary>
        /// Applies the stored snapshot and re-arms caching; call it only after Cache_Title has
        /// stored a snapshot.
        /// </summary>
        internal void Recover_Title()
        {
            _restoreTitle(m_originalTitle);
            m_bTitleNotCached = true;
        }

        /// <summary>
        /// Restores only to parts that still exist; missing title, units or tick styles are
        /// skipped.
        /// </summary>
        private void _restoreTitle(UI_Title cached)
        {
            if (m_title != null)
            {
                m_title.m_enumHorizAlign = cached.m_enumHorizAlign;
            }

            if (m_units != null)
            {
                m_units.m_enumHorizAlign = cached.m_enumUnitsHorizAlign;
            }

            if (m_majorTickStyle != null)
            {
                m_majorTickStyle.m_enumAlignment = cached.m_enumMajorTickStyleAlignment;
            }

            if (m_minorTickStyle != null)
            {
                m_minorTickStyle.m_enumAlignment = cached.m_enumMinorTickStyleAlignment;
            }

            m_dPositionInPercents = cached.m_dPositionInPercents;
            m_enumAlignment = cached.m_enumYAxisAlignment;
        }

        /// <summary>
        /// Applies Y-axis defaults: axis colour, Number value type, then a hidden mini scale, a
        /// title and hidden units.
        /// </summary>
        private void InitializeAxisY()
        {
            ChartTools.ConvertColorRGBAToColorUI(ref m_axisColorUI, DefaultColors.YAxis, ref m_axisUIElementColor);
            m_valueType = AxisValueType.Number;

            _createMiniScale();
            CreateTitle();
            CreateUnits();
        }

        /// <summary>
        /// Base setup runs first, so the defaults applied by InitializeAxisY take precedence over
        /// the base ones.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            InitializeAxisY();
        }

        /// <summary>
        /// Per-series result slot for the parallel scan; HasValues separates real extents from
        /// untouched zero defaults.
        /// </summary>
        internal struct MinMax
        {
            internal double Min;
            internal double Max;
            internal bool HasValues;
        }
    }
}
