/*
 * Builds vertex arrays for Direct3D 11 draw data: 3D cones and cylinders as non-indexed triangle
 * lists of position, normal and color vertices, a 2D rotated three-color bar, 2D elliptical ring
 * sectors, color-highlighted copies of existing triangle data, and filled bands between high and
 * low value series. The 3D builders fill an array sector by sector in Parallel.For, set topology,
 * vertex count, stride and current vertex source on a new DrawData11, and then compute normals
 * from the finished positions. The 2D builders take the caller's DrawData by ref and reuse it if
 * it is a DrawData11, calling MarkVertexDataDirty before swapping in new V2CI vertices, or create
 * one and return it through the ref. A builder that ends up with no triangles disposes the
 * caller's draw data and nulls the reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Runtime;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using Format = SharpDX.DXGI.Format;

namespace ElvaRo.RenderingEngine11
{
    using Buffer = SharpDX.Direct3D11.Buffer;
    using Stream = System.IO.Stream;
    using PrimitiveTopologyEx = SharpDX.Direct3D.PrimitiveTopology;


    /// <summary>
    /// Rendering engine
    /// </summary>
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region MakeConeDrawData3D

        /// <summary>
        /// Constructs a cone of the given number of sectors
        /// </summary>
        public override DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color, bool reversed)
        {
            // One ARGB int is shared by every vertex; it is passed by ref only because the vertex
            // constructor takes it that way.
            int iColor = color.ToArgb();
            // The cone is centered vertically on center.Y: center.Y = 1 and height = 4 give a Y
            // range of -1 to 3.
            float fYMin = center.Y - height / 2.0f;
            float fYMax = center.Y + height / 2.0f;

            float fCenterX = center.X;
            float fCenterZ = center.Z;

            int iTessellation = sectorCount;
            // Radians per sector, 2π / sectorCount: 4 sectors give π/2. A negative sectorCount
            // makes the array size below negative, and that allocation throws OverflowException.
            double dAngleStepOnSector = (Math.PI / iTessellation) * 2.0;

            // Each sector adds two unshared triangles (six vertices): one base-cap triangle from
            // the axis and one side triangle up to the apex.
            int iNeededSize = iTessellation * 6;
            Vector3Normal3ColorInt[] aPositions = new Vector3Normal3ColorInt[iNeededSize]; ;

            // The iterations need no locking because each writes only its own six slots, starting
            // at iSector * 6, and only reads locals that nothing changes.
            Parallel.For(0, iTessellation, SM.DefaultParallelOptions, delegate(int iSector)
            {
                // Sector i runs from i*step to (i+1)*step. The last sector's end angle is set to 0
                // rather than 2π, so its closing edge uses cos(0) and sin(0), exactly the values
                // sector 0 used for its start, and no rounding gap appears. With 4 sectors, sector
                // 3 runs from -π/2 to 0.
                double dAngle = (iSector + 1) * dAngleStepOnSector;
                if (iSector == iTessellation - 1)
                {
                    dAngle = 0.0;
                }

                // (X1,Z1) and (X2,Z2) are the start and end of this sector's arc on the circle of
                // the given radius in the XZ plane around the center.
                float fX1 = (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius) + fCenterX;
                float fZ1 = (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius) + fCenterZ;
                float fX2 = (float)(Math.Cos(dAngle) * radius) + fCenterX;
                float fZ2 = (float)(Math.Sin(dAngle) * radius) + fCenterZ;


                int iV = iSector * 6;

                // Reversed moves the base cap to fYMax and the apex to fYMin, so the cone points
                // down. Each triangle's vertex order is also swapped relative to the other branch,
                // which mirrors the winding to match the flipped shape.
                if (reversed)
                {
                    aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor); //Center top
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);
                    // Apex at fYMin, the tip of the downward cone.
                    aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor); ;
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);

                }
                else
                {
                    // Base-cap triangle at fYMin, followed by the side triangle that rises to the
                    // apex at fYMax.
                    aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor);
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
                    aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor);
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
                    aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
                }

            });



            // A stride of 28 bytes matches Vector3Normal3ColorInt: three position floats, three
            // normal floats and one int color, each 4 bytes.
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V3NCI = aPositions;
            dd.VertexCount = iNeededSize;
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;


            // Normals are computed from the positions as stored, so this must run after the fill,
            // and the vertex order chosen above sets their direction.
            CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopologyEx.TriangleList);

            return dd;
        }

        /// <summary>
        /// Same cone as the unreversed overload, but built at the origin and then moved by
        /// TransformMatrix, so the matrix alone sets placement, rotation and scale.
        /// </summary>
        public override DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Matrix TransformMatrix, ColorRD color)
        {
            Vector3 center = new Vector3(0, 0, 0);

            int iColor = color.ToArgb();
            float fYMin = center.Y - height / 2.0f;
            float fYMax = center.Y + height / 2.0f;

            float fCenterX = center.X;
            float fCenterZ = center.Z;

            int iTessellation = sectorCount;
            double dAngleStepOnSector = (Math.PI / iTessellation) * 2.0;

            int iNeededSize = iTessellation * 6;
            Vector3Normal3ColorInt[] aPositions = new Vector3Normal3ColorInt[iNeededSize]; ;

            Parallel.For(0, iTessellation, SM.DefaultParallelOptions, delegate(int iSector)
            {
                double dAngle = (iSector + 1) * dAngleStepOnSector;
                if (iSector == iTessellation - 1)
                {
                    dAngle = 0.0;
                }

                float fX1 = (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius) + fCenterX;
                float fZ1 = (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius) + fCenterZ;
                float fX2 = (float)(Math.Cos(dAngle) * radius) + fCenterX;
                float fZ2 = (float)(Math.Sin(dAngle) * radius) + fCenterZ;


                int iV = iSector * 6;


                // Same six-vertex layout per sector as the unreversed branch of the other
                // overload: base triangle at fYMin, then side triangle to the apex at fYMax.
                aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);

            });


            // Runs after the parallel fill and before the normal calculation, so the normals
            // describe the transformed shape and not the origin-based one.
            Vector3 v3T;
            for (int i = 0; i < iNeededSize; i++)
            {
                v3T = new Vector3(aPositions[i].Position.X, aPositions[i].Position.Y, aPositions[i].Position.Z);
                // TransformCoordinate applies the full matrix, including translation, and divides
                // by the resulting w.
                Vector3.TransformCoordinate(ref v3T, ref TransformMatrix, out v3T);
                aPositions[i].Position.X = v3T.X;
                aPositions[i].Position.Y = v3T.Y;
                aPositions[i].Position.Z = v3T.Z;
            }




            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V3NCI = aPositions;
            dd.VertexCount = iNeededSize;
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;


            CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopologyEx.TriangleList);

            return dd;
        }
        #endregion

        #region MakeCylinder

        /// <summary>
        /// Builds a flat rectangle of width by height, rotated by angle degrees and placed at
        /// center, shaded from colorLeft through colorCenter to colorRight across its width.
        /// </summary>
        public override void MakeCylinder(RenderingDefinitions.PointFloat anchor, RenderingDefinitions.PointFloat center, float width, float height, float angle,
            ColorRD colorLeft, ColorRD colorCenter, ColorRD colorRight, ref DrawData drawData)
        {
            // A draw data that is not a DrawData11, or is null, is replaced by a new DrawData11,
            // which reaches the caller through the ref parameter.
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                drawData = dd;
            }
            else
            {
                dd.MarkVertexDataDirty();
            }

            // The angle is given in degrees and converted to radians. Rotating about Z turns the
            // rectangle within the 2D plane.
            Matrix m = Matrix.RotationZ(angle * (float)Math.PI / 180.0f);
            // Twelve vertices make two quads, left half and right half, each of two triangles, so
            // the color blends left to center and center to right.
            Vector2ColorInt[] aPositions = new Vector2ColorInt[6 * 2];
            dd.PrimitiveTopology = PrimitiveTopologyEx.TriangleList;
            // Anchor is the fractional point of the rectangle that lands on center. Anchor
            // (0.5,0.5) gives x = y = 0, so the rectangle is centered. Anchor (0,0) with width 10
            // and height 4 gives left 0, right 10, top -4, bottom 0 before rotation.
            float x = (0.5f - anchor.X) * width;
            float y = (anchor.Y - 0.5f) * height;
            float left = -width / 2.0f + x;
            float top = -height / 2.0f + y;
            float center1 = x;
            float right = width / 2.0f + x;
            float bottom = height / 2.0f + y;
            // x and y are reused as the final translation. Rotated offsets are added to X and
            // subtracted from Y, so local Y is mirrored when placed.
            x = center.X; y = center.Y;

            int iColorLeft, iColorRight, iColorCenter;
            iColorLeft = colorLeft.ToArgb();
            iColorRight = colorRight.ToArgb();
            iColorCenter = colorCenter.ToArgb();


            // Triangles are (0,1,2) and (3,4,5) for the left half and (6,7,8) and (9,10,11) for
            // the right half. Corners shared by several triangles are written into several slots.
            Vector2 v2 = new Vector2(left, top);
            v2 = Vector2.TransformCoordinate(v2, m);
            aPositions[0] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorLeft);
            aPositions[5] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorLeft);

            v2 = new Vector2(left, bottom);
            v2 = Vector2.TransformCoordinate(v2, m);
            aPositions[1] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorLeft);

            v2 = new Vector2(center1, bottom);
            v2 = Vector2.TransformCoordinate(v2, m);
            aPositions[2] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorCenter);
            aPositions[3] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorCenter);
            aPositions[7] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorCenter);


            v2 = new Vector2(center1, top);
            v2 = Vector2.TransformCoordinate(v2, m);
            aPositions[4] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorCenter);
            aPositions[6] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorCenter);
            aPositions[11] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorCenter);

            v2 = new Vector2(right, bottom);
            v2 = Vector2.TransformCoordinate(v2, m);
            aPositions[8] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorRight);
            aPositions[9] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorRight);

            v2 = new Vector2(right, top);
            v2 = Vector2.TransformCoordinate(v2, m);
            aPositions[10] = new Vector2ColorInt(x + v2.X, y - v2.Y, iColorRight);

            dd.V2CI = aPositions;
            dd.VertexCount = aPositions.Length;
            // A stride of 12 bytes matches Vector2ColorInt: two position floats and one int color.
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
        }



        #endregion




        #region MakeCylinderDrawData3D

        /// <summary>
        /// Constructs a cylinder of the given number of sectors
        /// </summary>
        public override DrawData MakeCylinderDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color)
        {
            int iColor = color.ToArgb();
            float fYMin = center.Y - height / 2.0f;
            float fYMax = center.Y + height / 2.0f;

            float fCenterX = center.X;
            float fCenterZ = center.Z;

            int iTessellation = sectorCount;
            double dAngleStepOnSector = (Math.PI / iTessellation) * 2.0;

            // Each sector adds twelve vertices: a bottom-cap triangle, two triangles for the side
            // quad, and a top-cap triangle.
            int iNeededSize = iTessellation * 12;
            Vector3Normal3ColorInt[] aPositions = new Vector3Normal3ColorInt[iNeededSize]; ;

            Parallel.For(0, iTessellation, SM.DefaultParallelOptions, delegate(int iSector)
            {
                double dAngle = (iSector + 1) * dAngleStepOnSector;
                if (iSector == iTessellation - 1)
                {
                    dAngle = 0.0;
                }

                float fX1 = (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius) + fCenterX;
                float fZ1 = (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius) + fCenterZ;
                float fX2 = (float)(Math.Cos(dAngle) * radius) + fCenterX;
                float fZ2 = (float)(Math.Sin(dAngle) * radius) + fCenterZ;


                int iV = iSector * 12;



                // Bottom-cap triangle from the axis point at fYMin to the sector's two rim points.
                aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMin, fCenterZ, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
                // The side quad is split into (P1 bottom, P1 top, P2 top) and (P2 bottom, P1
                // bottom, P2 top).
                aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);


                aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMin, fZ2, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX1, fYMin, fZ1, ref iColor);
                aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);

                aPositions[iV++] = new Vector3Normal3ColorInt(fCenterX, fYMax, fCenterZ, ref iColor); //Center top
                aPositions[iV++] = new Vector3Normal3ColorInt(fX2, fYMax, fZ2, ref iColor);
                // iV is not advanced here because this is the sector's twelfth and last slot.
                aPositions[iV] = new Vector3Normal3ColorInt(fX1, fYMax, fZ1, ref iColor);



            });



            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V3NCI = aPositions;
            dd.VertexCount = iNeededSize;
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;


            CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopologyEx.TriangleList);

            return dd;
        }


        #endregion


        #region MakeEllipseSectorDrawData


        /// <summary>
        /// Builds a ring segment of an ellipse of width by height, from startAngle to endAngle in
        /// radians, with its axes rotated by axisAngle and the ring thickness measured inward from
        /// the outer edge.
        /// </summary>
        public override void MakeEllipseSectorDrawData(PointFloat center, double startAngle,
            double endAngle, double axisAngle, float width, float height, ColorRD colorInner, ColorRD colorOuter, float thickness, ref DrawData drawData)
        {

            // a is half the bounding box diagonal. The segment count 2πa/√(2a) simplifies to
            // π√(2a): width 30 and height 40 give a = 25 and 22 segments. The count does not
            // depend on the angle span, so a short arc gets as many segments as a full ellipse.
            double a = Math.Sqrt((double)(width * width + height * height))/2.0;

            int segments = (int)(2 * Math.PI * a / Math.Sqrt(2 * a));
            // Ellipses so small that the count truncates to 0 (a = 0.05, for example) produce
            // nothing: the caller's draw data is disposed and its reference set to null.
            if (1 > segments)
            {
                DrawData11.DisposeAndNull(ref drawData);
                return;
            }

            // If endAngle is below startAngle, the step is negative and the segments run backward.
            double segmentangle = (endAngle - startAngle) / segments;
            Vector2ColorInt[] aPositions = new Vector2ColorInt[segments * 6];
            double xradius = width * 0.5f;
            double yradius = height * 0.5f;
            // The inner radii are the outer radii minus half the thickness. Clamping them at zero
            // turns a thickness of width or more into a filled pie slice whose inner vertices all
            // sit at the center.
            double xradiusInner = (width - thickness)*0.5f;
            double yradiusInner = (height - thickness) * 0.5f;

            if (xradiusInner < 0)
            {
                xradiusInner = 0;
            }
            if (yradiusInner < 0)
            {
                yradiusInner = 0;
            }


            int iColorInner, iColorOuter;
            iColorInner = colorInner.ToArgb();
            iColorOuter = colorOuter.ToArgb();

            float centerx = center.X;
            float centery = center.Y;

            float cos, sin;
            // The first inner and outer points, at startAngle, are computed before the loop. Each
            // iteration computes the next pair and then moves it into the previous-point
            // variables.
            cos = (float)Math.Cos(startAngle);
            sin = (float)Math.Sin(startAngle);
            float costheta, sintheta;
            costheta = (float)Math.Cos(axisAngle);
            sintheta = (float)Math.Sin(axisAngle);
            double aox = xradius * cos;
            double aoy = yradius * sin;
            double aix = xradiusInner * cos;
            double aiy = yradiusInner * sin;

            // The ellipse point is rotated by axisAngle. Its Y terms are subtracted from the
            // center, mirroring it vertically the same way MakeCylinder does.
            float pox = (float)(centerx + aox * costheta - aoy * sintheta);
            float poy = (float)(centery - aox * sintheta - aoy * costheta );

            float pix = (float)(centerx + aix * costheta - aiy * sintheta);
            float piy = (float)(centery - aix * sintheta - aiy * costheta);

            for (int i = 0; i < segments; i++)
            {
                // The startAngle parameter is advanced in place, so after the last segment it
                // equals endAngle, up to rounding.
                startAngle += segmentangle;
                cos = (float)Math.Cos(startAngle);
                sin = (float)Math.Sin(startAngle);
                aox = xradius * cos;
                aoy = yradius * sin;
                aix = xradiusInner * cos;
                aiy = yradiusInner * sin;

                float cpox = (float)(centerx + aox * costheta - aoy * sintheta);
                float cpoy = (float)(centery - aox * sintheta - aoy * costheta );
                float cpix = (float)(centerx + aix * costheta - aiy * sintheta);
                float cpiy = (float)(centery - aix * sintheta - aiy * costheta);

                // Each segment is the quad between the previous and current inner and outer
                // points, split into two triangles. Inner vertices take colorInner and outer
                // vertices take colorOuter, so the color blends across the ring's thickness.
                aPositions[i * 6].X = pix; aPositions[i * 6].Y = piy; aPositions[i * 6].Color = iColorInner;
                aPositions[i * 6 + 1].X = cpix; aPositions[i * 6 + 1].Y = cpiy; aPositions[i * 6 + 1].Color = iColorInner;
                aPositions[i * 6 + 2].X = pox; aPositions[i * 6 + 2].Y = poy; aPositions[i * 6 + 2].Color = iColorOuter;

                aPositions[i * 6 + 3].X = cpix; aPositions[i * 6 + 3].Y = cpiy; aPositions[i * 6 + 3].Color = iColorInner;
                aPositions[i * 6 + 4].X = cpox; aPositions[i * 6 + 4].Y = cpoy; aPositions[i * 6 + 4].Color = iColorOuter;
                aPositions[i * 6 + 5].X = pox; aPositions[i * 6 + 5].Y = poy; aPositions[i * 6 + 5].Color = iColorOuter;

                pox = cpox;
                poy = cpoy;
                pix = cpix;
                piy = cpiy;
            }

            // The draw data is handled only after the geometry is built, so the early return for
            // tiny ellipses never allocates one.
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                drawData = dd;
            }
            else
            {
                dd.MarkVertexDataDirty();
            }
            dd.PrimitiveTopology = PrimitiveTopologyEx.TriangleList;
            dd.V2CI = aPositions;
            dd.VertexCount = aPositions.Length;
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
        }
        #endregion

        #region MakeHighlightedTriangleDrawData
        /// <summary>
        /// Makes highlighted copy of triangle data to set over existing data
        /// </summary>
        public override DrawData MakeHighlightedTriangleDrawData(DrawData data, ColorRD colorHighlight, double dGradientPositionPercents)
        {
            // Returns null for sources that are not DrawData11 or not triangle lists, so callers
            // must expect null.
            DrawData11 ddSource = data as DrawData11;
            if (ddSource == null)
            {
                return null;
            }

            if (ddSource.PrimitiveTopology != PrimitiveTopologyEx.TriangleList)
            {
                return null; 
            }


            // The copy gets the source's topology, counts, stride and current source, but new
            // vertex arrays, so the source data is not modified.
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = ddSource.PrimitiveTopology;
            dd.VertexCount = ddSource.VertexCount;
            dd.VertexStride = ddSource.VertexStride;
            dd.CurrentVectorSource = ddSource.CurrentVectorSource;

            int iHighlightColor = colorHighlight.ToArgb();

            if (ddSource.V2CI != null)
            {
                int iCount = ddSource.V2CI.Length;
                dd.V2CI = new Vector2ColorInt[iCount];

                Parallel.For(0, iCount, SM.DefaultParallelOptions, delegate(int i)
                {
                    dd.V2CI[i].X = ddSource.V2CI[i].X;
                    dd.V2CI[i].Y = ddSource.V2CI[i].Y;
                    // Only the color changes. Positions are identical, so the copy covers the
                    // source exactly when drawn over it.
                    dd.V2CI[i].Color = CalcGradient(ddSource.V2CI[i].Color, iHighlightColor, dGradientPositionPercents);
                });

            }

            if (ddSource.V3NCI != null)
            {
                int iCount = ddSource.V3NCI.Length;
                dd.V3NCI = new Vector3Normal3ColorInt[iCount];

                Parallel.For(0, iCount, SM.DefaultParallelOptions, delegate(int i)
                {
                    // Normals are carried over from the source, so the copy is lit like it.
                    dd.V3NCI[i] = ddSource.V3NCI[i];
                    dd.V3NCI[i].Position.X = ddSource.V3NCI[i].Position.X;
                    dd.V3NCI[i].Position.Y = ddSource.V3NCI[i].Position.Y;
                    dd.V3NCI[i].Position.Z = ddSource.V3NCI[i].Position.Z;
                    dd.V3NCI[i].Color = CalcGradient(ddSource.V3NCI[i].Color, iHighlightColor, dGradientPositionPercents);
                });
            }


            // Instance positions are copied element by element into new arrays, so the copy's
            // instances land where the source's do without sharing the source's arrays.
            if (ddSource.Instance2DPos != null)
            {
                dd.Instance2DPos = new PointFloat[ddSource.Instance2DPos.Length];
                for (int i = 0; i < ddSource.Instance2DPos.Length; i++)
                {
                    dd.Instance2DPos[i] = ddSource.Instance2DPos[i];
                }
            }
            if (ddSource.Instance3DPos != null)
            {
                dd.Instance3DPos = new Vector3[ddSource.Instance3DPos.Length];
                for (int i = 0; i < ddSource.Instance3DPos.Length; i++)
                {
                    dd.Instance3DPos[i] = ddSource.Instance3DPos[i];
                }
            }

            dd.InstanceCount = ddSource.InstanceCount;
            // Instance data is flagged dirty, and the copy is run through UpdateVertexBuffer
            // before it is returned.
            dd.InstanceDataDirty = true;
            UpdateVertexBuffer(ref dd, false);
            return dd;
        }
        #endregion





        #region MakeHighLowAreaStencilDrawData



        /// <summary>
        /// Fills the band between a high series and a low series column by column. Parts where high
        /// is at or below low go to dd in fillColor; parts where low is below high go to revDD in
        /// reverseFillColor.
        /// </summary>
        public override void MakeHighLowAreaStencilDrawData(ref DrawData dd, DrawColumnForArea[] aCoords, 
            float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, 
            bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, ref DrawData revDD)
        {
            // With no columns, both references are left untouched. With one column the loop does
            // not run, both lists stay empty, and both outputs are disposed and nulled at the end.
            if (aCoords.Length < 1)
            {
                return;
            }

            // Both outputs follow the same pattern: reuse the caller's DrawData11 and mark it
            // dirty, or create one and return it through the ref.
            DrawData11 dd11 = dd as DrawData11;
            if (dd11 == null)
            {
                dd11 = new DrawData11(this);
                dd = dd11;
            }
            else
            {
                dd11.MarkVertexDataDirty();
            }
            dd11.PrimitiveTopology = PrimitiveTopologyEx.TriangleList;
            dd11.VertexStride = 12;
            dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;

            DrawData11 rev_dd11 = revDD as DrawData11;
            if (rev_dd11 == null)
            {
                rev_dd11 = new DrawData11(this);
                revDD = rev_dd11;
            }
            else
            {
                revDD.MarkVertexDataDirty();
            }
            rev_dd11.PrimitiveTopology = PrimitiveTopologyEx.TriangleList;
            rev_dd11.VertexStride = 12;
            rev_dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;






            // The capacities are only initial sizes. Each column pair can add up to six vertices,
            // and the lists grow as needed.
            List<Vector2ColorInt> list = new List<Vector2ColorInt>((aCoords.Length - 1) * 2);
            List<Vector2ColorInt> revlist = new List<Vector2ColorInt>((aCoords.Length - 1) * 2);



            PointFloat[] aT1 = new PointFloat[6];
            PointFloat[] aT2 = new PointFloat[3];
            PointFloat curA, curB, nextB, nextC, intersection;
            int iCount;



            iCount = aCoords.Length - 1;


            // When building a stencil, both outputs get the same white color, since only their
            // coverage matters.
            if (makeStencil)
            {
                fillColor = reverseFillColor = (ColorRD)ColorRD.White.ToArgb(); //make any color as solid
            }

            // Each adjacent pair of columns i and i+1 makes one band between their X positions.
            // Its shape and target list depend on whether high is below, equal to or above low at
            // each end.
            for (int i = 0; i < iCount; i++)
            {
                float highminY = aCoords[i].fHighMinY;
                float highmaxY = aCoords[i].fHighMaxY;
                float lowminY = aCoords[i].fLowMinY;
                float lowmaxY = aCoords[i].fLowMaxY;
                float nexthighminY = aCoords[i + 1].fHighMinY;
                float nexthighmaxY = aCoords[i + 1].fHighMaxY;
                float nextlowminY = aCoords[i + 1].fLowMinY;
                float nextlowmaxY = aCoords[i + 1].fLowMaxY;
                // When the X axis is reversed, the two columns' values are swapped so that the
                // "current" side matches the X swap below.
                if (xAxisReversed)
                {
                    float tmp = highminY;
                    highminY = nexthighminY;
                    nexthighminY = tmp;
                    tmp = highmaxY;
                    highmaxY = nexthighmaxY;
                    nexthighmaxY = tmp;
                    tmp = lowminY;
                    lowminY = nextlowminY;
                    nextlowminY = tmp;
                    tmp = lowmaxY;
                    lowmaxY = nextlowmaxY;
                    nextlowmaxY = tmp;
                }
                // lowest and highest are the min and max of all four values of column i, and
                // nextlowest and nexthighest are the same for column i+1. Each band spans these
                // extremes at both ends.
                float lowest = lowminY, highest = lowmaxY, nexthighest = nexthighmaxY, nextlowest = nexthighminY;
                if (lowmaxY < lowest) { lowest = lowmaxY; }
                if (highminY < lowest) { lowest = highminY; }
                if (highmaxY < lowest) { lowest = highmaxY; }
                if (highest < lowminY) { highest = lowminY; }
                if (highest < highminY) { highest = highminY; }
                if (highest < highmaxY) { highest = highmaxY; }
                if (nextlowmaxY < nextlowest) { nextlowest = nextlowmaxY; }
                if (nextlowminY < nextlowest) { nextlowest = nextlowminY; }
                if (nexthighmaxY < nextlowest) { nextlowest = nexthighmaxY; }
                if (nexthighest < nextlowmaxY) { nexthighest = nextlowmaxY; }
                if (nexthighest < nextlowminY) { nexthighest = nextlowminY; }
                if (nexthighest < nexthighminY) { nexthighest = nexthighminY; }
                float curX = aCoords[i].iX;
                float nextX = aCoords[i + 1].iX;
                // With a reversed axis the X values are swapped and pushed half a unit apart:
                // columns at X 10 and 7 become curX 6.5 and nextX 10.5.
                if (xAxisReversed)
                {
                    float tmp = curX;
                    curX = nextX - .5f;
                    nextX = tmp + .5f;
                }
                // Equal X values are widened by half a unit so the band has width.
                if (nextX == curX) { nextX += .5f; }
                // The four min values are truncated toward zero only for the comparisons below, so
                // 3.7 and 3.2 both become 3 and count as equal. The extremes above keep their
                // fractions.
                highminY = (int)highminY;
                lowminY = (int)lowminY;
                nextlowminY = (int)nextlowminY;
                nexthighminY = (int)nexthighminY;

                // High at or below low at both ends: the whole trapezoid, as two triangles, goes
                // to the fill list.
                if (highminY <= lowminY && nexthighminY <= nextlowminY)
                {
                    aT1[0].X = curX; aT1[0].Y = lowest;
                    aT1[1].X = curX; aT1[1].Y = highest;
                    aT1[2].X = nextX; aT1[2].Y = nexthighest;
                    aT1[3].X = curX; aT1[3].Y = lowest;
                    aT1[4].X = nextX; aT1[4].Y = nexthighest;
                    aT1[5].X = nextX; aT1[5].Y = nextlowest;
                    Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT1.Length];
                    MakeTriangleVector2ColorIntArray(ref vsTemp, aT1, fillColor, false);
                    list.AddRange(vsTemp);
                }
                else if (lowminY < highminY && nextlowminY < nexthighminY)
                {
                    aT1[0].X = curX; aT1[0].Y = lowest;
                    aT1[1].X = curX; aT1[1].Y = highest;
                    aT1[2].X = nextX; aT1[2].Y = nexthighest;
                    aT1[3].X = curX; aT1[3].Y = lowest;
                    aT1[4].X = nextX; aT1[4].Y = nexthighest;
                    aT1[5].X = nextX; aT1[5].Y = nextlowest;
                    Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT1.Length];
                    MakeTriangleVector2ColorIntArray(ref vsTemp, aT1, reverseFillColor, false);
                    revlist.AddRange(vsTemp);
                }
                else if (highminY < lowminY && nextlowminY < nexthighminY)
                {
                    curA.X = curX; curA.Y = lowest;
                    curB.X = curX; curB.Y = highest;
                    nextC.X = nextX; nextC.Y = nextlowest;
                    nextB.X = nextX; nextB.Y = nexthighest;
                    Vector2ColorInt[] vsTemp;
                    if (!LineIntersection(curA, nextB, curB, nextC, out intersection))
                    {
                        // If no intersection is found, a point at curX with the mean of the four
                        // extremes as its Y is used instead.
                        float inter_Y = (lowest + highest + nexthighest + nextlowest) / 4.0f;
                        intersection = new PointFloat(curX, inter_Y);
                    }
                    aT2[0] = curA;
                    aT2[1] = curB;
                    aT2[2] = intersection;
                    vsTemp = new Vector2ColorInt[aT2.Length];
                    MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, fillColor, false);
                    list.AddRange(vsTemp);
                    aT2[0] = intersection;
                    aT2[1] = nextB;
                    aT2[2] = nextC;
                    vsTemp = new Vector2ColorInt[aT2.Length];
                    MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, reverseFillColor, false);
                    revlist.AddRange(vsTemp);
                }
                else if (highminY == lowminY)
                {
                    curA.X = curX; curA.Y = lowest;
                    nextC.X = nextX; nextC.Y = nextlowest;
                    nextB.X = nextX; nextB.Y = nexthighest;
                    aT2[0] = curA;
                    aT2[1] = nextB;
                    aT2[2] = nextC;
                    if (nextlowminY < nexthighminY)
                    {
                        Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT2.Length];
                        MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, reverseFillColor, false);
                        revlist.AddRange(vsTemp);
                    }
                    else
                    {
                        Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT2.Length];
                        MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, fillColor, false);
                        list.AddRange(vsTemp);
                    }
                }
                else if (nextlowminY == nexthighminY)
                {
                    curA.X = curX; curA.Y = lowest;
                    curB.X = curX; curB.Y = highest;
                    nextC.X = nextX; nextC.Y = nextlowest;
                    aT2[0] = curA;
                    aT2[1] = curB;
                    aT2[2] = nextC;
                    if (highminY < lowminY)
                    {
                        Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT2.Length];
                        MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, fillColor, false);
                        list.AddRange(vsTemp);
                    }
                    else
                    {
                        Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT2.Length];
                        MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, reverseFillColor, false);
                        revlist.AddRange(vsTemp);
                    }
                }
                else
                {
                    curA.X = curX; curA.Y = lowest;
                    curB.X = curX; curB.Y = highest;
                    nextC.X = nextX; nextC.Y = nextlowest;
                    nextB.X = nextX; nextB.Y = nexthighest;
                    if (LineIntersection(curA, nextB, curB, nextC, out intersection))
                    {
                        aT2[0] = curA;
                        aT2[1] = curB;
                        aT2[2] = intersection;
                        Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT2.Length];
                        MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, reverseFillColor, false);
                        revlist.AddRange(vsTemp);
                        aT2[0] = intersection;
                        aT2[1] = nextB;
                        aT2[2] = nextC;
                        vsTemp = new Vector2ColorInt[aT2.Length];
                        MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, fillColor, false);
                        list.AddRange(vsTemp);
                    }
                    else
                    {

                        // Without an intersection, a single triangle from the current span to
                        // nextlowest goes to the reverse list.
                        aT2[0] = curA;
                        aT2[1] = curB;
                        aT2[2] = nextC;
                        Vector2ColorInt[] vsTemp = new Vector2ColorInt[aT2.Length];
                        MakeTriangleVector2ColorIntArray(ref vsTemp, aT2, reverseFillColor, false);
                        revlist.AddRange(vsTemp);
                    }
                }
            }
            // An output with no triangles is disposed and its reference nulled, so a caller may
            // get back either output, both or neither as null.
            if (list != null && 0 < list.Count)
            {
                dd11.V2CI = list.ToArray();
                dd11.VertexCount = dd11.V2CI.Length;
            }
            else            
            {
                dd11.DisposeNullSafe();
                dd = null;
            }

            if (revlist != null && 0 < revlist.Count)
            {
                rev_dd11.V2CI = revlist.ToArray();
                rev_dd11.VertexCount = rev_dd11.V2CI.Length;
            }
            else
            {
                rev_dd11.DisposeNullSafe();
                revDD = null;
            }


        }
        #endregion







    }
}
