/*
 * Prints a chart through a WinForms PrintDocument with an optional header and footer, and draws
 * the same page for a preview control. Print and UpdatePreview set the options and start page
 * generation. Each page goes through OnPrintPage, which lays out margins and the header, swaps out
 * backgrounds that are not to be printed, and starts a render. FinishPage then captures the
 * rendered frame into a cached bitmap for raster output, restores the chart's backgrounds and
 * size, and draws the image, the footer and, in preview, margin guides. The cached bitmap is
 * reused until m_needsRender is set again.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Forms;

using WpfRect = System.Windows.Rect;

/// <summary>
/// Holds the chart, the cached bitmap and the per-page layout state that OnPrintPage fills in and
/// FinishPage consumes. One instance serves both printing and preview through the same
/// PrintDocument.
/// </summary>
internal class ChartPrinter : IDisposable
{
    /// <summary>
    /// Converts a font size in points to printer units of hundredths of an inch: 100 / 72 ≈
    /// 1.388889, so a 14-point font spans about 19.4 units.
    /// </summary>
    internal const float PointToHundredthInch = 1.388889f;
    internal const float TextPadding = 25f;

    private LightningChart m_chart;
    private Bitmap m_bitmap;
    private PrintPreviewControl m_previewControl;
    private PageSettings m_pageSettings;
    private PrintDocument m_printDocument;

    /// <summary>
    /// Last high-resolution setting passed to Print. A change forces a new render because the
    /// cached bitmap was captured at the other size.
    /// </summary>
    internal bool m_highResolution;
    /// <summary>
    /// True while the chart is rendered at double size for a high-resolution raster page.
    /// FinishPage clears it after restoring the original size.
    /// </summary>
    internal bool m_resizedForPrint;
    private bool m_previewMode;

    /// <summary>
    /// Makes OnPrintPage render anew and FinishPage capture a fresh bitmap. It is cleared once a
    /// raster capture is done.
    /// </summary>
    internal bool m_needsRender = true;
    internal bool m_printChartBackground = true;
    internal bool m_printGraphBackground = true;
    internal bool m_keepAspectRatio = true;
    internal bool m_raster = true;

    internal string m_header;
    internal string m_footer;
    internal System.Drawing.Font m_headerFont;
    internal System.Drawing.Font m_footerFont;
    /// <summary>
    /// Top-left point of the header. m_y moves down past the header, and the chart image starts
    /// there.
    /// </summary>
    private int m_x;
    private int m_y;
    private Graphics m_graphics;
    private int m_marginLeft;
    private int m_marginTop;
    private int m_marginRight;
    private int m_marginBottom;
    /// <summary>
    /// Paper size in printer units, swapped for landscape so that the width is always the
    /// horizontal extent.
    /// </summary>
    private int m_paperWidth;
    private int m_paperHeight;

    /// <summary>
    /// Original fills taken off the chart while a white fill replaces them. They are non-null only
    /// between the render in OnPrintPage and the restore in FinishPage.
    /// </summary>
    private Fill m_savedGraphBackground;
    private Fill m_savedChartBackground;
    /// <summary>
    /// Chart size before printing, used by FinishPage to bring the chart back to it.
    /// </summary>
    private double m_originalWidth;
    private double m_originalHeight;

    private ChartUpdateTypes m_updateType = ChartUpdateTypes.Async;
    private bool m_refreshOnRestore;

    private PrintPreviewForm m_previewForm;

    internal ChartPrinter(
        PrintPreviewForm previewForm,
        PrintPreviewControl previewControl,
        LightningChart chart, 
        PageSettings pageSettings,
        PrintDocument printDocument,
        string header,
        string footer,
        ChartUpdateTypes updateType,
        bool refreshOnRestore)
    {
        m_previewForm = previewForm;

        m_previewControl = previewControl;

        m_chart = chart;
        m_header = header;
        m_footer = footer;
        m_pageSettings = pageSettings;
        m_printDocument = printDocument;

        // Both handlers stay attached until Dispose removes them. QueryPageSettings lets the
        // settings from Print or UpdatePreview reach every page.
        m_printDocument.PrintPage += new PrintPageEventHandler(OnPrintPage);
        m_printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(OnQueryPageSettings);

        // Printer settings stored on the chart, when present, replace the document's own.
        if (m_chart.m_printerSettings != null)
        {
            m_printDocument.PrinterSettings = m_chart.m_printerSettings;
        }

        m_headerFont = new System.Drawing.Font(StringTable.Get(66455), 14, System.Drawing.FontStyle.Regular);
        m_footerFont = new System.Drawing.Font(StringTable.Get(66455), 14, System.Drawing.FontStyle.Regular);

        m_updateType = updateType;
        m_refreshOnRestore = refreshOnRestore;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Both saved backgrounds are expected to have been put back by FinishPage before disposal.
        DebugCheck.Assert(m_savedChartBackground == null, StringTable.Get(66508));
        DebugCheck.Assert(m_savedGraphBackground == null, StringTable.Get(66508));

        if (disposing)
        {
            RenderUtils.SafeDispose(m_savedChartBackground);
            RenderUtils.SafeDispose(m_savedGraphBackground);

            if (m_headerFont != null)
            {
                m_headerFont.Dispose();
            }

            if (m_footerFont != null)
            {
                m_footerFont.Dispose();
            }

            if (m_bitmap != null)
            {
                m_bitmap.Dispose();
            }

            if (m_printDocument != null)
            {
                // Removing a newly created delegate works because delegates compare equal by
                // target and method.
                m_printDocument.PrintPage -= new PrintPageEventHandler(OnPrintPage);
                m_printDocument.QueryPageSettings -= new QueryPageSettingsEventHandler(OnQueryPageSettings);
            }
        }

        // These fields are cleared whether or not disposing is true.
        m_savedChartBackground = null;
        m_savedGraphBackground = null;
        m_printDocument = null;
        m_headerFont = null;
        m_footerFont = null;
        m_bitmap = null;
        m_chart = null;
        m_previewControl = null;
    }

    internal void Print(ImageType imageType, bool printChartBackground, bool printGraphBackground, bool highResolution, string header, string footer, bool keepAspectRatio, PageSettings pageSettings)
    {
        m_raster = (imageType == ImageType.Raster);
        m_previewMode = false;

        // The cached bitmap was captured at the previous resolution, so a change forces a new
        // render.
        if (m_highResolution != highResolution)
        {
            m_needsRender = true;
        }

        m_printChartBackground = printChartBackground;
        m_printGraphBackground = printGraphBackground;
        m_highResolution = highResolution;

        m_header = header;
        m_footer = footer;

        m_keepAspectRatio = keepAspectRatio;

        // A copy keeps later changes by the caller to pageSettings from reaching
        // OnQueryPageSettings during this job.
        m_pageSettings = (PageSettings)pageSettings.Clone();

        try
        {
            // Print raises QueryPageSettings and PrintPage for each page. Any exception ends
            // printing with no report.
            m_printDocument.Print();
        }
        catch (System.Exception)
        {
            // Cancelled
        }
    }

    /// <summary>
    /// Runs once per page. It either starts a fresh render and returns, leaving FinishPage to be
    /// called once that render is done, or reuses the cached bitmap and finishes the page at once.
    /// </summary>
    private void OnPrintPage(object sender, PrintPageEventArgs e)
    {
        // A Graphics kept from an earlier page is disposed before the new one is taken, and the
        // chart's reference to it is dropped.
        if ((m_graphics != null) && (m_graphics != e.Graphics))
        {
            m_graphics.Dispose();

            if (m_chart.m_printGraphics != null)
            {
                m_chart.m_printGraphics = null;
            }
        }

        m_graphics = e.Graphics;

        m_marginLeft = e.PageSettings.Margins.Left;
        m_marginTop = e.PageSettings.Margins.Top;
        m_marginRight = e.PageSettings.Margins.Right;
        m_marginBottom = e.PageSettings.Margins.Bottom;

        // Margins and paper sizes are in hundredths of an inch, the PrintDocument unit.
        m_paperWidth = e.PageSettings.PaperSize.Width;
        m_paperHeight = e.PageSettings.PaperSize.Height;

        m_x = m_marginLeft;
        m_y = m_marginTop;

        if (e.PageSettings.Landscape)
        {
            m_paperWidth = e.PageSettings.PaperSize.Height;
            m_paperHeight = e.PageSettings.PaperSize.Width;
        }

        if ((m_header != null) && (0 < m_header.Length))
        {
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(Color.Black);

            m_graphics.DrawString(m_header, m_headerFont, brush, (int)m_x, (int)m_y);
            // With the 14-point font from the constructor, 14 × 1.388889 ≈ 19.44 plus the fixed
            // 6.35 gap truncates to 25, so the image starts 25 units below the top margin.
            m_y += ((int)((((float)m_headerFont.SizeInPoints) * PointToHundredthInch) + 6.3500004f));

            brush.Dispose();
        }

        // Vector output is used only for XY, polar and Smith views. The chart then draws itself
        // with GDI onto the printer Graphics inside the image rectangle.
        if (
            (m_raster == false) &&
            (
                (m_chart.m_chartType == ActiveView.ViewXY) ||
                (m_chart.m_chartType == ActiveView.ViewPolar) ||
                (m_chart.m_chartType == ActiveView.ViewSmith)
            )
        )
        {
            if ((m_chart.m_printGraphics != m_graphics) && (m_chart.m_printGraphics != null))
            {
                m_chart.m_printGraphics.Dispose();
            }

            m_chart.m_printGraphics = m_graphics;

            m_chart.m_bTriggerGDIRender = true;
            m_chart.m_renderTarget = RenderTarget.Printer;

            m_chart.m_printRectangle = GetImageRectangle();
            m_chart.m_printPageSettings = e.PageSettings;
        }
        else
        {
            // A raster page must not leave the chart drawing into another page's Graphics.
            if ((m_chart.m_printGraphics != m_graphics) && (m_chart.m_printGraphics != null))
            {
                m_chart.m_printGraphics.Dispose();
                m_chart.m_printGraphics = null;
            }
        }

        // Fresh render. Backgrounds that are not to be printed are swapped for plain white fills,
        // and the old ones are detached and saved for FinishPage to put back.
        if ((m_needsRender) || (m_bitmap == null))
        {
            DebugCheck.Assert(m_savedGraphBackground == null, StringTable.Get(66181));
            DebugCheck.Assert(m_savedChartBackground == null, StringTable.Get(66181));

            m_chart.PrepareRender();

            if ((m_printChartBackground == false) && (m_chart.m_fillBackground != null))
            {
                Fill fill = new Fill(null);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_color = ColorRD.White;
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_gradientColor = ColorRD.White;
                fill.m_dGradientDirection = 0;

                m_savedChartBackground = m_chart.m_fillBackground;

                m_savedChartBackground.Detach();

                m_chart.m_fillBackground = fill;
                m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, fill);
            }

            // Only the XY view's graph fill is swapped, whatever view is active.
            if ((m_printGraphBackground == false) && (m_chart.m_viewXY.m_fillGraph != null))
            {
                Fill fill = new Fill(null);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_color = ColorRD.White;
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_gradientColor = ColorRD.White;
                fill.m_dGradientDirection = 0;

                m_savedGraphBackground = m_chart.m_viewXY.m_fillGraph;

                m_savedGraphBackground.Detach();

                m_chart.m_viewXY.m_fillGraph = fill;
                m_chart.m_viewXY.SetCurrentValue(View2D.GraphBackgroundProperty, fill);
            }

            // The antialias level is lowered only for this render and restored right after it.
            int numAntialiasLevel = m_chart.m_antialiasLevel;

            m_chart.m_antialiasLevel = 1; // No antialiasing in Direct3D print rendering

            m_chart.RenderNow(true);

            m_chart.m_antialiasLevel = numAntialiasLevel;

            // These flags stay set until FinishPage clears them at its start.
            m_chart.m_isPrinting = true;
            m_chart.m_vectorPrint = true;

            if ((m_raster == false) &&
                (
                    (m_chart.m_chartType == ActiveView.ViewXY) ||
                    (m_chart.m_chartType == ActiveView.ViewPolar) ||
                    (m_chart.m_chartType == ActiveView.ViewSmith)
                )
            )
            {
                m_chart.m_vectorPrint = true;

                m_graphics.ResetTransform();
                m_chart.m_bTriggerGDIRender = true;
                m_chart.m_renderTarget = RenderTarget.Printer;
                m_chart.m_printRectangle = GetImageRectangle();
                m_chart.m_printPageSettings = e.PageSettings;
            }

            // High resolution applies only to raster output. For example, a 600 × 400 chart
            // renders at 1200 × 800, which FinishPage captures and then shrinks back.
            m_resizedForPrint = (m_highResolution && m_raster);

            if (m_resizedForPrint)
            {
                m_originalWidth = m_chart.ActualWidth;
                m_originalHeight = m_chart.ActualHeight;

                m_chart.SetRenderSize(m_originalWidth * 2, m_originalHeight * 2, true);
            }
            else
            {
                m_originalWidth = m_chart.ActualWidth;
                m_originalHeight = m_chart.ActualHeight;

                m_chart.InvalidateChart();
            }

            // Returns without drawing. The image, footer and restore all happen when FinishPage
            // runs after this render.
            return;
        }
        else
        {
            // The cached bitmap is still valid, so only the current size is recorded and the page
            // is finished now.
            m_originalWidth = m_chart.ActualWidth;
            m_originalHeight = m_chart.ActualHeight;

            // Vector printing is on only when the output is not raster.
            m_chart.m_vectorPrint = !m_raster;
            m_chart.InvalidateChart();

            FinishPage();
        }
    }

    /// <summary>
    /// Completes the page begun in OnPrintPage. It uses m_graphics and the layout fields set there,
    /// so it must follow OnPrintPage for the same page; it captures a new bitmap when needed,
    /// restores the chart, draws, and releases the Graphics.
    /// </summary>
    internal void FinishPage()
    {
        m_chart.m_isPrinting = false;
        m_chart.m_vectorPrint = false;

        // Read once: the capture below clears m_needsRender, and the restore further down rests
        // on it.
        bool bitmapRebuilt = (m_needsRender) || (m_bitmap == null);
        if (bitmapRebuilt)
        {
            if (m_raster)
            {
                Bitmap frame = null;

                if (m_bitmap != null)
                {
                    m_bitmap.Dispose();
                }

                if (m_chart.m_rd != null)
                {
                    // The captured frame is copied into a new Bitmap so the frame can be disposed
                    // at once while m_bitmap lives on for later pages.
                    frame = RenderUtils.ToBitmap(m_chart.m_rd.CaptureFrame(null));

                    m_bitmap = new Bitmap(frame);

                    frame.Dispose();
                    frame = null;
                }
                else
                {
                    // Without a render device, an empty bitmap of the render size is used.
                    m_bitmap = new Bitmap(m_chart.m_renderWidth, m_chart.m_renderHeight);
                }

                m_needsRender = false;
            }
        }

        m_chart.PrepareRender();

        // The white fill from OnPrintPage is taken off the view before it is disposed. The saved
        // fill then goes back, and the field is nulled so that Dispose's checks pass.
        if ((m_savedGraphBackground != null) && (m_savedGraphBackground.m_isDisposed == false))
        {
            DebugCheck.Assert(m_chart.m_viewXY.m_fillGraph != m_savedGraphBackground, StringTable.Get(66978));

            // If the view already holds the saved fill, nothing is disposed.
            Fill replacedGraphFill = ((m_chart.m_viewXY.m_fillGraph != m_savedGraphBackground) ? (m_chart.m_viewXY.m_fillGraph) : null);

            m_chart.m_viewXY.m_fillGraph = null;

            RenderUtils.SafeDispose(replacedGraphFill);

            m_chart.m_viewXY.m_fillGraph = m_savedGraphBackground;
            m_chart.m_viewXY.SetCurrentValue(View2D.GraphBackgroundProperty, m_savedGraphBackground);

            m_savedGraphBackground = null;
        }

        // Same restore for the chart background as for the graph background above.
        if ((m_savedChartBackground != null) && (m_savedChartBackground.m_isDisposed == false))
        {
            DebugCheck.Assert(m_chart.m_fillBackground != m_savedChartBackground, StringTable.Get(66978));

            Fill replacedChartFill = ((m_chart.m_fillBackground != m_savedChartBackground) ? (m_chart.m_fillBackground) : null);

            m_chart.m_fillBackground = null;

            RenderUtils.SafeDispose(replacedChartFill);

            m_chart.m_fillBackground = m_savedChartBackground;
            m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, m_savedChartBackground);

            m_savedChartBackground = null;
        }

        // After a fresh raster capture, the device is resized back to the chart's render size and
        // rendered again. A double-size render is also undone through RestoreSize, using the
        // margins of the active view.
        if (bitmapRebuilt && m_raster)
        {
            m_chart.m_rd.ResizeDevice(m_chart.m_renderWidth, m_chart.m_renderHeight, m_chart.m_deviceAntialiasing);

            m_chart.UpdateDeviceState(false);
            m_chart.RenderNow(true);

            if (m_resizedForPrint)
            {
                m_resizedForPrint = false;

                switch (m_chart.m_chartType)
                {
                    case ActiveView.ViewXY:
                        m_chart.RestoreSize((int)m_originalWidth, (int)m_originalHeight, m_chart.m_viewXY.Margins, m_updateType, m_refreshOnRestore);
                        break;

                    case ActiveView.ViewPolar:
                        m_chart.RestoreSize((int)m_originalWidth, (int)m_originalHeight, m_chart.m_viewPolar.Margins, m_updateType, m_refreshOnRestore);
                        break;

                    case ActiveView.ViewSmith:
                        m_chart.RestoreSize((int)m_originalWidth, (int)m_originalHeight, m_chart.m_viewSmith.Margins, m_updateType, m_refreshOnRestore);
                        break;

                    case ActiveView.View3D:
                    case ActiveView.ViewPie3D:
                        // 3D views pass an empty Thickness as margins.
                        m_chart.RestoreSize((int)m_originalWidth, (int)m_originalHeight, new System.Windows.Thickness(), m_updateType, m_refreshOnRestore);
                        break;
                }
            }
        }
        else
        {
            // Otherwise the chart is set back to the size recorded in OnPrintPage and redrawn.
            m_chart.ApplySize(m_originalWidth, m_originalHeight, true);
            m_chart.RenderNow(true);
        }

        m_graphics.ResetTransform();
        // Clipping to the full paper lets the footer and margin guides draw outside the image
        // area.
        m_graphics.SetClip(new System.Drawing.Rectangle(0, 0, m_paperWidth, m_paperHeight));

        if ((m_bitmap != null) && m_raster)
        {
            RectangleRD imageArea = GetImageRectangle();

            m_graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The whole bitmap, in pixels, is scaled into the image rectangle with bicubic
            // filtering.
            m_graphics.DrawImage(m_bitmap, RenderUtils.ToRectangle(imageArea), 0, 0, m_bitmap.Width, m_bitmap.Height, GraphicsUnit.Pixel);
        }

        if ((m_footer != null) && (0 < m_footer.Length))
        {
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(Color.Black);

            // The footer sits just above the bottom margin. On 1100-unit paper with a 100 margin
            // and a 14-point font, y = 1100 − 100 − 19.4, which truncates to 980.
            int footerY = (int)(m_paperHeight - m_marginBottom - (((float)(m_footerFont.SizeInPoints)) * PointToHundredthInch));

            m_graphics.DrawString(m_footer, m_footerFont, brush, m_x, footerY);

            brush.Dispose();
        }

        // Preview shows the four margins as dash-dot lines in translucent black, each spanning the
        // whole paper.
        if (m_previewMode)
        {
            System.Drawing.SolidBrush lineBrush = new System.Drawing.SolidBrush(Color.FromArgb(100, 0, 0, 0));
            System.Drawing.Pen linePen = new System.Drawing.Pen(lineBrush, 1f);
            linePen.DashStyle = DashStyle.DashDot;

            m_graphics.DrawLine(linePen, 0, m_marginTop, m_paperWidth, m_marginTop);
            m_graphics.DrawLine(linePen, m_paperWidth - m_marginRight, 0, m_paperWidth - m_marginRight, m_paperHeight);
            m_graphics.DrawLine(linePen, 0, m_paperHeight - m_marginBottom, m_paperWidth, m_paperHeight - m_marginBottom);
            m_graphics.DrawLine(linePen, m_marginLeft, 0, m_marginLeft, m_paperHeight);

            lineBrush.Dispose();
            linePen.Dispose();
        }
        else
        {
            // After a real print, a preview form set to close after printing is closed and
            // released.
            if (m_previewForm != null)
            {
                if (m_previewForm.m_closeAfterPrint)
                {
                    m_previewForm.Close();
                    m_previewForm = null;
                }
            }
        }

        // The page Graphics is disposed and cleared, so the next OnPrintPage starts without one.
        m_graphics.Dispose();
        m_graphics = null;
    }

    /// <summary>
    /// Size of one printer unit in millimetres, since a hundredth of an inch is 0.254 mm.
    /// </summary>
    internal const decimal HundredthInchToMillimeter = 0.254M;

    /// <summary>
    /// Finds where the chart image goes: between the margins, below the header and above the
    /// footer, shrunk to the chart's aspect ratio when asked.
    /// </summary>
    private RectangleRD GetImageRectangle()
    {
        double maxWidthBitmapArea = m_paperWidth - m_marginLeft - m_marginRight;
        // m_y already includes the header height, so this must run after the header is laid out.
        double maxHeightBitmapArea = m_paperHeight - m_y - m_marginBottom;

        if ((m_footer != null) && (0 < m_footer.Length))
        {
            maxHeightBitmapArea -= (((float)(m_footerFont.SizeInPoints)) * PointToHundredthInch);
        }

        double width = maxWidthBitmapArea;
        double height = maxHeightBitmapArea;

        // Example: a 750 × 500 area and an 800 × 600 render give an aspect ratio of 1.333 and a
        // height of 562.5. That is over 500, so both sides divide by 1.125 to 666.67 × 500,
        // returned as 666 × 500.
        if (m_keepAspectRatio)
        {
            if (m_raster || ((m_chart.m_activeView is ViewRoundBase) == false))
            {
                // No image aspect ratio matching for round views in vector mode, since in those
                // cases aspect ratio is determined by the chart.

                double aspectRatio = ((double)m_chart.m_renderWidth / (double)m_chart.m_renderHeight);

                height = (width / aspectRatio);

                if (maxWidthBitmapArea < width)
                {
                    double widthScale = (width / maxWidthBitmapArea);

                    width /= widthScale;
                    height /= widthScale;
                }
                else if (maxHeightBitmapArea < height)
                {
                    double heightScale = (height / maxHeightBitmapArea);

                    width /= heightScale;
                    height /= heightScale;
                }
            }
        }

        return new RectangleRD(
            (int)m_x,
            (int)m_y,
            (float)((int)width),
            (float)((int)height));
    }

    /// <summary>
    /// Every page uses the settings last set by Print or UpdatePreview.
    /// </summary>
    private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
    {
        e.PageSettings = m_pageSettings;
    }

    /// <summary>
    /// Turns on preview mode, so FinishPage draws margin guides and does not close the form, then
    /// asks the preview control to rebuild its pages.
    /// </summary>
    internal void UpdatePreview(PageSettings pageSettings)
    {
        m_pageSettings = (PageSettings)pageSettings.Clone();

        m_previewMode = true;
        m_previewControl.InvalidatePreview();
    }
}
