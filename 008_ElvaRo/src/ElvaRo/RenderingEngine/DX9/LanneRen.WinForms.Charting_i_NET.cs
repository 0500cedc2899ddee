/*
 * Builds Direct3D 11 vertex data for chart parts and manages the GPU buffers and textures behind
 * them. The geometry methods take the caller's VertexDBase by ref and follow the same pattern:
 * reuse it if it is already a VertexD3DArray, otherwise create one and write it back. They then
 * fill its vertex arrays and hand it to InitializeBufferContents, UpdateVertexArray, Cylinder or
 * MergeVertexBases to build GPU data. SetPatternStage and SetVertexForm choose a shader and vertex
 * form from whichever vertex array is populated. UpdateBuffer, WriteBuffer and
 * UpdateBackgroundImageBuffer go through fcwax to map, write and unmap resources, and create new
 * resources on fcwbx when the size changes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine.DX9
{
    internal partial class DX9Engine : RenderingEngineBase, IRenderingEngine
    {
        /// <summary>
        /// Turns each point array in metaRenderInfo into bar edges, shifted by
        /// crossPrimitiveZeroPtOffset. A scale of 1 or less gives plain line segments; a larger
        /// scale gives one solid Cylinder per array, merged into a single base. The result replaces
        /// vertexBase through the ref parameter. The line path does not dispose the previous base;
        /// it reuses it when it is already a VertexD3DArray.
        /// </summary>
        public override void AddCylinderToBar(ref VertexDBase vertexBase, int barWidth, List<Vector3[]> metaRenderInfo, int cylinderColor, double cylinderWidthScaleF, Vector3 crossPrimitiveZeroPtOffset, double cylinderWidth = 0)
        {

            // Line path: vertices go straight into a LineList, two per segment, with one colour
            // for all of them.
            if (cylinderWidthScaleF <= 1)
            {
                VertexD3DArray info = null;
                // An existing VertexD3DArray is refilled in place. Any other type is replaced by a
                // new array, which is written back to the caller.
                if (vertexBase is VertexD3DArray)
                {
                    info = vertexBase as VertexD3DArray;                    
                }
                else
                {
                    info = new VertexD3DArray(this);
                    vertexBase = info;
                }
                         
                info.PrimType = PrimitiveTopology.LineList;
                // The array holds barWidth * 2 vertices, so all arrays together may add at most
                // barWidth segments. An array of n points adds n - 1 segments, so three arrays of
                // 4 points need barWidth of at least 9.
                info.Count = barWidth * 2;
                info.Stride = 12;
                info.Shader = VertexD3DArray.ShaderType.VERTEX3D;
                info.ColorForAll = cylinderColor;                
                info.Vertices = new Vector3[info.Count];
                int index = 0;
                foreach (Vector3[] vetrs in metaRenderInfo)
                {
                    // An array with fewer than two points gives len of 0 or less and adds nothing.
                    int len = vetrs.Length - 1;
                    if (len > 0)
                    {
                        // i moves forward once per pass while two vertices are written, points i
                        // and i + 1. So the segments chain: for points P0, P1, P2 the output is
                        // P0-P1, P1-P2.
                        for (int i = 0; i < len;)
                        {
                            info.Vertices[index].X =  (vetrs[i].X + crossPrimitiveZeroPtOffset.X) ;
                            info.Vertices[index].Y = (vetrs[i].Y + crossPrimitiveZeroPtOffset.Y);
                            info.Vertices[index++].Z = (vetrs[i++].Z + crossPrimitiveZeroPtOffset.Z);

                            info.Vertices[index].X = (vetrs[i].X + crossPrimitiveZeroPtOffset.X);
                            info.Vertices[index].Y = (vetrs[i].Y + crossPrimitiveZeroPtOffset.Y);
                            info.Vertices[index++].Z = (vetrs[i].Z + crossPrimitiveZeroPtOffset.Z);
                        }
                    }
                }
            }
            else
            {
                // Cylinder path: one Cylinder per point array, using cylinderWidth as its width
                // and the integer colour cast to ColorRD.
                VertexDBase[] barVerticies = new VertexDBase[metaRenderInfo.Count];
                int index = 0;
                foreach (Vector3[] sidePts in metaRenderInfo)
                {                    
                    barVerticies[index] = Cylinder(sidePts, false, (float)cylinderWidth, CylinderType.Shared, LinePattern.Solid, 1, MaterialColorType.ColorWithSolid, (ColorRD)cylinderColor, MaterialBrightnessType.None);
                    index++;
                }

                // The old base is disposed before the merged result takes its place in the ref
                // parameter.
                VertexDBase.DisposeVertexDBase(ref vertexBase);
                vertexBase = (VertexD3DArray)MergeVertexBases(new List<VertexDBase>(barVerticies), false, true, true);
            }

            return;
        }

        /// <summary>
        /// Builds a triangle surface as a strip of quads between two paired point sets,
        /// originalSurfacesArray and normalizedSurfacesArray. For each z row it walks xCount cells
        /// across x. It can also build a wireframe, either as tubes or as coloured lines, into
        /// wireFrameVertexBase. topVertexBase is set to the same object as surfaceVertexBase. The
        /// arrays must have xCount + 1 entries along x and zCount along z, because each cell reads
        /// columns xIndex and xIndex + 1.
        /// </summary>
        public override void Setup3DMaterialSurface(ref VertexDBase surfaceVertexBase,
                                                    ref VertexDBase topVertexBase,
                                                    ref VertexDBase wireFrameVertexBase,
                                                    BarsRenderMode barsRenderMode,
                                                    VertexShadingMode shadingMode,
                                                    bool renderWireFrame,
                                                    bool wireFrameVertexColors,
                                                    int wireFrameColor,
                                                    float wireFrameWidth,
                                                    LinePattern wireFramePattern,
                                                    int patternScale,
                                                    Vector3 wireFrameOffset,
                                                    CylinderType wireFrameType,
                                                    int xCount,
                                                    int zCount,
                                                    ref Vector3[][] originalSurfacesArray,
                                                    ref Vector3[][] normalizedSurfacesArray,
                                                    ref PointDouble3DColored[,] valueMetaData,
                                                    double yVal,
                                                    ColorRD baseColor,
                                                    bool smoothShading,
                                                    bool skipNormalCalculation,
                                                    ref object attributeArray1,
                                                    ref object attributeArray2,
                                                    ref RenderingOutputData renderInfo)
        {
            // Room is reserved for xCount * 6 vertices per row, matching the six the loop writes
            // per cell for xCount cells. For xCount 3 and zCount 2, that is 18 slots per row and
            // 36 in all.
            int internalVertexCount = xCount * 6;
            int surfaceVertexCount = zCount * internalVertexCount;

            // An existing VertexD3DArray is reused. A new one is created as a TriangleList; a
            // reused one keeps whatever PrimType it already had.
            VertexD3DArray vertexBase = null;
            if (surfaceVertexBase is VertexD3DArray)
            {
                vertexBase = surfaceVertexBase as VertexD3DArray;
            }
            else
            {
                vertexBase = new VertexD3DArray(this);
                vertexBase.PrimType = PrimitiveTopology.TriangleList;
                surfaceVertexBase = vertexBase;
            } 

            // The vertex array is reallocated only when its length changes. Otherwise the existing
            // array is overwritten in place, and Count keeps its earlier value.
            if (vertexBase.NormalVertices == null || surfaceVertexCount != vertexBase.NormalVertices.Length)
            {
                vertexBase.NormalVertices = new VertexPositionNormalColor[surfaceVertexCount];
                vertexBase.Count = surfaceVertexCount;
                surfaceVertexBase = vertexBase;
            }            

            // 28 bytes fits a position (12 bytes), a normal (12) and a packed colour (4).
            vertexBase.Stride = 28;
            vertexBase.Shader = VertexD3DArray.ShaderType.POSITION_NORMAL_COLOR;
            topVertexBase = surfaceVertexBase;

            int index = 0;
            PointDouble3DColored aPoint, bPoint;
            Vector3 originalLeft = new Vector3();
            Vector3 originalRight = new Vector3();
            Vector3 normalizedLeft = new Vector3();
            Vector3 normalizedRight = new Vector3();

            int baseColorInt = baseColor.ToArgb();

            int usedColor1 = 0;
            int usedColor2 = 0;

            // In PerPointColor mode each vertex takes its data point's Color. In any other mode
            // every vertex gets baseColor.
            bool materialType = barsRenderMode == BarsRenderMode.PerPointColor;

            bool shaddedVertices = shadingMode == VertexShadingMode.PerVertex;

            // alphas holds each vertex's data-point colour for the line wireframe. It is filled
            // only in PerVertex shading mode and stays zero otherwise.
            int[] alphas = new int[surfaceVertexCount];

            int vertexAlpha1 = 0;
            int vertexAlpha2 = 0;
            for (int zIndex = 0; zIndex < zCount; zIndex++)
            {
                for (int xIndex = 0; xIndex < xCount; xIndex++)
                {
                    // The first cell of a row loads its left edge from the data. Later cells reuse
                    // the previous cell's right edge, so each column is read once per row.
                    if (xIndex == 0)
                    {
                        aPoint = valueMetaData[xIndex, zIndex];
                        normalizedLeft = normalizedSurfacesArray[xIndex][zIndex];
                        originalLeft = originalSurfacesArray[xIndex][zIndex];
                        vertexAlpha1 = aPoint.Color;
                        if (materialType)
                        {
                            usedColor1 = vertexAlpha1;
                        }
                        else
                        {
                            usedColor1 = baseColorInt;
                        }
                    }
                    else
                    {
                        originalLeft = originalRight;
                        normalizedLeft = normalizedRight;
                        vertexAlpha1 = vertexAlpha2;
                        if (materialType)
                        {
                            usedColor1 = usedColor2;
                        }
                        else
                        {
                            usedColor1 = baseColorInt;
                        }
                    }

                    // The right edge reads index xIndex + 1, which is why the inputs need one more
                    // column than xCount.
                    bPoint = valueMetaData[xIndex + 1, zIndex];
                    normalizedRight = normalizedSurfacesArray[xIndex + 1][zIndex];
                    originalRight = originalSurfacesArray[xIndex + 1][zIndex];
                    vertexAlpha2 = bPoint.Color;
                    if (materialType)
                    {
                        usedColor2 = vertexAlpha2;
                    }
                    else
                    {
                        usedColor2 = baseColorInt;
                    }

                    // Six vertices per cell make two triangles, (normalizedLeft, originalLeft,
                    // normalizedRight) and (normalizedRight, originalLeft, originalRight). These
                    // six slot positions are what the wireframe's index tables below refer to.
                    vertexBase.NormalVertices[index].Color = usedColor1;
                    if (shaddedVertices)
                    {
                        alphas[index] = vertexAlpha1;
                    }
                    vertexBase.NormalVertices[index++].Position = normalizedLeft;

                    vertexBase.NormalVertices[index].Color = usedColor1;
                    if (shaddedVertices)
                    {
                        alphas[index] = vertexAlpha1;
                    }
                    vertexBase.NormalVertices[index++].Position = originalLeft;

                    vertexBase.NormalVertices[index].Color = usedColor2;
                    if (shaddedVertices)
                    {
                        alphas[index] = vertexAlpha2;
                    }
                    vertexBase.NormalVertices[index++].Position = normalizedRight;

                    vertexBase.NormalVertices[index].Color = usedColor2;
                    if (shaddedVertices)
                    {
                        alphas[index] = vertexAlpha2;
                    }
                    vertexBase.NormalVertices[index++].Position = normalizedRight;

                    vertexBase.NormalVertices[index].Color = usedColor1;
                    if (shaddedVertices)
                    {
                        alphas[index] = vertexAlpha1;
                    }
                    vertexBase.NormalVertices[index++].Position = originalLeft;

                    vertexBase.NormalVertices[index].Color = usedColor2;
                    if (shaddedVertices)
                    {
                        alphas[index] = vertexAlpha2;
                    }
                    vertexBase.NormalVertices[index++].Position = originalRight;
                }
            }

            // Normals are computed over the whole array after every position is written. The last
            // argument tells ComputeVertexNormals whether the data is a TriangleList, which it is
            // unless a reused array has another topology.
            if (!skipNormalCalculation)
            {
                ComputeVertexNormals<VertexPositionNormalColor>(vertexBase.NormalVertices, smoothShading, vertexBase.PrimType == PrimitiveTopology.TriangleList);
            }

            if (renderWireFrame)
            {
                VertexDBase.ReleaseContents(wireFrameVertexBase);
                VertexD3DArray wireArray = null;
                // The offsets point into a cell's six vertices: 0 is normalizedLeft, 1 and 4 are
                // originalLeft, 2 and 3 are normalizedRight, and 5 is originalRight. The start
                // pair 0,1 draws a row's left end edge once. The segment list gives the top edge
                // 0-2, the bottom edge 4-5 and the right end edge 5-3.
                int[] startOrder = { 0, 1 };
                int[] segmentOrder = { 0, 2, 4, 5, 5, 3 };

                // Tube path: one Cylinder per cell, drawn in baseColor with emissive brightness,
                // and all of them merged into one base.
                if (wireFrameType != CylinderType.Line)
                {
                    List<VertexDBase> tubes = new List<VertexDBase>();
                    for (int row = 0; row < zCount; row++)
                    {
                        int rowStart = row * internalVertexCount;
                        for (int v = rowStart; v < rowStart + internalVertexCount; v += 6)
                        {
                            bool firstSegment = v == rowStart;
                            // The first cell of a row also carries the left end edge, so it has 8
                            // points; every other cell has 6.
                            Vector3[] tubePoints = new Vector3[firstSegment ? 8 : 6];
                            int p = 0;
                            if (firstSegment)
                            {
                                foreach (int k in startOrder)
                                {
                                    tubePoints[p++] = vertexBase.NormalVertices[v + k].Position + wireFrameOffset;
                                }
                            }
                            foreach (int k in segmentOrder)
                            {
                                tubePoints[p++] = vertexBase.NormalVertices[v + k].Position + wireFrameOffset;
                            }

                            tubes.Add(Cylinder(tubePoints, true, wireFrameWidth, wireFrameType, wireFramePattern, patternScale, MaterialColorType.ColorWithWireframe, baseColor, MaterialBrightnessType.Emissive));
                        }
                    }
                    wireArray = (VertexD3DArray)MergeVertexBases(tubes, false, true, true);
                }
                else
                {
                    // Line path: every cell's points go into one array with a colour per point,
                    // and a single line Cylinder is built from it. Points are written in the same
                    // pair order as the tube path.
                    int pointCount = zCount * (internalVertexCount * 3 + 1) * 2;
                    Vector3[] linePoints = new Vector3[pointCount];
                    ColorRD[] lineColors = new ColorRD[pointCount];
                    ColorRD wireColor = (ColorRD)wireFrameColor;
                    int p = 0;
                    for (int row = 0; row < zCount; row++)
                    {
                        int rowStart = row * internalVertexCount;
                        for (int v = rowStart; v < rowStart + internalVertexCount; v += 6)
                        {
                            if (v == rowStart)
                            {
                                foreach (int k in startOrder)
                                {
                                    linePoints[p] = vertexBase.NormalVertices[v + k].Position + wireFrameOffset;
                                    // With wireFrameVertexColors set, each line point takes the
                                    // stored data colour of its surface vertex. Otherwise all
                                    // points use wireFrameColor.
                                    lineColors[p] = wireFrameVertexColors ? (ColorRD)alphas[v + k] : wireColor;
                                    p++;
                                }
                            }
                            foreach (int k in segmentOrder)
                            {
                                linePoints[p] = vertexBase.NormalVertices[v + k].Position + wireFrameOffset;
                                lineColors[p] = wireFrameVertexColors ? (ColorRD)alphas[v + k] : wireColor;
                                p++;
                            }
                        }
                    }
                    wireArray = (VertexD3DArray)Cylinder(linePoints, true, wireFrameWidth, CylinderType.Line, wireFramePattern, patternScale, MaterialColorType.ColorWithWireframe, lineColors, MaterialBrightnessType.Emissive);
                }

                // Count is taken from the first vertex array the result fills, checked in the
                // order normal, colour, then plain vertices.
                if (wireArray.NormalVertices != null)
                {
                    wireArray.Count = wireArray.NormalVertices.Length;
                }
                else if (wireArray.ColorVertices != null)
                {
                    wireArray.Count = wireArray.ColorVertices.Length;
                }
                else if (wireArray.Vertices != null)
                {
                    wireArray.Count = wireArray.Vertices.Length;
                }
                wireFrameVertexBase = wireArray;
            }
        }

        /// <summary>
        /// Rebuilds a rectangle as a filled triangle surface plus a wire outline, reusing the two
        /// caller bases when they are already VertexD3DArray. The geometry comes from one of three
        /// builders chosen by lineDrawingOrder. The surface is uploaded first, then the wire
        /// points, with either a line pattern or a solid colour.
        /// </summary>
        public override void AddWireRectangleToMain(ref VertexDBase surfaceBase, 
                                                    ref VertexDBase wireFrameBase, 
                                                    RectangleFigure rectangle, 
                                                    bool horizontal, 
                                                    Vector3 startPoint,
                                                    Vector3 endPoint,
                                                    int surfaceColor,
                                                    LinePattern linePattern, 
                                                    int patternScale, 
                                                    MaterialColorType materialType, 
                                                    int lineColor, 
                                                    LineDrawingOrderModification lineDrawingOrder)
        {
            // A reused surface array is cleared before it is refilled. A new one is set up for
            // position, normal and colour triangles, with a 28-byte stride.
            VertexD3DArray surfaceVertexArray = null;
            if (surfaceBase is VertexD3DArray)
            {
                surfaceVertexArray = surfaceBase as VertexD3DArray;
                surfaceVertexArray.ClearData();
            }
            else
            {
                surfaceVertexArray = new VertexD3DArray(this);
                surfaceVertexArray.PrimType = PrimitiveTopology.TriangleList;
                surfaceVertexArray.Stride = 28;
                surfaceVertexArray.Shader = VertexD3DArray.ShaderType.POSITION_NORMAL_COLOR;
                surfaceBase = surfaceVertexArray;
            }

            // A reused wire array also loses its pattern buffer, since the pattern may differ this
            // time. A new one is a LineList of position and colour vertices with a 16-byte stride.
            VertexD3DArray wireVertexArray = null;
            if (wireFrameBase is VertexD3DArray)
            {
                wireVertexArray = wireFrameBase as VertexD3DArray;
                wireVertexArray.ClearData();
                SafeDispose<Buffer>(ref wireVertexArray.PatternBuffer);
            }
            else
            {
                wireVertexArray = new VertexD3DArray(this);
                wireVertexArray.PrimType = PrimitiveTopology.LineList;
                wireVertexArray.Stride = 16;
                wireVertexArray.Shader = VertexD3DArray.ShaderType.POSITION_COLOR;
                wireFrameBase = wireVertexArray;
            }

            Vector3[] surfacePts = null;
            Vector3[] surfaceNormals = null;
            uint[] indices = null;
            Vector3[] wireFramePts = null;
            uint[] wireIndices = null;

            // lineDrawingOrder must be Disabled, Best or Optimize. For any other value the out
            // arrays stay null, and reading surfacePts.Length below throws.
            if (lineDrawingOrder == LineDrawingOrderModification.Disabled)
            {
                CreateWireRectGeometry(rectangle, horizontal, startPoint, endPoint, out surfacePts, out surfaceNormals, out indices, out wireFramePts, out wireIndices);
            } else if (lineDrawingOrder == LineDrawingOrderModification.Best)
            {
                CreateWireRectGeometryBest(rectangle, horizontal, startPoint, endPoint, out surfacePts, out surfaceNormals, out indices, out wireFramePts, out wireIndices);
            }
            else if (lineDrawingOrder == LineDrawingOrderModification.Optimize)
            {
                CreateWireRectGeometryOptimized(rectangle, horizontal, startPoint, endPoint, out surfacePts, out surfaceNormals, out indices, out wireFramePts, out wireIndices);
            }

            int vertextCount = surfacePts.Length;

            // The normal-vertex array is reallocated only when the point count changes.
            if (surfaceVertexArray.NormalVertices == null || surfaceVertexArray.NormalVertices.Length != vertextCount)
            {
                surfaceVertexArray.NormalVertices = new VertexPositionNormalColor[vertextCount];
            }

            for (int i = 0; i < vertextCount; i++)
            {
                surfaceVertexArray.NormalVertices[i].Position = surfacePts[i];                
                surfaceVertexArray.NormalVertices[i].Normal = surfaceNormals[i];
                surfaceVertexArray.NormalVertices[i].Color = surfaceColor;
            }

            // The builder's index list is stored with the vertices, and the upload is not forced
            // to rebuild.
            surfaceVertexArray.Indices = indices;
            surfaceVertexArray.Count = vertextCount;
            InitializeBufferContents(surfaceVertexArray, false);
            UpdateVertexArray(ref surfaceVertexArray);

            vertextCount = wireFramePts.Length;
            // Wire points are moved toward m_cameraPosition by 0.5 before use, so the outline does
            // not share positions with the surface it frames.
            wireFramePts = OffsetTowards(m_cameraPosition, wireFramePts, 0.5f);
            wireVertexArray.Indices = wireIndices;
            wireVertexArray.Count = vertextCount;

            // A non-solid pattern hands the points and indices to ApplyLinePattern, which fills
            // the wire vertices. Count was already set from the unpatterned point count.
            if (linePattern != LinePattern.Solid)
            {
                ApplyLinePattern(ref wireVertexArray, ref wireFramePts, ref wireIndices, lineColor, linePattern, patternScale, true);
            }
            else
            {
                // The solid-line path copies every wire point with lineColor, reallocating only
                // when the length changes.
                if (wireVertexArray.ColorVertices == null || wireVertexArray.ColorVertices.Length != vertextCount)
                {
                    wireVertexArray.ColorVertices = new VertexPositionColor[vertextCount];
                }

                for (int i = 0; i < vertextCount; i++)
                {
                    wireVertexArray.ColorVertices[i].Position = wireFramePts[i];
                    wireVertexArray.ColorVertices[i].Color = lineColor;
                }
            }

            InitializeBufferContents(wireVertexArray, false);
            UpdateVertexArray(ref wireVertexArray);
        }

        #region Context
        /// <summary>
        /// Builds a text string from a FormatSupport mask by adding one EncryptedStrings entry for
        /// each flag set, in the fixed order below. Each bit is tested on its own, so several
        /// entries can be added. One bit is tested with the integer mask fcwav instead of a named
        /// flag.
        /// </summary>
        private string GetTextureFormatLightningSupportType(FormatSupport formatSupport)
        {
            string lightningTextureFormat = "";

            if ((formatSupport & FormatSupport.BackBufferCast) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(61961);
            }
            if ((formatSupport & FormatSupport.Blendable) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62018);
            }
            if ((formatSupport & FormatSupport.Buffer) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62025);
            }
            if ((formatSupport & FormatSupport.CastWithinBitLayout) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62891);
            }
            if ((formatSupport & FormatSupport.CpuLockable) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62782);
            }
            if ((formatSupport & FormatSupport.DepthStencil) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62839);
            }
            if ((formatSupport & FormatSupport.Display) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62817);
            }
            if ((formatSupport & FormatSupport.InputAssemblyIndexBuffer) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62830);
            }
            if ((formatSupport & FormatSupport.InputAssemblyVertexBuffer) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62788);
            }
            if ((formatSupport & FormatSupport.Mip) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62613);
            }
            if ((formatSupport & FormatSupport.MipAutogen) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62622);
            }
            if ((formatSupport & FormatSupport.MultisampleLoad) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62602);
            }
            if ((formatSupport & FormatSupport.MultisampleRenderTarget) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62715);
            }
            if ((formatSupport & FormatSupport.MultisampleResolve) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62672);
            }
            if ((formatSupport & FormatSupport.None) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62660);
            }
            if (((int)formatSupport & fcwav) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62668);
            }
            if ((formatSupport & FormatSupport.ShaderGather) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62526);
            }
            if ((formatSupport & FormatSupport.ShaderGatherComparison) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62504);
            }
            if ((formatSupport & FormatSupport.ShaderLoad) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62464);
            }
            if ((formatSupport & FormatSupport.ShaderSample) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62476);
            }
            if ((formatSupport & FormatSupport.ShaderSampleComparison) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62590);
            }
            if ((formatSupport & FormatSupport.ShaderSampleMonoText) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62550);
            }
            if ((formatSupport & FormatSupport.StreamOutputBuffer) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(62536);
            }
            if ((formatSupport & FormatSupport.Texture1D) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(63420);
            }
            if ((formatSupport & FormatSupport.Texture2D) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(63403);
            }
            if ((formatSupport & FormatSupport.Texture3D) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(63382);
            }
            if ((formatSupport & FormatSupport.TextureCube) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(63389);
            }
            if ((formatSupport & FormatSupport.TypedUnorderedAccessView) != 0)
            {
                lightningTextureFormat += EncryptedStrings.Get(63374);
            }
            // The last character of the built string is dropped. If no flag matches, the string is
            // empty and is returned as it is.
            if (lightningTextureFormat.Length == 0)
            {
                return lightningTextureFormat;
            }
            // For a non-empty result, exactly one trailing character is dropped.
            return lightningTextureFormat.Substring(0, lightningTextureFormat.Length - 1);
        }

        /// <summary>
        /// Wraps a back-buffer texture in a SwapChainRenderTarget. For a WPF control or headless
        /// use, an offscreen texture of the given size is created. Otherwise the texture is buffer
        /// 0 of fcwbf, and width and height are not used.
        /// </summary>
        private SwapChainRenderTarget CreateSwapChainRenderTarget(int width, int height)
        {
            Texture2D backBuffer = null;

            if (m_bIsWPFControl || m_bHeadless)
            {
                backBuffer = CreateBackBuffer(width, height);
            }
            else
            {
                backBuffer = fcwbf.GetBackBuffer<Texture2D>(0);
            }

            return new SwapChainRenderTarget(this, backBuffer, false);
        }

        /// <summary>
        /// Describes a single 2D texture with one mip level, default usage and no CPU access, in
        /// format fcwbz with sample settings fcwby. It is then created on fcwbx.
        /// </summary>
        private Texture2D CreateBackBuffer(int width, int height)
        {
            Texture2DDescription backBufferDescription = new Texture2DDescription();

            backBufferDescription.ArraySize = 1;
            // Binding it as both a shader resource and a render target lets the same texture be
            // drawn into and then sampled.
            backBufferDescription.BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget;
            backBufferDescription.CpuAccessFlags = CpuAccessFlags.None;
            backBufferDescription.Format = fcwbz;
            backBufferDescription.MipLevels = 1;

            // fcwcn decides whether the texture gets the Shared option flag.
            if (fcwcn)
            {
                backBufferDescription.OptionFlags = ResourceOptionFlags.Shared;
            }
            else
            {
                backBufferDescription.OptionFlags = ResourceOptionFlags.None;
            }

            backBufferDescription.SampleDescription = fcwby;
            backBufferDescription.Usage = ResourceUsage.Default;
            backBufferDescription.Width = width;
            backBufferDescription.Height = height;

            return new Texture2D(fcwbx, backBufferDescription);
        }

        /// <summary>
        /// Sets up a left-handed orthographic projection whose origin is the top-left corner.
        /// Passing height as bottom and 0 as top makes y increase downward, so a point at (width,
        /// height) maps to the bottom-right of clip space.
        /// </summary>
        private void ResizeProjection(float width, float height)
        {
            _projMatrix = Matrix.OrthoOffCenterLH(0, width, height, 0, 0.0f, 1.0f);
            // The matrix is transposed before it is stored, matching the column-major layout HLSL
            // constant buffers expect by default.
            _projMatrix = Matrix.Transpose(_projMatrix);

            // The projection buffer is created only when fcwbi is missing or disposed; an existing
            // one is kept.
            if (fcwbi == null || fcwbi.IsDisposed)
            {
                CreateProjectionBuffer();
            }
        }

        /// <summary>
        /// Chooses the 2D vertex form from the first non-empty array, checked in this order:
        /// colours, rect colours, arrows, images, 2D textures. If all are empty, VertexForm is left
        /// unchanged.
        /// </summary>
        internal void SetVertexForm(VertexD3D2DArray info)
        {
            if (info.vertColors != null && info.vertColors.Length > 0)
                info.VertexForm = fcwhc;
            else if (info.vertRectColors != null && info.vertRectColors.Length > 0)
                info.VertexForm = fcwhd;
            else if (info.vertArrows != null && info.vertArrows.Length > 0)
                info.VertexForm = fcwhe;
            else if(info.vertImages != null && info.vertImages.Length > 0)
                info.VertexForm = fcwhf;
            else
                if (info.vertTextures2D != null && info.vertTextures2D.Length > 0)
                info.VertexForm = fcwhg;
        }

        /// <summary>
        /// Picks the shader and vertex form from the first populated array, in a fixed priority
        /// order. Markers come first, then rects, vectors, colour vertices, normal vertices,
        /// arrows, round segments, textures and plain vertices. A null info or an all-empty info
        /// leaves everything as it was.
        /// </summary>
        internal void SetPatternStage(VertexD3DArray info)
        {
            if (info == null)
            {
                return;
            }            
            // Markers choose between two forms depending on whether a pattern length is set.
            if (info.vertMarkers != null && info.vertMarkers.Length > 0)
            {
                info.Shader = VertexD3DArray.ShaderType.MARKERS;
                if (0 < info.PatternLength)
                {
                    info.VertexForm = fcwgn;
                }
                else
                {
                    info.VertexForm = fcwgm;
                }
            }            
            else if (info.vertRects != null && 0 < info.RectCount)
            {
                info.Shader = VertexD3DArray.ShaderType.RECTS;
                if (info.Offsets2D != null)
                {
                    info.VertexForm = fcwgq;
                }
                else
                {
                    info.VertexForm = fcwgp;
                }
            }            
            else if (info.vertVectors != null && info.vertVectors.Length > 0)
            {
                info.Shader = VertexD3DArray.ShaderType.VECTORS;
                info.VertexForm = fcwgo;
            }
            else if (info.ColorVertices != null && info.ColorVertices.Length > 0)
            {
                info.Shader = VertexD3DArray.ShaderType.POSITION_COLOR;
                if (info.Offsets3D != null)
                {
                    info.VertexForm = fcwgs;
                }
                else
                {
                    info.VertexForm = fcwgw;
                }
            }
            else if (info.NormalVertices != null && info.NormalVertices.Length > 0)
            {
                if (info.Offsets3D != null)
                {
                    info.VertexForm = fcwgr;
                }
                else
                {
                    info.VertexForm = fcwgt;
                }
                info.Shader = VertexD3DArray.ShaderType.POSITION_NORMAL_COLOR;
            }            
            else if (info.vertArrows != null && info.vertArrows.Length > 0)
            {
                info.VertexForm = fcwgu;
                info.Shader = VertexD3DArray.ShaderType.ARROWS;
            }           
            else if (info.vertRoundSegs != null && info.vertRoundSegs.Length > 0)
            {
                info.VertexForm = fcwgv;
                info.Shader = VertexD3DArray.ShaderType.ROUND_SEGMENTS;
            }
            else if (info.vertTextures != null && info.vertTextures.Length > 0)
            {
                info.VertexForm = fcwgx;
                info.Shader = VertexD3DArray.ShaderType.TEXTURED;
            }
            else if (info.Vertices != null && info.Vertices.Length > 0)
            {
                info.VertexForm = fcwgy;
                info.Shader = VertexD3DArray.ShaderType.VERTEX3D;
            }
        }
        #endregion Context

        private void PrepareVertexArray(int index, VertexD3DArray info)
        {
        }

        /// <summary>
        /// Creates a vertex base's primitive buffers and, if fcwiw exists, its GPU vertex buffers.
        /// A null base is ignored.
        /// </summary>
        private void InitializeBufferContents(VertexD3DBase vertexBase, bool rebuild = false)
        {
            if (vertexBase == null)
            {
                return;
            }

            // Always force rebuild if vertex needs reset
            if (!vertexBase.ResetContents && !rebuild && vertexBase.VertexStream != null)
            {
                // Only reached when nothing asks for a rebuild and a vertex stream already exists,
                // so existing buffers are kept.
                return;
            }

            try
            {

                // Primitive buffers are created even when fcwiw is null and the method returns
                // before any GPU buffer is made.
                vertexBase.CreatePrimitiveBuffers();

                if (fcwiw == null)
                {
                    return;
                }

                // Create buffers from the data
                fcwiw.CreateVertexBuffers(vertexBase, rebuild);
            }
            catch (SharpDX.SharpDXException ex)
            {                
                // On a SharpDX error, fcwax is flushed if it exists, and the exception is then
                // thrown again.
                if (fcwax != null)
                {
                    fcwax.Flush();
                }
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Pushes a vertex array's per-instance data to the GPU and then clears
        /// InstanceDataChanged.
        /// </summary>
        private void UpdateInstanceBuffers(VertexD3DArray info)
        {
            // Value data is uploaded only while ValuesChanged is set. AcceptValues is called right
            // after the upload.
            if (info is ValueVertexArray)
            {
                ValueVertexArray valueArray = info as ValueVertexArray;
                if (valueArray.ValuesChanged)
                {
                    UpdateBuffer<int>(ref valueArray.ValueBuffer, valueArray.Values);
                    valueArray.AcceptValues();
                }
            }

            // 2D offsets win over 3D offsets; both go to the same OffsetBuffer.
            if (info.Offsets2D != null)
            {
                UpdateBuffer<PointFloat>(ref info.OffsetBuffer, info.Offsets2D);
            }
            else if (info.Offsets3D != null)
            {
                UpdateBuffer<Vector3>(ref info.OffsetBuffer, info.Offsets3D);
            }

            // UpdateBuffer returns early on a null or empty array, so missing instance data leaves
            // its buffer untouched.
            UpdateBuffer<int>(ref info.InstanceColorBuffer, info.InstanceColors);
            UpdateBuffer<Vector2>(ref info.InstanceSizeBuffer, info.InstanceSizes);
            UpdateBuffer<Vector3>(ref info.InstanceRotationBuffer, info.InstanceRotations);
            info.InstanceDataChanged = false;
        }

        /// <summary>
        /// Keeps a dynamic, CPU-writable vertex buffer in step with data. An empty or null array
        /// does nothing. A size change replaces the buffer with one created from the data, and an
        /// unchanged size overwrites it through WriteBuffer.
        /// </summary>
        private void UpdateBuffer<T>(ref Buffer buffer, T[] data) where T : struct
        {
            if (data == null || data.Length == 0)
            {
                return;
            }

            // Size is the marshalled size of one element times the count. For example, 10 Vector3
            // values give 12 * 10 = 120 bytes.
            int sizeInBytes = Marshal.SizeOf<T>(data[0]) * data.Length;
            // The buffer is recreated when its byte size differs in either direction, not only
            // when it grows.
            if (buffer == null || buffer.Description.SizeInBytes != sizeInBytes)
            {
                if (buffer != null)
                {
                    SafeDispose<Buffer>(ref buffer);
                }
                buffer = Buffer.Create<T>(fcwbx, BindFlags.VertexBuffer, data, sizeInBytes, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                return;
            }

            WriteBuffer<T>(buffer, data);
        }

        /// <summary>
        /// Releases a COM-backed resource by its native pointer or, when asked, disposes it. A
        /// Device is never disposed here, and neither is any object that is not IDisposable.
        /// </summary>
        internal static void ReleaseComObject(object resource, bool dispose = false)
        {
            if (resource == null)
            {
                return;
            }

            IDisposable disposable = resource as IDisposable;
            // dispose stays true only when the caller asked for it, the object is not a Device,
            // and it implements IDisposable.
            dispose = dispose && !(resource is Device) && disposable != null;
            IntPtr nativePointer = IntPtr.Zero;

            if (resource is Texture2D)
            {
                nativePointer = (resource as Texture2D).NativePointer;
            }
            else if (resource is SharpDX.DXGI.Surface)
            {
                nativePointer = (resource as SharpDX.DXGI.Surface).NativePointer;
            }
            else if (resource is ComObject)
            {
                nativePointer = (resource as ComObject).NativePointer;
            }
            else if (dispose)
            {
                disposable.Dispose();
                return;
            }

            // referenceCount starts at 1, so a null native pointer still leads to Dispose when
            // dispose is set.
            int referenceCount = 1;
            if (dispose)
            {
                if (nativePointer != IntPtr.Zero)
                {
                    // AddRef followed by Release leaves the count where it was, and Release
                    // returns that count. With an object holding 3 references, referenceCount
                    // becomes 3.
                    referenceCount = Marshal.AddRef(nativePointer);
                    referenceCount = Marshal.Release(nativePointer);
                }
                // When this is the last reference, Dispose is the only release, and the method
                // returns before the extra Release below.
                if (referenceCount <= 1)
                {
                    disposable.Dispose();
                    return;
                }
            }

            // When not disposing, or when other references remain, one reference is dropped
            // directly.
            if (nativePointer != IntPtr.Zero)
            {
                Marshal.Release(nativePointer);
            }
        }

        /// <summary>
        /// Replaces a buffer's whole contents by mapping it with WriteDiscard. A null or disposed
        /// buffer is skipped.
        /// </summary>
        internal void WriteBuffer<T>(Buffer buffer, T[] data) where T : struct
        {
            if (buffer == null || buffer.IsDisposed)
            {
                return;
            }

            DataStream stream;
            // Map, write and unmap happen under a lock on fcwax, so writes through the same
            // context do not interleave.
            lock (fcwax)
            {
                fcwax.MapSubresource(buffer, MapMode.WriteDiscard, MapFlags.None, out stream);
                stream.WriteRange<T>(data);
                fcwax.UnmapSubresource(buffer, 0);
            }
            // The stream is disposed after the lock is released and after the unmap.
            stream.Dispose();
        }

        #region Texture Management
        /// <summary>
        /// Stores a background image and its palette in a two-row float RGBA texture, then makes
        /// sure a shader resource view exists for it. Row 0 receives the image floats written one
        /// after another, and row 1 receives one palette colour per image row. There must be no
        /// more image rows than palette entries. The image floats must fit in one row of 4 floats
        /// per texel, so a 256-entry palette leaves room for 1024 floats.
        /// </summary>
        public override void UpdateBackgroundImageBuffer(ColorRD[] colorPalette, float[][] rgbBackgroundImage)
        {
            int length = colorPalette.Length;

            // The texture is recreated only when it is missing or narrower than the palette; a
            // wider one is kept.
            if (fcwjo == null || fcwjo.Description.Width < length)
            {
                var texd = new SharpDX.Direct3D11.Texture2DDescription()
                {
                    ArraySize = 1,
                    BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource,
                    CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Write,
                    Format = SharpDX.DXGI.Format.R32G32B32A32_Float,
                    MipLevels = 1,
                    OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None,
                    SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0),
                    Usage = SharpDX.Direct3D11.ResourceUsage.Dynamic,
                    Width = length,
                    Height = 2,
                };

                // The old texture is disposed before it is replaced, and the old view is dropped
                // because it belonged to the previous texture.
                if (fcwjo != null)
                {
                    fcwjo.Dispose();
                }

                fcwjo = new SharpDX.Direct3D11.Texture2D(fcwbx, texd);
                SafeDispose<ShaderResourceView>(ref fcwjp);
            }

            // WriteDiscard means any part not written below has undefined contents after the map.
            SharpDX.DataBox databox = fcwax.MapSubresource(fcwjo, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
            unsafe
            {
                float* rgbPtr = (float*)databox.DataPointer.ToPointer();
                // The palette pointer starts one RowPitch past the start of the data, which is the
                // first texel of row 1.
                SharpDX.Mathematics.Interop.RawColor4* palettePtr = (SharpDX.Mathematics.Interop.RawColor4*)(databox.DataPointer.ToInt64() + databox.RowPitch);
                // Both pointers move forward as they are written, so image floats follow one
                // another across row 0 while palette colours take consecutive texels of row 1.
                for (int i = 0; i < rgbBackgroundImage.GetLength(0); i++)
                {
                    for (int j = 0; j < rgbBackgroundImage[i].Length; j++)
                    {
                        *rgbPtr++ = rgbBackgroundImage[i][j];
                    }
                    *palettePtr++ = ColorConversion.ToRawColor4(colorPalette[i]);
                }
            }

            fcwax.UnmapSubresource(fcwjo, 0);
            // The view is created only when none exists, which after a resize is always the case.
            // The format is copied from the texture, with one mip level starting at level 0.
            if (this.fcwjp == null)
            {                              
                SharpDX.Direct3D11.ShaderResourceViewDescription texture2DSRVd;
                texture2DSRVd = new SharpDX.Direct3D11.ShaderResourceViewDescription();
                texture2DSRVd.Buffer.ElementCount = 1;
                texture2DSRVd.Buffer.ElementOffset = 0;
                texture2DSRVd.Buffer.ElementWidth = 16;
                texture2DSRVd.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
                texture2DSRVd.Format = fcwjo.Description.Format;
                texture2DSRVd.Texture2D.MipLevels = 1;
                texture2DSRVd.Texture2D.MostDetailedMip = 0;

                fcwjp = new SharpDX.Direct3D11.ShaderResourceView(fcwbx, fcwjo, texture2DSRVd);
            }
        }
        #endregion Texture Management
    }
}
