using System;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.Annotations
{
    // The engine-side point and size types.
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using Matrix = SharpDX.Matrix;
    /// <summary>
    /// Annotation base class.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        #region Internal Functions

        /// <summary>
        /// Calculates rounded corner points, stencil triangle data with optional callout pointer,
        /// border line points and border fill rectangle.
        /// </summary>
        internal void MakeRoundedAnnotationDrawData(SharpDX.Matrix mtxTransformations, PointFloat pnCenter, PointFloat pnRenderTargetCoord, SizeFloat renderSizeBox,
            ref DrawData ddFillStencil, ref DrawData ddBorder, ref DrawData ddBorderFill)
        {
            // The corner radius is clamped so the two arcs on one side never overlap. For example,
            // a radius of 8 on a box 10 wide becomes 5. The height check runs second, so the
            // smaller of the two halves wins.
            float newRadius = m_iCornerRoundRadius;
            if (renderSizeBox.Width < 2f * newRadius)
            {
                newRadius = renderSizeBox.Width / 2f;
            }
            if (renderSizeBox.Height < 2f * newRadius)
            {
                newRadius = renderSizeBox.Height / 2f;
            }
            // The arc segment count grows with the square root of the radius, so larger corners
            // get more points. For radius 8: sqrt(16) = 4, giving 4 + 2*4 = 12.
            int iRoundedRectSegmentationCount = 4 + 2 * (int)Math.Sqrt(2 * newRadius);
            // This rounds up to a multiple of 4 so that each corner gets the same whole number of
            // segments. It always adds between 1 and 4, even when the count is already a multiple:
            // 12 becomes 16, and 14 becomes 16.
            iRoundedRectSegmentationCount = iRoundedRectSegmentationCount + (4 - (iRoundedRectSegmentationCount % 4));
            // Small radii use a fixed count of 8, which is 2 segments per corner.
            if (newRadius <= 4f)
            {
                iRoundedRectSegmentationCount = 8;
            }
            // The quarter count is the number of segments in one corner arc. Each corner therefore
            // holds quarter + 1 points, with both arc ends included.
            int iRoundedRectSegmentationCountQuater = iRoundedRectSegmentationCount / 4;

            Vector2 vt2Temp = new Vector2(newRadius, 0);
            SharpDX.Matrix matRotate = Matrix.Identity;

            // The array holds the whole unit circle, one point per segment. The extra 4 slots
            // leave room beyond the last written index, which is iRoundedRectSegmentationCount.
            Vector2[] _arrvt2RoundedIdle = new Vector2[iRoundedRectSegmentationCount + 4];
            int pointTotal = 0;
            _arrvt2RoundedIdle[0].X = newRadius;
            _arrvt2RoundedIdle[0].Y = 0;
            // Only the first quadrant, from 0 to 90 degrees, is computed with rotations. The other
            // three quadrants are mirrored from it below, so all four arcs match exactly.
            for (int i = 1; i < iRoundedRectSegmentationCountQuater; i++)
            {
                matRotate = Matrix.RotationZ(i * 2 * (float)Math.PI / iRoundedRectSegmentationCount);
                pointTotal++;
                _arrvt2RoundedIdle[pointTotal] = Vector2.TransformCoordinate(vt2Temp, matRotate);
            }
            pointTotal++;
            // The 90-degree point is set directly rather than rotated, so it lands exactly on the
            // axis without rounding error.
            _arrvt2RoundedIdle[pointTotal].X = 0;
            _arrvt2RoundedIdle[pointTotal].Y = newRadius;
            pointTotal++;

            int iPointCountPerCorner = iRoundedRectSegmentationCountQuater + 1;
            // Each pass writes one point in each of the other three quadrants by mirroring a
            // first-quadrant point. The index arithmetic keeps the whole circle in one continuous
            // angular order.
            for (int i = 1; i <= iRoundedRectSegmentationCountQuater; i++)
            {
                _arrvt2RoundedIdle[pointTotal].X = -_arrvt2RoundedIdle[iRoundedRectSegmentationCountQuater - i].X;
                _arrvt2RoundedIdle[pointTotal].Y = _arrvt2RoundedIdle[iRoundedRectSegmentationCountQuater - i].Y;

                _arrvt2RoundedIdle[pointTotal + iRoundedRectSegmentationCountQuater].X = -_arrvt2RoundedIdle[i].X;
                _arrvt2RoundedIdle[pointTotal + iRoundedRectSegmentationCountQuater].Y = -_arrvt2RoundedIdle[i].Y;

                _arrvt2RoundedIdle[pointTotal + iRoundedRectSegmentationCountQuater * 2].X = _arrvt2RoundedIdle[iRoundedRectSegmentationCountQuater - i].X;
                _arrvt2RoundedIdle[pointTotal + iRoundedRectSegmentationCountQuater * 2].Y = -_arrvt2RoundedIdle[iRoundedRectSegmentationCountQuater - i].Y;

                pointTotal++;
            }

            // Each corner array is a contiguous slice of the circle. Neighbouring corners share
            // their end points, which are the shared quarter indices.
            Vector2[] _arrvt2RoundCalcTempTR = new Vector2[iPointCountPerCorner];
            Array.Copy(_arrvt2RoundedIdle, 0, _arrvt2RoundCalcTempTR, 0, iPointCountPerCorner);

            Vector2[] _arrvt2RoundCalcTempBR = new Vector2[iPointCountPerCorner];
            Array.Copy(_arrvt2RoundedIdle, 1 * iRoundedRectSegmentationCountQuater, _arrvt2RoundCalcTempBR, 0, iPointCountPerCorner);

            Vector2[] _arrvt2RoundCalcTempBL = new Vector2[iPointCountPerCorner];
            Array.Copy(_arrvt2RoundedIdle, 2 * iRoundedRectSegmentationCountQuater, _arrvt2RoundCalcTempBL, 0, iPointCountPerCorner);

            Vector2[] _arrvt2RoundCalcTempTL = new Vector2[iPointCountPerCorner];
            // The last corner would run past the end of the circle, so it copies one point fewer
            // and wraps its final point back to index 0.
            Array.Copy(_arrvt2RoundedIdle, 3 * iRoundedRectSegmentationCountQuater, _arrvt2RoundCalcTempTL, 0, iPointCountPerCorner - 1);
            _arrvt2RoundCalcTempTL[iRoundedRectSegmentationCountQuater] = _arrvt2RoundedIdle[0];

            // The translation is truncated to whole units before the arc points are placed. This
            // puts the outline on integer positions.
            mtxTransformations.TranslationVector = new SharpDX.Vector3(
                     (int)mtxTransformations.TranslationVector.X,
                     (int)mtxTransformations.TranslationVector.Y,
                     mtxTransformations.TranslationVector.Z);
            // Each corner arc is moved to its arc centre inside the box, then through the caller's
            // transformation. The names TR/BR/BL/TL follow these offsets, not screen orientation.
            Matrix matTRTranslation = Matrix.Translation(renderSizeBox.Width - newRadius, renderSizeBox.Height - newRadius, 0) * mtxTransformations;
            Vector2.TransformCoordinate(_arrvt2RoundCalcTempTR, ref matTRTranslation, _arrvt2RoundCalcTempTR);

            Matrix matBRTranslation = Matrix.Translation(newRadius, renderSizeBox.Height - newRadius, 0) * mtxTransformations;
            Vector2.TransformCoordinate(_arrvt2RoundCalcTempBR, ref matBRTranslation, _arrvt2RoundCalcTempBR);

            Matrix matBLTranslation = Matrix.Translation(newRadius, newRadius, 0) * mtxTransformations;
            Vector2.TransformCoordinate(_arrvt2RoundCalcTempBL, ref matBLTranslation, _arrvt2RoundCalcTempBL);

            Matrix matTLTranslation = Matrix.Translation(renderSizeBox.Width - newRadius, newRadius, 0) * mtxTransformations;
            Vector2.TransformCoordinate(_arrvt2RoundCalcTempTL, ref matTLTranslation, _arrvt2RoundCalcTempTL);

            // These are the end points of the arcs, named by the box corners they mark. They are
            // taken from the arc slices, so they match the arc geometry exactly.
            PointFloat pn_bubble_TL;
            pn_bubble_TL.X = _arrvt2RoundCalcTempTR[0].X;
            pn_bubble_TL.Y = _arrvt2RoundCalcTempTR[0].Y;

            PointFloat pn_bubble_BR;
            pn_bubble_BR.X = _arrvt2RoundCalcTempBL[iRoundedRectSegmentationCountQuater].X;
            pn_bubble_BR.Y = _arrvt2RoundCalcTempBL[iRoundedRectSegmentationCountQuater].Y;

            PointFloat pn_bubble_BL;
            pn_bubble_BL.X = _arrvt2RoundCalcTempBR[iRoundedRectSegmentationCountQuater].X;
            pn_bubble_BL.Y = _arrvt2RoundCalcTempBR[iRoundedRectSegmentationCountQuater].Y;

            PointFloat pn_bubble_TR;
            pn_bubble_TR.X = _arrvt2RoundCalcTempTL[iRoundedRectSegmentationCountQuater].X;
            pn_bubble_TR.Y = _arrvt2RoundCalcTempTL[iRoundedRectSegmentationCountQuater].Y;

            //Opposite ends of the corner arcs
            PointFloat pn_bubbleArc_TL;
            pn_bubbleArc_TL.X = _arrvt2RoundCalcTempTR[iRoundedRectSegmentationCountQuater].X;
            pn_bubbleArc_TL.Y = _arrvt2RoundCalcTempTR[iRoundedRectSegmentationCountQuater].Y;

            PointFloat pn_bubbleArc_BR;
            pn_bubbleArc_BR.X = _arrvt2RoundCalcTempBL[0].X;
            pn_bubbleArc_BR.Y = _arrvt2RoundCalcTempBL[0].Y;

            PointFloat pn_bubbleArc_BL;
            pn_bubbleArc_BL.X = _arrvt2RoundCalcTempBR[0].X;
            pn_bubbleArc_BL.Y = _arrvt2RoundCalcTempBR[0].Y;

            PointFloat pn_bubbleArc_TR;
            pn_bubbleArc_TR.X = _arrvt2RoundCalcTempTL[0].X;
            pn_bubbleArc_TR.Y = _arrvt2RoundCalcTempTL[0].Y;

            // The arc centres below use rounded translation components, not the truncated ones
            // used for the arcs.
            mtxTransformations.M41 = MathRoutines.RoundToInt(mtxTransformations.M41);
            mtxTransformations.M42 = MathRoutines.RoundToInt(mtxTransformations.M42);

            //Corner arc centers
            Vector2 vt2Core_BL = Vector2.TransformCoordinate(new Vector2(newRadius, newRadius), mtxTransformations);
            Vector2 vt2Core_TL = Vector2.TransformCoordinate(new Vector2(renderSizeBox.Width - newRadius, newRadius), mtxTransformations);
            Vector2 vt2Core_BR = Vector2.TransformCoordinate(new Vector2(newRadius, renderSizeBox.Height - newRadius), mtxTransformations);
            Vector2 vt2Core_TR = Vector2.TransformCoordinate(new Vector2(renderSizeBox.Width - newRadius, renderSizeBox.Height - newRadius), mtxTransformations);

            bool bDone = false;
            PointFloat pn_bubble_TIP0 = default(PointFloat);
            PointFloat pn_bubble_TIP1 = default(PointFloat);

            bool bTipInside0 = false;
            bool bTipInside1 = false;
            bool bTipInside2 = false;
            bool bTipInside3 = false;
            bool bTipInside4 = false;
            bool bTipInside5 = false;
            bool bTipInside6 = false;
            bool bTipInside7 = false;

            // Only the callout style gets a pointer. For any other style every tip flag stays
            // false and the plain rounded box is built.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                // The tests run in a fixed order: the four straight edges first, then the four
                // corner arcs. The first segment crossed by the line from the centre to the target
                // takes the tip, and later tests are skipped. If nothing is crossed, no pointer is
                // drawn.
                if (!bDone)
                {
                    PointFloat[] _arrTempLineSegB = new PointFloat[]
                    {
                        new PointFloat(pn_bubble_BR.X, pn_bubble_BR.Y),
                        new PointFloat(pn_bubbleArc_TR.X, pn_bubbleArc_TR.Y),
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[1];
                        bDone = true;
                        bTipInside0 = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] _arrTempLineSegB = new PointFloat[]
                    {
                         new PointFloat(pn_bubbleArc_BL.X, pn_bubbleArc_BL.Y),
                        new PointFloat(pn_bubbleArc_TL.X, pn_bubbleArc_TL.Y),
                    };

                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[1];
                        bDone = true;
                        bTipInside1 = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] _arrTempLineSegB = new PointFloat[]
                    {
                        new PointFloat(pn_bubbleArc_BR.X, pn_bubbleArc_BR.Y),
                        new PointFloat(pn_bubble_BL.X, pn_bubble_BL.Y),
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[1];
                        bDone = true;
                        bTipInside2 = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] _arrTempLineSegB = new PointFloat[]
                    {
                         new PointFloat(pn_bubble_TR.X, pn_bubble_TR.Y),
                        new PointFloat(pn_bubble_TL.X, pn_bubble_TL.Y),
                    };

                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[1];
                        bDone = true;
                        bTipInside3 = true;
                    }
                }

                if (!bDone)
                {
                    // For a corner, the pointer base spans the whole arc, from its first point to
                    // its last point.
                    PointFloat[] _arrTempLineSegB = Tools2D.ConvertVector2ToPointFloatArray(_arrvt2RoundCalcTempBL);

                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[iPointCountPerCorner - 1];
                        bDone = true;
                        bTipInside4 = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] _arrTempLineSegB = Tools2D.ConvertVector2ToPointFloatArray(_arrvt2RoundCalcTempBR);

                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[iPointCountPerCorner - 1];
                        bDone = true;
                        bTipInside5 = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] _arrTempLineSegB = Tools2D.ConvertVector2ToPointFloatArray(_arrvt2RoundCalcTempTL);

                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[iPointCountPerCorner - 1];
                        bDone = true;
                        bTipInside6 = true;
                    }
                }

                if (!bDone)
                {
                    PointFloat[] _arrTempLineSegB = Tools2D.ConvertVector2ToPointFloatArray(_arrvt2RoundCalcTempTR);

                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, _arrTempLineSegB))
                    {
                        pn_bubble_TIP0 = _arrTempLineSegB[0];
                        pn_bubble_TIP1 = _arrTempLineSegB[iPointCountPerCorner - 1];
                        bDone = true;
                        bTipInside7 = true;
                    }
                }
            }
            // When the tip sits on a straight edge, the base is narrowed to a quarter of that
            // edge. It uses either the 25–50% part or the 50–75% part, whichever is nearer the
            // target. For an edge from 0 to 40, that is 10–20 or 20–30. Distances are compared
            // squared, so no square root is needed.
            if (bTipInside2 || bTipInside3 || bTipInside0 || bTipInside1)
            {
                PointFloat pn_bubble_TIP0First = ChartTools.SolvePointBetweenPointsSimple(pn_bubble_TIP0, pn_bubble_TIP1, 0.25f);
                PointFloat pn_bubble_TIP0Middle = ChartTools.SolvePointBetweenPointsSimple(pn_bubble_TIP0, pn_bubble_TIP1, 0.5f);
                PointFloat pn_bubble_TIP0Bot = ChartTools.SolvePointBetweenPointsSimple(pn_bubble_TIP0, pn_bubble_TIP1, 0.75f);

                float X0Dist = (pnRenderTargetCoord.X - pn_bubble_TIP0First.X) * (pnRenderTargetCoord.X - pn_bubble_TIP0First.X)
                     + (pnRenderTargetCoord.Y - pn_bubble_TIP0First.Y) * (pnRenderTargetCoord.Y - pn_bubble_TIP0First.Y);

                float X2Dist = (pnRenderTargetCoord.X - pn_bubble_TIP0Bot.X) * (pnRenderTargetCoord.X - pn_bubble_TIP0Bot.X)
                     + (pnRenderTargetCoord.Y - pn_bubble_TIP0Bot.Y) * (pnRenderTargetCoord.Y - pn_bubble_TIP0Bot.Y);

                if (X0Dist < X2Dist)
                {
                    pn_bubble_TIP0 = pn_bubble_TIP0First;
                    pn_bubble_TIP1 = pn_bubble_TIP0Middle;
                }
                else
                {
                    pn_bubble_TIP0 = pn_bubble_TIP0Middle;
                    pn_bubble_TIP1 = pn_bubble_TIP0Bot;

                }
            }

            // This counts triangles in the stencil: 4 corners × quarter, plus 6 for the inner
            // area. A tip on a corner replaces that corner's quarter triangles with 2, and a tip
            // on an edge adds 1. The array holds 3 points per triangle.
            int iExtraPointCountTR = iRoundedRectSegmentationCount + 6;

            if (bTipInside4 || bTipInside5 || bTipInside6 || bTipInside7)
            {
                iExtraPointCountTR = iRoundedRectSegmentationCount * 3 / 4 + 2 + 6;
            }
            else if (bTipInside0 || bTipInside1 || bTipInside2 || bTipInside3)
            {
                iExtraPointCountTR = iRoundedRectSegmentationCount + 6 + 1;
            }


            PointFloat[] _arrTriFanStencilMain = null;
            // The size is an estimate. Any unused tail is trimmed by the resize check before
            // drawing.
            int _nStencilPoints = iExtraPointCountTR * 3;
            _arrTriFanStencilMain = new PointFloat[_nStencilPoints];

            int _nStencilPointCount = 0;
            // A corner that holds the tip is drawn as two triangles. The first joins the arc ends
            // and the arc centre. The second joins the arc ends and the target. The arc itself is
            // left out.
            if (bTipInside4)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_BL.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_BL.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                // Otherwise, the corner is filled as a fan: each arc segment forms a triangle with
                // the arc centre.
                for (int _arrTriFanStencilMainIndex0 = 0; _arrTriFanStencilMainIndex0 < iRoundedRectSegmentationCountQuater; _arrTriFanStencilMainIndex0++)
                {
                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempBL[_arrTriFanStencilMainIndex0].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempBL[_arrTriFanStencilMainIndex0].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempBL[_arrTriFanStencilMainIndex0 + 1].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempBL[_arrTriFanStencilMainIndex0 + 1].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_BL.X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_BL.Y;
                }
            }

            if (bTipInside5)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_BR.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_BR.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                for (int _arrTriFanStencilMainIndex1 = 0; _arrTriFanStencilMainIndex1 < iRoundedRectSegmentationCountQuater; _arrTriFanStencilMainIndex1++)
                {
                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempBR[_arrTriFanStencilMainIndex1].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempBR[_arrTriFanStencilMainIndex1].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempBR[_arrTriFanStencilMainIndex1 + 1].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempBR[_arrTriFanStencilMainIndex1 + 1].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_BR.X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_BR.Y;
                }
            }

            if (bTipInside7)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_TR.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_TR.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                for (int _arrTriFanStencilMainIndex2 = 0; _arrTriFanStencilMainIndex2 < iRoundedRectSegmentationCountQuater; _arrTriFanStencilMainIndex2++)
                {
                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempTR[_arrTriFanStencilMainIndex2].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempTR[_arrTriFanStencilMainIndex2].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempTR[_arrTriFanStencilMainIndex2 + 1].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempTR[_arrTriFanStencilMainIndex2 + 1].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_TR.X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_TR.Y;
                }
            }

            if (bTipInside6)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_TL.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_TL.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                for (int _arrTriFanStencilMainIndex3 = 0; _arrTriFanStencilMainIndex3 < iRoundedRectSegmentationCountQuater; _arrTriFanStencilMainIndex3++)
                {
                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempTL[_arrTriFanStencilMainIndex3].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempTL[_arrTriFanStencilMainIndex3].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempTL[_arrTriFanStencilMainIndex3 + 1].X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempTL[_arrTriFanStencilMainIndex3 + 1].Y;

                    _arrTriFanStencilMain[_nStencilPointCount].X = vt2Core_TL.X;
                    _arrTriFanStencilMain[_nStencilPointCount++].Y = vt2Core_TL.Y;
                }
            }

            //Inner area between the corner arcs
            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_BR.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_BR.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempTL[iRoundedRectSegmentationCountQuater].X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempTL[iRoundedRectSegmentationCountQuater].Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempBL[0].X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempBL[0].Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_BR.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_BR.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubbleArc_TR.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubbleArc_TR.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempTL[iRoundedRectSegmentationCountQuater].X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempTL[iRoundedRectSegmentationCountQuater].Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempBR[iRoundedRectSegmentationCountQuater].X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempBR[iRoundedRectSegmentationCountQuater].Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubbleArc_TL.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubbleArc_TL.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubbleArc_BL.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubbleArc_BL.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempBR[iRoundedRectSegmentationCountQuater].X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempBR[iRoundedRectSegmentationCountQuater].Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = _arrvt2RoundCalcTempTR[0].X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = _arrvt2RoundCalcTempTR[0].Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubbleArc_TL.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubbleArc_TL.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubbleArc_BR.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubbleArc_BR.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TL.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TL.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_BL.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_BL.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubbleArc_BR.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubbleArc_BR.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TR.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TR.Y;

            _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TL.X;
            _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TL.Y;

            // An edge tip adds one triangle from the narrowed base to the target. Edges 2 and 1
            // list the base points before the target, while 0 and 3 put the target in the middle.
            if (bTipInside0)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;
            }
            else if (bTipInside2)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;
            }
            else if (bTipInside1)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;
            }
            else if (bTipInside3)
            {
                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP0.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP0.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pnRenderTargetCoord.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pnRenderTargetCoord.Y;

                _arrTriFanStencilMain[_nStencilPointCount].X = pn_bubble_TIP1.X;
                _arrTriFanStencilMain[_nStencilPointCount++].Y = pn_bubble_TIP1.Y;
            }

            //Completion verify for buffer length approximations
            if (_nStencilPointCount != _nStencilPoints)
            {
                Array.Resize<PointFloat>(ref _arrTriFanStencilMain, _nStencilPointCount);
            }

            m_Chart.m_rd.MakeTriangleDrawData(ref ddFillStencil, _arrTriFanStencilMain, m_ciStencilColor, true);

            // This is the outline capacity: four arcs, a pointer of 3 points where one applies,
            // and 1 closing point. Each case is sized for its own path.
            int outlineBufferPoints = 8 + (4 * (iRoundedRectSegmentationCountQuater - 1)) + 1;
            if (bTipInside4 || bTipInside5 || bTipInside6 || bTipInside7)
            {
                outlineBufferPoints = 3 * (iRoundedRectSegmentationCountQuater + 1) + 3 + 1;
            }
            else if (bTipInside0 || bTipInside1 || bTipInside2 || bTipInside3)
            {
                outlineBufferPoints = 4 * (iRoundedRectSegmentationCountQuater + 1) + 3 + 1;
            }

            PointFloat[] _arrOutline = new PointFloat[outlineBufferPoints];
            int pntOut = 0;

            // The outline walks the corners in the order BL, TL, TR, BR. A straight-edge pointer
            // is inserted between the corners that its edge joins. A corner with the tip is
            // replaced by base, target, base.
            if (bTipInside4)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                for (int i = 0; i < iPointCountPerCorner; i++)
                {
                    _arrOutline[pntOut].X = _arrvt2RoundCalcTempBL[i].X;
                    _arrOutline[pntOut++].Y = _arrvt2RoundCalcTempBL[i].Y;
                }
            }

            if (bTipInside0)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;
            }

            if (bTipInside6)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                for (int i = 0; i < iPointCountPerCorner; i++)
                {
                    _arrOutline[pntOut].X = _arrvt2RoundCalcTempTL[i].X;
                    _arrOutline[pntOut++].Y = _arrvt2RoundCalcTempTL[i].Y;
                }
            }

            if (bTipInside3)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;
            }

            if (bTipInside7)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                for (int i = 0; i < iPointCountPerCorner; i++)
                {
                    _arrOutline[pntOut].X = _arrvt2RoundCalcTempTR[i].X;
                    _arrOutline[pntOut++].Y = _arrvt2RoundCalcTempTR[i].Y;
                }
            }

            // On edges 1 and 2 the base points are written in reverse order, TIP1 before TIP0.
            // This follows the walking direction of the outline at those edges.
            if (bTipInside1)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;
            }

            if (bTipInside5)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;
            }
            else
            {
                for (int i = 0; i < iPointCountPerCorner; i++)
                {
                    _arrOutline[pntOut].X = _arrvt2RoundCalcTempBR[i].X;
                    _arrOutline[pntOut++].Y = _arrvt2RoundCalcTempBR[i].Y;
                }
            }

            if (bTipInside2)
            {
                _arrOutline[pntOut].X = pn_bubble_TIP1.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP1.Y;

                _arrOutline[pntOut].X = pnRenderTargetCoord.X;
                _arrOutline[pntOut++].Y = pnRenderTargetCoord.Y;

                _arrOutline[pntOut].X = pn_bubble_TIP0.X;
                _arrOutline[pntOut++].Y = pn_bubble_TIP0.Y;
            }

            // The first point is repeated at the end so the line strip closes the shape.
            _arrOutline[pntOut].X = _arrOutline[0].X;
            _arrOutline[pntOut++].Y = _arrOutline[0].Y;

            // The border line and its fill rectangle are only rebuilt when the border is visible.
            // Otherwise ddBorder and m_rectBorderTemp keep whatever they held before.
            if (m_bBorderVisible)
            {
                ddBorder = m_Chart.m_rd.MakeLineDrawData(_arrOutline, false, (float)(m_lineStyleBorder.m_dWidth),
                   (LinePattern)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale,
                   (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_color.ToArgb(),
                   m_lineStyleBorder.m_dashStyle, true, false);

                MakeBorderFillRectangle(_arrOutline);
            }
        }

        /// <summary>
        /// Computes the axis-aligned bounding box of the border points, widened on every side by
        /// the border line width. This lets the area cover the stroke as well as its centre line.
        /// </summary>
        private void MakeBorderFillRectangle(PointFloat[] aBorderPoints)
        {
            // The extremes start at opposite limits, so the first point always sets them. With an
            // empty array, the result would come from these starting values.
            float xMin = float.MaxValue;
            float yMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMax = float.MinValue;

            int i = 0;
            int count = aBorderPoints.Length;
            for (; i < count; i++)
            {
                if (aBorderPoints[i].X < xMin) { xMin = aBorderPoints[i].X; }
                if (aBorderPoints[i].X > xMax) { xMax = aBorderPoints[i].X; }

                if (aBorderPoints[i].Y < yMin) { yMin = aBorderPoints[i].Y; }
                if (aBorderPoints[i].Y > yMax) { yMax = aBorderPoints[i].Y; }
            }


            // For example, points spanning x 10–50 with a width-2 line give a rectangle starting
            // at x 8, 44 wide.
            float borderOverdrawMargin = (float)(m_lineStyleBorder.m_dWidth);

            m_rectBorderTemp = new RectangleRD(xMin - borderOverdrawMargin,
                                                yMin - borderOverdrawMargin,
                                                (xMax - xMin) + (borderOverdrawMargin * 2),
                                                (yMax - yMin) + (borderOverdrawMargin * 2));
        }

        /// <summary>
        /// Rebuilds the GDI draw data: calculates render coordinates and sizes for the given sweep page
        /// and builds the drawing buffers.
        /// </summary>
        internal void RebuildDrawDataGDI(double xAxisMin, double xAxisMax, int sweepPageIndex)
        {
            // Nothing is built without a chart and its renderer.
            if (m_Chart == null || m_Chart.m_rd == null)
                return;

            // Earlier buffers for this sweep page are released first, so a rebuild does not leave
            // stale data behind.
            DestroyDrawData(sweepPageIndex, true);

            // Measuring is only done when the GDI renderer exists.
            if (m_Chart.m_rdGDI != null)
            {
                MeasureAnnotation(true);
            }

            bool bArrowVisible;
            bool bDrawMain;
            CalculateDrawArrowAndMainBoxFlags(out bArrowVisible, out bDrawMain, xAxisMin, xAxisMax, sweepPageIndex);

            #region "region":: Calculate size and locations.

            PointFloat pnRenderTarget;
            pnRenderTarget = default(PointFloat);
            SizeFloat renderSizeTarget, renderSizeBox;
            PointFloat pnRenderBox;
            pnRenderBox = default(PointFloat);
            PointFloat pnLocationCoord = default(PointFloat);
            PointDoubleXY pnLocationValue = new PointDoubleXY();

            // For axis-positioned boxes, the location is converted to render coordinates here
            // using this page's X range. The axis value is also saved.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisX != null && m_axisY != null)
            {
                pnLocationCoord.X = m_axisX.ValueToCoordPx(m_pnLocationAsAxisValueForGDI.X, xAxisMin, xAxisMax);
                pnLocationCoord.Y = m_axisY.ValueToCoordNonDPI(m_pnLocationAsAxisValueForGDI.Y);
                pnLocationValue.X = m_pnLocationAsAxisValueForGDI.X;
                pnLocationValue.Y = m_pnLocationAsAxisValueForGDI.Y;
            }

            // The shared calculation also computes the box position, so the axis-based position is
            // reapplied afterwards. The saved axis value is written back too.
            CalculateCoordinatesAndSizes(xAxisMin, xAxisMax, sweepPageIndex, out pnRenderTarget, out pnRenderBox, out renderSizeTarget, out renderSizeBox, true);

            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisX != null && m_axisY != null)
            {
                pnRenderBox = pnLocationCoord;
                m_pnLocationAsAxisValueForGDI.X = pnLocationValue.X;
                m_pnLocationAsAxisValueForGDI.Y = pnLocationValue.Y;
            }

            // Page 0 keeps its results in the set 0 fields. Every other page index shares the set
            // 1 fields.
            if (sweepPageIndex == 0)
            {
                m_pnRenderLocationCoord0.X = pnRenderBox.X;
                m_pnRenderLocationCoord0.Y = pnRenderBox.Y;

                m_pnRenderTargetCoord0.X = pnRenderTarget.X;
                m_pnRenderTargetCoord0.Y = pnRenderTarget.Y;

                m_renderFillSize0 = renderSizeBox;
            }
            else
            {
                m_pnRenderLocationCoord1.X = pnRenderBox.X;
                m_pnRenderLocationCoord1.Y = pnRenderBox.Y;

                m_pnRenderTargetCoord1.X = pnRenderTarget.X;
                m_pnRenderTargetCoord1.Y = pnRenderTarget.Y;

                m_renderFillSize1 = renderSizeBox;
            }
            #endregion

            // The temporary axis value is disposed once its copy has been written back.
            pnLocationValue.Dispose();

            // Buffers are built last, after the stored coordinates for this page are up to date.
            BuildDrawDataGDI(sweepPageIndex, bArrowVisible, bDrawMain, pnRenderTarget, pnRenderBox, renderSizeTarget, renderSizeBox);
        }
        #endregion
    }
}
