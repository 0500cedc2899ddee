namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYPointer.LocationAxisValuesChangedByUser"/>, <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYRectangle.RectangleChangedByUser"/>, <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYCircle.CircleChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY.CenterLocationAxisValuesChangedByUser"/>.
    /// </summary>
    public class LocationAxisValuesChangedByUserXYEventArgs : TargetChangedByUserXYEventArgs
    {
    }
}
