/*
 * Builds DrawData11 geometry for points, polygons, pyramids, screen rectangles, stock bars and
 * textured rectangles. Each method fills a CPU-side vertex array (V2CI, TV2, TV3, V3CI or V3NCI)
 * and sets the topology, vertex count, stride and CurrentVectorSource that describe it. Some
 * methods only set dirty flags and leave the upload for later, while others upload at once through
 * UpdateVertexBuffer, UpdateIndexBuffer or UpdateInstanceBuffer. Methods taking a ref DrawData
 * reuse the caller's object when it is a DrawData11 and otherwise create one and hand it back
 * through the ref. Points are drawn one of two ways: as one point-list vertex each for the
 * geometry shader, or as instances of a small shape mesh with per-instance positions, colors and
 * sizes.
 */
using System;
using System.Runtime.InteropServices;     // Marshal
using System.Threading;                   // thread
using System.Threading.Tasks;             // Parallel
using System.Collections;                 // ArrayList
using System.Collections.Generic;         // Generics
using System.Drawing;                     // image

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using SharpDX.Direct2D1;
using SharpDX.Multimedia;
using SharpDX.Windows;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine.Extensions;

namespace ElvaRo.RenderingEngine11
{

    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE
    {
        /// override abstracts

        #region PointDrawData


        public override void MakePointDrawData3D(ref RenderingEngine.DrawData drawdata, Vector3[] coordsW, int[] colors, Vector2[] sizes2D, Vector3[] sizes3D, PointShapeData psd, bool useGeometryShader)
        {
            // The 'as' cast yields null for a DrawData of another engine type, so such an object
            // is never reused here; the caller's reference is replaced in every branch.
            DrawData11 dd = drawdata as DrawData11;
            // With null or empty coordinates the existing data is disposed and the caller's
            // reference is cleared, so callers must expect drawdata to be null afterwards.
            if (coordsW == null || coordsW.Length < 1)
            {
                dd?.Dispose();
                drawdata = null;
            }
            else
            if (useGeometryShader ||
                (ShapeType.Shape2D == psd.ShapeType && psd.shape == Shape.Rectangle && sizes2D == null))
            {
                // Geometry-shader path, taken when the caller asks for it or for a plain 2D
                // rectangle without per-point sizes. Each point becomes one vertex in a point list
                // holding its position and color, and PointWidth/PointHeight give the rectangle
                // size shared by all points.
                int n = coordsW.Length;
                if (dd == null)
                {
                    dd = new DrawData11(this);
                    dd.V3CI = new RenderingEngine.Vector3ColorInt[n];
                    drawdata = dd;
                }
                else
                {
                    // The vertex array is reallocated only when it is missing or the point count
                    // changes, so repeated calls with the same count reuse it.
                    if (dd.V3CI == null || dd.V3CI.Length != n)
                    {
                        dd.V3CI = new RenderingEngine.Vector3ColorInt[n];
                    }
                }
                dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.PointList;
                dd.VertexCount = n;

                // Each iteration writes only element i, so the iterations never write the same
                // element. When colors is shorter than coordsW, the remaining points take
                // psd.color1; for example, 3 colors for 5 points gives points 3 and 4 the default
                // color.
                Parallel.For(0, n, SM.DefaultParallelOptions, i =>
                {
                    if (colors != null && i < colors.Length)
                        dd.V3CI[i].Color = colors[i];
                    else
                        dd.V3CI[i].Color = psd.color1;
                    dd.V3CI[i].Position.X = coordsW[i].X;
                    dd.V3CI[i].Position.Y = coordsW[i].Y;
                    dd.V3CI[i].Position.Z = coordsW[i].Z;
                });

                // The int casts truncate the shape size, e.g. a width of 4.7 becomes 4.
                dd.PointWidth = (int)psd.width;
                dd.PointHeight = (int)psd.height;
                dd.UseGSForRectangle = true;
                // 16 bytes per vertex: three float position components plus one int color, 4 bytes
                // each.
                dd.VertexStride = 16;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                // Only the flag is set here; unlike the rectangle methods, no buffer upload
                // happens in this method.
                dd.VertexDataDirty = true;
            }
            else
            {
                // Instancing path: a template mesh for a single point is built in ddSource. Its
                // vertex and index data are then moved onto dd, and the per-point data is attached
                // as instance arrays.
                RenderingEngine.DrawData ddSource = null;

                if (psd.ShapeType == ShapeType.Shape2D)
                {
                    ddSource = new DrawData11(this);
                    // UpdatePointShapeDrawData takes ddSource by ref and can set it to null when
                    // the shape cannot be built, which the following checks rely on.
                    UpdatePointShapeDrawData(ref ddSource, 0, 0, psd);

                    // fall back to 'Rectangle' shape if required
                    if (ddSource == null)
                    {
                        if (psd.shape == Shape.Bitmap)
                        {
                            // Only a Bitmap shape gets a second attempt, rebuilt as a Rectangle.
                            // Any other failing shape leaves drawdata null.
                            psd.shape = Shape.Rectangle;
                            UpdatePointShapeDrawData(ref ddSource, 0, 0, psd);
                        }
                        if (ddSource == null)
                        {
                            // Neither attempt produced a mesh, so the method gives up with a null
                            // result before any instance data is set.
                            drawdata = null;
                            return;
                        }
                    }
                }
                else
                {
                    // 3D shapes get their template mesh from CreateAndRotate3DPoint, which
                    // receives both psd and ddSource by ref.
                    CreateAndRotate3DPoint(ref psd, ref ddSource);
                }

                if (dd == null)
                {
                    dd = new DrawData11(this);
                    drawdata = dd;
                }
                // These are array reference assignments, so dd shares the caller's arrays. Later
                // changes the caller makes to those arrays are visible through dd.
                dd.InstanceColor = colors;
                dd.Instance2DSizes = sizes2D;
                dd.Instance3DPos = coordsW;
                dd.Instance3DSizes = sizes3D;
                DrawData11 ddSource11 = ddSource as DrawData11;
                // The template's geometry fields are copied by reference, so dd and ddSource point
                // at the same arrays until the conversion below replaces TV3 and clears V2CI or
                // TV2.
                dd.Hairline = ddSource11.Hairline;
                dd.HairlineColor = ddSource11.HairlineColor;
                dd.Index = ddSource11.Index;
                dd.IndexCount = ddSource11.IndexCount;
                dd.PrimitiveTopology = ddSource11.PrimitiveTopology;
                dd.TV2 = ddSource11.TV2;
                dd.TV3 = ddSource11.TV3;
                dd.V2CI = ddSource11.V2CI;
                dd.V2V = ddSource11.V2V;
                dd.V3CI = ddSource11.V3CI;
                dd.V3NCI = ddSource11.V3NCI;
                dd.V3NV = ddSource11.V3NV;
                dd.V3V = ddSource11.V3V;
                dd.VertexCount = ddSource11.VertexCount;
                dd.TextureID = ddSource11.TextureID;
                // The texture is shallow-copied only when the template has one. Otherwise a reused
                // dd keeps whatever Texture it held before.
                if(ddSource11.Texture != null)
                    dd.Texture = (TextureUV)ddSource11.Texture.ShallowCopy();
                dd.VertexStride = ddSource11.VertexStride;
                // One instance per coordinate. The instance stride of 12 bytes is one Vector3
                // position of three floats.
                dd.InstanceCount = coordsW.Length;
                dd.InstanceStride = 12;
                dd.CurrentVectorSource = ddSource11.CurrentVectorSource;
                // All three dirty flags are raised because the vertices, indices and instances may
                // all differ from what a reused dd held before.
                dd.InstanceDataDirty = true;
                dd.IndexDataDirty = true;
                dd.VertexDataDirty = true;
                dd.UseGSForRectangle = false;

                // A 2D template mesh is turned into 3D textured vertices so instancing works from
                // one vertex layout. Y is negated and Z set to 0; for example, 2D vertex (3, 5)
                // becomes (3, -5, 0). Texture coordinates are zeroed because V2CI carries none.
                if (dd.V2CI != null)
                {
                    dd.TV3 = new TextureVector3[dd.V2CI.Length];
                    for (int i = 0; i < dd.V2CI.Length; i++)
                    {
                        dd.TV3[i].Position.X = dd.V2CI[i].X;
                        dd.TV3[i].Position.Y = -dd.V2CI[i].Y;
                        dd.TV3[i].Position.Z = 0;
                        dd.TV3[i].Color = dd.V2CI[i].Color;
                        dd.TV3[i].Tuv.X = 0;
                        dd.TV3[i].Tuv.Y = 0;
                    }
                    // V2CI is cleared before UpdateVertexCountStrideAndSource is called, so that
                    // call sees TV3 as the filled vertex array.
                    dd.V2CI = null;
                    dd.UpdateVertexCountStrideAndSource();
                }
                else
                if (dd.TV2 != null)
                {
                    // Same conversion for a textured 2D template, this time keeping each vertex's
                    // texture coordinates.
                    dd.TV3 = new TextureVector3[dd.TV2.Length];
                    for (int i = 0; i < dd.TV2.Length; i++)
                    {
                        dd.TV3[i].Position.X = dd.TV2[i].X;
                        dd.TV3[i].Position.Y = -dd.TV2[i].Y;
                        dd.TV3[i].Position.Z = 0;
                        dd.TV3[i].Color = dd.TV2[i].Color;
                        dd.TV3[i].Tuv.X = dd.TV2[i].tex.X;
                        dd.TV3[i].Tuv.Y = dd.TV2[i].tex.Y;
                    }
                    dd.TV2 = null;
                    dd.UpdateVertexCountStrideAndSource();
                }
                // 2D instances use a unit width and height and zero depth. 3D instances take their
                // extent from psd.Size3D.
                if (psd.ShapeType == ShapeType.Shape2D)
                {
                    dd.PointWidth = 1;
                    dd.PointHeight = 1;
                    dd.PointDepth = 0;
                }
                else
                {
                    dd.PointDepth = psd.Size3D.Depth;
                    dd.PointWidth = psd.Size3D.Width;
                    dd.PointHeight = psd.Size3D.Height;
                    if (!dd.HasInstanceColorData)
                    {
                        // Without per-instance colors, every mesh vertex is recolored to
                        // psd.color1 so the instances still show the shape's configured color.
                        ChangeVerticeColors3D(dd, ColorRD.FromArgb(psd.color1));
                    }
                }
                (ddSource as DrawData11).Dispose();
            }
        }

        /// <summary>
        /// Builds instanced 3D points from an existing DrawData11 mesh. If mesh is anything else,
        /// dd is left unchanged. The mesh's vertex and index arrays are shared by reference, a new
        /// position array is made from aCoords, and all three buffers are uploaded immediately
        /// rather than only being flagged dirty.
        /// </summary>
        public override void MakeInstancedPointDrawData3D(ref RenderingEngine.DrawData dd, 
            PointFloat3DWithIndex[] aCoords, object mesh, ColorRD color, 
            bool dataBreakingEnabled, bool dataBreakIsNaN)
        {
            if (mesh is DrawData11)
            {
                DrawData11 ddSource = mesh as DrawData11;
                DrawData11 dd11 = dd as DrawData11;
                if (dd11 == null)
                {
                    dd11 = new DrawData11(this);
                    dd = dd11;
                }
                else
                {
                    // On reuse, the old index buffer is released so that UpdateIndexBuffer below
                    // builds it again from the mesh's indices.
                    dd11.MarkVertexDataDirty();
                    DisposeItem(ref dd11.IndexBuffer);
                }
                dd11.CurrentVectorSource = ddSource.CurrentVectorSource;
                dd11.Index = ddSource.Index;
                dd11.IndexCount = ddSource.IndexCount;
                dd11.PrimitiveTopology = ddSource.PrimitiveTopology;
                dd11.V3CI = ddSource.V3CI;
                dd11.V3NCI = ddSource.V3NCI;
                dd11.VertexCount = ddSource.VertexCount;
                dd11.VertexStride = ddSource.VertexStride;
                dd11.VertexDataDirty = true;
                dd11.IndexDataDirty = true;

                // A fresh array is allocated on every call, so the instance count always matches
                // aCoords.Length. Only X, Y and Z are taken from each point.
                dd11.Instance3DPos = new Vector3[aCoords.Length];
                Parallel.For(0, aCoords.Length, SM.DefaultParallelOptions, i =>
                {
                    dd11.Instance3DPos[i].X = aCoords[i].X;
                    dd11.Instance3DPos[i].Y = aCoords[i].Y;
                    dd11.Instance3DPos[i].Z = aCoords[i].Z;
                });

                // The upload order is instances, then indices, then vertices. InstanceCount and
                // InstanceStride are assigned only after these calls.
                UpdateInstanceBuffer(dd11);
                UpdateIndexBuffer(ref dd11);
                UpdateVertexBuffer(ref dd11, false);
                dd11.InstanceCount = aCoords.Length;
                dd11.InstanceStride = 12;
            }
        }

        /// <summary>
        /// Builds an unindexed triangle list, so aPointsW is read in consecutive triples, one
        /// triangle each, all with the same color. A second, normal-flipped copy is returned
        /// through ddClockwise only when the material's diffuse alpha is below 255, i.e. the
        /// surface is translucent.
        /// </summary>
        public override RenderingEngine.DrawData MakePolygon3DDrawData(PointDouble3D[] aPointsW, int iColor, Material material, out RenderingEngine.DrawData ddClockwise)
        {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            int n = aPointsW.Length;
            dd.V3NCI = new Vector3Normal3ColorInt[n];
            dd.VertexCount = n;
            // 28 bytes per vertex: position (3 floats), normal (3 floats) and an int color.
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            Parallel.For(0, n, SM.DefaultParallelOptions, i =>
            {
                dd.V3NCI[i].Position.X = (float)aPointsW[i].X;
                dd.V3NCI[i].Position.Y = (float)aPointsW[i].Y;
                dd.V3NCI[i].Position.Z = (float)aPointsW[i].Z;
                dd.V3NCI[i].Color = iColor;
            });
            // Normals can only be computed once every position is filled, so this call must follow
            // the parallel loop.
            CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);

            // prepare clockwise drawdata
            if (material.m_diffuseColor.A < 255)
            {
                // The translucent case gets a second vertex set whose normals point the other way,
                // so both faces of the polygon can be lit.
                DrawData11 ddC = new DrawData11(this);
                ddC.PrimitiveTopology = dd.PrimitiveTopology;
                ddC.V3NCI = new Vector3Normal3ColorInt[n];
                // The elements are value types (their fields are written in place on a freshly
                // allocated array above), so Array.Copy makes independent copies. Flipping ddC's
                // normals leaves dd's normals untouched.
                Array.Copy(dd.V3NCI, ddC.V3NCI, n);
                FlipNormals(ref ddC.V3NCI);
                ddC.VertexCount = n;
                ddC.VertexStride = 28;
                ddC.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                ddClockwise = ddC;
            }
            else
                ddClockwise = null;
              
            return dd;
        }

