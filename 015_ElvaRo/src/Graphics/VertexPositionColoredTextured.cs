/*
 * Describes a screen-space vertex with a packed diffuse color and one texture coordinate pair. It
 * can be used either through its FVF Format flags or through an explicit vertex declaration. Both
 * describe the same 28-byte layout, so the field order, the hard-coded SizeInBytes and the element
 * offsets must change together.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex info containing position, color and texture
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionColoredTextured
    {
        public float X, Y, Z, W;
        public int Color;
        public float U, V;

        public const VertexFormat Format = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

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

        public VertexPositionColoredTextured(Vector4 position, int color, float u, float v)
        {
            X = position.X;
            Y = position.Y;
            Z = position.Z;
            W = position.W;
            U = u;
            V = v;
            Color = color;
        }

        public VertexPositionColoredTextured(float x, float y, float z, float w, int color, float u, float v)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;

            Color = color;

            U = u;
            V = v;
        }

        /// <summary>
        /// Fixed rather than computed: 16 bytes of position, 4 of color and 8 of texture
        /// coordinates. If a field is added without updating this value, the stride will be wrong.
        /// </summary>
        public static int SizeInBytes = 28;

        /// <summary>
        /// Stream 0 declaration whose offsets 0, 16 and 20 mirror the field order.
        /// VertexDeclarationEnd terminates the array, as Direct3D 9 requires.
        /// </summary>
        public static VertexElement[] VertexElements = new[]
        {
        new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
        new VertexElement(0, 16, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        new VertexElement(0, 20, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
        VertexElement.VertexDeclarationEnd
        };
    }
}
