using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using SharpDX;
using System;
using System.ComponentModel;

namespace ElvaRo.RenderingEngine
{
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        /// <summary>
        /// Before the exact test, each vertex is pushed fLineSelectWeight away from the triangle's
        /// centroid on every axis independently, which widens the area that counts as a hit. Zero
        /// skips this step, and a negative value moves the vertices toward the centroid instead.
        /// The vertices are structs passed by value, so the caller's values stay unchanged.
        /// </summary>
        public static bool RayIntersectsTriangle(SharpDX.Vector3 p0, SharpDX.Vector3 p1, SharpDX.Vector3 p2, SharpDX.Vector3 rayPosition, float fLineSelectWeight)
        {
            if (fLineSelectWeight != 0)
            {
                SharpDX.Vector3 center = new Vector3();

                center.X = (p0.X + p1.X + p2.X) / 3.0f;
                center.Y = (p0.Y + p1.Y + p2.Y) / 3.0f;
                center.Z = (p0.Z + p1.Z + p2.Z) / 3.0f;

                // A coordinate equal to the centroid's counts as not below it and moves in the +
                // direction. Example: (0,0,0), (3,0,0), (0,3,0) with weight 0.5 has centroid
                // (1,1,0) and becomes (-0.5,-0.5,0.5), (3.5,-0.5,0.5), (-0.5,3.5,0.5). Every Z
                // moves up because all of them equal the centroid's Z.
                if (p0.X < center.X)
                {
                    p0.X -= fLineSelectWeight;
                }
                else
                {
                    p0.X += fLineSelectWeight;
                }

                if (p0.Y < center.Y)
                {
                    p0.Y -= fLineSelectWeight;
                }
                else
                {
                    p0.Y += fLineSelectWeight;
                }

                if (p0.Z < center.Z)
                {
                    p0.Z -= fLineSelectWeight;
                }
                else
                {
                    p0.Z += fLineSelectWeight;
                }

                if (p1.X < center.X)
                {
                    p1.X -= fLineSelectWeight;
                }
                else
                {
                    p1.X += fLineSelectWeight;
                }

                if (p1.Y < center.Y)
                {
                    p1.Y -= fLineSelectWeight;
                }
                else
                {
                    p1.Y += fLineSelectWeight;
                }

                if (p1.Z < center.Z)
                {
                    p1.Z -= fLineSelectWeight;
                }
                else
                {
                    p1.Z += fLineSelectWeight;
                }
            
                if (p2.X < center.X)
                {
                    p2.X -= fLineSelectWeight;
                }
                else
                {
                    p2.X += fLineSelectWeight;
                }

                if (p2.Y < center.Y)
                {
                    p2.Y -= fLineSelectWeight;
                }
                else
                {
                    p2.Y += fLineSelectWeight;
                }

                if (p2.Z < center.Z)
                {
                    p2.Z -= fLineSelectWeight;
                }
                else
                {
                    p2.Z += fLineSelectWeight;
                }
            }

            return RayIntersectsTriangle(p0, p1, p2, rayPosition);
        }

        /// <summary>
        /// The default returns null.
        /// </summary>
        public virtual ISurface CreateSurface(ISurface oHLSurface, ColorRD color, double sizePixels)
        {
            return null;
        }

        public virtual ISurface CreateSurface(SurfaceVertex[][] arrayPointsFront, int nPointsRow, int nPointsColumn, EdgeColorsType edgeColorsType, ColorRD color, float fSize, 
            ChartType3D chartType, int nSliceIndex, SlicePlane slicePlane)
        {
            return null;
        }

        public virtual void ComputeVisibility(object ch, int[][] ppnHLSize, int nHLSize, int nFrames, bool bNewSeries, int[,] pnColoringIndex)
        {
        }

        /// <summary>
        /// Returns true only when an element cached for frameIndex exists and matches both the row
        /// and the column count. A negative index or a missing element gives false.
        /// </summary>
        public virtual bool IsStillValid(int frameIndex, int nNumberOfRows, int nNumberOfColumns)
        {
            if (frameIndex < 0)
            {
                return false;
            }

            FontCacheElement cachedElement = rbhoj.GetElement(frameIndex);

            if (cachedElement != null)
            {
                // An element with 0 rows and 0 columns gets Init() first, and the comparison uses
                // its counts as they stand after that call.
                if (cachedElement.nRowCount == 0 && cachedElement.nColumnCount == 0)
                {
                    cachedElement.Init();
                }

                if (cachedElement.nRowCount == nNumberOfRows && cachedElement.nColumnCount == nNumberOfColumns)
                {
                    return true;
                }
            }

            return false; ;
        }

