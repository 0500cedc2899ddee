/*
 * Draws a Fill into a rectangle, or into the shape used when isRectangle is false, through m_rd,
 * and lays out legend box items. qbtso and qbtsp follow the same steps. They return early on a
 * null or FillStyle.No fill. When useClipMask is set, they build a mask into fill.nvjex and pass
 * it to m_rd.mcrim. They then pick an m_rd call by m_enumGradientFillType that writes fill.nvjev,
 * send a non-null nvjev to mcrje, and end with mcrid if the mask was opened. qbtsq, qbtsr, qbtss
 * and qbtst place legend boxes by writing nvjjy.ixmud and nvjjy.ixmue. qbtsu and qbtsv compute the
 * coordinates of one item from its row and column.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Definitions;
using System.Runtime.CompilerServices;
using ElvaRo.WinForms.Charting.Collections;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using ElvaRo.WinForms.Charting.Fonts;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using static ElvaRo.nNameJFTEJEw;

namespace ElvaRo.WinForms.Charting {
    // Chart control.
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region METHODS

        #region RENDERING

        /// <summary>
        /// Fills rect with fill at the given angle about rotationCenter, given as fractions of the
        /// rect size where (0.5, 0.5) is the middle. qbtsp does the same but always rotates about
        /// the middle. The fill's nvjex and nvjev fields are passed by ref, so the m_rd calls below
        /// may replace them. Whatever nvjev holds after the switch is what reaches mcrje.
        /// </summary>
        internal void qbtso(RectangleRD rect, PointFloat rotationCenter, double angle, Fill fill, bool isRectangle, bool useClipMask)
        {
            // A null fill or FillStyle.No draws nothing and opens no mask, so the closing mcrid at
            // the end is never reached without its mcrim.
            if (fill == null || fill.m_enumStyle == FillStyle.No)
            {
                return;
            }

            //Set center of rotation
            PointFloat rotationPoint = rotationCenter;

            // These locals can be enlarged inside the mask branch for RadialStretched, so they are
            // reset from rect before the main drawing.
            float width = rect.Width;
            float height = rect.Height;

            // Mask pass: builds a white shape into fill.nvjex, then calls mcrgk(oapeu, 0) and
            // mcrim(nvjex). The matching mcrid call is the last step of this method.
            if (useClipMask)
            {
                var ourCenterPo = new PointFloat(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
                // Offset of the rect middle from the rotation center, with Y sign flipped. For a
                // 100 by 50 rect and rotationCenter (0, 0) it is (50, -25). It is passed through
                // kjldk with the angle in radians and then added to the middle point.
                var ourLocalPoin = new PointFloat((0.5f - rotationCenter.X) * width, (rotationCenter.Y - 0.5f) * height);
                var ourCenterLo = MathRoutines.kjldk(new PointFloat(ourLocalPoin.X, ourLocalPoin.Y), MathRoutines.DegreesAsRadians(angle));

                // The offset is cast to int before it is applied, so the shifted center moves in
                // whole units only.
                ourCenterPo.X += (int)ourCenterLo.X;
                ourCenterPo.Y -= (int)ourCenterLo.Y;

                var ourShadEffect = new PointFloat(0.5f, 0.5f);


                if (isRectangle)
                {
                    
                    // Only a multiple of 90 degrees about the exact middle takes the rect-based
                    // overload. Negative multiples also qualify, because -90 % 90 is -0, which
                    // equals 0.
                    if (angle % 90 == 0 && rotationPoint.X == 0.5 && rotationPoint.Y == 0.5)
                    {
                        m_rd.mcrmu(rect, angle, ColorRD.White, ColorRD.White, ref fill.nvjex);
                    }
                    else
                    {
                        m_rd.mcrmu(ourShadEffect, ourCenterPo, width, height, (float)angle, ColorRD.White, ColorRD.White, ref fill.nvjex);
                    }
                }
                else
                {
                    // For a non-rectangular shape the size is the smaller side. A 100 by 50 rect
                    // gives 50, and mcrln then gets 25 and 26 as its two radius-like arguments.
                    float ourCirRad = width < height ? width : height;

                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        // RadialStretched scales both sides by the square root of 2 and adds 1. A
                        // width of 100 becomes about 142.42 here, which stays a float, while the
                        // main pass below truncates the same value to 142.
                        width = (float)(width * Math.Sqrt(2) + 1);

                        height = (float)(height * Math.Sqrt(2) + 1);

                        m_rd.mcrls(ourCenterPo, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), width, height, fill.nvjes, fill.nvjew, ourCirRad, ref fill.nvjex);
                    }
                    else
                    {
                        // mcrln takes these two by ref; their values are not read again in this
                        // method.
                        PointFloat[] ourNoData = null;
                        RectangleRD ourNoData2 = new RectangleRD();

                        m_rd.mcrln(ourCenterPo, 0, Math.PI * 2, 0, 0, ourCirRad / 2, fill.nvjes, fill.nvjew, ourCirRad / 2 + 1, ref ourNoData, ref ourNoData2, ref fill.nvjex);
                    }
                }

                m_rd.mcrgk(oapeu, 0);

                m_rd.mcrim(fill.nvjex);
            }

            //Usual=====================================================================================================

            width = rect.Width;
            height = rect.Height;

            float gradientWidth = rect.Width;
            float gradientHeight = rect.Height;

            // gradientCenter starts at the rect middle. For gradient fills it is then shifted by
            // the rotated rotation-center offset.
            PointFloat gradientCenter = new PointFloat(rect.X + gradientWidth / 2f, rect.Y + gradientHeight / 2f);

            switch (fill.m_enumGradientFillType)
            {
                // Any fill type not listed below, including a solid fill, goes through mcrmu. It
                // passes fill.nvjes in both of the slots the mask pass fills with ColorRD.White.
                default:
                    if (angle % 90 == 0 && rotationPoint.X == 0.5 && rotationPoint.Y == 0.5)
                    {
                        m_rd.mcrmu(rect, angle, fill.nvjes, fill.nvjes, ref fill.nvjev);
                    }
                    else
                    {
                        // In this case rotationPoint is passed unchanged, so the rotation center
                        // reaches mcrmu directly. The gradient cases instead fold it into
                        // gradientCenter.
                        m_rd.mcrmu(new PointFloat(rotationPoint.X, rotationPoint.Y), gradientCenter, width, height, (float)angle, fill.nvjes, fill.nvjes, ref fill.nvjev);
                    }
                    break;
                case GradientFill.Cylindrical:
                case GradientFill.RadialStretched:
                case GradientFill.Elliptical:
                case GradientFill.Linear:
                    {
                        // Same offset as in the mask pass. Once it is added to gradientCenter,
                        // rotationPoint is reset to the middle, so the m_rd calls receive (0.5,
                        // 0.5) plus a shifted center.
                        var modLoctPoint = new PointFloat((0.5f - rotationCenter.X) * width, (rotationCenter.Y - 0.5f) * height);
                        var gradCenPoint = MathRoutines.kjldk(new PointFloat(modLoctPoint.X, modLoctPoint.Y), MathRoutines.DegreesAsRadians(angle));

                        gradientCenter.X += (int)gradCenPoint.X;

                        gradientCenter.Y -= (int)gradCenPoint.Y;

                        rotationPoint.X = 0.5f;

                        rotationPoint.Y = 0.5f;

                        double direction = fill.m_dGradientDirection % 360;
                        // The gradient angle is the shape angle plus the fill direction, each
                        // reduced modulo 360. Angle 30 with direction 400 gives (30 + 40) % 360 =
                        // 70. The result can be negative when either input is negative.
                        double gradientAngle = (angle % 360 + direction) % 360;

                        if ((fill.m_enumGradientFillType == GradientFill.Cylindrical) || (fill.m_enumGradientFillType == GradientFill.Linear))
                        {
                            // The enlarged gradient bounds are computed only for rectangles or
                            // non-square shapes. A square round shape keeps gradientWidth and
                            // gradientHeight equal to the rect size.
                            if ((isRectangle) || (rect.Width != rect.Height))
                            {
                                direction = fill.m_dGradientDirection % 360;
                                gradientAngle = (angle % 360 + direction) % 360;

                                float ourNewW = rect.Width;
                                float ourNewH = rect.Height;

                                width = rect.Width;
                                height = rect.Height;

                                // Folds direction into 0 to 90 degrees. For the 90 to 180 and 270
                                // to 360 ranges it swaps the sides, so the cos and sin formula
                                // below only ever sees a first-quadrant angle.
                                if (direction < 0)
                                {
                                    direction += 360;
                                }

                                if (direction > 90)
                                {
                                    if (direction <= 180)
                                    {
                                        var ourT = ourNewH;
                                        ourNewH = ourNewW;
                                        ourNewW = ourT;
                                        direction -= 90;
                                    }
                                    else if (direction <= 270)
                                    {
                                        direction -= 180;
                                    }
                                    else
                                    {
                                        var ourT = ourNewH;
                                        ourNewH = ourNewW;
                                        ourNewW = ourT;
                                        direction -= 270;
                                    }
                                }

                                direction = MathRoutines.DegreesAsRadians(direction);
                                var ourSin = Math.Sin(direction);
                                var ourCos = Math.Cos(direction);

                                // Ceiling of the projected extent. For a 100 by 50 rect at
                                // direction 30: width = ceil(100·0.866 + 50·0.5) = 112 and height
                                // = ceil(100·0.5 + 50·0.866) = 94. At direction 120 the sides are
                                // swapped, giving 94 by 112.
                                gradientWidth = (int)Math.Ceiling(ourNewW * ourCos + ourNewH * ourSin);

                                gradientHeight = (int)Math.Ceiling(ourNewW * ourSin + ourNewH * ourCos);
                            }

                        }
                      
                        switch (fill.m_enumGradientFillType)
                        {
                            case GradientFill.Cylindrical:
                                // Cylindrical passes nvjew, nvjes, nvjew, with nvjew at both ends.
                                // Linear below passes only nvjes then nvjew.
                                m_rd.mcrlq(new PointFloat(rotationPoint.X, rotationPoint.Y), gradientCenter, gradientWidth, gradientHeight, (float)gradientAngle, fill.nvjew, fill.nvjes, fill.nvjew, ref fill.nvjev);
                                break;
                            case GradientFill.Linear:
                                m_rd.mcrmu(new PointFloat(rotationPoint.X, rotationPoint.Y), gradientCenter, gradientWidth, gradientHeight, (float)gradientAngle, fill.nvjes, fill.nvjew, ref fill.nvjev);
                                break;
                            // Elliptical and RadialStretched land here. The radius is the smaller
                            // side, or for a rectangle the truncated diagonal plus 2: a 100 by 50
                            // rect gives (int)111.8 + 2 = 113.
                            default:
                                float radius = width < height ? width : height;

                                if (isRectangle)
                                {
                                    radius = (int)Math.Sqrt(width * width + height * height) + 2;
                                }

                                if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                                {
                                    // Unlike the mask pass, these stretched sizes are truncated to
                                    // int: 100 becomes (int)142.42 = 142.
                                    width = (int)(width * Math.Sqrt(2) + 1);

                                    height = (int)(height * Math.Sqrt(2) + 1);

                                    m_rd.mcrls(gradientCenter, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), width, height, fill.nvjes, fill.nvjew, radius, ref fill.nvjev);
                                }
                                else
                                {
                                    PointFloat[] ourNoData1 = null;
                                    RectangleRD ourNoData2 = new RectangleRD();

                                    m_rd.mcrln(gradientCenter, 0, Math.PI * 2, 0, 0, radius / 2, fill.nvjes, fill.nvjew, radius / 2 + 1, ref ourNoData1, ref ourNoData2, ref fill.nvjev);
                                }
                                break;
                        }
                    }
                    break;
            }

            //===========================================================================================================

            if (fill.nvjev != null)
            {
                m_rd.mcrje(fill.nvjev);
            }

            // Closes the mask opened by mcrim above. Both calls depend on the same useClipMask
            // value, so they always come as a pair.
            if (useClipMask)
            {
                m_rd.mcrid();
            }
        }

        /// <summary>
        /// Same drawing flow as qbtso but always about the middle of rect. It checks only angle %
        /// 90 for the rect-based overload, and it computes the gradient bounds for every fill type
        /// before choosing the m_rd call.
        /// </summary>
        internal void qbtsp(RectangleRD rect, double angle, Fill fill, bool isRectangle, bool useClipMask)
        {
            // Returns before any mask is opened, so mcrim and mcrid stay paired.
            if (fill == null || fill.m_enumStyle == FillStyle.No)
            {
                return;
            }

            float width = rect.Width;
            float height = rect.Height;

            if (useClipMask)
            {
                // In the mask pass the center is the plain rect middle, with no rotation offset.
                var ourCenterPo = new PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                var ourShaderPo = new PointFloat(0.5f, 0.5f);

                if (isRectangle)
                {
                    if (angle % 90 == 0)
                    {
                        m_rd.mcrmu(rect, angle, ColorRD.White, ColorRD.White, ref fill.nvjex);
                    }
                    else
                    {
                        m_rd.mcrmu(ourShaderPo, ourCenterPo, width, height, (float)angle, ColorRD.White, ColorRD.White, ref fill.nvjex);
                    }
                }
                else
                {
                    // Smaller side as the size of the non-rectangular mask, halved for mcrln as in
                    // qbtso.
                    float ourCirRad = width < height ? width : height;

                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        width = (float)(width * Math.Sqrt(2) + 1);

                        height = (float)(height * Math.Sqrt(2) + 1);

                        m_rd.mcrls(ourCenterPo, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), width, height, fill.nvjes, fill.nvjew, ourCirRad, ref fill.nvjex);
                    }
                    else
                    {
                        PointFloat[] ourNoData = null;
                        RectangleRD ourNoData2 = new RectangleRD();

                        m_rd.mcrln(ourCenterPo, 0, Math.PI * 2, 0, 0, ourCirRad / 2, fill.nvjes, fill.nvjew, ourCirRad / 2 + 1, ref ourNoData, ref ourNoData2, ref fill.nvjex);
                    }
                }

                m_rd.mcrgk(oapeu, 0);

                m_rd.mcrim(fill.nvjex);
            }

            //Usual=====================================================================================================
            var boundsWidth = rect.Width;
            var boundsHeight = rect.Height;

            width = rect.Width;
            height = rect.Height;

            float gradientWidth = boundsWidth;
            float gradientHeight = boundsHeight;

            var gradientCenter = new PointFloat(rect.X + gradientWidth / 2, rect.Y + gradientHeight / 2);

            var direction = fill.m_dGradientDirection % 360;

            // Angle plus direction modulo 360. Angle 45 with direction 90 gives 135.
            var gradientAngle = (angle % 360 + direction) % 360;

            // Rectangles and non-square shapes get projected gradient bounds, using the same
            // quadrant folding as qbtso. A square non-rectangular shape keeps the rect size.
            if (isRectangle || rect.Width != rect.Height)
            {
                if (direction < 0)
                {
                    direction += 360;
                }

                if (direction > 90)
                {
                    if (direction <= 180)
                    {
                        var temp = boundsHeight;
                        boundsHeight = boundsWidth;
                        boundsWidth = temp;
                        direction -= 90;
                    }
                    else if (direction <= 270)
                    {
                        direction -= 180;
                    }
                    else
                    {
                        var temp = boundsHeight;
                        boundsHeight = boundsWidth;
                        boundsWidth = temp;
                        direction -= 270;
                    }
                }

                direction = MathRoutines.DegreesAsRadians(direction);
                var sinDirection = Math.Sin(direction);
                var cosDirection = Math.Cos(direction);

                // Example: a 200 by 100 rect with direction 200 folds to 20 degrees with no swap,
                // giving ceil(200·0.940 + 100·0.342) = 223 by ceil(200·0.342 + 100·0.940) = 163.
                gradientWidth = (int)Math.Ceiling(boundsWidth * cosDirection + boundsHeight * sinDirection);

                gradientHeight = (int)Math.Ceiling(boundsWidth * sinDirection + boundsHeight * cosDirection);
            }
            else
            {
                direction = MathRoutines.DegreesAsRadians(direction);
            }

            //=========================================================================

            switch (fill.m_enumGradientFillType)
            {
                default:
                    // Multiples of 90 use the rect overload. Other angles rotate about (0.5, 0.5)
                    // at the rect middle with nvjes in both color slots.
                    if (angle % 90 == 0)
                    {
                        m_rd.mcrmu(rect, angle, fill.nvjes, fill.nvjes, ref fill.nvjev);
                    }
                    else
                    {
                        var ourNoData = new PointFloat(0.5f, 0.5f);

                        m_rd.mcrmu(ourNoData, gradientCenter, width, height, (float)angle, fill.nvjes, fill.nvjes, ref fill.nvjev);
                    }
                    break;
                case GradientFill.Cylindrical:
                case GradientFill.RadialStretched:
                case GradientFill.Elliptical:
                case GradientFill.Linear:
                    {
                        var shaderCenter = new PointFloat(0.5f, 0.5f);

                        switch (fill.m_enumGradientFillType)
                        {
                            case GradientFill.Cylindrical:
                                m_rd.mcrlq(shaderCenter, gradientCenter, gradientWidth, gradientHeight, (float)gradientAngle, fill.nvjew, fill.nvjes, fill.nvjew, ref fill.nvjev);
                                break;
                            case GradientFill.Linear:
                                m_rd.mcrmu(shaderCenter, gradientCenter, gradientWidth, gradientHeight, (float)gradientAngle, fill.nvjes, fill.nvjew, ref fill.nvjev);
                                break;
                            default:
                                // Smaller side, or for a rectangle the truncated diagonal plus 2.
                                // It is used by mcrls as given and by mcrln halved.
                                float ourCirRad = width < height ? width : height;

                                if (isRectangle)
                                {
                                    ourCirRad = (int)Math.Sqrt(width * width + height * height) + 2;
                                }

                                if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                                {
                                    width = (int)(width * Math.Sqrt(2) + 1);

                                    height = (int)(height * Math.Sqrt(2) + 1);

                                    m_rd.mcrls(gradientCenter, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(angle), width, height, fill.nvjes, fill.nvjew, ourCirRad, ref fill.nvjev);
                                }
                                else
                                {
                                    PointFloat[] ourNoData1 = null;
                                    RectangleRD ourNoData2 = new RectangleRD();
                                    m_rd.mcrln(gradientCenter, 0, Math.PI * 2, 0, 0, ourCirRad / 2, fill.nvjes, fill.nvjew, ourCirRad / 2 + 1, ref ourNoData1, ref ourNoData2, ref fill.nvjev);
                                }
                                break;
                        }
                    break;
                    }
            }

            //===========================================================================

            if (fill.nvjev != null)
            {
                m_rd.mcrje(fill.nvjev);
            }

            // Matches the mcrim call in the mask pass.
            if (useClipMask)
            {
                m_rd.mcrid();
            }
        }
        #endregion

        /// <summary>
        /// Aligns visible boxes in the side margins along one axis in two passes. The first pass
        /// finds a shared span per side. The second places each box at the start, center or end of
        /// that span by its m_alignmentInVerticalMargin. Boxes with nvjfy set, and TopCenter and
        /// BottomCenter boxes, are skipped; other positions are not touched.
        /// </summary>
        private void qbtsq()
        {
            int leftStart = 0, leftEnd = 0;
            // rightStart keeps int.MaxValue only when no right-side box exists, and then the
            // second pass never reads it.
            int rightStart = int.MaxValue;
            int rightEnd = 0;
            
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LegendBoxXY box = m_viewXY.m_listLegendBoxes[i];
                if (box.m_bVisible && !box.nvjfy)
                {
                    switch (box.m_position)
                    {
                        case LegendBoxPosition.TopCenter:
                        case LegendBoxPosition.BottomCenter:
                            continue;
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            // leftStart takes the ixmud of the last left-side box in list order,
                            // while leftEnd keeps the largest ixmud plus ixmuf.
                            leftStart = box.nvjjy.ixmud;
                            if (leftEnd < box.nvjjy.ixmud + box.nvjjy.ixmuf) leftEnd = box.nvjjy.ixmud + box.nvjjy.ixmuf;
                            continue;
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                            // On the right the roles are reversed: rightEnd comes from the last
                            // box in list order, and rightStart keeps the smallest ixmud.
                            rightEnd = box.nvjjy.ixmud + box.nvjjy.ixmuf;
                            if (box.nvjjy.ixmud < rightStart) rightStart = box.nvjjy.ixmud;
                            continue;
                        case LegendBoxPosition.GraphRightMarginCenter:
                            // A GraphRightMarginCenter box sets the span end to oapci - 1 and
                            // lowers rightStart to fit its ixmuf before that end.
                            rightEnd = oapci - 1;
                            if (rightEnd - box.nvjjy.ixmuf < rightStart) rightStart = rightEnd - box.nvjjy.ixmuf;
                            continue;
                        default:
                            continue;
                    }
                }
            }

            // Example: left boxes with ixmud 10 and ixmuf 80, and ixmud 10 and ixmuf 60, give a
            // span of 10 to 90 with center 50. A 60-wide box then gets 10 for Left, 20 for Center
            // and 30 for Right.
            int leftCenter = (leftStart + leftEnd) / 2;
            int rightCenter = (rightStart + rightEnd) / 2;

            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LegendBoxXY box = m_viewXY.m_listLegendBoxes[i];
                if (box.m_bVisible && !box.nvjfy)
                {
                    switch (box.m_position)
                    {
                        case LegendBoxPosition.TopCenter:
                        case LegendBoxPosition.BottomCenter:
                            continue;
                        case LegendBoxPosition.TopLeft:
                        case LegendBoxPosition.LeftCenter:
                        case LegendBoxPosition.BottomLeft:
                        case LegendBoxPosition.GraphLeftMarginCenter:
                            switch (box.m_alignmentInVerticalMargin)
                            {
                                case AlignmentInVerticalMargin.Left:
                                    box.nvjjy.ixmud = leftStart;
                                    break;
                                case AlignmentInVerticalMargin.Center:
                                    box.nvjjy.ixmud = leftCenter - box.nvjjy.ixmuf / 2;
                                    break;
                                case AlignmentInVerticalMargin.Right:
                                    box.nvjjy.ixmud = leftEnd - box.nvjjy.ixmuf;
                                    break;
                            }
                            continue;
                        case LegendBoxPosition.TopRight:
                        case LegendBoxPosition.RightCenter:
                        case LegendBoxPosition.BottomRight:
                        // GraphRightMarginCenter is placed in the right span here, although in the
                        // first pass it only defined that span.
                        case LegendBoxPosition.GraphRightMarginCenter:
                            switch (box.m_alignmentInVerticalMargin)
                            {
                                case AlignmentInVerticalMargin.Left:
                                    box.nvjjy.ixmud = rightStart;
                                    continue;
                                case AlignmentInVerticalMargin.Center:
                                    box.nvjjy.ixmud = rightCenter - box.nvjjy.ixmuf / 2;
                                    continue;
                                case AlignmentInVerticalMargin.Right:
                                    box.nvjjy.ixmud = rightEnd - box.nvjjy.ixmuf;
                                    continue;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Places a box anchored to the graph area. It sets nvjjy.ixmud from the left margin or
        /// from m_viewXY.nvjlz, then sets nvjjy.ixmue through qbtss for top positions and qbtst for
        /// bottom positions. The margin-center positions get only a vertical midpoint. Boxes with
        /// nvjfy set, and positions not listed, are left as they are.
        /// </summary>
        private void qbtsr(LegendBoxXY box)
        {
            if (box.nvjfy)
            {
                return;
            }

            GraphSegmentInfo ourGraphMargins = m_viewXY.nvjlv;

            bool ourNeedShift = m_viewXY.m_bAutoSpaceLegendBoxes;

            int ourIndex = box.m_iSegmentIndex;

            YAxesLayout ourYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // && binds tighter than ||, so a Layered layout always uses segment 0. A Stacked
            // layout falls back to 0 only when the index is past the last Y axis.
            if (ourYAxesLayout == YAxesLayout.Layered || ourYAxesLayout == YAxesLayout.Stacked && m_viewXY.m_listYAxes.Count - 1 < ourIndex)
            {
                ourIndex = 0;
            }

            switch (box.m_position)
            {
                case LegendBoxPosition.GraphTopLeft:
                    // Starts just after oapki, but never left of m_iMarginLeft + 1.
                    box.nvjjy.ixmud = (int)oapki + 1;
                    if (box.nvjjy.ixmud < m_viewXY.m_iMarginLeft + 1)
                    {
                        box.nvjjy.ixmud = m_viewXY.m_iMarginLeft + 1;
                    }
                    qbtss(box, ourGraphMargins, ourNeedShift, ourIndex, ourYAxesLayout);
                    return;

                case LegendBoxPosition.GraphTopCenter:
                    // Centers the box on nvjlz: an nvjlz with X 100 and Width 400 and a box with
                    // ixmuf 80 gives 100 + 200 - 40 = 260.
                    box.nvjjy.ixmud = (int)(m_viewXY.nvjlz.X + ((m_viewXY.nvjlz.Width / 2) - (box.nvjjy.ixmuf / 2)));
                    qbtss(box, ourGraphMargins, ourNeedShift, ourIndex, ourYAxesLayout);
                    return;

                case LegendBoxPosition.GraphTopRight:
                    // Right-aligns the box so that ixmud plus ixmuf equals nvjlz.Right.
                    box.nvjjy.ixmud = (int)(m_viewXY.nvjlz.Right - box.nvjjy.ixmuf);
                    qbtss(box, ourGraphMargins, ourNeedShift, ourIndex, ourYAxesLayout);
                    return;

                case LegendBoxPosition.GraphLeftMarginCenter:
                    // Midpoint of the segment minus half of ixmug: top 100, bottom 300 and ixmug
                    // 40 give 200 - 20 = 180.
                    box.nvjjy.ixmue = (int)((ourGraphMargins.SegmentTops[ourIndex] + ourGraphMargins.SegmentBottoms[ourIndex]) * 0.5f - box.nvjjy.ixmug / 2);
                    return;

                case LegendBoxPosition.GraphRightMarginCenter:
                    box.nvjjy.ixmue = (int)((ourGraphMargins.SegmentTops[ourIndex] + ourGraphMargins.SegmentBottoms[ourIndex]) * 0.5f - box.nvjjy.ixmug / 2);
                    return;

                case LegendBoxPosition.GraphBottomLeft:
                    box.nvjjy.ixmud = (int)oapki + 1;
                    if (box.nvjjy.ixmud < m_viewXY.m_iMarginLeft + 1)
                    {
                        box.nvjjy.ixmud = m_viewXY.m_iMarginLeft + 1;
                    }
                    qbtst(box, ourGraphMargins, ourNeedShift, ourIndex, ourYAxesLayout);
                    return;

                case LegendBoxPosition.GraphBottomCenter:
                    box.nvjjy.ixmud = (int)(m_viewXY.nvjlz.X + ((m_viewXY.nvjlz.Width / 2) - (box.nvjjy.ixmuf / 2)));
                    qbtst(box, ourGraphMargins, ourNeedShift, ourIndex, ourYAxesLayout);
                    return;

                case LegendBoxPosition.GraphBottomRight:
                    box.nvjjy.ixmud = (int)(m_viewXY.nvjlz.Right - box.nvjjy.ixmuf);
                    qbtst(box, ourGraphMargins, ourNeedShift, ourIndex, ourYAxesLayout);
                    return;
            }
        }

        /// <summary>
        /// Sets ixmue from the top of the chosen segment. With autoSpace it moves the box up by
        /// ixmug, half the segment gap and the border width, and gives back half the gap for
        /// Layered or for the first segment.
        /// </summary>
        private void qbtss(LegendBoxXY box, GraphSegmentInfo segments, bool autoSpace, int segmentIndex, YAxesLayout layout)
        {
            box.nvjjy.ixmue = (int)segments.SegmentTops[segmentIndex];

            if (autoSpace)
            {
                // Example: top 50, ixmug 30, gap 10 and border 1 give 50 - 36 = 14. For segment 0
                // or Layered, adding 5 back gives 19.
                box.nvjjy.ixmue -= box.nvjjy.ixmug + m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + box.m_iBorderWidth;

                if (layout == YAxesLayout.Layered || segmentIndex == 0)
                {
                    box.nvjjy.ixmue += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
            else
            {
                if (segmentIndex == 0)
                {
                    box.nvjjy.ixmue++;
                }
            }

            // This step tests the box's own m_iSegmentIndex rather than segmentIndex, which qbtsr
            // may have reset to 0.
            if (box.m_alignmentInSegmentGap == 0 &&
                layout != YAxesLayout.Layered)

            {
                box.nvjjy.ixmue += box.m_iBorderWidth;

                if (0 < box.m_iSegmentIndex)
                {
                    box.nvjjy.ixmue += m_viewXY.m_axisLayout.m_iSegmentsGap / 2;
                }
            }
        }

        /// <summary>
        /// Sets ixmue from the bottom of the chosen segment. With autoSpace the net shift depends
        /// on layout and alignment. Without autoSpace the box moves up by its own m_iHeight.
        /// </summary>
        private void qbtst(LegendBoxXY box, GraphSegmentInfo segments, bool autoSpace, int segmentIndex, YAxesLayout layout)
        {
            box.nvjjy.ixmue = (int)segments.SegmentBottoms[segmentIndex];

            if (autoSpace)
            {
                // Example: bottom 400, gap 10 and border 1 give 406. Zero alignment then undoes
                // this back to 400. The last Segmented or Stacked segment, and Layered, keep only
                // the border, giving 401.
                box.nvjjy.ixmue += m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + box.m_iBorderWidth;

                if (layout != YAxesLayout.Layered)
                {
                    if (box.m_alignmentInSegmentGap == 0)
                    {
                        box.nvjjy.ixmue -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2 + box.m_iBorderWidth;

                        return;
                    }
                    else
                    {
                        if (layout == YAxesLayout.Segmented && box.m_iSegmentIndex == m_viewXY.m_axisLayout.m_listYAxisSegments.Count - 1 ||

                           layout == YAxesLayout.Stacked && box.m_iSegmentIndex == m_viewXY.m_listYAxes.Count - 1)
                        {
                            box.nvjjy.ixmue -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;

                            return;
                        }
                    }
                }
                else
                {
                    box.nvjjy.ixmue -= m_viewXY.m_axisLayout.m_iSegmentsGap / 2;

                    return;
                }
            }
            else
            {
                // Without autoSpace the box ends at the segment bottom. It goes one more unit up
                // when the segment is the last Y axis, unless the layout is Layered.
                box.nvjjy.ixmue -= box.m_iHeight;

                if (layout != YAxesLayout.Layered && segmentIndex == m_viewXY.m_listYAxes.Count - 1)
                {
                    box.nvjjy.ixmue--;
                }
            }
        }

        /// <summary>
        /// Computes, for one item at row and column, the X and Y of its checkbox, icon, text and
        /// item cell. Elements are laid out left to right, each followed by a 4-unit gap.
        /// textOffset is written only when noTextOffset is false; otherwise the caller's value
        /// stays.
        /// </summary>
        private static void qbtsu(LegendBoxBase box, int left, int top, int padding, int offsetX,
                                                      int offsetY, int row, int column, int rowHeight,
                                                              int columnWidth, int itemHeight, bool noTextOffset, bool hideIcon,
                                                                                                  out int textX,
                                                                                                  out int textY,
                                                                                                  out int checkboxX,
                                                                                                  out int checkboxY,
                                                                                                  out int iconX,
                                                                                                  out int iconY,
                                                                                                  out int itemX,
                                                                                                  out int itemY,
                                                                                                  ref PointInt textOffset)
        {
            // Example: left 10, padding 4, column 1, columnWidth 120 and offsetX 0 give 134. With
            // nvjij 12, iconX is 150; with nvjhu 16, textX is 170. Each element shifts right by 8
            // when wkqjl() is true.
            checkboxX = left + padding + column * columnWidth - offsetX;

            if (box.wkqjl()) checkboxX += 8;

            iconX = checkboxX;

            if (box.m_bShowCheckboxes) iconX += box.nvjij + 4;

            textX = iconX;

            if (box.m_bShowIcons) textX += box.nvjhu + 4;

            // Example: top 20, padding 4, row 2, rowHeight 18 and offsetY 0 give 62. An itemHeight
            // of 10 below an nvjij of 12 then adds 1, giving 63.
            textY = top + padding + row * rowHeight - offsetY + 2;

            if (noTextOffset) textY = textY + 2;

            if (box.m_bShowCheckboxes && itemHeight < box.nvjij)
            {
                textY += (box.nvjij - itemHeight) / 2;
            }

            // Continuing the example: 63 + 5 - 6 - 4 = 58. iconY is then 58 + 6 = 64.
            checkboxY = textY + itemHeight / 2 - box.nvjij / 2 - 4;

            iconY = checkboxY + box.nvjij / 2;

            // The item cell origin leaves out padding and the 2-unit text nudge: 130 and 56 in the
            // example.
            itemX = left + column * columnWidth - offsetX;

            itemY = top + row * rowHeight - offsetY;

            if (!noTextOffset)
            {
                if (box.m_bShowCheckboxes && box.m_bShowIcons)
                {
                    // With both checkbox and icon, X spans from the checkbox to the text. Y
                    // includes the drop from checkbox to text only when the checkbox is taller
                    // than the item.
                    textOffset = new PointInt(
                        textX - checkboxX,
                        itemHeight < box.nvjij ? textY - checkboxY + padding : padding
                    );

                    // hideIcon affects this method only here, removing the icon width from the
                    // offset while textX still leaves room for it.
                    if (hideIcon) textOffset.X -= box.nvjhu;
                }
                else if (box.m_bShowCheckboxes && !box.m_bShowIcons)
                {
                    textOffset = new PointInt(
                        textX - checkboxX + 4,
                        itemHeight < box.nvjij ? textY - checkboxY + padding : padding
                    );
                }
                else if (!box.m_bShowCheckboxes && box.m_bShowIcons)
                {
                    // Icon only: Vertical and HorizontalRowSpan layouts use plain padding. Other
                    // layouts use the distance from icon to text.
                    if (box.m_layout == LegendBoxLayout.Vertical || box.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        textOffset = new PointInt(padding, padding);
                    }
                    else
                    {
                        textOffset = new PointInt(textX - iconX, padding);
                    }
                }
                else
                {
                    textOffset = new PointInt(padding, padding);
                }

                // The extra 8 matches the shift given to checkboxX when wkqjl() is true.
                if (box.wkqjl()) textOffset.X += 8;
            }
        }

        /// <summary>
        /// Variant of qbtsu in which hideIcon removes the icon from the layout entirely.
        /// noTextOffset lowers the text by 4 instead of 2, and the textOffset cases use different
        /// constants.
        /// </summary>
        private static void qbtsv(LegendBoxBase box, int left, int top, int padding, int offsetX,
                                                      int offsetY, int row, int column, int rowHeight,
                                                              int columnWidth, int itemHeight, bool noTextOffset, bool hideIcon,
                                                                                                  out int textX,
                                                                                                  out int textY,
                                                                                                  out int checkboxX,
                                                                                                  out int checkboxY,
                                                                                                  out int iconX,
                                                                                                  out int iconY,
                                                                                                  out int itemX,
                                                                                                  out int itemY,
                                                                                                  ref PointInt textOffset)
        {
            // An icon counts only if the box shows icons and hideIcon is false. This flag then
            // moves textX and selects the textOffset case.
            bool ourDrawIcons = box.m_bShowIcons && !hideIcon;

            checkboxX = left + padding + column * columnWidth - offsetX;

            if (box.wkqjl()) checkboxX += 8;

            iconX = checkboxX;

            if (box.m_bShowCheckboxes) iconX += box.nvjij + 4;

            textX = iconX;

            if (ourDrawIcons) textX += box.nvjhu + 4;

            textY = top + padding + row * rowHeight - offsetY + 2;

            // Lowers the text by 4 where qbtsu uses 2.
            if (noTextOffset) textY = textY + 4;

            if (box.m_bShowCheckboxes && itemHeight < box.nvjij)
            {
                textY += (box.nvjij - itemHeight) / 2;
            }

            checkboxY = textY + itemHeight / 2 - box.nvjij / 2 - 4;

            iconY = checkboxY + box.nvjij / 2;

            itemX = left + column * columnWidth - offsetX;

            itemY = top + row * rowHeight - offsetY;

            if (!noTextOffset)
            {
                if (box.m_bShowCheckboxes && ourDrawIcons)
                {
                    textOffset = new PointInt(
                        textX - checkboxX,
                        itemHeight < box.nvjij ? textY - checkboxY + padding : padding
                    );
                }
                else if (box.m_bShowCheckboxes && !ourDrawIcons)
                {
                    // Checkbox without icon adds 8 past the text distance, where qbtsu adds 4.
                    textOffset = new PointInt(
                        textX - checkboxX + 8,
                        itemHeight < box.nvjij ? textY - checkboxY + padding : padding
                    );
                }
                else if (!box.m_bShowCheckboxes && ourDrawIcons)
                {
                    // Icon without checkbox: padding, a 4-unit gap and the icon width. With
                    // padding 4 and nvjhu 16 this gives 24.
                    textOffset = new PointInt(padding + 4 + box.nvjhu, padding);
                }
                else
                {
                    // No checkbox and no icon: a fixed X of 8 rather than the padding.
                    textOffset = new PointInt(8, padding);
                }

                if (box.wkqjl()) textOffset.X += 8;
            }
        }
        #endregion
    }
}
