/*
 * Keeps a ladder of square drawing buffers whose edge lengths halve from the larger requested
 * dimension downward. A caller asks rbiig for a width, height and scale and gets the smallest
 * level that fits, with its bitmap, engine texture and Graphics created on first use and kept for
 * reuse. Dispose releases every created resource through the engine that made the textures.
 */
using System;
using System.Drawing;

internal class tawbz : System.IDisposable
{

    private const int MinimumSize = 20;

    private tawby[] sizes;

    private ElvaRo.RenderingEngine.IRenderingEngine engine;

    internal tawbz(int width, int height, ElvaRo.RenderingEngine.IRenderingEngine renderingEngine)
    {
        engine = renderingEngine;
        int maxSize = width;
        if (height > width)
        {
            maxSize = height;
        }
        int count = 0;
        int size;
        // Counts how many halvings stay above MinimumSize; one more level is added after the loop
        // for the final, smaller size. Example: 100 x 60 gives levels 12, 25, 50 and 100, so count
        // is 4.
        for (int s = maxSize; s > MinimumSize; s /= 2)
        {
            count++;
        }
        count++;
        sizes = new tawby[count];
        size = maxSize;
        // Filled from the end, so the array ends up in ascending size order, which rbiig relies on
        // to find the smallest fitting level first.
        for (int i = count - 1; i >= 0; i--)
        {
            sizes[i] = new tawby();
            sizes[i].rbegt = size;
            size /= 2;
        }
    }

    internal tawby[] rbiif()
    {
        return sizes;
    }

    public void Dispose()
    {
        System.GC.SuppressFinalize(this);
        Dispose(true);
    }

    private void Dispose(bool disposing)
    {
        // Each released resource is reset to null or -1, so a second Dispose call skips it.
        if (disposing && sizes != null)
        {
            for (int count = sizes.Length, i = 0; i < count; i++)
            {
                if (sizes[i].rbgte != null)
                {
                    sizes[i].rbgte.Dispose();
                    sizes[i].rbgte = null;
                }
                if (0 <= sizes[i].rbekd)
                {
                    engine.DisposeTexture(sizes[i].rbekd);
                    sizes[i].rbekd = -1;
                }
                if (sizes[i].rbiib != null)
                {
                    sizes[i].rbiib.Dispose();
                    sizes[i].rbiib = null;
                }
            }
        }
    }

    /// <summary>
    /// The scaled sizes are truncated by the int cast, and the larger side picks the level.
    /// Example: 40 x 30 at scale 1.5 gives 60 x 45, so the 100 level is chosen from 12, 25, 50 and
    /// 100.
    /// </summary>
    internal tawby rbiig(int width, int height, float scale)
    {
        width = (int) (width * scale);
        height = (int) (height * scale);
        int count = sizes.Length;
        int size = width;
        if (height > width)
        {
            size = height;
        }
        int sizeIndex = -1;
        for (int i = 0; i < count; i++)
        {
            if (sizes[i].rbegt >= size)
            {
                sizeIndex = i;
                break;
            }
        }
        // When nothing is large enough, the largest level is returned even though it is smaller
        // than requested.
        if (sizeIndex < 0)
        {
            sizeIndex = count - 1;
        }
        if (sizes[sizeIndex].rbgte == null)
        {
            sizes[sizeIndex].rbgte = new System.Drawing.Bitmap(sizes[sizeIndex].rbegt, sizes[sizeIndex].rbegt, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }
        // The texture is made from the level's bitmap, so the bitmap must exist before this step.
        if (sizes[sizeIndex].rbekd < 0)
        {
            ElvaRo.RenderingDefinitions.IBitmapData bitmap = new ElvaRo.RenderingEngine.BitmapDataWinForms(sizes[sizeIndex].rbgte, false);
            sizes[sizeIndex].rbekd = engine.CreateTexture(bitmap, 255);
        }
        if (sizes[sizeIndex].rbiib == null)
        {
            sizes[sizeIndex].rbiib = System.Drawing.Graphics.FromImage(sizes[sizeIndex].rbgte);
        }
        return sizes[sizeIndex];
    }
}
