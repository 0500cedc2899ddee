/*
 * Moves GDI+ enhanced metafiles out to Win32. One path puts a metafile on the clipboard, and the
 * other converts an EMF file to WMF bytes and writes them to disk. Both take the native
 * HENHMETAFILE from a Metafile and pass it to user32, gdi32 or gdiplus through P/Invoke. Each
 * deletes the handles it still owns before returning. The clipboard path hands over an in-memory
 * copy, because after a successful SetClipboardData the system owns that copy; the conversion path
 * uses GdipEmfToWmfBits twice, first for the size and then to fill the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.IO;



namespace ElvaRo.RenderingEngines.Gdi
{
    /// <summary>
    /// A static class used to put metafiles onto the clipboard,
    /// using the 32-bit API
    /// </summary>
    internal class ClipboardMetafileHelper
    {

        // =======================================================
        // Constants

        private static int MM_TEXT = 1;
        private static int MM_LOMETRIC = 2;
        private static int MM_HIMETRIC = 3;
        private static int MM_LOENGLISH = 4;
        private static int MM_HIENGLISH = 5;
        private static int MM_TWIPS = 6;
        private static int MM_ISOTROPIC = 7;
        private static int MM_ANISOTROPIC = 8;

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

        // ===========================================================
        // Win32
        // 
        [DllImport("user32.dll")]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        private static extern bool EmptyClipboard();

        [DllImport("user32.dll")]
        private static extern IntPtr SetClipboardData(
            uint uFormat,
            IntPtr hMem);

        [DllImport("user32.dll")]
        private static extern bool CloseClipboard();

        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyEnhMetaFile(
            IntPtr hemfSrc,
            IntPtr hNULL);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);


        // The following has to be done using gdiPlus
        [DllImport("gdiplus.dll")]
        private static extern uint GdipEmfToWmfBits(
            IntPtr _hEmf,
            uint _bufferSize,
            byte[] _buffer,
            int _mappingMode,
            EmfToWmfBitsFlags _flags);

        // ==========================================================
        // Public methods

        /// <summary>
        /// Puts a metafile on the clipboard.
        /// </summary>
        public static bool PutEnhMetafileOnClipboard(IntPtr hWnd, Metafile mf){

            // Becomes true only when the clipboard accepted the copy; a zero handle, a failed
            // copy, a clipboard that cannot be opened or a failed empty all leave it false.
            bool bResult = false;

            IntPtr hEMF = mf.GetHenhmetafile(); // returns a copy of the HENHMETAFILE that the Metafile object encapsulates. 
            if (!hEMF.Equals(IntPtr.Zero))
            {
                // A null file name makes CopyEnhMetaFile produce an in-memory copy; that copy goes
                // to the clipboard, so hEMF can be deleted at the end whatever happens.
                IntPtr hEMF2 = CopyEnhMetaFile(hEMF, new IntPtr(0));

                if (!hEMF2.Equals(IntPtr.Zero))
                {
                    if (OpenClipboard(hWnd))
                    {

                        if (EmptyClipboard())
                        {

                            IntPtr hRes = SetClipboardData(CF_ENHMETAFILE, hEMF2);

                            // On success SetClipboardData returns the handle it stored, so
                            // comparing it with hEMF2 tells whether ownership passed to the
                            // clipboard.
                            bResult = hRes.Equals(hEMF2);
                        }

                        // Runs whenever OpenClipboard succeeded, even if emptying failed, so the
                        // clipboard is not left open.
                        CloseClipboard();
                    }
                    // Only a copy the clipboard did not take is still ours to delete; deleting it
                    // after success would destroy the clipboard's data.
                    if (!bResult)
                        DeleteEnhMetaFile(hEMF2);

                }
                DeleteEnhMetaFile(hEMF);
            }

            return bResult;
            
        }

        // ==============================================================
        // Used to convert to WMF

        private enum EmfToWmfBitsFlags
        {
            EmfToWmfBitsFlagsDefault = 0x00000000,
            EmfToWmfBitsFlagsEmbedEmf = 0x00000001,
            EmfToWmfBitsFlagsIncludePlaceable = 0x00000002,
            EmfToWmfBitsFlagsNoXORClip = 0x00000004
        };

        public static unsafe bool EMFtoWMF(IntPtr hWnd,string emfFilename, string outputFilename)
        {
            Metafile mf = new Metafile(emfFilename);
            
            bool result = false;

            IntPtr hEMF = mf.GetHenhmetafile(); // returns a copy of the HENHMETAFILE that the Metafile object encapsulates. 
            if (!hEMF.Equals(IntPtr.Zero))
            {
                // The WMF is produced in MM_ANISOTROPIC; flag value 0 sets neither EmbedEmf nor
                // IncludePlaceable.
                int mm = MM_ANISOTROPIC;
                EmfToWmfBitsFlags flags = EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault;

                // With size 0 and a null buffer, the call only reports how many bytes the WMF
                // needs; 0 means no conversion, so nothing is written and the result stays false.
                uint bufferSize = GdipEmfToWmfBits(hEMF, 0, null, mm, flags);
                if (0 < bufferSize)
                {
                    byte[] buffer = new byte[(int)bufferSize];

                    fixed (byte* pBuffer = &buffer[0])
                    {

                        // The second call fills the buffer; a non-zero result means the bytes are
                        // ready to write as they are.
                        bufferSize = GdipEmfToWmfBits(hEMF, bufferSize, buffer, mm, flags);
                        if (0 < bufferSize)
                        {
                            // FileMode.Create replaces any existing file, and the whole buffer is
                            // written with no extra header.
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
