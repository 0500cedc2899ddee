/*
 * Extends the Direct3D 9 rendering engine with geometry helpers and the vertex types it feeds to
 * the device. It computes flat face normals in parallel, converts patterned 3D hairlines into
 * colored vertices, and transforms 3D draw data positions and normals in place. It also sets the
 * device viewport and builds an intensity-polar grid as an indexed triangle list, which a partial
 * update can later rewrite by value alone. Cursor builders combine shape-specific offset vectors
 * with centre points into compact 2D vertices. The file ends with explicit-layout vertex structs
 * whose byte offsets must match their Direct3D 9 vertex declarations, and with helpers that
 * convert between shared font styles and System.Drawing fonts.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingFonts;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System.Threading.Tasks;
using TileChangedDel = ElvaRo.RenderingEngine.RenderingEngineBase.TileChangedDel;

namespace ElvaRo.RenderingEngine9
{
	/// <summary>
	/// DirectX9 Rendering engine for LanneRen.
	/// </summary>
	internal partial class RenderingEngine9 : RenderingEngineBase
	{
		#region Delegates
		internal delegate void TextureRemovalDelegate(TextureUV texture);
		#endregion

		#region Internal enums
		/// <summary>
		/// Chooses the index array used for grid geometry: Format16 fills the ushort Indices16
		/// array, and Format32 fills the uint Indices32 array. Format16 can address vertex numbers
		/// up to 65535 only.
		/// </summary>
		internal enum IndexBufferFormat
		{
			Format16 = 0,
			Format32 = 1
		}
		#endregion

		#region Private subclasses
		/// <summary>
		/// Groups the progress carried while walking a line pattern. The defaults start at slot 0,
		/// in a drawn slot, with no length consumed yet.
		/// </summary>
		private class PatternStatus
		{
			/// <summary>
			/// Pattern index whose length is processed
			/// </summary>
			public int iPatternSlotIndex = 0;

			/// <summary>
			/// Is the pattern currently needed to be drawn (when processing the pattern)
			/// </summary>
			public bool bSlotDrawn = true;

			/// <summary>
			/// How long part of the current pattern has been processed already
			/// </summary>
			public float fProcessedPatternLength = 0;
		}
		#endregion

		#region Internal structs
		/// <summary>
		/// Bundles one worker's share of an indexed triangle list of colored vertices: the vertex
		/// and index arrays, the range given by startIndex and countToProcess, the direction flag
		/// and a normals array.
		/// </summary>
		internal struct ThreadParamsAvgNormalsForIndexedTriangleList
		{
			internal PositionNormalColored[] verts;
			internal uint[] indices;
			internal int startIndex;
			internal int countToProcess;
			internal bool oppositeDirection;
			internal Vector3[] normals;
		}
		/// <summary>
		/// Same bundle as above, for textured vertices.
		/// </summary>
		internal struct ThreadParamsAvgNormalsForIndexedTriangleListTextured
		{
			internal PositionNormalTextured[] verts;
			internal uint[] indices;
			internal int startIndex;
			internal int countToProcess;
			internal bool oppositeDirection;
			internal Vector3[] normals;
		}
		/// <summary>
		/// Same bundle as above, for vertices that carry a value instead of a color.
		/// </summary>
		internal struct ThreadParamsAvgNormalsValueForIndexedTriangleList
		{
			internal PositionNormalValue[] verts;
			internal uint[] indices;
			internal int startIndex;
			internal int countToProcess;
			internal bool oppositeDirection;
			internal Vector3[] normals;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Treats the array as a non-indexed triangle list and gives each consecutive triple a flat
		/// face normal, the cross product of (p1-p0) and (p2-p0) scaled to unit length. The sign is
		/// flipped unless oppositeDirection is set. For p0=(0,0,0), p1=(1,0,0), p2=(0,1,0), the
		/// cross product is (0,0,1), so the normal becomes (0,0,-1), or (0,0,1) when
		/// oppositeDirection is true. Any 1 or 2 vertices left over after count/3 keep their
		/// existing normals.
		/// </summary>
		internal static void CalculateNormalsPositionNormalTextured(PositionNormalTextured[] vertices, bool oppositeDirection)
		{
			int count = vertices.Length;
			int count3 = count / 3;
			float fDirection = (oppositeDirection ? -1f : 1f);
			// Each iteration reads and writes only its own three vertices, so the triangles need
			// no locking between them.
			Parallel.For(0, count3, SM.DefaultParallelOptions,
				(iLoop) => {
					int index = iLoop * 3;
					Vector3 pos0 = vertices[index].Position;
					Vector3 pos1 = vertices[index + 1].Position;
					Vector3 pos2 = vertices[index + 2].Position;
					float vec0X, vec0Y, vec0Z;
					float vec1X, vec1Y, vec1Z;
					vec0X = pos1.X - pos0.X;
					vec0Y = pos1.Y - pos0.Y;
					vec0Z = pos1.Z - pos0.Z;
					vec1X = pos2.X - pos0.X;
					vec1Y = pos2.Y - pos0.Y;
					vec1Z = pos2.Z - pos0.Z;
					Vector3 pn = new Vector3();
					pn.X = vec0Y * vec1Z - vec0Z * vec1Y;
					pn.Y = vec0Z * vec1X - vec0X * vec1Z;
					pn.Z = vec0X * vec1Y - vec0Y * vec1X;
					float denom = (float)Math.Sqrt(pn.X * pn.X + pn.Y * pn.Y + pn.Z * pn.Z);
					// A zero length means a degenerate triangle whose cross product is (0,0,0).
					// That zero vector is written as the normal unscaled, which also avoids a
					// division by zero.
					if (denom != 0)
					{
						// The negative sign makes the default normal point opposite to the
						// right-hand cross product. Setting oppositeDirection cancels the flip.
						float oneBy = -fDirection / denom;
						pn.X *= oneBy;
						pn.Y *= oneBy;
						pn.Z *= oneBy;

					}
					// All three corners share the face normal, which gives flat shading per
					// triangle.
					vertices[index].Normal.X = vertices[index + 1].Normal.X = vertices[index + 2].Normal.X = pn.X;
					vertices[index].Normal.Y = vertices[index + 1].Normal.Y = vertices[index + 2].Normal.Y = pn.Y;
					vertices[index].Normal.Z = vertices[index + 1].Normal.Z = vertices[index + 2].Normal.Z = pn.Z;
				});
		}
		/// <summary>
		/// Builds the patterned line through CreatePatterned3DHairLine and copies each result's
		/// position and color into a new PositionColored array. That array replaces whatever
		/// dd.PrimitiveVertices held before. coordsW is passed by reference but is not reassigned
		/// here.
		/// </summary>
		private void MakePatternedHairLine3D(ref DrawData3DDirectX dd, ref Vector3[] coordsW, int[] aIntColors, LinePattern linePattern, int patternScale, bool separateLines)
		{
			Vector3ColorInt[] vPatterned =
				CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale, aIntColors);
			int len = vPatterned.Length;
			dd.PrimitiveVertices = new PositionColored[len];
			for (int i = 0; i < len; i++)
			{
				dd.PrimitiveVertices[i].Position = vPatterned[i].Position;
				dd.PrimitiveVertices[i].Color = vPatterned[i].Color;
			}
		}
		#endregion Private Methods

		#region Public Properties
		public override bool HasRenderedImage
		{
			get
			{
				// This engine reports no rendered image.
				return false;
			}
		}
		#endregion Public Properties

		#region Public Methods
		#region HeadlesStateChanged
		protected override void HeadlesStateChanged()
		{
		}
		#endregion

		#region SetViewPort
		/// <summary>
		/// Applies a new device viewport and returns the one it replaced. Coordinates are cast to
		/// int, so fractions are truncated: X=10.7 becomes 10. Depth always spans 0 to 1. Without a
		/// device nothing is applied, and RectangleRD.Empty is returned.
		/// </summary>
		public override RectangleRD SetViewPort(RectangleRD viewPort)
		{
			RawViewport v = new RawViewport();
			v.X = (int)viewPort.X;
			v.Y = (int)viewPort.Y;
			v.Width = (int)viewPort.Width;
			v.Height = (int)viewPort.Height;
			v.MinDepth = 0.0f;
			v.MaxDepth = 1.0f;

			RectangleRD prevVal = RectangleRD.Empty;
			if (m_dxDevice != null)
			{
				prevVal = new RectangleRD(
					m_dxDevice.Viewport.X,
					m_dxDevice.Viewport.Y,
					m_dxDevice.Viewport.Width,
					m_dxDevice.Viewport.Height);
				m_dxDevice.Viewport = v;
			}
			return prevVal;
		}
		#endregion

		#region TransformDrawData3D
		/// <summary>
		/// Transforms the vertex data of a DrawData3DDirectX in place by transformMatrix. Positions
		/// get the full transform. Normals get the inverse transpose and are then renormalised. Any
		/// other DrawData type is left untouched.
		/// </summary>
		protected override void TransformDrawData3D(DrawData drawData, ref Matrix transformMatrix)
		{
			DrawData3DDirectX dd = drawData as DrawData3DDirectX;
			if (dd != null)
			{
				Matrix normalMatrix;
				Matrix.Invert(ref transformMatrix, out normalMatrix);
				// An inverse that comes back as the zero matrix, as for a singular transform,
				// makes the normals use the transform itself.
				normalMatrix = normalMatrix == Matrix.Zero ? transformMatrix : Matrix.Transpose(normalMatrix);
				// PrimitiveCount is used as the element count, so the chosen array must hold at
				// least that many entries. For each index, only the first non-null array in the
				// else-if order below is transformed.
				for (int primitiveIndex = 0; primitiveIndex < dd.PrimitiveCount; primitiveIndex++)
				{
					if (dd.PositionNormalTextured != null)
					{
						Vector3.Transform(ref dd.PositionNormalTextured[primitiveIndex].Position, ref transformMatrix, out dd.PositionNormalTextured[primitiveIndex].Position);
						// Normals go through the inverse transpose of the matrix without
						// translation and are renormalised afterwards.
						Vector3.TransformNormal(ref dd.PositionNormalTextured[primitiveIndex].Normal, ref normalMatrix, out dd.PositionNormalTextured[primitiveIndex].Normal);
						Vector3.Normalize(ref dd.PositionNormalTextured[primitiveIndex].Normal, out dd.PositionNormalTextured[primitiveIndex].Normal);
					}
					else if (dd.PositionNormalValue != null)
					{
						Vector3.Transform(ref dd.PositionNormalValue[primitiveIndex].Position, ref transformMatrix, out dd.PositionNormalValue[primitiveIndex].Position);
						Vector3.TransformNormal(ref dd.PositionNormalValue[primitiveIndex].Normal, ref normalMatrix, out dd.PositionNormalValue[primitiveIndex].Normal);
						Vector3.Normalize(ref dd.PositionNormalValue[primitiveIndex].Normal, out dd.PositionNormalValue[primitiveIndex].Normal);
					}
					else if (dd.PrimitiveVertices != null)
					{
						// These vertices store X, Y and Z as separate fields, so the position is
						// copied into a temporary Vector3, transformed and written back. These
						// vertices carry no normal.
						Vector3 tmp = new Vector3(dd.PrimitiveVertices[primitiveIndex].X, dd.PrimitiveVertices[primitiveIndex].Y, dd.PrimitiveVertices[primitiveIndex].Z);
						Vector3.Transform(ref tmp, ref transformMatrix, out tmp);
						dd.PrimitiveVertices[primitiveIndex].X = tmp.X;
						dd.PrimitiveVertices[primitiveIndex].Y = tmp.Y;
						dd.PrimitiveVertices[primitiveIndex].Z = tmp.Z;
					}
					else if( dd.PrimitiveVerticesValue != null )
					{
						Vector3 tmp = new Vector3(dd.PrimitiveVerticesValue[primitiveIndex].X, dd.PrimitiveVerticesValue[primitiveIndex].Y, dd.PrimitiveVerticesValue[primitiveIndex].Z);
						Vector3.Transform(ref tmp, ref transformMatrix, out tmp);
						dd.PrimitiveVerticesValue[primitiveIndex].X = tmp.X;
						dd.PrimitiveVerticesValue[primitiveIndex].Y = tmp.Y;
						dd.PrimitiveVerticesValue[primitiveIndex].Z = tmp.Z;
					}
					else if( dd.PrimitiveVerticesWithNormals != null)
					{
						Vector3.Transform(ref dd.PrimitiveVerticesWithNormals[primitiveIndex].Position, ref transformMatrix, out dd.PrimitiveVerticesWithNormals[primitiveIndex].Position);
						Vector3.TransformNormal(ref dd.PrimitiveVerticesWithNormals[primitiveIndex].Normal, ref normalMatrix, out dd.PrimitiveVerticesWithNormals[primitiveIndex].Normal);
						Vector3.Normalize(ref dd.PrimitiveVerticesWithNormals[primitiveIndex].Normal, out dd.PrimitiveVerticesWithNormals[primitiveIndex].Normal);
					}
				}
			}
		}
		#endregion

		#region UpdateColorOffsetAndFactorConstantBuffers
		/// <summary>
		/// This override and the ones that follow through RestoreFromBlendOITRendering have empty
		/// bodies in this engine, so calling them has no effect.
		/// </summary>
		public override void UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor)
		{
		}
		#endregion

		#region UpdateMultiSeriesDrawData
		public override void UpdateMultiSeriesDrawData(ref DrawData dd, double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
		{
		}
		#endregion

		#region RenderMultiSeriesDrawData
		public override void RenderMultiSeriesDrawData(DrawData dd, MultiSeriesCommonProperties properties, int seriesIndex)
		{
		}
		#endregion

		#region Order3DTriangles
		public override void Order3DTriangles(DrawData dd, Vector3 cameraLocation)
		{	// Rely on-zBuffer 
		}
		#endregion

		#region PrepareRenderWithBlendOIT
		public override void PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT)
		{}
		#endregion

		#region RenderWithBlendOIT
		public override void RenderWithBlendOIT(RectangleRD rect)
		{}
		#endregion

		#region RestoreFromBlendOITRendering
		public override void RestoreFromBlendOITRendering()
		{}
		#endregion

	   
		#region GetDDType
		/// <summary>
		/// Get corresponding draw data type for any custom type.
		///		Only used for cases where user has defined rendering his own draw data
		/// </summary>
		/// <param name="dd"></param>
		/// <returns></returns>
		public override LineDrawDataType GetDDType(DrawData dd)
		{
			// Maps the DirectX draw data type onto the line primitive kind.
			// TriangleListPrimitivesValue, the type set by the intensity-polar grid, also reports
			// TriangleList. The two DxLine types map to the adjacency variants. Unlisted types,
			// and objects that are not DrawDataDirectX, yield Undefined.
			DrawDataDirectX ddD3D11 = dd as DrawDataDirectX;
			if (ddD3D11 != null)
			{
				switch (ddD3D11.Type)
				{
					case DrawDataType.Dots:
						return LineDrawDataType.Points;
					case DrawDataType.LineListPrimitives:
						return LineDrawDataType.LineList;
					case DrawDataType.LineStripPrimitives:
						return LineDrawDataType.LineStrip;
					case DrawDataType.TriangleListPrimitives:
						return LineDrawDataType.TriangleList;
					case DrawDataType.TriangleStripPrimitives:
						return LineDrawDataType.TriangleStrip;
					case DrawDataType.LinesDxLine:
						return LineDrawDataType.LineListWithAdjacency;
					case DrawDataType.LineStripDxLine:
						return LineDrawDataType.LineStripWithAdjacency;
					case DrawDataType.TriangleListPrimitivesValue:
						return LineDrawDataType.TriangleList;
					default:
						return LineDrawDataType.Undefined;
				}
			}
			else
				return LineDrawDataType.Undefined;
		}
		#endregion

		#region UpdateIntensityPolarPartialDrawData
		/// <summary>
		/// Rewrites a block of grid values in place, wrapping around the grid. Row r lands on angle
		/// (angleStart+r)%angleCount, and column c lands on amplitude
		/// (amplitudeStart+c)%amplitudeCount. The vertex index is angle*amplitudeCount+amplitude,
		/// the same layout as UpdateIntensityPolarDrawData when amplitudeCount equals that grid's
		/// second dimension. Only Z changes, so the indices stay valid and only the vertex data is
		/// marked dirty. angleCount and amplitudeCount must be nonzero, because the modulo throws
		/// on zero.
		/// </summary>
		public override void UpdateIntensityPolarPartialDrawData(ref DrawData dd, double[,] data, uint angleStart, uint amplitudeStart, uint angleCount, uint amplitudeCount)
		{
			var dataD3D11 = dd as DrawDataDirectX;

			if (dataD3D11 == null) 
				return;

			uint width = (uint)data.GetLength(0);
			uint height = (uint)data.GetLength(1);

			for (uint row = 0; row < width; row++)
			{
				for (uint col = 0; col < height; col++)
				{
					// Worked example: with angleCount 360, angleStart 358 and row 3, the result is
					// 361%360 = 1. With amplitudeCount 100, amplitudeStart 5 and col 0, the
					// amplitude is 5, so i = 1*100+5 = 105.
					uint angledRow = (angleStart + row) % angleCount;
					uint amplitudedCol = (amplitudeStart + col) % amplitudeCount;
					uint i = (angledRow * amplitudeCount) + amplitudedCol;
					var newVal = (float)data[row, col];
					dataD3D11.NotColoredPrimitiveVertices[i].Z = newVal;
				}
			}
			dataD3D11.MarkVertexDataDirty();
		}
		#endregion

		#region UpdateIntensityPolarDrawData
		/// <summary>
		/// Builds a full grid of w*h vertices, one per data sample, plus two triangles for each
		/// cell between neighbouring samples. A missing or foreign draw data object is replaced by
		/// a new DrawDataDirectX, and the ref parameter hands it back to the caller. The vertex and
		/// index arrays are reallocated only when their required length changes. Only the array of
		/// the current index format is touched.
		/// </summary>
		public override void UpdateIntensityPolarDrawData(ref DrawData dd, double[,] data)
		{
			var dataD3D11 = dd as DrawDataDirectX;

			if (dataD3D11 == null)
			{
				dataD3D11 = new DrawDataDirectX(this);
				dd = dataD3D11;
			}

			int w = data.GetLength(0);
			int h = data.GetLength(1);

			if (dataD3D11.NotColoredPrimitiveVertices == null || !(dataD3D11.NotColoredPrimitiveVertices.Length == w * h))
				dataD3D11.NotColoredPrimitiveVertices = new NotColored2DVertexDirectX[w*h];

			// Each of the (w-1)*(h-1) cells needs 2 triangles of 3 indices. For w=3 and h=4 that
			// is 6 cells and 36 indices. When w or h is 1, no cells exist and the index array is
			// empty.
			int indexArrayLen =((w-1)*(h-1)*2)*3;

			// if our index format is 16 bits
			if (m_indexBufferFormat == IndexBufferFormat.Format16)
			{
				if (dataD3D11.Indices16 == null || !(dataD3D11.Indices16.Length == indexArrayLen))
				{
					dataD3D11.Indices16 = new ushort[indexArrayLen];
				}
			}
			else // else if our index format is 32 bits
			{
				if (dataD3D11.Indices32 == null || !(dataD3D11.Indices32.Length == indexArrayLen))
				{
					dataD3D11.Indices32 = new uint[indexArrayLen];
				}
			}

			int ind = 0;

			for (uint col = 0; col < h; col++)
			{
				for (uint line = 0; line < w; line++)
				{
					// Vertices are stored with the first data dimension as the major one: sample
					// [line, col] sits at col + line*h. The partial update relies on this layout.
					int vertexIndex = (int)col + (int) line*h;

					dataD3D11.NotColoredPrimitiveVertices[vertexIndex] =
						new NotColored2DVertexDirectX(line, col, (float)data[line, col]);

					if ((line < w - 1) && (col < h - 1))
					{
						uint v0 = (uint)(col + (line) * h);
						uint v1 = (uint)(col + (line + 1) * h);
						uint v2 = (uint)((col + 1) + (line + 1) * h);
						uint v3 = (uint)((col + 1) + (line) * h);

						if (m_indexBufferFormat == IndexBufferFormat.Format16)
						{
							dataD3D11.Indices16[ind++] = (ushort)v0;
							dataD3D11.Indices16[ind++] = (ushort)v1;
							dataD3D11.Indices16[ind++] = (ushort)v2;
							dataD3D11.Indices16[ind++] = (ushort)v0;
							dataD3D11.Indices16[ind++] = (ushort)v2;
							dataD3D11.Indices16[ind++] = (ushort)v3;
						}
						else
						{
							dataD3D11.Indices32[ind++] = v0;
							dataD3D11.Indices32[ind++] = v1;
							dataD3D11.Indices32[ind++] = v2;
							dataD3D11.Indices32[ind++] = v0;
							dataD3D11.Indices32[ind++] = v2;
							dataD3D11.Indices32[ind++] = v3;
						}
					}
				}
			}

			dataD3D11.MarkVertexDataDirty();
			dataD3D11.Type = DrawDataType.TriangleListPrimitivesValue; // So its paletted.
			// New indices were written, so the index data is flagged alongside the vertex data.
			dataD3D11.IndexDataDirty = true;
		}
		#endregion

		#region RenderIntensityPolarDrawData
		/// <summary>
		/// Draws the grid through DrawWithDrawData. Draw data that is not DrawDataDirectX returns
		/// without drawing. Any exception raised while drawing is caught and discarded, so the
		/// caller sees no failure.
		/// </summary>
		public override void RenderIntensityPolarDrawData(ref DrawData drawData,  PointFloat center, float startAngle, float angleInc, float minAmplitude, float amplitudeInc)
		{
			try
			{
				DrawDataDirectX dd = drawData as DrawDataDirectX;
				if (dd == null) 
					return;

				RawMatrix unit = new RawMatrix();
				unit.M11 = unit.M22 = unit.M33 = unit.M44 = 1;

				DrawWithDrawData(dd);
			}
			catch (System.Exception)
			{
			}
		}
		#endregion RenderIntensityPolarDrawData

		#endregion Public Methods

		#region Protected Methods
		#region CreateBasicCursor
		/// <summary>
		/// Each cursor builder below asks its own Common routine for offset vectors and per-vector
		/// visibility flags. It then places one copy of that outline at every centre point through
		/// GetFastColored2DVertexFor.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateBasicCursor(PointFloat[] centerPoints, Shape shape, float width, float height, float angle, int color1)
		{
			Vector2[] aSectorVectors;
			bool[] isVisible;
			CreateBasicCursorCommon(width, height, angle, out aSectorVectors, out isVisible);

			return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, isVisible, color1);
		}
		#endregion //CreateBasicCursor

		#region CreateTailedCursor
		/// <summary>
		/// Tailed outline, same assembly as the basic cursor.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateTailedCursor(PointFloat[] centerPoints, Shape shape, float width, float height, float angle, int color1)
		{
			Vector2[] aSectorVectors;
			bool[] isVisible;
			CreateTailedCursorCommon(width, height, angle, out aSectorVectors, out isVisible);

			return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, isVisible, color1);
		}
		#endregion //CreateTailedCursor

		#region CreateTailedActiveCursor
		/// <summary>
		/// Active tailed outline, same assembly.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateTailedActiveCursor(PointFloat[] centerPoints, Shape shape, float width, float height, float angle, int color1)
		{
			Vector2[] aSectorVectors;
			bool[] isVisible;
			CreateTailedActiveCursorCommon(width, height, angle, out aSectorVectors, out isVisible);

			return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, isVisible, color1);
		}
		#endregion //CreateTailedActiveCursor

		#region CreateBasicActiveCursor
		/// <summary>
		/// Active basic outline, same assembly.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateBasicActiveCursor(PointFloat[] centerPoints, Shape shape, float width, float height, float angle, int color1)
		{
			Vector2[] aSectorVectors;
			bool[] isVisible;
			CreateBasicActiveCursorCommon(width, height, angle, out aSectorVectors, out isVisible);

			return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, isVisible, color1);
		}
		#endregion //CreateBasicActiveCursor

		#region CreateHarmonicCursor
		/// <summary>
		/// Harmonic outline, same assembly.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateHarmonicCursor(PointFloat[] centerPoints, Shape shape, float width, float height, float angle, int color1)
		{
			Vector2[] aSectorVectors;
			bool[] isVisible;
			CreateHarmonicCursorCommon(width, height, angle, out aSectorVectors, out  isVisible);

			return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, isVisible, color1);
		}
		#endregion

		#region CreateActiveSidebandCursor
		/// <summary>
		/// Active sideband outline, same assembly.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateActiveSidebandCursor(PointFloat[] centerPoints, Shape shape, float width, float height, float angle, int color1)
		{
			Vector2[] aSectorVectors;
			bool[] isVisible;
			CreateActiveSidebandCursorCommon(width, height, angle, out aSectorVectors, out isVisible);

			return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, isVisible, color1);
		}
		#endregion

		#region CreateSidebandCursor
		/// <summary>
		/// Sideband outline, same assembly.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateSidebandCursor(PointFloat[] centerPoints, Shape shape, float width, float height, float angle, int color1)
		{
			Vector2[] aSectorVectors;
			bool[] isVisible;
			CreateSidebandCursorCommon(width, height, angle, out aSectorVectors, out isVisible);
			return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, isVisible, color1);
		}
		#endregion

		#region GetFastColored2DVertexFor
		/// <summary>
		/// Emits nOfPoints*nOfSectorVectors vertices, grouped by centre point, each one at centre
		/// plus offset. Hidden offsets still produce a vertex but in TransparentColor, so every
		/// group keeps the same size and ordering. With 2 centres and 4 vectors there are 8
		/// vertices, and vertex 5 is centre 1 plus vector 1. isVisible must be at least as long as
		/// aSectorVectors.
		/// </summary>
		private static FastColored2DVertexDirectX[] GetFastColored2DVertexFor(PointFloat[] centerPoints, Shape shape, Vector2[] aSectorVectors, bool[] isVisible, int color1)
		{
			int nOfPoints = centerPoints.Length;
			int nOfSectorVectors = aSectorVectors.Length;
			int colorToUse = color1;
			FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[nOfPoints * nOfSectorVectors];
			int ind = 0;

			for (int i = 0; i < nOfPoints; i++) 
			{
				for (int j = 0; j < nOfSectorVectors; j++) 
				{
					float vertexX = (centerPoints[i].X + aSectorVectors[j].X);
					float vertexY = (centerPoints[i].Y + aSectorVectors[j].Y);
					vertices[ind].X = vertexX;
					vertices[ind].Y = vertexY;

					if (isVisible[j])
						vertices[ind].Color = colorToUse;
					else 
						vertices[ind].Color = TransparentColor;
					ind++;
				}
			}
			return vertices;
		}
		#endregion GetFastColored2DVertexFor

		#endregion
	}

	#region FastColored2DVertexDirectX

	/// <summary>
	/// Defines a 12-byte vertex: X at byte 0, Y at byte 4 and a packed color at byte 8. Size,
	/// StrideSize and the VertexElements offsets (Float2 at 0, Color at 8) must all change
	/// together, or the device will read misaligned data. Format holds no FVF flags, so
	/// VertexElements is what describes the layout.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack=1, Size = 3 * 4)] // 2 floats and 1 uint
	[Description("2D fast, compact vertex structure.")]
	internal struct FastColored2DVertexDirectX : RenderingEngineBase.IXYColorContainer
	{
		/// <summary>
		/// X coord
		/// </summary>
		[FieldOffset(0)][Description("X coord.")]
		public float X;

		/// <summary>
		/// Y coord
		/// </summary>
		[FieldOffset(4)][Description("Y coord.")]
		public float Y;

		/// <summary>
		/// Color
		/// </summary>
		[FieldOffset(8)][Description("Color of the vertex.")]
		public Int32 Color;

		/// <summary>
		/// Stride size for array
		/// </summary>
		[Description("Vertex size in bytes.")]
		public const int StrideSize = (2 * 4) + 4;

		#region IXYColorContainer Members

		/// <summary>
		/// Explicit interface members let shared code read and write the fields through
		/// IXYColorContainer. On a struct, writes through an interface reference change the boxed
		/// copy, not the original array element.
		/// </summary>
		float RenderingEngineBase.IXYColorContainer.X
		{
			get
			{
				return this.X;
			}
			set
			{
				this.X = value;
			}
		}

		float RenderingEngineBase.IXYColorContainer.Y
		{
			get
			{
				return this.Y;
			}
			set
			{
				this.Y = value;
			}
		}

		int RenderingEngineBase.IXYColorContainer.Color
		{
			get
			{
				return this.Color;
			}
			set
			{
				this.Color = value;
			}
		}

		#endregion



		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="color"></param>
		[Description("Constructor.")]
		public FastColored2DVertexDirectX(float x, float y, int color)
		{
			X = x;
			Y = y;
			Color = color;
		}	

		/// <summary>
		/// Vertex format
		/// </summary>
		[Description("Vertex format.")]
		public static VertexFormat Format = 0;

		/// <summary>
		/// Vertex elements
		/// </summary>
		[Description("Vertex elements.")]
		public static VertexElement[] VertexElements = new[]
		{
			new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
			new VertexElement(0, 8, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			VertexElement.VertexDeclarationEnd
		};

	}

	#endregion

	#region FastPaletted2DVertexDirectX

	/// <summary>
	/// Uses the same 12-byte layout as the colored vertex, but the third field is a float value.
	/// Its declaration feeds that value into the color input as Float1 rather than as a packed
	/// color.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack=1, Size = 3 * 4)] // 3 floats
	[Description("2D fast paletted, compact vertex structure.")]
	internal struct FastPaletted2DVertexDirectX
	{
		/// <summary>
		/// X coord
		/// </summary>
		[FieldOffset(0)][Description("X coord.")]
		public float X;

		/// <summary>
		/// Y coord
		/// </summary>
		[FieldOffset(4)][Description("Y coord.")]
		public float Y;

		/// <summary>
		/// Value
		/// </summary>
		[FieldOffset(8)][Description("Value of the vertex.")]
		public float Value;

		/// <summary>
		/// Stride size for array
		/// </summary>
		[Description("Vertex size in bytes.")]
		public const int StrideSize = (2 * 4) + 4;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="value"></param>
		[Description("Constructor.")]
		public FastPaletted2DVertexDirectX(float x, float y, float value)
		{
			X = x;
			Y = y;
			Value = value;
		}	

		/// <summary>
		/// Vertex format
		/// </summary>
		[Description("Vertex format.")]
		public static VertexFormat Format = 0;

		/// <summary>
		/// Vertex elements
		/// </summary>
		[Description("Vertex elements.")]
		public static VertexElement[] VertexElements = new[]
		{
			new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
			new VertexElement(0, 8, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			VertexElement.VertexDeclarationEnd
		};
	}

	#endregion

	#region Colored2DVertexDirectX

	/// <summary>
	/// Defines a 20-byte pretransformed vertex: X, Y, Z and RHW as four floats, then a packed color
	/// at byte 16. The FVF flags PositionRhw|Diffuse and the VertexElements (Float4 at 0, Color at
	/// 16) describe that same layout.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack=1, Size = 5 * 4)] // 4 floats and 1 uint
	internal struct Colored2DVertexDirectX
	{
		/// <summary>
		/// X coord
		/// </summary>
		[FieldOffset(0)][Description("X coord.")]
		public float X;

		/// <summary>
		/// Y coord
		/// </summary>
		[FieldOffset(4)][Description("Y coord.")]
		public float Y;

		/// <summary>
		/// Z coord
		/// </summary>
		[FieldOffset(8)][Description("Z coord.")]
		public float Z;

		/// <summary>
		/// RHW value
		/// </summary>
		[FieldOffset(12)][Description("RHW value.")]
		public float RHW;

		/// <summary>
		/// Color
		/// </summary>
		[FieldOffset(16)][Description("Color.")]
		public int Color;

		/// <summary>
		/// Size of the structure in bytes
		/// </summary>
		[Description("Vertex size in bytes.")]
		public const int StrideSize = (4 * 4) + 4;

		/// <summary>
		/// Constructor, set z value to 0.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="color"></param>
		[Description("Constructor, set z value to 0.")]
		public Colored2DVertexDirectX(float x, float y, int color)
		{
			X = x;
			Y = y;
			Z = 0;
			// A reciprocal W of 1 leaves the pretransformed screen position unscaled.
			RHW = 1.0f;
			Color = color;
		}

		/// <summary>
		/// Vertex format
		/// </summary>
		[Description("Vertex format.")]
		public static VertexFormat Format =
			VertexFormat.PositionRhw | VertexFormat.Diffuse;

		/// <summary>
		/// Vertex elements
		/// </summary>
		[Description("Vertex elements.")]
		public static VertexElement[] VertexElements = new[]
		{
			new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
			new VertexElement(0, 16, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			VertexElement.VertexDeclarationEnd
		};
	}

	#endregion

	#region Extensions

	internal static class Extensions
	{
		/// <summary>
		/// System.Drawing has no oblique style, so Oblique maps to Italic, and unknown values fall
		/// back to Regular.
		/// </summary>
		internal static System.Drawing.FontStyle ToSystemDrawingFontStyle(this SharedFontStyle style)
		{
			switch (style)
			{
				case SharedFontStyle.Italic:
					return System.Drawing.FontStyle.Italic;
				case SharedFontStyle.Normal:
					return System.Drawing.FontStyle.Regular;
				case SharedFontStyle.Oblique:
					return System.Drawing.FontStyle.Italic;
				default:
					return System.Drawing.FontStyle.Regular;
			}
		}

		/// <summary>
		/// Extension method to convert System.Drawing.FontStyle to ElvaRo.RenderingDefinitions.SharedFontStyle.
		/// </summary>
		/// <param name="style">System.Drawing.FontStyle to convert.</param>
		/// <returns>A SharedFontStyle that matched the provided System.Drawing.FontStyle.</returns>
		internal static SharedFontStyle ToSharedFontStyle(this System.Drawing.FontStyle style)
		{
			// Matches exact enum values only. A combined style such as Bold|Italic reaches the
			// default case and returns Normal, so only a plain Italic yields Italic.
			switch (style)
			{
				case System.Drawing.FontStyle.Bold:
					return SharedFontStyle.Normal;
				case System.Drawing.FontStyle.Italic:
					return SharedFontStyle.Italic;
				case System.Drawing.FontStyle.Regular:
					return SharedFontStyle.Normal;
				case System.Drawing.FontStyle.Strikeout:
					return SharedFontStyle.Normal;
				case System.Drawing.FontStyle.Underline:
					return SharedFontStyle.Normal;
				default:
					return SharedFontStyle.Normal;
			}
		}

		/// <summary>
		/// Returns null for a null font. Otherwise it creates a new System.Drawing.Font sized in
		/// points, which the caller must dispose.
		/// </summary>
		internal static System.Drawing.Font ToPlatFont(this SharedFont font)
		{
			if (font == null)
				return null;

			return new System.Drawing.Font(font.Family, (float)font.Size, ToSystemDrawingFontStyle(font.Style), System.Drawing.GraphicsUnit.Point);
		}

		/// <summary>
		/// Scales the point size by sizeCoeff, so a 10-point font with a coefficient of 1.5 becomes
		/// 15 points. As with the overload above, the caller owns the returned font.
		/// </summary>
		internal static System.Drawing.Font ToPlatFont(this SharedFont font, float sizeCoeff)
		{
			if (font == null)
				return null;

			return new System.Drawing.Font(font.Family, (float)font.Size * sizeCoeff, ToSystemDrawingFontStyle(font.Style), System.Drawing.GraphicsUnit.Point);
		}
	}
	#endregion
}
