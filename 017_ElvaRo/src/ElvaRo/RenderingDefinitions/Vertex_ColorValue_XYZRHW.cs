using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// 2D vertex structure with coloring.
    /// </summary>
    [StructLayout( LayoutKind.Explicit, Pack = 1, Size = 20 )]
    internal struct Vertex_ColorValue_XYZRHW
    {
        /// <summary>
        /// X coord.
        /// </summary>
        [FieldOffset(0)]
        [Description("X coord.")]
        public float X;
        /// <summary>
        /// Y coord.
        /// </summary>
        [FieldOffset(4)]
        [Description("Y coord.")]
        public float Y;
        /// <summary>
        /// Z coord.
        /// </summary>
        [FieldOffset(8)]
        [Description("Z coord.")]
        public float Z;
        /// <summary>
        /// RHW value.
        /// </summary>
        [FieldOffset(12)]
        [Description("RHW value.")]
        public float RHW;
        /// <summary>
        /// RGB color of the vertex.
        /// </summary>
        [FieldOffset(16)]
        [Description("Color.")]
        public int Color;
        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        [Description("Vertex size in bytes.")]
        public const int c_Size = 20;
        /// <summary>
        /// Constructor, set z value to 0.
        /// </summary>
        /// <param name="x">X coord.</param>
        /// <param name="y">Y coord.</param>
        /// <param name="color">Color.</param>
        [Description("Constructor, set z value to 0.")]
        public Vertex_ColorValue_XYZRHW( float x, float y, int color )
        {
            X = x;
            Y = y;
            // Z of 0 puts the vertex at the near end of the depth range.
            Z = 0;
            // RHW of 1 marks the vertex as pre-transformed, so X and Y are used directly as screen
            // coordinates.
            RHW = 1.0f;
            // The Float4 position covers X, Y, Z and RHW, which is 16 bytes, and Color follows at
            // 16, giving c_Size 20. The FVF value lists the same position-then-diffuse order, so
            // the vertex can be described by Format or by VertexElements.
            this.Color = color;
        }

        /// <summary>
        /// Vertex format.
        /// </summary>
        [Description("Vertex format.")]
        public static VertexFormat Format = VertexFormat.Diffuse | VertexFormat.PositionRhw;
        /// <summary>
        /// Vertex elements.
        /// </summary>
        [Description("Vertex elements.")]
        public static VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
                new VertexElement(0, 16, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
                VertexElement.VertexDeclarationEnd
            };
    }
}
