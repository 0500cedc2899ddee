/*
 * Describes a 12-byte position-only vertex with three float fields, a Vector3 view, the Position
 * FVF code and a size taken from the marshaled layout.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    unsafe internal struct jjkkj
    {
        
        public float mtpzo;
        public float mtpzp;
        public float mtqrk;

        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.Position;

        /// <summary>
        /// Returns a copy, so change the position by assigning a whole Vector3.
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
        /// Marshal.SizeOf gives 12 for three 4-byte floats.
        /// </summary>
        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkj)); } }

        public jjkkj(SharpDX.Vector3 position)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;

        }

        public jjkkj(float x, float y, float z)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
        }
    }
}
