/*
 * Describes an untransformed vertex with position, normal and one texture coordinate pair, stored
 * as SharpDX vectors. The sequential layout gives 32 bytes: 12 for Position, 12 for Normal and 8
 * for Texture. This is what SizeInBytes returns through marshaling and what the element offsets in
 * VertexElements assume.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex containing position, normal and texture information
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionNormalTextured
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 Texture;

        /// <summary>
        /// Field order matches the order Direct3D 9 expects for these FVF flags: position, then
        /// normal, then texture. The same buffer therefore works with either the FVF or the
        /// declaration.
        /// </summary>
        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(VertexPositionNormalTextured)); }
        }

        public VertexPositionNormalTextured(Vector3 position, Vector3 normal, float u, float v)
        {
            Position = position;
            Normal = normal;
            Texture.X = u;
            Texture.Y = v;
        }

        public VertexPositionNormalTextured(float x, float y, float z, float n1, float n2, float n3, float u, float v)
        {
            Position.X = x;
            Position.Y = y;
            Position.Z = z;

            Normal.X = n1;
            Normal.Y = n2;
            Normal.Z = n3;

            Texture.X = u;
            Texture.Y = v;
        }

        public static VertexElement[] VertexElements = new[]
        {
        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
        new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
        VertexElement.VertexDeclarationEnd
    };
    }
}
