namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Event args base for events <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPointer.LocationAxisValuesChangedByUser"/>, <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar.LocationAxisValuesChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationSmith.LocationAxisValuesChangedByUser"/>
    /// </summary>
    public abstract class TargetChangedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Defines if end user should be able to continue this interaction or the interaction should be cancelled now.
        /// <para/>
        /// Set it true if you want to cancel this interaction and make this event to rewind back to state before.
        /// </summary>
        public bool CancelRendering;
    }
}
