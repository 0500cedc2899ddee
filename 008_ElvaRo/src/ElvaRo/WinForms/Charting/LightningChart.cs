using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
	#region LightningChart

	/// <summary>
	/// LightningChart is a .NET Development Control, which enable developers to make their own chart applications.
	/// </summary>
	/// <remarks>
	/// <para><b>Native interfaces: </b></para>
	/// <list type="">
	/// <item><see cref="ElvaRo.WinForms.Charting.IChartNode"/></item>
	/// <item><see cref="ElvaRo.WinForms.Charting.IChartNodeInt"/></item>
	/// <item><see cref="System.ComponentModel.ISupportInitialize"/></item>
	/// <item><see cref="System.IDisposable"/></item>
	/// <item><see cref="System.ComponentModel.IComponent"/></item>
	/// <item><see cref="System.Windows.Forms.IWin32Window"/></item>
	/// <item><see cref="System.Windows.Forms.IArrangedElement"/></item>
	/// </list>
	/// </remarks>
	public sealed partial class LightningChart 
		: UserControl, IChartNode, IChartNodeInt
	{
		#region Methods

		#region SaveToFile
		/// <summary>
		///	Saves Chart image into a file.
		/// </summary>
		/// <remarks>
		///	Supported File formats: BMP, JPG, PNG, TIFF, GIF, WMF/EMF and SVG.
		///	Output file format is interpreted from the extension of the filename above.
		///	Example: "c:\temp\testfilename.bmp"
		/// <para>Before saving the chart into a file LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).</para>
		/// </remarks>
		/// <param name="fileName">Filename to save the image to.</param>
		/// <param name="antialiasOptions">This will override the current setting. If null is given then the current antialiasOptions (<see cref="AntialiasOptions"/>) will be used.</param>
		/// <returns>True if save operation was done succesfully, false otherwise.</returns>
		public bool SaveToFile(string fileName, BitmapAntialiasOptions antialiasOptions)
		{
			// Returns false before any render state is touched when ibill fails or the name is
			// null or empty.
			if (!CheckDrawingReady()) return false;

			if (fileName == null || fileName.Length == 0) return false;

			ChartUpdateTypes previousUpdateType;

			// After this call every exit must pass previousUpdateType to RestoreUpdateType. The catch below
			// and the finally block further down do that.
			ibijb(out previousUpdateType);

			var targetFormat = TargetImageFormat.Bmp;

			try
			{
				// GetImageFormatFromExtension takes the format from the file extension and may throw. The update type is
				// restored before the failure is reported.
				targetFormat = GetImageFormatFromExtension(fileName);
			}
			catch (Exception e)
			{
				RestoreUpdateType(previousUpdateType);
				ReportChartMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this, global::gtbbp.ljpln(46860)/* "Save to file failed." */, e.StackTrace, true, e);
				return false;
			}

			// EMF and SVG are reported as unsupported outside ViewXY, ViewSmith and ViewPolar.
			if (m_chartType != ActiveView.ViewXY &&
				m_chartType != ActiveView.ViewSmith && 
				m_chartType != ActiveView.ViewPolar)
			{
				if (targetFormat == TargetImageFormat.Emf ||
					targetFormat == TargetImageFormat.Svg)
				{
					RestoreUpdateType(previousUpdateType);
					ReportUnsupportedMetafileView();
					return false;
				}
			}

			try
			{
				if (m_rd != null)
				{
					// When xwzfi reports false, one reinitialization is tried through lmtfq and
					// ibihh and then checked again. A second false ends the save with a warning,
					// and there are no further retries.
					if (!m_rd.IsValidDevice())
					{
						lmtfq = true;
						ibihh();
						ReportChartMessage
						(
							MessageSeverity.Debug,
							MessageType.EngineReinitialization,
							this,
							global::gtbbp.ljpln(46819), //"Native engine has been lost, Reinitializing",
							new System.Diagnostics.StackTrace().ToString(),
							false,
							null
						);

						if (!m_rd.IsValidDevice())
						{
							ReportChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, global::gtbbp.ljpln(46626)/* "Native engine is lost, can't complete operation." */, new System.Diagnostics.StackTrace().ToString(), false, null);
							return false;
						}
					}

					if (targetFormat == TargetImageFormat.Bmp || targetFormat == TargetImageFormat.Png || targetFormat == TargetImageFormat.Jpg)
					{
						return SaveCaptureToFile(fileName, antialiasOptions, targetFormat);
					}
					else if (targetFormat == TargetImageFormat.Tif || targetFormat == TargetImageFormat.Gif)
					{
						bool saved = false;
						// File.Create overwrites an existing file, and SaveToStream then resets
						// the stream to position 0 and length 0 before encoding.
						using (var fileStream = System.IO.File.Create(fileName))
						{
							if (fileStream == null)
								return false;
							else
							{
								saved = SaveToStream(fileStream, targetFormat, antialiasOptions);
							}
						}

						return saved;
					}
					else if (targetFormat == TargetImageFormat.Emf)
					{
						ChartTools.DeleteFile(fileName);

						Export(global::ElvaRo.Common.InternalEnums.Destination.FileEMF, fileName);	//Emf

						// CorrectEmfHeader has to run after ibilp so that it patches the finished file.
						CorrectEmfHeader(fileName);

						return true;
					}
					else if (targetFormat == TargetImageFormat.Svg)
					{
						// The prompt is skipped when lmtfj is set. Cancel in it returns false
						// before the SVG file is written, and the finally block still restores the
						// update type.
						if (!lmtfj && !ConfirmExportFormat(TargetImageFormat.Svg))
							return false;

						ChartTools.DeleteFile(fileName);

						Export(global::ElvaRo.Common.InternalEnums.Destination.FileSVG, fileName);	//Svg

						return true;
					}
				}
			}
			catch (Exception e)
			{
				ReportChartMessage(MessageSeverity.Warning, MessageType.SaveToFileFailed, this, global::gtbbp.ljpln(46658)/* "Save to file failed. " */, e.StackTrace, true, e);
			}
			finally
			{
				// Runs on every exit from the try, including the early returns above.
				RestoreUpdateType(previousUpdateType);
			}

			// Reached when m_rd is null, when an exception was caught, or when the format matched
			// none of the branches.
			return false;
		}
		void ReportUnsupportedMetafileView()
		{
			// Only reports the problem, and the caller decides whether to stop.
			ReportChartMessage
			(
				MessageSeverity.RecoverableError,
				MessageType.InvalidSaveFileFormat,
				this,
				global::gtbbp.ljpln(47493), //"Emf and Svg clipboard/file formats work only with ViewXY and ViewMap chart type at the moment. ",
				"",
				true,
				null
			);
		}

		bool CopyMetafileToClipboard(string fileName)
		{
			// The header is patched first so the metafile loaded below carries the chart's own
			// size.
			CorrectEmfHeader(fileName);

			// FromFile throws for files GDI+ cannot read. A readable image that is not a metafile
			// gives null here, and the method returns false.
			var metafile = System.Drawing.Image.FromFile(fileName) as Metafile;

			if (metafile == null)
				return false;

			ElvaRo.Win32Clipboard.SetClipboardEnhMetafile(this.Handle, metafile);

			// Image.FromFile keeps the file open until the image is disposed, so the dispose has
			// to come before the file is passed to ChartTools.DeleteFile.
			metafile.Dispose();
			metafile = null;

			ChartTools.DeleteFile(fileName);

			return true;
		}

		/// <summary>
		///	Attempts to correct resultant .emf file size when creating TIFF and Word documents.
		///		TIFF/Word documents should use LC size for creating documents with correct aspect ratio. The resultant .emf output produced by coreEngine C++ output does not store LC width and height correctly into the .emf. This function reads the produced format and fixes the bad header parameters such that the LC size is written.
		/// </summary>
		/// <remarks>
		///	TIFF/Word documents should use LC size for creating documents with correct aspect ratio. The resultant .emf output produced by coreEngine C++ output does not store LC width and height correctly into the .emf. This function reads the produced format and fixes the bad header parameters such that the LC size is written.
		///	</remarks>
		/// <param name="fileName">The .emf file where the header parameters are updated.</param>
		void CorrectEmfHeader(string fileName)
		{
			// Exceptions while reading or writing are swallowed, and callers are not told when the
			// header could not be patched.
			try
			{
				long length = 0;
				byte[] bytes = null;
				using (var readStream = System.IO.File.OpenRead(fileName))
				{
					length = readStream.Length;
					bytes = new byte[readStream.Length];
					readStream.Read(bytes, 0, (int)length);
				}

				// CorrectEmfHeaderBytes leaves an array shorter than 40 bytes unchanged.
				CorrectEmfHeaderBytes(ref bytes);

				// File.OpenWrite does not truncate, but the patch never changes the array length,
				// so writing back exactly the bytes that were read keeps the file whole.
				using (var writeStream = System.IO.File.OpenWrite(fileName))
					writeStream.Write(bytes, 0, (int)length);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		///	Corrects the specified .emf header to contain the LC dimensions rather than the incorrect dimensions created by the CoreEngine created .EMF.
		/// </summary>
		/// <remarks>
		///	Inputs a byteArray represending the .emf root and corrects the .emf header.
		///	</remarks>
		/// <param name="header">Bytes of the .emf file.</param>
		void CorrectEmfHeaderBytes(ref byte[] header)
		{
			if (header.Length < 40)
				return; //Not expected case, cannot do anything

			// Write X and Y coordinates as zero for bounds rect in header
			int index = 8;
			// This is the EMF header record. Bytes 8 to 23 hold the bounds rectangle (left, top,
			// right, bottom) and bytes 24 to 39 hold the frame. Both are rewritten so that left
			// and top are 0 and right and bottom carry the chart size.
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;

			//Replace now the width and height at current location

			int width = (0 < lmtcx ? lmtcx : lmtct);
			int height = (0 < lmtcw ? lmtcw : lmtcs);

			// write width and height
			header[index++] = (byte)(width & 0xff);
			header[index++] = (byte)((width >> 8) & 0xff);
			header[index++] = (byte)((width >> 16) & 0xff);
			header[index++] = (byte)((width >> 24) & 0xff);
			header[index++] = (byte)(height & 0xff);
			header[index++] = (byte)((height >> 8) & 0xff);
			header[index++] = (byte)((height >> 16) & 0xff);
			header[index++] = (byte)((height >> 24) & 0xff);

			// determine size of the document. width and height
			float deviceWidth = ReadInt32LittleEndian(header, 72 + 0);
			float deviceHeight = ReadInt32LittleEndian(header, 72 + 4);
			float millimetersWidth = ReadInt32LittleEndian(header, 72 + 8);
			float millimetersHeight = ReadInt32LittleEndian(header, 72 + 12);

			// The EMF frame rectangle is stored in hundredths of a millimetre, so pixels are
			// turned into millimetres through the reference device size and then scaled by 100.
			// Example: width 800 on a device 1920 pixels and 508 mm wide gives 800 * 508 / 1920 *
			// 100 = 21166.
			int frameWidth = (int)(width * millimetersWidth / deviceWidth * 100f);
			int frameHeight = (int)(height * millimetersHeight / deviceHeight * 100f);

			// write adjusted width and height
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = 0;
			header[index++] = (byte)(frameWidth & 0xff);
			header[index++] = (byte)((frameWidth >> 8) & 0xff);
			header[index++] = (byte)((frameWidth >> 16) & 0xff);
			header[index++] = (byte)((frameWidth >> 24) & 0xff);
			header[index++] = (byte)(frameHeight & 0xff);
			header[index++] = (byte)((frameHeight >> 8) & 0xff);
			header[index++] = (byte)((frameHeight >> 16) & 0xff);
			header[index++] = (byte)((frameHeight >> 24) & 0xff);
		}

		int ReadInt32LittleEndian(byte[] bytes, int offset)
		{
			// Reads a 32-bit little-endian value, so bytes 0x80, 0x07, 0x00, 0x00 give 1920. The
			// arithmetic is unchecked int, so a top byte of 0x80 or more wraps to a negative
			// number.
			return bytes[offset + 0] + bytes[offset + 1] * (0x100) + bytes[offset + 2] * (0x10000) + bytes[offset + 3] * (0x1000000);
		}

		void RestoreUpdateType(ChartUpdateTypes updateType)
		{
			// Puts back the update type saved by ibijb when m_renderOptions exists, and restarts
			// lmtiq if present.
			if (m_renderOptions != null)
				m_renderOptions.UpdateType = updateType;

			if (lmtiq != null)
				lmtiq.Restart();
		}
		#endregion

		#region SaveToStream
		/// <summary>
		///	Writes LightningChart bitmap image to a Stream.
		/// </summary>
		/// <param name="stream">Stream to save image data to.</param>
		/// <returns>True if save operation was done succesfully, false otherwise.</returns>
		public bool SaveToStream(System.IO.Stream stream)
		{
			return SaveToStream(stream, TargetImageFormat.Bmp, null);
		}

		/// <summary>
		///	Writes LightningChart bitmap image to a Stream.
		/// </summary>
		/// <param name="stream">Stream to save image data to.</param>
		/// <param name="format">Format to save image in.</param>
		/// <returns>True if save operation was done succesfully, false otherwise.</returns>
		public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format)
		{
			return SaveToStream(stream, format, null);
		}

		/// <summary>
		///	Writes LightningChart bitmap image to a Stream.
		/// </summary>
		/// <remarks>
		///	Before saving the chart into a stream, LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		/// <param name="stream">Stream to save image data to.</param>
		/// <param name="format">Format to save image in.</param>
		/// <param name="antialiasOptions">This will override the current setting. If null is given then the current antialiasOptions (<see cref="AntialiasOptions"/>) will be used.</param>
		/// <returns>True if save operation was done succesfully, false otherwise.</returns>
		public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CheckDrawingReady())
				return false;

			if (stream == null) return false;

			ChartUpdateTypes previousUpdateType;

			ibijb(out previousUpdateType);

			if (m_rd != null)
			{
				if (!m_rd.IsValidDevice())
				{
					lmtfq = true;
					ibihh();
					ReportChartMessage
					(
						MessageSeverity.Debug,
						MessageType.EngineReinitialization,
						this,
						global::gtbbp.ljpln(47570),//"Native engine has been lost, Reinitializing",
						new System.Diagnostics.StackTrace().ToString(),
						false,
						null
					);

					if (!m_rd.IsValidDevice())
					{
						ReportChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, this, global::gtbbp.ljpln(47405)/* "Native engine is lost, can't complete operation." */, new System.Diagnostics.StackTrace().ToString(), false, null);
						return false;
					}
				}

				// TIFF and GIF are encoded through the same GDI+ path as BMP, JPEG and PNG. Only
				// the ImageFormat passed to Save differs.
				if (format == TargetImageFormat.Bmp || format == TargetImageFormat.Gif || format == TargetImageFormat.Jpg || format == TargetImageFormat.Png || format == TargetImageFormat.Tif)
				{
					System.Drawing.Bitmap bitmap = null;
					ElvaRo.RenderingDefinitions.IBitmapData capturedImage = null;

					ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions antialias = null;
					// A fresh BitmapAntialiasOptions is filled from the caller's values so that
					// xwzao receives its own instance. Null is passed as null and keeps the
					// current setting.
					if (antialiasOptions != null)
					{
						antialias = new ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions();
						antialias.ActualPixelWeight = antialiasOptions.ActualPixelWeight;
						antialias.BlurRadius = antialiasOptions.BlurRadius;
						antialias.ResolutionDivider = antialiasOptions.ResolutionDivider;
					}

					capturedImage = m_rd.CaptureToBitmap(antialias);

					if (capturedImage != null)
					{
						bitmap = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(capturedImage);
						if (bitmap != null)
						{
							// new Bitmap(bitmap) makes an independent copy, so the source can be
							// disposed at once and only the copy is encoded.
							var copy = new Bitmap(bitmap);
							bitmap.Dispose();

							try
							{
								ImageFormat imageFormat = ImageFormat.Bmp;
								if (format == TargetImageFormat.Gif) { imageFormat = ImageFormat.Gif; }
								else if (format == TargetImageFormat.Jpg) { imageFormat = ImageFormat.Jpeg; }
								else if (format == TargetImageFormat.Png) { imageFormat = ImageFormat.Png; }
								else if (format == TargetImageFormat.Tif) { imageFormat = ImageFormat.Tiff; }
								// Rewinding and truncating replaces any earlier content. This
								// needs a seekable, writable stream; any other stream throws, and
								// the catch turns that into false.
								stream.Position = 0;
								stream.SetLength(0);
								copy.Save(stream, imageFormat);

								copy.Dispose();
								return true;
							}
							catch (Exception)
							{
								if (copy != null)
									copy.Dispose();

								ReportChartMessage
								(
									MessageSeverity.RecoverableError,
									MessageType.Unknown,
									this,
										global::gtbbp.ljpln(47283), //"Unkown error when trying to save image to Stream.",
										new System.Diagnostics.StackTrace().ToString(),
									false,
									null
								);

								return false;
							}
							finally
							{
								RestoreUpdateType(previousUpdateType);
							}
						}
						else
							return false;
					}
					else
					{
						RestoreUpdateType(previousUpdateType);
						ReportChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, this, global::gtbbp.ljpln(47268), new System.Diagnostics.StackTrace().ToString(), false, null);
						return false;
					}
				}

				else if (format == TargetImageFormat.Emf || format == TargetImageFormat.Svg)
				{
					if (m_chartType == ElvaRo.WinForms.Charting.ActiveView.ViewXY ||
						m_chartType == ElvaRo.WinForms.Charting.ActiveView.ViewSmith ||
						m_chartType == ElvaRo.WinForms.Charting.ActiveView.ViewPolar)
					{
						// Path.GetTempFileName creates an empty file in the user's temp folder.
						// The vector export is written there and then copied into the stream.
						var tempFile = System.IO.Path.GetTempFileName();
						if (format == TargetImageFormat.Emf)
						{
							// Emf.
							Export(global::ElvaRo.Common.InternalEnums.Destination.FileEMF, tempFile);

							CorrectEmfHeader(tempFile);
						}
						else if (format == TargetImageFormat.Svg)
						{
							// Svg.
							if (!lmtfj && !ConfirmExportFormat(format))
							{
								// A cancelled font prompt restores the update type and returns
								// before the temporary SVG is written.
								RestoreUpdateType(previousUpdateType);
								return false;
							}

							Export(global::ElvaRo.Common.InternalEnums.Destination.FileSVG, tempFile);
						}

						//read back into to strm

						var readStream = System.IO.File.OpenRead(tempFile);

						if (readStream != null)
						{
							long length = readStream.Length;
							byte[] bytes = new byte[length];
							readStream.Read(bytes, 0, (int)length);

							stream.SetLength(length);
							stream.Write(bytes, 0, (int)length);

							readStream.Dispose();

							ChartTools.DeleteFile(tempFile);

							RestoreUpdateType(previousUpdateType);
							return true;
						}
					}
					else
					{
						// Views other than ViewXY, ViewSmith and ViewPolar get the format warning
						// and false.
						RestoreUpdateType(previousUpdateType);
						ReportUnsupportedMetafileView();
					}

					RestoreUpdateType(previousUpdateType);
					return false;
				}
			}

			RestoreUpdateType(previousUpdateType);
			return false;
		}

		/// <summary>
		///	Writes LightningChart bitmap image to a Stream.
		///		Does not resize LC showing size.
		/// </summary>
		/// <param name="stream">Stream to save image data to.</param>
		/// <param name="width">Width of the saved bitmap image in pixels.</param>
		/// <param name="height">Height of the saved bitmap image in pixels.</param>
		/// <returns>True if save operation was done succesfully, false otherwise.</returns>
		public bool SaveToStream(System.IO.Stream stream, int width, int height)
		{
			return SaveToStream(stream, TargetImageFormat.Bmp, null, width, height);
		}

		/// <summary>
		///	Writes LightningChart bitmap image to a Stream.
		///		Does not resize LC showing size.
		/// </summary>
		/// <param name="stream">Stream to save image data to.</param>
		/// <param name="width">Width of the saved bitmap image in pixels.</param>
		/// <param name="height">Height of the saved bitmap image in pixels.</param>
		/// <returns>True if save operation was done succesfully, false otherwise.</returns>
		public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return SaveToStream(stream, format, null, width, height, AllowScreenCoordinateChanges);
		}

		/// <summary>
		///	Writes LightningChart bitmap image to a Stream.
		///		Does not resize LC showing size.
		/// </summary>
		/// <remarks>
		///	Before saving the chart into a stream, LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		/// <param name="stream">Stream to save image data to.</param>
		/// <param name="format">Format to save image in.</param>
		/// <param name="antialiasOptions">This will override the current setting. If null is given then the current antialiasOptions (<see cref="AntialiasOptions"/>) will be used.</param>
		/// <param name="width">Width of the saved bitmap image in pixels.</param>
		/// <param name="height">Height of the saved bitmap image in pixels.</param>
		/// <returns>True if save operation was done succesfully, false otherwise.</returns>
		public bool SaveToStream(System.IO.Stream stream, TargetImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (stream == null) return false;

			if (width <= 0 || height <= 0) return false;

			// For SVG this may show a modal prompt, and Cancel ends the call before any chart
			// state is changed.
			if (!ConfirmExportFormat(format))
				return false;

			if (!CheckDrawingReady())
				return false;

			// The requested size is compared with lmtct and lmtcs. If it already matches, the
			// plain overload is used and no resize, wait or restore takes place.
			int originalWidth = lmtct;
			int originalHeight = lmtcs;

			if (originalWidth == width && originalHeight == height)
				return SaveToStream(stream, format, antialiasOptions);

			bool triggerGdiRender;

			// lmtgx is raised only while PrepareExport runs.
			lmtgx++;

			//Set rendering quality to high and update all
			var updateType = ChartUpdateTypes.Sync;
			// originalUpdateType is what ibiiy restores at the end. The update type returned by
			// PrepareExport applies only during the capture.
			var originalUpdateType = m_renderOptions.UpdateType;
			var axesRenderingEnabled = lmtfn;

			var originalPadding = PrepareExport(width, height, originalWidth, originalHeight, AllowScreenCoordinateChanges, null, format, out triggerGdiRender, out updateType, out axesRenderingEnabled);

			lmtgx--;

			// lmtit is the return value read at the end. It is cleared before the handler is
			// attached so that a result from an earlier capture is not returned.
			lmtit = false;

			//Set save to image values.

			lmtiv = stream;

			// These are set before the handler is attached and the size is changed, so they are in
			// place for any render that follows.
			lmtiw = format;
			lmtiu = antialiasOptions;

			if (m_renderOptions != null)
				m_renderOptions.UpdateType = updateType;

			// Map draw optimization is switched off for the capture and restored after the wait.
			var drawOptimization = m_viewXY.m_map.m_drawOptimization;
			m_viewXY.m_map.m_drawOptimization = Maps.Map.RenderingOptimization.None;

			// OnImageDrawnSaveToStream is attached before the size change below, so it is in place for any render
			// that the change starts.
			ImageDrawnOnChart += OnImageDrawnSaveToStream;

			// xwzht and OnResizeInner both take the new size and run under lmtfl, so they are applied as
			// one step with respect to other holders of that lock.
			lock (m_renderingStateLock)
			{
				m_rd.PrepareRenderTargetSurfaceForSave(width, height);

				OnResizeInner(width, height, false);
			}

			//Wait for render tick to capture image.
			lmtir.WaitOne(10000);

			// Reached when lmtir is signalled or after at most 10000 ms (10 s). The map's draw
			// optimization and the original size are restored either way.
			m_viewXY.m_map.m_drawOptimization = drawOptimization;

			//Restore original size.
			ibiiy(originalWidth, originalHeight, originalPadding, originalUpdateType, axesRenderingEnabled);

			return lmtit;

		}
		#endregion

		#region CaptureToByteArray
		/// <summary>
		///	Capture LightningChart bitmap image to a byte array.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="format"></param>
		/// <returns></returns>
		public byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
		{
			// All out values are always assigned. On failure width and height are -1, the format
			// is PixelFormat.Undefined, and null is returned.
			if(CheckDrawingReady() && m_rd!= null)
			{ 
				ElvaRo.WPF.BindableCharting.PixelFormat pixelFormat;
				var data = m_rd.CaptureToByteArray(out width, out height, out pixelFormat);
				//Assign to out variable
				format = pixelFormat.ToImagingPixelFormat();
				return data;
			}
			else
			{
				format = PixelFormat.Undefined;
				width = -1;

				height = -1;
				return null;
			}
		}
		#endregion

		bool ConfirmExportFormat(TargetImageFormat format)
		{
			// Only SVG can prompt, and only when lmtfh is set and lmtfj is not. Yes clears lmtfi
			// and No sets it. Cancel, or closing the box, clears lmtfi and returns false. Every
			// other format returns true with no prompt.
			if (format == TargetImageFormat.Svg &&
				lmtfh && !lmtfj)
			{
				var result = MessageBox.Show(global::gtbbp.ljpln(47261)/* "Usage of unsuppored font has been detected in the chart, proceeding will save the chart image to system default font. Remove unsupported fonts from the chart before saving to Svg to avoid this message. Do you wish to proceed?" */, global::gtbbp.ljpln(47193)/* "Warning" */,
					MessageBoxButtons.YesNoCancel);

				if (result == DialogResult.Yes)
					lmtfi = false;
				else if (result == DialogResult.No)
					lmtfi = true;
				else
				{
					lmtfi = false;
					return false;
				}
			}

			return true;
		}

		#region Clipboard
		/// <summary>
		///	Copy Chart Image to Clipboard as EMF image,.
		/// </summary>
		/// <remarks>
		///	It is recommended to use EMF format to export image data into Word reports,as it utilize vector images and thus rendering quality is smooth.
		///	</remarks>
		public void CopyToClipboardAsEmf()
		{
			CopyToClipboard(ClipboardImageFormat.Emf);
		}

		/// <summary>
		///	Copy Chart's bitmap image to clipboard with <b>High Quality</b> as .bmp image.
		/// </summary>
		/// <remarks>
		///	Before saving the chart into the clipboard LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		public bool CopyToClipboard()
		{
			return CopyToClipboard(ClipboardImageFormat.Bmp, null);
		}

		/// <summary>
		///	Copy Chart's bitmap image to clipboard with <b>High Quality</b> as .bmp image.
		/// </summary>
		/// <remarks>
		///	Before saving the chart into the clipboard LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		public bool CopyToClipboard(int width, int height)
		{
			return CopyToClipboard(ClipboardImageFormat.Bmp, width, height);
		}

		/// <summary>
		///	Copy Chart's bitmap image to clipboard with <b>High Quality</b> based on parameter ClipboardImageFormat param.
		/// </summary>
		/// <remarks>
		///	It is recommended to use EMF format to export image data into Word reports,as it utilize vector images and thus rendering quality is smooth.
		///	Before saving the chart into the clipboard LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		///	<param name="imageFormat">Format for the image to save.</param>
		/// <returns>True if save operation was done succesfully, false otherwise. If setting ClipboardImageFormat to EMF then also returns false after initiating save since the method used to determine when the image is captured helps to determine also the successfullness of the save process.</returns>
		public bool CopyToClipboard(ClipboardImageFormat imageFormat)
		{
			return CopyToClipboard(imageFormat, null);
		}

		/// <summary>
		///	Copy Chart's bitmap image to clipboard with <b>High Quality</b> based on parameter ClipboardImageFormat param.
		/// </summary>
		/// <remarks>
		///	It is recommended to use EMF format to export image data into Word reports,as it utilize vector images and thus rendering quality is smooth.
		///	Before saving the chart into the clipboard LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		///	<param name="imageFormat">Format for the image to save.</param>
		/// <returns>True if save operation was done succesfully, false otherwise. If setting ClipboardImageFormat to EMF then also returns false after initiating save since the method used to determine when the image is captured helps to determine also the successfullness of the save process.</returns>
		public bool CopyToClipboard(ClipboardImageFormat imageFormat, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			return CopyToClipboard(imageFormat, null, width, height, AllowScreenCoordinateChanges);
		}

		/// <summary>
		///	Copy Chart's bitmap image to clipboard with <b>High Quality</b> based on parameter ImageFormat param.
		/// </summary>
		/// <remarks>
		///	It is recommended to use EMF format to export image data into Word reports,as it utilize vector images and thus rendering quality is smooth.
		///	Before saving the chart into the clipboard LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		///	<param name="format">Format for the image to save.</param>
		///	<param name="antialiasOptions">For Bmp and Emf formats method uses super sampling to achieve the "High Quality" but this parameter can be used to define how antialiasing should be done.</param> 
		/// <returns>True if save operation was done succesfully, false otherwise. If setting ImageFormat to EMF (ClipboardImageFormat) then also returns false after successful save since the method used to determine when the image is captured helps to determine also the successfullness of the save process.</returns>
		public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions)
		{
			if (!CheckDrawingReady())
				return false;

			// Bitmap formats are rendered into this memory stream by SaveToStream and loaded back
			// as an Image for the clipboard.
			System.IO.Stream stream = new System.IO.MemoryStream();
			TargetImageFormat targetFormat = TargetImageFormat.Bmp;

			if (format == ClipboardImageFormat.Bmp || format == ClipboardImageFormat.Gif || format == ClipboardImageFormat.Jpg || format == ClipboardImageFormat.Png || format == ClipboardImageFormat.Tif)
			{
				if (format == ClipboardImageFormat.Bmp) { targetFormat = TargetImageFormat.Bmp; }
				else if (format == ClipboardImageFormat.Gif) { targetFormat = TargetImageFormat.Gif; }
				else if (format == ClipboardImageFormat.Jpg) { targetFormat = TargetImageFormat.Jpg; }
				else if (format == ClipboardImageFormat.Png) { targetFormat = TargetImageFormat.Png; }
				else if (format == ClipboardImageFormat.Tif) { targetFormat = TargetImageFormat.Tif; }

				if (SaveToStream(stream, targetFormat, antialiasOptions))
				{
					stream.Position = 0;
					using (var image = System.Drawing.Image.FromStream(stream))
						Clipboard.SetImage(image);
					stream.Close();

					return true;
				}
			}

			// Just export the vector data.
			else if (format == ClipboardImageFormat.Emf)
			{
				// EMF goes through a temporary metafile and is allowed only for these three views.
				// Any other view throws ChartException instead of returning false.
				if (m_chartType == ActiveView.ViewXY ||
					m_chartType == ActiveView.ViewPolar ||
					m_chartType == ActiveView.ViewSmith)
				{
					ChartUpdateTypes previousUpdateType;
					ibijb(out previousUpdateType);

					string tempFile = System.IO.Path.GetTempFileName();
					Export(global::ElvaRo.Common.InternalEnums.Destination.FileEMF, tempFile);

					bool copied = CopyMetafileToClipboard(tempFile);

					// RestoreUpdateType runs whether or not CopyMetafileToClipboard succeeded, so the update type is put back in
					// both cases.
					RestoreUpdateType(previousUpdateType);

					return copied;
				}
				else
					throw new ChartException(this, MessageType.CopyToClipboardFailed, global::gtbbp.ljpln(48056)/* "Copy Chart ImageFormat as EMF, only works for ViewXY chart type!" */, true);
			}

			return false;
		}

		/// <summary>
		///	Copy Chart's bitmap image to clipboard with <b>High Quality</b> based on parameter ImageFormat param.
		/// </summary>
		/// <remarks>
		///	It is recommended to use EMF format to export image data into Word reports,as it utilize vector images and thus rendering quality is smooth.
		///	Before saving the chart into the clipboard LightningChart chart updates the plot data and performs full rendering (<see cref="ContAxesChanged"/> property will be set to false).
		///	</remarks>
		///	<param name="format">Format for the image to save.</param>
		///	<param name="antialiasOptions">For Bmp and Emf formats method uses super sampling to achieve the "High Quality" but this parameter can be used to define how antialiasing should be done.</param> 
		/// <param name="width">Width of the saved bitmap image in pixels.</param>
		/// <param name="height">Height of the saved bitmap image in pixels.</param>
		/// <returns>True if save operation was done succesfully, false otherwise. If setting ImageFormat to EMF (ClipboardImageFormat) then also returns false after successful save since the method used to determine when the image is captured helps to determine also the successfullness of the save process.</returns>
		public bool CopyToClipboard(ClipboardImageFormat format, BitmapAntialiasOptions antialiasOptions, int width, int height, bool AllowScreenCoordinateChanges = true)
		{
			if (width <= 0 || height <= 0) return false;

			if (!CheckDrawingReady())
				return false;

			int originalWidth = lmtct;
			int originalHeight = lmtcs;

			// A same-size request falls back to the overload without width and height, which needs
			// no restore.
			if (originalWidth == width && originalHeight == height)
				return CopyToClipboard(format, antialiasOptions);

			TargetImageFormat targetFormat = TargetImageFormat.Bmp;

			// Every ClipboardImageFormat is mapped here, EMF included, and anything unmapped stays
			// Bmp.
			if (format == ClipboardImageFormat.Bmp) { targetFormat = TargetImageFormat.Bmp; }
			else if (format == ClipboardImageFormat.Gif) { targetFormat = TargetImageFormat.Gif; }
			else if (format == ClipboardImageFormat.Jpg) { targetFormat = TargetImageFormat.Jpg; }
			else if (format == ClipboardImageFormat.Png) { targetFormat = TargetImageFormat.Png; }
			else if (format == ClipboardImageFormat.Tif) { targetFormat = TargetImageFormat.Tif; }
			else if (format == ClipboardImageFormat.Emf) { targetFormat = TargetImageFormat.Emf; }

			bool triggerGdiRender;

			//Set rendering quality to high and update all
			var updateType = ChartUpdateTypes.Sync;
			var originalUpdateType = m_renderOptions.UpdateType;
			var axesRenderingEnabled = lmtfn;

			var originalPadding = PrepareExport(width, height, originalWidth, originalHeight, AllowScreenCoordinateChanges, null, targetFormat, out triggerGdiRender, out updateType, out axesRenderingEnabled);

			string emfFileName = lmtdp;

			m_bTriggerGDIRender = triggerGdiRender;

			// lmtit is cleared before OnImageDrawnCopyToClipboard is attached so that a result from an earlier capture
			// is not returned.
			lmtit = false;

			lmtiu = antialiasOptions;
			lmtix = format;

			var drawOptimization = m_viewXY.m_map.m_drawOptimization;
			m_viewXY.m_map.m_drawOptimization = Maps.Map.RenderingOptimization.None;

			ImageDrawnOnChart += OnImageDrawnCopyToClipboard;

			lock (m_renderingStateLock)
			{
				m_rd.PrepareRenderTargetSurfaceForSave(width, height);
				OnResizeInner(width, height, false);
			}

			// For EMF, the file named by lmtdp is passed to CopyMetafileToClipboard right after the resize and
			// before the wait.
			if (format == ClipboardImageFormat.Emf)
				CopyMetafileToClipboard(emfFileName);

			//Wait for render tick to capture image.
			if (lmtir.WaitOne(1))
			{
				// Reached only if lmtir was signalled within 1 ms. In that case the chart is
				// restored here and lmtit is returned.
				m_viewXY.m_map.m_drawOptimization = drawOptimization;

				//Restore original size.
				ibiiy(originalWidth, originalHeight, originalPadding, originalUpdateType, axesRenderingEnabled);

				return lmtit;
			}
			else
			{
				// Otherwise the values needed to restore the chart are kept in lmtiy and false is
				// returned. The chart stays at the requested size with map draw optimization off
				// at this point.
				lmtiy = new dgjtb();
				lmtiy.ydfvx = drawOptimization;
				lmtiy.ydfvy = originalWidth;
				lmtiy.ydfvz = originalHeight;
				lmtiy.ydfwa = originalPadding;
				lmtiy.ydfwb = updateType;
				lmtiy.ydfwc = axesRenderingEnabled;
				lmtiy.ydfwd = false;	// Since when we have arrived here, there never was an async setting set!
				lmtiy.ydfwe = triggerGdiRender;
				lmtiy.ydfwf = null;
				lmtiy.ydfwg = antialiasOptions;

				return false;
			}
		}

		#endregion

		#region UpdatePixelAlignment

		/// <summary>
		///	Refreshes screen coordinates for plot components
		/// </summary>
		/// <remarks>
		///	Can be used to remove interpolation done by plot transformation matrix.
		///	Method is for example useful for customizing basic plot components like axis rendering.
		///	</remarks>
		public void UpdatePixelAlignment()
		{
			// lmtgb is set before ibiku so the flag is already in place for that call.
			lmtgb = true;

			ExecPropertyChanged(this, this, 0, null);
		}

		void CheckPixelAlignment()
		{
			bool alignmentRequested = false, alignmentAllowed = false;

			lmtgb = alignmentRequested;

			if (lmtgb && !alignmentAllowed)
			{
				// The UpdatePixelAlignment() should not at this time to be turned on
				m_bWasCorrectOnLastRun = false;
				ReportChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, global::gtbbp.ljpln(48080)/* "LightningChart.OnPaint: UpdatePixelAligment() MUST be false now!" */, new System.Diagnostics.StackTrace().ToString(), false, null);
			}
		}
		
		#endregion
		#endregion

		#region Events

		#region EVENT_HANDLERS

		#region Control

		#region OnPaint
		/// <summary>
		///	OnPaint event will copy bitmap content to LightningChart User control bitmap.
		/// </summary>
		/// <param name="eventArgs">Event arguments.</param>
		protected override void OnPaint(PaintEventArgs eventArgs)
		{
			// When the DPI scaling state from DpiHelper differs from the one recorded in lmtfw,
			// the new state is recorded, lmtfx is set and ibiib is called. This paint then returns
			// without base.OnPaint.
			bool dpiScaled = DpiHelper.CheckIsProcessDPIAware();
			if (dpiScaled != lmtfw)
			{
				lmtfw = dpiScaled;
				lmtfx = true;
				ReportChartMessage(MessageSeverity.Warning, MessageType.EngineReinitialization, this, global::gtbbp.ljpln(47931)/* "Reinitializing native engine because Windows display scaling setting has changed." */, null, false, null);
				RecreateRenderDeviceWithTimer();
				return;
			}
			else
				CheckNonActivatedHandling();

			base.OnPaint(eventArgs);
		}
		#endregion

		#region OnPrint
		/// <summary>
		/// When a LightningChart control is dragged to a WPF or GDI+ drawing surface, draws the LightningChart control image to the relevant graphics surface.
		/// </summary>
		/// <param name="e">Graphics to draw UserControl view data to.</param>
		protected override void OnPrint(PaintEventArgs e)
		{
			if (m_rd != null)
			{
				// The converted bitmap is stretched into e.ClipRectangle and disposed by the using
				// block. With no m_rd, only the base print runs.
				using (var bitmap = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(m_rd.CaptureRenderTargetToBitmap(-1)))
				{
					e.Graphics.DrawImage(bitmap, e.ClipRectangle);
				}
			}
			base.OnPrint(e);
		}
		#endregion
		#endregion

		#region Mouse

		#region ShowPropertiesEditor
		/// <summary>
		///	Shows Property Editor to edit chart properties.
		/// </summary>
		/// <remarks>
		///	Runtime property editor for LightningChart control.
		///	</remarks>
		public void ShowPropertiesEditor()
		{
			// Opens a topmost, non-modal tool window 300 pixels wide and as tall as the primary
			// screen's working area. The grid edits this chart directly, so changes apply at once.
			Form form = new Form();

			form.Size = new System.Drawing.Size(300, Screen.PrimaryScreen.WorkingArea.Height);

			form.StartPosition = FormStartPosition.WindowsDefaultLocation;
			form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			form.TopMost = true;

			PropertyGrid grid = new PropertyGrid();
			grid.Parent = form;
			grid.Dock = DockStyle.Fill;

			grid.SelectedObject = this;

			form.Show();
		}

		/// <summary>
		///	Shows Property Editor to edit chart properties.
		/// </summary>
		/// <param name="x">X window location.</param>
		/// <param name="y">Y window location.</param>
		/// <remarks>
		///	Runtime property editor for LightningChart control.
		///	<para>Sample: <see href="17-SampleProjects-CSharp.html#EditProperties">EditProperties</see></para>
		///	</remarks>
		public void ShowPropertiesEditor(int x, int y)
		{
			Form form = new Form();

			form.Size = new System.Drawing.Size(300, Screen.PrimaryScreen.WorkingArea.Height);

			form.Location = new System.Drawing.Point(x, y);
			form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			form.TopMost = true;

			PropertyGrid grid = new PropertyGrid();
			grid.Parent = form;
			grid.Dock = DockStyle.Fill;

			grid.SelectedObject = this;

			form.Show();
		}
		#endregion

		#endregion

		#region Keyboard
		#region Keys tracking
		/// <summary>
		///	Occurs when key is pressed down.
		/// </summary>
		/// <param name="eventArgs">Event arguments.</param>
		protected override void OnKeyDown(KeyEventArgs eventArgs)
		{
			// The base handler runs first, so KeyDown subscribers see the key before the chart
			// does, and nothing is forwarded after disposal.
			base.OnKeyDown(eventArgs);
			var key = ChartExtensions.KeysToKeyCode(eventArgs.KeyCode);

			if (m_bDisposed) return;
			var modifiers = GetModifierKeys();

			// Only ViewXY, View3D and ViewPie3D receive keys, while every scroll bar receives them
			// whatever the view.
			if (m_chartType == ActiveView.ViewXY)
				m_viewXY.CheckMouseConditionsBeforeMotion(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Down);
			else if (m_chartType == ActiveView.View3D)
				m_view3D.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Down);
			else if (m_chartType == ActiveView.ViewPie3D)
				m_viewPie3D.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Down);

			foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars)
				horizontalScrollBar.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Down);

			foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars)
				verticalScrollBar.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Down);
		}

		/// <summary>
		///	Occurs when the Up, Down, Left, or Right arrow keys are pressed.
		/// </summary>
		/// <param name="eventArgs">Event arguments.</param>
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs eventArgs)
		{

			base.OnPreviewKeyDown(eventArgs);

			//Changes only the scroll bars when the arrow keys are pressed
			if (eventArgs.KeyCode == Keys.Right || eventArgs.KeyCode == Keys.Left || eventArgs.KeyCode == Keys.Up || eventArgs.KeyCode == Keys.Down)
			{
				// Arrow keys are navigation keys in Windows Forms and, unless marked as input
				// keys, do not reach OnKeyDown. PreviewKeyDown still fires, so they reach the
				// scroll bars here. Modifiers come from the event arguments rather than from
				// ibilk.
				foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars)
					horizontalScrollBar.KeyStateChanged(ChartExtensions.KeysToKeyCode(eventArgs.KeyCode), ChartExtensions.KeysToModifiers(eventArgs.Modifiers), ElvaRo.Common.InternalEnums.KeyEventType.Down);

				foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars)
					verticalScrollBar.KeyStateChanged(ChartExtensions.KeysToKeyCode(eventArgs.KeyCode), ChartExtensions.KeysToModifiers(eventArgs.Modifiers), ElvaRo.Common.InternalEnums.KeyEventType.Down);
			}
		}

		int GetFunctionKeyNumber(ElvaRo.Common.InternalEnums.CommonKey key)
		{
			// Twelve CommonKey values (F1 to F12) map to 1 through 12 in order, and any other key gives 0, so 0
			// means no match.
			switch (key)
			{
				case ElvaRo.Common.InternalEnums.CommonKey.F1: return 1;
				case ElvaRo.Common.InternalEnums.CommonKey.F2: return 2;
				case ElvaRo.Common.InternalEnums.CommonKey.F3: return 3;
				case ElvaRo.Common.InternalEnums.CommonKey.F4: return 4;
				case ElvaRo.Common.InternalEnums.CommonKey.F5: return 5;
				case ElvaRo.Common.InternalEnums.CommonKey.F6: return 6;
				case ElvaRo.Common.InternalEnums.CommonKey.F7: return 7;
				case ElvaRo.Common.InternalEnums.CommonKey.F8: return 8;
				case ElvaRo.Common.InternalEnums.CommonKey.F9: return 9;
				case ElvaRo.Common.InternalEnums.CommonKey.F10: return 10;
				case ElvaRo.Common.InternalEnums.CommonKey.F11: return 11;
				case ElvaRo.Common.InternalEnums.CommonKey.F12: return 12;
				default: return 0;
			}
		}

		/// <summary>
		///	Occurs when key is released.
		/// </summary>
		/// <param name="eventArgs">Event arguments.</param>
		protected override void OnKeyUp(KeyEventArgs eventArgs)
		{
			base.OnKeyUp(eventArgs);
			var key = ChartExtensions.KeysToKeyCode(eventArgs.KeyCode);

			if (m_bDisposed) return;
			var modifiers = GetModifierKeys();

			// Mirrors OnKeyDown, with KeyEventType.Up in place of KeyEventType.Down.
			if (m_chartType == ActiveView.ViewXY)
				m_viewXY.CheckMouseConditionsBeforeMotion(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Up);
			else if (m_chartType == ActiveView.View3D)
				m_view3D.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Up);
			else if (m_chartType == ActiveView.ViewPie3D)
				m_viewPie3D.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Up);

			if (m_listHorizontalScrollBars != null)
				foreach (HorizontalScrollBar horizontalScrollBar in m_listHorizontalScrollBars)
					horizontalScrollBar.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Up);
			if (m_listVerticalScrollBars != null)
				foreach (VerticalScrollBar verticalScrollBar in m_listVerticalScrollBars)
					verticalScrollBar.KeyStateChanged(key, modifiers, ElvaRo.Common.InternalEnums.KeyEventType.Up);
		}
		#endregion
		#endregion

		internal PointFloatXY ibijp(PointFloatXY point)
		{
			// Coordinates are truncated toward zero before conversion, so (10.7, -0.5) becomes
			// (10, 0), and the result is always whole numbers.
			var screenPoint = this.PointToScreen(new System.Drawing.Point((int)point.X, (int)point.Y));
			return new PointFloatXY(screenPoint.X, screenPoint.Y);
		}

		internal PointFloatXY ibijq(PointFloatXY point)
		{
			// Same truncation toward zero as ibijp.
			var clientPoint = this.PointToClient(new System.Drawing.Point((int)point.X, (int)point.Y));
			return new PointFloatXY(clientPoint.X, clientPoint.Y);
		}

		internal void ibijr(Cursor cursor)
		{
			// Assigns only on change, so repeated calls with the same cursor do not set the
			// property again.
			if (this.Cursor != cursor)
				this.Cursor = cursor;
		}

		#region Wheel
		/// <summary>
		///	Occurs when the mouse wheel moves while the control has focus.
		/// </summary>
		/// <param name="eventArgs">Event arguments.</param>
		protected override void OnMouseWheel(MouseEventArgs eventArgs)
		{
			if (m_bDisposed)
				return;

			// With interaction disabled, or with m_bWheelRequiresFocus set while ufqnc is false,
			// the wheel goes only to the base handler and MouseWheel subscribers.
			if (!m_chartOptions.m_bAllowUserInteractionWithInteractionDevice ||
				(m_chartOptions.m_bWheelRequiresFocus && !ufqnc))
			{
				base.OnMouseWheel(eventArgs);
				return;
			}

			// All scroll bars take the wheel before the active view does, whether or not the view
			// handles it.
			var deviceArgs = ChartExtensions.ToDeviceEventArgs(eventArgs, this, UserInteractiveDeviceEventType.WheelScrolled);

			//Move the scrollbars
			foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
				scrollBar.ProcessUserInteraction(deviceArgs, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, false);

			foreach (VerticalScrollBar scrollBar in m_listVerticalScrollBars)
				scrollBar.ProcessUserInteraction(deviceArgs, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, false);

			bool handled = false;

			switch (m_chartType)
			{
				case ActiveView.View3D:
					handled = m_view3D.WheelScrolled(deviceArgs, this);
					break;

				case ActiveView.ViewPie3D:
					handled = m_viewPie3D.WheelScrolled(deviceArgs, this);
					break;

				case ActiveView.ViewXY:
					handled = m_viewXY.WheelScrolled(deviceArgs, this);
					break;

				case ActiveView.ViewPolar:
					handled = m_viewPolar.WheelScrolled(deviceArgs, this);
					break;

				case ActiveView.ViewSmith:
					handled = m_viewSmith.WheelScrolled(deviceArgs, this);
					break;
			}

			// ibjcn runs only when the view reported the wheel as handled, while the base handler
			// runs in both cases.
			if (handled)
			{
				// This will send events to Fire
				ibjcn();
			}

			base.OnMouseWheel(eventArgs);
		}
		#endregion

		void CancelUserInteraction()
		{
			// Both coordinates are reset to Int32.MinValue, far outside any client position.
			lmtdl = new ElvaRo.RenderingDefinitions.Double2(Int32.MinValue, Int32.MinValue);

			//Cancel the tracking of UIE events
			if (lmtbt != null)
				lmtbt.StopUserInteraction();

			//Update the control
			ibihh();
		}

		void Chart_MouseLeave(object sender, EventArgs e)
		{
			var buttons = Form.MouseButtons;
			lmtiz = global::gtayt.hevmo(); ResetAfterMouseLeave();
		}

		void ResetAfterMouseLeave()
		{
			// Sets lmtja so that the next Chart_MouseEnter call compares the mode stored in lmtiz with the
			// current one. CancelUserInteraction runs right away when the stored mode's hevmp is false.
			lmtjb = false;
			lmtja = true;
			if (!lmtiz.hevmp())
				CancelUserInteraction();

			ClearAllLegendHighlighting();
		}

		void Chart_MouseEnter(object sender, EventArgs e)
		{
			var clientPoint = PointToClient(Form.MousePosition);
			var position = new ElvaRo.RenderingDefinitions.PointFloat(clientPoint.X, clientPoint.Y);

			var mouseMode = global::gtayt.hevmo();

			lmtjb = true;

			// lmtja is consumed once, so only the first call after ResetAfterMouseLeave compares modes. A changed
			// mode always runs CancelUserInteraction, and an unchanged one does so only when hevmp is false.
			if (lmtja)
			{
				lmtja = false;
				if (lmtiz == mouseMode)
				{
					if (!mouseMode.hevmp())
						CancelUserInteraction();
				}
				else
				{
					CancelUserInteraction();
					Diag.DbgOut.Log(global::gtbbp.ljpln(47630)/* "mouse mode changed from Smooth to Discrete, KeyboardCommands.MouseDragZoomToolPosition set to MinValue, 0 pixels" */);
				}
			}
		}

		void ForwardDeviceEventToView(UserInteractiveDeviceEventArgs deviceArgs)
		{
			// ConvertToMinPointData runs before the event reaches the active view, and view types without a case
			// here drop the event.
			ConvertToMinPointData(deviceArgs, false);
			switch (m_chartType)
			{
				case ActiveView.ViewXY:
				{
					m_viewXY.HandleDeviceMove(deviceArgs, deviceArgs.EventType, this);
					break;
				}
				case ActiveView.ViewPolar:
				{
					m_viewPolar.HandleDeviceMove(deviceArgs, deviceArgs.EventType, this);
					break;
				}
				case ActiveView.ViewSmith:
				{
					m_viewSmith.HandleDeviceMove(deviceArgs, deviceArgs.EventType, this);
					break;
				}
				case ActiveView.View3D:
				{
					m_view3D.HandleDeviceMove(deviceArgs, deviceArgs.EventType, this);
					break;
				}
				case ActiveView.ViewPie3D:
				{
					m_viewPie3D.HandleDeviceMove(deviceArgs, deviceArgs.EventType, this);
					break;
				}
			}
		}
		#endregion
		#endregion
	}
	#endregion
}
