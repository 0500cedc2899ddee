// The print preview dialog, under the name the printer helper tawfc calls (tawfb, its close-after-print flag
// rbohg), with tawfc's members: rboiz = RenderPreview, rbhwb = Print, rboil = RenderFinishedOnChart,
// rbojo/rbojj/rbojk/rbojl/rbojq/rbojr/rbojm = the render-as-bitmap, background fill, graph fill, double resolution,
// header, footer and aspect-ratio settings.
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using ElvaRo.WPF.Charting;

/// <summary>
/// Print preview dialog of the chart.
/// </summary>
internal class tawfb : Form
{
    internal bool rbohg;
    private readonly PrintPreviewControl m_printPreviewControl;
    private readonly PageSettings m_pageSettings;
    private readonly PrintDocument m_document;
    private tawfc m_printer;

    internal tawfb(LightningChart chart, string header, string footer, bool closeAfterPrint, ChartUpdateTypes chartUpdateType, bool drawTimerRunning)
    {
        rbohg = closeAfterPrint;
        Text = "Print preview";
        Width = 800;
        Height = 600;

        m_document = new PrintDocument();
        if (chart.rbiwu != null)
        {
            m_document.PrinterSettings = chart.rbiwu;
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

        m_printer = new tawfc(this, m_printPreviewControl, chart, m_pageSettings, m_document, header, footer, chartUpdateType, drawTimerRunning);
        Load += (sender, e) => m_printer.rboiz(m_pageSettings);
    }

    /// <summary>
    /// The chart has drawn the image that the printer asked for.
    /// </summary>
    internal void RenderFinishedOnChart()
    {
        if (m_printer != null)
        {
            m_printer.rboil();
        }
    }

    private void ButtonPrint_Click(object sender, EventArgs e)
    {
        m_printer.rbhwb(m_printer.rbojo ? ImageType.Raster : ImageType.Vector, m_printer.rbojj,
            m_printer.rbojk, m_printer.rbojl, m_printer.rbojq, m_printer.rbojr,
            m_printer.rbojm, m_pageSettings);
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
