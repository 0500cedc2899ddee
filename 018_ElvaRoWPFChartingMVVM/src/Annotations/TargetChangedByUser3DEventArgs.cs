namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBox.AnchorLocationAxisValuesByUser"/>.
    /// </summary>
    public class TargetChangedByUser3DEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public Annotation3DBase Annotation;
        /// <summary>
        /// Axis value for X-axis
        /// </summary>
        public double XValue = double.NaN;
        /// <summary>
        /// Axis value for Y-axis
        /// </summary>
        public double YValue = double.NaN;
        /// <summary>
        /// Axis value for Z-axis
        /// </summary>
        public double ZValue = double.NaN;
    }
}
