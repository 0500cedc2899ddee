// Written from its callers: declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class ProcessedGraphicsPath
    {
    }
}
