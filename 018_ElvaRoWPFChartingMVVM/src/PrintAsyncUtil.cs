using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using GradientFill = ElvaRo.WPF.ChartingMVVM.GradientFill;

/// <summary>
/// Prints one chart through a PrintDocument, first on a raster or GDI pass that sets up the render,
/// then on a second pass that draws it on the page. The raster bitmap is kept and reused until
/// m_bRefreshBuffer is set.
/// </summary>
internal class PrintAsyncUtil : IDisposable
{
  //  Convert millimeters to 1/100 inch units used in PrintDoc page margins
  internal const decimal MillimetreConversionUnit = (decimal)0.254;
  /// <summary>
  /// Multiplies a font size in points to get page units, which are 1/100 inch. 1 pt is 1/72 inch,
  /// so 100/72 is about 1.3889 units. A 14 pt font gives about 19.4 units.
  /// </summary>
  internal const float PointToUnitConversionUnit = 1.388889f;
  internal const float HeaderSpacingUnit = 25f;

  // The graphics source chart
  private LightningChart m_chart;

  // Bitmap buffer for raster drawing. Printer is not fast in LightningChart image rendering
  // so better use this buffer and print bitmap 
  private System.Drawing.Bitmap m_bitmapRasterDrawingBuffer;

  // Control for preview print
  private System.Windows.Forms.PrintPreviewControl m_previewControl;

  /// <summary>
  /// The page setting to set to PrintDocument
  /// </summary>
  private System.Drawing.Printing.PageSettings m_pageSetting;

  /// <summary>
  /// The print document
  /// </summary>
  private PrintDocument m_printDocument;

  /// <summary>
  /// Rendered image buffer must be refreshed
  /// </summary>
  internal bool m_bRefreshBuffer = true;

  /// <summary>
  /// Print chart background
  /// </summary>
  internal bool m_bPrintChartBackground = true;

  /// <summary>
  /// Print graph background
  /// </summary>
  internal bool m_bPrintGraphBackground = true;

  /// <summary>
  /// Render raster image in double resolution
  /// </summary>
  internal bool m_bHighResolution;

  /// <summary>
  /// Keep aspect ratio of the chart
  /// </summary>
  internal bool m_bKeepAspectRatio = true;

  /// <summary>
  /// Double resolution rendering is in progress
  /// </summary>
  internal bool m_bHighResolutionActive;

  /// <summary>
  /// Print as raster image
  /// </summary>
  internal bool m_bRaster = true;

  /// <summary>
  /// Print preview
  /// </summary>
  private bool m_bPreview;

  /// <summary>
  /// Printing header
  /// </summary>
  internal string m_strHeader;

  /// <summary>
  ///   Printing footer
  /// </summary>
  internal string m_strFooter;

  /// <summary>
  ///   Header font
  /// </summary>
  internal Font m_fontHeader;

  /// <summary>
  ///   Footer font
  /// </summary>
  internal Font m_fontFooter;

  /// <summary>
  ///   Gets the actual chart image x-coord 
  /// </summary>
  private int m_iChartImageX;

  /// <summary>
  ///   Gets the actual chart image y-coord .
  /// </summary>
  private int m_iChartImageY;

  // Graphics from print event
  private Graphics m_graphics;

  // print frame margins
  private int m_iMarginLeft;
  /// <summary>
  /// Page margins in 1/100 inch, copied from the page settings on each printed page.
  /// </summary>
  private int m_iMarginTop;
  private int m_iMarginRight;
  private int m_iMarginBottom;

  // printer page size
  private int m_iPageOriginalX;
  /// <summary>
  /// Paper size in 1/100 inch, with width and height swapped when the page is landscape.
  /// </summary>
  private int m_iPageOriginalY;

  /// <summary>
  /// These hold the real backgrounds only while white fills stand in for them. They must be null
  /// again before the next buffer refresh and before Dispose.
  /// </summary>
  private Fill m_fillGraph; // backup of original GraphBackground
  private Fill m_fillChart; // backup of original ChartBackground

  // Chart control actual size
  private double m_dActualWidth;
  private double m_dActualHeight;

  // Dialog shown while printing
  private ChartPrintPreview m_pPrintDialog;

