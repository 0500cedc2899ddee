/*
 * Describes a 16-byte vertex with an x, y, z position and a packed 32-bit diffuse color, along
 * with an FVF code, a byte size and two vertex declarations for drawing it.
 */
using SharpDX;
using SharpDX.Direct3D9;

namespace LightningChart.WPF.ChartingMVVM.NET4
{
    internal struct jjkka
	{
		public float mtpzo;
		public float mtpzp;
		public float mtqrk;
		public int mtpzj;
		/// <summary>
		/// Vector3 is a struct, so the getter returns a copy; assign a whole vector to change the
		/// position.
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

		public const VertexFormat mtqrh = VertexFormat.Position | VertexFormat.Diffuse;

		public const int mtqri = 16;

		public static VertexElement[] mtqrj = new VertexElement[]
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, (byte)0),
            new VertexElement((short)(0), (short)(12), DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

		/// <summary>
		/// Splits the data over two streams: position comes from stream 0, and a Float3 texture
		/// coordinate with usage index 1, followed by a color at offset 12, come from stream 1.
		/// </summary>
		public static VertexElement[] mtqrv = new VertexElement[]
        {
            new VertexElement((short)(0), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, (byte)0),
            new VertexElement((short)(1), (short)(0), DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, (byte)1),
            new VertexElement((short)(1), (short)(12), DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, (byte)0),
            VertexElement.VertexDeclarationEnd
        };

		public jjkka(SharpDX.Vector3 position, int color)
		{
			mtpzo = position.X;
			mtpzp = position.Y;
			mtqrk = position.Z;
			mtpzj = color;
		}

		public jjkka(float x, float y, float z, int color)
		{
			mtpzo = x;
			mtpzp = y;
			mtqrk = z;
			mtpzj = color;
		}
    }
}
