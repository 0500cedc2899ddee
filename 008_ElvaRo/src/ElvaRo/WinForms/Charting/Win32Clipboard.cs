// Win32Clipboard: CopyToClipboardAsEmf calls it under a scrambled name (gtawa.agtyd).
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;

namespace ElvaRo
{
	internal class Win32Clipboard
	{
		[DllImport("user32.dll")]
		private static extern bool OpenClipboard(nint hWndNewOwner);

		[DllImport("user32.dll")]
		private static extern bool EmptyClipboard();

		[DllImport("user32.dll")]
		private static extern nint SetClipboardData(uint uFormat, nint data);

		[DllImport("user32.dll")]
		private static extern bool CloseClipboard();

		[DllImport("gdi32.dll")]
		private static extern nint CopyEnhMetaFile(nint hemfSrc, nint hNULL);

		[DllImport("gdi32.dll")]
		private static extern bool DeleteEnhMetaFile(nint hemf);

		/// <summary>
		/// Puts a copy of the metafile on the clipboard as CF_ENHMETAFILE and returns true only
		/// when SetClipboardData hands back the same handle.
		/// </summary>
		public static bool SetClipboardEnhMetafile(nint hWnd, Metafile newMetafile)
		{
			bool result = false;
			// GetHenhmetafile makes newMetafile unusable afterwards; its handle is deleted below
			// whether or not the clipboard call succeeds.
			nint henhmetafile = newMetafile.GetHenhmetafile();
			if (!henhmetafile.Equals(System.IntPtr.Zero))
			{
				// The clipboard takes ownership of the handle it is given, so a copy is passed and
				// the source handle stays ours to delete.
				nint dst = CopyEnhMetaFile(henhmetafile, new System.IntPtr(0));
				// An opened clipboard is closed even when emptying it fails; the copy is deleted
				// unless the clipboard took it.
				if (!dst.Equals(System.IntPtr.Zero) && OpenClipboard(hWnd))
				{
					if (EmptyClipboard())
						result = SetClipboardData(CF_ENHMETAFILE, dst).Equals(dst);
					CloseClipboard();
				}
				if (!result && !dst.Equals(System.IntPtr.Zero))
					DeleteEnhMetaFile(dst);
				DeleteEnhMetaFile(henhmetafile);
			}
			return result;
		}

		private static int CfText = 1;

		private static int CfBitmap = 2;

		private static int CfMetafilePict = 3;

		private static int CfSylk = 4;

		private static int CfDif = 5;

		private static int CfTiff = 6;

		private static int CfOemText = 7;

		private static int CfDib = 8;

		private static uint CF_TEXT = 1u;

		private static uint CF_BITMAP = 2u;

		private static uint CF_METAFILEPICT = 3u;

		private static uint CF_SYLK = 4u;

		private static uint CF_DIF = 5u;

		private static uint CF_TIFF = 6u;

		private static uint CF_OEMTEXT = 7u;

		private static uint CF_DIB = 8u;

		private static uint CF_PALETTE = 9u;

		private static uint CF_PENDATA = 10u;

		private static uint CF_RIFF = 11u;

		private static uint CF_WAVE = 12u;

		private static uint CF_UNICODETEXT = 13u;

		private static uint CF_ENHMETAFILE = 14u;
	}
}
