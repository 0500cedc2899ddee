// Uncalled members of LanneRen.HintsAndNotices.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// they run on names no part declares (the background-rendering thread and disposal states BGRenderingThreadState/BGDisposalState, bg_lock, StopBGRenderingThread, WaitForBackgroundRenderingInactive, DisposeChartResources, CompleteDisposal, m_backgroundResource; for the
// resize helpers: BaseControl, UpdateChartArea, m_overlayRenderer).
// Set_ChartSize_ProportionsToDataRatio, SetDpiValues (m_iDpiAwareness, dpi_x, DpiHelper.yhukn), both DrawGradient
// overloads (m_overlayRenderer, FillStyle, m_opacity, MathRoutines.npnzb) and ClearSeriesData (the views' wsnvw): called in no part, no twin in any part.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using System.Collections.Concurrent;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Returns early if already disposed or disposing, or when the dispatcher check says so. A
        /// temporary engine is swapped out so chart resources are freed against the original engine
        /// before the temporary one is disposed.
        /// </summary>
        internal void DisposeAndInvokeDisposal()
        {
            if (m_bDisposed) return;
            if (m_bDisposing) return;

            if (ChartTools.IsTimerEnabled(m_Dispatcher))
            {
                return;
            }

            // When the original engine is the current one, clearing the reference keeps it from
            // being treated as a separate engine to restore.
            if (m_OrgEngine == m_rd)
            {
                m_OrgEngine = null;
            }

            if (m_OrgEngine != null)
            {
                StopBGRenderingThread(false);

                ElvaRo.RenderingEngine.IRenderingEngine rd = m_rd;
                m_rd = m_OrgEngine;
                m_OrgEngine = null;

                DisposeChartResources(null);

                if (rd != null)
                {
                    rd.Dispose();
                }
            }

            // Under the lock a background thread still in the Invoking state is marked Invoked
            // before waiting for background rendering to become inactive.
            lock (bg_lock)
            {
                if (thread_state == BGRenderingThreadState.Invoking)
                {
                    thread_state = BGRenderingThreadState.Invoked;
                }
            }

            WaitForBackgroundRenderingInactive();

            if (disposalState == BGDisposalState.None)
            {
                return;
            }

            // The rest of disposal is posted to the UI thread, and the state is reset so it is
            // posted only once.
            this.BeginInvoke(new MethodInvoker(CompleteDisposal));
            disposalState = BGDisposalState.None;
        }

            void UpdateSizes()
        {
            m_iChartWidth = (int)BaseControl.Width;
            m_iChartHeight = (int)BaseControl.Height;
            m_iChartWidthPx = m_iChartWidth;
            m_iChartHeightPx = m_iChartHeight;
            UpdateChartArea();
        }

        void SetMarginLeftTopRightBottom()
        {
            // The flag is OR-ed so a size change recorded earlier in the same cycle is not lost;
            // it only becomes true when the pixel size differs from the current chart size before
            // they are synchronised below.
            m_bChartSizeChanged |= m_iChartWidthPx != m_iChartWidth || m_iChartHeightPx != m_iChartHeight;
            m_iChartWidthPx = m_iChartWidth;
            m_iChartHeightPx = m_iChartHeight;

            // Right and Bottom store the rectangle's edge coordinates, not distances from the
            // control's edges, so these margins are not the same quantity as the ones
            // UpdateRectangle reads.
            m_viewXY.m_iMarginLeft = (int)m_rectGraph.Left;
            m_viewXY.m_iMarginTop = (int)m_rectGraph.Top;
            m_viewXY.m_iMarginRight = (int)m_rectGraph.Right;
            m_viewXY.m_iMarginBottom = (int)m_rectGraph.Bottom;
            // The overlay transform is reset and its region set to empty so nothing drawn for the
            // old layout carries over into the new margins.
            if (m_overlayRenderer != null)
            {
                if (m_overlayRenderer.hjsyz != null)
                {
                    m_overlayRenderer.hjsyz.ResetTransform();
                }
                m_overlayRenderer.dycla(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            }
            UpdateChartArea();
        }

        /// <summary>
        /// DPI values are refreshed before the size is stored; the fractional part of each
        /// dimension is truncated, e.g. 640.9 becomes 640.
        /// </summary>
        internal void Set_ChartSize_ProportionsToDataRatio(double width, double height)
        {
            SetDpiValues();
            m_iChartWidth = (int)width;
            m_iChartHeight = (int)height;
        }

        /// <summary>
        /// When no rendering engine exists yet the new DPI factors cannot be pushed to it, so a
        /// pending flag is set for them to be applied later.
        /// </summary>
        internal void SetDpiValues()
        {
            DpiHelper.DpiAware = m_iDpiAwareness;
            DpiHelper.yhukn();
            dpi_x = DpiHelper.DpiXFactor;
            m_fDPIYCoeff = DpiHelper.DpiYFactor;
            if (m_rd != null)
            {
                m_rd.SetDpiFactor(dpi_x, m_fDPIYCoeff, m_iDpiAwareness);
            }
            else
            {
                m_bDpiUpdatePending = true;
            }
        }

        /// <summary>
        /// Draws a gradient fill of rect. With IsDropShadow the shadow brush is built and drawn on
        /// the overlay renderer and the method returns before the null check on bf, so bf must not
        /// be null in that mode.
        /// </summary>
        internal void DrawGradient(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.RenderingDefinitions.PointFloat focusPoint, double angle, Fill bf, bool bPeripheralFocus, bool bSizeTariConvert, bool IsDropShadow = false)
        {
            if (IsDropShadow)
            {
                var center = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
                var shadowWidth = rect.Width;
                var shadowHeight = rect.Height;

                var point = focusPoint;
                // Offset of the focus from the rectangle centre in pixels; focus coordinates are
                // fractions of the size. E.g. width 100 with focus X 0.3 gives (0.5 - 0.3) * 100 =
                // 20 px.
                var p2 = new ElvaRo.RenderingDefinitions.PointFloat((0.5f - focusPoint.X) * shadowWidth, (focusPoint.Y - 0.5f) * shadowHeight);
                var rotatedVec = MathRoutines.Rotate(new PointFloat(p2.X, p2.Y), -MathRoutines.DegreesAsRadians(-angle));
                // The rotated offset is truncated to whole pixels; Y is subtracted because the
                // offset treats up as positive while screen Y grows downward.
                center.X += (int)rotatedVec.X;
                center.Y -= (int)rotatedVec.Y;

                var focus = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi dshadow = null;

                var dir = bf.m_dGradientDirection % 360;

                double teta;
                teta = (((angle % 360.0) + dir) % 360.0);

                if (bPeripheralFocus)
                {
                    // An axis-aligned angle with a centred focus can use the simpler
                    // rectangle-based brush; any other combination needs the focus-and-centre
                    // form.
                    if (angle % 90 == 0 && point.X == 0.5 && point.Y == 0.5)
                    {
                        // A Solid fill passes its first colour as both end colours, giving a
                        // uniform shadow.
                        dshadow = m_overlayRenderer.dyckt(rect, angle, bf.m_color, ((bf.m_enumGradientFillType == GradientFill.Solid) ? bf.m_color : bf.m_colorGradient), teta);
                    }
                    else
                    {
                        dshadow = m_overlayRenderer.dycku(focus, center, shadowWidth, shadowHeight, (float)angle, bf.m_color, ((bf.m_enumGradientFillType == GradientFill.Solid) ? bf.m_color : bf.m_colorGradient));
                    }
                }
                else
                {
                    dshadow = m_overlayRenderer.dyckt(rect, 0, bf.m_color, ((bf.m_enumGradientFillType == GradientFill.Solid) ? bf.m_color : bf.m_colorGradient), teta);
                }
                m_overlayRenderer.dyckj(dshadow, true);

                return;
            }


            if (bf == null) return;
            if (bf.m_enumStyle == FillStyle.None) return;


            float rectW = rect.Width;
            float rectH = rect.Height;

            ElvaRo.RenderingDefinitions.PointFloat focus1 = focusPoint;
            ElvaRo.RenderingDefinitions.PointFloat center1;
            ElvaRo.RenderingDefinitions.PointFloat p21;
            ElvaRo.RenderingDefinitions.PointFloat[] pointsYxzc;

            ElvaRo.RenderingDefinitions.RectangleRD rectq;

            // The size-conversion pass first renders a mask brush into a separate target, sets
            // opacity and applies it, and must be closed by the matching call at the end of the
            // method.
            if (bSizeTariConvert)
            {
                center1 = new global::ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
                p21 = new global::ElvaRo.RenderingDefinitions.PointFloat((0.5f - focusPoint.X) * rectW, (focusPoint.Y - 0.5f) * rectH);
                var rotatedVec = MathRoutines.npnzb(new ElvaRo.RenderingDefinitions.PointFloat(p21.X, p21.Y), MathRoutines.DegreesAsRadians(angle));
                center1.X += (int)rotatedVec.X;
                center1.Y -= (int)rotatedVec.Y;

                var focus = new global::ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                if (bPeripheralFocus)
                {
                    if ((((angle % 90) == 0) && focus1.X == 0.5) && focus1.Y == 0.5)
                    {
                        m_rd.MakeRectangle(rect, angle, global::ElvaRo.RenderingDefinitions.ColorRD.White, global::ElvaRo.RenderingDefinitions.ColorRD.White, ref bf.m_brushGradient);
                    }
                    else
                    {
                        m_rd.MakeRectangle(focus, center1, rectW, rectH, (float)angle, global::ElvaRo.RenderingDefinitions.ColorRD.White, global::ElvaRo.RenderingDefinitions.ColorRD.White, ref bf.m_brushGradient);
                    }
                }
                else
                {
                    // Named maxSize but holds the smaller side, so the radial fill fits inside the
                    // rectangle.
                    var maxSize = (rectW < rectH) ? rectW : rectH;
                    if (bf.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        // Multiplying by the square root of 2 plus one pixel makes the stretched
                        // ellipse reach the corners; e.g. 100 becomes about 142.4.
                        rectW = (float)(rectW * Math.Sqrt(2)) + 1;
                        rectH = (float)(rectH * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(
                            center1, 0, 2 * Math.PI,
                            MathRoutines.DegreesAsRadians(angle),
                            rectW, rectH,
                            bf.m_color, bf.m_colorGradient,
                            maxSize, ref bf.m_brushGradient);
                    }
                    else
                    {
                        pointsYxzc = null;
                        rectq = new ElvaRo.RenderingDefinitions.RectangleRD();

                        m_rd.MakeCircleSectorDrawData(
                            center1, 0, 2 * Math.PI,
                            0, 0,
                            maxSize / 2f,
                            bf.m_color, bf.m_colorGradient,
                            maxSize / 2f + 1,
                            ref pointsYxzc, ref rectq,
                            ref bf.m_brushGradient);
                    }
                }

                m_rd.ClearStencil(m_opacity, 0);
                m_rd.DrawDataAsStencil(bf.m_brushGradient);
            }

            var width = rect.Width;
            var height = rect.Height;

            center1 = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + width / 2f, rect.Y + height / 2f);

            switch (bf.m_enumGradientFillType)
            {
                case GradientFill.Linear:
                case GradientFill.Radial:
                case GradientFill.RadialStretched:
                case GradientFill.Cylindrical:
                    {
                        var p2 = new ElvaRo.RenderingDefinitions.PointFloat((0.5f - focusPoint.X) * rectW, (focusPoint.Y - 0.5f) * rectH);
                        var rotatedVec = MathRoutines.npnzb(new ElvaRo.RenderingDefinitions.PointFloat(p2.X, p2.Y), MathRoutines.DegreesAsRadians(angle));
                        center1.X += (int)rotatedVec.X;
                        center1.Y -= (int)rotatedVec.Y;

                        // After the centre has been shifted by the focus offset, the brush focus
                        // is reset to the centre so the offset is not applied twice.
                        focusPoint.X = 0.5f;
                        focusPoint.Y = 0.5f;

                        double dir2 = bf.m_dGradientDirection % 360;
                        double teta = (((angle % 360.0) + dir2) % 360.0);
                        if ((bf.m_enumGradientFillType == GradientFill.Cylindrical)
                            || (bf.m_enumGradientFillType == GradientFill.Linear))
                        {
                            if (bPeripheralFocus || (rect.Width != rect.Height))
                            {
                                dir2 = bf.m_dGradientDirection % 360;
                                teta = (((angle % 360.0) + dir2) % 360.0);

                                var tempWidth = rect.Width;
                                var tempHeight = rect.Height;

                                rectW = rect.Width;
                                rectH = rect.Height;

                                // A negative remainder from % is moved into 0..360, e.g. -30
                                // becomes 330.
                                if (dir2 < 0)
                                {
                                    dir2 += 360;
                                }

                                // The direction is folded into 0..90; for the 90..180 and 270..360
                                // quadrants width and height swap so the formula below still uses
                                // the correct sides.
                                if (dir2 > 90)
                                {
                                    if (dir2 <= 180)
                                    {
                                        var pRes = tempHeight;
                                        tempHeight = tempWidth;
                                        tempWidth = pRes;

                                        dir2 -= 90;
                                    }
                                    else if (dir2 <= 270)
                                    {
                                        dir2 -= 180;
                                    }
                                    else
                                    {
                                        var pRes = tempHeight;
                                        tempHeight = tempWidth;
                                        tempWidth = pRes;

                                        dir2 -= 270;
                                    }
                                }

                                dir2 = MathRoutines.DegreesAsRadians(dir2);

                                var sinDir = Math.Sin(dir2);
                                var cosDir = Math.Cos(dir2);

                                // Bounding box of the rotated rectangle so a linear or cylindrical
                                // gradient covers every corner. E.g. 100 x 50 at 30 degrees:
                                // ceil(100*0.866 + 50*0.5) = 112 wide and ceil(100*0.5 + 50*0.866)
                                // = 94 high.
                                width = (int)Math.Ceiling(tempWidth * cosDir + tempHeight * sinDir);
                                height = (int)Math.Ceiling(tempWidth * sinDir + tempHeight * cosDir);
                            }
                        }

                        if (bf.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            // The cylindrical brush is given the second colour at both ends and
                            // the first in the middle.
                            m_rd.MakeCylinder(new global::ElvaRo.RenderingDefinitions.PointFloat(focusPoint.X, focusPoint.Y), center1, width, height, (float)teta, bf.m_colorGradient, bf.m_color, bf.m_colorGradient, ref bf.m_brush);
                        }
                        else if (bf.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(new global::ElvaRo.RenderingDefinitions.PointFloat(focusPoint.X, focusPoint.Y), center1, width, height, (float)teta, bf.m_color, bf.m_colorGradient, ref bf.m_brush);
                        }
                        else
                        {
                            var maxSize = (rectW < rectH) ? rectW : rectH;
                            if (bPeripheralFocus)
                            {
                                // With peripheral focus the radius uses the diagonal plus 2 px, so
                                // the radial gradient reaches the corners; e.g. 30 x 40 gives 52.
                                maxSize = (int)Math.Sqrt(rectW * rectW + rectH * rectH) + 2;
                            }

                            if (bf.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                rectW = (int)(rectW * Math.Sqrt(2)) + 1;
                                rectH = (int)(rectH * Math.Sqrt(2)) + 1;
                                m_rd.MakeEllipseSectorDrawData(
                                    center1, 0, 2 * Math.PI,
                                    MathRoutines.DegreesAsRadians(angle),
                                    rectW, rectH,
                                    bf.m_color, bf.m_colorGradient,
                                    maxSize, ref bf.m_brush);
                            }
                            else
                            {
                                pointsYxzc = null;
                                rectq = new global::ElvaRo.RenderingDefinitions.RectangleRD();

                                m_rd.MakeCircleSectorDrawData(
                                    center1, 0, 2 * Math.PI,
                                    0, 0,
                                    maxSize / 2f,
                                    bf.m_color, bf.m_colorGradient,
                                    maxSize / 2f + 1,
                                    ref pointsYxzc, ref rectq,
                                    ref bf.m_brush);
                            }
                        }
                        break;
                    }
                case GradientFill.Solid:
                    {
                        // A Solid fill uses the same colour at both ends; the rectangle form is
                        // only valid for an axis-aligned angle with a centred focus.
                        if ((angle % 90) == 0 && focus1.X == 0.5 && focus1.Y == 0.5)
                        {
                            m_rd.MakeRectangle(rect, angle, bf.m_color, bf.m_color, ref bf.m_brush);
                        }
                        else
                        {
                            m_rd.MakeRectangle(new global::ElvaRo.RenderingDefinitions.PointFloat(focusPoint.X, focusPoint.Y), center1, rectW, rectH, (float)angle, bf.m_color, bf.m_color, ref bf.m_brush);
                        }
                        break;
                    }
            }

            if (bf.m_brush != null)
            {
                m_rd.DrawWithDrawData(bf.m_brush);
            }

            // Closes the mask pass opened at the start of the method; both must stay paired.
            if (bSizeTariConvert)
            {
                m_rd.DisableLights();
            }
        }

        /// <summary>
        /// Same drawing as the focus-point overload but always centred; bRadial takes the role of
        /// peripheral focus.
        /// </summary>
        internal void DrawGradient(ElvaRo.RenderingDefinitions.RectangleRD rect, double angle, Fill bf, bool bRadial, bool bSizeTariConvert)
        {
            if (bf == null) return;
            if (bf.m_enumStyle == FillStyle.None) return;

            float width;
            float height;

            double dir;
            double teta;

            float sizeTariW;
            float sizeTariH;
            float rectW = rect.Width;
            float rectH = rect.Height;

            ElvaRo.RenderingDefinitions.PointFloat focus;
            ElvaRo.RenderingDefinitions.PointFloat center;

            ElvaRo.RenderingDefinitions.RectangleRD rectq;

            if (bSizeTariConvert)
            {

                center = new global::ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
                focus = new global::ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                if (bRadial)
                {
                    if ((angle % 90) == 0)
                    {
                        m_rd.MakeRectangle(rect, angle, global::ElvaRo.RenderingDefinitions.ColorRD.White, global::ElvaRo.RenderingDefinitions.ColorRD.White, ref bf.m_brushGradient);
                    }
                    else
                    {
                        m_rd.MakeRectangle(focus, center, rectW, rectH, (float)angle, global::ElvaRo.RenderingDefinitions.ColorRD.White, global::ElvaRo.RenderingDefinitions.ColorRD.White, ref bf.m_brushGradient);
                    }
                }
                else
                {
                    var maxSize = (rectW < rectH) ? rectW : rectH;
                    if (bf.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        rectW = (float)(rectW * Math.Sqrt(2)) + 1;
                        rectH = (float)(rectH * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(
                            center, 0, 2 * Math.PI,
                            MathRoutines.DegreesAsRadians(angle),
                            rectW, rectH,
                            bf.m_color, bf.m_colorGradient,
                            maxSize, ref bf.m_brushGradient);
                    }
                    else
                    {
                        ElvaRo.RenderingDefinitions.PointFloat[] pointsYxzc = null;
                        rectq = new ElvaRo.RenderingDefinitions.RectangleRD();

                        m_rd.MakeCircleSectorDrawData(
                            center, 0, 2 * Math.PI,
                            0, 0,
                            maxSize / 2f,
                            bf.m_color, bf.m_colorGradient,
                            maxSize / 2f + 1,
                            ref pointsYxzc, ref rectq,
                            ref bf.m_brushGradient);
                    }
                }

                m_rd.ClearStencil(m_opacity, 0);
                m_rd.DrawDataAsStencil(bf.m_brushGradient);
            }

            sizeTariW = rect.Width;
            sizeTariH = rect.Height;
            rectW = rect.Width;
            rectH = rect.Height;
            width = sizeTariW;
            height = sizeTariH;


            center = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + width / 2f, rect.Y + height / 2f);

            dir = bf.m_dGradientDirection % 360;
            teta = (((angle % 360.0) + dir) % 360.0);

            // The bounding box is only enlarged for radial mode or non-square rectangles;
            // otherwise width and height stay the rectangle's size.
            if (bRadial || rect.Width != rect.Height)
            {
                if (dir < 0)
                {
                    dir += 360;
                }

                if (dir > 90)
                {
                    if (dir <= 180)
                    {
                        var pRes = sizeTariH;
                        sizeTariH = sizeTariW;
                        sizeTariW = pRes;

                        dir -= 90;
                    }
                    else if (dir <= 270)
                    {
                        dir -= 180;
                    }
                    else
                    {
                        var pRes = sizeTariH;
                        sizeTariH = sizeTariW;
                        sizeTariW = pRes;

                        dir -= 270;
                    }
                }

                dir = MathRoutines.DegreesAsRadians(dir);
                var sinDir = Math.Sin(dir);
                var cosDir = Math.Cos(dir);
                width = (int)Math.Ceiling(sizeTariW * cosDir + sizeTariH * sinDir);
                height = (int)Math.Ceiling(sizeTariW * sinDir + sizeTariH * cosDir);
            }
            else
            {
                dir = MathRoutines.DegreesAsRadians(dir);
            }

            switch (bf.m_enumGradientFillType)
            {
                case GradientFill.Linear:
                case GradientFill.Radial:
                case GradientFill.RadialStretched:
                case GradientFill.Cylindrical:
                    {
                        var temp = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                        if (bf.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            m_rd.MakeCylinder(temp, center, width, height, (float)teta, bf.m_colorGradient, bf.m_color, bf.m_colorGradient, ref bf.m_brush);
                        }
                        else if (bf.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(temp, center, width, height, (float)teta, bf.m_color, bf.m_colorGradient, ref bf.m_brush);
                        }
                        else
                        {
                            var maxSize = (rectW < rectH) ? rectW : rectH;
                            if (bRadial)
                            {
                                maxSize = (int)Math.Sqrt(rectW * rectW + rectH * rectH) + 2;
                            }

                            if (bf.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                rectW = (int)(rectW * Math.Sqrt(2)) + 1;
                                rectH = (int)(rectH * Math.Sqrt(2)) + 1;
                                m_rd.MakeEllipseSectorDrawData(
                                    center, 0, 2 * Math.PI,
                                    MathRoutines.DegreesAsRadians(angle),
                                    rectW, rectH,
                                    bf.m_color, bf.m_colorGradient,
                                    maxSize, ref bf.m_brush);
                            }
                            else
                            {
                                ElvaRo.RenderingDefinitions.PointFloat[] points = null;
                                rectq = new ElvaRo.RenderingDefinitions.RectangleRD();

                                m_rd.MakeCircleSectorDrawData(
                                    center, 0, 2 * Math.PI,
                                    0, 0,
                                    maxSize / 2f,
                                    bf.m_color, bf.m_colorGradient,
                                    maxSize / 2f + 1,
                                    ref points, ref rectq,
                                    ref bf.m_brush);
                            }
                        }
                        break;
                    }
                case GradientFill.Solid:
                    {
                        if ((angle % 90) == 0)
                        {
                            m_rd.MakeRectangle(rect, angle, bf.m_color, bf.m_color, ref bf.m_brush);
                        }
                        else
                        {
                            var temp = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                            m_rd.MakeRectangle(temp, center, rectW, rectH, (float)angle, bf.m_color, bf.m_color, ref bf.m_brush);
                        }
                        break;
                    }
            }

            if (bf.m_brush != null)
            {
                m_rd.DrawWithDrawData(bf.m_brush);
            }

            if (bSizeTariConvert)
            {
                m_rd.DisableLights();
            }
        }

        private void ClearSeriesData()
        {
            if (m_viewXY != null)
                m_viewXY.wsnvw();

            if (m_view3D != null)
                m_view3D.wsnvw();

            if (m_viewPolar != null)
                m_viewPolar.wsnvw();

            if (m_viewSmith != null)
                m_viewSmith.wsnvw();
        }

}
}
