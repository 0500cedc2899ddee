// HelperLineDash: declared nowhere in the repository; AnnotationBase.OnDeserialized sets
// m_helperLineDash to HelperLineDash.Dot, the only member any file names.
namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    internal enum HelperLineDash
    {
        Dot
    }
}
