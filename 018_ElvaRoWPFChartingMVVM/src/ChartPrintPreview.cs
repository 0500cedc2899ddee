// ChartPrintPreview: the print preview dialog (LanneRen.ThemesAndPrinting names it ChartPrintPreview, PrintAsyncUtil's first
// constructor argument PrintProgressDialog). The printer is PrintAsyncUtil, the capture handler OnChartPrintCaptured
// hands the captured frame to PrintAsyncUtil.PrintRenderedPage, SetPageSettings renders the preview page, and m_bOpen
// is what PrintAsyncUtil tests before closing the dialog after printing; the dialog is handed to PrintAsyncUtil only
// when it is to close after printing.
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ElvaRo.WPF.ChartingMVVM
{
    internal class ChartPrintPreview : Form
    {
        internal bool m_bOpen;
        internal bool m_bCloseAfterPrint;
        private readonly PrintPreviewControl m_printPreviewControl;
        private readonly PageSettings m_pageSettings;
        private readonly PrintDocument m_document;
        private PrintAsyncUtil m_printer;

        internal ChartPrintPreview(LightningChart chart, string header, string footer, bool closeAfterPrint, ChartUpdateTypes chartUpdateType, bool drawTimerRunning)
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

            m_printer = new PrintAsyncUtil(m_bCloseAfterPrint ? this : null, m_printPreviewControl, chart, m_pageSettings, m_document, header, footer, chartUpdateType, drawTimerRunning);
            Load += (sender, e) => { m_bOpen = true; m_printer.SetPageSettings(m_pageSettings); };
            FormClosed += (sender, e) => m_bOpen = false;
        }

        internal void OnChartPrintCaptured()
        {
            if (m_printer != null)
            {
                m_printer.PrintRenderedPage();
            }
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            m_printer.Print(m_printer.m_bRaster ? ImageType.Raster : ImageType.Vector, m_printer.m_bPrintChartBackground,
                m_printer.m_bPrintGraphBackground, m_printer.m_bHighResolution, m_printer.m_strHeader, m_printer.m_strFooter,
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
