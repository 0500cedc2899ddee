// Written from its callers (TitleBase.cs, ValueTitle3DBar.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Titles
{
    internal enum ComponentFont
    {
        Default,
        PointValue
    }
}
