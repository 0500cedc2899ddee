// AnnotationXYCollection: the typed child collection that ViewXY.Annotations registers as a dependency property.
using ElvaRo.WPF.ChartingMVVM.Annotations;
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Typed collection of AnnotationXY objects, based on ChildObjectCollection.
    /// </summary>
    public class AnnotationXYCollection : ChildObjectCollection<AnnotationXY>
    {
        public AnnotationXYCollection() { }
    }
}
