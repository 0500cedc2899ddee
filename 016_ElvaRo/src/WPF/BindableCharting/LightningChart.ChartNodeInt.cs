// The chart's IChartNodeInt side: the chart is the root node of its tree, so it is its own Chart and
// Parent, and ChildPropertyChanged is where every node's change arrives last.
namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        IChartNodeInt IChartNodeInt.Parent => this;

        LightningChart IChartNodeInt.Chart => this;

        /// <summary> The chart has no owner to change. </summary>
        bool IChartNodeInt.SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            return false;
        }

        void IChartNodeInt.ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            ChildPropertyChanged(relayer, source, flags, param);
        }

        /// <summary>
        /// A change of the chart or of one of its nodes: a title change, or an X axis change with
        /// bit 2, puts the title back to its automatic position; a background change updates the
        /// clearing colour and checks the font quality; bit 1024 frees the draw data; the chart
        /// repaints unless bit 32768 is set.
        /// </summary>
        internal void ChildPropertyChanged(object sender, object changedItem, uint transactionCode, string details)
        {
            if (m_bDisposing || m_bDisposed)
                return;
            if (sender is Titles.ChartTitle)
            {
                ResetTitlePosition();
                if (m_chartType == ActiveView.ViewXY)
                {
                    m_bUpdateAutomaticMargins = true;
                }
            }
            else if (changedItem != null && changedItem == m_fillBackground)
            {
                m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();
                HighqualityFontConflictCheck();
            }
            else if (changedItem is Axes.AxisX)
            {
                if ((transactionCode & 2u) == 2u)
                {
                    ResetTitlePosition();
                }
            }

            // Bit 1024 releases the frame draw data.
            if ((transactionCode & 1024u) == 1024u)
            {
                FreeAllDrawData(false);
            }

            // Bit 32768 suppresses the repaint for this notice. While exporting (Export sets the GDI target and
            // restores it right after this call) the frame is drawn at once; otherwise a repaint is requested.
            if ((transactionCode & 32768u) != 32768u)
            {
                if (m_bExporting)
                    DrawChart();
                else
                    RequestRenderingWpf();
            }
        }

        /// <summary> Invalidation of the chart itself, in the form that ChartNode offers its nodes. </summary>
        internal void InvalidateChart()
        {
            InvalidateChart(0u, null);
        }

        /// <summary> The form that the file loader calls with the chart as the sender. </summary>
        internal void InvalidateChart(object sender)
        {
            InvalidateChart(0u, null);
        }

        internal void InvalidateChart(uint flags, string param = null)
        {
            ChildPropertyChanged(this, this, flags, param);
        }
    }
}
