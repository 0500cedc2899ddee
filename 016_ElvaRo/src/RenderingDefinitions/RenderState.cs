namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// The render states an engine sets through SetRenderState; each engine maps them to its device's states.
    /// </summary>
    internal enum RenderState
    {
        ZEnable,
        FillMode,
        ShadeMode,
        ZWriteEnable,
        SourceBlend,
        DestinationBlend,
        CullMode,
        AlphaBlendEnable,
        SpecularEnable,
        StencilEnable,
        StencilFail,
        StencilZFail,
        StencilPass,
        StencilFunc,
        StencilRef,
        StencilMask,
        StencilWriteMask,
        ClipPlaneEnable,
        Lighting,
        NormalizeNormals,
        MultisampleAntialias,
        ScissorTestEnable,
        AntialiasedLineEnable,
        SeparateAlphaBlendEnable,
        SourceBlendAlpha,
        DestinationBlendAlpha,
        BlendOperation,
        BlendOperationAlpha,

        // Names the engines use.
        Clipping,

        // The fixed-function ambient light colour (an ARGB int) that the charts set before lit
        // drawing; the Direct3D 9 engine hands it to its device like the states above.
        Ambient
    }
}
