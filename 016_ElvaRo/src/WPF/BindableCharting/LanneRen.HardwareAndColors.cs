/*
 * Adds the chart control's rendering-device management, output-stream capture, hardware-support
 * checks, annotation and data-cursor preparation, deployment-key handling and color helpers.
 * Rendering requests go through RequestRenderingWpf, which invalidates the WPF visual only when no
 * begin/end update batch is open and no request is already pending. The device is rebuilt from
 * RenderOptions by InitializeRenderingDevice, with GenEngineInitSettings adding the DPI and
 * design-mode details. UpdateOutputStream captures the device image into an assigned stream and
 * records the image size and format for the getters. Annotation lists are rebuilt and filtered by
 * axis visibility before drawing, and RenderFinalObjectsForView3D closes a 3D frame by drawing
 * titles, labels, annotations, legend and the data cursor in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32; //Registry
using System.Threading;
using System.ComponentModel.Design;
using ElvaRo.WPF.BindableCharting.Nags;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class
        LightningChart : ContentControl,
                        System.Windows.IWeakEventListener,
                        IChartNode,
                        IChartNodeInt,
                        IDisposable
    {
        /// <summary>
        /// Reads the multi-touch zoom and pan switches of the active view into the ref flags. It
        /// returns false, leaving the flags untouched, when the XY, 3D or pie 3D view or its
        /// zoom-pan options are missing. Polar and Smith views always report both as enabled. Any
        /// other view type also returns true with the flags unchanged, so callers should initialize
        /// them first.
        /// </summary>
        bool GetZoomAndPanEnableFromZoomPanOptions(ref bool bZoomEnabled, ref bool bPanEnabled)
        {
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    // The field m_zoomPanOptions is null-checked, but the ZoomPanOptions property
                    // is what gets read below.
                    if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null)
                        return false;
                    ElvaRo.WPF.BindableCharting.Views.ViewXY.ZoomPanOptions zpxy=
                        m_viewXY.ZoomPanOptions;
                    bZoomEnabled = zpxy.m_bMultiTouchZoomEnabled;
                    bPanEnabled = zpxy.m_bMultiTouchPanEnabled;
                    break;

                case ActiveView.View3D:
                    if (m_view3D == null || m_view3D.m_zoomPanOptions == null)
                        return false;
                    bZoomEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                    bPanEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    break;

                case ActiveView.ViewPie3D:
                    if (m_viewPie3D == null || m_viewPie3D.m_zoomPanOptions == null)
                        return false;
                    bZoomEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                    bPanEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    break;

                case ActiveView.ViewPolar:
                case ActiveView.ViewSmith:
                    bZoomEnabled = true;
                    bPanEnabled = true;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Framecount
        /// </summary>
        public ulong FrameCount { get { if (m_rd == null) return 0; return m_rd.FrameCount; } }

        /// <summary>
        /// Check whether hardware rendering is in use. Returns also false if device is null.
        /// </summary>
        /// <returns></returns>
        public bool IsUsingHardwareRendering()
        {
            return m_rd != null && m_rd.IsUsingHardwareRendering();
        }

        /// <summary>
        /// Initialize the rendering device based on <see cref="RenderOptions" />. Device will be renewed if setting is different.
        /// If <see cref="RenderOptions" /> exists, rendering is currently paused (BeginUpdate() call).
        /// </summary>
        /// <param name="force">If true, device is renewed regardless of whether current device type is included in the settings.</param>
        /// <returns>Whether the call lead to changed to the rendering device.</returns>
        public bool InitializeRenderingDevice(bool force = false)
        {
            // Without render options there is nothing to build a device from, so the call reports
            // no change.
            if (m_renderOptions == null)
                return false;
            // Keeping the old reference lets the result compare device identity, not just
            // existence.
            var oldEngine = m_rd;
            // The device is rebuilt only when forced or when the current device type is no longer
            // among the allowed types, so repeated calls with unchanged options cost nothing.
            if (force ||
                !m_renderOptions.m_deviceType.IsIncluded(m_deviceTypeCurrent))
            {
                RecreateRenderDevice();
            }
            // True only when a new non-null device replaced the old one. A failed rebuild that
            // leaves m_rd null returns false.
            return m_rd != null && oldEngine != m_rd;
        }

        /// <summary>
        /// Stores the headless flag and pushes it to the current device. If no device exists yet,
        /// only the field is updated.
        /// </summary>
        internal void HeadlessModeChanged(bool headless)
        {
            if (m_bHeadlessMode == headless)
                return;
            m_bHeadlessMode = headless;

            if (m_rd != null)
                m_rd.HeadlessMode = headless;
        }

        /// <summary>
        /// Property-changed callback for Width and Height. Only headless charts react here: they
        /// have no layout pass to drive resizing, so the new size is applied directly.
        /// </summary>
        static void SizePropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            LightningChart instance = d as LightningChart;
            if (instance != null && instance.m_bHeadlessMode)
            {
                // A NaN size means the dimension is not set explicitly, and there is no pixel size
                // to resize to.
                if (double.IsNaN(instance.Width) || double.IsNaN(instance.Height))
                    return;
                if (e.Property == WidthProperty || e.Property == HeightProperty)
                {
                    // Width and Height are in device-independent units and are converted to pixels
                    // per axis before the resize. At 150% scaling a Width of 400 would become 600
                    // pixels.
                    instance.DoResize(DpiHelper.DipToPx(instance.Width, true), DpiHelper.DipToPx(instance.Height, false), false);
                }
                else
                    throw new ArgumentException("Size changed event detected with unidentified source.");
            }
        }

        /// <summary>
        /// Queues at most one WPF repaint. Once m_bRequestRenderingPending is set, further calls do
        /// nothing until that flag is cleared again.
        /// </summary>
        internal void RequestRenderingWpf()
        {
            // Do not render while updating from an update batch -> would be a waste.
            if (m_iBeginEndUpdateCount == 0 && !m_bRequestRenderingPending)
            {
                // Setting the flag before InvalidateVisual keeps bursts of data updates from
                // queuing several repaints.
                m_bRequestRenderingPending = true;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Writes one captured frame to the output stream when drawing is ready, a device exists
        /// and the stream is writable. Otherwise the recorded size becomes 0 x 0 and the format
        /// becomes PixelFormat.None, so the getters reflect that nothing was written.
        /// </summary>
        void UpdateOutputStream()
        {
            int width = 0;
            int height = 0;
            PixelFormat format = PixelFormat.None;
            if (CheckDrawingReady() && m_rd != null && m_streamOutput != null && m_streamOutput.CanWrite)
            {
                byte[] buffer = m_rd.CaptureToByteArray(out width, out height, out format);
                // The whole capture buffer is written in one call at the stream's current
                // position; nothing here rewinds or flushes the stream.
                m_streamOutput.Write(buffer, 0, buffer.Length);
            }
            m_lastOutputStreamSize = new SizeInt(width, height);
            m_lastOutputStreamFormat = format;
        }

        /// <summary>
        /// Check whether the Avalon.Graphics HardwareDisableartion flag is there. It is used by WPF to disable hardware rendering.
        /// </summary>
        /// <returns></returns>
        internal static bool IsHardwareDisabledByWPFRegistryFlag()
        {
            // Any failure while reading the registry leaves the result false, so hardware is
            // treated as not disabled by this flag.
            bool result = false;
            RegistryKey regRoot = Registry.CurrentUser;
            RegistryKey regKey = null;
            try
            {
                if (regRoot != null)
                {
                    regKey = regRoot.OpenSubKey(@"Software\Microsoft\Avalon.Graphics", false);
                    if (regKey != null)
                    {
                        // The value defaults to 0 when missing, and only an exact 1 counts as
                        // disabled.
                        if ((Int32)regKey.GetValue("DisableHWAcceleration", 0) == 1)
                            result = true;
                    }
                }
            }
            catch { }
            finally
            {
                if (regKey != null)
                    regKey.Dispose();
                if (regRoot != null)
                    regRoot.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Check whether current system supports hardware rendering using DirectX drivers.
        /// This is mostly a static check, as WPF rendering settings don't actually change during the execution of the program.
        /// </summary>
        /// <param name="isHardwareEnabledByRegistryFlag">Whether hardware rendering is enabled by WPF registry flag: HKEY_CURRENT_USER\Software\Microsoft\Avalon.Graphics, DisableHWAcceleration</param>
        /// <param name="isSufficientLevelHardwareAvailableByTierTest">Whether current application runs with high enough rendering tier. Level 2 is required for hardware rendering.</param>
        /// <param name="isHardwareAvailableByAdapterInfo">At least one hardware that supports some level of DirectX drivers is available. Note that support level for hardware may be incomplete, which will be indicated by 'isSufficientLevelHardwareAvailableByTierTest' -flag.</param>
        /// <returns></returns>
        public static bool IsHardwareRenderingSupported(
            out bool isHardwareEnabledByRegistryFlag,
            out bool isSufficientLevelHardwareAvailableByTierTest,
            out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
        {
            isHardwareEnabledByRegistryFlag = !IsHardwareDisabledByWPFRegistryFlag();
            // RenderCapability.Tier keeps the WPF rendering tier in its high word, so shifting
            // right by 16 gives 0, 1 or 2, and only tier 2 passes.
            isSufficientLevelHardwareAvailableByTierTest = (RenderCapability.Tier >> 16) >= 2;
            isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;
            // Each engine's adapter probe adds its own flag, so a machine can report DX11, DX9,
            // both or none.
            if (ElvaRo.RenderingEngine11.RenderingEngine11.IsHardwareRenderingSupported(true))
                isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX11;
            if (ElvaRo.RenderingEngine9.RenderingEngine9.IsHardwareRenderingSupported(true))
                isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX9;
            // All three conditions must hold: some DirectX adapter, tier 2 and no registry disable
            // flag. For example, tier 1 with DX11 present still returns false.
            return isHardwareAvailableByAdapterInfo != DeviceTypeFlags.None && isSufficientLevelHardwareAvailableByTierTest && isHardwareEnabledByRegistryFlag;
        }

        /// <summary>
        /// Check whether current system supports hardware rendering using DirectX drivers.
        /// This is mostly a static check, as WPF rendering settings don't actually change during the execution of the program.
        /// </summary>
        /// <returns></returns>
        public static bool IsHardwareRenderingSupported()
        {
            // Convenience overload that discards the individual diagnostic results.
            bool registryEnabled;
            bool tierSufficient;
            DeviceTypeFlags adapterDevices;
            return IsHardwareRenderingSupported(out registryEnabled, out tierSufficient, out adapterDevices);
        }

        /// <summary>
        /// Replacing the stream immediately writes one frame to it, so a newly assigned stream gets
        /// content without waiting for the next render.
        /// </summary>
        void SetOutputSream(System.IO.Stream value)
        {
            if (m_streamOutput != value)
            {
                m_streamOutput = value;
                UpdateOutputStream();
            }
        }

        internal static void WarnNotDiposed(int SkipLevel = 1, bool files = true)
        {
        }

        /// <summary>
        /// Get the list of engine derivation attempts. The list is recreated if <see cref="RenderOptions" /> is set.
        /// Each time the rendering engine is recreated without RenderOptions change (GpuInstabilityMonitor restart, control resize) the result
        /// is appended to previous results.
        /// </summary>
        /// <returns></returns>
        public List<EngineInitResult> GetLastEngineInitResults()
        {
            // Returns a copy, so callers can modify or keep the list without affecting later init
            // results.
            return new List<EngineInitResult>(m_listEngineInitResults);
        }

        /// <summary>
        /// Produce a human readable report on engine initialization results.
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public static string EngineInitResultsToString(List<EngineInitResult> results)
        {
            // Results are concatenated with no separator, so any line breaks must come from each
            // result's ToString. An empty list gives an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (EngineInitResult result in results)
            {
                sb.Append(result.ToString());
            }
            return sb.ToString(); 
        }

        /// <summary>
        /// Builds engine settings from RenderOptions and overlays the control's DPI awareness, WPF
        /// flag, current DPI scale factors and design-mode state. It throws when RenderOptions has
        /// not been set.
        /// </summary>
        private ElvaRo.RenderingDefinitions.EngineInitSettings GenEngineInitSettings()
        {
            if (m_renderOptions == null)
                throw new ArgumentException("Rendering settings not yet initialized.");
            var settings = m_renderOptions.ToEngineInitSettings();
            settings.DpiAware = m_bIsDPIAware;
            settings.wpfControl = m_bIsWpfControl;
            settings.sizeDPIFactor =
                new ElvaRo.RenderingDefinitions.SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
            settings.designMode = IsDesignMode();
            return settings;
        }

        /// <summary>
        /// Rebuilds the per-frame annotation lists for the XY view. Visible annotations are split
        /// into behind and front lists, and the drawn list takes the behind ones first, then the
        /// front ones, each kept only when inside some axis range.
        /// </summary>
        void UpdateRenderedAnnotationLists()
        {
            // All three lists are cleared first, so an annotation removed from the view or hidden
            // since the last frame drops out.
            m_listDrawedAnnotations.Clear();
            m_listAnnotationBehindSeries.Clear();
            m_listAnnotationFrontSeries.Clear();
            if (m_viewXY.m_listAnnotations != null)
            {
                foreach (var annotation in m_viewXY.m_listAnnotations ?? EmptyList<ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY>.Value)
                {
                    // Set axes based on index if annotation is hooked to axes.
                    if (annotation.m_axisX == null)
                        annotation.SetXAxisIndex(annotation.m_iAssignXAxisIndex);
                    if (annotation.m_axisY == null)
                        annotation.SetYAxisIndex(annotation.m_iAssignYAxisIndex);
                    // An annotation goes behind only when both m_bBehind and m_bRenderBehindAxes
                    // are set; every other visible annotation is placed in front.
                    if (annotation.m_bVisible)
                        if (annotation.m_bBehind && annotation.m_bRenderBehindAxes)
                            m_listAnnotationBehindSeries.Add(annotation);
                        else
                            m_listAnnotationFrontSeries.Add(annotation);
                }
            }


            // Adding behind-series annotations before front ones keeps their relative order in the
            // drawn list.
            foreach (var annotation in m_listAnnotationBehindSeries ?? EmptyList<ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY>.Value)
                if (IsInsideAnyAxisRange(annotation))
                    m_listDrawedAnnotations.Add(annotation);
            foreach (var annotation in m_listAnnotationFrontSeries ?? EmptyList<ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY>.Value)
                if (IsInsideAnyAxisRange(annotation))
                    m_listDrawedAnnotations.Add(annotation);
        }

        /// <summary>
        /// For efficiency, axis range is not updated into annotations, but IsInsideGraph is calculated realtime if needed.
        /// </summary>
        /// <param name="annotation"></param>
        /// <returns></returns>
        bool IsInsideAnyAxisRange(ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY annotation)
        {
            // Sweeping X axes show two pages, so visibility is tested against each page's visible
            // ranges. Every other scroll mode uses a single IsInsideGraph test without page data.
            if (annotation.m_axisX != null && annotation.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                // This is only the simple approach to determine the annotation visibility by looking x-axis range only.
                // This does not work for all annotations and a false positive is always possible.
                var xAxis = annotation.m_axisX;
                var locRange = xAxis.m_dMaximum - xAxis.m_dMinimum;
                // The sweep gap is a percentage of the axis span. With minimum 0, maximum 10 and a
                // 10% gap, gap = 1.
                var gap = xAxis.m_dSweepingGapPercents * locRange / 100;
                int page = 1;
                // Continuing that example, a scroll position of 9.5 is past 10 - 1, so page
                // becomes 2 and the page-1 ranges are tested too. At 8 only page 0 is checked.
                if (xAxis.m_dScrollPos > xAxis.m_dMaximum - gap)
                    page = 2;
                for (int i = 0; i < xAxis.m_drawingSettings.ListVisibleRangePage0.Count; i++)
                {
                    var range = xAxis.m_drawingSettings.ListVisibleRangePage0[i];
                    if (annotation.IsInsideGraph(0, page, range))
                        return true;
                }
                // The 1 < page condition means the second page's ranges are scanned only in the
                // two-page case.
                for (int i = 0; 1 < page && i < xAxis.m_drawingSettings.ListVisibleRangePage1.Count; i++)
                {
                    var range = xAxis.m_drawingSettings.ListVisibleRangePage1[i];
                    if (annotation.IsInsideGraph(1, page, range))
                        return true;
                }
            }
            else
            {
                if (annotation.IsInsideGraph(-1, -1, null))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the point list for a data cursor's vertical line on a Y axis at pixel column x.
        /// The first two points span the axis segment from top to bottom, followed by a short
        /// horizontal pair for each major tick and, when minor ticks are shown, for each minor
        /// tick. It also outputs the segment top and height, plus a per-point color array for
        /// custom ticks or a single color otherwise.
        /// </summary>
        ElvaRo.RenderingDefinitions.PointFloat[] GetCursorDrawDataLinesPoints(MarkerSymbolData symbolData, ElvaRo.WPF.BindableCharting.Axes.AxisY axisY, int x, out float fTopY, out float fSegmentHeight, out int[] aColor)
        {
            axisY.GetGraphSegmentTopAndHeight(out fTopY, out fSegmentHeight);
            int iColorData = symbolData.m_color1.ToArgb();
            aColor = null;
            double[] dMajorValues = null;
            bool[] abLabelsToBeDrawn = null; double[] adLabelValues = null; int[] aiColors = null;
            double dTickUnit = 0.0;
                
            bool bHaveMinor;
            ElvaRo.RenderingDefinitions.PointFloat[] pts;
            int j;
            // Custom ticks supply their own values and per-tick colors; otherwise major values
            // come from the automatic label and grid calculation, whose format outputs are
            // discarded here.
            if (axisY.m_bCustomTicksEnabled)
                dMajorValues = axisY.CalculateTickMajor(ref abLabelsToBeDrawn, ref adLabelValues, ref aiColors, false, true, ref dTickUnit);
            else
            {
                string strFormat = "";
                string strFormatComment = "";
                string iUnderScript = "";
                dMajorValues = axisY.CalculateLabelTextFormatAndMajorGridValues(fSegmentHeight,
                    ref strFormat, ref strFormatComment, ref iUnderScript, m_measureString);
            }

            // Minor ticks are used only when the minor grid or minor tick style is visible, custom
            // ticks are off and minor tick points exist.
            bHaveMinor = ((axisY.m_minorGrid != null && axisY.m_minorGrid.m_bVisible) ||
                (axisY.m_minorTickStyle != null && axisY.m_minorTickStyle.m_bVisible)) && !axisY.m_bCustomTicksEnabled && axisY.m_aMinorTickPoints != null;

            pts = null;

            bool bTopAndBottomTickAdded = false;
            j = 0;
            if (dMajorValues != null && dMajorValues.Length > 0)
            {
                // Size = 2 points per major tick + 2 for the vertical line + the minor tick
                // points. For example, 5 major values and 10 minor points give 22 points.
                pts = new ElvaRo.RenderingDefinitions.PointFloat[dMajorValues.Length * 2 + 2 + (axisY.m_aMinorTickPoints != null? axisY.m_aMinorTickPoints.Length : 0)];
                // Half the major tick length sets the tick width on each side of x. A length of 7
                // gives 3; a length of 0 or 1 would give 0 and is raised to 1, so ticks stay
                // visible.
                int iMajorTickSmallHalf = axisY.m_majorTickStyle.m_iLineLength / 2;
                if (iMajorTickSmallHalf < 1) iMajorTickSmallHalf = 1;

                if (axisY.m_bCustomTicksEnabled)
                {
                    // With custom ticks the color array matches the point array one to one;
                    // otherwise one shared color is returned.
                    aColor = new int[pts.Length];
                }
                else
                {
                    aColor = new int[1] { iColorData };
                }

                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = fTopY;
                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = (float)(fTopY + fSegmentHeight);
                bTopAndBottomTickAdded = true;
                for (int i = 0; i < dMajorValues.Length; i++)
                {
                    pts[j].X = (float)x - iMajorTickSmallHalf;
                    // Tick Y positions are rounded to whole pixels so the horizontal tick lines
                    // land on pixel rows.
                    pts[j].Y = MathRoutines.RoundToInt(axisY.ValueToCoord(dMajorValues[i], fTopY, fSegmentHeight));
                    j++;
                    pts[j].X = x + iMajorTickSmallHalf;
                    pts[j].Y = pts[j-1].Y;
                    j++;
                    if (axisY.m_bCustomTicksEnabled)
                    {
                        // Per-tick colors are copied only when the custom color array holds
                        // exactly two entries per major value; otherwise those slots stay 0.
                        if (aiColors != null && dMajorValues.Length * 2 == aiColors.Length)
                        {
                            aColor[2 + i*2] = aiColors[i*2];
                            aColor[2 + i*2+1] = aiColors[i*2+1];
                        }
                    }

                }
            }
            else
            {
                // Without major values only the vertical line and any minor tick points need
                // space.
                pts = new ElvaRo.RenderingDefinitions.PointFloat[2  + (axisY.m_aMinorTickPoints != null ? axisY.m_aMinorTickPoints.Length : 0)];
                if (axisY.m_bCustomTicksEnabled)
                {
                    aColor = new int[pts.Length];
                }
                else
                {
                    aColor = new int[1] { iColorData };
                }
            }
                
            if (bHaveMinor)
            {
                // When there were no major values, the vertical line has not been added yet, so it
                // is placed first here to keep it at indexes 0 and 1.
                if (!bTopAndBottomTickAdded)
                {
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[j] = iColorData;
                    pts[j].X = x;
                    pts[j++].Y = fTopY;
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[j] = iColorData;
                    pts[j].X = x;
                    pts[j++].Y = (float)(fTopY + fSegmentHeight);
                    bTopAndBottomTickAdded = true;
                }
                // Minor ticks use the minor tick style's length, centred on x; the points' own Y
                // values are kept and their X values replaced.
                int iMinLeft = x - axisY.m_minorTickStyle.m_iLineLength/2;
                int iMinRight = x + axisY.m_minorTickStyle.m_iLineLength/2;
                for (int i = 0; i < axisY.m_aMinorTickPoints.Length / 2; i++)
                {
                    pts[j].X = iMinLeft;
                    pts[j].Y = axisY.m_aMinorTickPoints[i*2].Y;
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[2 + j] = iColorData;
                    j++;
                    pts[j].X = iMinRight;
                    pts[j].Y = axisY.m_aMinorTickPoints[i*2+1].Y;
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[2 + j] = iColorData;
                    j++;
                }
            }

            // Ensures the vertical line exists even when there are neither major nor minor ticks.
            if (!bTopAndBottomTickAdded)
            {
                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = fTopY;
                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = (float)(fTopY + fSegmentHeight);
                bTopAndBottomTickAdded = true;
            }

            return pts;
        }

        /// <summary>
        /// Gives the per-series X-axis drawing inputs for one sweep page. Logarithmic axes have
        /// their limits clamped, and the X factor comes from page 0 or page 1 settings. When the
        /// axis has an active range, the edges and width are taken from that range's draw
        /// rectangle.
        /// </summary>
        internal static void GetSeriesXAxisProperties(
            ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY ls,
            double xAxisMin, double xAxisMax,
            int sweepPageIndex,
            ref int iGraphWidth, ref float fLeftEdge, ref float fRightEdge,
            out ElvaRo.WPF.BindableCharting.Axes.AxisX axisX,
            ref double dLogMin, ref double dLogMax, out double dXFactor)
        {
            axisX = ls.m_axisX;
            if (axisX.m_scaleType == ScaleType.Logarithmic)
            {
                dLogMin = axisX.LogClamp(xAxisMin);
                dLogMax = axisX.LogClamp(xAxisMax);
            }

            AxisPageSettings ps;
            // Any nonzero page index selects the second page's settings.
            if (sweepPageIndex == 0)
                ps = axisX.m_drawingSettings.PageSettings0;
            else
                ps = axisX.m_drawingSettings.PageSettings1;
            if (axisX.m_activeAxisRange != null)
            {
                // The right edge keeps the caller's value when it is already inside the draw
                // rectangle; otherwise it becomes the rectangle's right side + 0.5. Both edges are
                // then truncated. With caller edge 800 and rectangle left 50.9, right 600.2, the
                // edges become 50 and 600, and the width becomes 550.
                fLeftEdge = (int)axisX.m_activeAxisRange.DrawRectangle.Left;
                fRightEdge = (int)((fRightEdge < axisX.m_activeAxisRange.DrawRectangle.Right) ?
                    fRightEdge : axisX.m_activeAxisRange.DrawRectangle.Right + 0.5f);
                iGraphWidth = (int)(fRightEdge - fLeftEdge);
            }

            dXFactor = ps.XFactor;
        }
#region **** The Internal Data Needed By ViewXY and Other Views ****

        internal float GraphWidth
        {
            get
            {
                // Client width minus the left and right margins: 800 - 60 - 20 gives 720.
                return m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
            }
        }
        internal float GraphHeight
        {
            get
            {
                // Client height minus the top and bottom margins, the same way as GraphWidth.
                return m_iClientSizeH - m_iMarginTop - m_iMarginBottom;
            }
        }
        #region **** This is the only DataCursor render ****
        /// <summary>
        /// Prepares and renders one data cursor at the reference location. For the XY view it first
        /// raises the stored maximum axis label height and width to the latest values. This update
        /// runs before the visibility check, so it happens even when no cursor is drawn.
        /// </summary>
        void RenderDataCursor(ElvaRo.WPF.BindableCharting.DataCursor.DataCursor cursor,  ElvaRo.RenderingDefinitions.PointFloat refLocation, bool isViewXY = false)
        {
            if (isViewXY)
            {
                if (m_viewXY.m_iLastXAxisLabelHeightMax < m_viewXY.m_iLastXAxisLabelHeight)
                    m_viewXY.m_iLastXAxisLabelHeightMax = m_viewXY.m_iLastXAxisLabelHeight;
                if (m_viewXY.m_iLastYAxisLabelWidthMax < m_viewXY.m_iLastYAxisLabelWidth)
                    m_viewXY.m_iLastYAxisLabelWidthMax = m_viewXY.m_iLastYAxisLabelWidth;
            }
            
            if (cursor == null || !cursor.IsVisible())
                return;
            // A cursor without an owner is adopted by this chart, and its sub-nodes then get the
            // same owner before rendering data is computed.
            if (cursor.m_owner == null)
                cursor.m_owner = this;
            cursor.SetSubNodeOwners(cursor.m_owner);
            // Rendering data must be updated from the reference location before Render, which
            // draws from that data.
            cursor.UpdateRenderingData(m_rd, refLocation);
            cursor.Render(m_rd);
        }

        #endregion **** This is the only DataCursor render ****

        #endregion **** The Internal Data Needed By ViewXY and Other Views ****

        public Size GetLastOutputStreamSize()
        {
            // Reflects the last UpdateOutputStream call: 0 x 0 when nothing was written.
            return m_lastOutputStreamSize.ToPlatSize();
        }

        /// <summary>
        /// Get the PixelFormat of content CaptureToStream code would create.
        /// </summary>
        /// <returns></returns>
        public PixelFormat GetLastOutputStreamFormat()
        {
            return m_lastOutputStreamFormat;
        }

        /// <summary>
        /// Get the assembly version of LanneRen DLL.
        /// </summary>
        /// <param name="version">LanneRen version.</param>
        /// <param name="revision">LanneRen revision.</param>
        public void GetVersion(
			out string version, out string revision)
		{
			string name;
			// Only the version string is taken from the assembly lookup; the assembly name output
			// is not used.
			ChartTools.GetAssembly(this, out name, out version);
			revision = "";
		}

        #region **** Events ****
        public static event TotalChartCountChangedEventHandler TotalChartCountChanged;

        [Category("Chart")]
        [Description("Occurs right after the chart has been rendered.")]
        [field: NonSerialized]
        public event AfterRenderingEventHandler AfterRendering;

        [Category("Chart")]
        [Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
        [field: NonSerialized]
        public event BeforeRenderingEventHandler BeforeRendering;

        [Category("Chart")]
        [Description("Occurs when mouse released.")]
        [field: NonSerialized]
        public event System.Windows.Input.MouseButtonEventHandler MouseClick;

        [Category("Chart")]
        [Description("Occurs right after the chart has been captured.")]
        [field: NonSerialized]
        public event CaptureEventHandler Captured;
        #endregion **** Events ****


        /// <summary>
        /// Set a site-specific deployment key for the program. This method must be called before any charts are created.
        /// </summary>
        /// <param name="deploymentKey"></param>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // A null or empty key skips validation, so either one can be set directly to clear the
            // key; any other key must pass the deployability check or the call throws before
            // anything changes.
            if (deploymentKey != null && deploymentKey != "" &&
                !ElvaRo.Licensing.LicenseChecker.IsDeployable(deploymentKey)
                )
                throw new ArgumentException("Only valid deployment license keys are accepted.");
            // The lock serializes key updates; the counter only grows when the key actually
            // differs, while the changed flag is set on every call.
            lock (DeploymentKeyLock)
            {
                if (DeploymentKey != deploymentKey)
                    Interlocked.Increment(ref m_iSetDeploymentKeyCount);
                DeploymentKey = deploymentKey;
                HasDeploymentKeyChanged = true;
            }
        }

        internal static bool IsDeploymentKeyChanged()
        {
            // True once any call has set a key different from the one held at the time, even if it
            // was later set back.
            return m_iSetDeploymentKeyCount > 0;
        }

        internal int GetLicenseStatus()
        {
            // Without a license object, the status is reported as 0.
            if (m_license == null)
                return 0;
            return m_license.Status;
        }

        internal string GetLicenceNagTexts()
        {
            // Concatenates the label texts of whichever notice objects exist, in a fixed order and
            // with no separator; the result is empty when none exist.
            return ""
                +(_evaluationNag != null ? _evaluationNag._label.m_strText.ToString() : "")
                +(_academicNag != null ? _academicNag._label.m_strText.ToString() : "")
                +(_subscriptionExpiredNag != null ? _subscriptionExpiredNag._label.m_strText.ToString() : "")
                +(_licensingNag != null ? _licensingNag._label.m_strText.ToString() : "")
                +(_trialTimeAllmostOverNag != null ? _trialTimeAllmostOverNag._label.m_strText.ToString() : "");
        }

        internal Color AddAlpha(Color color, int Alpha)
        {
            // Replaces only the alpha channel. Alpha is cast to byte, not clamped, so it should be
            // 0 to 255.
            return Color.FromArgb((byte)Alpha, color.R, color.G, color.B);
        }

        internal ElvaRo.RenderingDefinitions.ColorRD AddAlphaRD(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
        {
                return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha, color.R, color.G, color.B);
        }

        internal static ElvaRo.RenderingDefinitions.ColorRD AddAlphaAndInvertRD(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
        {
            // Inverts each color channel as 255 minus the value: red 40 becomes 215. The alpha is
            // replaced, not inverted.
            return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha,
                 (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
        }

        public static Color Invert(Color color)
        {
            // Like AddAlphaAndInvertRD, but keeps the original alpha.
            return Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
        }
        internal static Color ColorRGBA(byte R, byte G, byte B, double A = 1.0)
        {
            // Alpha is a fraction from 0 to 1 and is truncated when scaled: 0.5 gives 127.
            return Color.FromArgb((byte)(A * 255), R, G, B);
        }


        /// <summary>
        /// Gives each series a hue stepped by SliceHueStep from the master hue, then blends it
        /// toward the master color through CalcGradient with the fixed argument 30.
        /// </summary>
        internal Color[] SeriesColors(ThemeBasics TB, int count, ElvaRo.RenderingDefinitions.ColorRD masterColor)
        {
            Color[] c = new Color[count];

            for (int i = 0; i < count; i++)
            {
                c[i] = ChartTools.CalcGradient(
                    ChartTools.ColorHSVA(
                    TB.MasterHueDeg + TB.SliceHueStep * i, TB.ColorSaturation, TB.ColorStrength, 1.0), (Color)masterColor, 30);
            }
            return c;
        }

        internal Color[] seriesColorsCustom(ThemeBasics TB, int count)
        {
            var c = new Color[count];
            for (int i = 0; i < count; i++)
            {
              // Each series uses its own index around the custom palette with no extra angle
              // offset.
              c[i] = getCustomPaletteColor(i, 0.0, TB);
            }
            return c;
        }

        /// <summary>
        /// Maps series index i to a position on a 360-degree circle, picks the two neighbouring
        /// custom palette steps and blends between them. The result is then mixed 60% toward a base
        /// color that is the master color moved 20% toward the dark/light blend color.
        /// </summary>
        internal Color getCustomPaletteColor(int i, double offsetAngle, ThemeBasics theme)
        {
            var seriesColorPosition = i * theme.SliceHueStep + offsetAngle;
            var overFlow = 0.0;
            // Negative positions are shifted up by whole turns. For -30, overFlow = 1 +
            // |floor(-30/360)| = 2, giving 690, which the modulo below turns into 330.
            if (seriesColorPosition < 0)
            {
                overFlow = 1 + Math.Abs(Math.Floor(seriesColorPosition / 360) );
                seriesColorPosition = seriesColorPosition + overFlow * 360;
            }
            seriesColorPosition = seriesColorPosition % 360;
            var steps = theme.customPaletteSteps.Count;
            // Each palette step covers an equal slice of the circle, 360.0 / steps wide. With 4
            // steps each slice is 90, so a position of 135 falls in slice index 1.
            var index = (int)Math.Floor((seriesColorPosition % 360) / (360.0 / steps));
            var index2 = index + 1;
            // The last slice wraps around to blend with the first step, so the palette is
            // continuous around the circle.
            if (index2 >= steps)
            {
                index2 = 0;
            }
            // Blend is the fraction of the way through the current slice. With 4 steps and
            // position 120, the position falls in slice 1 and blend = 30 / 90 ≈ 0.33.
            var blend = ((seriesColorPosition % (360.0 / steps)) / (360.0 / steps));

            var stepColor = interpolateColor(theme.customPaletteSteps[index], theme.customPaletteSteps[index2], blend);

            return interpolateColor(interpolateColor(theme.masterColor, theme.darkLightBlendColor, 0.2), stepColor, 0.6);
        }

        /// <summary>
        /// Cursor colors use the same hue stepping as the series colors, shifted 20 degrees
        /// further, with no gradient toward the master color.
        /// </summary>
        internal Color[] CursorColors(ThemeBasics TB, int count)
        {
            Color[] c = new Color[count];

            for (int i = 0; i < count; i++)
            {
                c[i] = ChartTools.ColorHSVA(
                    TB.MasterHueDeg + TB.SliceHueStep * i + 20, TB.ColorSaturation, TB.ColorStrength, 1.0);
            }
            return c;
        }

        internal static Color interpolateColor(Color color1, Color color2, double position)
        {
            // The position is clamped to the end colors; inside 0 to 1 each channel is
            // interpolated linearly and truncated. For red 0 to 200 at 0.5, the result is 100.
            if (position < 0) return color1;
            if (position > 1) return color2;
            return Color.FromArgb((byte)(color1.A + position * (color2.A - color1.A)), (byte)(color1.R + position * (color2.R - color1.R)), (byte)(color1.G + position * (color2.G - color1.G)), (byte)(color1.B + position * (color2.B - color1.B)));
        }

        #region **** ColorThemeChanged Event ****

        public event EventHandler<ColorThemeChangedEvent> ThemeColorChanged;

        internal ColorTheme ThemeChanged
        {
            get
            {
                return _ThemeChanged;
            }

            // Every assignment raises the event, even when the new theme equals the current one.
            set
            {
                _ThemeChanged = value;
                OnRaiseThemeChangedEvent(new ColorThemeChangedEvent(_ThemeChanged));
            }
        }

        protected void OnRaiseThemeChangedEvent(ColorThemeChangedEvent e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ColorThemeChangedEvent> temporaryThemeEvent = ThemeColorChanged;

            // Handlers receive a null sender; the new theme is carried only in the event
            // arguments.
            if (temporaryThemeEvent != null)
                temporaryThemeEvent(null, e);
        }

        #endregion **** ColorThemeChanged Event **** 

        void InitializeComponent()
        {

        }

        /// <summary>
        /// Finishes a 3D frame after the series are drawn. It draws the margin edge, draws series
        /// titles and axis labels clipped to the margin rectangle, then clears the clip for
        /// annotations and the legend. When the pointer is over the chart, it renders the 3D data
        /// cursor at the last pointer position.
        /// </summary>
        void RenderFinalObjectsForView3D()
        {
            // Redraw marginal edge to ensure the (unexplainable) fact that series points sometimes slightly
            // (less than 1-2 pixels) out of bounds dont overlap the margin edge.
            m_view3D.DrawMarginEdge();

            // make sure axis labels and SeriesTiltles are clipped at marging edge
            m_view3D.UpdateAspectRatio();
            // The clip rectangle is set only after UpdateAspectRatio, so the clip applies to the
            // updated view settings.
            m_rd.SetClipRect(m_rectClipWithMarginsForView3D);

            // draw series titles
            if (m_listSeriesTitlesForView3D != null) m_rd.DrawRotatedStringBatch(m_listSeriesTitlesForView3D, false);

            // draw axis labels & titles
            m_rd.DrawRotatedStringBatch(m_listAxisBtdisForView3D, false);
            // Dispose descriptors so that no font-descriptors are leaving if checking with SGM reference check functionality.
            m_listSeriesTitlesForView3D.DisposeAllAndClear();
            
            // reset: separate ranges may use different clip-rect and the region outside margin edge is inside the ranges
            m_view3D.UpdateAspectRatio();
            // The clip is cleared before annotations because they may lie outside the margin
            // rectangle.
            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

            DrawAnnotations3D(m_rectOrigViewPortForView3D);
            
            m_view3D.UpdateAspectRatio();
            // The legend box is drawn only when this feature counter is positive.
            if (_featureNumbers[10] > 0)
                DrawLegendBox3D(m_legendBoxRenderingSpecsForView3D);

            if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null)
            {
                if (m_bMouseIsOver)
                {
                    // The last recorded device-space pointer position becomes the cursor's
                    // reference location.
                    var refPoint = new ElvaRo.RenderingDefinitions.PointFloat(
                        (float)m_d2UserInteractiveDeviceEventCoord.X ,
                        (float)m_d2UserInteractiveDeviceEventCoord.Y);
                    RenderDataCursor(m_view3D.m_dataCursor, refPoint, true);
                }
            }
        }
    }
}
