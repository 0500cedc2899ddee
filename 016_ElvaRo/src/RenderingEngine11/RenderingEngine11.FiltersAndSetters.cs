/*
 * Converts engine-neutral rendering requests into Direct3D 11 state and data: texture filter
 * choices, raw texture pixels, transform matrices and per-frame pipeline setup. The filter lookups
 * take the filter already in a sampler description and change only one part of it, magnification
 * or mip, based on the requested TextureFilter. Pixel uploads and per-frame setup go through the
 * shared m_context, and texture ids resolve through m_TextureUVContainer. Vertex positions held in
 * DrawData11 arrays are shifted in place or in a copy and then flagged dirty. StartDrawingFrame
 * resets the cached last-used shaders, states, layout and topology to null or sentinel values at
 * the start of each frame.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using SharpDX.D3DCompiler;
using SharpDX;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
namespace ElvaRo.RenderingEngine11
{
	//----------------------------------------------------------------------
	// Rendering engine using Direct3D 11
	//----------------------------------------------------------------------
	#region RenderingEngine11
	internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE
	{
		#region GetMinMagFilter
		/// <summary>
		/// Gets the maximum (enlarging) filter
		/// </summary>
		private SharpDX.Direct3D11.Filter GetMaxFilter(SharpDX.Direct3D11.SamplerStateDescription description, RenderingDefinitions.TextureFilter value)
		{
			// Keeps the minification and mip parts of the current filter and sets only the
			// magnification part. Any filter not listed here, such as a comparison filter, falls
			// through to MinMagMipPoint whatever value is asked for.
			if(description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
			{// 16
				// In every listed branch, Anisotropic returns Anisotropic outright, None and Point
				// both mean point magnification, and any other TextureFilter value throws.
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
			{// 17
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
			{// 20
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
			{// 21
				// Example: MinMagMipLinear with Point becomes MinLinearMagPointMipLinear; only the
				// magnification part changes from linear to point.
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
			{// 0
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
			{// 1
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
			{// 4
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
			{// 5
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
			{// 85
				// From an anisotropic filter, Linear gives linear magnification with point
				// minification and mip, and None or Point gives all-point sampling.
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return Filter.MinPointMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else 
					throw new Exception("GetMaxFilter(): value '" + value + "' not supported");
			}
			else 
				return Filter.MinMagMipPoint;
		}

		/// <summary>
		/// Same lookup as GetMaxFilter, but it keeps the minification and magnification parts and
		/// sets only the mip part: Linear gives linear mip, None or Point gives point mip.
		/// </summary>
		private SharpDX.Direct3D11.Filter GetMipFilter(SharpDX.Direct3D11.SamplerStateDescription description, RenderingDefinitions.TextureFilter value)
		{
			if(description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
			{// 16
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
			{// 17
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
			{// 20
				// Example: MinMagLinearMipPoint with Linear becomes MinMagMipLinear; with None or
				// Point it stays unchanged.
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
			{// 21
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
			{// 0
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
			{// 1
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
			{// 4
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
			{// 5
				if(value == RenderingDefinitions.TextureFilter.Anisotropic)
					return Filter.Anisotropic;
				else if(value == RenderingDefinitions.TextureFilter.Linear)
					return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				else if(value == RenderingDefinitions.TextureFilter.None)
					return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				else if(value == RenderingDefinitions.TextureFilter.Point)
					return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				else 
					throw new Exception("GetMipFilter(): value '" + value + "' not supported");
			}
			else if(description.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
			{// 85
				// Unlike GetMaxFilter, an anisotropic filter returns Anisotropic for any value
				// without checking it, so an unsupported value does not throw on this path.
				return Filter.Anisotropic;
			}
			else 
				return Filter.MinMagMipPoint;
		}
		#endregion

		#region SetSamplerState

		public override void SetSamplerState(int sampler, RenderingDefinitions.SamplerState state, int value)
		{
		}
		#endregion

		#region SetSizeChanged
		public override void SetSizeChanged(bool value)
		{
			m_bSizeChanged = value;
		}
		#endregion

		#region SetTexture
		/// <summary>
		/// A negative id clears the texture to render; any other id is looked up in
		/// m_TextureUVContainer.
		/// </summary>
		public override void  SetTexture(int stage, int texture)
		{
			if (texture < 0)
			{
				m_textureToRender = null;
				return;
			}

			// The 'as' cast leaves m_textureToRender null if the container item is not a
			// TextureUV.
			m_textureToRender = m_TextureUVContainer.GetItem(texture) as TextureUV;
		}
		#endregion

		#region SetTextureBytes
		public override void SetTextureBytes(int texture, byte[] bytes, int width, int height)
		{
			// Resolves the id to its TextureUV and delegates; the bytes are laid out according to
			// the texture's own description.
			SetTextureBytes(m_TextureUVContainer.GetItem(texture) as TextureUV, bytes);
		}
		private void SetTextureBytes(TextureUV texUV, byte[] bytes)
		{
			// A TextureUV that has no Direct3D texture is skipped and its bytes are not copied.
			if (texUV.m_texture == null) return;
			SharpDX.Direct3D11.Texture2D texture = texUV.m_texture;
			// Holding the lock on m_context keeps map, copy and unmap together, so other code that
			// locks the same context cannot use it in between.
			lock (m_context)
			{
				// WriteDiscard hands back memory whose old contents are discarded, so the whole
				// top-level subresource 0 is rewritten below.
				var dataBox = m_context.MapSubresource(texture, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
				var description = texture.Description;
				int sourceIndex = 0;
				// Tight row size in bytes: 4 bytes per pixel for B8G8R8A8_UNorm and 1 byte for any
				// other format. Example: width 300 in BGRA gives 1200.
				int targetRowPitch = description.Width * (texture.Description.Format == SharpDX.DXGI.Format.B8G8R8A8_UNorm ? 4 : 1);
				// sourceRowPitch holds the row pitch of the mapped memory, which may be larger
				// than the tight row size.
				int sourceRowPitch = dataBox.RowPitch;
				// With padded rows, each row is copied on its own. Example: 1200-byte rows with a
				// pitch of 1280 copy 1200 bytes per row, move the texture pointer 1280 and the
				// array index 1200. Without padding, one copy of Height * targetRowPitch bytes is
				// made. Either way, bytes must hold at least that many bytes or Marshal.Copy
				// throws.
				if (0 < (sourceRowPitch - targetRowPitch))
				{
					IntPtr dataPointer = dataBox.DataPointer;
					for (int y = 0, ylim = description.Height; y < ylim; y++)
					{
						// Copy a row in source texture
						Marshal.Copy(bytes, sourceIndex, dataPointer, targetRowPitch);
						// Advance the pointer to the next row in texture
						dataPointer += sourceRowPitch;
						// Move to next source row
						sourceIndex += targetRowPitch;
					}
				}
				else
					// Copy whole texture as succeeding rows.
					Marshal.Copy(bytes, 0, dataBox.DataPointer, description.Height * targetRowPitch);
				// Every MapSubresource needs a matching UnmapSubresource before the texture can be
				// used again.
				m_context.UnmapSubresource(texture, 0);
			}
		}
		#endregion

		#region SetTransform

		public override void  SetTransform(RenderingDefinitions.TransformState transformstate, SharpDX.Matrix matrix)
		{
			// View and projection are stored with flags marking that each has been set; World is
			// transposed and stored on its own, and it returns early without touching the combined
			// matrix.
			if(transformstate == RenderingDefinitions.TransformState.View)
			{
				m_matrixView = matrix;
				m_bVMSet = true;
			}
			else if(transformstate == RenderingDefinitions.TransformState.Projection)
			{
				m_matrixProjection = matrix;
				m_bPMSet = true;
			}
			else if(transformstate == RenderingDefinitions.TransformState.World)
			{
				m_worldMatrix = SharpDX.Matrix.Transpose(matrix);
				return;
			}
			// The combined matrix is built only once both view and projection have been set. The
			// flags stay set, so from then on every later view or projection update rebuilds it as
			// view * projection and uploads it.
			if(m_bVMSet && m_bPMSet)
			{
				m_viewAndProjectionMatrix = m_matrixView * m_matrixProjection;
				m_viewAndProjectionMatrix = SharpDX.Matrix.Transpose(m_viewAndProjectionMatrix); // Transpose for shader
				UpdateConstantBufferPerRender();
			}
		}

		#endregion

		#region SetViewAndProjectionMatrix
		/// <summary>
		/// Replaces the combined matrix directly, leaving m_matrixView, m_matrixProjection and
		/// their flags untouched. A later SetTransform of View or Projection rebuilds the combined
		/// matrix from the stored pair and overwrites this one.
		/// </summary>
		public override void SetViewAndProjectionMatrix(SharpDX.Matrix matrix)
		{
			m_viewAndProjectionMatrix = SharpDX.Matrix.Transpose(matrix); // Transpose for shader
			UpdateConstantBufferPerRender();
		}
		#endregion
		#region SetVSync
		public override void SetVSync(bool vSync)
		{
			m_bVSync = vSync;
		}
		#endregion
		#region ShiftDataX
		public override RenderingEngine.DrawData ShiftDataX(List<RenderingEngine.DrawData> listData, float oldShiftX)
		{
			// A null or empty list, or a null first item, returns null and leaves the list
			// untouched.
			if (listData == null || listData.Count == 0 || listData[0] == null)
				return null;
			// When the first item has no buffer data, it is disposed, the list is cleared and null
			// is returned.
			if ((listData[0] as DrawData11).BufferLength < 1)
			{// No data
				(listData[0] as DrawData11).Dispose();
				listData.Clear();
				return null;
			}
			DrawData11 result = listData[0] as DrawData11;
			// Only the first item survives. Items from index 1 on are disposed and the list is
			// cleared, so the caller keeps nothing but the returned object.
			for (int i = 1; i < listData.Count; i++)
				(listData[i] as DrawData11).Dispose();
			listData.Clear();
			// A zero shift returns the kept item with no dirty flag set.
			if (oldShiftX == 0) return result;

			int vertexCount = 0;
			// Shift instance data positions or vertex positions
			if (result.Instance2DPos != null)
			{// Instanced line drawing
				for (int i = 0, instanceCount = result.Instance2DPos.Length; i < instanceCount; i++)
				{
					result.Instance2DPos[i].X += oldShiftX;
				}
				// Instance positions set InstanceDataDirty, while the vertex arrays below call
				// MarkVertexDataDirty instead.
				result.InstanceDataDirty = true;
			}
			else if (result.TV2 != null)
			{// Array(2)
				vertexCount = result.TV2.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					result.TV2[i].X += oldShiftX;
				}
				result.MarkVertexDataDirty();
			}
			else if (result.V2CI != null)
			{// Array(2)
				vertexCount = result.V2CI.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					result.V2CI[i].X += oldShiftX;
				}
				result.MarkVertexDataDirty();
			}
			else if (result.V3NCI != null)
			{// Array(3)
				vertexCount = result.V3NCI.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					result.V3NCI[i].Position.X += oldShiftX;
				}
				result.MarkVertexDataDirty();
			}
			else if (result.V2V != null)
			{// Array(2)
				vertexCount = result.V2V.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					result.V2V[i].Position.X += oldShiftX;
				}
				result.MarkVertexDataDirty();
			}
			return result;
		}
		#endregion
		#region ShiftDrawData2D
		/// <summary>
		/// Always returns a new copy rather than the original, or null when data is not a
		/// DrawData11.
		/// </summary>
		public override RenderingEngine.DrawData ShiftDrawData2D(RenderingEngine.DrawData data, float shiftX, float shiftY) 
		{
			DrawData11 original = data as DrawData11;
			if (original == null)
				return null;
			data = null; // Parameter no longer valid: the object reference may nave been changed
			// Even with no shift, a copy is returned, so the caller always gets an object it owns
			// separately from the original.
			if (shiftX == 0 && shiftY == 0)
				return original.Copy();
			else
			{
				var copy = original.Copy();
				ShiftDrawDataXY(copy, shiftX, shiftY);
				return copy;
			}
		}

		/// <summary>
		/// Shifts positions of dd in place along both axes, using the same array priority as
		/// ShiftDataX.
		/// </summary>
		private void ShiftDrawDataXY(DrawData11 dd, float shiftX, float shiftY)
		{
			int vertexCount;
			if (shiftX == 0 && shiftY == 0)
				return;
			vertexCount = 0;
			// Instance data positions:
			if (dd.Instance2DPos != null)
			{// Instanced line drawing
				vertexCount = dd.Instance2DPos.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					dd.Instance2DPos[i].X += shiftX;
					dd.Instance2DPos[i].Y += shiftY;
				}
				// The instanced path returns here, so MarkVertexDataDirty below is not called for
				// instance data.
				dd.InstanceDataDirty = true;
				return;
			}
			if (dd.TV2 != null)
			{// Array(2)
				vertexCount = dd.TV2.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					dd.TV2[i].X += shiftX;
					dd.TV2[i].Y += shiftY;
				}
			}
			else if (dd.V2CI != null)
			{// Array(2)
				vertexCount = dd.V2CI.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					dd.V2CI[i].X += shiftX;
					dd.V2CI[i].Y += shiftY;
				}
			}
			else if (dd.V3NCI != null)
			{// Array(3)
				vertexCount = dd.V3NCI.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					dd.V3NCI[i].Position.X += shiftX;
					dd.V3NCI[i].Position.Y += shiftY;
				}
			}
			else if (dd.V2V != null)
			{// Array(2)
				vertexCount = dd.V2V.Length;
				for (int i = 0; i < vertexCount; i++)
				{
					dd.V2V[i].Position.X += shiftX;
					dd.V2V[i].Position.Y += shiftY;
				}
			}
			// Reached for every non-instanced shift, including when none of the vertex arrays is
			// present.
			dd.MarkVertexDataDirty();
		}
		#endregion
		#region StartDrawingFrame

		public override void  StartDrawingFrame(bool allowRenderTargetChanging)
		{
			// Sets m_bOITInit at the start of each frame.
			m_bOITInit = true;
			// Initializations for actual draw call
			if (m_fpsTracker == null)
				m_fpsTracker = new Common.FPSTracker();
			else 
				m_fpsTracker.FrameStart();

			// The buffer pool is told the current FrameCount before its free buffers are sorted.
			if (m_Buffers != null)
			{
				m_Buffers.MarkFrameStarting(FrameCount);
				m_Buffers.SortFreeBuffers();
			}
			// The projection is updated for the current back-buffer size before the per-render
			// constant buffer is written.
			UpdateProjectionMatrix(m_iBackBufferW, m_iBackBufferH);
			UpdateConstantBufferPerRender();

			// Per-object constants are written once with a fixed set of arguments at the start of
			// each frame.
			UpdateConstantBufferPerObject(1, new PointFloat(), true, 0, 1, true);
			// The per-render constant buffer is bound to geometry-shader slot 0 only when at least
			// one of the two geometry shaders exists.
			if(m_geometryShaderParticle != null || m_geometryShaderValue != null)
				// Update only once per frame
				m_context.GeometryShader.SetConstantBuffer(0, m_constantBufferPerRender);

			// Initial rendering target
			if (!IsRenderBufferValid(m_backBuffer, m_iBackBufferW, m_iBackBufferH))
				SetRenderTarget(CreateBackBuffer(m_iBackBufferW, m_iBackBufferH));

			// m_renderView is bound after the back buffer may have been recreated just above.
			m_context.OutputMerger.SetRenderTargets(m_renderView);

			// The viewport starts at m_viewPortOffset and covers the full back-buffer width and
			// height.
			m_context.Rasterizer.SetViewport(m_viewPortOffset.X, m_viewPortOffset.Y, m_iBackBufferW, m_iBackBufferH);
			// The cached last-used values are reset: -1 clip width and -1 line width act as
			// sentinels no real value equals, and the default topology is Undefined.
			m_bBlendStateChanged = true;
			m_lastPrimitiveTopology = new SharpDX.Direct3D.PrimitiveTopology();
			m_lastInputLayout = null;
			m_lastClipRect.Width = -1;
			m_lastConstantBufferPerObjectData.LineWidth = -1;

			m_lastVertexShader = null;
			m_lastPixelShader = null;
			m_lastSamplerState = null;
			m_lastBlendState = null;
			m_lastGS = null;
			// Unbinding the geometry shader matches m_lastGS being null.
			m_context.GeometryShader.Set(null);
		}
		#endregion
		#region StencilTestOnRenderTargetTextureNeedsDepthStencilSurface

		public override bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface()
		{
			return false;
		}
		#endregion
		#region StoreIndexBufferDataFromIndices

		/// <summary>
		/// Uploads through UpdateIndexBuffer and returns the DrawData11's IndexBuffer; any other
		/// DrawData type gives null.
		/// </summary>
		public override object StoreIndexBufferDataFromIndices(object indexBuffer, RenderingEngine.DrawData drawData, bool isDynamic)
		{
			DrawData11 ibCurrent = drawData as DrawData11;
			if (ibCurrent != null)
			{
				UpdateIndexBuffer(ref ibCurrent);
				return ibCurrent.IndexBuffer;
			}
			return null;
		}
		#endregion
		#region StoreVertexBufferDataFrom3DVertices

		/// <summary>
		/// Delegates to StoreVertexBufferDataFromVertices and discards the stride.
		/// </summary>
		public override object StoreVertexBufferDataFrom3DVertices(object vertexBuffer, RenderingEngine.DrawData drawData, bool isDynamic)
		{
			int unusedStride; 
			return StoreVertexBufferDataFromVertices(vertexBuffer, drawData, isDynamic, out unusedStride);
		}
		#endregion

		#region StoreVertexBufferDataFromVertices
		public override object StoreVertexBufferDataFromVertices(object vertexBuffer, RenderingEngine.DrawData drawData, bool isDynamic, out int vertexStrideSize)
		{
			DrawData11 vbCurrent = drawData as DrawData11;
			// The stride stays -1 when drawData is not a DrawData11.
			vertexStrideSize = -1;
			if (vbCurrent != null)
			{
				// VertexDataDirty is set true only when no vertex buffer exists yet;
				// MarkVertexDataDirty is then called in either case before the upload.
				vbCurrent.VertexDataDirty = vbCurrent.VertexBuffer == null;
				vbCurrent.MarkVertexDataDirty();
				UpdateVertexBuffer(ref vbCurrent, false);
				// The stride is read after UpdateVertexBuffer, so it reflects the data as
				// uploaded.
				vertexStrideSize = vbCurrent.VertexStride;
				return null; // Must not use V-buffer, as it will be interpreted as a V2F vertex buffer
			}
			return null;
		}
		#endregion
		#region SupportGettingSamplerState
		public override bool SupportGettingSamplerState()
		{
			return false;
		}
		#endregion

		#region UpdateColorFieldsInVertexBuffer
		public override void UpdateColorFieldsInVertexBuffer(object vb, int[][] aData , int sizeX, int sizeY, bool columnsFirst, int[,] aColor)
		{
		}
		#endregion
		#region UpdateIntensityGridPixelTexture
		/// <summary>
		/// texture stays -1 unless drawData is a DrawData11 with a non-negative TextureID whose
		/// texture passes IsRenderBufferValid for cols and rows; in that case the same id is
		/// returned.
		/// </summary>
		public override void UpdateIntensityGridPixelTexture(RenderingEngine.DrawData drawData, out int texture, int cols, int rows)
		{
			DrawData11 ddd = drawData as DrawData11;
			texture = -1;
			if (ddd != null && 0 <= ddd.TextureID)
			{
				TextureUV texUV = m_TextureUVContainer.GetItem(ddd.TextureID) as TextureUV;
				if (IsRenderBufferValid(texUV.m_texture, cols, rows))
					texture = ddd.TextureID;
			}
		}
		#endregion

		#region UpdateMapStencilAreaDrawData
		/// <summary>
		/// Builds a new stencil DrawData11 for each source item, copying positions only. TV2 also
		/// keeps texture coordinates, V2CI and V3NCI colors are forced to white, and a source with
		/// none of these four arrays yields an empty DrawData11.
		/// </summary>
		public override void UpdateMapStencilAreaDrawData(ref RenderingEngine.DrawData[] aDDSourceData, ref RenderingEngine.DrawData[] aDDData)
		{
			if (aDDSourceData == null || aDDData == null)
				return;
			// Each element must be a DrawData11 or the cast throws InvalidCastException.
			var source = Array.ConvertAll<object, DrawData11>(aDDSourceData, x => (DrawData11)x);
			// aDDData must have at least as many elements as aDDSourceData, since every index up
			// to count is written.
			var stencil = Array.ConvertAll<object, DrawData11>(aDDData, x => (DrawData11)x);

			int count = aDDSourceData.Length;

			int color = ColorRD.White.ToArgb();
			for (int i = 0; i < count; i++)
			{
				stencil[i] = new DrawData11(this);
				stencil[i].PrimitiveTopology = source[i].PrimitiveTopology;

				if (source[i].TV2 != null)
				{
					var ff = source[i].TV2;
					int cnt = ff.Length;
					stencil[i].TV2 = new TextureVector2[cnt];
					var v2 = stencil[i].TV2;
					for (int j = 0; j < cnt; j++)
					{
						v2[j].X = ff[j].X;
						v2[j].Y = ff[j].Y;
						v2[j].tex.X = ff[j].tex.X;
						v2[j].tex.Y = ff[j].tex.Y;
					}
					stencil[i].TV2 = v2;
					stencil[i].VertexCount = v2.Length;
					// The stride is set explicitly for each vertex layout: 20 for TV2, 12 for V2CI
					// and V2V, 28 for V3NCI.
					stencil[i].VertexStride = 20;
					stencil[i].CurrentVectorSource = DrawData11.VectorSource.TV2;
					// Each new stencil item is uploaded right away through UpdateVertexBuffer.
					UpdateVertexBuffer(ref stencil[i],false);
				}
				else if (source[i].V2CI != null)
				{
					var ff = source[i].V2CI;
					int cnt = ff.Length;
					stencil[i].V2CI = new Vector2ColorInt[cnt];
					var v2 = stencil[i].V2CI;
					for (int j = 0; j < cnt; j++)
					{
						v2[j].Color = color;
						v2[j].X = ff[j].X;
						v2[j].Y = ff[j].Y;
					}
					stencil[i].V2CI = v2;
					stencil[i].VertexCount = v2.Length;
					stencil[i].VertexStride = 12;
					stencil[i].CurrentVectorSource = DrawData11.VectorSource.V2CI;
					UpdateVertexBuffer(ref stencil[i],false);
				}
				else if (source[i].V2V != null)
				{
					var ff = source[i].V2V;
					int cnt = ff.Length;
					stencil[i].V2V = new Vector2Value[cnt];
					var v2 = stencil[i].V2V;
					for (int j = 0; j < cnt; j++)
					{
						v2[j].Position.X = ff[j].Position.X;
						v2[j].Position.Y = ff[j].Position.Y;
					}
					stencil[i].V2V = v2;
					stencil[i].VertexCount = v2.Length;
					stencil[i].VertexStride = 12;
					stencil[i].CurrentVectorSource = DrawData11.VectorSource.V2V;
					UpdateVertexBuffer(ref stencil[i],false);
				} 
				else if (source[i].V3NCI != null)
				{
					var ff = source[i].V3NCI;
					int cnt = ff.Length;
					stencil[i].V3NCI = new Vector3Normal3ColorInt[cnt];
					var v2 = stencil[i].V3NCI;
					for (int j = 0; j < cnt; j++)
					{
						v2[j].Color = color;
						v2[j].Position.X = ff[j].Position.X;
						v2[j].Position.Y = ff[j].Position.Y;
						v2[j].Position.Z = ff[j].Position.Z;
					}
					stencil[i].V3NCI = v2;
					stencil[i].VertexCount = v2.Length;
					stencil[i].VertexStride = 28;
					stencil[i].CurrentVectorSource = DrawData11.VectorSource.V3NCI;
					UpdateVertexBuffer(ref stencil[i],false);
				}
			}
			// Through ref, the caller's aDDData now refers to this new array rather than the one
			// passed in.
			aDDData = stencil;
		}

		#endregion
		#region UpdatePolygon3DMousePoints
		/// <summary>
		/// Transforms vertex positions by worldTransform into world-space point arrays, filling
		/// only the array that matches the vertex kind present.
		/// </summary>
		public override void UpdatePolygon3DMousePoints(RenderingEngine.DrawData dd, ref SharpDX.Matrix worldTransform, ref SharpDX.Vector3[] aV3NormalTextured, ref SharpDX.Vector3[] aV3NormalNonTextured)
		{
			var polyDD = dd as DrawData11;
			// A non-DrawData11 input sets both output arrays to null.
			if (polyDD == null)
			{
				aV3NormalTextured = null;
				aV3NormalNonTextured = null;
				return;
			}
			SharpDX.Vector3 transformed;
			// TV3 takes priority over V3NCI. The unused output is set to null, and if neither
			// array exists, both outputs are left as they were passed.
			if (polyDD.TV3 != null)
			{
				aV3NormalNonTextured = null;
				int cnt = polyDD.TV3.Length;
				// An existing output array is reused when its length matches the vertex count;
				// otherwise a new one is allocated.
				if (aV3NormalTextured == null || cnt != aV3NormalTextured.Length)
					aV3NormalTextured = new SharpDX.Vector3[cnt];
				var sourceVertices = polyDD.TV3;
				for (int i = 0; i < cnt; i++)
				{
					var v3 = new SharpDX.Vector3(sourceVertices[i].Position.X, sourceVertices[i].Position.Y, sourceVertices[i].Position.Z);
					// Example: a world transform that translates by 10 in X maps position (1, 2,
					// 3) to (11, 2, 3).
					SharpDX.Vector3.Transform(ref v3, ref worldTransform, out transformed);
					aV3NormalTextured[i].X = transformed.X;
					aV3NormalTextured[i].Y = transformed.Y;
					aV3NormalTextured[i].Z = transformed.Z;
				}
			}
			else if (polyDD.V3NCI != null)
			{
				aV3NormalTextured = null;
				int cnt = polyDD.V3NCI.Length;
				if (aV3NormalNonTextured == null || cnt != aV3NormalNonTextured.Length)
					aV3NormalNonTextured = new SharpDX.Vector3[cnt];
				var sourceVertices = polyDD.V3NCI;
				for (int i = 0; i < cnt; i++)
				{
					var v3 = new SharpDX.Vector3(sourceVertices[i].Position.X, sourceVertices[i].Position.Y, sourceVertices[i].Position.Z);
					SharpDX.Vector3.Transform(ref v3, ref worldTransform, out transformed);
					aV3NormalNonTextured[i].X = transformed.X;
					aV3NormalNonTextured[i].Y = transformed.Y;
					aV3NormalNonTextured[i].Z = transformed.Z;
				}
			}
		}
		#endregion
	}
	#endregion
}
