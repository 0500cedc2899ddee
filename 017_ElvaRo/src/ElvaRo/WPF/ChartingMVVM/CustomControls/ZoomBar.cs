/*
 * Drives a small overview chart shown beside a larger chart. It copies the larger chart's series
 * into an inner chart and lets the user pick the larger chart's visible X range by dragging edge
 * handles, a rectangle or a band, or by turning the mouse wheel; with a single Y axis it can also
 * pick the Y range. Construction builds the inner chart in CreateInnerLanneRen, and SetRange then
 * places the selection. Range changes flow both ways: user actions set the larger chart's axes,
 * and the larger chart's RangeChanged events come back through SetRange. Handlers that write to
 * the larger axes detach its RangeChanged handler around the write, so the change does not echo
 * back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Annotations;

namespace ElvaRo.WPF.ChartingMVVM.CustomControls
{
    public partial class ZoomBar : UserControl, IDisposable
    {
        #region Variables

        /// <summary>
        /// Overview chart built by CreateInnerLanneRen and hosted in chartGrid; every copied
        /// series, band, marker and annotation lives on it. It is null before the build and after
        /// Dispose, and most methods here dereference it without a check.
        /// </summary>
        private LightningChart m_chartSmaller;
        /// <summary>
        /// The chart whose axes the zoom bar drives and whose series it copies. It is set by a
        /// constructor or UpdateReference, and Dispose only drops the reference without disposing
        /// the chart.
        /// </summary>
        private LightningChart m_chartLarger;

        /// <summary>
        /// Options that choose which series kinds are copied, whether the Y selection is shown and
        /// how auto scaling behaves. Its change events are attached by InstallPropertyChanges and
        /// detached when the options are replaced or disposed.
        /// </summary>
        internal ZoomBarOptions m_zoomOptions;
        /// <summary>
        /// Shading above the Y selection. GetRectaglesFromYAxes stretches it from the selection's
        /// top to the inner Y axis maximum. It exists only when the larger chart has exactly one Y
        /// axis.
        /// </summary>
        internal AnnotationXY m_rectUpRange;
        /// <summary>
        /// Shading below the Y selection, from the inner Y axis minimum up to the selection's
        /// bottom. It is created and shown together with m_rectUpRange.
        /// </summary>
        internal AnnotationXY m_rectDownRange;
        /// <summary>
        /// Draggable selection rectangle. Its X bounds follow the selected X range and its Y bounds
        /// are the larger chart's Y range. It is the first annotation added to the inner chart, so
        /// code that reads m_listAnnotations[0] is reading this rectangle.
        /// </summary>
        internal AnnotationXY m_rectYRange;
        /// <summary>
        /// Shading left of the selection. It runs from the inner X axis minimum to ValueEnd, and
        /// ValueEnd is the start of the selection.
        /// </summary>
        internal Band m_leftBand;
        /// <summary>
        /// Shading right of the selection. ValueBegin is the end of the selection and ValueEnd is
        /// the inner X axis maximum.
        /// </summary>
        internal Band m_rightBand;
        /// <summary>
        /// Nearly transparent band spanning the selection. It is used instead of the rectangles
        /// when the larger chart has more than one Y axis, and dragging it moves the selected X
        /// range.
        /// </summary>
        internal Band m_midBand;
        /// <summary>
        /// Handle at the start of the selection. Its X value is kept equal to m_leftBand.ValueEnd,
        /// and its label shows that value.
        /// </summary>
        internal ChartEventMarker dragableRedBoundaryLeft;
        /// <summary>
        /// Handle at the end of the selection, kept equal to m_rightBand.ValueBegin and labelled
        /// with it.
        /// </summary>
        internal ChartEventMarker dragableRedBoundaryRight;
        /// <summary>
        /// Snapshot of the larger chart's axis ranges, taken when the selection rectangle is
        /// pressed. onDraggedByUser uses it to pin the direction that Pan excludes. The 0 to 100
        /// defaults stand until the first press.
        /// </summary>
        internal double m_dYMax = 100, m_dYMin, m_dXMax = 100, m_dXMin;
        internal ForcedTheme m_themeForced;
        /// <summary>
        /// Amount added to each inner Y axis maximum and taken from each minimum after ZoomToFit in
        /// ApplyAutoScale. For example, 5 turns a fitted range of 0 to 100 into -5 to 105.
        /// </summary>
        private double m_marginToAdd;

        /// <summary>
        /// True until ApplyAutoScale has run once, and set again by DoAutoScale. While it is true,
        /// ApplyAutoScale copies the larger chart's axis ranges instead of fitting the inner chart
        /// to its data.
        /// </summary>
        private bool m_isAutoScaleToValuesCall = true;
        /// <summary>
        /// Makes the first SetRange call that finds a selection rectangle also copy the larger
        /// chart's Y range into it. SetRange then clears the flag, and nothing sets it again.
        /// </summary>
        private bool m_updateWholeRange = true;

        /// <summary>
        /// When false, theme changes of the inner chart and the ThemeForced setter leave the colors
        /// of the bands, rectangles and handle labels untouched.
        /// </summary>
        public bool overrideThemeChanges = true;
        /// <summary>
        /// Which axes of the larger chart a drag of the selection rectangle changes: both, only Y
        /// (Vertical) or only X (Horizontal).
        /// </summary>
        public enum ZoomBarPanOptions
        {
            Both, Vertical, Horizontal
        }
        /// <summary>
        /// Light and Dark fix the overlay colors whatever the inner chart's theme; None lets
        /// colorThemeChanged derive them from the theme.
        /// </summary>
        public enum ForcedTheme
        {
            None, Light, Dark
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read by onDraggedByUser on every drag, so a change takes effect from the next drag.
        /// </summary>
        public ZoomBarPanOptions Pan { get; set; } = ZoomBarPanOptions.Both;
        /// <summary>
        /// The setter applies the colors at once through colorThemeChanged, which uses the inner
        /// chart and its bands. Set it only after the inner chart has been built.
        /// </summary>
        public ForcedTheme ThemeForced { get { return m_themeForced; } set { m_themeForced = value; colorThemeChanged(null, null); } }
        #endregion

        #region PropertyChanges

        /// <summary>
        /// Pushes the options' line and point visibility onto the inner point-line copies. It loops
        /// over the larger chart's count and indexes the inner list at the same positions, so the
        /// inner list must hold at least as many series. The whole loop runs inside one update of
        /// the inner chart.
        /// </summary>
        private void ZoomBar_PropertyChanged_SeriesToUse(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
        {
            m_chartSmaller.BeginUpdate();
            for (int i = 0; i < m_chartLarger.ViewXY.PointLineSeries.Count; i++)
            {
                if (e.PropToChange == PropertyToChange.LineVisible)
                {
                    m_chartSmaller.m_viewXY.m_listPointLineSeries[i].m_bLineVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.LineVisible;
                }
                else if (e.PropToChange == PropertyToChange.Points)
                {
                    m_chartSmaller.m_viewXY.m_listPointLineSeries[i].m_bPointsVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible;
                }
            }
            m_chartSmaller.EndUpdate();
        }
        /// <summary>
        /// Same as the point-line handler, applied to the freeform point-line copies, again indexed
        /// by the larger chart's count.
        /// </summary>
        private void ZoomBar_PropertyChanged_SeriesToUse2(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
        {
            m_chartSmaller.BeginUpdate();
            for (int i = 0; i < m_chartLarger.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                if (e.PropToChange == PropertyToChange.LineVisible)
                {
                    m_chartSmaller.m_viewXY.m_listFreeformPointLineSeries[i].m_bLineVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
                }
                else if (e.PropToChange == PropertyToChange.Points)
                {
                    m_chartSmaller.m_viewXY.m_listFreeformPointLineSeries[i].m_bPointsVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
                }
            }
            m_chartSmaller.EndUpdate();
        }
        /// <summary>
        /// Area copies also react to Fill. Showing the fill restores the larger series' two fill
        /// colors; hiding it sets both to transparent, which keeps the fill style but makes it
        /// invisible.
        /// </summary>
        private void ZoomBar_PropertyChanged_SeriesToUse3(object sender,ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
        {
            m_chartSmaller.BeginUpdate();
            for (int i = 0; i < m_chartLarger.ViewXY.AreaSeries.Count; i++)
            {
                if (e.PropToChange == PropertyToChange.LineVisible)
                {
                    m_chartSmaller.m_viewXY.m_listAreaSeries[i].m_bLineVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.LineVisible;
                }
                else if (e.PropToChange == PropertyToChange.Points)
                {
                    m_chartSmaller.m_viewXY.m_listAreaSeries[i].m_bPointsVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.PointsVisible;
                }
                else if (e.PropToChange == PropertyToChange.Fill)
                {
                    // The gradient color and the base color are switched together, so a gradient
                    // fill vanishes completely when hidden.
                    m_chartSmaller.m_viewXY.m_listAreaSeries[i].m_fill.GradientColor = this.m_zoomOptions.SeriesToUse.AreaSeries.FillVisible ? this.m_chartLarger.ViewXY.AreaSeries[i].Fill.GradientColor : Colors.Transparent;
                    m_chartSmaller.m_viewXY.m_listAreaSeries[i].m_fill.Color = this.m_zoomOptions.SeriesToUse.AreaSeries.FillVisible ? this.m_chartLarger.ViewXY.AreaSeries[i].Fill.Color : Colors.Transparent;
                }
            }
            m_chartSmaller.EndUpdate();
        }
        /// <summary>
        /// For high-low copies, each line or point toggle sets the high and the low flag together,
        /// so both sides always look alike. Fill switches the normal and the reverse fill as a
        /// pair.
        /// </summary>
        private void ZoomBar_PropertyChanged_SeriesToUse4(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
        {
            m_chartSmaller.BeginUpdate();
            for (int i = 0; i < m_chartLarger.ViewXY.HighLowSeries.Count; i++)
            {
                if (e.PropToChange == PropertyToChange.LineVisible)
                {
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_bLineVisible = this.ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_bLineVisibleLow = this.ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                }
                else if (e.PropToChange == PropertyToChange.Points)
                {
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_bPointsVisibleHigh = this.ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_bPointsVisibleLow = this.ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                }
                else if(e.PropToChange== PropertyToChange.Fill)
                {
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_fill.GradientColor = this.m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? this.m_chartLarger.ViewXY.HighLowSeries[i].Fill.GradientColor : Colors.Transparent;
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_fill.Color = this.m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? this.m_chartLarger.ViewXY.HighLowSeries[i].Fill.Color : Colors.Transparent;
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_fillReverse.GradientColor = this.m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? this.m_chartLarger.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : Colors.Transparent;
                    m_chartSmaller.m_viewXY.m_listHighLowSeries[i].m_fillReverse.Color = this.m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? this.m_chartLarger.ViewXY.HighLowSeries[i].ReverseFill.Color : Colors.Transparent;
                }
                
            }
            m_chartSmaller.EndUpdate();
        }
        /// <summary>
        /// General option changes. ShowYAxisRange shows or hides the three Y rectangles together,
        /// and only when they exist (single-Y-axis set-up). AutoFit re-runs ApplyAutoScale with the
        /// current options.
        /// </summary>
        private void ZoomBar_PropertyChanged(object sender, ZoomBarOptions.PropertyChangedInOptions e)
        {
            m_chartSmaller.BeginUpdate();
            if (e.PropToChange == PropertyToChange.ShowYAxisRange && m_rectYRange != null)
            {
                m_rectYRange.m_bVisible = m_zoomOptions.ShowYMinMax;
                m_rectUpRange.m_bVisible = m_zoomOptions.ShowYMinMax;
                m_rectDownRange.m_bVisible = m_zoomOptions.ShowYMinMax;
            }
            if (e.PropToChange == PropertyToChange.AutoFit)
            {
                ApplyAutoScale();
            }
            m_chartSmaller.EndUpdate();
        }

        #endregion

        #region GettersSetters


        /// <summary>
        /// Replacing the options moves the event subscriptions from the old object to the new one.
        /// The inner chart is not rebuilt here, so series copied under the old options stay until
        /// Invalidate or UpdateReference rebuilds them. Assigning null leaves no option handlers
        /// attached.
        /// </summary>
        public ZoomBarOptions ZoomBarOptions
        {
            get
            {
                return this.m_zoomOptions;
            }
            set
            {
                // Detaching from the old options first stops them from still calling into this
                // control after the swap.
                if (m_zoomOptions != null)
                {
                    this.m_zoomOptions.SeriesToUse.PointlineSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse;
                    this.m_zoomOptions.SeriesToUse.FreeformPointlineSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse2;
                    this.m_zoomOptions.SeriesToUse.AreaSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse3;
                    this.m_zoomOptions.SeriesToUse.HighlowSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse4;
                    this.m_zoomOptions.PropertyChanged -= ZoomBar_PropertyChanged;
                }
                this.m_zoomOptions = value;
                InstallPropertyChanges();
            }
        }

        /// <summary>
        /// Setting the margin re-runs ApplyAutoScale at once. The margin itself only applies in the
        /// fit-to-data branch there.
        /// </summary>
        public double MarginToAdd { get { return m_marginToAdd; } set { m_marginToAdd = value; ApplyAutoScale(); } }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the overview for the given chart with default options. It starts with the middle
        /// third of the larger chart's X range selected: for an axis from 0 to 90 the selection is
        /// 30 to 60.
        /// </summary>
        public ZoomBar(ref LightningChart chart)
        {
            m_chartLarger = chart;
            m_zoomOptions = new ZoomBarOptions();
            // The option handlers are attached before the overview is built. CreateInnerLanneRen
            // reads m_zoomOptions and the larger chart, and SetRange needs the bands and markers
            // it creates.
            InstallPropertyChanges();
            InitializeComponent();
            CreateInnerLanneRen();
            double min = m_chartLarger.ViewXY.XAxes[0].Minimum;
            double max = m_chartLarger.ViewXY.XAxes[0].Maximum;
            SetRange(min + (max - min) / 3, max - (max - min) / 3);
            // The inner chart is added to the visual tree only after it is fully built and the
            // selection has been placed.
            chartGrid.Children.Add(m_chartSmaller);
        }

        /// <summary>
        /// With this constructor no larger chart is known yet, so InitializeWithChart returns at
        /// once. The overview is built only through UpdateReference.
        /// </summary>
        public ZoomBar()
        {
            InitializeComponent();
            InitializeWithChart();
        }

        /// <summary>
        /// Same build sequence as the chart constructors, guarded so that it does nothing while
        /// m_chartLarger is null.
        /// </summary>
        private void InitializeWithChart()
        {
            if (m_chartLarger == null)
            {
                return;
            }
            InstallPropertyChanges();
            CreateInnerLanneRen();
            double min = m_chartLarger.ViewXY.XAxes[0].Minimum;
            double max = m_chartLarger.ViewXY.XAxes[0].Maximum;
            SetRange(min + (max - min) / 3, max - (max - min) / 3);
            chartGrid.Children.Add(m_chartSmaller);
        }

        /// <summary>
        /// Like the first constructor but with caller-supplied options. The options are assigned
        /// before InstallPropertyChanges and CreateInnerLanneRen read them.
        /// </summary>
        public ZoomBar(ref LightningChart chart, ZoomBarOptions zoom)
        {
            m_zoomOptions = zoom;
            m_chartLarger = chart;
            InstallPropertyChanges();
            InitializeComponent();
            CreateInnerLanneRen();
            double min = m_chartLarger.ViewXY.XAxes[0].Minimum;
            double max = m_chartLarger.ViewXY.XAxes[0].Maximum;
            SetRange(min + (max - min) / 3, max - (max - min) / 3);
            chartGrid.Children.Add(m_chartSmaller);
        }

        #endregion

        #region Functions

        /// <summary>
        /// This attaches only the option handlers; the chart-side handlers are attached in
        /// CreateInnerLanneRen and InvalidateYAxis. Calling it twice without
        /// UnInstallPropertyChanges makes each handler run twice.
        /// </summary>
        private void InstallPropertyChanges()
        {

            // With null options nothing is attached.
            if (m_zoomOptions != null)
            {
                this.m_zoomOptions.SeriesToUse.PointlineSeries.PropertyChanged += ZoomBar_PropertyChanged_SeriesToUse;
                this.m_zoomOptions.SeriesToUse.FreeformPointlineSeries.PropertyChanged += ZoomBar_PropertyChanged_SeriesToUse2;
                this.m_zoomOptions.SeriesToUse.AreaSeries.PropertyChanged += ZoomBar_PropertyChanged_SeriesToUse3;
                this.m_zoomOptions.SeriesToUse.HighlowSeries.PropertyChanged += ZoomBar_PropertyChanged_SeriesToUse4;
                this.m_zoomOptions.PropertyChanged += ZoomBar_PropertyChanged;
            }
        }

        /// <summary>
        /// Detaches the option handlers and every handler this control put on either chart. When
        /// m_chartSmaller exists, the bands and both boundary markers are expected to exist too,
        /// since CreateInnerLanneRen creates them all.
        /// </summary>
        private void UnInstallPropertyChanges()
        {
            // Option handlers are removed first; they are the ones InstallPropertyChanges added.
            if (m_zoomOptions != null)
            {
                this.m_zoomOptions.SeriesToUse.PointlineSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse;
                this.m_zoomOptions.SeriesToUse.FreeformPointlineSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse2;
                this.m_zoomOptions.SeriesToUse.AreaSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse3;
                this.m_zoomOptions.SeriesToUse.HighlowSeries.PropertyChanged -= ZoomBar_PropertyChanged_SeriesToUse4;
                this.m_zoomOptions.PropertyChanged -= ZoomBar_PropertyChanged;
            }

            // Chart-side handlers exist only after CreateInnerLanneRen has built the inner chart,
            // so this block is skipped before the build.
            if (m_chartSmaller != null)
            {
                m_leftBand.ValuesChanged -= OnBandChanged;
                m_rightBand.ValuesChanged -= OnBandChanged;
                m_chartSmaller.PreviewMouseWheel -= OnMouseWheelChart;
                m_chartSmaller.AfterRendering -= m_chartSmaller_AfterRendering;
                dragableRedBoundaryLeft.DraggedByUser -= changableRedBoundary_DraggedByUser;
                dragableRedBoundaryRight.DraggedByUser -= changableRedBoundary_DraggedByUser;

                if (m_rectYRange != null)
                {
                    m_rectYRange.DraggedByUser -= onDraggedByUser;
                    m_rectYRange.MouseDown -= m_rectYRange_MouseDown;
                }
            }
            // Each level is checked on its own because the larger chart may lack a view or axes.
            // Removing a handler that is not attached leaves a C# event unchanged, so these
            // removals are harmless when nothing was added.
            if (m_chartLarger != null)
            {
                if (m_chartLarger.ViewXY != null)
                {
                    if (m_chartLarger.ViewXY.m_listYAxes != null)
                    {
                        if (m_chartLarger.ViewXY.m_listYAxes.Count > 0)
                        {
                            m_chartLarger.ViewXY.m_listYAxes[0].RangeChanged -= OnLargerChartYRangeChanged;
                        }
                    }
                }
                if (m_chartLarger.ViewXY != null)
                {
                    if (m_chartLarger.ViewXY.m_listXAxes != null)
                    {
                        if (m_chartLarger.ViewXY.m_listXAxes.Count > 0)
                        {
                            m_chartLarger.ViewXY.m_listXAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the user drags the selection rectangle and applies its bounds to the larger
        /// chart according to Pan. The X part copies the rectangle's left and right edges into the
        /// side bands and sets the larger X axis to that span. The Y part sets the larger chart's
        /// first Y axis to the rectangle's Y bounds. Both charts stay in update mode so the changes
        /// are drawn once.
        /// </summary>
        private void onDraggedByUser(object sender, MouseEventArgs e)
        {
            // The selection rectangle is the first annotation of the inner chart, hence index 0.
            // The same index also picks the larger chart's first Y axis.
            int rectIndex = 0;
            m_chartSmaller.BeginUpdate();
            m_chartLarger.BeginUpdate();
            if (Pan != ZoomBarPanOptions.Vertical)
            {
                m_leftBand.m_dValueEnd = m_chartSmaller.ViewXY.m_listAnnotations[rectIndex].m_boundsAxisValues.m_dXMin;
                m_rightBand.m_dValueBegin = m_chartSmaller.ViewXY.m_listAnnotations[rectIndex].m_boundsAxisValues.m_dXMax;
                // In Horizontal mode the rectangle's Y bounds go back to the range saved at
                // mouse-down, so the drag only moves it sideways.
                if (Pan == ZoomBarPanOptions.Horizontal)
                {
                    ((AnnotationXY)sender).m_boundsAxisValues.m_dYMin = m_dYMin;
                    ((AnnotationXY)sender).m_boundsAxisValues.m_dYMax = m_dYMax;
                }

                // The X handler is detached so this axis change does not come back through
                // OnLargerChartXRangeChanged into SetRange while the drag is being applied.
                m_chartLarger.ViewXY.m_listXAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
                m_chartLarger.ViewXY.m_listXAxes[0].SetRange(m_leftBand.ValueEnd, m_rightBand.ValueBegin);
                m_chartLarger.ViewXY.m_listXAxes[0].RangeChanged += OnLargerChartXRangeChanged;
            }
            if (Pan != ZoomBarPanOptions.Horizontal)
            {
                // Vertical and Both modes: the Y handler is detached for the same reason, and the
                // larger Y axis then takes the rectangle's Y bounds.
                m_chartLarger.ViewXY.m_listYAxes[rectIndex].RangeChanged -= OnLargerChartYRangeChanged;
                m_chartLarger.ViewXY.m_listYAxes[rectIndex].SetRange(m_chartSmaller.ViewXY.m_listAnnotations[rectIndex].m_boundsAxisValues.m_dYMin, m_chartSmaller.ViewXY.m_listAnnotations[rectIndex].m_boundsAxisValues.m_dYMax);
                ((AnnotationXY)sender).m_boundsAxisValues.m_dXMin = m_dXMin;
                ((AnnotationXY)sender).m_boundsAxisValues.m_dXMax = m_dXMax;
                // The rectangle's X bounds were just set back to the range saved at mouse-down,
                // and the shading is redrawn around the new Y bounds. In Both mode the bands
                // already hold the dragged X edges, and the after-rendering handler moves the
                // rectangle back onto them.
                GetRectaglesFromYAxes();
                m_chartLarger.ViewXY.m_listYAxes[rectIndex].RangeChanged += OnLargerChartYRangeChanged;
            }
            m_chartLarger.EndUpdate();
            m_chartSmaller.EndUpdate();
        }

        /// <summary>
        /// After each render of the inner chart, pulls the boundary handles and the selection
        /// rectangle's X bounds onto the band edges, which hold the selection. Another update is
        /// requested only when something moved, so a render with nothing to align ends the cycle.
        /// </summary>
        void m_chartSmaller_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            bool doUpdate = false;
            if (m_leftBand.ValueEnd != dragableRedBoundaryLeft.m_dXValue)
            {
                dragableRedBoundaryLeft.m_dXValue = m_leftBand.ValueEnd;
                doUpdate = true;
            }
            if (m_rightBand.ValueBegin != dragableRedBoundaryRight.m_dXValue)
            {
                dragableRedBoundaryRight.m_dXValue = m_rightBand.ValueBegin;
                doUpdate = true;
            }
            if (m_rectYRange != null)
            {
                if (m_rectYRange.m_boundsAxisValues.m_dXMin != m_leftBand.ValueEnd || m_rectYRange.m_boundsAxisValues.m_dXMax != m_rightBand.ValueBegin)
                {
                    // The drag handler is detached while the rectangle is moved from code, so the
                    // move is not handled as a user drag.
                    m_rectYRange.DraggedByUser -= onDraggedByUser;
                    m_rectYRange.m_boundsAxisValues.m_dXMin = m_leftBand.ValueEnd;
                    m_rectYRange.m_boundsAxisValues.m_dXMax = m_rightBand.ValueBegin;
                    GetRectaglesFromYAxes();
                    m_rectYRange.DraggedByUser += onDraggedByUser;
                    doUpdate = true;
                }
            }
            // An empty BeginUpdate/EndUpdate pair is enough to have the aligned objects drawn.
            if (doUpdate)
            {
                m_chartSmaller.BeginUpdate();
                m_chartSmaller.EndUpdate();
            }
        }
        /// <summary>
        /// Records the larger chart's current X and Y ranges when the rectangle is pressed.
        /// onDraggedByUser restores the rectangle to them in the direction Pan keeps fixed.
        /// </summary>
        private void m_rectYRange_MouseDown(object sender, MouseEventArgs e)
        {

            m_dYMin = m_chartLarger.ViewXY.m_listYAxes[0].m_dMinimum;
            m_dYMax = m_chartLarger.ViewXY.m_listYAxes[0].m_dMaximum;
            m_dXMin = m_chartLarger.ViewXY.m_listXAxes[0].m_dMinimum;
            m_dXMax = m_chartLarger.ViewXY.m_listXAxes[0].m_dMaximum;

        }
        /// <summary>
        /// Function to update reference to larger chart, after instatiating ZoomBar
        /// </summary>
        /// <param name="chart">new reference to larger LightningChart</param>
        public void UpdateReference(ref LightningChart chart)
        {
            // Dispose detaches every handler and drops the old inner chart and overlays, and the
            // build below repeats the constructor sequence with fresh default options. Unlike the
            // constructors, the selection starts as the larger chart's whole X range.
            Dispose();
            m_chartLarger = chart;
            m_zoomOptions = new ZoomBarOptions();
            InstallPropertyChanges();
            CreateInnerLanneRen();
            SetRange(m_chartLarger.m_viewXY.m_listXAxes[0].m_dMinimum, m_chartLarger.m_viewXY.m_listXAxes[0].m_dMaximum);
            chartGrid.Children.Add(m_chartSmaller);
        }

        /// <summary>
        /// Function to update reference to larger chart, after instatiating ZoomBar
        /// </summary>
        /// <param name="chart">new reference to larger LightningChart</param>
        /// <param name="options">new options for zoomBar</param>
        public void UpdateReference(ref LightningChart chart, ZoomBarOptions options)
        {
            // Same as the other overload, but the supplied options are kept instead of new
            // defaults. They are assigned before InstallPropertyChanges attaches to them.
            Dispose();
            m_chartLarger = chart;
            m_zoomOptions = options;
            InstallPropertyChanges();
            CreateInnerLanneRen();
            SetRange(m_chartLarger.m_viewXY.m_listXAxes[0].m_dMinimum, m_chartLarger.m_viewXY.m_listXAxes[0].m_dMaximum);
            chartGrid.Children.Add(m_chartSmaller);
        }

        /// <summary>
        /// Standard dispose pattern: the managed clean-up runs, and finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detaches the handlers while m_zoomOptions is still set, since UnInstallPropertyChanges
        /// checks it, and then disposes the inner chart and each overlay object. The larger chart
        /// is only dropped, not disposed. The overlay fields are nulled whether or not disposing is
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_zoomOptions != null)
                {
                    // Must run before the inner chart and overlays are released, because it reads
                    // them to detach their handlers.
                    UnInstallPropertyChanges();
                    m_zoomOptions = null;
                }
                if (m_chartSmaller != null)
                {
                    m_chartSmaller.Dispose();
                    m_chartSmaller = null;
                }

                if (m_chartLarger != null)
                {
                    m_chartLarger = null;
                }

                if (m_rectUpRange != null)
                    m_rectUpRange.Dispose();
                if (m_rectDownRange != null)
                    m_rectDownRange.Dispose();
                if (m_rectYRange != null)
                    m_rectYRange.Dispose();
                if (m_leftBand != null)
                    m_leftBand.Dispose();
                if (m_rightBand != null)
                    m_rightBand.Dispose();
                if (m_midBand != null)
                    m_midBand.Dispose();
                if (dragableRedBoundaryLeft != null)
                    dragableRedBoundaryLeft.Dispose();
                if (dragableRedBoundaryRight != null)
                    dragableRedBoundaryRight.Dispose();
            }
            // Nulling the overlays lets the null checks in the theme, wheel and rendering code see
            // that they are gone.
            m_rectUpRange = null;
            m_rectDownRange = null;
            m_rectYRange = null;
            m_leftBand = null;
            m_rightBand = null;
            m_midBand = null;
            dragableRedBoundaryLeft = null;
            dragableRedBoundaryRight = null;
        }

        /// <summary>
        /// Builds the inner chart from scratch: one X and one Y axis without grids, zoom or pan;
        /// extra Y axes and segments through InvalidateYAxis; the two side bands; and either the
        /// three Y rectangles (one Y axis on the larger chart) or the middle band (several Y axes).
        /// It then copies each series kind the options enable, creates the boundary handles and
        /// runs the first auto scale. All of this happens inside one BeginUpdate/EndUpdate pair.
        /// </summary>
        private void CreateInnerLanneRen()
        {
            m_chartSmaller = new LightningChart
            {
                ChartName = StringTable.ZoomBarChartName,
            };
            // Theme changes of the inner chart recolor the overlays through colorThemeChanged.
            m_chartSmaller.ThemeColorChanged += OnColorThemeChanged;
            m_chartSmaller.BeginUpdate();
            // Index 0 of each axis list is used throughout this control. The legend box added here
            // is hidden again at the end of the build.
            m_chartSmaller.m_viewXY.XAxes.Add(new AxisX());
            m_chartSmaller.m_viewXY.YAxes.Add(new AxisY());
            m_chartSmaller.m_viewXY.LegendBoxes.Add(new ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY());

            m_chartSmaller.m_viewXY.m_listXAxes[0].m_majorGrid.m_bVisible = false;
            m_chartSmaller.m_viewXY.m_listXAxes[0].m_minorGrid.m_bVisible = false;
            m_chartSmaller.m_viewXY.m_listYAxes[0].m_majorGrid.m_bVisible = false;
            m_chartSmaller.m_viewXY.m_listYAxes[0].m_minorGrid.m_bVisible = false;
            m_chartSmaller.m_viewXY.m_axisLayout.m_iSegmentsGap = 1;
            // Fixed margins in device-independent pixels: 80 left, 10 top, 30 right and 26 bottom.
            m_chartSmaller.m_viewXY.m_margins = new Thickness(80, 10, 30, 26);
            // Mouse zoom and pan of the inner chart are switched off, so its view changes only
            // through ApplyAutoScale. User input reaches the larger chart through the selection
            // controls.
            m_chartSmaller.m_viewXY.m_zoomPanOptions.m_bAltEnabled = false;
            m_chartSmaller.m_viewXY.m_zoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
            m_chartSmaller.m_viewXY.m_zoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
            m_chartSmaller.m_viewXY.m_listYAxes[0].m_bZoomingEnabled = false;
            m_chartSmaller.m_viewXY.m_listXAxes[0].m_bZoomingEnabled = false;
            // The X axis copies the larger chart's value type. Handle labels depend on it:
            // DateTime and Time axes show dates, and other types show formatted numbers.
            m_chartSmaller.m_viewXY.m_listXAxes[0].m_valueType = m_chartLarger.m_viewXY.m_listXAxes[0].m_valueType;
            m_chartSmaller.m_viewXY.m_listYAxes[0].m_bPanningEnabled = false;
            m_chartSmaller.m_viewXY.m_listXAxes[0].m_bPanningEnabled = false;

            m_chartSmaller.m_title.m_enumAlign = ChartTitleAlignment.TopLeftMargin;
            m_chartSmaller.m_title.Text = StringTable.ZoomBarTitle;

            // Runs before the bands and rectangles exist, so its visibility code finds no
            // rectangles and only changes handlers. It also adds the extra Y axes that the series
            // copies later index by AssignYAxisIndex.
            InvalidateYAxis();

            // Both side bands start with the same semi-transparent fill until a theme change
            // recolors them, and neither can be dragged by the user.
            m_leftBand = new ElvaRo.WPF.ChartingMVVM.SeriesXY.Band();
            m_leftBand.Fill.Color = Color.FromArgb(100, 199, 121, 8);
            m_leftBand.Fill.GradientColor = Color.FromArgb(100, 199, 121, 8);

            m_chartSmaller.PreviewMouseWheel += OnMouseWheelChart;
            // A value change on either side band goes to OnBandChanged, which moves the larger
            // chart's X range.
            m_leftBand.ValuesChanged += OnBandChanged;
            m_leftBand.AllowUserInteraction = false;
            m_chartSmaller.m_viewXY.Bands.Add(m_leftBand);

            m_rightBand = new ElvaRo.WPF.ChartingMVVM.SeriesXY.Band();
            m_rightBand.Fill.Color = Color.FromArgb(100, 199, 121, 8);
            m_rightBand.Fill.GradientColor = Color.FromArgb(100, 199, 121, 8);
            m_rightBand.ValuesChanged += OnBandChanged;
            m_rightBand.AllowUserInteraction = false;
            m_chartSmaller.m_viewXY.Bands.Add(m_rightBand);

            // Keeps the handles and rectangle aligned to the bands after each render of the inner
            // chart.
            m_chartSmaller.AfterRendering += m_chartSmaller_AfterRendering;
            // The Y selection is offered only when the larger chart has exactly one Y axis; with
            // more, the middle band gives an X-only selection.
            if (m_chartLarger.m_viewXY.YAxes.Count == 1)
            {
                // The selection rectangle is positioned in axis values. It can be dragged but not
                // resized, rotated or re-anchored, and is drawn behind the series with a 3-pixel
                // red border.
                m_rectYRange = new AnnotationXY(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0]);
                m_rectYRange.AllowUserInteraction = true;
                m_rectYRange.AllowResize = false;
                m_rectYRange.AllowRotate = false;
                m_rectYRange.AllowDragging = true;
                m_rectYRange.AllowAnchorAdjust = false;
                m_rectYRange.AllowTargetMove = false;
                m_rectYRange.ClipInsideGraph = true;
                m_rectYRange.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
                m_rectYRange.Fill.Color = Color.FromArgb(50, 199, 121, 8);
                m_rectYRange.BorderLineStyle.Color = Colors.Red;
                m_rectYRange.BorderLineStyle.Width = 3;
                m_rectYRange.BorderLineStyle.AntiAliasing = LineAntialias.None;
                m_rectYRange.BorderVisible = true;
                m_rectYRange.Style = AnnotationStyle.Rectangle;
                m_rectYRange.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
                m_rectYRange.Shadow.Visible = false;
                m_rectYRange.Fill.Style = RectFillStyle.ColorOnly;
                m_rectYRange.Fill.GradientFill = GradientFill.Solid;
                m_rectYRange.TextStyle.Visible = false;
                m_rectYRange.Behind = true;
                m_rectYRange.Highlight = Highlight.None;
                m_rectYRange.DraggedByUser += onDraggedByUser;
                m_rectYRange.MouseDown += m_rectYRange_MouseDown;
                // Added before the two shading rectangles, so it is annotation 0 of the inner
                // chart.
                m_chartSmaller.m_viewXY.Annotations.Add(m_rectYRange);

                // The two shading rectangles ignore the mouse and are drawn in front of the
                // series, darkening everything outside the Y selection.
                m_rectUpRange = new AnnotationXY(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0]);
                m_rectUpRange.AllowUserInteraction = false;
                m_rectUpRange.AllowResize = false;
                m_rectUpRange.AllowRotate = false;
                m_rectUpRange.AllowDragging = false;
                m_rectUpRange.AllowAnchorAdjust = false;
                m_rectUpRange.AllowTargetMove = false;
                m_rectUpRange.ClipInsideGraph = true;
                m_rectUpRange.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
                m_rectUpRange.Fill.Color = Color.FromArgb(210, 0, 0, 0);
                m_rectUpRange.BorderVisible = false;
                m_rectUpRange.Style = AnnotationStyle.Rectangle;
                m_rectUpRange.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
                m_rectUpRange.Shadow.Visible = false;
                m_rectUpRange.Fill.Style = RectFillStyle.ColorOnly;
                m_rectUpRange.Fill.GradientFill = GradientFill.Solid;
                m_rectUpRange.TextStyle.Visible = false;
                m_rectUpRange.Behind = false;
                m_rectUpRange.Highlight = Highlight.None;
                m_chartSmaller.m_viewXY.Annotations.Add(m_rectUpRange);

                // The lower rectangle binds to the last Y axis. In this branch there is only one,
                // so it is the same axis as for the others.
                m_rectDownRange = new AnnotationXY(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartSmaller.m_viewXY.YAxes.Count - 1]);
                m_rectDownRange.AllowUserInteraction = false;
                m_rectDownRange.AllowResize = false;
                m_rectDownRange.AllowRotate = false;
                m_rectDownRange.AllowDragging = false;
                m_rectDownRange.AllowAnchorAdjust = false;
                m_rectDownRange.AllowTargetMove = false;
                m_rectDownRange.ClipInsideGraph = true;
                m_rectDownRange.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
                m_rectDownRange.Fill.Color = Color.FromArgb(210, 0, 0, 0);
                m_rectDownRange.BorderVisible = false;
                m_rectDownRange.Style = AnnotationStyle.Rectangle;
                m_rectDownRange.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
                m_rectDownRange.Shadow.Visible = false;
                m_rectDownRange.Fill.Style = RectFillStyle.ColorOnly;
                m_rectDownRange.Fill.GradientFill = GradientFill.Solid;
                m_rectDownRange.TextStyle.Visible = false;
                m_rectDownRange.Behind = false;
                m_rectDownRange.Highlight = Highlight.None;
                m_chartSmaller.m_viewXY.Annotations.Add(m_rectDownRange);
            }
            else
            {
                // The middle band is bound to the X axis and can be moved but not resized. Its
                // alpha of 1 keeps it practically invisible while it stays draggable.
                m_midBand = new ElvaRo.WPF.ChartingMVVM.SeriesXY.Band(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0]);
                m_midBand.Fill.Color = Color.FromArgb(1, 0, 0, 0);
                m_midBand.Fill.GradientColor = Color.FromArgb(1, 0, 0, 0);
                m_midBand.DraggedByUser += m_midBand_DraggedByUser;
                m_midBand.AllowUserInteraction = true;
                m_midBand.AllowResizeByUser = false;
                m_midBand.AllowMoveByUser = true;
                m_midBand.Binding = AxisBinding.XAxis;
                m_midBand.Highlight = Highlight.None;
                // SetRange later moves both ends of the middle band onto the selection edges.
                m_midBand.m_dValueEnd = m_rightBand.m_dValueBegin;
                m_midBand.m_dValueBegin = m_rightBand.m_dValueEnd;
                m_chartSmaller.m_viewXY.Bands.Add(m_midBand);
            }
            // Handler set-up for the larger chart. Each handler is removed before it is added, so
            // it ends up attached once even though InvalidateYAxis may already have added it. With
            // several Y axes only the X handler is attached here; with ShowYMinMax off, neither
            // is.
            if (m_chartLarger.m_viewXY.YAxes.Count == 1 && m_zoomOptions.ShowYMinMax)
            {
                if (m_rectUpRange != null)
                {
                    m_rectUpRange.Visible = true;
                    m_rectDownRange.Visible = true;
                    m_rectYRange.Visible = true;
                }
                m_chartLarger.m_viewXY.YAxes[0].RangeChanged -= OnLargerChartYRangeChanged;
                m_chartLarger.m_viewXY.YAxes[0].RangeChanged += OnLargerChartYRangeChanged;
                m_chartLarger.m_viewXY.XAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
                m_chartLarger.m_viewXY.XAxes[0].RangeChanged += OnLargerChartXRangeChanged;
            }
            else if (m_chartLarger.m_viewXY.YAxes.Count > 1 && m_zoomOptions.ShowYMinMax)
            {
                if (m_rectUpRange != null)
                {
                    m_rectUpRange.Visible = false;
                    m_rectDownRange.Visible = false;
                    m_rectYRange.Visible = false;
                }
                m_chartLarger.m_viewXY.XAxes[0].RangeChanged += OnLargerChartXRangeChanged;
            }
            else
            {
                if (m_rectUpRange != null)
                {
                    m_rectUpRange.Visible = false;
                    m_rectDownRange.Visible = false;
                    m_rectYRange.Visible = false;
                }
            }


            // Each series kind is copied only when the options ask for it: line-based kinds when
            // lines, points or fill are visible, and the other kinds by a single flag.
            if ((m_zoomOptions.SeriesToUse.PointlineSeries.PointsVisible || m_zoomOptions.SeriesToUse.PointlineSeries.LineVisible))
            {
                UpdatePointlineSeries();
            }
            if ((m_zoomOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible || m_zoomOptions.SeriesToUse.FreeformPointlineSeries.LineVisible))
            {
                UpdateFreeformPointLineSeries();
            }
            if ((m_zoomOptions.SeriesToUse.AreaSeries.LineVisible || m_zoomOptions.SeriesToUse.AreaSeries.PointsVisible || m_zoomOptions.SeriesToUse.AreaSeries.FillVisible))
            {
                UpdateAreaSeries();
            }
            if ((m_zoomOptions.SeriesToUse.HighlowSeries.LineVisible || m_zoomOptions.SeriesToUse.HighlowSeries.PointsVisible || m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible))
            {
                UpdateHighLowSeries();
            }

            // Event marker copies are made before the boundary handles are created, so on a fresh
            // build UpdateChartEventMarker finds no handles to remove.
            if (m_zoomOptions.SeriesToUse.ChartEventMarkers)
            {
                UpdateChartEventMarker();
            }
            if (m_zoomOptions.SeriesToUse.LineCollections)
            {
                UpdateLineCollection();
            }
            if (m_zoomOptions.SeriesToUse.SampleDataBlockSeries)
            {
                UpdateSampleDataBlockSeries();
            }
            if (m_zoomOptions.SeriesToUse.DigitalLineSeries)
            {
                UpdateDigitalLineSeries();
            }
            if (m_zoomOptions.SeriesToUse.SampleDataSeries)
            {
                UpdateSampleDataSeries();
            }
            if (m_zoomOptions.SeriesToUse.StockSeries)
            {
                UpdateStockSeries();
            }
            if (m_zoomOptions.SeriesToUse.BarSeries)
            {
                UpdateBarSeries();
            }
            if (m_zoomOptions.SeriesToUse.IntensityGridSeries)
            {
                UpdateIntensityGridSeries();
            }
            if (m_zoomOptions.SeriesToUse.IntensityMeshSeries)
            {
                UpdateIntensityMeshSeries();
            }
            if (m_zoomOptions.SeriesToUse.PolygonSeries)
            {
                UpdatePolygonSeries();
            }
            if (m_zoomOptions.SeriesToUse.LiteFreeFormLineSeries)
            {
                UpdateLiteFreeFormLineSeries();
            }
            if (m_zoomOptions.SeriesToUse.LiteLineSeries)
            {
                UpdateLiteLineSeries();
            }
            
            // The handles need the side bands. ApplyAutoScale then sets the inner axes and
            // stretches the outer ends of the side bands to the axis ends.
            UpdateBandsAndEventMarkers();
            ApplyAutoScale();
            m_chartSmaller.m_viewXY.LegendBoxes[0].Visible = false;
            
            m_chartSmaller.EndUpdate();
        }

        /// <summary>
        /// After the middle band is dragged, its begin and end become the selection. The side
        /// bands' inner edges move to them, and the larger chart's X axis is set to that span with
        /// the X handler detached, so the change does not come back through SetRange.
        /// </summary>
        private void m_midBand_DraggedByUser(object sender, EventArgs e)
        {
            BeginUpdate();
            m_chartLarger.BeginUpdate();

            double valueBegin = ((Band)sender).m_dValueBegin;
            double valueEnd = ((Band)sender).m_dValueEnd;

            m_leftBand.m_dValueEnd = valueBegin;
            m_rightBand.m_dValueBegin = valueEnd;

            m_chartLarger.m_viewXY.m_listXAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
            m_chartLarger.m_viewXY.m_listXAxes[0].SetRange(valueBegin,valueEnd);
            m_chartLarger.m_viewXY.m_listXAxes[0].RangeChanged += OnLargerChartXRangeChanged;

            m_chartLarger.EndUpdate();
            EndUpdate();
        }

        /// <summary>
        /// Forwards the inner chart's theme event to the shared recoloring code.
        /// </summary>
        private void OnColorThemeChanged(object sender, LightningChart.ColorThemeChangedEvent e)
        {
            colorThemeChanged(sender, e);
        }
        /// <summary>
        /// Chooses the overlay colors. A forced theme wins; otherwise the listed dark themes get
        /// the dark overlays and every other theme gets the light ones. Each path closes the update
        /// it opened, including the early return for a forced theme.
        /// </summary>
        private void colorThemeChanged(object sender, LightningChart.ColorThemeChangedEvent e)
        {
            if (overrideThemeChanges)
            {
                m_chartSmaller.BeginUpdate();
                if(ThemeForced!=ForcedTheme.None)
                {
                    if (m_themeForced == ForcedTheme.Light) SetObjectProperties_White();
                    else if (m_themeForced == ForcedTheme.Dark) SetObjectProperties_Black();
                    m_chartSmaller.EndUpdate();
                    return;
                }

                // These themes count as dark here. A theme not listed gets the light overlays.
                if (m_chartSmaller.ColorTheme == ColorTheme.TurquoiseHexagon ||
                m_chartSmaller.ColorTheme == ColorTheme.CustomDynamicTheme ||
                m_chartSmaller.ColorTheme == ColorTheme.BlackLabledGridGoldAxes ||
                m_chartSmaller.ColorTheme == ColorTheme.Magma ||
                m_chartSmaller.ColorTheme == ColorTheme.Auroras ||
                m_chartSmaller.ColorTheme == ColorTheme.RedCarbon ||
                m_chartSmaller.ColorTheme == ColorTheme.WorldCyberSpace)
                {
                    SetObjectProperties_Black();
                }
                else
                {
                    SetObjectProperties_White();
                }
                m_chartSmaller.EndUpdate();
            }
        }

        /// <summary>
        /// Light overlays: the side bands and Y shading are white at alpha 210 of 255, about 82%
        /// opaque. The selection rectangle and middle band are at alpha 1, so they look empty, and
        /// the border and handle labels are black for contrast. Overlays that were not created are
        /// skipped.
        /// </summary>
        private void SetObjectProperties_White()
        {
            m_leftBand.Fill.Color = Color.FromArgb(210, 255, 255, 255);
            m_leftBand.Fill.GradientColor = Color.FromArgb(210, 255, 255, 255);
            m_leftBand.Title.Color = Colors.White;
            m_rightBand.Fill.Color = Color.FromArgb(210, 255, 255, 255);
            m_rightBand.Fill.GradientColor = Color.FromArgb(210, 255, 255, 255);
            m_rightBand.Title.Color = Colors.White;
            if (m_rectYRange != null)
            {
                m_rectYRange.BorderVisible = true;
                m_rectYRange.Fill.Color = Color.FromArgb(1, 255, 255, 255);
                m_rectYRange.Fill.Style = RectFillStyle.ColorOnly;
                m_rectYRange.BorderLineStyle.Color = Colors.Black;
                m_rectYRange.BorderLineStyle.Width = 3;
            }
            if (m_rectUpRange != null)
            {
                m_rectUpRange.BorderVisible = false;
                m_rectUpRange.Fill.Color = Color.FromArgb(210, 255, 255, 255);
                m_rectUpRange.Fill.Style = RectFillStyle.ColorOnly;
            }
            if (m_rectDownRange != null)
            {
                m_rectDownRange.BorderVisible = false;
                m_rectDownRange.Fill.Color = Color.FromArgb(210, 255, 255, 255);
                m_rectDownRange.Fill.Style = RectFillStyle.ColorOnly;
            }
            if(m_midBand!=null)
            {
                m_midBand.Fill.Color = Color.FromArgb(1, 255, 255, 255);
                m_midBand.Fill.GradientColor = Color.FromArgb(1, 255, 255, 255);
            }
            if(dragableRedBoundaryRight != null)
            {
                dragableRedBoundaryRight.Label.Color = Colors.Black;
            }
            if(dragableRedBoundaryLeft != null)
            {
                dragableRedBoundaryLeft.Label.Color = Colors.Black;
            }
        }
        /// <summary>
        /// Dark counterpart of SetObjectProperties_White, with black fills and a white border and
        /// labels. The band title colors set by the light version are left as they are.
        /// </summary>
        private void SetObjectProperties_Black()
        {
            m_leftBand.Fill.Color = Color.FromArgb(210, 0, 0, 0);
            m_leftBand.Fill.GradientColor = Color.FromArgb(210, 0, 0, 0);
            m_rightBand.Fill.Color = Color.FromArgb(210, 0, 0, 0);
            m_rightBand.Fill.GradientColor = Color.FromArgb(210, 0, 0, 0);
            if (m_rectYRange != null)
            {
                m_rectYRange.BorderVisible = true;
                m_rectYRange.Fill.Color = Color.FromArgb(1, 0, 0, 0);
                m_rectYRange.Fill.Style = RectFillStyle.ColorOnly;
                m_rectYRange.BorderLineStyle.Color = Colors.White;
                m_rectYRange.BorderLineStyle.Width = 3;
            }
            if (m_rectUpRange != null)
            {
                m_rectUpRange.BorderVisible = false;
                m_rectUpRange.Fill.Color = Color.FromArgb(210, 0, 0, 0);
                m_rectUpRange.Fill.Style = RectFillStyle.ColorOnly;
            }
            if (m_rectDownRange != null)
            {
                m_rectDownRange.BorderVisible = false;
                m_rectDownRange.Fill.Color = Color.FromArgb(210, 0, 0, 0);
                m_rectDownRange.Fill.Style = RectFillStyle.ColorOnly;
            }
            if(m_midBand != null)
            {
                m_midBand.Fill.Color = Color.FromArgb(1, 0, 0, 0);
                m_midBand.Fill.GradientColor = Color.FromArgb(1, 0, 0, 0);
            }
            if (dragableRedBoundaryRight != null)
            {
                dragableRedBoundaryRight.Label.Color = Colors.White;
            }
            if (dragableRedBoundaryLeft != null)
            {
                dragableRedBoundaryLeft.Label.Color = Colors.White;
            }
        }
        /// <summary>
        /// Creates the two boundary handles from the embedded marker bitmap, places them at the
        /// selection edges and writes their labels. It always creates new markers and subscribes
        /// their drag handler, so any earlier handles must be removed first, as
        /// UpdateChartEventMarker does.
        /// </summary>
        private void UpdateBandsAndEventMarkers()
        {
            m_chartSmaller.BeginUpdate();
            // The handle bitmap is drawn 11 by 40 pixels. Integer division makes the half-width
            // offset 5, which shifts the left handle 5 pixels left and the right handle 5 pixels
            // right.
            int imageSizeX = 11, imageSizeY = 40;

            dragableRedBoundaryLeft = new ChartEventMarker
            {
                VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter
            };
            // The System.Drawing bitmap is saved as PNG into memory and read back as a WPF
            // BitmapFrame.
            using (MemoryStream memory = new MemoryStream())
            {
                using (System.Drawing.Image bitmap = getBitmapFromEmbededDLL())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                }
                // The stream must be rewound after writing, or the decoder would start reading at
                // its end.
                memory.Position = 0;
                dragableRedBoundaryLeft.Symbol.BitmapImage = BitmapFrame.Create(memory);
            }
            dragableRedBoundaryLeft.Symbol.BitmapAlphaLevel = 200;
            dragableRedBoundaryLeft.Symbol.BitmapImageTintColor = Color.FromArgb(255 , 199, 121, 8);
            dragableRedBoundaryLeft.Highlight = Highlight.Simple;
            dragableRedBoundaryLeft.Symbol.Shape = Shape.Bitmap;
            dragableRedBoundaryLeft.Symbol.Width = imageSizeX;
            dragableRedBoundaryLeft.Symbol.Height = imageSizeY;
            dragableRedBoundaryLeft.Offset.X = -imageSizeX / 2;
            dragableRedBoundaryLeft.Label.Distance = 5;
            dragableRedBoundaryLeft.Label.Angle = 90;
            dragableRedBoundaryLeft.Label.Shadow.Style = TextShadowStyle.DropShadow;
            dragableRedBoundaryLeft.Label.HorizontalAlign = AlignmentHorizontal.Left;
            dragableRedBoundaryLeft.Label.VerticalAlign = AlignmentVertical.Center;
            dragableRedBoundaryLeft.DraggedByUser += changableRedBoundary_DraggedByUser;

            dragableRedBoundaryLeft.XValue = m_leftBand.ValueEnd;
            m_chartSmaller.m_viewXY.ChartEventMarkers.Add(dragableRedBoundaryLeft);

            dragableRedBoundaryRight = new ChartEventMarker
            {
                VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter
            };

            using (MemoryStream memory = new MemoryStream())
            {
                using (System.Drawing.Image bitmap = getBitmapFromEmbededDLL())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                }
                memory.Position = 0;
                dragableRedBoundaryRight.Symbol.BitmapImage = BitmapFrame.Create(memory);
            }
            dragableRedBoundaryRight.Symbol.BitmapAlphaLevel = 200;
            dragableRedBoundaryRight.Symbol.BitmapImageTintColor = Color.FromArgb(255, 199, 121, 8);
            dragableRedBoundaryRight.Highlight = Highlight.Simple;
            dragableRedBoundaryRight.Symbol.Shape = Shape.Bitmap;
            // The right handle shows the same bitmap turned 180 degrees, and its label turns -90
            // degrees against the left handle's 90, so the two mirror each other.
            dragableRedBoundaryRight.Symbol.Angle = 180;
            dragableRedBoundaryRight.Symbol.Width = imageSizeX;
            dragableRedBoundaryRight.Symbol.Height = imageSizeY;
            dragableRedBoundaryRight.Offset.X = imageSizeX / 2;
            dragableRedBoundaryRight.Label.Distance = 5;
            dragableRedBoundaryRight.Label.HorizontalAlign = AlignmentHorizontal.Right;
            dragableRedBoundaryRight.Label.VerticalAlign = AlignmentVertical.Center;
            dragableRedBoundaryRight.Label.Angle = -90;
            dragableRedBoundaryRight.Label.Shadow.Style = TextShadowStyle.DropShadow;
            dragableRedBoundaryRight.DraggedByUser += changableRedBoundary_DraggedByUser;

            dragableRedBoundaryRight.XValue = m_rightBand.ValueBegin;
            m_chartSmaller.m_viewXY.ChartEventMarkers.Add(dragableRedBoundaryRight);
            

            // The list holds at least the two handles just added, so this block runs. It sets
            // their positions again and writes the labels.
            if (m_chartSmaller.m_viewXY.ChartEventMarkers.Count > 0)
            {
                this.dragableRedBoundaryLeft.XValue = m_leftBand.ValueEnd;
                this.dragableRedBoundaryRight.XValue = m_rightBand.ValueBegin;
                // Numeric axes format the value with the larger X axis' label format; DateTime and
                // Time axes show it converted to a date and time.
                if (m_chartSmaller.m_viewXY.XAxes[0].ValueType != AxisValueType.DateTime && m_chartSmaller.m_viewXY.XAxes[0].ValueType != AxisValueType.Time)
                {
                    this.dragableRedBoundaryLeft.Label.Text = m_leftBand.ValueEnd.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                    this.dragableRedBoundaryRight.Label.Text = m_rightBand.ValueBegin.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                }
                else
                {
                    this.dragableRedBoundaryLeft.Label.Text = m_chartSmaller.m_viewXY.XAxes[0].AxisValueToDateTime(m_leftBand.ValueEnd).ToString();
                    this.dragableRedBoundaryRight.Label.Text = m_chartSmaller.m_viewXY.XAxes[0].AxisValueToDateTime(m_rightBand.ValueBegin).ToString();
                }
            }
            m_chartSmaller.EndUpdate();
        }

        /// <summary>
        /// Function to refresh YAxis when there are more than one YAxis in chart
        /// </summary>
        public void InvalidateYAxis()
        {
            // Only titles and interaction of the existing first axes are changed here; those axes
            // were created by CreateInnerLanneRen.
            m_chartSmaller.m_viewXY.XAxes[0].Title.Visible = false;
            m_chartSmaller.m_viewXY.XAxes[0].AllowUserInteraction = false;
            m_chartSmaller.m_viewXY.YAxes[0].Title.Visible = false;
            m_chartSmaller.m_viewXY.YAxes[0].AllowUserInteraction = false;
            m_chartSmaller.m_viewXY.YAxes[0].AutoDivSeparationPercent = 5;
            // Segment 0 already exists in the inner chart, so segments are added from index 1, and
            // segment 0 then takes the larger chart's height. For three larger segments, the inner
            // chart ends with three segments of matching heights.
            if (m_chartLarger.m_viewXY.AxisLayout.Segments.Count > 1)
            {
                for (int i = 1; i < m_chartLarger.m_viewXY.AxisLayout.Segments.Count; i++)
                {
                    m_chartSmaller.m_viewXY.AxisLayout.Segments.Add(new ElvaRo.WPF.ChartingMVVM.Views.ViewXY.YAxisSegment { Height = m_chartLarger.m_viewXY.AxisLayout.Segments[i].Height });
                }
                m_chartSmaller.m_viewXY.AxisLayout.Segments[0].Height = m_chartLarger.m_viewXY.AxisLayout.Segments[0].Height;
            }
            // Y axes from index 1 up are mirrored with labels, grids, zoom and pan off, and each
            // is placed in the same segment as on the larger chart. A series copied with
            // AssignYAxisIndex n therefore draws against the matching axis. The first axis also
            // loses its labels, and the layout mode and auto placement are copied.
            if (m_chartLarger.m_viewXY.YAxes.Count > 1)
            {
                for (int i = 1; i < m_chartLarger.m_viewXY.YAxes.Count; i++)
                {
                    m_chartSmaller.m_viewXY.YAxes.Add(new AxisY
                    {
                        Title = new Titles.AxisYTitle { Visible = false },
                        AllowUserInteraction = false,
                        SegmentIndex = m_chartLarger.m_viewXY.YAxes[i].SegmentIndex,
                        PanningEnabled = false,
                        ZoomingEnabled = false,
                        LabelsVisible = false,
                        MajorGrid = new GridOptions { Visible = false },
                        MinorGrid = new GridOptions { Visible = false }
                    });
                    m_chartSmaller.m_viewXY.YAxes[i].SegmentIndex = m_chartLarger.m_viewXY.YAxes[i].SegmentIndex;
                }
                m_chartSmaller.m_viewXY.YAxes[0].LabelsVisible = false;
                m_chartSmaller.m_viewXY.AxisLayout.YAxesLayout = m_chartLarger.m_viewXY.AxisLayout.YAxesLayout;
                m_chartSmaller.m_viewXY.AxisLayout.YAxisAutoPlacement = m_chartLarger.m_viewXY.AxisLayout.YAxisAutoPlacement;
            }


            // During construction this runs before the rectangles exist, so only the handlers are
            // touched here; CreateInnerLanneRen sets the rectangles' visibility afterwards.
            if (m_chartLarger.m_viewXY.YAxes.Count == 1 && m_zoomOptions.ShowYMinMax)
            {
                if (m_rectDownRange != null)
                {
                    m_rectYRange.Visible = true;
                    m_rectUpRange.Visible = true;
                    m_rectDownRange.Visible = true;
                }
                // This branch adds without removing first; CreateInnerLanneRen then removes and
                // re-adds both handlers, so one subscription of each remains.
                m_chartLarger.m_viewXY.YAxes[0].RangeChanged += OnLargerChartYRangeChanged;
                m_chartLarger.m_viewXY.XAxes[0].RangeChanged += OnLargerChartXRangeChanged;
            }
            else if(!m_zoomOptions.ShowYMinMax)
            {
                if (m_rectUpRange != null)
                {
                    m_rectYRange.Visible = false;
                    m_rectUpRange.Visible = false;
                    m_rectDownRange.Visible = false;
                }
                // With the Y range hidden, neither larger-chart handler stays attached.
                m_chartLarger.m_viewXY.YAxes[0].RangeChanged -= OnLargerChartYRangeChanged;
                m_chartLarger.m_viewXY.XAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
            }
            else
            {
                if (m_rectUpRange != null)
                {
                    m_rectYRange.Visible = false;
                    m_rectUpRange.Visible = false;
                    m_rectDownRange.Visible = false;
                }
                // Several Y axes with ShowYMinMax on: both handlers are removed here, and
                // CreateInnerLanneRen attaches only the X handler again.
                m_chartLarger.m_viewXY.YAxes[0].RangeChanged -= OnLargerChartYRangeChanged;
                m_chartLarger.m_viewXY.XAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
            }
        }

        /// <summary>
        /// Mirrors a change of the larger chart's first Y axis into the selection rectangle's Y
        /// bounds and reshapes the shading around it. It is attached only in the single-Y-axis
        /// set-up, where the rectangle exists.
        /// </summary>
        private void OnLargerChartYRangeChanged(object sender, ElvaRo.WPF.ChartingMVVM.Axes.RangeChangedEventArgs e)
        {
            m_chartSmaller.BeginUpdate();
            m_rectYRange.m_boundsAxisValues.m_dYMin = e.NewMin;
            m_rectYRange.m_boundsAxisValues.m_dYMax = e.NewMax;
            GetRectaglesFromYAxes();
            m_chartSmaller.EndUpdate();
        }

        /// <summary>
        /// Sets the inner axes in one of two ways. While m_isAutoScaleToValuesCall is true, it
        /// copies the larger chart's X range and each Y axis range, then clears the flag.
        /// Otherwise, with AutoFitForAllData on, it fits the inner chart to its data and widens
        /// each Y axis by m_marginToAdd. Either way the outer ends of the side bands go to the new
        /// X axis ends, and the Y shading is redrawn last.
        /// </summary>
        private void ApplyAutoScale()
        {
            if (m_zoomOptions.AutoFitForAllData && !m_isAutoScaleToValuesCall)
            {
                m_chartSmaller.m_viewXY.ZoomToFit();
                // Example: a margin of 2 and a fitted Y axis from 10 to 50 give 8 to 52.
                for (int i = 0; i < m_chartSmaller.m_viewXY.m_listYAxes.Count; i++)
                {
                    m_chartSmaller.m_viewXY.m_listYAxes[i].m_dMaximum += m_marginToAdd;
                    m_chartSmaller.m_viewXY.m_listYAxes[i].m_dMinimum -= m_marginToAdd;
                }
                if (m_leftBand != null && m_rightBand != null)
                {
                    m_leftBand.m_dValueBegin = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum;
                    m_rightBand.m_dValueEnd = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum;
                }
            }
            else if (m_isAutoScaleToValuesCall)
            {
                // Y axes are matched by index, which relies on InvalidateYAxis having created one
                // inner Y axis for each of the larger chart's.
                m_chartSmaller.m_viewXY.m_listXAxes[0].Minimum = m_chartLarger.m_viewXY.m_listXAxes[0].Minimum;
                m_chartSmaller.m_viewXY.m_listXAxes[0].Maximum = m_chartLarger.m_viewXY.m_listXAxes[0].Maximum;
                for (int i = 0; i < m_chartSmaller.m_viewXY.YAxes.Count; i++)
                {
                    m_chartSmaller.m_viewXY.m_listYAxes[i].Maximum = m_chartLarger.m_viewXY.m_listYAxes[i].Maximum;
                    m_chartSmaller.m_viewXY.m_listYAxes[i].Minimum = m_chartLarger.m_viewXY.m_listYAxes[i].Minimum;
                }
                // Cleared so that later calls take the fit-to-data branch when that option is on,
                // or change nothing when it is off.
                m_isAutoScaleToValuesCall = false;
                // The side bands are in Bands once CreateInnerLanneRen has added them; before
                // that, the band ends are left alone.
                if (m_chartSmaller.m_viewXY.Bands.Count > 0)
                {
                    m_leftBand.m_dValueBegin = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum;
                    m_rightBand.m_dValueEnd = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum;
                }
            }
            GetRectaglesFromYAxes();
        }
        /// <summary>
        /// Autoscales the chart
        /// </summary>
        public void DoAutoScale()
        {
            // Forces the copy-from-the-larger-chart branch for this one call.
            m_isAutoScaleToValuesCall = true;
            ApplyAutoScale();
        }

        /// <summary>
        /// Replaces the inner copies of the larger chart's line collections. Old copies are removed
        /// only when the larger chart has at least one. Each new copy gets its own line style, a
        /// new segment array filled from the original, and the original's Y axis index and clip
        /// areas.
        /// </summary>
        private void UpdateLineCollection()
        {
            if (m_chartLarger.ViewXY.LineCollections.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.LineCollections);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.LineCollections.Count; i++)
            {
                LineCollection LineCol = new LineCollection(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.LineCollections[i].AssignYAxisIndex,
                    LineStyle = cloneLineStyle(m_chartLarger.m_viewXY.LineCollections[i].LineStyle)
                };
                // Elements of the new array are filled field by field in place, and the whole
                // array is then handed to the copy.
                SegmentLine[] linez = new SegmentLine[m_chartLarger.m_viewXY.LineCollections[i].Lines.Length];
                for (int g = 0; g < m_chartLarger.m_viewXY.LineCollections[i].Lines.Length; g++)
                {
                    linez[g].AX = m_chartLarger.m_viewXY.LineCollections[i].Lines[g].AX;
                    linez[g].AY = m_chartLarger.m_viewXY.LineCollections[i].Lines[g].AY;
                    linez[g].BX = m_chartLarger.m_viewXY.LineCollections[i].Lines[g].BX;
                    linez[g].BY = m_chartLarger.m_viewXY.LineCollections[i].Lines[g].BY;
                }
                LineCol.Lines = linez;
                // The copy takes the same clip areas as the original.
                LineCol.SetClipAreas(m_chartLarger.m_viewXY.LineCollections[i].GetClipAreas());
                m_chartSmaller.m_viewXY.LineCollections.Add(LineCol);
            }
        }

        /// <summary>
        /// Rebuilds the inner markers from the larger chart. When the larger chart has markers and
        /// the handles exist, every inner marker is removed and the two handles are recreated, with
        /// their old drag handlers detached first. Then a non-interactive copy of each larger
        /// marker is added with its symbol, vertical position, X binding, X value and offset, and a
        /// hidden title.
        /// </summary>
        private void UpdateChartEventMarker()
        {
            // The check on the left handle covers the first build, when no handles exist yet and
            // there is nothing to remove.
            if (m_chartLarger.m_viewXY.ChartEventMarkers.Count > 0 && dragableRedBoundaryLeft != null)
            {
                dragableRedBoundaryLeft.DraggedByUser -= changableRedBoundary_DraggedByUser;
                dragableRedBoundaryRight.DraggedByUser -= changableRedBoundary_DraggedByUser;
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.ChartEventMarkers);
                UpdateBandsAndEventMarkers();
            }
            // Copies are bound to the inner X axis, so they move with the overview's scale rather
            // than the larger chart's.
            for (int i = 0; i < m_chartLarger.m_viewXY.ChartEventMarkers.Count; i++)
            {
                ChartEventMarker testi = new ChartEventMarker(m_chartLarger.m_viewXY, getPointShapeStyle(m_chartLarger.m_viewXY.ChartEventMarkers[i].m_symbol),
                    m_chartLarger.m_viewXY.ChartEventMarkers[i].m_enumVertPosition, m_chartLarger.m_viewXY.ChartEventMarkers[i].m_bBindToXAxis, m_chartSmaller.m_viewXY.XAxes[0], m_chartLarger.m_viewXY.ChartEventMarkers[i].m_dXValue, new Titles.EventMarkerTitle { Visible = false }, new PointInt { X = m_chartLarger.m_viewXY.ChartEventMarkers[i].m_offset.X, Y = m_chartLarger.m_viewXY.ChartEventMarkers[i].m_offset.Y });
                testi.AllowUserInteraction = false;
                m_chartSmaller.m_viewXY.ChartEventMarkers.Add(testi);
            }
        }

        /// <summary>
        /// Copies each high-low series with its limit colors and limits. Line and point visibility
        /// come from the options and apply to both sides, and the fills are transparent unless the
        /// options show them. The gradient style is copied either way, so showing the fill later
        /// only needs the two colors.
        /// </summary>
        private void UpdateHighLowSeries()
        {
            if (m_chartLarger.m_viewXY.HighLowSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.HighLowSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.HighLowSeries.Count; i++)
            {
                HighLowSeries HighLow = new HighLowSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    ExceedColor = m_chartLarger.m_viewXY.HighLowSeries[i].ExceedColor,
                    DeceedColor = m_chartLarger.m_viewXY.HighLowSeries[i].DeceedColor,
                    ExceedLimit = m_chartLarger.m_viewXY.HighLowSeries[i].ExceedLimit,
                    DeceedLimit = m_chartLarger.m_viewXY.HighLowSeries[i].DeceedLimit,
                    LineVisible = m_zoomOptions.SeriesToUse.HighlowSeries.LineVisible,
                    LineVisibleHigh = m_zoomOptions.SeriesToUse.HighlowSeries.LineVisible,
                    LineVisibleLow = m_zoomOptions.SeriesToUse.HighlowSeries.LineVisible,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.HighLowSeries[i].AssignYAxisIndex,
                    PointsVisibleHigh = m_zoomOptions.SeriesToUse.HighlowSeries.PointsVisible,
                    PointsVisibleLow = m_zoomOptions.SeriesToUse.HighlowSeries.PointsVisible,
                    PointStyleHigh = getPointShapeStyle(m_chartLarger.m_viewXY.HighLowSeries[i].PointStyleHigh),
                    PointStyleLow = getPointShapeStyle(m_chartLarger.m_viewXY.HighLowSeries[i].PointStyleLow),
                    Fill = new Fill {GradientColor = m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLarger.m_viewXY.HighLowSeries[i].Fill.GradientColor : Colors.Transparent,
                        GradientFill = m_chartLarger.m_viewXY.HighLowSeries[i].Fill.GradientFill,
                        Color = m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLarger.m_viewXY.HighLowSeries[i].Fill.Color : Colors.Transparent},
                    ReverseFill = new Fill
                    {
                        GradientColor = m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLarger.m_viewXY.HighLowSeries[i].ReverseFill.GradientColor : Colors.Transparent,
                        GradientFill = m_chartLarger.m_viewXY.HighLowSeries[i].ReverseFill.GradientFill,
                        Color = m_zoomOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLarger.m_viewXY.HighLowSeries[i].ReverseFill.Color : Colors.Transparent
                    },
                    LineStyleHigh = cloneLineStyle(m_chartLarger.m_viewXY.HighLowSeries[i].LineStyleHigh),
                    LineStyleLow = cloneLineStyle(m_chartLarger.m_viewXY.HighLowSeries[i].LineStyleLow)
                };
                // Points are copied one by one into a new array, which AddValues then takes in a
                // single call.
                HighLowSeriesPoint[] HLPoints = new HighLowSeriesPoint[m_chartLarger.m_viewXY.HighLowSeries[i].PointCount];
                for (int a = 0; a < m_chartLarger.m_viewXY.HighLowSeries[i].PointCount; a++)
                {
                    HLPoints[a].X = m_chartLarger.m_viewXY.HighLowSeries[i].Points[a].X;
                    HLPoints[a].YHigh = m_chartLarger.m_viewXY.HighLowSeries[i].Points[a].YHigh;
                    HLPoints[a].YLow = m_chartLarger.m_viewXY.HighLowSeries[i].Points[a].YLow;
                }
                HighLow.AddValues(HLPoints);
                HighLow.SetClipAreas(m_chartLarger.m_viewXY.HighLowSeries[i].GetClipAreas());
                m_chartSmaller.m_viewXY.HighLowSeries.Add(HighLow);
            }
        }

        /// <summary>
        /// Copies each area series with visibility from the options, its own copies of the line and
        /// point styles, and a fill that is transparent unless FillVisible is on. Points are copied
        /// one by one.
        /// </summary>
        private void UpdateAreaSeries()
        {
            if (m_chartLarger.m_viewXY.AreaSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.AreaSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.AreaSeries.Count; i++)
            {
                AreaSeries area = new AreaSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = m_zoomOptions.SeriesToUse.AreaSeries.LineVisible,
                    PointsVisible = m_zoomOptions.SeriesToUse.AreaSeries.PointsVisible,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.AreaSeries[i].AssignYAxisIndex,
                    Fill = new Fill { GradientColor = m_zoomOptions.SeriesToUse.AreaSeries.FillVisible ? m_chartLarger.m_viewXY.AreaSeries[i].Fill.GradientColor : Colors.Transparent, Color = m_zoomOptions.SeriesToUse.AreaSeries.FillVisible ? m_chartLarger.m_viewXY.AreaSeries[i].Fill.Color : Colors.Transparent, GradientFill = m_chartLarger.m_viewXY.AreaSeries[i].Fill.GradientFill },
                    LineStyle = cloneLineStyle(m_chartLarger.m_viewXY.AreaSeries[i].LineStyle),
                    PointStyle = getPointShapeStyle(m_chartLarger.m_viewXY.AreaSeries[i].PointStyle),
                };
                AreaSeriesPoint[] areaPoints = new AreaSeriesPoint[m_chartLarger.m_viewXY.AreaSeries[i].PointCount];
                for (int a = 0; a < m_chartLarger.m_viewXY.AreaSeries[i].PointCount; a++)
                {
                    areaPoints[a].X = m_chartLarger.m_viewXY.AreaSeries[i].Points[a].X;
                    areaPoints[a].Y = m_chartLarger.m_viewXY.AreaSeries[i].Points[a].Y;
                }
                area.AddValues(areaPoints);
                area.SetClipAreas(m_chartLarger.m_viewXY.AreaSeries[i].GetClipAreas());
                m_chartSmaller.m_viewXY.AreaSeries.Add(area);
            }
        }

        /// <summary>
        /// Copies each freeform point-line series with option-driven visibility and its own style
        /// objects. The point array is built field by field and assigned as a whole.
        /// </summary>
        private void UpdateFreeformPointLineSeries()
        {
            if (m_chartLarger.m_viewXY.FreeformPointLineSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.FreeformPointLineSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                FreeformPointLineSeries pointline = new FreeformPointLineSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = m_zoomOptions.SeriesToUse.FreeformPointlineSeries.LineVisible,
                    PointsVisible = m_zoomOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.FreeformPointLineSeries[i].AssignYAxisIndex,
                    LineStyle = cloneLineStyle(m_chartLarger.m_viewXY.FreeformPointLineSeries[i].LineStyle),
                    PointStyle = getPointShapeStyle(m_chartLarger.m_viewXY.FreeformPointLineSeries[i].PointStyle),
                };
                SeriesPoint[] freeformPoints = new SeriesPoint[m_chartLarger.m_viewXY.FreeformPointLineSeries[i].PointCount];
                for (int a = 0; a < m_chartLarger.m_viewXY.FreeformPointLineSeries[i].PointCount; a++)
                {
                    freeformPoints[a].X = m_chartLarger.m_viewXY.FreeformPointLineSeries[i].Points[a].X;
                    freeformPoints[a].Y = m_chartLarger.m_viewXY.FreeformPointLineSeries[i].Points[a].Y;
                }
                pointline.Points = freeformPoints;

                pointline.SetClipAreas(m_chartLarger.m_viewXY.FreeformPointLineSeries[i].GetClipAreas());
                m_chartSmaller.m_viewXY.FreeformPointLineSeries.Add(pointline);
            }
        }

        /// <summary>
        /// Builds a new PointShapeStyle with the same shape, size, colors, gradient, angle,
        /// antialiasing, body thickness and border as the given one, so each inner series gets its
        /// own style object.
        /// </summary>
        private PointShapeStyle getPointShapeStyle(PointShapeStyle pointShape)
        {
            return new PointShapeStyle
            {
                Shape = pointShape.m_enumShape,
                Width = pointShape.m_dWidth,
                Height = pointShape.m_dHeight,
                Color1 = pointShape.m_color1UI,
                Color2 = pointShape.m_color2UI,
                Color3 = pointShape.m_color3UI,
                GradientFill = pointShape.m_enumGradientFill,
                LinearGradientDirection = pointShape.m_enumLinearGradientDirection,
                Angle = pointShape.m_dAngle,
                Antialiasing = pointShape.m_bAntialiasing,
                BodyThickness = pointShape.m_dBodyThickness,
                BorderColor = pointShape.m_colorBorderUI,
                BorderWidth = pointShape.m_dBorderWidth,

            };
        }
        /// <summary>
        /// Builds a new LineStyle with the same color, antialiasing, pattern, pattern scale and
        /// width as the given one.
        /// </summary>
        private LineStyle cloneLineStyle(LineStyle pointShape)
        {
            return new LineStyle
            {
                Color = pointShape.m_colorUI,
                AntiAliasing = pointShape.m_enumAntiAliasing,
                Pattern = pointShape.m_enumPattern,
                PatternScale = pointShape.m_iPatternScale,
                Width = pointShape.m_dWidth
            };
        }
        /// <summary>
        /// Copies each point-line series with line and point visibility from the options, its own
        /// point and line styles, the original's Y axis index, its points and its clip areas.
        /// </summary>
        private void UpdatePointlineSeries()
        {
            if (m_chartLarger.m_viewXY.PointLineSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.PointLineSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.PointLineSeries.Count; i++)
            {
                PointLineSeries pointline = new PointLineSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = m_zoomOptions.SeriesToUse.PointlineSeries.LineVisible,
                    PointsVisible = m_zoomOptions.SeriesToUse.PointlineSeries.PointsVisible,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.PointLineSeries[i].AssignYAxisIndex,
                    PointStyle = getPointShapeStyle(m_chartLarger.m_viewXY.PointLineSeries[i].PointStyle),
                    LineStyle = cloneLineStyle(m_chartLarger.m_viewXY.PointLineSeries[i].LineStyle)
                };
                SeriesPoint[] pointlinePoints = new SeriesPoint[m_chartLarger.m_viewXY.PointLineSeries[i].PointCount];
                for (int a = 0; a < m_chartLarger.m_viewXY.PointLineSeries[i].PointCount; a++)
                {
                    pointlinePoints[a].X = m_chartLarger.m_viewXY.PointLineSeries[i].Points[a].X;
                    pointlinePoints[a].Y = m_chartLarger.m_viewXY.PointLineSeries[i].Points[a].Y;
                }
                pointline.Points = pointlinePoints;

                pointline.SetClipAreas(m_chartLarger.m_viewXY.PointLineSeries[i].GetClipAreas());
                m_chartSmaller.m_viewXY.PointLineSeries.Add(pointline);
            }
        }

        /// <summary>
        /// Copies each sample-data-block series with its sampling frequency, color and width, bound
        /// to the inner Y axis at the original's index. Samples are read one by one through
        /// GetSampleAtIndex up to ActualPointCount and then added in one call.
        /// </summary>
        private void UpdateSampleDataBlockSeries()
        {
            if (m_chartLarger.ViewXY.SampleDataBlockSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.SampleDataBlockSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.SampleDataBlockSeries.Count; i++)
            {
                // Indexing the inner Y axes by the original's axis index relies on InvalidateYAxis
                // having mirrored every Y axis.
                SampleDataBlockSeries samples = new SampleDataBlockSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.m_viewXY.SampleDataBlockSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.SampleDataBlockSeries[i].AssignYAxisIndex,
                    SamplingFrequency = m_chartLarger.m_viewXY.SampleDataBlockSeries[i].SamplingFrequency,
                    Color = m_chartLarger.m_viewXY.SampleDataBlockSeries[i].Color,
                    Width = m_chartLarger.m_viewXY.SampleDataBlockSeries[i].Width
                };
                int actualPointCount = m_chartLarger.m_viewXY.SampleDataBlockSeries[i].ActualPointCount();
                float[] sampleData = new float[actualPointCount];
                for (int a = 0; a < actualPointCount; a++)
                {
                    sampleData[a] = m_chartLarger.m_viewXY.SampleDataBlockSeries[i].GetSampleAtIndex(a);
                }
                samples.AddSamples(sampleData, false);
                samples.SetClipAreas(m_chartLarger.m_viewXY.SampleDataBlockSeries[i].GetClipAreas());
                m_chartSmaller.m_viewXY.SampleDataBlockSeries.Add(samples);
            }
        }
        
        /// <summary>
        /// Repacks each digital series' boolean samples into 32-bit words: sample a goes to bit a
        /// mod 32 of word a / 32, least significant bit first. Here the old copies are removed
        /// whenever the inner list has any.
        /// </summary>
        private void UpdateDigitalLineSeries()
        {
            if (m_chartSmaller.ViewXY.DigitalLineSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.DigitalLineSeries);
            }
            for (int i = 0; i<m_chartLarger.m_viewXY.DigitalLineSeries.Count; i++)
            {
                DigitalLineSeries digitalSeries = new DigitalLineSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.m_viewXY.DigitalLineSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.DigitalLineSeries[i].AssignYAxisIndex,
                    SamplingFrequency = m_chartLarger.m_viewXY.DigitalLineSeries[i].SamplingFrequency,
                    Color = m_chartLarger.m_viewXY.DigitalLineSeries[i].Color,
                    Width = m_chartLarger.m_viewXY.DigitalLineSeries[i].Width
                };
                long pointCount = m_chartLarger.m_viewXY.DigitalLineSeries[i].mPointCount;
                // One word holds 32 samples, so 64 samples give an array of 2 words.
                uint[] newData = new uint[pointCount / 32];
                int digitalIndex = 0;
                uint newByte = 0;
                int ix = 0;
                for (long a = 0; a < pointCount; a++)
                {
                    if (m_chartLarger.m_viewXY.DigitalLineSeries[i].GetSampleAtIndex(a))
                    {
                        // Example: samples true, false, true set bits 0 and 2 of the current word,
                        // giving 5 (binary 101).
                        newByte |= (uint)(1 << digitalIndex);
                    }
                    // After 32 samples the finished word is stored and a new word begins at bit 0.
                    if (++digitalIndex == 32)
                    {
                        digitalIndex = 0;
                        newData[ix++] = newByte;
                        newByte = 0;
                    }
                }
                digitalSeries.AddBits(newData, false);
                digitalSeries.SetClipAreas(m_chartLarger.m_viewXY.DigitalLineSeries[i].GetClipAreas());
                m_chartSmaller.m_viewXY.DigitalLineSeries.Add(digitalSeries);
            }
        }
        /// <summary>
        /// adds new data to SampleDataBlockSeries.
        /// </summary>
        /// <param name="index">index of SampleDataBlockSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToSampleDataBlockSeries(int index, float[] data)
        {
            // When the inner and larger counts differ, the inner copies of this kind are rebuilt
            // from the larger chart before the new samples are appended.
            if (m_chartLarger.ViewXY.SampleDataBlockSeries.Count != m_chartSmaller.ViewXY.SampleDataBlockSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataBlockSeries);
            }
            // An index beyond the inner list is ignored, and nothing is added.
            if (m_chartSmaller.ViewXY.SampleDataBlockSeries.Count > index)
            {
                m_chartSmaller.ViewXY.SampleDataBlockSeries[index].AddSamples(data, false);
                // Auto scaling after each append is optional, since ApplyAutoScale refits the axes
                // and redraws the shading every time.
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to PointLineSeries.
        /// </summary>
        /// <param name="index">index of PointLineSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToPointLineSeries(int index, SeriesPoint[] data)
        {
            // Same rebuild-then-append pattern as for sample blocks, applied to the point-line
            // copies.
            if (m_chartLarger.m_viewXY.PointLineSeries.Count != m_chartSmaller.ViewXY.PointLineSeries.Count)
            {
                Invalidate(InvalidateSeries.PointlineSeries);
            }
            if (m_chartSmaller.m_viewXY.PointLineSeries.Count > index)
            {
                // Only the inner copy at this index receives the points.
                m_chartSmaller.ViewXY.PointLineSeries[index].AddPoints(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to FreeformPointLineSeries.
        /// </summary>
        /// <param name="index">index of FreeformPointLineSeries</param>
        /// <param name="dataX">data to be added to x values</param>
        /// <param name="dataY">data to be added to y values</param>
        public void AddDataToFreeformPointLineSeries(int index, double[] dataX, double[] dataY)
        {
            // Freeform copies are rebuilt from the larger chart when the counts differ.
            if (m_chartLarger.m_viewXY.FreeformPointLineSeries.Count != m_chartSmaller.ViewXY.FreeformPointLineSeries.Count)
            {
                Invalidate(InvalidateSeries.FreeformPointlineSeries);
            }
            if (m_chartSmaller.ViewXY.FreeformPointLineSeries.Count > index)
            {
                // X and Y values come as two parallel arrays.
                m_chartSmaller.ViewXY.FreeformPointLineSeries[index].AddPoints(dataX, dataY, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to AreaSeries.
        /// </summary>
        /// <param name="index">index of AreaSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToAreaSeries(int index, AreaSeriesPoint[] data)
        {
            // Area copies are rebuilt when the counts differ; otherwise the points are appended to
            // the copy at the index.
            if (m_chartLarger.m_viewXY.AreaSeries.Count != m_chartSmaller.ViewXY.AreaSeries.Count)
            {
                Invalidate(InvalidateSeries.AreaSeries);
            }
            if (m_chartSmaller.ViewXY.AreaSeries.Count > index)
            {
                m_chartSmaller.ViewXY.AreaSeries[index].AddValues(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to HighLowSeries.
        /// </summary>
        /// <param name="index">index of HighLowSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToHighLowSeries(int index, HighLowSeriesPoint[] data)   
        {
            // High-low copies follow the same pattern; each point carries X with a high and a low
            // Y.
            if (m_chartLarger.m_viewXY.HighLowSeries.Count != m_chartSmaller.ViewXY.HighLowSeries.Count)
            {
                Invalidate(InvalidateSeries.HighlowSeries);
            }
            if (m_chartSmaller.ViewXY.HighLowSeries.Count > index)
            {
                m_chartSmaller.ViewXY.HighLowSeries[index].AddValues(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to chartEventMarker.
        /// </summary>
        /// <param name="data">data to be added</param>
        public void AddDataToChartEventMarkers(ChartEventMarker data)
        {
            // The marker lists are compared in full, and the inner list also holds the two
            // handles.
            if (m_chartLarger.m_viewXY.ChartEventMarkers.Count != m_chartSmaller.ViewXY.ChartEventMarkers.Count)
            {
                Invalidate(InvalidateSeries.ChartEventMarker);
            }
            // The marker passed in is itself added to the inner chart, after any rebuild.
            m_chartSmaller.ViewXY.ChartEventMarkers.Add(data);
            if (m_zoomOptions.AutoScaleForDataAdding)
            {
                ApplyAutoScale();
            }
        }
        /// <summary>
        /// adds new data to LineCollection.
        /// </summary>
        /// <param name="index">index of LineCollection</param>
        /// <param name="data">data to be added</param>
        public void AddDataToLineCollections(int index, SegmentLine[] data)
        {
            // Builds a new array holding the existing segments followed by the new ones and
            // assigns it as a whole. Three existing and two new segments give an array of five.
            if (m_chartLarger.m_viewXY.LineCollections.Count != m_chartSmaller.ViewXY.LineCollections.Count)
            {
                Invalidate(InvalidateSeries.LineCollections);
            }
            int initialPointCount = m_chartSmaller.m_viewXY.LineCollections[index].Lines.Length;
            SegmentLine[] tempSample = new SegmentLine[initialPointCount + data.Length];
            for (int a = 0; a < initialPointCount; a++)
            {
                tempSample[a] = m_chartSmaller.m_viewXY.LineCollections[index].Lines[a];
            }
            for (int a = 0; a < data.Length; a++)
            {
                tempSample[initialPointCount + a] = data[a];
            }
            // Only the assignment of the merged array is guarded by the index check.
            if (m_chartSmaller.ViewXY.LineCollections.Count > index)
            {
                m_chartSmaller.ViewXY.LineCollections[index].Lines = tempSample;
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to SampleDataSeries.
        /// </summary>
        /// <param name="index">index of SampleDataSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToSampleDataSeries(int index, float[] data)
        {
            // Float samples are appended to the sample-data copy at the index after any rebuild.
            if (m_chartLarger.m_viewXY.SampleDataSeries.Count != m_chartSmaller.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartSmaller.ViewXY.SampleDataSeries.Count > index)
            {
                m_chartSmaller.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }

        /// <summary>
        /// A Function to update points of Pre-Existing data in SampleDataSeries
        /// </summary>
        /// <param name="index">index of series</param>
        /// <param name="data">new data to add</param>
        /// <param name="FirstIndex">The Index of the series from where the data has to be replaced</param>
        public void UpdateDataToSampleDataSeries(int index, float[] data, int FirstIndex)
        {
            // Overwrites existing samples in place starting at FirstIndex: FirstIndex 10 with
            // three values replaces samples 10, 11 and 12. This overload writes the
            // single-precision array.
            if (m_chartLarger.m_viewXY.SampleDataSeries.Count != m_chartSmaller.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartSmaller.ViewXY.SampleDataSeries.Count > index)
            {
                // Each value lands at FirstIndex plus its own position in data.
                for (int i = 0; i < data.Length; i++)
                {
                    m_chartSmaller.ViewXY.SampleDataSeries[index].SamplesSingle[FirstIndex + i] = data[i];
                }
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// A Function to update points of Pre-Existing data in SampleDataSeries
        /// </summary>
        /// <param name="index">index of series</param>
        /// <param name="data">new data to add</param>
        /// <param name="FirstIndex">The Index of the series from where the data has to be replaced</param>
        public void UpdateDataToSampleDataSeries(int index, double[] data, int FirstIndex)
        {
            // Double overload of the in-place update; it writes the double-precision array at the
            // same positions.
            if (m_chartLarger.m_viewXY.SampleDataSeries.Count != m_chartSmaller.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartSmaller.ViewXY.SampleDataSeries.Count > index)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    m_chartSmaller.ViewXY.SampleDataSeries[index].SamplesDouble[FirstIndex + i] = data[i];
                }
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to SampleDataSeries.
        /// </summary>
        /// <param name="index">index of SampleDataSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToSampleDataSeries(int index, double[] data)
        {
            // Double samples are appended to the sample-data copy at the index after any rebuild.
            if (m_chartLarger.m_viewXY.SampleDataSeries.Count != m_chartSmaller.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartSmaller.ViewXY.SampleDataSeries.Count > index)
            {
                m_chartSmaller.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to LiteLineSeries.
        /// </summary>
        /// <param name="index">index of LiteLineSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToLiteLineSeries(int index, double[,] data)
        {
            // UpdateLiteLineSeries builds its arrays with X in column 0 and Y in column 1. Rebuild
            // and append follow the same pattern as the other methods.
            if (m_chartLarger.m_viewXY.m_listLiteLineSeries.Count != m_chartSmaller.m_viewXY.m_listLiteLineSeries.Count)
            {
                Invalidate(InvalidateSeries.LiteLineSeries);
            }
            if (m_chartSmaller.m_viewXY.m_listLiteLineSeries.Count > index)
            {
                m_chartSmaller.m_viewXY.m_listLiteLineSeries[index].AddPoints(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to LiteFreeformLineSeries.
        /// </summary>
        /// <param name="index">index of LiteFreeformLineSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToLiteFreeFormLineSeries(int index, double[,] data)
        {
            // Lite freeform copies are rebuilt when the counts differ, then the rows are appended
            // to the copy at the index.
            if (m_chartLarger.m_viewXY.LiteFreeformLineSeries.Count != m_chartSmaller.ViewXY.LiteFreeformLineSeries.Count)
            {
                Invalidate(InvalidateSeries.LiteFreeFormLineSeries);
            }
            if (m_chartSmaller.ViewXY.LiteFreeformLineSeries.Count > index)
            {
                m_chartSmaller.ViewXY.LiteFreeformLineSeries[index].AddPoints(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to StockSeries.
        /// </summary>
        /// <param name="index">index of StockSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToStockSeries(int index, StockSeriesData[] data)
        {
            // Stock data points are appended to the copy at the index after any rebuild.
            if (m_chartLarger.m_viewXY.StockSeries.Count != m_chartSmaller.ViewXY.StockSeries.Count)
            {
                Invalidate(InvalidateSeries.StockSeries);
            }
            if (m_chartSmaller.ViewXY.StockSeries.Count > index)
            {
                m_chartSmaller.ViewXY.StockSeries[index].AddPoints(data, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to BarSeries.
        /// </summary>
        /// <param name="index">index of BarSeries</param>
        /// <param name="xval">x value of data</param>
        /// <param name="yval">y value of data</param>
        /// <param name="text">text to be displayed for the point</param>
        public void AddDataToBarSeries(int index, double xval, double yval, String text)
        {
            if (m_chartLarger.m_viewXY.BarSeries.Count != m_chartSmaller.ViewXY.BarSeries.Count)
            {
                Invalidate(InvalidateSeries.BarSeries);
            }
            if (m_chartSmaller.ViewXY.BarSeries.Count > index)
            {
                // One bar value with its label text is appended per call.
                m_chartSmaller.ViewXY.BarSeries[index].AddValue(xval, yval, text, false);
                if (m_zoomOptions.AutoScaleForDataAdding)
                {
                    ApplyAutoScale();
                }
            }
        }
        /// <summary>
        /// adds new data to DigitalLineSeries.
        /// </summary>
        /// <param name="index">index of DigitalLineSeries</param>
        /// <param name="data">data to be added</param>
        public void AddDataToDigitalLineSeries(int index, uint[] data)
        {
            // Data is packed as words of 32 samples each, as UpdateDigitalLineSeries builds it.
            if (m_chartLarger.m_viewXY.DigitalLineSeries.Count != m_chartSmaller.ViewXY.DigitalLineSeries.Count)
            {
                Invalidate(InvalidateSeries.DigitallineSeries);
            }
            if (m_chartSmaller.ViewXY.DigitalLineSeries.Count > index)
            {
                m_chartSmaller.ViewXY.DigitalLineSeries[index].AddBits(data, false);
            }
            // Auto scaling here sits outside the index check, so it runs even when nothing was
            // added.
            if (m_zoomOptions.AutoScaleForDataAdding)
            {
                ApplyAutoScale();
            }
        }
        /// <summary>
        /// Zooms the selection with the mouse wheel by a step equal to the inner X axis span
        /// divided by Zoomlevel. Forward narrows the selection by one step at each edge; back
        /// widens it by one step at each edge. The rectangles, middle band, larger X range and
        /// handle labels then follow the new edges.
        /// </summary>
        private void OnMouseWheelChart(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            m_chartLarger.BeginUpdate();
            m_chartSmaller.BeginUpdate();
            // Narrowing needs the edges still apart afterwards. With an axis of 0 to 100,
            // Zoomlevel 10 (step 10) and a selection of 30 to 60, 40 < 50 holds and the selection
            // becomes 40 to 50. A further step fails (50 < 40 is false), and nothing changes.
            if (e.Delta > 0 && m_leftBand.m_dValueEnd + (m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum - m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum) / m_zoomOptions.Zoomlevel < m_rightBand.m_dValueBegin - (m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum - m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum) / m_zoomOptions.Zoomlevel)
            {
                m_leftBand.ValueEnd += (m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum - m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum) / m_zoomOptions.Zoomlevel;
                // The outer band ends are pinned to the axis ends again.
                m_leftBand.ValueBegin = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum;
                m_rightBand.ValueBegin -= (m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum - m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum) / m_zoomOptions.Zoomlevel;
                m_rightBand.ValueEnd = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum;
                if(m_rectYRange != null)
                {
                    m_rectYRange.m_boundsAxisValues.m_dXMin = m_leftBand.m_dValueEnd;
                    m_rectYRange.m_boundsAxisValues.m_dXMax = m_rightBand.m_dValueBegin;
                }
                if (m_rectUpRange != null)
                {
                    m_rectUpRange.m_boundsAxisValues.m_dXMin = m_leftBand.m_dValueEnd;
                    m_rectUpRange.m_boundsAxisValues.m_dXMax = m_rightBand.m_dValueBegin;
                }
                if (m_rectDownRange != null)
                {
                    m_rectDownRange.m_boundsAxisValues.m_dXMin = m_leftBand.m_dValueEnd;
                    m_rectDownRange.m_boundsAxisValues.m_dXMax = m_rightBand.m_dValueBegin;
                }
                if (m_midBand != null)
                {
                    m_midBand.m_dValueBegin = m_leftBand.m_dValueEnd;
                    m_midBand.m_dValueEnd = m_rightBand.m_dValueBegin;
                }
                // The X handler is detached so the new range set here does not return through
                // SetRange.
                m_chartLarger.m_viewXY.m_listXAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
                m_chartLarger.m_viewXY.m_listXAxes[0].SetRange(m_leftBand.ValueEnd, m_rightBand.ValueBegin);
                m_chartLarger.m_viewXY.m_listXAxes[0].RangeChanged += OnLargerChartXRangeChanged;
                // The handles exist once the inner list has markers; they move to the new edges
                // and their labels are rewritten.
                if (m_chartSmaller.m_viewXY.m_listChartEventMarkers.Count > 0)
                {
                    this.dragableRedBoundaryLeft.m_dXValue = m_leftBand.m_dValueEnd;
                    this.dragableRedBoundaryRight.m_dXValue = m_rightBand.m_dValueBegin;
                    // Numbers use the larger X axis' label format, while DateTime and Time axes
                    // show converted dates.
                    if (m_chartSmaller.m_viewXY.m_listXAxes[0].m_valueType != AxisValueType.DateTime && m_chartSmaller.m_viewXY.m_listXAxes[0].m_valueType != AxisValueType.Time)
                    {
                        this.dragableRedBoundaryLeft.m_label.m_strTitleText = m_leftBand.m_dValueEnd.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                        this.dragableRedBoundaryRight.m_label.m_strTitleText = m_rightBand.m_dValueBegin.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        this.dragableRedBoundaryLeft.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(m_leftBand.ValueEnd).ToString();
                        this.dragableRedBoundaryRight.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(m_rightBand.ValueBegin).ToString();
                    }
                }
            }
            else if (e.Delta < 0)
            {
                // Widening has no condition; both edges move outward by one step on every backward
                // wheel turn.
                m_leftBand.ValueEnd -= (m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum - m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum) / m_zoomOptions.Zoomlevel;
                m_rightBand.ValueBegin += (m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum - m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum) / m_zoomOptions.Zoomlevel;
                m_rightBand.ValueEnd = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum;
                m_leftBand.ValueBegin = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum;
                if (m_rectYRange != null)
                {
                    m_rectYRange.m_boundsAxisValues.m_dXMin = m_leftBand.m_dValueEnd;
                    m_rectYRange.m_boundsAxisValues.m_dXMax = m_rightBand.m_dValueBegin;
                }
                if (m_rectUpRange != null)
                {
                    m_rectUpRange.m_boundsAxisValues.m_dXMin = m_leftBand.m_dValueEnd;
                    m_rectUpRange.m_boundsAxisValues.m_dXMax = m_rightBand.m_dValueBegin;
                }
                if (m_rectDownRange != null)
                {
                    m_rectDownRange.m_boundsAxisValues.m_dXMin = m_leftBand.m_dValueEnd;
                    m_rectDownRange.m_boundsAxisValues.m_dXMax = m_rightBand.m_dValueBegin;
                }
                if (m_midBand != null)
                {
                    m_midBand.m_dValueBegin = m_leftBand.m_dValueEnd;
                    m_midBand.m_dValueEnd = m_rightBand.m_dValueBegin;
                }
                m_chartLarger.m_viewXY.m_listXAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
                m_chartLarger.m_viewXY.m_listXAxes[0].SetRange(m_leftBand.ValueEnd, m_rightBand.ValueBegin);
                m_chartLarger.m_viewXY.m_listXAxes[0].RangeChanged += OnLargerChartXRangeChanged;
                if (m_chartSmaller.m_viewXY.ChartEventMarkers.Count > 0)
                {
                    this.dragableRedBoundaryLeft.m_dXValue = m_leftBand.m_dValueEnd;
                    this.dragableRedBoundaryRight.m_dXValue = m_rightBand.m_dValueBegin;
                    if (m_chartSmaller.m_viewXY.m_listXAxes[0].m_valueType != AxisValueType.DateTime && m_chartSmaller.m_viewXY.m_listXAxes[0].m_valueType != AxisValueType.Time)
                    {
                        this.dragableRedBoundaryLeft.m_label.m_strTitleText = m_leftBand.m_dValueEnd.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                        this.dragableRedBoundaryRight.m_label.m_strTitleText = m_rightBand.m_dValueBegin.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        this.dragableRedBoundaryLeft.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(m_leftBand.ValueEnd).ToString();
                        this.dragableRedBoundaryRight.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(m_rightBand.ValueBegin).ToString();
                    }
                }
            }
            m_chartSmaller.EndUpdate();
            m_chartLarger.EndUpdate();
        }
        /// <summary>
        /// Finds the first manifest resource of this assembly whose name contains the marker
        /// resource key, loads it and returns a copy.
        /// </summary>
        private System.Drawing.Image getBitmapFromEmbededDLL()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string resourceName = "";
            // The loop stops at the first name that contains the key.
            foreach (var ix in asm.GetManifestResourceNames())
            {
                if (ix.Contains(StringTable.ZoomBarMarkerResource))
                {
                    resourceName = ix;
                    break;
                }
            }
            using (Stream stream = asm.GetManifestResourceStream(resourceName))
            using (System.Drawing.Bitmap source = new System.Drawing.Bitmap(stream))
            {
                // A GDI+ bitmap made from a stream needs that stream for its whole lifetime. The
                // copy does not, so the stream and the source bitmap can be disposed on return.
                return new System.Drawing.Bitmap(source);
            }
        }

        /// <summary>
        /// Lets callers batch several changes to the inner chart. Each call should be paired with
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            m_chartSmaller.BeginUpdate();
        }

        /// <summary>
        /// Closes an update opened by BeginUpdate so the inner chart redraws.
        /// </summary>
        public void EndUpdate()
        {
            m_chartSmaller.EndUpdate();
        }

        #region Bands

        /// <summary>
        /// Function for code-behind for setting range. You can use this function to update the range of xaxis
        /// </summary>
        /// <param name="fRangeBeginValue">new Min</param>
        /// <param name="fRangeEndValue">new Max</param>
        private void SetRange(double fRangeBeginValue, double fRangeEndValue, bool updateWholeRange = false)
        {
            // SetRange needs the side bands and the boundary handles, so it does nothing until
            // CreateInnerLanneRen has added bands.
            if (m_chartSmaller != null && m_chartSmaller.m_viewXY.m_listBands.Count > 0)
            {
                m_chartSmaller.BeginUpdate();
                // For a selection from begin to end, the left band covers axis minimum to begin
                // and the right band covers end to axis maximum. With an axis of 0 to 90 and a
                // selection of 30 to 60, the bands span 0 to 30 and 60 to 90.
                m_leftBand.m_dValueEnd = fRangeBeginValue;
                m_leftBand.m_dValueBegin = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum;
                m_rightBand.m_dValueBegin = fRangeEndValue;
                m_rightBand.m_dValueEnd = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum;
                if (m_midBand != null)
                {
                    m_midBand.m_dValueBegin = m_leftBand.m_dValueEnd;
                    m_midBand.m_dValueEnd = m_rightBand.m_dValueBegin;
                }

                // The handles sit on the selection edges.
                dragableRedBoundaryLeft.m_dXValue = fRangeBeginValue;
                dragableRedBoundaryRight.m_dXValue = fRangeEndValue;
                // Labels show numbers in the larger X axis' format, or dates for DateTime and Time
                // axes.
                if (m_chartSmaller.m_viewXY.m_listXAxes[0].ValueType != AxisValueType.DateTime && m_chartSmaller.m_viewXY.m_listXAxes[0].ValueType != AxisValueType.Time)
                {
                    this.dragableRedBoundaryLeft.m_label.m_strTitleText = fRangeBeginValue.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                    this.dragableRedBoundaryRight.m_label.m_strTitleText = fRangeEndValue.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                }
                else
                {
                    this.dragableRedBoundaryLeft.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(fRangeBeginValue).ToString();
                    this.dragableRedBoundaryRight.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(fRangeEndValue).ToString();
                }
                // The rectangle's X span follows the selection, and only the first call also takes
                // its Y bounds from the larger chart.
                if (m_rectYRange != null)
                {
                    m_rectYRange.m_boundsAxisValues.m_dXMin = fRangeBeginValue;
                    m_rectYRange.m_boundsAxisValues.m_dXMax = fRangeEndValue;
                    if (m_updateWholeRange)
                    {
                        m_rectYRange.m_boundsAxisValues.m_dYMax = m_chartLarger.m_viewXY.m_listYAxes[0].m_dMaximum;
                        m_rectYRange.m_boundsAxisValues.m_dYMin = m_chartLarger.m_viewXY.m_listYAxes[0].m_dMinimum;
                        m_updateWholeRange = false;
                    }
                }
                // The shading is redrawn around the updated rectangle.
                GetRectaglesFromYAxes();
                m_chartSmaller.EndUpdate();
            }
        }

        /// <summary>
        /// With a single inner Y axis, shapes the two shading rectangles around the selection
        /// rectangle. The upper one runs from its top to the axis maximum and the lower one from
        /// the axis minimum to its bottom, both over its X span. Example: an axis of 0 to 100 and a
        /// selection of 20 to 70 give shading from 70 to 100 and from 0 to 20.
        /// </summary>
        internal void GetRectaglesFromYAxes()
        {
            m_chartSmaller.BeginUpdate();
            // With several Y axes the rectangles do not exist and nothing is changed.
            if (m_chartSmaller.m_viewXY.YAxes.Count == 1)
            {
                m_rectUpRange.m_boundsAxisValues.m_dYMin = m_chartSmaller.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dYMax;
                m_rectUpRange.m_boundsAxisValues.m_dYMax = m_chartSmaller.m_viewXY.m_listYAxes[0].m_dMaximum;
                m_rectDownRange.m_boundsAxisValues.m_dYMin = m_chartSmaller.m_viewXY.m_listYAxes[0].m_dMinimum;
                m_rectDownRange.m_boundsAxisValues.m_dYMax = m_chartSmaller.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dYMin;
                m_rectUpRange.m_boundsAxisValues.m_dXMin = m_chartSmaller.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMin;
                m_rectUpRange.m_boundsAxisValues.m_dXMax = m_chartSmaller.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMax;
                m_rectDownRange.m_boundsAxisValues.m_dXMin = m_chartSmaller.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMin;
                m_rectDownRange.m_boundsAxisValues.m_dXMax = m_chartSmaller.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMax;
            }
            m_chartSmaller.EndUpdate();
        }
        /// <summary>
        /// event on dragging is finished for the red boundaries. Snaps the red lines to one-another
        /// </summary>
        private void changableRedBoundary_DraggedByUser(object sender, MouseEventArgs e)
        {
            // A left handle dropped at or past the right handle snaps onto it, and the method ends
            // without touching the larger chart.
            if (sender as ChartEventMarker == dragableRedBoundaryLeft)
            {
                // The mirrored case snaps a right handle dropped at or before the left handle onto
                // the left handle.
                if (dragableRedBoundaryLeft.m_dXValue >= dragableRedBoundaryRight.m_dXValue)
                {
                    dragableRedBoundaryLeft.m_dXValue = dragableRedBoundaryRight.m_dXValue;
                    ((ChartEventMarker)sender).ResetLocation();
                    return;
                }
            }
            else
            {
                if (dragableRedBoundaryRight.m_dXValue <= dragableRedBoundaryLeft.m_dXValue)
                {
                    dragableRedBoundaryRight.m_dXValue = dragableRedBoundaryLeft.m_dXValue;
                    ((ChartEventMarker)sender).ResetLocation();
                    return;
                }
            }
            // Otherwise the moved edge becomes the new band edge and the larger X axis minimum or
            // maximum. Every annotation's X bounds, and both band edges, then take the two handle
            // positions.
            if (m_chartSmaller != null && m_chartSmaller.m_viewXY.m_listBands.Count > 0)
            {
                m_chartSmaller.BeginUpdate();
                m_chartLarger.BeginUpdate();
                if (sender == dragableRedBoundaryLeft && ((ChartEventMarker)sender).m_dXValue < m_rightBand.m_dValueBegin)
                {
                    m_leftBand.m_dValueBegin = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMinimum;
                    m_leftBand.m_dValueEnd = ((ChartEventMarker)sender).m_dXValue;
                    m_chartLarger.m_viewXY.m_listXAxes[0].Minimum = ((ChartEventMarker)sender).m_dXValue;
                }
                else if (sender == dragableRedBoundaryRight && ((ChartEventMarker)sender).m_dXValue > m_leftBand.m_dValueEnd)
                {

                    m_rightBand.m_dValueEnd = m_chartSmaller.m_viewXY.m_listXAxes[0].m_dMaximum;
                    m_rightBand.m_dValueBegin = ((ChartEventMarker)sender).m_dXValue;
                    m_chartLarger.m_viewXY.m_listXAxes[0].Maximum = ((ChartEventMarker)sender).m_dXValue;
                }
                // All annotations get the new X span, so the selection rectangle and both shading
                // rectangles move together.
                for (int i = 0; i < this.m_chartSmaller.m_viewXY.m_listAnnotations.Count; i++)
                {
                    m_chartSmaller.m_viewXY.m_listAnnotations[i].AxisValuesBoundaries.m_dXMin = dragableRedBoundaryLeft.m_dXValue;
                    m_chartSmaller.m_viewXY.m_listAnnotations[i].AxisValuesBoundaries.m_dXMax = dragableRedBoundaryRight.m_dXValue;
                }
                m_leftBand.m_dValueEnd = dragableRedBoundaryLeft.m_dXValue;
                m_rightBand.m_dValueBegin = dragableRedBoundaryRight.m_dXValue;
                ((ChartEventMarker)sender).ResetLocation();
                // The Y shading is recomputed after the X span changed.
                GetRectaglesFromYAxes();
                m_chartSmaller.EndUpdate();
                m_chartLarger.EndUpdate();
            }
        }
        /// <summary>
        /// Event for when bands are changed. Updates the range of xaxis, and updates positions of other things on chart.
        /// </summary>
        private void OnBandChanged(object sender, ElvaRo.WPF.ChartingMVVM.SeriesXY.ValuesChangedEventArgs e)
        {
            // Mirrors a band change into the larger chart's X range, the selection rectangle and
            // the handles. The new range is the smaller and the larger of the two values.
            double dBeginValue = e.NewBeginValue;
            double dEndValue = e.NewEndValue;
            if (dBeginValue < dEndValue) return;
            if (m_chartLarger != null)
            {
                m_chartLarger.BeginUpdate();
                m_chartSmaller.BeginUpdate();

                // The X handler stays detached while both charts update and is reattached only
                // after both have ended their update.
                m_chartLarger.m_viewXY.m_listXAxes[0].RangeChanged -= OnLargerChartXRangeChanged;
                m_chartLarger.m_viewXY.m_listXAxes[0].m_dMinimum = Math.Min(dBeginValue, dEndValue);
                m_chartLarger.m_viewXY.m_listXAxes[0].m_dMaximum = Math.Max(dBeginValue, dEndValue);

                // The rectangle's Y bounds are reset to the larger chart's first Y axis range.
                if (m_rectYRange != null)
                {
                    m_rectYRange.AxisValuesBoundaries.m_dXMin = Math.Min(dBeginValue, dEndValue);
                    m_rectYRange.AxisValuesBoundaries.m_dXMax = Math.Max(dBeginValue, dEndValue);
                    m_rectYRange.AxisValuesBoundaries.m_dYMin = m_chartLarger.m_viewXY.m_listYAxes[0].m_dMinimum;
                    m_rectYRange.AxisValuesBoundaries.m_dYMax = m_chartLarger.m_viewXY.m_listYAxes[0].m_dMaximum;
                }
                // The handles take the new begin and end values and their labels are rewritten in
                // number or date form.
                if (m_chartSmaller.m_viewXY.ChartEventMarkers.Count > 0)
                {
                    this.dragableRedBoundaryLeft.m_dXValue = dBeginValue;
                    this.dragableRedBoundaryRight.m_dXValue = dEndValue;
                    if (m_chartSmaller.m_viewXY.m_listXAxes[0].m_valueType != AxisValueType.DateTime && m_chartSmaller.m_viewXY.m_listXAxes[0].m_valueType != AxisValueType.Time)
                    {
                        dragableRedBoundaryLeft.m_label.m_strTitleText = dBeginValue.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                        dragableRedBoundaryRight.m_label.m_strTitleText = dEndValue.ToString(m_chartLarger.m_viewXY.m_listXAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        dragableRedBoundaryLeft.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(dBeginValue).ToString();
                        dragableRedBoundaryRight.m_label.m_strTitleText = m_chartSmaller.m_viewXY.m_listXAxes[0].AxisValueToDateTime(dEndValue).ToString();
                    }
                }
                GetRectaglesFromYAxes();
                m_chartSmaller.EndUpdate();
                m_chartLarger.EndUpdate();
                // Reattached last, after the larger chart has finished its update.
                m_chartLarger.m_viewXY.XAxes[0].RangeChanged += OnLargerChartXRangeChanged;
            }
        }

        /// <summary>
        /// Gives callers the inner chart itself, for example to restyle it. It is null before the
        /// build and after Dispose.
        /// </summary>
        public LightningChart GetInnerChart()
        {
            return m_chartSmaller;
        }
        /// <summary>
        /// range Changed event on XAxis. Updates the position of Bands based on change 
        /// </summary>
        private void OnLargerChartXRangeChanged(object sender, ElvaRo.WPF.ChartingMVVM.Axes.RangeChangedEventArgs e)
        {
            // The band handlers are detached while SetRange moves the bands, so this change from
            // the larger chart is not taken as a user band change and sent back to it.
            if (m_chartSmaller != null && m_chartSmaller.m_viewXY.m_listBands.Count > 0)
            {
                m_chartSmaller.BeginUpdate();
                this.m_leftBand.ValuesChanged -= OnBandChanged;
                this.m_rightBand.ValuesChanged -= OnBandChanged;
                SetRange(e.NewMin, e.NewMax);
                this.m_leftBand.ValuesChanged += OnBandChanged;
                this.m_rightBand.ValuesChanged += OnBandChanged;
                m_chartSmaller.EndUpdate();
            }
        }

        #endregion


        /// <summary>
        /// Rebuilds the inner copies of one series kind, or all kinds with AllSeries, from the
        /// larger chart, then re-runs ApplyAutoScale. Unlike CreateInnerLanneRen, it does not check
        /// the options' per-kind flags.
        /// </summary>
        public void Invalidate(InvalidateSeries IS)
        {
            m_chartSmaller.BeginUpdate();
            switch (IS)
            {
                case InvalidateSeries.PointlineSeries:
                    UpdatePointlineSeries();
                    break;
                case InvalidateSeries.AreaSeries:
                    UpdateAreaSeries();
                    break;
                case InvalidateSeries.HighlowSeries:
                    UpdateHighLowSeries();
                    break;
                case InvalidateSeries.FreeformPointlineSeries:
                    UpdateFreeformPointLineSeries();
                    break;
                case InvalidateSeries.ChartEventMarker:
                    UpdateChartEventMarker();
                    break;
                case InvalidateSeries.LineCollections:
                    UpdateLineCollection();
                    break;
                case InvalidateSeries.SampleDataBlockSeries:
                    UpdateSampleDataBlockSeries();
                    break;
                case InvalidateSeries.SampleDataSeries:
                    UpdateSampleDataSeries();
                    break;
                case InvalidateSeries.StockSeries:
                    UpdateStockSeries();
                    break;
                case InvalidateSeries.DigitallineSeries:
                    UpdateDigitalLineSeries();
                    break;
                case InvalidateSeries.BarSeries:
                    UpdateBarSeries();
                    break;
                case InvalidateSeries.IntensityGridSeries:
                    UpdateIntensityGridSeries();
                    break;
                case InvalidateSeries.IntensityMeshSeries:
                    UpdateIntensityMeshSeries();
                    break;
                case InvalidateSeries.PolygonSeries:
                    UpdatePolygonSeries();
                    break;
                case InvalidateSeries.LiteFreeFormLineSeries:
                    UpdateLiteFreeFormLineSeries();
                    break;
                case InvalidateSeries.LiteLineSeries:
                    UpdateLiteLineSeries();
                    break;
                // AllSeries rebuilds every kind in a fixed order; the event markers come after the
                // point, area, high-low and freeform series.
                case InvalidateSeries.AllSeries:
                    UpdatePointlineSeries();
                    UpdateAreaSeries();
                    UpdateHighLowSeries();
                    UpdateFreeformPointLineSeries();
                    UpdateChartEventMarker();
                    UpdateLineCollection();
                    UpdateSampleDataBlockSeries();
                    UpdateSampleDataSeries();
                    UpdateStockSeries();
                    UpdateDigitalLineSeries();
                    UpdateBarSeries();
                    UpdateIntensityGridSeries();
                    UpdateIntensityMeshSeries();
                    UpdatePolygonSeries();
                    UpdateLiteFreeFormLineSeries();
                    UpdateLiteLineSeries();
                    break;
            }
            // Auto scaling runs after every rebuild, whatever kind was chosen.
            ApplyAutoScale();
            
            m_chartSmaller.EndUpdate();
        }

        /// <summary>
        /// Copies each lite line series with its color, width, visibility and Y offset, bound to
        /// the inner Y axis at the original's index.
        /// </summary>
        private void UpdateLiteLineSeries()
        {
            if (m_chartLarger.ViewXY.m_listLiteLineSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.m_listLiteLineSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.m_listLiteLineSeries.Count; i++)
            {
                LiteLineSeries lineseries = new LiteLineSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.m_listXAxes[0], m_chartSmaller.m_viewXY.m_listYAxes[m_chartLarger.ViewXY.m_listLiteLineSeries[i].m_iAssignYAxisIndex])
                {
                    Color = m_chartLarger.m_viewXY.m_listLiteLineSeries[i].m_colorRef,
                    Width = m_chartLarger.m_viewXY.m_listLiteLineSeries[i].m_dLineWidth,
                    Visible = m_chartLarger.m_viewXY.m_listLiteLineSeries[i].m_bVisible,
                    OffsetY = m_chartLarger.m_viewXY.m_listLiteLineSeries[i].m_dOffset,
                    AllowUserInteraction = false
                };
                // Points are read one by one with GetPointAtIndex into an n-by-2 array with X in
                // column 0 and Y in column 1. For example, points (1, 5) and (2, 7) become {{1,
                // 5}, {2, 7}}.
                double[,] pointDoubles = new double[m_chartLarger.m_viewXY.m_listLiteLineSeries[i].PointCount, 2];
                for (int a = 0; a < m_chartLarger.m_viewXY.m_listLiteLineSeries[i].PointCount; a++)
                {
                    PointDouble2D tempPoint = m_chartLarger.m_viewXY.m_listLiteLineSeries[i].GetPointAtIndex(a);
                    pointDoubles[a,1] = tempPoint.m_Y;
                    pointDoubles[a,0] = tempPoint.m_X;
                }
                lineseries.AddPoints(pointDoubles, false);
                m_chartSmaller.ViewXY.m_listLiteLineSeries.Add(lineseries);
            }
        }

        /// <summary>
        /// Like the lite line copy, but the point count limit and whether it is enabled are copied
        /// as well.
        /// </summary>
        private void UpdateLiteFreeFormLineSeries()
        {
            if (m_chartLarger.ViewXY.LiteFreeformLineSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.LiteFreeformLineSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.LiteFreeformLineSeries.Count; i++)
            {
                LiteFreeformLineSeries lineFrseries = new LiteFreeformLineSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.ViewXY.LiteFreeformLineSeries[i].AssignYAxisIndex])
                {
                    Color = m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].Color,
                    Width = m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].Width,
                    Visible = m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].Visible,
                    OffsetY = m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].OffsetY,
                    PointCountLimit = m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].PointCountLimit,
                    PointCountLimitEnabled = m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].PointCountLimitEnabled,
                    AllowUserInteraction = false
                };
                double[,] pointDoubles = new double[m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].PointCount, 2];
                for (int a = 0; a < m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].PointCount; a++)
                {
                    PointDouble2D tempPoint = m_chartLarger.m_viewXY.LiteFreeformLineSeries[i].GetPointAtIndex(a);
                    pointDoubles[a,1] = tempPoint.m_Y;
                    pointDoubles[a,0] = tempPoint.m_X;
                }
                lineFrseries.AddPoints(pointDoubles, false);
                m_chartSmaller.ViewXY.LiteFreeformLineSeries.Add(lineFrseries);
            }
        }

        /// <summary>
        /// Each copy takes the polygon's points, visibility, antialiasing, Y axis index and drawing
        /// order, with the border and fill rebuilt from their fields. The X axis index is always 0,
        /// the inner chart's only X axis, and no clip areas are copied.
        /// </summary>
        private void UpdatePolygonSeries()
        {
            if (m_chartLarger.ViewXY.PolygonSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.PolygonSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.PolygonSeries.Count; i++)
            {
                PolygonSeries polygonseries = new PolygonSeries
                {
                    AllowUserInteraction = false,
                    Points = m_chartLarger.m_viewXY.PolygonSeries[i].Points,
                    Visible = m_chartLarger.m_viewXY.PolygonSeries[i].Visible,
                    Antialias = m_chartLarger.m_viewXY.PolygonSeries[i].Antialias,
                    AssignXAxisIndex = 0,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.PolygonSeries[i].m_iAssignYAxisIndex,
                    Behind = m_chartLarger.m_viewXY.PolygonSeries[i].Behind,
                    Border = new LineStyle
                    {
                        AntiAliasing = m_chartLarger.m_viewXY.PolygonSeries[i].Border.AntiAliasing,
                        Color = m_chartLarger.m_viewXY.PolygonSeries[i].Border.Color,
                        Pattern = m_chartLarger.m_viewXY.PolygonSeries[i].Border.m_enumPattern,
                        PatternScale = m_chartLarger.m_viewXY.PolygonSeries[i].Border.m_iPatternScale,
                        Width = m_chartLarger.m_viewXY.PolygonSeries[i].Border.Width
                    },
                    Fill = new Fill
                    {
                        Color = m_chartLarger.m_viewXY.PolygonSeries[i].Fill.m_colorUI,
                        GradientColor = m_chartLarger.m_viewXY.PolygonSeries[i].Fill.m_colorGradientUI,
                        GradientDirection = m_chartLarger.m_viewXY.PolygonSeries[i].Fill.m_dGradientDirection,
                        Style = m_chartLarger.m_viewXY.PolygonSeries[i].Fill.m_enumStyle,
                        GradientFill = m_chartLarger.m_viewXY.PolygonSeries[i].Fill.m_enumGradientFillType
                    },
                    IntersectionsAllowed = m_chartLarger.m_viewXY.PolygonSeries[i].IntersectionsAllowed,
                };
                m_chartSmaller.ViewXY.PolygonSeries.Add(polygonseries);
            }
        }

        /// <summary>
        /// Copies each mesh with its fill, interpolation, sizes and optimization, with wireframe,
        /// contour lines and nodes turned off.
        /// </summary>
        private void UpdateIntensityMeshSeries()
        {
            if (m_chartLarger.ViewXY.IntensityMeshSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.IntensityMeshSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.IntensityMeshSeries.Count; i++)
            {
                IntensityMeshSeries intMesh = new IntensityMeshSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.ViewXY.IntensityMeshSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    WireframeType = SurfaceWireframeType.None,
                    ContourLineType = ContourLineTypeXY.None,
                    Fill = m_chartLarger.m_viewXY.IntensityMeshSeries[i].Fill,
                    FullInterpolation = m_chartLarger.m_viewXY.IntensityMeshSeries[i].FullInterpolation,
                    ShowNodes = false,
                    AssignYAxisIndex = m_chartLarger.m_viewXY.IntensityMeshSeries[i].AssignYAxisIndex,
                    SizeX = m_chartLarger.m_viewXY.IntensityMeshSeries[i].SizeX,
                    SizeY = m_chartLarger.m_viewXY.IntensityMeshSeries[i].SizeY,
                    Optimization = m_chartLarger.m_viewXY.IntensityMeshSeries[i].Optimization
                };
                // The palette is rebuilt: a new palette is emptied of its default steps and then
                // takes the minimum value and each step's color and maximum, in the same order.
                ValueRangePalette temp = new ValueRangePalette();
                ChartObjectUtils.RemoveObjectFromlist(temp.Steps);
                temp.MinValue = m_chartLarger.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.MinValue;

                for (int k = 0; k < m_chartLarger.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.Steps.Count; k++)
                {
                    temp.Steps.Add(new PaletteStep { Color = m_chartLarger.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[k].Color, MaxValue = m_chartLarger.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[k].MaxValue });
                }

                intMesh.ValueRangePalette = temp;

                // After the data is assigned, InvalidateData makes the series take it up before it
                // is added to the inner chart.
                IntensityPoint[,] temporary = m_chartLarger.m_viewXY.IntensityMeshSeries[i].Data;
                intMesh.Data = temporary;
                intMesh.InvalidateData();
                intMesh.SetClipAreas(m_chartLarger.ViewXY.IntensityMeshSeries[i].GetClipAreas());
                m_chartSmaller.ViewXY.IntensityMeshSeries.Add(intMesh);
            }
        }

        /// <summary>
        /// Like the mesh copy, but wireframe and node display follow the original, and the X and Y
        /// value ranges and pixel rendering are copied too. Only contour lines stay off.
        /// </summary>
        private void UpdateIntensityGridSeries()
        {
            if (m_chartLarger.ViewXY.IntensityGridSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.IntensityGridSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.IntensityGridSeries.Count; i++)
            {
                IntensityGridSeries intGrid = new IntensityGridSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.ViewXY.IntensityGridSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    WireframeType = m_chartLarger.ViewXY.IntensityGridSeries[i].WireframeType,
                    ContourLineType = ContourLineTypeXY.None,
                    Fill = m_chartLarger.ViewXY.IntensityGridSeries[i].Fill,
                    FullInterpolation = m_chartLarger.ViewXY.IntensityGridSeries[i].FullInterpolation,
                    ShowNodes = m_chartLarger.ViewXY.IntensityGridSeries[i].ShowNodes,
                    AssignYAxisIndex = m_chartLarger.ViewXY.IntensityGridSeries[i].AssignYAxisIndex,
                    RangeMaxX = m_chartLarger.ViewXY.IntensityGridSeries[i].RangeMaxX,
                    RangeMaxY = m_chartLarger.ViewXY.IntensityGridSeries[i].RangeMaxY,
                    RangeMinX = m_chartLarger.ViewXY.IntensityGridSeries[i].RangeMinX,
                    RangeMinY = m_chartLarger.ViewXY.IntensityGridSeries[i].RangeMinY,
                    SizeX = m_chartLarger.ViewXY.IntensityGridSeries[i].SizeX,
                    SizeY = m_chartLarger.ViewXY.IntensityGridSeries[i].SizeY,
                    PixelRendering = m_chartLarger.ViewXY.IntensityGridSeries[i].m_bPixelRendering
                };
                ValueRangePalette temp = new ValueRangePalette();
                ChartObjectUtils.RemoveObjectFromlist(temp.Steps);
                temp.MinValue = m_chartLarger.ViewXY.IntensityGridSeries[i].ValueRangePalette.MinValue;

                for (int k = 0; k < m_chartLarger.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps.Count; k++)
                {
                    temp.Steps.Add(new PaletteStep { Color = m_chartLarger.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[k].Color, MaxValue = m_chartLarger.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[k].MaxValue });
                }

                intGrid.ValueRangePalette = temp;
                IntensityPoint[,] temporary = m_chartLarger.ViewXY.IntensityGridSeries[i].m_data;
                intGrid.Data = temporary;
                intGrid.InvalidateData();
                intGrid.SetClipAreas(m_chartLarger.ViewXY.IntensityGridSeries[i].GetClipAreas());
                m_chartSmaller.ViewXY.IntensityGridSeries.Add(intGrid);
            }
        }

        /// <summary>
        /// Copies each bar series' base level and thickness against the matching inner Y axis. Its
        /// values are assigned and taken up with InvalidateData.
        /// </summary>
        private void UpdateBarSeries()
        {
            if (m_chartLarger.ViewXY.BarSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.BarSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.BarSeries.Count; i++)
            {
                BarSeries barseries = new BarSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.ViewXY.BarSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    BaseLevel = m_chartLarger.ViewXY.BarSeries[i].BaseLevel,
                    BarThickness = m_chartLarger.ViewXY.BarSeries[i].BarThickness
                };
                // The view-wide bar layout options are copied on every pass of the loop, so the
                // inner view groups, stacks and spaces bars as the larger chart does.
                m_chartSmaller.ViewXY.BarViewOptions.BarSpacing = m_chartLarger.ViewXY.BarViewOptions.BarSpacing;
                m_chartSmaller.ViewXY.BarViewOptions.Grouping = m_chartLarger.ViewXY.BarViewOptions.Grouping;
                m_chartSmaller.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance = m_chartLarger.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance;
                m_chartSmaller.ViewXY.BarViewOptions.IndexGroupingFitSideMargins = m_chartLarger.ViewXY.BarViewOptions.IndexGroupingFitSideMargins;
                m_chartSmaller.ViewXY.BarViewOptions.Orientation = m_chartLarger.ViewXY.BarViewOptions.Orientation;
                m_chartSmaller.ViewXY.BarViewOptions.Stacking = m_chartLarger.ViewXY.BarViewOptions.Stacking;
                m_chartSmaller.ViewXY.BarViewOptions.StackSum = m_chartLarger.ViewXY.BarViewOptions.StackSum;

                BarSeriesValue[] temp = m_chartLarger.ViewXY.BarSeries[i].Values;
                barseries.Values = temp;
                barseries.InvalidateData();
                barseries.SetClipAreas(m_chartLarger.ViewXY.BarSeries[i].GetClipAreas());
                m_chartSmaller.ViewXY.BarSeries.Add(barseries);
            }
        }

        /// <summary>
        /// Each stock series is copied with its data points and clip areas against the matching
        /// inner Y axis.
        /// </summary>
        private void UpdateStockSeries()
        {
            if (m_chartLarger.ViewXY.StockSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.StockSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.StockSeries.Count; i++)
            {
                StockSeries stock = new StockSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.ViewXY.StockSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLarger.ViewXY.StockSeries[i].AssignYAxisIndex
                };
                stock.AddPoints(m_chartLarger.ViewXY.StockSeries[i].DataPoints, false);
                stock.SetClipAreas(m_chartLarger.ViewXY.StockSeries[i].GetClipAreas());
                m_chartSmaller.ViewXY.StockSeries.Add(stock);
            }
        }

        /// <summary>
        /// Copies each sample-data series with its sampling frequency, line style, sample format
        /// and first time stamp, against the matching inner Y axis.
        /// </summary>
        private void UpdateSampleDataSeries()
        {
            if (m_chartLarger.ViewXY.SampleDataSeries.Count > 0)
            {
                ChartObjectUtils.RemoveObjectFromlist(m_chartSmaller.m_viewXY.SampleDataSeries);
            }
            for (int i = 0; i < m_chartLarger.ViewXY.SampleDataSeries.Count; i++)
            {

                SampleDataSeries sampleData = new SampleDataSeries(m_chartSmaller.m_viewXY, m_chartSmaller.m_viewXY.XAxes[0], m_chartSmaller.m_viewXY.YAxes[m_chartLarger.ViewXY.SampleDataSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLarger.ViewXY.SampleDataSeries[i].AssignYAxisIndex,
                    SamplingFrequency = m_chartLarger.ViewXY.SampleDataSeries[i].SamplingFrequency,
                    LineStyle = cloneLineStyle(m_chartLarger.ViewXY.SampleDataSeries[i].LineStyle),
                    SampleFormat = m_chartLarger.ViewXY.SampleDataSeries[i].SampleFormat,
                    FirstSampleTimeStamp = m_chartLarger.ViewXY.SampleDataSeries[i].FirstSampleTimeStamp,
                };
                int pointCount = m_chartLarger.ViewXY.SampleDataSeries[i].PointCount;
                // Single-format series are read from the float array and the others from the
                // double array, so the copy keeps the original's precision.
                if (m_chartLarger.ViewXY.SampleDataSeries[i].SampleFormat == SeriesSampleFormats.Single)
                {
                    float[] sampleDataPoints = new float[pointCount];
                    for (int a = 0; a < pointCount; a++)
                    {
                        sampleDataPoints[a] = m_chartLarger.ViewXY.SampleDataSeries[i].m_aSamplesSingle[a];
                    }
                    sampleData.AddSamples(sampleDataPoints, false);
                }
                else
                {
                    double[] sampleDataPoints = new double[pointCount];
                    for (int a = 0; a < pointCount; a++)
                    {
                        sampleDataPoints[a] = m_chartLarger.ViewXY.SampleDataSeries[i].m_aSamplesDouble[a];
                    }
                    sampleData.AddSamples(sampleDataPoints, false);
                }
                sampleData.SetClipAreas(m_chartLarger.ViewXY.SampleDataSeries[i].GetClipAreas());
                m_chartSmaller.ViewXY.SampleDataSeries.Add(sampleData);
            }
        }

        #endregion
    }
}
