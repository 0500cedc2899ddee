/*
 * Moves data between managed memory and Direct3D 11 buffers, and builds the depth-stencil
 * resources and states. UpdateCpuWritableBuffer pins a managed list and copies count*stride bytes
 * into a discard-mapped buffer while holding locks on the context and then the buffer.
 * UpdateIndexBuffer uses that path to rewrite an existing index buffer, or recreates the buffer
 * when it is too small. CreateDepthStencilView rebuilds the stencil texture only when the
 * back-buffer size has changed, then creates the view and clears it. CreateStencilState turns a
 * StencilUsage value into stencil pass operations and comparisons.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using Resource = SharpDX.Direct3D11.Resource;
using MapFlags = SharpDX.Direct3D11.MapFlags;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11: RenderingEngineBase, IDebugRE
	{
		/// <summary>
		///     Writes the contents into a cpu writable buffer
		/// </summary>
		/// <param name="context">the DeviceContext where this cpu write is available</param>
		/// <param name="destBuffer">destination buffer (must be cpu writable)</param>
		/// <param name="data">the data to write in the buffer</param>
		internal static void UpdateCpuWritableBuffer(DeviceContext context, Buffer destBuffer, IList data, int stride, int count, SpinLock contextLock)
		{
			if (data == null)
			{
				throw new ArgumentException("Null input data on buffer update");
			}
			// For example, 100 vertices with a stride of 32 give 3200 bytes; a zero size or a
			// disposed buffer returns without mapping anything.
			int dataSizeInBytes = count * stride;

			if (dataSizeInBytes == 0 || destBuffer.IsDisposed)
			{
				return;
			}
			destBuffer.AssertDifferentDevices(context);
			// Locking the context serializes map and unmap calls across threads; destBuffer is
			// locked inside it, so the lock order is always context, then buffer.
			lock (context)
			{
				DataStream stream;

				switch (GpuUpdateType)
				{
					case 0:
						{
							// Pinning stops the GC from moving data while its raw address is
							// copied; the finally block frees the handle even when mapping throws.
							GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
							IntPtr pData = handle.AddrOfPinnedObject();

							try
							{
								lock (destBuffer)
								{
									// WriteDiscard hands back fresh memory, so the earlier
									// contents are dropped and the whole range comes from data.
									context.MapSubresource(destBuffer, MapMode.WriteDiscard, MapFlags.None, out stream);
									stream.WriteRange(pData, dataSizeInBytes);
									context.UnmapSubresource(destBuffer, 0);
								}
							}
							catch (Exception e)
							{
								throw e;
							}
							finally
							{
								handle.Free();
							}
						}
						break;

					case 1:
						{
							// This variant also holds data.SyncRoot, so code locking the same root
							// cannot change the list mid-copy.
							lock (data.SyncRoot)
							{
								GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
								IntPtr pData = handle.AddrOfPinnedObject();

								lock (destBuffer)
								{
									context.MapSubresource(destBuffer, MapMode.WriteDiscard, MapFlags.None, out stream);
									stream.WriteRange(pData, dataSizeInBytes);
									context.UnmapSubresource(destBuffer, 0);
								}

								handle.Free();
							}
						}
						break;

					default:
						throw new ArgumentException("Invalid value of the test system");
				}	
				// Each case that reaches here has assigned stream; the default case throws first.
				stream.Dispose();
			}
		}

		internal static byte[] ReadBuffer(DeviceContext context, Buffer SourceBuffer)
		{
			DataStream sData;
			context.MapSubresource(SourceBuffer, MapMode.Read, MapFlags.None, out sData);
			byte[] arr = new byte[sData.Length];
			// If the mapped stream is not readable, the array is returned as zeros of the mapped
			// length.
			if (sData.CanRead)
			{
				sData.Read(arr, 0, (int)sData.Length);
			}
			sData.Dispose();

			context.UnmapSubresource(SourceBuffer, 0);

			return arr;
		}

		private static void UpdateCpuWritableResource<T>(DeviceContext Context, Resource DestResource, T[] InArray) where T : struct
		{
			DataStream InStream;
			// Maps subresource 0 with discard and writes the array from offset 0.
			Context.MapSubresource(DestResource, 0, MapMode.WriteDiscard, MapFlags.None, out InStream);
			InStream.WriteRange<T>(InArray);
			Context.UnmapSubresource(DestResource, 0);
			InStream.Dispose();
		}

		private void UpdateIndexBuffer(ref DrawData11 dd)
		{
			// The flag is cleared first, so the early return below still marks the index data as
			// handled.
			dd.IndexDataDirty = false;
			// An index array with zero or one element leaves the buffer and IndexCount unchanged.
			if (dd == null || dd.Index == null || dd.Index.Length <= 1)
			{
				return;
			}

			// Each 32-bit index takes 4 bytes, so 600 indices need 2400 bytes.
			int dataSizeInBytes = dd.Index.Length * 4;

			// A larger existing buffer is reused; a 4000-byte buffer takes the 2400 new bytes in
			// place.
			if (dd.IndexBuffer == null || dd.IndexBuffer.IsDisposed || dd.IndexBuffer.Description.SizeInBytes < dataSizeInBytes)
			{
				DisposeItem(ref dd.IndexBuffer);

				dd.IndexBuffer = Buffer.Create
					(
						m_device,
						BindFlags.IndexBuffer,
						dd.Index,
						dataSizeInBytes,
									ResourceUsage.Dynamic,
									CpuAccessFlags.Write,
									ResourceOptionFlags.None,
									0
									);
			}
			else
			{
				UpdateCpuWritableBuffer<uint>(dd.IndexBuffer, dd.Index);
			}
			// IndexCount follows the array length, not the buffer capacity, so draws read only the
			// new indices.
			dd.IndexCount = dd.Index.Length;
		}

		private void CreateDepthStencilView()
		{
			// CreateStencilTexture re-reads the back-buffer size, so this check passes on the next
			// call until a resize.
			if (m_stencilTexture == null || m_iBackBufferW != m_stencilTexture.Description.Width || m_iBackBufferH != m_stencilTexture.Description.Height)
			{
				CreateStencilTexture();
			}
			DisposeItem(ref m_stencilView);

			DepthStencilViewDescription dsd = new DepthStencilViewDescription();
			dsd.Format = Format.D24_UNorm_S8_UInt;
			dsd.Dimension = DepthStencilViewDimension.Texture2DMultisampled;
			dsd.Texture2D.MipSlice = 0;

			m_stencilView = new DepthStencilView(m_device, m_stencilTexture, dsd);
			// Depth starts at 1.0 and stencil at 0, so nothing is masked until it is written.
			m_context.ClearDepthStencilView(m_stencilView, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 1.0f, 0);
		}

		private void CreateStencilTexture()
		{
			Texture2DDescription dt2 = new Texture2DDescription();
			m_iBackBufferW = m_backBuffer.Description.Width;
			m_iBackBufferH = m_backBuffer.Description.Height;
			dt2.Width = m_iBackBufferW;
			dt2.Height = m_iBackBufferH;
			dt2.MipLevels = 1;
			dt2.ArraySize = 1;
			dt2.Format = Format.D24_UNorm_S8_UInt;
			// Uses the back buffer's sample description, so the two can be bound together.
			dt2.SampleDescription = m_sdBBSampleDescriptor;
			dt2.Usage = ResourceUsage.Default;
			dt2.BindFlags = BindFlags.DepthStencil;
			dt2.CpuAccessFlags = CpuAccessFlags.None;
			dt2.OptionFlags = ResourceOptionFlags.None;

			DisposeItem(ref m_stencilTexture);
			m_stencilTexture = new Texture2D(m_device, dt2);
			// The old view pointed at the disposed texture; CreateDepthStencilView makes a new
			// one.
			DisposeItem(ref m_stencilView);
		}

		private DepthStencilState CreateStencilState(StencilUsage stencilUsage, DepthStencilStateDescription description)
		{
			if(m_context == null)
			{
				return null;
			}
			DepthStencilStateDescription dsd = new DepthStencilStateDescription();
			dsd.DepthWriteMask = DepthWriteMask.All;
			dsd.IsDepthEnabled = description.IsDepthEnabled;
			// A zero field means unset, so Keep and LessEqual are used as defaults.
			if (description.FrontFace.DepthFailOperation == 0)
			{
				dsd.FrontFace.DepthFailOperation = StencilOperation.Keep;
			}
			else
			{
				dsd.FrontFace.DepthFailOperation = description.FrontFace.DepthFailOperation;
			}
			if (description.BackFace.DepthFailOperation == 0)
			{
				dsd.BackFace.DepthFailOperation = StencilOperation.Keep;
			}
			else
			{
				dsd.BackFace.DepthFailOperation = description.BackFace.DepthFailOperation;
			}
			if (description.DepthComparison == 0)
			{
				dsd.DepthComparison = Comparison.LessEqual;
			}
			else
			{
				dsd.DepthComparison = description.DepthComparison;
			}
			dsd.IsStencilEnabled = stencilUsage != StencilUsage.DoNotUseStencil;
			dsd.StencilReadMask = 0xff;
			dsd.StencilWriteMask = 0xff;

			// Other usages write the reference value wherever the always-passing test succeeds;
			// ClearFromStencil zeroes it, and UseStencil passes only where the stored value equals
			// the reference and leaves it unchanged.
			StencilOperation stencilWrite = StencilOperation.Replace;
			Comparison stencilCheck = Comparison.Always;
			if (stencilUsage == StencilUsage.ClearFromStencil)
			{
				stencilWrite = StencilOperation.Zero;
			}
			else if (stencilUsage == StencilUsage.UseStencil)
			{
				stencilWrite = StencilOperation.Keep;
				stencilCheck = Comparison.Equal;
			}

			dsd.FrontFace.FailOperation = dsd.BackFace.FailOperation = StencilOperation.Keep;
			dsd.FrontFace.PassOperation = dsd.BackFace.PassOperation = stencilWrite;
			dsd.FrontFace.Comparison = dsd.BackFace.Comparison = stencilCheck;

			return new DepthStencilState(m_device, dsd);
		}
	}
}
