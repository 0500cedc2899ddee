/*
 * Moves vertex, index and generic array data from the CPU into dynamic Direct3D 11 buffers by
 * mapping them with WriteDiscard, writing, then unmapping. It also maps buffers for readback,
 * rebuilds the depth-stencil texture and view used for Z culling, and builds depth-stencil states
 * for stencil blending modes. The writers lock the DeviceContext before mapping. The overloads
 * that also lock the destination buffer take the context first and the buffer second.
 * UpdateZCullingTexture calls UpdateZCullingDepthBufferHW when the texture size no longer matches
 * the back buffer, then always rebuilds and clears the view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using SharpDX;
using SharpDX.Direct3D;			//FeatureLevel
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingEngine;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using InputElement = SharpDX.Direct3D11.InputElement;
using Buffer = SharpDX.Direct3D11.Buffer;
using Debug = System.Diagnostics.Debug;

using LibRectangle = System.Drawing.Rectangle;
using System.Collections;

///<summary>SharpDX.Direct3D11 used for DirectX rendering.</summary>
partial class SharpDX_Direct3D11Renderer : RenderingEngineBase
{
	///<summary> Alternative method of updating. Can be used if a particular driver is having problems with CPU-writable buffers.
	///<para> (Mapping may be too slow on some VM's / hardware configurations.)</para> </summary>
	internal static void UpdateCpuWritableBuffer (DeviceContext context, Buffer buffer, TCustomVertexAttribs dd)
	{
		//Must call this before MapSubResource (or crash-crash...)
		dd.EnsureDataArraysUpdated();

		// SubResource stays null for eRebuildPositions, which maps into a DataBox instead, so the
		// null check after the lock covers both paths.
		DataStream SubResource = null;
		lock(context)
		{
			if (dd.updateType != TCustomVertexAttribs.ppeAct.eRebuildPositions) 
			{
				context.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out SubResource);
			}
			switch(dd.updateType) 
			{
				case TCustomVertexAttribs.ppeAct.eRebuildPositionsOnly:
					SubResource.WriteRange<SharpDX.Vector3>(dd.PositionArray);
					break;
				case TCustomVertexAttribs.ppeAct.eRebuildPositions:
					// Each vertex is packed into 24 bytes: X and Y floats (8), Color int (4),
					// texture X and Y floats (8), AdditionalIntData int (4). For example, 10
					// vertices fill 240 bytes. The pointer is switched between float* and int* to
					// step across the mixed fields.
					DataBox Vertices = context.MapSubresource(buffer, 0, MapMode.WriteDiscard, MapFlags.None);
					var TTTVertexPtr = new IntPtr(Vertices.DataPointer.ToInt64());
					unsafe 
					{
						var TTTvertex = (float*)TTTVertexPtr.ToPointer();
						var TTTiver = (int*)TTTvertex;
						for (int i=0; i<dd.PositionVertices.Length; i++) 
						{
							*TTTvertex = dd.PositionVertices[i].X;	TTTvertex[1] = dd.PositionVertices[i].Y;	TTTvertex += 2;
							TTTiver = (int*)TTTvertex;	*TTTiver = dd.PositionVertices[i].Color;							TTTiver++;
							TTTvertex = (float*)TTTiver;	*TTTvertex = dd.PositionVertices[i].TextureCoordinate.X;	TTTvertex[1] = dd.PositionVertices[i].TextureCoordinate.Y;		TTTvertex += 2;
							TTTiver = (int*)TTTvertex;	*TTTiver = dd.PositionVertices[i].AdditionalIntData;				TTTiver++;
							TTTvertex = (float*)TTTiver;
						}
					}
					break;
				// The remaining cases copy a whole typed array with WriteRange. An updateType that
				// matches no case still maps and unmaps the buffer without writing anything.
				case TCustomVertexAttribs.ppeAct.ePointLineVertices_Default:
					SubResource.WriteRange<TPointLineVertex_Default>(dd.PointLineVertices_Default);
					break;
				case TCustomVertexAttribs.ppeAct.ePointLineVertices_AreaSeries:
					SubResource.WriteRange<TPointLineVertex_AreaSeries>(dd.PointLineVertices_AreaSeries);
					break;
				case TCustomVertexAttribs.ppeAct.ePointLineVertices_SurfaceGridSeries:
					SubResource.WriteRange<TPointLineVertex_SurfaceGridSeries>(dd.PointLineVertices_SurfaceGridSeries);
					break;
				case TCustomVertexAttribs.ppeAct.ePointLineVertices_SampleMarksVariant1:
					SubResource.WriteRange<TPointLineVertex_SampleMarksVariant1>(dd.PointLineVertices_SampleMarksVariant1);
					break;
				case TCustomVertexAttribs.ppeAct.ePointLineVertices_TriangleWithHoleNoColor:
					SubResource.WriteRange<TPointLineVertex_TriBorderNoColor>(dd.PointLineVertices_TriBorderNoColor);
					break;
				case TCustomVertexAttribs.ppeAct.ePointLineVertices_PaletteIndexed:
					SubResource.WriteRange<TPointLineVertex_PaletteIndexed>(dd.PointLineVertices_PaletteIndexed);
					break;
				case TCustomVertexAttribs.ppeAct.ePointLineVertices_GammaIndexed:
					SubResource.WriteRange<TGammaIndexedVertex>(dd.PointLineVertices_GammaIndexed);
					break;
			}
			// Unmapping happens inside the context lock after the switch, so no other holder of
			// the lock sees the buffer mapped.
			context.UnmapSubresource(buffer, 0);
		}

		if (SubResource is object)
			SubResource.Dispose();
	}


	///<summary>Pass in an array to write into the cpu-writable Buffer, thread Context lock safe.
	///<para>Atempts to maintain multi-add serial data: http://msdn.microsoft.com/en-us/library/windows/desktop/ff476895(v=vs.85).aspx </para>
	/// </summary>
	///<param name="Context">ID3D11DeviceContext for accessing the buffer.</param>
	///<param name="DestBuffer">(ID3D11Buffer) Destination Buffer for writing</param>
	///<param name="InArray">Input array for instream</param>
	internal static void UpdateCpuWritableBuffer<T>(DeviceContext Context, Buffer DestBuffer, T[] InArray) where T : struct
	{
		// The assert runs only in debug builds. A null DestBuffer skips the check and is passed
		// straight to MapSubresource.
		if (DestBuffer != null)  {
			System.Diagnostics.Debug.Assert(DestBuffer.IsDisposed == false);
		}

		DataStream Destination;
		lock (Context)
		{
			Context.MapSubresource(DestBuffer, MapMode.WriteDiscard, MapFlags.None, out Destination);
			Destination.WriteRange<T>(InArray);
			Context.UnmapSubresource(DestBuffer, 0);
		}
		// The stream is disposed after unmapping and outside the lock.
		Destination.Dispose();
	}


	///<summary>Pass in an array to write into the cpu-writable Buffer, thread Context lock safe</summary>
	///<param name="Context">ID3D11DeviceContext for accessing the buffer.</param>
	///<param name="DestBuffer">(ID3D11Buffer) Destination Buffer for writing</param>
	///<param name="InArray">Input array for instream</param>
	internal static void UpdateCpuWritableBuffer<T>(DeviceContext Context, System.Threading.SpinLock Lock, Buffer DestBuffer, T[] InArray) where T : struct
	{
		if (DestBuffer != null)  {
			System.Diagnostics.Debug.Assert(DestBuffer.IsDisposed == false);
		}

		DataStream Destination;

		lock (Context)
		{
			// The context is locked before the buffer, the same order used in the IList overload.
			// Code that takes both locks in the opposite order could deadlock against these
			// methods.
			lock (DestBuffer)
			{
				Context.MapSubresource(DestBuffer, MapMode.WriteDiscard, MapFlags.None, out Destination);
				Destination.WriteRange<T>(InArray);
				Context.UnmapSubresource(DestBuffer, 0);
			}
		}
		Destination.Dispose();
	}

	///<summary>Pass in an InputList<<see cref="System.UInt32"/>> to write into the cpu-writable Buffer,
	///<para>using IList.SyncRoot - thread Context lock safe. (e.g. for instream data.)</para>
	///<para>Atempts to maintain multi-add serial data: http://msdn.microsoft.com/en-us/library/windows/desktop/ff476895(v=vs.85).aspx </para>
	///<para>Aquires the required locks. User call: IList.SyncRoot</para></summary>
	///<param name="Context">ID3D11DeviceContext for accessing the buffer.</param>
	///<param name="DestBuffer">(ID3D11Buffer) Destination Buffer for writing</param>
	///<param name="InArray">Input array for instream</param>
	///<param name="stride">Bytes per item in source array</param>
	///<param name="count">Stride multiple which gives the total bytes to write</param>
	internal static void UpdateCpuWritableBuffer(DeviceContext context, Buffer destBuffer, IList data, int stride, int count, System.Threading.SpinLock contextLock)
	{
		if (data == null) throw new ArgumentException("Input data must not be a null list!");

		// For example, stride 4 and count 250 give 1000 bytes. Zero bytes or a disposed buffer
		// return before any lock or mapping.
		int totalBytes = count * stride;
		if (totalBytes == 0 || destBuffer.IsDisposed == true) {
			return;
		}

		// PrepareWrite is called before the context lock is taken.
		SharpDXBufferHelper.PrepareWrite(destBuffer, context);

		lock (context) {
			DataStream Destination;

			// rbfvy selects the path. A value of 0 pins and writes without touching SyncRoot. A
			// value of 1 holds data.SyncRoot for the whole pin and write, so other code locking
			// SyncRoot cannot change the list meanwhile. Any other value throws before mapping.
			switch (rbfvy) {
				case 0:
					{
						GCHandle DataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
						IntPtr DataArrayPointer;
						try {
							DataArrayPointer = DataHandle.AddrOfPinnedObject();

							lock (destBuffer)
							{
								context.MapSubresource(destBuffer, MapMode.WriteDiscard, MapFlags.None, out Destination);

								// Exactly totalBytes raw bytes are copied from the pinned address,
								// so count times stride must fit both the source data and the
								// buffer.
								Destination.WriteRange(DataArrayPointer, totalBytes);
								context.UnmapSubresource(destBuffer, 0);
							}
						}
						catch (Exception ex) {
							throw ex;
						}
						finally {
							// The finally block frees the pin even when mapping or writing throws.
							DataHandle.Free();
						}
					}
					break;
				case 1:
					{	//Must lock the sync root for enumerable type list
						lock (data.SyncRoot)
						{	//Pin array
							GCHandle DataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
							IntPtr DataArrayPointer = DataHandle.AddrOfPinnedObject();
							lock (destBuffer)
							{	//Write from the pinned object pointer (of full array data)
								context.MapSubresource(destBuffer, MapMode.WriteDiscard, MapFlags.None, out Destination);
								Destination.WriteRange(DataArrayPointer, totalBytes);
								context.UnmapSubresource(destBuffer, 0);
							}
							DataHandle.Free();
						}
					}
					break;

				default:
					throw new ArgumentException("MapSubResource variable not set to a defined value!");
			}
			// A single Dispose covers the stream from either case, still inside the context lock.
			Destination.Dispose();
		}
	}


	#region Unavoidable sub-version comms functions
	#region ReadCpuBufferToBytePointer
	/// <summary>
	/// Maps the buffer for reading and copies its full mapped length into a new array. If the
	/// stream is not readable, a zero-filled array of the same length is returned. The stream is
	/// disposed before the unmap.
	/// </summary>
	internal static byte[] ReadCpuBufferToBytePointer(DeviceContext context, Buffer buffer)
	{
		DataStream Source;
		context.MapSubresource(buffer, MapMode.Read, MapFlags.None, out Source);
		byte[] dataArray = new byte[Source.Length];
		if(Source.CanRead) {
			Source.Read(dataArray, 0, (int)Source.Length);
		}
		Source.Dispose();
		context.UnmapSubresource(buffer, 0);
		return dataArray;
	}
	#endregion
	#region ReadCpuBufferToSource
	/// <summary>
	/// Maps subresource 0 with WriteDiscard and copies outArray into it, so data flows from the
	/// array into the resource.
	/// </summary>
	static void ReadCpuBufferToSource<T>(DeviceContext context, SharpDX.Direct3D11.Resource buffer, T[] outArray) where T : struct
	{
		DataStream Source;
		context.MapSubresource(buffer, 0, MapMode.WriteDiscard, MapFlags.None, out Source);
		Source.WriteRange<T>(outArray);
		context.UnmapSubresource(buffer, 0);
		Source.Dispose();
	}
	#endregion
	#endregion

	private void UpdateCpuWritableBuffer(ref TCustomVertexAttribs indicies)
	{
		// The flag is read before it is cleared, so it is reset even when the method returns early
		// below.
		bool updateRequested = indicies != null && indicies.updateFlag;
		if (indicies != null) {
			indicies.updateFlag = false;
		}
		// An index array with 0 or 1 entries leaves the buffer and numIndices unchanged.
		if (indicies == null || indicies.IndexArray == null || indicies.IndexArray.Length <= 1) {
			return;
		}
		int dataSize = indicies.IndexArray.Length * sizeof(uint);

		// For example, 100 indices need 400 bytes, so a 256-byte buffer is disposed and recreated
		// with the array as its initial contents. The new buffer is Dynamic with CPU write access
		// so later updates can rewrite it in place. A buffer that is larger than needed is kept.
		if (indicies.IndexBuffer == null || indicies.IndexBuffer.IsDisposed || indicies.IndexBuffer.Description.SizeInBytes < dataSize) {
			// Need a bigger buffer, need to recreate it.
			RenderingEngineBase.DisposeMe(ref indicies.IndexBuffer);

			indicies.IndexBuffer = Buffer.Create(rbfoz, BindFlags.IndexBuffer, indicies.IndexArray, dataSize, ResourceUsage.Dynamic, CpuAccessFlags.Write);
		}
		else if (updateRequested) {
			// The buffer is the same size, it can just be updated.
			UpdateCpuWritableBuffer(indicies.IndexBuffer, indicies.IndexArray);
			indicies.updateFlag = false;
		}

		// numIndices comes from the array length, not from the buffer size, because the buffer may
		// be larger than the data.
		indicies.numIndices = indicies.IndexArray.Length;
	}

	private void UpdateZCullingTexture()
	{
		// The texture is rebuilt only when it is missing or its size differs from the stored
		// back-buffer width and height.
		if (rbftg == null || m_iBackBufferW != rbftg.Description.Width || m_iBackBufferH != rbftg.Description.Height) {
			UpdateZCullingDepthBufferHW();
		}
		// The view is always disposed and recreated, even when the texture is kept.
		DisposeMe(ref rbfth);
		DepthStencilViewDescription dstvd = new DepthStencilViewDescription();
		// The view format matches the D24_UNorm_S8_UInt format given to the texture in
		// UpdateZCullingDepthBufferHW.
		dstvd.Format = Format.D24_UNorm_S8_UInt;
		dstvd.Dimension = DepthStencilViewDimension.Texture2DMultisampled;
		dstvd.Texture2D.MipSlice = 0;
		rbfth = new DepthStencilView(rbfoz, rbftg, dstvd);
		// Depth is cleared to 1.0 and stencil to 0, so each pass starts with an empty depth and
		// stencil buffer.
		rbfnz.ClearDepthStencilView(rbfth, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 1.0f, 0);

	}

	/// <summary>
	/// Allocate Z Cull texture.
	/// </summary>
	void UpdateZCullingDepthBufferHW()
	{
		var td = new Texture2DDescription();

		// These fields are the values UpdateZCullingTexture compares against the texture size on
		// its next call.
		m_iBackBufferW = rbfpd.Description.Width;
		m_iBackBufferH = rbfpd.Description.Height;
		td.Width = m_iBackBufferW;
		td.Height = m_iBackBufferH;

		td.MipLevels = 1;
		td.ArraySize = 1;
		td.Format = Format.D24_UNorm_S8_UInt;
		td.SampleDescription = rbfpa;
		td.Usage = ResourceUsage.Default;
		td.BindFlags = BindFlags.DepthStencil;
		td.CpuAccessFlags = CpuAccessFlags.None;
		td.OptionFlags = ResourceOptionFlags.None;
		// The old texture and view are both released. The view is left null here, and
		// UpdateZCullingTexture creates it again on the new texture.
		RenderingEngineBase.DisposeMe(ref rbftg);
		rbftg = new Texture2D(rbfoz, td);
		RenderingEngineBase.DisposeMe(ref rbfth);
	}

	DepthStencilState SetBlendingMode(BlendingMode blending, DepthStencilStateDescription DepthStencilStateDescriptionBase)
	{
		// Returns null without creating a state when rbfnz is null.
		if (rbfnz == null) {
			return null;
		}

		var dssd = new DepthStencilStateDescription();
		dssd.DepthWriteMask = DepthWriteMask.All;
		dssd.IsDepthEnabled = DepthStencilStateDescriptionBase.IsDepthEnabled;
		// A zero value in the base description is treated as unset: depth-fail operations default
		// to Keep and the depth comparison defaults to LessEqual.
		if (DepthStencilStateDescriptionBase.FrontFace.DepthFailOperation == 0)
			dssd.FrontFace.DepthFailOperation = StencilOperation.Keep;
		else
			dssd.FrontFace.DepthFailOperation = DepthStencilStateDescriptionBase.FrontFace.DepthFailOperation;
		if (DepthStencilStateDescriptionBase.BackFace.DepthFailOperation == 0)
			dssd.BackFace.DepthFailOperation = StencilOperation.Keep;
		else
			dssd.BackFace.DepthFailOperation = DepthStencilStateDescriptionBase.BackFace.DepthFailOperation;
		if (DepthStencilStateDescriptionBase.DepthComparison == 0)
			dssd.DepthComparison = Comparison.LessEqual;
		else
			dssd.DepthComparison = DepthStencilStateDescriptionBase.DepthComparison;
		// Stencil testing is on for every mode except NoBlending.
		dssd.IsStencilEnabled = (blending != BlendingMode.NoBlending);

		dssd.StencilReadMask = 0xFF;
		dssd.StencilWriteMask = 0xFF;
		// IncrementOnPass gives pass Zero with Always. DecrementOnFail gives pass Keep with Equal.
		// Any other mode gives pass Replace with Always. The fail operation is Keep in all modes.
		StencilOperation tempOper = StencilOperation.Replace;
		Comparison tempComp = Comparison.Always;
		if (blending == BlendingMode.IncrementOnPass) {
			tempOper = StencilOperation.Zero;
		}
		else if (blending == BlendingMode.DecrementOnFail) {
			tempOper = StencilOperation.Keep;
			tempComp = Comparison.Equal;
		}

		dssd.FrontFace.FailOperation = dssd.BackFace.FailOperation = StencilOperation.Keep;
		dssd.FrontFace.PassOperation = dssd.BackFace.PassOperation = tempOper;
		dssd.FrontFace.Comparison = dssd.BackFace.Comparison = tempComp;

		// A new DepthStencilState object is created on every call.
		return new DepthStencilState(rbfoz, dssd);
	}

}
