// Printing (PrintPreview, Print, PrintWithPageSetup, PrintWithPrinterSelection, ResetPageSettings,
// CurrentChartUpdateType, IsDrawTimerEnabled) with the page and printer settings they keep (m_pageSettings, and
// rbiwu, the printer settings that the printer helper tawfc reads). Names: tawfc the printer (Print = rbhwb), tawfb
// the preview, m_RenderEngineImageExported the image-drawn event, rbiwa the draw timer.
using System.Drawing.Printing;
using System.Windows;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        internal PageSettings m_pageSettings;
        internal PrinterSettings rbiwu;

        private bool IsDrawTimerEnabled() { return ChartTools.IsTimerEnabled(rbiwa); }

        private ChartUpdateTypes CurrentChartUpdateType()
        {
            if (m_renderOptions == null)
                return ChartUpdateTypes.Sync;
            return m_renderOptions.UpdateType;
        }

        /// <summary>
        /// Show the print preview of the chart control.
        /// </summary>
        public void PrintPreview()
        {
            PrintPreview(null, null, false);
        }

        /// <summary>
        /// Show the print preview of the chart control, with header and footer texts. On print, the chart can be closed automatically.
        /// </summary>
        /// <param name="autoCloseAfterPrint">Close the chart automatically after printing.</param>
        /// <param name="footer">Footer text.</param>
        /// <param name="header">Header text.</param>
        public void PrintPreview(string header, string footer, bool autoCloseAfterPrint)
        {
            if (!IsChartReadyForImageCapture())
                return;

            // The preview listens to the finished frames while the modal dialog is open, and lets go after it closes.
            tawfb prv = new tawfb(this, header, footer, autoCloseAfterPrint, CurrentChartUpdateType(), IsDrawTimerEnabled());
            m_RenderEngineImageExported += prv.RenderFinishedOnChart;
            prv.ShowDialog();
            m_RenderEngineImageExported -= prv.RenderFinishedOnChart;
            prv.Dispose();
        }

        /// <summary>
        /// Prints the chart as a raster image with default settings, keeping the aspect ratio.
        /// </summary>
        public void Print()
        {
            // Negative margins keep the page settings' own margins.
            Print(ImageType.Raster, false, false, false, null, null, true, new Thickness(-1));
        }

        public void PrintWithPageSetup(bool reset, bool print)
        {
            if (!IsChartReadyForImageCapture())
                return;

            System.Windows.Forms.PageSetupDialog pageSetup = new System.Windows.Forms.PageSetupDialog();
            if (reset)
                pageSetup.Reset();

            PrintDocument pd = new PrintDocument();
            pageSetup.PrinterSettings = rbiwu == null ? (PrinterSettings)pd.PrinterSettings.Clone() : rbiwu;
            if (reset || m_pageSettings == null)
                pageSetup.PageSettings = new PageSettings();
            else
                pageSetup.PageSettings = (PageSettings)m_pageSettings.Clone();
            pageSetup.AllowPrinter = true;
            pageSetup.EnableMetric = true;
            pageSetup.ShowNetwork = true;

            if (System.Windows.Forms.DialogResult.OK == pageSetup.ShowDialog())
            {
                m_pageSettings = (PageSettings)pageSetup.PageSettings.Clone();
                if (print)
                    Print();
            }
        }

        public void PrintWithPrinterSelection()
        {
            if (!IsChartReadyForImageCapture())
                return;

            System.Windows.Forms.PrintDialog pDial = new System.Windows.Forms.PrintDialog();
            pDial.Document = new PrintDocument();
            pDial.PrinterSettings = rbiwu == null ? new PrinterSettings() : rbiwu;
            pDial.UseEXDialog = true;
            pDial.AllowCurrentPage = true;
            pDial.AllowPrintToFile = true;
            pDial.AllowSelection = true;
            pDial.AllowSomePages = true;
            pDial.ShowHelp = true;
            pDial.ShowNetwork = true;
            if (System.Windows.Forms.DialogResult.OK == pDial.ShowDialog())
            {
                rbiwu = (PrinterSettings)pDial.PrinterSettings.Clone();
                Print();
            }
        }

        public void ResetPageSettings()
        {
            m_pageSettings = null;
        }

        /// <summary>
        /// Prints the chart.
        /// </summary>
        /// <param name="type">Image type of the output.</param>
        /// <param name="backgroundFill">Fill background with gradient background colors.</param>
        /// <param name="graphFill">Fill graph area with gradient graph area colors.</param>
        /// <param name="doubleRasterResolution">Use x2 resolution on rasterized output.</param>
        /// <param name="footer">If not null or empty, print footer with this content.</param>
        /// <param name="header">If not null or empty, print header with this content.</param>
        /// <param name="keepAspectRatio">Adjust with and height to maintain aspect ratio.</param>
        /// <param name="margins">Custom margins. Negative values are ignored and not used.</param>
        public void Print(ImageType type, bool backgroundFill, bool graphFill, bool doubleRasterResolution,
            string header, string footer, bool keepAspectRatio, Thickness margins)
        {
            if (!IsChartReadyForImageCapture())
                return;

            // A clone is printed, so the margin overrides change only this job.
            PageSettings ps = m_pageSettings != null ? (PageSettings)m_pageSettings.Clone() : new PageSettings();

            tawfc prt = new tawfc(null, null, this, ps, new PrintDocument(), header, footer, CurrentChartUpdateType(), IsDrawTimerEnabled());
            m_RenderEngineImageExported += prt.rboil;

            if (0 <= margins.Bottom)
                ps.Margins.Bottom = (int)margins.Bottom;
            if (0 <= margins.Left)
                ps.Margins.Left = (int)margins.Left;
            if (0 <= margins.Right)
                ps.Margins.Right = (int)margins.Right;
            if (0 <= margins.Top)
                ps.Margins.Top = (int)margins.Top;

            prt.rbhwb(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, ps);

            m_RenderEngineImageExported -= prt.rboil;
        }
    }
}
