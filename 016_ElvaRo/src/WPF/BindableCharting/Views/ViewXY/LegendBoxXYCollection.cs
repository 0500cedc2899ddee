/*
 * Typed ChildObjectCollection of LegendBoxXY items with no members of its own.
 */
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class LegendBoxXYCollection : ChildObjectCollection<LegendBoxXY>
    {

        public LegendBoxXYCollection() { }
    }
}
