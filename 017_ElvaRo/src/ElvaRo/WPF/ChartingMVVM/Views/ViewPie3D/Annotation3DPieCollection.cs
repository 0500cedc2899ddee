using ElvaRo.WPF.ChartingMVVM.Annotations;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Collection of Annotation3DPie objects.
    /// </summary>
    public class Annotation3DPieCollection : ChildObjectCollection<Annotation3DPie>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Annotation3DPieCollection()
        {
        }
    }
}
