/*
 * Describes a 32-byte vertex with a position, a normal and one u, v pair stored as eight separate
 * floats. It exposes them through Vector3 views and is described by its Position | Normal |
 * Texture1 FVF code and an element declaration.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkki
    {
        public float mtpzo;
        public float mtpzp;
        public float mtqrk;
        public float mtqry;
        public float mtqrz;
        public float mtqsa;
        /// <summary>
        /// Texture coordinates u and v, at offsets 24 and 28.
        /// </summary>
        public float mtqrw;
        public float mtqrx;

        /// <summary>
        /// Position, normal and one texture set, in that order, matching the field order.
        /// </summary>
        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Texture1;

        /// <summary>
        /// Builds a new Vector3 from mtpzo, mtpzp and mtqrk on every get; since it is a copy,
        /// change the position by assigning a whole vector.
        /// </summary>
        public SharpDX.Vector3 mtpzl
        {
            get
            {
                return new SharpDX.Vector3(mtpzo, mtpzp, mtqrk);
            }
            set
            {

                mtpzo = value.X;
                mtpzp = value.Y;
                mtqrk = value.Z;
            }
        }

        /// <summary>
        /// Normal vector
        /// </summary>
        public SharpDX.Vector3 mtpzm
        {
            // Reads mtqry, mtqrz and mtqsa, the floats right after the position.
            get
            {
                return new SharpDX.Vector3(mtqry, mtqrz, mtqsa);
            }
            set
            {

                mtqry = value.X;
                mtqrz = value.Y;
                mtqsa = value.Z;
            }
        }

        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkg)); } }

        /// <summary>
        /// Vertex elements
        /// </summary>
        public static VertexElement[] mtqrj = new VertexElement[] 
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
            new VertexElement((short)(0), (short)(12), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, (byte)0),
            new VertexElement((short)(0), (short)(24), DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

        /// <summary>
        /// Copies each vector component into its own float field, so the layout stays eight
        /// contiguous floats.
        /// </summary>
        public jjkki(SharpDX.Vector3 position, SharpDX.Vector3 normal, float u, float v)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;
            mtqry = normal.X;
            mtqrz = normal.Y;
            mtqsa = normal.Z;
            mtqrw = u;
            mtqrx = v;
        }

        /// <summary>
        /// Fills the same layout directly from eight scalars.
        /// </summary>
        public jjkki(float x, float y, float z, float nx, float ny, float nz, float u, float v)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtqry = nx;
            mtqrz = ny;
            mtqsa = nz;
            mtqrw = u;
            mtqrx = v;
        }
    }
}
