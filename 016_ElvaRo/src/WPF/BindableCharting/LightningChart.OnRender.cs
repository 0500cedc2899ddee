// OnRender / OnRenderSizeChanged (BE8's finding B2/B3, REQUESTS 21:26): RequestRenderingWpf (LanneRen.8) sets m_bRequestRenderingPending
// and calls InvalidateVisual, which only OnRender answers; HandleRenderSizeChanged (LightningChart.5) had no caller. The MVVM chart
// (018 LanneRen.34:106/183) overrides both: OnRenderSizeChanged passes the new size to its size handler, OnRender draws the frame.
// Here OnRender clears the pending flag (nothing else does) and draws through DoDrawChart (LanneRen.2), the chart's draw entry.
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
