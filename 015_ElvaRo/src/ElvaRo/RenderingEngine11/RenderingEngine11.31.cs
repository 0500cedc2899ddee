/*
 * Implements part of a Direct3D 11 rendering engine on SharpDX: device capability probing,
 * back-buffer swapping around Direct2D resize hooks, viewport control, buffer statistics and debug
 * diagnostics. It also builds and rewrites vertex and index arrays on DrawData11 objects: it
 * transforms 3D meshes, fills triangle and patterned-line vertices, and lays out an intensity grid
 * that a partial update later patches in place. Averaged vertex normals are computed with per-task
 * accumulation arrays that are summed afterwards. Ray picking over triangle lists uses a parallel
 * loop that guards the shared closest-hit state with a spin lock. Vertex data changed here is
 * flagged dirty so that later upload code can pick it up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Diagnostics;
using D3D11 = SharpDX.Direct3D11;
using D3D = SharpDX.Direct3D;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// 11 level 9 rendering implementation.
    /// </summary>
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {      
        #region Handling of the backbuffer pulling indicator throug interop optionally
        /// <summary>
        /// Replacing the back buffer with a different reference caches its native pointer, which
        /// LogBackBuffer compares against to detect a buffer switch. The new value must be non-null
        /// because its NativePointer is read unconditionally.
        /// </summary>
        internal SharpDX.Direct3D11.Texture2D BackBuffer
        {
            get => m_backBuffer;
            set
            {
                // Assigning the same texture again is a no-op, so the resize hooks below do not
                // run twice for one buffer.
                if (value == m_backBuffer)
                    return;
                // While a size change is pending, PreResizeD2D runs before the field changes and
                // AfterResizeD2D runs after it, so both hooks see the old and new buffer in that
                // order.
                if (m_bSizeChanged)
                    PreResizeD2D();
                m_backBuffer = value;
                m_bbNativePointer = m_backBuffer.NativePointer;
                if(m_bSizeChanged)
                    AfterResizeD2D();
            }
        }
        #endregion

        #region IRenderingEngine members

        #region Statics

        /// <summary>
        /// Try to create the proper rendering engine for this system. Check for supported D3D level and if it passes
        /// the level check create the context and even tries to create Direct2D1-related entities.
        /// </summary>
        /// <returns>True if all relevant entities have been created successfully, false otherwise</returns>
        public static bool IsHardwareRenderingSupported(bool WPF)
        {
            // Stays false on any exception, because the catch block resets it and the method then
            // returns it.
            bool bSupported = false;

            D3D11.Device testDevice = null;
            try
            {
                // BgraSupport is requested because the probe must also pass the Direct2D check
                // below.
                var tmpFlags = D3D11.DeviceCreationFlags.BgraSupport;
                // test the device created and supporting Direct2D1
                testDevice = new D3D11.Device(D3D.DriverType.Hardware, tmpFlags, m_aSupportedFeatureLevels);
                // The device is created against m_aSupportedFeatureLevels, so a machine offering
                // none of those levels ends up in the catch block and reports false.
                bSupported = !ReferenceEquals(testDevice, null);
                if (!bSupported)
                    return false;
                // A device that works for Direct3D but fails CheckD2DSupport still counts as
                // unsupported.
                bool bD2DSupport = CheckD2DSupport(testDevice);

                if (!bD2DSupport)
                    return false; // we always have d2d able to initialize after we switch the the wpf (our method of 3d rendering) as the only approach
            }
            catch (Exception)
            {
                // Any failure while creating the device or checking Direct2D is reported as
                // unsupported rather than passed to the caller.
                bSupported = false;
            }
            finally
            {
                // dispose of the device
                DisposeItem(ref testDevice);
            }
            // The finally block has already disposed the probe device on every path, including the
            // early returns above.
            return bSupported;
        }
        #endregion Statics

        /// <summary>
        /// The override is empty, so a change of headless state needs no action from this engine.
        /// </summary>
        protected override void HeadlesStateChanged()
        {
        }

        /// <summary>
        /// Gets the FPS displayed in the given rendering engine.
        /// </summary>
        /// <returns>Frames per second</returns>
        public override double FPS => m_FpsCounter.GetFPS();

        /// <summary>
        /// Returns a new empty array on every call; no measurement data is collected or reset here.
        /// </summary>
        public DurationMeasData[] GetAndResetMappingMeasData()
        {
            // return initialized measurement report, in the case it couldn't be retrieved
            return new DurationMeasData[0];
        }

        /// <summary>
        /// Helpful statistics for knowing buffer usage and pool efficiency in the current frame.
        /// As the name suggests, measurement data is reset after above func returns. 
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BufferStatistics BufferStatsForFrame
        {
            // When there is no buffer manager yet, a freshly constructed BufferStatistics is
            // returned instead of null.
            get
            {
                return (m_Buffers != null) ? m_Buffers.BufferStatsForFrame : new BufferStatistics();
            }
        }

        /// <summary>
        /// Builds a text report of the objects SharpDX's ObjectTracker currently lists as active:
        /// the count, then one line per object with its creation time, its type name and text (or
        /// "dead" if it was collected), and a fragment of its creation stack trace.
        /// </summary>
        private String GetObjects()
        {
            List<ObjectReference> refer = ObjectTracker.FindActiveObjects();
            StringBuilder sb = new StringBuilder();

            // The pattern matches a digit, a closing parenthesis and a colon, then captures the
            // rest of the line; it is applied to each object's creation stack trace.
            String expression = "\\d\\s*\\)\\s*\\:\\s*(.*)";
            sb.Append("Got ");
            sb.Append(refer.Count);
            sb.Append(" items:\n");
            Regex r = new Regex(expression);
            foreach (var rf in refer)
            {
                sb.Append(rf.CreationTime.ToString());
                sb.Append(": ");
                // Target is read only when IsAlive is true, so collected objects are printed as
                // "dead" instead.
                sb.Append(rf.Object.IsAlive ? rf.Object.Target.GetType().Name + " - " + rf.Object.Target?.ToString() : "dead");
                sb.Append(" - ");
                var m = r.Match(rf.StackTrace);
                // Appends the matched text of the first match, or "no cap" when the stack trace
                // has no match.
                sb.Append(m.Captures.Count >= 1 ? m.Captures[0].Value : "no cap");
                sb.Append("\n");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Flush everything to the device
        /// </summary>
        private void Flush()
        {
            // Does nothing when no device context exists.
            if (m_context != null)
            {
                m_context.Flush();
            }
        }

        /// <summary>
        /// Helpful statistics for knowing buffer usage and pool efficiency in total.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BufferStatistics BufferStatsTotal => (m_Buffers != null) ? m_Buffers.BufferStatsTotal : new BufferStatistics();

        /// <summary>
        /// Passes a fixed argument of 50 to GetBufferCounts and falls back to an empty
        /// BufferCountStats when there is no buffer manager.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BufferCountStats BufferCounts => (m_Buffers != null) ? m_Buffers.GetBufferCounts((long)50) : new BufferCountStats();


        #region Member variables
        /// <summary>
        /// Exposes the dispatcher held in m_UpkeepDispatcher for other parts of the engine.
        /// </summary>
        internal Dispatcher UpkeepDispatcher => m_UpkeepDispatcher;
        
        /// <summary>
        /// Log backbuffer reference counts if logging is enabled
        /// </summary>
        /// <param name="type">0 = before size modification starts
        ///                    1 = after size modification is done</param>
        [Conditional("DEBUG_LOG_BB_COUNTS")]
        private void LogBackBuffer(int type, string msg)
        {
            // Only type 0 and type 1 have their own labels; any other value is logged as "OTHER".
            string s = "OTHER";
            if (type == 0) { s = "prior"; }
            else if (type == 1) { s = "after"; }
            // Frame 1 is the caller of this method, so the logged method name, file and line point
            // to the call site.
            StackFrame sf = new StackFrame(1, true);
            if (m_backBuffer == null)
            {
                Debug.WriteLine($"||||||||NULL BackBuffer @ {sf.GetMethod().Name} - {s} {msg} ({sf.GetFileName()}:{sf.GetFileLineNumber()}");
            }
            else
            {
                // A type 0 call records the current reference count and the following type 1 call
                // prints the difference, then clears the snapshot. For example, a count of 3
                // before and 5 after logs "with diff 2".
                var rc = m_backBuffer.GetRefCount();
                var diffstr = "";
                // snapshot before
                if (type == 0) { m_iLastBBCount = rc; }
                else if(type == 1) { diffstr = $"with diff {rc- m_iLastBBCount} "; m_iLastBBCount = 0; }
                // snapshot after
                if (m_backBuffer.NativePointer != m_bbNativePointer)
                    Debug.WriteLine($"---backbuffer changed, refcount = {rc}. This is ok for app, which switches BBs on the fly. E.g. OscilloScope and persistence demos.");
                else
                    Debug.WriteLine($"||||||||backbuffer count is {rc} @ {sf.GetMethod().Name} - {s} {msg} {diffstr} ({sf.GetFileName()}:{sf.GetFileLineNumber()})");
            }
        }

        /// <summary>
        /// Because of the Conditional attributes, calls to this method are compiled away unless
        /// DEBUG, LANNEREN_DEBUG or DEBUG_VERIFY_RENDERTARGET_VALIDITY is defined.
        /// </summary>
        [Conditional("DEBUG_VERIFY_RENDERTARGET_VALIDITY")]
        [Conditional("LANNEREN_DEBUG")]
        [Conditional("DEBUG")]
        private void CheckRenderTargetValidity()
        {
            // Passes when there is no current render target (index negative and object null);
            // otherwise the container entry at m_iRenderTarget must be the same object as
            // m_renderTarget.
            Debug.Assert(!((m_iRenderTarget >= 0) || (m_renderTarget != null)) || (m_TextureUVContainer.GetItem(m_iRenderTarget) == m_renderTarget), "Current m_iRenderTarget does not point to the m_renderTarget object");
        }

        /// <summary>
        /// Gets the area where rendering is currently done.
        /// </summary>
        /// <returns>Current viewport, or an empty rectangle if there is no context</returns>
        private RectangleRD GetViewPort()
        {
            // Only the first viewport bound to the rasterizer is read, and its float coordinates
            // are truncated to integers.
            if (m_context != null && m_context.Rasterizer != null)
            {
                var viewports = m_context.Rasterizer.GetViewports<ViewPort>();
                return new RectangleRD((int)viewports[0].Left, (int)viewports[0].Top, (int)viewports[0].Width, (int)viewports[0].Height);
            }
            else
                return RectangleRD.Empty;
        }
        /// <summary>
        /// Sets the viewRectangle as the area where rendering will be done. This means that even if the
        /// window has viewport of 100x100, you can set "constrained" area for rendering. This is useful
        /// for viewports with margins - FPS counter, etc and other scenarios.
        /// </summary>
        /// <param name="viewPort">Area to render graphics on</param>
        /// <returns>previous setting</returns>
        public override RectangleRD SetViewPort(RectangleRD viewPort)
        {
            // The previous viewport is always returned, even when nothing is changed; without a
            // context it is RectangleRD.Empty.
            var ret = GetViewPort();
            // The rasterizer is set only when the requested rectangle differs from the current
            // one, so repeated calls with the same rectangle make no device call.
            if (m_context != null && m_context.Rasterizer != null && ret != viewPort)
                m_context.Rasterizer.SetViewport(viewPort.X, viewPort.Y, viewPort.Width, viewPort.Height);
            return ret;
        }

        /// <summary>
        /// Make sure all resources are disposed here in case of slightly wrong engine flow.
        /// </summary>
        public void ClearAllTextBuffers()
        {
            // Passes true to CleanupTextBuffers so the text buffers are released here as well as
            // in the normal engine flow.
            CleanupTextBuffers(true);
        }
        #endregion Member variables

        #region DrawData-specifics

        /// <summary>
        /// Moves DD3 by given translation vector.
        /// </summary>
        /// <param name="drawData">DD to transform</param>
        /// <param name="transformMatrix">Matrix containing the translation vector</param>
        protected override void TransformDrawData3D(DrawData drawData, ref Matrix transformMatrix)
        {
            // Draw data from another engine type is ignored without error.
            var dd11 = drawData as DrawData11;
            if (dd11 == null)
                return;

            Matrix normalMatrix;
            // Normals need the inverse transpose of the matrix so that they stay perpendicular to
            // surfaces under non-uniform scaling.
            Matrix.Invert(ref transformMatrix, out normalMatrix);
            // If the inverse comes out as the zero matrix, the original matrix is used for normals
            // instead of its inverse transpose.
            normalMatrix = normalMatrix == Matrix.Zero ? transformMatrix : Matrix.Transpose(normalMatrix);
            // The loop runs VertexCount times, so the chosen vertex array must hold at least
            // VertexCount entries.
            for (int i = 0; i < dd11.VertexCount; i++)
            {
                // Only the first non-null vertex array is transformed. Positions get the full
                // matrix; normals get its inverse transpose without translation, renormalised.
                if(dd11.TV3 != null) // 3d textured
                {
                    // Textured vertices are copied into a local Vector3, transformed, and written
                    // back; the other vertex layouts are transformed in place through ref
                    // arguments.
                    Vector3 oldPos = new Vector3(
                                dd11.TV3[i].Position.X,
                                dd11.TV3[i].Position.Y,
                                dd11.TV3[i].Position.Z);
                    Vector3.Transform(ref oldPos, ref transformMatrix, out oldPos);
                    dd11.TV3[i].Position = oldPos;
                    Vector3.TransformNormal(ref dd11.TV3[i].Normal, ref normalMatrix, out dd11.TV3[i].Normal);
                    dd11.TV3[i].Normal.Normalize();
                }
                else if(dd11.V3CI != null) // 3d color int
                {
                    Vector3.Transform(ref dd11.V3CI[i].Position, ref transformMatrix, out dd11.V3CI[i].Position);
                }
                else if(dd11.V3NCI != null) // 3d normal color int
                {
                    Vector3.Transform( ref dd11.V3NCI[i].Position, ref transformMatrix, out dd11.V3NCI[i].Position);
                    Vector3.TransformNormal(ref dd11.V3NCI[i].Normal, ref normalMatrix, out dd11.V3NCI[i].Normal);
                    dd11.V3NCI[i].Normal.Normalize();
                }
                else if(dd11.V3NV != null) // 3d normal vertex
                {
                    Vector3.Transform(ref dd11.V3NV[i].Position, ref transformMatrix, out dd11.V3NV[i].Position);
                    Vector3.TransformNormal(ref dd11.V3NV[i].Normal, ref normalMatrix, out dd11.V3NV[i].Normal);
                    dd11.V3NV[i].Normal.Normalize();
                }
                else if(dd11.V3V != null) // 3d (simple) vertex
                {
                    Vector3.Transform(ref dd11.V3V[i].Position, ref transformMatrix, out dd11.V3V[i].Position);
                }
            }
        }

        /// <summary>
        /// Fills the triangle vertex array from points and colors, optionally reversing the winding order.
        /// </summary>
        private static void MakeTriangleVector2ColorIntArray(ref Vector2ColorInt[] aPrimitiveVertices, PointFloat[] pf, ColorRD[] color, bool clockwise)
        {
            // The output array is reused when it already has the right length and replaced
            // otherwise; the ref parameter carries a new array back to the caller.
            int pointCount = pf.Length;
            if (aPrimitiveVertices == null || aPrimitiveVertices.Length != pointCount)
                aPrimitiveVertices = new Vector2ColorInt[pointCount];

            // With clockwise set, each triangle is copied in its given order. Otherwise the second
            // and third vertices swap places, so the points A, B, C become A, C, B.
            if (clockwise)
            {
                // Only pointCount / 3 whole triangles are written; with 7 points, 2 triangles fill
                // six entries and the seventh keeps whatever the array held.
                for (int iTriangle = 0; iTriangle < pointCount / 3; iTriangle++)
                {
                    int iFirst = iTriangle * 3;
                    aPrimitiveVertices[iFirst].X = pf[iFirst].X;
                    aPrimitiveVertices[iFirst].Y = pf[iFirst].Y;
                    aPrimitiveVertices[iFirst].Color = color[iFirst].Color;
                    aPrimitiveVertices[iFirst + 1].X = pf[iFirst + 1].X;
                    aPrimitiveVertices[iFirst + 1].Y = pf[iFirst + 1].Y;
                    aPrimitiveVertices[iFirst + 1].Color = color[iFirst + 1].Color;
                    aPrimitiveVertices[iFirst + 2].X = pf[iFirst + 2].X;
                    aPrimitiveVertices[iFirst + 2].Y = pf[iFirst + 2].Y;
                    aPrimitiveVertices[iFirst + 2].Color = color[iFirst + 2].Color;
                }
            }
            else
            {
                for (int iTriangle = 0; iTriangle < pointCount / 3; iTriangle++)
                {
                    int iFirst = iTriangle * 3;
                    // second and third vertex swapped to reverse the winding
                    aPrimitiveVertices[iFirst].X = pf[iFirst].X;
                    aPrimitiveVertices[iFirst].Y = pf[iFirst].Y;
                    aPrimitiveVertices[iFirst].Color = color[iFirst].Color;
                    aPrimitiveVertices[iFirst + 1].X = pf[iFirst + 2].X;
                    aPrimitiveVertices[iFirst + 1].Y = pf[iFirst + 2].Y;
                    aPrimitiveVertices[iFirst + 1].Color = color[iFirst + 2].Color;
                    aPrimitiveVertices[iFirst + 2].X = pf[iFirst + 1].X;
                    aPrimitiveVertices[iFirst + 2].Y = pf[iFirst + 1].Y;
                    aPrimitiveVertices[iFirst + 2].Color = color[iFirst + 1].Color;
                }
            }
        }

        /// <summary>
        /// Replaces the draw data's vertices with the expanded patterned line in a single color,
        /// switches it to the position-plus-int-color layout, and flags the vertex data for
        /// re-upload.
        /// </summary>
        private void MakePatternedHairLine3D(ref DrawData11 dd, ref Vector3[] coordsW, int color, LinePattern linePattern, int patterScale, bool separateLines)
        {
            dd.V3CI = base.CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patterScale, color);
            dd.VertexCount = dd.V3CI.Length;
            // 16 bytes per vertex: three position floats plus one 32-bit color.
            dd.VertexStride = 4 * 4; // size of vertex structure
            dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
            dd.MarkVertexDataDirty();
        }

        /// <summary>
        /// Same as the single-color overload but with one color per input point. This overload does
        /// not call MarkVertexDataDirty itself.
        /// </summary>
        private void MakePatternedHairLine3D(ref DrawData11 dd, ref Vector3[] coordsW, int[] colors, LinePattern linePattern, int patterScale, bool separateLines)
        {
            dd.V3CI = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patterScale, colors);
            dd.VertexCount = dd.V3CI.Length;
            dd.VertexStride = 4 * 4; // size of vertex structure
            dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
        }

        /// <summary>
        /// Builds the patterned line from an indexed coordinate list and then drops the index data,
        /// because the generated vertices are drawn directly.
        /// </summary>
        private void MakePatternedHairLine3DFromIndex(ref DrawData11 dd, ref Vector3[] coordsW, ref uint[] index, int color, LinePattern linePattern, int patterScale, bool separateLines)
        {
            dd.V3CI = CreatePatterned3DHairLine(coordsW, index, separateLines, linePattern, patterScale, color);
            dd.VertexCount = dd.V3CI.Length;
            dd.VertexStride = 4 * 4; // size of vertex structure
            dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
            // the patterned line is not indexed any more
            DisposeItem(ref dd.IndexBuffer);
            dd.Index = null;
        }

        /// <summary>
        /// Returns null when there are no points. Otherwise it builds line draw data for a legend
        /// icon, where the scale of the dotted pattern is chosen so that the icon suggests the
        /// requested pattern.
        /// </summary>
        public override DrawData MakeLegendIconLineDrawData(int iconWidth, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            if (points == null || points.Length < 1)
                return null;

            // The icon is always drawn with the SmallDot pattern; only the scale depends on the
            // requested pattern.
            LinePattern iconPattern = LinePattern.SmallDot;
            int patternScale = 0;
            // Scale for a 21-pixel icon: Solid uses 21; Dash uses round(21/3) = 7; Dot uses
            // round(4.2) = 4; SmallDot uses 3; DashDot uses round(8.75) = 9. Any other pattern
            // leaves the scale at 0.
            if (linePattern == LinePattern.Solid)
                patternScale = iconWidth;
            else if (linePattern == LinePattern.Dash)
                patternScale = (int)Math.Round(iconWidth / 3d);
            else if (linePattern == LinePattern.Dot)
                patternScale = (int)Math.Round(iconWidth / 5d);
            else if (linePattern == LinePattern.SmallDot)
                patternScale = (int)Math.Round(iconWidth / 7d);
            else if (linePattern == LinePattern.DashDot)
                patternScale = (int)Math.Round(iconWidth / 2.4);

            DrawData dd = null;
            // Starting from a null reference lets MakeLineDrawData create new draw data, which
            // comes back through the ref parameter.
            MakeLineDrawData(LineDrawDataType.Undefined, ref dd, points, separateLines, width, iconPattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, false);
            return dd;
        }
        #endregion
        /// <summary>
        /// Maps a DrawData11 primitive topology to the engine-neutral line type. Unknown topologies
        /// and draw data from other engines give Undefined.
        /// </summary>
        public override LineDrawDataType GetDDType(ElvaRo.RenderingEngine.DrawData dd)
        {
            DrawData11 dd11 = dd as DrawData11;
            if (dd11 != null)
                switch ((D3D.PrimitiveTopology)dd11.PrimitiveTopology)
                {
                    case D3D.PrimitiveTopology.PointList: return LineDrawDataType.Points;
                    case D3D.PrimitiveTopology.LineList: return LineDrawDataType.LineList;
                    case D3D.PrimitiveTopology.LineListWithAdjacency: return LineDrawDataType.LineListWithAdjacency;
                    case D3D.PrimitiveTopology.LineStrip: return LineDrawDataType.LineStrip;
                    case D3D.PrimitiveTopology.TriangleList: return LineDrawDataType.TriangleList;
                    case D3D.PrimitiveTopology.TriangleStrip: return LineDrawDataType.TriangleStrip;
                    default: return LineDrawDataType.Undefined;
                }
            return LineDrawDataType.Undefined;
        }
        /// <summary>
        /// Overwrites only the scalar value of existing grid vertices, with the data block placed
        /// at a starting angle and amplitude and wrapped modulo the counts. The grid must already
        /// have been built by UpdateIntensityPolarDrawData with matching dimensions.
        /// </summary>
        public override void UpdateIntensityPolarPartialDrawData(ref ElvaRo.RenderingEngine.DrawData dd, double[,] data, 
            uint angleStart, uint amplitudeStart, uint angleCount, uint amplitudeCount)
        {
            DrawData11 dd11 = dd as DrawData11;
            if (dd11 == null)
                return;

            // Dimension 0 of data is the angle direction and dimension 1 is the amplitude
            // direction.
            uint colCount = (uint)data.GetLength(0);
            uint rowCount = (uint)data.GetLength(1);

            for (uint iCol = 0; iCol < colCount; iCol++)
            {
                for (uint iRow = 0; iRow < rowCount; iRow++)
                {
                    // For example, with angleCount 360, angleStart 359 and iCol 2, the write goes
                    // to angle (359 + 2) % 360 = 1.
                    uint iAngle = (angleStart + iCol) % angleCount; // circular data wrapped around
                    uint iAmpl = (amplitudeStart + iRow) % amplitudeCount; // circular or saturating
                    // This is the same column-major layout as UpdateIntensityPolarDrawData, with
                    // amplitudeCount playing the role of its row count; angle 1 and amplitude 5
                    // with 100 amplitudes give index 105.
                    uint iFlatIndex = iAngle * amplitudeCount + iAmpl; // column-major linear index

                    dd11.V2V[iFlatIndex].Value = (float)data[iCol, iRow];
                }
            }

            // Only vertex data is flagged dirty, because the index topology does not change.
            dd11.MarkVertexDataDirty();
        }
        /// <summary>
        /// Creates the draw data when needed and rebuilds the whole grid: one vertex per data
        /// sample carrying its column, row and value, plus two triangles per cell, drawn as an
        /// indexed triangle list.
        /// </summary>
        public override void UpdateIntensityPolarDrawData(ref ElvaRo.RenderingEngine.DrawData dd, double[,] data)
        {
            var dd11 = dd as DrawData11;
            if (dd11 == null)
            {
                // Draw data that is missing or not a DrawData11 is replaced, and the caller's
                // reference is updated through ref.
                dd11 = new DrawData11(this);
                dd = dd11;
            }

            int colCount = data.GetLength(0);
            int rowCount = data.GetLength(1);

            #region vertex data
            // Existing vertex and index arrays are reused when their sizes still match, which
            // avoids reallocation on repeated updates of the same size.
            if (dd11.V2V == null || dd11.V2V.Length != colCount * rowCount)
                dd11.V2V = new Vector2Value[colCount * rowCount];

            for (uint iCol = 0; iCol < colCount; iCol++)
            {
                for (uint iRow = 0; iRow < rowCount; iRow++)
                {
                    // For example, with rowCount 2, the sample at column 1 and row 1 goes to index
                    // 1 + 1 * 2 = 3.
                    var iFlatIndex = (iRow) + (iCol) * rowCount; // column-align
                    // vertex data
                    dd11.V2V[iFlatIndex] = new Vector2Value(iCol, iRow, (float)data[iCol, iRow]);
                }
            }
            #endregion // vertex data

            #region index data
            // Each of the (colCount-1)*(rowCount-1) cells needs 6 indices. A 3x2 grid gives 2 * 1
            // * 6 = 12; a single row or column gives 0.
            var indexCount = (colCount-1)*(rowCount-1)*2*3;
            if(dd11.Index == null || dd11.Index.Length != indexCount)
                dd11.Index = new uint[indexCount];
            int ii = 0;
            for (uint iCol = 0; iCol < colCount; iCol++)
            {
                for (uint iRow = 0; iRow < rowCount; iRow++)
                {
                    // The last column and last row start no cell, since a cell needs a neighbour
                    // to the right and below.
                    if (iCol < colCount - 1 && iRow < rowCount - 1)
                    {
                        // triangle 1 0-2-3
                        uint iA = (uint)((iRow) + (iCol) * rowCount); // column-align
                        // For the cell at column 0 and row 0 in a grid with rowCount 2: A = 0, B =
                        // 2, C = 3, D = 1, giving the triangles 0-2-3 and 0-3-1.
                        uint iB = (uint)((iRow) + (iCol + 1) * rowCount); // column-align
                        uint iC = (uint)((iRow + 1) + (iCol + 1) * rowCount); // column-align
                        uint iD = (uint)((iRow + 1) + (iCol) * rowCount); // column-align
                        dd11.Index[ii++] = iA;
                        dd11.Index[ii++] = iB;
                        dd11.Index[ii++] = iC;
                        // triangle 2 0-3-1
                        dd11.Index[ii++] = iA;
                        dd11.Index[ii++] = iC;
                        dd11.Index[ii++] = iD;
                    }
                }
            }
            #endregion // index data

            #region vertex settings
            // Setup IA: Input Assembler
            dd11.VertexCount = dd11.V2V.Length;
            // 12 bytes per vertex: two coordinate floats plus the float value.
            dd11.VertexStride = 3 * 4; // size of vertex structure
            dd11.CurrentVectorSource = DrawData11.VectorSource.V2V;
            dd11.IndexCount = dd11.Index.Length;
            dd11.PrimitiveTopology = D3D.PrimitiveTopology.TriangleList;


            // Both the vertex and the index data are flagged so that both are uploaded again.
            dd11.MarkVertexDataDirty();
            dd11.IndexDataDirty = true;
            #endregion vertex settings
        }

        #endregion IRenderingEngine members

        #region Normals

        /// <summary>
        /// Accumulates the face normals of the given part of an indexed triangle list into the thread's own normal array.
        /// </summary>
        private static void ThreadProcAvgNormalsForIndexedTriangleList<T>(ThreadParamsAvgNormalsForIndexedTriangleList tp, uint[] indices, T[] vertices) where T : IPositionContainer
        {
            // Processes the index range [startIndex, startIndex + countToProcess) in steps of
            // three, writing only to this task's own normals array, so tasks running in parallel
            // need no locking.
            int iStart = tp.startIndex;
            int iEnd = iStart + tp.countToProcess;
            Vector3[] normals = tp.normals;

            for (int i = iStart; i < iEnd; i += 3)
            {
                uint i0 = indices[i];
                uint i1 = indices[i + 1];
                uint i2 = indices[i + 2];

                // Both edges start at the first vertex of the triangle, and their cross product
                // gives the face normal.
                Vector3 pos = vertices[i1].Position;
                Vector3 origin = vertices[i0].Position;
                float e1x = pos.X - origin.X;
                float e1y = pos.Y - origin.Y;
                float e1z = pos.Z - origin.Z;

                pos = vertices[i2].Position;
                float e2x = pos.X - origin.X;
                float e2y = pos.Y - origin.Y;
                float e2z = pos.Z - origin.Z;

                // Triangles where either edge has a Y component of negative infinity are skipped
                // and add nothing.
                if (e1y != float.NegativeInfinity && e2y != float.NegativeInfinity)
                {
                    float nx = e1y * e2z - e1z * e2y;
                    float ny = e1z * e2x - e1x * e2z;
                    float nz = e1x * e2y - e1y * e2x;

                    float lengthSq = nx * nx + ny * ny + nz * nz;
                    if (lengthSq != 0f)
                    {
                        // The cross product is negated and divided by its squared length, so the
                        // added vector has magnitude 1 / |n|. A degenerate triangle adds a zero
                        // vector.
                        float scale = -1f / lengthSq;
                        nx *= scale;
                        ny *= scale;
                        nz *= scale;
                    }

                    // The same face normal is added to all three corner vertices; normalizing
                    // happens later, after the per-task arrays are summed.
                    normals[i0].X += nx;
                    normals[i0].Y += ny;
                    normals[i0].Z += nz;
                    normals[i1].X += nx;
                    normals[i1].Y += ny;
                    normals[i1].Z += nz;
                    normals[i2].X += nx;
                    normals[i2].Y += ny;
                    normals[i2].Z += nz;
                }
            }
        }

        /// <summary>
        /// Calculates averaged vertex normals for the first column and the last two columns of a grid.
        /// </summary>
        private void CalculateAvgNormalsForFirstColumnAndLastTwoColumns<T>(T[] vertices, int colCount, int rowCount, bool oppositeNormals) where T : IPositionContainer, INormalContainer
        {
            // The grid is row-major here: vertex (row, col) sits at iRow * colCount + col.
            int lastCol = colCount - 1;
            int secondLastCol = lastCol - 1;
            // A direction of -1 flips every resulting normal.
            float direction = oppositeNormals ? -1f : 1f;

            for (int iRow = 0; iRow < rowCount; iRow++)
            {
                // first column
                float nx = 0f;
                float ny = 0f;
                float nz = 0f;
                int iCenter = iRow * colCount;
                float length;
                // A first-column vertex takes the triangle toward the row above, if there is one,
                // and the triangle toward the row below, if there is one. Each triangle is passed
                // with the centre vertex first, and the results go into nx, ny and nz by ref.
                if (0 < iRow)
                    AccumulateTriangleNormal(iCenter, iCenter - colCount, iCenter + 1, ref nx, ref ny, ref nz, vertices);
                if (iRow < rowCount - 1)
                    AccumulateTriangleNormal(iCenter, iCenter + 1, iCenter + colCount, ref nx, ref ny, ref nz, vertices);
                length = (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
                // A zero sum is stored as the zero vector instead of being divided by zero.
                if (length != 0f)
                {
                    float scale = direction / length;
                    nx *= scale;
                    ny *= scale;
                    nz *= scale;
                }
                vertices[iRow * colCount].Normal = new Vector3(nx, ny, nz);

                // last column
                iCenter = iRow * colCount + lastCol;
                nx = 0f;
                ny = 0f;
                nz = 0f;
                // The last-column vertex uses its left neighbour with the row above and the row
                // below, in the mirrored order of the first column.
                if (0 < iRow)
                    AccumulateTriangleNormal(iCenter, iCenter - 1, iCenter - colCount, ref nx, ref ny, ref nz, vertices);
                if (iRow < rowCount - 1)
                    AccumulateTriangleNormal(iCenter, iCenter + colCount, iCenter - 1, ref nx, ref ny, ref nz, vertices);
                length = (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
                if (length != 0f)
                {
                    float scale = direction / length;
                    nx *= scale;
                    ny *= scale;
                    nz *= scale;
                }
                vertices[iRow * colCount + lastCol].Normal = new Vector3(nx, ny, nz);

                // second last column
                iCenter = iRow * colCount + secondLastCol;
                nx = 0f;
                ny = 0f;
                nz = 0f;
                // The second-last column has neighbours on both sides: the top row uses the two
                // triangles below it, middle rows use four, and the bottom row uses the two above.
                if (iRow == 0)
                {
                    AccumulateTriangleNormal(iCenter, iCenter + colCount, iCenter - 1, ref nx, ref ny, ref nz, vertices);
                    AccumulateTriangleNormal(iCenter, iCenter + 1, iCenter + colCount, ref nx, ref ny, ref nz, vertices);
                }
                else if (iRow < rowCount - 1)
                {
                    AccumulateTriangleNormal(iCenter, iCenter - 1, iCenter - colCount, ref nx, ref ny, ref nz, vertices);
                    AccumulateTriangleNormal(iCenter, iCenter - colCount, iCenter + 1, ref nx, ref ny, ref nz, vertices);
                    AccumulateTriangleNormal(iCenter, iCenter + colCount, iCenter - 1, ref nx, ref ny, ref nz, vertices);
                    AccumulateTriangleNormal(iCenter, iCenter + 1, iCenter + colCount, ref nx, ref ny, ref nz, vertices);
                }
                else
                {
                    AccumulateTriangleNormal(iCenter, iCenter - 1, iCenter - colCount, ref nx, ref ny, ref nz, vertices);
                    AccumulateTriangleNormal(iCenter, iCenter - colCount, iCenter + 1, ref nx, ref ny, ref nz, vertices);
                }
                length = (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
                if (length != 0f)
                {
                    float scale = direction / length;
                    nx *= scale;
                    ny *= scale;
                    nz *= scale;
                }
                vertices[iRow * colCount + secondLastCol].Normal = new Vector3(nx, ny, nz);
            }
        }

        /// <summary>
        /// Calculates averaged vertex normals for an indexed triangle list, in parallel.
        /// </summary>
        internal static void CalculateAvgNormalsForIndexedTriangleList<T>(T[] vertices, uint[] indices, bool oppositeDirection) where T : IPositionContainer, INormalContainer
        {
            // Work is split into whole triangles per core count, and each task gets its own
            // normals array the size of the vertex array, so accumulation needs no
            // synchronization.
            int vertexCount = vertices.Length;
            int indexCount = indices.Length;
            ArrayProcessThreadInfo[] threadInfos = DivideArrayForThreads(indexCount / 3, m_iCoreCount);
            int iTaskCount = threadInfos.Length;
            ThreadParamsAvgNormalsForIndexedTriangleList[] aThreadParams = new ThreadParamsAvgNormalsForIndexedTriangleList[iTaskCount];

            int iStart = threadInfos[0].StartIndex;
            for (int iTask = 0; iTask < iTaskCount; iTask++)
            {
                var tp = new ThreadParamsAvgNormalsForIndexedTriangleList();
                tp.startIndex = iStart;
                // Triangle counts are multiplied by three to turn them into index counts; the
                // start positions run on from each other, beginning at the first chunk's start.
                tp.countToProcess = threadInfos[iTask].Count * 3;
                tp.normals = new Vector3[vertexCount];
                aThreadParams[iTask] = tp;
                iStart += tp.countToProcess;
            }

            // The first loop must finish before the summing loop starts, because the summing loop
            // reads every task's array.
            Parallel.For(0, iTaskCount, i =>
            {
                ThreadProcAvgNormalsForIndexedTriangleList(aThreadParams[i], indices, vertices);
            });

            float fDirection = oppositeDirection ? -1f : 1f;
            // sum up the per-thread normals and normalize
            Parallel.For(0, vertexCount, SM.DefaultParallelOptions, i =>
            {
                // The sum begins with task 0's array, so at least one task is expected.
                float nx = aThreadParams[0].normals[i].X;
                float ny = aThreadParams[0].normals[i].Y;
                float nz = aThreadParams[0].normals[i].Z;
                for (int iTask = 1; iTask < iTaskCount; iTask++)
                {
                    nx += aThreadParams[iTask].normals[i].X;
                    ny += aThreadParams[iTask].normals[i].Y;
                    nz += aThreadParams[iTask].normals[i].Z;
                }
                float length = (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
                // A vertex whose summed normal has zero length keeps the normal it had before.
                if (length != 0f)
                {
                    float scale = fDirection / length;
                    vertices[i].Normal = new Vector3(scale * nx, scale * ny, scale * nz);
                }
            });
        }

        #endregion Normals

        #region Hit testing

        /// <summary>
        /// Finds the grid cell hit by the pick ray, closest to the ray origin.
        /// </summary>
        private void DetectMouseHitCell<POS>(POS[] vertices, uint[] indices, Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance) where POS : IPositionContainer
        {
            // Outputs default to -1 for column and row and float.MaxValue for distance, which is
            // what the caller gets when the ray hits no triangle.
            mouseHitCol = -1;
            mouseHitRow = -1;
            distance = float.MaxValue;

            // With indices, triangles are read as index triplets; without them, consecutive vertex
            // triplets are used. Leftover items beyond a multiple of three are ignored.
            int itemCount = vertices.Length;
            if (indices != null)
                itemCount = indices.Length;

            int iHitCol = -1;
            int iHitRow = -1;
            float fMinDist = float.MaxValue;
            int iMinIndex = -1;
            // A single spin lock is shared by all loop iterations and guards fMinDist and
            // iMinIndex, so the compare and the update act as one step.
            SpinLock spinLock = default(SpinLock);

            if (indices != null)
            {
                Parallel.For(0, itemCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iFirst = i * 3;
                    Vector3 v1 = vertices[indices[iFirst]].Position;
                    Vector3 v2 = vertices[indices[iFirst + 1]].Position;
                    Vector3 v3 = vertices[indices[iFirst + 2]].Position;
                    Vector3 hitPoint;
                    if (pickRay.Intersects(ref v1, ref v2, ref v3, out hitPoint))
                    {
                        float dist = Vector3.Distance(pickRay.Position, hitPoint);
                        bool lockTaken = false;
                        // The lock is taken only for triangles the ray actually hits, and the
                        // distance is computed before that, which keeps the locked section short.
                        spinLock.Enter(ref lockTaken);
                        if (dist < fMinDist)
                        {
                            fMinDist = dist;
                            iMinIndex = iFirst;
                        }
                        if (lockTaken)
                            spinLock.Exit(false);
                    }
                });
            }
            else
            {
                Parallel.For(0, itemCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iFirst = i * 3;
                    Vector3 v1 = vertices[iFirst].Position;
                    Vector3 v2 = vertices[iFirst + 1].Position;
                    Vector3 v3 = vertices[iFirst + 2].Position;
                    Vector3 hitPoint;
                    if (pickRay.Intersects(ref v1, ref v2, ref v3, out hitPoint))
                    {
                        float dist = Vector3.Distance(pickRay.Position, hitPoint);
                        bool lockTaken = false;
                        spinLock.Enter(ref lockTaken);
                        if (dist < fMinDist)
                        {
                            fMinDist = dist;
                            iMinIndex = iFirst;
                        }
                        if (lockTaken)
                            spinLock.Exit(false);
                    }
                });
            }

            // iMinIndex is the position of the triangle's first index, not a vertex number. For
            // example, with indicesPerRow 60, position 66 gives row 1; the remaining 6 gives
            // column 6 / 6 = 1.
            if (iMinIndex >= 0)
            {
                iHitRow = iMinIndex / indicesPerRow;
                int iIndexInRow = iMinIndex - iHitRow * indicesPerRow;
                // two triangles, 6 indices per cell
                iHitCol = iIndexInRow / 6;
            }

            distance = fMinDist;
            mouseHitCol = iHitCol;
            mouseHitRow = iHitRow;
        }

        /// <summary>
        /// Intersects the ray with the plane through the three vertices. collisionDistance comes
        /// out as the distance from vCamera to that intersection point, since each of the three
        /// averaged terms measures that same distance.
        /// </summary>
        private static void UpdateCollisionDistance(ref Ray ray, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 vCamera, out Vector3 collisionPoint, out float collisionDistance)
        {
            Plane plane = new Plane(v1, v2, v3);
            ray.Intersects(ref plane, out collisionPoint);
            float dist1 = Vector3.Distance(vCamera, collisionPoint);
            float dist2 = Vector3.Distance(vCamera, collisionPoint);
            float dist3 = Vector3.Distance(vCamera, collisionPoint);
            collisionDistance = (dist1 + dist2 + dist3) / 3f;
        }

        #endregion Hit testing

    }
}
