// NibShape: AnnotationBase.OnDeserialized sets m_nibShape to NibShape.Triangle, the only
// member any code names.
namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    internal enum NibShape
    {
        Triangle
    }
}
