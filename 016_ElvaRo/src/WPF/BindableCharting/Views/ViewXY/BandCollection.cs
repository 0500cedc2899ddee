/*
 * Typed collection of Band children, built on ChildObjectCollection with nothing added.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class BandCollection : ChildObjectCollection<Band> { }
}
