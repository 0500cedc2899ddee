namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBox.SizeChangedByUser"/>.
    /// </summary>
    public class AnnotationResizedByUser3DBaseEventArgs : AnnotationResizedByUserEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public Annotation3DBase Annotation;
    }
}
