using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// 2D fast paletted, compact vertex structure.
    /// </summary>
    [StructLayout( LayoutKind.Explicit, Pack = 1, Size = 12)]
    [Description("2D fast paletted, compact vertex structure.")]
    internal struct Vertex_PalettedColorValue_XY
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
        /// Value of the vertex.
        /// </summary>
        [FieldOffset(8)]
        [Description("Value of the vertex.")]
        public float Value;
        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        [Description("Vertex size in bytes.")]
        public const int c_Size = 12;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="X">X coord.</param>
        /// <param name="Y">Y coord.</param>
        /// <param name="Value">Value of the vertex.</param>
        [Description("Constructor.")]
        public Vertex_PalettedColorValue_XY( float X, float Y, float Value )
        {
            // Size = 12 with explicit offsets keeps X at 0, Y at 4 and Value at 8, matching the
            // offsets in VertexElements and c_Size; change all of them together.
            this.X = X;
            this.Y = Y;
            // Value is declared Float1 with Color usage, so the shader receives it through the
            // COLOR0 input as one float, not as a packed color. Format is None because the vertex
            // is described only by VertexElements.
            this.Value = Value;
        }

        /// <summary>
        /// Vertex format.
        /// </summary>
        [Description("Vertex format.")]
        public static VertexFormat Format = VertexFormat.None;
        /// <summary>
        /// Vertex elements.
        /// </summary>
        [Description("Vertex elements.")]
        public static VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
                new VertexElement(0, 8, DeclarationType.Float1,DeclarationMethod.Default,DeclarationUsage.Color, 0),
                VertexElement.VertexDeclarationEnd
            };
    }

}
