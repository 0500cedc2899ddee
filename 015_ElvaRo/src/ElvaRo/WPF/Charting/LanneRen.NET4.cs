/*
 * Exports the chart as an image to a file, a stream or the clipboard, either at its current size
 * or at a requested size, and patches the header of saved EMF files. Same-size requests capture
 * the current render directly: bitmap formats go through a pixel capture, and EMF and SVG go
 * through Export, which renders synchronously into a file that is then patched or copied. Sized
 * requests run a fixed cycle: BeginRenderViaDC saves margins, axis title distances, update type
 * and timer state; WPF_RenderEngineSetDisplayBufferSize resizes the buffer and renders; a one-shot
 * handler on m_RenderEngineImageExported produces the result and signals
 * m_ImageExportFinishedEvent; and EndRenderViaDC restores the chart. GetChartRenderingUpdateStatus
 * switches the update type to Sync and SaveToFileChartRenderUpdateBackToOrig puts the saved type
 * back, so a path that calls the first is expected to call the second before it returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Maps;


namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{

		

		/// <summary>
		/// Sized save with no antialiasing options; the result is the five-argument overload's, so
		/// false also covers an export that did not signal in time.
		/// </summary>
		public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return SaveToFile( fileName, null, width, height, AllowScreenCoordinateChanges );
		}

    /// <summary>
    /// Saves at the chart's current size with no antialiasing options, through the two-argument
    /// overload.
    /// </summary>
    public bool SaveToFile(string fileName)
		{
			return SaveToFile( fileName, null);
		}

    /// <summary>
    /// Undoes BeginRenderViaDC using the values it returned and passed out: update type, margins,
    /// axis title distances and render buffer size, then restarts the timer if it had been stopped.
    /// It also sets m_saveImageDataNB to null, so capture data recorded by an unfinished export
    /// does not survive this call. Margins and update type are restored inside the
    /// BeginUpdateInternal/EndUpdateInternal bracket, before the buffer is resized back to
    /// savedWidth x savedHeight.
    /// </summary>
    internal void EndRenderViaDC(int savedWidth, int savedHeight, System.Windows.Thickness savedMargin, ChartUpdateTypes savedUpdateType, bool savedHandleChangeIsRunning)
    {
      // Step 3:
      //
      //    End the rendering via DC. Restore the chart's original width and height, and margins.
      //
      m_saveImageDataNB = null;
      m_bRenderOnce = true;

      // Set the chart's width and height back to the original values.
      ResetTitlePosition();
      // Opens a bracket that EndUpdateInternal below closes; keep the pair balanced if an early
      // return is ever added between them.
      ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(this);

      // Restore the original update type
      SaveToFileChartRenderUpdateBackToOrig( savedUpdateType );

      // Set the chart's margin back to its original.
      switch( m_chartType )
      {
        case ActiveView.ViewXY:
          // Writes back the margin that BeginRenderViaDC captured; for a chart type its switch did
          // not match, that value is default(Thickness).
          m_viewXY.Margins = savedMargin;

          // Restore the axis title position offset.
          if( m_viewXY.m_listYAxes != null )
            {
            foreach( var axis in m_viewXY.m_listYAxes )
              {
              // m_actualDistance holds the distance BeginRenderViaDC copied from
              // m_iDistanceFromAxis, so any change made to a title distance during the export
              // render is undone here.
              axis.m_title.m_iDistanceFromAxis = axis.m_title.m_actualDistance;
              }
            }
          if( m_viewXY.m_listXAxes != null )
            {
            foreach( var axis in m_viewXY.m_listXAxes )
              {
              axis.m_title.m_iDistanceFromAxis = axis.m_title.m_actualDistance;
              }
            }
          break;
        case ActiveView.View3D:
          m_view3D.Margins = savedMargin;
          break;
        case ActiveView.ViewPie3D:
          m_viewPie3D.Margins = savedMargin;
          break;
        case ActiveView.ViewPolar:
          m_viewPolar.Margins = savedMargin;
          break;
        case ActiveView.ViewSmith:
          m_viewSmith.Margins = savedMargin;
          break;
        default:
          Debugger.Break(); // Oooiii, got a bug!
          break;
      }

      // Cleared before the resize, so WPF_RenderEngineResize runs with m_bRenderingViaDC already
      // false.
      m_bRenderingViaDC = false;

      // Call WPF-render engine resize so it gets back its original values.
      WPF_RenderEngineResize( savedWidth, savedHeight, false  );

      // Closes the update bracket only after the buffer is back at its original size.
      ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(this, true);

      // Restore the scene after taking the snapshot
      if( savedHandleChangeIsRunning && null != rbiwa )
        {
        // rbiwa is restarted only when BeginRenderViaDC found it enabled and stopped it.
        rbiwa.Start();
        }
    }

    /// <summary>
    /// Keeps exports to the frame interval by sleeping for the part of minElapsedTime that has not
    /// yet passed on m_sw_rendering_wait_time_for_next_frame. The first call only creates and
    /// starts the stopwatch and returns without waiting. Example: minElapsedTime 50 with 30 ms
    /// elapsed gives ms = 20 and a 20 ms sleep; with 60 ms elapsed ms is -10 and nothing waits. The
    /// stopwatch is restarted by SaveToFileChartRenderUpdateBackToOrig, not here.
    /// </summary>
    private void RenderViaDC_CalculateWaitingTime( long minElapsedTime )
    {
      if( m_sw_rendering_wait_time_for_next_frame == null )
        {
        m_sw_rendering_wait_time_for_next_frame = new Stopwatch();
        m_sw_rendering_wait_time_for_next_frame.Start();
        return;
        }
      long ms = minElapsedTime - m_sw_rendering_wait_time_for_next_frame.ElapsedMilliseconds;
      if( 0 < ms )
        {
        ChartTools.Sleep( (int)ms );
        }
    }

    /// <summary>
    /// Prepares a sized export: chooses the export destination and, for EMF or SVG, the metafile
    /// file name; switches the update type to Sync and reports the previous one; stops animation
    /// and the timer; resets the finished event; computes scaling factors; and saves margin and
    /// axis title distances. It does not resize anything; the caller does that next through
    /// WPF_RenderEngineSetDisplayBufferSize and must pass the returned margin and out values to
    /// EndRenderViaDC.
    /// </summary>
    private System.Windows.Thickness BeginRenderViaDC(int targetWidth, int targetHeight, int savedWidth, int savedHeight,  bool AllowScreenCoordinateChanges, 
                                                             string FileNameToRenderEMFToOrNull,
                                                             TargetImageFormat format, out bool RenderEMFOrSVGUsesMetafile, 
                                                             out ChartUpdateTypes savedUpdateType, 
                                                             out bool savedHandleChangeIsRunning )
    {
      // The export flags are reset first, so a bitmap export never inherits the metafile state of
      // an earlier EMF or SVG export; rbiwq stays Form unless the format is SVG or EMF.
      m_renderEMFOrSVGUsesMetafile = false;
      m_bTriggerGDIRender = false;
      m_FileNameToRenderEMFToOrNull = null;
      rbiwq = global::ElvaRo.Common.InternalEnums.Destination.Form;

      // SVG and EMF set the same three flags and differ only in the destination stored in rbiwq.
      if( format == TargetImageFormat.Svg )
        {
        // These needs to be set for SVG rendering to work also when called from CopyToClipboard etc.
        m_renderEMFOrSVGUsesMetafile = true;
        m_bTriggerGDIRender = true;
        m_FileNameToRenderEMFToOrNull = FileNameToRenderEMFToOrNull;
        if( string.IsNullOrEmpty( FileNameToRenderEMFToOrNull ) )
          {
          // Jos EMF:ää renderöidään leikepöydälle (FileNameToRenderEMFToOrNull == null), niin tiedostonimi pitää luoda automaattisesti, koska
          // pakolliseen temp-metafile-piirtämiseen tarvitaan pakollisesti tiedostonimi.
          string filename = System.IO.Path.GetTempFileName();
          // Path.GetTempFileName creates an empty file and returns its name, which the metafile
          // render then writes into.
          m_FileNameToRenderEMFToOrNull = filename;
          }
        rbiwq = global::ElvaRo.Common.InternalEnums.Destination.FileSVG;
        }
      else if( format == TargetImageFormat.Emf )
        {
        // These needs to be set for EMF rendering to work also when called from CopyToClipboard etc.
        m_renderEMFOrSVGUsesMetafile = true;
        m_bTriggerGDIRender = true;
        m_FileNameToRenderEMFToOrNull = FileNameToRenderEMFToOrNull;
        if( string.IsNullOrEmpty( FileNameToRenderEMFToOrNull ) )
          {
          // Jos EMF:ää renderöidään leikepöydälle (FileNameToRenderEMFToOrNull == null), niin tiedostonimi pitää luoda automaattisesti, koska
          // pakolliseen temp-metafile-piirtämiseen tarvitaan pakollisesti tiedostonimi.
          string filename = System.IO.Path.GetTempFileName();
          m_FileNameToRenderEMFToOrNull = filename;
          }
        rbiwq = global::ElvaRo.Common.InternalEnums.Destination.FileEMF;
        }

      // The out flag mirrors the field, so the caller learns whether the export goes through a
      // metafile: true only for SVG and EMF.
      RenderEMFOrSVGUsesMetafile = m_renderEMFOrSVGUsesMetafile;
      // Save the chart's original rendering update type variables
      GetChartRenderingUpdateStatus( out savedUpdateType );

      // Stop the animation and the update timer while rendering.
      savedHandleChangeIsRunning = false;
      // GetChartRenderingUpdateStatus, just above, has already switched to Sync and may have slept
      // out the frame interval. savedHandleChangeIsRunning is overwritten here whatever the caller
      // passed, and becomes true only if rbiwa was enabled and has been stopped.
      m_bInAnimation = false;
      m_bWaitingForFrame = false;
      m_bRenderingViaDC = true;
      if( ChartTools.IsTimerEnabled( rbiwa ) )
        {
        savedHandleChangeIsRunning = true;
        rbiwa.Stop();
        }

      // Initialize resources for the waiting loop
      if( m_ImageExportFinishedEvent == null )
        {
        // Created once and reused; the Reset below makes each export wait for its own signal from
        // the one-shot exported handler.
        m_ImageExportFinishedEvent = new ManualResetEvent( false );
        }
      m_ImageExportFinishedEvent.Reset();

      // Scaling factors between the target size and the saved size
      m_renderTargetScalingFactors_X_Y = AllowScreenCoordinateChanges ?
        new PointFloat(targetWidth / (float)savedWidth, (targetHeight / (float)savedHeight) ) :
        new PointFloat( 1, 1 ) ;
      

      // The scaling factors set above are target size over current size: 1600x1200 from 800x600
      // gives (2, 2), 400x600 from 800x600 gives (0.5, 1), and with AllowScreenCoordinateChanges
      // false they stay (1, 1). savedMargin stays default(Thickness) when the chart type matches
      // no case below.
      System.Windows.Thickness savedMargin = default( System.Windows.Thickness );
      ElvaRo.WPF.Charting.Views.ViewBase changeAppearenceWrapper = null;
      switch( m_chartType )
        {
        case ActiveView.ViewXY:
          changeAppearenceWrapper = this.m_viewXY;
          break;

        case ActiveView.ViewPolar:
          changeAppearenceWrapper = this.m_viewPolar;
          break;

        case ActiveView.ViewSmith:
          changeAppearenceWrapper = this.m_viewSmith;
          break;

        case ActiveView.View3D:
          changeAppearenceWrapper = this.m_view3D;
          break;

        case ActiveView.ViewPie3D:
          changeAppearenceWrapper = this.m_viewPie3D;
          break;
        }

      // The margin is captured for EndRenderViaDC and written back to the view while
      // m_suppressUpdateMarginsEvent is raised by one.
      if (changeAppearenceWrapper != null)
        {
        savedMargin = changeAppearenceWrapper.Margins;
        m_suppressUpdateMarginsEvent++;
        changeAppearenceWrapper.Margins = savedMargin;
        m_suppressUpdateMarginsEvent--;
        }

      // Save the axis title distances.
      if (m_chartType == ActiveView.ViewXY)
        {
        // Each axis title distance is copied into m_actualDistance; EndRenderViaDC copies it back,
        // so both places must cover the same X and Y axis lists.
        if( m_viewXY.m_listYAxes != null )
          {
          foreach( var axis in m_viewXY.m_listYAxes )
            {
            axis.m_title.m_actualDistance = axis.m_title.m_iDistanceFromAxis;
            }
          }
        if( m_viewXY.m_listXAxes != null )
          {
          foreach( var axis in m_viewXY.m_listXAxes )
            {
            axis.m_title.m_actualDistance = axis.m_title.m_iDistanceFromAxis;
            }
          }
        }

      // Tell WPF-engine that we want to render; Render queue enter
      m_RenderOnceAndSaveImage = true;
      // m_RenderOnceAndSaveImage, set above, is cleared again by whichever exported handler runs;
      // title position and draw data are reset before the caller resizes the buffer.
      ResetTitlePosition();
      FreeDrawData( false );

      // The caller hands this value back to EndRenderViaDC.
      return savedMargin;
    }

    /// <summary>
    /// Reports the current update type through savedUpdateType (Sync when m_renderOptions is null),
    /// waits out the frame interval if one applies, then switches the chart to Sync for the export.
    /// StartLicenseCheck supplies renderState, which together with rbjbz.Status decides whether the
    /// restricted interval applies.
    /// </summary>
    private void GetChartRenderingUpdateStatus( out ChartUpdateTypes savedUpdateType )
    {
      int renderState;
      StartLicenseCheck( out renderState );
      // A null rbjbz counts as status 0, which never meets the restricted-interval condition
      // below.
      int workerStatus = rbjbz != null ? rbjbz.Status : 0;
      savedUpdateType = ChartUpdateTypes.Sync;
      long minElapsedTime = 0;
      if( m_renderOptions != null )
      {
        savedUpdateType = m_renderOptions.UpdateType;
        if( savedUpdateType == ChartUpdateTypes.LimitedFrameRate )
        {
          minElapsedTime = m_renderOptions.TimerMillisecondsBetweenFrame;
        }
        // With worker status 1 and render state 2 the wait is raised to at least
        // m_iRestrictedFrameInterval: a limited rate of 20 ms with an interval of 50 gives 50,
        // while 80 ms stays 80.
        if( workerStatus == 1 && renderState == 2 )
        {
          minElapsedTime = minElapsedTime < m_iRestrictedFrameInterval ? m_iRestrictedFrameInterval : minElapsedTime;
        }
      }
      // minElapsedTime stays 0, and nothing waits, for an update type other than LimitedFrameRate
      // outside the restricted state.
      if( 0 < minElapsedTime )
      {
        RenderViaDC_CalculateWaitingTime( minElapsedTime );
      }
      // The chart renders synchronously from here until the saved type is put back.
      if( m_renderOptions != null )
        m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
    }

    /// <summary>
    /// Result handler for the sized SaveToFile: the result is only whether the target file now
    /// exists.
    /// </summary>
    private void WPF_RenderEngineImageExported_2()
    {
      m_RenderOnceAndSaveImage = false;
      m_bTriggerGDIRender = false;
      // Each exported handler removes itself, so it runs for one export only.
      m_RenderEngineImageExported -= WPF_RenderEngineImageExported_2;
      // The render lock is released only if it is held at this point.
      if( m_lockRender.IsHeld )
      {
        m_lockRender.Exit();
      }
      // m_bSVGStatusExportInQuestion is held true across the result step; it is the flag that
      // makes SaveToFileCheckSVGExport and the SVG branches skip their dialog.
      m_bSVGStatusExportInQuestion = true;
      m_renderImageExportFinished = File.Exists( m_saveToFileString );
      m_bSVGStatusExportInQuestion = false;
      // Set last, after the result field, so a waiter woken by the event reads the final value.
      m_ImageExportFinishedEvent.Set();
    }

    /// <summary>
    /// Result handler for the sized SaveToStream: runs SaveToStream on the resized buffer with the
    /// stream, format and options the caller stored, so the stream receives the image at the target
    /// size.
    /// </summary>
    private void WPF_RenderEngineImageExported_3()
    {
      m_RenderOnceAndSaveImage = false;
      m_RenderEngineImageExported -= WPF_RenderEngineImageExported_3;
      if( m_lockRender.IsHeld )
      {
        m_lockRender.Exit();
      }
      m_bSVGStatusExportInQuestion = true;
      // With the flag raised, SaveToStream's SVG branch skips the confirmation dialog, so the
      // dialog the sized SaveToStream already showed is not repeated.
      m_renderImageExportFinished = SaveToStream( m_saveImageStream, m_saveImageType, m_saveImageAntialiasOptions );
      m_bSVGStatusExportInQuestion = false;
      // A temp file name that BeginRenderViaDC created for EMF or SVG is deleted and cleared once
      // the stream holds the data.
      if( !string.IsNullOrEmpty( m_FileNameToRenderEMFToOrNull ) )
      {
        ChartTools.DeleteFile( m_FileNameToRenderEMFToOrNull );
        m_FileNameToRenderEMFToOrNull = null;
      }
      m_ImageExportFinishedEvent.Set();
    }

    /// <summary>
    /// Result handler for the sized CopyToClipboard: copies the resized render in the format stored
    /// in m_renderExportFormatWPF. Unlike the other two handlers it does not raise
    /// m_bSVGStatusExportInQuestion.
    /// </summary>
    private void WPF_RenderEngineImageExported_4()
    {
      m_RenderOnceAndSaveImage = false;
      m_RenderEngineImageExported -= WPF_RenderEngineImageExported_4;
      if( m_lockRender.IsHeld )
      {
        m_lockRender.Exit();
      }
      m_renderImageExportFinished = CopyToClipboard( m_renderExportFormatWPF, m_saveImageAntialiasOptions );
      m_ImageExportFinishedEvent.Set();
    }

    /// <summary>
    /// Maps the file name's extension to an image format by comparing it with entries looked up
    /// from StringTable; it returns on the first match and throws when none matches.
    /// </summary>
    private TargetImageFormat SaveToFileResolveImageType( string fileName )
    {
      string extension = System.IO.Path.GetExtension( fileName );
      // Lowercasing lets upper- or mixed-case extensions match the same entries.
      extension = extension.ToLower();
      if( extension == StringTable.Get( 34471 ) )
      {
        return TargetImageFormat.Bmp;
      }
      if( extension == StringTable.Get( 34476 ) )
      {
        return TargetImageFormat.Gif;
      }
      if( extension == StringTable.Get( 34370 ) )
      {
        return TargetImageFormat.Jpg;
      }
      if( extension == StringTable.Get( 34006 ) )
      {
        return TargetImageFormat.Png;
      }
      // Two table entries map to Tif.
      if( extension == StringTable.Get( 34003 ) || extension == StringTable.Get( 34008 ) )
      {
        return TargetImageFormat.Tif;
      }
      if( extension == StringTable.Get( 33990 ) )
      {
        return TargetImageFormat.Emf;
      }
      if( extension == StringTable.Get( 33987 ) )
      {
        return TargetImageFormat.Svg;
      }
      // A name with no extension gives an empty string, which matches nothing and ends here; the
      // sized SaveToFile does not catch this exception, the two-argument overload does.
      throw new Exception( StringTable.Get( 33992 ) );
    }

    /// <summary>
    /// Saves at a size other than the current one: resizes the render buffer to width x height,
    /// renders once, writes the file through the exported handler or this method, and restores the
    /// chart. Returns false for an empty name, a non-positive size, a chart not ready for capture,
    /// a cancelled SVG dialog, or an export that has not signalled within 1 ms.
    /// </summary>
    public bool SaveToFile( string fileName, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true )
    {
      if( String.IsNullOrEmpty( fileName ) )
        return false;
      if( width <= 0 || height <= 0 )
        return false;
      if( false == IsChartReadyForImageCapture() )
        return false;

      // rbixd and rbixc are read as the current width and height; equal sizes skip the whole
      // resize cycle.
      int savedWidth = rbixd;
      int savedHeight = rbixc;

      if( savedWidth == width && savedHeight == height )
      {
        // Target size and saved size are the same so we can use the
        // old method to save this chart.
        return SaveToFile( fileName, antialiasOptions );
      }

      // Resolved before any state changes, so an unknown extension throws out of this method with
      // the chart untouched.
      TargetImageFormat imageFormat = SaveToFileResolveImageType( fileName );

      // The SVG dialog runs here, before rendering; cancelling it returns false with nothing
      // changed.
      if( !SaveToFileCheckSVGExport( imageFormat ) )
        {
        return false;
        }

      // Step 1:
      //
      //    Begin the rendering
      //
      bool renderEMFOrSVGUsesMetafile = false;

      // m_suppressUpdateMarginsEvent is raised by one only for the duration of BeginRenderViaDC.
      m_suppressUpdateMarginsEvent++;
      ChartUpdateTypes updateType = ChartUpdateTypes.Sync;
      // These initial values are overwritten by BeginRenderViaDC's out parameters.
      bool savedHandleChangeIsRunning = m_bInAnimation;
      var savedMargin = BeginRenderViaDC( width, height, savedWidth, savedHeight, AllowScreenCoordinateChanges,
                                fileName, imageFormat, out renderEMFOrSVGUsesMetafile, 
                                out updateType, out savedHandleChangeIsRunning );
      m_suppressUpdateMarginsEvent--;

      m_renderImageExportFinished = false;
      m_saveToFileString = fileName;
      m_saveImageAntialiasOptions = antialiasOptions;

      // Map draw optimization is switched off for the export render and put back on both return
      // paths below.
      Map.RenderingOptimization mapRenderOptimization = m_viewXY.m_map.m_drawOptimization;
      m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;
      // For saving the return value of SaveToFile. Also opens the lock
      m_RenderEngineImageExported += WPF_RenderEngineImageExported_2;

      // Step 2:
      //
      //    Trigger the rendering.
      //
      WPF_RenderEngineSetDisplayBufferSize( width, height );

      // Waits only 1 ms, so this path succeeds only if the handler has signalled the event by the
      // time WPF_RenderEngineSetDisplayBufferSize returns.
      if( m_ImageExportFinishedEvent.WaitOne( 1 ) )
        {
        if( !renderEMFOrSVGUsesMetafile )
          {
          // For bitmap formats the file is written by the two-argument overload while the buffer
          // still has the target size; its result replaces the one the handler stored.
          m_renderImageExportFinished = SaveToFile( fileName, antialiasOptions );
          }
        else if( rbiwq == global::ElvaRo.Common.InternalEnums.Destination.FileEMF )
          {
          // For EMF the file is already written, so only its header bounds are patched; SVG needs
          // no further step.
          SaveToFile_EMF_UpdateSavedFileToCorrectBounds( fileName );
          }

        m_viewXY.m_map.m_drawOptimization = mapRenderOptimization;
        EndRenderViaDC( savedWidth, savedHeight, savedMargin, updateType, savedHandleChangeIsRunning );
        // Success needs both the stored result and the file on disk.
        return m_renderImageExportFinished && File.Exists( fileName );
        }

      // Export has not finished yet.
      m_saveImageDataNB = new AsynBitmapCaptureData()
        {
          m_drawOptimization = mapRenderOptimization,
          m_savedWidth = savedWidth,
          m_savedHeight = savedHeight,
          m_savedMargin = savedMargin,
          m_updateType = updateType,
          m_savedHandleChangeIsRunning = savedHandleChangeIsRunning,
          m_bSaveToFile = true,
          m_renderEMFOrSVGUsesMetafile = renderEMFOrSVGUsesMetafile,
          m_FileNameToRenderEMFToOrNull = fileName,
          m_antialiasingOptions = antialiasOptions
        };
      // Without a signal within 1 ms the same restore runs and false is returned, even if the file
      // appears later.
      m_viewXY.m_map.m_drawOptimization = mapRenderOptimization;
      EndRenderViaDC( savedWidth, savedHeight, savedMargin, updateType, savedHandleChangeIsRunning );
      return false;
    }

    /// <summary>
    /// Saves at the current size. Bitmap formats go through a captured frame, Tif and Gif through
    /// SaveToStream into a created file, and EMF and SVG through Export; the update type is Sync
    /// for the duration and restored on every return.
    /// </summary>
    public bool SaveToFile( string fileName, BitmapAntialiasOptions antialiasOptions )
        {
      if( false == IsChartReadyForImageCapture() )
      {
        return false;
      }
      if (fileName == null || fileName.Length == 0)
      {
        return false;
      }

      ChartUpdateTypes updateType;
      // May sleep out the frame interval before switching to Sync; the explicit calls before the
      // try and the finally below put the saved type back.
      GetChartRenderingUpdateStatus(out updateType);

      TargetImageFormat imageFormat = TargetImageFormat.Bmp;

      try
      {
        // An unknown or missing extension ends here with a warning message instead of an
        // exception.
        imageFormat = SaveToFileResolveImageType(fileName);
      }
      catch (Exception exc)
      {
        SaveToFileChartRenderUpdateBackToOrig(updateType);
        OnChartMessage( MessageSeverity.Warning, MessageType.SaveToFileFailed, this, "Invalid image export format.", exc.StackTrace,
          true, exc );
        return false;
      }

      // EMF and SVG are refused for views other than XY, Smith and Polar.
      if( m_chartType != ElvaRo.WPF.Charting.ActiveView.ViewXY &&
          m_chartType != ElvaRo.WPF.Charting.ActiveView.ViewSmith &&
          m_chartType != ElvaRo.WPF.Charting.ActiveView.ViewPolar )
      {
        if( imageFormat == TargetImageFormat.Emf || imageFormat == TargetImageFormat.Svg )
        {
          SaveToFileChartRenderUpdateBackToOrig(updateType);
          SaveToFileWarnAboutInvalidFormatForThisChartType();
          return false;
        }
      }

      try
      {
        // With m_rd null nothing is written; the finally restores the update type and false is
        // returned.
        if( m_rd != null )
        {
          if( false == m_rd.IsValidDevice() ) // This happens for example if this function is called before the chart is visible in WPF application.
          {
            // The flag is set and UpdateChartNow called to set up the device again, then validity
            // is checked once more; a second failure gives false.
            m_isDCReinitializationRequired_Or_DCisUnified_Or_DeviceBufferSizeExceedsNativeDCLimits = true;
            UpdateChartNow();
            OnChartMessage( MessageSeverity.Debug, MessageType.EngineReinitialization, this, "Engine DC was initialized, tried SaveToFile again.", new System.Diagnostics.StackTrace().ToString(),
              false, null );

            if( false == m_rd.IsValidDevice() )
            {
              OnChartMessage( MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "Saving to file failed because of not having the engine DC initialized.", new System.Diagnostics.StackTrace().ToString(),
                false, null );
              return false; // returns here
            }
          }

          if( imageFormat == TargetImageFormat.Bmp || imageFormat == TargetImageFormat.Png || imageFormat == TargetImageFormat.Jpg )
          {
            // Bmp, Png and Jpg are encoded from a captured frame by a WPF bitmap encoder.
            return SaveToFileUsingWriteableBitmap( fileName, antialiasOptions, imageFormat );
          }
          else if (imageFormat == TargetImageFormat.Tif || imageFormat == TargetImageFormat.Gif)
          {
            bool retVal = false;
            // Tif and Gif go through SaveToStream, which calls GetChartRenderingUpdateStatus
            // itself; since the type is already Sync here, the inner call saves and restores Sync,
            // and the finally below restores the original type.
            using( System.IO.Stream saveToStream = System.IO.File.Create( fileName ) )
            {
              if( saveToStream == null )
                return false; // don't remove 'using'!
              retVal = SaveToStream( saveToStream, imageFormat, antialiasOptions );
            }
            return retVal;
          }
          else if( imageFormat == TargetImageFormat.Emf )
          {
            // Any existing file is deleted first, so the export writes a fresh one.
            ChartTools.DeleteFile( fileName );
            Export( global::ElvaRo.Common.InternalEnums.Destination.FileEMF, fileName );
            // Bounds are patched after Export, and true is returned without checking the file.
            SaveToFile_EMF_UpdateSavedFileToCorrectBounds( fileName );
            //File has been ok so far, return true
            return true;
          }
          else if( imageFormat == TargetImageFormat.Svg )
          {
            // The dialog is skipped when m_bSVGStatusExportInQuestion is already true, as it is
            // inside the exported handlers.
            if( !m_bSVGStatusExportInQuestion && !SaveToFileCheckSVGExport( TargetImageFormat.Svg ) )
            {
              return false;
            }

            ChartTools.DeleteFile( fileName );
            Export( global::ElvaRo.Common.InternalEnums.Destination.FileSVG, fileName );
            return true;
          }
        }
      }
      catch (Exception exc)
      {
        // Any exception from rendering, capture or file I/O, including encoder errors from
        // SaveToFileUsingWriteableBitmap, is reported as a warning and becomes false.
        OnChartMessage( MessageSeverity.Warning, MessageType.SaveToFileFailed, this, "Unknown exception while rendering.", exc.StackTrace,
          true, exc );
      }
      finally
      {
        // Runs on every exit from the try, including the early returns inside it.
        SaveToFileChartRenderUpdateBackToOrig(updateType);
      }

      return false;
    }

    /// <summary>
    /// Raised as a recoverable error with an empty stack text and no exception attached.
    /// </summary>
    private void SaveToFileWarnAboutInvalidFormatForThisChartType()
    {
      OnChartMessage( MessageSeverity.RecoverableError, MessageType.InvalidSaveFileFormat, this, "Exporting chart as metafile is supported only with chart views XYView and PolarView.", "",
        true, null );
    }

    /// <summary>
    /// Patches the EMF header, loads the file as a System.Drawing metafile, puts it on the
    /// clipboard through the control's Handle and deletes the file. If the loaded image is not a
    /// Metafile it returns false and the file is kept.
    /// </summary>
    private bool SaveToFileCopyMetafileToClipboard( string fileName )
    {
      SaveToFile_EMF_UpdateSavedFileToCorrectBounds( fileName );
      System.Drawing.Imaging.Metafile metafile = System.Drawing.Image.FromFile( fileName ) as System.Drawing.Imaging.Metafile;
      if( metafile == null )
      {
        return false;
      }
      ElvaRo.RenderingEngines.Gdi.ClipboardMetafileHelper.PutEnhMetafileOnClipboard( Handle, metafile );
      // The metafile is disposed before the delete because GDI+ keeps a file opened by
      // Image.FromFile locked until the image is disposed.
      metafile.Dispose();
      metafile = null;
      ChartTools.DeleteFile( fileName );
      return true;
    }

    /// <summary>
    /// Rewrites the bounds and frame in the EMF header of a saved file in place. Any exception,
    /// such as a missing or locked file, is caught and ignored, so the caller gets no signal of
    /// failure.
    /// </summary>
    private void SaveToFile_EMF_UpdateSavedFileToCorrectBounds( string fileName )
    {
      // The metafile is not saved with correct frame size, so we need to overwrite with a new frame.
      // First read the metafile into stream
      try
      {
        long fileLen = 0;
        byte[] bytesFromStreaming = null;
        using( System.IO.FileStream fs = System.IO.File.OpenRead( fileName ) )
        {
          // The whole file is read into one array, patched in memory and written back over the
          // same bytes; the length does not change, so opening for write without truncation leaves
          // no stale tail.
          fileLen = fs.Length;
          bytesFromStreaming = new byte[fs.Length];
          fs.Read( bytesFromStreaming, 0, (int)fileLen );
        }

        SaveToFile_EMF_UpdateSavedFileToCorrectBounds( ref bytesFromStreaming );

        using( System.IO.FileStream fs = System.IO.File.OpenWrite( fileName ) )
        {
          fs.Write( bytesFromStreaming, 0, (int)fileLen );
        }
      }
      catch( Exception )
      {
      }
    }

    /// <summary>
    /// Rewrites the two rectangles of an EMF header in a byte array: bounds at offset 8 in device
    /// pixels and frame at offset 24 in hundredths of a millimetre, each as four little-endian
    /// 32-bit integers (left, top, right, bottom).
    /// </summary>
    private void SaveToFile_EMF_UpdateSavedFileToCorrectBounds( ref byte[] bytesFromStreaming )
    {
      // Guard against arrays too short to hold the bounds and the frame, 8 + 16 + 16 = 40 bytes.
      if( bytesFromStreaming.Length < 40 )
        return;

      // Overwrite the header bounds (offset 8) and frame (offset 24) with the buffer size.
      // Note: all numbers are in little-endian byteorder

      int index = 8;
      // The first eight bytes written are the bounds' left and top, both 0.
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;

      // The buffer size from the last resize is used; when none is recorded yet (0), the values of
      // rbixd and rbixc are used instead.
      int bufferWidth = m_renderBufferWidth > 0 ? m_renderBufferWidth : rbixd;
      int bufferHeight = m_renderBufferHeight > 0 ? m_renderBufferHeight : rbixc;
      // Right and bottom are written as 32-bit little-endian integers: a width of 800 (0x320)
      // becomes the bytes 0x20, 0x03, 0x00, 0x00.
      bytesFromStreaming[index++] = (byte)( ( bufferWidth      ) & 0xff);
      bytesFromStreaming[index++] = (byte)( ( bufferWidth >>  8) & 0xff);
      bytesFromStreaming[index++] = (byte)( ( bufferWidth >> 16) & 0xff);
      bytesFromStreaming[index++] = (byte)( ( bufferWidth >> 24) & 0xff);
      bytesFromStreaming[index++] = (byte)( ( bufferHeight      ) & 0xff);
      bytesFromStreaming[index++] = (byte)( ( bufferHeight >>  8) & 0xff);
      bytesFromStreaming[index++] = (byte)( ( bufferHeight >> 16) & 0xff);
      bytesFromStreaming[index++] = (byte)( ( bufferHeight >> 24) & 0xff);

      // Reference device size in pixels and in millimeters.
      float refDeviceWidthPixels  = SaveToFileRenderEMFToOrNull_UpdateSavedFileToCorrectBounds_Helper(bytesFromStreaming, 72);
      float refDeviceHeightPixels = SaveToFileRenderEMFToOrNull_UpdateSavedFileToCorrectBounds_Helper(bytesFromStreaming, 76);
      float refDeviceWidthMm      = SaveToFileRenderEMFToOrNull_UpdateSavedFileToCorrectBounds_Helper(bytesFromStreaming, 80);
      float refDeviceHeightMm     = SaveToFileRenderEMFToOrNull_UpdateSavedFileToCorrectBounds_Helper(bytesFromStreaming, 84);

      // Offsets 72 and 80 of the EMF header hold the reference device size in pixels and in
      // millimetres, and the frame is in hundredths of a millimetre, hence the factor 100.
      // Example: width 800 on a device of 1920 px and 508 mm gives 800 * 508 / 1920 = 211.67 mm,
      // times 100 = 21166.67, truncated to 21166.
      int bufferWidthMM  = (int)(((bufferWidth  * refDeviceWidthMm) / refDeviceWidthPixels) * 100);
      int bufferHeightMM = (int)(((bufferHeight * refDeviceHeightMm) / refDeviceHeightPixels) * 100);


      // index is now 24, the frame: left and top 0, then right and bottom from the millimetre
      // values computed above.
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = 0;
      bytesFromStreaming[index++] = (byte)((bufferWidthMM >> 0) & 0xff);
      bytesFromStreaming[index++] = (byte)((bufferWidthMM >> 8) & 0xff);
      bytesFromStreaming[index++] = (byte)((bufferWidthMM >> 16) & 0xff);
      bytesFromStreaming[index++] = (byte)((bufferWidthMM >> 24) & 0xff);
      bytesFromStreaming[index++] = (byte)((bufferHeightMM >> 0) & 0xff);
      bytesFromStreaming[index++] = (byte)((bufferHeightMM >> 8) & 0xff);
      bytesFromStreaming[index++] = (byte)((bufferHeightMM >> 16) & 0xff);
      bytesFromStreaming[index++] = (byte)((bufferHeightMM >> 24) & 0xff);
    }

    /// <summary>
    /// Reads a little-endian 32-bit integer at index: the bytes 0x80, 0x07, 0x00, 0x00 give 0x80 +
    /// 0x07 * 256 = 1920. The caller stores the result in a float.
    /// </summary>
    private int SaveToFileRenderEMFToOrNull_UpdateSavedFileToCorrectBounds_Helper( byte[] bytes, int index )
    {
      return bytes[index + 0]
      + (bytes[index + 1] * (1 << 8))
      + (bytes[index + 2] * (1 << 16))
      + (bytes[index + 3] * (1 << 24));
    }

    /// <summary>
    /// Counterpart of GetChartRenderingUpdateStatus: puts the saved update type back when
    /// m_renderOptions exists and restarts the frame-wait stopwatch, so the next
    /// RenderViaDC_CalculateWaitingTime counts from the end of this export.
    /// </summary>
    private void SaveToFileChartRenderUpdateBackToOrig( ChartUpdateTypes savedUpdateType )
    {
      if( m_renderOptions != null )
      {
        m_renderOptions.UpdateType = savedUpdateType;
      }
      // Restore the stopwatch state: It is used for limiting the frame rate of normal live rendering.
      if( null != m_sw_rendering_wait_time_for_next_frame )
        m_sw_rendering_wait_time_for_next_frame.Restart();
    }

    /// <summary>
    /// Copy the chart's visual state into a stream as BMP.
    /// Same as SaveToStream( stream, TargetImageFormat.Bmp, null ).
    /// </summary>
    /// <param name="stream">Target stream.</param>
    /// <returns>
    /// True if successfull, false otherwise.
    /// </returns>
    public bool SaveToStream( System.IO.Stream stream )
    {
      return SaveToStream( stream, TargetImageFormat.Bmp, null );
    }


    public bool SaveToStream( System.IO.Stream stream, TargetImageFormat format )
    {
      return SaveToStream( stream, format, null );
    }

    /// <summary>
    /// Writes the current render into stream at its current size. Bitmap formats capture pixels and
    /// encode them straight into the stream; EMF and SVG, allowed only for XY, Smith and Polar
    /// views, are exported to a temp file whose bytes are then copied in. Returns false for a null
    /// stream, a chart not ready for capture, an invalid device, or an unsupported view or format.
    /// </summary>
    public bool SaveToStream( System.IO.Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions )
    {
      // A null stream returns before the update type is touched.
      if( false == IsChartReadyForImageCapture() || null == stream )
      {
        return false;
      }

      ChartUpdateTypes updateType;
      // Switches to Sync; each return below restores the saved type.
      GetChartRenderingUpdateStatus( out updateType );

      if( m_rd != null )
      {
        // Same device recovery as in SaveToFile: one rebuild through UpdateChartNow, then false if
        // the device is still invalid.
        if( false == m_rd.IsValidDevice() ) // This happens for example if this function is called before the chart is visible in WPF application.
        {
          m_isDCReinitializationRequired_Or_DCisUnified_Or_DeviceBufferSizeExceedsNativeDCLimits = true;
          UpdateChartNow();
          OnChartMessage( MessageSeverity.Debug, MessageType.EngineReinitialization, this, "Engine DC was initialized, tried SaveToStream again.", new System.Diagnostics.StackTrace().ToString(),
              false, null );
          if( false == m_rd.IsValidDevice() )
          {
            OnChartMessage( MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "Saving to file failed because of not having the engine DC initialized.", new System.Diagnostics.StackTrace().ToString(),
              false, null );
            return false; // returns here
          }
        }

        if( format == TargetImageFormat.Bmp ||
          format == TargetImageFormat.Gif ||
          format == TargetImageFormat.Jpg ||
          format == TargetImageFormat.Png ||
          format == TargetImageFormat.Tif )
        {
          global::ElvaRo.RenderingDefinitions.IBitmapData bmpOptionsRD = null;
          global::ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions bitmapAntialiasOptions = null;
          // The caller's options are copied into a new options object of the BindableCharting
          // type; null options pass null to the capture.
          if( antialiasOptions != null )
          {
            // copy input
            bitmapAntialiasOptions = new global::ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions()
            {
              ActualPixelWeight = antialiasOptions.ActualPixelWeight,
              BlurRadius = antialiasOptions.BlurRadius,
              ResolutionDivider = antialiasOptions.ResolutionDivider,
            };
          }
          // A null capture writes nothing and gives false; otherwise the format is converted with
          // ToBitmapSaveFormat for the save.
          bmpOptionsRD = m_rd.CaptureToBitmap( bitmapAntialiasOptions );
          if( bmpOptionsRD != null )
          {
            global::ElvaRo.RenderingEngine.BitmapDataWpf eutil = new global::ElvaRo.RenderingEngine.BitmapDataWpf( bmpOptionsRD );
            eutil.Save( stream, ElvaRo.Common.InternalExtensions.InternalExtensions.ToBitmapSaveFormat( format ) );
          }
          SaveToFileChartRenderUpdateBackToOrig( updateType );
          return bmpOptionsRD != null;
        }
        else if( format == TargetImageFormat.Emf || format == TargetImageFormat.Svg )
        {
          if( m_chartType == ElvaRo.WPF.Charting.ActiveView.ViewXY ||
              m_chartType == ElvaRo.WPF.Charting.ActiveView.ViewSmith ||
              m_chartType == ElvaRo.WPF.Charting.ActiveView.ViewPolar )
          {
            // EMF and SVG are exported to a temp file whose bytes are copied into the stream.
            string filename = System.IO.Path.GetTempFileName();
            if( format == TargetImageFormat.Emf )
            {
              Export( global::ElvaRo.Common.InternalEnums.Destination.FileEMF, filename );
              SaveToFile_EMF_UpdateSavedFileToCorrectBounds( filename );
            }
            else if( format == TargetImageFormat.Svg )
            {
              if( !m_bSVGStatusExportInQuestion && !SaveToFileCheckSVGExport( format ) )
              {
                SaveToFileChartRenderUpdateBackToOrig( updateType );
                return false;
              }
              Export( global::ElvaRo.Common.InternalEnums.Destination.FileSVG, filename );
            }
            System.IO.FileStream fileStream = System.IO.File.OpenRead( filename );
            if( fileStream != null )
            {
              long fileLen = fileStream.Length;
              byte[] bytesFromStreaming = new byte[fileLen];
              fileStream.Read( bytesFromStreaming, 0, (int)fileLen );

              // The stream is sized to the file length and the bytes written at its current
              // position, so a fresh stream at position 0 ends up holding exactly the file; the
              // stream has to support SetLength.
              stream.SetLength( fileLen );
              stream.Write( bytesFromStreaming, 0, (int)fileLen );

              // The temp file is deleted only after its read stream is disposed.
              fileStream.Dispose();
              ChartTools.DeleteFile( filename );
              SaveToFileChartRenderUpdateBackToOrig( updateType );
              return true;
            }
          }
          else
          {
            SaveToFileChartRenderUpdateBackToOrig( updateType );
            SaveToFileWarnAboutInvalidFormatForThisChartType();
          }
          SaveToFileChartRenderUpdateBackToOrig( updateType );
          return false;
        }
      }

      // Reached when m_rd is null or the format is neither a bitmap format nor EMF or SVG.
      SaveToFileChartRenderUpdateBackToOrig( updateType );
      return false;
    }

    /// <summary>
    /// Copy the chart into a stream as BMP with the specified width and height.
    /// </summary>
    /// <param name="stream">Target stream. </param>
    /// <param name="width">The width of the target image.</param>
    /// <param name="height">The height of the target image.</param>
    /// <returns>True if operation was successful, false otherwise.</returns>
    public bool SaveToStream( System.IO.Stream stream, int width, int height )
    {
      // BMP at the given size with no antialias options and screen coordinate changes allowed.
      return SaveToStream( stream, TargetImageFormat.Bmp, null, width, height, true );
    }

    public bool SaveToStream( System.IO.Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true )
    {
      return SaveToStream( stream, format, null, width, height, AllowScreenCoordinateChanges );
    }

    /// <summary>
    /// Writes the chart into stream at width x height. Unlike the sized SaveToFile it waits up to
    /// 10 seconds, because WPF_RenderEngineImageExported_3 writes the stream during the render and
    /// then signals; EndRenderViaDC runs afterwards whether or not the signal came.
    /// </summary>
    public bool SaveToStream( System.IO.Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true )
    {
      if( null == stream )
        return false;
      if( width <= 0 || height <= 0 )
        return false;
      // Cancelling the SVG dialog ends the call before any state changes.
      if( !SaveToFileCheckSVGExport( format ) )
      {
        return false;
      }
      if( false == IsChartReadyForImageCapture() )
      {
        return false;
      }


      int savedWidth = rbixd;
      int savedHeight = rbixc;

      // Equal sizes skip the resize cycle and use the current render.
      if( savedWidth == width && savedHeight == height )
      {
        // Target size and saved size are the same so we can use the
        // old method to save this chart.
        return SaveToStream( stream, format, antialiasOptions );
      }

      bool renderEMFOrSVGUsesMetafile = false;
      m_suppressUpdateMarginsEvent++;
      ChartUpdateTypes updateType = ChartUpdateTypes.Sync;
      // Read before BeginRenderViaDC switches to Sync; this copy, not updateType, is what
      // EndRenderViaDC restores.
      ChartUpdateTypes origRenderOptionUpdateType = m_renderOptions.UpdateType;
      bool savedHandleChangeIsRunning = m_bInAnimation;
      var savedMargin = BeginRenderViaDC( width, height, savedWidth, savedHeight, AllowScreenCoordinateChanges, null, format, 
                                     out renderEMFOrSVGUsesMetafile, 
                                     out updateType, out savedHandleChangeIsRunning );
      m_suppressUpdateMarginsEvent--;
      
      m_renderImageExportFinished = false;


      m_saveImageStream = stream;
        m_saveImageType = format;
        m_saveImageAntialiasOptions = antialiasOptions;

        if( m_renderOptions != null )
        {
          // BeginRenderViaDC returned the pre-export type in updateType, so the export render runs
          // with that type rather than with Sync.
          m_renderOptions.UpdateType = updateType;
        }


      Map.RenderingOptimization mapRenderOptimization = m_viewXY.m_map.m_drawOptimization;

      m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;
      // For saving the return value of SaveToStream. Also opens the lock
      m_RenderEngineImageExported += WPF_RenderEngineImageExported_3;

      // The resize triggers the render, after which WPF_RenderEngineImageExported_3 writes the
      // stream and signals.
      WPF_RenderEngineSetDisplayBufferSize( width, height );

      // Wait until the rendering is done and image saved
      m_ImageExportFinishedEvent.WaitOne( 10000 );

      // The wait above is capped at 10 seconds; on timeout m_renderImageExportFinished keeps the
      // false set before the render and the chart is restored anyway.
      m_viewXY.m_map.m_drawOptimization = mapRenderOptimization;


      EndRenderViaDC( savedWidth, savedHeight, savedMargin, origRenderOptionUpdateType, savedHandleChangeIsRunning );
      
      return m_renderImageExportFinished;
    }

    /// <summary>
    /// Returns the raw pixels of the current render with their size and pixel format, converting
    /// the format enum by cast. When the chart is not ready or m_rd is null it returns null, width
    /// and height -1, and format None.
    /// </summary>
    public byte[] CaptureToByteArray( out int width, out int height, out PixelFormat format)
    {
      if( IsChartReadyForImageCapture() && m_rd != null )
      {
        ElvaRo.WPF.BindableCharting.PixelFormat formatOut = ElvaRo.WPF.BindableCharting.PixelFormat.None;
        byte[] retVal = m_rd.CaptureToByteArray( out width, out height, out formatOut );
        format = (PixelFormat)formatOut;
        return retVal;
      }
      format = PixelFormat.None;
      width = -1;
      height = -1;
      return null;
    }

    /// <summary>
    /// Check for SVG export and show a dialog asking permission to use time-expensive SVG export
    /// </summary>
    /// <param name="imageFormat"></param>
    /// <returns>true only if the user wanted the chart to be saved (otherwise false)</returns>
    private bool SaveToFileCheckSVGExport( TargetImageFormat imageFormat )
    {
      // Shows the dialog only for SVG when rbizs is true and no export is already in question. Yes
      // clears m_bEnableReducedSVGExport and No sets it, and both allow the export; Cancel or
      // closing the box clears it and refuses. Every other case returns true without asking.
      if( imageFormat == TargetImageFormat.Svg && rbizs == true && m_bSVGStatusExportInQuestion == false )
      {
        System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show( "Exporting this LightningChart view needs the chart to be resized. Do you want to export with re-sized chart? You may permanently abandon this dialog by turning invalidation testing on or off.", "Confirm export", System.Windows.Forms.MessageBoxButtons.YesNoCancel );
        if( dialogResult == System.Windows.Forms.DialogResult.Yes )
        {
          m_bEnableReducedSVGExport = false;
        }
        else if( dialogResult == System.Windows.Forms.DialogResult.No )
        {
          m_bEnableReducedSVGExport = true;
        }
        else
        {
          m_bEnableReducedSVGExport = false;
          return false;
        }
      }
      return true;
    }



    /// <summary>
    /// Copy the chart to clipboard as EMF
    /// </summary>
    public void CopyToClipboardAsEmf()
    {
      // The bool result is dropped; for views other than XY, Polar and Smith the called overload
      // throws ChartException.
      CopyToClipboard( ClipboardImageFormat.Emf );
    }

    /// <summary>
    /// Copy the chart to the clipboard. 
    /// </summary>
    /// <returns>True if operation was successful, false otherwise.</returns>
    public bool CopyToClipboard()
    {
      // BMP at the current size with no antialias options.
      return CopyToClipboard( ClipboardImageFormat.Bmp, null );
    }

    /// <summary>
    /// Copy the chart to the clipboard with the specified width and height.
    /// </summary>
    /// <returns>True if operation was successful, false otherwise.</returns>
    public bool CopyToClipboard(int width, int height)
    {
      // BMP at the given size with screen coordinate changes allowed.
      return CopyToClipboard( ClipboardImageFormat.Bmp, width, height, true );
    }

    public bool CopyToClipboard( ClipboardImageFormat imageFormat )
    {
      return CopyToClipboard( imageFormat, null );
    }

    /// <summary>
    /// Copy the chart in the specified format to clipboard.
    /// </summary>
    /// <param name="imageFormat">Format of the image.</param>
    /// <param name="width">The width of the target image.</param>
    /// <param name="height">The height of the target image.</param>
    /// <param name="AllowScreenCoordinateChanges">Allows possible changes in screen coordinates between chart's original coordinates and target image coordinates.
    /// </param>
    /// <returns>True if operation was successful, false otherwise.</returns>
    public bool CopyToClipboard( ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true )
    {
      return CopyToClipboard( imageFormat, null, width, height, AllowScreenCoordinateChanges );
    }

    /// <summary>
    /// Copies at the current size. Bitmap formats are encoded into memory by SaveToStream and
    /// placed on the clipboard as an image; EMF is exported to a temp metafile and placed on the
    /// clipboard as an enhanced metafile.
    /// </summary>
    public bool CopyToClipboard( ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions )
    {
      if( false == IsChartReadyForImageCapture() )
      {
        return false;
      }

      // The image is encoded into memory first and decoded again with System.Drawing, because
      // Clipboard.SetImage takes an Image.
      Stream stream = new MemoryStream();

      TargetImageFormat targetImageFormat = TargetImageFormat.Bmp;

      switch( format )
      {
        case ClipboardImageFormat.Bmp:
        case ClipboardImageFormat.Gif:
        case ClipboardImageFormat.Jpg:
        case ClipboardImageFormat.Png:
        case ClipboardImageFormat.Tif:
          if( format == ClipboardImageFormat.Bmp )
            targetImageFormat = TargetImageFormat.Bmp;
          else if( format == ClipboardImageFormat.Gif )
            targetImageFormat = TargetImageFormat.Gif;
          else if( format == ClipboardImageFormat.Jpg )
            targetImageFormat = TargetImageFormat.Jpg;
          else if( format == ClipboardImageFormat.Png )
            targetImageFormat = TargetImageFormat.Png;
          else if( format == ClipboardImageFormat.Tif )
            targetImageFormat = TargetImageFormat.Tif;
          if (SaveToStream(stream, targetImageFormat, antialiasOptions))
          {
            // Rewound because writing left the position at the end of the data.
            stream.Position = 0;
            using (var image = System.Drawing.Image.FromStream(stream))
              System.Windows.Forms.Clipboard.SetImage(image);
            stream.Close();
            return true;
          }
          return false;
      }

      if( format == ClipboardImageFormat.Emf )
      {
        if( m_chartType == ElvaRo.WPF.Charting.ActiveView.ViewXY ||
          m_chartType == ElvaRo.WPF.Charting.ActiveView.ViewPolar ||
          m_chartType == ElvaRo.WPF.Charting.ActiveView.ViewSmith )
        {
          ChartUpdateTypes savedUpdateType;
          // Switches to Sync around the export; the saved type is restored below whatever the
          // clipboard step returns.
          GetChartRenderingUpdateStatus( out savedUpdateType );
          
            string filename = System.IO.Path.GetTempFileName();
            // Export writes the metafile to a fresh temp file; SaveToFileCopyMetafileToClipboard
            // then patches it, places it on the clipboard and deletes it.
            Export( global::ElvaRo.Common.InternalEnums.Destination.FileEMF, filename );
            // 'filename' to clipboard
            bool retStatus = SaveToFileCopyMetafileToClipboard( filename );

            SaveToFileChartRenderUpdateBackToOrig( savedUpdateType );


          return retStatus;
        }
        else
        {
          // Other views throw here instead of returning false, unlike the SaveToFile and
          // SaveToStream paths.
          throw new ChartException( this, MessageType.CopyToClipboardFailed, "Chart needs to be view-type xy, polar or smith for EMF-format copy.", true );
        }
      }

      // Reached only for format values that none of the branches above handle.
      return false;
    }

    /// <summary>
    /// Copies at width x height with the same begin, resize, signal and restore cycle as the sized
    /// SaveToFile, with WPF_RenderEngineImageExported_4 producing the result.
    /// </summary>
    public bool CopyToClipboard( ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true )
    {
      if( width <= 0 || height <= 0 )
        return false;
      if( false == IsChartReadyForImageCapture() )
      {
        return false;
      }


      int savedWidth = rbixd;
      int savedHeight = rbixc;

      if( savedWidth == width && savedHeight == height )
      {
        // Target size and saved size are the same so we can use the
        // old method to save this chart.
        return CopyToClipboard( format, antialiasOptions );
      }

      // Any format the switch does not name keeps Bmp.
      TargetImageFormat imageFormat = TargetImageFormat.Bmp;

      // Set the image type depending of selected ClipboardImageFormat
      switch( format )
      {
        case ClipboardImageFormat.Bmp:
        case ClipboardImageFormat.Gif:
        case ClipboardImageFormat.Jpg:
        case ClipboardImageFormat.Png:
        case ClipboardImageFormat.Tif:
          if( format == ClipboardImageFormat.Bmp )
            imageFormat = TargetImageFormat.Bmp;
          else if( format == ClipboardImageFormat.Gif )
            imageFormat = TargetImageFormat.Gif;
          else if( format == ClipboardImageFormat.Jpg )
            imageFormat = TargetImageFormat.Jpg;
          else if( format == ClipboardImageFormat.Png )
            imageFormat = TargetImageFormat.Png;
          else if( format == ClipboardImageFormat.Tif )
            imageFormat = TargetImageFormat.Tif;
          break;

        case ClipboardImageFormat.Emf:
          imageFormat = TargetImageFormat.Emf;
          break;
      }

      bool renderEMFOrSVGUsesMetafile;
      ChartUpdateTypes updateType = ChartUpdateTypes.Sync;
      bool savedHandleChangeIsRunning = m_bInAnimation;
      // No file name is passed, so for EMF BeginRenderViaDC generates a temp file name into
      // m_FileNameToRenderEMFToOrNull.
      var savedMargin = BeginRenderViaDC( width, height, savedWidth, savedHeight, AllowScreenCoordinateChanges, 
                                     null, 
                                     imageFormat, out renderEMFOrSVGUsesMetafile, 
                                     out updateType, out savedHandleChangeIsRunning );

      // The generated name is taken right after BeginRenderViaDC, before the render runs.
      string saveRenderEMFFileName = m_FileNameToRenderEMFToOrNull;
      
      // Same value BeginRenderViaDC already set: true only for EMF.
      m_bTriggerGDIRender = renderEMFOrSVGUsesMetafile;
      m_renderImageExportFinished = false;

      m_saveImageAntialiasOptions = antialiasOptions;
      m_renderExportFormatWPF = format;
      

      Map.RenderingOptimization mapRenderOptimization = m_viewXY.m_map.m_drawOptimization;
      m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;
      // For saving the return value of CopyToClipboard. Also opens the lock
      m_RenderEngineImageExported += WPF_RenderEngineImageExported_4;

      // The resize triggers the render that fires WPF_RenderEngineImageExported_4.
      WPF_RenderEngineSetDisplayBufferSize( width, height );

      if( format == ClipboardImageFormat.Emf )
      {
        // For EMF the metafile in the temp file is placed on the clipboard here; the result of
        // this call is not kept.
        SaveToFileCopyMetafileToClipboard( saveRenderEMFFileName );
      }

      // Finished within 1 ms: the chart is restored and the handler's result returned.
      if( m_ImageExportFinishedEvent.WaitOne( 1 ) )
      {
        m_viewXY.m_map.m_drawOptimization = mapRenderOptimization;
        EndRenderViaDC( savedWidth, savedHeight, savedMargin, updateType, savedHandleChangeIsRunning );
        return m_renderImageExportFinished;
      }

      // Export has not finished yet.
      m_saveImageDataNB = new AsynBitmapCaptureData()
        {
          m_drawOptimization = mapRenderOptimization,
          m_savedWidth = savedWidth,
          m_savedHeight = savedHeight,
          m_savedMargin = savedMargin,
          m_updateType = updateType,
          m_savedHandleChangeIsRunning = savedHandleChangeIsRunning,
          m_bSaveToFile = false,
          m_renderEMFOrSVGUsesMetafile = renderEMFOrSVGUsesMetafile,
          m_FileNameToRenderEMFToOrNull = null,
          m_antialiasingOptions = antialiasOptions
        };
      // Not finished: false is returned without calling EndRenderViaDC; the capture data above
      // holds the saved size, margin, update type and timer flag that EndRenderViaDC takes.
      return false;
    }

    /// <summary>
    /// Sets the render buffers size.
    /// </summary>
    /// <param name="width">Output image width.</param>
    /// <param name="height">Output image height.</param>
    private void WPF_RenderEngineSetDisplayBufferSize(int width, int height)
    {
      // Resizes the render buffer to the export size and renders at once, under the rbizw lock
      // that Export also takes. The margin suppression counter is set back to its value from
      // before the resize and render, whatever they did to it.
      lock (rbizw)
      {
        int savePrev_suppressUpdateMarginsEvent = m_suppressUpdateMarginsEvent;

        WPF_RenderEngineResizeInternal( width, height, true );

        UpdateChartNow();

        m_suppressUpdateMarginsEvent = savePrev_suppressUpdateMarginsEvent;
      }
    }

    /// <summary>
    /// Entry used by EndRenderViaDC with setDisplayBufferSize false.
    /// </summary>
    internal void WPF_RenderEngineResize( double width, double height, bool setDisplayBufferSize )
    {
      WPF_RenderEngineResizeInternal( width, height, setDisplayBufferSize );
    }

    /// <summary>
    /// true prepares the render target for saving at the new size and false ends saving at the
    /// given size; either way the size is recorded for the EMF header patch (doubles are truncated,
    /// so 800.9 becomes 800), then the DPI state, the active view and the title position are
    /// refreshed.
    /// </summary>
    private void WPF_RenderEngineResizeInternal( double width, double height, bool setDisplayBufferSize )
    {
      if( setDisplayBufferSize )
      {
        m_rd.PrepareRenderTargetSurfaceForSave( (int)width, (int)height );
      }
      else
      {
        m_rd.EndRenderingForSave( (int)width, (int)height );
      }
      m_renderBufferWidth = (int)width;
      m_renderBufferHeight = (int)height;
      RenewDpiStatus();
      NotifyActiveViewResized();
      ResetTitlePosition();
    }

    /// <summary>
    /// Flags pixel alignment for recalculation and raises a property change on the chart itself
    /// with flag 0 and a null name.
    /// </summary>
    public void UpdatePixelAlignment()
    {
      m_pixelALignmentNeedsUpdate = true;
      ((IChartNodeInt)this).OnPropertyChanged( this, this, 0, null );
    }

    // The metafile export that the SaveToFile/SaveToStream/CopyToClipboard paths call.
    private void Export( global::ElvaRo.Common.InternalEnums.Destination destination, string fileName )
    {
      // Does nothing, not even touching the file, when the chart is not ready.
      if( !IsChartReadyForImageCapture() )
        return;

      // The rendering state, update counter and destination are switched under the rendering lock and
      // restored before it is released.
      lock( rbizw )
      {
        RenderingState stateBackup = rbizv;
        int iCount = m_suppressUpdateMarginsEvent;
        // Rendering is forced on and the margin counter zeroed for this render; a count of 1 held
        // by a sized export is 0 during the render and 1 again afterwards.
        rbizv = RenderingState.DrawingEnabled;
        m_suppressUpdateMarginsEvent = 0;
        m_bRenderingViaDC = true;
        rbiwq = destination;
        // The caller's file name replaces the stored one only for this render.
        string fileNameBackup = m_FileNameToRenderEMFToOrNull;
        m_FileNameToRenderEMFToOrNull = fileName;
        m_bTriggerGDIRender = true;

        // Renders synchronously to the export destination.
        ((IChartNodeInt)this).OnPropertyChanged( this, this, 1024u, "" );

        m_bRenderingViaDC = false;
        rbizv = stateBackup;
        m_suppressUpdateMarginsEvent = iCount;
        m_FileNameToRenderEMFToOrNull = fileNameBackup;
      }
    }

    // SaveToFile's bitmap branch; the caller passes the format it has already resolved from the file name.
    private bool SaveToFileUsingWriteableBitmap( string fileName, BitmapAntialiasOptions bao, TargetImageFormat tif )
    {
      // Captures at the current buffer size with the given antialias options.
      System.Windows.Media.Imaging.BitmapFrame bitmapFrame = this.CaptureToBitmap( bao );

      System.Windows.Media.Imaging.BitmapEncoder encoder = null;
      switch( tif )
      {
        case TargetImageFormat.Gif:
          encoder = new System.Windows.Media.Imaging.GifBitmapEncoder();
          break;
        case TargetImageFormat.Bmp:
          encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
          break;
        case TargetImageFormat.Jpg:
          encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
          break;
        case TargetImageFormat.Png:
          encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
          break;
        case TargetImageFormat.Tif:
          encoder = new System.Windows.Media.Imaging.TiffBitmapEncoder();
          break;
        // SaveToFile reaches this method only with Bmp, Png or Jpg, so the Emf, Gif, Tif and
        // default cases are not used from there.
        case TargetImageFormat.Emf:
          encoder = new System.Windows.Media.Imaging.WmpBitmapEncoder();
          break;
        default:
          encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
          break;
      }

      encoder.Frames.Add( bitmapFrame );

      // FileMode.Create overwrites any existing file; I/O errors propagate to the caller.
      using( FileStream outputStream = new FileStream( fileName, FileMode.Create ) )
      {
        encoder.Save( outputStream );
      }

      // Returns true whenever encoding finished; failures surface only as exceptions.
      return true;
    }

    // The export state these paths use. The frame loop raises the event after a frame drawn for an export and
    // finishes an unfinished export from the stored values.
    internal delegate void ImageDrawnHandler();
    internal event ImageDrawnHandler m_RenderEngineImageExported;
    /// <summary>
    /// Set by the sized SaveToFile and CopyToClipboard when the export did not signal within 1 ms;
    /// EndRenderViaDC sets it back to null.
    /// </summary>
    private AsynBitmapCaptureData m_saveImageDataNB;

    /// <summary>
    /// Holds what an unfinished sized export needs to finish and restore: the map draw optimization
    /// to put back; the size, margin, update type and timer flag for EndRenderViaDC; whether the
    /// target was a file; whether a metafile was used; the file name (null for the clipboard); and
    /// the antialias options.
    /// </summary>
    private class AsynBitmapCaptureData
    {
      public Map.RenderingOptimization m_drawOptimization;
      public int m_savedWidth, m_savedHeight;
      public System.Windows.Thickness m_savedMargin;
      public ChartUpdateTypes m_updateType;
      public bool m_savedHandleChangeIsRunning;
      public bool m_bSaveToFile;
      public bool m_renderEMFOrSVGUsesMetafile;
      public string m_FileNameToRenderEMFToOrNull;
      public BitmapAntialiasOptions m_antialiasingOptions;
    }
  }
}
