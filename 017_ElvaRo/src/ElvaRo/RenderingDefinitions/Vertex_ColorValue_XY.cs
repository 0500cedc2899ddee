/*
 * Defines a 12-byte vertex with explicit field offsets: X and Y floats at 0 and 4 and an int color
 * at 8, the same offsets its VertexElements declaration gives Direct3D 9. The engine's vertex
 * interface is implemented explicitly, so generic engine code reads and writes valX, valY and
 * valColor, which map straight onto the public fields. VertexElements marks the two floats as
 * transformed (screen-space) position and the int as a packed color, while Format stays None, so
 * the element array describes the layout rather than a fixed-function format code.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// 2D fast, compact vertex structure.
    /// </summary>
    [StructLayout( LayoutKind.Explicit, Pack = 1, Size = 12)]
    [Description("2D fast, compact vertex structure.")]
    internal struct Vertex_ColorValue_XY : ElvaRo.RenderingEngine.RenderingEngineBase.IRenderingEngineVertexStructure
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
        /// Because this is a struct, access through the interface goes through a boxed copy, so a
        /// set changes that copy, not the original array element or variable.
        /// </summary>
        float ElvaRo.RenderingEngine.RenderingEngineBase.IRenderingEngineVertexStructure.valX
        {
            get
            {
                return X;
            }
            set
            {
                X = value;
            }
        }
        /// <summary>
        /// Same mapping as valX, onto field Y at offset 4.
        /// </summary>
        float ElvaRo.RenderingEngine.RenderingEngineBase.IRenderingEngineVertexStructure.valY
        {
            get
            {
                return Y;
            }
            set
            {
                Y = value;
            }
        }

        /// <summary>
        /// RGB color of the vertex.
        /// </summary>
        [FieldOffset(8)]
        [Description("Color of the vertex.")]
        public int Color;
        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        [Description("Vertex size in bytes.")]
        public const int c_Size = 12;

        /// <summary>
        /// Color is read and written as a raw int, which the declaration at offset 8 treats as one
        /// packed 32-bit color.
        /// </summary>
        int ElvaRo.RenderingEngine.RenderingEngineBase.IRenderingEngineVertexStructure.valColor
        {
            get
            {
                return Color;
            }
            set
            {
                Color = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="X">X coord.</param>
        /// <param name="Y">Y coord.</param>
        /// <param name="color">Vertex color value.</param>
        [Description("Constructor.")]
        public Vertex_ColorValue_XY( float X, float Y, int color )
        {
            // A struct constructor must assign every field before returning, so all three are set
            // here.
            this.X = X;
            this.Y = Y;
            this.Color = color;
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
                new VertexElement(0, 8, DeclarationType.Color,DeclarationMethod.Default,DeclarationUsage.Color, 0),
                VertexElement.VertexDeclarationEnd
            };
    }

}
