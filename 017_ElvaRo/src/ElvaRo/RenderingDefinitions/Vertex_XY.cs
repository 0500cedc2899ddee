using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// 2D fast, compact vertex structure, without coloring
    /// </summary>
    [StructLayout( LayoutKind.Explicit, Pack = 1, Size = 8 )]
    [Description("2D fast, compact vertex structure, without coloring")]
    internal struct Vertex_XY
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
        /// Vertex size in bytes.
        /// </summary>
        [Description("Vertex size in bytes.")]
        public const int c_Size = 8;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="X">X coord.</param>
        /// <param name="Y">Y coord.</param>
        [Description("Constructor.")]
        public Vertex_XY( float X, float Y)
        {
            // Only eight bytes of position and no color. Color has to come from outside the
            // vertex, and c_Size must stay 8 to match Size and the declaration.
            this.X = X;
            // Position usage means these coordinates are still transformed, unlike the
            // PositionTransformed structs. Direct3D expands the missing z and w to 0 and 1.
            this.Y = Y;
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
                new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.Position, 0),
                VertexElement.VertexDeclarationEnd
            };
    }

}
