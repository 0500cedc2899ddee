// AnnotationXYCollection: declared nowhere in the repository; the typed child collection that its callers
// (ViewXY.Annotations) register as a dependency property, written like this flavour's other collections.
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
