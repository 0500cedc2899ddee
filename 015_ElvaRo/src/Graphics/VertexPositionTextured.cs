/*
 * Describes an untransformed vertex with a 3D position and one texture coordinate pair, which
 * still goes through vertex transformation, unlike the Rhw variants. Three position floats come
 * first, and U and V follow at byte offset 12, the order that the Position and Texture1 flags
 * require. The stride is 20 bytes.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex containing position and texture information
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionTextured
    {
        public float X, Y, Z;
        public float U, V;

        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Texture1;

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
            get { return Marshal.SizeOf(typeof(VertexPositionTextured)); }
        }

        public VertexPositionTextured(Vector3 position, float u, float v)
        {
            X = position.X;
            Y = position.Y;
            Z = position.Z;
            U = u;
            V = v;
        }

        public VertexPositionTextured(float x, float y, float z, float u, float v)
        {
            X = x;
            Y = y;
            Z = z;

            U = u;
            V = v;
        }
    }
}
