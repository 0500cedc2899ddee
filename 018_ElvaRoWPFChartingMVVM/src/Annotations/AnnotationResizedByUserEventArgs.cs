namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXYText.SizeChangedByUser"/>, <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound.SizeChangedByUser"/> and <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound.SizeChangedRoundByUser"/>.
    /// </summary>
    public class AnnotationResizedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Defines if end user should be able to continue this interaction or the interaction should be cancelled now.
        /// <para/>
        /// Set it true if you want to cancel this interaction and make this event to rewind back to state before.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// Angle axis value at end of resizing
        /// </summary>
        public double AngleValueMax = double.NaN;
        /// <summary>
        /// Angle axis value at start of resizing
        /// </summary>
        public double AngleValueMin = double.NaN;
        /// <summary>
        /// Size in screen coordinates at end of resizing.
        /// </summary>
        public SizeFloat NewSize = new SizeFloat(float.NaN, float.NaN);
        /// <summary>
        /// Size in screen coordinates at start of resizing.
        /// </summary>
        public SizeFloat OldSize = new SizeFloat(float.NaN, float.NaN);
        /// <summary>
        /// Radius axis value at start of resizing
        /// </summary>
        public double RadiusValueMin = double.NaN;
        /// <summary>
        /// Radius axis value at end of resizing
        /// </summary>
        public double RadiusValueMax = double.NaN;
    }
}
