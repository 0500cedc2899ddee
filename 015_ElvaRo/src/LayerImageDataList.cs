/*
 * Pairs a numeric value with a list of layer image data for one image, and the list's order can be
 * reversed in place.
 */
using System.Collections.Generic;


using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

internal class LayerImageDataList
{
    double value;
    public double Value
    {
        get { return value; }
        set { this.value = value; }
    }

    List<LayerImageData> items;    
    /// <summary>
    /// List of layer image data of an image.
    /// </summary>
    public List<LayerImageData> Items
    {
        get { return items; }
        set { items = value; }
    }

    /// <summary>
    /// Capacity only presizes the empty list, and a negative value makes the List constructor
    /// throw.
    /// </summary>
    public LayerImageDataList(int capacity = 10)
    {
        Items = new List<LayerImageData>(capacity);
    }
    internal void ReverseOrder()
    {
        Items.Reverse();
    }
}
