/*
 * Trims vertex data before drawing and draws a checkbox and single vertex components in a
 * depth-writing pass. xwzcg and xwzch cut off the leading points, vertices or primitive groups of
 * a component whose X coordinate is past a limit: above it for xwzcg, below it for xwzch. Each
 * replaces the component's arrays with shorter copies, keeping counts, pooled-array flags and
 * parallel index arrays in step, and most paths then call nsotu. xwzcs swaps the depth-stencil,
 * rasterizer, shader and render-target state to draw one component, then puts most of it back. The
 * fcwip component is reused across xwzcq calls, and the constant buffer fcwbi is filled by ceibd.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using System.Buffers;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
	internal partial class gtaqm : RenderingEngineBase, gtast
	{
		#region Methods


		#region Pass1-only

		#region Implementation of gtast

		/// <summary>
		/// Removes the leading run of items whose X coordinate is greater than limit. gtaqe data is
		/// passed to ceibc with false. For gtaqf, the first non-null array among apfmt, apfmk and
		/// apfmm decides the path, and the topology then picks how items are grouped. Any other
		/// type is ignored.
		/// </summary>
		public override void xwzcg(gtanv data, float limit)
		{
			#region Filter-version

			if (data as gtaqe != null)
			{
				ceibc((gtaqe)data, limit, false);
				return;
			}
			gtaqf component = data as gtaqf;
			if (component == null)
			{
				return;
			}

			PrimitiveTopology topology = component.apflr;

			// Scans point by point and stops at the first point with X at or below limit. Example:
			// X values 5, 4, 2, 1 with limit 3 give fci = 2, so the points 2 and 1 are kept.
			if (component.apfmt != null)
			{   // 对多序列 点POINTLIST 线 FASTLINE 处理;
				PointFloat[] compPoints = component.apfmt;
				int compPointCount = compPoints.Length;
				int fci = 0;                   // 序列外部点的 idx
				for (int i = 0; i < compPointCount; i++)
				{
					if (!(compPoints[i].X > limit))
						break;
					else
						fci++;
				}
				// If every point passes the test, numRemPts is 0 and the component gets an empty
				// array, not null.
				int numRemPts = compPointCount - fci;
				component.apfng = numRemPts;
				PointFloat[] remainingCompPts = new PointFloat[numRemPts];
				Array.Copy(compPoints, fci, remainingCompPts, 0, numRemPts);
				component.apfmt = remainingCompPts;

				// The gtaqg index array cmgmq is cut by the same offset so each index stays paired
				// with its point. It must be at least as long as the point array, or Array.Copy
				// throws.
				if (component is gtaqg _specCmp)
				{
					int[] cIdx = _specCmp.cmgmq;
					_specCmp.cmgmq = new int[numRemPts];
					Array.Copy(cIdx, fci, _specCmp.cmgmq, 0, numRemPts);
				}
			}
			else if (component.apfmk != null)
			{
				gtank[] compVertices = component.apfmk;
				int count = compVertices.Length;
				if (topology == PrimitiveTopology.PointList || topology == PrimitiveTopology.LineList || topology == PrimitiveTopology.LineStrip)
				{
					// The result of hnqfp is used as the first kept index. A value of 0 or less
					// leaves the array untouched on this path.
					int firstCompIndexInFrustum = hnqfp<gtank>(compVertices, limit);
					if (0 < firstCompIndexInFrustum)
					{
						if (topology == PrimitiveTopology.LineList)
						{
							// LineList vertices come in pairs, so an odd cut index is moved back
							// by one. This makes the array start on a segment's first vertex.
							// Example: index 5 becomes 4, which keeps the whole segment formed by
							// vertices 4 and 5.
							int em = firstCompIndexInFrustum % 2;		// 仅2线段筛选
							if (1 == em)
							{
								firstCompIndexInFrustum -= 1;
							}
						}
						int numRemVert = count - firstCompIndexInFrustum;
						gtank[] remainingCompVertices = new gtank[numRemVert];
						Array.Copy(compVertices, firstCompIndexInFrustum, remainingCompVertices, 0, numRemVert);
						component.apfmk = remainingCompVertices;
					}
				}
				else if (topology == PrimitiveTopology.TriangleList)
				{
					// Drops whole leading triangles only when all three vertices have iyhni above
					// limit. The first triangle with any vertex at or below limit ends the scan.
					// Example: 9 vertices with only the first triangle fully above limit give fci
					// = 1, leaving the 6 vertices from index 3.
					int total = compVertices.Length;
					int compCount = total / 3;
					int fci = 0;
					for (int i = 0; i < compCount; i++)
					{
						if (!(compVertices[i * 3].iyhni > limit && compVertices[i * 3 + 1].iyhni > limit && compVertices[i * 3 + 2].iyhni > limit))
							break;
						else
							fci++;
					}
					int numRemPts = total - fci * 3;
					gtank[] remainingCompVertices = new gtank[numRemPts];
					Array.Copy(compVertices, fci * 3, remainingCompVertices, 0, numRemPts);
					component.apfmk = remainingCompVertices;
				}
				else if (topology == PrimitiveTopology.TriangleStrip)
				{   
					int firstCompIndexInFrustum = hnqfp<gtank>(compVertices, limit);
					if (-1 == firstCompIndexInFrustum)
					{
						return;
					}
					// A strip needs at least three vertices to form a triangle. If the cut would
					// leave fewer, the data stays as it was and the method returns before apflo
					// and nsotu are updated.
					if (compVertices.Length-firstCompIndexInFrustum < 3)
					{
						return;
					}
					if (0 < firstCompIndexInFrustum)
					{
						int numRemVert = compVertices.Length - firstCompIndexInFrustum;
						gtank[] remainingCompVertices = new gtank[numRemVert];
						Array.Copy(compVertices, firstCompIndexInFrustum, remainingCompVertices, 0, numRemVert);
						component.apfmk = remainingCompVertices;
					}
				}

				// apflo is set to the array length after trimming, including when nothing was cut.
				component.apflo = component.apfmk.Length;
			}
			else if (component.apfmm != null && (topology == PrimitiveTopology.PointList || topology == PrimitiveTopology.LineList || topology == PrimitiveTopology.LineStrip))
			{
				gtanh[] compVertices = component.apfmm;
				// For apfmm the valid count is apfmg rather than the array length, because an
				// array rented from ArrayPool can be longer than the data it holds.
				int vertexCount = component.apfmg;
				int firstCompIndexInFrustum = 0;
				if (topology == PrimitiveTopology.PointList || topology == PrimitiveTopology.LineList || topology == PrimitiveTopology.LineStrip)
				{
					firstCompIndexInFrustum = hnqfp<gtanh>(compVertices, limit);
					if (0 < firstCompIndexInFrustum)
					{
						if (topology == PrimitiveTopology.LineList)
						{
							int em = firstCompIndexInFrustum % 2;		// 仅2线段筛选
							if (1 == em)
							{
								firstCompIndexInFrustum -= 1;
							}
						}
						int numRemVert = vertexCount - firstCompIndexInFrustum;
						// ceihz supplies the destination array and reports through isArrayPoolUsed
						// whether it was rented from the pool. The data is copied before the old
						// array is returned, because a returned array may be handed out again at
						// once.
						gtanh[] remainingCompVertices = ceihz(null, numRemVert, out bool isArrayPoolUsed);
						Array.Copy(compVertices, firstCompIndexInFrustum, remainingCompVertices, 0, numRemVert);
						if (component.apfmi)
						{
							ArrayPool<gtanh>.Shared.Return(component.apfmm, false);
						}
						component.apfmm = remainingCompVertices;
						component.apfmg = numRemVert;
						// apfmi records where the current array came from, so the next trim knows
						// whether to give it back to ArrayPool.
						component.apfmi = isArrayPoolUsed;
					}
				}
			}
			else if (component.apfmm != null && topology == PrimitiveTopology.LineListWithAdjacency)
			{
				gtanh[] compVertices = component.apfmm;
				int vertexCount = component.apfmg;
				// LineListWithAdjacency is handled in groups of four vertices. A group is dropped
				// only if all four dvaep values exceed limit. Example: apfmg = 12 with only the
				// first group fully above limit leaves 8 vertices.
				int total = vertexCount / 4;
				int compCount = 0;
				for (int i = 0; i < total; i++)
				{
					if (!(compVertices[i * 4].dvaep > limit && compVertices[i * 4 + 1].dvaep > limit && compVertices[i * 4 + 2].dvaep > limit && compVertices[i * 4 + 3].dvaep > limit))
						break;
					else
						compCount++;
				}
				int numRemPts = vertexCount - compCount * 4;
				gtanh[] remainingCompVertices = ceihz(null, numRemPts, out bool isArrayPoolUsed);
				Array.Copy(compVertices, compCount * 4, remainingCompVertices, 0, numRemPts);
				if (component.apfmi)
				{
					ArrayPool<gtanh>.Shared.Return(component.apfmm, false);
				}
				component.apfmm = remainingCompVertices;
				component.apfmg = numRemPts;
				component.apfmi = isArrayPoolUsed;
			}
			else if (component.apfmm != null && topology == PrimitiveTopology.TriangleList)
			{
				gtanh[] compVertices = component.apfmm;
				int total = compVertices.Length;
				int compCount = total / 3;
				int fci = 0;
				for (int i = 0; i < compCount; i++)
				{
					if (!(compVertices[i * 3].dvaep > limit && compVertices[i * 3 + 1].dvaep > limit && compVertices[i * 3 + 2].dvaep > limit))
						break;
					else
						fci++;
				}
				int numRemPts = total - fci * 3;

				gtanh[] remainingCompVertices = ceihz(null, numRemPts, out bool isArrayPoolUsed);
				Array.Copy(compVertices, fci * 3, remainingCompVertices, 0, numRemPts);
				if (component.apfmi)
				{
					ArrayPool<gtanh>.Shared.Return(component.apfmm, false);
				}
				component.apfmm = remainingCompVertices;
				component.apfmg = numRemPts;
				component.apfmi = isArrayPoolUsed;
			}
			else if (component.apfmm != null && topology == PrimitiveTopology.TriangleStrip)
			{   
				// This strip path replaces apfmm with a plain new array. It only updates apflo,
				// not apfmg or apfmi.
				gtanh[] compVertices = component.apfmm;
				int firstCompIndexInFrustum = hnqfp<gtanh>(compVertices, limit);
				if (-1 == firstCompIndexInFrustum)
				{
					return;
				}
				if (compVertices.Length - firstCompIndexInFrustum < 3)
				{
					return;
				}
				int numRemVert = compVertices.Length - firstCompIndexInFrustum;
				if (0 < numRemVert)
				{
					gtanh[] remainingCompVertices = new gtanh[numRemVert];
					Array.Copy(compVertices, firstCompIndexInFrustum, remainingCompVertices, 0, numRemVert);
					component.apfmm = remainingCompVertices;
				}
				component.apflo = component.apfmm.Length;
			}
			// Reached after each trimming path that does not return early, so nsotu sees the
			// shortened data.
			component.nsotu();
			#endregion
		}

		/// <summary>
		/// Mirror of xwzcg that removes leading items whose X coordinate is below limit. gtaqe data
		/// goes to ceibc with true. Grouping per topology is the same, using hnqfo in place of
		/// hnqfp.
		/// </summary>
		public override void xwzch(gtanv data, float limit)
		{
			#region Filter-version

			if (data as gtaqe != null)
			{
				ceibc((gtaqe)data, limit, true);
				return;
			}
			gtaqf component = data as gtaqf;
			if (component == null)
			{
				return;
			}


			if (component.apfmt != null)
			{
				PointFloat[] compPoints = component.apfmt;
				int compPointCount = compPoints.Length;
				int fci = 0;
				for (int i = 0; i < compPointCount; i++)
				{
					// Stops at the first point with X at or above limit. Example: X values 1, 2, 5
					// with limit 3 give fci = 2, keeping only the point 5.
					if (!(compPoints[i].X < limit))
						break;
					else
						fci++;
				}
				int numRemPts = compPointCount - fci;
				component.apfng = numRemPts;
				PointFloat[] remainingCompPts = new PointFloat[numRemPts];
				Array.Copy(compPoints, fci, remainingCompPts, 0, numRemPts);
				component.apfmt = remainingCompPts;

				if (component is gtaqg _specCmp)
				{
					int[] cIdx = _specCmp.cmgmq;
					_specCmp.cmgmq = new int[numRemPts];
					Array.Copy(cIdx, fci, _specCmp.cmgmq, 0, numRemPts);
				}
			}
			else if (component.apfmk != null)
			{
				gtank[] compVertices = component.apfmk;
				int count = compVertices.Length;
				if (component.apflr == PrimitiveTopology.PointList || component.apflr == PrimitiveTopology.LineList || component.apflr == PrimitiveTopology.LineStrip)
				{
					// As in xwzcg, a result of 0 or less leaves the vertices unchanged.
					int firstCompIndexInFrustum = hnqfo<gtank>(compVertices, limit);
					if (0 < firstCompIndexInFrustum)
					{
						if (component.apflr == PrimitiveTopology.LineList)
						{
							int em = firstCompIndexInFrustum % 2;		// 仅2线段筛选
							if (1 == em)
							{
								firstCompIndexInFrustum -= 1;
							}
						}
						int numRemVert = count - firstCompIndexInFrustum;
						component.apfmk = new gtank[numRemVert];
						Array.Copy(compVertices, firstCompIndexInFrustum, component.apfmk, 0, numRemVert);
					}
				}
				else if (component.apflr == PrimitiveTopology.TriangleList)
				{
					int total = compVertices.Length;
					int triangleCount = total / 3;
					int compCount = 0;
					for (int i = 0; i < triangleCount; i++)
					{
						if (!(compVertices[i * 3].iyhni < limit && compVertices[i * 3 + 1].iyhni < limit && compVertices[i * 3 + 2].iyhni < limit))
							break;
						else
							compCount++;
					}
					int numRemPts = total - compCount * 3;
					component.apfmk = new gtank[numRemPts];
					Array.Copy(compVertices, compCount * 3, component.apfmk, 0, numRemPts);
				}
				component.apflo = component.apfmk.Length;
			}
			else if (component.apfmm != null)
			{
				gtanh[] compVertices = component.apfmm;
				int vertexCount = component.apfmg;
				int firstCompIndexInFrustum = 0;
				if (component.apflr == PrimitiveTopology.PointList || component.apflr == PrimitiveTopology.LineList || component.apflr == PrimitiveTopology.LineStrip)
				{
					firstCompIndexInFrustum = hnqfo<gtanh>(compVertices, limit);

					// Here the odd-index adjustment runs before the positive check. A result of -1
					// gives -1 % 2 = -1 in C#, so it becomes -2 and the 0 < test below then skips
					// the copy.
					if (component.apflr == PrimitiveTopology.LineList)
					{   // 仅2线段筛选
						int em = firstCompIndexInFrustum % 2;
						if (0 != em)
						{
							firstCompIndexInFrustum -= 1;
						}
					}
					if (0 < firstCompIndexInFrustum)
					{
						int numRemVert = vertexCount - firstCompIndexInFrustum;
						gtanh[] remainingCompVertices = ceihz(null, numRemVert, out bool isArrayPoolUsed);
						Array.Copy(compVertices, firstCompIndexInFrustum, remainingCompVertices, 0, numRemVert);
						if (component.apfmi)
						{
							ArrayPool<gtanh>.Shared.Return(component.apfmm, false);
						}
						component.apfmm = remainingCompVertices;
						component.apfmg = numRemVert;
						component.apfmi = isArrayPoolUsed;
					}
				}
				else if (component.apflr == PrimitiveTopology.TriangleList)
					{
						int total = vertexCount / 3;
						int compCount = 0;
						for (int i = 0; i < total; i++)
						{
							if (!(compVertices[i * 3].dvaep < limit && compVertices[i * 3 + 1].dvaep < limit && compVertices[i * 3 + 2].dvaep < limit))
								break;
							else
								compCount++;
						}
						int numRemPts = vertexCount - compCount * 3;
						gtanh[] remainingCompVertices = ceihz(null, numRemPts, out bool isArrayPoolUsed);
						Array.Copy(compVertices, compCount * 3, remainingCompVertices, 0, numRemPts);
						if (component.apfmi)
						{
							ArrayPool<gtanh>.Shared.Return(component.apfmm, false);
						}
						component.apfmm = remainingCompVertices;
						component.apfmg = numRemPts;
						component.apfmi = isArrayPoolUsed;
					}
					else if (component.apflr == PrimitiveTopology.LineListWithAdjacency)
					{
						// Groups of four vertices, as in xwzcg, but a group is dropped when all
						// four dvaep values are below limit.
						int total = vertexCount / 4;
						int compCount = 0;
						for (int i = 0; i < total; i++)
						{
							if (!(compVertices[i * 4].dvaep < limit && compVertices[i * 4 + 1].dvaep < limit && compVertices[i * 4 + 2].dvaep < limit && compVertices[i * 4 + 3].dvaep < limit))
								break;
							else
								compCount++;
						}
						int numRemPts = vertexCount - compCount * 4;
						gtanh[] remainingCompVertices = ceihz(null, numRemPts, out bool isArrayPoolUsed);
						Array.Copy(compVertices, compCount * 4, remainingCompVertices, 0, numRemPts);
						if (component.apfmi)
						{
							ArrayPool<gtanh>.Shared.Return(component.apfmm, false);
						}
						component.apfmm = remainingCompVertices;
						component.apfmg = numRemPts;
						component.apfmi = isArrayPoolUsed;
					}
					else if (component.apflr == PrimitiveTopology.TriangleStrip)
					{
						int stripStart = hnqfo<gtanh>(compVertices, limit);
						if (-1 == stripStart)
						{
							return;
						}
						// Fewer than three remaining strip vertices cannot form a triangle, so the
						// method returns without trimming and without calling nsotu.
						if (compVertices.Length - stripStart < 3)
						{
							return;
						}
						int numRemVert = compVertices.Length - stripStart;
						if (0 < numRemVert)
						{
							gtanh[] remainingCompVertices = new gtanh[numRemVert];
							Array.Copy(compVertices, stripStart, remainingCompVertices, 0, numRemVert);
							component.apfmm = remainingCompVertices;
						}
					}
			}
			else if (component.apfmp != null)
			{
				// Reached only when apfmt, apfmk and apfmm are all null and apfmp is set. That
				// layout is rejected with an exception.
				throw new Exception(gtbbp.ljpln(23678));
			}

			component.nsotu();
			#endregion
		}
		#endregion

		#endregion


		#region 通用方法

		#region Implementation of gtast

		public override void xwzci()
		{
		}

		public override void xwzcj()
		{
		}

		/// <summary>
		/// Reads the current depth-stencil description first so its settings carry into the
		/// replacement. The new state is built by ceifl with eavea.bxuwc and bound with stencil
		/// reference 0, and fcway becomes the only render target.
		/// </summary>
		public override void xwzck()
		{
			#region Get current state
			DepthStencilStateDescription defaultStateDesc = default;
			if (fcwbg != null)
			{
				defaultStateDesc = fcwbg.Description;
			}
			#endregion

			hnqcv(ref fcwbg);
			fcwbg = ceifl(eavea.bxuwc, defaultStateDesc);
			fcwax.OutputMerger.SetDepthStencilState(fcwbg, 0);
			fcwax.OutputMerger.SetRenderTargets(fcway);
		}

		public override void xwzcm(ref object resource)
		{
			// Delegates the release entirely to gtanv.cfdul.
			gtanv.cfdul(ref resource);
		}

		public override void xwzcl(ref object resource)
		{
			// A resource that is not IDisposable becomes null here. Because hnqcv receives a
			// reference to the local variable, the caller's reference is not cleared by this call.
			IDisposable disposable = resource as IDisposable;
			hnqcv(ref disposable);
		}

		public override void xwzcn(object resource)
		{
			// Only gtaqr resources are acted on, through dfblu(false). Anything else, including
			// null, is ignored.
			if (resource is gtaqr shaderResource)
			{
				shaderResource.dfblu(false);
			}
		}

		public override void xwzco(ref gtaoi resource)
		{
			// Disposes and nulls the caller's reference. A null reference is left alone.
			if (resource != null)
			{
				resource.Dispose();
				resource = null;
			}
		}

		/// <summary>
		/// After the base call, disposes any of fcwir, fcwis and fcwiq whose apfkh equals
		/// seriesIndex. fcwiu is entered with the Enter(ref bool)/Exit pattern, and fcwke stays
		/// true while the work runs, so a nested call made during disposal skips this block.
		/// Negative indexes only reach the base call.
		/// </summary>
		public override void xwzco(int seriesIndex)
		{
			base.xwzco(seriesIndex);
			if (0 <= seriesIndex && !fcwke)
			{
				bool lockTaken = false;
				fcwiu.Enter(ref lockTaken);
				fcwke = true;
				try
				{
					if ((fcwir != null) && fcwir.apfkh == seriesIndex)
					{
						fcwir.Dispose();
						fcwir = null;
					}
					if ((fcwis != null) && fcwis.apfkh == seriesIndex)
					{
						fcwis.Dispose();
						fcwis = null;
					}

					if ((fcwiq != null) && fcwiq.apfkh == seriesIndex)
					{
						fcwiq.Dispose();
						fcwiq = null;
					}
				}
				finally
				{
					// fcwke is cleared in finally so a throwing Dispose does not block later
					// calls, and Exit runs only if the lock was actually taken.
					fcwke = false;
					if (lockTaken)
					{   // 取消线程同步
						fcwiu.Exit(false);
					}
				}
				
			}
		}

		public override void xwzcp(ref object resource)
		{
			IDisposable disposable = resource as IDisposable;
			hnqcv(ref disposable);
		}

		public override void xwzcq(int left, int top, int boxSize, int borderWidth, bool isChecked, ColorRD boxColor, ColorRD checkColor, CheckmarkStyle style)
		{
            #region Get vertices

            // Without the device object fcwbx nothing is built or drawn.
            if (fcwbx == null)
			{   // 先gpu初始化
				return;
			}
            // The border is four bars of two triangles each, 4 × 2 × 3 = 24 vertices. The check
            // mark adds four triangles, 12 vertices, so a checked box needs 36.
            int boxVertexCount = 24;	// 正方形顶点数目
            int checkVertexCount = 12;	// 勾上顶点数量
			int vertexCount = boxVertexCount;
			if (isChecked)
				vertexCount += checkVertexCount;

			float x = left;
			float y = top;
			float size = boxSize;
			float border = borderWidth;
			#region Set up vertex-array

			gtanh[] array;
			if (this.fcwip == null)
			{
				array = new gtanh[vertexCount];
			}
			else
			{
				// The previous vertex array is reused when it is large enough. A checked box (36)
				// after an unchecked one (24) therefore forces a new array the first time.
				if (fcwip.apfmm.Length < vertexCount)
				{   // 数量不够一个正方形大小
					array = new gtanh[vertexCount];
				}
				else
				{
					array = fcwip.apfmm;
				}
			}
			
            int idx = 0;
            int boxArgb = boxColor.ivhfw();
			int checkArgb = checkColor.ivhfw();
			// Only colors are written in this loop; positions follow bar by bar. Example: left 10,
			// top 20, size 16, border 2 give a top bar over y 20 to 22 and a bottom bar over y 34
			// to 36. The side bars span y 22 to 34, at x 10 to 12 on the left and x 24 to 26 on
			// the right.
			for (int n = 0; n < boxVertexCount; n++)
			{   
				array[idx + n].dvaer = boxArgb;
			}
			array[idx].dvaep = x;
			array[idx++].dvaeq = y;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + border;

			array[idx].dvaep = x;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x;
			array[idx++].dvaeq = y;

			array[idx].dvaep = x;
			array[idx++].dvaeq = y + size - border;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + size;
			array[idx].dvaep = x;
			array[idx++].dvaeq = y + size;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + size - border;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + size;
			array[idx].dvaep = x;
			array[idx++].dvaeq = y + size - border;

			array[idx].dvaep = x;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x + border;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x;
			array[idx++].dvaeq = y + size - border;
			array[idx].dvaep = x + border;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x + border;
			array[idx++].dvaeq = y + size - border;
			array[idx].dvaep = x;
			array[idx++].dvaeq = y + size - border;

			array[idx].dvaep = x + size - border;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x + size - border;
			array[idx++].dvaeq = y + size - border;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + border;
			array[idx].dvaep = x + size;
			array[idx++].dvaeq = y + size - border;
			array[idx].dvaep = x + size - border;
			array[idx++].dvaeq = y + size - border;

			if (isChecked)
			{
				for (int m = 0; m < checkVertexCount; m++)
				{
					array[idx + m].dvaer = checkArgb;
				}
				// Check-mark coordinates are fractions of size measured from the box corner, so
				// the mark scales with the box. Any style other than the three cases leaves those
				// 12 positions as they already were in the array, zero for a new one.
				switch (style)
				{
					case CheckmarkStyle.Thin:
						array[idx].dvaep = x + size * 0.15f;
						array[idx++].dvaeq = y + size * 0.35f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.65f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.15f;
						array[idx++].dvaeq = y + size * 0.35f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.15f;
						array[idx++].dvaeq = y + size * 0.55f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.65f;
						array[idx].dvaep = x + size * 0.85f;
						array[idx++].dvaeq = y + size * 0.2f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.85f;
						array[idx++].dvaeq = y + size * 0.2f;
						array[idx].dvaep = x + size * 0.85f;
						array[idx++].dvaeq = y + size * 0.4f;
						break;
					case CheckmarkStyle.Thick:
						array[idx].dvaep = x + size * 0.15f;
						array[idx++].dvaeq = y + size * 0.25f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.55f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.15f;
						array[idx++].dvaeq = y + size * 0.25f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.15f;
						array[idx++].dvaeq = y + size * 0.55f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.55f;
						array[idx].dvaep = x + size * 0.85f;
						array[idx++].dvaeq = y + size * 0.1f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.45f;
						array[idx++].dvaeq = y + size * 0.85f;
						array[idx].dvaep = x + size * 0.85f;
						array[idx++].dvaeq = y + size * 0.1f;
						array[idx].dvaep = x + size * 0.85f;
						array[idx++].dvaeq = y + size * 0.4f;
						break;
					case CheckmarkStyle.XMark:
						array[idx].dvaep = x + size * 0.093f;
						array[idx++].dvaeq = y + size * 0.207f;
						array[idx].dvaep = x + size * 0.207f;
						array[idx++].dvaeq = y + size * 0.093f;
						array[idx].dvaep = x + size * 0.907f;
						array[idx++].dvaeq = y + size * 0.793f;
						array[idx].dvaep = x + size * 0.093f;
						array[idx++].dvaeq = y + size * 0.207f;
						array[idx].dvaep = x + size * 0.907f;
						array[idx++].dvaeq = y + size * 0.793f;
						array[idx].dvaep = x + size * 0.793f;
						array[idx++].dvaeq = y + size * 0.907f;
						array[idx].dvaep = x + size * 0.207f;
						array[idx++].dvaeq = y + size * 0.907f;
						array[idx].dvaep = x + size * 0.093f;
						array[idx++].dvaeq = y + size * 0.793f;
						array[idx].dvaep = x + size * 0.793f;
						array[idx++].dvaeq = y + size * 0.093f;
						array[idx].dvaep = x + size * 0.207f;
						array[idx++].dvaeq = y + size * 0.907f;
						array[idx].dvaep = x + size * 0.793f;
						array[idx++].dvaeq = y + size * 0.093f;
						array[idx].dvaep = x + size * 0.907f;
						array[idx++].dvaeq = y + size * 0.207f;
						break;
				}
			}

			#endregion
			
			#region Select/update vertex-array
			// The first call creates fcwip as a TriangleList component with apflp 12 and mapping
			// yffdo. Later calls only swap in the array and set wscaf.
			if (fcwip == null)
			{   // 首次关联
				fcwip = new gtaqf(this);
				fcwip.apflr = PrimitiveTopology.TriangleList;
				fcwip.apfmm = array;
				fcwip.apflp = 12;
				fcwip.apfmj = gtaqf.okowx.yffdo;
			}
			else
			{
				fcwip.apfmm = array;
				fcwip.wscaf = true;
			}

			fcwip.apfmg = vertexCount;
			fcwip.apflo = vertexCount;
			// The array is never rented from ArrayPool, so apfmi is false. This stops a later trim
			// from returning it to the pool.
			fcwip.apfmi = false;

			#endregion

			xwzdk(fcwip);
			#endregion
		}

		public override bool xwzcr(gtanv data)
		{
			gtaqf component = data as gtaqf;
			// True only for a gtaqf whose apfmp array exists and is non-empty.
			return component != null && component.apfmp != null && component.apfmp.Length > 0;
		}

		public override void xwzcs(gtanv element)
		{
			if (element == null)
			{
				return;
			}
			gtaqd vertexData = element as gtaqd;
			if (vertexData == null)
			{
				return;
			}
			#region Check MSAA level change? & prepare ds
			
			// The depth resources are rebuilt through ceifj when fcwhh is missing or its width or
			// height no longer matches fcwcb.
			if (fcwhh == null || fcwcb.Description.Width != fcwhh.Description.Width || fcwcb.Description.Height != fcwhh.Description.Height)
			{
				ceifj();
			}
			#endregion

			#region Update current DS
			DepthStencilStateDescription dsDesc = default;
			if (fcwbg != null)
			{
				dsDesc = fcwbg.Description;
			}
			// Depth writing is forced on for this draw. The modified description is built into a
			// new state with eavea.bxuvz, replacing fcwbg.
			if (dsDesc.DepthWriteMask != DepthWriteMask.All)
			{
				dsDesc.DepthWriteMask = DepthWriteMask.All;
			}

			hnqcv(ref fcwbg);
			fcwbg = ceifl(eavea.bxuvz, dsDesc);
			#endregion

			#region GPU 数据缓冲区 填充
			if (vertexData.apflq == null || vertexData.apflq.IsDisposed)
			{
				vertexData.nuofq();
			}
			if (fcwcx)
			{   
				ceibn();
			}

			// fcwjf and fcwjg cache what the input assembler holds, so topology and input layout
			// are only set when they change.
			if (fcwjf != vertexData.apflr)
			{   //  引用更改
				fcwax.InputAssembler.PrimitiveTopology = vertexData.apflr;
				fcwjf = vertexData.apflr;
			}
			if (fcwjg != vertexData.apflq)
			{   // 缓存更改
				fcwax.InputAssembler.InputLayout = vertexData.apflq;
				fcwjg = vertexData.apflq;
			}

			gtaqf component = element as gtaqf;
			int si = -1;
			gtaqf.okowx mapping = gtaqf.okowx.yffdo;	// 顶点的映射模式

			if (component != null)
			{
				si = component.apfkh;
				mapping = component.apfmj;
			}

			PointFloat offset;
			// Only line topologies get the fcwat offset. Every other topology uses a zero offset.
			if (vertexData.apflr == PrimitiveTopology.LineList || vertexData.apflr == PrimitiveTopology.LineStrip)
			{
				offset = fcwat;
			}
			else
			{
				offset = new PointFloat();
			}

			float shaderFactor = 1;
            PixelShader previousPixelShader = null;
			// A component with a series index uses vertex shader fcwdp and takes its shader factor
			// from the series' krvev. Otherwise fcwdi is used with factor 1. Either shader being
			// null throws.
			if (si >= 0)
			{
				if (fcwdp == null)
				{   // gpu 初始化失败 ，当前顶点着色器无效
					throw new Exception(gtbbp.ljpln(25086));
				}
				if (fcwjj != fcwdp)
				{   // 引用着色器
					fcwax.VertexShader.Set(fcwdp);
					fcwjj = fcwdp;
				}
				shaderFactor = (fcvvv.dujux(si) as gtaqr).krvev;
				previousPixelShader = fcwjk;
			}
			else
			{
				if (fcwdi == null)
				{
					throw new Exception(gtbbp.ljpln(25086));
				}

				if (fcwjj != fcwdi)
				{
					fcwax.VertexShader.Set(fcwdi);
					fcwjj = fcwdi;
				}
				previousPixelShader = fcwjk;
			}
			// The pixel shader is unbound for this draw. The previous one is kept in
			// previousPixelShader and rebound at the end.
			fcwax.PixelShader.Set(null);
			fcwjk = null;	// 当前像素着色器

			ceieh(vertexData, true);	// 填充VBuff 顶点数组（数量 类型）

			#endregion

			// Returns before the restore steps at the end, so the depth-stencil state built above
			// stays bound and the pixel shader stays unset.
			if (vertexData.apflo == 0)
			{   // 顶点数量为0
				return;
			}

			// A zero apflp or a zero mapping mode is rejected with an exception.
			if (vertexData.apflp == 0 || mapping == 0)
			{   // 线宽或映射方式为0
				throw new Exception(gtbbp.ljpln(25410));
			}

			#region 顶点索引
			if (component != null)
			{
				ceiar(component, true);
			}

			// Culling is turned off by rebuilding the rasterizer state from fcwbn. The original
			// mode is saved so the same rebuild can restore it after drawing.
			CullMode defaultCullMode = fcwbn.CullMode;
			if (defaultCullMode != CullMode.None)
			{
				fcwbn.CullMode = CullMode.None;
				hnqcv(ref fcwbm);
				fcwbm = new RasterizerState(fcwbx, fcwbn);
				fcwax.Rasterizer.State = fcwbm;
			}

			// fcwhi is bound alone with stencil reference 1 for the draw. The end of the method
			// binds fcwhi together with fcway.
			fcwax.OutputMerger.SetRenderTargets(fcwhi);
			fcwax.OutputMerger.SetDepthStencilState(fcwbg, 1);
			#endregion

			#region 着色器处理
			bool flag = false;	// 只是用到设置初始值
			#region 色彩选择
			// gtaqe data passes its own line settings to ceibe. Other data first clears any bound
			// geometry shader and uses fixed defaults.
			if (element as gtaqe != null)
			{
				gtaqe lineComponent = (gtaqe)element;
				ceibe(shaderFactor, offset, flag, vertexData.apflo, lineComponent.apfjw, (int)lineComponent.apfmb, lineComponent.apfmc, false, lineComponent.apfme, lineComponent.apflr == PrimitiveTopology.LineList, lineComponent.apfjx,
					true, 0, default);
			}
			else
			{
				if (fcwjl != null)
				{
					fcwax.GeometryShader.Set(null);
					fcwjl = null;
				}

				ceibe(shaderFactor, offset, false, vertexData.apflo, -1, 0, 1, false, false, false, 1f, true, 0, default);
			} 
			#endregion

			// A GPU index buffer takes priority and is drawn with 32-bit indices and apfnf as the
			// index count. gtaqe data without one is drawn by ceibu, and anything else draws apflo
			// vertices directly.
			if (component != null && component.apfna != null)
			{   // gpu索引缓冲区
				fcwax.InputAssembler.SetIndexBuffer(component.apfna, SharpDX.DXGI.Format.R32_UInt, 0);
				fcwax.DrawIndexed(component.apfnf, 0, 0);
			}
			else if (element as gtaqe != null)
			{
				ceibu((gtaqe)element);
			}
			else
			{

				fcwax.Draw(vertexData.apflo, 0);

            }

            #endregion

            #region Restore current DS
            // The depth-stencil state is rebuilt from its current description with eavea.bxuwb and
            // bound again with reference 1.
            dsDesc = fcwbg.Description;
			hnqcv(ref fcwbg);
			fcwbg = ceifl(eavea.bxuwb, dsDesc);
			fcwax.OutputMerger.SetDepthStencilState(fcwbg, 1);
			#endregion

			fcwax.OutputMerger.SetRenderTargets(fcwhi, fcway);

			if (defaultCullMode != CullMode.None)
			{
				fcwbn.CullMode = defaultCullMode;
				hnqcv(ref fcwbm);
				fcwbm = new RasterizerState(fcwbx, fcwbn);
				fcwax.Rasterizer.State = fcwbm;
			}
			fcwax.PixelShader.Set(previousPixelShader);
			fcwjk = previousPixelShader;
			if (flag && fcwjl != null)
			{
				fcwax.GeometryShader.Set(null);
				fcwjl = null;
			}
		}

		public override bool ZoomRectEnabled
		{
			set
			{
				// The setter only stores the value; nothing is redrawn here.
				m_ZoomRectEnabled = value;
			}
		}

		#endregion  General methods
		#endregion


		#region //////////////////Helper-methods//////////////////

		/// <summary>
		/// 设置 mvp矩阵
		/// </summary>
		private void ceibd()
		{
			// The constant buffer is created by ceibg when it is missing or disposed, before any
			// upload.
			if (fcwbi == null || fcwbi.IsDisposed)
			{
				ceibg();
			}

			gtamk constants = default;
			constants.mgxod = fcvvr;
			constants.mgxof = fcvvu;
			constants.mgxoe = fcwht * fcvvr;
			// Holds the reciprocal of the back-buffer size. Example: 1920 × 1080 gives (1/1920,
			// 1/1080), about (0.00052, 0.00093).
			constants.mgxoh = new Vector2(1 / (float)m_iBackBufferW,
				1 / (float)m_iBackBufferH);

			// The same buffer goes to slot 0 of the vertex and pixel shaders. It is bound to the
			// geometry shader stage only when fcweo or fcwep exists.
			fcwax.UpdateSubresource(ref constants, fcwbi, 0, 0, 0, null);
			fcwax.VertexShader.SetConstantBuffer(0, fcwbi);
			fcwax.PixelShader.SetConstantBuffer(0, fcwbi);

			if (fcweo != null || fcwep != null)
			{
				fcwax.GeometryShader.SetConstantBuffer(0, fcwbi);
			}
		}


		#endregion		// Helper-methods

		#endregion
	}
}
