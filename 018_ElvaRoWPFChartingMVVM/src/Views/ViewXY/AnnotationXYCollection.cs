// AnnotationXYCollection: joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewXY/AnnotationXYCollection.cs (the 016_ElvaRo flavour's copy); 017 and 018 hold none.
// Adapted to this flavour: namespace ElvaRo.WPF.ChartingMVVM.
// AnnotationXYCollection: declared nowhere in the repository; the typed child collection that its callers
// (ViewXY.Annotations) register as a dependency property, written like this flavour's other collections.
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
