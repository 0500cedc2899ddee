/*
 * Prints a chart page through a PrintDocument, splitting each page between the PrintPage handler
 * and a completion step. The constructor takes options from a PrintSettingsStore and hooks
 * PrintPage and QueryPageSettings; DoPrint or the preview control then raise OnPrint. OnPrint
 * records the page geometry and draws the heading. When a re-render is needed, it swaps in white
 * fills, resizes the chart and returns without finishing the page. CompletePrint captures the
 * rendered frame into a cached bitmap for raster output, restores the original fills and size, and
 * draws the bitmap, the footer and, in previews, the margin guides. The cached bitmap is reused
 * until mbForceUpdate is set again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using ElvaRo.WinForms.Charting.Printing;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    class PrintProvider : IDisposable
    {
        /// <summary>
        /// Equals 100/72, the factor from points to hundredths of an inch, which is the unit of
        /// PageSettings margins and paper sizes. For example, a 14 pt font gives 14 × 1.388889 ≈
        /// 19.44 page units of height.
        /// </summary>
        internal const float UnitToDots = 1.388889f;
        internal const float DefaultMargin = 25f;

        LightningChart m_chart;
        /// <summary>
        /// Cached image of the rendered chart, used for raster output. CompletePrint replaces it
        /// after a re-render, and later pages and previews reuse it while mbForceUpdate stays
        /// false.
        /// </summary>
        Bitmap bmp;
        PrintPreviewControl m_previewControl;
        PageSettings m_pageSettings = null;
        PrintDocument m_printDocument = null;
        /// <summary>
        /// Starts true so that the first page renders the chart. CompletePrint clears it after a
        /// raster capture, and DoPrint sets it again when the HighResolution choice changes.
        /// </summary>
        internal bool mbForceUpdate = true;
        /// <summary>
        /// Set by UpdatePageSettings and cleared by DoPrint. When set, CompletePrint draws the
        /// margin guide lines and leaves the preview open; otherwise it closes an open Preview.
        /// </summary>
        bool mbPreviewFrameDraw;

        /// <summary>
        /// Print settings.
        /// </summary>
        internal bool PrintBackground = true;
        internal bool PrintGraph = true;
        internal bool KeepAspectRatio = true;
        /// <summary>
        /// When false, XY, polar and Smith charts are drawn as vectors straight into the printer
        /// Graphics instead of going through bmp.
        /// </summary>
        internal bool RasterExport = true;
        internal bool HighResolution;
        /// <summary>
        /// True only from OnPrint to the end of CompletePrint, and only when HighResolution and
        /// RasterExport both hold. The chart is then rendered at twice its view size.
        /// </summary>
        internal bool HighResolutionActive;

        /// <summary>
        /// Texts.
        /// </summary>
        internal string Heading;
        internal string Footer;
        /// <summary>
        /// Both fonts are owned here and disposed in Dispose. The constructor receives them as new
        /// Font instances from the store.
        /// </summary>
        internal Font HeadingFont;
        internal Font FooterFont;

        #region PageLimits
        /// <summary>
        /// These page limits are in hundredths of an inch. The constructor seeds them from the
        /// store, and OnPrint overwrites them from each page's PageSettings.
        /// </summary>
        int iMarginHardLeft;
        int iMarginHardTop;
        int iMarginHardRight;
        int iMarginHardBottom;
        int iPaperWidth;
        int iPaperHeight;
        /// <summary>
        /// Origin of the content area. The left value equals the left margin; the top value is
        /// pushed below the heading text so the chart and footer start under it.
        /// </summary>
        int iMarginHardLeftIncludingHeadingText;
        int iMarginHardTopIncludingHeadingText;
        #endregion

        /// <summary>
        /// Printer Graphics of the page being printed. It is held from OnPrint until CompletePrint
        /// ends, then cleared without being disposed.
        /// </summary>
        Graphics GC_Temp;

        /// <summary>
        /// The chart's original fills, parked while white replacement fills are installed. They
        /// must be null outside a print pass, which the asserts in Dispose and OnPrint check.
        /// </summary>
        Fill fillBackgroundTemp;
        Fill fillGraphTemp;

        /// <summary>
        /// Chart view size from lmtct and lmtcs, saved before a re-render so that CompletePrint can
        /// resize the chart back.
        /// </summary>
        double tempViewWidth;
        double tempViewHeight;

        Preview mPreview;

        /// <summary>
        /// Passed to ibiiy together with the next field when CompletePrint undoes a high-resolution
        /// resize.
        /// </summary>
        ChartUpdateTypes chartUpdateType = ChartUpdateTypes.Async;
        bool mbReturnToStaticModeEnabled;

        /// <summary>
        /// Copies the options from the store; each store property read reloads its settings file.
        /// Subscribes to the document's events, which Dispose removes. Printer settings held by the
        /// chart, when present, replace those of the document.
        /// </summary>
        internal PrintProvider(Preview toPreviewLink, PrintPreviewControl printPreviewControl, LightningChart chart, PageSettings pageSettings, PrintDocument printDocument, PrintSettingsStore settingsStore, ChartUpdateTypes chartUpdateType, bool returnToStaticModeEnabled)
        {
            mPreview = toPreviewLink;
            m_previewControl = printPreviewControl;
            m_chart = chart;
            Heading = settingsStore.Heading;
            Footer = settingsStore.Footer;
            // Item2 is the font itself. It is a 14 pt Arial when the store holds no usable font.
            HeadingFont = settingsStore.HeadingFont_Empty_ExplicitFontProvided.Item2;
            FooterFont = settingsStore.FooterFont_Empty_ExplicitFontProvided.Item2;

            RasterExport = settingsStore.RasterExport;

            PrintBackground = settingsStore.PrintBackground;
            PrintGraph = settingsStore.PrintGraph;
            KeepAspectRatio = settingsStore.KeepAspectRatio;
            HighResolution = settingsStore.HighResolution;

            // margins
            iMarginHardLeft = settingsStore.marginLeft;
            iMarginHardTop = settingsStore.marginTop;
            iMarginHardRight = settingsStore.marginRight;
            iMarginHardBottom = settingsStore.marginBottom;

            // page settings
            m_pageSettings = pageSettings;

            // print document
            m_printDocument = printDocument;
            m_printDocument.PrintPage += new PrintPageEventHandler(OnPrint);
            m_printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(OnQueryPageSettings);

            if (m_chart.PrinterSettings_ != null)
            {
                m_printDocument.PrinterSettings = m_chart.PrinterSettings_;
            }
            this.chartUpdateType = chartUpdateType;
            this.mbReturnToStaticModeEnabled = returnToStaticModeEnabled;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The asserts expect that no print pass left parked fills behind. Fields are nulled
        /// whether or not disposing is true, so any later use finds a released provider.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // ScopeValidation.Assert is the core's Diag.Asserts.IsTrue throughout this file.
            ElvaRo.RenderingEngine11.Diag.Asserts.IsTrue(fillBackgroundTemp == null, StringTable.Get(57288));
            ElvaRo.RenderingEngine11.Diag.Asserts.IsTrue(fillGraphTemp == null, StringTable.Get(57288));

            if (disposing)
            {
                ChartExtensions.SafeDispose(fillBackgroundTemp);
                ChartExtensions.SafeDispose(fillGraphTemp);
                if (HeadingFont != null)
                {
                    HeadingFont.Dispose();
                }
                if (FooterFont != null)
                {
                    FooterFont.Dispose();
                }
                if (bmp != null)
                {
                    bmp.Dispose();
                }
                if (m_printDocument != null)
                {
                    // A new delegate for the same method and target removes the earlier
                    // subscription, because delegate equality compares the target and the method.
                    m_printDocument.PrintPage -= new PrintPageEventHandler(OnPrint);
                    m_printDocument.QueryPageSettings -= new QueryPageSettingsEventHandler(OnQueryPageSettings);
                }
            }
            fillBackgroundTemp = null;
            fillGraphTemp = null;
            m_printDocument = null;
            HeadingFont = null;
            FooterFont = null;
            bmp = null;
            m_chart = null;
            m_previewControl = null;
        }

        /// <summary>
        /// Stores the dialog's choices, then calls PrintDocument.Print, which runs synchronously
        /// and raises QueryPageSettings and PrintPage for each page. Clearing mbPreviewFrameDraw
        /// keeps margin guides off the real page and makes CompletePrint close an open preview. The
        /// page settings are cloned so later edits by the caller don't reach this run. Any
        /// exception from Print is caught and discarded, so the caller sees no error.
        /// </summary>
        internal void DoPrint(ImageType imageType,
            bool printBackground,
            bool printGraph,
            bool highResolution,
            string heading,
            string footer,
            bool keepAspectRatio,
            PageSettings pageSettings)
        {
            RasterExport = imageType == ImageType.Raster;
            mbPreviewFrameDraw = false;

            // A resolution change invalidates bmp, because it was captured at the other render
            // size.
            if(this.HighResolution != highResolution)
            {
                mbForceUpdate = true;
            }
            this.PrintBackground = printBackground;
            this.PrintGraph = printGraph;
            this.HighResolution = highResolution;
            Heading = heading;
            Footer = footer;
            this.KeepAspectRatio = keepAspectRatio;
            m_pageSettings = (PageSettings)pageSettings.Clone();
            try
            {
                m_printDocument.Print();
            }
            catch(Exception)
            {}
        }

        /// <summary>
        /// Prepares one page. When no re-render is needed, the page is finished at once through
        /// CompletePrint. Otherwise the method returns after asking the chart to render, and
        /// CompletePrint completes the page later.
        /// </summary>
        private void OnPrint(object sender, PrintPageEventArgs e)
        {
            // A Graphics left over from an unfinished earlier pass is disposed when a different
            // one arrives.
            if(GC_Temp != null && GC_Temp != e.Graphics)
            {
                GC_Temp.Dispose();
            }
            GC_Temp = e.Graphics;

            iMarginHardLeft = e.PageSettings.Margins.Left;
            iMarginHardTop = e.PageSettings.Margins.Top;
            iMarginHardRight = e.PageSettings.Margins.Right;
            iMarginHardBottom = e.PageSettings.Margins.Bottom;
            iPaperWidth = e.PageSettings.PaperSize.Width;
            iPaperHeight = e.PageSettings.PaperSize.Height;

            iMarginHardLeftIncludingHeadingText = iMarginHardLeft;
            iMarginHardTopIncludingHeadingText = iMarginHardTop;

            // PaperSize is not rotated by Landscape, so width and height are swapped here. For
            // example, Letter at 850×1100 becomes 1100×850.
            if(e.PageSettings.Landscape)
            {
                iPaperWidth = e.PageSettings.PaperSize.Height;
                iPaperHeight = e.PageSettings.PaperSize.Width;
            }

            // The heading is drawn at the top-left margin corner, then the content top moves down
            // by the font height plus 6.35. For example, at 14 pt: 19.44 + 6.35 = 25.79, which
            // truncates to 25.
            if(Heading != null && 0 < Heading.Length)
            {
                Brush brush = new SolidBrush(Color.Black);
                GC_Temp.DrawString(Heading, HeadingFont, brush, new PointF(iMarginHardLeftIncludingHeadingText, iMarginHardTopIncludingHeadingText));
                iMarginHardTopIncludingHeadingText += (int)(HeadingFont.SizeInPoints * UnitToDots + 6.3500004f);
                brush.Dispose();
            }

            // In vector mode the chart is pointed at the printer Graphics and the chart bounds
            // before any rendering, so that it draws directly onto the page.
            if(!RasterExport)
            {
                if(m_chart.m_chartType == ActiveView.ViewXY
                    || m_chart.m_chartType == ActiveView.ViewPolar
                    || m_chart.m_chartType == ActiveView.ViewSmith)
                {
                    //vector export: draw directly to the printer graphics
                    m_chart.lmtch = GC_Temp;
                    m_chart.m_bTriggerGDIRender = true;
                    m_chart.lmtcg = global::ElvaRo.Common.InternalEnums.Destination.Print;
                    m_chart.m_rectForVectorPrint = get_chart_bounds();
                    m_chart.PrintPageSettings_AmIPrinting = e.PageSettings;
                }
            }

            // Re-render path: the cached bitmap is missing or stale.
            if(mbForceUpdate || bmp == null)
            {
                ElvaRo.RenderingEngine11.Diag.Asserts.IsTrue(fillGraphTemp == null, StringTable.Get(57010));
                ElvaRo.RenderingEngine11.Diag.Asserts.IsTrue(fillBackgroundTemp == null, StringTable.Get(57010));

                m_chart.ibigs();
                int oldValue;

                //Chart background + graph-area background
                if(!PrintBackground && (m_chart.m_fillBackground != null))
                {
                    Fill fill = new Fill(null);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_color = ColorRD.White;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    fill.m_colorGradient = ColorRD.White;
                    fill.m_dGradientDirection = 0;

                    fillBackgroundTemp = m_chart.m_fillBackground;
                    fillBackgroundTemp.DisposeBrushes();
                    m_chart.m_fillBackground = fill;
                }
                // Same swap for the ViewXY graph area when PrintGraph is off.
                if(!PrintGraph && (m_chart.m_viewXY.m_fillGraph != null))
                {
                    Fill fill = new Fill(null);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_color = ColorRD.White;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    fill.m_colorGradient = ColorRD.White;
                    fill.m_dGradientDirection = 0;

                    fillGraphTemp = m_chart.m_viewXY.m_fillGraph;
                    fillGraphTemp.DisposeBrushes();
                    m_chart.m_viewXY.m_fillGraph = fill;
                }

                // lmtcq is forced to 1 only around the ibigt(true) call, then restored.
                oldValue = m_chart.lmtcq;
                m_chart.lmtcq = 1;
                m_chart.ibigt(true);
                m_chart.lmtcq = oldValue;

                m_chart.lmtbu = true;
                m_chart.isPrinting = true;

                if(!RasterExport)
                {
                    if(m_chart.m_chartType == ActiveView.ViewXY
                        || m_chart.m_chartType == ActiveView.ViewPolar
                        || m_chart.m_chartType == ActiveView.ViewSmith)
                    {
                        m_chart.isPrinting = true;
                        GC_Temp.ResetTransform();
                        m_chart.m_bTriggerGDIRender = true;
                        m_chart.lmtcg = global::ElvaRo.Common.InternalEnums.Destination.Print;
                        m_chart.m_rectForVectorPrint = get_chart_bounds();
                        m_chart.PrintPageSettings_AmIPrinting = e.PageSettings;
                    }
                }

                HighResolutionActive = HighResolution && RasterExport;
                tempViewWidth = m_chart.lmtct;
                tempViewHeight = m_chart.lmtcs;

                // High resolution doubles the view, so 800×600 renders at 1600×1200. The method
                // returns after CheckNonActivatedHandling when OnResizeInner returns true.
                if(HighResolutionActive)
                {
                    if(m_chart.OnResizeInner(tempViewWidth * 2d, tempViewHeight * 2d, false))
                    {
                        m_chart.CheckNonActivatedHandling();
                        return;
                    }
                }
                else
                {
                    m_chart.CheckNonActivatedHandling();
                    return;
                }
            }
            else
            {
                // Cached bitmap still valid: isPrinting stays true only for vector output, and the
                // page is finished immediately.
                m_chart.isPrinting = !RasterExport;
                m_chart.CheckNonActivatedHandling();
                CompletePrint();
            }
        }

        /// <summary>
        /// Finishes the page once the chart has been rendered for printing.
        /// </summary>
        internal void CompletePrint()
        {
            m_chart.lmtbu = false;
            m_chart.isPrinting = false;

            if(mbForceUpdate || bmp == null)
            {
                if(RasterExport)
                {
                    Bitmap chartImage = null;
                    if(bmp != null)
                    {
                        bmp.Dispose();
                    }
                    // With a render device, the captured frame is copied into a new Bitmap and the
                    // intermediate image disposed. Without one, a blank bitmap of the chart size
                    // is used.
                    if(m_chart.m_rd != null)
                    {
                        // (the rendered frame as the public CaptureToBitmap takes it)
                        chartImage = ChartExtensions.ToBitmap(m_chart.m_rd.CaptureToBitmap(null));
                        bmp = new Bitmap(chartImage);
                        chartImage.Dispose();
                        chartImage = null;
                    }
                    else
                    {
                        bmp = new Bitmap(m_chart.lmtct, m_chart.lmtcs);
                    }
                    // Only raster output clears the flag, so vector prints re-render on every
                    // page.
                    mbForceUpdate = false;
                }
            }

            m_chart.ibigs();

            //restore graph-area + background
            if(fillGraphTemp != null && ! fillGraphTemp.m_bIsDisposed)
            {
                ElvaRo.RenderingEngine11.Diag.Asserts.IsTrue(m_chart.m_viewXY.m_fillGraph != fillGraphTemp, StringTable.Get(57049));

                Fill fillTemp = (m_chart.m_viewXY.m_fillGraph != fillGraphTemp) ? m_chart.m_viewXY.m_fillGraph : null;
                m_chart.m_viewXY.m_fillGraph = null;
                ChartExtensions.SafeDispose(fillTemp);
                m_chart.m_viewXY.m_fillGraph = fillGraphTemp;
                fillGraphTemp = null;
            }
            if(fillBackgroundTemp != null && ! fillBackgroundTemp.m_bIsDisposed)
            {
                ElvaRo.RenderingEngine11.Diag.Asserts.IsTrue(m_chart.m_fillBackground != fillBackgroundTemp, StringTable.Get(57049));

                Fill fillTemp = (m_chart.m_fillBackground != fillBackgroundTemp) ? m_chart.m_fillBackground : null;
                m_chart.m_fillBackground = null;
                ChartExtensions.SafeDispose(fillTemp);
                m_chart.m_fillBackground = fillBackgroundTemp;
                fillBackgroundTemp = null;
            }

            // Three restore paths. After a raster re-render, the axes are restored and a
            // high-resolution resize is undone through ibiiy with the saved size. For vector
            // output, the render size is reset to -1 and invalidated before resizing back. With a
            // cached raster bitmap, the chart is resized only when its client size differs from
            // the saved one.
            if((mbForceUpdate || bmp == null) && RasterExport)
            {
                m_chart.restoreSizeAxis(false);
                m_chart.ibigt(true);
                if(HighResolutionActive)
                {
                    m_chart.ibiiy((int)tempViewWidth, (int)tempViewHeight, m_chart.lmtbt.Margins, chartUpdateType, mbReturnToStaticModeEnabled);
                }
            }
            else if(!RasterExport)
            {
                m_chart.m_dV_width = -1d;
                m_chart.m_dV_height = -1d;
                m_chart.invalidateRenderSize();
                m_chart.OnResizeInner(tempViewWidth, tempViewHeight, false);
                m_chart.restoreSizeAxis(false);
                m_chart.ibigt(true);
            }
            else
            {
                if(m_chart.m_lClientWidth != tempViewWidth || m_chart.m_lClientHeight != tempViewHeight)
                {
                    m_chart.OnResizeInner(tempViewWidth, tempViewHeight, false);
                }
                m_chart.restoreSizeAxis(false);
                m_chart.ibigt(true);
            }

            HighResolutionActive = false;
            // Resets the transform and clips to the whole paper, so the footer and guide lines can
            // be drawn outside the chart area.
            GC_Temp.ResetTransform();
            GC_Temp.SetClip(new Rectangle(0, 0, iPaperWidth, iPaperHeight));

            if(bmp != null && RasterExport)
            {
                // bmp is scaled into the chart bounds using bicubic interpolation.
                RectangleRD bounds = get_chart_bounds();
                GC_Temp.InterpolationMode = InterpolationMode.HighQualityBicubic;
                GC_Temp.DrawImage(bmp, ChartExtensions.ToRectangle(bounds), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel);
            }

            if (Footer != null && 0 < Footer.Length)
            {
                Brush brush = new SolidBrush(Color.Black);
                // The footer sits one font height above the bottom margin. For example, for Letter
                // portrait with a bottom margin of 100 and a 14 pt font: 1100 − 100 − 19.44 → 980.
                int footerY = (int)(iPaperHeight - iMarginHardBottom - FooterFont.SizeInPoints * UnitToDots);
                GC_Temp.DrawString(Footer, FooterFont, brush, new PointF(iMarginHardLeftIncludingHeadingText, footerY));
                brush.Dispose();
            }
            // Preview only: semi-transparent dash-dot lines span the paper at each margin edge.
            if (mbPreviewFrameDraw)
            {
                SolidBrush MarginsBrush = new SolidBrush(Color.FromArgb(100, 0, 0, 0));
                Pen MarginsPen = new Pen(MarginsBrush,1f);
                MarginsPen.DashStyle = DashStyle.DashDot;
                GC_Temp.DrawLine(MarginsPen, new Point(0, iMarginHardTop), new Point(iPaperWidth, iMarginHardTop));
                GC_Temp.DrawLine(MarginsPen, new Point(iPaperWidth - iMarginHardRight, 0), new Point(iPaperWidth - iMarginHardRight, iPaperHeight));
                GC_Temp.DrawLine(MarginsPen, new Point(0, iPaperHeight - iMarginHardBottom), new Point(iPaperWidth, iPaperHeight - iMarginHardBottom));
                GC_Temp.DrawLine(MarginsPen, new Point(iMarginHardLeft, 0), new Point(iMarginHardLeft, iPaperHeight));
                MarginsBrush.Dispose();
                MarginsPen.Dispose();
            }
            else if (mPreview != null && mPreview.IsOpen)
            {
                mPreview.Close();
                mPreview = null;
            }
            GC_Temp = null;
            m_chart.lmtch = null;
        }

        /// <summary>
        /// Returns the chart rectangle inside the margins, below the heading and above the footer.
        /// With KeepAspectRatio, for raster output or any view that isn't a ViewRoundBase, the
        /// height follows the width by the ratio of lmtct to lmtcs. Both are then shrunk by one
        /// factor if the height overflows. For example, a printable area of 750×400 with an 800×600
        /// chart gives a height of 562.5; factor 1.40625 then yields 533×400.
        /// </summary>
        RectangleRD get_chart_bounds()
        {
            double printWidth = iPaperWidth - iMarginHardLeft - iMarginHardRight;
            double printHeight = iPaperHeight - iMarginHardTopIncludingHeadingText - iMarginHardBottom;

            if(Footer != null && 0 < Footer.Length)
            {
                printHeight -= FooterFont.SizeInPoints * UnitToDots;
            }

            double srcPrintWidth = printWidth;
            double srcPrintHeight = printHeight;
            if(KeepAspectRatio)
            {
                if(RasterExport || !(m_chart.lmtbt is Views.ViewRound.ViewRoundBase))
                {
                    double renderRatio = m_chart.lmtct / (double)m_chart.lmtcs;
                    srcPrintHeight = srcPrintWidth / renderRatio;

                    if(printWidth < srcPrintWidth)
                    {
                        double fact = srcPrintWidth / printWidth;
                        srcPrintWidth /= fact;
                        srcPrintHeight /= fact;
                    }
                    else if(printHeight < srcPrintHeight)
                    {
                        double fact = srcPrintHeight / printHeight;
                        srcPrintWidth /= fact;
                        srcPrintHeight /= fact;
                    }
                }
            }
            return new RectangleRD(iMarginHardLeftIncludingHeadingText, iMarginHardTopIncludingHeadingText, (int)srcPrintWidth, (int)srcPrintHeight);
        }

        /// <summary>
        /// Hands each page the latest settings stored by DoPrint or UpdatePageSettings.
        /// </summary>
        private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            e.PageSettings = m_pageSettings;
        }

        /// <summary>
        /// Updates the printcontrol print settings, invalidates ui
        /// </summary>
        /// <param name="printSettingsCopy"></param>
        internal void UpdatePageSettings(PageSettings printSettingsCopy)
        {
            m_pageSettings = (PageSettings)printSettingsCopy.Clone();

            mbPreviewFrameDraw = true;
            this.m_previewControl.InvalidatePreview();
        }

        internal static readonly decimal PrintMarginMin = 0.254M;
    }
}
