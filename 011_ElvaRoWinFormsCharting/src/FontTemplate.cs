// Written from its callers (DefaultFonts.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class FontTemplate
    {
    }
}
