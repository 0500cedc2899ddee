// Written from its callers (LanneRen.39.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class Geometry
    {
        internal System.Drawing.SolidBrush m_brush;
    }
}