        /// <summary>
        /// Builds a four-sided pyramid as an unindexed triangle list of 18 vertices: two triangles
        /// for the rectangular base and one triangle for each of the four sides. With reversed set,
        /// the base lies at the top and the apex points down.
        /// </summary>
        public override RenderingEngine.DrawData MakePyramidDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color, bool reversed)
		{
			int iColor = color.ToArgb(); // only one color is used per triangle if CalculateNormalsForNonIndexedTriangles is used
			// The box bounds are the center plus or minus half of each extent. For example, center
			// (0,0,0) with width 2, height 4 and depth 6 gives left -1, right 1, bottom -2, top 2,
			// back -3, front 3.
			float left = center.X - width/2f;
			float right = center.X + width/2f;
			float bottom = center.Y - height/2f;
			float top = center.Y + height/2f;
			float back = center.Z - depth/2f;
			float front = center.Z+depth/2f;
			float X = center.X;
			float Z = center.Z;
			// 18 = (2 base triangles + 4 side triangles) × 3 vertices. The array size and the 18
			// assignments in each branch must stay in step.
			int verticeCount = 18;
			int i=0;
			Vector3Normal3ColorInt[] V3NCI = new Vector3Normal3ColorInt[verticeCount];
			if(reversed)
			{
					// Reversed layout: the first six vertices are the base quad at y = top, and
					// each following triple is one side, ending at the apex (X, bottom, Z) below
					// the base.
					V3NCI[i++] = new Vector3Normal3ColorInt(left, top, front, ref iColor); 
					V3NCI[i++] = new Vector3Normal3ColorInt(right, top, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, top, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, top, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, top, back, ref iColor); 
					V3NCI[i++] = new Vector3Normal3ColorInt(right, top, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, bottom, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, top, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, top, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, bottom, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, top, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, top, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, bottom, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, top, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, top, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, bottom, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, top, front, ref iColor); 
					V3NCI[i++] = new Vector3Normal3ColorInt(left, top, front, ref iColor); 
			}
			else
			{
					// Normal layout: the base quad lies at y = bottom and the side triangles meet
					// at the apex (X, top, Z) above it. The vertex order differs from the reversed
					// branch, not just the Y values.
					V3NCI[i++] = new Vector3Normal3ColorInt(left, bottom, back, ref iColor); 
					V3NCI[i++] = new Vector3Normal3ColorInt(right, bottom, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, bottom, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, bottom, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, bottom, front, ref iColor); 
					V3NCI[i++] = new Vector3Normal3ColorInt(right, bottom, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, top, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, bottom, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, bottom, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, top, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, bottom, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, bottom, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, top, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, bottom, back, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, bottom, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(X, top, Z, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(left, bottom, front, ref iColor);
					V3NCI[i++] = new Vector3Normal3ColorInt(right, bottom, front, ref iColor); 
			}

			DrawData11 dd = new DrawData11(this);
			dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
			dd.V3NCI = V3NCI;
			dd.VertexCount = verticeCount;
			dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;

            // Normals are derived from the finished triangle positions, so they depend on the
            // vertex order chosen in the branches above.
            CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
            return dd;
        }

        /// <summary>
        /// Places a width × height rectangle so that its anchor point, given in fractions of the
        /// size, lands on center, rotated by angle degrees around that point. Left-edge vertices
        /// get colorLeft and right-edge vertices get colorRight. The vertex buffer is uploaded at
        /// once.
        /// </summary>
        public override void MakeRectangle(PointFloat anchor, PointFloat center, float width, float height,
            float angle, ColorRD colorLeft, ColorRD colorRight, ref RenderingEngine.DrawData drawData)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                drawData = dd;
            }
            else
                dd.MarkVertexDataDirty();

            // Degrees to radians around the Z axis. With SharpDX row vectors, 90 degrees maps
            // (1,0) to (0,1); after the Y flip below, that point is drawn above the center, so
            // positive angles turn counter-clockwise on screen.
            Matrix rot = Matrix.RotationZ((float)(angle / 180 * Math.PI));
            Vector2ColorInt[] temp = new Vector2ColorInt[6];
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            // The offsets shift the rectangle so the anchor sits at the origin: x1 =
            // -anchor.X·width and y2 = anchor.Y·height. For example, anchor (0,0) with width 10
            // and height 4 gives x1 = 0, x2 = 10, y1 = -4, y2 = 0, i.e. the top-left corner on
            // center.
            float dx = (0.5f - anchor.X) * width;
            float dy = (anchor.Y - 0.5f) * height;
            float x1 = -width / 2 + dx;
            float y1 = -height / 2 + dy;
            float x2 = width / 2 + dx;
            float y2 = height / 2 + dy;
            Vector2 vx = new Vector2(x1, y1);
            vx = Vector2.TransformCoordinate(vx, rot);
            // Y is subtracted from center.Y, so the rotation math runs with Y up while the result
            // is in screen coordinates with Y growing down.
            temp[0] = new Vector2ColorInt(center.X + vx.X, center.Y - vx.Y, colorLeft.ToArgb());
            vx = new Vector2(x2, y1);
            vx = Vector2.TransformCoordinate(vx, rot);
            temp[2] = new Vector2ColorInt(center.X + vx.X, center.Y - vx.Y, colorRight.ToArgb());
            vx = new Vector2(x1, y2);
            vx = Vector2.TransformCoordinate(vx, rot);
            // The six vertices form two triangles sharing the diagonal from (x1,y2) to (x2,y1):
            // first (x1,y1),(x1,y2),(x2,y1), then (x1,y2),(x2,y2),(x2,y1).
            temp[1] = new Vector2ColorInt(center.X + vx.X, center.Y - vx.Y, colorLeft.ToArgb()); ;
            temp[3] = new Vector2ColorInt(center.X + vx.X, center.Y - vx.Y, colorLeft.ToArgb());
            vx = new Vector2(x2, y1);
            vx = Vector2.TransformCoordinate(vx, rot);
            temp[5] = new Vector2ColorInt(center.X + vx.X, center.Y - vx.Y, colorRight.ToArgb());
            vx = new Vector2(x2, y2);
            vx = Vector2.TransformCoordinate(vx, rot);
            temp[4] = new Vector2ColorInt(center.X + vx.X, center.Y - vx.Y, colorRight.ToArgb());

            dd.V2CI = temp;
            dd.VertexCount = temp.Length;
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            // Unlike the point methods, the vertex buffer is uploaded here rather than only being
            // flagged dirty.
            UpdateVertexBuffer(ref dd, false);
        }
        /// <summary>
        /// Axis-aligned rectangle drawn as a 4-vertex triangle strip. Rotation is handled only for
        /// quarter turns, by swapping width and height about the center and moving the colors.
        /// Other angles fall through with the rectangle and colors unrotated.
        /// </summary>
        public override void MakeRectangle(RectangleRD rectF, double angle, ColorRD colorLeft, ColorRD colorRight, ref RenderingEngine.DrawData drawData)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                // A DrawData from another engine type is reported in debug output and disposed
                // before a new DrawData11 takes its place.
                if ((drawData != null))
                    System.Diagnostics.Debug.WriteLine("MakeRectangle call with non RE11 DD.");
                RenderingEngine.DrawData.DisposeAndNull(ref drawData);
                dd = new DrawData11(this);
                drawData = dd;
                dd.V2CI = new Vector2ColorInt[4];
                dd.VertexCount = 4;
                dd.VertexStride = 12;
                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
            }
            else
            {
                // The vertex count alone decides whether the existing data is rebuilt. A reused
                // object with a VertexCount of 4 is expected to already hold a 4-element V2CI.
                if (dd.VertexCount != 4)
                {
                    dd.V2CI = new Vector2ColorInt[4];
                    dd.VertexCount = 4;
                    dd.VertexStride = 12;
                    dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                    dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                }
                dd.MarkVertexDataDirty();
            }

            // The C# remainder keeps the sign, so 450 becomes 90 while -90 stays -90. That is why
            // the checks below also test -180 and -90.
            angle = angle % 360;
            ColorRD leftTop = colorLeft, rightTop = colorRight, leftBottom = colorLeft, rightBottom = colorRight;

            if (angle == 0)
            {
                // leave as is
            }
            else if (angle == 90)
            {
                // At 90 degrees the left/right gradient turns vertical: the top corners take
                // colorRight and the bottom corners take colorLeft.
                leftTop = colorRight; rightTop = colorRight; leftBottom = colorLeft; rightBottom = colorLeft;
                // Swaps width and height about the unchanged center. For example, rect (0,0,40,10)
                // has center (20,5) and becomes X = 15, Y = -15, width 10, height 40, whose center
                // is still (20,5).
                float X = rectF.Left + rectF.Width / 2 - rectF.Height / 2;
                float Y = rectF.Top - rectF.Width / 2 + rectF.Height / 2;
                float Width = rectF.Width;
                rectF.X = X;
                rectF.Y = Y;
                rectF.Width = rectF.Height;
                rectF.Height = Width;
            }
            else if (angle == 180 || angle == -180)
            {
                // A half turn only mirrors the gradient horizontally; the geometry is unchanged.
                leftTop = colorRight; rightTop = colorLeft; leftBottom = colorRight; rightBottom = colorLeft;
            }
            else if (angle == 270 || angle == -90)
            {
                // Same size swap as the 90-degree case, with the colors the other way round:
                // colorLeft on top and colorRight at the bottom.
                leftTop = colorLeft; rightTop = colorLeft; leftBottom = colorRight; rightBottom = colorRight;
                float X = rectF.Left + rectF.Width / 2 - rectF.Height / 2;
                float Y = rectF.Top - rectF.Width / 2 + rectF.Height / 2;
                float Width = rectF.Width;
                rectF.X = X;
                rectF.Y = Y;
                rectF.Width = rectF.Height;
                rectF.Height = Width;
            }
            else
                System.Diagnostics.Debug.Assert(true, "invalid call of MakeRectange(..): angle not straight");

            // Strip order is bottom-left, top-left, bottom-right, top-right, so the strip forms
            // the triangles (0,1,2) and (1,2,3). Y + Height is the bottom edge, i.e. Y grows
            // downward.
            dd.V2CI[0].X = rectF.X;
            dd.V2CI[0].Y = rectF.Y + rectF.Height;
            dd.V2CI[0].Color = leftBottom.ToArgb();

            dd.V2CI[1].X = rectF.X;
            dd.V2CI[1].Y = rectF.Y;
            dd.V2CI[1].Color = leftTop.ToArgb();

            dd.V2CI[2].X = rectF.X + rectF.Width;
            dd.V2CI[2].Y = rectF.Y + rectF.Height;
            dd.V2CI[2].Color = rightBottom.ToArgb();

            dd.V2CI[3].X = rectF.X + rectF.Width;
            dd.V2CI[3].Y = rectF.Y;
            dd.V2CI[3].Color = rightTop.ToArgb();

            UpdateVertexBuffer(ref dd, false);
        }

        /// <summary>
        /// Rotates all four corners of the rectangle by any angle around its center and emits a
        /// one-color, 4-vertex triangle strip in the same corner order as MakeRectangle.
        /// </summary>
        public override RenderingEngine.DrawData MakeRectangleRotatedDrawData(RectangleRD rectF, double angle, ColorRD colorRect)
        {
            DrawData11 dd = new DrawData11(this);
            Vector2ColorInt[] temp = new Vector2ColorInt[4];
            dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;

            angle = angle % 360.0;
            // The angle is negated because Y grows downward. For example, at 90 degrees cos is 0
            // and sin is -1, so x' = cx + dy and y' = cy - dx; the right-middle point moves to
            // (cx, cy - w/2), above the center, i.e. a counter-clockwise turn on screen.
            double dRad = -angle / 180 * Math.PI;
            float nCos = (float)Math.Cos(dRad);
            float nSin = (float)Math.Sin(dRad);

            float left = rectF.X, right = rectF.X + rectF.Width, top = rectF.Y, bottom = rectF.Y + rectF.Height;
            float rectFCenterX = rectF.X + rectF.Width / 2; float rectFCenterY = rectF.Y + rectF.Height / 2;
            // This is the standard 2D rotation of each corner's offset from the center, then
            // translated back by adding the center.
            float LeftTopNewX = rectFCenterX + (left - rectFCenterX) * nCos - (top - rectFCenterY) * nSin;
            float LeftTopNewY = rectFCenterY + (left - rectFCenterX) * nSin + (top - rectFCenterY) * nCos;
            float RightTopNewX = rectFCenterX + (right - rectFCenterX) * nCos - (top - rectFCenterY) * nSin;
            float RightTopNewY = rectFCenterY + (right - rectFCenterX) * nSin + (top - rectFCenterY) * nCos;
            float LeftBottomNewX = rectFCenterX + (left - rectFCenterX) * nCos - (bottom - rectFCenterY) * nSin;
            float LeftBottomNewY = rectFCenterY + (left - rectFCenterX) * nSin + (bottom - rectFCenterY) * nCos;
            float RightBottomNewX = rectFCenterX + (right - rectFCenterX) * nCos - (bottom - rectFCenterY) * nSin;
            float RightBottomNewY = rectFCenterY + (right - rectFCenterX) * nSin + (bottom - rectFCenterY) * nCos;

            // bottomLeft
            temp[0] = new Vector2ColorInt(LeftBottomNewX, LeftBottomNewY, colorRect.ToArgb());
            // topLeft
            temp[1] = new Vector2ColorInt(LeftTopNewX, LeftTopNewY, colorRect.ToArgb());
            // bottomRight
            temp[2] = new Vector2ColorInt(RightBottomNewX, RightBottomNewY, colorRect.ToArgb());
            // topRight
            temp[3] = new Vector2ColorInt(RightTopNewX, RightTopNewY, colorRect.ToArgb());

            dd.V2CI = temp;
            dd.VertexCount = temp.Length;
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            UpdateVertexBuffer(ref dd, false);
            return dd;
        }

        /// <summary>
        /// Emits one quad of two triangles per stock bar, taken from its Range rectangle. Bars with
        /// CloseAboveOpen use the up colors and all others use the down colors. An empty points
        /// array gives an empty vertex array.
        /// </summary>
        public override RenderingEngine.DrawData MakeRectangleDrawData(StockSeriesPointCoordinates[] points,
            ColorRD colorFillUp, ColorRD colorFillUpG, ColorRD colorFillDown, ColorRD colorFillDownG,
            GradientFill gradientFillTypeUp, GradientFill gradientFillTypeDown)
        {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            int n = points.Length;
            // 6 vertices per bar (2 triangles × 3), so 10 bars need 60 vertices.
            int m = n * 2 * 3;
            Vector2ColorInt[] temp = new Vector2ColorInt[m];
            int s = 0;
            int cTop = 0, cBottom = 0;
            int iFillColor = colorFillUp.ToArgb();
            int iGradientFillColor = colorFillUpG.ToArgb();
            int dnFillColor = colorFillDown.ToArgb();
            int dnGradientFillColor = colorFillDownG.ToArgb();
            float x = 0, y = 0, w = 0, h = 0;
            for (int i = 0; i < n; i++)
            {
                StockSeriesPointCoordinates pi = points[i];
                // When the gradient type is Solid, the gradient color is ignored and the bar gets
                // cTop everywhere.
                if (pi.CloseAboveOpen)
                {
                    cTop = iFillColor;
                    cBottom = iGradientFillColor;
                    if (gradientFillTypeUp == GradientFill.Solid)
                        cBottom = cTop;
                }
                else
                {
                    cTop = dnFillColor;
                    cBottom = dnGradientFillColor;
                    if (gradientFillTypeDown == GradientFill.Solid)
                        cBottom = cTop;
                }

                //rect the vertical bar
                RectangleRD rectF = pi.Range;
                // The left edge vertices (x) take cTop and the right edge vertices (x + w) take
                // cBottom, so any gradient runs across the bar's width.
                x = rectF.X; y = rectF.Y;
                w = rectF.Width; h = rectF.Height;

                temp[s].X = x; temp[s].Y = y; temp[s].Color = cTop; s++;
                temp[s].X = x + w; temp[s].Y = y; temp[s].Color = cBottom; s++;
                temp[s].X = x; temp[s].Y = y + h; temp[s].Color = cTop; s++;
                temp[s].X = x + w; temp[s].Y = y; temp[s].Color = cBottom; s++;
                temp[s].X = x + w; temp[s].Y = y + h; temp[s].Color = cBottom; s++;
                temp[s].X = x; temp[s].Y = y + h; temp[s].Color = cTop; s++;
            }
            dd.V2CI = temp;
            dd.VertexCount = temp.Length;
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            UpdateVertexBuffer(ref dd, false);
            return dd;
        }

        /// <summary>
        /// Builds a textured rectangle of two triangles. Outside the transposed case it is clipped
        /// to the back buffer minus its margins, with the texture coordinates cut by the same
        /// fraction so the visible part of the image stays in place. The vertex buffer is uploaded
        /// immediately and the same object is returned.
        /// </summary>
        public override RenderingEngine.DrawData MakeRectangleTextureDrawData(ref RenderingEngine.DrawData drawData, int textureID, float xMin, float xMax, float yMin, float yMax, bool xAxisReversed, bool yAxisReversed, bool transponedTexture = false)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                dd.TextureID = textureID;
                // A new object takes one reference on the texture in the container. A negative ID
                // takes no reference.
                if (textureID >= 0)
                    m_TextureUVContainer.AddRef(textureID, 1);
                drawData = dd;
            }
            else
            {
                dd.MarkVertexDataDirty();
                // When the texture changes, the old ID is released in the container and a
                // reference is taken on the new one, keeping the container's counts in step with
                // the objects that use each texture.
                if (dd.TextureID != textureID)
                {
                    m_TextureUVContainer.DisposeItem(dd.TextureID);
                    dd.TextureID = textureID;
                    if (textureID >= 0)
                        m_TextureUVContainer.AddRef(textureID, 1);
                }
            }
            dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            // If the container returns no TextureUV, fU and fV default to 1.
            TextureUV tUV = m_TextureUVContainer.GetItem(textureID) as TextureUV;


            TextureVector2[] temp = new TextureVector2[6];
            int color = ColorRD.White.ToArgb();
            // fU and fV are the U and V extents of the full image. All clipped coordinates below
            // are scaled by them.
            float fU = tUV != null ? tUV.m_fU : 1;
            float fV = tUV != null ? tUV.m_fV : 1;
            float uLeft = 0;
            float vTop = 0;
            float uRight = fU;
            float vBottom = fV;

            float Width = Math.Abs(xMax - xMin);
            float Height = Math.Abs(yMax - yMin);
            float xMinTmp = Math.Min(xMin, xMax);
            float xMaxTmp = Math.Max(xMin, xMax);
            float yMinTmp = Math.Min(yMin, yMax);
            float yMaxTmp = Math.Max(yMin, yMax);

            // margins are calculated from here: electric property of hard programmed values
            float right = m_iBackBufferW - m_iMarginRight;
            // The drawable area is from m_iMarginLeft to right horizontally and from m_iMarginTop
            // to bottom vertically, both derived from the back buffer size minus margins.
            float bottom = m_iBackBufferH - m_iMarginBottom;

            if (transponedTexture)
            {
                // These initial values never reach the vertices, because out parameters must be
                // assigned by Apply90CWTransformationToTextureCoordinates before it returns.
                float bottomLeftU = 0, bottomLeftV = 0;
                float bottomRightU = 1, bottomRightV = 0;
                float upperLeftU = 0, upperLeftV = 1;
                float upperRightU = 1, upperRightV = 1;
                Apply90CWTransformationToTextureCoordinates(ref xMin, ref xMax, ref yMin, ref yMax, 
                    xAxisReversed, yAxisReversed, fU, fV, uLeft, vTop, xMinTmp, xMaxTmp, yMinTmp, yMaxTmp,
                    out bottomLeftU, out bottomLeftV, out bottomRightU, out bottomRightV,
                    out upperLeftU, out upperLeftV, out upperRightU, out upperRightV);
                //  bottom left
                temp[0] = new TextureVector2(xMin, yMin, 0, 1, color, bottomLeftU, bottomLeftV);
                //  bottom right
                temp[1] = new TextureVector2(xMax, yMin, 0, 1, color, bottomRightU, bottomRightV);
                //  upper right
                temp[2] = new TextureVector2(xMax, yMax, 0, 1, color, upperRightU, upperRightV);

                //  bottom left
                temp[3] = new TextureVector2(xMin, yMin, 0, 1, color, bottomLeftU, bottomLeftV);
                //  upper right
                temp[4] = new TextureVector2(xMax, yMax, 0, 1, color, upperRightU, upperRightV);
                //  upper left
                temp[5] = new TextureVector2(xMin, yMax, 0, 1, color, upperLeftU, upperLeftV);
            }
            else
            {
                // 1. define retangle clipped to border
                // 2. calculate texture uv for new border:

                // calculate left
                if (xMinTmp < m_iMarginLeft)
                {
                    // The U coordinate is cut by the fraction hidden past the left margin. For
                    // example, xMin -50, xMax 150, margin 0 and fU 1 give Width 200 and uLeft =
                    // 50/200 = 0.25, with xMin moved to 0.
                    uLeft = ((m_iMarginLeft - xMinTmp) / Width) * fU;
                    xMin = m_iMarginLeft;
                }
                else
                {
                    uLeft = 0;
                    xMin = xMinTmp;
                }

                // calculate top
                if (yMinTmp < m_iMarginTop)
                {
                    // Same clipping at the top margin, for V: the fraction of the height above
                    // m_iMarginTop is skipped.
                    vTop = ((m_iMarginTop - yMinTmp) / Height) * fV;
                    yMin = m_iMarginTop;
                }
                else
                {
                    vTop = 0;
                    yMin = yMinTmp;
                }

                // calculate right
                if (xMaxTmp < right)
                {
                    uRight = fU;
                    xMax = xMaxTmp;
                }
                else
                {
                    // Continuing the example with right = 100: uRight = (100 - (-50)) / 200 = 0.75
                    // and xMax = 100, so the texture spans 0.25 to 0.75.
                    uRight = ((right - xMinTmp) / Width) * fU;
                    xMax = right;
                }

                // calculate bottom
                if (yMaxTmp < bottom)
                {
                    vBottom = fV;
                    yMax = yMaxTmp;
                }
                else
                {
                    // Bottom clipping mirrors the right edge: V stops at the fraction of the
                    // height that lies above the bottom limit.
                    vBottom = ((bottom - yMinTmp) / Height) * fV;
                    yMax = bottom;
                }

                // handle texture reversed
                if (xAxisReversed)
                {
                    // A reversed X axis mirrors U within 0..fV's counterpart fU; for example, with
                    // fU 1, uLeft 0.25 becomes 0.75.
                    uLeft = fU - uLeft;
                    uRight = fU - uRight;
                }
                if (!yAxisReversed)
                {
                    // Unless yAxisReversed is set, both V values are mirrored within 0..fV. For
                    // example, with fV 1, vTop 0.2 becomes 0.8.
                    vTop = fV - vTop;
                    vBottom = fV - vBottom;
                }

                float temporary;
                // Reached when clipping leaves xMax below xMin. For example, a rectangle from -50
                // to -10 with a left margin of 0 gives xMin 0 and xMax -10. The X values are
                // swapped and the U coordinates trade sides to match.
                if (xMax < xMin)
                {
                    // handle xAxis reversed
                    temporary = xMin;
                    xMin = xMax;
                    xMax = temporary;
                    // 0 Left Below
                    temp[0] = new TextureVector2(xMin, yMin, 0, 1, color, uRight, vTop);
                    // 1 Right Below
                    temp[1] = new TextureVector2(xMax, yMin, 0, 1, color, uLeft, vTop);
                    // 2 Right Above
                    temp[2] = new TextureVector2(xMax, yMax, 0, 1, color, uLeft, vBottom);

                    // 3 Left Below
                    temp[3] = new TextureVector2(xMin, yMin, 0, 1, color, uRight, vTop);
                    // 4 Right Above
                    temp[4] = new TextureVector2(xMax, yMax, 0, 1, color, uLeft, vBottom);
                    // 5 Left Above
                    temp[5] = new TextureVector2(xMin, yMax, 0, 1, color, uRight, vBottom);
                }
                else
                {
                    // 0 Left Below
                    temp[0] = new TextureVector2(xMin, yMin, 0, 1, color, uLeft, vTop);
                    // 1 Right Below
                    temp[1] = new TextureVector2(xMax, yMin, 0, 1, color, uRight, vTop);
                    // 2 Right Above
                    temp[2] = new TextureVector2(xMax, yMax, 0, 1, color, uRight, vBottom);

                    // 3 Left Below
                    temp[3] = new TextureVector2(xMin, yMin, 0, 1, color, uLeft, vTop);
                    // 4 Right Above
                    temp[4] = new TextureVector2(xMax, yMax, 0, 1, color, uRight, vBottom);
                    // 5 Left Above
                    temp[5] = new TextureVector2(xMin, yMax, 0, 1, color, uLeft, vBottom);
                }
            }


            // TV2 becomes the active vertex source with 6 vertices forming the two triangles
            // (0,1,2) and (3,4,5).
            dd.TV2 = temp;
            dd.VertexCount = temp.Length;
            dd.VertexStride = 24;
            dd.CurrentVectorSource = DrawData11.VectorSource.TV2;
            UpdateVertexBuffer(ref dd, false);
            return dd;
        }
        #endregion PointDrawData

    }
}
