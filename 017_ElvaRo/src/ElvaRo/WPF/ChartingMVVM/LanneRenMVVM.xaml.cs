using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Maps;
using red = ElvaRo.RenderingDefinitions;
using Imaging = System.Drawing.Imaging;
using FormsMessageBox = System.Windows.Forms.MessageBox;
using Path = System.IO.Path;
using Stream = System.IO.Stream;


namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		private void DrawHighlight(AnnotationBase aAnn, ref PathHandle shArea, double fWidth)
		{
			PathHandle done = null;

			// The circle is appended only for the middle area or center mode. For any other case
			// the original path gets the fill mode.
			if (aAnn.MouseHighlightArea == AnnotationBase.HighlightArea.Middle || aAnn.MouseHighlightMode == AnnotationBase.HighlightMode.Center)
			{
				if (aAnn.m_mouseHighlight == Highlight.Simple)
					done = m_rd.AppendCircleToPath(shArea, RenderConverters.ToRenderColor(DefaultColors.Highlight), fWidth);
				else if (aAnn.m_mouseHighlight == Highlight.Blink)
				{
					done = m_rd.AppendCircleToPath(shArea, m_blinkColor, fWidth);
					// Counts each blink draw.
					m_iBlinkCount++;
				}
			}

			if (done != null)
			{
				// The appended path gets the fill mode and is then released; shArea itself is left
				// unchanged.
				m_rd.SetFillMode(done);
				PathHandle.Release(done);
			}
			else
				m_rd.SetFillMode(shArea);
		}

		private void DrawHighlightForMap(AnnotationBase aAnn, ref PathHandle shArea, double fWidth)
		{
			PathHandle done = null;
			// Same as DrawHighlight, but triggered by the whole-area or outline mode.
			if (aAnn.MouseHighlightArea == AnnotationBase.HighlightArea.Area || aAnn.MouseHighlightMode == AnnotationBase.HighlightMode.Outline)
			{
				if (aAnn.m_mouseHighlight == Highlight.Simple)
					done = m_rd.AppendCircleToPath(shArea, RenderConverters.ToRenderColor(DefaultColors.Highlight), fWidth);
				else if (aAnn.m_mouseHighlight == Highlight.Blink)
				{
					done = m_rd.AppendCircleToPath(shArea, m_blinkColor, fWidth);
					m_iBlinkCount++;
				}
			}
			if (done != null)
			{
				m_rd.SetFillMode(done);
				PathHandle.Release(done);
			}
			else
				m_rd.SetFillMode(shArea);
		}

		/// <summary>
		/// Saves the file with the specified format.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <param name="AllowScreenCoordinateChanges">
		/// If True (default value), all changes to chart area properties (like Margin, Angles, Offsets, ...) are allowed to change during the rendering process.
		/// If False, this is prevented as much as possible - for example Clipping Rectangles are created automatically and automatic checks and adjistments are prevented. (Candlestick width changes are still permitted, as disallowing them could cause a severe decrease in performance).
		/// </param>
		/// <returns>Returns True, if the file was successfully saved.</returns>
		/// <remarks> If an 32bit palletted image format is selected, the image will be saved only as 8 bits.</remarks>
		public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return SaveToFile(fileName, null, width, height, AllowScreenCoordinateChanges);
		}


		/// <summary>
		/// Saves the file with the specified format.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>Returns True, if the file was successfully saved.</returns>
		/// <remarks> If an 32bit palletted image format is selected, the image will be saved only as 8 bits.</remarks>
		public bool SaveToFile(string fileName)
		{
			return SaveToFile(fileName, (BitmapAntialiasOptions)null);
		}


		/// <summary>
		/// Restores the chart to its state before an export.
		/// Restores size, margins and update type.
		/// </summary>
		/// <remarks> 
		/// This function should not be used directly.</remarks>
		internal void RestoreExportChanges(int width, int height, Thickness margins, ChartUpdateTypes UpdateType, bool StartTimer)
		{
			// Clears any deferred export so a later frame does not finish it a second time.
			m_pendingExport = null;
			m_bRefreshAfterExport = true;
			InvalidateChart();
			ClearExportState();
			RestoreUpdateType(UpdateType);

			//restore margins and axis title distances
			switch (this.m_chartType)
			{
				case ActiveView.ViewXY:
					m_viewXY.Margins = margins;
					if (m_viewXY.m_listYAxes != null)
					{
						foreach (AxisY yaxis in m_viewXY.m_listYAxes)
							yaxis.m_title.m_iDistanceFromAxis = yaxis.m_title.m_iSavedDistanceFromAxis;
					}
					if (m_viewXY.m_listXAxes != null)
					{
						foreach (AxisX xaxis in m_viewXY.m_listXAxes)
							xaxis.m_title.m_iDistanceFromAxis = xaxis.m_title.m_iSavedDistanceFromAxis;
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

				// Margins are not restored for other views.
				default:
					Debugger.Break();
					break;
			}

			// Cleared before the resize, which then goes through SetSize instead of SetExportSize.
			m_bExportInProgress = false;
			ResizeRenderTarget(width, height, false);
			EnableRendering(true);

			// The timer was stopped in PrepareExportChanges only if it had been running.
			if (StartTimer && m_renderTimer != null)
				m_renderTimer.Start();
		}

		private void WaitForFrameInterval(long interval)
		{
			// The first call only starts the stopwatch and never waits.
			if (m_frameStopwatch == null)
			{
				m_frameStopwatch = new Stopwatch();
				m_frameStopwatch.Start();
				return;
			}

			// Sleeps only for the rest of the interval. Example: interval 50, 20 ms elapsed gives
			// a sleep of 30; with 50 or more elapsed there is no sleep.
			long imp = interval - m_frameStopwatch.ElapsedMilliseconds;
			if (0 < imp)
				ChartTools.Sleep((int)imp);
		}

		private Thickness PrepareExportChanges(int width, int height, int oldWidth, int oldHeight, bool allowScreenCoordinateChanges, string fileName, TargetImageFormat format, out bool triggerGdiRender, out ChartUpdateTypes updateType, out bool timerWasActive)
		{
			m_bVectorExport = false;
			m_bTriggerGDIRender = false;
			m_sExportTempFile = null;
			m_saveFileType = SaveFileType.Mem;
			if (format == TargetImageFormat.Svg)
			{
				m_bVectorExport = true;
				m_bTriggerGDIRender = true;
				m_sExportTempFile = fileName;
				// Stream and clipboard exports pass no file name. Path.GetTempFileName creates an
				// empty temp file that the vector render writes into, and later steps delete it.
				if (string.IsNullOrEmpty(fileName))
				{
					string tempPath = Path.GetTempFileName();
					m_sExportTempFile = tempPath;
				}
				m_saveFileType = SaveFileType.Svg;
			}
			else if (format == TargetImageFormat.Emf)
			{
				m_bVectorExport = true;
				m_bTriggerGDIRender = true;
				m_sExportTempFile = fileName;
				if (string.IsNullOrEmpty(fileName))
				{
					string tempPath = Path.GetTempFileName();
					m_sExportTempFile = tempPath;
				}
				m_saveFileType = SaveFileType.Emf;
			}

			// Only the vector formats SVG and EMF need the GDI render pass.
			triggerGdiRender = m_bVectorExport;
			SetSyncUpdateType(out updateType);
			timerWasActive = false;
			m_bWaitActive = false;
			m_bWaitingForFrame = false;
			m_bExportInProgress = true;

			if (ChartTools.IsTimerRunning(m_renderTimer))
			{
				timerWasActive = true;
				m_renderTimer.Stop();
			}

			// Created once and reused; it is reset on every export so a wait cannot return on an
			// earlier export's signal.
			if (m_exportDone == null)
			{
				m_exportDone = new ManualResetEvent(false);
			}

			m_exportDone.Reset();

			// Scale of export size to current size. Example: 800x600 rendered at 1600x1200 gives
			// (2, 2). When screen coordinate changes are not allowed, it stays (1, 1).
			m_exportScale = allowScreenCoordinateChanges ?
				new red.PointFloat((float)width / (float)oldWidth, (float)height / (float)oldHeight) :
				new red.PointFloat(1.0f, 1.0f);

			Thickness margins = new Thickness();
			ViewBase element = null;
			switch (m_chartType)
			{
				case ActiveView.ViewXY:
					element = m_viewXY;
					break;

				case ActiveView.ViewPolar:
					element = m_viewPolar;
					break;

				case ActiveView.ViewSmith:
					element = m_viewSmith;
					break;

				case ActiveView.View3D:
					element = m_view3D;
					break;

				case ActiveView.ViewPie3D:
					element = m_viewPie3D;
					break;

				default:
					break;
			}

			if (element != null)
			{
				// These margins are what RestoreExportChanges writes back. Views outside the
				// switch return an empty Thickness.
				margins = element.Margins;
				m_iUpdateSuspendCount++;//prevent certain update
				element.Margins = new Thickness(margins.Left, margins.Top, margins.Right, margins.Bottom);
				m_iUpdateSuspendCount--;//prevent certain update
			}

			//store axis title distances
			if (m_chartType == ActiveView.ViewXY && m_viewXY.m_listYAxes != null)
			{
				foreach (AxisY yaxis in m_viewXY.m_listYAxes)
					yaxis.m_title.m_iSavedDistanceFromAxis = yaxis.m_title.m_iDistanceFromAxis;
			}
			if (m_chartType == ActiveView.ViewXY && m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX xaxis in m_viewXY.m_listXAxes)
					xaxis.m_title.m_iSavedDistanceFromAxis = xaxis.m_title.m_iDistanceFromAxis;
			}

			// The pending flag is set before invalidating so the next rendered frame is treated as
			// the export frame.
			m_bExportRenderPending = true;
			InvalidateChart();

			SetAutoUpdateEnabled(false);

			return margins;
		}


		private void SetSyncUpdateType(out ChartUpdateTypes previousUpdateType)
		{
			int renderMode;
			GetRenderState(out renderMode);
			int status = m_renderWorker != null ? m_renderWorker.Status : 0;

			// With no render options, the caller restores Sync.
			previousUpdateType = ChartUpdateTypes.Sync;
			long pauseRenderingTime = 0;
			if (m_renderOptions != null)
			{
				previousUpdateType = m_renderOptions.UpdateType;
				// Before switching to Sync, waits out the current frame interval so the switch
				// does not land mid-frame. When status is 1 and renderMode is 2, the wait is at
				// least mm_updateIntervalForStuckRendering.
				if (previousUpdateType == ChartUpdateTypes.LimitedFrameRate)
					pauseRenderingTime = m_renderOptions.FrameInterval;
				if (status == 1 && renderMode == 2)
					pauseRenderingTime = pauseRenderingTime < mm_updateIntervalForStuckRendering ? mm_updateIntervalForStuckRendering : pauseRenderingTime;
			}
			if (0 < pauseRenderingTime)
				WaitForFrameInterval(pauseRenderingTime);

			if (m_renderOptions != null)
				m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
		}


		private void OnSaveToFileFrameRendered()
		{
			m_bExportRenderPending = false;
			m_bTriggerGDIRender = false;
			// Unsubscribes itself so a single export frame is handled only once.
			ExportFrameRendered -= OnSaveToFileFrameRendered;

			if (m_exportLock.IsHeld)
				m_exportLock.Exit();

			m_bInternalSave = true;
			m_bExportSucceeded = System.IO.File.Exists(m_sExportFilePath);
			m_bInternalSave = false;
			// Signalled last so the waiting thread reads the final success flag.
			m_exportDone.Set();
		}


		private void OnSaveToStreamFrameRendered()
		{
			m_bExportRenderPending = false;
			ExportFrameRendered -= OnSaveToStreamFrameRendered;

			if (m_exportLock.IsHeld)
				m_exportLock.Exit();


			m_bInternalSave = true;
			// m_bInternalSave makes ConfirmSvgExport skip the dialog; the user already answered it
			// in the sized overload.
			m_bExportSucceeded = this.SaveToStream(m_exportStream, m_exportFormat, m_exportAntialiasOptions);
			m_bInternalSave = false;

			//Delete temp file, is stream was used
			if (!string.IsNullOrEmpty(m_sExportTempFile))
			{
				ChartTools.DeleteFile(m_sExportTempFile);
				m_sExportTempFile = null;
			}


			m_exportDone.Set();
		}


		private void OnCopyToClipboardFrameRendered()
		{
			m_bExportRenderPending = false;
			ExportFrameRendered -= OnCopyToClipboardFrameRendered;

			if (m_exportLock.IsHeld)
				m_exportLock.Exit();

			// Uses the unsized overload, which runs at the current export size.
			m_bExportSucceeded = this.CopyToClipboard(m_clipboardFormat, m_exportAntialiasOptions);
			m_exportDone.Set();
		}

		private TargetImageFormat GetImageFormat(string fileName)
		{
			string ext = Path.GetExtension(fileName);
			// Matching ignores case. ".jpeg" and names without an extension throw. Callers reject
			// null or empty names first.
			ext = ext.ToLower();

			if (ext == ".bmp")
				return TargetImageFormat.Bmp;
			else if (ext == ".gif")
				return TargetImageFormat.Gif;
			else if (ext == ".jpg")
				return TargetImageFormat.Jpg;
			else if (ext == ".png")
				return TargetImageFormat.Png;
			else if (ext == ".tif" || ext == ".tiff")
				return TargetImageFormat.Tif;
			else if (ext == ".emf")
				return TargetImageFormat.Emf;
			else if (ext == ".svg")
				return TargetImageFormat.Svg;
			else
				throw new Exception("Not a valid image extension.");
		}

		/// <summary>
		/// Saves the file with the specified format.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="antialiasOptions">The options that control antialiasing settings for the target image. If null, antialiasing is turned off.</param>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <param name="AllowScreenCoordinateChanges">
		/// If True (default value), all changes to chart area properties (like Margin, Angles, Offsets, ...) are allowed to change during the rendering process.
		/// If False, this is prevented as much as possible - for example Clipping Rectangles are created automatically and automatic checks and adjistments are prevented. (Candlestick width changes are still permitted, as disallowing them could cause a severe decrease in performance).
		/// </param>
		/// <returns>Returns True, if the file was successfully saved.</returns>
		/// <remarks> If an 32bit palletted image format is selected, the image will be saved only as 8 bits.</remarks>
		public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;

			if (width <= 0 || height <= 0)
				return false;

			if (!CanExport())
				return false;
			int oldWidth = m_iRenderWidth;
			int oldHeight = m_iRenderHeight;
			if (oldWidth == width && oldHeight == height)
				return SaveToFile(fileName, antialiasOptions);

			// Not caught here, unlike the unsized overload. An unknown extension throws to the
			// caller.
			TargetImageFormat format = GetImageFormat(fileName);

			//Ask user if exporting to SVG and SVG Fonts are not licenced
			if (!ConfirmSvgExport(format))
				return false;

			bool bTriggerGDIRender = false;

			m_iUpdateSuspendCount++;//prevent certain update

			
			ChartUpdateTypes UpdateType = ChartUpdateTypes.Sync;
			bool OldWaitActive = m_bWaitActive;

			// OldWaitActive is overwritten by the out value, so StartTimer later restarts the
			// render timer only if it was running when the export began.
			Thickness margins = PrepareExportChanges(width, height, oldWidth, oldHeight, AllowScreenCoordinateChanges, fileName, format, out bTriggerGDIRender, out UpdateType, out OldWaitActive);

			m_iUpdateSuspendCount--; //allow update again

			m_bExportSucceeded = false; //success flag

			m_sExportFilePath = fileName;
			m_exportAntialiasOptions = antialiasOptions;

			Map.RenderingOptimization originalReneringOpt = m_viewXY.m_map.m_drawOptimization;
			// Map draw optimization is off for the export frame and put back on every return path
			// below.
			m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

			ExportFrameRendered += OnSaveToFileFrameRendered;

			ResizeForExport(width, height);

			// Waits only 1 ms, so this branch runs only if the export frame was already rendered
			// during ResizeForExport. Otherwise the method restores the chart and returns false.
			if (m_exportDone.WaitOne(1))
			{
				if (!bTriggerGDIRender)
				{
					// The frame handler only checked that the file exists. Raster formats are
					// written here by the unsized overload while the render target still has the
					// export size.
					m_bExportSucceeded = this.SaveToFile(fileName, antialiasOptions);
				}
				else
				{
					// For vector output the GDI render has already written the file, so only the
					// EMF header still needs the export size.
					if (m_saveFileType == SaveFileType.Emf)
						FixEmfDimensions(fileName);
				}
				m_viewXY.m_map.m_drawOptimization = originalReneringOpt;

				RestoreExportChanges(oldWidth, oldHeight, margins, UpdateType, OldWaitActive);
				// Both the handler's flag and a file on disk are required. A stale file from an
				// earlier run alone is not enough.
				return (m_bExportSucceeded && System.IO.File.Exists(fileName));
			}

			m_pendingExport = new PendingExportArgs { 
				OriginalRenderingOptimization = originalReneringOpt,
				OldWidth = oldWidth,
				OldHeight = oldHeight,
				Margins = margins,
				UpdateType = UpdateType,
				StartTimer = OldWaitActive,
				IsSaveToFile = true,
				TriggerGdiRender = bTriggerGDIRender,
				FileName = fileName,
				AntialiasOptions = antialiasOptions
			};


			m_viewXY.m_map.m_drawOptimization = originalReneringOpt;
			RestoreExportChanges(oldWidth, oldHeight, margins, UpdateType, OldWaitActive);
			return false;
		}

		/// <summary>
		/// Saves the file with the specified format.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="antialiasOptions">The options that control antialiasing settings for the target image. If null, antialiasing is turned off.</param>
		/// <returns>Returns True, if the file was successfully saved.</returns>
		/// <remarks> If an 32bit palletted image format is selected, the image will be saved only as 8 bits.</remarks>
		public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CanExport())
				return false;

			{

				if (fileName == null || fileName.Length == 0)
					return false;

				//save tick sizes, etc. from screen locations
				ChartUpdateTypes UpdateType;
				// Switched to Sync before the format is parsed. Every exit below, including the
				// parse failure and the finally block, restores the previous type.
				SetSyncUpdateType(out UpdateType);

				TargetImageFormat format = TargetImageFormat.Bmp;
				try
				{
					format = GetImageFormat(fileName);
				}
				catch (Exception ex)
				{
					RestoreUpdateType(UpdateType);
					
					//add message to inspection view
					AddInspectionMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this,
						"Exception caught while saving distributable snapshot preview. Please contact support.", ex.StackTrace, true, ex);
					return false;
				}

				// Vector formats are supported only in XY, Smith and Polar views
				if (m_chartType != ActiveView.ViewXY && m_chartType != ActiveView.ViewSmith && m_chartType != ActiveView.ViewPolar)
					if (format == TargetImageFormat.Emf || format == TargetImageFormat.Svg)
					{
						RestoreUpdateType(UpdateType);
						ReportVectorFormatNotSupported();
						return false;
					}

				try
				{
					if (m_rd != null)
					{
						// The device is recreated only once. If it is still invalid, the method
						// returns false and the finally block restores the update type.
						if (!m_rd.IsDeviceValid())
						{
							this.m_bRecreateContext = true;
							UpdateRenderingContext();

							//add message to inspection view
							AddInspectionMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this,
								"Engine was reinitialized upon frame saving.", (new System.Diagnostics.StackTrace()).ToString(), false);

							if (!m_rd.IsDeviceValid())
							{
								AddInspectionMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this,
									"Engine reinitialization failed. The upcoming operation cannot be completed.",
									new System.Diagnostics.StackTrace().ToString(), false);
								return false;
							}
						}

						if (format == TargetImageFormat.Bmp || format == TargetImageFormat.Png || format == TargetImageFormat.Jpg)
						{
							return SaveBitmapToFile(fileName, antialiasOptions, format);
						}
						else if (format == TargetImageFormat.Tif || format == TargetImageFormat.Gif)
						{
							bool result = false;
							// File.Create truncates an existing file. The nested SaveToStream sets
							// Sync and restores Sync, and the outer finally then restores the
							// original type.
							using (System.IO.Stream stream = System.IO.File.Create(fileName))
							{
								if (stream == null)
									return false;

								result = SaveToStream(stream, format, antialiasOptions);
							}
							return result;
						}
						// EMF and SVG are saved through the engine's metafile output
						else if (format == TargetImageFormat.Emf)
						{
							//get metafile
							ChartTools.DeleteFile(fileName);
							SaveToMetafile(SaveFileType.Emf, fileName);
							FixEmfDimensions(fileName);

							return true;
						}
						else if (format == TargetImageFormat.Svg)
						{
							// The prompt is skipped for internal saves started by the export frame
							// handlers.
							if (!m_bInternalSave && !ConfirmSvgExport(TargetImageFormat.Svg))
								return false;

							ChartTools.DeleteFile(fileName);
							SaveToMetafile(SaveFileType.Svg, fileName);
							return true;
						}
					}
				}
				catch (Exception exs)
				{
					AddInspectionMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this,
						"Exception caught while saving distributable snapshot preview. Please contact support.", exs.StackTrace, true, exs);
				}
				finally
				{
					RestoreUpdateType(UpdateType);
				}
			}

			return false;
		}
		
		private void ReportVectorFormatNotSupported()
		{

			//add message to inspection view
			AddInspectionMessage(MessageSeverity.RecoverableError, MessageType.InvalidSaveFileFormat, this, "This chart does not support vector format. Please use a raster format.", "", true);
		}

		private bool CopyMetafileToClipboard(string fileName)
		{
			FixEmfDimensions(fileName);

			// Image.FromFile keeps the file open until the image is disposed, so disposal must
			// come before DeleteFile.
			System.Drawing.Image img = System.Drawing.Image.FromFile(fileName);
			Imaging.Metafile metafile = img as System.Drawing.Imaging.Metafile;
			if (metafile == null)
				return false;

			ClipboardTools.SetMetafile(this.Handle, metafile);

			metafile.Dispose();
			img = null;
			metafile = null;

			ChartTools.DeleteFile(fileName);

			return true;
		}

		/// <summary>
		/// Fixes the EMF dimensions.
		/// </summary>
		/// <param name="imgData">The image data.</param>
		private void FixEmfDimensions(ref byte[] imgData)
		{
			if (imgData.Length < 40)
				return;

			// Bytes 8..23 become four little-endian Int32 values 0, 0, iWidth, iHeight, and bytes
			// 24..39 become 0, 0, iFrameW, iFrameH. The export size wins over the on-screen render
			// size whenever it is positive.
			int pos = 8;
			imgData[pos++] = 0x00;
			imgData[pos++] = 0x00;
			imgData[pos++] = 0x00;
			imgData[pos++] = 0x00;

			imgData[pos++] = 0x00;
			imgData[pos++] = 0x00;
			imgData[pos++] = 0x00;
			imgData[pos++] = 0x00;

			int iWidth = m_iExportWidth > 0 ? m_iExportWidth : m_iRenderWidth;
			int iHeight = m_iExportHeight > 0 ? m_iExportHeight : m_iRenderHeight;

			imgData[pos++] = (byte)((iWidth & 0x000000ff));
			imgData[pos++] = (byte)((iWidth & 0x0000ff00) >> 8);
			imgData[pos++] = (byte)((iWidth & 0x00ff0000) >> 16);
			imgData[pos++] = (byte)((iWidth & 0xff000000) >> 24);

			imgData[pos++] = (byte)((iHeight & 0x000000ff));
			imgData[pos++] = (byte)((iHeight & 0x0000ff00) >> 8);
			imgData[pos++] = (byte)((iHeight & 0x00ff0000) >> 16);
			imgData[pos++] = (byte)((iHeight & 0xff000000) >> 24);

			// Bytes 72..87 are read as four little-endian Int32 values and turned into ratios.
			// Example: width 800, x1 = 1920, x2 = 508 gives iFrameW = (800 * 508) / 1920 * 100 =
			// 21166.
			float x1 = ReadInt32(imgData, 72);
			float y1 = ReadInt32(imgData, 76);
			float x2 = ReadInt32(imgData, 80);
			float y2 = ReadInt32(imgData, 84);

			int iFrameW = (int)((iWidth * x2) / x1 * 100);
			int iFrameH = (int)((iHeight * y2) / y1 * 100);
			
			imgData[pos++] = (byte)(0x00);
			imgData[pos++] = (byte)(0x00);
			imgData[pos++] = (byte)(0x00);
			imgData[pos++] = (byte)(0x00);

			imgData[pos++] = (byte)(0x00);
			imgData[pos++] = (byte)(0x00);
			imgData[pos++] = (byte)(0x00);
			imgData[pos++] = (byte)(0x00);

			imgData[pos++] = (byte)((iFrameW & 0x000000ff));
			imgData[pos++] = (byte)((iFrameW & 0x0000ff00) >> 8);
			imgData[pos++] = (byte)((iFrameW & 0x00ff0000) >> 16);
			imgData[pos++] = (byte)((iFrameW & 0xff000000) >> 24);

			imgData[pos++] = (byte)((iFrameH & 0x000000ff));
			imgData[pos++] = (byte)((iFrameH & 0x0000ff00) >> 8);
			imgData[pos++] = (byte)((iFrameH & 0x00ff0000) >> 16);
			imgData[pos++] = (byte)((iFrameH & 0xff000000) >> 24);
		}


		private void FixEmfDimensions(string fileName)
		{
			try
			{
				long fileLength = 0;
				byte[] imgData = null;
				using (System.IO.FileStream fs = System.IO.File.OpenRead(fileName))
				{
					fileLength = fs.Length;
					imgData = new byte[fs.Length];
					// The whole file is patched in memory and written back at the same length. Any
					// exception leaves the file as it was.
					fs.Read(imgData, 0, (int)fileLength);
					fs.Dispose();
				}

				FixEmfDimensions(ref imgData);

				using (System.IO.FileStream fs = System.IO.File.OpenWrite(fileName))
				{
					fs.Write(imgData, 0, (int)fileLength);
					fs.Dispose();
				}
			}
			catch (Exception)
			{

			}
		}

		private int ReadInt32(byte[] data, int offset)
		{
			// Little-endian read. A top byte above 127 wraps to a negative value in unchecked
			// arithmetic, which matches a signed 32-bit read.
			return data[offset] + data[offset + 1] * 256 + data[offset + 2] * 65536 + data[offset + 3] * 16777216;
		}


		/// <summary>
		/// Restores the chart's update type.
		/// </summary>
		private void RestoreUpdateType(ChartUpdateTypes UpdateType)
		{
			if (m_renderOptions != null)
				m_renderOptions.UpdateType = UpdateType;
			// Restarting here makes the next WaitForFrameInterval measure from the end of this
			// export.
			if (m_frameStopwatch != null)
				m_frameStopwatch.Restart();
		}

		/// <summary>
		/// Saves the chart to a stream in a bitmap format.
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		/// <returns>Returns True, if the operation successfully completes, false otherwise.</returns>
		public bool SaveToStream(Stream stream)
		{
			return SaveToStream(stream, TargetImageFormat.Bmp, (BitmapAntialiasOptions)null);
		}


		/// <summary>
		/// Saves the chart to a stream
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		/// <param name="format">The desired image format.</param>
		/// <returns>Returns True, if the operation successfully completes, false otherwise.</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format)
		{
			return SaveToStream(stream, format, (BitmapAntialiasOptions)null);
		}


		/// <summary>
		/// Saves the chart to a stream
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		/// <param name="antialiasOptions">The options that control antialiasing settings for the target image. If null, antialiasing is turned off.</param>
		/// <returns>Returns True, if the operation successfully completes, false otherwise.</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CanExport() || stream == null)
				return false;

			//save tick sizes, etc. from screen locations
			ChartUpdateTypes UpdateType;
			SetSyncUpdateType(out UpdateType);

			if (m_rd != null)
			{
				if (!m_rd.IsDeviceValid())
				{
					m_bRecreateContext = true;
					UpdateRenderingContext();

					//add message to inspection view
					AddInspectionMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this,
						"Engine reinitialization while copying to stream. Recreation will be attempted.", (new System.Diagnostics.StackTrace()).ToString(), false);

					if (!m_rd.IsDeviceValid())
					{
						//add message to inspection view
						AddInspectionMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this,
							"Engine reinitialization while copying did not revalidate the engine. The upcoming operation cannot be completed.",
							new System.Diagnostics.StackTrace().ToString(), false);
						return false;
					}
				}

				if (format == TargetImageFormat.Bmp || format == TargetImageFormat.Jpg || format == TargetImageFormat.Png || format == TargetImageFormat.Tif ||
					format == TargetImageFormat.Gif)
				{
					BitmapAntialiasOptions op = null;
					if (antialiasOptions != null)
					{
						// The caller's options are copied into a new object; only these three
						// properties carry over.
						op =
							new BitmapAntialiasOptions()
							{
								ActualPixelWeight = antialiasOptions.ActualPixelWeight,
								BlurRadius = antialiasOptions.BlurRadius,
								ResolutionDivider = antialiasOptions.ResolutionDivider,
							};
					}

					RenderSnapshot snapshot = m_rd.TakeSnapshot(op);
					if (snapshot != null)
					{
						SnapshotWriter renderSnap = new SnapshotWriter(snapshot);
						renderSnap.Write(stream, RenderConverters.ToSnapshotFormat(format));
					}

					RestoreUpdateType(UpdateType);
					return true;
				}
				else if (format == TargetImageFormat.Emf || format == TargetImageFormat.Svg)
				{
					// Vector output is produced only for XY, Smith and Polar views.
					if (ActiveView.ViewXY == m_chartType || ActiveView.ViewSmith == m_chartType || ActiveView.ViewPolar == m_chartType)
					{
						//copy through a temp file
						string tempPath = System.IO.Path.GetTempFileName();

						if (format == TargetImageFormat.Emf)
						{
							SaveToMetafile(SaveFileType.Emf, tempPath);
							FixEmfDimensions(tempPath);
						}
						else if (format == TargetImageFormat.Svg)
						{
							if (!m_bInternalSave && !ConfirmSvgExport(format))
							{
								RestoreUpdateType(UpdateType);
								return false;
							}

							SaveToMetafile(SaveFileType.Svg, tempPath);
						}

						System.IO.FileStream fs = System.IO.File.OpenRead(tempPath);
						if (fs != null)
						{
							long fileLength = fs.Length;
							byte[] imgData = new byte[fileLength];

							// read current metafile into array
							fs.Read(imgData, 0, (int)fileLength);

							// reset target stream
							stream.SetLength(fileLength);
							stream.Write(imgData, 0, (int)fileLength);
							fs.Dispose();
							ChartTools.DeleteFile(tempPath);

							RestoreUpdateType(UpdateType);
							return true;
						}
					}
					else
					{
						RestoreUpdateType(UpdateType);
						ReportVectorFormatNotSupported();
					}
					RestoreUpdateType(UpdateType);

					return false;
				}
			}

			RestoreUpdateType(UpdateType);
			return false;
		}


		/// <summary>
		/// Saves the chart to a stream in a bitmap format.
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <returns>Returns True, if the operation successfully completes, false otherwise.</returns>
		public bool SaveToStream(Stream stream, int width, int height)
		{
			return SaveToStream(stream, TargetImageFormat.Bmp, null, width, height);
		}


		/// <summary>
		/// Saves the chart to a stream in a bitmap format.
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <param name="AllowScreenCoordinateChanges">
		/// If True (default value), all changes to chart area properties (like Margin, Angles, Offsets, ...) are allowed to change during the rendering process.
		/// If False, this is prevented as much as possible - for example Clipping Rectangles are created automatically and automatic checks and adjistments are prevented. (Candlestick width changes are still permitted, as disallowing them could cause a severe decrease in performance).
		/// </param>
		/// <returns>Returns True, if the operation successfully completes, false otherwise.</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return SaveToStream(stream, format, null, width, height, AllowScreenCoordinateChanges);
		}

		/// <summary>
		/// Save the chart to a stream in the specified format.
		/// </summary>
		/// <param name="stream">The destination stream.</param>
		/// <param name="antialiasOptions">The options that control antialiasing settings for the target image. If null, antialiasing is turned off.</param>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <returns>Returns True, if the operation successfully completes, false otherwise.</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (stream == null)
				return false;

			if (width <= 0 || height <= 0)
				return false;

			// Asked before CanExport, so the user sees the SVG prompt once. The nested save runs
			// with m_bInternalSave set.
			if (!ConfirmSvgExport(format))
				return false;

			if (!CanExport())
				return false;
			int oldWidth = m_iRenderWidth;
			int oldHeight = m_iRenderHeight;
			if (oldWidth == width && oldHeight == height)
				return SaveToStream(stream, format, antialiasOptions);

			bool bTriggerGDIRender = false;

			//disable updates
			m_iUpdateSuspendCount++;
			ChartUpdateTypes UpdateType = ChartUpdateTypes.Sync;
			// Captured before PrepareExportChanges switches to Sync, and restored at the end
			// instead of UpdateType.
			ChartUpdateTypes oldUpdateType = m_renderOptions.UpdateType;
			bool OldWaitActive = m_bWaitActive;

			Thickness margins = PrepareExportChanges(width, height, oldWidth, oldHeight, AllowScreenCoordinateChanges, null, 
				format, out bTriggerGDIRender, out UpdateType, out OldWaitActive);
			m_iUpdateSuspendCount--; //enable update again

			m_bExportSucceeded = false; //success flag

			m_exportStream = stream;
			m_exportFormat = format;
			m_exportAntialiasOptions = antialiasOptions;

			// Puts the previous update type back for the duration of the export render.
			if (m_renderOptions != null)
				m_renderOptions.UpdateType = UpdateType;

			Map.RenderingOptimization originalReneringOpt = m_viewXY.m_map.m_drawOptimization;
			m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

			ExportFrameRendered += OnSaveToStreamFrameRendered;
			ResizeForExport(width, height);

			// Blocks for up to 10 s. On timeout m_bExportSucceeded stays false.
			m_exportDone.WaitOne(10000); //timeout to make sure no deadlock occurs

			m_viewXY.m_map.m_drawOptimization = originalReneringOpt;

			RestoreExportChanges(oldWidth, oldHeight, margins, oldUpdateType, OldWaitActive);

			return m_bExportSucceeded;
		}

		/// <summary>
		/// Captures the Chart contents and returns it's snapshot as a byte array.
		/// </summary>
		/// <param name="width">After the call, contains width, in pixels, of the retrieved snapshot byte map</param>
		/// <param name="height">After the call, contains height, in pixels, of the retrieved snapshot byte map</param>
		/// <param name="format">After the call, contains format of the retrieved snapshot byte map. If PixelFormat.None, capture failed due to inconsistency of the chart state.</param>
		/// <returns>Returns byte array containing chart contents snapshot or null, if error occurs.</returns>
		public byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
		{
			// On failure, width and height are -1 and format is PixelFormat.None.
			if (CanExport() && m_rd != null)
			{
				PixelFormat pf;
				byte[] resData = m_rd.CaptureToByteArray(out width, out height, out pf);
				format = pf;
				return resData;
			}

			format = PixelFormat.None;
			width = -1;
			height = -1;
			return null;
		}

		private bool ConfirmSvgExport(TargetImageFormat format)
		{
			//Ask user if exporting to SVG and SVG Fonts are not licenced
			if (format == TargetImageFormat.Svg && (m_bWarnSvgFonts && !m_bInternalSave))
			{
				System.Windows.Forms.DialogResult dr = FormsMessageBox.Show(Properties.lcwpf.ExportSVGFontsWarning, Properties.lcwpf.ExportSVGFontsWarningCaption,
					System.Windows.Forms.MessageBoxButtons.YesNoCancel);

				if (dr == System.Windows.Forms.DialogResult.Yes)
					m_bSvgSkipFonts = false;
				else if (dr == System.Windows.Forms.DialogResult.No)
					m_bSvgSkipFonts = true;
				else 
				{
					m_bSvgSkipFonts = false;
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Copies the control to clipboard as an EMF image (vector).
		/// </summary>
		public void CopyToClipboardAsEmf()
		{
			// Ignores the result. Views without metafile support throw ChartException.
			CopyToClipboard(ClipboardImageFormat.Emf);
		}


		/// <summary>
		/// Copies the control to clipboard as a bitmap.
		/// </summary>
		/// <returns>Returns a value of True, if the operation succeded, False otherwise.</returns>
		public bool CopyToClipboard()
		{
			return CopyToClipboard(ClipboardImageFormat.Bmp, (BitmapAntialiasOptions)null);
		}


		/// <summary>
		/// Copies the control to clipboard as an image in the specified format.
		/// </summary>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <returns>Returns a value of True, if the operation succeded, False otherwise.</returns>
		public bool CopyToClipboard(int width, int height)
		{
			return CopyToClipboard(ClipboardImageFormat.Bmp, width, height, true);
		}


		/// <summary>
		/// Copies the control to clipboard as an image in the specified format.
		/// </summary>
		/// <param name="imageFormat">Format of the image.</param>
		/// <returns>Returns a value of True, if the operation succeded, False otherwise.</returns>
		public bool CopyToClipboard(ClipboardImageFormat imageFormat)
		{
			return CopyToClipboard(imageFormat, (BitmapAntialiasOptions)null);
		}


		/// <summary>
		/// Copies the control to clipboard as an image in the specified format.
		/// </summary>
		/// <param name="imageFormat">Format of the image.</param>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <param name="AllowScreenCoordinateChanges">
		/// If True (default value), all changes to chart area properties (like Margin, Angles, Offsets, ...) are allowed to change during the rendering process.
		/// If False, this is prevented as much as possible - for example Clipping Rectangles are created automatically and automatic checks and adjistments are prevented. (Candlestick width changes are still permitted, as disallowing them could cause a severe decrease in performance).
		/// </param>
		/// <returns>Returns a value of True, if the operation succeded, False otherwise.</returns>
		public bool CopyToClipboard(ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return CopyToClipboard(imageFormat, null, width, height, AllowScreenCoordinateChanges);
		}

		/// <summary>
		/// Copies the control to clipboard as an image in the specified format.
		/// </summary>
		/// <param name="imageFormat">Format of the image.</param>
		/// <param name="antialiasOptions">The options that control antialiasing settings for the target image. If null, antialiasing is turned off.</param>
		/// <returns>Returns a value of True, if the operation succeded, False otherwise.</returns>
		public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CanExport())
				return false;

			// Raster formats go through an in-memory copy of SaveToStream before reaching the
			// clipboard.
			System.IO.Stream stream = new System.IO.MemoryStream();

			TargetImageFormat fileFormat = TargetImageFormat.Bmp;
			switch (format)
			{
				case ClipboardImageFormat.Bmp:
				case ClipboardImageFormat.Gif:
				case ClipboardImageFormat.Jpg:
				case ClipboardImageFormat.Png:
				case ClipboardImageFormat.Tif:
					if (format == ClipboardImageFormat.Bmp)
						fileFormat = TargetImageFormat.Bmp;
					else if (format == ClipboardImageFormat.Gif)
						fileFormat = TargetImageFormat.Gif;
					else if (format == ClipboardImageFormat.Jpg)
						fileFormat = TargetImageFormat.Jpg;
					else if (format == ClipboardImageFormat.Png)
						fileFormat = TargetImageFormat.Png;
					else if (format == ClipboardImageFormat.Tif)
						fileFormat = TargetImageFormat.Tif;

					if (!SaveToStream(stream, fileFormat, antialiasOptions))
					{
						break;
					}

					stream.Position = 0;
					System.Windows.Forms.Clipboard.SetImage(System.Drawing.Image.FromStream(stream));
					stream.Close();

					return true;

				case ClipboardImageFormat.Emf:
					// Only XY, Polar and Smith views produce a metafile. Other views throw instead
					// of returning false.
					if ((ActiveView.ViewXY == m_chartType || ActiveView.ViewPolar == m_chartType || ActiveView.ViewSmith == m_chartType))
					{
						ChartUpdateTypes UpdateType;
						SetSyncUpdateType(out UpdateType);

						string tempPath = System.IO.Path.GetTempFileName();
						SaveToMetafile(SaveFileType.Emf, tempPath);

						bool res = CopyMetafileToClipboard(tempPath);
						RestoreUpdateType(UpdateType);

						return res;
					}

					throw new ChartException(this, MessageType.CopyToClipboardFailed, "This chart does not support metafile for this chart type.", true);
			}

			// Reached for a failed raster save or an unknown format value.
			return false;
		}


		/// <summary>
		/// Copies the control to clipboard as an image in the specified format.
		/// </summary>
		/// <param name="imageFormat">Format of the image.</param>
		/// <param name="antialiasOptions">The options that control antialiasing settings for the target image. If null, antialiasing is turned off.</param>
		/// <param name="width">The width of the target image.</param>
		/// <param name="height">The Height of the target image.</param>
		/// <param name="AllowScreenCoordinateChanges">
		/// If True (default value), all changes to chart area properties (like Margin, Angles, Offsets, ...) are allowed to change during the rendering process.
		/// If False, this is prevented as much as possible - for example Clipping Rectangles are created automatically and automatic checks and adjistments are prevented. (Candlestick width changes are still permitted, as disallowing them could cause a severe decrease in performance).
		/// </param>
		/// <returns>Returns a value of True, if the operation succeded, False otherwise.</returns>
		public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (width <= 0 || height <= 0)
				return false;

			if (!CanExport())
				return false;
			int oldWidth = m_iRenderWidth;
			int oldHeight = m_iRenderHeight;
			if (oldWidth == width && oldHeight == height)
				return CopyToClipboard(format, antialiasOptions);

			TargetImageFormat imgFormat = TargetImageFormat.Bmp;
			switch (format)
			{
				case ClipboardImageFormat.Bmp:
					imgFormat = TargetImageFormat.Bmp;
					break;

				case ClipboardImageFormat.Gif:
					imgFormat = TargetImageFormat.Gif;
					break;

				case ClipboardImageFormat.Jpg:
					imgFormat = TargetImageFormat.Jpg;
					break;

				case ClipboardImageFormat.Png:
					imgFormat = TargetImageFormat.Png;
					break;

				case ClipboardImageFormat.Tif:
					imgFormat = TargetImageFormat.Tif;
					break;

				case ClipboardImageFormat.Emf:
					imgFormat = TargetImageFormat.Emf;
					break;
			}

			bool bTriggerGDIRender;

			ChartUpdateTypes UpdateType = ChartUpdateTypes.Sync;
			bool OldWaitActive = m_bWaitActive;
			Thickness margins = PrepareExportChanges(width, height, oldWidth, oldHeight, AllowScreenCoordinateChanges, null, 
				imgFormat, out bTriggerGDIRender, out UpdateType, out OldWaitActive);

			// Set by PrepareExportChanges only for EMF; it is null for raster formats.
			string tempFileName = m_sExportTempFile;
			m_bTriggerGDIRender = bTriggerGDIRender;

			// Start render, prepare data
			m_bExportSucceeded = false;

			m_exportAntialiasOptions = antialiasOptions;

			m_clipboardFormat = format;

			Map.RenderingOptimization originalReneringOpt = m_viewXY.m_map.m_drawOptimization;
			m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

			ExportFrameRendered += OnCopyToClipboardFrameRendered;
			ResizeForExport(width, height);

			// The EMF is copied from the temp file right after the resize, before the wait.
			if (format == ClipboardImageFormat.Emf)
				CopyMetafileToClipboard(tempFileName);

			// Same 1 ms check as SaveToFile: the export is complete here only if the frame was
			// rendered during the resize.
			if (m_exportDone.WaitOne(1))
			{
				m_viewXY.m_map.m_drawOptimization = originalReneringOpt;

				RestoreExportChanges(oldWidth, oldHeight, margins, UpdateType, OldWaitActive);
				return m_bExportSucceeded;
			}

			m_pendingExport = new PendingExportArgs()
			{
				OriginalRenderingOptimization = originalReneringOpt,
				OldWidth = oldWidth,
				OldHeight = oldHeight,
				Margins = margins,
				UpdateType = UpdateType,
				StartTimer = OldWaitActive,
				IsSaveToFile = false,
				TriggerGdiRender = bTriggerGDIRender,
				FileName = null,
				AntialiasOptions = antialiasOptions
			};
			return false;
		}

		private void ResizeForExport(int width, int height)
		{
			lock (m_resizeLock)
			{
				// The suspend count is put back to its value from before the resize, whatever
				// SetRenderTargetSize and UpdateRenderingContext leave it at.
				int suspendCount = m_iUpdateSuspendCount;
				SetRenderTargetSize(width, height, true);
				UpdateRenderingContext();
				m_iUpdateSuspendCount = suspendCount;
			}
		}

		internal void ResizeRenderTarget(double width, double height, bool forExport)
		{
			SetRenderTargetSize(width, height, forExport);
		}

		private void SetRenderTargetSize(double width, double height, bool forExport)
		{
			// Sizes are truncated to int, so 799.9 becomes 799.
			if (forExport)
				m_rd.SetExportSize((int)width, (int)height);
			else
				m_rd.SetSize((int)width, (int)height);

			// The target fields are set before the coordinate and layout updates run.
			m_iTargetWidth = (int)width;
			m_iTargetHeight = (int)height;
			UpdateScreenCoordinates();
			UpdateLayoutSizes();
			InvalidateChart();
		}
	}
}
