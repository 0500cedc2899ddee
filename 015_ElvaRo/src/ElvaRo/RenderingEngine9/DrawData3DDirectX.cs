/*
 * Holds the CPU-side vertex and index data for one 3D drawing primitive, along with the Direct3D 9
 * buffers built from it. PrimitiveCount, GetPrimitiveType and Append all pick the first non-null
 * of five vertex arrays in the same fixed order, so if two are set the later one is ignored there.
 * ResizeByType presizes the destination arrays before Append writes source data into them at given
 * vertex and index offsets, shifting the source indices. Copy builds a new instance with its own
 * vertex and index arrays but shares the instancing arrays.
 */
using System;
using SharpDX;
using SharpDX.Direct3D9;

using RenderingDefinitions = ElvaRo.RenderingDefinitions;
using RenderingEngine = ElvaRo.RenderingEngine;
using System.Windows.Shapes;
using ElvaRo;


namespace ElvaRo.RenderingEngine9
{
    internal class DrawData3DDirectX : DrawDataDirectXBase
    {
        #region Variables
        /// <summary>
        /// Primitive type
        /// </summary>
        internal RenderingDefinitions.DrawDataType3D Type;


        /// <summary>
        /// Five alternative vertex arrays follow; the checks below test them in this declaration
        /// order.
        /// </summary>
        internal PositionNormalColored[] PrimitiveVerticesWithNormals;
        internal PositionColored[] PrimitiveVertices;
        internal PositionValue[] PrimitiveVerticesValue;
        internal PositionNormalTextured[] PositionNormalTextured;
        internal PositionNormalValue[] PositionNormalValue;
        internal SharpDX.Vector3[] Instance3DGeometry;
        /// <summary>
        /// Vertices index buffer
        /// </summary>
        internal IndexBufferExt vertexIndexs;
        /// <summary>
        /// Vertice vertex buffer
        /// </summary>
        internal VertexBufferExt vertexBuffer;
        /// <summary>
        /// Instancing  vertex buffer
        /// </summary>
        internal VertexBufferExt instanceBuffer;
        /// <summary>
        /// Instance's geometry
        /// </summary>
        internal VertexBufferExt geometryBuffer;

        /// <summary>
        /// Line primitives (rectagles, lines, quiver primitives)
        /// </summary>
        internal PositionInstancedTexturedColored[] PositionInstancedTexColored;
        /// <summary>
        /// As vectors
        /// </summary>
        internal SharpDX.Vector3[] DxLineVectors;

        #region Data for Instancing

        /// <summary>
        /// Per-instance data; Copy hands these arrays to the clone by reference, so changing an
        /// element in one instance changes it in the other.
        /// </summary>
        internal SharpDX.Vector2[] Instance2DSizes;
        internal SharpDX.Vector3[] Instance3DPos;
        internal SharpDX.Vector3[] Instance3DSizes;
        internal Int32[] InstanceColor;
        #endregion

        #region Data for instancing, no colored points
        internal float PointWidth;
        internal float PointHeight;
        internal float PointDepth;
        internal Boolean Is3DPoints;
        #endregion
        #endregion

        public DrawData3DDirectX(RenderingEngine9 re): base(re)
        {
        }

