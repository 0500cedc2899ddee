namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPointer.LocationAxisValuesChangedByUser"/>.
    /// </summary>
    public class LocationAxisValuesChangedByUserSmithEventArgs : TargetChangedByUserSmithEventArgs
    {
    }
}
