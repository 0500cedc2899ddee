/*
 * Describes an untransformed vertex with position, normal and a texture coordinate stored as two
 * separate floats. The FVF Format and the VertexElements declaration give the same 32-byte layout,
 * so either can be handed to the device. SizeInBytes supplies the matching stride.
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
    internal struct VertexPositionDualTextured
    {
        public float X, Y, Z;
        public float NX, NY, NZ;
        /// <summary>
        /// Tex0 and Tex1 sit at offsets 24 and 28 and are read together as the single Float2
        /// texture coordinate declared at offset 24. Tex0 therefore acts as U and Tex1 as V.
        /// </summary>
        public float Tex0;
        public float Tex1;

        /// <summary>
        /// Position, Normal, Texture
        /// </summary>
        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;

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

        public Vector3 Normal
        {
            set
            {
                NX = value.X;
                NY = value.Y;
                NZ = value.Z;
            }
            get
            {
                return new Vector3(NX, NY, NZ);
            }
        }

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(VertexPositionDualTextured)); }
        }

        public VertexPositionDualTextured(Vector3 position, Vector3 normal, float tex0, float tex1)
        {
            X = position.X;
            Y = position.Y;
            Z = position.Z;
            NX = normal.X;
            NY = normal.Y;
            NZ = normal.Z;
            Tex0 = tex0;
            Tex1 = tex1;
        }

        /// <summary>
        /// Parameters follow field order: n1 to n3 fill NX, NY and NZ, then tex0 and tex1 become
        /// the texture coordinate pair.
        /// </summary>
        public VertexPositionDualTextured(float x, float y, float z, float n1, float n2, float n3, float tex0, float tex1)
        {
            X = x;
            Y = y;
            Z = z;

            NX = n1;
            NY = n2;
            NZ = n3;

            Tex0 = tex0;

            Tex1 = tex1;
        }

        /// <summary>
        /// Offsets follow from 4-byte floats: position at 0, the normal after three floats at 12,
        /// and the texture after six floats at 24. Changing the field order or types means updating
        /// these offsets.
        /// </summary>
        public static VertexElement[] VertexElements = new[]
        {
            new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
            new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
            new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
        VertexElement.VertexDeclarationEnd
        };
    }
}