        /// <summary>
        /// GPU buffers are released only on an explicit dispose; the references are cleared in both
        /// cases, and the base class then handles texture cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            { 
                if(vertexBuffer != null)
                    vertexBuffer.Dispose();
                if(vertexIndexs != null)
                    vertexIndexs.Dispose();
                if (instanceBuffer != null)
                    instanceBuffer.Dispose();
                if (geometryBuffer != null)
                    geometryBuffer.Dispose();
            }
            vertexBuffer = null;
            vertexIndexs = null;
            instanceBuffer = null;
            geometryBuffer = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the element count of the first non-null vertex array, which is a vertex count
        /// rather than a count of triangles or lines; 0 when every vertex array is null.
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
                return 0;
            }


        }
        /// <summary>
        /// Reports the struct type of the active vertex array by reading its first element, so that
        /// array must hold at least one element; with no vertex array it returns typeof(object),
        /// which ResizeByType matches to nothing.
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

            return new object().GetType();
        }

        /// <summary>
        /// Resizes the vertex array whose element type equals type to count, and the index array
        /// already in use to indexCount; a type outside the five vertex structs leaves the vertex
        /// arrays unchanged, and with no index array none is created.
        /// </summary>
        internal void ResizeByType(Type type, int count, int indexCount)
        {
            if(type == typeof(PositionNormalColored))
                Array.Resize(ref PrimitiveVerticesWithNormals, count);
            else if(type == typeof(PositionColored))
                Array.Resize(ref PrimitiveVertices, count);
            else if(type == typeof(PositionValue))
                Array.Resize(ref PrimitiveVerticesValue, count);
            else if (type == typeof(PositionNormalTextured))
                Array.Resize(ref PositionNormalTextured, count);
            else if (type == typeof(PositionNormalValue))
                Array.Resize(ref PositionNormalValue, count);

            // Indices16 wins when both index arrays exist, matching IndexCount in the base class.
            if (Indices16 != null)
                Array.Resize(ref Indices16, indexCount);
            else if (Indices32 != null)
                Array.Resize(ref Indices32, indexCount);
        }

        /// <summary>
        /// As source data. No data validation done.
        /// </summary>
        internal void Append(DrawData3DDirectX source, int dstVerticeStartIndex, int dstIndiceStartIndex)
        {
            // The arrays must already be large enough, for example after ResizeByType; Array.Copy
            // and the indexed writes below throw rather than grow them. The assertion runs only in
            // debug builds.
            System.Diagnostics.Debug.Assert((dstVerticeStartIndex < (this.PrimitiveCount + source.PrimitiveCount)));
            // The source must hold the same kind of vertex array as this instance, because only
            // the array chosen here is read from it.
            if(PrimitiveVerticesWithNormals != null)
                Array.Copy(source.PrimitiveVerticesWithNormals, 0, PrimitiveVerticesWithNormals, dstVerticeStartIndex, source.PrimitiveVerticesWithNormals.Length);
            else if (PrimitiveVertices != null)
                Array.Copy(source.PrimitiveVertices, 0, PrimitiveVertices, dstVerticeStartIndex, source.PrimitiveVertices.Length);
            else if (PrimitiveVerticesValue != null)
                Array.Copy(source.PrimitiveVerticesValue, 0, PrimitiveVerticesValue, dstVerticeStartIndex, source.PrimitiveVerticesValue.Length);
            else if (PositionNormalTextured != null)
                Array.Copy(source.PositionNormalTextured, 0, PositionNormalTextured, dstVerticeStartIndex, source.PositionNormalTextured.Length);
            else if (PositionNormalValue != null)
                Array.Copy(source.PositionNormalValue, 0, PositionNormalValue, dstVerticeStartIndex, source.PositionNormalValue.Length);

            // Each source index is shifted by dstVerticeStartIndex so it still points at its own
            // vertex; e.g. source indices 0, 1, 2 appended at vertex 100 and index 30 become 100,
            // 101, 102 in slots 30 to 32. The source's index width decides which destination array
            // is written.
            if (source.Indices16 != null)
            {
                // The ushort cast keeps only 16 bits, so in an unchecked context a shifted index
                // above 65535 wraps around.
                for (int i = 0; i < source.IndexCount; i++)
                    this.Indices16[i + dstIndiceStartIndex] = (ushort)(source.Indices16[i] + dstVerticeStartIndex);
            }
            else if (source.Indices32 != null)
            {
                for (int i = 0; i < source.IndexCount; i++)
                    this.Indices32[i + dstIndiceStartIndex] = (uint)(source.Indices32[i] + dstVerticeStartIndex);
            }
        }


        /// <summary>
        /// The new instance gets its own vertex and index arrays; the GPU buffers are not copied,
        /// so the clone starts without them.
        /// </summary>
        public override RenderingEngine.DrawData Copy()
        {
            base.Copy();
            DrawData3DDirectX n = new DrawData3DDirectX(m_re);

            
            
            // CopyTo transfers index data, line settings and the texture, adding an engine
            // reference when the TextureID is shared.
            this.CopyTo(n);

            n.Type = this.Type;
            
            // Every non-null array is copied here, including empty ones.
            if (PrimitiveVerticesWithNormals != null)
            {
                n.PrimitiveVerticesWithNormals = new PositionNormalColored[PrimitiveVerticesWithNormals.Length];
                Array.Copy(PrimitiveVerticesWithNormals, n.PrimitiveVerticesWithNormals, PrimitiveVerticesWithNormals.Length);
            }
            if (PrimitiveVertices != null)
            {
                n.PrimitiveVertices = new PositionColored[PrimitiveVertices.Length];
                Array.Copy(PrimitiveVertices, n.PrimitiveVertices, PrimitiveVertices.Length);
            }
            if (PrimitiveVerticesValue != null)
            {
                n.PrimitiveVerticesValue = new PositionValue[PrimitiveVerticesValue.Length];
                Array.Copy(PrimitiveVerticesValue, n.PrimitiveVerticesValue, PrimitiveVerticesValue.Length);
            }
            if (PositionNormalTextured != null)
            {
                n.PositionNormalTextured = new PositionNormalTextured[PositionNormalTextured.Length];
                Array.Copy(PositionNormalTextured, n.PositionNormalTextured, PositionNormalTextured.Length);
            }
            if (PositionNormalValue != null)
            {
                n.PositionNormalValue = new PositionNormalValue[PositionNormalValue.Length];
                Array.Copy(PositionNormalValue, n.PositionNormalValue, PositionNormalValue.Length);
            }

            if (PositionInstancedTexColored != null)
            {
                n.PositionInstancedTexColored = new PositionInstancedTexturedColored[PositionInstancedTexColored.Length];
                Array.Copy(PositionInstancedTexColored, n.PositionInstancedTexColored, PositionInstancedTexColored.Length);
            }
            if (Indices16 != null)
            {
                n.Indices16 = new UInt16[Indices16.Length];
                Array.Copy(Indices16, n.Indices16, Indices16.Length);
            }
            if (Indices32 != null)
            {
                n.Indices32 = new UInt32[Indices32.Length];
                Array.Copy(Indices32, n.Indices32, Indices32.Length);
            }

            // Instancing arrays and line vectors are shared with the clone, not duplicated.
            n.Instance2DSizes = Instance2DSizes;
            n.Instance3DSizes = Instance3DSizes;
            n.Instance3DPos = Instance3DPos;
            n.InstanceColor = InstanceColor;
            n.Instance3DGeometry = Instance3DGeometry;
            n.DxLineVectors = DxLineVectors;
            n.PointWidth = PointWidth;
            n.PointHeight = PointHeight;
            n.PointDepth = PointDepth;
            n.Is3DPoints = Is3DPoints;
            

            return n;
        }  
    }
}
