using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Drawing.Color;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using ElvaRo.WPF.BindableCharting.Axes;
using Brushes = System.Windows.Media.Brushes;
using Canvas = System.Windows.Controls.Canvas;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using ElvaRo.RenderingEngines;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using Rectangle = System.Drawing.Rectangle;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Save

		/// <summary>
		/// Save the currently displayed chart view into a picture file.
		/// </summary>
		/// <remarks>
		/// Currently the following image types are supported for saving: 
		/// bmp, png, jpg, gif, tiff, emf, svg, wmf
		/// Vector formats (emf, svg and wmf) are supported only with viewXY, viewPolar and viewSmith.
		/// </remarks>
		/// <param name="fileName">Target file name (including the file name extension).</param>
		/// <param name="antialiasOptions">Defines the antialias options used only when bitmap format is used</param>
		/// <returns> Returns true if the save operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. invalid file name, no target
		/// path or not exist.).</returns>
		public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CheckDrawingReady()) return false;
			if (fileName == null || fileName.Length == 0) return false;
			ChartUpdateTypes updateTypeHolder;
			// WaitFrameLimit stores the current update type. Every exit after this point must pass
			// it to EndSaving so rendering returns to its previous mode.
			WaitFrameLimit(out updateTypeHolder);
			TargetImageFormat chartFormat = TargetImageFormat.Bmp;
			try
			{
				chartFormat = GetTargetImageFormat(fileName);
			}
			catch (Exception e)
			{
				EndSaving(updateTypeHolder);
				HandleChartMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this,
								   "Make sure you have defined a valid target path, with write permission.\nAlso check the chart has appeared on screen before trying to save to file.", e.StackTrace, true, e);
				return false;
			}
			// Vector formats are rejected for views other than XY, Smith and polar before any
			// device work is done.
			if (m_chartType != ActiveView.ViewXY && m_chartType != ActiveView.ViewSmith &&
				m_chartType != ActiveView.ViewPolar)
				if (chartFormat == TargetImageFormat.Emf || chartFormat == TargetImageFormat.Wmf || chartFormat == TargetImageFormat.Svg)
				{
					EndSaving(updateTypeHolder);
					ThrowViewXYSaveFormatError();
					return false;
				}
			try
			{
				if (m_rd != null)
				{
					if (!m_rd.IsValidDevice())
					{

						// An invalid device gets one forced re-creation through a full draw. If it
						// is still invalid, the save is abandoned.
						m_bDeviceCreatePending = true;
						DrawChartMain();
						HandleChartMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this, "RenderDevice is invalid and was required to be re-initialized.", new StackTrace().ToString(), false, null);
						if (!m_rd.IsValidDevice())
						{
							HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "SaveToFile operation cancelled as render device was invalid and it could not be re-initialized.", new StackTrace().ToString(), false, null);
							return false;
						}
					}
					if (chartFormat == TargetImageFormat.Bmp || chartFormat == TargetImageFormat.Png ||
						chartFormat == TargetImageFormat.Jpg)
					{
						return CaptureToFile(fileName, antialiasOptions);
					}
					if (chartFormat == TargetImageFormat.Tif || chartFormat == TargetImageFormat.Gif)
					{
						bool returnValue = false;
						using (Stream saveStream = System.IO.File.Create(fileName))
						{
							if (saveStream == null) return false;
							returnValue = SaveToStream(saveStream, chartFormat, antialiasOptions);
						}
						return returnValue;
					}
					if (chartFormat == TargetImageFormat.Emf)
					{
						// The target is deleted first so that Export writes a fresh file.
						ChartTools.DeleteFile(fileName);
						Export(Destination.FileEMF, fileName);
						// Without this, the exported EMF opens as a large bitmap rather than as
						// scalable vector content.
						FixEMFFileHeader(fileName);
						return true;
					}
					if (chartFormat == TargetImageFormat.Wmf)
					{
						ChartTools.DeleteFile(fileName);
						Export(Destination.FileWMF, fileName);
						return true;
					}
					if (chartFormat == TargetImageFormat.Svg)
					{
						// The bitmap question is skipped when the render-finished path has already
						// asked it.
						if (!m_bAskedSVGBitmapSaveByRenderFinish &&
							AllowSVGOutput(TargetImageFormat.Svg) == false)
							return false;
						ChartTools.DeleteFile(fileName);
						Export(Destination.FileSVG, fileName);
						return true;
					}
				}
			}
			catch (Exception e)
			{
				HandleChartMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this,
								   "Make sure you have defined a valid target path, with write permission.", e.StackTrace, true, e);
			}
			finally
			{
				EndSaving(updateTypeHolder);
			}
			return false;
		}
		private void ThrowViewXYSaveFormatError()
		{
			HandleChartMessage(MessageSeverity.RecoverableError, MessageType.InvalidSaveFileFormat, this,
								   "Vector output supported only in XY view.", "", true, null);
		}
		/// <summary>
		/// Fixes the header, puts the metafile on the clipboard, then disposes it before deleting
		/// the temp file, because the file stays locked while the image is open. Returns false when
		/// the file does not load as a metafile.
		/// </summary>
		private bool FixEMFClipboardFile(string fileName)
		{
			FixEMFFileHeader(fileName);
			System.Drawing.Imaging.Metafile emf = System.Drawing.Image.FromFile(fileName) as System.Drawing.Imaging.Metafile;
			if (emf == null) return false;
			ElvaRo.RenderingEngines.Gdi.ClipboardMetafileHelper.PutEnhMetafileOnClipboard(Handle, emf);
			emf.Dispose();
			emf = null;
			ChartTools.DeleteFile(fileName);
			return true;
		}
		/// <summary>
		/// Rewrites the bounding and frame rectangles of an EMF header in place so that viewers
		/// treat the file as vector data sized to the chart client area. Files shorter than 40
		/// bytes are left untouched. The reads at offsets 72 to 84 are not length-checked, so they
		/// rely on the header being long enough.
		/// </summary>
		private void FixEMFFileHeader(ref byte[] aFile)
		{
			if (aFile.Length < 40) return;
			// Writing starts at offset 8. Each rectangle is four little-endian 32-bit ints: left
			// and top are forced to 0, then right and bottom are taken from the client size.
			int ind = 8;
			//Find the Rectangle size
			//NOTE. Fix to the emf bounding box as that is the only thing that makes emf really vector based
			//When using the rest it will produce big/hi-res bitmap image of the emf
			//Model's boundig rect
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = (byte)(m_iClientSizeW & 0xFF);
			aFile[ind++] = (byte)((m_iClientSizeW >> 8) & 0xFF);
			aFile[ind++] = (byte)((m_iClientSizeW >> 16) & 0xFF);
			aFile[ind++] = (byte)((m_iClientSizeW >> 24) & 0xFF);
			aFile[ind++] = (byte)(m_iClientSizeH & 0xFF);
			aFile[ind++] = (byte)((m_iClientSizeH >> 8) & 0xFF);
			aFile[ind++] = (byte)((m_iClientSizeH >> 16) & 0xFF);
			aFile[ind++] = (byte)((m_iClientSizeH >> 24) & 0xFF);

			//Reference device size in pixels
			float pixX = From4ByteToInt(aFile, 72);
			float pixY = From4ByteToInt(aFile, 76);
			//Reference device size in millimeters
			float mmX = From4ByteToInt(aFile, 80);
			float mmY = From4ByteToInt(aFile, 84);

			//Image size in 100th mm
			int szWidth = (int)(m_iClientSizeW * mmX / pixX * 100);
			int szHeight = (int)(m_iClientSizeH * mmY / pixY * 100);

			// The second rectangle continues straight after the first, at offset 24, and uses the
			// same 0,0,right,bottom layout, but in 0.01 mm units.
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = 0x0;
			aFile[ind++] = (byte)(szWidth & 0xFF);
			aFile[ind++] = (byte)((szWidth >> 8) & 0xFF);
			aFile[ind++] = (byte)((szWidth >> 16) & 0xFF);
			aFile[ind++] = (byte)((szWidth >> 24) & 0xFF);
			aFile[ind++] = (byte)(szHeight & 0xFF);
			aFile[ind++] = (byte)((szHeight >> 8) & 0xFF);
			aFile[ind++] = (byte)((szHeight >> 16) & 0xFF);
			aFile[ind++] = (byte)((szHeight >> 24) & 0xFF);
		}
		/// <summary>
		/// Any I/O failure is swallowed, so callers always carry on as if the header had been
		/// fixed. The whole file is read into memory, and its length is cast to int for Read and
		/// Write.
		/// </summary>
		private void FixEMFFileHeader(string fileName)
		{
			try
			{
				long fileSize = 0;
				byte[] aFile = null;
				using (FileStream fsource = System.IO.File.OpenRead(fileName))
				{
					fileSize = fsource.Length;
					aFile = new byte[fsource.Length];
					fsource.Read(aFile, 0, (int)fileSize);
				}
				FixEMFFileHeader(ref aFile);
				// OpenWrite does not truncate, but the byte count is unchanged, so the file is
				// fully overwritten.
				using (FileStream fdest = System.IO.File.OpenWrite(fileName))
				{
					fdest.Write(aFile, 0, (int)fileSize);
				}
			}
			catch (Exception)
			{
			}
		}
		private int From4ByteToInt(byte[] bytes, int startIndex)
		{
			// Little-endian assembly of four bytes. A top byte of 0x80 or higher shifts into the
			// sign bit and gives a negative value.
			return bytes[startIndex] + (bytes[startIndex + 1] << 8) + (bytes[startIndex + 2] << 16) + (bytes[startIndex + 3] << 24);
		}
		private void EndSaving(ChartUpdateTypes chartUpdateType)
		{
			// Restarting the stopwatch starts the save frame-time limit again from the end of this
			// save.
			if (m_renderOptions != null) m_renderOptions.UpdateType = chartUpdateType;
			if (m_stopWatchSaveFrameTimeLimiter != null) m_stopWatchSaveFrameTimeLimiter.Restart();
		}

		#endregion

		#region Save, Stream

		/// <summary>
		/// Save the currently displayed chart view into a stream.
		/// </summary>
		/// <remarks>
		/// Currently chart views can be saved into following formats: 
		/// bmp, png, jpg, gif, tiff
		/// </remarks>
		/// <param name="stream">Target stream</param>
		/// <returns> Returns true if the save operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. invalid Stream).</returns>
		public bool SaveToStream(Stream stream)
		{
			return SaveToStream(stream, TargetImageFormat.Bmp, null);
		}
		/// <summary>
		/// Save the currently displayed chart view into a stream.
		/// </summary>
		/// <remarks>
		/// Currently chart views can be saved into following formats: 
		/// bmp, png, jpg, gif, tiff
		/// </remarks>
		/// <param name="stream">Target stream</param>
		/// <param name="format">Target file format</param>
		/// <returns> Returns true if the save operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. invalid Stream).</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format)
		{
			return SaveToStream(stream, format, null);
		}
		/// <summary>
		/// Save the currently displayed chart view into a stream.
		/// </summary>
		/// <remarks>Supported target image formats: bmp,gif,tiff,png,jpg</remarks>
		/// <param name="stream">Target stream</param>
		/// <param name="format">Target image format</param>
		/// <param name="antialiasOptions">Defines the antialias options used only when bitmap format is used</param>
		/// <returns>true if operation was successful</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CheckDrawingReady() || stream == null)
				return false;

			ChartUpdateTypes updateTypeHolder;
			WaitFrameLimit(out updateTypeHolder);
			if (m_rd != null)
			{
				if (!m_rd.IsValidDevice())
				{
					m_bDeviceCreatePending = true;
					DrawChartMain();
					HandleChartMessage(MessageSeverity.Debug, MessageType.EngineReinitialization, this, "RenderDevice is invalid and was required to be re-initialized.", new StackTrace().ToString(), false, null);
					if (!m_rd.IsValidDevice())
					{
						HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, "SaveToStream operation cancelled as render device was invalid and it could not be re-initialized.", new StackTrace().ToString(), false, null);
						return false;
					}
				}

				if (format == TargetImageFormat.Bmp || format == TargetImageFormat.Gif ||
					format == TargetImageFormat.Jpg || format == TargetImageFormat.Png ||
				format == TargetImageFormat.Tif)
				{
					IBitmapData bitmap = null;
					BitmapAntialiasOptions antialias = null;
					// The options are copied so that the capture never holds the caller's
					// instance.
					if (antialiasOptions != null)
					{
						antialias = new BitmapAntialiasOptions()
						{
							ActualPixelWeight = antialiasOptions.ActualPixelWeight,
							BlurRadius = antialiasOptions.BlurRadius,
							ResolutionDivider = antialiasOptions.ResolutionDivider
						};
					}
					// A null capture writes nothing to the stream and returns false.
					bitmap = m_rd.CaptureToBitmap(antialias);
					if (bitmap != null)
					{
						new BitmapDataWpf(bitmap).Save(stream, format.ToBitmapSaveFormat());
					}
					EndSaving(updateTypeHolder);
					return bitmap != null;
				}
				else if (format == TargetImageFormat.Emf || format == TargetImageFormat.Svg || format == TargetImageFormat.Wmf)
				{
					if (m_chartType == ActiveView.ViewXY || m_chartType == ActiveView.ViewSmith || m_chartType == ActiveView.ViewPolar)
					{
						// Vector exports go through a temp file, which is then copied into the
						// caller's stream.
						string tempPath = Path.GetTempFileName();
						if (format == TargetImageFormat.Emf)
						{
							Export(Destination.FileEMF, tempPath);
							FixEMFFileHeader(tempPath);
						}
						else if (format == TargetImageFormat.Svg)
						{
							if (!m_bAskedSVGBitmapSaveByRenderFinish &&
								AllowSVGOutput(format) == false)
							{
								EndSaving(updateTypeHolder);
								return false;
							}
							Export(Destination.FileSVG, tempPath);
						}
						else if (format == TargetImageFormat.Wmf)
						{
							Export(Destination.FileWMF, tempPath);
						}
						FileStream tempStream = System.IO.File.OpenRead(tempPath);
						if (tempStream != null)
						{
							long length = tempStream.Length;
							byte[] aTempStream = new byte[length];
							tempStream.Read(aTempStream, 0, (int)length);
							// The stream is resized to the exported length before writing, so it
							// must support SetLength and any previous content is replaced.
							stream.SetLength(length);
							stream.Write(aTempStream, 0, (int)length);
							tempStream.Dispose();
							ChartTools.DeleteFile(tempPath);
							EndSaving(updateTypeHolder);
							return true;
						}
					}
					else
					{
						EndSaving(updateTypeHolder);
						ThrowViewXYSaveFormatError();
					}
					EndSaving(updateTypeHolder);
					return false;
				}
			}
			EndSaving(updateTypeHolder);
			return false;
		}
		/// <summary>
		/// Save the currently displayed chart view into a stream. This method allows to specify the size of saved image.
		/// </summary>
		/// <remarks>
		/// Currently chart views can be saved into following formats: 
		/// bmp, png, jpg, gif, tiff
		/// </remarks>
		/// <param name="stream">Target stream</param>
		/// <param name="width">Width for target chart image</param>
		/// <param name="height">Height for target chart image</param>
		/// <returns> Returns true if the save operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. invalid Stream).</returns>
		public bool SaveToStream(Stream stream, int width, int height)
		{
			return SaveToStream(stream, TargetImageFormat.Bmp, null, width, height, true);
		}

		/// <summary>
		/// Save the currently displayed chart view into a stream. This method allows to specify the size of saved image.
		/// </summary>
		/// <remarks>Supported target image formats: bmp,gif,tiff,png,jpg</remarks>
		/// <param name="stream">Target stream</param>
		/// <param name="format">Target image format</param>
		/// <param name="width">Width for target chart image</param>
		/// <param name="height">Height for target chart image</param>
		/// <param name="AllowScreenCoordinateChanges">If false, resizing will be done in way that screen coordinates will not be changed, but output image can be cropped. 
		/// This parameter is recommended to be TRUE when used interactively.</param>
		/// <returns>true if operation was successful</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return SaveToStream(stream, format, null, width, height, AllowScreenCoordinateChanges);
		}
		/// <summary>
		/// Save the currently displayed chart view into a stream. This method allows to specify the size of saved image.
		/// </summary>
		/// <remarks>Supported target image formats: bmp,gif,tiff,png,jpg</remarks>
		/// <param name="stream">Target stream</param>
		/// <param name="format">Target image format</param>
		/// <param name="antialiasOptions">Defines the antialias options used only when bitmap format is used</param>
		/// <param name="width">Width for target chart image</param>
		/// <param name="height">Height for target chart image</param>
		/// <param name="AllowScreenCoordinateChanges">If false, resizing will be done in way that screen coordinates will not be changed, but output image can be cropped. 
		/// This parameter is recommended to be TRUE when used interactively.</param>
		/// <returns>true if operation was successful</returns>
		public bool SaveToStream(Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (stream == null)
				return false;
			if (width <= 0 || height <= 0)
				return false;
			// The SVG prompt is shown before any size change, so cancelling it leaves the chart
			// untouched.
			if (!AllowSVGOutput(format))
				return false;
			if (!CheckDrawingReady())
				return false;
			int originalWidth = m_iClientSizeW;
			int originalHeight = m_iClientSizeH;
			// Same size as the control needs no re-layout, so the plain capture path is used.
			if (originalWidth == width && originalHeight == height)
			{
				return SaveToStream(stream, format, antialiasOptions);
			}
			else
			{
				bool GDIRendering = false;
				// Raising the begin/end update count around the preparation keeps intermediate
				// property changes from triggering renders while the size is being swapped.
				m_iBeginEndUpdateCount++;
				ChartUpdateTypes oldUpdateType = ChartUpdateTypes.Sync;
				ChartUpdateTypes oldUpdateTypeValue = m_renderOptions.UpdateType;
				bool NeedToStartDrawTimer = m_bWaitingForRefresh;
				Thickness wpfMargin = new Thickness();
				wpfMargin = PrepareChartForChangedSizeRendering(width, height, originalWidth, originalHeight, AllowScreenCoordinateChanges, null, format, out GDIRendering, out oldUpdateType, out NeedToStartDrawTimer);
				m_iBeginEndUpdateCount--;
				// These fields pass the target stream, format and options to
				// RenderFinishedSaveToStream, which runs when the resized frame has been drawn.
				m_bSaveFileSuccess = false;
				m_streamOnSave = stream;
				m_imageFormatOnSave = format;
				m_antialiasOptionsOnSave = antialiasOptions;
				if (m_renderOptions != null) m_renderOptions.UpdateType = oldUpdateType;
				// Map draw optimisation is switched off for the save render so the resized output
				// is fully drawn. It is restored after the wait.
				ElvaRo.WPF.BindableCharting.Maps.Map.RenderingOptimization oldRenderingOptimization = m_viewXY.m_map.m_drawOptimization;
				m_viewXY.m_map.m_drawOptimization = ElvaRo.WPF.BindableCharting.Maps.Map.RenderingOptimization.None;
				this.ImageDrawnOnChart += RenderFinishedSaveToStream;
				RenderOnSaveSurfaceWPF(width, height);
				// Blocks for up to 10 seconds waiting for RenderFinishedSaveToStream to signal.
				// After a timeout the original size is still restored, and the result stays false
				// unless the handler has already set it.
				m_eventWaitForRenderToFinish.WaitOne(10000);
				m_viewXY.m_map.m_drawOptimization = oldRenderingOptimization;
				FinishChangedSizeRendering(originalWidth, originalHeight, wpfMargin, oldUpdateTypeValue, NeedToStartDrawTimer);
				return m_bSaveFileSuccess;
			}
		}

		/// <summary>
		/// Capture currently displayed chart view into a byte array.
		/// </summary>
		/// <param name="width">(output)width of captured image</param>
		/// <param name="height">(output)height of captured image</param>
		/// <param name="format">Pixel format with which the image was captured</param>
		/// <returns>Chart view as a byte array. If failed, then returns null.</returns>
		public byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
		{
			// If the chart is not ready, the outputs are -1, -1 and PixelFormat.None, and the
			// return value is null.
			if (CheckDrawingReady() && m_rd != null)
			{
				PixelFormat pf;
				byte[] returnValue = m_rd.CaptureToByteArray(out width, out height, out pf);
				format = pf;
				return returnValue;
			}
			format = PixelFormat.None;
			width = -1;
			height = -1;
			return null;
		}

		#endregion

		#region Clipboard

		/// <summary>
		/// Allow SVG output. If bitmaps are present on the exported image and GDI rendering is used - question might appear.
		/// </summary>
		/// <remarks>parameters format and m_bContainsBitmaps must have correct values.</remarks>
		/// <param name="format"></param>
		/// <returns>Returns wether SVG output is allowed or not</returns>
		private bool AllowSVGOutput(TargetImageFormat format)
		{
			// The prompt is shown only for SVG when bitmaps are present and the user has not been
			// asked yet. Yes drops bitmaps from the output, No keeps them, and Cancel aborts the
			// export.
			if (format == TargetImageFormat.Svg && m_bContainsBitmaps && !m_bAskedSVGBitmapSaveByRenderFinish)
			{
				System.Windows.Forms.DialogResult yesNoCancel = System.Windows.Forms.MessageBox.Show("The image to be exported contains bitmaps. Exporting bitmaps in SVG format is not recommended. Exporting may last several minutes and application may not appear responsive to the system.", "Do you want to ignore bitmaps?", System.Windows.Forms.MessageBoxButtons.YesNoCancel);
				if (yesNoCancel == System.Windows.Forms.DialogResult.Yes)
					m_bAllowBitmapSaveOnSVG = false;
				else if (yesNoCancel == System.Windows.Forms.DialogResult.No)
					m_bAllowBitmapSaveOnSVG = true;
				else
				{
					m_bAllowBitmapSaveOnSVG = false;
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Copy the currently displayed chart view to Windows clipboard as an enhanced metafile (EMF).
		/// </summary>
		public void CopyToClipboardAsEmf()
		{
			CopyToClipboard(ClipboardImageFormat.Emf);
		}
		/// <summary>
		/// Copy the currently displayed chart view to Windows clipboard.
		/// </summary>
		/// <remarks>
		/// Clipboard supports following formats: bitmap, jpeg, gif, png and tiff.
		/// </remarks>
		/// <returns> Returns true if the operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. chart view has not been fully
		/// initialized yet).</returns>
		public bool CopyToClipboard()
		{
			return CopyToClipboard(ClipboardImageFormat.Bmp);
		}
		/// <summary>
		/// Copy the currently displayed chart view to Windows clipboard.
		/// </summary>
		/// <remarks>
		/// Clipboard supports following formats: bitmap, jpeg, gif, png and tiff.
		/// </remarks>
		/// <returns> Returns true if the operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. chart view has not been fully
		/// initialized yet).</returns>
		/// <param name="width">Width for target chart image</param>
		/// <param name="height">Height for target chart image</param>
		public bool CopyToClipboard(int width, int height)
		{
			return CopyToClipboard(ClipboardImageFormat.Bmp, width, height, true);
		}
		/// <summary>
		/// Copy the currently displayed chart view to Windows clipboard in the given format.
		/// </summary>
		/// <remarks>
		///  EMF format is available only in XY, polar and Smith views.
		/// </remarks>
		/// <returns> Returns true if the operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. chart view has not been fully
		/// initialized yet).</returns>
		public bool CopyToClipboard(ClipboardImageFormat imageFormat)
		{
			return CopyToClipboard(imageFormat, null);
		}
		/// <summary>
		/// Copy the currently displayed chart view to Windows clipboard in the given format.
		/// </summary>
		/// <remarks>
		///  EMF format is available only in XY, polar and Smith views.
		/// </remarks>
		/// <returns> Returns true if the operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. chart view has not been fully
		/// initialized yet).</returns>
		/// <param name="width">Width for target chart image</param>
		/// <param name="height">Height for target chart image</param>
		/// <param name="AllowScreenCoordinateChanges">If false, resizing will be done in way that screen coordinates will not be changed, but output image can be cropped. 
		/// This parameter is recommended to be TRUE when used interactively.</param>
		public bool CopyToClipboard(ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return CopyToClipboard(imageFormat, null, width, height, AllowScreenCoordinateChanges);
		}
		/// <summary>
		/// Copy the currently displayed chart view to Windows clipboard.
		/// </summary>
		/// <remarks>
		/// Clipboard supports following formats: bitmap, jpeg, gif, png and tiff.
		/// </remarks>
		/// <returns> Returns true if the operation was successful. A return value of false
		/// indicates that the operation was not successful (e.g. chart view has not been fully
		/// initialized yet).</returns>
		public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CheckDrawingReady()) return false;

			// The stream has to stay open until Image.FromStream has decoded it, so it is only
			// closed afterwards.
			Stream str = new MemoryStream();
			TargetImageFormat svformat = TargetImageFormat.Bmp;
			if (format == ClipboardImageFormat.Bmp || format == ClipboardImageFormat.Gif ||
				format == ClipboardImageFormat.Jpg || format == ClipboardImageFormat.Png ||
				format == ClipboardImageFormat.Tif)
			{
				if (format == ClipboardImageFormat.Bmp)
					svformat = TargetImageFormat.Bmp;
				else if (format == ClipboardImageFormat.Gif)
					svformat = TargetImageFormat.Gif;
				else if (format == ClipboardImageFormat.Jpg)
					svformat = TargetImageFormat.Jpg;
				else if (format == ClipboardImageFormat.Png)
					svformat = TargetImageFormat.Png;
				else if (format == ClipboardImageFormat.Tif)
					svformat = TargetImageFormat.Tif;
				if (SaveToStream(str, svformat, antialiasOptions))
				{
					str.Position = 0;
					using (var image = System.Drawing.Image.FromStream(str))
						System.Windows.Forms.Clipboard.SetImage(image);
					str.Close();
					return true;
				}
			}
			else if (format == ClipboardImageFormat.Emf)
			{
				if (m_chartType == ActiveView.ViewXY || m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
				{
					ChartUpdateTypes updateTypeHolder;
					WaitFrameLimit(out updateTypeHolder);
					string tempPath = Path.GetTempFileName();
					Export(Destination.FileEMF, tempPath);
					var fileFromat = FixEMFClipboardFile(tempPath);
					EndSaving(updateTypeHolder);
					return fileFromat;
				}
				else
					throw new ChartException(this, MessageType.CopyToClipboardFailed, "Vector output supported only in XY, Smith and polar views and EMF format for clipboard.", true);
			}
			return false;
		}

		/// <summary>
		/// Copy the currently displayed chart view to Windows clipboard.
		/// </summary>
		/// <remarks>
		/// Clipboard supports following formats: bitmap, jpeg, gif, png and tiff.
		/// </remarks>
		/// <param name="format">Target image format</param>
		/// <param name="antialiasOptions">Defines the antialias options used only when bitmap format is used</param>
		/// <param name="width">Width for target chart image</param>
		/// <param name="height">Height for target chart image</param>
		/// <param name="AllowScreenCoordinateChanges">If false, resizing will be done in way that screen coordinates will not be changed, but output image can be cropped. 
		/// This parameter is recommended to be TRUE when used interactively.</param>
		/// <returns> Returns true if the operation was successful. A return value of false</returns>
		public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (width <= 0 || height <= 0)
				return false;
			if (!CheckDrawingReady())
				return false;

			int originalWidth = m_iClientSizeW;
			int originalHeight = m_iClientSizeH;
			if (originalWidth == width && originalHeight == height)
			{
				return CopyToClipboard(format, antialiasOptions);
			}

			bool GDIRendering = false;
			// EMF maps to TargetImageFormat.Emf so that the preparation step can choose GDI
			// rendering for it.
			TargetImageFormat outFormat = TargetImageFormat.Bmp;
			if (format == ClipboardImageFormat.Bmp)
				outFormat = TargetImageFormat.Bmp;
			else if (format == ClipboardImageFormat.Gif)
				outFormat = TargetImageFormat.Gif;
			else if (format == ClipboardImageFormat.Jpg)
				outFormat = TargetImageFormat.Jpg;
			else if (format == ClipboardImageFormat.Png)
				outFormat = TargetImageFormat.Png;
			else if (format == ClipboardImageFormat.Tif)
				outFormat = TargetImageFormat.Tif;
			else if (format == ClipboardImageFormat.Emf)
				outFormat = TargetImageFormat.Emf;

			ChartUpdateTypes oldUpdateType = ChartUpdateTypes.Sync;
			bool NeedToStartDrawTimer = m_bWaitingForRefresh;
			Thickness wpfMargin = PrepareChartForChangedSizeRendering(width, height, originalWidth, originalHeight, AllowScreenCoordinateChanges, null, outFormat, out GDIRendering, out oldUpdateType, out NeedToStartDrawTimer);
			// Must be set before RenderOnSaveSurfaceWPF so the render pass knows whether to
			// produce GDI output.
			this.m_bTriggerGDIRender = GDIRendering;
			string oldDestinationGDIFilename = m_strDestinationGDIFilename;
			m_bSaveFileSuccess = false;
			m_antialiasOptionsOnSave = antialiasOptions;
			m_clipboardImageformat = format;

			ElvaRo.WPF.BindableCharting.Maps.Map.RenderingOptimization oldRenderingOptimization = m_viewXY.m_map.m_drawOptimization;
			m_viewXY.m_map.m_drawOptimization = ElvaRo.WPF.BindableCharting.Maps.Map.RenderingOptimization.None;
			this.ImageDrawnOnChart += RenderFinishedSaveToClipboard;
			RenderOnSaveSurfaceWPF(width, height);
			// For EMF, the GDI output file named before rendering is fixed up and placed on the
			// clipboard right after the render call.
			if (format == ClipboardImageFormat.Emf) FixEMFClipboardFile(oldDestinationGDIFilename);
			// Waits only 1 ms. If the render has not finished by then, the original size, margin,
			// update type and map optimisation are stored in m_changedSizeCaptureRestoreValues so
			// they can be restored once rendering completes, and false is returned for now.
			if (m_eventWaitForRenderToFinish.WaitOne(1))
			{
				m_viewXY.m_map.m_drawOptimization = oldRenderingOptimization;

				// -> finish actions
				FinishChangedSizeRendering(originalWidth, originalHeight, wpfMargin, oldUpdateType, NeedToStartDrawTimer);
				return m_bSaveFileSuccess;
			}
			else
			{
				m_changedSizeCaptureRestoreValues = new ChangedSizeRenderingOldValues();
				m_changedSizeCaptureRestoreValues.RenderingOptimization = oldRenderingOptimization;
				m_changedSizeCaptureRestoreValues.Width = originalWidth;
				m_changedSizeCaptureRestoreValues.Height = originalHeight;
				m_changedSizeCaptureRestoreValues.Margin = wpfMargin;
				m_changedSizeCaptureRestoreValues.UpdateType = oldUpdateType;
				m_changedSizeCaptureRestoreValues.NeedToStartDrawTimer = NeedToStartDrawTimer;
				m_changedSizeCaptureRestoreValues.SavingToFile = false;
				m_changedSizeCaptureRestoreValues.GDIRendering = GDIRendering;
				m_changedSizeCaptureRestoreValues.FileName = null;
				m_changedSizeCaptureRestoreValues.AntialiasOptions = antialiasOptions;
			}
			return false;
		}
		private void RenderOnSaveSurfaceWPF(int width, int height)
		{
			lock (m_renderingStateLock)
			{
				// The draw pass may alter the begin/end update nesting count, so it is restored
				// exactly. The lock keeps other rendering out while the render target is at the
				// save size.
				int storeBeginEndUpdateCount = m_iBeginEndUpdateCount;
				PrepareChangeSize(width, height, true);
				DrawChartMain();
				m_iBeginEndUpdateCount = storeBeginEndUpdateCount;
			}
		}

		internal void ChangeSizeWPF(double width, double height, bool save)
		{
			PrepareChangeSize(width, height, save);
		}
		private void PrepareChangeSize(double width, double height, bool save)
		{
			// With save set, the render target is switched to an offscreen surface of the
			// requested size. With save cleared, save rendering ends and the target is restored at
			// the given size. Sizes are truncated to int.
			if (save)
				m_rd.PrepareRenderTargetSurfaceForSave((int)width, (int)height);
			else
				m_rd.EndRenderingForSave((int)width, (int)height);
			m_iResizeWidth = (int)width;
			m_iResizeHeight = (int)height;
			// DPI, layout and title position are recomputed against the new m_iResizeWidth and
			// m_iResizeHeight.
			UpdateDPI();
			SizeChangedInt();
			ResetTitlePosition();
		}
		#endregion

		#region Pixel Alignment

		/// <summary>
		/// Pixel alignment - Enables high quality rendering by rendering the chart in-between pixels, preventing been distored
		/// by anti-aliasing. 
		/// Call if chart view is being panned etc.
		/// </summary>
		public void UpdatePixelAlignment()
		{
			m_bPixelOffsetRequired = true;
			ChildPropertyChanged(this, this, InvalidateFlags.None, null);
		}
		private void UpdatePixelOffset()
		{
			bool queue = false;
			bool failed = false;
			// Alignment can only be measured on the UI thread while the chart's own canvas is the
			// displayed content. Otherwise the request is kept pending for a later pass.
			if (!Dispatcher.CheckAccess() || m_canvas == null || m_canvas != Content)
			{
				m_bPixelOffsetRequired = true;
				return;
			}

			PointFloat pA = CalculatePixelAlignmentOffset(true).ToPointFloatRD().ToChartType();
			// A NaN offset means layout is not ready yet, so the work is deferred rather than
			// applying a NaN translation.
			if (float.IsNaN(pA.X) || float.IsNaN(pA.Y))
			{
				m_bPixelOffsetRequired = true;
				return;
			}

			TranslateTransform t = m_canvas.RenderTransform as TranslateTransform;
			PointFloat pB = new PointFloat();
			int i = 0;

			float eps = 0.001f;
			// Iterates until the measured sub-pixel offset is within eps. Each pass folds the
			// residual into the existing translation modulo 1, because whole-pixel shifts do not
			// affect alignment.
			while (!pA.IsZero(eps))
			{
				// On the first run there is no transform yet. It is created from the current
				// offset and the loop stops, leaving m_bPixelOffsetRequired true so that the next
				// render re-measures the result.
				if (t == null)
				{
					//commit the transformation
					m_canvas.RenderTransform = t = new TranslateTransform(-pA.X / m_fDPIYCoeff % 1.0f, -pA.Y / m_fDPIYCoeff % 1.0f);
					queue = true;
					break;
				}

				pB.X = (float)t.X;
				pB.Y = (float)t.Y;

				if (Math.Abs(pA.X) >= eps)
					t.X = (t.X + (-pA.X) / m_fDPIXCoeff) % 1.0f;
				if (Math.Abs(pA.Y) >= eps)
					t.Y = (t.Y + (-pA.Y) / m_fDPIYCoeff) % 1.0f;

				m_pfPixelAlignmentOffset = pA.ToRenderingType();

				// After three correction passes the offset is reset to NaN and the translation to
				// 0. This stops the alignment from oscillating between frames.
				if (++i >= 3)
				{
					m_pfPixelAlignmentOffset.Y = m_pfPixelAlignmentOffset.X = float.NaN;
					t.X = t.Y = 0;
					queue = true;
					HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, this,
									   "Failed to set correct pixel alignment within reasonable number of tries.", new StackTrace().ToString(), false, null);
					m_bWasCorrectOnLastRun = false;
					failed = true;
					break;
				}
				pA = CalculatePixelAlignmentOffset(false).ToPointFloatRD().ToChartType();
			}

			// Still pending without a recorded failure means a transform was only just created
			// this pass.
			m_bPixelOffsetRequired = queue;
			if (m_bPixelOffsetRequired && !failed)
			{
				m_bWasCorrectOnLastRun = false;
				HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, this,
								   "Failed to set correct pixel alignment.", new StackTrace().ToString(), false, null);
			}
		}
		private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs eventArgs)
		{
			// Keys are routed to the active view only, but always to every scroll bar.
			CommonKey commonKey = eventArgs.Key.ToCommonKey();
			if (m_bDisposed)
				return;

			ModKeys modifier = GetModifierKeys();
			if (m_chartType == ActiveView.ViewXY)
			{
				m_viewXY.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
			}
			else if (m_chartType == ActiveView.View3D)
			{
				m_view3D.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
			}
			else if (m_chartType == ActiveView.ViewPie3D)
			{
				m_viewPie3D.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
			}
			{
				foreach (HorizontalScrollBar hsb in m_listHorizontalScrollBars)
				{
					hsb.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
				}
			}
			foreach (VerticalScrollBar vsb in m_listVerticalScrollBars)
			{
				vsb.KeyStateChanged(commonKey, modifier, KeyEventType.Down);
			}
		}
		private int GetFKey(CommonKey key)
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
					// F11 and F12 map to feature numbers rather than to 11 and 12. Keys that are
					// not function keys give 0.
					return FeatureNumberViewPie3D;
				case CommonKey.F12:
					return FeatureNumberViewSmith;
				default:
					return 0;
			}
		}

		private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs eventArgs)
		{
			CommonKey commonKey = eventArgs.Key.ToCommonKey();
			if (m_bDisposed)
				return;

			ModKeys modifier = GetModifierKeys();
			if (m_chartType == ActiveView.ViewXY)
			{
				m_viewXY.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
			}
			else if (m_chartType == ActiveView.View3D)
			{
				m_view3D.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
			}
			else if (m_chartType == ActiveView.ViewPie3D)
			{
				m_viewPie3D.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
			}
			if (m_listHorizontalScrollBars != null)
			{
				foreach (HorizontalScrollBar hsb in m_listHorizontalScrollBars)
				{
					hsb.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
				}
			}
			if (m_listVerticalScrollBars != null)
			{
				foreach (VerticalScrollBar vsb in m_listVerticalScrollBars)
				{
					vsb.KeyStateChanged(commonKey, modifier, KeyEventType.Up);
				}
			}
		}

		internal PointFloatXY PositionToScreen(PointFloatXY position)
		{
			Point scr = PointToScreen(new Point(position.X, position.Y));
			// Screen coordinates are truncated to whole pixels.
			return new PointFloatXY((float)((int)scr.X), (float)((int)scr.Y));
		}
		internal PointFloatXY PositionFromScreen(PointFloatXY position)
		{
			Point scr = PointFromScreen(new Point(position.X, position.Y));
			// The WPF result is in device-independent units and is converted to pixels for each
			// axis.
			return new PointFloatXY((float)DpiHelper.DipToPx(scr.X, true), (float)DpiHelper.DipToPx(scr.Y, false));
		}

		internal void SetCursor(System.Windows.Input.Cursor cursor)
		{
			// Assigning only when the value differs avoids needless cursor updates.
			if (Cursor != cursor)
				Cursor = cursor;
		}
		#endregion
	}
}
