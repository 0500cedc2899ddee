#pragma warning disable

using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Undoes RestorePropertiesForDocuments after an export: it restores margins, title
        /// distances, buffer size and update type, then restarts rendering. The render thread is
        /// stopped first, so margins and buffers change while it is not running.
        /// </summary>
        internal void RefreshForDocuments(int documentWidth, int documentHeight, System.Windows.Forms.Padding margins, ChartUpdateTypes updateType, bool restoreTimer)
        {
            // Clearing the pending-export record marks that the view has been restored and nothing
            // remains to finish later.
            m_puppetThreadOwer = null;
            m_bDocumentRefreshDone = true;

            StopAsyncTexturesInitialization();

            // Stop rendering thread
            StopRenderThread();

            // Puts back the update type captured when the export began and restarts the frame-rate
            // stopwatch.
            SetGlobalChartUpdate(updateType);

            switch( m_chartType)
            {
                case ActiveView.ViewXY:
                    m_viewXY.Margins = margins;
                    if (m_viewXY.m_listYAxes != null)
                        foreach (var axis in m_viewXY.m_listYAxes)
                        {
                            // Copies back the title distance saved into m_iDistanceFromAxisRender
                            // before the export.
                            var title = axis.m_title;
                            title.m_iDistanceFromAxis = title.m_iDistanceFromAxisRender;
                        }
                    if (m_viewXY.m_listXAxes != null)
                        foreach (var axis in m_viewXY.m_listXAxes)
                        {
                            var title = axis.m_title;
                            title.m_iDistanceFromAxis = title.m_iDistanceFromAxisRender;
                        }
                    break;
                case ActiveView.View3D:
                    m_view3D.Margins = margins;
                    break;
                case ActiveView.ViewPie3D:
                    m_viewPie3D.Margins = margins;
                    break;
                case ActiveView.ViewPolar:
                    m_viewPolar.Margins = margins;
                    break;
                case ActiveView.ViewSmith:
                    m_viewSmith.Margins = margins;
                    break;
                default:
                    Debugger.Break();
                    break;
            }
            // Pairs with m_bInRefreshMargins = true in RestorePropertiesForDocuments, and is
            // cleared only after the margins are back.
            m_bInRefreshMargins = false;
 
            // update rendering device
            m_rd.ResizeBuffers(documentWidth, documentHeight);
            // Resized back to the size captured before the export, not to the current control
            // size.
            OnResizeUpdateView(documentWidth, documentHeight, false);

            // start rendering
            StartRenderThread(true);

            // The timer is restarted only if one existed when the export began.
            if(restoreTimer && (object)m_renderTimer != null)
            {
                m_renderTimer.Start();
            }
        }
        /// <summary>
        /// Throttles consecutive exports. The first call only creates and starts the stopwatch and
        /// never waits. Later calls wait out what is left of limitedFrameRate milliseconds since
        /// the stopwatch was last restarted; e.g. 50 with 20 elapsed waits 30 ms.
        /// SetGlobalChartUpdate restarts the stopwatch.
        /// </summary>
        private void FrameRateLimiter(long limitedFrameRate)
        {

            if((object)m_stopper == null)
            {
                m_stopper = new Stopwatch();
                m_stopper.Start();
                return;
            }

            long wait = limitedFrameRate - m_stopper.ElapsedMilliseconds;
            if(0 < wait)
            {
                ChartTools.Wait((int)wait);
            }
        }
        /// <summary>
        /// Puts the chart into export mode for an export at a size other than the current one. It
        /// returns the margins that RefreshForDocuments must restore afterwards. Its out values
        /// (update type, whether a render timer existed) must also be handed back to
        /// RefreshForDocuments.
        /// </summary>
        private Padding RestorePropertiesForDocuments(int documentWidth, int documentHeight, int currentWidth, int currentHeight, bool allowScreenCoordinateChanges, string fileName, TargetImageFormat imageFormat, out bool triggerSaveToFile, out ChartUpdateTypes updateType, out bool restoreTimer)
        {
            // Trigger special rendering if format for the exit is definad as EMF, WMF or SVG
            this.bTriggerGDIRenderOnce = false;
            // Vector formats (SVG, EMF, WMF) are produced by a GDI re-render that writes to
            // m_filenameForGdiRender; raster formats leave these flags cleared and keep ET_BMP.
            this.m_bTriggerGDIRender = false;
            m_filenameForGdiRender = null;
            m_gdiExportType = ETargetExportType.ET_BMP;
            if (imageFormat == TargetImageFormat.Svg)
            {
                this.bTriggerGDIRenderOnce = true;
                this.m_bTriggerGDIRender = true;
                m_filenameForGdiRender = fileName;
                // With no file name, as in the stream and clipboard exports, Path.GetTempFileName
                // creates an empty temporary file to receive the GDI output.
                // ContinueSave_Secondary deletes it afterwards.
                if (string.IsNullOrEmpty(fileName))
                {
                    var randomFileName = Path.GetTempFileName();
                    m_filenameForGdiRender = randomFileName;
                }
                m_gdiExportType = ETargetExportType.ET_SVG;
            }
            else if (imageFormat == TargetImageFormat.Emf)
            {
                this.bTriggerGDIRenderOnce = true;
                this.m_bTriggerGDIRender = true;
                m_filenameForGdiRender = fileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    var randomFileName = Path.GetTempFileName();
                    m_filenameForGdiRender = randomFileName;
                }
                m_gdiExportType = ETargetExportType.ET_EMF;
            }
            else if (imageFormat == TargetImageFormat.Wmf)
            {
                this.bTriggerGDIRenderOnce = true;
                this.m_bTriggerGDIRender = true;
                m_filenameForGdiRender = fileName;
                if (string.IsNullOrEmpty(fileName))
                {
                    var randomFileName = Path.GetTempFileName();
                    m_filenameForGdiRender = randomFileName;
                }
                m_gdiExportType = ETargetExportType.ET_WMF;
            }
            // True only for SVG, EMF and WMF, meaning the file is written by the render itself
            // rather than saved from the frame afterwards.
            triggerSaveToFile = this.bTriggerGDIRenderOnce;
            // Captures the current update type into updateType and forces Sync until
            // SetGlobalChartUpdate puts it back.
            SetGlobalChartUpdateAndResetStopper(out updateType);

            // Temporarily stop rendering while updating view, for performance
            restoreTimer = false;
            m_bTempMouseClicksEventRelease = false;
            m_bWaitingForFrame = false;
            m_bInRefreshMargins = true;
            // restoreTimer records only that a render timer exists; RefreshForDocuments starts it
            // again when this is true.
            if(ChartTools.IsNotNull(m_renderTimer))
            {
                restoreTimer = true;
                m_renderTimer.Stop();
            }

            if (m_evtFinishedWithSaveToFile == null)
            {
                m_evtFinishedWithSaveToFile = new ManualResetEvent(false);
            }
            // The event is created once and reused; it is reset here so a Set from an earlier
            // export cannot satisfy the next wait.
            m_evtFinishedWithSaveToFile.Reset();

            // Scale from the current render size to the document size. Example: 800x600 exported
            // at 1600x1200 gives (2, 2). With allowScreenCoordinateChanges false it stays (1, 1).
            m_documentUserScale = allowScreenCoordinateChanges ? new PointFloat((float)documentWidth / (float)currentWidth, (float)documentHeight / (float)currentHeight) : new PointFloat(1f, 1f);

            /// remember and restore margins
            Padding oldMargins = new Padding();
            // For an unrecognized view type no view is picked and an all-zero Padding is returned
            // as the margins to restore.
            ViewBase viewBase = null;
            switch( m_chartType)
            {
                case ActiveView.ViewXY:
                    viewBase = m_viewXY;
                    break;
                case ActiveView.ViewPolar:
                    viewBase = m_viewPolar;
                    break;
                case ActiveView.ViewSmith:
                    viewBase = m_viewSmith;
                    break;
                case ActiveView.View3D:
                    viewBase = m_view3D;
                    break;
                case ActiveView.ViewPie3D:
                    viewBase = m_viewPie3D;
                    break;
            }
            if(viewBase != null)
            {
                oldMargins = viewBase.Margins;
                // The margins are reassigned to their own value while m_suppressRefreshMargins is
                // raised for just that assignment.
                ++m_suppressRefreshMargins;
                viewBase.Margins = oldMargins;
				--m_suppressRefreshMargins;
            }

            ///Backup XY-Chart title distances from axis
            if (m_chartType == ActiveView.ViewXY)
            {
                // Copies the current title distances into the Render fields, so
                // RefreshForDocuments can copy them back after the export render. Null axis lists
                // are treated as empty.
                foreach (var axis in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    var title = axis.m_title;
                    title.m_iDistanceFromAxisRender = title.m_iDistanceFromAxis;
                }

                foreach (var axis in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    var title = axis.m_title;
                    title.m_iDistanceFromAxisRender = title.m_iDistanceFromAxis;
                }
            }

            //ensure updates
            m_exportCorrespondingRender = true;
            // m_exportCorrespondingRender stays true until one of the Continue*_Secondary handlers
            // clears it after the export frame.
            StopAsyncTexturesInitialization();
            LetRenderThreadUpdateViewAndWait(false);

            return oldMargins;
        }
        /// <summary>
        /// Every caller must hand updateType back to SetGlobalChartUpdate on each exit path,
        /// otherwise the chart stays in Sync mode.
        /// </summary>
        private void SetGlobalChartUpdateAndResetStopper(out ChartUpdateTypes updateType)
        {
            
            int renderState;
            GetRenderingStateAndBusy(out renderState);
            
            int wasRunning = m_puppetMaster != null ? m_puppetMaster.Status : 0;

            // With no render options the captured type is Sync and no throttling happens.
            updateType = ChartUpdateTypes.Sync;
            long limitedFrameRate = 0L;
            
            if ((object)m_renderOptions != null)
            {
                updateType = m_renderOptions.UpdateType;
                if(updateType == ChartUpdateTypes.LimitedFrameRate)
                    limitedFrameRate = m_renderOptions.m_gdiFrameRate;
                // When the puppet master status is 1 and the render state is 2, the wait is raised
                // to at least m_minAsyncFramerate.
                if (1 == wasRunning && 2 == renderState)
                    limitedFrameRate = limitedFrameRate < m_minAsyncFramerate ? m_minAsyncFramerate : limitedFrameRate;
            }

            if (0 < limitedFrameRate)
                FrameRateLimiter(limitedFrameRate);

            // Exports run in Sync update mode until SetGlobalChartUpdate restores the captured
            // type.
            if ((object)m_renderOptions != null)
                m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
        }
        /// <summary>
        /// Runs once on the first SwapChainFrameDone after a sized file export; it unsubscribes
        /// itself first so later frames do not repeat it.
        /// </summary>
        private void ContinueSaveToFile_Secondary()
        {
            m_exportCorrespondingRender = false;
            m_bTriggerGDIRender = false;

            SwapChainFrameDone -= ContinueSaveToFile_Secondary;
            // The export lock is released only if it is held, so this handler works whether or not
            // it was entered.
            if(m_exportSyncObjHost.IsHeld)
            {
                m_exportSyncObjHost.Exit();
            }

            m_isBlocked = true;
            // For GDI formats the file is written by the render itself, so success is judged by
            // whether the file now exists.
            m_isSaved = File.Exists(m_fileName);
            m_isBlocked = false;
            
            // Wakes the thread waiting on m_evtFinishedWithSaveToFile; it must come after
            // m_isSaved is set.
            m_evtFinishedWithSaveToFile.Set();
        }
        /// <summary>
        /// Frame-done handler for a sized stream export: it saves the frame now rendered at export
        /// size into m_stream.
        /// </summary>
        private void ContinueSave_Secondary()
        {
            m_exportCorrespondingRender = false;
            SwapChainFrameDone -= ContinueSave_Secondary;
            if(m_exportSyncObjHost.IsHeld)
            {
                m_exportSyncObjHost.Exit();
            }

            // With m_isBlocked true, ValidateExportType does not show the SVG prompt again from
            // inside this handler.
            m_isBlocked = true;
            m_isSaved = SaveToStream(m_stream, m_format, m_antiAliasOpts);
            m_isBlocked = false; 

            // Removes the temporary GDI output file created when no file name was given.
            if(!string.IsNullOrEmpty(m_filenameForGdiRender))
            {
                ChartTools.TryDeleteFile(m_filenameForGdiRender);
                m_filenameForGdiRender = null;
            }

            m_evtFinishedWithSaveToFile.Set();
        }
        /// <summary>
        /// Frame-done handler for a sized clipboard copy; m_isSaved carries the copy result to the
        /// waiting caller.
        /// </summary>
        private void ContinueCopy_Secondary()
        {
            m_exportCorrespondingRender = false;
            SwapChainFrameDone -= ContinueCopy_Secondary;
            if(m_exportSyncObjHost.IsHeld)
            {
                m_exportSyncObjHost.Exit();
            }

            m_isSaved = CopyToClipboard(m_exportType, m_antiAliasOpts);
            m_evtFinishedWithSaveToFile.Set();
        }
        /// <summary>
        /// Maps a file extension to a format. The comparison ignores case, but only the listed
        /// spellings are accepted: ".jpeg" or a name with no extension throws. Callers reject null
        /// or empty names first.
        /// </summary>
        private TargetImageFormat GetTargetImageFormat(string fileName)
        {
            string imageFormat = Path.GetExtension(fileName);

            imageFormat = imageFormat.ToLower();
            if (imageFormat == ".bmp")
            {
                return TargetImageFormat.Bmp;
            }
            else if (imageFormat == ".gif")
            {
                return TargetImageFormat.Gif;
            }
            else if (imageFormat == ".jpg")
            {
                return TargetImageFormat.Jpg;
            }
            else if (imageFormat == ".png")
            {
                return TargetImageFormat.Png;
            }
            else if (imageFormat == ".tif" || imageFormat == ".tiff")
            {
                return TargetImageFormat.Tif;
            }
            else if (imageFormat == ".emf")
            {
                return TargetImageFormat.Emf;
            }
            else if (imageFormat == ".svg")
            {
                return TargetImageFormat.Svg;
            }
            else if (imageFormat == ".wmf")
            {
                return TargetImageFormat.Wmf;
            }
            else
            {
                throw new System.Exception("Could not deduce target image format from file name.\r\nSupported formats are (.bmp, .gif, .jpg, .png, .tif/.tiff, .emf, .wmf and .svg).");
            }
        }
        /// <summary>
        /// <item> Writes the current chart image to file specified with fileName.</item>
        /// <item> Image format is deduced from the file extension.</item>
        /// <item> Works synchronously, i.e. this method will only return when the image has been fully 
        /// written to the file.</item>
        /// <item> For better results, disable axis auto scroll when calling this method.</item>
        /// </summary>
        /// <param name="fileName">File name with extension.</param>
        /// <param name="antialiasOptions">Additional parameters to improve visibility.</param>
        /// <param name="width">Output image width.</param>
        /// <param name="height">Output image height.</param>
        /// <param name="AllowScreenCoordinateChanges">Optional, Default setting is true. Affects the Emf, Wmf and Svg files creating. If value is false, and the exported image 
        /// size is different from the screen, texts will not be stretched or squeezed if avaliable. </param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Export at a given size: the chart is re-rendered at width x height, saved, and the
            // view is then restored. Null or empty names and non-positive sizes return false
            // before any state changes.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            if (0 >= width || 0 >= height)
            {
                return false;
            }
            if (IsValidAndRunning() == false)
            {
                return false;
            }

            int actualCurrentWidth = m_renderWidth;
            int actualCurrentHeight = m_renderHeight;


            // No need to do anything tricky if width and height are the same as the ones in the current rendering engine device.
            // Call standard save and return the result.

            if (actualCurrentWidth == width && actualCurrentHeight == height)
            {
                // At the current render size no re-render is needed; the plain overload saves the
                // current frame.
                return SaveToFile(fileName, antialiasOptions);
            }
            else if (!ValidateExportType(GetTargetImageFormat(fileName)))
            {
                // For SVG this may show a prompt, and Cancel aborts here. An unrecognized
                // extension throws from GetTargetImageFormat in this overload.
                return false;
            }

            // Remember old margins
            Padding oldMargins;
            bool triggerSaveToFile;
            ChartUpdateTypes oldUpdateType;
            bool restoreTimer;

            // The counter is raised only around the state setup; RefreshForDocuments later puts
            // the margins back.
            m_suppressRefreshMargins++;
            oldMargins = RestorePropertiesForDocuments(width, height, actualCurrentWidth, actualCurrentHeight, AllowScreenCoordinateChanges, fileName, GetTargetImageFormat(fileName), out triggerSaveToFile, out oldUpdateType, out restoreTimer);
            m_suppressRefreshMargins--;
            
            m_isSaved = false;
            m_fileName = fileName;
            m_antiAliasOpts = antialiasOptions;

            // The map's draw optimization is turned off for the export frame and must be restored
            // on the path that finishes the export.
            var prevDrawOpt = m_viewXY.m_map.m_drawOptimization;            
            m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

            
            // Subscribed before the resize, so the first frame rendered at export size runs the
            // handler.
            SwapChainFrameDone += ContinueSaveToFile_Secondary;
            m_rd.ResizeBuffersForExport(width, height);
            OnResizeUpdateView(width, height, false);

            // Waits only 1 ms. If the frame is already done, the export finishes here
            // synchronously; otherwise it is left pending.
            bool finished = m_evtFinishedWithSaveToFile.WaitOne(1);
            if (finished)
            {
                // Raster formats are saved from the frame now at export size. For vector formats
                // the render already wrote the file, and EMF still needs its header patched.
                if (triggerSaveToFile == false)
                    m_isSaved = SaveToFile(fileName, antialiasOptions);
                else if (m_gdiExportType == ETargetExportType.ET_EMF)
                    PostProcessEmf(fileName);

                // The draw optimization must be restored before RefreshForDocuments re-renders at
                // the original size.
                m_viewXY.m_map.m_drawOptimization = prevDrawOpt;

                RefreshForDocuments(actualCurrentWidth, actualCurrentHeight, oldMargins, oldUpdateType, restoreTimer);
                return m_isSaved && File.Exists(fileName);
            }
            // The export is still pending; everything RefreshForDocuments needs is kept in
            // m_puppetThreadOwer, and the call returns false.
            m_puppetThreadOwer = new puppetOwner()
            {
                m_oldMapDrawOptiomization = prevDrawOpt,
                m_actualCurrentWidth = actualCurrentWidth,
                m_actualCurrentHeight = actualCurrentHeight,
                m_oldMargins = oldMargins,
                m_oldUpdateType = oldUpdateType,
                m_restoreTimer = restoreTimer,
                m_bIsSaveToFile = true,
                m_bTriggerSaveToFile = triggerSaveToFile,
                m_defaultFileName = fileName,
                m_antialiasOpts = antialiasOptions,

            };
            return false;


        }
        //---------------------------------------------------------------------------------------------------------
        /// <summary>
        /// <item>Saves displayed chart image to the targeted file.</item>
        /// <item>Image format is deduced from the file extension.</item>
        /// <item>Works synchronously, i.e. this method will only return when the image has been fully 
        /// written to the file.</item>
        /// <item>For better results, disable axis auto scroll when calling this method.</item>
        /// </summary>
        /// <param name="fileName">File name with extension.</param>
        /// <param name="antialiasOptions">Additional parameters to improve visibility.</param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions)
        {
            // Saves the frame at the current size. Every path after
            // SetGlobalChartUpdateAndResetStopper restores the update type: explicitly on early
            // returns, and through finally inside the try.
            if (IsValidAndRunning() == false)
            {
                return false;
            }
            if (fileName == null || fileName.Length == 0)
            {
                return false;
            }

            ChartUpdateTypes updateType = ChartUpdateTypes.Sync;
            SetGlobalChartUpdateAndResetStopper(out updateType);
            TargetImageFormat targetImageFormat = TargetImageFormat.Bmp;
            try
            {
                targetImageFormat = GetTargetImageFormat(fileName);
            }
            catch (Exception err)
            {
                // GetTargetImageFormat throws on unknown extensions; here that becomes a warning
                // message and false instead of an exception.
                SetGlobalChartUpdate(updateType);
                SetMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this, err.Message, err.StackTrace, true, err);

                return false;
            }

            // Check for unsupported saving options
            if (m_chartType != ActiveView.ViewXY
                && m_chartType != ActiveView.ViewSmith
                && m_chartType != ActiveView.ViewPolar)
            {
                // EMF, WMF and SVG are produced only for XY, Smith and Polar views; 3D and pie
                // views are refused here.
                if (targetImageFormat == TargetImageFormat.Emf
                    || targetImageFormat == TargetImageFormat.Wmf
                    || targetImageFormat == TargetImageFormat.Svg)
                {
                    SetGlobalChartUpdate(updateType);
                    _SaveToFile_print_SaveToFileFailed();
                    return false;
                }
            }

            try
            {
                if (m_rd != null)
                {
                    // Setting renderting state
                    if (!m_rd.IsRunning())
                    {
                        // One restart of the engine is attempted; if it is still not running, the
                        // save gives up.
                        m_reInitiateEngine = true;
                        ReInitiateEngine();
                        SetMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this,
                            "Had to reinitiate the renderding engine because it stopped rendering unexpectedly.", new StackTrace().ToString(), false, null);

                        if (!m_rd.IsRunning())
                        {
                            SetMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this,
                            "Unable to complete the Save to file operation because the rendering engine stopped working unexpectedly.\r\nPlease contact the support team about this error.", new StackTrace().ToString(), false, null);

                            return false;
                        }
                    }

                    // BMP, PNG and JPG go through SaveFileUsingWpfEncoder, while TIF and GIF go
                    // through SaveToStream into a new file.
                    if (targetImageFormat == TargetImageFormat.Bmp
                        || targetImageFormat == TargetImageFormat.Png
                        || targetImageFormat == TargetImageFormat.Jpg)
                    {
                        return SaveFileUsingWpfEncoder(fileName, antialiasOptions);
                    }
                    else if (targetImageFormat == TargetImageFormat.Tif
                        || targetImageFormat == TargetImageFormat.Gif)
                    {
                        bool bResult = false;

                        using (Stream stream = File.Create(fileName))
                        {
                            if (stream == null)
                            {
                                return false;
                            }
                            bResult = SaveToStream(stream, targetImageFormat, antialiasOptions);
                        }

                        return bResult;
                    }
                    else if (targetImageFormat == TargetImageFormat.Emf)
                    {
                        // Any existing file is removed first, so an old file is not left in place
                        // when the re-render writes to this name.
                        ChartTools.TryDeleteFile(fileName);
                        ReRenderToGdiImage(ETargetExportType.ET_EMF, fileName);
                        PostProcessEmf(fileName);

                        // Returns true once the re-render was requested; the file itself is not
                        // checked here.
                        return true;
                    }
                    else if (targetImageFormat == TargetImageFormat.Wmf)
                    {
                        ChartTools.TryDeleteFile(fileName);
                        ReRenderToGdiImage(ETargetExportType.ET_WMF, fileName);

                        return true;
                    }
                    else if (targetImageFormat == TargetImageFormat.Svg)
                    {
                        // Check for any errors after a manual rendering
                        if ((false == m_isBlocked) && (false == ValidateExportType(TargetImageFormat.Svg))) return false;

                        // The SVG prompt is skipped while m_isBlocked, so a save made from an
                        // export handler does not ask again.
                        ChartTools.TryDeleteFile(fileName);
                        ReRenderToGdiImage(ETargetExportType.ET_SVG, fileName);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                SetMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this, "Exception occurred: " + e.Message, e.StackTrace, true, e);
            }
            finally
            {
                SetGlobalChartUpdate(updateType);
            }

            return false;
        }

        private void _SaveToFile_print_SaveToFileFailed()
        {
            SetMessage(MessageSeverity.RecoverableError, MessageType.InvalidSaveFileFormat, this, "This Document Format is not supportet for XY, Polar or Smith Viewports!", "", true, null);
        }
        /// <summary>
        /// Puts an EMF file on the clipboard and then deletes it; the header is patched first.
        /// </summary>
        private bool CopyEmfToClipboard(string fileName)
        {
            PostProcessEmf(fileName);

            // Image.FromFile keeps the file open until the image is disposed, so disposing it must
            // come before the delete.
            Metafile metafile = Image.FromFile(fileName) as Metafile;
            if (metafile == null)
                return false;

            // The control's window handle is passed as the clipboard owner, so the control must
            // have a handle.
            MetafileHelper.PutEnhMetafileOnClipboard(base.Handle, metafile);
            metafile.Dispose();
            metafile = null;

            ChartTools.TryDeleteFile(fileName);
            return true;
        }
        /// <summary>
        /// Rewrites the bounds and frame of the EMF header to match the rendered size.
        /// </summary>
        /// <param name="bytes"></param>
        private void FixEmfHeader(ref byte[] bytes)
        {
            // Rewrites the bounds and frame rectangles of an EMF header in place so they match the
            // current render size. The bounds start at offset 8, right after the record type and
            // size. They hold left and top as 0, then m_renderWidth and m_renderHeight as
            // little-endian 32-bit pixel values.
            if (bytes.Length < 40) return;


            int i = 8; // Skip the record type and size

            // Bounds left and top
            bytes[i++] = 0x00;
            bytes[i++] = 0x00;
            bytes[i++] = 0x00;
            bytes[i++] = 0x00;
            bytes[i++] = 0x00;
            bytes[i++] = 0x00;
            bytes[i++] = 0x00;
            bytes[i++] = 0x00;

            // Bounds right
            bytes[i++] = (byte)((m_renderWidth >> 0) & 0xFF);
            // Each value is written low byte first, the same byte order GetInt32LE reads.
            bytes[i++] = (byte)((m_renderWidth >> (1 << 3)) & 0xFF);
            bytes[i++] = (byte)((m_renderWidth >> (2 << 3)) & 0xFF);
            bytes[i++] = (byte)((m_renderWidth >> (3 << 3)) & 0xFF);

            // Bounds bottom
            bytes[i++] = (byte)((m_renderHeight >> (0 << 3)) & 0xFF);
            bytes[i++] = (byte)((m_renderHeight >> (1 << 3)) & 0xFF);
            bytes[i++] = (byte)((m_renderHeight >> (2 << 3)) & 0xFF);
            bytes[i++] = (byte)((m_renderHeight >> (3 << 3)) & 0xFF);


            //-----------------------------------------------------------------
            // Frame - the same area as bounds, but in 0.01 millimeter units instead of pixels

            float deviceWidth = GetInt32LE(bytes, 72);
            float deviceHeight = GetInt32LE(bytes, 76);
            float millimetersWidth = GetInt32LE(bytes, 80);
            float millimetersHeight = GetInt32LE(bytes, 84);

            // The frame rectangle follows the bounds at offset 24 and is in 0.01 mm units. It is
            // derived from the header's reference device size in pixels (offsets 72, 76) and in
            // millimeters (offsets 80, 84). Example: width 800, device 1920 px over 508 mm gives
            // 800 * 508 / 1920 * 100 = 21166.67, truncated to 21166.
            int frameWidth = (int)(m_renderWidth * millimetersWidth / deviceWidth * 100f);
            int frameHeight = (int)(m_renderHeight * millimetersHeight / deviceHeight * 100f);


            // Frame left
            bytes[i++] = (byte)((0 >> 0) & 0xFF);
            bytes[i++] = (byte)((0 >> (1 << 3)) & 0xFF);
            bytes[i++] = (byte)((0 >> (2 << 3)) & 0xFF);
            bytes[i++] = (byte)((0 >> (3 << 3)) & 0xFF);

            // Frame top
            bytes[i++] = (byte)((0 >> (0 << 3)) & 0xFF);
            bytes[i++] = (byte)((0 >> (1 << 3)) & 0xFF);
            bytes[i++] = (byte)((0 >> (2 << 3)) & 0xFF);
            bytes[i++] = (byte)((0 >> (3 << 3)) & 0xFF);


            // Frame right
            bytes[i++] = (byte)((frameWidth >> (0 << 3)) & 0xFF);
            bytes[i++] = (byte)((frameWidth >> (1 << 3)) & 0xFF);
            bytes[i++] = (byte)((frameWidth >> (2 << 3)) & 0xFF);
            bytes[i++] = (byte)((frameWidth >> (3 << 3)) & 0xFF);

            // Frame bottom
            bytes[i++] = (byte)((frameHeight >> (0 << 3)) & 0xFF);
            bytes[i++] = (byte)((frameHeight >> (1 << 3)) & 0xFF);
            bytes[i++] = (byte)((frameHeight >> (2 << 3)) & 0xFF);
            bytes[i++] = (byte)((frameHeight >> (3 << 3)) & 0xFF);
        }

        /// <summary>
        /// Patches the EMF header of a file on disk. The whole file is read, FixEmfHeader changes
        /// only header bytes, and the same number of bytes is written back, so the file length does
        /// not change. Any I/O error is swallowed and the file is left as it was.
        /// </summary>
        private void PostProcessEmf(string fileName)
        {
            try
            {
                long fileLength = 0;
                byte[] bytes = null;

                using (FileStream stream = File.OpenRead(fileName))
                {
                    fileLength = stream.Length;
                    bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, (int)fileLength);
                }

                FixEmfHeader(ref bytes);

                // File.OpenWrite does not truncate, which is acceptable here only because the
                // rewritten content has exactly the original length.
                using (FileStream stream = File.OpenWrite(fileName))
                {
                    stream.Write(bytes, 0, (int)fileLength);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Assembles a little-endian 32-bit value from four bytes starting at startValue. Example:
        /// 0x20, 0x03, 0x00, 0x00 gives 0x0320 = 800.
        /// </summary>
        private int GetInt32LE(byte[] bytes, int startValue)
        {
            return (bytes[startValue + 0] << (0 << 3)) + (bytes[startValue + 1] << (1 << 3)) + (bytes[startValue + 2] << (2 << 3)) + (bytes[startValue + 3] << (3 << 3));
        }
        /// <summary>
        /// Restores the update type captured at the start of an export and restarts the stopwatch
        /// used by FrameRateLimiter.
        /// </summary>
        private void SetGlobalChartUpdate(ChartUpdateTypes updateType)
        {
            if ((object)m_renderOptions != null)
            {
                m_renderOptions.UpdateType = updateType;
            }

            if((object)m_stopper != null)
            {
                m_stopper.Restart();
            }
        }


        /// <summary>
        /// Saves the current chart look to the stream using the given emageformat.
        /// Works synchronously, i.e. this method will only return when the image has been fully written to the stream.
        /// For better results, disable axis auto scroll when calling this method.
        /// </summary>
        /// <param name="stream">Destination stream.</param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToStream(Stream stream)
        {
            return SaveToStream(stream, TargetImageFormat.Bmp, null);
        }
        /// <summary>
        /// Saves the current chart look to the stream using the given emageformat.
        /// Works synchronously, i.e. this method will only return when the image has been fully written to the stream.
        /// For better results, disable axis auto scroll when calling this method.
        /// </summary>
        /// <param name="stream">Destination stream.</param>
        /// <param name="format">Target image format.</param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format)
        {
            return SaveToStream(stream, format, null);
        }
        /// <summary>
        /// Saves the current chart look to the stream using the given emageformat.
        /// Works synchronously, i.e. this method will only return when the image has been fully written to the stream.
        /// For better results, disable axis auto scroll when calling this method.
        /// </summary>
        /// <param name="stream">Destination stream.</param>
        /// <param name="format">Target image format.</param>
        /// <param name="antialiasOptions">Additional parameters to improve visibility.</param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {

            // Validate stream	
            if(IsValidAndRunning() == false || stream == null)
                return false;

            ChartUpdateTypes updateType;

            // From here on each exit must hand updateType back to SetGlobalChartUpdate.
            SetGlobalChartUpdateAndResetStopper(out updateType);

            if (m_rd != null)
            {
                // Setting renderting state
                if (!m_rd.IsRunning())
                {
                    m_reInitiateEngine = true;
                    ReInitiateEngine();
                    SetMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this,
                        "Had to reinitiate the renderding engine because it stopped rendering unexpectedly.", new StackTrace().ToString(), false, null);

                    if (!m_rd.IsRunning())
                    {
                        SetMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this,
                        "Unable to complete the Save to stream operation because the rendering engine stopped working unexpectedly.\r\nPlease contact the support team about this error.", new StackTrace().ToString(), false, null);

                        return false;
                    }
                }
                if (format == TargetImageFormat.Bmp
                    || format == TargetImageFormat.Gif
                    || format == TargetImageFormat.Tif
                    || format == TargetImageFormat.Png
                    || format == TargetImageFormat.Jpg)
                {
                    Bitmap bitmap = null;
                    RenderTargetPrimary renderTargetPrimary = null;

                    // The options are copied into a new object, so the caller's instance is not
                    // the one handed to the render device.
                    BitmapAntialiasOptions antiAliaser = null;
                    if (antialiasOptions != null)
                    {
                        antiAliaser = new BitmapAntialiasOptions()
                        {
                            ActualPixelWeight = antialiasOptions.ActualPixelWeight,
                            BlurRadius = antialiasOptions.BlurRadius,
                            ResolutionDivider = antialiasOptions.ResolutionDivider
                        };
                    }

                    renderTargetPrimary = m_rd.RenderTargetPreviousFrame(antiAliaser);
                    if (renderTargetPrimary != null)
                    {
                        bitmap = RenderTargetConverter.GetBitmap(renderTargetPrimary);
                        if(bitmap != null)
                        {
                            // The encoder works on a copy, which lets the converter's bitmap be
                            // disposed at once.
                            Bitmap copyBitmap = new Bitmap(bitmap);
                            bitmap.Dispose();
                            try
                            {
                                ImageFormat imageFormat = ImageFormat.Bmp;
                                if (format == TargetImageFormat.Gif)
                                {
                                    imageFormat = ImageFormat.Gif;
                                }
                                else if (format == TargetImageFormat.Jpg)
                                {
                                    imageFormat = ImageFormat.Jpeg;
                                }
                                else if (format == TargetImageFormat.Png)
                                {
                                    imageFormat = ImageFormat.Png;
                                }
                                else if (format == TargetImageFormat.Tif)
                                {
                                    imageFormat = ImageFormat.Tiff;
                                }
                                
                                // The stream must be seekable and writable; any earlier contents
                                // are discarded rather than appended to.
                                stream.Position = 0;
                                stream.SetLength(0); // flag overwrite to avoid data left in stream

								copyBitmap.Save(stream, imageFormat);

                                copyBitmap.Dispose();

                                return true;
                            }
                            catch (Exception)
                            {
                                if ((object)copyBitmap != null)
                                {
                                    copyBitmap.Dispose();
                                }
                                return false;
                            }
                            finally
                            {
                                SetGlobalChartUpdate(updateType);
                            }
                        }

                        return false;
                    }
                    else
                    {
                        SetGlobalChartUpdate(updateType);
                        return false;
                    }
                }
                else if(format == TargetImageFormat.Emf
                    || format == TargetImageFormat.Svg
                    || format == TargetImageFormat.Wmf)
                {
                    // Vector output is produced only for XY, Smith and Polar views, through a
                    // temporary file that is copied into the stream.
                    if (m_chartType == ActiveView.ViewXY || m_chartType == ActiveView.ViewSmith
                        || m_chartType == ActiveView.ViewPolar)
                    {
                        string tempFileName = Path.GetTempFileName();

                        if (format == TargetImageFormat.Emf)
                        {
                            ReRenderToGdiImage(ETargetExportType.ET_EMF, tempFileName);
                            PostProcessEmf(tempFileName);
                        }
                        else if(format == TargetImageFormat.Svg)
                        {

                            // Check for any errors after a manual rendering
                            if ((false == m_isBlocked) && (false == ValidateExportType(format)))
                            {
                                SetGlobalChartUpdate(updateType);

                                return false;
                            }

                            ReRenderToGdiImage(ETargetExportType.ET_SVG, tempFileName);
                        }
                        else if (format == TargetImageFormat.Wmf)
                        {
                            ReRenderToGdiImage(ETargetExportType.ET_WMF, tempFileName);
                        }


                        // The whole temporary file is read into memory and written to the
                        // destination, whose length is set to the file length first; the temporary
                        // file is then deleted.
                        FileStream fileStream = File.OpenRead(tempFileName);
                        if (fileStream != null)
                        {
                            long fileLength = fileStream.Length;
                            byte[] bytes = new byte[fileLength];
                            fileStream.Read(bytes, 0, (int)fileLength);
                            stream.SetLength(fileLength);
                            stream.Write(bytes, 0, (int)fileLength);
                            fileStream.Dispose();
                            ChartTools.TryDeleteFile(tempFileName);

                            SetGlobalChartUpdate(updateType);

                            return true;
                        }
                    }
                    else
                    {
                        SetGlobalChartUpdate(updateType);
                        _SaveToFile_print_SaveToFileFailed();
                    }
                    SetGlobalChartUpdate(updateType);
                    return false;
                }
            }

            SetGlobalChartUpdate(updateType);
            return false;
        }
        /// <summary>
        /// <item>Saves the current chart look to the stream in bitmap format.</item>
        /// <item>Works synchronously, i.e. this method will only return when the image has been fully 
        /// written to the stream.</item>
        /// <item>For better results, disable axis auto scroll when calling this method.</item>
        /// </summary>
        /// <param name="stream">Destination stream.</param>
        /// <param name="width">Output image width.</param>
        /// <param name="height">Output image height.</param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToStream(Stream stream, int width, int height)
        {
            return SaveToStream(stream, TargetImageFormat.Bmp, null, width, height, true);
        }
        /// <summary>
        /// <item>Saves the current chart look to the stream in Format format.</item>
        /// <item>Works synchronously, i.e. this method will only return when the image has been fully 
        /// written to the stream.</item>
        /// <item>For better results, disable axis auto scroll when calling this method.</item>
        /// </summary>
        /// <param name="stream">Destination stream.</param>
        /// <param name="format">Target image format.</param>
        /// <param name="width">Output image width.</param>
        /// <param name="height">Output image height.</param>
        /// <param name="AllowScreenCoordinateChanges">Optional, Default setting is true. Affects the Emf, Wmf and Svg files creating. If value is false, and the exported image 
        /// size is different from the screen, texts will not be stretched or squeezed if avaliable. </param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            return SaveToStream(stream, format, null, width, height, AllowScreenCoordinateChanges);
        }
        /// <summary>
        /// <item>Saves the current chart look to the stream in Format format.</item>
        /// <item>Works synchronously, i.e. this method will only return when the image has been fully 
        /// written to the stream.</item>
        /// <item>For better results, disable axis auto scroll when calling this method.</item>
        /// </summary>
        /// <param name="stream">Destination stream.</param>
        /// <param name="format">Target image format.</param>
        /// <param name="antialiasOptions">Additional parameters to improve visibility.</param>
        /// <param name="width">Output image width.</param>
        /// <param name="height">Output image height.</param>
        /// <param name="AllowScreenCoordinateChanges">Optional, Default setting is true. Affects the Emf, Wmf and Svg files creating. If value is false, and the exported image 
        /// size is different from the screen, texts will not be stretched or squeezed if avaliable. </param>
        /// <returns>True in case of success. Also check the caption of the returning boolean value.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Validate stream	
            if (stream == null)
                return false;
            else if (0 >= width || 0 >= height)
                return false;
            else if (ValidateExportType(format) == false)
                return false;
            else if (IsValidAndRunning() == false)
                return false;

            // Sized stream export. Unlike the file overload it waits up to 10 s for the export
            // frame and always restores the view before returning.
            int actualCurrentWidth = m_renderWidth;
            int actualCurrentHeight = m_renderHeight;

            // No need to do anything tricky if width and height are the same as the ones in the current rendering engine device.
            // Call standard save and return the result.
            if (actualCurrentWidth == width && actualCurrentHeight == height)
            {
                return SaveToStream(stream, format, antialiasOptions);
            }

            // Remember old margins
            bool triggerSaveToFile;
            ChartUpdateTypes oldUpdateType;
            // Captured before RestorePropertiesForDocuments forces Sync, and used when restoring.
            ChartUpdateTypes chartCurrUpdateType = m_renderOptions.UpdateType;
            bool restoreTimer;
            
            m_suppressRefreshMargins++;
            Padding oldMargins = RestorePropertiesForDocuments(width, height, actualCurrentWidth, actualCurrentHeight, AllowScreenCoordinateChanges, null, format, out triggerSaveToFile, out oldUpdateType, out restoreTimer);
            m_suppressRefreshMargins--;
            
            m_isSaved = false;
                        
            m_stream = stream;
            m_format = format;
            m_antiAliasOpts = antialiasOptions;

            // The update type from before the export is put back before the export frame is
            // rendered.
            if (ChartTools.IsNotNull(m_renderOptions))
                m_renderOptions.UpdateType = oldUpdateType;

            var prevDrawOpt = m_viewXY.m_map.m_drawOptimization;
            m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;
            SwapChainFrameDone += ContinueSave_Secondary;

            // The resize and view update happen inside m_renderingLock, as one step with respect
            // to other holders of the lock.
            lock(m_renderingLock)
            {
                m_rd.ResizeBuffersForExport(width, height);
                OnResizeUpdateView(width,height, false);
            }

            // After a 10 s timeout the view is restored anyway, and the result is m_isSaved, which
            // stays false unless the handler ran.
            m_evtFinishedWithSaveToFile.WaitOne(10000);

            m_viewXY.m_map.m_drawOptimization = prevDrawOpt;
            
            RefreshForDocuments(actualCurrentWidth, actualCurrentHeight, oldMargins, chartCurrUpdateType, restoreTimer);

            return m_isSaved;
        }
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Returns the chart image as a byte array.
        /// This method can also be used to access the render device's back buffer.
        /// Works synchronously, i.e. this method will only return when the image has been fully 
        /// gathered into the byte array.
        /// For better results, disable axis auto scroll when calling this method.
        /// </summary>
        /// <param name="width">Actual image width.</param>
        /// <param name="height">Actual image height.</param>
        /// <param name="format">Actual image pixel format.</param>
        /// <returns></returns>
        public byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
        {
            // When the chart is not running, returns null with width and height set to -1 and
            // PixelFormat.None.
            if (IsValidAndRunning() == true && m_rd != null)
            {
                PixelFormat imageFormat;
                byte[] returnValue = m_rd.RenderTargetPreviousFrame(out width, out height, out imageFormat);
                format = imageFormat;
                return returnValue;
            }
            format = PixelFormat.None;
            width = -1;
            height = -1;
            return null;
        }
        
        
        /// <summary>
        /// Only SVG can be refused. The prompt appears only when m_bAskObscureUnsupportedSvg is set
        /// and m_isBlocked is false. Yes hides unsupported features, No renders them, and Cancel or
        /// closing the box returns false.
        /// </summary>
        private bool ValidateExportType(TargetImageFormat imageFormat)
        {
            if (imageFormat == TargetImageFormat.Svg)
            {
                if (m_bAskObscureUnsupportedSvg 
                    && false == m_isBlocked)
                {
                    DialogResult result = MessageBox.Show("Some of the features of LightningChart are not supported in SVG.\r\nWould you like to obscure them from rendering?\r\n\r\nThe premium version does not have the obscuring feature.", "Warning", MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Yes)
                    {
                        m_bRenderUnsupportedSvgFeatures = false;
                    }
                    else if (result == DialogResult.No)
                    {
                        m_bRenderUnsupportedSvgFeatures = true;
                    }
                    else
                    {
                        m_bRenderUnsupportedSvgFeatures = false;
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Copies the current chart look to the clipboard in EMF format.
        /// </summary>
        public void CopyToClipboardAsEmf()
        {
            CopyToClipboard(ClipboardImageFormat.Emf);
        }
        /// <summary>
        /// Copies the current chart look to the clipboard in bitmap format.
        /// The image is copied asynchronously, i.e. the actual image data may become available later in the 
        /// clipboard once the render thread has had a chance to handle the request.
        /// </summary>
        /// <returns>True if the copy process was initiated successfully. Also check the caption of the returning boolean value.</returns>
        public bool CopyToClipboard()
        {
            return CopyToClipboard(ClipboardImageFormat.Bmp, null);
        }
        /// <summary>
        /// Copies the current chart look to the clipboard in bitmap format.
        /// The image is copied asynchronously, i.e. the actual image data may become available later in the 
        /// clipboard once the render thread has had a chance to handle the request.
        /// </summary>
        /// <param name="width">Output image width.</param>
        /// <param name="height">Output image height.</param>
        /// <returns>True if the copy process was initiated successfully. Also check the caption of the returning boolean value.</returns>
        public bool CopyToClipboard(int width, int height)
        {
            return CopyToClipboard(ClipboardImageFormat.Bmp, width, height, true);
        }
        /// <summary>
        /// Copies the current chart look to the clipboard in the given image format.
        /// If emf is used, the paste operation must be executed using some unmanaged code, because the emf 
        /// image will be an instance of MetafileClass and not Metafile in this case.
        /// Because of this, the formats that result with emf image type are only meant to be used with
        /// some unmanaged code. If you are not able to produce such code, then it is better to pick one 
        /// of the other formats.
        /// The image is copied asynchronously, i.e. the actual image data may become available later in the 
        /// clipboard once the render thread has had a chance to handle the request (except for the emf format).
        /// </summary>
        /// <param name="imageFormat">Clipboard image format.</param>
        /// <returns>True if the copy process was initiated successfully. Also check the caption of the returning boolean value.</returns>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat)
        {
            return CopyToClipboard(imageFormat, null);
        }
        /// <summary>
        /// Copies the current chart look to the clipboard in the given image format.
        /// The image is copied asynchronously, i.e. the actual image data may become available later in the 
        /// clipboard once the render thread has had a chance to handle the request.
        /// </summary>
        /// <param name="imageFormat">Clipboard image format.</param>
        /// <param name="width">Output image width.</param>
        /// <param name="height">Output image height.</param>
        /// <param name="AllowScreenCoordinateChanges">Optional, Default setting is true. Affects the Emf, Wmf and Svg files creating. If value is false, and the exported image 
        /// size is different from the screen, texts will not be stretched or squeezed if avaliable. </param>
        /// <returns>True if the copy process was initiated successfully. Also check the caption of the returning boolean value.</returns>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            return CopyToClipboard(imageFormat, null, width, height, AllowScreenCoordinateChanges);
        }
        /// <summary>
        /// Copies the current chart look to the clipboard in the given image format.
        /// The image is copied asynchronously, i.e. the actual image data may become available later in the 
        /// clipboard once the render thread has had a chance to handle the request.
        /// </summary>
        /// <param name="format">Clipboard image format.</param>
        /// <param name="antialiasOptions">Additional parameters to improve visibility.</param>
        /// <returns>True if the copy process was initiated successfully. Also check the caption of the returning boolean value.</returns>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {
            // For the raster formats the image goes through a memory stream; the update type is
            // handled inside SaveToStream.
            if (IsValidAndRunning() == false)
                return false;

            System.IO.Stream dataStream = new MemoryStream();
            TargetImageFormat imageFormat = TargetImageFormat.Bmp;
            if (format == ClipboardImageFormat.Bmp
                || format == ClipboardImageFormat.Gif
                || format == ClipboardImageFormat.Jpg
                || format == ClipboardImageFormat.Png
                || format == ClipboardImageFormat.Tif)
            {
                if (format == ClipboardImageFormat.Bmp)
                {
                    imageFormat = TargetImageFormat.Bmp;
                }
                else if (format == ClipboardImageFormat.Gif)
                {
                    imageFormat = TargetImageFormat.Gif;
                }
                else if (format == ClipboardImageFormat.Jpg)
                {
                    imageFormat = TargetImageFormat.Jpg;
                }
                else if (format == ClipboardImageFormat.Png)
                {
                    imageFormat = TargetImageFormat.Png;
                }
                else if (format == ClipboardImageFormat.Tif)
                {
                    imageFormat = TargetImageFormat.Tif;
                }

                if (false == SaveToStream(dataStream, imageFormat, antialiasOptions))
                {
                    return false;
                }

                // Image.FromStream reads from dataStream, so the stream is closed only after
                // SetImage.
                System.Windows.Forms.Clipboard.SetImage(Image.FromStream(dataStream));
                dataStream.Close();
                return true;
            }
            else if (format == ClipboardImageFormat.Emf)
            {
                // EMF copying is limited to XY, Polar and Smith views; other views throw
                // ChartException instead of returning false.
                if (m_chartType == ActiveView.ViewXY || m_chartType == ActiveView.ViewPolar
                    || m_chartType == ActiveView.ViewSmith)
                {
                    ChartUpdateTypes oldUpdateType;
                    // setup temporary settings
                    SetGlobalChartUpdateAndResetStopper(out oldUpdateType);

                    var tempName = Path.GetTempFileName();
                    ReRenderToGdiImage(ETargetExportType.ET_EMF, tempName);
                    var retVal = CopyEmfToClipboard(tempName);

                    // restore modified attributes
                    SetGlobalChartUpdate(oldUpdateType);

                    return retVal;
                }
                else
                {
                    throw new ChartException(this, MessageType.CopyToClipboardFailed,
                        "This Clipboard Format is not supportet for 3D Viewports!", true);
                }
            }

            // Any other clipboard format returns false without copying.
            return false;
        }
        /// <summary>
        /// Copies the current chart look to the clipboard in the given image format.
        /// The image is copied asynchronously, i.e. the actual image data may become available later in the 
        /// clipboard once the render thread has had a chance to handle the request.
        /// </summary>
        /// <param name="format">Clipboard image format.</param>
        /// <param name="antialiasOptions">Additional parameters to improve visibility.</param>
        /// <param name="width">Output image width.</param>
        /// <param name="height">Output image height.</param>
        /// <param name="AllowScreenCoordinateChanges">Optional, Default setting is true. Affects the Emf, Wmf and Svg files creating. If value is false, and the exported image 
        /// size is different from the screen, texts will not be stretched or squeezed if avaliable. </param>
        /// <returns>True if the copy process was initiated successfully. Also check the caption of the returning boolean value.</returns>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Sized clipboard copy. It follows the same setup and restore steps as the sized file
            // export, and returns false when the frame is not done within 1 ms.
            if (0 >= width || 0 >= height)
                return false;
            else if (IsValidAndRunning() == false)
                return false;

            int actualCurrentWidth = m_renderWidth;
            int actualCurrentHeight = m_renderHeight;

            // No need to do anything tricky if width and height are the same as the ones in the current rendering engine device.
            // Call standard save and return the result.
            if (actualCurrentWidth == width && actualCurrentHeight == height)
            {
                return CopyToClipboard(format, antialiasOptions);
            }


            TargetImageFormat targetImageFormat = TargetImageFormat.Bmp;
            if (format == ClipboardImageFormat.Bmp)
            {
                targetImageFormat = TargetImageFormat.Bmp;
            }
            else if (format == ClipboardImageFormat.Gif)
            {
                targetImageFormat = TargetImageFormat.Gif;
            }
            else if (format == ClipboardImageFormat.Jpg)
            {
                targetImageFormat = TargetImageFormat.Jpg;
            }
            else if (format == ClipboardImageFormat.Png)
            {
                targetImageFormat = TargetImageFormat.Png;
            }
            else if (format == ClipboardImageFormat.Tif)
            {
                targetImageFormat = TargetImageFormat.Tif;
            }
            else if (format == ClipboardImageFormat.Emf)
            {
                targetImageFormat = TargetImageFormat.Emf;
            }

            bool triggerSaveToFile;
            ChartUpdateTypes oldUpdateType;
            bool restoreTimer;
                        
            // Remember old margins
            var oldMargins = RestorePropertiesForDocuments(width, height, actualCurrentWidth, actualCurrentHeight, AllowScreenCoordinateChanges, null, targetImageFormat, out triggerSaveToFile, out oldUpdateType, out restoreTimer);
            // For EMF this is the temporary file created because no file name was passed.
            var exportFileName = m_filenameForGdiRender;
            m_bTriggerGDIRender = triggerSaveToFile;
            m_isSaved = false;
            m_antiAliasOpts = antialiasOptions;
            m_exportType = format;
            
            var prevDrawOpt = m_viewXY.m_map.m_drawOptimization;
            m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;
            SwapChainFrameDone += ContinueCopy_Secondary;

            lock(m_renderingLock)
            {
                m_rd.ResizeBuffersForExport(width, height);
                OnResizeUpdateView(width, height, false);
            }
                        
            // The EMF copy runs right after the resize, before the wait for the export frame.
            if (format == ClipboardImageFormat.Emf)
            {
                CopyEmfToClipboard(exportFileName);
            }


            // Only a 1 ms wait; if the frame is not done, the restore data is kept in
            // m_puppetThreadOwer and false is returned.
            if (m_evtFinishedWithSaveToFile.WaitOne(1))
            {
                m_viewXY.m_map.m_drawOptimization = prevDrawOpt;
                RefreshForDocuments(actualCurrentWidth, actualCurrentHeight, oldMargins, oldUpdateType, restoreTimer);
                return m_isSaved;
            }

            m_puppetThreadOwer = new puppetOwner()
            {
                m_oldMapDrawOptiomization = prevDrawOpt,
                m_actualCurrentWidth = actualCurrentWidth,
                m_actualCurrentHeight = actualCurrentHeight,
                m_oldMargins = oldMargins,
                m_oldUpdateType = oldUpdateType,
                m_restoreTimer = restoreTimer,
                m_bIsSaveToFile = false,
                m_bTriggerSaveToFile = triggerSaveToFile,
                m_defaultFileName = null,
                m_antialiasOpts = antialiasOptions,
            };

            return false;
        }
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Updates the pixel alignment. Pixel alignment improves rendering quality by avoiding
        /// partial pixel colorization. This method should be called whenever the window resizes and relocates,
        /// because that causes the whole chart to shift the render screen borders in partial amount of pixels.
        /// </summary>
        public void UpdatePixelAlignment()
        {
            // The flag is set before the mouse-move event fires, so handling of that event sees it
            // set.
            m_bUpdatePixelAlignment = true;
            FireEventMouseMove(this, this, 0, null);
        }
        //---------------------------------------------------------------------------------------------------------
        private void ResetPixelAlignmentFlag()
        {
            m_bUpdatePixelAlignment = false;
        }
    }
}
