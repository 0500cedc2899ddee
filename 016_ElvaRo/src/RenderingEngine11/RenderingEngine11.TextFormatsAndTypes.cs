/*
 * Creates DirectWrite text formats and Direct2D brushes for chart text, and draws a pre-rendered
 * text texture as a screen-space quad through Direct3D 11. DrawTextBuffer fills or reuses a
 * caller-owned DrawData11 with four textured vertices, uploads them, clips to the text rectangle
 * and hands off to DrawWithTextBufferData. That method binds topology, layout, shaders, sampler,
 * blend and depth state only when they differ from the engine's last-bound values, then issues the
 * draw. GetSolidColorBrush hands the same engine-held brush to every caller. The nested types at
 * the end are data holders, a distance comparer and enumerations for the wider engine.
 */
using System;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.IO;
using SharpDX.Mathematics;
using System.Drawing;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows;
using ElvaRo.RenderingEngine;
using RectangleF = SharpDX.RectangleF;
using Resource = SharpDX.Direct3D11.Resource;
using ElvaRo.RenderingDefinitions.InternalExtensions;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
        /// <summary>
        /// Forwards only the font; the alignment arguments are dropped, so every alignment gets the
        /// same text format.
        /// </summary>
        private SharpDX.DirectWrite.TextFormat GetTextFormat(SharedFont font,
                Alignment HLayout = Alignment.Center, Alignment VLayout = Alignment.Center)
        {
            return GetTextFormat(font);
        }

        /// <summary>
        /// Static, so the result depends only on the factory and font passed in. Weight and style
        /// are cast straight to their DirectWrite enums, so the font's values must use the same
        /// numbering. The null font collection selects the system fonts, and stretch is always
        /// Normal.
        /// </summary>
        private static SharpDX.DirectWrite.TextFormat CreateTextFormat(SharpDX.DirectWrite.Factory factory, SharedFont font)
        {
            SharpDX.DirectWrite.TextFormat textFormat = null;
            textFormat = new SharpDX.DirectWrite.TextFormat(factory,
                    font.Family,
                    null,
                    (SharpDX.DirectWrite.FontWeight)font.Weight,
                    (SharpDX.DirectWrite.FontStyle)font.Style,
                    SharpDX.DirectWrite.FontStretch.Normal,
                    font.Size * c_fFontSizeFactor, // NOTE: chart font size is in pixels, DW font size in points (1/72 inch)
                    ""); // default locale
            // NoWrap keeps each string on one line however narrow the layout box is; only explicit
            // line breaks in the text start new lines.
            textFormat.WordWrapping = SharpDX.DirectWrite.WordWrapping.NoWrap;

            return textFormat;
        }

        [TargetedPatchingOptOut("Testing")]
        private SharpDX.Direct2D1.SolidColorBrush GetSolidColorBrush(int R, int G, int B)
        {
            // Alpha is fixed at 255, so the brush is opaque. The byte casts keep only the low
            // eight bits, e.g. 300 becomes 44.
            return GetSolidColorBrush(new ColorRD(255, (byte) R, (byte) G, (byte) B));
        }

        [TargetedPatchingOptOut("Testing")]
        private SharpDX.Direct2D1.SolidColorBrush GetSolidColorBrush(ColorRD color)
        {
            // One brush is kept in m_TextBrush and recoloured on each call, so every earlier
            // caller's reference changes colour too; a returned brush must be used before the next
            // call.
            SharpDX.Direct2D1.SolidColorBrush brush = m_TextBrush;
            if (m_TextBrush == null)
            {
                // Without Direct2D the helper gives back a null brush, m_TextBrush stays null and
                // null is returned, so the next call tries to create it again.
                CreateSolidColorBrush(m_dwFactory, color, out brush);
                m_TextBrush = brush;
            }
            else
                brush.Color = color.ToRawColor4();
            return brush;
        }

        /// <summary>Create a new solid color brush</summary>
        /// <param name = "R">Red 0-255</param>
        /// <param name = "G">Green 0-255</param>
        /// <param name = "B">Blue 0-255</param>
        /// <param name = "A">Alpha 0-255</param>
        /// <returns>The brush</returns>
        private SharpDX.Direct2D1.SolidColorBrush CreateSolidColorBrush(int R, int G, int B, int A)
        {
            // Without Direct2D there is no render target to bind the brush to, so callers must
            // handle a null result.
            if (!m_bHasD2D1)
                return null;
            // Each 0-255 channel is scaled to 0-1, e.g. 128 becomes about 0.502. The new brush is
            // not stored, so the caller holds the only reference and must dispose it.
            return new SharpDX.Direct2D1.SolidColorBrush(m_d2dRenderTarget,
                    new Color4(R / 255f, G / 255f, B / 255f, A / 255f));
        }

        /// <summary>Create solid color brush</summary>
        /// <param name = "m_dwFactory">DirectWrite factory</param>
        /// <param name = "color">The color</param>
        /// <param name = "brush">Output: The brush</param>
        /// <returns>True if brush was created successfully</returns>
        private bool CreateSolidColorBrush(SharpDX.DirectWrite.Factory m_dwFactory, ColorRD color, out SharpDX.Direct2D1.SolidColorBrush brush)
		{
			if (!m_bHasD2D1)
			{
				brush = null;
				return false;
			}
			brush = new SharpDX.Direct2D1.SolidColorBrush(m_d2dRenderTarget, color.ToRawColor4());
			// True only for a brush that exists and is not already disposed.
			return (brush != null) && (!brush.IsDisposed);
		}

        private void DrawTextBuffer(TextureUVBase tex, int left, int top,
              int width, int height, ref DrawData11 bufferDrawData,
              ColorRD color, bool ResetClip = true)
        {
            // NOTE: The blend state is created here on first use rather than in the constructor.
            // It fixes the issue with this method not rendering anything if the very first thing that
            // a program does is to reset the chart text - DrawText, Dispose, DrawText.
            if (m_BufferBlendStateForText == null)
                m_BufferBlendStateForText = new BlendState(m_device, m_BufferBlendDesc);

            // Packed once and written into all four vertices as their colour.
            var argb = color.ToArgb();
		    TextureUV textureUv = tex as TextureUV;
		    // Only the Direct3D 11 texture type can be drawn; any other texture, one without a
		    // resource, or a missing device draws nothing and leaves bufferDrawData and the clip
		    // untouched.
		    if (textureUv == null || textureUv.m_texture == null || m_device == null)
		        return;

            // The view description takes the texture's own format so the shader view built in
            // DrawWithTextBufferData matches it.
            m_BufferTexViewDescription.Format = textureUv.m_format;

            int numVertices = 4;

            // The caller keeps the DrawData11 across frames through the ref parameter; it is set
            // up once here as a four-vertex triangle strip, and later calls only rewrite its
            // vertex array.
            if (bufferDrawData == null)
            {
                bufferDrawData = new DrawData11(this);
                bufferDrawData.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                bufferDrawData.InputLayout = m_inputLayoutVSTexture;
                bufferDrawData.VertexStride = 20;
                bufferDrawData.VertexCount = numVertices;
                bufferDrawData.TV2 = new TextureVector2[numVertices];
            }
			else if (bufferDrawData.TV2 == null || bufferDrawData.TV2.Length != numVertices)
			{
				bufferDrawData.TV2 = new TextureVector2[numVertices];
			}

		    // maxU and maxV are the largest coordinates the quad samples. Below 1, the start
		    // coordinate moves in by one step of width + 1: maxU 0.5 over width 99 gives 0.5 / 100
		    // = 0.005. At exactly 1 the start stays at 0.
		    var maxU = textureUv.m_fU;
		    var maxV = textureUv.m_fV;
		    var texelOffsetU = 0.0f;
		    var texelOffsetV = 0.0f;
		    if (maxU != 1.0f) texelOffsetU = maxU / (width + 1);
		    if (maxV != 1.0f) texelOffsetV = maxV / (height + 1);

            // Strip order is top-left, top-right, bottom-left, bottom-right (indices 0 to 3),
            // giving the triangles 0-1-2 and 1-2-3; the entries are written out of index order but
            // land in those slots.
            bufferDrawData.TV2[0] = new TextureVector2(left,top,0,1,argb,texelOffsetU,texelOffsetV);
            bufferDrawData.TV2[2] = new TextureVector2(left, top + height, 0, 1, argb, texelOffsetU, maxV);

            bufferDrawData.TV2[1] = new TextureVector2(left + width,top,0,1,argb,maxU,texelOffsetV);
            bufferDrawData.TV2[3] = new TextureVector2(left + width, top + height, 0, 1, argb, maxU, maxV);


            bufferDrawData.VertexDataDirty = true;
            bufferDrawData.Texture = textureUv;

            UpdateVertexBuffer(ref bufferDrawData, false);

            // With an empty current clip the text rectangle is used unchanged; otherwise only the
            // overlap is drawn, and a quad wholly outside the clip draws nothing.
            var currentRect = GetClipRect();
            var textRect = new RectangleRD(left, top, width, height);
            if (!currentRect.IsEmpty)
                textRect = RectangleRD.Intersect(currentRect, textRect);
            if (!textRect.IsEmpty)
            {
                SetClipRect(textRect);
                DrawWithTextBufferData(bufferDrawData);
            }
            // With ResetClip false the clip stays at the text rectangle, if something was drawn,
            // and restoring it is left to the caller.
            if (ResetClip)
                SetClipRect(currentRect);
        }

        private void UpdateShaderTextColor(ColorRD color)
        {
        }

		private void DrawWithTextBufferData(DrawData drawData)
		{
			// Any other DrawData type returns without drawing.
			DrawData11 drawData11 = drawData as DrawData11;
			if (drawData11 == null) return;
			// Each binding is compared with the engine's last-bound value and set only on change;
			// the m_last fields must always match the device context, or a needed state change
			// would be skipped.
			if (m_lastPrimitiveTopology != drawData11.PrimitiveTopology)
			{
				m_context.InputAssembler.PrimitiveTopology
					= drawData11.PrimitiveTopology;
				m_lastPrimitiveTopology = drawData11.PrimitiveTopology;
			}

			if (m_lastInputLayout != drawData11.InputLayout)
			{
				m_context.InputAssembler.InputLayout = drawData11.InputLayout;
				m_lastInputLayout = drawData11.InputLayout;
			}

			// Using PerObject BufferView
			UpdateConstantBufferPerObject(0.0f, new PointFloat(), false, 
                drawData11.VertexCount, 
				1.0f, true);

			if (m_lastVertexShader != m_vertexShaderTexture2D)
			{
				m_context.VertexShader.Set(m_vertexShaderTexture2D);
				m_lastVertexShader = m_vertexShaderTexture2D;
			}

			if (m_lastPixelShader != m_pixelShaderText)
			{
				m_context.PixelShader.Set(m_pixelShaderText);
				m_lastPixelShader = m_pixelShaderText;
			}

			if (m_lastSamplerState != m_TextBufferSampler)
			{
				m_context.PixelShader.SetSampler(0, m_TextBufferSampler);
				m_lastSamplerState = m_TextBufferSampler;
			}

			if (m_lastBlendState != m_BufferBlendStateForText)
			{
				m_context.OutputMerger.SetBlendState(m_BufferBlendStateForText);
				m_lastBlendState = m_BufferBlendStateForText;
			}

            // Text is drawn without the Z buffer, keeping the current stencil description.
            var DSS = m_stencilState.NullSafeDescription();
		    UpdateDepthStencilToOutputMerger(ref DSS, ZBufferType.DontUseZBuffer);

			UpdateVertexBuffer(ref drawData11, true);
			DeliverVertexBuffer(drawData11, true);

			// The shader view is created once per draw data and reused while the texture stays the
			// same; a view of a replaced texture is released and made again.
			if (drawData11.PixelShaderView != null)
			{
				// Reading Resource hands back a COM reference that must be released, hence the
				// using block; the native pointers, not the wrapper objects, decide whether the
				// view still refers to the current texture.
				using (var viewResource = drawData11.PixelShaderView.Resource)
				{
					if (viewResource.NativePointer != drawData11.Texture.m_texture.NativePointer)
					{
						drawData11.PixelShaderView.Dispose();
						drawData11.PixelShaderView = null;
					}
				}
			}
			if (drawData11.PixelShaderView == null)
			{
				drawData11.PixelShaderView = new ShaderResourceView(m_device, 
                    drawData11.Texture.m_texture, m_BufferTexViewDescription);
			}

			// The text texture goes to pixel shader slot 1 and the text colour buffer to slot 2;
			// these slot numbers must match the text pixel shader.
			m_context.PixelShader.SetShaderResource(1, drawData11.PixelShaderView);
            m_context.PixelShader.SetConstantBuffer(2, m_TextColorBuffer);

            // Text uses no geometry shader, so any bound one is removed first.
            if (m_lastGS != null)
			{
				m_context.GeometryShader.Set(null);
				m_lastGS = null;
			}
			m_context.Draw(drawData11.VertexCount, 0);
			// After the draw the sampler and texture slot are unbound and m_lastSamplerState is
			// cleared, so the next draw of any kind rebinds its sampler instead of trusting the
			// cached value.
			m_context.PixelShader.SetSampler(0, null);
			m_context.PixelShader.SetShaderResource(1, null);
			m_lastSamplerState = null;
		}


		#region Classes
		/// <summary>Constant per object buffer data</summary>
		struct ConstPerObjectData
		{
			/// <summary>
			/// Field order fixes the memory layout, since a C# struct is sequential by default: ten
			/// floats followed by five 32-bit integers, four bytes each.
			/// </summary>
			internal float alpha;
			internal float offsetX;
			internal float offsetY;
			internal float LineWidth;
			internal float YaxisMax;
			internal float YaxisMin;
			internal float MinAngle;
			internal float AngleInc;
			internal float MinAmplitude;
			internal float AmplitudeInc;
			internal Int32 TextureWidth;
			internal Int32 TextureHeight;
			internal Int32 SpecularEnabled;
			internal Int32 SeriesIndex;
            internal int VertexCount;
		}

		/// <summary>
		/// Pairs a distance with an index so that sorting by distance keeps each item's original
		/// position.
		/// </summary>
		internal class SortData : IComparable
		{
			public float Distance0;
			public int Index;

			public SortData(float distance0, int index)
			{
				this.Distance0 = distance0;
				this.Index = index;
			}

			#region IComparable Members

			/// <summary>
			/// Orders by descending Distance0: with this at 5 and rhs at 2 it returns -1, so 5
			/// comes first. Equal distances give 0, and a NaN on either side gives 1. A
			/// non-SortData argument throws InvalidCastException and null throws
			/// NullReferenceException.
			/// </summary>
			int IComparable.CompareTo(object obj)
			{
				SortData rhs = (SortData)obj;
                if (rhs.Distance0 < this.Distance0) return -1;
                if (rhs.Distance0 == this.Distance0) return -0;
				return 1;
			}

			#endregion
		}

		private class PatternStatus
		{
			public int iPatternSlotIndex;
			public float fProcessedPatternLength;
			public bool bSlotDrawn = true;
		}
		#endregion
		
		#region Structs
		/// <summary>
		/// Near and Far bound the depth range, as in a Direct3D viewport.
		/// </summary>
		internal struct ViewPort
		{
			public float Left;
			public float Top;
			public float Width;
			public float Height;
			public float Near;
			public float Far;
		}

		internal struct ThreadParamsAvgNormalsForIndexedTriangleList
		{
			internal Int32 startIndex;
			internal Int32 countToProcess;
			internal Vector3[] normals;
		}
        struct GPURenderingStatus
        {
            public int Status;
        }
		#endregion

		#region Enums
		/// <summary>
		/// Members start at 1, so default(Blend), which is 0, is not a named member.
		/// </summary>
		internal enum Blend
		{
			Zero = 1,
			One = 2,
			SourceColor = 3,
			InverseSourceColor = 4,
			SourceAlpha = 5,
			InverseSourceAlpha = 6,
			DestinationAlpha = 7,
			InverseDestinationAlpha = 8,
			DestinationColor = 9,
			InverseDestinationColor = 10,
			SourceAlphaSaturated = 11,
			Bothsrcalpha = 12,
			BothInverseSourceAlpha = 13,
			BlendFactor = 14,
			InverseBlendFactor = 15,
			SourceColor2 = 16,
			InverseSourceColor2 = 17
		}
		
		internal enum StencilUsage
		{
			DrawToStencil = 0,
			ClearFromStencil = 1,
			UseStencil = 2,
			DoNotUseStencil = 3,
		}

        private enum TextEngine
        {
            Layout = 0,
            Direct = 1,
            Buffer = 2,
            None = 3,
        }
		#endregion	
	}
}