  /// <summary>
  /// Both values are passed on to RestoreChartSize when the chart returns from double-size
  /// rendering.
  /// </summary>
  private bool m_bUpdateParameters;
  private ChartUpdateTypes m_chartUpdateType = ChartUpdateTypes.Async;

  internal PrintAsyncUtil(ChartPrintPreview printDialog,
              PrintPreviewControl previewControl,
              LightningChart chart,
              System.Drawing.Printing.PageSettings pageSettings,
              PrintDocument printDocument,
              string strHeader,
              string strFooter,
              ChartUpdateTypes chartUpdateType,
              bool bUpdateParameters)
  {
    m_pPrintDialog = printDialog;
    m_previewControl = previewControl;
    m_chart = chart;
    m_strHeader = strHeader;
    m_strFooter = strFooter;
    m_pageSetting = pageSettings;
    m_printDocument = printDocument;

    //  hook to print page and query page settings
    m_printDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
    // QueryPageSettings runs before each PrintPage and hands in m_pageSetting. This way the
    // settings chosen in the dialog win over the document defaults.
    m_printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(PrintDocument_QueryPageSettings);

    // apply printer settings of chart
    if(m_chart.m_printerSettings != null)
      m_printDocument.PrinterSettings = m_chart.m_printerSettings;

    // font containers
    m_fontHeader = new Font(tastd.anfys(88664), 14, FontStyle.Regular);
    m_fontFooter = new Font(tastd.anfys(88664), 14, FontStyle.Regular);

    m_chartUpdateType = chartUpdateType;
    m_bUpdateParameters = bUpdateParameters;
  }

  /// <summary>
  /// Standard dispose pattern. The finalizer is suppressed because Dispose has already released
  /// everything.
  /// </summary>
  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  private void Dispose(bool bDisposing)
  {
    // The asserts check that every swapped background was given back in PrintRenderedPage. If one
    // is still held here, the chart still shows a white fill.
    System.Diagnostics.Debug.Assert(m_fillChart == null, tastd.anfys(88646));
    System.Diagnostics.Debug.Assert(m_fillGraph == null, tastd.anfys(88646));
    if(bDisposing == true)
    {
      ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_fillChart);
      ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_fillGraph);

