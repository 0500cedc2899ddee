using System;
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Draw data of the Direct3D 11 engine. It holds one vertex array at a time as its source
    /// (CurrentVectorSource, set by UpdateVertexCountStrideAndSource), with the optional index,
    /// instance and texture data, and the device buffers the engine uploads them to.
    /// </summary>
    internal class DrawData11 : DrawData
    {
        /// <summary>
        /// Which vertex array is the source of the vertex buffer.
        /// </summary>
        internal enum VectorSource
        {
            Unknown,
            None,
            V2CI,
            TV2,
            TV3,
            V2V,
            V3NCI,
            V3NV,
            V3CI,
            V3V,
            Hairline,
            VR,
            NONE = None
        }

        internal RenderingEngine11 m_re;

        // Vertex sources. UpdateVertexCountStrideAndSource takes the first one set, in this order.
        internal Vector2ColorInt[] V2CI;
        internal TextureVector2[] TV2;
        internal TextureVector3[] TV3;
        internal Vector2Value[] V2V;
        internal Vector3Normal3ColorInt[] V3NCI;
        internal Vector3Normal3Value[] V3NV;
        internal Vector3ColorInt[] V3CI;
        internal Vector3Value[] V3V;
        internal Vector3[] Hairline;

        internal VectorSource CurrentVectorSource = VectorSource.Unknown;
        internal int VertexCount;
        internal int VertexStride;

        internal uint[] Index;
        internal uint[] OriginalIndex;
        internal int IndexCount;

        internal BufferWrapper VertexBuffer;
        internal Buffer IndexBuffer;
        /// <summary>
        /// True when the buffers were handed in ready-made and no vertex array stands behind them.
        /// </summary>
        internal bool PureBuffers;
        internal InputLayout InputLayout;
        internal PrimitiveTopology PrimitiveTopology = PrimitiveTopology.TriangleList;

        internal int TextureID = -1;
        internal TextureUV Texture;
        internal ShaderResourceView PixelShaderView;

        internal float LineWidth = 1;
        internal LineJointMitering LineJointMitering;
        internal int HairlineColor;

        // Instancing: one shape drawn at many positions.
        internal PointFloat[] Instance2DPos;
        internal Vector3[] Instance3DPos;
        internal Vector2[] Instance2DSizes;
        internal Vector3[] Instance3DSizes;
        internal int[] InstanceColor;
        internal Buffer InstancePosBuffer;
        internal Buffer Instance2DSizeBuffer;
        internal Buffer Instance3DSizeBuffer;
        internal Buffer InstanceColorBuffer;
        internal int InstanceCount;
        internal int InstanceStride;
        internal float PointWidth;
        internal float PointHeight;
        internal float PointDepth;
        internal bool UseGSForRectangle;

        public DrawData11(RenderingEngine11 re)
        {
            m_re = re;
        }

        internal bool HasInstanceColorData
        {
            get { return InstanceColor != null && InstanceColor.Length > 0; }
        }

        internal bool HasInstanceSizeData
        {
            get { return (Instance2DSizes != null && Instance2DSizes.Length > 0) || (Instance3DSizes != null && Instance3DSizes.Length > 0); }
        }

        /// <summary>
        /// The array of the current vertex source, or null.
        /// </summary>
        internal object ActArr
        {
            get
            {
                switch (CurrentVectorSource)
                {
                    case VectorSource.V2CI: return V2CI;
                    case VectorSource.TV2: return TV2;
                    case VectorSource.TV3: return TV3;
                    case VectorSource.V2V: return V2V;
                    case VectorSource.V3NCI: return V3NCI;
                    case VectorSource.V3NV: return V3NV;
                    case VectorSource.V3CI: return V3CI;
                    case VectorSource.V3V: return V3V;
                    case VectorSource.Hairline: return Hairline;
                    default: return null;
                }
            }
        }

        internal Type ActArrType
        {
            get { object arr = ActArr; return arr == null ? null : arr.GetType(); }
        }

        /// <summary>
        /// The current vertex array, typed at run time, for the generic buffer upload.
        /// </summary>
        internal dynamic ActiveArrayDynamic
        {
            get { return ActArr; }
        }

        /// <summary>
        /// Vertices in the current vertex source.
        /// </summary>
        internal int BufferLength
        {
            get { Array arr = ActArr as Array; return arr == null ? 0 : arr.Length; }
        }

        /// <summary>
        /// Picks the first vertex array that is set as the source, and takes the vertex count
        /// from its length and the stride from its element size. With none set, the source is
        /// None and the count 0; the stride is kept.
        /// </summary>
        internal void UpdateVertexCountStrideAndSource()
        {
            if (V2CI != null) Set(VectorSource.V2CI, V2CI);
            else if (TV2 != null) Set(VectorSource.TV2, TV2);
            else if (TV3 != null) Set(VectorSource.TV3, TV3);
            else if (V2V != null) Set(VectorSource.V2V, V2V);
            else if (V3NCI != null) Set(VectorSource.V3NCI, V3NCI);
            else if (V3NV != null) Set(VectorSource.V3NV, V3NV);
            else if (V3CI != null) Set(VectorSource.V3CI, V3CI);
            else if (V3V != null) Set(VectorSource.V3V, V3V);
            else if (Hairline != null) Set(VectorSource.Hairline, Hairline);
            else
            {
                CurrentVectorSource = VectorSource.None;
                VertexCount = 0;
            }
        }

        private void Set<T>(VectorSource source, T[] array) where T : struct
        {
            CurrentVectorSource = source;
            VertexCount = array.Length;
            VertexStride = Marshal.SizeOf(typeof(T));
        }

        /// <summary>
        /// A copy with its own vertex, index and instance arrays. Device buffers are not copied:
        /// the copy uploads its own.
        /// </summary>
        public new DrawData11 Copy()
        {
            DrawData11 dd = (DrawData11)MemberwiseClone();
            dd.CopyArraysAndClearBuffers();
            return dd;
        }

        protected void CopyArraysAndClearBuffers()
        {
            V2CI = (Vector2ColorInt[])V2CI?.Clone();
            TV2 = (TextureVector2[])TV2?.Clone();
            TV3 = (TextureVector3[])TV3?.Clone();
            V2V = (Vector2Value[])V2V?.Clone();
            V3NCI = (Vector3Normal3ColorInt[])V3NCI?.Clone();
            V3NV = (Vector3Normal3Value[])V3NV?.Clone();
            V3CI = (Vector3ColorInt[])V3CI?.Clone();
            V3V = (Vector3Value[])V3V?.Clone();
            Hairline = (Vector3[])Hairline?.Clone();
            Index = (uint[])Index?.Clone();
            OriginalIndex = (uint[])OriginalIndex?.Clone();
            Instance2DPos = (PointFloat[])Instance2DPos?.Clone();
            Instance3DPos = (Vector3[])Instance3DPos?.Clone();
            Instance2DSizes = (Vector2[])Instance2DSizes?.Clone();
            Instance3DSizes = (Vector3[])Instance3DSizes?.Clone();
            InstanceColor = (int[])InstanceColor?.Clone();
            VertexBuffer = null;
            IndexBuffer = null;
            PixelShaderView = null;
            InstancePosBuffer = null;
            Instance2DSizeBuffer = null;
            Instance3DSizeBuffer = null;
            InstanceColorBuffer = null;
            MarkVertexDataDirty();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                VertexBuffer?.Dispose();
                VertexBuffer = null;
                if (!PureBuffers)
                {
                    IndexBuffer?.Dispose();
                }
                IndexBuffer = null;
                PixelShaderView?.Dispose();
                PixelShaderView = null;
                InstancePosBuffer?.Dispose();
                InstancePosBuffer = null;
                Instance2DSizeBuffer?.Dispose();
                Instance2DSizeBuffer = null;
                Instance3DSizeBuffer?.Dispose();
                Instance3DSizeBuffer = null;
                InstanceColorBuffer?.Dispose();
                InstanceColorBuffer = null;
            }
            base.Dispose(disposing);
        }
    }
}
