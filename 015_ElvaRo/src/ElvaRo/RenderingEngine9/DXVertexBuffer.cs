/*
 * Direct3D 9 vertex buffer that also keeps the rendering engine passed at construction; that field
 * is excluded from serialization.
 */
using System;
using SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;
namespace ElvaRo.RenderingEngine9
{
	internal class DXVertexBuffer : VertexBuffer
	{
		[NonSerialized()]
		internal IRenderingEngine Engine;

		public DXVertexBuffer(IRenderingEngine engine, Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool) : base(device, sizeInBytes, usage, format, pool)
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
