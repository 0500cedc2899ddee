namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPointer.LocationAxisValuesChangedByUser"/>, <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar.CenterLocationChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar.RotatedByUser"/>.
    /// </summary>
    public class LocationAxisValuesChangedByUserPolarEventArgs : TargetChangedByUserPolarEventArgs
    {
    }
}
