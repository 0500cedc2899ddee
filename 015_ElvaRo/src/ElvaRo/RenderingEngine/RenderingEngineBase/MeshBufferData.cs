/*
 * Holds the CPU-side data of one mesh in one of five vertex layouts, together with optional
 * attribute arrays, up to three Direct3D 9 vertex buffers and an index buffer. VertexCount,
 * GetVertexType and Append check the layouts in the fixed order Colored, Normal, Textured,
 * Gradient, Position and use the first non-null array. Append needs room at the given offsets,
 * which Resize provides by growing the arrays to the combined counts. Clone gives a copy with its
 * own vertex and index arrays.
 */
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine9;
using ElvaRo.RenderingEngine9.RenderingEngineBase;
using SharpDX;
namespace ElvaRo.RenderingEngine.RenderingEngineBase
{
	internal class MeshBufferData : IndexedBufferData
	{
		internal MeshType BufferType;
		internal MeshVertexColored[] ColoredVertices;
		internal MeshVertexNormal[] NormalVertices;
		internal MeshVertexTextured[] TexturedVertices;
		internal MeshVertexGradient[] GradientVertices;
		internal MeshVertexPosition[] PositionVertices;
		internal SharpDX.Vector3[] Positions;
		internal DXIndexBuffer MeshIndexBuffer;
		internal DXVertexBuffer MeshVertexBuffer;
		internal DXVertexBuffer MeshVertexBuffer2;
		internal DXVertexBuffer MeshVertexBuffer3;
		internal MeshVertexInstance[] InstanceVertices;
		internal SharpDX.Vector3[] Normals;
		internal SharpDX.Vector2[] TextureCoordinates;
		internal SharpDX.Vector3[] Tangents;
		internal SharpDX.Vector3[] Binormals;
		internal int[] Colors;
		internal float ScaleX;
		internal float ScaleY;
		internal float ScaleZ;
		internal bool IsDirty;

		public MeshBufferData(RenderTarget target) : base(target)
		{
		}

		/// <summary>
		/// Device buffers are disposed only on an explicit dispose. The references are cleared in
		/// both cases, and the base class then clears its target and series state.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.MeshVertexBuffer != null)
				{
					this.MeshVertexBuffer.Dispose();
				}
				if (this.MeshIndexBuffer != null)
				{
					this.MeshIndexBuffer.Dispose();
				}
				if (this.MeshVertexBuffer2 != null)
				{
					this.MeshVertexBuffer2.Dispose();
				}
				if (this.MeshVertexBuffer3 != null)
				{
					this.MeshVertexBuffer3.Dispose();
				}
			}
			this.MeshVertexBuffer = null;
			this.MeshIndexBuffer = null;
			this.MeshVertexBuffer2 = null;
			this.MeshVertexBuffer3 = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns 0 when no vertex array is set; an empty array also gives 0.
		/// </summary>
		internal int VertexCount
		{
			get
			{
				if (this.ColoredVertices != null)
				{
					return this.ColoredVertices.Length;
				}
				else if (this.NormalVertices != null)
				{
					return this.NormalVertices.Length;
				}
				else if (this.TexturedVertices != null)
				{
					return this.TexturedVertices.Length;
				}
				else if (this.GradientVertices != null)
				{
					return this.GradientVertices.Length;
				}
				else if (this.PositionVertices != null)
				{
					return this.PositionVertices.Length;
				}
				return 0;
			}
		}

		/// <summary>
		/// Reads the type from element 0, so the chosen array must hold at least one element. With
		/// no array set it returns typeof(object), which matches none of the layouts Resize
		/// accepts.
		/// </summary>
		internal Type GetVertexType()
		{
			if (this.ColoredVertices != null)
			{
				return this.ColoredVertices[0].GetType();
			}
			else if (this.NormalVertices != null)
			{
				return this.NormalVertices[0].GetType();
			}
			else if (this.TexturedVertices != null)
			{
				return this.TexturedVertices[0].GetType();
			}
			else if (this.GradientVertices != null)
			{
				return this.GradientVertices[0].GetType();
			}
			else if (this.PositionVertices != null)
			{
				return this.PositionVertices[0].GetType();
			}
			return new Object().GetType();
		}

		/// <summary>
		/// Only the array whose element type equals vertexType is resized, and any other type
		/// leaves the vertices untouched. Array.Resize keeps existing elements, cuts off extras or
		/// pads with default vertices, and creates the array if it was null.
		/// </summary>
		internal void Resize(Type vertexType, int vertexCount, int indexCount)
		{
			if (vertexType == typeof(MeshVertexColored))
			{
				Array.Resize<MeshVertexColored>(ref this.ColoredVertices, vertexCount);
			}
			else if (vertexType == typeof(MeshVertexNormal))
			{
				Array.Resize<MeshVertexNormal>(ref this.NormalVertices, vertexCount);
			}
			else if (vertexType == typeof(MeshVertexTextured))
			{
				Array.Resize<MeshVertexTextured>(ref this.TexturedVertices, vertexCount);
			}
			else if (vertexType == typeof(MeshVertexGradient))
			{
				Array.Resize<MeshVertexGradient>(ref this.GradientVertices, vertexCount);
			}
			else if (vertexType == typeof(MeshVertexPosition))
			{
				Array.Resize<MeshVertexPosition>(ref this.PositionVertices, vertexCount);
			}
			// The index array is resized only if one already exists, with 16-bit taking
			// precedence; a mesh with no indices gets none here.
			if (this.Indices16 != null)
			{
				Array.Resize<ushort>(ref this.Indices16, indexCount);
			}
			else if (this.Indices32 != null)
			{
				Array.Resize<uint>(ref this.Indices32, indexCount);
			}
		}

