namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPointer.LocationAxisValuesChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar.CenterLocationChangedByUser"/>.
    /// </summary>
    public class TargetChangedByUserPolarEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public AnnotationPolar Annotation;
        /// <summary>
        /// Axis value for angle
        /// </summary>
        public double Angle = double.NaN;
        /// <summary>
        /// Axis value for radius
        /// </summary>
        public double Radius = double.NaN;
    }
}
