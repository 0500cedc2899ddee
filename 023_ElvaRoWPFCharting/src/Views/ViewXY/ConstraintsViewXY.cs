/*
 * Defines four serializable option nodes for the XY view: automatic Y fitting, axis layout, bar
 * options and error bar settings, each deriving from ChartNode. Their property setters store the
 * value, sometimes clamp it or free cached axis and series draw data on the owning chart, and then
 * raise OnPropertyChanged so the change moves through the node tree. AutoYFit owns a
 * DispatcherTimer whose ticks only raise a change notification, and the Enabled property starts
 * and stops it. AxisLayout owns the list of Y axis segments, and CalculateSegmentHeights turns
 * their relative heights into pixel tops and heights. Fields marked NonSerialized are rebuilt in
 * OnDeserialized handlers, because formatter deserialization runs neither constructors nor field
 * initializers.
 */
using System;
using System.Collections.Generic;

using System.Windows.Threading;

using System.Runtime.Serialization;

using System.ComponentModel;

using ElvaRo.RenderingDefinitions;

using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    #region auto y scale fit


    /// <summary>
    /// Auto Y scale fit options class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Auto Y scale fit options class.")]
    public class AutoYFit : ChartNode
    {
        #region internal fields

        /// <summary>
        /// The constructor creates the timer stopped, and it only starts when Enabled is set to
        /// true.
        /// </summary>
        internal bool m_bEnabled = false;
        /// <summary>
        /// Not serialized, so OnDeserialized creates a new timer. A deserialized instance holds a
        /// stopped timer even if m_bEnabled was restored as true, until Enabled is assigned again.
        /// </summary>
        [NonSerialized]
        internal DispatcherTimer m_timer = null;
        internal bool m_bTargetAllYAxes = true;
        /// <summary>
        /// Default margin of 5 percent; the MarginPercents setter keeps it within 0 to 50.
        /// </summary>
        internal double m_dMarginPercent = 5;
        /// <summary>
        /// Tick interval in milliseconds. It is copied into the timer as a TimeSpan whenever
        /// Enabled or UpdateInterval is set, and until then the timer keeps its own default
        /// interval.
        /// </summary>
        internal uint m_uiUpdateIntervalMs = 100;
        internal bool m_bThorough = true;

        #endregion


        #region constructors and destructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AutoYFit()
            : base()
        {
            Constructor();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        [Description("Constructor.")]
        public AutoYFit(IChartNode owner)
            : base(owner)
        {
            Constructor();
        }


        /// <summary>
        /// Both constructors call this. The null check stops a second call from adding another Tick
        /// subscription to an existing timer.
        /// </summary>
        void Constructor()
        {
            if (m_timer == null)
            {
                m_timer = new DispatcherTimer();
                m_timer.Tick += this.TimerTickEventHandler;
            }
        }

        /// <summary>
        /// With disposing true, the timer is stopped and the handler detached so the dispatcher no
        /// longer calls into this node. The flag and the timer reference are cleared on both paths,
        /// and Enabled and UpdateInterval dereference m_timer, so neither may be set after
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Tick -= this.TimerTickEventHandler;
                }
            }

            m_bEnabled = false;
            m_timer = null;

            base.Dispose(disposing);
        }

        #endregion

        #region timer

        /// <summary>
        /// Runs on the dispatcher thread at each interval while the timer is started. It does no
        /// fitting itself: it only raises OnPropertyChanged from this node with flag 8u, and
        /// whatever handles that notification does the work.
        /// </summary>
        void TimerTickEventHandler(Object sender, EventArgs e)
        {
            this.OnPropertyChanged(this, this, 8u, "");
        }

        #endregion

        #region de serialization

        /// <summary>
        /// m_timer is NonSerialized and deserialization skips constructors, so the timer and its
        /// Tick subscription are rebuilt here. The new timer is not started, whatever value
        /// m_bEnabled was restored to.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_timer = new DispatcherTimer();
            m_timer.Tick += this.TimerTickEventHandler;
        }

        #endregion


        /// <summary>
        /// For internal use only.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string instead of the type name.
            return "";
        }


        #region public properties

        /// <summary>
        /// Is automatic Y fitting enabled.
        /// </summary>
        [Description("Is automatic Y fitting enabled.")]
        public bool Enabled
        {
            get
            {
                return m_bEnabled;
            }
            set
            {
                // The interval is refreshed before each start so the latest m_uiUpdateIntervalMs
                // is used. Neither branch raises a change notification.
                m_bEnabled = value;

                // TimeSpan takes days, hours, minutes, seconds and milliseconds, so the default
                // 100 gives 0.1 seconds. The uint is cast to int, so values above int.MaxValue
                // turn negative, and DispatcherTimer.Interval rejects a negative span with an
                // exception.
                m_timer.Interval = new TimeSpan(0, 0, 0, 0, (int)m_uiUpdateIntervalMs);

                if (m_bEnabled)
                {
                    m_timer.Start();
                }
                else
                {
                    m_timer.Stop();
                }
            }
        }


        /// <summary>
        /// If this is set, auto Y fit is done for all Y axes. If this is not set, 
        /// auto Y fit targets only Y axes having <see cref="YAxis.AllowAutoYFit"/> true.
        /// </summary>
        [Description( "If this is set, auto Y fit is done for all Y axes. If this is not set, " +
                      "auto Y fit targets only Y axes having AllowAutoYFit true.")]
        public bool TargetAllYAxes
        {
            get
            {
                return m_bTargetAllYAxes;
            }
            set
            {
                // Only stored; no notification is raised and the timer is not touched.
                m_bTargetAllYAxes = value;
            }
        }


        /// <summary>
        /// Margin in percents of min...max range.
        /// </summary>
        [Description("Margin in percents of min...max range.")]
        public double MarginPercents
        {
            get
            {
                return m_dMarginPercent;
            }
            set
            {
                // Out-of-range input is clamped rather than rejected: -3 becomes 0 and 70 becomes
                // 50. No change notification follows.
                if (value < 0) value = 0;
                if (value > 50) value = 50;

                m_dMarginPercent = value;
            }
        }


        /// <summary>
        /// Auto Y scale update interval in milliseconds.
        /// </summary>
        [Description("Auto Y scale update interval in milliseconds.")]
        public uint UpdateInterval
        {
            set
            {
                // The interval is pushed to the timer here, so a running timer picks up the new
                // period without waiting for Enabled to be set again.
                m_uiUpdateIntervalMs = value;
                m_timer.Interval = new TimeSpan(0, 0, 0, 0, (int)m_uiUpdateIntervalMs);
            }
            get
            {
                return m_uiUpdateIntervalMs;
            }
        }



        /// <summary>
        /// By using thorough detect method, all series point in visible X range are searched.
        /// </summary>
        [Description("By using thorough detect method, all series point in visible X range are searched.")]
        public bool Thorough
        {
            get
            {
                return m_bThorough;
            }
            set
            {
                // Stored without a change notification, like TargetAllYAxes.
                m_bThorough = value;
            }
        }

        #endregion

    }

    #endregion

    #region axislayout

    /// <summary>
    /// Axis layout.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis layout.")]
    public class AxisLayout : ChartNode, IChartNodeInt
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool rblrm;

        #region internal fields

        /// <summary>
        /// The setters of the title placement flags raise OnPropertyChanged with flag 1024u and
        /// free no draw data.
        /// </summary>
        internal bool m_bXAxisTitleAutoplacement = true;
        internal bool m_bYAxisTitleAutoplacement = true;

        internal bool m_bAutoAdjustMargins = true;
        /// <summary>
        /// Gap used when margins are auto adjusted; the setter stores it without clamping.
        /// </summary>
        internal double m_dAutoAdjustAxisGap = 5;

        internal YAxisAutoPlacement m_YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
        internal XAxisAutoPlacement m_XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;

        /// <summary>
        /// Defaults to Layered. The YAxesLayout setter refuses Stacked and Segmented while an
        /// aspect ratio other than Off is set.
        /// </summary>
        internal YAxesLayout m_YAxesLayout = YAxesLayout.Layered;
        /// <summary>
        /// Pixel gap between segments. SegmentsGap keeps it within 0 to 200, and
        /// CalculateSegmentHeights subtracts it once for each gap.
        /// </summary>
        internal int m_iSegmentsGap = 20;
        internal bool m_bAutoShrinkSegmentsGap = true;

        /// <summary>
        /// Axis indices for grid strip fill; their setters store them without range checks.
        /// </summary>
        internal int m_iYGridAxisIndex = 0;
        internal int m_iXGridAxisIndex = 0;


        /// <summary>
        /// Constructor adds one segment, so a newly built layout has at least one entry.
        /// CalculateSegmentHeights returns false on an empty list.
        /// </summary>
        internal YAxisSegmentList m_listYAxisSegments = new YAxisSegmentList();
        internal XYAxisGridStrips m_axisGridStrips = XYAxisGridStrips.None;
        internal GridVisibilityOrder m_gridVisibilityOrder = GridVisibilityOrder.BehindSeries;

        /// <summary>
        /// Both reserved rectangles are NonSerialized, so OnDeserialized gives them new empty
        /// instances.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectReservedYAxisArea = new RectangleRD();
        [NonSerialized]
        internal RectangleRD m_rectReservedXAxisArea = new RectangleRD();

        #endregion


        #region constructors and destructors
        public AxisLayout()
            : base()
        {
            Constructor();
        }


        public AxisLayout(ViewXY owner)
            : base(owner)
        {
            Constructor();
        }



        /// <summary>
        /// Adds the first segment, owned by this layout. Deserialization skips this method, so a
        /// restored layout keeps whatever segment list was serialized.
        /// </summary>
        void Constructor()
        {
            m_listYAxisSegments.Add(new YAxisSegment(this));
        }

        /// <summary>
        /// Every segment is disposed and the list emptied only on the disposing path; the list
        /// object itself stays referenced.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listYAxisSegments != null)
                {
                    m_listYAxisSegments.DisposeAllAndClear();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region misc

        /// <summary>
        /// For internal use only.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Reparents this node, then points each non-null segment back at this layout so the
        /// segments follow it. Returns true if this node or any segment reported a change.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt node)
        {
            bool bChanged = base.SetNewParent(node);

            if (m_listYAxisSegments != null)
            {
                foreach (YAxisSegment segment in m_listYAxisSegments)
                {
                    if (segment != null)
                    {
                        bChanged |= segment.SetNewParent(this);
                    }
                }
            }

            return bChanged;
        }

        #endregion

        #region public functions

        /// <summary>
        /// Converts each segment's relative m_dHeight into pixel m_iYTop and m_iPixelHeight,
        /// stacking segments downward from view.m_iMarginTop, and returns true if any top or height
        /// changed. When m_Chart is unset it first calls SetNewParent(view). It returns false if
        /// view is null, m_Chart is still null afterwards, or there are no segments.
        /// </summary>
        internal bool CalculateSegmentHeights( ViewXY view )
        {
            if ( view == null )
            {
                return false;
            }

            if ( m_Chart == null )
            {
                this.SetNewParent( view );
            }

            LightningChart leg = m_Chart;

            if ( leg == null ) return false;

            // n is the index of the last segment. Segments 0 to n-1 get proportional shares, and
            // the last segment gets the space that remains.
            int n = m_listYAxisSegments.Count - 1;
            if ( n < 0 ) return false;

            // Sums the relative heights and counts the segments whose height is positive; only
            // those are separated by gaps. With heights 1, 0 and 3 the count is 2, so one gap is
            // reserved.
            double dTotalHeight = 0;
            int iZeroHeights = 0;
            for ( int c = 0; c <= n; c++ )
            {
                double dHeigth = m_listYAxisSegments[ c ].m_dHeight;
                dTotalHeight += dHeigth;
                if ( dHeigth > 0 ) iZeroHeights++;
            }

            // Pixels to share out by proportion: leg.rbixc less both view margins and one
            // m_iSegmentsGap between each pair of positive segments. Example: rbixc 600, margins
            // 20 and 30, gap 20 and two positive segments give 600 - 50 - 20 = 530.
            double dAvailable = leg.rbixc -
                        view.m_iMarginTop - view.m_iMarginBottom -
                        ( iZeroHeights - 1 ) * m_iSegmentsGap;

            // With auto-spaced legend boxes, the per-segment entries of leg.rbjct.rblll and rbllm
            // are also reserved, so both arrays need at least n + 1 entries.
            if ( view.m_bAutoSpaceLegendBoxes )
            {
                for ( int c = 0; c <= n; c++ )
                {
                    dAvailable -= leg.rbjct.rblll[ c ];
                    dAvailable -= leg.rbjct.rbllm[ c ];
                }
            }

            // Clamped so that a crowded layout produces zero heights instead of negative ones.
            if ( dAvailable < 0 ) dAvailable = 0;

            int iTemp = view.m_iMarginTop;

            bool bChange = false;
            int iTempHeight = 0;

            // Each segment before the last gets its top at the running offset iTemp, then a height
            // equal to its share of dAvailable.
            for ( int c = 0; c < n; c++ )
            {
                if ( view.m_bAutoSpaceLegendBoxes )
                {
                    iTemp += (int)leg.rbjct.rblll[ c ];
                }

                bChange |= ( m_listYAxisSegments[ c ].m_iYTop != iTemp );
                m_listYAxisSegments[ c ].m_iYTop = iTemp;

                // The share is rounded by adding 0.5 before the int cast. Example: heights 1 and 3
                // with dAvailable 530 give 1 / 4 * 530 + 0.5 = 133, so segment 0 is 133 pixels
                // tall with its top at 20.
                iTempHeight = (int)( m_listYAxisSegments[ c ].m_dHeight / dTotalHeight * (double)dAvailable + 0.5 );
                bChange |= ( m_listYAxisSegments[ c ].m_iPixelHeight != iTempHeight );
                m_listYAxisSegments[ c ].m_iPixelHeight = iTempHeight;

                // A zero-height segment adds neither height nor gap, which matches the gap count
                // used for dAvailable. In the example, iTemp becomes 20 + 133 + 20 = 173.
                if ( 0 < m_listYAxisSegments[ c ].m_iPixelHeight )
                {
                    iTemp += m_listYAxisSegments[ c ].m_iPixelHeight;
                    iTemp += m_iSegmentsGap;
                }

                if ( view.m_bAutoSpaceLegendBoxes )
                {
                    iTemp += (int)leg.rbjct.rbllm[ c ];
                }
            }

            if ( view.m_bAutoSpaceLegendBoxes )
            {
                iTemp += (int)leg.rbjct.rblll[ n ];
            }

            // The last segment starts where the earlier ones ended.
            bChange |= ( m_listYAxisSegments[ n ].m_iYTop != iTemp );
            m_listYAxisSegments[ n ].m_iYTop = iTemp;

            // The last segment gets no rounded share; it fills down to leg.rbixc minus the bottom
            // margin, which absorbs the rounding of earlier segments. Example: 600 - 30 - 173 =
            // 397, and 133 + 20 + 397 = 550 spans the space between the margins. A last segment
            // whose Height is not positive gets 0.
            iTempHeight = ( m_listYAxisSegments[ n ].Height > 0 ) ? leg.rbixc - view.m_iMarginBottom - iTemp : 0;

            if ( view.m_bAutoSpaceLegendBoxes )
            {
                iTempHeight -= (int)leg.rbjct.rbllm[ n ];
            }

            // The change test compares the value before the negative clamp below.
            bChange |= ( m_listYAxisSegments[ n ].m_iPixelHeight != iTempHeight );

            m_listYAxisSegments[ n ].m_iPixelHeight = iTempHeight;
            // The result goes negative when earlier segments and legend reservations overrun the
            // space, and is then clamped to 0.
            if ( m_listYAxisSegments[ n ].m_iPixelHeight < 0 )
            {
                m_listYAxisSegments[ n ].m_iPixelHeight = 0;
            }

            return bChange;
        }

        #endregion


        #region properties for public use

        /// <summary>
        /// Place X-axis title automatically. If enabled overwrites X-axis' Title and Units two properties: 
        /// <see cref="Axes.XAxis.VerticalAlign"></see> and <see cref="Axes.XAxis.DistanceToAxis"></see>.
        /// </summary>
        [Description("Place X-axis title automatically. If enabled overwrites X-axis' Title and Units two properties: VerticalAlign and DistanceToAxis.")]
        public bool XAxisTitleAutoPlacement
        {
            get
            {
                return m_bXAxisTitleAutoplacement;
            }
            set
            {
                m_bXAxisTitleAutoplacement = value;
                // Raises a notification with flag 1024u and frees no draw data, unlike the layout
                // and grid setters.
                OnPropertyChanged(this, this, 1024u, "");
            }
        }


        /// <summary>
        /// Place Y-axis title automatically. If enabled overwrites Y-axis' Title and Units two properties: 
        /// <see cref="Axes.YAxis.HorizontalAlign"></see> and <see cref="Axes.YAxis.DistanceToAxis"></see>.
        /// </summary>
        [Description("Place Y-axis title automatically. If enabled overwrites Y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis.")]
        public bool YAxisTitleAutoPlacement
        {
            get
            {
                return m_bYAxisTitleAutoplacement;
            }
            set
            {
                m_bYAxisTitleAutoplacement = value;
                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Calculate margins automatically.
        /// </summary>
        [Description("Calculate margins automatically.")]
        public bool AutoAdjustMargins
        {
            get
            {
                return m_bAutoAdjustMargins;
            }
            set
            {
                // Draw resources are released before the new value is stored, and the notification
                // is raised whether or not they were released.
                SetAutoAdjustMargins(value);
                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        void SetAutoAdjustMargins(bool bValue)
        {
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                // Resources are released only when the value actually changes and IsValidRef
                // accepts m_Chart. Assigning the same value, or having no chart, just stores it.
                if (m_bAutoAdjustMargins != bValue)
                {
                    m_Chart.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
                }
            }

            m_bAutoAdjustMargins = bValue;
        }

        /// <summary>
        /// Auto adjust axis gap
        /// </summary>
        [Description("Auto adjust axis gap")]
        public double AutoAdjustAxisGap
        {
            get { return m_dAutoAdjustAxisGap; }
            set 
            {
                m_dAutoAdjustAxisGap = value;
                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Y-axes auto placement.
        /// </summary>
        [Description("Y-axes auto placement.")]
        public YAxisAutoPlacement YAxisAutoPlacement
        {
            get
            {
                return m_YAxisAutoPlacement;
            }
            set
            {
                m_YAxisAutoPlacement = value;
                OnPropertyChanged(this, this, 1024u, "");
            }
        }


        /// <summary>
        /// X-axes auto placement.
        /// </summary>
        [Description("X-axes auto placement.")]
        public XAxisAutoPlacement XAxisAutoPlacement
        {
            get
            {
                return m_XAxisAutoPlacement;
            }
            set
            {
                m_XAxisAutoPlacement = value;
                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Y-Axes layout.
        /// </summary>
        [Description("Y-Axes layout.")]
        public YAxesLayout YAxesLayout
        {
            get
            {
                return m_YAxesLayout;
            }
            set
            {
                // Stored first; the check below may overwrite it.
                m_YAxesLayout = value;

                // Stacked and Segmented conflict with an aspect ratio other than Off. In that case
                // the chart gets a warning message, the layout falls back to Layered, and the
                // setter returns without freeing draw data or raising a notification.
                if (m_YAxesLayout == YAxesLayout.Stacked || m_YAxesLayout == YAxesLayout.Segmented)
                {
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_zoomPanOptions != null && m_Chart.m_viewXY.m_zoomPanOptions.m_aspectRatio != null)
                    {
                        if (m_Chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
                        {
                            m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this,
                                 "Setting Y axes layout to stacked or segmented does not work with defined aspect ratio (" + m_Chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio.ToString() + "). Using Layered layout instead (default).",
                                 "", false, null);
                            m_YAxesLayout = YAxesLayout.Layered;
                            return;
                        }
                    }
                }

                // For an accepted layout, the cached axes and series draw data are dropped so the
                // next render rebuilds them for the new layout.
                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
                {
                    m_Chart.m_viewXY.FreeAxesDrawData();
                    m_Chart.m_viewXY.FreeAllSeriesDrawData(false);
                }
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Vertical gap between graph segments, when stacked or segmented view is used.
        /// </summary>
        [Description("Vertical gap between graph segments, when stacked or segmented view is used.")]
        public int SegmentsGap
        {
            get
            {
                return m_iSegmentsGap;
            }
            set
            {
                m_iSegmentsGap = value;

                // Clamped to 0 to 200: -5 gives 0 and 500 gives 200.
                if (m_iSegmentsGap < 0) m_iSegmentsGap = 0;
                if (m_iSegmentsGap > 200) m_iSegmentsGap = 200;

                // Segment positions depend on the gap (see CalculateSegmentHeights), so both
                // series and axes draw data are freed.
                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
                {
                    m_Chart.m_viewXY.FreeAllSeriesDrawData(false);
                    m_Chart.m_viewXY.FreeAxesDrawData();
                }
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Automatically shrink segments gap so that all segments can fit in graph.
        /// </summary>
        [Description("Automatically shrink segments gap so that all segments can fit in graph.")]
        public bool AutoShrinkSegmentsGap
        {
            get
            {
                return m_bAutoShrinkSegmentsGap;
            }
            set
            {
                // Stored with a notification only; no draw data is freed.
                m_bAutoShrinkSegmentsGap = value;
                OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Grid visibility order. Note each axis has individual controls for major and minor grid visibility, 
        /// color, line style etc.        </summary>
        [Description("Grid visibility order. Note each axis has individual controls for major and minor grid visibility, color, line style etc. ")]
        public GridVisibilityOrder GridVisibilityOrder
        {
            get { return m_gridVisibilityOrder; }
            set
            {
                m_gridVisibilityOrder = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Y-grid strip fill axis index.
        /// </summary>
        [Description("Y-grid strip fill axis index.")]
        public int YGridStripAxisIndexLayered
        {
            get
            {
                return m_iYGridAxisIndex;
            }
            set
            {
                // Not checked against the axis count. Only axes draw data is freed; series draw
                // data is kept.
                m_iYGridAxisIndex = value;

                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
                {
                    m_Chart.m_viewXY.FreeAxesDrawData();
                }
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// X-grid strip fill axis index.
        /// </summary>
        [Description("X-grid strip fill axis index.")]
        public int XGridStripAxisIndex
        {
            get
            {
                return m_iXGridAxisIndex;
            }
            set
            {
                // As with the Y index, the value is unchecked and only axes draw data is freed.
                m_iXGridAxisIndex = value;

                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
                {
                    m_Chart.m_viewXY.FreeAxesDrawData();
                }
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Axis grid strips.
        /// </summary>
        [Description("Axis grid strips.")]
        public XYAxisGridStrips AxisGridStrips
        {
            get
            {
                return m_axisGridStrips;
            }
            set
            {
                m_axisGridStrips = value;

                // Only axes draw data is freed for a strip change; series draw data is kept.
                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
                {
                    m_Chart.m_viewXY.FreeAxesDrawData();
                }
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// List of y axes segments .
        /// </summary>
        public YAxisSegmentList Segments
        {
            // Returns the live list, so callers add and remove segments on it directly.
            // CalculateSegmentHeights gives the first Count - 1 segments proportional heights and
            // the last one the remainder.
            get
            {
                return m_listYAxisSegments;
            }
        }


        #endregion

        /// <summary>
        /// The reserved area rectangles are NonSerialized and their initializers do not run during
        /// deserialization, so they are recreated here.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_rectReservedYAxisArea = new RectangleRD();
            m_rectReservedXAxisArea = new RectangleRD();
        }

    }

    #endregion

    #region bar view options

    /// <summary>
    /// Bar view options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Bar view options.")]
    public class BarViewOptions : ChartNode
    {
        #region internal fields

        /// <summary>
        /// Grouping and stacking have no initializer, so they start at their enum's default value.
        /// </summary>
        internal BarsGrouping m_enumGrouping;
        internal BarsStacking m_enumStacking;
        internal BarsOrientation m_orientation = BarsOrientation.Vertical;

        /// <summary>
        /// Default 100; the StackSum setter turns negative values into 0.
        /// </summary>
        internal double m_dStackSum = 100;

        /// <summary>
        /// Pixel spacing, default 0, stored without clamping.
        /// </summary>
        internal int m_iBarSpacing;

        internal bool m_bBaseLevelKeepAxisAtMinimum = false;

        internal int m_iIndexGroupFitSideMargins = 10;        
        internal int m_iIndexGroupingFitGroupDistance = 10;
        #endregion


        #region constructors and destructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BarViewOptions()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public BarViewOptions(IChartNode owner)
            : base(owner)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region misc

        /// <summary>
        /// For internal use only.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #endregion


        #region public properties


        /// <summary>
        /// Orientation of the bars.
        /// </summary>
        [Description("Orientation of the bars.")]
        public BarsOrientation Orientation
        {
            get
            {
                return m_orientation;
            }
            set
            {
                // Every setter in this class stores the value and raises OnPropertyChanged with
                // flag 0u. Only StackSum adjusts the value first.
                m_orientation = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Grouping of the bars.
        /// </summary>
        [Description("Grouping of the bars.")]
        public BarsGrouping Grouping
        {
            get
            {
                return m_enumGrouping;
            }
            set
            {
                m_enumGrouping = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Stacking of bars of different series, that have same index or X value.
        /// </summary>
        [Description("Stacking of bars of different series, that have same index or X value.")]
        public BarsStacking Stacking
        {
            get
            {
                return m_enumStacking;
            }
            set
            {
                m_enumStacking = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Stack sum.
        /// </summary>
        [Description("Stack sum.")]
        public double StackSum
        {
            get
            {
                return m_dStackSum;
            }
            set
            {
                // Negative input becomes 0, so -10 gives 0. There is no upper bound.
                if (value < 0) value = 0;
                m_dStackSum = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Space between bars in same group, in pixels.
        /// </summary>
        [Description("Space between bars in same group, in pixels.")]
        public int BarSpacing
        {
            get
            {
                return m_iBarSpacing;
            }
            set
            {
                // Negative values are stored as given.
                m_iBarSpacing = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Keep base level in axis minimum.
        /// </summary>
        [Description("Keep base level in axis minimum.")]
        public bool KeepBaseLevelAtAxisMinimum
        {
            get
            {
                return m_bBaseLevelKeepAxisAtMinimum;
            }
            set
            {
                m_bBaseLevelKeepAxisAtMinimum = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Distance from bar edge to graph edge in pixels.
        /// </summary>
        [Description("Distance from bar edge to graph edge in pixels.")]
        public int IndexGroupingFitSideMargins
        {
            get
            {
                return m_iIndexGroupFitSideMargins;
            }
            set
            {
                m_iIndexGroupFitSideMargins = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Distance from bar group to bar group in pixels.
        /// </summary>
        [Description("Distance from bar group to bar group in pixels.")]
        public int IndexGroupingFitGroupDistance
        {
            get
            {
                return m_iIndexGroupingFitGroupDistance;
            }
            set
            {
                m_iIndexGroupingFitGroupDistance = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion


    }

    #endregion

    #region error bar settings

    /// <summary>
    /// Error bar settings.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Error bar settings.")]
    public class ErrorBarSettings : ChartNode
    {
        #region internal fields

        internal bool m_bShowXError;
        internal bool m_bShowYError;
        /// <summary>
        /// The render colors are NonSerialized. Their serialized counterparts are m_colorXUI and
        /// m_colorYUI, and OnDeserialized rebuilds the render colors from those.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorX = DefaultColors.ErrorBars.ToColorRD();
        [NonSerialized]
        internal ColorRD m_colorY = DefaultColors.ErrorBars.ToColorRD();

        /// <summary>
        /// Platform colors kept next to the render colors; the constructor fills them from the
        /// default render colors.
        /// </summary>
        internal System.Windows.Media.Color m_colorXUI;
        internal System.Windows.Media.Color m_colorYUI;

        /// <summary>
        /// The thicknesses default to 2 and the end length to 10. Their setters raise any value of
        /// 1 or less to 1.
        /// </summary>
        internal int m_iXThickness = 2;
        internal int m_iYThickness = 2;

        internal int m_iEndLength = 10;

        #endregion


        #region constructors and destructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ErrorBarSettings()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public ErrorBarSettings(IChartNode owner)
            : base(owner)
        {
            // Derives the platform copies from the default render colors, so both pairs start out
            // matching.
            m_colorXUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorX);
            m_colorYUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorY);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Rebuilds the NonSerialized render colors from the deserialized platform colors,
        /// restoring the pairing the constructor set up.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            m_colorX = m_colorXUI.ToColorRD();
            m_colorY = m_colorYUI.ToColorRD();
        }

        #region misc

        /// <summary>
        /// For internal use only.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #endregion


        #region public properties

        /// <summary>
        /// Show X error.
        /// </summary>
        [Description("Show X error.")]
        public bool ShowXError
        {
            set
            {
                m_bShowXError = value;
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_bShowXError;
            }
        }


        /// <summary>
        /// Show Y error.
        /// </summary>
        [Description("Show Y error.")]
        public bool ShowYError
        {
            set
            {
                m_bShowYError = value;
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_bShowYError;
            }
        }

        /// <summary>
        /// X color
        /// </summary>
        [Description("X color")]
        public System.Windows.Media.Color XColor
        {
            set
            {
                // m_colorXUI and m_colorX are both passed by ref to
                // ChartTools.SetColorAndUpdateColorRD, so either may be reassigned there before
                // the notification.
                ChartTools.SetColorAndUpdateColorRD(ref m_colorXUI, value, ref m_colorX);
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_colorXUI;
            }
        }


        /// <summary>
        /// Y color
        /// </summary>
        [Description("Y color")]
        public System.Windows.Media.Color YColor
        {
            set
            {
                ChartTools.SetColorAndUpdateColorRD(ref m_colorYUI, value, ref m_colorY);
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                // Unlike XColor, this getter converts the render color m_colorY rather than
                // returning m_colorYUI.
                return ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorY);
            }
        }

        /// <summary>
        /// X thickness
        /// </summary>
        [Description("X thickness")]
        public int XThickness
        {
            set
            {
                // Any value of 1 or less becomes 1: 0 or -4 give 1, and 3 stays 3.
                m_iXThickness = 1 < value ? value : 1;
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_iXThickness;
            }
        }

        /// <summary>
        /// Y thickness
        /// </summary>
        [Description("Y thickness")]
        public int YThickness
        {
            set
            {
                // Same lower bound of 1 as XThickness.
                m_iYThickness = 1 < value ? value : 1;
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_iYThickness;
            }
        }

        /// <summary>
        /// End length
        /// </summary>
        [Description("End length")]
        public int EndLength
        {
            set
            {
                // Same lower bound of 1: an end length of 0 is stored as 1.
                m_iEndLength = 1 < value ? value : 1;
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_iEndLength;
            }
        }

        #endregion

    }

    #endregion
}
