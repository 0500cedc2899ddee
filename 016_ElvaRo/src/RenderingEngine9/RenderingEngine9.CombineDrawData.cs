/*
 * Builds and merges DirectX vertex data for the renderer. One method turns marker centre points
 * into triangle lists of coloured rectangles. The CombineDrawData overloads concatenate the vertex
 * arrays of several draw-data objects into the first valid one, and ShiftDataX adds an X offset to
 * one object's vertices. The overload that takes oldShiftX runs ShiftDataX on its first valid
 * piece, then passes that piece and the rest to the general combiner, which grows the target's
 * arrays once and copies the others in list order. The engine field m_bFastVerticesSupported
 * decides whether FastPrimitiveVertices or PrimitiveVertices is filled, merged or shifted, so
 * every method here reads the same array kind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.RenderingEngine9;

internal partial class RenderingEngine9 : RenderingEngineBase
{
	//MakeMultiColorRectListDrawData
	public override RenderingEngine.DrawData MakeMultiColorRectListDrawData(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, Shape shape, GradientFillPoint gradientFill, Direction linearGradientDirection, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD colorBorder, int[] primaryColors)
	{
		FastColored2DVertexDirectX[] vertices = null;
		int markerCount = centerPoints.Length;
		int cornerCount = 4;
		// The corners start on a unit square and are scaled by half the width and height, so each
		// rectangle spans exactly width by height around its centre; z is scaled to zero because
		// the vertices are 2D.
		SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
		// The angle is in degrees and is negated before conversion to radians, so a positive angle
		// rotates opposite to a positive RotationZ.
		SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ((0f - angle) * 3.1415927f / 180f);
		// Corners run (1,-1), (1,1), (-1,1), (-1,-1), so consecutive entries are neighbours; the
		// fan branch relies on this when it pairs corner l with corner l+1.
		SharpDX.Vector2[] cornerOffsets = new SharpDX.Vector2[cornerCount];
		cornerOffsets[0].X = 1f;
		cornerOffsets[0].Y = -1f;
		cornerOffsets[1].X = 1f;
		cornerOffsets[1].Y = 1f;
		cornerOffsets[2].X = -1f;
		cornerOffsets[2].Y = 1f;
		cornerOffsets[3].X = -1f;
		cornerOffsets[3].Y = -1f;
		for (int i = 0; i < cornerCount; i++)
		{
			// Example: width 10, height 4, angle 0 gives corners (5,-2), (5,2), (-5,2), (-5,-2);
			// with angle 90 each corner is also turned a quarter circle about the centre.
			cornerOffsets[i] = SharpDX.Vector2.TransformCoordinate(cornerOffsets[i], scaling * rotation);
		}
		// Linear fills, no fill, or a gradient whose two end colours match use two triangles per
		// marker; any other fill uses a four-triangle fan from the centre so colour can blend
		// outward.
		if (gradientFill == GradientFillPoint.Linear || gradientFill == GradientFillPoint.None || color1 == color2)
		{
			// Triangle one uses corners 3, 0 and 2, and triangle two uses corners 0, 1 and 2; they
			// share the diagonal from corner 0 to corner 2.
			float x = cornerOffsets[3].X;
			float x2 = cornerOffsets[0].X;
			float x3 = cornerOffsets[2].X;
			float y = cornerOffsets[3].Y;
			float y2 = cornerOffsets[0].Y;
			float y3 = cornerOffsets[2].Y;
			float x4 = cornerOffsets[0].X;
			float x5 = cornerOffsets[1].X;
			float x6 = cornerOffsets[2].X;
			float y4 = cornerOffsets[0].Y;
			float y5 = cornerOffsets[1].Y;
			float y6 = cornerOffsets[2].Y;
			int trianglesPerMarker = 2;
			int verticesPerTriangle = 3;
			// Six vertices per marker, so 3 markers give an 18-entry array.
			vertices = new FastColored2DVertexDirectX[centerPoints.Length * trianglesPerMarker * verticesPerTriangle];
			int vertexIndex = 0;
			int color;
			int argb = color2.ToArgb();
			for (int j = 0; j < markerCount; j++)
			{
				color = primaryColors[j];
				// With no direction, or with no fill at all, the second colour becomes the
				// marker's own colour, so all six vertices match and the rectangle is solid.
				if ((gradientFill == GradientFillPoint.Linear) && linearGradientDirection == Direction.None || gradientFill == GradientFillPoint.None)
				{
					argb = color;
				}
				// These defaults equal the Down/Vertical layout, so any direction not tested
				// below, including None, gets that layout.
				int color2Triangle = color;
				int color3Triangle = argb;
				int color2Triangle2 = color;
				int color3Triangle2 = argb;
				// color2Triangle colours corner 3, color2Triangle2 corner 0, color3Triangle corner
				// 2 and color3Triangle2 corner 1. Each shared corner takes the same variable in
				// both triangles, so the interpolation has no seam. Down puts the marker colour on
				// the y = -1 corners and the second colour on the y = +1 corners.
				if (linearGradientDirection == Direction.Down || linearGradientDirection == Direction.Vertical)
				{
					color2Triangle = color;
					color3Triangle = argb;
					color2Triangle2 = color;
					color3Triangle2 = argb;
				}
				else if (linearGradientDirection == Direction.Up)
				{
					color2Triangle = argb;
					color3Triangle = color;
					color2Triangle2 = argb;
					color3Triangle2 = color;
				}
				else if (linearGradientDirection == Direction.Right || linearGradientDirection == Direction.Horizontal)
				{
					color2Triangle = color;
					color3Triangle = color;
					color2Triangle2 = argb;
					color3Triangle2 = argb;
				}
				else if (linearGradientDirection == Direction.Left)
				{
					color2Triangle = argb;
					color3Triangle = argb;
					color2Triangle2 = color;
					color3Triangle2 = color;
				}
				// Offsets are added to the centre point, so every marker has the same size and
				// rotation and differs only in position and colour.
				vertices[vertexIndex].X = centerPoints[j].X + x;
				vertices[vertexIndex].Y = centerPoints[j].Y + y;
				vertices[vertexIndex].Color = color2Triangle;
				vertexIndex++;
				vertices[vertexIndex].X = centerPoints[j].X + x2;
				vertices[vertexIndex].Y = centerPoints[j].Y + y2;
				vertices[vertexIndex].Color = color2Triangle2;
				vertexIndex++;
				vertices[vertexIndex].X = centerPoints[j].X + x3;
				vertices[vertexIndex].Y = centerPoints[j].Y + y3;
				vertices[vertexIndex].Color = color3Triangle;
				vertexIndex++;
				vertices[vertexIndex].X = centerPoints[j].X + x4;
				vertices[vertexIndex].Y = centerPoints[j].Y + y4;
				vertices[vertexIndex].Color = color2Triangle2;
				vertexIndex++;
				vertices[vertexIndex].X = centerPoints[j].X + x5;
				vertices[vertexIndex].Y = centerPoints[j].Y + y5;
				vertices[vertexIndex].Color = color3Triangle2;
				vertexIndex++;
				vertices[vertexIndex].X = centerPoints[j].X + x6;
				vertices[vertexIndex].Y = centerPoints[j].Y + y6;
				vertices[vertexIndex].Color = color3Triangle;
				vertexIndex++;
			}
		}
		else
		{
			int centerColor;
			int outerColor = color2.ToArgb();
			// Four triangles of three vertices each, so 12 vertices per marker.
			vertices = new FastColored2DVertexDirectX[markerCount * cornerCount * 3];
			int fanVertexIndex = 0;
			for (int k = 0; k < markerCount; k++)
			{
				// The centre vertex takes the marker's colour and both edge vertices take color2,
				// so the colour blends from the centre out to the edges.
				centerColor = primaryColors[k];
				for (int l = 0; l < cornerCount; l++)
				{
					vertices[fanVertexIndex].X = centerPoints[k].X;
					vertices[fanVertexIndex].Y = centerPoints[k].Y;
					vertices[fanVertexIndex].Color = centerColor;
					fanVertexIndex++;
					vertices[fanVertexIndex].X = centerPoints[k].X + cornerOffsets[l].X;
					vertices[fanVertexIndex].Y = centerPoints[k].Y + cornerOffsets[l].Y;
					vertices[fanVertexIndex].Color = outerColor;
					fanVertexIndex++;
					// Corner 3 wraps back to corner 0 so that the fourth triangle closes the fan.
					int nextCorner = l + 1;
					if (l == cornerCount - 1)
					{
						nextCorner = 0;
					}
					vertices[fanVertexIndex].X = centerPoints[k].X + cornerOffsets[nextCorner].X;
					vertices[fanVertexIndex].Y = centerPoints[k].Y + cornerOffsets[nextCorner].Y;
					vertices[fanVertexIndex].Color = outerColor;
					fanVertexIndex++;
				}
			}
		}
		// Both branches emit independent triangles, so the type is TriangleListPrimitives either
		// way.
		DrawDataDirectX drawDataDirectX = new DrawDataDirectX(this);
		drawDataDirectX.Type = DrawDataType.TriangleListPrimitives;
		// Without fast-vertex support the same vertices are converted and stored in
		// PrimitiveVertices, which is the array the combiner and shifter read in that mode.
		if (!m_bFastVerticesSupported)
		{
			drawDataDirectX.PrimitiveVertices = ConvertFastVerticesToVertices(vertices);
		}
		else
		{
			drawDataDirectX.FastPrimitiveVertices = vertices;
		}
		return drawDataDirectX;
	}

	//CombineDrawData
	public override RenderingEngine.DrawData CombineDrawData(List<RenderingEngine.DrawData> listData, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
	{
		// An empty list returns null without touching anything.
		if (listData.Count == 0)
		{
			return null;
		}
		if (listData.Count == 1)
		{
			if (listData[0] == null)
			{
				return null;
			}
			RenderingEngine.DrawData drawData = listData[0];
			if (drawData == null)
			{
				throw new ArgumentException("Invalid object given for CombineDrawData. Not of DrawData type.");
			}
			// With disposeOldDDs the caller's only entry is handed back and the list emptied;
			// otherwise the caller keeps its object and gets a copy.
			if (disposeOldDDs)
			{
				listData.Clear();
			}
			else
			{
				drawData = drawData.Copy();
			}
			return drawData;
		}
		RenderingEngine.DrawData target = null;
		List<RenderingEngine.DrawData> appended = new List<RenderingEngine.DrawData>();
		// The first non-null entry that passes IsValid becomes the target, copied when
		// disposeOldDDs is false. Later valid entries are queued for appending, and entries that
		// fail the check are skipped.
		foreach (object listDatum in listData)
		{
			if (listDatum == null)
			{
				continue;
			}
			RenderingEngine.DrawData entry = listDatum as RenderingEngine.DrawData;
			if (entry == null || !entry.IsValid(false))
			{
				continue;
			}
			if (target == null)
			{
				if (disposeOldDDs)
				{
					target = entry;
				}
				else
				{
					target = entry.Copy();
				}
			}
			else
			{
				appended.Add(entry);
			}
		}
		if (disposeOldDDs)
		{
			// Clearing happens before the merge, so even on the null returns below the caller's
			// list ends up empty when disposeOldDDs is set.
			listData.Clear();
		}
		if (target == null)
		{
			return null;
		}
		if (appended.Count == 0)
		{
			// A single valid entry needs no merge and is returned as the target.
			return target;
		}
		if (target is DrawDataDirectX)
		{
			DrawDataType type = ((DrawDataDirectX)target).Type;
			DrawDataDirectX drawDataDirectX = (DrawDataDirectX)target;
			try
			{
				// These four types store their data in the fast or plain primitive arrays, so they
				// share one grow-and-copy path.
				if (type == DrawDataType.LineListPrimitives || type == DrawDataType.LineStripPrimitives || type == DrawDataType.TriangleListPrimitives || type == DrawDataType.Dots)
				{
					// Example: a target with 6 vertices and two appended pieces of 6 and 12 gives
					// a total of 24; the pieces land at offsets 6 and 12.
					int totalVertexCount = drawDataDirectX.VerticeCount;
					// writeOffset starts at the target's existing vertex count;
					// totalVertexCount becomes the total after appending.
					int writeOffset = totalVertexCount;
					// This loop casts each queued entry to DrawDataDirectX; an entry of another
					// type throws here and reaches the outer catch.
					foreach (DrawDataDirectX item in appended)
					{
						if (item != null)
						{
							if (m_bFastVerticesSupported)
							{
								if (item.FastPrimitiveVertices != null)
								{
									totalVertexCount += item.FastPrimitiveVertices.Length;
								}
							}
							else if (item.PrimitiveVertices != null)
							{
								totalVertexCount += item.PrimitiveVertices.Length;
							}
						}
					}
					// The array is grown once to the full size so the copies below never
					// reallocate. On the first OutOfMemoryException a collection is forced and the
					// resize is tried once more.
					try
					{
						if (m_bFastVerticesSupported)
						{
							Array.Resize(ref drawDataDirectX.FastPrimitiveVertices, totalVertexCount);
						}
						else
						{
							Array.Resize(ref drawDataDirectX.PrimitiveVertices, totalVertexCount);
						}
					}
					catch (OutOfMemoryException)
					{
						GC.Collect();
						try
						{
							if (m_bFastVerticesSupported)
							{
								Array.Resize(ref drawDataDirectX.FastPrimitiveVertices, totalVertexCount);
							}
							else
							{
								Array.Resize(ref drawDataDirectX.PrimitiveVertices, totalVertexCount);
							}
						}
						catch (OutOfMemoryException)
						{
							// The return still runs the finally block, but appended has already
							// been emptied, so nothing there is disposed twice.
							EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError), "Unable to combine vertex draw data.", this, drawDataDirectX, DateTime.Now);
							drawDataDirectX.Dispose();
							if (disposeOldDDs)
							{
								appended.DisposeAllAndClear();
							}
							return null;
						}
					}
					// Pieces are copied in list order, so their draw order follows the order the
					// caller gave.
					foreach (DrawDataDirectX item2 in appended)
					{
						if (item2 == null || item2 == drawDataDirectX)
						{
							continue;
						}
						if (m_bFastVerticesSupported)
						{
							if (item2.FastPrimitiveVertices != null)
							{
								int fastVertexCount = item2.FastPrimitiveVertices.Length;
								Array.Copy(item2.FastPrimitiveVertices, 0, drawDataDirectX.FastPrimitiveVertices, writeOffset, fastVertexCount);
								writeOffset += fastVertexCount;
							}
						}
						else if (item2.PrimitiveVertices != null)
						{
							int vertexCount = item2.PrimitiveVertices.Length;
							Array.Copy(item2.PrimitiveVertices, 0, drawDataDirectX.PrimitiveVertices, writeOffset, vertexCount);
							writeOffset += vertexCount;
						}
					}
				}
				else if (type == DrawDataType.LinesDxLine || type == DrawDataType.LineStripDxLine)
				{
					// The DxLine types keep their vertices in DxLineVertices; the count, resize
					// and copy steps mirror the primitive path above.
					int totalLineVertexCount = drawDataDirectX.VerticeCount;
					int lineWriteOffset = totalLineVertexCount;
					foreach (DrawDataDirectX item3 in appended)
					{
						if (item3 != null && item3.DxLineVertices != null)
						{
							totalLineVertexCount += item3.DxLineVertices.Length;
						}
					}
					try
					{
						Array.Resize(ref drawDataDirectX.DxLineVertices, totalLineVertexCount);
					}
					catch (OutOfMemoryException)
					{
						GC.Collect();
						try
						{
							Array.Resize(ref drawDataDirectX.DxLineVertices, totalLineVertexCount);
						}
						catch (OutOfMemoryException)
						{
							EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError), "Unable to combine DirectX line draw data.", this, drawDataDirectX, DateTime.Now);
							drawDataDirectX.Dispose();
							if (disposeOldDDs)
							{
								appended.DisposeAllAndClear();
							}
							return null;
						}
					}
					foreach (DrawDataDirectX item4 in appended)
					{
						if (item4 != null && item4.DxLineVertices != null)
						{
							int lineVertexCount = item4.DxLineVertices.Length;
							Array.Copy(item4.DxLineVertices, 0, drawDataDirectX.DxLineVertices, lineWriteOffset, lineVertexCount);
							lineWriteOffset += lineVertexCount;
						}
					}
				}
				else if (type == DrawDataType.TexturedTriangleListPrimitives)
				{
					// Textured triangles keep their vertices in TextureVertices; the count, resize
					// and copy steps mirror the primitive path.
					int totalTextureVertexCount = drawDataDirectX.VerticeCount;
					int textureWriteOffset = totalTextureVertexCount;
					foreach (DrawDataDirectX item5 in appended)
					{
						if (item5 != null && item5.TextureVertices != null)
						{
							totalTextureVertexCount += item5.TextureVertices.Length;
						}
					}
					try
					{
						Array.Resize(ref drawDataDirectX.TextureVertices, totalTextureVertexCount);
					}
					catch (OutOfMemoryException)
					{
						GC.Collect();
						try
						{
							Array.Resize(ref drawDataDirectX.TextureVertices, totalTextureVertexCount);
						}
						catch (OutOfMemoryException)
						{
							EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError), "Unable to combine vertex draw data.", this, drawDataDirectX, DateTime.Now);
							drawDataDirectX.Dispose();
							if (disposeOldDDs)
							{
								appended.DisposeAllAndClear();
							}
							return null;
						}
					}
					foreach (DrawDataDirectX item6 in appended)
					{
						if (item6 != null && item6.TextureVertices != null)
						{
							int textureVertexCount = item6.TextureVertices.Length;
							Array.Copy(item6.TextureVertices, 0, drawDataDirectX.TextureVertices, textureWriteOffset, textureVertexCount);
							textureWriteOffset += textureVertexCount;
						}
					}
				}
			}
			catch (Exception)
			{
				// Any other failure, such as a queued entry of another type, disposes the target,
				// and the method returns null.
				drawDataDirectX.Dispose();
				drawDataDirectX = null;
			}
			finally
			{
				// When disposeOldDDs is set, the appended pieces are released once their vertices
				// have been copied, and on every exit path from the try.
				if (disposeOldDDs)
				{
					foreach (DrawDataDirectX item7 in appended)
					{
						if (item7 != null)
						{
							item7.Dispose();
						}
					}
					appended.Clear();
				}
				appended = null;
			}
			return drawDataDirectX;
		}
		if (target is DrawData3DDirectX)
		{
			_ = ((DrawData3DDirectX)target).Type;
			DrawData3DDirectX drawData3DDirectX = (DrawData3DDirectX)target;
			try
			{
				// The starting counts are kept so each appended piece knows where in the grown
				// buffers its primitives and indices begin.
				int totalPrimitiveCount = drawData3DDirectX.PrimitiveCount;
				int totalIndexCount = drawData3DDirectX.IndexCount;
				int primCountStart = totalPrimitiveCount;
				int idxCountStart = totalIndexCount;
				foreach (DrawData3DDirectX item8 in appended)
				{
					if (item8 != null)
					{
						totalPrimitiveCount += item8.PrimitiveCount;
						totalIndexCount += item8.IndexCount;
					}
				}
				// The primitive type passed to ResizeByType is taken from the first queued piece,
				// not from the target.
				Type primitiveType = ((DrawData3DDirectX)appended[0]).GetPrimitiveType();
				try
				{
					// Like the 2D paths, this resizes once to the combined primitive and index
					// totals before any piece is appended.
					drawData3DDirectX.ResizeByType(primitiveType, totalPrimitiveCount, totalIndexCount);
				}
				catch (OutOfMemoryException)
				{
					GC.Collect();
					try
					{
						drawData3DDirectX.ResizeByType(primitiveType, totalPrimitiveCount, totalIndexCount);
					}
					catch (OutOfMemoryException)
					{
						EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError), "Unable to combine vertex draw data.", this, drawData3DDirectX, DateTime.Now);
						drawData3DDirectX.Dispose();
						if (disposeOldDDs)
						{
							appended.Clear();
						}
						return null;
					}
				}
				foreach (DrawData3DDirectX item9 in appended)
				{
					if (item9 != null && item9.PrimitiveCount > 0)
					{
						// The running starts advance by each piece's counts. Pieces with no
						// primitives are skipped and do not move the starts.
						drawData3DDirectX.Append(item9, primCountStart, idxCountStart);
						primCountStart += item9.PrimitiveCount;
						idxCountStart += item9.IndexCount;
					}
				}
			}
			catch (Exception)
			{
				drawData3DDirectX.Dispose();
				drawData3DDirectX = null;
			}
			finally
			{
				if (disposeOldDDs)
				{
					foreach (DrawData3DDirectX item10 in appended)
					{
						if (item10 != null)
						{
							item10.Dispose();
						}
					}
					appended.Clear();
				}
				appended = null;
			}
			return drawData3DDirectX;
		}
		// Targets that are neither 2D nor 3D DirectX draw data yield null.
		return null;
	}

	/// <summary>
	/// Merges indexed 3D data into the first entry, disposing every other entry before copying from
	/// it; entries holds the same references, so the copy reads from disposed objects.
	/// </summary>
	private RenderingEngine.DrawData CombineDrawData(List<DrawData3DDirectX> listData)
	{
		if (listData.Count == 0)
		{
			return null;
		}
		if (listData[0] == null)
		{
			return null;
		}
		// A lone entry is returned as is, and the list is emptied.
		if (listData.Count == 1)
		{
			DrawData3DDirectX result = listData[0];
			listData.Clear();
			return result;
		}
		// A separate list holds the references so the loop below can still reach every piece after
		// listData is cleared.
		List<DrawData3DDirectX> entries = new List<DrawData3DDirectX>();
		foreach (object listDatum in listData)
		{
			entries.Add(listDatum as DrawData3DDirectX);
		}
		for (int i = 1; i < listData.Count; i++)
		{
			RenderingEngine.DrawData.Dispose(listData[i]);
		}
		listData.Clear();
		listData = null;
		DrawData3DDirectX target = entries[0];
		int count = entries.Count;
		int totalIndexCount = 0;
		// Only triangle-list and line-list 3D data are merged; any other type returns the first
		// entry with its own arrays unchanged.
		if (target.Type == DrawDataType3D.TriangleListPrimitives || target.Type == DrawDataType3D.LineListPrimitives)
		{
			// The totals include the target's own arrays, since i starts at 0, so they equal the
			// final merged sizes.
			int totalVertexCount = 0;
			for (int i = 0; i < count; i++)
			{
				DrawData3DDirectX entry = entries[i];
				if (entry == null)
				{
					continue;
				}
				if (entry.PrimitiveVerticesWithNormals != null)
				{
					totalVertexCount += entry.PrimitiveVerticesWithNormals.Length;
				}
				if (entry.Indices16 != null)
				{
					totalIndexCount += entry.Indices16.Length;
				}
				else if (entry.Indices32 != null)
				{
					totalIndexCount += entry.Indices32.Length;
				}
			}
			int vertexOffset = 0;
			int indexOffset = 0;
			// Writing starts just past the target's existing vertices and indices.
			vertexOffset = target.PrimitiveVerticesWithNormals.Length;
			if (target.Indices16 != null)
			{
				indexOffset = target.Indices16.Length;
			}
			else if (target.Indices32 != null)
			{
				indexOffset = target.Indices32.Length;
			}
			try
			{
				// Only the index buffer the target already uses (16-bit or 32-bit) is grown; a
				// target with neither keeps none.
				Array.Resize(ref target.PrimitiveVerticesWithNormals, totalVertexCount);
				if (target.Indices16 != null)
				{
					Array.Resize(ref target.Indices16, totalIndexCount);
				}
				else if (target.Indices32 != null)
				{
					Array.Resize(ref target.Indices32, totalIndexCount);
				}
			}
			catch (OutOfMemoryException)
			{
				GC.Collect();
				try
				{
					Array.Resize(ref target.PrimitiveVerticesWithNormals, totalVertexCount);
					if (target.Indices16 != null)
					{
						Array.Resize(ref target.Indices16, totalIndexCount);
					}
					else if (target.Indices32 != null)
					{
						Array.Resize(ref target.Indices32, totalIndexCount);
					}
				}
				catch (OutOfMemoryException)
				{
					EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError), "Unable to combine vertex draw data.", this, target, DateTime.Now);
					return null;
				}
			}
			// Each source's vertices are appended at vertexOffset, and its indices are rebased by
			// that same offset.
			for (int j = 1; j < count; j++)
			{
				DrawData3DDirectX source = entries[j];
				if (source != null && source.PrimitiveVerticesWithNormals != null)
				{
					int vertexCount = source.PrimitiveVerticesWithNormals.Length;
					Array.Copy(source.PrimitiveVerticesWithNormals, 0, target.PrimitiveVerticesWithNormals, vertexOffset, vertexCount);
					// Indices must be copied before vertexOffset advances, because each copied index is
					// offset by the number of vertices already in the target.
					CopyIndexBuffer(target, ref indexOffset, vertexOffset, source);
					vertexOffset += vertexCount;
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Copies a source's indices into the destination at dstIndex and adds iVerticeCount to each,
	/// so they point at the source's vertices in their new position. Example: with 4 vertices
	/// already present, source indices {0, 1, 2} become {4, 5, 6}. Indices are copied only when
	/// both objects use the same width; otherwise nothing changes and dstIndex stays put.
	/// </summary>
	private static void CopyIndexBuffer(DrawData3DDirectX ddDst, ref int dstIndex, int iVerticeCount, DrawData3DDirectX ddSrc)
	{
		if (ddDst.Indices16 != null && ddSrc.Indices16 != null)
		{
			int index16Count = ddSrc.Indices16.Length;
			Array.Copy(ddSrc.Indices16, 0, ddDst.Indices16, dstIndex, index16Count);
			for (int i = dstIndex; i < dstIndex + index16Count; i++)
			{
				ddDst.Indices16[i] += (ushort)iVerticeCount;
			}
			dstIndex += index16Count;
		}
		else if (ddDst.Indices32 != null && ddSrc.Indices32 != null)
		{
			int index32Count = ddSrc.Indices32.Length;
			Array.Copy(ddSrc.Indices32, 0, ddDst.Indices32, dstIndex, index32Count);
			for (int j = dstIndex; j < dstIndex + index32Count; j++)
			{
				ddDst.Indices32[j] += (uint)iVerticeCount;
			}
			dstIndex += index32Count;
		}
	}

	/// <summary>
	/// Calls AddRefCount count times; a null texture, or a count of zero or less, does nothing.
	/// </summary>
	internal static void AddReferenceToTexture(TextureUV tuv, int count = 1)
	{
		if (tuv != null)
		{
			for (int i = 0; i < count; i++)
			{
				tuv.AddRefCount();
			}
		}
	}

	/// <summary>
	/// Calls DecRefCount count times, the reverse of AddReferenceToTexture; a null texture, or a
	/// count of zero or less, does nothing.
	/// </summary>
	private static void RemoveReferenceFromTexture(TextureUV tuv, int count = 1)
	{
		if (tuv != null)
		{
			for (int i = 0; i < count; i++)
			{
				tuv.DecRefCount();
			}
		}
	}

	//CombineDrawData
	public override RenderingEngine.DrawData CombineDrawData(List<RenderingEngine.DrawData> listData, float oldShiftX, bool isMiteredThickPolyLine = false)
	{
		// A null or empty list, or a null first entry, returns null before anything is disposed.
		if (listData == null || listData.Count == 0 || listData[0] == null)
		{
			return null;
		}
		List<DrawDataDirectX> validEntries = new List<DrawDataDirectX>();
		// Entries that are not DrawDataDirectX are dropped, and entries that fail IsValid are
		// disposed here.
		foreach (RenderingEngine.DrawData listDatum in listData)
		{
			DrawDataDirectX entry = listDatum as DrawDataDirectX;
			if (entry != null)
			{
				if (entry.IsValid(false))
				{
					validEntries.Add(entry);
				}
				else
				{
					entry.Dispose();
				}
			}
		}
		if (validEntries.Count == 0 || validEntries[0] == null)
		{
			return null;
		}
		int count = validEntries.Count;
		if (count == 1)
		{
			// Only the valid piece goes to ShiftDataX; invalid entries were already disposed above.
			listData.Clear();
			// The single valid piece is shifted and returned directly, with no combine step.
			return ShiftDataX(new List<RenderingEngine.DrawData> { validEntries[0] }, oldShiftX);
		}
		listData.Clear();
		listData = null;
		DrawDataDirectX first = validEntries[0];
		List<RenderingEngine.DrawData> toCombine = new List<RenderingEngine.DrawData>(count);
		toCombine.Add(first);
		// Only the first piece is shifted by oldShiftX; the others are appended with their
		// coordinates unchanged. ShiftDataX also empties toCombine, so the list is rebuilt from
		// the shifted result.
		first = ShiftDataX(toCombine, oldShiftX) as DrawDataDirectX;
		// The unshifted original is removed so it is not appended after the shifted one.
		validEntries.RemoveAt(0);
		// toCombine holds the shifted object twice; CombineDrawData treats the duplicate as the target
		// itself and skips copying it.
		toCombine.Add(first);
		toCombine.AddRange(validEntries);
		validEntries.Clear();
		validEntries = null;
		// The general overload runs with its default disposeOldDDs of true, so toCombine is
		// emptied and its first valid entry becomes the merge target.
		return CombineDrawData(toCombine, isMiteredThickPolyLine);
	}

	//ShiftDataX
	public override RenderingEngine.DrawData ShiftDataX(List<RenderingEngine.DrawData> listData, float oldShiftX)
	{
		// Keeps only listData[0], disposes every other entry, and empties the list. It then adds
		// oldShiftX to the X coordinate of every vertex in whichever array matches the object's
		// type.
		if (listData == null || listData.Count == 0)
		{
			return null;
		}
		// An object with no vertices is disposed and yields null, whatever the shift.
		if ((listData[0] as DrawDataDirectX).VerticeCount < 1)
		{
			(listData[0] as DrawDataDirectX).Dispose();
			listData.Clear();
			return null;
		}
		DrawDataDirectX drawDataDirectX = listData[0] as DrawDataDirectX;
		for (int i = 1; i < listData.Count; i++)
		{
			(listData[i] as DrawDataDirectX).Dispose();
		}
		listData.Clear();
		// A zero shift skips the vertex loops and only checks validity.
		if (oldShiftX == 0f)
		{
			if (drawDataDirectX.IsValid(false))
			{
				return drawDataDirectX;
			}
			drawDataDirectX.Dispose();
			return null;
		}
		if (drawDataDirectX != null)
		{
			if (!drawDataDirectX.IsValid(false))
			{
				drawDataDirectX.Dispose();
				return null;
			}
			// The array chosen must match the one the builders fill for the current fast-vertex
			// setting; for types not handled here the object is returned without being shifted.
			if (drawDataDirectX.Type == DrawDataType.LineListPrimitives || drawDataDirectX.Type == DrawDataType.LineStripPrimitives || drawDataDirectX.Type == DrawDataType.TriangleListPrimitives || drawDataDirectX.Type == DrawDataType.Dots)
			{
				if (m_bFastVerticesSupported)
				{
					if (drawDataDirectX.FastPrimitiveVertices != null)
					{
						int fastVertexCount = drawDataDirectX.FastPrimitiveVertices.Length;
						for (int j = 0; j < fastVertexCount; j++)
						{
							// Example: a vertex at X = 10 with oldShiftX = 2.5 moves to X = 12.5;
							// Y is never changed.
							drawDataDirectX.FastPrimitiveVertices[j].X += oldShiftX;
						}
					}
				}
				else if (drawDataDirectX.PrimitiveVertices != null)
				{
					int vertexCount = drawDataDirectX.PrimitiveVertices.Length;
					for (int k = 0; k < vertexCount; k++)
					{
						drawDataDirectX.PrimitiveVertices[k].X += oldShiftX;
					}
				}
			}
			else if (drawDataDirectX.Type == DrawDataType.LinesDxLine || drawDataDirectX.Type == DrawDataType.LineStripDxLine)
			{
				if (drawDataDirectX.DxLineVertices != null)
				{
					int lineVertexCount = drawDataDirectX.DxLineVertices.Length;
					for (int l = 0; l < lineVertexCount; l++)
					{
						drawDataDirectX.DxLineVertices[l].X += oldShiftX;
					}
				}
			}
			else if (drawDataDirectX.Type == DrawDataType.TexturedTriangleListPrimitives && drawDataDirectX.TextureVertices != null)
			{
				int textureVertexCount = drawDataDirectX.TextureVertices.Length;
				for (int m = 0; m < textureVertexCount; m++)
				{
					drawDataDirectX.TextureVertices[m].X += oldShiftX;
				}
			}
			return drawDataDirectX;
		}
		return null;
	}
}
