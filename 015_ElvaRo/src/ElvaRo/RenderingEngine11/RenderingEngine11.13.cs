/*
 * Builds vertex data for a Direct3D 11 renderer: plain and bevelled 3D boxes, a 2D triangle fan
 * around a center point, an arc drawn as lines, and a filled ring sector. The box methods fill
 * Vector3Normal3ColorInt arrays as non-indexed triangle lists, run
 * CalculateNormalsForNonIndexedTriangles over them, and return a new DrawData11 without uploading
 * anything. The fan and sector methods fill Vector2ColorInt arrays and pass the result to
 * UpdateVertexBuffer, while the arc method hands its outer-radius points to MakeLineDrawData. The
 * two sector methods reuse the caller's DrawData11 when it is live, replace it when it is null or
 * disposed, and report a bounding rectangle through drawArea.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region public methods

        //see RenderinEngine
        public override DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, Vector3 center, ColorRD color)
        {
            // The color is converted to ARGB once, and that single int is passed by reference to
            // every vertex constructor below.
            int colorArgb = color.ToArgb();

            // A negative bevel is treated as zero. The inset coordinates then equal the outer
            // ones, so the corner and bevel triangles collapse to zero area but still take up
            // their slots in the 132-vertex array.
            if (bevelSize < 0f) bevelSize = 0f;

            // Box extents come from the center and half sizes, for example width 4 at center.X 1
            // gives xmin -1 and xmax 3.
            float xmin = center.X - (width / 2f);
            float xmax = center.X + (width / 2f);
            float ymin = center.Y - (height / 2f);
            float ymax = center.Y + (height / 2f);
            float zmin = center.Z - (depth / 2f);
            float zmax = center.Z + (depth / 2f);

            //restrict bevelSize by box size
            if ((xmax - xmin) / 2f < bevelSize) bevelSize = (xmax - xmin) / 2f;
            // Together with the width check above, this limits the bevel to half the smallest
            // dimension, so each inset pair never crosses. Example: width 2, height 10, depth 10
            // and bevel 3 give a bevel of 1, so xmin2 equals xmax2 and the floor, roof and front
            // and back faces collapse to zero width in x.
            if ((ymax - ymin) / 2f < bevelSize) bevelSize = (ymax - ymin) / 2f;
            if ((zmax - zmin) / 2f < bevelSize) bevelSize = (zmax - zmin) / 2f;

            float xTopOut = center.X;    //topmost x
            float zTopOut = center.Z;    //topmost z

            // The inset coordinates mark where each flat face ends and its bevel begins. Flat
            // faces span the inset rectangle of their plane, bevels join the inset edges of two
            // neighbouring faces, and each corner triangle joins three faces.
            float xmin2 = xmin + bevelSize;
            float xmax2 = xmax - bevelSize;
            float ymin2 = ymin + bevelSize;
            float ymax2 = ymax - bevelSize;
            float zmin2 = zmin + bevelSize;
            float zmax2 = zmax - bevelSize;

            // There are 22 groups of six vertices, which is 44 triangles: floor 2, bottom corners
            // 4, bottom bevels 8, sides 8, vertical edges 8, top corners 4, top bevels 8 and roof
            // 2. If a vertex is added without raising this constant, the assignments run past the
            // end of the array.
            const int valCount = 22 * 6;
            Vector3Normal3ColorInt[] v3n3ci = new Vector3Normal3ColorInt[valCount];
            {
                // i advances once per vertex and ends at exactly valCount. The order of the three
                // vertices in each triangle sets its winding, and that winding is what
                // CalculateNormalsForNonIndexedTriangles receives.
                int i = 0;
                //floor
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmin2, ref colorArgb);
                // Floor, as two triangles on y = ymin covering the inset x/z rectangle.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmax2, ref colorArgb);

                //bottom corners
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmax2, ref colorArgb);
                // Four corner triangles, one per bottom box corner. Each joins a floor point, a
                // point on an x face and a point on a z face, each inset by the bevel from that
                // corner.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmin, ref colorArgb);

                //bottom bevels
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmin2, ref colorArgb);
                // Bottom bevel along the x = xmin edge, a quad of two triangles from the floor
                // edge at ymin up to the side at ymin2. The next three groups repeat this for the
                // zmax, xmax and zmin edges.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmin2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmax, ref colorArgb);
                // Bottom bevel along the z = zmax edge.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmax2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmax2, ref colorArgb);
                // Bottom bevel along the x = xmax edge.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmax2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmin, ref colorArgb);
                // Bottom bevel along the z = zmin edge.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin, zmin2, ref colorArgb);

                //sides
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmax2, ref colorArgb);
                // Four side quads between ymin2 and ymax2, each lying in one face plane: x = xmin,
                // then z = zmax, x = xmax and z = zmin.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmin2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmax, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmax2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmin, ref colorArgb);

                //vertical edges
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmin2, ref colorArgb);
                // Vertical bevels: diagonal quads between ymin2 and ymax2 that join two adjacent
                // side faces at the four vertical box edges, in the order xmin/zmin, xmin/zmax,
                // xmax/zmax, xmax/zmin.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmin, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmax2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmax, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymin2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymin2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmin2, ref colorArgb);

                //top corners
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmax2, ref colorArgb);
                // Four top corner triangles, mirroring the bottom corners at ymax and ymax2.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmax, ref colorArgb);

                //top bevels
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmin2, ref colorArgb);
                // Top bevels from the roof edge at ymax down to the sides at ymax2, along x =
                // xmax, z = zmin, x = xmin and z = zmax in that order.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmax2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmin, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmin2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin, ymax2, zmax2, ref colorArgb);

                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmax, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax2, zmax, ref colorArgb);

                //roof
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmax2, ref colorArgb);
                // Roof, as two triangles on y = ymax covering the inset x/z rectangle.
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmax2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmin2, ymax, zmin2, ref colorArgb);
                v3n3ci[i++] = new Vector3Normal3ColorInt(xmax2, ymax, zmax2, ref colorArgb);
            }

            // The result is a fresh DrawData11 that this method does not upload. The stride of 28
            // has to match the byte size of one Vector3Normal3ColorInt element.
            DrawData11 drawData = new DrawData11(this);
            drawData.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            drawData.V3NCI = v3n3ci;
            drawData.VertexCount = valCount;
            drawData.VertexStride = 28;
            drawData.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            // Normals are filled in after the positions are final. The last argument is true here
            // because the topology was just set to TriangleList.
            CalculateNormalsForNonIndexedTriangles(drawData.V3NCI, true, drawData.PrimitiveTopology == PrimitiveTopology.TriangleList);
            return drawData;
        }



        //see RenderinEngine
        public override DrawData MakeBoxDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color)
        {
            // A plain box is 12 triangles and 36 vertices. No vertex is shared between faces, so
            // each face gets its own normals from CalculateNormalsForNonIndexedTriangles.
            DrawData11 drawData = new DrawData11(this);
            drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;

            const int cubeTriangles = 12;

            const int vCount = cubeTriangles * 3;

            Vector3Normal3ColorInt[] v3n3ci = new Vector3Normal3ColorInt[vCount];

            int argb32 = color.ToArgb();
            // The color is written first because the positions below are assigned field by field
            // into array elements that otherwise hold default values.
            for (int i = 0; i < vCount; i++) v3n3ci[i].Color = argb32;

            // The eight corners, with front meaning z - depth / 2. Example: center (0,0,0) and
            // width 2 put left corners at x = -1 and right corners at x = 1.
            Vector3 frontBottomLeft = new Vector3(center.X - width / 2f, center.Y - height / 2f, center.Z - depth / 2f);
            Vector3 frontBottomRight = new Vector3(center.X + width / 2f, center.Y - height / 2f, center.Z - depth / 2f);
            Vector3 frontTopRight = new Vector3(center.X + width / 2f, center.Y + height / 2f, center.Z - depth / 2f);
            Vector3 frontTopLeft = new Vector3(center.X - width / 2f, center.Y + height / 2f, center.Z - depth / 2f);
            Vector3 backBottomLeft = new Vector3(center.X - width / 2f, center.Y - height / 2f, center.Z + depth / 2f);
            Vector3 backBottomRight = new Vector3(center.X + width / 2f, center.Y - height / 2f, center.Z + depth / 2f);
            Vector3 backTopRight = new Vector3(center.X + width / 2f, center.Y + height / 2f, center.Z + depth / 2f);
            Vector3 backTopLeft = new Vector3(center.X - width / 2f, center.Y + height / 2f, center.Z + depth / 2f);

            int i2 = 0;

            // Six groups of six vertices, two triangles per face, in this order: front (zmin),
            // back (zmax), left (xmin), right (xmax), bottom (ymin) and top (ymax).
            v3n3ci[i2++].Position = frontBottomLeft;
            v3n3ci[i2++].Position = frontTopLeft;
            v3n3ci[i2++].Position = frontBottomRight;
            v3n3ci[i2++].Position = frontTopLeft;
            v3n3ci[i2++].Position = frontTopRight;
            v3n3ci[i2++].Position = frontBottomRight;

            v3n3ci[i2++].Position = backBottomRight;
            v3n3ci[i2++].Position = backTopRight;
            v3n3ci[i2++].Position = backBottomLeft;
            v3n3ci[i2++].Position = backTopRight;
            v3n3ci[i2++].Position = backTopLeft;
            v3n3ci[i2++].Position = backBottomLeft;

            v3n3ci[i2++].Position = backBottomLeft;
            v3n3ci[i2++].Position = backTopLeft;
            v3n3ci[i2++].Position = frontBottomLeft;
            v3n3ci[i2++].Position = backTopLeft;
            v3n3ci[i2++].Position = frontTopLeft;
            v3n3ci[i2++].Position = frontBottomLeft;

            // The right face lists its vertices in a different order from the other faces. Any
            // change to it should keep the winding consistent with the front face.
            v3n3ci[i2++].Position = frontTopRight;
            v3n3ci[i2++].Position = backTopRight;
            v3n3ci[i2++].Position = backBottomRight;
            v3n3ci[i2++].Position = backBottomRight;
            v3n3ci[i2++].Position = frontBottomRight;
            v3n3ci[i2++].Position = frontTopRight;

            v3n3ci[i2++].Position = frontBottomLeft;
            v3n3ci[i2++].Position = backBottomRight;
            v3n3ci[i2++].Position = backBottomLeft;
            v3n3ci[i2++].Position = backBottomRight;
            v3n3ci[i2++].Position = frontBottomLeft;
            v3n3ci[i2++].Position = frontBottomRight;

            v3n3ci[i2++].Position = frontTopLeft;
            v3n3ci[i2++].Position = backTopLeft;
            v3n3ci[i2++].Position = frontTopRight;
            v3n3ci[i2++].Position = backTopLeft;
            v3n3ci[i2++].Position = backTopRight;
            v3n3ci[i2++].Position = frontTopRight;

            // Unlike the bevelled box, normals are computed before the array is attached to
            // drawData. The array is the same either way.
            CalculateNormalsForNonIndexedTriangles(v3n3ci, true, drawData.PrimitiveTopology == PrimitiveTopology.TriangleList);

            drawData.V3NCI = v3n3ci;
            // i2 equals 36 here, one count per assigned position.
            drawData.VertexCount = i2;
            drawData.VertexStride = 28;
            drawData.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            return drawData;
        }

        //see RenderingEngine
        public override DrawData MakeCenteredTriangleDrawData(PointFloat center, PointFloat[] pf, ColorRD color,
            bool clockwise)
        {
            // Builds a fan of triangles that share the center point. Triangle i uses the center,
            // pf[i] and pf[i + 1]. A null pf throws at pf.Length, and an empty pf gives an empty
            // array.
            DrawData11 drawData = new DrawData11(this);
            int length = pf.Length;
            Vector2ColorInt[] v2c = new Vector2ColorInt[length * 3];
            drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;
            int argb32 = color.ToArgb();

            // The flag only swaps the two rim points, which flips the winding. For rim points A
            // and B the triangle is (C, A, B) when clockwise is true and (C, B, A) when it is
            // false.
            if (clockwise)
            {
                for (int i = 0; i < length - 1; i++)
                {
                    v2c[i * 3] =     new Vector2ColorInt(center.X, center.Y, argb32);
                    v2c[i * 3 + 1] = new Vector2ColorInt(pf[i].X, pf[i].Y, argb32);
                    v2c[i * 3 + 2] = new Vector2ColorInt(pf[i + 1].X, pf[i + 1].Y, argb32);
                }
            }
            else
            {
                for (int i = 0; i < length - 1; i++)
                {
                    v2c[i * 3] = new Vector2ColorInt(center.X, center.Y, argb32);
                    v2c[i * 3 + 1] = new Vector2ColorInt(pf[i + 1].X, pf[i + 1].Y, argb32);
                    v2c[i * 3 + 2] = new Vector2ColorInt(pf[i].X, pf[i].Y, argb32);
                }
            }

            drawData.V2CI = v2c;
            drawData.VertexCount = v2c.Length;
            // The stride of 12 has to match the byte size of one Vector2ColorInt element.
            drawData.VertexStride = 12;
            drawData.CurrentVectorSource = DrawData11.VectorSource.V2CI;

            // UpdateVertexBuffer takes drawData by reference, so the object returned is whatever
            // that call leaves in the variable.
            UpdateVertexBuffer(ref drawData, false);

            return drawData;
        }

        //see RenderingEngine
        public override void MakeArcSectorDrawData(PointFloat center, double beginAngle, double endAngle,
            double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter,
            double thickness, bool separateLines, LinePattern linePattern, int linePatternScale,
            ref PointFloat[] drawDataBorderLinePoints,
            ref RectangleRD drawArea, ref DrawData drawData)
        {
            // When the radius is below 1, the caller's drawData goes to DrawData.DisposeAndNull
            // and the method returns without setting drawArea.
            if (radius < 1)
            {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }
            float cx = center.X;
            float cy = center.Y;
            double twoPi = 2*Math.PI;

            double beginA = beginAngle;
            double endA = endAngle;

            bool fullCircle = false;

            // take values modulus-wise
            double sectorLength = (endA - beginA)%twoPi;
            // The C# remainder keeps the sign of the dividend, so a negative span stays negative.
            // Example: begin 0 and end 3π give π. Spans within 1e-5 of 0 or 2π, including equal
            // begin and end angles, are drawn as a full circle.
            if (Math.Abs(sectorLength) < .00001 || Math.Abs(sectorLength - twoPi) < .00001) // 1.0 / 100000 accuracy should be enough
            {
                sectorLength = twoPi;
                fullCircle = true;
            }
            // The count works out to |length| × sqrt(radius / 2), so it grows with the square root
            // of the radius. Example: radius 50 over a half circle gives π × 5 ≈ 15.7, which
            // becomes 15.
            int segmentCount = (int)Math.Abs(sectorLength * radius / Math.Sqrt(2 * radius));
            // Both early returns leave drawData and drawArea untouched.
            if (segmentCount < 1) return;
            if (segmentCount > 20000)
            {
                return;
            }

            // midPoints is the polyline the lines are drawn along. It lies on the full radius,
            // starts at beginAngle and ignores the angle insets. The sine is subtracted, so a
            // positive angle moves toward smaller y.
            PointFloat[] midPoints = new PointFloat[segmentCount + 1];

            double angle = beginA;

            float cosA = (float)Math.Cos(angle);
            float sinA = (float)Math.Sin(angle);

            float px = (float)(cx + cosA * radius);
            float py = (float)(cy - sinA * radius);
            // Example: a half circle with 15 segments steps π / 15 per point.
            double angleStep = sectorLength / segmentCount;

            // On a full circle the last point is not computed. It is copied from the first point
            // below, so the outline closes exactly with no rounding gap.
            int ptToMake = fullCircle ? (segmentCount) : (segmentCount + 1);

            for (int i = 0; i < ptToMake; i++)
            {
                px = (float)(cx + (Math.Cos(angle) * radius));
                py = (float)(cy - (Math.Sin(angle) * radius));

                midPoints[i].X = px;
                midPoints[i].Y = py;
                angle += angleStep;
            }

            if (fullCircle)
            {
                midPoints[segmentCount].X = midPoints[0].X;
                midPoints[segmentCount].Y = midPoints[0].Y;
            }

            // Above one, the lowest bit is cleared, so 15 becomes 14. This happens after midPoints is built,
            // so the line points still use the unrounded count, while the bounds loop below uses
            // the even one.
            if (segmentCount > 1) segmentCount &= 0x7ffffffe; // even
            // Each end of the inner and outer ranges is pulled in by its own increment. Example:
            // begin 0, length π and angleIncInner 0.1 give an inner range from 0.1 to π - 0.1.
            // Both ends use the normalized sectorLength, not endAngle.
            double beginInnerAngle = beginAngle + angleIncInner;
            double endInnerAngle = beginA + sectorLength - angleIncInner;
            double angleStepInner = (endInnerAngle - beginInnerAngle) / segmentCount;

            double beginOuterAngle = beginAngle + angleIncOuter;
            double endOuterAngle = beginA + sectorLength - angleIncOuter;
            double angleStepOuter = (endOuterAngle - beginOuterAngle) / segmentCount;
            double outerRadius = radius;

            // A thickness at or above the radius clamps the inner radius to 0, so the inner points
            // collapse onto the center.
            double innerRadius = outerRadius - thickness;

            if (innerRadius < 0.0) innerRadius = 0.0;

            // argb32top becomes the fallback color for MakeLineDrawData. The per-point colors
            // array below also uses colorInner.
            int argb32top = colorInner.ToArgb();
            int argb32bottom = colorOuter.ToArgb();

            double iangle = beginInnerAngle;
            double oangle = beginOuterAngle;

            // iPx,iPy inner radius point
            // oPx,oPy outer radius point
            float oPx = (float)(cx + Math.Cos(oangle) * outerRadius);
            float oPy = (float)(cy - Math.Sin(oangle) * outerRadius);
            float iPx = (float)(cx + Math.Cos(iangle) * innerRadius);
            float iPy = (float)(cy - Math.Sin(iangle) * innerRadius);

            int k = segmentCount * 2;

            float opx = 0.0f, opy = 0.0f,
                ipx = 0.0f, ipy = 0.0f;
            float xMin = float.MaxValue,
                  yMin = float.MaxValue,
                  xMax = float.MinValue,
                  yMax = float.MinValue;
            // This loop only computes bounds and builds no vertices. Each pass takes the min and
            // max over the previous and current inner and outer points. The last pass is set
            // exactly to the end angles so that repeated additions of the step cannot overshoot or
            // fall short.
            for (int i = 0; i < segmentCount; ++i)
            {
                if (i == segmentCount - 1)
                {
                    iangle = endInnerAngle;
                    oangle = endOuterAngle;
                }
                else
                {
                    iangle += angleStepInner;
                    oangle += angleStepOuter;
                }

                opx = (float)(cx + (Math.Cos(oangle) * outerRadius));
                opy = (float)(cy - (Math.Sin(oangle) * outerRadius));
                ipx = (float)(cx + (Math.Cos(iangle) * innerRadius));
                ipy = (float)(cy - (Math.Sin(iangle) * innerRadius));

                k--;

                if (oPx < xMin) xMin = oPx;
                if (oPy < yMin) yMin = oPy;
                if (opx < xMin) xMin = opx;
                if (opy < yMin) yMin = opy;
                if (iPx < xMin) xMin = iPx;
                if (iPy < yMin) yMin = iPy;
                if (ipx < xMin) xMin = ipx;
                if (ipy < yMin) yMin = ipy;
                if (xMax < oPx) xMax = oPx;
                if (yMax < oPy) yMax = oPy;
                if (xMax < opx) xMax = opx;
                if (yMax < opy) yMax = opy;
                if (xMax < iPx) xMax = iPx;
                if (yMax < iPy) yMax = iPy;
                if (xMax < ipx) xMax = ipx;
                if (yMax < ipy) yMax = ipy;

                oPx = opx;
                oPy = opy;

                iPx = ipx;
                iPy = ipy;
            }

            // The bounds come from the inset inner and outer arc points, not from midPoints.
            drawArea = new RectangleRD(xMin, yMin, xMax - xMin, yMax - yMin);

            // A live DrawData11 passed in is reused. A null one is replaced by a new DrawData11,
            // and so is a disposed one. Any other DrawData type throws, because it belongs to a
            // different engine.
            DrawData11 d = drawData as DrawData11;
            if (d == null)
            {
                if (drawData != null) throw new ArgumentException("Updating DD of wrong engine!");
                d = new DrawData11(this);
                drawData = d;
            }
            else if (d.Disposed)
            {
                d = new DrawData11(this);
                drawData = d;
            }
            
            float floatThickness = (float) thickness;
            // In separate mode the points are copied in consecutive pairs. An odd count drops the
            // last point, so 17 points become 16, which are 8 pairs. This branch passes true where
            // the connected branch passes false.
            if (separateLines)
            {
                var longBorderPoints = new PointFloat[midPoints.Length / 2 * 2];
                for (int i = 0; i < midPoints.Length / 2; i++)
                {
                    var point1 = midPoints[i * 2];
                    var point2 = midPoints[i * 2 + 1];
                    longBorderPoints[i * 2] = point1;
                    longBorderPoints[i * 2 + 1] = point2;
                }
                // Every point gets colorInner. colorOuter does not affect the arc lines.
                int[] colors = new int[longBorderPoints.Length];
                for (int i = 0; i < longBorderPoints.Length; i++)
                {
                    colors[i] = colorInner.ToArgb();
                }
                DrawData dataToGive = d;
                MakeLineDrawData(LineDrawDataType.Undefined, ref dataToGive,
                    longBorderPoints, true, floatThickness, linePattern, linePatternScale,
                    LineAntialias.None, argb32top, LineJointMitering.Mitered, true, false, colors, false);

            }
            else
            {
                // In connected mode the whole midPoints polyline goes to MakeLineDrawData, with
                // colorInner for each point.
                int[] colors = new int[midPoints.Length];
                for (int i = 0; i < midPoints.Length; i++)
                {
                    colors[i] = colorInner.ToArgb();
                }
                DrawData dataToGive = d;
                MakeLineDrawData(LineDrawDataType.Undefined, ref dataToGive,
                    midPoints, false, floatThickness, linePattern, linePatternScale,
                    LineAntialias.None, argb32top, LineJointMitering.Mitered, true, false, colors, false);
            }
        }

        /// <summary>
        /// Fills the band between the inner and outer radius as a 2D triangle list. Inner vertices
        /// get colorInner and outer vertices get colorOuter, which gives a gradient across the
        /// thickness. The method also writes a closed outline into drawDataBorderLinePoints and the
        /// bounds into drawArea.
        /// </summary>
        public override void MakeCircleSectorDrawData(PointFloat center, double beginAngle, double endAngle,
            double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter,
            double thickness, ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea, ref DrawData drawData)
        {
            // When the radius is below 1, the caller's drawData goes to DrawData.DisposeAndNull
            // and the method returns with no outputs changed.
            if (radius < 1)
            {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }
            float cx = center.X;
            float cy = center.Y;

            double twoPi = 2 * Math.PI;

            double beginA = beginAngle;
            double endA = endAngle;

            double sectorLenght = endA - beginA;

            // Unlike the arc method there is no remainder step. A negative span returns with
            // nothing changed, and any span of 2π or more is cut to one turn with endAngle moved
            // to match, so the end angles below use the shortened value.
            if (sectorLenght < 0)
            {
                return;
            }

            if (sectorLenght >= twoPi)
            {
                sectorLenght = twoPi;
                endAngle = beginAngle + sectorLenght;
            }

            // The count uses the same formula as the arc, sqrt(radius / 2) per radian, but is
            // raised to at least m_DefaultMinArcPointCount. The 20000 limit is checked before the
            // count is made even.
            int segmentCount = Math.Max((int)Math.Abs(sectorLenght * radius / Math.Sqrt(2 * radius)), m_DefaultMinArcPointCount);

            if (segmentCount > 20000)
            {
                return;
            }

            // The lowest bit is always cleared here, so 15 becomes 14 and 1 becomes 0.
            segmentCount &= 0x7ffffffe; // even
            double beginInnerAngle = beginAngle + angleIncInner;
            double endInnerAngle = endAngle - angleIncInner;
            // Because the step divides by segmentCount - 1, pass i samples begin + i × step. Pass
            // 0 therefore repeats the start point, which gives a zero-width first pair, and the
            // last pass lands on the end angle.
            double angleStepInner = (endInnerAngle - beginInnerAngle) / (segmentCount - 1);
            double beginOuterAngle = beginAngle + angleIncOuter;
            double endOuterAngle = endAngle - angleIncOuter;
            double angleStepOuter = (endOuterAngle - beginOuterAngle) / (segmentCount - 1);

            // Each pass emits six vertices as two triangles: (previous inner, current inner,
            // previous outer) and (current inner, current outer, previous outer).
            Vector2ColorInt[] vc3arr = new Vector2ColorInt[segmentCount * 6];
            // The outline has n = segmentCount, with indexes 0 to n - 1 holding inner points from
            // the start, index n holding the last inner point, indexes n + 1 to 2n holding outer
            // points from the end back to the start, and index 2n + 1 holding the start inner
            // point again to close the loop. Example: with n = 4, slots 0–4 are inner, 5–8 are
            // outer in reverse, and 9 closes.
            drawDataBorderLinePoints = new PointFloat[segmentCount * 2 + 2];
            double outerRadius = radius;

            double innerRadius = outerRadius - thickness;

            if (innerRadius < 0.0) innerRadius = 0.0;

            int argb32Top = colorInner.ToArgb();
            int argb32Bottom = colorOuter.ToArgb();

            double iangle = beginInnerAngle;
            double oangle = beginOuterAngle;

            // iPx,iPy inner radius point
            // oPx,oPy outer radius point
            float oPx = (float)(cx + Math.Cos(oangle) * outerRadius);
            float oPy = (float)(cy - Math.Sin(oangle) * outerRadius);
            float iPx = (float)(cx + Math.Cos(iangle) * innerRadius);
            float iPy = (float)(cy - Math.Sin(iangle) * innerRadius);

            // k walks the outer half of the outline downward from 2n, one slot per pass, and
            // finishes at n + 1.
            int k = segmentCount * 2;
            float xCoord_opX = 0.0f, yCoord_opY = 0.0f,
                xCoord_ipX = 0.0f, yCoord_ipY = 0.0f,
                xMin =      float.MaxValue,
                yMin =      float.MaxValue,
                xMax =      float.MinValue,
                yMax =      float.MinValue;
            for (int i = 0; i < segmentCount; ++i)
            {
                // The last pass is set exactly to the end angles, so the sector ends there
                // whatever rounding the repeated additions of the step carry.
                if (i == segmentCount - 1)
                {
                    iangle = endInnerAngle;
                    oangle = endOuterAngle;
                }
                xCoord_opX = (float)(cx + Math.Cos(oangle) * outerRadius);
                yCoord_opY = (float)(cy - Math.Sin(oangle) * outerRadius);
                xCoord_ipX = (float)(cx + Math.Cos(iangle) * innerRadius);
                yCoord_ipY = (float)(cy - Math.Sin(iangle) * innerRadius);

                // The first three vertices are the first triangle. Both triangles keep inner
                // points in colorInner and outer points in colorOuter.
                vc3arr[i * 6].X =       iPx;
                vc3arr[i * 6].Y =       iPy;
                vc3arr[i * 6].Color =   argb32Top;

                vc3arr[i * 6 + 1].X =       xCoord_ipX;
                vc3arr[i * 6 + 1].Y =       yCoord_ipY;
                vc3arr[i * 6 + 1].Color =   argb32Top;

                vc3arr[i * 6 + 2].X =       oPx;
                vc3arr[i * 6 + 2].Y =       oPy;
                vc3arr[i * 6 + 2].Color =   argb32Bottom;

                vc3arr[i * 6 + 3].X =       xCoord_ipX;
                vc3arr[i * 6 + 3].Y =       yCoord_ipY;
                vc3arr[i * 6 + 3].Color =   argb32Top;

                vc3arr[i * 6 + 4].X =       xCoord_opX;
                vc3arr[i * 6 + 4].Y =       yCoord_opY;
                vc3arr[i * 6 + 4].Color =   argb32Bottom;

                vc3arr[i * 6 + 5].X =       oPx;
                vc3arr[i * 6 + 5].Y =       oPy;
                vc3arr[i * 6 + 5].Color =   argb32Bottom;

                // Line drawing points
                drawDataBorderLinePoints[i].X = iPx;
                // Pass i stores the previous inner point at index i and the current outer point at
                // index k, which fills the outline from both ends.
                drawDataBorderLinePoints[i].Y = iPy;
                drawDataBorderLinePoints[k].X = xCoord_opX;
                drawDataBorderLinePoints[k].Y = yCoord_opY;
                // The first pass writes the closing entries: the start outer point at 2n and the
                // start inner point at 2n + 1.
                if (i == 0)
                {
                    drawDataBorderLinePoints[segmentCount * 2].X = oPx;
                    drawDataBorderLinePoints[segmentCount * 2].Y = oPy;
                    drawDataBorderLinePoints[segmentCount * 2 + 1].X = iPx;
                    drawDataBorderLinePoints[segmentCount * 2 + 1].Y = iPy;
                }
                k--;
                // Bounds cover the previous and current points on both radii, the same as in the
                // arc method.
                if (oPx < xMin) xMin = oPx;
                if (oPy < yMin) yMin = oPy;

                if (xCoord_opX < xMin) xMin = xCoord_opX;
                if (yCoord_opY < yMin) yMin = yCoord_opY;

                if (iPx < xMin) xMin = iPx;
                if (iPy < yMin) yMin = iPy;

                if (xCoord_ipX < xMin) xMin = xCoord_ipX;
                if (yCoord_ipY < yMin) yMin = yCoord_ipY;

                if (xMax < oPx) xMax = oPx;
                if (yMax < oPy) yMax = oPy;

                if (xMax < xCoord_opX) xMax = xCoord_opX;
                if (yMax < yCoord_opY) yMax = yCoord_opY;

                if (xMax < iPx) xMax = iPx;
                if (yMax < iPy) yMax = iPy;

                if (xMax < xCoord_ipX) xMax = xCoord_ipX;
                if (yMax < yCoord_ipY) yMax = yCoord_ipY;

                // The current points become the previous points for the next pass, so adjacent
                // quads share an edge.
                oPx = xCoord_opX;
                oPy = yCoord_opY;

                iPx = xCoord_ipX;
                iPy = yCoord_ipY;

                // Here the angles advance after use, while the arc method advances them before
                // use. That is why the first pass here sits on the start angle.
                iangle += angleStepInner;
                oangle += angleStepOuter;
            }
            // Index n gets the last inner point, because the loop's inner writes stop at n - 1.
            drawDataBorderLinePoints[segmentCount].X = xCoord_ipX;
            drawDataBorderLinePoints[segmentCount].Y = yCoord_ipY;

            drawArea = new RectangleRD(xMin, yMin, xMax - xMin, yMax - yMin);

            // The same reuse rule as the arc method: a live DrawData11 is kept, null or disposed
            // ones are replaced, and a different engine's DrawData throws.
            DrawData11 d = drawData as DrawData11;
            if (d == null)
            {
                if (drawData != null) throw new ArgumentException("Updating DD of wrong engine!");
                d = new DrawData11(this);
                drawData = d;
            }
            else if (d.Disposed)
            {
                d = new DrawData11(this);
                drawData = d;
            }
            
            // The stride of 12 has to match the byte size of one Vector2ColorInt element.
            d.PrimitiveTopology = PrimitiveTopology.TriangleList;
            d.V2CI = vc3arr;
            d.VertexCount = vc3arr.Length;
            d.VertexStride = 12;
            d.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            // The data is marked dirty before UpdateVertexBuffer runs on the reused or new object.
            d.MarkVertexDataDirty();
            UpdateVertexBuffer(ref d, false);
        }
        #endregion
    }
}
