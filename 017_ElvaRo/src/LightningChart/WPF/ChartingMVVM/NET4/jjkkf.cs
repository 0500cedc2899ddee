/*
 * Describes a vertex holding a position, a normal and a point size. Its size is taken from the
 * marshaled layout, and it has an element declaration for drawing it.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkf
    {
        public SharpDX.Vector3 mtpzl;
        public SharpDX.Vector3 mtpzm; 
        public float mtpzn;
        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Diffuse;

        /// <summary>
        /// Marshal.SizeOf gives 28 here: two 12-byte vectors and one 4-byte float, with no padding
        /// between 4-byte fields.
        /// </summary>
        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkf)); } }
        /// <summary>
        /// The point size is read as a single float at offset 24, after the position and normal.
        /// </summary>
        public static VertexElement[] mtqrj = new VertexElement[] 
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
            new VertexElement((short)(0), (short)(12), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, (byte)0),
            new VertexElement((short)(0), (short)(24), DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

        public jjkkf(SharpDX.Vector3 position, SharpDX.Vector3 normal, float pointSize)
        {
            mtpzl = position;
            mtpzm = normal;
            mtpzn = pointSize;
        }

        /// <summary>
        /// Gives the same result as the vector overload, built from seven scalars.
        /// </summary>
        public jjkkf(float x, float y, float z, float nx, float ny, float nz, float pointSize)
        {
            mtpzl.X = x;
            mtpzl.Y = y;
            mtpzl.Z = z;
            mtpzm.X = nx;
            mtpzm.Y = ny;
            mtpzm.Z = nz;
            mtpzn = pointSize;
        }
    }
}
