using ElvaRo.RenderingDefinitions;

/// <summary>
/// Default fonts by preset (DefaultFonts.Create).
/// </summary>
internal static class gtaxq
{
    internal static SharedFont uwaha(gtaxp preset)
    {
        switch (preset)
        {
            case gtaxp.mytmm:
                return new SharedFont("Tahoma", 13f, true, false);
            case gtaxp.mytng:
                return new SharedFont("Tahoma", 10f, true, false);
            case gtaxp.mytnh:
                return new SharedFont("Tahoma", 10f, false, true);
            case gtaxp.mytmn:
            case gtaxp.mytmo:
                return new SharedFont("Tahoma", 9f, false, false);
            default:
                return new SharedFont("Tahoma", 10f, false, false);
        }
    }
}
