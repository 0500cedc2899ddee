/*
 * Holds part of the chart control's per-frame work. It sorts XY annotations into behind-axes and
 * front groups and keeps those that fall in a visible sweep page. It builds line-segment vertex
 * arrays for a Y axis with its major and minor ticks, and resolves X-axis sweep-page geometry for
 * a series. It also exposes capture results, version text, lock-free event accessors and the
 * static deployment key. The 3D render pass qbtyy sets render state, effect parameters, walls,
 * clipping planes, mesh models and the title, and stores its rectangles and lists in oapih to
 * oapil. qbtyx replays those stored fields, so it must run after qbtyy has filled them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SharpDX;
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;

#pragma warning disable 1591 

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region more_details

        /// <summary>
        /// Rebuilds three annotation lists from m_viewXY. oapjg gets visible annotations drawn
        /// behind the axes and oapji gets the other visible ones. oapjb gets those passing the
        /// sweep-page filter qbtyp, with all behind-axes entries ahead of the front entries, so
        /// draw order follows list order.
        /// </summary>
        private void qbtyo()
        {
            // All three lists are emptied first, so a null annotation list leaves them all empty
            // instead of keeping the previous frame's entries.
            oapjb.Clear();
            oapjg.Clear();
            oapji.Clear();

            if (m_viewXY.m_listAnnotations != null)
            {
                foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
                {
                    // Axis binding happens before the visibility check, so hidden annotations also
                    // get their X and Y axes resolved from the assigned indices.
                    if (annotation.nvjfz == null)
                    {
                        annotation.hvnbw(annotation.m_iAssignXAxisIndex);
                    }

                    if (annotation.nvjga == null)
                    {
                        annotation.hvnbv(annotation.m_iAssignYAxisIndex);
                    }

                    if (!annotation.m_bVisible)
                    {
                        continue;
                    }

                    // Both flags must be set to go behind the axes; an annotation with only one of
                    // them set is treated as a front annotation.
                    if (annotation.m_bBehind && annotation.m_bRenderBehindAxes)
                    {
                        oapjg.Add(annotation);
                    }
                    else
                    {
                        oapji.Add(annotation);
                    }
                }
            }

            // The behind-axes group is filtered and appended first, then the front group, which
            // keeps the two groups in separate runs inside oapjb.
            foreach (AnnotationXY annotation in oapjg)
            {
                if (qbtyp(annotation))
                {
                    oapjb.Add(annotation);
                }
            }

            foreach (AnnotationXY annotation in oapji)
            {
                if (qbtyp(annotation))
                {
                    oapjb.Add(annotation);
                }
            }
        }

        /// <summary>
        /// Decides whether an annotation should be drawn. On a sweeping X axis it asks hvncb about
        /// each data span of sweep page 0, and of page 1 when the sweep is near its end. On any
        /// other axis it makes one hvncb call with -1 arguments and no span. It returns true at the
        /// first match.
        /// </summary>
        private bool qbtyp(AnnotationXY annotation)
        {
            if (annotation.nvjfz != null && annotation.nvjfz.m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                Axes.AxisX axisX = annotation.nvjfz;

                double dValue = axisX.m_dMaximum - axisX.m_dMinimum;
                // The sweeping gap is a percentage of the axis range, e.g. min 0, max 100 and 10
                // percent gives a gap of 10.
                double dSweepingGap = (axisX.m_dSweepingGapPercents * dValue) / 100;
                int iFilterRange = 1;
                // With that example a scroll position of 95 is past 90, so iFilterRange becomes 2
                // and the second page's spans are checked as well; at 80 only page 0 is checked.
                if (axisX.m_dScrollPos > axisX.m_dMaximum - dSweepingGap)
                {
                    iFilterRange = 2;
                }

                for (int i = 0; i < axisX.nvkuc.vumsz.Count; i++)
                {
                    var dataSpn = axisX.nvkuc.vumsz[i];

                    if (annotation.hvncb(0, iFilterRange, dataSpn))
                    {
                        return true;
                    }
                }

                // The iFilterRange > 1 condition skips this loop entirely when only one sweep page
                // is in play.
                for (int i = 0; iFilterRange > 1 && i < axisX.nvkuc.vumta.Count; i++)
                {
                    var dataSpn = axisX.nvkuc.vumta[i];

                    if (annotation.hvncb(1, iFilterRange, dataSpn))
                    {
                        return true;
                    }
                }
            }
            else if (annotation.hvncb(-1, -1, null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the vertex pairs for one Y axis in a graph segment. Each consecutive pair is one
        /// line: first the vertical main line, then a horizontal segment per major tick, then the
        /// minor tick segments. pointAxisIndices holds one entry per point when custom ticks are
        /// on, otherwise a single entry with the axis index.
        /// </summary>
        private PointFloat[] qbtyq(tcxae axisItem,
                                         ElvaRo.WinForms.Charting.Axes.AxisY axis,
                                         int axisPositionX, out float top,
                                         out float height, out int[] pointAxisIndices)
        {
            // top and height are set first because the automatic tick calculation below uses
            // height and the tick Y mapping uses both.
            axis.GetGraphSegmentTopAndHeight(out top, out height);

            int iAxisIndex = axisItem.qmguo.vhurj();

            pointAxisIndices = null;

            double[] pTickPositions = null;
            bool[] pMajorTick = null;
            double[] pTickValues = null;
            int[] pLabelMarkersParent = null;
            double dMinMajorTickSpacing = 0;

            // Custom ticks come from umqeo, which also supplies label marker parents; automatic
            // ticks come from umqek, whose format and neighbour strings are not used here.
            if (axis.m_bCustomTicksEnabled)
            {
                pTickPositions = axis.umqeo(ref pMajorTick, ref pTickValues, ref pLabelMarkersParent, false, true, ref dMinMajorTickSpacing);
            }
            else
            {
                string strFormat = "";
                string strLargestNeighbour1 = "";
                string strLargestNeighbour2 = "";

                pTickPositions = axis.umqek(height, ref strFormat, ref strLargestNeighbour1, ref strLargestNeighbour2, oapfv);
            }

            // Minor segments are added only when the minor grid or minor tick style is visible,
            // custom ticks are off and nvkwg holds minor points, whose Y values are reused below.
            bool bLinesHaveToRenderMinorTicks = ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible) || (axis.m_minorTickStyle != null &&

                axis.m_minorTickStyle.m_bVisible)) && !axis.m_bCustomTicksEnabled && axis.nvkwg != null;
            PointFloat[] pntGraphAxes = null;
            bool bMainLineRendered = false;
            int iGAIndex = 0;

            if (pTickPositions != null && pTickPositions.Length > 0)
            {
                // Room for two points per major tick, two for the main line and one per minor
                // point, e.g. 5 ticks and 8 minor points give 5*2 + 2 + 8 = 20 points.
                pntGraphAxes = new PointFloat[pTickPositions.Length * 2 + 2 + (axis.nvkwg != null ? axis.nvkwg.Length : 0)];
                // Half of the major tick length, at least 1, e.g. length 7 gives 3, so each tick
                // spans from axisPositionX - 3 to axisPositionX + 3.
                int iTickLineLength = axis.m_majorTickStyle.m_iLineLength / 2;
                if (iTickLineLength < 1)
                {
                    iTickLineLength = 1;
                }

                // With custom ticks each point may belong to a different label marker parent, so
                // the index array matches the point array in length.
                if (axis.m_bCustomTicksEnabled)
                {
                    pointAxisIndices = new int[pntGraphAxes.Length];
                }
                else
                {
                    pointAxisIndices = new int[] { iAxisIndex };
                }

                if (axis.m_bCustomTicksEnabled)
                {
                    pointAxisIndices[iGAIndex] = iAxisIndex;
                }

                // The main line is the first pair in every path through this method, running from
                // top to top + height at the axis X.
                pntGraphAxes[iGAIndex].X = axisPositionX;
                pntGraphAxes[iGAIndex++].Y = top;

                if (axis.m_bCustomTicksEnabled)
                {
                    pointAxisIndices[iGAIndex] = iAxisIndex;
                }

                pntGraphAxes[iGAIndex].X = axisPositionX;
                pntGraphAxes[iGAIndex++].Y = top + height;
                bMainLineRendered = true;

                for (int i = 0; i < pTickPositions.Length; i++)
                {
                    pntGraphAxes[iGAIndex].X = axisPositionX - iTickLineLength;
                    // The tick value is mapped into the segment's pixel range and rounded to a
                    // whole pixel; the second point copies this Y so the tick is horizontal.
                    pntGraphAxes[iGAIndex].Y = MathRoutines.RoundToInt(axis.umqea(pTickPositions[i], top, height));
                    iGAIndex++;
                    pntGraphAxes[iGAIndex].X = axisPositionX + iTickLineLength;
                    pntGraphAxes[iGAIndex].Y = pntGraphAxes[iGAIndex - 1].Y;
                    iGAIndex++;

                    // Parent indices are copied only when there are exactly two per tick; the
                    // offset 2 + i*2 skips the two main-line entries.
                    if (axis.m_bCustomTicksEnabled && pLabelMarkersParent != null && pTickPositions.Length * 2 == pLabelMarkersParent.Length)
                    {
                        pointAxisIndices[2 + i * 2] = pLabelMarkersParent[i * 2];
                        pointAxisIndices[2 + i * 2 + 1] = pLabelMarkersParent[i * 2 + 1];
                    }
                }
            }
            else
            {
                // Without major ticks the array only needs the main line plus any minor points.
                pntGraphAxes = new PointFloat[2 + (axis.nvkwg != null ? axis.nvkwg.Length : 0)];
                if (axis.m_bCustomTicksEnabled)
                {
                    pointAxisIndices = new int[pntGraphAxes.Length];
                }
                else
                {
                    pointAxisIndices = new int[] { iAxisIndex };
                }
            }

            if (bLinesHaveToRenderMinorTicks)
            {
                // In the no-tick branch the main line has not been written yet, so it is added
                // here to keep it in the first two slots before the minor ticks.
                if (!bMainLineRendered)
                {
                    if (axis.m_bCustomTicksEnabled)
                    {
                        pointAxisIndices[iGAIndex] = iAxisIndex;
                    }
                    pntGraphAxes[iGAIndex].X = axisPositionX;
                    pntGraphAxes[iGAIndex++].Y = top;

                    if (axis.m_bCustomTicksEnabled)
                    {
                        pointAxisIndices[iGAIndex] = iAxisIndex;
                    }
                    pntGraphAxes[iGAIndex].X = axisPositionX;
                    pntGraphAxes[iGAIndex++].Y = top + height;
                    bMainLineRendered = true;
                }

                // Minor tick half length uses integer division with no minimum, so a line length
                // of 1 gives a zero-length segment.
                int iMinorLeft = axisPositionX - axis.m_minorTickStyle.m_iLineLength / 2;
                int iMinorRight = axisPositionX + axis.m_minorTickStyle.m_iLineLength / 2;

                // nvkwg is read in pairs: the left point takes the Y of the even entry and the
                // right point the Y of the odd entry.
                for (int i = 0; i < axis.nvkwg.Length / 2; i++)
                {
                    pntGraphAxes[iGAIndex].X = iMinorLeft;
                    pntGraphAxes[iGAIndex].Y = axis.nvkwg[i * 2].Y;
                    if (axis.m_bCustomTicksEnabled)
                    {
                        pointAxisIndices[2 + iGAIndex] = iAxisIndex;
                    }
                    iGAIndex++;
                    pntGraphAxes[iGAIndex].X = iMinorRight;
                    pntGraphAxes[iGAIndex].Y = axis.nvkwg[i * 2 + 1].Y;
                    if (axis.m_bCustomTicksEnabled)
                    {
                        pointAxisIndices[2 + iGAIndex] = iAxisIndex;
                    }
                    iGAIndex++;
                }
            }

            // Covers the case with neither major nor minor ticks, so the returned array still
            // contains the main line.
            if (!bMainLineRendered)
            {
                if (axis.m_bCustomTicksEnabled)
                {
                    pointAxisIndices[iGAIndex] = iAxisIndex;
                }
                pntGraphAxes[iGAIndex].X = axisPositionX;
                pntGraphAxes[iGAIndex++].Y = top;

                if (axis.m_bCustomTicksEnabled)
                {
                    pointAxisIndices[iGAIndex] = iAxisIndex;
                }
                pntGraphAxes[iGAIndex].X = axisPositionX;
                pntGraphAxes[iGAIndex++].Y = top + height;
                bMainLineRendered = true;
            }
            return pntGraphAxes;
        }

        /// <summary>
        /// Resolves the X axis of a series and the tick info of a sweep page. It optionally
        /// converts the value range to logarithmic scale and clamps the horizontal pixel span to
        /// the axis's nvkug rectangle.
        /// </summary>
        internal static void qbtyr(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series,
                                    double minValue, double maxValue,
                                    int sweepPageIndex, ref int width,
                                    ref float left, ref float right,
                                    out ElvaRo.WinForms.Charting.Axes.AxisX axisX,
                                    ref double scaledMin, ref double scaledMax,
                                    out double tickValue)
        {
            axisX = series.nvjfz;

            // minValue and maxValue are used only for a logarithmic axis; otherwise scaledMin and
            // scaledMax keep the values the caller passed in.
            if (axisX.m_scaleType == ScaleType.Logarithmic)
            {
                scaledMin = axisX.rimyb(minValue);
                scaledMax = axisX.rimyb(maxValue);
            }

            tcxaa tick;
            // Page index 0 selects vumtb and every other index selects vumtc.
            if (sweepPageIndex == 0)
            {
                tick = axisX.nvkuc.vumtb;
            }
            else
            {
                tick = axisX.nvkuc.vumtc;
            }

            // left, right and width are left untouched when nvkug is null.
            if (axisX.nvkug != null)
            {
                left = (int)axisX.nvkug.esqoo.Left;
                // right is capped at the rectangle's right edge plus half a pixel and truncated.
                // For example, right 300.7 against an edge of 250.2 gives 250.7, then 250; width
                // becomes right minus left.
                right = (int)((right < axisX.nvkug.esqoo.Right) ? right : (axisX.nvkug.esqoo.Right + 0.5f));
                width = (int)(right - left);
            }
            tickValue = tick.wpasf;
        }

        #region ycvoj

        internal float ylcyv
        {
            get
            {
                return oapci - oapjn - oapjp;
            }
        }

        #endregion

        internal float ylcyw
        {
            get
            {
                return oapch - oapjo - oapjq;
            }
        }

        /// <summary>
        /// Optionally widens the view so nvjms is at least nvjmq and nvjmt at least nvjmr. Then,
        /// when a cursor is present and its qfdce check passes, it binds the cursor to nvjep,
        /// positions it at the given point with the renderer, and calls qjnbl to draw it.
        /// </summary>
        private void qbtys(ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, PointFloat position, bool adjustView = false)
        {
            // The view adjustment runs before the cursor checks, so it takes effect even when the
            // cursor is null.
            if (adjustView)
            {
                if (m_viewXY.nvjms < m_viewXY.nvjmq)
                {
                    m_viewXY.nvjms = m_viewXY.nvjmq;
                }
                if (m_viewXY.nvjmt < m_viewXY.nvjmr)
                {
                    m_viewXY.nvjmt = m_viewXY.nvjmr;
                }
            }

            if (cursor == null || !cursor.qfdce())
            {
                return;
            }

            cursor.ysrit(cursor.nvjep);

            cursor.wiueg(m_rd, position);

            cursor.qjnbl(m_rd);
        }
        #endregion

        #region CapturedImage

        /// <summary>Gets the size of the image that was generated during the last capturing (see LightningChart.Capture method)
        /// .</summary>
        /// <remarks>Returns the images size in pixels</remarks>
        /// <returns>Size object containing the width and height of the last capture</returns>
        public System.Drawing.Size GetLastOutputStreamSize()
        {
            // The stored size is converted to a System.Drawing.Size on every call.
            return m_lastOutputStreamSize.ToPlatSize();
        }

        /// <summary>Gets the pixel format of the image that was generated during the last capturing (see LightningChart.Capture method).
        /// </summary>
        /// <remarks>See the CapturingParameters class for a description of capturing parameters used as an input </remarks>
        /// <returns>Object of the PixelFormat class containing the format data</returns>
        public PixelFormat GetLastOutputStreamFormat()
        {
            return m_lastOutputStreamFormat;
        }

        #endregion CapturedImage

        public void GetVersion(out string version, out string revision)
        {
            string prefix;
            // The prefix returned by cyjeo is discarded and revision is always an empty string.
            ChartTools.cyjeo(this, out prefix, out version);
            revision = "";
        }

        #region EventDelegates

        [Category("Chart")]
        [Description("Occurs right after the chart has been rendered.")]
        public event AfterRenderingEventHandler AfterRendering
        {
            // Lock-free subscribe: the handler is combined into a snapshot, and CompareExchange
            // publishes it only if the field still holds that snapshot; otherwise the loop retries
            // with the newer value.
            add
            {
                AfterRenderingEventHandler oal;
                AfterRenderingEventHandler oam;

                oal = oapid;
                do
                {
                    oam = oal;
                    AfterRenderingEventHandler nvjpz = (AfterRenderingEventHandler)Delegate.Combine(oam, value);
                    oal = Interlocked.CompareExchange(ref oapid, nvjpz, oam);
                }
                while (oal != oam);
            }

            // Same compare-and-swap loop using Delegate.Remove; removing a handler that was never
            // added leaves the invocation list as it was.
            remove
            {
                AfterRenderingEventHandler oal;
                AfterRenderingEventHandler oam;

                oal = oapid;
                do
                {
                    oam = oal;
                    AfterRenderingEventHandler nvjpz = (AfterRenderingEventHandler)Delegate.Remove(oam, value);
                    oal = Interlocked.CompareExchange(ref oapid, nvjpz, oam);
                }
                while (oal != oam);
            }
        }

        [Category("Chart")]
        [Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
        public event BeforeRenderingEventHandler BeforeRendering
        {
            // Lock-free subscribe for BeforeRendering using the same retry loop on oapie.
            add
            {
                BeforeRenderingEventHandler oal;
                BeforeRenderingEventHandler oam;

                oal = oapie;
                do
                {
                    oam = oal;
                    BeforeRenderingEventHandler nvjpz = (BeforeRenderingEventHandler)Delegate.Combine(oam, value);
                    oal = Interlocked.CompareExchange(ref oapie, nvjpz, oam);
                }
                while (oal != oam);
            }

            // Lock-free unsubscribe from oapie; the loop repeats until no other thread changed the
            // field between the read and the swap.
            remove
            {
                BeforeRenderingEventHandler oal;
                BeforeRenderingEventHandler oam;

                oal = oapie;
                do
                {
                    oam = oal;
                    BeforeRenderingEventHandler nvjpz = (BeforeRenderingEventHandler)Delegate.Remove(oam, value);
                    oal = Interlocked.CompareExchange(ref oapie, nvjpz, oam);
                }
                while (oal != oam);
            }
        }

        public static event TotalChartCountChangedEventHandler TotalChartCountChanged;

        [Category("Chart")]
        [Description("Occurs right after the chart has been captured.")]
        public event CaptureEventHandler Captured
        {
            // Lock-free subscribe for Captured on oapif, identical in pattern to the two events
            // above.
            add
            {
                CaptureEventHandler oal;
                CaptureEventHandler oam;

                oal = oapif;
                do
                {
                    oam = oal;
                    CaptureEventHandler nvjpz = (CaptureEventHandler)Delegate.Combine(oam, value);
                    oal = Interlocked.CompareExchange(ref oapif, nvjpz, oam);
                }
                while (oal != oam);
            }

            // Lock-free unsubscribe from oapif using the same retry loop.
            remove
            {
                CaptureEventHandler oal;
                CaptureEventHandler oam;

                oal = oapif;
                do
                {
                    oam = oal;
                    CaptureEventHandler nvjpz = (CaptureEventHandler)Delegate.Remove(oam, value);
                    oal = Interlocked.CompareExchange(ref oapif, nvjpz, oam);
                }
                while (oal != oam);
            }
        }

        #endregion EventDelegates

        #region Methods

        /// <summary>Sets the deployment key.</summary>
        /// <param name="deploymentKey">The deployment key.</param>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // A null or empty key skips validation and is stored as is; a non-empty invalid key
            // throws before any shared state changes.
            if (!string.IsNullOrEmpty(deploymentKey) && !LicenseChecker.IsDeployable(deploymentKey))
            {
                throw new ArgumentException("The given deployment key is not valid.");
            }

            // The counter oapgf increases only when the key actually differs, while
            // HasDeploymentKeyChanged is set on every successful call, including repeats of the
            // same key.
            lock (DeploymentKeyLock)
            {
                if (DeploymentKey != deploymentKey)
                {
                    Interlocked.Increment(ref oapgf);
                }
                DeploymentKey = deploymentKey;
                HasDeploymentKeyChanged = true;
            }
        }

        /// <summary>
        /// True once at least one differing deployment key has been recorded by SetDeploymentKey.
        /// </summary>
        internal static bool qbtyt()
        {
            return oapgf > 0;
        }

        internal int qbtyu()
        {
            // Returns 0 when oapgp is null, otherwise its Status.
            if (oapgp == null)
            {
                return 0;
            }

            return oapgp.Status;
        }

        internal string qbtyv()
        {
            // Joins the text of five objects in fixed order, with a null object contributing an
            // empty string.
            return ""
                + (oapdj != null ? oapdj.uvllc.m_strText.ToString() : "") 
                + (oapdk != null ? oapdk.uvllc.m_strText.ToString() : "")
                + (oapdl != null ? oapdl.uvllc.m_strText.ToString() : "") 
                + (oapdm != null ? oapdm.uvllc.m_strText.ToString() : "")
                + (oapdv != null ? oapdv.uvllc.m_strText.ToString() : "");
        }
        #endregion

        private void qbtyw()
        {
            // Layout is suspended while the base size, font-based auto-scaling and background are
            // set, and resumed without forcing an immediate layout pass.
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            Name = "LightningChart";
            Size = new Size(338, 237);
            ResumeLayout(false);
        }
        /// <summary>
        /// Replays the state stored by the last qbtyy call. It applies rectangle oapih, passes the
        /// cached mesh list oapij and wall list oapik to mcriv, and disposes the mesh models. Then
        /// it clears the rectangle, runs qbtzo on oapii and, when mesh models are enabled, qbtzu on
        /// oapil. Last it repositions the data cursor with view adjustment.
        /// </summary>
        private void qbtyx()
        {
            m_view3D.sdrlr();
            m_view3D.kisok();

            m_rd.mcroc(oapih);

            if (oapij != null)
            {
                m_rd.mcriv(oapij, false);
            }
            m_rd.mcriv(oapik, false);

            // oapij is disposed and cleared here after use, so the list stored by qbtyy is
            // consumed by this replay.
            oapij?.DisposeAllAndClear();
            m_view3D.kisok();

            m_rd.mcroc(RectangleRD.Empty);

            qbtzo(oapii);

            m_view3D.kisok();

            // Feature slot 3 gates the same mesh-model steps here as in qbtyy.
            if (_featureNumbers[3] > 0)
            {
                qbtzu(oapil);
            }

            // The cursor is repositioned only when mcrle reports true, the XY view exists and
            // oapib is set; adjustView makes qbtys raise the view bounds first.
            if (m_rd != null && m_rd.mcrle() && m_viewXY != null && oapib)
            {
                PointFloat pntTmp = new PointFloat(oapef.X, oapef.Y);
                qbtys(m_view3D.m_dataCursor, pntTmp, true);
            }
        }

        /// <summary>
        /// Renders one 3D frame. It validates prerequisites, sets render states and the shading
        /// effect, updates walls and clip planes, and draws mesh models, walls, orientation arrows
        /// and title. It stores its rectangles and lists in fields for qbtyx and runs qbtyx right
        /// away unless oapcg is set.
        /// </summary>
        private void qbtyy()
        {
            // Cached lists from the previous frame are cleared before the early-return checks, so
            // a skipped frame leaves them empty.
            if (oapij != null)
            {
                oapij.Clear();
            }

            if (oapik != null)
            {
                oapik.Clear();
            }

            if (m_rd == null
               || m_view3D == null
               || m_view3D.m_dimensions == null
               || m_view3D.m_camera == null
               || m_view3D.m_zoomPanOptions == null
               || m_view3D.m_orientationArrowsOptions == null
               || m_view3D.XAxisPrimary3D == null
               || m_view3D.YAxisPrimary3D == null
               || m_view3D.ZAxisPrimary3D == null
               || _featureNumbers == null)
            {
                return;
            }

            m_rd.mcrga();

            qbuaj();

            // These objects are checked again after qbuaj, and the frame stops if any is null.
            if (m_rd == null || m_view3D == null || m_view3D.m_camera == null)
            {
                return;
            }

            m_view3D.ysrit(this);

            // The pjhdk flag requests a single urszs call; clearing the bit keeps it from running
            // again next frame.
            if (m_view3D.nvjjh.HasFlag(tcwya.pjhdk))
            {
                m_view3D.urszs();
                m_view3D.nvjjh &= ~tcwya.pjhdk;
            }

            m_rd.mcrom(tcwse.ejaqw, tcwso.fijfx);
            m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Gouraud));

            RectangleRD rectPrevious = RectangleRD.Empty;

            m_rd.mcroc(rectPrevious);

            qbtuq();

            // bounds is kept and stored in oapil at the end, where qbtyx passes it to qbtzu.
            var bounds = m_view3D.urszj(oapfa, oapfv);

            m_rd.mcrqb(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);

            m_rd.mcrom(tcwse.ejaqw, tcwso.fijfy);

            // rectPrevious gets the rectangle returned by mcrqf and is used later to restore that
            // state; rectPrevious2 is reapplied several times during the frame.
            RectangleRD rectPrevious2 = m_view3D.nvjjd;
            rectPrevious = m_rd.mcrqf(rectPrevious2);
            m_rd.mcroc(rectPrevious2);

            m_view3D.kisok();

            m_rd.mcrns(m_view3D.m_bUseFlatShading);

            m_rd.mcrov(m_view3D.m_camera.nvjoz);

            m_rd.mcrjl(true);

            int iSurfaceGridSeriesCount = (m_view3D.m_listSurfaceGridSeries3D != null) ? m_view3D.m_listSurfaceGridSeries3D.Count : 0;
            int iSurfaceMeshSeriesCount = (m_view3D.m_listSurfaceMeshSeries3D != null) ? m_view3D.m_listSurfaceMeshSeries3D.Count : 0;
            int iWaterfallSeriesCount = (m_view3D.m_listWaterfallSeries3D != null) ? m_view3D.m_listWaterfallSeries3D.Count : 0;
            // The clipping-plane effect is needed when any surface grid, surface mesh or waterfall
            // series exists, or when a point-line series uses CompactPointsColor.
            bool bRenderClippingPlaneOnTransparentSeries = iSurfaceGridSeriesCount > 0 || iSurfaceMeshSeriesCount > 0 || iWaterfallSeriesCount > 0;

            if (m_view3D.m_listPointLineSeries3D != null && m_view3D.m_listPointLineSeries3D.Count > 0)
            {
                foreach (PointLineSeries3D series in m_view3D.m_listPointLineSeries3D)
                {
                    // Series lacking nvjep or nvjeq are bound to the view here; the loop stops at
                    // the first compact-color series, so later series are not visited in this
                    // loop.
                    if (series.nvjep == null || series.nvjeq == null)
                    {
                        series.ysrit(m_view3D);
                    }

                    if (series.m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        bRenderClippingPlaneOnTransparentSeries = true;
                        break;
                    }
                }
            }

            List<SurfaceSeries3DBase> listOfAll3DSurfaceSeries = m_view3D.GetAll3DSurfaceSeries();

            int iOfSurfaceSeriesMaxStepCount = 0;
            foreach (SurfaceSeries3DBase surfaceSeries in listOfAll3DSurfaceSeries)
            {
                // A palette counts its steps plus one, or 1 without a step list, e.g. 3 steps give
                // 4. The effect is sized for the largest count among all surface series.
                int iPaletteStepCount = surfaceSeries.m_palette.m_listSteps != null ? surfaceSeries.m_palette.m_listSteps.Count + 1 : 1;
                if (iPaletteStepCount > iOfSurfaceSeriesMaxStepCount)
                {
                    iOfSurfaceSeriesMaxStepCount = iPaletteStepCount;
                }
            }

            int iOfPointLightCount = 0;
            int iOfDirectionalLightCount = 0;
            int iOfSpotLightCount = 0;
            if (m_view3D.m_listLights != null)
            {
                foreach (Light3D light in m_view3D.m_listLights)
                {
                    // Only enabled lights are bound and counted; enabled lights of other types are
                    // bound but counted in neither total.
                    if (light.m_bEnabled)
                    {
                        light?.ysrit(m_view3D);

                        if (light.m_type == LightType.Directional)
                        {
                            iOfDirectionalLightCount++;
                        }
                        else if (light.m_type == LightType.PointOfLight)
                        {
                            iOfPointLightCount++;
                        }
                    }
                }
            }

            // oapig caches the axis-range clipping flag for the effect parameter and the
            // clip-plane setup below.
            oapig = m_view3D.m_bClipDrawingOnAxesRange;
            // Auto-Fit
            if (m_view3D.m_zoomPanOptions.m_bAutoFit && m_view3D.m_zoomPanOptions.GetAutoFitRange(out var minDrawing, out var maxDrawing))
            {
                // Auto-fit replaces the ranges of all three primary axes before anything is drawn
                // with them.
                m_view3D.XAxisPrimary3D.SetRange(minDrawing.X, maxDrawing.X);
                m_view3D.YAxisPrimary3D.SetRange(minDrawing.Y, maxDrawing.Y);
                m_view3D.ZAxisPrimary3D.SetRange(minDrawing.Z, maxDrawing.Z);
            }

            if (bRenderClippingPlaneOnTransparentSeries)
            {
                // The effect is built with the palette step maximum and light counts; its
                // parameters are set only when mcrho reports true.
                m_rd.mcrhq(m_rd.mcrlg(EffectFlags.BasicEffect, new int[] { iOfSurfaceSeriesMaxStepCount, iOfDirectionalLightCount, iOfPointLightCount, iOfSpotLightCount }));

                if (m_rd.mcrho())
                {
                    m_rd.mcrhp("BasicEffect");
                    m_rd.mcrhy("ViewMatrix", m_view3D.m_camera.nvjoz);
                    m_rd.mcrhy("ProjectionMatrix", m_view3D.m_camera.nvjor);
                    m_rd.mcrhy("World", 0);
                    // The world is shifted by half of each dimension, e.g. a width of 100 gives
                    // -50, which centres the 3D box on the origin.
                    m_rd.mcrhy("WorldOriginTranslateX", -(float)(m_view3D.m_dimensions.m_dWidth / 2.0));
                    m_rd.mcrhy("WorldOriginTranslateY", -(float)(m_view3D.m_dimensions.m_dHeight / 2.0));
                    m_rd.mcrhy("WorldOriginTranslateZ", -(float)(m_view3D.m_dimensions.m_dDepth / 2.0));
                    m_rd.mcrhy("IsClippingPlaneEnabled", oapig ? 1 : 0);
                    m_rd.mcrhl();
                    qbtzh(m_view3D);
                }
            }

            m_rd.mcrom(tcwse.ejarc, tcwsk.iapjx);
            m_rd.mcrom(tcwse.ejard, tcwsk.iapjw);

            // Render 3D Walls
            qbtzm();

            List<tcwui> listWalls;
            qbtzp(out listWalls);

            m_rd.mcrom(tcwse.ejarc, tcwsk.iapka);
            m_rd.mcrom(tcwse.ejard, tcwsk.iapkb);

            // rsgjh requests a recomputation of the closest squared distance from m_camera.nvjor
            // to the points returned by qbtzj, then a rebuild of the walls attached to series. The
            // flag is cleared afterwards so this runs only when requested.
            if (m_view3D.rsgjh)
            {
                // The distance starts at Single.MaxValue, so with no points it stays at MaxValue
                // when passed to qbuab.
                m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = Single.MaxValue;

                float fSeriesPointDistance = Single.MaxValue;
                Vector3[] vecBoundingBoxes = qbtzj();
                int iOfBoundingBox = vecBoundingBoxes.Length;
                for (int i = 0; i < iOfBoundingBox; ++i)
                {
                    fSeriesPointDistance = (float)Vector3.DistanceSquared(vecBoundingBoxes[i], m_view3D.m_camera.nvjor);

                    if (fSeriesPointDistance < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    {
                        m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = fSeriesPointDistance;
                    }
                }

                List<WallBase> wallsAttachedToSeries = new List<WallBase>();

                // Each visible wall is bound to the view and collected; a wall whose nvjqu is set
                // also gets ydjti. The six walls follow the same pattern.
                if (m_view3D.m_wallBack != null && m_view3D.m_wallBack.m_bVisible)
                {
                    m_view3D.m_wallBack.ysrit(m_view3D);
                    wallsAttachedToSeries.Add(m_view3D.m_wallBack);

                    if (m_view3D.m_wallBack.nvjqu)
                    {
                        m_view3D.m_wallBack.ydjti();
                    }
                }

                if (m_view3D.m_wallFront != null && m_view3D.m_wallFront.m_bVisible)
                {
                    m_view3D.m_wallFront.ysrit(m_view3D);
                    wallsAttachedToSeries.Add(m_view3D.m_wallFront);

                    if (m_view3D.m_wallFront.nvjqu)
                    {
                        m_view3D.m_wallFront.ydjti();
                    }
                }

                if (m_view3D.m_wallBottom != null && m_view3D.m_wallBottom.m_bVisible)
                {
                    m_view3D.m_wallBottom.ysrit(m_view3D);
                    wallsAttachedToSeries.Add(m_view3D.m_wallBottom);

                    if (m_view3D.m_wallBottom.nvjqu)
                    {
                        m_view3D.m_wallBottom.ydjti();
                    }
                }

                if (m_view3D.m_wallTop != null && m_view3D.m_wallTop.m_bVisible)
                {
                    m_view3D.m_wallTop.ysrit(m_view3D);
                    wallsAttachedToSeries.Add(m_view3D.m_wallTop);

                    if (m_view3D.m_wallTop.nvjqu)
                    {
                        m_view3D.m_wallTop.ydjti();
                    }
                }

                if (m_view3D.m_wallLeft != null && m_view3D.m_wallLeft.m_bVisible)
                {
                    m_view3D.m_wallLeft.ysrit(m_view3D);
                    wallsAttachedToSeries.Add(m_view3D.m_wallLeft);

                    if (m_view3D.m_wallLeft.nvjqu)
                    {
                        m_view3D.m_wallLeft.ydjti();
                    }
                }

                if (m_view3D.m_wallRight != null && m_view3D.m_wallRight.m_bVisible)
                {
                    m_view3D.m_wallRight.ysrit(m_view3D);
                    wallsAttachedToSeries.Add(m_view3D.m_wallRight);

                    if (m_view3D.m_wallRight.nvjqu)
                    {
                        m_view3D.m_wallRight.ydjti();
                    }
                }

                // The result of qbuab over the collected walls and the minimum distance is stored
                // in nvjrk.
                m_view3D.nvjrk = qbuab(wallsAttachedToSeries, m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);

                m_view3D.rsgjh = false;
            }

            m_rd.mcrom(tcwse.ejask, true);

            // Rendering  back wall after the surface
            qbtzn(false);

            // Six clip planes bound the box on each axis at half its size: -X and +X at half
            // width, -Z and +Z at half depth, -Y and +Y at half height.
            if (oapig)
            {
                m_rd.mcrob(0, new SharpDX.Mathematics.Interop.RawVector4(-1f, 0, 0, (float)(m_view3D.m_dimensions.m_dWidth / 2.0)));
                m_rd.mcrob(1, new SharpDX.Mathematics.Interop.RawVector4(1f, 0, 0, (float)(m_view3D.m_dimensions.m_dWidth / 2.0)));

                m_rd.mcrob(2, new SharpDX.Mathematics.Interop.RawVector4(0, 0, -1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0)));
                m_rd.mcrob(3, new SharpDX.Mathematics.Interop.RawVector4(0, 0, 1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0)));

                m_rd.mcrob(4, new SharpDX.Mathematics.Interop.RawVector4(0, -1f, 0, (float)(m_view3D.m_dimensions.m_dHeight / 2.0)));
                m_rd.mcrob(5, new SharpDX.Mathematics.Interop.RawVector4(0, 1f, 0, (float)(m_view3D.m_dimensions.m_dHeight / 2.0)));

                // Bits 0 to 5 enable all six planes, a mask of 63; without clipping the mask is 0.
                var flagClipPlanes1 = (1 << 0) | (1 << 1) | (1 << 2) | (1 << 3) | (1 << 4) | (1 << 5);
                m_rd.mcrom(tcwse.ejasv, flagClipPlanes1);
            }
            else
            {
                m_rd.mcrom(tcwse.ejasv, 0);
            }

            List<tcwui> listBeforeSeriesMeshModels = null;
            m_rd.mcrom(tcwse.ejask, true);

            // Mesh models run in two phases around qbuai. The list allocated first is replaced by
            // qbuai's out value, which becomes the stored oapij.
            if (_featureNumbers[3] > 0)
            {
                qbuaq(MeshModelRenderingOrder.BeforeSeries);

                listBeforeSeriesMeshModels = new List<tcwui>();
                qbuai(out listBeforeSeriesMeshModels, iOfSurfaceSeriesMaxStepCount, iOfDirectionalLightCount, iOfPointLightCount);

                qbuaq(MeshModelRenderingOrder.AfterSeries);
                m_rd.mcrom(tcwse.ejaqw, tcwso.fijfy);
            }

            // Ambient is white at the top and black at the bottom, and specular is white, applied
            // only when mcrho reports true.
            if (m_rd.mcrho())
            {
                m_rd.mcrhy("AmbientColorTop", new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1));

                m_rd.mcrhy("AmbientColorBottom", new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 1));

                m_rd.mcrhy("SpecularMaterialCoefficient", new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1));

                m_rd.mcrhl();
            }

            m_rd.mcrqf(rectPrevious2);

            m_rd.mcroc(rectPrevious2);
            m_view3D.kisok();

            m_rd.mcrov(m_view3D.m_camera.nvjoz);

            if (_featureNumbers[3] > 0)
            {
                m_rd.mcrom(tcwse.ejask, true);
                qbtzc();
                qbtze();
            }

            // Clip planes are turned off before the front wall so it is not cut by the axis-range
            // planes.
            if (oapig)
            {
                m_rd.mcrom(tcwse.ejasv, 0);
            }

            m_rd.mcrom(tcwse.ejask, true);

            // Render front wall

            qbtzn(true);

            if (_featureNumbers[3] > 0)
            {
                qbtza();
            }

            // State saved in rectPrevious is restored and the rectangle cleared before the
            // orientation arrows, then rectPrevious2 is reapplied for the title.
            m_rd.mcrom(tcwse.ejaqw, tcwso.fijfx);
            // Restore 3D Dimension Space
            m_rd.mcrqf(rectPrevious);
            m_rd.mcroc(RectangleRD.Empty);

            // Rendering Axes Orientation Arrows

            if (m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
            {
                qbtyz();
            }

            m_rd.mcrqf(rectPrevious2);
            m_rd.mcroc(rectPrevious2);
            m_view3D.kisok();

            // Render title
            m_rd.mcrom(tcwse.ejare, tcwsg.dpajl);

            // The title is drawn only when feature slot 16 is positive.
            if (_featureNumbers[16] > 0)  // title
            {
                qbuad();
            }

            // Use the origiinal simple bounds.
            m_rd.mcrqf(rectPrevious);

            // These fields carry this frame's rectangles, mesh list, wall list and bounds into
            // qbtyx, which disposes the mesh list.
            oapih = rectPrevious2;
            oapii = rectPrevious;
            oapij = listBeforeSeriesMeshModels;
            oapik = listWalls;
            oapil = bounds;

            m_rd.mcrga();

            // When oapcg is false the stored state is replayed at once through qbtyx.
            if (!oapcg)
            {
                qbtyx();
            }

            if (m_rd != null && m_rd.mcrle() && m_view3D != null && oapib)
            {
                PointFloat pntTmp = new PointFloat(oapef.X, oapef.Y);
                // The cursor gets the directional and point light counts before qbtys positions
                // it, this time without view adjustment.
                m_view3D.m_dataCursor.toqez(0, iOfDirectionalLightCount, iOfPointLightCount);
                qbtys(m_view3D.m_dataCursor, pntTmp);
            }

            m_view3D.kisok();

            m_view3D.sdrlo();
        }
    }
}
