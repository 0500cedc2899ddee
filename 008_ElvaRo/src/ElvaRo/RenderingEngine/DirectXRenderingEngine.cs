/*
 * Implements the engine's rendering calls on Direct3D 11 through SharpDX, working against the
 * device context held in fcwax: sampler filter mapping, texture views and uploads, transform
 * matrices, per-frame setup and CPU-side edits of vertex data. Vertex holders arrive as gtanv and
 * are cast to gtaqf, gtaqe or gtaqd, and each editing method acts only on the first non-null
 * vertex array it finds, checked in a fixed order. After editing, the holder is marked with nsotu
 * or a flag so the change is picked up later, and some paths hand it on to
 * UpdateBuiltInBufferObjects. BeginRender resets per-frame fields and rebinds the back buffer and
 * viewport, and SetTransform refreshes the vertex shader constants whenever the combined matrix
 * changes. Both MapSubresource paths lock fcwax, so a texture upload and a buffer write cannot
 * interleave on the context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Device = SharpDX.Direct3D11.Device;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class DirectXRenderingEngine : RenderingEngineBase, IDirectXInterfaceChartObject
    {
        /// <summary>
        /// Keeps the min and mag parts of the sampler's current filter and replaces only the mip
        /// part: Linear picks the mip-linear variant, while None and Point pick the mip-point
        /// variant. Anisotropic always wins. For example, a current MinMagLinearMipPoint with
        /// Linear gives MinMagMipLinear, and a current MinLinearMagPointMipLinear with Point gives
        /// MinLinearMagMipPoint.
        /// </summary>
        SharpDX.Direct3D11.Filter ConvertTextureFilter(SamplerStateDescription oldFilter, TextureFilter newFilter)
        {
            //samplerFilter depends on what we have already set for the sampler state.
            if (oldFilter.Filter == Filter.MinLinearMagMipPoint)
            {
                // A TextureFilter value outside the four handled ones throws here; every branch
                // for a recognised old filter ends with the same throw.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.MinLinearMagPointMipLinear)
            {
                // The old filter already has a linear mip, so Linear leaves it as it is, and None
                // or Point drop the mip back to point.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.MinMagLinearMipPoint)
            {
                // Min and mag stay linear here; only the mip choice follows the new filter.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.MinMagMipLinear)
            {
                // The same mapping as the MinMagLinearMipPoint branch, because both share linear
                // min and mag.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.MinMagMipPoint)
            {
                // With point min and mag, Linear adds only mip interpolation.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.MinMagPointMipLinear)
            {
                // The same mapping as the MinMagMipPoint branch, because the min and mag parts
                // match.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.MinPointMagLinearMipPoint)
            {
                // Point min with linear mag is kept, and the mip part follows the new filter.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.MinPointMagMipLinear)
            {
                // The same mapping as the MinPointMagLinearMipPoint branch.
                if (newFilter == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                else if (newFilter == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                else if (newFilter == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
                else if (newFilter == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
                else
                    throw new Exception("Unknown texture filter: " + newFilter.ToString() + gtbbp.ljpln(62257));
            }
            else if (oldFilter.Filter == Filter.Anisotropic)
            {
                // An anisotropic sampler stays anisotropic whatever filter is asked for, so no
                // exception is thrown on this path.
                return SharpDX.Direct3D11.Filter.Anisotropic;
            }
            else
            {
                // Any other current filter, such as a comparison filter, falls back to all-point
                // sampling rather than throwing.
                return SharpDX.Direct3D11.Filter.MinMagMipPoint;
            }
        }

        /// <summary>
        /// Has no body, so the sampler state and texture unit passed in have no effect in this
        /// engine.
        /// </summary>
        public override void SetTextureUsageFlags(int textureIndex, ElvaRo.RenderingDefinitions.SamplerState samplerState, int textureUnitNumber)
        {
        }

        /// <summary>
        /// Only records the flag in fcvzd; nothing in this method touches the device.
        /// </summary>
        public override void EnableAntiAlias(bool b)
        {
            fcvzd = b;
        }

        /// <summary>
        /// Returns null when the map has no texture in krveq, so callers must accept a missing
        /// view.
        /// </summary>
        SharpDX.Direct3D11.ShaderResourceView CreateTextureView(TextureMaps textureMap)
        {
            Texture2D tex = textureMap.krveq;
            if (tex == null)
                return null;
            // A multisampled texture is resolved first, and the resolved texture is written back
            // into the map so that later calls find a single-sample texture and skip this step.
            if (1 < tex.Description.SampleDescription.Count)
            {
                ResampleMultisampled(ref tex);
                textureMap.krveq = tex;
            }
            // The view covers only mip level 0, in the texture's own format.
            var desc = new SharpDX.Direct3D11.ShaderResourceViewDescription
            {
                Buffer = { ElementCount = 1, ElementOffset = 0, ElementWidth = 4, FirstElement = 0, },
                Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D,
                Format = tex.Description.Format,
                Texture2D = { MipLevels = 1, MostDetailedMip = 0, }
            };
            // Each call creates a new view on the device in fcwbx; the caller owns it and must
            // dispose it.
            return new SharpDX.Direct3D11.ShaderResourceView(this.fcwbx, tex, desc);
        }
        
        /// <summary>
        /// A negative index clears the selection; an index whose stored entry is not a TextureMaps
        /// also leaves fcwio null because of the as cast.
        /// </summary>
        public override void SelectTextureMap(int dataSetIndex, int textureIndex)
        {
            if (textureIndex < 0)
                fcwio = null;
            else
                fcwio = Storage.Get(textureIndex) as TextureMaps; 
        }

      
        /// <summary>
        /// Looks up the map by dataSetIndex and copies the bytes; the row size and height used come
        /// from the texture's description, not from w and h.
        /// </summary>
        public override void UpdateTexture(int dataSetIndex, byte[] image, int w, int h)
        {
            UploadImageDataToGpu((Storage.Get(dataSetIndex) as TextureMaps), image);

        }

        /// <summary>
        /// A map without a GPU texture is skipped silently, with no error.
        /// </summary>
        void UploadImageDataToGpu(TextureMaps currentTextureMap, byte[] image)
        {
            if (currentTextureMap.krveq == null)
                return;
            var tex2d = currentTextureMap.krveq;
            // Locking the context serializes this Map/Unmap pair with the buffer write in
            // LockDynamicBufferObjectForWriteAccess.
            lock (this.fcwax)
            {
                // WriteDiscard throws away the old contents, so the whole image has to be written
                // on every update.
                SharpDX.DataBox dataBox =  this.fcwax.MapSubresource(tex2d, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
                Texture2DDescription desc = tex2d.Description;
                int sourceOffset = 0;
                // Four bytes per pixel for B8G8R8A8_UNorm and one byte for any other format, e.g.
                // width 100 BGRA gives 400 bytes per row.
                int rowbytes = desc.Width * ((tex2d.Description.Format == SharpDX.DXGI.Format.B8G8R8A8_UNorm) ? 4 : 1);
                int destPitch = dataBox.RowPitch;
                // When the driver pads rows (RowPitch larger than the packed row), rows are copied
                // one at a time, for example advancing the destination by 512 and the source by
                // 400; otherwise one block copy of Height times rowbytes is enough.
                if (0 < (destPitch - rowbytes))
                {
                    IntPtr destinationPtr = dataBox.DataPointer;
                    int height = desc.Height;
                    for (int y = 0; y < height; y++)
                    {
                        // The image must hold at least Height times rowbytes bytes, or
                        // Marshal.Copy throws ArgumentOutOfRangeException.
                        Marshal.Copy(image, sourceOffset, destinationPtr, rowbytes);
                        destinationPtr += destPitch;
                        sourceOffset += rowbytes;
                    }
                }
                else
                {
                    System.Runtime.InteropServices.Marshal.Copy(image, 0, dataBox.DataPointer, desc.Height * rowbytes);
                }
                // Unmapping hands the written texture back to the GPU and must pair with the map
                // above.
                this.fcwax.UnmapSubresource(tex2d, 0);
            }
        }

        /// <summary>
        /// Projection and view are stored separately, each with a flag that records it has been
        /// set; the combined matrix is rebuilt only after both have arrived at least once.
        /// </summary>
        public override void SetTransform(TransformState state, SharpDX.Matrix matrix)
        {
            if (state == TransformState.Projection)
            {
                // fcvwj marks that a projection has been stored.
                fcvwh = matrix;
                fcvwj = true;
            }
            else if (state == TransformState.View)
            {
                // fcvwk marks that a view has been stored.
                fcvwi = matrix;
                fcvwk = true;
            }
            else if (state == TransformState.World)
            {
                // The world matrix is stored transposed and returns early, so it never triggers a
                // rebuild of the combined projection matrix.
                fcwht = SharpDX.Matrix.Transpose(matrix);
                return;
            }

            // The flags are not cleared in this file, so once both are set any later projection or
            // view call, and any other state value that falls through, recomputes and uploads the
            // product.
            if (fcvwj && fcvwk)
            {
                // Multiplies the stored projection by the stored view, in that order, then
                // transposes the product as the world matrix is transposed.
                m_usedMatrixProjection = fcvwh * fcvwi;
                m_usedMatrixProjection = SharpDX.Matrix.Transpose(m_usedMatrixProjection);
                this.UpdateVSParameteres();

            }
        }

        /// <summary>
        /// Replaces the combined matrix directly, bypassing the stored projection and view and
        /// their flags, and uploads it at once.
        /// </summary>
        public override void SetTransform(SharpDX.Matrix matrix)
        {
            this.m_usedMatrixProjection = SharpDX.Matrix.Transpose(matrix);
            UpdateVSParameteres();
        }
      
        /// <summary>
        /// Only records the flag in m_bVSync.
        /// </summary>
        public override void EnableVSync(bool b)
        {
            m_bVSync = b;
        }

        /// <summary>
        /// Keeps only the first gtaqe in results, disposes every other entry and empties the
        /// caller's list, then shifts the X of each vertex by getFactorX.
        /// </summary>
        gtanv FlattenLines(List<gtanv> results, float getFactorX)
        {
            int i;
            for (i = 1; i < results.Count; i++)
                (results[i] as gtaqe).Dispose();
            gtaqe trianglesVerts = results[0] as gtaqe;
            // The list is cleared before the offset is applied, so the caller's list is empty even
            // when nothing is shifted.
            results.Clear();

            // A zero offset returns the first holder unchanged, without calling nsotu.
            if (getFactorX == 0)
                return trianglesVerts;

            // Only the first non-null array is shifted, checked in the order apflt, apflw, apflx,
            // apfly, apflz, apfma; for example X 10 with getFactorX 2.5 becomes 12.5.
            int stripCount = 0;
            if (trianglesVerts.apflt != null)
            {
                stripCount = trianglesVerts.apflt.Length;
                for (i = 0; i < stripCount; i++)
                    trianglesVerts.apflt[i].X += getFactorX;
                // nsotu marks the holder after its vertices change, and each shifting branch ends
                // with it.
                trianglesVerts.nsotu();
            }
            else if (trianglesVerts.apflw != null)
            {
                stripCount = trianglesVerts.apflw.Length;
                for (i = 0; i < stripCount; i++)
                    trianglesVerts.apflw[i].koqiy.X += getFactorX;
                trianglesVerts.nsotu();
            }
            else if (trianglesVerts.apflx != null)
            {
                stripCount = trianglesVerts.apflx.Length;
                for (i = 0; i < stripCount; i++)
                    trianglesVerts.apflx[i].scuub.X += getFactorX;
                trianglesVerts.nsotu();
            }
            else if (trianglesVerts.apfly != null)
            {
                stripCount = trianglesVerts.apfly.Length;
                for (i = 0; i < stripCount; i++)
                    trianglesVerts.apfly[i].dswtn.X += getFactorX;
                trianglesVerts.nsotu();
            }
            else if (trianglesVerts.apflz != null)
            {
                stripCount = trianglesVerts.apflz.Length;
                for (i = 0; i < stripCount; i++)
                    trianglesVerts.apflz[i].jopvo.X += getFactorX;
                trianglesVerts.nsotu();
            }
            else if (trianglesVerts.apfma != null)
            {
                stripCount = trianglesVerts.apfma.Length;
                for (i = 0; i < stripCount; i++)
                    trianglesVerts.apfma[i].hfqyj.X += getFactorX;
                trianglesVerts.nsotu();
            }

            return trianglesVerts;

        }

		/// <summary>
		/// Returns null for a missing list or a missing first entry; otherwise it hands the work to
		/// FlattenLines for gtaqe holders or shifts a gtaqf holder here.
		/// </summary>
		public override gtanv DefineLine(List<gtanv> results, float getFactorX)
		{
			if(results == null || results.Count==0 || results[0] == null)
				 return null;
			// A first holder with mnepd below 1 is disposed and the list is cleared, so the caller
			// gets null and no leftover holders.
			if((results[0] as gtaqd).mnepd < 1)
			{
				(results[0] as gtaqd).Dispose();
				results.Clear();
				return null;
			}

			// Triangle holders take the FlattenLines path; every other holder must be a gtaqf from
			// here on.
			if (results[0] as gtaqe != null)
            	return FlattenLines(results, getFactorX);

			gtaqf retVal = results[0] as gtaqf;
            int i;
			// Every entry after the first is disposed, leaving only the returned holder alive.
			for(i = i = 1; i < results.Count; i++)
	 	   		(results[i] as gtaqf).Dispose();
			
			results.Clear();
			// Iterate through points and add OX.
			if(getFactorX == 0)
				return retVal;

			// As in FlattenLines, only the first non-null array is shifted, in the order apfmt,
			// apfmk, apfmm, apfmp, apfmn.
			int nPointCount = 0;
            if (retVal.apfmt != null)
            {
                nPointCount = retVal.apfmt.Length;
                var points = retVal.apfmt;
                for (i = 0; i < nPointCount; i++)
                    points[i].X += getFactorX;
                // The apfmt branch sets wscag instead of calling nsotu.
                retVal.wscag = true;
            }
            else if (retVal.apfmk != null)
            {
                nPointCount = retVal.apfmk.Length;
                var points = retVal.apfmk;
                for (i = 0; i < nPointCount; i++)
                    points[i].iyhni += getFactorX;
                retVal.nsotu();
            }
            else if (retVal.apfmm != null)
            {
                // The apfmm branch counts apfmg entries rather than the array length, so slots
                // beyond apfmg are left unchanged.
                nPointCount = retVal.apfmg;
                var points = retVal.apfmm;
                for (i = 0; i < nPointCount; i++)
                    points[i].dvaep += getFactorX;
                retVal.nsotu();
            }
            else if (retVal.apfmp != null)
            {
                nPointCount = retVal.apfmp.Length;
                var points = retVal.apfmp;
                for (i = 0; i < nPointCount; i++)
                    points[i].npjhv.X += getFactorX;
                retVal.nsotu();
            }
            else if (retVal.apfmn != null)
            {
                nPointCount = retVal.apfmn.Length;
                var points = retVal.apfmn;
                for (i = 0; i < nPointCount; i++)
                    points[i].fjwej.X += getFactorX;
                retVal.nsotu();
            }

            return retVal;
		}

		/// <summary>
		/// Returns null for anything that is not a gtaqf, and otherwise a copy made by nuofn,
		/// shifted by sx and sy when either one is non-zero.
		/// </summary>
		public override gtanv CopyToNewBuffer(gtanv src, float sx, float sy)
		{
			if(!(src is gtaqf))
				return null;
			gtaqf source = src as gtaqf;
			// Setting src to null clears only the local parameter; the caller's reference is
			// unaffected.
			src = null;
            // Absolutely no movement - = just copy
			if(sx== 0 && sy == 0)
				return source.nuofn();

			// Movement in either direction required, creates new structure.
			gtaqf dest = (gtaqf)source.nuofn();

			// The shift is applied to the copy, so the source vertices stay unchanged.
			DoCopyToNewBuffer(dest, sx, sy);

			return dest;
		}

		/// <summary>
		/// Adds sx to X and sy to Y of the first non-null array among apfmt, apfmk, apfmm and
		/// apfmp; a holder with only apfmn, or with none of these, is not moved but is still marked
		/// with nsotu.
		/// </summary>
		void DoCopyToNewBuffer(gtaqf dest, float sx, float sy)
		{
			if(sx== 0 && sy == 0)
				return;

			int nPointCount = 0;
            // The apfmt branch sets wscag and returns early, so it skips the nsotu call at the
            // end.
            if (dest.apfmt != null)
            {
                nPointCount = dest.apfmt.Length;
                var retVal = dest.apfmt;
                for (int i = 0; i < nPointCount; i++)
                {
                    retVal[i].X += sx;
                    retVal[i].Y += sy;
                }
                dest.wscag = true;
                return;
            }
            else if (dest.apfmk != null)
            {
                nPointCount = dest.apfmk.Length;
                var retVal = dest.apfmk;
                for (int i = 0; i < nPointCount; i++)
                {
                    retVal[i].iyhni += sx;
                    retVal[i].iyhnj += sy;
                }
            }
            else if (dest.apfmm != null)
            {
                // As in DefineLine, apfmm uses apfmg as its element count.
                nPointCount = dest.apfmg;
                var retVal = dest.apfmm;
                for (int i = 0; i < nPointCount; i++)
                {
                    retVal[i].dvaep += sx;
                    retVal[i].dvaeq += sy;
                }
            }
            else if (dest.apfmp != null)
            {
                nPointCount = dest.apfmp.Length;
                var retVal = dest.apfmp;
                for (int i = 0; i < nPointCount; i++)
                {
                    retVal[i].npjhv.X += sx;
                    retVal[i].npjhv.Y += sy;
                }
            }

            // Marks the holder after its positions were moved.
            dest.nsotu();
        }

		/// <summary>
		/// Must run before the frame's draws, because it restores the render target, viewport and
		/// shader constants and clears the per-frame fields that the drawing code reads.
		/// </summary>
		public override void BeginRender(bool b)
		{
			// Creates fcwcy on the first frame and resets it with ocrkj on later frames, so the
			// object is reused across frames.
			fcwjz = true;
			if(fcwcy == null)
				fcwcy = new gtawk();
			else
				fcwcy.ocrkj();

			// fcwiw is given the current FrameCount before quvxv runs.
			if(fcwiw != null)
			{
				fcwiw.quvyc(FrameCount);
				fcwiw.quvxv();
			}
            // Sized to the current back buffer on every frame.
            CreateOrbitAndZoomRingBuffer(this.m_iBackBufferW, this.m_iBackBufferH);
			UpdateVSParameteres();

			// Uploads a fixed set of geometry parameters so each frame starts from the same
			// values.
			UpdateVSParametereGeometry(1, new PointFloat(),true, 0, -1,0, 1,false,false,false,1, true, 0, new ColorRD());

			// The geometry-stage constant buffer is bound only when fcweo or fcwep exists.
			if (fcweo != null || fcwep != null)
				fcwax.GeometryShader.SetConstantBuffer(0, fcwbi);
			// If CheckCreateTexture fails for the current back buffer size, a new back buffer
			// texture and render view are created before binding.
			if(!CheckCreateTexture(fcwcb,this.m_iBackBufferW,this.m_iBackBufferH))
                CreateRenderViewForBackBuffer(CreateTexture2DForBackBuffer(this.m_iBackBufferW, this.m_iBackBufferH));
			fcwax.OutputMerger.SetRenderTargets(this.fcway);
            // The viewport starts at the fcwce offset, spans the back buffer size and uses the
            // full 0 to 1 depth range.
            fcwax.Rasterizer.SetViewport(this.fcwce.X, this.fcwce.Y, this.m_iBackBufferW, this.m_iBackBufferH, 0, 1);

            // These per-frame fields go back to Undefined, null or -1 each frame so nothing from
            // the previous frame carries over.
            fcwcw = true;
			fcwjf = PrimitiveTopology.Undefined;
			fcwjg = null;
			fcwjh.Width = -1; 
			fcwji.rjesf = -1;
			fcwjj = null;
			fcwjk = null; 
			fcwjm = null;
			fcwjn = null;

			fcwjl = null;
			// Unbinding the geometry shader leaves the constant buffer bound above in place on
			// that stage.
			this.fcwax.GeometryShader.Set(null);
		}

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool EndRender()
        {
			return false;
        }


        /// <summary>
        /// For a gtaqf, releases its content through ReleaseContent and returns its apfna; any
        /// other input gives null.
        /// </summary>
        public override object Geometrybuffer(object buffer, gtanv vertices, bool fastHardwareCopy)
		{
			gtaqf source;
			source = vertices as gtaqf;
			if(source != null)
			{
				ReleaseContent(ref source);
				return source.apfna;
			}
			return null;
		}
		public override object VertexBufferUpdate(object buffer, gtanv vertices, bool fastHardwareCopy)
		{
			int i;
			return  VertexBufferUpdate(buffer,vertices,fastHardwareCopy,out i);
		}
		/// <summary>
		/// Marks gtaqd holders (wscaf true when apfln is null, then nsotu) and passes them to
		/// UpdateBuiltInBufferObjects; the method always returns null, and only readFrom carries a
		/// result.
		/// </summary>
		public override object VertexBufferUpdate(object buffer, gtanv vertices, bool fastHardwareCopy,out int readFrom)
		{
			gtaqd source = vertices as gtaqd;
			readFrom = -1;
			if(source != null)
			{
				source.wscaf = (source.apfln == null);
				source.nsotu();
				UpdateBuiltInBufferObjects(source,false);
                // readFrom receives apflp, the value that the CopyVertexBuffers branches set to
                // 24, 12 or 28; it stays -1 for non-gtaqd input.
                readFrom = source.apflp;
                return null;
            }
            else
                return null;
        }
            

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool BufferReadableByRead()
        {
            return false;
        }



		/// <summary>
		/// Has no body, so decoration updates have no effect in this engine.
		/// </summary>
		public override void UpdateDecorations(object decorationsUpdateStream, int[][] rectCountIn, int stripCountIn, int stripSNumber, bool isHorizontal, int[,] borderStripNumbersAndPos)
		{
        }


        /// <summary>
        /// lockCount stays -1 unless the holder is a gtaqf with apfkh of zero or more and
        /// CheckCreateTexture succeeds for that texture at getStripCount by size.
        /// </summary>
        public override void LockDynamicBufferObjectForReadAccess(gtanv item, out int lockCount, int getStripCount, int size)
        {
            lockCount = -1;
            gtaqf vertices = item as gtaqf;
            if (vertices != null && vertices.apfkh >= 0)
            {
                // The storage entry at apfkh is expected to be a TextureMaps; any other type
                // yields null here.
                TextureMaps r = Storage.Get(vertices.apfkh) as TextureMaps;
                if (CheckCreateTexture(r.krveq, getStripCount, size))
                {
                    lockCount = vertices.apfkh;
                }
            }
        }

        /// <summary>
        /// Builds a new gtaqf for each source holder, keeping its topology and copying only
        /// positions, and replaces the caller's dest array with the new ones.
        /// </summary>
        public override void CopyVertexBuffers(ref gtanv[] source, ref gtanv[] dest)
        {
            if (source == null || dest == null)
                return;

            gtaqf[] sources = Array.ConvertAll<gtanv, gtaqf>(source, item => item as gtaqf);
            gtaqf[] results = Array.ConvertAll<gtanv, gtaqf>(dest, item => item as gtaqf);
            // The loop length comes from source, while results takes its length from dest.
            int count = source.Length;
            // Colour channels of copied points are set to white rather than copied from the
            // source.
            int white = ColorRD.White.ivhfw();

            for (int i = 0; i < count; i++)
            {
                // Each result is a new gtaqf, so whatever objects dest held before are not reused.
                results[i] = new gtaqf(this);
                results[i].apflr = sources[i].apflr;
                // Only the first non-null array in the order apfmk, apfmm, apfmn, apfmp is copied;
                // a source with none of them yields a holder that carries only the topology.
                if (sources[i].apfmk != null)
                {
                    gtank[] srcPoints = sources[i].apfmk;
                    int length = srcPoints.Length;
                    gtank[] points = new gtank[length];
                    for (int k = 0; k < length; k++)
                    {
                        points[k].iyhni = srcPoints[k].iyhni;
                        points[k].iyhnj = srcPoints[k].iyhnj;
                        points[k].iyhnl.X = srcPoints[k].iyhnl.X;
                        points[k].iyhnl.Y = srcPoints[k].iyhnl.Y;
                    }
                    results[i].apfmk = points;
                    results[i].apflo = points.Length;
                    // apflp is 24 and apfmj is yffdm for apfmk data; the other branches use 12 and
                    // yffdo, 12 and yffdp, and 28 and yffdr.
                    results[i].apflp = 24;
                    results[i].apfmj = gtaqf.okowx.yffdm;
                    UpdateBuiltInBufferObjects(results[i], false);
                }
                else if (sources[i].apfmm != null)
                {
                    gtanh[] srcPoints = sources[i].apfmm;
                    int pointCount = sources[i].apfmg;
                    bool created;
                    // ceihz prepares the result's apfmm for pointCount entries before the loop
                    // fills it.
                    ceihz(results[i], pointCount, out created);
                    // apfmg is set to the source count, since this holder type tracks its fill
                    // count apart from the array length.
                    results[i].apfmg = pointCount;
                    gtanh[] points = results[i].apfmm;
                    for (int k = 0; k < pointCount; k++)
                    {
                        points[k].dvaer = white;
                        points[k].dvaep = srcPoints[k].dvaep;
                        points[k].dvaeq = srcPoints[k].dvaeq;
                    }
                    results[i].apflo = pointCount;
                    results[i].apflp = 12;
                    results[i].apfmj = gtaqf.okowx.yffdo;
                    UpdateBuiltInBufferObjects(results[i], false);
                }
                else if (sources[i].apfmn != null)
                {
                    gtani[] srcPoints = sources[i].apfmn;
                    int length = srcPoints.Length;
                    gtani[] points = new gtani[length];
                    for (int k = 0; k < length; k++)
                    {
                        points[k].fjwej.X = srcPoints[k].fjwej.X;
                        points[k].fjwej.Y = srcPoints[k].fjwej.Y;
                    }
                    results[i].apfmn = points;
                    results[i].apflo = points.Length;
                    results[i].apflp = 12;
                    results[i].apfmj = gtaqf.okowx.yffdp;
                    UpdateBuiltInBufferObjects(results[i], false);
                }
                else if (sources[i].apfmp != null)
                {
                    gtamz[] srcPoints = sources[i].apfmp;
                    int length = srcPoints.Length;
                    gtamz[] points = new gtamz[length];
                    for (int k = 0; k < length; k++)
                    {
                        points[k].npjhx = white;
                        points[k].npjhv.X = srcPoints[k].npjhv.X;
                        points[k].npjhv.Y = srcPoints[k].npjhv.Y;
                        points[k].npjhv.Z = srcPoints[k].npjhv.Z;
                    }
                    results[i].apfmp = points;
                    results[i].apflo = points.Length;
                    results[i].apflp = 28;
                    results[i].apfmj = gtaqf.okowx.yffdr;
                    UpdateBuiltInBufferObjects(results[i], false);
                }
            }

            // Because dest is ref, the caller now holds the new array and its old entries are no
            // longer referenced through it.
            dest = results;
        }

        /// <summary>
        /// Transforms each vertex position by matrix into one of the two output arrays and sets the
        /// other to null; apfml fills colorPositions and takes precedence over apfmp, which fills
        /// texturePositions.
        /// </summary>
        public override void TransformVertexPositions(gtanv vertices, ref SharpDX.Matrix matrix, ref SharpDX.Vector3[] colorPositions, ref SharpDX.Vector3[] texturePositions)
        {
            gtaqf source = vertices as gtaqf;
            // Input that is not a gtaqf clears both outputs.
            if (source == null)
            {
                colorPositions = null;
                texturePositions = null;
                return;
            }

            SharpDX.Vector3 transformed;
            if (source.apfml != null)
            {
                texturePositions = null;
                int count = source.apfml.Length;
                // The caller's array is reused when its length matches, which avoids a new
                // allocation each call.
                if (colorPositions == null || count != colorPositions.Length)
                    colorPositions = new SharpDX.Vector3[count];
                gtanl[] points = source.apfml;
                for (int i = 0; i < count; i++)
                {
                    SharpDX.Vector3 position = new SharpDX.Vector3(points[i].vqtel.X, points[i].vqtel.Y, points[i].vqtel.Z);
                    SharpDX.Vector3.Transform(ref position, ref matrix, out transformed);
                    colorPositions[i].X = transformed.X;
                    colorPositions[i].Y = transformed.Y;
                    colorPositions[i].Z = transformed.Z;
                }
                return;
            }

            // When neither apfml nor apfmp is present, both outputs keep what the caller passed
            // in.
            if (source.apfmp != null)
            {
                colorPositions = null;
                int count = source.apfmp.Length;
                if (texturePositions == null || count != texturePositions.Length)
                    texturePositions = new SharpDX.Vector3[count];
                gtamz[] points = source.apfmp;
                for (int i = 0; i < count; i++)
                {
                    SharpDX.Vector3 position = new SharpDX.Vector3(points[i].npjhv.X, points[i].npjhv.Y, points[i].npjhv.Z);
                    SharpDX.Vector3.Transform(ref position, ref matrix, out transformed);
                    texturePositions[i].X = transformed.X;
                    texturePositions[i].Y = transformed.Y;
                    texturePositions[i].Z = transformed.Z;
                }
            }
        }

        /// <summary>
        /// Updates the Y values of a grid of quads stored as six vertices per cell in apfmp or
        /// apfml (apfmp first), either in parallel through HelperJob2 when apfmv exists, or by
        /// scrolling each row one cell left and filling the last cell from bufSrcRef and
        /// referenceOffSetZNY.
        /// </summary>
        public override void Geometryvertexpositions(ref gtanv src, ref gtanv srcRef, ref gtanv dstRef, ref object bufSrc, ref object bufDst, ref float[] bufSrcRef, ref gtary renderType, ref float[,] referenceOffSetZNY, int j, int m, int getStripCount, bool keepOriginal, bool removeSource, bool toDevicePositions, bool skipGeometryBuffer)
        {
            HelperJob2 helperJob = new HelperJob2();
            // j becomes the strip count used for indexing, and getStripCount goes into _size.
            helperJob._getStripCount = j;
            helperJob._size = getStripCount;
            helperJob._renderedItemW = src as gtaqf;
            gtaqf source = srcRef as gtaqf;
            gtaqf destinationSrcRef = dstRef as gtaqf;
            if ((helperJob._renderedItemW.apfmp != null) || (helperJob._renderedItemW.apfml != null))
            {
                if (helperJob._renderedItemW.apfmv != null)
                {
                    helperJob._outputData = bufSrcRef;
                    // DoWorkOnArray runs once for each of the m rows and writes through bufSrcRef.
                    Parallel.For(0, m, helperJob.DoWorkOnArray);
                    if (!keepOriginal)
                    {
                        if (helperJob._renderedItemW.apfmp != null)
                            PrepareForRemove<gtamz>(helperJob._renderedItemW.apfmp, helperJob._getStripCount, m, removeSource);
                        else
                            PrepareForRemove<gtanl>(helperJob._renderedItemW.apfml, helperJob._getStripCount,m, removeSource);
                    }

                    if (source != null)
                        source = helperJob._renderedItemW;
                    else if (destinationSrcRef != null)
                        destinationSrcRef = helperJob._renderedItemW;

                    // Pushes the edited holder to the device, optionally builds the geometry
                    // buffer into bufDst, and switches renderType to epdqv.
                    if (toDevicePositions)
                    {
                        bufSrc = null;
                        this.VertexBufferUpdate(bufSrc, helperJob._renderedItemW, false);
                        if(!skipGeometryBuffer)
                            bufDst = Geometrybuffer(bufDst, helperJob._renderedItemW, false);
								
                        renderType = gtary.epdqv;

                    }
                    // Only the parallel path sets wscah before returning.
                    helperJob._renderedItemW.wscah = true;
                    return;
                }
                // With J strips each row has J-1 cells of six vertices. Each cell takes the Y
                // values of the next one; for J=4 and row i=1, cell 1's vertices 24..29 go to
                // 18..23 and cell 2's vertices 30..35 go to 24..29. The array needs at least
                // (m-1)*(J-1)*6 entries.
                for (int i = 0; i < m - 1; i++)
                {
                    int index = i * (helperJob._getStripCount - 1);
                    for (int j2 = 1; j2 < helperJob._getStripCount - 1; j2++)
                    {
                        int offset = (index + j2) * 6;
                        for (int k = 0; k < 6; k++)
                        {
                            if (helperJob._renderedItemW.apfmp != null)
                                helperJob._renderedItemW.apfmp[(offset - 6) + k].npjhv.Y = helperJob._renderedItemW.apfmp[offset + k].npjhv.Y;
                            else
                                helperJob._renderedItemW.apfml[(offset - 6) + k].vqtel.Y = helperJob._renderedItemW.apfml[offset + k].vqtel.Y;
                        }
                    }
                }
                // The last cell of each row (J-2) is refilled; for J=4 and i=1 the base index is
                // (3+2)*6=30.
                for (int i = 0; i < m - 1; i++)
                {
                    int lastStrip = helperJob._getStripCount - 2;
                    int baseIndex = ((i * (helperJob._getStripCount - 1)) + lastStrip) * 6;
                    if (helperJob._renderedItemW.apfmp != null)
                    {
                        // Vertices 0 and 2 take the reference Y values of rows i and i+1, vertices
                        // 1 and 5 take bufSrcRef[i] and bufSrcRef[i+1], and vertices 3 and 4
                        // repeat 2 and 1, so the two triangles share an edge.
                        helperJob._renderedItemW.apfmp[baseIndex].npjhv.Y = referenceOffSetZNY[lastStrip, i];
                        helperJob._renderedItemW.apfmp[baseIndex + 1].npjhv.Y = bufSrcRef[i];
                        helperJob._renderedItemW.apfmp[baseIndex + 2].npjhv.Y = referenceOffSetZNY[lastStrip, i + 1];
                        helperJob._renderedItemW.apfmp[baseIndex + 3].npjhv.Y = helperJob._renderedItemW.apfmp[baseIndex + 2].npjhv.Y;
                        helperJob._renderedItemW.apfmp[baseIndex + 4].npjhv.Y = helperJob._renderedItemW.apfmp[baseIndex + 1].npjhv.Y;
                        helperJob._renderedItemW.apfmp[baseIndex + 5].npjhv.Y = bufSrcRef[i + 1];
                    }
                    else
                    {
                        helperJob._renderedItemW.apfml[baseIndex].vqtel.Y = referenceOffSetZNY[lastStrip, i];
                        helperJob._renderedItemW.apfml[baseIndex + 1].vqtel.Y = bufSrcRef[i];
                        helperJob._renderedItemW.apfml[baseIndex + 2].vqtel.Y = referenceOffSetZNY[lastStrip, i + 1];
                        helperJob._renderedItemW.apfml[baseIndex + 3].vqtel.Y = helperJob._renderedItemW.apfml[baseIndex + 2].vqtel.Y;
                        helperJob._renderedItemW.apfml[baseIndex + 4].vqtel.Y = helperJob._renderedItemW.apfml[baseIndex + 1].vqtel.Y;
                        helperJob._renderedItemW.apfml[baseIndex + 5].vqtel.Y = bufSrcRef[i + 1];
                    }
                }
                // Unless the original is kept, the edited array is prepared for removal, passing
                // whether the topology is TriangleList.
                if (!keepOriginal)
                {
                    if (helperJob._renderedItemW.apfmp != null)
                        PrepareForRemove<gtamz>(helperJob._renderedItemW.apfmp, removeSource, helperJob._renderedItemW.apflr == PrimitiveTopology.TriangleList);
                    else
                        PrepareForRemove<gtanl>(helperJob._renderedItemW.apfml, removeSource, helperJob._renderedItemW.apflr == PrimitiveTopology.TriangleList);
                }
            }
        }

        /// <summary>
        /// Writes one float per value into a mapped vertex buffer, accepting either a VertexBuffer
        /// wrapper (via ieipy) or a raw buffer; a null or disposed buffer is skipped.
        /// </summary>
        public override void LockDynamicBufferObjectForWriteAccess(object bufferObject, int dataCount, int getStripCount, bool fromFloatArray, ref double[][] data, ref float[,] dataArray)
        {
            SharpDX.Direct3D11.Buffer buffer = null;
            if (bufferObject is VertexBuffer)
            {
                buffer = (bufferObject as VertexBuffer).ieipy;
            }
            else
                buffer = bufferObject as SharpDX.Direct3D11.Buffer;
            if ((buffer != null) && (!buffer.IsDisposed))
            {
                lock (this.fcwax)
                {
                    SharpDX.DataStream stream;
                    // WriteNoOverwrite keeps the existing buffer contents, so only the selected
                    // float of each vertex changes and the other fields stay intact.
                    this.fcwax.MapSubresource(buffer, SharpDX.Direct3D11.MapMode.WriteNoOverwrite, SharpDX.Direct3D11.MapFlags.None, out stream);
                    if (stream != null)
                    {
                        // Vertices are 24 bytes (six floats) apart, and the value goes at byte 16,
                        // the fifth float. Value number n = j*dataCount+i lands at 16+24n; with
                        // dataCount 3 the first strip writes offsets 16, 40 and 64, and the second
                        // writes 88, 112 and 136.
                        int stride = 6 * 4;
                        float singleValue;
                        int position = 16;
                        int bytesWritten = 0;
                        for (int j = 0; j < getStripCount; j++)
                        {
                            for (int i = 0; i < dataCount; i++)
                            {
                                // With data present, fromFloatArray picks data[i][j] and otherwise
                                // data[j][i]; without data the value comes from dataArray[i, j].
                                if ((data != null))
                                {
                                    if (fromFloatArray)
                                        singleValue = (float)data[i][j];
                                    else
                                        singleValue = (float)data[j][i];
                                }
                                else
                                    singleValue = dataArray[i, j];

                                // The stream is repositioned for every value because consecutive
                                // values are a stride apart, not packed.
                                stream.Seek(position, SeekOrigin.Begin);
                                stream.Write<float>(singleValue);
                                bytesWritten += 1 * 4;
                                position += stride;
                            }
                        }
                        // Unmaps subresource 0 before the stream is disposed, ending the write.
                        this.fcwax.UnmapSubresource(buffer, 0);
                        stream.Dispose();
                    }
                }
            }
        }
    }
}
