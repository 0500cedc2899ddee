/*
 * Handles per-frame Direct3D 9 work for the rendering engine: binding render targets and beginning
 * the scene, ending it and presenting, text measurement and drawing, texture and render-target
 * creation, and vertex uploads. StartDrawingFrame runs before drawing and EndDrawingFrame after
 * it. Between them the device draws into the auxiliary or save surface, which is copied to the
 * back buffer at the end for non-WPF hosts. For WPF hosts it draws into the current render target,
 * whose reference is kept in m_lastRenderStartSurface and disposed later. Text calls branch on
 * m_fontsQuality: High uses GDI+ measurement and drawing, and any other value uses Direct3D fonts
 * with sprites. Textures and render targets live in m_TextureUVContainer and are handed out as
 * integer IDs; the checking creators return -1 when they fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D9;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using ERT = ElvaRo.WPF.BindableCharting.EngineMessageType;
using PointF = ElvaRo.RenderingDefinitions.PointFloat;
using RectangleF = ElvaRo.RenderingDefinitions.RectangleRD;
using SizeF = ElvaRo.RenderingDefinitions.SizeFloat;
using TextureFilter = SharpDX.Direct3D9.TextureFilter;
using Direct3D9 = SharpDX.Direct3D9;



namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : RenderingEngineBase
	{		
		#region DirectX 9		
		/// <summary>
		/// Uploads an array of vertex structs into a Direct3D vertex buffer, replacing the caller's
		/// buffer through the ref parameter when its byte size no longer matches. Null or empty
		/// data leaves vb untouched. The size is the element count times the marshalled size of the
		/// first element, so 100 vertices of a 16-byte struct need 1600 bytes; a buffer of any
		/// other size is disposed and recreated.
		/// </summary>
		void UpdateVertexBuffer<T>( ref VertexBufferExt vb, T[] data ) where T : struct
		{
			if( data != null && data.Length > 0 )
			{
				int iVBSize = data.Length * Marshal.SizeOf( data[ 0 ] );

				if( vb != null && vb.Description.SizeInBytes != iVBSize )
				{
					DisposeVertexBuffer( vb );
					vb = null;
				}

				if( vb == null ) 
				{		
					// New buffers are write-only in the default pool and are registered through
					// AddVertexBufferToList, with their size recorded in the Tag.
					vb = new VertexBufferExt( this, m_dxDevice, 
						iVBSize, Usage.WriteOnly, VertexFormat.Diffuse | VertexFormat.Position, Pool.Default );

					BufferExtInfo vbInfo = new BufferExtInfo();
					vbInfo.SizeInBytes = iVBSize;
					vb.Tag = vbInfo;

					AddVertexBufferToList( vb );
				}
				
				// Discard lets the driver hand back fresh memory instead of waiting on a buffer
				// the GPU may still use; the whole buffer is rewritten, so the old content is
				// never needed.
				using(DataStream vbStream = vb.Lock( 0, iVBSize, LockFlags.Discard ))
				{
					vbStream.WriteRange<T>( data );
					vb.Unlock();
				}
			}
		}

		/// <summary>
		/// Builds the combined view-projection matrix, then, when any margin is set, appends a
		/// translation that shifts the result in normalized device coordinates.
		/// </summary>
		Matrix GetTransformMatrixForViewport()
		{
			Matrix m = m_matrixView * m_matrixProjection;			

			if( m_iMarginLeft != 0 || m_iMarginTop != 0 || m_iMarginRight != 0 || m_iMarginBottom != 0 )
			{
				float backBufferWidth = m_iBackBufferW - m_iMarginLeft - m_iMarginRight;
				float backBufferHeight = m_iBackBufferH - m_iMarginTop - m_iMarginBottom;

				// Device x and y span 2 units across the drawable area, so 2 * margin / size
				// converts a pixel margin into that space. With an 800-pixel back buffer and left
				// and right margins of 50, the width is 700 and x moves by -100/700, about -0.143.
				// Because the translation sits in the fourth row, it is scaled by w and survives
				// the perspective divide as a fixed offset.
				Matrix mViewport = new Matrix( 1, 0, 0, 0,
											   0, 1, 0, 0,
											   0, 0, 1, 0,
											   -2 * m_iMarginLeft / backBufferWidth, 2 * m_iMarginTop / backBufferHeight, 0, 1 );
				
				m *= mViewport;
			}
			
			return m;
		}

		/// <summary>
		/// Draws indexed primitives straight from managed arrays. The vertex declaration comes from
		/// the runtime type of the first vertex, and the index format from the index element type.
		/// When m_IsPrimitiveVerticesPalettedByValue is set, the declaration already on the device
		/// is left in place. Null or empty arrays draw nothing.
		/// </summary>
		void SlicingDrawIndexedUserPrimitives<T, U>( PrimitiveType primitiveType, T[] vertices, U[] indices ) where T : struct where U : struct
		{
			if( vertices == null || vertices.Length == 0 || indices == null || indices.Length == 0 )
				return;

			if( !m_IsPrimitiveVerticesPalettedByValue )
			{
				if( vertices[ 0 ] is Colored2DVertexDirectX )
					m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
				else if( vertices[ 0 ] is PositionColored )
					m_dxDevice.VertexDeclaration = m_vdPositionColored;
				else if( vertices[ 0 ] is PositionValue )
					m_dxDevice.VertexDeclaration = m_vdPositionValue;
				else if( vertices[ 0 ] is FastNotColored2DVertex )
					m_dxDevice.VertexDeclaration = m_vdFastNotColored2DVertexNotTransformed;
				else if( vertices[ 0 ] is NotColored2DVertexDirectX )
					m_dxDevice.VertexDeclaration = m_vdNotColored2DVertexNotTransformed;
				else if( vertices[ 0 ] is PositionNormalColored )
					m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
				else if( vertices[ 0 ] is PositionNormalValue )
					m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
				else if( vertices[ 0 ] is TransformedColoredTextured )
					m_dxDevice.VertexDeclaration = m_vdTransformedColoredTextured;
				else if( vertices[ 0 ] is FastPaletted2DVertexDirectX )
					m_dxDevice.VertexDeclaration = m_vdPalettedFastColored2DVertex;
				else
				{
					// Any unlisted vertex type falls back to the fast colored declaration, which
					// needs device support; without it a warning is emitted and nothing is drawn.
					if( !m_bFastVerticesSupported )
					{
						EmitEngineMessage( MessageSeverity.Warning, ERT.FastVertexFormatIsNotSupported, SharedExtensions.ToString( ERT.FastVertexFormatIsNotSupported ), "Can't draw with vertices", this, this, DateTime.Now );
						return;
					}
					m_dxDevice.VertexDeclaration = m_vdFastColored2DVertex;
				}
			}

			// uint indices are drawn as 32-bit; every other element type is read as 16-bit values.
			Format indexFormat = Format.Index16;
			if( indices[ 0 ] is uint )
				indexFormat = Format.Index32;

			if( primitiveType == PrimitiveType.TriangleList )
			{
				int vertexCount = vertices.Length;
				int indexCount = indices.Length;
				int verticesPerPrimitive = 3;

				// Large index arrays are drawn in slices that stay under the device limit; every
				// slice keeps the whole vertex array in range.
				if( indexCount > m_iMaxVertexBufferPrimitiveCount )
				{
					int startIndex = 0;
					int sliceCount = 0;
					while( startIndex < indexCount )
					{
						sliceCount = indexCount - startIndex;
						if( sliceCount > m_iMaxVertexBufferPrimitiveCount )
							sliceCount = m_iMaxVertexBufferPrimitiveCount;
						// Each slice is trimmed to whole triangles. For example, a limit of 1000
						// gives slices of 999 indices, which is 333 triangles.
						sliceCount -= sliceCount % verticesPerPrimitive;
						if( sliceCount == 0 )
							break;

						// The start index advances by slice while the minimum vertex index stays 0
						// and the vertex count covers the whole array, so indices keep referring
						// to the same vertices in every slice.
						m_dxDevice.DrawIndexedUserPrimitives<U, T>( primitiveType, startIndex, 0, 0, vertexCount, sliceCount / verticesPerPrimitive, indices, indexFormat, vertices );
						startIndex += sliceCount;
					}
					return;
				}

				// Integer division drops a trailing partial triangle: 10 indices draw 3 triangles.
				m_dxDevice.DrawIndexedUserPrimitives<U, T>( primitiveType, 0, vertexCount, indices.Length / 3, indices, indexFormat, vertices );
			}
		}

		/// <summary>
		/// Rebuilds the device for the new size by delegating to ResetDevice.
		/// </summary>
		public override void RecreateGraphicsDevice( int iWidth, int iHeight, bool isXP )
		{
			ResetDevice( iWidth, iHeight, isXP );
		}

		public override void Clear(  ColorRD color, float depth = 1.0f, int stencil = 0  )
		{
			if( m_dxDevice == null )
				return;

            // The engine color's channels are passed in blue, green, red, alpha order to build the
            // BGRA value the device clear takes.
            RawColorBGRA color4 = new RawColorBGRA(color.B, color.G, color.R, color.A);

			// Color, depth and stencil buffers are cleared in one call; depth defaults to 1.0, the
			// far value, and stencil to 0.
			m_dxDevice.Clear( ClearFlags.Target | ClearFlags.ZBuffer | ClearFlags.Stencil, color4, depth, stencil );	
		}

		/// <summary>
		/// Prepares the device for a new frame: resets the three Set flags, binds the render target
		/// for this host and calls BeginScene. Device errors raised here become a warning message
		/// rather than an exception, and BeginScene is skipped if the failure came before it.
		/// </summary>
		public override void StartDrawingFrame( bool allowRenderTargetChanging )
		{					
			m_bWTSet = false;
			m_bVMSet = false;
			m_bPMSet = false;
	
			try
			{
				// Not at WPFControl usage because WPF manages this buffer (BackBufer)
				if( allowRenderTargetChanging && m_bUseAuxSurface )
				{
					// The auxiliary surface wins over the save surface when both flags are set;
					// EndDrawingFrame uses the same order when copying to the back buffer.
					m_dxDevice.SetRenderTarget( 0, m_surfaceAuxRenderTarget );
					m_dxDevice.DepthStencilSurface = m_surfaceAuxDepthStencil;
				}					
				else if( allowRenderTargetChanging && m_bUseSaveSurface )
				{
					m_dxDevice.SetRenderTarget( 0, m_surfaceSaveRenderTarget );
					m_dxDevice.DepthStencilSurface = m_surfaceSaveDepthStencil;
				}
				else if( m_bIsWPFControl )
				{
					// Dispose one frame late to prevent crash for maybe problem NVidia drivers
					if( m_lastRenderStartSurface != null && !m_lastRenderStartSurface.IsDisposed )
						m_lastRenderStartSurface.Dispose();

					// GetRenderTarget returns a new reference to the current target; it is kept in
					// m_lastRenderStartSurface and released at the next frame start or in
					// EndDrawingFrame after Present.
					m_lastRenderStartSurface = m_dxDevice.GetRenderTarget( 0 );
					m_dxDevice.SetRenderTarget( 0, m_lastRenderStartSurface );										
				}

				m_dxDevice.BeginScene();
			}
			catch(SharpDXException)
			{
				EmitEngineMessage( MessageSeverity.Warning, ERT.RenderInvalidCall, SharedExtensions.ToString( ERT.RenderInvalidCall ), "BeginScene call failed.\nAre you drawing from a thread without synchronizing it with main program thread?\nUse Invoke or BeginInvoke method.", this, this, DateTime.Now );
			}
		}

		/// <summary>
		/// Ends the scene without presenting; EndDrawingFrame calls the device's EndScene directly
		/// and does not go through this method.
		/// </summary>
		public override void EndScene()
		{
			if( m_dxDevice == null )
				return;
			m_dxDevice.EndScene();
		}

		/// <summary>
		/// Finishes a frame and maps device results to EnumEndDrawingFrameResult. The auxiliary or
		/// save surface is copied to the back buffer before EndScene. EndScene errors return early
		/// without Present, and Present runs only when neither skipPresent nor errorState is set.
		/// When Present is skipped, presentResult stays Success and the frame reports OK.
		/// </summary>
		public override EnumEndDrawingFrameResult EndDrawingFrame( bool skipPresent, bool errorState = false )
		{
			if( m_dxDevice == null )
				return EnumEndDrawingFrameResult.NoDevice;

			if( !m_bIsWPFControl )
			{
				// Not at WPFControl usage because WPF manages this buffer (BackBufer)
				if( m_bUseAuxSurface )
				{
					// GetBackBuffer adds a reference, so the surface is disposed right after the
					// StretchRectangle copy; TextureFilter.None copies without filtering.
					Surface surfaceBackBuffer = m_dxDevice.GetBackBuffer( 0, 0 );
					m_dxDevice.StretchRectangle( m_surfaceAuxRenderTarget, surfaceBackBuffer, TextureFilter.None );
					surfaceBackBuffer.Dispose();
				}					
				else if( m_bUseSaveSurface )
				{
					Surface surfaceBackBuffer = m_dxDevice.GetBackBuffer( 0, 0 );
					m_dxDevice.StretchRectangle( m_surfaceSaveRenderTarget, surfaceBackBuffer, TextureFilter.None );
					surfaceBackBuffer.Dispose();
				}
			}

			Result deviceResultAfterEndScene = Direct3D9.ResultCode.Success;
			try
			{
				m_dxDevice.EndScene();
			}
			catch(SharpDXException ex)
			{
				deviceResultAfterEndScene = ex.ResultCode;
			}
			
			// The frame counter goes up whenever the device exists, even when EndScene failed.
			m_uiFrameCount++;

			if( deviceResultAfterEndScene == Direct3D9.ResultCode.DeviceNotReset )
			{
				return EnumEndDrawingFrameResult.DeviceNotReset;
			}
			else if( deviceResultAfterEndScene == Direct3D9.ResultCode.DeviceLost )
			{
				return EnumEndDrawingFrameResult.DeviceLost;					
			}
			else if( deviceResultAfterEndScene != Direct3D9.ResultCode.Success )
			{
				System.Diagnostics.Debug.WriteLine( "Draw Frame :" + deviceResultAfterEndScene.ToString() );
				return EnumEndDrawingFrameResult.OtherError;
			}
            // Try block silently intercepts SharpDXException from unmanaged code
			try
			{
                Result presentResult = Direct3D9.ResultCode.Success;
                // Debugging crashes at Present call
                try
                {
                    if( !skipPresent && !errorState )
                    {
                        m_dxDevice.Present();
                    }
                }
                catch( SharpDXException ex )
                {
                    presentResult = ex.ResultCode;
                }

                // Dispose one frame late to prevent crash for maybe problem NVidia drivers
                if( m_bIsWPFControl
                    && m_lastRenderStartSurface != null
                    && !m_lastRenderStartSurface.IsDisposed )
                    m_lastRenderStartSurface.Dispose();

				// By this point the WPF render target reference has been released whatever Present
				// returned, so the returns below hold no surface.
				if( presentResult == Direct3D9.ResultCode.DeviceNotReset )
				{
					System.Diagnostics.Debug.WriteLine( "DeviceNotReset!" );
					return EnumEndDrawingFrameResult.DeviceNotReset;
				}
				else if( presentResult == Direct3D9.ResultCode.DeviceLost )
				{
					System.Diagnostics.Debug.WriteLine( "DeviceLost!" );
					return EnumEndDrawingFrameResult.DeviceLost;					
				}
				else if( presentResult == Direct3D9.ResultCode.PresentOccluded )
				{
					// Occlusion and mode-change codes get their own results rather than
					// OtherError, and their debug messages include m_uiCounterPresentAlwaysNull.
					System.Diagnostics.Debug.WriteLine( "Window is occluded (either with an explicit, full-coverage, opaque child, or another top-level opaque window) and is in the process of being covered or uncovered" + ". Counter value = " + m_uiCounterPresentAlwaysNull);
					return EnumEndDrawingFrameResult.WindowOccluded;
				}
				else if( presentResult == Direct3D9.ResultCode.PresentModeChanged )
				{
					System.Diagnostics.Debug.WriteLine( "Indicates that the content was not presented because something outside of the application, such as opening or moving a window or mode changed, impacted the DXGI output" + ". Counter value = " + m_uiCounterPresentAlwaysNull);
					return EnumEndDrawingFrameResult.PresentModeChanged;
				}
				else if( presentResult != Direct3D9.ResultCode.Success )
				{
					System.Diagnostics.Debug.WriteLine( "Draw Frame :" + presentResult.ToString() );
					return EnumEndDrawingFrameResult.OtherError;
				}
				else
				{
					return EnumEndDrawingFrameResult.OK;
				}
			}
			catch( Exception ex )
			{
				// An InvalidPointer error from the block above is reported as an invalid window
				// handle; any other exception falls back to GetDeviceState. As defined in this
				// class, GetDeviceState returns -1, a failure code that is neither DeviceNotReset
				// nor DeviceLost, so that path shows a message box and ends with NoDevice.
				if( ex is SharpDXException && ( ex as SharpDXException ).ResultCode == Result.InvalidPointer )
				{
					return EnumEndDrawingFrameResult.InvalidWindowHandle;					
				}

				Result deviceStateAfterEndScene = GetDeviceState();
				
				if( deviceStateAfterEndScene == Direct3D9.ResultCode.DeviceNotReset )
				{
					return EnumEndDrawingFrameResult.DeviceNotReset;
				}
				else if( deviceStateAfterEndScene == Direct3D9.ResultCode.DeviceLost )
				{
					EmitEngineMessage( MessageSeverity.Warning, ERT.RenderDeviceIsLost, SharedExtensions.ToString( ERT.RenderDeviceIsLost ), "Unable to present DirectX scene", this, this, DateTime.Now );					
					return EnumEndDrawingFrameResult.DeviceLost;
				}
				else
				{
					if( deviceStateAfterEndScene.Failure )
					{
						System.Windows.Forms.MessageBox.Show("DX error :" +(deviceStateAfterEndScene.ToString()) + ", code" + deviceStateAfterEndScene.Code.ToString());
					}
				}
			}
			
			// Reached only from the catch branch when the device state is neither lost nor
			// awaiting reset.
			return EnumEndDrawingFrameResult.NoDevice;
		}
		/// <summary>
		/// Returns a fixed Result with code -1, which counts as a failure.
		/// </summary>
		public override Result GetDeviceState()
		{
            return new Result(-1);
		}				

		/// <summary>
		/// Measures like MeasureString, but for Direct3D text the height is cut to 70 percent, so a
		/// 20-pixel height becomes 14. GDI measurements at High quality are returned unchanged.
		/// </summary>
		public override RectangleF MeasureStringTight( string text, SharedFont font )
		{
			if( m_dxDevice == null || font == null || text == null || text.Length == 0 )
				return RectangleF.Empty;
			
			RectangleF rect = MeasureString( text, font );

			if( m_fontsQuality == FontsRenderingQuality.High )
				return rect;

			rect.Height *= 0.7f;
		
			return rect;
		}

		/// <summary>
		/// Layout scale for GDI measurements; it is fixed at 1, so MeasureString's multiply leaves
		/// GDI sizes as measured.
		/// </summary>
		float ScalingFactor( System.Drawing.Graphics graphics )
		{
			return 1f;
		}
		/// <summary>
		/// Converts the DPI of the measuring Graphics to the 96-DPI baseline and applies the width
		/// part of m_sizeDpiFactor. At 144 DPI with a factor width of 1.5, the result is 96 / 144 *
		/// 1.5 = 1.0.
		/// </summary>
		float ScalingFactorFont( System.Drawing.Graphics graphics )
		{
			return 96f / graphics.DpiX * m_sizeDpiFactor.Width;
		}

		/// <summary>
		/// Returns an empty rectangle for a missing device, font or text. High quality measures
		/// with GDI+, and other qualities measure with the Direct3D font through the text sprite.
		/// </summary>
		public override RectangleF MeasureString( string text, SharedFont font )
		{
			if( m_dxDevice == null || font == null || text == null || text.Length == 0 )
				return RectangleF.Empty;

            System.Diagnostics.Debug.Assert(font != null);

            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                if (m_GDIMeasureOnly == null)
                {
                    // The GDI Graphics is created once from the parent window handle and reused by
                    // every later measurement.
                    m_GDIMeasureOnly = System.Drawing.Graphics.FromHwnd(m_parentHandle);
                }
                float linspaceChartScaleFactor = this.ScalingFactor(m_GDIMeasureOnly);
                float dpiScaleFactorX_Fonts = this.ScalingFactorFont(m_GDIMeasureOnly);
                System.Drawing.Font fontGDI = font.ToPlatFont(dpiScaleFactorX_Fonts);
                System.Drawing.SizeF szRect = m_GDIMeasureOnly.MeasureString(text, fontGDI);
                // Sizes are truncated after adding 1, so 52.3 becomes 53 and an exact 52.0 also
                // becomes 53.
                return new RectangleF(0, 0,
                  (int)((szRect.Width * linspaceChartScaleFactor) + 1),
                  (int)((szRect.Height * linspaceChartScaleFactor) + 1));
            }
            else
            {

                float dpiScaleFactorX_Fonts = GetDXTextRenderingScaling();
                Font fontDFX = GetDXFont(font);

                // If no Direct3D font is available, this default rectangle gives a zero-size
                // result.
                Rectangle rect = new Rectangle();

                if (fontDFX != null)
                {
                    // MeasureText runs inside a sprite Begin/End pair with the DPI scaling
                    // transform set. Its rectangle is unscaled, so width and height are multiplied
                    // by the same factor below, while Left and Top pass through as measured.
                    m_spriteText.Transform = Matrix.Scaling(dpiScaleFactorX_Fonts, dpiScaleFactorX_Fonts, 0);
                    m_spriteText.Begin(SpriteFlags.AlphaBlend);

                    rect = fontDFX.MeasureText(m_spriteText,
                                                        text,
                                                        FontDrawFlags.NoClip
                                                        );

                    m_spriteText.End();
                }

                return new RectangleF(rect.Left, rect.Top,
                                    (rect.Right - rect.Left) * dpiScaleFactorX_Fonts,
                                    (rect.Bottom - rect.Top) * dpiScaleFactorX_Fonts);
            }
        }

        /// <summary>
        /// Chooses GDI or Direct3D drawing by font quality; both receive the same alignment
        /// arguments.
        /// </summary>
        public override void DrawString( string text, PointF location, SharedFont font, ColorRD color, ElvaRo.RenderingDefinitions.Alignment horizontalAlign, ElvaRo.RenderingDefinitions.Alignment verticalAlign )
		{
			if( m_fontsQuality == FontsRenderingQuality.High )
                DrawStringGDI(text, location, font, color, horizontalAlign, verticalAlign);
            else
                DrawStringDirectX(text, location, font, color, horizontalAlign, verticalAlign);
		}
        /// <summary>
        /// Measures the item if needed, then rotates the text box about its center to find its
        /// bounding box. The start point is moved so the rotated box lines up with the item's
        /// location before drawing. The measurement is stored on the item, so later calls skip
        /// MeasureString.
        /// </summary>
        public override void DrawRotatedString(BatchTextDrawItem btdi)
        {
            // Define corners of a box / Panel supplied
            if (btdi.m_rectFTextMeasured == RectangleF.Empty && btdi.m_strText != null)
                btdi.m_rectFTextMeasured = MeasureString(btdi.m_strText, btdi.m_font);

            float fW = btdi.m_rectFTextMeasured.Width, 
                  fH = btdi.m_rectFTextMeasured.Height;

            // The angle is in degrees and is negated before rotating about Z.
            Matrix matrixRotation = Matrix.RotationZ(-(float)(System.Math.PI / 180.0 * btdi.m_dAngle));
            int iNumVertices = 4;
            Vector2[] aVerts = new Vector2[iNumVertices];
            aVerts[0].X = -fW / 2; aVerts[0].Y = -fH / 2;
            aVerts[1].X = fW / 2; aVerts[1].Y = -fH / 2;
            aVerts[2].X = fW / 2; aVerts[2].Y = fH / 2;
            aVerts[3].X = -fW / 2; aVerts[3].Y = fH / 2;

            for (int i = 0; i < iNumVertices; i++)
            {
                aVerts[i] = Vector2.TransformCoordinate( aVerts[i], matrixRotation );
            }

            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;
            for (int i = 0; i < iNumVertices; i++)
            {
                if (aVerts[i].X > maxX)
                    maxX = aVerts[i].X;
                if (aVerts[i].X < minX)
                    minX = aVerts[i].X;
                if (aVerts[i].Y > maxY)
                    maxY = aVerts[i].Y;
                if (aVerts[i].Y < minY)
                    minY = aVerts[i].Y;
            }

            float offsetX = 0;
            float offsetY = 0;

            // For 40-by-10 text at 90 degrees, the rotated corners span x from -5 to 5 and y from
            // -20 to 20. Near then shifts x by -5, putting the box's right edge on the location,
            // and Far shifts by +5, putting its left edge there. Any other alignment keeps the box
            // centered.
            if (btdi.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
                offsetX = -maxX;
            else if (btdi.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
                offsetX = -minX;

            if (btdi.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
                offsetY = -maxY;
            else if (btdi.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
                offsetY = -minY;

            PointF startCorner = btdi.m_pnLocation;
            startCorner.X += offsetX;
            startCorner.Y += offsetY;

            // The measured rectangle is passed by ref, so a measurement made by the drawing call
            // also lands in the item's field.
            this.DrawRotatedString(btdi.m_strText,
                        startCorner,
                        btdi.m_pnAnchor,
                        btdi.m_font,
                        btdi.m_color,
                        btdi.m_dAngle,
                        ref btdi.m_rectFTextMeasured);
        }

        
        /// <summary>
        /// High quality draws through GDI. Otherwise the text is drawn through the batch sprite
        /// with centered alignment, so any alignment offset must already be in location.
        /// </summary>
        public override void DrawRotatedString( string text, 
												PointF location, 
												PointF anchor, 
												SharedFont font, 
												ColorRD color, 
												double angle, 
												ref RectangleF rectTextMeasured )
		{
			if( m_fontsQuality == FontsRenderingQuality.High )
				DrawRotatedStringGDI( text, location, anchor, font, color, angle, ref rectTextMeasured );
			else
			{
				// The batch sprite is created on first use and wrapped in its own Begin/End pair,
				// one string per pair.
				CreateSpriteIfNull( ref m_spriteTextBatch );
				m_spriteTextBatch.Begin( SpriteFlags.None );
				
				DrawRotatedStringDirectX( text, location, anchor, 
											ElvaRo.RenderingDefinitions.Alignment.Center, 
											ElvaRo.RenderingDefinitions.Alignment.Center, 
											font, color, angle, ref rectTextMeasured, 0.0f );

				m_spriteTextBatch.End();
				// The rotation transform is reset to identity, so later users of the batch sprite
				// start unrotated.
				m_spriteTextBatch.Transform = Matrix.Identity;
			}
		}

		#region Create, destroy textures

		/// <summary>
		/// Turns a mask of booleans into a solid-color texture: each true pixel gets the color and
		/// each false pixel stays all-zero bytes. The rectangle's width and height are truncated to
		/// integers and are expected to give the same pixel count as the mask.
		/// </summary>
		public override int CreateTexture( bool[] pixels, ColorRD color, RectangleF targetRectangle )
		{
			if( pixels == null )
				return -1;

			int textureWidth = (int)targetRectangle.Width;
			int textureHeight = (int)targetRectangle.Height;						
			EnableAntiAlias(false);
			
			int iLength = pixels.Length;
			byte[] bytes = new byte[ iLength * 4 ];
			byte A = color.A;
			byte R = color.R;
			byte G = color.G;
			byte B = color.B;
			int colint = (int)(color.ToArgb());

			int x4 = 0;
			for( int i = 0; i < iLength; i++ )
			{
				if( pixels[ i ] == true )
				{
					// Bytes are written blue, green, red, alpha to match the in-memory layout of
					// A8R8G8B8; pixel 3 fills bytes 12 to 15.
					x4 = 4 * i;
					bytes[ x4 + 0 ] = B;
					bytes[ x4 + 1 ] = G;
					bytes[ x4 + 2 ] = R;
					bytes[ x4 + 3 ] = A;                    
				}
			}
			return CreateTexture( bytes, textureWidth, textureHeight );
		}

		/// <summary>
		/// Copies 32-bit pixels into level 0 of the texture with the given ID. Unknown, disposed or
		/// empty textures, missing data and zero sizes are ignored.
		/// </summary>
		public override void SetTextureBytes( int textureID, byte[] bytes, int width, int height )
		{
			TextureUV texture = m_TextureUVContainer.GetItem( textureID ) as TextureUV;
			if( texture == null || texture.IsDisposed || texture.m_texture == null )
				return;

			if( bytes == null || width == 0 || height == 0 )
				return;

			texture.ID = textureID;			
			Texture dxTexture = texture.m_texture;
			if( dxTexture == null )
				return;
			
			DataStream stream = null;
			DataRectangle dataRectangle =  dxTexture.LockRectangle( 0, LockFlags.None, out stream );

			if( stream != null )
			{
				int offset = 0;
				int countbytesinrow = 4 * width;
				int srcPitch = dataRectangle.Pitch;
				// When the locked pitch is wider than a packed row, each row is written and then
				// padded with zeros up to the pitch. A width of 10 gives 40 bytes per row; with a
				// pitch of 64, 24 padding bytes follow each row.
				if( countbytesinrow != srcPitch )
				{
					int countbytesdif = (int)(srcPitch - countbytesinrow);
					byte[] additional = new byte[ countbytesdif ];
					for( int i = 0; i < height; i++ )
					{
						stream.Write( bytes, offset, countbytesinrow );
						stream.Write( additional, 0, countbytesdif );
						offset += countbytesinrow;
					}
				}
				else
				{
					// Rows are already packed, so the whole array goes in one write.
					stream.Write( bytes, 0, (int)(bytes.Length) );
				}

				// The stream is released before UnlockRectangle, which runs even when no stream
				// was returned.
				stream.Dispose();
			}

			dxTexture.UnlockRectangle( 0 );
		}

		public override int CreateTexture( byte[] bytes, int width, int height )
		{
			return CreateTexture( bytes, width, height, null );
		}

		/// <summary>
		/// Creates a texture from 32-bit pixels, or from 8-bit values when a palette is given, and
		/// returns its container ID. It returns -1 for a missing device, a non-positive size or a
		/// device error.
		/// </summary>
		int CreateTexture( byte[] bytes, int width, int height, ColorRD[] palette )
		{
			if( m_dxDevice == null || width <= 0 || height <= 0 )
				return -1;
			
			TextureUV texture = null;
			try
			{
				float texScaleFactorU = 1.0f;
				float texScaleFactorV = 1.0f;

				// On devices that need power-of-two sizes, the image is copied into the top-left
				// of a larger zero-filled buffer. A 100-by-60 image becomes 128 by 64, and the
				// texture coordinate scales become 100/128 = 0.78125 and 60/64 = 0.9375, so
				// sampling covers only the real pixels.
				if( m_bRequirePowerOf2TextureSize )
				{
					int pow2Width = (int)Math.Pow( 2.0, (int)Math.Ceiling( Math.Log( (double)width, 2.0 )) );
					int pow2Height = (int)Math.Pow( 2.0, (int)Math.Ceiling( Math.Log( (double)height, 2.0 )) );
					if( pow2Width != width || pow2Height != height )
					{
						int colorComponentByteCount = palette == null ? 4 : 1;
                        byte[] bytes2 = new byte[colorComponentByteCount * pow2Width * pow2Height];
						for( int x = 0; x < width; x++ )
							for( int y = 0; y < height; y++ )
							{
                                int indx = colorComponentByteCount * (y * width + x);
                                int indx2 = colorComponentByteCount * (y * pow2Width + x);
								unsafe
								{
									// Four-byte pixels are copied as one int and one-byte pixels
									// as a single byte; both arrays are pinned for each pixel.
									fixed( byte* ptr2 = bytes2, ptr = bytes )
									{
										if( colorComponentByteCount == 4 )
											*((int*) (ptr2 + indx2)) = *((int*) (ptr + indx));
										else
											ptr2[ indx2 ] = ptr[ indx ];
									}
								}
							}

						texScaleFactorU = width / (float)pow2Width;
						texScaleFactorV = height / (float)pow2Height;

						width = pow2Width;
						height = pow2Height;

						bytes = bytes2;
					} 
				}

                // A palette switches the format to L8, one byte per pixel, matching the byte count
                // used for padding above.
                Format format = Format.A8R8G8B8;
                if(palette != null)
                    format = Format.L8;

                // WPF hosts get a dynamic texture in the default pool; other hosts use the managed
                // pool.
                if (m_bIsWPFControl)
                    texture = new TextureUV(new Texture(m_dxDevice, width, height, 0, Usage.Dynamic, format, Pool.Default));
                else
					texture = new TextureUV(new Texture(m_dxDevice, width, height, 0, Usage.None, format, Pool.Managed));

				texture.m_renderDevice = this;
				// The palette is applied before the bytes are written.
				UpdatePalette( texture, palette );
				SetTextureBytes( texture.m_texture, bytes, width, height, palette );

				texture.m_fU = texScaleFactorU;
				texture.m_fV = texScaleFactorV;
			}
			catch( SharpDXException e )
			{
				EmitEngineMessage( MessageSeverity.Warning, ERT.TextureCreateError, SharedExtensions.ToString( ERT.TextureCreateError ), "Unable to create texture. Invalid image data or parameter?" + e.ToString(), this, null, DateTime.Now );
				return -1;
			}

			if( texture != null )
			{
				AddTextureToList( texture );			
			}

			return m_TextureUVContainer.AddItem( texture, true );
		}

		#endregion		
		
		#region PolarSectors

		/// <summary>
		/// Returns the unit normal of the triangle starting at index, from the cross product of the
		/// edges to the next two vertices. index + 2 must be inside the array, and swapping the
		/// order of the two later vertices flips the normal.
		/// </summary>
		Vector3 GetNormal( ref PositionNormalColored[] aVertex, int index )
		{				
			Vector3 v0 = aVertex[ index ].Position;
			Vector3 v1 = new Vector3( aVertex[ index + 1 ].Position.X - v0.X, aVertex[ index + 1 ].Position.Y - v0.Y, aVertex[ index + 1 ].Position.Z - v0.Z );
			Vector3 v2 = new Vector3( aVertex[ index + 2 ].Position.X - v0.X, aVertex[ index + 2 ].Position.Y - v0.Y, aVertex[ index + 2 ].Position.Z - v0.Z );
			Vector3 normal = Vector3.Normalize( Vector3.Cross( v1, v2 ) );
			return normal;
		}
		
		
		#endregion

		
		/// <summary>
		/// Creates a bare render-target surface rather than a texture and stores it in the
		/// container. The multisample type comes from the anti-alias factor and the quality from
		/// the present parameters.
		/// </summary>
		public override int CreateNewRenderTarget( int width, int height )
		{
			TextureUV texture = new TextureUV();
			MultisampleType msType = AntiAliasFactorToMultiSampleType( m_uiAntiAliasFactor );
            int msQuality = m_pp.MultiSampleQuality; // This must be same as used for Back Buffer..
            texture.m_surface = Surface.CreateRenderTarget(m_dxDevice, width, height, Format.A8R8G8B8, msType, msQuality, false); // lockable.
			
			return m_TextureUVContainer.AddItem( texture, true );
		}

        /// <summary>
        /// Creates a one-level render-target texture in the default pool and records its size. It
        /// returns -1 for a missing device, a size below 1 or a device error.
        /// </summary>
        public override int CreateRenderTargetTexture(int width, int height)
        {
            if (m_dxDevice == null || width < 1 || height < 1)
                return -1;
            
            TextureUV texture = null;
            try
            {
                texture = new TextureUV(new Texture(m_dxDevice, width, height, 1, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default));
                texture.m_renderDevice = this;
                texture.m_iWidth = width;
                texture.m_iHeight = height;
            }
            catch (SharpDXException)
            {
                EmitEngineMessage(MessageSeverity.Warning, ERT.TextureCreateError, SharedExtensions.ToString(ERT.TextureCreateError), "Unable to create texture. Invalid image data or parameter?", this, null, DateTime.Now);
                return -1;
            }

            if (texture != null)
            {
                AddTextureToList(texture);
            }

            return m_TextureUVContainer.AddItem(texture, true);
        }

		/// <summary>
		/// Binds the texture with the given ID to the given render target index. A plain surface is
		/// bound directly; otherwise level 0 of the texture is fetched once, cached in
		/// m_surfaceFromTexture and reused until disposed.
		/// </summary>
		public override void SetRenderTarget( int index, ref int texture, bool ReduceRefCount = false )
		{
			TextureUV tex = m_TextureUVContainer.GetItem( texture ) as TextureUV;
			if( tex != null && m_dxDevice != null )
			{
				tex.UpdateFromObject();

				if( tex.m_surface != null )
				{
					m_dxDevice.SetRenderTarget( index, tex.m_surface );
				}
				else if( tex.m_texture != null )
				{
					if( tex.m_surfaceFromTexture == null || tex.m_surfaceFromTexture.IsDisposed )
						tex.m_surfaceFromTexture = tex.m_texture.GetSurfaceLevel( 0 );

					if( tex.m_surfaceFromTexture != null )
						m_dxDevice.SetRenderTarget( index, tex.m_surfaceFromTexture );
				}
			}

			// With ReduceRefCount, the container item is disposed and the caller's ID is set to
			// -1, whether or not the lookup found a texture.
			if( ReduceRefCount )
			{
				m_TextureUVContainer.DisposeItem( texture );
                texture = -1;
			}
		}

		/// <summary>
		/// Probes the highest supported multisample level lazily; the value is worked out on the
		/// first read of Value and kept by that Lazy instance.
		/// </summary>
		public override Lazy<uint> MaxAntiAliasLevel() 
		{
			return new Lazy<uint>( () => 
			{
				Format adapterFormat = Format.D16;
				Format depthStencilFormat = Format.A8R8G8B8;
				int intQualityLevels;
				uint chosenMSAAuint = Math.Max(m_uiAntiAliasFactor, 1);
				// Starting from the current factor, or 1 if it is 0, the count doubles while the
				// device accepts it, and the last accepted value is returned. From 2, if 4 and 8
				// pass and 16 fails, the result is 8; if the first doubled value fails, the
				// starting value comes back. The number casts straight to MultisampleType, whose
				// members equal their sample counts.
				do
				{
					chosenMSAAuint *= 2;
				} while( this.IsDeviceMultiSampleOK( adapterFormat, depthStencilFormat, (MultisampleType)chosenMSAAuint, out intQualityLevels, m_D3D ) );

				return chosenMSAAuint/2; //to return how much of anti-alias actually is in use
			} );
		}

		/// <summary>
		/// Returns the device's depth-stencil surface as object, or null when there is no device.
		/// </summary>
		public override object GetDepthStencilSurface()
		{
			if( m_dxDevice != null )
				return m_dxDevice.DepthStencilSurface;
			else
				return null;
		}
		/// <summary>
		/// Anything that is not a Surface becomes null before being set, which leaves the device
		/// with no depth-stencil surface bound.
		/// </summary>
		public override void SetDepthStencilSurface( object surface )
		{
			Surface surfaceTyped = surface as Surface;
			if( m_dxDevice != null )
				m_dxDevice.DepthStencilSurface = surfaceTyped;
		}


        /// <summary>
        /// A null or empty list draws nothing. High quality draws the batch through GDI. The
        /// Direct3D path swallows any exception, so a failed batch stops drawing without reaching
        /// the caller.
        /// </summary>
        public override void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            if( listItems == null || listItems.Count < 1 )
                return;

            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                this.DrawRotatedStringBatchGDI(listItems);
            }
            else
            {
                try
                {
                    DrawRotatedStringBatchDirectX(listItems, bRecreateStencilState);
                }
                catch (Exception)
                {
                }
            }
            
		}

        /// <summary>
        /// Uses the same dispatch as DrawRotatedStringBatch. At High quality, contour text goes
        /// through the same GDI batch as plain text, and only the Direct3D path draws contours.
        /// </summary>
        public override void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            if (listItems == null || listItems.Count < 1)
                return;

            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                this.DrawRotatedStringBatchGDI(listItems);
            }
            else
            {
                try
                {
                    DrawRotatedContourStringBatchDirectX(listItems, bRecreateStencilState);
                }
                catch (Exception)
                {
                }
            }

        }
		#endregion
	}
}
