// Written from its callers (ShapeFileReader.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class ShapeFileInfo
    {
        internal string FilePath;
        internal int FilterLayerIndex;
        internal System.Collections.Generic.List<object> Layers = new System.Collections.Generic.List<object>();
    }
}