        /// <summary>
        /// The default assigns null to all three surfaces and -1 to nContourCount, and leaves every
        /// ref argument untouched.
        /// </summary>
        public virtual void CreateSurfaceAndCellContour(double dRangeMin, double dRangeMax, bool bUseRange, int nLevels, float fWidth, float fHeight,
            int nRows, int nColumns, out ISurface surface, out ISurface surfaceContour, out ISurface surfaceCell, int nHLSize, int nFrames,
            out int nContourCount, bool bVisible, SurfaceFillStyle fillStyle, SurfaceColoring coloring, SurfaceShading shading,
            EdgeColorsType edgeColorsType, bool bContourVisible, bool bWireframeVisible, bool bTransparent, int nSliceIndex,
            SurfaceVertex[][] arrayPointsFront,
            ref object vertices, ref object vertices2, ref object vertices3, ref object indices, ref object indices2,
            ref object indices3, ref int indicesLength, ref bool bNewSeries)
        {
            surface = null;
            surfaceContour = null;
            surfaceCell = null;
            nContourCount = -1;
        }

        /// <summary>
        /// The default returns null and sets cachedElement to null.
        /// </summary>
        public virtual FontCacheElement CreateTransparentSurface(int nHLSize, int nFrames, int nSliceFrames,
            SurfaceColoring coloring, bool bNewSeries, int nSliceIndex,
            ref int[][] dim2dArrayOfPointIndex, ref int[,] ColoringIndexOld,
            ref float fEdgeCoordinateX, ref float fEdgeCoordinateY, out FontCacheElement cachedElement)
        {
            cachedElement = null;
            return null;
        }

        /// <summary>
        /// The default reports indicesLength as -1.
        /// </summary>
        public virtual void UpdateSurface(ISurface surface, out int indicesLength, int nHLSize, int nFrames)
        {
            indicesLength = -1;
        }

        public virtual void UpdateTransparentSurface(ISurface surface, int nHLSize, int nFrames, int nSliceFrames, bool bNewSeries,
            bool bUpdateColors, ref float[] vertexColors)
        {
        }

        public virtual void UpdateTransparentSurfaceColors(ISurface surface, int nHLSize, int nFrames, int nSliceFrames, bool bNewSeries,
            bool bUpdateColors, int nColorLength, float[] colors, ref float[] rawData)
        {
            return;
        }

        /// <summary>
        /// Stores the scale on this engine and also in the static DpiHelper fields. The static
        /// values are shared by every reader of DpiHelper, so the last caller sets them.
        /// m_bDPIChanged is set to true here.
        /// </summary>
        public virtual void UpdateDPI(float nScaleHorizontal, float nScaleVertical, bool bDpiAware)
        {
            m_bDpiAware = bDpiAware;
            m_sizeDpiFactor = new ElvaRo.RenderingDefinitions.SizeFloat(nScaleHorizontal, nScaleVertical);
            m_bDPIChanged = true;
            ElvaRo.WPF.Charting.DpiHelper.m_ptScale = new PointFloat(nScaleHorizontal, nScaleVertical);
            ElvaRo.WPF.Charting.DpiHelper.DpiAware = bDpiAware;
        }

        /// <summary>
        /// Returns a DPI value per axis, not a scale factor. A zero handle falls back to the
        /// process main window, and if there is none, the desktop values read through rbicx and
        /// rbicz are returned. Otherwise the value stays 96 unless GetDpiForWindow is found in
        /// User32, and both axes get the same value.
        /// </summary>
        public static ElvaRo.RenderingDefinitions.PointFloat GetDPIScale(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
                hWnd = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

            if (hWnd == IntPtr.Zero)
            {
                // failed to locate window-handle, assume generic scaling according to desktop
                IntPtr hDC = rbicx(hWnd);
                int dpiX = ((IntPtr)rbicz(hDC, 88)).ToInt32();
                int dpiY = ((IntPtr)rbicz(hDC, 90)).ToInt32();
                rbicy(IntPtr.Zero, hDC);

                return new PointFloat(dpiX, dpiY);

            }

            float dpiReal;

            dpiReal = 96f;
            // The library and function pointers are cached in static fields, so once found they
            // are reused. A failed lookup is tried again on the next call.
            if (m_pToLibraryUser32 == IntPtr.Zero) m_pToLibraryUser32 = rbida("User32.dll");

            if (m_pToLibraryUser32 != IntPtr.Zero)
            {
                if (m_pToGetDpiForWindow == IntPtr.Zero) m_pToGetDpiForWindow = rbidb(m_pToLibraryUser32, "GetDpiForWindow");

                if (m_pToGetDpiForWindow != IntPtr.Zero)
                {
                    dpiReal = (float)rbidd(hWnd);
                }
            }
            
            return new PointFloat(dpiReal, dpiReal);
        }

