/*
 * Turns 2D shapes into triangle-list vertex arrays and sets up the blend and antialias render
 * states for the DirectX 11 engine. Polylines become one six-vertex quad per segment; in joined
 * mode, six more vertices per interior point fill the gap between neighbouring quads. The two
 * polyline variants differ mainly in whether each vertex carries a float value or a packed colour.
 * Rectangles are built as centred, rotated corner sets: a textured quad, an eight-triangle border
 * frame, and an inner fill whose colours follow a gradient mode. The border routine hands back its
 * inner corners relative to the centre and in the same corner order, which is the form the
 * inner-fill routine takes as its sector vectors.
 */
using System;
using System.Drawing;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// 2D geometry rendering engine using DirectX 11
    /// </summary>
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Geometry triangulation

        /// <summary>
        /// Builds a triangle list for a polyline of the given width, each vertex carrying values[i]
        /// of the segment it belongs to. With separateLines false the points form one connected
        /// path; with it true they are taken in pairs (p0-p1, p2-p3, ...) as independent lines.
        /// values needs an entry at each segment index used, and null is returned for fewer than
        /// two points.
        /// </summary>
        private Vector2Value[] TriangulatePolyLineMitered(PointFloat[] polyLinePoints, bool separateLines, float width, float[] values)
        {
            int uiPointsCount = polyLinePoints.Length;
            
            if (uiPointsCount < 2)
                return null;

            int uiLinesCount = uiPointsCount - 1;

            Vector2Value[] vAVectors;
            if (separateLines)
            {
                // Six vertices, two triangles, per segment.
                vAVectors = new Vector2Value[uiLinesCount * 6];
            }
            else
            {
                // Joined mode needs six per segment plus six per interior joint, so 3 points (2
                // segments) need 6 + 6 + 6 = 18, written in the order quad, joint, quad.
                vAVectors = new Vector2Value[((uiLinesCount - 1) * 12) + 6];
            }

            // The *_1 and *_2 points lie on the two sides of the current segment, the *t copies
            // hold the same for the next segment, and v_margin_1..6 are the two joint triangles
            // waiting to be written.
            PointFloat v_curr_1 = new PointFloat();
            PointFloat v_curr_2 = new PointFloat();
            PointFloat v_next_1 = new PointFloat();
            PointFloat v_next_2 = new PointFloat();
            PointFloat v_next_1b = new PointFloat();
            PointFloat v_next_2b = new PointFloat();
            PointFloat v_curr_1t = new PointFloat();
            PointFloat v_curr_2t = new PointFloat();
            PointFloat v_next_1t = new PointFloat();
            PointFloat v_next_2t = new PointFloat();
            PointFloat v_next_1bt = new PointFloat();
            PointFloat v_next_2bt = new PointFloat();
            PointFloat v_margin_1 = new PointFloat();
            PointFloat v_margin_2 = new PointFloat();
            PointFloat v_margin_3 = new PointFloat();
            PointFloat v_margin_4 = new PointFloat();
            PointFloat v_margin_5 = new PointFloat();
            PointFloat v_margin_6 = new PointFloat();


            // angle persists across iterations, so a zero-length segment reuses the last
            // direction; nextAngle carries the lookahead segment's direction into the next
            // iteration.
            float angle = 0, nextAngle = 0, halfLineWidth = width / 2;

            bool evenLine = false;

            float dsin, dcos;

            int uiVArrXCounter = 0;

            // Set once a joint has been computed after a segment; its six vertices are written at
            // the start of the next iteration, so they land between the two quads.
            bool drawMarginLine = false;


            // Starting true means the first toggle in the loop makes it false.
            if (separateLines)
                evenLine = true;

            // Index of the last segment; in joined mode only that segment has no following segment
            // to look ahead to.
            int uiLinesMarginDiff = uiLinesCount - 1;

            for (int i = 0; i < uiLinesCount; i++)
            {
                bool setNext;

                // Joined mode computes edge points from the input only for segment 0; later
                // segments take what the previous iteration's lookahead stored.
                if (!separateLines)
                {
                    setNext = (i == 0) ? true : false;
                    evenLine = i == uiLinesMarginDiff;
                }
                else
                {
                    // Alternates false, true, ... on each pass; every pass in this mode recomputes
                    // its segment from the points.
                    evenLine = !evenLine;
                    setNext = true;
                }

                // The joint is written with values[i], the value of the segment that follows it.
                if (drawMarginLine && !separateLines)
                {
                    vAVectors[uiVArrXCounter].Position.X = v_margin_1.X;
                    vAVectors[uiVArrXCounter].Position.Y = v_margin_1.Y;
                    vAVectors[uiVArrXCounter].Value = values[i];
                    uiVArrXCounter++;
                    vAVectors[uiVArrXCounter].Position.X = v_margin_2.X;
                    vAVectors[uiVArrXCounter].Position.Y = v_margin_2.Y;
                    vAVectors[uiVArrXCounter].Value = values[i];
                    uiVArrXCounter++;
                    vAVectors[uiVArrXCounter].Position.X = v_margin_3.X;
                    vAVectors[uiVArrXCounter].Position.Y = v_margin_3.Y;
                    vAVectors[uiVArrXCounter].Value = values[i];
                    uiVArrXCounter++;
                    vAVectors[uiVArrXCounter].Position.X = v_margin_4.X;
                    vAVectors[uiVArrXCounter].Position.Y = v_margin_4.Y;
                    vAVectors[uiVArrXCounter].Value = values[i];
                    uiVArrXCounter++;
                    vAVectors[uiVArrXCounter].Position.X = v_margin_5.X;
                    vAVectors[uiVArrXCounter].Position.Y = v_margin_5.Y;
                    vAVectors[uiVArrXCounter].Value = values[i];
                    uiVArrXCounter++;
                    vAVectors[uiVArrXCounter].Position.X = v_margin_6.X;
                    vAVectors[uiVArrXCounter].Position.Y = v_margin_6.Y;
                    vAVectors[uiVArrXCounter].Value = values[i];
                    uiVArrXCounter++;
                    drawMarginLine = false;
                }


                if (setNext == true)
                {
                    // Start and end of segment i.
                    v_curr_1 = polyLinePoints[i];
                    v_curr_2 = polyLinePoints[i + 1];


                    // angle between line segment and x axis
                    if (v_curr_1.X != v_curr_2.X || v_curr_1.Y != v_curr_2.Y)
                    {
                        // Only runs for distinct points; with equal points angle keeps its
                        // previous value (0 for the very first segment) and both triangles of the
                        // quad have zero area.
                        float diff1 = v_curr_2.X - v_curr_1.X;
                        float diff2 = v_curr_2.Y - v_curr_1.Y;
                        angle = (float)Math.Atan2(diff2, diff1);
                    }

                    // dcos is sin(angle) and dsin is -cos(angle), both scaled by half the width.
                    // Together they give the offset perpendicular to the segment. Example: angle 0
                    // and width 4 give dcos 0 and dsin -2, so the edges lie 2 units on either side
                    // of the line.
                    dcos = halfLineWidth * (float)Math.Sin(angle);
                    dsin = -halfLineWidth * (float)Math.Cos(angle);

                    // Side 1 is start and end shifted by +offset, side 2 by -offset; for the
                    // segment (0,0)-(10,0) at width 4 this gives (0,-2), (10,-2), (0,2) and
                    // (10,2).
                    v_next_1.X = v_curr_1.X + dcos;
                    v_next_1.Y = v_curr_1.Y + dsin;

                    v_next_1b.X = v_curr_2.X + dcos;
                    v_next_1b.Y = v_curr_2.Y + dsin;

                    v_next_2.X = v_curr_1.X - dcos;
                    v_next_2.Y = v_curr_1.Y - dsin;

                    v_next_2b.X = v_curr_2.X - dcos;
                    v_next_2b.Y = v_curr_2.Y - dsin;
                }
                else
                {
                    // Joined mode after the first segment takes over the lookahead results, so
                    // each segment's edge points are computed once.
                    angle = nextAngle;
                    v_curr_1 = v_curr_1t;
                    v_curr_2 = v_curr_2t;
                    v_next_1 = v_next_1t;
                    v_next_1b = v_next_1bt;
                    v_next_2 = v_next_2t;
                    v_next_2b = v_next_2bt;
                }

                // Lookahead for segment i+1, skipped for the last segment where points[i+2] would
                // be out of range. It can also run in separate mode, but the joint it prepares is
                // only written in joined mode.
                if (!evenLine && (i < (uiLinesCount - 1)))
                {
                    // Segment i+1 starts where segment i ends.
                    v_curr_1t = v_curr_2;
                    v_curr_2t = polyLinePoints[i + 2];

                    if (v_curr_1t.X != v_curr_2t.X || v_curr_1t.Y != v_curr_2t.Y)
                    {
                        float diff1 = v_curr_2t.X - v_curr_1t.X;
                        float diff2 = v_curr_2t.Y - v_curr_1t.Y;
                        nextAngle = (float)Math.Atan2(diff2, diff1);
                    }


                    dcos = halfLineWidth * (float)Math.Sin(nextAngle);
                    dsin = -halfLineWidth * (float)Math.Cos(nextAngle);

                    v_next_1t.X = v_curr_1t.X + dcos;
                    v_next_1t.Y = v_curr_1t.Y + dsin;

                    v_next_1bt.X = v_curr_2t.X + dcos;
                    v_next_1bt.Y = v_curr_2t.Y + dsin;

                    v_next_2t.X = v_curr_1t.X - dcos;
                    v_next_2t.Y = v_curr_1t.Y - dsin;

                    v_next_2bt.X = v_curr_2t.X - dcos;
                    v_next_2bt.Y = v_curr_2t.Y - dsin;


                    // Joint triangles are (end of side 1, start of next side 1, joint point) and
                    // (joint point, start of next side 2, end of side 2). Continuing the example
                    // with a third point (10,10), the next offset is (2,0), giving (10,-2),
                    // (12,0), (10,0) and (10,0), (8,0), (10,2).
                    v_margin_1 = v_next_1b;
                    v_margin_2 = v_next_1t;
                    v_margin_3 = v_curr_2;
                    v_margin_4 = v_curr_2;
                    v_margin_5 = v_next_2t;
                    v_margin_6 = v_next_2b;

                    drawMarginLine = true;
                }

                // The segment quad as the triangles (start1, end2, start2) and (start1, end1,
                // end2).
                vAVectors[uiVArrXCounter].Position.X = v_next_1.X;
                vAVectors[uiVArrXCounter].Position.Y = v_next_1.Y;
                vAVectors[uiVArrXCounter].Value = values[i];
                uiVArrXCounter++;
                vAVectors[uiVArrXCounter].Position.X = v_next_2b.X;
                vAVectors[uiVArrXCounter].Position.Y = v_next_2b.Y;
                vAVectors[uiVArrXCounter].Value = values[i];
                uiVArrXCounter++;
                vAVectors[uiVArrXCounter].Position.X = v_next_2.X;
                vAVectors[uiVArrXCounter].Position.Y = v_next_2.Y;
                vAVectors[uiVArrXCounter].Value = values[i];
                uiVArrXCounter++;
                vAVectors[uiVArrXCounter].Position.X = v_next_1.X;
                vAVectors[uiVArrXCounter].Position.Y = v_next_1.Y;
                vAVectors[uiVArrXCounter].Value = values[i];
                uiVArrXCounter++;
                vAVectors[uiVArrXCounter].Position.X = v_next_1b.X;
                vAVectors[uiVArrXCounter].Position.Y = v_next_1b.Y;
                vAVectors[uiVArrXCounter].Value = values[i];
                uiVArrXCounter++;
                vAVectors[uiVArrXCounter].Position.X = v_next_2b.X;
                vAVectors[uiVArrXCounter].Position.Y = v_next_2b.Y;
                vAVectors[uiVArrXCounter].Value = values[i];
                uiVArrXCounter++;
                
                // Together with the loop's own i++ this steps by two, so each pair of points forms
                // one line.
                if (separateLines)
                    i++;
            }

            return vAVectors;
        }

        /// <summary>
        /// Same triangulation as TriangulatePolyLineMitered, but each vertex carries a packed
        /// colour: every point has its own colour, a segment's start edge takes the colour of its
        /// first point and its end edge that of its second, giving a gradient along the segment.
        /// </summary>
        private Vector2ColorInt[] TriangulatePolyLineMiteredColored(PointFloat[] polyLinePoints, bool separateLines, float width, int lineColor, int[] colors)
        {
            int uiPointsCount = polyLinePoints.Length;

            if (uiPointsCount < 2)
                return null;

            int curr_color = lineColor;
            int next_color = lineColor;

            // A missing colours array, or one whose length differs from the point count, is
            // replaced by lineColor for every point, so the whole line is drawn in one colour.
            if (colors == null || !(colors.Length == polyLinePoints.Length))
            {
                colors = new int[uiPointsCount];
                for (int i = 0; i < uiPointsCount; i++)
                {
                    colors[i] = lineColor;
                }
            }
            int uiLinesCount = uiPointsCount - 1;


            Vector2ColorInt[] vAVectorsC;
            
            int VectorArrSize;
            if (separateLines)
            {
                // Six vertices per pair of points; for example 5 points give 2 pairs and 12
                // vertices, and the trailing odd point is not drawn.
                VectorArrSize = ((uiPointsCount >> 1) * 6);
            }
            else
            {
                // Same count as the value variant: six per segment plus six per interior joint.
                VectorArrSize = (((uiLinesCount - 1) * 12) + 6);   
            }
            vAVectorsC = new Vector2ColorInt[VectorArrSize];

            PointFloat v_curr_1 = new PointFloat();
            PointFloat v_curr_2 = new PointFloat();
            PointFloat v_next_1 = new PointFloat();
            PointFloat v_next_2 = new PointFloat();
            PointFloat v_next_1b = new PointFloat();
            PointFloat v_next_2b = new PointFloat();
            PointFloat v_curr_1t = new PointFloat();
            PointFloat v_curr_2t = new PointFloat();
            PointFloat v_next_1t = new PointFloat();
            PointFloat v_next_2t = new PointFloat();
            PointFloat v_next_1bt = new PointFloat();
            PointFloat v_next_2bt = new PointFloat();
            PointFloat v_margin_1 = new PointFloat();
            PointFloat v_margin_2 = new PointFloat();
            PointFloat v_margin_3 = new PointFloat();
            PointFloat v_margin_4 = new PointFloat();
            PointFloat v_margin_5 = new PointFloat();
            PointFloat v_margin_6 = new PointFloat();


            float angle = 0, nextAngle = 0, halfLineWidth = width / 2;

            bool evenLine = false;

            float dsin, dcos;

            int uiVArrXCounter = 0;

            bool drawMarginLine = false;


            if (separateLines)
                evenLine = true;

            int uiLinesMarginDiff = uiLinesCount - 1;

            for (int i = 0; i < uiLinesCount; i++)
            {
                bool setNext;

                if (!separateLines)
                {
                    setNext = (i == 0) ? true : false;
                    evenLine = i == uiLinesMarginDiff;
                }
                else
                {
                    evenLine = !evenLine;
                    setNext = true;
                }

                // next_color still holds colors[i] from the previous pass, the colour of the joint
                // point itself, so both joint triangles are drawn in that one colour.
                if (drawMarginLine && !separateLines)
                {
                    vAVectorsC[uiVArrXCounter].X = v_margin_1.X;
                    vAVectorsC[uiVArrXCounter].Y = v_margin_1.Y;
                    vAVectorsC[uiVArrXCounter].Color = next_color;
                    uiVArrXCounter++;
                    vAVectorsC[uiVArrXCounter].X = v_margin_2.X;
                    vAVectorsC[uiVArrXCounter].Y = v_margin_2.Y;
                    vAVectorsC[uiVArrXCounter].Color = next_color;
                    uiVArrXCounter++;
                    vAVectorsC[uiVArrXCounter].X = v_margin_3.X;
                    vAVectorsC[uiVArrXCounter].Y = v_margin_3.Y;
                    vAVectorsC[uiVArrXCounter].Color = next_color;
                    uiVArrXCounter++;
                    vAVectorsC[uiVArrXCounter].X = v_margin_4.X;
                    vAVectorsC[uiVArrXCounter].Y = v_margin_4.Y;
                    vAVectorsC[uiVArrXCounter].Color = next_color;
                    uiVArrXCounter++;
                    vAVectorsC[uiVArrXCounter].X = v_margin_5.X;
                    vAVectorsC[uiVArrXCounter].Y = v_margin_5.Y;
                    vAVectorsC[uiVArrXCounter].Color = next_color;
                    uiVArrXCounter++;
                    vAVectorsC[uiVArrXCounter].X = v_margin_6.X;
                    vAVectorsC[uiVArrXCounter].Y = v_margin_6.Y;
                    vAVectorsC[uiVArrXCounter].Color = next_color;
                    uiVArrXCounter++;
                    drawMarginLine = false;
                }


                if (setNext == true)
                {
                    v_curr_1 = polyLinePoints[i];
                    v_curr_2 = polyLinePoints[i + 1];
                    
                    // Colours of the segment's first and second point.
                    curr_color = colors[i];
                    next_color = colors[i + 1];

                    if (v_curr_1.X != v_curr_2.X || v_curr_1.Y != v_curr_2.Y)
                    {
                        float diff1 = v_curr_2.X - v_curr_1.X;
                        float diff2 = v_curr_2.Y - v_curr_1.Y;
                        angle = (float)Math.Atan2(diff2, diff1);
                    }

                    dcos = halfLineWidth * (float)Math.Sin(angle);
                    dsin = -halfLineWidth * (float)Math.Cos(angle);

                    v_next_1.X = v_curr_1.X + dcos;
                    v_next_1.Y = v_curr_1.Y + dsin;

                    v_next_1b.X = v_curr_2.X + dcos;
                    v_next_1b.Y = v_curr_2.Y + dsin;

                    v_next_2.X = v_curr_1.X - dcos;
                    v_next_2.Y = v_curr_1.Y - dsin;

                    v_next_2b.X = v_curr_2.X - dcos;
                    v_next_2b.Y = v_curr_2.Y - dsin;
                }
                else
                {
                    angle = nextAngle;
                    v_curr_1 = v_curr_1t;
                    v_curr_2 = v_curr_2t;
                    v_next_1 = v_next_1t;
                    v_next_1b = v_next_1bt;
                    v_next_2 = v_next_2t;
                    v_next_2b = v_next_2bt;
                    // Moving along the path, the old end colour becomes the new start colour.
                    curr_color = next_color;
                    next_color = colors[i + 1];
                }

                // Unlike the value variant, this lookahead is gated on joined mode, so separate
                // mode never prepares joints.
                if ((!separateLines && (!evenLine && (i < (uiLinesMarginDiff)))))
                {
                    v_curr_1t = v_curr_2;
                    v_curr_2t = polyLinePoints[i + 2];

                    if (v_curr_1t.X != v_curr_2t.X || v_curr_1t.Y != v_curr_2t.Y)
                    {
                        float diff1 = v_curr_2t.X - v_curr_1t.X;
                        float diff2 = v_curr_2t.Y - v_curr_1t.Y;
                        nextAngle = (float)Math.Atan2(diff2, diff1);
                    }


                    dcos = halfLineWidth * (float)Math.Sin(nextAngle);
                    dsin = -halfLineWidth * (float)Math.Cos(nextAngle);

                    v_next_1t.X = v_curr_1t.X + dcos;
                    v_next_1t.Y = v_curr_1t.Y + dsin;

                    v_next_1bt.X = v_curr_2t.X + dcos;
                    v_next_1bt.Y = v_curr_2t.Y + dsin;

                    v_next_2t.X = v_curr_1t.X - dcos;
                    v_next_2t.Y = v_curr_1t.Y - dsin;

                    v_next_2bt.X = v_curr_2t.X - dcos;
                    v_next_2bt.Y = v_curr_2t.Y - dsin;


                    v_margin_1 = v_next_1b;
                    v_margin_2 = v_next_1t;
                    v_margin_3 = v_curr_2;
                    v_margin_4 = v_curr_2;
                    v_margin_5 = v_next_2t;
                    v_margin_6 = v_next_2b;

                    drawMarginLine = true;

                }

                // Start vertices (start1, start2) get curr_color and end vertices (end1, end2) get
                // next_color; a segment from a red point to a blue point is shaded from red to
                // blue along its length.
                vAVectorsC[uiVArrXCounter].X = v_next_1.X;
                vAVectorsC[uiVArrXCounter].Y = v_next_1.Y;
                vAVectorsC[uiVArrXCounter].Color = curr_color;
                uiVArrXCounter++;
                vAVectorsC[uiVArrXCounter].X = v_next_2b.X;
                vAVectorsC[uiVArrXCounter].Y = v_next_2b.Y;
                vAVectorsC[uiVArrXCounter].Color = next_color;
                uiVArrXCounter++;
                vAVectorsC[uiVArrXCounter].X = v_next_2.X;
                vAVectorsC[uiVArrXCounter].Y = v_next_2.Y;
                vAVectorsC[uiVArrXCounter].Color = curr_color;
                uiVArrXCounter++;
                vAVectorsC[uiVArrXCounter].X = v_next_1.X;
                vAVectorsC[uiVArrXCounter].Y = v_next_1.Y;
                vAVectorsC[uiVArrXCounter].Color = curr_color;
                uiVArrXCounter++;
                vAVectorsC[uiVArrXCounter].X = v_next_1b.X;
                vAVectorsC[uiVArrXCounter].Y = v_next_1b.Y;
                vAVectorsC[uiVArrXCounter].Color = next_color;
                uiVArrXCounter++;
                vAVectorsC[uiVArrXCounter].X = v_next_2b.X;
                vAVectorsC[uiVArrXCounter].Y = v_next_2b.Y;
                vAVectorsC[uiVArrXCounter].Color = next_color;
                uiVArrXCounter++;

                if (separateLines)
                    i++;
            }

            // Trims to the vertices actually written; in joined mode the count already equals the
            // array length.
            Array.Resize(ref vAVectorsC, uiVArrXCounter);

            return vAVectorsC;
        }

        #endregion

        #region Render state management

        /// <summary>
        /// Apply the rendering options that can be already defined in the constructor 
        /// </summary>
        private void UpdateRenderStates()
        {
            // Hardware multisampling is used only for antialias factors above 1, and
            // m_AntiAliasState records which mode is in effect.
            SetRenderState(RenderState.MultisampleAntialias, m_uiAntiAliasFactor > 1);
            m_AntiAliasState = (m_uiAntiAliasFactor > 1) ? AntialiasState.HardwareBuildin : AntialiasState.None;

            // Colour blending weights the incoming pixel by its alpha and the existing pixel by
            // one minus that alpha.
            SetAlphaBlend(SharpDX.Direct3D11.BlendOperation.Add, RenderingEngine11.Blend.SourceAlpha, RenderingEngine11.Blend.InverseSourceAlpha);
        }

        /// <summary>
        /// Records the blend setup as individual render states through SetRenderState: colour
        /// blending with the given operation and factors, and alpha-channel blending with Add,
        /// InverseDestinationAlpha and SourceAlphaSaturated whatever the arguments.
        /// </summary>
        private void SetAlphaBlend(
                SharpDX.Direct3D11.BlendOperation op,
                RenderingEngine11.Blend sourceBlend, RenderingEngine11.Blend destBlend)
        {
            // Setup alpha blend operation
            SetRenderState(RenderState.AlphaBlendEnable, true);
            SetRenderState(RenderState.BlendOperation, op);
            SetRenderState(RenderState.SourceBlend, sourceBlend);
            SetRenderState(RenderState.DestinationBlend, destBlend);

            bool sepAlphaBlend = true; // DX11 is always separate

            SetRenderState(RenderState.SeparateAlphaBlendEnable, sepAlphaBlend);
            SetRenderState(RenderState.BlendOperationAlpha, SharpDX.Direct3D11.BlendOperation.Add);
            SetRenderState(RenderState.SourceBlendAlpha, RenderingEngine11.Blend.InverseDestinationAlpha);
            SetRenderState(RenderState.DestinationBlendAlpha, RenderingEngine11.Blend.SourceAlphaSaturated);
        }

        /// <summary>
        /// Fills fields of render target 0 that are left at their zero value with usable defaults
        /// and returns the patched description; other render targets are not examined. Direct3D 11
        /// blend enums start at 1, so zero is not a valid operation or factor, and a
        /// zero-initialized description comes back with Add for both operations, SourceAlpha as
        /// source factors and InverseSourceAlpha as destination factors.
        /// </summary>
        private static SharpDX.Direct3D11.BlendStateDescription CheckBlendState(SharpDX.Direct3D11.BlendStateDescription bssd)
        {
            if (bssd.RenderTarget[0].BlendOperation == default(SharpDX.Direct3D11.BlendOperation))
                bssd.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;

            if (bssd.RenderTarget[0].AlphaBlendOperation == default(SharpDX.Direct3D11.BlendOperation))
                bssd.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;

            if (bssd.RenderTarget[0].DestinationAlphaBlend == default(SharpDX.Direct3D11.BlendOption))
                bssd.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;

            if (bssd.RenderTarget[0].DestinationBlend == default(SharpDX.Direct3D11.BlendOption))
                bssd.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;

            // A write mask of None is read as unset and becomes All, so a description cannot pass
            // through here with colour writes switched off.
            if (bssd.RenderTarget[0].RenderTargetWriteMask == SharpDX.Direct3D11.ColorWriteMaskFlags.None)
                bssd.RenderTarget[0].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;

            if (bssd.RenderTarget[0].SourceAlphaBlend == default(SharpDX.Direct3D11.BlendOption))
                bssd.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;

            if (bssd.RenderTarget[0].SourceBlend == default(SharpDX.Direct3D11.BlendOption))
                bssd.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;

            return bssd;
        }
        #endregion

        #region Rendering chambers

        /// <summary>
        /// Builds two textured triangles covering a width by height rectangle centred on
        /// centerPoint and rotated by angle degrees, each vertex tinted with colorBitmapTint and
        /// mapped so the full texture, u and v from 0 to 1, spans the rectangle.
        /// </summary>
        private TextureVector2[] TriangulateTexturedRectList(PointFloat centerPoint, float width, float height, float borderWidth, float angle, int colorBitmapTint)
        {
            int colorBitmap = colorBitmapTint;
            TextureVector2[] vertexes = null;

            int VertCount = 4;

            // Scaling the unit square corners by half the size gives the rectangle's corners;
            // multiplying scale by rotation in this order scales first and then turns about the
            // origin, so the rectangle rotates around its centre.
            SharpDX.Matrix transform = SharpDX.Matrix.Scaling(width / 2, height / 2, 0);
            SharpDX.Matrix transform2 = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);

            SharpDX.Vector2[] vVectors = new SharpDX.Vector2[VertCount];

            // Corners in the order (+,-), (+,+), (-,+), (-,-); the triangle setup below relies on
            // this order.
            vVectors[0].X = 1.0f; vVectors[0].Y = -1.0f;
            vVectors[1].X = 1.0f; vVectors[1].Y = 1.0f;
            vVectors[2].X = -1.0f; vVectors[2].Y = 1.0f;
            vVectors[3].X = -1.0f; vVectors[3].Y = -1.0f;

            for (int i = 0; i < VertCount; i++)
            {
                vVectors[i] = SharpDX.Vector2.TransformCoordinate(vVectors[i], transform * transform2);
            }

            // Triangle 1 uses corners 3, 0, 2 and triangle 2 corners 0, 1, 2, sharing the diagonal
            // from corner 0 to corner 2.
            float x1 = vVectors[3].X, x2 = vVectors[0].X, x3 = vVectors[2].X;
            float y1 = vVectors[3].Y, y2 = vVectors[0].Y, y3 = vVectors[2].Y;

            float vx1 = vVectors[0].X, vx2 = vVectors[1].X, vx3 = vVectors[2].X;
            float vy1 = vVectors[0].Y, vy2 = vVectors[1].Y, vy3 = vVectors[2].Y;
  
            int uiSectorCount = 2;
            int uiVerticesPerBorder = 3;
            vertexes = new TextureVector2[uiSectorCount * uiVerticesPerBorder];

            int i2 = 0;
                float u1 = 0.0f, u2 = 1.0f, v1 = 0.0f, v2 = 1.0f;

                // Corner 3 (-x,-y) gets uv (0,0), corner 0 gets (1,0), corner 2 gets (0,1) and
                // corner 1 gets (1,1). With width 20, height 10, angle 0 and centre (100,50),
                // (90,45) maps to uv (0,0) and (110,55) to uv (1,1).
                vertexes[i2++] = new TextureVector2(centerPoint.X + x1, centerPoint.Y + y1, 0.0f, 1.0f, colorBitmap, u1, v1);
                vertexes[i2++] = new TextureVector2(centerPoint.X + x2, centerPoint.Y + y2, 0.0f, 1.0f, colorBitmap, u2, v1);
                vertexes[i2++] = new TextureVector2(centerPoint.X + x3, centerPoint.Y + y3, 0.0f, 1.0f, colorBitmap, u1, v2);

                vertexes[i2++] = new TextureVector2(centerPoint.X + vx1, centerPoint.Y + vy1, 0.0f, 1.0f, colorBitmap, u2, v1);
                vertexes[i2++] = new TextureVector2(centerPoint.X + vx2, centerPoint.Y + vy2, 0.0f, 1.0f, colorBitmap, u2, v2);
                vertexes[i2++] = new TextureVector2(centerPoint.X + vx3, centerPoint.Y + vy3, 0.0f, 1.0f, colorBitmap, u1, v2);

            return vertexes;
        }

        /// <summary>
        /// Builds the border frame of a rectangle as eight triangles in one colour: the ring
        /// between the outer rectangle and one inset by borderWidth on each side, both centred on
        /// centerPoint and rotated by angle degrees. The rotated inner corners are also returned
        /// through aEdge, relative to the centre, for filling the interior.
        /// </summary>
        private Vector2ColorInt[] TriangulateRectBorderList(PointFloat centerPoint,Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, out SharpDX.Vector2[] aEdge, int color1)
        {
            int color = color1;
            Vector2ColorInt[] vertexes = null;

            int VertCount = 4;

            aEdge = new SharpDX.Vector2[VertCount];

            SharpDX.Vector2[] vVectors = new SharpDX.Vector2[VertCount];

            // Outer corners relative to the centre, in the same (+,-), (+,+), (-,+), (-,-) order
            // as the inner ones.
            vVectors[0].X = width / 2; vVectors[0].Y = -height / 2;
            vVectors[1].X = width / 2; vVectors[1].Y = height / 2;
            vVectors[2].X = -width / 2; vVectors[2].Y = height / 2;
            vVectors[3].X = -width / 2; vVectors[3].Y = -height / 2;

            // Inner corners sit borderWidth inside each side; width 20, height 10 and border 2
            // give outer corners (±10, ±5) and inner corners (±8, ±3).
            aEdge[0].X = (width - borderWidth * 2) / 2; aEdge[0].Y = -(height - borderWidth * 2) / 2;
            aEdge[1].X = (width - borderWidth * 2) / 2; aEdge[1].Y = (height - borderWidth * 2) / 2;
            aEdge[2].X = -(width - borderWidth * 2) / 2; aEdge[2].Y = (height - borderWidth * 2) / 2;
            aEdge[3].X = -(width - borderWidth * 2) / 2; aEdge[3].Y = -(height - borderWidth * 2) / 2;

            SharpDX.Vector2[] vVectorsR;
            // Whole turns (0, 360, -720, ...) skip the rotation; any other angle rotates outer and
            // inner corners by -angle degrees about the centre using the standard 2D rotation.
            if ((angle % 360) != 0)
            {
                float CosA;
                float SinA;
                CosA = (float)Math.Cos((-angle * (float)Math.PI / 180.0f));
                SinA = (float)Math.Sin(-angle * (float)Math.PI / 180.0f);
                for (int i = 0; i < VertCount; i++)
                {
                    float xTmp;
                    float yTmp;
                    xTmp = vVectors[i].X * CosA - vVectors[i].Y * SinA;
                    yTmp = vVectors[i].X * SinA + vVectors[i].Y * CosA;
                    vVectors[i].X = xTmp;
                    vVectors[i].Y = yTmp;
                    xTmp = aEdge[i].X * CosA - aEdge[i].Y * SinA;
                    yTmp = aEdge[i].X * SinA + aEdge[i].Y * CosA;
                    aEdge[i].X = xTmp;
                    aEdge[i].Y = yTmp;
                } 
            }
            // Entries 0-3 are the outer corners and 4-7 the inner ones, which is how the index
            // table refers to them.
            vVectorsR = new SharpDX.Vector2[VertCount * 2];
            for (int i = 0; i < 4; i++)
                vVectorsR[i] = vVectors[i];
            for (int i = 0; i < 4; i++)
                vVectorsR[i + 4] = aEdge[i];

            int j0 = 0, j1 = 1, j2 = 2, j3 = 3, j4 = 4, j5 = 5, j6 = 6, j7 = 7;
            // Each row is one side of the frame as two triangles joining two outer corners to the
            // matching inner corners; the rows cover the +x side, the -y side, the -x side and the
            // +y side in that order.
            int[] indexes = {
                                j4, j1, j5, j4, j0, j1,
                                j3, j4, j7, j3, j0, j4,
                                j3, j7, j6, j3, j6, j2,
                                j6, j5, j1, j6, j1, j2
                            };
            int uiSectorCount = 8;
            int uiVerticesPerBorder = 3;
            vertexes = new Vector2ColorInt[uiSectorCount * uiVerticesPerBorder];

            // Offsets each indexed corner by the centre; the 24 indices fill the 8 triangles of 3
            // vertices exactly.
            for (int i = 0, i2 = 0; i2 < indexes.Length; i2++)
            {
                vertexes[i].Y = centerPoint.Y + vVectorsR[indexes[i2]].Y;
                vertexes[i].X = centerPoint.X + vVectorsR[indexes[i2]].X;
                vertexes[i].Color = color;
                i++;
            }

            return vertexes;
        }

        /// <summary>
        /// Fills the inside of a rectangle given its four corners relative to centerPoint, in the
        /// (+,-), (+,+), (-,+), (-,-) order. Linear and solid fills, or two equal colours, give two
        /// triangles with per-corner colours chosen by gradientDirection; any other fill mode gives
        /// a four-triangle fan from color1 at the centre to color2 at the corners.
        /// </summary>
        private Vector2ColorInt[] TriangulateRectListInner(PointFloat centerPoint, int color1, int color2, GradientFillPoint gradientFill, Direction gradientDirection, SharpDX.Vector2[] aSectorVectors)
        {
            int color = color1;
            int color_m = color2;
            int sectors = 4;
            Vector2ColorInt[] vertexes = null;

            // A linear fill without a direction, and any solid fill, collapse to color1 alone.
            if ((gradientFill == GradientFillPoint.Linear && gradientDirection == Direction.Non) ||
                gradientFill == GradientFillPoint.Solid)
            {
                color_m = color;
            }


            if (gradientFill == GradientFillPoint.Linear ||
                gradientFill == GradientFillPoint.Solid ||
                color1 == color2)
            {
                // colL, col0, col1 and colH are the colours of corners 3, 0, 1 and 2. The initial
                // values match Down, so directions not listed below, including Non, behave like
                // Down.
                int colL = color;
                int colH = color_m;
                int col0 = color;
                int col1 = color_m;
                // Corners 3 and 0 (the -y edge before rotation) get color1 and corners 1 and 2
                // (the +y edge) get color_m, so the gradient runs from -y to +y.
                if (gradientDirection == Direction.Down || gradientDirection == Direction.Vertical)
                {
                    colL = color;
                    colH = color_m;
                    col0 = color;
                    col1 = color_m;
                }
                else if (gradientDirection == Direction.Up)
                {
                    // Same layout as Down with the two colours swapped.
                    colL = color_m;
                    colH = color;
                    col0 = color_m;
                    col1 = color;
                }
                else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
                {
                    // Corners 3 and 2 (the -x edge) get color1 and corners 0 and 1 (the +x edge)
                    // get color_m.
                    colL = color;
                    colH = color;

                    col0 = color_m;
                    col1 = color_m;
                }
                else if (gradientDirection == Direction.Left)
                {
                    // Same layout as Right with the two colours swapped.
                    colL = color_m;
                    colH = color_m;

                    col0 = color;
                    col1 = color;
                }

                // Triangle 1 uses corners 3, 0, 2 and triangle 2 corners 0, 1, 2, the same split
                // as the textured rectangle.
                float x0 = aSectorVectors[3].X, x1 = aSectorVectors[0].X, x2 = aSectorVectors[2].X;
                float y0 = aSectorVectors[3].Y, y1 = aSectorVectors[0].Y, y2 = aSectorVectors[2].Y;
                float vx0 = aSectorVectors[0].X, vx1 = aSectorVectors[1].X, vx2 = aSectorVectors[2].X;
                float vy0 = aSectorVectors[0].Y, vy1 = aSectorVectors[1].Y, vy2 = aSectorVectors[2].Y;

                int uiSectorCount = 2;
                int uiVerticesPerBorder = 3;
                int uiArraySize = uiSectorCount * uiVerticesPerBorder;
                vertexes = new Vector2ColorInt[uiArraySize];

                int i = 0;
                vertexes[i].X = centerPoint.X + x0;
                vertexes[i].Y = centerPoint.Y + y0;
                vertexes[i].Color = colL;
                i++;
                vertexes[i].X = centerPoint.X + x1;
                vertexes[i].Y = centerPoint.Y + y1;
                vertexes[i].Color = col0;
                i++;
                vertexes[i].X = centerPoint.X + x2;
                vertexes[i].Y = centerPoint.Y + y2;
                vertexes[i].Color = colH;
                i++;
                vertexes[i].X = centerPoint.X + vx0;
                vertexes[i].Y = centerPoint.Y + vy0;
                vertexes[i].Color = col0;
                i++;
                vertexes[i].X = centerPoint.X + vx1;
                vertexes[i].Y = centerPoint.Y + vy1;
                vertexes[i].Color = col1;
                i++;
                vertexes[i].X = centerPoint.X + vx2;
                vertexes[i].Y = centerPoint.Y + vy2;
                vertexes[i].Color = colH;
                i++;

            }
            else
            {
                // Fan case: each triangle joins the centre in color1 to two neighbouring corners
                // in color2, so the colour blends outward from the middle.
                int col_L = color1;
                int col_H = color2;
                int uiSectorCount = sectors;
                int uiVerticesPerBorder = 3;
                int uiArraySize = uiSectorCount * uiVerticesPerBorder;
                vertexes = new Vector2ColorInt[uiArraySize];
                
                for (int i = 0, i2 = 0; i < sectors; i++)
                {
                    vertexes[i2].X = centerPoint.X;
                    vertexes[i2].Y = centerPoint.Y;
                    vertexes[i2].Color = col_L;
                    i2++;
                    vertexes[i2].X = centerPoint.X + aSectorVectors[i].X;
                    vertexes[i2].Y = centerPoint.Y + aSectorVectors[i].Y;
                    vertexes[i2].Color = col_H;
                    i2++;
                    // Wraps the last sector back to corner 0 so the fan closes; 4 sectors give 12
                    // vertices.
                    int n = i + 1;
                    if (i == sectors - 1)
                        n = 0;
                    vertexes[i2].X = centerPoint.X + aSectorVectors[n].X;
                    vertexes[i2].Y = centerPoint.Y + aSectorVectors[n].Y;
                    vertexes[i2].Color = col_H;
                    i2++;
                }
            }
            return vertexes;
        }
        #endregion
        
    }
}
