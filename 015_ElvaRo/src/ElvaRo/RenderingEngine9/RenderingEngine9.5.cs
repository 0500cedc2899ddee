/*
 * Builds the mesh for one 3D pie slice whose outer rim has rounded top and bottom edges, and
 * returns it as a non-indexed triangle list. A side profile of two corner arcs is built in the XY
 * plane at Z=0 and swept around the Y axis from startAngle to endAngle in sectorCount steps.
 * Neighbouring copies of the profile are stitched into quads. Flat caps close the slice at the
 * start and end angles, then normals are computed over the finished list. The out parameters
 * return rotated anchor points along the slice's middle and its two cut faces.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Windows;
using System.Drawing.Text;
using ElvaRo.Data;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {


        /// <summary>
        /// Every vertex gets the same colour and zero normals; the normals are filled in by the
        /// call just before the return. The X and Z of center are added to each vertex as a
        /// translation, while center.Y sets the vertical span. The slice runs from startAngle to
        /// endAngle in radians about the Y axis.
        /// </summary>
        public override DrawData MakePieSliceDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, double startAngle, double endAngle, SharpDX.Vector3 center, ColorRD color, out SharpDX.Vector3 vectorCenter, out SharpDX.Vector3 vectorDirectionStart, out SharpDX.Vector3 vectorDirectionEnd)
        {
            // Packed once here because each vertex constructor takes the colour as an int.
            int colorInt = color.ToArgb();
            // Two clamps keep cornerRadius at no more than half the height, so the two arcs cannot
            // cross. Example: height 2 and cornerRadius 3 fails this test (2 < 1.5 is false) but
            // is caught by the second one, giving 1.
            if (height < cornerRadius / 2)
                cornerRadius = height / 2;
            // Each arc needs at least one segment, so zero or negative values become 1.
            if (roundCount < 1) roundCount = 1;
            // The slice spans center.Y ± height/2.
            float bottom = center.Y - height / 2;
            float top = center.Y + height / 2;
            if ((top - bottom) / 2 < cornerRadius)
                cornerRadius = (top - bottom) / 2;
            // These are the Y values of the lower and upper arc centres, inset by cornerRadius
            // from the bottom and top faces.
            float yBottom = (float)(bottom + cornerRadius);
            float yTop = (float)(top - cornerRadius);
            // X and Z offsets added to every emitted vertex after rotation. Rotation is about the
            // origin, so the offset must come last.
            float xzDimensionSpace = center.X;
            float xzDimensionSpace2 = center.Z;

            // Each arc is divided into roundCount steps of π/(2·roundCount). With roundCount 3 the
            // step is π/6, each arc has 4 points, and corners is 8.
            double step = Math.PI / roundCount / 2;
            // The profile holds roundCount+1 points for each of the two arcs.
            int corners = (roundCount + 1) * 2;
            //------------------------------------------------------------
            //CALCULATE ROUNDING
            //------------------------------------------------------------
            //BOTTOM OUTER
            SharpDX.Vector3[] vertices = new SharpDX.Vector3[corners];
            float x = 0;
            float y = 0;
            int i = 0;
            //CENTER
            SharpDX.Vector3 vercenter = new SharpDX.Vector3(0, bottom, 0);
            //CONNECTING VERTEX FOR ALL SECTORS
            SharpDX.Vector3 verPieConnectionStart = new SharpDX.Vector3(radius - cornerRadius, yBottom, 0); ;
            // The lower arc starts at 2π minus PI_Per2Double and advances by step. Its points run
            // from index 0 to roundCount.
            double angle = Math.PI * 2 -  PI_Per2Double;
            for (int ix = 0; ix < roundCount + 1; ix++)
            {
                // The last point is pinned to angle 0 instead of the accumulated angle, so it sits
                // exactly at x = radius, level with the lower arc centre, without floating-point
                // drift.
                if (ix == roundCount)
                    angle = 0;
                // The arc is centred at (radius - cornerRadius, yBottom) with radius cornerRadius.
                x = radius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
                y = yBottom + (float)(Math.Sin(angle) * cornerRadius);
                vertices[i++] = new SharpDX.Vector3(x, y, 0);
                angle += step;
            }
            //BOTTOM INNER
            yBottom = (float)(bottom + cornerRadius);
            yTop = (float)(top - cornerRadius);
            // Despite its name, this is the centre of the upper arc, at (radius - cornerRadius,
            // yTop). It serves as the fan hub for the upper corner on the caps.
            SharpDX.Vector3 verCircleLowestPoint = new SharpDX.Vector3(radius - cornerRadius, yTop, 0);
            angle = 0;
            // The upper arc runs from 0 to π/2 around (radius - cornerRadius, yTop) and fills
            // indices roundCount+1 to 2·roundCount+1. Its first point is directly above the lower
            // arc's last point, so the pair bounds the straight outer wall.
            for (int ix = 0; ix < roundCount + 1; ix++)
            {
                // This is pinned to exactly π/2 for the same reason as the lower arc's end point.
                if (ix == roundCount)
                    angle = 2 * Math.PI / 4;
                x = radius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
                y = yTop + (float)(Math.Sin(angle) * cornerRadius);
                vertices[i++] = new SharpDX.Vector3(x, y, 0);
                angle += step;
            }
            //UP INNER
            SharpDX.Vector3 vertop = new SharpDX.Vector3(0, top, 0);


            // angle is reused from here on as the running leading-edge angle of the sector loop,
            // starting at startAngle.
            angle = startAngle;
            SharpDX.Matrix rotationmatrix = SharpDX.Matrix.RotationY((float)angle);
            SharpDX.Vector3[] vr1 = null;

            SharpDX.Vector3[] vr = new SharpDX.Vector3[vertices.Length];

            // vr holds the profile rotated to startAngle. It stays the trailing edge of the
            // current sector, and the sector loop replaces it each time.
            SharpDX.Vector3.TransformCoordinate(vertices, ref rotationmatrix, vr);

            SharpDX.Vector3[] vrverticesNew = new SharpDX.Vector3[] { verPieConnectionStart, verCircleLowestPoint };
            SharpDX.Vector3[] vrv = new SharpDX.Vector3[vrverticesNew.Length];
            // The two arc centres are rotated to both cut faces, where they act as fan hubs for
            // the start cap (vrv) and the end cap (vrvEndPoint).
            SharpDX.Vector3.TransformCoordinate(vrverticesNew, ref rotationmatrix, vrv);
            SharpDX.Matrix rotationmatrixend = SharpDX.Matrix.RotationY((float)endAngle);
            SharpDX.Vector3[] vrvEndPoint = new SharpDX.Vector3[vrverticesNew.Length];
            SharpDX.Vector3.TransformCoordinate(vrverticesNew, ref rotationmatrixend, vrvEndPoint);

            // A point at half the radius and mid-height is turned PI_Per2Double past each edge:
            // backwards from startAngle and forwards from endAngle.
            SharpDX.Matrix rotationmatrixDirection = SharpDX.Matrix.RotationY((float)(startAngle - PI_Per2Double));
            SharpDX.Vector3 directionStart = new SharpDX.Vector3(center.X + radius / 2, (top + bottom) / 2, 0);
            SharpDX.Vector3.TransformCoordinate(ref directionStart, ref rotationmatrixDirection, out vectorDirectionStart);

            SharpDX.Matrix rotationmatrixDirectionEnd = SharpDX.Matrix.RotationY((float)(endAngle + PI_Per2Double));
            SharpDX.Vector3.TransformCoordinate(ref directionStart, ref rotationmatrixDirectionEnd, out vectorDirectionEnd);



            // The middle anchor sits at half the arc-centre distance and mid-height, rotated to
            // the average of startAngle and endAngle.
            SharpDX.Matrix rotationmatrixCenter = SharpDX.Matrix.RotationY((float)(startAngle + endAngle) / 2);
            vectorCenter = new SharpDX.Vector3(verCircleLowestPoint.X / 2, ((bottom + top) / 2), 0);

            SharpDX.Vector3 vectorCenterNew;

            SharpDX.Vector3.TransformCoordinate(ref vectorCenter, ref rotationmatrixCenter, out vectorCenterNew);
            vectorCenter = vectorCenterNew;

            //=============================================================
            //UPDATE GRAPHICS
            //=============================================================

            //First calculate vertices count, and vertices

            //One side 2 * 3 * roundCount + 12 + sectorCount(12 + roundCount * 2 * 6)
            int count = 2 * (roundCount * 2 * 3 + 12) + sectorCount * (12 + roundCount * 2 * 6) ;
            // Each cap needs 6·roundCount+12 vertices and each sector needs 12·roundCount+12.
            // Example: roundCount 2 and sectorCount 10 gives 2·24 + 10·36 = 408 vertices, which is
            // 136 triangles. Any change to the emitted triangles must keep this formula in step
            // with index.
            PositionNormalColored[] panelVertices = new PositionNormalColored[count];
            int index = 0;

            int iPoints = 0;

            // Start cap: the lower corner is fanned from its arc centre vrv[0] over profile points
            // 0 to roundCount.
            for (int ix = 0 ; ix < roundCount; ix++)
            {
                panelVertices[index++] = new PositionNormalColored(vrv[0].X + xzDimensionSpace, vrv[0].Y, vrv[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                iPoints++;
            }
            // iPoints ends the loop at roundCount, the last lower-arc point. Moving to
            // roundCount+1 starts the upper arc, so the wall segment between them is not fanned.
            iPoints = iPoints + 1;

            // The upper corner is fanned from vrv[1] over points roundCount+1 to 2·roundCount+1.
            for (int ix = 0; ix < roundCount; ix++)
            {
                panelVertices[index++] = new PositionNormalColored(vrv[1].X + xzDimensionSpace, vrv[1].Y, vrv[1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                iPoints++;
            }

            // Two triangles fill the rectangle between both arc centres and the two ends of the
            // outer wall.
            panelVertices[index++] = new PositionNormalColored(vrv[0].X + xzDimensionSpace, vrv[0].Y, vrv[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[roundCount].X + xzDimensionSpace, vr[roundCount].Y, vr[roundCount].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vrv[1].X + xzDimensionSpace, vrv[1].Y, vrv[1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);

            panelVertices[index++] = new PositionNormalColored(vrv[1].X + xzDimensionSpace, vrv[1].Y, vrv[1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[roundCount].X + xzDimensionSpace, vr[roundCount].Y, vr[roundCount].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[roundCount + 1].X + xzDimensionSpace, vr[roundCount + 1].Y, vr[roundCount + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);

            // Two triangles close the rest of the cap, from the Y axis (bottom and top) out to the
            // profile's first and last points.
            panelVertices[index++] = new PositionNormalColored(vertop.X + xzDimensionSpace, vertop.Y, vertop.Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vercenter.X + xzDimensionSpace, vercenter.Y, vercenter.Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[0].X + xzDimensionSpace, vr[0].Y, vr[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);

            panelVertices[index++] = new PositionNormalColored(vertop.X + xzDimensionSpace, vertop.Y, vertop.Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[0].X + xzDimensionSpace, vr[0].Y, vr[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            // i equals corners after the profile loops, so vr[i - 1] is the top end of the upper
            // arc.
            panelVertices[index++] = new PositionNormalColored(vr[i - 1].X + xzDimensionSpace, vr[i - 1].Y, vr[i - 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);

            //Front & Back, Center

            double anglestep = (endAngle - startAngle) / sectorCount;
            // With sectorCount 0 this loop is skipped and only the two caps are emitted.
            for (int isect = 0; isect < sectorCount; isect++)
            {
                // The final sector is placed so its leading edge lands exactly on endAngle,
                // however much anglestep has drifted in the running sum.
                if (isect == sectorCount - 1)
                    angle = endAngle - anglestep;
                rotationmatrix = SharpDX.Matrix.RotationY((float)(angle + anglestep));
                vr1 = new SharpDX.Vector3[vertices.Length];
                // vr1 is the profile at the sector's leading edge. Each profile segment between vr
                // and vr1 becomes a quad made of two triangles.
                SharpDX.Vector3.TransformCoordinate(vertices, ref rotationmatrix, vr1);

                iPoints = 0;

                // A wedge of the bottom face, from the axis point to the first profile point on
                // both edges.
                panelVertices[index++] = new PositionNormalColored(vercenter.X + xzDimensionSpace, vercenter.Y, vercenter.Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);

                // Quads along the lower arc, covering profile segments 0–1 up to
                // (roundCount-1)–roundCount.
                for (int ix = 0; ix < roundCount; ix++)
                {
                    panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    //Second Triangle needed for sides
                    panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr1[iPoints + 1].X + xzDimensionSpace, vr1[iPoints + 1].Y, vr1[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);


                    iPoints++;
                }
                // iPoints is roundCount here, so this quad is the straight vertical outer wall
                // between the two arcs.
                panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                //Second Triangle needed for sides
                panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr1[iPoints + 1].X + xzDimensionSpace, vr1[iPoints + 1].Y, vr1[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);



                // iPoints is advanced before use, covering upper-arc segments from roundCount+1 up
                // to 2·roundCount+1.
                for (int ix = 0; ix < roundCount; ix++)
                {
                    iPoints++;
                    panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    //Second Triangle needed for sides
                    panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                    panelVertices[index++] = new PositionNormalColored(vr1[iPoints + 1].X + xzDimensionSpace, vr1[iPoints + 1].Y, vr1[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                }
                // iPoints now points at the last profile point, which the top-face wedge uses.
                iPoints = iPoints + 1;
                panelVertices[index++] = new PositionNormalColored(vertop.X + xzDimensionSpace, vertop.Y, vertop.Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr1[iPoints].X + xzDimensionSpace, vr1[iPoints].Y, vr1[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                // The leading edge becomes the next sector's trailing edge, so shared rims reuse
                // the same rotated positions. After the loop, vr holds the profile at endAngle for
                // the end cap.
                vr = vr1;
                angle += anglestep;
            }


            // End cap: the same triangles as the start cap, but built from the end-angle profile
            // and vrvEndPoint with reversed vertex order, so they wind the opposite way and face
            // outward from the other cut.
            iPoints = 0;
            for (int ix = 0; ix < roundCount; ix++)
            {
                panelVertices[index++] = new PositionNormalColored(vrvEndPoint[0].X + xzDimensionSpace, vrvEndPoint[0].Y, vrvEndPoint[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                iPoints++;
            }
            iPoints = iPoints + 1;
            for (int ix = 0; ix < roundCount; ix++)
            {
                panelVertices[index++] = new PositionNormalColored(vrvEndPoint[1].X + xzDimensionSpace, vrvEndPoint[1].Y, vrvEndPoint[1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints + 1].X + xzDimensionSpace, vr[iPoints + 1].Y, vr[iPoints + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                panelVertices[index++] = new PositionNormalColored(vr[iPoints].X + xzDimensionSpace, vr[iPoints].Y, vr[iPoints].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
                iPoints++;
            }

            // This is the wall rectangle between the arc centres and the outer wall ends, with
            // reversed order.
            panelVertices[index++] = new PositionNormalColored(vrvEndPoint[0].X + xzDimensionSpace, vrvEndPoint[0].Y, vrvEndPoint[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vrvEndPoint[1].X + xzDimensionSpace, vrvEndPoint[1].Y, vrvEndPoint[1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[roundCount].X + xzDimensionSpace, vr[roundCount].Y, vr[roundCount].Z + xzDimensionSpace2, 0, 0, 0, colorInt);

            panelVertices[index++] = new PositionNormalColored(vrvEndPoint[1].X + xzDimensionSpace, vrvEndPoint[1].Y, vrvEndPoint[1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[roundCount + 1].X + xzDimensionSpace, vr[roundCount + 1].Y, vr[roundCount + 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[roundCount].X + xzDimensionSpace, vr[roundCount].Y, vr[roundCount].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            // These are the two inner triangles from the axis to the profile ends, mirrored from
            // the start cap.
            panelVertices[index++] = new PositionNormalColored(vertop.X + xzDimensionSpace, vertop.Y, vertop.Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[0].X + xzDimensionSpace, vr[0].Y, vr[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vercenter.X + xzDimensionSpace, vercenter.Y, vercenter.Z + xzDimensionSpace2, 0, 0, 0, colorInt);

            panelVertices[index++] = new PositionNormalColored(vertop.X + xzDimensionSpace, vertop.Y, vertop.Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[i - 1].X + xzDimensionSpace, vr[i - 1].Y, vr[i - 1].Z + xzDimensionSpace2, 0, 0, 0, colorInt);
            panelVertices[index++] = new PositionNormalColored(vr[0].X + xzDimensionSpace, vr[0].Y, vr[0].Z + xzDimensionSpace2, 0, 0, 0, colorInt);

            // The result is tagged as a plain triangle list, so every three consecutive vertices
            // form one triangle.
            DrawData3DDirectX data = new DrawData3DDirectX(this);
            data.Type = DrawDataType3D.TriangleListPrimitives;
            data.PrimitiveVerticesWithNormals = panelVertices;
            // Normals are computed in place on the array that was just assigned, replacing the
            // zero normals given at construction.
            CalculateNormalsForNonIndexedTriangleList(data.PrimitiveVerticesWithNormals, true);
            return data;
        }

    }
}
