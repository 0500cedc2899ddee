/*
 * Draws filled and gradient rectangles through m_rd, places XY legend boxes in the chart margins
 * and graph segments, works out where each item sits inside a legend, scales the chart size by DPI
 * factors, and shows or removes a text block for repeated engine start-up failures. Several fields
 * carry the chart's state between these methods: mturc and mturb hold the current pixel size,
 * mturd and mture the last size recorded, and mtuqy the graph rectangle taken from the XY margins.
 * mtvcw refreshes the DPI factors through mtvcx before it multiplies, so the size never uses stale
 * factors. mtvdc aligns margin legends in two passes over the same list: the first gathers the
 * shared extents and the second places each box within them. Both mtvdb overloads may draw a
 * high-quality pass into fill.mtuou before the main pass into fill.mtuos, and they end that pass
 * with m_rd.mttdk.
 */
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie.Bar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie.Spider;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using ElvaRo.DirectX;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Controls;
using ElvaRo.DirectXInitNET;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM {
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private methods

        /// <summary>
        /// Starts the threshold from the render options' mtxmh when options exist. Only the
        /// combination iType 2 with iSubType 1 overrides the direction with mtuvj, raises the
        /// threshold to at least mtuvi and sets bApplied. In every other case bApplied and
        /// direction keep the values the caller passed in.
        /// </summary>
        private void mtvct(int iType, int iSubType, ref bool bApplied, 
            ref int iThreshold, ref DirectionsX direction)
        {
            if (m_renderOptions != null)
            {
                iThreshold = m_renderOptions.mtxmh;
            }
            // The threshold is only raised here, never lowered: mtxmh 5 with mtuvi 8 gives 8,
            // while mtxmh 10 with mtuvi 8 stays 10.
            if (iSubType == 1 && iType == 2)
            {
                direction = mtuvj;
                if (iThreshold < mtuvi)
                {
                    iThreshold = mtuvi;
                }
                bApplied = true;
            }
        }

        #endregion Private methods

        #region Render breaking points
        /// <summary>
        /// Shows the error text only once the failure count mtupw is strictly above
        /// m_iEngineInitFailCountLimit. A count equal to the limit takes the else branch, and that
        /// branch removes any text already shown.
        /// </summary>
        private void mtvcu()
        {
            if (mtupw > m_iEngineInitFailCountLimit)
            {
                // The null check keeps a single text block alive across calls, so repeated calls
                // do not stack copies on the canvas.
                if (m_tbEngineError == null)
                {
                    m_tbEngineError = new TextBlock();
                    m_tbEngineError.Text = mtupx;
                    // When mtvac is null the block is still created and stored. Later calls then
                    // skip creation because the field is no longer null.
                    if (mtvac != null)
                    {
                        mtvac.Children.Add(m_tbEngineError);
                        // The block is placed 10 units from the canvas's left and top edges.
                        Canvas.SetLeft(m_tbEngineError, 10);
                        Canvas.SetTop(m_tbEngineError, 10);
                    }
                    m_tbEngineError.Visibility = Visibility.Visible;
                }
            }
            else
            {
                mtvcv();
            }
        }
        /// <summary>
        /// Detaches the error block from the canvas when there is one, then clears the field so the
        /// next over-limit call builds a new block. Calling it when no block exists does nothing.
        /// </summary>
        private void mtvcv()
        {
            if (m_tbEngineError != null)
            {
                if (mtvac != null)
                {
                    mtvac.Children.Remove(m_tbEngineError);
                }
                // The field is cleared even when mtvac is null, so a block that was never placed
                // is dropped as well.
                m_tbEngineError = null;
            }
        }

        #endregion Render breaking points

        #region Internal methods

        /// <summary>
        /// Method to be called after changing properties ViewPie3D.AttachPieByDepth and ChartBackground.Effect3DEnabled to 'true' value.
        /// </summary>
        public void HighqualityFontConflictCheck()
        {
            // The warning needs all of these together: high-quality font rendering, a chart
            // background whose mtsnw colour has alpha 0 (fully transparent), and mtuuy equal to
            // the Pie3D feature number.
            if (m_renderOptions != null && m_renderOptions.m_fontsQuality == FontsRenderingQuality.High
                && m_fillBackground != null && m_fillBackground.mtsnw.A == 0 && mtuuy == FeatureNumberViewPie3D)
            {
                // mtuwd ensures the warning is raised once each time the conditions become true,
                // not on every call while they stay true.
                if (!mtuwd)
                {
                    mtucv(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "Pie chart feature \"AttachPieByDepth\" in combination with transparent chart control background may not work properly due to High-Quality Fonts Rendering. Please try using High-Performance or High-Precision Fonts Rendering.", "", false, null);
                    mtuwd = true;
                }
            }
            else
            {
                //warning has been removed due to changes in the related conditions
                mtuwd = false;
            }
        }
        /// <summary>
        /// Converts a device-independent size into pixels by multiplying by the fresh DPI factors
        /// and truncating. For example, 333.5 × 1.5 = 500.25 gives 500.
        /// </summary>
        internal void mtvcw(double dWidth, double dHeight)
        {
            // The factors are refreshed first so the multiplication uses the current DPI.
            mtvcx();
            mturc = (int)(dWidth * mtuui);
            mturb = (int)(dHeight * mtuuj);
        }
        /// <summary>
        /// Recomputes the DPI factors with the chart's DPI-awareness setting and stores them in
        /// mtuui and mtuuj. They are passed on to m_rd when it exists; otherwise only mtuuh is set
        /// to true.
        /// </summary>
        internal void mtvcx()
        {
            // DpiHelper is static, so this line sets the awareness shared by every caller before
            // mtuok computes the factors.
            DpiHelper.DpiAware = this.mtuug;
            // Calculate multiplyers for backward compatibility with DpiX/Y = 96:
            DpiHelper.mtuok();
            this.mtuui = DpiHelper.DpiXFactor;
            this.mtuuj = DpiHelper.DpiYFactor;
            if (this.m_rd != null)
            {
                this.m_rd.mudva(this.mtuui, this.mtuuj, this.mtuug);
            }
            else
            {
                this.mtuuh = true;
            }
            
        }
        /// <summary>
        /// Takes the pixel size straight from mturw. It also records that size as the last size in
        /// mturd and mture, so the next mtvda call sees no size change from this step.
        /// </summary>
        private void mtvcy()
        {
            // The casts truncate: a width of 640.9 becomes 640.
            mturc = (int)mturw.Width;
            mturb = (int)mturw.Height;
            mturd = mturc;
            mture = mturb;
            mtvgz();
        }
        /// <summary>
        /// Builds the graph rectangle from the XY margins. The rectangle starts at the left and top
        /// margins, and its size is the chart size minus both margins on each axis. For example,
        /// width 800 with margins 50 and 20 gives X 50 and width 730.
        /// </summary>
        private void mtvcz()
        {
            mtuqy = new RectangleRD(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom);
        }
        /// <summary>
        /// Works in the opposite direction from mtvcz: it writes the mtuqy rectangle back into the
        /// four margin fields. Beforehand it flags a size change, and afterwards it resets mtuzw
        /// before calling mtvgz.
        /// </summary>
        private void mtvda()
        {
            // The OR keeps mtuqf true once set, even when the size no longer changes. For example,
            // a last size of 800×600 against a current 800×500 sets it.
            mtuqf = mtuqf || mturd != mturc || mture != mturb;
            // The current size becomes the reference for the next comparison.
            mturd = mturc;
            mture = mturb;
            m_viewXY.m_iMarginLeft = (int)mtuqy.Left;
            m_viewXY.m_iMarginTop = (int)mtuqy.Top;
            m_viewXY.m_iMarginRight = (int)mtuqy.Right;
            m_viewXY.m_iMarginBottom = (int)mtuqy.Bottom;
            // mtuzw is optional. When it is present, its mttcj transform is reset and mttdv is
            // called with an empty rectangle.
            if(mtuzw != null)
            {
                if (mtuzw.mttcj != null)
                {
                    mtuzw.mttcj.ResetTransform();
                }
                mtuzw.mttdv(RectangleRD.Empty);
            }
            mtvgz();
        }
        /// <summary>
        /// Fills a rectangle with a movable gradient focus. When bUseHighQualityEffects is set, it
        /// first draws a second shape into fill.mtuou and hands it to m_rd through mttdh and mttdg.
        /// It then draws the main shape into fill.mtuos for the gradient type and passes that to
        /// mttde. Finally it calls mttdk to pair with the earlier high-quality calls.
        /// </summary>
        internal void mtvdb(RectangleRD rectBounds, PointFloat pointGradientFocus, double dAngleDegrees, Fill fill, bool bForce2DModeIfApplicable, bool bUseHighQualityEffects)
        {
            // A null fill or FillStyle.No draws nothing, and no m_rd call is made.
            if (fill == null || fill.m_enumStyle == FillStyle.No)
            {
                return;
            }

            float width = rectBounds.Width;
            float height = rectBounds.Height;
            // Keeps the caller's focus, because pointGradientFocus itself is overwritten in the
            // gradient branch below.
            PointFloat facalPointNormalized = pointGradientFocus;

            if (bUseHighQualityEffects == true)
            {
                PointFloat blurCenter = new PointFloat(rectBounds.X + rectBounds.Width / 2.0f, rectBounds.Y + rectBounds.Height / 2.0f);

                // The focus offset from the centre is (0.5 − fx)·width horizontally and (fy −
                // 0.5)·height vertically. For example, width 100 with focus (0.3, 0.5) gives (20,
                // 0) before mtsmt applies the angle in radians.
                PointFloat barFocalPoint = new PointFloat((0.5f - pointGradientFocus.X) * width, (pointGradientFocus.Y - 0.5f) * height);
                PointFloat rotatedCenter = MathRoutines.mtsmt(new PointFloat(barFocalPoint.X, barFocalPoint.Y), MathRoutines.DegreesAsRadians(dAngleDegrees));
                // The offset is truncated to whole units, added on X and subtracted on Y.
                blurCenter.X += (int)rotatedCenter.X;
                blurCenter.Y -= (int)rotatedCenter.Y;
                PointFloat blurFocalPoint = new PointFloat(0.5f, 0.5f);

                if (bForce2DModeIfApplicable == true)
                {
                    // The rectangle overload of mttdq is used only for angles that are multiples
                    // of 90 with a centred focus; any other case uses the point-and-size overload.
                    // A negative angle such as −90 also counts, since −90 % 90 is 0.
                    if (dAngleDegrees % 90 == 0 && facalPointNormalized.X == 0.5 && facalPointNormalized.Y == 0.5)
                    {
                        // This pass is drawn in white for both colours, whereas the radial
                        // branches below use the fill's own colours.
                        m_rd.mttdq(rectBounds, dAngleDegrees, ColorRD.White, ColorRD.White, ref fill.mtuou);
                    }
                    else
                    {
                        m_rd.mttdq(blurFocalPoint, blurCenter, width, height, (float)dAngleDegrees, ColorRD.White, ColorRD.White, ref fill.mtuou);
                    }
                }
                else
                {
                    // For example, a 100×50 rectangle gives minSide 50.
                    float minSide = width < height ? width : height;
                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        // Each side is scaled by √2 and then 1 is added, kept as float here:
                        // 100×50 becomes about 142.4×71.7.
                        width = (float)(width * Math.Sqrt(2)) + 1;
                        height = (float)(height * Math.Sqrt(2)) + 1;
                        m_rd.mudxy(blurCenter, 0, 2 * Math.PI, MathRoutines.DegreesAsRadians(dAngleDegrees), width, height, fill.mtsnw,
                            fill.mtuot, minSide, ref fill.mtuou);
                    }
                    else
                    {
                        PointFloat[] aux = null;
                        RectangleRD aux2 = default(RectangleRD);
                        // The two radii passed are half of the shorter side and one more than
                        // that. For example, minSide 50 gives 25 and 26.
                        m_rd.mudxx(blurCenter, 0D, 2 * Math.PI, 0, 0, (minSide / 2),
                            fill.mtsnw, fill.mtuot, minSide / 2 + 1, ref aux,
                            ref aux2, ref fill.mtuou);
                    }
                }

                m_rd.mttdh(mtuuc, 0);
                m_rd.mttdg(fill.mtuou);
            }

            // Here begins the real draw:
            float width2, height2;
            // Width and height are reset because the high-quality branch may have enlarged them
            // for RadialStretched. Without the reset, the main pass would be drawn oversized.
            width2 = rectBounds.Width;
            height2 = rectBounds.Height;
            width = rectBounds.Width;
            height = rectBounds.Height;
            // coords starts at the rectangle centre and is shifted by the focus only in the
            // gradient branch.
            PointFloat coords = new PointFloat(rectBounds.X + width2 / 2.0f, rectBounds.Y + height2 / 2.0f);
            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.No:
                    // A solid fill uses the same two-path choice as the high-quality pass, passing
                    // mtsnw for both colours.
                    if (dAngleDegrees % 90 == 0 && facalPointNormalized.X == 0.5 && facalPointNormalized.Y == 0.5)
                    {
                        m_rd.mttdq(rectBounds, dAngleDegrees, fill.mtsnw, fill.mtsnw, ref fill.mtuos);
                    }
                    else
                    {
                        m_rd.mttdq(facalPointNormalized, coords, width, height, (float)dAngleDegrees, fill.mtsnw, fill.mtsnw, ref fill.mtuos);
                    }
                    break;
                case GradientFill.Linear:
                case GradientFill.Cylindrical:
                case GradientFill.Radial:
                case GradientFill.RadialStretched:
                    {
                        // The focus offset is folded into coords, and the normalized focus is then
                        // reset to the centre (0.5, 0.5). The gradient calls therefore receive a
                        // centred focus together with a centre point that is already shifted.
                        PointFloat focalOffset = new PointFloat((0.5f - pointGradientFocus.X) * width, (pointGradientFocus.Y - 0.5f) * height);
                        PointFloat rotatedOffset = MathRoutines.mtsmt(new PointFloat(focalOffset.X, focalOffset.Y), MathRoutines.DegreesAsRadians(dAngleDegrees));
                        coords.X += (int)rotatedOffset.X;
                        coords.Y -= (int)rotatedOffset.Y;
                        pointGradientFocus.X = 0.5f;
                        pointGradientFocus.Y = 0.5f;
                        // The final gradient angle is the shape angle plus the fill's gradient
                        // direction, both reduced modulo 360. For example, 30 and 350 give 20. C#
                        // % keeps the sign, so a direction of −45 stays −45 here.
                        double angleRotation = fill.m_dGradientDirection % 360.0;
                        double angleGradientIn2DSystem = ((dAngleDegrees % 360.0) + angleRotation) % 360.0;
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical || fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            // A square that is not forced into 2D keeps the plain rectangle size.
                            // Only the other cases get the enlarged bounding box.
                            if (bForce2DModeIfApplicable == true || rectBounds.Width != rectBounds.Height)
                            {
                                angleRotation = fill.m_dGradientDirection % 360.0;
                                angleGradientIn2DSystem = ((dAngleDegrees % 360.0) + angleRotation) % 360.0;
                                float w2 = rectBounds.Width;
                                float h2 = rectBounds.Height;
                                width = rectBounds.Width;
                                height = rectBounds.Height;
                                // Maps a negative direction into 0 to 360: −45 becomes 315.
                                if (angleRotation < 0)
                                {
                                    angleRotation += 360.0;
                                }
                                // Folds the angle into 0 to 90, swapping width and height for the
                                // second and fourth quadrants. For example, 120° on 100×50 becomes
                                // 30° on 50×100.
                                if (!(angleRotation <= 90))
                                {
                                    if (angleRotation <= 180)
                                    { float temp = h2; h2 = w2; w2 = temp; angleRotation -= 90; }
                                    else if (angleRotation <= 270) { angleRotation -= 180; }
                                    else { float temp = h2; h2 = w2; w2 = temp; angleRotation -= 270; }
                                }

                                angleRotation = MathRoutines.DegreesAsRadians(angleRotation);
                                double sin1 = Math.Sin(angleRotation), cos1 = Math.Cos(angleRotation);
                                // This is the axis-aligned bounding box of the rectangle turned by
                                // the folded angle, rounded up. For example, 100×50 at 30° gives
                                // ceil(86.6 + 25) = 112 by ceil(50 + 43.3) = 94.
                                width2 = (int)Math.Ceiling(w2 * cos1 + h2 * sin1);
                                height2 = (int)Math.Ceiling(w2 * sin1 + h2 * cos1);
                            }
                        }

                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            // Cylindrical passes mtuot as the first and last colour and mtsnw
                            // between them, whereas Linear passes mtsnw then mtuot.
                            m_rd.mudxv(new PointFloat(pointGradientFocus.X, pointGradientFocus.Y), coords, width2, height2, (float)angleGradientIn2DSystem,
                                fill.mtuot,
                                fill.mtsnw,
                                fill.mtuot, ref fill.mtuos);
                        }
                        else if (fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.mttdq(new PointFloat(pointGradientFocus.X, pointGradientFocus.Y), coords, width2, height2, (float)angleGradientIn2DSystem,
                                fill.mtsnw,
                                fill.mtuot, ref fill.mtuos);
                        }
                        else
                        {
                            // Radial types ignore the enlarged width2 and height2 and work from
                            // width and height.
                            float minSide = width < height ? width : height;
                            if (bForce2DModeIfApplicable == true)
                            {
                                // In 2D mode the diagonal plus 2 replaces the shorter side. For
                                // example, 100×50 gives (int)111.8 + 2 = 113, so the radii become
                                // 56.5 and 57.5.
                                minSide = (int)Math.Sqrt(width * width + height * height) + 2;
                            }
                            if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                // Here the √2 results are truncated before the 1 is added: 100×50
                                // becomes 142×71.
                                width = (int)(width * Math.Sqrt(2)) + 1;
                                height = (int)(height * Math.Sqrt(2)) + 1;
                                m_rd.mudxy(coords, 0, 2 * Math.PI, MathRoutines.DegreesAsRadians(dAngleDegrees), width, height, fill.mtsnw,
                                    fill.mtuot, minSide, ref fill.mtuos);
                            }
                            else
                            {
                                PointFloat[] aux = null;
                                RectangleRD aux2 = default(RectangleRD);
                                m_rd.mudxx(coords, 0D, 2 * Math.PI, 0, 0, (minSide / 2),
                                    fill.mtsnw, fill.mtuot, minSide / 2 + 1, ref aux,
                                    ref aux2, ref fill.mtuos);
                            }
                        }
                    }
                    break;
            }
            // mttde is called only when the main pass left a result in fill.mtuos.
            if (fill.mtuos != null)
            {
                m_rd.mttde(fill.mtuos);
            }
            // This pairs with the mttdh and mttdg calls made at the start when high-quality
            // effects are on.
            if (bUseHighQualityEffects == true)
            {
                m_rd.mttdk();
            }
        }
        /// <summary>
        /// Behaves like the focus overload, except the focus is always the centre (0.5, 0.5). The
        /// rectangle overload of mttdq therefore depends only on the angle being a multiple of 90.
        /// The enlarged bounding box is computed before the switch for every fill type, although
        /// only Cylindrical and Linear use it.
        /// </summary>
        internal void mtvdb(RectangleRD rectBounds, double dAngleDegrees, Fill fill, bool bForce2DModeIfApplicable, bool bUseHighQualityEffects)
        {
            // A null fill or FillStyle.No returns before any m_rd call.
            if (fill == null || fill.m_enumStyle == FillStyle.No)
            {
                return;
            }

            float width = rectBounds.Width;
            float height = rectBounds.Height;

            if (bUseHighQualityEffects == true)
            {
                PointFloat blurCenter = new PointFloat(rectBounds.X + rectBounds.Width / 2.0f, rectBounds.Y + rectBounds.Height / 2.0f);
                PointFloat blurFocalPoint = new PointFloat(0.5f, 0.5f);
                if (bForce2DModeIfApplicable == true)
                {
                    // With no focus point, any multiple of 90, including 0 and −180, takes the
                    // rectangle overload.
                    if (dAngleDegrees % 90 == 0)
                    {
                        m_rd.mttdq(rectBounds, dAngleDegrees, ColorRD.White, ColorRD.White, ref fill.mtuou);
                    }
                    else
                    {
                        m_rd.mttdq(blurFocalPoint, blurCenter,
                            width, height, (float)dAngleDegrees, ColorRD.White, ColorRD.White, ref fill.mtuou);
                    }
                }
                else
                {
                    // minSide comes from the unscaled size before RadialStretched enlarges width
                    // and height.
                    float minSide = width < height ? width : height;
                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        width = (float)(width * Math.Sqrt(2)) + 1;
                        height = (float)(height * Math.Sqrt(2)) + 1;
                        m_rd.mudxy(blurCenter, 0, 2 * Math.PI, MathRoutines.DegreesAsRadians(dAngleDegrees), width, height, fill.mtsnw,
                            fill.mtuot, minSide, ref fill.mtuou);
                    }
                    else
                    {
                        PointFloat[] aux = null;
                        RectangleRD aux2 = default(RectangleRD);
                        m_rd.mudxx(blurCenter, 0D, 2 * Math.PI, 0, 0, (minSide / 2),
                            fill.mtsnw, fill.mtuot, minSide / 2 + 1, ref aux,
                            ref aux2, ref fill.mtuou);
                    }
                }

                m_rd.mttdh(mtuuc, 0);
                m_rd.mttdg(fill.mtuou);
            }

            // Here begins the real draw:
            float w2 = rectBounds.Width;
            // Width and height are reset so that sizes enlarged by the high-quality
            // RadialStretched branch do not carry into the main pass.
            float h2 = rectBounds.Height;
            width = rectBounds.Width;
            height = rectBounds.Height;
            float width2, height2;
            width2 = w2;
            height2 = h2;

            // width2 and height2 still equal the rectangle size at this point, so coords is the
            // exact centre; the swap below does not move it.
            PointFloat coords = new PointFloat(rectBounds.X + width2 / 2.0f, rectBounds.Y + height2 / 2.0f);

            double angleRotation, angleGradientIn2DSystem;
            // For example, a shape angle of 10 with a gradient direction of 370 gives 10 + 10 =
            // 20.
            angleRotation = fill.m_dGradientDirection % 360.0;
            angleGradientIn2DSystem = ((dAngleDegrees % 360.0) + angleRotation) % 360.0;
            // A square that is not forced into 2D skips the enlargement and keeps its own size,
            // matching the rule in the focus overload.
            if (bForce2DModeIfApplicable == true || rectBounds.Width != rectBounds.Height)
            {
                if (angleRotation < 0)
                {
                    angleRotation += 360.0;
                }
                // Same quadrant folding as in the focus overload: 200° keeps width and height and
                // becomes 20°.
                if (!(angleRotation <= 90))
                {
                    if (angleRotation <= 180)
                    { float temp = h2; h2 = w2; w2 = temp; angleRotation -= 90; }
                    else if (angleRotation <= 270) { angleRotation -= 180; }
                    else { float temp = h2; h2 = w2; w2 = temp; angleRotation -= 270; }
                }

                angleRotation = MathRoutines.DegreesAsRadians(angleRotation);
                double sin1 = Math.Sin(angleRotation), cos1 = Math.Cos(angleRotation);
                // For example, 100×50 at 20° gives ceil(94.0 + 17.1) = 112 by ceil(34.2 + 47.0) =
                // 82.
                width2 = (int)Math.Ceiling(w2 * cos1 + h2 * sin1);
                height2 = (int)Math.Ceiling(w2 * sin1 + h2 * cos1);
            }
            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.No:
                    if (dAngleDegrees % 90 == 0)
                    {
                        m_rd.mttdq(rectBounds, dAngleDegrees, fill.mtsnw, fill.mtsnw, ref fill.mtuos);
                    }
                    else
                    {
                        PointFloat focalPointNormalized = new PointFloat(0.5f, 0.5f);
                        m_rd.mttdq(focalPointNormalized, coords,
                            width, height, (float)dAngleDegrees, fill.mtsnw, fill.mtsnw, ref fill.mtuos);
                    }
                    break;
                case GradientFill.Linear:
                case GradientFill.Cylindrical:
                case GradientFill.Radial:
                case GradientFill.RadialStretched:
                    // Radial and RadialStretched fall through to the last branch and draw from
                    // width and height, not width2 and height2.
                    if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                    {
                        m_rd.mudxv(new PointFloat(0.5f, 0.5f), coords, width2, height2, (float)angleGradientIn2DSystem,
                            fill.mtuot,
                            fill.mtsnw,
                            fill.mtuot, ref fill.mtuos);
                    }
                    else if (fill.m_enumGradientFillType == GradientFill.Linear)
                    {
                        m_rd.mttdq(new PointFloat(0.5f, 0.5f), coords, width2, height2, (float)angleGradientIn2DSystem,
                            fill.mtsnw,
                            fill.mtuot, ref fill.mtuos);
                    }
                    else
                    {
                        float minSide = width < height ? width : height;
                        if (bForce2DModeIfApplicable == true)
                        {
                            // In 2D mode the radius grows to cover the diagonal, just as in the
                            // focus overload.
                            minSide = (int)Math.Sqrt(width * width + height * height) + 2;
                        }
                        if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                        {
                            width = (int)(width * Math.Sqrt(2)) + 1;
                            height = (int)(height * Math.Sqrt(2)) + 1;
                            m_rd.mudxy(coords, 0, 2 * Math.PI, MathRoutines.DegreesAsRadians(dAngleDegrees), width, height, fill.mtsnw,
                                fill.mtuot, minSide, ref fill.mtuos);
                        }
                        else
                        {
                            PointFloat[] aux = null;
                            RectangleRD aux2 = default(RectangleRD);
                            m_rd.mudxx(coords, 0D, 2 * Math.PI, 0, 0, (minSide / 2),
                                fill.mtsnw, fill.mtuot, minSide / 2 + 1, ref aux,
                                ref aux2, ref fill.mtuos);
                        }
                    }
                    break;
            }
            if (fill.mtuos != null)
            {
                m_rd.mttde(fill.mtuos);
            }
            if (bUseHighQualityEffects == true)
            {
                m_rd.mttdk();
            }
        }
        #endregion Internal methods

        #region Chart Visual/Nodes Construction methods
        /// <summary>
        /// Aligns visible legends in the left and right margins in two passes, skipping any whose
        /// mtwmu is set. The first pass gathers each margin's horizontal extent, with mtwgg acting
        /// as the left edge and mtwvk as the width. The second pass moves each legend to the Left,
        /// Center or Right of that extent according to m_alignmentInVerticalMargin.
        /// </summary>
        private void mtvdc()
        {
            int iLeftMarginMin = 0, iLeftMarginMax = 0;
            // The right minimum starts at int.MaxValue so that the first right-side legend always
            // lowers it.
            int iRightMarginMin = int.MaxValue, iRightMarginMax = 0;
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LegendBoxXY legend = m_viewXY.m_listLegendBoxes[i];
                if (legend.m_bVisible == true && legend.mtwmu == false)
                {
                    switch (legend.m_position)
                    {
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            // For the left group the minimum is simply the last visible legend's
                            // mtwgg, while the maximum is the furthest right edge seen.
                            iLeftMarginMin = legend.mtxte.mtwgg;
                            if (legend.mtxte.mtwgg + legend.mtxte.mtwvk > iLeftMarginMax)
                            {
                                iLeftMarginMax = legend.mtxte.mtwgg + legend.mtxte.mtwvk;
                            }
                            break;
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                            // For the right group it is the other way round: the maximum is the
                            // last legend's right edge, and the minimum is the smallest left edge.
                            iRightMarginMax = legend.mtxte.mtwgg + legend.mtxte.mtwvk;
                            if (legend.mtxte.mtwgg < iRightMarginMin)
                            {
                                iRightMarginMin = legend.mtxte.mtwgg;
                            }
                            break;
                        case LegendBoxPosition.GraphRightMarginCenter:
                            // GraphRightMarginCenter pins the right edge to mturc − 1 and lowers
                            // the minimum to that edge minus the legend width.
                            iRightMarginMax = mturc - 1;
                            if (iRightMarginMax - legend.mtxte.mtwvk < iRightMarginMin)
                            {
                                iRightMarginMin = iRightMarginMax - legend.mtxte.mtwvk;
                            }
                            break;
                    }
                }
            }

            // Integer centres: a left extent of 0 to 120 gives 60.
            int iLeftMarginCenter = (iLeftMarginMin + iLeftMarginMax) / 2;
            int iRightMarginCenter = (iRightMarginMin + iRightMarginMax) / 2;

            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LegendBoxXY legend = m_viewXY.m_listLegendBoxes[i];
                if (legend.m_bVisible == true && legend.mtwmu == false)
                {
                    switch (legend.m_position)
                    {
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            switch (legend.m_alignmentInVerticalMargin)
                            {
                                case AlignmentInVerticalMargin.Left: legend.mtxte.mtwgg = iLeftMarginMin; break;
                                // Centring subtracts half the width from the centre. For example,
                                // centre 60 with width 80 gives 20, and Right alignment with a
                                // maximum of 120 gives 40.
                                case AlignmentInVerticalMargin.Center: legend.mtxte.mtwgg = iLeftMarginCenter - legend.mtxte.mtwvk / 2; break;
                                case AlignmentInVerticalMargin.Right: legend.mtxte.mtwgg = iLeftMarginMax - legend.mtxte.mtwvk; break;
                            }
                            break;
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                        case LegendBoxPosition.GraphRightMarginCenter:
                            switch (legend.m_alignmentInVerticalMargin)
                            {
                                case AlignmentInVerticalMargin.Left: legend.mtxte.mtwgg = iRightMarginMin; break;
                                case AlignmentInVerticalMargin.Center: legend.mtxte.mtwgg = iRightMarginCenter - legend.mtxte.mtwvk / 2; break;
                                case AlignmentInVerticalMargin.Right: legend.mtxte.mtwgg = iRightMarginMax - legend.mtxte.mtwvk; break;
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Places one legend whose position lies in the enum range GraphTopLeft to
        /// GraphBottomRight, so it relies on the enum's numeric order. Horizontal placement is done
        /// here. Top positions then get their vertical position from mtvde and bottom positions
        /// from mtvdf, while the two margin-centre positions are centred vertically on their
        /// segment.
        /// </summary>
        private void mtvdd(LegendBoxXY legend)
        {
            if (legend.mtwmu == false && LegendBoxPosition.GraphTopLeft <= legend.m_position && legend.m_position <= LegendBoxPosition.GraphBottomRight)
            {
                GraphSegmentInfo segmentInfo = m_viewXY.mtxxk;
                Boolean autoSpaceLegendBoxes = m_viewXY.m_bAutoSpaceLegendBoxes;
                Int32 iSegmentIndex = legend.m_iSegmentIndex;
                YAxesLayout layout = m_viewXY.m_axisLayout.m_YAxesLayout;
                // && binds tighter than ||, so a Layered layout always uses segment 0, while
                // Stacked falls back to 0 only when the index is past the last Y axis.
                if (layout == YAxesLayout.Layered || layout == YAxesLayout.Stacked && m_viewXY.m_listYAxes.Count - 1 < iSegmentIndex)
                {
                    iSegmentIndex = 0;
                }
                switch (legend.m_position)
                {
                    case LegendBoxPosition.GraphTopLeft:
                        // The left positions start one unit right of mtuzr but never left of the
                        // left margin plus 1.
                        legend.mtxte.mtwgg = (Int32)mtuzr + 1; //1 px between YAxis and Legend.
                        if (legend.mtxte.mtwgg < m_viewXY.m_iMarginLeft + 1)
                        {
                            legend.mtxte.mtwgg = m_viewXY.m_iMarginLeft + 1; //1 px between MarginLeft and Legend.
                        }
                        mtvde(legend, segmentInfo, autoSpaceLegendBoxes, iSegmentIndex, layout);
                        break;
                    case LegendBoxPosition.GraphTopCenter:
                        // Centred on the mtxxn rectangle: X 100 with width 400 and legend width 80
                        // gives 100 + 200 − 40 = 260.
                        legend.mtxte.mtwgg = (Int32)(m_viewXY.mtxxn.X + m_viewXY.mtxxn.Width / 2f - legend.mtxte.mtwvk / 2);
                        mtvde(legend, segmentInfo, autoSpaceLegendBoxes, iSegmentIndex, layout);
                        break;
                    case LegendBoxPosition.GraphTopRight:
                        legend.mtxte.mtwgg = (Int32)(m_viewXY.mtxxn.Right - legend.mtxte.mtwvk);
                        mtvde(legend, segmentInfo, autoSpaceLegendBoxes, iSegmentIndex, layout);
                        break;
                    case LegendBoxPosition.GraphLeftMarginCenter:
                        // The legend is centred on the segment's vertical middle. For example, top
                        // 100, bottom 300 and mtwvl 40 give 200 − 20 = 180.
                        legend.mtxte.mtwvj = (Int32)((segmentInfo.SegmentTops[iSegmentIndex] + segmentInfo.SegmentBottoms[iSegmentIndex]) / 2f
                            - legend.mtxte.mtwvl / 2);
                        break;
                    case LegendBoxPosition.GraphRightMarginCenter:
                        legend.mtxte.mtwvj = (Int32)((segmentInfo.SegmentTops[iSegmentIndex] + segmentInfo.SegmentBottoms[iSegmentIndex]) / 2f
                            - legend.mtxte.mtwvl / 2);
                        break;
                    case LegendBoxPosition.GraphBottomLeft:
                        legend.mtxte.mtwgg = (Int32)mtuzr + 1; //1 px between YAxis and Legend.
                        if (legend.mtxte.mtwgg < m_viewXY.m_iMarginLeft + 1)
                        {
                            legend.mtxte.mtwgg = m_viewXY.m_iMarginLeft + 1; //1 px between MarginLeft and Legend.
                        }
                        mtvdf(legend, segmentInfo, autoSpaceLegendBoxes, iSegmentIndex, layout);
                        break;
                    case LegendBoxPosition.GraphBottomCenter:
                        legend.mtxte.mtwgg = (Int32)(m_viewXY.mtxxn.X + m_viewXY.mtxxn.Width / 2f - legend.mtxte.mtwvk / 2);
                        mtvdf(legend, segmentInfo, autoSpaceLegendBoxes, iSegmentIndex, layout);
                        break;
                    case LegendBoxPosition.GraphBottomRight:
                        legend.mtxte.mtwgg = (Int32)(m_viewXY.mtxxn.Right - legend.mtxte.mtwvk);
                        mtvdf(legend, segmentInfo, autoSpaceLegendBoxes, iSegmentIndex, layout);
                        break;
                }
            }
        }
        /// <summary>
        /// Sets the vertical position for legends at the top of a segment, starting from the
        /// segment's top edge. With auto-spacing, the legend is lifted above the segment into the
        /// gap by its own height, half the gap and its border. Without auto-spacing, the first
        /// segment moves it down by 1 instead. Edge alignment then adds the border back, plus half
        /// the gap after segment 0.
        /// </summary>
        private void mtvde(LegendBoxXY legend, GraphSegmentInfo segmentInfo,
            Boolean bAutoSpace, int iSegmentIndex, YAxesLayout layout)
        {
            legend.mtxte.mtwvj = (Int32)segmentInfo.SegmentTops[iSegmentIndex];
            if (bAutoSpace == true)
            {
                // For example, top 200, mtwvl 30, gap 10 and border 1 give 200 − (30 + 5 + 1) =
                // 164. Half the gap uses integer division, so a gap of 7 gives 3.
                legend.mtxte.mtwvj -= legend.mtxte.mtwvl + m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth;
                // For Layered layouts or the first segment, the half gap is given back, so the
                // legend sits only its height and border above the top.
                if (layout == YAxesLayout.Layered || iSegmentIndex == 0)
                {
                    legend.mtxte.mtwvj += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
            else
            {
                if (iSegmentIndex == 0)
                {
                    legend.mtxte.mtwvj++; //1 px between target segment and Legend.
                }
            }
            // Edge alignment is ignored in Layered layouts.
            if (legend.m_alignmentInSegmentGap == AlignmentInSegmentGap.Edge && layout != YAxesLayout.Layered)
            {
                legend.mtxte.mtwvj += legend.m_iBorderWidth;
                if (0 < legend.m_iSegmentIndex)
                {
                    legend.mtxte.mtwvj += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
        }
        /// <summary>
        /// Sets the vertical position for legends at the bottom of a segment, starting from the
        /// segment's bottom edge. With auto-spacing, it moves down by half the gap plus the border.
        /// In non-Layered layouts, Edge alignment takes all of that back, and otherwise the last
        /// segment takes back the half gap. Layered layouts always take back the half gap.
        /// </summary>
        private void mtvdf(LegendBoxXY legend, GraphSegmentInfo segmentInfo,
            Boolean bAutoSpace, int iSegmentIndex, YAxesLayout layout)
        {
            legend.mtxte.mtwvj = (Int32)segmentInfo.SegmentBottoms[iSegmentIndex];
            if (bAutoSpace == true)
            {
                // For example, bottom 400, gap 10 and border 2 in a Layered layout give 400 + 5 +
                // 2 − 5 = 402.
                legend.mtxte.mtwvj += m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth;
                if (layout != YAxesLayout.Layered)
                {
                    if (legend.m_alignmentInSegmentGap == AlignmentInSegmentGap.Edge)
                    {
                        legend.mtxte.mtwvj -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + legend.m_iBorderWidth;
                    }
                    else
                    {
                        // The last segment is counted from the Y-axis segment list in Segmented
                        // layouts and from the Y-axis list in Stacked layouts.
                        if (layout == YAxesLayout.Segmented && legend.m_iSegmentIndex == m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1 ||
                        layout == YAxesLayout.Stacked && legend.m_iSegmentIndex == m_viewXY.m_listYAxes.Count - 1)
                        {
                            legend.mtxte.mtwvj -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                        }
                    }
                }
                else
                {
                    legend.mtxte.mtwvj -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
            else
            {
                // Without auto-spacing, the legend is raised by its own m_iHeight so that its
                // bottom meets the segment bottom.
                legend.mtxte.mtwvj -= legend.m_iHeight;
                if (layout != YAxesLayout.Layered && iSegmentIndex == m_viewXY.m_listYAxes.Count - 1)
                {
                    legend.mtxte.mtwvj--; //1 px between target segment and Legend.
                }
            }
        }

        /// <summary>
        /// Computes, for the legend item in a given row and column, the X positions of the
        /// checkbox, icon and label, the vertical centre, the checkbox and icon Y, and the cell's
        /// top-left corner, all shifted back by the scroll offsets. pointOffset is assigned only
        /// when bExtraSpacing is false; otherwise the caller's value is left as it was.
        /// </summary>
        private static void mtvdg(LegendBoxBase legend, int iLeft, int iTop, int iMargin,
            Int32 iScrollX, Int32 iScrollY, Int32 iRow, Int32 iColumn, Int32 iRowHeight,
            Int32 iColumnWidth, int iTextHeight, bool bExtraSpacing, bool bExcludeIconWidth,
            out Int32 iLabelX, out Int32 iCenterY, out Int32 iCheckboxX,
            out Int32 iCheckboxY, out Int32 iIconX, out Int32 iIconY, out Int32 iCellX, out Int32 iCellY, ref PointInt pointOffset)
        {
            // For example, iLeft 10, margin 4, column 1 with width 100 and no scroll give 114.
            iCheckboxX = iLeft + iMargin + iColumn * iColumnWidth - iScrollX;
            if (legend.muegx() == true)
            {
                iCheckboxX += 8;
            }
            // Each element starts where the previous one ends plus a 4-unit gap. With checkbox
            // size mtxgo 12 and icon size mtxfz 16, that gives icon 130 and label 150.
            iIconX = iCheckboxX;
            if (legend.m_bShowCheckboxes == true)
            {
                iIconX += legend.mtxgo + 4;
            }
            iLabelX = iIconX;
            if (legend.m_bShowIcons == true)
            {
                iLabelX += legend.mtxfz + 4;
            }
            // For example, top 0, margin 4, row 2 with height 20 and text height 10 give 4 + 40 +
            // 2 + 5 = 51.
            iCenterY = iTop + iMargin + iRow * iRowHeight - iScrollY + 2 + iTextHeight / 2;
            if (bExtraSpacing == true)
            {
                iCenterY += 2;
            }
            // A checkbox taller than the text pushes the centre down by half the difference: 12
            // against 10 adds 1, giving 52.
            if (legend.m_bShowCheckboxes == true && iTextHeight < legend.mtxgo)
            {
                iCenterY += (legend.mtxgo - iTextHeight) / 2;
            }
            // The checkbox is centred on iCenterY: 52 − 6 = 46. The icon Y lands back on the
            // centre, 46 + 6 = 52.
            iCheckboxY = iCenterY - legend.mtxgo / 2;
            iIconY = iCheckboxY + legend.mtxgo / 2;
            // The cell coordinates leave out the margin that the item positions include.
            iCellX = iLeft + iColumn * iColumnWidth - iScrollX;
            iCellY = iTop + iRow * iRowHeight - iScrollY;
            if (bExtraSpacing == false)
            {
                if (legend.m_bShowCheckboxes == true && legend.m_bShowIcons == true)
                {
                    // With both checkbox and icon shown, X is the distance from the checkbox to
                    // the label. Y is the margin, plus the centre-to-checkbox offset when the
                    // checkbox is taller than the text.
                    pointOffset = new PointInt(iLabelX - iCheckboxX,
                        iTextHeight < legend.mtxgo ? iCenterY - iCheckboxY + iMargin : iMargin);
                    if (bExcludeIconWidth == true)
                    {
                        pointOffset.X -= legend.mtxfz;
                    }
                }
                else if (legend.m_bShowCheckboxes == true && legend.m_bShowIcons == false)
                {
                    // With only the checkbox shown, 4 extra units are added on X.
                    pointOffset = new PointInt(iLabelX - iCheckboxX + 4,
                        iTextHeight < legend.mtxgo ? iCenterY - iCheckboxY + iMargin : iMargin);
                }
                else if (legend.m_bShowCheckboxes != true && legend.m_bShowIcons == true)
                {
                    // With only the icon shown, the Auto and HorizontalRowSpan layouts use a plain
                    // margin offset, while other layouts use the icon-to-label distance.
                    if (legend.m_layout == LegendBoxLayout.Auto || legend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        pointOffset = new PointInt(iMargin, iMargin);
                    }
                    else
                    {
                        pointOffset = new PointInt(iLabelX - iIconX, iMargin);
                    }
                }
                else
                {
                    pointOffset = new PointInt(iMargin, iMargin);
                }
                // When muegx is true, the offset X gets the same 8-unit shift that was applied to
                // the checkbox X.
                if (legend.muegx() == true)
                {
                    pointOffset.X += 8;
                }
            }
        }
        #endregion Chart Visual/Nodes Construction methods
    }
}
