/*
 * Holds one cache level's side length and its lazily created drawing resources.
 */
using System.Drawing;

internal class CachedBitmapLevel
{
    internal int Size;
    internal Bitmap Bitmap;
    internal Graphics Graphics;
    internal int TextureId = -1;
}
