/*
 * Holds part of the rendering engine base: geometric helpers, default bodies for the engine's
 * drawing and dynamic-window entry points, DPI handling, and a bitmap downscale-and-blur routine.
 * The static helpers work only on their arguments and return new values, except mttvg, which
 * caches two native pointers in static fields across calls. These helpers are triangle containment
 * with expansion, ray/triangle intersection, rounding, 2D-to-1D flattening and three cube
 * builders. mudva records DPI factors in instance fields and also writes them to the static
 * DpiHelper, so those values are shared process-wide. In this base class the dynamic-window
 * start/stop/restore methods only assign their out values, while muefx looks windows up through
 * mttfk.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
	/// Class RenderingEngineBase describes main rendering engine - render state object.
    /// </summary>
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        #region Virtual methods of interface IRenderingEngine

        /// <summary>
        /// Test if triangle contains point.
        /// </summary>
        /// <param name="vt3A">First vertex of triangle.</param>
        /// <param name="vt3B">Second vertex of triangle.</param>
        /// <param name="vt3C">Third vertex of triangle.</param>
        /// <param name="vt3Point">Test point.</param>
        /// <param name="fExpand">Amount to grow the triangle outwards from its center.</param>
        /// <returns></returns>
        public static bool mttve(Vector3 vt3A, Vector3 vt3B, Vector3 vt3C, Vector3 vt3Point, float fExpand)
        {
            // Vector3 is a struct passed by value, so the vertex adjustments below change only
            // local copies and the caller's vertices stay as they were. A zero fExpand skips the
            // adjustment and passes the original triangle straight to the four-argument overload.
            if (fExpand != 0)
            {
                Vector3 vt3Center = new Vector3();

                // The centroid is the plain average of the three vertices, e.g. A=(0,0,0),
                // B=(3,0,0), C=(0,3,0) gives (1,1,0).
                vt3Center.X = (vt3A.X + vt3B.X + vt3C.X) / 3;
                vt3Center.Y = (vt3A.Y + vt3B.Y + vt3C.Y) / 3;
                vt3Center.Z = (vt3A.Z + vt3B.Z + vt3C.Z) / 3;

                // Each coordinate of each vertex moves by fExpand away from the centroid on its
                // own axis, and a coordinate equal to the centroid's moves in the + direction.
                // With the example above and fExpand 0.5, A becomes (-0.5,-0.5,0.5), because its Z
                // equals the centroid's Z. A negative fExpand pulls coordinates toward the
                // centroid instead, shrinking the triangle.
                if (vt3A.X < vt3Center.X)
                    vt3A.X -= fExpand;
                else
                    vt3A.X += fExpand;
                if (vt3A.Y < vt3Center.Y)
                    vt3A.Y -= fExpand;
                else
                    vt3A.Y += fExpand;
                if (vt3A.Z < vt3Center.Z)
                    vt3A.Z -= fExpand;
                else
                    vt3A.Z += fExpand;

                // B follows the same per-axis rule: (3,0,0) becomes (3.5,-0.5,0.5) in the example.
                if (vt3B.X < vt3Center.X)
                    vt3B.X -= fExpand;
                else
                    vt3B.X += fExpand;
                if (vt3B.Y < vt3Center.Y)
                    vt3B.Y -= fExpand;
                else
                    vt3B.Y += fExpand;
                if (vt3B.Z < vt3Center.Z)
                    vt3B.Z -= fExpand;
                else
                    vt3B.Z += fExpand;

                // C likewise: (0,3,0) becomes (-0.5,3.5,0.5).
                if (vt3C.X < vt3Center.X)
                    vt3C.X -= fExpand;
                else
                    vt3C.X += fExpand;
                if (vt3C.Y < vt3Center.Y)
                    vt3C.Y -= fExpand;
                else
                    vt3C.Y += fExpand;
                if (vt3C.Z < vt3Center.Z)
                    vt3C.Z -= fExpand;
                else
                    vt3C.Z += fExpand;
            }

            // The containment test itself is delegated to the four-argument overload, which
            // receives the adjusted copies.
            return mttve(vt3A, vt3B, vt3C, vt3Point);
        }

        /// <summary>
        /// Transformation function to be used by custom object renderer.
        /// </summary>
        /// <param name="point">Original point.</param>
        /// <param name="color">Color to be used for tranformed point.</param>
        /// <param name="dSize">Size of tranformed point.</param>
        /// <returns></returns>
        public virtual jjksk muear(jjksk point, ColorRD color, double dSize)
        {
            // Base implementation: no transformed point is produced, so callers going through this
            // class get null.
            return null;
        }

        /// <summary>
        /// Draw vector of points.
        /// </summary>
        /// <param name="points">Vector of points to render.</param>
        /// <param name="nStartIndex">Start index.</param>
        /// <param name="nEndIndex">End index.</param>
        /// <param name="seriesType">Series type.</param>
        /// <param name="color">Color to be used.</param>
        /// <param name="fPointSize">Point size.</param>
        /// <param name="fillType">Filled curve type.</param>
        /// <param name="nPaletteDefine">Paletted point list define.</param>
        /// <param name="includeAreas">Include areas.</param>
        /// <returns>Array of rendered points.</returns>
        public virtual jjksk mueas(jjkof[][] points, int nStartIndex, int nEndIndex, jjkmk seriesType, ColorRD color, float fPointSize, jjkmw fillType, int nPaletteDefine, jjkmx includeAreas)
        {
            // Base implementation draws nothing and returns null instead of an array of rendered
            // points.
            return null;
        }

        /// <summary>
        /// Draw triangles on render state buffer.
        /// </summary>
        /// <param name="triangles">Vector of triangles to render.</param>
        /// <param name="indices"></param>
        /// <param name="nValue1"></param>
        /// <param name="nValue2"></param>
        /// <param name="bOption"></param>
        /// <param name="matrix"></param>
        public virtual void mueat(object triangles, int[][] indices, int nValue1, int nValue2, bool bOption, int[,] matrix)
        {
        }

        /// <summary>
        /// Test for dynamic window.
        /// </summary>
        /// <param name="nWindowId">Window id.</param>
        /// <param name="nWidth">Width of window.</param>
        /// <param name="nHeight">Height of window.</param>
        /// <returns>True/false if window exist.</returns>
        public virtual bool muefx(int nWindowId, int nWidth, int nHeight)
        {
            // Negative ids are rejected up front; the stub methods below report -1 as their window
            // id, which this check treats as no window.
            if (nWindowId < 0)
                return false;

            // The id is looked up through mttfk; a null result means nothing is found for it and
            // the method falls through to false.
            jjksx window = mttfk.mttqx(nWindowId);

            if (window != null)
            {
                // When both fields compared below are still zero, muecd is called on the window
                // first, so the comparison sees whatever values that call leaves behind.
                if (window.mtrvu == 0 && window.mtrvv == 0)
                    window.muecd();

                // True only when both values match nWidth and nHeight exactly; e.g. a window at
                // 800 by 600 queried with 800 by 601 returns false.
                if (window.mtrvu == nWidth && window.mtrvv == nHeight)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Start rendering dynamic window (work with double and float data).
        /// </summary>
        public virtual void mueau(double dValue1, double dValue2, bool bOption1, int nValue1, float fValue1, float fValue2, int nValue2, int nValue3, out jjksk result1, out jjksk result2, out jjksk result3, int nStartIndex, int nEndIndex, out int nResultWindowId, bool bOption2, jjknd param1, jjkmm param2, jjkmi param3, jjkmk seriesType, bool bOption3, bool bOption4, bool bOption5, int nValue4, jjkof[][] points, ref object state1, ref object state2, ref object state3, ref object state4, ref object state5, ref object state6, ref int nState, ref bool bState)
        {
            // C# requires every out parameter to be assigned before returning, so the base version
            // sets the three results to null and the window id to -1, the value muefx rejects; the
            // ref state arguments are left untouched.
            result1 = null;
            result2 = null;
            result3 = null;
            nResultWindowId = -1;
        }
        /// <summary>
        /// Start rendering dynamic 3D window.
        /// </summary>
        public virtual jjksx muebf(int nValue1, int nValue2, int nValue3, jjkmm param, bool bOption, int nValue4, ref int[][] indices, ref int[,] matrix, ref float fValue1, ref float fValue2, out jjksx window)
        {
            // Both the out window and the return value are null here; the ref arrays and floats
            // come back unchanged.
            window = null;
            return null;
        }

        /// <summary>
        /// Stop rendering dynamic window. Read rendering buffer.
        /// </summary>
        public virtual void mueav(jjksk buffer, out int nWindowId, int nValue1, int nValue2)
        {
            // -1 again marks no window, matching the negative-id rejection in muefx.
            nWindowId = -1;
        }
        /// <summary>
        /// Restore rendering dynamic window.
        /// </summary>
        public virtual void mueaw(jjksk buffer, int nValue1, int nValue2, int nValue3, bool bOption1, bool bOption2, ref float[] values)
        {
        }

        /// <summary>
        /// Stop rendering dynamic window. Read depth buffer.
        /// </summary>
        public virtual void mueax(jjksk buffer, int nValue1, int nValue2, int nValue3, bool bOption1, bool bOption2, int nValue4, float[] valuesIn, ref float[] valuesOut)
        {
        }
        /// <summary>
        /// Set dpi factor.
        /// </summary>
        /// <param name="fDpiWidthFactor">DPI width factor.</param>
        /// <param name="fDpiHeightFactor">DPI height factor.</param>
        /// <param name="bDpiAware">DPI aware or not.</param>
        public virtual void mudva(float fDpiWidthFactor, float fDpiHeightFactor, bool bDpiAware)
        {
            // m_bDPIChanged is set to true on every call, even when the factors are unchanged;
            // this method stores values only and rescales nothing itself.
            m_bDpiAware = bDpiAware;
            m_sizeDpiFactor = new SizeFloat(fDpiWidthFactor, fDpiHeightFactor);
            m_bDPIChanged = true;
            // The same factors and awareness flag are written to static members of DpiHelper, so
            // they are held once for the process rather than per engine, and the last engine to
            // call this determines them.
            ElvaRo.WPF.ChartingMVVM.DpiHelper.mtuon = new RenderingDefinitions.PointFloat(fDpiWidthFactor, fDpiHeightFactor);
            ElvaRo.WPF.ChartingMVVM.DpiHelper.DpiAware = m_bDpiAware;
        }

        #endregion

        /// <summary>
		/// Get screen DPI scale.
		/// </summary>
		/// <param name="pwndHwnd">Pointer to window.</param>
		/// <returns>Dpi width and height factors.</returns>
		public static PointFloat mttvg(IntPtr pwndHwnd)
        {

            // A zero handle falls back to the current process's main window handle, which is
            // itself zero when the process has no main window.
            if (pwndHwnd == IntPtr.Zero)
                pwndHwnd = Process.GetCurrentProcess().MainWindowHandle;

            // With still no window, the result comes from two mttuf queries on the context
            // returned by mttud, 88 for the X value and 90 for the Y value, and the context is
            // passed to mttue before returning.
            if (pwndHwnd == IntPtr.Zero)
            {
                // gdi main DPI
                var dc = mttud(pwndHwnd);
                var DesktopDC = mttuf(dc, 88);
                var LogicalScreenHeight = mttuf(dc, 90);
                mttue(IntPtr.Zero, dc);
                // Unlike the window path below, this path can return different X and Y values.
                return new PointFloat(DesktopDC.ToInt32(), LogicalScreenHeight.ToInt32());
            }


            // 96 is the fallback returned in both components when the per-window lookup is
            // unavailable.
            float fDpiWidthFactor = 96;

            // The library handle and the function pointer are resolved lazily and kept in static
            // fields, so after the first successful resolution later calls skip the lookup; a
            // failed lookup leaves the field zero and is retried on the next call.
            if (m_pToLibraryUser32 == IntPtr.Zero)
                m_pToLibraryUser32 = mttug(global::jjkxj.mudtt(29521));

            if (m_pToLibraryUser32 != IntPtr.Zero)
            {
                if (m_pToGetDpiForWindow == IntPtr.Zero)
                    m_pToGetDpiForWindow = mttuh(m_pToLibraryUser32, global::jjkxj.mudtt(29193));

                // mttuj is called only when the function pointer resolved; its result, cast to
                // float, replaces the 96 fallback.
                if (m_pToGetDpiForWindow != IntPtr.Zero)
                    fDpiWidthFactor = (float)mttuj(pwndHwnd);
            }

            // The same value fills width and height, so this path yields a uniform factor for both
            // axes.
            return new ElvaRo.RenderingDefinitions.PointFloat(fDpiWidthFactor, fDpiWidthFactor);
        }

        /// <summary>
        /// Build cube and arrays of vertices, indices.
        /// </summary>
        /// <param name="nCullType_in">Culling type 0 - clockwise,  1 - counterclockwise (!!! Viewport clockwise direction is Z-).</param>
        /// <param name="bWireframe_in">True if only wireframe should be build.</param>
        /// <param name="vt3PosFirst_in">Position of first point of cube. It should be this point plus point.</param>
        /// <param name="vt3Size_in">Size of cube.</param>
        /// <param name="vt3Position_out">Array of points with positions.</param>
        /// <param name="vt3Normal_out">Array of points with origin line directions.</param>
        /// <param name="unIndex_out">Vertexes indices.</param>
        /// <param name="vt3Position_out8"></param>
        /// <param name="unIndex_out8"></param>
        public void mttvh(jjkni nCullType_in, bool bWireframe_in, SharpDX.Vector3 vt3PosFirst_in, SharpDX.Vector3 vt3Size_in, out Vector3[] vt3Position_out, out Vector3[] vt3Normal_out, out uint[] unIndex_out,
            out Vector3[] vt3Position_out8, out uint[] unIndex_out8)
        {

            // All three cube builders share one layout: four faces of four vertices each (16
            // vertices, each face with its own normal), two triangles per face in unIndex_out (24
            // indices), eight shared corners in vt3Position_out8, and a line list over those
            // corners in unIndex_out8. Coordinates are copied directly from vt3PosFirst_in or
            // vt3Size_in, so vt3Size_in acts as the opposite corner: First=(0,0,0), Size=(2,3,4)
            // puts corner 2 at (2,3,4). This variant builds the X-, Y-, X+ and Y+ faces and no Z
            // faces.
            int VERTEXES_COUNT = 16;
            vt3Position_out = new Vector3[VERTEXES_COUNT];
            vt3Normal_out = new Vector3[VERTEXES_COUNT];
            vt3Position_out8 = new Vector3[8];

            // The line list holds 24 indices (12 edges) for mtslb or for mtslc without wireframe,
            // and 28 (12 edges plus 2 face diagonals) for mtslc with wireframe. Any other cull
            // value leaves it null and the unconditional writes below then throw
            // NullReferenceException, so callers must pass one of those two values.
            unIndex_out8 = null;
            if (nCullType_in == jjkni.mtslb || (nCullType_in == jjkni.mtslc && !bWireframe_in))
                unIndex_out8 = new uint[24];
            else if (nCullType_in == jjkni.mtslc && bWireframe_in)
                unIndex_out8 = new uint[28];

            unIndex_out = new uint[24];


            // nVertexIndex is the next free vertex slot and nIndexIndex the next free index slot;
            // each face's indices are computed relative to nVertexIndex after its four vertices
            // are written.
            int nVertexIndex = 0;
            int nIndexIndex = 0;

            //X-
            int current = nVertexIndex;
            // current remembers the face's first vertex so the other three copy its normal.
            // Corners 0-3 of vt3Position_out8 lie at Z = vt3Size_in.Z and corners 4-7 at Z =
            // vt3PosFirst_in.Z. Each ring is ordered (First.X,First.Y), (Size.X,First.Y),
            // (Size.X,Size.Y), (First.X,Size.Y).
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[0] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = new Vector3(-1, 0, 0);
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[4] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[3] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[7] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            // nVertexIndex is now 4, so this face's triangles are (0,1,2) and (2,1,3).
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);

            //Y-
            current = nVertexIndex;
            // Y- face: vertices 4-7, all at Y = vt3PosFirst_in.Y; corners 5 and 1 are recorded
            // from it, while 4 and 0 were already set by the X- face.
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = new Vector3(0, 1, 0);
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[5] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[1] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            // With nVertexIndex at 8 this yields (4,5,6) and (6,5,7), the same pattern as the X-
            // face.
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);

            //X+
            current = nVertexIndex;
            // X+ face: vertices 8-11 at X = vt3Size_in.X, supplying corners 2 and 6.
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = new Vector3(1, 0, 0);
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[2] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[6] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            // This face's vertices go around the face in order rather than in the zigzag order of
            // the first two faces, so its triangles are (8,9,10) and (10,11,8).
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);

            //Y+
            current = nVertexIndex;
            // Y+ face: vertices 12-15 at Y = vt3Size_in.Y; all of its corners already exist in
            // vt3Position_out8, so none are recorded.
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = new Vector3(0, -1, 0);
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            // The last vertex is stored without incrementing, so nVertexIndex stays 15 and the
            // offsets below run from -3 to 0 instead of -4 to -1.
            vt3Normal_out[nVertexIndex] = vt3Normal_out[current];

            // Resulting triangles are (12,14,13) and (13,14,15); after this face all 16 vertex
            // slots and 24 index slots are filled.
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 0);

            // wireframe indices
            int k = 0;

            // Line list over vt3Position_out8 as pairs: 0-1, 1-2, 2-3, 3-0 trace the ring at
            // vt3Size_in.Z, 4-5 through 7-4 trace the ring at vt3PosFirst_in.Z, and 0-4, 1-5, 2-6,
            // 3-7 join the two rings, giving the 12 cube edges.
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 5;
            unIndex_out8[k++] = 5;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 5;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 7;

            // Only the 28-slot array reaches here; 4-6 and 5-7 are the two diagonals of the Z =
            // vt3PosFirst_in.Z face, one of the faces this variant leaves out of the triangle
            // mesh.
            if (nCullType_in == jjkni.mtslc && bWireframe_in)
            {
                unIndex_out8[k++] = 4;
                unIndex_out8[k++] = 6;
                unIndex_out8[k++] = 5;
                unIndex_out8[k++] = 7;
            }
        }

        /// <summary>
        /// Build cube and arrays of vertices, indices.
        /// </summary>
        /// <param name="nCullType_in">Culling type 0 - clockwise,  1 - counterclockwise (!!! Viewport clockwise direction is Z-).</param>
        /// <param name="bWireframe_in">True if only wireframe should be build.</param>
        /// <param name="vt3PosFirst_in">Position of first point of cube. It should be this point plus point.</param>
        /// <param name="vt3Size_in">Size of cube.</param>
        /// <param name="vt3Position_out">Array of points with positions.</param>
        /// <param name="vt3Normal_out">Array of points with origin line directions.</param>
        /// <param name="unIndex_out">Vertexes indices.</param>
        /// <param name="vt3Position_out8"></param>
        /// <param name="unIndex_out8"></param>
        public void mttvi(jjkni nCullType_in, bool bWireframe_in, SharpDX.Vector3 vt3PosFirst_in, SharpDX.Vector3 vt3Size_in, out Vector3[] vt3Position_out, out Vector3[] vt3Normal_out, out uint[] unIndex_out,
            out Vector3[] vt3Position_out8, out uint[] unIndex_out8)
        {

            // Same layout as mttvh, but this variant builds the Z-, X+, Z+ and X- faces and leaves
            // out both Y faces; its corner numbering in vt3Position_out8 matches mttvh.
            int VERTEXES_COUNT = 16;
            vt3Position_out = new Vector3[VERTEXES_COUNT];
            vt3Position_out8 = new Vector3[8];
            vt3Normal_out = new Vector3[VERTEXES_COUNT];
            unIndex_out = new uint[24];

            // Same sizing rule as mttvh: 24 or 28 line indices, and null for any other cull value,
            // which makes the line-list writes below throw.
            unIndex_out8 = null;
            if (nCullType_in == jjkni.mtslb || (nCullType_in == jjkni.mtslc && !bWireframe_in))
                unIndex_out8 = new uint[24];
            else if (nCullType_in == jjkni.mtslc && bWireframe_in)
                unIndex_out8 = new uint[28];

            int nVertexIndex = 0;
            int nIndexIndex = 0;

            //Z-
            int current = nVertexIndex;
            // Z- face: vertices 0-3 at Z = vt3Size_in.Z, listed in order around the face and
            // supplying corners 2, 1, 0 and 3.
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[2] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = new Vector3(0, 0, 1);
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[1] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[0] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[3] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            // Triangles (0,1,2) and (2,3,0), splitting the quad along its 0-2 diagonal.
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);

            //X+
            current = nVertexIndex;
            // X+ face: vertices 4-7 at X = vt3Size_in.X; its corners all come from the two Z
            // faces, so none are recorded here.
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = new Vector3(1, 0, 0);
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            // Triangles (4,5,6) and (6,7,4).
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);

            //Z+
            current = nVertexIndex;
            // Z+ face: vertices 8-11 at Z = vt3PosFirst_in.Z, supplying corners 4 to 7; its
            // triangles below are (8,9,10) and (10,11,8).
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[4] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = new Vector3(0, 0, -1);
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[5] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[6] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[7] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);

            //X-
            current = nVertexIndex;
            // X- face: vertices 12-15 at X = vt3PosFirst_in.X; as in mttvh the last slot is
            // written without incrementing, leaving nVertexIndex at 15.
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = new Vector3(-1, 0, 0);
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex] = vt3Normal_out[current];

            // Offsets -3 to 0 give triangles (12,13,14) and (14,15,12).
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 0);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);

            // wireframe indices
            int k = 0;
            // Line pairs: 1-2, 2-6, 6-5, 5-1 ring the X = vt3Size_in.X face, 0-4, 4-7, 7-3, 3-0
            // ring the X = vt3PosFirst_in.X face, and 0-1, 3-2, 7-6, 4-5 join them, the same 12
            // edges as mttvh in a different order.
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 5;
            unIndex_out8[k++] = 5;
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 5;

            // 0-5 and 1-4 are the diagonals of the Y = vt3PosFirst_in.Y face, a face this variant
            // does not triangulate.
            if (nCullType_in == jjkni.mtslc && bWireframe_in)
            {
                unIndex_out8[k++] = 0;
                unIndex_out8[k++] = 5;
                unIndex_out8[k++] = 1;
                unIndex_out8[k++] = 4;
            }
        }

        /// <summary>
        /// Build cube and arrays of vertices, indices.
        /// </summary>
        /// <param name="nCullType_in">Culling type 0 - clockwise,  1 - counterclockwise (!!! Viewport clockwise direction is Z-).</param>
        /// <param name="bWireframe_in">True if only wireframe should be build.</param>
        /// <param name="vt3PosFirst_in">Position of first point of cube. It should be this point plus point.</param>
        /// <param name="vt3Size_in">Size of cube.</param>
        /// <param name="vt3Position_out">Array of points with positions.</param>
        /// <param name="vt3Normal_out">Array of points with origin line directions.</param>
        /// <param name="unIndex_out">Vertexes indices.</param>
        /// <param name="vt3Position_out8"></param>
        /// <param name="unIndex_out8"></param>
        public void mttvj(jjkni nCullType_in, bool bWireframe_in, SharpDX.Vector3 vt3PosFirst_in, SharpDX.Vector3 vt3Size_in, out Vector3[] vt3Position_out, out Vector3[] vt3Normal_out, out uint[] unIndex_out,
            out Vector3[] vt3Position_out8, out uint[] unIndex_out8)
        {

            // Third variant: Z-, Y+, Z+ and Y- faces, with no X faces. Its corner numbering
            // differs from the other two: corners 0-3 lie at Z = vt3PosFirst_in.Z and 4-7 at Z =
            // vt3Size_in.Z.
            int VERTEXES_COUNT = 16;
            vt3Position_out = new Vector3[VERTEXES_COUNT];
            vt3Normal_out = new Vector3[VERTEXES_COUNT];
            vt3Position_out8 = new Vector3[8];
            unIndex_out = new uint[24];

            // Same 24/28/null sizing of the line list as the other builders.
            unIndex_out8 = null;
            if (nCullType_in == jjkni.mtslb || (nCullType_in == jjkni.mtslc && !bWireframe_in))
                unIndex_out8 = new uint[24];
            else if (nCullType_in == jjkni.mtslc && bWireframe_in)
                unIndex_out8 = new uint[28];

            int nVertexIndex = 0;
            int nIndexIndex = 0;

            //Z-
            int current = nVertexIndex;
            // Z- face: vertices 0-3 at Z = vt3PosFirst_in.Z, going around the face and recording
            // corners 0, 3, 2 and 1.
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[0] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = new Vector3(0, 0, 1);
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[3] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[2] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Position_out8[1] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            // Triangles (0,1,2) and (2,3,0).
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);

            //Y+
            current = nVertexIndex;
            // Y+ face: vertices 4-7 at Y = vt3PosFirst_in.Y; its corners are covered by the Z
            // faces.
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = new Vector3(0, 1, 0);
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            // Triangles (4,5,6) and (6,7,4).
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);

            //Z+
            current = nVertexIndex;
            // Z+ face: vertices 8-11 at Z = vt3Size_in.Z, recording corners 4 to 7.
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[4] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = new Vector3(0, 0, -1);
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3PosFirst_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[5] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[6] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Position_out8[7] = vt3Position_out[nVertexIndex];
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];

            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 4);

            //Y-
            current = nVertexIndex;
            // Y- face: vertices 12-15 at Y = vt3Size_in.Y, with the last slot again written
            // without incrementing.
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex++] = new Vector3(0, -1, 0);
            vt3Position_out[nVertexIndex].X = vt3PosFirst_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3Size_in.Z;
            vt3Normal_out[nVertexIndex++] = vt3Normal_out[current];
            vt3Position_out[nVertexIndex].X = vt3Size_in.X;
            vt3Position_out[nVertexIndex].Y = vt3Size_in.Y;
            vt3Position_out[nVertexIndex].Z = vt3PosFirst_in.Z;
            vt3Normal_out[nVertexIndex] = vt3Normal_out[current];

            // Offsets give (12,13,14) and (12,14,15), a split along the 12-14 diagonal.
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 2);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 3);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 1);
            unIndex_out[nIndexIndex++] = (uint)(nVertexIndex - 0);

            // wireframe indices
            int k = 0;
            // Same pair list as mttvi. With this variant's corner numbering, 1-2, 2-6, 6-5, 5-1
            // ring the X = vt3Size_in.X face and 0-4, 4-7, 7-3, 3-0 ring the X = vt3PosFirst_in.X
            // face.
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 5;
            unIndex_out8[k++] = 5;
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 0;
            unIndex_out8[k++] = 1;
            unIndex_out8[k++] = 3;
            unIndex_out8[k++] = 2;
            unIndex_out8[k++] = 7;
            unIndex_out8[k++] = 6;
            unIndex_out8[k++] = 4;
            unIndex_out8[k++] = 5;

            // 0-7 and 4-3 are the diagonals of the X = vt3PosFirst_in.X face, one of the faces
            // left out of this variant's mesh.
            if (nCullType_in == jjkni.mtslc && bWireframe_in)
            {
                unIndex_out8[k++] = 0;
                unIndex_out8[k++] = 7;
                unIndex_out8[k++] = 4;
                unIndex_out8[k++] = 3;
            }
        }

        /// <summary>
        /// Transform 2D array to 1D array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array"></param>
        /// <returns></returns>
        public static T[] mttvk<T>(T[,] array) where T : struct
        {
            // An empty first or second dimension returns null rather than an empty array, so
            // callers must check for null; a null array throws from GetLength.
            int nDimensionX = array.GetLength(0);
            if (nDimensionX == 0)
                return null;

            int nDimensionY = array.GetLength(1);
            if (nDimensionY == 0)
                return null;

            // The output holds each element exactly once, and counter ends at nDimensionX *
            // nDimensionY.
            T[] arrTransformed = new T[nDimensionX * nDimensionY];

            int y_max = nDimensionY;
            int x_max = nDimensionX;
            int counter = 0;
            // y is the outer loop and x the inner one, so the first index varies fastest: a [2,3]
            // array comes out as [0,0], [1,0], [0,1], [1,1], [0,2], [1,2].
            for (int y_index = 0; y_index < y_max; ++y_index)
            {
                for (int x_index = 0; x_index < x_max; ++x_index)
                    arrTransformed[counter++] = array[x_index, y_index];
            }

            return arrTransformed;
        }

        /// <summary>
        /// Ray and triangle intersection test.
        /// </summary>
        public static bool mttvl(ref Ray ray, ref Vector3 vt3V0, ref Vector3 vt3V1, ref Vector3 vt3V2, out float fDistance, out Vector3 vt3Result)
        {
            // Implements the Möller-Trumbore ray/triangle test. vt3Result starts at zero and is
            // overwritten only on a hit, and every miss sets fDistance to 0.
            vt3Result = new Vector3();

            Vector3 vt3E1, vt3E2;

            // E1 and E2 are the triangle's edges from V0; u and v below are measured along them.
            vt3E1.X = vt3V1.X - vt3V0.X;
            vt3E1.Y = vt3V1.Y - vt3V0.Y;
            vt3E1.Z = vt3V1.Z - vt3V0.Z;

            vt3E2.X = vt3V2.X - vt3V0.X;
            vt3E2.Y = vt3V2.Y - vt3V0.Y;
            vt3E2.Z = vt3V2.Z - vt3V0.Z;

            // A copy of the direction is normalized, so fDistance is measured in world units along
            // the ray rather than in multiples of the given direction's length; ray itself is not
            // modified.
            Vector3 vt3Direction = ray.Direction;
            vt3Direction.Normalize();

            Vector3 vt3H;
            // H is the cross product of the normalized direction with E2.
            vt3H.X = vt3Direction.Y * vt3E2.Z - vt3Direction.Z * vt3E2.Y;
            vt3H.Y = vt3Direction.Z * vt3E2.X - vt3Direction.X * vt3E2.Z;
            vt3H.Z = vt3Direction.X * vt3E2.Y - vt3Direction.Y * vt3E2.X;

            float fA;
            float fEpsilon = 0.000001f;

            // fA, E1 dotted with H, is the determinant; within 1e-6 of zero the ray runs parallel
            // to the triangle's plane and counts as a miss. Only its magnitude is checked, so a
            // triangle can be hit from either side.
            fA = vt3E1.X * vt3H.X + vt3E1.Y * vt3H.Y + vt3E1.Z * vt3H.Z;
            if (fA > -fEpsilon && fA < fEpsilon)
            {
                // no intersection
                fDistance = 0;
                return false;
            }

            // fF is 1/fA, and S is the vector from V0 to the ray origin.
            float fF = 1 / fA;
            Vector3 vt3S;
            vt3S.X = ray.Position.X - vt3V0.X;
            vt3S.Y = ray.Position.Y - vt3V0.Y;
            vt3S.Z = ray.Position.Z - vt3V0.Z;

            // u = (S . H)/fA is the first barycentric coordinate; outside [0,1] the crossing point
            // lies beyond the triangle's edges.
            float fU = vt3S.X * vt3H.X + vt3S.Y * vt3H.Y + vt3S.Z * vt3H.Z;
            fU *= fF;
            if (fU < 0 || fU > 1)
            {
                fDistance = 0;
                return false;
            }

            Vector3 vt3Q;
            // Q = S x E1, and v = (D . Q)/fA; the point is inside only when v >= 0 and u + v <= 1.
            vt3Q.X = vt3S.Y * vt3E1.Z - vt3S.Z * vt3E1.Y;
            vt3Q.Y = vt3S.Z * vt3E1.X - vt3S.X * vt3E1.Z;
            vt3Q.Z = vt3S.X * vt3E1.Y - vt3S.Y * vt3E1.X;

            float fV = vt3Direction.X * vt3Q.X + vt3Direction.Y * vt3Q.Y + vt3Direction.Z * vt3Q.Z;
            fV *= fF;
            if (fV < 0 || fU + fV > 1)
            {
                fDistance = 0;
                return false;
            }

            // t = (E2 . Q)/fA is the distance along the normalized ray, and a negative t puts the
            // triangle behind the origin. Example: V0=(0,0,0), V1=(1,0,0), V2=(0,1,0) and a ray
            // from (0.25,0.25,1) toward (0,0,-1) give fA=1, u=0.25, v=0.25, t=1.
            float fT = vt3E2.X * vt3Q.X + vt3E2.Y * vt3Q.Y + vt3E2.Z * vt3Q.Z;
            fT *= fF;
            if (fT < 0)
            {
                fDistance = 0;
                return false;
            }

            // vt3Result carries the determinant and the two barycentric coordinates, (1, 0.25,
            // 0.25) in the example above, not the hit position; that position is the origin plus
            // fDistance times the normalized direction.
            vt3Result = new Vector3(fA, fU, fV);

            fDistance = fT;
            return true;
        }

        /// <summary>
        /// Convert float value to nearest integer. The fast way.
        /// </summary>
        [Description("Convert float value to nearest integer. The fast way.")]
        public static int mttvm(float fValue)
        {
            // Values beyond int range clamp to int.MaxValue or int.MinValue. Otherwise 0.5 is
            // added or subtracted and the cast truncates toward zero, so halves round away from
            // zero: 2.5 gives 3, -2.5 gives -3, 2.4 gives 2, -0.4 gives 0.
            if (fValue > int.MaxValue)
                return int.MaxValue;
            else if (fValue < int.MinValue)
                return int.MinValue;
            else if (fValue < 0)
                return (int)(fValue - 0.5);
            else
                return (int)(fValue + 0.5);
        }


        #region Static functions related to antialiasing

        /// <summary>
        /// Downscale and blur bitmap by antialias options.
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static unsafe jjknp mttvn(jjknp bitmap, ElvaRo.WPF.ChartingMVVM.BitmapAntialiasOptions options)
        {
            // A null bitmap yields null, while null options return the same bitmap instance
            // unchanged. Every other failure below also yields null: a non-positive divider or
            // pixel weight, a zero size, or any exception.
            if (bitmap == null)
                return null;
            if (options == null)
                return bitmap;

            // APW is the weight of the centre pixel of each blur window; every other pixel in the
            // window weighs 1.
            int APW = options.ActualPixelWeight;
            int RD = options.ResolutionDivider;
            int blurRadius = options.BlurRadius;
            int blue = 0;
            int green = 0;
            int red = 0;
            int alpha = 0;
            // RD is checked here before it is used as a divisor and modulus below.
            if (RD <= 0)
                return null;

            SizeFloat sizeInput = bitmap.mtuoq();
            // The size is truncated to whole pixels, so a 10.7 by 5 bitmap is processed as 10 by
            // 5.
            int width = (int)sizeInput.Width;
            int height = (int)sizeInput.Height;

            if (width == 0 || height == 0)
                return null;
            if (APW <= 0)
                return null;

            int pweight = 0;
            int pix_y = 0;
            int pix_x = 0;
            int y_os = 0;
            int x_os = 0;
            
            // Integer division drops any remainder: width 10 with RD 3 gives 3 output columns. If
            // width or height is below RD the output is empty, pinning &bufNew[0] below throws,
            // and the outer catch turns that into null.
            int nNewWidth = width / RD;
            int nNewHeight = height / RD;

            // Source pixels are read as 4 bytes each at y * stride + x * 4, with the stride taken
            // from the bitmap, while output rows are packed tightly at nNewWidth * 4 bytes.
            byte[] bufIn = bitmap.muedk(false);
            int nNewSize = nNewWidth * 4 * nNewHeight;
            byte[] bufNew = new byte[nNewSize];
            int y_os_new = 0;
            int x_os_new;
            int nRowBytes = nNewWidth * 4;

            try
            {
                // Both arrays are pinned so raw pointers can index them, and the pins are released
                // when the fixed blocks end.
                fixed (byte* f_inBuf = &bufIn[0])
                {
                    fixed (byte* f_outBuf = &bufNew[0])
                    {
                        int stride_bytes = bitmap.muedi();
                        int newBufSize = nRowBytes * nNewHeight;
                        int inBufSize = width * height * 4;
                        // Every source pixel is visited, but only those with both coordinates
                        // divisible by RD are sampled. Each sample becomes one output pixel, and
                        // x_os_new and y_os_new advance once per sampled column and row.
                        for (pix_y = 0; pix_y < height; ++pix_y)
                        {
                            x_os_new = 0;
                            for (pix_x = 0; pix_x < width; ++pix_x)
                            {

                                alpha = 0;
                                red = 0;
                                green = 0;
                                blue = 0;
                                pweight = 0;
                                if (pix_x % RD == 0 && pix_y % RD == 0)
                                {
                                    // The blur window is the square from -blurRadius to
                                    // +blurRadius around the sample. With blurRadius 1 and APW 4,
                                    // an interior sample sums 8 neighbours at weight 1 plus itself
                                    // at 4, giving pweight 12. At the corner (0,0) only 4 pixels
                                    // are in range, giving pweight 7.
                                    for (y_os = pix_y - blurRadius; y_os <= pix_y + blurRadius; y_os++)  // include pixels above and bellow
                                    {
                                        for (x_os = pix_x - blurRadius; x_os <= pix_x + blurRadius; x_os++)  // include pixels prev and next
                                        {
                                            if (x_os >= 0 && x_os <= width - 1 && y_os >= 0 && y_os <= height - 1)   // dont blur outside image limits
                                            {
                                                int weight = 1;
                                                if (x_os == pix_x && y_os == pix_y)   // this is actual pixel
                                                    weight = APW; // set to ActualPixelWeight,, APW parameter in BitmapAntialiasOptions
                                                // Byte offsets 3, 2, 1 and 0 of each pixel feed
                                                // alpha, red, green and blue.
                                                alpha += weight * f_inBuf[y_os * stride_bytes + x_os * 4 + 3];
                                                red += weight * f_inBuf[y_os * stride_bytes + x_os * 4 + 2];
                                                green += weight * f_inBuf[y_os * stride_bytes + x_os * 4 + 1];
                                                blue += weight * f_inBuf[y_os * stride_bytes + x_os * 4];
                                                pweight += weight;   // increase weight
                                            }
                                        }
                                    }

                                    int index_new;
                                    int index_in;
                                    // write pixel
                                    if (pweight == 0)
                                    {
                                        // pweight stays 0 only when the window loops never run,
                                        // which happens when blurRadius is negative; the source
                                        // pixel is then copied as one 4-byte value, unblurred.
                                        index_new = y_os_new * nRowBytes + x_os_new * 4;
                                        index_in = pix_y * stride_bytes + pix_x * 4;

                                        // The copy happens only when the 4-byte write and read
                                        // both land inside their buffers.
                                        if (index_new < newBufSize - 4 && index_in < inBufSize)
                                            *(int*)(f_outBuf + index_new) = *(int*)(f_inBuf + index_in);
                                    }
                                    else
                                    {
                                        // Each channel is the weighted average sum/pweight; in the
                                        // pweight 12 example, a channel sum of 1200 gives 100. The
                                        // row and column bounds discard samples beyond the
                                        // integer-divided size, e.g. the fourth sample at x = 9
                                        // when width 10 and RD 3 leave only 3 columns.
                                        index_new = y_os_new * nRowBytes + x_os_new * 4;
                                        // An exception while writing one pixel is swallowed, and
                                        // the loop moves on to the next sample.
                                        try
                                        {
                                            if (index_new < newBufSize - 3 && y_os_new < nNewHeight && x_os_new < nNewWidth)
                                            {
                                                f_outBuf[index_new] = (byte)(blue / pweight);
                                                f_outBuf[index_new + 1] = (byte)(green / pweight);
                                                f_outBuf[index_new + 2] = (byte)(red / pweight);
                                                f_outBuf[index_new + 3] = (byte)(alpha / pweight);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }

                                    }
                                    // This is always true inside this block, since sampling
                                    // already required pix_x % RD == 0; it advances the output
                                    // column.
                                    if (pix_x % RD == 0)
                                        x_os_new += 1;
                                }
                            }
                            // Advances the output row once per sampled source row; x_os_new is
                            // reset at the start of each row.
                            if (pix_y % RD == 0)
                                y_os_new += 1;
                        }
                    }
                }


            }
            catch (Exception)
            {
                // Any exception in the pinned section, including pinning an empty array, makes the
                // whole call return null.
                return null;
            }

            // The result wraps the new buffer together with the reduced size and nRowBytes.
            return new jjksc(bufNew, new SizeFloat(nNewWidth, nNewHeight), nRowBytes);
        }
        #endregion  // Static functions related to antialiasing
    }
}
