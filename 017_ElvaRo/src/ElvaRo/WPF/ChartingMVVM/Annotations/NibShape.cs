// NibShape: declared nowhere in the repository; AnnotationBase.OnDeserialized sets m_nibShape to
// NibShape.Triangle, the only member any file names.
namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    internal enum NibShape
    {
        Triangle
    }
}
