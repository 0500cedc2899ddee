using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
    internal interface ILegendBox
    {
        void Render(IRenderingEngine engine);
    }
}
