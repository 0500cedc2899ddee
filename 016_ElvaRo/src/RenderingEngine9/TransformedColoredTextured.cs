using System;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
	/// <summary>
	/// 2D (tranformed and lighted) Vertex with color and with texture coordinates.
	/// </summary>
	internal struct TransformedColoredTextured
	{
		public float X;
		public float Y;
		public float Z;
		public float Rhw;
		public Int32 Color;
		public float Tu;
		public float Tv;

		public const VertexFormat Format =
			VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

		public SharpDX.Vector4 Position
		{
			get { return new SharpDX.Vector4(X, Y, Z, Rhw); }
			set { X = value.X; Y = value.Y; Z = value.Z; Rhw = value.W; }
		}

		public TransformedColoredTextured(SharpDX.Vector4 position, Int32 color, float u, float v)
		{
			X = position.X;
			Y = position.Y;
			Z = position.Z;
			Rhw = position.W;
			Tu = u;
			Tv = v;
			Color = color;
		}

		public TransformedColoredTextured(float xvalue, float yvalue, float zvalue,
			float rhwvalue, Int32 color, float u, float v)
		{
			X = xvalue;
			Y = yvalue;
			Z = zvalue;
			Rhw = rhwvalue;
			Color = color;
			Tu = u;
			Tv = v;
		}

		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
			new VertexElement(0, 16, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			new VertexElement(0, 20, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
			VertexElement.VertexDeclarationEnd
		};
		/// <summary>
		/// Position 16 bytes, colour 4 and UV 8 give 28; the offsets 16 and 20 in VertexElements
		/// must stay in step with this value.
		/// </summary>
		public static Int32 StrideSize = 28;
	}
}
