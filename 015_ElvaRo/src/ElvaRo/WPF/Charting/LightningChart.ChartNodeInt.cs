// The chart's IChartNodeInt side. The chart lists IChartNodeInt and every ChartNode's SetProperty/OnPropertyChanged
// bubbles up to it: the chart is the root node, its own Chart and Parent, and OnPropertyChanged is where
// every node's change arrives last.
namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary> Clearing colour of the render devices (ARGB), taken from the chart background. </summary>
        internal int m_iColorRenderDeviceClear = DefaultColors.Background.ToArgb();

        IChartNodeInt IChartNodeInt.Parent => this;

        LightningChart IChartNodeInt.Chart => this;

        /// <summary> The chart has no owner to change. </summary>
        bool IChartNodeInt.SetNewParent(IChartNodeInt newParent)
        {
            return false;
        }

        /// <summary>
        /// A change of the chart or of one of its nodes: a background change updates the clearing colour and
        /// checks the font quality; bit 1024 frees the draw data; the chart repaints unless bit 32768 is set.
        /// </summary>
        void IChartNodeInt.OnPropertyChanged(object sender, object propertyOwner, uint propertyId, string propertyName)
        {
            if (m_bDisposing || m_bDisposed)
                return;
            if (propertyOwner != null && propertyOwner == m_fillBackground)
            {
                m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();
                HighqualityFontConflictCheck();
            }

            // Bit 1024 releases the frame draw data.
            if ((propertyId & 1024u) == 1024u)
            {
                FreeDrawData(false);
            }

            // Bit 32768 suppresses the repaint for this notice.
            if ((propertyId & 32768u) != 32768u)
            {
                RequestInvalidate();
            }
        }

        /// <summary> Invalidation of the chart itself, in the form that the node collections call. </summary>
        internal void InvalidateChart(uint flags, string param = null)
        {
            ((IChartNodeInt)this).OnPropertyChanged(this, this, flags, param);
        }
    }
}
