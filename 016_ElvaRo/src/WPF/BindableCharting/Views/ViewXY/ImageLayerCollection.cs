/*
 * Typed ChildObjectCollection of ImageLayer items with no members of its own.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class ImageLayerCollection : ChildObjectCollection<ImageLayer>
    {
        public ImageLayerCollection() { }
    }
}
