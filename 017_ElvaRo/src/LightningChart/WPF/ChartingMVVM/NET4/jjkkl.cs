/*
 * Describes a 16-byte pre-transformed vertex whose x, y, z and RHW are set directly, exposed
 * together as a Vector4 and flagged with the PositionRhw FVF code.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkl
    {

        public float mtpzo;
        public float mtpzp;
        public float mtqrk;
        /// <summary>
        /// RHW is the fourth component. With PositionRhw the vertex skips the fixed-function
        /// transform, and x and y are screen coordinates.
        /// </summary>
        public float mtqsc;

        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.PositionRhw;

        public SharpDX.Vector4 mtpzl
        {
            get
            {
                return new SharpDX.Vector4(mtpzo, mtpzp, mtqrk, mtqsc);
            }
            set
            {
                mtpzo = value.X;
                mtpzp = value.Y;
                mtqrk = value.Z;
                mtqsc = value.W;
            }
        }

        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkl)); } }

        public jjkkl(SharpDX.Vector4 position)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;
            mtqsc = position.W;

        }

        /// <summary>
        /// rhw is stored as given; nothing here defaults it.
        /// </summary>
        public jjkkl(float x, float y, float z, float rhw)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtqsc = rhw;
        }
    }
}
