/*
 * Direct3D 9 index buffer that also keeps the rendering engine passed at construction; that field
 * is excluded from serialization.
 */
using System;
using SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;
namespace ElvaRo.RenderingEngine9
{
	internal class DXIndexBuffer : IndexBuffer
	{
		[NonSerialized()]
		internal IRenderingEngine Engine;

		public DXIndexBuffer(IRenderingEngine engine, Device device, int sizeInBytes, Usage usage, Pool pool, bool sixteenBit) : base(device, sizeInBytes, usage, pool, sixteenBit)
		{
			this.Engine = engine;
		}

		/// <summary>
		/// Calls the base class Dispose to release the device buffer.
		/// </summary>
		internal void DisposeBuffer()
		{
			base.Dispose();
		}
	}
}
