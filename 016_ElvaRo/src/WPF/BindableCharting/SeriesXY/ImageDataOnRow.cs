/*
 * Pairs a Y position with a list of layer image data for one row, and can flip that list's order
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using TNewImage = System.Drawing.Bitmap;
namespace ElvaRo.WPF.BindableCharting.SeriesXY;
internal class ImageDataOnRow
{
    public double PositionY { get; set; }
    public List<LayerImageData> OriginalImageData { get; set; }

    /// <summary>
    /// Count only sets initial capacity; the list starts empty.
    /// </summary>
    public ImageDataOnRow(int count = 10)
    {
        OriginalImageData = new List<LayerImageData>(count);
    }

    internal void Reverse()
    {
        OriginalImageData.Reverse();
    }
}
