/*
 * Describes a 20-byte vertex with an x, y, z position followed by one u, v texture pair, matching
 * the Position | Texture1 FVF code. It has no element declaration.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    unsafe internal struct jjkkk
    {
        public float mtpzo;
        public float mtpzp;
        public float mtqrk;
        /// <summary>
        /// u and v sit at offsets 12 and 16, right after the position.
        /// </summary>
        public float mtqrw;
        public float mtqrx;

        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Texture1;

        /// <summary>
        /// The getter returns a copy, and the setter writes back only x, y and z, leaving u and v
        /// untouched.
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
        /// Marshal.SizeOf gives 20: five 4-byte floats.
        /// </summary>
        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkk)); } }

        public jjkkk(SharpDX.Vector3 position, float u, float v)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;
            mtqrw = u;
            mtqrx = v;
        }

        public jjkkk(float x, float y, float z, float u, float v)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtqrw = u;
            mtqrx = v;
        }
    }
}