      if(m_fontHeader != null)
        m_fontHeader.Dispose();
      if(m_fontFooter != null)
        m_fontFooter.Dispose();
      if(m_bitmapRasterDrawingBuffer != null)
        m_bitmapRasterDrawingBuffer.Dispose();
      if(m_printDocument != null)
      {
        // Unhooking matters because the PrintDocument can outlive this object. Otherwise a later
        // print would call into a disposed instance. A fresh delegate built from the same method
        // and target removes the handler that was hooked.
        m_printDocument.PrintPage -= new PrintPageEventHandler(PrintDocument_PrintPage);
        m_printDocument.QueryPageSettings -= new QueryPageSettingsEventHandler(PrintDocument_QueryPageSettings);
      }
    }
    m_fillChart = null;
    m_fillGraph = null;
    m_printDocument = null;
    m_fontHeader = null;
    m_fontFooter = null;
    m_bitmapRasterDrawingBuffer = null;
    m_chart = null;
    m_previewControl = null; // preview control from dialog
  }

  /// <summary>
  ///   Applies print options and starts printing.
  /// </summary>
  internal void Print(ImageType imageType,
              bool bPrintChartBackground,
              bool bPrintGraphBackground,
              bool bHighResolution,
              string strHeader,
              string strFooter,
              bool bKeepAspectRatio,
              System.Drawing.Printing.PageSettings pageSettings)
  {
    m_bRaster = imageType == ImageType.Raster;
    m_bPreview = false;
    // A change in resolution makes the cached bitmap the wrong size, so it must be rendered again.
    if(m_bHighResolution != bHighResolution)
      m_bRefreshBuffer = true;
    m_bPrintChartBackground = bPrintChartBackground;
    m_bPrintGraphBackground = bPrintGraphBackground;
    m_bHighResolution = bHighResolution;
    m_strHeader = strHeader;
    m_strFooter = strFooter;
    m_bKeepAspectRatio = bKeepAspectRatio;
    // A copy is stored so that later changes by the caller do not touch this print job.
    m_pageSetting = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
    try
    {
      // Any exception from the print spooler is swallowed, so a failed print does not reach the
      // caller.
      m_printDocument.Print();
    }
    catch(Exception)
    {
    }
  }

  /// <summary>
  ///   Gets the graphics for PrintDocument to print drawings
  /// </summary>
  /// <param name="sender">The object raising the event.</param>
  /// <param name="ev">Type:<see cref="System.Drawing.Printing.PrintPageEventHandler"/>. ev.graphics raw printer graphics.</param>
  private void PrintDocument_PrintPage(object sender, PrintPageEventArgs ev)
  {
    // release graphics of the previous page
    if(m_graphics != null && m_graphics != ev.Graphics)
    {
      m_graphics.Dispose();
      if(m_chart.m_destinationGraphicsPrintGDI != null)
        m_chart.m_destinationGraphicsPrintGDI = null;
    }

    // get page dimensions
    m_graphics = ev.Graphics;
    m_iMarginLeft = ev.PageSettings.Margins.Left; // get left margin
    m_iMarginTop = ev.PageSettings.Margins.Top; // get top margin
    m_iMarginRight = ev.PageSettings.Margins.Right; // get right margin
    m_iMarginBottom = ev.PageSettings.Margins.Bottom; // get bottom margin
    m_iPageOriginalX = ev.PageSettings.PaperSize.Width; // get page width
    m_iPageOriginalY = ev.PageSettings.PaperSize.Height; // get page height

    // width,height
    m_iChartImageX = m_iMarginLeft;
    m_iChartImageY = m_iMarginTop;

    // check, if printing is in landscape - if so, we must turn width,height.
    if(ev.PageSettings.Landscape == true)
    {
      m_iPageOriginalX = ev.PageSettings.PaperSize.Height;
      m_iPageOriginalY = ev.PageSettings.PaperSize.Width;
    }

    // if there is text effect for header, print it
    if(m_strHeader != null)
    {
      if(m_strHeader.Length > 0)
      {
        Brush brushH = new SolidBrush(Color.Black);
        m_graphics.DrawString(m_strHeader, m_fontHeader, brushH, new PointF(m_iChartImageX, m_iChartImageY));
        // The chart moves down by one header line plus a fixed gap of 6.35 units, which is 1/16
        // inch. With a 14 pt font that is about 19 + 6 = 25 units.
        m_iChartImageY += (int)(m_fontHeader.SizeInPoints * PointToUnitConversionUnit + 6.3500004f);
        brushH.Dispose();
      }
    }

    // Vector output is used only for XY, Polar and Smith views, which the chart draws straight
    // onto the printer Graphics. Other views are always printed as a bitmap.
    if(m_bRaster == false
      && (m_chart.m_chartType == ActiveView.ViewXY || m_chart.m_chartType == ActiveView.ViewPolar || m_chart.m_chartType == ActiveView.ViewSmith))
    {
      if(m_chart.m_destinationGraphicsPrintGDI != m_graphics && m_chart.m_destinationGraphicsPrintGDI != null)
        m_chart.m_destinationGraphicsPrintGDI.Dispose();

      m_chart.m_destinationGraphicsPrintGDI = m_graphics;
      m_chart.m_bTriggerGDIRender = true;
      m_chart.m_destinationGDI = ElvaRo.Common.InternalEnums.Destination.Print;
      m_chart.m_rectForVectorPrint = RectGraphicsSrc();
      m_chart.m_pageSettings = ev.PageSettings;
    }
    else if(m_chart.m_destinationGraphicsPrintGDI != m_graphics && m_chart.m_destinationGraphicsPrintGDI != null)
    {
      m_chart.m_destinationGraphicsPrintGDI.Dispose();
      m_chart.m_destinationGraphicsPrintGDI = null;
    }

    // On the first pass, or when the buffer is stale, this sets up the render and returns.
    // PrintRenderedPage then completes the page later, after the chart has rendered.
    if(m_bRefreshBuffer || m_bitmapRasterDrawingBuffer == null)
    {
      System.Diagnostics.Debug.Assert(m_fillGraph == null, tastd.anfys(89028));
      System.Diagnostics.Debug.Assert(m_fillChart == null, tastd.anfys(89028));

      m_chart.BeginUpdateChange();

      // Backgrounds that are not printed are replaced with white fills. 
      // Originals are backed up and set back after the page is rendered.
      if(m_bPrintChartBackground == false && m_chart.m_fillBackground != null)
      {
        Fill whiteFill = new Fill((IChartNode)null);
        whiteFill.m_enumStyle = RectFillStyle.ColorOnly;
        whiteFill.m_color = ColorRD.White;
        whiteFill.m_enumGradientFillType = GradientFill.Solid;
        whiteFill.m_colorGradient = ColorRD.White;
        whiteFill.m_dGradientDirection = 0;
        m_fillChart = m_chart.m_fillBackground;
        // The original fill is unhashed so that it drops out of change tracking while it is set
        // aside. It is not disposed, because it is put back later.
        m_fillChart.FreeDrawData();
        m_chart.m_fillBackground = whiteFill;
        m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, whiteFill);
      }
      if(m_bPrintGraphBackground == false && m_chart.m_viewXY.m_fillGraph != null)
      {
        Fill whiteFill = new Fill((IChartNode)null);
        whiteFill.m_enumStyle = RectFillStyle.ColorOnly;
        whiteFill.m_color = ColorRD.White;
        whiteFill.m_enumGradientFillType = GradientFill.Solid;
        whiteFill.m_colorGradient = ColorRD.White;
        whiteFill.m_dGradientDirection = 0;
        m_fillGraph = m_chart.m_viewXY.m_fillGraph;
        m_fillGraph.FreeDrawData();
        m_chart.m_viewXY.m_fillGraph = whiteFill;
        m_chart.m_viewXY.SetCurrentValue(View2D.GraphBackgroundProperty, whiteFill);
      }
      // make axis update (get pens initialized) and labeling, so that actual size is known
      int iOldExport = m_chart.m_iActiveEffectCount;
      m_chart.m_iActiveEffectCount = 1;
      m_chart.EndUpdateChange(true);
      m_chart.m_iActiveEffectCount = iOldExport;

      m_chart.m_bCaptureImage = true;
      m_chart.m_bExporting = true;

      if(m_bRaster == false
        && (m_chart.m_chartType == ActiveView.ViewXY || m_chart.m_chartType == ActiveView.ViewPolar || m_chart.m_chartType == ActiveView.ViewSmith))
      {
        m_chart.m_bExporting = true;
        m_graphics.ResetTransform();
        m_chart.m_bTriggerGDIRender = true;
        m_chart.m_destinationGDI = ElvaRo.Common.InternalEnums.Destination.Print;
        m_chart.m_rectForVectorPrint = RectGraphicsSrc();
        m_chart.m_pageSettings = ev.PageSettings;
      }

      // Double size applies only to raster output. Vector drawing does not depend on pixel count.
      m_bHighResolutionActive = m_bHighResolution && m_bRaster;
      if(m_bHighResolutionActive)
      {
        // render in double size
        m_dActualWidth = m_chart.ActualWidth;
        m_dActualHeight = m_chart.ActualHeight;
        // Rendering at twice the width and height gives a sharper bitmap when it is scaled onto
        // the printer page. The original size is saved so it can be restored afterwards.
        m_chart.updateViewsize_internal(m_dActualWidth * 2, m_dActualHeight * 2, true);
        return;
      }

      m_dActualWidth = m_chart.ActualWidth;
      m_dActualHeight = m_chart.ActualHeight;
      m_chart._DrawImmediatelyFromLicensingThread();
      return;
    }

    // buffered once - just render it
    m_dActualWidth = m_chart.ActualWidth;
    m_dActualHeight = m_chart.ActualHeight;
    m_chart.m_bExporting = !m_bRaster;
    m_chart._DrawImmediatelyFromLicensingThread();
    PrintRenderedPage();
  }

  /// <summary>
  ///   Draws the rendered chart, footer and margins on the page and restores backgrounds.
  /// </summary>
  internal void PrintRenderedPage()
  {
    m_chart.m_bCaptureImage = false;
    m_chart.m_bExporting = false;

    if(m_bRefreshBuffer || m_bitmapRasterDrawingBuffer == null)
    {
      if(m_bRaster)
      {
        System.Drawing.Bitmap bitmap = null;
        if(m_bitmapRasterDrawingBuffer != null)
          m_bitmapRasterDrawingBuffer.Dispose();

        if(m_chart.m_rd != null)
        {
          bitmap = ElvaRo.Common.InternalExtensions.InternalExtensions.ToBitmap(m_chart.m_rd.CaptureToBitmap(null));
          // The bitmap is copied and the temporary one disposed, so the buffer holds no tie to the
          // render target.
          m_bitmapRasterDrawingBuffer = new System.Drawing.Bitmap(bitmap);
          bitmap.Dispose();
          bitmap = null;
        }
        else
          m_bitmapRasterDrawingBuffer = new System.Drawing.Bitmap(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH);

        m_bRefreshBuffer = false;
      }
    }

    m_chart.BeginUpdateChange();

    // set back original backgrounds
    if(m_fillGraph != null && m_fillGraph.IsDisposed == false)
    {
      System.Diagnostics.Debug.Assert(m_chart.m_viewXY.m_fillGraph != m_fillGraph, tastd.anfys(88921));
      Fill fillReplaced = m_chart.m_viewXY.m_fillGraph != m_fillGraph ? m_chart.m_viewXY.m_fillGraph : null;
      m_chart.m_viewXY.m_fillGraph = null;
      ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(fillReplaced);
      m_chart.m_viewXY.m_fillGraph = m_fillGraph;
      m_chart.m_viewXY.SetCurrentValue(View2D.GraphBackgroundProperty, m_fillGraph);
      m_fillGraph = null;
    }
    if(m_fillChart != null && m_fillChart.IsDisposed == false)
    {
      System.Diagnostics.Debug.Assert(m_chart.m_fillBackground != m_fillChart, tastd.anfys(88921));
      Fill fillReplaced = m_chart.m_fillBackground != m_fillChart ? m_chart.m_fillBackground : null;
      m_chart.m_fillBackground = null;
      ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(fillReplaced);
      m_chart.m_fillBackground = m_fillChart;
      m_chart.SetCurrentValue(LightningChart.ChartBackgroundProperty, m_fillChart);
      m_fillChart = null;
    }

    if((m_bRefreshBuffer || m_bitmapRasterDrawingBuffer == null) && m_bRaster)
    {
      // After the print render, the target is set back to on-screen pixel size, because a
      // double-size render enlarged it.
      m_chart.m_rd.RecreateGraphicsDevice(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH, m_chart.m_bIsXP);
      m_chart.ReleaseAssets(false);
      m_chart.EndUpdateChange(true);
      if(m_bHighResolutionActive)
      {
        // return to original size
        m_bHighResolutionActive = false;
        // Each view restores its own margins. 3D and pie views use empty margins, and any other
        // view type is not restored here.
        switch(m_chart.m_chartType)
        {
          case ActiveView.ViewXY:
            m_chart.RestoreAfterExport((int)m_dActualWidth, (int)m_dActualHeight, m_chart.m_viewXY.Margins, m_chartUpdateType, m_bUpdateParameters);
            break;
          case ActiveView.ViewPolar:
            m_chart.RestoreAfterExport((int)m_dActualWidth, (int)m_dActualHeight, m_chart.m_viewPolar.Margins, m_chartUpdateType, m_bUpdateParameters);
            break;
          case ActiveView.ViewSmith:
            m_chart.RestoreAfterExport((int)m_dActualWidth, (int)m_dActualHeight, m_chart.m_viewSmith.Margins, m_chartUpdateType, m_bUpdateParameters);
            break;
          case ActiveView.View3D:
          case ActiveView.ViewPie3D:
            m_chart.RestoreAfterExport((int)m_dActualWidth, (int)m_dActualHeight, default(System.Windows.Thickness), m_chartUpdateType, m_bUpdateParameters);
            break;
        }
      }
    }
    else
    {
      m_chart.OnResizeInternal(m_dActualWidth, m_dActualHeight, true);
      m_chart.EndUpdateChange(true);
    }

    m_graphics.ResetTransform();
    // The clip covers the full page so the footer and margin guides can draw outside the chart
    // rectangle.
    m_graphics.SetClip(new Rectangle(0, 0, m_iPageOriginalX, m_iPageOriginalY));

    if(m_bitmapRasterDrawingBuffer != null && m_bRaster)
    {
      RectangleRD rectSrc = RectGraphicsSrc();
      // Bicubic resampling keeps the scaled bitmap smooth, whether it is scaled up or down to the
      // target rectangle.
      m_graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
      m_graphics.DrawImage(m_bitmapRasterDrawingBuffer, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle(rectSrc), 0, 0, m_bitmapRasterDrawingBuffer.Width, m_bitmapRasterDrawingBuffer.Height, GraphicsUnit.Pixel);
    }

    // if there is text effect for footer, print it
    if(m_strFooter != null)
    {
      if(m_strFooter.Length > 0)
      {
        Brush brushF = new SolidBrush(Color.Black);
        // The footer sits one text line above the bottom margin, in the same units as the header
        // offset.
        int iFooterY = (int)(m_iPageOriginalY - m_iMarginBottom - m_fontFooter.SizeInPoints * PointToUnitConversionUnit);
        m_graphics.DrawString(m_strFooter, m_fontFooter, brushF, new PointF(m_iChartImageX, iFooterY));
        brushF.Dispose();
      }
    }

    // also draw margins over the rendered image in preview
    if(m_bPreview)
    {
      // Black at alpha 100 out of 255 gives a light gray guide line.
      System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(100, 0, 0, 0));
      System.Drawing.Pen pen = new System.Drawing.Pen(brush, 1);
      pen.DashStyle = DashStyle.DashDot;

      m_graphics.DrawLine(pen, new Point(0, m_iMarginTop), new Point(m_iPageOriginalX, m_iMarginTop));
      m_graphics.DrawLine(pen, new Point(m_iPageOriginalX - m_iMarginRight, 0), new Point(m_iPageOriginalX - m_iMarginRight, m_iPageOriginalY));
      m_graphics.DrawLine(pen, new Point(0, m_iPageOriginalY - m_iMarginBottom), new Point(m_iPageOriginalX, m_iPageOriginalY - m_iMarginBottom));
      m_graphics.DrawLine(pen, new Point(m_iMarginLeft, 0), new Point(m_iMarginLeft, m_iPageOriginalY));
      brush.Dispose();
      pen.Dispose();
    }
    else
    {
      // last print process - close back-off dialog, if open
      if(m_pPrintDialog != null && m_pPrintDialog.m_bOpen)
      {
        m_pPrintDialog.Close();
        m_pPrintDialog = null;
      }
    }

    m_graphics.Dispose();
    m_graphics = null;
  }

  /// <summary>
  /// Returns the page rectangle for the chart: inside the margins, below the header and above the
  /// footer. With aspect ratio kept, the chart is fitted to the width first, then shrunk if it is
  /// too tall. For example, an area of 750x500 with an 800x600 chart gives 666x500.
  /// </summary>
  private RectangleRD RectGraphicsSrc()
  {
    // get image with size of whole page
    double dWidth = m_iPageOriginalX - m_iMarginLeft - m_iMarginRight;
    double dHeight = m_iPageOriginalY - m_iChartImageY - m_iMarginBottom;
    if(m_strFooter != null && m_strFooter.Length > 0)
      dHeight -= m_fontFooter.SizeInPoints * PointToUnitConversionUnit;

    // preserve aspect ratio
    double dFinalW = dWidth;
    double dFinalH = dHeight;
    if(m_bKeepAspectRatio)
    {
      // For vector round views, aspect ratio is handled during drawing, so the full area is used.
      if(m_bRaster || !(m_chart.m_activeView is ViewRoundBase))
      {
        double dRatio = m_chart.m_iClientSizeW / (double)m_chart.m_iClientSizeH;
        dFinalH = dFinalW / dRatio;
        // dFinalW is always equal to dWidth here, so only the height check can take effect.
        if(dWidth < dFinalW)
        {
          double dScale = dFinalW / dWidth;
          dFinalW /= dScale;
          dFinalH /= dScale;
        }
        else if(dHeight < dFinalH)
        {
          double dScale = dFinalH / dHeight;
          dFinalW /= dScale;
          dFinalH /= dScale;
        }
      }
    }

    return new RectangleRD(m_iChartImageX, m_iChartImageY, (int)dFinalW, (int)dFinalH);
  }

  private void PrintDocument_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
  {
    e.PageSettings = m_pageSetting;
  }

  /// <summary>
  ///   Assigns pagesettings to page. Needed as printing dialog actually uses it's own page copy 
  ///   and re launching menu resets page settings back to default.
  /// </summary>
  /// <param name="pageSettings">The page settings.</param>
  internal void SetPageSettings(System.Drawing.Printing.PageSettings pageSettings)
  {
    m_pageSetting = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
    m_bPreview = true;
    m_previewControl.InvalidatePreview();
  }
}
