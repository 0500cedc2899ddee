namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYPointer.ChartLocationByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYPointer.ScreenLocationByUser"/>. Relative offset means that the value belongs in range [0...1].
    /// </summary>
    public class LocationRelativeOffsetChangedByUserEventArgs : ChartEventArgs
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
        /// New location in screen coordinates, given by the user
        /// </summary>
        public float X = float.NaN;
        /// <summary>
        /// New location in screen coordinates, given by the user
        /// </summary>
        public float Y = float.NaN;
    }
}