        /// <summary>
        /// Builds an axis-frame box between point1 and point2 with four faces only, the two X faces
        /// and the two Y faces, so the box is open along Z. Each face has its own four vertices, 16
        /// in all, so that it can carry its own flat normal. indices hold 2 triangles per face, 24
        /// in all. positionAndTx holds the 8 distinct corners, and lineIndices index into
        /// positionAndTx, not into position.
        /// </summary>
        public void GetBoxVertices(WPF.Charting.T3DAxesMode axesMode, bool isBackWallFloorEnabled, Vector3 point1, Vector3 point2, out SharpDX.Vector3[] position, out SharpDX.Vector3[] normal, out uint[] indices,
            out SharpDX.Vector3[] positionAndTx, out uint[] lineIndices)
        {
            int size = 16;
            position = new SharpDX.Vector3[size];
            normal = new SharpDX.Vector3[size];
            positionAndTx = new SharpDX.Vector3[8];
            lineIndices = null;
            // The 12 box edges need 24 entries. Box with the back wall and floor adds two
            // diagonals, for 28 entries. For any other mode the array stays null.
            if (axesMode == T3DAxesMode.Line || (axesMode == T3DAxesMode.Box & !isBackWallFloorEnabled))
            {
                lineIndices = new uint[(4 * 4) + (4 * 2)];
            }
            else if (axesMode == T3DAxesMode.Box & isBackWallFloorEnabled)
            {
                lineIndices = new uint[(4 * 4) + (4 * 2) + (4 * 1)];
            }

            indices = new uint[6 * 4];

            int n = 0;
            int i = 0;

            // Corner layout used by lineIndices: 0..3 are the Z = point2.Z corners in the order
            // (x1,y1), (x2,y1), (x2,y2), (x1,y2). 4..7 are the same corners at Z = point1.Z, so
            // corner k+4 lies behind corner k.
            int sn = n;

            //1
            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            positionAndTx[0] = position[n];
            normal[n++] = new SharpDX.Vector3(-1f, 0, 0);

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            positionAndTx[4] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            positionAndTx[3] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            positionAndTx[7] = position[n];
            normal[n++] = normal[sn];

            indices[i++] = (uint)(0);
            indices[i++] = (uint)(1);
            indices[i++] = (uint)(2);

            indices[i++] = (uint)(2);
            indices[i++] = (uint)(1);
            indices[i++] = (uint)(3);

            //2
            sn = n;

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            normal[n++] = new SharpDX.Vector3(0, 1f, 0);

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            positionAndTx[5] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            positionAndTx[1] = position[n];
            normal[n++] = normal[sn];

            indices[i++] = (uint)(4);
            indices[i++] = (uint)(5);
            indices[i++] = (uint)(6);

            indices[i++] = (uint)(6);
            indices[i++] = (uint)(5);
            indices[i++] = (uint)(7);

            //3
            sn = n;

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            normal[n++] = new SharpDX.Vector3(1f, 0, 0);

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            positionAndTx[2] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            positionAndTx[6] = position[n];
            normal[n++] = normal[sn];

            indices[i++] = (uint)(8);
            indices[i++] = (uint)(9);
            indices[i++] = (uint)(10);

            indices[i++] = (uint)(10);
            indices[i++] = (uint)(11);
            indices[i++] = (uint)(8);

            //4
            sn = n;

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            normal[n++] = new SharpDX.Vector3(0, -1f, 0);

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            // The last vertex does not advance n and the last index does not advance i, since both
            // arrays are full at that point.
            normal[n] = normal[sn];

            indices[i++] = (uint)(12);
            indices[i++] = (uint)(14);
            indices[i++] = (uint)(13);

            indices[i++] = (uint)(13);
            indices[i++] = (uint)(14);
            indices[i] = (uint)(15);

            if (lineIndices == null)
            {
                return;
            }

            // 0-1-2-3 and 4-5-6-7 form the two Z rings, then four edges join each corner k to
            // corner k+4.
            i = 0;

            // Lines

            lineIndices[i++] = 0;
            lineIndices[i++] = 1;

            lineIndices[i++] = 1;
            lineIndices[i++] = 2;

            lineIndices[i++] = 2;
            lineIndices[i++] = 3;

            lineIndices[i++] = 3;
            lineIndices[i++] = 0;

            lineIndices[i++] = 4;
            lineIndices[i++] = 5;

            lineIndices[i++] = 5;
            lineIndices[i++] = 6;

            lineIndices[i++] = 6;
            lineIndices[i++] = 7;

            lineIndices[i++] = 7;
            lineIndices[i++] = 4;

            lineIndices[i++] = 0;
            lineIndices[i++] = 4;

            lineIndices[i++] = 1;
            lineIndices[i++] = 5;

            lineIndices[i++] = 2;
            lineIndices[i++] = 6;

            lineIndices[i++] = 3;
            lineIndices[i++] = 7;

            // The two diagonals 4-6 and 5-7 cross the Z = point1.Z face.
            if (axesMode == T3DAxesMode.Box & isBackWallFloorEnabled)
            {
                lineIndices[i++] = 4;
                lineIndices[i++] = 6;

                lineIndices[i++] = 5;
                lineIndices[i++] = 7;
            }
        }

