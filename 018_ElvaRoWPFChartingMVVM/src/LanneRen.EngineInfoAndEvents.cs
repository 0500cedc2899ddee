/*
 * Part of the chart control that checks whether hardware rendering is possible, builds per-frame
 * engine settings, and prepares XY annotations and data-cursor geometry for drawing.
 * UpdateAnnotations sorts the XY view's annotations into behind and ahead groups, then keeps only
 * those that IsAnnotationInRange accepts for the X axis's visible (and, when sweeping, wrapped)
 * intervals. GetCursorDrawDataLinesPoints turns a Y axis's major and minor ticks into point pairs
 * plus colours for a cursor line, and UpdateDataCursor lets the active cursor track and draw
 * itself on the shared rendering device m_rd. Four public events use lock-free add/remove
 * accessors over private delegate fields. SetDeploymentKey guards a process-wide key with a lock
 * and counts real changes, and RenderContent runs the 3D view's overlay pass in a fixed order,
 * ending with the data cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using ElvaRo.Licensing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using PointD = ElvaRo.RenderingDefinitions.PointFloat;
using Point3D = ElvaRo.RenderingDefinitions.PointFloat3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Xml.Serialization;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using System.Windows.Media.TextFormatting;

namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Checks if system supports hardware accelerated (D3D) rendering.
        /// 
        /// The function examines,
        /// 1) if hardware rendering has been disabled by a known registry flag (the function returns false if the registry flag is defined)
        /// 2) graphic adapter tier level (XP, Vista & Windows7 GPUs supports this "tier 2: huge textures" minimum requirement)
        /// 3) adapter info (DX9 vs DX11)
        /// </summary>
        public static bool IsHardwareRenderingSupported(out bool isHardwareEnabledByRegistryFlag, out bool isSufficientLevelHardwareAvailableByTierTest, out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
        {
            // The three checks are computed separately so callers can see which one failed. The
            // overall result is true only when all three pass.
            isHardwareEnabledByRegistryFlag = !SoftwareRenderingOnlyRegistryOptionEnabled();
            // The WPF rendering tier is kept in the high word of RenderCapability.Tier, so
            // shifting by 16 gives the tier level; 2 or more passes.
            isSufficientLevelHardwareAvailableByTierTest = (RenderCapability.Tier >> 16) >= 2;
            isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;
            // Both engines are probed independently, so the flags can end up as None, DX11, DX9 or
            // both. For example, a DX9-only adapter with tier 2 and no registry flag yields DX9
            // and a true result.
            if (ElvaRo.RenderingEngine11.RenderingEngine11.IsHardwareRenderingSupported(true))
            {
                isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX11;
            }
            if (ElvaRo.RenderingEngine9.RenderingEngine9.IsHardwareRenderingSupported(true))
            {
                isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX9;
            }
            return (isHardwareAvailableByAdapterInfo != DeviceTypeFlags.None && isSufficientLevelHardwareAvailableByTierTest && isHardwareEnabledByRegistryFlag);
        }
        /// <summary>
        /// Check whether the Avalon.Graphics HardwareDisableartion flag is there. It is used by WPF to disable hardware rendering.
        /// </summary>
        /// <returns></returns>
        internal static bool SoftwareRenderingOnlyRegistryOptionEnabled()
        {
            // The default is false, so a missing key, a missing value, or any exception while
            // reading it all count as hardware rendering allowed.
            bool result = false;
            Microsoft.Win32.RegistryKey regRoot = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey regKey = null;
            try
            {
                if (regRoot != null)
                {
                    regKey = regRoot.OpenSubKey(@"Software\Microsoft\Avalon.Graphics", false);
                    if (regKey != null)
                    {
                        // A missing value reads as 0. A value of a non-integer type makes the cast
                        // throw, and the empty catch then leaves the result false.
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
        /// Convenience overload that discards the three diagnostic outputs and returns only the
        /// combined verdict.
        /// </summary>
        public static bool IsHardwareRenderingSupported()
        {
            bool r1;
            bool r2;
            DeviceTypeFlags r3;
            return IsHardwareRenderingSupported(out r1, out r2, out r3);
        }

        private void SetStreamOutput(System.IO.Stream streamOutput)
        {
            // Compared by reference, so assigning the same stream again does not trigger another
            // write.
            if (m_streamOutput != streamOutput)
            {
                m_streamOutput = streamOutput;
                writeStreamOutput();
            }
        }

        internal static void Test1(int width = 1, bool bl = true) { }

        /// <summary>
        /// Gets the list of all attempts for this process to initialize rendering engine.
        /// </summary>
        public List<EngineInitResult> GetLastEngineInitResults()
        {
            // Returns a new list copied from the internal one, so callers can change it without
            // affecting the recorded attempts.
            return new List<EngineInitResult>(m_listEngineInitResults);
        }

        /// <summary>
        /// Debug tool. Creates a string presentation of a list of EngineInitResults.
        /// </summary>
        public static string EngineInitResultsToString(List<EngineInitResult> results)
        {
            // Item texts are appended with no separator. An empty list gives an empty string, and
            // a null list makes the foreach throw.
            StringBuilder helper = new StringBuilder();
            foreach (EngineInitResult item in results)
            {
                helper.Append(item.ToString());
            }
            return helper.ToString();
        }

        private ElvaRo.RenderingDefinitions.EngineInitSettings UpdateRenderParametersForThisFrame()
        {
            // Settings are rebuilt from m_renderOptions on every call, so it must be set before
            // any frame is prepared.
            if (m_renderOptions == null)
            {
                throw new ArgumentException("Internal Error: This cannot be null. LightningChart.m_renderOption not initialized(?)");
            }

            ElvaRo.RenderingDefinitions.EngineInitSettings retVal = ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineInitSettings(m_renderOptions);
            // After conversion, the fields that depend on the control's current state (DPI
            // awareness, DPI scale factors and design mode) are overwritten so each frame sees
            // current values.
            retVal.DpiAware = m_bIsDPIAware;
            retVal.wpfControl = true; // amxcj: always true
            retVal.sizeDPIFactor = new ElvaRo.RenderingDefinitions.SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
            retVal.designMode = DesignMode();
            return retVal;
        }

        /// <summary>
        /// Used internally. Updates internal state of annotations.
        /// </summary>
        private void UpdateAnnotations()
        {
            // All three lists are rebuilt from scratch on every call, so nothing from an earlier
            // frame remains.
            m_listDrawedAnnotations.Clear();
            amxfz.Clear();
            amxgb.Clear();
            if (m_viewXY.m_listAnnotations != null)
            {
                IList<AnnotationXY> annotations = m_viewXY.m_listAnnotations;
                foreach (AnnotationXY ann in annotations ?? Enumerable.Empty<AnnotationXY>())
                {
                    // An annotation without a resolved axis is bound using its stored axis index.
                    // This happens even for hidden annotations, before the visibility check.
                    if (ann.m_axisX == null)
                    {
                        ann.ancwu(ann.m_iAssignXAxisIndex);
                    }
                    if (ann.m_axisY == null)
                    {
                        ann.ancwt(ann.m_iAssignYAxisIndex);
                    }
                    if (ann.Visible)
                    {
                        // An annotation goes into the behind group only when both flags are set.
                        // Every other visible annotation goes into the ahead group, and invisible
                        // ones go into neither.
                        if (ann.m_bBehind && ann.m_bRenderBehindAxes)
                        {
                            amxfz.Add(ann);
                        }
                        else
                        {
                            amxgb.Add(ann);
                        }
                    }
                }
            }

            // Move annotations in range to a new list that is going to be handled and rendered later
            IList<AnnotationXY> listAnnsBehind = amxfz;
            // The behind group is filtered first, so in m_listDrawedAnnotations every behind
            // annotation comes before any ahead annotation.
            foreach (AnnotationXY ann in listAnnsBehind ?? Enumerable.Empty<AnnotationXY>())
            {
                if (IsAnnotationInRange(ann))
                {
                    m_listDrawedAnnotations.Add(ann);
                }
            }
            IList<AnnotationXY> listAhead = amxgb;
            foreach (AnnotationXY ann in listAhead ?? Enumerable.Empty<AnnotationXY>())
            {
                if (IsAnnotationInRange(ann))
                {
                    m_listDrawedAnnotations.Add(ann);
                }
            }
        }
        /// <summary>
        /// Used internally. Determines if a specific annotation has to be rendered at all.
        /// </summary>
        private bool IsAnnotationInRange(AnnotationXY ann)
        {
            // Only a sweeping X axis needs the interval checks. Any other axis, or an annotation
            // with no X axis, takes the single unrestricted check below.
            if (ann.m_axisX != null && ann.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                AxisX xAxis = ann.m_axisX;
                double viewRange = xAxis.m_dMaximum - xAxis.m_dMinimum;
                // The gap is a percentage of the visible span. For example, with minimum 0,
                // maximum 10 and 20 percent, the gap is 2, so a scroll position above 8 sets
                // runFlag to 2.
                double sweepingGap = xAxis.m_dSweepingGapPercents * viewRange / 100.0;
                int runFlag = 1;
                if (xAxis.m_dScrollPos > xAxis.m_dMaximum - sweepingGap)
                {
                    runFlag = 2;
                }
                // Iterate through all feasible intervals

                for (int i = 0; i < xAxis.m_drawingSettings.ListVisibleRangePage0.Count; i++)
                {
                    global::tasqq interval = xAxis.m_drawingSettings.ListVisibleRangePage0[i];
                    if (ann.anfxm(0, runFlag, interval))
                    {
                        return true;
                    }
                }
                // Page 1 intervals are searched only when runFlag is 2, that is, when the scroll
                // position has entered the sweeping gap.
                for (int i = 0; runFlag > 1 && i < xAxis.m_drawingSettings.ListVisibleRangePage1.Count; i++)
                {
                    global::tasqq interval = xAxis.m_drawingSettings.ListVisibleRangePage1[i];
                    if (ann.anfxm(1, runFlag, interval))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Simple X-axis, no skipped sweeping segments to worry about
                if (ann.anfxm(-1, -1, null))
                {
                    return true;
                }
            }
            return false;
        }

        private ElvaRo.RenderingDefinitions.PointFloat[] GetCursorDrawDataLinesPoints(MarkerSymbolData renderingContext, AxisY ay, int iX, out float top, out float height, out int[] tickCategories2)
        {
            // top and height come from the axis's graph segment and are returned to the caller
            // along with the points.
            ay.GetGraphSegmentTopAndHeight(out top, out height);
            // The cursor colour is used for the vertical line, and for all ticks when custom ticks
            // are off.
            int iColorData = renderingContext.m_color1.ToArgb();
            tickCategories2 = null;
            double[] dMajorValues = null;
            bool[] abLabelsToBeDrawn = null; double[] adLabelValues = null; int[] aiColors = null;
            double dTickUnit = 0.0;
                
            bool bHaveMinor;
            ElvaRo.RenderingDefinitions.PointFloat[] pts;
            int j;
            // With custom ticks, the axis supplies the values and per-tick colours. Otherwise,
            // values are computed from the segment height, and the format strings filled by
            // reference are not used here.
            if (ay.m_bCustomTicksEnabled)
                dMajorValues = ay.GetCustomTickValues(ref abLabelsToBeDrawn, ref adLabelValues, ref aiColors, false, true, ref dTickUnit);
            else
            {
                string strFormat = "";
                string strFormatComment = "";
                string iUnderScript = "";
                dMajorValues = ay.GetTickValues(height,
                    ref strFormat, ref strFormatComment, ref iUnderScript, amxcp);
            }

            // Minor ticks are drawn only when the minor grid or minor tick style is visible,
            // custom ticks are off, and the axis has tick points.
            bHaveMinor = ((ay.m_minorGrid != null && ay.m_minorGrid.m_bVisible) ||
                (ay.m_minorTickStyle != null && ay.m_minorTickStyle.m_bVisible)) && !ay.m_bCustomTicksEnabled && ay.m_tickPoints != null;

            pts = null;

            bool bTopAndBottomTickAdded = false;
            j = 0;
            if (dMajorValues != null && dMajorValues.Length > 0)
            {
                // Room for two points per major tick, two for the vertical line, and one per minor
                // tick point. For example, 3 major values and no tick points give 8 points.
                pts = new ElvaRo.RenderingDefinitions.PointFloat[dMajorValues.Length * 2 + 2 + (ay.m_tickPoints != null? ay.m_tickPoints.Length : 0)];
                int iMajorTickSmallHalf = ay.m_majorTickStyle.m_iLineLength / 2;
                // Every major tick extends at least one pixel to each side of iX, even when the
                // tick length is 0 or 1.
                if (iMajorTickSmallHalf < 1) iMajorTickSmallHalf = 1;

                // With custom ticks, every point gets its own colour entry. Otherwise, one shared
                // colour is stored in a single-element array.
                if (ay.m_bCustomTicksEnabled)
                {
                    tickCategories2 = new int[pts.Length];
                }
                else
                {
                    tickCategories2 = new int[1] { iColorData };
                }

                if (ay.m_bCustomTicksEnabled)
                    tickCategories2[j] = iColorData;
                // The first two points are always the vertical line at iX from top to top +
                // height.
                pts[j].X = iX;
                pts[j++].Y = top;
                if (ay.m_bCustomTicksEnabled)
                    tickCategories2[j] = iColorData;
                pts[j].X = iX;
                pts[j++].Y = (float)(top + height);
                bTopAndBottomTickAdded = true;
                for (int i = 0; i < dMajorValues.Length; i++)
                {
                    // Each major tick is a horizontal pair centred on iX at the rounded pixel Y of
                    // its value. For example, a line length of 7 gives a half of 3, so with iX =
                    // 100 the tick runs from 97 to 103.
                    pts[j].X = (float)iX - iMajorTickSmallHalf;
                    pts[j].Y = MathRoutines.RoundToInt(ay.ValueToCoordInternal(dMajorValues[i], top, height));
                    j++;
                    pts[j].X = iX + iMajorTickSmallHalf;
                    pts[j].Y = pts[j-1].Y;
                    j++;
                    if (ay.m_bCustomTicksEnabled)
                    {
                        // Custom colours are copied only when there are exactly two per major
                        // value. Otherwise, those entries keep their default of 0.
                        if (aiColors != null && dMajorValues.Length * 2 == aiColors.Length)
                        {
                            tickCategories2[2 + i*2] = aiColors[i*2];
                            tickCategories2[2 + i*2+1] = aiColors[i*2+1];
                        }
                    }

                }
            }
            else
            {
                // With no major values, the array only has room for the vertical line and any
                // minor tick points.
                pts = new ElvaRo.RenderingDefinitions.PointFloat[2  + (ay.m_tickPoints != null ? ay.m_tickPoints.Length : 0)];
                if (ay.m_bCustomTicksEnabled)
                {
                    tickCategories2 = new int[pts.Length];
                }
                else
                {
                    tickCategories2 = new int[1] { iColorData };
                }
            }
                
            if (bHaveMinor)
            {
                // The vertical line has not been written yet when there were no major values, so
                // it is added here before the minor ticks.
                if (!bTopAndBottomTickAdded)
                {
                    if (ay.m_bCustomTicksEnabled)
                        tickCategories2[j] = iColorData;
                    pts[j].X = iX;
                    pts[j++].Y = top;
                    if (ay.m_bCustomTicksEnabled)
                        tickCategories2[j] = iColorData;
                    pts[j].X = iX;
                    pts[j++].Y = (float)(top + height);
                    bTopAndBottomTickAdded = true;
                }
                // Minor ticks use half the minor line length on each side of iX, with no one-pixel
                // minimum unlike major ticks.
                int iMinLeft = iX - ay.m_minorTickStyle.m_iLineLength/2;
                int iMinRight = iX + ay.m_minorTickStyle.m_iLineLength/2;
                for (int i = 0; i < ay.m_tickPoints.Length / 2; i++)
                {
                    pts[j].X = iMinLeft;
                    // Y positions come from the axis's precomputed tick point pairs: the even
                    // entry for the left end and the odd entry for the right end.
                    pts[j].Y = ay.m_tickPoints[i*2].Y;
                    if (ay.m_bCustomTicksEnabled)
                        tickCategories2[2 + j] = iColorData;
                    j++;
                    pts[j].X = iMinRight;
                    pts[j].Y = ay.m_tickPoints[i*2+1].Y;
                    if (ay.m_bCustomTicksEnabled)
                        tickCategories2[2 + j] = iColorData;
                    j++;
                }
            }

            // Ensures the vertical line is present even when there are neither major values nor
            // minor ticks.
            if (!bTopAndBottomTickAdded)
            {
                if (ay.m_bCustomTicksEnabled)
                    tickCategories2[j] = iColorData;
                pts[j].X = iX;
                pts[j++].Y = top;
                if (ay.m_bCustomTicksEnabled)
                    tickCategories2[j] = iColorData;
                pts[j].X = iX;
                pts[j++].Y = (float)(top + height);
                bTopAndBottomTickAdded = true;
            }

            return pts;
        }

        /// <summary>
        /// Should be used internally only. Fetches pixel location for an isolated X value, returns the x pixel location and the axis location that was used (along with appropriate sweeping interval index, if any).
        /// </summary>
        internal static void PrepareXAxisMeasurementParameters(SeriesBaseXY series, double xStart, double xEnd, int runFlag, ref int width, ref float left, ref float right, out AxisX xAxis, ref double log2start, ref double log2end, out double xAxisPosValue)
        {
            // Logarithmic bounds are computed only for a logarithmic axis. On a linear axis,
            // log2start and log2end keep the values the caller passed in.
            xAxis = series.m_axisX;
            if (xAxis.m_scaleType == ScaleType.Logarithmic)
            {
                log2start = xAxis.LogClamp(xStart);
                log2end = xAxis.LogClamp(xEnd);
            }

            AxisPageSettings measurements = null;
            // runFlag 0 selects page 0. Any other value, including -1, selects page 1.
            if (runFlag == 0)
            {
                measurements = xAxis.m_drawingSettings.PageSettings0;
            }
            else
            {
                measurements = xAxis.m_drawingSettings.PageSettings1;
            }
            // Without an active axis range, left, right and width stay as the caller passed them.
            if (xAxis.m_activeAxisRange != null)
            {
                left = (int)xAxis.m_activeAxisRange.DrawRectangle.Left;
                // right is capped at the active range's right edge plus 0.5 and then truncated.
                // For example, right 500 with an edge at 400 becomes 400, while right 300 stays
                // 300.
                right = (int)(right < xAxis.m_activeAxisRange.DrawRectangle.Right ? right : xAxis.m_activeAxisRange.DrawRectangle.Right + 0.5f);
                width = (int)(right - left);
            }
            // The selected page's XFactor is returned as the axis position value.
            xAxisPosValue = measurements.XFactor;
        }

        /// <summary>
        /// Used internally. Returns total height of the internal chart area, in pixels.
        /// </summary>
        internal float GetChartAreaHeight
        {
            get
            {
                // Computed as the client size W minus the left and right margins.
                return m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
            }
        }

        /// <summary>
        /// Used internally. Returns total width of the internal chart area, in pixels.
        /// </summary>
        internal float GetChartAreaWidth
        {
            get
            {
                // Computed as the client size H minus the top and bottom margins.
                return m_iClientSizeH - m_iMarginTop - m_iMarginBottom;
            }
        }

        private void UpdateDataCursor(DataCursor.DataCursor cursor, PointFloat offset, bool setLatestMouseMove = false)
        {
            // The running maxima of label height and width are updated before the active check, so
            // they grow even when no cursor is drawn.
            if (setLatestMouseMove)
            {
                if (m_viewXY.m_iLastXAxisLabelHeightMax < m_viewXY.m_iLastXAxisLabelHeight)
                {
                    m_viewXY.m_iLastXAxisLabelHeightMax = m_viewXY.m_iLastXAxisLabelHeight;
                }
                if (m_viewXY.m_iLastYAxisLabelWidthMax < m_viewXY.m_iLastYAxisLabelWidth)
                {
                    m_viewXY.m_iLastYAxisLabelWidthMax = m_viewXY.m_iLastYAxisLabelWidth;
                }
            }
            // A null or inactive cursor is neither tracked nor drawn.
            if (cursor == null || !cursor.IsActive())
            {
                return;
            }
            // The order matters: owners are set first (a cursor without an owner takes the chart),
            // then the tracked position is computed from the offset, then the cursor is drawn.
            cursor.SetSubNodeOwners(cursor.m_owner ?? this);
            cursor.TrackPosition(m_rd, offset.ToRenderingType());
            cursor.Render(m_rd);
        }

        /// <summary>
        /// Gets the size of the last output stream
        /// </summary>
        public System.Windows.Size GetLastOutputStreamSize()
        {
            // Converts the stored engine size to a WPF Size.
            return m_lastOutputStreamSize.ToPlatSize();
        }

        /// <summary>
        /// Gets the pixel format of the last output stream
        /// </summary>
        public System.Windows.Media.PixelFormat GetLastOutputStreamFormat()
        {
            // Converts the stored engine pixel format to a WPF PixelFormat.
            return m_lastOutputStreamFormat.ToMediaPixelFormat();
        }

        /// <summary>
        /// Gets the version of the assembly.
        /// </summary>
        /// <param name="version">Version of assembly.</param>
        /// <param name="revision">Revision of assembly.</param>
        public void GetVersion(out string version, out string revision)
        {
            string productTag;
            // Only the version text is returned. The product tag is discarded and the revision is
            // always empty.
            ChartTools.GetAssemblyInfo(this, out productTag, out version);
            revision = "";
        }

        public static event TotalChartCountChangedEventHandler TotalChartCountChanged;
        // Backing fields of the four events below.
        private AfterRenderingEventHandler amxev;
        private BeforeRenderingEventHandler amxew;
        private MouseButtonEventHandler amxex;
        private CaptureEventHandler amxey;
        // Raised when the engine setup changes the rendering device (LanneRen.ThemesAndPrinting; ViewRoundBase subscribes to it).
        public event RenderingEngineChangedHandler RenderingEngineChanged;
        // Annotations drawn behind / in front of the series, filled by UpdateAnnotations below.
        internal List<Annotations.AnnotationXY> amxfz = new List<Annotations.AnnotationXY>();
        internal List<Annotations.AnnotationXY> amxgb = new List<Annotations.AnnotationXY>();
        
        /// <summary>
        /// Occurs right after the chart has been rendered.
        /// </summary>
        [Description("Occurs right after the chart has been rendered.")]
        [Category("Chart")]
        public event AfterRenderingEventHandler AfterRendering
        {
            // Lock-free add: a combined delegate is built from a snapshot and stored only if the
            // field still holds that snapshot. If another thread changed the field in between, the
            // loop retries with the new value.
            add
            {
                AfterRenderingEventHandler handler = this.amxev;
                AfterRenderingEventHandler staff;
                do
                {
                    staff = handler;
                    AfterRenderingEventHandler value2 = (AfterRenderingEventHandler)Delegate.Combine(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<AfterRenderingEventHandler>(ref this.amxev, value2, staff);
                } while ((staff != handler));
            }
            // Same compare-and-swap loop using Delegate.Remove. Removing a handler that was never
            // added leaves the list unchanged.
            remove
            {
                AfterRenderingEventHandler handler = this.amxev;
                AfterRenderingEventHandler staff;
                do
                {
                    staff = handler;
                    AfterRenderingEventHandler value2 = (AfterRenderingEventHandler)Delegate.Remove(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<AfterRenderingEventHandler>(ref this.amxev, value2, staff);
                } while ((staff != handler));
            }
        }
        /// <summary>
        /// Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.
        /// </summary>
        [Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
        [Category("Chart")]
        public event BeforeRenderingEventHandler BeforeRendering
        {
            // Lock-free add with the same retry loop as AfterRendering, over the BeforeRendering
            // backing field.
            add
            {
                BeforeRenderingEventHandler handler = this.amxew;
                BeforeRenderingEventHandler staff;
                do
                {
                    staff = handler;
                    BeforeRenderingEventHandler value2 = (BeforeRenderingEventHandler)Delegate.Combine(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<BeforeRenderingEventHandler>(ref this.amxew, value2, staff);
                } while ((staff != handler));
            }
            // Lock-free remove. The loop repeats until no other thread has changed the field
            // between reading and swapping.
            remove
            {
                BeforeRenderingEventHandler handler = this.amxew;
                BeforeRenderingEventHandler staff;
                do
                {
                    staff = handler;
                    BeforeRenderingEventHandler value2 = (BeforeRenderingEventHandler)Delegate.Remove(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<BeforeRenderingEventHandler>(ref this.amxew, value2, staff);
                } while ((staff != handler));
            }
        }

        /// <summary>
        /// Occurs when mouse released.
        /// </summary>
        [Description("Occurs when mouse released.")]
        [Category("Chart")]
        public event MouseButtonEventHandler MouseClick
        {
            // Lock-free add for MouseClick handlers, using compare-and-swap on the backing
            // delegate field.
            add
            {
                MouseButtonEventHandler handler = this.amxex;
                MouseButtonEventHandler staff;
                do
                {
                    staff = handler;
                    MouseButtonEventHandler value2 = (MouseButtonEventHandler)Delegate.Combine(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<MouseButtonEventHandler>(ref this.amxex, value2, staff);
                } while ((staff != handler));
            }
            // Lock-free remove for MouseClick handlers, retried until the swap succeeds.
            remove
            {
                MouseButtonEventHandler handler = this.amxex;
                MouseButtonEventHandler staff;
                do
                {
                    staff = handler;
                    MouseButtonEventHandler value2 = (MouseButtonEventHandler)Delegate.Remove(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<MouseButtonEventHandler>(ref this.amxex, value2, staff);
                } while ((staff != handler));
            }
        }
        /// <summary>
        /// Occurs right after the chart has been captured.
        /// </summary>
        [Description("Occurs right after the chart has been captured.")]
        [Category("Chart")]
        public event CaptureEventHandler Captured
        {
            // Lock-free add for Captured handlers, using the same compare-and-swap pattern.
            add
            {
                CaptureEventHandler handler = this.amxey;
                CaptureEventHandler staff;
                do
                {
                    staff = handler;
                    CaptureEventHandler value2 = (CaptureEventHandler)Delegate.Combine(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<CaptureEventHandler>(ref this.amxey, value2, staff);
                } while ((staff != handler));
            }
            // Lock-free remove for Captured handlers, retried until the swap succeeds.
            remove
            {
                CaptureEventHandler handler = this.amxey;
                CaptureEventHandler staff;
                do
                {
                    staff = handler;
                    CaptureEventHandler value2 = (CaptureEventHandler)Delegate.Remove(staff, value);
                    handler = System.Threading.Interlocked.CompareExchange<CaptureEventHandler>(ref this.amxey, value2, staff);
                } while ((staff != handler));
            }
        }

        /// <summary>
        /// Sets the deployment license key shared by all charts of the process.
        /// Throws an ArgumentException if a non-empty key is not deployable.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // A null or empty key is accepted without validation. The check runs before the lock
            // is taken, so an invalid key changes no shared state.
            if (!String.IsNullOrEmpty(deploymentKey) && !LicenseChecker.IsDeployable(deploymentKey))
            {
                throw new ArgumentException(".NET WPF exceptions: LCXY\\TOOLKIT\\EXCEPTIONS. This is not a valid deployment key.");
            }
            // The lock makes the comparison, counter increment and assignment one step for
            // concurrent callers.
            lock (DeploymentKeyLock)
            {
                // The counter counts only real changes of the key. HasDeploymentKeyChanged is set
                // even when the same key is assigned again.
                if (DeploymentKey != deploymentKey)
                {
                    System.Threading.Interlocked.Increment(ref LightningChart.m_iSetDeploymentKeyCount);
                }
                DeploymentKey = deploymentKey;
                LightningChart.HasDeploymentKeyChanged = true;
            }
        }
        internal static bool HasDeploymentKeyNeverChanged()
        {
            return LightningChart.m_iSetDeploymentKeyCount > 0;
        }

        internal int GetLicenseStatus()
        {
            // With no license object, status 0 is reported.
            if (m_license == null)
            {
                return 0;
            }
            return m_license.Status;
        }

        internal string GetReasonToHideChart()
        {
            // Texts of whichever nag labels exist are joined with no separator. When none exist,
            // the result is an empty string.
            string retString = "";
            retString += _evaluationNag != null ? _evaluationNag._label.m_strText.ToString() : "";
            retString += _academicNag != null ? _academicNag._label.m_strText.ToString() : "";
            retString += _subscriptionExpiredNag != null ? _subscriptionExpiredNag._label.m_strText.ToString() : "";
            retString += _licensingNag != null ? _licensingNag._label.m_strText.ToString() : "";
            retString += _trialTimeAllmostOverNag != null ? _trialTimeAllmostOverNag._label.m_strText.ToString() : "";
            return retString;
        }
        

        private void RenderContent()
        {
            // Camera projection scaling is recalculated before the titles, after them, and after
            // the annotations, so each stage works with current scaling.
            m_view3D.DrawMarginEdge();
            m_view3D.CalcCameraProjectionScaling();

            // Series titles and axis strings are clipped to the 3D view's margin rectangle.
            m_rd.SetClipRect(m_rectClipWithMarginsForView3D);
            if (m_listSeriesTitlesForView3D != null)
            {
                m_rd.DrawRotatedStringBatch(m_listSeriesTitlesForView3D, false);
            }
            m_rd.DrawRotatedStringBatch(m_listAxisBtdisForView3D, false);
            m_listSeriesTitlesForView3D.DisposeAllAndClear();
            m_view3D.CalcCameraProjectionScaling();
            // The clip rectangle is set to RectangleRD.Empty before the 3D annotations are drawn
            // against the original viewport.
            m_rd.SetClipRect(RectangleRD.Empty);
            DrawAnnotations3D(m_rectOrigViewPortForView3D);
            m_view3D.CalcCameraProjectionScaling();
            // The legend box is drawn only when that feature entry is positive.
            if (_featureNumbers[10] > 0)
            {
                _3dRenderInternal_Delegate_LegendBox3D(m_legendBoxRenderingSpecsForView3D);
            }

            // The cursor is updated only while the pointer is over the chart, the device is valid
            // and an XY view exists. It uses the last device event coordinate and also records the
            // label size maxima.
            if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && m_bMouseIsOver)
            {
                PointFloat pt = new PointFloat((float)m_d2UserInteractiveDeviceEventCoord.X, (float)m_d2UserInteractiveDeviceEventCoord.Y);
                UpdateDataCursor(m_view3D.m_dataCursor, pt, true);
            }
        }
    }
}
