// OnRender / OnRenderSizeChanged: RequestRenderingWpf (LanneRen.HardwareAndColors) sets m_bRequestRenderingPending and calls
// InvalidateVisual, which only OnRender answers. OnRenderSizeChanged passes the new size to HandleRenderSizeChanged
// (LightningChart.DisposeAndResize). OnRender clears the pending flag (nothing else does) and draws through DoDrawChart (LanneRen.DrawChart),
// the chart's draw entry.
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            m_bRequestRenderingPending = false;
            DoDrawChart();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            HandleRenderSizeChanged(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            base.OnRenderSizeChanged(sizeInfo);
        }
    }
}