		/// <summary>
		/// The layout is chosen from this mesh, and the source must hold the same layout non-null.
		/// This array needs room for the source's length starting at vertexOffset, or Array.Copy
		/// throws.
		/// </summary>
		internal void Append(MeshBufferData source, int vertexOffset, int indexOffset)
		{
			if (this.ColoredVertices != null)
			{
				Array.Copy(source.ColoredVertices, 0, this.ColoredVertices, vertexOffset, source.ColoredVertices.Length);
			}
			else if (this.NormalVertices != null)
			{
				Array.Copy(source.NormalVertices, 0, this.NormalVertices, vertexOffset, source.NormalVertices.Length);
			}
			else if (this.TexturedVertices != null)
			{
				Array.Copy(source.TexturedVertices, 0, this.TexturedVertices, vertexOffset, source.TexturedVertices.Length);
			}
			else if (this.GradientVertices != null)
			{
				Array.Copy(source.GradientVertices, 0, this.GradientVertices, vertexOffset, source.GradientVertices.Length);
			}
			else if (this.PositionVertices != null)
			{
				Array.Copy(source.PositionVertices, 0, this.PositionVertices, vertexOffset, source.PositionVertices.Length);
			}
			// Each source index is shifted by vertexOffset so it still points at the same vertex
			// after the copy. Example: with vertexOffset 100, source index value 2 at position 0
			// is stored as 102 at position indexOffset. The source's width decides which index
			// array is written here, so both meshes must use the same width. In 16 bits the
			// shifted value must stay at or below 65535 to survive the cast.
			if (source.Indices16 != null)
			{
				for (int index = 0; index < source.IndexCount; index++)
				{
					this.Indices16[index + indexOffset] = (ushort)(source.Indices16[index] + vertexOffset);
				}
			}
			else if (source.Indices32 != null)
			{
				for (int index = 0; index < source.IndexCount; index++)
				{
					this.Indices32[index + indexOffset] = (uint)(source.Indices32[index] + vertexOffset);
				}
			}
		}

		public override RenderBufferBase Clone()
		{
			base.Clone();
			MeshBufferData clone = new MeshBufferData(this.Target);
			// CopyTo brings over non-empty index arrays, the resource, the series slot (adding one
			// reference on the target), the line style and the material.
			this.CopyTo(clone);
			clone.BufferType = this.BufferType;
			if (this.ColoredVertices != null)
			{
				clone.ColoredVertices = new MeshVertexColored[this.ColoredVertices.Length];
				Array.Copy(this.ColoredVertices, clone.ColoredVertices, this.ColoredVertices.Length);
			}
			if (this.NormalVertices != null)
			{
				clone.NormalVertices = new MeshVertexNormal[this.NormalVertices.Length];
				Array.Copy(this.NormalVertices, clone.NormalVertices, this.NormalVertices.Length);
			}
			if (this.TexturedVertices != null)
			{
				clone.TexturedVertices = new MeshVertexTextured[this.TexturedVertices.Length];
				Array.Copy(this.TexturedVertices, clone.TexturedVertices, this.TexturedVertices.Length);
			}
			if (this.GradientVertices != null)
			{
				clone.GradientVertices = new MeshVertexGradient[this.GradientVertices.Length];
				Array.Copy(this.GradientVertices, clone.GradientVertices, this.GradientVertices.Length);
			}
			if (this.PositionVertices != null)
			{
				clone.PositionVertices = new MeshVertexPosition[this.PositionVertices.Length];
				Array.Copy(this.PositionVertices, clone.PositionVertices, this.PositionVertices.Length);
			}
			if (this.InstanceVertices != null)
			{
				clone.InstanceVertices = new MeshVertexInstance[this.InstanceVertices.Length];
				Array.Copy(this.InstanceVertices, clone.InstanceVertices, this.InstanceVertices.Length);
			}
			// The index arrays are copied again here, which also reproduces empty ones that CopyTo
			// skips.
			if (this.Indices16 != null)
			{
				clone.Indices16 = new ushort[this.Indices16.Length];
				Array.Copy(this.Indices16, clone.Indices16, this.Indices16.Length);
			}
			if (this.Indices32 != null)
			{
				clone.Indices32 = new uint[this.Indices32.Length];
				Array.Copy(this.Indices32, clone.Indices32, this.Indices32.Length);
			}
			// These arrays are shared with the original, not copied. The Direct3D
			// buffers are not carried over.
			clone.Normals = this.Normals;
			clone.TextureCoordinates = this.TextureCoordinates;
			clone.Binormals = this.Binormals;
			clone.Tangents = this.Tangents;
			clone.Colors = this.Colors;
			clone.Positions = this.Positions;
			// ScaleX, ScaleY, ScaleZ and IsDirty are not copied and keep their default values in
			// the clone.
			return clone;
		}
	}
}
