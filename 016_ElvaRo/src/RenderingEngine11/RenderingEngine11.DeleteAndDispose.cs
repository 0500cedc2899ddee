/*
 * Trims draw data at an X limit, releases meshes, buffers and textures, draws a check box, draws
 * geometry into the stencil buffer, and uploads the per-render and per-object constant buffers.
 * The two trimming methods only drop a leading run of vertices or instances from the front of the
 * array. They replace the array with a shorter copy, reset VertexCount to the new length where
 * they touch vertex arrays, and end with MarkVertexDataDirty. DrawDataAsStencil first draws with a
 * DrawToStencil state and no pixel shader, then swaps in a UseStencil state and rebinds the colour
 * target, so later draws are clipped by the stencil. Device state is cached in the m_last* fields,
 * and the device is only called when a value differs from that cache.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

using Device = SharpDX.Direct3D11.Device;

using Color4 = SharpDX.Color4;
using Color = System.Drawing.Color;


namespace ElvaRo.RenderingEngine11
{
	partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{

		/// <summary>
		/// Removes vertices or instances from the front of the array only while their X is greater
		/// than xLimit, and stops at the first one that is not. For example, X values [9, 8, 5, 7]
		/// with xLimit 6 keep [5, 7]. A NaN X also stops the scan, because the negated comparison
		/// is true for NaN. Data that is not a DrawData11 is ignored.
		/// </summary>
		public override void DeleteRenderingDataAfterX(DrawData data, float xLimit)
		{
			DrawData11 dd = data as DrawData11;
			if (dd == null)
				return;

			SharpDX.Direct3D.PrimitiveTopology pt = dd.PrimitiveTopology;

			if (dd.Instance2DPos != null)
			{
				// SingleElement - knowledge. See SetInstancePositions, the origin point is
				// in centre - as X
				PointFloat[] pts = dd.Instance2DPos;
				int n = pts.Length;
				int item_removed_count = 0;
				for (int i = 0; i < n; ++i)
				{
					if (!(pts[i].X > xLimit))
						break;
					++item_removed_count;
				}
				int left = n - item_removed_count;
				dd.Instance2DPos = new PointFloat[left];
				Array.Copy(pts, item_removed_count, dd.Instance2DPos, 0, left);
				// Copy Colors as well
				{
					ColoredDrawData11 cdd = dd as ColoredDrawData11;
					if (cdd != null)
					{
						int[] cs = cdd.Colors;
						cdd.Colors = new int[left];
						Array.Copy(cs, item_removed_count, cdd.Colors, 0, left);
					}
				}

			}
			else if (dd.TV2 != null)
			{
				TextureVector2[] tv2s = dd.TV2;
				int n = tv2s.Length;
				int item_removed_count = 0;
				if (pt == PrimitiveTopology.PointList || pt == PrimitiveTopology.LineList ||
					pt == PrimitiveTopology.LineStrip)
				{
					for (int i = 0; i < n; ++i)
					{
						if (!(tv2s[i].X > xLimit))
							break;
						++item_removed_count;
					}
					// LineList vertices come in pairs, so an odd count is lowered by one to keep
					// each segment whole. For example, 3 removed becomes 2, and the segment made
					// of vertices 2 and 3 stays.
					if (pt == PrimitiveTopology.LineList && (item_removed_count % 2 != 0))
						--item_removed_count;
					int left = n - item_removed_count;
					TextureVector2[] newtv2s = new TextureVector2[left];
					Array.Copy(tv2s, item_removed_count, newtv2s, 0, left);
					dd.TV2 = newtv2s;
				}
				else
				{
					// Any topology other than PointList, LineList or LineStrip is treated as a
					// list of triangles. A triangle is removed only when all three of its vertices
					// are beyond the limit. Up to two trailing vertices that do not fill a
					// triangle are never tested, but they are kept in the copy.
					int n_trangles = tv2s.Length;
					int n_triangle_count = n_trangles / 3;
					int item_removed_trangle_count = 0;
					for (int i = 0; i < n_triangle_count; ++i)
					{
						if (!(tv2s[i * 3].X > xLimit) ||
							!(tv2s[i * 3 + 1].X > xLimit) ||
							!(tv2s[i * 3 + 2].X > xLimit))
							break;
						++item_removed_trangle_count;
					}
					int left = n_trangles - item_removed_trangle_count * 3;
					TextureVector2[] newtv2s = new TextureVector2[left];
					Array.Copy(tv2s, item_removed_trangle_count * 3, newtv2s, 0, left);
					dd.TV2 = newtv2s;

				}
				dd.VertexCount = dd.TV2.Length;
			}
			else if (dd.V2CI != null)
			{
				Vector2ColorInt[] v2cis = dd.V2CI;
				int n = v2cis.Length;
				int item_removed_count = 0;
				if (pt == PrimitiveTopology.PointList || pt == PrimitiveTopology.LineList ||
					pt == PrimitiveTopology.LineStrip)
				{
					for (int i = 0; i < n; ++i)
					{
						if (!(v2cis[i].X > xLimit)) break;
						++item_removed_count;
					}

					if (pt == PrimitiveTopology.LineList && (item_removed_count % 2 != 0))
						--item_removed_count;

					int left = n - item_removed_count;

					Vector2ColorInt[] newv2cis = new Vector2ColorInt[left];
					Array.Copy(v2cis, item_removed_count, newv2cis, 0, left);
					dd.V2CI = newv2cis;

				}
				else if (pt == PrimitiveTopology.LineListWithAdjacency)
				{
					// Each LineListWithAdjacency primitive spans 4 vertices, and all four must be
					// beyond the limit before the group is removed. With 10 vertices, only the
					// first 2 groups are tested, and the last 2 vertices are always kept.
					int n_lines = n / 4;
					int item_removed_trangle_count = 0;
					for (int i = 0; i < n_lines; ++i)
					{
						if (!(v2cis[i * 4].X > xLimit) ||
							!(v2cis[i * 4 + 1].X > xLimit) ||
							!(v2cis[i * 4 + 2].X > xLimit) ||
							!(v2cis[i * 4 + 3].X > xLimit))
							break;
						++item_removed_trangle_count;
					}
					int left = n - item_removed_trangle_count * 4;
					Vector2ColorInt[] newv2cis = new Vector2ColorInt[left];
					Array.Copy(v2cis, item_removed_trangle_count * 4, newv2cis, 0, left);
					dd.V2CI = newv2cis;
				}
				else
				{
					int n_trangles = v2cis.Length;
					int n_triangle_count = n_trangles / 3;
					int item_removed_trangle_count = 0;
					for (int i = 0; i < n_triangle_count; ++i)
					{
						if (!(v2cis[i * 3].X > xLimit) ||
							!(v2cis[i * 3 + 1].X > xLimit) ||
							!(v2cis[i * 3 + 2].X > xLimit))
							break;
						++item_removed_trangle_count;
					}
					int left = n_trangles - item_removed_trangle_count * 3;
					Vector2ColorInt[] newv2cis = new Vector2ColorInt[left];

					Array.Copy(v2cis, item_removed_trangle_count * 3, newv2cis, 0, left);
					dd.V2CI = newv2cis;

				}

				dd.VertexCount = dd.V2CI.Length;
			}
			else if (dd.V3NCI != null)
			{
				// Data held in V3NCI cannot be trimmed, so this throws instead of marking the data
				// dirty.
				throw new Exception("Not supported");
			}


			// This is also reached when none of the arrays is set, for example instance-only data,
			// and then nothing is resized.
			dd.MarkVertexDataDirty();
		}

		/// <summary>
		/// Mirrors DeleteRenderingDataAfterX: the leading run is removed while X is less than
		/// xLimit, using the same pair, triangle and four-vertex grouping rules. Here only
		/// TriangleList is trimmed as triangles. Other topologies keep their array unchanged,
		/// although VertexCount is still reset to the array length.
		/// </summary>
		public override void DeleteRenderingDataBeforeX(DrawData data, float xLimit)
		{
			DrawData11 dd = data as DrawData11;
			if (dd == null)
				return;

			SharpDX.Direct3D.PrimitiveTopology pt = dd.PrimitiveTopology;

			if (dd.Instance2DPos != null)
			{
				// SingleElement - knowledge. See SetInstancePositions, the origin point is
				// in centre - as X
				PointFloat[] pts = dd.Instance2DPos;
				int n = pts.Length;
				int item_removed_count = 0;
				for (int i = 0; i < n; ++i)
				{
					if (!(pts[i].X < xLimit))
						break;
					++item_removed_count;
				}
				int left = n - item_removed_count;
				dd.Instance2DPos = new PointFloat[left];
				Array.Copy(pts, item_removed_count, dd.Instance2DPos, 0, left);
				// Copy Colors as well
				{
					ColoredDrawData11 cdd = dd as ColoredDrawData11;
					if (cdd != null)
					{
						int[] cs = cdd.Colors;
						cdd.Colors = new int[left];
						Array.Copy(cs, item_removed_count, cdd.Colors, 0, left);
					}
				}

			}
			else if (dd.TV2 != null)
			{
				TextureVector2[] tv2s = dd.TV2;
				int n = tv2s.Length;
				int item_removed_count = 0;
				if (pt == PrimitiveTopology.PointList || pt == PrimitiveTopology.LineList ||
					pt == PrimitiveTopology.LineStrip)
				{
					for (int i = 0; i < n; ++i)
					{
						if (!(tv2s[i].X < xLimit))
							break;
						++item_removed_count;
					}
					if (pt == PrimitiveTopology.LineList && (item_removed_count % 2 != 0))
						--item_removed_count;
					int left = n - item_removed_count;
					dd.TV2 = new TextureVector2[left];
					Array.Copy(tv2s, item_removed_count, dd.TV2, 0, left);
				}
				else if (pt == PrimitiveTopology.TriangleList)
				{
					int n_trangles = tv2s.Length;
					int n_triangle_count = n_trangles / 3;
					int item_removed_trangle_count = 0;
					for (int i = 0; i < n_triangle_count; ++i)
					{
						if (!(tv2s[i * 3].X < xLimit) ||
							!(tv2s[i * 3 + 1].X < xLimit) ||
							!(tv2s[i * 3 + 2].X < xLimit))
							break;
						++item_removed_trangle_count;
					}
					int left = n_trangles - item_removed_trangle_count * 3;
					dd.TV2 = new TextureVector2[left];
					Array.Copy(tv2s, item_removed_trangle_count * 3, dd.TV2, 0, left);
				}
				dd.VertexCount = dd.TV2.Length;
			}
			else if (dd.V2CI != null)
			{
				Vector2ColorInt[] v2cis = dd.V2CI;
				int n = v2cis.Length;
				int item_removed_count = 0;
				if (pt == PrimitiveTopology.PointList || pt == PrimitiveTopology.LineList ||
					pt == PrimitiveTopology.LineStrip)
				{
					for (int i = 0; i < n; ++i)
					{
						if (!(v2cis[i].X < xLimit)) break;
						++item_removed_count;
					}
					if (pt == PrimitiveTopology.LineList && (item_removed_count % 2 != 0))
						--item_removed_count;
					int left = n - item_removed_count;

					dd.V2CI = new Vector2ColorInt[left];
					Array.Copy(v2cis, item_removed_count, dd.V2CI, 0, left);

				}
				else if (pt == PrimitiveTopology.TriangleList)
				{
					int n_trangles = v2cis.Length;
					int n_triangle_count = n_trangles / 3;
					int item_removed_trangle_count = 0;
					for (int i = 0; i < n_triangle_count; ++i)
					{
						if (!(v2cis[i * 3].X < xLimit) ||
							!(v2cis[i * 3 + 1].X < xLimit) ||
							!(v2cis[i * 3 + 2].X < xLimit))
							break;
						++item_removed_trangle_count;
					}
					int left = n_trangles - item_removed_trangle_count * 3;
					dd.V2CI = new Vector2ColorInt[left];
					Array.Copy(v2cis, item_removed_trangle_count * 3, dd.V2CI, 0, left);
				}
				else if (pt == PrimitiveTopology.LineListWithAdjacency)
				{
					int n_lines = n / 4;
					int item_removed_trangle_count = 0;
					for (int i = 0; i < n_lines; ++i)
					{
						if (!(v2cis[i * 4].X < xLimit) ||
							!(v2cis[i * 4 + 1].X < xLimit) ||
							!(v2cis[i * 4 + 2].X < xLimit) ||
							!(v2cis[i * 4 + 3].X < xLimit))
							break;
						++item_removed_trangle_count;
					}
					int left = n - item_removed_trangle_count * 4;
					Vector2ColorInt[] newv2cis = new Vector2ColorInt[left];
					Array.Copy(v2cis, item_removed_trangle_count * 4, newv2cis, 0, left);
					dd.V2CI = newv2cis;
				}
				// The V2CI arrays that reach this line with an unhandled topology keep their
				// length, so this only re-syncs VertexCount with it.
				dd.VertexCount = dd.V2CI.Length;
			}
			else if (dd.V3NCI != null)
			{
				throw new Exception("Not supported");
			}


			dd.MarkVertexDataDirty();


		}

		public override void DisableAuxDepthStencilSurface()
		{
		}

		public override void DisableLights()
		{
		}

		/// <summary>
		/// Keeps the current depth-stencil description, if there is one, and forces depth writes
		/// on. It then rebuilds the state without stencil use and binds only the render view, which
		/// undoes the view pair that DrawDataAsStencil leaves bound. The old state is disposed
		/// before being replaced, so it must not still be in use elsewhere.
		/// </summary>
		public override void DisableStencil()
		{
			DepthStencilStateDescription dssd;
			dssd = new DepthStencilStateDescription();
			if (m_stencilState != null)
			{
				dssd = m_stencilState.Description;
			}
			dssd.DepthWriteMask = DepthWriteMask.All;

			DisposeItem(ref m_stencilState);
			m_stencilState = CreateStencilState(StencilUsage.DoNotUseStencil, dssd);
			m_context.OutputMerger.SetDepthStencilState(m_stencilState);
			m_context.OutputMerger.SetRenderTargets(m_renderView);

		}

		public override void DisposeMesh(ref object mesh)
		{
			DrawData.DisposeAndNull(ref mesh);
		}

		/// <summary>
		/// The buffer is disposed only when it implements IDisposable; otherwise the call does
		/// nothing. The caller's reference itself is not cleared here.
		/// </summary>
		public override void DisposeIndexBuffer(ref object buffer)
		{
			IDisposable d = buffer as IDisposable;
			DisposeItem(ref d);
		}

		public override void DisposeSurface(object surface)
		{
			TextureUV tuv = surface as TextureUV;
			if (tuv != null)
				tuv.ReleaseReferenceAndDispose(false);
		}

		public override void DisposeTexture(ref TextureUVBase t)
		{
			if (t != null)
			{
				t.Dispose();
				t = null;
			}
		}

		/// <summary>
		/// Runs the base cleanup first, then drops any of the three cached draw-data objects that
		/// use this texture ID. Negative IDs skip the local part. The m_bInTextureDispose flag
		/// makes a nested call, made while these objects are being disposed, skip the local cleanup
		/// instead of entering the lock again.
		/// </summary>
		public override void DisposeTexture(int texture)
		{
			base.DisposeTexture(texture);

			if (0 <= texture && !m_bInTextureDispose)
			{
				// This follows the SpinLock pattern with a lockTaken flag: the finally block
				// clears the flag and releases the lock only if it was actually acquired.
				bool lockTaken = false;
				m_lockTextureDispose.Enter(ref lockTaken);
				m_bInTextureDispose = true;
				try
				{
					if (m_ddDrawTexture1 != null && m_ddDrawTexture1.TextureID == texture)
					{
						m_ddDrawTexture1.Dispose();
						m_ddDrawTexture1 = null;
					}
					if (m_ddDrawTextureMirror != null && m_ddDrawTextureMirror.TextureID == texture)
					{
						m_ddDrawTextureMirror.Dispose();
						m_ddDrawTextureMirror = null;
					}
					if (m_ddDrawMapTexture != null && m_ddDrawMapTexture.TextureID == texture)
					{
						m_ddDrawMapTexture.Dispose();
						m_ddDrawMapTexture = null;
					}

				}
				finally
				{
					m_bInTextureDispose = false;
					if (lockTaken)
						m_lockTextureDispose.Exit(false);
				}
			}
		}

		public override void DisposeVertexBuffer(ref object buffer)
		{
			IDisposable d = buffer as IDisposable;
			DisposeItem(ref d);
		}


		/// <summary>
		/// Builds the box and the optional check mark as a TriangleList of coloured 2D vertices in
		/// one cached DrawData11, and draws it straight away. It does nothing before the device
		/// exists.
		/// </summary>
		public override void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked,
			ColorRD colorCheckBox, ColorRD colorCheckMark)
		{
			if (m_device == null)
				return;

			// 4 sides of the box, 2 triangles each.
			const int NUMBER_OF_BOX_VERTICES = 4 * 2 * 3;

			// 4 triangles
			const int NUMBER_OF_CHECKMARK_VERTICES = 4 * 3;
			int numberOfVertices = NUMBER_OF_BOX_VERTICES;
			if (isChecked)
				numberOfVertices += NUMBER_OF_CHECKMARK_VERTICES;

			float fx = x;
			float fy = y;
			float fSize = size;
			float fbw = borderWidth;
			Vector2ColorInt[] vertices;

			// The cached vertex array is reused only when its length matches, so switching between
			// checked and unchecked (24 versus 36 vertices) allocates a new array.
			if (m_ddDrawCheckBox == null)
				vertices = new Vector2ColorInt[numberOfVertices];
			else
			{
				if (m_ddDrawCheckBox.V2CI.Length == numberOfVertices)
					vertices = m_ddDrawCheckBox.V2CI;
				else
					vertices = new Vector2ColorInt[numberOfVertices];
			}

			int c = 0;
			int carb = colorCheckBox.ToArgb();
			int cam = colorCheckMark.ToArgb();

			// Set colors for all, to avoid requiring to do it for every segment place/replace.
			for (int ii = 0; ii < NUMBER_OF_BOX_VERTICES; ++ii)
				vertices[c + ii].Color = carb;

			// CheckBox
			// Top
			vertices[c].X = fx; vertices[c++].Y = fy;
			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx; vertices[c++].Y = fy + fbw;

			vertices[c].X = fx + fSize; vertices[c++].Y = fy;
			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx; vertices[c++].Y = fy;

			// Bottom
			vertices[c].X = fx; vertices[c++].Y = fy + fSize - fbw;
			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fSize;
			vertices[c].X = fx; vertices[c++].Y = fy + fSize;

			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fSize - fbw;
			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fSize;
			vertices[c].X = fx; vertices[c++].Y = fy + fSize - fbw;

			// Left
			vertices[c].X = fx; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx + fbw; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx; vertices[c++].Y = fy + fSize - fbw;

			vertices[c].X = fx + fbw; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx + fbw; vertices[c++].Y = fy + fSize - fbw;
			vertices[c].X = fx; vertices[c++].Y = fy + fSize - fbw;

			// Right
			vertices[c].X = fx + fSize - fbw; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx + fSize - fbw; vertices[c++].Y = fy + fSize - fbw;

			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fbw;
			vertices[c].X = fx + fSize; vertices[c++].Y = fy + fSize - fbw;
			vertices[c].X = fx + fSize - fbw; vertices[c++].Y = fy + fSize - fbw;

			// CheckMark
			if (isChecked)
			{
				for (int ii = 0; ii < NUMBER_OF_CHECKMARK_VERTICES; ++ii)
					vertices[c + ii].Color = cam;

				// The check mark is made of two quads, each split into two triangles, with their
				// corners placed at fixed fractions of size. One quad forms the short left stroke
				// and the other the long stroke rising to the right.
				vertices[c].X = fx + fSize * 0.15f; vertices[c++].Y = fy + fSize * 0.25f;
				vertices[c].X = fx + fSize * 0.45f; vertices[c++].Y = fy + fSize * 0.55f;
				vertices[c].X = fx + fSize * 0.45f; vertices[c++].Y = fy + fSize * 0.85f;

				vertices[c].X = fx + fSize * 0.15f; vertices[c++].Y = fy + fSize * 0.25f;
				vertices[c].X = fx + fSize * 0.45f; vertices[c++].Y = fy + fSize * 0.85f;
				vertices[c].X = fx + fSize * 0.15f; vertices[c++].Y = fy + fSize * 0.55f;

				vertices[c].X = fx + fSize * 0.45f; vertices[c++].Y = fy + fSize * 0.55f;
				vertices[c].X = fx + fSize * 0.85f; vertices[c++].Y = fy + fSize * 0.1f;
				vertices[c].X = fx + fSize * 0.45f; vertices[c++].Y = fy + fSize * 0.85f;

				vertices[c].X = fx + fSize * 0.45f; vertices[c++].Y = fy + fSize * 0.85f;
				vertices[c].X = fx + fSize * 0.85f; vertices[c++].Y = fy + fSize * 0.1f;
				vertices[c].X = fx + fSize * 0.85f; vertices[c++].Y = fy + fSize * 0.4f;
			}

			if (m_ddDrawCheckBox == null)
			{
				m_ddDrawCheckBox = new DrawData11(this);
				m_ddDrawCheckBox.PrimitiveTopology = PrimitiveTopology.TriangleList;
				m_ddDrawCheckBox.V2CI = vertices;
				m_ddDrawCheckBox.VertexCount = vertices.Length;
				m_ddDrawCheckBox.VertexStride = Vector2ColorInt.SIZE;
				m_ddDrawCheckBox.CurrentVectorSource = DrawData11.VectorSource.V2CI;
			}
			else
			{
				// The new or refilled array replaces the old one, and the dirty flag makes the
				// next upload copy the new positions and colours.
				m_ddDrawCheckBox.V2CI = vertices;
				m_ddDrawCheckBox.VertexCount = vertices.Length;
				m_ddDrawCheckBox.VertexDataDirty = true;
			}

			DrawWithDrawData(m_ddDrawCheckBox);
		}

		public override bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData drawData)
		{
			DrawData11 dd = drawData as DrawData11;
			return dd != null &&
				   dd.V3NCI != null &&
				   dd.V3NCI.Length > 0;
		}


		/// <summary>
		/// Writes the shape of drawData into the stencil buffer with a DrawToStencil state, with
		/// culling and the pixel shader off. It then switches to a UseStencil state built from the
		/// same description and binds the stencil view together with the render view. Cull mode,
		/// pixel shader and geometry shader are restored afterwards, so only the stencil and
		/// output-merger bindings stay changed for later draws.
		/// </summary>
		public override void DrawDataAsStencil(DrawData drawData)
		{
			if (drawData == null)
				return;

			DrawData11 dd = drawData as DrawData11;
			if (dd == null)
				return;

			// The stencil texture is rebuilt whenever its size no longer matches the back buffer,
			// for example after a resize.
			if (m_stencilTexture == null ||
				m_backBuffer.Description.Width != m_stencilTexture.Description.Width ||
				m_backBuffer.Description.Height != m_stencilTexture.Description.Height)
			{
				CreateDepthStencilView();
			}

			DepthStencilStateDescription dssd;

			dssd = new DepthStencilStateDescription();
			if (m_stencilState != null)
			{
				dssd = m_stencilState.Description;
			}
			if (dssd.DepthWriteMask != DepthWriteMask.All)
			{
				dssd.DepthWriteMask = DepthWriteMask.All;
			}

			DisposeItem(ref m_stencilState);
			m_stencilState = CreateStencilState(StencilUsage.DrawToStencil, dssd);


			if (dd.InputLayout == null ||
				dd.InputLayout.IsDisposed)
			{
				UpdateInputLayoutAndVectorSource(ref dd);
			}


			if (m_bRasterizerStateChanged)
			{
				UpdateRasterizeState();
			}

			if (m_lastPrimitiveTopology != dd.PrimitiveTopology)
			{
				m_context.InputAssembler.PrimitiveTopology = dd.PrimitiveTopology;
				m_lastPrimitiveTopology = dd.PrimitiveTopology;
			}

			if (!ReferenceEquals(m_lastInputLayout, dd.InputLayout))
			{
				m_context.InputAssembler.InputLayout = dd.InputLayout;
				m_lastInputLayout = dd.InputLayout;
			}

			PixelShader curPixelShader = null;

			// Only line topologies get the line offset. Every other topology is drawn with a zero
			// offset.
			PointFloat offset = new PointFloat();
			if (dd.PrimitiveTopology == PrimitiveTopology.LineList ||
				dd.PrimitiveTopology == PrimitiveTopology.LineStrip)
			{
				offset = m_pfLineOffset;
			}

			float alpha = 1.0f;

			// A non-negative TextureID selects the texture vertex shader and takes alpha from the
			// stored TextureUV. Either way, the current pixel shader is saved here and restored
			// after the stencil pass.
			if (0 <= dd.TextureID)
			{
				if (m_vertexShaderTexture2D == null)
					throw new Exception("Rendering stencil without vertex shader. Invalid situation!");

				if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderTexture2D))
				{
					m_context.VertexShader.Set(m_vertexShaderTexture2D);
					m_lastVertexShader = m_vertexShaderTexture2D;
				}
				alpha = (m_TextureUVContainer.GetItem(dd.TextureID) as TextureUV).m_alpha;

				curPixelShader = m_lastPixelShader;
			}

			else
			{
				if (m_vertexShaderPassThrough2D == null)
					throw new Exception("Rendering stencil without vertex shader. Invalid situation!");

				if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderPassThrough2D))
				{
					m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
					m_lastVertexShader = m_vertexShaderPassThrough2D;
				}

				curPixelShader = m_lastPixelShader;
			}

			// With no pixel shader bound, the draw fills only the depth-stencil target and writes
			// no colour.
			m_context.PixelShader.Set(null);
			m_lastPixelShader = null;

			UpdateVertexBuffer(ref dd, true);

			if (dd.VertexCount == 0)
				return;

			// Draw data with vertices but no stride or vector source cannot be delivered, so this
			// throws instead of drawing.
			if (dd.VertexStride == 0 || dd.CurrentVectorSource == DrawData11.VectorSource.Unknown)
				throw new Exception("DrawData11 not initialized correctly.");

			DeliverVertexBuffer(dd, true);

			// Culling is switched off for this pass so that triangles of either winding mark the
			// stencil. The old mode is kept in temp and restored below.
			CullMode temp = m_rsDesc.CullMode;
			if (temp != CullMode.None)
			{
				m_rsDesc.CullMode = CullMode.None;
				DisposeItem(ref m_rasterizerState);
				m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
				m_context.Rasterizer.State = m_rasterizerState;
			}

			m_context.OutputMerger.SetRenderTargets(m_stencilView);

			// Stencil reference value 1 is used both for the drawing pass and for the later
			// UseStencil state.
			m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);

			bool setGS = false;
			// Wide lines with adjacency data get a geometry shader, which also needs the line
			// width in the per-object buffer. Every other case unbinds any geometry shader and
			// sends a width of 1.
			if (dd.PrimitiveTopology == PrimitiveTopology.LineListWithAdjacency &&
				1.0f < dd.LineWidth && dd.V2CI != null && dd.V2CI.Length > 0)
			{
				bool setGSLineSet = false;
				SetupGSForDrawData(dd, ref setGS, ref setGSLineSet);

				UpdateConstantBufferPerObject(alpha, offset, setGS, dd.VertexCount, dd.LineWidth);
			}
			else
			{
				if (m_lastGS != null)
				{
					m_context.GeometryShader.Set(null);
					m_lastGS = null;
				}
				UpdateConstantBufferPerObject(alpha, offset, false, dd.VertexCount);
			}


			if (dd.IndexBuffer != null)
			{
				// Indices are read as 32-bit unsigned values starting at the beginning of the
				// buffer.
				m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, Format.R32_UInt, 0);
				m_context.DrawIndexed(dd.IndexCount, 0, 0);
			}
			else
			{
				m_context.Draw(dd.VertexCount, 0);
			}

			{
				// The same description is rebuilt as a UseStencil state, so subsequent draws test
				// against the stencil just written.
				dssd = this.m_stencilState.Description;
				DisposeItem(ref m_stencilState);
				m_stencilState = this.CreateStencilState(StencilUsage.UseStencil, dssd);
			}

			m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);

			m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);


			if (temp != CullMode.None)
			{
				m_rsDesc.CullMode = temp;
				DisposeItem(ref m_rasterizerState);
				m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
				m_context.Rasterizer.State = m_rasterizerState;
			}


			m_context.PixelShader.Set(curPixelShader);
			m_lastPixelShader = curPixelShader;



			if (setGS && m_lastGS != null)
			{
				m_context.GeometryShader.Set(null);
				m_lastGS = null;
			}
		}

		/// <summary>
		/// Binds the geometry and vertex shaders used for wide lines, checking the m_last* caches
		/// so no shader is bound twice. When LineJointMitering is neither Mitered nor Rounded,
		/// nothing is bound and setGS stays false, so the caller sends a line width of 1.
		/// </summary>
		private void SetupGSForDrawData(DrawData11 dd, ref bool setGS, ref bool setGSLineSet)
		{
			if (dd.LineJointMitering == LineJointMitering.Mitered)
			{
				setGS = true;
				setGSLineSet = true;
				if (!ReferenceEquals(m_lastGS, m_geometryShaderLineList))
				{
					m_context.GeometryShader.Set(m_geometryShaderLineList);
					m_lastGS = m_geometryShaderLineList;
				}
				if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderGSLine))
				{
					m_context.VertexShader.Set(m_vertexShaderGSLine);
					m_lastVertexShader = m_vertexShaderGSLine;
				}
			}
			else if (dd.LineJointMitering == LineJointMitering.Rounded)
			{
				setGS = true;
				setGSLineSet = true;
				// The rounded-line buffer in geometry-shader slot 12 is refilled only when the
				// width changed since the last fill. Otherwise the existing buffer is just bound
				// again. A width of 0 or less skips both.
				if (0.0f < dd.LineWidth)
				{
					if (m_fLastRoundedLineLineWidth != dd.LineWidth)
						UpdateConstantBufferRoundedLine(dd.LineWidth);
					else
						m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);
				}

				// m_bForceLineBeginJoint picks the shader variant named for a rounded joint at the
				// line start.
				if (m_bForceLineBeginJoint)
				{
					if (!ReferenceEquals(m_lastGS, m_geometryShaderLineListBeginRounded))
					{
						m_context.GeometryShader.Set(m_geometryShaderLineListBeginRounded);
						m_lastGS = m_geometryShaderLineListBeginRounded;
					}
				}
				else
				{
					if (!ReferenceEquals(m_lastGS, m_geometryShaderLineListRounded))
					{
						m_context.GeometryShader.Set(m_geometryShaderLineListRounded);
						m_lastGS = m_geometryShaderLineListRounded;
					}
				}

				if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderGSLine))
				{
					m_context.VertexShader.Set(m_vertexShaderGSLine);
					m_lastVertexShader = m_vertexShaderGSLine;
				}
			}
		}

		/// <summary>
		/// Uploads the per-render constants on every call, creating the buffer first if it is
		/// missing or disposed. The buffer is bound to slot 0 of the vertex and pixel shaders. It
		/// goes to slot 0 of the geometry shader only when the particle or value geometry shader
		/// exists.
		/// </summary>
		private void UpdateConstantBufferPerRender()
		{
			if (m_constantBufferPerRender == null ||
				m_constantBufferPerRender.IsDisposed)
			{
				CreateConstantBuffer();
			}

			ConstantBufferPerRender buffer = new ConstantBufferPerRender();
			buffer.ViewProjection = m_viewAndProjectionMatrix;
			buffer.EyePosition = this.m_eyePosition;

			// The world matrix is multiplied before the view-projection matrix, which matches
			// SharpDX's row-vector convention.
			buffer.WVPMatrix = m_worldMatrix * this.m_viewAndProjectionMatrix;

			// Size holds the reciprocal of the back-buffer size in pixels. For example, 1920 ×
			// 1080 gives about (0.000521, 0.000926).
			buffer.Size = new Vector2(1.0f / this.m_iBackBufferW, 1.0f / this.m_iBackBufferH);
			m_context.UpdateSubresource(ref buffer, m_constantBufferPerRender);

			m_context.VertexShader.SetConstantBuffer(0, m_constantBufferPerRender);
			m_context.PixelShader.SetConstantBuffer(0, m_constantBufferPerRender);
			if (m_geometryShaderParticle != null || m_geometryShaderValue != null)
			{
				m_context.GeometryShader.SetConstantBuffer(0,
							m_constantBufferPerRender);
			}


		}

		public override bool ZoomRectEnabled
		{
			set
			{
				m_ZoomRectEnabled = value;
			}
		}

		/// <summary>
		/// The buffer is uploaded only when a value differs from the last upload or the buffer was
		/// just created. The slot bindings are also made only then, so the code relies on the
		/// earlier bindings to slot 1 remaining in place.
		/// </summary>
		private void UpdateConstantBufferPerObject(float Alpha, PointFloat Offset, bool updateGS, int vertexCount,
			float lineWidth = 1, bool specEnabled = true)
		{
			bool created = false;
			if (m_constantBufferPerObject == null ||
				m_constantBufferPerObject.IsDisposed)
			{
				CreateConstantBufferPerObject();
				created = true;
			}

			// Without a geometry shader, the width is always sent as 1, so a stale line width
			// never forces an upload.
			if (!updateGS)
				lineWidth = 1.0f;

			// The cache stores half the line width, so the comparison halves the incoming value as
			// well. For example, a width of 3 is compared and stored as 1.5.
			if (created || m_lastConstantBufferPerObjectData.alpha != Alpha ||
				m_lastConstantBufferPerObjectData.LineWidth != (lineWidth / 2) ||
				m_lastConstantBufferPerObjectData.offsetX != Offset.X ||
				m_lastConstantBufferPerObjectData.offsetY != Offset.Y ||
				m_lastConstantBufferPerObjectData.SpecularEnabled != (specEnabled ? 1 : 0) ||
				m_lastConstantBufferPerObjectData.VertexCount != vertexCount)
			{
				m_lastConstantBufferPerObjectData.alpha = Alpha;
				m_lastConstantBufferPerObjectData.LineWidth = lineWidth / 2;
				m_lastConstantBufferPerObjectData.offsetX = Offset.X;
				m_lastConstantBufferPerObjectData.offsetY = Offset.Y;
				m_lastConstantBufferPerObjectData.SpecularEnabled = specEnabled ? 1 : 0;
				m_lastConstantBufferPerObjectData.VertexCount = vertexCount;
				m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject);
				m_context.PixelShader.SetConstantBuffer(1, m_constantBufferPerObject);
				m_context.VertexShader.SetConstantBuffer(1, m_constantBufferPerObject);

				// The geometry-shader slot is bound only when a geometry shader is in use for this
				// object.
				if (updateGS)
					m_context.GeometryShader.SetConstantBuffer(1, m_constantBufferPerObject);
			}
		}

	}


}
