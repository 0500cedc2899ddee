/*
 * Copies per-draw vertex and index arrays into Direct3D 9 buffers, draws from those buffers,
 * captures the current render target as bitmap data or bytes, and passes light settings to both
 * the fixed-function device and the current effect. The Store methods reuse the buffer the caller
 * passes in when its recorded byte capacity is large enough; otherwise they dispose it, create a
 * new one and register it through AddVertexBufferToList or AddIndexBufferToList. Every buffer they
 * return carries a BufferExtInfo in its Tag holding that capacity and the element count last
 * written. The Draw methods read that Count to work out primitive counts, so a buffer has to pass
 * through a Store method before it is drawn. SetLighting rebuilds m_listLights and the
 * enabled-light counters on every call.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Multimedia;
using SharpDX.Direct3D9;
using Matrix = SharpDX.Matrix;
using Color = System.Drawing.Color;
using Color3 = SharpDX.Color3;
using Color4 = SharpDX.Color4;
using Vector3 = SharpDX.Vector3;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        #region Store data

        /// <summary>
        /// The function is used to store data from vertices do vertex buffer object
        /// </summary>
        /// <param name="vertexBuffer"></param>
        /// <param name="drawData"></param>
        public override object StoreVertexBufferDataFromVertices(object vertexBuffer, DrawData drawData, bool isDynamic, out int vertexStrideSize)
        {
            // The out stride is set before any early return; zero tells the caller that nothing
            // was stored.
            vertexStrideSize = 0;
            if (drawData == null)
                return null;
            int iByteCount = 0;
            // Only one array is used: the first non-null one among FastPrimitiveVertices,
            // PrimitiveVertices and TextureVertices, in that order. Each choice also fixes the
            // vertex format and the stride.
            DrawDataDirectX drawDataDX = drawData as DrawDataDirectX;
            VertexBufferExt pOutBuffer = vertexBuffer as VertexBufferExt;
            VertexFormat vFormat;
            if (drawDataDX.FastPrimitiveVertices != null)
            {
                vFormat = FastColored2DVertexDirectX.Format;
                // The byte size is the element count times the struct stride, so 300 vertices with
                // stride S need 300 * S bytes. The same stride goes back to the caller for use in
                // SetStreamSource.
                iByteCount = drawDataDX.FastPrimitiveVertices.Length * FastColored2DVertexDirectX.StrideSize;
                vertexStrideSize = FastColored2DVertexDirectX.StrideSize;
            }
            else if (drawDataDX.PrimitiveVertices != null)
            {
                vFormat = Colored2DVertexDirectX.Format;
                iByteCount = drawDataDX.PrimitiveVertices.Length * Colored2DVertexDirectX.StrideSize;
                vertexStrideSize = Colored2DVertexDirectX.StrideSize;
            }
            else if (drawDataDX.TextureVertices != null)
            {
                vFormat = TransformedColoredTextured.Format;
                iByteCount = drawDataDX.TextureVertices.Length * TransformedColoredTextured.StrideSize;
                vertexStrideSize = TransformedColoredTextured.StrideSize;
            }
            else
                return null;


            // An empty array gives zero bytes and returns null. The buffer passed in is then
            // neither disposed nor written.
            if (iByteCount <= 0)
                return null;


            bool bCreateNewBuffer = false;
            // If the buffer already exits check if we need to create a new one
            if (pOutBuffer != null)
            {
                // The Tag is the BufferExtInfo attached when the buffer was created by this
                // method.
                BufferExtInfo tag = pOutBuffer.Tag as BufferExtInfo;
                // Recreation happens only when the data grows. Smaller data reuses the larger
                // buffer, so SizeInBytes records capacity, not content: a 1200-byte buffer is kept
                // for 600 bytes of vertices.
                if (tag.SizeInBytes < iByteCount)
                {
                    // This is to avoid a lot of updates on our GPU, but is ant
                    // really slow way ( profiled under 1ms on 3/4 buffers)
                    DisposeVertexBuffer(pOutBuffer);
                    pOutBuffer = null;
                    bCreateNewBuffer = true;
                }
            }
            else
            {
                //There are 3 vertex types
                if ((drawDataDX.FastPrimitiveVertices != null) || (drawDataDX.PrimitiveVertices != null) || (drawDataDX.TextureVertices != null))
                    bCreateNewBuffer = true;
            }

            if (bCreateNewBuffer)
            {
                // Dynamic buffers, and non-dynamic buffers in the WPF case, go to Pool.Default.
                // Other non-dynamic buffers use Pool.Managed. In Direct3D 9, default-pool
                // resources do not survive a device reset.
                if (isDynamic)
                {
                    pOutBuffer = new VertexBufferExt(this, m_dxDevice, iByteCount, Usage.Dynamic | Usage.WriteOnly, vFormat, Pool.Default);
                }
                else
                {
                    if (m_bIsWPFControl)
                        pOutBuffer = new VertexBufferExt(this, m_dxDevice, iByteCount, Usage.WriteOnly, vFormat, Pool.Default);
                    else
                        pOutBuffer = new VertexBufferExt(this, m_dxDevice, iByteCount, Usage.WriteOnly, vFormat, Pool.Managed);
                }
                // The capacity is recorded here, and later calls compare against it when deciding
                // whether to reuse the buffer.
                BufferExtInfo tag = new BufferExtInfo();
                tag.SizeInBytes = iByteCount;
                pOutBuffer.Tag = tag;
                AddVertexBufferToList(pOutBuffer);


            }

            // The lock below covers the whole capacity, not just the bytes of this call's data.
            BufferExtInfo ti = pOutBuffer.Tag as BufferExtInfo;
            int iByteSize = ti.SizeInBytes;
            // Count is reset so that a buffer that received no write reports zero vertices to the
            // draw methods.
            ti.Count = 0;


            //Update VB
            if (drawDataDX.FastPrimitiveVertices != null)
            {
                // Unlock is called inside the using block, before the stream is disposed. The
                // write starts at offset 0 and overwrites the front of the buffer.
                using (DataStream pStream = pOutBuffer.Lock(0, iByteSize, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.FastPrimitiveVertices);
                    pOutBuffer.Unlock();
                }
                // Count holds vertices, not bytes. The draw methods turn it into a primitive
                // count.
                ti.Count = drawDataDX.FastPrimitiveVertices.Length;
            }
            else if (drawDataDX.PrimitiveVertices != null)
            {
                //This should be easy since the declaration is the same as out data structure	
                using (DataStream pStream = pOutBuffer.Lock(0, iByteSize, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.PrimitiveVertices);
                    pOutBuffer.Unlock();
                }
                ti.Count = drawDataDX.PrimitiveVertices.Length;
            }
            else if (drawDataDX.TextureVertices != null)
            {
                using (DataStream pStream = pOutBuffer.Lock(0, iByteSize, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.TextureVertices);
                    pOutBuffer.Unlock();
                }
                ti.Count = drawDataDX.TextureVertices.Length;
            }
           

            return pOutBuffer;
        }

        #endregion
        #region Draw

        /// <summary>
        /// Draws with vertex buffer data as triangle list
        /// </summary>
        public override bool DrawWithVertexBufferData(object vertexBuffer, DrawData dd, int vertexStrideSize)
        {

            // The cast throws if dd is not a DrawDataDirectX; only the Type is taken from it.
            var type = ((DrawDataDirectX)dd).Type;
            return DrawWithVertexBufferData(vertexBuffer, type, vertexStrideSize);

        }
        private bool DrawWithVertexBufferData(object vb, DrawDataType enumType, int vertexStrideSize)
        {
            // Any VertexBuffer is accepted. A missing buffer or a different object type returns
            // false without touching the device.
            VertexBuffer pOutBuffer = vb as VertexBuffer;
            if (pOutBuffer == null)
                return false;

            // The stride must match the layout the buffer was filled with, which is the value
            // StoreVertexBufferDataFromVertices returned.
            m_dxDevice.SetStreamSource(0, pOutBuffer, 0, vertexStrideSize);
            BufferExtInfo tag = pOutBuffer.Tag as BufferExtInfo;
            int count = tag.Count;
            // Worked counts for 9 vertices: a triangle list draws 9 / 3 = 3 triangles, a line list
            // draws 9 / 2 = 4 lines (the leftover vertex is dropped), and a strip draws 9 - 1 = 8
            // segments. Any other type draws nothing yet still returns true.
            if (enumType == DrawDataType.TriangleListPrimitives)
            {
                m_dxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count / 3);
            }
            else if (enumType == DrawDataType.LineListPrimitives)
            {
                m_dxDevice.DrawPrimitives(PrimitiveType.LineList, 0, count / 2);
            }
            else if (enumType == DrawDataType.LineStripPrimitives)
            {
                m_dxDevice.DrawPrimitives(PrimitiveType.LineStrip, 0, count - 1);
            }

            return true;
        }


        public override bool DrawWithVertexAndIndexBufferData(object vb, object ib, int t, int vertexStrideSize)
        {
            var pOutBuffer = vb as VertexBuffer;
            var pOutIndexBuffer = ib as IndexBuffer;
            // The integer t is cast directly to DrawDataType, so its value must be one of that
            // enum's members.
            DrawDataType enumType = (DrawDataType)t;
            if (pOutBuffer == null)
                return false;

            // Without an index buffer the call falls back to a non-indexed draw with the same type
            // and stride.
            if (pOutIndexBuffer == null)
                return DrawWithVertexBufferData(pOutBuffer, enumType, vertexStrideSize);


            m_dxDevice.SetStreamSource(0, pOutBuffer, 0, vertexStrideSize);
            // The index binding is cleared again in every branch below, including the failing one,
            // so it does not outlast this call.
            m_dxDevice.Indices = pOutIndexBuffer;


            BufferExtInfo tagVB = pOutBuffer.Tag as BufferExtInfo;
            BufferExtInfo tagIB = pOutIndexBuffer.Tag as BufferExtInfo;

            int count = tagVB.Count;
            int countInd = tagIB.Count;

            if (enumType == DrawDataType.TriangleListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                // Arguments are base vertex 0, min index 0, count vertices, start index 0, and
                // countInd / 3 triangles. For example, 36 indices draw 12 triangles.
                m_dxDevice.DrawIndexedPrimitive(PrimitiveType.TriangleList, 0, 0, count, 0, countInd / 3);
                m_dxDevice.Indices = null;
            }
            else if (enumType == DrawDataType.TexturedTriangleListPrimitives)
            {
                // The textured type uses the transformed-coloured-textured declaration here, while
                // the 3D method below uses m_vdPositionNormalTextured.
                m_dxDevice.VertexDeclaration = m_vdTransformedColoredTextured;
                m_dxDevice.DrawIndexedPrimitive(PrimitiveType.TriangleList, 0, 0, count, 0, countInd / 3);
                m_dxDevice.Indices = null;
            }
            else
            {
                // Other types leave the stream source set, draw nothing and report false.
                m_dxDevice.Indices = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The 3D variant reads both buffers and the type from fields of DrawData3DDirectX instead
        /// of taking them as parameters.
        /// </summary>
        public override bool DrawWithVertexAndIndexBufferData3D(DrawData drawData)
        {
            var drawDataDX = drawData as DrawData3DDirectX;
            if (drawDataDX == null)
                return false;
            if ((drawDataDX.vertexBuffer == null) || (drawDataDX.vertexIndexs == null))
                return false;
            VertexBuffer pOutBuffer = drawDataDX.vertexBuffer;
            IndexBuffer pOutIndexBuffer = drawDataDX.vertexIndexs;
            DrawDataType3D enumType = drawDataDX.Type;
            if (pOutBuffer == null)
                return false;

            if (pOutIndexBuffer == null)
                return DrawWithVertexBufferData3D(pOutBuffer, enumType);

            // The stride is chosen from the type. Types other than the two triangle lists get the
            // PositionColored stride, but they end in the false branch below without drawing.
            int iCurrentStreamStride = 0;
            if (enumType == DrawDataType3D.TriangleListPrimitives)
            {
                iCurrentStreamStride = PositionNormalColored.StrideSize;
            }
            else if (enumType == DrawDataType3D.TexturedTriangleListPrimitives)
            {
                iCurrentStreamStride = PositionNormalTextured.StrideSize;
            }
            else
            {
                iCurrentStreamStride = PositionColored.StrideSize;
            }
            m_dxDevice.SetStreamSource(0, pOutBuffer, 0, iCurrentStreamStride);
            m_dxDevice.Indices = pOutIndexBuffer;


            BufferExtInfo tagVB = pOutBuffer.Tag as BufferExtInfo;
            BufferExtInfo tagIB = pOutIndexBuffer.Tag as BufferExtInfo;

            int count = tagVB.Count;
            int countInd = tagIB.Count;

            if (enumType == DrawDataType3D.TriangleListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                // As in the 2D path, countInd / 3 is the triangle count; Count values come from
                // the Store methods' Tags.
                m_dxDevice.DrawIndexedPrimitive(PrimitiveType.TriangleList, 0, 0, count, 0, countInd / 3);
                m_dxDevice.Indices = null;
            }
            else if (enumType == DrawDataType3D.TexturedTriangleListPrimitives)
            {
                // The declaration must agree with the PositionNormalTextured stride picked above
                // for the same type.
                m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
                m_dxDevice.DrawIndexedPrimitive(PrimitiveType.TriangleList, 0, 0, count, 0, countInd / 3);
                m_dxDevice.Indices = null;
            }
            else
            {
                m_dxDevice.Indices = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Draws with vertex buffer data as triangle list
        /// </summary>
        public override bool DrawWithVertexBufferData3D(object vbIn, DrawDataType3D type)
        {
            VertexBuffer pOutBuffer = vbIn as VertexBuffer;
            if (pOutBuffer == null)
                return false;
            // Every type other than the two triangle lists is given the PositionColored stride.
            int iCurrentStreamStride = 0;
            if (type == DrawDataType3D.TriangleListPrimitives)
            {
                iCurrentStreamStride = PositionNormalColored.StrideSize;
            }
            else if (type == DrawDataType3D.TriangleListPrimitivesValue)
            {
                iCurrentStreamStride = PositionNormalValue.StrideSize;
            }
            else
            {
                iCurrentStreamStride = PositionColored.StrideSize;
            }
            m_dxDevice.SetStreamSource(0, pOutBuffer, 0, iCurrentStreamStride);

            // Count is the vertex count written by StoreVertexBufferDataFrom3DVertices.
            BufferExtInfo ti = pOutBuffer.Tag as BufferExtInfo;
            int count = ti.Count;

            // Triangle types draw Count / 3 primitives, line lists Count / 2, and the strip Count
            // - 1; 10 strip vertices give 9 segments. Dots, textured triangle lists and any other
            // type return false after the stream has already been bound.
            if (type == DrawDataType3D.TriangleListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                m_dxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count / 3);
            }else if (type == DrawDataType3D.TriangleListPrimitivesValue)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
                m_dxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count / 3);
            }
            else if (type == DrawDataType3D.LineListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionColored;
                m_dxDevice.DrawPrimitives(PrimitiveType.LineList, 0, count / 2);
            }
            else if (type == DrawDataType3D.LineValue)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionValue;

                m_dxDevice.DrawPrimitives(PrimitiveType.LineList, 0, count / 2);
            }
            else if (type == DrawDataType3D.LineStripPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionColored;
                m_dxDevice.DrawPrimitives(PrimitiveType.LineStrip, 0, count - 1);
            }
            else
                return false;
            return true;
        }

        #endregion

        #region Store data

        /// <summary>
        /// The function is used to store data from vertices do vertex buffer object
        /// </summary>
        /// <param name="vertexBuffer"></param>
        /// <param name="ddIn"></param>
        public override object StoreVertexBufferDataFrom3DVertices(object vertexBuffer, DrawData ddIn, bool isDynamic)
        {
            // Input that is not a DrawData3DDirectX returns null, and the caller's buffer is left
            // as it was.
            DrawData3DDirectX dd = ddIn as DrawData3DDirectX;
            if (dd == null)
                return null;
            int iByteCount = 0;
            DrawData3DDirectX drawDataDX = dd;
            VertexBufferExt pOutBuffer = vertexBuffer as VertexBufferExt;
            // If the matching array is null or the type matches no branch, vFormat stays None and
            // the byte count stays 0. The creation path below then returns null.
            VertexFormat vFormat = VertexFormat.None;
            if (drawDataDX.Type == DrawDataType3D.TriangleListPrimitives)
            {
                if (drawDataDX.PrimitiveVerticesWithNormals != null)
                {
                    vFormat = PositionNormalColored.Format;
                    iByteCount = drawDataDX.PrimitiveVerticesWithNormals.Length * PositionNormalColored.StrideSize;
                }
            }
            else if (drawDataDX.Type == DrawDataType3D.TexturedTriangleListPrimitives)
            {
                if (drawDataDX.PositionNormalTextured != null)
                {
                    vFormat = PositionNormalTextured.Format;
                    iByteCount = drawDataDX.PositionNormalTextured.Length * PositionNormalTextured.StrideSize;
                }
            }
            else if ((drawDataDX.Type == DrawDataType3D.LineListPrimitives) || (drawDataDX.Type == DrawDataType3D.LineStripPrimitives))
            {
                vFormat = PositionColored.Format;
                // Both line types share PositionColored vertices taken from PrimitiveVertices.
                iByteCount = drawDataDX.PrimitiveVertices.Length * PositionColored.StrideSize;
            }
            else if ((drawDataDX.Type == DrawDataType3D.TriangleListPrimitivesValue) || (drawDataDX.Type == DrawDataType3D.TriangleListPrimitivesValue))
            {
                vFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                iByteCount = drawDataDX.PositionNormalValue.Length * PositionNormalValue.StrideSize;
            }
            else if (drawDataDX.Type == DrawDataType3D.Dots)
            {
                vFormat = PositionColored.Format;
                iByteCount = drawDataDX.Instance3DGeometry.Length * PositionColored.StrideSize;
            }


            bool bCreateNewBuffer = false;
            // If the buffer already exits check if we need to create a new one
            if ((pOutBuffer != null) && (!pOutBuffer.IsDisposed))
            {
                BufferExtInfo tag = (vertexBuffer as VertexBufferExt).Tag as BufferExtInfo;
                // As with 2D data, the buffer is recreated only on growth; smaller data reuses the
                // existing capacity.
                if (tag.SizeInBytes < iByteCount)
                {
                    DisposeVertexBuffer(pOutBuffer);
                    pOutBuffer = null;
                    bCreateNewBuffer = true;
                }
            }
            else
            {
                bCreateNewBuffer = true;
            }

            if (bCreateNewBuffer)
            {
                // The zero-size check applies only when a new buffer is needed. An existing buffer
                // that is large enough is kept even when iByteCount is 0.
                if (iByteCount <= 0)
                    return null;

                if (isDynamic)
                {
                    pOutBuffer = new VertexBufferExt(this, m_dxDevice, iByteCount, Usage.Dynamic | Usage.WriteOnly, vFormat, Pool.Default);
                }
                else
                {
                    // The pool choice follows the same rule as the 2D store: WPF or dynamic gives
                    // Pool.Default, otherwise Pool.Managed.
                    if (m_bIsWPFControl)
                        pOutBuffer = new VertexBufferExt(this, m_dxDevice, iByteCount, Usage.WriteOnly, vFormat, Pool.Default);
                    else
                        pOutBuffer = new VertexBufferExt(this, m_dxDevice, iByteCount, Usage.WriteOnly, vFormat, Pool.Managed);
                }
                BufferExtInfo tag = new BufferExtInfo();
                tag.SizeInBytes = iByteCount;
                pOutBuffer.Tag = tag;
                AddVertexBufferToList(pOutBuffer);
            }



            // The lock spans the full recorded capacity, which may exceed the size of this call's
            // data.
            BufferExtInfo ti = pOutBuffer.Tag as BufferExtInfo;
            int iByteSize = ti.SizeInBytes;
            ti.Count = 0;


            //Update VB
            if (drawDataDX.PrimitiveVerticesWithNormals != null)
            {
                using (DataStream pStream = pOutBuffer.Lock(0, iByteSize, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.PrimitiveVerticesWithNormals);
                    pOutBuffer.Unlock();
                }
                ti.Count = drawDataDX.PrimitiveVerticesWithNormals.Length;
            }
            else if (drawDataDX.PositionNormalTextured != null)
            {
                using (DataStream pStream = pOutBuffer.Lock(0, iByteSize, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.PositionNormalTextured);
                    pOutBuffer.Unlock();
                }
                ti.Count = drawDataDX.PositionNormalTextured.Length;
            }
            else if (drawDataDX.PrimitiveVertices != null)
            {
                using (DataStream pStream = pOutBuffer.Lock(0, iByteSize, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.PrimitiveVertices);
                    pOutBuffer.Unlock();
                }
                ti.Count = drawDataDX.PrimitiveVertices.Length;
            }
            else if (drawDataDX.PositionNormalValue != null)
            {
                using (DataStream pStream = pOutBuffer.Lock(0, iByteSize, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.PositionNormalValue);
                    pOutBuffer.Unlock();
                }
                // Count stays 0 when none of the four arrays is present.
                ti.Count = drawDataDX.PositionNormalValue.Length;
            }


            return pOutBuffer;
        }

        
        public override object StoreIndexBufferDataFromIndices(object indexBuffer, DrawData drawDataParam, bool isDynamic)
        {

            // Both 2D and 3D draw data reach this method through the shared DrawDataDirectXBase
            // type.
            DrawDataDirectXBase drawData = drawDataParam as DrawDataDirectXBase;
            if (drawData == null)
                return null;

            // With neither index array present, null is returned and the caller's index buffer is
            // left untouched.
            if ((drawData.Indices32 == null) && (drawData.Indices16 == null))
                return null;
            int iByteCount = 0;
            var drawDataDX = drawData;
            IndexBufferExt pOutIndexBuffer = indexBuffer as IndexBufferExt;
            // When both arrays are set, Indices32 wins. 36 indices take 144 bytes as 32-bit or 72
            // bytes as 16-bit.
            Format format = Format.Index32;
            if (drawDataDX.Indices32 != null)
            {
                iByteCount = drawDataDX.Indices32.Length * 4;

            }
            else if (drawDataDX.Indices16 != null)
            {
                iByteCount = drawDataDX.Indices16.Length * 2;
                format = Format.Index16;
            }

            // The index buffers can never have 0 length (Tests)
            bool bCreateNewBuffer = false;
            // If the buffer already exits check if we need to create a new one
            if ((pOutIndexBuffer != null) && (!pOutIndexBuffer.IsDisposed))
            {
                BufferExtInfo tag = pOutIndexBuffer.Tag as BufferExtInfo;
                // The buffer is also replaced when the index width changes, because its format is
                // fixed when it is created; 16-bit data arriving for a 32-bit buffer causes
                // recreation even when the size fits.
                if ((tag.SizeInBytes < iByteCount) || (pOutIndexBuffer.Description.Format != format))
                {
                    DisposeIndexBuffer(pOutIndexBuffer);
                    pOutIndexBuffer = null;
                    bCreateNewBuffer = true;
                }

            }
            else
                bCreateNewBuffer = true;

            if (bCreateNewBuffer)
            {
                if (isDynamic)
                {
                    // The last argument tells the constructor whether the buffer holds 16-bit
                    // indices, matching the format chosen above.
                    pOutIndexBuffer = new IndexBufferExt(this, m_dxDevice, iByteCount, Usage.Dynamic | Usage.WriteOnly, Pool.Default, format == Format.Index16);
                }
                else
                {
                    if (m_bIsWPFControl)
                        pOutIndexBuffer = new IndexBufferExt(this, m_dxDevice, iByteCount, Usage.WriteOnly, Pool.Default, format == Format.Index16);
                    else
                        pOutIndexBuffer = new IndexBufferExt(this, m_dxDevice, iByteCount, Usage.WriteOnly, Pool.Managed, format == Format.Index16);
                }
                BufferExtInfo tag = new BufferExtInfo();
                tag.SizeInBytes = iByteCount;
                pOutIndexBuffer.Tag = tag;
                AddIndexBufferToList(pOutIndexBuffer);
            }



            BufferExtInfo ti = pOutIndexBuffer.Tag as BufferExtInfo;
            // Count holds indices, which the draw methods divide by 3 to get triangles.
            ti.Count = 0;

            //Copy to GPU
            if (drawDataDX.Indices32 != null)
            {
                // Unlock happens inside the using block. The lock covers the recorded capacity,
                // and writing starts at offset 0.
                using (DataStream pStream = pOutIndexBuffer.Lock(0, ti.SizeInBytes, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.Indices32);
                    pOutIndexBuffer.Unlock();
                }
                ti.Count = drawDataDX.Indices32.Length;
            }
            else if (drawDataDX.Indices16 != null)
            {
                using (DataStream pStream = pOutIndexBuffer.Lock(0, ti.SizeInBytes, LockFlags.None))
                {
                    pStream.WriteRange(drawDataDX.Indices16);
                    pOutIndexBuffer.Unlock();
                }
                ti.Count = drawDataDX.Indices16.Length;
            }
            return pOutIndexBuffer;
        }

        #endregion
        /// <summary>
        /// Captures to hardware independent format
        /// </summary>
        public override IBitmapData CaptureToBitmap(ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions antialiasOptions)
        {
            // No capture is attempted without a valid device; the caller gets null.
            if (!IsValidDevice())
                return null;
            // The render-target surface obtained here is disposed at the end of the method.
            Surface pBackBufferSurface = m_dxDevice.GetRenderTarget(0);

            IBitmapData bitmapData = null;

            // The copy through a system-memory surface is used only without multisampling, and in
            // the WPF case only also on a Direct3D9Ex device. Otherwise the render-target surface
            // is wrapped directly. In Direct3D 9, GetRenderTargetData cannot read from a
            // multisampled source.
            bool bUseOffscreenSurface = m_bIsWPFControl
                ? ((m_pp.MultiSampleType == MultisampleType.None) && (m_bDirect3DIsEx))
                : (m_pp.MultiSampleType == MultisampleType.None);

            if (bUseOffscreenSurface)
            {
                try
                {
                    // The temporary surface uses the back-buffer size fields and the presentation
                    // back-buffer format, so those fields must match the render target for the
                    // copy to succeed.
                    Surface pTemporarySurface = Surface.CreateOffscreenPlain(m_dxDevice, m_iBackBufferW, m_iBackBufferH, m_pp.BackBufferFormat, Pool.SystemMemory);
                    m_dxDevice.GetRenderTargetData(pBackBufferSurface, pTemporarySurface);
                    bitmapData = new BitmapDataD9(pTemporarySurface);
                    pTemporarySurface.Dispose();
                }
                catch (SharpDXException ex)
                {
                    // On a SharpDX failure a warning is emitted and bitmapData stays null. That
                    // null still reaches AntiAliasBitmapData when options are given.
                    EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.Warning, ElvaRo.WPF.BindableCharting.EngineMessageType.SharpDXError, ex.ResultCode.ToString(), ex.Message, this, ex.Source, DateTime.Now);
                }
            }
            else
            {
                try
                {
                    bitmapData = new BitmapDataD9(pBackBufferSurface);
                }
                catch (SharpDXException ex)
                {
                    EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.Warning, ElvaRo.WPF.BindableCharting.EngineMessageType.SharpDXError, ex.ResultCode.ToString(), ex.Message, this, ex.Source, DateTime.Now);
                }
            }
            // Antialiasing runs on whichever result came out of either path.
            if (antialiasOptions != null)
                bitmapData = AntiAliasBitmapData(bitmapData, antialiasOptions);
            pBackBufferSurface.Dispose();
            return bitmapData;
        }

        /// <summary>
        /// Captures to byte array
        /// </summary>
        public override byte[] CaptureToByteArray(out int width, out int height, out ElvaRo.WPF.BindableCharting.PixelFormat format)
        {
            // The out values are set to -1 and None first, so an early null return reports no size
            // and no format.
            width = -1;
            height = -1;
            format = ElvaRo.WPF.BindableCharting.PixelFormat.None;

            // Unlike CaptureToBitmap, this method does not call IsValidDevice; it relies on
            // m_dxDevice being usable.
            Surface pBackBufferSurface = m_dxDevice.GetRenderTarget(0);
            if (pBackBufferSurface == null)
                return null;

            Format formatBackBuffer = pBackBufferSurface.Description.Format;
            // We only allow fixed format (in engine for now)
            if (formatBackBuffer != Format.A8R8G8B8)
            {
                EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.Warning,
                    ElvaRo.WPF.BindableCharting.EngineMessageType.InvalidSaveFileFormat,
                    "Unrecognized format of a backbuffer encountered.",
                    "Bacbuffer was expected to be of format ARGB but it is not, on byte array capture.", this, this,
                    DateTime.Now);

                // Could not determin format
                format = ElvaRo.WPF.BindableCharting.PixelFormat.None;
            }

            BitmapDataD9 bm = new BitmapDataD9(pBackBufferSurface);
            var size = bm.GetSize();
            width = (int)size.Width;
            height = (int)size.Height;
            // Every path that reaches this point reports ARGB, together with the size read from
            // the wrapped surface.
            format = ElvaRo.WPF.BindableCharting.PixelFormat.ARGB;

            var data = bm.GetData(false);
            pBackBufferSurface.Dispose();
            return data;
        }

        /// <summary>
        /// Capturing the current rendertarget
        /// </summary>
        /// <param name="texture"></param>
        public override IBitmapData CaptureRenderTargetToBitmap(int texture = -1)
        {
            // Delegates to the image-format capture with BMP; the default texture of -1 is passed
            // through unchanged.
            return CaptureRenderTargetToImageFormat(ImageFileFormat.Bmp, texture);
        }

        #region Misc

        /// <summary>
        /// Stuff happening before first draw call
        /// </summary>
        public override bool IsReadyForDrawing()
        {
            // A non-WPF engine can always draw. In WPF the front buffer must be available and the
            // D3DImage must exist.
            if(!m_bIsWPFControl)        
                return true;          
            
            return (FrontBufferAvailable && m_d3dImageWPF != null);
        }

        #endregion

        #region Size change by user

        /// <summary>
        /// Size change will be
        /// subject to reset mechanisms
        /// </summary>
        /// <param name="value"></param>
        public override void SetSizeChanged(bool value)
        {
            // Only the flag is stored; the reset mechanisms named in the summary read it later.
            m_bSizeChanged = value;
        }

        #endregion

        #region Lights

        /// <summary>
        /// Setting light to DX9 device
        /// </summary>
        /// <param name="lights"></param>
        /// <param name="cameraLocation"></param>
        public override void SetLighting(ElvaRo.WPF.BindableCharting.RDLight3DList lights,
                                         Vector3 cameraLocation)
        {
            // A null list returns early, keeping the previous device lights, effect values and
            // m_listLights.
            if (lights == null)
                return;

            // The list is rebuilt from scratch, so its order matches the device light slots.
            m_listLights.Clear();

            m_eyePosition = cameraLocation;

            // ct is the device light slot. It advances for every light, disabled ones included, so
            // slot n holds the n-th entry of lights.
            int ct = 0;

            m_iEnabledPointLightCount = 0;
            m_iEnabledDirectionalLightCount = 0;

            IList<Light3D> directionalLightsEnabled = new List<Light3D>();
            IList<Light3D> pointLightsEnabled = new List<Light3D>();

            foreach (var item in lights)
            {
                Light li = new Light();
                // Colours go through their ARGB integer form to build Color4 values for the device
                // light.
                li.Ambient = new Color4(item.m_ambientColor.ToArgb());

                li.Diffuse = new Color4(item.m_diffuseColor.ToArgb());
                li.Specular = new Color4(item.m_specularColor.ToArgb());

                // Any type other than Directional becomes a point light on the device, including
                // types that the counting switch below ignores.
                if (item.m_type == RenderingDefinitions.LightType.Directional)
                {
                    li.Type = SharpDX.Direct3D9.LightType.Directional;
                }
                else
                {
                    li.Type = SharpDX.Direct3D9.LightType.Point;
                }
                if (item.m_bLocationFromCamera)
                {
                    li.Position = cameraLocation;
                }
                else
                {
                    li.Position = new Vector3((float)item.m_location.X, (float)item.m_location.Y,
                                                       (float)item.m_location.Z);
                }
                // The direction is target minus position and is not normalized. A light at
                // (0,0,10) aimed at the origin gets (0,0,-10).
                li.Direction = new Vector3(((float)item.m_target.X - li.Position.X),
                                           ((float)item.m_target.Y - li.Position.Y),
                                           ((float)item.m_target.Z - li.Position.Z));

                li.Falloff = (float)item.m_dSpotlightDistribution;
                // The cone angle is converted from degrees to radians, and the inner cone Theta is
                // half of it. A 60 degree cone gives Phi of about 1.047 and Theta of about 0.524.
                li.Phi = (float)(item.m_dSpotlightConeAngle * Math.PI / 180);
                li.Theta = li.Phi / 2;
             
                // Every light gets the same fixed range, whatever the input says.
                li.Range = 5000f;
                li.Attenuation0 = (float)item.m_dAttn0;
                li.Attenuation1 = (float)item.m_dAttn1;
                li.Attenuation2 = (float)item.m_dAttn2;
                // Direct3D 9 divides by a0 + a1*d + a2*d*d, so all-zero attenuation is replaced by
                // constant 1: (0,0,0) becomes (1,0,0) and the light does not fade.
                if ((item.m_dAttn0 == 0) && (item.m_dAttn1 == 0) && (item.m_dAttn2 == 0))
                {
                    li.Attenuation0 = 1;
                }
                m_dxDevice.SetLight(ct, ref li);
                // Disabled lights are still written to their slot and are only switched off there.
                m_dxDevice.EnableLight(ct, item.m_bEnabled);
                m_listLights.Add(li);

                ct++;
                // Only enabled Directional and PointOfLight lights are counted for the effect. Any
                // other light still occupies a device slot but is not passed to the shader.
                if (item.m_bEnabled)
                switch (item.m_type)
                {
                    case RenderingDefinitions.LightType.Directional:
                        m_iEnabledDirectionalLightCount++;
                        directionalLightsEnabled.Add(item);
                        break;
                    case RenderingDefinitions.LightType.PointOfLight:
                        m_iEnabledPointLightCount++;
                        pointLightsEnabled.Add(item);
                        break;
                }


            }

            // Effect values are set only when an effect is current. The device lights above are
            // set either way.
            if (m_currentEffect != null)
            {
                m_currentEffect.SetValue("DirectionalLightCount", m_iEnabledDirectionalLightCount);
                m_currentEffect.SetValue("PointLightCount", m_iEnabledPointLightCount);
                m_currentEffect.SetValue("EyePosition", cameraLocation);

                // Effect array indices are dense over the enabled lights of each kind and do not
                // match device slots. With lights [point, directional, directional], the
                // directionals fill indices 0 and 1.
                for (int i = 0; i < m_iEnabledDirectionalLightCount; i++)
                {
                    var directionalLight = directionalLightsEnabled[i];
                    Vector3 lightLocation = new Vector3((float)directionalLight.m_location.X,
                                                 (float)directionalLight.m_location.Y,
                                                 (float)directionalLight.m_location.Z);
                    // A camera-located directional light aims from cameraLocation, matching the
                    // device light built above.
                    if (directionalLight.m_bLocationFromCamera)
                    {
                        lightLocation = cameraLocation;
                    }
                    Vector3 dir = new Vector3(((float)directionalLight.m_target.X - lightLocation.X),
                                               ((float)directionalLight.m_target.Y - lightLocation.Y),
                                               ((float)directionalLight.m_target.Z - lightLocation.Z));
                    // The shader receives a unit direction, unlike the unnormalized direction
                    // given to the device light.
                    dir.Normalize();
                    m_currentEffect.SetValue(String.Format("DirectionalLightDirection[{0}]",i), dir);
                    m_currentEffect.SetValue(String.Format("DirectionalLightDiffuseColor[{0}]", i), directionalLightsEnabled[i].m_diffuseColor.ToRawColor4());
                    m_currentEffect.SetValue(String.Format("DirectionalLightSpecularColor[{0}]", i), directionalLightsEnabled[i].m_specularColor.ToRawColor4());
                }
                for (int i = 0; i < m_iEnabledPointLightCount; i++)
                {
                    // Point positions come from the camera or from m_location, the same rule used
                    // for the device light.
                    m_currentEffect.SetValue(String.Format("PointLightPosition[{0}]", i), pointLightsEnabled[i].m_bLocationFromCamera ? cameraLocation : pointLightsEnabled[i].m_location.ToVector3());
                    m_currentEffect.SetValue(String.Format("PointLightDiffuseColor[{0}]", i), pointLightsEnabled[i].m_diffuseColor.ToRawColor4());
                    m_currentEffect.SetValue(String.Format("PointLightSpecularColor[{0}]", i), pointLightsEnabled[i].m_specularColor.ToRawColor4());
                    // The raw attenuation values are passed to the shader, without the all-zero
                    // substitution applied to the device light.
                    m_currentEffect.SetValue(String.Format("PointLightAttn012[{0}]", i), new Vector3((float)pointLightsEnabled[i].m_dAttn0, (float)pointLightsEnabled[i].m_dAttn1, (float)pointLightsEnabled[i].m_dAttn2));
                }
            }
        }

        /// <summary>
        /// Disable lights
        /// </summary>
        public override void DisableLights()
        {
            // Disables the first ten device light slots; SetLighting's data and the effect's light
            // counts are not changed.
            EnableLights(false);
        }

        private void EnableLights(bool enable)
        {
            // The loop always covers the first ten slots, however many lights SetLighting wrote.
            // Slots from ten upward keep their state.
            for (int i = 0; i < 10; i++)
            {
                m_dxDevice.EnableLight(i, enable);
            }
        }

        #endregion


        public override void SetClipPlane(int index, RawVector4 plane)
        {
            // Without a device the call does nothing, and the plane is not stored for later.
            if (m_dxDevice != null)
            {
                m_dxDevice.SetClipPlane(index, plane);
            }
        }
    }
}
