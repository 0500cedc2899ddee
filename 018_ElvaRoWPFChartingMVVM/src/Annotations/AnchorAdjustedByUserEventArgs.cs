namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYRectangle.AnchorAdjustedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationArc.AnchorAdjustedByUser"/>. Relative offset means that the value belongs in range [0...1].
    /// </summary>
    public class AnchorAdjustedByUserEventArgs : ChartEventArgs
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
        /// New anchor in screen coordinates
        /// </summary>
        public PointFloat NewAnchor = new PointFloat(float.NaN, float.NaN);
        /// <summary>
        /// Old anchor in screen coordinates
        /// </summary>
        public PointFloat OldAnchor = new PointFloat(float.NaN, float.NaN);
    }
}
