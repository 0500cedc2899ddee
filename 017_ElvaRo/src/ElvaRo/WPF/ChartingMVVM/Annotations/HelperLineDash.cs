// HelperLineDash: AnnotationBase.OnDeserialized sets m_helperLineDash to HelperLineDash.Dot,
// the only member any code names.
namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    internal enum HelperLineDash
    {
        Dot
    }
}
