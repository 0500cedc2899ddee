/*
 * Builds and combines batched vertex buffers for the engine. rbram turns a list of points into one
 * filled quad per point, as two coloured triangles or as a four-triangle fan from the centre, and
 * wraps the vertices in a tavsr. The rbers overloads join several parts into the first usable one
 * by growing its arrays and appending the others. The rbrao method keeps only the first part and
 * can shift it along X. The rbems flag decides whether vertex data is held in rbelf or in rbekl,
 * and rbram, the merge and the shift all follow it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

internal partial class tavsu : RenderingEngineBase
{
	/// <summary>
	/// Builds one quad per point, centred on that point and sized width by height. A plain or
	/// two-colour fill gives 6 vertices per point; any other fill gives a 12-vertex fan, with the
	/// point's colour at the centre and the gradient colour at the corners. pointColors needs at
	/// least one entry per point.
	/// </summary>
	public override tawbn rbram(PointFloat[] points, float width, float height, float borderWidth, float rotation, tavvw pointShape, tavvv fillStyle, tavvs gradientDirection, ColorRD fillColor, ColorRD gradientFillColor, ColorRD borderColor, ColorRD borderGradientColor, int[] pointColors)
	{
		tavsw[] vertices = null;
		int pointCount = points.Length;
		int cornerCount = 4;
		// Corners start on the unit square and are scaled to half the size. For example, width 8
		// and height 4 take corner (1,-1) to (4,-2) before rotation.
		Matrix scaling = Matrix.Scaling(width / 2f, height / 2f, 0f);
		// The rotation is in degrees and is negated, then converted to radians. For example, 90
		// becomes -π/2.
		Matrix rotationMatrix = Matrix.RotationZ((0f - rotation) * (float)Math.PI / 180.0f);
		Vector2[] corners = new Vector2[cornerCount];
		corners[0].X = 1f;
		corners[0].Y = -1f;
		corners[1].X = 1f;
		corners[1].Y = 1f;
		corners[2].X = -1f;
		corners[2].Y = 1f;
		corners[3].X = -1f;
		corners[3].Y = -1f;
		for (int i = 0; i < cornerCount; i++)
		{
			// SharpDX applies a row-vector product left to right, so each corner is scaled first
			// and then rotated about the point's origin.
			corners[i] = Vector2.TransformCoordinate(corners[i], scaling * rotationMatrix);
		}
		// This branch covers the rbgsm style, the default style, and any style whose two fill
		// colours are equal. Every other style uses the radial fan in the else branch.
		if (fillStyle == tavvv.rbgsm || fillStyle == default(tavvv) || fillColor == gradientFillColor)
		{
			// The first triangle is corners 3, 0 and 2, and the second is corners 0, 1 and 2.
			// Together they share the diagonal from corner 0 to corner 2 and cover the whole quad.
			float firstX0 = corners[3].X;
			float firstX1 = corners[0].X;
			float firstX2 = corners[2].X;
			float firstY0 = corners[3].Y;
			float firstY1 = corners[0].Y;
			float firstY2 = corners[2].Y;
			float secondX0 = corners[0].X;
			float secondX1 = corners[1].X;
			float secondX2 = corners[2].X;
			float secondY0 = corners[0].Y;
			float secondY1 = corners[1].Y;
			float secondY2 = corners[2].Y;
			int trianglesPerPoint = 2;
			int verticesPerTriangle = 3;
			// Two triangles of three vertices are made per point. For example, 10 points give 60
			// vertices.
			vertices = new tavsw[points.Length * trianglesPerPoint * verticesPerTriangle];
			int vertexIndex = 0;
			int gradientColor = gradientFillColor.rbhbh();
			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				int pointColor = pointColors[pointIndex];
				// With the default style, or rbgsm with no gradient direction, both colours become
				// the point's own colour, so the quad is flat. The condition does not change
				// inside the loop, so after the first point gradientColor keeps tracking each
				// point's colour.
				if ((fillStyle == tavvv.rbgsm && gradientDirection == default(tavvs)) || fillStyle == default(tavvv))
				{
					gradientColor = pointColor;
				}
				// The starting values match the rbgsh/rbgsi case. A direction not listed below
				// keeps them, so the point colour sits on the y = -1 edge (corners 3 and 0) and
				// the gradient colour on the y = +1 edge.
				int colorCorner3 = pointColor;
				int colorCorner2 = gradientColor;
				int colorCorner0 = pointColor;
				int colorCorner1 = gradientColor;
				if (gradientDirection == tavvs.rbgsh || gradientDirection == tavvs.rbgsi)
				{
					colorCorner3 = pointColor;
					colorCorner2 = gradientColor;
					colorCorner0 = pointColor;
					colorCorner1 = gradientColor;
				}
				else if (gradientDirection == tavvs.rbgsg)
				{
					// The rbgsg direction swaps the two edges, putting the gradient colour on the
					// y = -1 side.
					colorCorner3 = gradientColor;
					colorCorner2 = pointColor;
					colorCorner0 = gradientColor;
					colorCorner1 = pointColor;
				}
				else if (gradientDirection == tavvs.rbgsf || gradientDirection == tavvs.rbgsj)
				{
					// These two directions turn the gradient across local x instead: the point
					// colour goes on the x = -1 side (corners 3 and 2) and the gradient colour on
					// the x = +1 side.
					colorCorner3 = pointColor;
					colorCorner2 = pointColor;
					colorCorner0 = gradientColor;
					colorCorner1 = gradientColor;
				}
				else if (gradientDirection == tavvs.rbgfj)
				{
					// The rbgfj direction reverses the x gradient.
					colorCorner3 = gradientColor;
					colorCorner2 = gradientColor;
					colorCorner0 = pointColor;
					colorCorner1 = pointColor;
				}
				vertices[vertexIndex].rbejo = points[pointIndex].X + firstX0;
				vertices[vertexIndex].rbejp = points[pointIndex].Y + firstY0;
				vertices[vertexIndex].Color = colorCorner3;
				vertexIndex++;
				vertices[vertexIndex].rbejo = points[pointIndex].X + firstX1;
				vertices[vertexIndex].rbejp = points[pointIndex].Y + firstY1;
				vertices[vertexIndex].Color = colorCorner0;
				vertexIndex++;
				vertices[vertexIndex].rbejo = points[pointIndex].X + firstX2;
				vertices[vertexIndex].rbejp = points[pointIndex].Y + firstY2;
				vertices[vertexIndex].Color = colorCorner2;
				vertexIndex++;
				vertices[vertexIndex].rbejo = points[pointIndex].X + secondX0;
				vertices[vertexIndex].rbejp = points[pointIndex].Y + secondY0;
				vertices[vertexIndex].Color = colorCorner0;
				vertexIndex++;
				vertices[vertexIndex].rbejo = points[pointIndex].X + secondX1;
				vertices[vertexIndex].rbejp = points[pointIndex].Y + secondY1;
				vertices[vertexIndex].Color = colorCorner1;
				vertexIndex++;
				vertices[vertexIndex].rbejo = points[pointIndex].X + secondX2;
				vertices[vertexIndex].rbejp = points[pointIndex].Y + secondY2;
				vertices[vertexIndex].Color = colorCorner2;
				vertexIndex++;
			}
		}
		else
		{
			int centerColor;
			int edgeColor = gradientFillColor.rbhbh();
			// Each point gets four triangles of three vertices, one per edge of the quad. For
			// example, 10 points give 120 vertices.
			vertices = new tavsw[pointCount * cornerCount * 3];
			int vertexIndex = 0;
			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				centerColor = pointColors[pointIndex];
				for (int cornerIndex = 0; cornerIndex < cornerCount; cornerIndex++)
				{
					// Each triangle starts at the point itself in the centre colour and spans one
					// edge of the rotated quad in the edge colour.
					vertices[vertexIndex].rbejo = points[pointIndex].X;
					vertices[vertexIndex].rbejp = points[pointIndex].Y;
					vertices[vertexIndex].Color = centerColor;
					vertexIndex++;
					vertices[vertexIndex].rbejo = points[pointIndex].X + corners[cornerIndex].X;
					vertices[vertexIndex].rbejp = points[pointIndex].Y + corners[cornerIndex].Y;
					vertices[vertexIndex].Color = edgeColor;
					vertexIndex++;
					int nextCorner = cornerIndex + 1;
					// The last edge wraps from corner 3 back to corner 0 to close the fan.
					if (cornerIndex == cornerCount - 1)
					{
						nextCorner = 0;
					}
					vertices[vertexIndex].rbejo = points[pointIndex].X + corners[nextCorner].X;
					vertices[vertexIndex].rbejp = points[pointIndex].Y + corners[nextCorner].Y;
					vertices[vertexIndex].Color = edgeColor;
					vertexIndex++;
				}
			}
		}
		tavsr result = new tavsr(this);
		result.rbekj = tavss.rbelq;
		// With rbems clear the vertices pass through rbetu into rbekl; with it set the raw array
		// is kept in rbelf. The merge and shift methods read the same field under the same flag.
		if (!rbems)
		{
			result.rbekl = rbetu(vertices);
		}
		else
		{
			result.rbelf = vertices;
		}
		return result;
	}

	/// <summary>
	/// Merges the list into its first part that passes rbfdz(false) and returns it, or returns
	/// null. With consume true the input list is cleared and the merged parts are disposed. With
	/// consume false the first part is replaced by its rbfnn result and the others are left as they
	/// are.
	/// </summary>
	public override tawbn rbers(List<tawbn> items, bool flag = false, bool consume = true)
	{
		if (items.Count == 0)
		{
			return null;
		}
		tawbn first;
		List<tawbn> others;
		if (items.Count == 1)
		{
			// A single entry is returned without a validity check. If it is not consumed, the
			// rbfnn result is returned instead.
			if (items[0] == null)
			{
				return null;
			}
			tawbn single = items[0];
			if (consume)
			{
				items.Clear();
			}
			else
			{
				single = single.rbfnn();
			}
			return single;
		}
		first = null;
		others = new List<tawbn>();
		foreach (object item in items)
		{
			// Null entries and parts failing rbfdz(false) are skipped. The first survivor becomes
			// the target, and the rest are collected to be appended in list order.
			if (item != null)
			{
				tawbn part = item as tawbn;
				if (part != null && part.rbfdz(false))
				{
					if (first == null)
					{
						if (consume)
						{
							first = part;
						}
						else
						{
							first = part.rbfnn();
						}
					}
					else
					{
						others.Add(part);
					}
				}
			}
		}
		if (consume)
		{
			items.Clear();
		}
		if (first == null)
		{
			return null;
		}
		// If only one part survived, it is returned as it stands.
		if (others.Count == 0)
		{
			return first;
		}
		if (first is tavsr)
		{
			// The kind of the target alone decides which array is grown. The others are cast to
			// tavsr by the foreach loops, so an entry of another type throws and is caught below,
			// which gives null.
			tavss kind = ((tavsr)first).rbekj;
			tavsr target = (tavsr)first;
			try
			{
				// These four kinds store vertices in rbelf or rbekl, as chosen by rbems, the same
				// as in rbram.
				if (kind == tavss.rbelm || kind == tavss.rbeln || kind == tavss.rbelq || kind == tavss.rbelu)
				{
					// Appending starts at the target's rbell. For example, rbell 60 with two
					// others of 60 each grows the array to 180 and copies to offsets 60 and 120.
					int total = target.rbell;
					int offset = total;
					int length;
					foreach (tavsr other in others)
					{
						if (other != null)
						{
							if (rbems)
							{
								if (other.rbelf != null)
								{
									total += other.rbelf.Length;
								}
							}
							else if (other.rbekl != null)
							{
								total += other.rbekl.Length;
							}
						}
					}
					// If an allocation fails, GC.Collect runs and the resize is tried once more.
					try
					{
						if (rbems)
						{
							Array.Resize(ref target.rbelf, total);
						}
						else
						{
							Array.Resize(ref target.rbekl, total);
						}
					}
					catch (OutOfMemoryException)
					{
						GC.Collect();
						try
						{
							if (rbems)
							{
								Array.Resize(ref target.rbelf, total);
							}
							else
							{
								Array.Resize(ref target.rbekl, total);
							}
						}
						catch (OutOfMemoryException)
						{
							// On a second failure an error is reported, the target is disposed,
							// and null is returned. When consuming, the others are handed to
							// tawak.rbhso, and the finally block below still runs.
							rbidh(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, tawej.rbhza<EngineMessageType>(EngineMessageType.MemoryAllocationError), tawgm.rbqwg(13373), this, target, DateTime.Now);
							target.Dispose();
							if (consume)
							{
								tawak.rbhso<tawbn>(others);
							}
							return null;
						}
					}
					foreach (tavsr other in others)
					{
						// The reference check keeps the target from being appended onto itself if
						// it also appears among the others.
						if (other != null && !ReferenceEquals(other, target))
						{
							if (rbems)
							{
								if (other.rbelf != null)
								{
									length = other.rbelf.Length;
									Array.Copy(other.rbelf, 0, target.rbelf, offset, length);
									offset += length;
								}
							}
							else if (other.rbekl != null)
							{
								length = other.rbekl.Length;
								Array.Copy(other.rbekl, 0, target.rbekl, offset, length);
								offset += length;
							}
						}
					}
				}
				else if (kind == tavss.rbelo || kind == tavss.rbelp)
				{
					// These kinds keep their data in rbeli, which is grown and appended the same
					// way.
					int total = target.rbell;
					int offset = total;
					int length;
					foreach (tavsr other in others)
					{
						if (other != null && other.rbeli != null)
						{
							total += other.rbeli.Length;
						}
					}
					try
					{
						Array.Resize(ref target.rbeli, total);
					}
					catch (OutOfMemoryException)
					{
						GC.Collect();
						try
						{
							Array.Resize(ref target.rbeli, total);
						}
						catch (OutOfMemoryException)
						{
							rbidh(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, tawej.rbhza<EngineMessageType>(EngineMessageType.MemoryAllocationError), tawgm.rbqwg(13273), this, target, DateTime.Now);
							target.Dispose();
							if (consume)
							{
								tawak.rbhso<tawbn>(others);
							}
							return null;
						}
					}
					foreach (tavsr other in others)
					{
						if (other != null && other.rbeli != null)
						{
							length = other.rbeli.Length;
							Array.Copy(other.rbeli, 0, target.rbeli, offset, length);
							offset += length;
						}
					}
				}
				else if (kind == tavss.rbelt)
				{
					// The rbelt kind uses rbelk.
					int total = target.rbell;
					int offset = total;
					int length;
					foreach (tavsr other in others)
					{
						if (other != null && other.rbelk != null)
						{
							total += other.rbelk.Length;
						}
					}
					try
					{
						Array.Resize(ref target.rbelk, total);
					}
					catch (OutOfMemoryException)
					{
						GC.Collect();
						try
						{
							Array.Resize(ref target.rbelk, total);
						}
						catch (OutOfMemoryException)
						{
							rbidh(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, tawej.rbhza<EngineMessageType>(EngineMessageType.MemoryAllocationError), tawgm.rbqwg(13373), this, target, DateTime.Now);
							target.Dispose();
							if (consume)
							{
								tawak.rbhso<tawbn>(others);
							}
							return null;
						}
					}
					foreach (tavsr other in others)
					{
						if (other != null && other.rbelk != null)
						{
							length = other.rbelk.Length;
							Array.Copy(other.rbelk, 0, target.rbelk, offset, length);
							offset += length;
						}
					}
				}
			}
			catch (Exception)
			{
				// Any other exception, including a failed cast, disposes the target, so the method
				// returns null.
				target.Dispose();
				target = null;
			}
			finally
			{
				// The finally block runs on every path out of the try, including the early
				// returns.
				if (consume)
				{
					foreach (tavsr other in others)
					{
						if (other != null)
						{
							other.Dispose();
						}
					}
					others.Clear();
				}
				others = null;
			}
			return target;
		}
		// Meshes are grown through rbelc and filled by rbeld, with vertex and index offsets that
		// start at the target's own rbele and rbeki counts.
		if (first is tavsq)
		{
			tavsq mesh = (tavsq)first;
			try
			{
				int vertexTotal = mesh.rbele;
				int indexTotal = mesh.rbeki;
				int vertexOffset = vertexTotal;
				int indexOffset = indexTotal;
				Type vertexType;
				foreach (tavsq other in others)
				{
					if (other != null)
					{
						vertexTotal += other.rbele;
						indexTotal += other.rbeki;
					}
				}
				// The vertex type is taken from the second surviving part, others[0], and is used
				// for the whole merged mesh.
				vertexType = ((tavsq)others[0]).rbelb();
				try
				{
					mesh.rbelc(vertexType, vertexTotal, indexTotal);
				}
				catch (OutOfMemoryException)
				{
					GC.Collect();
					try
					{
						mesh.rbelc(vertexType, vertexTotal, indexTotal);
					}
					catch (OutOfMemoryException)
					{
						rbidh(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, tawej.rbhza<EngineMessageType>(EngineMessageType.MemoryAllocationError), tawgm.rbqwg(13373), this, mesh, DateTime.Now);
						mesh.Dispose();
						if (consume)
						{
							// On a second allocation failure the list of others is only cleared,
							// so the finally block finds nothing to dispose.
							others.Clear();
						}
						return null;
					}
				}
				foreach (tavsq other in others)
				{
					// Parts with no rbele are skipped, so they do not move the offsets.
					if (other != null && 0 < other.rbele)
					{
						mesh.rbeld(other, vertexOffset, indexOffset);
						vertexOffset += other.rbele;
						indexOffset += other.rbeki;
					}
				}
			}
			catch (Exception)
			{
				mesh.Dispose();
				mesh = null;
			}
			finally
			{
				if (consume)
				{
					foreach (tavsq other in others)
					{
						if (other != null)
						{
							other.Dispose();
						}
					}
					others.Clear();
				}
				others = null;
			}
			return mesh;
		}
		// A first part that is neither tavsr nor tavsq gives null.
		return null;
	}

	/// <summary>
	/// Merges a list of tavsq into its first entry by growing the arrays directly. The input list
	/// is always cleared. tawbn.rbgkz is called on every entry after the first before the data is
	/// copied. Only kinds rbelq and rbelm are merged; any other kind returns the first entry
	/// unchanged.
	/// </summary>
	private tawbn rbers(List<tavsq> meshes)
	{
		if (meshes.Count == 0)
		{
			return null;
		}
		if (meshes[0] == null)
		{
			return null;
		}
		if (meshes.Count == 1)
		{
			tavsq single = meshes[0];
			meshes.Clear();
			return single;
		}
		// The entries are copied into a separate list first, because the input list is cleared
		// before the merge.
		List<tavsq> copies = new List<tavsq>();
		tavsq target;
		int count;
		int indexTotal;
		foreach (object item in meshes)
		{
			copies.Add(item as tavsq);
		}
		for (int i = 1; i < meshes.Count; i++)
		{
			tawbn.rbgkz(meshes[i]);
		}
		meshes.Clear();
		meshes = null;
		target = copies[0];
		count = copies.Count;
		indexTotal = 0;
		if (target.rbekj == tavvy.rbelq || target.rbekj == tavvy.rbelm)
		{
			int vertexTotal = 0;
			int vertexOffset;
			int indexOffset;
			int length;
			for (int j = 0; j < count; j++)
			{
				tavsq mesh = copies[j];
				if (mesh != null)
				{
					if (mesh.rbekk != null)
					{
						vertexTotal += mesh.rbekk.Length;
					}
					// Each mesh counts either its rbekb or its rbekc array, whichever is set,
					// checked in that order.
					if (mesh.rbekb != null)
					{
						indexTotal += mesh.rbekb.Length;
					}
					else if (mesh.rbekc != null)
					{
						indexTotal += mesh.rbekc.Length;
					}
				}
			}
			indexOffset = 0;
			// The target must have a non-null rbekk. Its current lengths become the offsets where
			// the appended data starts.
			vertexOffset = target.rbekk.Length;
			if (target.rbekb != null)
			{
				indexOffset = target.rbekb.Length;
			}
			else if (target.rbekc != null)
			{
				indexOffset = target.rbekc.Length;
			}
			try
			{
				Array.Resize(ref target.rbekk, vertexTotal);
				if (target.rbekb != null)
				{
					Array.Resize(ref target.rbekb, indexTotal);
				}
				else if (target.rbekc != null)
				{
					Array.Resize(ref target.rbekc, indexTotal);
				}
			}
			catch (OutOfMemoryException)
			{
				GC.Collect();
				try
				{
					Array.Resize(ref target.rbekk, vertexTotal);
					if (target.rbekb != null)
					{
						Array.Resize(ref target.rbekb, indexTotal);
					}
					else if (target.rbekc != null)
					{
						Array.Resize(ref target.rbekc, indexTotal);
					}
				}
				catch (OutOfMemoryException)
				{
					rbidh(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, tawej.rbhza<EngineMessageType>(EngineMessageType.MemoryAllocationError), tawgm.rbqwg(24610), this, target, DateTime.Now);
					// Here, a second allocation failure reports an error and returns null without
					// disposing anything.
					return null;
				}
			}
			for (int k = 1; k < count; k++)
			{
				tavsq source = copies[k];
				if (source != null && source.rbekk != null)
				{
					length = source.rbekk.Length;
					Array.Copy(source.rbekk, 0, target.rbekk, vertexOffset, length);
					// Indices are appended before vertexOffset advances, so rbert shifts them by
					// the vertex count of everything placed before this source.
					rbert(target, ref indexOffset, vertexOffset, source);
					vertexOffset += length;
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Appends the source's index array after indexOffset and adds vertexOffset to each copied
	/// index, then advances indexOffset. Both meshes must use the same index array, rbekb or rbekc;
	/// otherwise nothing is copied. For example, a target with 4 vertices and 6 indices plus a
	/// source with indices 0..5 gives indices 4..9 at positions 6..11.
	/// </summary>
	private static void rbert(tavsq target, ref int indexOffset, int vertexOffset, tavsq source)
	{
		if (target.rbekb != null && source.rbekb != null)
		{
			int length = source.rbekb.Length;
			Array.Copy(source.rbekb, 0, target.rbekb, indexOffset, length);
			for (int i = indexOffset; i < indexOffset + length; i++)
			{
				// The sum is truncated to 16 bits, so results past 65535 wrap around.
				target.rbekb[i] += (ushort)vertexOffset;
			}
			indexOffset += length;
		}
		else if (target.rbekc != null && source.rbekc != null)
		{
			int length2 = source.rbekc.Length;
			Array.Copy(source.rbekc, 0, target.rbekc, indexOffset, length2);
			for (int j = indexOffset; j < indexOffset + length2; j++)
			{
				target.rbekc[j] += (uint)vertexOffset;
			}
			indexOffset += length2;
		}
	}

	/// <summary>
	/// Calls rbfbp on the item the given number of times. A null item, or times of zero or less,
	/// does nothing.
	/// </summary>
	internal static void rberu(tavtc item, int times = 1)
	{
		if (item != null)
		{
			for (int i = 0; i < times; i++)
			{
				item.rbfbp();
			}
		}
	}

	/// <summary>
	/// Does the same as the method above with rbfbq.
	/// </summary>
	private static void rberv(tavtc item, int times = 1)
	{
		if (item != null)
		{
			for (int i = 0; i < times; i++)
			{
				item.rbfbq();
			}
		}
	}

	/// <summary>
	/// Keeps the tavsr entries that pass rbfdz(false) and disposes the tavsr entries that fail.
	/// Only the first kept part is shifted by offsetX, and then everything is merged with consume
	/// set. Entries of other types are dropped without being disposed.
	/// </summary>
	public override tawbn rbers(List<tawbn> items, float offsetX, bool flag = false)
	{
		// A null first entry gives null even when later entries are valid.
		if (items == null || items.Count == 0 || items[0] == null)
		{
			return null;
		}
		List<tavsr> valid = new List<tavsr>();
		int count;
		tavsr first;
		List<tawbn> merged;
		foreach (tawbn item in items)
		{
			tavsr part = item as tavsr;
			if (part != null)
			{
				if (part.rbfdz(false))
				{
					valid.Add(part);
				}
				else
				{
					part.Dispose();
				}
			}
		}
		if (valid.Count == 0 || valid[0] == null)
		{
			return null;
		}
		count = valid.Count;
		if (count == 1)
		{
			items.Clear();
			return rbrao(new List<tawbn> { valid[0] }, offsetX);
		}
		items.Clear();
		items = null;
		first = valid[0];
		merged = new List<tawbn>(count);
		merged.Add(first);
		// rbrao clears merged, so the list is rebuilt as the shifted first part followed by the
		// remaining parts. If rbrao returns null, the merge skips that entry and uses the next
		// valid part as the target.
		first = rbrao(merged, offsetX) as tavsr;
		valid.RemoveAt(0);
		merged.Add(first);
		merged.AddRange(valid);
		valid.Clear();
		valid = null;
		return rbers(merged, flag, true);
	}

	/// <summary>
	/// Returns the first part, shifted by offsetX along X, after disposing every later entry and
	/// clearing the list. A first part with an rbell below 1, or one that fails rbfdz(false), is
	/// disposed and null is returned.
	/// </summary>
	public override tawbn rbrao(List<tawbn> items, float offsetX)
	{
		if (items == null || items.Count == 0)
		{
			return null;
		}
		if ((items[0] as tavsr).rbell < 1)
		{
			(items[0] as tavsr).Dispose();
			items.Clear();
			return null;
		}
		tavsr target = items[0] as tavsr;
		for (int i = 1; i < items.Count; i++)
		{
			(items[i] as tavsr).Dispose();
		}
		items.Clear();
		// A zero offset only checks validity and leaves the data untouched.
		if (offsetX == 0f)
		{
			if (target.rbfdz(false))
			{
				return target;
			}
			target.Dispose();
			return null;
		}
		if (target != null)
		{
			if (!target.rbfdz(false))
			{
				target.Dispose();
				return null;
			}
			// The vertex field read here follows the same rule as in rbram. For example, offsetX 5
			// moves an rbejo of 10 to 15.
			if (target.rbekj == tavss.rbelm || target.rbekj == tavss.rbeln || target.rbekj == tavss.rbelq || target.rbekj == tavss.rbelu)
			{
				if (rbems)
				{
					if (target.rbelf != null)
					{
						int length = target.rbelf.Length;
						for (int j = 0; j < length; j++)
						{
							target.rbelf[j].rbejo += offsetX;
						}
					}
				}
				else if (target.rbekl != null)
				{
					int length2 = target.rbekl.Length;
					for (int k = 0; k < length2; k++)
					{
						target.rbekl[k].rbejo += offsetX;
					}
				}
			}
			else if (target.rbekj == tavss.rbelo || target.rbekj == tavss.rbelp)
			{
				// Kinds that use rbeli shift their X field, and rbelt shifts rbelk. Any other kind
				// is returned without a shift.
				if (target.rbeli != null)
				{
					int length3 = target.rbeli.Length;
					for (int l = 0; l < length3; l++)
					{
						target.rbeli[l].X += offsetX;
					}
				}
			}
			else if (target.rbekj == tavss.rbelt && target.rbelk != null)
			{
				int length4 = target.rbelk.Length;
				for (int m = 0; m < length4; m++)
				{
					target.rbelk[m].rbejo += offsetX;
				}
			}
			return target;
		}
		return null;
	}
}
