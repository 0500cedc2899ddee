/*
 * Typed collection of BarSeries3D children that sets a fixed inherited collection flag at
 * construction.
 */
namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    public class BarSeries3DCollection : ChildObjectCollection<BarSeries3D>
    {
        public BarSeries3DCollection()
        {
            m_collectionFlags = 2048u;
        }
    }
}
