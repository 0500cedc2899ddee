/*
 * Keeps a ladder of square scratch bitmaps for drawing text, each size half of the next, and each
 * with a GDI+ Graphics and a renderer texture made on first use. The constructor sizes the ladder
 * from the larger side of the back buffer. GetOptimalToSize returns the smallest entry that fits
 * the scaled text and creates its bitmap, texture and context when first asked. Dispose releases
 * whatever was created. Entries are shared, so a later caller draws on the same bitmap an earlier
 * caller used.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine.RenderingDX9;

using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine {
    internal class TextRenderingBitmapTextureInfo {
        internal int Size = 0;
        internal Bitmap Bitmap = null;
        /// <summary>
        /// Stays -1 until the renderer returns a handle, and Dispose sets it back to -1.
        /// </summary>
        internal int Texture = -1;
        internal Graphics GraphicsContext = null;

        public TextRenderingBitmapTextureInfo() {
        }
    }

    internal class TextRenderingTextureCollection : IDisposable {
        private const int TextureMinSize = 20;

        private TextRenderingBitmapTextureInfo[] m_aInfos;
        private IRenderingEngine m_rd;

        internal TextRenderingTextureCollection(int backBufferWidth, int backBufferHeight, IRenderingEngine renderDevice) {
            m_rd = renderDevice;

            int iBiggest = backBufferWidth;
            if (backBufferHeight > backBufferWidth) iBiggest = backBufferHeight;

            // Get mip level count - creating minimum 1 size texture
            int iMipLevels = 0;
            // Counts halvings while the size is above TextureMinSize. With a 1920x1080 back
            // buffer, 1920, 960, 480, 240, 120, 60 and 30 are counted, which gives 7, and one more
            // level below makes 8.
            for (int i = iBiggest; i > TextureMinSize; i = i / 2) {
                iMipLevels++;
            }

            // add a one for the most extreme level
            iMipLevels++;

            m_aInfos = new TextRenderingBitmapTextureInfo[iMipLevels];
            // Fill the array
            int iCurLevelSize = iBiggest;
            // Fills from the last index down, so sizes grow with the index: for 1920 the array
            // holds 15, 30, 60, 120, 240, 480, 960 and 1920. Integer halving truncates, so odd
            // sizes round down.
            for (int i = iMipLevels - 1; 0 <= i; i--)
            {
                m_aInfos[i] = new TextRenderingBitmapTextureInfo();
                m_aInfos[i].Size = iCurLevelSize;
                iCurLevelSize = iCurLevelSize / 2;
            }
        }

        /// <summary>
        /// Returns the live array, not a copy, so changes made by the caller reach this collection
        /// and its Dispose.
        /// </summary>
        internal TextRenderingBitmapTextureInfo[] GetBitmapsAndTextures()
        {
            return m_aInfos;
        }

        public void Dispose() {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                if (m_aInfos != null) {
                    for (int i = 0, iL = m_aInfos.Length; i < iL; i++) {
                        if (m_aInfos[i].Bitmap != null) {
                            m_aInfos[i].Bitmap.Dispose();
                            m_aInfos[i].Bitmap = null;
                        }

                        // Only entries that hold a texture handle are released through the
                        // renderer, and resetting to -1 makes a repeated Dispose do nothing more.
                        if (0 <= m_aInfos[i].Texture) {
                            m_rd.DisposeTexture(m_aInfos[i].Texture);
                            m_aInfos[i].Texture = -1;
                        }

                        if (m_aInfos[i].GraphicsContext != null) {
                            m_aInfos[i].GraphicsContext.Dispose();
                            m_aInfos[i].GraphicsContext = null;
                        }
                    }
                }
            }
        }

        internal TextRenderingBitmapTextureInfo GetOptimalToSize(int iW, int iH, float fCoeff) {
            // Scaled sizes are truncated to int before the search. For example, 300x100 text at
            // fCoeff 1.5 needs 450, so with the 1920 ladder the 480 entry is chosen; any need
            // above 1920 gets the 1920 entry even though it does not fit.
            iW = (int)(iW * fCoeff);
            iH = (int)(iH * fCoeff);

            int iNb = m_aInfos.Length;

            int iBiggest = iW;
            if (iH > iW) iBiggest = iH;

            int optimalItem = -1;
            // Try to find optimal texture
            for (int i = 0; i < iNb; i++) {
                if (m_aInfos[i].Size >= iBiggest) {
                    optimalItem = i;
                    break;
                }
            }

            // Incase is not found, give us the biggest item
            if (optimalItem < 0) {
                optimalItem = iNb - 1;
            }

            // Bitmap, texture and Graphics are each created once per entry on first request and
            // reused afterwards.
            if (m_aInfos[optimalItem].Bitmap == null) {
                m_aInfos[optimalItem].Bitmap = new Bitmap(m_aInfos[optimalItem].Size, m_aInfos[optimalItem].Size, PixelFormat.Format32bppArgb);
            }

            if (m_aInfos[optimalItem].Texture < 0) {
                IBitmapData o = new BitmapDataWinForms(m_aInfos[optimalItem].Bitmap, false);
                m_aInfos[optimalItem].Texture = m_rd.CreateTexture(o, 255);
            }

            if (m_aInfos[optimalItem].GraphicsContext == null) {
                m_aInfos[optimalItem].GraphicsContext = Graphics.FromImage(m_aInfos[optimalItem].Bitmap);
            }

            return m_aInfos[optimalItem];
        }
    }
}
