// AnnotationXYCollection: the typed child collection that ViewXY.Annotations registers as a dependency property.
using ElvaRo.WPF.BindableCharting.Annotations;
namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Typed collection of AnnotationXY objects, based on ChildObjectCollection.
    /// </summary>
    public class AnnotationXYCollection : ChildObjectCollection<AnnotationXY>
    {
        public AnnotationXYCollection() { }
    }
}