        /// <summary>
        /// Same outputs and the same corner layout as GetBoxVertices, but the faces are the two Z
        /// faces and the two X faces, so this box is open along Y.
        /// </summary>
        public void GetBoxVerticesZ(WPF.Charting.T3DAxesMode axesMode, bool isBackWallFloorEnabled, Vector3 point1, Vector3 point2, out SharpDX.Vector3[] position, out SharpDX.Vector3[] normal, out uint[] indices,
            out SharpDX.Vector3[] positionAndTx, out uint[] lineIndices)
        {
            int size = 16;
            position = new SharpDX.Vector3[size];
            normal = new SharpDX.Vector3[size];
            indices = new uint[6 * 4];
            positionAndTx = new SharpDX.Vector3[8];

            lineIndices = null;
            if (axesMode == T3DAxesMode.Line || (axesMode == T3DAxesMode.Box & !isBackWallFloorEnabled))
            {
                lineIndices = new uint[(4 * 4) + (4 * 2)];
            }
            else if (axesMode == T3DAxesMode.Box & isBackWallFloorEnabled)
            {
                lineIndices = new uint[(4 * 4) + (4 * 2) + (4 * 1)];
            }

            int n = 0;
            int i = 0;

            //1
            int sn = n;
            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            positionAndTx[2] = position[n];
            normal[n++] = new SharpDX.Vector3(0, 0, 1f);

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            positionAndTx[1] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            positionAndTx[0] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            positionAndTx[3] = position[n];
            normal[n++] = normal[sn];

            indices[i++] = (uint)(0);
            indices[i++] = (uint)(1);
            indices[i++] = (uint)(2);

            indices[i++] = (uint)(2);
            indices[i++] = (uint)(3);
            indices[i++] = (uint)(0);

            //2
            sn = n;

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            normal[n++] = new SharpDX.Vector3(1f, 0, 0);

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            normal[n++] = normal[sn];

            indices[i++] = (uint)(4);
            indices[i++] = (uint)(5);
            indices[i++] = (uint)(6);

            indices[i++] = (uint)(6);
            indices[i++] = (uint)(7);
            indices[i++] = (uint)(4);

            //3
            sn = n;

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            positionAndTx[4] = position[n];
            normal[n++] = new SharpDX.Vector3(0, 0, -1f);

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            positionAndTx[5] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            positionAndTx[6] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            positionAndTx[7] = position[n];
            normal[n++] = normal[sn];

            indices[i++] = (uint)(8);
            indices[i++] = (uint)(9);
            indices[i++] = (uint)(10);

            indices[i++] = (uint)(10);
            indices[i++] = (uint)(11);
            indices[i++] = (uint)(8);

            //4
            sn = n;

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            normal[n++] = new SharpDX.Vector3(-1f, 0, 0);

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            normal[n] = normal[sn];

            indices[i++] = (uint)(12);
            indices[i++] = (uint)(13);
            indices[i++] = (uint)(14);

            indices[i++] = (uint)(14);
            indices[i++] = (uint)(15);
            indices[i] = (uint)(12);

            if (lineIndices == null)
            {
                return;
            }

            // Here the rings are the X = point2.X face (1,2,6,5) and the X = point1.X face
            // (0,4,7,3). The edges 0-1, 3-2, 7-6 and 4-5 run along X.
            i = 0;

            // Lines
            lineIndices[i++] = 1;
            lineIndices[i++] = 2;

            lineIndices[i++] = 2;
            lineIndices[i++] = 6;

            lineIndices[i++] = 6;
            lineIndices[i++] = 5;

            lineIndices[i++] = 5;
            lineIndices[i++] = 1;

            lineIndices[i++] = 0;
            lineIndices[i++] = 4;

            lineIndices[i++] = 4;
            lineIndices[i++] = 7;

            lineIndices[i++] = 7;
            lineIndices[i++] = 3;

            lineIndices[i++] = 3;
            lineIndices[i++] = 0;

            lineIndices[i++] = 0;
            lineIndices[i++] = 1;

            lineIndices[i++] = 3;
            lineIndices[i++] = 2;

            lineIndices[i++] = 7;
            lineIndices[i++] = 6;

            lineIndices[i++] = 4;
            lineIndices[i++] = 5;

            // Diagonals 0-5 and 1-4 cross the Y = point1.Y face.
            if (axesMode == T3DAxesMode.Box & isBackWallFloorEnabled)
            {
                lineIndices[i++] = 0;
                lineIndices[i++] = 5;

                lineIndices[i++] = 1;
                lineIndices[i++] = 4;
            }
        }

