// Written from its callers (ShapeFileReader.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class GeneralSerializator
    {
    }
}
