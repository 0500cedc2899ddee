/*
 * Describes a vertex with a position, a normal and one u, v texture coordinate. Its field order
 * matches its Position | Normal | Texture1 FVF code and its element declaration.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkg
    {
        public SharpDX.Vector3 mtpzl;
        public SharpDX.Vector3 mtpzm; 
        public SharpDX.Vector2 mtpzv;

        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Texture1;

        /// <summary>
        /// Marshal.SizeOf gives 32: two 12-byte vectors and an 8-byte Vector2.
        /// </summary>
        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkg)); } }

        /// <summary>
        /// Offsets 0, 12 and 24 follow the fields, and the texture coordinate is a Float2 with
        /// usage index 0.
        /// </summary>
        public static VertexElement[] mtqrj = new VertexElement[] 
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
            new VertexElement((short)(0), (short)(12), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, (byte)0),
            new VertexElement((short)(0), (short)(24), DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

        /// <summary>
        /// u and v are written into the components of mtpzv one at a time.
        /// </summary>
        public jjkkg(SharpDX.Vector3 position, SharpDX.Vector3 normal, float u, float v)
        {
            mtpzl = position;
            mtpzm = normal;
            mtpzv.X = u;
            mtpzv.Y = v;
        }

        public jjkkg(float x, float y, float z, float nx, float ny, float nz, float u, float v)
        {
            mtpzl.X = x;
            mtpzl.Y = y;
            mtpzl.Z = z;
            mtpzm.X = nx;
            mtpzm.Y = ny;
            mtpzm.Z = nz;
            mtpzv.X = u;
            mtpzv.Y = v;
        }
    }
}
