#region Warnings prevented
#pragma warning disable CS0414
#pragma warning disable CS0683

#endregion
// <Generated>
//      This main implementation is compiled ONLY in configuration, in which Conditional compilation symbol "RENDERINGENGINE11" is defined
// </Generated>      


#if RENDERINGENGINE11
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System.IO;
using System.Collections;

using Buffer = SharpDX.Direct3D11.Buffer;
using MapFlags = SharpDX.Direct3D11.MapFlags;

#if !(OS_Android)
using System.Drawing;
#endif

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Rendering engine implementation, using Microsoft Direct3D11.
    /// </summary>
    internal partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, IDebugRE
    {
        #region Functions

        /// <summary>
        /// Sort: partially sorted arrays
        /// </summary>
        /// <param name="aRangeIndex">triangle index for each of the ordering ranges</param>
        /// <param name="aRangeMaxIndex">max allowed triangle for each ordering range (exclusive)</param>
        /// <param name="iSubCount">total amount of triangles</param>
        void MergePartiallySortedArray(int[] aRangeIndex, int[] aRangeMaxIndex, int iSubCount)
        {
            List<int> lst = new List<int>(iSubCount);
            int dst_i = 0;

            for (int tri = 0; tri < m_aTriangleSortDataSrc.Length; tri++)
            {
                int iMaxId = -1;

                float maxD = float.MinValue;


                int iIdOffset = 0;
                for (int r = 0; r < aRangeIndex.Length; r++)
                {
                    int curr = aRangeIndex[r];
                    if (curr >= aRangeMaxIndex[r])
                        continue;
                    else
                    {
                        iIdOffset = r;
                        break;
                    }
                }

                for (int r = iIdOffset; r < aRangeIndex.Length; r++)
                {
                    int curr = aRangeIndex[r];
                    if (curr >= aRangeMaxIndex[r])
                        continue;

                    if (maxD < m_aTriangleSortDataSrc[curr].Distance0)
                    {
                        iMaxId = r;
                        maxD = m_aTriangleSortDataSrc[curr].Distance0;
                        lst.Clear();
                    }
                    else if (m_aTriangleSortDataSrc[curr].Distance0 == maxD)
                        lst.Add(r);
                }

                if (0 <= iMaxId)
                {
                    this.m_aTriangleSortDataDst[dst_i++] = this.m_aTriangleSortDataSrc[aRangeIndex[iMaxId]];
                    aRangeIndex[iMaxId]++;
                }


                for (int i = 0; i < lst.Count; i++)
                {
                    int id = lst[i];
                    this.m_aTriangleSortDataDst[dst_i++] = this.m_aTriangleSortDataSrc[aRangeIndex[id]];
                    aRangeIndex[id]++;
                }

                if (m_aTriangleSortDataDst.Length == dst_i)
                    return;

                lst.Clear();
            }

        }

        void Order3DTrianglesInContainer_orig<TYPE>(ref TYPE[] aData, ref uint[] aIndex, Vector3 camera) where TYPE : ElvaRo.RenderingEngine.IPositionContainer
        {
            int iData = (aIndex != null) ? aIndex.Length : ((aData != null) ? aData.Length : 0);
            int iTriangleCount = iData / 3;


            if (this.m_aTriangleSortDataSrc == null || m_aTriangleSortDataSrc.Length != iTriangleCount)
            {
                this.m_aTriangleSortDataSrc = new SortData[iTriangleCount];
                this.m_aTriangleSortDataDst = new SortData[iTriangleCount];
            }

            SortData[] aTriangleSortData = this.m_aTriangleSortDataSrc;

            var aDataRef = aData;
            var aIndexRef = aIndex;


            Parallel.For(0, iTriangleCount, delegate (int i)
            {
                int tri0 = i * 3;

                int i0 = tri0;
                int i1 = tri0 + 1;
                int i2 = tri0 + 2;

                if (aIndexRef != null)
                {
                    i0 = (int)aIndexRef[tri0];
                    i1 = (int)aIndexRef[tri0 + 1];
                    i2 = (int)aIndexRef[tri0 + 2];
                }


                Vector3 tmp = aDataRef[i0].Position + aDataRef[i1].Position + aDataRef[i2].Position;
                tmp /= 3f;

                SharpDX.Vector3.DistanceSquared(ref tmp, ref camera, out float dist);
                aTriangleSortData[i] = new SortData(dist, tri0);
            });

            Array.Sort(aTriangleSortData, 0, (aTriangleSortData.Length));

            if (aIndex != null)
            {
                UpdateIndex(ref aIndex, aTriangleSortData);
            }
            else
            {
                TYPE[] aDataSorted = new TYPE[iData];

                Parallel.For(0, iTriangleCount, delegate (int i)
                {
                    int i_dst_start = i * 3;
                    int src_id = aTriangleSortData[i].Index;
                    aDataSorted[i_dst_start] = aDataRef[src_id];
                    aDataSorted[i_dst_start + 1] = aDataRef[src_id + 1];
                    aDataSorted[i_dst_start + 2] = aDataRef[src_id + 2];
                });

                aData = aDataSorted;
            }
        }

        void SetupMultiSeriesState(BufferWrapper bufferWrapper, bool isSingleFloat, float lineWidth)
        {
            if (bufferWrapper == null)
                return;

            if (m_lastPrimitiveTopology != PrimitiveTopology.LineStrip)
            {
                m_lastPrimitiveTopology = PrimitiveTopology.LineStrip;
                m_context.InputAssembler.PrimitiveTopology = m_lastPrimitiveTopology;
            }

            //update shaders
            if (isSingleFloat)
            {
                if (m_lastInputLayout != m_inputLayoutFloat)
                {
                    m_lastInputLayout = m_inputLayoutFloat;
                    m_context.InputAssembler.InputLayout = m_lastInputLayout;
                }

                if (m_lastVertexShader != m_vertexShaderVSFloatArray)
                {
                    m_lastVertexShader = m_vertexShaderVSFloatArray;
                    m_context.VertexShader.Set(m_lastVertexShader);
                }

                bool useClampGeom = !(1f < lineWidth);
                if (useClampGeom)
                {
                    if (m_lastGS != m_geometryShaderLineListClamped)
                    {
                        m_lastGS = m_geometryShaderLineListClamped;
                        m_context.GeometryShader.Set(m_lastGS);
                    }
                }
                else
                {
                    if (m_lastGS != m_geometryShaderLineListFloatArray)
                    {
                        m_lastGS = m_geometryShaderLineListFloatArray;
                        m_context.GeometryShader.Set(m_lastGS);
                    }
                }

                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(bufferWrapper.Buffer, 4, 0));
            }
            else
            {
                if (m_lastInputLayout != m_inputLayoutFloatPoint)
                {
                    m_lastInputLayout = m_inputLayoutFloatPoint;
                    m_context.InputAssembler.InputLayout = m_lastInputLayout;
                }

                if (m_lastVertexShader != m_vertexShaderOFXY)
                {
                    m_lastVertexShader = m_vertexShaderOFXY;
                    m_context.VertexShader.Set(m_lastVertexShader);
                }

                if (m_lastGS != m_geometryShaderLineListFloatArray)
                {
                    m_lastGS = m_geometryShaderLineListFloatArray;
                    m_context.GeometryShader.Set(m_lastGS);
                }

                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(bufferWrapper.Buffer, 8, 0));
            }

            if (m_lastPixelShader != m_pixelShaderPSFloatArray)
            {
                m_lastPixelShader = m_pixelShaderPSFloatArray;
                m_context.PixelShader.Set(m_lastPixelShader);
            }

            //textures & resources
            m_context.VertexShader.SetShaderResource(3, m_viewFor2DArrayForFloatArrayData);
        }
        #region GPU Buffer

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal unsafe void UpdateVBFromMSData(DrawDataSimple ddMS, double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
        {
            DataBox rawBufferData;
            lock (m_context)
            {
                rawBufferData = m_context.MapSubresource(ddMS.VertexBuffer.Buffer, 0, MapMode.WriteDiscard, MapFlags.None);
            }
            ddMS.m_bRefreshRequired = false;
            properties.RequireRefresh = false;

            

                float* pStartOfBuffer = (float*)(rawBufferData.DataPointer);

                int iSeriesCount = properties.Color.Length;

                //multi-threading
                if (properties.Multithreading && 1 < iSeriesCount)
                {
                    System.Threading.Tasks.Parallel.For(0, iSeriesCount, delegate (int iSeries)
                    {
                        float* pFloat = pStartOfBuffer + properties.VbStartIndex[iSeries];

                        if (aaData[iSeries] != null)
                            CopyDataToVB(aaData[iSeries], properties, iSeries, pFloat);
                        else if (aaaBlockData[iSeries] != null)
                            CopyDataToVB(aaaBlockData[iSeries], properties, iSeries, pFloat);
                        else if (aaaBlockDataDouble[iSeries] != null)
                            CopyDataToVB(aaaBlockDataDouble[iSeries], properties, iSeries, pFloat);
                    });
                }
                else //single thread
                {
                    for (int iSeries = 0; iSeries < iSeriesCount; iSeries++)
                    {

                        float* pFloat = pStartOfBuffer + properties.VbStartIndex[iSeries];

                        if (aaData[iSeries] != null)
                            CopyDataToVB(aaData[iSeries], properties, iSeries, pFloat);
                        else if (aaaBlockData[iSeries] != null)
                            CopyDataToVB(aaaBlockData[iSeries], properties, iSeries, pFloat);
                        else if (aaaBlockDataDouble[iSeries] != null)
                            CopyDataToVB(aaaBlockDataDouble[iSeries], properties, iSeries, pFloat);
                    }
                }
            

            ddMS.VertexDataDirty = true;
            lock (m_context)
            {
                m_context.UnmapSubresource(ddMS.VertexBuffer.Buffer, 0);
            }

            return;

            
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe static void CopyDataToVB(double[,] aData, MultiSeriesCommonProperties properties, int iSeries, float* pFloat)
        {
            if (aData == null || properties.PointCount[iSeries] < 1 || 1 > properties.RenderCount[iSeries])
                return;

            int iLength = aData.GetLength(0);

            int startIndex = properties.AllStartIndex[iSeries];
            int endIndex = properties.NewEndIndex[iSeries];

            double offsetX = aData[startIndex, 0];
            double factorX = properties.AxisFactor[iSeries, 0];
            double offsetY = properties.AxisMin[iSeries, 1];
            double factorY = properties.AxisFactor[iSeries, 1];

            //first point is different: it is repeated in the line-strip representation, for correct rendering
            *pFloat++ = (float)((aData[startIndex, 0] - offsetX) * factorX);
            *pFloat++ = (float)((aData[startIndex, 1] - offsetY) * factorY);
            *pFloat++ = (float)((aData[startIndex, 2] - offsetX) * factorX);
            *pFloat++ = (float)((aData[startIndex, 3] - offsetY) * factorY);

            int iLoop = properties.RenderCount[iSeries] / 2;
            while (0 < iLoop--)
            {
                startIndex++;
                if (startIndex == iLength)
                    startIndex = 0;

                *pFloat++ = (float)((aData[startIndex, 0] - offsetX) * factorX);
                *pFloat++ = (float)((aData[startIndex, 1] - offsetY) * factorY);
                *pFloat++ = (float)((aData[startIndex, 2] - offsetX) * factorX);
                *pFloat++ = (float)((aData[startIndex, 3] - offsetY) * factorY);
            }
        }


        /// <summary>
        /// huge data support
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe static void CopyDataToVB(double[][,] aaData, MultiSeriesCommonProperties properties, int iSeries, float* pFloat)
        {
            if (aaData == null || properties.PointCount[iSeries] < 1 || 1 > properties.RenderCount[iSeries])
                return;

            var startIndex = properties.AllStartIndex[iSeries];
            var endIndex = properties.NewEndIndex[iSeries];
            var renderIndex = properties.RenderIndex[iSeries];
            var renderCount = properties.RenderCount[iSeries]; 


            double[,] aCurrentBlockData = aaData[startIndex];
            int iLength = aCurrentBlockData.GetLength(0);
            bool bStop = false;

            if (properties.OptimizeVertexBuffer[iSeries])
            {
                if (renderIndex + renderCount <= iLength)
                {
                    iLength = renderIndex + renderCount;
                    bStop = true;
                }
            }

            double refOffsetX = aCurrentBlockData[renderIndex, 0];
            double factorX = properties.AxisFactor[iSeries, 0];
            double offsetY = properties.AxisMin[iSeries, 1];
            double factorY = properties.AxisFactor[iSeries, 1];


            for (int dataIndex = renderIndex; dataIndex < iLength; dataIndex++)
            {
                *pFloat++ = (float)((aCurrentBlockData[dataIndex, 0] - refOffsetX) * factorX);
                *pFloat++ = (float)((aCurrentBlockData[dataIndex, 1] - offsetY) * factorY);
            }

            if (bStop)
                return;

            var currPointCount = iLength - renderIndex;

            int arrayLength = aaData.GetLength(0);

            while (!bStop)
            {
                if (renderCount <= currPointCount)
                    return;

                startIndex++;
                if (startIndex == arrayLength)
                    startIndex = 0;

                aCurrentBlockData = aaData[startIndex];
                iLength = aCurrentBlockData.GetLength(0);
                currPointCount = currPointCount + iLength;

                if (properties.OptimizeVertexBuffer[iSeries])
                {
                    if (renderCount < currPointCount)
                    {
                        iLength = iLength - (currPointCount - renderCount);
                        bStop = true;
                    }
                }

                for (int dataIndex = 0; dataIndex < iLength; dataIndex++)
                {
                    *pFloat++ = (float)((aCurrentBlockData[dataIndex, 0] - refOffsetX) * factorX);
                    *pFloat++ = (float)((aCurrentBlockData[dataIndex, 1] - offsetY) * factorY);
                }
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe static void CopyDataToVB(float[][] aaData, MultiSeriesCommonProperties properties, int iSeries, float* pFloat)
        {
            var renderCount = properties.RenderCount[iSeries];
            if (aaData == null || properties.PointCount[iSeries] < 1 || 1 > renderCount)
                return;

            var startIndex = properties.AllStartIndex[iSeries];
            var endIndex = properties.NewEndIndex[iSeries];
            var renderIndex = properties.RenderIndex[iSeries];

            float[] aCurrentBlockData = aaData[startIndex];
            int iLength = aCurrentBlockData.Length;

            if (properties.OptimizeVertexBuffer[iSeries])
            {
                if (renderCount < iLength)
                {
                    iLength = renderIndex + renderCount; // iLength not length of aaData[startIndex], but last point to render
                    if (aaData[startIndex].Length < iLength)
                        iLength = aaData[startIndex].Length; // don't try copy more that array has
                    else
                        endIndex = startIndex; // stop copying
                }
            }

            // first
            for (int dataIndex = renderIndex; dataIndex < iLength; dataIndex++)
                *pFloat++ = (float)(aCurrentBlockData[dataIndex]);

            int iCopiedCount = iLength - renderIndex;
            // following
            while (startIndex++ != endIndex && iCopiedCount < renderCount)
            {
                if (startIndex == aaData.GetLength(0))
                    startIndex = 0;

                aCurrentBlockData = aaData[startIndex];

                iLength = aCurrentBlockData.Length;

                for (int dataIndex = 0; dataIndex < iLength; dataIndex++)
                    if (iCopiedCount++ >= renderCount)
                        break; // for
                    else
                        *pFloat++ = aCurrentBlockData[dataIndex];
            }
        }

        /// <summary>
        /// Writes the vertex data of the given draw data into the buffer.
        /// </summary>
        internal static unsafe void UpdateCpuWritableBuffer(DeviceContext context, Buffer buffer, DrawData11 dd)
        {
            dd.UpdateVertexCountStrideAndSource();

            DataStream ds = null;
            lock (context)
            {
                if (dd.CurrentVectorSource != DrawData11.VectorSource.TV2)
                    context.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out ds);

                switch (dd.CurrentVectorSource)
                {

                    case DrawData11.VectorSource.Hairline:
                        ds.WriteRange<Vector3>(dd.Hairline);
                        break;
                    case DrawData11.VectorSource.TV2:
                        DataBox rawBufferData = context.MapSubresource(buffer, 0, MapMode.WriteDiscard, MapFlags.None);
                        System.IntPtr bufferDataPointer = new IntPtr(rawBufferData.DataPointer.ToInt64());

                        float* pFloat = (float*)bufferDataPointer.ToPointer();
                        int* pInt = (int*)pFloat;

                        for (int i = 0; i < dd.TV2.Length; i++)
                        {
                            *pFloat++ = dd.TV2[i].X;
                            *pFloat++ = dd.TV2[i].Y;
                            pInt = (int*)pFloat;
                            *pInt++ = dd.TV2[i].Color;
                            pFloat = (float*)pInt;
                            *pFloat++ = dd.TV2[i].tex.X;
                            *pFloat++ = dd.TV2[i].tex.Y;
                            pInt = (int*)pFloat;
                            *pInt++ = dd.TV2[i].LinePatternInTexture;
                            pFloat = (float*)pInt;
                        }
                        break;
                    case DrawData11.VectorSource.TV3:
                        ds.WriteRange<TextureVector3>(dd.TV3);
                        break;
                    case DrawData11.VectorSource.V2CI:
                        ds.WriteRange<Vector2ColorInt>(dd.V2CI);
                        break;
                    case DrawData11.VectorSource.V2V:
                        ds.WriteRange<Vector2Value>(dd.V2V);
                        break;
                    case DrawData11.VectorSource.V3CI:
                        ds.WriteRange<Vector3ColorInt>(dd.V3CI);
                        break;
                    case DrawData11.VectorSource.V3NCI:
                        ds.WriteRange<Vector3Normal3ColorInt>(dd.V3NCI);
                        break;
                    case DrawData11.VectorSource.V3NV:
                        ds.WriteRange<Vector3Normal3Value>(dd.V3NV);
                        break;
                    case DrawData11.VectorSource.V3V:
                        ds.WriteRange<Vector3Value>(dd.V3V);
                        break;
                }

                context.UnmapSubresource(buffer, 0);
            }

            ds?.Dispose();
        }


        /// <summary>
        /// Updates a buffer in GPU with data from a buffer in main memory.
        /// </summary>
        /// <param name="DestBuffer">GPU buffer to update.</param>
        /// <param name="InArray">Data to put into GPU buffer.</param>
        internal static void UpdateCpuWritableBuffer<T>(DeviceContext Context, Buffer DestBuffer, T[] InArray)
            where T : struct
        {
            if (DestBuffer == null || DestBuffer.IsDisposed)
            {
                Trace.WriteLine(new object(), "null or disposed destination buffer in UpdateCpuWritableBuffer, why, (i==0)?");
            }

            DataStream RawBufferData;
            lock (Context)
            {
                Context.MapSubresource(DestBuffer, MapMode.WriteDiscard, MapFlags.None, out RawBufferData);
                RawBufferData.WriteRange(InArray);
                Context.UnmapSubresource(DestBuffer, 0);
            }

            RawBufferData.Dispose();
        }

        internal static void UpdateCpuWritableBuffer<T>(DeviceContext Context, SpinLock Lock, Buffer DestBuffer, T[] InArray)
            where T : struct
        {
            if (DestBuffer == null || DestBuffer.IsDisposed)
            {
                Trace.WriteLine(new object(), "null or disposed destination buffer in UpdateCpuWritableBuffer, why, (i==0)?");
            }

            DataStream RawBufferData;
            lock (Context)
            {
                lock (DestBuffer)
                {
                    Context.MapSubresource(DestBuffer, MapMode.WriteDiscard, MapFlags.None, out RawBufferData);
                    RawBufferData.WriteRange(InArray);
                    Context.UnmapSubresource(DestBuffer, 0);
                }
            }

            RawBufferData.Dispose();
        }

        /// <summary>
        /// Updates a D3D11 writable buffer as fast as it is possible.
        /// </summary>
        /// <param name="context">D3D11 device context. Must be created with the same Device as destBuffer.</param>
        /// <param name="destBuffer">Buffer to update. Must be created with the same Device as context.</param>
        /// <param name="data">Data to copy into the destBuffer.</param>
        /// <param name="stride">Size in bytes of stream items.</param>
        /// <param name="count">The amount of stream items in data.</param>
        internal static void UpdateCpuWritableBuffer(DeviceContext context, Buffer destBuffer, IList data, int stride, int count, SpinLock contextLock)
        {
            if (data == null)
                throw new ArgumentException("Null input data on buffer update");
            int dataLen = count * stride;
            if (dataLen == 0 || destBuffer.IsDisposed)
                return;

            RE11_Extensions.AssertDifferentDevices(destBuffer, context);
            lock (context)
            {
                DataStream RawBufferData;
                switch (GpuUpdateType)
                {
                    // THIS IS THE FASTEST WAY, BUT IT ASSUMES THAT THE MAP OF A WRITEDISCARD IS THREADSAFE
                    case 0:
                        GCHandle Handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                        IntPtr ptr = Handle.AddrOfPinnedObject();
                        try
                        {
                            try
                            {
                                lock (destBuffer)
                                {
                                    context.MapSubresource(destBuffer, MapMode.WriteDiscard, MapFlags.None, out RawBufferData);
                                    Interlocked.MemoryBarrier();
                                    RawBufferData.WriteRange(ptr, dataLen);
                                    context.UnmapSubresource(destBuffer, 0);
                                }
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }
                        }
                        finally
                        {
                            Handle.Free();
                        }

                        break;

                    // BUT A LOCK CAN ALSO BE USED ON THE COLLECTION IF NEEDED .... SOMETIMES THE LIST IS UPDATED BEFORE THE GPU DATA IS COPIED, THERE FORE A LOCK
                    case 1:
                        lock (data.SyncRoot)
                        {
                            GCHandle ListSourceArrayHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
                            ptr = ListSourceArrayHandle.AddrOfPinnedObject();
                            lock (destBuffer)
                            {
                                context.MapSubresource(destBuffer, MapMode.WriteDiscard, MapFlags.None, out RawBufferData);
                                Interlocked.MemoryBarrier();
                                RawBufferData.WriteRange(ptr, dataLen);
                                context.UnmapSubresource(destBuffer, 0);
                            }

                            ListSourceArrayHandle.Free();
                        }

                        break;

                    default:

                        throw new ArgumentException("Invalid value of the test system");
                }

                RawBufferData.Dispose();
            }
        }

        internal static byte[] ReadBuffer(DeviceContext context, Buffer SourceBuffer)
        {
            DataStream RawBufferData;
            DataBox rawData = context.MapSubresource(SourceBuffer, MapMode.Read, MapFlags.None, out RawBufferData);
            int iGetLen = 0;

            byte[] buffer = new byte[RawBufferData.Length];
            if (RawBufferData.CanRead)
            {
                RawBufferData.Read(buffer, 0, (int)(RawBufferData.Length));
                iGetLen = (int)(RawBufferData.Length);
            }

            RawBufferData.Dispose();

            context.UnmapSubresource(SourceBuffer, 0);

            return buffer;
        }

        private static void UpdateCpuWritableResource<T>(DeviceContext Context, SharpDX.Direct3D11.Resource DestResource, T[] InArray)
            where T : struct
        {
            DataStream RawResourceData;
            Context.MapSubresource(DestResource, 0, MapMode.WriteDiscard, MapFlags.None, out RawResourceData);
            RawResourceData.WriteRange(InArray);
            Context.UnmapSubresource(DestResource, 0);

            RawResourceData.Dispose();
        }
        #endregion

        private void UpdateIndexBuffer(ref DrawData11 dd)
        {
            if (!(dd != null && dd.Index != null && dd.Index.Length > 1))
                return;

            int ByteLen = dd.Index.Length * 4;

            if (dd.IndexBuffer == null || dd.IndexBuffer.IsDisposed || dd.IndexBuffer.Description.SizeInBytes < ByteLen)
            {
                ElvaRo.RenderingEngine.RenderingEngineBase.DisposeItem(ref dd.IndexBuffer);
                // create buffer
                dd.IndexBuffer = SharpDX.Direct3D11.Buffer.Create(m_device, BindFlags.IndexBuffer, dd.Index, ByteLen, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
            }
            else if (dd.IndexDataDirty)
            {
                UpdateCpuWritableBuffer(dd.IndexBuffer, dd.Index);
                dd.IndexDataDirty = false;
            }

            dd.IndexCount = dd.Index.Length;
        }












        private void CreateDepthStencilView()
        {
            if (m_stencilTexture == null || m_iBackBufferW != m_stencilTexture.Description.Width || m_iBackBufferH != m_stencilTexture.Description.Height)
                CreateStencilTexture();

            ElvaRo.RenderingEngine.RenderingEngineBase.DisposeItem(ref m_stencilView);
            DepthStencilViewDescription viewDesc = new DepthStencilViewDescription();
            viewDesc.Format = Format.D24_UNorm_S8_UInt;
            viewDesc.Dimension = SharpDX.Direct3D11.DepthStencilViewDimension.Texture2DMultisampled;
            viewDesc.Texture2D.MipSlice = 0;
            m_stencilView = new DepthStencilView(m_device, m_stencilTexture, viewDesc);

            m_context.ClearDepthStencilView(m_stencilView, DepthStencilClearFlags.Stencil | DepthStencilClearFlags.Depth, 1, 0);
        }

        private void CreateStencilTexture()
        {
            Texture2DDescription desc = new Texture2DDescription();
            m_iBackBufferW = this.m_backBuffer.Description.Width;
            m_iBackBufferH = this.m_backBuffer.Description.Height;
            desc.Width = m_iBackBufferW;
            desc.Height = m_iBackBufferH;
            desc.MipLevels = 1;
            desc.ArraySize = 1;
            desc.Format = Format.D24_UNorm_S8_UInt;
            desc.SampleDescription = m_sdBBSampleDescriptor;
            desc.Usage = ResourceUsage.Default;
            desc.BindFlags = BindFlags.DepthStencil;
            desc.CpuAccessFlags = CpuAccessFlags.None;
            desc.OptionFlags = ResourceOptionFlags.None;

            DisposeItem(ref m_stencilTexture);
            m_stencilTexture = new Texture2D(m_device, desc);
            UpdateTextureDebugName(m_stencilTexture, "m_stencilTexture@CreateStencilTexture()@RenderingEngine11.cs");
            DisposeItem(ref m_stencilView);
        }

        private DepthStencilState CreateStencilState(StencilUsage stencilUsage, DepthStencilStateDescription description)
        {
            if (m_context == null)
                return null;

            DepthStencilStateDescription desc = new DepthStencilStateDescription();
            desc.DepthWriteMask = DepthWriteMask.All;
            desc.IsDepthEnabled = description.IsDepthEnabled;


            if (description.FrontFace.DepthFailOperation == default(StencilOperation))
                desc.FrontFace.DepthFailOperation = StencilOperation.Keep;
            else
                desc.FrontFace.DepthFailOperation = description.FrontFace.DepthFailOperation;

            if (description.BackFace.DepthFailOperation == default(StencilOperation))
                desc.BackFace.DepthFailOperation = StencilOperation.Keep;
            else
                desc.BackFace.DepthFailOperation = description.BackFace.DepthFailOperation;

            if (description.DepthComparison == default(Comparison))
                desc.DepthComparison = Comparison.LessEqual;
            else
                desc.DepthComparison = description.DepthComparison;


            desc.IsStencilEnabled = stencilUsage != StencilUsage.DoNotUseStencil;

            desc.StencilReadMask = 0xFF;
            desc.StencilWriteMask = 0xFF;

            StencilOperation operation = StencilOperation.Replace;
            Comparison comparison = Comparison.Always;
            if (stencilUsage == StencilUsage.ClearFromStencil)
                operation = StencilOperation.Zero;
            else if (stencilUsage == StencilUsage.UseStencil)
            {
                operation = StencilOperation.Keep;
                comparison = Comparison.Equal;
            }

            desc.FrontFace.FailOperation = desc.BackFace.FailOperation = StencilOperation.Keep;
            desc.FrontFace.PassOperation = desc.BackFace.PassOperation = operation;
            desc.FrontFace.Comparison = desc.BackFace.Comparison = comparison;

            DepthStencilState result = new DepthStencilState(m_device, desc);
            return result;
        }
        #endregion
    }
}
#endif
