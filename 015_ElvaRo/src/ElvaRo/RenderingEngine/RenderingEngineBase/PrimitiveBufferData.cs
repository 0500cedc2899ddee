/*
 * Holds the vertices of one primitive batch in one of several 2D or 3D vertex arrays, with a
 * topology and the optional indices of IndexedBufferData. VertexCount uses the first non-null
 * array in the order Vertices3D, Vertices2D, Vertices2DTextured, Points, LineVertices,
 * Vertices3DTextured. IsValid checks that array's count, can scan its coordinates for finite
 * values, and then applies the topology rules. Clone returns a copy with its own vertex arrays,
 * flagged with IsClone.
 */
using System;
using SharpDX;
using ElvaRo.RenderingEngine9.RenderingEngineBase;
namespace ElvaRo.RenderingEngine.RenderingEngineBase
{
	internal class PrimitiveBufferData : IndexedBufferData
	{
		internal PrimitiveTopology PrimitiveType;
		internal PrimitiveVertex3D[] Vertices3D;
		internal PrimitiveVertex2D[] Vertices2D;
		internal PrimitiveVertex2DTextured[] Vertices2DTextured;
		internal PrimitiveVertex3DTextured[] Vertices3DTextured;
		internal SharpDX.Mathematics.Interop.RawVector2[] Points;
		internal ColorBGRA[] Colors;
		internal PrimitiveVertexLine3D[] LineVertices;

		public PrimitiveBufferData(RenderTarget target) : base(target)
		{
			this.Target = target;
		}

		public override RenderBufferBase Clone()
		{
			base.Clone();
			PrimitiveBufferData clone = new PrimitiveBufferData(this.Target);
			this.CopyTo(clone);
			// Only non-empty arrays are copied, so an empty source array becomes null in the
			// clone; Colors is not copied at all.
			if (this.Points != null && this.Points.Length != 0)
			{
				clone.Points = new SharpDX.Mathematics.Interop.RawVector2[this.Points.Length];
				this.Points.CopyTo(clone.Points, 0);
			}
			if (this.Vertices2DTextured != null && this.Vertices2DTextured.Length != 0)
			{
				clone.Vertices2DTextured = new PrimitiveVertex2DTextured[this.Vertices2DTextured.Length];
				this.Vertices2DTextured.CopyTo(clone.Vertices2DTextured, 0);
			}
			if (this.Vertices2D != null && this.Vertices2D.Length != 0)
			{
				clone.Vertices2D = new PrimitiveVertex2D[this.Vertices2D.Length];
				this.Vertices2D.CopyTo(clone.Vertices2D, 0);
			}
			if (this.Vertices3D != null && this.Vertices3D.Length != 0)
			{
				clone.Vertices3D = new PrimitiveVertex3D[this.Vertices3D.Length];
				this.Vertices3D.CopyTo(clone.Vertices3D, 0);
			}
			if (this.LineVertices != null && this.LineVertices.Length != 0)
			{
				clone.LineVertices = new PrimitiveVertexLine3D[this.LineVertices.Length];
				this.LineVertices.CopyTo(clone.LineVertices, 0);
			}
			if (this.Vertices3DTextured != null && this.Vertices3DTextured.Length != 0)
			{
				clone.Vertices3DTextured = new PrimitiveVertex3DTextured[this.Vertices3DTextured.Length];
				this.Vertices3DTextured.CopyTo(clone.Vertices3DTextured, 0);
			}
			clone.PrimitiveType = this.PrimitiveType;
			clone.IsClone = true;
			return clone;
		}

		/// <summary>
		/// Returns -1 when no vertex array is set, which IsValid rejects. A non-null but empty
		/// array earlier in the order wins over a filled later one and yields 0.
		/// </summary>
		internal int VertexCount
		{
			get
			{
				if (this.Vertices3D != null)
				{
					return this.Vertices3D.Length;
				}
				else if (this.Vertices2D != null)
				{
					return this.Vertices2D.Length;
				}
				else if (this.Vertices2DTextured != null)
				{
					return this.Vertices2DTextured.Length;
				}
				else if (this.Points != null)
				{
					return this.Points.Length;
				}
				else if (this.LineVertices != null)
				{
					return this.LineVertices.Length;
				}
				else if (this.Vertices3DTextured != null)
				{
					return this.Vertices3DTextured.Length;
				}
				return -1;
			}
		}

