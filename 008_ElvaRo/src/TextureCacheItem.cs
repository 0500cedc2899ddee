/*
 * One cache slot: square size, bitmap, Graphics surface and engine texture tag.
 */
using System.Drawing;

internal class TextureCacheItem
{
    internal int iTextureSize;
    internal Bitmap eTextureBitmap;
    internal Graphics eTextureGraphics;
    /// <summary>
    /// -1 means no engine texture is registered yet.
    /// </summary>
    internal int iTextureTag = -1;

    public TextureCacheItem() {}
}
