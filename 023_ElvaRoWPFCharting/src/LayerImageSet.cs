/// <summary>
/// Pairs a position value with an ordered list of layer image data, which the constructor creates
/// empty and ReverseLayers flips in place.
/// </summary>
internal class LayerImageSet
{
    private double position;
    private System.Collections.Generic.List<ElvaRo.WPF.Charting.LayerImageData> layers;
    public double Position
    {
        get 
        {
            return position;
        }
        set
        {
            position = value;
        }
    }
    public System.Collections.Generic.List<ElvaRo.WPF.Charting.LayerImageData> Layers
    {
        get
        {
            return layers;
        }
        set
        {
            layers = value;
        }
    }
    /// <summary>
    /// Capacity only presizes the list, which can still grow past it; a negative value makes the
    /// List constructor throw.
    /// </summary>
    public LayerImageSet(int capacity = 10)
    {
        Layers = new System.Collections.Generic.List<ElvaRo.WPF.Charting.LayerImageData>(capacity);
    }
    /// <summary>
    /// Reverses in place, so every holder of this same list sees the new order.
    /// </summary>
    internal void ReverseLayers()
    {
        Layers.Reverse();
    }
}
