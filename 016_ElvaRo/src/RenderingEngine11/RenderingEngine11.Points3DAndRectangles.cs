/*
 * Builds Direct3D 11 draw data for point markers, 3D polygons, pyramids, plain and gradient
 * rectangles, stock-chart bars and textured rectangles. Each builder fills a DrawData11 with one
 * CPU vertex array (V3CI, V3NCI, V2CI, TV2 or TV3), then sets the topology, vertex count, byte
 * stride and CurrentVectorSource so that the count, stride and source all describe the same live
 * array. Builders that take a ref DrawData reuse a passed DrawData11 and otherwise create one and
 * hand it back. Each then either marks data dirty or calls UpdateVertexBuffer itself. Point
 * markers are drawn in one of two ways: as a point list expanded per point when UseGSForRectangle
 * is set, or as instances of one template shape placed at every coordinate.
 */
using System;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using ElvaRo.RenderingDefinitions;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.RenderingEngine;


namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, RenderingDefinitions.IDebugRE
    {

        /// <summary>
        /// Turns an array of world positions into point-marker draw data, reusing drawdata when it
        /// is a DrawData11. A null or empty coordinate array disposes the old data and returns null
        /// through drawdata.
        /// </summary>
        public override void MakePointDrawData3D(ref DrawData drawdata, Vector3[] coordsW, int[] colors, Vector2[] sizes2D, Vector3[] sizes3D, PointShapeData psd, bool useGeometryShader)
        {
            DrawData11 dd3 = drawdata as DrawData11;
            if (coordsW == null || coordsW.Length < 1)
            {
                dd3?.Dispose();
                drawdata = null;
                return;
            }
            // The point-list path is taken when the caller asks for it, or for a 2D rectangle
            // marker without per-point 2D sizes. In that case every point shares psd's width and
            // height, so a single quad size per draw is enough.
            if (useGeometryShader || (psd.ShapeType == RenderingDefinitions.ShapeType.Shape2D && psd.shape == RenderingDefinitions.Shape.Rectangle && sizes2D == null))
            {
                int length = coordsW.Length;
                // A missing or wrong-length V3CI array is reallocated.
                if (dd3 == null)
                {
                    dd3 = new DrawData11(this);
                    dd3.V3CI = new ElvaRo.RenderingEngine.Vector3ColorInt[length];
                    drawdata = dd3;
                }
                else
                {
                    if (dd3.V3CI == null || dd3.V3CI.Length != length)
                        dd3.V3CI = new ElvaRo.RenderingEngine.Vector3ColorInt[length];
                }
                dd3.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.PointList;
                dd3.VertexCount = length;
                // Each iteration writes only its own element, so the loop can run in parallel. A
                // colors array shorter than the points falls back to psd.color1: with 10 points
                // and 4 colors, points 4 to 9 use color1.
                Parallel.For(0, length, SM.DefaultParallelOptions, (i) =>
                {
                    if (colors != null && i < colors.Length)
                        dd3.V3CI[i].Color = colors[i];
                    else
                        dd3.V3CI[i].Color = psd.color1;
                    dd3.V3CI[i].Position.X = coordsW[i].X;
                    dd3.V3CI[i].Position.Y = coordsW[i].Y;
                    dd3.V3CI[i].Position.Z = coordsW[i].Z;
                });
                // Width and height are truncated to whole units here, so a width of 7.8 becomes 7.
                dd3.PointWidth = (int)psd.width;
                dd3.PointHeight = (int)psd.height;
                dd3.UseGSForRectangle = true;
                // 16 bytes is three float coordinates plus one packed int color.
                dd3.VertexStride = 16;
                dd3.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                dd3.VertexDataDirty = true;
                return;
            }
            // Instanced path: one template shape is built at the origin, and its vertices are
            // repeated at every coordinate through instance data.
            DrawData d = null;
            if (psd.ShapeType == RenderingDefinitions.ShapeType.Shape2D)
            {
                d = new DrawData11(this);
                // The template is placed at (0,0); the per-instance positions in Instance3DPos
                // move it later. UpdatePointShapeDrawData can set d to null when it cannot build
                // the shape.
                UpdatePointShapeDrawData(ref d, 0, 0, psd);
                if (d == null)
                {
                    // A bitmap marker that yields no shape is retried as a rectangle. If that also
                    // fails, drawdata is set to null and nothing is drawn.
                    if (psd.shape == RenderingDefinitions.Shape.Bitmap)
                    {
                        psd.shape = RenderingDefinitions.Shape.Rectangle;
                        UpdatePointShapeDrawData(ref d, 0, 0, psd);
                    }
                    if (d == null)
                    {
                        drawdata = null;
                        return;
                    }
                }
            }
            else
                CreateAndRotate3DPoint(ref psd, ref d);
            if (dd3 == null)
            {
                dd3 = new DrawData11(this);
                drawdata = dd3;
            }
            // These per-instance arrays are stored by reference, not copied, so later edits to the
            // caller's arrays show up in this draw data.
            dd3.InstanceColor = colors;
            dd3.Instance2DSizes = sizes2D;
            dd3.Instance3DPos = coordsW;
            dd3.Instance3DSizes = sizes3D;
            // The template's vertex, index and texture settings are carried over field by field
            // onto the caller's draw data.
            DrawData11 shapeData = d as DrawData11;
            dd3.Hairline = shapeData.Hairline;
            dd3.HairlineColor = shapeData.HairlineColor;
            dd3.Index = shapeData.Index;
            dd3.IndexCount = shapeData.IndexCount;
            dd3.PrimitiveTopology = shapeData.PrimitiveTopology;
            dd3.TV2 = shapeData.TV2;
            dd3.TV3 = shapeData.TV3;
            dd3.V2CI = shapeData.V2CI;
            dd3.V2V = shapeData.V2V;
            dd3.V3CI = shapeData.V3CI;
            dd3.V3NCI = shapeData.V3NCI;
            dd3.V3NV = shapeData.V3NV;
            dd3.V3V = shapeData.V3V;
            dd3.VertexCount = shapeData.VertexCount;
            dd3.TextureID = shapeData.TextureID;
            if (shapeData.Texture != null)
                dd3.Texture = shapeData.Texture.ShallowCopy() as TextureUV;
            dd3.VertexStride = shapeData.VertexStride;
            dd3.InstanceCount = coordsW.Length;
            // Each instance supplies one Vector3 position of 12 bytes; that is why InstanceCount
            // equals the coordinate count.
            dd3.InstanceStride = 12;
            dd3.CurrentVectorSource = shapeData.CurrentVectorSource;
            dd3.InstanceDataDirty = true;
            dd3.IndexDataDirty = true;
            dd3.VertexDataDirty = true;
            dd3.UseGSForRectangle = false;
            // 2D templates are lifted into 3D textured vertices with Z set to 0 and Y negated, so
            // the 2D (y-down) shape keeps its orientation in 3D space: (2, 3) becomes (2, -3, 0).
            // Plain colored vertices get texture coordinates (0,0).
            if (dd3.V2CI != null)
            {
                dd3.TV3 = new TextureVector3[dd3.V2CI.Length];
                for (int i = 0; i < dd3.V2CI.Length; i++)
                {
                    dd3.TV3[i].Position.X = dd3.V2CI[i].X;
                    dd3.TV3[i].Position.Y = -dd3.V2CI[i].Y;
                    dd3.TV3[i].Position.Z = 0.0f;
                    dd3.TV3[i].Color = dd3.V2CI[i].Color;
                    dd3.TV3[i].Tuv.X = 0.0f;
                    dd3.TV3[i].Tuv.Y = 0.0f;
                }
                dd3.V2CI = null;
                // Once the 2D array is cleared, the count, stride and source are recomputed to
                // match the new TV3 array.
                dd3.UpdateVertexCountStrideAndSource();
            }
            else if (dd3.TV2 != null)
            {
                dd3.TV3 = new TextureVector3[dd3.TV2.Length];
                for (int i = 0; i < dd3.TV2.Length; i++)
                {
                    dd3.TV3[i].Position.X = dd3.TV2[i].X;
                    dd3.TV3[i].Position.Y = -dd3.TV2[i].Y;
                    dd3.TV3[i].Position.Z = 0.0f;
                    dd3.TV3[i].Color = dd3.TV2[i].Color;
                    dd3.TV3[i].Tuv.X = dd3.TV2[i].tex.X;
                    dd3.TV3[i].Tuv.Y = dd3.TV2[i].tex.Y;
                }
                dd3.TV2 = null;
                dd3.UpdateVertexCountStrideAndSource();
            }
            // 2D templates already carry their pixel size in their vertices, so the per-instance
            // scale is 1×1 with zero depth. 3D shapes take their scale from psd.Size3D instead.
            if (psd.ShapeType == RenderingDefinitions.ShapeType.Shape2D)
            {
                dd3.PointWidth = 1.0f;
                dd3.PointHeight = 1.0f;
                dd3.PointDepth = 0.0f;
            }
            else
            {
                dd3.PointDepth = psd.Size3D.Depth;
                dd3.PointWidth = psd.Size3D.Width;
                dd3.PointHeight = psd.Size3D.Height;
                // Vertices are recolored with color1 only when no per-instance colors were
                // supplied; otherwise the instance colors apply.
                if (!dd3.HasInstanceColorData)
                    this.ChangeVerticeColors3D(dd3, RenderingDefinitions.ColorRD.FromArgb(psd.color1));
            }
            (d as DrawData11).Dispose();
        }

        /// <summary>
        /// Builds instanced draw data that repeats an existing mesh at every coordinate in aCoords.
        /// It acts only when mesh is a DrawData11; otherwise dd is left as it was.
        /// </summary>
        public override void MakeInstancedPointDrawData3D(ref DrawData dd, RenderingDefinitions.PointFloat3DWithIndex[] aCoords,
            object mesh, ColorRD color, bool dataBreakingEnabled, bool dataBreakIsNaN)
        {
            DrawData11 dd11;
            if (mesh is DrawData11)
            {
                DrawData11 meshDD = mesh as DrawData11;
                
                dd11 = dd as DrawData11;
                if (dd11 == null)
                {
                    dd11 = new DrawData11(this);
                    dd = dd11;
                }
                else
                {
                    // The reused object is marked dirty and its old index buffer is released
                    // before the mesh's indices replace it.
                    dd11.MarkVertexDataDirty();
                    RenderingEngineBase.DisposeItem(ref dd11.IndexBuffer);
                }
                dd11.CurrentVectorSource = meshDD.CurrentVectorSource;
                // Only the V3CI and V3NCI arrays of the mesh are shared, by reference; other
                // vertex formats in the mesh are not carried over.
                dd11.Index = meshDD.Index;
                dd11.IndexCount = meshDD.IndexCount;
                dd11.PrimitiveTopology = meshDD.PrimitiveTopology;
                dd11.V3CI = meshDD.V3CI;
                dd11.V3NCI = meshDD.V3NCI;
                dd11.VertexCount = meshDD.VertexCount;
                dd11.VertexStride = meshDD.VertexStride;
                dd11.VertexDataDirty = true;
                dd11.IndexDataDirty = true;

                // A fresh position array is built on every call, and only the X, Y and Z of each
                // PointFloat3DWithIndex are kept.
                dd11.Instance3DPos = new Vector3[aCoords.Length];
                Parallel.For(0, aCoords.Length, SM.DefaultParallelOptions, (i) =>
                {
                    dd11.Instance3DPos[i].X = aCoords[i].X;
                    dd11.Instance3DPos[i].Y = aCoords[i].Y;
                    dd11.Instance3DPos[i].Z = aCoords[i].Z;
                });
                
                // The instance, index and vertex updates run right after the arrays are assigned,
                // so the GPU-side data matches this call's mesh and positions.
                UpdateInstanceBuffer(dd11);
                UpdateIndexBuffer(ref dd11);
                UpdateVertexBuffer(ref dd11, false);
                dd11.InstanceCount = aCoords.Length;
                dd11.InstanceStride = 12;
            }
        }
        /// <summary>
        /// Builds a non-indexed triangle list from world points, where every three consecutive
        /// points form one triangle. Double coordinates are narrowed to float, and every vertex
        /// gets iColor.
        /// </summary>
        public override DrawData MakePolygon3DDrawData(PointDouble3D[] aPointsW, int iColor, Material material, out DrawData ddClockwise)
        {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            int N = aPointsW.Length;
            dd.V3NCI = new Vector3Normal3ColorInt[N];
            dd.VertexCount = N;
            // 28 bytes is a float3 position, a float3 normal and a packed int color.
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            Parallel.For(0, N, SM.DefaultParallelOptions, (i) =>
            {
                dd.V3NCI[i].Position.X = (float)aPointsW[i].X;
                dd.V3NCI[i].Position.Y = (float)aPointsW[i].Y;
                dd.V3NCI[i].Position.Z = (float)aPointsW[i].Z;
                dd.V3NCI[i].Color = iColor;
            });
            
            // Normals are computed after the positions are filled in, so they derive from the
            // final float coordinates.
            CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);

            // For a material whose diffuse alpha is below 255, a second copy with flipped normals
            // is returned through ddClockwise; for an opaque material it is null. Array.Copy
            // copies the structs, so flipping ddC does not touch dd's normals.
            if (material.m_diffuseColor.A < 255)
            {
                DrawData11 ddC = new DrawData11(this);
                ddC.PrimitiveTopology = dd.PrimitiveTopology;
                ddC.V3NCI = new Vector3Normal3ColorInt[N];
                Array.Copy(dd.V3NCI, ddC.V3NCI, N);
                FlipNormals(ref ddC.V3NCI);
                ddC.VertexCount = N;
                ddC.VertexStride = 28;
                ddC.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                ddClockwise = ddC;
            }
            else
                ddClockwise = null;
            // Neither returned object has UpdateVertexBuffer called here; both leave with only
            // CPU-side arrays filled.
            return dd;
        }
        /// <summary>
        /// Builds a four-sided pyramid inside the box of size width×height×depth around center, as
        /// 6 triangles: two for the square base and four sides. With reversed false the base lies
        /// at yMin and the apex at (center.X, yMax, center.Z); with reversed true the base is at
        /// yMax and the apex at yMin. Example: width 2 at center X 0 gives a base from x -1 to 1.
        /// </summary>
        public override DrawData MakePyramidDrawData3D(float width, float height, float depth, Vector3 center,
            ColorRD color, bool reversed)
        {
            int iColor = color.ToArgb();
            float xMin = center.X - width / 2.0f;
            float xMax = center.X + width / 2.0f;
            float yMin = center.Y - height / 2.0f;
            float yMax = center.Y + height / 2.0f;
            float zMin = center.Z - depth / 2.0f;
            float zMax = center.Z + depth / 2.0f;
                        
            float xc = center.X;
            float zc = center.Z;
            // 6 triangles times 3 vertices gives 18 vertices.
            int vertexCount = 6 * 3;
            int index = 0;
            Vector3Normal3ColorInt[] aVN = new Vector3Normal3ColorInt[vertexCount];
            if (reversed)
            {
                // Base square at yMax, split into two triangles along its diagonal.
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMax, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMax, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMax, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMax, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMax, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMax, zMax, ref iColor);

                // Each side triangle shares the apex with two adjacent base corners.
                aVN[index++] = new Vector3Normal3ColorInt(xc, yMin, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMax, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMax, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xc, yMin, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMax, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMax, zMin, ref iColor);

                aVN[index++] = new Vector3Normal3ColorInt(xc, yMin, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMax, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMax, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xc, yMin, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMax, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMax, zMax, ref iColor);
            }
            else
            {
                // Base square at yMin. The winding here runs opposite to the reversed case, so the
                // computed normals face outward for this orientation.
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMin, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMin, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMin, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMin, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMin, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMin, zMin, ref iColor);
                                                                    
                aVN[index++] = new Vector3Normal3ColorInt(xc, yMax, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMin, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMin, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xc, yMax, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMin, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMin, zMin, ref iColor);
                                                                    
                aVN[index++] = new Vector3Normal3ColorInt(xc, yMax, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMin, zMin, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMin, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xc, yMax, zc, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMin, yMin, zMax, ref iColor);
                aVN[index++] = new Vector3Normal3ColorInt(xMax, yMin, zMax, ref iColor);
            }

            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V3NCI = aVN;
            // index equals 18 here, since every branch writes exactly 18 vertices.
            dd.VertexCount = index;
            dd.VertexStride = 28;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
            return dd;
        }

        /// <summary>
        /// Builds a rotated 2D rectangle as two triangles with a left-to-right color gradient.
        /// anchor picks which point of the rectangle sits on center: (0.5, 0.5) centers it. For
        /// example, anchor.X 0 with width 10 gives xCorrect 5, so the rectangle spans local x 0 to
        /// 10 and its left edge sits on center.
        /// </summary>
        public override void MakeRectangle(RenderingDefinitions.PointFloat anchor, RenderingDefinitions.PointFloat center, float width, float height, float angle,
            ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                drawData = dd;
            }
            else
                dd.MarkVertexDataDirty();
            // angle is in degrees and becomes radians for a rotation about Z.
            Matrix m = Matrix.RotationZ(angle * (float)Math.PI / 180.0f);
            Vector2ColorInt[] aV = new Vector2ColorInt[6];
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            // yCorrect has the opposite sign to xCorrect because Y is subtracted from center.Y
            // below, which flips local up into screen-down coordinates.
            float xCorrect = (0.5f - anchor.X) * width;
            float yCorrect = (anchor.Y - 0.5f) * height;
            float topLeftX = -width / 2.0f + xCorrect;
            float topLeftY = -height / 2.0f + yCorrect;
            float bottomRightX = width / 2.0f + xCorrect;
            float bottomRightY = height / 2.0f + yCorrect;
            Vector2 rotatedPoint = new SharpDX.Vector2(topLeftX, topLeftY);
            rotatedPoint = Vector2.TransformCoordinate(rotatedPoint, m);
            // Triangle one is vertices 0, 1, 2 and triangle two is vertices 3, 4, 5. Vertices 1/3
            // and 2/5 share positions, and corners on the left edge use colorLeft while corners on
            // the right edge use colorRight.
            aV[0] = new Vector2ColorInt(center.X + rotatedPoint.X, center.Y - rotatedPoint.Y, colorLeft.ToArgb());
            rotatedPoint = new SharpDX.Vector2(bottomRightX, topLeftY);
            rotatedPoint = Vector2.TransformCoordinate(rotatedPoint, m);
            aV[2] = new Vector2ColorInt(center.X + rotatedPoint.X, center.Y - rotatedPoint.Y, colorRight.ToArgb());
            rotatedPoint = new SharpDX.Vector2(topLeftX, bottomRightY);
            rotatedPoint = Vector2.TransformCoordinate(rotatedPoint, m);
            aV[1] = new Vector2ColorInt(center.X + rotatedPoint.X, center.Y - rotatedPoint.Y, colorLeft.ToArgb());
            aV[3] = new Vector2ColorInt(center.X + rotatedPoint.X, center.Y - rotatedPoint.Y, colorLeft.ToArgb());
            rotatedPoint = new SharpDX.Vector2(bottomRightX, topLeftY);
            rotatedPoint = Vector2.TransformCoordinate(rotatedPoint, m);
            aV[5] = new Vector2ColorInt(center.X + rotatedPoint.X, center.Y - rotatedPoint.Y, colorRight.ToArgb());
            rotatedPoint = new SharpDX.Vector2(bottomRightX, bottomRightY);
            rotatedPoint = Vector2.TransformCoordinate(rotatedPoint, m);
            aV[4] = new Vector2ColorInt(center.X + rotatedPoint.X, center.Y - rotatedPoint.Y, colorRight.ToArgb());
            dd.V2CI = aV;
            dd.VertexCount = aV.Length;
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            // The vertex buffer is refreshed at once, so the caller can draw as soon as this
            // method returns.
            UpdateVertexBuffer(ref dd, false);
        }
        /// <summary>
        /// Builds an axis-aligned rectangle as a 4-vertex triangle strip, reusing drawData's array
        /// when it already holds 4 vertices. Only multiples of 90 degrees are honored, and any
        /// other angle draws the rectangle unrotated with the normal left/right colors.
        /// </summary>
        public override void MakeRectangle(RectangleRD rectF, double angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                // A drawData of some other DrawData type is disposed and replaced.
                RenderingEngine.DrawData.DisposeAndNull(ref drawData);
                dd = new DrawData11(this);
                drawData = dd;
                dd.V2CI = new Vector2ColorInt[4];
                dd.VertexCount = 4;
                dd.VertexStride = 12;
                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
            }
            else
            {
                if (dd.VertexCount != 4)
                {
                    dd.V2CI = new Vector2ColorInt[4];
                    dd.VertexCount = 4;
                    dd.VertexStride = 12;
                    dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                    dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                }
                dd.MarkVertexDataDirty();
            }
            // C# % keeps the sign, so -450 becomes -90 and 450 becomes 90; this is why the
            // branches test both positive and negative forms.
            angle %= 360;
            ColorRD aLeftColor = colorLeft;
            ColorRD aRightColor = colorRight;
            ColorRD bLeftColor = colorLeft;
            ColorRD bRightColor = colorRight;
            if (angle != 0)
            {
                // At 90 degrees the gradient turns vertical: the row at rectF.Y takes colorRight
                // and the row at Y+Height takes colorLeft.
                if (angle == 90)
                {
                    aLeftColor = colorRight;
                    aRightColor = colorRight;
                    bLeftColor = colorLeft;
                    bRightColor = colorLeft;
                    // The box is swapped to height×width about the same center. Example: X 0, Y 0,
                    // W 10, H 4 gives X 3, Y -3, W 4, H 10, and the center stays (5, 2).
                    float left = rectF.Left + rectF.Width / 2.0f - rectF.Height / 2.0f;
                    float top = rectF.Top - rectF.Width / 2.0f + rectF.Height / 2.0f;
                    float tmp = rectF.Width;
                    rectF.X = left;
                    rectF.Y = top;
                    rectF.Width = rectF.Height;
                    rectF.Height = tmp;
                }
                else if (angle == 180 || angle == -180)
                {
                    // At 180 degrees the box is unchanged, and only the left and right colors
                    // trade places.
                    aLeftColor = colorRight;
                    aRightColor = colorLeft;
                    bLeftColor = colorRight;
                    bRightColor = colorLeft;
                }
                else if (angle == 270 || angle == -90)
                {
                    // At 270 or -90 degrees the box is swapped as for 90, but the colors are the
                    // reverse of the 90 case.
                    aLeftColor = colorLeft;
                    aRightColor = colorLeft;
                    bLeftColor = colorRight;
                    bRightColor = colorRight;
                    float left = rectF.Left + rectF.Width / 2.0f - rectF.Height / 2.0f;
                    float top = rectF.Top - rectF.Width / 2.0f + rectF.Height / 2.0f;
                    float tmp = rectF.Width;
                    rectF.X = left;
                    rectF.Y = top;
                    rectF.Width = rectF.Height;
                    rectF.Height = tmp;
                }

            }

            // Strip order is bottom-left, top-left, bottom-right, top-right relative to rectF.Y,
            // giving triangles 0-1-2 and 1-2-3. "a" colors go on the rectF.Y row and "b" colors on
            // the rectF.Y+Height row.
            dd.V2CI[0].X = rectF.X;
            dd.V2CI[0].Y = rectF.Y + rectF.Height;
            dd.V2CI[0].Color = bLeftColor.ToArgb();
            dd.V2CI[1].X = rectF.X;
            dd.V2CI[1].Y = rectF.Y;
            dd.V2CI[1].Color = aLeftColor.ToArgb();
            dd.V2CI[2].X = rectF.X + rectF.Width;
            dd.V2CI[2].Y = rectF.Y + rectF.Height;
            dd.V2CI[2].Color = bRightColor.ToArgb();
            dd.V2CI[3].X = rectF.X + rectF.Width;
            dd.V2CI[3].Y = rectF.Y;
            dd.V2CI[3].Color = aRightColor.ToArgb();

            UpdateVertexBuffer(ref dd, false);
        }
        /// <summary>
        /// Builds a single-color rectangle rotated by any angle about its own center, as a 4-vertex
        /// triangle strip in the same corner order as MakeRectangle.
        /// </summary>
        public override DrawData MakeRectangleRotatedDrawData(RectangleRD rectF, double angle, ColorRD colorRect)
        {
            DrawData11 dd = new DrawData11(this);
            Vector2ColorInt[] aV = new Vector2ColorInt[4];
            dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
            angle %= 360;
            // The angle is negated before rotation. At 90 degrees, cos is 0 and sin is -1, so the
            // corner (X, Y) maps to (centerX - H/2, centerY + W/2).
            double angleRad = -angle / 180 * Math.PI;
            float cosa = (float)Math.Cos(angleRad);
            float sina = (float)Math.Sin(angleRad);
            float centerX = rectF.X + rectF.Width / 2.0f;
            float centerY = rectF.Y + rectF.Height / 2.0f;
            // Each corner is rotated about the center with the 2D rotation x' = c + dx·cos -
            // dy·sin and y' = c + dx·sin + dy·cos. The digits in the names pick the X edge (1 = X,
            // 2 = X+Width) then the Y edge (1 = Y, 2 = Y+Height).
            float x11 = centerX + (rectF.X - centerX) * cosa - (rectF.Y - centerY) * sina;
            float y11 = centerY + (rectF.X - centerX) * sina + (rectF.Y - centerY) * cosa;
            float x22 = centerX + ((rectF.X + rectF.Width) - centerX) * cosa - (rectF.Y - centerY) * sina;
            float y22 = centerY + ((rectF.X + rectF.Width) - centerX) * sina + (rectF.Y - centerY) * cosa;
            float x12 = centerX + (rectF.X - centerX) * cosa - ((rectF.Y + rectF.Height) - centerY) * sina;
            float y12 = centerY + (rectF.X - centerX) * sina + ((rectF.Y + rectF.Height) - centerY) * cosa;
            float x21 = centerX + ((rectF.X + rectF.Width) - centerX) * cosa - ((rectF.Y + rectF.Height) - centerY) * sina;
            float y21 = centerY + ((rectF.X + rectF.Width) - centerX) * sina + ((rectF.Y + rectF.Height) - centerY) * cosa;
            aV[0] = new Vector2ColorInt(x12, y12, colorRect.ToArgb());
            aV[1] = new Vector2ColorInt(x11, y11, colorRect.ToArgb());
            aV[2] = new Vector2ColorInt(x21, y21, colorRect.ToArgb());
            aV[3] = new Vector2ColorInt(x22, y22, colorRect.ToArgb());
            dd.V2CI = aV;
            dd.VertexCount = aV.Length;
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            UpdateVertexBuffer(ref dd, false);
            return dd;
        }        
        /// <summary>
        /// Builds filled stock-chart bodies, one rectangle per point as two triangles, so 3 points
        /// give 18 vertices. Points with CloseAboveOpen use the up colors; all others use the down
        /// colors.
        /// </summary>
        public override DrawData MakeRectangleDrawData(StockSeriesPointCoordinates[] points,
             ColorRD colorFillUp, ColorRD colorFillUpG, ColorRD colorFillDown, ColorRD colorFillDownG, GradientFill gradientFillTypeUp, GradientFill gradientFillTypeDown)
        {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            int pointCount = points.Length;
            Vector2ColorInt[] aV = new Vector2ColorInt[pointCount * 2 * 3];
            int vertexDataIndex = 0;
            int colorFull = 0;
            int colorLinearGradient = 0;
            int colorUpP = colorFillUp.ToArgb();
            int colorUpG = colorFillUpG.ToArgb();
            int colorDownP = colorFillDown.ToArgb();
            int colorDownG = colorFillDownG.ToArgb();
            float x = 0, y = 0, width = 0, height = 0;
            for (int i = 0; i < pointCount; i++)
            {
                StockSeriesPointCoordinates point = points[i];
                if (point.CloseAboveOpen)
                {
                    colorFull = colorUpP;
                    colorLinearGradient = colorUpG;
                    // Any GradientFill other than Not gives the left edge the plain color and the
                    // right edge the gradient color. Not makes both edges the plain color.
                    if (gradientFillTypeUp == GradientFill.Not)
                        colorLinearGradient = colorFull;
                }
                else
                {
                    colorFull = colorDownP;
                    colorLinearGradient = colorDownG;
                    if (gradientFillTypeDown == GradientFill.Not)
                        colorLinearGradient = colorFull;
                }
                RectangleRD rangeF = point.Range;
                x = rangeF.X;
                y = rangeF.Y;
                width = rangeF.Width;
                height = rangeF.Height;
                // Triangles are (x,y), (x+w,y), (x,y+h) and (x+w,y), (x+w,y+h), (x,y+h).
                aV[vertexDataIndex].X = x;
                aV[vertexDataIndex].Y = y;
                aV[vertexDataIndex].Color = colorFull;
                vertexDataIndex++;
                aV[vertexDataIndex].X = x + width;
                aV[vertexDataIndex].Y = y;
                aV[vertexDataIndex].Color = colorLinearGradient;
                vertexDataIndex++;
                aV[vertexDataIndex].X = x;
                aV[vertexDataIndex].Y = y + height;
                aV[vertexDataIndex].Color = colorFull;
                vertexDataIndex++;
                aV[vertexDataIndex].X = x + width;
                aV[vertexDataIndex].Y = y;
                aV[vertexDataIndex].Color = colorLinearGradient;
                vertexDataIndex++;
                aV[vertexDataIndex].X = x + width;
                aV[vertexDataIndex].Y = y + height;
                aV[vertexDataIndex].Color = colorLinearGradient;
                vertexDataIndex++;
                aV[vertexDataIndex].X = x;
                aV[vertexDataIndex].Y = y + height;
                aV[vertexDataIndex].Color = colorFull;
                vertexDataIndex++;
            }
            dd.V2CI = aV;
            dd.VertexCount = aV.Length;
            dd.VertexStride = 12;
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            UpdateVertexBuffer(ref dd, false);
            return dd;
        }
        /// <summary>
        /// Builds a textured rectangle clipped to the plot area inside the back buffer margins, as
        /// two triangles. It keeps a reference count on the texture: the count is raised when a
        /// nonnegative ID is first used, and the old ID is released when the ID changes.
        /// </summary>
        public override DrawData MakeRectangleTextureDrawData(ref DrawData drawData, int textureID, float xMin, float xMax,
            float yMin, float yMax, bool xAxisReversed, bool yAxisReversed, bool transponedTexture = false)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
            {
                dd = new DrawData11(this);
                dd.TextureID = textureID;
                if (0 <= textureID)
                {
                    m_TextureUVContainer.AddRef(textureID, 1);
                    
                }
                drawData = dd;
            }
            else
            {
                dd.MarkVertexDataDirty();
                if (dd.TextureID != textureID)
                {
                    m_TextureUVContainer.DisposeItem(dd.TextureID);
                    dd.TextureID = textureID;
                    if (0 <= textureID)
                    {
                        m_TextureUVContainer.AddRef(textureID, 1);
                        
                    }
                }
            }

            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            // Without a texture for the ID, the full 0..1 range is used. Otherwise the texture's
            // m_fU and m_fV cap u and v, presumably because only part of the texture holds image
            // data.
            TextureUV texture = m_TextureUVContainer.GetItem(textureID) as TextureUV;
            TextureVector2[] aV = new TextureVector2[6];
            int col = RenderingDefinitions.ColorRD.White.ToArgb();
            float uMax = texture != null ? texture.m_fU : 1;
            float vMax = texture != null ? texture.m_fV : 1;
            float uMin = 0, vMin = 0, u11Max = uMax, v11Max = vMax;
            // Width and height use the unclipped extent, so clipped texture coordinates stay
            // proportional to the whole image.
            float width = Math.Abs(xMax - xMin);
            float height = Math.Abs(yMax - yMin);
            float minX = Math.Min(xMin, xMax);
            float maxX = Math.Max(xMin, xMax);
            float minY = Math.Min(yMin, yMax);
            float maxY = Math.Max(yMin, yMax);
            // The right and bottom limits are the back buffer size minus the right and bottom
            // margins.
            float maxBackBufferX = m_iBackBufferW - m_iMarginRight;
            float maxBackBufferY = m_iBackBufferH - m_iMarginBottom;
            
            if (transponedTexture)
            {
                // These starting values are discarded, because the out parameters must be assigned
                // by Apply90CWTransformationToTextureCoordinates. That call can also change the
                // four bounds through ref.
                float a11 = 0;
                float b11 = 0;
                float a22 = 1;
                float b22 = 0;
                float a21 = 0;
                float b21 = 1;
                float a12 = 1;
                float b12 = 1;
                Apply90CWTransformationToTextureCoordinates(ref xMin, ref xMax, ref yMin, ref yMax,
                    xAxisReversed, yAxisReversed, u11Max, v11Max,
                    uMin, vMin, minX, maxX, minY, maxY,
                    out a11, out b11, out a22, out b22, out a21, out b21, out a12, out b12);
                aV[0] = new TextureVector2(xMin, yMin, 0, 1, col, a11, b11);
                aV[1] = new TextureVector2(xMax, yMin, 0, 1, col, a22, b22);
                aV[2] = new TextureVector2(xMax, yMax, 0, 1, col, a12, b12);
                aV[3] = new TextureVector2(xMin, yMin, 0, 1, col, a11, b11);
                aV[4] = new TextureVector2(xMax, yMax, 0, 1, col, a12, b12);
                aV[5] = new TextureVector2(xMin, yMax, 0, 1, col, a21, b21);
            }
            else                   
            {
                // Clipping trims the texture range in proportion. Example: minX 50, left margin
                // 80, width 200, u11Max 1 gives uMin = 30/200 = 0.15 and xMin 80.
                if (minX < m_iMarginLeft)
                {
                    uMin = ((0.0f + m_iMarginLeft - minX) / width) * u11Max;
                    xMin = m_iMarginLeft;
                }
                else
                {
                    uMin = 0;
                    xMin = minX;
                }
                if (minY < m_iMarginTop)
                {
                    vMin = ((0.0f + m_iMarginTop - minY + 0) / height) * v11Max;
                    yMin = m_iMarginTop;
                }
                else
                {
                    vMin = 0;
                    yMin = minY;
                }
                if (maxX < maxBackBufferX)
                {
                    uMax = u11Max;
                    xMax = maxX;
                }
                else
                {
                    // The same proportional trim at the right. With minX 50, width 200 and a limit
                    // of 150, uMax becomes 100/200 = 0.5.
                    uMax = ((maxBackBufferX - minX + 0) / width) * u11Max;
                    xMax = maxBackBufferX;
                }
                if (maxY < maxBackBufferY)
                {
                    vMax = v11Max;
                    yMax = maxY;
                }
                else
                {
                    vMax = ((maxBackBufferY - minY) / height) * v11Max;
                    yMax = maxBackBufferY;
                }
                // Reversed X mirrors u. v is mirrored when Y is not reversed, so an unreversed Y
                // axis shows the image upright.
                if (xAxisReversed)
                {
                    uMin = u11Max - uMin;
                    uMax = u11Max - uMax;
                }
                if (!yAxisReversed)
                {
                    vMin = v11Max - vMin;
                    vMax = v11Max - vMax;
                }
                // The bounds can cross after clipping, for example when the rectangle lies wholly
                // left of the margin (minX 0, maxX 50, margin 80 gives xMin 80, xMax 50). The X
                // bounds and u values are then swapped together.
                if (xMax < xMin)
                {
                    float tmp = xMin;
                    xMin = xMax;
                    xMax = tmp;
                    aV[0] = new TextureVector2(xMin, yMin, 0, 1, col, uMax, vMin);
                    aV[1] = new TextureVector2(xMax, yMin, 0, 1, col, uMin, vMin);
                    aV[2] = new TextureVector2(xMax, yMax, 0, 1, col, uMin, vMax);
                    aV[3] = new TextureVector2(xMin, yMin, 0, 1, col, uMax, vMin);
                    aV[4] = new TextureVector2(xMax, yMax, 0, 1, col, uMin, vMax);
                    aV[5] = new TextureVector2(xMin, yMax, 0, 1, col, uMax, vMax);
                }
                else
                {
                    // Triangles are (xMin,yMin), (xMax,yMin), (xMax,yMax) and (xMin,yMin),
                    // (xMax,yMax), (xMin,yMax). Every vertex carries white as its color.
                    aV[0] = new TextureVector2(xMin, yMin, 0, 1, col, uMin, vMin);
                    aV[1] = new TextureVector2(xMax, yMin, 0, 1, col, uMax, vMin);
                    aV[2] = new TextureVector2(xMax, yMax, 0, 1, col, uMax, vMax);
                    aV[3] = new TextureVector2(xMin, yMin, 0, 1, col, uMin, vMin);
                    aV[4] = new TextureVector2(xMax, yMax, 0, 1, col, uMax, vMax);
                    aV[5] = new TextureVector2(xMin, yMax, 0, 1, col, uMin, vMax);
                }
            }
            
            dd.TV2 = aV;
            dd.VertexCount = aV.Length;
            // The stride is 20 bytes per TextureVector2, and CurrentVectorSource is set to TV2 to
            // match.
            dd.VertexStride = 20;
            dd.CurrentVectorSource = DrawData11.VectorSource.TV2;
            UpdateVertexBuffer(ref dd, false);

            return dd;
        }
        
    }
}
