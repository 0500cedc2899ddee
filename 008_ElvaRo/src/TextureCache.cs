/*
 * Keeps square textures in sizes that halve from the larger view side down to a minimum, and hands
 * out the smallest one that fits a scaled request. Each slot's bitmap, engine texture and Graphics
 * are created on first request, and Dispose releases them.
 */
using ElvaRo.RenderingEngine;
using System;
using System.Drawing;
using System.Drawing.Imaging;

internal class TextureCache : IDisposable
{
    private const int c_iMinTextureSize = 20;
    private TextureCacheItem[] m_aItems;
    private IRenderingEngine m_Engine;

    internal TextureCache(int iWidth, int iHeight, IRenderingEngine engine)
    {
        m_Engine = engine;
        int iMaxSize = iWidth;
        if (iHeight > iWidth)
        {
            iMaxSize = iHeight;
        }
        int iCount = 0;
        int iSize;
        // Counts halvings until the size is 20 or less, plus one for the smallest level. For
        // 800x600 that gives 7 levels.
        for (int i = iMaxSize; i > c_iMinTextureSize; i /= 2)
        {
            iCount++;
        }
        iCount++;
        m_aItems = new TextureCacheItem[iCount];
        iSize = iMaxSize;
        // Sizes are filled from the largest slot down, so the array rises in size. For 800x600 it
        // is 12, 25, 50, 100, 200, 400, 800.
        for (int i = iCount - 1; i >= 0; i--)
        {
            m_aItems[i] = new TextureCacheItem();
            m_aItems[i].iTextureSize = iSize;
            iSize /= 2;
        }
    }

    internal TextureCacheItem[] GetItems()
    {
        return m_aItems;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Dispose(true);
    }

    private void Dispose(bool bDisposing)
    {
        if (bDisposing && m_aItems != null)
        {
            for (int iCount = m_aItems.Length, i = 0; i < iCount; i++)
            {
                if (m_aItems[i].eTextureBitmap != null)
                {
                    m_aItems[i].eTextureBitmap.Dispose();
                    m_aItems[i].eTextureBitmap = null;
                }
                // A tag of 0 or more means the engine holds a texture, which xwzco releases. -1
                // marks the slot as empty again.
                if (0 <= m_aItems[i].iTextureTag)
                {
                    m_Engine.xwzco(m_aItems[i].iTextureTag);
                    m_aItems[i].iTextureTag = -1;
                }
                if (m_aItems[i].eTextureGraphics != null)
                {
                    m_aItems[i].eTextureGraphics.Dispose();
                    m_aItems[i].eTextureGraphics = null;
                }
            }
        }
    }

    internal TextureCacheItem GetTexture(int iWidth, int iHeight, float fScale)
    {
        // The request is scaled first, so 100x40 at scale 2 looks for a side of at least 200.
        iWidth = (int)(iWidth * fScale);
        iHeight = (int)(iHeight * fScale);
        int iCount = m_aItems.Length;
        int iMaxSize = iWidth;
        if (iHeight > iWidth)
        {
            iMaxSize = iHeight;
        }
        int iIndex = -1;
        for (int i = 0; i < iCount; i++)
        {
            if (m_aItems[i].iTextureSize >= iMaxSize)
            {
                iIndex = i;
                break;
            }
        }
        // A request larger than every slot falls back to the largest texture.
        if (iIndex < 0)
        {
            iIndex = iCount - 1;
        }
        if (m_aItems[iIndex].eTextureBitmap == null)
        {
            m_aItems[iIndex].eTextureBitmap = new Bitmap(m_aItems[iIndex].iTextureSize, m_aItems[iIndex].iTextureSize, PixelFormat.Format32bppArgb);
        }
        if (m_aItems[iIndex].iTextureTag < 0)
        {
            // The bitmap is wrapped and registered with the engine, and the returned tag is kept
            // for later release.
            gtass texture = new gtanp(m_aItems[iIndex].eTextureBitmap, false);
            m_aItems[iIndex].iTextureTag = m_Engine.xwzbp(texture, 255);
        }
        if (m_aItems[iIndex].eTextureGraphics == null)
        {
            m_aItems[iIndex].eTextureGraphics = Graphics.FromImage(m_aItems[iIndex].eTextureBitmap);
        }
        return m_aItems[iIndex];
    }
}
