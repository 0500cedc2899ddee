using System;
using ElvaRo.RenderingDefinitions;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows;
using System.Drawing.Printing;
using System.Drawing;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Printing
{
    using Diag;
    using Views;

    internal class Printer : IDisposable
    {
        internal const decimal PrintCoeff = 0.254M; // 100 inch = 254 cm
        internal const float PrinterPointSize = 1.388889f;
        internal const float PrintGap = 25f;
        private LightningChart m_chart;
        private Bitmap m_bitmap;
        private PrintPreviewControl m_printPreviewControl;
        private PageSettings m_pageSettings;
        private PrintDocument m_document;
        internal bool m_bDoubleResolution;
        internal bool m_doubleResolutionAsked;
        internal bool m_bReloadImage = true;
        internal bool m_bUseBackgroundFill = true;
        internal bool m_bUseGraphFill = true;
        private bool m_bPreview;
        internal bool m_bKeepAspectRatio = true;
        internal bool m_bRenderAsBitmap = true;
        internal string m_header;
        internal string m_footer;
        internal Font m_fontHeader;
        internal Font m_fontFooter;
        private int m_x;
        private int m_y;
        private Graphics m_graphics;
        private int m_marginLeft;
        private int m_marginTop;
        private int m_marginRight;
        private int m_marginBottom;
        private int m_pageWidth;
        private int m_pageHeight;
        private Fill m_fillXYBackground;
        private Fill m_fillChartBackground;
        private double m_dPrevChartWidth;
        private double m_dPrevChartHeight;
        private ChartUpdateTypes m_chartUpdateTypeOnRestore = ChartUpdateTypes.Async;
        private Preview m_previewControl;
        private bool m_bEnableDrawTimerAfterPrint;

        internal Printer(Preview previewControl, PrintPreviewControl printPreviewControl, LightningChart lightningChart, PageSettings pageSettings, PrintDocument document, string header, string footer, ChartUpdateTypes chartUpdateType, bool drawTimerRunning)
        {
            m_previewControl = previewControl;
            m_printPreviewControl = printPreviewControl;
            m_chart = lightningChart;
            m_header = header;
            m_footer = footer;
            m_pageSettings = pageSettings;
            m_document = document;
            m_document.PrintPage += document_PrintPage;
            m_document.QueryPageSettings += document_QueryPageSettings;

            if (m_chart.m_printerSettings != null)
            {
                m_document.PrinterSettings = m_chart.m_printerSettings;
            }
            m_fontHeader = new Font("Arial", 14, System.Drawing.FontStyle.Regular);
            m_fontFooter = new Font("Arial", 14, System.Drawing.FontStyle.Regular);
            m_chartUpdateTypeOnRestore = chartUpdateType;
            m_bEnableDrawTimerAfterPrint = drawTimerRunning;
        }

        #region EXCEPTION SAFE DISPOSE

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            Asserts.IsTrue(m_fillChartBackground == null, "Copied fill ref not null, Possibly disposing printer before print is ready. We have replaced user defined fill with our own. ");
            Asserts.IsTrue(m_fillXYBackground == null, "Copied fill ref not null, Possibly disposing printer before print is ready. We have replaced user defined fill with our own. ");

            if(disposing)
            {
                m_fillChartBackground.NullSafeDispose();
                m_fillXYBackground.NullSafeDispose();

                if(m_fontHeader != null)
                {
                    m_fontHeader.Dispose();
                }
                if(m_fontFooter != null)
                {
                    m_fontFooter.Dispose();
                }
                if(m_bitmap != null)
                {
                    m_bitmap.Dispose();
                }
                if(m_document != null)
                {
                    m_document.PrintPage -= document_PrintPage;
                    m_document.QueryPageSettings -= document_QueryPageSettings;
                }
            }

            m_fillChartBackground = null;
            m_fillXYBackground = null;
            m_document = null;
            m_fontHeader = null;
            m_fontFooter = null;
            m_bitmap = null;
            m_chart = null;
            m_printPreviewControl = null;
        }

        #endregion

        internal void Print(ImageType bitmapRender, bool backgroundFill, bool graphFill, bool doubleResolution, string header, string footer, bool keepAspectRatio, PageSettings pageSettings)
        {
            m_bRenderAsBitmap = bitmapRender == ImageType.Raster;
            m_bPreview = false;
            if (m_bDoubleResolution != doubleResolution)
            {
                m_bReloadImage = true;
            }
            m_bUseBackgroundFill = backgroundFill;
            m_bUseGraphFill = graphFill;
            m_bDoubleResolution = doubleResolution;
            m_header = header;
            m_footer = footer;
            m_bKeepAspectRatio = keepAspectRatio;
            m_pageSettings = (PageSettings)pageSettings.Clone();
            
            try
            {
                m_document.Print();
            }
            catch (Exception)
            {
            }
        }

        private void document_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (m_graphics != null && m_graphics != e.Graphics)
            {
                m_graphics.Dispose();
                if (m_chart.m_destinationGraphicsPrintGDI != null)
                {
                    m_chart.m_destinationGraphicsPrintGDI = null;
                }
            }

            m_graphics = e.Graphics;
            m_marginLeft = e.PageSettings.Margins.Left;
            m_marginTop = e.PageSettings.Margins.Top;
            m_marginRight = e.PageSettings.Margins.Right;
            m_marginBottom = e.PageSettings.Margins.Bottom;
            m_pageWidth = e.PageSettings.PaperSize.Width;
            m_pageHeight = e.PageSettings.PaperSize.Height;
            m_x = m_marginLeft;
            m_y = m_marginTop;

            if(e.PageSettings.Landscape)
            {
                m_pageWidth = e.PageSettings.PaperSize.Height;
                m_pageHeight = e.PageSettings.PaperSize.Width;
            }

            if(m_header != null && 0 < m_header.Length)
            {
                Brush br = new SolidBrush(Color.Black);
                m_graphics.DrawString(m_header, m_fontHeader, br, new PointF(m_x, m_y));
                m_y += (int)(m_fontHeader.SizeInPoints * PrinterPointSize + PrintGap * (float)PrintCoeff);
                br.Dispose();
            }


            if (m_bRenderAsBitmap || (!(this.m_chart.m_chartType == ActiveView.ViewXY || this.m_chart.m_chartType == ActiveView.ViewPolar || this.m_chart.m_chartType == ActiveView.ViewSmith)))
            {
                if (m_chart.m_destinationGraphicsPrintGDI != null && m_chart.m_destinationGraphicsPrintGDI != m_graphics)
				{
					m_chart.m_destinationGraphicsPrintGDI.Dispose();
					m_chart.m_destinationGraphicsPrintGDI = null;
				}
			}
			else
			{
			    if (m_chart.m_destinationGraphicsPrintGDI != null && m_chart.m_destinationGraphicsPrintGDI != m_graphics)
				{
					m_chart.m_destinationGraphicsPrintGDI.Dispose();
				}
				m_chart.m_destinationGraphicsPrintGDI = m_graphics;
				m_chart.m_bTriggerGDIRender = true;
				m_chart.m_destinationGDI = Destination.Print;
				m_chart.m_rectForVectorPrint = CalculateDestinationRectangle();
				m_chart.m_pageSettingsForVectorPrint = e.PageSettings;
			}

            if (m_bReloadImage || m_bitmap == null)
            {
                // Restore original fills after printing.
                Asserts.IsTrue(m_fillXYBackground == null, "Tmp variable not empty as expected, calling order must be wrong.");
                Asserts.IsTrue(m_fillChartBackground == null, "Tmp variable not empty as expected, calling order must be wrong.");

                m_chart.BeginUpdateInternal();
                if (m_bUseBackgroundFill == false && m_chart.m_fillBackground != null)
                {
                    Fill fillNone = new Fill(null);
                    fillNone.m_enumStyle = RectFillStyle.ColorOnly;
                    fillNone.m_color = ColorRD.White;
                    fillNone.m_enumGradientFillType = GradientFill.Solid;
                    fillNone.m_colorGradient = ColorRD.White;
                    fillNone.m_dGradientDirection = 0;
                    m_fillChartBackground = m_chart.m_fillBackground;
                    m_fillChartBackground.FreeDrawData(); // Won't use it to draw, make reference count adjustment and free memory early.
                    m_chart.m_fillBackground = fillNone;
                    m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, fillNone);
                }

                if (m_bUseGraphFill == false && m_chart.m_viewXY.m_fillGraph != null)
                {
                    Fill fillNone = new Fill(null);
                    fillNone.m_enumStyle = RectFillStyle.ColorOnly;
                    fillNone.m_color = ColorRD.White;
                    fillNone.m_enumGradientFillType = GradientFill.Solid;
                    fillNone.m_colorGradient = ColorRD.White;
                    fillNone.m_dGradientDirection = 0;
                    m_fillXYBackground = m_chart.m_viewXY.m_fillGraph;
                    m_fillXYBackground.FreeDrawData(); // Won't use it to draw, make reference count adjustment and free memory early.
                    m_chart.m_viewXY.m_fillGraph = fillNone;
                    m_chart.m_viewXY.SetCurrentValue(View2D.GraphBackgroundProperty, fillNone);

                }

                int iTempEffectCount = m_chart.m_iActiveEffectCount;
                m_chart.m_iActiveEffectCount = 1;
                m_chart.EndUpdateInternal(true);
                m_chart.m_iActiveEffectCount = iTempEffectCount;

                m_chart.m_bCaptureImage = true;
                m_chart.m_bExporting = true;
				if (!m_bRenderAsBitmap)
				{
                    if (this.m_chart.m_chartType == ActiveView.ViewXY || this.m_chart.m_chartType == ActiveView.ViewPolar || this.m_chart.m_chartType == ActiveView.ViewSmith)
					{
						m_chart.m_bExporting = true;
						m_graphics.ResetTransform();
						m_chart.m_bTriggerGDIRender = true;
						m_chart.m_destinationGDI = Destination.Print;
                        m_chart.m_rectForVectorPrint = CalculateDestinationRectangle();
						m_chart.m_pageSettingsForVectorPrint = e.PageSettings;
					}
				}
                m_doubleResolutionAsked = m_bDoubleResolution && m_bRenderAsBitmap;
                if (m_doubleResolutionAsked)     
                {
                    m_dPrevChartWidth = m_chart.ActualWidth;
                    m_dPrevChartHeight = m_chart.ActualHeight;
                    m_chart.ChangeSizeWPF(m_dPrevChartWidth * 2, m_dPrevChartHeight * 2, true);
                }
                else
                {
                    m_dPrevChartWidth = m_chart.ActualWidth;
                    m_dPrevChartHeight = m_chart.ActualHeight;
                    m_chart.DrawChart();
                }
            }
            else
            {
                m_dPrevChartWidth = m_chart.ActualWidth;
                m_dPrevChartHeight = m_chart.ActualHeight;
                m_chart.m_bExporting = !m_bRenderAsBitmap;
                m_chart.DrawChart();
                
                RenderFinishedOnChart();
            }
        }



        internal void RenderFinishedOnChart()
        {
            m_chart.m_bCaptureImage = false;
            m_chart.m_bExporting = false;

            // Read once: the capture below clears m_bReloadImage, and the restore further down
            // rests on it.
            bool bitmapReloaded = m_bReloadImage || m_bitmap == null;
            if (bitmapReloaded && this.m_bRenderAsBitmap == true)
            {
                System.Drawing.Bitmap image = null;
                if (m_bitmap != null) { m_bitmap.Dispose(); }
                if (m_chart.m_rd != null && this.m_bRenderAsBitmap == true)
                {
                    image = m_chart.m_rd.CaptureToBitmap(null).ToBitmap();
                    m_bitmap = new System.Drawing.Bitmap(image);
                    image.Dispose();
                    image = null;
                }
                else
                {
                    m_bitmap = new System.Drawing.Bitmap(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH);
                }
                m_bReloadImage = false;
            }


            // Restore original fills after printing.
            m_chart.BeginUpdateInternal();
            if(m_fillXYBackground != null && !m_fillXYBackground.IsDisposed)
            {
                Asserts.IsTrue(m_chart.m_viewXY.m_fillGraph != m_fillXYBackground, "Stored own temp fill as original");
                Fill tmp = m_chart.m_viewXY.m_fillGraph != m_fillXYBackground ? m_chart.m_viewXY.m_fillGraph : null;
                m_chart.m_viewXY.m_fillGraph = null;
                tmp.NullSafeDispose();
                m_chart.m_viewXY.m_fillGraph = m_fillXYBackground;
                m_chart.m_viewXY.SetCurrentValue(View2D.GraphBackgroundProperty, m_fillXYBackground);
                m_fillXYBackground = null;
            }

            if (m_fillChartBackground != null && !m_fillChartBackground.IsDisposed)
            {
                Asserts.IsTrue(m_chart.m_fillBackground != m_fillChartBackground, "Stored own temp fill as original");
                Fill tmp = m_chart.m_fillBackground != m_fillChartBackground ? m_chart.m_fillBackground : null;
                m_chart.m_fillBackground = null;
                tmp.NullSafeDispose();
                m_chart.m_fillBackground = m_fillChartBackground;
                m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, m_fillChartBackground);
                m_fillChartBackground = null;
            }
            
     
            if (bitmapReloaded)
            {
                if (this.m_bRenderAsBitmap == true)
                {
                    m_chart.m_rd.RecreateGraphicsDevice(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH, m_chart.m_bIsXP);
                    m_chart.FreeAllDrawData(false);      // This will also free borders etc which don't need to be refreshed... but for safety we do it for now.
                    m_chart.EndUpdateInternal(true);

                    if (m_doubleResolutionAsked)
                    {
                        m_doubleResolutionAsked = false;
                        switch (m_chart.m_chartType)
                        {
                            case ActiveView.ViewXY:
                                m_chart.FinishChangedSizeRendering((int)m_dPrevChartWidth, (int)m_dPrevChartHeight, m_chart.m_viewXY.Margins, this.m_chartUpdateTypeOnRestore, m_bEnableDrawTimerAfterPrint);        
                                break;
                            case ActiveView.ViewPolar:
                                m_chart.FinishChangedSizeRendering((int)m_dPrevChartWidth, (int)m_dPrevChartHeight, m_chart.m_viewPolar.Margins, this.m_chartUpdateTypeOnRestore, m_bEnableDrawTimerAfterPrint);
                                break;
                            case ActiveView.ViewSmith:
                                m_chart.FinishChangedSizeRendering((int)m_dPrevChartWidth, (int)m_dPrevChartHeight, m_chart.m_viewSmith.Margins, this.m_chartUpdateTypeOnRestore, m_bEnableDrawTimerAfterPrint);
                                break;
                            case ActiveView.View3D:
                            case ActiveView.ViewPie3D:
                                m_chart.FinishChangedSizeRendering((int)m_dPrevChartWidth, (int)m_dPrevChartHeight, new Thickness(), this.m_chartUpdateTypeOnRestore, m_bEnableDrawTimerAfterPrint);
                                break;
                        }
                    }
                }
                else
                {
                    // Since additional data was added for vector print, we must clean it now up
                    m_chart.DoResize(m_dPrevChartWidth, m_dPrevChartHeight, true);
                    m_chart.EndUpdateInternal(true);
                }
            }
            else
            {
                m_chart.DoResize(m_dPrevChartWidth, m_dPrevChartHeight, true);
                m_chart.EndUpdateInternal(true);
            }

            m_graphics.ResetTransform();
            m_graphics.SetClip(new Rectangle(0, 0, m_pageWidth, m_pageHeight));
            if(m_bitmap != null && this.m_bRenderAsBitmap == true)
            {
                RectangleRD rect = CalculateDestinationRectangle();
                m_graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                m_graphics.DrawImage(m_bitmap, rect.ToRectangle(), 0, 0, m_bitmap.Width, m_bitmap.Height, GraphicsUnit.Pixel);
            }
            
            if(m_footer != null && 0 < m_footer.Length)
            {
                Brush br = new SolidBrush(Color.Black);
                int footerBottomY = (int)(m_pageHeight - m_marginBottom - m_fontFooter.SizeInPoints * PrinterPointSize);
                m_graphics.DrawString(m_footer, m_fontFooter, br, new PointF(m_x, footerBottomY));
                br.Dispose();
            }

            if(m_bPreview)
            {
                SolidBrush br = new SolidBrush(Color.FromArgb(100,0,0,0));
                Pen p = new Pen(br, 1);
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                m_graphics.DrawLine(p, new System.Drawing.Point(0, m_marginTop), new System.Drawing.Point(m_pageWidth, m_marginTop));
                m_graphics.DrawLine(p, new System.Drawing.Point(m_pageWidth - m_marginRight, 0), new System.Drawing.Point(m_pageWidth - m_marginRight, m_pageHeight));
                m_graphics.DrawLine(p, new System.Drawing.Point(0, m_pageHeight - m_marginBottom), new System.Drawing.Point(m_pageWidth, m_pageHeight - m_marginBottom));
                m_graphics.DrawLine(p, new System.Drawing.Point(m_marginLeft, 0), new System.Drawing.Point(m_marginLeft, m_pageHeight));
                br.Dispose();
                p.Dispose();
            }
            else if(m_previewControl != null && m_previewControl.m_bCloseAfterPrint)
            {
                m_previewControl.Close();
                m_previewControl = null;
            }
            m_graphics.Dispose();
            m_graphics = null;
        }

        private RectangleRD CalculateDestinationRectangle()
        {
            double availableWidth = m_pageWidth - m_marginLeft - m_marginRight;
            double availableHeight = m_pageHeight - m_y - m_marginBottom;
            if (m_footer != null && 0 < m_footer.Length)
            {
                availableHeight -= m_fontFooter.SizeInPoints * PrinterPointSize;
            }
            double width = availableWidth;
            double height = availableHeight;

            if(m_bKeepAspectRatio)
            {
                if (this.m_bRenderAsBitmap ||
                    !(this.m_chart.m_activeView is ElvaRo.WPF.BindableCharting.Views.ViewRound.ViewRoundBase))
                {
                    double aspectRatio = (double)m_chart.m_iClientSizeW / m_chart.m_iClientSizeH;
                    height = width / aspectRatio;
                    if (availableWidth < width)
                    {
                        double scale = width / availableWidth;
                        width = width / scale;
                        height = height / scale;
                    }
                    else if (availableHeight < height)
                    {
                        double scale = height / availableHeight;
                        width = width / scale;
                        height = height / scale;
                    }
                }
            }
            return new RectangleRD(m_x, m_y, (int)width, (int)height);
        }

        private void document_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            e.PageSettings = m_pageSettings;
        }

        internal void RenderPreview(PageSettings pageSettings)
        {
            m_pageSettings = (PageSettings) pageSettings.Clone();
            m_bPreview = true;
            m_printPreviewControl.InvalidatePreview();
        }
    }
}
