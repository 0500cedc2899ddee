/*
 * Provides helper routines for a WPF chart control: wrap-aware tick timing, frame-interval
 * limiting from license state, an on-canvas engine error text, a one-shot font warning, DPI
 * scaling of the client size, and saving and restoring layout state around print rendering.
 * DrawColoredFill builds solid or gradient fill geometry through the rendering device m_rd and
 * caches it in the Fill object's draw-data fields; when asked, it first writes the shape into the
 * stencil so the fill is masked to it, then releases the stencil. Legend boxes in the XY view are
 * placed in two steps. CalculateLegendBoxLocation anchors graph-relative boxes to a segment using
 * the top and bottom helpers, and ApplyLegendBoxXYVerticalAlignment lines up boxes in the side
 * margins horizontally. RestoreRenderingProperties puts back the margins that
 * SaveRenderingProperties stored, so Save has to run first.
 */
using SolidGradient = ElvaRo.WPF.BindableCharting.RectFillStyle; // Fill.m_enumStyle's type (None = no fill)
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;

using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Serialization;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

using ElvaRo.Common;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines;

using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Font = System.Drawing.Font;
using FontFamily = System.Drawing.FontFamily;
using FontStyle = System.Drawing.FontStyle;
using FontWeight = System.Windows.FontWeight;
using Image = System.Windows.Controls.Image;
using Panel = System.Windows.Controls.Panel;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Visibility = System.Windows.Visibility;
using Path = System.IO.Path;
using PixelFormat = System.Windows.Media.PixelFormat;
using SolidBrush = System.Windows.Media.SolidColorBrush;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IChartNode, IChartNodeInt, IWeakEventListener, IDisposable
    {
        #region Support functions

        /// <summary>
        /// Retrieves the number of milliseconds that have elapsed
        /// since the system was started.
        /// </summary>
        private int GetTickCount()
        {
            // Environment.TickCount counts milliseconds as a signed int and wraps from
            // Int32.MaxValue to Int32.MinValue after roughly 24.9 days, so differences between two
            // readings go through TickDifference.
            return Environment.TickCount;
        }

        /// <summary>
        /// Tick-count warp-around safe tick count difference calculation function.
        /// </summary>
        private int TickDifference(int endTick, int startTick)
        {
            // When both ticks have the same sign, plain subtraction cannot overflow. For example,
            // end 1500 and start 1000 give 500.
            if ((0 <= endTick && 0 <= startTick) || (endTick <= 0 && startTick <= 0))
            {
                return endTick - startTick;
            }
            else if (endTick < 0)
            {
                // A negative end with a non-negative start is treated as a wrap: the distance from
                // start up to Int32.MaxValue plus the distance of end above Int32.MinValue. For
                // example, start = MaxValue - 5 and end = MinValue + 4 give 5 + 4 = 9.
                return (endTick - Int32.MinValue) + (Int32.MaxValue - startTick);
            }
            // The remaining case is a non-negative end and a negative start, which uses plain
            // subtraction. For example, end 5 and start -5 give 10.
            return endTick - startTick;
        }


        /// <summary>
        ///
        /// </summary>
        /// <param name="alfErrorLevel">
        /// Error level returned by the AcquireLicenseFeatures() calculation.
        /// </param>
        /// <param name="licenseStatus">
        /// Status code, in which the licensing situation must be.
        /// </param>
        /// <param name="frameRateLicenseLimited">
        /// Is frame refresh rate limited due to license problems.
        /// </param>
        /// <param name="frameInterval">
        /// Chart specific wanted minimum frame interval (ms).
        /// </param>
        /// <param name="frLimitType">
        /// Frame rate limiter type.
        /// </param>
        private void UpdateFrameLimitValuesByLicenseState(int alfErrorLevel, int licenseStatus, ref bool frameRateLicenseLimited, ref int frameInterval, ref InternalEnums.FRLimitTypesInt frLimitType)
        {
            // The interval starts from the render options when they exist; otherwise the caller's
            // value passed by ref is kept.
            if (m_renderOptions != null)
            {
                frameInterval = m_renderOptions.FrameInterval;
            }

            // Only licenseStatus 1 combined with alfErrorLevel 2 applies the limit. Any other
            // combination leaves frLimitType and frameRateLicenseLimited exactly as the caller
            // passed them.
            if (licenseStatus == 1
                && alfErrorLevel == 2)
            {
                frLimitType = m_iLicenseProblemLimitType;
                // The license interval acts as a floor, so it can raise the interval but not lower
                // it. An option value of 10 ms with a license interval of 100 ms becomes 100; an
                // option value of 200 ms stays 200.
                if (frameInterval < m_iLicenseProblemFrameInterval)
                {
                    frameInterval = m_iLicenseProblemFrameInterval;
                }
                frameRateLicenseLimited = true;
            }
        }

        #endregion

        private void CheckVisualErrorReport()
        {
            // The error text appears only when the failure count is strictly above the limit. A
            // count equal to the limit takes the hide branch.
            if (m_iEngineInitFailCount > m_iEngineInitFailCountLimit)
            {
                // The TextBlock is created once; while failures persist, later calls neither
                // update its text nor add it again. If m_canvas is null at creation, the block is
                // not placed on any canvas, and later calls will not add it because the field is
                // already set.
                if (m_tbEngineError == null)
                {
                    m_tbEngineError = new System.Windows.Controls.TextBlock();
                    m_tbEngineError.Text = m_strEngineErrorMsg;
                    if (m_canvas != null)
                    {
                        m_canvas.Children.Add(m_tbEngineError);
                        Canvas.SetLeft(m_tbEngineError, 10.0);
                        Canvas.SetTop(m_tbEngineError, 10.0);
                    }
                    m_tbEngineError.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // At or below the failure limit, any error text shown earlier is removed.
                HideVisualErrorReport();
            }
        }

        private void HideVisualErrorReport()
        {
            // Clearing the field as well as removing the block lets the next over-limit
            // CheckVisualErrorReport create a new TextBlock carrying the current
            // m_strEngineErrorMsg.
            if (m_tbEngineError != null)
            {
                if (m_canvas != null)
                {
                    m_canvas.Children.Remove(m_tbEngineError);
                }
                m_tbEngineError = null;
            }
        }


        /// <summary>
        /// Check for font quality conflict: transparent background + DX11.
        /// Font rendering issue in DX
        /// </summary>
        public void HighqualityFontConflictCheck()
        {
            // The warning needs all of these at once: render options present, high-quality fonts,
            // a background fill whose colour alpha is 0, and m_iRenderEngine equal to
            // FeatureNumberViewPie3D.
            if (m_renderOptions != null && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High && m_fillBackground != null && m_fillBackground.m_color.A == 0 && this.m_iRenderEngine == FeatureNumberViewPie3D)
            {
                // m_bWarningCheckCounter latches so the message is sent once per conflict. The
                // else branch resets it, so the warning is raised again if the conflict clears and
                // then comes back.
                if (!m_bWarningCheckCounter)
                {
                    HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "With DX11 high quality fonts do not work if the background is fully transparent all the way through chart", "", false, null);
                    m_bWarningCheckCounter = true;
                }
            }
            else
            {
                m_bWarningCheckCounter = false;
            }
        }

        internal void UpdateClientSizeFromDPI(double width, double height)
        {
            UpdateDPI();
            // The size is scaled by the DPI factor and truncated to whole pixels. For example,
            // width 100.5 at factor 1.5 gives 150.75, stored as 150.
            m_iClientSizeW = (int)(width * m_fDPIXCoeff);
            m_iClientSizeH = (int)(height * m_fDPIYCoeff);
        }

        internal void UpdateDPI()
        {
            // The awareness flag is set before the system DPI is refreshed, and the factors are
            // read only after that refresh, so they follow the current m_bIsDPIAware.
            DpiHelper.DpiAware = m_bIsDPIAware;
            DpiHelper.UpdateDpiFromSystem();

            m_fDPIXCoeff = DpiHelper.DpiXFactor;
            m_fDPIYCoeff = DpiHelper.DpiYFactor;
            if (m_rd != null)
            {
                m_rd.SetDpiFactor(m_fDPIXCoeff, m_fDPIYCoeff, m_bIsDPIAware);
            }
            else
            {
                // When there is no rendering device yet, the flag records that the new factors
                // have not been handed to a device.
                m_bIsDPIAwarenessHasChanged = true;
            }
        }

        private void SetPrintRenderingProperties()
        {
            // The print rectangle's size becomes the client size, with any fractional part
            // truncated by the cast.
            m_iClientSizeW = (int)m_rectForVectorPrint.Width;
            m_iClientSizeH = (int)m_rectForVectorPrint.Height;
            // The resize size is set equal to the new client size before SizeChangedInt runs;
            // RestoreRenderingProperties later compares these two pairs.
            m_iResizeWidth = m_iClientSizeW;
            m_iResizeHeight = m_iClientSizeH;
            SizeChangedInt();
        }

        private void SaveRenderingProperties()
        {
            // The four margins are stored in m_formPadding as X = left, Y = top, Width = right and
            // Height = bottom, so the fields hold margins rather than a geometric rectangle.
            m_formPadding.X = m_viewXY.m_iMarginLeft;
            m_formPadding.Y = m_viewXY.m_iMarginTop;
            m_formPadding.Width = m_viewXY.m_iMarginRight;
            m_formPadding.Height = m_viewXY.m_iMarginBottom;
        }

        private void RestoreRenderingProperties()
        {
            // The OR keeps a resize that was already pending, and it also marks one when the
            // resize size and the client size disagree.
            m_bResizePending |=
                (m_iResizeWidth != m_iClientSizeW ||
                 m_iResizeHeight != m_iClientSizeH);
            m_iResizeWidth = m_iClientSizeW;
            m_iResizeHeight = m_iClientSizeH;

            // Left and Top are read here, while SaveRenderingProperties wrote X and Y; Width and
            // Height carry the right and bottom margins back.
            m_viewXY.m_iMarginLeft = (int)m_formPadding.Left;
            m_viewXY.m_iMarginTop = (int)m_formPadding.Top;
            m_viewXY.m_iMarginRight = (int)m_formPadding.Width;
            m_viewXY.m_iMarginBottom = (int)m_formPadding.Height;
            // The GDI device's transform and clip are reset so that neither carries over into
            // later drawing.
            if (m_rdGDI != null)
            {
                if (m_rdGDI.m_graphics != null)
                {
                    m_rdGDI.m_graphics.ResetTransform();
                }

                m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            }

            // SizeChangedInt runs last, after the sizes and margins have been restored.
            SizeChangedInt();
        }

        /// <summary>
        /// Draws the fill.
        /// </summary>
        internal void DrawColoredFill(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.RenderingDefinitions.PointFloat anchor, double objectAngle, Fill fill, bool bRectangle, bool enableStencil)
        {
            // A null fill or fill style None draws nothing and leaves the stencil untouched.
            if (fill == null || fill.m_enumStyle == SolidGradient.None)
            {
                return;
            }

            float w = rect.Width;
            float h = rect.Height;
            ElvaRo.RenderingDefinitions.PointFloat anchorStencil = anchor;

            if (enableStencil)
            {
                ElvaRo.RenderingDefinitions.PointFloat ctrStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat((rect.X + rect.Width / 2.0f), (rect.Y + rect.Height / 2.0f));

                //Anchor point considering state of the art angle.
                ElvaRo.RenderingDefinitions.PointFloat relPointStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat((0.5f - anchor.X) * w, (anchor.Y - 0.5f) * h);

                // This is the anchor offset from the rectangle centre, rotated by the object angle
                // given in degrees and converted to radians.
                ElvaRo.RenderingDefinitions.PointFloat relPointStencilRotated =
                    MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(relPointStencil.X, relPointStencil.Y), MathRoutines.DegreesAsRadians(objectAngle));

                // The rotated offset is truncated to whole pixels, and its Y is subtracted. For
                // example, anchor (0, 0.5) with w 100, h 40 and angle 0 gives offset (50, 0),
                // which moves the centre 50 px to the right.
                ctrStencil.X = ctrStencil.X + (int)relPointStencilRotated.X;
                ctrStencil.Y = ctrStencil.Y - (int)relPointStencilRotated.Y;
                ElvaRo.RenderingDefinitions.PointFloat anchorComponentStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                if (bRectangle)
                {
                    // The plain rectangle overload is used only for angles that are whole
                    // multiples of 90 (0, 90, -180 and so on) with a centred anchor. Every other
                    // case goes through the anchor-and-centre overload.
                    if ((objectAngle % 90 == 0) && anchor.X == 0.5 && anchor.Y == 0.5)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD rectStencil = rect;

                        m_rd.MakeRectangle(rectStencil, objectAngle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
                    }
                    else
                    {

                        // Because the centre has already been shifted by the anchor offset, the
                        // shape is built around it with a centred (0.5, 0.5) anchor.
                        m_rd.MakeRectangle(anchorComponentStencil, ctrStencil, w, h, (float)objectAngle, ColorRD.White, ColorRD.White,
                            ref fill.m_ddStencil);
                    }
                }
                else
                {
                    // Round shapes are sized from the smaller side of the rectangle.
                    float minDimension = w < h ? w : h;

                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        // Scaling both axes by √2 makes the ellipse pass through the rectangle's
                        // corners, so the stretched radial shape covers it. For example, w = 100
                        // gives 142. The fill step resets w and h to the rectangle size.
                        w = (float)(w * Math.Sqrt(2)) + 1;
                        h = (float)(h * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(ctrStencil, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                             w, h, fill.m_color, fill.m_colorGradient, minDimension, ref fill.m_ddStencil);
                    }
                    else
                    {
                        ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                        ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                        // The circle stencil has radius half the smaller side, and the second
                        // radius argument is one pixel larger.
                        m_rd.MakeCircleSectorDrawData(ctrStencil, 0, Math.PI * 2, 0, 0, minDimension / 2.0f,
                                 fill.m_color, fill.m_colorGradient, minDimension / 2 + 1f, ref texCoords, ref texRect, ref fill.m_ddStencil);
                    }
                }
                // The stencil is cleared before the shape is written into it, so only this shape
                // masks the fill drawn below. DisableStencil at the end releases it.
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(fill.m_ddStencil);
            }
            // The stencil step may have enlarged w and h for RadialStretched.
            w = rect.Width;
            h = rect.Height;
            // ctr starts at the rectangle centre. The gradient branch shifts it by the anchor; the
            // solid branch leaves it unshifted.
            ElvaRo.RenderingDefinitions.PointFloat ctr =
                new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
            // The fill size defaults to the rectangle size, and only the Linear and Cylindrical
            // bounding-box step changes it.
            float fillW = rect.Width;
            float fillH = rect.Height;

            // Gradient types build fill.m_ddFill in this switch. GradientFill.None is built after
            // the switch.
            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.None:
                    break;
                case GradientFill.RadialPerpendicularStretched:
                case GradientFill.Linear:
                case GradientFill.Cylindrical:
                case GradientFill.RadialStretched:
                    {
                        ElvaRo.RenderingDefinitions.PointFloat ctrComponent =
                            new ElvaRo.RenderingDefinitions.PointFloat((0.5f - anchor.X) * w, (anchor.Y - 0.5f) * h);

                        ElvaRo.RenderingDefinitions.PointFloat ctrPointRotated =
                            MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(ctrComponent.X, ctrComponent.Y), MathRoutines.DegreesAsRadians(objectAngle));

                        // After the centre is shifted by the rotated anchor offset, the anchor is
                        // reset to the centre so the renderer places the fill around the shifted
                        // point.
                        ctr.X = ctr.X + (int)ctrPointRotated.X;
                        ctr.Y = ctr.Y - (int)ctrPointRotated.Y;
                        anchor.X = 0.5f;
                        anchor.Y = 0.5f;
                        // The C# % operator keeps the sign of its left operand, so a direction of
                        // -30 stays -30. For example, an object angle of 350 with a direction of
                        // 30 gives (350 + 30) % 360 = 20.
                        double angConvUsed = fill.m_dGradientDirection % 360;
                        double gradWithAngle = (objectAngle % 360 + angConvUsed) % 360;
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical || fill.m_enumGradientFillType == GradientFill.Linear)
                        { // Cylindrical support for vertical. 
                            // A square non-rectangular shape skips the enlargement and keeps the
                            // rectangle size, so fillW and fillH stay at rect.Width and
                            // rect.Height.
                            if (bRectangle == true || (rect.Width != rect.Height))
                            {

                                float width = rect.Width;
                                float height = rect.Height;
                                angConvUsed = fill.m_dGradientDirection % 360;
                                gradWithAngle = (objectAngle % 360 + angConvUsed) % 360;
                                w = rect.Width;
                                h = rect.Height;

                                // A negative direction is brought into 0–360 for the bounding-box
                                // calculation only; for example, -30 becomes 330. gradWithAngle
                                // keeps its earlier value.
                                if (angConvUsed < 0)
                                {
                                    angConvUsed = angConvUsed + 360;
                                }

                                // The direction is folded into 0–90, with width and height swapped
                                // in the second and fourth quarters. For example, 120 becomes 30
                                // with the sides swapped, and 200 becomes 20 with no swap.
                                if (angConvUsed > 90 && angConvUsed <= 180)
                                {
                                    float h2 = height;
                                    height = width;
                                    width = h2;
                                    angConvUsed = angConvUsed - 90;
                                }
                                else if (angConvUsed > 180 && angConvUsed <= 270)
                                {
                                    angConvUsed = angConvUsed - 180;
                                }
                                else if (angConvUsed > 270 && angConvUsed <= 360)
                                {
                                    float h2 = height;
                                    height = width;
                                    width = h2;
                                    angConvUsed = angConvUsed - 270;
                                }

                                angConvUsed = MathRoutines.DegreesAsRadians(angConvUsed);
                                double sin = Math.Sin(angConvUsed);
                                double cos = Math.Cos(angConvUsed);
                                // The result is the bounding box of the rectangle turned by the
                                // gradient angle, so the rotated gradient rectangle covers the
                                // shape. For example, 100 × 40 at 30° gives ceil(86.6 + 20) = 107
                                // by ceil(50 + 34.6) = 85.
                                fillW = (int)Math.Ceiling(width * cos + height * sin);
                                fillH = (int)Math.Ceiling(width * sin + height * cos);

                            }
                        }
                        // The cylinder receives m_colorGradient, then m_color, then
                        // m_colorGradient again, and is sized from the bounding box with the
                        // combined angle.
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            m_rd.MakeCylinder(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), ctr, fillW, fillH,
                               (float)gradWithAngle, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else if (fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), ctr, fillW, fillH, (float)gradWithAngle, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else
                        {
                            // Radial fills start from the smaller side of the rectangle.
                            float minRectDimension = w < h ? w : h;

                            if (bRectangle)
                            { // ... pie. calculate diagonal lenght for rectangle
                                // For example, 100 × 40 gives sqrt(11600) = 107.7, truncated to
                                // 107, plus 2 = 109.
                                minRectDimension = (int)Math.Sqrt(w * w + h * h) // take the diagonal lenght 
                                    + 2;                                         // fill "1"px bigger area than rectangle diagonal
                            }

                            if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                // Here the √2 enlargement is truncated to an int: w = 100 gives
                                // (int)141.42 + 1 = 142. The stencil step keeps the float value,
                                // 142.42.
                                w = (int)(w * Math.Sqrt(2)) + 1;
                                h = (int)(h * Math.Sqrt(2)) + 1;
                                m_rd.MakeEllipseSectorDrawData(ctr, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                                     w, h, fill.m_color, fill.m_colorGradient, minRectDimension, ref fill.m_ddFill);
                            }
                            else
                            {
                                ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                                ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                                // RadialPerpendicularStretched also reaches this branch and is
                                // drawn as a full circle with radius minRectDimension / 2.
                                m_rd.MakeCircleSectorDrawData(ctr, 0, Math.PI * 2, 0, 0, minRectDimension / 2,
                                         fill.m_color, fill.m_colorGradient, (minRectDimension / 2) + 1, ref texCoords, ref texRect,
                                        ref fill.m_ddFill);
                            }
                        }
                        break;
                    }
            }
            if (fill.m_enumGradientFillType == GradientFill.None)
            {
                // A solid fill uses the same axis-aligned fast path as the stencil: a multiple of
                // 90 degrees and a centred anchor.
                if (objectAngle % 90 == 0 && anchor.X == 0.5 && anchor.Y == 0.5)
                {
                    m_rd.MakeRectangle(rect, objectAngle, fill.m_color, fill.m_color, ref fill.m_ddFill);
                }
                else
                {
                    // Unlike the gradient branch, this call passes the anchor as given together
                    // with the unshifted rectangle centre.
                    m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), ctr, w, h, (float)objectAngle, fill.m_color, fill.m_color,
                       ref fill.m_ddFill);
                }
            }
            // The draw data is written through ref into the Fill object, so it stays stored there
            // after the draw.
            if (fill.m_ddFill != null)
            {
                m_rd.DrawWithDrawData(fill.m_ddFill);
            }

            // The stencil is disabled only after the fill has been drawn, so the mask applies to
            // this fill alone.
            if (enableStencil)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Draws the fill.
        /// </summary>
        internal void DrawColoredFill(ElvaRo.RenderingDefinitions.RectangleRD rect, double objectAngle, Fill fill, bool bRectangle, bool enableStencil)
        {
            // Same contract as the anchored overload, but the fill is centred on the rectangle
            // with no anchor offset.
            if (fill == null || fill.m_enumStyle == SolidGradient.None)
            {
                return;
            }

            float w = rect.Width;
            float h = rect.Height;

            if (enableStencil)
            {
                ElvaRo.RenderingDefinitions.PointFloat ctrStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat((rect.X + rect.Width / 2.0f), (rect.Y + rect.Height / 2.0f));

                ElvaRo.RenderingDefinitions.PointFloat anchorStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                if (bRectangle)
                {
                    // Without an anchor, the axis-aligned fast path only needs the angle to be a
                    // multiple of 90.
                    if ((objectAngle % 90 == 0))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD rectStencil = rect;

                        m_rd.MakeRectangle(rectStencil, objectAngle, ColorRD.White, ColorRD.White, ref fill.m_ddStencil);
                    }
                    else
                    {

                        m_rd.MakeRectangle(anchorStencil, ctrStencil, w, h, (float)objectAngle, ColorRD.White, ColorRD.White,
                            ref fill.m_ddStencil);
                    }
                }
                else
                {
                    float minDimension = w < h ? w : h;

                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        w = (float)(w * Math.Sqrt(2)) + 1;
                        h = (float)(h * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(ctrStencil, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                             w, h, fill.m_color, fill.m_colorGradient, minDimension, ref fill.m_ddStencil);
                    }
                    else
                    {
                        ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                        ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                        m_rd.MakeCircleSectorDrawData(ctrStencil, 0, Math.PI * 2, 0, 0, minDimension / 2.0f,
                                 fill.m_color, fill.m_colorGradient, minDimension / 2 + 1f, ref texCoords, ref texRect, ref fill.m_ddStencil);
                    }
                }
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(fill.m_ddStencil);
            }

            ElvaRo.RenderingDefinitions.PointFloat ctr =
                    new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);

            w = rect.Width;
            h = rect.Height;

            // Despite their names, scaledH carries the fill width and scaledW the fill height;
            // they are passed in that order as width and height below.
            float width2 = rect.Width;
            float height2 = rect.Height;
            float scaledH = width2;
            float scaledW = height2;
            // imgCtr is taken from the initial values, so it is the rectangle centre, and the
            // later bounding-box update does not move it.
            ElvaRo.RenderingDefinitions.PointFloat imgCtr =
                new ElvaRo.RenderingDefinitions.PointFloat(rect.X + scaledH / 2.0f, rect.Y + scaledW / 2.0f);

            // gradWithAngle is computed before any folding, so it keeps the signed, unfolded
            // direction used for drawing.
            double gradientAngle = fill.m_dGradientDirection % 360;
            double gradWithAngle = (objectAngle % 360 + gradientAngle) % 360;

            // The bounding box is computed for every fill type except square non-rectangular
            // shapes. Only the Linear and Cylindrical branches read scaledH and scaledW.
            if (bRectangle == true || (rect.Width != rect.Height))
            {
                if (gradientAngle < 0)
                {
                    gradientAngle = gradientAngle + 360;
                }

                if (gradientAngle > 90 && gradientAngle <= 180)
                {
                    float h2 = height2;
                    height2 = width2;
                    width2 = h2;
                    gradientAngle = gradientAngle - 90;
                }
                else if (gradientAngle > 180 && gradientAngle <= 270)
                {
                    gradientAngle = gradientAngle - 180;
                }
                else if (gradientAngle > 270 && gradientAngle <= 360)
                {
                    float h2 = height2;
                    height2 = width2;
                    width2 = h2;
                    gradientAngle = gradientAngle - 270;
                }

                gradientAngle = MathRoutines.DegreesAsRadians(gradientAngle);
                double sin = Math.Sin(gradientAngle);
                double cos = Math.Cos(gradientAngle);
                // This is the same formula as in the anchored overload. For example, 100 × 40 with
                // a direction of 120 swaps the sides to 40 × 100 at 30°, giving 85 by 107.
                scaledH = (int)Math.Ceiling(width2 * cos + height2 * sin);
                scaledW = (int)Math.Ceiling(width2 * sin + height2 * cos);
            }
            else
            { // rectangle is a circle
                gradientAngle = MathRoutines.DegreesAsRadians(gradientAngle);
            }

            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.None:
                    break;
                case GradientFill.RadialPerpendicularStretched:
                case GradientFill.Linear:
                case GradientFill.Cylindrical:
                case GradientFill.RadialStretched:
                    {
                        ElvaRo.RenderingDefinitions.PointFloat anchorComponent = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            // Cylinder and linear fills are drawn at the rectangle centre using
                            // the bounding-box size and the combined angle.
                            m_rd.MakeCylinder(anchorComponent, imgCtr, scaledH, scaledW, (float)gradWithAngle, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else if (fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(anchorComponent, imgCtr, scaledH, scaledW, (float)gradWithAngle, fill.m_color, fill.m_colorGradient, ref fill.m_ddFill);
                        }
                        else
                        {
                            // The radial branches use the plain rectangle size and ctr, not the
                            // bounding-box values.
                            float minRectDimension = w < h ? w : h;

                            if (bRectangle)
                            { // ... pie. calculate diagonal lenght for rectangle
                                minRectDimension = (int)Math.Sqrt(w * w + h * h) // take the diagonal lenght 
                                    + 2;                                         // fill "1"px bigger area than rectangle diagonal
                            }

                            if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                w = (int)(w * Math.Sqrt(2)) + 1;
                                h = (int)(h * Math.Sqrt(2)) + 1;
                                m_rd.MakeEllipseSectorDrawData(ctr, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                                     w, h, fill.m_color, fill.m_colorGradient, minRectDimension, ref fill.m_ddFill);
                            }
                            else
                            {
                                ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                                ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                                m_rd.MakeCircleSectorDrawData(ctr, 0, Math.PI * 2, 0, 0, minRectDimension / 2,
                                         fill.m_color, fill.m_colorGradient, (minRectDimension / 2) + 1, ref texCoords, ref texRect,
                                        ref fill.m_ddFill);
                            }
                        }
                        break;
                    }
            }
            if (fill.m_enumGradientFillType == GradientFill.None)
            {
                // For solid fills, any multiple of 90 degrees takes the rectangle fast path; other
                // angles rotate a centred rectangle around ctr.
                if (objectAngle % 90 == 0)
                {
                    m_rd.MakeRectangle(rect, objectAngle, fill.m_color, fill.m_color, ref fill.m_ddFill);
                }
                else
                {
                    ElvaRo.RenderingDefinitions.PointFloat anchorComponent = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    m_rd.MakeRectangle(anchorComponent, ctr, w, h, (float)objectAngle, fill.m_color, fill.m_color, ref fill.m_ddFill);
                }
            }
            if (fill.m_ddFill != null)
            {
                m_rd.DrawWithDrawData(fill.m_ddFill);
            }
            if (enableStencil)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// In XY, when auto-arranged, repositions legend boxes to a middle alignment position based on other aligned legend boxes in the same vertical margin.
        /// </summary>
        private void ApplyLegendBoxXYVerticalAlignment()
        {
            // The first pass collects the horizontal extents of the auto-placed boxes in the left
            // and right margins; the second pass aligns each box within its side's extent.
            List<int> listVertAlignBounds = new List<int>(m_viewXY.m_listLegendBoxes.Count);
            int iMaxLeft = 0;
            int iMinRight = 0;
            int iMinLeft = int.MaxValue;
            int iMaxRight = 0;
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY lb = m_viewXY.m_listLegendBoxes[i];
                // Hidden boxes and boxes dragged by the user are skipped in both passes, so they
                // neither shape the extents nor get moved.
                if (lb.m_bVisible && !lb.m_bDraggedByUser)
                {
                    switch (lb.m_position)
                    {
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            {
                                // iMaxLeft takes the iX of the last matching box in list order,
                                // while iMinRight keeps the largest right edge seen.
                                iMaxLeft = lb.m_renderingSpecs.iX;
                                if (iMinRight < lb.m_renderingSpecs.iX + lb.m_renderingSpecs.iW)
                                {
                                    iMinRight = lb.m_renderingSpecs.iX + lb.m_renderingSpecs.iW;
                                }
                            }
                            break;
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                            {
                                // iMaxRight takes the right edge of the last matching box, while
                                // iMinLeft keeps the smallest left edge seen.
                                iMaxRight = lb.m_renderingSpecs.iX + lb.m_renderingSpecs.iW;
                                if (lb.m_renderingSpecs.iX < iMinLeft)
                                {
                                    iMinLeft = lb.m_renderingSpecs.iX;
                                }
                            }
                            break;
                        case LegendBoxPosition.GraphRightMarginCenter:
                            {
                                // A box at GraphRightMarginCenter sets the right limit to the
                                // client's last pixel column, and its width at that limit can
                                // lower iMinLeft.
                                iMaxRight = m_iClientSizeW - 1;
                                if (iMaxRight - lb.m_renderingSpecs.iW < iMinLeft)
                                {
                                    iMinLeft = iMaxRight - lb.m_renderingSpecs.iW;
                                }
                            }
                            break;
                        case LegendBoxPosition.TopCenter:
                        case LegendBoxPosition.BottomCenter:
                        default:
                            {
                                // not relevant
                            }
                            break;
                    }


                }
            }

            // These are the centre lines of each side. For example, left boxes at iX 5 with widths
            // 80 and 120 give (5 + 125) / 2 = 65, and a centred 80-wide box then gets iX 25.
            int iLeftCTR = (iMaxLeft + iMinRight) / 2;
            int iRightCTR = (iMinLeft + iMaxRight) / 2;
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY lb = m_viewXY.m_listLegendBoxes[i];
                if (lb.m_bVisible && !lb.m_bDraggedByUser)
                {
                    switch (lb.m_position)
                    {
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            // Alignment values other than Left, Center and Right leave iX
                            // unchanged.
                            switch (lb.m_alignmentInVerticalMargin)
                            {
                                case AlignmentInVerticalMargin.Left:
                                    lb.m_renderingSpecs.iX = iMaxLeft;
                                    break;
                                case AlignmentInVerticalMargin.Center:
                                    lb.m_renderingSpecs.iX = iLeftCTR - lb.m_renderingSpecs.iW / 2;
                                    break;
                                case AlignmentInVerticalMargin.Right:
                                    lb.m_renderingSpecs.iX = iMinRight - lb.m_renderingSpecs.iW;
                                    break;
                            }
                            break;
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                        case LegendBoxPosition.GraphRightMarginCenter:
                            switch (lb.m_alignmentInVerticalMargin)
                            {
                                case AlignmentInVerticalMargin.Left:
                                    lb.m_renderingSpecs.iX = iMinLeft;
                                    break;
                                case AlignmentInVerticalMargin.Center:
                                    lb.m_renderingSpecs.iX = iRightCTR - lb.m_renderingSpecs.iW / 2;
                                    break;
                                case AlignmentInVerticalMargin.Right:
                                    lb.m_renderingSpecs.iX = iMaxRight - lb.m_renderingSpecs.iW;
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }


        }

        private void CalculateLegendBoxLocation(ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY legendBox)
        {
            // The range check relies on the enum order from GraphTopLeft to
            // GraphRightMarginCenter. Dragged boxes and margin-relative positions are not changed
            // here.
            if (!legendBox.m_bDraggedByUser &&
                legendBox.m_position >= LegendBoxPosition.GraphTopLeft && legendBox.m_position <= LegendBoxPosition.GraphRightMarginCenter)
            {
                GraphSegmentInfo gsi = m_viewXY.m_drawRoundGsdi;
                bool bAutoSpaceLB = m_viewXY.m_bAutoSpaceLegendBoxes;
                int iLBSegmentIndex = legendBox.m_iSegmentIndex;
                YAxesLayout yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                // In layered layout all axes share one segment. In stacked and segmented layout a
                // negative index or one beyond the last Y axis or segment falls back to segment 0,
                // which prevents indexing past the segment arrays.
                if (yAxesLayout == YAxesLayout.Layered || iLBSegmentIndex < 0 || (yAxesLayout == YAxesLayout.Stacked && m_viewXY.m_listYAxes.Count - 1 < iLBSegmentIndex)
                    || (yAxesLayout == YAxesLayout.Segmented && m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1 < iLBSegmentIndex))
                {
                    iLBSegmentIndex = 0;
                }
                switch (legendBox.m_position)
                {
                    case LegendBoxPosition.GraphTopLeft:
                        // The left-aligned box starts one pixel past the total width of the left Y
                        // axes, but no further left than one pixel inside the left margin.
                        legendBox.m_renderingSpecs.iX = (int)m_fTotalWidthOfYAxesOnLeft + 1;
                        if (legendBox.m_renderingSpecs.iX < m_viewXY.m_iMarginLeft + 1)
                        {
                            legendBox.m_renderingSpecs.iX = m_viewXY.m_iMarginLeft + 1;
                        }
                        CalculateLegendBoxSegmentTopYCoordinate(legendBox, gsi, bAutoSpaceLB, iLBSegmentIndex, yAxesLayout);
                        break;
                    case LegendBoxPosition.GraphTopCenter:
                        // The box is centred on the inner graph rectangle, using integer
                        // half-widths.
                        legendBox.m_renderingSpecs.iX = (int)(m_viewXY.m_drawRoundGraphRectInside.X + m_viewXY.m_drawRoundGraphRectInside.Width / 2 - legendBox.m_renderingSpecs.iW / 2);
                        CalculateLegendBoxSegmentTopYCoordinate(legendBox, gsi, bAutoSpaceLB, iLBSegmentIndex, yAxesLayout);
                        break;
                    case LegendBoxPosition.GraphTopRight:
                        // The box's right edge is placed on the inner graph rectangle's right
                        // edge.
                        legendBox.m_renderingSpecs.iX = (int)((m_viewXY.m_drawRoundGraphRectInside.Right) - legendBox.m_renderingSpecs.iW);
                        CalculateLegendBoxSegmentTopYCoordinate(legendBox, gsi, bAutoSpaceLB, iLBSegmentIndex, yAxesLayout);
                        break;

                    case LegendBoxPosition.GraphLeftMarginCenter:
                        // Only iY is set for the margin-centre positions; their iX comes from
                        // ApplyLegendBoxXYVerticalAlignment. For example, top 50, bottom 250 and
                        // iH 40 give 150 - 20 = 130.
                        legendBox.m_renderingSpecs.iY = (int)((gsi.SegmentTops[iLBSegmentIndex] + gsi.SegmentBottoms[iLBSegmentIndex]) / 2f - legendBox.m_renderingSpecs.iH / 2);
                        break;
                    case LegendBoxPosition.GraphRightMarginCenter:
                        legendBox.m_renderingSpecs.iY = (int)((gsi.SegmentTops[iLBSegmentIndex] + gsi.SegmentBottoms[iLBSegmentIndex]) / 2f - legendBox.m_renderingSpecs.iH / 2);
                        break;
                    case LegendBoxPosition.GraphBottomLeft:
                        legendBox.m_renderingSpecs.iX = (int)m_fTotalWidthOfYAxesOnLeft + 1;
                        if (legendBox.m_renderingSpecs.iX < m_viewXY.m_iMarginLeft + 1)
                        {
                            legendBox.m_renderingSpecs.iX = m_viewXY.m_iMarginLeft + 1;
                        }
                        CalculateLegendBoxSegmentBottomYCoordinate(legendBox, gsi, bAutoSpaceLB, iLBSegmentIndex, yAxesLayout);
                        break;
                    case LegendBoxPosition.GraphBottomCenter:
                        legendBox.m_renderingSpecs.iX = (int)(m_viewXY.m_drawRoundGraphRectInside.X + m_viewXY.m_drawRoundGraphRectInside.Width / 2 - legendBox.m_renderingSpecs.iW / 2);
                        CalculateLegendBoxSegmentBottomYCoordinate(legendBox, gsi, bAutoSpaceLB, iLBSegmentIndex, yAxesLayout);
                        break;
                    case LegendBoxPosition.GraphBottomRight:
                        legendBox.m_renderingSpecs.iX = (int)((m_viewXY.m_drawRoundGraphRectInside.Right) - legendBox.m_renderingSpecs.iW);
                        CalculateLegendBoxSegmentBottomYCoordinate(legendBox, gsi, bAutoSpaceLB, iLBSegmentIndex, yAxesLayout);
                        break;
                    default:
                        break;
                }

            }
        }


        private void CalculateLegendBoxSegmentTopYCoordinate(ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY legendBox, GraphSegmentInfo gsi, bool bAutoSpaceLB, int iLBSegmentIndex, YAxesLayout yAxesLayout)
        {
            // Placement starts from the top of the chosen segment.
            legendBox.m_renderingSpecs.iY = (int)gsi.SegmentTops[iLBSegmentIndex];
            if (bAutoSpaceLB)
            {
                // With auto spacing, the box moves up by its height, half the segment gap and its
                // border. For example, top 100, iH 30, gap 10 and border 1 give 100 - 36 = 64.
                legendBox.m_renderingSpecs.iY -= legendBox.m_renderingSpecs.iH + m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;

                if (yAxesLayout == YAxesLayout.Layered || iLBSegmentIndex == 0)
                {
                    // For layered layout or the first segment, the half gap is given back; in the
                    // example above this gives 69.
                    legendBox.m_renderingSpecs.iY += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
            else
            {
                if (iLBSegmentIndex == 0)
                {
                    // Without auto spacing, only the first segment moves the box down by one
                    // pixel.
                    legendBox.m_renderingSpecs.iY += 1;
                }
            }
            // This check reads the box's own m_iSegmentIndex, not the fallback index passed in,
            // and does not apply to layered layout.
            if (legendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near && yAxesLayout != YAxesLayout.Layered)
            {
                legendBox.m_renderingSpecs.iY += legendBox.m_iBorderWidth;
                if (0 < legendBox.m_iSegmentIndex)
                { // Make the bottom of the LegendBox touch the graph and not the horizontal Gap.
                    legendBox.m_renderingSpecs.iY += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
        }

        private void CalculateLegendBoxSegmentBottomYCoordinate(ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY legendBox, GraphSegmentInfo gsi, bool bAutoSpaceLB, int iLBSegmentIndex, YAxesLayout yAxesLayout)
        {
            // Placement starts from the bottom of the chosen segment.
            legendBox.m_renderingSpecs.iY = (int)gsi.SegmentBottoms[iLBSegmentIndex];
            if (bAutoSpaceLB)
            {
                // With auto spacing, the box moves down by half the gap plus its border. For
                // example, bottom 300, gap 10 and border 1 give 306.
                legendBox.m_renderingSpecs.iY += m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
                if (yAxesLayout != YAxesLayout.Layered)
                {
                    if (legendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near)
                    {
                        // Near alignment cancels that shift, so iY returns to the segment bottom.
                        legendBox.m_renderingSpecs.iY -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legendBox.m_iBorderWidth;
                    }
                    else if (yAxesLayout == YAxesLayout.Segmented && legendBox.m_iSegmentIndex == m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1 || yAxesLayout == YAxesLayout.Stacked && legendBox.m_iSegmentIndex == m_viewXY.m_listYAxes.Count - 1)
                    {
                        // The last segment (or the last stacked Y axis) gives back only the half
                        // gap, which in the example above leaves 301.
                        legendBox.m_renderingSpecs.iY -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                    }
                }
                else
                {
                    // Layered layout also removes the half gap and keeps only the border offset.
                    legendBox.m_renderingSpecs.iY -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }

            }
            else
            {
                // Without auto spacing, the box's bottom is aligned to the segment bottom using
                // m_iHeight rather than the rendered iH.
                legendBox.m_renderingSpecs.iY -= legendBox.m_iHeight;
                // This last-index test compares with the Y-axis count for both stacked and
                // segmented layouts, and moves the box up one more pixel.
                if (yAxesLayout != YAxesLayout.Layered && iLBSegmentIndex == m_viewXY.m_listYAxes.Count - 1)
                {
                    legendBox.m_renderingSpecs.iY -= 1;
                }
            }
        }
    } // partial class
} // NS
