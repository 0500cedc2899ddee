/*
 * Part of the Direct3D 11 rendering engine class. It creates textures from bool masks, raw bytes
 * or bitmap sources, registers them in m_TextureUVContainer and returns an integer handle, or -1
 * on failure. Effect calls are forwarded to m_currentEffect, which is switched between preloaded
 * effects by technique name, and the shader variables are carried across each switch. Other
 * members trim the leading vertices of draw data against an X limit, release meshes, buffers,
 * surfaces and textures, and draw a checkbox from cached triangle data. CurrentEffectBegin and
 * CurrentEffectEnd change a shared use counter, so calls to them must be paired.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11.Utils;

using SharpDX;
using ElvaRo.RenderingEngine11.Rendering2D;
using System.Windows;
using ElvaRo.RenderingEngine11.Appearance;
using System.Drawing;
using ElvaRo.RenderingEngine.RenderingEngine10;

using SharpD3D11 = SharpDX.Direct3D11;
using System.ComponentModel;
using ElvaRo.WPF.Charting;
using SharpDX.Mathematics.Interop;

using SharpDX.IO;

using SharpDXComponent.Utils.Extensions;
using ElvaRo.RenderingDefinitions.Extensions;
using ElvaRo.RenderingDefinitions.RenderingUtilityClasses;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Binary search on Position.X. It expects cleanVertexs to be sorted ascending by X, and
        /// uses Equals to pick the exact vertex within a run of equal X. It returns the index of
        /// the first exact match it meets. It returns 0 when nothing matches, so a match at index 0
        /// and no match give the same result.
        /// </summary>
        private uint SearchForVertex(Vector3Normal3ColorInt[] cleanVertexs, Vector3Normal3ColorInt v)
        {
            int min = 0;
            int max = cleanVertexs.Length;



            // Any IndexOutOfRangeException raised during the search or the neighbour walks ends
            // the search with a result of 0 rather than an exception.
            try
            {
                while (min <= max)
                {
                    // Example: min 0 and max 9 give mid 4. Computing (max - min) / 2 + min keeps
                    // the sum min + max from overflowing int.
                    int mid = midValue(min, max);
                    if (cleanVertexs[mid].Position.X == v.Position.X)
                    {
                        if (cleanVertexs[mid].Equals(v))
                            return (uint)mid;

                        // Walks left from mid while X stays equal. "i >= min" is checked before the
                        // array is read, so the walk stops at min without reading index -1.
                        for (int i = mid - 1; i >= min && cleanVertexs[mid].Position.X == cleanVertexs[i].Position.X; i--)
                        {
                            if (cleanVertexs[i].Equals(v))
                                return (uint)i;
                        }
                        // Walks right from mid across the rest of the equal-X run. The X
                        // comparison is evaluated before the i <= max bound.
                        for (int i = mid + 1; cleanVertexs[mid].Position.X == cleanVertexs[i].Position.X && i <= max; i++)
                        {
                            if (cleanVertexs[i].Equals(v))
                                return (uint)i;
                        }
                        break;

                    }

                    else if (cleanVertexs[mid].Position.X < v.Position.X)
                        min = mid + 1;

                    else
                        max = mid - 1;

                }
            }
            catch (IndexOutOfRangeException)
            {
                return 0;
            }



            // An X was never found, or equal-X neighbours held no exact match. When a run of equal
            // X has no match, the loop is left at once.
            return 0;
        }
        private int midValue(int min, int max)
        {
            // Integer division rounds down, so min 3 and max 4 give 3, and the midpoint never
            // passes max when min <= max.
            return (max - min) / 2 + min;
        }
		/// <summary>
		/// Face normal of the triangle made by the vertices at index, index + 1 and index + 2. The
		/// caller must ensure index + 2 is inside the array. The ref array is only read here.
		/// </summary>
		private Vector3 GetNormal(ref Vector3Normal3ColorInt[] aVertex, int index)
		{
			Vector3 p1 = aVertex[index].Position;
			// The two edge vectors start at the first vertex. Their cross product is normalized,
			// so winding decides the sign. Example: (0,0,0), (1,0,0), (0,1,0) gives (0,0,1).
			Vector3 p2 = new Vector3(aVertex[index + 1].Position.X - p1.X, aVertex[index + 1].Position.Y - p1.Y, aVertex[index + 1].Position.Z - p1.Z);
			Vector3 p3 = new Vector3(aVertex[index + 2].Position.X - p1.X, aVertex[index + 2].Position.Y - p1.Y, aVertex[index + 2].Position.Z - p1.Z);
			return Vector3.Normalize(Vector3.Cross(p2, p3));
		}
        public override int CreateNewRenderTarget(int width, int height)
        {
            return CreateRenderTargetTexture(width, height);
        }

        /// <summary>
        /// Each render target gets a debug name built from m_iRenderTargetTextureIndex, and the
        /// counter is incremented after the name is set. The return value is the container handle,
        /// not the D3D object.
        /// </summary>
        public override int CreateRenderTargetTexture(int width, int height)
        {
            SharpD3D11.Texture2D tex = CreateTextureAsRenderTarget(width, height);
            TextureUV tuv = new TextureUV(this, tex);
            UpdateTextureDebugName(tex, "tex2D_" + m_iRenderTargetTextureIndex.ToString() + "@CreateRenderTargetTexture()@RenderingEngine11.cs");
            m_iRenderTargetTextureIndex++;
            return m_TextureUVContainer.AddItem(tuv);
        }

        /// <summary>
        /// Expands a one-bit mask into 4-byte pixels in B, G, R, A order. Example: mask [true,
        /// false] with A 255, R 10, G 20, B 30 gives bytes [30,20,10,255, 0,0,0,0]. Pixels that are
        /// false stay all zero.
        /// </summary>
        public override int CreateTexture(bool[] pixels, ColorRD color, RectangleRD targetRectangle)
        {
            if (pixels == null)
                return -1;

            // The size comes from targetRectangle with its fractions truncated. The mask length is
            // not checked against width * height here.
            int width = (int)targetRectangle.Width;
            int height = (int)targetRectangle.Height;

            int amount = pixels.Length;

            byte[] bytes = new byte[amount * 4];

            byte alpha = color.A;
            byte red = color.R;
            byte green = color.G;
            byte blue = color.B;

            int c = color.ToArgb();

            int i;
            int ii;

            for (i = 0; i < amount; i++)
            {
                if (pixels[i])
                {
                    ii = 4 * i;
                    bytes[ii] = blue;
                    bytes[ii + 1] = green;
                    bytes[ii + 2] = red;
                    bytes[ii + 3] = alpha;
                }
            }

            return CreateTexture(bytes, width, height);
        }

        public override int CreateTexture(byte[] bytes, int width, int height)
        {
            // Raw byte textures are created at full opacity, alphaLevel 255, and with no palette.
            return CreateTexture(bytes, width, height, 255);
        }

        /// <summary>
        /// Shared texture builder. It validates the device and size, creates a dynamic single-mip
        /// texture with CPU write access, uploads the bytes and wraps the result in a TextureUV. It
        /// returns a container handle, or -1 after emitting a warning.
        /// </summary>
        private int CreateTexture(byte[] bytes, int width, int height, int alphaLevel, ColorRD[] palette = null)
        {
            // Width and height must be positive and no larger than MaxTextureSize. Otherwise no
            // D3D call is made.
            int maxTextureSize = MaxTextureSize();
            if (m_device == null ||
                width <= 0 ||
                height <= 0 ||
                maxTextureSize < width ||
                maxTextureSize < height)
            {
                EmitEngineMessage(MessageSeverity.Warning,
                    EngineMessageType.TextureCreateError,
                    SharedExtensions.ToString(EngineMessageType.TextureCreateError),
                    "Unable to create texture. Device not initialized or invalid image size.",
                    this, null, DateTime.Now);
                return -1;
            }

            TextureUV tuv;

            try
            {
                SharpD3D11.Texture2DDescription td;
                td = new SharpD3D11.Texture2DDescription();
                td.ArraySize = 1;
                td.BindFlags = SharpD3D11.BindFlags.ShaderResource;
                td.CpuAccessFlags = SharpD3D11.CpuAccessFlags.Write;
                td.OptionFlags = SharpD3D11.ResourceOptionFlags.None;
                td.MipLevels = 1;
                // With a palette, each pixel is one byte stored as R8_UNorm. Without one, the
                // back-buffer format m_formatBB is used, so the bytes must match that layout.
                td.Format = palette == null ? m_formatBB : SharpDX.DXGI.Format.R8_UNorm;
                td.SampleDescription.Count = 1;
                td.SampleDescription.Quality = 0;
                td.Usage = SharpD3D11.ResourceUsage.Dynamic;
                td.Width = width;
                td.Height = height;

                SharpDX.DataBox[] sdb = new SharpDX.DataBox[1];
                SharpD3D11.Texture2D t2d = new SharpD3D11.Texture2D(m_device, td);

                // m_iCreateTextureIndex is advanced before the upload, so a failed upload still
                // uses up a name index.
                UpdateTextureDebugName(t2d, "t2d_" + m_iCreateTextureIndex.ToString() + "@CreateTexture()@RenderingEngine11.cs");
                m_iCreateTextureIndex++;

                tuv = new TextureUV(this, t2d);

                // The palette is attached before SetTextureBytes, so the texture already knows
                // whether it is indexed when its bytes arrive.
                UpdatePalette(tuv, palette);

                tuv.m_renderDevice = this;

                SetTextureBytes(tuv, bytes);

                tuv.m_fU = 1.0f;
                tuv.m_fV = 1.0f;
                // Maps the 0–255 alphaLevel to 0..1. For example, 128 becomes about 0.502.
                tuv.m_alpha = alphaLevel / 255.0f;
                }
            catch (SharpDX.SharpDXException sdxe)
            {
                EmitEngineMessage(MessageSeverity.Warning,
                    EngineMessageType.TextureCreateError,
                    SharedExtensions.ToString(EngineMessageType.TextureCreateError),
                    "Unable to create texture. Invalid image data or parameter?" + sdxe.ToString(), this, null, DateTime.Now);
                return -1;
            }

            return m_TextureUVContainer.AddItem(tuv);
        }



        /// <summary>
        /// Truncates the bitmap's float size to ints and passes on its data and palette. A null
        /// source gives -1.
        /// </summary>
        public override int CreateTexture(IBitmapData source, int alphaLevel)
        {
            if (source != null)
            {
                SizeFloat summ = source.GetSize();
                return CreateTexture(source.GetData(true), (int)summ.Width, (int)summ.Height, alphaLevel, source.GetPalette());
            }
            else
                return -1;
        }

        /// <summary>
        /// m_iEffectInUse is incremented even when no effect is set, so every Begin needs a
        /// matching CurrentEffectEnd to keep the count balanced.
        /// </summary>
        public override void CurrentEffectBegin()
        {
            if (m_currentEffect != null)
            {
                m_currentEffect.Begin();
            }

            m_iEffectInUse++;
        }

        public override void CurrentEffectBeginPass(int pass)
        {
            if (m_currentEffect != null)
            {
                m_currentEffect.BeginPass(pass);
            }
        }

        public override void CurrentEffectCommitChanges()
        {
            if (m_currentEffect != null)
            {
                m_currentEffect.CommitChanges();
            }
        }

        public override void CurrentEffectEnd()
        {
            if (m_currentEffect != null)
            {
                m_currentEffect.End();
            }

            // Decremented even when no effect is set, mirroring CurrentEffectBegin.
            m_iEffectInUse--;
        }

        public override void CurrentEffectEndPass()
        {
            if (m_currentEffect != null)
            {
                m_currentEffect.EndPass();
            }
        }

        public override bool CurrentEffectLoaded()
        {
            // An effect is counted as loaded only if it exists and reports IsValid.
            return m_currentEffect != null && m_currentEffect.IsValid;
        }

        public override void CurrentEffectSet(object effect)
        {
            // A direct cast: null is accepted, and an object of another type throws
            // InvalidCastException.
            m_currentEffect = (ElvaRo.Shaders11.ShaderEffectBase)effect;
        }

        /// <summary>
        /// The technique name picks an effect only within the group given by m_effectFlagCurrent.
        /// Before each switch, every variable of the previous effect is copied into the new one so
        /// that earlier settings survive. An unknown name still updates m_strEffectTechnique but
        /// leaves m_currentEffect unchanged.
        /// </summary>
        public override void CurrentEffectSetTechnique(string technique)
        {
            m_strEffectTechnique = technique;

            if (m_effectFlagCurrent == EffectFlags.BasicEffect)
            {
                if (m_strEffectTechnique == "BasicEffect")
                {
                    // The copy is skipped when the target effect is already current or when no
                    // effect was set before.
                    if (!ReferenceEquals(m_currentEffect, m_effectBasic) && m_currentEffect != null)
                    {
                        foreach (object var in m_currentEffect.m_listShaderVariables)
                            m_effectBasic.UpdateVariable(var);
                    }

                    m_currentEffect = m_effectBasic;
                }
                else if (m_strEffectTechnique == "BasicEffectSolidColor")
                {
                    if (!ReferenceEquals(m_currentEffect, m_effectBasicSolidColor) && m_currentEffect != null)
                    {
                        foreach (object var in m_currentEffect.m_listShaderVariables)
                            m_effectBasicSolidColor.UpdateVariable(var);
                    }

                    m_currentEffect = m_effectBasicSolidColor;
                }
            }
            else if (m_effectFlagCurrent == EffectFlags.BlurEffect)
            {
                if (m_strEffectTechnique == "EdgeDetect")
                {
                    if (!ReferenceEquals(m_currentEffect, m_effectBlurEdgeDetect) && m_currentEffect != null)
                    {
                        foreach (object var in m_currentEffect.m_listShaderVariables)
                            m_effectBlurEdgeDetect.UpdateVariable(var);
                    }

                    m_currentEffect = m_effectBlurEdgeDetect;
                }
                else if (m_strEffectTechnique == "MultiplyAlpha")
                {
                    if (!ReferenceEquals(m_currentEffect, m_effectBlurMultiplyAlpha) && m_currentEffect != null)
                    {
                        foreach (object var in m_currentEffect.m_listShaderVariables)
                            m_effectBlurMultiplyAlpha.UpdateVariable(var);
                    }

                    m_currentEffect = m_effectBlurMultiplyAlpha;
                }
            }
            else if (m_effectFlagCurrent == EffectFlags.PersistentIntensityEffect)
            {
                if (m_strEffectTechnique == "PersistentIntensityDecode")
                {
                    if (!ReferenceEquals(m_currentEffect, m_effectPersistenceIntensityDecode) && m_currentEffect != null)
                    {
                        foreach (object var in m_currentEffect.m_listShaderVariables)
                            m_effectPersistenceIntensityDecode.UpdateVariable(var);
                    }

                    m_currentEffect = m_effectPersistenceIntensityDecode;
                }
                else if (m_strEffectTechnique == "PersistentIntensityEncode")
                {
                    if (!ReferenceEquals(m_currentEffect, m_effectPersistenceIntensityEncode) && m_currentEffect != null)
                    {
                        foreach (object var in m_currentEffect.m_listShaderVariables)
                            m_effectPersistenceIntensityEncode.UpdateVariable(var);
                    }

                    m_currentEffect = m_effectPersistenceIntensityEncode;
                }
            }
        }

        public override void CurrentEffectSetTexture(string valueDescription, int texture)
        {
            // The handle is looked up in the texture container. An entry that is not a TextureUV
            // is passed on as null.
            if (m_currentEffect != null)
                m_currentEffect.UpdateVariable(valueDescription, m_TextureUVContainer.GetItem(texture) as TextureUV);
        }

        public override void CurrentEffectSetValue(string valueDescription, Matrix value)
        {
            if (m_currentEffect != null)
                m_currentEffect.UpdateVariable(valueDescription, value);
        }

        public override void CurrentEffectSetValue(string valueDescription, Vector3 value)
        {
            if (m_currentEffect != null)
                m_currentEffect.UpdateVariable(valueDescription, value);
        }

        public override void CurrentEffectSetValue(string valueDescription, bool value)
        {
            if (m_currentEffect != null)
                m_currentEffect.UpdateVariable(valueDescription, value);
        }

        /// <summary>
        /// Three names are treated as commands rather than variables. ShaderIndex and VSShaderIndex
        /// load a pixel or vertex shader and ignore negative indices. DecodeShaderIndex first
        /// switches to the persistence decode effect, copying variables as
        /// CurrentEffectSetTechnique does, and then loads the pixel shader without a range check.
        /// </summary>
        public override void CurrentEffectSetValue(string valueDescription, int value)
        {
            if (m_currentEffect != null)
            {
                if ("ShaderIndex" == valueDescription)
                {
                    if (0 <= value)
                        m_currentEffect.LoadPixelShader(value);
                }
                else if ("VSShaderIndex" == valueDescription)
                {
                    if (0 <= value)
                        m_currentEffect.LoadVertexShader(value);
                }
                else if ("DecodeShaderIndex" == valueDescription)
                {
                    if (!ReferenceEquals(m_currentEffect, m_effectPersistenceIntensityDecode) && m_currentEffect != null)
                    {
                        foreach (object var in m_currentEffect.m_listShaderVariables)
                            m_effectPersistenceIntensityDecode.UpdateVariable(var);
                    }

                    m_currentEffect = m_effectPersistenceIntensityDecode;
                    m_currentEffect.LoadPixelShader(value);
                }
                else
                {
                    // Any other name is stored as an ordinary int shader variable.
                    m_currentEffect.UpdateVariable(valueDescription, value);
                }
            }
        }

        public override void CurrentEffectSetValue(string valueDescription, float value)
        {
            if (m_currentEffect != null)
                m_currentEffect.UpdateVariable(valueDescription, value);
        }

        public override void CurrentEffectSetValue(string valueDescription, Color4 value)
        {
            if (m_currentEffect != null)
                m_currentEffect.UpdateVariable(valueDescription, new RawColor4(value.Red, value.Green, value.Blue, value.Alpha));
        }

        public override void CurrentEffectSetValue<T>(string valueDescription, T value)
        {
            if (m_currentEffect != null)
                m_currentEffect.UpdateVariable(valueDescription, value);

        }

        /// <summary>
        /// Removes only the leading run of vertices that lie beyond xLimit, stopping at the first
        /// vertex that does not. This suits data whose far-X points come first. Example: X values
        /// [5,4,3,2] with limit 3.5 keep [3,2]. V3NCI data is not supported and throws.
        /// </summary>
        public override void DeleteRenderingDataAfterX(DrawData data, float xLimit)
        {
            DrawData11 dd11 = data as DrawData11;
            if (dd11 == null)
                return;

            SharpDX.Direct3D.PrimitiveTopology pt = dd11.PrimitiveTopology;
            if (dd11.Instance2DPos != null)
            {
                PointFloat[] sourceD = dd11.Instance2DPos;
                int iDataSize = sourceD.Length;
                int iRemoveIndex = 0;
                for (int i = 0; i < iDataSize; i++)
                {
                    if (sourceD[i].X > xLimit)
                        iRemoveIndex++;
                    else
                        break;
                }

                int iFinalSize = iDataSize - iRemoveIndex;

                dd11.Instance2DPos = new PointFloat[iFinalSize];
                // The instance positions and, for colored data, the parallel Colors array are
                // trimmed by the same count, so index i still pairs a position with its color.
                Array.Copy(sourceD, iRemoveIndex, dd11.Instance2DPos, 0, iFinalSize);

                ColoredDrawData11 coloredData = dd11 as ColoredDrawData11;
                if (coloredData != null)
                {
                    int[] sourceC = coloredData.Colors;
                    coloredData.Colors = new int[iFinalSize];
                    Array.Copy(sourceC, iRemoveIndex, coloredData.Colors, 0, iFinalSize);
                }

            }
            else if (dd11.TV2 != null)
            {
                TextureVector2[] sourceD = dd11.TV2;

                int iDataSize = sourceD.Length;
                int iRemoveIndex = 0;
                // Line and fan topologies are trimmed vertex by vertex. For TV2 the line-list
                // count is rounded down to an even number here, like the V2CI branch below.
                if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList || pt == SharpDX.Direct3D.PrimitiveTopology.LineStrip || pt == SharpDX.Direct3D.PrimitiveTopology.TriangleFan)
                {
                    for (int i = 0; i < iDataSize; i++)
                    {
                        if (sourceD[i].X > xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList && iRemoveIndex % 2 != 0)
                        iRemoveIndex--;

                    int iFinalSize = iDataSize - iRemoveIndex;

                    dd11.TV2 = new TextureVector2[iFinalSize];
                    Array.Copy(sourceD, iRemoveIndex, dd11.TV2, 0, iFinalSize);
                }
                else
                {
                    int iSourceSize = sourceD.Length;

                    int iDataSizeTriangles = iSourceSize / 3;

                    // Triangle lists are trimmed in whole triangles, and only while all three
                    // vertices of a triangle are beyond the limit. Example: with 9 vertices where
                    // only the first triangle qualifies, 3 are removed and 6 remain. Any trailing
                    // vertices beyond a multiple of three are kept.
                    for (int i = 0; i < iDataSizeTriangles; i++)
                    {
                        if (sourceD[i * 3].X > xLimit && sourceD[i * 3 + 1].X > xLimit && sourceD[i * 3 + 2].X > xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    int iFinalSize = iSourceSize - iRemoveIndex * 3;

                    TextureVector2[] dataNew = new TextureVector2[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex * 3, dataNew, 0, iFinalSize);

                    dd11.TV2 = dataNew;

                }

                dd11.VertexCount = dd11.TV2.Length;

            }
            else if (dd11.V2CI != null)
            {
                Vector2ColorInt[] sourceD = dd11.V2CI;

                int iDataSize = sourceD.Length;
                int iRemoveIndex = 0;
                if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList || pt == SharpDX.Direct3D.PrimitiveTopology.LineStrip || pt == SharpDX.Direct3D.PrimitiveTopology.TriangleFan)
                {
                    for (int i = 0; i < iDataSize; i++)
                    {
                        if (sourceD[i].X > xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    // A LineList must keep whole vertex pairs, so three qualifying leading
                    // vertices remove only two.
                    if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList && iRemoveIndex % 2 != 0)
                        iRemoveIndex--;

                    int iFinalSize = iDataSize - iRemoveIndex;

                    Vector2ColorInt[] dataNew = new Vector2ColorInt[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex, dataNew, 0, iFinalSize);

                    dd11.V2CI = dataNew;
                }
                else if (pt == SharpDX.Direct3D.PrimitiveTopology.TriangleStrip)
                {
                    // Triangle strips here are handled in groups of four vertices. A group is
                    // dropped only when all four are beyond the limit. Example: 10 vertices give 2
                    // groups to test, and dropping one leaves 6.
                    int iDataSizeTriangles = iDataSize / 4;

                    for (int i = 0; i < iDataSizeTriangles; i++)
                    {
                        if (sourceD[i * 4].X > xLimit && sourceD[i * 4 + 1].X > xLimit && sourceD[i * 4 + 2].X > xLimit && sourceD[i * 4 + 3].X > xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    int iFinalSize = iDataSize - iRemoveIndex * 4;

                    Vector2ColorInt[] dataNew = new Vector2ColorInt[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex * 4, dataNew, 0, iFinalSize);

                    dd11.V2CI = dataNew;
                }
                else
                {
                    int iSourceSize = sourceD.Length;

                    int iDataSizeTriangles = iSourceSize / 3;

                    for (int i = 0; i < iDataSizeTriangles; i++)
                    {
                        if (sourceD[i * 3].X > xLimit && sourceD[i * 3 + 1].X > xLimit && sourceD[i * 3 + 2].X > xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    int iFinalSize = iSourceSize - iRemoveIndex * 3;

                    Vector2ColorInt[] dataNew = new Vector2ColorInt[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex * 3, dataNew, 0, iFinalSize);

                    dd11.V2CI = dataNew;

                }
                // VertexCount must follow the new array length, because the draw call uses it
                // rather than the array size.
                dd11.VertexCount = dd11.V2CI.Length;
            }
            else if (dd11.V3NCI != null)
            {
                throw new Exception("Not supported");
            }

            // Flags the trimmed arrays as changed so that the new vertex data is used for the next
            // draw.
            dd11.MarkVertexDataDirty();
        }

        /// <summary>
        /// Mirror of DeleteRenderingDataAfterX that drops the leading run with X below xLimit. For
        /// TV2 data, only line, line strip, fan and triangle list topologies are trimmed. Any other
        /// topology leaves the array as it was, but VertexCount is still reset and the data marked
        /// dirty.
        /// </summary>
        public override void DeleteRenderingDataBeforeX(DrawData data, float xLimit)
        {
            DrawData11 dd11 = data as DrawData11;
            if (dd11 == null)
                return;

            SharpDX.Direct3D.PrimitiveTopology pt = dd11.PrimitiveTopology;
            if (dd11.Instance2DPos != null)
            {
                PointFloat[] sourceD = dd11.Instance2DPos;
                int iDataSize = sourceD.Length;
                int iRemoveIndex = 0;
                for (int i = 0; i < iDataSize; i++)
                {
                    if (sourceD[i].X < xLimit)
                        iRemoveIndex++;
                    else
                        break;
                }

                int iFinalSize = iDataSize - iRemoveIndex;

                dd11.Instance2DPos = new PointFloat[iFinalSize];
                Array.Copy(sourceD, iRemoveIndex, dd11.Instance2DPos, 0, iFinalSize);

                ColoredDrawData11 coloredData = dd11 as ColoredDrawData11;
                if (coloredData != null)
                {
                    int[] sourceC = coloredData.Colors;
                    coloredData.Colors = new int[iFinalSize];
                    Array.Copy(sourceC, iRemoveIndex, coloredData.Colors, 0, iFinalSize);
                }
            }
            else if (dd11.TV2 != null)
            {
                TextureVector2[] sourceD = dd11.TV2;

                int iDataSize = sourceD.Length;
                int iRemoveIndex = 0;
                if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList || pt == SharpDX.Direct3D.PrimitiveTopology.LineStrip || pt == SharpDX.Direct3D.PrimitiveTopology.TriangleFan)
                {
                    for (int i = 0; i < iDataSize; i++)
                    {
                        if (sourceD[i].X < xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList && iRemoveIndex % 2 != 0)
                        iRemoveIndex--;

                    int iFinalSize = iDataSize - iRemoveIndex;

                    dd11.TV2 = new TextureVector2[iFinalSize];
                    Array.Copy(sourceD, iRemoveIndex, dd11.TV2, 0, iFinalSize);
                }
                else if (pt == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    int iSourceSize = sourceD.Length;

                    int iDataSizeTriangles = iSourceSize / 3;

                    for (int i = 0; i < iDataSizeTriangles; i++)
                    {
                        if (sourceD[i * 3].X < xLimit && sourceD[i * 3 + 1].X < xLimit && sourceD[i * 3 + 2].X < xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    int iFinalSize = iSourceSize - iRemoveIndex * 3;

                    dd11.TV2 = new TextureVector2[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex * 3, dd11.TV2, 0, iFinalSize);
                }
                dd11.VertexCount = dd11.TV2.Length;
            }
            else if (dd11.V2CI != null)
            {
                Vector2ColorInt[] sourceD = dd11.V2CI;

                int iDataSize = sourceD.Length;
                int iRemoveIndex = 0;
                if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList || pt == SharpDX.Direct3D.PrimitiveTopology.LineStrip || pt == SharpDX.Direct3D.PrimitiveTopology.TriangleFan)
                {
                    for (int i = 0; i < iDataSize; i++)
                    {
                        if (sourceD[i].X < xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    if (pt == SharpDX.Direct3D.PrimitiveTopology.LineList && iRemoveIndex % 2 != 0)
                        iRemoveIndex--;

                    int iFinalSize = iDataSize - iRemoveIndex;

                    dd11.V2CI = new Vector2ColorInt[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex, dd11.V2CI, 0, iFinalSize);
                }
                else if (pt == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    int iDataSizeTriangles = iDataSize / 3;

                    for (int i = 0; i < iDataSizeTriangles; i++)
                    {
                        if (sourceD[i * 3].X < xLimit && sourceD[i * 3 + 1].X < xLimit && sourceD[i * 3 + 2].X < xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    int iFinalSize = iDataSize - iRemoveIndex * 3;

                    dd11.V2CI = new Vector2ColorInt[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex * 3, dd11.V2CI, 0, iFinalSize);
                }
                else if (pt == SharpDX.Direct3D.PrimitiveTopology.TriangleStrip)
                {
                    // As in DeleteRenderingDataAfterX, strip data is removed in groups of four
                    // vertices, and only when all four are below the limit.
                    int iDataSizeTriangles = iDataSize / 4;

                    for (int i = 0; i < iDataSizeTriangles; i++)
                    {
                        if (sourceD[i * 4].X < xLimit && sourceD[i * 4 + 1].X < xLimit && sourceD[i * 4 + 2].X < xLimit && sourceD[i * 4 + 3].X < xLimit)
                            iRemoveIndex++;
                        else
                            break;
                    }

                    int iFinalSize = iDataSize - iRemoveIndex * 4;

                    Vector2ColorInt[] dataNew = new Vector2ColorInt[iFinalSize];

                    Array.Copy(sourceD, iRemoveIndex * 4, dataNew, 0, iFinalSize);

                    dd11.V2CI = dataNew;
                }
                dd11.VertexCount = dd11.V2CI.Length;
            }
            else if (dd11.V3NCI != null)
            {
                throw new Exception("Not supported");
            }

            dd11.MarkVertexDataDirty();
        }

        public override void DisableAuxDepthStencilSurface()
        {
        }

        public override void DisableLights()
        {
        }

        /// <summary>
        /// Builds the new state from the current description when one exists, so other depth
        /// settings are kept. Depth writes are turned on, and a state without stencil use is
        /// created and bound with stencil reference 0. m_renderView is then bound again as the
        /// render target.
        /// </summary>
        public override void DisableStencil()
        {
            SharpD3D11.DepthStencilStateDescription dssd;
            dssd = new SharpD3D11.DepthStencilStateDescription();

            if (m_stencilState != null)
                dssd = m_stencilState.Description;

            dssd.DepthWriteMask = SharpD3D11.DepthWriteMask.All;

            // The old state is disposed before its replacement is created, and m_stencilState is
            // reassigned right after.
            DisposeItem(ref m_stencilState);

            m_stencilState = CreateStencilState(RenderingEngine11.StencilUsage.DoNotUseStencil, dssd);


            m_context.OutputMerger.SetDepthStencilState(m_stencilState, 0);
            m_context.OutputMerger.SetRenderTargets(m_renderView);
        }

        public override void DisposeMesh(ref object mesh)
        {
            DrawData.DisposeAndNull(ref mesh);
        }
        public override void DisposeIndexBuffer(ref object buffer)
        {
            // A buffer that is not IDisposable becomes null and nothing is disposed. Only the
            // local copy is passed by ref, so the caller's reference is not changed by this
            // method.
            IDisposable dp = buffer as IDisposable;
            DisposeItem(ref dp);
        }

        public override void DisposeSurface(object surface)
        {
            // Only TextureUV surfaces are released. Other objects are ignored.
            TextureUV innerSurface = surface as TextureUV;
            if (innerSurface != null)
            {
                innerSurface.ReleaseReferenceAndDispose(false);
            }
        }

        public override void DisposeTexture(ref TextureUVBase t)
        {
            // Disposes the texture and clears the caller's reference, so a second call does
            // nothing.
            if (t != null)
            {
                t.Dispose();
                t = null;
            }
        }

        public override void DisposeTexture(int texture)
        {
            // The base class disposal always runs first. After that, negative handles and nested
            // calls made while m_bInTextureDispose is set stop here.
            base.DisposeTexture(texture);
            if (0 <= texture && !m_bInTextureDispose)
            {
                bool lockTaken = false;
                m_lockTextureDispose.Enter(ref lockTaken);
                // The flag is set while the lock is held and cleared in finally, so it is reset
                // even if a Dispose call throws.
                m_bInTextureDispose = true;

                try
                {
                    // Each cached draw data bound to this texture handle is disposed and nulled,
                    // so no later draw uses a texture that has been disposed.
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
                    {
                        m_lockTextureDispose.Exit(false);
                    }
                }
            }
        }

        public override void DisposeVertexBuffer(ref object buffer)
        {
            IDisposable dp = buffer as IDisposable;
            DisposeItem(ref dp);
        }

        /// <summary>
        /// Draws the box as 8 triangles (24 vertices): two triangles each for the top, bottom, left
        /// and right border bars. A ticked box adds 4 triangles (12 vertices) for the check mark.
        /// The vertex array is reused when its length matches, which means the checked state has
        /// not changed; otherwise a new one is allocated.
        /// </summary>
        public override void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark)
        {
            if (m_device == null)
                return;

            int iBox = 24;
            int iChecked = 12;
            int sizeAll = iBox;

            if (isChecked)
                sizeAll += iChecked;

            float fX = x;
            float fY = y;
            float fSize = size;
            float fBorderWidth = borderWidth;

            Vector2ColorInt[] data;
            if (m_ddDrawCheckBox == null)
            {
                data = new Vector2ColorInt[sizeAll];
            }
            else
            {
                if (m_ddDrawCheckBox.V2CI.Length == sizeAll)
                    data = m_ddDrawCheckBox.V2CI;
                else
                    data = new Vector2ColorInt[sizeAll];
            }



            int iIndex = 0;
            int cbox = colorCheckBox.ToArgb();
            int ccheck = colorCheckMark.ToArgb();

            // Colors are written first for the whole border block. The position writes below then
            // fill the same 24 entries in order, advancing iIndex.
            for (int i = 0 ; i < iBox ; i++)
            {
                data[iIndex + i].Color = cbox;
            }

            // Top bar: from y to y + border across the full width. The bottom bar follows, and the
            // left and right bars fill only the height between the two.
            data[iIndex].X = fX; data[iIndex++].Y = fY;
            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX; data[iIndex++].Y = fY + fBorderWidth;

            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY;
            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX; data[iIndex++].Y = fY;

            data[iIndex].X = fX; data[iIndex++].Y = fY + fSize - fBorderWidth;
            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fSize;
            data[iIndex].X = fX; data[iIndex++].Y = fY + fSize;

            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fSize - fBorderWidth;
            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fSize;
            data[iIndex].X = fX; data[iIndex++].Y = fY + fSize - fBorderWidth;

            data[iIndex].X = fX; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX + fBorderWidth; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX; data[iIndex++].Y = fY + fSize - fBorderWidth;

            data[iIndex].X = fX + fBorderWidth; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX + fBorderWidth; data[iIndex++].Y = fY + fSize - fBorderWidth;
            data[iIndex].X = fX; data[iIndex++].Y = fY + fSize - fBorderWidth;

            data[iIndex].X = fX + fSize - fBorderWidth; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX + fSize - fBorderWidth; data[iIndex++].Y = fY + fSize - fBorderWidth;

            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fBorderWidth;
            data[iIndex].X = fX + fSize; data[iIndex++].Y = fY + fSize - fBorderWidth;
            data[iIndex].X = fX + fSize - fBorderWidth; data[iIndex++].Y = fY + fSize - fBorderWidth;


            if (isChecked)
            {
                // iIndex is now 24, so the check mark colors and positions fill entries 24 to 35.
                for (int j = 0 ; j < iChecked ; j++)
                {
                    data[iIndex + j].Color = ccheck;
                }

                // Check mark points are fractions of size. Example: size 20 puts the first point
                // at (x + 3, y + 5).
                data[iIndex].X = fX + fSize * 0.15f; data[iIndex++].Y = fY + fSize * 0.25f;
                data[iIndex].X = fX + fSize * 0.45f; data[iIndex++].Y = fY + fSize * 0.55f;
                data[iIndex].X = fX + fSize * 0.45f; data[iIndex++].Y = fY + fSize * 0.85f;

                data[iIndex].X = fX + fSize * 0.15f; data[iIndex++].Y = fY + fSize * 0.25f;
                data[iIndex].X = fX + fSize * 0.45f; data[iIndex++].Y = fY + fSize * 0.85f;
                data[iIndex].X = fX + fSize * 0.15f; data[iIndex++].Y = fY + fSize * 0.55f;

                data[iIndex].X = fX + fSize * 0.45f; data[iIndex++].Y = fY + fSize * 0.55f;
                data[iIndex].X = fX + fSize * 0.85f; data[iIndex++].Y = fY + fSize * 0.1f;
                data[iIndex].X = fX + fSize * 0.45f; data[iIndex++].Y = fY + fSize * 0.85f;

                data[iIndex].X = fX + fSize * 0.45f; data[iIndex++].Y = fY + fSize * 0.85f;
                data[iIndex].X = fX + fSize * 0.85f; data[iIndex++].Y = fY + fSize * 0.1f;
                data[iIndex].X = fX + fSize * 0.85f; data[iIndex++].Y = fY + fSize * 0.4f;
            }


            if (m_ddDrawCheckBox == null)
            {
                m_ddDrawCheckBox = new DrawData11(this);
                m_ddDrawCheckBox.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                m_ddDrawCheckBox.V2CI = data;
                m_ddDrawCheckBox.VertexCount = data.Length;
                // A stride of 12 bytes covers two float coordinates plus one int color per vertex.
                m_ddDrawCheckBox.VertexStride = 12;
                m_ddDrawCheckBox.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            }
            else
            {
                m_ddDrawCheckBox.V2CI = data;
                m_ddDrawCheckBox.VertexCount = (int)data.Length;
                // The reused draw data must be marked dirty so that the changed positions and
                // colors are used when drawing.
                m_ddDrawCheckBox.VertexDataDirty = true;
            }

            DrawWithDrawData(m_ddDrawCheckBox);
        }

        public override bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData drawData)
        {
            DrawData11 dd11 = drawData as DrawData11;
            // True only for DrawData11 that holds a non-empty V3NCI array. Other draw data types
            // give false.
            return dd11 != null && dd11.V3NCI != null && dd11.V3NCI.Length != 0;
        }
    }
}
