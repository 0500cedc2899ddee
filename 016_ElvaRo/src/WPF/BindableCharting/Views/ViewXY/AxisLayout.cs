/*
 * Keeps an XY view's axis layout settings as WPF dependency properties. Their changed callbacks
 * skip unchanged values, copy the new value into an internal field and invalidate the chart, some
 * after freeing the view's axis or series draw data. The class also owns the Y-axis segment
 * collection: both constructors seed it with one segment, the Segments callback rewires weak owner
 * links and change subscriptions when it is replaced, and SetSubNodeOwners passes ownership to
 * each segment. PrepareSegmentDimensions turns the segments' relative heights into pixel tops and
 * heights. A switch to Stacked or Segmented layout is refused while the view's aspect ratio mode
 * is not Off.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Axis layout. Use this class to modify AxisLayout property of ViewXY object.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis layout.")]
    public class AxisLayout : ChartNode, IChartNodeInt
    {

        #region Internal members
        /// <summary>
        /// Each field from here to m_gridVisibilityOrder mirrors one dependency property below and
        /// starts at that property's registered default (true, true, true, 5, AllLeft, AllBottom,
        /// Layered, 20, true, 0, 0, None, BehindSeries). The changed callbacks keep the two in
        /// step, and PrepareSegmentDimensions reads m_iSegmentsGap directly instead of calling
        /// GetValue. A default changed in one place must also be changed in the other.
        /// </summary>
        internal bool m_bXAxisTitleAutoplacement = true;
        internal bool m_bYAxisTitleAutoplacement = true;
        internal bool m_bAutoAdjustMargins = true;
        internal double m_dAutoAdjustAxisGap = 5;
        internal YAxisAutoPlacement m_YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
        internal XAxisAutoPlacement m_XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
        internal YAxesLayout m_YAxesLayout = YAxesLayout.Layered;
        /// <summary>
        /// Pixel gap placed after each visible stacked segment. When it is set through SegmentsGap
        /// or StackedYAxesGap, CoerceSegmentsGap clamps it to 0..200 before the changed callback
        /// stores it here.
        /// </summary>
        internal int m_iSegmentsGap = 20;
        internal bool m_bAutoShrinkSegmentsGap = true;
        internal int m_iYGridAxisIndex = 0;
        internal int m_iXGridAxisIndex = 0;
        internal XYAxisGridStrips m_axisGridStrips = XYAxisGridStrips.None;
        internal GridVisibilityOrder m_gridVisibilityOrder = GridVisibilityOrder.BehindSeries;
        /// <summary>
        /// Segments in top-to-bottom order, because PrepareSegmentDimensions gives higher indexes
        /// larger tops. Construct replaces this initial instance when it assigns a new collection
        /// through the Segments property.
        /// </summary>
        internal SegmentCollection m_listYAxisSegments = new SegmentCollection();
        /// <summary>
        /// Both grid rectangles are excluded from serialization, so OnDeserialized has to recreate
        /// them.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectGridY = new RectangleRD();
        [NonSerialized]
        internal RectangleRD m_rectGridX = new RectangleRD();
        #endregion Internal members

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="XAxisTitleAutoPlacement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisTitleAutoPlacementProperty = DependencyProperty.Register(
            "XAxisTitleAutoPlacement", typeof(bool), typeof(AxisLayout),
            new PropertyMetadata(true, XAxisTitleAutoPlacementChanged));

        /// <summary>
        /// Identifies the <see cref="YAxisTitleAutoPlacement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisTitleAutoPlacementProperty = DependencyProperty.Register(
            "YAxisTitleAutoPlacement", typeof(bool), typeof(AxisLayout),
            new PropertyMetadata(true, YAxisTitleAutoPlacementChanged));

        /// <summary>
        /// Identifies the <see cref="AutoAdjustMargins"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustMarginsProperty = DependencyProperty.Register(
            "AutoAdjustMargins", typeof(bool), typeof(AxisLayout),
            new PropertyMetadata(true, AutoAdjustMarginsChanged));

        /// <summary>
        /// Identifies the <see cref="AutoAdjustAxisGap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustAxisGapProperty = DependencyProperty.Register(
            "AutoAdjustAxisGap", typeof(double), typeof(AxisLayout),
            new PropertyMetadata(5.0, AutoAdjustAxisGapChanged));

        /// <summary>
        /// Identifies the <see cref="YAxisAutoPlacement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisAutoPlacementProperty = DependencyProperty.Register(
            "YAxisAutoPlacement", typeof(YAxisAutoPlacement), typeof(AxisLayout),
            new PropertyMetadata(YAxisAutoPlacement.AllLeft, YAxisAutoPlacementChanged));

        /// <summary>
        /// Identifies the <see cref="XAxisAutoPlacement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisAutoPlacementProperty = DependencyProperty.Register(
            "XAxisAutoPlacement", typeof(XAxisAutoPlacement), typeof(AxisLayout),
            new PropertyMetadata(XAxisAutoPlacement.AllBottom, XAxisAutoPlacementChanged));

        /// <summary>
        /// Identifies the <see cref="YAxesLayout"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxesLayoutProperty = DependencyProperty.Register(
            "YAxesLayout", typeof(YAxesLayout), typeof(AxisLayout),
            new PropertyMetadata(YAxesLayout.Layered, YAxesLayoutChanged));

        /// <summary>
        /// Identifies the <see cref="SegmentsGap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SegmentsGapProperty = RegisterDependencyProperty<int, AxisLayout>(
            "SegmentsGap", 20, SegmentsGapChanged, CoerceSegmentsGap);

        /// <summary>
        /// Identifies the <see cref="AutoShrinkSegmentsGap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoShrinkSegmentsGapProperty = DependencyProperty.Register(
            "AutoShrinkSegmentsGap", typeof(bool), typeof(AxisLayout),
            new PropertyMetadata(true, AutoShrinkSegmentsGapChanged));

        /// <summary>
        /// Identifies the <see cref="YGridStripAxisIndexLayered"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YGridStripAxisIndexLayeredProperty = DependencyProperty.Register(
            "YGridStripAxisIndexLayered", typeof(int), typeof(AxisLayout),
            new PropertyMetadata(0, YGridStripAxisIndexLayeredChanged));

        /// <summary>
        /// Identifies the <see cref="XGridStripAxisIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XGridStripAxisIndexProperty = DependencyProperty.Register(
            "XGridStripAxisIndex", typeof(int), typeof(AxisLayout),
            new PropertyMetadata(0, XGridStripAxisIndexChanged));

        /// <summary>
        /// Identifies the <see cref="AxisGridStrips"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisGridStripsProperty = DependencyProperty.Register(
            "AxisGridStrips", typeof(XYAxisGridStrips), typeof(AxisLayout),
            new PropertyMetadata(XYAxisGridStrips.None, AxisGridStripsChanged));

        /// <summary>
        /// Identifies the <see cref="GridVisibilityOrder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridVisibilityOrderProperty = DependencyProperty.Register(
            "GridVisibilityOrder", typeof(GridVisibilityOrder), typeof(AxisLayout),
            new PropertyMetadata(GridVisibilityOrder.BehindSeries, GridVisibilityOrderChanged));

        /// <summary>
        /// Identifies the <see cref="Segments"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SegmentsProperty = DependencyProperty.Register(
           "Segments", typeof(SegmentCollection), typeof(AxisLayout),
           new PropertyMetadata(null, SegmentCollectionChanged));

        #endregion Dependency Properties

        #region Constructor

        /// <summary>
        /// This default constructor is used when property is set directly without converter in XAML
        /// </summary>
        public AxisLayout()
        {
            // Seeds the segment list with one segment; an instance made this way has no owner
            // passed in.
            Construct();
        }


        /// <summary>
        ///  This constructor is called by the converter-internal
        /// </summary>
        /// <param name="owner"></param>
        public AxisLayout(ViewXY owner)
            : base(owner)
        {
            // The base class receives the owner before Construct seeds the segment list.
            Construct();
        }

        /// <summary>
        /// Shared by both constructors. It assigns a fresh SegmentCollection through the Segments
        /// property, whose changed callback points m_listYAxisSegments at it and links it to this
        /// layout. It then adds one YAxisSegment, so every new layout starts with exactly one
        /// segment.
        /// </summary>
        private void Construct()
        {
            // A new collection differs from the property's null default, so
            // SegmentCollectionChanged runs synchronously here and replaces the field-initialized
            // list.
            Segments = new SegmentCollection();
            // The list is null here only if the callback did not assign one. In that case a
            // collection is created and pushed into the property with SetCurrentValue, which
            // changes the effective value without clearing a binding.
            if (m_listYAxisSegments == null)
            {
                m_listYAxisSegments = new SegmentCollection();
                SetCurrentValue(SegmentsProperty, m_listYAxisSegments);
            }
            // The initial segment is built with this layout as its owner. PrepareSegmentDimensions
            // needs at least one segment or it returns false.
            m_listYAxisSegments.Add(new YAxisSegment(this));
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Frees all chart draw data only when the flag actually changes and the chart reference
        /// passes IsValidRef. The flag itself is stored in every case, and AutoAdjustMarginsChanged
        /// invalidates afterwards.
        /// </summary>
        private void SetAutoAdjustMargins(bool value)
        {
            // Prevent double invalidation.
            if (m_chart.IsValidRef(false) && m_bAutoAdjustMargins != value)
            {
                m_chart.FreeAllDrawData(false);
            }
            m_bAutoAdjustMargins = value;
        }

        /// <summary>
        /// When disposing is true, it disposes every segment in the current list and empties it
        /// before the base class disposes. When disposing is false, only the base class runs.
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

        /// <summary>
        /// Provides the string representation of this object. This method overrides the base class implementation.
        /// </summary>
        /// <returns>String representation of the object</returns>
        public override string ToString()
        {
            // Returns an empty string, so this object contributes no text wherever it is shown
            // through ToString.
            return string.Empty;
        }

        /// <summary>
        /// Runs after deserialization. Formatter-created objects skip constructors and field
        /// initializers, so the two NonSerialized rectangles would otherwise stay null.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_rectGridY = new RectangleRD();
            m_rectGridX = new RectangleRD();
        }

        /// <summary>
        /// Lays the Y-axis segments out vertically. A segment's share of the free height is its
        /// height divided by the sum of all segment heights. Segments are placed top-down from the
        /// top margin, with the gap added after each one whose rounded height is positive, and the
        /// last segment takes whatever remains down to the bottom margin. Returns true when any
        /// segment's m_iTop or m_iPixelHeight changed. Returns false when nothing moved or when the
        /// view, the chart or the segments are missing.
        /// </summary>
        internal bool PrepareSegmentDimensions(ViewXY view)
        {
            if (view == null)
            {
                return false;
            }
            // Without a chart reference, the owners are first pushed down from the view. If
            // m_chart is still null after that, the layout cannot be computed.
            if (m_chart == null)
            {
                SetSubNodeOwners(view);
            }
            if (m_chart == null)
            {
                return false;
            }
            // This is the index of the last segment, not a count. An empty list gives -1, and the
            // method returns false.
            int iYAxisCount = m_listYAxisSegments.Count - 1;
            if (iYAxisCount < 0)
            {
                return false;
            }
            // All heights, including zero and negative ones, go into the proportion denominator.
            // Only positive heights count as visible segments that need a gap between them.
            double totalHeight = 0.0;
            int totalSegments = 0;
            for (int n = 0; n <= iYAxisCount; n++)
            {
                double height = m_listYAxisSegments[n].m_dHeight;
                totalHeight += height;
                if (height > 0.0)
                {
                    totalSegments++;
                }
            }
            // Free height is the client height minus the top and bottom margins minus one gap
            // between each pair of visible segments. Example: client 600, margins 30 and 40, gap
            // 20 and two segments of height 1 give 600 - 30 - 40 - 20 = 510.
            double totalPixelheight = m_chart.m_iClientSizeH - view.m_iMarginTop - view.m_iMarginBottom - ((totalSegments - 1) * m_iSegmentsGap);
            // With legend box auto spacing, each segment also reserves the legend gaps above and
            // below it. These come from the layout calculator arrays at the segment's index.
            if (view.m_bAutoSpaceLegendBoxes)
            {
                for (int i = 0; i <= iYAxisCount; i++)
                {
                    totalPixelheight -= m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[i];
                    totalPixelheight -= m_chart.m_legendBoxLayoutCalculator.m_aGapsBottom[i];
                }

            }
            // Margins and gaps larger than the client area give zero free height instead of a
            // negative one.
            if (totalPixelheight < 0) totalPixelheight = 0;

            // Running y position. Each segment's top is read from it before that segment's height,
            // gap and bottom legend gap are added.
            int topMargin = view.m_iMarginTop;
            bool bAnyChanged = false;
            int pixelHeight = 0;
            // Every segment except the last gets a proportional, rounded height; the last one is
            // handled after the loop.
            for (int n = 0; n < iYAxisCount; n++)
            {
                if (view.m_bAutoSpaceLegendBoxes)
                {
                    topMargin += (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[n];
                }

                // Compares before assigning, so the return value reports whether this top moved.
                bAnyChanged |= m_listYAxisSegments[n].m_iTop != topMargin;
                m_listYAxisSegments[n].m_iTop = topMargin;

                // Adds 0.5 and truncates, which rounds non-negative values half up. In the
                // example, 1 / 2 * 510 + 0.5 = 255.5 becomes 255, so segment 0 starts at 30 with
                // 255 pixels and the next top becomes 30 + 255 + 20 = 305.
                pixelHeight = (int)((m_listYAxisSegments[n].m_dHeight / totalHeight * totalPixelheight) + 0.5);
                bAnyChanged |= m_listYAxisSegments[n].m_iPixelHeight != pixelHeight;
                m_listYAxisSegments[n].m_iPixelHeight = pixelHeight;

                // A segment whose rounded height is zero or less takes no space and adds no gap
                // after it.
                if (m_listYAxisSegments[n].m_iPixelHeight > 0)
                {
                    topMargin += m_listYAxisSegments[n].m_iPixelHeight;
                    topMargin += m_iSegmentsGap;
                }

                if (view.m_bAutoSpaceLegendBoxes)
                {
                    topMargin += (int)(m_chart.m_legendBoxLayoutCalculator.m_aGapsBottom[n]);
                }
            }

            // The last segment's top legend gap is added here because the loop stops before that
            // segment.
            if (view.m_bAutoSpaceLegendBoxes)
            {
                topMargin += (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[iYAxisCount];
            }
            // Force last axis
            bAnyChanged |= m_listYAxisSegments[iYAxisCount].m_iTop != topMargin;
            // The last segment's top comes straight from the running position built by the loop.
            m_listYAxisSegments[iYAxisCount].m_iTop = topMargin;
            // The last segment takes everything from its top down to the bottom margin instead of
            // a proportional share, so rounding differences from earlier segments end up here. In
            // the example it gets 600 - 40 - 305 = 255. A Height of zero or less gives it zero
            // pixels.
            pixelHeight = (m_listYAxisSegments[iYAxisCount].Height > 0.0) ? m_chart.m_iClientSizeH - view.m_iMarginBottom - topMargin : 0;
            if (view.m_bAutoSpaceLegendBoxes)
            {
                // The last segment's bottom legend gap is taken out of this remainder, since
                // nothing is placed below it.
                pixelHeight -= (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsBottom[iYAxisCount];
            }
            bAnyChanged |= m_listYAxisSegments[iYAxisCount].m_iPixelHeight != pixelHeight;
            m_listYAxisSegments[iYAxisCount].m_iPixelHeight = pixelHeight;
            // A negative remainder, when earlier segments and gaps overrun the area, is stored as
            // zero.
            if (m_listYAxisSegments[iYAxisCount].m_iPixelHeight < 0) m_listYAxisSegments[iYAxisCount].m_iPixelHeight = 0;
            return bAnyChanged;
        }
        /// <summary>
        /// Sets this node's owners through the base class, then makes this layout the owner of each
        /// non-null segment. Returns true if the base or any segment reported a change.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool bChanged = base.SetSubNodeOwners(ownerNode);
            if (m_listYAxisSegments != null)
            {
                foreach (YAxisSegment seg in m_listYAxisSegments)
                {
                    if (seg != null)
                    {
                        bChanged |= seg.SetSubNodeOwners(this);
                    }
                }
            }
            return bChanged;
        }

        #region Dependency Properties Changed Callback Methods

        /// <summary>
        /// Follows the pattern of the simple setting callbacks: a value equal to the mirrored field
        /// is ignored. Otherwise the value is stored and the chart is invalidated with flag 1024u,
        /// without freeing any draw data here.
        /// </summary>
        internal static void XAxisTitleAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            bool val = (bool)e.NewValue;
            if (axes.m_bXAxisTitleAutoplacement == val) return;
            axes.m_bXAxisTitleAutoplacement = val;
            axes.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Same handling as the X title flag, applied to the Y title mirror field.
        /// </summary>
        internal static void YAxisTitleAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            bool val = (bool)e.NewValue;
            if (axes.m_bYAxisTitleAutoplacement == val) return;
            axes.m_bYAxisTitleAutoplacement = val;
            axes.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Goes through SetAutoAdjustMargins, which may also free all chart draw data, before
        /// invalidating with flag 1024u.
        /// </summary>
        internal static void AutoAdjustMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            bool val = (bool)e.NewValue;
            if (axes.m_bAutoAdjustMargins == val) return;
            axes.SetAutoAdjustMargins(val);
            axes.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// The gap is compared with exact double equality, so any different value, however close,
        /// triggers invalidation.
        /// </summary>
        internal static void AutoAdjustAxisGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            double val = (double)e.NewValue;
            if (axes.m_dAutoAdjustAxisGap == val) return;
            axes.m_dAutoAdjustAxisGap = val;
            axes.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Both auto placement callbacks only store the enum and invalidate with flag 1024u.
        /// </summary>
        internal static void YAxisAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            YAxisAutoPlacement val = (YAxisAutoPlacement)e.NewValue;
            if (axes.m_YAxisAutoPlacement == val) return;
            axes.m_YAxisAutoPlacement = val;
            axes.InvalidateChart(1024u, null);
        }

        internal static void XAxisAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            XAxisAutoPlacement val = (XAxisAutoPlacement)e.NewValue;
            if (axes.m_XAxisAutoPlacement == val) return;
            axes.m_XAxisAutoPlacement = val;
            axes.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Switching to Stacked or Segmented is refused while the view's zoom-pan aspect ratio is
        /// anything other than Off. If the view, its zoom-pan options or its aspect ratio object is
        /// null, the check is skipped and the change goes through.
        /// </summary>
        internal static void YAxesLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            YAxesLayout val = (YAxesLayout)e.NewValue;
            if (axes.m_YAxesLayout == val) return;
            axes.m_YAxesLayout = val;

            // If the owner is null or not a ViewXY, view is null. The draw data freeing below is
            // then skipped, but the chart is still invalidated.
            ViewXY view = axes.m_owner as ViewXY;
            if ((axes.m_YAxesLayout == YAxesLayout.Stacked) || (axes.m_YAxesLayout == YAxesLayout.Segmented))
            {
                if (view != null && view.m_zoomPanOptions != null && view.m_zoomPanOptions.m_aspectRatio != null && view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
                {
                    // Reports a warning through the chart's message handler, naming the aspect
                    // ratio mode that blocked the change.
                    axes.m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, axes, $"Stacked Y-axis layout is not supported for aspect ratio: {view.m_zoomPanOptions.m_aspectRatio.m_aspectRatio}. Setting Layout to Layered.", "", false, null);
                    // The field is set back to Layered before SetCurrentValue. The callback that
                    // SetCurrentValue raises therefore finds the field already equal and returns
                    // at once, with no second warning or invalidation.
                    axes.m_YAxesLayout = YAxesLayout.Layered;
                    axes.SetCurrentValue(YAxesLayoutProperty, YAxesLayout.Layered);
                    return;
                }
            }

            // An accepted layout change frees both axis and series draw data, then invalidates
            // with flag 0 instead of the 1024u used by the placement settings.
            if (view != null)
            {
                view.FreeAxesDrawData();
                view.FreeAllSeriesDrawData(false);
            }
            axes.InvalidateChart(0, null);
        }

        /// <summary>
        /// Receives the value after CoerceSegmentsGap, so it lies in 0..200. It frees the owning
        /// view's series and axis draw data before invalidating, because PrepareSegmentDimensions
        /// places segments using this gap.
        /// </summary>
        internal static void SegmentsGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            int val = (int)e.NewValue;
            if (axes.m_iSegmentsGap == val) return;
            axes.m_iSegmentsGap = val;

            if (axes.m_owner != null)
            {
                var viewxy = (axes.m_owner as ViewXY);
                viewxy.FreeAllSeriesDrawData(false);
                viewxy.FreeAxesDrawData();
            }
            axes.InvalidateChart(0, null);
        }

        /// <summary>
        /// Only the mirror flag changes here; no draw data is freed before the 1024u invalidation.
        /// </summary>
        internal static void AutoShrinkSegmentsGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            bool val = (bool)e.NewValue;
            if (axes.m_bAutoShrinkSegmentsGap == val) return;
            axes.m_bAutoShrinkSegmentsGap = val;
            axes.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// This callback and the next three handle the grid strip and grid order settings. Each
        /// frees only the owning view's axis draw data, then invalidates with flag 0.
        /// </summary>
        internal static void YGridStripAxisIndexLayeredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            int val = (int)e.NewValue;
            if (axes.m_iYGridAxisIndex == val) return;
            axes.m_iYGridAxisIndex = val;
            if (axes.m_owner != null)
            {
                (axes.m_owner as ViewXY).FreeAxesDrawData();
            }
            axes.InvalidateChart(0, null);
        }

        internal static void XGridStripAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            int val = (int)e.NewValue;
            if (axes.m_iXGridAxisIndex == val) return;
            axes.m_iXGridAxisIndex = val;
            if (axes.m_owner != null)
            {
                (axes.m_owner as ViewXY).FreeAxesDrawData();
            }
            axes.InvalidateChart(0, null);
        }

        internal static void AxisGridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            XYAxisGridStrips val = (XYAxisGridStrips)e.NewValue;
            if (axes.m_axisGridStrips == val) return;
            axes.m_axisGridStrips = val;
            if (axes.m_owner != null)
            {
                (axes.m_owner as ViewXY).FreeAxesDrawData();
            }
            axes.InvalidateChart(0, null);
        }

        internal static void GridVisibilityOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = (AxisLayout)d;
            GridVisibilityOrder val = (GridVisibilityOrder)e.NewValue;
            if (axes.m_gridVisibilityOrder == val) return;
            axes.m_gridVisibilityOrder = val;
            if (axes.m_owner != null)
            {
                (axes.m_owner as ViewXY).FreeAxesDrawData();
            }
            axes.InvalidateChart(0, null);
        }

        /// <summary>
        /// Runs whenever Segments is replaced, including during construction. A reference-equal
        /// value does nothing. Otherwise the old collection is detached, the new one is attached
        /// and its segments are re-owned, and the owning view's axis draw data is freed before
        /// invalidation.
        /// </summary>
        private static void SegmentCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisLayout axes = d as AxisLayout;
            SegmentCollection val = e.NewValue as SegmentCollection;
            SegmentCollection oldValSeg = e.OldValue as SegmentCollection;
            if (oldValSeg != val)
            {
                // The field switches to the new collection before old and new are rewired, and a
                // null value leaves the field null.
                axes.m_listYAxisSegments = val;
                if (oldValSeg != null)
                {
                    // Detaching the old collection clears its weak owner reference and
                    // unsubscribes it from its collection-changed events.
                    oldValSeg.m_ownerWeakReference.Target = null;
                    oldValSeg.UnsubscribeFromCollectionChanged();
                }
                if (val != null)
                {
                    // The new collection gets this layout as its weak owner and is subscribed to
                    // its change events before its segments are re-owned.
                    val.m_ownerWeakReference.Target = axes;
                    val.SubscribeToCollectionChanged();
                    // Segments already present in the assigned collection get this layout as
                    // owner; foreach casts each element to YAxisSegment.
                    foreach (YAxisSegment s in val)
                    {
                        s.SetSubNodeOwners(axes);
                    }
                }
                if (axes.m_owner != null)
                {
                    (axes.m_owner as ViewXY).FreeAxesDrawData();
                }
                axes.InvalidateChart(0, null);
            }
        }
        #endregion Dependency Properties Changed Callback Methods

        #region Dependency Properties Coerce Value Callback Methods

        /// <summary>
        /// Clamps the gap to 0..200 before the changed callback sees it: -5 becomes 0, 350 becomes
        /// 200 and 20 stays 20.
        /// </summary>
        internal static object CoerceSegmentsGap(DependencyObject d, object value)
        {
            int val = (int)value;

            if (val < 0) val = 0;
            else if (val > 200) val = 200;

            return val;
        }
        #endregion

        #endregion Methods

        #region Properties
        /// <summary>
        /// Gets or sets automatic title placement of x-axis. Axis which is attached to this property, directly overwrites x-axis' Title properties' VerticalAlign and DistanceToAxis properties. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if place x-axis title automatically. If enabled overwrites x-axis' Title and Units two properties: VerticalAlign and DistanceToAxis. This is a dependency property.")]
        public bool XAxisTitleAutoPlacement
        {
            get
            {
                return (bool)GetValue(XAxisTitleAutoPlacementProperty);
            }
            set
            {
                // The changed callback copies the value into m_bXAxisTitleAutoplacement, which is
                // the copy read internally.
                SetValue(XAxisTitleAutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets automatic title placement of y-axis. Axis which is attached to this property, overwrites automatically y-axis' Title properties' HorizontalAlign and DistanceToAxis properties. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if place y-axis title automatically. If enabled overwrites y-axis' Title and Units two properties: HorizontalAlign and DistanceToAxis. This is a dependency property.")]
        public bool YAxisTitleAutoPlacement
        {
            get
            {
                return (bool)GetValue(YAxisTitleAutoPlacementProperty);
            }
            set
            {
                SetValue(YAxisTitleAutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets automatic margin calculation. Axis which is attached to this property, will act as main axis for all axes. All other axes are then separated from this axis by AutoAdjustAxisGap. All axes are then taken into account when calculating ViewXY margins. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if calculate margins automatically. This is a dependency property.")]
        public bool AutoAdjustMargins
        {
            // AutoAdjustMargins is the only property whose change also reaches
            // SetAutoAdjustMargins.
            get
            {
                return (bool)GetValue(AutoAdjustMarginsProperty);
            }
            set
            {
                SetValue(AutoAdjustMarginsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets gap between axes when caluclating margins. This is a dependency property.
        /// </summary>
        [Description("Gets or sets auto adjust axis gap. This is a dependency property.")]
        public double AutoAdjustAxisGap
        {
            // Read as double; the property is registered with default 5.0, because a dependency
            // property default must match its declared type.
            get
            {
                return (double)GetValue(AutoAdjustAxisGapProperty);
            }
            set
            {
                SetValue(AutoAdjustAxisGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets how y-axes are placed automatically. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axes auto placement. This is a dependency property.")]
        public YAxisAutoPlacement YAxisAutoPlacement
        {
            get
            {
                return (YAxisAutoPlacement)GetValue(YAxisAutoPlacementProperty);
            }
            set
            {
                SetValue(YAxisAutoPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets how x-axes are placed automatically. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X axes auto placement. This is a dependency property.")]
        public XAxisAutoPlacement XAxisAutoPlacement
        {
            get
            {
                return (XAxisAutoPlacement)GetValue(XAxisAutoPlacementProperty);
            }
            set
            {
                SetValue(XAxisAutoPlacementProperty, value);
            }
        }

        //stacked mode is not available for aspect ratio modes

        /// <summary>
        /// Gets or sets how y-axes are placed, when there's several y-axes defined. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axis mode, when there's several Y axes defined. This is a dependency property. ")]
        public YAxesLayout YAxesLayout
        {
            get
            {
                return (YAxesLayout)GetValue(YAxesLayoutProperty);
            }
            set
            {
                // A value of Stacked or Segmented can be reverted to Layered by
                // YAxesLayoutChanged, so reading this back may not return what was set.
                SetValue(YAxesLayoutProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets gap between y-axes. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gap between Y axes. This is a dependency property.")]
        public int StackedYAxesGap
        {
            // StackedYAxesGap and SegmentsGap read and write the same SegmentsGapProperty, so both
            // names share one value and one coercion.
            get
            {
                return (int)GetValue(SegmentsGapProperty);
            }
            set
            {
                SetValue(SegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets automatic stacked y-axes shrinking. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if automatically shrink stacked Y axes gap so that all Y axes can fit in graph. This is a dependency property.")]
        public bool AutoShrinkYAxesGap
        {
            // AutoShrinkYAxesGap and AutoShrinkSegmentsGap are two names for
            // AutoShrinkSegmentsGapProperty and always return the same value.
            get
            {
                return (bool)GetValue(AutoShrinkSegmentsGapProperty);
            }
            set
            {
                SetValue(AutoShrinkSegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets y gridstrip fill axis when Y Axes are layered. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y-grid fill axis index. This is a dependency property.")]
        public int YGridStripAxisIndexLayered
        {
            get
            {
                // This index is copied to m_iYGridAxisIndex; changing it frees the owning view's
                // axis draw data.
                return (int)GetValue(YGridStripAxisIndexLayeredProperty);
            }
            set
            {
                SetValue(YGridStripAxisIndexLayeredProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets x gridstrip fill axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X-grid fill axis index. This is a dependency property.")]
        public int XGridStripAxisIndex
        {
            get
            {
                return (int)GetValue(XGridStripAxisIndexProperty);
            }
            set
            {
                SetValue(XGridStripAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets axis grid strips. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis grid strip. This is a dependency property.")]
        public XYAxisGridStrips AxisGridStrips
        {
            get
            {
                return (XYAxisGridStrips)GetValue(AxisGridStripsProperty);
            }
            set
            {
                SetValue(AxisGridStripsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets visibility order of all axis grids. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid visibility order. This is a dependency property.")]
        public GridVisibilityOrder GridVisibilityOrder
        {
            get
            {
                return (GridVisibilityOrder)GetValue(GridVisibilityOrderProperty);
            }
            set
            {
                SetValue(GridVisibilityOrderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets gap between segments. This is a dependency property. This is wrapper for <see cref="StackedYAxesGap"/>.
        /// </summary>
        [Description("Gets or sets gap between segments. This is a dependency property.")]
        public int SegmentsGap
        {
            get
            {
                return (int)GetValue(SegmentsGapProperty);
            }
            set
            {
                SetValue(SegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets automatic stacked segments shrinking. This is a dependency property. This is a wrapper for <see cref="AutoShrinkYAxesGap"/>.
        /// </summary>
        [Description("Gets or sets if automatically shrink stacked segments gap so that all Y axes can fit in graph. This is a dependency property.")]
        public bool AutoShrinkSegmentsGap
        {
            get
            {
                return (bool)GetValue(AutoShrinkSegmentsGapProperty);
            }
            set
            {
                SetValue(AutoShrinkSegmentsGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Segments list. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets Segments list. This is a dependency property.")]
        public SegmentCollection Segments
        {
            // Uses as, so it returns null when the property holds null or something that is not a
            // SegmentCollection.
            get
            {
                return GetValue(SegmentsProperty) as SegmentCollection;
            }

            set
            {
                // Assigning a different collection rewires ownership and subscriptions through
                // SegmentCollectionChanged.
                SetValue(SegmentsProperty, value);
            }
        }
        #endregion Properties

        /// <summary>
        /// Freezable uses this factory to create instances for cloning. The parameterless
        /// constructor it calls also seeds a fresh collection with one segment.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisLayout();
        }

    }
}
