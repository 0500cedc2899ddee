/*
 * Prints a chart through a System.Drawing PrintDocument, either as a captured raster bitmap or as
 * vector output drawn straight onto the page graphics. rbhwb stores the options and starts
 * printing. The PrintPage handler lays out the margins and header, swaps the chart's background
 * and graph fills for white ones when those are not to be printed, and starts a render. rboil then
 * captures the bitmap, puts the original fills back, restores the chart size, draws the image and
 * footer, and disposes the page graphics. The bitmap is cached across pages until rboji is set
 * again, and rboiz repaints the preview with margin guides.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Ink;
using System;
using ElvaRo.WPF.Charting.OverlayElements;
using ElvaRo.WPF.Charting.Titles;
using System.Windows.Shapes;
using System.Windows.Threading;


internal class tawfc : IDisposable
{

    /// <summary>
    /// Multiplies a font's SizeInPoints to give the text height in page units for header and footer
    /// layout.
    /// </summary>
    internal const float rbojf = 1.388889f;
    internal const float rbojg = 25f;
    internal const decimal rboje = 0.254m;

    private LightningChart m_chart;
    private System.Drawing.Bitmap m_bitmap;
    private System.Windows.Forms.PrintPreviewControl m_previewControl;
    private System.Drawing.Printing.PageSettings m_pageSettings;
    private System.Drawing.Printing.PrintDocument m_printDocument;
    /// <summary>
    /// Assigned from doubleResolution in rbhwb.
    /// </summary>
    internal bool rbojl;
    /// <summary>
    /// True while a double-resolution raster render is pending. rboil clears it after restoring the
    /// original size.
    /// </summary>
    internal bool rbojn;
    /// <summary>
    /// Set by rboiz and cleared by rbhwb. While it is set, rboil draws margin guides instead of
    /// closing the print form.
    /// </summary>
    private bool m_bDrawMarginGuides;
    /// <summary>
    /// Header text, footer text, and their fonts, in that order.
    /// </summary>
    internal string rbojq;
    internal string rbojr;
    internal System.Drawing.Font rbojs;
    internal System.Drawing.Font rbojt;
    private int m_iContentLeft;
    private int m_iContentTop;
    private System.Drawing.Graphics m_graphics;
    private int m_iMarginLeft;
    private int m_iMarginTop;
    private int m_iMarginRight;
    private int m_iMarginBottom;
    private int m_iPaperWidth;
    private int m_iPaperHeight;
    /// <summary>
    /// Chart fills removed for the length of a print and returned by rboil. They are non-null only
    /// between OnPrintPage and rboil.
    /// </summary>
    private Fill m_savedGraphFill;
    private Fill m_savedBackgroundFill;
    private double m_dChartWidth;
    private double m_dChartHeight;
    private tawfb m_printForm;
    private bool m_bUpdateOption;

    /// <summary>
    /// Forces the bitmap to be rebuilt. It starts true, is set again when doubleResolution changes,
    /// and is cleared after a raster capture.
    /// </summary>
    internal bool rboji = true;
    /// <summary>
    /// These hold background printing, graph background printing, aspect-ratio keeping and
    /// raster-versus-vector output (true means raster), all assigned in rbhwb.
    /// </summary>
    internal bool rbojj = true;
    internal bool rbojk = true;
    internal bool rbojm = true;
    internal bool rbojo = true;
    private ChartUpdateTypes m_updateType = ChartUpdateTypes.Async;

    /// <summary>
    /// Subscribes both print events, and ReleaseResources unsubscribes them. When the chart holds
    /// printer settings, they replace the document's own settings.
    /// </summary>
    internal tawfc(tawfb printForm, System.Windows.Forms.PrintPreviewControl previewControl, LightningChart chart, System.Drawing.Printing.PageSettings pageSettings, System.Drawing.Printing.PrintDocument printDocument, string header, string footer, ChartUpdateTypes updateType, bool updateOption)
    {
        this.m_printForm = printForm;
        this.m_previewControl = previewControl;
        this.m_chart = chart;
        this.rbojq = header;
        this.rbojr = footer;
        this.m_pageSettings = pageSettings;
        this.m_printDocument = printDocument;
        this.m_printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintPage);
        this.m_printDocument.QueryPageSettings += new System.Drawing.Printing.QueryPageSettingsEventHandler(this.OnQueryPageSettings);
        if (this.m_chart.rbiwu != null)
        {
            this.m_printDocument.PrinterSettings = this.m_chart.rbiwu;
        }
        // Header and footer use separate Font objects of the same face and size, and each is
        // disposed in ReleaseResources.
        this.rbojs = new System.Drawing.Font(tawgm.rbqwg(58517), 14f, System.Drawing.FontStyle.Regular);
        this.rbojt = new System.Drawing.Font(tawgm.rbqwg(58517), 14f, System.Drawing.FontStyle.Regular);

        this.m_updateType = updateType;
        this.m_bUpdateOption = updateOption;
    }

    public void Dispose()
    {
        this.ReleaseResources(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// The asserts check that rboil has already returned both saved fills to the chart. If it has
    /// not, the fills are disposed here instead of being restored.
    /// </summary>
    private void ReleaseResources(bool disposing)
    {
        global::ElvaRo.WPF.Charting.Diag.Asserts.IsTrue(this.m_savedBackgroundFill == null, tawgm.rbqwg(58515));
        global::ElvaRo.WPF.Charting.Diag.Asserts.IsTrue(this.m_savedGraphFill == null, tawgm.rbqwg(58515));
        if (disposing)
        {
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_savedBackgroundFill);
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_savedGraphFill);
            if (this.rbojs != null)
            {
                this.rbojs.Dispose();
            }
            if (this.rbojt != null)
            {
                this.rbojt.Dispose();
            }
            if (this.m_bitmap != null)
            {
                this.m_bitmap.Dispose();
            }
            if (this.m_printDocument != null)
            {
                this.m_printDocument.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintPage);
                this.m_printDocument.QueryPageSettings -= new System.Drawing.Printing.QueryPageSettingsEventHandler(this.OnQueryPageSettings);
            }
        }
        this.m_savedBackgroundFill = null;
        this.m_savedGraphFill = null;
        this.m_printDocument = null;
        this.rbojs = null;
        this.rbojt = null;
        this.m_bitmap = null;
        this.m_chart = null;
        this.m_previewControl = null;
    }

    /// <summary>
    /// Only a change in doubleResolution marks the cached bitmap as stale, so changes to other
    /// options reuse it. The page settings are cloned so later changes by the caller do not reach
    /// this print. Any exception thrown by Print is caught and dropped.
    /// </summary>
    internal void rbhwb(ImageType imageType, bool printBackground, bool printGraphBackground, bool doubleResolution, string header, string footer, bool keepAspectRatio, System.Drawing.Printing.PageSettings pageSettings)
    {
        this.rbojo = ((imageType == ImageType.Raster));
        this.m_bDrawMarginGuides = false;
        if (this.rbojl != doubleResolution)
        {
            this.rboji = true;
        }
        this.rbojj = printBackground;
        this.rbojk = printGraphBackground;
        this.rbojl = doubleResolution;
        this.rbojq = header;
        this.rbojr = footer;
        this.rbojm = keepAspectRatio;
        this.m_pageSettings = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
        try
        {
            this.m_printDocument.Print();
        }
        catch (Exception)
        {
        }
    }
    private void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
    {
        // A Graphics kept from an earlier page is disposed, and the chart's reference to it is
        // cleared, before the new one is stored.
        if (this.m_graphics != null && !object.ReferenceEquals(this.m_graphics, e.Graphics))
        {
            this.m_graphics.Dispose();
            if (this.m_chart.m_destinationGraphicsPrintGDI != null)
            {
                this.m_chart.m_destinationGraphicsPrintGDI = null;
            }
        }
        this.m_graphics = e.Graphics;
        this.m_iMarginLeft = e.PageSettings.Margins.Left;
        this.m_iMarginTop = e.PageSettings.Margins.Top;
        this.m_iMarginRight = e.PageSettings.Margins.Right;
        this.m_iMarginBottom = e.PageSettings.Margins.Bottom;
        // PaperSize is read in portrait orientation, so width and height are swapped for landscape
        // pages.
        this.m_iPaperWidth = e.PageSettings.PaperSize.Width;
        this.m_iPaperHeight = e.PageSettings.PaperSize.Height;
        this.m_iContentLeft = this.m_iMarginLeft;
        this.m_iContentTop = this.m_iMarginTop;
        if (e.PageSettings.Landscape)
        {
            this.m_iPaperWidth = e.PageSettings.PaperSize.Height;
            this.m_iPaperHeight = e.PageSettings.PaperSize.Width;
        }
        // The header is drawn at the top-left margin and pushes the chart down. With the 14 point
        // font, the top moves by (int)(14 × 1.388889 + 6.35) = 25 units.
        if (this.rbojq != null && 0 < this.rbojq.Length)
        {
            System.Drawing.Brush headerBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            this.m_graphics.DrawString(this.rbojq, this.rbojs, headerBrush, new System.Drawing.PointF((float)this.m_iContentLeft, (float)this.m_iContentTop));
            this.m_iContentTop += (int)(this.rbojs.SizeInPoints * rbojf + 6.3500004f);
            headerBrush.Dispose();
        }
        // For vector output of XY, polar and Smith views, this page's Graphics is handed to the
        // chart as the print destination, along with the target rectangle and the page settings.
        // In every other case, any different destination graphics is disposed and detached.
        if (!this.rbojo && (this.m_chart.m_chartType == ActiveView.ViewXY || this.m_chart.m_chartType == ActiveView.ViewPolar || this.m_chart.m_chartType == ActiveView.ViewSmith))
        {
            if (!object.ReferenceEquals(this.m_chart.m_destinationGraphicsPrintGDI, this.m_graphics) && this.m_chart.m_destinationGraphicsPrintGDI != null)
            {
                this.m_chart.m_destinationGraphicsPrintGDI.Dispose();
            }
            this.m_chart.m_destinationGraphicsPrintGDI = this.m_graphics;
            this.m_chart.m_bTriggerGDIRender = true;
            this.m_chart.rbiwq = global::ElvaRo.Common.InternalEnums.Destination.Print;
            this.m_chart.m_rectForVectorPrint = this.GetChartRectangle();
            this.m_chart.rbiwt = e.PageSettings;
        }
        else
        {
            if (!object.ReferenceEquals(this.m_chart.m_destinationGraphicsPrintGDI, this.m_graphics) && this.m_chart.m_destinationGraphicsPrintGDI != null)
            {
                this.m_chart.m_destinationGraphicsPrintGDI.Dispose();
                this.m_chart.m_destinationGraphicsPrintGDI = null;
            }
        }


        // Rebuild path. No saved fills may exist at this point, and the fill swaps happen between
        // BeginUpdateInternal and EndUpdateInternal.
        if (this.rboji || this.m_bitmap == null)
        {
            global::ElvaRo.WPF.Charting.Diag.Asserts.IsTrue(this.m_savedGraphFill == null, tawgm.rbqwg(58385));
            global::ElvaRo.WPF.Charting.Diag.Asserts.IsTrue(this.m_savedBackgroundFill == null, tawgm.rbqwg(58385));
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(this.m_chart);

            // When the background is not printed, the chart's fill is kept in
            // m_savedBackgroundFill with its draw data freed, and a solid white fill takes its
            // place. The graph fill below is handled the same way.
            if (!this.rbojj && this.m_chart.m_fillBackground != null)
            {
                Fill fill = new Fill(null);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_color = ElvaRo.RenderingDefinitions.ColorRD.White;
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_colorGradient = ElvaRo.RenderingDefinitions.ColorRD.White;
                fill.m_dGradientDirection = 0.0;
                m_savedBackgroundFill = this.m_chart.m_fillBackground;
                m_savedBackgroundFill.FreeDrawData();
                this.m_chart.m_fillBackground = fill;
            }
            if (!this.rbojk && this.m_chart.m_viewXY.m_fillGraph != null)
            {
                Fill fill2 = new Fill(null);
                fill2.m_enumStyle = RectFillStyle.ColorOnly;
                fill2.m_color = ElvaRo.RenderingDefinitions.ColorRD.White;
                fill2.m_enumGradientFillType = GradientFill.Solid;
                fill2.m_colorGradient = ElvaRo.RenderingDefinitions.ColorRD.White;
                fill2.m_dGradientDirection = 0.0;
                m_savedGraphFill = this.m_chart.m_viewXY.m_fillGraph;
                m_savedGraphFill.FreeDrawData();
                this.m_chart.m_viewXY.m_fillGraph = fill2;
            }

            // rbixa is set to 1 only for this EndUpdateInternal call and restored straight after.
            int debuglevel = this.m_chart.rbixa;
            this.m_chart.rbixa = 1;
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(this.m_chart, true);
            this.m_chart.rbixa = debuglevel;

            this.m_chart.m_RenderOnceAndSaveImage = true;
            this.m_chart.m_bRenderingViaDC = true;

            if (!this.rbojo)
            {
                if (this.m_chart.m_chartType == ActiveView.ViewXY || this.m_chart.m_chartType == ActiveView.ViewPolar || this.m_chart.m_chartType == ActiveView.ViewSmith)
                {
                    this.m_chart.m_bRenderingViaDC = true;
                    this.m_graphics.ResetTransform();
                    this.m_chart.m_bTriggerGDIRender = true;
                    this.m_chart.rbiwq = global::ElvaRo.Common.InternalEnums.Destination.Print;
                    this.m_chart.m_rectForVectorPrint = this.GetChartRectangle();
                    this.m_chart.rbiwt = e.PageSettings;
                }
            }
            // Double resolution applies only to raster output. The render engine is resized to
            // twice the chart's actual size, so 800 by 600 becomes 1600 by 1200, and rboil later
            // restores the stored width and height.
            this.rbojn = (this.rbojl && this.rbojo);
            if (this.rbojn)
            {
                this.m_dChartWidth = this.m_chart.ActualWidth;
                this.m_dChartHeight = this.m_chart.ActualHeight;
                const double scaleFactor = 2.0;
                this.m_chart.WPF_RenderEngineResize(this.m_dChartWidth * scaleFactor, this.m_dChartHeight * scaleFactor, true);
                // Both rebuild paths return without calling rboil, which restores the fills and
                // draws the page. rboil is internal, so it can be called from outside this class.
                return;
            }
            this.m_dChartWidth = this.m_chart.ActualWidth;
            this.m_dChartHeight = this.m_chart.ActualHeight;
            this.m_chart.UpdateChartNow();
            return;
        }
        else
        {
            // Cached path: the existing bitmap is still valid, so the chart is updated and the
            // page is finished at once.
            this.m_dChartWidth = this.m_chart.ActualWidth;
            this.m_dChartHeight = this.m_chart.ActualHeight;
            this.m_chart.m_bRenderingViaDC = (!this.rbojo);
            this.m_chart.UpdateChartNow();
            this.rboil();
        }
    }
    /// <summary>
    /// Must follow OnPrintPage for the same page, because it draws on m_graphics and disposes it at
    /// the end. It also returns the saved fills to the chart.
    /// </summary>
    internal void rboil()
    {
        this.m_chart.m_RenderOnceAndSaveImage = false;
        this.m_chart.m_bRenderingViaDC = false;
        // Read once: the capture below clears rboji, and the restore further down rests on it.
        bool bitmapRebuilt = this.rboji || this.m_bitmap == null;
        if (bitmapRebuilt)
        {
            if (this.rbojo)
            {
                System.Drawing.Bitmap renderedBitmap = null;
                if (this.m_bitmap != null)
                {
                    this.m_bitmap.Dispose();
                }

                if (this.m_chart.m_rd != null)
                {
                    // The capture is copied into a new Bitmap and then disposed. When the chart
                    // has no render device, a blank bitmap of rbixd by rbixc is used instead.
                    renderedBitmap = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToBitmap(this.m_chart.m_rd.CaptureToBitmap(null));
                    this.m_bitmap = new System.Drawing.Bitmap(renderedBitmap);
                    renderedBitmap.Dispose();
                    renderedBitmap = null;
                }
                else
                {
                    this.m_bitmap = new System.Drawing.Bitmap(this.m_chart.rbixd, this.m_chart.rbixc);
                }

                // Clearing the flag lets later pages and previews reuse this bitmap.
                this.rboji = false;
            }
        }
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(this.m_chart);
        // The temporary white fill is removed from the chart before it is disposed, and then the
        // original is put back. A saved fill that is already disposed is not restored.
        if (this.m_savedGraphFill != null && !this.m_savedGraphFill.IsDisposed)
        {
            global::ElvaRo.WPF.Charting.Diag.Asserts.IsTrue(!object.ReferenceEquals(this.m_chart.m_viewXY.m_fillGraph, this.m_savedGraphFill), tawgm.rbqwg(58322));
            Fill value = (!object.ReferenceEquals(this.m_chart.m_viewXY.m_fillGraph, this.m_savedGraphFill) ? this.m_chart.m_viewXY.m_fillGraph : null);
            this.m_chart.m_viewXY.m_fillGraph = null;
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(value);
            this.m_chart.m_viewXY.m_fillGraph = this.m_savedGraphFill;
            this.m_savedGraphFill = null;
        }
        if (this.m_savedBackgroundFill != null && !this.m_savedBackgroundFill.IsDisposed)
        {
            global::ElvaRo.WPF.Charting.Diag.Asserts.IsTrue(!object.ReferenceEquals(this.m_chart.m_fillBackground, this.m_savedBackgroundFill), tawgm.rbqwg(58322));
            Fill value2 = (!object.ReferenceEquals(this.m_chart.m_fillBackground, this.m_savedBackgroundFill) ? this.m_chart.m_fillBackground : null);
            this.m_chart.m_fillBackground = null;
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(value2);
            this.m_chart.m_fillBackground = this.m_savedBackgroundFill;
            this.m_savedBackgroundFill = null;
        }
        // After a raster rebuild, the graphics device is recreated at rbixd by rbixc and draw
        // resources are released. When double resolution was used, EndRenderViaDC restores the
        // stored size using the active view's margins. 3D and pie 3D views get zero margins, and
        // other views are not restored this way.
        if (bitmapRebuilt && this.rbojo)
        {
            this.m_chart.m_rd.RecreateGraphicsDevice(this.m_chart.rbixd, this.m_chart.rbixc, this.m_chart.m_bIsXP);
            this.m_chart.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(this.m_chart, true);
            if (this.rbojn)
            {
                this.rbojn = false;
                switch (this.m_chart.m_chartType)
                {
                    case ActiveView.ViewXY:
                        this.m_chart.EndRenderViaDC((int)this.m_dChartWidth, (int)this.m_dChartHeight, this.m_chart.m_viewXY.Margins, this.m_updateType, this.m_bUpdateOption);
                        break;
                    case ActiveView.ViewPolar:
                        this.m_chart.EndRenderViaDC((int)this.m_dChartWidth, (int)this.m_dChartHeight, this.m_chart.m_viewPolar.Margins, this.m_updateType, this.m_bUpdateOption);
                        break;
                    case ActiveView.ViewSmith:
                        this.m_chart.EndRenderViaDC((int)this.m_dChartWidth, (int)this.m_dChartHeight, this.m_chart.m_viewSmith.Margins, this.m_updateType, this.m_bUpdateOption);
                        break;
                    case ActiveView.View3D:
                    case ActiveView.ViewPie3D:
                        this.m_chart.EndRenderViaDC((int)this.m_dChartWidth, (int)this.m_dChartHeight, new Thickness(0.0), this.m_updateType, this.m_bUpdateOption);
                        break;
                }
            }
        }
        else
        {
            // Otherwise the stored chart size is applied again and the update is ended.
            this.m_chart.ApplySize(this.m_dChartWidth, this.m_dChartHeight, true);
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(this.m_chart, true);
        }
        this.m_graphics.ResetTransform();
        // The transform is reset and the clip is set to the whole sheet, so the image, footer and
        // guides can reach any part of the paper.
        this.m_graphics.SetClip(new System.Drawing.Rectangle(0, 0, this.m_iPaperWidth, this.m_iPaperHeight));
        if (this.m_bitmap != null && this.rbojo)
        {
            var chartRectangle = this.GetChartRectangle();
            m_graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // The bitmap is stretched from its full pixel size into the chart rectangle with
            // bicubic interpolation.
            this.m_graphics.DrawImage(this.m_bitmap, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle(chartRectangle), 0, 0, this.m_bitmap.Width, this.m_bitmap.Height, System.Drawing.GraphicsUnit.Pixel);
        }
        if (this.rbojr != null && 0 < this.rbojr.Length)
        {
            System.Drawing.Brush footerBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            // The footer sits just above the bottom margin. On paper 1100 units high with a 100
            // unit bottom margin and the 14 point font, top = (int)(1100 − 100 − 19.44) = 980.
            int footerTop = (int)(this.m_iPaperHeight - this.m_iMarginBottom - this.rbojt.SizeInPoints * rbojf);
            this.m_graphics.DrawString(this.rbojr, this.rbojt, footerBrush, new System.Drawing.PointF((float)this.m_iContentLeft, footerTop));
            footerBrush.Dispose();
        }

        // Margin guides are dash-dot lines along all four margins, drawn only after rboiz.
        // Otherwise, a print form with rbohg set is closed once the page is done.
        if (this.m_bDrawMarginGuides)
        {
            System.Drawing.SolidBrush guideBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(100, 0, 0, 0));
            System.Drawing.Pen guidePen = new System.Drawing.Pen(guideBrush, 1f);
            guidePen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
            this.m_graphics.DrawLine(guidePen, new System.Drawing.Point(0, this.m_iMarginTop), new System.Drawing.Point(this.m_iPaperWidth, this.m_iMarginTop));
            this.m_graphics.DrawLine(guidePen, new System.Drawing.Point(this.m_iPaperWidth - this.m_iMarginRight, 0), new System.Drawing.Point(this.m_iPaperWidth - this.m_iMarginRight, this.m_iPaperHeight));
            this.m_graphics.DrawLine(guidePen, new System.Drawing.Point(0, this.m_iPaperHeight - this.m_iMarginBottom), new System.Drawing.Point(this.m_iPaperWidth, this.m_iPaperHeight - this.m_iMarginBottom));
            this.m_graphics.DrawLine(guidePen, new System.Drawing.Point(this.m_iMarginLeft, 0), new System.Drawing.Point(this.m_iMarginLeft, this.m_iPaperHeight));
            guideBrush.Dispose();
            guidePen.Dispose();
        }
        else if (this.m_printForm != null && this.m_printForm.rbohg)
        {
            this.m_printForm.Close();
            this.m_printForm = null;
        }
        // The page graphics is disposed and cleared, so the next page starts with no stored
        // graphics.
        this.m_graphics.Dispose();
        this.m_graphics = null;
    }

    /// <summary>
    /// Fits the chart between the margins, below the header and above the footer. With aspect
    /// keeping on, height becomes width × rbixc / rbixd and is shrunk to fit; this is skipped for
    /// vector output of a ViewRoundBase view. Example: 850 by 1100 paper with 100 margins and no
    /// header or footer leaves 650 by 900. An 800 by 400 chart gives 650 by 325. A 400 by 800 chart
    /// would be 1300 high, so it is scaled by 900/1300 to 450 by 900.
    /// </summary>
    private ElvaRo.RenderingDefinitions.RectangleRD GetChartRectangle()
    {
        double availableWidth = (double)(this.m_iPaperWidth - this.m_iMarginLeft - this.m_iMarginRight);
        double availableHeight = (double)(this.m_iPaperHeight - this.m_iContentTop - this.m_iMarginBottom);
        if (this.rbojr != null && 0 < this.rbojr.Length)
        {
            availableHeight -= (double)(this.rbojt.SizeInPoints * rbojf);
        }
        double width = availableWidth;
        double height = availableHeight;
        if (this.rbojm)
        {


            if (this.rbojo || !(this.m_chart.rbiwd is ViewRoundBase))
            {
                double aspectRatio = (double)this.m_chart.rbixd / (double)this.m_chart.rbixc;
                height = width / aspectRatio;
                if (availableWidth < width)
                {
                    double widthScale = width / availableWidth;
                    width /= widthScale;
                    height /= widthScale;
                }
                else if (availableHeight < height)
                {
                    double heightScale = height / availableHeight;
                    width /= heightScale;
                    height /= heightScale;
                }
            }
        }
        // Width and height are truncated to whole units. The rectangle starts at the content top,
        // below any header.
        return new ElvaRo.RenderingDefinitions.RectangleRD((float)this.m_iContentLeft, (float)this.m_iContentTop, (float)((int)width), (float)((int)height));
    }
    private void OnQueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
    {
        // Every page uses the stored settings, so settings changed by rbhwb or rboiz apply to the
        // next print or preview.
        e.PageSettings = this.m_pageSettings;
    }
    /// <summary>
    /// Stores a clone of the new settings and turns on the margin guides. InvalidatePreview makes
    /// the control generate the document again, which runs OnPrintPage and rboil.
    /// </summary>
    internal void rboiz(System.Drawing.Printing.PageSettings pageSettings)
    {
        this.m_pageSettings = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
        this.m_bDrawMarginGuides = true;
        this.m_previewControl.InvalidatePreview();
    }

}
