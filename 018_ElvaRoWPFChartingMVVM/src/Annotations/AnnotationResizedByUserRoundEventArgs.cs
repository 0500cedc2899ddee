namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound.SizeChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound.SizeChangedRoundByUser"/>.
    /// </summary>
    public class AnnotationResizedByUserRoundEventArgs : AnnotationResizedByUserEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public AnnotationRound Annotation;
    }
}
