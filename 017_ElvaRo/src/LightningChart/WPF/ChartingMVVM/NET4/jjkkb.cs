/*
 * Describes a 16-byte vertex made of an x, y, z position and a per-vertex point size, with its
 * byte size and element declaration.
 */
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkb
    {
        public float mtpzo;
        public float mtpzp;
        public float mtqrk;
        public float mtpzn;

        public const VertexFormat mtqrh = VertexFormat.Position | VertexFormat.Diffuse;

        public const int mtqri = 16;

        /// <summary>
        /// The point size is read as a single float at offset 12, right after the three 4-byte
        /// position components.
        /// </summary>
        public static VertexElement[] mtqrj = new VertexElement[]
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, (byte)0),
            new VertexElement((short)(0), (short)(12), DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

        /// <summary>
        /// pointSize is stored unchanged; no range is enforced here.
        /// </summary>
        public jjkkb(SharpDX.Vector3 position, float pointSize)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;
            mtpzn = pointSize;
        }

        public jjkkb(float x, float y, float z, float pointSize)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtpzn = pointSize;
        }
    }
}
