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
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;


namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        public void HighqualityFontConflictCheck()
        {
            // The warning fires only when high-quality fonts, a fully transparent background
            // colour and DirectX 11 all coincide.
            if (m_renderOptions != null
                && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High
                && m_fillBackground != null
                && m_fillBackground.m_color.A == 0
                && m_iDirectXVersion == 11)
            {
                // Reported once per conflicting state; the flag is cleared in the else branch so
                // the warning can appear again if the conflict returns after being resolved.
                if (!m_bHighQualityFontBackgroundAlphaInvalidPropMsgGiven)
                {
                    ReportChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, gtbbp.ljpln(44763), string.Empty, false, null);
                    m_bHighQualityFontBackgroundAlphaInvalidPropMsgGiven = true;
                }
            }
            else
            {
                m_bHighQualityFontBackgroundAlphaInvalidPropMsgGiven = false;
            }
        }


        #region Methods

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
        void UpdateRectangle()
        {
            m_rectGraph = new ElvaRo.RenderingDefinitions.RectangleRD(((float)m_viewXY.m_iMarginLeft), ((float)m_viewXY.m_iMarginTop), ((float)(m_iChartWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginLeft)), ((float)(m_iChartHeight - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom)));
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

                        double dir2 = 0;
                        double teta = 0;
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

        /// <summary>
        /// Returns the title colour for known series types, the XY series colour for XY series, and
        /// defColor for anything else, including null.
        /// </summary>
        private ElvaRo.RenderingDefinitions.ColorRD GetSeriesColor(object series, ElvaRo.RenderingDefinitions.ColorRD defColor)
        {
            if (series is SeriesBaseXY)
            {
                return (series as SeriesBaseXY).GetToneColor();
            }

            if (series is BarSeries3D)
            {
                return (series as BarSeries3D).m_title.m_color;
            }

            if (series is PointLineSeries3D)
            {
                return (series as PointLineSeries3D).m_title.m_color;
            }

            if (series is SurfaceSeries3DBase)
            {
                return (series as SurfaceSeries3DBase).m_title.m_color;
            }

            if (series is PersistentSeriesRenderingIntensityLayer)
            {
                return (series as PersistentSeriesRenderingIntensityLayer).m_titleItem.natja;
            }

            return defColor;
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

        internal void ClearMarkerData()
        {
            if (m_view3D != null)
                m_view3D.InvalidateDrawData(false);

            if (m_viewPie3D != null)
                m_viewPie3D.wsnvp();

            if (m_viewXY != null)
                m_viewXY.InvalidateDrawData(false);

            if (m_viewPolar != null)
                m_viewPolar.InvalidateDrawData(false);

            if (m_viewSmith != null)
                m_viewSmith.InvalidateDrawData(false);
        }

        /// <summary>
        /// Returns false only when there are no handlers or no chart object. With events-after-draw
        /// enabled the call is queued under a lock; otherwise each handler runs in turn.
        /// </summary>
        internal bool RaiseChartEvent(Delegate dels, object[] par)
        {
            if (dels == null) return false;
            if (lmtbt == null) return false;

            if (m_chartOptions != null
                 && m_chartOptions.m_bRaiseEventsAfterDraw && m_qDelegateEventsAfterDraw != null)
            {
                lock (m_qDelegateEventsAfterDraw)
                {
                    m_qDelegateEventsAfterDraw.Enqueue(new DelegateListEntry(dels, par));
                }
            }
            else
            {
                Delegate[] arr = dels.GetInvocationList();
                int num_dels = 0;
                if (arr != null)
                    num_dels = arr.Length;
                for (int i = 0; i < num_dels; i++)
                {
                    try
                    {
                        // Handlers are invoked one by one so an exception in one is reported and
                        // the rest still run; only TargetInvocationException is caught.
                        MethodInfo method = arr[i].Method;
                        object target = arr[i].Target;
                        if (method != null && method.IsStatic)
                        {
                            method.Invoke(null, par);
                        }
                        else if (method == null || target == null)
                        {
                            ReportChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, gtbbp.ljpln(44641), gtbbp.ljpln(44611), new StackTrace().ToString(), false, null);
                        }
                        else
                        {
                            method.Invoke(target, par);
                        }
                    }
                    catch (TargetInvocationException)
                    {
                        ReportChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, gtbbp.ljpln(45537), gtbbp.ljpln(45365), new StackTrace().ToString(), false, null);
                    }
                }

            }
            return true;
        }

        void CreateInitialScene()
        {
            if (m_rd == null) return;
            // Draws one short black line strip of three points.
            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[3];
            points[0].X = 200;
            points[0].Y = 200f;
            points[1].X = 202;
            points[1].Y = 200f;
            points[2].X = 202;
            points[2].Y = 202;
            m_rd.DrawPolyLine(points, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, global::ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded);
        }

        void AddPointValueTipToCollection(string strText)
        {
            if (_licensingNag == null)
            {
                _licensingNag = new Nags.LicensingNag();
            }
            _licensingNag._label.m_strText = strText;
            _licensingNag._label.m_pnLocation.m_dX = m_iChartWidth / 2d;
            _licensingNag._label.m_pnLocation.m_dY = m_iChartHeight / 2d;
            AddLogicalToRenderingList(_licensingNag._label);
        }

        void AddMemoryUsageNoticeToCollection()
        {
            if (_evaluationNag == null)
            {
                _evaluationNag = new Nags.EvaluationNag(this);
            }

            _evaluationNag._label.m_pnLocation.m_dX = m_iChartWidth / 2d;
            _evaluationNag._label.m_pnLocation.m_dY = m_iChartHeight / 2d;

            if (IsDesignMode())
            {
                // In design mode both bitmap dimension values of the notice are halved; each call
                // halves them again.
                _evaluationNag._label.m_fill.Bitmap.m_iImageHeight = _evaluationNag._label.m_fill.Bitmap.m_iImageHeight / 2;
                _evaluationNag._label.m_fill.Bitmap.m_iImageWidth = _evaluationNag._label.m_fill.Bitmap.m_iImageWidth / 2;
            }

            AddLogicalToRenderingList(_evaluationNag._label);
        }

        void AddStatisticsOverlayToCollection(string strTextStatisticsHeader, bool bUsePerfChart)
        {
            if (_trialTimeAllmostOverNag == null)
            {
                _trialTimeAllmostOverNag = new Nags.TrialTimeAllmostOverNag(this, strTextStatisticsHeader, bUsePerfChart);
            }

            // Places the overlay 10 px inside the right and bottom margins, measured to its
            // centre, then converts the pixels through DIPs scaled by the DPI factor.
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip((m_iChartWidth - lmtbt.m_iMarginRight - _trialTimeAllmostOverNag._label.m_size.m_dWidth / 2.0 - 10.0), true);
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip((m_iChartHeight - lmtbt.m_iMarginBottom - _trialTimeAllmostOverNag._label.m_size.m_dHeight / 2.0 - 10.0), true);

            AddLogicalToRenderingList(_trialTimeAllmostOverNag._label);
        }

        void AddPrerelease3DSupportNoticeToCollection()
        {
            if (_academicNag == null)
            {
                _academicNag = new Nags.AcademicNag(this);
            }
            _academicNag._label.m_pnLocation.m_dX = m_iChartWidth / 2d;
            _academicNag._label.m_pnLocation.m_dY = m_iChartHeight / 2d;
            AddLogicalToRenderingList(_academicNag._label);
        }

        private void AddLicenseNoticeToCollection()
        {
            if (_subscriptionExpiredNag == null)
            {
                _subscriptionExpiredNag = new Nags.SubscriptionEndedNag(this);
            }
            // Anchored so the notice's bottom-right corner meets the chart's bottom-right corner.
            _subscriptionExpiredNag._label.m_pnLocation.m_dX = m_iChartWidth - _subscriptionExpiredNag._label.m_size.m_dWidth / 2d;
            _subscriptionExpiredNag._label.m_pnLocation.m_dY = m_iChartHeight - _subscriptionExpiredNag._label.m_size.m_dHeight / 2d;
            AddLogicalToRenderingList(_subscriptionExpiredNag._label);
        }

        private void GetD2DDriverDescription()
        {
            RenderDeviceInfo deviceInfo = GetRenderDeviceInfo();
            m_szRenderDeviceAndD2D10DriverAndDeviceInfo = deviceInfo.Description + gtbbp.ljpln(45423) + deviceInfo.EngineName + gtbbp.ljpln(45399) + deviceInfo.RenderDeviceFeatureLevel.ToString();
            if (!deviceInfo.D2Dv11Supported)
            {
                m_szRenderDeviceAndD2D10DriverAndDeviceInfo += gtbbp.ljpln(45380);
            }
        }
        /// <summary>
        /// Clears the hint, then sets one when hints are shown: a missing view, no polar axes, no
        /// XY axes at all, or only one axis kind missing. Each case ends at the first match.
        /// </summary>
        internal void UpdateHintAndStatisticsCollection()
        {
            #region Statistics

            if (m_chartOptions != null)
            {
                m_strHint = "";
                if (m_chartOptions.m_ShowHints == HintsVisible.Always || (m_chartOptions.m_ShowHints == HintsVisible.DesignTime && IsDesignMode()))
                {
                    if ((object)lmtbt is ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar)
                    {
                        if (m_viewPolar == null)
                        {
                            m_strHint = gtbbp.ljpln(45244);
                            return;
                        }
                        var viewPolar = (object)lmtbt as ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar;
                        var numPolarAxes = viewPolar.m_listAxesPolar != null ? viewPolar.m_listAxesPolar.Count : 0;
                        if (numPolarAxes == 0)
                        {
                            m_strHint = gtbbp.ljpln(45231);
                            return;
                        }
                    }
                    else if ((object)lmtbt is ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY)
                    {
                        if (m_viewXY == null)
                        {
                            m_strHint = gtbbp.ljpln(45310);
                            return;
                        }

                        var viewXY = (object)lmtbt as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
                        var noXAxes = viewXY.m_listXAxes != null ? viewXY.m_listXAxes.Count : 0;
                        var noYAxes = viewXY.m_listYAxes != null ? viewXY.m_listYAxes.Count : 0;

                        if (noXAxes == 0 || noYAxes == 0)
                        {
                            if (noXAxes == 0 && noYAxes == 0)
                            {
                                m_strHint = gtbbp.ljpln(45290);
                                return;
                            }

                            // When only one axis kind is missing, its name is inserted twice into
                            // the hint text.
                            string axType = noXAxes == 0 ? gtbbp.ljpln(45093) : gtbbp.ljpln(45095);
                            m_strHint = gtbbp.ljpln(45099) + axType + gtbbp.ljpln(45100) + axType + gtbbp.ljpln(45079);
                        }
                    }
                }
            }

            #endregion Statistics
        }
        #endregion Methods
    }
}
