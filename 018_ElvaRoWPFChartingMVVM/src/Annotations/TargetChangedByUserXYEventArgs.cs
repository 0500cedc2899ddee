namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPointer.LocationAxisValuesChangedByUser"/>, <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationArc.CenterLocationChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY.CenterLocationAxisValuesChangedByUser"/>.
    /// </summary>
    public class TargetChangedByUserXYEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public AnnotationXY Annotation;
        /// <summary>
        /// Axis value for X-axis
        /// </summary>
        public double XValue = double.NaN;
        /// <summary>
        /// Axis value for Y-axis
        /// </summary>
        public double YValue = double.NaN;
    }
}
