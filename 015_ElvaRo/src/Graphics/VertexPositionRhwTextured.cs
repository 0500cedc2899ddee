/*
 * Describes a pre-transformed screen-space vertex with one texture coordinate pair, positioned
 * directly in pixel coordinates. The layout is four position floats followed by U and V, 24 bytes
 * in all, matching the FVF order of PositionRhw then Texture1.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex containing transformed position and texture information.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionRhwTextured
    {
        public float X, Y, Z, W;
        /// <summary>
        /// U and V must come after the position floats, because the Texture1 flag places the first
        /// coordinate set at byte offset 16, right after the four position floats.
        /// </summary>
        public float U, V;

        public const VertexFormat Format = VertexFormat.PositionRhw | VertexFormat.Texture1;

        public Vector4 Position
        {
            set
            {
                X = value.X;
                Y = value.Y;
                Z = value.Z;
                W = value.W;
            }
            get
            {
                return new Vector4(X, Y, Z, W);
            }
        }

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(VertexPositionRhwTextured)); }
        }

        public VertexPositionRhwTextured(Vector4 position, float u, float v)
        {
            X = position.X;
            Y = position.Y;
            Z = position.Z;
            W = position.W;
            U = u;
            V = v;
        }

        public VertexPositionRhwTextured(float x, float y, float z, float w, float u, float v)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;

            U = u;
            V = v;
        }
    }
}
