/*
 * Part of the RenderingEngine_DX_11_1 class: it creates a Direct3D9Ex device for the screen that
 * holds the WPF window, presents frames, and answers the engine's queries about primitives,
 * scissor, device state and textures. CreateDeviceEx matches the window's screen against the
 * outputs of rbfwi and stores the device in rbfpk. On failure it disposes both rbfpk and rbfpl, so
 * a later call starts over. TransformPrimitive rewrites vertex positions in place on the CPU and
 * then redraws them. GetInfo and RecreateFactory share the DXGI factory in rbfpp: GetInfo creates
 * it only when missing, and RecreateFactory always replaces it. Results are reported through
 * SetEngineMessage instead of exceptions.
 */
namespace ElvaRo.WPF.Charting
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Interop;
	using System.Windows.Media;
	using System.Windows.Threading;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;
	using ElvaRo.RenderingLibrary;
	using ElvaRo.WPF.Charting.Util;
	using SharpDX.Direct3D11;
	using SharpDX.DXGI;
	using Window = System.Windows.Window;



	partial class RenderingEngine_DX_11_1 : RenderingEngineBase, IRenderingEngine
	{
        /// <summary>
        /// Creates D3DDeviceEx
        /// </summary>
        private bool CreateDeviceEx()
        {
            // Stays true when a live device already exists in rbfpk, so repeated calls do not
            // create a second one.
            var bSuccess = true;

            if (rbfpk == null || rbfpk.IsDisposed)
            {
                bSuccess = false;

                // When rbfwi is null, no device is attempted and the method returns false without
                // a message.
                if (rbfwi != null)
                {
                    try
                    {
                        // Clears any disposed device first, so the failure path in finally never
                        // disposes it twice.
                        rbfpk = null;
                        if (rbfpl == null || rbfpl.IsDisposed)
                            rbfpl = new SharpDX.Direct3D9.Direct3DEx();

                        {
                            // Present Parameters
                            SharpDX.Direct3D9.PresentParameters presentParams = new SharpDX.Direct3D9.PresentParameters();
                            presentParams.Windowed = true;
                            presentParams.SwapEffect = SharpDX.Direct3D9.SwapEffect.Discard;
                            // The 1x1 back buffer and Discard swap effect mean this device is
                            // never presented to a window of its own; the handle is only required
                            // by device creation.
                            presentParams.DeviceWindowHandle = rbeqd.Handle;
                            presentParams.PresentationInterval = SharpDX.Direct3D9.PresentInterval.Default;
                            presentParams.BackBufferWidth = 1;
                            presentParams.BackBufferHeight = 1;

                            var flags = SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing
                                    | SharpDX.Direct3D9.CreateFlags.FpuPreserve;

                            // Multithreaded is added only when the license helper's deployment
                            // flag is not set.
                            if (!LicenseHelper.m_bIsDeployedByDevExpress)
                            {
                                flags |= SharpDX.Direct3D9.CreateFlags.Multithreaded;
                            }

                            // Window.GetWindow returns null when rbfpt is not yet in a window, for
                            // example before it is loaded, so the screen cannot be found.
                            var wnd = Window.GetWindow(rbfpt);
                            if (wnd == null)
                            {
                                SetEngineMessage(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, EngineMessage.GENERAL___INCOMPATIBLE_GRAPHIC_CARD_OR_DRIVER, EngineMessage_GENERAL_EN.INCOMPATIBLE_GRAPHIC_CARD_OR_DRIVER_NO_WINDOW, this, this, DateTime.Now);
                                bSuccess = false;
                            }
                            else
                            {
                                var helper = new WindowInteropHelper(wnd);
                                var screen = Screen.FromHandle(helper.Handle);

                                var rect = screen.Bounds;

                                var pos  = rect.Location;
                                // pos2 is the bottom-right corner of the screen. For bounds at
                                // X=1920 with width 1920, pos.X is 1920 and pos2.X is 3840.
                                var pos2 = pos + rect.Size;

                                var outputs = this.rbfwi.Outputs;

                                if(outputs.Length > 0)
                                {
                                    for(int i = 0; i < outputs.Length; i++)
                                    {
                                        // An output matches when its desktop left edge lies in
                                        // [pos.X, pos2.X). With the example above, an output at
                                        // Left 1920 matches and one at Left 0 does not.
                                        var c = outputs[i].Description.DesktopBounds.Left;

                                        if (pos.X <= c && c < pos2.X )
                                        {
                                            // The index of the matching output is passed as the
                                            // Direct3D9 adapter ordinal. Only the first match is
                                            // used because of the break.
                                            rbfpk = new SharpDX.Direct3D9.DeviceEx(
                                                rbfpl,
                                                i,
                                                SharpDX.Direct3D9.DeviceType.Hardware,
                                                IntPtr.Zero,
                                                flags,
                                                presentParams
                                            );

                                            bSuccess = rbfpk != null;

                                            break;
                                        }
                                    }

                                    // All outputs are disposed, whether or not one matched, once
                                    // the loop ends.
                                    foreach(var o in outputs)
                                    {
                                        o.Dispose();
                                    }

                                    // This message is sent whenever outputs exist, even when no
                                    // output matched and bSuccess is still false.
                                    SetEngineMessage(MessageSeverity.Information, EngineMessageType.OK, EngineMessage.GENERAL___DEVICE_CREATED, EngineMessage_GENERAL_EN.DEVICE_CREATED, this, this, DateTime.Now);
                                }
                                else
                                {
                                    SetEngineMessage(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, EngineMessage.GENERAL___INCOMPATIBLE_GRAPHIC_CARD_OR_DRIVER, EngineMessage_GENERAL_EN.DEVICE_CANNOT_BE_CREATED_NO_OUPUTS, this, this, DateTime.Now);
                                    bSuccess = false;
                                }
                            }

                        }
                    }
                    catch
                    {
                        SetEngineMessage(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, EngineMessage.GENERAL___INCOMPATIBLE_GRAPHIC_CARD_OR_DRIVER, EngineMessage_GENERAL_EN.CANNOT_CREATE_DX9_DEVICE, this, this, DateTime.Now);
                        bSuccess = false;
                    }
                    finally
                    {
                        // On any failure, both the Direct3DEx object and the device are released.
                        // The next call then rebuilds everything from scratch.
                        if (bSuccess == false)
                        {
                            if (rbfpl != null)
                                DisposeAndClear(ref rbfpl);

                            if (rbfpk != null)
                                DisposeAndClear(ref rbfpk);
                        }
                    }
                }
            }

            return bSuccess;
        }


		/// <summary>
		/// In headless mode nothing is presented.
		/// </summary>
		public override void Present()
		{
			if (m_bHeadless)
				return;

            // A sync interval of 1 waits for one vertical blank. With 0, the frame is presented
            // immediately without waiting.
            if(m_bVSync)
                this.rbfoh.Present(1, PresentFlags.None);
            else
                this.rbfoh.Present(0, PresentFlags.None);
		}

		/// <summary>
		/// Only VertexDataRD_DX_11 primitives are handled; other primitive types are ignored.
		/// Positions are overwritten in place, so the transform stays in the primitive's data and
		/// applying it twice compounds it.
		/// </summary>
		public override void TransformPrimitive(IPrimitiveRD primitive, ref SharpDX.Matrix transMatrix)
		{
            if (primitive is VertexDataRD_DX_11)
            {
                var vd = primitive as VertexDataRD_DX_11;

                // m_pVertexData takes precedence. m_pNormalVertices is transformed only when there
                // is no vertex data.
                if (vd.m_pVertexData != null && vd.m_pVertexData.Length > 0)
                {
                    for (int i = 0; i < vd.m_pVertexData.Length; i++)
                    {
                        // TransformCoordinate treats the position as (x, y, z, 1) and divides by
                        // the resulting w, so projective matrices are handled as well as affine
                        // ones.
                        SharpDX.Vector3.TransformCoordinate(
                            ref vd.m_pVertexData[i].pos,
                            ref transMatrix,
                            out vd.m_pVertexData[i].pos
                        );
                    }


                    // The indexed path is chosen when an index array is present; otherwise the
                    // vertices are drawn in their stored order.
                    if(vd.m_pIndices != null && vd.m_pIndices.Length > 0)
                    {
                        DrawIndexedVertices(vd.m_pVertexData, vd.m_pIndices, true);
                    }
                    else
                        DrawVertices(vd.m_pVertexData, true, true);
                }
                else if(vd.m_pNormalVertices != null && vd.m_pNormalVertices.Length > 0)
                {
                    for(int i = 0; i < vd.m_pNormalVertices.Length; i++)
                    {
                        // TransformCoordinate applies the translation part of transMatrix. A move by
                        // (5, 0, 0) shifts a normal-vertex position (1, 2, 3) to (6, 2, 3), as it
                        // does for vertex data.
                        SharpDX.Vector3.TransformCoordinate(
                            ref vd.m_pNormalVertices[i].pos,
                            ref transMatrix,
                            out vd.m_pNormalVertices[i].pos
                        );
                    }

                    if (vd.m_pIndices != null && vd.m_pIndices.Length > 0)
                    {
                        DrawIndexedVertices(vd.m_pNormalVertices, vd.m_pIndices, true);
                    }
                    else
                        DrawVertices(vd.m_pNormalVertices, true, true);
                }
                // These two steps run even when neither array had data and nothing was drawn.
                vd.DrawPrimitiveCompleted();
                vd.m_bIsUsed_ByOmDrawWhileModification = true;
            }
		}

		/// <summary>
		/// Maps the primitive's internal type to the engine's coarser category. Strips and loops
		/// collapse into their base kind, and any other object type counts as Lines.
		/// </summary>
		public override PrimitiveType GetPrimitiveType(object primitive)
		{
			if (primitive is VertexDataRD_DX_11)
			{
				var pValue = primitive as VertexDataRD_DX_11;
                switch(pValue.m_Type)
                {
                    case VertexDataRD_DX_11.Type.Points:
                        return PrimitiveType.Points;
                    case VertexDataRD_DX_11.Type.Line:
                    case VertexDataRD_DX_11.Type.Lines:
                    case VertexDataRD_DX_11.Type.LineLoop:
                        return PrimitiveType.Lines;
                    case VertexDataRD_DX_11.Type.Triangles:
                    case VertexDataRD_DX_11.Type.TriangleStrip:
                        return PrimitiveType.Triangles;
                    // A single Triangle is treated as a mesh. It counts as a wireframe mesh when
                    // its topology is LineList, and as a filled mesh otherwise.
                    case VertexDataRD_DX_11.Type.Triangle:
                        {
                            if (pValue.m_Topology == SharpDX.Direct3D.PrimitiveTopology.LineList)
                            {
                                return PrimitiveType.MeshLines;
                            }
                            return PrimitiveType.MeshTriangles;
                        }

                    // An unknown type signals a breakpoint to a debugger and then falls back to
                    // Lines.
                    default:
                        Debugger.Break();
                        return PrimitiveType.Lines;
                }
			}
			return PrimitiveType.Lines;
		}

        /// <summary>
        /// Returns an empty rectangle when there is no context in rbfnz or when scissor testing is
        /// off in rbfop.
        /// </summary>
        public override RectangleRD GetScissorRectangle()
        {
            if (this.rbfnz == null)
                return new RectangleRD();

            if (rbfop.IsScissorEnabled)
            {
                var rects = this.rbfnz.Rasterizer.GetScissorRectangles<SharpDX.Mathematics.Interop.RawRectangle>();
                if (rects != null && rects.Length > 0)
                {
                    var r = rects[0];
                    // Only the first scissor rectangle is reported, converted from edges to origin
                    // and size. For example, Left 10, Top 20, Right 110, Bottom 70 gives (10, 20,
                    // 100, 50).
                    return new RectangleRD(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
                }
            }

            return new RectangleRD();
        }

        public override Lazy<UInt32> GetStencilReferenceFunc()
        {
            // The Lazy defers GetStencilReference until Value is first read and then caches that
            // result.
            return new Lazy<uint>(GetStencilReference);
        }

        public override object GetRenderTarget_PixelBitmap()
        {
            return rbftg;
        }

        public override object GetDevice()
        {
            return rbfoz;
        }

        /// <summary>
        /// Returns 0 only when rbfoz exists and reports no removal reason. A missing device also
        /// counts as lost (-1).
        /// </summary>
        public override SharpDX.Result IsDeviceLost()
        {
            if (this.rbfoz != null)
                if (rbfoz.DeviceRemovedReason.Success)
                    return new SharpDX.Result(0);

            return new SharpDX.Result(-1);
        }

        public override int GetTargetFeatureLevel()
        {
            return 11;
        }

        /// <summary>
        /// Returns the first element of the first non-empty array, in a fixed order of precedence.
        /// Quads and lines give their depth field; every other array gives the X of its first
        /// position. When nothing matches, index stays float.MinValue and the result is false.
        /// </summary>
        public override bool GetFirstDepthIndex(IPrimitiveRD primitive, out float index)
        {
            index = float.MinValue;

            if (primitive is VertexDataRD_DX_11)
            {
                var pValue = primitive as VertexDataRD_DX_11;

                {
                    if (pValue.m_pQuads != null && pValue.m_pQuads.Length > 0)
                    {
                        index = pValue.m_pQuads[0].depth;
                        return true;
                    }
                    else if (pValue.m_pLines != null && pValue.m_pLines.Length > 0)
                    {
                        index = pValue.m_pLines[0].depth;
                        return true;
                    }
                    else if (pValue.m_pPoints != null && pValue.m_pPoints.Length > 0)
                    {
                        index = pValue.m_pPoints[0].pos.X;
                        return true;
                    }
                    else if (pValue.m_pTriangles != null && pValue.m_pTriangles.Length > 0)
                    {
                        index = pValue.m_pTriangles[0].pos.X;
                        return true;
                    }
                    else if (pValue.m_pVertexData != null && pValue.m_pVertexData.Length > 0)
                    {
                        index = pValue.m_pVertexData[0].pos.X;
                        return true;
                    }
                    else if (pValue.m_pNormalVertices != null && pValue.m_pNormalVertices.Length > 0)
                    {
                        index = pValue.m_pNormalVertices[0].pos.X;
                        return true;
                    }
                    else if (pValue.m_pTexturedVertices != null && pValue.m_pTexturedVertices.Length > 0)
                    {
                        index = pValue.m_pTexturedVertices[0].pos.X;
                        return true;
                    }
                    else if (pValue.m_pPositions != null && pValue.m_pPositions.Length > 0)
                    {
                        index = pValue.m_pPositions[0].X;
                        return true;
                    }
                }
            }

            return false;
        }

        public override bool IsRenderTargetSet()
        {
            return rbfoz != null;
        }

        public override RenderingContextInfo GetInfo()
        {
            var pBuilder = new RenderingContextInfo();

            pBuilder.m_bIsInitialized = true;
            // Rendering counts as active only when both rbfoz and rbfnz are set.
            pBuilder.m_bIsRendering   = rbfoz != null && rbfnz != null;
            pBuilder.m_strNameRendering = rbfpv;
            pBuilder.m_bIsDoublePrecisionAvailable = false;
            pBuilder.m_bImageIsBGR = true;
            pBuilder.m_iMaxSize = GetMaxSize();
            pBuilder.m_bShapesMayOverlap = true;
            pBuilder.m_bForceExclusiveMode = rbfpq;
            pBuilder.m_bInverseSupported = true;
            // Both line-join flags follow IsDepthClipEnabled, so they are always equal.
            pBuilder.m_bLineJoinType_Bevel = pBuilder.m_bLineJoinType_Miter = IsDepthClipEnabled();
            pBuilder.m_bSupportsStencilBuffer = true;
            pBuilder.m_lDedicatedGraphicsMemoryUsedKB = rbfps;
            pBuilder.m_iVendorId = m_iVendorId;
            // With no device in rbfoz, the feature level is reported as Unknown.
            pBuilder.m_featureLevel = rbfoz != null ? (DXFeatureLevel)rbfoz.FeatureLevel : DXFeatureLevel.Unknown;
            pBuilder.m_bSoftwareOnlyRendering = rbfxa;
            pBuilder.m_bSupportIndexedDrawing = rbfpo;

            if (rbfoz != null && pBuilder.m_featureLevel != (DXFeatureLevel)rbfoz.FeatureLevel)
                pBuilder.m_featureLevel = DXFeatureLevel.Unknown;

            try
            {
                // The factory is created on the first call and kept in rbfpp for later calls.
                if (rbfpp == null)
                    rbfpp = new SharpDX.DXGI.Factory1();

                var iC = rbfpp.GetAdapterCount();
                for (int i = 0; i < iC; i++)
                {
                    using (var t = rbfpp.GetAdapter(i))
                    {
                        // Each adapter's description is appended with a leading space, so two
                        // adapters give " A B". Each adapter object is disposed right after it is
                        // read.
                        pBuilder.m_strAdapterCardName += " " + t.Description.Description;
                    }
                }
            }
            catch
            {
                // Any failure while enumerating adapters keeps the names gathered so far and
                // appends a fixed note.
                pBuilder.m_strAdapterCardName += " GraphicCard info not available";
            }

            return pBuilder;
        }

        /// <summary>
        /// Returns -1 when rbfod is missing or disposed, or when the handle in rbfoe is negative.
        /// Otherwise each call adds one reference to that handle in ShaderCollectionDX_11_1 before
        /// returning it.
        /// </summary>
        public override int GetTextureMirror()
        {
            if (rbfod == null || rbfod.m_bIsDisposed || rbfoe < 0)
                return -1;

            ShaderCollectionDX_11_1.AddReference(rbfoe, 1);
            return rbfoe;
        }

        public override int AddImageToTextureCache(int nHandle, ElvaRo.RenderingDefinitions.SamplerState samplerState)
        {
            return 0;
        }

        /// <summary>
        /// nativeBitmap must be a boxed int handle; any other object makes the cast throw. The size
        /// comes from the Texture2D description or from the render target's stored width and
        /// height. Any other resource gives a default PointInt.
        /// </summary>
        public override PointInt GetPixelBitmapSize(object nativeBitmap)
        {
            var pObject = ShaderCollectionDX_11_1.GetResource((int)nativeBitmap);
            if (pObject is Texture2D)
            {
                Texture2D pTexture = pObject as Texture2D;
                return new PointInt(pTexture.Description.Width, pTexture.Description.Height);
            }
            else if (pObject is RenderTargetInternal)
            {
                RenderTargetInternal pRenderTarget = (RenderTargetInternal)pObject;
                return new PointInt(pRenderTarget.m_iWidth, pRenderTarget.m_iHeight);
            }
            return new PointInt();
        }

        /// <summary>
        /// int.MaxValue reports no size limit; GetInfo passes this value on as m_iMaxSize.
        /// </summary>
        public override int GetMaxSize()
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Any existing factory is disposed before the new one is stored, so GetInfo afterwards
        /// enumerates adapters through a fresh factory.
        /// </summary>
        private void RecreateFactory()
        {
            if (rbfpp != null)
                DisposeAndClear(ref rbfpp);

            rbfpp = new SharpDX.DXGI.Factory1();
        }
    }
}
