// CreateWpfImageAndSetControlContent: the chart shows the engine's
// frames through a D3DImage (m_d3dImageWPF, handed to the engine with SetWPFImage, whose D3DImageCopy it takes) in an
// Image (m_imageWPF) on the canvas (m_canvas) that is the control's Content (LightningChart.SaveAndClipboard snaps m_canvas to pixels,
// the engine-error TextBlock is added to it, Dispose clears all three). Called after a resize and when the front buffer
// comes back: the image is made anew, the canvas and its other children stay.
// FreeScrollBarDrawData / FreeAllFillDrawData, which FreeAllDrawData (LightningChart.DisposeAndResize) calls: the chart's scroll
// bars' draw data (ScrollBarBase.FreeDrawData, as ViewBase.ResetScrollbarsDrawData does for them) and the chart-held fills'.
namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        internal void CreateWpfImageAndSetControlContent()
        {
            if (m_canvas == null)
            {
                m_canvas = new System.Windows.Controls.Canvas();
            }
            if (m_imageWPF != null)
            {
                m_imageWPF.Source = null;
                m_canvas.Children.Remove(m_imageWPF);
            }
            m_d3dImageWPF = new ElvaRo.RenderingEngine.D3DImageCopy();
            m_imageWPF = new System.Windows.Controls.Image();
            m_imageWPF.Source = m_d3dImageWPF;
            m_canvas.Children.Insert(0, m_imageWPF);
            if (Content != m_canvas)
            {
                Content = m_canvas;
            }
            if (m_rd != null)
            {
                m_rd.SetWPFImage(m_d3dImageWPF);
            }
        }

        internal void FreeScrollBarDrawData()
        {
            if (m_listHorizontalScrollBars != null)
            {
                foreach (HorizontalScrollBar s in m_listHorizontalScrollBars)
                {
                    s.FreeDrawData();
                }
            }
            if (m_listVerticalScrollBars != null)
            {
                foreach (VerticalScrollBar s in m_listVerticalScrollBars)
                {
                    s.FreeDrawData();
                }
            }
        }

        internal void FreeAllFillDrawData()
        {
            Fill[] fills = { m_fillBackground, m_fillBlinkOnMap, m_fillBlinkOnPolarSector, m_fillBlinkOnPolygon };
            foreach (Fill fill in fills)
            {
                if (fill != null)
                {
                    fill.FreeDrawData();
                }
            }
        }
    }
}
