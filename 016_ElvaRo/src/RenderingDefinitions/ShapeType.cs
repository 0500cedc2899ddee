using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingDefinitions
{
    internal enum ShapeType
    {
        /// <summary>
        /// Zero is the default, so an unset value means 2D.
        /// </summary>
        Shape2D = 0,
        Shape3D = 1,

        // Names the engines use.
        Basic
    }
}
