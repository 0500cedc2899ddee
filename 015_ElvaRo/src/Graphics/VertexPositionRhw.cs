/*
 * Describes a pre-transformed vertex holding only X, Y, Z and W, for drawing in screen space
 * without color or texture. With PositionRhw, Direct3D 9 skips its transform and lighting. X and Y
 * are pixel positions, Z is depth and W holds the reciprocal of homogeneous w. The stride is 16
 * bytes.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex containing transformed position.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionRhw
    {
        public float X, Y, Z, W;

        public const VertexFormat Format = VertexFormat.PositionRhw;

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
            get { return Marshal.SizeOf(typeof(VertexPositionRhw)); }
        }

        public VertexPositionRhw(Vector4 position)
        {
            X = position.X;
            Y = position.Y;
            Z = position.Z;
            W = position.W;
        }

        public VertexPositionRhw(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }
}
