/*
 * Declares two internal contracts: a settable Vector3 position, and separate disposal of draw data
 * and textures.
 */
using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal interface IPositionContainer
    {
        Vector3 Position
        {
            get;
            set;
        }
    }

    internal interface IDDContainer
    {
        void DisposeDrawData();
        void DisposeTextures();
    }
}
