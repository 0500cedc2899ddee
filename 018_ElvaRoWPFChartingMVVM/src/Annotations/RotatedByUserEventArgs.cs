namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationArc.RotatedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar.RotatedByUser"/>. Center refers to center of relevant element.
    /// </summary>
    public class RotatedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public AnnotationBase Annotation;
        /// <summary>
        /// Defines if end user should be able to continue this interaction or the interaction should be cancelled now.
        /// <para/>
        /// Set it true if you want to cancel this interaction and make this event to rewind back to state before.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// New angle when the user's opeartion ended.
        /// </summary>
        public double NewAngle = double.NaN;
    }
}
