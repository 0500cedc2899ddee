/*
 * Hit-tests a query point against chart geometry and prepares vertex data for rendering. Line,
 * strip and quad-edge tests turn each candidate edge into a start/end pair and pass it to ceigu,
 * which first rejects by bounding box and then does a rotated band test. Triangle tests check
 * either the four corners of an x ± radius, y ± radius square or a center and radius against each
 * triangle. When offsets are given, the same vertex data is tested again, shifted by each offset,
 * and several tests hand that work to Parallel.For through a state object whose flag field carries
 * the result back. The remaining methods transform positions and normals, flip signs or reorder
 * winding, accumulate smooth normals per index range in parallel, pick the grid cell hit by a ray,
 * and wrap a copied texture for hnqea.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using System;
using System.Threading;
using System.Threading.Tasks;
using SharpDX.Direct3D11;
using SharpDX;
using ElvaRo.RenderingEngine;

internal partial class gtaqm : RenderingEngineBase, gtast
{
	/// <summary>
	/// Returns true as soon as any segment of the gtank vertex data lies within reach of (x, y),
	/// using iyhni and iyhnj as the coordinates. In line-list mode vertices pair up as (0,1), (2,3)
	/// and so on; otherwise they form a strip where each vertex joins the next. Every segment is
	/// tested with margin 1 and half-width 0.5, and with offsets the whole set is retested once per
	/// offset. Null input or fewer than two vertices returns false.
	/// </summary>
	private bool ceigr(gtank[] vertices, PointFloat[] offsets, float x, float y, bool isLineList)
	{
		if (vertices != null && vertices.Length > 1)
		{
			int step = 2;
			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			int count;
			if (isLineList)
			{
				// Rounds down to an even count so a trailing unpaired vertex is skipped: 7
				// vertices give 7 / 2 * 2 = 6, testing (0,1), (2,3) and (4,5).
				count = vertices.Length / 2;
				count *= 2;
				step = 2;
			}
			else
			{
				count = vertices.Length - 1;
				step = 1;
			}
			float tolerance = 0.5f;
			if (offsets == null || offsets.Length == 0)
			{
				for (int i = 0; i < count; i += step)
				{
					start = new SharpDX.Vector2(vertices[i].iyhni, vertices[i].iyhnj);
					end = new SharpDX.Vector2(vertices[i + 1].iyhni, vertices[i + 1].iyhnj);
					// ceigu shifts end and point in place through its ref parameters, so point is
					// rebuilt from (x, y) before each call.
					point = new SharpDX.Vector2(x, y);
					if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
					{
						return true;
					}
				}
			}
			else
			{
				// Offsets are the outer loop: each offset shifts every vertex by the same amount,
				// and the first hit under any offset ends the search.
				for (int j = 0; j < offsets.Length; j++)
				{
					PointFloat offset = offsets[j];
					for (int k = 0; k < count; k += step)
					{
						start = new SharpDX.Vector2(vertices[k].iyhni + offset.X, vertices[k].iyhnj + offset.Y);
						end = new SharpDX.Vector2(vertices[k + 1].iyhni + offset.X, vertices[k + 1].iyhnj + offset.Y);
						point = new SharpDX.Vector2(x, y);
						if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same segment test as ceigr, but over gtanh vertices read through dvaep and dvaeq, and only
	/// over the first vertexCount entries rather than the whole array. In line-list mode count is
	/// vertexCount itself, so an odd vertexCount lets the loop land on the last vertex, which the
	/// branch inside the loop handles.
	/// </summary>
	private bool ceigs(gtanh[] vertices, int vertexCount, PointFloat[] offsets, float x, float y, bool isLineList)
	{
		if (vertices != null && vertexCount > 1)
		{
			int step = 2;
			int count;
			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			if (isLineList)
			{
				count = vertexCount;
				step = 2;
			}
			else
			{
				count = vertexCount - 1;
				// A strip joins each vertex to the next. For example, 3 vertices give count 2,
				// and both segments are tested.
				if (0 < count)
				{
					step = 1;
				}
			}
			float tolerance = 0.5f;
			if (offsets == null || offsets.Length == 0)
			{
				for (int i = 0; i < count; i += step)
				{
					// Only reachable in line-list mode with an odd vertexCount. For 5 vertices the
					// loop visits 0, 2 and 4; at 4 there is no next vertex, so the segment (3, 4)
					// is tested instead.
					if (i != vertexCount - 1)
					{
						start = new SharpDX.Vector2(vertices[i].dvaep, vertices[i].dvaeq);
						end = new SharpDX.Vector2(vertices[i + 1].dvaep, vertices[i + 1].dvaeq);
					}
					else
					{
						end = new SharpDX.Vector2(vertices[i].dvaep, vertices[i].dvaeq);
						start = new SharpDX.Vector2(vertices[i - 1].dvaep, vertices[i - 1].dvaeq);
					}
					point = new SharpDX.Vector2(x, y);
					if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
					{
						return true;
					}
				}
			}
			else
			{
				for (int j = 0; j < offsets.Length; j++)
				{
					PointFloat offset = offsets[j];
					for (int k = 0; k < count; k += step)
					{
						if (k != vertexCount - 1)
						{
							start = new SharpDX.Vector2(vertices[k].dvaep + offset.X, vertices[k].dvaeq + offset.Y);
							end = new SharpDX.Vector2(vertices[k + 1].dvaep + offset.X, vertices[k + 1].dvaeq + offset.Y);
						}
						else
						{
							end = new SharpDX.Vector2(vertices[k].dvaep + offset.X, vertices[k].dvaeq + offset.Y);
							start = new SharpDX.Vector2(vertices[k - 1].dvaep + offset.X, vertices[k - 1].dvaeq + offset.Y);
						}
						point = new SharpDX.Vector2(x, y);
						if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Segment hit test like ceigr, over gtani vertices whose positions come from fjwej.X and
	/// fjwej.Y, with the same strip mode and per-offset repetition.
	/// </summary>
	private bool ceigt(gtani[] vertices, PointFloat[] offsets, float x, float y, bool isLineList)
	{
		if (vertices != null && vertices.Length > 1)
		{
			int step = 2;
			int count;
			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			if (isLineList)
			{
				// Line-list mode stops before the last vertex, so i + 1 stays in range and an
				// unpaired tail is ignored: 5 vertices give count 4, testing (0,1) and (2,3).
				count = vertices.Length - 1;
				step = 2;
			}
			else
			{
				count = vertices.Length - 1;
				if (0 < count)
				{
					step = 1;
				}
			}
			float tolerance = 0.5f;
			if (offsets == null || offsets.Length == 0)
			{
				for (int i = 0; i < count; i += step)
				{
					start = new SharpDX.Vector2(vertices[i].fjwej.X, vertices[i].fjwej.Y);
					end = new SharpDX.Vector2(vertices[i + 1].fjwej.X, vertices[i + 1].fjwej.Y);
					point = new SharpDX.Vector2(x, y);
					if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
					{
						return true;
					}
				}
			}
			else
			{
				for (int j = 0; j < offsets.Length; j++)
				{
					PointFloat offset = offsets[j];
					for (int k = 0; k < count; k += step)
					{
						start = new SharpDX.Vector2(vertices[k].fjwej.X + offset.X, vertices[k].fjwej.Y + offset.Y);
						end = new SharpDX.Vector2(vertices[k + 1].fjwej.X + offset.X, vertices[k + 1].fjwej.Y + offset.Y);
						point = new SharpDX.Vector2(x, y);
						if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when point lies within halfWidth + margin across the segment and within margin
	/// past either end. A cheap bounding-box test with halfWidth + margin rejects far points before any
	/// trig. Example: a segment of length 10 with halfWidth 0.5 and margin 1 accepts a rotated
	/// point (5, 1.2), since 1.2 &lt;= 1.5, and rejects (12, 0), since 12 &gt; 11.
	/// </summary>
	private static bool ceigu(float margin, ref SharpDX.Vector2 start, ref SharpDX.Vector2 end, ref SharpDX.Vector2 point, float halfWidth)
	{
		if (start.X + halfWidth + margin < point.X && end.X + halfWidth + margin < point.X)
		{
			return false;
		}
		if (point.X < start.X - halfWidth - margin && point.X < end.X - halfWidth - margin)
		{
			return false;
		}
		if (start.Y + halfWidth + margin < point.Y && end.Y + halfWidth + margin < point.Y)
		{
			return false;
		}
		if (point.Y < start.Y - halfWidth - margin && point.Y < end.Y - halfWidth - margin)
		{
			return false;
		}
		// The tests below read rotatedX as the distance along the segment and rotatedY as the
		// distance across it, so they rely on hnqdm giving the direction from start to end;
		// rotating by its negation then lays the segment along the positive x axis.
		float angle = 0f - RenderingEngineBase.hnqdm(start.X, start.Y, end.X, end.Y);
		float temp = end.X;
		end.X = temp - start.X;
		temp = end.Y;
		end.Y = temp - start.Y;
		temp = point.X;
		point.X = temp - start.X;
		temp = point.Y;
		point.Y = temp - start.Y;
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		float rotatedX = point.X * cos - point.Y * sin;
		float rotatedY = point.X * sin + point.Y * cos;
		// After the subtraction above, end holds end minus start, so end.Length() is the segment
		// length; end and point also stay changed for the caller.
		if (rotatedX >= 0f - margin && rotatedX <= end.Length() + margin && rotatedY >= 0f - halfWidth - margin && rotatedY <= halfWidth + margin)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tests one edge of each four-vertex group, the segment from the second to the third vertex,
	/// with tolerance as the half-width and margin 1. vertexCount must be a multiple of 4;
	/// otherwise the method returns false without testing anything. For example, 8 vertices pass
	/// that check and 6 fail it.
	/// </summary>
	private static bool ceigv(gtanh[] vertices, int vertexCount, PointFloat[] offsets, float x, float y, float tolerance)
	{
		bool result = false;
		if (vertices != null && vertexCount >= 3)
		{
			int step = 4;
			if (vertexCount % step != 0)
			{
				return result;
			}
			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			// i visits 1, 5, 9 and so on, so 8 vertices test the segments (1,2) and (5,6); i + 1
			// stays inside because each group has four entries.
			for (int i = 1; i < vertexCount; i += step)
			{
				start = new SharpDX.Vector2(vertices[i].dvaep, vertices[i].dvaeq);
				end = new SharpDX.Vector2(vertices[i + 1].dvaep, vertices[i + 1].dvaeq);
				point = new SharpDX.Vector2(x, y);
				if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
				{
					return true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same quad-edge test as ceigv, over gtani vertices read through fjwej, with the array length
	/// as the vertex count.
	/// </summary>
	private static bool ceigw(gtani[] vertices, PointFloat[] offsets, float x, float y, float tolerance)
	{
		bool result = false;
		if (vertices != null && vertices.Length >= 3)
		{
			int step = 4;
			if (vertices.Length % step != 0)
			{
				return result;
			}
			SharpDX.Vector2 start = default(SharpDX.Vector2);
			SharpDX.Vector2 end = default(SharpDX.Vector2);
			SharpDX.Vector2 point = default(SharpDX.Vector2);
			for (int i = 1; i < vertices.Length; i += step)
			{
				start = new SharpDX.Vector2(vertices[i].fjwej.X, vertices[i].fjwej.Y);
				end = new SharpDX.Vector2(vertices[i + 1].fjwej.X, vertices[i + 1].fjwej.Y);
				point = new SharpDX.Vector2(x, y);
				if (gtaqm.ceigu(1f, ref start, ref end, ref point, tolerance))
				{
					return true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Reports whether the square with corners at x ± radius, y ± radius touches the triangle strip
	/// in vertices, by handing each triangle and each of the four corners to hnqdr. Without offsets
	/// it runs serially and returns on the first true. With offsets, qvfgt runs once per offset in
	/// parallel, and the answer comes back in gmpja, which starts false. vertices must not be null,
	/// since its length is read first.
	/// </summary>
	private static bool ceigx<T>(float x, float y, float radius, T[] vertices, PointFloat[] offsets) where T : ElvaRo.IPositionXYContainer
	{
		eavfw<T> state = new eavfw<T>
		{
			gmpiu = offsets,
			gmpiv = vertices,
			gmpja = false,
			gmpiw = new SharpDX.Vector2(x - radius, y - radius),
			gmpix = new SharpDX.Vector2(x + radius, y - radius),
			gmpiy = new SharpDX.Vector2(x + radius, y + radius),
			gmpiz = new SharpDX.Vector2(x - radius, y + radius)
		};
		state.gmpjb = state.gmpiv.Length;
		if (state.gmpiu == null || state.gmpiu.Length == 0)
		{
			SharpDX.Vector2 p0 = default(SharpDX.Vector2);
			SharpDX.Vector2 p1 = default(SharpDX.Vector2);
			SharpDX.Vector2 p2 = default(SharpDX.Vector2);
			int index0 = 0;
			int index1 = 1;
			int index2 = 2;
			// A strip of n vertices holds n - 2 triangles, so 5 vertices give three triangles.
			for (int i = 0; i < state.gmpjb - 2; i++)
			{
				p0 = state.gmpiv[index0].Pos;
				p1 = state.gmpiv[index1].Pos;
				p2 = state.gmpiv[index2].Pos;
				if (RenderingEngineBase.hnqdr(p0, p1, p2, state.gmpiw) || RenderingEngineBase.hnqdr(p0, p1, p2, state.gmpix) || RenderingEngineBase.hnqdr(p0, p1, p2, state.gmpiy) || RenderingEngineBase.hnqdr(p0, p1, p2, state.gmpiz))
				{
					return true;
				}
				// Triangle i + 1 starts at vertex i + 1, and the other two indices swap order
				// every other triangle. Traced from the start: (0,1,2), then (1,3,2), then
				// (2,3,4), then (3,5,4), so odd triangles are passed with their last two vertices
				// swapped.
				index0 = i + 1;
				if (i % 2 == 0)
				{
					index1 = index0 + 2;
					index2 = index0 + 1;
				}
				else
				{
					index1 = index0 + 1;
					index2 = index0 + 2;
				}
			}
		}
		else
		{
			Parallel.For(0, state.gmpiu.Length, gtami.bsasj, state.qvfgt);
		}
		return state.gmpja;
	}

	/// <summary>
	/// Like ceigx, but for a plain triangle list of gtank vertices: the four square corners become
	/// Vector3 points with z 0 and are tested with hnqdp against each group of three vertices. With
	/// offsets, krxto runs once per offset in parallel, and sroow returns the result.
	/// </summary>
	private static bool ceigy(float x, float y, float radius, gtank[] vertices, PointFloat[] offsets)
	{
		eavfx state = new eavfx
		{
			srooq = offsets,
			sroor = vertices,
			sroow = false
		};
		state.sroos = new SharpDX.Vector3(x - radius, y - radius, 0f);
		state.sroot = new SharpDX.Vector3(x + radius, y - radius, 0f);
		state.sroou = new SharpDX.Vector3(x + radius, y + radius, 0f);
		state.sroov = new SharpDX.Vector3(x - radius, y + radius, 0f);
		state.sroox = state.sroor.Length;
		if (state.srooq == null || state.srooq.Length == 0)
		{
			SharpDX.Vector3 p0 = default(SharpDX.Vector3);
			p0.Z = 0f;
			SharpDX.Vector3 p1 = default(SharpDX.Vector3);
			p1.Z = 0f;
			SharpDX.Vector3 p2 = default(SharpDX.Vector3);
			p2.Z = 0f;
			// Each pass reads vertices i, i + 1 and i + 2 as one triangle, so 9 vertices give
			// triangles starting at 0, 3 and 6.
			for (int i = 0; i < state.sroox; i += 3)
			{
				p0.X = state.sroor[i].iyhni;
				p0.Y = state.sroor[i].iyhnj;
				p1.X = state.sroor[i + 1].iyhni;
				p1.Y = state.sroor[i + 1].iyhnj;
				p2.X = state.sroor[i + 2].iyhni;
				p2.Y = state.sroor[i + 2].iyhnj;
				if (RenderingEngineBase.hnqdp(p0, p1, p2, state.sroos) || RenderingEngineBase.hnqdp(p0, p1, p2, state.sroot) || RenderingEngineBase.hnqdp(p0, p1, p2, state.sroou) || RenderingEngineBase.hnqdp(p0, p1, p2, state.sroov))
				{
					return true;
				}
			}
		}
		else
		{
			Parallel.For(0, state.srooq.Length, gtami.bsasj, state.krxto);
		}
		return state.sroow;
	}

	/// <summary>
	/// Tests a circle of radius around (x, y) against a gtanh triangle list limited to vertexCount,
	/// passing each triangle, the center and the radius to hnqds. Small inputs run serially and
	/// return on the first hit; large inputs go to Parallel.For, with the result collected in
	/// eqori.
	/// </summary>
	private bool ceigz(float x, float y, float radius, gtanh[] vertices, int vertexCount, PointFloat[] offsets)
	{
		eavfy state = new eavfy
		{
			eqorf = vertices,
			eqorh = radius,
			eqorj = offsets,
			eqork = vertexCount,
			eqori = false
		};
		state.eqorg = new SharpDX.Vector3(x, y, 0f);
		if (state.eqorj == null || state.eqorj.Length == 0)
		{
			// Above 100000 vertices the triangles are split across threads: 100001 vertices give
			// 33333 parallel iterations of ywxgh, while exactly 100000 stays serial.
			if (state.eqork > 100000)
			{
				Parallel.For(0, state.eqork / 3, gtami.bsasj, state.ywxgh);
			}
			else
			{
				for (int i = 0; i < state.eqork; i += 3)
				{
					SharpDX.Vector3 p0 = default(SharpDX.Vector3);
					p0.Z = 0f;
					SharpDX.Vector3 p1 = default(SharpDX.Vector3);
					p1.Z = 0f;
					SharpDX.Vector3 p2 = default(SharpDX.Vector3);
					p2.Z = 0f;
					p0.X = state.eqorf[i].dvaep;
					p0.Y = state.eqorf[i].dvaeq;
					p1.X = state.eqorf[i + 1].dvaep;
					p1.Y = state.eqorf[i + 1].dvaeq;
					p2.X = state.eqorf[i + 2].dvaep;
					p2.Y = state.eqorf[i + 2].dvaeq;
					if (RenderingEngineBase.hnqds(p0, p1, p2, state.eqorg, state.eqorh))
					{
						return true;
					}
				}
			}
		}
		else if (2000 < state.eqorj.Length)
		{
			// More than 2000 offsets run ywxgi once per offset in parallel; 2000 or fewer use the
			// nested serial loops below, which stop at the first hit.
			Parallel.For(0, state.eqorj.Length, gtami.bsasj, state.ywxgi);
		}
		else
		{
			for (int j = 0; j < state.eqorj.Length; j++)
			{
				PointFloat offset = state.eqorj[j];
				for (int k = 0; k < state.eqork; k += 3)
				{
					SharpDX.Vector3 p0 = default(SharpDX.Vector3);
					p0.Z = 0f;
					SharpDX.Vector3 p1 = default(SharpDX.Vector3);
					p1.Z = 0f;
					SharpDX.Vector3 p2 = default(SharpDX.Vector3);
					p2.Z = 0f;
					p0.X = state.eqorf[k].dvaep + offset.X;
					p0.Y = state.eqorf[k].dvaeq + offset.Y;
					p1.X = state.eqorf[k + 1].dvaep + offset.X;
					p1.Y = state.eqorf[k + 1].dvaeq + offset.Y;
					p2.X = state.eqorf[k + 2].dvaep + offset.X;
					p2.Y = state.eqorf[k + 2].dvaeq + offset.Y;
					if (RenderingEngineBase.hnqds(p0, p1, p2, state.eqorg, state.eqorh))
					{
						return true;
					}
				}
			}
		}
		return state.eqori;
	}

	/// <summary>
	/// Square-against-triangle-list test for gtani vertices that always uses Parallel.For: cplfy
	/// runs per triangle when there are no offsets, and cplfz runs per offset otherwise. The four
	/// corners are stored in the state first, and doxxz carries the answer.
	/// </summary>
	private bool ceiha(float x, float y, float radius, gtani[] vertices, PointFloat[] offsets)
	{
		eavfz state = new eavfz
		{
			doxxu = vertices,
			doxya = offsets,
			doxxz = false
		};
		state.doxxv = new SharpDX.Vector3(x - radius, y - radius, 0f);
		state.doxxw = new SharpDX.Vector3(x + radius, y - radius, 0f);
		state.doxxx = new SharpDX.Vector3(x + radius, y + radius, 0f);
		state.doxxy = new SharpDX.Vector3(x - radius, y + radius, 0f);
		state.doxyb = state.doxxu.Length;
		if (state.doxya == null || state.doxya.Length == 0)
		{
			// doxyb / 3 counts whole triangles, so 10 vertices give 3 iterations.
			Parallel.For(0, state.doxyb / 3, gtami.bsasj, state.cplfy);
		}
		else
		{
			Parallel.For(0, state.doxya.Length, gtami.bsasj, state.cplfz);
		}
		return state.doxxz;
	}

	/// <summary>
	/// Captures the texture held in the render target's krveq by forwarding it to ceihc.
	/// </summary>
	internal gtass ceihb(gtaqr renderTarget, BitmapAntialiasOptions antialiasOptions)
	{
		return ceihc(renderTarget.krveq, antialiasOptions);
	}

	/// <summary>
	/// Returns null when there is no texture or fcwax is unset. Otherwise ceicb makes a copy of the
	/// texture, which is paired with fcwax in a gtapy and passed to hnqea.
	/// </summary>
	internal gtass ceihc(Texture2D texture, BitmapAntialiasOptions antialiasOptions)
	{
		if (texture == null || fcwax == null)
		{
			return null;
		}
		// The using block disposes the copy as soon as hnqea returns, so hnqea has to finish with
		// the copy before then.
		using (Texture2D copy = ceicb(texture))
		{
			return RenderingEngineBase.hnqea(new gtapy(copy, fcwax), antialiasOptions);
		}
	}

	/// <summary>
	/// Reverses the npjhw vector of every vertex in place by multiplying it by -1, turning (0, 0,
	/// 1) into (0, 0, -1).
	/// </summary>
	private void ceihe(ref gtamz[] vertices)
	{
		for (int count = vertices.Length, i = 0; i < count; i++)
		{
			vertices[i].npjhw *= -1f;
		}
	}

	/// <summary>
	/// Same in-place sign flip as ceihe, applied to vqtem of each gtanl vertex.
	/// </summary>
	private void ceihf(ref gtanl[] vertices)
	{
		for (int count = vertices.Length, i = 0; i < count; i++)
		{
			vertices[i].vqtem *= -1f;
		}
	}

	/// <summary>
	/// Bakes the local and world transforms into the geometry's vertex arrays in place. Only the
	/// first non-empty array among apfmp, apfmq and apfmr is processed; the first two also carry a
	/// normal, while apfmr holds positions only. A null geometry is ignored.
	/// </summary>
	private void ceihg(ref gtaqf geometry, ref SharpDX.Matrix localTransform, ref SharpDX.Matrix worldTransform)
	{
		if (geometry != null)
		{
			// SharpDX multiplies row vectors by matrices, so the left matrix applies first and
			// positions get localTransform and then worldTransform.
			SharpDX.Matrix combined = localTransform * worldTransform;
			if (geometry.apfmp != null && geometry.apfmp.Length >= 1)
			{
				for (int i = 0; i < geometry.apfmp.Length; i++)
				{
					// Vector3.Transform returns a Vector4; only x, y and z are kept, and w is not
					// divided out, which matches affine matrices, where w stays 1.
					SharpDX.Vector4 position = SharpDX.Vector3.Transform(geometry.apfmp[i].npjhv, combined);
					geometry.apfmp[i].npjhv = new SharpDX.Vector3(position.X, position.Y, position.Z);
					// Normals take only localTransform, and TransformNormal ignores translation,
					// so normals are rotated and scaled but not changed by the world matrix;
					// Normalize then restores unit length after any scaling.
					SharpDX.Vector3 normal = SharpDX.Vector3.TransformNormal(geometry.apfmp[i].npjhw, localTransform);
					geometry.apfmp[i].npjhw = SharpDX.Vector3.Normalize(new SharpDX.Vector3(normal.X, normal.Y, normal.Z));
				}
			}
			else if (geometry.apfmq != null && geometry.apfmq.Length >= 1)
			{
				for (int j = 0; j < geometry.apfmq.Length; j++)
				{
					SharpDX.Vector4 position = SharpDX.Vector3.Transform(geometry.apfmq[j].tynub, combined);
					geometry.apfmq[j].tynub = new SharpDX.Vector3(position.X, position.Y, position.Z);
					SharpDX.Vector3 normal = SharpDX.Vector3.TransformNormal(geometry.apfmq[j].tynuc, localTransform);
					geometry.apfmq[j].tynuc = SharpDX.Vector3.Normalize(new SharpDX.Vector3(normal.X, normal.Y, normal.Z));
				}
			}
			else if (geometry.apfmr != null && geometry.apfmr.Length >= 1)
			{
				for (int k = 0; k < geometry.apfmr.Length; k++)
				{
					SharpDX.Vector4 position = SharpDX.Vector3.Transform(geometry.apfmr[k].onddh, combined);
					geometry.apfmr[k].onddh = new SharpDX.Vector3(position.X, position.Y, position.Z);
				}
			}
		}
	}

	/// <summary>
	/// Sets up a parallel pass over whole primitives of vertices: triangles when isTriangleList is
	/// true, four-vertex groups otherwise. cmtyp runs once per primitive, with elhag as a sign of
	/// -1 when invert is set and 1 otherwise.
	/// </summary>
	internal static void ceihh(gtanl[] vertices, bool invert, bool isTriangleList)
	{
		eavgb state = new eavgb
		{
			elhae = isTriangleList,
			elhaf = vertices
		};
		int vertexCount = state.elhaf.Length;
		int primitiveCount = 0;
		// Integer division drops a partial primitive: 10 vertices give 3 triangles or 2 quads.
		if (state.elhae)
		{
			primitiveCount = vertexCount / 3;
		}
		else
		{
			primitiveCount = vertexCount / 4;
		}
		state.elhag = (invert ? (-1f) : 1f);
		Parallel.For(0, primitiveCount, gtami.bsasj, state.cmtyp);
	}

	/// <summary>
	/// Fills the vertex array returned by ceihz with positions and colors from points and colors,
	/// three vertices at a time. vertexCount reports points.Length, but only whole triangles are
	/// written, so 7 points report 7 and fill 6 entries. colors must be at least as long as the
	/// written part of points.
	/// </summary>
	private static void ceihi(gtaqf geometry, PointFloat[] points, ElvaRo.RenderingDefinitions.ColorRD[] colors, bool keepWinding, out int vertexCount, out bool created)
	{
		int count = points.Length;
		vertexCount = count;
		gtanh[] array = ceihz(geometry, vertexCount, out created);
		if (keepWinding)
		{
			for (int i = 0; i < count / 3; i++)
			{
				array[i * 3].dvaep = points[i * 3].X;
				array[i * 3].dvaeq = points[i * 3].Y;
				array[i * 3].dvaer = colors[i * 3].Color;
				array[i * 3 + 1].dvaep = points[i * 3 + 1].X;
				array[i * 3 + 1].dvaeq = points[i * 3 + 1].Y;
				array[i * 3 + 1].dvaer = colors[i * 3 + 1].Color;
				array[i * 3 + 2].dvaep = points[i * 3 + 2].X;
				array[i * 3 + 2].dvaeq = points[i * 3 + 2].Y;
				array[i * 3 + 2].dvaer = colors[i * 3 + 2].Color;
			}
			return;
		}
		// Without keepWinding the second and third vertex of each triangle swap: points a, b, c
		// are stored as a, c, b, which reverses the triangle's winding.
		for (int j = 0; j < count / 3; j++)
		{
			array[j * 3].dvaep = points[j * 3].X;
			array[j * 3].dvaeq = points[j * 3].Y;
			array[j * 3].dvaer = colors[j * 3].Color;
			array[j * 3 + 1].dvaep = points[j * 3 + 2].X;
			array[j * 3 + 1].dvaeq = points[j * 3 + 2].Y;
			array[j * 3 + 1].dvaer = colors[j * 3 + 2].Color;
			array[j * 3 + 2].dvaep = points[j * 3 + 1].X;
			array[j * 3 + 2].dvaeq = points[j * 3 + 1].Y;
			array[j * 3 + 2].dvaer = colors[j * 3 + 1].Color;
		}
	}

	/// <summary>
	/// Accumulates face normals for the triangles in one index range into that range's own normals
	/// array, fhppz, which is indexed by vertex. fhppx is the first index and fhppy the number of
	/// indices, so the range covers fhppy / 3 triangles. Because ceihl gives each range a separate
	/// array, parallel calls never add into the same array.
	/// </summary>
	private static void ceihj<T>(eavec range, uint[] indices, T[] vertices) where T : gtans
	{
		int first = range.fhppx;
		int last = first + range.fhppy;
		SharpDX.Vector3[] normals = range.fhppz;
		for (int i = first; i < last; i += 3)
		{
			uint index0 = indices[i];
			uint index1 = indices[i + 1];
			uint index2 = indices[i + 2];
			SharpDX.Vector3 p1 = vertices[(int)index1].wnfbu;
			SharpDX.Vector3 p0 = vertices[(int)index0].wnfbu;
			float edge1X = p1.X - p0.X;
			float edge1Y = p1.Y - p0.Y;
			float edge1Z = p1.Z - p0.Z;
			SharpDX.Vector3 p2 = vertices[(int)index2].wnfbu;
			float edge2X = p2.X - p0.X;
			float edge2Y = p2.Y - p0.Y;
			float edge2Z = p2.Z - p0.Z;
			// A triangle is skipped and adds nothing when either edge's y difference is negative
			// infinity.
			if (!(edge1Y == float.NegativeInfinity) && !(edge2Y == float.NegativeInfinity))
			{
				// edge1 × edge2, the cross product of the two edges leaving vertex p0.
				float normalX = edge1Y * edge2Z - edge1Z * edge2Y;
				float normalY = edge1Z * edge2X - edge1X * edge2Z;
				float normalZ = edge1X * edge2Y - edge1Y * edge2X;
				float lengthSquared = normalX * normalX + normalY * normalY + normalZ * normalZ;
				if (lengthSquared != 0f)
				{
					// Scaling by -1 / |n|² reverses the normal and leaves it with length 1 / |n|:
					// n = (0, 0, 2) becomes (0, 0, -0.5). A degenerate triangle with a zero cross
					// product is added as zero.
					float scale = -1f / lengthSquared;
					normalX *= scale;
					normalY *= scale;
					normalZ *= scale;
				}
				// The same face normal is added to each of its three vertices, so a vertex shared
				// by several triangles sums their contributions.
				normals[(int)index0].X += normalX;
				normals[(int)index0].Y += normalY;
				normals[(int)index0].Z += normalZ;
				normals[(int)index1].X += normalX;
				normals[(int)index1].Y += normalY;
				normals[(int)index1].Z += normalZ;
				normals[(int)index2].X += normalX;
				normals[(int)index2].Y += normalY;
				normals[(int)index2].Z += normalZ;
			}
		}
	}

	/// <summary>
	/// Sets ydeus normals on a grid of rows × columns vertices stored row by row. For each row it
	/// handles the first column, the last column and the second-to-last column, summing neighbor
	/// contributions through ceikm. ceikm gets the vertex index and two neighbor indices and
	/// updates the running x, y and z sums by ref. Each sum is then scaled to unit length, with its
	/// sign flipped when invert is set.
	/// </summary>
	private void ceihk<T>(T[] vertices, int columns, int rows, bool invert) where T : gtans, gtamx
	{
		eavgc<T> state = new eavgc<T>
		{
			ahipu = vertices
		};
		int lastColumn = columns - 1;
		float sign = (invert ? (-1f) : 1f);
		for (int row = 0; row < rows; row++)
		{
			float normalX = 0f;
			float normalY = 0f;
			float normalZ = 0f;
			// The first column has no left neighbor, so it pairs the vertex above with the one to
			// its right, and the one to its right with the one below, each only when that row
			// exists.
			int index = row * columns;
			if (0 < row)
			{
				int neighbor1 = index - columns;
				int neighbor2 = index + 1;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
			}
			if (row < rows - 1)
			{
				int neighbor1 = index + 1;
				int neighbor2 = index + columns;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
			}
			float length = (float)Math.Sqrt(normalX * normalX + normalY * normalY + normalZ * normalZ);
			if (length != 0f)
			{
				float scale = sign / length;
				normalX *= scale;
				normalY *= scale;
				normalZ *= scale;
			}
			state.ahipu[row * columns].ydeus = new SharpDX.Vector3(normalX, normalY, normalZ);
			// The last column mirrors the first and pairs with the vertex to its left instead of
			// its right.
			index = row * columns + lastColumn;
			normalX = 0f;
			normalY = 0f;
			normalZ = 0f;
			if (0 < row)
			{
				int neighbor1 = index - 1;
				int neighbor2 = index - columns;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
			}
			if (row < rows - 1)
			{
				int neighbor1 = index + columns;
				int neighbor2 = index - 1;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
			}
			length = (float)Math.Sqrt(normalX * normalX + normalY * normalY + normalZ * normalZ);
			if (length != 0f)
			{
				float scale = sign / length;
				normalX *= scale;
				normalY *= scale;
				normalZ *= scale;
			}
			state.ahipu[row * columns + lastColumn].ydeus = new SharpDX.Vector3(normalX, normalY, normalZ);
			// lastColumn and index now point at the second-to-last column; lastColumn is
			// restored at the end of the row.
			lastColumn--;
			index--;
			normalX = 0f;
			normalY = 0f;
			normalZ = 0f;
			// The second-to-last column has neighbors on both sides: the top row skips the pairs
			// that reach upward, the last row skips those that reach downward, and middle rows use
			// all four pairs.
			if (row == 0)
			{
				int neighbor1 = index + columns;
				int neighbor2 = index - 1;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
				neighbor2 = neighbor1;
				neighbor1 = index + 1;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
			}
			else if (row < rows - 1)
			{
				int neighbor1 = index - 1;
				int neighbor2 = index - columns;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
				neighbor1 = index - columns;
				neighbor2 = index + 1;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
				neighbor1 = index + columns;
				neighbor2 = index - 1;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
				neighbor1 = index + 1;
				neighbor2 = index + columns;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
			}
			else
			{
				int neighbor1 = index - 1;
				int neighbor2 = index - columns;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
				neighbor1 = index - columns;
				neighbor2 = index + 1;
				gtaqm.ceikm<T>(index, neighbor1, neighbor2, ref normalX, ref normalY, ref normalZ, ref state);
			}
			// A zero sum is left as a zero vector instead of being divided by zero. Otherwise
			// dividing by the length and applying the sign gives length 1: (0, 3, 4) becomes (0,
			// 0.6, 0.8), or its negation when invert is set.
			length = (float)Math.Sqrt(normalX * normalX + normalY * normalY + normalZ * normalZ);
			if (length != 0f)
			{
				float scale = sign / length;
				normalX *= scale;
				normalY *= scale;
				normalZ *= scale;
			}
			state.ahipu[row * columns + lastColumn].ydeus = new SharpDX.Vector3(normalX, normalY, normalZ);
			lastColumn++;
		}
	}

	/// <summary>
	/// Computes smooth normals for an indexed triangle mesh in two parallel phases. hnqcs splits
	/// the triangle count over m_iCoreCount, and each resulting range gets its own Vector3 array
	/// the size of the vertex list. yelde accumulates face normals per range, and then yeldf runs
	/// once per vertex with hqxew as the sign. Memory grows with ranges × vertices.
	/// </summary>
	internal static void ceihl<T>(T[] vertices, uint[] indices, bool invert) where T : gtans, gtamx
	{
		eavgd<T> state = new eavgd<T>
		{
			hqxet = indices,
			hqxeu = vertices
		};
		int vertexCount = state.hqxeu.Length;
		pogrc[] ranges = RenderingEngineBase.hnqcs(state.hqxet.Length / 3, RenderingEngineBase.m_iCoreCount);
		state.hqxev = ranges.Length;
		state.hqxes = new eavec[state.hqxev];
		// Ranges are laid out back to back in index units, with each fhppy equal to dwnua
		// triangles × 3 indices. If the first start is 0 and the split gives 4 and 3 triangles,
		// the ranges cover indices 0–11 and 12–20.
		int start = ranges[0].dwntz;
		for (int i = 0; i < state.hqxev; i++)
		{
			eavec range = default(eavec);
			range.fhppx = start;
			range.fhppy = ranges[i].dwnua * 3;
			range.fhppz = new SharpDX.Vector3[vertexCount];
			state.hqxes[i] = range;
			start += range.fhppy;
		}
		// Parallel.For returns only after every range is done, so the per-range sums are complete
		// before the sign is set and the per-vertex pass starts.
		Parallel.For(0, state.hqxev, state.yelde);
		state.hqxew = (invert ? (-1f) : 1f);
		Parallel.For(0, vertexCount, gtami.bsasj, state.yeldf);
	}

	/// <summary>
	/// Finds the triangle hit by ray and reports it as a grid cell. Triangles come from indices
	/// when they are given, otherwise from consecutive vertices, and ebyfy or ebyfz tests them in
	/// parallel. The workers share upxqp as the nearest distance, upxqq as the hit index, and a
	/// SpinLock in the state. Without a hit, column and row stay -1.
	/// </summary>
	private void ceihm<T>(T[] vertices, uint[] indices, SharpDX.Ray ray, int rowStride, out int column, out int row, out float distance) where T : gtans
	{
		gtaqm.eavge<T> state = new gtaqm.eavge<T>();
		state.upxql = vertices;
		state.upxqm = indices;
		state.upxqn = ray;
		column = -1;
		row = -1;
		distance = float.MaxValue;
		int count = state.upxql.Length;
		if (state.upxqm != null)
		{
			count = state.upxqm.Length;
		}
		int hitColumn = -1;
		int hitRow = -1;
		// Both shared results start at their no-hit values, float.MaxValue and -1, before any
		// worker runs.
		state.upxqp = float.MaxValue;
		state.upxqq = -1;
		state.upxqo = default(SpinLock);
		if (state.upxqm != null)
		{
			Parallel.For(0, count / 3, gtami.bsasj, state.ebyfy);
		}
		else
		{
			Parallel.For(0, count / 3, gtami.bsasj, state.ebyfz);
		}
		// The hit index is split by rowStride into a row and a remainder, and every 6 remainder
		// values form one column: with rowStride 60, index 78 gives row 1, remainder 18 and column
		// 3.
		if (0 <= state.upxqq)
		{
			hitRow = state.upxqq / rowStride;
			hitColumn = (state.upxqq - hitRow * rowStride) / 6;
		}
		distance = state.upxqp;
		column = hitColumn;
		row = hitRow;
	}
}
