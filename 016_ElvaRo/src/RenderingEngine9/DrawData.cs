/*
 * Holds the Direct3D 9 side of draw data: a font cache, vertex and index buffer subclasses that
 * remember their rendering engine, and draw-data classes. The draw-data classes carry vertex
 * arrays, 16- or 32-bit index arrays, line settings and a texture ID. DrawDataDirectXBase tracks
 * its texture by ID and releases it through the RenderingEngine9 it was created with; a copy
 * shares the ID and adds a reference for it. DrawData3DDirectX adds one vertex array per vertex
 * format, and its count and merge methods use the first non-null one. It also adds instancing
 * arrays and GPU buffers, which it disposes. Merging takes two steps: ResizeByType grows the
 * target arrays, then Append writes a source's vertices and rebased indices into the new space.
 */
using System;
using System.Collections.Generic;

using SharpDX;
using SharpDX.Direct3D9;


using System.Drawing;
using ElvaRo.RenderingDefinitions;
using System.Collections.Concurrent;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Maps each SharedFont to its Direct3D 9 font. The dictionary is exposed directly, so callers
    /// add and look up entries themselves.
    /// </summary>
    [Serializable]
    internal class DirectXFontBuffers
    {
        internal Dictionary<SharedFont, SharpDX.Direct3D9.Font> FontBuffers
        {
            get { return m_dictFonts; }
        }

        /// <summary>
        /// Copies the values into an array before disposing, so the loop runs over a snapshot of
        /// the dictionary. Null entries are skipped.
        /// </summary>
        internal void DisposeAll()
        {
            int iCount = m_dictFonts.Values.Count;
            SharpDX.Direct3D9.Font[] fontsd3d9 = new SharpDX.Direct3D9.Font[iCount];
            m_dictFonts.Values.CopyTo(fontsd3d9, 0);
            for (int i = 0; i < iCount; i++)
            {
                if( fontsd3d9[i] != null )
                {
                    fontsd3d9[i].Dispose();                    
                    fontsd3d9[i] = null;
                }    
            }
        }
        private Dictionary<SharedFont, SharpDX.Direct3D9.Font> m_dictFonts = new Dictionary<SharedFont, SharpDX.Direct3D9.Font>();        
    }
    /// <summary>
    /// A vertex buffer that also keeps the rendering engine it belongs to, set once at
    /// construction.
    /// </summary>
    internal class VertexBufferExt : VertexBuffer
    {
        [NonSerialized]
        internal RenderingEngine.IRenderingEngine m_renderDevice;

        public VertexBufferExt(RenderingEngine.IRenderingEngine renderDevice, Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool)
            : base(device, sizeInBytes, usage, format, pool)
        {
            m_renderDevice = renderDevice;
        }

        /// <summary>
        /// Releases the buffer through the VertexBuffer base class's Dispose.
        /// </summary>
        internal void DisposeSkipList()
        {
            base.Dispose();
        }
    }

    /// <summary>
    /// The index buffer counterpart of VertexBufferExt. The sixteenBits argument selects 16-bit
    /// rather than 32-bit indices.
    /// </summary>
    internal class IndexBufferExt : IndexBuffer
    {
        [NonSerialized]
        internal RenderingEngine.IRenderingEngine m_renderDevice;

        public IndexBufferExt(RenderingEngine.IRenderingEngine renderDevice, Device device, int sizeInBytes, Usage usage, Pool pool, bool sixteenBits)
            : base(device, sizeInBytes, usage, pool, sixteenBits)
        {
            m_renderDevice = renderDevice;
        }

        internal void DisposeSkipList()
        {
            base.Dispose();
        }
    }

    internal class DrawDataDirectXBase : RenderingEngine.DrawData
    {
        internal RenderingDefinitions.LineAntialias LineAntiAliasing;
        internal UInt16[] Indices16;
        internal UInt32[] Indices32;

        /// <summary>
        /// Counts from Indices16 when it is set and otherwise from Indices32. If both are set, the
        /// 32-bit array is ignored; if neither is set, it returns 0.
        /// </summary>
        internal int IndexCount
        {
            get
            {
                if (Indices16 != null)
                    return Indices16.Length;
                else if (Indices32 != null)
                    return Indices32.Length;
                else
                    return 0;
            }         
        }

        internal float LineWidth = 1;
        internal RenderingDefinitions.LinePattern LinePattern = RenderingDefinitions.LinePattern.Solid;
        internal int LinePatternScale = 1;
        internal System.Drawing.Color LineColor = System.Drawing.Color.White;
        /// <summary>
        /// A value of -1 means no texture is held. Any value of 0 or more is an ID registered with
        /// m_re.
        /// </summary>
        internal int TextureID = -1;
        internal RenderingEngine.TextureUVBase Texture = null;
        internal RenderingEngine9 m_re = null;

        public DrawDataDirectXBase(RenderingEngine9 re)
        {
            m_re = re;
        }

        /// <summary>
        /// Textures are released only on an explicit dispose, and this happens before m_re is
        /// cleared because ClearTextures needs m_re to reach DisposeTexture. The ID and texture
        /// fields are reset in both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearTextures();
            }
            
            m_re = null;            
            TextureID = -1;
            Texture = null;

            base.Dispose(disposing);
        }

        public override void DisposeTextures()
        {
            base.DisposeTextures();
            ClearTextures();
        }

        /// <summary>
        /// Hands the ID back to the engine once and then sets it to -1, so a second call does
        /// nothing. If m_re is already null, the ID is dropped without calling the engine.
        /// </summary>
        private void ClearTextures()
        {
            if (TextureID >= 0)
            {
                if (m_re != null)
                {
                    m_re.DisposeTexture(this.TextureID);
                }
                TextureID = -1;
            }
            Texture = null;
        }

        /// <summary>
        /// Deep-copies an index array only when it holds elements. A null or empty source array
        /// leaves ddCopy's field as it was.
        /// </summary>
        internal void CopyTo(DrawDataDirectXBase ddCopy)
        {
            if (Indices16 != null && Indices16.Length > 0)
            {
                ddCopy.Indices16 = new UInt16[Indices16.Length];
                Indices16.CopyTo(ddCopy.Indices16, 0);
            }
            if (Indices32 != null && Indices32.Length > 0)
            {
                ddCopy.Indices32 = new UInt32[Indices32.Length];
                Indices32.CopyTo(ddCopy.Indices32, 0);
            }

            // The Texture object is shared by reference. A non-negative TextureID gets one more
            // reference on the engine, matching the DisposeTexture call the copy makes when its
            // own textures are cleared. For this reason m_re must be set whenever TextureID is 0
            // or more.
            ddCopy.Texture = Texture;
            ddCopy.TextureID = TextureID;
            if (ddCopy.TextureID >= 0)
                m_re.AddReferenceToTexture(ddCopy.TextureID, 1);

            ddCopy.LineWidth = this.LineWidth;
            ddCopy.LinePattern = this.LinePattern;
            ddCopy.LinePatternScale = this.LinePatternScale;
            ddCopy.LineAntiAliasing = this.LineAntiAliasing;
            ddCopy.LineColor = this.LineColor;
        }
    }

    internal class DrawData3DDirectX : DrawDataDirectXBase
    {
        internal RenderingDefinitions.DrawDataType3D Type;

        internal PositionNormalColored[] PrimitiveVerticesWithNormals;
        internal PositionColored[] PrimitiveVertices;
        internal PositionValue[] PrimitiveVerticesValue;
        internal PositionNormalTextured[] PositionNormalTextured;
        internal PositionNormalValue[] PositionNormalValue;

        internal Vector3[] Instance3DGeometry;

        internal IndexBufferExt vertexIndexs;
        internal VertexBufferExt vertexBuffer;
        internal VertexBufferExt instanceBuffer;
        internal VertexBufferExt geometryBuffer;

        //Points 
        internal PositionInstancedTexturedColored[] PositionInstancedTexColored;

        internal Vector3[] DxLineVectors;
        internal Vector2[] Instance2DSizes;
        internal Vector3[] Instance3DPos;
        internal Vector3[] Instance3DSizes;
        internal int[] InstanceColor;

        internal float PointWidth;
        internal float PointHeight;
        internal float PointDepth;
        internal bool Is3DPoints;

        public DrawData3DDirectX(RenderingEngine9 re)
            : base(re)
        {
        }

        /// <summary>
        /// The four buffers are disposed only on an explicit dispose. The fields are cleared in
        /// both paths before the base class releases textures.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {                
                if (vertexBuffer != null)
                {
                    vertexBuffer.Dispose();
                }
                if (vertexIndexs != null)
                {
                    vertexIndexs.Dispose();
                }
                if (instanceBuffer != null)
                {
                    instanceBuffer.Dispose();
                }
                if (geometryBuffer != null)
                {
                    geometryBuffer.Dispose();
                }
            }

            vertexBuffer = null;
            vertexIndexs = null;
            instanceBuffer = null;
            geometryBuffer = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the length of the first non-null vertex array, checked in field order, or 0 if
        /// none is set. Once an earlier array is found, the later arrays are ignored.
        /// </summary>
        internal int PrimitiveCount
        {
            get
            {
                if (PrimitiveVerticesWithNormals != null)
                    return PrimitiveVerticesWithNormals.Length;
                else if (PrimitiveVertices != null)
                    return PrimitiveVertices.Length;
                else if (PrimitiveVerticesValue != null)
                    return PrimitiveVerticesValue.Length;
                else if (PositionNormalTextured != null)
                    return PositionNormalTextured.Length;
                else if (PositionNormalValue != null)
                    return PositionNormalValue.Length;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Uses the same order as PrimitiveCount and reads element 0, so the first non-null array
        /// must not be empty. With no array set it returns typeof(object), which ResizeByType
        /// matches to no vertex array.
        /// </summary>
        internal Type GetPrimitiveType()
        {
            if (PrimitiveVerticesWithNormals != null)
                return PrimitiveVerticesWithNormals[0].GetType();
            else if (PrimitiveVertices != null)
                return PrimitiveVertices[0].GetType();
            else if (PrimitiveVerticesValue != null)
                return PrimitiveVerticesValue[0].GetType();
            else if (PositionNormalTextured != null)
                return PositionNormalTextured[0].GetType();
            else if (PositionNormalValue != null)
                return PositionNormalValue[0].GetType();
            else
                return new object().GetType();
        }

        /// <summary>
        /// Resizes the vertex array that matches type to count elements. Array.Resize keeps
        /// existing elements, pads with default values, and creates the array if it was null.
        /// Example: a target holding 100 PositionColored vertices and 150 16-bit indices, about to
        /// receive 4 vertices and 6 indices, is called with count 104 and indexCount 156. An
        /// unmatched type changes no vertex array but still resizes the indices.
        /// </summary>
        internal void ResizeByType(Type type, int count, int indexCount)
        {
            if (type == typeof(PositionNormalColored))
            {
                Array.Resize(ref PrimitiveVerticesWithNormals, count);
            }
            else if (type == typeof(PositionColored))
            {
                Array.Resize(ref PrimitiveVertices, count);
            }
            else if (type == typeof(PositionValue))
            {
                Array.Resize(ref PrimitiveVerticesValue, count);
            }
            else if (type == typeof(PositionNormalTextured))
            {
                Array.Resize(ref PositionNormalTextured, count);
            }
            else if (type == typeof(PositionNormalValue))
            {
                Array.Resize(ref PositionNormalValue, count);
            }

            // Only one index array is resized, with Indices16 taking priority. If neither exists,
            // no index array is created.
            if (Indices16 != null)
                Array.Resize(ref Indices16, indexCount);
            else if (Indices32 != null)
                Array.Resize(ref Indices32, indexCount);
        }

        /// <summary>
        /// Copies all of source's vertices to dstVerticeStartIndex and writes its indices from
        /// dstIndiceStartIndex, each raised by dstVerticeStartIndex. The target array is chosen by
        /// which of this object's arrays is non-null, so source must use the same vertex format.
        /// Both target arrays must already be large enough, which ResizeByType arranges.
        /// </summary>
        internal void Append(DrawData3DDirectX source, int dstVerticeStartIndex, int dstIndiceStartIndex)
        {
            if (PrimitiveVerticesWithNormals != null)
                System.Array.Copy(source.PrimitiveVerticesWithNormals, 0, PrimitiveVerticesWithNormals, dstVerticeStartIndex, source.PrimitiveVerticesWithNormals.Length);
            else if (PrimitiveVertices != null)
                System.Array.Copy(source.PrimitiveVertices, 0, PrimitiveVertices, dstVerticeStartIndex, source.PrimitiveVertices.Length);
            else if (PrimitiveVerticesValue != null)
                System.Array.Copy(source.PrimitiveVerticesValue, 0, PrimitiveVerticesValue, dstVerticeStartIndex, source.PrimitiveVerticesValue.Length);
            else if (PositionNormalTextured != null)
                System.Array.Copy(source.PositionNormalTextured, 0, PositionNormalTextured, dstVerticeStartIndex, source.PositionNormalTextured.Length);
            else if (PositionNormalValue != null)
                System.Array.Copy(source.PositionNormalValue, 0, PositionNormalValue, dstVerticeStartIndex, source.PositionNormalValue.Length);

            // Continuing the example with dstVerticeStartIndex 100 and dstIndiceStartIndex 150,
            // source indices 0,1,2,2,1,3 become 100,101,102,102,101,103 in slots 150 to 155. The
            // index width follows source, so this object needs an index array of the same width.
            // In the default unchecked context, a 16-bit sum above 65535 wraps around.
            if (source.Indices16 != null)
            {
                for (int i = 0; i < source.IndexCount; i++)
                {
                    this.Indices16[i + dstIndiceStartIndex] = (UInt16)(source.Indices16[i] + dstVerticeStartIndex);     
                }
            }
            else if (source.Indices32 != null)
            {
                for (int i = 0; i < source.IndexCount; i++)
                {
                    this.Indices32[i + dstIndiceStartIndex] = (UInt32)(source.Indices32[i] + dstVerticeStartIndex);
                }
            }
        }


        /// <summary>
        /// Builds a new object on the same engine. CopyTo brings over the line settings and the
        /// texture along with its extra reference.
        /// </summary>
        public override RenderingEngine.DrawData Copy()
        {
            base.Copy();
            DrawData3DDirectX dd3dDX = new DrawData3DDirectX(m_re);
            CopyTo(dd3dDX);

            dd3dDX.Type = Type;
            if (PrimitiveVerticesWithNormals != null)
            {
                dd3dDX.PrimitiveVerticesWithNormals = new PositionNormalColored[this.PrimitiveVerticesWithNormals.Length];
                System.Array.Copy(this.PrimitiveVerticesWithNormals, dd3dDX.PrimitiveVerticesWithNormals, this.PrimitiveVerticesWithNormals.Length);
            }
            if (PrimitiveVertices != null)
            {
                dd3dDX.PrimitiveVertices = new PositionColored[this.PrimitiveVertices.Length];
                System.Array.Copy(this.PrimitiveVertices, dd3dDX.PrimitiveVertices, this.PrimitiveVertices.Length);
            }
            if (PrimitiveVerticesValue != null)
            {
                dd3dDX.PrimitiveVerticesValue = new PositionValue[this.PrimitiveVerticesValue.Length];
                System.Array.Copy(this.PrimitiveVerticesValue, dd3dDX.PrimitiveVerticesValue, this.PrimitiveVerticesValue.Length);
            }
            if (PositionNormalTextured != null)
            {
                dd3dDX.PositionNormalTextured = new PositionNormalTextured[PositionNormalTextured.Length];
                System.Array.Copy(PositionNormalTextured, dd3dDX.PositionNormalTextured, PositionNormalTextured.Length);
            }
            if (PositionNormalValue != null)
            {
                dd3dDX.PositionNormalValue = new PositionNormalValue[PositionNormalValue.Length];
                System.Array.Copy(PositionNormalValue, dd3dDX.PositionNormalValue, PositionNormalValue.Length);
            }
            if (PositionInstancedTexColored != null)
            {
                dd3dDX.PositionInstancedTexColored = new PositionInstancedTexturedColored[PositionInstancedTexColored.Length];
                System.Array.Copy(PositionInstancedTexColored, dd3dDX.PositionInstancedTexColored, PositionInstancedTexColored.Length);
            }
            // Index arrays are copied again here, which also carries over empty arrays that CopyTo
            // skips.
            if (this.Indices16 != null)
            {
                dd3dDX.Indices16 = new UInt16[Indices16.Length];
                System.Array.Copy(Indices16, dd3dDX.Indices16, Indices16.Length);
            }
            if (this.Indices32 != null)
            {
                dd3dDX.Indices32 = new UInt32[Indices32.Length];
                System.Array.Copy(Indices32, dd3dDX.Indices32, Indices32.Length);
            }

            // The instance, geometry and line-vector arrays are shared by reference, so editing
            // their elements through either object affects both. The Direct3D buffers are not
            // copied; the copy starts with none, and its Dispose leaves the original's buffers
            // alone.
            dd3dDX.Instance2DSizes = Instance2DSizes;
            dd3dDX.Instance3DSizes = Instance3DSizes;
            dd3dDX.Instance3DPos = Instance3DPos;
            dd3dDX.InstanceColor = InstanceColor;
            dd3dDX.Instance3DGeometry = Instance3DGeometry;
            dd3dDX.DxLineVectors = DxLineVectors;
            dd3dDX.PointWidth = PointWidth;
            dd3dDX.PointHeight = PointHeight;
            dd3dDX.PointDepth = PointDepth;
            dd3dDX.Is3DPoints = Is3DPoints;

            return dd3dDX;
        }
    }
}
