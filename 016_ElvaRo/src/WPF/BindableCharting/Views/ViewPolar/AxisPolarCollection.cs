/*
 * Collection of polar axes, derived straight from ChildObjectCollection with only a parameterless
 * constructor.
 */
using ElvaRo.WPF.BindableCharting.Axes;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    public class AxisPolarCollection : ChildObjectCollection<AxisPolar>
    {
        public AxisPolarCollection()
        {
        }
    }
}