        /// <summary>
        /// The faces are the two Z faces and the two Y faces, so this box is open along X. The
        /// corner layout differs from the other two methods: 0..3 are the Z = point1.Z corners
        /// (x1,y1), (x2,y1), (x2,y2), (x1,y2), and 4..7 are the Z = point2.Z corners. positionAndTx
        /// therefore cannot be swapped between the three methods.
        /// </summary>
        public void GetBoxVerticesX(WPF.Charting.T3DAxesMode axesMode, bool isBackWallFloorEnabled, Vector3 point1, Vector3 point2, out SharpDX.Vector3[] position, out SharpDX.Vector3[] normal, out uint[] indices,
            out SharpDX.Vector3[] positionAndTx, out uint[] lineIndices)
        {
            int size = 16;
            position = new SharpDX.Vector3[size];
            normal = new SharpDX.Vector3[size];
            indices = new uint[6 * 4];
            positionAndTx = new SharpDX.Vector3[8];

            lineIndices = null;
            if (axesMode == T3DAxesMode.Line || (axesMode == T3DAxesMode.Box & !isBackWallFloorEnabled))
            {
                lineIndices = new uint[(4 * 4) + (4 * 2)];
            }
            else if (axesMode == T3DAxesMode.Box & isBackWallFloorEnabled)
            {
                lineIndices = new uint[(4 * 4) + (4 * 2) + (4 * 1)];
            }

            int n = 0;
            int i = 0;

            // 1
            int sn = n;

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            positionAndTx[0] = position[n];
            normal[n++] = new SharpDX.Vector3(0, 0, 1f);

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            positionAndTx[3] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            positionAndTx[2] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            positionAndTx[1] = position[n];
            normal[n++] = normal[sn];

            indices[i++] = (uint)(0);
            indices[i++] = (uint)(1);
            indices[i++] = (uint)(2);

            indices[i++] = (uint)(2);
            indices[i++] = (uint)(0);
            indices[i++] = (uint)(3);

            sn = n;

            // 2
            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            normal[n++] = new SharpDX.Vector3(0, 1f, 0);

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point1.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            indices[i++] = (uint)(4);
            indices[i++] = (uint)(5);
            indices[i++] = (uint)(6);

            indices[i++] = (uint)(6);
            indices[i++] = (uint)(7);
            indices[i++] = (uint)(4);

            // 3
            sn = n;

            position[n].X = point1.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            positionAndTx[4] = position[n];
            normal[n++] = new SharpDX.Vector3(0f, 0, -1f);

            position[n].X = point2.X;
            position[n].Y = point1.Y;
            position[n].Z = point2.Z;
            positionAndTx[5] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            positionAndTx[6] = position[n];
            normal[n++] = normal[sn];

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            positionAndTx[7] = position[n];
            normal[n++] = normal[sn];

            indices[i++] = (uint)(8);
            indices[i++] = (uint)(9);
            indices[i++] = (uint)(10);

            indices[i++] = (uint)(10);
            indices[i++] = (uint)(11);
            indices[i++] = (uint)(8);

            // 4
            sn = n;

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            normal[n++] = new SharpDX.Vector3(0, -1f, 0);

            position[n].X = point1.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point2.Z;
            normal[n++] = normal[sn];

            position[n].X = point2.X;
            position[n].Y = point2.Y;
            position[n].Z = point1.Z;
            normal[n] = normal[sn];

            indices[i++] = (uint)(12);
            indices[i++] = (uint)(13);
            indices[i++] = (uint)(14);

            indices[i++] = (uint)(12);
            indices[i++] = (uint)(14);
            indices[i] = (uint)(15);

            if (lineIndices == null)
            {
                return;
            }

            i = 0;

            // Lines
            lineIndices[i++] = 1;
            lineIndices[i++] = 2;

            lineIndices[i++] = 2;
            lineIndices[i++] = 6;

            lineIndices[i++] = 6;
            lineIndices[i++] = 5;

            lineIndices[i++] = 5;
            lineIndices[i++] = 1;

            lineIndices[i++] = 0;
            lineIndices[i++] = 4;

            lineIndices[i++] = 4;
            lineIndices[i++] = 7;

            lineIndices[i++] = 7;
            lineIndices[i++] = 3;

            lineIndices[i++] = 3;
            lineIndices[i++] = 0;

            lineIndices[i++] = 0;
            lineIndices[i++] = 1;

            lineIndices[i++] = 3;
            lineIndices[i++] = 2;

            lineIndices[i++] = 7;
            lineIndices[i++] = 6;

            lineIndices[i++] = 4;
            lineIndices[i++] = 5;

            // Diagonals 0-7 and 4-3 cross the X = point1.X face.
            if (axesMode == T3DAxesMode.Box & isBackWallFloorEnabled)
            {
                lineIndices[i++] = 0;
                lineIndices[i++] = 7;

                lineIndices[i++] = 4;
                lineIndices[i++] = 3;
            }
        }

