/*
 * Turns polylines and rectangles into flat triangle lists for Direct3D 11 drawing, and sets the
 * alpha-blend render states used with them. Polylines are widened by half the width on each side
 * of each drawn segment, and in joined mode each interior point gets two extra triangles that fill
 * the gap around it. One polyline variant tags vertices with a per-segment float value; the other
 * carries per-point colours that blend along each segment. Rectangles are built around a centre
 * point and rotated by an angle in degrees: a textured two-triangle quad, a frame between outer
 * corners and border-inset inner corners, and an inner fill. The frame routine returns the inset
 * corners through its out parameter, in a corner order the inner-fill routine expects. The blend
 * helpers set a full alpha-blend state or fill in unset fields of a blend description.
 */
using System;
using System.Drawing;
using SharpDX.DXGI;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using D3D = SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using ElvaRo.RenderingEngine;
using SharpDX;
using RenderState = ElvaRo.RenderingDefinitions.RenderState;
using BlendOption = SharpDX.Direct3D11.BlendOption;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Widens a polyline into a triangle list, six vertices per segment quad, each tagged with
        /// values[p] of its segment. With separateLines false, consecutive segments share points
        /// and each interior point also gets a six-vertex joint. With it true, points are taken in
        /// pairs (0-1, 2-3, ...) as unconnected segments. Returns null for fewer than two points;
        /// values must hold at least one entry per segment.
        /// </summary>
        private Vector2Value[] TriangulatePolyLineMitered(PointFloat[] polyLinePoints, bool separateLines, float width, float[] values)
        {
            int nPoints = polyLinePoints.Length;
            if (nPoints < 2) return null;
            // nArrays is the number of segments between consecutive points, one less than the
            // point count.
            int nArrays = nPoints - 1;
            int nVertices;
            // Joined mode holds nArrays quads plus nArrays-1 joints at six vertices each,
            // 12*nArrays-6 in all; for 3 points that is 6+6+6 = 18. Separate mode reserves six
            // vertices per segment.
            if (separateLines)
                nVertices = nArrays * 3 * 2;
            else
                nVertices = ((nArrays - 1) * 4 * 3 + 3 * 2);

            Vector2Value[] lineVertices = new Vector2Value[nVertices];

            // pointStart to pointCurr2 is the segment being emitted; pointCurr1 to pointEnd is the
            // following segment, read one iteration ahead.
            PointFloat pointStart = new PointFloat();
            PointFloat pointCurr1 = new PointFloat();
            PointFloat pointCurr2 = new PointFloat();
            PointFloat pointEnd = new PointFloat();

            // Corners of the current segment: bottom lies on the +normal side, top on the -normal
            // side, and the Opposite corners sit at the segment's far end.
            PointFloat bottomCorner = new PointFloat();
            PointFloat bottomCornerOpposite = new PointFloat();

            PointFloat topCorner = new PointFloat();
            PointFloat topCornerOpposite = new PointFloat();
            // The same four corners for the following segment, computed ahead so the next
            // iteration can reuse them instead of recomputing.
            PointFloat bottomCornerNew = new PointFloat();
            PointFloat bottomCornerNewOpposite = new PointFloat();
            PointFloat topCornerNew = new PointFloat();
            PointFloat topCornerNewOpposite = new PointFloat();

            // Joint vertices saved by the look-ahead step and written at the start of the next
            // iteration, before that segment's quad.
            PointFloat bottomCornerJoint = new PointFloat();
            PointFloat bottomCornerNewJoint = new PointFloat();
            PointFloat centerJoint = new PointFloat();
            PointFloat centerJointOpposite = new PointFloat();
            PointFloat topCornerNewJoint = new PointFloat();
            PointFloat topCornerJoint = new PointFloat();

            // The angles persist across iterations, so a zero-length segment keeps the last
            // direction; if the first segment is degenerate the direction is 0, along +x.
            float anglePrev = 0.0f;
            float angleCurr = 0.0f;

            // d is the half width, the distance of each edge from the centre line.
            float d = width / 2;
            float n1;
            float n2;

            // True when the current segment has no following segment to look ahead to.
            bool utilizePointCurr2 = false;

            int arrayIndex = 0;

            // Set by the look-ahead step and cleared once the joint has been written.
            bool doJoint = false;

            // In separate mode the flag starts true so that the toggle inside the loop makes it
            // false on the first pass.
            if (separateLines) utilizePointCurr2 = true;

            // Index of the last segment; in joined mode it stops the look-ahead.
            int nArraysm1 = nArrays - 1;

            // p stands for polyline index
            for (int p = 0; p < nArrays; p++)
            {
                // When setCurr1 is true the current corners are computed from the points; joined
                // mode does this only for the first segment, separate mode for every segment.
                bool setCurr1;
                if (!separateLines)
                {
                    setCurr1 = (p == 0);
                    // Only the last segment in joined mode skips the look-ahead.
                    utilizePointCurr2 = (p == nArraysm1);
                }
                else
                {
                    utilizePointCurr2 = !utilizePointCurr2;
                    setCurr1 = true;
                }

                // Writes the joint queued by the previous iteration as triangles (previous bottom
                // end corner, next bottom start corner, shared point) and (shared point, next top
                // start corner, previous top end corner). This covers the wedge between the two
                // quads on both sides of the bend; on the inner side the triangle lies over the
                // overlapping quads. The joint takes values[p] of the segment that follows it.
                if (doJoint && !separateLines)
                {
                    lineVertices[arrayIndex].Position.X = bottomCornerJoint.X;
                    lineVertices[arrayIndex].Position.Y = bottomCornerJoint.Y;
                    lineVertices[arrayIndex].Value = values[p];
                    arrayIndex++;

                    lineVertices[arrayIndex].Position.X = bottomCornerNewJoint.X;
                    lineVertices[arrayIndex].Position.Y = bottomCornerNewJoint.Y;
                    lineVertices[arrayIndex].Value = values[p];
                    arrayIndex++;

                    lineVertices[arrayIndex].Position.X = centerJoint.X;
                    lineVertices[arrayIndex].Position.Y = centerJoint.Y;
                    lineVertices[arrayIndex].Value = values[p];
                    arrayIndex++;

                    lineVertices[arrayIndex].Position.X = centerJointOpposite.X;
                    lineVertices[arrayIndex].Position.Y = centerJointOpposite.Y;
                    lineVertices[arrayIndex].Value = values[p];
                    arrayIndex++;

                    lineVertices[arrayIndex].Position.X = topCornerNewJoint.X;
                    lineVertices[arrayIndex].Position.Y = topCornerNewJoint.Y;
                    lineVertices[arrayIndex].Value = values[p];
                    arrayIndex++;

                    lineVertices[arrayIndex].Position.X = topCornerJoint.X;
                    lineVertices[arrayIndex].Position.Y = topCornerJoint.Y;
                    lineVertices[arrayIndex].Value = values[p];
                    arrayIndex++;

                    // Cleared so each joint is written once.
                    doJoint = false;
                }

                if (setCurr1)
                {
                    pointStart = polyLinePoints[p];

                    pointCurr2 = polyLinePoints[p + 1];

                    // Exact float comparison: the angle changes only when the two points differ;
                    // Atan2(dy, dx) gives the direction in radians.
                    if ((pointStart.X != pointCurr2.X) || (pointStart.Y != pointCurr2.Y))
                    {
                        float dx = pointCurr2.X - pointStart.X;

                        anglePrev = (float)Math.Atan2(pointCurr2.Y - pointStart.Y, dx);
                    }
                    // (n1, n2) = d*(sin a, -cos a) is perpendicular to the direction (cos a, sin
                    // a) and has length d. Example: segment (0,0)-(10,0) with width 4 gives a = 0,
                    // n1 = 0, n2 = -2, so bottom corners (0,-2),(10,-2) and top corners
                    // (0,2),(10,2).
                    n1 = d * (float)Math.Sin(anglePrev);

                    n2 = -d * (float)Math.Cos(anglePrev);

                    bottomCorner.X = pointStart.X + n1;
                    bottomCorner.Y = pointStart.Y + n2;

                    bottomCornerOpposite.X = pointCurr2.X + n1;
                    bottomCornerOpposite.Y = pointCurr2.Y + n2;

                    topCorner.X = pointStart.X - n1;
                    topCorner.Y = pointStart.Y - n2;

                    topCornerOpposite.X = pointCurr2.X - n1;
                    topCornerOpposite.Y = pointCurr2.Y - n2;
                }
                else
                {
                    // Joined mode after the first segment: the corners and angle come from the
                    // previous iteration's look-ahead, so shared end points stay identical.
                    anglePrev = angleCurr;

                    pointStart = pointCurr1;
                    pointCurr2 = pointEnd;
                    bottomCorner = bottomCornerNew;

                    bottomCornerOpposite = bottomCornerNewOpposite;

                    topCorner = topCornerNew;

                    topCornerOpposite = topCornerNewOpposite;
                }

                // The look-ahead reads polyLinePoints[p + 2], so it runs only while a following
                // segment exists; that segment starts at this segment's end point.
                if (!utilizePointCurr2 && p < nArrays - 1)
                {
                    pointCurr1 = pointCurr2;
                    pointEnd = polyLinePoints[p + 2];

                    if ((pointCurr1.X != pointEnd.X) || (pointCurr1.Y != pointEnd.Y))
                    {
                        float dx = pointEnd.X - pointCurr1.X;

                        angleCurr = (float)Math.Atan2(pointEnd.Y - pointCurr1.Y, dx);
                    }
                    n1 = d * (float)Math.Sin(angleCurr);

                    n2 = -d * (float)Math.Cos(angleCurr);

                    bottomCornerNew.X = pointCurr1.X + n1;
                    bottomCornerNew.Y = pointCurr1.Y + n2;

                    bottomCornerNewOpposite.X = pointEnd.X + n1;
                    bottomCornerNewOpposite.Y = pointEnd.Y + n2;

                    topCornerNew.X = pointCurr1.X - n1;
                    topCornerNew.Y = pointCurr1.Y - n2;

                    topCornerNewOpposite.X = pointEnd.X - n1;
                    topCornerNewOpposite.Y = pointEnd.Y - n2;

                    // Joint corners are the end corners of this segment and the start corners of
                    // the next, with the shared point doubled as the apex of both joint triangles.
                    bottomCornerJoint = bottomCornerOpposite;
                    bottomCornerNewJoint = bottomCornerNew;
                    centerJoint = pointCurr2;
                    centerJointOpposite = pointCurr2;
                    topCornerNewJoint = topCornerNew;
                    topCornerJoint = topCornerOpposite;

                    doJoint = true;
                }

                // The quad is two triangles: (bottom start, top end, top start) and (bottom start,
                // bottom end, top end).
                lineVertices[arrayIndex].Position.X = bottomCorner.X;
                lineVertices[arrayIndex].Position.Y = bottomCorner.Y;
                lineVertices[arrayIndex].Value = values[p];
                arrayIndex++;

                lineVertices[arrayIndex].Position.X = topCornerOpposite.X;
                lineVertices[arrayIndex].Position.Y = topCornerOpposite.Y;
                lineVertices[arrayIndex].Value = values[p];
                arrayIndex++;

                lineVertices[arrayIndex].Position.X = topCorner.X;
                lineVertices[arrayIndex].Position.Y = topCorner.Y;
                lineVertices[arrayIndex].Value = values[p];
                arrayIndex++;

                lineVertices[arrayIndex].Position.X = bottomCorner.X;
                lineVertices[arrayIndex].Position.Y = bottomCorner.Y;
                lineVertices[arrayIndex].Value = values[p];
                arrayIndex++;

                lineVertices[arrayIndex].Position.X = bottomCornerOpposite.X;
                lineVertices[arrayIndex].Position.Y = bottomCornerOpposite.Y;
                lineVertices[arrayIndex].Value = values[p];
                arrayIndex++;

                lineVertices[arrayIndex].Position.X = topCornerOpposite.X;
                lineVertices[arrayIndex].Position.Y = topCornerOpposite.Y;
                lineVertices[arrayIndex].Value = values[p];
                arrayIndex++;

                // Together with the loop increment, p advances by two, so the next segment starts
                // at a fresh pair of points.
                if (separateLines)
                    p++;
            }

            return lineVertices;
        }

        /// <summary>
        /// Same widening as TriangulatePolyLineMitered, but each vertex carries a colour instead of
        /// a value. Start vertices of a segment get colors[p] and end vertices colors[p + 1], so
        /// colour blends along the segment; joint vertices take the colour of the shared point.
        /// Returns null for fewer than two points, and the result is trimmed to the vertices
        /// actually written.
        /// </summary>
        private Vector2ColorInt[] TriangulatePolyLineMiteredColored(PointFloat[] polyLinePoints, bool separateLines, float width, int lineColor, int[] colors)
        {
            int nPoints = polyLinePoints.Length;
            if (nPoints < 2) return null;
            int defaultColor = lineColor;
            // A missing colour array, or one without exactly one colour per point, is replaced by
            // lineColor at every point, giving a single-colour line.
            if (colors == null || colors.Length != polyLinePoints.Length)
            {
                colors = new int[nPoints];
                for (int i = 0; i < nPoints; i++)
                    colors[i] = defaultColor;
            }

            int nArrays = nPoints - 1;
            int nVertices;
            // Separate mode draws nPoints/2 pairs; for example 5 points give segments 0-1 and 2-3
            // and 12 vertices, and the unpaired last point is not drawn.
            if (separateLines)
                nVertices = nPoints / 2 * 3 * 2;
            else
                nVertices = ((nArrays - 1) * 4 * 3 + 3 * 2);

            Vector2ColorInt[] lineVertices = new Vector2ColorInt[nVertices];

            PointFloat pointStart = new PointFloat();
            PointFloat pointCurr1 = new PointFloat();
            PointFloat pointCurr2 = new PointFloat();
            PointFloat pointEnd = new PointFloat();

            PointFloat bottomCorner = new PointFloat();
            PointFloat bottomCornerOpposite = new PointFloat();

            PointFloat topCorner = new PointFloat();
            PointFloat topCornerOpposite = new PointFloat();
            PointFloat bottomCornerNew = new PointFloat();
            PointFloat bottomCornerNewOpposite = new PointFloat();
            PointFloat topCornerNew = new PointFloat();
            PointFloat topCornerNewOpposite = new PointFloat();

            PointFloat bottomCornerJoint = new PointFloat();
            PointFloat bottomCornerNewJoint = new PointFloat();
            PointFloat centerJoint = new PointFloat();
            PointFloat centerJointOpposite = new PointFloat();
            PointFloat topCornerNewJoint = new PointFloat();
            PointFloat topCornerJoint = new PointFloat();

            float anglePrev = 0.0f;
            float angleCurr = 0.0f;

            float d = width / 2;
            float n1;
            float n2;

            bool utilizePointCurr2 = false;

            int arrayIndex = 0;

            bool doJoint = false;

            if (separateLines) utilizePointCurr2 = true;

            // colorPrev is the colour at the current segment's start, colorCurr the colour at its
            // end.
            int colorPrev = 0;
            int colorCurr = 0;

            int nArraysm1 = nArrays - 1;

            // p stands for polyline index
            for (int p = 0; p < nArrays; p++)
            {
                // setCurr1 and utilizePointCurr2 follow the same rules as in the value-tagged
                // variant.
                bool setCurr1;
                if (!separateLines)
                {
                    setCurr1 = (p == 0);
                    utilizePointCurr2 = (p == nArraysm1);
                }
                else
                {
                    utilizePointCurr2 = !utilizePointCurr2;
                    setCurr1 = true;
                }

                // Joint written before the next quad; colorCurr still holds colors[p], the colour
                // of the shared point, because the previous iteration set it to colors[(p - 1) +
                // 1].
                if (doJoint && !separateLines)
                {
                    lineVertices[arrayIndex].X = bottomCornerJoint.X;
                    lineVertices[arrayIndex].Y = bottomCornerJoint.Y;
                    lineVertices[arrayIndex].Color = colorCurr;
                    arrayIndex++;

                    lineVertices[arrayIndex].X = bottomCornerNewJoint.X;
                    lineVertices[arrayIndex].Y = bottomCornerNewJoint.Y;
                    lineVertices[arrayIndex].Color = colorCurr;
                    arrayIndex++;

                    lineVertices[arrayIndex].X = centerJoint.X;
                    lineVertices[arrayIndex].Y = centerJoint.Y;
                    lineVertices[arrayIndex].Color = colorCurr;
                    arrayIndex++;

                    lineVertices[arrayIndex].X = centerJointOpposite.X;
                    lineVertices[arrayIndex].Y = centerJointOpposite.Y;
                    lineVertices[arrayIndex].Color = colorCurr;
                    arrayIndex++;

                    lineVertices[arrayIndex].X = topCornerNewJoint.X;
                    lineVertices[arrayIndex].Y = topCornerNewJoint.Y;
                    lineVertices[arrayIndex].Color = colorCurr;
                    arrayIndex++;

                    lineVertices[arrayIndex].X = topCornerJoint.X;
                    lineVertices[arrayIndex].Y = topCornerJoint.Y;
                    lineVertices[arrayIndex].Color = colorCurr;
                    arrayIndex++;

                    doJoint = false;
                }

                if (setCurr1)
                {
                    pointStart = polyLinePoints[p];

                    pointCurr2 = polyLinePoints[p + 1];
                    // Colours of both end points of the segment being emitted.
                    colorPrev = colors[p];
                    colorCurr = colors[p + 1];

                    if ((pointStart.X != pointCurr2.X) || (pointStart.Y != pointCurr2.Y))
                    {
                        float dx = pointCurr2.X - pointStart.X;

                        anglePrev = (float)Math.Atan2(pointCurr2.Y - pointStart.Y, dx);
                    }
                    n1 = d * (float)Math.Sin(anglePrev);

                    n2 = -d * (float)Math.Cos(anglePrev);

                    bottomCorner.X = pointStart.X + n1;
                    bottomCorner.Y = pointStart.Y + n2;

                    bottomCornerOpposite.X = pointCurr2.X + n1;
                    bottomCornerOpposite.Y = pointCurr2.Y + n2;

                    topCorner.X = pointStart.X - n1;
                    topCorner.Y = pointStart.Y - n2;

                    topCornerOpposite.X = pointCurr2.X - n1;
                    topCornerOpposite.Y = pointCurr2.Y - n2;
                }
                else
                {
                    anglePrev = angleCurr;

                    pointStart = pointCurr1;
                    pointCurr2 = pointEnd;
                    bottomCorner = bottomCornerNew;
                    bottomCornerOpposite = bottomCornerNewOpposite;
                    topCorner = topCornerNew;
                    topCornerOpposite = topCornerNewOpposite;
                    // The previous segment's end colour becomes this segment's start colour, and
                    // the end colour is read fresh.
                    colorPrev = colorCurr;
                    colorCurr = colors[p + 1];
                }

                // Here the look-ahead is also kept out of separate mode, so no joint is ever
                // queued there and polyLinePoints[p + 2] is read only in joined mode.
                if (!utilizePointCurr2 && !(separateLines) && p < nArrays - 1)
                {
                    pointCurr1 = pointCurr2;
                    pointEnd = polyLinePoints[p + 2];

                    if ((pointCurr1.X != pointEnd.X) || (pointCurr1.Y != pointEnd.Y))
                    {
                        float dx = pointEnd.X - pointCurr1.X;

                        angleCurr = (float)Math.Atan2(pointEnd.Y - pointCurr1.Y, dx);
                    }
                    n1 = d * (float)Math.Sin(angleCurr);

                    n2 = -d * (float)Math.Cos(angleCurr);

                    bottomCornerNew.X = pointCurr1.X + n1;
                    bottomCornerNew.Y = pointCurr1.Y + n2;

                    bottomCornerNewOpposite.X = pointEnd.X + n1;
                    bottomCornerNewOpposite.Y = pointEnd.Y + n2;

                    topCornerNew.X = pointCurr1.X - n1;
                    topCornerNew.Y = pointCurr1.Y - n2;

                    topCornerNewOpposite.X = pointEnd.X - n1;
                    topCornerNewOpposite.Y = pointEnd.Y - n2;

                    bottomCornerJoint = bottomCornerOpposite;
                    bottomCornerNewJoint = bottomCornerNew;
                    centerJoint = pointCurr2;
                    centerJointOpposite = pointCurr2;
                    topCornerNewJoint = topCornerNew;
                    topCornerJoint = topCornerOpposite;

                    doJoint = true;
                }

                // Same two-triangle quad as the value variant; start-end corners use colorPrev and
                // far-end corners use colorCurr.
                lineVertices[arrayIndex].X = bottomCorner.X;
                lineVertices[arrayIndex].Y = bottomCorner.Y;
                lineVertices[arrayIndex].Color = colorPrev;
                arrayIndex++;

                lineVertices[arrayIndex].X = topCornerOpposite.X;
                lineVertices[arrayIndex].Y = topCornerOpposite.Y;
                lineVertices[arrayIndex].Color = colorCurr;
                arrayIndex++;

                lineVertices[arrayIndex].X = topCorner.X;
                lineVertices[arrayIndex].Y = topCorner.Y;
                lineVertices[arrayIndex].Color = colorPrev;
                arrayIndex++;

                lineVertices[arrayIndex].X = bottomCorner.X;
                lineVertices[arrayIndex].Y = bottomCorner.Y;
                lineVertices[arrayIndex].Color = colorPrev;
                arrayIndex++;

                lineVertices[arrayIndex].X = bottomCornerOpposite.X;
                lineVertices[arrayIndex].Y = bottomCornerOpposite.Y;
                lineVertices[arrayIndex].Color = colorCurr;
                arrayIndex++;

                lineVertices[arrayIndex].X = topCornerOpposite.X;
                lineVertices[arrayIndex].Y = topCornerOpposite.Y;
                lineVertices[arrayIndex].Color = colorCurr;
                arrayIndex++;

                if (separateLines)
                    p++;
            }
            // Shrinks the array to the number of vertices written; in joined mode that equals the
            // computed 12*nArrays-6.
            Array.Resize<Vector2ColorInt>(ref lineVertices, arrayIndex);
            return lineVertices;
        }

        /// <summary>
        /// Enables multisample antialiasing only for an anti-alias factor above 1, records the
        /// matching state in m_AntiAliasState, and sets blending so colour = source*sourceAlpha +
        /// destination*(1 - sourceAlpha).
        /// </summary>
        void UpdateRenderStates()
        {
            SetRenderState(RenderState.MultisampleAntialias, m_uiAntiAliasFactor > 1);
            m_AntiAliasState = (m_uiAntiAliasFactor > 1 ? AntialiasState.Enabled : AntialiasState.Disabled);
            SetAlphaBlend(D3D.BlendOperation.Add, Blend.SourceAlpha, Blend.InverseSourceAlpha);
        }

        /// <summary>
        /// Turns blending on with the caller's colour operation and factors. It also sets a
        /// separate alpha-channel equation that is the same on every call: Add, with source factor
        /// InverseDestinationAlpha and destination factor SourceAlphaSaturated.
        /// </summary>
        void SetAlphaBlend(D3D.BlendOperation op, Blend sourceBlend, Blend destBlend)
        {
            SetRenderState(RenderState.AlphaBlendEnable, true);
            SetRenderState(RenderState.BlendOperation, op);
            SetRenderState(RenderState.SourceBlend, sourceBlend);
            SetRenderState(RenderState.DestinationBlend, destBlend);
            SetRenderState(RenderState.SeparateAlphaBlendEnable, true);
            SetRenderState(RenderState.BlendOperationAlpha, D3D.BlendOperation.Add);
            SetRenderState(RenderState.SourceBlendAlpha, Blend.InverseDestinationAlpha);
            SetRenderState(RenderState.DestinationBlendAlpha, Blend.SourceAlphaSaturated);
        }

        /// <summary>
        /// Fills in fields of render target 0 that are still zero. No Direct3D 11 blend factor or
        /// blend operation has the value 0, so a zero field has never been assigned. Unset
        /// operations become Add, source factors SourceAlpha, and destination factors
        /// InverseSourceAlpha. A write mask of 0 cannot be kept and becomes All, and other render
        /// targets are left unchanged.
        /// </summary>
        private static BlendStateDescription CheckBlendState(BlendStateDescription bssd)
        {
            // if BlendOperation state is not set, then make sure to set it!
            if (bssd.RenderTarget[0].BlendOperation == default(D3D.BlendOperation))
                bssd.RenderTarget[0].BlendOperation = D3D.BlendOperation.Add;

            // if AlphaBlendOp state is not set, then make sure to set it!
            if (bssd.RenderTarget[0].AlphaBlendOperation == default(D3D.BlendOperation))
                bssd.RenderTarget[0].AlphaBlendOperation = D3D.BlendOperation.Add;

            // if DestinationAlphaBlendState state is not set, then make sure to set it!
            if (bssd.RenderTarget[0].DestinationAlphaBlend == default(BlendOption))
                bssd.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;

            // An unset colour destination factor takes the same default as the alpha destination
            // factor above.
            if (bssd.RenderTarget[0].DestinationBlend == default(BlendOption))
            {
                bssd.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
            }

            // if RenderTargetWriteMask state is not set, then make sure to set it!
            // just in need - we write default (all colors enabled).
            if (bssd.RenderTarget[0].RenderTargetWriteMask == 0)
                bssd.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;

            // if SourceAlphaBlend state is not set, then make sure to set it!
            if (bssd.RenderTarget[0].SourceAlphaBlend == default(BlendOption))
                bssd.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;

            // if SourceBlend state is not set, then make sure to set it!
            if (bssd.RenderTarget[0].SourceBlend == default(BlendOption))
                bssd.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;

            // return modified blend state description object
            return bssd;
        }

        /// <summary>
        /// Builds two textured triangles covering a width-by-height rectangle centred on
        /// centerPoint, rotated by angle degrees, with every vertex tinted colorBitmapTint. Texture
        /// coordinate (0,0) lands on the corner that was at (-width/2, -height/2) before rotation,
        /// and (1,1) on (+width/2, +height/2).
        /// </summary>
        private TextureVector2[] TriangulateTexturedRectList(PointFloat centerPoint, float width, float height, float borderWidth, 
            float angle, int colorBitmapTint)
        {
            int baseColor = colorBitmapTint;

            int nPoints = 4;
            // Corners start on the ±1 square and are scaled by the half extents. The angle is
            // converted from degrees to radians and negated. With SharpDX's row-vector convention,
            // scalingMatrix * rotationMatrix scales first and then rotates.
            var scalingMatrix = SharpDX.Matrix.Scaling(width / 2, height / 2, 0);
            var rotationMatrix = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180);
            var pts = new SharpDX.Vector2[nPoints];

            // Corner order is 0 (+x,-y), 1 (+x,+y), 2 (-x,+y), 3 (-x,-y), the same order
            // TriangulateRectBorderList uses.
            pts[0].X = 1.0f;
            pts[0].Y = -1.0f;
            pts[1].X = 1.0f;
            pts[1].Y = +1.0f;
            pts[2].X = -1.0f;
            pts[2].Y = 1.0f;
            pts[3].X = -1.0f;
            pts[3].Y = -1.0f;

            for (int i = 0; i < nPoints; i++)
                pts[i] = SharpDX.Vector2.TransformCoordinate(pts[i], scalingMatrix * rotationMatrix);

            // The first triangle uses corners 3, 0, 2 and the second 0, 1, 2; both share the
            // diagonal from corner 0 to corner 2.
            float sr1dx = pts[3].X;
            float sr1cx = pts[0].X;
            float sr1sx = pts[2].X;
            float sr1dy = pts[3].Y;
            float sr1cy = pts[0].Y;
            float sr1sy = pts[2].Y;

            float sr2dx = pts[0].X;
            float sr2cx = pts[1].X;
            float sr2sx = pts[2].X;
            float sr2dy = pts[0].Y;
            float sr2cy = pts[1].Y;
            float sr2sy = pts[2].Y;

            int nEdges = 2;
            int verticesPerEdge = 3;
            int nVertices = nEdges * verticesPerEdge;
            TextureVector2[] rectangleVertices = new TextureVector2[nVertices];

            int nCurVertex = 0;
            float u0 = 0;
            float u1 = 1;
            float v0 = 0;
            float v1 = 1;

            // Example: centre (100,50), width 20, height 10, angle 0 gives corners (110,45),
            // (110,55), (90,55), (90,45).
            float xOff = centerPoint.X;
            float yOff = centerPoint.Y;


            // UVs follow the corners: corner 3 gets (0,0), corner 0 (1,0), corner 1 (1,1), corner
            // 2 (0,1).
            rectangleVertices[nCurVertex++] = new TextureVector2(xOff + sr1dx, yOff + sr1dy, 0, 1, baseColor, u0, v0);
            rectangleVertices[nCurVertex++] = new TextureVector2(xOff + sr1cx, yOff + sr1cy, 0, 1, baseColor, u1, v0);
            rectangleVertices[nCurVertex++] = new TextureVector2(xOff + sr1sx, yOff + sr1sy, 0, 1, baseColor, u0, v1);
            rectangleVertices[nCurVertex++] = new TextureVector2(xOff + sr2dx, yOff + sr2dy, 0, 1, baseColor, u1, v0);
            rectangleVertices[nCurVertex++] = new TextureVector2(xOff + sr2cx, yOff + sr2cy, 0, 1, baseColor, u1, v1);
            rectangleVertices[nCurVertex++] = new TextureVector2(xOff + sr2sx, yOff + sr2sy, 0, 1, baseColor, u0, v1);

            return rectangleVertices;
        }

        /// <summary>
        /// Builds a rectangular frame: eight triangles, all coloured color1, filling the band
        /// between outer corners at ±width/2, ±height/2 and inner corners inset by borderWidth on
        /// every side. The inner corners, rotated but not offset by centerPoint, are returned
        /// through aEdge in the same corner order, ready to be passed as aSectorVectors to
        /// TriangulateRectListInner.
        /// </summary>
        private Vector2ColorInt[] TriangulateRectBorderList(PointFloat centerPoint, ElvaRo.RenderingDefinitions.Shape shape, TextureUVBase texture, bool antialiasing,
            float width, float height, float borderWidth, float angle, out SharpDX.Vector2[] aEdge, int color1)
        {
            int baseColor = color1;
            Vector2ColorInt[] polyRectOrderedColored = null;
            int nPoints = 4;
            aEdge = new SharpDX.Vector2[nPoints];
            var pts = new SharpDX.Vector2[nPoints];

            pts[0].X = +width / 2;
            pts[0].Y = -height / 2;
            pts[1].X = +width / 2;
            pts[1].Y = +height / 2;
            pts[2].X = -width / 2;
            pts[2].Y = +height / 2;
            pts[3].X = -width / 2;
            pts[3].Y = -height / 2;

            // Inner half extents are (width - 2*borderWidth)/2 and (height - 2*borderWidth)/2; for
            // example width 20, height 10 and borderWidth 2 give outer ±10, ±5 and inner ±8, ±3.
            aEdge[0].X = (width - 2 * borderWidth) / 2;
            aEdge[0].Y = -(height - 2 * borderWidth) / 2;
            aEdge[1].X = (width - 2 * borderWidth) / 2;
            aEdge[1].Y = +(height - 2 * borderWidth) / 2;
            aEdge[2].X = -(width - 2 * borderWidth) / 2;
            aEdge[2].Y = +(height - 2 * borderWidth) / 2;
            aEdge[3].X = -(width - 2 * borderWidth) / 2;
            aEdge[3].Y = -(height - 2 * borderWidth) / 2;

            // Angles that are whole multiples of 360 skip the rotation. Otherwise each outer and
            // inner corner is rotated by -angle degrees with the standard 2D rotation, matching
            // the textured quad.
            if (angle % 360 != 0)
            {
                float cosa = (float)Math.Cos(-angle * (float)Math.PI / 180);
                float sina = (float)Math.Sin(-angle * (float)Math.PI / 180);
                for (int i = 0; i < nPoints; i++)
                {
                    float tempx = pts[i].X;
                    float tempy = pts[i].Y;
                    pts[i].X = tempx * cosa - tempy * sina;
                    pts[i].Y = tempx * sina + tempy * cosa;
                    tempx = aEdge[i].X;
                    tempy = aEdge[i].Y;
                    aEdge[i].X = tempx * cosa - tempy * sina;
                    aEdge[i].Y = tempx * sina + tempy * cosa;
                }
            }

            // In pts2, indices 0-3 are the outer corners and 4-7 the inner corners, in the same
            // corner order.
            var pts2 = new SharpDX.Vector2[nPoints * 2];
            for (int i = 0; i < 4; i++)
                pts2[i] = pts[i];

            for (int i = 0; i < 4; i++)
                pts2[i + 4] = aEdge[i];


            int s0 = 0;
            int s1 = 1;
            int s2 = 2;
            int s3 = 3;
            int s4 = 4;
            int s5 = 5;
            int s6 = 6;
            int s7 = 7;

            // Two triangles per side, given before rotation: (4,1,5),(4,0,1) fill the +x side,
            // (3,4,7),(3,0,4) the -y side, (3,7,6),(3,6,2) the -x side, and (6,5,1),(6,1,2) the +y
            // side.
            int[] vertexOrder = { s4, s1, s5, s4, s0, s1, s3, s4, s7, s3, s0, s4, s3, s7, s6, s3, s6, s2, s6, s5, s1, s6, s1, s2 };

            int nEdges = 8;
            int verticesPerEdge = 3;
            int nVertices = nEdges * verticesPerEdge;
            polyRectOrderedColored = new Vector2ColorInt[nVertices];
            int verticesIndex = 0;
            for (int i = 0; i < vertexOrder.Length; i++)
            {
                // Corner offsets become absolute positions by adding centerPoint.
                polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + pts2[vertexOrder[i]].Y;
                polyRectOrderedColored[verticesIndex].X = centerPoint.X + pts2[vertexOrder[i]].X;
                polyRectOrderedColored[verticesIndex].Color = baseColor;
                verticesIndex++;
            }

            return polyRectOrderedColored;
        }


        /// <summary>
        /// Fills the inside of a rectangle given its corner vectors relative to centerPoint.
        /// aSectorVectors must hold at least 4 corners in the order produced by
        /// TriangulateRectBorderList. Linear and solid fills give two triangles with directional
        /// colours. Any other fill type with two different colours gives a four-triangle fan from
        /// the centre.
        /// </summary>
        private Vector2ColorInt[] TriangulateRectListInner(PointFloat centerPoint, int color1, int color2,
            GradientFillPoint gradientFill, Direction gradientDirection, SharpDX.Vector2[] aSectorVectors)
        {
            int startColor = color1;
            int endColor = color2;

            int nPoints = 4;

            Vector2ColorInt[] polyRectOrderedColored = null;
            // A linear fill with no direction and any solid fill collapse to a single colour,
            // color1.
            if ((gradientFill == GradientFillPoint.Linear && gradientDirection == Direction.None) || gradientFill == GradientFillPoint.Solid)
            {
                endColor = startColor;
            }

            // The two-triangle path also takes any fill type whose two colours are equal; a centre
            // fan would be a single colour anyway.
            if (gradientFill == GradientFillPoint.Linear || gradientFill == GradientFillPoint.Solid || color1 == color2)
            {
                // The triangles are corners 3, 0, 2 and 0, 1, 2, as produced by
                // TriangulateRectBorderList. In the default and Down/Vertical layout, the -y
                // corners (3 and 0) get startColor and the +y corners (1 and 2) get endColor, so
                // colour blends along y before rotation. Any unlisted direction keeps this layout.
                int v0color, v1color, v2color;
                int v3color, v4color, v5color;

                // default gradient direction: DOWN
                v0color = startColor;
                v1color = startColor;
                v2color = endColor;
                v3color = startColor;
                v4color = endColor;
                v5color = endColor;

                if (gradientDirection == Direction.Down || gradientDirection == Direction.Vertical)
                {
                    v0color = startColor;
                    v1color = startColor;
                    v2color = endColor;
                    v3color = startColor;
                    v4color = endColor;
                    v5color = endColor;
                }
                else if (gradientDirection == Direction.Up)
                {
                    // Up swaps the two colours, so the +y corners get startColor.
                    v0color = endColor;
                    v1color = endColor;
                    v2color = startColor;
                    v3color = endColor;
                    v4color = startColor;
                    v5color = startColor;
                }
                else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
                {
                    // Right/Horizontal gives the -x corners (3 and 2) startColor and the +x
                    // corners (0 and 1) endColor; Left swaps them.
                    v0color = startColor;
                    v1color = endColor;
                    v2color = startColor;
                    v3color = endColor;
                    v4color = endColor;
                    v5color = startColor;
                }
                else if (gradientDirection == Direction.Left)
                {
                    v0color = endColor;
                    v1color = startColor;
                    v2color = endColor;
                    v3color = startColor;
                    v4color = startColor;
                    v5color = endColor;
                }

                // aSectorVectors are offsets from centerPoint; the corner picks match the textured
                // quad's split along the 0-2 diagonal.
                float sr1dx = aSectorVectors[3].X;
                float sr1cx = aSectorVectors[0].X;
                float sr1sx = aSectorVectors[2].X;
                float sr1dy = aSectorVectors[3].Y;
                float sr1cy = aSectorVectors[0].Y;
                float sr1sy = aSectorVectors[2].Y;

                float sr2dx = aSectorVectors[0].X;
                float sr2cx = aSectorVectors[1].X;
                float sr2sx = aSectorVectors[2].X;
                float sr2dy = aSectorVectors[0].Y;
                float sr2cy = aSectorVectors[1].Y;
                float sr2sy = aSectorVectors[2].Y;

                int nSectors = 2;
                int verticesPerSector = 3;
                int nVertices = nSectors * verticesPerSector;
                polyRectOrderedColored = new Vector2ColorInt[nVertices];
                int verticesIndex = 0;

                // Rectangle 1
                polyRectOrderedColored[verticesIndex].X = centerPoint.X + (float)sr1dx;
                polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + (float)sr1dy;
                polyRectOrderedColored[verticesIndex].Color = v0color;
                verticesIndex++;
                polyRectOrderedColored[verticesIndex].X = centerPoint.X + (float)sr1cx;
                polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + (float)sr1cy;
                polyRectOrderedColored[verticesIndex].Color = v1color;
                verticesIndex++;
                polyRectOrderedColored[verticesIndex].X = centerPoint.X + (float)sr1sx;
                polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + (float)sr1sy;
                polyRectOrderedColored[verticesIndex].Color = v2color;
                verticesIndex++;


                // Rectangle 2
                polyRectOrderedColored[verticesIndex].X = centerPoint.X + (float)sr2dx;
                polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + (float)sr2dy;
                polyRectOrderedColored[verticesIndex].Color = v3color;
                verticesIndex++;
                polyRectOrderedColored[verticesIndex].X = centerPoint.X + (float)sr2cx;
                polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + (float)sr2cy;
                polyRectOrderedColored[verticesIndex].Color = v4color;
                verticesIndex++;
                polyRectOrderedColored[verticesIndex].X = centerPoint.X + (float)sr2sx;
                polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + (float)sr2sy;
                polyRectOrderedColored[verticesIndex].Color = v5color;
                verticesIndex++;
            }
            else // radial gradient fill types
            {
                // Fan of four triangles, each running from centerPoint in color1 to two adjacent
                // corners in color2, so colour blends from the centre out to the edges.
                int startGradientColor = color1;
                int endGradientColor = color2;

                int nSectors = nPoints;
                int verticesPerSector = 3;
                int nVertices = nSectors * verticesPerSector;
                polyRectOrderedColored = new Vector2ColorInt[nVertices];
                int verticesIndex = 0;

                for (int s = 0; s < nSectors; s++)
                {
                    polyRectOrderedColored[verticesIndex].X = centerPoint.X;
                    polyRectOrderedColored[verticesIndex].Y = centerPoint.Y;
                    polyRectOrderedColored[verticesIndex].Color = startGradientColor;
                    verticesIndex++;

                    polyRectOrderedColored[verticesIndex].X = centerPoint.X + aSectorVectors[s].X;
                    polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + aSectorVectors[s].Y;
                    polyRectOrderedColored[verticesIndex].Color = endGradientColor;
                    verticesIndex++;

                    // Wraps so the last sector, starting at corner 3, closes back to corner 0.
                    int nextSector = s + 1;
                    if (s == nSectors - 1)
                        nextSector = 0;

                    polyRectOrderedColored[verticesIndex].X = centerPoint.X + aSectorVectors[nextSector].X;
                    polyRectOrderedColored[verticesIndex].Y = centerPoint.Y + aSectorVectors[nextSector].Y;
                    polyRectOrderedColored[verticesIndex].Color = endGradientColor;
                    verticesIndex++;
                }
            }

            return polyRectOrderedColored;
        }
    }
}
