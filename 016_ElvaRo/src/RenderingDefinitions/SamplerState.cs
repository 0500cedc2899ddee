namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// The sampler states an engine sets through SetSamplerState.
    /// </summary>
    internal enum SamplerState
    {
        AddressU,
        AddressV,
        AddressW,
        MagFilter,
        MinFilter,
        MipFilter,
        BorderColor
    }
}
