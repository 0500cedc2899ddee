/*
 * Numbers draw data kinds, with line kinds first starting from one, then triangles and dots.
 */
using System.ComponentModel;

namespace ElvaRo.RenderingEngine9
{
    #region DrawDataType
    /// <summary>
    /// Draw data type.
    /// </summary>
    [Description("Draw data type.")]
    internal enum DrawDataType : int
    {
        LineListPrimitives = 1,
        LineStripPrimitives = 2,
        LinesDxLine = 3,
        LineStripDxLine = 4,
        /// <summary>
        /// Implicit numbering continues after 4, so this is 5 and Dots ends at 9.
        /// </summary>
        TriangleListPrimitives,
        TriangleListPrimitivesValue,
        TriangleStripPrimitives,
        TexturedTriangleListPrimitives,
        Dots,
    }
    #endregion DrawDataType
}
