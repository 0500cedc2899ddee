/*
 * Selects input layouts and uploads vertex data for draw objects, manages dynamic vertex buffers,
 * and draws series lines and point rectangles for a Direct3D 11 rendering engine built on SharpDX.
 * Vertex and texture data are written by mapping a resource on the context rbfnz, copying through
 * a pointer or stream, and unmapping, with Map and Unmap held under a lock on rbfnz. New resources
 * are created on rbfoz directly or through rbfus.rbfgo. rbrdx builds a two-row float texture and
 * its view rbfvl, which BindColorTexture hands to the geometry shader, so rbrdx must run before
 * rbrdz. rbrdy sizes the shared series buffer and fills the per-line offsets that rbrdz later
 * draws from. Pipeline state is cached in fields such as rbfvb, rbfvc, rbfvf, rbfvg and rbfvh, so
 * the context is only touched when a value changes.
 */
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using Matrix = SharpDX.Matrix;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;
using Vector4 = SharpDX.Vector4;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using DeviceContext = SharpDX.Direct3D11.DeviceContext;
using System.Runtime.InteropServices;

namespace ElvaRo
{
    internal partial class tavum : RenderingEngine.RenderingEngineBase, tavwt
    {
        /// <summary>
        /// Picks the input layout and the matching tavuf.ppejf kind from the first non-empty vertex
        /// array, checked in the order rbfjp, rbfjr, rbfjs, rbfjt, rbfju, rbfjv, rbfjw, rbfjq,
        /// rbfjx. An earlier array wins even when later ones also hold data. A null object, or one
        /// whose arrays are all null or empty, keeps its rbfjn and rbfjo unchanged.
        /// </summary>
        private void SelectInputLayout(ref tavuf drawData)
        {
            if (drawData == null)
                return;

            // In the rbfjp branch a nonzero rbgfc takes precedence over a positive rbfkl, and
            // rbfsp applies only when both fail; for example, rbgfc 0 with rbfkl 3 selects rbfsq.
            if (drawData.rbfjp != null && drawData.rbfjp.Length != 0)
            {
                drawData.rbfjn = tavuf.ppejf.rbfjp;

                if (drawData.rbgfc != 0)
                    drawData.rbfjo = rbftf;
                else if (0 < drawData.rbfkl)
                    drawData.rbfjo = rbfsq;
                else
                    drawData.rbfjo = rbfsp;
                return;
            }
            // Only the presence of rbfjy decides between rbfst and rbfss, so an empty but non-null
            // rbfjy still selects rbfst.
            if (drawData.rbfjr != null && drawData.rbfjr.Length != 0)
            {
                drawData.rbfjn = tavuf.ppejf.rbfjr;

                if (drawData.rbfjy != null)
                    drawData.rbfjo = rbfst;
                else
                    drawData.rbfjo = rbfss;
                return;
            }
            if (drawData.rbfjs != null && drawData.rbfjs.Length != 0)
            {
                drawData.rbfjn = tavuf.ppejf.rbfjs;
                drawData.rbfjo = rbfsr;
                return;
            }
            // The rbfjt branch and the rbfju branch both switch on whether rbekx is non-null,
            // choosing rbfsv or rbfsz and rbfsu or rbfsw respectively.
            if (drawData.rbfjt != null && drawData.rbfjt.Length != 0)
            {
                drawData.rbfjn = tavuf.ppejf.rbfjt;

                if (drawData.rbekx != null)
                    drawData.rbfjo = rbfsv;
                else
                    drawData.rbfjo = rbfsz;
                return;
            }
            if (drawData.rbfju != null && drawData.rbfju.Length != 0)
            {
                if (drawData.rbekx != null)
                    drawData.rbfjo = rbfsu;
                else
                    drawData.rbfjo = rbfsw;
                drawData.rbfjn = tavuf.ppejf.rbfju;
                return;
            }
            if (drawData.rbfjv != null && drawData.rbfjv.Length != 0)
            {
                drawData.rbfjo = rbfsx;
                drawData.rbfjn = tavuf.ppejf.rbfjv;
                return;
            }
            if (drawData.rbfjw != null && drawData.rbfjw.Length != 0)
            {
                drawData.rbfjo = rbfsy;
                drawData.rbfjn = tavuf.ppejf.rbfjw;
                return;
            }
            if (drawData.rbfjq != null && drawData.rbfjq.Length != 0)
            {
                drawData.rbfjo = rbfta;
                drawData.rbfjn = tavuf.ppejf.rbfjq;
                return;
            }
            // This is the last candidate, and no fallback assignment follows it.
            if (drawData.rbfjx != null && drawData.rbfjx.Length != 0)
            {
                drawData.rbfjo = rbftb;
                drawData.rbfjn = tavuf.ppejf.rbfjx;
            }
        }
        private void PrepareDrawData(int index, tavuf drawData)
        {

        }
        /// <summary>
        /// Refreshes a draw object's GPU buffers by running its own rbfks step and then passing it
        /// to rbfus.rbery with the immediacy flag. The work is skipped when rbiaf is false, the
        /// call is not immediate and a buffer rbfho already exists, so a first call without a
        /// buffer always proceeds.
        /// </summary>
        private void UpdateDrawDataBuffers(ref tavuf drawData, bool bImmediately = false)
        {
            if (drawData == null)
                return;

            if (!drawData.rbiaf && !bImmediately && drawData.rbfho != null)
                return;

            try
            {
                // rbfks runs even when rbfus is null; the early return below only skips the
                // handover to rbery.
                drawData.rbfks();

                if (rbfus == null)
                    return;
                rbfus.rbery(drawData, bImmediately);
                return;
            }
            catch (SharpDXException exc)
            {
                if (rbfnz != null) // For cases when care not taken to ensure thread availability
                    rbfnz.Flush();
                throw exc;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        /// <summary>
        /// Copies a draw object's managed arrays into its per-stream vertex buffers through
        /// UpdateVertexBuffer, which leaves a buffer untouched when its source array is null or
        /// empty. For a tavug, rbflh is uploaded into rbflc only while rbfli is set, and rbflf is
        /// called afterwards.
        /// </summary>
        private void UploadVertexData(tavuf drawData)
        {
            if (drawData is tavug)
            {
                tavug indexedData = drawData as tavug;
                if (indexedData.rbfli)
                {
                    UpdateVertexBuffer(ref indexedData.rbflc, indexedData.rbflh);
                    indexedData.rbflf();
                }
            }

            // rbfkf receives rbfjy when it is present and rbekx otherwise, so the two never both
            // go into it in one call.
            if (drawData.rbfjy != null)
                UpdateVertexBuffer(ref drawData.rbfkf, drawData.rbfjy);
            else if (drawData.rbekx != null)
                UpdateVertexBuffer(ref drawData.rbfkf, drawData.rbekx);

            UpdateVertexBuffer(ref drawData.rbfkg, drawData.rbekz);

            UpdateVertexBuffer(ref drawData.rbfkh, drawData.rbekw);

            UpdateVertexBuffer(ref drawData.rbfki, drawData.rbeky);

            // Cleared after every stream has been processed, whether or not any buffer actually
            // changed.
            drawData.rbiag = false;
        }
        /// <summary>
        /// Keeps a dynamic, CPU-writable vertex buffer sized to the array. The size is
        /// Marshal.SizeOf of the first element times the count, so 100 elements of a 12-byte struct
        /// give 1200 bytes. Any size change, larger or smaller, releases the old buffer through
        /// rbhzt and creates a new one. An equal size reuses the buffer through a write-discard
        /// map.
        /// </summary>
        private void UpdateVertexBuffer<T>(ref Buffer buffer, T[] data) where T : struct

        {
            if (data != null && 0 < data.Length)
            {

                int elementSize = Marshal.SizeOf(data[0]);
                int length = elementSize * data.Length;

                //   Alloc new if no current or no suitable room.
                if (buffer == null || length != buffer.Description.SizeInBytes)
                {
                    //   New
                    if (buffer != null) // Cleanup existing
                        rbhzt(ref buffer);

                    // The array is passed at creation, so a fresh buffer needs no separate
                    // map-and-write step.
                    buffer = Buffer.Create(rbfoz,
                        BindFlags.VertexBuffer, data,
                        length,
                        ResourceUsage.Dynamic,

                       CpuAccessFlags.Write,
                        ResourceOptionFlags.None,
                        0);
                }
                else
                {
                    //   Reuse same buffer and update.
                    UpdateCpuWritableBuffer(buffer, data);
                }
            }
        }

        /// <summary>
        /// Drops one native reference to a COM-backed resource, or disposes it when requested.
        /// Disposal is possible only when dispose is true, the object is IDisposable and it is not
        /// a Device. The native pointer is read for a Texture2D, a Surface or any other ComObject.
        /// A disposable object without such a pointer is disposed directly.
        /// </summary>
        internal static void ReleaseResource(object resource, bool dispose = false)
        {
            if (resource != null)
            {
                IDisposable disposable = resource as IDisposable;

                // Disposable if parameter and object is appropriate for it.
                dispose = dispose && !(resource is Device) && disposable != null; 

                // Access native pointer if the type is supported
                IntPtr ptr = IntPtr.Zero;

                if (resource is Texture2D)
                    ptr = (resource as Texture2D).NativePointer;

                else if (resource is Surface)
                    ptr = (resource as Surface).NativePointer;

                else if (resource is ComObject) // Generic type
                    ptr = (resource as ComObject).NativePointer;

                else if (dispose)
                {
                    disposable.Dispose();
                    return;
                }

                
                // Stays 1 when no native pointer is available, so the test below then disposes the
                // object.
                int nRefCount = 1;
                if (dispose)
                {
                    if (ptr != IntPtr.Zero)
                    {
                        // Check if it is only held here
                        nRefCount = Marshal.AddRef(ptr);
                        // The AddRef and Release pair leaves the count unchanged and yields its
                        // current value; with 3 references, AddRef returns 4 and Release returns
                        // 3. Only a count of 1 or less, meaning this holder is the last one, leads
                        // to Dispose.
                        nRefCount = Marshal.Release(ptr);
                    }

                    if (nRefCount <= 1)
                    {
                        disposable.Dispose();
                        return;
                    }
                }

                // Reached when not disposing or when other references remain, and it drops exactly
                // one native reference, for example from 3 to 2 in the case above. A non-COM
                // object with dispose false is left alone.
                if (ptr != IntPtr.Zero)
                    Marshal.Release(ptr);

            }
        }


        /// <summary>
        /// Writes the array into the CPU writable buffer.
        /// </summary>
        internal void UpdateCpuWritableBuffer<T>(Buffer DestBuffer, T[] InArray) where T : struct
        {
            // A null or disposed buffer is ignored without error.
            if (DestBuffer == null || DestBuffer.IsDisposed)
                return;
            DataStream mappedResource;
            // WriteDiscard supplies fresh memory, so the whole array is written from offset 0 and
            // the old contents are not kept. The lock on rbfnz is the same one the other mapping
            // code here takes, so these steps do not interleave with theirs.
            lock (rbfnz)
            {
                rbfnz.MapSubresource(DestBuffer, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out mappedResource);

                mappedResource.WriteRange<T>(InArray);
                rbfnz.UnmapSubresource(DestBuffer, 0);
            }
            // The stream wrapper is disposed only after the subresource has been unmapped and the
            // lock released.
            mappedResource.Dispose();
        }
        /// <summary>
        /// Update color texture to holds colors for shader input.
        /// </summary>
        public override unsafe void rbrdx(ElvaRo.RenderingDefinitions.ColorRD[] colors, float[][] values)
        {
            // The width is the colour count, one texel per entry. The texture is rebuilt only when
            // missing or narrower than needed, and a wider one is kept: width 16 stays when 10
            // colours arrive.
            int nWidth = colors.Length;
            //    Regenerate texture and resource if necessary because of color amount.
            if (rbfvk == null || rbfvk.Description.Width < nWidth)
            {
                Texture2DDescription textDesc = new Texture2DDescription()
                {
                    ArraySize = 1,
                    BindFlags = BindFlags.ShaderResource,
                    CpuAccessFlags = CpuAccessFlags.Write,
                    Format = Format.R32G32B32A32_Float,
                    MipLevels = 1,
                    OptionFlags = ResourceOptionFlags.None,
                    SampleDescription = new SampleDescription(1, 0),
                    Usage = ResourceUsage.Dynamic,
                    Width = nWidth,
                    Height = 2 // Two rows: values and colors
                };

                if (rbfvk != null)
                    rbfvk.Dispose();

                // After a rebuild the old view still points at the disposed texture, so rbhzt
                // releases rbfvl and leaves it to be recreated after the fill.
                rbfvk = new Texture2D(rbfoz, textDesc);
                //    Recreate resource
                rbhzt(ref rbfvl);

            }
            //    Update texture.

            unsafe
            {
                DataBox cc = rbfnz.MapSubresource(rbfvk, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);

                float* p = (float*)cc.DataPointer.ToPointer();
                // Row 1 starts RowPitch bytes after row 0, because a mapped texture's pitch can
                // exceed Width times 16 bytes, so the colour pointer comes from the pitch and not
                // from the width.
                SharpDX.Mathematics.Interop.RawColor4* pColor = (SharpDX.Mathematics.Interop.RawColor4*)(cc.DataPointer.ToInt64() + cc.RowPitch);

                // Fill row0
                for (int index = 0; index < values.GetLength(0); index++)
                {
                    // All floats of values[index] are written back to back, so texel i holds index
                    // i's values only when every earlier array has exactly four floats. The loop
                    // count comes from values, so colors needs at least that many entries. The
                    // colour for each index is converted by tavxs.rbhdc into row 1.
                    for (int el = 0; el < values[index].Length; el++)
                        *p++ = values[index][el];
                    // Fill row1
                    *pColor++ = tavxs.rbhdc(colors[index]);

                }
                   

                // Unmapped before the view is created; the geometry shader later reads this
                // texture through rbfvl in BindColorTexture.
                rbfnz.UnmapSubresource(rbfvk, 0);

                // A view is built only on first use or after the release above, so an unchanged
                // texture keeps its existing view.
                if (rbfvl == null)
                {
                    // Create view as two dimensional texture2d
                    ShaderResourceViewDescription srvd = new ShaderResourceViewDescription();
                    srvd.Buffer.ElementCount = 1;
                    srvd.Buffer.ElementOffset = 0;
                    srvd.Buffer.ElementWidth = 4 * 4;
                    // A single-mip 2D view that uses the texture's own format.
                    srvd.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
                    srvd.Format = rbfvk.Description.Format;
                    srvd.Texture2D.MipLevels = 1;
                    srvd.Texture2D.MostDetailedMip = 0;
                    rbfvl = new ShaderResourceView(rbfoz, rbfvk, srvd);
                }
            }
        }

        /// <summary>
        /// Copies the value arrays of the draw data into its vertex buffer. Returns true when the buffer was reset.
        /// </summary>
        internal unsafe bool UpdateCpuWritableBuffer(tavuh drawData)
        {
            bool bReset = false;

            // A pending full rewrite restarts the write position rbflj, which is counted in
            // floats, at 0.
            if (drawData.rbflu)
                drawData.rbflj = 0; // Reset start index.

            int nDataSize = drawData.rbflq;
            // Capacity rbflk and position rbflj count 4-byte floats, and byte offsets are these
            // counts times elementByteCount.
            int elementByteCount = 4;  // Default single float = 4 bytes of data
            // The buffer grows when missing or when its capacity is below the rbflq floats needed,
            // adding 1000 floats of headroom, so 5000 becomes 6000 floats or 24000 bytes; it never
            // shrinks here.
            if (drawData.rbfho == null || drawData.rbflk < nDataSize)
            {
                int newElementCount = nDataSize + 1000;
                int newSizeInBytes = elementByteCount * newElementCount;

                tavuc cDesc = new tavuc();
                cDesc.rbfhq = BindFlags.VertexBuffer;
                cDesc.rbfhr = CpuAccessFlags.Write;
                cDesc.rbfht = ResourceOptionFlags.None;
                cDesc.rbfhs = ResourceUsage.Dynamic;
                if (drawData.rbfho != null)
                    drawData.rbfho.Dispose();
                drawData.rbfho = rbfus.rbfgo(cDesc, newSizeInBytes, elementByteCount, false);
                drawData.rbflk = newElementCount;

                // A new buffer holds no valid contents, so a full rewrite is forced.
                drawData.rbflu = true;
            }

            //   Update buffer if necessary during this render cycle.
            if (drawData.rbflu)
            {
                // A full rewrite reads the ring from slot rbfll, calls rbflw, and sets rbflt so
                // that the copy below runs.
                drawData.rbflm = drawData.rbfll;

                drawData.rbflw();

                drawData.rbflt = true;
                drawData.rbflj = 0;
                bReset = true;
            }
            // Update only if something to be updated
            if (drawData.rbflp != null && drawData.rbflt)
            {
                drawData.rbflu = false;
                drawData.rbflt = false;

                // Discard old data on reset
                MapMode mapMode = MapMode.WriteNoOverwrite;
                // Incremental updates map with WriteNoOverwrite and append after data the GPU may
                // still be reading. A reset uses WriteDiscard because everything is rewritten from
                // position 0.
                if (bReset)
                    mapMode = MapMode.WriteDiscard;


                // Map VRAM data to be accessible on CPU.
                DataBox mappedResource;
                // Only Map and Unmap hold the context lock; the copy between them runs outside it.
                lock (rbfnz)
                {
                    mappedResource = rbfnz.MapSubresource(drawData.rbfho.rbfiy,
                    0,
                    mapMode,
                    SharpDX.Direct3D11.MapFlags.None);
                }
                // Byte offset of the first float to write; rbflj 250 gives 1000 bytes.
                long dataLocation = drawData.rbflj * elementByteCount;
                int nDataArrayIndex = drawData.rbflm;
                int nIndexAmount = drawData.rbflr;



                float* data = (float*)new IntPtr(mappedResource.DataPointer.ToInt64() + dataLocation).ToPointer();

                // Copies rbflo slots starting at ring slot rbflm, wrapping to 0 when rbflr is
                // reached.
                for (int nArrayIndex = 0; nArrayIndex < drawData.rbflo; nArrayIndex++)
                {
                    float[] m4 = drawData.rbflp[nDataArrayIndex];
                    if (m4 != null)
                    {
                        int length = m4.Length;
                        // Copies in groups of four floats and then the remainder; a length of 10
                        // gives rest 2 and sizeLessRest 8, so two groups of four and two single
                        // floats.
                        int rest = length & 0x3;
                        int sizeLessRest = length - rest;

                        int j = 0;
                        for (; j < sizeLessRest; j += 4)
                        {
                            *data = m4[j];
                            data[1] = m4[j + 1];
                            data[2] = m4[j + 2];
                            data[3] = m4[j + 3];
                            data += 4;
                        }

                        for (int i = 0; i < rest; i++)
                        {
                            *data = m4[j++];
                            data += 1;
                        }

                        // Progress
                        drawData.rbflj += m4.Length;
                    }

                    // Every slot advances the ring index; only non-null arrays advance the write
                    // position.
                    nDataArrayIndex++;
                    if (nIndexAmount <= nDataArrayIndex)
                        nDataArrayIndex = 0;
                }

                // Unmap VRAM data.
                lock (rbfnz)
                {
                    rbfnz.UnmapSubresource(drawData.rbfho.rbfiy, 0);
                }
            }



            // True after a reset, telling callers that the buffer was refilled from its start.
            return bReset;
        }

        /// <summary>
        /// Creates new series mesh or reuses the existing one, and sizes its buffer for the series data.
        /// </summary>
        /// <returns>Mesh to continue work with</returns>
        private tavuj PrepareSeriesMesh(ref tawbn meshObject, double[][,] xyData, float[][][] yData, double[][][,] verticalData, int vertexByteCount, tavxg seriesData)
        {

            // Because && binds tighter than ||, the test below returns null when a prior mesh
            // exists but is not a tavuj, or when seriesData is null. A null meshObject gets a new
            // tavuj instead.
            tavuj dotMeshObject = meshObject as tavuj;


            //   Return no new mesh and no data to update if wrong type of prior mesh or no data defined.
            if (meshObject != null && dotMeshObject == null || seriesData == null)
                return null;

            //    Ensure that new mesh is created if new or different to previous one.
            if (dotMeshObject == null)
            {
                dotMeshObject = new tavuj(this);
                meshObject = dotMeshObject;
            }
            //
            //    Calculations for buffer size and offsets.


            int nLinesCount = seriesData.Color.Length;

            // nDataElementAmount sums the bytes reserved for all lines, and
            // index_of_without_data_amount below is the running start offset written into rbgyc.
            int nDataElementAmount = 0;

            int index_of_without_data_amount = 0;


            seriesData.rbgyc[0] = 0;
            for (int index = 0; index < nLinesCount; index++)
            {

                // When all three sources are null, every line gets offset -1 and size 0.
                if (xyData == null && yData == null && verticalData == null)
                {
                    // No data.
                    seriesData.rbgyc[index] = -1;
                    seriesData.rbgye[index] = 0;
                }
                else
                {


                    // Default by index
                    int vpp = 2;

                    // Define slice data type for index.
                    seriesData.rbgyj[index] = false;
                    int dataLen = seriesData.rbgyb[index];
                    // Each line picks its source in order. xyData gives 4 values per point. yData
                    // gives 1 value and sets rbgyj. verticalData keeps the default 2. For yData
                    // and verticalData lines, rbgyn replaces rbgyb as the length while rbgyk is
                    // set. A line with no source is skipped and keeps its earlier rbgyc, rbgyd and
                    // rbgye.
                    if (xyData != null && xyData[index] != null)
                    {
                        vpp = 4; // Double type XY
                    }
                    else if (yData != null && yData[index] != null)
                    {
                        vpp = 1; // Float type Y
                        seriesData.rbgyj[index] = true;
                        if (seriesData.rbgyk[index])
                            dataLen = seriesData.rbgyn[index];
                    }
                    else if (verticalData != null && verticalData[index] != null)
                    {
                        if (seriesData.rbgyk[index])
                            dataLen = seriesData.rbgyn[index];
                    }
                    else
                    {
                        continue; // Invalid, ignore 
                    }

                    seriesData.rbgyc[index] = index_of_without_data_amount;
                    seriesData.rbgyd[index] = vpp;
                    // The incoming vertexByteCount is replaced for each line by 4 bytes per value.
                    vertexByteCount = 4 * vpp;

                    // Each line reserves room for at least one back-buffer width of points, or for
                    // its full length when that is larger.
                    int textureSize = m_iBackBufferW * vertexByteCount;
                    if (textureSize < dataLen * vertexByteCount)
                        textureSize = dataLen * vertexByteCount;
                    

                    // + binds tighter than &, so this is textureSize plus a quarter, rounded down
                    // to even; back-buffer width 1000 with vpp 4 gives 16000 bytes and then 20000.
                    seriesData.rbgye[index] = textureSize + (textureSize >> 2) & (~1);
                    // The offset advances by the reserved bytes divided by 4 and rounded to even,
                    // 5000 for the 20000 bytes above, while the byte total grows by 20000.
                    index_of_without_data_amount += (seriesData.rbgye[index] / 4) & (~1);
                    nDataElementAmount += seriesData.rbgye[index];
                }
            }

            //  
            //    Update CPU writable buffer only if something to update.
            if (dotMeshObject.rbfho == null || !dotMeshObject.rbfho.rbfix || dotMeshObject.rbfho.rbfiw < nDataElementAmount || nDataElementAmount < dotMeshObject.rbfho.rbfiw / 2)
            {
                // Create new buffer. Trying to allocate better buffer at once than create many times.
                int nDataVars = nDataElementAmount >> 2;
                // Reallocation happens when no buffer exists, rbfix is false, capacity rbfiw is
                // below the total, or the total is under half of rbfiw. The new size adds a
                // quarter, so 20000 becomes 25000, with a floor of rbfwm per line.
                nDataElementAmount += nDataVars;

                if (nDataElementAmount < rbfwm * nLinesCount)
                    nDataElementAmount = rbfwm * nLinesCount;

                tavuc ddesc = new tavuc();
                ddesc.rbfhq = BindFlags.VertexBuffer;
                ddesc.rbfhr = CpuAccessFlags.Write;
                ddesc.rbfht = ResourceOptionFlags.None;
                ddesc.rbfhs = ResourceUsage.Dynamic;
                if (dotMeshObject.rbfho != null)
                    dotMeshObject.rbfho.Dispose();
                // Created with an 8-byte stride, which SetSeriesVertexBuffer reads back through
                // rbfje; rbfmh flags the buffer as new.
                dotMeshObject.rbfho = rbfus.rbfgo(ddesc, nDataElementAmount, 8, false);
                dotMeshObject.rbfmh = true;
            }

            return dotMeshObject;
        }

        /// <summary>
        /// Sets mesh data buffer active as vertex buffer.
        /// </summary>
        private void SetSeriesVertexBuffer(tavuj in_DotMesh, tavxg seriesData)
        {
            // Binds the series buffer to input slot 0 at offset 0 with its own stride; a missing
            // mesh or buffer leaves the previous binding in place.
            if (in_DotMesh != null)
            {

                if (in_DotMesh.rbfho != null)
                {
                    rbfnz.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding((Buffer)in_DotMesh.rbfho, in_DotMesh.rbfho.rbfje, 0));
                }
            }
        }
        /// <summary>
        /// Creates new series mesh based on new data or updates existing buffers with new data.
        /// </summary>
        public override void rbrdy(ref tawbn meshObject, double[][,] xyData, float[][][] yData, double[][][,] verticalData, tavxg seriesData)
        {

            // meshObject is overwritten with the result, so a prior mesh of another type, or a
            // null seriesData, leaves it null; otherwise rbgbb fills the prepared buffer.
            tavuj dotMeshObject = PrepareSeriesMesh(ref meshObject, xyData, yData, verticalData, 8, seriesData);
            meshObject = dotMeshObject;
            if (dotMeshObject == null)
                return;


            rbgbb(dotMeshObject, xyData, yData, verticalData, seriesData);
        }

        private void BindColorTexture()
        {
            // Geometry shader slot 3 receives the view built by rbrdx, and before that call rbfvl
            // is null.
            rbfnz.GeometryShader.SetShaderResource(3, rbfvl);
        }

        /// <summary>
        /// Draws every series, or only seriesIndex when it is non-negative, from the buffer
        /// prepared by rbrdy. State starts from series 0 and is rebound through rbgba only when a
        /// series has a different uniform-X flag or line width, used a mask, or has rbgyt set.
        /// </summary>
        public override void rbrdz(tawbn meshObject, tavxg seriesData, int seriesIndex)
        {
            tavuj dotMeshObject = meshObject as tavuj;
            if (dotMeshObject == null || seriesData == null || dotMeshObject.rbfho == null)
                return;

            bool bUniformX = seriesData.rbgyj[0];
            float lineWidth = seriesData.rbejy[0];
            BindColorTexture();
            rbgba(dotMeshObject.rbfho, bUniformX, lineWidth);
            // Series 0's width plus one, so a width of 1.5 gives 2.5.
            rbfva = seriesData.rbejy[0] + 1f;

            int beginIndex = 0;
            int endIndex = seriesData.rbgyc.Length - 1;
            if (0 <= seriesIndex)
            {
                beginIndex = seriesIndex;
                endIndex = beginIndex;
            }
            for (int index = beginIndex; index <= endIndex; index++)
            {
                // Series with fewer than two points are skipped.
                if (seriesData.rbgyn[index] >= 2)
                {
                    // The clip rectangle rbgyl is applied only when rbgyt is false.
                    if (!seriesData.rbgyt[index])
                        rbhmv(seriesData.rbgyl[index]);

                    if (rbfqa)
                        rbfyz();

                    bool bMaskApplied = false;
                    // A pending mask in rbgym is drawn once, then disposed and cleared so later
                    // calls skip it, and the series state is rebound through rbgba afterwards.
                    if (seriesData.rbgym[index] != null)
                    {
                        bMaskApplied = true;
                        tavuf maskData = seriesData.rbgym[index] as tavuf;
                        rbhmh(seriesData.rbgyr, 0);
                        rbhmg(seriesData.rbgyq as tavuf);
                        rbhnq(maskData);
                        maskData.Dispose();
                        seriesData.rbgym[index] = null;
                        rbgba(dotMeshObject.rbfho, seriesData.rbgyj[index], lineWidth);
                    }

                    rbfyr(seriesData.rbejy[index], false);
                    // Compares the width tracked from earlier series, before this series' own
                    // width is taken below.
                    if (1f < lineWidth)
                        rbfnz.GeometryShader.SetConstantBuffer(12, rbfot);

                    if (seriesData.rbgyj[index] != bUniformX || bMaskApplied || seriesData.rbgyt[index] || seriesData.rbejy[index] != lineWidth)
                    {
                        bUniformX = seriesData.rbgyj[index];
                        lineWidth = seriesData.rbejy[index];
                        rbgba(dotMeshObject.rbfho, bUniformX, lineWidth);
                    }

                    // Per-series constants (index, width, the two rbgxy values and the point
                    // count) are uploaded to rbfoq and bound to slot 1 of both the vertex and
                    // geometry shaders.
                    rbfve.rbgfb = index;
                    rbfve.rbejy = lineWidth;
                    rbfve.rbgex = (float)seriesData.rbgxy[index, 0];
                    rbfve.rbgew = (float)seriesData.rbgxy[index, 1];
                    rbfve.rbfkk = seriesData.rbgyn[index];
                    rbfnz.UpdateSubresource(ref rbfve, rbfoq);
                    rbfnz.VertexShader.SetConstantBuffer(1, rbfoq);
                    rbfnz.GeometryShader.SetConstantBuffer(1, rbfoq);

                    // Uniform-X series start at the rbgyc offset as it is, and the others start at
                    // half of it.
                    if (seriesData.rbgyj[index])
                        rbfnz.Draw(seriesData.rbgyn[index], seriesData.rbgyc[index]);
                    else
                        rbfnz.Draw(seriesData.rbgyn[index], seriesData.rbgyc[index] / 2);

                    // rbhmk runs only when a mask was applied for this series.
                    if (bMaskApplied)
                        rbhmk();
                }
            }
        }

        /// <summary>
        /// Sets the state for triangle-list draws: layout rbfss, vertex shader rbfcq, pixel shader
        /// rbfdd and no geometry shader. Each value is compared with its cached field and sent to
        /// the context only when it differs, which holds only while the cache matches the context.
        /// Culling is turned off through rbhnr.
        /// </summary>
        public override void rbrfl()
        {
            if (rbfvb != SharpDX.Direct3D.PrimitiveTopology.TriangleList)
            {
                rbfvb = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                rbfnz.InputAssembler.PrimitiveTopology = rbfvb;
            }


            if (rbfvc != rbfss)
            {
                rbfvc = rbfss;
                rbfnz.InputAssembler.InputLayout = rbfvc;
            }


            if (rbfvf != rbfcq)
            {
                rbfvf = rbfcq;
                rbfnz.VertexShader.Set(rbfvf);
            }
            if (rbfvg != rbfdd)
            {
                rbfvg = rbfdd;
                rbfnz.PixelShader.Set(rbfvg);
            }


            if (rbfvh != null)
            {
                rbfvh = null;
                rbfnz.GeometryShader.Set(rbfvh);
            }

            rbhnr<SharpDX.Direct3D11.CullMode>(tavuz.rbglp, SharpDX.Direct3D11.CullMode.None);

            if (rbfqa)
                rbfyz();

        }

        /// <summary>
        /// Draws each component's points as rectangles made of two triangles.
        /// </summary>
        public override unsafe void rbrfm(List<double[,]> multiPlotLine_Y_YHILOSE, List<ColorRD> componentColors,
            List<double[]> componentRanges, List<tavwm[]> componentDataTypes, List<RectangleRD> clipRectangles,
            List<tawbn> New_AggregatedTimeGapSeries_SingleSamples_Mesh, ElvaRo.RenderingDefinitions.ColorRD maskColor,
            tawbn maskMesh, 
            ref tawbn old_AggregatedTimeGapSeries_SingleSamples_Mesh, int singleComponentIndex)
        {
            // Nothing is drawn for a null or empty list. A prior mesh that is not a tavuj is
            // disposed and replaced, and the replacement is stored back through the ref argument.
            if (multiPlotLine_Y_YHILOSE == null || multiPlotLine_Y_YHILOSE.Count < 1)
                return;

            // Get existing or create new mesh object
            tavuj dotMeshObject = old_AggregatedTimeGapSeries_SingleSamples_Mesh as tavuj;
            if (dotMeshObject == null)
            {
                if (old_AggregatedTimeGapSeries_SingleSamples_Mesh != null)
                    old_AggregatedTimeGapSeries_SingleSamples_Mesh.Dispose();

                dotMeshObject = new tavuj(this);
                old_AggregatedTimeGapSeries_SingleSamples_Mesh = dotMeshObject;
            }

            int beginIndex = 0;
            int endIndex = multiPlotLine_Y_YHILOSE.Count - 1;
            // A non-negative singleComponentIndex limits the loop to that one component.
            if (0 <= singleComponentIndex)
            {
                beginIndex = endIndex = singleComponentIndex;
            }
            for (int componentIndex = beginIndex; componentIndex <= endIndex; componentIndex++)
            {
                double[,] Node_YHICLOSE_Points = multiPlotLine_Y_YHILOSE[componentIndex];

                int nPointCount = Node_YHICLOSE_Points.GetLength(0);

                ElvaRo.RenderingDefinitions.ColorRD cComponentColor = componentColors[componentIndex];
                // Each componentRanges row holds [0..2] for X as (x - UValue) * ULinear + UtoX,
                // [3..5] for Y in the same form, [6] the start point, [7] the number of points to
                // draw, and [8] the uniform width. For example, x 15 with UValue 10, ULinear 2 and
                // UtoX 100 gives 110.
                double UValue = componentRanges[componentIndex][0],
                    ULinear = componentRanges[componentIndex][1],
                    UtoX = componentRanges[componentIndex][2],
                    VValue = componentRanges[componentIndex][3],
                    VLinear = componentRanges[componentIndex][4],
                    VtoY = componentRanges[componentIndex][5];
                float model_uniform_width = (float)componentRanges[componentIndex][8];


                // Vertex: position XY and color
                int instance_byteCount = 12;
                // Each vertex is 12 bytes, two position floats and a 32-bit colour, and each point
                // becomes six vertices forming two triangles.
                int modelVertexCount = 6;

                int newBufferSize = nPointCount * modelVertexCount;
                // The buffer grows when smaller than nPointCount times 6 vertices of 12 bytes (100
                // points need 7200 bytes). It never shrinks and is shared by all components.
                if (dotMeshObject.rbfho == null || dotMeshObject.rbfho.rbfiw < newBufferSize * instance_byteCount)
                {
                    if (dotMeshObject.rbfho != null)
                        dotMeshObject.rbfho.Dispose();


                    tavuc cDesc = new tavuc();
                    cDesc.rbfhq = BindFlags.VertexBuffer;
                    cDesc.rbfhr = CpuAccessFlags.Write;
                    cDesc.rbfht = ResourceOptionFlags.None;
                    cDesc.rbfhs = ResourceUsage.Dynamic;
                    dotMeshObject.rbfho = rbfus.rbfgo(cDesc, newBufferSize * instance_byteCount, instance_byteCount, false);
                    dotMeshObject.rbfmh = true;
                }
                DataBox mappedResource;
                lock (rbfnz)
                {   //   Map data buffer
                    // WriteDiscard for each component replaces the previous component's vertices,
                    // so each component is drawn inside the loop before the next one is written.
                    mappedResource = rbfnz.MapSubresource(dotMeshObject.rbfho.rbfiy, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
                }

                int nStrokeHalfFull = (int)componentRanges[componentIndex][6];
                int nStrokeDrawAmount = (int)componentRanges[componentIndex][7];


                float* data_ptr = (float*)mappedResource.DataPointer.ToPointer();
                int* data_ptr2 = (int*)data_ptr;
                for (int nVertexCount = 0; nVertexCount < nStrokeDrawAmount; nVertexCount++)
                {
                    // Points are read from nStrokeHalfFull onward with one wrap; 100 points, start
                    // 90 and step 15 read point 5. Only one subtraction is made, so start plus
                    // amount must stay below twice the point count, and amount must not exceed the
                    // point count for the writes to fit the buffer.
                    int index_nsi = nVertexCount + nStrokeHalfFull;
                    if (nPointCount <= index_nsi)
                        index_nsi -= nPointCount;

                    int nPoint0 = index_nsi;

                    double nodXa = Node_YHICLOSE_Points[nPoint0, 0];
                    double nodYa = Node_YHICLOSE_Points[nPoint0, 1];
                    double nodXb = Node_YHICLOSE_Points[nPoint0, 2];
                    double nodYb = Node_YHICLOSE_Points[nPoint0, 3];


                    tavwm dataType = componentDataTypes[componentIndex][index_nsi];

                    float UValueXS1;
                    float UValueXS2;

                    float UValueYS1;
                    float UValueYS2;

                    switch (dataType)
                    {
                        // rbgpi spans X between both nodes and uses a band of fixed height
                        // model_uniform_width in Y, anchored at Ya with the width added when
                        // VLinear is positive, and at Yb with the width subtracted otherwise.
                        case tavwm.rbgpi:
                            {
                                UValueXS1 = (float)((nodXa - UValue) * ULinear + UtoX);
                                UValueXS2 = (float)((nodXb - UValue) * ULinear + UtoX);

                                if (0d < VLinear)
                                {
                                    UValueYS2 = (float)(VtoY + (nodYa - VValue) * VLinear);
                                    UValueYS1 = UValueYS2 + model_uniform_width;
                                }
                                else
                                {
                                    UValueYS1 = (float)(VtoY + (nodYb - VValue) * VLinear);
                                    UValueYS2 = UValueYS1 - model_uniform_width;
                                }
                            }
                            break;

                        // rbgpk mirrors rbgpi, anchored at Yb with the width subtracted when
                        // VLinear is positive, and at Ya with the width added otherwise.
                        case tavwm.rbgpk:
                            {
                                UValueXS1 = (float)((nodXa - UValue) * ULinear + UtoX);
                                UValueXS2 = (float)((nodXb - UValue) * ULinear + UtoX);

                                if (0d < VLinear)
                                {
                                    UValueYS1 = (float)(VtoY + (nodYb - VValue) * VLinear);
                                    UValueYS2 = UValueYS1 - model_uniform_width;
                                }
                                else
                                {
                                    UValueYS2 = (float)(VtoY + (nodYa - VValue) * VLinear);
                                    UValueYS1 = UValueYS2 + model_uniform_width;
                                }
                            }
                            break;

                        case tavwm.rbguo:
                        default:
                            {
                                UValueYS2 = (float)(VtoY + (nodYa - VValue) * VLinear);
                                UValueYS1 = (float)(VtoY + (nodYb - VValue) * VLinear);

                                UValueXS1 = (float)((nodXa - UValue) * ULinear + UtoX);
                                UValueXS2 = (float)((nodXb - UValue) * ULinear + UtoX);

                                // Equal X values would give a zero-width rectangle, so it is
                                // widened to model_uniform_width centred on XS1; XS1 50 with width
                                // 4 gives 48 to 52.
                                if (nodXa == nodXb)
                                {
                                    // Single pixel. Use uniform width
                                    UValueXS1 -= model_uniform_width / 2;
                                    UValueXS2 = UValueXS1 + model_uniform_width;
                                }
                            }
                            break;

                    }



                    *data_ptr++ = UValueXS1;
                    *data_ptr++ = UValueYS1;
                    // The six vertices are (X1,Y1), (X1,Y2), (X2,Y1), (X2,Y1), (X1,Y2), (X2,Y2),
                    // two triangles sharing the X1Y2 to X2Y1 diagonal. After each XY pair the
                    // colour is stored as an int through an aliased pointer, and the float pointer
                    // resumes past it.
                    data_ptr2 = (int*)data_ptr;
                    *data_ptr2++ = cComponentColor.Color;
                    data_ptr = (float*)data_ptr2;

                    *data_ptr++ = UValueXS1;
                    *data_ptr++ = UValueYS2;
                    data_ptr2 = (int*)data_ptr;
                    *data_ptr2++ = cComponentColor.Color;
                    data_ptr = (float*)data_ptr2;

                    *data_ptr++ = UValueXS2;
                    *data_ptr++ = UValueYS1;
                    data_ptr2 = (int*)data_ptr;
                    *data_ptr2++ = cComponentColor.Color;
                    data_ptr = (float*)data_ptr2;


                    *data_ptr++ = UValueXS2;
                    *data_ptr++ = UValueYS1;
                    data_ptr2 = (int*)data_ptr;
                    *data_ptr2++ = cComponentColor.Color;
                    data_ptr = (float*)data_ptr2;

                    *data_ptr++ = UValueXS1;
                    *data_ptr++ = UValueYS2;
                    data_ptr2 = (int*)data_ptr;
                    *data_ptr2++ = cComponentColor.Color;
                    data_ptr = (float*)data_ptr2;

                    *data_ptr++ = UValueXS2;
                    *data_ptr++ = UValueYS2;
                    data_ptr2 = (int*)data_ptr;
                    *data_ptr2++ = cComponentColor.Color;
                    data_ptr = (float*)data_ptr2;
                }
                lock (rbfnz)
                {   //   Unmap data buffer
                    rbfnz.UnmapSubresource(dotMeshObject.rbfho.rbfiy, 0);
                }

                // Each component is clipped by its own rectangle.
                rbhmv(clipRectangles[componentIndex]);

                if (rbfqa)
                    rbfyz();

                bool bMaskApplied = false;
                if (New_AggregatedTimeGapSeries_SingleSamples_Mesh[componentIndex] != null)
                {
                    bMaskApplied = true;
                    tavuf maskData = New_AggregatedTimeGapSeries_SingleSamples_Mesh[componentIndex] as tavuf;
                    rbhmh(maskColor, 0);
                    rbhmg(maskMesh);
                    rbhnq(maskData);
                    maskData.Dispose();
                    // After a mask draw, the pixel shader is restored to rbfdd whenever the cached
                    // one differs.
                    if (rbfvg != rbfdd)
                    {
                        rbfvg = rbfdd;
                        rbfnz.PixelShader.Set(rbfvg);
                    }
                }

                //     Configures input assembly
                rbfnz.InputAssembler.SetVertexBuffers(0,
                    new VertexBufferBinding(dotMeshObject.rbfho.rbfiy, instance_byteCount, 0));

                // Draws exactly nStrokeDrawAmount rectangles starting from vertex 0.
                rbfnz.Draw(nStrokeDrawAmount * modelVertexCount, 0);

                if (bMaskApplied)
                    rbhmk();
            }
        }

        /// <summary>
        /// Shifts a mesh by offset through rbgaz, using the first non-null array among rbfjt,
        /// rbfju, rbfjv, rbfjw and rbfjq; rbfjp, rbfjr, rbfjs and rbfjx are not shifted here. rbfka
        /// is passed by reference, and if it is null afterwards, rbrfh runs instead of rbiah being
        /// set.
        /// </summary>
        public override void rbreb(tawbn posobj, SharpDX.Vector3 offset)
        {
            tavuf mObj = posobj as tavuf;
            if (mObj == null)
                return;

            if (mObj.rbfjt != null)
                rbgaz<tawbl>(ref mObj.rbfjt, ref mObj.rbfka, offset);
            else if (mObj.rbfju != null)
                rbgaz<tavsf>(ref mObj.rbfju, ref mObj.rbfka, offset);
            else if (mObj.rbfjv != null)
                rbgaz<tavsg>(ref mObj.rbfjv, ref mObj.rbfka, offset);
            else if (mObj.rbfjw != null)
                rbgaz<tawbm>(ref mObj.rbfjw, ref mObj.rbfka, offset);
            else if (mObj.rbfjq != null)
                rbgaz<tavsl>(ref mObj.rbfjq, ref mObj.rbfka, offset);

            if (mObj.rbfka == null)
            {
                mObj.rbrfh();
                return;
            }

            mObj.rbiah = true;
        }
        /// <summary>
        /// Builds a GPU-only, default-usage texture that can be both rendered to and sampled, with
        /// one mip level and no multisampling.
        /// </summary>
        private Texture2D CreateTexture(int width, int height, Format format)
        {
            Texture2DDescription textDesc = new Texture2DDescription()
            {
                ArraySize = 1,
                BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget,
                CpuAccessFlags = CpuAccessFlags.None,
                Format = format,
                MipLevels = 1,
                OptionFlags = ResourceOptionFlags.None,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default,
                Width = width,
                Height = height
            };

            // Sharing is enabled only when rbfpq and m_bIsWPFControl are both true, and this
            // replaces the OptionFlags given in the initializer.
            if (rbfpq && m_bIsWPFControl)
                textDesc.OptionFlags = ResourceOptionFlags.Shared;  // Allow sharing while operating in WPF
            else
                textDesc.OptionFlags = ResourceOptionFlags.None;  // Only local Device context.
            

            return new Texture2D(rbfoz, textDesc);
        }
    }
}
