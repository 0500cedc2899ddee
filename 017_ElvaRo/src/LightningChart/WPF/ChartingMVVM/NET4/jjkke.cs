/*
 * Describes a 28-byte vertex holding a position, a normal and a packed color. Its field order
 * matches both its FVF code and its element declaration.
 */
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    unsafe internal struct jjkke
    {
        
        public SharpDX.Vector3 mtpzl;
        public SharpDX.Vector3 mtpzm; 
        /// <summary>
        /// Packed 32-bit color, read by the Color element at offset 24 after the two 12-byte
        /// vectors.
        /// </summary>
        public int mtpzj;

        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Diffuse;

        /// <summary>
        /// 12 + 12 + 4 = 28 bytes.
        /// </summary>
        public const int mtqri = 28;

        /// <summary>
        /// Offsets 0, 12 and 24 follow the field order, and VertexDeclarationEnd closes the list.
        /// </summary>
        public static VertexElement[] mtqrj = new VertexElement[] 
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, (byte)0),
            new VertexElement((short)(0), (short)(12), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, (byte)0),
            new VertexElement((short)(0), (short)(24), DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

        public jjkke(SharpDX.Vector3 position, SharpDX.Vector3 normal, int color)
        {
            mtpzl = position;
            mtpzm = normal;
            mtpzj = color;
        }

        /// <summary>
        /// Fills the same layout from seven scalars, copying each vector component separately.
        /// </summary>
        public jjkke(float x, float y, float z, float nx, float ny, float nz, int color)
        {
            mtpzl.X = x;
            mtpzl.Y = y;
            mtpzl.Z = z;
            mtpzm.X = nx;
            mtpzm.Y = ny;
            mtpzm.Z = nz;
            mtpzj = color;

        }
        
    }
}
