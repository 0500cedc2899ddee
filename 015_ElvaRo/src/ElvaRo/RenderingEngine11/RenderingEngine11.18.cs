// ********************************************************************************
// Purpose:
//   Contains DX11 -specific methods
// ********************************************************************************
using System;
using System.Numerics;
#if IsUsingLightningDX64
using LightningDX64=ElvaRo.DirectX64;
using SharpDX4=ElvaRo.DirectX64;
#else
using LightningDX64=ElvaRo.DirectX;
#endif
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Threading.Tasks;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D10;
using SharpDX.Direct3D9;
using SDX11 = SharpDX.Direct3D11;
using System.Windows.Controls;
using System.Collections.Generic;


namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, IDebugRE
    {
        public override void MakeTriangleDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] pf, ElvaRo.RenderingDefinitions.ColorRD color, bool clockwise)
        {
            MakeTriangleDrawData(ref ddRef, pf, color.Color, clockwise);
        }

        public override void MakeTriangleDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] pf, ElvaRo.RenderingDefinitions.ColorRD[] color, bool clockwise)
        {
            DrawData11 dd = ddRef as DrawData11;

            if (dd == null)
            {
                dd = new DrawData11(this);
                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                ddRef = dd;
            }

            MakeTriangleVector2ColorIntArray(ref dd.V2CI, pf, color, clockwise);

            dd.VertexCount = dd.V2CI.Length;
            dd.VertexStride = 12;

            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;

            dd.MarkVertexDataDirty();
        }

        private static void MakeTriangleVector2ColorIntArray(ref Vector2ColorInt[] aPrimitiveVerticesRef, ElvaRo.RenderingDefinitions.PointFloat[] pf, ElvaRo.RenderingDefinitions.ColorRD color, bool clockwise)
        {
            int iPrimitiveVertexCount = pf.Length;

            Vector2ColorInt[] aPrimitiveVertices = aPrimitiveVerticesRef;
            if (aPrimitiveVertices == null || aPrimitiveVertices.Length != iPrimitiveVertexCount)
            {
                aPrimitiveVertices = new Vector2ColorInt[iPrimitiveVertexCount];
                aPrimitiveVerticesRef = aPrimitiveVertices;
            }
            int iColor = color.ToArgb();

            // These should be performance critical operations; speed is key consideration instead of readability
            // The smaller the loop (#vertices count), the sooner will Parallel class take any initializations - so slower => there is a point where Parallel would take care of initialization beforehand (so it would be big performance hit allways afterwards) - the extra compare should be preferable tho
            if (clockwise)
            {
                if (iPrimitiveVertexCount < 1000)
                {
                    for (int i = 0; i < (iPrimitiveVertexCount / 3); i++)
                    {
                        aPrimitiveVertices[i * 3 + 0].X = pf[i * 3 + 0].X;
                        aPrimitiveVertices[i * 3 + 0].Y = pf[i * 3 + 0].Y;
                        aPrimitiveVertices[i * 3 + 0].Color = iColor;

                        aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 1].X;
                        aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 1].Y;
                        aPrimitiveVertices[i * 3 + 1].Color = iColor;

                        aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 2].X;
                        aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 2].Y;
                        aPrimitiveVertices[i * 3 + 2].Color = iColor;
                    }
                }
                else
                {
                    System.Threading.Tasks.Parallel.For(0, iPrimitiveVertexCount / 3, SM.DefaultParallelOptions, i =>
                    {
                        aPrimitiveVertices[i * 3 + 0].X = pf[i * 3 + 0].X;
                        aPrimitiveVertices[i * 3 + 0].Y = pf[i * 3 + 0].Y;
                        aPrimitiveVertices[i * 3 + 0].Color = iColor;

                        aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 1].X;
                        aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 1].Y;
                        aPrimitiveVertices[i * 3 + 1].Color = iColor;

                        aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 2].X;
                        aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 2].Y;
                        aPrimitiveVertices[i * 3 + 2].Color = iColor;
                    });
                }
            }
            else
            {
                if (iPrimitiveVertexCount < 1000)
                {
                    for (int i = 0; i + 2 < iPrimitiveVertexCount; i += 3)
                    {
                        aPrimitiveVertices[i + 0].X = pf[i + 0].X;
                        aPrimitiveVertices[i + 0].Y = pf[i + 0].Y;
                        aPrimitiveVertices[i + 0].Color = iColor;

                        aPrimitiveVertices[i + 1].X = pf[i + 2].X;
                        aPrimitiveVertices[i + 1].Y = pf[i + 2].Y;
                        aPrimitiveVertices[i + 1].Color = iColor;

                        aPrimitiveVertices[i + 2].X = pf[i + 1].X;
                        aPrimitiveVertices[i + 2].Y = pf[i + 1].Y;
                        aPrimitiveVertices[i + 2].Color = iColor;
                    }
                }
                else
                {
                    System.Threading.Tasks.Parallel.For(0, iPrimitiveVertexCount / 3, SM.DefaultParallelOptions, i =>
                    {
                        aPrimitiveVertices[i * 3 + 0].X = pf[i * 3 + 0].X;
                        aPrimitiveVertices[i * 3 + 0].Y = pf[i * 3 + 0].Y;
                        aPrimitiveVertices[i * 3 + 0].Color = iColor;

                        aPrimitiveVertices[i * 3 + 1].X = pf[i * 3 + 2].X;
                        aPrimitiveVertices[i * 3 + 1].Y = pf[i * 3 + 2].Y;
                        aPrimitiveVertices[i * 3 + 1].Color = iColor;

                        aPrimitiveVertices[i * 3 + 2].X = pf[i * 3 + 1].X;
                        aPrimitiveVertices[i * 3 + 2].Y = pf[i * 3 + 1].Y;
                        aPrimitiveVertices[i * 3 + 2].Color = iColor;
                    });
                }
            }
        }

        public override void MakeTriangleDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] pf, Int32 color, bool clockwise)
        {
            DrawData11 dd = ddRef as DrawData11;

            if (dd == null)
            {
                dd = new DrawData11(this);
                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                dd.VertexStride = 12;
                ddRef = dd;
            }

            MakeTriangleVector2ColorIntArray(ref dd.V2CI, pf, (ElvaRo.RenderingDefinitions.ColorRD)color, clockwise);

            dd.VertexCount = dd.V2CI.Length;

            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;

            dd.MarkVertexDataDirty();
        }

        /// <summary>    
        /// Makes DrawData so that it could be used to draw a List of triangles. So each 3 verteces in index range 0-2,3-5,6-8 are considered as a different triangles.
        /// Every vertex gets the given color.
        /// </summary>
        /// <param name="ddRef">DrawData instance</param>
        /// <param name="verts">Array of vertices as PointFloat</param>
        /// <param name="color">Color</param>
        public override void MakeTriangleListDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] verts, int color)
        {
            if (verts == null || verts.Length < 1) return;

            DrawData11 dd = ddRef as DrawData11;

            if (dd == null)
            {
                dd = new DrawData11(this);
                dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                dd.VertexStride = 12;
                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                ddRef = dd;
            }

            Int32 dataCount = verts.Length;

            if (dd.V2CI == null || dd.V2CI.Length != dataCount) dd.V2CI = new Vector2ColorInt[dataCount];

            // if parallel "is taken" it's important that those are written to correct indexes, otherwise some points will overwrite the others
            // Threshold was found with basic benchmark
            if (dataCount < 100000)
            {
                for (Int32 i = 0; i < dataCount; ++i)
                {
                    dd.V2CI[i].X = verts[i].X;
                    dd.V2CI[i].Y = verts[i].Y;
                    dd.V2CI[i].Color = color;
                }
            }
            else
            {
                Parallel.For(0, dataCount, SM.DefaultParallelOptions, i =>
                {
                    dd.V2CI[i].X = verts[i].X;
                    dd.V2CI[i].Y = verts[i].Y;
                    dd.V2CI[i].Color = color;
                });
            }

            dd.VertexCount = dataCount;

            dd.MarkVertexDataDirty();
        }


        public override void MakeTriangleStripDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat[] verts, int color)
        {
            if (verts == null || verts.Length < 1) return;

            DrawData11 dd = ddRef as DrawData11;

            if (dd == null)
            {
                dd = new DrawData11(this);
                dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                dd.VertexStride = 12;
                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                ddRef = dd;
            }

            Int32 dataCount = verts.Length;

            if (dd.V2CI == null || dd.V2CI.Length != dataCount) dd.V2CI = new Vector2ColorInt[dataCount];

            // if parallel "is taken" it's important that those are written to correct indexes, otherwise some points will overwrite the others
            // Threshold was found with basic benchmark
            if (dataCount < 100000)
            {
                for (Int32 i = 0; i < dataCount; ++i)
                {
                    dd.V2CI[i].X = verts[i].X;
                    dd.V2CI[i].Y = verts[i].Y;
                    dd.V2CI[i].Color = color;
                }
            }
            else
            {
                Parallel.For(0, dataCount, SM.DefaultParallelOptions, i =>
                {
                    dd.V2CI[i].X = verts[i].X;
                    dd.V2CI[i].Y = verts[i].Y;
                    dd.V2CI[i].Color = color;
                });
            }

            dd.VertexCount = dataCount;

            dd.MarkVertexDataDirty();
        }

        /// <summary>
        /// For 3D triangle Strip
        /// </summary>
        /// <param name="ddRef">Drawdata ref</param>
        /// <param name="verts">Array of points(3D)</param>
        /// <param name="color">Color of the strip</param>

        public override void MakeTriangleStripDrawData(ref DrawData ddRef, ElvaRo.RenderingDefinitions.PointFloat3D[] verts, int color)
        {
            if (verts == null || verts.Length < 1) return;

            DrawData11 dd = ddRef as DrawData11;

            if (dd == null)
            {
                dd = new DrawData11(this);
                dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                dd.VertexStride = 16;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                ddRef = dd;
            }

            Int32 dataCount = verts.Length;

            if (dd.V3CI == null || dd.V3CI.Length != dataCount) dd.V3CI = new Vector3ColorInt[dataCount];

            // if parallel "is taken" it's important that those are written to correct indexes, otherwise some points will overwrite the others
            // Threshold was found with basic benchmark
            if (dataCount < 100000)
            {
                for (Int32 i = 0; i < dataCount; ++i)
                {
                    dd.V3CI[i].Position.X = verts[i].X;
                    dd.V3CI[i].Position.Y = verts[i].Y;
                    dd.V3CI[i].Position.Z = verts[i].Z;
                    dd.V3CI[i].Color = color;
                }
            }
            else
            {
                Parallel.For(0, dataCount, SM.DefaultParallelOptions, i =>
                {
                    dd.V3CI[i].Position.X = verts[i].X;
                    dd.V3CI[i].Position.Y = verts[i].Y;
                    dd.V3CI[i].Position.Z = verts[i].Z;
                    dd.V3CI[i].Color = color;
                });
            }

            dd.VertexCount = dataCount;

            dd.MarkVertexDataDirty();
        }

        /// <summary>
        /// Makes a 3D DrawData based on arrays of cell vertices (4 vertices per cell) and wall vertices (4 verteces per cell, ie Vertices of the wall)
        /// </summary>
        /// <param name="aRegularVerts">Vertices of the cells</param>
        /// <param name="aGridWallVerts">Vertices of the gridwall (cell-based)</param>
        public override ElvaRo.RenderingEngine.DrawData MakeWallDrawDataFromTriangleList(ElvaRo.RenderingDefinitions.PointFloat3DNormal[] aRegularVerts, ElvaRo.RenderingDefinitions.PointFloat3DNormal[] aGridWallVerts)
        {
            CalculateNormalsForNonIndexedTrianglesForPointFloat3D(aRegularVerts, true, true);

            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;

            int iRegularVertexCount = aRegularVerts.Length;
            int iWallVertexCount = 0;

            if (aGridWallVerts != null)
            {
                iWallVertexCount = aGridWallVerts.Length;
            }

            dd.V3NCI = new Vector3Normal3ColorInt[iRegularVertexCount + iWallVertexCount];

            Parallel.For(0, iRegularVertexCount, SM.DefaultParallelOptions, i =>
            {
                int iDataIndex = i;
                dd.V3NCI[iDataIndex].Position.X = aRegularVerts[i].X;
                dd.V3NCI[iDataIndex].Position.Y = aRegularVerts[i].Y; 
                dd.V3NCI[iDataIndex].Position.Z = aRegularVerts[i].Z;
                dd.V3NCI[iDataIndex].Normal.X = aRegularVerts[i].NX;
                dd.V3NCI[iDataIndex].Normal.Y = aRegularVerts[i].NY;
                dd.V3NCI[iDataIndex].Normal.Z = aRegularVerts[i].NZ;
                dd.V3NCI[iDataIndex].Color = aRegularVerts[i].Color;
            });

            int iVertexStartIndex = iRegularVertexCount;
            Parallel.For(0, iWallVertexCount, SM.DefaultParallelOptions, i =>
            {
                int iDataIndex = iVertexStartIndex + i;
                dd.V3NCI[iDataIndex].Position.X = aGridWallVerts[i].X;
                dd.V3NCI[iDataIndex].Position.Y = aGridWallVerts[i].Y;
                dd.V3NCI[iDataIndex].Position.Z = aGridWallVerts[i].Z;
                dd.V3NCI[iDataIndex].Normal.X = aGridWallVerts[i].NX;
                dd.V3NCI[iDataIndex].Normal.Y = aGridWallVerts[i].NY;
                dd.V3NCI[iDataIndex].Normal.Z = aGridWallVerts[i].NZ;
                dd.V3NCI[iDataIndex].Color = aGridWallVerts[i].Color;
            });

            dd.VertexCount = iRegularVertexCount + iWallVertexCount;
            dd.VertexStride = 28;

            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;

            return dd;
        }

        public override void PanDrawData(ElvaRo.RenderingEngine.DrawData dd, float panX, float panY)
        {
            DrawData11 ddLocal = dd as DrawData11;

            if (ddLocal == null) return;
            ddLocal.MarkVertexDataDirty();

            if (ddLocal.TV2 != null)
            {
                int count = ddLocal.TV2.Length;

                TextureVector2[] currentList = ddLocal.TV2;
                TextureVector2[] newList = new TextureVector2[count];

                for (int i = 0; i < count; i++)
                {
                    newList[i] = currentList[i];
                    newList[i].X = currentList[i].X + panX;
                    newList[i].Y = currentList[i].Y + panY;
                }

                ddLocal.TV2 = newList;
            }
            else if (ddLocal.V2CI != null)
            {
                int count = ddLocal.V2CI.Length;

                Vector2ColorInt[] currentList = ddLocal.V2CI;
                Vector2ColorInt[] newList = new Vector2ColorInt[count];

                for (int i = 0; i < count; i++)
                {
                    newList[i].X = currentList[i].X + panX;
                    newList[i].Y = currentList[i].Y + panY;
                    newList[i].Color = currentList[i].Color;
                }

                ddLocal.V2CI = newList;
            }
            else throw new Exception("Trying to pan 3D/4D vector");
        }

        public override void PrepareFor3D(bool flatShading)
        {
            SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);

            m_bPMSet = false;
            m_bVMSet = false;

            m_worldMatrix = SharpDX.Matrix.Identity;
            m_bMaterialEnabled = false;

            m_i3DClipPlaneMask = 0;

            Initialize3DBufferPerObject();

        }

		public override void PrepareRenderTargetSurfaceForSave(int width, int height)
		{
			m_bSizeChanged = (m_iBackBufferW != width) || (m_iBackBufferH != height);
			m_iBackBufferW = width;
			m_iBackBufferH = height;
			// sizechanged can only be true in this case, when platform is not WPF
			// It is required to make sure that a new RenderTarget image matching the correct size is created in this case -> set flag
			if (m_bIsWPFControl) m_bUseSaveSurface = true;
			if (m_bSizeChanged)
			{
				DisposeItem(ref m_renderView);
				DisposeItem(ref m_stencilView);
				DisposeItem(ref m_stencilTexture);
			}
		}

		public override void EndRenderingForSave(int width, int height)
		{
			m_bSizeChanged = (m_iBackBufferW != width) || (m_iBackBufferH != height);
			m_iBackBufferW = width;
			m_iBackBufferH = height;

			if (m_bIsWPFControl)
			{
				m_bUseSaveSurface = false;
				m_TextureUVContainer.DisposeItem(ref m_iSaveSurfaceId);
				DisposeItem(ref m_saveBuffer);

				m_iRenderTarget = m_iRenderTargetBeforeSave;
				m_renderTarget = (TextureUV)m_TextureUVContainer.GetItem(m_iRenderTarget);
				m_iRenderTargetBeforeSave = -1;

			}


			// Size change disposes the views so that they are re-created
			if (m_bSizeChanged)
			{
				DisposeItem(ref m_renderView);
				DisposeItem(ref m_stencilView);
				DisposeItem(ref m_stencilTexture);
			}
		}



        /// <summary>
        /// Builds the wireframe or dots of a surface.
        /// All the verteces are predetermined and filled in directly into the vertex arrays.
        /// </summary>
        public override DrawData RebuildWireframeInner(IntensityRenderingPoint[][] renderingPoints,
								int iVertexCols, int iVertexRows,
								SurfaceWireframeType wireframeType,
								ElvaRo.RenderingDefinitions.ColorRD lineColor,
								float width,
								LinePattern linePattern,
								int linePatternScale,
								LineAntialias lineAA)
        {
            bool bWhithColor = (wireframeType == SurfaceWireframeType.WireframeSourcePointColored || wireframeType == SurfaceWireframeType.DotsSourcePointColored);


            DrawData aDrawData = null;
            int iLineColor = lineColor.ToArgb();
            
            switch (wireframeType)
            {
                case SurfaceWireframeType.Wireframe:
                case SurfaceWireframeType.WireframePalettedByValue:
                case SurfaceWireframeType.WireframeSourcePointColored:
                    if (width > 1f || linePattern != LinePattern.Solid)
                    {
                        int RetRectCount = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                        PointFloat[] a2pLines = new PointFloat[RetRectCount * 2];


                        int VertexIndex = 0;
                        for (int iRow = 0; iRow < iVertexRows; iRow++)
                        {
                            for (int iCol = 1; iCol < iVertexCols; iCol++)
                            {
                                a2pLines[VertexIndex].X = renderingPoints[iCol - 1][iRow].X;
                                a2pLines[VertexIndex].Y = renderingPoints[iCol - 1][iRow].Y;

                                a2pLines[VertexIndex + 1].X = renderingPoints[iCol][iRow].X;
                                a2pLines[VertexIndex + 1].Y = renderingPoints[iCol][iRow].Y;

                                VertexIndex += 2;
                            }
                        }
                        // Then the lines in the other direction, 2 vertices for every line
                        for (int iCol = 0; iCol < iVertexCols; iCol++)
                        {
                            for (int iRow = 1; iRow < iVertexRows; iRow++)
                            {
                                a2pLines[VertexIndex].X = renderingPoints[iCol][iRow - 1].X;
                                a2pLines[VertexIndex].Y = renderingPoints[iCol][iRow - 1].Y;

                                a2pLines[VertexIndex + 1].X = renderingPoints[iCol][iRow].X;
                                a2pLines[VertexIndex + 1].Y = renderingPoints[iCol][iRow].Y;

                                VertexIndex += 2;
                            }
                        }

                        aDrawData = MakeLineDrawData(a2pLines, 
                            true, 
                            width, 
                            linePattern, 
                            linePatternScale, 
                            lineAA, 
                            iLineColor, 
                            LineJointMitering.Mitered, 
                            false,
                            false,
                            false);

                        break;
                    }
                    else
                    {


						if (wireframeType == SurfaceWireframeType.WireframePalettedByValue)
                        {
                            DrawData11 dd = new DrawData11(this);

                            dd.PrimitiveTopology = PrimitiveTopology.LineList;
                            int RetRectCount = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                            TextureVector2[] texVerts = new TextureVector2[RetRectCount * 2];


                            int VertexIndex = 0;
                            for (int iRow = 0; iRow < iVertexRows; iRow++)
                            {
                                for (int iCol = 1; iCol < iVertexCols; iCol++)
                                {
                                    texVerts[VertexIndex].X = renderingPoints[iCol - 1][iRow].X;
                                    texVerts[VertexIndex].Y = renderingPoints[iCol - 1][iRow].Y;
                                    // value will be between 0..1
                                    texVerts[VertexIndex].tex.Y = renderingPoints[iCol - 1][iRow].Value;

                                    texVerts[VertexIndex + 1].X = renderingPoints[iCol][iRow].X;
                                    texVerts[VertexIndex + 1].Y = renderingPoints[iCol][iRow].Y;
                                    texVerts[VertexIndex + 1].tex.Y = renderingPoints[iCol][iRow].Value;

                                    VertexIndex += 2;
                                }
                            }

                            for (int iCol = 0; iCol < iVertexCols; iCol++)
                            {
                                for (int iRow = 1; iRow < iVertexRows; iRow++)
                                {
                                    texVerts[VertexIndex].X = renderingPoints[iCol][iRow - 1].X;
                                    texVerts[VertexIndex].Y = renderingPoints[iCol][iRow - 1].Y;
                                    texVerts[VertexIndex].tex.Y = renderingPoints[iCol][iRow - 1].Value;

                                    texVerts[VertexIndex + 1].X = renderingPoints[iCol][iRow].X;
                                    texVerts[VertexIndex + 1].Y = renderingPoints[iCol][iRow].Y;
                                    texVerts[VertexIndex + 1].tex.Y = renderingPoints[iCol][iRow].Value;

                                    VertexIndex += 2;
                                }
                            }

                            dd.TV2 = texVerts;
                            dd.VertexCount = texVerts.Length;
                            dd.VertexStride = 24;

                            dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

                            aDrawData = dd;
                        }
                        else
                        {
                            int RetRectCount = iVertexRows * (iVertexCols - 1) + iVertexCols * (iVertexRows - 1);
                            PointFloat[] a3Pt = new PointFloat[RetRectCount * 2];
                            int[] a3iPt = new int[RetRectCount * 2];

                            int VertexIndex = 0;
                            for (int iRow = 0; iRow < iVertexRows; iRow++)
                            {
                                for (int iCol = 1; iCol < iVertexCols; iCol++)
                                {
                                    a3Pt[VertexIndex].X = renderingPoints[iCol - 1][iRow].X;
                                    a3Pt[VertexIndex].Y = renderingPoints[iCol - 1][iRow].Y;
                                    if (bWhithColor) { a3iPt[VertexIndex] = renderingPoints[iCol - 1][iRow].Color; }
                                    else a3iPt[VertexIndex] = iLineColor;

                                    a3Pt[VertexIndex + 1].X = renderingPoints[iCol][iRow].X;
                                    a3Pt[VertexIndex + 1].Y = renderingPoints[iCol][iRow].Y;
                                    if (bWhithColor) a3iPt[VertexIndex + 1] = renderingPoints[iCol][iRow].Color;
                                    else a3iPt[VertexIndex + 1] = iLineColor;

                                    VertexIndex += 2;
                                }
                            }

                            for (int iCol = 0; iCol < iVertexCols; iCol++)
                            {
                                for (int iRow = 1; iRow < iVertexRows; iRow++)
                                {
                                    a3Pt[VertexIndex].X = renderingPoints[iCol][iRow - 1].X;
                                    a3Pt[VertexIndex].Y = renderingPoints[iCol][iRow - 1].Y;
                                    if (bWhithColor) a3iPt[VertexIndex] = renderingPoints[iCol][iRow - 1].Color; else a3iPt[VertexIndex] = iLineColor;

                                    a3Pt[VertexIndex + 1].X = renderingPoints[iCol][iRow].X;
                                    a3Pt[VertexIndex + 1].Y = renderingPoints[iCol][iRow].Y;
                                    if (bWhithColor) a3iPt[VertexIndex + 1] = renderingPoints[iCol][iRow].Color; else a3iPt[VertexIndex + 1] = iLineColor;

                                    VertexIndex += 2;
                                }
                            }

                            MakeLineDrawData(LineDrawDataType.Undefined, ref aDrawData, a3Pt, true, 1f, LinePattern.Solid, 1, LineAntialias.None, iLineColor, LineJointMitering.Mitered, true, false, a3iPt, false);

                        }
                    }
                    break;
            }


            switch (wireframeType)
            {
                case SurfaceWireframeType.Dots:
                case SurfaceWireframeType.DotsPaletted:
                case SurfaceWireframeType.DotsSourcePointColored:
					if (wireframeType == SurfaceWireframeType.DotsPaletted)
					{
						DrawData11 dd = new DrawData11(this);

						dd.PrimitiveTopology = PrimitiveTopology.PointList;
						int RetRectCount = iVertexRows * iVertexCols;
						TextureVector2[] texVerts = new TextureVector2[RetRectCount];


						for (int i = 0, iRow = 0; iRow < iVertexRows; iRow++)
						{
							for (int iCol = 0; iCol < iVertexCols; iCol++)
							{
								texVerts[i].X = renderingPoints[iCol][iRow].X;
								texVerts[i].Y = renderingPoints[iCol][iRow].Y;
								texVerts[i].tex.Y = renderingPoints[iCol][iRow].Value;

								i++;
							}
						}

						dd.TV2 = texVerts;
						dd.VertexCount = texVerts.Length;
						dd.VertexStride = 24;

						dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

						aDrawData = dd;
					}
					else
					{
						int LineColor3 = iLineColor;

						DrawData11 dd = new DrawData11(this);

						dd.PrimitiveTopology = PrimitiveTopology.PointList;
						int RetRectCount = iVertexRows * iVertexCols;
						TextureVector2[] texVerts = new TextureVector2[RetRectCount];

						int i = 0;
						for (int iRow = 0; iRow < iVertexRows; iRow++)
						{
							for (int iCol = 0; iCol < iVertexCols; iCol++)
							{
								texVerts[i].X = renderingPoints[iCol][iRow].X;
								texVerts[i].Y = renderingPoints[iCol][iRow].Y;

								if (bWhithColor) { texVerts[i].Color = renderingPoints[iCol][iRow].Color; } else { texVerts[i].Color = LineColor3; }

								i++;
							}
						}

						dd.TV2 = texVerts;
						dd.VertexCount = texVerts.Length;
						dd.VertexStride = 24;

						dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

						UpdateVertexBuffer(ref dd, false);

						aDrawData = dd;
					}       
                    break;
            }
            return aDrawData;
        }

        public override void RecreateGraphicsDevice(int iWidth, int iHeight, bool isXP)
        {
		}

		public override ElvaRo.RenderingDefinitions.PointFloat[] RemoveSubsequentDuplicatePoints(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            return RemoveSubsequentDuplicatePointsInner(points);
        }

		/// <summary>
		/// Re-creates the size dependent device resources
		/// </summary>
		/// <param name="width">New back buffer width</param>
		/// <param name="height">New back buffer height</param>
		/// <returns>False if there is no device or the device has been removed</returns>
		public override bool ResetDevice(int width, int height, bool isXP)
		{
			if (m_device == null) return false;

			if (m_device.DeviceRemovedReason.Failure)
			{
				return false;
			}
			else
			{
				m_bSizeChanged = true;

				m_context.Flush();

				{
					m_iBackBufferW = width;
					m_iBackBufferH = height;
					DisposeItem(ref m_surfaceD9Wpf);		
					DisposeItem(ref m_tex2DHWNoMSWpf);
					DisposeItem(ref m_tex2DWarpNoMSWpf);

					PreResizeD2D();

					DisposeItem(ref m_auxBuffer);
					DisposeItem(ref m_saveBuffer);
					DisposeItem(ref m_renderView);
					DisposeItem(ref m_stencilView);
					DisposeItem(ref m_stencilTexture);

					if (m_iRenderTarget >= 0) m_TextureUVContainer.DisposeItem(ref m_iRenderTarget);
					if (0 <= m_iSaveSurfaceId)
					{
						m_TextureUVContainer.DisposeItem(ref m_iSaveSurfaceId);
                    }
					if (m_renderTarget != null)
					{
						TextureUVBase v = m_TextureUVContainer.GetItem(m_renderTarget.ID);
						if (v != null)
						{
							if (!m_renderTarget.IsDisposed)
							{
								this.EmitEngineMessage(WPF.Charting.MessageSeverity.RecoverableError, WPF.Charting.EngineMessageType.ResourceHandlingError, "Renderging target not released", "A reference to the texture used as rendering target was left alive. This should not result in memory leak, but might cause graphical glitches or in worst case access violation exceptions.", this, m_renderTarget, DateTime.Now);
								m_TextureUVContainer.DisposeItem(ref m_renderTarget.ID);
							}
						}
						DisposeItem(ref m_renderTarget);
					}
					m_iRenderTarget = -1;

					DisposeItem(ref m_backBuffer);

					if (!m_bHeadless)
					{ 
					m_swapChain.ResizeBuffers(0, m_iBackBufferW, m_iBackBufferH, SharpDX.DXGI.Format.Unknown, SharpDX.DXGI.SwapChainFlags.AllowModeSwitch);
					}

					SetRenderTarget(CreateBackBuffer(m_iBackBufferW, m_iBackBufferH));
					m_backBuffer.DebugName += "|Backbuffer@ResetDevice()@RenderEngine11.cs";
					m_backBuffer.Tag = m_backBuffer.DebugName;

					m_bSizeChanged = false;
					if (m_device.DeviceRemovedReason.Failure)
					{
						throw new ElvaRo.RenderingEngine.RenderEngineException("Rendering device error occured on resize.", m_device.DeviceRemovedReason.Code);
					}
					if (!((m_stencilTexture != null) && (m_iBackBufferW == m_stencilTexture.Description.Width) && (m_iBackBufferH == m_stencilTexture.Description.Height)))
						CreateDepthStencilView();

					if (m_device.DeviceRemovedReason.Failure)
					{
						return false;
					}
					else return true;

				}
			}
		}

        public override bool ReusingAATextureAsRenderTargetSupported()
        {
			return m_bReusingAATextureAsRenderTargetSupported;
        }

        public override void SetPrimitiveVerticesPalettedByValue(bool v)
        {
        }

        public override void SetAntiAliasFactor(ref uint factor)
        {
            if (m_uiAntiAliasFactor == factor) return;

            m_uiAntiAliasFactor = factor;
            Initialize(m_parentControl, GenInitSettings());

            factor = m_uiAntiAliasFactor;
        }

        private ElvaRo.RenderingDefinitions.EngineInitSettings GenInitSettings()
        {
			EngineInitSettings ret = new EngineInitSettings()
			{
				antiAliasFactor = m_uiAntiAliasFactor,
				D2DEnabled = m_bD2DEnabled,
				designMode = m_bDesignMode,
				deviceType = m_bHardwareDevice ? RenderingDefinitions.DeviceType.Hardware : RenderingDefinitions.DeviceType.Software,
				DpiAware = m_bDpiAware,
				fontQuality = m_fontsQuality,
				forceDeviceCreateOnResize = m_bForceRecreateDeviceOnResize,
				gpuPreference = m_gpuPrefence,
				HeadlessMode = m_bInHeadlessMode,
				sizeDPIFactor = m_sizeDpiFactor,
				waitForVSync = m_bVSync,
				wpfControl = m_bIsWPFControl,
			};
			return ret;
        }
    }
}
