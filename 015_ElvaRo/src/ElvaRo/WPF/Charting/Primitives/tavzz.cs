/*
 * Places an enhanced metafile on the Windows clipboard through direct user32 and gdi32 calls. The
 * method takes a GDI+ Metafile, duplicates its native handle, opens and empties the clipboard for
 * the given window, and hands the duplicate over as the enhanced-metafile format. The uint fields
 * are the standard Win32 clipboard format numbers.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace ElvaRo.WPF.Charting.Primitives
{
    internal class tavzz
    {
        [DllImport("user32.dll")]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        private static extern bool EmptyClipboard();

        [DllImport("user32.dll")]
        private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        [DllImport("user32.dll")]
        private static extern bool CloseClipboard();

        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        /// <summary>
        /// Returns true only when SetClipboardData accepts the copied handle. A null metafile
        /// handle or any failing step leaves the result false.
        /// </summary>
        public static bool rbhke(IntPtr windowHandle, Metafile metafile)
        {
            bool result = false;
            IntPtr metafileHandle = metafile.GetHenhmetafile();
            bool hasMetafile = !metafileHandle.Equals(IntPtr.Zero);
            if (hasMetafile)
            {
                // A null file name makes CopyEnhMetaFile produce an in-memory copy, and that copy
                // is what goes to the clipboard, because the system takes ownership of a handle it
                // accepts.
                IntPtr copyHandle = tavzz.CopyEnhMetaFile(metafileHandle, IntPtr.Zero);
                // Short-circuiting orders the steps. The clipboard is opened only after a
                // successful copy, and it is emptied only once it is open, which also makes the
                // window the clipboard owner.
                bool clipboardOpened = !copyHandle.Equals(IntPtr.Zero) && tavzz.OpenClipboard(windowHandle) && tavzz.EmptyClipboard();
                if (clipboardOpened)
                {
                    // On success SetClipboardData returns the handle it was given, so comparing
                    // the result with the copy detects failure.
                    result = tavzz.SetClipboardData(tavzz.CF_ENHMETAFILE, copyHandle).Equals(copyHandle);
                    tavzz.CloseClipboard();
                }
                // The source handle from GetHenhmetafile is released here whether or not the
                // clipboard step succeeded.
                tavzz.DeleteEnhMetaFile(metafileHandle);
            }
            return result;
        }

        private static int Value1 = 1;

        private static int Value2 = 2;

        private static int Value3 = 3;

        private static int Value4 = 4;

        private static int Value5 = 5;

        private static int Value6 = 6;

        private static int Value7 = 7;

        private static int Value8 = 8;

        private static uint CF_TEXT = 1U;

        private static uint CF_BITMAP = 2U;

        private static uint CF_METAFILEPICT = 3U;

        private static uint CF_SYLK = 4U;

        private static uint CF_DIF = 5U;

        private static uint CF_TIFF = 6U;

        private static uint CF_OEMTEXT = 7U;

        private static uint CF_DIB = 8U;

        private static uint CF_PALETTE = 9U;

        private static uint CF_PENDATA = 10U;

        private static uint CF_RIFF = 11U;

        private static uint CF_WAVE = 12U;

        private static uint CF_UNICODETEXT = 13U;

        /// <summary>
        /// Format 14 is the only one this class passes to SetClipboardData.
        /// </summary>
        private static uint CF_ENHMETAFILE = 14U;
    }
}
