/*
 * Defines an 8-byte Direct3D 9 vertex that holds only a 2D position, plus a matching vertex
 * declaration.
 */
using System.Runtime.InteropServices;

using SharpDX;
using SharpDX.Direct3D9;
using System.ComponentModel;


namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// The explicit layout puts X at byte 0 and Y at byte 4, so the 8-byte size equals StrideSize.
    /// </summary>
    [StructLayout (LayoutKind.Explicit, Pack = 1, Size = 8)]
    [Description("2D fast, compact vertex structure, without coloring")]
    internal struct FastNotColored2DVertex
    {
        [Description("X coord.")]
        [FieldOffset (0)]
        public float X;
        [Description("Y coord.")]
        [FieldOffset (4)]
        public float Y;

        [Description("Vertex size in bytes.")]
        public const int StrideSize = 2 * 4;

        [Description("Constructor.")]
        public FastNotColored2DVertex(float x, float y)
        {
            X = x;
            Y = y;
        }


        /// <summary>
        /// None sets no fixed-function flags, so only VertexElements describes the layout.
        /// </summary>
        [Description("Vertex format.")]
        public static VertexFormat Format = VertexFormat.None;

        /// <summary>
        /// One Float2 Position element at stream 0, offset 0, covers X and Y, and the end marker
        /// closes the declaration.
        /// </summary>
        [Description("Vertex elements.")]
        public static VertexElement[] VertexElements = new[]
        {
            new VertexElement(0, (short)0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.Position, 0),

            VertexElement.VertexDeclarationEnd
        };
    }

}
