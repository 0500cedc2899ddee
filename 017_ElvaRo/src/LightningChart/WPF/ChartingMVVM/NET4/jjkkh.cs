/*
 * Describes a 36-byte vertex holding a position, a second vector passed in as a tangent, one u, v
 * pair and a packed color. Its element declaration feeds the second vector to the shader as
 * texture coordinate 1 and the u, v pair as texture coordinate 0.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkh
    {
        public SharpDX.Vector3 mtpzl;
        /// <summary>
        /// This second vector is supplied to the shader as a Float3 texture coordinate with usage
        /// index 1.
        /// </summary>
        public SharpDX.Vector3 mtqsb;

        public SharpDX.Vector2 mtpzv;
        public int mtpzj;

        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;
        /// <summary>
        /// Marshal.SizeOf gives 36: 12 + 12 + 8 + 4 bytes.
        /// </summary>
        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkh)); } }
        /// <summary>
        /// Vertex elements
        /// </summary>
        public static VertexElement[] mtqrj = new VertexElement[] 
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
            new VertexElement((short)(0), (short)(12), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, (byte)1),
            new VertexElement((short)(0), (short)(24), DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, (byte)0),
            new VertexElement((short)(0), (short)(32), DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

        /// <summary>
        /// The color is stored after the texture pair, matching the Color element at offset 32.
        /// </summary>
        public jjkkh(SharpDX.Vector3 position, SharpDX.Vector3 tangent, int color, float u, float v)
        {
            mtpzl = position;
            mtqsb = tangent;
            mtpzj = color;
            mtpzv.X = u;
            mtpzv.Y = v;
        }

        /// <summary>
        /// Fills the same layout from nine scalars; tx, ty and tz go to mtqsb.
        /// </summary>
        public jjkkh(float x, float y, float z, float tx, float ty, float tz, int color, float u, float v)
        {
            mtpzl.X = x;
            mtpzl.Y = y;
            mtpzl.Z = z;
            mtqsb.X = tx;
            mtqsb.Y = ty;
            mtqsb.Z = tz;
            mtpzj = color;
            mtpzv.X = u;
            mtpzv.Y = v;
        }
    }
}
