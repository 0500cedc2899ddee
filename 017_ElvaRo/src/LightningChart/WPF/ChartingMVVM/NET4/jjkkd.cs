/*
 * Describes a 24-byte vertex with a position and a normal stored as six separate floats. It is
 * used through its Position | Normal FVF code and two Vector3 views.
 */
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkkd
    {

        public float mtpzo;
        public float mtpzp;
        public float mtqrk;
        public float mtqry;
        public float mtqrz;
        public float mtqsa;

        /// <summary>
        /// Each get builds a new Vector3 from the fields, and each set copies the three components
        /// back.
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
        /// Groups mtqry, mtqrz and mtqsa as the normal; as with the position view, edits must
        /// assign a whole Vector3.
        /// </summary>
        public SharpDX.Vector3 mtpzm
        {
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

        public const VertexFormat mtqrh = VertexFormat.Position | VertexFormat.Normal;

        /// <summary>
        /// Three position floats plus three normal floats at 4 bytes each: 6 × 4 = 24.
        /// </summary>
        public const int mtqri = 24;

        public jjkkd(SharpDX.Vector3 position, SharpDX.Vector3 normal)
        {
            mtpzo = position.X;
            mtpzp = position.Y;
            mtqrk = position.Z;
            mtqry = normal.X;
            mtqrz = normal.Y;
            mtqsa = normal.Z;
        }

        public jjkkd(float x, float y, float z, float nx, float ny, float nz)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtqry = nx;
            mtqrz = ny;
            mtqsa = nz;
        }
    }
}
