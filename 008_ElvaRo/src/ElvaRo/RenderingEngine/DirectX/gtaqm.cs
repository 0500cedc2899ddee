/*
 * Copies CPU-side data into Direct3D 11 buffers and reads buffers back by mapping and unmapping
 * them on a device context. It also builds depth-stencil textures, views and states for the
 * renderer. Every write takes the context lock before the buffer lock, so writers running at the
 * same time lock in the same order. UpdateIndexBuffer creates or refreshes a mesh's dynamic index
 * buffer from the mesh's element array. CreateDepthStencilView rebuilds the depth texture when the
 * back-buffer size changes, then makes and clears a view over it.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
using Format = SharpDX.DXGI.Format;

namespace ElvaRo.RenderingEngine.DirectX
{
    internal partial class gtaqm : RenderingEngineBase, gtast
    {
        internal static void WriteBufferData<T>(DeviceContext context, SpinLock spinLock, Buffer buffer, T[] data) where T : struct
        {
            if (buffer != null)
            {
                _ = buffer.IsDisposed;
            }

            DataStream dataStream;
            // The context lock comes before the buffer lock, the same order WriteBufferFromList
            // uses. WriteDiscard drops the old contents, so the buffer holds only the new data.
            lock (context)
            {
                lock (buffer)
                {
                    context.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out dataStream);
                    dataStream.WriteRange(data);
                    context.UnmapSubresource(buffer, 0);
                }
            }
            dataStream.Dispose();
        }

        /// <summary>
        /// The byte count is count times elementSize. For example, 100 elements of 12 bytes each
        /// give 1200 bytes, copied from the list's pinned address.
        /// </summary>
        internal static void WriteBufferFromList(DeviceContext context, Buffer buffer, IList list, int elementSize, int count, SpinLock spinLock)
        {
            if (list == null) throw new ArgumentException(gtbbp.ljpln(63882));
            int num = count * elementSize;
            // A zero byte count or a disposed buffer returns before anything is mapped.
            if (num == 0 || buffer.IsDisposed) return;
            gtaql.dhdbn(buffer, context);
            lock (context)
            {
                DataStream dataStream;
                // The static fcwkc picks the copy path. 0 pins the list without locking it, 1 also
                // holds the list's SyncRoot during the copy, and any other value throws.
                switch (gtaqm.fcwkc)
                {
                case 0:
                    GCHandle handle = GCHandle.Alloc(list, GCHandleType.Pinned);
                    IntPtr address = handle.AddrOfPinnedObject();
                    try
                    {
                        lock (buffer)
                        {
                            context.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out dataStream);
                            dataStream.WriteRange(address, num);
                            context.UnmapSubresource(buffer, 0);
                        }
                        break;
                    }
                    catch (Exception ex) { throw ex; }
                    finally
                    {
                        // The pin is released in finally, so it is freed even when mapping or
                        // writing throws.
                        handle.Free();
                    }
                case 1:
                    lock (list.SyncRoot)
                    {
                        GCHandle hList = GCHandle.Alloc(list, GCHandleType.Pinned);
                        IntPtr listAddress = hList.AddrOfPinnedObject();
                        lock (buffer)
                        {
                            context.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out dataStream);
                            dataStream.WriteRange(listAddress, num);
                            context.UnmapSubresource(buffer, 0);
                        }
                        hList.Free();
                        break;
                    }
                default:
                    throw new ArgumentException(gtbbp.ljpln(63827));
                }

                // Only the two cases that break reach this point. The default case throws before
                // dataStream is assigned.
                dataStream.Dispose();
            }
        }

        /// <summary>
        /// Maps the buffer for reading and copies every byte of the mapped range. The buffer must
        /// allow CPU reads for MapMode.Read. If the stream cannot be read, the array comes back
        /// zero-filled at the mapped length.
        /// </summary>
        internal static byte[] ReadBufferBytes(DeviceContext context, Buffer buffer)
        {
            context.MapSubresource(buffer, MapMode.Read, MapFlags.None, out var dataStream);
            var array = new byte[dataStream.Length];
            if (dataStream.CanRead)
            {
                dataStream.Read(array, 0, (int)dataStream.Length);
                _ = dataStream.Length;
            }

            dataStream.Dispose();
            context.UnmapSubresource(buffer, 0);
            return array;
        }

        /// <summary>
        /// Maps subresource 0, writes the whole array with WriteDiscard, then unmaps. Unlike the
        /// writers above, it takes no locks.
        /// </summary>
        private static void WriteResourceData<T>(DeviceContext context, SharpDX.Direct3D11.Resource resource, T[] data) where T : struct
        {
            context.MapSubresource(resource, 0, MapMode.WriteDiscard, MapFlags.None, out var dataStream);
            dataStream.WriteRange(data);
            context.UnmapSubresource(resource, 0);
            dataStream.Dispose();
        }

        private void UpdateIndexBuffer(ref gtaqf mesh)
        {
            if (mesh == null) return;
            // The dirty flag is read and cleared before the index checks, so empty index data is
            // not retried on every frame.
            bool dirty = mesh.wscah;
            mesh.wscah = false;
            if (mesh.apfmv == null || mesh.apfmv.Length <= 1) return;
            // The required size is four bytes per element. For example, 300 elements need 1200
            // bytes.
            int num = mesh.apfmv.Length * 4;
            // The buffer is recreated when it is missing, disposed or smaller than needed. A
            // larger existing buffer is reused, and otherwise rewritten only when the mesh was
            // marked dirty.
            if (mesh.apfna == null || mesh.apfna.IsDisposed ||
                mesh.apfna.Description.SizeInBytes < num)
            {
                hnqcv(ref mesh.apfna);
                mesh.apfna = Buffer.Create(fcwbx, BindFlags.IndexBuffer, mesh.apfmv, num, ResourceUsage.Dynamic,
                    CpuAccessFlags.Write);
            }
            else if (dirty)
            {
                ceiel(mesh.apfna, mesh.apfmv);
                mesh.wscah = false;
            }

            // Records the element count for the current data, whether the buffer was recreated,
            // rewritten or left as it was.
            mesh.apfnf = mesh.apfmv.Length;
        }

        private void CreateDepthStencilView()
        {
            // The texture is rebuilt only when it is missing or its size differs from the stored
            // back-buffer size.
            if (fcwhh == null || m_iBackBufferW != fcwhh.Description.Width ||
                m_iBackBufferH != fcwhh.Description.Height)
            {
                CreateDepthStencilTexture();
            }

            hnqcv(ref fcwhi);
            DepthStencilViewDescription description = default(DepthStencilViewDescription);
            description.Format = Format.D24_UNorm_S8_UInt;
            // The view dimension is multisampled, matching the sample description that
            // CreateDepthStencilTexture gives the texture.
            description.Dimension = DepthStencilViewDimension.Texture2DMultisampled;
            description.Texture2D.MipSlice = 0;
            fcwhi = new DepthStencilView(fcwbx, fcwhh, description);
            // The new view is cleared to depth 1 and stencil 0 so no stale values remain after a
            // rebuild.
            fcwax.ClearDepthStencilView(fcwhi, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 1f, 0);
        }

        private void CreateDepthStencilTexture()
        {
            var description = default(Texture2DDescription);
            // The back-buffer size is stored here, and CreateDepthStencilView compares it on its
            // next call.
            m_iBackBufferW = fcwcb.Description.Width;
            m_iBackBufferH = fcwcb.Description.Height;
            description.Width = m_iBackBufferW;
            description.Height = m_iBackBufferH;
            description.MipLevels = 1;
            description.ArraySize = 1;
            description.Format = Format.D24_UNorm_S8_UInt;
            description.SampleDescription = fcwby;
            description.Usage = ResourceUsage.Default;
            description.BindFlags = BindFlags.DepthStencil;
            description.CpuAccessFlags = CpuAccessFlags.None;
            description.OptionFlags = ResourceOptionFlags.None;
            hnqcv(ref fcwhh);
            fcwhh = new Texture2D(fcwbx, description);
            // fcwhi is passed to hnqcv after the new texture is made, so a view must be created
            // again, as CreateDepthStencilView does next.
            hnqcv(ref fcwhi);
        }

        /// <summary>
        /// Returns null when fcwax is null. Depth writes are always on, and zero fields in source
        /// fall back to Keep and LessEqual.
        /// </summary>
        private DepthStencilState CreateDepthStencilState(eavea mode, DepthStencilStateDescription source)
        {
            if (fcwax == null) return null;
            DepthStencilStateDescription description = default(DepthStencilStateDescription);
            description.DepthWriteMask = DepthWriteMask.All;
            description.IsDepthEnabled = source.IsDepthEnabled;
            if (source.FrontFace.DepthFailOperation == 0)
                description.FrontFace.DepthFailOperation = StencilOperation.Keep;
            else
                description.FrontFace.DepthFailOperation = source.FrontFace.DepthFailOperation;

            if (source.BackFace.DepthFailOperation == 0)
                description.BackFace.DepthFailOperation = StencilOperation.Keep;
            else
                description.BackFace.DepthFailOperation = source.BackFace.DepthFailOperation;
            if (source.DepthComparison == 0)
                description.DepthComparison = Comparison.LessEqual;
            else
                description.DepthComparison = source.DepthComparison;
            // Stencil is off only for mode bxuwc.
            description.IsStencilEnabled = mode != gtaqm.eavea.bxuwc;
            description.StencilReadMask = byte.MaxValue;
            description.StencilWriteMask = byte.MaxValue;
            StencilOperation passOperation = StencilOperation.Replace;
            Comparison comparison = Comparison.Always;
            // bxuwa writes zero to the stencil. bxuwb keeps the stencil and passes only where it
            // equals the reference. Every other mode writes the reference value, since the
            // comparison is Always.
            switch (mode)
            {
                case gtaqm.eavea.bxuwa:
                    passOperation = StencilOperation.Zero;
                    break;
                case gtaqm.eavea.bxuwb:
                    passOperation = StencilOperation.Keep;
                    comparison = Comparison.Equal;
                    break;
            }

            // Front and back faces get the same operations, so the stencil acts the same for both
            // winding orders.
            description.FrontFace.FailOperation = (description.BackFace.FailOperation = StencilOperation.Keep);
            description.FrontFace.PassOperation = (description.BackFace.PassOperation = passOperation);
            description.FrontFace.Comparison = (description.BackFace.Comparison = comparison);
            return new DepthStencilState(fcwbx, description);
        }
    }
}
