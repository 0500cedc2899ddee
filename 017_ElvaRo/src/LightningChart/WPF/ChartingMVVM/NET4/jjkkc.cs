/*
 * Describes a 24-byte vertex laid out as position, packed diffuse color and one u, v texture pair,
 * matching the order of its FVF code. It carries no element declaration.
 */
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkc
    {
        public float mtpzo;
        public float mtpzp;
        public float mtqrk;
        public int mtpzj;
        public float mtqrw;
        public float mtqrx;

        public const VertexFormat mtqrh = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;

        /// <summary>
        /// 24 bytes: three position floats (12), a 4-byte color and two texture floats (8).
        /// </summary>
        public const int mtqri = 24;

        /// <summary>
        /// Returns a copy built from the three fields, so change the position by assigning a whole
        /// Vector3.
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

        public jjkkc(SharpDX.Vector3 position, int color, float u, float v)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;
            mtpzj = color;
            mtqrw = u;
            mtqrx = v;
        }

        public jjkkc(float x, float y, float z, int color, float u, float v)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtpzj = color;
            mtqrw = u;
            mtqrx = v;
        }
    }
}
