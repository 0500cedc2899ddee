/*
 * Merges lists of DrawData11 geometry into one object and builds simple box, sphere and cylinder
 * meshes for the Direct3D 11 engine. CombineDrawData takes the first non-empty item as the target
 * and grows its vertex and index arrays to the summed counts. It then appends each remaining
 * item's vertices, with indices re-based by CopyIndexBuffer, and disposes the merged items when
 * disposeOldDDs is set. An instanced path concatenates only per-instance positions and colours.
 * The line-series overload runs the first item through ShiftDataX before delegating to the general
 * combine, and the remaining methods clone meshes or expand indexed triangle lists.
 */
using SharpDX;
using SharpDX.Direct3D;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 :
		RenderingEngine.RenderingEngineBase,
        RenderingDefinitions.IDebugRE
	{
		#region ========== Combining DrawData objects in RenderingEngine implementation ==========

		/// <summary>
		/// Returns null for a null or empty list. With disposeOldDDs true the caller hands over
		/// ownership: the result is one of the input objects, the other merged inputs are disposed
		/// and the list is cleared. With false the target is a copy, and the others are only read
		/// from.
		/// </summary>
		public override ElvaRo.RenderingEngine.DrawData CombineDrawData(List<ElvaRo.RenderingEngine.DrawData> listData, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
		{
			if (listData == null || listData.Count == 0)
				return null;

			// For a single item nothing is merged. A non-DrawData11 item throws here, while in the
			// multi-item loop below such items are silently skipped because the cast yields null.
			if (listData.Count == 1)
			{
				if (listData[0] == null)
					return null;

				DrawData11 d11 = listData[0] as DrawData11;

				if (d11 == null)
					throw new ArgumentException("Invalid object given for CombineDrawData. Not of DrawData11 type.");

				// Clearing the list stops the caller from keeping a second reference to the object
				// that is now the result.
				if (disposeOldDDs)
					listData.Clear();

				else
					d11 = d11.Copy();

				return d11;
			}

			// Holds every non-empty item after the target; these supply the data to append and are
			// disposed at the end when disposeOldDDs is set.
			List<DrawData11> DisposeChain = new List<DrawData11>(listData.Count - 1);
			DrawData11 Comb = null;

			DrawData11 d;
			// These running totals become the final array sizes, so the later Array.Resize calls
			// happen once instead of once per item.
			int iVertCount = 0;
			int iIndexCount = 0;
			int iInstanceCount = 0;
			int i, j;
			for (i = 0, j = listData.Count; i < j; i++)
			{
				d = listData[i] as DrawData11;
				if (d != null)
				{
					// Items with a zero BufferLength contribute nothing and are disposed straight
					// away (when allowed), so they never reach DisposeChain.
					int l = d.BufferLength;

					if (l != 0)
					{
						if (Comb == null)
						{
							if (disposeOldDDs)
								Comb = d;
							else
								Comb = d.Copy();
						}
						else
							DisposeChain.Add(d);

						iVertCount += l;
						// For mitered thick polylines drawn without geometry-shader lines, each
						// item past list position 0 reserves 6 extra vertices and 6 extra indices
						// for the joint built later. Example: three 10-vertex items give 10 + 16 +
						// 16 = 42 vertex slots.
						if (!m_bGSLineRendering & isMiteredThickPolyLine && i != 0)// LINEDETAILS
							iVertCount += 6;

						if (d.Index != null)
						{
							iIndexCount += d.Index.Length;
							if (!m_bGSLineRendering & isMiteredThickPolyLine && i != 0)
								iIndexCount += 6;

							d.IndexDataDirty = true;
						}

						iInstanceCount += d.InstanceCount;
					}
					else
					{
						if (disposeOldDDs)
							d.Dispose();
					}
				}
			}

			if (disposeOldDDs)
				listData.Clear();

			// Only the local reference is dropped; the caller's list object itself is untouched
			// beyond the Clear above.
			listData = null;

			// Nothing to combine
			if (Comb == null)
				return null;

			// Pick up only Instance2DPos buffer if counted. Else pick up the data itself and re-arrange.
			if (0 < iInstanceCount && Comb.Instance2DPos != null && Comb.Instance2DPos.Length != 0)
			{
				// When instances are counted and the target carries instance positions, only
				// per-instance data is concatenated and the tails' vertex arrays are not appended.
				ColoredDrawData11 drawData11Instance = Comb as ColoredDrawData11;

				if (Comb.Instance2DPos != null)
					Array.Resize<RenderingDefinitions.PointFloat>(ref (Comb.Instance2DPos), iInstanceCount);

				if (drawData11Instance != null)
					drawData11Instance.ResizeColors(iInstanceCount);

				// Tail instances are written after the target's own. Example: target 4, tails 3
				// and 5 give arrays of 12, with tails copied to slots 4–6 and 7–11.
				int iDstInstanceCount = Comb.InstanceCount;
				int iInstances;

				foreach (DrawData11 CombTail in DisposeChain)
				{
					iInstances = CombTail.InstanceCount;

					if (0 < iInstances)
					{
						Array.Copy(CombTail.Instance2DPos, 0, Comb.Instance2DPos, iDstInstanceCount, iInstances);

						ColoredDrawData11 tailInstance = CombTail as ColoredDrawData11;

						// Colours go into the target's colour array at the same offset as the
						// positions, keeping positions and colours paired by index.
						if (tailInstance != null)
							Array.Copy(tailInstance.Colors, 0, drawData11Instance.Colors, iDstInstanceCount, iInstances);

						iDstInstanceCount += iInstances;
					}

					if (disposeOldDDs)
						CombTail.Dispose();
				}

				Comb.InstanceCount = iInstanceCount;

				Comb.InstanceDataDirty = true;
				Comb.MarkVertexDataDirty();

				DisposeChain.Clear();

				return Comb;
			}


			try
			{
				int cVertices, iDstVertice;
				int iIndVerticeCount = 0;
				// Write position in the target's index array; it starts after the target's own
				// indices and advances as each tail's indices are appended.
				if (Comb.Index != null)
					iIndVerticeCount = Comb.Index.Length;

				// The vertex format is chosen from the first non-null array on the target, in the
				// order TV2, V2CI, V3NCI, V3NV, V3CI. Every tail must have that same array
				// non-null, since its Length is read directly.
				if (Comb.TV2 != null)
				{
					// Array.Resize keeps the target's existing vertices, so appending starts at
					// its old length.
					iDstVertice = Comb.TV2.Length;

					Array.Resize<TextureVector2>(ref (Comb.TV2), iVertCount);
					if (Comb.Index != null)
						Array.Resize<uint>(ref (Comb.Index), iIndexCount);

					foreach (DrawData11 CombTail in DisposeChain)
					{
						cVertices = CombTail.TV2.Length;
						Array.Copy(CombTail.TV2, 0, Comb.TV2, iDstVertice, cVertices);
						// Called before iDstVertice advances so the tail's indices are offset by
						// the slot where its vertices were just placed.
						CopyIndexBuffer(Comb, ref iIndVerticeCount, iDstVertice, CombTail);
						iDstVertice += cVertices;
					}

					// VertexCount comes from the resized array, i.e. the summed total including
					// any reserved joint slots.
					Comb.VertexCount = Comb.TV2.Length;
					Comb.VertexStride = 20;
					Comb.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.TV2;
				}
				else if (Comb.V2CI != null)
				{
					iDstVertice = Comb.V2CI.Length;

					Array.Resize<Vector2ColorInt>(ref (Comb.V2CI), iVertCount);
					if (Comb.Index != null)
						Array.Resize<uint>(ref (Comb.Index), iIndexCount);

					foreach (DrawData11 CombTail in DisposeChain)
					{
						if (!m_bGSLineRendering)
						{
                            if (isMiteredThickPolyLine)// LINEDETAILS
                            {
                                // Up and Down are the last two vertices already written, the end
                                // of the previous segment; Up2 and Down2 are the tail's vertices 0
                                // and 2.
                                Vector2ColorInt Up = Comb.V2CI[iDstVertice - 1];
                                Vector2ColorInt Down = Comb.V2CI[iDstVertice - 2];

                                Vector2ColorInt mid1 = new Vector2ColorInt();
                                // mid1 is the midpoint of the previous end pair. Example: Up (4,
                                // 2) and Down (4, 0) give (4, 1).
                                mid1.X = (Up.X + Down.X) / 2;
                                mid1.Y = (Up.Y + Down.Y) / 2;
                                mid1.Color = Up.Color;

                                Vector2ColorInt Up2 = CombTail.V2CI[0];
                                Vector2ColorInt Down2 = CombTail.V2CI[2];

                                // Two groups of three joint vertices, (Down, Up2, mid1) and (mid1,
                                // Down2, Up), bridge the gap between the previous segment's end
                                // and the tail's start.
                                Comb.V2CI[iDstVertice] = Down;
                                Comb.V2CI[iDstVertice + 1] = Up2;
                                Comb.V2CI[iDstVertice + 2] = mid1;

                                Comb.V2CI[iDstVertice + 3] = mid1;
                                Comb.V2CI[iDstVertice + 4] = Down2;
                                Comb.V2CI[iDstVertice + 5] = Up;

                                if (Comb.Index != null)
                                {
                                    // Joint indices go to the next free index slot and point at
                                    // the six joint vertices; the index position then moves past
                                    // them.
                                    Comb.Index[iIndVerticeCount] = (UInt32)iDstVertice;
                                    Comb.Index[iIndVerticeCount + 1] = (UInt32)iDstVertice + 1;
                                    Comb.Index[iIndVerticeCount + 2] = (UInt32)iDstVertice + 2;

                                    Comb.Index[iIndVerticeCount + 3] = (UInt32)iDstVertice + 3;
                                    Comb.Index[iIndVerticeCount + 4] = (UInt32)iDstVertice + 4;
                                    Comb.Index[iIndVerticeCount + 5] = (UInt32)iDstVertice + 5;
                                    iIndVerticeCount += 6;
                                }

                                // Skips past the joint so the tail's own vertices follow it; this
                                // consumes the 6 slots reserved in the counting loop.
                                iDstVertice += 6;
                            }
                        }

						cVertices = CombTail.V2CI.Length;
						Array.Copy(CombTail.V2CI, 0, Comb.V2CI, iDstVertice, cVertices);
						CopyIndexBuffer(Comb, ref iIndVerticeCount, iDstVertice, CombTail);
						iDstVertice += cVertices;
					}

					Comb.VertexCount = Comb.V2CI.Length;
					Comb.VertexStride = 12;
					Comb.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V2CI;
				}
				else if (Comb.V3NCI != null)
				{
					iDstVertice = Comb.V3NCI.Length;

					Array.Resize<Vector3Normal3ColorInt>(ref (Comb.V3NCI), iVertCount);

					if (Comb.Index != null)
						Array.Resize<uint>(ref (Comb.Index), iIndexCount);

					foreach (DrawData11 CombTail in DisposeChain)
					{
						cVertices = CombTail.V3NCI.Length;
						Array.Copy(CombTail.V3NCI, 0, Comb.V3NCI, iDstVertice, cVertices);
						CopyIndexBuffer(Comb, ref iIndVerticeCount, iDstVertice, CombTail);
						iDstVertice += cVertices;
					}

					Comb.VertexCount = Comb.V3NCI.Length;
					Comb.VertexStride = 28;
					Comb.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NCI;
				}
				else if (Comb.V3NV != null)
				{
					iDstVertice = Comb.V3NV.Length;

					Array.Resize<Vector3Normal3Value>(ref (Comb.V3NV), iVertCount);
					if (Comb.Index != null)
						Array.Resize<uint>(ref (Comb.Index), iIndexCount);

					foreach (DrawData11 CombTail in DisposeChain)
					{
						cVertices = CombTail.V3NV.Length;
						Array.Copy(CombTail.V3NV, 0, Comb.V3NV, iDstVertice, cVertices);
						CopyIndexBuffer(Comb, ref iIndVerticeCount, iDstVertice, CombTail);
						iDstVertice += cVertices;
					}

					Comb.VertexCount = Comb.V3NV.Length;
					Comb.VertexStride = 28;
					Comb.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NV;
				}
				else if (Comb.V3CI != null)
				{
					iDstVertice = Comb.V3CI.Length;

					Array.Resize<RenderingEngine.Vector3ColorInt>(ref (Comb.V3CI), iVertCount);
					if (Comb.Index != null)
						Array.Resize<uint>(ref (Comb.Index), iIndexCount);

					foreach (DrawData11 CombTail in DisposeChain)
					{
						cVertices = CombTail.V3CI.Length;
						Array.Copy(CombTail.V3CI, 0, Comb.V3CI, iDstVertice, cVertices);
						CopyIndexBuffer(Comb, ref iIndVerticeCount, iDstVertice, CombTail);
						iDstVertice += cVertices;
					}

					Comb.VertexCount = Comb.V3CI.Length;
					Comb.VertexStride = 16;
					Comb.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3CI;
				}

				// IndexCount is refreshed after the resize so it matches the grown index array.
				if (Comb.Index != null)
					Comb.IndexCount = Comb.Index.Length;
			}
			catch (System.Exception)
			{
				throw;
			}

			// Tails are disposed only after every array copy above has finished, since the copies
			// read from them.
			if (disposeOldDDs)
			{
				foreach (DrawData11 tail in DisposeChain)
				{
					if (tail != null)
						tail.Dispose();
				}

				DisposeChain.Clear();
			}

			DisposeChain = null;
			// Flags both vertex and index data as changed because the target's arrays were
			// replaced by resized ones.
			Comb.MarkVertexDataDirty();
			Comb.IndexDataDirty = true;

			return Comb;
		}

		/// <summary>
		/// Appends the source's indices at dstIndex and adds the vertex offset so they point at the
		/// appended vertices. Example: source {0, 1, 2}, offset 10, dstIndex 6 gives dst[6..8] =
		/// {10, 11, 12} and dstIndex 9. If either side has no index array, nothing is written and
		/// dstIndex stays unchanged.
		/// </summary>
		static void CopyIndexBuffer(DrawData11 ddDst, ref int dstIndex, int iVerticeCount, DrawData11 ddSrc)
		{
			if (ddDst.Index != null && ddSrc.Index != null)
			{
				int iLength = ddSrc.Index.Length;
				Array.Copy(ddSrc.Index, 0, ddDst.Index, dstIndex, iLength);

				for (int i = dstIndex; i < (dstIndex + iLength); i++)
					ddDst.Index[i] += (UInt32)iVerticeCount;

				dstIndex += iLength;
				ddDst.IndexDataDirty = true;
			}
		}

		#endregion


		#region ========== LineSeries Specific Methods ==========

		/// <summary>
		/// Removes the first item and puts it into a new list, passes that list to ShiftDataX, then
		/// appends the returned object and the remaining items. This overload defaults
		/// isMiteredThickPolyLine to true, and the final call resolves to the general overload with
		/// disposeOldDDs true.
		/// </summary>
		public override ElvaRo.RenderingEngine.DrawData CombineDrawData(List<ElvaRo.RenderingEngine.DrawData> listData, float oldShiftX, bool isMiteredThickPolyLine = true)
		{
			if (listData == null || listData.Count == 0 || listData[0] == null)
				return null;

			int size = listData.Count;
			// The single-item result is cast to DrawData11, so any other type returned by
			// ShiftDataX comes back as null.
			if (size == 1)
				return ShiftDataX(listData, oldShiftX) as DrawData11;

			DrawData11 fistDD = listData[0] as DrawData11;
			listData.RemoveAt(0);

			List<ElvaRo.RenderingEngine.DrawData> updatableData = new List<ElvaRo.RenderingEngine.DrawData>(size);
			updatableData.Add(fistDD);
			fistDD = ShiftDataX(updatableData, oldShiftX) as DrawData11;
			updatableData.Add(fistDD);
			updatableData.AddRange(listData);
			listData.Clear();

			return CombineDrawData(updatableData, isMiteredThickPolyLine);
		}


		/// <summary>
		/// Clamps valueX from the front of the list and stops at the first item already within the
		/// limit; Up clamps values above limiter, otherwise values below. Example: limiter 5, Up,
		/// values 7, 6, 4, 8 become 5, 5, 4, 8. Each item is written back so the change also
		/// reaches lists whose elements are value types.
		/// </summary>
		private void LimitDataX(IList list, float limiter, bool Up)
		{
			for (int i = 0; i < list.Count; i++)
			{
				IXValueContainer item = ((IXValueContainer)list[i]);

				if (Up)
				{
					if (item.valueX > limiter)
					{
						item.valueX = limiter;
						list[i] = item;
					}
					else
					{
						break;
					}
				}
				else
				{
					if (item.valueX < limiter)
					{
						item.valueX = limiter;
						list[i] = item;
					}
					else
					{
						break;
					}
				}
			}
		}

		#endregion


		public override void ComputeMeshNormals(object mesh)
		{
		}

		/// <summary>
		/// Arrays are copied element by element with Copy; a single DrawData11 or an EngineMesh is
		/// copied as a whole; any other input yields null.
		/// </summary>
		public override object CloneMesh(object mesh)
		{
			if (mesh is DrawData11[])
			{
				DrawData11[] d11arr = mesh as DrawData11[];
				DrawData11[] arr = new DrawData11[d11arr.Length];

				for (int i = 0; i < d11arr.Length; i++)
					arr[i] = d11arr[i].Copy();

				return arr;
			}
			else if (mesh is DrawData11)
				return((DrawData11)mesh).Copy();
			else if (mesh is RenderingEngine.EngineMesh)
				return RenderingEngine.RenderingEngineBase.CopyMesh(mesh);

			return null;
		}

		public override ElvaRo.RenderingEngine.DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(ElvaRo.RenderingEngine.DrawData ddSrc, bool fastVertexFormat)
		{
			return ConvertIndexedTriangleListToNonIndexedTriangleList(ddSrc);
		}

		/// <summary>
		/// Writes one output vertex per index, copying the vertex the index points at, so shared
		/// vertices are duplicated and the result has no index array. Example: 4 vertices with
		/// indices {0, 1, 2, 2, 1, 3} become 6 vertices. If the source has no indices or none of
		/// the handled formats, the result holds only its topology.
		/// </summary>
		public override ElvaRo.RenderingEngine.DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(ElvaRo.RenderingEngine.DrawData source)
		{
			DrawData11 ddSrc = source as DrawData11;
			if (ddSrc == null)
				return null;

			DrawData11 ddDst = new DrawData11(this);
			ddDst.PrimitiveTopology = PrimitiveTopology.TriangleList;

			if (ddSrc.TV3 != null)
			{
				if (ddSrc.Index != null)
				{
					int iIndexCount = ddSrc.Index.Length;
					ddDst.TV3 = new TextureVector3[iIndexCount];
					ddDst.VertexStride = 36;
					ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.TV3;
					ddDst.VertexCount = iIndexCount;
					for (int i = 0; i < iIndexCount; i++)
					{
						ddDst.TV3[i] = ddSrc.TV3[ddSrc.Index[i]];
					}
				}
			}
			else if (ddSrc.V3NCI != null)
			{
				if (ddSrc.Index != null)
				{
					int iIndexCount = ddSrc.Index.Length;
					ddDst.VertexStride = 28;
					ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NCI;
					ddDst.VertexCount = iIndexCount;
					ddDst.V3NCI = new Vector3Normal3ColorInt[iIndexCount];
					for (int i = 0; i < iIndexCount; i++)
					{
						ddDst.V3NCI[i] = ddSrc.V3NCI[ddSrc.Index[i]];
					}
				}
			}
			else if (ddSrc.V3NV != null)
			{
				if (ddSrc.Index != null)
				{
					int iIndexCount = ddSrc.Index.Length;
					ddDst.VertexStride = 28;
					ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NV;
					ddDst.VertexCount = iIndexCount;
					ddDst.V3NV = new Vector3Normal3Value[iIndexCount];
					for (int i = 0; i < iIndexCount; i++)
					{
						ddDst.V3NV[i] = ddSrc.V3NV[ddSrc.Index[i]];
					}
				}
			}
			else if (ddSrc.V3V != null)
			{
				if (ddSrc.Index != null)
				{
					int iIndexCount = ddSrc.Index.Length;
					ddDst.VertexStride = 16;
					ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3V;
					ddDst.VertexCount = iIndexCount;
					ddDst.V3V = new RenderingEngine.Vector3Value[iIndexCount];
					for (int i = 0; i < iIndexCount; i++)
					{
						ddDst.V3V[i] = ddSrc.V3V[ddSrc.Index[i]];
					}
				}
			}

			return ddDst;
		}

		#region --- 3D Object creation methods ---


		/// <summary>
		/// Builds a box centred at the origin, half the size on each axis (width 2 spans x from -1
		/// to 1). Each face has its own 4 vertices so each can carry its own face normal.
		/// </summary>
		public override ElvaRo.RenderingEngine.DrawData CreateBox(float width, float height, float depth)
		{
			DrawData11 ddDst = new DrawData11(this);

			UInt32[] Indexes;
			ddDst.PrimitiveTopology = PrimitiveTopology.TriangleList;
			int p = 0;
			float w2 = width / 2.0f;
			float h2 = height / 2.0f;
			float d2 = depth / 2.0f;

			Vector3Normal3ColorInt[] v = new Vector3Normal3ColorInt[24];

			// Back Face
			v[p].Position = new Vector3(-w2, -h2, -d2);
			v[p++].Normal = new Vector3(0, 0, -1);

			v[p].Position = new Vector3(-w2, h2, -d2);
			v[p++].Normal = new Vector3(0, 0, -1);

			v[p].Position = new Vector3(w2, -h2, -d2);
			v[p++].Normal = new Vector3(0, 0, -1);

			v[p].Position = new Vector3(w2, h2, -d2);
			v[p++].Normal = new Vector3(0, 0, -1);

			// Right Face
			v[p].Position = new Vector3(w2, -h2, -d2);
			v[p++].Normal = new Vector3(1, 0, 0);

			v[p].Position = new Vector3(w2, h2, -d2);
			v[p++].Normal = new Vector3(1, 0, 0);

			v[p].Position = new Vector3(w2, -h2, d2);
			v[p++].Normal = new Vector3(1, 0, 0);

			v[p].Position = new Vector3(w2, h2, d2);
			v[p++].Normal = new Vector3(1, 0, 0);

			// Front Face
			v[p].Position = new Vector3(w2, -h2, d2);
			v[p++].Normal = new Vector3(0, 0, 1);

			v[p].Position = new Vector3(w2, h2, d2);
			v[p++].Normal = new Vector3(0, 0, 1);

			v[p].Position = new Vector3(-w2, -h2, d2);
			v[p++].Normal = new Vector3(0, 0, 1);

			v[p].Position = new Vector3(-w2, h2, d2);
			v[p++].Normal = new Vector3(0, 0, 1);

			// Left Face
			v[p].Position = new Vector3(-w2, -h2, d2);
			v[p++].Normal = new Vector3(-1, 0, 0);

			v[p].Position = new Vector3(-w2, h2, d2);
			v[p++].Normal = new Vector3(-1, 0, 0);

			v[p].Position = new Vector3(-w2, -h2, -d2);
			v[p++].Normal = new Vector3(-1, 0, 0);

			v[p].Position = new Vector3(-w2, h2, -d2);
			v[p++].Normal = new Vector3(-1, 0, 0);

			// Top Face
			v[p].Position = new Vector3(-w2, h2, -d2);
			v[p++].Normal = new Vector3(0, 1, 0);

			v[p].Position = new Vector3(-w2, h2, d2);
			v[p++].Normal = new Vector3(0, 1, 0);

			v[p].Position = new Vector3(w2, h2, -d2);
			v[p++].Normal = new Vector3(0, 1, 0);

			v[p].Position = new Vector3(w2, h2, d2);
			v[p++].Normal = new Vector3(0, 1, 0);

			// Bottom Face
			v[p].Position = new Vector3(w2, -h2, -d2);
			v[p++].Normal = new Vector3(0, -1, 0);

			v[p].Position = new Vector3(w2, -h2, d2);
			v[p++].Normal = new Vector3(0, -1, 0);

			v[p].Position = new Vector3(-w2, -h2, -d2);
			v[p++].Normal = new Vector3(0, -1, 0);

			v[p].Position = new Vector3(-w2, -h2, d2);
			v[p++].Normal = new Vector3(0, -1, 0);

			// Set color each vertice
			int CI = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
			for (int i = 0; i < p; i++) v[i].Color = CI;

			// Each face uses the same pattern over its 4 vertices, 0,1,2 and 2,1,3, which splits
			// it into two triangles.
			Indexes = new UInt32[] {

				0, 1, 2, 2, 1, 3,
				4, 5, 6, 6, 5, 7,
				8, 9, 10, 10, 9, 11,
				12, 13, 14, 14, 13, 15,
				16, 17, 18, 18, 17, 19,
				20, 21, 22, 22, 21, 23 };

			ddDst.Index = Indexes;
			ddDst.IndexDataDirty = true;
			ddDst.VertexCount = p;
			ddDst.VertexStride = 28;
			ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NCI;
			ddDst.V3NCI = v;

			return ddDst;
		}

		/// <summary>
		/// Vertex 0 is the top pole, followed by stacks - 1 rings of slices vertices each, with the
		/// bottom pole last. Example: stacks 4, slices 6 give 20 vertices and 18 + 72 + 18 = 108
		/// indices.
		/// </summary>
		public override ElvaRo.RenderingEngine.DrawData CreateSphere(float radius, int slices, int stacks)
		{
			DrawData11 ddDst = new DrawData11(this);
			ddDst.PrimitiveTopology = PrimitiveTopology.TriangleList;
			ddDst.VertexStride = 28;
			ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NCI;

			float Xpos, Ypos, Zpos, phi, theta, phi2;
			UInt32 v;

			v = 0;

			int CI = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

			// The vertex array is allocated larger than needed (32 in the example) and trimmed to
			// the actual count after the bottom pole.
			Vector3Normal3ColorInt[] v3NCI = new Vector3Normal3ColorInt[2 + (stacks + 1) * slices];
			UInt32[] IndexList = new UInt32[(slices * 3 * 2) + (stacks - 2) * 6 * slices];

			// to n pole
			v3NCI[v].Position.X = 0;
			v3NCI[v].Position.Y = radius;
			v3NCI[v].Position.Z = 0;
			v3NCI[v].Color = CI;
			v3NCI[v++].Normal = new Vector3(0, 1, 0);

			double pstep = Math.PI / stacks;
			double tstep = Math.PI * 2 / slices;
			// start at one stack from top pole, stop at one stack from opposite pole, because both tip vertices are already added.
			for (int i = 1; i < stacks; i++)
			{
				// Last point is the lower pole
				if (i == stacks) phi = (float)Math.PI;
				else phi = (float)(i * pstep);

				// Ypos is the ring height and theta the ring radius; since the sphere is centred
				// at the origin, the normal is the normalised position.
				Ypos = (float)(radius * Math.Cos(phi));
				theta = (float)(Math.Sin(phi) * radius);

				for (int j = 0; j < slices; j++)
				{
					// Just add same vertex at the end
					if (j == slices) phi2 = 0;
					else phi2 = (float)(j * tstep);

					Xpos = (float)(theta * Math.Cos(phi2));
					Zpos = (float)(theta * Math.Sin(phi2));

					v3NCI[v].Position.X = Xpos;
					v3NCI[v].Position.Y = Ypos;
					v3NCI[v].Position.Z = Zpos;

					v3NCI[v].Color = CI;
					v3NCI[v++].Normal = Vector3.Normalize(new Vector3(Xpos, Ypos, Zpos));
				}
			}

			// n pole
			v3NCI[v].Position.X = 0;
			v3NCI[v].Position.Y = -radius;
			v3NCI[v].Position.Z = 0;
			v3NCI[v].Color = CI;
			v3NCI[v++].Normal = new Vector3(0, -1, 0);

			if (v3NCI.Length != v)
				Array.Resize<Vector3Normal3ColorInt>(ref v3NCI, (int)v);

			// fill the inds
			// Add n top pole triangles
			int cIndex = 0;
			// Top cap: each triangle joins the pole to two neighbouring vertices of the first
			// ring, and the last side wraps back to vertex 1. Example, slices 6: (0,2,1) up to
			// (0,1,6).
			for (uint iSide = 1; iSide <= slices; iSide++)
			{
				// Add to array:
				// Pole vertex (always first)
				IndexList[cIndex++] = 0;

				if (iSide == slices)
				{
					IndexList[cIndex++] = 1;
					IndexList[cIndex++] = iSide;
				}
				else
				{
					IndexList[cIndex++] = iSide + 1;
					IndexList[cIndex++] = iSide;
				}
			}

			// Middle sphere vertices
			uint cPoly = 1;
			uint vlen = (UInt32)slices;
			// cPoly = 1 skips the top pole. Each quad between ring stack and stack + 1 becomes two
			// triangles, and the last quad in a ring wraps back to that ring's first vertex.
			for (UInt32 stack = 0; stack < (stacks - 2); stack++)
			{
				for (UInt32 iVertice = 0; iVertice < (slices); iVertice++)
				{
					UInt32 Vertice0;
					UInt32 Vertice1 = cPoly + ((stack + 1) * vlen) + iVertice;
					UInt32 Vertice2;

					if (iVertice == (slices - 1))
					{
						Vertice0 = cPoly + (stack * vlen);
						Vertice2 = cPoly + ((stack + 1) * vlen);
					}
					else
					{
						Vertice0 = cPoly + (stack * vlen) + iVertice + 1;
						Vertice2 = cPoly + ((stack + 1) * vlen) + iVertice + 1;
					}

					IndexList[cIndex++] = (cPoly + (stack * vlen) + iVertice);
					IndexList[cIndex++] = (Vertice0);
					IndexList[cIndex++] = (Vertice1);
					IndexList[cIndex++] = (Vertice1);
					IndexList[cIndex++] = (Vertice0);
					IndexList[cIndex++] = (Vertice2);
				}
			}

			// Add n bottom closing poly
			UInt32 iBottomPole = v - 1;
			cPoly = iBottomPole - vlen;

			for (UInt32 i = 0; i < slices; i++)
			{
				IndexList[cIndex++] = (iBottomPole);

				if (i == (slices - 1))
				{
					IndexList[cIndex++] = (iBottomPole - 1);
					IndexList[cIndex++] = (cPoly);
				}
				else
				{
					IndexList[cIndex++] = (cPoly + i);
					IndexList[cIndex++] = (cPoly + i + 1);
				}
			}

			ddDst.Index = IndexList;
			ddDst.IndexCount = cIndex;
			ddDst.IndexDataDirty = true;
			ddDst.V3NCI = v3NCI;
			ddDst.VertexStride = 28;
			ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NCI;
			ddDst.VertexCount = (int)v;

			return ddDst;
		}

		public override ElvaRo.RenderingEngine.DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks)
		{
			int color1 = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
			int color2 = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
			return CreateCylinder(radius1, radius2, length, slices, stacks, color1, color2);
		}

		/// <summary>
		/// Builds a cylinder or cone along Z from -length/2 (radius1, colour color2) to +length/2
		/// (radius2, colour color1). Each slice gets its own cap triangle at both ends and stacks
		/// unshared 4-vertex side quads. Example: slices 8, stacks 1 give 80 vertices and 96
		/// indices.
		/// </summary>
		internal ElvaRo.RenderingEngine.DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks, int color1, int color2)
		{
			DrawData11 ddDst = new DrawData11(this);
			ddDst.PrimitiveTopology = PrimitiveTopology.TriangleList;
			UInt32 v = 0;
			int q = 0;
			float halfLen = length / 2;

			Vector3Normal3ColorInt[] v3NCI = new Vector3Normal3ColorInt[6 * slices + (slices * stacks * 4)];
			UInt32[] IndexList = new UInt32[6 * slices + (slices * stacks * 6)];

			double angleR;
			double dAngle = (Math.PI * 2) / slices;
			angleR = 0;
			float zLen = 0;
			for (int j = 0; j < slices; j++)
			{
				// The last wedge is computed from -dAngle to 0 rather than from the accumulated
				// angle, so it ends exactly at the first wedge's start angle.
				if (j == (slices - 1)) angleR = -dAngle;

				float cos1 = (float)Math.Cos(angleR);
				float cos2 = (float)Math.Cos(angleR + dAngle);
				float sin1 = (float)Math.Sin(angleR);
				float sin2 = (float)Math.Sin(angleR + dAngle);

				IndexList[q++] = v;
				v3NCI[v].Position = new Vector3(0, 0, -halfLen);
				v3NCI[v].Color = color2;
				v3NCI[v++].Normal = new Vector3(0, 0, -1);

				float ptX1 = cos2 * radius1;
				float ptY1 = sin2 * radius1;

				IndexList[q++] = v;
				v3NCI[v].Position = new Vector3(ptX1, ptY1, -halfLen);
				v3NCI[v].Color = color2;
				v3NCI[v++].Normal = new Vector3(0, 0, -1);

				float ptX2 = cos1 * radius1;
				float ptY2 = sin1 * radius1;

				IndexList[q++] = v;
				v3NCI[v].Position = new Vector3(ptX2, ptY2, -halfLen);
				v3NCI[v].Color = color2;
				v3NCI[v++].Normal = new Vector3(0, 0, -1);

				// Example: radius1 1, radius2 2, stacks 4 give radiusInc 0.25 and four side bands
				// per slice.
				float radiusInc = (radius2 - radius1) / stacks;
				float radius = radius1;

				float zLenInc = length / stacks;
				zLen = -halfLen;

				float preptX2 = ptX2;
				float preptY2 = ptY2;
				float preptX1 = ptX1;
				float preptY1 = ptY1;
				float ptZ2 = zLen + zLenInc;
				int c0, c1;
				c0 = color2;
				c1 = color1;

				for (int i = 0; i < stacks; i++)
				{
					// The last band is pinned to the exact end radius and z so the side meets the
					// +Z cap without accumulated float drift.
					if (i == (stacks - 1))
					{
						radius = radius2 - radiusInc;
						zLen = halfLen - zLenInc;
						ptZ2 = halfLen;
					}
					else ptZ2 = zLen + zLenInc;

					// interpolation
					if (1 < stacks)
					{
						if (i == 0)
							c0 = color2;
						else
						{
							float ci = i / (float)(stacks - 1);
							c0 = ColorLerp(color2, color1, ci);
						}

						float cN = (float)(i + 1) / (float)(stacks - 1);
						if (1 <= cN)
							c1 = color1;
						else
							c1 = ColorLerp(color2, color1, cN);
					}

					// preptX/Y carry the previous band's upper-edge points so each band's lower
					// edge reuses identical coordinates. The quad's vertices are lower at angle 1,
					// lower at angle 2, upper at angle 1 and upper at angle 2, indexed as two
					// triangles.
					ptX1 = preptX2;
					ptY1 = preptY2;

					IndexList[q++] = v;
					v3NCI[v].Position = new Vector3(ptX1, ptY1, zLen);
					v3NCI[v++].Color = c0;

					if (i == 0)
					{
						ptX2 = cos2 * radius;
						ptY2 = sin2 * radius;
					}
					else
					{
						ptX2 = preptX1;
						ptY2 = preptY1;
					}

					IndexList[q++] = v;
					v3NCI[v].Position = new Vector3(ptX2, ptY2, zLen);
					v3NCI[v++].Color = c0;

					preptX2 = ptX2 = cos1 * (radius + radiusInc);
					preptY2 = ptY2 = sin1 * (radius + radiusInc);

					IndexList[q++] = v;
					v3NCI[v].Position = new Vector3(ptX2, ptY2, ptZ2);
					v3NCI[v++].Color = c1;

					IndexList[q++] = v - 1;
					IndexList[q++] = v - 2;

					preptX1 = ptX2 = cos2 * (radius + radiusInc);
					preptY1 = ptY2 = sin2 * (radius + radiusInc);

					IndexList[q++] = v;
					v3NCI[v].Position = new Vector3(ptX2, ptY2, ptZ2);
					v3NCI[v++].Color = c1;

					// All four quad vertices share one flat normal. If GetNormal yields the zero
					// vector, the normal is instead the cross product of the last triangle's two
					// edges from its final vertex.
					Vector3 n0 = GetNormal(ref v3NCI, (int)(v - 4));
					if (n0.X == 0 && n0.Y == 0 && n0.Z == 0)
					{
						Vector3 cr0 = new Vector3(v3NCI[IndexList[q - 3]].Position.X - v3NCI[IndexList[q - 1]].Position.X,
													v3NCI[IndexList[q - 3]].Position.Y - v3NCI[IndexList[q - 1]].Position.Y,
													v3NCI[IndexList[q - 3]].Position.Z - v3NCI[IndexList[q - 1]].Position.Z);
						Vector3 cr1 = new Vector3(v3NCI[IndexList[q - 2]].Position.X - v3NCI[IndexList[q - 1]].Position.X,
													v3NCI[IndexList[q - 2]].Position.Y - v3NCI[IndexList[q - 1]].Position.Y,
													v3NCI[IndexList[q - 2]].Position.Z - v3NCI[IndexList[q - 1]].Position.Z);
						n0 = Vector3.Normalize(Vector3.Cross(cr0, cr1));
					}

					for (uint k = (v - 4); k < v; k++)
					{
						v3NCI[k].Normal = n0;
					}

					radius += radiusInc;
					zLen += zLenInc;
				}

				// The +Z cap triangle is ordered rim, centre, rim, the reverse of the -Z cap's
				// centre-first order.
				ptX1 = cos2 * radius2;
				ptY1 = sin2 * radius2;

				IndexList[q++] = v;
				v3NCI[v].Position = new Vector3(ptX1, ptY1, halfLen);
				v3NCI[v].Color = color1;
				v3NCI[v++].Normal = new Vector3(0, 0, 1);

				IndexList[q++] = v;
				v3NCI[v].Position = new Vector3(0, 0, halfLen);
				v3NCI[v].Color = color1;
				v3NCI[v++].Normal = new Vector3(0, 0, 1);

				ptX2 = cos1 * radius2;
				ptY2 = sin1 * radius2;

				IndexList[q++] = v;
				v3NCI[v].Position = new Vector3(ptX2, ptY2, halfLen);
				v3NCI[v].Color = color1;
				v3NCI[v++].Normal = new Vector3(0, 0, 1);

				angleR += dAngle;
			}

			ddDst.Index = IndexList;
			ddDst.IndexDataDirty = true;
			ddDst.V3NCI = v3NCI;
			ddDst.VertexCount = (int)v;
			ddDst.VertexStride = 28;
			ddDst.CurrentVectorSource = ElvaRo.RenderingEngine11.DrawData11.VectorSource.V3NCI;

			return ddDst;
		}

		#endregion
	}
}
