namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBox.AnchorLocationAxisValuesByUser"/>.
    /// </summary>
    public class LocationAxisValuesChangedByUser3DEventArgs : TargetChangedByUser3DEventArgs
    {
    }
}