        /// <summary>
        /// Flattens with the first index varying fastest: result[y * width + x] = arr[x, y], where
        /// width = arr.GetLength(0). Example: a 2x3 array gives arr[0,0], arr[1,0], arr[0,1],
        /// arr[1,1], arr[0,2], arr[1,2]. Either dimension being zero returns null, not an empty
        /// array.
        /// </summary>
        public static T[] Encode2DTo1D<T>(T[,] arr) where T : struct
        {
            int nSizeX = arr.GetLength(0);
            if (nSizeX == 0)
            {
                return null;
            }

            int nSizeY = arr.GetLength(1);
            if (nSizeY == 0)
            {
                return null;
            }

            T[] array1D = new T[nSizeX * nSizeY];

            int i = 0;
            for (int y = 0; y < nSizeY; y++)
            {
                for (int x = 0; x < nSizeX; x++)
                {
                    array1D[i] = arr[x, y];
                    i++;
                }
            }

            return array1D;
        }

        /// <summary>
        /// Ray/triangle test in the Möller–Trumbore form. It accepts hits from either side of the
        /// triangle, because the determinant test is two-sided. It rejects rays within 1e-6 of
        /// parallel to the plane, hits outside the triangle and hits behind the ray origin. On
        /// false, distance is 0 and barycentric is all zero.
        /// </summary>
        public static bool RayIntersectsTriangle(ref Ray ray, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out float distance, out Vector3 barycentric)
        {
            barycentric = new Vector3();

            // Find vectors for two edges sharing vertex/point 0
            SharpDX.Vector3 edge1 = new Vector3();
            edge1.X = vertex2.X - vertex1.X;
            edge1.Y = vertex2.Y - vertex1.Y;
            edge1.Z = vertex2.Z - vertex1.Z;

            SharpDX.Vector3 edge2 = new Vector3();
            edge2.X = vertex3.X - vertex1.X;
            edge2.Y = vertex3.Y - vertex1.Y;
            edge2.Z = vertex3.Z - vertex1.Z;

            // Begin calculating determinant - also used to calculate U parameter
            SharpDX.Vector3 direction = ray.Direction;
            // The direction is normalised on a local copy, so the ray passed by ref is not
            // changed, and the returned distance is in world units whatever the length of
            // ray.Direction. Example: direction (0,0,2) with a hit 3 units away gives distance 3,
            // not 1.5.
            direction.Normalize();

            SharpDX.Vector3 p = new Vector3();
            p.X = (direction.Y * edge2.Z) - (direction.Z * edge2.Y);
            p.Y = (direction.Z * edge2.X) - (direction.X * edge2.Z);
            p.Z = (direction.X * edge2.Y) - (direction.Y * edge2.X);

            // If determinant is near zero, ray lies in plane of triangle
            float fDeterminant;
            const float fEpsilon = 0.000001f;

            fDeterminant = edge1.X * p.X + edge1.Y * p.Y + edge1.Z * p.Z;
            

            if (fDeterminant > -fEpsilon && fDeterminant < fEpsilon)
            {
                distance = 0;
                return false;
            }

            float fInvDeterminant = 1.0f / fDeterminant;

            // Calculate distance from vertex 0 to ray origin
            SharpDX.Vector3 T = new Vector3();
            T.X = ray.Position.X - vertex1.X;
            T.Y = ray.Position.Y - vertex1.Y;
            T.Z = ray.Position.Z - vertex1.Z;

            // Calculate U parameter and test bound
            float u = T.X * p.X + T.Y * p.Y + T.Z * p.Z;
            u *= fInvDeterminant;

            if (u < 0.0 || u > 1.0)
            {
                distance = 0;
                return false;
            }

            // Prepare to test V parameter
            SharpDX.Vector3 Q = new Vector3();
            Q.X = (T.Y * edge1.Z) - (T.Z * edge1.Y);
            Q.Y = (T.Z * edge1.X) - (T.X * edge1.Z);
            Q.Z = (T.X * edge1.Y) - (T.Y * edge1.X);

            // Calculate V parameter and test bound
            float v = (direction.X * Q.X) + (direction.Y * Q.Y) + (direction.Z * Q.Z);
            v *= fInvDeterminant;

            if (v < 0 || u + v > 1.0)
            {
                distance = 0;
                return false;
            }

            // Calculate t, ray intersects triangle
            float t = (edge2.X * Q.X) + (edge2.Y * Q.Y) + (edge2.Z * Q.Z);
            t *= fInvDeterminant;

            // Negative t is ray intersection but which is opposite from the ray direction
            if (t < 0)
            {
                distance = 0;
                return false;
            }

            // X holds the determinant, not a weight. Y and Z are u and v, the weights of vertex2
            // and vertex3, so vertex1's weight is 1 - u - v.
            barycentric = new SharpDX.Vector3(fDeterminant, u, v);
            distance = t;
            return true;
        }

