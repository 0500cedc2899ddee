namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Texture filtering for the MagFilter, MinFilter and MipFilter sampler states.
    /// </summary>
    internal enum TextureFilter
    {
        None,
        Point,
        Linear,
        Anisotropic
    }
}
