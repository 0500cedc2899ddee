/*
 * Fills dynamic DirectX 11 vertex buffers from the CPU and issues the draws for pre-transformed
 * line series and for rectangular point markers. It also switches between the main render target
 * and a three-texture offscreen target. Line data goes through setupBufferToDrawIndirect, which
 * records per-buffer offsets in the PreTransform and sizes one shared dynamic buffer, then
 * writePreTransformBuffers, then Draw_Lines, which reads those offsets back per buffer. Point
 * markers are expanded to six vertices each in RenderMeshPoints, after SetupForMeshPointRendering
 * has configured the pipeline. Many bindings are cached in the ia_, vs_, ps_ and GS_ fields and a
 * set call is skipped when the cached value matches, so any code that changes the context directly
 * must update these fields too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ElvaRo;
using ElvaRo.Charting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.SpecialSeries;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using Color = ElvaRo.RenderingDefinitions.ColorRD;
using RectangleF = ElvaRo.RenderingDefinitions.RectangleRD;
using System.Runtime;
using System.Windows.Media.Media3D;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using ShaderResourceViewDimension = SharpDX.Direct3D.ShaderResourceViewDimension;
using Color4 = SharpDX.Mathematics.Interop.RawColor4;

namespace ElvaRo
{
	internal partial class DXEngine : RenderingEngineBase, IRenderingEngine
    {
        /// <summary>
        /// Streams the float arrays of dxObject.PreSetupVertexData into its dynamic vertex buffer.
        /// Returns true when this call restarted the write area, which happens when UpdateVertices
        /// was set on entry or the buffer had to be recreated; otherwise new arrays are appended
        /// after the preSetupVertexBufferAdd floats already written. Nothing is written unless
        /// WriteNextFrameTransformConstants is set, and within this method only the restart path
        /// sets it.
        /// </summary>
        internal unsafe bool PassPreSetupVertexBufferValues(DX_PreSetupObject dxObject)
        {
           bool isFirstBuffer = false;
           // A requested update restarts writing at the front of the buffer.
           if (dxObject.UpdateVertices)
           {
               dxObject.preSetupVertexBufferAdd = 0;
           }
           // Capacity is counted in 4-byte floats: PreSetupVertexBufferSize holds a float count,
           // and NumberOfPoints is compared against it directly.
           int valuesToBuffer = dxObject.NumberOfPoints;
           int bytesPerFloat = 4;
           // The buffer grows with 1000 spare floats, so 500 points gives 1500 floats, or 6000
           // bytes. This method never shrinks it.
           if (dxObject.PreSetupVertexBufferDx11 == null || dxObject.PreSetupVertexBufferSize < valuesToBuffer)
           {
              int newSizeInPoints = valuesToBuffer + 1000;
              int bufferSizeInBytes = bytesPerFloat*newSizeInPoints;
              BufferDescriptionDx11 bufferDescription = new BufferDescriptionDx11()
              {
                 BindFlags           = SharpDX.Direct3D11.BindFlags.VertexBuffer,
                 CpuAccessFlags      = SharpDX.Direct3D11.CpuAccessFlags.Write,
                 OptionFlags         = SharpDX.Direct3D11.ResourceOptionFlags.None,
                 Usage               = SharpDX.Direct3D11.ResourceUsage.Dynamic,
              };
              // The old buffer is released before its reference is replaced.
              if (dxObject.PreSetupVertexBufferDx11 != null) 
              {
                 dxObject.PreSetupVertexBufferDx11.Dispose();
              }
              dxObject.PreSetupVertexBufferDx11 = bufferFactory.Create(bufferDescription, bufferSizeInBytes, bytesPerFloat, false); // <- this returns a resource that can be mapped, and in DX11 can be bound directly as a vertex buffer
              dxObject.PreSetupVertexBufferSize = newSizeInPoints;
              // A new buffer has undefined contents, so forcing UpdateVertices makes the block
              // below rewind and refill it from the first array.
              dxObject.UpdateVertices = true; 
           }
           if (dxObject.UpdateVertices)
           {
              // Rewinds reading to preSetupVertexBufferStart and refreshes the transform constants
              // before the data is written.
              dxObject.preSetupVertexBufferReadPos = dxObject.preSetupVertexBufferStart;
              dxObject.UpdatePreTransformConstants();
              dxObject.WriteNextFrameTransformConstants = true;
              dxObject.preSetupVertexBufferAdd = 0;
              isFirstBuffer = true;
           }
           // Writing needs both source data and the pending-write flag. Both flags are cleared
           // first, so the next call appends only after another restart sets the flag again.
           if (dxObject.PreSetupVertexData != null && dxObject.WriteNextFrameTransformConstants)
           {
              dxObject.UpdateVertices = false;
              dxObject.WriteNextFrameTransformConstants = false;
              // On a restart, WriteDiscard hands back fresh memory whose old content is undefined;
              // this is harmless because writing starts at offset 0. Appends use WriteNoOverwrite,
              // which keeps the earlier floats and promises not to touch data the GPU may still be
              // reading.
              MapMode mapMode = isFirstBuffer ? MapMode.WriteDiscard : MapMode.WriteNoOverwrite;
              DataBox dataBox;

              // The D3D11 immediate context is not thread-safe, so map and unmap go through the
              // shared lock.
              lock (context) // Protect context
              {
                 dataBox = context.MapSubresource(dxObject.PreSetupVertexBufferDx11.NativeBuffer, 0, mapMode, MapFlags.None);
              }

              // write at the end of the active write area
              long bufferWriteOffset = dxObject.preSetupVertexBufferAdd*bytesPerFloat;

              // readOffset is a local ring index into PreSetupVertexData; this method does not
              // store it back.
              int readOffset = dxObject.preSetupVertexBufferReadPos;
              int bufferLen = dxObject.PreSetupVertexBufferLength;

              float* writeptr = (float*)new IntPtr( dataBox.DataPointer.ToInt64() + bufferWriteOffset ).ToPointer();
              int numArrays = dxObject.PreSetupVertexArrayCount;
              // Each of the PreSetupVertexArrayCount iterations reads the ring slot at readOffset.
              // The offset advances, wrapping to 0 at PreSetupVertexBufferLength, only after a
              // non-null array.
              for ( int arrayIndex = 0; arrayIndex < numArrays; arrayIndex++ )
              {
                 float[] arr = dxObject.PreSetupVertexData[readOffset];
                 if ( arr != null )
                 {
                    // Copies four floats per step, then the leftovers. For a 10-float array,
                    // len_rem = 10 & 3 = 2 and len_bulk = 8, giving two blocks of four and then
                    // two single writes.
                    int len_rem = arr.Length & 3;
                    int len_bulk = arr.Length - len_rem;

                    int i = 0;
                    for ( ; i < len_bulk; i += 4 )
                    {
                       *writeptr = arr[i];
                       writeptr[1] = arr[i + 1];
                       writeptr[2] = arr[i + 2];
                       writeptr[3] = arr[i + 3];
                       writeptr += 4;
                    }
                    for ( int j = 0; j < len_rem; j++ )
                    {
                       *( writeptr ) = arr[ i++ ];
                       writeptr++;
                    }

                    // Adding the array length to the counter makes the next append start right
                    // after these floats.
                    dxObject.preSetupVertexBufferAdd += arr.Length;

                    readOffset++;        

                    if (bufferLen <= readOffset) // wrap
                    {
                       readOffset = 0;
                    }
                 }
              }

              // Unmapping under the same lock hands the written data back to the GPU before any
              // draw uses it.
              lock (context)
              {
                 context.UnmapSubresource(dxObject.PreSetupVertexBufferDx11.NativeBuffer, 0);
              }
           }
           return isFirstBuffer;
        }

       /// <summary>
       /// Prepares the shared line vertex buffer. For every buffer in preTransform it records where
       /// that buffer's data starts (constantReadPosition), how many floats a point has
       /// (constantSize), whether it is a strip, and its padded byte size; it then makes sure
       /// PreSetupVertexBufferDx11 can hold the total. Returns null when renderer is set but is not
       /// a DX_Object, or when preTransform is null. A null renderer is replaced through the ref
       /// with a new DX_Object.
       /// </summary>
       private DX_Object setupBufferToDrawIndirect(ref GraphicObjectRenderer renderer, double[][,] positions, float[][][] sizes, double[][][,] colorsIn, int vertexSize, PreTransform preTransform)
        {
            DX_Object preSetupDX = renderer as DX_Object;
            // && binds tighter than ||, so this reads: renderer set but of the wrong type, or no
            // preTransform.
            if (renderer != null && preSetupDX == null || preTransform == null) // invalid input type
            {
               return null;
            }
            if (preSetupDX == null)
            {
                preSetupDX = new DX_Object(this);
                renderer = preSetupDX;
            }
            int numBuffers    = preTransform.PreTransformSizes.Length;
            int bufferSize    = 0;
            int totalBuffSize = 0;

            preTransform.constantReadPosition[0] = 0;
            for (int i = 0; i < numBuffers; i++)
            {
               // With no input arrays at all, each buffer is marked absent, with read position -1
               // and zero padded size.
               if (positions == null && sizes == null && colorsIn == null)
               {
                  preTransform.constantReadPosition[i] = -1;
                  preTransform.PreTransformValueAmountsPadded[i] = 0;
               }
               else
               {
                  // The attribute width in floats comes from the first array present for this
                  // buffer: positions give 4, sizes give 1 and make a strip, colours keep the
                  // default 2. When needConstantLengthOverride is set, sizes and colours are sized
                  // from NumberOfPoints instead of PreTransformValueAmounts.
                  int sizeAttrib = 2;
                  preTransform.isStrip[i] = false;
                  int mapSize = preTransform.PreTransformValueAmounts[i];
                  if (positions != null && positions[i] != null)
                  {
                     sizeAttrib = 4;
                  }
                  else if (sizes != null && sizes[i] != null)
                  {
                     sizeAttrib = 1;
                     preTransform.isStrip[i] = true;
                     if (preTransform.needConstantLengthOverride[i])
                     {
                        mapSize = preTransform.NumberOfPoints[i];
                     }
                  }
                  else if (colorsIn != null && colorsIn[i] != null)
                  {
                     if (preTransform.needConstantLengthOverride[i])
                     {
                        mapSize = preTransform.NumberOfPoints[i];
                     }
                  }
                  else
                  {
                     // A buffer with none of the three arrays keeps its previous read position,
                     // size and padding, and adds nothing to the totals.
                     continue;
                  }
                  preTransform.constantReadPosition[i] = totalBuffSize;
                  preTransform.constantSize[i] = sizeAttrib;
                  // The vertexSize parameter is overwritten here with the byte size of one point.
                  vertexSize = 4 * sizeAttrib;

                  // Size is the larger of one vertex per back-buffer column and one per value,
                  // plus a quarter, rounded down to even. With 16-byte points, width 800 and
                  // mapSize 1000: max(12800, 16000) = 16000, padded to 20000 bytes.
                  int size = m_iBackBufferW * vertexSize;
                  if (size < mapSize * vertexSize)
                  {
                     size = mapSize * vertexSize;
                  }
                  preTransform.PreTransformValueAmountsPadded[i] = (size + (size >> 2)) & ~1;

                  // Division binds before &, so the same example adds (20000 / 4) & ~1 = 5000 to
                  // the running start position and 20000 to bufferSize.
                  totalBuffSize += preTransform.PreTransformValueAmountsPadded[i]/4 & ~1;
                  bufferSize += preTransform.PreTransformValueAmountsPadded[i];
               }
            }
            // recreate the per-frame DX11 buffer to hold the transformed vertex data
            if(preSetupDX.PreSetupVertexBufferDx11 == null 
                  || !preSetupDX.PreSetupVertexBufferDx11.IsDynamic
                  || preSetupDX.PreSetupVertexBufferDx11.Length < bufferSize
                  || bufferSize < preSetupDX.PreSetupVertexBufferDx11.Length / 2
                 )
            {
               // The buffer is recreated when missing, static, too small, or using less than half
               // its length. The new size adds another quarter and has a floor of
               // DEFAULT_LINE_BUFFER_SIZE per buffer. Because the result is 1.25 times the need,
               // repeating the same need neither grows nor shrinks it: a need of 20000 gives
               // 25000, and 20000 is not below 12500.
               int quarter = (bufferSize >> 2);
               bufferSize += quarter;
               if(bufferSize < DEFAULT_LINE_BUFFER_SIZE*numBuffers)
               {
                  bufferSize = DEFAULT_LINE_BUFFER_SIZE*numBuffers;
               }
               BufferDescriptionDx11 bufferDescription = new BufferDescriptionDx11()
               {
                  BindFlags           = SharpDX.Direct3D11.BindFlags.VertexBuffer,
                  CpuAccessFlags      = SharpDX.Direct3D11.CpuAccessFlags.Write,
                  OptionFlags         = SharpDX.Direct3D11.ResourceOptionFlags.None,
                  Usage               = SharpDX.Direct3D11.ResourceUsage.Dynamic,
               };
               if(preSetupDX.PreSetupVertexBufferDx11 != null) 
               {
                  preSetupDX.PreSetupVertexBufferDx11.Dispose();
               }
               // The new buffer has an 8-byte stride; that stride is what bindToStreamOutput
               // binds.
               preSetupDX.PreSetupVertexBufferDx11 = bufferFactory.Create(bufferDescription, bufferSize, 8, false); // <- this returns a resource that can be mapped, and in DX11 can be bound directly as a vertex buffer
               // Marks the new buffer as not yet bound to the pipeline.
               preSetupDX.preSetupVertexBufferNeedsBound = true; 
            }
            return preSetupDX;
        }

        /// <summary>
        /// Binds the object's buffer to input-assembler slot 0 at offset 0, using the buffer's
        /// stored stride. preTransform is not read, and nothing is bound when the object or its
        /// buffer is null.
        /// </summary>
        private void bindToStreamOutput(DX_Object dxObject, PreTransform preTransform)
        {
            if (dxObject != null && dxObject.PreSetupVertexBufferDx11 != null)
            {
                context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding((SharpDX.Direct3D11.Buffer)dxObject.PreSetupVertexBufferDx11, dxObject.PreSetupVertexBufferDx11.StructureByteStride, 0));
            }
        }

        /// <summary>
        /// Sizes the buffer, then fills it. renderer receives the helper's result, so a renderer of
        /// the wrong type comes back as null and nothing is written.
        /// </summary>
        public override void Setup_Lines(ref GraphicObjectRenderer renderer, double[][,] positions, float[][][] sizes, double[][][,] colorsIn, PreTransform preTransform)
        {
            DX_Object dxObject = setupBufferToDrawIndirect(ref renderer, positions, sizes, colorsIn, 8, preTransform);
            renderer = dxObject;
            if (dxObject == null)
            {
                return;
            }
            writePreTransformBuffers(dxObject, positions, sizes, colorsIn, preTransform);
        }

        /// <summary>
        /// Exposes preTransformResult to the geometry shader at resource slot 3.
        /// </summary>
        private void bindPreTransformResultToInput()
        {
           context.GeometryShader.SetShaderResource(3, preTransformResult);
        }

        /// <summary>
        /// Draws every buffer of preTransform, or only specificBuffer when it is 0 or more, from
        /// the shared vertex buffer. Curve setup is redone only when strip mode, thickness, dash
        /// caps or clip handling differ from the last buffer drawn; the tracking starts from buffer
        /// 0's values.
        /// </summary>
        public override void Draw_Lines(GraphicObjectRenderer renderer, PreTransform preTransform, int specificBuffer)
        {
            DX_Object dxObject = renderer as DX_Object;
            if (dxObject == null || preTransform == null || dxObject.PreSetupVertexBufferDx11 == null)
            { // nothing to draw or wrong renderer?
                return;
            }
            // These two locals cache the state of the curve setup that was applied last.
            bool lastMyIsStrip = preTransform.isStrip[0];
            float lastMyCombineMode = preTransform.FinalThickness[0];
            bindPreTransformResultToInput();
            setupCurve(dxObject.PreSetupVertexBufferDx11, lastMyIsStrip, lastMyCombineMode);
            setCombineMode(1 < lastMyCombineMode);
            // transformCombineMode is always one more than buffer 0's thickness, whatever range is
            // drawn.
            transformCombineMode = preTransform.FinalThickness[0] + 1;
            int myFirstBuf = 0;
            // The range of buffers is taken from the length of constantReadPosition.
            int myLastBuf = preTransform.constantReadPosition.Length - 1;
            if (0 <= specificBuffer)
            {
                myFirstBuf = specificBuffer;
                myLastBuf = myFirstBuf;
            }

            for (int bufNum = myFirstBuf; bufNum <= myLastBuf; bufNum++)
            {
                // Buffers with fewer than two points draw nothing.
                if (preTransform.NumberOfPoints[bufNum] > 1)
                {
                    if (!preTransform.ignoreClipRect[bufNum])
                    {
                        SetClipRectangle(preTransform.clipRects[bufNum]);
                    }
                    if (rcDebugging)
                    {
                        disableCullMode();
                    }
                    bool customDashCaps = false;
                    // Custom dash caps are used once: their textures are set up, then the object
                    // is disposed and its slot cleared, so the next draw of this buffer takes the
                    // plain path.
                    if (preTransform.customDashCaps[bufNum] != null)
                    {
                        customDashCaps = true;
                        DX_GraphicObject srv = preTransform.customDashCaps[bufNum] as DX_GraphicObject;
                        SetupTextureColor(preTransform.textureColor, 0);
                        SetupSelectionTexture(preTransform.selectionTexture as DX_GraphicObject);
                        setupDashHorizTexture(srv);
                        srv.Dispose();
                        preTransform.customDashCaps[bufNum] = null;
                        setupCurve(dxObject.PreSetupVertexBufferDx11, preTransform.isStrip[bufNum], lastMyCombineMode);
                    }

                    setupThickness(preTransform.FinalThickness[bufNum], false);

                    // A curve re-setup is needed whenever this buffer's strip mode or thickness
                    // differs from the cached pair, or when it has custom dash caps or ignores the
                    // clip rectangle.
                    if (lastMyIsStrip != preTransform.isStrip[bufNum] || customDashCaps ||
                        preTransform.ignoreClipRect[bufNum]
                        || preTransform.FinalThickness[bufNum] != lastMyCombineMode)
                    {
                        lastMyIsStrip = preTransform.isStrip[bufNum];
                        lastMyCombineMode = preTransform.FinalThickness[bufNum];
                        setupCurve(dxObject.PreSetupVertexBufferDx11, lastMyIsStrip, lastMyCombineMode);
                    }
                    // The constant buffer is shared by all buffers, so it is refilled and rebound
                    // before each draw.
                    constantsForPreTransformCurveRendering.bufferIndex =
                       bufNum;
                    constantsForPreTransformCurveRendering.thickness =
                       lastMyCombineMode;
                    constantsForPreTransformCurveRendering.screenW =
                       (float) preTransform.pixelSize[bufNum, 0];
                    constantsForPreTransformCurveRendering.screenH =
                       (float) preTransform.pixelSize[bufNum, 1];
                    constantsForPreTransformCurveRendering.valueCount =
                       preTransform.NumberOfPoints[bufNum];
                    context.UpdateSubresource(ref constantsForPreTransformCurveRendering, cBufferForPreTransformCurveRendering);
                    context.VertexShader.SetConstantBuffer(1, cBufferForPreTransformCurveRendering);
                    // A thickness above 1 also binds the constants to the geometry shader and
                    // selects GS_CurveRightIsFront; otherwise the geometry shader is removed.
                    // GS_CurvePointKindChange remembers which shader is bound.
                    if ( 1f < lastMyCombineMode )
                    {
                       context.GeometryShader.SetConstantBuffer(1, cBufferForPreTransformCurveRendering);
                       if ( GS_CurvePointKindChange != GS_CurveRightIsFront )
                       {
                          GS_CurvePointKindChange = GS_CurveRightIsFront;
                          context.GeometryShader.Set( GS_CurvePointKindChange );
                       }
                    }
                    else if ( GS_CurvePointKindChange != null )
                    {
                       GS_CurvePointKindChange = null;
                       context.GeometryShader.Set( null );
                    }
                    // Strips start at constantReadPosition as stored; other buffers start at half
                    // of it. A stored position of 5000 starts a non-strip buffer at vertex 2500.
                    if (preTransform.isStrip[bufNum])
                    {
                        context.Draw(preTransform.NumberOfPoints[bufNum], preTransform.constantReadPosition[bufNum]);
                    }
                    else
                    {
                        context.Draw(preTransform.NumberOfPoints[bufNum], preTransform.constantReadPosition[bufNum] / 2);
                    }

                    // The dash sampler set up for custom caps is removed again after the draw.
                    if (customDashCaps == true)
                    {
                        removeDashStyleSampler();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the pipeline for RenderMeshPoints: triangle list, the mesh-point input layout,
        /// VS_NeedVectors, PS_CircleAxis, no geometry shader and no culling. Each set call is
        /// skipped when the cached field already holds that value.
        /// </summary>
        public override void SetupForMeshPointRendering()
        {
            if (ia_previousTopology != PrimitiveTopology.TriangleList)
            {
                ia_previousTopology = PrimitiveTopology.TriangleList;
                this.context.InputAssembler.PrimitiveTopology = ia_previousTopology;
            }
           if ( ia_previousInputLayout != DX_GeometryShaderForMeshPointRendering )
           {
              ia_previousInputLayout = DX_GeometryShaderForMeshPointRendering;
              context.InputAssembler.InputLayout = ia_previousInputLayout;
           }
            if ( vs_previousProgram != VS_NeedVectors )
            {
                vs_previousProgram = VS_NeedVectors;
                context.VertexShader.Set( vs_previousProgram );
            }
            if ( ps_previousProgram != PS_CircleAxis )
            {
               ps_previousProgram = PS_CircleAxis;
               context.PixelShader.Set( ps_previousProgram );
            }
            if (GS_CurvePointKindChange != null )
            {
                GS_CurvePointKindChange = null;
                context.GeometryShader.Set( GS_CurvePointKindChange );
            }
            // With culling off, the marker triangles show regardless of their winding.
            SetRenderState( RenderStateKeys.CullMode, CullMode.None );
            if (rcDebugging)
            {
               disableCullMode();
            }
        }

        /// <summary>
        /// Writes each marker as a screen rectangle of two triangles into fillRenderer's dynamic
        /// buffer and draws it, for each mesh or only the one at mapSelectionStart when that is 0
        /// or more. processingConstants[i] holds the X centre, scale and offset at 0 to 2, the Y
        /// ones at 3 to 5, the first marker at 6, the marker count at 7 and LD at 8. cIn,
        /// pointMarkerStyles, clipRects and gors share the index i.
        /// </summary>
        public override unsafe void RenderMeshPoints(List<double[,]> mesh_ir_ti, List<Color> cIn, List<double[]> processingConstants, List<PointMarkerStyle[]> pointMarkerStyles, List<RectangleF> clipRects, List<GraphicObjectRenderer> gors, Color bg_Default, GraphicObjectRenderer selected, ref GraphicObjectRenderer fillRenderer, int mapSelectionStart)
        {
            // A null or empty mesh list draws nothing.
            if (mesh_ir_ti == null || mesh_ir_ti.Count < 1)
            {
                return;
            }

            // A renderer of another type is disposed and replaced through the ref with a new
            // DX_Object.
            DX_Object preSetupDX = fillRenderer as DX_Object;
            if (preSetupDX == null) // invalid input type
            {
                if (fillRenderer != null) { fillRenderer.Dispose(); }
                preSetupDX = new DX_Object(this);
                fillRenderer = preSetupDX;
            }

            int drawFrom = 0;
            int drawTo = mesh_ir_ti.Count - 1;

            if (0 <= mapSelectionStart)
            {
                drawFrom = drawTo = mapSelectionStart;
            }

            for (int i = drawFrom; i <= drawTo; i++)
            {
                double[,] meshmat = mesh_ir_ti[i];
                int valueCount = meshmat.GetLength(0);
                Color c = cIn[i];

                double preTransform_Center_X = processingConstants[i][0];
                double preTransform_Scale_X = processingConstants[i][1];
                double preTransform_Offs_X = processingConstants[i][2];
                double preTransform_Center_Y = processingConstants[i][3];
                double preTransform_Scale_Y = processingConstants[i][4];
                double preTransform_Offs_Y = processingConstants[i][5];
                float LD = (float)processingConstants[i][8];
                setCombineMode(1f < LD);

                // Each vertex is 12 bytes, two floats plus one packed colour int, and each marker
                // has six vertices. A mesh of 100 rows needs 100 × 6 × 12 = 7200 bytes; the buffer
                // grows to exactly that when smaller and is never shrunk here.
                int vertexSizeBytes = 12;
                int verticesPerMarker = 6;
                int vertexCount = valueCount * verticesPerMarker;

                if (preSetupDX.PreSetupVertexBufferDx11 == null || preSetupDX.PreSetupVertexBufferDx11.Length < vertexCount * vertexSizeBytes)
                {
                    if (preSetupDX.PreSetupVertexBufferDx11 != null)
                    {
                        preSetupDX.PreSetupVertexBufferDx11.Dispose();
                    }

                    BufferDescriptionDx11 bufferDescription = new BufferDescriptionDx11()
                    {
                        BindFlags = SharpDX.Direct3D11.BindFlags.VertexBuffer,
                        CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Write,
                        OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None,
                        Usage = SharpDX.Direct3D11.ResourceUsage.Dynamic,
                    };

                    preSetupDX.PreSetupVertexBufferDx11 = bufferFactory.Create(bufferDescription, vertexCount * vertexSizeBytes, vertexSizeBytes, false); // <- this returns a resource that can be mapped, and in DX11 can be bound directly as a vertex buffer

                    preSetupDX.preSetupVertexBufferNeedsBound = true;
                }

                DataBox dataBoxVerts;
                lock (context) // Protect context
                {
                    // WriteDiscard is used for every mesh because the buffer is rewritten from
                    // offset 0 and drawn before the next mesh is written.
                    dataBoxVerts = context.MapSubresource(preSetupDX.PreSetupVertexBufferDx11.NativeBuffer, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
                }

                int pointMarkerStart = (int)processingConstants[i][6];
                int pointMarkersToWrite = (int)processingConstants[i][7];

                float* vector = (float*)dataBoxVerts.DataPointer.ToPointer();
                int* intptr = (int*)vector;

                // Markers are read as a ring from pointMarkerStart. With 100 rows, start 90 and
                // count 20, rows 90 to 99 and then 0 to 9 are used. The index wraps only once, so
                // start plus count must not exceed twice the row count.
                for (int ii = 0; ii < pointMarkersToWrite; ii++)
                {
                    int index = ii + pointMarkerStart;
                    if (valueCount <= index)
                    {
                        index -= valueCount;
                    }

                    // Columns 0 and 2 give the rectangle's x edges and columns 1 and 3 its y
                    // edges. Each value is mapped to screen as (v − centre) × scale + offset.
                    double x = meshmat[index, 0];
                    double y = meshmat[index, 1];
                    double thisColorCode = meshmat[index, 2];
                    double styleDouble = meshmat[index, 3];

                    PointMarkerStyle style = pointMarkerStyles[i][index];

                    // Vertices are written in the order (x0,y0), (x0,y1), (x1,y0), then (x1,y0),
                    // (x0,y1), (x1,y1). These are two triangles sharing the diagonal from (x0,y1)
                    // to (x1,y0) that together cover the rectangle, and every vertex gets the same
                    // colour c.Color.
                    float x0Value;
                    float x1Value;
                    float y0Value;
                    float y1Value;
                    switch (style)
                    {
                        // minmax gives a fixed height of LD. With a positive Y scale it is
                        // anchored on column 1 as y1, with y0 = y1 + LD; otherwise it is anchored
                        // on column 3 as y0, with y1 = y0 − LD. maxmin below swaps which column
                        // anchors it for each sign.
                        case PointMarkerStyle.minmax:
                            x0Value = (float)((x - preTransform_Center_X) * preTransform_Scale_X + preTransform_Offs_X);
                            x1Value = (float)((thisColorCode - preTransform_Center_X) * preTransform_Scale_X + preTransform_Offs_X);
                            if (0d < preTransform_Scale_Y)
                            {
                                y1Value = (float)(preTransform_Offs_Y + (y - preTransform_Center_Y) * preTransform_Scale_Y);
                                y0Value = y1Value + LD;
                            }
                            else
                            {
                                y0Value = (float)(preTransform_Offs_Y + (styleDouble - preTransform_Center_Y) * preTransform_Scale_Y);
                                y1Value = y0Value - LD;
                            }
                            break;
                        case PointMarkerStyle.maxmin:
                            x0Value = (float)((x - preTransform_Center_X) * preTransform_Scale_X + preTransform_Offs_X);
                            x1Value = (float)((thisColorCode - preTransform_Center_X) * preTransform_Scale_X + preTransform_Offs_X);
                            if (0d < preTransform_Scale_Y)
                            {
                                y0Value = (float)(preTransform_Offs_Y + (styleDouble - preTransform_Center_Y) * preTransform_Scale_Y);
                                y1Value = y0Value - LD;
                            }
                            else
                            {
                                y1Value = (float)(preTransform_Offs_Y + (y - preTransform_Center_Y) * preTransform_Scale_Y);
                                y0Value = y1Value + LD;
                            }
                            break;
                        default:
                            y1Value = (float)(preTransform_Offs_Y + (y - preTransform_Center_Y) * preTransform_Scale_Y);
                            y0Value = (float)(preTransform_Offs_Y + (styleDouble - preTransform_Center_Y) * preTransform_Scale_Y);
                            x0Value = (float)((x - preTransform_Center_X) * preTransform_Scale_X + preTransform_Offs_X);
                            // Equal x edges make a bar LD wide, centred on x. A mapped x of 100
                            // with LD 4 gives x0 = 98 and x1 = 102.
                            if (x == thisColorCode)
                            {
                                x0Value -= LD / 2;
                                x1Value = x0Value + LD;
                            }
                            else
                            {
                                x0Value = (float)((x - preTransform_Center_X) * preTransform_Scale_X + preTransform_Offs_X);
                                x1Value = (float)((thisColorCode - preTransform_Center_X) * preTransform_Scale_X + preTransform_Offs_X);
                            }
                            break;
                    }

                    *vector = x0Value;
                    ++vector;
                    *vector = y0Value;
                    ++vector;

                    // The colour is stored through an int pointer over the same memory, and the
                    // float pointer is then resynced from it, which keeps the 12-byte stride.
                    intptr = (int*)vector;
                    *intptr = c.Color;
                    ++intptr;

                    vector = (float*)intptr;
                    *vector = x0Value;
                    ++vector;
                    *vector = y1Value;
                    ++vector;

                    intptr = (int*)vector;
                    *intptr = c.Color;
                    ++intptr;

                    vector = (float*)intptr;
                    *vector = x1Value;
                    ++vector;
                    *vector = y0Value;
                    ++vector;

                    intptr = (int*)vector;
                    *intptr = c.Color;
                    ++intptr;

                    vector = (float*)intptr;
                    *vector = x1Value;
                    ++vector;
                    *vector = y0Value;
                    ++vector;

                    intptr = (int*)vector;
                    *intptr = c.Color;
                    ++intptr;

                    vector = (float*)intptr;
                    *vector = x0Value;
                    ++vector;
                    *vector = y1Value;
                    ++vector;

                    intptr = (int*)vector;
                    *intptr = c.Color;
                    ++intptr;

                    vector = (float*)intptr;
                    *vector = x1Value;
                    ++vector;
                    *vector = y1Value;
                    ++vector;

                    intptr = (int*)vector;
                    *intptr = c.Color;
                    ++intptr;
                    vector = (float*)intptr;
                }
                // The buffer is unmapped before the draw, so the GPU sees the written markers.
                lock (context)
                {
                    context.UnmapSubresource(preSetupDX.PreSetupVertexBufferDx11.NativeBuffer, 0);
                }

                SetClipRectangle(clipRects[i]);
                if (rcDebugging)
                {
                    disableCullMode();
                }

                bool customTexture = false;
                // A custom texture in gors is set up and then disposed; PS_CircleAxis is rebound
                // in case the texture setup changed the pixel shader.
                if (gors[i] != null)
                {
                    customTexture = true;
                    DX_GraphicObject texture = gors[i] as DX_GraphicObject;
                    SetupTextureColor(bg_Default, 0);
                    SetupSelectionTexture(selected);
                    setupDashHorizTexture(texture);
                    texture.Dispose();
                    if (ps_previousProgram != PS_CircleAxis)
                    {
                        ps_previousProgram = PS_CircleAxis;
                        context.PixelShader.Set(ps_previousProgram);
                    }
                }

                // The buffer is bound on every pass because it may have been recreated above.
                context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(preSetupDX.PreSetupVertexBufferDx11.NativeBuffer, vertexSizeBytes, 0));
                if (ia_previousTopology != PrimitiveTopology.TriangleList)
                {
                    context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                    ia_previousTopology = PrimitiveTopology.TriangleList;
                }
                // Only pointMarkersToWrite markers are drawn, not every row of the mesh.
                context.Draw(pointMarkersToWrite * verticesPerMarker, 0);

                if (customTexture)
                {
                    removeDashStyleSampler();
                }
            }
        }

        /// <summary>
        /// Uses only the first non-null source array, in the order Colored, Normal, Textured,
        /// ColoredNormal, plain Vertices, and writes the offset result to TransformedVertices. If
        /// TransformedVertices is null afterwards, the vertex buffer is released; otherwise
        /// VerticesChanged is set.
        /// </summary>
        public override void TranslateVertices(GraphicObjectRenderer renderer, Vector3 offset)
        {
            DX_GraphicObject graphicObject = renderer as DX_GraphicObject;
            if (graphicObject == null)
            {
                return;
            }
            if (graphicObject.ColoredVertices != null)
            {
                transformVertices(ref graphicObject.ColoredVertices, ref graphicObject.TransformedVertices, offset);
            }
            else if (graphicObject.NormalVertices != null)
            {
                transformVertices(ref graphicObject.NormalVertices, ref graphicObject.TransformedVertices, offset);
            }
            else if (graphicObject.TexturedVertices != null)
            {
                transformVertices(ref graphicObject.TexturedVertices, ref graphicObject.TransformedVertices, offset);
            }
            else if (graphicObject.ColoredNormalVertices != null)
            {
                transformVertices(ref graphicObject.ColoredNormalVertices, ref graphicObject.TransformedVertices, offset);
            }
            else if (graphicObject.Vertices != null)
            {
                transformVertices(ref graphicObject.Vertices, ref graphicObject.TransformedVertices, offset);
            }
            if (graphicObject.TransformedVertices == null)
            {
                graphicObject.ReleaseVertexBuffer();
                return;
            }
            graphicObject.VerticesChanged = true;
        }

        /// <summary>
        /// Creates a single-mip, single-sample texture that can be both a render target and a
        /// shader input, with no CPU access. It is made shareable (ResourceOptionFlags.Shared) only
        /// when useSharedResources and m_bIsWPFControl are both set.
        /// </summary>
        private Texture2D CreateOffscreenRenderTargetTexture(int width, int height, Format format)
        {
            Texture2DDescription description = new Texture2DDescription();
            description.ArraySize = 1;
            description.BindFlags = SharpDX.Direct3D11.BindFlags.RenderTarget | SharpDX.Direct3D11.BindFlags.ShaderResource;
            description.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
            description.Format = format;
            description.MipLevels = 1;
            if (useSharedResources && m_bIsWPFControl)
            {
                description.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared;
            }
            else
            {
                description.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
            }
            description.SampleDescription = new SampleDescription(1, 0);
            description.Usage = SharpDX.Direct3D11.ResourceUsage.Default;
            description.Width = width;
            description.Height = height;
            return new Texture2D(dcDevice, description);
        }

        /// <summary>
        /// Without offscreen rendering, this rebinds the main colour and depth targets. With it,
        /// three viewport-sized textures are bound at once, colour (R16G16B16A16_Float), selection
        /// (R8_UNorm) and id (R32_Float), with per-target blending. The blend description in use
        /// beforehand is saved first, for UnSelectRenderingTarget.
        /// </summary>
        public override void SelectRenderingTarget(RectangleF viewport, bool useOffscreenRenderTarget)
        {
            shaderConstants.offscreenRendering = useOffscreenRenderTarget ? 1 : 0;
            LastRenderingTarget = viewport;
            if (!useOffscreenRenderTarget)
            {
                context.OutputMerger.SetRenderTargets(depthStencilView, renderTargetView);
            }
            else // setup offscreen target
            {
                blendingDescBeforeWidget = blendingDescWidget;

                // All three textures and their render-target and shader-resource views are
                // recreated when the colour texture is missing or its size differs from the
                // viewport; each old object is disposed first. Only the colour texture's size is
                // checked.
                if (widgetTextureFbo == null || widgetTextureFbo.Description.Width != viewport.Width || widgetTextureFbo.Description.Height != viewport.Height)
                {
                    if (widgetTextureFbo != null)
                    {
                        widgetTextureFbo.Dispose();
                    }

                    widgetTextureFbo = CreateOffscreenRenderTargetTexture((int)viewport.Width, (int)viewport.Height, Format.R16G16B16A16_Float);

                    if (widgetTextureFboCopy != null)
                    {
                        widgetTextureFboCopy.Dispose();
                    }

                    widgetTextureFboCopy = new RenderTargetView(dcDevice, widgetTextureFbo);

                    if (ogl_widgetTexture != null)
                    {
                        ogl_widgetTexture.Dispose();
                    }

                    ShaderResourceViewDescription descOt = new ShaderResourceViewDescription();
                    descOt.Buffer.ElementCount = 1;
                    descOt.Buffer.ElementOffset = 0;
                    descOt.Buffer.ElementWidth = 16;
                    descOt.Dimension = ShaderResourceViewDimension.Texture2D;
                    descOt.Format = widgetTextureFbo.Description.Format;
                    descOt.Texture2D.MipLevels = 1;
                    descOt.Texture2D.MostDetailedMip = 0;
                    ogl_widgetTexture = new ShaderResourceView(dcDevice, widgetTextureFbo, descOt);

                    if (widgetSelectionFbo != null)
                    {
                        widgetSelectionFbo.Dispose();
                    }
                    widgetSelectionFbo = CreateOffscreenRenderTargetTexture((int)viewport.Width, (int)viewport.Height, Format.R8_UNorm);

                    if (widgetSelectionFboCopy != null)
                    {
                        widgetSelectionFboCopy.Dispose();
                    }

                    widgetSelectionFboCopy = new RenderTargetView(dcDevice, widgetSelectionFbo);

                    if (ogl_widgetSelection != null)
                    {
                        ogl_widgetSelection.Dispose();
                    }

                    descOt.Buffer.ElementWidth = 4;
                    descOt.Format = widgetSelectionFbo.Description.Format;
                    descOt.Texture2D.MipLevels = 1;
                    descOt.Texture2D.MostDetailedMip = 0;
                    ogl_widgetSelection = new ShaderResourceView(dcDevice, widgetSelectionFbo, descOt);

                    if (widgetIdFbo != null)
                    {
                        widgetIdFbo.Dispose();
                    }

                    widgetIdFbo = CreateOffscreenRenderTargetTexture((int)viewport.Width, (int)viewport.Height, Format.R32_Float);
                    if (widgetIdFboCopy != null)
                    {
                        widgetIdFboCopy.Dispose();
                    }
                    widgetIdFboCopy = new RenderTargetView(dcDevice, widgetIdFbo);

                    if (ogl_widgetIdBuffer != null)
                    {
                        ogl_widgetIdBuffer.Dispose();
                    }
                    descOt.Buffer.ElementWidth = 4;
                    descOt.Format = widgetIdFbo.Description.Format;
                    descOt.Texture2D.MipLevels = 1;
                    descOt.Texture2D.MostDetailedMip = 0;
                    ogl_widgetIdBuffer = new ShaderResourceView(dcDevice, widgetIdFbo, descOt);
                }

                // On request, the targets are cleared: colour and id to 0, and selection to 1,
                // which the multiplicative blend on target 1 leaves unchanged.
                if (framebuffersNeedCleaning)
                {
                    context.ClearRenderTargetView(widgetTextureFboCopy, new Color4(0, 0, 0, 0));
                    context.ClearRenderTargetView(widgetSelectionFboCopy, new Color4(1, 1, 1, 1));
                    context.ClearRenderTargetView(widgetIdFboCopy, new Color4(0, 0, 0, 0));
                    framebuffersNeedCleaning = false;
                }

                // Depth testing is off, and no depth view is bound for the offscreen targets.
                SetRenderState(RenderStateKeys.DepthEnable, false);
                SetRenderState(RenderStateKeys.DepthWriteEnable, true);

                // Sampler 0 clamps at texture edges in both directions.
                SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, SamplerAddressModeRD.Clamp);
                SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, SamplerAddressModeRD.Clamp);

                blendingDescWidget = GetBlendState(blendingDescWidget);
                // IndependentBlendEnable must be true for D3D11 to use the RenderTarget[1] and [2]
                // settings; otherwise every target uses [0].
                blendingDescWidget.IndependentBlendEnable = new RawBool(true);
                // Target 0 adds source to destination in colour and alpha, using One and One.
                blendingDescWidget.RenderTarget[0].IsBlendEnabled = new RawBool(true);
                blendingDescWidget.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
                blendingDescWidget.RenderTarget[0].BlendOperation = BlendOperation.Add;
                blendingDescWidget.RenderTarget[0].SourceAlphaBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[0].SourceBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[0].DestinationAlphaBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[0].DestinationBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;

                // Target 1 computes destination × (1 − source), so each write darkens the
                // selection value, which starts at 1.
                blendingDescWidget.RenderTarget[1].IsBlendEnabled = new RawBool(true);
                blendingDescWidget.RenderTarget[1].AlphaBlendOperation = BlendOperation.Add;
                blendingDescWidget.RenderTarget[1].BlendOperation = BlendOperation.Add;
                blendingDescWidget.RenderTarget[1].SourceAlphaBlend = BlendOption.Zero;
                blendingDescWidget.RenderTarget[1].SourceBlend = BlendOption.Zero;
                blendingDescWidget.RenderTarget[1].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
                blendingDescWidget.RenderTarget[1].DestinationBlend = BlendOption.InverseSourceColor;
                blendingDescWidget.RenderTarget[1].RenderTargetWriteMask = ColorWriteMaskFlags.All;

                // Target 2 keeps the per-channel maximum of source and destination.
                blendingDescWidget.RenderTarget[2].IsBlendEnabled = new RawBool(true);
                blendingDescWidget.RenderTarget[2].AlphaBlendOperation = BlendOperation.Maximum;
                blendingDescWidget.RenderTarget[2].BlendOperation = BlendOperation.Maximum;
                blendingDescWidget.RenderTarget[2].SourceAlphaBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[2].SourceBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[2].DestinationAlphaBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[2].DestinationBlend = BlendOption.One;
                blendingDescWidget.RenderTarget[2].RenderTargetWriteMask = ColorWriteMaskFlags.All;

                // Only the description is changed here; the flag marks that the blend state must
                // be applied again.
                blendingStateNeedsUpdate = true;

                // Pixel-shader resource slots 4 to 6 are emptied before the offscreen targets are
                // bound.
                context.PixelShader.SetShaderResource(4, null);
                context.PixelShader.SetShaderResource(5, null);
                context.PixelShader.SetShaderResource(6, null);

                // A missing or disposed style sampler is rebuilt through UpdateSettings(false)
                // before it is bound.
                if (sampler_style == null || sampler_style.IsDisposed)
                {
                    UpdateSettings(false);
                }

                if (previousSampler != sampler_style)
                {
                    context.PixelShader.SetSampler(0, sampler_style);
                    previousSampler = sampler_style;
                }

                // The target order matches the blend settings above: 0 is colour, 1 is selection,
                // 2 is id. No depth view is bound.
                context.OutputMerger.SetRenderTargets((DepthStencilView)null, new RenderTargetView[] { widgetTextureFboCopy, widgetSelectionFboCopy, widgetIdFboCopy });
            }
        }

        /// <summary>
        /// Ends offscreen rendering. It restores the blend description saved by the last offscreen
        /// SelectRenderingTarget call, returns to single-target blending, re-enables depth, unbinds
        /// the sampler and rebinds the main targets.
        /// </summary>
        public override void UnSelectRenderingTarget()
        {
            shaderConstants.offscreenRendering = 0f;
            blendingDescWidget = blendingDescBeforeWidget;
            blendingDescWidget.RenderTarget[1].IsBlendEnabled = new RawBool(false);
            blendingDescWidget.RenderTarget[2].IsBlendEnabled = new RawBool(false);
            blendingStateNeedsUpdate = true;
            blendingDescWidget.IndependentBlendEnable = new RawBool(false);
            blendingDescWidget.RenderTarget[0].IsBlendEnabled = new RawBool(true);
            // Source One with InverseSourceAlpha destination gives src + dst × (1 − src alpha),
            // the usual blend for premultiplied-alpha colour.
            SetRenderState(RenderStateKeys.BlendOperation, BlendOperation.Add);
            SetRenderState(RenderStateKeys.AlphaBlendOperation, BlendOperation.Add);
            SetRenderState(RenderStateKeys.SourceBlend, BlendOption.One);
            SetRenderState(RenderStateKeys.SourceAlphaBlend, BlendOption.One);
            SetRenderState(RenderStateKeys.DestinationBlend, BlendOption.InverseSourceAlpha);
            SetRenderState(RenderStateKeys.DestinationAlphaBlend, BlendOption.InverseSourceAlpha);

            SetRenderState(RenderStateKeys.DepthWriteEnable, true);
            SetRenderState(RenderStateKeys.DepthEnable, true);
            // The sampler is unbound only when one is recorded, and previousSampler is cleared so
            // the next offscreen selection binds it again.
            if (previousSampler != null)
            {
                context.PixelShader.SetSampler(0, null);
                previousSampler = null;
            }

            context.OutputMerger.SetRenderTargets(depthStencilView, renderTargetView);
        }
    }
}
