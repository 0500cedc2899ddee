using System.Runtime.InteropServices;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Untransformed vertex with texture coordinates (VertexFormat Position | Texture1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PositionTextured
    {
        public float X;
        public float Y;
        public float Z;
        public float Tu;
        public float Tv;

        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Texture1;

        public PositionTextured(float x, float y, float z, float u, float v)
        {
            X = x;
            Y = y;
            Z = z;
            Tu = u;
            Tv = v;
        }
    }
}
