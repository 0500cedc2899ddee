// Preview: LightningChart.PrintPreview (LightningChart.PrintAndThemes) creates it with the
// chart, header, footer, close-after-print flag, update type and draw-timer state, hooks RenderFinishedOnChart
// to ImageDrawnOnChart and shows it as a dialog; Printer takes it with its preview control and closes it after
// printing when m_bCloseAfterPrint is set. The print settings are the Printer's own defaults.
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ElvaRo.WPF.BindableCharting.Printing
{
    /// <summary>
    /// Print preview dialog of the chart.
    /// </summary>
    internal class Preview : Form
    {
        internal bool m_bCloseAfterPrint;
        private readonly PrintPreviewControl m_printPreviewControl;
        private readonly PageSettings m_pageSettings;
        private readonly PrintDocument m_document;
        private Printer m_printer;

        internal Preview(LightningChart chart, string header, string footer, bool closeAfterPrint, ChartUpdateTypes chartUpdateType, bool drawTimerRunning)
        {
            m_bCloseAfterPrint = closeAfterPrint;
            Text = "Print preview";
            Width = 800;
            Height = 600;

            m_document = new PrintDocument();
            if (chart.m_printerSettings != null)
            {
                m_document.PrinterSettings = chart.m_printerSettings;
            }
            m_pageSettings = (PageSettings)m_document.DefaultPageSettings.Clone();

            m_printPreviewControl = new PrintPreviewControl();
            m_printPreviewControl.Dock = DockStyle.Fill;
            m_printPreviewControl.Document = m_document;

            Button buttonPrint = new Button();
            buttonPrint.Text = "Print";
            buttonPrint.Click += ButtonPrint_Click;
            Button buttonClose = new Button();
            buttonClose.Text = "Close";
            buttonClose.Click += (sender, e) => Close();

            FlowLayoutPanel panelButtons = new FlowLayoutPanel();
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.AutoSize = true;
            panelButtons.Controls.Add(buttonPrint);
            panelButtons.Controls.Add(buttonClose);

            Controls.Add(m_printPreviewControl);
            Controls.Add(panelButtons);

            m_printer = new Printer(this, m_printPreviewControl, chart, m_pageSettings, m_document, header, footer, chartUpdateType, drawTimerRunning);
            Load += (sender, e) => m_printer.RenderPreview(m_pageSettings);
        }

        /// <summary>
        /// The chart has drawn the image that the printer asked for.
        /// </summary>
        internal void RenderFinishedOnChart()
        {
            if (m_printer != null)
            {
                m_printer.RenderFinishedOnChart();
            }
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            m_printer.Print(m_printer.m_bRenderAsBitmap ? ImageType.Raster : ImageType.Vector, m_printer.m_bUseBackgroundFill,
                m_printer.m_bUseGraphFill, m_printer.m_bDoubleResolution, m_printer.m_header, m_printer.m_footer,
                m_printer.m_bKeepAspectRatio, m_pageSettings);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_printer != null)
                {
                    m_printer.Dispose();
                    m_printer = null;
                }
                m_document.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