		/// <summary>
		/// Checks run in three steps: there must be at least one vertex; with checkValues, every
		/// coordinate of the selected array must be finite; then the count must suit the topology.
		/// Any topology not listed falls through to false.
		/// </summary>
		public override bool IsValid(bool checkValues = false)
		{
			int vertexCount = this.VertexCount;
			if (vertexCount < 1)
			{
				return false;
			}
			else if (checkValues)
			{
				// Uses the same order as VertexCount, so only the array that was counted is
				// scanned; for line vertices both endpoints are tested.
				if (this.Vertices3D != null)
				{
					for (int index = 0; index < this.Vertices3D.Length; index++)
					{
						if (!RenderBufferBase.IsFinite(this.Vertices3D[index].X) || !RenderBufferBase.IsFinite(this.Vertices3D[index].Y) || !RenderBufferBase.IsFinite(this.Vertices3D[index].Z))
						{
							return false;
						}
					}
				}
				else if (this.Vertices2D != null)
				{
					for (int index = 0; index < this.Vertices2D.Length; index++)
					{
						if (!RenderBufferBase.IsFinite(this.Vertices2D[index].X) || !RenderBufferBase.IsFinite(this.Vertices2D[index].Y))
						{
							return false;
						}
					}
				}
				else if (this.Vertices2DTextured != null)
				{
					for (int index = 0; index < this.Vertices2DTextured.Length; index++)
					{
						if (!RenderBufferBase.IsFinite(this.Vertices2DTextured[index].X) || !RenderBufferBase.IsFinite(this.Vertices2DTextured[index].Y))
						{
							return false;
						}
					}
				}
				else if (this.Points != null)
				{
					for (int index = 0; index < this.Points.Length; index++)
					{
						if (!RenderBufferBase.IsFinite(this.Points[index].X) || !RenderBufferBase.IsFinite(this.Points[index].Y))
						{
							return false;
						}
					}
				}
				else if (this.LineVertices != null)
				{
					for (int index = 0; index < this.LineVertices.Length; index++)
					{
						if (!RenderBufferBase.IsFinite(this.LineVertices[index].X) || !RenderBufferBase.IsFinite(this.LineVertices[index].Y) || !RenderBufferBase.IsFinite(this.LineVertices[index].Z) || !RenderBufferBase.IsFinite(this.LineVertices[index].X2) || !RenderBufferBase.IsFinite(this.LineVertices[index].Y2) || !RenderBufferBase.IsFinite(this.LineVertices[index].Z2))
						{
							return false;
						}
					}
				}
				else if (this.Vertices3DTextured != null)
				{
					for (int index = 0; index < this.Vertices3DTextured.Length; index++)
					{
						if (!RenderBufferBase.IsFinite(this.Vertices3DTextured[index].X) || !RenderBufferBase.IsFinite(this.Vertices3DTextured[index].Y) || !RenderBufferBase.IsFinite(this.Vertices3DTextured[index].Z))
						{
							return false;
						}
					}
				}
			}
			// A point list is valid with any positive count.
			if (this.PrimitiveType == PrimitiveTopology.PointList)
			{
				return true;
			}
			else if (this.Indices16 == null && this.Indices32 == null)
			{
				// Without indices the vertex count alone decides. For example, 6 vertices form 3
				// lines or 2 triangles, while 5 vertices fail both list tests.
				if (this.PrimitiveType == PrimitiveTopology.LineList)
				{
					return vertexCount % 2 == 0;
				}
				else if (this.PrimitiveType == PrimitiveTopology.DashedLineList)
				{
					return vertexCount % 2 == 0;
				}
				else if (this.PrimitiveType == PrimitiveTopology.DashedLineStrip)
				{
					return 1 < vertexCount;
				}
				else if (this.PrimitiveType == PrimitiveTopology.LineStrip)
				{
					return 1 < vertexCount;
				}
				else if (this.PrimitiveType == PrimitiveTopology.TriangleListTextured)
				{
					return 2 < vertexCount && vertexCount % 3 == 0;
				}
				else if (this.PrimitiveType == PrimitiveTopology.TriangleList)
				{
					return 2 < vertexCount && vertexCount % 3 == 0;
				}
				else if (this.PrimitiveType == PrimitiveTopology.TriangleStrip)
				{
					return 2 < vertexCount;
				}
				else if (this.PrimitiveType == PrimitiveTopology.TriangleFan)
				{
					return 2 < vertexCount;
				}
			}
			else
			{
				// IndexCount reads Indices16 whenever it is non-null, even if it is empty, so an
				// empty 16-bit array gives 0 here and the method returns false.
				int idxCount = this.IndexCount;
				if (0 < idxCount)
				{
					if (this.PrimitiveType == PrimitiveTopology.LineList)
					{
						// With indices, line lists test index parity.
						return 1 < idxCount && idxCount % 2 == 0;
					}
					else if (this.PrimitiveType == PrimitiveTopology.DashedLineList)
					{
						return 1 < idxCount && idxCount % 2 == 0;
					}
					else if (this.PrimitiveType == PrimitiveTopology.DashedLineStrip)
					{
						// Strips also need at least two vertices in addition to two indices.
						return 1 < idxCount && 1 < vertexCount;
					}
					else if (this.PrimitiveType == PrimitiveTopology.LineStrip)
					{
						return 1 < idxCount && 1 < vertexCount;
					}
					else if (this.PrimitiveType == PrimitiveTopology.TriangleListTextured)
					{
						return 2 < idxCount && idxCount % 3 == 0;
					}
					else if (this.PrimitiveType == PrimitiveTopology.TriangleList)
					{
						// Example: 6 indices make two triangles and pass, while 7 fail.
						return 2 < idxCount && idxCount % 3 == 0;
					}
					else if (this.PrimitiveType == PrimitiveTopology.TriangleStrip)
					{
						// Indexed strips here require at least 3 indices.
						return 2 < idxCount;
					}
					else if (this.PrimitiveType == PrimitiveTopology.TriangleFan)
					{
						// A fan needs at least three indices and three vertices; 3 indices over 2
						// vertices fail.
						return 2 < idxCount && 2 < vertexCount;
					}
				}
			}
			return false;
		}
	}
}
