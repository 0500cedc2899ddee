/*
 * Contract for releasing held draw data and textures through two separate calls.
 */
namespace ElvaRo.RenderingEngine
{
    internal interface IDDContainer
    {
        void DisposeDrawData();
        void DisposeTextures();
    }
}
