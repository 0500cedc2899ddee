using System;
using System.Collections.Generic;
using ElvaRo;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Interop;
using Line = SharpDX.Direct3D9.Line;
using LockFlags = SharpDX.Direct3D9.LockFlags;
using Matrix = SharpDX.Matrix;
using UserControl = System.Windows.Forms.UserControl;
using Image = System.Windows.Controls.Image;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using SharpDX.Direct3D;
using D11 = SharpDX.Direct3D11;
using TextureFilter = SharpDX.Direct3D9.TextureFilter;
using SamplerState = SharpDX.Direct3D9.SamplerState;
using RenderState = SharpDX.Direct3D9.RenderState;
using TextureAddress = SharpDX.Direct3D9.TextureAddress;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9
    {
        /// <summary>
        /// Clones a mesh.
        /// </summary>
        /// <param name="mesh">Mesh.</param>
        /// <returns></returns>
        public override object CloneMesh(object mesh)
        {
            return CopyMesh(mesh);
        }

        public override void ComputeMeshNormals(object mesh)
        {
        }

        public override DrawData CreateTorus(float innerRadius, float outerRadius, int sides, int rings)
        {
            float s = 0f;
            float t = 0f;
            uint vi = 0;
            float x, y, z, x2, y2, z2; // Temp positions.

            // One extra side is iterated because j == 0 only computes a position and is skipped,
            // leaving exactly sides quads per ring.
            int localSides = sides + 1;
            int localRings = rings;

            // Both radii are scaled by 1.4 before building, so the torus is larger than the radii
            // passed in.
            innerRadius *= 1.4f;
            outerRadius *= 1.4f;

            // int_ext is the tube radius: half the gap between the radii. Example: inner 1, outer
            // 2 gives 1.4 and 2.8 after scaling, and a tube radius of 0.7.
            float int_ext = (outerRadius - innerRadius) / 2;

            // Method variables
            PositionNormalColored[] vertices; // Temp vertex array.
            uint[] indices;					  // Temp index array. 

            DrawData3DDirectX retVal = new DrawData3DDirectX(this);
            retVal.Type = DrawDataType3D.TriangleListPrimitives;
            // Six vertices are reserved per quad, though each quad writes four; the indices use
            // all six slots.
            vertices = new PositionNormalColored[6 * sides * rings];
            indices = new uint[6 * sides * rings];

            // Generate
            // Outer construction
            int c = 0;
            float angleStep = (2f * (float)Math.PI) / ((float)localRings);
            float angleStepItem = (2f * (float)Math.PI) / ((float)sides);
            for (int i = 0; i < localRings; i++)
            {
                // As with the cylinder, the last ring and last side step are set to minus one step
                // so the surface closes at angle 0.
                if (i == rings - 1)
                {
                    s = -angleStep;
                }
                else
                    s = angleStep * i;
                for (int j = 0; j < localSides; j++)
                {
                    if (j == sides - 1)
                    {
                        t = -angleStepItem;
                    }
                    else
                        t = angleStepItem * j;

                    x = (float)Math.Cos(s) * (innerRadius + int_ext * (float)Math.Cos(t));
                    y = (float)Math.Sin(s) * (innerRadius + int_ext * (float)Math.Cos(t));
                    z = (float)Math.Sin(t) * int_ext;

                    if (j == 0) continue;

                    int col = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

                    indices[c++] = vi;
                    vertices[vi].Position.X = x;
                    vertices[vi].Position.Y = y;
                    vertices[vi].Position.Z = z;
                    vertices[vi++].Color = col;

                    x2 = (float)(Math.Cos(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t)));
                    y2 = (float)(Math.Sin(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t)));
                    z2 = ((float)(Math.Sin(t))) * int_ext;

                    indices[c++] = vi;
                    vertices[vi].Position.X = x2;
                    vertices[vi].Position.Y = y2;
                    vertices[vi].Position.Z = z2;
                    vertices[vi++].Color = col;

                    float x3 = (float)((float)(Math.Cos(s))) * (innerRadius + int_ext * (float)((float)(Math.Cos(t + angleStepItem))));
                    float y3 = (float)((float)(Math.Sin(s))) * (innerRadius + int_ext * (float)((float)(Math.Cos(t + angleStepItem))));
                    float z3 = ((float)(Math.Sin(t + angleStepItem))) * int_ext;

                    indices[c++] = vi;
                    vertices[vi].Position.X = x3;
                    vertices[vi].Position.Y = y3;
                    vertices[vi].Position.Z = z3;
                    vertices[vi++].Color = col;

                    // One face normal from the first triangle is applied to the whole quad,
                    // including the fourth vertex written below.
                    Vector3 normal = GetNormal(ref vertices, ((int)vi) - 3);
                    vertices[vi - 3].Normal = normal;
                    vertices[vi - 2].Normal = normal;
                    vertices[vi - 1].Normal = normal;

                    indices[c++] = vi - 2;

                    float x4 = (float)Math.Cos(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t + angleStepItem));
                    float y4 = (float)Math.Sin(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t + angleStepItem));
                    float z4 = (float)Math.Sin(t + angleStepItem) * int_ext;

                    indices[c++] = vi;
                    vertices[vi].Position.X = x4;
                    vertices[vi].Position.Y = y4;
                    vertices[vi].Position.Z = z4;
                    vertices[vi].Color = col;
                    vertices[vi++].Normal = normal;

                    indices[c++] = vi - 2;
                }
            }

            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                retVal.Indices16 = ConvertIndices32To16(indices);
            else
                retVal.Indices32 = indices;
            retVal.PrimitiveVerticesWithNormals = vertices;
            // Vertex data is marked dirty so device buffers are rebuilt from these arrays on the
            // next draw.
            retVal.MarkVertexDataDirty();
            return retVal;

        }

        public override VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices)
        {
            return null;
        }

        /// <summary>
        /// Transforms all positions of 3D drawdata mesh.
        /// </summary>
        /// <param name="mesh">3D drawdata mesh.</param>
        /// <param name="scaling">Scaling matrix used for scaling, only rotation data is used.</param>
        public override void Transform3DDrawDataPositions(ElvaRo.RenderingEngine.DrawData mesh, ref Matrix scaling)
        {
            if (mesh is ElvaRo.RenderingEngine9.DrawData3DDirectX)
            {
                DrawData3DDirectX mesh3D = mesh as DrawData3DDirectX;

                if (mesh3D.PrimitiveVerticesWithNormals != null && mesh3D.PrimitiveVerticesWithNormals.Length != 0)
                {
                    for (int i = 0; i < mesh3D.PrimitiveVerticesWithNormals.Length; i++)
                    {
                        Vector3.TransformNormal(ref mesh3D.PrimitiveVerticesWithNormals[i].Position, ref scaling, out mesh3D.PrimitiveVerticesWithNormals[i].Position);
                    }
                    if (mesh3D.Indices16 != null && mesh3D.Indices16.Length != 0)
                        CalculateAvgNormalsForIndexedTriangleList(mesh3D.PrimitiveVerticesWithNormals, ConvertIndices16To32(mesh3D.Indices16), true);
                    else if (mesh3D.Indices32 != null && mesh3D.Indices32.Length != 0)
                        CalculateAvgNormalsForIndexedTriangleList(mesh3D.PrimitiveVerticesWithNormals, mesh3D.Indices32, true);
                    else
                        CalculateNormalsForNonIndexedTriangleList(mesh3D.PrimitiveVerticesWithNormals, true);

                    // The device copy of the vertices is stale until this flag is set.
                    mesh3D.MarkVertexDataDirty();
                }
            }
        }

        /// <summary>
        /// Expands an indexed 3D triangle list so that every index becomes its own vertex. The
        /// output length equals the index count, and 32-bit indices are used in preference to
        /// 16-bit ones. Returns null when source is not DrawData3DDirectX.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(ElvaRo.RenderingEngine.DrawData source)
        {
            DrawData3DDirectX sourceDDataTmp = source as DrawData3DDirectX;
            if (sourceDDataTmp == null)
                return null;
            DrawData3DDirectX newDData = new DrawData3DDirectX(this);
            // The type stays a plain triangle list unless textured vertices are present.
            newDData.Type = ElvaRo.RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;

            // Textured vertices take priority over colored vertices with normals. If neither index
            // array is set, the result has no vertices.
            if (sourceDDataTmp.PositionNormalTextured != null)
            {
                newDData.Type = ElvaRo.RenderingDefinitions.DrawDataType3D.TexturedTriangleListPrimitives;
                if (sourceDDataTmp.Indices32 != null)
                {
                    int indexCount = sourceDDataTmp.Indices32.Length;
                    newDData.PositionNormalTextured = new PositionNormalTextured[indexCount];
                    for (int i = 0; i < indexCount; i++)
                    {
                        // Every index must be within the source vertex array, otherwise this
                        // throws.
                        newDData.PositionNormalTextured[i] = sourceDDataTmp.PositionNormalTextured[sourceDDataTmp.Indices32[i]];
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    int indexCount = sourceDDataTmp.Indices16.Length;
                    newDData.PositionNormalTextured = new PositionNormalTextured[indexCount];
                    for (int i = 0; i < indexCount; i++)
                    {
                        newDData.PositionNormalTextured[i] = sourceDDataTmp.PositionNormalTextured[sourceDDataTmp.Indices16[i]];
                    }
                }
            }
            else if (sourceDDataTmp.PrimitiveVerticesWithNormals != null)
            {
                if (sourceDDataTmp.Indices32 != null)
                {
                    int indexCount = sourceDDataTmp.Indices32.Length;
                    newDData.PrimitiveVerticesWithNormals = new PositionNormalColored[indexCount];
                    for (int i = 0; i < indexCount; i++)
                    {
                        newDData.PrimitiveVerticesWithNormals[i] = sourceDDataTmp.PrimitiveVerticesWithNormals[sourceDDataTmp.Indices32[i]];
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    int indexCount = sourceDDataTmp.Indices16.Length;
                    newDData.PrimitiveVerticesWithNormals = new PositionNormalColored[indexCount];
                    for (int i = 0; i < indexCount; i++)
                    {
                        newDData.PrimitiveVerticesWithNormals[i] = sourceDDataTmp.PrimitiveVerticesWithNormals[sourceDDataTmp.Indices16[i]];
                    }
                }
            }
            return newDData;
        }

        /// <summary>
        /// The 2D version of the expansion. The output type follows the source type, and
        /// fastVertexFormat chooses which source array is read. The source must hold that array.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(ElvaRo.RenderingEngine.DrawData source, bool fastVertexFormat)
        {
            DrawDataDirectX sourceDDataTmp = source as DrawDataDirectX;
            if (sourceDDataTmp == null)
                return null;
            DrawDataDirectX newDData = new DrawDataDirectX(this);
            // Types other than the two triangle lists give draw data with no vertices set.
            if (sourceDDataTmp.Type == DrawDataType.TriangleListPrimitives)
            {
                newDData.Type = DrawDataType.TriangleListPrimitives;
                if (sourceDDataTmp.Indices32 != null)
                {
                    int indexCount = sourceDDataTmp.Indices32.Length;
                    if (fastVertexFormat)
                    {
                        // Large index counts can make this allocation fail. After one full
                        // collection it is retried once, and a second failure propagates to the
                        // caller.
                        try
                        {
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[indexCount];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0}ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[indexCount];
                        }
                        for (int i = 0; i < indexCount; i++)
                        {
                            // Repeated indices copy the same vertex into several slots, so shared
                            // vertices become separate values.
                            newDData.FastPrimitiveVertices[i] = sourceDDataTmp.FastPrimitiveVertices[sourceDDataTmp.Indices32[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[indexCount];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[indexCount];
                        }
                        for (int i = 0; i < indexCount; i++)
                        {
                            newDData.PrimitiveVertices[i] = sourceDDataTmp.PrimitiveVertices[sourceDDataTmp.Indices32[i]];
                        }
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    int indexCount = sourceDDataTmp.Indices16.Length;
                    if (fastVertexFormat)
                    {
                        try
                        {
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[indexCount];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.FastPrimitiveVertices = new FastColored2DVertexDirectX[indexCount];
                        }
                        for (int i = 0; i < indexCount; i++)
                        {
                            newDData.FastPrimitiveVertices[i] = sourceDDataTmp.FastPrimitiveVertices[sourceDDataTmp.Indices16[i]];
                        }
                    }
                    else
                    {
                        try
                        {
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[indexCount];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                            GC.Collect();
                            newDData.PrimitiveVertices = new Colored2DVertexDirectX[indexCount];
                        }
                        for (int i = 0; i < indexCount; i++)
                        {
                            newDData.PrimitiveVertices[i] = sourceDDataTmp.PrimitiveVertices[sourceDDataTmp.Indices16[i]];
                        }
                    }
                }
            }
            else if (sourceDDataTmp.Type == DrawDataType.TexturedTriangleListPrimitives)
            {
                newDData.Type = DrawDataType.TexturedTriangleListPrimitives;
                if (sourceDDataTmp.Indices32 != null)
                {
                    int indexCount = sourceDDataTmp.Indices32.Length;
                    try
                    {
                        newDData.TextureVertices = new TransformedColoredTextured[indexCount];
                    }
                    catch (OutOfMemoryException ex)
                    {
                        Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                        newDData.TextureVertices = new TransformedColoredTextured[indexCount];
                        GC.Collect();
                    }
                    for (int i = 0; i < indexCount; i++)
                    {
                        newDData.TextureVertices[i] = sourceDDataTmp.TextureVertices[sourceDDataTmp.Indices32[i]];
                    }
                }
                else if (sourceDDataTmp.Indices16 != null)
                {
                    int indexCount = sourceDDataTmp.Indices16.Length;
                    try
                    {
                        newDData.TextureVertices = new TransformedColoredTextured[indexCount];
                    }
                    catch (OutOfMemoryException ex)
                    {
                        Debug.Print("{0} ConvertIndexedTriangleListToNonIndexedTriangleList failed: {1}", DateTime.Now.ToString(), ex.ToString());
                        GC.Collect();
                        newDData.TextureVertices = new TransformedColoredTextured[indexCount];
                    }
                    for (int i = 0; i < indexCount; i++)
                    {
                        newDData.TextureVertices[i] = sourceDDataTmp.TextureVertices[sourceDDataTmp.Indices16[i]];
                    }
                }
            }
            return newDData;
        }

        /// <summary>
        /// A surface-backed entry and a texture-backed entry are handled separately, and the
        /// surface check comes first. The surface made from a texture is released only together
        /// with that texture. The caller's reference is cleared only when it was a TextureUV.
        /// </summary>
        public override void DisposeTexture(ref ElvaRo.RenderingEngine.TextureUVBase texture)
        {
            TextureUV t = texture as TextureUV;
            if (t != null)
            {
                if (t.m_surface != null)
                {
                    t.m_surface.Dispose();
                    t.m_surface = null;
                }
                else if (t.m_texture != null)
                {
                    t.m_texture.Dispose();
                    t.m_texture = null;
                    if (t.m_surfaceFromTexture != null)
                    {
                        t.m_surfaceFromTexture.Dispose();
                        t.m_surfaceFromTexture = null;
                    }
                }
                texture = null;
            }
        }

        /// <summary>
        /// A negative handle, an entry that is not a TextureUV, or one with neither surface nor
        /// texture all count as disposed.
        /// </summary>
        public override bool IsTextureDisposed(int texture)
        {
            if (texture < 0)
                return true;
            TextureUV t = m_TextureUVContainer.GetItem(texture) as TextureUV;
            if (t != null)
            {
                if (t.m_surface != null)
                    return t.m_surface.IsDisposed;
                else if (t.m_texture != null)
                    return t.m_texture.IsDisposed;
            }
            return true;
        }

        /// <summary>
        /// Returns null for null input or fewer than two points, because a line needs at least one
        /// segment.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData MakeLineDrawData(ElvaRo.RenderingDefinitions.PointFloat[] points,
  bool separateLines, float width, ElvaRo.RenderingDefinitions.LinePattern linePattern, int patternScale,
          ElvaRo.RenderingDefinitions.LineAntialias aa, int lineColor,
          ElvaRo.RenderingDefinitions.LineJointMitering lineJointMetering,
          bool allowEndJoint, bool forceBeginJoint)
        {
            if (points == null || points.Length < 2)
                return null;
            ElvaRo.RenderingEngine.DrawData drawData = null;
            MakeLineDrawData(LineDrawDataType.Undefined, ref drawData, points,
              separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
            return drawData;
        }

        /// <summary>
        /// Fills ddRef in place. It reuses the object when it is already a DrawDataDirectX, so its
        /// buffers are overwritten; otherwise a new one replaces whatever ddRef held.
        /// </summary>
        public override void MakeLineDrawData(
            ref ElvaRo.RenderingEngine.DrawData ddRef,
            ElvaRo.RenderingDefinitions.PointFloat[] points,
           bool separateLines, float width, ElvaRo.RenderingDefinitions.LinePattern linePattern, int patternScale,
          ElvaRo.RenderingDefinitions.LineAntialias aa, int lineColor,
          ElvaRo.RenderingDefinitions.LineJointMitering lineJointMetering,
          bool allowEndJoint, bool forceBeginJoint,
          float[] values)
        {
            if (points == null)
                return;
            DrawDataDirectX drawData = null;
            if (ddRef is DrawDataDirectX)
                drawData = (DrawDataDirectX)ddRef;
            else
                drawData = new DrawDataDirectX(this);
            drawData.LineWidth = width;
            drawData.LinePattern = linePattern;
            drawData.LinePatternScale = patternScale;
            drawData.LineColor = System.Drawing.Color.FromArgb(lineColor);
            drawData.Type = DrawDataType.TriangleListPrimitives;
            drawData.LineAntiAliasing = aa;
            // ddRef is assigned before triangulation, so the caller sees the new draw data even
            // when the vertex arrays are set later.
            ddRef = drawData;

            FastPaletted2DVertexDirectX[] aStart = null;
            FastPaletted2DVertexDirectX[] aMain = null;
            drawData.Type = DrawDataType.TriangleListPrimitives;
            if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.Solid)
            {
                // Only an exact width of 1 takes the thin path. Any other solid width goes through
                // rounded joins.
                if (width == 1.0f)
                    aMain = TriangulatePolyLineThin(points, width,
                    linePattern, patternScale, aa, lineJointMetering, values);
                else
                    aMain = TriangulatePolyLineRounded(points, width,
                    linePattern, patternScale, aa, lineJointMetering, allowEndJoint, forceBeginJoint, values);
            }
            else
                aMain = TriangulatePolyLinePatterned(points, false, width, linePattern, patternScale, aa, values);
            if (aStart != null)
            {
                // When the device supports fast vertices the paletted array is stored directly.
                // Otherwise it is converted to full colored vertices.
                if (m_bFastVerticesSupported)
                {
                    drawData.FastPalettedPrimitiveVertices = new FastPaletted2DVertexDirectX[aStart.Length + aMain.Length];
                    aStart.CopyTo(drawData.FastPalettedPrimitiveVertices, 0);
                    // The main vertices go after the start vertices, so the start section is drawn
                    // first.
                    aMain.CopyTo(drawData.FastPalettedPrimitiveVertices, aStart.Length);
                }
                else
                {
                    drawData.PrimitiveVertices = new Colored2DVertexDirectX[aStart.Length + aMain.Length];
                    ConvertFastVerticesToVertices(aStart).CopyTo(drawData.PrimitiveVertices, 0);
                    ConvertFastVerticesToVertices(aMain).CopyTo(drawData.PrimitiveVertices, aStart.Length);
                }
            }
            else
            {
                if (m_bFastVerticesSupported)
                    drawData.FastPalettedPrimitiveVertices = aMain;
                else
                    ConvertFastVerticesToVertices ( aMain,ref drawData.PrimitiveVertices);
            }
        }

        /// <summary>
        /// Returns -1 when source is null, otherwise the new texture handle. An alpha level of 255
        /// leaves the texture alpha unchanged, so the extra pass is skipped.
        /// </summary>
        public override int CreateTexture(ElvaRo.RenderingDefinitions.IBitmapData source, int alphaLevel)
        {
            if (source != null)
            {
                ElvaRo.RenderingDefinitions.SizeFloat size = source.GetSize();
                // Size values are truncated to whole pixels.
                int iNewTextureHandle = CreateTexture(source.GetData(false), (int)size.Width, (int)size.Height, source.GetPalette());
                if (alphaLevel != 255)
                {
                    // The handle has just been created, so the container lookup is expected to
                    // return a TextureUV.
                    var texture = ((TextureUV)this.m_TextureUVContainer.GetItem(iNewTextureHandle)).m_texture;
                    SetTextureAlpha(texture, alphaLevel);
                }
                return iNewTextureHandle;
            }
            else
                return -1;
        }

        /// <summary>
        /// Fills the zoom-box tube and its outline for the chosen plane. Passed-in draw data of the
        /// right type is reused. Otherwise new objects are created and written back through the ref
        /// parameters.
        /// </summary>
        public override void Create3DBoxTube(ref DrawData dd, ref DrawData ddEdge, ZoomBoxStyle style, bool showZoomOutCross, Vector3 frontTopLeft, Vector3 backBottomRight, int color, LinePattern linePattern, int patternScale, LineAntialias lineAA, int colorEdge, Plane3D plane)
        {
            DrawData3DDirectX ddObj = null;
            DrawData3DDirectX edgeObj = null;

            Vector3[] vertices = null;
            Vector3[] normals = null;
            uint[] tubeIndexes = null;
            Vector3[] edgeVertices = null;
            uint[] edgeIndexes = null;

            if (dd is DrawData3DDirectX)
                ddObj = dd as DrawData3DDirectX;
            else
            {
                ddObj = new DrawData3DDirectX(this);
                ddObj.Type = DrawDataType3D.TriangleListPrimitives;
                dd = ddObj;
            }

            if (ddEdge is DrawData3DDirectX)
                edgeObj = ddEdge as DrawData3DDirectX;
            else
            {
                edgeObj = new DrawData3DDirectX(this);
                edgeObj.Type = DrawDataType3D.LineListPrimitives;
                ddEdge = edgeObj;
            }

            if (plane == Plane3D.XY)
                CreateBoxTube3DVerticesPlaneXY(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out vertices, out normals, out tubeIndexes, out edgeVertices, out edgeIndexes);
            else if (plane == Plane3D.XZ)
                CreateBoxTube3DVerticesPlaneXZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out vertices, out normals, out tubeIndexes, out edgeVertices, out edgeIndexes);
            else if (plane == Plane3D.YZ)
                CreateBoxTube3DVerticesPlaneYZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out vertices, out normals, out tubeIndexes, out edgeVertices, out edgeIndexes);

            // Every tube vertex gets the same fill colour, and only the normals vary.
            int ctr = vertices.Length;
            ddObj.PrimitiveVerticesWithNormals = new PositionNormalColored[ctr];
            for (int i = 0; i < ctr; i++)
            {
                ddObj.PrimitiveVerticesWithNormals[i].Position = vertices[i];
                ddObj.PrimitiveVerticesWithNormals[i].Normal = normals[i];
                ddObj.PrimitiveVerticesWithNormals[i].Color = color;
            }

            ddObj.Indices32 = tubeIndexes;

            ctr = edgeVertices.Length;

            if (edgeObj.PrimitiveVertices == null || (edgeObj.PrimitiveVertices.Length != ctr))
                edgeObj.PrimitiveVertices = new PositionColored[ctr];

            // The outline is pushed 0.5 units toward the camera, so it does not z-fight with the
            // tube faces it lies on.
            edgeVertices = ShiftTowardsCameraRemoveZFight(m_eyePosition, edgeVertices, 0.5f);

            ctr = edgeIndexes.Length;
            // Edge vertices are expanded through edgeIndexes into an ordered point list for the
            // line builder.
            Vector3[] edgeV = new Vector3[ctr];

            for (int i = 0; i < ctr; i++)
                edgeV[i] = edgeVertices[(int)edgeIndexes[i]];

            edgeObj.Dispose();

            // The result replaces ddEdge completely. The edge object prepared above is not the one
            // returned.
            ddEdge = (DrawData3DDirectX)MakeLineDrawData3D(edgeV, 
                true,
                1f,
                LineOptimization.Hairline,
                linePattern,
                patternScale,
                lineAA,
                (ColorRD)colorEdge,
                LineJointMitering.Mitered);
        }

        /// <summary>
        /// Builds an axis-aligned box centred on the origin. Each face has its own four vertices, 6
        /// × 4 = 24, so that it can carry a flat normal instead of sharing corners.
        /// </summary>
        public override DrawData CreateBox(float width, float height, float depth)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;
            int j = 0;
            float x = width / 2;
            float y = height / 2;
            float z = depth / 2;
            PositionNormalColored[] vertObject = new PositionNormalColored[24];

            vertObject[j].Position = new Vector3(-x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(-x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(x, -y, -z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, y, -z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, -y, z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, y, z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, -y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(x, y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(-x, -y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(-x, y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(-x, -y, z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, y, z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, -y, -z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, y, -z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(-x, y, z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(x, y, z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);
            vertObject[j].Position = new Vector3(x, -y, z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);
            vertObject[j].Position = new Vector3(-x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);
            vertObject[j].Position = new Vector3(-x, -y, z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);

            int white = ColorRD.White.ToArgb();
            for (int i = 0; i < j; i++)
                vertObject[i].Color = white;

            // Each face uses the pattern a, a+1, a+2, then a+2, a+1, a+3, which gives two
            // triangles per quad and 36 indices in total.
            uint[] indexBuffer = { 0, 1, 2, 2, 1, 3, 4, 5, 6, 6, 5, 7,
                                        8, 9, 10, 10, 9, 11, 12, 13, 14, 14, 13, 15,
                                        16, 17, 18, 18, 17, 19, 20, 21, 22, 22, 21, 23};

            // The device may accept only 16-bit indices, so the 32-bit list is converted to match
            // the engine format.
            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                dd.Indices16 = ConvertIndices32To16(indexBuffer);
            else
                dd.Indices32 = indexBuffer;

            dd.PrimitiveVerticesWithNormals = vertObject;

            return dd;
        }

        /// <summary>
        /// The defaults of -1 give all-ones ARGB, which is opaque white at both ends.
        /// </summary>
        public override DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks)
        {
            return CreateCylinder(radius1: radius1, radius2: radius2, length: length, slices: slices, stacks: stacks, color1: -1, color2: -1);
        }

        /// <summary>
        /// Builds a tapered cylinder along Z, with radius1 and color2 at the front (z = -length/2)
        /// and radius2 and color1 at the back. Each slice is a wedge: 3 front-cap vertices, 4 per
        /// stack, then 3 back-cap vertices, which matches the 6·slices + 4·slices·stacks
        /// allocation.
        /// </summary>
        internal DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks, int color1, int color2)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;

            uint vertNro = 0;
            int indNro = 0;
            float frontSide = length / 2;
            PositionNormalColored[] vertList = new PositionNormalColored[6 * slices + slices * stacks * 4];
            uint[] indList = new uint[6 * slices + slices * stacks * 6];

            double theta = 0;
            double delta = (Math.PI * 2) / slices;

            float heightFraction = 0f;

            for (int i = 0; i < slices; i++)
            {
                // The last wedge spans -delta to 0, so the seam closes exactly at angle 0 instead
                // of at an accumulated float angle near 2π.
                if (i == slices - 1)
                {
                    theta = -delta;
                }
                float xa = (float)Math.Cos(theta);
                float xb = (float)Math.Cos(theta + delta);

                float ya = (float)Math.Sin(theta);
                float yb = (float)Math.Sin(theta + delta);

                // Front
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(0, 0, -frontSide);
                vertList[vertNro].Color = color2;
                vertList[vertNro++].Normal = new Vector3(0, 0, -1);

                float X1 = xb * radius1;
                float Y1 = yb * radius1;
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X1, Y1, -frontSide);
                vertList[vertNro].Color = color2;
                vertList[vertNro++].Normal = new Vector3(0, 0, -1);

                float X2 = xa * radius1;
                float Y2 = ya * radius1;
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X2, Y2, -frontSide);
                vertList[vertNro].Color = color2;
                vertList[vertNro++].Normal = new Vector3(0, 0, -1);

                // For example, radius1 = 1, radius2 = 3 and stacks = 4 give a radius step of 0.5
                // and a length step of length / 4 per stack.
                float radiusDelta = (radius2 - radius1) / stacks; //difference between points on same "row"
                float rv = radius1;
                float lengthDelta = length / stacks;//difference between points on same "row"
                float zv = -frontSide;
                float X3 = X2; //last bottom points
                float Y3 = Y2;
                float X4 = X1; //last top points
                float Y4 = Y1;
                
                float z = zv + lengthDelta;
                int lc = color2;
                int rc = color1;
                
                for (int j = 0; j < stacks; j++)
                {
                    // The last stack is pinned to the far end, so rounding in the repeated
                    // additions cannot leave a gap at the back cap.
                    if (j == stacks - 1)
                    {
                        rv = radius2 - radiusDelta;
                        zv = frontSide - lengthDelta;
                        z = frontSide;
                    }
                    else
                    {
                        z = zv + lengthDelta;
                    }

                    // The colour lerps from color2 to color1 over stacks - 1 steps. With stacks =
                    // 3, the row edges get t = 0, 0.5 and 1, and the far edge is clamped to
                    // color1. With a single stack, the row keeps color2 to color1 as initialised.
                    if (1 < stacks)
                    {
                        if (j == 0)
                        {
                            lc = color2;
                        }
                        else
                        {
                            heightFraction = j / (float)(stacks - 1);
                            lc = ColorLerp(color2, color1, heightFraction);
                        }

                        heightFraction = (float)(j + 1) / (float)(stacks - 1);
                        if (1f <= heightFraction)
                        {
                            rc = color1;
                        }
                        else
                        {
                            rc = ColorLerp(color2, color1, heightFraction);
                        }
                    }


                    // Each stack adds a quad v0 v1 v2 v3 as the triangles (v0, v1, v2) and (v2,
                    // v1, v3).
                    indList[indNro++] = vertNro;
                    X1 = X3;
                    Y1 = Y3;
                    vertList[vertNro].Position = new Vector3(X1, Y1, zv);
                    vertList[vertNro++].Color = lc;

                    //Bottom row
                    if (j == 0)
                    {
                        X2 = xb * rv;
                        Y2 = yb * rv;
                    }
                    else
                    {
                        X2 = X4;
                        Y2 = Y4;
                    }

                    indList[indNro++] = vertNro;
                    vertList[vertNro].Position = new Vector3(X2, Y2, zv);
                    vertList[vertNro++].Color = lc;

                    X3 = X2 = xa * (rv + radiusDelta);
                    Y3 = Y2 = ya * (rv + radiusDelta);
                    indList[indNro++] = vertNro;
                    vertList[vertNro].Position = new Vector3(X2, Y2, z);
                    vertList[vertNro++].Color = rc;

                    indList[indNro++] = vertNro - 1;
                    indList[indNro++] = vertNro - 2;

                    X4 = X2 = xb * (rv + radiusDelta);
                    Y4 = Y2 = yb * (rv + radiusDelta);
                    indList[indNro++] = vertNro;
                    vertList[vertNro].Position = new Vector3(X2, Y2, z);
                    vertList[vertNro++].Color = rc;

                    //Normal
                    Vector3 fNormal = GetNormal(ref vertList, (int)vertNro - 4);

                    // A zero normal means the first triangle is degenerate, for example where the
                    // radius reaches 0. The normal is then rebuilt from the second triangle's
                    // edges.
                    if (fNormal.X == 0f && fNormal.Y == 0f && fNormal.Z == 0f)
                    {
                        Vector3 edge1 = new Vector3(vertList[indList[indNro - 3]].Position.X - vertList[indList[indNro - 1]].Position.X,
                                                    vertList[indList[indNro - 3]].Position.Y - vertList[indList[indNro - 1]].Position.Y,
                                                    vertList[indList[indNro - 3]].Position.Z - vertList[indList[indNro - 1]].Position.Z);
                        Vector3 edge2 = new Vector3(vertList[indList[indNro - 2]].Position.X - vertList[indList[indNro - 1]].Position.X,
                                                    vertList[indList[indNro - 2]].Position.Y - vertList[indList[indNro - 1]].Position.Y,
                                                    vertList[indList[indNro - 2]].Position.Z - vertList[indList[indNro - 1]].Position.Z);
                        fNormal = Vector3.Normalize(Vector3.Cross(edge1, edge2));
                    }
                    for (uint k = vertNro - 4; k < vertNro; k++)
                        vertList[k].Normal = fNormal;
                    //Normal End

                    rv += radiusDelta;
                    zv += lengthDelta;
                }

                //Back
                X1 = xb * radius2;
                Y1 = yb * radius2;
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X1, Y1, frontSide);
                vertList[vertNro].Color = color1;
                vertList[vertNro++].Normal = new Vector3(0, 0, 1);

                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(0, 0, frontSide);
                vertList[vertNro].Color = color1;
                vertList[vertNro++].Normal = new Vector3(0, 0, 1);

                X1 = xa * radius2;
                Y1 = ya * radius2;
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X1, Y1, frontSide);
                vertList[vertNro].Color = color1;
                vertList[vertNro++].Normal = new Vector3(0, 0, 1);

                // Advancing theta after the cap keeps the front cap, the side and the back cap of
                // one wedge on the same angles.
                theta += delta;
            }
            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                dd.Indices16 = ConvertIndices32To16(indList);
            else
                dd.Indices32 = indList;

            dd.PrimitiveVerticesWithNormals = vertList;
            dd.MarkVertexDataDirty();

            return dd;
        }

        /// <summary>
        /// Builds a UV sphere centred on the origin with poles on the Y axis. It has one vertex at
        /// each pole and stacks - 1 rings of slices vertices each.
        /// </summary>
        public override DrawData CreateSphere(float radius, int slices, int stacks)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;

            float dx;
            float dy;
            float dz;
            float angleY;
            float angleXZ;
            float cY;
            float r1;
            uint vertId = 0;
            int white = ColorRD.White.ToArgb();

            // The array is sized for stacks + 1 rings but only stacks - 1 are filled, and it is
            // trimmed below. For stacks = 4 and slices = 6, 32 slots are allocated and 2 + 3 × 6 =
            // 20 are used.
            PositionNormalColored[] verts = new PositionNormalColored[2 + (stacks + 1) * slices];
            // The index count is a top fan and a bottom fan of slices triangles each, plus (stacks
            // - 2) bands of slices quads. For stacks = 4 and slices = 6, that is 36 + 72 = 108.
            uint[] indices = new uint[slices * 3 * 2 + (stacks - 2) * 6 * slices];

            verts[vertId].Position = new Vector3(0, radius, 0);
            verts[vertId].Color = white;
            verts[vertId++].Normal = new Vector3(0, 1, 0);
            double deltaY = Math.PI / stacks;
            double deltaXZ = (2 * Math.PI) / slices;
            for (int i = 1; i < stacks; i++)
            {
                if (i == stacks)
                    angleY = (float)Math.PI;
                else
                    angleY = (float)(i * deltaY);
                // Ring i sits at polar angle i·π/stacks. Its height is r·cos and its ring radius
                // is r·sin.
                cY = (float)(radius * Math.Cos(angleY));
                r1 = (float)((Math.Sin(angleY)) * radius);
                for (int j = 0; j < slices; j++)
                {
                    if (j == slices)
                        angleXZ = 0;
                    else
                        angleXZ = (float)(j * deltaXZ);
                    dx = (float)(r1 * Math.Cos(angleXZ));
                    dz = (float)(r1 * Math.Sin(angleXZ));
                    verts[vertId].Position = new Vector3(dx, cY, dz);
                    verts[vertId].Color = white;
                    verts[vertId++].Normal = Vector3.Normalize(new Vector3(dx, cY, dz));
                }
            }
            verts[vertId].Position = new Vector3(0, -radius, 0);
            verts[vertId].Color = white;
            verts[vertId++].Normal = new Vector3(0, -1, 0);
            // Shrinks the vertex array to the count actually written, so no unused zeroed vertices
            // reach the buffer.
            if (verts.Length != vertId)
                Array.Resize(ref verts, (int)vertId);

            int indexId = 0;
			// Top fan: the north pole, vertex 0, connects to ring 0. The last triangle wraps back
			// to vertex 1.
			for (uint i = 1; i <= slices; i++)
			{
				indices[indexId++] = 0;
				if (i == slices)
					indices[indexId++] = 1;
                else
                    indices[indexId++] = i + 1;
                indices[indexId++] = i;
            }
            uint currVert = 1;
            uint last = (uint)slices;
			for (uint i = 0; i < stacks - 2; i++)
			{
				for (uint j = 0; j < slices; j++)
                {
                    uint nextVert = 0;
                    // Ring r starts at vertex 1 + r·slices. baseVert is the same column one ring
                    // further down.
                    uint baseVert = currVert + (i + 1) * last + j;

                    uint baseVert2 = 0;
                    // The last column wraps to column 0 of the same rings to close the band.
                    if (j == slices - 1)
                    {
                        nextVert = currVert + i * last;
                        baseVert2 = currVert + (i + 1) * last;
                    }
                    else
                    {
                        nextVert = currVert + i * last + j + 1;
                        baseVert2 = currVert + (i + 1) * last + j + 1;
                    }

                    indices[indexId++] = currVert + i * last + j;
                    indices[indexId++] = nextVert;
                    indices[indexId++] = baseVert;

                    indices[indexId++] = baseVert;
                    indices[indexId++] = nextVert;
                    indices[indexId++] = (uint)(baseVert2);
                }
            }

            uint lastVert = vertId - 1;
            // currVert is the first vertex of the last ring, which lies just before the south
            // pole.
            currVert = (uint)(lastVert - last);
            for (uint i = 0; i < slices; i++)
            {
                indices[indexId++] = lastVert;
                // The last triangle of the bottom fan wraps from the ring's final vertex back to
                // its first.
                if (i == slices - 1)
                {
                    indices[indexId++] = lastVert - 1;
                    indices[indexId++] = currVert;
                }
                else
                {
                    indices[indexId++] = currVert + i;
                    indices[indexId++] = currVert + i + 1;
                }
            }

            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                dd.Indices16 = ConvertIndices32To16(indices);
            else
                dd.Indices32 = indices;
            dd.PrimitiveVerticesWithNormals = verts;
            dd.MarkVertexDataDirty();

            return dd;
        }

        public override void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ)
        {
            GetEngineMeshPoints(mesh as EngineMesh, wMatrix, out aX, out aY, out aZ);
        }

        /// <summary>
        /// Swaps the mesh texture in place without rebuilding the geometry. A negative TextureID
        /// means no texture is held yet, so nothing is disposed.
        /// </summary>
        public override void UpdateMeshBitmap(EngineMesh mesh, IBitmapData bitmap)
        {
            if (mesh != null)
            {
                EngineMesh cMesh = mesh;
                cMesh.Material.texture = bitmap;
                DrawData3DDirectX dd = cMesh.DrawData as DrawData3DDirectX;
                if (0 <= dd.TextureID)
                    DisposeTexture(dd.TextureID);
                dd.TextureID = CreateTexture(bitmap, 255);
            }
        }

        /// <summary>
        /// Changing colours needs a full geometry rebuild, because colours are baked into every
        /// expanded vertex.
        /// </summary>
        public override void UpdateMeshColors(EngineMesh mesh, int[] colors)
        {
            if (mesh != null)
            {
                EngineMesh cMesh = mesh;
                cMesh.UpdateColors(colors);
                UpdateMeshDrawData(cMesh);
            }
        }

        public override void DisposeMesh(ref object mesh)
        {
            // A mesh is either a Direct3D Mesh or a DrawData3DDirectX. Any other type is not
            // disposed but still has its reference cleared.
            Mesh d = mesh as Mesh;
            if (d != null)
                d.Dispose();
            else if (mesh is DrawData3DDirectX)
                RenderingEngine.DrawData.DisposeAndNull(ref mesh);
            // The caller's reference is always cleared, so a second call for the same mesh finds
            // null and does nothing.
            mesh = null;
        }

        public override int GetDirectX()
        {
            return 9;
        }

        public override int IndexBufferMaxSize()
        {
            return m_iIndexBufferMaxSize;
        }

        public override bool IsAntiAliasSupported()
        {
            return m_bIsAntiAliasSupported;
        }

        public override bool ReusingAATextureAsRenderTargetSupported()
        {
            return m_bReusingAATextureAsRenderTargetSupported;
        }

        public override void SetRenderState(RenderingDefinitions.RenderState state, float value)
        {
            // Direct3D 9 render states take a 32-bit DWORD, so a float state such as point size or
            // depth bias goes in as its raw IEEE bit pattern, not as a rounded integer. For
            // example, 1.0f goes in as 0x3F800000.
            m_dxDevice.SetRenderState((RenderState)state, BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
        }

        public override void SetRenderState(RenderingDefinitions.RenderState state, bool value)
        {
            m_dxDevice.SetRenderState((RenderState)state, value);
            // The active effect keeps its own clip flag. When clipping is toggled, the flag is
            // copied into the effect's "ClipEnable" parameter so that shader rendering matches the
            // fixed-function state.
            if (m_currentEffect != null)
                switch (state)
                {
                    case RenderingDefinitions.RenderState.Clipping:
                        CurrentEffectSetValue("ClipEnable", value);
                        break;
                }
        }

        public override void SetRenderState(RenderingDefinitions.RenderState state, int value)
        {
            m_dxDevice.SetRenderState((RenderState)state, value);
        }

        public override void SetSamplerState(int sampler, RenderingDefinitions.SamplerState state, RenderingDefinitions.TextureFilter value)
        {
            if (m_dxDevice != null)
                m_dxDevice.SetSamplerState(sampler, (SamplerState)state, (TextureFilter)value);
        }

        public override void SetSamplerState(int sampler, RenderingDefinitions.SamplerState state, RenderingDefinitions.TextureAddress value)
        {
            if (m_dxDevice != null)
                m_dxDevice.SetSamplerState(sampler, (SamplerState)state, (TextureAddress)value);
        }

        public override void SetSamplerState(int sampler, RenderingDefinitions.SamplerState state, int value)
        {
            // This overload casts the raw int to TextureAddress, whatever the sampler state is.
            // That is harmless because the cast only relabels the number and the device gets the
            // same value.
            if (m_dxDevice != null)
                m_dxDevice.SetSamplerState(sampler, (SamplerState)state, (TextureAddress)value);
        }

        public override bool SupportGettingSamplerState()
        {
            // Sampler state can be read back only on a Direct3D 9Ex device, so support follows
            // m_bDirect3DIsEx.
            return m_bDirect3DIsEx;
        }


    }
}
