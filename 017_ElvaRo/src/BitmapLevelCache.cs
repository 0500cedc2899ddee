/*
 * Keeps a ladder of square bitmaps whose sides halve from the larger of the given width and
 * height, and returns the smallest one big enough for a scaled request. GetLevel creates each
 * level's bitmap, engine texture and Graphics on first use, and Dispose releases all three.
 */
using System;
using System.Drawing;
using ElvaRo.RenderingEngine;

internal class BitmapLevelCache : IDisposable
{
    private const int MinimumSize = 20;

    private CachedBitmapLevel[] levels;

    private IRenderingEngine renderingEngine;

    internal BitmapLevelCache(int width, int height, IRenderingEngine engine)
    {
        renderingEngine = engine;
        int maxSize = width;
        if (height > width)
        {
            maxSize = height;
        }

        // Counts the halvings while the side is above MinimumSize, then adds one for the final
        // level. Starting from 100, it counts 100, 50 and 25, then adds 12, giving four levels.
        int levelCount = 0;
        for (int size = maxSize; size > MinimumSize; size /= 2)
        {
            levelCount++;
        }

        levelCount++;
        levels = new CachedBitmapLevel[levelCount];
        int levelSize = maxSize;
        // Filled from the end, so index 0 holds the smallest side and the last index holds
        // maxSize. GetLevel's ascending search relies on this order; for 100 the sides are 12, 25,
        // 50 and 100.
        for (int index = levelCount - 1; index >= 0; index--)
        {
            levels[index] = new CachedBitmapLevel();
            levels[index].Size = levelSize;
            levelSize /= 2;
        }
    }

    internal CachedBitmapLevel[] GetLevels()
    {
        return levels;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Dispose(disposing: true);
    }

    private void Dispose(bool disposing)
    {
        // Only explicit disposal frees anything. Each resource is reset after release, so a
        // repeated call finds nothing left to free.
        if (!disposing || levels == null)
        {
            return;
        }

        int count = levels.Length;
        for (int i = 0; i < count; i++)
        {
            if (levels[i].Bitmap != null)
            {
                levels[i].Bitmap.Dispose();
                levels[i].Bitmap = null;
            }

            if (0 <= levels[i].TextureId)
            {
                renderingEngine.mttkn(levels[i].TextureId);
                levels[i].TextureId = -1;
            }

            if (levels[i].Graphics != null)
            {
                levels[i].Graphics.Dispose();
                levels[i].Graphics = null;
            }
        }
    }

    internal CachedBitmapLevel GetLevel(int width, int height, float scale)
    {
        // The int cast truncates the scaled sizes; width 100 and height 60 at scale 0.5 give 50
        // and 30, so the required side is 50.
        width = (int)((float)width * scale);
        height = (int)((float)height * scale);
        int count = levels.Length;
        int requiredSize = width;
        if (height > width)
        {
            requiredSize = height;
        }

        int selected = -1;
        for (int i = 0; i < count; i++)
        {
            if (levels[i].Size >= requiredSize)
            {
                selected = i;
                break;
            }
        }

        // When no level is large enough, the largest one is returned even though it is smaller
        // than requested.
        if (selected < 0)
        {
            selected = count - 1;
        }

        if (levels[selected].Bitmap == null)
        {
            levels[selected].Bitmap = new Bitmap(levels[selected].Size, levels[selected].Size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }

        if (levels[selected].TextureId < 0)
        {
            jjknp surface = new jjkse(levels[selected].Bitmap, false);
            levels[selected].TextureId = renderingEngine.mtqig(surface, 255);
        }

        if (levels[selected].Graphics == null)
        {
            levels[selected].Graphics = Graphics.FromImage(levels[selected].Bitmap);
        }

        return levels[selected];
    }
}
