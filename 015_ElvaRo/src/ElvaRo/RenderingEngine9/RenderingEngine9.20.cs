/*
 * Moves 2D and 3D chart geometry into Direct3D 9 vertex and index buffers, draws from those
 * buffers, captures the rendered image, and pushes lights and clip planes to the device. The Store
 * methods reuse the buffer passed in when its recorded byte size covers the new data; otherwise
 * they dispose it and create a new one. Each Store method records the allocated byte size and the
 * written element count in a BufferExtInfo kept in the buffer's Tag. The Draw methods read that
 * count to work out primitive counts, so buffers given to them are expected to carry the Tag a
 * Store method sets. Indexed draws bind the index buffer for that call only and unbind it
 * afterward.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine.InternalExtensions;
using Extensions = ElvaRo.RenderingEngine.InternalExtensions.Extensions;
using LightType = ElvaRo.RenderingDefinitions.LightType;
using ElvaRo.WPF.Charting.Primitives;
using ElvaRo.RenderingDefinitions.InternalExtensions;

namespace ElvaRo.RenderingEngine9
{
    #region RenderingEngine

    internal partial class RenderingEngine9 : RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Fills a 2D vertex buffer from whichever vertex array of the draw data is set and returns
        /// the buffer the caller should keep for later calls. The stride goes out through
        /// vertexStrideSize and must be passed back to the Draw methods. Null draw data or no array
        /// set returns null with stride 0. An empty array also returns null, but the stride has
        /// already been set by then.
        /// </summary>
        public override object StoreVertexBufferDataFromVertices(object vertexBuffer, DrawData drawData, bool isDynamic, out int vertexStrideSize)
        {
            vertexStrideSize = 0;

            if (drawData == null) return null;

            int bufferSize = 0;

            DrawDataDirectX data = drawData as DrawDataDirectX;

            // An object that is not a VertexBufferExt counts as no buffer, so a new one is created
            // below.
            VertexBufferExt currentVB = vertexBuffer as VertexBufferExt;
            VertexFormat format;

            // The first non-null array decides the format and the stride; any later array is
            // ignored even if it is set.
            if (data.FastPrimitiveVertices != null)
            {
                format = FastColored2DVertexDirectX.Format;
                // Size is vertex count times stride, e.g. 300 fast vertices take 300 * 12 = 3600
                // bytes.
                bufferSize = data.FastPrimitiveVertices.Length * 12;
                vertexStrideSize = 12;
            }
            else if (data.PrimitiveVertices != null)
            {
                format = Colored2DVertexDirectX.Format;
                bufferSize = data.PrimitiveVertices.Length * 20;
                vertexStrideSize = 20;
            }
            else if (data.TextureVertices != null)
            {
                format = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;
                bufferSize = data.TextureVertices.Length * TransformedColoredTextured.StrideSize;
                vertexStrideSize = TransformedColoredTextured.StrideSize;
            }
            else return null;

            if (bufferSize == 0) return null;

            // A buffer is reused whenever its recorded size already covers the new data, so a
            // smaller update writes into the old, larger allocation. E.g. 200 vertices after 300
            // keep the 3600-byte buffer, and only Count drops to 200.
            bool reCreate = false;
            if (currentVB != null)
            {
                BufferExtInfo bi = (BufferExtInfo)currentVB.Tag;

                // Growing past the recorded size disposes the old buffer through the engine, and a
                // larger one is created below.
                if (bi.SizeInBytes < bufferSize)
                {
                    if (vertexBuffer != null && (vertexBuffer is VertexBufferExt))
                    {
                        DisposeVertexBuffer(vertexBuffer as VertexBufferExt);
                        vertexBuffer = null;
                        reCreate = true;
                    }
                }
            }
            else
            {
                // With no incoming buffer one is always created, since reaching this point means
                // one of the three arrays is set.
                if (data.FastPrimitiveVertices != null || data.PrimitiveVertices != null || data.TextureVertices != null)
                {
                    reCreate = true;
                }
            }

            if (reCreate)
            {
                // Dynamic buffers go into Pool.Default, as Direct3D 9 requires for dynamic usage.
                // Static buffers use Pool.Default for a WPF-hosted device and Pool.Managed
                // otherwise.
                if (isDynamic)
                    vertexBuffer = new VertexBufferExt(this, m_dxDevice, bufferSize, Usage.Dynamic | Usage.WriteOnly, format, Pool.Default);
                else
                {
                    if (m_bIsWPFControl)
                        vertexBuffer = new VertexBufferExt(this, m_dxDevice, bufferSize, Usage.WriteOnly, format, Pool.Default);
                    else vertexBuffer = new VertexBufferExt(this, m_dxDevice, bufferSize, Usage.WriteOnly, format, Pool.Managed);
                }

                // The Tag keeps the allocated byte size, which later calls compare against, and
                // the vertex count that the Draw methods read.
                BufferExtInfo bi = new BufferExtInfo();
                bi.SizeInBytes = bufferSize;
                (vertexBuffer as VertexBufferExt).Tag = bi;
                AddVertexBufferToList(vertexBuffer as VertexBufferExt);
            }

            // From here vertexBuffer is either the reused buffer or the new one; both carry a
            // BufferExtInfo Tag.
            BufferExtInfo bInfo = (vertexBuffer as VertexBufferExt).Tag as BufferExtInfo;
            int len = bInfo.SizeInBytes;

            // Count is cleared before writing so that it only ever reflects the array written
            // below.
            bInfo.Count = 0;
            if (data.FastPrimitiveVertices != null && data.FastPrimitiveVertices.Length > 0)
            {
                // The lock spans the whole allocated size, which can exceed the data. Only the
                // vertices written are counted, so bytes left past Count are not drawn by the Draw
                // methods here. Unlock runs inside the using block, before the stream is disposed.
                using (var stream = (vertexBuffer as VertexBufferExt).Lock(0, len, 0))
                {
                    stream.WriteRange(data.FastPrimitiveVertices);
                    (vertexBuffer as VertexBufferExt).Unlock();
                }

                bInfo.Count = data.FastPrimitiveVertices.Length;
            }
            else if (data.PrimitiveVertices != null && data.PrimitiveVertices.Length > 0)
            {
                using (DataStream stream = (vertexBuffer as VertexBufferExt).Lock(0, len, 0))
                {
                    stream.WriteRange(data.PrimitiveVertices);
                    (vertexBuffer as VertexBufferExt).Unlock();
                }

                bInfo.Count = data.PrimitiveVertices.Length;
            }
            else if (data.TextureVertices != null && data.TextureVertices.Length > 0)
            {
                using (var stream = (vertexBuffer as VertexBufferExt).Lock(0, len, 0))
                {
                    stream.WriteRange(data.TextureVertices);
                    (vertexBuffer as VertexBufferExt).Unlock();
                }

                bInfo.Count = data.TextureVertices.Length;
            }

            return vertexBuffer as VertexBufferExt;

        }

        /// <summary>
        /// Public entry for non-indexed 2D drawing. It takes only the primitive type from the draw
        /// data and relies on the buffer's Tag for the vertex count.
        /// </summary>
        public override bool DrawWithVertexBufferData(object vertexBuffer, DrawData dd, int vertexStrideSize)
        {

            DrawDataDirectX data = dd as DrawDataDirectX;
            DrawDataType dType = data.Type;
            return DrawWithVertexBufferData(vertexBuffer, dType, vertexStrideSize);
        }

        /// <summary>
        /// Binds the buffer to stream 0 with the caller's stride and draws it. No vertex
        /// declaration or FVF is set here, so whatever the device currently holds decides how the
        /// vertices are read. Returns false only when the object is not a vertex buffer; types
        /// other than the three handled draw nothing but still return true.
        /// </summary>
        private bool DrawWithVertexBufferData(object vb, DrawDataType enumType, int vertexStrideSize)
        {
            VertexBuffer vertexBuffer = vb as VertexBuffer;

            if (vertexBuffer == null) return false;

            #region SetStreamSource and Seldeclaration
            m_dxDevice.SetStreamSource(0, vertexBuffer, 0, vertexStrideSize);       
            #endregion

            #region Draw primitive

            // Primitive counts come from the stored vertex count: 300 vertices make 100 triangles
            // in a list, 150 lines in a line list, or 299 segments in a strip. Integer division
            // drops leftover vertices that don't fill a primitive.
            int numVertices = (vertexBuffer.Tag as BufferExtInfo).Count;
            if(enumType == DrawDataType.TriangleListPrimitives)
                m_dxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, numVertices/3);
            else if (enumType == DrawDataType.LineListPrimitives)
                m_dxDevice.DrawPrimitives(PrimitiveType.LineList, 0, numVertices/2);
            else if (enumType == DrawDataType.LineStripPrimitives)
                m_dxDevice.DrawPrimitives(PrimitiveType.LineStrip, 0, numVertices-1);
            #endregion
            return true;
        }

        /// <summary>
        /// Indexed 2D draw, with t being a DrawDataType passed as an int. A missing vertex buffer
        /// returns false, and a missing index buffer falls back to the non-indexed draw.
        /// </summary>
        public override bool DrawWithVertexAndIndexBufferData(object vb, object ib, int t, int vertexStrideSize)
        {
            SharpDX.Direct3D9.VertexBuffer vertexBuffer = vb as SharpDX.Direct3D9.VertexBuffer;
            SharpDX.Direct3D9.IndexBuffer indexBuffer = ib as IndexBuffer;
            DrawDataType t2 = (DrawDataType)t;

            if (vertexBuffer == null) return false;
            if (indexBuffer == null)
                return DrawWithVertexBufferData(vertexBuffer, t2, vertexStrideSize);

            #region SetStreamSource and SetDeclaration
                m_dxDevice.SetStreamSource(0, vertexBuffer, 0, vertexStrideSize);
                // The index buffer is bound for this call only. Each branch below sets Indices
                // back to null so that later non-indexed draws don't pick it up.
                m_dxDevice.Indices = indexBuffer;
            #endregion

            #region DrawIndexedPrimitive
            // numVertices tells the device how many vertices, from index 0, the indices may
            // reference. The triangle count comes from the index count instead, e.g. 600 indices
            // give 200 triangles.
            int numVertices = (vertexBuffer.Tag as BufferExtInfo).Count;

            BufferExtInfo bi = indexBuffer.Tag as BufferExtInfo;
            int indexCount = bi.Count;
            if (t2 == DrawDataType.TriangleListPrimitives)
            {
                // Plain triangle lists are read with the position-normal-colored declaration, and
                // textured ones with the transformed-colored-textured declaration.
                m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                m_dxDevice.DrawIndexedPrimitive(
                        PrimitiveType.TriangleList,
                        0, //baseVeretxIndex
                        0, //mininumIndex - mark which vertex is the first one from which the below vertex indexes are drawn. 
                        numVertices, // numVertices
                        0, //startIndex
                        indexCount / 3); // primitiveCount

                m_dxDevice.Indices = null;

            }
            else if (t2 == DrawDataType.TexturedTriangleListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdTransformedColoredTextured;
                m_dxDevice.DrawIndexedPrimitive(
                        PrimitiveType.TriangleList,
                        0, //baseVeretxIndex
                        0, //mininumIndex - mark which vertex is the first one from which the below vertex indexes are drawn. 
                        numVertices, // numVertices
                        0, //startIndex
                        indexCount / 3); // primitiveCount

                m_dxDevice.Indices = null;

            }
            else
            {
                // Any other type unbinds the index buffer and reports false without drawing.
                m_dxDevice.Indices = null;
                return false;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Indexed 3D draw that takes its buffers from the draw data rather than from parameters.
        /// Null draw data, a null vertex buffer or a null index buffer return false before anything
        /// is bound.
        /// </summary>
        public override bool DrawWithVertexAndIndexBufferData3D(DrawData drawData)
        {
            #region Collect
            DrawData3DDirectX dData = drawData as DrawData3DDirectX;
            if (dData == null || dData.vertexBuffer == null || dData.vertexIndexs == null) return false;

            VertexBuffer vertexBuffer = dData.vertexBuffer;
            IndexBuffer indexBuffer = dData.vertexIndexs;
            DrawDataType3D enumType = dData.Type;
            #endregion

            #region NullCheck
            if (vertexBuffer == null) return false;
            if (indexBuffer == null)
                return DrawWithVertexBufferData3D(vertexBuffer, enumType);
            #endregion

            int vertexStrideSize = 0;
            // Strides follow the formats chosen in StoreVertexBufferDataFrom3DVertices: 28 bytes
            // for position, normal and diffuse color (12 + 12 + 4), and 16 for position and color
            // (12 + 4). Only the two triangle list types are drawn below, so the 16-byte case ends
            // in the false branch.
            if (enumType == DrawDataType3D.TriangleListPrimitives)
                vertexStrideSize = 28;
            else if (enumType == DrawDataType3D.TexturedTriangleListPrimitives)
                vertexStrideSize = PositionNormalTextured.StrideSize;
            else
                vertexStrideSize = 16;


            #region Streamsource and vertexDeclaration
            m_dxDevice.SetStreamSource(0, vertexBuffer, 0, vertexStrideSize);
            m_dxDevice.Indices = indexBuffer;
            #endregion

            #region  DrawIndexedPrimitive
            // As in the 2D indexed draw, the vertex count bounds the referenced range and the
            // index count divided by 3 gives the triangle count.
            int numVertices = (vertexBuffer.Tag as BufferExtInfo).Count;
            int indexCount = (indexBuffer.Tag as BufferExtInfo).Count;

            if (enumType == DrawDataType3D.TriangleListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                m_dxDevice.DrawIndexedPrimitive(
                        PrimitiveType.TriangleList,
                        0, //baseVeretxIndex
                        0, //mininumIndex - mark which vertex is the first one from which the below vertex indexes are drawn. 
                        numVertices, // numVertices
                        0, //startIndex
                        indexCount / 3); // primitiveCount

                m_dxDevice.Indices = null;
            }
            else if (enumType == DrawDataType3D.TexturedTriangleListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
                m_dxDevice.DrawIndexedPrimitive(
                        PrimitiveType.TriangleList,
                        0, //baseVeretxIndex
                        0, //mininumIndex - mark which vertex is the first one from which the below vertex indexes are drawn. 
                        numVertices, // numVertices
                        0, //startIndex
                        indexCount / 3); // primitiveCount

                m_dxDevice.Indices = null;
            }
            else
            {
                m_dxDevice.Indices = null;
                return false;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Non-indexed 3D draw for the buffer passed in. Each handled type sets its own vertex
        /// declaration as well as the stride, so this path does not depend on earlier declaration
        /// state. Unknown types return false.
        /// </summary>
        public override bool DrawWithVertexBufferData3D(object vbIn, DrawDataType3D type)
        {
            VertexBuffer vertexBuffer = vbIn as VertexBuffer;
            if (vertexBuffer == null) return false;

            int vertexStrideSize = 0;
            // TriangleListPrimitivesValue takes its stride from PositionNormalValue. Every other
            // type, lines and strips included, uses the 16-byte position-and-color stride.
            if (type == DrawDataType3D.TriangleListPrimitives)
                vertexStrideSize = 28;
            else if (type == DrawDataType3D.TriangleListPrimitivesValue)
                vertexStrideSize = PositionNormalValue.StrideSize;
            else
                vertexStrideSize = 16;

            #region SetStreamSource
            m_dxDevice.SetStreamSource(0, vertexBuffer, 0, vertexStrideSize);
            #endregion

            #region Draw primitive
            // With 100 stored vertices this gives 33 triangles, 50 lines, or 99 strip segments.
            int numVertices = (vertexBuffer.Tag as BufferExtInfo).Count;
            if (type == DrawDataType3D.TriangleListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                m_dxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, numVertices / 3);
            }
            else if (type == DrawDataType3D.TriangleListPrimitivesValue)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
                m_dxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, numVertices / 3);
            }
            else if (type == DrawDataType3D.LineListPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionColored;
                m_dxDevice.DrawPrimitives(PrimitiveType.LineList, 0, numVertices / 2);
            }
            else if (type == DrawDataType3D.LineValue)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionValue;
                m_dxDevice.DrawPrimitives(PrimitiveType.LineList, 0, numVertices / 2);
            }
            else if (type == DrawDataType3D.LineStripPrimitives)
            {
                m_dxDevice.VertexDeclaration = m_vdPositionColored;
                m_dxDevice.DrawPrimitives(PrimitiveType.LineStrip, 0, numVertices - 1);
            }
            else
                return false;
            #endregion

            return true;
        }

        /// <summary>
        /// Fills a 3D vertex buffer and returns the buffer to keep. Byte size and vertex format
        /// come from the draw data's Type, but the array actually written is the first non-null one
        /// in the order normals, textured, plain, value, whatever the Type. Returns null for null
        /// draw data, or when a new buffer is needed and the computed size is zero.
        /// </summary>
        public override object StoreVertexBufferDataFrom3DVertices(object vertexBuffer, DrawData ddIn, bool isDynamic)
        {
            DrawData3DDirectX dd = ddIn as DrawData3DDirectX;
            if (dd == null) return null;

            int bufferSize = 0;

            DrawData3DDirectX data = dd;

            VertexBufferExt currentVB = vertexBuffer as VertexBufferExt;
            // Format and size stay 0 for a type not matched below, or when the array checked for
            // that type is null.
            VertexFormat format = 0;
            if (data.Type == DrawDataType3D.TriangleListPrimitives)
            {
                if (data.PrimitiveVerticesWithNormals != null)
                {
                    format = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                    // 28 bytes per vertex, so 1000 vertices need 28000 bytes.
                    bufferSize = data.PrimitiveVerticesWithNormals.Length * 28;
                }
            }
            else if (data.Type == DrawDataType3D.TexturedTriangleListPrimitives)
            {
                if (data.PositionNormalTextured != null)
                {
                    format = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Texture1;
                    bufferSize = data.PositionNormalTextured.Length * PositionNormalTextured.StrideSize;
                }
            }
            else if (data.Type == DrawDataType3D.LineListPrimitives
                || data.Type == DrawDataType3D.LineStripPrimitives)
            {
                format = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                bufferSize = data.PrimitiveVertices.Length * 16;
            }
            else if (data.Type == DrawDataType3D.TriangleListPrimitivesValue ||
                      data.Type == DrawDataType3D.TriangleListPrimitivesValue)
            {
                format = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                bufferSize = data.PositionNormalValue.Length * PositionNormalValue.StrideSize;
            }
            else if (data.Type == DrawDataType3D.Dots)
            {
                format = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                bufferSize = data.Instance3DGeometry.Length * 16;
            }

            bool reCreate = false;
            // A passed buffer that is already disposed counts as missing, so a new one is created
            // without disposing it again.
            if (currentVB != null && !currentVB.IsDisposed)
            {
                BufferExtInfo bi = (vertexBuffer as VertexBufferExt).Tag as BufferExtInfo;
                // Growth disposes the old buffer; an equal or smaller size keeps it and only
                // updates Count.
                if (bi.SizeInBytes < bufferSize)
                {
                    DisposeVertexBuffer(currentVB);
                    currentVB = null;
                    reCreate = true;
                }
            }
            else
            {
                reCreate = true;
            }

            if (reCreate)
            {
                // A zero size returns null only when a buffer would be created; a reused buffer
                // goes on to be written.
                if (bufferSize <= 0) return null;
                if (isDynamic) currentVB = new VertexBufferExt(this, m_dxDevice, bufferSize, Usage.Dynamic | Usage.WriteOnly, format, Pool.Default);
                else
                {
                    if (m_bIsWPFControl) 
                        currentVB = new VertexBufferExt(this, m_dxDevice, bufferSize, Usage.WriteOnly, format, Pool.Default);
                    else 
                        currentVB = new VertexBufferExt(this, m_dxDevice, bufferSize, Usage.WriteOnly, format, Pool.Managed);
                }
                BufferExtInfo bi = new BufferExtInfo();
                bi.SizeInBytes = bufferSize;
                (currentVB).Tag = bi;
                AddVertexBufferToList(currentVB);
            }

            // Count is cleared first, so if none of the four arrays is set the buffer comes back
            // with Count 0 and its triangle and line list draws are empty.
            BufferExtInfo biOut = (currentVB).Tag as BufferExtInfo;
            int len = biOut.SizeInBytes;

            biOut.Count = 0;
            if (data.PrimitiveVerticesWithNormals != null)
            {
                using (DataStream stream = (currentVB).Lock(0, len, 0))
                {
                    stream.WriteRange(data.PrimitiveVerticesWithNormals);
                    currentVB.Unlock();
                }
                biOut.Count = data.PrimitiveVerticesWithNormals.Length;
            }
            else if (data.PositionNormalTextured != null)
            {
                using (DataStream stream = (currentVB).Lock(0, len, 0))
                {
                    stream.WriteRange(data.PositionNormalTextured);
                    currentVB.Unlock();
                }
                biOut.Count = data.PositionNormalTextured.Length;
            }
            else if (data.PrimitiveVertices != null)
            {
                using (DataStream stream = (currentVB).Lock(0, len, 0))
                {
                    stream.WriteRange(data.PrimitiveVertices);
                    currentVB.Unlock();
                }
                biOut.Count = data.PrimitiveVertices.Length;
            }
            else if (data.PositionNormalValue != null)
            {
                using (DataStream stream = (currentVB).Lock(0, len, 0))
                {
                    stream.WriteRange(data.PositionNormalValue);
                    currentVB.Unlock();
                }
                biOut.Count = data.PositionNormalValue.Length;
            }
            return currentVB as VertexBufferExt;

        }

        /// <summary>
        /// Fills an index buffer from the 32-bit indices when present, otherwise from the 16-bit
        /// ones, and returns the buffer to keep. Null draw data, or neither index array set,
        /// returns null.
        /// </summary>
        public override object StoreIndexBufferDataFromIndices(object indexBuffer, DrawData drawDataParam, bool isDynamic)
        {
            #region Collect
            DrawDataDirectXBase drawData = drawDataParam as DrawDataDirectXBase;
            if (drawData == null) return null;
            if (drawData.Indices32 == null && drawData.Indices16 == null) return null;

            int indexBufferSize = 0;
            DrawDataDirectXBase data = drawData;

            IndexBufferExt currentIB = indexBuffer as IndexBufferExt;
            bool is16bit = false;
            if (data.Indices32 != null)
            {
                // Four bytes per 32-bit index and two per 16-bit index, so 600 indices take 2400
                // or 1200 bytes.
                indexBufferSize = data.Indices32.Length * 4;
            }
            else if (data.Indices16 != null)
            {
                indexBufferSize = data.Indices16.Length * 2;
                is16bit = true;
            }
            #endregion

            #region Collect current dispose etc..
            bool reCreate = false;
            // A disposed buffer is treated as absent and replaced.
            if (currentIB != null && !currentIB.IsDisposed)
            {
                BufferExtInfo bi = (indexBuffer as IndexBufferExt).Tag as BufferExtInfo;
                // Growth, or a change of index width, forces a new buffer.
                if (bi.SizeInBytes < indexBufferSize || currentIB.Description.Format != (is16bit ? Format.Index16 : Format.Index32))
                {
                    DisposeIndexBuffer(currentIB);
                    currentIB = null;
                    reCreate = true;
                }
            }
            else
            {
                reCreate = true;
            }
            #endregion

            #region Create new
            if (reCreate)
            {
                // Pool choice follows the vertex buffer rules: dynamic and WPF-hosted buffers go
                // into Pool.Default, others into Pool.Managed. is16bit is passed on for the index
                // width.
                if (isDynamic) currentIB = new IndexBufferExt(this, m_dxDevice, indexBufferSize, Usage.Dynamic | Usage.WriteOnly, Pool.Default, is16bit);
                else
                {
                    if (m_bIsWPFControl) 
                        currentIB = new IndexBufferExt(this, m_dxDevice, indexBufferSize, Usage.WriteOnly, Pool.Default, is16bit);
                    else 
                        currentIB = new IndexBufferExt(this, m_dxDevice, indexBufferSize, Usage.WriteOnly, Pool.Managed, is16bit);
                }
                BufferExtInfo bi = new BufferExtInfo();
                bi.SizeInBytes = indexBufferSize;
                (currentIB).Tag = bi;
                AddIndexBufferToList(currentIB);
            }
            #endregion

            #region Store
            BufferExtInfo biOut = (currentIB).Tag as BufferExtInfo;
            biOut.Count = 0;


            if (data.Indices32 != null)
            {
                // The whole allocation is locked. Count records how many indices were written, and
                // the indexed draws divide it by 3 for the triangle count.
                using (DataStream stream = (currentIB).Lock(0, biOut.SizeInBytes, 0))
                {
                    stream.WriteRange(data.Indices32);
                    currentIB.Unlock();
                }
                biOut.Count = (data.Indices32 as uint[]).Length;
            }
            else if (data.Indices16 != null)
            {
                using (DataStream stream = (currentIB).Lock(0, biOut.SizeInBytes, 0))
                {
                    stream.WriteRange(data.Indices16);
                    currentIB.Unlock();
                }
                biOut.Count = (data.Indices16 as ushort[]).Length;
            }
            #endregion

            return currentIB as IndexBufferExt;

        }

        /// <summary>
        /// Captures the current render target into bitmap data. Returns null when the device is
        /// invalid or the capture fails. SharpDX errors are reported as warnings through
        /// EmitEngineMessage rather than thrown.
        /// </summary>
        public override IBitmapData CaptureToBitmap(WPF.Charting.BitmapAntialiasOptions antialiasOptions)
        {
            IBitmapData returnValue = null;
            if (IsValidDevice() == false) return returnValue;

            Surface backBuffer = m_dxDevice.GetRenderTarget(0);

            // For a WPF-hosted device the copy path needs both no multisampling and an Ex device;
            // otherwise no multisampling is enough. When this is false the render target surface
            // itself is wrapped.
            bool isSuperSampled = m_bIsWPFControl ? (m_pp.MultiSampleType == MultisampleType.None && m_bDirect3DIsEx) : m_pp.MultiSampleType == MultisampleType.None;

            if (isSuperSampled)
            {
                try
                {
                    // GetRenderTargetData copies into a surface in system memory that matches the
                    // back buffer's size and format, which is where Direct3D 9 reads render target
                    // contents back to.
                    Surface destSurface = Surface.CreateOffscreenPlain(
                        m_dxDevice,
                        m_iBackBufferW,
                        m_iBackBufferH,
                        m_pp.BackBufferFormat,
                        Pool.SystemMemory);
                    m_dxDevice.GetRenderTargetData(backBuffer, destSurface);

                    returnValue = new ElvaRo.RenderingEngine.BitmapDataD9(destSurface);
                    // The staging surface is released as soon as the bitmap data has been built
                    // from it.
                    destSurface.Dispose();
                }
                catch (SharpDX.SharpDXException err)
                {
                    EmitEngineMessage(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.SharpDXError, err.ResultCode.ToString(), err.Message, this, err.Source, DateTime.Now);
                }
            }
            else
            {
                try
                {
                    returnValue = new ElvaRo.RenderingEngine.BitmapDataD9(backBuffer);
                }
                catch (SharpDX.SharpDXException err)
                {
                    EmitEngineMessage(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.SharpDXError, err.ResultCode.ToString(), err.Message, this, err.Source, DateTime.Now);
                }
            }
            // When options are given, the captured data is replaced by its antialiased version.
            if (antialiasOptions != null)
            {
                returnValue = AntiAliasBitmapData(returnValue, antialiasOptions);
            }
            // GetRenderTarget returns a new reference to the surface, so it is disposed here after
            // either path.
            backBuffer.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Captures the back buffer as raw bytes, along with its size and pixel format. When there
        /// is no render target it returns null, with width and height left at -1 and the format at
        /// None.
        /// </summary>
        public override byte[] CaptureToByteArray(out int width, out int height, out ElvaRo.WPF.Charting.PixelFormat format)
        {
            width = -1;
            height = -1;
            format = ElvaRo.WPF.Charting.PixelFormat.None;        

            Surface backBuffer = m_dxDevice.GetRenderTarget(0);

            if (backBuffer == null) return null;


            // A back buffer that is not A8R8G8B8 trips an assert in debug builds and sends a
            // warning message.
            Debug.Assert(backBuffer.Description.Format == Format.A8R8G8B8, "Unrecognized pixelformat on DX9 drawing!");
            if (backBuffer.Description.Format != Format.A8R8G8B8)
            {
                EmitEngineMessage(ElvaRo.WPF.Charting.MessageSeverity.Warning,
                    ElvaRo.WPF.Charting.EngineMessageType.InvalidSaveFileFormat, "Unrecognized format of a backbuffer encountered.", "Bacbuffer was expected to be of format ARGB but it is not, on byte array capture.", this, this, DateTime.Now);
                format = ElvaRo.WPF.Charting.PixelFormat.None;
            }

            BitmapDataD9 bitmapData = new BitmapDataD9(backBuffer);
            SizeFloat backBufferSize = bitmapData.GetSize();
            // The size is read as floats from the bitmap data and truncated to whole pixels.
            width = (int)backBufferSize.Width;
            height = (int)backBufferSize.Height;
            format = ElvaRo.WPF.Charting.PixelFormat.ARGB;

            var data = bitmapData.GetData(false);
            backBuffer.Dispose();
            return data;
        }

        public override IBitmapData CaptureRenderTargetToBitmap(int texture = -1)
        {
            // Bitmap capture goes through the image-format capture with BMP; the texture argument,
            // -1 by default, is passed through unchanged.
            return CaptureRenderTargetToImageFormat(ImageFileFormat.Bmp, texture);
        }

        public override bool IsReadyForDrawing()
        {
            // A window-hosted engine is always ready; a WPF-hosted one needs FrontBufferAvailable
            // and m_d3dImageWPF set.
            return (m_bIsWPFControl == false || (FrontBufferAvailable == true && m_d3dImageWPF != null));
        }

        public override void SetSizeChanged(bool value)
        {
            // Only records the flag; acting on it is left to whatever reads m_bSizeChanged.
            m_bSizeChanged = value;
        }

        /// <summary>
        /// Set lighting additionally into shader
        /// </summary>
        public override void SetLighting(WPF.Charting.RDLight3DList lights, Vector3 cameraLocation)
        {
            // A null list returns before anything changes, so the previous lights, eye position
            // and counts stay in effect.
            if(lights == null)  return;
            // Every call rebuilds m_listLights and both enabled counts from scratch.
            m_listLights.Clear();

            m_eyePosition = cameraLocation;
         
            // idx is the device light slot. Each light takes the next slot in list order, enabled
            // or not, so slot numbers match list positions.
            int idx = 0;
            m_iEnabledPointLightCount = 0;
            m_iEnabledDirectionalLightCount = 0;
            IList<Light3D> directionalLights = new List<Light3D>();
            IList<Light3D> pointLights = new List<Light3D>();
            foreach (Light3D l in lights)
            {
                SharpDX.Direct3D9.Light light = new SharpDX.Direct3D9.Light();
                light.Ambient = new SharpDX.Color4(l.m_ambientColor.ToArgb());
                light.Diffuse = new SharpDX.Color4(l.m_diffuseColor.ToArgb());
                light.Specular = new SharpDX.Color4(l.m_specularColor.ToArgb());

                // Every non-directional light becomes a Direct3D point light on the device.
                if (l.m_type == LightType.Directional)
                    light.Type = SharpDX.Direct3D9.LightType.Directional;
                else
                    light.Type = SharpDX.Direct3D9.LightType.Point;

                if (l.m_bLocationFromCamera)
                {
                    light.Position = cameraLocation;
                }
                else
                {
                    light.Position = new Vector3((float)l.m_location.X, (float)l.m_location.Y, (float)l.m_location.Z);
                }

                // The direction points from the light's position to its target and is left
                // unnormalized for the device. E.g. a light at (0, 0, 10) aimed at the origin gets
                // (0, 0, -10).
                light.Direction = new Vector3((float)l.m_target.X - light.Position.X,
                    (float)l.m_target.Y - light.Position.Y,
                    (float)l.m_target.Z - light.Position.Z);

                light.Falloff = (float)l.m_dSpotlightDistribution;
                // The cone angle is given in degrees. 60 degrees becomes a Phi of about 1.047
                // radians, and Theta, the inner cone, is half of that, about 0.524.
                light.Phi = (float)(l.m_dSpotlightConeAngle * Math.PI / 180.0);
                light.Theta = light.Phi / 2.0f;

                light.Range = 5000;

                light.Attenuation0 = (float)l.m_dAttn0;
                light.Attenuation1 = (float)l.m_dAttn1;
                light.Attenuation2 = (float)l.m_dAttn2;

                // Direct3D divides by the sum of the attenuation terms, so all zeros would give no
                // usable value. Constant attenuation is set to 1 instead, giving an attenuation
                // factor of 1 at any distance within Range.
                if (l.m_dAttn0 == 0 && l.m_dAttn1 == 0 && l.m_dAttn2 == 0)
                    light.Attenuation0 = 1;

                // Disabled lights are still written to their slot and then switched off, which
                // keeps slots aligned with the list.
                this.m_dxDevice.SetLight(idx, ref light);
                this.m_dxDevice.EnableLight(idx, l.m_bEnabled);

                m_listLights.Add(light);

                idx++;

                // The shader counts include only enabled directional and point lights; other
                // light types go to the device only.
                if (l.m_bEnabled)
                switch (l.m_type)
                {
                    case LightType.Directional:
                        m_iEnabledDirectionalLightCount++;
                        directionalLights.Add(l);
                        break;
                    case LightType.PointOfLight:
                        m_iEnabledPointLightCount++;
                        pointLights.Add(l);
                        break;
                }

            }
            // The effect receives only the enabled directional and point lights, packed into
            // arrays indexed from 0 in their list order. With no current effect, only the device
            // lights are set.
            if (m_currentEffect != null)
            {
                m_currentEffect.SetValue("DirectionalLightCount", m_iEnabledDirectionalLightCount);
                m_currentEffect.SetValue("PointLightCount", m_iEnabledPointLightCount);

                m_currentEffect.SetValue("EyePosition", cameraLocation);


                for (int i = 0; i < m_iEnabledDirectionalLightCount; i++)
                {
                    Light3D l = directionalLights[i];
                    // The position is recomputed the same way as for the device light, with the
                    // camera position taking precedence when the light follows the camera.
                    Vector3 loc = new Vector3((float)l.m_location.X, (float)l.m_location.Y, (float)l.m_location.Z);
                    if (l.m_bLocationFromCamera) { loc = cameraLocation; }
                    Vector3 dir = new Vector3(
                        (float)l.m_target.X - loc.X,
                        (float)l.m_target.Y - loc.Y,
                        (float)l.m_target.Z - loc.Z);
                    // Unlike the device direction, the shader direction is normalized, so (0, 0,
                    // -10) becomes (0, 0, -1).
                    dir.Normalize();

                    m_currentEffect.SetValue(string.Format("DirectionalLightDirection[{0}]", i), dir);
                    m_currentEffect.SetValue(string.Format("DirectionalLightDiffuseColor[{0}]", i), directionalLights[i].m_diffuseColor.ToRawColor4());
                    m_currentEffect.SetValue(string.Format("DirectionalLightSpecularColor[{0}]", i), directionalLights[i].m_specularColor.ToRawColor4());
                }

                for (int i = 0; i < m_iEnabledPointLightCount; i++)
                {
                    // Point lights that follow the camera get the camera position, as on the device.
                    m_currentEffect.SetValue(string.Format("PointLightPosition[{0}]", i), pointLights[i].m_bLocationFromCamera ? cameraLocation : pointLights[i].m_location.ToVector3());
                    m_currentEffect.SetValue(string.Format("PointLightDiffuseColor[{0}]", i), pointLights[i].m_diffuseColor.ToRawColor4());
                    m_currentEffect.SetValue(string.Format("PointLightSpecularColor[{0}]", i), pointLights[i].m_specularColor.ToRawColor4());
                    // The three attenuation factors reach the shader as given, packed into one
                    // vector. The substitution of 1 for all-zero values is made only on the device
                    // light.
                    m_currentEffect.SetValue(string.Format("PointLightAttn012[{0}]", i), new Vector3((float)pointLights[i].m_dAttn0, (float)pointLights[i].m_dAttn1, (float)pointLights[i].m_dAttn2));
                }


            }
        }

        /// <summary>
        /// Disable any additional lighting
        /// </summary>
        public override void DisableLights()
        {
            // Only switches device lights off; the light parameters and the shader counts set by
            // SetLighting stay as they are.
            EnableLights(false);
        }

        /// <summary>
        /// Enable / Disable additional lightsources
        /// </summary>
        private void EnableLights(bool enable)
        {
            // Toggles device light slots 0 to 9 whether or not SetLighting filled them. A later
            // SetLighting call enables or disables each listed light by its own flag.
            for (int i = 0; i < 10; i++)
                this.m_dxDevice.EnableLight(i, enable);
        }
        #endregion

        public override void SetClipPlane(int index, RawVector4 plane)
        {
            // Ignored while there is no device; otherwise the index and plane go to the device
            // unchanged.
            if (m_dxDevice != null)
                m_dxDevice.SetClipPlane(index, plane);
        }
    }
}
