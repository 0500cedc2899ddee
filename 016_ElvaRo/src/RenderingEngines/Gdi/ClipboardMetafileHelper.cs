/*
 * Hands an enhanced metafile to the Windows clipboard, and converts an EMF file on disk into WMF
 * bytes written to another file, both by calling User32, Gdi32 and GDI+ directly. The clipboard
 * path takes the metafile's handle and makes a copy of it. It gives that copy to the clipboard and
 * then deletes whichever handles the clipboard did not accept. The conversion path calls GDI+
 * twice: once to learn the required size and once to fill a buffer of that size. The mapping-mode
 * and clipboard-format constants are plain Win32 values kept as static fields.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ElvaRo.RenderingEngines.Gdi
{
	internal class ClipboardMetafileHelper
	{
		/// <summary>
		/// Flag values passed to GdipEmfToWmfBits; EMFtoWMF passes only the default value.
		/// </summary>
		private enum EmfToWmfBitsFlags
		{
			EmfToWmfBitsFlagsDefault = 0x00000000,
			EmfToWmfBitsFlagsEmbedEmf = 0x00000001,
			EmfToWmfBitsFlagsIncludePlaceable = 0x00000002,
			EmfToWmfBitsFlagsNoXORClip = 0x00000004
		}

		private static int MM_TEXT = 1;
		private static int MM_LOMETRIC = 2;
		private static int MM_HIMETRIC = 3;
		private static int MM_LOENGLISH = 4;
		private static int MM_HIENGLISH = 5;
		private static int MM_TWIPS = 6;
		private static int MM_ISOTROPIC = 7;
		private static int MM_ANISOTROPIC = 8;

		//  Standard Clipboard Formats

		private static uint CF_TEXT = 1;
		private static uint CF_BITMAP = 2;
		private static uint CF_METAFILEPICT = 3;
		private static uint CF_SYLK = 4;
		private static uint CF_DIF = 5;
		private static uint CF_TIFF = 6;
		private static uint CF_OEMTEXT = 7;
		private static uint CF_DIB = 8;
		private static uint CF_PALETTE = 9;
		private static uint CF_PENDATA = 10;
		private static uint CF_RIFF = 11;
		private static uint CF_WAVE = 12;
		private static uint CF_UNICODETEXT = 13;
		private static uint CF_ENHMETAFILE = 14;

		#region Interop

		[DllImport("User32.dll")]
		private static extern bool OpenClipboard(IntPtr hWndNewOwner);

		[DllImport("User32.dll")]
		private static extern bool EmptyClipboard();

		[DllImport("User32.dll")]
		private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

		[DllImport("User32.dll")]
		private static extern bool CloseClipboard();

		[DllImport("Gdi32.dll")]
		private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

		[DllImport("Gdi32.dll")]
		private static extern bool DeleteEnhMetaFile(
			IntPtr hemf);

		[DllImport("gdiplus.dll")]
		private static extern uint GdipEmfToWmfBits(
			IntPtr _hEmf,
			uint _bufferSize,
			byte[] _buffer,
			int _mappingMode,
			EmfToWmfBitsFlags _flags);

		#endregion

		public static bool PutEnhMetafileOnClipboard(IntPtr hWnd, Metafile mf)
		{
			bool bResult = false;
			IntPtr _hEMF, _hEMF2;
			_hEMF = mf.GetHenhmetafile();

			if (!_hEMF.Equals(IntPtr.Zero))
			{
				// The clipboard receives a separate copy, so the handle taken from the Metafile
				// can be deleted at the end whatever the outcome.
				_hEMF2 = CopyEnhMetaFile(_hEMF, new IntPtr(0));
				if (!_hEMF2.Equals(IntPtr.Zero))
				{
					if (OpenClipboard(hWnd))
					{
						if (EmptyClipboard())
						{
							IntPtr _hRes = SetClipboardData(CF_ENHMETAFILE, _hEMF2);
							// SetClipboardData returns the handle it accepted. A match means the
							// system now owns the copy, so it must not be deleted here.
							bResult = _hRes.Equals(_hEMF2);
						}
						CloseClipboard();
					}
					// If opening, emptying or setting failed, nothing else holds the copy, so it
					// is freed here.
					if (!bResult)
						DeleteEnhMetaFile(_hEMF2);
				}
				DeleteEnhMetaFile(_hEMF);
			}
			return bResult;
		}

		public static unsafe bool EMFtoWMF(IntPtr hWnd,string emfFilename, string outputFilename)
		{
			Metafile mf = new Metafile(emfFilename);
			
			bool result = false;

			IntPtr hEMF = mf.GetHenhmetafile(); // returns a copy of the HENHMETAFILE that the Metafile object encapsulates. 
			if (!hEMF.Equals(IntPtr.Zero))
			{
				int mm = MM_ANISOTROPIC;
				EmfToWmfBitsFlags flags = EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault;

				// A first call with a zero size and a null buffer returns the number of bytes the
				// WMF needs. A zero result skips the conversion, and the method returns false.
				uint bufferSize = GdipEmfToWmfBits(hEMF, 0, null, mm, flags);
				if (0 < bufferSize)
				{
					byte[] buffer = new byte[(int)bufferSize];

					fixed (byte* pBuffer = &buffer[0])
					{

						// The second call fills the buffer. A zero result again counts as failure,
						// and no file is written.
						bufferSize = GdipEmfToWmfBits(hEMF, bufferSize, buffer, mm, flags);
						if (0 < bufferSize)
						{
							BinaryWriter bw = new BinaryWriter(new FileStream(outputFilename, FileMode.Create));
							bw.Write(buffer);
							bw.Close();
							result = true;
						}
					}
				}
				DeleteEnhMetaFile(hEMF);

			}
			return result;
		}
	}
}
