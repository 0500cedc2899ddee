// Written from its callers (LegendBox.cs): declared nowhere in any part; only what they use.
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
    internal interface ILegendBox
    {
        void Render(IRenderingEngine engine);
    }
}
