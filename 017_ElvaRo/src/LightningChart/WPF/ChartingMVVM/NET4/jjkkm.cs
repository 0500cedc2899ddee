/*
 * Describes a 20-byte pre-transformed vertex: x, y, z and RHW followed by a packed 32-bit diffuse
 * color, matching the PositionRhw | Diffuse FVF code.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkm
    {
        public float mtpzo;
        public float mtpzp;
        public float mtqrk;
        public float mtqsc;
        /// <summary>
        /// The color sits at offset 16, after the four position floats.
        /// </summary>
        public int mtpzj;

        public const SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.PositionRhw | SharpDX.Direct3D9.VertexFormat.Diffuse;
        /// <summary>
        /// W maps to mtqsc. The getter returns a copy, so assign a whole Vector4 to change the
        /// position.
        /// </summary>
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

        /// <summary>
        /// Marshal.SizeOf gives 20: four floats and one int.
        /// </summary>
        public static int mtqri { get { return Marshal.SizeOf(typeof(jjkkm)); } }

        public jjkkm(SharpDX.Vector4 position, int color)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;
            mtqsc = position.W;
            mtpzj = color;
        }

        public jjkkm(float x, float y, float z, float rhw, int color)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtqsc = rhw;
            mtpzj = color;
        }
    }
}
