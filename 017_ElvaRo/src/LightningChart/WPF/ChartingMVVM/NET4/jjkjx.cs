/*
 * Defines a 16-byte pre-transformed vertex holding only x, y, z and RHW. Its fields are pinned at
 * offsets 0, 4, 8 and 12, so the managed layout matches the PositionRhw vertex format and the
 * single Float4 position element declared below.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    [StructLayout(LayoutKind.Explicit, Size = 16, Pack = 1)]
    internal struct jjkjx
    {
        [FieldOffset(0)]
        [Description("X coord.")]
        public float mtpzo;
        [FieldOffset(4)]
        [Description("Y coord.")]
        public float mtpzp;
        [FieldOffset(8)]
        [Description("Z coord.")]
        public float mtqrk;
        /// <summary>
        /// Both constructors store 1 here, so a vertex built by them has RHW 1 unless this field is
        /// set afterwards.
        /// </summary>
        [FieldOffset(12)]
        [Description("RHW value.")]
        public float mtqrl;

        [Description("Vertex format.")]
        public static SharpDX.Direct3D9.VertexFormat mtqrh = SharpDX.Direct3D9.VertexFormat.PositionRhw;

        [Description("Vertex size in bytes.")]
        public const int mtqri = 16;

        /// <summary>
        /// The trailing VertexDeclarationEnd entry closes the element list for Direct3D 9, and the
        /// single Float4 element reads all 16 bytes as the position.
        /// </summary>
        [Description("Vertex elements.")]
        public static SharpDX.Direct3D9.VertexElement[] mtqrj = new SharpDX.Direct3D9.VertexElement[] {
            new SharpDX.Direct3D9.VertexElement(0, 0, SharpDX.Direct3D9.DeclarationType.Float4, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Position, 0),
            SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd };

        [Description("Constructor, set z value to 0.")]
        public jjkjx(float x, float y)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = 0;
            mtqrl = 1f;
        }

        [Description("Constructor.")]
        public jjkjx(float x, float y, float z)
        {
            mtpzo = x;
            mtpzp = y;
            mtqrk = z;
            mtqrl = 1f;
        }
    }
}
