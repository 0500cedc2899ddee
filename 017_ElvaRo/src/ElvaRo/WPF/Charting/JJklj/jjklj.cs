/*
 * Sizes, fills and draws chart geometry on a Direct3D 11 device through SharpDX. mtrqz lays out
 * one shared dynamic vertex buffer for all series and records each series' offset and size in the
 * layout, muebl fills it, and muebm draws each series from its offset with per-series constants
 * and one-shot clip resources. muecy instead writes six-vertex rectangles straight into a mapped
 * buffer and draws them per series. Device state such as topology, input layout, shaders and
 * sampler is cached in fields and only pushed to the context when the cached value differs. muebq
 * with enabled true switches to three offscreen targets with independent blending, and muebu
 * restores the state saved in mtrma, so the two calls must alternate.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.JJklj {
	internal unsafe partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq {

		/// <summary>
		/// Returns the vertex buffer wrapper for the layout, creating it on first use and writing
		/// it back through resource. Each series gets an offset (mtsow), component count (mtsox)
		/// and byte size (mtsoy), and the device buffer is reallocated only when the total no
		/// longer fits well.
		/// </summary>
		jjklg mtrqz( ref jjksk resource, double[][,] xyPoints, float[][][] singlePoints, double[][][,] multiPoints, int stride, jjkod layout ) {
			jjklg buffer = resource as jjklg;
			// Because && binds tighter than ||, this returns null when resource is some other
			// jjksk type or when layout is null.
			if ( resource != null && buffer == null || layout == null )
				return null;
			if ( buffer == null ) {
				buffer = new jjklg( this );
				resource = buffer;
			}
			int seriesCount = layout.mtpzj.Length;
			int totalBytes = 0;
			int vertexOffset = 0;
			layout.mtsow[0] = 0;
			for ( int series = 0; series < seriesCount; series++ ) {
				// With no data arrays at all, each series is marked empty with offset -1 and size
				// 0.
				if ( xyPoints == null && singlePoints == null && multiPoints == null ) {
					layout.mtsow[series] = -1;
					layout.mtsoy[series] = 0;
					continue;
				}
				int components = 2;
				layout.mtspd[series] = false;
				int pointCount = layout.mtsov[series];
				// Components per vertex: 4 when xyPoints is present, 1 for singlePoints (flagged
				// in mtspd), 2 for multiPoints. A series with no array of its own keeps its
				// earlier layout values and adds nothing to the total.
				if ( xyPoints != null && xyPoints[series] != null ) {
					components = 4;
				} else if ( singlePoints != null && singlePoints[series] != null ) {
					components = 1;
					layout.mtspd[series] = true;
					// When mtspe is set, the point count comes from mtsph instead of mtsov.
					if ( layout.mtspe[series] )
						pointCount = layout.mtsph[series];
				} else if ( multiPoints != null && multiPoints[series] != null ) {
					if ( layout.mtspe[series] )
						pointCount = layout.mtsph[series];
				} else continue;
				layout.mtsow[series] = vertexOffset;
				layout.mtsox[series] = components;
				stride = 4 * components;
				// The size is at least one back-buffer width of vertices. Example: width 800, 1000
				// points, 2 components (8 bytes each) gives max(6400, 8000) = 8000 bytes.
				int bytes = m_iBackBufferW * stride;
				if ( bytes < pointCount * stride )
					bytes = pointCount * stride;
				// Adds 25% headroom and rounds down to even. 8000 + 2000 = 10000 bytes.
				layout.mtsoy[series] = ( bytes + ( bytes >> 2 ) ) & -2;
				// Offsets count 4-byte units, rounded to even. 10000 bytes moves the next series
				// to offset 2500, which muebm turns into vertex 2500 or 1250 depending on mtspd.
				vertexOffset += ( layout.mtsoy[series] / 4 ) & -2;
				totalBytes += layout.mtsoy[series];
			}
			// Reallocates when there is no buffer, mtqzb is false, the buffer is too small, or it
			// is more than twice what is needed. A buffer between 1x and 2x the need is reused.
			if ( buffer.mtqxs == null || !buffer.mtqxs.mtqzb || buffer.mtqxs.mtqza < totalBytes || totalBytes < buffer.mtqxs.mtqza / 2 ) {
				// Another 25% is added, with a floor of mtrmq bytes per series. Example: 10000
				// needed gives 12500.
				int extra = totalBytes >> 2;
				totalBytes += extra;
				if ( totalBytes < mtrmq * seriesCount )
					totalBytes = mtrmq * seriesCount;
				jjkkz description = new jjkkz {
					mtqxu = SharpDX.Direct3D11.BindFlags.VertexBuffer,
					mtqxv = SharpDX.Direct3D11.CpuAccessFlags.Write,
					mtqxx = SharpDX.Direct3D11.ResourceOptionFlags.None,
					mtqxw = SharpDX.Direct3D11.ResourceUsage.Dynamic
				};
				// The old device buffer is released before the replacement is created, and mtrcl
				// marks that a new buffer was made.
				if ( buffer.mtqxs != null )
					buffer.mtqxs.Dispose();
				buffer.mtqxs = mtrkw.mtqws( description, totalBytes, 8, false );
				buffer.mtrcl = true;
			}
			return buffer;
		}

		void mtrra( jjklg buffer, jjkod layout ) {
			if ( buffer != null && buffer.mtqxs != null )
				mtred.InputAssembler.SetVertexBuffers( 0, new SharpDX.Direct3D11.VertexBufferBinding( buffer.mtqxs, buffer.mtqxs.mtqzi, 0 ) );
		}

		/// <summary>
		/// Ensures the buffer is sized, then hands the data to mtrrg to fill it. resource is
		/// updated even when sizing fails and returns null.
		/// </summary>
		public override void muebl( ref jjksk resource, double[][,] xyPoints, float[][][] singlePoints, double[][][,] multiPoints, jjkod layout ) {
			jjklg buffer = mtrqz( ref resource, xyPoints, singlePoints, multiPoints, 8, layout );
			resource = buffer;
			if ( buffer == null )
				return;
			mtrrg( buffer, xyPoints, singlePoints, multiPoints, layout );
		}

		void mtrrb( ) {
			mtred.GeometryShader.SetShaderResource( 3, mtrlp );
		}
			
		/// <summary>
		/// Draws one series (seriesIndex &gt;= 0) or all series (negative) from the shared buffer.
		/// It starts with series 0's mtspd flag and width and calls mtrrf again only when a series
		/// differs, is clipped, or has mtspn set.
		/// </summary>
		public override void muebm( jjksk resource, jjkod layout, int seriesIndex ) {
			jjklg buffer = resource as jjklg;
			if ( buffer == null || layout == null || buffer.mtqxs == null )
				return;
			bool singleValued = layout.mtspd[0];
			float width = layout.mtqaa[0];
			mtrrb( );
			mtrrf( buffer.mtqxs, singleValued, width );
			mtrle = layout.mtqaa[0] + 1;
			int first = 0;
			int last = layout.mtsow.Length - 1;
			if ( 0 <= seriesIndex )
				first = last = seriesIndex;
			for ( int series = first; series <= last; series++ ) {
				// Series with fewer than two points are skipped.
				if ( layout.mtsph[series] < 2 )
					continue;
				if ( !layout.mtspn[series] )
					mttdv( layout.mtspf[series] );
				if ( mtrge )
					mtrpe( );
				bool clipped = false;
				// A pending clip resource in mtspg is applied, disposed and cleared. It affects
				// only this one draw, and mttdk undoes the clip after the draw.
				if ( layout.mtspg[series] != null ) {
					clipped = true;
					jjklc clipResource = layout.mtspg[series] as jjklc;
					mttdh( layout.mtspl, 0 );
					mttdg( layout.mtspk as jjklc );
					mtteq( clipResource );
					clipResource.Dispose( );
					layout.mtspg[series] = null;
					// Clip setup can change bound state, so mtrrf is reapplied for this series.
					mtrrf( buffer.mtqxs, layout.mtspd[series], width );
				}
				mtrow( layout.mtqaa[series], false );
				if ( 1 < width )
					mtred.GeometryShader.SetConstantBuffer( 12, mtrex );
				if ( layout.mtspd[series] != singleValued || clipped || layout.mtspn[series] || layout.mtqaa[series] != width ) {
					singleValued = layout.mtspd[series];
					width = layout.mtqaa[series];
					mtrrf( buffer.mtqxs, singleValued, width );
				}
				// Per-series constants: index, width, the two mtsos values and the point count.
				// They are uploaded to mtreu and bound to slot 1 for both the vertex and geometry
				// shaders.
				mtrli.mtrvk = series;
				mtrli.mtqaa = width;
				mtrli.mtrvc = (float)layout.mtsos[series, 0];
				mtrli.mtrvb = (float)layout.mtsos[series, 1];
				mtrli.mtrao = layout.mtsph[series];
				mtred.UpdateSubresource<lhklx>( ref mtrli, mtreu );
				mtred.VertexShader.SetConstantBuffer( 1, mtreu );
				mtred.GeometryShader.SetConstantBuffer( 1, mtreu );
				// mtsow is in 4-byte units. Single-valued vertices are 4 bytes, so it is used as
				// is. Other vertices are 8 bytes, so it is halved (offset 2500 becomes vertex
				// 1250).
				if ( layout.mtspd[series] )
					mtred.Draw( layout.mtsph[series], layout.mtsow[series] );
				else
					mtred.Draw( layout.mtsph[series], layout.mtsow[series] / 2 );
				if ( clipped )
					mttdk( );
			}
		}
		/// <summary>
		/// Sets the rectangle pipeline: triangle list, input layout mtriw, shaders mtqsu and mtqth,
		/// no geometry shader, and cull mode None. Each field is compared first so unchanged state
		/// is not resent.
		/// </summary>
		public override void muecx( ) {

			if ( mtrlf != SharpDX.Direct3D.PrimitiveTopology.TriangleList ) {
				mtrlf = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
				mtred.InputAssembler.PrimitiveTopology = mtrlf;
			}

			if ( mtrlg != mtriw ) {
				mtrlg = mtriw;
				mtred.InputAssembler.InputLayout = mtrlg;
			}
			if ( mtrlj != mtqsu ) {
				mtrlj = mtqsu;
				mtred.VertexShader.Set( mtrlj );
			}
			if ( mtrlk != mtqth ) {
				mtrlk = mtqth;
				mtred.PixelShader.Set( mtrlk );
			}
			if ( mtrll != null ) {
				mtrll = null;
				mtred.GeometryShader.Set( mtrll );
			}

			mtter( jjklw.mtsca, SharpDX.Direct3D11.CullMode.None );

			if ( mtrge )
				mtrpe( );
		}

		/// <summary>
		/// Draws axis-aligned rectangles, one draw per series. Each item becomes six 12-byte
		/// vertices (x, y as floats plus a packed colour int) written into a dynamic buffer.
		/// transforms[series] holds minX, scaleX, offsetX, minY, scaleY, offsetY, start, item count
		/// and thickness at indices 0 to 8.
		/// </summary>
		public override unsafe void muecy( System.Collections.Generic.List<double[,]> rects, System.Collections.Generic.List<ColorRD> colors, System.Collections.Generic.List<double[]> transforms, System.Collections.Generic.List<jjknj[]> kinds, System.Collections.Generic.List<RectangleRD> clipRects, System.Collections.Generic.List<jjksk> clipResources, ColorRD clipColor, jjksk clipMask, ref jjksk resource, int seriesIndex ) {
			if ( rects == null || rects.Count < 1 )
				return;
			jjklg buffer = resource as jjklg;
			// A resource of any other type is disposed and replaced.
			if ( buffer == null ) {
				if ( resource != null )
					resource.Dispose( );
				buffer = new jjklg( this );
				resource = buffer;
			}
			int first = 0;
			int last = rects.Count - 1;
			if ( 0 <= seriesIndex )
				first = last = seriesIndex;
			for ( int series = first; series <= last; series++ ) {
				double[,] data = rects[series];
				int count = data.GetLength( 0 );
				ColorRD color = colors[series];
				double minX = transforms[series][0], scaleX = transforms[series][1];
				double offsetX = transforms[series][2], minY = transforms[series][3];
				double scaleY = transforms[series][4], offsetY = transforms[series][5];
				float thickness = (float)transforms[series][8];
				int stride = 12;
				int verticesPerItem = 6;
				int vertexCount = count * verticesPerItem;
				// This buffer grows to fit the largest series seen but never shrinks.
				if ( buffer.mtqxs == null || buffer.mtqxs.mtqza < vertexCount * stride ) {
					if ( buffer.mtqxs != null )
						buffer.mtqxs.Dispose( );
					jjkkz description = new jjkkz {
						mtqxu = SharpDX.Direct3D11.BindFlags.VertexBuffer,
						mtqxv = SharpDX.Direct3D11.CpuAccessFlags.Write,
						mtqxx = SharpDX.Direct3D11.ResourceOptionFlags.None,
						mtqxw = SharpDX.Direct3D11.ResourceUsage.Dynamic
					};
					buffer.mtqxs = mtrkw.mtqws( description, vertexCount * stride, stride, false );
					buffer.mtrcl = true;
				}
				SharpDX.DataBox box;
				// WriteDiscard drops the previous contents, which is fine because each series is
				// drawn before the next map. Map and unmap are serialised on mtred.
				lock ( mtred )
					box = mtred.MapSubresource( buffer.mtqxs.mtqzc, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None );
				int start = (int)transforms[series][6];
				int itemCount = (int)transforms[series][7];
				float* floatPtr = (float*)box.DataPointer.ToPointer( );
				int* intPtr = (int*)floatPtr;
				// Items are read as a ring from start. Example: count 10, start 7, five items give
				// indices 7, 8, 9, 0, 1. Only one wrap is applied, so start plus the item count
				// must not exceed twice count.
				for ( int k = 0; k < itemCount; k++ ) {
					int index = k + start;
					if ( count <= index )
						index -= count;
					double x1 = data[index, 0], y1 = data[index, 1];
					double x2 = data[index, 2], y2 = data[index, 3];
					float left, right, top, bottom;
					switch ( kinds[series][index] ) {
						// mtsfu draws a band of fixed screen thickness anchored at y1 and
						// extending along positive y. When scaleY is not positive, it is anchored
						// at y2 and extends the other way.
						case jjknj.mtsfu:
							left = (float)( ( x1 - minX ) * scaleX + offsetX );
							right = (float)( ( x2 - minX ) * scaleX + offsetX );
							if ( 0 < scaleY ) {
								bottom = (float)( offsetY + ( y1 - minY ) * scaleY );
								top = bottom + thickness;
							} else {
								top = (float)( offsetY + ( y2 - minY ) * scaleY );
								bottom = top - thickness;
							}
							break;
						// mtsfw is the mirror case: the band is anchored at y2 when scaleY is
						// positive, otherwise at y1.
						case jjknj.mtsfw:
							left = (float)( ( x1 - minX ) * scaleX + offsetX );
							right = (float)( ( x2 - minX ) * scaleX + offsetX );
							if ( 0 < scaleY ) {
								top = (float)( offsetY + ( y2 - minY ) * scaleY );
								bottom = top - thickness;
							} else {
								bottom = (float)( offsetY + ( y1 - minY ) * scaleY );
								top = bottom + thickness;
							}
							break;
						default:
							bottom = (float)( offsetY + ( y1 - minY ) * scaleY );
							top = (float)( offsetY + ( y2 - minY ) * scaleY );
							left = (float)( ( x1 - minX ) * scaleX + offsetX );
							// A zero-width rectangle is widened to thickness, centred on x.
							// Example: x maps to 100 with thickness 4, giving left 98 and right
							// 102.
							if ( x1 == x2 ) {
								left -= thickness / 2;
								right = left + thickness;
							} else {
								left = (float)( ( x1 - minX ) * scaleX + offsetX );
								right = (float)( ( x2 - minX ) * scaleX + offsetX );
							}
							break;
					}						
					*floatPtr++ = left; *floatPtr++ = top; intPtr = (int*)floatPtr; *intPtr++ = color.Color; floatPtr = (float*)intPtr;
					*floatPtr++ = left; *floatPtr++ = bottom; intPtr = (int*)floatPtr; *intPtr++ = color.Color; floatPtr = (float*)intPtr;
					*floatPtr++ = right; *floatPtr++ = top; intPtr = (int*)floatPtr; *intPtr++ = color.Color; floatPtr = (float*)intPtr;
					*floatPtr++ = right; *floatPtr++ = top; intPtr = (int*)floatPtr; *intPtr++ = color.Color; floatPtr = (float*)intPtr;
					*floatPtr++ = left; *floatPtr++ = bottom; intPtr = (int*)floatPtr; *intPtr++ = color.Color; floatPtr = (float*)intPtr;
					*floatPtr++ = right; *floatPtr++ = bottom; intPtr = (int*)floatPtr; *intPtr++ = color.Color; floatPtr = (float*)intPtr;
				}
				lock ( mtred )
					mtred.UnmapSubresource( buffer.mtqxs.mtqzc, 0 );
				// mtrpe runs when mtrge is set, after the per-series mttdv call, just as in muebm.
				mttdv( clipRects[series] );
				if ( mtrge )
					mtrpe( );
				bool clipped = false;
				if ( clipResources[series] != null ) {
					clipped = true;
					jjklc clipResource = clipResources[series] as jjklc;
					mttdh( clipColor, 0 );
					mttdg( clipMask );
					mtteq( clipResource );
					clipResource.Dispose( );
					// The clip calls can leave another pixel shader bound, so mtqth is restored
					// before drawing.
					if ( mtrlk != mtqth ) {
						mtrlk = mtqth;
						mtred.PixelShader.Set( mtrlk );
					}
				}
				// The buffer is bound here with the 12-byte stride on every series, since muebm
				// and mtrra bind it with mtqzi.
				mtred.InputAssembler.SetVertexBuffers( 0, new SharpDX.Direct3D11.VertexBufferBinding( buffer.mtqxs.mtqzc, stride, 0 ) );
				mtred.Draw( itemCount * verticesPerItem, 0 );
				if ( clipped )
					mttdk( );
			}
		}
		/// <summary>
		/// Passes the first non-null of mtqzx, mtqzy, mtqzz, mtraa and mtqzu to mtrre along with
		/// mtrae and the offset. If mtrae ends up null, muect is called; otherwise mttrn is
		/// flagged.
		/// </summary>
		public override void muebo( jjksk resource, SharpDX.Vector3 offset ) {
			jjklc item = resource as jjklc;
			if ( item == null )
				return;
			if ( item.mtqzx != null )
				mtrre( ref item.mtqzx, ref item.mtrae, offset );
			else if ( item.mtqzy != null )
				mtrre( ref item.mtqzy, ref item.mtrae, offset );
			else if ( item.mtqzz != null )
				mtrre( ref item.mtqzz, ref item.mtrae, offset );
			else if ( item.mtraa != null )
				mtrre( ref item.mtraa, ref item.mtrae, offset );
			else if ( item.mtqzu != null )
				mtrre( ref item.mtqzu, ref item.mtrae, offset );
			if ( item.mtrae == null )
				item.muect( );
			else
				item.mttrn = true;
		}

		/// <summary>
		/// Creates a single-mip, non-multisampled GPU texture usable both as a render target and as
		/// shader input. It is created with the Shared option only when mtrfu and m_bIsWPFControl
		/// are both true.
		/// </summary>
		SharpDX.Direct3D11.Texture2D mtqig( int width, int height, SharpDX.DXGI.Format format ) {
			SharpDX.Direct3D11.Texture2DDescription description = new SharpDX.Direct3D11.Texture2DDescription( );
			description.ArraySize = 1;
			description.BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource | SharpDX.Direct3D11.BindFlags.RenderTarget;
			description.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
			description.Format = format;
			description.MipLevels = 1;
			if ( mtrfu && m_bIsWPFControl )
				description.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared;
			else
				description.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
			description.SampleDescription = new SharpDX.DXGI.SampleDescription( 1, 0 );
			description.Usage = SharpDX.Direct3D11.ResourceUsage.Default;
			description.Width = width;
			description.Height = height;
			return new SharpDX.Direct3D11.Texture2D( mtrfd, description );
		}

		public override void muebq( RectangleRD area, bool enabled ) {
			// Disabling only zeroes mtpyz and rebinds mtrjl and mtree, the same targets muebu
			// restores.
			mtrfb.mtpyz = enabled ? 1f : 0f;
			mtrmr = area;
			if ( !enabled ) {
				mtred.OutputMerger.SetRenderTargets( mtrjl, mtree );
				return;
			}
			// The current blend description is saved for muebu. A second enabled call before muebu
			// would overwrite it with the modified state.
			mtrma = mtrgb;
			// Only mtrlq's size is checked, because all three textures and their views are rebuilt
			// together at the same truncated integer size.
			if ( mtrlq == null || mtrlq.Description.Width != area.Width || mtrlq.Description.Height != area.Height ) {

				//remake interactiveness resources
				if ( mtrlq != null ) mtrlq.Dispose( );
				mtrlq = mtqig( (int)area.Width, (int)area.Height, SharpDX.DXGI.Format.R16G16B16A16_Float );
				if ( mtrlt != null ) mtrlt.Dispose( );
				mtrlt = new SharpDX.Direct3D11.RenderTargetView( mtrfd, mtrlq );
				if ( mtrlw != null ) mtrlw.Dispose( );
				SharpDX.Direct3D11.ShaderResourceViewDescription viewDescription = new SharpDX.Direct3D11.ShaderResourceViewDescription( );
				viewDescription.Buffer.ElementCount = 1;
				viewDescription.Buffer.ElementOffset = 0;
				viewDescription.Buffer.ElementWidth = 16;
				viewDescription.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
				viewDescription.Format = mtrlq.Description.Format;
				viewDescription.Texture2D.MipLevels = 1;
				viewDescription.Texture2D.MostDetailedMip = 0;
				mtrlw = new SharpDX.Direct3D11.ShaderResourceView( mtrfd, mtrlq, viewDescription );
				if ( mtrlr != null ) mtrlr.Dispose( );
				mtrlr = mtqig( (int)area.Width, (int)area.Height, SharpDX.DXGI.Format.R8_UNorm );
				if ( mtrlu != null ) mtrlu.Dispose( );
				mtrlu = new SharpDX.Direct3D11.RenderTargetView( mtrfd, mtrlr );
				if ( mtrlx != null ) mtrlx.Dispose( );
				viewDescription.Buffer.ElementWidth = 4;
				viewDescription.Format = mtrlr.Description.Format;
				viewDescription.Texture2D.MipLevels = 1;
				viewDescription.Texture2D.MostDetailedMip = 0;
				mtrlx = new SharpDX.Direct3D11.ShaderResourceView( mtrfd, mtrlr, viewDescription );
				if ( mtrls != null ) mtrls.Dispose( );
				mtrls = mtqig( (int)area.Width, (int)area.Height, SharpDX.DXGI.Format.R16_Float );
				if ( mtrlv != null ) mtrlv.Dispose( );
				mtrlv = new SharpDX.Direct3D11.RenderTargetView( mtrfd, mtrls );
				if ( mtrly != null ) mtrly.Dispose( );
				viewDescription.Buffer.ElementWidth = 4;
				viewDescription.Format = mtrls.Description.Format;
				viewDescription.Texture2D.MipLevels = 1;
				viewDescription.Texture2D.MostDetailedMip = 0;
				mtrly = new SharpDX.Direct3D11.ShaderResourceView( mtrfd, mtrls, viewDescription );
			}
			// The clear happens only once per mtrlz request. Target 1 starts at 1 and the other
			// two start at 0, to suit the blend modes below.
			if ( mtrlz ) {
				mtred.ClearRenderTargetView( mtrlt, new SharpDX.Mathematics.Interop.RawColor4( 0, 0, 0, 0 ) );
				mtred.ClearRenderTargetView( mtrlu, new SharpDX.Mathematics.Interop.RawColor4( 1, 1, 1, 1 ) );
				mtred.ClearRenderTargetView( mtrlv, new SharpDX.Mathematics.Interop.RawColor4( 0, 0, 0, 0 ) );
				mtrlz = false;
			}
			mtter( jjklw.mtsbv, false );

			//blending/samplers
			mtter( jjklw.mtsbs, true );
			mudvb( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, jjkma.mtsfx );
			mudvb( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, jjkma.mtsfx );
			mtrgb = mtrrs( mtrgb );
			mtrgb.IndependentBlendEnable = true;
			// Target 0 sums its inputs. Example: two writes of 0.3 give 0.6.
			mtrgb.RenderTarget[0].IsBlendEnabled = true;
			mtrgb.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
			mtrgb.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
			mtrgb.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[0].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
			// Target 1 multiplies the destination by (1 - source). Starting from 1, two writes of
			// 0.5 leave 0.25.
			mtrgb.RenderTarget[1].IsBlendEnabled = true;
			mtrgb.RenderTarget[1].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
			mtrgb.RenderTarget[1].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
			mtrgb.RenderTarget[1].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.Zero;
			mtrgb.RenderTarget[1].SourceBlend = SharpDX.Direct3D11.BlendOption.Zero;
			mtrgb.RenderTarget[1].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
			mtrgb.RenderTarget[1].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceColor;
			mtrgb.RenderTarget[1].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
			// Target 2 keeps the largest value written, starting from 0.
			mtrgb.RenderTarget[2].IsBlendEnabled = true;
			mtrgb.RenderTarget[2].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Maximum;
			mtrgb.RenderTarget[2].BlendOperation = SharpDX.Direct3D11.BlendOperation.Maximum;
			mtrgb.RenderTarget[2].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[2].SourceBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[2].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[2].DestinationBlend = SharpDX.Direct3D11.BlendOption.One;
			mtrgb.RenderTarget[2].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
			// mtrgd is set whenever mtrgb changes here or in muebu.
			mtrgd = true;
			mtred.PixelShader.SetShaderResource( 4, null );
			mtred.PixelShader.SetShaderResource( 5, null );
			mtred.PixelShader.SetShaderResource( 6, null );
			// The sampler is recreated by mtrpl when missing or disposed, and rebound only if it
			// differs from the cached mtrlm.
			if ( mtren == null || mtren.IsDisposed )
				mtrpl( false );
			if ( mtrlm != mtren ) {
				mtred.PixelShader.SetSampler( 0, mtren );
				mtrlm = mtren;
			}

			//setup render targets
			mtred.OutputMerger.SetRenderTargets( (SharpDX.Direct3D11.DepthStencilView)null, mtrlt, mtrlu, mtrlv );
		}
		/// <summary>
		/// Undoes muebq: restores the blend description saved in mtrma, disables independent
		/// blending and targets 1 and 2, and reapplies target 0's operations and factors through
		/// mtter. It then unbinds sampler 0 and returns to the mtrjl and mtree targets.
		/// </summary>
		public override void muebu( ) {
			mtrfb.mtpyz = 0f;

			//reset blending/samplers
			mtrgb = mtrma;
			mtrgb.RenderTarget[1].IsBlendEnabled = false;
			mtrgb.RenderTarget[2].IsBlendEnabled = false;
			mtrgd = true;
			mtrgb.IndependentBlendEnable = false;
			mtrgb.RenderTarget[0].IsBlendEnabled = true;
			mtter( jjklw.mtseg, SharpDX.Direct3D11.BlendOperation.Add );
			mtter( jjklw.mtsfo, SharpDX.Direct3D11.BlendOperation.Add );
			mtter( jjklw.mtsfm, SharpDX.Direct3D11.BlendOption.One );
			mtter( jjklw.mtsby, SharpDX.Direct3D11.BlendOption.One );
			mtter( jjklw.mtsfn, SharpDX.Direct3D11.BlendOption.InverseSourceAlpha );
			mtter( jjklw.mtsbz, SharpDX.Direct3D11.BlendOption.InverseSourceAlpha );
			mtter( jjklw.mtsbs, true );
			mtter( jjklw.mtsbv, true );
			if ( mtrlm != null ) {
				mtred.PixelShader.SetSampler( 0, null );
				mtrlm = null;
			}
			mtred.OutputMerger.SetRenderTargets( mtrjl, mtree );
		}
	}
}
