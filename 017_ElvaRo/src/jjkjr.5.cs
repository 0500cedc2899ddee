/*
 * Draws with Direct3D 9 through SharpDX and reports failures as engine messages: indexed user
 * primitives drawn in batches, clears, scene begin and end, and present, with device states mapped
 * to jjkmf values. It also measures and draws text, and creates, fills and binds textures and
 * render targets. A frame runs as mudye (pick a render target, BeginScene), then draw calls, then
 * mudyg, which copies any offscreen surface to the back buffer, ends the scene and presents.
 * Textures are wrapped in jjkjz and registered with mttfk, which returns the integer id that mtqky
 * and mtrqk later look up. Text work splits on m_fontsQuality: jjklz.mtsfw selects GDI measuring,
 * anything else Direct3D fonts and sprites.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ResultCode = SharpDX.Direct3D9.ResultCode;

internal partial class jjkjr : RenderingEngineBase
{
	/// <summary>
	/// Does nothing for null or empty arrays. The vertex declaration comes from the runtime type of
	/// the first vertex, so every element is assumed to share that type.
	/// </summary>
	private void mtqid<TVertex, TIndex>(PrimitiveType primitiveType, TVertex[] vertices, TIndex[] indices) where TVertex : struct where TIndex : struct
	{
		if (vertices == null || vertices.Length == 0 || indices == null || indices.Length == 0)
		{
			return;
		}
		// When vertices are paletted by value, whatever declaration is already set on the device
		// is kept.
		if (!m_IsPrimitiveVerticesPalettedByValue)
		{
			if (vertices[0] is jjkjw)
			{
				mtqfk.VertexDeclaration = mtqei;
			}
			else if (vertices[0] is jjkka)
			{
				mtqfk.VertexDeclaration = mtqep;
			}
			else if (vertices[0] is jjkkb)
			{
				mtqfk.VertexDeclaration = mtqeq;
			}
			else if (vertices[0] is jjkjv)
			{
				mtqfk.VertexDeclaration = mtqel;
			}
			else if (vertices[0] is jjkjx)
			{
				mtqfk.VertexDeclaration = mtqem;
			}
			else if (vertices[0] is jjkke)
			{
				mtqfk.VertexDeclaration = mtqen;
			}
			else if (vertices[0] is jjkkf)
			{
				mtqfk.VertexDeclaration = mtqeo;
				_ = jjkkf.mtqri;
			}
			else if (vertices[0] is jjkkn)
			{
				mtqfk.VertexDeclaration = mtqer;
				_ = jjkkn.mtqri;
			}
			else if (vertices[0] is jjkju)
			{
				mtqfk.VertexDeclaration = mtqek;
			}
			else
			{
				// An unrecognised vertex type draws nothing and raises a warning unless mtqcv
				// allows the fallback declaration mtqej.
				if (!mtqcv)
				{
					mttun(MessageSeverity.Warning, EngineMessageType.FastVertexFormatIsNotSupported, jjkvg.mttqg(EngineMessageType.FastVertexFormatIsNotSupported), jjkxj.mudtt(1529), this, this, DateTime.Now);
					return;
				}
				mtqfk.VertexDeclaration = mtqej;
			}
		}
		// Only uint indices select 32-bit indexing; every other index type is sent as 16-bit.
		Format indexFormat = Format.Index16;
		if (indices[0] is uint)
		{
			indexFormat = Format.Index32;
		}
		if (primitiveType == PrimitiveType.TriangleList)
		{
			int vertexCount = vertices.Length;
			int verticesPerPrimitive = 3;
			// Lists longer than mtqfc vertices go out in chunks trimmed to whole triangles. With
			// mtqfc = 1000 and 2500 vertices, the chunks are 999, 999 and 501 vertices; the last
			// single vertex trims to 0 and ends the loop.
			if (vertexCount > mtqfc)
			{
				int start = 0;
				int batchCount = 0;
				for (; start < vertexCount; start += batchCount)
				{
					batchCount = vertexCount - start;
					if (batchCount > mtqfc)
					{
						batchCount = mtqfc;
					}
					batchCount -= batchCount % verticesPerPrimitive;
					if (batchCount == 0)
					{
						break;
					}
					mtqfk.DrawIndexedUserPrimitives(primitiveType, start, batchCount, batchCount / verticesPerPrimitive, indices, indexFormat, vertices);
				}
			}
			else
			{
				// The primitive count here comes from the index count, while the whole vertex
				// array is passed as the range.
				mtqfk.DrawIndexedUserPrimitives(primitiveType, 0, vertexCount, indices.Length / 3, indices, indexFormat, vertices);
			}
		}
		else
		{
			// Primitive types other than triangle lists and strips are ignored.
			if (primitiveType != PrimitiveType.TriangleStrip)
			{
				return;
			}
			int vertexCount = vertices.Length;
			int verticesPerPrimitive = 3;
			if (vertexCount > mtqfc)
			{
				int start = 0;
				int batchCount = 0;
				for (; start < vertexCount; start += batchCount)
				{
					batchCount = vertexCount - start;
					if (batchCount > mtqfc)
					{
						batchCount = mtqfc;
					}
					batchCount -= batchCount % verticesPerPrimitive;
					if (batchCount == 0)
					{
						break;
					}
					// Each strip chunk is drawn as batchCount - 2 triangles, using the same
					// multiple-of-three trimming as lists.
					mtqfk.DrawIndexedUserPrimitives(primitiveType, start, batchCount, batchCount - 2, indices, indexFormat, vertices);
				}
			}
			else
			{
				mtqfk.DrawIndexedUserPrimitives(primitiveType, 0, vertexCount, indices.Length - 2, indices, indexFormat, vertices);
			}
		}
	}

	/// <summary>
	/// Forwards its arguments unchanged to mudvv.
	/// </summary>
	public override void mudyd(int first, int second, bool option)
	{
		mudvv(first, second, option);
	}

	/// <summary>
	/// Clears colour, depth and stencil together, copying the colour channels one by one into the
	/// BGRA struct. Does nothing without a device.
	/// </summary>
	public override void mtsre(ColorRD color, float depth = 1f, int stencil = 0)
	{
		if (mtqfk != null)
		{
			RawColorBGRA clearColor = default(RawColorBGRA);
			clearColor.A = color.A;
			clearColor.B = color.B;
			clearColor.G = color.G;
			clearColor.R = color.R;
			mtqfk.Clear(ClearFlags.Target | ClearFlags.ZBuffer | ClearFlags.Stencil, clearColor, depth, stencil);
		}
	}

	/// <summary>
	/// Resets the three flags before each scene. Unlike most methods here it does not check mtqfk
	/// for null, so the device must already exist.
	/// </summary>
	public override void mudye(bool useOffscreenSurface)
	{
		mtqcp = false;
		mtqcn = false;
		mtqco = false;
		try
		{
			// The aux surface takes precedence over the save surface when both are enabled.
			if (useOffscreenSurface && m_bUseAuxSurface)
			{
				mtqfk.SetRenderTarget(0, mtqfe);
				mtqfk.DepthStencilSurface = mtqff;
			}
			else if (useOffscreenSurface && m_bUseSaveSurface)
			{
				mtqfk.SetRenderTarget(0, mtqfg);
				mtqfk.DepthStencilSurface = mtqfh;
			}
			else if (m_bIsWPFControl)
			{
				// For WPF, the surface fetched by the previous call is disposed first, then render
				// target 0 is re-fetched and set back. mudyg disposes it again after present.
				if (mtqgi != null && !mtqgi.IsDisposed)
				{
					mtqgi.Dispose();
				}
				mtqgi = mtqfk.GetRenderTarget(0);
				mtqfk.SetRenderTarget(0, mtqgi);
			}
			mtqfk.BeginScene();
		}
		catch (SharpDXException)
		{
			// A SharpDX failure while binding or beginning is reported as a warning, not rethrown,
			// so callers still go on to mudyg.
			mttun(MessageSeverity.Warning, EngineMessageType.RenderInvalidCall, jjkvg.mttqg(EngineMessageType.RenderInvalidCall), jjkxj.mudtt(1123), this, this, DateTime.Now);
		}
	}

	public override void mudyf()
	{
		if (mtqfk != null)
		{
			mtqfk.EndScene();
		}
	}

	/// <summary>
	/// Ends the scene and presents, turning each HRESULT into a jjkmf value; mtshc is returned when
	/// there is no device.
	/// </summary>
	public override jjkmf mudyg(bool skipPresent, bool suppressPresent = false)
	{
		if (mtqfk != null)
		{
			if (!m_bIsWPFControl)
			{
				// Windowed mode copies the offscreen surface into back buffer 0 without filtering,
				// then releases the back buffer reference.
				if (m_bUseAuxSurface)
				{
					Surface backBuffer = mtqfk.GetBackBuffer(0, 0);
					mtqfk.StretchRectangle(mtqfe, backBuffer, TextureFilter.None);
					backBuffer.Dispose();
				}
				else if (m_bUseSaveSurface)
				{
					Surface backBuffer2 = mtqfk.GetBackBuffer(0, 0);
					mtqfk.StretchRectangle(mtqfg, backBuffer2, TextureFilter.None);
					backBuffer2.Dispose();
				}
			}
			Result result = ResultCode.Success.Result;
			try
			{
				mtqfk.EndScene();
			}
			catch (SharpDXException ex)
			{
				result = ex.ResultCode;
			}
			// The frame counter rises whenever EndScene is attempted, even if it failed.
			m_uiFrameCount++;
			if (result == ResultCode.DeviceNotReset.Result)
			{
				return jjkmf.mtshd;
			}
			if (result == ResultCode.DeviceLost.Result)
			{
				return jjkmf.mtqch;
			}
			if (result != ResultCode.Success.Result)
			{
				return jjkmf.mtshh;
			}
			try
			{
				result = ResultCode.Success.Result;
				try
				{
					// Skipping present still returns success (mtryy) if EndScene succeeded.
					if (!skipPresent && !suppressPresent)
					{
						mtqfk.Present();
					}
				}
				catch (SharpDXException presentException)
				{
					result = presentException.ResultCode;
				}
				if (m_bIsWPFControl && mtqgi != null && !mtqgi.IsDisposed)
				{
					mtqgi.Dispose();
				}
				if (result == ResultCode.DeviceNotReset.Result)
				{
					return jjkmf.mtshd;
				}
				if (result == ResultCode.DeviceLost.Result)
				{
					return jjkmf.mtqch;
				}
				if (result == ResultCode.PresentOccluded.Result)
				{
					return jjkmf.mtshe;
				}
				if (result == ResultCode.PresentModeChanged.Result)
				{
					return jjkmf.mtshf;
				}
				if (result != ResultCode.Success.Result)
				{
					return jjkmf.mtshh;
				}
				return jjkmf.mtryy;
			}
			catch (Exception exception)
			{
				// An invalid-pointer SharpDX error maps to mtshg. Any other exception asks mudyh
				// for the device state, and a failing result not matched above is shown in a
				// message box.
				if (exception is SharpDXException && (exception as SharpDXException).ResultCode == Result.InvalidPointer.Result)
				{
					return jjkmf.mtshg;
				}
				result = mudyh();
				if (result == ResultCode.DeviceNotReset.Result)
				{
					return jjkmf.mtshd;
				}
				if (result == ResultCode.DeviceLost.Result)
				{
					mttun(MessageSeverity.Warning, EngineMessageType.RenderDeviceIsLost, jjkvg.mttqg(EngineMessageType.RenderDeviceIsLost), jjkxj.mudtt(1279), this, this, DateTime.Now);
					return jjkmf.mtqch;
				}
				if (result.Failure)
				{
					MessageBox.Show(jjkxj.mudtt(1247) + result.ToString() + jjkxj.mudtt(1834) + result.Code.ToString());
				}
			}
		}
		return jjkmf.mtshc;
	}

	/// <summary>
	/// In this class this always yields a failing Result with code -1.
	/// </summary>
	public override Result mudyh()
	{
		return new Result(-1);
	}

	/// <summary>
	/// Same as mttee, except that outside GDI mode the height is cut to 70%, so a 20-unit height
	/// becomes 14.
	/// </summary>
	public override RectangleRD mudyi(string text, jjkol font)
	{
		if (mtqfk == null || font == null || text == null || text.Length == 0)
		{
			return RectangleRD.Empty;
		}
		RectangleRD bounds = mttee(text, font);
		if (m_fontsQuality == jjklz.mtsfw)
		{
			return bounds;
		}
		bounds.Height *= 0.7f;
		return bounds;
	}

	/// <summary>
	/// Always returns 1, so GDI sizes in mttee are not rescaled.
	/// </summary>
	private float mtqie(System.Drawing.Graphics graphics)
	{
		return 1f;
	}

	/// <summary>
	/// Maps the GDI DPI back to 96 and applies the width DPI factor. At DpiX 144 with a factor of 1
	/// this gives 0.667.
	/// </summary>
	private float mtqif(System.Drawing.Graphics graphics)
	{
		return 96f / graphics.DpiX * m_sizeDpiFactor.Width;
	}

	public override RectangleRD mttee(string text, jjkol font)
	{
		if (mtqfk == null || font == null || text == null || text.Length == 0)
		{
			return RectangleRD.Empty;
		}
		// The GDI Graphics object is created once from the parent window handle and reused on
		// later calls.
		if (m_fontsQuality == jjklz.mtsfw)
		{
			if (mtqfr == null)
			{
				mtqfr = Graphics.FromHwnd(m_parentHandle);
			}
			float scale = mtqie(mtqfr);
			SizeF size = mtqfr.MeasureString(text, jjkjs.mtqrg(font, mtqif(mtqfr)));
			// Adding 1 before truncating rounds up, so a width of 37.4 becomes 38.
			return new RectangleRD(0f, 0f, (float)(int)(size.Width * scale + 1f), (float)(int)(size.Height * scale + 1f));
		}
		// Only the width and height are scaled by mtqkp; left and top stay unscaled. If no
		// Direct3D font is found, the result is an empty rectangle at the origin.
		float fontScale = mtqkp();
		SharpDX.Direct3D9.Font d3dFont = mtqkn(font);
		RawRectangle rect = default(RawRectangle);
		if (d3dFont != null)
		{
			// The sprite transform carries the font scale so the measurement matches scaled
			// drawing; z is scaled by 0.
			mtqdb.Transform = Matrix.Scaling(fontScale, fontScale, 0f);
			mtqdb.Begin(SpriteFlags.AlphaBlend);
			rect = d3dFont.MeasureText(mtqdb, text, FontDrawFlags.NoClip);
			mtqdb.End();
		}
		return new RectangleRD((float)rect.Left, (float)rect.Top, (rect.Right - rect.Left) * fontScale, (rect.Bottom - rect.Top) * fontScale);
	}

	/// <summary>
	/// Sends the text to the GDI or the Direct3D drawing routine, depending on font quality.
	/// </summary>
	public override void mudyj(string text, PointFloat position, jjkol font, ColorRD color, jjkmq horizontalAlignment, jjkmq verticalAlignment)
	{
		if (m_fontsQuality == jjklz.mtsfw)
		{
			mtqkr(text, position, font, color, horizontalAlignment, verticalAlignment);
		}
		else
		{
			mtqkq(text, position, font, color, horizontalAlignment, verticalAlignment);
		}
	}

	/// <summary>
	/// Measures the label on first use and caches the size in mtsoa, then rotates a box centred on
	/// the origin by -mtsnz degrees (0.0174… is π/180).
	/// </summary>
	public override void mttdt(jjkoa label)
	{
		if (label.mtsoa == RectangleRD.Empty && label.mtsnq != null)
		{
			label.mtsoa = mttee(label.mtsnq, label.mtsaa);
		}
		float width = label.mtsoa.Width;
		float height = label.mtsoa.Height;
		Matrix rotation = Matrix.RotationZ((float)(0.017453292519943295 * (0.0 - label.mtsnz)));
		int cornerCount = 4;
		Vector2[] corners = new Vector2[cornerCount];
		corners[0].X = (0f - width) / 2f;
		corners[0].Y = (0f - height) / 2f;
		corners[1].X = width / 2f;
		corners[1].Y = (0f - height) / 2f;
		corners[2].X = width / 2f;
		corners[2].Y = height / 2f;
		corners[3].X = (0f - width) / 2f;
		corners[3].Y = height / 2f;
		for (int i = 0; i < cornerCount; i++)
		{
			corners[i] = Vector2.TransformCoordinate(corners[i], rotation);
		}
		float maxX = float.MinValue;
		float minX = float.MaxValue;
		float maxY = float.MinValue;
		float minY = float.MaxValue;
		for (int j = 0; j < cornerCount; j++)
		{
			if (corners[j].X > maxX)
			{
				maxX = corners[j].X;
			}
			if (corners[j].X < minX)
			{
				minX = corners[j].X;
			}
			if (corners[j].Y > maxY)
			{
				maxY = corners[j].Y;
			}
			if (corners[j].Y < minY)
			{
				minY = corners[j].Y;
			}
		}
		// mtrvw moves the anchor onto the rotated box's maximum edge, mtrvx onto its minimum edge,
		// and any other value keeps it centred. For a 100×20 box at angle 0, mtrvw on X gives -50
		// and mtrvx gives +50.
		float offsetX = 0f;
		float offsetY = 0f;
		if (label.mtsnx == jjkmq.mtrvw)
		{
			offsetX = 0f - maxX;
		}
		else if (label.mtsnx == jjkmq.mtrvx)
		{
			offsetX = 0f - minX;
		}
		if (label.mtsny == jjkmq.mtrvw)
		{
			offsetY = 0f - maxY;
		}
		else if (label.mtsny == jjkmq.mtrvx)
		{
			offsetY = 0f - minY;
		}
		PointFloat pos = label.mtsnv;
		pos.X += offsetX;
		pos.Y += offsetY;
		// The bounds go by reference so the callee can update the cached size on the label.
		mttdt(label.mtsnq, pos, label.mtsod, label.mtsaa, label.mtsnw, label.mtsnz, ref label.mtsoa);
	}

	/// <summary>
	/// In Direct3D mode, draws with alignment mtsix because the label overload has already applied
	/// any alignment offset to the position.
	/// </summary>
	public override void mttdt(string text, PointFloat position, PointFloat offset, jjkol font, ColorRD color, double angle, ref RectangleRD bounds)
	{
		if (m_fontsQuality == jjklz.mtsfw)
		{
			mtqkt(text, position, offset, font, color, angle, ref bounds);
			return;
		}
		mtqku(ref mtqdd);
		mtqdd.Begin(SpriteFlags.None);
		mtqkx(text, position, offset, jjkmq.mtsix, jjkmq.mtsix, font, color, angle, ref bounds, 0f);
		mtqdd.End();
		// Resets the sprite transform so later users of mtqdd start untransformed.
		mtqdd.Transform = Matrix.Identity;
	}

	/// <summary>
	/// Builds a 32-bit texture from a boolean mask and returns -1 for a null mask. Set entries take
	/// the colour in B, G, R, A byte order, matching A8R8G8B8 memory layout; unset entries stay
	/// zero, which is transparent black.
	/// </summary>
	public override int mtqig(bool[] mask, ColorRD color, RectangleRD bounds)
	{
		if (mask == null)
		{
			return -1;
		}
		int width = (int)bounds.Width;
		int height = (int)bounds.Height;
		mtten(false);
		int count = mask.Length;
		byte[] pixels = new byte[count * 4];
		// The channels are read before mtssf is called.
		byte a = color.A;
		byte r = color.R;
		byte g = color.G;
		byte b = color.B;
		color.mtssf();
		for (int i = 0; i < count; i++)
		{
			if (!mask[i])
			{
				continue;
			}
			int index = 4 * i;
			pixels[index] = b;
			pixels[index + 1] = g;
			pixels[index + 2] = r;
			pixels[index + 3] = a;
		}
		return mtqig(pixels, width, height);
	}

	/// <summary>
	/// Writes pixels into level 0 of a registered texture. It returns silently when the id isn't a
	/// jjkjz, mtqxf is set, the texture is missing or the input is empty.
	/// </summary>
	public override void mtqky(int textureId, byte[] pixels, int width, int height)
	{
		jjkjz texture = mttfk.mttqx(textureId) as jjkjz;
		if (texture == null || texture.mtqxf || texture.mtqro == null)
		{
			return;
		}
		if (pixels == null || width == 0 || height == 0)
		{
			return;
		}
		texture.mttqh = textureId;
		Texture d3dTexture = texture.mtqro;
		if (d3dTexture == null)
		{
			return;
		}
		DataStream stream = null;
		DataRectangle rect = d3dTexture.LockRectangle(0, LockFlags.None, out stream);
		if (stream != null)
		{
			int offset = 0;
			int rowBytes = 4 * width;
			int pitch = rect.Pitch;
			// When the locked pitch is wider than the row, each row is followed by zero bytes. A
			// width of 10 gives 40 row bytes; with a pitch of 64, 24 padding bytes follow each
			// row.
			if (rowBytes != pitch)
			{
				int paddingLength = pitch - rowBytes;
				byte[] padding = new byte[paddingLength];
				for (int row = 0; row < height; row++)
				{
					stream.Write(pixels, offset, rowBytes);
					stream.Write(padding, 0, paddingLength);
					offset += rowBytes;
				}
			}
			else
			{
				stream.Write(pixels, 0, pixels.Length);
			}
			stream.Dispose();
		}
		d3dTexture.UnlockRectangle(0);
	}

	/// <summary>
	/// With no palette, the texture is created as 32-bit A8R8G8B8.
	/// </summary>
	public override int mtqig(byte[] pixels, int width, int height)
	{
		return mtqig(pixels, width, height, null);
	}

	/// <summary>
	/// Returns a registry id, or -1 when there is no device, the size is not positive, or creation
	/// fails.
	/// </summary>
	private unsafe int mtqig(byte[] pixels, int width, int height, ColorRD[] palette)
	{
		if (mtqfk == null || width <= 0 || height <= 0)
		{
			return -1;
		}
		jjkjz texture;
		try
		{
			float scaleU = 1f;
			float scaleV = 1f;
			// When mtqec is set, the image is padded to power-of-two sizes with the pixels in the
			// top-left corner. 100×60 becomes 128×64, giving scaleU = 0.78125 and scaleV = 0.9375,
			// which the texture keeps for its coordinates.
			if (mtqec)
			{
				int paddedWidth = (int)Math.Pow(2.0, (int)Math.Ceiling(Math.Log(width, 2.0)));
				int paddedHeight = (int)Math.Pow(2.0, (int)Math.Ceiling(Math.Log(height, 2.0)));
				if (paddedWidth != width || paddedHeight != height)
				{
					int bytesPerPixel = ((palette == null) ? 4 : 1);
					byte[] paddedPixels = new byte[bytesPerPixel * paddedWidth * paddedHeight];
					int sourceIndex = 0;
					int targetIndex = 0;
					fixed (byte* target = paddedPixels)
					{
						fixed (byte* source = pixels)
						{
							for (int x = 0; x < width; x++)
							{
								for (int y = 0; y < height; y++)
								{
									sourceIndex = bytesPerPixel * (y * width + x);
									targetIndex = bytesPerPixel * (y * paddedWidth + x);
									if (bytesPerPixel == 4)
									{
										*(int*)(target + targetIndex) = *(int*)(source + sourceIndex);
									}
									else
									{
										target[targetIndex] = source[sourceIndex];
									}
								}
							}
						}
					}
					scaleU = (float)width / (float)paddedWidth;
					scaleV = (float)height / (float)paddedHeight;
					width = paddedWidth;
					height = paddedHeight;
					pixels = paddedPixels;
				}
			}
			// A palette means one luminance byte per pixel, an index into the palette.
			Format format = ((palette == null) ? Format.A8R8G8B8 : Format.L8);
			// WPF uses a dynamic texture in the default pool; otherwise the managed pool is used.
			// Passing 0 levels requests a full mip chain.
			if (m_bIsWPFControl)
			{
				texture = new jjkjz(new Texture(mtqfk, width, height, 0, Usage.Dynamic, format, Pool.Default));
			}
			else
			{
				texture = new jjkjz(new Texture(mtqfk, width, height, 0, Usage.None, format, Pool.Managed));
			}
			texture.mtpzy = this;
			mttws(texture, palette);
			mtqky(texture.mtqro, pixels, width, height, palette);
			texture.mttzr = scaleU;
			texture.mttzs = scaleV;
		}
		catch (SharpDXException ex)
		{
			mttun(MessageSeverity.Warning, EngineMessageType.TextureCreateError, jjkvg.mttqg(EngineMessageType.TextureCreateError), jjkxj.mudtt(1852) + ex, this, null, DateTime.Now);
			return -1;
		}
		if (texture != null)
		{
			mtqlb(texture);
		}
		return mttfk.mttqv(texture, true);
	}

	/// <summary>
	/// Returns the unit normal of the triangle starting at index, as (v1 - v0) × (v2 - v0). The
	/// caller must ensure that index + 2 is in range.
	/// </summary>
	private Vector3 mtqih(ref jjkke[] vertices, int index)
	{
		Vector3 origin = vertices[index].mtpzl;
		Vector3 edge1 = new Vector3(vertices[index + 1].mtpzl.X - origin.X, vertices[index + 1].mtpzl.Y - origin.Y, vertices[index + 1].mtpzl.Z - origin.Z);
		Vector3 edge2 = new Vector3(vertices[index + 2].mtpzl.X - origin.X, vertices[index + 2].mtpzl.Y - origin.Y, vertices[index + 2].mtpzl.Z - origin.Z);
		return Vector3.Normalize(Vector3.Cross(edge1, edge2));
	}

	/// <summary>
	/// Creates a plain render-target surface rather than a texture, multisampled according to the
	/// anti-alias factor. It has no size or device check.
	/// </summary>
	public override int mudyk(int width, int height)
	{
		jjkjz renderTarget = new jjkjz();
		MultisampleType multisampleType = mtqir(m_uiAntiAliasFactor);
		int multiSampleQuality = mtqey.MultiSampleQuality;
		renderTarget.mtqrp = Surface.CreateRenderTarget(mtqfk, width, height, Format.A8R8G8B8, multisampleType, multiSampleQuality, false);
		return mttfk.mttqv(renderTarget, true);
	}

	/// <summary>
	/// Creates a single-level render-target texture and records its size; it returns -1 on bad
	/// size, no device, or creation failure.
	/// </summary>
	public override int mudyl(int width, int height)
	{
		if (mtqfk == null || width < 1 || height < 1)
		{
			return -1;
		}
		jjkjz texture;
		try
		{
			texture = new jjkjz(new Texture(mtqfk, width, height, 1, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default));
			texture.mtpzy = this;
			texture.mttzt = width;
			texture.mttzu = height;
		}
		catch (SharpDXException)
		{
			mttun(MessageSeverity.Warning, EngineMessageType.TextureCreateError, jjkvg.mttqg(EngineMessageType.TextureCreateError), jjkxj.mudtt(1913), this, null, DateTime.Now);
			return -1;
		}
		if (texture != null)
		{
			mtqlb(texture);
		}
		return mttfk.mttqv(texture, true);
	}

	/// <summary>
	/// Binds the texture's surface as the render target at targetIndex, preferring a surface from
	/// mudyk. Otherwise it uses texture level 0, cached in mtqrq and fetched again when missing or
	/// disposed.
	/// </summary>
	public override void mtrqk(int targetIndex, ref int textureId, bool release = false)
	{
		jjkjz texture = mttfk.mttqx(textureId) as jjkjz;
		if (texture != null && mtqfk != null)
		{
			texture.muecc();
			if (texture.mtqrp != null)
			{
				mtqfk.SetRenderTarget(targetIndex, texture.mtqrp);
			}
			else if (texture.mtqro != null)
			{
				if (texture.mtqrq == null || texture.mtqrq.IsDisposed)
				{
					texture.mtqrq = texture.mtqro.GetSurfaceLevel(0);
				}
				if (texture.mtqrq != null)
				{
					mtqfk.SetRenderTarget(targetIndex, texture.mtqrq);
				}
			}
		}
		// Releasing drops the registry entry and sets the caller's id to -1, even when the lookup
		// failed.
		if (release)
		{
			mttfk.mttqz(textureId);
			textureId = -1;
		}
	}

	/// <summary>
	/// mtqln runs only when Value is first read.
	/// </summary>
	public override Lazy<uint> mudym()
	{
		return new Lazy<uint>(mtqln);
	}

	public override object mudyn()
	{
		if (mtqfk != null)
		{
			return mtqfk.DepthStencilSurface;
		}
		return null;
	}

	/// <summary>
	/// A null or non-Surface argument sets the device's depth-stencil surface to null.
	/// </summary>
	public override void mudyo(object surface)
	{
		Surface depthStencilSurface = surface as Surface;
		if (mtqfk != null)
		{
			mtqfk.DepthStencilSurface = depthStencilSurface;
		}
	}

	/// <summary>
	/// Ignores null or empty lists. Exceptions from the Direct3D label path are swallowed, so one
	/// bad batch never reaches the caller.
	/// </summary>
	public override void mttdr(List<jjkoa> labels, bool option = false)
	{
		if (labels != null && labels.Count >= 1)
		{
			if (m_fontsQuality == jjklz.mtsfw)
			{
				mtqks(labels);
				return;
			}
			try
			{
				mtqkv(labels, option);
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// Matches mttdr, except that the Direct3D path goes through mtqkw.
	/// </summary>
	public override void mudyp(List<jjkoa> labels, bool option = false)
	{
		if (labels != null && labels.Count >= 1)
		{
			if (m_fontsQuality == jjklz.mtsfw)
			{
				mtqks(labels);
				return;
			}
			try
			{
				mtqkw(labels, option);
			}
			catch (Exception)
			{
			}
		}
	}
}
