using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Volume draw data of the Direct3D 11 engine: the volume texture, the back-face render
    /// target of the first pass, the constant buffers and the bounding cube's buffers.
    /// </summary>
    internal class VolumeData11 : VolumeData
    {
        internal RenderingEngine11 m_re;

        internal int m_textureIndex = -1;
        internal ShaderResourceView m_shaderResourceViewTexture;
        internal int m_mapSize;
        internal Texture2D m_backFace;
        internal ShaderResourceView m_backFaceResource;
        internal RenderTargetView m_backBufferRenderTargetView;
        internal Buffer m_bufferVolumeParam;
        internal Buffer m_bufferVolumeSettings;
        internal Buffer m_vertexBuffer;
        internal Buffer m_indexBuffer;
        internal VertexBufferBinding m_vertexBufferBinding;
        internal int m_vertexCount;
        internal int m_vertexStride;

        public VolumeData11(RenderingEngine11 re)
        {
            m_re = re;
            m_vertexCount = m_boundaries.Length;
            m_vertexStride = Vector3ColorInt.Size;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Utilities.Dispose(ref m_shaderResourceViewTexture);
                Utilities.Dispose(ref m_backFace);
                Utilities.Dispose(ref m_backFaceResource);
                Utilities.Dispose(ref m_backBufferRenderTargetView);
                Utilities.Dispose(ref m_bufferVolumeParam);
                Utilities.Dispose(ref m_bufferVolumeSettings);
                Utilities.Dispose(ref m_vertexBuffer);
                Utilities.Dispose(ref m_indexBuffer);
            }
            base.Dispose(disposing);
        }
    }
}
