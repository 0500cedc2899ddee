/*
 * Renders UI text with DirectWrite/Direct2D and draws it as textured quads through Direct3D 11,
 * and adds rectangle, rotation and normal helpers. Utility_TextLayout_via_2DTarget rasterizes a
 * string with UIStringTo2DTarget into an 8-bit alpha bitmap and copies it into a dynamic A8
 * texture. UiStringTextureAndSetDrawData makes sure a texture exists and hands it to DrawBmpMesh,
 * which builds a four-vertex strip and calls drawMesh. Shared state includes one reused text
 * brush, a text format cache guarded by a monitor, and fcwj* fields holding the last bound
 * pipeline objects so drawMesh skips redundant sets.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct2D1;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DirectWrite;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX.WIC;
using System;
using System.Runtime;
using System.Threading;

namespace ElvaRo.RenderingEngine
{
	internal partial class DXEngine : RenderingEngineBase, IRenderEngine
	{
		internal class SpikeExpirationData : IComparable
		{
			public float expirationTime;

			public int vertexIndex;

			public SpikeExpirationData(float expTime, int vertIx)
			{
				expirationTime = expTime;
				vertexIndex = vertIx;
			}

			/// <summary>
			/// Orders by descending expirationTime: a later-expiring item sorts first. For example,
			/// 5 against 3 gives -1. If either time is NaN, neither test holds and 1 is returned.
			/// </summary>
			int IComparable.CompareTo(object theOtherObj)
			{
				SpikeExpirationData spikeExpirationData = (SpikeExpirationData)theOtherObj;
				if (spikeExpirationData.expirationTime < expirationTime)
				{
					return -1;
				}
				if (spikeExpirationData.expirationTime == expirationTime)
				{
					return 0;
				}
				return 1;
			}
		}

		private class SemiRectLostResources
		{
			public int index;

			public float factor;

			/// <summary>
			/// Every new instance starts with nuke set to true.
			/// </summary>
			public bool nuke = true;
		}

		/// <summary>
		/// The early return when fcwbx is null or disposed covers both targets, so no text is drawn
		/// without a live device. Only the fcwky target gets screen-space clipping; for any other
		/// target flag2 is set and the target is cleared first.
		/// </summary>
		private void UIStringTo2DTarget(UIStringData uistring, RenderTarget rt, bool b2DShouldOffset, bool bBeginEnd)
		{
			if (fcwbx == null || fcwbx.IsDisposed)
			{
				return;
			}
			bool flag = false;
			bool flag2 = false;
			if (rt == fcwky)
			{
				flag = true;
			}
			else
			{
				flag2 = true;
			}
			uistring.lastuiframeindex = m_uiFrameCount;
			SolidColorBrush solidColorBrush = null;
			// A8 targets only store coverage, so they take the black brush below instead of the
			// shared colored one.
			if (rt.PixelFormat.Format != Format.A8_UNorm)
			{
				solidColorBrush = GetUIStringBrush(uistring.rstUIStr.color);
			}
			TextLayout textLayout = uistring.textLayout;
			if (textLayout == null)
			{
				ReleaseUiStringResources(ref uistring);
				return;
			}
			Vector2 vector = default(Vector2);
			// With b2DShouldOffset, the text is placed one pixel in from each edge. This matches
			// the +2 border that Utility_TextLayout_via_2DTarget adds to the texture size.
			if (!b2DShouldOffset)
			{
				vector = uistring.ComputeDrawTranslationPre();
			}
			else
			{
				vector += new Vector2(1f);
			}
			// Rotation is applied first and then translation to the layout centre, converted to
			// DIPs. For example, a 40x10 layout at offset (1,1) is moved to pixel (21,6) before
			// conversion.
			Matrix3x2 matrix3x = uistring.rotationMatrix * Matrix3x2.Translation(ConvertPixelsToDip(vector.X + (float)uistring.layoutSize.Width / 2f, true), ConvertPixelsToDip(vector.Y + (float)uistring.layoutSize.Height / 2f, false));
			bool flag3 = true;
			if (flag3 && flag)
			{
				rt.Transform = Matrix3x2.Identity;
				// The string's screen rect is clipped to the active scissor. If nothing is left,
				// drawing and Begin/EndDraw are both skipped, so off-screen text costs no Direct2D
				// pass.
				RectangleRD visaviForD2DDrawTest = ConvertRectScreenToD2DPixelSpace(uistring.ComputeScreenRect());
				RectangleRD visaviForD2DDrawTest2 = ConvertRectScreenToD2DPixelSpace(GetCurrentScissorRect());
				if (!visaviForD2DDrawTest2.IsEmpty)
				{
					visaviForD2DDrawTest.Intersect(visaviForD2DDrawTest2);
				}
				if (visaviForD2DDrawTest.IsEmpty)
				{
					flag3 = false;
					bBeginEnd = false;
				}
				else
				{
					if (bBeginEnd)
					{
						rt.BeginDraw();
					}
					rt.PushAxisAlignedClip(VisaviHelp.ConvertF(visaviForD2DDrawTest), AntialiasMode.Aliased);
				}
			}
			else if (bBeginEnd)
			{
				rt.BeginDraw();
			}
			rt.Transform = matrix3x;
			if (flag3)
			{
				if (flag2)
				{
					rt.Clear(fcwln);
				}
				if (rt.PixelFormat.Format == Format.A8_UNorm)
				{
					bool flag4 = false;
					// When fcwlo is null, a brush is made for this one call and disposed right
					// after. An existing fcwlo is reused and left alive.
					if (fcwlo == null)
					{
						fcwlo = new SolidColorBrush(rt, new RawColor4(0f, 0f, 0f, 255f));
						flag4 = true;
					}
					rt.DrawTextLayout(new RawVector2
					{
						X = fcwat.X,
						Y = fcwat.Y
					}, textLayout, fcwlo);
					if (flag4)
					{
						RenderingEngineBase.Utility_Dispose(ref fcwlo);
					}
				}
				else
				{
					rt.DrawTextLayout(default(Vector2), textLayout, solidColorBrush, DrawTextOptions.NoSnap);
					if (flag)
					{
						rt.PopAxisAlignedClip();
					}
				}
				// EndDraw tags, a disposed target, or a device-removed failure are all turned into
				// a RenderDeviceException carrying the device-removed code.
				if (bBeginEnd)
				{
					long tag1 = 0L;
					long tag2 = 0L;
					if (!rt.IsDisposed)
					{
						rt.EndDraw(out tag1, out tag2);
					}
					else
					{
						throw new RenderDeviceException(StringResources.Get(33788), fcwbx.DeviceRemovedReason.Code, null);
					}
					if (fcwbx.DeviceRemovedReason.Failure || tag1 != 0L || tag2 != 0L)
					{
						throw new RenderDeviceException(StringResources.Get(33657), fcwbx.DeviceRemovedReason.Code, null);
					}
				}
			}
			else if (bBeginEnd)
			{
				rt.EndDraw();
			}
		}

		private void Utility_TextLayout_via_2DTarget(UIStringData uistring)
		{
			// The WIC bitmap and byte buffer take their size from pixelDimensions as read here,
			// before the texture block below may resize it.
			int num = uistring.pixelDimensions.Width;
			int num2 = uistring.pixelDimensions.Height;
			ImagingFactory imagingFactory = new ImagingFactory();
			byte[] bitmapBytes = new byte[num * num2];
			SharpDX.WIC.Bitmap bitmap = SharpDX.WIC.Bitmap.New(imagingFactory, num, num2, SharpDX.WIC.PixelFormat.Format8bppAlpha, bitmapBytes);
			RenderTargetProperties properties = fcwkx;
			properties.PixelFormat = new SharpDX.Direct2D1.PixelFormat(Format.A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied);
			WicRenderTarget wicRenderTarget = new WicRenderTarget(fcwkv, bitmap, properties);
			// FontsQuality.Raw gives aliased glyphs. Every other quality gives grayscale
			// antialiasing, which suits a single alpha channel.
			wicRenderTarget.TextAntialiasMode = ((m_fontsQuality == FontsQuality.Raw) ? TextAntialiasMode.Aliased : TextAntialiasMode.Grayscale);
			UIStringTo2DTarget(uistring, wicRenderTarget, true, bBeginEnd: true);
			bitmap.CopyPixels(bitmapBytes);
			Texture2D texture2D = uistring.texturePrivate.texture2d;
			// A new texture is made only until textureCompletelyUpdated is set; after that the
			// existing texture is refilled in place. The size is the ceiling of the layout plus a
			// 2-pixel border, so a 10.3x5 layout gives 13x7. The old texture is released after its
			// replacement exists.
			if (!uistring.textureCompletelyUpdated)
			{
				Texture2DDescription descriptionOrigin = fcwly;
				descriptionOrigin.Width = (int)Math.Ceiling((double)uistring.layoutSize.Width) + 2;
				descriptionOrigin.Height = (int)Math.Ceiling((double)uistring.layoutSize.Height) + 2;
				descriptionOrigin.CpuAccessFlags = CpuAccessFlags.Write;
				descriptionOrigin.BindFlags = BindFlags.ShaderResource;
				descriptionOrigin.Usage = ResourceUsage.Dynamic;
				descriptionOrigin.Format = Format.A8_UNorm;
				uistring.pixelDimensions = new SizeInt(descriptionOrigin.Width, descriptionOrigin.Height);
				texture2D = new Texture2D(fcwbx, descriptionOrigin);
				if (uistring.texturePrivate.texture2d != null)
				{
					Utility_ReleaseTexturePrivate(uistring.texturePrivate.texture2d, true);
				}
				uistring.texturePrivate.texture2d = texture2D;
				uistring.textureCompletelyUpdated = true;
			}
			UpdateDynamicTexture(fcwax, texture2D, bitmapBytes);
			// All three WIC/D2D objects are created per call and disposed here, after the bytes
			// have been uploaded.
			RenderingEngineBase.Utility_Dispose(ref wicRenderTarget);
			RenderingEngineBase.Utility_Dispose(ref imagingFactory);
			RenderingEngineBase.Utility_Dispose(ref bitmap);
		}

		internal void UiStringTextureAndSetDrawData(UIStringData uistring)
		{
			if (!uistring.isInvisible)
			{
				// fcwmi counts every visible string handled; fcwmg counts only those whose texture
				// was already cached.
				fcwmi++;
				if (!uistring.isTextureCached)
				{
					CreateUiStringTexture(uistring);
				}
				else
				{
					fcwmg++;
				}
				uistring.lastuiframeindex = m_uiFrameCount;
				Vector2 vector = uistring.ComputeDrawTranslationPre();
				if (uistring.drawComponents == null)
				{
					uistring.drawComponents = new DxDrawBmpMesh(this);
					uistring.drawComponents.topology = PrimitiveTopology.TriangleStrip;
					uistring.drawComponents.inputLayout = fcwgm;
					uistring.drawComponents.indexCount = 4;
					uistring.drawComponents.indicesToRender = 24;
					uistring.drawComponents.position = uistring.rstUIStr.position;
				}
				// The rounded position moves back by one pixel to cancel the texture's border,
				// plus one more for right-oriented text. For example, X=10.6 rounds to 11 and
				// gives 10, or 9 if right-aligned. Math.Round rounds halves to even, so 10.5
				// becomes 10.
				DrawBmpMesh(uistring.texturePrivate, (int)(Math.Round(vector.X) - 1.0 + (float)((uistring.rstUIStr.axisOrientation == AxisOrientation.Right) ? (-1) : 0)), (int)(Math.Round(vector.Y) - 1.0), uistring.pixelDimensions.Width, uistring.pixelDimensions.Height, ref uistring.drawComponents, uistring.rstUIStr.color);
				// With releaseAfterDraw, the texture and related resources are freed right after
				// this draw, so the next call must rebuild them.
				if (uistring.releaseAfterDraw)
				{
					ReleaseUiStringResources(ref uistring);
				}
			}
		}

		/// <summary>
		/// Returns the bounding box of the rect rotated about its own centre. The box is centred on
		/// the origin, and the rect's X/Y are ignored. For example, a 10x20 rect turned 90° gives
		/// 20x10 at (-10,-5).
		/// </summary>
		public static RectangleRD RotateRectWithRotationSpace(RectangleRD rect, float rotateRadians)
		{
			Matrix3x2 worldMatrix = Matrix3x2.Rotation(rotateRadians);
			Vector2[] corners = ComputeRectCornersFromDimensions(ref worldMatrix, rect.Width, rect.Height);
			return ComputeSmallestRectFromCorners(ref corners);
		}

		/// <summary>
		/// Corners are built around the origin in the order top-left, top-right, bottom-right,
		/// bottom-left and then transformed in place.
		/// </summary>
		public static Vector2[] ComputeRectCornersFromDimensions(ref Matrix3x2 m, float width, float height)
		{
			Vector2[] array = new Vector2[4];
			array[0].X = (0f - width) / 2f;
			array[0].Y = (0f - height) / 2f;
			array[1].X = width / 2f;
			array[1].Y = (0f - height) / 2f;
			array[2].X = width / 2f;
			array[2].Y = height / 2f;
			array[3].X = (0f - width) / 2f;
			array[3].Y = height / 2f;
			for (int i = 0; i < 4; i++)
			{
				Matrix3x2.TransformPoint(ref m, ref array[i], out array[i]);
			}
			return array;
		}

		/// <summary>
		/// Any array that does not have exactly four points gives RectangleRD.Empty. Otherwise it
		/// returns the min/max box, with width and height as the spans.
		/// </summary>
		public static RectangleRD ComputeSmallestRectFromCorners(ref Vector2[] corners)
		{
			if (corners.Length != 4)
			{
				return RectangleRD.Empty;
			}
			float num = float.MinValue;
			float num2 = float.MaxValue;
			float num3 = float.MinValue;
			float num4 = float.MaxValue;
			for (int i = 0; i < 4; i++)
			{
				if (corners[i].X > num)
				{
					num = corners[i].X;
				}
				if (corners[i].X < num2)
				{
					num2 = corners[i].X;
				}
				if (corners[i].Y > num3)
				{
					num3 = corners[i].Y;
				}
				if (corners[i].Y < num4)
				{
					num4 = corners[i].Y;
				}
			}
			return new RectangleRD(num2, num4, Math.Abs(num2 - num), Math.Abs(num4 - num3));
		}

		private static Matrix3x2 GetTransformationRotateZ(double rotation)
		{
			return GetTransformationRotateZPivotOffset(rotation, new Vector2(0.5f, 0.5f));
		}

		/// <summary>
		/// Takes degrees and converts them to radians. The rotation is about the point
		/// pivotRelativeOffset, so the default overload turns about (0.5, 0.5).
		/// </summary>
		private static Matrix3x2 GetTransformationRotateZPivotOffset(double rotation, Vector2 pivotRelativeOffset)
		{
			Matrix3x2.Rotation((float)(rotation * (Math.PI / 180.0)), pivotRelativeOffset, out var result);
			return result;
		}

		private TextFormat GetUIStringFormatViaFinder(ustringHashed uistrHashed)
		{
			TextFormat value = null;
			// If the cache lock isn't gained within the fcwlt timeout, an exception is thrown
			// rather than waiting.
			if (!Monitor.TryEnter(fcwlz, fcwlt))
			{
				throw new Exception("Killing application so that it does not waste more resources!");
			}
			if (fcwlz.TryGetValue(uistrHashed, out value))
			{
				// On a hit, the lock is released before the override check, so the check runs
				// outside the lock.
				Monitor.Exit(fcwlz);
				if (!VisaviHelp.uiStringHashedOverrideValuesMetEqual(value, uistrHashed))
				{
					throw new Exception("Algorithm failure!");
				}
				return value;
			}
			// On a miss, the format is created while the lock is held and cached only if its
			// override values match. A mismatching format is still returned, but it is not stored.
			value = o_CreateTextFormat(fcwkw, uistrHashed);
			if (VisaviHelp.uiStringHashedOverrideValuesMetEqual(value, uistrHashed))
			{
				fcwlz.Add(uistrHashed, value);
			}
			Monitor.Exit(fcwlz);
			return value;
		}

		public override void ptrToTextFormatDispose(ustringHashed D2DTF)
		{
			// Runs only when overrides are dirty or a factor is still zero. The created format is
			// disposed at once, so what remains is its effect on D2DTF, with factors updated
			// inside o_CreateTextFormat, and the cleared dirty flag.
			if (D2DTF != null && (D2DTF.overrideValueDirty || D2DTF.matchedFactorXReadonly == 0f || D2DTF.matchedFactorYReadonly == 0f))
			{
				VisaviHelp.DisposeTextFormat(o_CreateTextFormat(fcwkw, D2DTF));
				D2DTF.overrideValueDirty = false;
			}
		}

		private TextFormat o_NewTextFormat(ustringHashed uistrHashed, AxisOrientation axisOrientationForTextFormat = AxisOrientation.Left, AxisOrientation axisOrientationForTransformation = AxisOrientation.Left)
		{
			return GetUIStringFormatViaFinder(uistrHashed);
		}

		private TextFormat o_CreateTextFormat(SharpDX.DirectWrite.Factory factory, ustringHashed uistrHashed)
		{
			// Font size is fontSizeDipF scaled by fcwlm. Factors are computed only while either
			// one is zero, and wrapping is turned off so each string lays out on one line.
			TextFormat textFormat = new TextFormat(factory, uistrHashed.fontFace, null, Util.ConvertFontWeight(uistrHashed.fontWeight), Util.ConvertFontStyle(uistrHashed.fontStyle), SharpDX.DirectWrite.FontStretch.Normal, uistrHashed.fontSizeDipF * fcwlm, "");
			if (uistrHashed.matchedFactorXReadonly == 0f || uistrHashed.matchedFactorYReadonly == 0f)
			{
				UpdateUIStringFactors(uistrHashed, textFormat);
			}
			textFormat.WordWrapping = SharpDX.DirectWrite.WordWrapping.NoWrap;
			return textFormat;
		}

		[TargetedPatchingOptOut("Testing")]
		private SolidColorBrush GetUIStringBrush(int r, int g, int b)
		{
			// Builds an opaque colour from the components and goes through the shared brush below.
			return GetUIStringBrush(new ColorRD(byte.MaxValue, (byte)r, (byte)g, (byte)b));
		}

		[TargetedPatchingOptOut("Testing")]
		private SolidColorBrush GetUIStringBrush(ColorRD col)
		{
			// One brush, fcwme, is shared by every caller and recoloured on each call, so a
			// returned brush must be used before the next call. If fcwld is false, creation gives
			// null and fcwme stays null.
			SolidColorBrush solidColorBrush = fcwme;
			if (fcwme == null)
			{
				CreateD2DBrushColored(fcwkw, col, out solidColorBrush);
				fcwme = solidColorBrush;
			}
			else
			{
				solidColorBrush.Color = Util.ConvertColor(col);
			}
			return solidColorBrush;
		}

		private SolidColorBrush CreateD2DBrushColored(int r, int g, int b, int a)
		{
			if (!fcwld)
			{
				return null;
			}
			return new SolidColorBrush(fcwky, new RawColor4(r, g, b, a));
		}

		/// <summary>
		/// Brushes are always created on the fcwky target, whichever factory is passed. Returns
		/// false when fcwld is unset or the brush is already disposed.
		/// </summary>
		private bool CreateD2DBrushColored(SharpDX.DirectWrite.Factory Dw_factory, ColorRD colorRD, out SolidColorBrush bGRT)
		{
			if (!fcwld)
			{
				bGRT = null;
				return false;
			}
			bGRT = new SolidColorBrush(fcwky, Util.ConvertColor(colorRD));
			return bGRT != null && !bGRT.IsDisposed;
		}

		private void DrawBmpMesh(IGPUDrawBatch toRender, int x, int y, int w, int h, ref DxDrawBmpMesh componentsProvidedForCache, ColorRD color, bool restoreScissor = true)
		{
			if (fcwlx == null)
			{
				fcwlx = new BlendState(fcwbx, fcwlw);
			}
			int color2 = color.ToArgb();
			// Only DXBmpSrc sources with a texture are drawn. Anything else returns quietly,
			// before the cache object is touched.
			DXBmpSrc dXBmpSrc = toRender as DXBmpSrc;
			if (dXBmpSrc == null || dXBmpSrc.texture2d == null || fcwbx == null)
			{
				return;
			}
			// The shared view description takes this texture's format, so the view made in
			// drawMesh matches it.
			fcwlv.Format = dXBmpSrc.textureFormatDXGI;
			int num = 4;
			if (componentsProvidedForCache == null)
			{
				componentsProvidedForCache = new DxDrawBmpMesh(this);
				componentsProvidedForCache.topology = PrimitiveTopology.TriangleStrip;
				componentsProvidedForCache.inputLayout = fcwgm;
				componentsProvidedForCache.indicesToRender = 24;
				componentsProvidedForCache.indexCount = num;
				componentsProvidedForCache.vertexList = new xyVertex0x24X3[num];
			}
			else if (componentsProvidedForCache.vertexList == null || componentsProvidedForCache.vertexList.Length != num)
			{
				componentsProvidedForCache.vertexList = new xyVertex0x24X3[num];
			}
			// The right/bottom texture coordinates come from the source. The left/top ones are
			// that value divided by size+1 when it isn't exactly 1, and 0 otherwise. For example,
			// 0.5 with w=10 gives a left u of about 0.045.
			float num2 = dXBmpSrc.texcoord2BLeftPublic;
			float num3 = dXBmpSrc.texcoord2BTopPublic;
			float num4 = 0f;
			float num5 = 0f;
			if (num2 != 1f)
			{
				num4 = num2 / (float)(w + 1);
			}
			if (num3 != 1f)
			{
				num5 = num3 / (float)(h + 1);
			}
			// Vertices are stored in the strip order top-left, top-right, bottom-left,
			// bottom-right. That is why slots 1 and 2 are filled out of sequence.
			componentsProvidedForCache.vertexList[0] = new xyVertex0x24X3(x, y, 0f, 1f, color2, num4, num5);
			componentsProvidedForCache.vertexList[2] = new xyVertex0x24X3(x, y + h, 0f, 1f, color2, num4, num3);
			componentsProvidedForCache.vertexList[1] = new xyVertex0x24X3(x + w, y, 0f, 1f, color2, num2, num5);
			componentsProvidedForCache.vertexList[3] = new xyVertex0x24X3(x + w, y + h, 0f, 1f, color2, num2, num3);
			componentsProvidedForCache.isCommitedLocal = true;
			componentsProvidedForCache.bmpToDraw = dXBmpSrc;
			AllocateVertexIndexBuffers_fixedlength(componentsProvidedForCache, false);
			// The quad's rect is intersected with the active scissor and drawn only if something
			// remains. The previous scissor is put back unless restoreScissor is false.
			RectangleRD currentScissorRect = GetCurrentScissorRect();
			RectangleRD rectangleRD = new RectangleRD(x, y, w, h);
			if (!currentScissorRect.IsEmpty)
			{
				rectangleRD = RectangleRD.Intersect(currentScissorRect, rectangleRD);
			}
			if (!rectangleRD.IsEmpty)
			{
				SetScissorRect(rectangleRD);
				drawMesh(componentsProvidedForCache);
			}
			if (restoreScissor)
			{
				SetScissorRect(currentScissorRect);
			}
		}

		private void ApplyTextColor(ColorRD color)
		{
		}

		private void drawMesh(DxDrawData drawData)
		{
			// Each pipeline object is compared with the last value cached in an fcwj* field and
			// set only on change, so those fields must follow the real context state.
			DxDrawBmpMesh mesh = drawData as DxDrawBmpMesh;
			if (mesh == null)
			{
				return;
			}
			if (fcwjf != mesh.topology)
			{
				fcwax.InputAssembler.PrimitiveTopology = mesh.topology;
				fcwjf = mesh.topology;
			}
			if (fcwjg != mesh.inputLayout)
			{
				fcwax.InputAssembler.InputLayout = mesh.inputLayout;
				fcwjg = mesh.inputLayout;
			}
			SetShaderConstants(0f, default(PointFloat), false, mesh.indexCount, -1, 0, 1, false, false, false, 1f, true, 0, default(ColorRD));
			if (fcwjj != fcwdp)
			{
				fcwax.VertexShader.Set(fcwdp);
				fcwjj = fcwdp;
			}
			if (fcwjk != fcwlp)
			{
				fcwax.PixelShader.Set(fcwlp);
				fcwjk = fcwlp;
			}
			if (fcwjm != fcwlq)
			{
				fcwax.PixelShader.SetSampler(0, fcwlq);
				fcwjm = fcwlq;
			}
			if (fcwjn != fcwlx)
			{
				fcwax.OutputMerger.SetBlendState(fcwlx, null, -1);
				fcwjn = fcwlx;
			}
			// Depth testing is disabled for these screen-space quads.
			DepthStencilStateDescription desc = VisaviHelp.CreateDepthStencilDescription(fcwbg);
			ApplyDepthStencilState(ref desc, DepthStencilMode.Disabled);
			AllocateVertexIndexBuffers_fixedlength(mesh, true);
			SetVertexBuffers(mesh, true);
			// The view is created once per mesh and then reused, so it keeps pointing at the
			// texture bmpToDraw held when the view was made.
			if (mesh.shaderResourceView == null)
			{
				mesh.shaderResourceView = new ShaderResourceView(fcwbx, mesh.bmpToDraw.texture2d, fcwlv);
			}
			fcwax.PixelShader.SetShaderResource(1, mesh.shaderResourceView);
			fcwax.PixelShader.SetConstantBuffer(2, fcwlr);
			if (fcwjl != null)
			{
				fcwax.GeometryShader.Set(null);
				fcwjl = null;
			}
			// indexCount is used as the vertex count of a non-indexed draw, which is 4 for a quad.
			fcwax.Draw(mesh.indexCount, 0);
			// The sampler and texture slot are cleared after the draw. fcwjm is reset so the next
			// drawMesh binds the sampler again.
			fcwax.PixelShader.SetSampler(0, null);
			fcwax.PixelShader.SetShaderResource(1, null);
			fcwjm = null;
		}

		private uint getNoDataErrorValueSouthEastOfData()
		{
			// Doubles the sample count, starting from twice the anti-alias factor, until the
			// device reports no quality levels or is null. It then returns half the last count
			// tried. If 4 and 8 are supported but 16 is not, starting from 2, it returns 8.
			int num = (int)m_uiAntiAliasFactor;
			SharpDX.Direct3D11.Device device;
			Format aaBackBufferFormat;
			int num2;
			while (true)
			{
				if (fcwbx == null)
				{
					break;
				}
				device = fcwbx;
				aaBackBufferFormat = fcwbz;
				num2 = num * 2;
				num = num2;
				if (device.CheckMultisampleQualityLevels(aaBackBufferFormat, num2) <= 0)
				{
					break;
				}
			}
			return (uint)(num / 2);
		}

		private void CompileShaderVertex(string name, CompilationResult csr, ref VertexShader shaderVar, ref ShaderInfo shaderInfo)
		{
			// A vertex shader is created from the given bytecode only when the field is empty or
			// disposed. Otherwise the existing one is kept.
			if (shaderVar == null || shaderVar.IsDisposed)
			{
				shaderVar = new VertexShader(fcwbx, csr);
				shaderVar.DebugName = name;
			}
		}

		private void CompileShaderPixel(string name, ref PixelShader shaderVar, ref ShaderInfo shaderInfo)
		{
			if (shaderVar == null || shaderVar.IsDisposed)
			{
				using CompilationResult csr = CompileShader(shaderInfo.code, name, shaderInfo.entryPoint, shaderInfo.profile, false, shaderInfo.flags, EffectFlags.None);
				shaderVar = new PixelShader(fcwbx, csr);
				shaderVar.DebugName = name;
			}
		}

		/// <summary>
		/// Adds a scaled face normal to x, y and z, using the two edges from index0 to index1 and
		/// index2. A negative-infinity Y difference skips the face.
		/// </summary>
		private static void UpdateNormalVectorInterpolateParameter<T>(int index0, int index1, int index2, ref float x, ref float y, ref float z, ref VertexData<T> vd) where T : DxVertex, IVertexCalcNormal
		{
			Vector3 origin = vd.vertices[index0].position;
			Vector3 vector = vd.vertices[index1].position;
			float num = vector.X - origin.X;
			float num2 = vector.Y - origin.Y;
			float num3 = vector.Z - origin.Z;
			Vector3 vector2 = vd.vertices[index2].position;
			float num4 = vector2.X - origin.X;
			float num5 = vector2.Y - origin.Y;
			float num6 = vector2.Z - origin.Z;
			if (!(num2 != float.NegativeInfinity) || !(num5 != float.NegativeInfinity))
			{
				return;
			}
			float num7 = num2 * num6 - num3 * num5;
			float num8 = num3 * num4 - num * num6;
			float num9 = num * num5 - num2 * num4;
			float num10 = num7 * num7 + num8 * num8 + num9 * num9;
			// The cross product is scaled by -1/|n|², not normalized, so larger faces add less.
			// Edges (1,0,0) and (0,1,0) add (0,0,-1), while (2,0,0) and (0,2,0) add (0,0,-0.25). A
			// zero cross product is added unscaled.
			if (num10 != 0f)
			{
				float num11 = -1f / num10;
				num7 *= num11;
				num8 *= num11;
				num9 *= num11;
			}
			x += num7;
			y += num8;
			z += num9;
		}
	}
}
