using SharpDX; 
using System; 
using ElvaRo.RenderingDefinitions; 
using ElvaRo.RenderingEngine; 
using ElvaRo.RenderingEngines.Gdi; 
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Annotations
{
    // The engine-side point and size types.
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using Matrix = SharpDX.Matrix;
    abstract public partial class AnnotationBase : DraggableObject, IDDContainer
    {
        #region methods
        
        /// <summary>
        /// This builds the rounded box, and for RoundedCallout a pointer from the edge or corner
        /// that the centre-to-target line crosses. It returns stencil triangles and, when the
        /// border is visible, a closed outline.
        /// </summary>
        private void MakeRoundedAnnotationDrawDataGDI(Matrix mtxTransformations, PointFloat pnCenter, Vector2[] aCornerVectors,
                                                      out DrawDataGdi ddFillStencil, out DrawDataGdi ddBorder)
        {
            ddFillStencil = null;
            ddBorder = null;
            
            // Both outputs stay null when no GDI renderer exists, so callers must allow for a
            // missing fill and border.
            if (m_Chart == null || m_Chart.m_rdGDI == null)
                return;

            // The radius is capped at half the width, then at half the height, so opposite corners
            // never overlap. Example: W=30, H=10, r=12 keeps 12 after the width check, then drops
            // to 5.
            float radius = m_iCornerRoundRadius;
            if (m_renderSizeBox0.Width < 2 * radius)
                radius = m_renderSizeBox0.Width/2;
            if (m_renderSizeBox0.Height < 2 * radius)
                radius = m_renderSizeBox0.Height/2;

            // The point count is at least 4 and grows with the square root of the diameter, so
            // larger corners get more points. The rounding on the next line relies on that.
            var intCornerPoints = 4 + 2*(int) Math.Sqrt(2d*radius); // note: cannot be divided by 4. -->
            // This rounds up to the next multiple of 4, and a value already divisible by 4 still
            // gets 4 more. The result is always a multiple of 4 and at least 8. Example: radius 8
            // gives 4 + 2*4 = 12, which becomes 16; radius 0 gives 4, which becomes 8.
            intCornerPoints += 4 - intCornerPoints%4;
            // Each corner arc takes a quarter of the full circle. Example: 16 points give 4
            // segments per corner.
            int intNoQuaterPoints = intCornerPoints/4;

            var vecTranslationLeg = new Vector2(radius, 0);
            var mTransformLeg = Matrix.Identity;
            var aCornerLegs = new Vector2[intCornerPoints];
            for (int i = 0; i < intCornerPoints; i++)
            {
                aCornerLegs[i] = Vector2.TransformCoordinate(vecTranslationLeg, mTransformLeg);
                // The rotation is built after use, so point i sits at angle i*360/intCornerPoints
                // degrees and point 0 sits at 0 degrees.
                mTransformLeg = Matrix.RotationZ((i + 1)*2*(float) Math.PI/intCornerPoints);
            }

            // An arc of q segments needs q+1 points, so each corner shares its end point with the
            // start of the next quarter.
            int intNoSegments = intNoQuaterPoints + 1;
            var aSideCorner1 = new Vector2[intNoSegments];
            Array.Copy(aCornerLegs, 0, aSideCorner1, 0, intNoSegments);
            var aSideCorner2 = new Vector2[intNoSegments];
            Array.Copy(aCornerLegs, intNoQuaterPoints, aSideCorner2, 0, intNoSegments);
            var aSideCorner3 = new Vector2[intNoSegments];
            Array.Copy(aCornerLegs, 2 * intNoQuaterPoints, aSideCorner3, 0, intNoSegments);
            var aSideCorner4 = new Vector2[intNoSegments];
            // The last quarter has one point fewer in aCornerLegs, so its closing point is taken
            // from index 0 on the next line to complete the 360 degrees.
            Array.Copy(aCornerLegs, 3 * intNoQuaterPoints, aSideCorner4, 0, intNoSegments - 1);
            aSideCorner4[intNoQuaterPoints] = aCornerLegs[0];

            #region Calculate needed points

            Vector2 vecMidLeft0 = new Vector2(0, radius);
            Vector2 vecMidLeft1 = new Vector2(0, m_renderSizeBox0.Height - radius);
            Vector2 vecMidRight0 = new Vector2(m_renderSizeBox0.Width, radius);
            Vector2 vecMidRight1 = new Vector2(m_renderSizeBox0.Width, m_renderSizeBox0.Height - radius);

            // Despite their names, vecMidBottom0 and vecMidTop0 are the two ends of the straight
            // edge at y = 0. vecMidBottom1 and vecMidTop1 are the centres of the two corners on
            // that side.
            Vector2 vecMidBottom0 = new Vector2(radius, 0);
            Vector2 vecMidBottom1 = new Vector2(radius, radius);
            Vector2 vecMidTop0 = new Vector2(m_renderSizeBox0.Width - radius, 0);
            Vector2 vecMidTop1 = new Vector2(m_renderSizeBox0.Width - radius, radius);

            // The *_0 points are the centres of the corners at y = H. The *_1 points are the ends
            // of the straight edge at y = H.
            Vector2 vecCornerLeg0_0 = new Vector2(radius, m_renderSizeBox0.Height - radius);
            Vector2 vecCornerLeg0_1 = new Vector2(radius, m_renderSizeBox0.Height);
            Vector2 vecCornerLeg1_0 = new Vector2(m_renderSizeBox0.Width - radius, m_renderSizeBox0.Height - radius);
            Vector2 vecCornerLeg1_1 = new Vector2(m_renderSizeBox0.Width - radius, m_renderSizeBox0.Height);

            // Each quarter is moved to its corner centre before the shared transformation. Quarter
            // 1 (0 to 90 degrees) goes to (W-r, H-r), quarter 2 to (r, H-r), quarter 3 to (r, r)
            // and quarter 4 to (W-r, r). The "upper" and "lower" names follow that mapping.
            var mTransformLower0 = Matrix.Translation(radius, radius, 0)*mtxTransformations;
            Vector2.TransformCoordinate(aSideCorner3, ref mTransformLower0, aSideCorner3);
            var mTransformUpper0 = Matrix.Translation(radius, m_renderSizeBox0.Height - radius, 0) * mtxTransformations;
            Vector2.TransformCoordinate(aSideCorner2, ref mTransformUpper0, aSideCorner2);
            var mTransformUpper1 = Matrix.Translation(m_renderSizeBox0.Width - radius, m_renderSizeBox0.Height - radius, 0) * mtxTransformations;
            Vector2.TransformCoordinate(aSideCorner1, ref mTransformUpper1, aSideCorner1);
            var mTransformLower1 = Matrix.Translation(m_renderSizeBox0.Width - radius, radius, 0) * mtxTransformations;
            Vector2.TransformCoordinate(aSideCorner4, ref mTransformLower1, aSideCorner4);

            // transform
            vecMidLeft0 = Vector2.TransformCoordinate(vecMidLeft0, mtxTransformations);
            vecMidLeft1 = Vector2.TransformCoordinate(vecMidLeft1, mtxTransformations);
            vecMidRight0 = Vector2.TransformCoordinate(vecMidRight0, mtxTransformations);
            vecMidRight1 = Vector2.TransformCoordinate(vecMidRight1, mtxTransformations);
            vecMidBottom0 = Vector2.TransformCoordinate(vecMidBottom0, mtxTransformations);
            vecMidBottom1 = Vector2.TransformCoordinate(vecMidBottom1, mtxTransformations);
            vecMidTop0 = Vector2.TransformCoordinate(vecMidTop0, mtxTransformations);
            vecMidTop1 = Vector2.TransformCoordinate(vecMidTop1, mtxTransformations);
            vecCornerLeg0_0 = Vector2.TransformCoordinate(vecCornerLeg0_0, mtxTransformations);
            vecCornerLeg0_1 = Vector2.TransformCoordinate(vecCornerLeg0_1, mtxTransformations);
            vecCornerLeg1_0 = Vector2.TransformCoordinate(vecCornerLeg1_0, mtxTransformations);
            vecCornerLeg1_1 = Vector2.TransformCoordinate(vecCornerLeg1_1, mtxTransformations);
            #endregion

            #region define anchor line and colliding edge

            var pnCalloutEdgeP0 = new PointFloat();
            var pnCalloutEdgeP1 = new PointFloat();
            var bCalloutLowerLeft = false;
            var bCalloutLowerRight = false;
            var bCalloutUpperLeft = false;
            var bCalloutUpperRight = false;
            var bCalloutLeftSide = false;
            var bCalloutLowerSide = false;
            var bCalloutRightSide = false;
            var bCalloutUpperSide = false;
            bool bIntersectionFound = false;

            // The edges are tested in a fixed order: the y = 0 edge, the y = H edge, left, right,
            // then the corner arcs. The first edge crossed by the centre-to-target line wins and
            // later tests are skipped. A line through a shared end point therefore goes to the
            // edge tested first.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                #region process rectangular callout edges

                // The target point is used in the same space as the transformed outline, so it
                // must already be in render coordinates.
                PointFloat me = m_pnRenderTargetCoord0;
                if (!bIntersectionFound)
                {
                    var aEdgeL = new[] { new PointFloat(vecMidBottom0.X, vecMidBottom0.Y), new PointFloat(vecMidTop0.X, vecMidTop0.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[1];
                        bIntersectionFound = true;
                        bCalloutLowerSide = true;
                    }
                }
                if (!bIntersectionFound)
                {
                    var aEdgeL = new[] { new PointFloat(vecCornerLeg0_1.X, vecCornerLeg0_1.Y), new PointFloat(vecCornerLeg1_1.X, vecCornerLeg1_1.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[1];
                        bIntersectionFound = true;
                        bCalloutUpperSide = true;
                    }
                }
                if (!bIntersectionFound)
                {
                    var aEdgeL = new[] {new PointFloat(vecMidLeft0.X, vecMidLeft0.Y), new PointFloat(vecMidLeft1.X, vecMidLeft1.Y)};
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[1];
                        bIntersectionFound = true;
                        bCalloutLeftSide = true;
                    }
                }
                if (!bIntersectionFound)
                {
                    var aEdgeL = new[] { new PointFloat(vecMidRight0.X, vecMidRight0.Y), new PointFloat(vecMidRight1.X, vecMidRight1.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[1];
                        bIntersectionFound = true;
                        bCalloutRightSide = true;
                    }
                }
                if (!bIntersectionFound)
                {
                    // For a corner, the whole arc is tested as a polyline. The pointer base
                    // becomes the chord between the arc's first and last points.
                    var aEdgeL = Tools2D.ConvertVector2ToPointFloatArray(aSideCorner3);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[intNoSegments - 1];
                        bIntersectionFound = true;
                        bCalloutLowerLeft = true;
                    }
                }
                if (!bIntersectionFound)
                {
                    var aEdgeL = Tools2D.ConvertVector2ToPointFloatArray(aSideCorner2);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[intNoSegments - 1];
                        bIntersectionFound = true;
                        bCalloutUpperLeft = true;
                    }
                }
                if (!bIntersectionFound)
                {
                    var aEdgeL = Tools2D.ConvertVector2ToPointFloatArray(aSideCorner4);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[intNoSegments - 1];
                        bIntersectionFound = true;
                        bCalloutLowerRight = true;
                    }
                }
                if (!bIntersectionFound)
                {
                    var aEdgeL = Tools2D.ConvertVector2ToPointFloatArray(aSideCorner1);
                    if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, me, aEdgeL))
                    {
                        pnCalloutEdgeP0 = aEdgeL[0];
                        pnCalloutEdgeP1 = aEdgeL[intNoSegments - 1];
                        bIntersectionFound = true;
                        bCalloutUpperRight = true;
                    }
                }
                #endregion
            }
            // A straight edge is split into quarters, and the pointer base is the half
            // (first-to-middle or middle-to-last) whose outer quarter point is nearer the target.
            // Squared distances are compared because only their order matters. On a tie the second
            // half is used.
            if (bCalloutUpperSide || bCalloutLeftSide || bCalloutLowerSide || bCalloutRightSide)
            {
                var pnP1 = ChartTools.SolvePointBetweenPointsSimple(pnCalloutEdgeP0, pnCalloutEdgeP1, 0.25f);
                var pnP2 = ChartTools.SolvePointBetweenPointsSimple(pnCalloutEdgeP0, pnCalloutEdgeP1, 0.5f);
                var pnP3 = ChartTools.SolvePointBetweenPointsSimple(pnCalloutEdgeP0, pnCalloutEdgeP1, 0.75f);
                var fDistanceToP1 = (m_pnRenderTargetCoord0.X - pnP1.X)*(m_pnRenderTargetCoord0.X - pnP1.X) + (m_pnRenderTargetCoord0.Y - pnP1.Y)*(m_pnRenderTargetCoord0.Y - pnP1.Y);
                var fDistanceToP3 = (m_pnRenderTargetCoord0.X - pnP3.X)*(m_pnRenderTargetCoord0.X - pnP3.X) + (m_pnRenderTargetCoord0.Y - pnP3.Y)*(m_pnRenderTargetCoord0.Y - pnP3.Y);
                if (fDistanceToP1 < fDistanceToP3)
                {
                    pnCalloutEdgeP0 = pnP1;
                    pnCalloutEdgeP1 = pnP2;
                }
                else
                {
                    pnCalloutEdgeP0 = pnP2;
                    pnCalloutEdgeP1 = pnP3;
                }
            }
            #endregion

            #region fill fills stencil
            
            int intNoPoints = intCornerPoints + 6;
            // A corner pointer replaces one corner's q triangles with 2: a chord triangle to the
            // corner centre and the pointer triangle. That gives 3q + 2 + 6 triangles.
            if (bCalloutUpperLeft || bCalloutUpperRight || bCalloutLowerLeft || bCalloutLowerRight)
            {
                intNoPoints = intCornerPoints*3/4 + 2 + 6;
            }
            else if (bCalloutUpperSide || bCalloutLeftSide || bCalloutLowerSide || bCalloutRightSide)
            {
                // A side pointer keeps every corner and adds only the pointer triangle.
                intNoPoints = intCornerPoints + 6 + 1;
            }
            PointFloat[] pnVertex = null;
            int iVertexCount = intNoPoints*3;
            pnVertex = new PointFloat[iVertexCount];
            int iCounter = 0;
            // The chord triangle fills the corner between the pointer base and the corner centre.
            // Without it there would be a notch where the arc was removed.
            if (bCalloutLowerLeft)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
                pnVertex[iCounter].X = vecMidBottom1.X;
                pnVertex[iCounter++].Y = vecMidBottom1.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
            }
            else
            {
                // Each corner fan uses consecutive arc points and the corner centre, so the inner
                // square of each corner is left to the rectangles below.
                for (int i = 0; i < intNoQuaterPoints; i++)
                {
                    pnVertex[iCounter].X = aSideCorner3[i].X;
                    pnVertex[iCounter++].Y = aSideCorner3[i].Y;
                    pnVertex[iCounter].X = aSideCorner3[i + 1].X;
                    pnVertex[iCounter++].Y = aSideCorner3[i + 1].Y;
                    pnVertex[iCounter].X = vecMidBottom1.X;
                    pnVertex[iCounter++].Y = vecMidBottom1.Y; 
                }
            }

            if (bCalloutUpperLeft)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
                pnVertex[iCounter].X = vecCornerLeg0_0.X;
                pnVertex[iCounter++].Y = vecCornerLeg0_0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
            }
            else
            {
                for (int i = 0; i < intNoQuaterPoints; i++)
                {
                    pnVertex[iCounter].X = aSideCorner2[i].X;
                    pnVertex[iCounter++].Y = aSideCorner2[i].Y;
                    pnVertex[iCounter].X = aSideCorner2[i + 1].X;
                    pnVertex[iCounter++].Y = aSideCorner2[i + 1].Y;
                    pnVertex[iCounter].X = vecCornerLeg0_0.X;
                    pnVertex[iCounter++].Y = vecCornerLeg0_0.Y;
                }
            }
            if (bCalloutUpperRight)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
                pnVertex[iCounter].X = vecCornerLeg1_0.X;
                pnVertex[iCounter++].Y = vecCornerLeg1_0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
            }
            else
            {
                for (int i = 0; i < intNoQuaterPoints; i++)
                {
                    pnVertex[iCounter].X = aSideCorner1[i].X;
                    pnVertex[iCounter++].Y = aSideCorner1[i].Y;
                    pnVertex[iCounter].X = aSideCorner1[i + 1].X;
                    pnVertex[iCounter++].Y = aSideCorner1[i + 1].Y;
                    pnVertex[iCounter].X = vecCornerLeg1_0.X;
                    pnVertex[iCounter++].Y = vecCornerLeg1_0.Y;
                }
            }
            if (bCalloutLowerRight)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
                pnVertex[iCounter].X = vecMidTop1.X;
                pnVertex[iCounter++].Y = vecMidTop1.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
            }
            else
            {
                for (int i = 0; i < intNoQuaterPoints; i++)
                {
                    pnVertex[iCounter].X = aSideCorner4[i].X;
                    pnVertex[iCounter++].Y = aSideCorner4[i].Y;
                    pnVertex[iCounter].X = aSideCorner4[i + 1].X;
                    pnVertex[iCounter++].Y = aSideCorner4[i + 1].Y;
                    pnVertex[iCounter].X = vecMidTop1.X;
                    pnVertex[iCounter++].Y = vecMidTop1.Y;
                }
            }
            // These are the strip along y = 0 between the lower corner centres, the strip along y
            // = H between the upper corner centres, and the full-width middle strip from y = r to
            // y = H - r. Together with the fans they cover the box exactly once.
            pnVertex[iCounter].X = vecMidBottom0.X;
            pnVertex[iCounter++].Y = vecMidBottom0.Y;
            pnVertex[iCounter].X = vecMidTop1.X;
            pnVertex[iCounter++].Y = vecMidTop1.Y;
            pnVertex[iCounter].X = vecMidBottom1.X;
            pnVertex[iCounter++].Y = vecMidBottom1.Y;
            pnVertex[iCounter].X = vecMidBottom0.X;
            pnVertex[iCounter++].Y = vecMidBottom0.Y;
            pnVertex[iCounter].X = vecMidTop0.X;
            pnVertex[iCounter++].Y = vecMidTop0.Y;
            pnVertex[iCounter].X = vecMidTop1.X;
            pnVertex[iCounter++].Y = vecMidTop1.Y;
            pnVertex[iCounter].X = vecCornerLeg0_0.X;
            pnVertex[iCounter++].Y = vecCornerLeg0_0.Y;
            pnVertex[iCounter].X = vecCornerLeg1_1.X;
            pnVertex[iCounter++].Y = vecCornerLeg1_1.Y;
            pnVertex[iCounter].X = vecCornerLeg0_1.X;
            pnVertex[iCounter++].Y = vecCornerLeg0_1.Y;
            pnVertex[iCounter].X = vecCornerLeg0_0.X;
            pnVertex[iCounter++].Y = vecCornerLeg0_0.Y;
            pnVertex[iCounter].X = vecCornerLeg1_0.X;
            pnVertex[iCounter++].Y = vecCornerLeg1_0.Y;
            pnVertex[iCounter].X = vecCornerLeg1_1.X;
            pnVertex[iCounter++].Y = vecCornerLeg1_1.Y;
            pnVertex[iCounter].X = vecMidLeft0.X;
            pnVertex[iCounter++].Y = vecMidLeft0.Y;
            pnVertex[iCounter].X = vecMidRight1.X;
            pnVertex[iCounter++].Y = vecMidRight1.Y;
            pnVertex[iCounter].X = vecMidLeft1.X;
            pnVertex[iCounter++].Y = vecMidLeft1.Y;
            pnVertex[iCounter].X = vecMidLeft0.X;
            pnVertex[iCounter++].Y = vecMidLeft0.Y;
            pnVertex[iCounter].X = vecMidRight0.X;
            pnVertex[iCounter++].Y = vecMidRight0.Y;
            pnVertex[iCounter].X = vecMidRight1.X;
            pnVertex[iCounter++].Y = vecMidRight1.Y;
            // The side pointer triangles list their points in different orders per side. That
            // order is kept as is.
            if (bCalloutLowerSide)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
            }
            else if (bCalloutLeftSide)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
            }
            else if (bCalloutUpperSide)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
            }
            else if (bCalloutRightSide)
            {
                pnVertex[iCounter].X = pnCalloutEdgeP0.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP0.Y;
                pnVertex[iCounter].X = m_pnRenderTargetCoord0.X;
                pnVertex[iCounter++].Y = m_pnRenderTargetCoord0.Y;
                pnVertex[iCounter].X = pnCalloutEdgeP1.X;
                pnVertex[iCounter++].Y = pnCalloutEdgeP1.Y;
            }

            // The array is trimmed to the vertices actually written, so the renderer never sees
            // unwritten default points.
            if (iCounter != iVertexCount)
            {
                Array.Resize(ref pnVertex, iCounter);
            }
            DrawData pDD = null;
            // The triangles go to a stencil with the stencil colour, not a visible fill colour.
            m_Chart.m_rdGDI.MakeTriangleDrawData(ref pDD, pnVertex, ColorRD.FromArgb(m_ciStencilColor), false);
            ddFillStencil = pDD as DrawDataGdi;
            #endregion

            #region make border
            if (m_bBorderVisible)
            {
                // Without a pointer, the border holds 4 arcs of q+1 points, which is 4q + 4
                // points, plus one point to close the strip.
                int iNoVertexBorder = 8 + 4*(intNoQuaterPoints - 1) + 1;   // note: +1 for closing the line strip, ie return.
                if (bCalloutUpperLeft || bCalloutUpperRight || bCalloutLowerLeft || bCalloutLowerRight)
                {
                    // A corner pointer replaces one arc with 3 points (P0, target, P1). That gives
                    // 3(q+1) + 3 + 1 points.
                    iNoVertexBorder = 3*(intNoQuaterPoints + 1) + 3 + 1;
                }
                else if (bCalloutUpperSide || bCalloutLeftSide || bCalloutLowerSide || bCalloutRightSide)
                {
                    // A side pointer keeps all four arcs and inserts 3 points between two of them.
                    iNoVertexBorder = 4*(intNoQuaterPoints + 1) + 3 + 1;
                }
                PointFloat[] aBorder = new PointFloat[iNoVertexBorder];
                int iCount = 0;
                // The border walks around the outline in one direction: the lower-left arc, the y
                // = 0 edge, lower-right, right, upper-right, y = H, upper-left, left. Each pointer
                // is inserted where its edge lies in that walk.
                if (bCalloutLowerLeft)
                {
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                }
                else
                {
                    // Arc points run in increasing angle, which matches the walking direction, so
                    // they are copied in order.
                    for (int i = 0; i < intNoSegments; i++)
                    {
                        aBorder[iCount].X = aSideCorner3[i].X;
                        aBorder[iCount++].Y = aSideCorner3[i].Y;
                    }
                }
                if (bCalloutLowerSide)
                {
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                }
                if (bCalloutLowerRight)
                {
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                }
                else
                {
                    for (int i = 0; i < intNoSegments; i++)
                    {
                        aBorder[iCount].X = aSideCorner4[i].X;
                        aBorder[iCount++].Y = aSideCorner4[i].Y;
                    }
                }
                if (bCalloutRightSide)
                {
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                }
                if (bCalloutUpperRight)
                {
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                }
                else
                {
                    for (int i = 0; i < intNoSegments; i++)
                    {
                        aBorder[iCount].X = aSideCorner1[i].X;
                        aBorder[iCount++].Y = aSideCorner1[i].Y;
                    }
                }
                if (bCalloutUpperSide)
                {
                    // The y = H edge's P0 lies at its x = r end, while the walk crosses this edge
                    // from the x = W - r end. So P1 comes first here, and the same applies on the
                    // left side.
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                }
                if (bCalloutUpperLeft)
                {
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                }
                else
                {
                    for (int i = 0; i < intNoSegments; i++)
                    {
                        aBorder[iCount].X = aSideCorner2[i].X;
                        aBorder[iCount++].Y = aSideCorner2[i].Y;
                    }
                }
                if (bCalloutLeftSide)
                {
                    aBorder[iCount].X = pnCalloutEdgeP1.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP1.Y;
                    aBorder[iCount].X = m_pnRenderTargetCoord0.X;
                    aBorder[iCount++].Y = m_pnRenderTargetCoord0.Y;
                    aBorder[iCount].X = pnCalloutEdgeP0.X;
                    aBorder[iCount++].Y = pnCalloutEdgeP0.Y;
                }
                // Repeating the first point closes the outline, which the count above allows for.
                aBorder[iCount].X = aBorder[0].X;
                aBorder[iCount++].Y = aBorder[0].Y;
                ddBorder = m_Chart.m_rdGDI.MakeLineDrawData(aBorder, false, m_lineStyleBorder, true);
            }
            #endregion
        }

        /// <summary>
        /// This builds the ellipse filling the render box as a fan around pnCenter, plus a closed
        /// outline when the border is visible.
        /// </summary>
        private void MakeEllipseAnnotationDrawDataGDI(Matrix mtxTransformations, PointFloat pnCenter, Vector2[] aCornerVectors,
                                                      out DrawDataGdi ddFillStencil, out DrawDataGdi ddBorder)
        {
            ddFillStencil = null;
            ddBorder = null;
            
            if (m_Chart == null || m_Chart.m_rdGDI == null)
                return;

            // The larger side sets the point count, so the flatter axis gets the same density as
            // the longer one.
            double fRadius = m_renderSizeBox0.Width;
            if (m_renderSizeBox0.Height > fRadius)
                fRadius = m_renderSizeBox0.Height;
            
            // Example: W=100, H=40 gives 4 + 2*floor(sqrt(200)) = 4 + 2*14 = 32 points. Unlike the
            // rounded box, this count is not rounded to a multiple of 4.
            int intCornerPoints = 4 + 2*(int) Math.Sqrt(2d*fRadius);

            // Points start on a circle of radius 0.5. Scaling by W and H and shifting by half the
            // size maps them onto the ellipse inscribed in the box from (0, 0) to (W, H).
            var vecTranslationLeg = new Vector2((float) 0.5, 0);
            var mTransformLeg = Matrix.Identity;
            var aCornerLegs = new Vector2[intCornerPoints];
            for (int i = 0; i < intCornerPoints; i++)
            {
                aCornerLegs[i] = Vector2.TransformCoordinate(vecTranslationLeg, mTransformLeg);
                mTransformLeg = Matrix.RotationZ((i + 1)*2*(float) Math.PI/intCornerPoints);
            }
            var mTransformLegs = Matrix.Scaling(m_renderSizeBox0.Width, m_renderSizeBox0.Height, 1) * Matrix.Translation(
                m_renderSizeBox0.Width / 2,
                m_renderSizeBox0.Height / 2,
                0) * mtxTransformations;
            Vector2.TransformCoordinate(aCornerLegs, ref mTransformLegs, aCornerLegs);

            #region fill border fills stencil
            
            int intNoPoints = intCornerPoints * 3;
            PointFloat[] pnVertex = new PointFloat[intNoPoints];
            int iCounter = 0;
            for (int i = 0; i < intCornerPoints; i++)
            {
                
                // The last triangle wraps back to point 0 so the fan closes without a gap.
                if (i >= intCornerPoints-1)
                {
                    pnVertex[iCounter].X = aCornerLegs[i].X;
                    pnVertex[iCounter++].Y = aCornerLegs[i].Y;
                    pnVertex[iCounter].X = aCornerLegs[0].X;
                    pnVertex[iCounter++].Y = aCornerLegs[0].Y;
                    pnVertex[iCounter].X = pnCenter.X;
                    pnVertex[iCounter++].Y = pnCenter.Y; 
                }
                else
                {
                    pnVertex[iCounter].X = aCornerLegs[i].X;
                    pnVertex[iCounter++].Y = aCornerLegs[i].Y;
                    pnVertex[iCounter].X = aCornerLegs[i + 1].X;
                    pnVertex[iCounter++].Y = aCornerLegs[i + 1].Y;
                    pnVertex[iCounter].X = pnCenter.X;
                    pnVertex[iCounter++].Y = pnCenter.Y;
                }
            }
            if (iCounter != intNoPoints)
            {
                Array.Resize(ref pnVertex, iCounter);
            }
            
            DrawData pDD = null;
            m_Chart.m_rdGDI.MakeTriangleDrawData(ref pDD, pnVertex, ColorRD.FromArgb(m_ciStencilColor), false);
            ddFillStencil = pDD as DrawDataGdi;
            #endregion

            #region make border
            if (m_bBorderVisible)
            {
                // This has one slot per point plus one that repeats point 0 to close the outline.
                var aBorder = new PointFloat[intCornerPoints + 1];
                int iCounter1 = 0;
                for (int i = 0; i < intCornerPoints; i++)
                {
                    aBorder[iCounter1].X = aCornerLegs[i].X;
                    aBorder[iCounter1++].Y = aCornerLegs[i].Y;
                }
                aBorder[iCounter1].X = aCornerLegs[0].X;
                aBorder[iCounter1++].Y = aCornerLegs[0].Y;
                ddBorder = m_Chart.m_rdGDI.MakeLineDrawData(aBorder, false, m_lineStyleBorder, true);
            }
            #endregion
        }
        
        /// <summary>
        /// This builds a triangle from corners 0 and 1 of aCornerVectors and the midpoint of
        /// corners 2 and 3. Those points are used as given, with no further transformation.
        /// </summary>
        private void MakeTriangleAnnotationDrawDataGDI(Matrix mtxTransformations, PointFloat pnCenter,
                                                       Vector2[] aCornerVectors, out DrawDataGdi ddFillStencil,
                                                       out DrawDataGdi ddBorder)
        {
            ddFillStencil = null;
            ddBorder = null;

            if (m_Chart == null || m_Chart.m_rdGDI == null)
                return;

            var aSideCorners = new[]
                                   {
                                       new PointFloat(aCornerVectors[0].X, aCornerVectors[0].Y),
                                       new PointFloat(aCornerVectors[1].X, aCornerVectors[1].Y),
                                       new PointFloat((aCornerVectors[2].X + aCornerVectors[3].X)/2, (aCornerVectors[2].Y + aCornerVectors[3].Y)/2)
                                   };
            // These are the same three points used as a single stencil triangle. The border below
            // reuses aSideCorners directly.
            var aStencil = new[]
                               {
                                   new PointFloat(aSideCorners[0].X, aSideCorners[0].Y),
                                   new PointFloat(aSideCorners[1].X, aSideCorners[1].Y),
                                   new PointFloat(aSideCorners[2].X, aSideCorners[2].Y)
                               };
            DrawData pDD = null;
            m_Chart.m_rdGDI.MakeTriangleDrawData(ref pDD, aStencil, ColorRD.FromArgb(m_ciStencilColor), false);
            ddFillStencil = pDD as DrawDataGdi;

            if (m_bBorderVisible)
            {
                // Three corners plus a repeat of the first point close the outline.
                var aBorder = new PointFloat[4];
                int iCounter1 = 0;
                for (int i = 0; i < 3; i++)
                {
                    aBorder[iCounter1].X = aSideCorners[i].X;
                    aBorder[iCounter1++].Y = aSideCorners[i].Y;
                }
                aBorder[iCounter1].X = aSideCorners[0].X;
                aBorder[iCounter1++].Y = aSideCorners[0].Y;
                ddBorder = m_Chart.m_rdGDI.MakeLineDrawData(aBorder, false, m_lineStyleBorder, true);
            }
        }

        #endregion

    }

}
