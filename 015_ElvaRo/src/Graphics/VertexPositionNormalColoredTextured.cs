/*
 * Describes a vertex with position, normal, texture coordinates and a packed color, built from
 * SharpDX vector fields. The marshaled layout is 36 bytes, with Position at 0, Normal at 12,
 * Texture at 24 and Color at 32. The VertexElements array follows those offsets.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex containing position, color and texture information.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionNormalColoredTextured
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 Texture;
        public int Color;

        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(VertexPositionNormalColoredTextured)); }
        }

        /// <summary>
        /// u and v fill Texture.X and Texture.Y. color is stored unchanged as a packed 32-bit
        /// value.
        /// </summary>
        public VertexPositionNormalColoredTextured(Vector3 position, Vector3 normal, int color, float u, float v)
        {
            Position = position;
            Normal = normal;
            Color = color;
            Texture.X = u;
            Texture.Y = v;
        }

        public VertexPositionNormalColoredTextured(float x, float y, float z, float n1, float n2, float n3, int color, float u, float v)
        {
            Position.X = x;
            Position.Y = y;
            Position.Z = z;

            Normal.X = n1;
            Normal.Y = n2;
            Normal.Z = n3;

            Color = color;

            Texture.X = u;
            Texture.Y = v;
        }

        /// <summary>
        /// The normal's twelve bytes are declared with texture coordinate usage index 1, not Normal
        /// usage, so a shader reads them from its second texture coordinate input. The Float2 at
        /// offset 24 is texture coordinate 0, and the color at 32 is diffuse color 0.
        /// </summary>
        public static VertexElement[] VertexElements = new[]
        {
        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),
        new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
        new VertexElement(0, 32, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        VertexElement.VertexDeclarationEnd
    };
    }
}
