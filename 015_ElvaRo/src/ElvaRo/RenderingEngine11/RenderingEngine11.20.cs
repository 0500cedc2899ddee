/*
 * Implements a group of the Direct3D 11 engine's overrides. They translate texture filter settings
 * into sampler filters, keep view and projection matrices and push their product into the
 * per-render constant buffer, upload pixel bytes into a texture while holding a lock on the device
 * context, shift or copy draw data vertex positions, and prepare each frame. Draw data arrives as
 * the base DrawData type and is cast to DrawData11; the shifting methods act on the first non-null
 * vertex source in a fixed order and mark the matching instance or vertex data dirty.
 * StartDrawingFrame refreshes constant buffers, recreates the back buffer when its size no longer
 * fits, binds target and viewport, and clears the cached last-used pipeline state.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common;


namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// The Direct3D 11 Rendering Engine
    /// </summary>
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Select filter based on constants
        /// </summary>
        /// <param name="description"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private Filter GetMaxFilter(SamplerStateDescription description, TextureFilter value)
        {
            // Each branch keeps the minification and mip parts of the current filter and replaces
            // only the magnification part with the requested one. Point and None both select point
            // magnification, and Anisotropic always returns Anisotropic. Example: current
            // MinMagMipPoint with Linear gives MinPointMagLinearMipPoint, with min and mip still
            // point.
            if (description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagLinearMipPoint;
                else if (value == TextureFilter.None) return Filter.MinLinearMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinLinearMagMipPoint;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinLinearMagPointMipLinear;
                else if (value == TextureFilter.Point) return Filter.MinLinearMagPointMipLinear;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
            {
                // Here None and Point switch magnification to point while minification stays
                // linear, so MinMagLinearMipPoint becomes MinLinearMagMipPoint.
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagLinearMipPoint;
                else if (value == TextureFilter.None) return Filter.MinLinearMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinLinearMagMipPoint;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinLinearMagPointMipLinear;
                else if (value == TextureFilter.Point) return Filter.MinLinearMagPointMipLinear;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinPointMagLinearMipPoint;
                else if (value == TextureFilter.None) return Filter.MinMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinMagMipPoint;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinPointMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinMagPointMipLinear;
                else if (value == TextureFilter.Point) return Filter.MinMagPointMipLinear;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinPointMagLinearMipPoint;
                else if (value == TextureFilter.None) return Filter.MinMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinMagMipPoint;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinPointMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinMagPointMipLinear;
                else if (value == TextureFilter.Point) return Filter.MinMagPointMipLinear;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
            {
                // From Anisotropic, Point and None share a result, as in the other branches.
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinPointMagLinearMipPoint;
                else if (value == TextureFilter.None) return Filter.MinMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinMagMipPoint;
                else throw new Exception("GetMaxFilter(): value '" + value.ToString() + "' not supported");
            }
            // A current filter matched by no branch, such as a comparison filter, falls back to
            // point for all three parts instead of throwing; only an unlisted TextureFilter value
            // throws.
            return Filter.MinMagMipPoint;
        }

        /// <summary>
        /// Select mip filter based on constants
        /// </summary>
        /// <param name="description"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private Filter GetMipFilter(SamplerStateDescription description, TextureFilter value)
        {
            // Mirror of GetMaxFilter for the mip part: minification and magnification of the
            // current filter are kept and only the mip part follows the requested value, with None
            // and Point both meaning point. Example: MinLinearMagMipPoint with Linear becomes
            // MinLinearMagPointMipLinear, and with Point it stays unchanged.
            if (description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinLinearMagPointMipLinear;
                else if (value == TextureFilter.None) return Filter.MinLinearMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinLinearMagMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinLinearMagPointMipLinear;
                else if (value == TextureFilter.None) return Filter.MinLinearMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinLinearMagMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinMagLinearMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinMagLinearMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinMagLinearMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinMagLinearMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagPointMipLinear;
                else if (value == TextureFilter.None) return Filter.MinMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinMagMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinMagPointMipLinear;
                else if (value == TextureFilter.None) return Filter.MinMagMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinMagMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinPointMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinPointMagLinearMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinPointMagLinearMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
            {
                if (value == TextureFilter.Anisotropic) return Filter.Anisotropic;
                else if (value == TextureFilter.Linear) return Filter.MinPointMagMipLinear;
                else if (value == TextureFilter.None) return Filter.MinPointMagLinearMipPoint;
                else if (value == TextureFilter.Point) return Filter.MinPointMagLinearMipPoint;
                else throw new Exception("GetMipFilter(): value '" + value.ToString() + "' not supported");
            }
            else if (description.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
            {
                // Unlike GetMaxFilter, a current Anisotropic filter stays Anisotropic for every
                // value, so this branch never throws.
                return Filter.Anisotropic;
            }
            // Unmatched current filters fall back to all-point filtering.
            return Filter.MinMagMipPoint;
        }

        public override void SetSamplerState(int sampler, ElvaRo.RenderingDefinitions.SamplerState state, int value)
        {
        }

        public override void SetSizeChanged(bool value)
        {
            m_bSizeChanged = value;
        }

        /// <summary>
        /// A negative index clears the texture for following draws; otherwise the container item is
        /// cast with as, so an item that is not a TextureUV also leaves m_textureToRender null.
        /// </summary>
        public override void SetTexture(int stage, int texture)
        {
            if (texture < 0)
            {
                m_textureToRender = null;
            }
            else
            {
                m_textureToRender = m_TextureUVContainer.GetItem(texture) as TextureUV;
            }
        }

        /// <summary>
        /// width and height are not used; the copy sizes come from the target texture's own
        /// description.
        /// </summary>
        public override void SetTextureBytes(int texture, byte[] bytes, int width, int height)
        {
            SetTextureBytes(m_TextureUVContainer.GetItem(texture) as TextureUV, bytes);
        }

        /// <summary>
        /// Write all bytes to the texture surface.
        /// </summary>
        /// <param name="texUV"></param>
        /// <param name="bytes"></param>
        private void SetTextureBytes(TextureUV texUV, byte[] bytes)
        {
            // An entry with no Direct3D texture is skipped without reading the bytes or rebuilding
            // anything.
            if (texUV.m_texture == null) return;

            Texture2D tex = texUV.m_texture;
            // The lock keeps this map, copy and unmap sequence apart from other code that locks
            // the same context, since a Direct3D 11 device context must not be used from several
            // threads at once.
            lock (m_context)
            {
                // WriteDiscard drops the previous contents of subresource 0, so the byte array has
                // to cover the whole texture; rows left unwritten hold undefined data.
                DataBox db = m_context.MapSubresource(tex, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, MapFlags.None);

                var srd = tex.Description;

                int srcpos = 0;
                // Only two layouts are handled: four bytes per pixel for B8G8R8A8_UNorm and one
                // byte per pixel for every other format. Example: width 100 in BGRA gives 400
                // bytes per row.
                int bytesPerLine = srd.Width * (tex.Description.Format == SharpDX.DXGI.Format.B8G8R8A8_UNorm ? 4 : 1);
                int dstPitch = db.RowPitch;
                // Mapped rows may be padded; when RowPitch is larger than a packed row, rows are
                // copied one by one. Example: 400-byte rows with RowPitch 512 copy 400 bytes per
                // row, stepping the destination by 512 and the source by 400.
                if (0 < dstPitch - bytesPerLine)
                {
                    // copy row by row if dest pitch is not same as basic
                    IntPtr dst = db.DataPointer;

                    for (int z = srd.Height, y = 0; y < z; ++y)
                    {
                        Marshal.Copy(bytes, srcpos, dst, bytesPerLine);
                        dst += dstPitch;
                        srcpos += bytesPerLine;
                    }
                }
                else
                {
                    // can copy all at once
                    Marshal.Copy(bytes, 0, db.DataPointer, srd.Height * bytesPerLine);
                }

                // The texture must be unmapped before the pipeline can use it again.
                m_context.UnmapSubresource(tex, 0);
            }
            // Runs after the unmap and outside the lock.
            texUV.MakeBitmapFromTexture2D();
        }

        public override void SetTransform(TransformState transformstate, Matrix matrix)
        {
            // View and Projection are stored untransposed so they can be multiplied first; the
            // world matrix is transposed on arrival and returns early because it does not feed the
            // combined matrix.
            if (transformstate == TransformState.View)
            {
                m_matrixView = matrix;
                m_bVMSet = true;
            }
            else if (transformstate == TransformState.Projection)
            {
                m_matrixProjection = matrix;
                m_bPMSet = true;
            }
            else if (transformstate == TransformState.World)
            {
                m_worldMatrix = Matrix.Transpose(matrix);
                return;
            }

            // No combined matrix is built until both flags have been set once; after that every
            // View or Projection call rebuilds it from the latest of each. Example: View, then
            // World, then Projection updates the buffer only on the Projection call.
            if (m_bVMSet && m_bPMSet)
            {

                // Row-vector order, so a point goes through view first and then projection; the
                // product is transposed once here rather than each factor.
                m_viewAndProjectionMatrix = m_matrixView * m_matrixProjection;
                m_viewAndProjectionMatrix = Matrix.Transpose(m_viewAndProjectionMatrix);

                // Pushes the new combined matrix to the per-render constant buffer immediately.
                UpdateConstantBufferPerRender();
            }
        }
        //***************************************************
        //      END SET FLAGS
        //***************************************************

        /// <summary>
        /// Set View and Projection matrices combined
        /// </summary>
        /// <param name="matrix"></param>
        public override void SetViewAndProjectionMatrix(Matrix matrix)
        {
            // Writes an already combined matrix directly without touching m_matrixView,
            // m_matrixProjection or their flags, so a later View or Projection call through
            // SetTransform replaces it once both flags are set.
            m_viewAndProjectionMatrix = Matrix.Transpose(matrix);
            UpdateConstantBufferPerRender();
        }

        public override void SetVSync(bool vSync)
        {
            m_bVSync = vSync;
        }

        public override DrawData ShiftDataX(List<DrawData> listData, float oldShiftX)
        {
            // Keeps only the first entry, shifted along X, and consumes the list, which is cleared
            // before returning except when it is null, empty or starts with null. A first entry
            // whose buffer is empty is disposed and null is returned.
            if (listData == null || listData.Count == 0 || listData[0] == null)  return null;
            else if (((DrawData11)listData[0]).BufferLength < 1)
            {
                ((DrawData11)listData[0]).Dispose();
                listData.Clear();
                return null;
            }

            DrawData11 dd = null;
            // Every entry is checked before any is disposed, so an invalid item asserts while the
            // list is still intact.
            foreach (var ldata in listData)
            {
                dd = ldata as DrawData11;
                dd.AssertIfInvalid();
            }

            var data = listData[0] as DrawData11;

            // dispose the others
            for (int i = 1; i < listData.Count; i++)
                ((DrawData11)listData[i]).Dispose();
            // The list no longer references the disposed items or the returned one, so the caller
            // owns what comes back.
            listData.Clear();

            // A zero shift returns the first entry unchanged, with nothing marked dirty.
            if (oldShiftX == 0) // nothing to shift
            {
                return data; 
            }

            int iCount = 0;
            // Only the first present source is shifted, tested in the order instance positions,
            // TV2, V2CI, V3NCI, V2V; instance positions set InstanceDataDirty while vertex sources
            // call MarkVertexDataDirty. Only X moves: oldShiftX 5 turns X 10 into 15.
            if (data.Instance2DPos != null)
            {
                for (int i = 0; i < data.Instance2DPos.Length; i++)
                    data.Instance2DPos[i].X += oldShiftX;
                data.InstanceDataDirty = true;
            }
            else if (data.TV2 != null)
            {
                iCount = data.TV2.Length;
                for (int i = 0; i < iCount; i++)
                    data.TV2[i].X += oldShiftX;
                data.MarkVertexDataDirty();
            }
            else if (data.V2CI != null)
            {
                iCount = data.V2CI.Length;
                for (int i = 0; i < iCount; i++)
                    data.V2CI[i].X += oldShiftX;
                data.MarkVertexDataDirty();
            }
            else if (data.V3NCI != null)
            {
                iCount = data.V3NCI.Length;
                for (int i = 0; i < iCount; i++)
                    data.V3NCI[i].Position.X += oldShiftX;
                data.MarkVertexDataDirty();
            }
            else if (data.V2V != null)
            {
                iCount = data.V2V.Length;
                for (int i = 0; i < iCount; i++)
                    data.V2V[i].Position.X += oldShiftX;
                data.MarkVertexDataDirty();
            }
            // With no source array present, data comes back unshifted and nothing is marked dirty.
            return data;
        }

        public override DrawData ShiftDrawData2D(DrawData data, float shiftX, float shiftY)
        {
            // Returns a shifted copy and leaves the argument itself untouched.
            DrawData11 dd11 = data as DrawData11;
            if (dd11 == null)
            {
                // A non-null argument of another type fails this assertion in debug builds; null
                // input just returns null.
                Debug.Assert(data == null, "ShiftDrawData2D called with non DrawData11 object");
                return null;
            }

            data = null;  // not needed after this. Try to find protential errors.

            dd11.AssertIfInvalid();

            // Even a zero shift returns a copy, so the caller always receives an object separate
            // from the one passed in.
            if (shiftX == 0 && shiftY == 0) return dd11.Copy();
            dd11 =  dd11.Copy();

            ShiftDrawDataXY(dd11, shiftX, shiftY);

            return dd11;
        }

        /// <summary>
        /// Shifts the X and Y of the first present source in place, and marks the vertex buffer
        /// dirty.
        /// </summary>
        void ShiftDrawDataXY(DrawData11 dd, float shiftX, float shiftY)
        {
            // Shifts in place, unlike ShiftDrawData2D which copies first.
            if (shiftX == 0 && shiftY == 0) return;

            int iCount = 0;
            // Instance positions take precedence: when present, the vertex arrays are left
            // unshifted and only InstanceDataDirty is set.
            if (dd.Instance2DPos != null)
            {
                iCount = dd.Instance2DPos.Length;
                for (int i = 0; i < iCount; i++)
                {
                    dd.Instance2DPos[i].X += shiftX;
                    dd.Instance2DPos[i].Y += shiftY;
                }
                dd.InstanceDataDirty = true;
            }
            else
            {
                // Same source order as ShiftDataX, but both X and Y move. Example: shift (2, -3)
                // turns position (10, 10) into (12, 7).
                if (dd.TV2 != null)
                {
                    iCount = dd.TV2.Length;
                    for (int i = 0; i < iCount; i++)
                    {
                        dd.TV2[i].X += shiftX;
                        dd.TV2[i].Y += shiftY;
                    }
                }
                else if (dd.V2CI != null)
                {
                    iCount = dd.V2CI.Length;
                    for (int i = 0; i < iCount; i++)
                    {
                        dd.V2CI[i].X += shiftX;
                        dd.V2CI[i].Y += shiftY;
                    }
                }
                else if (dd.V3NCI != null)
                {
                    iCount = dd.V3NCI.Length;
                    for (int i = 0; i < iCount; i++)
                    {
                        dd.V3NCI[i].Position.X += shiftX;
                        dd.V3NCI[i].Position.Y += shiftY;
                    }
                }
                else if (dd.V2V != null)
                {
                    iCount = dd.V2V.Length;
                    for (int i = 0; i < iCount; i++)
                    {
                        dd.V2V[i].Position.X += shiftX;
                        dd.V2V[i].Position.Y += shiftY;
                    }
                }
                else { }

                // Called even when none of the vertex sources is present.
                dd.MarkVertexDataDirty();
            }
        }
        //*********************************************************
        //  TV3   - 3D Textured Vertex
        //  V3NCI - 3D Non textured Vertex  
        //*********************************************************
        /// <summary>
        /// Update Polygon3D vertices for mouse pick testing.
        /// 
        /// Only for polygon.
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="worldTransform"></param>
        /// <param name="aV3NormalTextured"></param>
        /// <param name="aV3NormalNonTextured"></param>
        public override void UpdatePolygon3DMousePoints(DrawData dd, ref SharpDX.Matrix worldTransform, ref SharpDX.Vector3[] aV3NormalTextured, ref SharpDX.Vector3[] aV3NormalNonTextured)
        {
            // Anything other than DrawData11, including null, clears both output arrays.
            DrawData11 dd11 = dd as DrawData11;
            if (dd11 == null)
            {
                aV3NormalTextured = null;
                aV3NormalNonTextured = null;
                return;
            }

            Vector3 v;

            // Textured positions take precedence over non-textured ones; one output array is
            // filled and the other set to null. If neither TV3 nor V3NCI exists, both arrays stay
            // as passed in.
            if (dd11.TV3 != null)
            {
                aV3NormalNonTextured = null; // no update needed
                int iLen = dd11.TV3.Length;
                // The caller's array is reused when its length matches the vertex count, so
                // repeated calls avoid reallocating; otherwise a new array replaces it through the
                // ref.
                if (aV3NormalTextured == null || iLen != aV3NormalTextured.Length)
                    aV3NormalTextured = new Vector3[iLen];

                TextureVector3[] aTV3 = dd11.TV3;

                for (int n = 0; n < iLen; n++)
                {
                    Vector3 vec = new Vector3(aTV3[n].Position.X, aTV3[n].Position.Y, aTV3[n].Position.Z);
                    // Each position is moved by worldTransform, so the output holds transformed
                    // points rather than the stored model positions.
                    Vector3.Transform(ref vec, ref worldTransform, out v);
                    aV3NormalTextured[n].X = v.X;
                    aV3NormalTextured[n].Y = v.Y;
                    aV3NormalTextured[n].Z = v.Z;
                }
            }
            else if (dd11.V3NCI != null)
            {
                aV3NormalTextured = null; // no update needed
                int iLen = dd11.V3NCI.Length;
                if (aV3NormalNonTextured == null || iLen != aV3NormalNonTextured.Length)
                    aV3NormalNonTextured = new Vector3[iLen];

                Vector3Normal3ColorInt[] aV3NormalC = dd11.V3NCI;

                for (int n = 0; n < iLen; n++)
                {
                    Vector3 vec = new Vector3(aV3NormalC[n].Position.X, aV3NormalC[n].Position.Y, aV3NormalC[n].Position.Z);
                    Vector3.Transform(ref vec, ref worldTransform, out v);
                    aV3NormalNonTextured[n].X = v.X;
                    aV3NormalNonTextured[n].Y = v.Y;
                    aV3NormalNonTextured[n].Z = v.Z;
                }
            }
        }


        public override void StartDrawingFrame(bool allowRenderTargetChanging)
        {
            // Set at the start of every frame, before any drawing.
            m_bOITInit = true;

			// Start the FPS tracker, or do frame start to it if it already exists
			if (m_fpsTracker == null) m_fpsTracker = new FPSTracker();
			else m_fpsTracker.FrameStart();

			// The buffer pool is told the new frame number and sorts its free buffers before any
			// draw in this frame.
			if (m_Buffers != null)
            {
                m_Buffers.MarkFrameStarting(FrameCount);
                m_Buffers.SortFreeBuffers();
            }

            // The projection is rebuilt for the current back-buffer size before the per-render
            // constant buffer is uploaded, so the buffer holds this frame's matrix.
            UpdateProjectionMatrix(m_iBackBufferW, m_iBackBufferH);
            UpdateConstantBufferPerRender();

            // The per-object constant buffer is filled with fixed values at frame start, so it has
            // defined contents before the first object sets its own.
            const float dummy = 1;
            const int dummy_int = 0;
            const bool drawStencilForeground = true;
            UpdateConstantBufferPerObject(dummy, new PointFloat(),
                drawStencilForeground, dummy_int,
                dummy,
                true, dummy_int);


            // The per-render constant buffer is bound to geometry shader slot 0 only when at least
            // one of the two geometry shaders exists.
            if (m_geometryShaderParticle != null || m_geometryShaderValue != null) m_context.GeometryShader.SetConstantBuffer(0, m_constantBufferPerRender);

            // A back buffer that is missing or no longer fits m_iBackBufferW by m_iBackBufferH is
            // recreated and made the render target, and its debug name records that it was
            // replaced here.
            if (!IsRenderBufferValid(m_backBuffer, m_iBackBufferW, m_iBackBufferH))
            {
                SetRenderTarget(CreateBackBuffer(m_iBackBufferW, m_iBackBufferH));
                UpdateTextureDebugName(m_backBuffer, "StartDrawingFrame() after " + m_backBuffer.DebugName);
            }

            // The render target and the full back-buffer viewport, offset by m_viewPortOffset, are
            // bound again every frame.
            m_context.OutputMerger.SetRenderTargets(m_renderView);
            m_context.Rasterizer.SetViewport(m_viewPortOffset.X, m_viewPortOffset.Y, m_iBackBufferW, m_iBackBufferH);
            // Makes the blend state be applied again for the first draw.
            m_bBlendStateChanged = true;

            // reset last stored state
            m_lastPrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.Undefined;
            // The cached last-used state is cleared, with -1 as a clip width and line width no
            // real value equals, so nothing left from the previous frame counts as already set.
            m_lastInputLayout = null;
            m_lastClipRect.Width = -1; m_lastConstantBufferPerObjectData.LineWidth = -1;
            m_lastVertexShader = null;
            m_lastPixelShader = null;
            m_lastSamplerState = null;
            m_lastBlendState = null;
            m_lastGS = null;
            // The geometry shader is unbound to match m_lastGS being null.
            m_context.GeometryShader.Set(null);
        }


        public override bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface()
        {
            return false;
        }

        public override object StoreIndexBufferDataFromIndices(object indexBuffer, DrawData drawData, bool isDynamic)
        {
            DrawData11 dd11 = drawData as DrawData11;
            if (dd11 != null)
            {
                // The indexBuffer and isDynamic arguments are ignored; the index buffer is built
                // from the draw data itself and the one held by dd11 afterwards is returned, or
                // null for other draw data types.
                UpdateIndexBuffer(ref dd11);
                return dd11.IndexBuffer;
            }
            else
                return null;
        }


        public override object StoreVertexBufferDataFrom3DVertices(object vertexBuffer, DrawData drawData, bool isDynamic)
        {
            int vertexStrideSize;
            // Delegates and discards the stride.
            return StoreVertexBufferDataFromVertices(vertexBuffer, drawData, isDynamic, out vertexStrideSize);
        }

        public override object StoreVertexBufferDataFromVertices(object vertexBuffer, DrawData drawData, bool isDynamic, out int vertexStrideSize)
        {
            DrawData11 dd11 = drawData as DrawData11;
            vertexStrideSize = -1;
            if (dd11 != null)
            {
                // VertexDataDirty is set according to whether a buffer already exists,
                // MarkVertexDataDirty is called, and UpdateVertexBuffer then uploads into the
                // buffer kept on dd11.
                dd11.VertexDataDirty = dd11.VertexBuffer == null;
                dd11.MarkVertexDataDirty();
                UpdateVertexBuffer(ref dd11, false);
                vertexStrideSize = dd11.VertexStride;
                // The buffer stays on dd11 instead of being returned, so callers get null and read
                // only the stride, which stays -1 for other draw data types.
                return null;
            }
            else
                return null;
        }


        /// <summary>
        /// Does it implement GetSamplerState
        /// </summary>
        /// <returns></returns>
        public override bool SupportGettingSamplerState()
        {
            return false; // getting sampler state is not supported.
        }

        public override void UpdateColorFieldsInVertexBuffer(object vb, int[][] aData, int sizeX, int sizeY, bool columnsFirst, int[,] aColor)
        {
        }


        public override void UpdateIntensityGridPixelTexture(DrawData drawData, out int texture, int cols, int rows)
        {
            DrawData11 dd11 = drawData as DrawData11;
            texture = -1;
            // texture stays -1 unless the draw data has a texture whose Direct3D texture is valid
            // at cols by rows; a mismatched size leaves -1 and recreates nothing.
            if (dd11 == null || dd11.TextureID < 0 ) return;
            
            var texUV = (TextureUV)m_TextureUVContainer.GetItem(dd11.TextureID);

            if (IsRenderBufferValid(texUV.m_texture, cols, rows))
            {
                texture = dd11.TextureID;
                return;
            }
        }


        /// <summary>
        /// Update CameraMode3D.MapStencilCameraAreaIterationDrawData because ViewPort is changed.
        /// Only when resolution change.
        /// </summary>
        /// <param name="aDDSourceData"></param>
        /// <param name="aDDData"></param>
        public override void UpdateMapStencilAreaDrawData(ref DrawData[] aDDSourceData, ref DrawData[] aDDData)
        {
            // Rebuilds each destination entry as a fresh DrawData11 copied from the matching
            // source and hands a new array back through aDDData. Both arrays must hold DrawData11
            // items, source entries must be non-null, and aDDData must be at least as long as
            // aDDSourceData, because it is indexed by source position.
            if (aDDSourceData == null || aDDData == null) return;

            // ConvertAll makes new arrays, so writes to aDD reach the caller only through the
            // final assignment.
            var aDDSource = Array.ConvertAll(aDDSourceData, x => (DrawData11)x);
            var aDD = Array.ConvertAll(aDDData, x => (DrawData11)x);


            int n;
            int iLenSD = aDDSourceData.Length;


            // Colored sources get plain white in place of their own colors.
            int iColor = ColorRD.White.ToArgb();

            for (n = 0; n < iLenSD; n++)
            {
                // Make copy of data.
                aDD[n] = new DrawData11(this);
                aDD[n].PrimitiveTopology = aDDSource[n].PrimitiveTopology;
                // Only the first present source of each entry is copied, in the order TV2, V2CI,
                // V2V, V3NCI, and only positions plus the TV2 texture coordinates; other fields
                // keep their defaults. An entry with none of these stays a new DrawData11 with
                // only its topology set.
                if (aDDSource[n].TV2 != null)
                {
                    TextureVector2[] aTV2 = aDDSource[n].TV2;
                    int iArrayLen = aTV2.Length;
                    aDD[n].TV2 = new TextureVector2[iArrayLen];
                    TextureVector2[] aData = aDD[n].TV2;

                    int i;
                    for (i = 0; i < iArrayLen; i++)
                    {
                        aData[i].X = aTV2[i].X;
                        aData[i].Y = aTV2[i].Y;

                        aData[i].tex.X = aTV2[i].tex.X;
                        aData[i].tex.Y = aTV2[i].tex.Y;

                    }
                    aDD[n].TV2 = aData;
                    aDD[n].VertexCount = aData.Length;
                    // Strides are bytes per vertex: 24 for TV2, 3 * 4 = 12 for V2CI and V2V, and 7
                    // * 4 = 28 for V3NCI.
                    aDD[n].VertexStride = 24;
                    aDD[n].CurrentVectorSource = DrawData11.VectorSource.TV2;
                    // Each copy gets its own vertex buffer right away, before the next entry is
                    // built.
                    UpdateVertexBuffer(ref aDD[n], false);
                }
                else if (aDDSource[n].V2CI != null)
                {
                    Vector2ColorInt[] aV2CI = aDDSource[n].V2CI;
                    int iArrayLen = aV2CI.Length;
                    aDD[n].V2CI = new Vector2ColorInt[iArrayLen];
                    Vector2ColorInt[] aData = aDD[n].V2CI;

                    int i;
                    for (i = 0; i < iArrayLen; i++)
                    {
                        aData[i].Color = iColor;

                        aData[i].X = aV2CI[i].X;
                        aData[i].Y = aV2CI[i].Y;
                    }
                    aDD[n].V2CI = aData;
                    aDD[n].VertexCount = aData.Length;
                    aDD[n].VertexStride = 3 * 4;
                    aDD[n].CurrentVectorSource = DrawData11.VectorSource.V2CI;
                    UpdateVertexBuffer(ref aDD[n], false);
                }
                else if (aDDSource[n].V2V != null)
                {
                    Vector2Value[] aV2 = aDDSource[n].V2V;
                    int iArrayLen = aV2.Length;
                    aDD[n].V2V = new Vector2Value[iArrayLen];
                    Vector2Value[] aData = aDD[n].V2V;

                    int i;
                    for (i = 0; i < iArrayLen; i++)
                    {
                        aData[i].Position.X = aV2[i].Position.X;
                        // Only the position is copied; any other fields of the source Vector2Value
                        // keep their defaults in the copy.
                        aData[i].Position.Y = aV2[i].Position.Y;
                    }
                    aDD[n].V2V = aData;
                    aDD[n].VertexCount = aData.Length;
                    aDD[n].VertexStride = 3 * 4;
                    aDD[n].CurrentVectorSource = DrawData11.VectorSource.V2V;
                    UpdateVertexBuffer(ref aDD[n], false);
                }
                else if (aDDSource[n].V3NCI != null)
                {
                    Vector3Normal3ColorInt[] aV3NC = aDDSource[n].V3NCI;
                    int iArrayLen = aV3NC.Length;
                    aDD[n].V3NCI = new Vector3Normal3ColorInt[iArrayLen];
                    Vector3Normal3ColorInt[] aData = aDD[n].V3NCI;

                    int i;
                    for (i = 0; i < iArrayLen; i++)
                    {
                        aData[i].Color = iColor;

                        // Only position and color are written, so the remaining fields of each
                        // copied vertex keep their defaults.
                        aData[i].Position.X = aV3NC[i].Position.X;
                        aData[i].Position.Y = aV3NC[i].Position.Y;
                        aData[i].Position.Z = aV3NC[i].Position.Z;
                    }
                    aDD[n].V3NCI = aData;
                    aDD[n].VertexCount = aData.Length;
                    aDD[n].VertexStride = 7 * 4;
                    aDD[n].CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                    UpdateVertexBuffer(ref aDD[n], false);
                }
            }

            // return values.
            aDDData = aDD;
        }

    }
}