        /// <summary>
        /// Rounds half away from zero: 2.5 gives 3, -2.5 gives -3, and -2.4 gives -2. Values beyond
        /// the int range clamp to int.MaxValue or int.MinValue.
        /// </summary>
        [Description("Convert float value to nearest integer. The fast way.")]
        public static unsafe int Float2IntFast(float value)
        {
            if (value > int.MaxValue)
                return int.MaxValue;
            else if (value < int.MinValue)
                return int.MinValue;
            else
            {
                if (value < 0)
                {
                    // The cast truncates toward zero, so negative values subtract 0.5 where
                    // positive ones add it.
                    return (int)((double)value - 0.5);
                }
                else
                {
                    return (int)(value + 0.5);
                }
            }
        }
        
        /// <summary>
        /// Downsamples by ResolutionDivider and blurs in one pass. Each output pixel is a weighted
        /// mean of the (2*BlurRadius+1)² source window around a source pixel whose column and row
        /// are both multiples of the divider. The centre pixel weighs ActualPixelWeight and its
        /// neighbours weigh 1. Window cells outside the image are left out. Source pixels are read
        /// as 4 bytes each using the input's stride, and the output is packed with a stride of
        /// newWidth*4.
        /// </summary>
        public static unsafe ElvaRo.WPF.Charting.BitmapData Blur(ElvaRo.WPF.Charting.BitmapData dataInput, 
            ElvaRo.WPF.Charting.BitmapAntialiasOptions antialiasingOptions)
        {
            if (dataInput == null)
            {
                return null;
            }

            // With no options the input object itself is returned unchanged, whereas the invalid
            // divider, size and weight checks below return null.
            if (antialiasingOptions == null)
            {
                return dataInput;
            }

            int weightPixel = antialiasingOptions.ActualPixelWeight;
            int nDivider = antialiasingOptions.ResolutionDivider;
            int blurRadius = antialiasingOptions.BlurRadius;

            int a;
            int r;
            int g;
            int b;
            int j = 0;

            if (nDivider <= 0)
            { 
                return null; 
            }                

            ElvaRo.RenderingDefinitions.SizeFloat sizeBitmap = new ElvaRo.RenderingDefinitions.SizeFloat();
            sizeBitmap = dataInput.GetSize();

            int fullWidth = (int)sizeBitmap.Width;
            int fullHeight = (int)sizeBitmap.Height;

            if (fullWidth == 0 || fullHeight == 0)
            {
                return null;
            }

            if (weightPixel <= 0)
            {
                return null;
            }

            int nCurrentPixel = 0;
            int x = 0;
            int y = 0;

            int m = 0;
            int n = 0;

            int s;
            int weight;
            int totalLenghtStrided = 0;
            int source, destination;

            // Output size rounds down. Example: a 5x3 source with divider 2 gives 2x1, and the
            // extra sampled column m = 4 and row n = 2 are dropped by the bounds check when
            // writing.
            int newHeight = fullHeight / nDivider;
            int newWidth = fullWidth / nDivider;
            int newPixelCount = fullWidth * fullHeight * 4;

            byte[] dataOutput = dataInput.GetBuffer(false);

            byte[] dataFinal = null;
            
            // If the source is smaller than the divider in either direction, this array is empty,
            // taking &dataFinal[0] below throws, and the outer catch returns null.
            dataFinal = new byte[newWidth * 4 * newHeight];

            s = 0;

            totalLenghtStrided = newWidth * 4;
            int totalIndex = totalLenghtStrided * newHeight;

            try
            {
                fixed (byte* pSourcePixel = &dataOutput[0])
                {
                    fixed (byte* pTargetPixel = &dataFinal[0])
                    {
                        int nStride = dataInput.GetStride();

                        for (n = 0; n < fullHeight; n++)
                        {
                            j = 0;
                                      
                            for (m = 0; m < fullWidth; m++)
                            {
                                b = 0;
                                r = 0;
                                g = 0;
                                a = 0;

                                nCurrentPixel = 0;

                                // Only sampled pixels produce output. j counts sampled columns in
                                // the current row and s counts sampled rows, and together they
                                // give the output coordinates.
                                if ( (m % nDivider == 0) && (n % nDivider == 0))
                                {
                                    for (y = n - blurRadius; y <= n + blurRadius; y++)
                                    {
                                        for (x = m - blurRadius; x <= m + blurRadius; x++)
                                        {
                                            if (x >= 0 && x <= fullWidth - 1 && y >= 0 && y <= fullHeight - 1)
                                            {
                                                // Example with divider 2, radius 1 and centre weight
                                                // 4: an interior window sums 8 neighbours at weight
                                                // 1 plus the centre at 4, so each channel is divided
                                                // by 12. At a corner only 3 neighbours are in range
                                                // and the divisor is 7.
                                                weight = 1;

                                                if (x == m && y == n)
                                                {
                                                    weight = weightPixel;
                                                }
                                                
                                                // Channel calculations are done separately for clarity
                                                b += weight * pSourcePixel[y * nStride + x * 4];
                                                // The names b, r, g and a do not affect the result.
                                                // Each sum is written back to the same byte offset
                                                // it was read from, so any 4-byte channel order
                                                // passes through.
                                                r += weight * pSourcePixel[y * nStride + x * 4 + 1];
                                                g += weight * pSourcePixel[y * nStride + x * 4 + 2];
                                                a += weight * pSourcePixel[y * nStride + x * 4 + 3];
                                                nCurrentPixel += weight;
                                            }
                                        }
                                    }

                                    if (nCurrentPixel == 0)
                                    {
                                        destination = s * totalLenghtStrided + j * 4;
                                        source = n * nStride + m * 4;

                                        if (destination < totalIndex - 4 && source < newPixelCount)
                                        {
                                            *(int*)(pTargetPixel + destination) = *(int*)(pSourcePixel + source);
                                        }
                                    }
                                    else
                                    {
                                        destination = s * totalLenghtStrided + j * 4;
                                     
                                        try
                                        {
                                            // Skips the sampled columns and rows beyond newWidth
                                            // and newHeight that appear when the source size is
                                            // not a multiple of the divider.
                                            if (destination < (totalIndex - 3) 
                                                && s < newHeight 
                                                && j < newWidth)
                                            {
                                                // Integer division truncates, so the mean rounds
                                                // down. A weighted sum of 1199 over 12 gives 99.
                                                pTargetPixel[destination] = (byte)(b / nCurrentPixel);
                                                pTargetPixel[destination + 1] = (byte)(r / nCurrentPixel);
                                                pTargetPixel[destination + 2] = (byte)(g / nCurrentPixel);
                                                pTargetPixel[destination + 3] = (byte)(a / nCurrentPixel);
                                            }


                                        }
                                        catch (Exception)
                                        { }
                                    }
                                        
                                    if (m % nDivider == 0)
                                    {
                                        j++;
                                    }
                                }
                            }

                            if (n % nDivider == 0)
                            {
                                s++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while processing yields null instead of a partial bitmap.
                string strMessage = ex.Message;
                return null;
            }

            return new BitmapDataBuffer(dataFinal, new ElvaRo.RenderingDefinitions.SizeFloat(newWidth, newHeight), totalLenghtStrided);
        }
    }
}
