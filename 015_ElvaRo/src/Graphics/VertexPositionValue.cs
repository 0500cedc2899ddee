/*
 * Describes an untransformed vertex with position, normal and one extra float, stored as SharpDX
 * vectors plus Value. The 28-byte layout puts Position at 0, Normal at 12 and Value at 24, and
 * VertexElements follows these offsets.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace Graphics
{
    /// <summary>
    /// Vertex containing position, normal and value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionValue
    {
        public Vector3 Position;
        public Vector3 Normal;
        public float Value;

        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(VertexPositionValue)); }
        }

        public VertexPositionValue(Vector3 position, Vector3 normal, float value)
        {
            Position = position;
            Normal = normal;
            Value = value;
        }

        /// <summary>
        /// n1 to n3 fill the normal, and value is copied as given with no range check.
        /// </summary>
        public VertexPositionValue(float x, float y, float z, float n1, float n2, float n3, float value)
        {
            Position.X = x;
            Position.Y = y;
            Position.Z = z;

            Normal.X = n1;
            Normal.Y = n2;
            Normal.Z = n3;

            Value = value;
        }

        /// <summary>
        /// Value is declared as a single float with PointSize usage at offset 24. When this
        /// declaration is bound, a vertex shader receives Value through its point-size input
        /// semantic.
        /// </summary>
        public static VertexElement[] VertexElements = new[]
        {
        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
        new VertexElement(0, 24, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, 0),
        VertexElement.VertexDeclarationEnd
    };
    }
}
