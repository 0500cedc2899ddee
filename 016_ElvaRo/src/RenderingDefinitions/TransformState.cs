namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// The transforms an engine sets through SetTransform.
    /// </summary>
    internal enum TransformState
    {
        World,
        View,
        Projection,
        Texture,
        Texture1
    }
}
