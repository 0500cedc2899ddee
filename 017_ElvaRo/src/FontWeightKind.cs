/// <summary>
/// Weights on the 100 to 950 scale; alias pairs share a value, so ToString may return either name.
/// </summary>
internal enum FontWeightKind
{
    Thin = 100,
    ExtraLight = 200,
    UltraLight = 200,
    Light = 300,
    SemiLight = 350,
    Normal = 400,
    Regular = 400,
    Medium = 500,
    SemiBold = 600,
    DemiBold = 600,
    Bold = 700,
    ExtraBold = 800,
    UltraBold = 800,
    Black = 900,
    Heavy = 900,
    ExtraBlack = 950,
    UltraBlack = 950,
}
