/*
 * Describes an untransformed vertex that holds only a 3D position. It is laid out so that an array
 * of these can be copied straight into a Direct3D 9 vertex buffer. The Format flags describe the
 * stream to the fixed-function pipeline, and SizeInBytes gives the stride, which is 12 bytes for
 * three floats.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex containing position only.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPosition
    {
        public float X, Y, Z;

        public const VertexFormat Format = VertexFormat.Position;

        public Vector3 Position
        {
            set
            {
                X = value.X;
                Y = value.Y;
                Z = value.Z;
            }
            get
            {
                return new Vector3(X, Y, Z);
            }
        }

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(VertexPosition)); }
        }

        public VertexPosition(Vector3 position)
        {
            X = position.X;
            Y = position.Y;
            Z = position.Z;
        }

        public VertexPosition(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
