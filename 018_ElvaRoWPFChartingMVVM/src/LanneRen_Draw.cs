/*
 * Exports the chart as an image, either to a file, a stream, the clipboard or a raw byte array, at
 * the control's current size or at a requested width and height. The file also holds
 * pixel-alignment correction and keyboard routing. BMP, PNG, JPG, GIF and TIF images are captured
 * from m_rd as bitmaps. EMF, WMF and SVG are written by printHook to a file, using a temporary
 * file when the caller wants a stream or the clipboard. Every export switches the update type to
 * Sync through storeRenderOptionsAndStopRendering and hands the returned value back to
 * restoreRenderOptions. For a custom size, the caller prepares state with saveToAltDimensions and
 * subscribes an onLoad handler to TransformChanged. It then resizes with setVirtualSize and waits
 * on m_eventWaitForRenderToFinish, which the handler sets after saving. The fields below carry the
 * caller's arguments into those handlers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingEngine;
using BitmapAntialiasOptions = ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        // The save handlers' state.
        internal bool saveSucceeded;
        /// <summary>
        /// Target stream for onLoadSaveToStream. The custom-size SaveToStream sets it just before
        /// resizing, because an event handler takes no arguments.
        /// </summary>
        internal System.IO.Stream stream;
        /// <summary>
        /// Antialias settings that the onLoad handlers pass on to SaveToStream or CopyToClipboard.
        /// They are overwritten by each custom-size export.
        /// </summary>
        internal BitmapAntialiasOptions antialiasOptions;

        #region SaveToFile

        /// <summary>
        /// Prepares the chart to render at width x height and returns the active view's current
        /// margins, so the caller can hand them to RestoreAfterExport. bUseGDIRenderTarget comes
        /// back true only for SVG, EMF and WMF. bAllowFrameBufferCopyForVectorOutput comes back
        /// true only when the draw timer was running and got stopped here. updateType is the update
        /// type that was in force before this call forced Sync.
        /// </summary>
        private System.Windows.Thickness saveToAltDimensions(int width, int height, int windowWidth, int windowHeight,
                                                        bool AllowScreenCoordinateChanges, String filename,
                                                        TargetImageFormat format,
                                                        out bool bUseGDIRenderTarget,
                                                        out ChartUpdateTypes updateType, out bool bAllowFrameBufferCopyForVectorOutput)
        {
            // Clears the GDI settings first, so a raster export does not reuse the destination or
            // file name left by an earlier vector export.
            m_bUseGDI = false;
            m_bTriggerGDIRender = false;
            m_strDestinationGDIFilename = null;

            m_destinationGDI = Destination.Form;
            if (format == TargetImageFormat.Svg)
            {
                m_bUseGDI = true;
                m_bTriggerGDIRender = true;
                this.m_strDestinationGDIFilename = filename;

                // The stream and clipboard callers pass null, so a temporary file is created.
                // CopyToClipboard reads the name back from m_strDestinationGDIFilename, and
                // onLoadSaveToStream deletes that file.
                if (String.IsNullOrEmpty(filename))
                {
                    String newTempFile = System.IO.Path.GetTempFileName();
                    this.m_strDestinationGDIFilename = newTempFile;
                }
                m_destinationGDI = Destination.FileSVG;
            }
            else if (format == TargetImageFormat.Emf)
            {
                m_bUseGDI = true;
                m_bTriggerGDIRender = true;
                this.m_strDestinationGDIFilename = filename;
                if (String.IsNullOrEmpty(filename))
                {
                    String newTempFile = System.IO.Path.GetTempFileName();
                    this.m_strDestinationGDIFilename = newTempFile;
                }
                m_destinationGDI = Destination.FileEMF;
            }
            else if (format == TargetImageFormat.Wmf)
            {
                m_bUseGDI = true;
                m_bTriggerGDIRender = true;
                this.m_strDestinationGDIFilename = filename;

                if (String.IsNullOrEmpty(filename))
                {
                    String newTempFile = System.IO.Path.GetTempFileName();
                    this.m_strDestinationGDIFilename = newTempFile;
                }

                m_destinationGDI = Destination.FileWMF;
            }

            bUseGDIRenderTarget = this.m_bUseGDI;
            // Forces Sync updates and keeps the previous update type for the caller's restore
            // step.
            storeRenderOptionsAndStopRendering(out updateType);

            bAllowFrameBufferCopyForVectorOutput = false;
            this.m_bWaitingForRefresh = false;
            m_bWaitingForFrame = false;

            m_bExporting = true;

            // The timer is stopped so it cannot start a frame while the chart is being redrawn at
            // the export size.
            if (ChartTools.IsTimerEnabled(m_tDrawTimer))
            {
                bAllowFrameBufferCopyForVectorOutput = true;
                m_tDrawTimer.Stop();
            }

            // The event is created on first use and reset on later exports. Otherwise a Set left
            // over from an earlier export would release the next wait at once.
            if (this.m_eventWaitForRenderToFinish == null) this.m_eventWaitForRenderToFinish = new System.Threading.ManualResetEvent(false);
            else this.m_eventWaitForRenderToFinish.Reset();

            // Scales screen coordinates by the ratio of target size to window size. For example,
            // exporting 1600x600 from an 800x600 window gives (2, 1). When
            // AllowScreenCoordinateChanges is false the factor stays (1, 1).
            this.m_pointScaleFactor = AllowScreenCoordinateChanges ? new PointFloat(width / (float)windowWidth, height / (float)windowHeight) : new PointFloat(1f, 1f);

            System.Windows.Thickness threadMargins = new System.Windows.Thickness();

            ViewBase viewBase = null;

            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    viewBase = this.m_viewXY;
                    break;
                case ActiveView.ViewPolar:
                    viewBase = this.m_viewPolar;
                    break;
                case ActiveView.ViewSmith:
                    viewBase = this.m_viewSmith;
                    break;
                case ActiveView.View3D:
                    viewBase = this.m_view3D;
                    break;
                case ActiveView.ViewPie3D:
                    viewBase = this.m_viewPie3D;
                    break;
            }

            // When no view matches m_chartType, the returned Thickness stays at its default of all
            // zeros. The margins are reassigned while m_iBeginEndUpdateCount is raised by one and
            // then lowered again.
            if (viewBase != null)
            {
                threadMargins = viewBase.Margins;
                ++this.m_iBeginEndUpdateCount;
                viewBase.Margins = threadMargins;
                --this.m_iBeginEndUpdateCount;
            }

            // Copies each axis title's configured distance into its runtime value before the
            // resized render. A null axis list is treated as empty.
            if (m_chartType == ElvaRo.WPF.ChartingMVVM.ActiveView.ViewXY)
            {
                foreach (AxisY axisY in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    axisY.m_title.runtimeDistanceFromAxis = axisY.m_title.m_iDistanceFromAxis;
                }
                foreach (AxisX axisX in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    axisX.m_title.runtimeDistanceFromAxis = axisX.m_title.m_iDistanceFromAxis;
                }
            }
            // m_bCaptureImage stays set until one of the onLoad handlers clears it.
            this.m_bCaptureImage = true;
            this.InvalidateTitleLayout();
            this.ReleaseAssets(false);

            return threadMargins;
        }

        /// <summary>
        /// Returns the current update type in updateType, or Sync when there are no render options,
        /// and then forces Sync. Before switching it waits: m_iChartCheckIntervalMs for
        /// LimitedFrameRate, raised to at least m_iLicenseProblemFrameInterval when license status
        /// is 1 and render state is 2. For example, an interval of 20 with a license interval of
        /// 100 waits 100. Every caller must later pass updateType to restoreRenderOptions.
        /// </summary>
        private void storeRenderOptionsAndStopRendering(out ChartUpdateTypes updateType)
        {
            int renderState;
            _CheckLicense(out renderState);
            int loopStatus = m_license != null ? m_license.Status : 0;
            updateType = ChartUpdateTypes.Sync;
            long waitTime = 0;
            if (m_renderOptions != null)
            {
                updateType = m_renderOptions.UpdateType;
                if (updateType == ChartUpdateTypes.LimitedFrameRate)
                {
                    waitTime = m_renderOptions.m_iChartCheckIntervalMs;
                }
                if (loopStatus == 1 && renderState == 2)
                {
                    waitTime = waitTime < m_iLicenseProblemFrameInterval ? m_iLicenseProblemFrameInterval : waitTime;
                }
            }
            // With Sync, or any non-limited mode and no license condition, waitTime stays 0 and no
            // wait happens.
            if (0 < waitTime)
            {
                WaitForFrameTime(waitTime);
            }
            if (m_renderOptions != null)
                m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
        }

        /// <summary>
        /// Save chart image to file. SaveToFile-method saves the chart with current size, see SaveToFile(String, BitmapAntialiasOptions, int, int, bool) if you want to specify the size.
        /// </summary>
        /// <param name="fileName">File name where to save chart (if full path is not given, will use current directory)</param>
        /// <param name="antialiasOptions">Antialias settings. Null if not applied.</param>
        /// <returns>True if succeeded, false if failed.</returns>
        public bool SaveToFile(String fileName, BitmapAntialiasOptions antialiasOptions)
        {
            // Fails before touching render options, so nothing needs restoring on this path.
            if (!verifyCanUseScreenCaptureFeatures()) return false;
            if (fileName == null || fileName.Length == 0) return false;
            ChartUpdateTypes updateType;
            storeRenderOptionsAndStopRendering(out updateType);

            TargetImageFormat format = TargetImageFormat.Bmp;
            try
            {
                // An unknown extension throws inside imageFileNameToImageFormat. It is turned into
                // a warning message and false here, after the update type is restored.
                format = imageFileNameToImageFormat(fileName);
            }
            catch (Exception ex)
            {
                restoreRenderOptions(updateType);
                HandleChartMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this, "Unknown format (file ending has to be known image format like '.png').", ex.StackTrace, true, ex);
                return false;
            }

            // Vector formats are accepted only for ViewXY, ViewSmith and ViewPolar. Other views
            // get a RecoverableError message and false.
            if (m_chartType != ActiveView.ViewXY && m_chartType != ActiveView.ViewSmith && m_chartType != ActiveView.ViewPolar)
            {
                if (format == TargetImageFormat.Emf || format == TargetImageFormat.Wmf || format == TargetImageFormat.Svg)
                {
                    restoreRenderOptions(updateType);
                    
                    notifySaveToFileUnsupportedViewType();
                    return false;
                }
            }

            try
            {
                // When m_rd is null, no branch runs and the method falls through to false; the
                // finally block still restores the update type.
                if (m_rd != null)
                {
                    // One recovery attempt: a device re-creation is requested and a frame
                    // rendered. If the device is still invalid, the method gives up, and the
                    // finally block restores the update type.
                    if (!m_rd.IsValidDevice())
                    {
                        m_bDeviceCreatePending = true;
                        this.RenderFrame();
                        HandleChartMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this, "Rendering engine was corrupted, so trying to restart engine.", new StackTrace().ToString(), false, null);
                        if (!m_rd.IsValidDevice())
                        {
                            HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "Unable to fix rendering engine, so can't perform operation.", new StackTrace().ToString(), false, null);
                            return false;
                        }
                    }
                    //Create stream, create bitmap
                    if (format == TargetImageFormat.Bmp ||
                        format == TargetImageFormat.Png ||
                        format == TargetImageFormat.Jpg)
                    {
                        return SaveBmpToFile(fileName, antialiasOptions);
                    }
                    //Not all supported file formats are supported by Bitmap class so manually write from stream to file.
                    else if (
                        format == TargetImageFormat.Tif ||
                        format == TargetImageFormat.Gif)
                    {
                        // File.Create replaces any existing file. SaveToStream stores and restores
                        // the update type itself; because Sync is already in force here, its inner
                        // restore puts back Sync, and this method's finally block then puts back
                        // the caller's original value.
                        bool success = false;
                        using (System.IO.Stream stream =
                            System.IO.File.Create(fileName))
                        {
                            if (stream == null) return false;
                            success = SaveToStream(stream, format, antialiasOptions);
                        }
                        return success;
                    }
                    else if (format == TargetImageFormat.Emf)
                    {
                        // The old file is removed first, printHook writes the metafile, and then
                        // its header is patched to the control's pixel size. The WMF branch below
                        // does not patch.
                        ChartTools.TryDelete(fileName);
                        printHook(Destination.FileEMF, fileName);
                        ApplyPixelSizeMetadata(fileName);
                        return true;
                    }
                    else if (format == TargetImageFormat.Wmf)
                    {
                        ChartTools.TryDelete(fileName);
                        printHook(Destination.FileWMF, fileName);
                        return true;
                    }
                    else if (format == TargetImageFormat.Svg)
                    {
                        // Asks the user about bitmaps in an SVG unless the call comes from a
                        // render-finish handler. Cancel returns false, and the finally block
                        // restores the update type.
                        if (!this.m_bAskedSVGBitmapSaveByRenderFinish && !notifySaveToFileUsingVectorGraphics(TargetImageFormat.Svg)) return false;

                        ChartTools.TryDelete(fileName);
                        printHook(Destination.FileSVG, fileName);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the capture or the file writes ends as a Warning message and
                // a false result.
                HandleChartMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this,
                           String.Format("Saving chart to file failed, Exception happened: '{0}'.", ex), ex.StackTrace, true, ex);
            }
            finally
            {
                restoreRenderOptions(updateType);
            }
            return false;
        }

        private void notifySaveToFileUnsupportedViewType()
        {
            HandleChartMessage(MessageSeverity.RecoverableError, MessageType.InvalidSaveFileFormat, this,
                       @"Vector graphics (EMF, WMF and SVG) image types are currently supported by ViewXY, ViewPolar and ViewSmith!",
                       "",
                       true,
                       null);
        }

        /// <summary>
        /// Runs once per subscription because it unsubscribes itself. It clears the capture flags
        /// and releases the rendering spin lock if held. Success is judged only by whether
        /// m_strFileNameOnSave exists. Setting the event releases the waiting SaveToFile.
        /// </summary>
        private void onLoadSaveToFile()
        {
            m_bCaptureImage = false;
            m_bTriggerGDIRender = false;
            TransformChanged -= this.onLoadSaveToFile;
            if (m_spinLockAllowRendering.IsHeld) m_spinLockAllowRendering.Exit();
            m_bAskedSVGBitmapSaveByRenderFinish = true;
            saveSucceeded = File.Exists(m_strFileNameOnSave);
            m_bAskedSVGBitmapSaveByRenderFinish = false;
            m_eventWaitForRenderToFinish.Set();
        }
        /// <summary>
        /// m_bAskedSVGBitmapSaveByRenderFinish is true during the SaveToStream call, which stops
        /// notifySaveToFileUsingVectorGraphics from prompting a second time from inside the render.
        /// The temporary file that saveToAltDimensions created for vector formats is deleted
        /// afterwards.
        /// </summary>
        private void onLoadSaveToStream()
        {
            m_bCaptureImage = false;
            TransformChanged -= this.onLoadSaveToStream;
            if (m_spinLockAllowRendering.IsHeld) m_spinLockAllowRendering.Exit();
            m_bAskedSVGBitmapSaveByRenderFinish = true;
            saveSucceeded = SaveToStream(stream, m_imageFormatOnSave, antialiasOptions);
            m_bAskedSVGBitmapSaveByRenderFinish = false;
            if (!String.IsNullOrEmpty(m_strDestinationGDIFilename))
            {
                ChartTools.TryDelete(m_strDestinationGDIFilename);
                m_strDestinationGDIFilename = null;
            }
            m_eventWaitForRenderToFinish.Set();
        }
        /// <summary>
        /// Copies at the already resized render size, using the format and options stored by the
        /// custom-size CopyToClipboard. Setting the event releases that method's wait.
        /// </summary>
        private void onLoadSaveToClipboard()
        {
            m_bCaptureImage = false;
            TransformChanged -= this.onLoadSaveToClipboard;
            if (m_spinLockAllowRendering.IsHeld) m_spinLockAllowRendering.Exit();
            saveSucceeded = CopyToClipboard(m_clipboardImageformat, antialiasOptions);
            m_eventWaitForRenderToFinish.Set();
        }

        /// <summary>
        /// Matches the extension case-insensitively, so "Chart.PNG" gives Png, and both ".tif" and
        /// ".tiff" give Tif. Any other extension, including ".jpeg" or none at all, throws an
        /// Exception.
        /// </summary>
        private TargetImageFormat imageFileNameToImageFormat(String fileName)
        {
            string ext = System.IO.Path.GetExtension(fileName);
            ext = ext.ToLower();
            if (ext == ".bmp")
            {
                return TargetImageFormat.Bmp;
            }
            else if (ext == ".gif")
            {
                return TargetImageFormat.Gif;
            }
            else if (ext == ".jpg")
            {
                return TargetImageFormat.Jpg;
            }
            else if (ext == ".png")
            {
                return TargetImageFormat.Png;
            }
            else if (ext == ".tif" || ext == ".tiff")
            {
                return TargetImageFormat.Tif;
            }
            else if (ext == ".emf")
            {
                return TargetImageFormat.Emf;
            }
            else if (ext == ".svg")
            {
                return TargetImageFormat.Svg;
            }
            else if (ext == ".wmf")
            {
                return TargetImageFormat.Wmf;
            }
            throw new Exception("File format not found.");
        }


        /// <summary>
        /// Save chart image to file.
        /// </summary>
        /// <param name="fileName">File name where to save chart (if full path is not given, will use current directory). File name ending specifies format to use (see SaveToStream method for list of supported formats).</param>
        /// <param name="antialiasOptions">Antialias settings. Null if not applied.</param>
        /// <param name="width">Target image width, if different from chart control width</param>
        /// <param name="height">Target image height, if different from chart control height</param>
        /// <param name="AllowScreenCoordinateChanges">Allow to resize chart to fit Width&Height. Margins are adjusted so that the whole rendered chart is visible instead of cropping the image</param>
        /// <returns>True if succeeded, false if failed.</returns>
        public bool SaveToFile(String fileName, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // All argument checks come before any chart state is changed.
            if (String.IsNullOrEmpty(fileName)) return false;
            if (width <= 0 || height <= 0) return false;

            if (!verifyCanUseScreenCaptureFeatures()) return false;

            int rW = m_iClientSizeW;
            int rH = m_iClientSizeH;

            // When the requested size equals the client size, the plain current-size save is used
            // and no resize happens.
            if (rW == width && rH == height) return SaveToFile(fileName, antialiasOptions);

            // Unlike the current-size overload, an unrecognized extension here throws out of this
            // method instead of returning false.
            TargetImageFormat streamFormat = imageFileNameToImageFormat(fileName);
            if (!notifySaveToFileUsingVectorGraphics(streamFormat)) return false;

            bool useGDIRendering = false;

            // saveToAltDimensions runs with m_iBeginEndUpdateCount raised by one; it is lowered
            // again right after.
            this.m_iBeginEndUpdateCount++;
            ChartUpdateTypes updateType = ChartUpdateTypes.Sync;
            
            // The initial value is replaced by the out argument of saveToAltDimensions.
            bool AllowScreenModification = m_bWaitingForRefresh;
            System.Windows.Thickness threadMargins = saveToAltDimensions(width, height, rW, rH, AllowScreenCoordinateChanges, fileName, streamFormat, out useGDIRendering, out updateType, out AllowScreenModification);

            this.m_iBeginEndUpdateCount--;

            saveSucceeded = false;
            this.m_strFileNameOnSave = fileName;
            this.antialiasOptions = antialiasOptions;

            // The map's draw optimization is switched off for the export render and put back after
            // a finished wait. If the wait times out, the value is kept in the stored restore
            // values instead.
            ElvaRo.WPF.ChartingMVVM.Maps.Map.RenderingOptimization bufferOpt = this.m_viewXY.m_map.m_drawOptimization;
            this.m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

            // The handler is subscribed before setVirtualSize, so it is already in place when the
            // resized frame is rendered.
            TransformChanged += this.onLoadSaveToFile;
            this.setVirtualSize(width, height);

            // Waits at most 1 ms. The handler only checks that the file exists; for raster formats
            // the image is written by the nested SaveToFile call here, at the current, resized
            // client size.
            if (this.m_eventWaitForRenderToFinish.WaitOne(1))
            {
                if (!useGDIRendering)
                {
                    saveSucceeded = SaveToFile(fileName, antialiasOptions);
                }
                else if (m_destinationGDI == Destination.FileEMF)
                {
                    ApplyPixelSizeMetadata(fileName);
                }


                this.m_viewXY.m_map.m_drawOptimization = bufferOpt;

                RestoreAfterExport(rW, rH, threadMargins, updateType, AllowScreenModification);

                // Success requires both the handler's result and the file existing afterwards.
                return saveSucceeded && File.Exists(fileName);
            }

            // On timeout, returns false and keeps everything needed to undo the export later. The
            // boolean set to true here is false in the clipboard variant, and only this variant
            // stores the file name.
            this.m_changedSizeCaptureRestoreValues = new ChangedSizeRenderingOldValues() { amygo = bufferOpt, amuts = rW, amutt = rH, amygp = threadMargins, amygq = updateType, amygr = AllowScreenModification, amygs = true, amygt = useGDIRendering, amygu = fileName, amygv = antialiasOptions };
            return false;
        }

        /// <summary>
        /// Patches the metafile header, then loads it. A file that does not load as a Metafile
        /// gives false and is left on disk. Otherwise it is placed on the clipboard through Handle,
        /// disposed and deleted.
        /// </summary>
        private bool loadMetafileToClipboard(String fileName)
        {
            ApplyPixelSizeMetadata(fileName);
            System.Drawing.Imaging.Metafile metafile = System.Drawing.Image.FromFile(fileName) as System.Drawing.Imaging.Metafile;
            if (metafile == null) return false;

            global::ClipboardMetafileHelper.PutEnhMetafileOnClipboard(Handle, metafile);
            metafile.Dispose();
            ChartTools.TryDelete(fileName);
            return true;
        }

        /// <summary>
        /// Reads the whole file, patches the bytes in memory and writes the same number of bytes
        /// back from the start. Every exception is caught and ignored, so callers never see a
        /// failure from here.
        /// </summary>
        void ApplyPixelSizeMetadata(String fileName)
        {
            try
            {
                long length = 0;
                byte[] metaData = null;

                using (FileStream fileStream = File.OpenRead(fileName))
                {
                    length = fileStream.Length;
                    metaData = new byte[fileStream.Length];
                    fileStream.Read(metaData, 0, (int)length);
                }

                ApplyPixelSizeMetadata(ref metaData);

                using (FileStream fileStream = File.OpenWrite(fileName))
                {
                    fileStream.Write(metaData, 0, (int)length);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Arrays shorter than 0x28 (40) bytes, the end of the range written below, are left
        /// unchanged. Offsets 8–15 become zero and 16–23 receive the client width and height as
        /// 32-bit little-endian values, shifting the top byte by WM_SHOWWINDOW.
        /// </summary>
        void ApplyPixelSizeMetadata(ref byte[] metaData)
        {
                if (metaData.Length < 0x28) return;

                int metaIdx = 0x8;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = (byte)(m_iClientSizeW & 0x000000FF);
                metaData[metaIdx++] = (byte)((m_iClientSizeW & 0x0000FF00) >> 8);
                metaData[metaIdx++] = (byte)((m_iClientSizeW & 0x00FF0000) >> 16);
                metaData[metaIdx++] = (byte)((m_iClientSizeW & 0xFF000000) >> WM_SHOWWINDOW);
                metaData[metaIdx++] = (byte)(m_iClientSizeH & 0x000000FF);
                metaData[metaIdx++] = (byte)((m_iClientSizeH & 0x0000FF00) >> 8);
                metaData[metaIdx++] = (byte)((m_iClientSizeH & 0x00FF0000) >> 16);
                metaData[metaIdx++] = (byte)((m_iClientSizeH & 0xFF000000) >> WM_SHOWWINDOW);

                // Four 32-bit values at offsets 72–84, read after the writes above; those writes
                // never reach these offsets, so the order does not matter.
                float devicePixelsX = ReadIntAtOffset(metaData, 72);
                float devicePixelsY = ReadIntAtOffset(metaData, 76);
                float deviceMillimetersX = ReadIntAtOffset(metaData, 80);
                float deviceMillimetersY = ReadIntAtOffset(metaData, 84);

                // Converts pixels to hundredths of a millimetre using the ratios read above. For
                // example, width 800 with 320 mm across 1280 pixels gives 800 × 320 / 1280 × 100 =
                // 20000.
                int frameWidth = (int)(m_iClientSizeW * deviceMillimetersX / devicePixelsX * 100f);
                int frameHeight = (int)(m_iClientSizeH * deviceMillimetersY / devicePixelsY * 100f);

                // Offsets 24–31 become zero and 32–39 receive frameWidth and frameHeight in the
                // same little-endian layout.
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = 0;
                metaData[metaIdx++] = (byte)(frameWidth & 0x000000FF);
                metaData[metaIdx++] = (byte)((frameWidth & 0x0000FF00) >> 8);
                metaData[metaIdx++] = (byte)((frameWidth & 0x00FF0000) >> 16);
                metaData[metaIdx++] = (byte)((frameWidth & 0xFF000000) >> WM_SHOWWINDOW);
                metaData[metaIdx++] = (byte)(frameHeight & 0x000000FF);
                metaData[metaIdx++] = (byte)((frameHeight & 0x0000FF00) >> 8);
                metaData[metaIdx++] = (byte)((frameHeight & 0x00FF0000) >> 16);
                metaData[metaIdx++] = (byte)((frameHeight & 0xFF000000) >> WM_SHOWWINDOW);
        }

        /// <summary>
        /// Combines the four bytes starting at offset, lowest byte first, with SWP_NOCOPYBITS as
        /// the weight of the second byte.
        /// </summary>
        private int ReadIntAtOffset(byte[] data, int offset)
        {
            return ((int)data[offset]) +
                   ((int)data[offset + 1]) * SWP_NOCOPYBITS +
                   ((int)data[offset + 2]) * 0x10000 +
                   ((int)data[offset + 3]) * 0x1000000;
        }

        /// <summary>
        /// Besides restoring the update type, restarts m_stopWatchSaveFrameTimeLimiter when it
        /// exists.
        /// </summary>
        private void restoreRenderOptions(ChartUpdateTypes updateType)
        {
            if (m_renderOptions != null) m_renderOptions.UpdateType = updateType;

            if (m_stopWatchSaveFrameTimeLimiter != null) m_stopWatchSaveFrameTimeLimiter.Restart();
        }


        /// <summary>
        /// Save chart to stream as BMP.
        /// </summary>
        /// <param name="stream">Stream to save chart to</param>
        /// <returns>True if succeeded, false if failed.</returns>
        public bool SaveToStream(System.IO.Stream stream)
        {
            // Defaults to BMP with no antialiasing.
            return SaveToStream(stream, TargetImageFormat.Bmp, null);
        }


        /// <summary>
        /// Save chart to stream.
        /// </summary>
        /// <param name="stream">Stream to save chart to</param>
        /// <param name="format">Target image format.</param>
        /// <returns>True if succeeded, false if failed.</returns>
        public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format)
        {
            return SaveToStream(stream, format, null);
        }

        /// <summary>
        /// Save chart to stream.
        /// </summary>
        /// <param name="stream">Output stream</param>
        /// <param name="format">Output format</param>
        /// <param name="antialiasOptions">Antialias settings. Null if not applied.</param>
        /// <returns>Returns true if successfull, otherwise returns false</returns>
        public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {
            // Fails before touching render options when capture features are unavailable or the
            // stream is null.
            if (!verifyCanUseScreenCaptureFeatures() || stream == null) return false;

            ChartUpdateTypes updateType;
            storeRenderOptionsAndStopRendering(out updateType);
            if (m_rd != null)
            {
                if (!m_rd.IsValidDevice())
                {
                    m_bDeviceCreatePending = true;
                    this.RenderFrame();
                    HandleChartMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this, "Rendering engine was corrupted, so trying to restart engine.", new StackTrace().ToString(), false, null);
                    if (!m_rd.IsValidDevice())
                    {
                        HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "Unable to fix rendering engine, so can't perform operation.", new StackTrace().ToString(), false, null);
                        return false;
                    }
                }
                if (format == TargetImageFormat.Bmp ||
                    format == TargetImageFormat.Gif ||
                    format == TargetImageFormat.Jpg ||
                    format == TargetImageFormat.Png ||
                    format == TargetImageFormat.Tif)
                {
                    // The antialias values are copied into a new options object, so the caller's
                    // instance is not passed to the capture.
                    IBitmapData image = null;
                    BitmapAntialiasOptions markOptions = null;
                    if (antialiasOptions != null)
                    {
                        markOptions = new BitmapAntialiasOptions();
                        markOptions.ActualPixelWeight = antialiasOptions.ActualPixelWeight;
                        markOptions.BlurRadius = antialiasOptions.BlurRadius;
                        markOptions.ResolutionDivider = antialiasOptions.ResolutionDivider;
                    }

                    // Captures at the render target's current size, which is the export size when
                    // called from onLoadSaveToStream.
                    image = m_rd.CaptureToBitmap(markOptions);
                    if (image != null)
                    {
                        BitmapDataWpf streamOut = new BitmapDataWpf(image);
                        streamOut.Save(stream, ElvaRo.Common.InternalExtensions.InternalExtensions.ToBitmapSaveFormat(format));
                    }

                    // Restore graphics rendering with old update type.
                    restoreRenderOptions(updateType);
                    // Returns false when the capture produced no image. The update type is
                    // restored in both cases.
                    return image != null;
                }
                else if (format == TargetImageFormat.Emf || format == TargetImageFormat.Svg || format == TargetImageFormat.Wmf)
                {
                    // Vector output goes through a temporary file. Its bytes are copied into the
                    // stream, which is first resized to the file length with SetLength and then
                    // written at its current position, so the stream must support SetLength.
                    if (m_chartType == ActiveView.ViewXY || m_chartType == ActiveView.ViewSmith || m_chartType == ActiveView.ViewPolar)
                    {
                        String tempFileName = System.IO.Path.GetTempFileName();
                        if (format == TargetImageFormat.Emf)
                        {
                            printHook(Destination.FileEMF, tempFileName);
                            ApplyPixelSizeMetadata(tempFileName);
                        }
                        else if (format == TargetImageFormat.Svg)
                        {
                            // With Cancel in the SVG prompt, the temporary file is not written and
                            // false is returned.
                            if (!this.m_bAskedSVGBitmapSaveByRenderFinish && !notifySaveToFileUsingVectorGraphics(format))
                            {
                                // Restore graphics rendering with old update type.
                                restoreRenderOptions(updateType);
                                return false;
                            }
                            printHook(Destination.FileSVG, tempFileName);
                        }
                        else if (format == TargetImageFormat.Wmf)
                        {
                            printHook(Destination.FileWMF, tempFileName);
                        }

                        System.IO.FileStream tempFS = System.IO.File.OpenRead(tempFileName);
                        if (tempFS != null)
                        {
                            long len = tempFS.Length;
                            byte[] metaData = new byte[len];

                            tempFS.Read(metaData, 0, (int)len);

                            stream.SetLength(len);
                            stream.Write(metaData, 0, (int)len);

                            tempFS.Dispose();
                            ChartTools.TryDelete(tempFileName);

                            // Restore graphics rendering with old update type.
                            restoreRenderOptions(updateType);
                            return true;
                        }
                    }
                    else
                    {
                        // Restore graphics rendering with old update type.
                        restoreRenderOptions(updateType);

                        // Vector formats on other views report RecoverableError and return false.
                        notifySaveToFileUnsupportedViewType();
                    }

                    // Restore graphics rendering with old update type.
                    restoreRenderOptions(updateType);
                    return false;
                }
            }
            // Restore graphics rendering with old update type.
            restoreRenderOptions(updateType);
            return false;
        }

        /// <summary>
        /// Save chart to stream with custom size.
        /// </summary>
        /// <param name="stream">Stream to save chart to</param>
        /// <param name="width">Target image width, if different from chart control width</param>
        /// <param name="height">Target image height, if different from chart control height</param>
        /// <returns></returns>
        public bool SaveToStream(System.IO.Stream stream, int width, int height)
        {
            // Defaults to BMP, no antialiasing, and screen-coordinate changes allowed.
            return SaveToStream(stream, TargetImageFormat.Bmp, null, width, height, true);
        }

        /// <summary>
        /// Save chart to stream with custom size.
        /// </summary>
        /// <param name="stream">Stream to save chart to</param>
        /// <param name="width">Target image width, if different from chart control width</param>
        /// <param name="height">Target image height, if different from chart control height</param>
        /// <returns></returns>
        public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            return SaveToStream(stream, format, null, width, height, AllowScreenCoordinateChanges);
        }

        /// <summary>
        /// Save chart to stream with custom size.
        /// </summary>
        /// <param name="stream">Stream to save chart to</param>
        /// <param name="width">Target image width, if different from chart control width</param>
        /// <param name="height">Target image height, if different from chart control height</param>
        /// <param name="AllowScreenCoordinateChanges">Allow to resize chart to fit Width&Height. Margins are adjusted so that the whole rendered chart is visible instead of cropping the image</param>
        /// <returns></returns>
        public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Here the SVG prompt runs before the capture-features check, unlike the file
            // overload.
            if (stream == null) return false;
            if (width <= 0 || height <= 0) return false;
            if (!notifySaveToFileUsingVectorGraphics(format)) return false;

            
            if (!verifyCanUseScreenCaptureFeatures()) return false;

            int rW = m_iClientSizeW;
            int rH = m_iClientSizeH;

            // Same size as the client area: a direct capture with no resize.
            if (rW == width && rH == height) return SaveToStream(stream, format, antialiasOptions);

            bool bUseGDIRenderTarget = false;

            this.m_iBeginEndUpdateCount++;
            ChartUpdateTypes updateType = ChartUpdateTypes.Sync;

            // The pre-export update type is taken before saveToAltDimensions forces Sync; it is
            // what RestoreAfterExport receives below.
            ChartUpdateTypes oldUpdateType = this.m_renderOptions.UpdateType;
            
            bool AllowViewPortAdjust = this.m_bWaitingForRefresh;
            System.Windows.Thickness threadMargins = saveToAltDimensions(width, height, rW, rH, AllowScreenCoordinateChanges, null, format, out bUseGDIRenderTarget, out updateType, out AllowViewPortAdjust);

            this.m_iBeginEndUpdateCount--;

            saveSucceeded = false;

            this.stream = stream;
            this.m_imageFormatOnSave = format;
            this.antialiasOptions = antialiasOptions;

            // Puts the returned original update type back before the resize render starts.
            if (this.m_renderOptions != null) this.m_renderOptions.UpdateType = updateType;

            ElvaRo.WPF.ChartingMVVM.Maps.Map.RenderingOptimization bufferOpt = this.m_viewXY.m_map.m_drawOptimization;
            this.m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;
            TransformChanged += this.onLoadSaveToStream;
            this.setVirtualSize(width, height);

            // Waits up to 10 seconds. If the handler has not run by then, saveSucceeded is still
            // false and the export is undone anyway.
            this.m_eventWaitForRenderToFinish.WaitOne(10000);

            this.m_viewXY.m_map.m_drawOptimization = bufferOpt;

            RestoreAfterExport(rW, rH, threadMargins, oldUpdateType, AllowViewPortAdjust);

            return saveSucceeded;
        }

        #endregion

        #region CaptureToByteArray

        /// <summary>
        /// Saves chart image as byte array. Format is 32 BPP ARGB.
        /// </summary>
        /// <param name="width">Parameter needs to be initialized.</param>
        /// <param name="height">Parameter needs to be initialized.</param>
        /// <param name="format">Format of byte stream returned.</param>
        /// <returns>Chart image as byte array.</returns>
        public byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
        {
            // When capture is unavailable or m_rd is null, width and height come back as -1, the
            // format as None, and the array as null.
            if (verifyCanUseScreenCaptureFeatures() && m_rd != null)
            {
                ElvaRo.WPF.BindableCharting.PixelFormat tempFormat;
                byte[] bytes = m_rd.CaptureToByteArray(out width, out height, out tempFormat);

                format = (PixelFormat)tempFormat;
                return bytes;
            }
            format = PixelFormat.None;
            width = -1;
            height = -1;
            return null;
        }
        #endregion

        /// <summary>
        /// Prompts only for SVG exports of a chart that contains bitmaps, and never from inside a
        /// render-finish handler. Yes sets m_bAllowBitmapSaveOnSVG false and No sets it true.
        /// Cancel, or closing the box, sets it false and returns false so the caller aborts. Every
        /// other case returns true.
        /// </summary>
        private bool notifySaveToFileUsingVectorGraphics(TargetImageFormat format)
        {
            if (format == TargetImageFormat.Svg && m_bContainsBitmaps && !m_bAskedSVGBitmapSaveByRenderFinish)
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                    "Save chart in SVG format?",
                    "SVG export",
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    m_bAllowBitmapSaveOnSVG = false;
                }
                else if (result == System.Windows.Forms.DialogResult.No)
                {
                    m_bAllowBitmapSaveOnSVG = true;
                }
                else
                {
                    m_bAllowBitmapSaveOnSVG = false;
                    return false;
                }
            }
            return true;
        }

        #region Clipboard

        /// <summary>
        /// Copies current chart image as EMF to clipboard.
        /// </summary>
        public void CopyToClipboardAsEmf()
        {
            // The success flag of the copy is discarded.
            CopyToClipboard(ClipboardImageFormat.Emf);
        }

        /// <summary>
        /// Copies current chart image to clipboard.
        /// </summary>
        public bool CopyToClipboard()
        {
            return CopyToClipboard(ClipboardImageFormat.Bmp, null);
        }

        /// <summary>
        /// Copies current chart image to clipboard.
        /// </summary>
        public bool CopyToClipboard(int width, int height)
        {
            return CopyToClipboard(ClipboardImageFormat.Bmp, width, height, true);
        }

        /// <summary>
        /// Copies current chart image to clipboard.
        /// </summary>
        /// <param name="imageFormat">Image format</param>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat)
        {
            return CopyToClipboard(imageFormat, null);
        }

        /// <summary>
        /// Copies current chart image to clipboard.
        /// </summary>
        /// <param name="imageFormat">Image format</param>
        public bool CopyToClipboard(ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            return CopyToClipboard(imageFormat, null, width, height, AllowScreenCoordinateChanges);
        }

        /// <summary>
        /// Copies current chart image to clipboard.
        /// </summary>
        /// <param name="antialiasOptions">Anti-alias options</param>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions)
        {
            if (!verifyCanUseScreenCaptureFeatures()) return false;

            // Raster formats are rendered into this memory stream and decoded back into an Image
            // for the clipboard.
            System.IO.Stream stream = new System.IO.MemoryStream();
            TargetImageFormat oFormat = TargetImageFormat.Bmp;
            if (format == ClipboardImageFormat.Bmp ||
                format == ClipboardImageFormat.Gif ||
                format == ClipboardImageFormat.Jpg ||
                format == ClipboardImageFormat.Png ||
                format == ClipboardImageFormat.Tif)
            {
                if (format == ClipboardImageFormat.Bmp)
                {
                    oFormat = TargetImageFormat.Bmp;
                }
                else if (format == ClipboardImageFormat.Gif)
                {
                    oFormat = TargetImageFormat.Gif;
                }
                else if (format == ClipboardImageFormat.Jpg)
                {
                    oFormat = TargetImageFormat.Jpg;
                }
                else if (format == ClipboardImageFormat.Png)
                {
                    oFormat = TargetImageFormat.Png;
                }
                else if (format == ClipboardImageFormat.Tif)
                {
                    oFormat = TargetImageFormat.Tif;
                }

                // The stream is rewound because SaveToStream leaves its position at the end of the
                // written data.
                if (this.SaveToStream(stream, oFormat, antialiasOptions))
                {
                    stream.Position = 0;
                    using (var image = System.Drawing.Image.FromStream(stream))
                        System.Windows.Forms.Clipboard.SetImage(image);
                    stream.Close();
                    return true;
                }
            }
            else if (format == ClipboardImageFormat.Emf)
            {
                // EMF goes through a temporary file that loadMetafileToClipboard deletes after a
                // successful copy. Rendering stays in Sync mode during printHook.
                if (m_chartType == ActiveView.ViewXY || m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
                {
                    ChartUpdateTypes oldMode;
                    storeRenderOptionsAndStopRendering(out oldMode);
                    String tempFileName = System.IO.Path.GetTempFileName();
                    printHook(Destination.FileEMF, tempFileName);
                    bool success = loadMetafileToClipboard(tempFileName);
                    restoreRenderOptions(oldMode);
                    return success;
                }
                else
                {
                    // Unlike the save methods, an unsupported view here throws a ChartException
                    // instead of returning false.
                    throw new ChartException(this, MessageType.CopyToClipboardFailed, 
                                             "Vector graphics (EMF, WMF and SVG) image types are currently supported by ViewXY, ViewPolar and ViewSmith!", 
                                             true);
                }
            }

            // Any other format value, or a failed raster save, returns false.
            return false;
        }

        /// <summary>
        /// Copies current chart image to clipboard.
        /// </summary>
        /// <param name="antialiasOptions">Anti-alias options</param>
        public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            if (width <= 0 || height <= 0) return false;

            if (!verifyCanUseScreenCaptureFeatures()) return false;

            int rW = m_iClientSizeW;
            int rH = m_iClientSizeH;

            // Same size as the client area: a direct copy with no resize.
            if (rW == width && rH == height) return CopyToClipboard(format, antialiasOptions);

            // Maps the clipboard format to the matching target format. An unmatched value stays
            // Bmp.
            TargetImageFormat oFormat = TargetImageFormat.Bmp;
            if (format == ClipboardImageFormat.Bmp)
            {
                oFormat = TargetImageFormat.Bmp;
            }
            else if (format == ClipboardImageFormat.Gif)
            {
                oFormat = TargetImageFormat.Gif;
            }
            else if (format == ClipboardImageFormat.Jpg)
            {
                oFormat = TargetImageFormat.Jpg;
            }
            else if (format == ClipboardImageFormat.Png)
            {
                oFormat = TargetImageFormat.Png;
            }
            else if (format == ClipboardImageFormat.Tif)
            {
                oFormat = TargetImageFormat.Tif;
            }
            else if (format == ClipboardImageFormat.Emf)
            {
                oFormat = TargetImageFormat.Emf;
            }

            bool bUseGDIRenderTarget = false;
            ChartUpdateTypes updateType = ChartUpdateTypes.Sync;
            bool bAllowFrameBufferCopyForVectorOutput = this.m_bWaitingForRefresh;

            System.Windows.Thickness threadMargins = saveToAltDimensions(width, height, rW, rH, AllowScreenCoordinateChanges, null, oFormat, out bUseGDIRenderTarget, out updateType, out bAllowFrameBufferCopyForVectorOutput);

            // For EMF this is the temporary file that saveToAltDimensions created. For raster
            // formats it is null.
            String fileName = this.m_strDestinationGDIFilename;

            this.m_bTriggerGDIRender = bUseGDIRenderTarget;

            saveSucceeded = false;

            this.antialiasOptions = antialiasOptions;
            this.m_clipboardImageformat = format;

            ElvaRo.WPF.ChartingMVVM.Maps.Map.RenderingOptimization bufferOpt = this.m_viewXY.m_map.m_drawOptimization;
            this.m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

            TransformChanged += this.onLoadSaveToClipboard;
            this.setVirtualSize(width, height);

            // The metafile is read and placed on the clipboard right after the resize render,
            // without waiting on the event.
            if (format == ClipboardImageFormat.Emf)
            {
                loadMetafileToClipboard(fileName);
            }

            // Waits at most 1 ms. On success the handler's result from CopyToClipboard at the new
            // size is returned.
            if (this.m_eventWaitForRenderToFinish.WaitOne(1))
            {
                this.m_viewXY.m_map.m_drawOptimization = bufferOpt;

                RestoreAfterExport(rW, rH, threadMargins, updateType, bAllowFrameBufferCopyForVectorOutput);

                return saveSucceeded;
            }

            // On timeout, keeps the values needed to undo the export later and returns false. No
            // file name is stored.
            m_changedSizeCaptureRestoreValues = new ChangedSizeRenderingOldValues() { amygo = bufferOpt, amuts = rW, amutt = rH, amygp = threadMargins, amygq = updateType, amygr = bAllowFrameBufferCopyForVectorOutput, amygs = false, amygt = bUseGDIRenderTarget, amygu = null, amygv = antialiasOptions };
            return false;
        }

        #endregion

        /// <summary>
        /// Resizes the render target and renders one frame under m_renderingStateLock. Afterwards
        /// m_iBeginEndUpdateCount is set back to its value on entry, whatever setViewSize or
        /// RenderFrame did to it.
        /// </summary>
        private void setVirtualSize(int width, int height)
        {
            lock (this.m_renderingStateLock)
            {
                int tempSuspend = m_iBeginEndUpdateCount;
                this.setViewSize(width, height, true);
                this.RenderFrame();
                m_iBeginEndUpdateCount = tempSuspend;
            }
        }

        internal void updateViewsize_internal(double width, double height, bool isEngineStarted)
        {
            setViewSize(width, height, isEngineStarted);
        }

        /// <summary>
        /// With isEngineStarted the render target surface is prepared at the new size; otherwise
        /// rendering for the save is ended at that size. Sizes are truncated toward zero, so 799.7
        /// becomes 799.
        /// </summary>
        private void setViewSize(double width, double height, bool isEngineStarted)
        {
            if (isEngineStarted)
                m_rd.PrepareRenderTargetSurfaceForSave((int)width, (int)height);
            else m_rd.EndRenderingForSave((int)width, (int)height);

            m_iResizeWidth = (int)width;
            m_iResizeHeight = (int)height;

            amxku();
            NotifySizeChanged();
            InvalidateTitleLayout();
        }

        #region PixelAlignment

        /// <summary>
        /// Marks the offset as required and calls amxpc with a zero argument.
        /// </summary>
        public void UpdatePixelAlignment()
        {
            m_bPixelOffsetRequired = true;
            amxpc(this, this, 0u, null);
        }

        // The last pixel alignment offset applied below (NaN after three unsettled passes); PixelAlignmentOffset
        // (LightningChart.LicenseAndAlignment) returns it.
        internal PointFloat amxby;

        /// <summary>
        /// Shifts the canvas by a fraction of a pixel so the measured misalignment falls below
        /// 0.001. It runs only on the dispatcher thread and only while m_canvas is the control's
        /// Content. When that does not hold, or the offset comes back as NaN, the work is marked as
        /// required again and the method returns.
        /// </summary>
        private void applyPixelAlignmentOffset()
        {
            bool hasAppliedAlignmentOffset = false;
            bool wasReset = false;
            if (!Dispatcher.CheckAccess() || m_canvas == null || (object)m_canvas != Content)
            {
                m_bPixelOffsetRequired = true;
                return;
            }

            PointFloat correction = CalculatePixelAlignmentOffset(true);
            if (float.IsNaN(correction.X) || float.IsNaN(correction.Y))
            {
                m_bPixelOffsetRequired = true;
                return;
            }

            System.Windows.Media.TranslateTransform translate = m_canvas.RenderTransform as System.Windows.Media.TranslateTransform;
            PointFloat oldAlignment = new PointFloat();

            int retries = 0;
            // Each pass measures again without the first-pass argument.
            for (float epsilon = 0.001f; !correction.IsAlmostZero(epsilon); correction = CalculatePixelAlignmentOffset(false))
            {
                // When there is no TranslateTransform yet, one is created from the correction
                // divided by m_fDPIYCoeff for both axes, keeping only the fractional part. This
                // counts as an applied offset and ends the loop.
                if (translate == null)
                {
                    m_canvas.RenderTransform = translate = new System.Windows.Media.TranslateTransform(-correction.X / m_fDPIYCoeff % 1f, -correction.Y / m_fDPIYCoeff % 1f);
                    hasAppliedAlignmentOffset = true;
                    break;
                }

                oldAlignment.X = (float)translate.X;
                oldAlignment.Y = (float)translate.Y;

                // Each axis is adjusted only while its own error is at least epsilon, and % 1.0
                // keeps the shift below one pixel. For example, translate.X 0.3 with correction.X
                // 0.5 and amxbu 1 gives (0.3 − 0.5) % 1 = −0.2.
                if (Math.Abs(correction.X) >= epsilon)
                {
                    translate.X = (translate.X + (-correction.X / amxbu)) % 1.0;
                }

                if (Math.Abs(correction.Y) >= epsilon)
                {
                    translate.Y = (translate.Y + (-correction.Y / m_fDPIYCoeff)) % 1.0;
                }

                amxby = correction;
                // On the third pass without settling, the shift is reset to zero, amxby becomes
                // NaN, and a warning is raised.
                if (++retries >= 3)
                {
                    amxby.Y = amxby.X = float.NaN;
                    translate.X = translate.Y = 0;
                    hasAppliedAlignmentOffset = true;
                    HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, "Pixel alignment not stabilized.", new StackTrace().ToString(), false, null);
                    m_bWasCorrectOnLastRun = false;
                    wasReset = true;
                    break;
                }
            }

            // The flag ends true only when a new transform was created or the retries gave up. A
            // loop that settled normally clears it.
            m_bPixelOffsetRequired = hasAppliedAlignmentOffset;

            // A newly created transform also produces a warning, and m_bWasCorrectOnLastRun is
            // cleared.
            if (m_bPixelOffsetRequired && !wasReset)
            {
                m_bWasCorrectOnLastRun = false;
                HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, "Pixel alignment problem.", new StackTrace().ToString(), false, null);
            }
        }

        #endregion

        #region MouseControl

        private void onKeyDown(object sender, KeyEventArgs e)
        {
            CommonKey key = ElvaRo.Common.InternalExtensions.InternalExtensions.ToCommonKey(e.Key);

            // The key is converted before this check, but nothing is routed once the chart is
            // disposed.
            if (m_bDisposed) return;
            ModKeys keyboardModifiers = getKeyboardModifiers();

            // Key-down events reach the cursor of ViewXY and the key state of View3D and
            // ViewPie3D; ViewPolar and ViewSmith get none. Every horizontal and vertical scroll
            // bar receives the key in all views.
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    m_viewXY.UpdateCursorOnInputEvent(key, keyboardModifiers, KeyEventType.Down);
                    break;
                case ActiveView.View3D:
                    m_view3D.KeyStateChanged(key, keyboardModifiers, KeyEventType.Down);
                    break;
                case ActiveView.ViewPie3D:
                    m_viewPie3D.KeyStateChanged(key, keyboardModifiers, KeyEventType.Down);
                    break;
            }

            foreach (HorizontalScrollBar hsb in m_listHorizontalScrollBars)
            {
                hsb.HandleKey(key, KeyEventType.Down, keyboardModifiers);
            }
            foreach (VerticalScrollBar vsb in m_listVerticalScrollBars)
            {
                vsb.HandleKey(key, KeyEventType.Down, keyboardModifiers);
            }
        }

        /// <summary>
        /// F1–F10 map to 1–10, F11 and F12 to the FeatureNumberViewPie3D and FeatureNumberViewSmith
        /// constants, and any other key to 0.
        /// </summary>
        private int WPFNumberKeyToFeatureNumber(CommonKey key)
        {
            switch (key)
            {
                case CommonKey.F1:
                    return 1;
                case CommonKey.F2:
                    return 2;
                case CommonKey.F3:
                    return 3;
                case CommonKey.F4:
                    return 4;
                case CommonKey.F5:
                    return 5;
                case CommonKey.F6:
                    return 6;
                case CommonKey.F7:
                    return 7;
                case CommonKey.F8:
                    return 8;
                case CommonKey.F9:
                    return 9;
                case CommonKey.F10:
                    return 10;
                case CommonKey.F11:
                    return FeatureNumberViewPie3D;
                case CommonKey.F12:
                    return FeatureNumberViewSmith;
                default:
                    return 0;
            }
        }

        #endregion
    }
}
