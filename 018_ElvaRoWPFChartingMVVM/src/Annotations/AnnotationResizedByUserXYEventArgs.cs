namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYText.SizeChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYCircle.SizeChangedByUser"/>.
    /// </summary>
    public class AnnotationResizedByUserXYEventArgs : AnnotationResizedByUserEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public AnnotationXY Annotation;
    }
}
