/*
 * Supplies static geometry and colour helpers and default virtual members for the rendering engine
 * base class. GetDPI finds a window's DPI and caches the user32 module and export lookups in
 * static fields, so every later call reuses them. The angle, gradient, point-in-triangle and
 * array-conversion helpers depend only on their arguments. The three CreateBoxTube3DVertices
 * methods each fill new arrays for an open box with four sides: two triangles per side, plus a
 * line list for its twelve edges, with two extra diagonals when a zoom-out cross is requested.
 * Many virtual members return empty results such as null, -1, false or float.MaxValue, so a
 * subclass overrides only what it supports.
 */
using System;
using System.Diagnostics;
using LAA = ElvaRo.RenderingDefinitions.LineAntialias;
using SRD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        /// <summary>
        /// Returns the DPI as an X/Y pair. With no window, it reads both axes from the screen
        /// device context. With a window, it asks GetDpiForWindow when user32 exports it, and
        /// otherwise falls back to 96 on both axes.
        /// </summary>
        public static SRD.PointFloat GetDPI(IntPtr handle)
        {
            // A zero handle is replaced by the current process's main window handle; this can
            // still be zero, for example in a process with no main window.
            if (handle == IntPtr.Zero)
                handle = Process.GetCurrentProcess().MainWindowHandle;

            float dpi;
            // Still no window: GetDC with a zero handle returns the screen's device context, and
            // the matching ReleaseDC below also passes zero as the window.
            if (handle == System.IntPtr.Zero)
            {
                IntPtr hDC = GetDC(handle);
                int dpiX, dpiY;
                dpiX = GetDeviceCaps(hDC, 88).ToInt32();
                dpiY = GetDeviceCaps(hDC, 90).ToInt32();
                ReleaseDC(System.IntPtr.Zero, hDC);
                return new SRD.PointFloat(dpiX, dpiY);
            }
            // Default used when user32 cannot be loaded or does not export GetDpiForWindow; it is
            // also the value both axes get in that case.
            dpi = 96;
            // The module handle is cached in a static field, so LoadLibrary runs only until it
            // first succeeds.
            if (m_pToLibraryUser32 == IntPtr.Zero)
                m_pToLibraryUser32 = LoadLibrary("user32.dll");

            if (m_pToLibraryUser32 != IntPtr.Zero)
            {
                // The export address is cached the same way; a zero result leaves dpi at 96 and is
                // looked up again on the next call.
                if (m_pToGetDpiForWindow == System.IntPtr.Zero)
                    m_pToGetDpiForWindow = GetProcAddress(m_pToLibraryUser32, "GetDpiForWindow");

                if (m_pToGetDpiForWindow != IntPtr.Zero)
                    dpi = GetDpiForWindow(handle);
            }

            // GetDpiForWindow gives one value for the window, so X and Y come back equal on this
            // path.
            return new SRD.PointFloat(dpi, dpi);
        }

        /// <summary>
        /// Thin wrapper around Math.Atan, giving results in (-π/2, π/2); callers below add π or 2π
        /// to move the angle into the right quadrant.
        /// </summary>
        private static double Fast2ArcTan(double x)
        {
            return Math.Atan(x);
        }

        /// <summary>
        /// Returns the direction of the vector from (x1,y1) to (x2,y2) in radians. Worked values:
        /// (0,0)-&gt;(1,1) gives atan(1)=π/4; (0,0)-&gt;(-1,-1) gives π+π/4=5π/4; (0,0)-&gt;(1,-1)
        /// gives 2π-π/4=7π/4.
        /// </summary>
        public static float CalcAngleOfLineVectorFloat(float x1, float y1, float x2, float y2)
        {
            float dx = x2 - x1;
            float dy = y2 - y1;
            // Vertical vectors are handled first because dy/dx would divide by zero. Upward gives
            // cfPI_Per2, and anything else gives its negation, including the zero-length case
            // where both points coincide.
            if (dx == 0f)
            {
                if (y2 > y1) return cfPI_Per2;
                else return -cfPI_Per2;
            }
            // Horizontal vectors return exactly 0 or π, so the arctangent is skipped for them.
            if (dy == 0f)
            {
                if (dx >= 0f) return 0f;
                else return (float)Math.PI;
            }
            // For the remaining slanted vectors, dy >= 0 covers the first and second quadrants. In
            // the second quadrant dx < 0 makes atan negative, and π is added, so (−1,1) gives
            // π−π/4=3π/4.
            if (dy >= 0f)
            {
                if (dx > 0f) return (float)Fast2ArcTan(dy / dx);
                else return (float)Math.PI + (float)Fast2ArcTan(dy / dx);
            }
            else
            {
                // Lower half: in the third quadrant π is added, and in the fourth 2π is added, so
                // these results fall in (π, 2π).
                if (dx < 0f) return (float)Math.PI + (float)Fast2ArcTan(dy / dx);
                else return 2 * (float)Math.PI + (float)Fast2ArcTan(dy / dx);
            }
        }

        /// <summary>
        /// Linear per-channel blend between two colours, with position given in percent and clamped
        /// to the end colours at 0 and 100. Each channel is truncated toward zero, so A from 0 to
        /// 255 at 50% gives 0+(int)127.5=127.
        /// </summary>
        public static SRD.ColorRD CalcGradient(SRD.ColorRD colorFrom, SRD.ColorRD colorTo, double positionPercents)
        {
            if (positionPercents <= 0) return colorFrom;
            if (positionPercents >= 100) return colorTo;
            return new SRD.ColorRD((byte)(colorFrom.A + ((int)(positionPercents * (colorTo.A - colorFrom.A) / 100))),
                                   (byte)(colorFrom.R + ((int)(positionPercents * (colorTo.R - colorFrom.R) / 100))),
                                   (byte)(colorFrom.G + ((int)(positionPercents * (colorTo.G - colorFrom.G) / 100))),
                                   (byte)(colorFrom.B + ((int)(positionPercents * (colorTo.B - colorFrom.B) / 100))));
        }

        /// <summary>
        /// Same blend for colours packed as 32-bit ARGB integers, but the factor is computed in
        /// float precision. Example: R from 0 to 200 at 25% gives kPercents 0.25 and
        /// R=0+(int)50=50.
        /// </summary>
        public static int CalcGradient(int colorFrom, int colorTo, double positionPercents)
        {
            if (positionPercents <= 0) return colorFrom;
            if (positionPercents >= 100) return colorTo;
            float kPercents = (float)positionPercents / 100.0f;
            int cf = colorFrom;
            // colorTo is reinterpreted as unsigned so that its alpha byte is extracted without
            // sign extension, and both values are masked in 64-bit arithmetic.
            uint ct = (uint)colorTo;
            // The masks select bytes 3, 2, 1 and 0 (0xFF000000, 0x00FF0000, 0x0000FF00,
            // 0x000000FF), giving A, R, G and B in the range 0–255.
            int A1 = (int)((cf & 4278190080) >> 24);
            int R1 = (int)((cf & (long)16711680) >> 16);
            int G1 = (int)((cf & (long)65280) >> 8);
            int B1 = (int)(cf & (long)255);

            int A2 = (int)((ct & (long)4278190080) >> 24);
            int R2 = (int)((ct & (long)16711680) >> 16);
            int G2 = (int)((ct & (long)65280) >> 8);
            int B2 = (int)(ct & (long)255);

            // Each channel moves from its start toward its end value by the same fraction. It
            // stays within 0–255 because the fraction is strictly between 0 and 1 here.
            int iAResult = A1 + (int)(kPercents * (A2 - A1));
            uint iRResult = (uint)(R1 + (int)(kPercents * (R2 - R1)));
            uint iGResult = (uint)(G1 + (int)(kPercents * (G2 - G1)));
            uint iBResult = (uint)(B1 + (int)(kPercents * (B2 - B1)));

            // The channels are repacked into ARGB order. An alpha of 128 or more sets the sign
            // bit, so opaque results are negative ints.
            return (iAResult << 24) | ((int)iRResult << 16) | ((int)iGResult << 8) | (int)iBResult;
        }

        /// <summary>
        /// Default hit test for triangle draw data: reports no hit and index -1 until a subclass
        /// overrides it.
        /// </summary>
        public virtual bool IsMouseOverTriangleDrawData(DrawData data, float x, float y, float tolerance, out int triangleHitIndex)
        {
            triangleHitIndex = -1;
            return false;
        }

        /// <summary>
        /// Default 3D pie-slice pick: no collision, with both the returned value and
        /// collisionDistance at float.MaxValue, so any real hit from an override compares as
        /// nearer.
        /// </summary>
        public virtual float IsMouseOver3DPieSlice(bool explode, SharpDX.Vector3 translation, DrawData pieDrawData, ref SharpDX.Ray pickRay, SharpDX.Vector3 vCamera, out SharpDX.Vector3 vMouseCollisionPoint, out float collisionDistance)
        {
            vMouseCollisionPoint = new SharpDX.Vector3();
            collisionDistance = float.MaxValue;
            return float.MaxValue;
        }

        /// <summary>
        /// Exact-edge point-in-triangle test; it forwards to the barycentric version below.
        /// </summary>
        public static System.Boolean CheckIfPointIsInsideTriangle(SharpDX.Vector3 t1, SharpDX.Vector3 t2, SharpDX.Vector3 t3, SharpDX.Vector3 p)
        {
            return CheckIfPointIsInsideTriangleWithEdges(t1, t2, t3, p);
        }

        /// <summary>
        /// Barycentric test in the XY plane only; Z of every argument is ignored. Example: triangle
        /// (0,0),(1,0),(0,1) and p=(0.25,0.25) give denominator 1 and lambdas 0.5, 0.25, 0.25, so
        /// the point is inside.
        /// </summary>
        public static System.Boolean CheckIfPointIsInsideTriangleWithEdges(SharpDX.Vector3 t1, SharpDX.Vector3 t2, SharpDX.Vector3 t3, SharpDX.Vector3 p)
        {
            // Twice the signed area of the triangle. For a degenerate triangle it is zero, the
            // lambdas become infinite or NaN, and the comparisons below then all yield false.
            double denominator = (t2.Y - t3.Y) * (t1.X - t3.X) + (t3.X - t2.X) * (t1.Y - t3.Y);
            double lambda1 = ((t2.Y - t3.Y) * (p.X - t3.X) + (t3.X - t2.X) * (p.Y - t3.Y)) / denominator;
            double lambda2 = ((t3.Y - t1.Y) * (p.X - t3.X) + (t1.X - t3.X) * (p.Y - t3.Y)) / denominator;
            double lambda3 = 1 - lambda1 - lambda2;

            // The small negative bound lets points lying exactly on an edge, where a lambda is 0
            // or rounds slightly below it, count as inside.
            double EPSILON = -0.000001;
            return (lambda1 > EPSILON) && (lambda1 <= 1) && (lambda2 > EPSILON) && (lambda2 <= 1) && (lambda3 > EPSILON) && (lambda3 <= 1);
        }

        /// <summary>
        /// Tolerant hit test: when tolerance is non-zero, the triangle is enlarged first and then
        /// tested exactly.
        /// </summary>
        public static System.Boolean CheckIfPointIsInsideTriangle(SharpDX.Vector3 t0, SharpDX.Vector3 t1, SharpDX.Vector3 t2, SharpDX.Vector3 p, float tolerance)
        {
            // Vector3 is a struct, so the vertex adjustments below change only local copies and
            // never the caller's values.
            if (tolerance != 0)
            {
                SharpDX.Vector3 center;
                center.X = (t0.X + t1.X + t2.X) / 3.0f;
                center.Y = (t0.Y + t1.Y + t2.Y) / 3.0f;
                center.Z = (t0.Z + t1.Z + t2.Z) / 3.0f;

                // Each coordinate is pushed away from the centroid by tolerance on its own axis,
                // and a coordinate equal to the centre goes the positive way. Example: t0.X=0 with
                // centre.X=1 becomes -tolerance. Z is adjusted too but does not affect the XY-only
                // test.
                if (t0.X < center.X) t0.X -= tolerance; else t0.X += tolerance;
                if (t0.Y < center.Y) t0.Y -= tolerance; else t0.Y += tolerance;
                if (t0.Z < center.Z) t0.Z -= tolerance; else t0.Z += tolerance;

                if (t1.X < center.X) t1.X -= tolerance; else t1.X += tolerance;
                if (t1.Y < center.Y) t1.Y -= tolerance; else t1.Y += tolerance;
                if (t1.Z < center.Z) t1.Z -= tolerance; else t1.Z += tolerance;

                if (t2.X < center.X) t2.X -= tolerance; else t2.X += tolerance;
                if (t2.Y < center.Y) t2.Y -= tolerance; else t2.Y += tolerance;
                if (t2.Z < center.Z) t2.Z -= tolerance; else t2.Z += tolerance;
            }
            return CheckIfPointIsInsideTriangle(t0, t1, t2, p);
        }

        /// <summary>
        /// Default returns no highlighted draw data; a subclass supplies the real geometry.
        /// </summary>
        public virtual DrawData MakeHighlightedTriangleDrawData(DrawData ddSource, SRD.ColorRD colorHighlight, double dGradientPositionPercents)
        {
            return null;
        }

        /// <summary>
        /// Default builds no wireframe and returns null.
        /// </summary>
        public virtual DrawData RebuildWireframeInner(SRD.IntensityRenderingPoint[][] renderingPoints, int iVertexCols, int iVertexRows, SRD.SurfaceWireframeType wireframeType, SRD.ColorRD lineColor, float width, SRD.LinePattern linePattern, int linePatternScale, LAA lineAA)
        {
            return null;
        }

        /// <summary>
        /// No-op by default; a subclass that owns vertex buffers updates their colours.
        /// </summary>
        public virtual void UpdateColorFieldsInVertexBuffer(object vb, int[][] aData, int sizeX, int sizeY, bool columnsFirst, int[,] aColor)
        {
        }

        /// <summary>
        /// True only when the texture at a non-negative index exists and has exactly the requested
        /// width and height.
        /// </summary>
        public virtual bool TextureSizeMatch(int texture, int width, int height)
        {
            if (texture < 0) return false;
            TextureUVBase tu = m_TextureUVContainer.GetItem(texture);
            if (tu != null)
            {
                // A size of 0×0 is treated as not yet known and is refreshed once through
                // UpdateSize before the comparison.
                if ((tu.Width == 0) && (tu.Height == 0))
                    tu.UpdateSize();
                if ((tu.Width == width) && (tu.Height == height)) return true;
            }
            return false;
        }

        /// <summary>
        /// Default produces no intensity geometry: all three draw-data outputs are null and the
        /// stride is -1, while the ref buffers are left untouched.
        /// </summary>
        public virtual void MakeIntensityDrawData(double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight, int iVertexCols, int iVertexRows, out DrawData ddIntensity, out DrawData ddCross, out DrawData ddNodes, int iVertexCount, int iTriangleCount, out int vertexStrideSize, bool mouseInteraction, SRD.IntensitySeriesOptimization optimization, SRD.IntensityFillStyle fillStyle, SRD.ContourLineTypeXY contourLineType, SRD.SurfaceWireframeType wireframeType, bool columnFirst, bool useCrossTriangulating, bool showNodes, int toneColor, SRD.IntensityRenderingPoint[][] renderingPoints, ref object vbStaticSurface0, ref object ibStaticSurface0, ref object vbStaticSurface1, ref object ibStaticSurface1, ref object ibStaticSurfaceCross0, ref object ibStaticSurfaceCross1, ref int staticSurfaceDrawDataType, ref bool internsityGridIsTooBig)
        {
            ddIntensity = null;
            ddCross = null;
            ddNodes = null;
            vertexStrideSize = -1;
        }

        /// <summary>
        /// Default makes no pixel texture and preserves none.
        /// </summary>
        public virtual TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols, int iRows, SRD.IntensityFillStyle fillStyle, bool columnFirst, int toneColor, ref int[][] fastColorsData, ref int[,] colorData, ref float fPixelMapMinValue, ref float fPixelMapMaxValue, out TextureUVBase preserveTexture)
        {
            preserveTexture = null;
            return null;
        }

        /// <summary>
        /// Default reports texture -1, meaning no texture.
        /// </summary>
        public virtual void UpdateIntensityGridPixelTexture(DrawData drawData, out int texture, int cols, int rows)
        {
            texture = -1;
        }

        /// <summary>
        /// No-op by default for scrolling a new row into an indexed surface grid.
        /// </summary>
        public virtual void InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, ref float[] coordsWY)
        {
        }

        /// <summary>
        /// No-op by default for scrolling a new row into a triangle-list surface grid.
        /// </summary>
        public virtual void InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, int cellRow, float[] coordsAtRow, ref float[] coordsWY)
        {
        }

        /// <summary>
        /// Stores the DPI factor and awareness flag and raises m_bDPIChanged. It also mirrors both
        /// into the static WPF DpiHelper, so the last engine to call this sets the values DpiHelper
        /// holds.
        /// </summary>
        public virtual void SetDpiFactor(float dpix, float dpiy, bool DpiAware)
        {
            m_bDpiAware = DpiAware;
            m_sizeDpiFactor = new SRD.SizeFloat(dpix, dpiy);
            m_bDPIChanged = true;
            WPF.BindableCharting.DpiHelper.DpiFactorEffective = new SRD.PointFloat(dpix, dpiy);
            WPF.BindableCharting.DpiHelper.DpiAware = DpiAware;
        }

        /// <summary>
        /// Builds an open box whose axis runs along Z, with side faces at X=frontTL.X (-X),
        /// Y=frontTL.Y (+Y), X=backBR.X (+X) and Y=backBR.Y (-Y). Each face has its own four
        /// vertices, so every vertex carries the flat normal of its face, giving 16 vertices and 24
        /// triangle indices.
        /// </summary>
        public void CreateBoxTube3DVerticesPlaneXY(SRD.ZoomBoxStyle style, bool showZoomOutCross, SharpDX.Vector3 frontTL, SharpDX.Vector3 backBR, out SharpDX.Vector3[] vertices, out SharpDX.Vector3[] normals, out uint[] indices, out SharpDX.Vector3[] verticesEdge, out uint[] indicesEdge)
        {
            // Four faces with four vertices each; shared corners are duplicated so that
            // neighbouring faces keep separate normals.
            int VertexCount = 16;
            vertices = new SharpDX.Vector3[VertexCount];
            normals = new SharpDX.Vector3[VertexCount];
            // The eight box corners for the wireframe. Slots 0–3 lie at Z=backBR.Z and 4–7 at
            // Z=frontTL.Z, each in the order (TL.X,TL.Y), (BR.X,TL.Y), (BR.X,BR.Y), (TL.X,BR.Y).
            verticesEdge = new SharpDX.Vector3[8];
            indicesEdge = null;
            // The style must be In or Out. For any other value indicesEdge stays null and the edge
            // writes at the end throw. 24 indices give 12 edges, and 28 add two diagonals.
            if (style == SRD.ZoomBoxStyle.In || (style == SRD.ZoomBoxStyle.Out && !showZoomOutCross)) // no X-shape in this case
                indicesEdge = new uint[24];
            else if (style == SRD.ZoomBoxStyle.Out && showZoomOutCross) // X-shape to illustrate zoom out
                indicesEdge = new uint[28];
            // Two triangles per face times four faces gives 24 indices.
            indices = new uint[24];
            int v = 0;
            int ie = 0;
            // n marks the first vertex of the current face, whose normal the face's other three
            // vertices copy.
            int n = v;

            // Left
            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            // While the face vertices are being laid out, the corners needed for the wireframe are
            // also copied into their fixed slots in verticesEdge.
            verticesEdge[0] = vertices[v];
            normals[v++] = new SharpDX.Vector3(-1, 0, 0);

            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[4] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[3] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[7] = vertices[v];
            normals[v++] = normals[n];

            // The left face's two triangles share the diagonal 1–2.
            indices[ie++] = 0;
            indices[ie++] = 1;
            indices[ie++] = 2;
            indices[ie++] = 2;
            indices[ie++] = 1;
            indices[ie++] = 3;

            // Top
            n = v;
            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = new SharpDX.Vector3(0, 1, 0);

            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[5] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[1] = vertices[v];
            normals[v++] = normals[n];

            // Triangle indices are absolute, so each face's block starts at a multiple of 4 that
            // matches the order in which the vertices were written.
            indices[ie++] = 4;
            indices[ie++] = 5;
            indices[ie++] = 6;
            indices[ie++] = 6;
            indices[ie++] = 5;
            indices[ie++] = 7;

            // Right
            n = v;
            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = new SharpDX.Vector3(1, 0, 0);

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[2] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[6] = vertices[v];
            normals[v++] = normals[n];

            indices[ie++] = 8;
            indices[ie++] = 9;
            indices[ie++] = 10;
            indices[ie++] = 10;
            indices[ie++] = 11;
            indices[ie++] = 8;

            // Bottom
            n = v;
            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = new SharpDX.Vector3(0, -1, 0);

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            // The last vertex and index writes skip the increment because nothing is written after
            // them.
            normals[v] = normals[n];

            indices[ie++] = 12;
            indices[ie++] = 14;
            indices[ie++] = 13;
            indices[ie++] = 13;
            indices[ie++] = 14;
            indices[ie] = 15;

            // Line-list pairs: 0-1-2-3 closes the back rectangle, 4-5-6-7 closes the front one,
            // and the last four pairs join matching corners along Z.
            int ir = 0;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 5;
            indicesEdge[ir++] = 5;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 5;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 7;

            // Zoom-out cross: diagonals 4–6 and 5–7 cross the front rectangle at Z=frontTL.Z.
            if (style == SRD.ZoomBoxStyle.Out && showZoomOutCross)
            {
                indicesEdge[ir++] = 4;
                indicesEdge[ir++] = 6;
                indicesEdge[ir++] = 5;
                indicesEdge[ir] = 7;
            }
        }

        /// <summary>
        /// Same open box, but with its axis along Y. The faces are at Z=backBR.Z (+Z), X=backBR.X
        /// (+X), Z=frontTL.Z (-Z) and X=frontTL.X (-X), so the Left/Top/Right/Bottom labels below
        /// do not match the usual screen directions.
        /// </summary>
        public void CreateBoxTube3DVerticesPlaneXZ(SRD.ZoomBoxStyle style, bool showZoomOutCross, SharpDX.Vector3 frontTL, SharpDX.Vector3 backBR, out SharpDX.Vector3[] vertices, out SharpDX.Vector3[] normals, out uint[] indices, out SharpDX.Vector3[] verticesEdge, out uint[] indicesEdge)
        {
            int VertexCount = 16;
            vertices = new SharpDX.Vector3[VertexCount];
            normals = new SharpDX.Vector3[VertexCount];
            indices = new uint[24];
            verticesEdge = new SharpDX.Vector3[8];
            indicesEdge = null;
            // As in the XY version, the style must be In or Out, or indicesEdge is left null and
            // the edge writes below throw.
            if (style == SRD.ZoomBoxStyle.In || (style == SRD.ZoomBoxStyle.Out && !showZoomOutCross)) // no X-shape in this case
                indicesEdge = new uint[24];
            else if (style == SRD.ZoomBoxStyle.Out && showZoomOutCross) // X-shape to illustrate zoom out
                indicesEdge = new uint[28];
            int v = 0;
            int ie = 0;

            int n = v;
            // Left
            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            // Corner slots keep the XY layout: 0–3 at Z=backBR.Z and 4–7 at Z=frontTL.Z, in the
            // same X/Y order, so only the line list has to change.
            verticesEdge[2] = vertices[v];
            normals[v++] = new SharpDX.Vector3(0, 0, 1);

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[1] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[0] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[3] = vertices[v];
            normals[v++] = normals[n];

            indices[ie++] = 0;
            indices[ie++] = 1;
            indices[ie++] = 2;
            indices[ie++] = 2;
            indices[ie++] = 3;
            indices[ie++] = 0;

            // Top
            n = v;
            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = new SharpDX.Vector3(1, 0, 0);

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = normals[n];

            indices[ie++] = 4;
            indices[ie++] = 5;
            indices[ie++] = 6;
            indices[ie++] = 6;
            indices[ie++] = 7;
            indices[ie++] = 4;

            // Right
            n = v;
            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[4] = vertices[v];
            normals[v++] = new SharpDX.Vector3(0, 0, -1);

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[5] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[6] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[7] = vertices[v];
            normals[v++] = normals[n];

            indices[ie++] = 8;
            indices[ie++] = 9;
            indices[ie++] = 10;
            indices[ie++] = 10;
            indices[ie++] = 11;
            indices[ie++] = 8;

            // Bottom
            n = v;
            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = new SharpDX.Vector3(-1, 0, 0);

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            normals[v] = normals[n];
            indices[ie++] = 12;
            indices[ie++] = 13;
            indices[ie++] = 14;
            indices[ie++] = 14;
            indices[ie++] = 15;
            indices[ie] = 12;

            // Pairs 1-2-6-5 outline the X=backBR.X side, 0-4-7-3 outline the X=frontTL.X side, and
            // the last four pairs join them along X.
            int ir = 0;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 5;
            indicesEdge[ir++] = 5;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 5;

            // Zoom-out cross: diagonals 0–5 and 1–4 cross the rectangle at Y=frontTL.Y, which
            // holds corners 0, 1, 5 and 4.
            if (style == SRD.ZoomBoxStyle.Out && showZoomOutCross)
            {
                indicesEdge[ir++] = 0;
                indicesEdge[ir++] = 5;
                indicesEdge[ir++] = 1;
                indicesEdge[ir] = 4;
            }
        }

        /// <summary>
        /// Open box with its axis along X. The faces are at Z=frontTL.Z (normal +Z), Y=frontTL.Y
        /// (+Y), Z=backBR.Z (-Z) and Y=backBR.Y (-Y). Here slots 0–3 of verticesEdge lie at
        /// Z=frontTL.Z and 4–7 at Z=backBR.Z.
        /// </summary>
        public void CreateBoxTube3DVerticesPlaneYZ(SRD.ZoomBoxStyle style, bool showZoomOutCross, SharpDX.Vector3 frontTL, SharpDX.Vector3 backBR, out SharpDX.Vector3[] vertices, out SharpDX.Vector3[] normals, out uint[] indices, out SharpDX.Vector3[] verticesEdge, out uint[] indicesEdge)
        {
            int VertexCount = 16;
            vertices = new SharpDX.Vector3[VertexCount];
            normals = new SharpDX.Vector3[VertexCount];
            verticesEdge = new SharpDX.Vector3[8];
            indices = new uint[24];
            indicesEdge = null;
            // The style must be In or Out here as well; any other value leaves indicesEdge null
            // before the edge writes.
            if (style == SRD.ZoomBoxStyle.In || style == SRD.ZoomBoxStyle.Out && !showZoomOutCross) // no X-shape in this case
                indicesEdge = new uint[24];
            else if (style == SRD.ZoomBoxStyle.Out && showZoomOutCross) // X-shape to illustrate zoom out
                indicesEdge = new uint[28];
            int v = 0;
            int ie = 0;
            int n = v;

            // Left
            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[0] = vertices[v];
            normals[v++] = new SharpDX.Vector3(0, 0, 1);

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[3] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[2] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            verticesEdge[1] = vertices[v];
            normals[v++] = normals[n];

            // This face's triangles are 0-1-2 and 2-0-3, so they share the diagonal 0–2, unlike
            // the split used for the other faces.
            indices[ie++] = 0;
            indices[ie++] = 1;
            indices[ie++] = 2;
            indices[ie++] = 2;
            indices[ie++] = 0;
            indices[ie++] = 3;

            // Top
            n = v;
            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = new SharpDX.Vector3(0, 1, 0);

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            indices[ie++] = 4;
            indices[ie++] = 5;
            indices[ie++] = 6;
            indices[ie++] = 6;
            indices[ie++] = 7;
            indices[ie++] = 4;

            // Right
            n = v;
            vertices[v].X = frontTL.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[4] = vertices[v];
            normals[v++] = new SharpDX.Vector3(0, 0, -1);

            vertices[v].X = backBR.X;
            vertices[v].Y = frontTL.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[5] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[6] = vertices[v];
            normals[v++] = normals[n];

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            verticesEdge[7] = vertices[v];
            normals[v++] = normals[n];

            indices[ie++] = 8;
            indices[ie++] = 9;
            indices[ie++] = 10;
            indices[ie++] = 10;
            indices[ie++] = 11;
            indices[ie++] = 8;

            // Bottom
            n = v;
            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            normals[v++] = new SharpDX.Vector3(0, -1, 0);

            vertices[v].X = frontTL.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = backBR.Z;
            normals[v++] = normals[n];

            vertices[v].X = backBR.X;
            vertices[v].Y = backBR.Y;
            vertices[v].Z = frontTL.Z;
            normals[v] = normals[n];

            // Bottom face triangles 12-13-14 and 12-14-15 share the diagonal 12–14.
            indices[ie++] = 12;
            indices[ie++] = 13;
            indices[ie++] = 14;
            indices[ie++] = 12;
            indices[ie++] = 14;
            indices[ie] = 15;

            // This uses the same line list as the XZ version. With this corner layout it outlines
            // the X=backBR.X and X=frontTL.X sides and joins them along X.
            int ir = 0;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 5;
            indicesEdge[ir++] = 5;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 0;
            indicesEdge[ir++] = 1;
            indicesEdge[ir++] = 3;
            indicesEdge[ir++] = 2;
            indicesEdge[ir++] = 7;
            indicesEdge[ir++] = 6;
            indicesEdge[ir++] = 4;
            indicesEdge[ir++] = 5;

            // Zoom-out cross: diagonals 0–7 and 4–3 cross the rectangle at X=frontTL.X, which
            // holds corners 0, 3, 7 and 4.
            if (style == SRD.ZoomBoxStyle.Out && showZoomOutCross)
            {
                indicesEdge[ir++] = 0;
                indicesEdge[ir++] = 7;
                indicesEdge[ir++] = 4;
                indicesEdge[ir] = 3;
            }
        }

        #region Converts
        /// <summary>
        /// Flattens a 2D array with the second index outermost, so array[x,y] lands at y*sx+x.
        /// Example: for a 2×3 array, array[1,2] goes to index 5.
        /// </summary>
        public static T[] Convert2DArrayTo1D<T>(T[,] array) where T : struct
        {
            int sx = array.GetLength(0);
            // An empty dimension returns null rather than an empty array, so callers must check
            // for null.
            if (sx == 0) return null;
            int sy = array.GetLength(1);
            if (sy == 0) return null;
            T[] result = new T[sx * sy];
            int idx = 0;
            for (int y = 0; y < sy; y++)
            {
                for (int x = 0; x < sx; x++)
                {
                    result[idx++] = array[x, y];
                }
            }
            return result;
        }
        #endregion
    }
}
