/*
 * Describes a screen-space vertex with a packed 32-bit diffuse color, used to draw geometry that
 * is already transformed with a color per vertex. Because the format uses PositionRhw, Direct3D 9
 * skips its own transform and lighting. X and Y are then taken as pixel coordinates, and W is
 * taken as the reciprocal of homogeneous w.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex info containing position and color 
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionColored
    {
        public float X, Y, Z, W;
        /// <summary>
        /// Packed color in the Direct3D 9 D3DCOLOR layout, one byte each for alpha, red, green and
        /// blue. It follows the four position floats at byte offset 16, giving a 20-byte stride.
        /// </summary>
        public int Color;

        public const VertexFormat Format = VertexFormat.PositionRhw | VertexFormat.Diffuse;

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
            get { return Marshal.SizeOf(typeof(VertexPositionColored)); }
        }

        public VertexPositionColored(Vector4 position, int color)
        {
            X = position.X;
            Y = position.Y;
            Z = position.Z;
            W = position.W;
            Color = color;
        }

        public VertexPositionColored(float x, float y, float z, float w, int color)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;

            Color = color;
        }
    }
}
